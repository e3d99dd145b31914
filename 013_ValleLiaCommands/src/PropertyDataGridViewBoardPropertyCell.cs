using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for a board an electric entity belongs to: its parent board, or the board at the
	/// other end (IsParentBoardName false, which may also be left empty). The names are those of
	/// the boards in the drawing's board management.
	/// </summary>
	public class PropertyDataGridViewBoardPropertyCell : PropertyDataGridViewTextValueCell
	{
		private Database database;

		public bool IsParentBoardName;

		/// <summary>The drawing whose boards are offered; setting it builds the list.</summary>
		public Database Database
		{
			get { return this.database; }
			set
			{
				this.database = value;
				ValueList valueList = new ValueList();
				if (value != null)
				{
					List<string> names = new List<string>();
					foreach (ElectricBoardManagementInfoBoardItem item in value.ElectricBoardManagementInfo.BoardItems)
					{
						if (!string.IsNullOrEmpty(item.Name) && !names.Contains(item.Name))
						{
							names.Add(item.Name);
						}
					}
					names.Sort();
					foreach (string name in names)
					{
						valueList.Add(new ValueListItem(name, name));
					}
				}
				this.ValueList = valueList;
			}
		}

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewBoardPropertyCell cell)
			{
				cell.database = this.database;
				cell.IsParentBoardName = this.IsParentBoardName;
			}
			return obj;
		}
	}
}
