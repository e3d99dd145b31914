using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>移動オプション情報</summary>
public class ModifyPieceMoveArg
{
	/// <summary>名称</summary>
	public string Name;

	/// <summary>移動オフセット値</summary>
	public Point MoveOffset;

	/// <summary>他の見ピースも移動する場合はフラグON</summary>
	public bool IsCommonView;

	/// <summary>特定要素が持っている頂点がゾーン、線、点、補助線の場合でも移動対象に含める</summary>
	/// <remarks>デフォルトでは含めない。指定した場合含める</remarks>
	public bool IsMoveAll;
}
