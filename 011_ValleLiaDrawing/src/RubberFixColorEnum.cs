namespace ValleLia.Drawing
{
	/// <summary>
	/// Fix colours of the simulation's interval rubber (colour numbers of the colour table, as
	/// SetEntityFixColor takes them): red for the intervals shown, green for the others.
	/// </summary>
	public enum RubberFixColorEnum : short
	{
		Red = 1,
		Green = 3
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
