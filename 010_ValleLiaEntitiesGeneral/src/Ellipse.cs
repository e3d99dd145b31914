namespace ValleLia.Entities.General
{
	/// <summary>
	/// 楕円: the whole ellipse, an elliptic arc that goes once round. It keeps the arc's
	/// members (centre, vector, normal, radii, points on the circumference) and is saved as its own
	/// entity type.
	/// </summary>
	public class Ellipse : EllipseArc
	{
		public Ellipse() : base(360)
		{
		}

		public override string EntityType
		{
			get
			{
				return "General.Ellipse.Ellipse";
			}
		}

		public override ValleLia.Databases.DbEntity Clone()
		{
			Ellipse entity = new Ellipse();
			entity.Copy(this);
			return entity;
		}
	}
}
