using ValleLia.Databases;

namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for the system, board or facility purpose of an entity (CellType tells which),
	/// in the drawing given.
	/// </summary>
	public class PropertyDataGridViewSystemPurposePropertyCell : PropertyDataGridViewTextValueCell
	{
		public Database Database;

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewSystemPurposePropertyCell cell)
			{
				cell.Database = this.Database;
			}
			return obj;
		}
	}
}
