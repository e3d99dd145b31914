/*
 * Places a text drawing by an anchor point and two direction vectors, with colour, alpha, scale
 * and a vertical flag.
 */
namespace ValleLia.Shading
{
	using ValleLia.Drawing.Text;
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;

	public class ShadingTextItem
	{
		public uint Color;
		public ShadingSettings.AlphaTypes AlphaType;
		public DrawingData DrawingData;
		public Point Point;
		public Point XVector;
		public Point YVector;
		public float Scale;
		public bool Vertical;

		public ShadingTextItem()
		{
		}

		/// <summary>
		/// Translation moves only the anchor, since the direction vectors are offsets.
		/// </summary>
		public void Move(Point vector)
		{
			this.Point += vector;
			GC.KeepAlive(this);
		}

		public void Rotate(Matrix mat)
		{
			this.Point *= mat;
			this.XVector *= mat;
			this.YVector *= mat;
			GC.KeepAlive(this);
		}
	}
}
