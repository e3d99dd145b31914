// Shading
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Tools;
namespace ValleLia.Shading
{
	/// <summary>
	/// Straight-line markup defined by two endpoints in markup coordinates. It has no stored angle,
	/// so rotating changes the endpoints themselves.
	/// </summary>
	[Serializable]
	public class MarkupLineItem : MarkupItem
	{
		private PointF startPoint;
		private PointF endPoint;

		public override string ItemName
		{
			get 
			{
				return "Line";
			}
		}

		public override bool Rotatable 
		{
			get 
			{
				return true;
			}
		}
		public PointF StartPoint
		{
			get
			{
				return startPoint;
			}
			set
			{
				startPoint = value;
			}
		}

		public PointF EndPoint
		{
			get
			{
				return endPoint;
			}
			set
			{
				endPoint = value;
			}
		}

		public override MarkupItem Clone()
		{
			MarkupLineItem item = new MarkupLineItem();
			item.Copy(this); 
			return item;
		}

		/// <summary>
		/// Base state is always copied. The endpoints are copied only when the source is also a
		/// line.
		/// </summary>
		public override void Copy(MarkupItem sourceItem)
		{
			base.Copy(sourceItem);
			MarkupLineItem item = sourceItem as MarkupLineItem;
			if(item != null)
			{
				startPoint = item.startPoint;
				endPoint = item.endPoint;
			}
		}

		/// <summary>
		/// Equal only when the base state matches, the other item is a line, and both endpoints
		/// match exactly in the same order. A reversed copy of the same segment is therefore not
		/// equal.
		/// </summary>
		public override bool Equals(MarkupItem sourceItem)
		{
			bool r;
			r = base.Equals(sourceItem);
			if (r == false) return false;
			MarkupLineItem item;
			item = sourceItem as MarkupLineItem;
			if (item != null)
			{
				if (startPoint != item.startPoint) return false;
				if (endPoint != item.endPoint) return false;
				return true;
			}
			else 
			{
				return false;
			}

		}

		/// <summary>
		/// Lines add no parameters of their own, so every name is left to the base class.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			bool r;
			r = base.GetParameter(name, ref value);
			return r;
		}

		public override bool SetParameter(string name, string value)
		{
			bool r;
			r = base.SetParameter(name, value);
			return r;
		}

		public override void Move(SizeF vector)
		{
			startPoint = startPoint + vector;
			endPoint = endPoint + vector;
		}

		/// <summary>
		/// Both endpoints are turned about the same centre by the same angle through
		/// GetRotatePoint.
		/// </summary>
		public override void Rotate(MarkupRotateInfo info)
		{
			startPoint = GetRotatePoint(startPoint, info.CenterPoint, info.Angle);
			endPoint = GetRotatePoint(endPoint, info.CenterPoint, info.Angle);
		}

		public override void Modify(MarkupModifyInfo info)
		{
			ModifyOfLine(info, ref startPoint, ref endPoint);
		}

		public override void Draw(MarkupGraphics markupGraphics)
		{
			Point p1;
			Point p2;
			p1 = PointFromMarkup(startPoint, markupGraphics.Size);
			p2 = PointFromMarkup(endPoint, markupGraphics.Size);
			// Endpoints that land on the same pixel draw nothing, even when the stored points
			// differ.
			if (p1 == p2)
			{
			}
			else
			{
				// A nonzero BackColor draws a background stroke first so the foreground stroke
				// lands on top of it.
				if (BackColor != 0u)
				{
					using (Pen pen = CreatePen(markupGraphics, true))
					{
						markupGraphics.Graphics.DrawLine(pen, p1, p2);
					}
				}
				using (Pen pen = CreatePen(markupGraphics, false))
				{
					markupGraphics.Graphics.DrawLine(pen, p1, p2);
				}
			}
		}

		public override void DrawTrackers(MarkupGraphics markupGraphics)
		{
			PointF p;
			DrawTrackersOfLine(markupGraphics, startPoint, endPoint);
			p = GetMiddlePoint(startPoint, endPoint);
			// The rotate handle sits at the segment midpoint and is oriented by the segment's own
			// direction from GetAngleXY360, since the line keeps no angle field.
			DrawTrackerForRotate(markupGraphics, p, GetAngleXY360(startPoint, endPoint));
		}

		public override string FindTracker(Point p, Size size, bool largeRange)
		{
			return FindTrackerOfLine(p, size, startPoint, endPoint, largeRange);
		}

		public override bool CheckParameters()
		{
			// A zero-length line is rejected as invalid.
			if (startPoint == endPoint) return false;
			return true;
		}

		public override bool Intersects(RectangleF range)
		{
			// A single segment test against the expanded range decides the hit. There is no
			// bounding-box prefilter like the one the box shapes use.
			if (ValleLia.Math.Calc.Intersects(ExpandRange(range), startPoint, endPoint)) return true;
			return false;
        }

        /// <summary>
        /// Each endpoint is read into its own block so the temporary name can be reused. Keys must
        /// match those Write uses.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            {
				ValleLia.Math.PointF value;
                value = default(ValleLia.Math.PointF);
                reader.ReadPointF(key + "StartPoint", ref value);
				startPoint = value;
			}

            {
				ValleLia.Math.PointF value;
                value = default(ValleLia.Math.PointF);
                reader.ReadPointF(key + "EndPoint", ref value);
				endPoint = value;
			}
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			writer.WritePointF(key + "StartPoint", (ValleLia.Math.PointF)startPoint);
			writer.WritePointF(key + "EndPoint", (ValleLia.Math.PointF)endPoint);
		}
	}
}
