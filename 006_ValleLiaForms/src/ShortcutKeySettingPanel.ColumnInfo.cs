namespace ValleLia.Forms
{
	/// <summary>
	/// ShortcutKeySettingPanel の列の並び（アイコン、名前、キー、ID）
	/// </summary>
	internal enum ColumnInfo
	{
		CommandIcon,
		CommandName,
		ShortcutKey,
		CommandID,
	}
}
