namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Enterキーによるフォーカス移動のグループ番号です (MoveFocusByEnterKeyGroupList.Add's group):
	/// OK is the dialog's input group, whose last box hands on to the OK button.
	/// </summary>
	internal static class MoveFocusKeyGroup
	{
		public const int OK = 0;
	}
}
