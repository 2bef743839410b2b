using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using static WebSendMessage.WebSendMessage;

namespace MultiWinWeb.Tests
{
    /// <summary>
    /// A plug-in for the Subset command: ucWeb sets its field to the web view, then calls Record.
    /// </summary>
    public class SubsetPlugin
    {
        public object web;
        public void Record(string file, string arg)
        {
            File.WriteAllText(file, web.GetType().FullName + "\n" + arg);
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
            WebSendMessageTests.Pump(() => FindWindow(null, title) != IntPtr.Zero, 20);
            h = FindWindow(null, title);
            Assert.NotEqual(IntPtr.Zero, h);
        }

        public void Dispose()
        {
            wsm.WebMessageClose(h);
            if (!tile.WaitForExit(5000)) { tile.Kill(); }
            answer.Dispose();
            Directory.Delete(dir, true);
        }

        string Page(string name, string pageTitle)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "<html><head><title>" + pageTitle + "</title></head><body><p>" + pageTitle + "</p></body></html>");
            return new Uri(path).AbsoluteUri;
        }

        string Ask(WebMode mode)
        {
            answer.Received = null;
            wsm.Send(h, mode + "\n" + (uint)answer.Handle);
            Assert.True(WebSendMessageTests.Pump(() => answer.Received != null, 30));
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
            while ((got = Ask(mode)) != expected && sw.Elapsed.TotalSeconds < 20) { Thread.Sleep(200); }
            return got;
        }

        /// <summary>
        /// Clicks the tile's index label, which opens its menu at the tile's top-left corner, then
        /// the menu item at the given height in it.
        /// </summary>
        void ClickMenu(int itemY)
        {
            string[] geo = Run("xdotool", "search --name " + title + " getwindowgeometry --shell").Split('\n');
            int x = int.Parse(Array.Find(geo, l => l.StartsWith("X="))?.Substring(2));
            int y = int.Parse(Array.Find(geo, l => l.StartsWith("Y="))?.Substring(2));
            Run("xdotool", string.Format("mousemove {0} {1} click 1", x + 10, y + 10));
            Thread.Sleep(1000);
            Run("xdotool", string.Format("mousemove {0} {1} click 1", x + 60, y + itemY));
        }

        static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string s = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return s;
        }

        [Fact]
        public void Url_LoadsThePage_AndGetTitleAnswersItsTitle()
        {
            string a = Page("a.html", "Page A");
            wsm.WebMessageURL(h, a);
            Assert.Equal("Page A", AskUntil(WebMode.Get_Title, "Page A"));
            Assert.Equal(a, Ask(WebMode.Get_URLNow));
            Assert.Equal("True", Ask(WebMode.Get_PageComp));
            Assert.Contains("<p>Page A</p>", Ask(WebMode.Get_HtmlNow));
        }

        [Fact]
        public void AutomaticScript_RunsAfterEachLoad_RegisteredOnlyWhenAsked()
        {
            wsm.WebMessageJavaScriptAdd(h, JavaScripMode.ALL, "reg", "document.title = 'registered'");
            wsm.WebMessageJavaScriptAdd(h, JavaScripMode.APS, "auto", "document.title = document.title + '-auto'");
            wsm.WebMessageURL(h, Page("a.html", "Page A"));
            Assert.Equal("Page A-auto", AskUntil(WebMode.Get_Title, "Page A-auto"));
            wsm.WebMessageURL(h, Page("b.html", "Page B"));
            Assert.Equal("Page B-auto", AskUntil(WebMode.Get_Title, "Page B-auto"));

            // The menu lists 戻る, 進む, 停止, 更新, 再起動, then "js : reg" and "jsa : auto".
            ClickMenu(147);
            Assert.Equal("registered", AskUntil(WebMode.Get_Title, "registered"));
        }

        [Fact]
        public void Subset_RunsThePlugin_WithTheWebViewAndTheArguments()
        {
            string file = Path.Combine(dir, "plugin.txt");
            wsm.WebMessageSubset(h, typeof(SubsetPlugin).Assembly.Location, typeof(SubsetPlugin).FullName, "web", "Record", file + "\nsecond line");
            Assert.True(WebSendMessageTests.Pump(() => File.Exists(file), 20));
            Assert.Equal("Microsoft.Web.WebView2.WinForms.WebView2\nsecond line", File.ReadAllText(file));
        }

        [Fact]
        public void UrlFixedReEnter_BringsANavigationAwayBackToThePinnedAddress()
        {
            string b = Page("b.html", "Page B");
            string a = Page("a.html", "Page A");
            // Every load of a.html gets a new title, so coming back to it shows.
            File.WriteAllText(new Uri(a).LocalPath, "<html><head><script>document.title = 'Page A ' + Math.random();</script></head><body></body></html>");
            wsm.WebMessageURLFixed(h, Fixed.Re_Enter);
            wsm.WebMessageURL(h, b);
            Assert.Equal("Page B", AskUntil(WebMode.Get_Title, "Page B"));
            wsm.WebMessageURL(h, a);
            string before = Ask(WebMode.Get_Title);
            var sw = Stopwatch.StartNew();
            while (!before.StartsWith("Page A ") && sw.Elapsed.TotalSeconds < 20) { Thread.Sleep(200); before = Ask(WebMode.Get_Title); }
            Assert.StartsWith("Page A ", before);

            // 戻る (back) goes to b.html; the tile then loads a.html, its pinned address, again.
            ClickMenu(15);
            string after = before;
            sw.Restart();
            while ((after == before || !after.StartsWith("Page A ")) && sw.Elapsed.TotalSeconds < 20) { Thread.Sleep(200); after = Ask(WebMode.Get_Title); }
            Assert.NotEqual(before, after);
            Assert.StartsWith("Page A ", after);
            Assert.Equal(a, Ask(WebMode.Get_URLNow));
        }
    }
}
