/*
 * A details-mode ListView whose cells can hold live editor controls. A ListViewEditorData model
 * keeps columns and rows of LVESubItem cells, and each cell's Mode picks the one control it owns.
 * DataToListView copies the model into the list and wraps each non-Label cell of a visible row in
 * an LVEControlPanel, which Bound re-places over the cell on every WM_PAINT. A click, or Tab or
 * Enter in an editor, opens one panel at a time, and SelectedOff writes the editor's Text back to
 * the list subitem when editing moves on. A NativeWindow on the header supplies the header height
 * and can block column resizing.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ListViewEditorOne
{
    #region ListViewCheckEditor
    /// <summary>
    /// The constructor forces Details view. Panel placement and mouse hit testing both sum column
    /// widths in Columns index order and stack item heights below the header, so they rely on that
    /// one-row-per-item layout.
    /// </summary>
    public class ListViewEditorOne : System.Windows.Forms.ListView
    {
        /// <summary>
        /// Chooses which editor control an LVESubItem creates and holds. Label means the cell has
        /// no control: it is plain list text and gets no panel.
        /// </summary>
        public enum LVESubItemMode
        {
            Label,
            TextBox,
            ComboBox,
            NumericUpDown,
            DomainUpDown,
            CheckBox,
            DateTimePicker,
            Button,
            NumericTextBox,  //数値専用テキストボックス
            DateSelect,      //日付選択コンポーネント
            Dialog,          //ダイアログコンポーネント
        }

        /// <summary>
        /// The getter always reports true and the setter discards any assignment, so any code that
        /// reads this property sees double buffering on, whatever a designer or caller sets.
        /// </summary>
        protected override bool DoubleBuffered
        {
            get { return true; }
            set { }
        }  //20201128
        /// <summary>
        /// A borderless host laid over one list cell. It holds the single editor control that
        /// SetLVECPanel adds, and it remembers the Data row (RowNumber) and the list item
        /// (OwnerListItem) it belongs to. It starts hidden until Bound decides whether it is
        /// visible.
        /// </summary>
        public class LVEControlPanel : System.Windows.Forms.Panel
        {
            #region PanelInner
            /// <summary>
            /// The list item the panel sits on. Its Bounds give the panel's vertical position, and
            /// its Index is the view row that mouse clicks are matched against.
            /// </summary>
            private System.Windows.Forms.ListViewItem mOwnerListItem;
            /// <summary>
            /// True while the cell is open for editing. A click or keyboard navigation sets it, and
            /// SelectedOff clears it after copying the value back into the list.
            /// </summary>
            private bool mControlVisible;
            /// <summary>
            /// True for editors that stay shown all the time: CheckBox, Button and Dialog, as set
            /// in SetLVECPanel. Clicks on such a cell never open or close its panel.
            /// </summary>
            private bool mControlVisibleOnly;
            /// <summary>
            /// Index into Data.Items, counting hidden rows too. It therefore differs from
            /// OwnerListItem.Index as soon as any earlier Data row is hidden.
            /// </summary>
            private int mRowNumber;
            /// <summary>
            /// Subitem index of the covered cell. Bound sums the widths of all columns before it,
            /// and a value at or beyond the column count makes Bound return without placing the
            /// panel.
            /// </summary>
            private int mColumnNumber;
            /// <summary>
            /// Header height in pixels. Bound hides the panel when its top would land above this
            /// line, that is, under the header. 18 is only a starting value until
            /// DataToListViewItems copies in the measured height.
            /// </summary>
            private int mColumnHeight;
            /// <summary>
            /// Chooses the edge adjustments in Bound and the special ComboBox layout. It is copied
            /// from the cell's Mode when the panel is built.
            /// </summary>
            private LVESubItemMode mSubItemMode;

            public LVEControlPanel()
                : base()
            {
                this.mColumnNumber = -1;
                this.mColumnHeight = 18;
                this.mRowNumber = -1;
                this.mControlVisible = false;
                this.mControlVisibleOnly = false;
                // The panel stays hidden until the first Bound call places it over its cell.
                this.Visible = false;
            }

            public System.Windows.Forms.ListViewItem OwnerListItem
            {
                get { return mOwnerListItem; }
                set { mOwnerListItem = value; }
            }
            public bool ControlVisible
            {
                get { return this.mControlVisible; }
                set { this.mControlVisible = value; }
            }
            public bool ControlVisibleOnly
            {
                get { return this.mControlVisibleOnly; }
                set { this.mControlVisibleOnly = value; }
            }
            public int RowNumber
            {
                get { return this.mRowNumber; }
                set { this.mRowNumber = value; }
            }
            public int ColumnNumber
            {
                get { return this.mColumnNumber; }
                set { this.mColumnNumber = value; }
            }
            public int ColumnHeight
            {
                get { return this.mColumnHeight; }
                set { this.mColumnHeight = value; }
            }
            public LVESubItemMode  SubItemMode
            {
                get { return this.mSubItemMode; }
                set { this.mSubItemMode = value; }
            }
            /// <summary>
            /// Takes the list's current horizontal scroll position and subtracts it from the summed
            /// column widths. The value is therefore used as a pixel count, and panels slide left
            /// together with the scrolled cells.
            /// </summary>
            public void Bound(System.Windows.Forms.ListView Owner)
            {
                this.Bound(Owner, LVECommon.GetScrollPos(Owner.Handle, LVECommon.SB_HORZ));
            }
            /// <summary>
            /// Each adjustment is added to the edge it names. For example, in the default mode a
            /// cell at item top 40, height 17, column start 60 and width 80, with no scroll, gives
            /// Top 42, Height 14, Left 66, Width 74.
            /// </summary>
            public void Bound(System.Windows.Forms.ListView Owner, int LeftOffset)
            {
                // These four values are added to the cell's top, height, left and width. The
                // defaults inset an editor inside the grid lines, and the mode branches below
                // replace some or all of them.
                int TopAdjust, WidthAdjust, HeightAdjust, LeftAdjust;

                // DataToListView clears the columns while the old panels are still attached, and
                // mono paints right then; a panel whose column is gone is not placed.
                if (this.mColumnNumber >= Owner.Columns.Count)
                    return;

                TopAdjust = 2 ;
                HeightAdjust = -3;
                LeftAdjust = 6;
                WidthAdjust = -6 ;

                // ComboBox panels get a smaller inset, and the combo itself is placed again inside
                // the panel after the panel is sized.
                if (this.SubItemMode == LVESubItemMode.ComboBox)
                {
                    TopAdjust = 0;
                    HeightAdjust = -1;
                    LeftAdjust = 2;
                    WidthAdjust = -1 ;
                }
                else if (this.SubItemMode == LVESubItemMode.CheckBox)
                {
                    // CheckBox keeps the default left and width insets and changes only the
                    // vertical ones.
                    TopAdjust = 1;
                    HeightAdjust = -2;
                }
                else if (this.SubItemMode == LVESubItemMode.DateTimePicker)
                {
                    // DateTimePicker, Button and Dialog panels cover the whole cell bounds with no
                    // adjustment.
                    TopAdjust = 0 ;
                    HeightAdjust = 0 ;
                    LeftAdjust = 0 ;
                    WidthAdjust = 0 ;
                }
                else if (this.SubItemMode == LVESubItemMode.Button )
                {
                    TopAdjust = 0;
                    HeightAdjust = 0;
                    LeftAdjust = 0;
                    WidthAdjust = 0;
                }
                else if (this.SubItemMode == LVESubItemMode.DateSelect)
                {
                    // DateSelect uses the same insets as ComboBox.
                    TopAdjust = 0; ;
                    HeightAdjust = -1;
                    LeftAdjust = 2;
                    WidthAdjust = -1;
                }
                else if (this.SubItemMode == LVESubItemMode.Dialog)
                {
                    TopAdjust = 0; ;
                    HeightAdjust = 0;
                    LeftAdjust = 0;
                    WidthAdjust = 0;
                }

                // ListViewItem.Bounds is in the list's client coordinates and already reflects
                // vertical scrolling, so no vertical scroll offset is applied here.
                this.Top = this.mOwnerListItem.Bounds.Top + TopAdjust;
                this.Height = this.mOwnerListItem.Bounds.Height + HeightAdjust;

                int ColumnX = 0;
                int col;
                // The panel's left edge is the sum of the widths of all columns before
                // ColumnNumber. After the loop, col equals ColumnNumber, so the width below is
                // taken from that column.
                for (col = 0; col < this.mColumnNumber; col++)
                {
                    ColumnX += Owner.Columns[col].Width;
                }

                // Example: columns 60 and 80 wide, ColumnNumber 1, scrolled 30 pixels, default
                // mode. Left = 60 - 30 + 6 = 36 and Width = 80 - 6 = 74.
                this.Left = ColumnX - LeftOffset + LeftAdjust;
                this.Width = Owner.Columns[col].Width + WidthAdjust;

                // The ComboBox is undocked so it can sit 2 pixels above the panel's top and span
                // the panel's full width and height. The cast needs the panel's first child to be
                // the ComboBox, which SetLVECPanel arranges for this mode.
                if (this.SubItemMode == LVESubItemMode.ComboBox)
                {
                    ((System.Windows.Forms.ComboBox)this.Controls[0]).Dock = System.Windows.Forms.DockStyle.None;
                    ((System.Windows.Forms.ComboBox)this.Controls[0]).Top = -2;
                    ((System.Windows.Forms.ComboBox)this.Controls[0]).Height = this.Height;

                    ((System.Windows.Forms.ComboBox)this.Controls[0]).Left = 0;
                    ((System.Windows.Forms.ComboBox)this.Controls[0]).Width = this.Width;
                }

                // The first test keeps the panels of rows scrolled up under the header from
                // drawing over it. The other tests hide panels whose cell lies beyond the list's
                // visible extent.
                if (this.Top < this.mColumnHeight || this.Top > Owner.Top + Owner.Height ||
                    this.Left > Owner.Width || this.Left + this.Width < 0)
                {
                    this.Visible = false;
                }
                else if (this.mControlVisibleOnly == false && this.mControlVisible == false)
                {
                    // Inside the visible area, a panel shows only while it is being edited or when
                    // its editor is always visible.
                    this.Visible = false;
                }
                else
                {
                    this.Visible = true;
                }

                // Refresh repaints the panel at once, because Bound runs during the list's own
                // WM_PAINT handling.
                this.Refresh();
            }
            #endregion
        }

        /// <summary>
        /// Subclasses the list view's native header window. It reads the header's height, and when
        /// ColumnWidthChanged is false it neutralises the header's cursor and left-click messages.
        /// </summary>
        public class ListViewHeader : System.Windows.Forms.NativeWindow
        {
            #region HeaderInner
            [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
            private struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }

            /// <summary>
            /// Win32 import used to find the list's header child window by its window class name.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            private static extern IntPtr FindWindowEx(
              IntPtr hWnd,          // handle to parent window
              IntPtr hwndChildAfter,        // handle to child window
              string lpszClass,     // class name
              string lpszWindow     // window name
            );

            /// <summary>
            /// Win32 import that returns the header's client rectangle; the rectangle's height
            /// becomes ColumnHeight.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            private static extern bool GetClientRect(
                IntPtr hwnd,
                ref RECT lpRect
            );

            /// <summary>
            /// The header handle last assigned, or zero until one is found. Callers compare it with
            /// IntPtr.Zero to decide whether the lookup still has to run.
            /// </summary>
            private IntPtr ptrHWnd;
            /// <summary>
            /// When false, WndProc neutralises WM_SETCURSOR and WM_LBUTTONDOWN, so dividers cannot
            /// be dragged and headers cannot be clicked. It starts as true.
            /// </summary>
            private bool mColumnWidthChanged;
            private int mColumnHeight;

            public ListViewHeader()
            {
                this.mColumnWidthChanged = true;
                // 18 pixels is assumed until SetHandle measures the real header.
                this.mColumnHeight = 18;
                this.ptrHWnd = IntPtr.Zero;
            }
            /// <summary>
            /// Attaches to the given header window right away and measures its height.
            /// </summary>
            public ListViewHeader(IntPtr ControlHandle)
            {
                this.mColumnWidthChanged = true;
                this.SetHandle(ControlHandle);
            }

            /// <summary>
            /// Detaches from the native window if the wrapper is collected while it is still
            /// assigned.
            /// </summary>
            ~ListViewHeader()
            {
                this.ReleaseHandle();
            }

            public IntPtr hSysHeader
            {
                get { return this.ptrHWnd; }
                set { this.SetHandle(value); }
            }
            /// <summary>
            /// Attaches to the first child of OwnerHandle whose class is SysHeader32, the standard
            /// header control class. If there is no such child, zero is stored, hSysHeader stays
            /// zero, and the next caller looks again.
            /// </summary>
            public IntPtr GetSysHeaderHandle(IntPtr OwnerHandle)
            {
                IntPtr ptrSRet = FindWindowEx(OwnerHandle, IntPtr.Zero, "SysHeader32", null);
                this.SetHandle(ptrSRet);
                return ptrSRet;
            }

            /// <summary>
            /// Releases any earlier window first, because a NativeWindow can hold only one handle.
            /// It then subclasses the new handle and records its client height. If GetClientRect
            /// fails, the previous ColumnHeight is kept.
            /// </summary>
            void SetHandle(IntPtr Handle)
            {
                if (this.Handle != IntPtr.Zero)
                {
                    this.ReleaseHandle();
                }

                this.AssignHandle(Handle);

                RECT rc = new RECT();
                if (GetClientRect(Handle, ref rc))
                {
                    this.mColumnHeight = rc.Bottom - rc.Top;
                }

                this.ptrHWnd = Handle;
            }

            /// <summary>
            /// Setting Msg to 0 turns the message into WM_NULL, which the default window procedure
            /// ignores. The blocked message still passes through base.WndProc, but has no effect.
            /// </summary>
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                switch (m.Msg)
                {
                    case 0x020:     //WM_SETCURSOR
                    case 0x0201:    //WM_LBUTTONDOWN
                        if (this.mColumnWidthChanged == false)
                        {
                            m.Msg = 0;
                        }
                        break;
                }
                base.WndProc(ref m);
            }

            public bool ColumnWidthChanged
            {
                get { return this.mColumnWidthChanged; }
                set { this.mColumnWidthChanged = value; }
            }
            public int ColumnHeight
            {
                get { return this.mColumnHeight; }
                set { this.mColumnHeight = value; }
            }
            #endregion
        }

        #region Common
        /// <summary>
        /// Holds the scroll-bar constants and the GetScrollPos import shared by panel placement and
        /// mouse hit testing.
        /// </summary>
        public class LVECommon
        {
            #region Inner
            // 1 = Vertical scroll ビット値
            public const int SB_VERT = 0x1;

            // 0 = Horizontal scroll ビット値
            public const int SB_HORZ = 0x0;

            // スクロールバーの位置を返す
            [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetScrollPos", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            public static extern int GetScrollPos(IntPtr hWnd, int nBar);

            #endregion
        }
        #endregion

        #region LVE
        /// <summary>
        /// The model the list is built from. Changes to it reach the screen only through
        /// DataToListView.
        /// </summary>
        public ListViewEditorData Data;
        /// <summary>
        /// Wrapper for the native header. It gets its handle later, from WndProc or DataToListView,
        /// because the header window exists only after the list's own handle has been created.
        /// </summary>
        private ListViewHeader lstHeader;
        /// <summary>
        /// True until the first WM_PAINT that runs after DataToListView; that paint calls
        /// ListViewToData once and clears the flag.
        /// </summary>
        private bool bStartWaint; //20201107 自動ListViewToDataを起動させるために追加
        /// <summary>
        /// False until DataToListView runs. While false, WM_PAINT neither places panels nor syncs
        /// data.
        /// </summary>
        private bool bWndProcOn;  //保存されているデータをビューに反映
        /// <summary>
        /// Set when a panel is opened by a click or a key. While it is set, every paint moves focus
        /// into the open editor.
        /// </summary>
        private bool FoucusMode;
        /// <summary>
        /// Data row and column of the editor that had focus when Tab was handled. timerFocus_Tick
        /// starts the search for the next cell from here.
        /// </summary>
        private int CtrlVisibleRow;
        private int CtrlVisibleCol;
        /// <summary>
        /// Set when Tab is handled. While it is set, Control_NextVisible defers the move through
        /// timerFocus instead of opening the next cell at once.
        /// </summary>
        private bool CtrlVisibleTab;
        /// <summary>
        /// Debounce flag. It is set after each key seen by Control_PreviewKeyDown and cleared 50 ms
        /// later by timerNextKey, so a repeat of the same press is ignored.
        /// </summary>
        private bool NextKey;
        /// <summary>
        /// Extra pixels added to ListHeight and ListWidth on top of the header, rows and columns.
        /// </summary>
        private int ListHeightWidthOffset = 4;
        /// <summary>
        /// When true, Enter in an editor moves editing to the next editable cell.
        /// </summary>
        public bool EnterNextFoucus = true;
        /// <summary>
        /// When true, Tab moves editing to the next editable cell and is kept out of the form's
        /// normal focus cycle.
        /// </summary>
        public bool TabNextFoucus = true;


        /// <summary>
        /// Model behind the list: column definitions plus rows. DataToListView renders it, and
        /// ListViewToData copies the list's columns back into it.
        /// </summary>
        public class ListViewEditorData
        {
            public LVEColumnHeader ColumnHeader;
            public LVEItems Items;

            public ListViewEditorData()
            {
                this.ColumnHeader = new LVEColumnHeader();
                this.Items = new LVEItems();
            }
        }
        /// <summary>
        /// Ordered list of ColumnHeader objects kept in an untyped ArrayList. The indexer casts, so
        /// only ColumnHeader instances may be stored. The same instances are handed to the list's
        /// Columns collection.
        /// </summary>
        public class LVEColumnHeader
        {
            private System.Collections.ArrayList pColumnHeader;
            public LVEColumnHeader()
            {
                this.pColumnHeader = new System.Collections.ArrayList();
            }

            /// <summary>
            /// Adds a left-aligned column 60 pixels wide.
            /// </summary>
            public void Add(string Text)
            {
                this.Add(Text, 60, System.Windows.Forms.HorizontalAlignment.Left);
            }
            public void Add(string Text, int Width, System.Windows.Forms.HorizontalAlignment TextAlign)
            {
                System.Windows.Forms.ColumnHeader ch = new System.Windows.Forms.ColumnHeader();
                ch.Text = Text;
                ch.Width = Width;
                ch.TextAlign = TextAlign;

                this.Add(ch);
            }

            public void Add(System.Windows.Forms.ColumnHeader ColumnHeader)
            {
                this.pColumnHeader.Add(ColumnHeader);
            }
            public void Insert(int index, System.Windows.Forms.ColumnHeader ColumnHeader)
            {
                this.pColumnHeader.Insert(index, ColumnHeader);
            }
            public void RemoveAt(int index)
            {
                this.pColumnHeader.RemoveAt(index);
            }
            public void Clear()
            {
                this.pColumnHeader.Clear();
            }
            public int Count
            {
                get { return this.pColumnHeader.Count; }
            }
            public System.Windows.Forms.ColumnHeader this[int index]
            {
                get { return (System.Windows.Forms.ColumnHeader)this.pColumnHeader[index]; }
                set { this.pColumnHeader[index] = value; }
            }
        }
        /// <summary>
        /// Rows of the model, each an LVEItem. The indexer casts each entry back to LVEItem, so
        /// nothing else may be stored.
        /// </summary>
        public class LVEItems
        {
            private System.Collections.ArrayList pItems;
            public LVEItems()
            {
                this.pItems = new System.Collections.ArrayList();
            }

            /// <summary>
            /// Drops every row's references when the collection itself is collected.
            /// </summary>
            ~LVEItems()
            {
                this.Finally();
                this.pItems = null;
            }
            /// <summary>
            /// Calls Finally on each row, which nulls the references of every cell, and then
            /// empties the list. Clear is the same call, so clearing rows also drops their editor
            /// references.
            /// </summary>
            public void Finally()
            {
                if (this.pItems != null)
                {
                    for (int i = 0; i < this.pItems.Count; i++)
                    {
                        ((LVEItem)this.pItems[i]).Finally();
                    }
                    this.pItems.Clear();
                }
            }
            /// <summary>
            /// Adds one row that has the given number of Label cells.
            /// </summary>
            public void Create(int ColumnHeaderCount)
            {
                this.Create(1, ColumnHeaderCount);
            }
            /// <summary>
            /// Appends AddCount rows, each with ColumnHeaderCount cells in Label mode. A count of
            /// zero or less adds nothing.
            /// </summary>
            public void Create(int AddCount, int ColumnHeaderCount)
            {
                for (int i = 0; i < AddCount; i++)
                {
                    LVEItem NewRow = new LVEItem();
                    NewRow.Create(ColumnHeaderCount);
                    this.Add(NewRow);
                }
            }
            public void Add(LVEItem Item)
            {
                this.pItems.Add(Item);
            }
            public void Insert(int index, LVEItem Item)
            {
                this.pItems.Insert(index, Item);
            }
            public void RemoveAt(int index)
            {
                this.pItems.RemoveAt(index);
            }
            public void Clear()
            {
                this.Finally();
            }
            public int Count
            {
                get { return this.pItems.Count; }
            }
            public LVEItem this[int index]
            {
                get { return (LVEItem)this.pItems[index]; }
                set { this.pItems[index] = value; }
            }
        }
        /// <summary>
        /// One row: an ordered list of LVESubItem cells. Index 0 is the list item's own text
        /// column.
        /// </summary>
        public class LVEItem
        {
            private System.Collections.ArrayList pSubItem;
            public object tag { get; set; } //データの保存用　コードでデータを保存できる
            /// <summary>
            /// Hidden rows are skipped by DataToListViewItems but keep their index in Data. That is
            /// why panels store the Data row separately from the list item.
            /// </summary>
            public bool Visible = true;     //表示非表示切り替え

            public LVEItem()
            {
                this.pSubItem = new System.Collections.ArrayList();
            }
            ~LVEItem()
            {
                this.Finally();
                this.pSubItem = null;
            }
            /// <summary>
            /// Nulls every cell's references and then empties the row.
            /// </summary>
            public void Finally()
            {
                if (this.pSubItem != null)
                {
                    for (int i = 0; i < this.pSubItem.Count; i++)
                    {
                        ((LVESubItem)this.pSubItem[i]).Finally();
                    }
                    this.pSubItem.Clear();
                }
            }

            public void Create()
            {
                this.Create(1);
            }
            /// <summary>
            /// Appends AddCount new cells. Each starts in Label mode with an empty ListViewSubItem.
            /// </summary>
            public void Create(int AddCount)
            {
                for (int i = 0; i < AddCount; i++)
                {
                    LVESubItem NewSubItem = new LVESubItem();
                    this.Add(NewSubItem);
                }
            }
            public void Add(LVESubItem SubItem)
            {
                this.pSubItem.Add(SubItem);
            }
            public void Insert(int index, LVESubItem SubItem)
            {
                this.pSubItem.Insert(index, SubItem);
            }
            public void RemoveAt(int index)
            {
                this.pSubItem.RemoveAt(index);
            }
            public void Clear()
            {
                this.Finally();
            }
            public int Count
            {
                get { return this.pSubItem.Count; }
            }
            public LVESubItem this[int index]
            {
                get { return (LVESubItem)this.pSubItem[index]; }
                set { this.pSubItem[index] = value; }
            }
        }

        /// <summary>
        /// One cell. Mode decides which single control field is non-null, and Text reads or writes
        /// the value through that control. Label cells keep their text in ListViewSubItem only.
        /// </summary>
        public class LVESubItem
        {
            private LVESubItemMode mMode;
            public System.Windows.Forms.TextBox TextBox;
            public NumericUpDownPlus NumericUpDown; //20201109
            public DomainUpDownPlus DomainUpDown; //20201109
            public System.Windows.Forms.CheckBox CheckBox;
            public System.Windows.Forms.ComboBox ComboBox;
            public System.Windows.Forms.DateTimePicker DateTimePicker;
            public System.Windows.Forms.Button Button;
            public NumericTextBox NumericTextBox;
            public System.Windows.Forms.ListViewItem.ListViewSubItem ListViewSubItem;
            public DateSelect DateSelect;     //20210313
            public Dialog Dialog;             //20210322


            #region LVESubItemInner   
            /// <summary>
            /// A new cell starts as Label, so only ListViewSubItem is created.
            /// </summary>
            public LVESubItem()
            {
                this.mMode = LVESubItemMode.Label;
                this.TextBox = null;
                this.NumericUpDown = null;
                this.DomainUpDown = null;
                this.CheckBox = null;
                this.ComboBox = null;
                this.DateTimePicker = null;
                this.Button = null;
                this.NumericTextBox = null;
                this.DateSelect = null;
                this.Dialog = null;

                this.ListViewSubItem = new System.Windows.Forms.ListViewItem.ListViewSubItem();
            }

            ~LVESubItem()
            {
                this.Finally();
            }

            /// <summary>
            /// Only clears references. The controls are not disposed here and may still be hosted
            /// by a panel.
            /// </summary>
            public void Finally()
            {
                this.TextBox = null;
                this.NumericUpDown = null;
                this.DomainUpDown = null;
                this.CheckBox = null;
                this.ComboBox = null;
                this.DateTimePicker = null;
                this.Button = null;
                this.NumericTextBox = null;
                this.DateSelect = null;
                this.Dialog = null;
                this.ListViewSubItem = null;
            }

            /// <summary>
            /// Switching to a different mode discards the old control and creates a new one, so the
            /// cell's value and any settings made on the old control are lost. Assigning the
            /// current mode again keeps the existing control. Set Mode first, then configure the
            /// control and set Text.
            /// </summary>
            public LVESubItemMode Mode
            {
                get { return this.mMode; }
                set
                {
                    if (this.mMode != value)
                    {   //新しいモードへ

                        // Every control field, ListViewSubItem included, is cleared first.
                        // Afterwards exactly the one field that matches the new mode is non-null.
                        if (this.TextBox != null) { this.TextBox = null; }
                        if (this.NumericUpDown != null) { this.NumericUpDown = null; }
                        if (this.DomainUpDown != null) { this.DomainUpDown = null; }
                        if (this.CheckBox != null) { this.CheckBox = null; }
                        if (this.ComboBox != null) { this.ComboBox = null; }
                        if (this.DateTimePicker != null) { this.DateTimePicker = null; }
                        if (this.Button != null) { this.Button = null; }
                        if (this.NumericTextBox != null) { this.NumericTextBox = null; }
                        if (this.DateSelect != null) { this.DateSelect = null; }
                        if (this.Dialog != null) { this.Dialog = null; }
                        if (this.ListViewSubItem != null) { this.ListViewSubItem = null; }


                        // Each typed-text editor is created with IME input off or disabled.
                        // CheckBox, Button, DateSelect and Dialog keep the default IME mode.
                        switch (value)
                        {
                            case LVESubItemMode.Label:
                                this.ListViewSubItem = new System.Windows.Forms.ListViewItem.ListViewSubItem();
                                break;
                            case LVESubItemMode.TextBox:
                                this.TextBox = new System.Windows.Forms.TextBox();
                                this.TextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
                                break;
                            case LVESubItemMode.NumericUpDown:
                                this.NumericUpDown = new NumericUpDownPlus();
                                this.NumericUpDown.ImeMode = System.Windows.Forms.ImeMode.Disable;
                                break;
                            case LVESubItemMode.DomainUpDown:
                                this.DomainUpDown = new DomainUpDownPlus();
                                this.DomainUpDown.ImeMode = System.Windows.Forms.ImeMode.Off;
                                break;
                            case LVESubItemMode.ComboBox:
                                this.ComboBox = new System.Windows.Forms.ComboBox();
                                this.ComboBox.ImeMode = System.Windows.Forms.ImeMode.Off;
                                break;
                            case LVESubItemMode.CheckBox:
                                this.CheckBox = new System.Windows.Forms.CheckBox();
                                break;
                            case LVESubItemMode.DateTimePicker:
                                this.DateTimePicker = new System.Windows.Forms.DateTimePicker();
                                this.DateTimePicker.ImeMode = System.Windows.Forms.ImeMode.Off;
                                break;
                            case LVESubItemMode.Button:
                                this.Button = new System.Windows.Forms.Button();
                                break;
                            case LVESubItemMode.NumericTextBox:
                                this.NumericTextBox = new NumericTextBox();
                                this.NumericTextBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
                                break;
                            case LVESubItemMode.DateSelect:
                                this.DateSelect = new DateSelect();
                                break;
                            case LVESubItemMode.Dialog:
                                this.Dialog = new Dialog();
                                break;
                        }

                        this.mMode = value;
                    }
                }
            }

            public string Text
            {
                get
                {
                    string Data = "";

                    switch (this.mMode)
                    {
                        case LVESubItemMode.Label:
                            Data = this.ListViewSubItem.Text;
                            break;
                        case LVESubItemMode.TextBox:
                            Data = this.TextBox.Text;
                            break;
                        case LVESubItemMode.NumericUpDown:
                            // Uses the decimal's own ToString under the current culture, not the
                            // control's displayed format.
                            Data = this.NumericUpDown.Value.ToString();
                            break;
                        case LVESubItemMode.DomainUpDown:
                            Data = this.DomainUpDown.Text;
                            break;
                        case LVESubItemMode.ComboBox:
                            // A DropDownList combo with no items returns an empty string;
                            // otherwise the combo's current text is returned.
                            if (this.ComboBox.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)//20201109
                            {
                                if (this.ComboBox.Items.Count > 0)
                                {
                                    Data = this.ComboBox.Text;
                                }
                            }
                            else
                            {
                                Data =  this.ComboBox.Text;
                            }
                            break;
                        case LVESubItemMode.CheckBox:
                            // CheckBox cells return the caption text, not the checked state.
                            Data = this.CheckBox.Text;
                            break;
                        case LVESubItemMode.DateTimePicker:
                            // Returns the date alone in the current culture's long date pattern;
                            // the time of day is dropped.
                            Data = this.DateTimePicker.Value.ToLongDateString();
                            break;
                        case LVESubItemMode.Button:
                            Data = this.Button.Text;
                            break;
                        case LVESubItemMode.NumericTextBox:
                            // GetText normalizes the entry first, so the returned text is already
                            // clamped and formatted.
                            Data = this.NumericTextBox.GetText();
                            break;
                        case LVESubItemMode.DateSelect:
                            // Returns the texts of the visible combos joined together.
                            Data = this.DateSelect.GetText();
                            break;
                        case LVESubItemMode.Dialog:
                            Data = this.Dialog.Text;
                            break;
                    }

                    return Data;
                }
                // In the modes wrapped in try, a failure shows a warning box and the control keeps
                // its previous value. Label, TextBox, CheckBox and Button cells take the string as
                // given.
                set
                {
                    switch (this.mMode)
                    {
                        case LVESubItemMode.Label:
                            this.ListViewSubItem.Text = value;
                            break;
                        case LVESubItemMode.TextBox:
                            this.TextBox.Text = value;
                            break;
                        case LVESubItemMode.NumericUpDown:
                            try
                            {
                                // decimal.Parse uses the current culture. A parsed value outside
                                // the control's Minimum and Maximum also ends in the warning box,
                                // because NumericUpDown rejects it.
                                this.NumericUpDown.Value = decimal.Parse(value);
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("NumericUpDown Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                        case LVESubItemMode.DomainUpDown:
                            try
                            {
                                this.DomainUpDown.Text = value;
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("DomainUpDown Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                        case LVESubItemMode.ComboBox:
                            try
                            {
                                this.ComboBox.Text = value;
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("ComboBox Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                        case LVESubItemMode.CheckBox:
                            this.CheckBox.Text = value;
                            break;
                        case LVESubItemMode.DateTimePicker:
                            try
                            {
                                // The control parses the string itself, and a string it cannot
                                // parse ends in the warning box.
                                this.DateTimePicker.Text = value;
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("DateTimePicker Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                        case LVESubItemMode.Button:
                            this.Button.Text = value;
                            break;
                        case LVESubItemMode.NumericTextBox:
                            try
                            {
                                this.NumericTextBox.SetText(value);
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("NumericTextBox Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                        case LVESubItemMode.DateSelect:
                            try
                            {
                                DateTime dt;
                                // When parsing fails, dt stays DateTime.MinValue, which the
                                // SelectDateTime setter clamps up to MinDate. A bad string
                                // therefore selects the earliest allowed date and shows no
                                // warning.
                                DateTime.TryParse(value, out dt);
                                this.DateSelect.SelectDateTime = dt;
                                // Raises the DateSelect's LostFocus so its subscribers hear about
                                // the new value without any focus change.
                                this.DateSelect.LastFoucus();
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("DateSelect Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                        case LVESubItemMode.Dialog:
                            try
                            {
                                this.Dialog.Text = value;
                            }
                            catch (Exception e)
                            {
                                System.Windows.Forms.MessageBox.Show("Dialog Error : " + e.Message,
                                    "ListViewEditor.LVESubItems.Text",
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Warning);
                            }
                            break;
                    }
                }
            }
            /// <summary>
            /// The panel is passed by ref so that a null panel can be replaced with a new one.
            /// Existing children are removed, then the cell's editor is docked to fill the panel;
            /// Label cells add nothing. A control has one parent, so adding the editor here moves
            /// it out of any panel it was in before.
            /// </summary>
            public void SetLVECPanel(ref LVEControlPanel cPanel)
            {
                if (cPanel == null)
                {
                    cPanel = new LVEControlPanel();
                }

                cPanel.Controls.Clear();


                switch (this.mMode)
                {
                    case LVESubItemMode.TextBox:
                        this.TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.TextBox.BorderStyle = System.Windows.Forms.BorderStyle.None; //20201129
                        cPanel.Controls.Add(this.TextBox);
                        break;
                    case LVESubItemMode.NumericUpDown:
                        this.NumericUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.NumericUpDown.BorderStyle = System.Windows.Forms.BorderStyle.None; //20201129
                        cPanel.Controls.Add(this.NumericUpDown);
                        break;
                    case LVESubItemMode.DomainUpDown:
                        this.DomainUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.DomainUpDown.BorderStyle = System.Windows.Forms.BorderStyle.None; //20201129
                        cPanel.Controls.Add(this.DomainUpDown);
                        break;
                    case LVESubItemMode.ComboBox:
                        this.ComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.ComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                        cPanel.Controls.Add(this.ComboBox);
                        break;
                    case LVESubItemMode.CheckBox:
                        this.CheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.CheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
                        this.CheckBox.BackColor = System.Drawing.SystemColors.Window;
                        this.CheckBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                        cPanel.Controls.Add(this.CheckBox);
                        // CheckBox, Button and Dialog panels are marked always visible. They show
                        // whenever their cell is in view, and clicks go straight to the control
                        // instead of opening the panel.
                        cPanel.ControlVisibleOnly = true;
                        break;
                    case LVESubItemMode.DateTimePicker:
                        this.DateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
                        cPanel.Controls.Add(this.DateTimePicker);
                        break;
                    case LVESubItemMode.Button:
                        this.Button.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.Button.BackColor = System.Drawing.SystemColors.Control;
                        // The font is made 0.8 point smaller once, while the Button is in no panel
                        // yet. Building the panels again moves it from its old panel unchanged.
                        if (this.Button.Parent == null)
                            this.Button.Font = new System.Drawing.Font(this.Button.Font.Name, this.Button.Font.Size - 0.8f);

                        cPanel.Controls.Add(this.Button);
                        cPanel.ControlVisibleOnly = true;
                        break;
                    case LVESubItemMode.NumericTextBox:
                        this.NumericTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.NumericTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None; //20201129
                        cPanel.Controls.Add(this.NumericTextBox);
                        break;
                    case LVESubItemMode.DateSelect:
                        this.DateSelect.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.DateSelect.BorderStyle = System.Windows.Forms.BorderStyle.None; //20201129
                        cPanel.Controls.Add(this.DateSelect);
                        break;
                    case LVESubItemMode.Dialog:
                        this.Dialog.Dock = System.Windows.Forms.DockStyle.Fill;
                        this.Dialog.BackColor = System.Drawing.SystemColors.Control;
                        cPanel.Controls.Add(this.Dialog);
                        cPanel.ControlVisibleOnly = true;
                        break;
                }

            }
            #endregion
        }

        #region 追加拡張   20201109

        //数値テキストボックス
        public class NumericTextBox : System.Windows.Forms.TextBox
        {
            /// <summary>
            /// KeyString filters only typed characters. Minimum, Maximum and Format are applied
            /// when the text is normalized in OnLostFocus.
            /// </summary>
            public NumericTextBox()
            {
                this.ImeMode = System.Windows.Forms.ImeMode.Disable;
                this.Minimum = double.MinValue;
                this.Maximum = double.MaxValue;
                this.Format = "";
                this.KeyString = "0123456789.+-";
            }
            /// <summary>
            /// These bounds are applied by OnLostFocus and are not checked against each other. With
            /// Minimum above Maximum, a value is first raised to Minimum and then lowered to
            /// Maximum, so it ends at Maximum.
            /// </summary>
            public double Minimum { get; set; }
            public double Maximum { get; set; }
            /// <summary>
            /// Format specifier that GetFormat places after "{0:". Empty means default double
            /// formatting. For example, Format N2 turns 3.14159 into 3.14.
            /// </summary>
            public string Format { get; set; }
            public string KeyString { get; set; }

            /// <summary>
            /// Enter normalizes the text at once through OnLostFocus. This also raises LostFocus,
            /// while focus stays in the box.
            /// </summary>
            protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                {
                    //エンターキーでフォーカスを抜ける
                    this.OnLostFocus(new EventArgs());
                }

                base.OnKeyDown(e);
            }

            protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
            {
                // Backspace and the other control characters are below 0x20, so they always pass
                // the filter.
                if (e.KeyChar >= 0x20) //ｸﾘｯﾌﾟﾎﾞｰﾄﾞからの入力も許可
                {
                    //KeyStringに定義されている文字以外は入力されないようにする
                    if (this.KeyString.IndexOf(e.KeyChar.ToString()) < 0)
                    {
                        e.Handled = true;
                    }
                }
                base.OnKeyPress(e);
            }

            /// <summary>
            /// Trims the text, parses it (any parse failure counts as 0), clamps it into
            /// Minimum..Maximum and reformats it. Example: Minimum 0, Format N1 and text " -2.5 "
            /// give -2.5, which is raised to 0 and shown as 0.0. Empty text stays empty.
            /// </summary>
            protected override void OnLostFocus(System.EventArgs e)
            {
                this.Text = this.Text.Trim();
                if (this.Text != "")
                {
                    double Value = this.Val(this.Text);
                    if (Value < this.Minimum)
                        Value = this.Minimum;
                    if (Value > this.Maximum)
                        Value = this.Maximum;
                    this.Text = string.Format(this.GetFormat(), Value);
                }
                base.OnLostFocus(e);
            }

            /// <summary>
            /// Normalizes before returning, so text that was typed but never left is still clamped
            /// and formatted. Each call also raises LostFocus.
            /// </summary>
            public string GetText()
            {
                this.OnLostFocus(new EventArgs());
                return this.Text;
            }

            /// <summary>
            /// Stores the string and normalizes it at once. A non-numeric string becomes 0, clamped
            /// into range.
            /// </summary>
            public void SetText(String data)
            {
                this.Text = data;
                this.OnLostFocus(new EventArgs());
            }

            #region original method
            /// <summary>
            /// Builds the composite format used by OnLostFocus: "{0}" when Format is empty,
            /// otherwise "{0:" + Format + "}".
            /// </summary>
            private string GetFormat()
            {
                string Format = "{0}";
                if (this.Format != "")
                {
                    Format = "{0:" + this.Format + "}";
                }
                return Format;
            }

            /// <summary>
            /// Parses with the current culture and returns 0 for anything that fails, including an
            /// empty string.
            /// </summary>
            private double Val(string data)
            {
                double ret = 0;
                try
                {
                    ret = double.Parse(data.Trim());
                }
                catch
                {
                }
                return ret;
            }
            #endregion

            #region override properties
            /// <summary>
            /// The setter ignores the requested value and always stores Disable, so IME input
            /// cannot be switched back on through ImeMode.
            /// </summary>
            protected override ImeMode ImeModeBase
            {
                get
                {
                    return base.ImeModeBase;
                }
                set
                {
                    base.ImeModeBase = ImeMode.Disable;
                }
            }
            #endregion
        }

        //数値アップダウン
        public class NumericUpDownPlus : System.Windows.Forms.NumericUpDown
        {
            /// <summary>
            /// Set when a Tab preview came back marked as an input key, which the list's key
            /// handler does when it has queued a move. OnLeave then keeps focus here once.
            /// </summary>
            private bool OnTab = false;
            /// <summary>
            /// The base call runs first because it raises the PreviewKeyDown event, and a
            /// subscriber to that event may set the IsInputKey value that the check below reads.
            /// </summary>
            protected override void OnPreviewKeyDown(System.Windows.Forms.PreviewKeyDownEventArgs e)
            {
                base.OnPreviewKeyDown(e);
                if (e.KeyCode == System.Windows.Forms.Keys.Tab && e.IsInputKey)
                    this.OnTab = true;
            }

            /// <summary>
            /// Replays Enter through OnPreviewKeyDown, so PreviewKeyDown subscribers also receive
            /// Enter from this control's KeyDown.
            /// </summary>
            protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == Keys.Return) //Enter
                {
                    this.OnPreviewKeyDown(new PreviewKeyDownEventArgs(e.KeyCode));
                }

                base.OnKeyDown(e);
            }

            /// <summary>
            /// When Tab is handled as a dialog key, it is first replayed as a PreviewKeyDown. This
            /// gives subscribers the chance to set IsInputKey, and with it OnTab, before the normal
            /// focus move.
            /// </summary>
            protected override bool ProcessTabKey(bool forward)
            {
                this.OnPreviewKeyDown(new PreviewKeyDownEventArgs(Keys.Tab));
                return base.ProcessTabKey(forward);
            }

            /// <summary>
            /// If OnTab is set, focus is put back here and the flag is cleared. The focus change
            /// caused by Tab is undone once, and the list's timerFocus later opens the next cell.
            /// </summary>
            protected override void OnLeave(System.EventArgs e)
            {
                if (this.OnTab)
                {
                    this.Focus();
                    this.OnTab = false;
                }
                base.OnLeave(e);
            }
        }

        //表示アップダウン
        public class DomainUpDownPlus : System.Windows.Forms.DomainUpDown
        {
            /// <summary>
            /// Same Tab and Enter handling as NumericUpDownPlus: a Tab marked as an input key by a
            /// subscriber makes OnLeave keep focus here once.
            /// </summary>
            private bool OnTab = false;
            protected override void OnPreviewKeyDown(System.Windows.Forms.PreviewKeyDownEventArgs e)
            {
                base.OnPreviewKeyDown(e);
                if (e.KeyCode == System.Windows.Forms.Keys.Tab && e.IsInputKey)
                    this.OnTab = true;
            }

            protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == Keys.Return) //Enter
                {
                    this.OnPreviewKeyDown(new PreviewKeyDownEventArgs(e.KeyCode));
                }

                base.OnKeyDown(e);
            }

            protected override bool ProcessTabKey(bool forward)
            {
                this.OnPreviewKeyDown(new PreviewKeyDownEventArgs(Keys.Tab));
                return base.ProcessTabKey(forward);
            }

            protected override void OnLeave(System.EventArgs e)
            {
                if (this.OnTab)
                {
                    this.Focus();
                    this.OnTab = false;
                }
                base.OnLeave(e);
            }
        }

        /// <summary>
        /// A date picker built from three drop-down lists: year, month, and a third list of weeks
        /// or days. StartMonth lets the year begin in any month, and SelectMode hides lists and
        /// decides what the third list holds. Every read of SelectDateTime rebuilds the value from
        /// the lists, and Click is raised when the user changes a list.
        /// </summary>
        public class DateSelect : System.Windows.Forms.Panel
        {
            #region DateSelectInner   
            /// <summary>
            /// In Year and Month modes the trailing lists are hidden; the third list is still
            /// filled with weeks but is not shown.
            /// </summary>
            public enum SelectDateMode
            {
                Year,   //年指定 開始月で年を選択させる場合
                Month,  //月指定
                Week,  //週指定
                Day,   //日付指定
            }

            #region コンポーネント
            /// <summary>
            /// One-row, three-column table. SetupView sets its column widths.
            /// </summary>
            private System.Windows.Forms.TableLayoutPanel baseLayout;
            private System.Windows.Forms.ComboBox cmbYear;
            private System.Windows.Forms.ComboBox cmbMonth;
            /// <summary>
            /// In Day mode the list has one entry per day of the month; in the other modes, one
            /// entry per week. Its Tag holds the base date that getDate computes from.
            /// </summary>
            private System.Windows.Forms.ComboBox cmbWeek;
            #endregion

            #region  Property
            /// <summary>
            /// First month of the selectable year, from 1 to 12. Index 0 of the month list is this
            /// month.
            /// </summary>
            private int _StartMonth = 1;
            private SelectDateMode _SelectMode = SelectDateMode.Week;
            /// <summary>
            /// The last value set, clamped to the allowed range and cut to the date. It supplies
            /// the initial list selections and is the fallback when the lists cannot be read.
            /// Writing the field directly does not update the lists.
            /// </summary>
            public DateTime _SelectDateTime;
            /// <summary>
            /// _MinDate and _MaxDate are stored as dates only, and their setters keep the minimum
            /// no later than the maximum.
            /// </summary>
            public DateTime _MinDate;
            public DateTime _MaxDate;

            /// <summary>
            /// Reading returns the date the lists currently show (see getDate). In Week mode that
            /// is the week's first day, which may fall in the previous month. Writing clamps the
            /// value, selects all three lists and suppresses Click.
            /// </summary>
            public DateTime SelectDateTime
            {
                get
                {
                    return this.getDate();
                }
                set
                {
                    try
                    {
                        // Cleared so that the SelectedIndexChanged handlers fired by the
                        // assignments below do not raise Click. The finally block turns it back
                        // on, even after an error.
                        EventOnClick = false;

                        if (value.Date < this._MinDate.Date)
                        {
                            this._SelectDateTime = this._MinDate.Date;
                        }
                        else if (value.Date > this._MaxDate.Date)
                        {
                            this._SelectDateTime = this._MaxDate.Date;
                        }
                        else
                        {
                            this._SelectDateTime = value.Date;
                        }

                        int idx;
                        // m counts months past StartMonth. It is negative when the date lies in
                        // the calendar year after the one its year entry starts in. Example:
                        // StartMonth 4 and month 2 give m = -2, so the year index drops by one and
                        // the month index is 12 - 2 = 10, the entry ten places after April.
                        int m = this._SelectDateTime.Month - this.StartMonth;

                        // Each list is set in its own try, so an index outside a list skips only
                        // that list.
                        try
                        {//年
                            idx = this._SelectDateTime.Year - MinYear;
                            if (m < 0)
                            {
                                idx--;
                            }
                            // Selecting a year rebuilds the third list for that year. An unchanged
                            // index is left alone, so the third list is not reset for nothing.
                            if (cmbYear.SelectedIndex != idx)
                            {
                                cmbYear.SelectedIndex = idx;
                                this.SetupCombBoxWeek();
                            }
                        }
                        catch
                        {
                        }

                        try
                        {//月
                            idx = m;
                            if (idx < 0)
                            {
                                idx = 12 + m;
                            }
                            if (cmbMonth.SelectedIndex != idx)
                            {
                                cmbMonth.SelectedIndex = idx;
                                this.SetupCombBoxWeek();
                            }
                        }
                        catch
                        {
                        }

                        try
                        {//週
                            // Day mode selects day minus 1. The other modes select the week that
                            // contains the date, counted by getWeek.
                            if (this._SelectMode == SelectDateMode.Day)
                            {
                                cmbWeek.SelectedIndex = this._SelectDateTime.Day - 1;
                            }
                            else
                            {
                                cmbWeek.SelectedIndex = this.getWeek(this._SelectDateTime) - 1;
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        EventOnClick = true;
                    }
                }
            }
            /// <summary>
            /// Assigning the current value does nothing. Otherwise the selection is raised to the
            /// new minimum if needed, the maximum is pushed up if it is now earlier, the year list
            /// is rebuilt and the selection is applied again.
            /// </summary>
            public DateTime MinDate
            { get { return this._MinDate; }
                set
                {
                    if (this._MinDate != value.Date)
                    {
                        this._MinDate = value.Date;
                        if (this._SelectDateTime.Date < this._MinDate.Date)
                        {
                            this._SelectDateTime = this._MinDate.Date;
                        }
                        if (this._MaxDate.Date < this._MinDate.Date)
                        {
                            this._MaxDate = this._MinDate.Date;
                        }
                        this.SetupCombBoxYear();
                        this.SelectDateTime = this._SelectDateTime;
                    }
                }
            }
            /// <summary>
            /// Mirror of MinDate: the selection is lowered to the new maximum, the minimum is
            /// pulled down if needed, the year list is rebuilt and the selection is applied again.
            /// </summary>
            public DateTime MaxDate
            {
                get { return this._MaxDate; }
                set
                {
                    if (this._MaxDate != value.Date)
                    {
                        this._MaxDate = value.Date;
                        if (this._SelectDateTime.Date > this._MaxDate.Date)
                        {
                            this._SelectDateTime = this._MaxDate.Date;
                        }
                        if (this._MinDate.Date > this._MaxDate.Date)
                        {
                            this._MinDate = this._MaxDate.Date;
                        }
                        this.SetupCombBoxYear();
                        this.SelectDateTime = this._SelectDateTime;
                    }
                }
            }
            /// <summary>
            /// 1-based position in the third list: the week number in Week mode, the day of the
            /// month in Day mode.
            /// </summary>
            public int SelectWeek
            { get { return this.getWeek(); } }   //現在指定されている週を返す

            /// <summary>
            /// When set, year entries are formatted with the ja-JP culture using the Japanese
            /// calendar, so era-based year formats work.
            /// </summary>
            public bool  JapaneseCalendar { get; set; }  //和暦にするかを設定
            /// <summary>
            /// Values outside 1 to 12 are ignored. A change rebuilds only the month list; the year
            /// list keeps its entries until SetupView or a change of range rebuilds it.
            /// </summary>
            public int StartMonth
            {
                get { return this._StartMonth; }
                set
                {
                    if (1 <= value && value <= 12)
                    {
                        if (this._StartMonth != value)
                        {
                            this._StartMonth = value;
                            this.SetupCombBoxMonth();
                        }
                    }
                }
            }
            /// <summary>
            /// getStartDate steps back from the 1st of the month to this weekday, so every entry in
            /// the week list begins on it.
            /// </summary>
            public System.DayOfWeek StartWeek { get; set; }  //週の始まりの曜日を指定
            /// <summary>
            /// A change lays out the columns again and rebuilds all three lists through SetupView.
            /// </summary>
            public SelectDateMode SelectMode
            {
                get { return this._SelectMode; }
                set
                {
                    if (this._SelectMode != value)
                    {
                        this._SelectMode = value;
                        this.SetupView();
                    }
                }
            }
            /// <summary>
            /// These are DateTime custom format strings, applied when the lists are built. A change
            /// shows only after the next rebuild.
            /// </summary>
            public string FormatYaer { get; set; }   //年の表示形式
            public string FormatMonth { get; set; }  //月の表示形式
            public string FormatDay { get; set; }    //日付の表示形式
            public string FormatWeek1 { get; set; }  //週の表示フォーマット その１
            public string FormatWeek2 { get; set; }  //週の表示フォーマット その２

            /// <summary>
            /// When true, SetupView uses a fixed set of widths for each mode. When false, the three
            /// percentages below are used as given in every mode.
            /// </summary>
            public bool ColWidthAuto { get; set; }//年月週のコンポーネントの横幅を等分割にする
            public float ColWidthYear { get; set; }  //年部分の横の幅全水平幅に対する％
            public float ColWidthMonth { get; set; } //月部分の横の幅全水平幅に対する％
            public float ColWidthWeek { get; set; }  //週日部分の横の幅全水平幅に対する％
            /// <summary>
            /// First and last entries of the year list, each the calendar year in which a
            /// StartMonth-based year begins. Entry i of the year list is MinYear + i.
            /// </summary>
            private int MinYear, MaxYear; //最小・最大出来る年
            #endregion
            #endregion
            /// <summary>
            /// False while the SelectDateTime setter assigns the lists, so those programmatic
            /// changes raise no Click.
            /// </summary>
            private bool EventOnClick = true;   //イベント発動Flag

            #region Method
            /// <summary>
            /// The range defaults to the start of the calendar year five years back through the
            /// start of the year ten years ahead. Fields are written directly because the combos do
            /// not exist yet. StartMonth = 1 equals the field's initial value, so its setter does
            /// nothing here; any other value would rebuild a month list that is still null.
            /// </summary>
            public DateSelect()
            {
                this._MinDate = new DateTime(DateTime.Now.Year, 1, 1).AddYears(-5);
                this._MaxDate = new DateTime(DateTime.Now.Year, 1, 1).AddYears(10);
                this._SelectDateTime = DateTime.Now.Date;

                this.JapaneseCalendar = false;
                this.StartMonth = 1;
                this.StartWeek = DayOfWeek.Sunday;
                this._SelectMode = SelectDateMode.Week;

                this.FormatYaer = "yyyy年";
                this.FormatMonth = "MM月";
                this.FormatWeek1 = "第{0}週";
                this.FormatWeek2 = "(dd日[dddd])";
                this.FormatDay = "dd日(dddd)";
                this.ColWidthAuto = true;

                this.ColWidthYear = 33.33f;
                this.ColWidthMonth = 33.33f;
                this.ColWidthWeek = 33.33f;

                this.baseLayout = new System.Windows.Forms.TableLayoutPanel();
                this.cmbYear = new System.Windows.Forms.ComboBox();
                this.cmbMonth = new System.Windows.Forms.ComboBox();
                this.cmbWeek = new System.Windows.Forms.ComboBox();

                //
                // TableLayoutPanel
                //
                this.SizeChanged += new EventHandler(Panel_SizeChanged);
                this.baseLayout.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
                this.baseLayout.ColumnCount = 3;
                // Three percent-based styles are added here so that SetupView can later replace
                // them by index.
                this.baseLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33f));
                this.baseLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33f));
                this.baseLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33f));
                this.baseLayout.Controls.Add(this.cmbYear, 0, 0);
                this.baseLayout.Controls.Add(this.cmbMonth, 1, 0);
                this.baseLayout.Controls.Add(this.cmbWeek, 2, 0);
                this.baseLayout.Dock = System.Windows.Forms.DockStyle.Fill;
                this.baseLayout.Location = new System.Drawing.Point(0, 0);
                this.baseLayout.Margin = new System.Windows.Forms.Padding(0);
                this.baseLayout.Name = "baseLayout";
                this.baseLayout.RowCount = 1;
                this.baseLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
                this.baseLayout.Size = new System.Drawing.Size(300, 20);
                this.baseLayout.TabIndex = 0;

                //
                // comboBox_Year
                //
                this.cmbYear.Dock = System.Windows.Forms.DockStyle.Fill;
                this.cmbYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.cmbYear.FormattingEnabled = true;
                this.cmbYear.Location = new System.Drawing.Point(0, 0);
                this.cmbYear.Margin = new System.Windows.Forms.Padding(0);
                this.cmbYear.Name = "cmbYear";
                this.cmbYear.Size = new System.Drawing.Size(100, 20);
                this.cmbYear.TabIndex = 1;
                this.cmbYear.SelectedIndexChanged += new System.EventHandler(this.cmbYear_SelectedIndexChanged);
                // Only the year combo's resize is watched, because its height drives the panel's
                // height.
                this.cmbYear.Resize += new EventHandler(comboBox_Resize);
                //
                // comboBox_Month
                //
                this.cmbMonth.Dock = System.Windows.Forms.DockStyle.Fill;
                this.cmbMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.cmbMonth.FormattingEnabled = true;
                this.cmbMonth.Location = new System.Drawing.Point(0, 0);
                this.cmbMonth.Margin = new System.Windows.Forms.Padding(0);
                this.cmbMonth.Name = "cmbMonth";
                this.cmbMonth.Size = new System.Drawing.Size(100, 20);
                this.cmbMonth.TabIndex = 2;
                this.cmbMonth.SelectedIndexChanged += new System.EventHandler(this.cmbMonth_SelectedIndexChanged);
                //
                // comboBox_Week
                //
                this.cmbWeek.Dock = System.Windows.Forms.DockStyle.Fill;
                this.cmbWeek.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.cmbWeek.FormattingEnabled = true;
                this.cmbWeek.Location = new System.Drawing.Point(0, 0);
                this.cmbWeek.Margin = new System.Windows.Forms.Padding(0);
                this.cmbWeek.Name = "cmbWeek";
                this.cmbWeek.Size = new System.Drawing.Size(100, 20);
                this.cmbWeek.TabIndex = 3;
                this.cmbWeek.SelectedIndexChanged += new System.EventHandler(this.cmbWeek_SelectedIndexChanged);

                //
                // DateSelect_Number
                // 
                this.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.baseLayout.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.None;
                this.cmbYear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.cmbMonth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.cmbWeek.FlatStyle = System.Windows.Forms.FlatStyle.Flat;

                // Builds the lists and column widths before the table is added to the panel.
                this.SetupView();

                this.Controls.Add(this.baseLayout);
                this.baseLayout.ResumeLayout(false);
                this.ResumeLayout(false);

            }
            /// <summary>
            /// Gives the new font to the table, whose combos inherit it as an ambient property, and
            /// then recomputes the panel height from the resized year combo.
            /// </summary>
            protected override void OnFontChanged(EventArgs e)
            {
                base.OnFontChanged(e);
                foreach (Control ctrl in this.Controls)
                {
                    ctrl.Font = this.Font;
                }
                this.Panel_SizeChanged(this, e);
            }

            //20210310
            private void Panel_SizeChanged(object sender, EventArgs e)
            {
                // The height is forced to the year combo's height plus the 3D border height,
                // whatever size was requested; the width stays free. Setting the same height again
                // raises no new SizeChanged, so this does not loop.
                this.Height = this.cmbYear.Height + System.Windows.Forms.SystemInformation.Border3DSize.Height;
            }
            private void comboBox_Resize(object sender, EventArgs e)
            {
                this.Panel_SizeChanged(sender, e);
            }

            /// <summary>
            /// Raises LostFocus without moving focus. LVESubItem.Text calls it after setting a
            /// value.
            /// </summary>
            public void LastFoucus()
            {
                this.OnLostFocus(new EventArgs());
            }

            /// <summary>
            /// Makes the month and third lists visible again and hides the ones the mode does not
            /// use. It then sets the column percentages and rebuilds all three lists.
            /// baseLayout.ColumnStyles must already hold ColumnCount entries, as the constructor
            /// ensures.
            /// </summary>
            public void SetupView()
            {
                this.cmbMonth.TabStop = true;
                this.cmbMonth.Visible = true;
                this.cmbWeek.TabStop = true;
                this.cmbWeek.Visible = true;

                float[] widths = new float[] { };

                switch (this._SelectMode)
                {
                    case SelectDateMode.Year:
                        widths = new float[] { 100f, 0, 0 };
                        this.cmbMonth.TabStop = false;
                        this.cmbMonth.Visible = false;
                        this.cmbWeek.TabStop = false;
                        this.cmbWeek.Visible = false;
                        break;
                    case SelectDateMode.Month:
                        widths = new float[] { 50f, 50f, 0 };
                        this.cmbWeek.TabStop = false;
                        this.cmbWeek.Visible = false;
                        break;
                    case SelectDateMode.Week:
                        widths = new float[] { 30, 20, 50 };
                        break;
                    case SelectDateMode.Day:
                        widths = new float[] { 35, 25, 40 };
                        break;
                }

                //指定されている場合はデフォルト値より優先
                if (!this.ColWidthAuto)
                {
                    // Example: with ColWidthAuto false and widths 40, 20 and 40, the year, month
                    // and third columns take those percentages in every mode, including modes
                    // whose lists are hidden.
                    widths = new float[] { this.ColWidthYear , this.ColWidthMonth , this.ColWidthWeek  };
                }

                //-------------------------------------------
                for (int i = 0; i < this.baseLayout.ColumnCount; i++)
                {
                    this.baseLayout.ColumnStyles[i] = new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, widths[i]);
                }

                this.SetupCombBoxYear();
                this.SetupCombBoxMonth();
                this.SetupCombBoxWeek();

            }

            #region SetupCombBox

            /// <summary>
            /// A boundary year is shifted down by one when its date falls before StartMonth.
            /// Example: StartMonth 4, MinDate in February of year Y and MaxDate in May of Y+3 give
            /// MinYear Y-1 and MaxYear Y+3, five entries, each labelled from the 1st of StartMonth
            /// in that year.
            /// </summary>
            private void SetupCombBoxYear()
            {
                this.cmbYear.Items.Clear();
                this.MinYear = this._MinDate.Year;
                this.MaxYear = this._MaxDate.Year;
                if (this._MinDate.Month - this.StartMonth < 0) { this.MinYear--; }
                if (this._MaxDate.Month - this.StartMonth < 0) { this.MaxYear--; }

                for (int y = this.MinYear; y <= this.MaxYear; y++)
                {
                    this.cmbYear.Items.Add(this.stringYear(new DateTime(y, this.StartMonth, 1)));
                }
                System.Windows.Forms.Application.DoEvents();
                try
                {
                    // The index is the calendar year of _SelectDateTime minus MinYear. An index
                    // outside the list is swallowed by the catch.
                    this.cmbYear.SelectedIndex = this._SelectDateTime.Year - MinYear;
                }
                catch { }
            }
            /// <summary>
            /// Lists twelve months starting at StartMonth and wrapping after December; StartMonth 4
            /// gives April through March. Each label is formatted from the 1st of that month in the
            /// selected year. The current month is then selected at (month - StartMonth) mod 12.
            /// </summary>
            private void SetupCombBoxMonth()
            {
                this.cmbMonth.Items.Clear();
                for (int i = 0; i < 12; i++)
                {
                    int d = this.StartMonth + i;
                    if (d > 12)
                    {
                        d = d - 12;
                    }
                    this.cmbMonth.Items.Add(this.stringMonth(new DateTime(this._SelectDateTime.Year, d, 1)));
                }
                try
                {
                    int idx = this._SelectDateTime.Month - this.StartMonth;
                    if (idx < 0)
                    {
                        idx = 12 + idx;
                    }
                    this.cmbMonth.SelectedIndex = idx;
                }
                catch { }
            }
            /// <summary>
            /// The third combo is rebuilt for the selected year and month, and index 0 is selected.
            /// Tag stores the base date: the start of the week that contains the 1st in Week mode,
            /// otherwise the 1st of the month. getDate relies on this value.
            /// </summary>
            private void SetupCombBoxWeek()
            {
                this.cmbWeek.Items.Clear();
                // Year and month are read back from the lists, and getYaer adds the shift for
                // months past December. The year and month lists must therefore already have a
                // selection.
                int y = getYaer();
                int m = getMonth();
                DateTime ymd;
                DateTime dt;
                DateTime dtend;

                if (this._SelectMode == SelectDateMode.Day)
                {
                    ymd = new DateTime(y, m, 1);

                    dt = ymd.Date;
                    dtend = ymd.AddMonths(1);
                    // One entry for each day from the 1st up to, but not including, the 1st of the
                    // next month: 28 to 31 entries.
                    while (dt < dtend)
                    {
                        this.cmbWeek.Items.Add(dt.ToString(this.FormatDay));
                        dt = dt.AddDays(1);
                    }
                    //日付専用ではTagに日付保持
                    this.cmbWeek.Tag = ymd;
                    this.cmbWeek.SelectedIndex = 0;
                }
                else
                {
                    DateTime d = new DateTime(y, m, 1);
                    // Week entries start on the StartWeek day on or before the 1st and step by
                    // seven days until the next month begins. Example: a 31-day month whose 1st is
                    // a Wednesday, with Sunday weeks, gives starts three days before the 1st and
                    // on the 5th, 12th, 19th and 26th: five entries.
                    DateTime sd = getStartDate(d);
                    DateTime dend = d.AddMonths(1);
                    int w = 1;

                    do
                    {
                        this.cmbWeek.Items.Add(this.stringDay(w, sd));
                        sd = sd.AddDays(7);
                        w++;
                    } while (sd < dend);

                    //通常各週では指定週の開始日付を（年・月指定では月の1日）
                    this.cmbWeek.Tag = this._SelectMode == SelectDateMode.Week ? getStartDate(d) : d;
                    // Index 0 is selected after every rebuild. When SelectDateTime triggered the
                    // rebuild, it selects the right entry afterwards.
                    this.cmbWeek.SelectedIndex = 0;
                }

            }

            /// <summary>
            /// Walks back from the 1st of dt's month, at most six days, until the weekday equals
            /// StartWeek. Seven steps cover every weekday, so a match is always found.
            /// </summary>
            private DateTime getStartDate(DateTime dt)
            {
                DateTime d = new DateTime(dt.Year, dt.Month, 1);
                for (int i = 0; i < 7; i++)
                {
                    if (d.DayOfWeek == this.StartWeek)
                        break;
                    d = d.AddDays(-1);
                }
                return d;
            }

            /// <summary>
            /// Falls back to the plain year number if formatting fails.
            /// </summary>
            private string stringYear(DateTime dt)
            {
                string ret = dt.Date.Year.ToString();
                //年フォーマット
                try
                {
                    if (this.JapaneseCalendar)
                    {
                        System.Globalization.Calendar calendar = new System.Globalization.JapaneseCalendar();
                        System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("ja-JP");
                        ci.DateTimeFormat.Calendar = calendar;
                        ret = dt.ToString(this.FormatYaer, ci);
                    }
                    else
                    {
                        ret = dt.ToString(this.FormatYaer);
                    }
                }
                catch { }
                return ret;
            }

            /// <summary>
            /// Falls back to the month number if FormatMonth is not a valid format.
            /// </summary>
            private string stringMonth(DateTime dt)
            {
                string ret = dt.Date.Month.ToString();
                //月フォーマット
                try
                {
                    ret = dt.ToString(this.FormatMonth);
                }
                catch { }
                return ret;
            }
            //その月の各週を示す文字列を返す
            private string stringDay(int week, DateTime dt)
            {
                // FormatWeek1 receives the week number as {0}. FormatWeek2, when not empty, is a
                // date format applied to the week's first day and appended. If a format fails,
                // whatever was built so far is kept, at worst the day number.
                string ret = dt.Date.Day.ToString();
                try
                {
                    ret = string.Format(this.FormatWeek1, week);
                    if (this.FormatWeek2 != "")
                    {
                        ret += dt.ToString(this.FormatWeek2);
                    }
                }
                catch { }
                return ret;
            }

            //選択されている年を返す
            private int getYaer(bool Month = true)
            {
                // Returns the year of the selected year entry, plus one when the selected month
                // falls past December. Example: StartMonth 4, year index 0 with MinYear Y, month
                // index 10: 4 + 10 = 14 > 12, so the result is Y + 1. With Month false the shift
                // is skipped and the year the entry starts in is returned.
                int ret = this.SelectDateTime.Year;
                try
                {
                    ret = MinYear + this.cmbYear.SelectedIndex;
                    if (Month && StartMonth > 1)
                    {
                        if (this.StartMonth + this.cmbMonth.SelectedIndex > 12)
                        {
                            ret++;
                        }
                    }
                }
                catch { }
                return ret;
            }
            //選択されている月を返す
            private int getMonth()
            {
                // StartMonth plus the month index, wrapped past 12. Example: StartMonth 4 and
                // index 10 give 2.
                int ret = this.SelectDateTime.Month;
                try
                {
                    ret = this.StartMonth + this.cmbMonth.SelectedIndex;
                    if (ret > 12)
                    {
                        ret = ret - 12;
                    }
                }
                catch { }
                return ret;
            }
            //選択されている週を返す
            private int getWeek()
            {
                // The selected entry of the third list, counted from 1; 0 when nothing is
                // selected.
                int ret = 1;
                try
                {
                    ret = this.cmbWeek.SelectedIndex + 1;
                }
                catch { }
                return ret;
            }
            private int getWeek(DateTime dt)
            {
                // Counts seven-day windows from the first week's start until one contains dt. This
                // terminates for any date on or after that start, which holds for every date in
                // dt's own month. Example: with Sunday weeks and the 1st on a Wednesday, the 10th
                // falls in the second window, so the result is 2.
                int ret = 1;
                DateTime sd = this.getStartDate(dt);
                while (!(sd <= dt && dt <= sd.AddDays(6)))
                {
                    ret++;
                    sd = sd.AddDays(7);
                }
                return ret;
            }

            //SelectDateTimeから日付を返す
            private DateTime getDate()
            {
                // Rebuilds the value from cmbWeek.Tag and the third list's index. If Tag is
                // missing or the resulting date is invalid, the stored _SelectDateTime is
                // returned.
                DateTime ret = this._SelectDateTime.Date;
                try
                {
                    DateTime dt = (DateTime)this.cmbWeek.Tag;//週の開始日（年・月指定では月の1日）
                    int y = dt.Year;
                    int m = dt.Month;

                    switch (this._SelectMode)
                    {
                        case SelectDateMode.Year:
                            // Tag holds the 1st of the selected month, and a month before
                            // StartMonth belongs to the year that began in the previous calendar
                            // year. Example: StartMonth 4 and a Tag in February of Y give the 1st
                            // of April of Y-1.
                            if (m < this.StartMonth)
                            {
                                y--;
                            }
                            ret = new DateTime(y, this.StartMonth, 1);
                            break;
                        case SelectDateMode.Month:
                            ret = new DateTime(y, m, 1);
                            break;
                        case SelectDateMode.Week:
                            // Example: a Tag on the Sunday three days before the 1st, with week 3
                            // selected, gives that Sunday plus 14 days, the 12th.
                            ret = dt.AddDays((this.getWeek() - 1) * 7);
                            break;
                        case SelectDateMode.Day:
                            ret = new DateTime(dt.Year, dt.Month, this.cmbWeek.SelectedIndex + 1);
                            break;
                    }
                }
                catch { }
                return ret;
            }
            #endregion

            #region event
            /// <summary>
            /// Any change of year rebuilds the third list, which resets it to index 0, and then
            /// raises Click unless the SelectDateTime setter is assigning the lists.
            /// </summary>
            private void cmbYear_SelectedIndexChanged(object sender, EventArgs e)
            {
                this.SetupCombBoxWeek();

                if (EventOnClick)
                {
                    this.OnClick(e);
                }

            }
            private void cmbMonth_SelectedIndexChanged(object sender, EventArgs e)
            {
                // The 1st of the newly selected month is checked against the range, and if it lies
                // outside, the whole selection moves to the nearest bound. The third list is then
                // rebuilt, and Click is raised except in Year mode.
                DateTime Value = new DateTime(this.getYaer(true), this.getMonth(), 1);
                if (this.MinDate > Value)
                {
                    this.SelectDateTime = this.MinDate;
                }
                if (this.MaxDate < Value)
                {
                    this.SelectDateTime = this.MaxDate;
                }

                this.SetupCombBoxWeek();

                if (this._SelectMode != SelectDateMode.Year && EventOnClick)
                {
                    this.OnClick(e);
                }

            }
            private void cmbWeek_SelectedIndexChanged(object sender, EventArgs e)
            {
                // Runs the same range check on the date the lists now show. Click is raised only
                // in Week and Day modes, where this list is visible.
                DateTime Value = this.SelectDateTime.Date;
                if (this.MinDate > Value)
                {
                    this.SelectDateTime = this.MinDate;
                }
                if (this.MaxDate < Value)
                {
                    this.SelectDateTime = this.MaxDate;
                }

                if (this._SelectMode != SelectDateMode.Year && this._SelectMode != SelectDateMode.Month && EventOnClick)
                {
                    this.OnClick(e);
                }
            }
            #endregion

            /// <summary>
            /// Joins the visible lists' texts with no separator; in Month mode, for example, only
            /// the year and month labels are joined.
            /// </summary>
            public string GetText()
            {
                string ret = this.cmbYear.Text;
                if (this._SelectMode != SelectDateMode.Year)
                {
                    ret += this.cmbMonth.Text;
                    if (this._SelectMode != SelectDateMode.Month)
                    {
                        ret += this.cmbWeek.Text;
                    }
                }

                return ret;
            }
            #endregion
        }

        //文字列入力用ダイアログコントロール
        public class Dialog : System.Windows.Forms.Button
        {
            /// <summary>
            /// Chooses which common dialog a click opens, and so what Text ends up holding: a file
            /// path, a folder path, a font name and size, or a color name or number.
            /// </summary>
            public enum eMode
            {
                File,
                Folder,
                Font,
                Color,
            }

            public eMode Mode { get; set; }
            /// <summary>
            /// Comma-separated name=value settings, read on each click. Names are case-insensitive.
            /// Unknown names and entries without '=' are ignored, and anything after a second '='
            /// in an entry is dropped.
            /// </summary>
            public string Option { get; set; }

            #region Dialoginner

            /// <summary>
            /// File mode with an empty Option, so the built-in defaults apply. A call with no
            /// arguments binds to this constructor, because C# prefers it over overloads that would
            /// need their optional values.
            /// </summary>
            public Dialog()
            {
                Mode = eMode.File;

                this.DialogInner();

                //ファイル選択デキオプション
                this.Option = "";
            }
            /// <summary>
            /// File mode; the arguments are stored in Option through FileOption.
            /// </summary>
            public Dialog(string InitialDirectory = "C:\\" ,
               string Filter = "All File(*.*)|*.*" ,
               int FilterIndex = 1 ,
               string Title = "Open File" ,
               bool RestoreDirectory = true,
               bool CheckFileExists = true,
               bool CheckPathExists = true )
            {
                Mode = eMode.File;

                this.DialogInner();

                //ファイル選択デキオプション
                this.FileOption(InitialDirectory,Filter,FilterIndex,Title, RestoreDirectory,CheckFileExists,CheckPathExists);
            }
            /// <summary>
            /// Folder mode; the arguments are stored in Option through FolderOption.
            /// </summary>
            public Dialog(string Description = "Folder Select" ,
                System.Environment.SpecialFolder RootFolder = System.Environment.SpecialFolder.Desktop ,
                bool ShowNewFolderButton = false )
            {
                Mode = eMode.Folder;
                this.DialogInner();

                //フォルダ選択デキオプション
                this.FolderOption(Description, RootFolder,ShowNewFolderButton);

            }
            /// <summary>
            /// Font mode; the arguments are stored in Option through FontOptionSet.
            /// </summary>
            public Dialog(bool FontMustExist = true  ,
               bool AllowVerticalFonts = false ,
               bool ShowColor = false ,
               bool ShowEffects = false ,
               bool FixedPitchOnly = false  ,
               bool AllowVectorFonts = true )
            {
                Mode = eMode.Font;
                this.DialogInner();

                //フォント選択デキオプション
                this.FontOptionSet(FontMustExist, AllowVerticalFonts,ShowColor,ShowEffects,FixedPitchOnly, AllowVectorFonts);
            }
            /// <summary>
            /// Color mode; the arguments are stored in Option through ColorOptionSet.
            /// </summary>
            public Dialog(bool AllowFullOpen = false ,
                bool SolidColorOnly = true  )
            {
                Mode = eMode.Color;
                this.DialogInner();

                //色選択デキオプション
                this.ColorOptionSet(AllowFullOpen, SolidColorOnly);
            }

            /// <summary>
            /// Clears Tag, which later holds the picked Font or Color, and shrinks the button font
            /// to 80 percent of its size.
            /// </summary>
            public void DialogInner()
            {
                this.Tag = null;
                this.Font = new System.Drawing.Font(this.Font.Name, this.Font.Size * 0.8f);
            }

            //クリックイベント
            protected override void OnClick(EventArgs e)
            {
                // The dialog is modal, so base.OnClick, and with it the Click event, runs only
                // after the dialog closes and Text has been updated.
                switch (this.Mode)
                {
                    case eMode.File: //ファイル選択
                        this.OpenFileDaialogInner();
                        break;

                    case eMode.Folder: //フォルダ選択
                        this.OpenFolderDialog();
                        break;

                    case eMode.Font:  //フォント選択
                        this.OpenFontDialog();
                        break;
                    case eMode.Color:  //色選択
                        this.OpenColorDialog();
                        break;

                }
                base.OnClick(e);
            }


            #region File変数フォーマット
            // ['InitialDirectory','Filter', FilterIndex,Title,RestoreDirectory,CheckFileExists,CheckPathExists])

            //ファイルを開くダイアログ
            private void OpenFileDaialogInner()
            {
                //デフォルト値の設定
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                try
                {
                    //Textの値設定
                    dlg.FileName = this.Text;
                }
                catch { }
                // Built-in defaults; matching entries in Option override them below.
                dlg.InitialDirectory = "C:\\";         //デフォルトフォルダ

                dlg.Filter = "All File(*.*)|*.*";     //ファイルフィルター
                dlg.FilterIndex = 1;                   //デフォルトファイルフィルター
                dlg.Title = "Open File";              //フォームタイトル
                dlg.RestoreDirectory = true;          //復元ボタンをクリックした時フォルダを復元するかどうか
                dlg.CheckFileExists = true;           //存在しないパスが指定された時パスを表示するかどうか
                dlg.CheckPathExists = true;           //　　　            ファイルを表示するかどうか

                //オプションの設定
                foreach (string opt in this.Option.Split(','))
                {
                    // a[0] is the name and a[1] the value. Example: "FilterIndex=2" sets
                    // FilterIndex to 2, while "Title" alone has no '=' and is ignored.
                    string[] a = opt.Split('=');
                    if (a.Length >= 2)
                    {
                        string name = a[0].Trim().ToLower();
                        string value = a[1].Trim();
                        switch (name)
                        {
                            case "initialdirectory":
                                dlg.InitialDirectory = value;   //デフォルトフォルダ
                                break;
                            case "filter":
                                dlg.Filter = value;             //ファイルフィルター
                                break;
                            case "filterindex":
                                dlg.FilterIndex = int.Parse(value);      //デフォルトファイルフィルター
                                break;
                            case "title":
                                dlg.Title = value;              //フォームタイトル
                                break;
                            case "restoredirectory":
                                dlg.RestoreDirectory = bool.Parse(value);//復元ボタンをクリックした時フォルダを復元するかどうか
                                break;
                            case "checkfileexists":
                                dlg.CheckFileExists = bool.Parse(value); //存在しないパスが指定された時パスを表示するかどうか
                                break;
                            case "checkpathexists":
                                dlg.CheckPathExists = bool.Parse(value); //　　　           ファイルを表示するかどうか
                                break;
                        }
                    }
                }
                //ダイアログ表示
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //Textにファイルパス代入
                    this.Text = dlg.FileName;
                }

            }
            /// <summary>
            /// Writes the arguments in the name=value form that OpenFileDaialogInner reads.
            /// Booleans become True or False, which bool.Parse accepts. Values must not contain
            /// commas, because entries are split on them.
            /// </summary>
            public void FileOption(string InitialDirectory = "C:\\",
                string Filter = "All File(*.*)|*.*" , int FilterIndex = 1, string Title = "Open File",
                bool RestoreDirectory = true ,bool CheckFileExists = true, bool CheckPathExists = true)
            {
                this.Option
                     = string.Format("InitialDirectory={0},Filter={1},FilterIndex={2}," +
                                       "Title={3},RestoreDirectory={4},CheckFileExists={5}," +
                                       "CheckPathExists={6}",
                                       InitialDirectory, Filter, FilterIndex,
                                       Title, RestoreDirectory, CheckFileExists,
                                       CheckPathExists);
            }
            #endregion

            #region Folder変数フォーマット
            // ['description','rootFolder', showNewFolderButton]

            //フォルダーを開くダイアログ
            private void OpenFolderDialog()
            {
                //デフォルト値の設定
                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                try
                {
                    //Textの値設定
                    dlg.SelectedPath = this.Text;
                }
                catch { }
                dlg.Description = "Folder Select";                       //フォームタイトル
                dlg.RootFolder = System.Environment.SpecialFolder.Desktop; //デフォルトフォルダ
                dlg.ShowNewFolderButton = false;                     //新しいフォルダボタン 

                //オプションの設定
                foreach (string opt in this.Option.Split(','))
                {
                    string[] a = opt.Split('=');
                    if (a.Length >= 2)
                    {
                        string name = a[0].Trim().ToLower();
                        string value = a[1].Trim();
                        switch (name)
                        {
                            case "description":        //フォームタイトル
                                dlg.Description = value;	
                                break;
                            case "rootfolder":         //デフォルトフォルダ
                                // RootFolder is parsed from the enum member name, the form
                                // FolderOption writes.
                                dlg.RootFolder = (System.Environment.SpecialFolder)Enum.Parse(typeof(System.Environment.SpecialFolder), value);
                                break;
                            case "shownewfolderbutton":          //新しいフォルダボタン
                                dlg.ShowNewFolderButton = bool.Parse(value);
                                break;
                        }
                    }
                }
                //ダイアログ表示
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    //Textにファイルパス代入
                    this.Text = dlg.SelectedPath;
                }

            }
            /// <summary>
            /// Writes RootFolder by its enum name so OpenFolderDialog can parse it back.
            /// </summary>
            public void FolderOption(string Description = "Folder Select" , 
                System.Environment.SpecialFolder RootFolder = System.Environment.SpecialFolder.Desktop , 
                bool ShowNewFolderButton = false )
            {
                this.Option
                     = string.Format("Description={0},RootFolder={1},ShowNewFolderButton={2}",
                                       Description,RootFolder,ShowNewFolderButton);
            }

            #endregion

            #region Font変数フォーマット
            // 'mMustExist', 'AllowVerticalFonts' , 'ShowColor' , 'ShowEffects' , 'FixedPitchOnly' , 'AllowVectorFonts');
    
            //フォントを開くダイアログ
            private void OpenFontDialog()
            {
                //デフォルト値の設定
                System.Windows.Forms.FontDialog dlg = new System.Windows.Forms.FontDialog();
                // Tag holds the last picked Font. A Tag that is not a Font fails the cast, and the
                // dialog keeps its default font.
                try
                {
                    //Textの値設定
                    dlg.Font = (System.Drawing.Font)this.Tag;
                }
                catch { }

                dlg.FontMustExist       = true;        //存在しないフォントが指定されたときエラーの表示を行うか
                dlg.AllowVerticalFonts  = false;       //垂直および水平両方のフォントがダイアログ ボックスに列記されるかどうかを示す値 
                dlg.ShowColor           = false;       //色の選択オプションを表示するかどうか
                dlg.ShowEffects         = false;       //取り消し線、下線、色の各オプションなどを指定するコントロールが
                                                       //フォント ダイアログ ボックスに含まれているかどうかを示す値
                dlg.FixedPitchOnly      = false;       //固定ピッチ フォントだけを選択できるかどうかを示す値
                dlg.AllowVectorFonts    = true;        //ベクタ フォントの選択に対応しているかどうかを示す値

                //オプションの設定
                foreach (string opt in this.Option.Split(','))
                {
                    string[] a = opt.Split('=');
                    if (a.Length >= 2)
                    {
                        string name = a[0].Trim().ToLower();
                        string value = a[1].Trim();

                        bool flg = false;
                        // Entries whose value is not a boolean are skipped here, unlike the file
                        // and folder options, which are parsed without such a check.
                        if(bool.TryParse(value , out flg))
                        switch (name)
                        {
                            case "fontmustexist":
                                dlg.FontMustExist = flg;
                                break;
                            case "allowverticalfonts":
                                dlg.AllowVerticalFonts = flg;
                                break;
                            case "showcolor":
                                dlg.ShowColor = flg;
                                break;
                            case "showeffects":
                                dlg.ShowEffects = flg;
                                break;
                            case "fixedpitchonly":
                                dlg.FixedPitchOnly = flg;
                                break;
                            case "allowvectorfonts":
                                dlg.AllowVectorFonts = flg;
                                break;
                        }
                    }
                }

                //ダイアログ表示
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    //Textにフォント名代入
                    this.Tag = dlg.Font;
                    // Text gets only the name and size: a 12-point font named X becomes "X, 12".
                    // The full Font stays in Tag.
                    this.Text = FontToStringMin(dlg.Font) ;
                   }
            }
            /// <summary>
            /// Writes the six flags in the name=value form OpenFontDialog reads.
            /// </summary>
            public void FontOptionSet(bool FontMustExist = true ,bool AllowVerticalFonts = false,bool ShowColor = false,
                bool ShowEffects = false, bool FixedPitchOnly = false , bool AllowVectorFonts = true)
            {
                this.Option
                     = string.Format("FontMustExist={0},AllowVerticalFonts={1},ShowColor={2},"+
                                       "ShowEffects={3},FixedPitchOnly={4},AllowVectorFonts={5}",
                                       FontMustExist, AllowVerticalFonts, ShowColor,
                                       ShowEffects, FixedPitchOnly, AllowVectorFonts);
            }

            //フォントをstringに変換する　20210322
            public string FontToString(System.Drawing.Font f)
            {
                // Font.ToString yields a bracketed "[Font: Name=..., Size=..., Units=...,
                // GdiCharSet=..., GdiVerticalFont=...]" list. The closing bracket is removed, "
                // ,Style=n" with the numeric FontStyle is appended, and the bracket is put back,
                // giving the form FontParse reads. Bold and Italic, for example, give Style=3.
                string ret = f.ToString();
                try
                {
                    ret = ret.Replace("]", "");
                    ret += " ,";
                    ret += string.Format("Style={0}",(int)f.Style );
                    ret += "]" ;
                }
                catch(Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message + "\r\n" + e.StackTrace, System.Windows.Forms.Application.ProductName,
                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }
                return ret;
            }
            //フォントをStringに最小限の表記で変換する　20210322
            public string FontToStringMin(System.Drawing.Font f)
            {
                // Only the name and size are kept, with no '=' pairs, so FontParse cannot read
                // this string back and would return its defaults.
                return string.Format("{0}, {1}", f.Name, f.Size);
            }

            //stringからフォントに変換する
            public System.Drawing.Font FontParse(string FontString)
            {
                // Defaults used for any setting the string does not supply.
                string Name = "MS UI Gothic";
                float Size = 9F;
                System.Drawing.FontStyle Style = System.Drawing.FontStyle.Regular;
                System.Drawing.GraphicsUnit Unit = System.Drawing.GraphicsUnit.Point;
                byte GdiCharSet = 128;
                bool GdiVerticalFont = false;

                try
                {
                    //フォント情報生成
                    FontString = FontString.Replace("[", "").Replace("]", "").Replace("Font:", "");

                    // Entries are name=value pairs split on commas, and keys are matched
                    // case-insensitively. Unknown keys are ignored, as is the empty entry left by
                    // " ,". Example: "[Font: Name=X, Size=9.75, Units=3, GdiCharSet=1,
                    // GdiVerticalFont=False ,Style=1]" gives a 9.75-point bold font X in points.
                    foreach (string setting in FontString.Split(','))
                    {
                        string[] prm = setting.Trim().Split('=');
                        switch (prm[0].Trim().ToUpper())
                        {
                            case "NAME":
                                {
                                    Name = prm[1].Trim();
                                    break;
                                }
                            case "SIZE":
                                {
                                    Size = float.Parse(prm[1].Trim());
                                    break;
                                }
                            case "STYLE":
                                {
                                    Style = (System.Drawing.FontStyle)int.Parse(prm[1].Trim());
                                    break;
                                }
                            case "UNITS":
                                {
                                    Unit = (System.Drawing.GraphicsUnit)int.Parse(prm[1].Trim());
                                    break;
                                }
                            case "GDICHARSET":
                                {
                                    GdiCharSet = byte.Parse(prm[1].Trim());
                                    break;
                                }
                            case "GDIVERTICALFONT":
                                {
                                    GdiVerticalFont = bool.Parse(prm[1].Trim());
                                    break;
                                }
                        }
                    }
                }
                catch(Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message + "\r\n" + e.StackTrace, System.Windows.Forms.Application.ProductName,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }

                // Also reached after a parse error, which stops the loop, so the font mixes the
                // values parsed so far with the defaults.
                return new System.Drawing.Font(Name, Size, Style, Unit, GdiCharSet, GdiVerticalFont);
            }

            #endregion
            #region Color変数フォーマット
            // ['AllowFullOpen', 'SolidColorOnly');

            //色選択を開くダイアログ
            private void OpenColorDialog()
            {
                //デフォルト値の設定
                System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
                // Tag holds the last picked Color. A Tag that is not a Color fails the unboxing,
                // and the dialog keeps its default color.
                try
                {
                    //Textの値設定
                    dlg.Color = (System.Drawing.Color)this.Tag;
                }
                catch { }

                dlg.AllowFullOpen    = false;        //ユーザーがダイアログ ボックスを使用して、カスタム カラーを定義できるかどうかを示す
                dlg.SolidColorOnly   = true  ;       //ユーザーが単色のみに限定されているかどうかを指定する値 
 
                //オプションの設定
                foreach (string opt in this.Option.Split(','))
                {
                    string[] a = opt.Split('=');
                    if (a.Length >= 2)
                    {
                        string name = a[0].Trim().ToLower();
                        string value = a[1].Trim();

                        bool flg = false;
                        if (bool.TryParse(value, out flg))
                        switch (name)
                        {
                            case "allowfullopen":
                                dlg.AllowFullOpen = flg;
                                break;
                            case "solidcoloronly":
                                dlg.SolidColorOnly = flg;
                                break;
                       }
                    }
                }
                //ダイアログ表示
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //Textに色名代入
                    this.Tag =  dlg.Color;
                    // Known names stay names; any other color becomes a signed ARGB integer.
                    // Example: alpha 255, red 1, green 2, blue 3 gives -16711165.
                    this.Text = this.ColorToString(dlg.Color);
                }
            }
            /// <summary>
            /// Writes the two flags in the name=value form OpenColorDialog reads.
            /// </summary>
            public void ColorOptionSet(bool AllowFullOpen = false, bool SolidColorOnly = true)
            {
                this.Option
                     = string.Format("AllowFullOpen={0},SolidColorOnly={1}", AllowFullOpen, SolidColorOnly);
            }

            //色からCSS3の色名またはArgに変換する　20210328
            public string ColorToString(System.Drawing.Color c)
            {
                // Color.Name is the property name for named colors and a hex string otherwise.
                // Only a name that ColorCheck recognises is kept; everything else falls back to
                // ToArgb.
                string ret = this.ColorCheck(c.Name);
                if (ret == "")
                {
                    ret = c.ToArgb().ToString();
                }
                return ret;
            }

            //CSS3の色名またはArgからから色に変換する
            public System.Drawing.Color ColorParse(string c)
            {
                // A recognised name goes through Color.FromName, and anything else is read as a
                // decimal ARGB integer. Text that is neither yields Black.
                System.Drawing.Color ret = System.Drawing.Color.Black;
                try
                {
                    if (this.ColorCheck(c) != "")
                    {
                        ret = System.Drawing.Color.FromName(c);
                    }
                    else
                    {
                        ret = System.Drawing.Color.FromArgb(int.Parse(c));
                    }
                }
                catch
                {
                }

                return ret;
            }

            /// <summary>
            /// Returns Name unchanged if it exactly matches, case included, the name of a
            /// Color-typed property of SystemColors or of Color; otherwise returns an empty string.
            /// System colors are checked first.
            /// </summary>
            private string ColorCheck(string Name)
            {
                string ret = "";
                try
                {
                    foreach (var prop in typeof(System.Drawing.SystemColors).GetProperties())
                    {
                        if (prop.PropertyType.Name == "Color" && Name == prop.Name)
                        {
                            ret = Name; 
                            break;
                        }
                    }

                    if (ret == "")
                    {
                        foreach (var prop in typeof(System.Drawing.Color).GetProperties())
                        {
                            if (prop.PropertyType.Name == "Color" && Name == prop.Name)
                            {
                                ret = Name; 
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message + "\r\n" + e.StackTrace, System.Windows.Forms.Application.ProductName,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                }


                return ret;
            }

            #endregion
            #endregion
        }

        #endregion

        /// <summary>
        /// One-shot 50 ms timers. timerFocus runs a queued Tab move after the current key handling
        /// has finished, and timerNextKey ends the key debounce.
        /// </summary>
        private System.Windows.Forms.Timer timerFocus;
        private System.Windows.Forms.Timer timerNextKey;

        /// <summary>
        /// Details view is required by the row and column geometry used in panel placement and hit
        /// testing.
        /// </summary>
        public ListViewEditorOne()
            : base()
        {
            this.View = System.Windows.Forms.View.Details;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseDown);
            this.Validated += new EventHandler(this.ListView_Validated);

            this.Data = new ListViewEditorData();

            // The header handle is looked up later, once the list's window and its header exist.
            this.lstHeader = new ListViewHeader ();

            this.bStartWaint = true;

            //フォーカス更新タイマー
            this.timerFocus = new System.Windows.Forms.Timer();
            this.timerFocus.Enabled = false;
            this.timerFocus.Interval = 50;
            this.timerFocus.Tick += new System.EventHandler(this.timerFocus_Tick);

            //タブキー連打防止
            this.timerNextKey = new System.Windows.Forms.Timer();
            this.timerNextKey.Enabled = false;
            this.timerNextKey.Interval = 50;
            this.timerNextKey.Tick += new EventHandler(this.timerNextKey_Tick);
        }

        /// <summary>
        /// Setting false blocks resizing and clicking of the headers. The header handle is fetched
        /// first so the wrapper is attached before the flag takes effect.
        /// </summary>
        public bool ColumnWidthChanged
        {
            get { return this.lstHeader.ColumnWidthChanged; }
            set
            {
                if (this.lstHeader.hSysHeader == IntPtr.Zero)
                    this.lstHeader.GetSysHeaderHandle(this.Handle);

                this.lstHeader.ColumnWidthChanged = value;
            }
        }
        public int ColumnHeight
        { get { return this.lstHeader.ColumnHeight; } }


        /// <summary>
        /// Header height plus every item's height plus the 4-pixel offset. Example: an 18-pixel
        /// header and three 17-pixel rows give 73. Hidden Data rows are not in Items, so they add
        /// nothing.
        /// </summary>
        public int ListHeight
        {
            get
            {
                int len = this.lstHeader.ColumnHeight;

                for (int row = 0; row < this.Items.Count; row++)
                {
                    len += this.Items[row].Bounds.Height;
                }

                return len + this.ListHeightWidthOffset;
            }
        }
        /// <summary>
        /// Sum of the column widths plus 4. Example: columns of 60 and 80 give 144.
        /// </summary>
        public int ListWidth
        {
            get
            {
                int len = 0;
                for (int col = 0; col < this.Columns.Count; col++)
                {
                    len += this.Columns[col].Width;
                }

                return len + this.ListHeightWidthOffset;
            }
        }

        /// <summary>
        /// Default processing runs first, so panels are placed over a freshly painted list.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case 0x0F: //WM_PAINT                      //再描画かかったとき --描画--
                    // Returning here also skips the header lookup below until DataToListView has
                    // run.
                    if (this.bWndProcOn == false)
                    {
                        return;
                    }

                    this.PaintListViewControls();

                    // Runs on the first paint after DataToListView and copies the list's columns
                    // into Data once.
                    if (this.bStartWaint)
                    { //20201107  短形の色が変わっていたのでWndPro処理の中に追加
                      //ListViewの内容を取り込む
                        this.ListViewToData();
                        this.bStartWaint = false;
                    }


                    break;
            }

            // Looks for the header on each message that reaches this point until one is found,
            // because the header window appears only after the list's handle exists.
            if (this.lstHeader.hSysHeader == IntPtr.Zero)
            {
                this.lstHeader.GetSysHeaderHandle(this.Handle);
            }

        }
        /// <summary>
        /// Places every panel again for the current scroll position and visibility, then focuses
        /// the open editor if one was opened. Every child control must be an LVEControlPanel,
        /// because the loop casts each one.
        /// </summary>
        private void PaintListViewControls()
        {
            foreach (LVEControlPanel cntrl in this.Controls)
            {
                cntrl.Bound(this);
            }
            if (this.FoucusMode)
            {
                this.ControlsFoucus();
            }
        }

        /// <summary>
        /// Focuses the editor of the panel being edited; always-visible panels are left alone.
        /// </summary>
        private void ControlsFoucus()
        {
            foreach (LVEControlPanel cntrl in this.Controls)
            {
                if (cntrl.Visible && cntrl.ControlVisible)
                {
                    int row = cntrl.RowNumber;
                    int col = cntrl.ColumnNumber;
                    // RowNumber indexes Data, including hidden rows, so the editor is looked up in
                    // the model rather than in the list.
                    LVEItem li = this.Data.Items[row];
                    switch (li[col].Mode)
                    {
                        case LVESubItemMode.Label:
                            break;
                        case LVESubItemMode.TextBox:
                            li[col].TextBox.Focus();
                            break;
                        case LVESubItemMode.NumericUpDown:
                            li[col].NumericUpDown.Focus();
                            break;
                        case LVESubItemMode.DomainUpDown:
                            li[col].DomainUpDown.Focus();
                            break;
                        case LVESubItemMode.ComboBox:
                            li[col].ComboBox.Focus();
                            break;
                        case LVESubItemMode.CheckBox:
                            li[col].CheckBox.Focus();
                            break;
                        case LVESubItemMode.DateTimePicker:
                            li[col].DateTimePicker.Focus();
                            break;
                        case LVESubItemMode.Button:
                            li[col].Button.Focus();
                            break;
                        case LVESubItemMode.NumericTextBox:
                            li[col].NumericTextBox.Focus();
                            break;
                        case LVESubItemMode.DateSelect:
                            li[col].DateSelect.Focus();
                            break;
                        case LVESubItemMode.Dialog:
                            li[col].Dialog.Focus();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Commits and closes any open editor, finds the clicked column and row, and opens the
        /// panel on that cell unless it is always visible.
        /// </summary>
        private void ListView_MouseDown(System.Object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            int col = 0;
            int row = 0;

            this.SelectedOff();

            //列位置が近いか調べる
            int cno = -LVECommon.GetScrollPos(this.Handle, LVECommon.SB_HORZ);
            int cend = 0;

            // Column edges start at minus the horizontal scroll. Example: scrolled 30 with widths
            // 60 and 80, column 0 spans -30..30 and column 1 spans 30..110, so X = 50 finds column
            // 1. Both ends are inclusive, so a click on a shared edge picks the left column. A
            // click right of all columns leaves col equal to Columns.Count.
            for (col = 0; col < this.Columns.Count; col++)
            {
                cend = cno + this.Columns[col].Width;
                if (cno <= e.X && e.X <= cend)
                {//列位置発見
                    break;
                }
                cno = cend;
            }

            //行位置が近いか調べる
            int rno = this.lstHeader.ColumnHeight;
            int rend = 0;
            // Rows are counted from just below the header. Example: an 18-pixel header and rows 17
            // pixels tall put Y = 50 in row 1 (35..52). With a vertical scroll position of 3 the
            // row becomes 4, because that position is added as a number of rows.
            for (row = 0; row < this.Items.Count; row++)
            {
                rend = rno + this.Items[row].Bounds.Height;
                if (rno <= e.Y && e.Y <= rend)
                {//行位置発見
                    break;
                }
                rno = rend;
            }
            row += LVECommon.GetScrollPos(this.Handle, LVECommon.SB_VERT);

            //colとrowが有効で 且つ 指定されたコントロールが可視状態出ない場合
            if (col < this.Columns.Count && row < this.Items.Count &&
                row < this.Data.Items.Count && col < this.Data.Items[row].Count)
            {
                // A cell without a panel, such as a Label cell, opens nothing, but the repaint
                // below still runs.
                foreach (LVEControlPanel cntrl in this.Controls)
                {
                    // row is the view row, so it is matched with the panel's list item, not with
                    // RowNumber, which counts hidden Data rows.
                    if (cntrl.OwnerListItem.Index == row && cntrl.ColumnNumber == col)
                    {
                        if (cntrl.ControlVisibleOnly == true)
                        {
                            break;
                        }
                        cntrl.ControlVisible = true;
                        this.FoucusMode = true;
                        break;
                    }
                }
                this.PaintListViewControls();
            }

        }

        /// <summary>
        /// After the list is validated on leaving it, any open editor is written back and closed.
        /// </summary>
        private void ListView_Validated(object sender, EventArgs e)
        {
            this.SelectedOff();
        }
        /// <summary>
        /// Every open editor's value is written into the matching list subitem, and its panel is
        /// closed. Focus mode is always cleared, even when nothing was open. The list item is the
        /// panel's OwnerListItem; RowNumber indexes Data only.
        /// </summary>
        private void SelectedOff()
        {
            foreach (LVEControlPanel cntrl in this.Controls)
            {
                if (cntrl.ControlVisible == true)
                {
                    int col = cntrl.ColumnNumber;
                    int row = cntrl.RowNumber;
                    cntrl.OwnerListItem.SubItems[col].Text = this.Data.Items[row][col].Text;
                    cntrl.ControlVisible = false;
                }
            }
            this.FoucusMode = false;
        }
        /// <summary>
        /// Copies one cell's editor value to the list text without closing the editor. It does so
        /// only if a panel exists for that row and column. row is the Data row; the list row is
        /// the panel's OwnerListItem.
        /// </summary>
        public void SelectedReView(int row,int col)
        {
            foreach (LVEControlPanel cntrl in this.Controls)
            {
                int col1 = cntrl.ColumnNumber;
                int row1 = cntrl.RowNumber;
                if (row == row1 && col == col1)
                {
                    cntrl.OwnerListItem.SubItems[col1].Text = this.Data.Items[row1][col1].Text;
                }
            }
        }

        #region update
        /// <summary>
        /// Columns are rebuilt before the items because panel placement reads column widths. The
        /// header is looked up last, once the columns exist. Setting bWndProcOn also enables the
        /// panel handling in WndProc.
        /// </summary>
        public void DataToListView()
        {
            this.bWndProcOn = true; //20201107 追加
            //Dataに保存されている生データをListboxに反映

            //Columnヘッダー部分
            this.DataToListViewHeader();

            //Itemアイテム部分
            this.DataToListViewItems();
            this.lstHeader.GetSysHeaderHandle(this.Handle);
        }
        /// <summary>
        /// If Data has columns, the list's columns are replaced with those same ColumnHeader
        /// objects. If Data has none, the list's current columns are copied into Data instead, so a
        /// header built in the designer becomes the model.
        /// </summary>
        public void DataToListViewHeader()
        {
            if (this.Data.ColumnHeader.Count > 0)
            {
                this.Columns.Clear();
                for (int i = 0; i < this.Data.ColumnHeader.Count; i++)
                {
                    this.Columns.Add(this.Data.ColumnHeader[i]);
                }
            }
            else
            {
                if (this.Columns.Count > 0)
                {
                    foreach (System.Windows.Forms.ColumnHeader cch in this.Columns)
                    {
                        this.Data.ColumnHeader.Add(cch);
                    }
                }
            }
        }
        public void DataToListViewItems()
        {
            // Panels and items are rebuilt from scratch on every call. Controls.Clear removes the
            // old panels; editor controls kept in Data are re-added to new panels by SetLVECPanel,
            // and the old panels they left empty are disposed below.
            this.EndUpdate(); //20210323

            // The old panels are kept so that the ones emptied by this rebuild can be disposed
            // after their editors have moved into new panels.
            LVEControlPanel[] oldPanels = this.Controls.OfType<LVEControlPanel>().ToArray();
            this.Controls.Clear();
            this.Items.Clear();

            int i, r;
            int irow = 0;
            // r walks the Data rows, while irow counts only visible rows and is the list index, so
            // hidden rows leave no gap in the list.
            for (r = 0; r < this.Data.Items.Count; r++) //20210319 rをirow修正
            {
                if (this.Data.Items[r].Visible == false)
                {
               continue ;
                }

                for (i = 0; i < this.Data.Items[r].Count; i++)
                {
                    // Subitem 0 is the item's own text, so it creates the row; later cells append
                    // subitems to it.
                    if (i == 0)
                    {
                        if (irow >= this.Items.Count)
                        {
                            this.Items.Add("");
                        }
                        else
                        {
                            this.Items[irow].Text = "";
                        }
                    }
                    else
                    {
                        this.Items[irow].SubItems.Add("");
                    }

                    this.Items[irow].SubItems[i].Text = this.Data.Items[r][i].Text;

                    //
                    if (this.Data.Items[r][i].Mode != LVESubItemMode.Label)
                    {
                        // Only non-Label cells get a panel, and each cell's editor control moves
                        // into its new panel.
                        LVEControlPanel lce = new LVEControlPanel();
                        this.Data.Items[r][i].SetLVECPanel(ref lce);
                        lce.OwnerListItem = this.Items[irow];
                        lce.ColumnNumber = i;

                        lce.RowNumber = r;  //20210322 非表示行を除いた表示行に対応

                        // The measured header height lets Bound hide this panel when it scrolls
                        // under the header.
                        lce.ColumnHeight = this.lstHeader.ColumnHeight;
                        lce.SubItemMode = this.Data.Items[r][i].Mode;

                        this.Controls.Add(lce);
                    }

                    // The handler is removed before it is added, so repeated rebuilds leave
                    // exactly one subscription per editor. Removing a handler that is not attached
                    // has no effect.
                    switch (this.Data.Items[r][i].Mode)
                    {
                        case LVESubItemMode.TextBox:
                            try
                            {
                                this.Data.Items[r][i].TextBox.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].TextBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch                
                            { }
                            break;
                        case LVESubItemMode.NumericUpDown:
                            try
                            {
                                this.Data.Items[r][i].NumericUpDown.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].NumericUpDown.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.DomainUpDown:
                            try
                            {
                                this.Data.Items[r][i].DomainUpDown.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].DomainUpDown.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.ComboBox:
                            try
                            {
                                this.Data.Items[r][i].ComboBox.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].ComboBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.CheckBox:
                            try
                            {
                                this.Data.Items[r][i].CheckBox.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].CheckBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.DateTimePicker:
                            try
                            {
                                this.Data.Items[r][i].DateTimePicker.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].DateTimePicker.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.Button:
                            try
                            {
                                this.Data.Items[r][i].Button.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].Button.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.NumericTextBox:
                            try
                            {
                                this.Data.Items[r][i].NumericTextBox.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].NumericTextBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.DateSelect:
                            try
                            {
                                this.Data.Items[r][i].DateSelect.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].DateSelect.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                        case LVESubItemMode.Dialog:
                            try
                            {
                                this.Data.Items[r][i].Dialog.PreviewKeyDown -= new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            try
                            {
                                this.Data.Items[r][i].Dialog.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.Control_PreviewKeyDown);
                            }
                            catch
                            { }
                            break;
                    }

                }
                // irow advances only after a visible row has been written.
                irow++;
            }
            foreach (LVEControlPanel p in oldPanels)
            {
                // Panels that still hold a control are left alone.
                if (p.Controls.Count == 0) { p.Dispose(); }
            }
            // Places the new panels at once instead of waiting for the next paint.
            this.PaintListViewControls();
            this.Update(); //20210323
        }
        #endregion

        #region キー操作変更
        /// <summary>
        /// Handles Tab and Enter in every hosted editor. While NextKey is set, all keys are
        /// ignored; otherwise any key, handled or not, starts the 50 ms debounce.
        /// </summary>
        private void Control_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if(this.NextKey)
            {//キー入力発動後はキー入力をあける
                return;
            }
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Tab:
                    if (this.TabNextFoucus)
                    {
                        this.CtrlVisibleTab = true;
                        if (this.Control_NextVisible())
                        {
                            // Marking Tab as an input key keeps it from moving focus through the
                            // form's tab order. NumericUpDownPlus and DomainUpDownPlus also read
                            // this value to hold focus until the queued move runs.
                            e.IsInputKey = true;
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Return:
                    if (this.EnterNextFoucus)
                    {
                        // Enter opens the next cell at once unless CtrlVisibleTab has been set, in
                        // which case the move goes through timerFocus.
                        this.Control_NextVisible();
                    }
                    break;
            }

            this.NextKey = true;
            this.timerNextKey.Enabled = true;
        }

        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.NextKey)
            {//キー入力発動後はキー入力をあける
                return;
            }
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Tab:
                    if (this.TabNextFoucus)
                    {
                        this.CtrlVisibleTab = true;
                        this.Control_NextVisible();
                    }
                    break;
                case System.Windows.Forms.Keys.Return:
                    if (this.EnterNextFoucus)
                    {
                        this.Control_NextVisible();
                    }
                    break;
            }
            this.NextKey = true;
            this.timerNextKey.Enabled = true;
        }
        /// <summary>
        /// Returns true when the next editor was opened immediately or, on the Tab path, when the
        /// move is queued. If no editor has focus, nothing happens.
        /// </summary>
        private bool Control_NextVisible()
        {
            bool Flg = false;
            int row;
            int col;

            if (this.ControlVisibleGet(out row, out col))
            {
                if (this.CtrlVisibleTab)
                {
                    // The position is stored, and the search runs from timerFocus_Tick after the
                    // current key processing, and any focus change it causes, have finished.
                    this.CtrlVisibleRow = row;
                    this.CtrlVisibleCol = col;
                    this.timerFocus.Enabled = true;
                    Flg = true;
                }
                else
                {
                    Flg = this.Control_NextVisibleInner(row, col);
                }
            }

            return Flg;
        }

        /// <summary>
        /// Searches forward from the cell after (Row, Col) to the end of that row, then through
        /// each later row from column 0, and opens the first cell that ControlVisible accepts.
        /// Example: from (2, 3) in four-column rows, it tries (3, 0), then (3, 1), and so on.
        /// Hidden rows have no panels, so ControlVisible rejects them and the search passes on.
        /// Past the last row nothing opens.
        /// </summary>
        private bool Control_NextVisibleInner(int Row, int Col)
        {
            bool Flg = false;

            Col++;
            for (int r = Row; r < this.Data.Items.Count; r++)
            {
                for (int c = Col; c < this.Data.Items[r].Count; c++)
                {
                    switch (this.Data.Items[r][c].Mode)
                    {
                        case LVESubItemMode.Label:
                            break;
                        case LVESubItemMode.NumericTextBox:
                        case LVESubItemMode.TextBox:
                        case LVESubItemMode.ComboBox:
                        case LVESubItemMode.NumericUpDown:
                        case LVESubItemMode.DomainUpDown:
                        case LVESubItemMode.CheckBox:
                        case LVESubItemMode.DateTimePicker:
                        case LVESubItemMode.Button:
                        case LVESubItemMode.DateSelect:
                        case LVESubItemMode.Dialog:
                            Flg = this.ControlVisible(r, c);
                            break;
                    }
                    if (Flg)
                    {
                        break;
                    }
                }
                if (Flg)
                {
                    break;
                }
                Col = 0;
            }

            return Flg;
        }

        /// <summary>
        /// Finds the panel by Data row and column, commits and closes whatever is open, and then
        /// either opens this panel for editing or, for an always-visible CheckBox or Button, only
        /// focuses the control. Returns false when no panel matches, or when an always-visible
        /// editor is neither of those two.
        /// </summary>
        public bool ControlVisible(int Row, int Col)
        {
            bool Flg = false;

            if (Row < this.Data.Items.Count && Col < this.Data.Items[Row].Count)
            {
                foreach (LVEControlPanel cntrl in this.Controls)
                {
                    if (cntrl.RowNumber == Row && cntrl.ColumnNumber == Col)
                    {
                        this.SelectedOff();
                        if (cntrl.ControlVisibleOnly == false)
                        {
                            cntrl.ControlVisible = true;
                            this.FoucusMode = true;
                            this.PaintListViewControls();
                            Flg = true;
                        }
                        else
                        {
                            if (Data.Items[Row][Col].Mode == LVESubItemMode.CheckBox)
                            {
                                Data.Items[Row][Col].CheckBox.Focus();
                                Flg = true; 
                            }
                            else if (Data.Items[Row][Col].Mode == LVESubItemMode.Button)
                            {
                                Data.Items[Row][Col].Button.Focus();
                                Flg = true; 
                            }
                        }
                        break;
                    }
                }
            }

            return Flg;
        }

        /// <summary>
        /// Scans all cells in Data order for the editor that has focus. On a hit the breaks leave
        /// Row and Col at that cell. When nothing has focus, the loops run past the end and both
        /// are set to -1.
        /// </summary>
        public bool ControlVisibleGet(out int Row, out int Col)
        {
            Row = -1;
            Col = -1;
            bool Flg = false;
            for (Row = 0; Row < this.Data.Items.Count; Row++)
            {
                for (Col = 0; Col < this.Data.Items[Row].Count; Col++)
                {
                    switch (this.Data.Items[Row][Col].Mode)
                    {
                        case LVESubItemMode.Label:
                            break;
                        case LVESubItemMode.TextBox:
                            Flg = this.Data.Items[Row][Col].TextBox.Focused;
                            break;
                        case LVESubItemMode.NumericTextBox:
                            Flg = this.Data.Items[Row][Col].NumericTextBox.Focused;
                            break;
                        case LVESubItemMode.NumericUpDown:
                            Flg = this.Data.Items[Row][Col].NumericUpDown.Focused;
                            break;
                        case LVESubItemMode.DomainUpDown:
                            Flg = this.Data.Items[Row][Col].DomainUpDown.Focused;
                            break;
                        case LVESubItemMode.ComboBox:
                            Flg = this.Data.Items[Row][Col].ComboBox.Focused;
                            break;
                        case LVESubItemMode.CheckBox:
                            Flg = this.Data.Items[Row][Col].CheckBox.Focused;
                            break;
                        case LVESubItemMode.DateTimePicker:
                            Flg = this.Data.Items[Row][Col].DateTimePicker.Focused;
                            break;
                        case LVESubItemMode.Button:
                            Flg = this.Data.Items[Row][Col].Button.Focused;
                            break;
                        case LVESubItemMode.DateSelect:
                            Flg = this.Data.Items[Row][Col].DateSelect.Focused;
                            break;
                        case LVESubItemMode.Dialog:
                            Flg = this.Data.Items[Row][Col].Dialog.Focused;
                            break;
                    }
                    if (Flg)
                    {
                        break;
                    }
                }
                if (Flg)
                {
                    break;
                }
            }

            if (Row >= this.Data.Items.Count)
            {
                Row = -1;
                Col = -1;
            }
            else if (Col >= this.Data.Items[Row].Count)
            {
                Row = -1;
                Col = -1;
            }

            return Flg;
        }

        /// <summary>
        /// One-shot: the timer is stopped first, and then the deferred Tab move starts from the
        /// stored cell.
        /// </summary>
        void timerFocus_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Forms.Timer)sender).Enabled = false;
            this.Control_NextVisibleInner(this.CtrlVisibleRow, this.CtrlVisibleCol);
        }
        /// <summary>
        /// Ends the key debounce started by Control_PreviewKeyDown.
        /// </summary>
        void timerNextKey_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Forms.Timer)sender).Enabled = false;
            this.NextKey = false;
        }
        #endregion

        #region ListView to 生データ
        /// <summary>
        /// Copies the list's current state into Data. It is called automatically once, on the first
        /// painted frame after DataToListView.
        /// </summary>
        public void ListViewToData()
        {
            //ListBoxに配置されたデータを生データに反映
            this.ListViewToDataHeader();
            this.ListViewToDataItems();
        }
        /// <summary>
        /// Replaces Data's columns with the list's own ColumnHeader objects, so both collections
        /// share the same instances.
        /// </summary>
        public void ListViewToDataHeader()
        {
            this.Data.ColumnHeader.Clear();
            for (int c = 0; c < this.Columns.Count; c++)
            {
                this.Data.ColumnHeader.Add(this.Columns[c]);
            }
        }
        public void ListViewToDataItems()
        {

        }
        #endregion
        #endregion

    }

    #endregion

}
