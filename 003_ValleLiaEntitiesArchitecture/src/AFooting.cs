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
			// the IFC import's names: the ordinary footing of a swept solid, and the strip footing
			// (布基礎) of a box, both blocks
			FootingNormalType = Cubical,
			布基礎 = Cubical,
		}

		public new FootingType Type
		{
			get { return (FootingType)base.Type; }
			set { base.Type = (PillarType)value; }
		}

		// The upper step of a two-step footing (the pedestal on the lower block, which is the
		// pillar shape's Width/Height/Depth); a depth of 0 leaves a one-step footing.
		private double width2;
		private double height2;
		private double depth2;

		public double Width1 { get { return Width; } set { Width = value; } }
		public double Height1 { get { return Height; } set { Height = value; } }
		public double Depth1 { get { return Depth; } set { Depth = value; } }
		public double Width2 { get { return width2; } set { if (value != width2) { Backup(); width2 = value; } } }
		public double Height2 { get { return height2; } set { if (value != height2) { Backup(); height2 = value; } } }
		public double Depth2 { get { return depth2; } set { if (value != depth2) { Backup(); depth2 = value; } } }

		public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			AFooting source = sourceEntity as AFooting;
			if (source != null)
			{
				width2 = source.width2;
				height2 = source.height2;
				depth2 = source.depth2;
			}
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
