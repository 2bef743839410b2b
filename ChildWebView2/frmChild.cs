/*
 * Hosts one ucWeb in a borderless window and turns each WM_COPYDATA text it receives into a call
 * on that control. WndProc lets the form handle every message first. GetMessage then yields the
 * text, or an empty string, and MessageProcessing reads the first line as a WebMode name and the
 * rest as fields. Get_ modes send their answer back as a new message to the window handle named in
 * the request.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WebSendMessage;
using static WebSendMessage.WebSendMessage;

namespace ChildWebView2 {
	/// <summary>
	/// MultiWinWeb の1枠: タイトルは起動引数、ucWeb を1つ持ち、メッセージでコマンドを受ける
	/// </summary>
	public class frmChild : Form {
		private ucWeb web = new ucWeb();
		private WebSendMessage.WebSendMessage wsm = new WebSendMessage.WebSendMessage();

		public frmChild(string title) {
			this.Text = title;
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.ClientSize = new Size(320, 180);
			web.Dock = DockStyle.Fill;
			this.Controls.Add(web);
		}

		protected override void OnFormClosed(FormClosedEventArgs e) {
			web.ucWeb_unLoad();
			base.OnFormClosed(e);
		}

		protected override void WndProc(ref Message m) {
			base.WndProc(ref m);
			// Any parse or conversion error is swallowed here, so a malformed command is dropped
			// and the message loop keeps running.
			try {
				string msg = wsm.GetMessage(ref m);
				if (msg != "") { MessageProcessing(msg); }
			} catch { }
		}

		/// <summary>
		/// 1行目がモード、以降1行に1項目 (最後の項目は残り全部)
		/// </summary>
		private string[] Fields(string msg, int count) {
			// Splitting into count + 1 parts keeps any further newlines inside the last field;
			// "Offset\n1\n2\n3\n4" with count 4 gives five parts, f[1] to f[4].
			return msg.Split(new char[] { '\n' }, count + 1);
		}

		private void MessageProcessing(string msg) {
			// The first split takes only two parts, so f[1] is everything after the mode line and
			// single-field modes may carry URLs or scripts that span lines.
			string[] f = msg.Split(new char[] { '\n' }, 2);
			WebMode mode = (WebMode)Enum.Parse(typeof(WebMode), f[0]);
			switch (mode) {
			case WebMode.URL: web.url = f[1]; break;
			case WebMode.URLAdd: web.Url_Add = f[1]; break;
			case WebMode.URLDel: web.Url_Del = f[1]; break;
			case WebMode.URLClear: web.Url_Clear(); break;
			case WebMode.Index: web.Index = int.Parse(f[1]); break;
			case WebMode.Offset:
				f = Fields(msg, 4);
				web.WebFormOffset = new Offset(int.Parse(f[1]), int.Parse(f[2]), int.Parse(f[3]), int.Parse(f[4]));
				// Web_Resize runs after the new offset or switch is stored, so the layout picks it
				// up at once.
				web.Web_Resize();
				break;
			case WebMode.OffsetOnOff: web.OffsetOnOff = bool.Parse(f[1]); web.Web_Resize(); break;
			case WebMode.Visible: this.Visible = bool.Parse(f[1]); break;
			case WebMode.ScrollTo: f = Fields(msg, 2); web.ScrollTo(int.Parse(f[1]), int.Parse(f[2])); break;
			case WebMode.AutoScrollTo: f = Fields(msg, 2); web.AutoScrollTo = new Point(int.Parse(f[1]), int.Parse(f[2])); break;
			case WebMode.URLFixed: web.Url_Fixed = (Fixed)Enum.Parse(typeof(Fixed), f[1]); break;
			case WebMode.URLEnable: web.Url_Enable = bool.Parse(f[1]); break;
			case WebMode.UserAgent: web.UserAgent = f[1]; break;
			// exeSubSet reads line 0 as the mode and lines 1 to 4 as dll, type, field and method,
			// so both take the whole message.
			case WebMode.AutoSubset: web.AutoSubSetCommand = msg; break;
			case WebMode.Subset: web.exeSubSet(msg); break;
			case WebMode.JavaScript: web.InvokeScript("eval", f[1]); break;
			case WebMode.JavaScriptAdd:
				f = Fields(msg, 3);
				// The wire value APS maps to ucWeb's Automatic mode and any other value, that is
				// ALL, to Registration. f[2] is the name and f[3] the script, which takes the rest
				// of the text.
				web.JavaScriptAdd((JavaScripMode)Enum.Parse(typeof(JavaScripMode), f[1]) == JavaScripMode.APS ? ucWeb.JavaScripMode.Automatic : ucWeb.JavaScripMode.Registration, f[2], f[3]);
				break;
			case WebMode.JavaScriptDel: web.JavaScriptDel(f[1]); break;
			case WebMode.JavaScriptClear: web.JavaScriptClear(); break;
			case WebMode.Close: this.Close(); break;
			case WebMode.Get_URLNow: Answer(f[1], mode, web.url); break;
			case WebMode.Get_HtmlNow: Answer(f[1], mode, web.GetHtml); break;
			case WebMode.Get_Title: Answer(f[1], mode, web.GetTitle); break;
			case WebMode.Get_PageComp: Answer(f[1], mode, web.WebPageComplete.ToString()); break;
			case WebMode.Get_JavaScript:
				f = Fields(msg, 2);
				Answer(f[1], mode, web.InvokeScript("eval", f[2]));
				break;
			}
		}

		/// <summary>
		/// Get_ の応答: 要求と同じ名前を1行目にして、要求にあるハンドルへ返す
		/// </summary>
		private void Answer(string handle, WebMode mode, string data) {
			// The handle arrives as decimal text, sent as an unsigned 32-bit value, and is widened
			// through long. The reply's first line repeats the request's mode name, such as
			// "Get_Title".
			wsm.Send(new IntPtr(long.Parse(handle.Trim())), mode.ToString() + "\n" + data);
		}
	}
}
