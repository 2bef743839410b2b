/*
 * Creates Start-menu shortcuts when an installation commits and deletes them on uninstall. Commit
 * builds the program-menu folder and the install folder from installer context parameters. It then
 * calls MakeShortCut for the two executables and the ReadMe, and opens the ReadMe. Uninstall
 * removes the files in that same menu folder before the base uninstall runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MultiWinWeb_Installer {
    [RunInstaller(true)]
    public class Installer:System.Configuration.Install.Installer {
        private IContainer components;

        public Installer() {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver) {
            base.Install(stateSaver);
        }

        public override void Commit(IDictionary savedState) {
            base.Commit(savedState);
            // The empty catch stops any failure, including a missing parameter, from failing the
            // commit; remaining shortcuts are then skipped.
            try {
                // Doubled backslashes in the passed folder values are collapsed to single ones, so
                // "C:\\Apps" becomes "C:\Apps" before "MultiWinWeb" is appended.
                string programMenu = Path.Combine(Context.Parameters["ProgramMenuFolder"].Replace(@"\\",@"\"), "MultiWinWeb");
                string targetPath = Path.Combine(Context.Parameters["TARGETDIR"].Replace(@"\\", @"\"), "MultiWinWeb");

                MakeShortCut(Path.Combine(programMenu, "MultiWinWeb.lnk"), Path.Combine(targetPath, "MultiWinWeb.exe"));

                MakeShortCut(Path.Combine(programMenu, "MultiWinWebCtrl.lnk"), Path.Combine(targetPath, "MultiWinWebCtrl.exe"));

                {
                    string readMeTxtFile = Path.Combine(targetPath, "ReadMe.txt");
                    MakeShortCut(Path.Combine(programMenu, "ReadMe.txt.lnk"), readMeTxtFile);
                    // Opens the ReadMe with whatever program the system associates with .txt
                    // files.
                    Process.Start(readMeTxtFile);
                }
            } catch { }
        }

        public override void Rollback(IDictionary savedState) {
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState) {
            // Only files directly inside the menu folder are deleted; the folder itself stays, and
            // errors are ignored so the base uninstall still runs.
            try {
                DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(Context.Parameters["ProgramMenuFolder"].Replace(@"\\", @"\"), "MultiWinWeb"));
                foreach (FileInfo fileInfo in directoryInfo.GetFiles()) {
                    fileInfo.Delete();
                }
            } catch { }

            base.Uninstall(savedState);
        }

        /// <summary> 
        /// ショートカットリンクファイルを作成する
        /// </summary>
        /// <param name="ShortCutFileName">
        /// 作成するファイル名称、絶対パス指定。
        /// 拡張子は.lnkとする
        /// </param>
        /// <param name="TargetPath">アプリケーション</param>
        /// <returns>True：成功、False：失敗</returns>
        private bool MakeShortCut(string ShortCutFileName, string TargetPath) {
            // The Windows Script Host shortcut object is driven through late-bound COM calls.
            // Failures show a message box and return false, which Commit does not check.
            bool ret = false;
            object myShell = null;
            object shortcut = null;
            try {
                //WshShell Type作成
                Type type = Type.GetTypeFromProgID("Wscript.Shell");
                myShell = Activator.CreateInstance(type);
                //ショートカット作成
                shortcut = type.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, myShell, new object[] { ShortCutFileName });
                Type typeLnk = shortcut.GetType();
                //プロパティ設定
                typeLnk.InvokeMember("TargetPath", BindingFlags.SetProperty, null, shortcut, new object[] { TargetPath });
                // 1 is the WSH shortcut style for a normal window.
                typeLnk.InvokeMember("WindowStyle", BindingFlags.SetProperty, null, shortcut, new object[] { 1 });
                //ファイル作成
                typeLnk.InvokeMember("Save", BindingFlags.InvokeMethod, null, shortcut, null);
                //正常終了
                ret = true;
            } catch(Exception e) {
                MessageBox.Show("Error MakeShortCut.\r\n" + e.Message);
            } finally {
                //COM解放
                if(shortcut != null && Marshal.IsComObject(shortcut)) Marshal.ReleaseComObject(shortcut);
                if(myShell != null && Marshal.IsComObject(myShell)) Marshal.ReleaseComObject(myShell);
            }

            return ret;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
        }
    }
}
