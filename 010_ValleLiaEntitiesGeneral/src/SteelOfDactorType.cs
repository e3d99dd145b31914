using System;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// ダクタークリップクラス: BasePoint is HeightA/2 along Normal and HeightB/2 along YVector from the section
	/// centre. The mitre cut codes 1 to 4 of SteelCreate are the four sides: Plumb and Left are
	/// opposite, Level and TopCornerRound are opposite (the primitive's Left/Right, Top/Bottom).
	/// </summary>
	[Serializable]
	public class SteelOfDactorType : SteelOfSectionType
	{
		/// <summary>切断タイプフラグ (the primitive's numbers)</summary>
		public enum CutTypeFlag { None, Plumb, Left, Level, TopCornerRound }

		public CutTypeFlag CutTypeLeft { get { return (CutTypeFlag)cutTypeLeft; } set { Set(ref cutTypeLeft, (int)value); } }
		public CutTypeFlag CutTypeRight { get { return (CutTypeFlag)cutTypeRight; } set { Set(ref cutTypeRight, (int)value); } }
		public override string EntityType { get { return "General.SteelOfDactorType.SteelOfDactorType"; } }

		protected override Primitive CreatePrimitive()
		{
			Primitives.SteelOfDactorType p = Fill(new Primitives.SteelOfDactorType());
			p.BasePoint = BasePoint; p.Normal = -Vector; p.Vector = -YVector; p.Depth = Depth;
			p.HeightA = HeightA; p.HeightB = HeightB; p.HeightLip = HeightLip; p.Thickness = Thickness;
			p.HaveBrokenLine = HaveBrokenLine;
			p.CutTypeOfUpper = (Primitives.SteelOfDactorType.CutTypeFlag)cutTypeLeft; p.CutAngleOfUpper = CutAngleLeft;
			p.CutTypeOfLower = (Primitives.SteelOfDactorType.CutTypeFlag)cutTypeRight; p.CutAngleOfLower = CutAngleRight;
			return p;
		}
	}
}
