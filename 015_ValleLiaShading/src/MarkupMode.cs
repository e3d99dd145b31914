namespace ValleLia.Shading
{
	/// <summary>
	/// What a mouse action on the shading panel does while markup is on: a drawing tool, selection,
	/// editing of the selected items, or none.
	/// </summary>
	public enum MarkupMode
	{
		None = 0,
		/// <summary>The markup panel's name for None (no tool button checked).</summary>
		Non = None,
		Select,
		Text,
		LineText,
		Measure,
		Line,
		Arrow,
		LargeArrow,
		Ellipse,
		Rectangle,
		RoundedRectangle,
		Cloud,
		/// <summary>Picks a colour from the view.</summary>
		Spuit,
		/// <summary>Picks the entities a scene comment is about.</summary>
		SelectEntities,
		Move,
		Rotate,
		Modify,
	}
}
