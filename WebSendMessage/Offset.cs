namespace WebSendMessage {
	/// <summary>
	/// ウィンドウの表示位置のオフセット
	/// </summary>
	public class Offset {
		/// <summary>
		/// オフセットの上
		/// </summary>
		public int  OfsTop { get; set; }
		/// <summary>
		/// オフセットの下
		/// </summary>
		public int  OfsBottom { get; set; }
		/// <summary>
		/// オフセットの左
		/// </summary>
		public int OfsLeft { get; set; }
		/// <summary>
		/// オフセットの右
		/// </summary>
		public int OfsRight { get; set; }
		/// <summary>
		/// 0固定で宣言
		/// </summary>
		public Offset() {
			// Auto-properties already start at zero, so these lines only make the all-zero offset
			// explicit. Existing values are never carried over.
			OfsTop = 0;
			OfsBottom = 0;
			OfsLeft = 0;
			OfsRight= 0;
		}
		/// <summary>
		/// 数値で宣言
		/// </summary>
		/// <param name="Top"></param>
		/// <param name="Bottom"></param>
		/// <param name="Left"></param>
		/// <param name="Right"></param>
		public Offset(int Top, int Bottom,int Left,int Right) {
			// Arguments arrive as top, bottom, left, right, which is not the left, top order used
			// by Rectangle, so callers must pass them in this order.
			OfsTop = Top;
			OfsBottom=Bottom;
			OfsLeft = Left;
			OfsRight = Right;
		}
		/// <summary>
		/// 元の値で作る
		/// </summary>
		/// <param name="ofs"></param>
		public Offset(Offset ofs) {
			// Copies the four values, so changing the new Offset leaves the source untouched. A
			// null argument throws NullReferenceException here.
			OfsTop = ofs.OfsTop;
			OfsBottom = ofs.OfsBottom;
			OfsLeft=ofs.OfsLeft;
			OfsRight = ofs.OfsRight;
		}
	}
}
