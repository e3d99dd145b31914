using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>他同徳に連動して、２ピースを移動する為の情報</summary>
public class ModifyMoveWithAuxiliaryArg
{
	/// <summary>名称</summary>
	public string Name;

	/// <summary>移動オフセット値</summary>
	public Point MoveOffset;

	/// <summary>他の見ピースも移動する場合はフラグON</summary>
	public bool IsCommonView;
}
