using System;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 平鋼クラス: Width (HeightB) along YVector, Thickness (HeightA) from BasePoint back along Normal;
	/// an end is cut at either of its two thickness faces (Plumb, Level: the primitive's Left, Right).
	/// </summary>
	[Serializable]
	public class SteelOfFlatType : SteelOfSectionType
	{
		/// <summary>切断タイプフラグ (the primitive's numbers)</summary>
		public enum CutTypeFlag { None, Plumb, Level }

		public double Width { get { return HeightB; } set { HeightB = value; } }
		public CutTypeFlag CutTypeLeft { get { return (CutTypeFlag)cutTypeLeft; } set { Set(ref cutTypeLeft, (int)value); } }
		public CutTypeFlag CutTypeRight { get { return (CutTypeFlag)cutTypeRight; } set { Set(ref cutTypeRight, (int)value); } }
		public override string EntityType { get { return "General.SteelOfFlatType.SteelOfFlatType"; } }

		protected override Primitive CreatePrimitive()
		{
			Primitives.SteelOfFlatType p = Fill(new Primitives.SteelOfFlatType());
			p.BasePoint = BasePoint; p.Normal = -Vector; p.Vector = -YVector; p.Depth = Depth;
			p.Width = Width; p.Thickness = Thickness;
			p.CutTypeOfUpper = (Primitives.SteelOfFlatType.CutTypeFlag)cutTypeLeft; p.CutAngleOfUpper = CutAngleLeft;
			p.CutTypeOfLower = (Primitives.SteelOfFlatType.CutTypeFlag)cutTypeRight; p.CutAngleOfLower = CutAngleRight;
			return p;
		}
	}
}
