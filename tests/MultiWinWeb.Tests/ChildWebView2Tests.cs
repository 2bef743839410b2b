/*
 * Each test starts its own ChildWebView2.exe with a random window title as its only argument,
 * finds the window by that title and drives it with WebSendMessage. Answers come back to a
 * Receiver window whose handle goes out with each request. Pages are written into a per-test temp
 * folder and loaded through their file URIs, while mouse and keys go through xdotool at offsets
 * from the window's corner. Dispose closes the tile, kills it if it outlasts five seconds, and
 * deletes the folder. SubsetPlugin is the plug-in class the tile's subset command calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using static WebSendMessage.WebSendMessage;

namespace MultiWinWeb.Tests
{
    /// <summary>
    /// A plug-in for the Subset command: ucWeb sets its field to the web view, then calls Record or NoArgs.
    /// </summary>
    public class SubsetPlugin
    {
        /// <summary>
        /// Record and NoArgs use only its runtime type, so NoArgs works with any object that has an
        /// ExecuteScriptAsync(string) method.
        /// </summary>
        public object web;
        public void Record(string file, string arg)
        {
            // The first line is the runtime type's full name, so a test can tell which object was
            // handed in, and arg follows after the newline.
            File.WriteAllText(file, web.GetType().FullName + "\n" + arg);
        }
        public void NoArgs()
        {
            // Reflection is needed because web is typed object; the returned task is not awaited,
            // so the title may change only after this method returns.
            web.GetType().GetMethod("ExecuteScriptAsync").Invoke(web, new object[] { "document.title = 'NoArgs'" });
        }
    }

    /// <summary>
    /// Each test starts ChildWebView2.exe as frmMain does, finds it by its title and drives it with
    /// WebSendMessage.
    /// </summary>
    public class ChildWebView2Tests : IDisposable
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(ChildWebView2Tests).Assembly.Location);
        readonly string dir = Path.Combine(Path.GetTempPath(), "cwv2-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The random suffix keeps FindWindow and xdotool's search from matching any other tile's
        /// window.
        /// </summary>
        readonly string title = "TestTile" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly WebSendMessage.WebSendMessage wsm = new WebSendMessage.WebSendMessage();
        readonly Receiver answer = new Receiver();
        readonly Process tile;
        readonly IntPtr h;

        public ChildWebView2Tests()
        {
            Directory.CreateDirectory(dir);
            answer.Show();
            tile = Process.Start(Path.Combine(Bin, "ChildWebView2.exe"), title);
            // Polls until the window with this title exists; if it never appears, the NotEqual
            // assertion below reports it.
            WebSendMessageTests.Pump(() => FindWindow(null, title) != IntPtr.Zero, 20);
            h = FindWindow(null, title);
            Assert.NotEqual(IntPtr.Zero, h);
        }

        public void Dispose()
        {
            wsm.WebMessageClose(h);
            // Gives the close message 5000 ms to end the process, then kills it so no tile
            // outlives its test.
            if (!tile.WaitForExit(5000)) { tile.Kill(); }
            answer.Dispose();
            Directory.Delete(dir, true);
        }

        string Page(string name, string pageTitle)
        {
            string path = Path.Combine(dir, name);
            // The title and the body paragraph both hold pageTitle, so a test can check it through
            // Get_Title or inside the HTML.
            File.WriteAllText(path, "<html><head><title>" + pageTitle + "</title></head><body><p>" + pageTitle + "</p></body></html>");
            return new Uri(path).AbsoluteUri;
        }

        string Ask(WebMode mode)
        {
            // Cleared first so the wait below sees only this request's answer, not one left from
            // an earlier call.
            answer.Received = null;
            // The request is the mode name, a newline and the receiver's handle as an unsigned
            // number, which tells the tile where to answer.
            wsm.Send(h, mode + "\n" + (uint)answer.Handle);
            Assert.True(WebSendMessageTests.Pump(() => answer.Received != null, 30));
            // The answer's first line echoes the mode; splitting into at most two parts keeps any
            // newlines inside the value, such as in HTML.
            string[] s = answer.Received.Split(new[] { '\n' }, 2);
            Assert.Equal(mode.ToString(), s[0]);
            return s[1];
        }

        /// <summary>
        /// Asks until the answer is the one expected, or gives the last answer after 20 seconds.
        /// </summary>
        string AskUntil(WebMode mode, string expected)
        {
            string got = null;
            var sw = Stopwatch.StartNew();
            // The condition calls Ask on every pass, so got always holds the latest answer; with
            // 200 ms pauses that is roughly a hundred asks, and a wrong last answer is returned
            // for the test's assertion to show.
            while ((got = Ask(mode)) != expected && sw.Elapsed.TotalSeconds < 20) { Thread.Sleep(200); }
            return got;
        }

        /// <summary>Clicks the tile at x, y from its top-left corner, then runs the xdotool commands after it.</summary>
        void Click(int dx, int dy, string then = "")
        {
            // The shell output has lines such as X=120 and Y=80; only those two are parsed, and a
            // missing line makes int.Parse throw on null.
            string[] geo = WebSendMessageTests.Run("xdotool", "search --name " + title + " getwindowgeometry --shell").Split('\n');
            int x = int.Parse(Array.Find(geo, l => l.StartsWith("X="))?.Substring(2));
            int y = int.Parse(Array.Find(geo, l => l.StartsWith("Y="))?.Substring(2));
            // then is appended to the same xdotool command, so its keys follow the click in one
            // run.
            WebSendMessageTests.Run("xdotool", string.Format("mousemove {0} {1} click 1 {2}", x + dx, y + dy, then));
        }

        /// <summary>
        /// Clicks the tile's index label, which opens its menu at the tile's top-left corner, then
        /// the menu item at the given height in it.
        /// </summary>
        void ClickMenu(int itemY)
        {
            Click(10, 10);
            // The pause lets the menu open before the second click.
            Thread.Sleep(1000);
            Click(60, itemY);
        }

        [Fact]
        public void Url_LoadsThePage_AndTheTileAnswersItsHtmlAndPageComp()
        {
            wsm.WebMessageURL(h, Page("a.html", "Page A"));
            string html = null;
            // Ask is retried until the HTML holds the body paragraph; the last html is the failure
            // message, so a mismatch shows what came back.
            Assert.True(WebSendMessageTests.Pump(() => (html = Ask(WebMode.Get_HtmlNow)).Contains("<p>Page A</p>"), 20), html);
            Assert.Equal("True", Ask(WebMode.Get_PageComp));
        }

        [Fact]
        public void RegisteredScript_RunsWhenChosenFromTheMenu()
        {
            wsm.WebMessageJavaScriptAdd(h, JavaScripMode.ALL, "reg", "document.title = 'registered'");
            wsm.WebMessageURL(h, Page("a.html", "Page A"));
            // Waiting for the page's own title first ensures the later title change comes from the
            // menu choice, not from the load.
            Assert.Equal("Page A", AskUntil(WebMode.Get_Title, "Page A"));

            // The menu lists 戻る, 進む, 停止, 更新, 再起動, then "js : reg".
            ClickMenu(147);
            Assert.Equal("registered", AskUntil(WebMode.Get_Title, "registered"));
        }

        [Fact]
        public void AddressBox_EnterLoadsTheTypedAddress_AnEmptyBoxLoadsAboutBlank()
        {
            string a = Page("a.html", "Page A");
            // Clicking at x 100 focuses the address box, and ctrl+a with BackSpace empties it
            // before typing.
            Click(100, 10, "sleep 0.5 key ctrl+a BackSpace");
            WebSendMessageTests.Run("xdotool", "type --delay 20 " + a);
            WebSendMessageTests.Run("xdotool", "key Return");
            Assert.Equal(a, AskUntil(WebMode.Get_URLNow, a));
            // Return on the emptied box has to load about:blank.
            Click(100, 10, "sleep 0.5 key ctrl+a BackSpace Return");
            Assert.Equal("about:blank", AskUntil(WebMode.Get_URLNow, "about:blank"));
        }

        [Fact]
        public void PinnedAddressWithoutTrailingSlash_IsLoadedOnce_AndKeptInBlankMode()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // HttpListener below can bind that port.
            port.Start();
            string a = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            int served = 0;
            var http = new HttpListener();
            // HttpListener prefixes need the trailing slash; the tile is sent the address without
            // it and is expected to report it with one.
            http.Prefixes.Add(a + "/");
            http.Start();
            new Thread(() =>
            {
                // http.Close in the finally block makes GetContext throw, which ends this loop
                // through the empty catch.
                try
                {
                    while (true)
                    {
                        var c = http.GetContext();
                        // Counts requests so the test can tell how often the page was loaded.
                        Interlocked.Increment(ref served);
                        byte[] b = System.Text.Encoding.UTF8.GetBytes("<html><head><title>Served</title></head><body></body></html>");
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            try
            {
                wsm.WebMessageURLFixed(h, Fixed.Re_Enter);
                wsm.WebMessageURL(h, a);
                Assert.Equal(a + "/", AskUntil(WebMode.Get_URLNow, a + "/"));
                // Three seconds give any repeated load time to show up in served, which must still
                // be 1 while Re_Enter pins the address.
                Thread.Sleep(3000);
                Assert.Equal(1, served);

                wsm.WebMessageURLFixed(h, Fixed.Blank);
                wsm.WebMessageURL(h, a);
                // In Blank mode the same address is requested once more, bringing served to 2, and
                // after three seconds the tile still reports it.
                Assert.True(WebSendMessageTests.Pump(() => served == 2, 10));
                Thread.Sleep(3000);
                Assert.Equal(a + "/", Ask(WebMode.Get_URLNow));
            }
            finally { http.Close(); }
        }

        [Fact]
        public void APagesPopup_OpensInTheSameTile()
        {
            string b = Page("b.html", "Page B");
            string p = Page("p.html", "Page P");
            // Overwrites p's file with a page whose head script calls window.open(b) while
            // loading.
            File.WriteAllText(new Uri(p).LocalPath, "<html><head><script>window.open('" + b + "');</script></head><body></body></html>");
            wsm.WebMessageURL(h, p);
            // The tile itself has to end on page B, not a separate window.
            Assert.Equal("Page B", AskUntil(WebMode.Get_Title, "Page B"));
            Assert.Equal(b, Ask(WebMode.Get_URLNow));
        }
    }
}
