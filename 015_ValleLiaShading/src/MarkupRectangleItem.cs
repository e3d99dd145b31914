// Shading
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Tools;
namespace ValleLia.Shading
{
	/// <summary>
	/// Rectangle markup stored as an axis-aligned box plus a separate angle. The box is turned
	/// about its centre when drawing, hit testing and placing trackers.
	/// </summary>
	[Serializable]
	public class MarkupRectangleItem : MarkupItem
	{
		/// <summary>
		/// Box in markup coordinates, mapped to device pixels by RectangleFromMarkup with the
		/// target size.
		/// </summary>
		private RectangleF rectangle;
		/// <summary>
		/// Rotation about the box centre. Zero skips the graphics save and rotate in Draw.
		/// </summary>
		private float angle;
		/// <summary>
		/// Chooses between a filled and an outlined background pass. It is ignored while BackColor
		/// is zero.
		/// </summary>
		private bool fill;

		public override string ItemName
		{
			get 
			{
				return "Rectangle";
			}
		}

		public override bool Rotatable 
		{
			get 
			{
				return true;
			}
		}
		public RectangleF Rectangle
		{
			get
			{
				return rectangle;
			}
			set
			{
				rectangle = value;
			}
		}

		public float Angle
		{
			get
			{
				return angle;
			}
			set
			{
				angle = value;
			}
		}

		public bool Fill
		{
			get
			{
				return fill;
			}
			set
			{
				fill = value;
			}
		}

		public override MarkupItem Clone()
		{
			MarkupRectangleItem item = new MarkupRectangleItem();
			item.Copy(this); 
			return item;
		}

		/// <summary>
		/// Base state is always copied. Box, angle and fill are copied only when the source is also
		/// a MarkupRectangleItem.
		/// </summary>
		public override void Copy(MarkupItem sourceItem)
		{
			base.Copy(sourceItem);
			MarkupRectangleItem item = sourceItem as MarkupRectangleItem;
			if(item != null)
			{
				rectangle = item.rectangle;
				angle = item.angle;
				fill = item.fill;
			}
		}

		/// <summary>
		/// Equal only when the base state matches, the other item is a rectangle, and box, angle
		/// and fill are identical, with floats compared exactly.
		/// </summary>
		public override bool Equals(MarkupItem sourceItem)
		{
			bool r;
			r = base.Equals(sourceItem);
			if (r == false) return false;
			MarkupRectangleItem item;
			item = sourceItem as MarkupRectangleItem;
			if (item != null)
			{
				if (rectangle != item.rectangle) return false;
				if (angle != item.angle) return false;
				if (fill != item.fill) return false;
				return true;
			}
			else 
			{
				return false;
			}

		}

		/// <summary>
		/// The base class answers first. Only "Fill" is handled here. Unknown names return false
		/// with value unchanged, and SetParameter follows the same order.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			if(base.GetParameter(name, ref value)) 
			{
				return true;
			}

			bool rs;
			rs = false;
			if (name == "Fill") 
			{
				value = Convert.ToString(fill);
				rs = true;
			}
			return rs;
		}

		public override bool SetParameter(string name, string value)
		{
			if(base.SetParameter(name, value)) 
			{
				return true;
			}
			
			bool rs;
			rs = false;
			if (name == "Fill") 
			{
				fill = ValleLia.Math.StringConvert.ToBoolean(value);
				rs = true;
			}
			return rs;
		}

		public override void Move(SizeF vector)
		{
			rectangle.Location = rectangle.Location + vector;
		}

		/// <summary>
		/// Angles accumulate, so 30 rotated by 15 stores 45. The stored box stays axis-aligned and
		/// is passed through RotateMoveRectangle with the same centre and angle.
		/// </summary>
		public override void Rotate(MarkupRotateInfo info)
		{
			angle = info.Angle + angle;
			rectangle = RotateMoveRectangle(rectangle, info.CenterPoint, info.Angle);
		}

		public override void Modify(MarkupModifyInfo info)
		{
			ModifyOfRectangle(info, ref angle, ref rectangle);
		}

		public override void Draw(MarkupGraphics markupGraphics)
		{
			System.Drawing.Drawing2D.GraphicsState graphicsState = null;
			Rectangle r;
			r = RectangleFromMarkup(rectangle, markupGraphics.Size);
			// A box that maps to zero pixels wide or high draws nothing.
			if (r.Width == 0 | r.Height == 0)
			{
			}
			else
			{
				if (angle != 0.0f)
				{
					// Saving before rotating about the device box centre and restoring at the end
					// keeps the rotation from affecting items drawn later.
					graphicsState = markupGraphics.Graphics.Save();
					PointF p;
					p = GetCenterPoint(r);
					markupGraphics.RotateGraphics(p, angle);
				}
				// The background pass, filled or outlined, comes before the foreground outline so
				// the outline stays visible on top.
				if (BackColor != 0u)
				{
					if (fill)
					{
						using (SolidBrush brush = CreateBrush(markupGraphics, true))
						{
							markupGraphics.Graphics.FillRectangle(brush, r);
						}
					}
					else
					{
						using (Pen pen = CreatePen(markupGraphics, true))
						{
							markupGraphics.Graphics.DrawRectangle(pen, r);
						}
					}
				}
				using (Pen pen = CreatePen(markupGraphics, false))
				{
					markupGraphics.Graphics.DrawRectangle(pen, r);
				}
				if (graphicsState != null) markupGraphics.Graphics.Restore(graphicsState);
			}
		}

		public override void DrawTrackers(MarkupGraphics markupGraphics)
		{
			PointF p;
			DrawTrackersOfRectangle(markupGraphics, rectangle, angle);
			p = GetCenterPoint(rectangle);
			DrawTrackerForRotate(markupGraphics, p, angle);
		}

		public override string FindTracker(Point p, Size size, bool largeRange)
		{
			return FindTrackerOfRectangle(p, size, rectangle, angle, largeRange);
		}

		public override bool CheckParameters()
		{
			if (rectangle.Width <= 0 | rectangle.Height <= 0) return false;
			return true;
		}

		/// <summary>
		/// After the rotated-box prefilter, the four corners are turned about the centre by angle.
		/// Each edge, including the one closing back to the top-left corner, is then tested against
		/// the expanded range, and the result comes from those four edge tests alone.
		/// </summary>
		public override bool Intersects(RectangleF range)
		{
			PointF pLT;
			PointF cPoint;
			PointF pLB;
			PointF pRB;
			PointF pRT;
			range = ExpandRange(range);
			if (IntersectRotateRectangle(range, rectangle, angle) == false) return false;
			pLT = new PointF(rectangle.Left, rectangle.Top);
			pRT = new PointF(rectangle.Right, rectangle.Top);
			pRB = new PointF(rectangle.Right, rectangle.Bottom);
			pLB = new PointF(rectangle.Left, rectangle.Bottom);
			cPoint = GetCenterPoint(rectangle);
			pLT = GetRotatePoint(pLT, cPoint, angle);
			pRT = GetRotatePoint(pRT, cPoint, angle);
			pRB = GetRotatePoint(pRB, cPoint, angle);
			pLB = GetRotatePoint(pLB, cPoint, angle);
			// The non-short-circuit | runs all four edge tests even after one hits, giving the
			// same result as ||.
			if (ValleLia.Math.Calc.Intersects(range, pLT, pRT) 
				| ValleLia.Math.Calc.Intersects(range, pRT, pRB)
				| ValleLia.Math.Calc.Intersects(range, pRB, pLB)
				| ValleLia.Math.Calc.Intersects(range, pLB, pLT)) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// The value under "RectangleCenter" becomes the box's top-left corner, matching Write. The
		/// angle is read as a double and narrowed to float.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			double angle;
			PointF location;
			RectangleF rectangle;
			double height;
			double width;
			{
				ValleLia.Math.PointF value;
				value = default(ValleLia.Math.PointF);
				reader.ReadPointF(key + "RectangleCenter", ref value);
				rectangle = RectangleF.Empty;
				width = 0.0;
				reader.ReadDouble(key + "RectangleSizeWidth", ref width);
				height = 0.0;
				reader.ReadDouble(key + "RectangleSizeHeight", ref height);
				location = value;
				rectangle.Location = location;
				rectangle.Width = (float) width;
				rectangle.Height = (float) height;
				this.rectangle = rectangle;
			}

			angle = 0.0;
			reader.ReadDouble(key + "Angle", ref angle);
			this.angle = (float) angle;
			reader.ReadBoolean(key + "Fill", ref fill);
		}

		/// <summary>
		/// Keys carry the key prefix so several items can share one dictionary. The names must stay
		/// in step with Read.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			writer.WritePointF(key + "RectangleCenter", (ValleLia.Math.PointF)rectangle.Location);
			writer.WriteDouble(key + "RectangleSizeWidth", rectangle.Size.Width);
			writer.WriteDouble(key + "RectangleSizeHeight", rectangle.Size.Height);
			writer.WriteDouble(key + "Angle", angle);
			writer.WriteBoolean(key + "Fill", fill);
		}
	}
}
