namespace ValleLia.Tools.DataLink {
	/// <summary>
	/// ブックを閉じる前に呼び出されるイベントのハンドラ
	/// </summary>
	/// <param name="workBook">閉じようとしているブック</param>
	/// <param name="cancel">閉じる処理を取り消す場合, true</param>
	public delegate void WorkbookBeforeCloseEventHandler(ExcelWorkBook workBook, ref bool cancel);
}
