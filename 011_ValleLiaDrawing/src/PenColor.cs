namespace ValleLia.Drawing
{
	/// <summary>Pen colour numbers the commands' rubber lines take.</summary>
	public enum PenColor
	{
		/// <summary>White, the default pen colour (the same number as Colors.DefaultColor.PenColor.WHITE).</summary>
		BrightWhite = (int)ValleLia.Tools.Colors.DefaultColor.PenColor.WHITE,
	}
}
