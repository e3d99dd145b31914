namespace ValleLia.Commands.Parts
{
	/// <summary>Pen color numbers the part's rubber lines use.</summary>
	internal static class PenColor
	{
		/// <summary>No color of the line's own: the rubber's fixed color stays.</summary>
		public const short ColorNoneChange = 0;
	}

	/// <summary>Pen width numbers the part's rubber lines use.</summary>
	internal static class PenWidth
	{
		/// <summary>The thick line width (the width number rubber lines take when fixed).</summary>
		public const short ThickLinesWidth = 15;
	}

	/// <summary>Pen pattern numbers the part's rubber lines use.</summary>
	internal static class PenPattern
	{
		/// <summary>The first dashed pattern.</summary>
		public const short DashedLine1 = 2;
	}
}
