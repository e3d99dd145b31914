// Shading
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PageInfo = System.Int32;
using ValleLia.Tools;
namespace ValleLia.Shading
{
	/// <summary>
	/// Ellipse markup inscribed in an axis-aligned box. Its tilt is kept separately in angle and
	/// applied about the box centre when drawing, hit testing and placing trackers.
	/// </summary>
	[Serializable]
	public class MarkupEllipseItem : MarkupItem
	{
		/// <summary>
		/// Bounding box in markup coordinates. RectangleFromMarkup maps it to device pixels using
		/// the target size at draw time.
		/// </summary>
		private RectangleF rectangle;
		/// <summary>
		/// Rotation about the box centre, in whatever units RotateGraphics and Matrix.RotationZ
		/// take. A value of zero skips all rotation work in Draw and Intersects.
		/// </summary>
		private float angle;
		/// <summary>
		/// When set, the background pass fills the ellipse instead of outlining it. It has no
		/// effect while BackColor is zero.
		/// </summary>
		private bool fill;

		public override string ItemName
		{
			get 
			{
				return "Ellipse";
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
			MarkupEllipseItem item = new MarkupEllipseItem();
			item.Copy(this); 
			return item;
		}

		/// <summary>
		/// Base state is always copied. The ellipse fields are copied only from another
		/// MarkupEllipseItem, so copying from a different item type leaves them unchanged.
		/// </summary>
		public override void Copy(MarkupItem sourceItem)
		{
			base.Copy(sourceItem);
			MarkupEllipseItem item = sourceItem as MarkupEllipseItem;
			if(item != null)
			{
				rectangle = item.rectangle;
				angle = item.angle;
				fill = item.fill;
			}
		}

		/// <summary>
		/// Equal only when the base state matches, the other item is also an ellipse, and box,
		/// angle and fill are identical, with floats compared exactly.
		/// </summary>
		public override bool Equals(MarkupItem sourceItem)
		{
			bool r;
			r = base.Equals(sourceItem);
			if (r == false) return false;
			MarkupEllipseItem item;
			item = sourceItem as MarkupEllipseItem;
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
		/// The base class gets first claim on every name. Only "Fill" is answered here, as
		/// Convert.ToString of the bool. Any other name returns false and leaves value untouched.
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
		/// Angles accumulate, so an item at 30 rotated by 15 stores 45. The box is passed through
		/// RotateMoveRectangle with the same centre and angle, while its own tilt lives only in
		/// angle.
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
			// A box that maps to zero pixels in either dimension draws nothing.
			if (r.Width == 0 | r.Height == 0)
			{
			}
			else
			{
				if (angle != 0.0f)
				{
					// The state is saved before rotating about the device box centre and restored
					// at the end, so the rotation does not carry over to items drawn afterwards.
					graphicsState = markupGraphics.Graphics.Save();
					PointF p;
					p = GetCenterPoint(r);
					markupGraphics.RotateGraphics(p, angle);
				}
				// A nonzero BackColor adds a background pass, filled or outlined, drawn before the
				// foreground outline so the outline ends up on top.
				if (BackColor != 0u)
				{
					if (fill)
					{
						using (SolidBrush brush = CreateBrush(markupGraphics, true))
						{
							markupGraphics.Graphics.FillEllipse(brush, r);
						}
					}
					else
					{
						using (Pen pen = CreatePen(markupGraphics, true))
						{
							markupGraphics.Graphics.DrawEllipse(pen, r);
						}
					}
				}
				// The foreground outline is drawn whether or not the ellipse is filled.
				using (Pen pen = CreatePen(markupGraphics, false))
				{
					markupGraphics.Graphics.DrawEllipse(pen, r);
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
		/// The cheap rotated-box test rejects ranges that miss the tilted bounding box. Only then
		/// is the outline divided with Divide(64) and each chord tested against the expanded range.
		/// </summary>
		public override bool Intersects(RectangleF range)
		{
			double t;
			double s;
			double v;
			ValleLia.Math.Matrix matrix;
			ValleLia.Math.Point translate;
			ValleLia.Math.Point zVector;
			ValleLia.Math.Point xVector;
			ValleLia.Math.Point p;
			range = ExpandRange(range);
			if (IntersectRotateRectangle(range, rectangle, angle) == false) return false;
			xVector = ValleLia.Math.Point.XVector;
			zVector = ValleLia.Math.Point.ZVector;
			ValleLia.Math.Ellipse ellipse;
			ellipse = new ValleLia.Math.Ellipse();
			ellipse.Vector = xVector;
			ellipse.Normal = zVector;
			// The centre is set to the origin before multiplying, so the matrix turns only the
			// axis vectors. The real centre is assigned afterwards.
			if(angle != 0.0f) 
			{
				translate = ValleLia.Math.Point.Empty;
				ellipse.Center = translate;
				matrix = ValleLia.Math.Matrix.RotationZ(angle);
				ellipse *= matrix;
			}
			// For a box at (10, 20) sized 40 by 10, this gives centre (30, 25) with radii 20 and
			// 5.
			v = rectangle.Height * 0.5;
			t = rectangle.Y + v;
			s = rectangle.Width * 0.5;
			p = new ValleLia.Math.Point(rectangle.X + s, t, 0.0);
			ellipse.Center = p;
			ellipse.XRadius = rectangle.Width * 0.5;
			ellipse.YRadius = rectangle.Height * 0.5;
			ValleLia.Math.PointArray pointArray;
			pointArray = ellipse.Divide(64);
			PointF p1;
			PointF p2;
			int n;
			n = 0;
			for (n = n; n < pointArray.Count; n++)
			{
				int i;
				i = n + 1;
				// Wrapping the last index to zero adds the closing chord from the last point back
				// to the first.
				if (i >= pointArray.Count) 
				{
					i = 0;
				}
				p2 = (PointF)pointArray[i];
				p1 = (PointF)pointArray[n];
				if (ValleLia.Math.Calc.Intersects(range, p1, p2))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The value under "RectangleCenter" becomes the box's top-left corner, matching Write,
		/// which stores Location under that key.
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
			// The angle is stored as a double and narrowed back to float here.
			this.angle = (float) angle;
			reader.ReadBoolean(key + "Fill", ref fill);
		}

		/// <summary>
		/// Every key is prefixed with key so several items can share one dictionary. Names and
		/// meanings must stay in step with Read.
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
