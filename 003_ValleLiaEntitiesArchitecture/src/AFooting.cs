namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// 基礎 (footing): the block under a pillar. It has a pillar's shapes (a cube, or an H steel
	/// section) and sizes, and is placed and edited as a pillar is, under an entity type of its own.
	/// </summary>
	public class AFooting : APillar
	{
		/// <summary>The footing's shape, as the pillar shape it is drawn with.</summary>
		public enum FootingType
		{
			Cubical = PillarType.Cube,
			HTypeSted = PillarType.HType,
			// other names the commands give them (a lean-concrete footing is a cube as well)
			Standard = Cubical,
			LeanCubical = Cubical,
			HSteel = HTypeSted,
		}

		public new FootingType Type
		{
			get { return (FootingType)base.Type; }
			set { base.Type = (PillarType)value; }
		}

		public override string EntityType
		{
			get { return "Architecture.AFooting.AFooting"; }
		}

		public override ValleLia.Databases.DbEntity Clone()
		{
			AFooting clone = new AFooting();
			clone.Copy(this);
			return clone;
		}
	}
}
