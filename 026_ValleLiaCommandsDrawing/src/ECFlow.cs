namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The Y-prefixed spiral duct numbering's name for a purpose's FlowDirection values (PipeFlowDirection):
	/// EFlowToLess is the return run (還り, 0), whose flow goes toward the smaller side.
	/// </summary>
	public static class ECFlow
	{
		public const int EFlowToLess = PipeFlowDirection.Reverse;
	}
}
