namespace ValleLia.Commands.General
{
	/// <summary>
	/// 線の作図時の取消し実行モード(OnBackArg.backMode)
	/// </summary>
	public enum BackMode
	{
		/// <summary>取消し実行モードⅠ：位置を持たず、戻る位置を飛ばす</summary>
		UndoSkip,
		/// <summary>取消し実行モードⅡ：確定した線分の始点に戻り、ラバーバンドをそこから引き直す</summary>
		UndoRubber,
	}
}
