namespace ValleLia.Forms
{
	/// <summary>
	/// 「今後、このメッセージを表示しない」付きの確認ダイアログ（はい／いいえ、または OK／キャンセル）:
	/// the notice dialog without a sub message, asking yes or no.
	/// </summary>
	public class InfomationYesNoDialog : InfomationDialog
	{
		public InfomationYesNoDialog()
		{
			HideSubMessage();
			ToYesNo();
		}

		/// <summary>ボタンを OK／キャンセルに切り替える</summary>
		public void ToOkCancelButton()
		{
			ToOkCancel();
		}
	}
}
