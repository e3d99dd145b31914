using System;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 丸鋼クラス: a round bar of diameter Size; its axis is Normal (the sections' Vector) and
	/// BasePoint the centre at mid-length.
	/// </summary>
	[Serializable]
	public class SteelOfCylinderType : SteelOfSectionType
	{
		public double Size { get { return HeightA; } set { HeightA = value; } }
		public new Math.Point Normal { get { return base.Vector; } set { base.Vector = value; } }
		public new Math.Point Vector { get { return base.YVector; } set { base.YVector = value; } }
		public new Math.Point YVector { get { return base.Normal; } }
		public override string EntityType { get { return "General.SteelOfCylinderType.SteelOfCylinderType"; } }

		protected override Primitive CreatePrimitive()
		{
			Primitives.Cylinder p = Fill(new Primitives.Cylinder());
			p.ShapeOfLower.Center = StartPoint; p.ShapeOfLower.Normal = Normal; p.ShapeOfLower.Vector = Vector;
			p.ShapeOfLower.Radius = Size * 0.5; p.Depth = Depth;
			return p;
		}
	}
}
