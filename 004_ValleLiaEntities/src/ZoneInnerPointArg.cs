using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>属性点種類のポイント名称で取得する情報プロパティ</summary>
public class ZoneInnerPointArg
{
	/// <summary>カテゴリ名称</summary>
	public string CategoryName;

	/// <summary>点</summary>
	public Point Point;
}
