/*
 * A hidden form receives window messages, turns each one into text through a WebSendMessage
 * instance, and raises that text again as one of seven string events. WndProc runs the base
 * handling first. It then asks wsm.GetMessage for text, and if the text is non-empty it passes it
 * to a thread-pool task, so the message loop is not held up. MessageProcessing splits the text at
 * the first newline and parses the first part as a MultiWinMode name. It then calls the matching
 * On method on the form's thread through Invoke, so event subscribers run on the UI thread.
 */
using System;
using System.Windows.Forms;
using WebWindow;
using System.Threading.Tasks;
using static WebSendMessage.WebSendMessage;

namespace WebSendMessage {
    public partial class RetuenMessageMultiWinMode : Form {

        /// <summary>
        /// This one converter handles every message that reaches this form's WndProc.
        /// </summary>
        WebSendMessage wsm = new WebSendMessage();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RetuenMessageMultiWinMode() {
            InitializeComponent();
        }

        /// <summary>
        /// 表示時に非表示にする
        /// </summary>
        private void RetuenMessageMultiWinMode_Shown(object sender, EventArgs e) {
            // Hiding the form does not destroy its window handle, so WndProc keeps receiving
            // messages while nothing is shown on screen.
            this.Visible = false;     //表示する必要はない
        }

        /// <summary>
        /// WndProc
        /// </summary>
        protected override void WndProc(ref Message m) {
            string msg;
            // The base handling runs for every message, whether or not GetMessage finds text in
            // it.
            base.WndProc(ref m);

            // Any exception from GetMessage is swallowed here, so a message that cannot be read is
            // silently ignored.
            try {
                msg = wsm.GetMessage(ref m);
                if (msg != "") {
                    // The task gets its own copy of the extracted text, because msg is captured as
                    // the string value at this point.
                    Task.Factory.StartNew(() => MessageProcessing(msg));
                }
                
            }
            catch {

            }
        }

        /// <summary>
        /// メッセージ処理
        /// </summary>
        private void MessageProcessing(string msg) {
            string[] ms;

            try {
                // Expected format is "kind\npayload", e.g. "NowTitle\nHome" raises Title with
                // "Home". The payload is the rest of the text, line breaks included.
                ms = msg.Split(new char[] { '\n' }, 2);

                // Enum.Parse is case-sensitive and throws for a name it does not recognise. Text
                // with no newline gives ms only one element, so ms[1] throws. The catch below
                // reports both failures.
                switch ((MultiWinMode)Enum.Parse(typeof(MultiWinMode), ms[0])) {
                    case MultiWinMode.NowUrl:
                        // When this runs on the task, InvokeRequired is true. Invoke then waits
                        // until the handler has finished on the form's thread, and it rethrows any
                        // exception the handler raised.
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnURL(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnURL(new stringEventArgs(ms[1]));
                        }
                        break;
                    case MultiWinMode.NowTitle:
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnTitle(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnTitle(new stringEventArgs(ms[1]));
                        }
                        break;
                    case MultiWinMode.NowPageComp:
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnPageComp(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnPageComp(new stringEventArgs(ms[1]));
                        }
                        break;
                    case MultiWinMode.NowHtml:
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnHtml(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnHtml(new stringEventArgs(ms[1]));
                        }
                        break;
                    case MultiWinMode.NowStartupComp:
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnStartupComp(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnStartupComp(new stringEventArgs(ms[1]));
                        }
                        break;
                    case MultiWinMode.NowChildWebHandle:
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnChildWebHandle(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnChildWebHandle(new stringEventArgs(ms[1]));
                        }
                        break;
                    case MultiWinMode.NowJavaScript:
                        if (this.InvokeRequired) {
                            this.Invoke((MethodInvoker)(() => OnJavaScript(new stringEventArgs(ms[1]))));
                        }
                        else {
                            OnJavaScript(new stringEventArgs(ms[1]));
                        }
                        break;


                }
            }
            catch (Exception ex) {
                // Parse errors, a missing payload and exceptions thrown by handlers all end up in
                // this message box.
                MessageBox.Show(ex.Message);
            }
        }


        //現在のURLを返す
        public event WebWindow.stringEventHandler URL;
        /// <summary>
        /// Every On method follows the same pattern: with no subscribers the event is dropped, and
        /// being protected virtual lets a derived form intercept it.
        /// </summary>
        protected virtual void OnURL(stringEventArgs e) {
            if (URL != null) URL(this, e);
        }


        //現在のタイトルを返す
        public event WebWindow.stringEventHandler Title;
        protected virtual void OnTitle(stringEventArgs e) {
            if (Title != null) Title(this, e);
        }

        //現在のページ全体を取得したときの返す
        public event WebWindow.stringEventHandler PageComp;
        protected virtual void OnPageComp(stringEventArgs e) {
            if (PageComp != null) PageComp(this, e);
        }

        //現在の指定したエレメントを取得したときの返す
        public event WebWindow.stringEventHandler Html;
        protected virtual void OnHtml(stringEventArgs e) {
            if (Html != null) Html(this, e);
        }

        //スタート時の処理が完了した時に返す
        public event WebWindow.stringEventHandler StartupComp;
        protected virtual void OnStartupComp(stringEventArgs e) {
            if (StartupComp != null) StartupComp(this, e);
        }

        //子ウィンドウのハンドルを返す
        public event WebWindow.stringEventHandler ChildWebHandle;
        protected virtual void OnChildWebHandle(stringEventArgs e) {
            if (ChildWebHandle != null) ChildWebHandle(this, e);
        }

        //JavaScriptのデータを返す
        public event WebWindow.stringEventHandler JavaScript;
        /// <summary>
        /// The payload is passed on exactly as it came after the first newline, and further line
        /// breaks are kept.
        /// </summary>
        protected virtual void OnJavaScript(stringEventArgs e) {
            if (JavaScript != null) JavaScript(this, e);
        }

    }
}
