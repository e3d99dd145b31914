using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Text cell for the article mark (the conductor-count mark) of a wire, picked from the marks
	/// of the drawing's article mark setting, group by group.
	/// </summary>
	public class PropertyDataGridViewArticleMarkValueCell : PropertyDataGridViewTextValueCell
	{
		private Database database;

		/// <summary>The drawing whose marks are offered; setting it builds the list.</summary>
		public Database Database
		{
			get { return this.database; }
			set
			{
				this.database = value;
				ValueList valueList = new ValueList();
				if (value != null)
				{
					ArticleMarkSetting setting = value.ArticleMarkSetting;
					foreach (ArticleMarkGroup group in setting.GetGroupList())
					{
						foreach (ArticleMarkInfo info in setting.GetInfoList(group.ID))
						{
							valueList.Add(new ValueListItem(info.Name, info.Name));
						}
					}
				}
				this.ValueList = valueList;
			}
		}
	}
}
