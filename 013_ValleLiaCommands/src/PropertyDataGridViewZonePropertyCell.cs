namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for a zone property; its value list holds the zones of the drawing. It edits and shows its value as the text cell does.
	/// </summary>
	public class PropertyDataGridViewZonePropertyCell : PropertyDataGridViewTextValueCell
	{
	}
}
