namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Pen pattern numbers the commands give rubber primitives and hidden entities. Solid is the
	/// first entry of the pen pattern table (as SytemPenPatternNo.Pattern1); Clear and Invisible
	/// draw no line (pattern 0, the "no pattern of its own" value).
	/// </summary>
	public enum PenPattern : short
	{
		Clear = 0,
		Invisible = 0,
		Solid = 1,
	}
}
