namespace ValleLia.Entities;

/// <summary>寸法頂点トリム長の変更</summary>
public class ModifyTrimLengthArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>値</summary>
	public double Value;
}
