/*
 * Dialog that shows one numbered button per tile and reports which one was chosen. The caller sets
 * MaxIndex, ParentLocation and ParentSize before showing it, because the Load handler reads them
 * to build the buttons and center the window. After ShowDialog returns OK, SelectIndex holds the
 * zero-based pick; Cancel or closing the dialog leaves it at -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MultiWinWeb
{
    /// <summary>
    /// クリップボードのURLを送るタイルの選択ダイアログ
    /// </summary>
    public class frmIndex : Form
    {
        /// <summary>
        /// 選択肢の数（タイル数）。"01"～の番号ボタンを並べる
        /// </summary>
        public int MaxIndex { get; set; } = 1;
        /// <summary>
        /// ParentLocation and ParentSize give the area the dialog is centered in.
        /// </summary>
        public Point ParentLocation { get; set; }
        public Size ParentSize { get; set; }
        /// <summary>
        /// 選択されたタイル（0始まり）。未選択は -1
        /// </summary>
        public int SelectIndex { get; set; } = -1;

        /// <summary>
        /// Pixel sizes for the button grid, and the seconds an error box stays open.
        /// </summary>
        const int BtnWidth = 48, BtnHeight = 32, Gap = 4, ErrMsgTimeout = 10;

        public frmIndex()
        {
            this.Text = "Index";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.Load += new EventHandler(this.frmIndex_Load);
        }

        private void frmIndex_Load(object sender, EventArgs e)
        {
            try
            {
                // 番号ボタンはほぼ正方形に並べ、その下にキャンセル
                int n = MaxIndex;
                // Columns are the square root of the tile count rounded up, with a minimum of 2,
                // and rows are the ceiling of n / cols. For example, 5 tiles give cols 3 and rows
                // 2, and 1 tile gives cols 2 and rows 1.
                int cols = Math.Max((int)Math.Ceiling(Math.Sqrt(n)), 2);
                int rows = (n + cols - 1) / cols;
                for (int i = 0; i < n; i++)
                {
                    Button btn = new Button();
                    btn.Text = (i + 1).ToString("00");
                    // Tag holds the zero-based index while the text is one-based, so button "03"
                    // has Tag 2.
                    btn.Tag = i;
                    btn.SetBounds(Gap + (i % cols) * (BtnWidth + Gap), Gap + (i / cols) * (BtnHeight + Gap), BtnWidth, BtnHeight);
                    btn.Click += new EventHandler(this.btnIndex_Click);
                    this.Controls.Add(btn);
                }
                int width = Gap + cols * (BtnWidth + Gap);
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                // Cancel spans the whole grid width below the last row. Its DialogResult ends the
                // dialog with Cancel, and CancelButton also maps the Escape key to it.
                cancel.SetBounds(Gap, Gap + rows * (BtnHeight + Gap), width - Gap * 2, BtnHeight);
                this.Controls.Add(cancel);
                this.CancelButton = cancel;
                this.ClientSize = new Size(width, cancel.Bottom + Gap);

                // Centering uses the outer Width and Height, which include the frame, after
                // ClientSize is set; StartPosition Manual keeps this Location.
                this.Location = new Point(ParentLocation.X + (ParentSize.Width - this.Width) / 2
                    , ParentLocation.Y + (ParentSize.Height - this.Height) / 2);
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, ErrMsgTimeout);
            }
        }

        private void btnIndex_Click(object sender, EventArgs e)
        {
            try
            {
                this.SelectIndex = (int)((Button)sender).Tag;
                this.DialogResult = DialogResult.OK;
                // Setting DialogResult already ends a modal dialog; Close also ends the form when
                // it is shown modelessly.
                this.Close();
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, ErrMsgTimeout);
            }
        }
    }
}
