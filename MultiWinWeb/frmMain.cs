/*
 * Starts a grid of child browser processes, pulls their windows into this form as child windows,
 * tiles them under a menu bar, and relays commands among the menu, the children and outside
 * senders through window messages. The constructor loads the XML settings into parm and applies
 * command-line overrides. Shown then runs websControl(true), which launches parm.row*parm.col
 * children, reparents them, sends each its settings, and builds the per-slot arrays that every
 * later handler indexes by slot: pExe, hExe, vExe, rowcol and the two menu arrays. Resizes and
 * menu choices lay the grid out again through websControl() or menuSelectWin_SelectedIndexChanged.
 * WndProc queues each incoming message string for a background task that runs it on the UI thread,
 * while clipboard updates start a separate task. Every settings write reloads the XML file first
 * and changes only the fields it owns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using WebSendMessage;

namespace MultiWinWeb
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Window state seen by the previous frmMain_Resize; when the state changes (for example
        /// restore to maximize), the resize handler scrolls the children again.
        /// </summary>
        FormWindowState NowWindowState;

        /// <summary>
        /// Settings loaded from the XML file in the constructor, then overridden in memory by
        /// command-line arguments; those overrides reach the file only through the Shift-close
        /// prompt in frmMain_FormClosing.
        /// </summary>
        parameter parm = new parameter();
        WebSendMessage.WebSendMessage wsm = new WebSendMessage.WebSendMessage();
        /// <summary>
        /// Per-slot arrays, all sized to row*col in websControl(true). Slot k-1 holds the child
        /// shown to the user as number k: its process, its window handle (IntPtr.Zero when
        /// FindWindow gave up), whether it is currently shown, and its zero-based grid position (X
        /// is column, Y is row).
        /// </summary>
        System.Diagnostics.Process[] pExe = new System.Diagnostics.Process[0];
        IntPtr[] hExe = new IntPtr[0];
        bool[] vExe = new bool[0];
        Point[] rowcol = new Point[0];
        /// <summary>
        /// Per-slot entries under the View menu: an item labelled with the slot's position and,
        /// inside it, a combo that moves the slot to another position.
        /// </summary>
        ToolStripMenuItem[] menuIndexItem = new ToolStripMenuItem[0];
        ToolStripComboBox[] menuIndexCmbI = new ToolStripComboBox[0];

        /// <summary>
        /// ScrOfs, WOneSize and WAuto are prefixes of command entries appended to menuSelectWin
        /// with a bracketed suffix, so handlers match them with StartsWith. GetChildURL and
        /// GetChildData receive replies from children, and the OnOff flags tell the polling loops
        /// that a reply has arrived.
        /// </summary>
        string FrmText = "", ScrOfs = "ScrOfs", WOneSize = "WSize", WAuto = "WAuto"
            , GetChildURL = "", GetChildData = "";
        bool GetChildURLOnOff = false, GetChildDataOnOff = false;
        /// <summary>
        /// AutoSubSetCmd collects ASC= arguments (commas already turned into newlines) and sends
        /// each one to every child; ArgURL collects bare URL arguments, which Shown hands out one
        /// per slot in order.
        /// </summary>
        string[] AutoSubSetCmd = new string[0];
        string[] ArgURL = new string[0];

        /// <summary>
        /// Set by UF= and TE=; websControl sends them to children only when they differ from these
        /// defaults.
        /// </summary>
        WebSendMessage.WebSendMessage.Fixed UrlFixed = WebSendMessage.WebSendMessage.Fixed.None;
        bool UrlEnable = true;
        Point[] CCPoint = new Point[2] { new Point(), new Point() };

        /// <summary>
        /// Stays false until the finally block of frmMain_Shown, so resize events and clipboard
        /// updates that arrive during start-up are ignored.
        /// </summary>
        bool IsShown = false;
        /// <summary>
        /// task drains QueueMssage and taskcb handles clipboard updates; each is replaced only
        /// after its previous run has finished.
        /// </summary>
        Task task;
        Task taskcb;
        /// <summary>
        /// Tracks whether the form is registered for clipboard updates, so that registration and
        /// removal each happen once per change of mode.
        /// </summary>
        bool ClipboardFormatListener;
        /// <summary>
        /// Added to positions, sizes and offsets in websControl and used as a multiplier for the
        /// form size in menuSelectWin_SelectedIndexChanged; with the value 1 set in Load, each
        /// added coordinate moves by one pixel and the multiplication changes nothing.
        /// </summary>
        double dpiRate = 1;
        /// <summary>
        /// Registers or unregisters this window for WM_CLIPBOARDUPDATE, which WndProc handles.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool AddClipboardFormatListener(IntPtr hwnd);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool RemoveClipboardFormatListener(IntPtr hwnd);
        // WM_CLIPBOARDUPDATEメッセージの番号（値は固定）
        private const int WM_CLIPBOARDUPDATE = 0x31D;

        /// <summary>
        /// Style bits for ChildWebExec_2. WS_NOT_POPUP is every bit except WS_POPUP, so ANDing a
        /// style with it clears only the popup bit.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_NONE = 0x00000000;
        private const uint WS_SYSMENU = 0x00080000;
        private const uint WS_MINIMIZEBOX = 0x00020000;
        private const uint WS_MAXIMIZEBOX = 0x00010000;
        private const uint WS_POPUP = 0x80000000;
        private const uint WS_NOT_POPUP = 0x7FFFFFFF;
        private const uint WS_CHILD = 0x40000000;

        // ConcurrentQueueの定義
        ConcurrentQueue<string> QueueMssage = new ConcurrentQueue<string>();

        /// <summary>
        /// Handle of the outside window waiting for a reply. The Get requests in MessageProcessing
        /// set it, and the matching OK messages forward the child's answer there. Only one request
        /// can be pending, because each new request overwrites it; GetChildUrlNow sets it to zero
        /// so that replies to its own queries are not forwarded.
        /// </summary>
        System.IntPtr rHandle = IntPtr.Zero;

        /// <summary>
        /// mainCmdUrls comes from MU= and replaces the saved URL list in Load. jsName/jsScript
        /// (JS=, added in ALL mode) and jsaName/jsaScript (JSA=, added in APS mode) are filled in
        /// pairs, so equal indices belong together.
        /// </summary>
        string[] mainCmdUrls = new string[0];
        string[] jsName = new string[0];
        string[] jsScript = new string[0];
        string[] jsaName = new string[0];
        string[] jsaScript = new string[0];

        /// <summary>
        /// Settings and arguments are processed before InitializeComponent, so overrides are
        /// already in parm when the menu is built. An exception anywhere in this block is shown in
        /// a timed message box, and construction then continues.
        /// </summary>
        public frmMain()
        {
            try
            {
                this.IsMdiContainer = true;
                // Writes a default file when none exists, so the load below always has a file to
                // read.
                if (!File.Exists(this.XmlSerializFilePath()))
                {
                    this.XmlSerializSave(parm);
                }
                this.XmlSerializLoad(ref parm);

                // Index 0 of GetCommandLineArgs is the executable path, so real arguments start at
                // 1.
                string[] args = Environment.GetCommandLineArgs();

                if (args.Length > 1)
                {
                    // A lone "?" shows the argument summary, closes the form and returns from the
                    // constructor before InitializeComponent runs.
                    if (args[1].Trim() == "?")
                    {
                        MessageBox.Show("V=row,col O=top,bottom,left,right W=width,height SorAS=x,y A=OFForLorV UF=0~2(None,SetURL,About) TE=0~1(True,False) C=0~2(Off,Auto,Manual) MU=url JS=name,script ,\r\nV(iew) O(ffset) W(inSize) S(crol)orA(uto)S(crol) (Win)A(utoSet) U(RL)F(ixed) T(ext)E(nable) C(lipborad) M(ain)U(RL) J(ava)S(cript)"
                            , Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this.Close(); return;
                    }
                    for (int i = 1; i < args.Length; i++)
                    {
                        // Collects the success of this one argument; a false value shows a warning
                        // with the uppercased argument text, and later arguments are still
                        // processed.
                        bool bRet = true;
                        string argData = "";

                        try
                        {
                            string[] argss = new string[0];

                            // The uppercased copy is used only to match prefixes. Arguments whose
                            // values must keep their case (ASC, MU, JS, JSA, UA) are read again
                            // from args[i].
                            argData = args[i].Trim().ToUpper();
                            if (argData.StartsWith("V="))
                            {
                                // V=rows,cols needs exactly two numbers, and each value is applied
                                // only when positive. For example V=2,3 gives a 2x3 grid, while
                                // V=0,3 changes only the column count.
                                argss = argData.Substring(2).Split(',');
                                if (argss.Length == 2)
                                {
                                    int r = 2, c = 2;

                                    bRet &= int.TryParse(argss[0].Trim(), out r);
                                    bRet &= int.TryParse(argss[1].Trim(), out c);

                                    if (bRet)
                                    {
                                        if (r > 0) { parm.row = r; }
                                        if (c > 0) { parm.col = c; }
                                    }
                                }
                                else
                                {
                                    bRet = false;
                                }
                            }
                            else if (argData.StartsWith("O="))
                            {
                                // O=top,bottom,left,right is all or nothing: the four offsets
                                // change only when all four parse.
                                argss = argData.Substring(2).Split(',');
                                if (argss.Length == 4)
                                {
                                    int t = 0, b = 0, l = 0, r = 0;
                                    bRet &= int.TryParse(argss[0].Trim(), out t);
                                    bRet &= int.TryParse(argss[1].Trim(), out b);
                                    bRet &= int.TryParse(argss[2].Trim(), out l);
                                    bRet &= int.TryParse(argss[3].Trim(), out r);

                                    if (bRet)
                                    {
                                        parm.OfsWebForm.OfsTop = t;
                                        parm.OfsWebForm.OfsBottom = b;
                                        parm.OfsWebForm.OfsLeft = l;
                                        parm.OfsWebForm.OfsRight = r;
                                    }
                                }
                                else
                                {
                                    bRet = false;
                                }
                            }
                            else if (argData.StartsWith("W="))
                            {
                                // W=width,height sets the client size of one child; when both are
                                // positive, websControl adds a WOneSize command entry that resizes
                                // the form to fit.
                                argss = argData.Substring(2).Split(',');
                                if (argss.Length == 2)
                                {
                                    int width = 640, height = 360;

                                    bRet &= int.TryParse(argss[0].Trim(), out width);
                                    bRet &= int.TryParse(argss[1].Trim(), out height);

                                    if (bRet)
                                    {
                                        parm.WinOneSize.Width = width;
                                        parm.WinOneSize.Height = height;
                                    }
                                }
                                else
                                {
                                    bRet = false;
                                }
                            }
                            else if (argData.StartsWith("S=") || argData.StartsWith("AS="))
                            {
                                // S= and AS= share one parse: taking the text after the first '='
                                // works for either prefix length. AS= also turns on AutoScroll,
                                // which makes children get the offset on start-up and after
                                // returning to ALL.
                                argss = argData.Substring(argData.IndexOf("=") + 1).Split(',');
                                if (argss.Length == 2)
                                {
                                    int x = 0, y = 0;

                                    bRet &= int.TryParse(argss[0].Trim(), out x);
                                    bRet &= int.TryParse(argss[1].Trim(), out y);

                                    if (bRet)
                                    {
                                        parm.ScrollOfs.X = x;
                                        parm.ScrollOfs.Y = y;

                                        if (argData.StartsWith("AS="))
                                        {
                                            parm.AutoScroll = true;
                                        }
                                    }
                                }
                                else
                                {
                                    bRet = false;
                                }
                            }
                            else if (argData.StartsWith("A="))
                            {
                                // A=L gives landscape, A=V vertical and any other single value
                                // Off; a value that contains commas is ignored without a warning.
                                argss = argData.Substring(2).Split(',');
                                if (argss.Length == 1)
                                {
                                    switch (argss[0].Trim())
                                    {
                                        case "L": parm.WindowAutoSet = WinAutoSet.Landscape; break;
                                        case "V": parm.WindowAutoSet = WinAutoSet.Vertical; break;
                                        default: parm.WindowAutoSet = WinAutoSet.Off; break;
                                    }
                                }
                            }
                            else if (argData.StartsWith("UF="))
                            {
                                // UF=1 selects SetURL and UF=2 About; any other value leaves None,
                                // and no warning is shown.
                                argss = new string[] { argData.Substring(3) };
                                if (argss[0] == "1") { UrlFixed = WebSendMessage.WebSendMessage.Fixed.SetURL; }
                                else if (argss[0] == "2") { UrlFixed = WebSendMessage.WebSendMessage.Fixed.About; }
                            }
                            else if (argData.StartsWith("TE="))
                            {
                                // The value is already uppercased, so TE=false and TE=FALSE both
                                // disable it, as does TE=0.
                                argss = new string[] { argData.Substring(3) };
                                if (argss[0] == "0" || argss[0].ToUpper() == "FALSE") { UrlEnable = false; }
                            }
                            else if (argData.StartsWith("ASC="))
                            {
                                // Uses the original text after "ASC=" so its case is kept, and
                                // turns commas into newlines. Each ASC= argument becomes one
                                // entry.
                                StringAdd(ref AutoSubSetCmd, args[i].Trim().Substring(4).Replace(',', '\n'));
                            }
                            else if (argData.StartsWith("MU="))
                            {
                                try
                                {
                                    // The value must parse as an absolute URI; AbsoluteUri stores
                                    // the normalized form. A value that does not parse is skipped
                                    // without a warning.
                                    Uri u = new Uri(args[i].Substring(3).Trim());
                                    StringAdd(ref mainCmdUrls, u.AbsoluteUri);
                                }
                                catch { }
                            }
                            else if (argData.StartsWith("C="))
                            {
                                // C= takes 0 to 2 (off, automatic, manual). Out-of-range numbers
                                // are ignored silently; text that is not a number triggers the
                                // warning.
                                int r = 0;
                                bRet &= int.TryParse(argData.Substring(2).Trim(), out r);
                                if (bRet && (0 <= r && r <= 2))
                                {
                                    parm.Clipboard = r;
                                }
                            }
                            else if (argData.StartsWith("JS="))
                            {
                                try
                                {
                                    // JS=name,script splits at the first comma. The test needs at
                                    // least two name characters and at least one script character:
                                    // for JS=ab,x the comma is at 5, so the name is "ab" and the
                                    // script is "x".
                                    int i0 = argData.IndexOf(",");
                                    if (i0 > 3 + 1 && i0 + 1 < argData.Length)
                                    {
                                        string jn = args[i].Substring(3, i0 - 3);
                                        string js = args[i].Substring(i0 + 1);
                                        StringAdd(ref jsName, jn);
                                        StringAdd(ref jsScript, js);
                                    }
                                }
                                catch { }
                            }
                            else if (argData.StartsWith("JSA="))
                            {
                                try
                                {
                                    // Same split as JS= shifted by one prefix character; for
                                    // JSA=ab,x the comma is at 6 and the name is again "ab".
                                    int i0 = argData.IndexOf(",");
                                    if (i0 > 4 + 1 && i0 + 1 < argData.Length)
                                    {
                                        string jn = args[i].Substring(4, i0 - 4);
                                        string js = args[i].Substring(i0 + 1);
                                        StringAdd(ref jsaName, jn);
                                        StringAdd(ref jsaScript, js);
                                    }
                                }
                                catch { }
                            }
                            else if (argData.StartsWith("UA="))
                            {
                                // Everything after "UA=" is kept as given, case included;
                                // websControl sends it to each child when it is not empty.
                                parm.UserAgent = args[i].Substring(3);
                            }
                            else
                            {
                                // An argument with no known prefix is tried as a URL, and one that
                                // does not parse is skipped silently.
                                try
                                {
                                    Uri u = new Uri(args[i].Trim());
                                    StringAdd(ref ArgURL, u.AbsoluteUri);
                                }
                                catch { }
                            }
                        }
                        catch
                        {
                            // An exception while parsing an argument, for example an index error,
                            // is turned into the same warning as a parse failure.
                            bRet = false;
                        }

                        if (!bRet)
                        {
                            MessageBox.Show("コマンドエラー\r\n\t" + argData, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }

            InitializeComponent();

        }

        #region Event

        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                // The Add item shows only its icon; the text is cleared so that the icon is all
                // that takes up space.
                this.menuUrlAdd.Text = "";
                this.menuUrlAdd.Image = img.Images[1];
                this.menuAbout.Text = Application.ProductName + "について(&A)";
                // Setting the index raises menuClipboard_SelectedIndexChanged, so a saved mode of
                // 1 or 2 registers the clipboard listener here.
                this.menuClipboard.SelectedIndex = parm.Clipboard;

                // URLs from MU= arguments replace the saved list for this session instead of being
                // added to it; menuUrl is sorted, so order does not matter.
                if (mainCmdUrls.Length == 0)
                {
                    foreach (string u in parm.urls)
                    {
                        this.menuUrl.Items.Add(u);
                    }
                }
                else
                {
                    foreach (string u in mainCmdUrls)
                    {
                        this.menuUrl.Items.Add(u);
                    }
                }

                // The form starts at the top-left; Shown moves it to the saved bounds when they
                // are usable.
                this.StartPosition = FormStartPosition.Manual;
                this.Location = new Point(0, 0);

                dpiRate = 1;
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Start-up order matters: the title is set, children are launched and laid out, the saved
        /// bounds are restored, the live handles are published to the XML file, scripts and
        /// argument URLs go to the children, and finally one of the size, scroll or auto-arrange
        /// actions runs.
        /// </summary>
        private void frmMain_Shown(object sender, EventArgs e)
        {
            try
            {
                labMessage.Visible = true;
                labMessage.Text = "Start.....";

                frmMain_Text();

                websControl(true);

                // The saved bounds are used only when both sizes are positive and neither
                // coordinate is below -250, so a window left far off-screen is not restored there.
                if (parm.WinPos.Size.Height > 0)
                {
                    if (parm.WinPos.Size.Width > 0)
                    {
                        if (parm.WinPos.Location.X > -250)
                        {
                            if (parm.WinPos.Location.Y > -250)
                            {
                                this.StartPosition = FormStartPosition.Manual;
                                this.Location = parm.WinPos.Location;
                                this.Size = parm.WinPos.Size;
                            }
                        }
                    }
                }

                // Reloads the file into a fresh object and changes only the runtime fields (form
                // and child handles, current grid and which options are active), so argument
                // overrides held in parm are not written as settings. frmMain_FormClosing clears
                // these fields again.
                parameter pWork = new parameter();
                this.XmlSerializLoad(ref pWork);
                pWork.HandleMain = (uint)this.Handle;
                pWork.HandleChild = new uint[hExe.Length];
                for (int i = 0; i < hExe.Length; i++) { pWork.HandleChild[i] = (uint)hExe[i]; }
                pWork.nowCol = this.parm.col;
                pWork.nowRow = this.parm.row;
                pWork.nowWSize = this.parm.WinOneSize.Width > 0 && this.parm.WinOneSize.Height > 0;
                pWork.nowScrOfs = parm.ScrollOfs.X != 0 || parm.ScrollOfs.Y != 0;
                pWork.nowWAuto = parm.WindowAutoSet != WinAutoSet.Off;
                this.XmlSerializSave(pWork);

                // Each JS= or JSA= script is registered with every child slot, including slots
                // whose window was not found.
                for (int i = 0; i < jsName.Length; i++)
                {
                    for (int j = 0; j < hExe.Length; j++)
                    {
                        wsm.WebMessageJavaScriptAdd(hExe[j], WebSendMessage.WebSendMessage.JavaScripMode.ALL, jsName[i], jsScript[i]);
                    }
                }
                for (int i = 0; i < jsaName.Length; i++)
                {
                    for (int j = 0; j < hExe.Length; j++)
                    {
                        wsm.WebMessageJavaScriptAdd(hExe[j], WebSendMessage.WebSendMessage.JavaScripMode.APS, jsaName[i], jsaScript[i]);
                    }
                }


                // ArgURL[i] goes to slot i. URLs beyond the slot count are dropped, and slots that
                // are currently hidden are skipped.
                for (int i = 0; i < ArgURL.Length; i++)
                {
                    if (i >= hExe.Length) { break; }
                    if (this.vExe[i])
                    {
                        wsm.WebMessageURL(hExe[i], ArgURL[i]);
                    }
                }

                // After URL arguments, waits 10 ms per URL and then picks the first command entry
                // present, in the order WAuto, WOneSize, ScrOfs. Selecting it runs the handler,
                // which acts and switches back to ALL; the return skips the rest of this method,
                // but the finally block still runs.
                if (ArgURL.Length != 0)
                {
                    this.Wait(10 * ArgURL.Length, 100);
                    foreach (string t in new string[] { WAuto, WOneSize, ScrOfs })
                    {
                        int si = this.menuSelectWinGetIndex(t);
                        if (si >= 0)
                        {
                            this.menuSelectWin.SelectedIndex = si;
                            return;
                        }
                    }
                }

                // Because the combo is a drop-down list, setting Text to an existing entry selects
                // it, which runs the resize command; DoEvents lets that handler's work finish
                // before continuing.
                if (this.parm.WinOneSize.Width > 0 && this.parm.WinOneSize.Height > 0)
                {
                    foreach (object itm in this.menuSelectWin.Items)
                    {
                        if (itm.ToString().StartsWith(WOneSize))
                        {
                            this.menuSelectWin.Text = itm.ToString();
                            Application.DoEvents();
                        }
                    }
                }

                if (parm.ScrollOfs.X != 0 || parm.ScrollOfs.Y != 0)
                {
                    webScrollTo();
                }

                if (parm.WindowAutoSet != WinAutoSet.Off)
                {
                    WindowAutoSet();
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
            finally
            {
                // Opens the IsShown gate and then calls Resize directly, because resize events
                // that came earlier were ignored.
                labMessage.Visible = false;
                IsShown = true;

                frmMain_Resize(sender, e);
            }
        }

        /// <summary>
        /// Builds the title from product name, version and grid size, and adds the offsets only
        /// when any of them is non-zero; for a 2x3 grid with no offsets the suffix is " - V:[2,3]".
        /// </summary>
        void frmMain_Text()
        {
            try
            {
                if (parm.OfsWebForm.OfsTop == 0 && parm.OfsWebForm.OfsBottom == 0 && parm.OfsWebForm.OfsLeft == 0 && parm.OfsWebForm.OfsRight == 0)
                {
                    FrmText = string.Format("{0} ver.{1} - V:[{2},{3}]",
                       Application.ProductName, Application.ProductVersion, parm.row, parm.col);
                }
                else
                {
                    FrmText = string.Format("{0} ver.{1} - V:[{2},{3}] O:[{4},{5},{6},{7}]",
                       Application.ProductName, Application.ProductVersion, parm.row, parm.col
                       , parm.OfsWebForm.OfsTop, parm.OfsWebForm.OfsBottom, parm.OfsWebForm.OfsLeft, parm.OfsWebForm.OfsRight);
                }
                this.Text = FrmText;
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Returns the form to Normal first so the saved Location and Size are the restored bounds
        /// and not the maximized or minimized ones, then asks each child to close.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.WindowState != FormWindowState.Normal)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                Application.DoEvents();

                for (int i = 0; i < hExe.Length; i++)
                {
                    wsm.WebMessageClose(hExe[i]);
                }
                Application.DoEvents();

                // Reloads the file so only the chosen fields change. Holding Shift while closing
                // offers to save the current layout and options as the new defaults; the window
                // bounds are saved in every case.
                parameter pWork = new parameter();
                this.XmlSerializLoad(ref pWork);

                if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    if (MessageBox.Show("現在の設定をデフォルト設定として保存しますか？", this.Text
                        , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        pWork.row = parm.row;
                        pWork.col = parm.col;
                        pWork.OfsWebForm = parm.OfsWebForm;
                        pWork.WinOneSize = parm.WinOneSize;
                        pWork.ScrollOfs = parm.ScrollOfs;
                        pWork.AutoScroll = parm.AutoScroll;
                        pWork.Clipboard = menuClipboard.SelectedIndex;
                        pWork.UserAgent = parm.UserAgent;
                    }
                }

                pWork.WinPos = new Rectangle(this.Location, this.Size);
                // Clears the runtime fields that frmMain_Shown published, so the file no longer
                // lists this instance's handles.
                pWork.HandleMain = 0;
                pWork.HandleChild = new uint[0];
                pWork.nowCol = 0;
                pWork.nowRow = 0;
                this.XmlSerializSave(pWork);
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Does nothing until Shown has finished. A minimized window is not laid out, but its state
        /// is still recorded so that the restore counts as a state change.
        /// </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            if (!IsShown) { return; }
            try
            {
                if (this.WindowState != FormWindowState.Minimized)
                {
                    // In ALL mode the grid is laid out again; with one slot selected, the
                    // selection handler runs again so that slot fills the new client area.
                    if (menuSelectWin.SelectedIndex == 0)
                    {
                        this.websControl();
                    }
                    else
                    {
                        menuSelectWin_SelectedIndexChanged(menuSelectWin, e);
                    }

                    // Stretches the URL box over the rest of the menu width, also leaving out a
                    // width equal to the menu height. With the designer sizes (562 wide, items
                    // summing to 315, height 27) it gets 220 pixels.
                    int t = 0;
                    t += menuIndex.Width + menuWinMax.Width + menuSelectWin.Width + menuUrlAdd.Width + menuHelp.Width;
                    int w = menu.ClientSize.Width - t - menu.Height;
                    menuUrl.Size = new Size(w, menuUrl.Size.Height);

                    if (NowWindowState != this.WindowState)
                    {
                        webScrollTo();
                    }
                }
                NowWindowState = this.WindowState;
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        #endregion

        #region Control

        /// <summary>
        /// With Add true, launches the children and builds every per-slot array and menu entry; in
        /// every call it then places the children by the grid size chosen in menuWinMax.
        /// </summary>
        void websControl(bool Add = false)
        {
            try
            {
                if (Add)
                {
                    // The arrays are reallocated here, so every slot index used later refers to
                    // this allocation.
                    int maxHandle = parm.row * parm.col;
                    pExe = new Process[maxHandle];
                    hExe = new IntPtr[maxHandle];
                    vExe = new bool[maxHandle];
                    rowcol = new Point[hExe.Length];
                    menuIndexItem = new ToolStripMenuItem[hExe.Length];
                    menuIndexCmbI = new ToolStripComboBox[hExe.Length];
                    menuSelectWin.Items.Clear();
                    menuSelectWin.Items.Add("ALL");
                    // Selecting ALL here runs the selection handler, which returns at once because
                    // pExe[0] is still null.
                    menuSelectWin.SelectedIndex = 0;
                    menuWinMax.Items.Clear();

                    int readCnt;

                    // Launching is split into passes: all processes are started and found first,
                    // then after ChildExeStartWait every window is restyled and reparented, and
                    // only then are settings sent.
                    readCnt = 0;
                    for (int i = 0; i < parm.row; i++)
                    {
                        for (int j = 0; j < parm.col; j++)
                        {
                            labMessage.Text = string.Format("Start_A/C.....{0}/{1}", readCnt + 1, maxHandle);
                            ChildWebExec_1(readCnt++);
                        }
                    }
                    this.Wait(parm.ChildExeStartWait, 100);

                    readCnt = 0;
                    for (int i = 0; i < parm.row; i++)
                    {
                        for (int j = 0; j < parm.col; j++)
                        {
                            labMessage.Text = string.Format("Start_B/C.....{0}/{1}", readCnt + 1, maxHandle);
                            ChildWebExec_2(readCnt++);
                        }
                    }

                    readCnt = 0;
                    for (int i = 0; i < parm.row; i++)
                    {
                        for (int j = 0; j < parm.col; j++)
                        {
                            // A slot whose window was not found gets no settings, but still gets
                            // its grid position and menu entries so that the slot arrays stay
                            // aligned.
                            if (hExe[readCnt] != IntPtr.Zero)
                            {
                                labMessage.Text = string.Format("Start_C/C.....{0}/{1}", readCnt + 1, maxHandle);

                                if (parm.UserAgent != "")
                                {
                                    wsm.WebMessageUserAgent(hExe[readCnt], parm.UserAgent);
                                }

                                // The child is told its 1-based number, the same number shown in
                                // the menus.
                                wsm.WebMessageIndex(hExe[readCnt], readCnt + 1);
                                Application.DoEvents();

                                // The child's URL list is cleared and refilled from menuUrl so it
                                // matches the parent's list.
                                wsm.WebMessageURLClear(hExe[readCnt]);
                                foreach (object url in menuUrl.Items)
                                {
                                    wsm.WebMessageURLAdd(hExe[readCnt], url.ToString());
                                }
                                wsm.WebMessageOffset(hExe[readCnt], parm.OfsWebForm.OfsTop, parm.OfsWebForm.OfsBottom, parm.OfsWebForm.OfsLeft, parm.OfsWebForm.OfsRight);
                                if (parm.AutoScroll)
                                {
                                    wsm.WebMessageAutoScrollTo(hExe[readCnt], parm.ScrollOfs.X, parm.ScrollOfs.Y);
                                }

                                if (UrlFixed != WebSendMessage.WebSendMessage.Fixed.None) { wsm.WebMessageURLFixed(hExe[readCnt], UrlFixed); }
                                if (UrlEnable == false) { wsm.WebMessageURLEnable(hExe[readCnt], UrlEnable); }
                                if (AutoSubSetCmd.Length != 0)
                                {
                                    foreach (string sbUrl in AutoSubSetCmd)
                                    {
                                        wsm.WebMessageAutoSubset(hExe[readCnt], sbUrl);
                                    }
                                }
                            }

                            // The starting map is row-major: slot = row*col + column. In a 2x3
                            // grid, slot 4 starts at row 1, column 1 (zero-based).
                            this.rowcol[readCnt] = new Point();
                            this.rowcol[readCnt].Y = i;
                            this.rowcol[readCnt].X = j;

                            // Each slot's combo carries its slot index in Tag; choosing a position
                            // in it runs menuIndex_SelectedIndexChanged, which swaps slots.
                            this.menuIndexCmbI[readCnt] = new ToolStripComboBox();
                            this.menuIndexCmbI[readCnt].Name = "RCC" + readCnt.ToString();
                            this.menuIndexCmbI[readCnt].Size = new System.Drawing.Size(60, 22);
                            this.menuIndexCmbI[readCnt].SelectedIndexChanged += new System.EventHandler(this.menuIndex_SelectedIndexChanged);
                            this.menuIndexCmbI[readCnt].Tag = readCnt;
                            this.menuIndexCmbI[readCnt].DropDownStyle = ComboBoxStyle.DropDownList;

                            this.menuIndexItem[readCnt] = new ToolStripMenuItem();
                            this.menuIndexItem[readCnt].DropDownItems.AddRange(new ToolStripItem[] { this.menuIndexCmbI[readCnt] });
                            this.menuIndexItem[readCnt].Name = "RCI" + readCnt.ToString();
                            this.menuIndexItem[readCnt].Size = new System.Drawing.Size(120, 22);
                            // The label reads "NN:row,col" and Tag holds the same 1-based
                            // position; both change when slots swap.
                            this.menuIndexItem[readCnt].Text = String.Format("{0:D2}:{1},{2}", readCnt + 1, i + 1, j + 1);
                            this.menuIndexItem[readCnt].Tag = new int[] { i + 1, j + 1 };
                            this.menuIndex.DropDownItems.AddRange(new ToolStripItem[] { this.menuIndexItem[readCnt] });
                            // readCnt is incremented before the entry is added, so menuSelectWin
                            // lists "01".."NN" after "ALL" and SelectedIndex k stands for slot
                            // k-1.
                            readCnt++;
                            this.menuSelectWin.Items.Add(string.Format("{0:D2}", readCnt));
                            // Visible-area choices go from the full grid down to [1,1]; for a 2x2
                            // grid they are [2,2], [2,1], [1,2], [1,1], so index 0 always shows
                            // everything.
                            this.menuWinMax.Items.Add(string.Format("[{0},{1}]", parm.row - i, parm.col - j));
                        }
                    }

                    // Raises menuWinMax_SelectedIndexChanged, which lays the grid out once pExe[0]
                    // is set.
                    this.menuWinMax.SelectedIndex = 0;
                    if (this.parm.WinOneSize.Width > 0 && this.parm.WinOneSize.Height > 0)
                    {
                        this.menuSelectWin.Items.Add(string.Format("{0}({1},{2})", WOneSize, this.parm.WinOneSize.Width, this.parm.WinOneSize.Height));
                    }
                    if (parm.ScrollOfs.X != 0 || parm.ScrollOfs.Y != 0)
                    {
                        this.menuSelectWin.Items.Add(string.Format("{0}({1},{2})", ScrOfs, parm.ScrollOfs.X, parm.ScrollOfs.Y));
                    }
                    if (parm.WindowAutoSet != WinAutoSet.Off)
                    {
                        // The auto entry shows the first letter of the mode name, for example
                        // WAuto(L) or WAuto(V).
                        this.menuSelectWin.Items.Add(string.Format("{0}({1})", WAuto, parm.WindowAutoSet.ToString().Substring(0, 1)));
                    }
                    // Combo i preselects item i, which is row-major position i and matches the
                    // starting map. The change handler then sees no difference and returns without
                    // swapping.
                    readCnt = 0;
                    for (int i = 0; i < menuIndexItem.Length; i++)
                    {
                        for (int r = 0; r < parm.row; r++)
                        {
                            for (int c = 0; c < parm.col; c++)
                            {
                                this.menuIndexCmbI[i].Items.Add(string.Format("{0},{1}", r + 1, c + 1));
                            }
                        }
                        this.menuIndexCmbI[i].SelectedIndex = readCnt++;
                    }
                }

                // Cell size comes from the visible grid in menuWinMax. With a 562x322 client, a
                // 27-pixel menu and [2,2], a cell is (562-0-1)/2 = 280 wide and (322-27-0)/2 = 147
                // high.
                int maxRow, maxCol;
                WinMaxTextToInt(this.menuWinMax.Text, out maxRow, out maxCol);
                Size frmSize = this.ClientSize;
                int startX = 0;
                int OffsetY = OffsetH();
                int startY = 1;
                int width = (frmSize.Width - startX - startY) / maxCol;
                int height = (frmSize.Height - this.menu.Height - startX) / maxRow;

                for (int r = 0; r < parm.row; r++)
                {
                    for (int c = 0; c < parm.col; c++)
                    {
                        // The slot is looked up from its grid position, so after a swap each child
                        // moves to its new cell.
                        int i = RowColToIndex(r, c);

                        // Only cells inside the top-left maxRow by maxCol block are shown; every
                        // other slot is hidden and marked invisible.
                        if (c < maxCol && r < maxRow)
                        {
                            // Each window is inset by one pixel inside its cell, and dpiRate is
                            // then added. For c=1, r=0, a cell width of 280 and a menu height of
                            // 27 this gives (281,28) and 278x145, which become MoveWindow(282, 29,
                            // 279, 146) with dpiRate 1.
                            Point pWork = new Point(width * c + 1, height * r + 1 + OffsetY);
                            Size sWork = new Size(width - 2, height - 2);

                            int pX = (int)(pWork.X + dpiRate);  // width from left
                            int pY = (int)(pWork.Y + dpiRate);  // width from top
                            int wdh = (int)(sWork.Width + dpiRate);
                            int hgt = (int)(sWork.Height + dpiRate);

                            MoveWindow(hExe[i], pX, pY, wdh, hgt, 1);

                            // Offsets are sent only while building; layout-only calls keep the
                            // offsets the child already has.
                            if (Add)
                            {
                                int ofsTop = (int)(parm.OfsWebForm.OfsTop + dpiRate);
                                int ofsBotm = (int)(parm.OfsWebForm.OfsBottom + dpiRate);
                                int ofsLeft = (int)(parm.OfsWebForm.OfsLeft + dpiRate);
                                int ofsRght = (int)(parm.OfsWebForm.OfsRight + dpiRate);
                                wsm.WebMessageOffset(hExe[i], ofsTop, ofsBotm, ofsLeft, ofsRght);
                            }
                            wsm.WebMessageVisible(hExe[i], true);
                            vExe[i] = true;
                        }
                        else
                        {
                            wsm.WebMessageVisible(hExe[i], false);
                            vExe[i] = false;
                        }
                        Application.DoEvents();
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        #endregion

        #region Windows API
        /// <summary>
        /// Chooses the export by pointer size, because GetWindowLongPtr and SetWindowLongPtr are
        /// exported from user32 only in 64-bit Windows.
        /// </summary>
        static uint GetWindowLong(IntPtr hWnd, int nIndex)
        {
            if (IntPtr.Size == 4) { return GetWindowLong32(hWnd, nIndex); }
            else { return GetWindowLongPtr64(hWnd, nIndex); }
        }
        static uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong)
        {
            if (IntPtr.Size == 8) { return SetWindowLongPtr64(hWnd, nIndex, dwNewLong); }
            else { return SetWindowLong32(hWnd, nIndex, dwNewLong); }
        }

        #region 外部API

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        private static extern uint GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern uint GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern uint SetWindowLong32(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern uint SetWindowLongPtr64(IntPtr hWnd, int nIndex, uint dwNewLong);

        /// <summary>
        /// SetParent makes the child window's position relative to this form's client area, which
        /// MoveWindow in websControl relies on.
        /// </summary>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        static extern int MoveWindow(IntPtr hwnd, int x, int y, int nWidth, int nHeight, int bRepaint);

        #endregion

        #endregion

        #region Child Control

        /// <summary>
        /// Turns an empty string into null so FindWindow treats that argument as a wildcard.
        /// </summary>
        string StringNull(string s)
        {
            return (s == "") ? null : s;
        }

        /// <summary>
        /// Starts one child with a title argument built from _Title, the 1-based slot number and
        /// this form's handle; for slot 0 and handle 1234 the suffix is 1[1234]. The child's window
        /// is then looked up by that title.
        /// </summary>
        void ChildWebExec_1(int Index)
        {
            try
            {
                string AppNo = String.Format("{0}{1}[{2}]", parm._Title, Index + 1, this.Handle);
                string fName = System.IO.Path.Combine(Application.StartupPath, parm._ChildExe);

                pExe[Index] = System.Diagnostics.Process.Start(fName, AppNo);
                // Waits until the new process is idle and then for LoadWait before the first
                // window search.
                pExe[Index].WaitForInputIdle();
                Wait(parm.LoadWait, 100);

                hExe[Index] = IntPtr.Zero;
                // Polls FindWindow every 100 ms for at most 102 attempts, about ten seconds; if
                // the window is not found, hExe stays IntPtr.Zero.
                for (int i = 0; ; i++)
                {
                    hExe[Index] = WebSendMessage.WebSendMessage.FindWindow(StringNull(parm._Class), StringNull(AppNo));
                    if (hExe[Index] != IntPtr.Zero)
                    {
                        break;
                    }
                    Application.DoEvents();
                    Thread.Sleep(100);

                    if (i > 100) { break; }
                }

                return;
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Clears the popup style and adds the child style before SetParent, so the child window
        /// becomes a child of this form and is clipped to and positioned in its client area.
        /// </summary>
        void ChildWebExec_2(int Index)
        {
            try
            {
                uint r = GetWindowLong(hExe[Index], GWL_STYLE);
                r &= WS_NOT_POPUP;
                r |= WS_CHILD;
                SetWindowLong(hExe[Index], GWL_STYLE, r);

                SetParent(hExe[Index], this.Handle);

                return;
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        #endregion

        #region Size Rate

        /// <summary>
        /// Top edge of the child area in client coordinates, which is the height of the menu bar.
        /// </summary>
        int OffsetH()
        {
            return this.menu.Height;
        }

        /// <summary>
        /// Parses "[rows,cols]" text such as "[2,3]" into 2 and 3. The full grid is the starting
        /// value, but int.TryParse writes 0 whenever a piece does not parse, so the default holds
        /// only for pieces that are missing altogether.
        /// </summary>
        void WinMaxTextToInt(string Text, out int rowMax, out int colMax)
        {
            rowMax = parm.row;
            colMax = parm.col;

            try
            {
                string[] str = Text.Replace("[", "").Replace("]", "").Split(',');

                if (str.Length > 0) { int.TryParse(str[0], out rowMax); }
                if (str.Length > 1) { int.TryParse(str[1], out colMax); }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        #endregion

        #region menu Control

        private void menu_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // A dropped link is placed in the URL box.
                string url = menu_Drag(sender, e);
                if (url != string.Empty)
                {
                    menuUrl.Text = url;
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        private void menu_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                this.menu_Drag(sender, e);
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Accepts only drags that carry the UniformResourceLocator format, as browser link drags
        /// do, and reads the Text form of the data. Setting Effect to Copy accepts the drop; other
        /// data leaves the effect at None, so the drop is refused.
        /// </summary>
        string menu_Drag(object sender, DragEventArgs e)
        {
            string url = string.Empty;
            try
            {
                if (e.Data.GetDataPresent("UniformResourceLocator"))
                {
                    url = e.Data.GetData(DataFormats.Text).ToString();
                    e.Effect = DragDropEffects.Copy;
                }
            }
            catch { }

            return url;
        }

        /// <summary>
        /// Guard against re-entry: the swap below sets another slot's combo text, which raises this
        /// handler again.
        /// </summary>
        bool menuIndexSkip = false;
        /// <summary>
        /// Moves slot i to the position chosen in its combo and moves whichever slot held that
        /// position to slot i's old place. For example, if slot 1 is at 1,1 and slot 3 at 2,1,
        /// choosing 2,1 for slot 1 puts slot 3 at 1,1.
        /// </summary>
        private void menuIndex_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (menuIndexSkip) return;

            try
            {
                menuIndexSkip = true;

                int i = (int)((ToolStripComboBox)sender).Tag;
                int[] ccN = rcTextToInt(((ToolStripComboBox)sender).Text);
                int[] ccO = (int[])menuIndexItem[i].Tag;

                // Choosing the slot's current position changes nothing; this also absorbs the
                // preselection done in websControl.
                if (ccN[0] == ccO[0] && ccN[1] == ccO[1])
                {
                    return;
                }

                for (int j = 0; j < menuIndexItem.Length; j++)
                {
                    int[] ccT = (int[])menuIndexItem[j].Tag;
                    if (ccT[0] == ccN[0] && ccT[1] == ccN[1])
                    {
                        this.menuIndexItem[i].Text = String.Format("{0:D2}:{1},{2}", i + 1, ccN[0], ccN[1]);
                        this.menuIndexItem[i].Tag = new int[] { ccN[0], ccN[1] };
                        this.menuIndexItem[j].Text = String.Format("{0:D2}:{1},{2}", j + 1, ccO[0], ccO[1]);
                        this.menuIndexItem[j].Tag = new int[] { ccO[0], ccO[1] };

                        this.menuIndexCmbI[j].Text = string.Format("{0},{1}", ccO[0], ccO[1]);

                        // rowcol is zero-based while the menu tags are 1-based, hence the minus
                        // one.
                        this.rowcol[i].X = ccN[1] - 1;
                        this.rowcol[i].Y = ccN[0] - 1;

                        this.rowcol[j].X = ccO[1] - 1;
                        this.rowcol[j].Y = ccO[0] - 1;

                        // Lays out again through the selection handler, so both ALL and
                        // single-slot views show the swapped slots.
                        menuSelectWin_SelectedIndexChanged(menuSelectWin, new System.EventArgs());
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
            finally
            {
                // Cleared in finally so the guard is released after the early return and after
                // errors as well.
                menuIndexSkip = false;
            }
        }

        /// <summary>
        /// Turns "row,col" text into two numbers; any piece that does not parse becomes 0.
        /// </summary>
        int[] rcTextToInt(string text)
        {
            int[] r = new int[2];
            string[] s = text.Split(',');
            int.TryParse(s[0], out r[0]);
            int.TryParse(s[1], out r[1]);
            return r;
        }

        /// <summary>
        /// Sends the URL box text to every child that is currently shown and skips hidden ones;
        /// blank text sends nothing.
        /// </summary>
        private void menuUrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (menuUrl.Text.Trim() != "")
                {
                    for (int r = 0; r < parm.row; r++)
                    {
                        for (int c = 0; c < parm.col; c++)
                        {
                            int i = RowColToIndex(r, c);
                            if (vExe[i])
                            {
                                wsm.WebMessageURL(hExe[i], menuUrl.Text);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        private void menuUrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Enter (character 13) navigates with the typed text, which need not be in the
                // list.
                if (e.KeyChar == 13)
                {
                    menuUrl_SelectedIndexChanged(sender, new EventArgs());
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Handles the three command entries, each of which acts and then switches back to ALL, as
        /// well as the slot entries and ALL itself. A null first process means websControl has not
        /// launched the children yet, so the call is ignored.
        /// </summary>
        private void menuSelectWin_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.pExe[0] == null) return;

                // Sizes the form so that each visible child gets the WinOneSize client area: width
                // = two frame borders + (child width + border) × columns, height = caption + menu
                // + two borders + (child height + border) × rows, plus 6 for a single row. With a
                // 4x4 border, caption 23, menu 20, [1,2] and 640x360 this gives 1296 by 421.
                if (menuSelectWin.Text.StartsWith(WOneSize))
                {
                    int mRow, mCol;
                    WinMaxTextToInt(menuWinMax.Text, out mRow, out mCol);

                    int w = 0, h = 0;
                    w += SystemInformation.FrameBorderSize.Width * 2;
                    w += (parm.WinOneSize.Width + SystemInformation.FrameBorderSize.Width) * mCol;

                    h += SystemInformation.CaptionHeight;
                    h += SystemInformation.MenuHeight;
                    h += SystemInformation.FrameBorderSize.Height * 2;
                    h += (parm.WinOneSize.Height + SystemInformation.FrameBorderSize.Height) * mRow;
                    if (mRow == 1) { h += 6; }
                    w = (int)(w * dpiRate);
                    h = (int)(h * dpiRate);
                    this.Size = new Size(w, h);
                    // Ten rounds of DoEvents and 50 ms sleep, about half a second, let the resize
                    // and the relayout it causes finish before scrolling.
                    for (int i = 0; i < 1000; i += 100) { Application.DoEvents(); Thread.Sleep(50); }

                    webScrollTo();
                    // Switching back to ALL runs this handler again on the ALL path, which shows
                    // every child and lays the grid out.
                    menuSelectWin.SelectedIndex = 0;
                    return;
                }
                else if (menuSelectWin.Text.StartsWith(ScrOfs))
                {
                    webScrollTo();
                    menuSelectWin.SelectedIndex = 0;
                    return;
                }
                else if (menuSelectWin.Text.StartsWith(WAuto))
                {
                    WindowAutoSet();
                    menuSelectWin.SelectedIndex = 0;
                    return;
                }

                // -1 means ALL. Otherwise the chosen slot's position is read from rowcol, and the
                // loop finds that same slot through RowColToIndex at that position.
                int orw, orc;
                orw = orc = -1;
                if (menuSelectWin.SelectedIndex != 0)
                {
                    orw = this.rowcol[menuSelectWin.SelectedIndex - 1].Y;
                    orc = this.rowcol[menuSelectWin.SelectedIndex - 1].X;
                }
                for (int r = 0; r < parm.row; r++)
                {
                    for (int c = 0; c < parm.col; c++)
                    {
                        int i = RowColToIndex(r, c);

                        if (orw != -1)
                        {
                            if (r == orw && c == orc)
                            {
                                Size borderSize = SystemInformation.FrameBorderSize;
                                // The selected child fills the client area under the menu with its
                                // offsets turned off; all other children are hidden.
                                wsm.WebMessageOffsetOnOff(hExe[i], false);

                                int offsetH = OffsetH();
                                Point pWork = new Point(1, offsetH + 1);
                                Size sWork = new Size(ClientSize.Width - borderSize.Width / 2, ClientSize.Height - menu.Height - borderSize.Height / 2);
                                MoveWindow(hExe[i], pWork.X, pWork.Y, sWork.Width, sWork.Height, 1);

                                wsm.WebMessageVisible(hExe[i], true);
                                vExe[i] = true;
                            }
                            else
                            {
                                wsm.WebMessageVisible(hExe[i], false);
                                vExe[i] = false;
                            }
                        }
                        else
                        {
                            // ALL turns offsets back on and shows every child; websControl below
                            // then hides the ones outside the visible grid and places the rest.
                            wsm.WebMessageOffsetOnOff(hExe[i], true);
                            wsm.WebMessageVisible(hExe[i], true);
                            vExe[i] = true;
                        }
                    }
                }

                if (orw == -1) { websControl(); }
                // Scrolls after returning to ALL only when AutoScroll was requested.
                if (menuSelectWin.SelectedIndex == 0 && parm.AutoScroll)
                {
                    webScrollTo();
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Returns the index of the first entry that starts with the text, or -1 when none does.
        /// </summary>
        int menuSelectWinGetIndex(string text)
        {
            int ret = -1;
            try
            {
                for (int i = 0; i < menuSelectWin.Items.Count; i++)
                {
                    if (menuSelectWin.Items[i].ToString().StartsWith(text))
                    {
                        return i;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
            return ret;
        }

        /// <summary>
        /// Acts only when a ScrOfs entry exists, which websControl adds only for a non-zero scroll
        /// offset, and sends the offset to the children that are shown.
        /// </summary>
        void webScrollTo()
        {
            foreach (string itm in menuSelectWin.Items)
            {
                if (itm.StartsWith(ScrOfs))
                {
                    for (int i = 0; i < hExe.Length; i++)
                    {
                        if (vExe[i])
                        {
                            wsm.WebMessageScrollTo(hExe[i], parm.ScrollOfs.X, parm.ScrollOfs.Y);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// A new visible area is applied at once only in ALL mode; in single-slot view it takes
        /// effect when ALL is chosen again.
        /// </summary>
        private void menuWinMax_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (pExe[0] == null) return;

                if (menuSelectWin.SelectedIndex == 0)
                {
                    websControl();
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Finds the slot whose grid position matches by searching rowcol. With the starting 2x3
        /// map, (1,2) gives 5. An unknown position gives slot 0.
        /// </summary>
        int RowColToIndex(int Row, int Col)
        {
            int ret = 0;
            try
            {
                for (ret = 0; ret < rowcol.Length; ret++)
                {
                    if (rowcol[ret].X == Col && rowcol[ret].Y == Row) { break; }
                }
                if (ret >= rowcol.Length) { ret = 0; }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
            return ret;
        }

        // urlの追加等のイベント
        private void menuUrlAdd_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Left button adds the URL box text to the list and right button removes it, each
                // after a confirmation. Every child's list is updated to match.
                bool change = false;
                string url = menuUrl.Text.Trim();
                if (url == "") { return; }         // URLがないときはなにもしない

                if (e.Button == MouseButtons.Left)               //  Url追加
                {
                    if (MessageBox.Show("URLを追加しますか？\t\n" + menuUrl.Text.Trim(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // An exact match is required, so an entry that differs only in case or a
                        // trailing slash counts as a different URL.
                        if (menuUrl.Items.IndexOf(url) < 0)  // なければ追加
                        {
                            menuUrl.Items.Add(url);
                            for (int i = 0; i < hExe.Length; i++)
                            {
                                wsm.WebMessageURLAdd(hExe[i], url);
                            }
                            MessageBox.Show("URLを追加しました。\t\n" + url, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            change = true;
                        }
                        else
                        {
                            MessageBox.Show("URLは既にあります。\t\n" + url, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else if (e.Button == MouseButtons.Right)         // Url削除
                {
                    if (MessageBox.Show("URLを削除しますか？\t\n" + menuUrl.Text.Trim(), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (menuUrl.Items.IndexOf(url) >= 0) // あれば削除
                        {
                            menuUrl.Items.Remove(url);
                            for (int i = 0; i < hExe.Length; i++)
                            {
                                wsm.WebMessageURLDel(hExe[i], url);
                            }
                            MessageBox.Show("URLを削除しました。\t\n" + url, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            change = true;
                        }
                        else
                        {
                            MessageBox.Show("URLは既にありません。\t\n" + url, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }

                // 変更があったとき設定ファイルに書き込み
                if (change)
                {
                    // Reloads the file and replaces only its URL list with the current items,
                    // leaving every other setting as it is on disk.
                    parameter p = new parameter();
                    XmlSerializLoad(ref p);
                    p.urls = new string[menuUrl.Items.Count];
                    for (int i = 0; i < menuUrl.Items.Count; i++) { p.urls[i] = menuUrl.Items[i].ToString(); }
                    this.XmlSerializSave(p);
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        #endregion

        #region WebSend

        /// <summary>
        /// Asks one child for its current URL with this form's handle as the reply address, then
        /// pumps messages for up to 30 seconds. The reply comes through WndProc and
        /// MessageProcessing, whose Invoke runs on this thread during DoEvents and sets GetChildURL
        /// and the flag. rHandle is cleared so the answer is not forwarded outside.
        /// </summary>
        string GetChildUrlNow(int Index, bool CheckAboutBlank = false)
        {
            try
            {
                GetChildURL = "";
                GetChildURLOnOff = false;
                this.rHandle = IntPtr.Zero;
                wsm.WebMessageURLGet(hExe[Index], this.Handle);
                DateTime ncWait = DateTime.Now + new TimeSpan(0, 0, 30);
                while (!GetChildURLOnOff)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    if (ncWait < DateTime.Now) break;
                }
                if (GetChildURL == null) { GetChildURL = ""; }
                // about:blank counts as empty unless the caller asks to see it; a timeout also
                // returns empty, because the field was reset first.
                if (!CheckAboutBlank && GetChildURL == "about:blank") { GetChildURL = ""; }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
            return GetChildURL;
        }

        /// <summary>
        /// Asks each slot in turn, so with n slots this can take up to n times 30 seconds when
        /// children do not answer.
        /// </summary>
        string[] GetChildUrlNow()
        {
            string[] ret = new string[hExe.Length];
            try
            {
                for (int i = 0; i < hExe.Length; i++)
                {
                    ret[i] = GetChildUrlNow(i);
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }

            return ret;
        }

        /// <summary>
        /// Pumps messages until GetChildDataOnOff is set or 30 seconds pass, then returns whatever
        /// GetChildData holds.
        /// </summary>
        string GetChildNow()
        {
            try
            {
                DateTime ncWait = DateTime.Now + new TimeSpan(0, 0, 30);
                while (!GetChildDataOnOff)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    if (ncWait < DateTime.Now) break;
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
            return GetChildData;
        }

        /// <summary>
        /// Gathers the children that have a URL into the smallest block of cells, swapping occupied
        /// slots into empty leading cells, and then sets the visible grid to that block. It ends by
        /// running the WOneSize command when that entry exists.
        /// </summary>
        void WindowAutoSet()
        {
            try
            {
                if (parm.WindowAutoSet == WinAutoSet.Off)
                { return; }

                string[] urls = this.GetChildUrlNow();
                // This can run on a worker task, so each change to a control is made on the UI
                // thread.
                int count = 0;
                foreach (string u in urls)
                {
                    if (u != "") { count++; }
                }

                // Landscape fills rows up to parm.col wide: col = min(count, parm.col) and row =
                // count divided by parm.col, rounded up. On a 3x3 grid with 4 URLs this gives
                // [2,3].
                if (parm.WindowAutoSet == WinAutoSet.Landscape)         // 横長
                {
                    int row = 1;
                    int col = 1;

                    // count で 枠数計算
                    if (count <= parm.col) { col = count; }
                    else { col = parm.col; row = count / parm.col; if ((count % parm.col) > 0) { row++; } }

                    // 一番左に空がないか確認
                    bool fin = false;
                    // Walks the cells in order until count cells have been visited. For each empty
                    // cell it searches from the last grid position backwards for a slot with a URL
                    // and moves it there by setting that slot's combo, which runs the swap
                    // handler.
                    int cnt = 0;
                    for (int r = 0; r < row; r++)
                    {
                        for (int c = 0; c < col; c++)
                        {
                            int ifrm = RowColToIndex(r, c);
                            if (urls[ifrm] == "")               // 空き検出
                            {
                                fin = false;
                                for (int rr = 0; rr < parm.row; rr++)
                                {
                                    for (int cc = 0; cc < parm.col; cc++)
                                    {
                                        int wco = parm.col - 1 - cc;
                                        int wro = parm.row - 1 - rr;
                                        int wf = RowColToIndex(wro, wco);
                                        if (urls[wf] != "")         // urlあり発見
                                        {
                                            this.Invoke(new MethodInvoker(() => { menuIndexCmbI[wf].Text = string.Format("{0},{1}", r + 1, c + 1); }));
                                            fin = true;
                                            break;
                                        }
                                    }
                                    if (fin) { break; }
                                }
                            }
                            cnt++;
                            if (cnt >= count) { break; }
                        }
                        if (cnt >= count) { break; }
                    }
                    this.Invoke(new MethodInvoker(() => { menuWinMax.Text = string.Format("[{0},{1}]", row, col); }));
                }
                else                            //  縦長
                {
                    // Vertical works on the transposed grid: col = min(count, parm.row) and row
                    // rounds count/parm.row up, cells are read as RowColToIndex(c, r), and the
                    // result is written as [col,row]. On a 3x3 grid with 4 URLs this is [3,2],
                    // three rows by two columns.
                    int row = 1;
                    int col = 1;

                    // count で 枠数計算
                    if (count <= parm.row) { col = count; }
                    else { col = parm.row; row = count / parm.row; if ((count % parm.row) > 0) { row++; } }

                    // 一番左に空がないか確認
                    bool fin = false;
                    int cnt = 0;
                    for (int r = 0; r < row; r++)
                    {
                        for (int c = 0; c < col; c++)
                        {
                            int ifrm = RowColToIndex(c, r);
                            if (urls[ifrm] == "")               // 空き検出
                            {
                                fin = false;
                                for (int cc = 0; cc < parm.col; cc++)
                                {
                                    for (int rr = 0; rr < parm.row; rr++)
                                    {
                                        int wco = parm.col - 1 - cc;
                                        int wro = parm.row - 1 - rr;
                                        int wf = RowColToIndex(wro, wco);
                                        if (urls[wf] != "")         // urlあり発見
                                        {
                                            this.Invoke(new MethodInvoker(() => { menuIndexCmbI[wf].Text = string.Format("{0},{1}", c + 1, r + 1); }));
                                            fin = true;
                                            break;
                                        }
                                    }
                                    if (fin) { break; }
                                }
                            }
                            cnt++;
                            if (cnt >= count) { break; }
                        }
                        if (cnt >= count) { break; }
                    }
                    this.Invoke(new MethodInvoker(() => { menuWinMax.Text = string.Format("[{0},{1}]", col, row); }));
                }

                // Running the WOneSize entry resizes the form around the new visible grid; without
                // that entry only the grid changes.
                foreach (string itm in this.menuSelectWin.Items)
                {
                    if (itm.StartsWith(this.WOneSize))
                    {
                        this.Invoke(new MethodInvoker(() => { this.menuSelectWin.Text = itm; }));
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        #endregion

        #region XML
        // XmlSerializ 実行ファイル名.Xml
        public string XmlSerializFilePath()
        {
            // The settings file sits next to the executable and has the executable's name with
            // .xml in place of its extension; for MultiWinWeb.exe it is MultiWinWeb.xml.
            FileInfo f = new FileInfo(Application.ExecutablePath);
            string fnn = string.Format("{0}.xml", f.Name.Replace(f.Extension, ""));
            return System.IO.Path.Combine(Application.StartupPath, fnn);
        }
        // XmlSerializLoad
        public void XmlSerializLoad(ref parameter parm)
        {
            // Boxed as object because the shared helper takes ref object; on a failed load the
            // caller's object is left unchanged.
            object work = parm;
            XmlSerializLS(true, XmlSerializFilePath(), ref work);
            parm = (parameter)work;
        }
        // XmlSerializSave
        public void XmlSerializSave(parameter parm)
        {
            object work = parm;
            XmlSerializLS(false, XmlSerializFilePath(), ref work);
        }
        // XmlSerializLS
        public void XmlSerializLS(bool Load, string filePath, ref object dataClass)
        {
            FileStream fs = null;
            try
            {
                // The serializer uses the runtime type of the object, which is always parameter
                // for the callers above.
                XmlSerializer xs = new XmlSerializer(dataClass.GetType());

                FileInfo fn = new FileInfo(filePath);
                // When the directory does not exist, the file name is used relative to the current
                // directory instead.
                if (!Directory.Exists(fn.DirectoryName)) { filePath = string.Format(".\\{0}", fn.Name); }

                // Loading opens an existing file; saving creates or truncates it. A failed load is
                // ignored and leaves the passed object unchanged; a failed save is reported.
                FileMode fm = FileMode.Create;
                if (Load) { fm = FileMode.Open; }
                fs = new FileStream(filePath, fm);

                if (!Load) { xs.Serialize(fs, dataClass); }
                else { dataClass = xs.Deserialize(fs); }

                return;
            }
            catch (Exception exc)
            {
                if (!Load) { MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout); }
                return;
            }
            finally
            {
                if (fs != null) { fs.Close(); }
            }
        }

        #endregion

        /// <summary>
        /// Turns itself off before closing the form, so it can close the form only once.
        /// </summary>
        private void tim_Tick(object sender, EventArgs e)
        {
            try
            {
                this.tim.Enabled = false;
                this.Close();
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        /// <summary>
        /// Grows the array by one and puts the new item last; the caller's reference is replaced
        /// with the resized array.
        /// </summary>
        private void StringAdd(ref string[] Items, string Add)
        {
            int l = Items.Length;
            Array.Resize(ref Items, l + 1);
            Items[l] = Add;
        }

        /// <summary>
        /// Sleeps in step-sized pieces and pumps messages after each, then sleeps the remainder.
        /// Wait(250, 100) sleeps 100, 100 and then 50 ms.
        /// </summary>
        private void Wait(int ms, int step = 100)
        {
            int c1 = ms / step;
            int c2 = ms % step;
            for (int i = 0; i < c1; i++)
            {
                Thread.Sleep(step);
                Application.DoEvents();
            }
            Thread.Sleep(c2);
            Application.DoEvents();
        }

        #region clipboard

        /// <summary>
        /// 親ウィンドウのプロシージャをフックして、
        /// WM_CLIPBOARDUPDATEメッセージが来たときの処理
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Passes the message on first, so normal form handling is never blocked by the code
            // below.
            base.WndProc(ref m);
            try
            {
                if (m.Msg == WM_CLIPBOARDUPDATE)
                {
                    // Only one clipboard task runs at a time; updates that arrive while it is busy
                    // start no new task.
                    if (taskcb == null
                        || taskcb.Status == TaskStatus.RanToCompletion || taskcb.Status == TaskStatus.Faulted || taskcb.Status == TaskStatus.Canceled)
                    {
                        taskcb = Task.Factory.StartNew(() =>
                        {
                            MessageProcessingClipboard();
                        });
                    }
                }
                else
                {
                    // A non-empty string means the WebSendMessage helper recognized the message as
                    // a command for this form.
                    string readStr = this.wsm.GetMessage(ref m);
                    if (readStr != "")
                    {
                        // The string is queued before the task check. When a task is already
                        // running, one more drain is chained after it, since its loop may have
                        // just ended without seeing this message.
                        QueueMssage.Enqueue(readStr);
                        if (task == null
                            || task.Status == TaskStatus.RanToCompletion || task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                        {
                            task = Task.Factory.StartNew(() =>
                            {
                                MessageProcessing();
                            });
                        }
                        else
                        {
                            task = task.ContinueWith(t => MessageProcessing());
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // 動的に作る側なので失敗するかもしれないし、失敗してもしゃーないので掃いて捨てる
            }
        }

        /// <summary>
        /// クリップボードの監視処理
        /// </summary>
        void MessageProcessingClipboard()
        {
            // Runs on a pool thread. The clipboard and the controls are reached through Invoke,
            // since the clipboard must be used from an STA thread and the controls belong to the
            // UI thread.
            try
            {
                if (!IsShown) { return; }
                this.Wait(200, 100);        // 反応してから少し待つ
                bool ContainsText = false;
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        ContainsText = Clipboard.ContainsText();      // クリップボードにテキストが含まれているか
                    }));
                }
                else
                {
                    ContainsText = Clipboard.ContainsText();          // クリップボードにテキストが含まれているか
                }
                // Only text that parses as an absolute URI is used; anything else is ignored.
                if (!ContainsText) return;

                string text = "";
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        text = Clipboard.GetText().Trim();              // テキストを取得
                    }));
                }
                else
                {
                    text = Clipboard.GetText().Trim();                  // テキストを取得
                }
                // ドメイン解析
                try { Uri u = new Uri(text); }
                catch { return; }

                // Mode follows the menuClipboard order: 1 is automatic, 2 is manual.
                int mode = 1;
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        mode = menuClipboard.SelectedIndex;
                    }));
                }
                else
                {
                    mode = menuClipboard.SelectedIndex;
                }

                // Automatic mode loads the URL into the first slot whose current URL is empty.
                // When every slot has a URL, or in manual mode, a dialog asks which slot to use.
                if (mode == 1)
                {
                    for (int i = 0; i < hExe.Length; i++)
                    {
                        string nowURL = "";
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                // Runs on the UI thread, because GetChildUrlNow pumps that
                                // thread's messages while waiting for the child's reply.
                                nowURL = GetChildUrlNow(i);     // 各URL取得
                            }));
                        }
                        else
                        {
                            nowURL = GetChildUrlNow(i);     // 各URL取得
                        }
                        if (nowURL == "")                   // 空きURLならそこへ
                        {
                            wsm.WebMessageURL(hExe[i], text);
                            return;
                        }
                    }
                }

                // The dialog receives the slot count and the parent's bounds, and its SelectIndex
                // is used as a zero-based slot.
                var dlg = new frmIndex();
                dlg.MaxIndex = hExe.Length;
                dlg.ParentLocation = this.Location;
                dlg.ParentSize = this.Size;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    wsm.WebMessageURL(hExe[dlg.SelectIndex], text);
                }
            }
            catch (Exception exc)
            {
                var msg = exc.Message;
            }
        }


        /// <summary>
        /// 受信したメッセージの処理
        /// </summary>
        void MessageProcessing()
        {
            // Empties the queue. Fields are separated by newlines and the first field names a
            // MultiWinMode; each command runs on the UI thread through Invoke. An unknown name
            // makes Enum.Parse throw, which ends this run, and the remaining messages wait for the
            // next run.
            try
            {
                string Message = "";
                while (QueueMssage.TryDequeue(out Message))
                {
                    string[] sg = Message.Split('\n');
                    WebSendMessage.WebSendMessage.MultiWinMode mode = (WebSendMessage.WebSendMessage.MultiWinMode)Enum.Parse(typeof(WebSendMessage.WebSendMessage.MultiWinMode), sg[0]);
                    // Each command runs on the UI thread, which owns the controls it changes.
                    this.Invoke(new MethodInvoker(() =>
                    {
                    switch (mode)
                    {
                        case WebSendMessage.WebSendMessage.MultiWinMode.Row_OnSize:
                            // Setting the visible-grid text selects that entry, which lays the
                            // grid out again in ALL mode.
                            this.menuWinMax.Text = string.Format("[{0},{1}]", sg[1], sg[2]);
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.OneSize_OnSize:
                            // Slot "00" stands for the ALL entry.
                            if (sg[1] == "00") { sg[1] = "ALL"; }
                            this.menuSelectWin.Text = sg[1];
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.Col_OfSize:
                            foreach (string itm in this.menuSelectWin.Items)
                            {
                                if (itm.StartsWith(WOneSize))
                                {
                                    this.menuSelectWin.Text = itm;
                                    break;
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.ScrollY:
                            webScrollTo();
                            break;

                        // Auto-arrange runs on another task, because it waits for child replies
                        // that need this UI thread free.
                        case WebSendMessage.WebSendMessage.MultiWinMode.WindowSize:
                            _ = Task.Factory.StartNew(() => { WindowAutoSet(); });
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.tool_Clipboard:
                            {
                                int t = 0;
                                int.TryParse(sg[1], out t);
                                this.menuClipboard.SelectedIndex = t;
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.Navigate:
                            {
                                // Slot 0 navigates every shown child through the URL box; a slot
                                // from 1 to the slot count navigates only that child.
                                int i = 0;
                                int.TryParse(sg[1], out i);
                                if (i == 0)
                                {
                                    this.menuUrl.Text = sg[2];
                                    this.menuUrl_SelectedIndexChanged(this.menuUrl, new System.EventArgs());
                                }
                                else if (vExe.Length >= i)
                                {
                                    wsm.WebMessageURL(hExe[i - 1], sg[2]);
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.AddURL:
                            try
                            {
                                // Only absolute URIs are added, in normalized form; this does not
                                // change the children's lists or the file.
                                Uri u = new Uri(sg[1]);
                                this.menuUrl.Items.Add(u.AbsoluteUri);
                            }
                            catch { }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.DelURL:
                            // Removes the first exact match only.
                            for (int i = 0; i < this.menuUrl.Items.Count; i++)
                            {
                                if (this.menuUrl.Items[i].ToString() == sg[1])
                                {
                                    this.menuUrl.Items.RemoveAt(i);
                                    break;
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.ClearURL:
                            this.menuUrl.Items.Clear();
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.SetChildRowCol:
                            {
                                int i;
                                int.TryParse(sg[1], out i);
                                if (i > 0)
                                {
                                    // Moves the slot given in 1-based form by setting its position
                                    // combo, which swaps it with the slot holding that position.
                                    this.menuIndexCmbI[i - 1].Text = string.Format("{0},{1}", sg[2], sg[3]);
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinClose:
                            this.Close();
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinActive:
                            this.Activate();
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinClearULR:
                            {
                                // Runs the script in sg[2] in one slot, or in every slot when the
                                // number is 0 or does not parse.
                                int i;
                                int.TryParse(sg[1], out i);
                                if (i > 0)
                                {
                                    this.wsm.WebMessageJavaScript(hExe[i - 1], sg[2]);
                                }
                                else
                                {
                                    for (i = 0; i < this.hExe.Length; i++)
                                    {
                                        this.wsm.WebMessageJavaScript(hExe[i], sg[2]);
                                    }
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinJavaScriptAdd:
                            {
                                int i;
                                int.TryParse(sg[1], out i);
                                // The script mode is parsed by name; slot 0 or a number that does
                                // not parse registers the script with every child.
                                WebSendMessage.WebSendMessage.JavaScripMode m = (WebSendMessage.WebSendMessage.JavaScripMode)Enum.Parse(typeof(WebSendMessage.WebSendMessage.JavaScripMode), sg[2]);
                                if (i > 0)
                                {
                                    this.wsm.WebMessageJavaScriptAdd(hExe[i - 1], m, sg[3], sg[4]);
                                }
                                else
                                {
                                    for (i = 0; i < this.hExe.Length; i++)
                                    {
                                        this.wsm.WebMessageJavaScriptAdd(hExe[i], m, sg[3], sg[4]);
                                    }
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinJavaScriptDel:
                            {
                                int i;
                                int.TryParse(sg[1], out i);
                                if (i > 0)
                                {
                                    this.wsm.WebMessageJavaScriptDel(hExe[i - 1], sg[2]);
                                }
                                else
                                {
                                    for (i = 0; i < this.hExe.Length; i++)
                                    {
                                        this.wsm.WebMessageJavaScriptDel(hExe[i], sg[2]);
                                    }
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinJavaScriptClear:
                            {
                                int i;
                                int.TryParse(sg[1], out i);
                                if (i > 0)
                                {
                                    this.wsm.WebMessageJavaScriptClear(hExe[i - 1]);
                                }
                                else
                                {
                                    for (i = 0; i < this.hExe.Length; i++)
                                    {
                                        this.wsm.WebMessageJavaScriptClear(hExe[i]);
                                    }
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetNowURL:
                            {
                                // sg[1] is the requester's window handle and sg[2] the 1-based
                                // slot. An out-of-range slot is answered at once with the URL box
                                // text; otherwise the child is asked and its reply arrives as
                                // MultiWinGetNowURLOK.
                                uint u;
                                uint.TryParse(sg[1], out u);
                                this.rHandle = new IntPtr(u);

                                int i;
                                int.TryParse(sg[2], out i);
                                if (i <= 0 || i > this.hExe.Length)
                                {
                                    this.wsm.MultiWinMessageNowURL(this.rHandle, this.menuUrl.Text.Trim());
                                    break;
                                }
                                else
                                {
                                    wsm.WebMessageURLGet(hExe[i - 1], this.Handle);
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetNowURLOK:
                            // Completes either an internal wait in GetChildUrlNow or an outside
                            // request; only the outside case has a non-zero rHandle to forward to.
                            GetChildURL = sg[1].Trim();
                            GetChildURLOnOff = true;
                            if (rHandle != IntPtr.Zero)
                            {
                                this.wsm.MultiWinMessageNowURL(this.rHandle, GetChildURL);
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetNowHtml:
                            {
                                uint u;
                                uint.TryParse(sg[1], out u);
                                this.rHandle = new IntPtr(u);

                                int i;
                                int.TryParse(sg[2], out i);
                                // A valid slot asks the child for its HTML; an invalid one answers
                                // the requester at once with an error text.
                                if (0 < i && i <= this.hExe.Length)
                                {
                                    wsm.WebMessageHtmlGet(hExe[i - 1], this.Handle);
                                }
                                else
                                {
                                    this.wsm.MultiWinMessageNowHtml(this.rHandle, "Error Index - " + i.ToString());
                                    break;
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetNowHtmlOK:
                            // The payload is everything after the leading name and one separator,
                            // so newlines inside the HTML are kept instead of being split apart.
                            GetChildData = Message.Substring((WebSendMessage.WebSendMessage.WebMode.Get_HtmlNow.ToString()).Length + 1);
                            this.wsm.MultiWinMessageNowHtml(this.rHandle, GetChildData);
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetTitle:
                            {
                                uint u;
                                uint.TryParse(sg[1], out u);
                                this.rHandle = new IntPtr(u);

                                int i;
                                int.TryParse(sg[2], out i);
                                if (0 < i && i <= this.hExe.Length)
                                {
                                    wsm.WebMessageTitleGet(hExe[i - 1], this.Handle);
                                }
                                else
                                {
                                    this.wsm.MultiWinMessageNowTitle(this.rHandle, "Error Index - " + i.ToString());
                                    break;
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetTitleOK:
                            GetChildData = Message.Substring((WebSendMessage.WebSendMessage.WebMode.Get_Title.ToString()).Length + 1);
                            this.wsm.MultiWinMessageNowTitle(this.rHandle, GetChildData);
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetPageComp:
                            {
                                uint u;
                                uint.TryParse(sg[1], out u);
                                this.rHandle = new IntPtr(u);

                                int i;
                                int.TryParse(sg[2], out i);
                                if (0 < i && i <= this.hExe.Length)
                                {
                                    wsm.WebMessagePageCompGet(hExe[i - 1], this.Handle);
                                }
                                else
                                {
                                    this.wsm.MultiWinMessageNowPageComp(this.rHandle, false);
                                    break;
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetPageCompOK:
                            GetChildData = Message.Substring((WebSendMessage.WebSendMessage.WebMode.Get_PageComp.ToString()).Length + 1);
                            // The child's answer is parsed as a boolean; text other than True or
                            // False throws and ends this run.
                            this.wsm.MultiWinMessageNowPageComp(this.rHandle, bool.Parse(GetChildData));
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetJS:
                            {
                                uint u;
                                uint.TryParse(sg[1], out u);
                                this.rHandle = new IntPtr(u);

                                int i;
                                int.TryParse(sg[2], out i);
                                if (0 < i && i <= this.hExe.Length)
                                {
                                    wsm.WebMessageJavaScriptGet(hExe[i - 1], this.Handle, sg[3]);
                                }
                                else
                                {
                                    this.wsm.MultiWinMessageNowJavaScript(this.rHandle, "Error Index - " + i.ToString());
                                    break;
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinGetJSOK:
                            GetChildData = Message.Substring((WebSendMessage.WebSendMessage.WebMode.Get_JavaScript.ToString()).Length + 1);
                            this.wsm.MultiWinMessageNowJavaScript(this.rHandle, GetChildData);
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinSendStartupComp:
                            {
                                uint u;
                                uint.TryParse(sg[1], out u);
                                // Tells the requester whether start-up has finished, which is true
                                // only once Shown has completed.
                                this.wsm.MultiWinMessageNowStartupComp(new IntPtr(u), IsShown);
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinSendChildWebHandle:
                            {
                                uint u;
                                uint.TryParse(sg[1], out u);
                                this.wsm.MultiWinMessageNowChildWebHandle(new IntPtr(u), this.hExe);
                            }
                            break;

                        // The move is applied only when the point lies inside some screen's
                        // working area, so a form cannot be sent completely off-screen this way.
                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinSetLocation:
                            {
                                int x = 0, y = 0;
                                int.TryParse(sg[1], out x);
                                int.TryParse(sg[2], out y);
                                foreach (Screen f in Screen.AllScreens)
                                {
                                    if (f.WorkingArea.Left <= x && x <= f.WorkingArea.Right)
                                    {
                                        if (f.WorkingArea.Top <= y && y <= f.WorkingArea.Bottom)
                                        {
                                            this.Location = new Point(x, y);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinSetSize:
                            {
                                int x = 0, y = 0;
                                int.TryParse(sg[1], out x);
                                int.TryParse(sg[2], out y);
                                // Sets the size exactly as given, with no checks.
                                this.Size = new Size(x, y);
                            }
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinSetWindowState:
                            // The state is parsed by FormWindowState name, such as Maximized.
                            this.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), sg[1]);
                            break;

                        case WebSendMessage.WebSendMessage.MultiWinMode.MultiWinSubSetURL:
                            {
                                int i = 0;
                                int.TryParse(sg[1], out i);

                                // Fields 2 to 5 are four trimmed values; every later field is
                                // joined back with newlines into one block. Slot 0 does nothing
                                // here.
                                string[] u = new string[4];
                                u[0] = sg[2].Trim();
                                u[1] = sg[3].Trim();
                                u[2] = sg[4].Trim();
                                u[3] = sg[5].Trim();

                                string c = "";
                                for (int j = 6; j < sg.Length; j++)
                                {
                                    c += sg[j] + "\n";
                                }
                                c = c.Trim('\n');
                                if (i > 0) { wsm.WebMessageSubset(hExe[i - 1], u[0], u[1], u[2], u[3], c); }
                            }
                            break;
                    }
                    }));
                }
            }
            catch(Exception exc)
            {
                string tmp = exc.Message;
            }
        }


        #endregion

        private void menuAbout_Click(object sender, EventArgs e)
        {
            try
            {
                MessageBox.Show(Application.ProductName + "    " + "Version : " + Application.ProductVersion + "\r\n"
                + Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright
                , this.menuAbout.Text.Replace("(&A)", ""), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }

        private void menuClipboard_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Index 0 unregisters the clipboard listener; 1 and 2 register it, at most once.
                if (this.menuClipboard.SelectedIndex == 0)
                {
                    if (ClipboardFormatListener)
                    {
                        RemoveClipboardFormatListener(this.Handle);
                        ClipboardFormatListener = false;
                    }
                }
                else
                {
                    if (ClipboardFormatListener == false)
                    {
                        AddClipboardFormatListener(this.Handle);
                        ClipboardFormatListener = true;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBoxTimer.MessageBoxTimer.Show(exc.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, parm.ErrMsgTimeout);
            }
        }
    }
}
