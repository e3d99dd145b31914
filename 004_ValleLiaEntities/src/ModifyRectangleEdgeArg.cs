namespace ValleLia.Entities;

/// <summary>長方形Edge寸法の変更</summary>
public class ModifyRectangleEdgeArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>Ｘ方向長さ</summary>
	public double XValue;

	/// <summary>Ｙ方向長さ</summary>
	public double YValue;
}
