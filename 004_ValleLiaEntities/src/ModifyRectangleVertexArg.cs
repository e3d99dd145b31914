using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary>長方形頂点寸法の変更</summary>
public class ModifyRectangleVertexArg
{
	/// <summary>寸法名称</summary>
	public string Name;

	/// <summary>長方形座標</summary>
	public Point Vector;

	/// <summary>ビューポート</summary>
	public Viewport Viewport;
}
