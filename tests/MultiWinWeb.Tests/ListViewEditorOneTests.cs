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
                list.Data.Items[1].Visible = false;
                form.Show();
                list.DataToListView();

                Assert.Equal(3, list.Columns.Count);
                Assert.Equal("Number", list.Columns[2].Text);
                Assert.Equal(2, list.Items.Count);
                Assert.Equal(new[] { "0", "t0", "0" }, Texts(list, 0));
                Assert.Equal(new[] { "2", "t2", "20" }, Texts(list, 1));
                Assert.Equal(4, list.Controls.Count);
            }
        }

        [Fact]
        public void AnEditorThatCloses_WritesItsValueBackToTheListText()
        {
            using (var form = new Form())
            {
                var list = NewList(form, 2);
                list.Data.Items[1][0].Mode = LVE.LVESubItemMode.CheckBox;
                form.Show();
                list.DataToListView();
                Application.DoEvents();

                // Open the text editor of row 0, change it: the list text changes only when it closes.
                // It, not row 1's always-visible check box, holds the focus.
                Assert.True(list.ControlVisible(0, 1));
                Assert.True(list.Data.Items[0][1].TextBox.Focused);
                list.Data.Items[0][1].TextBox.Text = "edited";
                Assert.Equal("t0", list.Items[0].SubItems[1].Text);

                // Opening another cell closes it; then the number editor closes the same way.
                Assert.True(list.ControlVisible(0, 2));
                Assert.Equal("edited", list.Items[0].SubItems[1].Text);
                list.Data.Items[0][2].NumericUpDown.Value = 7;
                Assert.True(list.ControlVisible(1, 1));
                Assert.Equal("7", list.Items[0].SubItems[2].Text);
            }
        }
    }
}
