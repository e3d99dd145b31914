using System;
using System.Drawing;

namespace ValleLia.Shading
{
	/// <summary>
	/// 修正情報: what a drag on a tracker does to the selected markup items. Command names the
	/// tracker ("Move", "ModifyS", "ModifyE", "ModifyRotate", ...); Point is the cursor in markup
	/// coordinates and Size the size of the view in pixels. Hold (Shift) keeps a move on one axis;
	/// Free (Ctrl) lets the point go where the cursor is instead of onto the figure.
	/// </summary>
	public class MarkupModifyInfo
	{
		public string Command;
		public PointF Point;
		public Size Size;
		public bool Hold;
		public bool Free;
	}
}
