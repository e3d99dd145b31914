namespace ValleLia.Entities.General
{
	/// <summary>
	/// 部材検索線: a line that a part's shape keeps for the parts search; it has every member of a
	/// line and is saved as its own entity type.
	/// </summary>
	public class PartsSearchLine : Line
	{
		public override string EntityType
		{
			get
			{
				return "General.PartsSearchLine.PartsSearchLine";
			}
		}

		public override ValleLia.Databases.DbEntity Clone()
		{
			PartsSearchLine entity = new PartsSearchLine();
			entity.Copy(this);
			return entity;
		}
	}
}
