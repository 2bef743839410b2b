/*
 * Builds a ListViewEditorOne on a shown Form from Data rows with a label, a text box and a number
 * editor, then checks how DataToListView turns them into columns, rows and editor panels. Editors
 * are expected to write their values back into the list text only when they close or on
 * SelectedReView, including when a hidden earlier Data row shifts list rows against Data rows. A
 * last case checks DateSelect's month and year modes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using LVE = ListViewEditorOne.ListViewEditorOne;

namespace MultiWinWeb.Tests
{
    public class ListViewEditorOneTests
    {
        // Columns: Label, TextBox, NumericUpDown. Row r holds "r", "t<r>", r * 10.
        static LVE NewList(Form form, int rows)
        {
            var list = new LVE { Dock = DockStyle.Fill };
            form.Controls.Add(list);
            foreach (string n in new[] { "Name", "Text", "Number" })
                list.Data.ColumnHeader.Add(n);
            for (int r = 0; r < rows; r++)
            {
                var item = new LVE.LVEItem();
                // Create(3) gives three sub-items, indexed 0 to 2 below; sub-item 0 keeps its
                // default mode.
                item.Create(3);
                item[0].Text = r.ToString();
                item[1].Mode = LVE.LVESubItemMode.TextBox;
                item[1].Text = "t" + r;
                item[2].Mode = LVE.LVESubItemMode.NumericUpDown;
                item[2].Text = (r * 10).ToString();
                list.Data.Items.Add(item);
            }
            return list;
        }

        static string[] Texts(ListView list, int row)
        {
            // Sized from the row's own sub-item count, so the arrays compared below have one entry
            // per list column.
            var t = new string[list.Items[row].SubItems.Count];
            for (int c = 0; c < t.Length; c++) t[c] = list.Items[row].SubItems[c].Text;
            return t;
        }

        [Fact]
        public void DataToListView_BuildsColumnsAndRows_SkipsHiddenRows_AddsAPanelPerEditorCell()
        {
            using (var form = new Form())
            {
                var list = NewList(form, 3);
                // Hiding Data row 1 leaves list rows for Data rows 0 and 2, so list row 1 shows
                // "2", "t2", "20".
                list.Data.Items[1].Visible = false;
                form.Show();
                list.DataToListView();

                Assert.Equal(3, list.Columns.Count);
                Assert.Equal("Number", list.Columns[2].Text);
                Assert.Equal(2, list.Items.Count);
                Assert.Equal(new[] { "0", "t0", "0" }, Texts(list, 0));
                Assert.Equal(new[] { "2", "t2", "20" }, Texts(list, 1));
                // Four panels: two shown rows times two editor cells each, the text box and the
                // number editor, while the label cell gets none.
                Assert.Equal(4, list.Controls.Count);
            }
        }

        [Fact]
        public void AnEditorThatCloses_WritesItsValueBackToTheListText()
        {
            using (var form = new Form())
            {
                var list = NewList(form, 2);
                // Row 1's first cell becomes a check box, which the test expects not to take the
                // focus from the opened text editor.
                list.Data.Items[1][0].Mode = LVE.LVESubItemMode.CheckBox;
                form.Show();
                list.DataToListView();
                // Lets the shown form handle its pending messages before focus is checked.
                Application.DoEvents();

                // Open the text editor of row 0, change it: the list text changes only when it closes.
                // It, not row 1's always-visible check box, holds the focus.
                Assert.True(list.ControlVisible(0, 1));
                Assert.True(list.Data.Items[0][1].TextBox.Focused);
                list.Data.Items[0][1].TextBox.Text = "edited";
                // The list still says t0 because typing changes only the editor.
                Assert.Equal("t0", list.Items[0].SubItems[1].Text);

                // Opening another cell closes it; then the number editor closes the same way.
                Assert.True(list.ControlVisible(0, 2));
                Assert.Equal("edited", list.Items[0].SubItems[1].Text);
                list.Data.Items[0][2].NumericUpDown.Value = 7;
                // Opening row 1's text editor closes the number editor, which writes 7 into list
                // row 0.
                Assert.True(list.ControlVisible(1, 1));
                Assert.Equal("7", list.Items[0].SubItems[2].Text);
            }
        }

        [Fact]
        public void WithAnEarlierRowHidden_TheClickedRowOpensAndItsListRowGetsTheValue()
        {
            using (var form = new Form())
            {
                var list = NewList(form, 3);
                list.Data.Items[0].Visible = false;
                list.Data.Items[2][0].Mode = LVE.LVESubItemMode.Button;
                form.Show();
                list.DataToListView();
                Application.DoEvents();

                // A click on list row 0, column 1 opens Data row 1's text editor.
                var down = new MouseEventArgs(MouseButtons.Left, 1, list.Columns[0].Width + 1, list.ColumnHeight + 1, 0);
                // OnMouseDown is protected, so it is raised through reflection instead of a real
                // click.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { down });
                Assert.True(list.Data.Items[1][1].TextBox.Focused);

                // Closing it, and SelectedReView of Data row 2, write to list rows 0 and 1.
                list.Data.Items[1][1].TextBox.Text = "edited";
                // Opening Data row 2's editor closes Data row 1's, and its text lands in list row
                // 0.
                Assert.True(list.ControlVisible(2, 1));
                Assert.Equal(new[] { "1", "edited", "10" }, Texts(list, 0));
                list.Data.Items[2][2].NumericUpDown.Value = 7;
                // SelectedReView takes the Data row index 2 and has to write into list row 1.
                list.SelectedReView(2, 2);
                Assert.Equal("7", list.Items[1].SubItems[2].Text);

                // Building the list again keeps the form open and the button's font.
                float size = list.Data.Items[2][0].Button.Font.Size;
                list.DataToListView();
                Assert.False(form.IsDisposed);
                Assert.Equal(size, list.Data.Items[2][0].Button.Font.Size);
            }
        }

        [Fact]
        public void DateSelect_InMonthAndYearMode_GivesTheSelectedMonthAndYear()
        {
            // The 1st of the month is not a Sunday, the default StartWeek.
            var first = new DateTime(DateTime.Now.Year, 1, 1);
            // Moving one month on always avoids Sunday: if January 1 is a Sunday, February 1 falls
            // 31 days later, four weeks plus three days, on a Wednesday.
            if (first.DayOfWeek == DayOfWeek.Sunday) first = first.AddMonths(1);
            using (var ds = new LVE.DateSelect { SelectMode = LVE.DateSelect.SelectDateMode.Month })
            {
                // AddDays(14) selects the 15th, and Month mode has to give back the 1st.
                ds.SelectDateTime = first.AddDays(14);
                Assert.Equal(first, ds.SelectDateTime);
                ds.SelectMode = LVE.DateSelect.SelectDateMode.Year;
                // Year mode turns the same selection into January 1 of its year, even when first
                // was moved to February.
                Assert.Equal(new DateTime(first.Year, 1, 1), ds.SelectDateTime);
            }
        }
    }
}
