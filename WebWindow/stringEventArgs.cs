using System;


namespace WebWindow {
	/// <summary>
	/// stringイベントデータ呼び元イベントハンドラへ渡される
	/// </summary>
	public class stringEventArgs : EventArgs {
		/// <summary>
		/// Set once in the constructor, so handlers all see the same text.
		/// </summary>
		private readonly string pData;
		/// <summary>
		/// コンストラクタ最初にデータを渡す
		/// </summary>
		public stringEventArgs(string Data) {
			pData = Data;
		}
		/// <summary>
		/// 指定したデータを返す
		/// </summary>
		public string Data {
			get { return pData; }
		}
	}
}
