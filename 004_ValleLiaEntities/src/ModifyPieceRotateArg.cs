using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>回転オプション情報</summary>
public class ModifyPieceRotateArg
{
	/// <summary>名称</summary>
	public string Name;

	/// <summary>回転時の基準点</summary>
	public Point BasePointOffset;

	/// <summary>回転角度(Degree)</summary>
	public double Angle;
}
