/*
 * Carries text commands between windows with WM_COPYDATA. Send copies a string into unmanaged
 * memory as UTF-16 and delivers it synchronously with SendMessage, and GetMessage reads it back
 * inside the receiver's WndProc. The typed WebMessage and MultiWinMessage helpers build the text
 * as a mode name followed by newline-separated fields through the private Send overload. WebMode
 * names the commands a tile understands and MultiWinMode those of the main window; the Get_
 * aliases let an answer whose first line repeats a WebMode name parse as the matching
 * MultiWinMode.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WebSendMessage {
    /// <summary>
    /// ウィンドウ間のメッセージ (WM_COPYDATA)
    /// The data is the message as UTF-16 text: the mode name on the first line, then one field per
    /// line. A field that may hold line breaks is the last one and takes the rest of the text.
    /// </summary>
    public class WebSendMessage {

        /// <summary>
        /// URL固定 (UF= 0, 1, 2)
        /// </summary>
        public enum Fixed { None = 0, SetURL = 1, About = 2, Re_Enter = SetURL, Blank = About }

        /// <summary>
        /// ALL: 登録のみ (ucWeb Registration)、APS: ページ読み込み毎に実行 (ucWeb Automatic)
        /// </summary>
        public enum JavaScripMode { ALL, APS }

        /// <summary>
        /// MultiWinWeb → ChildWebView2 のコマンド
        /// </summary>
        public enum WebMode {
            /// <summary>
            /// Receivers parse the first line with Enum.Parse, so these member names are the wire
            /// format, and renaming one breaks any side that still uses the old name.
            /// </summary>
            URL, URLAdd, URLDel, URLClear, Index, Offset, OffsetOnOff, Visible, ScrollTo, AutoScrollTo,
            URLFixed, URLEnable, UserAgent, AutoSubset, Subset,
            JavaScript, JavaScriptAdd, JavaScriptDel, JavaScriptClear, Close,
            Get_URLNow, Get_HtmlNow, Get_Title, Get_PageComp, Get_JavaScript
        }

        /// <summary>
        /// MultiWinWeb が受けるコマンドと、外部プログラムへの応答
        /// The Get_ names are the answers of a tile, aliases of the OK modes.
        /// </summary>
        public enum MultiWinMode {
            Row_OnSize, OneSize_OnSize, Col_OfSize, ScrollY, WindowSize, tool_Clipboard,
            Navigate, AddURL, DelURL, ClearURL, SetChildRowCol,
            MultiWinClose, MultiWinActive, MultiWinClearULR,
            MultiWinJavaScriptAdd, MultiWinJavaScriptDel, MultiWinJavaScriptClear,
            MultiWinGetNowURL, MultiWinGetNowURLOK, MultiWinGetNowHtml, MultiWinGetNowHtmlOK,
            MultiWinGetTitle, MultiWinGetTitleOK, MultiWinGetPageComp, MultiWinGetPageCompOK,
            MultiWinGetJS, MultiWinGetJSOK,
            MultiWinSendStartupComp, MultiWinSendChildWebHandle,
            MultiWinSetLocation, MultiWinSetSize, MultiWinSetWindowState, MultiWinSubSetURL,
            NowUrl, NowHtml, NowTitle, NowPageComp, NowJavaScript, NowStartupComp, NowChildWebHandle,
            /// <summary>
            /// Each alias shares the value of its OK mode, so parsing "Get_Title" yields
            /// MultiWinGetTitleOK. ToString on such a value may print either of the two names.
            /// </summary>
            Get_URLNow = MultiWinGetNowURLOK, Get_HtmlNow = MultiWinGetNowHtmlOK, Get_Title = MultiWinGetTitleOK,
            Get_PageComp = MultiWinGetPageCompOK, Get_JavaScript = MultiWinGetJSOK
        }

        /// <summary>
        /// The Windows message whose lParam points to a COPYDATASTRUCT; the system copies the data
        /// block into the receiving process for the length of the call.
        /// </summary>
        private const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// Sequential layout matches the native structure: a pointer-sized tag, a 32-bit byte
        /// count, then a pointer to the data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Public so callers can find a window by its title; a null class name matches windows of
        /// any class.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// メッセージ文字列を送る
        /// </summary>
        public void Send(IntPtr hWnd, string message) {
            COPYDATASTRUCT cds = new COPYDATASTRUCT();
            cds.dwData = IntPtr.Zero;
            // cbData counts bytes, two per UTF-16 code unit, without the terminating null that
            // StringToHGlobalUni adds; "URL\nx" has 5 characters and gives 10.
            cds.cbData = message.Length * 2;
            cds.lpData = Marshal.StringToHGlobalUni(message);
            try {
                // SendMessage returns only after the receiver's WndProc has handled the data, so
                // the buffer can be freed in finally straight after.
                SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
            }
            finally {
                Marshal.FreeHGlobal(cds.lpData);
            }
        }

        /// <summary>
        /// Each field is turned into text and joined with newlines, and bools become "True" or
        /// "False", which bool.Parse accepts. Send(h, WebMode.ScrollTo, 10, 20) sends
        /// "ScrollTo\n10\n20", and no fields sends just the mode name.
        /// </summary>
        private void Send(IntPtr hWnd, Enum mode, params object[] fields) {
            Send(hWnd, mode.ToString() + (fields.Length == 0 ? "" : "\n" + string.Join("\n", fields)));
        }

        /// <summary>
        /// 受信したメッセージ文字列 (WM_COPYDATA 以外は "")
        /// </summary>
        public string GetMessage(ref Message m) {
            // A WM_COPYDATA carrying an empty string also yields "", which frmChild ignores as if
            // no command came.
            if (m.Msg != WM_COPYDATA) { return ""; }
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
            // The length comes from cbData halved rather than from a terminating null, so the text
            // is read to exactly the size the sender gave.
            return Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2);
        }

        #region MultiWinWeb → ChildWebView2
        public void WebMessageURL(IntPtr hWnd, string url) { Send(hWnd, WebMode.URL, url); }
        public void WebMessageURLAdd(IntPtr hWnd, string url) { Send(hWnd, WebMode.URLAdd, url); }
        public void WebMessageURLDel(IntPtr hWnd, string url) { Send(hWnd, WebMode.URLDel, url); }
        public void WebMessageURLClear(IntPtr hWnd) { Send(hWnd, WebMode.URLClear); }
        public void WebMessageIndex(IntPtr hWnd, int index) { Send(hWnd, WebMode.Index, index); }
        public void WebMessageOffset(IntPtr hWnd, int top, int bottom, int left, int right) { Send(hWnd, WebMode.Offset, top, bottom, left, right); }
        public void WebMessageOffsetOnOff(IntPtr hWnd, bool onOff) { Send(hWnd, WebMode.OffsetOnOff, onOff); }
        public void WebMessageVisible(IntPtr hWnd, bool visible) { Send(hWnd, WebMode.Visible, visible); }
        public void WebMessageScrollTo(IntPtr hWnd, int x, int y) { Send(hWnd, WebMode.ScrollTo, x, y); }
        public void WebMessageAutoScrollTo(IntPtr hWnd, int x, int y) { Send(hWnd, WebMode.AutoScrollTo, x, y); }
        public void WebMessageURLFixed(IntPtr hWnd, Fixed mode) { Send(hWnd, WebMode.URLFixed, mode); }
        public void WebMessageURLEnable(IntPtr hWnd, bool enable) { Send(hWnd, WebMode.URLEnable, enable); }
        public void WebMessageUserAgent(IntPtr hWnd, string userAgent) { Send(hWnd, WebMode.UserAgent, userAgent); }
        public void WebMessageAutoSubset(IntPtr hWnd, string command) { Send(hWnd, WebMode.AutoSubset, command); }
        public void WebMessageSubset(IntPtr hWnd, string dll, string type, string field, string method, string command) {
            // An empty command is left out: the tile would take an ending empty line as one "" argument.
            if (command == "") { Send(hWnd, WebMode.Subset, dll, type, field, method); }
            else { Send(hWnd, WebMode.Subset, dll, type, field, method, command); }
        }
        public void WebMessageJavaScript(IntPtr hWnd, string script) { Send(hWnd, WebMode.JavaScript, script); }
        public void WebMessageJavaScriptAdd(IntPtr hWnd, JavaScripMode mode, string name, string script) { Send(hWnd, WebMode.JavaScriptAdd, mode, name, script); }
        public void WebMessageJavaScriptDel(IntPtr hWnd, string name) { Send(hWnd, WebMode.JavaScriptDel, name); }
        public void WebMessageJavaScriptClear(IntPtr hWnd) { Send(hWnd, WebMode.JavaScriptClear); }
        public void WebMessageClose(IntPtr hWnd) { Send(hWnd, WebMode.Close); }
        /// <summary>
        /// The answer handle travels as an unsigned 32-bit decimal; frmChild.Answer parses it back
        /// with long.Parse and replies to that window.
        /// </summary>
        public void WebMessageURLGet(IntPtr hWnd, IntPtr answer) { Send(hWnd, WebMode.Get_URLNow, (uint)answer); }
        public void WebMessageHtmlGet(IntPtr hWnd, IntPtr answer) { Send(hWnd, WebMode.Get_HtmlNow, (uint)answer); }
        public void WebMessageTitleGet(IntPtr hWnd, IntPtr answer) { Send(hWnd, WebMode.Get_Title, (uint)answer); }
        public void WebMessagePageCompGet(IntPtr hWnd, IntPtr answer) { Send(hWnd, WebMode.Get_PageComp, (uint)answer); }
        /// <summary>
        /// The script goes last so it can hold newlines; the receiver keeps everything after the
        /// handle line as one field.
        /// </summary>
        public void WebMessageJavaScriptGet(IntPtr hWnd, IntPtr answer, string script) { Send(hWnd, WebMode.Get_JavaScript, (uint)answer, script); }
        #endregion

        #region MultiWinWeb → 外部プログラム
        public void MultiWinMessageNowURL(IntPtr hWnd, string url) { Send(hWnd, MultiWinMode.NowUrl, url); }
        public void MultiWinMessageNowHtml(IntPtr hWnd, string html) { Send(hWnd, MultiWinMode.NowHtml, html); }
        public void MultiWinMessageNowTitle(IntPtr hWnd, string title) { Send(hWnd, MultiWinMode.NowTitle, title); }
        public void MultiWinMessageNowPageComp(IntPtr hWnd, bool comp) { Send(hWnd, MultiWinMode.NowPageComp, comp); }
        public void MultiWinMessageNowJavaScript(IntPtr hWnd, string result) { Send(hWnd, MultiWinMode.NowJavaScript, result); }
        public void MultiWinMessageNowStartupComp(IntPtr hWnd, bool comp) { Send(hWnd, MultiWinMode.NowStartupComp, comp); }
        /// <summary>
        /// Handles go on one line as comma-separated unsigned decimals, as in
        /// "NowChildWebHandle\n1234,5678".
        /// </summary>
        public void MultiWinMessageNowChildWebHandle(IntPtr hWnd, IntPtr[] handles) {
            Send(hWnd, MultiWinMode.NowChildWebHandle, string.Join(",", Array.ConvertAll(handles, h => ((uint)h).ToString())));
        }
        #endregion
    }
}
