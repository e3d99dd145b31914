using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 演算ダイアログが閉じた時のイベント
	/// </summary>
	public delegate void CalculateDialogClosedEventHandler(string value);

	/// <summary>
	/// タイプ用のドロップダウンリストボックスを選んだ時のイベント
	/// </summary>
	public delegate void DropDownFormListBoxSelectedEventHandler(int index);
}
