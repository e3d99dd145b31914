using System;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ページ操作ボタンの選択が変わった時のイベントのデータ。
	/// </summary>
	public class SelectNumberButtonEventArgs : EventArgs
	{
		/// <summary>
		/// ボタンの番号。
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// ボタンが選択されたかどうか。
		/// </summary>
		public bool Selected { get; set; }
	}
}
