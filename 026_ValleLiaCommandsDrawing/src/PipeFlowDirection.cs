namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Values of a purpose's FlowDirection (an int, as Purpose.GetFlowDirectionText reads it):
	/// -1 none, 0 return (還り), 1 supply (往き).
	/// </summary>
	public static class PipeFlowDirection
	{
		public const int None = -1;
		public const int Reverse = 0;
		public const int Forward = 1;
		// the name the spiral duct joints compare the return run with
		public const int Back = Reverse;
	}
}
