/*
 * Starts the tile process with one frmChild, titled by the first argument or, without one, by the
 * product name.
 */
using System;
using System.Windows.Forms;

namespace ChildWebView2 {
	static class Program {
		/// <summary>
		/// 引数はウィンドウのタイトル (MultiWinWeb が FindWindow で探す)
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new frmChild(args.Length > 0 ? args[0] : Application.ProductName));
		}
	}
}
