namespace ValleLia.Entities;

/// <summary>削除オプション情報</summary>
public class ModifyPieceDeleteArg
{
	/// <summary>名称</summary>
	public string Name;
}
