namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for the name of an electric board; its value list holds the board names in use. It edits and shows its value as the text cell does.
	/// </summary>
	public class PropertyDataGridViewBoardNamePropertyCell : PropertyDataGridViewTextValueCell
	{
	}
}
