namespace ValleLia.Drawing
{
	/// <summary>
	/// Fix colours of the simulation's interval rubber, colour numbers of the colour table as
	/// SetEntityFixColor takes them: red for the intervals shown, green for the others.
	/// </summary>
	public struct RubberFixColorEnum
	{
		private readonly short colorNo;

		private RubberFixColorEnum(short colorNo)
		{
			this.colorNo = colorNo;
		}

		public static RubberFixColorEnum Red => new RubberFixColorEnum(1);

		public static RubberFixColorEnum Green => new RubberFixColorEnum(3);

		public static implicit operator short(RubberFixColorEnum color) => color.colorNo;
	}

	/// <summary>
	/// Fix colours of the simulation's system group display: NORMAL (0) clears the fix colour,
	/// NODE_COLOR_AT_RUBBER marks the nodes picked in the rubber display.
	/// </summary>
	public enum EntityColor : short
	{
		NORMAL = 0,
		NODE_COLOR_AT_RUBBER = 2
	}
}
