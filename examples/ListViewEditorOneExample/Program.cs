/*
 * Demo window with one ListViewEditorOne: seven columns, one per editor kind, and three rows whose
 * cells are set to those kinds. Columns and items are filled into list.Data and then shown with
 * DataToListView. A hidden control is added and removed on each mouse down and once when the form
 * is shown.
 */
using System;
using System.Windows.Forms;
using LVE = ListViewEditorOne.ListViewEditorOne;

namespace ListViewEditorOneExample
{
    // One ListViewEditorOne whose cells use several editor kinds. Click a cell to edit it.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "ListViewEditorOne example", Width = 760, Height = 200 };
            var list = new LVE { Dock = DockStyle.Fill, FullRowSelect = true };
            form.Controls.Add(list);

            // The names serve both as column headers and as the order of editor kinds in each row;
            // DateSelect gets 200 pixels and the others 90.
            string[] names = { "Label", "TextBox", "ComboBox", "CheckBox", "NumericUpDown", "DateSelect", "Dialog" };
            foreach (string n in names)
                list.Data.ColumnHeader.Add(n, n == "DateSelect" ? 200 : 90, HorizontalAlignment.Left);

            for (int r = 0; r < 3; r++)
            {
                var item = new LVE.LVEItem();
                // Create is given the column count, so item[0] to item[6] line up with the seven
                // headers.
                item.Create(names.Length);
                item[0].Text = "Row " + (r + 1);
                item[1].Mode = LVE.LVESubItemMode.TextBox;
                item[1].Text = "text " + (r + 1);
                item[2].Mode = LVE.LVESubItemMode.ComboBox;
                item[2].ComboBox.Items.AddRange(new object[] { "Red", "Green", "Blue" });
                item[2].Text = "Green";
                item[3].Mode = LVE.LVESubItemMode.CheckBox;
                item[3].Text = "on/off";
                item[4].Mode = LVE.LVESubItemMode.NumericUpDown;
                // Rows 1 to 3 start at 0, 10 and 20.
                item[4].Text = (r * 10).ToString();
                item[5].Mode = LVE.LVESubItemMode.DateSelect;
                // The date is given as yyyy-MM-dd text, as today's date.
                item[5].Text = DateTime.Today.ToString("yyyy-MM-dd");
                item[6].Mode = LVE.LVESubItemMode.Dialog;
                item[6].Text = "File...";
                list.Data.Items.Add(item);
            }

            list.DataToListView();
            // Adding and removing a control makes Mono restack the list's children, so the shown editor lies above the item area.
            EventHandler restack = (s, e) => { var c = new Control { Visible = false }; list.Controls.Add(c); list.Controls.Remove(c); };
            list.MouseDown += (s, e) => restack(s, e);
            form.Shown += restack;
            Application.Run(form);
        }
    }
}
