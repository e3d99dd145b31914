using System;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// H形鋼クラス: BasePoint is HeightA/2 along Normal from the section centre; each end may be cut
	/// back by lengths at its upper and lower flange (CutLeftOf*, CutRightOf*).
	/// </summary>
	[Serializable]
	public class SteelOfHType : SteelOfSectionType
	{
		/// <summary>切断タイプフラグ (the primitive's numbers)</summary>
		public enum CutTypeFlag { None, Individual, Left, Right, Top, Bottom }

		public CutTypeFlag CutTypeLeft { get { return (CutTypeFlag)cutTypeLeft; } set { Set(ref cutTypeLeft, (int)value); } }
		public CutTypeFlag CutTypeRight { get { return (CutTypeFlag)cutTypeRight; } set { Set(ref cutTypeRight, (int)value); } }
		public override string EntityType { get { return "General.SteelOfHType.SteelOfHType"; } }

		protected override Primitive CreatePrimitive()
		{
			Primitives.SteelOfHType p = Fill(new Primitives.SteelOfHType());
			p.BasePoint = BasePoint; p.Normal = -Vector; p.Vector = -YVector; p.Depth = Depth;
			p.HeightA = HeightA; p.HeightB = HeightB; p.ThicknessA = ThicknessA; p.ThicknessB = ThicknessB;
			p.HaveBrokenLine = HaveBrokenLine;
			p.CutTypeOfUpper = (Primitives.SteelOfHType.CutTypeFlag)cutTypeLeft; p.CutAngleOfUpper = CutAngleLeft;
			p.CutTopOfUpper = CutLeftOfUpper; p.CutBottomOfUpper = CutLeftOfLower;
			p.CutTypeOfLower = (Primitives.SteelOfHType.CutTypeFlag)cutTypeRight; p.CutAngleOfLower = CutAngleRight;
			p.CutTopOfLower = CutRightOfUpper; p.CutBottomOfLower = CutRightOfLower;
			return p;
		}
	}
}
