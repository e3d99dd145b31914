using System;
using System.Drawing;

namespace ValleLia.Shading
{
	/// <summary>
	/// マークアップ描画情報: the graphics that markup items draw on, with the pixel size that
	/// markup coordinates are scaled to.
	/// </summary>
	public class MarkupGraphics
	{
		public Graphics Graphics;

		public Size Size;

		/// <summary>
		/// A colour (ARGB) that every item draws in instead of its own, for shadows; 0 draws each
		/// item in its own colours.
		/// </summary>
		public uint FixColor;

		/// <summary>Whether the trackers of a single selected item are drawn.</summary>
		public bool ShowTrackers;

		/// <summary>Whether the items are drawn for a captured bitmap: plainly, with no selection.</summary>
		public bool IsCaptureBitmap;

		/// <summary>
		/// Turns the graphics by the angle (degrees, clockwise on the screen) about the point in
		/// pixels. The caller saves and restores the graphics state around it.
		/// </summary>
		public void RotateGraphics(PointF center, float angle)
		{
			this.Graphics.TranslateTransform(center.X, center.Y);
			this.Graphics.RotateTransform(angle);
			this.Graphics.TranslateTransform(-center.X, -center.Y);
		}
	}
}
