using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>寸法端点の座標変更</summary>
public class ModifyPointArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>ベクトル</summary>
	public Point Vector;

	/// <summary>ビューポート</summary>
	public Viewport Viewport;
}
