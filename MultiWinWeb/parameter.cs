using System.Windows.Forms;
using WebSendMessage;
using System.Drawing;

namespace MultiWinWeb {
	/// <summary>
	/// 設定用パラメータ
	/// </summary>
	public class parameter {
		/// <summary>
		/// 自動スクロールの設定
		/// </summary>
		public bool AutoScroll = false;
		/// <summary>
		/// ウィンドウ自動配置(0:off　1:横並び 2:縦並び)
		/// </summary>
		public WinAutoSet WindowAutoSet = WinAutoSet.Off;
		/// <summary>
		/// URLをコピーして取り込む(0:off 1:最初の一回 2:定期的に取り込む)
		/// </summary>
		public int Clipboard = 0;
		/// <summary>
		/// 子プロセス起動待ち時間
		/// </summary>
		public int ChildExeStartWait = 0;
		/// <summary>
		/// エラーで表示されます。IE停止するまでの時間(0は無制限)
		/// </summary>
		public int ErrMsgTimeout = 10;
		/// <summary>
		/// 親プロセスのハンドル
		/// </summary>
		public uint HandleMain = 0;
		/// <summary>
		/// 親子プロセスの通信用タイトル
		/// </summary>
		public string _Title = "MultiWinWebChild";

		/// <summary>
		/// 親子プロセスの通信用クラス
		/// </summary>
		public string _Class = "";
		/// <summary>
		/// 子プロセスのファイル名
		/// </summary>
		public string _ChildExe = "ChildWebView2.exe";
		/// <summary>
		/// 起動urlリスト
		/// </summary>
		public string[] urls = new string[0];

		/// <summary>
		/// 画面分割数(並び順　横)
		/// </summary>
		public int col = 2;
		/// <summary>
		/// 画面分割数(並び順　縦)
		/// </summary>
		public int row = 2;

		/// <summary>
		/// webform制御用の追加サイズ
		/// </summary>
		public Offset OfsWebForm=new Offset();

		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public int nowCol=0;
		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public int nowRow=0;

		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public bool nowWSize=false;
		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public Size WinOneSize=new Size(0,0);

		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public bool nowScrOfs=false;
		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public Point ScrollOfs=new Point(0,0);

		/// <summary>
		/// 現在のパラメータ
		/// </summary>
		public bool nowWAuto= false;
		/// <summary>
		/// waitForm位置の情報
		/// </summary>
		public Rectangle WinPos=new Rectangle(0,0,0,0);
		/// <summary>
		/// ユーザーエージェントの設定
		/// </summary>
		public string UserAgent = "";
		/// <summary>
		/// ロード時間の指定(100～)
		/// </summary>
		public int LoadWait = 100;
		/// <summary>
		/// 子プロセスのキー用に取っておく
		/// </summary>
		public uint[] HandleChild = new uint[0];
	}
	/// <summary>
	/// ウィンドウ自動配置
	/// </summary>
	public enum WinAutoSet {
		/// <summary>
		/// The numbers match the 0, 1 and 2 given in the WindowAutoSet field comment, so code that
		/// stores or casts the setting as an int depends on them staying fixed.
		/// </summary>
		Off=0,
		/// <summary>
		/// Listed in the field comment as side by side.
		/// </summary>
		Landscape=1,
		/// <summary>
		/// Listed in the field comment as stacked vertically.
		/// </summary>
		Vertical=2,
	}
}
