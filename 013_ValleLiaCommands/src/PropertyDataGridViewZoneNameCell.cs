namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for the name of a zone (space). It edits and shows its value as the text cell does.
	/// </summary>
	public class PropertyDataGridViewZoneNameCell : PropertyDataGridViewTextValueCell
	{
	}
}
