namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// System pen width numbers for rubber primitives (the value goes to a primitive's short
	/// PenWidth). Pen1 is the first entry of the pen width table, the thinnest pen.
	/// </summary>
	public static class SystemPenWidthNo
	{
		public const short Pen1 = 1;
	}
}
