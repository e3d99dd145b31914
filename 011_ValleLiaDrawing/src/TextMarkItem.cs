/*
 * Represents a text label anchored at a point, optionally pushed away from it along an offset and
 * tied back by a leader line. One of three Set overloads fills the anchor, the text, and a pair of
 * StringAlignment values taken from an offset direction or a Text.Alignment. Set negates the
 * anchor's Y into the drawing's Y-down space, and Draw then uses these values. The hit tests and
 * GetDrawRange size a box from textSize divided by scale. That box is centered on the anchor
 * horizontally and extends above it, whatever the alignment or offset.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

using ValleLia.Math;

using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Drawing {
	public class TextMarkItem: MarkItem {
		protected PointF point;

		protected string text;

		/// <summary>
		/// Unscaled text size; the hit tests, GetDrawRange and Draw divide it by the view scale.
		/// </summary>
		protected SizeF textSize;

		/// <summary>
		/// Direction of the leader offset, stored Y-negated like point. When it is empty, Draw puts
		/// the text on the anchor with no line.
		/// </summary>
		protected PointF offsetVector;

		protected double offsetLength;

		protected StringAlignment lineAlignment;
		protected StringAlignment alignment;
		/// <summary>
		/// Picks alignments so the text grows away from its drawn point in the offset's direction.
		/// A component beyond ±0.0001 selects Near when positive and Far when negative; anything
		/// smaller selects Center. Example: offset (1, 1) is stored as (1, -1), giving Near
		/// horizontally, so the text runs rightward, and Far vertically, so its bottom rests on the
		/// point.
		/// </summary>
		public void Set(PointF point, string text, PointF offsetVector, double offsetLength) {
			Set( point, text );
			this.offsetVector.X = offsetVector.X;
			this.offsetVector.Y = -offsetVector.Y;
			this.offsetLength = offsetLength;
			if(this.offsetVector.Y < -0.0001) {
				lineAlignment = StringAlignment.Far;
			}
			else if(this.offsetVector.Y > 0.0001) {
				lineAlignment = StringAlignment.Near;
			}
			else {
				lineAlignment = StringAlignment.Center;
			}
			if(this.offsetVector.X < -0.0001) {
				alignment = StringAlignment.Far;
			}
			else if(this.offsetVector.X > 0.0001) {
				alignment = StringAlignment.Near;
			}
			else {
				alignment = StringAlignment.Center;
			}
		}

		/// <summary>
		/// Left-side anchors map to Near and right-side anchors to Far, so the text runs away from
		/// the anchor.
		/// </summary>
		public void Set(PointF point, string text, Text.Alignment textAlignment) {
			// The alignment names the anchor's place on the text. A bottom anchor means the text
			// extends upward on screen, so in the drawn Y-down space it maps to Far.
			Set( point, text );
			textAlignment = Text.Setting.Plain( textAlignment );
			switch(textAlignment) {
			case Text.Alignment.LeftBottom:
			case Text.Alignment.Bottom:
			case Text.Alignment.RightBottom:
				lineAlignment = StringAlignment.Far;
				break;
			case Text.Alignment.LeftTop:
			case Text.Alignment.Top:
			case Text.Alignment.RightTop:
				lineAlignment = StringAlignment.Near;
				break;
			default:
				lineAlignment = StringAlignment.Center;
				break;
			}
			switch(textAlignment) {
			case Text.Alignment.LeftBottom:
			case Text.Alignment.Left:
			case Text.Alignment.LeftTop:
				alignment = StringAlignment.Near;
				break;
			case Text.Alignment.RightBottom:
			case Text.Alignment.Right:
			case Text.Alignment.RightTop:
				alignment = StringAlignment.Far;
				break;
			default:
				alignment = StringAlignment.Center;
				break;
			}
		}

		/// <summary>
		/// Sets only the anchor and the text. The alignments keep their previous values, which are
		/// Near on a fresh item, and the offset is left unchanged.
		/// </summary>
		public void Set(PointF point, string text) {
			this.point.X = point.X;
			this.point.Y = -point.Y;
			this.text = text;
		}

		/// <summary>
		/// Rotates the four corners of the text box with RotateZ by angle and is true only when
		/// every corner lies in range. Example: textSize 20 by 10, scale 2 and anchor (0, 0) give a
		/// 10 by 5 box from (-5, -5) to (5, 0) before rotation.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Contains(double angle, RectangleF range, float scale) {
			RectangleF drawingRange  = new RectangleF();
			drawingRange.Width = (float)((double)textSize.Width / scale);
			drawingRange.Height = (float)((double)textSize.Height / scale);
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - (double)(drawingRange.Height));
			double top = drawingRange.Top;
			Point topleft = new Point(drawingRange.Left, top, 0);
			double bottom = drawingRange.Bottom;
			Point bottomleft = new Point(drawingRange.Left, bottom, 0);
			double rightTop = drawingRange.Top;
			Point topright = new Point(drawingRange.Right, rightTop, 0);
			double rightBottom = drawingRange.Bottom;
			Point bottomright = new Point(drawingRange.Right, rightBottom, 0);
			topleft.RotateZ(angle);
			bottomleft.RotateZ(angle);
			topright.RotateZ(angle);
			bottomright.RotateZ(angle);
			PointF pt =  topleft;
			if(range.Contains(pt)) {
				PointF _bottomleft =  bottomleft;
				if(range.Contains(_bottomleft)) {
					PointF _topright =  topright;
					if(range.Contains(_topright)) {
						PointF _bottomright =  bottomright;
						if(range.Contains(_bottomright)) {
							GC.KeepAlive( this );
							return true;
						}
					}
				}
			}
			GC.KeepAlive( this );
			return ( false );
		}

		/// <summary>
		/// Unrotated containment of the same box, with edges counted as inside.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Contains(RectangleF range, float scale) {
			RectangleF drawingRange  = new RectangleF();
			drawingRange.Width = (float)((double)textSize.Width / scale);
			drawingRange.Height = (float)((double)textSize.Height / scale);
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - (double)(drawingRange.Height));
			if(range.Contains( drawingRange )) {
				GC.KeepAlive( this );
				return ( true );
			}
			else {
				return ( false );
			}
		}

		/// <summary>
		/// True once any rotated corner lies in range, and false only when all four are outside.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Intersects(double angle, RectangleF range, float scale) {
			RectangleF drawingRange  = new RectangleF();
			drawingRange.Width = (float)((double)textSize.Width / scale);
			drawingRange.Height = (float)((double)textSize.Height / scale);
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - (double)(drawingRange.Height));
			double top = drawingRange.Top;
			Point topleft = new Point(drawingRange.Left, top, 0);
			double bottom = drawingRange.Bottom;
			Point bottomleft = new Point(drawingRange.Left, bottom, 0);
			double rightTop = drawingRange.Top;
			Point topright = new Point(drawingRange.Right, rightTop, 0);
			double rightBottom = drawingRange.Bottom;
			Point bottomright = new Point(drawingRange.Right, rightBottom, 0);
			topleft.RotateZ(angle);
			bottomleft.RotateZ(angle);
			topright.RotateZ(angle);
			bottomright.RotateZ(angle);
			PointF pt =  topleft;
			if(!range.Contains(pt)) {
				PointF _bottomleft =  bottomleft;
				if(!range.Contains(_bottomleft)) {
					PointF _topright =  topright;
					if(!range.Contains(_topright)) {
						PointF _bottomright =  bottomright;
						if(!range.Contains(_bottomright)) {
							GC.KeepAlive( this );
							return false;
						}
					}
				}
			}
			GC.KeepAlive( this );
			return ( true );
		}

		/// <summary>
		/// Unrotated overlap through IntersectsWith; edge contact alone does not count.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Intersects(RectangleF range, float scale) {
			RectangleF drawingRange  = new RectangleF();
			drawingRange.Width = (float)((double)textSize.Width / scale);
			drawingRange.Height = (float)((double)textSize.Height / scale);
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - (double)(drawingRange.Height));
			if(range.IntersectsWith( drawingRange )) {
				GC.KeepAlive( this );
				return ( true );
			}
			else {
				return ( false );
			}
		}

		/// <summary>
		/// Returns the anchor with half the scaled text size as Width and Height. A scale of zero
		/// or below yields a zero size instead of a division.
		/// </summary>
		internal override RectangleF GetDrawRange(float scale) {
			RectangleF returnValue  = new RectangleF();
			if(scale > 0) {
				returnValue.Width = (float)((double)textSize.Width / scale * 0.5);
				returnValue.Height = (float)((double)textSize.Height / scale * 0.5);
				returnValue.X = point.X;
				returnValue.Y = point.Y;
			}
			else {
				returnValue.Width = 0;
				returnValue.Height = 0;
				returnValue.X = point.X;
				returnValue.Y = point.Y;
			}
			GC.KeepAlive( this );
			return returnValue;
		}

		/// <summary>
		/// Draws in bold Arial sized textSize.Height over Scale. The alignments from Set anchor the
		/// text on point, or on the shifted point when there is an offset.
		/// </summary>
		internal override void Draw(DrawingResource drawingResource) {
			StringFormat textAlignment  = new StringFormat();
			PointF baseTextPoint  = point;
			baseTextPoint.X = point.X;
			baseTextPoint.Y = point.Y;
			textAlignment.LineAlignment = lineAlignment;
			textAlignment.Alignment = alignment;
			textAlignment.FormatFlags = StringFormatFlags.NoWrap;
			drawingResource.SetBrush( 0 );
			System.Drawing.Font font  = new System.Drawing.Font( "Arial", (float)(textSize.Height / drawingResource.Scale), FontStyle.Bold );
			if(offsetVector.IsEmpty()) {
				var exportingText = text;
				drawingResource.Graphics.DrawString( exportingText, font, drawingResource.Brush, baseTextPoint, textAlignment );
			}
			else {
				PointF offsetedTextPoint  = baseTextPoint;
				// The shift is offsetLength along offsetVector, divided by Scale. Example: length
				// 10, vector (0.6, -0.8) and Scale 2 shift the text by (3, -4).
				double fixedOffsetLengthX = (double)(float)(offsetLength * offsetVector.X) / drawingResource.Scale;
				offsetedTextPoint.X = (float)((double)offsetedTextPoint.X + fixedOffsetLengthX);
				double fixedOffsetLengthY = (double)(float)(offsetLength * offsetVector.Y) / drawingResource.Scale;
				offsetedTextPoint.Y = (float)((double)offsetedTextPoint.Y + fixedOffsetLengthY);
				var exportingText = text;
				drawingResource.Graphics.DrawString( exportingText, font, drawingResource.Brush, offsetedTextPoint, textAlignment );
				// The leader line runs from the anchor to the shifted text point and is drawn
				// after the text.
				drawingResource.SetPen( 1, 1, 1 );
				drawingResource.Graphics.DrawLine( drawingResource.Pen, baseTextPoint, offsetedTextPoint );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Writes nothing, so text marks produce no output in an export.
		/// </summary>
		internal override void Export(ExportResource exportResource) {
		}
	}
}
