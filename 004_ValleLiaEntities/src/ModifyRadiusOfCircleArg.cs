using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>寸法頂点半径の変更</summary>
public class ModifyRadiusOfCircleArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>座標</summary>
	public Point Vector;

	/// <summary>円の半径</summary>
	public double Radius;

	/// <summary>直径</summary>
	public double Diameter;

	/// <summary>直径時に反対側にポイントがあるかどうか</summary>
	public bool IsBaseOppositePoint;
}
