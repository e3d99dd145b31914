namespace ValleLia.Entities.General
{
	/// <summary>
	/// 部材検索楕円弧: an elliptic arc (or a whole ellipse or circle, 0 to 360) that a part's shape
	/// keeps for the parts search; it has every member of an elliptic arc and is saved as its own
	/// entity type.
	/// </summary>
	public class PartsSearchEllipseArc : EllipseArc
	{
		public override string EntityType
		{
			get
			{
				return "General.PartsSearchEllipseArc.PartsSearchEllipseArc";
			}
		}

		public override ValleLia.Databases.DbEntity Clone()
		{
			PartsSearchEllipseArc entity = new PartsSearchEllipseArc();
			entity.Copy(this);
			return entity;
		}
	}
}
