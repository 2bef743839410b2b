namespace ChildWebView2 {
	partial class ucWeb {
		/// <summary> 
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;



		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true。破棄しない場合は false。</param>
		protected override void Dispose( bool disposing ) {
			if ( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナーで生成されたコード

		/// <summary> 
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.labIndex = new System.Windows.Forms.Label();
			this.cmbUrl = new System.Windows.Forms.ComboBox();
			this.web = new Microsoft.Web.WebView2.WinForms.WebView2();
			this.ctMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuBack = new System.Windows.Forms.ToolStripMenuItem();
			this.menuForward = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStop = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuUpdate = new System.Windows.Forms.ToolStripMenuItem();
			this.menuReboot = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			((System.ComponentModel.ISupportInitialize)(this.web)).BeginInit();
			this.ctMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// labIndex
			// 
			this.labIndex.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labIndex.Font = new System.Drawing.Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labIndex.Location = new System.Drawing.Point(0, 0);
			this.labIndex.Margin = new System.Windows.Forms.Padding(0);
			this.labIndex.Name = "labIndex";
			this.labIndex.Size = new System.Drawing.Size(20, 20);
			this.labIndex.TabIndex = 2;
			this.labIndex.Text = "00";
			this.labIndex.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labIndex.MouseClick += new System.Windows.Forms.MouseEventHandler(this.labIndex_MouseClick);
			this.labIndex.DoubleClick += new System.EventHandler(labIndex_DoubleClick);
			// 
			// cmbUrl
			// 
			this.cmbUrl.AllowDrop = true;
			this.cmbUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbUrl.FormattingEnabled = true;
			this.cmbUrl.Location = new System.Drawing.Point(20, 0);
			this.cmbUrl.Margin = new System.Windows.Forms.Padding(0);
			this.cmbUrl.Name = "cmbUrl";
			this.cmbUrl.Size = new System.Drawing.Size(300, 20);
			this.cmbUrl.Sorted = true;
			this.cmbUrl.TabIndex = 3;
			this.cmbUrl.SelectedIndexChanged += new System.EventHandler(this.cmbUrl_SelectedIndexChanged);
			this.cmbUrl.DragDrop += new System.Windows.Forms.DragEventHandler(this.cmbUrl_DragDrop);
			this.cmbUrl.DragEnter += new System.Windows.Forms.DragEventHandler(this.cmbUrl_DragEnter);
			this.cmbUrl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbUrl_KeyPress);
			this.cmbUrl.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cmbUrl_MouseDoubleClick);
			// 
			// web
			// 
			this.web.AllowExternalDrop = true;
			this.web.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.web.CreationProperties = null;
			this.web.DefaultBackgroundColor = System.Drawing.Color.White;
			this.web.Location = new System.Drawing.Point(0, 21);
			this.web.Margin = new System.Windows.Forms.Padding(0);
			this.web.Name = "web";
			this.web.Size = new System.Drawing.Size(320, 159);
			this.web.TabIndex = 4;
			this.web.ZoomFactor = 1D;
			this.web.NavigationStarting += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs>(this.web_NavigationStarting);
			this.web.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>(this.web_NavigationCompleted);
			this.web.DragEnter += new System.Windows.Forms.DragEventHandler(this.web_DragEnter);
			this.web.DragDrop += new System.Windows.Forms.DragEventHandler(this.web_DragDrop);
			this.web.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.web_PreviewKeyDown);
			// 
			// ctMenu
			// 
			this.ctMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuBack,
            this.menuForward,
			this.menuStop,
			this.toolStripSeparator1,
            this.menuUpdate,
            this.menuReboot,
            this.toolStripSeparator2});
			this.ctMenu.Name = "ctMenu";
			this.ctMenu.Size = new System.Drawing.Size(111, 126);
			// 
			// menuBack
			// 
			this.menuBack.Name = "menuBack";
			this.menuBack.Size = new System.Drawing.Size(110, 22);
			this.menuBack.Text = "戻る";
			this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
			// 
			// menuForward
			// 
			this.menuForward.Name = "menuForward";
			this.menuForward.Size = new System.Drawing.Size(110, 22);
			this.menuForward.Text = "進む";
			this.menuForward.Click += new System.EventHandler(this.menuForward_Click);
			// 
			// menuStop
			// 
			this.menuStop.Name = "menuStop";
			this.menuStop.Size = new System.Drawing.Size(110, 22);
			this.menuStop.Text = "停止";
			this.menuStop.Click += new System.EventHandler(this.menuStop_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(107, 6);
			// 
			// menuUpdate
			// 
			this.menuUpdate.Name = "menuUpdate";
			this.menuUpdate.Size = new System.Drawing.Size(110, 22);
			this.menuUpdate.Text = "更新";
			this.menuUpdate.Click += new System.EventHandler(this.menuUpdate_Click);
			// 
			// menuReboot
			// 
			this.menuReboot.Name = "menuReboot";
			this.menuReboot.Size = new System.Drawing.Size(110, 22);
			this.menuReboot.Text = "再起動";
			this.menuReboot.Click += new System.EventHandler(this.menuReboot_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(107, 6);
			// 
			// ucWeb
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.web);
			this.Controls.Add(this.labIndex);
			this.Controls.Add(this.cmbUrl);
			this.Name = "ucWeb";
			this.Size = new System.Drawing.Size(320, 180);
			this.Load += new System.EventHandler(this.ucWeb_Load);
			this.Resize += new System.EventHandler(this.ucWeb_Resize);
			((System.ComponentModel.ISupportInitialize)(this.web)).EndInit();
			this.ctMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		private System.Windows.Forms.Label labIndex;
		private System.Windows.Forms.ComboBox cmbUrl;
		private Microsoft.Web.WebView2.WinForms.WebView2 web;

		#endregion

		private System.Windows.Forms.ContextMenuStrip ctMenu;
		private System.Windows.Forms.ToolStripMenuItem menuUpdate;
		private System.Windows.Forms.ToolStripMenuItem menuReboot;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuBack;
		private System.Windows.Forms.ToolStripMenuItem menuForward;
		private System.Windows.Forms.ToolStripMenuItem menuStop;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
	}
}
