using ValleLia.Databases;

namespace ValleLia.Entities;

/// <summary> リンク引数クラス </summary>
public class LinkArg
{
	/// <summary>ポイント名称</summary>
	public string PointName;

	/// <summary>リンク対象要素</summary>
	public DbEntity LinkedEntity;

	/// <summary>リンク先で表示するプロパティ名</summary>
	public string LinkedPropertyName;
}
