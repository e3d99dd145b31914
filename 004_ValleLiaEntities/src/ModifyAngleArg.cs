namespace ValleLia.Entities;

/// <summary>寸法頂点角度変更</summary>
public class ModifyAngleArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>角度</summary>
	/// <remarks>移動後の角度X-Axisが開始</remarks>
	public double Angle;
}
