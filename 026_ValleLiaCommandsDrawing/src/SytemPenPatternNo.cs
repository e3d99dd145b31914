namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// System pen pattern numbers for rubber primitives (the value goes to a primitive's short
	/// PenPattern). Pattern1 is the first entry of the pen pattern table, the solid line.
	/// </summary>
	public static class SytemPenPatternNo
	{
		public const short Pattern1 = 1;
	}
}
