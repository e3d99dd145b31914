namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// How a command panel grows in the command bar (ArticleMarkListCreate's panels grow sideways).
	/// </summary>
	public enum ExpandStyles
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}

	/// <summary>
	/// A panel of the command bar; its style flags are passed with AddPanel's width argument.
	/// </summary>
	public static class PanelControlItem
	{
		[System.Flags]
		public enum PanelStyleTypes
		{
			None = 0,
			NoticeExternalLinkNetwork = 0x01,
			CheckMetSerched = 0x02,
		}
	}
}
