using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>属性線種類のライン名称で取得する情報プロパティ</summary>
public class ZoneInnerLinesArg
{
	/// <summary>カテゴリ名称</summary>
	public string CategoryName;

	/// <summary>開始点</summary>
	public Point StartPoint;

	/// <summary>終了点</summary>
	public Point EndPoint;
}
