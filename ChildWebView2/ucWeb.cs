/*
 * Wraps a WebView2 browser in a user control with an address combo box and an index label that
 * opens a context menu, and adds named scripts and "subset" commands. Setting url writes the
 * address into the combo box and the two address fields, then starts a 10 ms timer whose tick
 * either navigates or reloads. NavigationStarting raises a busy flag. NavigationCompleted clears
 * it, applies the Url_Fixed rule and starts a 500 ms timer that scrolls, runs Automatic scripts
 * and runs the stored subset commands, in that order. Scripts go through InvokeScript, which pumps
 * the message loop while it waits. Script menu items sit after toolStripSeparator2, with
 * Registration items before Automatic ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using System.Threading.Tasks;
using System.Threading;

using System.IO;
using System.Web.Script.Serialization;

using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;

using WebSendMessage;
using ArrayPlus;

namespace ChildWebView2 {
	/// <summary>
	/// ucWeb の概要の説明です
	/// </summary>
	public partial class ucWeb : System.Windows.Forms.UserControl {
		/// <summary>
		/// Set only at the end of the constructor, so Resize events raised while
		/// InitializeComponent sets sizes return before WebFormOffset exists.
		/// </summary>
		private bool IsInitComp;

		public Microsoft.Web.WebView2.WinForms.WebView2 GetWeb { get { return web; } }
		public string url { 
			get { 
				// Any failure here, including a null Source before the first navigation, yields
				// "".
				try {
					return web.Source.AbsoluteUri; 
				} catch {
					return "";
				}
			} 
			// Navigation is deferred to the timNavigation tick, which reads _urlOrg when it fires.
			// Writing _urlFixed makes every address set here the pinned one for Url_Fixed.
			set { 
				if (cmbUrl.Text != value) {
					cmbUrl.Text = value;
				}
				_urlOrg = value;
				_urlFixed = value;

				try {
					timNavigation.Start();
				} catch {
				}

			} 
		}

		/// <summary>
		/// Target of the next timer navigation. NavigationStarting also overwrites it with url as
		/// read at that moment.
		/// </summary>
		private string _urlOrg = "";
		private string _urlFixed = "";

		public string urlOrg { get { return _urlOrg; } }

		/// <summary>
		/// Duplicates are skipped. Because cmbUrl.Sorted is true, items show in sorted order, not
		/// in the order they were added.
		/// </summary>
		public string Url_Add { set { if (cmbUrl.Items.IndexOf(value) < 0) { cmbUrl.Items.Add(value); } } }
		public string Url_Del { set { try { cmbUrl.Items.Remove(value); } catch { } } }

		public void Url_Clear() { cmbUrl.Items.Clear(); }

		public WebSendMessage.WebSendMessage.Fixed Url_Fixed { get; set; }
		public bool Url_Enable { get { return cmbUrl.Enabled; } set { cmbUrl.Enabled = value; } }
		public string Home { get; set; }
		/// <summary>
		/// The getter parses the label, so "07" gives 7; text that is not an integer throws. In the
		/// setter, D2 pads to two digits (5 gives "05", 123 stays "123"), and three-digit values
		/// get a smaller font to fit the 20-pixel label.
		/// </summary>
		public int Index {
			get { return int.Parse(labIndex.Text); }
			set {
				if (value < 100) {
					labIndex.Font = new System.Drawing.Font(labIndex.Font.FontFamily, 8.25f);
				} else {
					labIndex.Font = new System.Drawing.Font(labIndex.Font.FontFamily, 5.25f);
				}
				labIndex.Text = string.Format("{0:D2}", value);
			}
		}
		public Offset WebFormOffset { get; set; }
		public bool OffsetOnOff { get; set; }


		public void ScrollTo() { ScrollTo(AutoScrollTo); }
		public void ScrollTo(int x, int y) { ScrollTo(new Point(x, y)); }
		/// <summary>
		/// (0,0) means "do not scroll", so the default AutoScrollTo turns off automatic scrolling
		/// after navigation. Script errors inside the page are swallowed by the script's own try.
		/// </summary>
		public void ScrollTo(Point point) {
			try {
				if (point.X == 0 && point.Y == 0) { return; }
				InvokeScript("eval", new String[] { "javascript: function ps() { try { " +
					string.Format("window.scrollTo({0}, {1})", point.X, point.Y) + "; } catch { } }; ps();" });

			} catch { }
		}
		public Point AutoScrollTo { get; set; }


		private System.Windows.Forms.Timer tim = new System.Windows.Forms.Timer();
		private DynamicDll SubSetDll = new DynamicDll();

		/// <summary>
		/// Cleared when EnsureCoreWebView2Async fails; Load then skips hooking NewWindowRequested.
		/// </summary>
		private bool WebView2 = true; //webView2==trueが正常

		/// <summary>
		/// Each entry is a whole newline-separated subset command, run after every completed
		/// navigation.
		/// </summary>
		private string[] AutoSubSetCmd = new string[0];

		/// <summary>
		/// One attempt of up to 30 seconds; both values are read only by InvokeScript.
		/// </summary>
		private int ScriptRetry = 1;
		private int ScriptTimeout = 30;

		public void Web_Resize() { ucWeb_Resize(this, new System.EventArgs()); }

		private System.Windows.Forms.Timer timNavigation = new System.Windows.Forms.Timer();

		private bool fNavigation = false;
		/// <summary>
		/// True from NavigationCompleted until the next NavigationStarting, and also before any
		/// navigation has started.
		/// </summary>
		public bool WebPageComplete {
			get {
				bool bln = false;
				try {
					bln = (!fNavigation);
				} catch { }
				return bln;
			}
		}

		public string GetHtml { get { return InvokeScript("eval", "document.documentElement.outerHTML;"); } }
		public string GetTitle { get { return InvokeScript("eval", new String[] { "javascript: function ps() { return '' + document.title }; ps();" }); } }

		/// <summary>
		/// CoreWebView2 is null until initialization in Load has finished, so both accessors throw
		/// before then. An empty value is ignored.
		/// </summary>
		public string UserAgent {
			get { return web.CoreWebView2.Settings.UserAgent; }
			set {
				if (value != "") {
					web.CoreWebView2.Settings.UserAgent = value;
				}
			}
		}


		public ucWeb() {
			try {
				InitializeComponent();
				WebFormOffset = new Offset();
				OffsetOnOff = true;
				AutoScrollTo = new Point(0, 0);
				tim.Tick += new EventHandler(OnTick_FormsTimer);
				tim.Interval = 500;
				// The navigation timer is one-shot in practice, because its tick stops it first.
				timNavigation.Tick += new EventHandler(OnTick_FormsTimerNavigation);
				timNavigation.Interval = 10;
				// Zero is the enum's default member; the named members compared later are Re_Enter
				// and Blank.
				Url_Fixed = 0;
				IsInitComp = true;
			} catch { }
		}

		async Task InitializeAsync() {
			try {
				await web.EnsureCoreWebView2Async(null);
			} catch (Exception ex) {
				MessageBox.Show("InitializeAsync : " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				WebView2 = false;
			}

		}

		/// <summary>
		/// async void: the code after the await runs only once initialization has finished.
		/// jsMenuStart becomes 6 with the designer items (Back, Forward, Stop, separator, Update,
		/// Reboot, separator), so script items start at index 7.
		/// </summary>
		private async void ucWeb_Load(object sender, System.EventArgs e) {

			await InitializeAsync();

			try {
				if (!DesignMode && WebView2) {
					web.CoreWebView2.NewWindowRequested += web_NewWindowRequested;
				}
			} catch { }

			jsMenuStart = ctMenu.Items.IndexOf(toolStripSeparator2);
		}

		/// <summary>
		/// After this, web is null, and later member calls fail, mostly inside their own catch
		/// blocks.
		/// </summary>
		public void ucWeb_unLoad() {
			try {
				web.Dispose();
				web = null;
				System.GC.WaitForFullGCComplete();
			} catch { }
		}

		/// <summary>
		/// Example with OffsetOnOff, ClientSize 320x180, cmbUrl.Height 20, OfsTop 5 and other
		/// offsets 0: web is placed at top 25, left 0, height 155, width 320. OfsBottom and
		/// OfsRight are added, so positive values extend the browser past the client edge.
		/// </summary>
		private void ucWeb_Resize(object sender, System.EventArgs e) {
			try {
				if (!IsInitComp) { return; }
				if (OffsetOnOff) {
					web.Top = cmbUrl.Height + WebFormOffset.OfsTop;
					web.Left = WebFormOffset.OfsLeft;
					web.Height = this.ClientSize.Height - cmbUrl.Height - WebFormOffset.OfsTop + WebFormOffset.OfsBottom;
					web.Width = this.ClientSize.Width - web.Left + WebFormOffset.OfsRight;
				} else {
					web.Top = cmbUrl.Height;
					web.Left = 0;
					web.Height = this.ClientSize.Height - cmbUrl.Height;
					web.Width = this.ClientSize.Width;
				}
				// cmbUrl starts at x 20, right of labIndex, so a width of 320 leaves it 300
				// pixels.
				cmbUrl.Width = this.ClientSize.Width - cmbUrl.Left;
			} catch { }
		}

		private void web_NavigatedCompleted(string u = "") {

			try {
				if (u == "") { u = url; }
				if (cmbUrl.Text != u) {
					cmbUrl.Text = u;
				}

				// Re_Enter sends any other page back to the pinned address. Blank sends it to
				// about:blank, and because that goes through url, about:blank then becomes the
				// pinned address. The pinned text is compared in the form the loaded address takes,
				// so "http://host" matches "http://host/".
				string urlFixed = _urlFixed;
				// If _urlFixed is not an absolute URI (for example ""), the raw text is compared
				// instead.
				try { urlFixed = new Uri(_urlFixed).AbsoluteUri; } catch { }
				switch (Url_Fixed) {
				case WebSendMessage.WebSendMessage.Fixed.Re_Enter:
					if (cmbUrl.Text != urlFixed) {
						url = _urlFixed;
					}
					break;
				case WebSendMessage.WebSendMessage.Fixed.Blank:
					if (cmbUrl.Text != urlFixed && cmbUrl.Text != "about:blank") {
						url = "about:blank";
					}
					break;
				}

			} catch { }
		}

		/// <summary>
		/// Handled suppresses the popup window. The target loads in this control, and going through
		/// url also makes it the pinned address.
		/// </summary>
		private void web_NewWindowRequested(Object sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e) {
			try {
				e.Handled = true;
				cmbUrl.Text = e.Uri;
				url = cmbUrl.Text;
			} catch { }
		}

		private void cmbUrl_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			try {
				if (e.KeyChar == '\r') {
					if (cmbUrl.Text.Trim() == "") { cmbUrl.Text = "about:blank"; }
					if (url == cmbUrl.Text) {
						web.Reload();
					} else {
						url = cmbUrl.Text;
					}
				}
			} catch { }
		}

		private void cmbUrl_SelectedIndexChanged(object sender, System.EventArgs e) {
			try {
				url = cmbUrl.Text;
			} catch { }
		}

		/// <summary>
		/// Started by NavigationCompleted and stopped at once, so it runs once, 500 ms after each
		/// navigation.
		/// </summary>
		private void OnTick_FormsTimer(Object sender, EventArgs e) {
			try {
				tim.Stop();
				ScrollTo(AutoScrollTo);
				JavaScriptExecAuto();
				AutoSubSetCmdExec();
			} catch { }
		}

		public void exeSubSet(string parSubSet) {
			try {
				string[] arrData = exeSubSetSplit(parSubSet);
				if (arrData.Length != 0) { exeSubSet(arrData); }
			} catch { }
		}
		/// <summary>
		/// Input with fewer than five lines yields an empty array, which callers treat as "ignore".
		/// With "\r\n" endings each piece keeps its '\r'.
		/// </summary>
		private string[] exeSubSetSplit(string parSubSet) {
			string[] arrData = new string[0];
			try {
				arrData = parSubSet.Split('\n');
				if (arrData.Length < 5) { arrData = new string[0]; }
			} catch { }
			return arrData;
		}
		/// <summary>
		/// Element 0 is never read. Example: "x\nlib.dll\nNs.Type\nF\nR\narg" gives Nam lib.dll,
		/// Typ Ns.Type, Fun F, Ret R and CMD ["arg"]. Fields 1 to 4 are trimmed; the command
		/// arguments are not.
		/// </summary>
		public void exeSubSet(string[] parSubSet) {
			try {
				string Nam = parSubSet[1].Trim();
				string Typ = parSubSet[2].Trim();
				string Fun = parSubSet[3].Trim();
				string Ret = parSubSet[4].Trim();
				int CMDNum = parSubSet.Length - 5;
				if (CMDNum < 0) { CMDNum = 0; }
				object[] CMD = new object[CMDNum];
				for (int i = 5, ii = 0; i < parSubSet.Length; i++, ii++) {
					CMD[ii] = parSubSet[i];
				}

				// A name without ':' is resolved against the startup folder. SubSetDll then
				// receives Fun with the web control, then Ret with the arguments, in that order.
				if (Nam.IndexOf(":") < 0) { Nam = Path.Combine(Application.StartupPath, Nam); }
				SubSetDll.Field(Nam, Typ, Fun, web);
				SubSetDll.Method(Nam, Typ, Ret, CMD);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "Subset");
			}
		}

		/// <summary>
		/// "" clears the list. A command of five or more lines is appended unless an identical one
		/// is already stored; anything shorter is dropped silently.
		/// </summary>
		public string AutoSubSetCommand {
			set {
				try {
					if (value == "") {
						AutoSubSetCmd = new string[0];
					} else {
						if (exeSubSetSplit(value).Length != 0) {
							StringAddNew(ref AutoSubSetCmd, value);
						}
					}
				} catch { }
			}
		}

		private void AutoSubSetCmdExec() {
			try {
				foreach (string sr in AutoSubSetCmd) {
					exeSubSet(sr);
				}
			} catch { }
		}

		private void StringAdd(ref string[] Items, string Add) {

			int n = Items.Length;
			Array.Resize(ref Items, n + 1);
			Items[n] = Add;
		}

		/// <summary>
		/// Returns -1 when the item was added, otherwise the index of the existing copy.
		/// </summary>
		private int StringAddNew(ref string[] Items, string Add) {

			int n = Array.IndexOf(Items, Add);
			if (n == -1) {
				StringAdd(ref Items, Add);
			}
			return n;
		}

		/// <summary>
		/// Runs the joined arguments as one script, with no separator between them. The result is
		/// JSON: a string is decoded to its own text (a title abc arrives as "abc" and is returned
		/// as abc, an escaped line break as a line break); any other result (a number, an object,
		/// null) is returned as it came. Returns "timeout" when no attempt finishes within
		/// ScriptTimeout seconds (30) over ScriptRetry attempts (1).
		/// </summary>
		public string InvokeScript(string scriptName, params String[] arguments) {
			string ret = "timeout";
			try {
				// Focus and a message pump run before the script starts.
				web.Focus();
				System.Windows.Forms.Application.DoEvents();

				for (int i = 0; i < ScriptRetry; i++) {
					Task<string> task = web.ExecuteScriptAsync(arrayTostring(arguments));
					DateTime tLimit = System.DateTime.Now + new TimeSpan(0, 0, ScriptTimeout);

					// ExecuteScriptAsync completes through the UI message loop, so DoEvents every
					// 10 ms lets it finish; reading Result without pumping would block. Other
					// events, timer ticks included, can run re-entrantly during this wait.
					while (tLimit >= System.DateTime.Now) {
						if (task.IsCompleted) {
							ret = task.Result;
							if (ret.StartsWith("\"")) { ret = new JavaScriptSerializer().Deserialize<string>(ret); }
							return ret;
						}
						System.Windows.Forms.Application.DoEvents();
						Thread.Sleep(10);
					}

					// A 500 ms pause before the next attempt. With ScriptRetry at 1, ret stays
					// "timeout".
					try {
						task.Dispose();
						Thread.Sleep(500);
					} catch { }
				}

			} catch (System.Exception ex) {
				// The message lists each argument on its own line.
				string str = "";
				foreach (String st in arguments) {
					str = str + st + "\r\n";
				}
				MessageBox.Show(ex.Message + "\r\n\r\n" + str, "InvokeScript");
			}
			return ret;
		}

		private string arrayTostring(string[] arr) {
			string r = "";
			foreach (String st in arr) {
				r = r + st;
			}
			return r;
		}

		private void web_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
			try {
				fNavigation = true;
				_urlOrg = url;
			} catch { }
		}

		/// <summary>
		/// web_NavigatedCompleted may set url, which queues another navigation before the 500 ms
		/// timer starts.
		/// </summary>
		private void web_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e) {
			try {
				fNavigation = false;
				web_NavigatedCompleted();
				tim.Start();
			} catch { }
		}

		/// <summary>
		/// A string that is not an absolute URI makes the Uri constructor throw, and the catch
		/// drops the navigation. An address equal to the current one after normalization is
		/// reloaded instead of set again.
		/// </summary>
		private void OnTick_FormsTimerNavigation(Object sender, EventArgs e) {
			try {
				timNavigation.Stop();
				Uri uri = new Uri(_urlOrg);

				if (web.Source.AbsoluteUri == uri.AbsoluteUri) {
					web.Reload();
				} else {
					web.Source = uri;
				}
			} catch { }
		}


		private void web_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e) {
			try {
				if (e.KeyCode == Keys.Left) {
					web.GoBack();
				} else if (e.KeyCode == Keys.Right) {
					web.GoForward();
				}
			} catch { }
		}

		private void labIndex_DoubleClick(object sender, EventArgs e) { Reload(); }

		private void cmbUrl_MouseDoubleClick(object sender, MouseEventArgs e) { Reload(); }
		private void menuUpdate_Click(object sender, EventArgs e) { Reload(); }
		private void Reload() {
			web.Reload();
		}

		/// <summary>
		/// A single click opens the menu at the label's top-left corner; a double click reloads
		/// through labIndex_DoubleClick.
		/// </summary>
		private void labIndex_MouseClick(object sender, MouseEventArgs e) {
			try {
				ctMenu.Show(labIndex, new Point(0, 0));
			} catch { }
		}

		/// <summary>
		/// Keeps the address and user agent, then disposes the control and builds a new one. The
		/// new control gets only the handlers wired below; Resize then sets its bounds, and url
		/// re-navigates to the kept address.
		/// </summary>
		private void menuReboot_Click(object sender, EventArgs e) {
			try {
				string u = url;
				string ua = web.CoreWebView2.Settings.UserAgent;

				this.Controls.Remove(web);
				web.Dispose();
				web = null;
				System.GC.WaitForFullGCComplete();

				web = new Microsoft.Web.WebView2.WinForms.WebView2();
				((System.ComponentModel.ISupportInitialize)(web)).BeginInit();
				this.SuspendLayout();

				web.Location = new System.Drawing.Point(0, 20);
				web.Margin = new System.Windows.Forms.Padding(0);
				web.Name = "web";
				web.Size = new System.Drawing.Size(320, 160);
				// Setting Source before CoreWebView2 exists starts its initialization, which the
				// loop below waits for.
				web.Source = new System.Uri("about:blank", System.UriKind.Absolute);
				web.TabIndex = 2;
				web.ZoomFactor = 1D;
				web.NavigationStarting += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs>(this.web_NavigationStarting);
				web.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>(this.web_NavigationCompleted);
				web.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.web_PreviewKeyDown);
				this.Controls.Add(web);

				((System.ComponentModel.ISupportInitialize)(web)).EndInit();
				this.ResumeLayout(false);
				// Up to 51 checks 200 ms apart, about 10 seconds. If CoreWebView2 is still null by
				// then, NewWindowRequested and the user agent are not restored.
				int i = 0;
				do {
					if (web.CoreWebView2 != null) {
						web.CoreWebView2.NewWindowRequested += web_NewWindowRequested;
						web.CoreWebView2.Settings.UserAgent = ua;
						break;
					}
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(200);
					i++;
				} while (i <= 50);


				ucWeb_Resize(sender, e);
				url = u;

			} catch { }
		}

		private void cmbUrl_DragEnter(object sender, DragEventArgs e) {
			try {
				cmbUrl_Drag(sender, e);
			} catch { }
		}

		private void cmbUrl_DragDrop(object sender, DragEventArgs e) {
			try {
				string s = cmbUrl_Drag(sender, e);
				if (s != String.Empty) {
					cmbUrl.Text = s;
					url = cmbUrl.Text;
				}
			} catch { }
		}

		/// <summary>
		/// Only drags that carry the "UniformResourceLocator" format are accepted. They return
		/// their text and show a Copy effect; any other drag returns "" and leaves the effect
		/// unchanged.
		/// </summary>
		private string cmbUrl_Drag(object sender, DragEventArgs e) {

			string ret = String.Empty;
			try {
				if (e.Data.GetDataPresent("UniformResourceLocator")) {
					ret = e.Data.GetData(DataFormats.Text).ToString();
					e.Effect = DragDropEffects.Copy;
				}
			} catch { }
			return ret;
		}

		private void web_DragEnter(object sender, DragEventArgs e) {
			try {
				cmbUrl_Drag(sender, e);
			} catch { }
		}

		private void web_DragDrop(object sender, DragEventArgs e) {
			try {
				string s = cmbUrl_Drag(sender, e);
				if (s != String.Empty) {
					cmbUrl.Text = s;
					url = cmbUrl.Text;
				}
			} catch { }
		}

		private void menuBack_Click(object sender, EventArgs e) {
			try {
				web.GoBack();
			} catch { }
		}

		private void menuForward_Click(object sender, EventArgs e) {
			try {
				web.GoForward();
			} catch { }
		}
		private void menuStop_Click(object sender, EventArgs e) {
			try {
				web.Stop();
			} catch { }
		}

		/// <summary>
		/// Both modes add a menu item; Automatic scripts also run 500 ms after each completed
		/// navigation.
		/// </summary>
		public enum JavaScripMode { Registration, Automatic };

		/// <summary>
		/// Parallel arrays: index n of each describes the same script, so every add and remove
		/// touches all three.
		/// </summary>
		private JavaScripMode[] jsMode = new JavaScripMode[0];
		private string[] jsName = new string[0];
		private string[] jsScript = new string[0];

		/// <summary>
		/// An empty name or script is ignored. A new name is appended and gets a menu item; an
		/// existing name keeps its mode and only its script is replaced.
		/// </summary>
		public void JavaScriptAdd(JavaScripMode mode, string jName, string jScript) {
			try {
				if (jName == "" || jScript == "") { return; }
				int no = ArrayPlus.ArrayPlus.Search(jsName, jName);
				if( no < 0) {
					ArrayPlus.ArrayPlus.Add(ref jsMode, mode);
					ArrayPlus.ArrayPlus.Add(ref jsName, jName);
					ArrayPlus.ArrayPlus.Add(ref jsScript, jScript);

					ToolStripMenuItem m = new ToolStripMenuItem();
					m.Name = "menuJs" + jName;
					m.Text = menuJSText(mode, jName);
					m.Click += new EventHandler(menuJS_Click);
					ctMenu.Items.Insert(jsMenuInsertIndex(mode), m);
				} else {
					if (jsMode[no] == mode) {
						jsScript[no] = jScript;
					} else {
						MessageBox.Show("モード変更できません。\r\n Registration <-> Automatic", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			} catch { }
		}

		private int jsMenuStart;
		/// <summary>
		/// Example: with items [separator at 6, "js : a" at 7, "jsa : b" at 8], Registration
		/// inserts at 8 and Automatic at 9. The scans stop at the first item that does not match,
		/// so the result depends on the items staying grouped.
		/// </summary>
		private int jsMenuInsertIndex(JavaScripMode mode) {
			int no = jsMenuStart + 1;

			try {
				switch (mode) {
				case JavaScripMode.Registration:
					for (; no < ctMenu.Items.Count; no++) {
						if (!ctMenu.Items[no].Text.StartsWith("js :")) {
							break;
						}
					}
					break;
				default: //JavaScripMode.Automatic
					for (; no < ctMenu.Items.Count; no++) {
						if (!ctMenu.Items[no].Text.StartsWith("js :") && !ctMenu.Items[no].Text.StartsWith("jsa :")) {
							break;
						}
					}
					break;
				}
			} catch { }
			return no;
		}
		/// <summary>
		/// The prefixes are 5 and 6 characters long, and menuJS_Click strips them with Substring(5)
		/// and Substring(6).
		/// </summary>
		private string menuJSText(JavaScripMode mode, string jName) {
			switch (mode) {
			case JavaScripMode.Registration:
				return "js : " + jName;

			default: //JavaScripMode.Automatic
				return "jsa : " + jName;
			}
		}

		/// <summary>
		/// The scan runs from the end down to jsMenuStart and stops at an item with empty text,
		/// which toolStripSeparator2 has. Only the first matching item is removed.
		/// </summary>
		public void JavaScriptDel(string jName) {
			try {
				int no = ArrayPlus.ArrayPlus.Search(jsName, jName);
				if (no >= 0) {

					for (int i = ctMenu.Items.Count - 1; i >= jsMenuStart; i--) {
						if (ctMenu.Items[i].Text == "") { break; }
						if (ctMenu.Items[i].Text == "js : " + jName || ctMenu.Items[i].Text == "jsa : " + jName) {
							ctMenu.Items.Remove(ctMenu.Items[i]);
							break;
						}
					}

					ArrayPlus.ArrayPlus.Remove(ref jsMode, no);
					ArrayPlus.ArrayPlus.Remove(ref jsName, no);
					ArrayPlus.ArrayPlus.Remove(ref jsScript, no);
				}
			} catch { }
		}

		/// <summary>
		/// The same backward scan removes every script item, then all three arrays are emptied
		/// together.
		/// </summary>
		public void JavaScriptClear() {
			try {

				for (int i = ctMenu.Items.Count - 1; i >= jsMenuStart; i--) {
					if (ctMenu.Items[i].Text == "") { break; }
					if (ctMenu.Items[i].Text.StartsWith("js : ") || ctMenu.Items[i].Text.StartsWith("jsa : ")) {
						ctMenu.Items.Remove(ctMenu.Items[i]);
					}
				}

				jsMode = new JavaScripMode[0];
				jsName = new string[0];
				jsScript = new string[0];

			} catch { }
		}

		public void JavaScriptExec(string jName) {
			try {
				int no = ArrayPlus.ArrayPlus.Search(jsName, jName);
				if (no >= 0) {
					InvokeScript("eval", jsScript[no]);
				}
			} catch { }
		}

		/// <summary>
		/// "js : abc".Substring(5) and "jsa : abc".Substring(6) both give "abc".
		/// </summary>
		private void menuJS_Click(object sender, EventArgs e) {
			try {
				string nam = ((ToolStripMenuItem)sender).Text;
				if (nam.StartsWith("js :")) {
					nam = nam.Substring(5);
				} else {
					nam = nam.Substring(6);
				}
				int no = ArrayPlus.ArrayPlus.Search(jsName, nam);
				if (no >= 0) {
					InvokeScript("eval", jsScript[no]);
				}
			} catch { }
		}

		/// <summary>
		/// Automatic scripts run in the order they were registered, each waiting in InvokeScript
		/// before the next one starts.
		/// </summary>
		private void JavaScriptExecAuto() {
			try {
				for (int i = 0; i < jsMode.Length; i++) {
					if (jsMode[i] == JavaScripMode.Automatic) {
						JavaScriptExec(jsName[i]);
					}
				}
			} catch { }
		}

	}
}
