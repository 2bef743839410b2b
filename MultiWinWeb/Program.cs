using System;
using System.Windows.Forms;

namespace MultiWinWeb
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // With "?" frmMain shows its help and closes itself in its constructor. Close on a
            // form without a handle disposes it (.NET Framework and Mono alike), so only a form
            // that is still alive is run.
            frmMain frm = new frmMain();
            if (!frm.IsDisposed)
            {
                Application.Run(frm);
            }
        }
    }
}
