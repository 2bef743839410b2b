namespace WebSendMessage {
    partial class RetuenMessageMultiWinMode {
        /// <summary>
        /// 必要なデザイナー変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッド
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // RetuenMessageMultiWinMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 0);
            this.Name = "RetuenMessageMultiWinMode";
            this.Text = "RetuenMessageMultiWinMode";
            this.Shown += new System.EventHandler(this.RetuenMessageMultiWinMode_Shown);
            this.ResumeLayout(false);
        }
    }
}
