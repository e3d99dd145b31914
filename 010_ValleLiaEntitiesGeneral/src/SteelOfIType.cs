using System;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// I形鋼クラス: BasePoint is HeightA/2 along Normal from the section centre; the ends are square.
	/// </summary>
	[Serializable]
	public class SteelOfIType : SteelOfSectionType
	{
		public override string EntityType { get { return "General.SteelOfIType.SteelOfIType"; } }

		protected override Primitive CreatePrimitive()
		{
			Primitives.SteelOfIType p = Fill(new Primitives.SteelOfIType());
			p.BasePoint = BasePoint; p.Normal = -Vector; p.Vector = -YVector; p.Depth = Depth;
			p.HeightA = HeightA; p.HeightB = HeightB; p.Thickness = ThicknessA; p.ThicknessB = ThicknessB;
			p.HaveBrokenLine = HaveBrokenLine;
			return p;
		}
	}
}
