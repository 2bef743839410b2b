using System;
using System.Windows.Forms;

namespace MessageBoxTimer
{
    /// <summary>
    /// 指定秒数で自動的に閉じるメッセージボックス
    /// </summary>
    public class MessageBoxTimer
    {
        /// <summary>
        /// Shows a message box that closes itself after seconds (0 waits for the user). It may be
        /// called from any thread: the box gets a hidden owner form of its own on the calling
        /// thread, and a timer on that thread (the box's modal loop runs it) disposes the owner,
        /// which closes the box with it.
        /// </summary>
        public static void Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, int seconds)
        {
            using (Form owner = new Form())
            using (Timer tim = new Timer())
            {
                owner.ShowInTaskbar = false;
                owner.TopMost = true;
                if (seconds > 0)
                {
                    tim.Interval = seconds * 1000;
                    tim.Tick += (s, e) =>
                    {
                        tim.Stop();
                        // Mono's box is a Form owned by owner; on .NET disposing the owner closes it.
                        foreach (Form f in owner.OwnedForms) { f.Close(); }
                        owner.Dispose();
                    };
                    tim.Start();
                }
                MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
