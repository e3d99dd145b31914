/*
 * Defines a serializable cloud-shaped markup item: a rectangle outlined by a chain of
 * outward-bulging cubic Bézier curves. GetBeziersPoints builds the curve points from the rectangle
 * and the bulge size, and they are cached in points. Every change to rectangle or size clears that
 * cache, so Draw or Intersects rebuilds it on next use. Rotation is stored separately in angle and
 * is applied at draw and hit-test time rather than baked into the points. Read and Write persist
 * the geometry through key-prefixed dictionary entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using ValleLia.Tools;
using ValleLia.Math;

using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Shading
{
	[Serializable]
	public class MarkupCloudItem : MarkupItem
	{
		/// <summary>
		/// Cached Bézier points in unrotated markup coordinates: one start point followed by three
		/// points (two control points and an end point) per curve. Null means stale; it is not
		/// serialized and is rebuilt lazily.
		/// </summary>
		[NonSerialized] List<PointF> points;
		RectangleF rectangle;
		/// <summary>
		/// Bulge scale, kept in the range 0.01 to 1000 by the Size setter; Draw and Intersects
		/// divide it by MarkupBaseValue before building points.
		/// </summary>
		float size;
		/// <summary>
		/// Rotation applied around the rectangle's center; the cached points never include it, so
		/// changing it does not clear the cache.
		/// </summary>
		float angle;
		bool fill;

		#region Properties

		public override string ItemName
		{
			get { return "Cloud"; }
		}

		public override bool Rotatable
		{
			get { return true; }
		}

		/// <summary>
		/// Setting the rectangle clears the point cache because every curve point is derived from
		/// it.
		/// </summary>
		public RectangleF Rectangle
		{
			get
			{
				return this.rectangle;
			}
			set
			{
				this.rectangle = value;
				this.points = null;
			}
		}

		public float Size
		{
			get
			{
				return this.size;
			}
			set
			{
				// Clamping keeps the bulge length positive, so the side walk in GetBeziersPoints
				// always advances.
				if (value < 0.01f)
					value = 0.01f;
				if (value > 1000)
					value = 1000;

				this.size = value;
				this.points = null;
			}
		}

		public float Angle
		{
			get
			{
				return this.angle;
			}
			set
			{
				this.angle = value;
			}
		}

		public bool Fill
		{
			get
			{
				return this.fill;
			}
			set
			{
				this.fill = value;
			}
		}
		#endregion Properties

		#region Methods

		public override MarkupItem Clone()
		{
			MarkupCloudItem item = new MarkupCloudItem();
			item.Copy(this);
			return item;
		}

		public override void Copy(MarkupItem sourceItem)
		{
			base.Copy(sourceItem);

			MarkupCloudItem cloudItem = sourceItem as MarkupCloudItem;
			if (cloudItem != null)
			{
				this.rectangle = cloudItem.rectangle;
				this.size = cloudItem.size;
				this.angle = cloudItem.angle;
				this.fill = cloudItem.fill;
				this.points = null;
			}
		}

		/// <summary>
		/// Fields are compared exactly, including the floats, and a source that is not a cloud item
		/// is never equal.
		/// </summary>
		public override bool Equals(MarkupItem sourceItem)
		{
			if (!base.Equals(sourceItem))
				return false;

			MarkupCloudItem cloudItem = sourceItem as MarkupCloudItem;
			if (cloudItem != null)
			{
				if (this.rectangle != cloudItem.rectangle)
					return false;
				if (this.size != cloudItem.size)
					return false;
				if (this.angle != cloudItem.angle)
					return false;
				if (this.fill != cloudItem.fill)
					return false;
				return true;
			}
			return false;
		}

		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
				return true;

			bool result = false;

			if (!result)
			{
				if (name == "Fill")
				{
					value = this.fill.ToString();
					result = true;
				}
				else if (name == "Size")
				{
					value = this.size.ToString();
					result = true;
				}
			}
			return result;
		}

		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
				return true;

			bool result = false;

			if (!result)
			{
				if (name == "Fill")
				{
					this.fill = StringConvert.ToBoolean(value);
					result = true;
				}
				else if (name == "Size")
				{
					// Goes through the Size property, so the parsed value is clamped, whereas Fill
					// is assigned directly.
					this.Size = StringConvert.ToSingle(value);
					result = true;
				}
			}
			return result;
		}

		public override void Move(SizeF vector)
		{
			// The cached points are absolute positions, so moving the rectangle invalidates them.
			PointF location = (PointF)this.rectangle.Location + vector;
			this.rectangle.Location = location;
			this.points = null;
		}

		public override void Rotate(MarkupRotateInfo info)
		{
			// Accumulates the rotation and also moves the rectangle itself about the rotation
			// center given in info.
			this.angle = info.Angle + this.angle;
			this.rectangle = base.RotateMoveRectangle(
				this.rectangle, info.CenterPoint, info.Angle);
			this.points = null;
		}

		public override void Modify(MarkupModifyInfo info)
		{
			base.ModifyOfRectangle(
				info, ref this.angle, ref this.rectangle);
			this.points = null;
		}

		public override void Draw(MarkupGraphics markupGraphics)
		{
			// Uses the same scaling of size as Intersects, so drawn and hit-tested curves match.
			if (this.points == null)
				this.points = MarkupCloudItem.GetBeziersPoints(
					this.rectangle, this.size / MarkupItem.MarkupBaseValue);

			List<Point> pointsInMarkup = new List<Point>();
			foreach (PointF p in this.points)
			{
				Point p2 = MarkupItem.PointFromMarkup(p, markupGraphics.Size);
				pointsInMarkup.Add(p2);
			}

			// Graphics state is saved only when a rotation is applied, and it is restored at the
			// end so later items draw unrotated.
			GraphicsState graphicsStage = null;
			if (this.angle != 0)
			{
				graphicsStage = markupGraphics.Graphics.Save();
				PointF centerPoint = GetCenterPoint(
					MarkupItem.RectangleFromMarkup(this.Rectangle, markupGraphics.Size));
				markupGraphics.RotateGraphics(centerPoint, this.angle);
			}

			if (this.BackColor != 0)
			{
				if (this.fill)
				{
					using (GraphicsPath path = new GraphicsPath())
					{
						path.StartFigure();

						// The condition walks the start index 0, 3, 6 … while a full group of four
						// points remains. With 7 points, i is 2 and then 5, giving curves 0–3 and
						// 3–6; at i = 8 the test 6 < 4 fails.
						for (int i = 2; i - 2 < pointsInMarkup.Count - 3; i += 3)
						{
							Point p4 = pointsInMarkup[i + 1];
							Point p3 = pointsInMarkup[i];
							Point p2 = pointsInMarkup[i - 1];
							Point p1 = pointsInMarkup[i - 2];
							path.AddBezier(p1, p2, p3, p4);
						}

						// Closing the figure joins the last end point back to the first point,
						// which is the rectangle's top-left corner, so the filled area is bounded.
						path.CloseFigure();
						using (SolidBrush brush = CreateBrush(markupGraphics, true))
						{
							markupGraphics.Graphics.FillPath(brush, path);
						}
					}
				}
				else
				{
					using (Pen pen = CreatePen(markupGraphics, true))
					{
						for (int i = 2; i - 2 < pointsInMarkup.Count - 3; i += 3)
						{
							Point p4 = pointsInMarkup[i + 1];
							Point p3 = pointsInMarkup[i];
							Point p2 = pointsInMarkup[i - 1];
							Point p1 = pointsInMarkup[i - 2];
							markupGraphics.Graphics.DrawBezier(pen, p1, p2, p3, p4);
						}
					}
				}
			}

			// The pen created with false is always drawn last, on top of any background fill or
			// background stroke.
			using (Pen pen = CreatePen(markupGraphics, false))
			{
				for (int i = 2; i - 2 < pointsInMarkup.Count - 3; i += 3)
				{
					Point p4 = pointsInMarkup[i + 1];
					Point p3 = pointsInMarkup[i];
					Point p2 = pointsInMarkup[i - 1];
					Point p1 = pointsInMarkup[i - 2];
					markupGraphics.Graphics.DrawBezier(pen, p1, p2, p3, p4);
				}
			}

			if (graphicsStage != null)
				markupGraphics.Graphics.Restore(graphicsStage);
		}

		public override void DrawTrackers(MarkupGraphics markupGraphics)
		{
			base.DrawTrackersOfRectangle(
				markupGraphics, this.rectangle, this.angle);

			PointF center = MarkupItem.GetCenterPoint(this.rectangle);
			base.DrawTrackerForRotate(
				markupGraphics, center, this.angle);
		}

		public override string FindTracker(Point p, Size size, bool largeRange)
		{
			return base.FindTrackerOfRectangle(
				p, size, this.rectangle, this.angle, largeRange);
		}

		public override bool CheckParameters()
		{
			if (this.rectangle.Width <= 0)
				return false;
			if (this.rectangle.Height <= 0)
				return false;
			return true;
		}

		public override bool Intersects(RectangleF range)
		{
			// The rectangle is widened by size on every side as a quick reject before any curve is
			// tested.
			range = this.ExpandRange(range);

			if (this.points == null)
				this.points = MarkupCloudItem.GetBeziersPoints(
					this.rectangle, this.size / MarkupBaseValue);

			{
				RectangleF r = new RectangleF(
					(float)(this.rectangle.X - this.size), (float)(this.rectangle.Y - this.size),
					(float)(this.rectangle.Width + this.size * 2), (float)(this.rectangle.Height + this.size * 2));
				if (!base.IntersectRotateRectangle(range, r, this.angle))
					return false;
			}

			PointF center = MarkupItem.GetCenterPoint(this.rectangle);
			// Cached points are unrotated, so each curve's four points are rotated about the
			// rectangle center first. The curve is then split by Divide(16), and each consecutive
			// pair of points is tested as a line segment against the range.
			for (int i = 0; i < this.points.Count - 3; i += 3)
			{
				Bezier bezier = new Bezier();
				bezier.S = (ValleLia.Math.Point)GetRotatePoint(this.points[i], center, this.angle);
				bezier.C1 = (ValleLia.Math.Point)GetRotatePoint(this.points[i + 1], center, this.angle);
				bezier.C2 = (ValleLia.Math.Point)GetRotatePoint(this.points[i + 2], center, this.angle);
				bezier.E = (ValleLia.Math.Point)GetRotatePoint(this.points[i + 3], center, this.angle);

				PointArray pointArray = bezier.Divide(16);
				for (int j = 0; j < pointArray.Count - 1; j++)
				{
					PointF p1 = (PointF)pointArray[j];
					PointF p2 = (PointF)pointArray[j + 1];
					if (ValleLia.Math.Calc.Intersects(range, p1, p2))
						return true;
				}
			}
			return false;
		}
		#endregion Methods

		#region Static methods

		/// <summary>
		/// Walks the four sides clockwise from the top-left corner (top toward +X, right toward +Y,
		/// bottom toward −X, left toward −Y). It lays down curves whose lengths come from the table
		/// scaled by size × 2.9. Each curve's two control points sit outside its chord, offset by
		/// 0.7 × its length and perpendicular to the side.
		/// </summary>
		public static List<PointF> GetBeziersPoints(
			RectangleF rect, float size)
		{
			List<PointF> points = new List<PointF>();

			float[] elementLength = new float[11];
			elementLength[0] = 0.5F;
			elementLength[1] = 0.7F;
			elementLength[2] = 0.55F;
			elementLength[3] = 0.5F;
			elementLength[4] = 0.7F;
			elementLength[5] = 0.6F;
			elementLength[6] = 0.3F;
			elementLength[7] = 0.7F;
			elementLength[8] = 0.5F;
			elementLength[9] = 0.7F;
			elementLength[10] = 0.7F;

			double baseSize = size * 2.9F;
			for (int k = 0; k < 11; k++)
				elementLength[k] = (float)(elementLength[k] * baseSize);

			// The table index carries on across sides and wraps after entry 10, so each side
			// continues the length sequence rather than restarting it.
			int j = 0;
			PointF point = new PointF(rect.X, rect.Y);
			points.Add(point);

			for (int i = 0; i < 4; i++)
			{
				float length = 0;
				float side;
				if (i == 0 || i == 2)
					side = rect.Width;
				else
					side = rect.Height;

				bool fl = true;
				// Trace with side 10 and size 1: the stop threshold is 9.9, and the scaled lengths
				// run 1.45, 2.03, 1.595, 1.45, 2.03, reaching 8.555. The next length, 1.74, would
				// reach the threshold, so it is cut to 1.445, which ends exactly at 10. A side of
				// zero length yields a single zero-length curve.
				double lx = side - size / 10.0;
				while (true)
				{
					float l = elementLength[j++];
					if (j > 10)
						j = 0;

					// When the next length would reach the threshold, it is shortened to land
					// exactly on the corner, and this is the last curve of the side.
					if ((double)l + length >= lx)
					{
						fl = false;
						l = (float)(side - length);
					}

					length = (float)(l + length);

					PointF point1 = point;
					PointF point2;
					if (i == 0)
					{
						point.X = (float)(point.X + l);
						point1.Y = (float)(point1.Y - l * 0.7);
						point2 = point;
						point2.Y = (float)(point2.Y - l * 0.7);
					}
					else if (i == 1)
					{
						point.Y = (float)(point.Y + l);
						point1.X = (float)(point1.X + l * 0.7);
						point2 = point;
						point2.X = (float)(point2.X + l * 0.7);
					}
					else if (i == 2)
					{
						point.X = (float)(point.X - l);
						point1.Y = (float)(point1.Y + l * 0.7);
						point2 = point;
						point2.Y = (float)(point2.Y + l * 0.7);
					}
					else
					{
						point.Y = (float)(point.Y - l);
						point1.X = (float)(point1.X - l * 0.7);
						point2 = point;
						point2.X = (float)(point2.X - l * 0.7);
					}
					points.Add(point1);
					points.Add(point2);
					points.Add(point);

					if (!fl)
						break;
				}
			}
			return points;
		}

		/// <summary>
		/// Integer overload that converts to floats and passes the size straight through, without
		/// the MarkupBaseValue scaling used by Draw.
		/// </summary>
		public static List<PointF> GetBeziersPoints(
			Rectangle rect, int size)
		{
			return MarkupCloudItem.GetBeziersPoints(
				(RectangleF)rect, (float)size);
		}
		#endregion Static methods

		#region Read / Write methods

		/// <summary>
		/// Reads the keys that Write produces, in matching form. Size goes through the clamping
		/// setter, and the rebuilt rectangle leaves the point cache to be rebuilt by whichever
		/// method needs it next.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			ValleLia.Math.PointF rectCenter = new ValleLia.Math.PointF();
			reader.ReadPointF(key + "RectangleCenter", ref rectCenter);
			double rectWidth = 0;
			reader.ReadDouble(key + "RectangleSizeWidth", ref rectWidth);
			double rectHeight = 0;
			reader.ReadDouble(key + "RectangleSizeHeight", ref rectHeight);
			this.rectangle = new RectangleF();
			this.rectangle.Location = (PointF)rectCenter;
			this.rectangle.Width = (float)rectWidth;
			this.rectangle.Height = (float)rectHeight;

			double size = 0;
			reader.ReadDouble(key + "Size", ref size);
			this.Size = (float)size;

			double angle = 0;
			reader.ReadDouble(key + "Angle", ref angle);
			this.angle = (float)angle;

			reader.ReadBoolean(key + "Fill", ref this.fill);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			// The rectangle's Location, not its computed center, is stored under the
			// RectangleCenter key; Read puts it back into Location.
			ValleLia.Math.PointF rectCenter = (ValleLia.Math.PointF)this.rectangle.Location;
			writer.WritePointF(key + "RectangleCenter", rectCenter);
			double rectWidth = this.rectangle.Size.Width;
			writer.WriteDouble(key + "RectangleSizeWidth", rectWidth);
			double rectHeight = this.rectangle.Size.Height;
			writer.WriteDouble(key + "RectangleSizeHeight", rectHeight);

			float size = this.size;
			writer.WriteDouble(key + "Size", size);

			double angle = this.angle;
			writer.WriteDouble(key + "Angle", angle);

			bool fill = this.fill;
			writer.WriteBoolean(key + "Fill", fill);
		}
		#endregion Read / Write methods
	}
}
