/*
 * Tests sending text to a window through WebSendMessage: the test shows a
 * RetuenMessageMultiWinMode form, subscribes to its Title and Html events, sends text to its
 * handle, then runs Pump until a handler has stored the data. Receiver passes each window message
 * to GetMessage after normal handling.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MultiWinWeb.Tests
{
    /// <summary>
    /// A form that keeps the last message text it got through WebSendMessage.
    /// </summary>
    internal class Receiver : Form
    {
        /// <summary>
        /// Volatile because the window procedure writes it while polling code reads it.
        /// </summary>
        public volatile string Received;
        readonly WebSendMessage.WebSendMessage wsm = new WebSendMessage.WebSendMessage();
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            string s = wsm.GetMessage(ref m);
            // An empty result is skipped, so Received keeps the last non-empty text.
            if (s != "") { Received = s; }
        }
    }

    public class WebSendMessageTests
    {
        internal static bool Pump(Func<bool> done, int seconds = 10)
        {
            var sw = Stopwatch.StartNew();
            // With the default 10 seconds and 20 ms sleeps this makes about 500 passes at most;
            // done is checked once more after the loop, so late data still counts.
            while (!done() && sw.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>Runs a program to its end and gives what it printed.</summary>
        internal static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string s = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return s;
        }

        [Fact]
        public void NowTitle_RaisesTitleOfRetuenMessageMultiWinMode_NowHtml_HtmlWithItsLineBreaks()
        {
            using (var r = new WebSendMessage.RetuenMessageMultiWinMode())
            {
                string title = null, html = null;
                r.Title += (s, e) => title = e.Data;
                r.Html += (s, e) => html = e.Data;
                r.Show();
                new WebSendMessage.WebSendMessage().MultiWinMessageNowTitle(r.Handle, "Home");
                Assert.True(Pump(() => title != null));
                Assert.Equal("Home", title);
                // The line breaks must arrive unchanged for the equality check to pass.
                new WebSendMessage.WebSendMessage().MultiWinMessageNowHtml(r.Handle, "<html>\n<body>\n</html>");
                Assert.True(Pump(() => html != null));
                Assert.Equal("<html>\n<body>\n</html>", html);
            }
        }
    }
}
