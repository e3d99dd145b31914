namespace ValleLia.Entities;

/// <summary>寸法頂点曲げ係数の変更</summary>
public class ModifyRadiusOfBendArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>値</summary>
	public double Value;
}
