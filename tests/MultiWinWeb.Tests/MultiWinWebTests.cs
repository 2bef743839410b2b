using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xunit;
using static MultiWinWeb.Tests.WebSendMessageTests;

namespace MultiWinWeb.Tests
{
    /// <summary>
    /// MultiWinWeb.exe as a user starts it: options and addresses on the command line, asked
    /// through WebSendMessage with the handle it writes into MultiWinWeb.xml.
    /// </summary>
    public class MultiWinWebTests : IClassFixture<MultiWinWebTests.Shared>
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(MultiWinWebTests).Assembly.Location);
        static readonly string XmlPath = Path.Combine(Bin, "MultiWinWeb.xml");
        static readonly string Pages = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MultiWinWebTests-" + Process.GetCurrentProcess().Id)).FullName;
        static readonly string Asc = Path.Combine(Pages, "asc.txt");
        static readonly string A = Page("a", "<title>PageA</title>", "line one\nline \"two\""), B = Page("b", "<title>PageB</title>"), C = Page("c", "<title>PageC</title>");
        // Every load of R gets a new title, so a reload shows.
        static readonly string R = Page("r", "<script>document.title = 'PageR ' + Math.random();</script>");

        // Each call of the page's window.scrollTo writes its arguments into the title (the stand-in has no layout).
        static readonly string S = Page("s", "<title>PageS</title><script>window.scrollTo = function (x, y) { document.title = 'scrolled ' + x + ',' + y; };</script>");

        static string Page(string name, string head, string body = null)
        {
            string path = Path.Combine(Pages, name + ".html");
            File.WriteAllText(path, "<html><head>" + head + "</head><body>" + (body ?? name) + "</body></html>");
            return new Uri(path).AbsoluteUri;
        }

        static WebSendMessage.parameter ReadXml()
        {
            try
            {
                using (var s = File.OpenRead(XmlPath))
                    return (WebSendMessage.parameter)new XmlSerializer(typeof(WebSendMessage.parameter)).Deserialize(s);
            }
            catch { return new WebSendMessage.parameter(); }  // missing or being written
        }

        /// <summary>A started MultiWinWeb.exe and its ChildWebView2.exe children; Dispose kills them all.</summary>
        public class App : IDisposable
        {
            public readonly Process Main;
            public readonly List<int> Children = new List<int>();
            public readonly WebSendMessage.parameter Xml;
            readonly WebSendMessage.WebSendMessage wsm = new WebSendMessage.WebSendMessage();

            /// <summary>Starts with the settings file xml, or with none.</summary>
            public App(string args, string xml = null)
            {
                if (xml == null) { File.Delete(XmlPath); } else { File.WriteAllText(XmlPath, xml); }
                Main = Process.Start(Path.Combine(Bin, "MultiWinWeb.exe"), args);
                try
                {
                    WebSendMessage.parameter x = null;
                    Assert.True(Pump(() => (x = ReadXml()).HandleMain != 0, 60), "no HandleMain in MultiWinWeb.xml");
                    Xml = x;
                    // The tiles are started before the handles are written; they are the children now.
                    foreach (string dir in Directory.GetDirectories("/proc"))
                    {
                        int pid;
                        if (int.TryParse(Path.GetFileName(dir), out pid) && Stat(pid)?.Split(' ')[1] == Main.Id.ToString())
                            Children.Add(pid);
                    }
                    Assert.True(Pump(() => Ask("MultiWinSendStartupComp") == "True", 30), "start-up did not complete");
                }
                catch { Dispose(); throw; }
            }

            public void Send(string text) => wsm.Send((IntPtr)Xml.HandleMain, text);

            /// <summary>Sends mode, the answer window's handle, then fields; gives the answer, or null after 5 s.</summary>
            public string Ask(string mode, string fields = null)
            {
                using (var r = new WebSendMessage.RetuenMessageMultiWinMode())
                {
                    string answer = null;
                    WebWindow.stringEventHandler got = (s, e) => answer = e.Data;
                    r.Title += got; r.URL += got; r.Html += got; r.JavaScript += got; r.StartupComp += got; r.ChildWebHandle += got;
                    r.Show();
                    Send(mode + "\n" + (uint)r.Handle + (fields == null ? "" : "\n" + fields));
                    Pump(() => answer != null, 5);
                    return answer;
                }
            }

            public string Title(int tile) => Ask("MultiWinGetTitle", tile.ToString());
            public string Url(int tile) => Ask("MultiWinGetNowURL", tile.ToString());
            public string Js(int tile, string script) => Ask("MultiWinGetJS", tile + "\n" + script);

            /// <summary>
            /// The numbers of the tiles whose windows can be seen, comma-separated, once two looks half a
            /// second apart agree: a layout shows and hides the tiles on its way, each tile in its own time.
            /// </summary>
            public string Shown()
            {
                Func<string> look = () => string.Join(",", Enumerable.Range(1, Xml.HandleChild.Length).Where(t => Run("xwininfo", "-id " + Xml.HandleChild[t - 1]).Contains("IsViewable")));
                string last, now = look();
                do
                {
                    last = now;
                    System.Threading.Thread.Sleep(500);
                    now = look();
                } while (now != last);
                return now;
            }

            /// <summary>A tile's window on the screen: its left edge and its width.</summary>
            public int[] Geometry(int tile)
            {
                string info = Run("xwininfo", "-id " + Xml.HandleChild[tile - 1]);
                return new[] { "Absolute upper-left X:", "Width:" }.Select(k => int.Parse(info.Split('\n').First(l => l.Trim().StartsWith(k)).Split(':')[1])).ToArray();
            }

            /// <summary>/proc/pid/stat after the name: state, ppid, ...; null when there is no such process.</summary>
            static string Stat(int pid)
            {
                try { string s = File.ReadAllText("/proc/" + pid + "/stat"); return s.Substring(s.LastIndexOf(')') + 2); }
                catch { return null; }
            }

            /// <summary>Mono's Process cannot wait for a process it did not start, so /proc tells.</summary>
            public static bool TileRuns(int pid)
            {
                string s = Stat(pid);
                try { return s != null && s[0] != 'Z' && File.ReadAllText("/proc/" + pid + "/cmdline").Contains("ChildWebView2.exe"); }
                catch { return false; }
            }

            public void Dispose()
            {
                try { if (!Main.HasExited) { Main.Kill(); Main.WaitForExit(5000); } } catch { }
                foreach (int pid in Children)
                {
                    try { if (TileRuns(pid)) Process.GetProcessById(pid).Kill(); } catch { }
                }
            }
        }

        /// <summary>One start for the cases that only look: three tiles, a registered and an automatic script, a plug-in.</summary>
        public class Shared : App, IDisposable
        {
            public Shared() : base("V=1,3 JS=nj,document.body.id=document.title JSA=na,document.body.className=document.title " + A + " " + B + " " + C
                + " ASC=" + typeof(SubsetPlugin).Assembly.Location + "," + typeof(SubsetPlugin).FullName + ",web,Record," + Asc + ",loaded") { }
            public new void Dispose()  // runs after the last case: the pages go too
            {
                base.Dispose();
                try { Directory.Delete(Pages, true); } catch { }
            }
        }

        readonly Shared shared;
        public MultiWinWebTests(Shared shared) { this.shared = shared; }

        [Fact]
        public void Start_ShowsEveryTile_AndTheTilesAnswerWithThePagesOwnText()
        {
            string t = null;
            Assert.True(Pump(() => (t = shared.Title(1)) == "PageA", 15), "tile 1: " + t);
            Assert.True(Pump(() => (t = shared.Title(3)) == "PageC", 15), "tile 3: " + t);
            Assert.Equal("Error Index - 4", shared.Title(4));
            // The HTML keeps the page's line break and quotes, not their JSON escapes.
            Assert.Contains("line one\nline \"two\"", shared.Ask("MultiWinGetNowHtml", "1"));
        }

        [Fact]
        public void Options_SetTheGrid_AndGiveEveryTileTheScripts()
        {
            // V=1,3: three tiles, in the xml and in the MultiWinSendChildWebHandle answer.
            Assert.Equal(3, shared.Xml.HandleChild.Length);
            Assert.Equal(1, shared.Xml.nowRow);
            Assert.Equal(3, shared.Xml.nowCol);
            Assert.Equal(string.Join(",", shared.Xml.HandleChild), shared.Ask("MultiWinSendChildWebHandle"));

            string[] titles = { "PageA", "PageB", "PageC" };
            for (int tile = 1; tile <= 3; tile++)
            {
                // JSA= runs by itself after the load; JS= is only registered and has not run.
                string cls = null;
                Assert.True(Pump(() => (cls = shared.Js(tile, "document.body.className")) == titles[tile - 1], 15), "JSA, tile " + tile + ": " + cls);
                Assert.Equal("", shared.Js(tile, "document.body.id"));
            }
            // ASC= runs the plug-in after each load, with the web view and the arguments.
            Assert.True(Pump(() => File.Exists(Asc) && File.ReadAllText(Asc) == "Microsoft.Web.WebView2.WinForms.WebView2\nloaded", 15), "ASC");
        }

        [Fact]
        public void ATileWhoseWindowIsNeverFound_LeavesTheTilesAfterItWorking()
        {
            // The second tile's program opens no window, so frmMain stops looking for it after about 10 s.
            string child = Path.Combine(Pages, "child.sh");
            File.WriteAllText(child, "#!/bin/sh\ncase \"$1\" in *2\\[*) exec sleep 30;; esac\nexec mono '" + Path.Combine(Bin, "ChildWebView2.exe") + "' \"$1\"\n");
            Run("chmod", "+x " + child);
            using (var app = new App("V=1,3 " + A + " " + B + " " + C, "<parameter><_ChildExe>" + child + "</_ChildExe></parameter>"))
            {
                string t = null;
                Assert.True(Pump(() => (t = app.Title(3)) == "PageC", 15), "tile 3: " + t);
            }
        }

        [Fact]
        public void Navigate0_LoadsTheAddressInEveryTile_AndUF1BringsATileBackToIt()
        {
            using (var app = new App("V=1,2 UF=1 " + A + " " + B))
            {
                string t = null;
                Assert.True(Pump(() => app.Title(1) == "PageA" && app.Title(2) == "PageB", 15), "pages not loaded");
                app.Send("Navigate\n0\n" + R);
                for (int tile = 1; tile <= 2; tile++)
                {
                    Assert.True(Pump(() => app.Url(tile) == R && (t = app.Title(tile) ?? "").StartsWith("PageR "), 15), "tile " + tile + ": " + t);
                }
                // The Left arrow in a tile's view goes back (ucWeb.web_PreviewKeyDown), past the url
                // setter; with UF=1 the tile then loads its pinned address again: R, with a new title.
                string before = app.Title(1);
                Run("xdotool", "key --window " + app.Xml.HandleChild[0] + " Left");
                Assert.True(Pump(() => (t = app.Title(1) ?? "") != before && t.StartsWith("PageR ") && app.Url(1) == R, 15), "after going back: " + t);
            }
        }

        [Fact]
        public void MultiWinClose_SavesTheBounds_ClearsTheHandles_AndEnds()
        {
            using (var app = new App("V=1,1 " + A))
            {
                app.Send("MultiWinClose");
                Assert.True(app.Main.WaitForExit(20000), "MultiWinWeb.exe still runs");
                Assert.Single(app.Children);
                Assert.True(Pump(() => !app.Children.Any(App.TileRuns), 10), "the tile still runs");

                WebSendMessage.parameter p = ReadXml();
                Assert.Equal(0u, p.HandleMain);
                Assert.Empty(p.HandleChild);
                XElement pos = XDocument.Load(XmlPath).Root.Element("WinPos");
                Assert.True((int)pos.Element("Width") > 0 && (int)pos.Element("Height") > 0, "WinPos: " + pos);
            }
        }

        [Fact]
        public void ClipboardAuto_PutsACopiedAddressIntoTheFirstEmptyTile()
        {
            using (var app = new App("C=1 V=1,3 " + A))
            {
                Assert.True(Pump(() => app.Url(1) == A, 15), "tile 1 not loaded");
                var xclip = Process.Start(new ProcessStartInfo("xclip", "-quiet -selection clipboard") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true });
                try
                {
                    xclip.BeginErrorReadLine();  // -quiet keeps it in the foreground, reporting each request
                    xclip.StandardInput.Write(C);
                    xclip.StandardInput.Close();
                    // Asked by title while the copy is handled: a MultiWinGetNowURL answer would land
                    // in GetChildURL, which frmMain's own search for the empty tile is reading.
                    string t = null;
                    Assert.True(Pump(() => (t = app.Title(2)) == "PageC", 20), "tile 2: " + t);
                    Assert.Equal(C, app.Url(2));
                    Assert.Equal(A, app.Url(1));
                    Assert.Equal("about:blank", app.Url(3));
                }
                finally
                {
                    try { xclip.Kill(); } catch { }
                    xclip.WaitForExit(5000);
                }
            }
        }

        /// <summary>The id of a window whose title matches the pattern, or "" when there is none.</summary>
        static string Window(string pattern) => Run("xdotool", "search --name " + pattern).Split('\n')[0].Trim();

        /// <summary>Waits for MultiWinWeb's message box, presses Return in it (its first button) and waits until it is gone.</summary>
        static void PressReturnInTheBox()
        {
            string box = "";
            Assert.True(Pump(() => (box = Window("^MultiWinWeb$")) != "", 10), "no message box");
            // Pressed again until the box, once it takes keys, is gone.
            Assert.True(Pump(() => { Run("xdotool", "key --window " + box + " Return"); return Window("^MultiWinWeb$") != box; }, 10), "the box stays");
        }

        /// <summary>The saved address list as one line each; the file is saved after the last box closes, so it is waited for.</summary>
        static string SavedUrls(string expected)
        {
            string urls = null;
            Pump(() =>
            {
                try { urls = string.Join("\n", XDocument.Load(XmlPath).Root.Element("urls").Elements().Select(e => e.Value)); }
                catch { }  // being written
                return urls == expected;
            }, 10);
            return urls;
        }

        [Fact]
        public void AddButton_LeftClickSavesTheTypedAddressForEveryTile_RightClickRemovesIt()
        {
            using (var app = new App("V=1,1 " + A))
            {
                string t = null;
                Assert.True(Pump(() => app.Title(1) == "PageA", 15), "tile 1 not loaded");
                // B typed into the main address box, then the Add button beside it (the main
                // window has its default size): yes, then OK.
                Run("xdotool", "mousemove 300 15 click 1 sleep 0.5 type --delay 20 " + B);
                Run("xdotool", "mousemove 447 15 click 1");
                PressReturnInTheBox();
                PressReturnInTheBox();
                Assert.Equal(B, SavedUrls(B));
                // The tile's own address list has it too: Down in its address box picks it.
                Run("xdotool", "mousemove 100 43 click 1 key Down");
                Assert.True(Pump(() => (t = app.Title(1)) == "PageB", 15), "tile's list: " + t);

                Run("xdotool", "mousemove 447 15 click 3");
                PressReturnInTheBox();
                PressReturnInTheBox();
                Assert.Equal("", SavedUrls(""));
            }
        }

        [Fact]
        public void OneSizeAndRowOnSize_ShowOnlyTheChosenTiles()
        {
            using (var app = new App("V=1,3 " + A))
            {
                string s = null;
                Assert.True(Pump(() => (s = app.Shown()) == "1,2,3", 10), "at the start: " + s);
                app.Send("OneSize_OnSize\n02");
                Assert.True(Pump(() => (s = app.Shown()) == "2", 10), "one tile: " + s);
                app.Send("OneSize_OnSize\n00");
                Assert.True(Pump(() => (s = app.Shown()) == "1,2,3", 10), "ALL: " + s);
                app.Send("Row_OnSize\n1\n2");
                Assert.True(Pump(() => (s = app.Shown()) == "1,2", 10), "[1,2]: " + s);
            }
        }

        [Fact]
        public void SetChildRowCol_SwapsTheTwoTilesPlaces()
        {
            using (var app = new App("V=1,2 " + A + " " + B))
            {
                int x1 = app.Geometry(1)[0], x2 = app.Geometry(2)[0];
                Assert.True(x1 < x2, x1 + " " + x2);
                app.Send("SetChildRowCol\n1\n1\n2");
                Assert.True(Pump(() => app.Geometry(1)[0] == x2 && app.Geometry(2)[0] == x1, 10), app.Geometry(1)[0] + " " + app.Geometry(2)[0]);
            }
        }

        [Fact]
        public void WSize_GivesEveryShownTileTheSetWidthAgain()
        {
            using (var app = new App("V=1,2 W=200,150 " + A + " " + B))
            {
                app.Send("MultiWinSetSize\n700\n400");
                Assert.True(Pump(() => app.Geometry(1)[1] > 300, 10), "width " + app.Geometry(1)[1]);
                app.Send("Col_OfSize");
                Assert.True(Pump(() => Math.Abs(app.Geometry(1)[1] - 200) <= 5 && Math.Abs(app.Geometry(2)[1] - 200) <= 5, 10), "width " + app.Geometry(1)[1]);
            }
        }

        [Fact]
        public void ScrOfs_ScrollsTheShownPages()
        {
            using (var app = new App("V=1,1 S=5,7 " + S))
            {
                string t = null;
                Assert.True(Pump(() => (t = app.Title(1)) == "PageS" || t == "scrolled 5,7", 15), "not loaded: " + t);
                app.Send("MultiWinClearULR\n1\ndocument.title = 'not scrolled'");
                Assert.True(Pump(() => app.Title(1) == "not scrolled", 10));
                app.Send("ScrollY");
                Assert.True(Pump(() => (t = app.Title(1)) == "scrolled 5,7", 10), t);
            }
        }

        [Fact]
        public void WAuto_PacksTheTilesThatHoldAPage()
        {
            using (var app = new App("V=1,3 A=L " + A))
            {
                app.Send("Navigate\n3\n" + C);
                Assert.True(Pump(() => app.Title(1) == "PageA" && app.Title(3) == "PageC", 15), "pages not loaded");
                // Tile 3 moves into the empty place of tile 2, and the grid shrinks to the two.
                app.Send("WindowSize");
                string s = null;
                Assert.True(Pump(() => (s = app.Shown()) == "1,3", 20), "shown: " + s);
                Assert.True(app.Geometry(1)[0] < app.Geometry(3)[0]);
            }
        }

        [Fact]
        public void AStartError_ShowsABoxThatClosesByItself_AndTheWindowKeepsAnswering()
        {
            // Row 0 makes building the grid fail; ErrMsgTimeout closes each report after a second.
            bool seen = false;
            var watch = Task.Run(() => { var sw = Stopwatch.StartNew(); while (!seen && sw.Elapsed.TotalSeconds < 60) { seen = Window("^MultiWinWeb$") != ""; System.Threading.Thread.Sleep(100); } });
            using (var app = new App("", "<parameter><row>0</row><ErrMsgTimeout>1</ErrMsgTimeout></parameter>"))
            {
                watch.Wait();
                Assert.True(seen, "no error box");
                Assert.True(Pump(() => Window("^MultiWinWeb$") == "", 10), "the error box stays");
                Assert.Equal("True", app.Ask("MultiWinSendStartupComp"));
            }
        }

        [Fact]
        public void HelpAbout_ShowsTheProductNameAndVersion()
        {
            using (var app = new App("V=1,1 " + A))
            {
                // The Help menu of the menu bar, then its first item.
                Run("xdotool", "mousemove 505 15 click 1 sleep 1 mousemove 560 43 click 1");
                string box = "";
                Assert.True(Pump(() => (box = Window("\"^MultiWinWeb[^ C]\"")) != "", 10), "no About box");
                // Ctrl+C copies a message box's text, once the box takes keys.
                string text = "";
                Pump(() => { Run("xdotool", "key --window " + box + " ctrl+c"); return (text = Run("xclip", "-o -selection clipboard")) != ""; }, 10);
                Run("xdotool", "key --window " + box + " Return");
                Assert.Contains("MultiWinWeb    Version : " + FileVersionInfo.GetVersionInfo(app.Main.StartInfo.FileName).ProductVersion, text);
            }
        }

        [Fact]
        public void MultiWinSubSetURL_RunsThePluginMethod_WithNoArgumentsOrWithSome()
        {
            using (var app = new App("V=1,1 " + A))
            {
                string dll = typeof(SubsetPlugin).Assembly.Location, type = typeof(SubsetPlugin).FullName, file = Path.Combine(Pages, "subset.txt");
                Assert.True(Pump(() => app.Title(1) == "PageA", 15), "tile 1 not loaded");
                app.Send("MultiWinSubSetURL\n1\n" + dll + "\n" + type + "\nweb\nNoArgs");
                Assert.True(Pump(() => app.Title(1) == "NoArgs", 15), "NoArgs did not run");
                app.Send("MultiWinSubSetURL\n1\n" + dll + "\n" + type + "\nweb\nRecord\n" + file + "\nsecond line");
                // The file exists as soon as the plug-in starts writing it, so its text is waited for.
                string text = null;
                Assert.True(Pump(() => File.Exists(file) && (text = File.ReadAllText(file)) == "Microsoft.Web.WebView2.WinForms.WebView2\nsecond line", 15), "Record: " + text);
            }
        }
    }
}
