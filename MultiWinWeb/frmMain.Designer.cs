namespace MultiWinWeb
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.menu = new System.Windows.Forms.MenuStrip();
            this.menuIndex = new System.Windows.Forms.ToolStripMenuItem();
            this.menuWinMax = new System.Windows.Forms.ToolStripComboBox();
            this.menuSelectWin = new System.Windows.Forms.ToolStripComboBox();
            this.menuUrl = new System.Windows.Forms.ToolStripComboBox();
            this.menuUrlAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuClipboard = new System.Windows.Forms.ToolStripComboBox();
            this.img = new System.Windows.Forms.ImageList(this.components);
            this.tim = new System.Windows.Forms.Timer(this.components);
            this.labMessage = new System.Windows.Forms.Label();
            this.menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.menu.AllowDrop = true;
            this.menu.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.menu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuIndex,
            this.menuWinMax,
            this.menuSelectWin,
            this.menuUrl,
            this.menuUrlAdd,
            this.menuHelp});
            this.menu.Location = new System.Drawing.Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Padding = new System.Windows.Forms.Padding(5, 2, 0, 2);
            this.menu.Size = new System.Drawing.Size(562, 27);
            this.menu.TabIndex = 0;
            this.menu.Text = "Index";
            this.menu.DragDrop += new System.Windows.Forms.DragEventHandler(this.menu_DragDrop);
            this.menu.DragEnter += new System.Windows.Forms.DragEventHandler(this.menu_DragEnter);
            // 
            // menuIndex
            // 
            this.menuIndex.Name = "menuIndex";
            this.menuIndex.Size = new System.Drawing.Size(48, 23);
            this.menuIndex.Text = "View";
            // 
            // menuWinMax
            // 
            this.menuWinMax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.menuWinMax.Name = "menuWinMax";
            this.menuWinMax.Size = new System.Drawing.Size(75, 23);
            this.menuWinMax.SelectedIndexChanged += new System.EventHandler(this.menuWinMax_SelectedIndexChanged);
            // 
            // menuSelectWin
            // 
            this.menuSelectWin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.menuSelectWin.Name = "menuSelectWin";
            this.menuSelectWin.Size = new System.Drawing.Size(75, 23);
            this.menuSelectWin.SelectedIndexChanged += new System.EventHandler(this.menuSelectWin_SelectedIndexChanged);
            // 
            // menuUrl
            // 
            this.menuUrl.Name = "menuUrl";
            this.menuUrl.Size = new System.Drawing.Size(230, 23);
            this.menuUrl.Sorted = true;
            this.menuUrl.SelectedIndexChanged += new System.EventHandler(this.menuUrl_SelectedIndexChanged);
            this.menuUrl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.menuUrl_KeyPress);
            // 
            // menuUrlAdd
            // 
            this.menuUrlAdd.Name = "menuUrlAdd";
            this.menuUrlAdd.Size = new System.Drawing.Size(42, 23);
            this.menuUrlAdd.Text = "Add";
            this.menuUrlAdd.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuUrlAdd_MouseDown);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAbout,
            this.toolStripSeparator1,
            this.menuClipboard});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(75, 23);
            this.menuHelp.Text = "ヘルプ(&H)";
            // 
            // menuAbout
            // 
            this.menuAbout.Name = "menuAbout";
            this.menuAbout.Size = new System.Drawing.Size(220, 22);
            this.menuAbout.Text = "について";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(217, 6);
            // 
            // menuClipboard
            // 
            this.menuClipboard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.menuClipboard.Items.AddRange(new object[] {
            "クリップボード監視 - オフ",
            "クリップボード監視 - オート",
            "クリップボード監視 - マニュアル"});
            this.menuClipboard.Name = "menuClipboard";
            this.menuClipboard.Size = new System.Drawing.Size(160, 23);
            this.menuClipboard.SelectedIndexChanged += new System.EventHandler(this.menuClipboard_SelectedIndexChanged);
            // 
            // img
            // 
            this.img.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("img.ImageStream")));
            this.img.TransparentColor = System.Drawing.Color.Magenta;
            this.img.Images.SetKeyName(0, "Cap.ico");
            this.img.Images.SetKeyName(1, "ster.ico");
            // 
            // tim
            // 
            this.tim.Interval = 250;
            // 
            // labMessage
            // 
            this.labMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labMessage.AutoSize = true;
            this.labMessage.BackColor = System.Drawing.SystemColors.Info;
            this.labMessage.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labMessage.Location = new System.Drawing.Point(0, 303);
            this.labMessage.Name = "labMessage";
            this.labMessage.Size = new System.Drawing.Size(0, 16);
            this.labMessage.TabIndex = 1;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(562, 322);
            this.Controls.Add(this.labMessage);
            this.Controls.Add(this.menu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menu;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.Resize += new System.EventHandler(this.frmMain_Resize);
            this.menu.ResumeLayout(false);
            this.menu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.MenuStrip menu;
        private System.Windows.Forms.ToolStripMenuItem menuIndex;
        private System.Windows.Forms.ToolStripComboBox menuWinMax;
        private System.Windows.Forms.ToolStripComboBox menuSelectWin;
        private System.Windows.Forms.ToolStripComboBox menuUrl;
        private System.Windows.Forms.ImageList img;
        private System.Windows.Forms.ToolStripMenuItem menuUrlAdd;
        private System.Windows.Forms.ToolStripMenuItem menuHelp;
        private System.Windows.Forms.Timer tim;
        private System.Windows.Forms.Label labMessage;
        private System.Windows.Forms.ToolStripMenuItem menuAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox menuClipboard;
    }
}
