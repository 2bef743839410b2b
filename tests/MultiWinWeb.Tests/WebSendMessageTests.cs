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
        public volatile string Received;
        readonly WebSendMessage.WebSendMessage wsm = new WebSendMessage.WebSendMessage();
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            string s = wsm.GetMessage(ref m);
            if (s != "") { Received = s; }
        }
    }

    public class WebSendMessageTests
    {
        internal static bool Pump(Func<bool> done, int seconds = 10)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        [Fact]
        public void Send_ReachesWndProc_WithTheTextWhole()
        {
            using (var f = new Receiver())
            {
                f.Show();
                string text = "JavaScript\nvar a = 1;\r\nvar b = 'ü';\n" + new string('x', 5000);
                new WebSendMessage.WebSendMessage().Send(f.Handle, text);
                Assert.True(Pump(() => f.Received != null));
                Assert.Equal(text, f.Received);
            }
        }

        [Fact]
        public void GetMessage_IsEmptyForAnotherMessage()
        {
            Message m = Message.Create(IntPtr.Zero, 0x000F, IntPtr.Zero, new IntPtr(0x6f000000));
            Assert.Equal("", new WebSendMessage.WebSendMessage().GetMessage(ref m));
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
                new WebSendMessage.WebSendMessage().MultiWinMessageNowHtml(r.Handle, "<html>\n<body>\n</html>");
                Assert.True(Pump(() => html != null));
                Assert.Equal("<html>\n<body>\n</html>", html);
            }
        }
    }
}
