/*
 * Defines plain data holders for settings: parameter carries window position and size, grid
 * limits, URL and script lists, and an array of parameterChild entries, one per grid cell, each
 * with its own URL, scroll and offset values; the enums supply the values for the choice fields.
 */
using System;

namespace MultiWinWebCtrl
{
    public class parameter
    {
        public string name = "";
        public int LocationX;
        public int LocationY;
        public int SizeWidth;
        public int SizeHeight;
        public int MaxRow = 10;
        public int MaxCol = 10;
        public parameterChild[] children = new parameterChild[0];
        public int WebSizeWidth;
        public int WebSizeHeight;
        /// <summary>
        /// Enum fields left unset take their first member, so webAutoSizeMode and urlFixed start as
        /// None and TextEnable as True, unlike parameterChild, which sets Off explicitly.
        /// </summary>
        public WebAutoSizeMode webAutoSizeMode;
        public int LoadTimeout_s = 2;
        public UrlFixed urlFixed;
        public int WebRow = 2;
        public int WebCol = 2;
        public TrueFalse TextEnable;
        public int AutoScrolX;
        public int AutoScrolY;

        public OffsetRect offsetRect = new OffsetRect();
        public string[] urls = new string[0];

        public int Clipboard;

        public bool CheckURL;
        public bool CheckLoadJavaScript;
        public string[] LoadJavaScript = new string[0];

        public int RunSizeW = 1280;
        public int RunSizeH = 720;
        public int RunLocationX;
        public int RunLocationY;

        public int javaIndex = 1;
        public string[] javas = new string[0];

        public parameter()
        {
            // Field initializers run before this body, so MaxRow * MaxCol is 10 * 10 = 100 slots,
            // all null; changing MaxRow or MaxCol later does not resize the array.
            children = new parameterChild[MaxRow * MaxCol];
        }
    }

    public class OffsetRect
    {
        public int top;
        public int bottom;
        public int left;
        public int right;
    }

    public class parameterChild
    {
        public int AutoScrolX;
        public int AutoScrolY;
        public string url = "";
        public string[] urls = new string[0];
        public UrlFixed urlFixed = UrlFixed.Off;
        public TrueFalse TextEnable = TrueFalse.Off;
        public OffsetRect offsetRect = new OffsetRect();
    }


    public enum WebAutoSizeMode
    {
        None,
        L,
        V,
    }

    public enum UrlFixed
    {
        None,
        SetURL,
        About,
        Off
    }

    public enum TrueFalse
    {
        True,
        False,
        Off,
    }
}

namespace wHandle
{
    /// <summary>
    /// Has the shape of the Win32 EnumWindows callback, where returning false stops the
    /// enumeration.
    /// </summary>
    public delegate bool EnumWindowsCallBack(IntPtr hWnd, IntPtr lParam);
}
