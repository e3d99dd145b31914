using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for the wiring material of a cable, picked from the material candidates of the
	/// drawing's article mark setting (shown with their group).
	/// </summary>
	public class PropertyDataGridViewWiringMaterialValueCell : PropertyDataGridViewTextValueCell
	{
		private Database database;

		/// <summary>The drawing whose materials are offered; setting it builds the list.</summary>
		public Database Database
		{
			get { return this.database; }
			set
			{
				this.database = value;
				ValueList valueList = new ValueList();
				if (value != null)
				{
					foreach (WiringMaterialInfo info in value.ArticleMarkSetting.MaterialCandidate.MaterialInfos)
					{
						string name = string.IsNullOrEmpty(info.GroupName) ? info.MaterialName : info.GroupName + " " + info.MaterialName;
						valueList.Add(new ValueListItem(name, info.MaterialName));
					}
				}
				this.ValueList = valueList;
			}
		}
	}
}
