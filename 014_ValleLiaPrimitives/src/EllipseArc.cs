/*
 * Models an elliptical arc as a primitive: pen attributes, a shading colour and a Math.EllipseArc
 * value, with the Primitive operations implemented on top of it. Much of the work is angle
 * arithmetic. IsRangeAngle, Explode2D and DeleteRange each bring start and end angles into a 0–360
 * frame, then split or test the arc by angle. GetBoundingBox uses IsRangeAngle to decide which
 * quadrant extremes count. Drawing, hidden-line and shading output work on transformed local
 * copies of Shape, while Move, Rotate, Scale and Reverse change Shape in place.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Primitives
{
	[Serializable]
	public class EllipseArc : Primitive
	{
		/// <summary>
		/// Pen index copied into draw, hidden-line and Polyline output; Read also uses it as an
		/// index into Application.Colors when no CGColor entry is read.
		/// </summary>
		public short PenColor;

		public short PenWidth;

		public short PenPattern;

		/// <summary>
		/// ARGB colour used only for shading lines, kept apart from the pen index.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// Shape is a value type, so assigning it to a local, as the drawing and clipping methods
		/// do, gives an independent copy.
		/// </summary>
		public Math.EllipseArc Shape = default(Math.EllipseArc);

		public override bool Is2D => true;

		/// <summary>
		/// Returns whether an angle in degrees lies on the arc's span, ends included. The argument
		/// itself is not normalised, so callers pass 0–360. Example: start 300, sweep 90 gives
		/// rangeStart 300 and rangeEnd 390 reduced to 30, so 0 is inside and 180 is not.
		/// </summary>
		public bool IsRangeAngle(double angle)
		{
			double startAngle = Shape.StartAngle;
			double rangeStart = startAngle;
			if (rangeStart < 0.0)
			{
				do
				{
					rangeStart += 360.0;
				}
				while (rangeStart < 0.0);
			}
			if (rangeStart > 360.0)
			{
				do
				{
					rangeStart -= 360.0;
				}
				while (rangeStart > 360.0);
			}
			// The end is built from the raw start, not the normalised one, and then reduced by its
			// own loops.
			double rangeEnd = Shape.SweepAngle + startAngle;
			if (rangeEnd < 0.0)
			{
				do
				{
					rangeEnd += 360.0;
				}
				while (rangeEnd < 0.0);
			}
			if (rangeEnd > 360.0)
			{
				do
				{
					rangeEnd -= 360.0;
				}
				while (rangeEnd > 360.0);
			}
			// With a negative sweep the ends are swapped, so the range always runs upward.
			if (Shape.SweepAngle < 0.0)
			{
				Math.Calc.Swap(ref rangeStart, ref rangeEnd);
			}
			bool result;
			// Equal ends, as with start 90 and sweep 360 (end 450 reduced to 90), take the wrap
			// branch, which accepts every angle from 0 to 360.
			if (rangeStart < rangeEnd)
			{
				result = (rangeStart <= angle && angle <= rangeEnd);
			}
			else
			{
				// A wrapped span covers rangeStart..360 plus 0..rangeEnd.
				bool inUpperPart = rangeStart <= angle && angle <= 360.0;
				double wrapStart = 0.0;
				result = (inUpperPart || (wrapStart <= angle && angle <= rangeEnd));
			}
			return result;
		}

		public override Primitive Clone()
		{
			// Copy fills both the base state and the arc fields, so a clone needs nothing else.
			EllipseArc ellipseArc = new EllipseArc();
			ellipseArc.Copy(this);
			return ellipseArc;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			// The base copies the common primitive state first. The arc fields are taken only when
			// the source is an EllipseArc; otherwise they keep their current values.
			base.Copy(sourcePrimitive);
			EllipseArc ellipseArc = sourcePrimitive as EllipseArc;
			if (ellipseArc != null)
			{
				PenColor = ellipseArc.PenColor;
				PenWidth = ellipseArc.PenWidth;
				PenPattern = ellipseArc.PenPattern;
				CGColor = ellipseArc.CGColor;
				Shape = ellipseArc.Shape;
			}
		}

		public override void Read(Tools.DictionaryReader reader, string key)
		{
			// Keys are the given prefix plus the field name, the same names Write uses.
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			// When no CGColor entry can be read, the colour is derived from the PenColor palette
			// entry, or set to 0 when that index is not enabled.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				int penColor = PenColor;
				if (Application.Colors.IsEnableIndex(penColor))
				{
					int index = PenColor;
					CGColor = (uint)Application.Colors[index].Color.ToArgb();
				}
				else
				{
					CGColor = 0u;
				}
			}
			reader.ReadVector(key + "Normal", ref Shape.Normal);
			reader.ReadVector(key + "Vector", ref Shape.Vector);
			reader.ReadPoint(key + "Center", ref Shape.Center);
			reader.ReadDouble(key + "XRadius", ref Shape.XRadius);
			reader.ReadDouble(key + "YRadius", ref Shape.YRadius);
			reader.ReadDouble(key + "StartAngle", ref Shape.StartAngle);
			reader.ReadDouble(key + "SweepAngle", ref Shape.SweepAngle);
		}

		public override void Write(Tools.DictionaryWriter writer, string key)
		{
			// CGColor is always written here, so Read's palette fallback only applies to data that
			// lacks that key.
			base.Write(writer, key);
			short penColor = PenColor;
			writer.WriteInt16(key + "PenColor", penColor);
			short penWidth = PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);
			short penPattern = PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern);
			uint cGColor = CGColor;
			writer.WriteUInt32(key + "CGColor", cGColor);
			writer.WriteVector(key + "Normal", Shape.Normal);
			writer.WriteVector(key + "Vector", Shape.Vector);
			writer.WritePoint(key + "Center", Shape.Center);
			double xRadius = Shape.XRadius;
			writer.WriteDouble(key + "XRadius", xRadius);
			double yRadius = Shape.YRadius;
			writer.WriteDouble(key + "YRadius", yRadius);
			double startAngle = Shape.StartAngle;
			writer.WriteDouble(key + "StartAngle", startAngle);
			double sweepAngle = Shape.SweepAngle;
			writer.WriteDouble(key + "SweepAngle", sweepAngle);
		}

		public override void AddDrawItemsToDrawEntity(Drawing.DrawEntity drawEntity, Drawing.IDrawingSurface drawingSurface)
		{
			// The surface matrix and then the surface scale are applied to a local copy, so the
			// stored geometry stays in model space.
			Math.EllipseArc ellipseArc = Shape;
			if (drawingSurface != null)
			{
				Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
				ellipseArc *= transformMatrix;
				ellipseArc *= drawingSurface.TransformScale;
			}
			if (NoneShowPart)
			{
				return;
			}
			// Once hidden-line processing has finished, the arc is drawn here only if
			// HL_NoneHiddenLine is set or the part is hidden.
			if (drawEntity.FinishedHiddenLine && !HL_NoneHiddenLine && !HideShowPart)
			{
				return;
			}
			Drawing.GdiItem gdiItem = new Drawing.GdiItem();
			gdiItem.Hide = HideShowPart;
			gdiItem.PenColor = PenColor;
			gdiItem.PenWidth = PenWidth;
			gdiItem.PenPattern = PenPattern;
			gdiItem.AddEllipseArc(ellipseArc);
			drawEntity.AddGdiItem(gdiItem);
		}

		public override void AddHiddenItemsToHiddenEntity(Drawing.HiddenEntity hiddenEntity, Drawing.IDrawingSurface drawingSurface)
		{
			Math.EllipseArc ellipseArc = Shape;
			if (drawingSurface != null)
			{
				Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
				ellipseArc *= transformMatrix;
				ellipseArc *= drawingSurface.TransformScale;
			}
			// An entity item is always added, carrying the cross-line pen. The arc itself becomes
			// a HiddenLine only when it is shown, not hidden, not excluded from hidden-line work,
			// and the entity has not finished hidden-line processing.
			Drawing.HiddenEntityItem hiddenEntityItem = new Drawing.HiddenEntityItem();
			hiddenEntityItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hiddenEntityItem.Insulation = InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = PenColor;
			hiddenEntityItem.CrossLinePenWidth = PenWidth;
			hiddenEntityItem.CrossLinePenPattern = PenPattern;
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				Drawing.HiddenLine hiddenLine = new Drawing.HiddenLine();
				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;
				hiddenLine.AddEllipseArc(ellipseArc);
				hiddenEntityItem.HiddenLines.Add(hiddenLine);
			}
			// For a positive gap, the arc is divided into points, and each consecutive pair goes
			// to Line.GetGapRange, which fills the four-point array. Each filled quad becomes a
			// mesh face. Example: 5 divided points give 4 segments and at most 4 faces.
			if (!HL_NoneHideMesh && !HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
			{
				Math.PointF[] array = new Math.PointF[4];
				Math.Mesh mesh = new Math.Mesh();
				Math.PointArray pointArray = ellipseArc.Divide();
				int segment = 0;
				// With fewer than two divided points the loop is skipped, but an empty mesh is
				// still added.
				if (0 < pointArray.Count - 1)
				{
					do
					{
						Math.PointF end = (Math.PointF)pointArray[segment + 1];
						if (Line.GetGapRange((Math.PointF)pointArray[segment], end, hiddenEntity.Gap, array))
						{
							mesh.AddVertexAndFace(array);
						}
						segment++;
					}
					while (segment < pointArray.Count - 1);
				}
				hiddenEntityItem.GapHideMeshes.Add(mesh);
			}
			hiddenEntity.Add(hiddenEntityItem);
		}

		public override void AddShadingItemsToShadingEntity(Shading.ShadingEntity shadingEntity, Tools.ShadingCreateSettings createSettings)
		{
			// Shading uses CGColor and the untransformed Shape, not the pen attributes.
			if (!NoneShowPart && !HideShowPart)
			{
				Shading.ShadingLineItem shadingLineItem = new Shading.ShadingLineItem();
				shadingLineItem.Color = CGColor;
				shadingLineItem.AlphaType = ShadingAlphaType;
				shadingLineItem.AddPrimitive(Shape);
				shadingEntity.Add(shadingLineItem);
			}
		}

		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, Drawing.EnvelopeData envelopeData)
		{
			double middleY = 0.0;
			double middleX = 0.0;
			PrimitiveList primitiveList = new PrimitiveList();
			Math.PointArray pointArray = new Math.PointArray();
			// A cheap bounding-box test comes first. Only an Intersect result triggers the exact
			// range intersection, which fills pointArray and may change the verdict. Any result
			// other than Inside or Intersect returns an empty list.
			Math.Rectangle.ContainsRes containsRes = explode2DSettings.Range.Contains3D(GetBoundingBox());
			if (containsRes == Math.Rectangle.ContainsRes.Intersect)
			{
				containsRes = explode2DSettings.Range.Intersect3D(Shape, pointArray);
			}
			switch (containsRes)
			{
				case Math.Rectangle.ContainsRes.Inside:
					if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
					{
						// An arc whose normal passes IsNearXY is returned as this same instance.
						// Otherwise it is approximated by a Polyline built from Shape.Divide.
						if (Shape.Normal.IsNearXY())
						{
							primitiveList.Add(this);
							break;
						}
						Polyline polyline = new Polyline();
						polyline.PenColor = PenColor;
						polyline.PenWidth = PenWidth;
						polyline.PenPattern = PenPattern;
						polyline.Points.Add(Shape.Divide());
						primitiveList.Add(polyline);
					}
					break;
				case Math.Rectangle.ContainsRes.Intersect:
					if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
					{
						List<double> list = new List<double>();
						// The cut list holds angles in ascending order. For a partial arc it
						// starts with the two ends, and a negative sweep swaps them so the list
						// still runs upward.
						double cutStart = Math.Angle.Revise360(Shape.StartAngle);
						double cutEnd = cutStart;
						// For a full or longer sweep, cutStart equals cutEnd and the list starts
						// empty. Only the crossing angles define the pieces, and the loop is
						// closed after the crossings are added.
						if (System.Math.Abs(Shape.SweepAngle) < 360.0)
						{
							cutEnd = Math.Angle.Revise360(Shape.SweepAngle + Shape.StartAngle);
							if (Shape.SweepAngle < 0.0)
							{
								Math.Calc.Swap(ref cutStart, ref cutEnd);
							}
							if (cutEnd < cutStart)
							{
								// An end numerically below the start, such as 30 after a start of
								// 300, is lifted to 390 so the span is contiguous.
								cutEnd += 360.0;
							}
							list.Add(cutStart);
							list.Add(cutEnd);
						}
						for (int i = 0; i < pointArray.Count; i++)
						{
							Math.Point point = pointArray[i];
							double item = Math.Angle.Revise360(Shape.GetAngle(point));
							// Crossing angles below the start are lifted by 360 to sit in the same
							// frame. On a partial arc, angles past the end are dropped.
							if (item < cutStart)
							{
								item += 360.0;
							}
							if (cutStart != cutEnd && cutEnd < item)
							{
								continue;
							}
							bool inserted = false;
							// Insertion keeps the list sorted, so consecutive entries bound the
							// pieces.
							for (int j = 0; j < list.Count; j++)
							{
								if (item < list[j])
								{
									list.Insert(j, item);
									inserted = true;
									break;
								}
							}
							if (!inserted)
							{
								list.Add(item);
							}
						}
						if (cutStart == cutEnd && list.Count > 0)
						{
							// Closes a full ellipse by repeating the first crossing one turn
							// later.
							list.Add(list[0] + 360.0);
						}
						Math.EllipseArc ellipseArc = Shape;
						// Each consecutive angle pair is one piece. It is kept only if its
						// midpoint lies strictly between the range's Left/Right and Bottom/Top
						// bounds; points on the border are rejected.
						for (int k = 0; k < list.Count - 1; k++)
						{
							ellipseArc.StartAngle = list[k];
							double endAngle = list[k + 1];
							ellipseArc.SweepAngle = endAngle - ellipseArc.StartAngle;
							Math.Point middle = ellipseArc.Middle;
							Math.Point left = explode2DSettings.Range.Left;
							middleX = middle.X;
							if (!(left.X < middleX))
							{
								continue;
							}
							Math.Point right = explode2DSettings.Range.Right;
							if (!(middleX < right.X))
							{
								continue;
							}
							Math.Point bottom = explode2DSettings.Range.Bottom;
							middleY = middle.Y;
							if (!(bottom.Y < middleY))
							{
								continue;
							}
							Math.Point top = explode2DSettings.Range.Top;
							if (!(middleY < top.Y))
							{
								continue;
							}
							// Cloning keeps the pens and base state, and only the angles are
							// replaced.
							EllipseArc ellipseArc2 = (EllipseArc)Clone();
							ellipseArc2.Shape.StartAngle = ellipseArc.StartAngle;
							ellipseArc2.Shape.SweepAngle = ellipseArc.SweepAngle;
							if (ellipseArc2.Shape.Normal.IsNearXY())
							{
								primitiveList.Add(ellipseArc2);
								continue;
							}
							Polyline polyline2 = new Polyline();
							polyline2.PenColor = PenColor;
							polyline2.PenWidth = PenWidth;
							polyline2.PenPattern = PenPattern;
							polyline2.Points.Add(ellipseArc2.Shape.Divide());
							primitiveList.Add(polyline2);
						}
					}
					break;
			}
			return primitiveList;
		}

		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, Math.PointArray cuttingPoints)
		{
			// Cutting for explosion keeps the parts inside the cutting polygon.
			return DeleteRange(cuttingPoints, inside: true);
		}

		public override PrimitiveList DeleteRange(Math.PointArray rangePoints, bool inside)
		{
			Math.PointArray pointArray = new Math.PointArray();
			int i = 0;
			double projectT = 0.0;
			// rangePoints is treated as a closed polygon: the last point connects back to index 0.
			// Only crossings whose projection parameter on the edge is within 0..1 are kept.
			for (; i < rangePoints.Count; i++)
			{
				int j = i + 1;
				int nextIndex;
				if (j != rangePoints.Count)
				{
					nextIndex = j;
				}
				else
				{
					nextIndex = 0;
				}
				Math.Point point = rangePoints[nextIndex];
				Math.Point item = rangePoints[i];
				foreach (Math.Point current in Shape.GetCrossPointXY(item, point))
				{
					item = rangePoints[nextIndex];
					projectT = Math.Line.GetProjectInterpolaterXY(rangePoints[i], item, current);
					if (projectT >= 0.0 && projectT <= 1.0)
					{
						pointArray.Add(current);
					}
				}
			}
			PrimitiveList primitiveList = new PrimitiveList();
			// With no crossings the arc lies wholly on one side, decided by testing its middle
			// point. OnLine counts as a keep in both modes.
			if (pointArray.Count == 0)
			{
				Math.Point middle = Shape.Middle;
				Math.SpatialResult containsRes = rangePoints.SpatialXY(middle);
				if ((containsRes & Math.SpatialResult.OnLine) != 0 || (inside ? ((containsRes & Math.SpatialResult.Inside) != 0) : ((containsRes & Math.SpatialResult.Outside) != 0)))
				{
					primitiveList.Add(Clone());
				}
			}
			else
			{
				// Split angles are the arc's start and end plus every crossing angle, sorted
				// ascending.
				List<double> list = new List<double>();
				list.Add(Math.Angle.Revise360(Shape.StartAngle));
				list.Add(Math.Angle.Revise360(Shape.SweepAngle + Shape.StartAngle));
				foreach (Math.Point current2 in pointArray)
				{
					list.Add(Math.Angle.Revise360(Shape.GetAngle(current2)));
				}
				list.Sort();
				for (int k = 0; k < list.Count; k++)
				{
					// The last pair wraps to the first angle plus 360. Example: sorted [30, 120,
					// 200] gives the pieces 30–120, 120–200 and 200–390.
					int j = (k + 1 != list.Count) ? (k + 1) : 0;
					double cutStart = list[k];
					double cutEnd = list[j];
					if (k == list.Count - 1)
					{
						cutEnd += 360.0;
					}
					double midAngle = (cutEnd + cutStart) * 0.5;
					// Pieces that fall in the gap outside the original arc fail IsInAngleRange at
					// their mid angle and are skipped.
					if (!Shape.IsInAngleRange(midAngle))
					{
						continue;
					}
					Math.Point pointInCircumference = Shape.GetPointInCircumference(midAngle);
					Math.SpatialResult containsRes2 = rangePoints.SpatialXY(pointInCircumference);
					if ((containsRes2 & Math.SpatialResult.OnLine) != 0 || (inside ? ((containsRes2 & Math.SpatialResult.Inside) != 0) : ((containsRes2 & Math.SpatialResult.Outside) != 0)))
					{
						// The piece is built from scratch, so base primitive state is not carried
						// over, unlike the clones that Explode2D produces.
						Math.EllipseArc shape = default(Math.EllipseArc);
						shape.Center = Shape.Center;
						shape.Vector = Shape.Vector;
						shape.Normal = Shape.Normal;
						shape.XRadius = Shape.XRadius;
						shape.YRadius = Shape.YRadius;
						shape.StartAngle = cutStart;
						shape.SweepAngle = cutEnd - cutStart;
						EllipseArc ellipseArc = new EllipseArc();
						ellipseArc.Shape = shape;
						ellipseArc.PenColor = PenColor;
						ellipseArc.PenWidth = PenWidth;
						ellipseArc.PenPattern = PenPattern;
						ellipseArc.CGColor = CGColor;
						primitiveList.Add(ellipseArc);
					}
				}
			}
			return primitiveList;
		}

		public override void AddSearchPoints(Drawing.SearchPoints searchPoints, Drawing.IDrawingSurface drawingSurface)
		{
			// Snap candidates are the start, end and middle points, plus the curve itself for
			// on-line snapping.
			Math.Point point2 = Shape.S;
			searchPoints.AddPrimitivePoint(point2, drawingSurface);
			Math.Point point3 = Shape.E;
			searchPoints.AddPrimitivePoint(point3, drawingSurface);
			Math.Point middle = Shape.Middle;
			searchPoints.AddPrimitivePoint(middle, drawingSurface);
			searchPoints.AddPrimitiveLine(Shape, drawingSurface);
		}

		public override void Move(Math.Point vector)
		{
			Shape.Move(vector);
		}

		public override void Rotate(Math.Matrix mat)
		{
			Shape.Rotate(mat);
		}

		/// <summary>
		/// The centre is scaled per axis. Each radius takes the factor of the world axis its
		/// direction vector is aligned with (absolute component near 1). Example: Vector (0,1,0)
		/// scales XRadius by scaleY. An oblique axis leaves its radius unchanged.
		/// </summary>
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			Shape.Center.Scale(scaleX, scaleY, scaleZ);
			Math.Point vector = Shape.Vector;
			if (Math.Calc.IsNearValue(System.Math.Abs(vector.X), 1.0))
			{
				Shape.XRadius *= scaleX;
			}
			else if (Math.Calc.IsNearValue(System.Math.Abs(vector.Y), 1.0))
			{
				Shape.XRadius *= scaleY;
			}
			else if (Math.Calc.IsNearValue(System.Math.Abs(vector.Z), 1.0))
			{
				Shape.XRadius *= scaleZ;
			}
			Math.Point yVector = Shape.YVector;
			if (Math.Calc.IsNearValue(System.Math.Abs(yVector.X), 1.0))
			{
				Shape.YRadius *= scaleX;
			}
			else if (Math.Calc.IsNearValue(System.Math.Abs(yVector.Y), 1.0))
			{
				Shape.YRadius *= scaleY;
			}
			else if (Math.Calc.IsNearValue(System.Math.Abs(yVector.Z), 1.0))
			{
				Shape.YRadius *= scaleZ;
			}
		}

		public override void Scale(double scale)
		{
			Shape.Scale(scale);
		}

		public override void Reverse(bool x, bool y, bool z)
		{
			Shape.Reverse(x, y, z);
		}

		public override Math.Box GetBoundingBox()
		{
			// Extents are measured in the arc's plane frame. The candidates are S, Middle, E, and
			// those of the 0/90/180/270 points that IsRangeAngle accepts. Two lists sorted by X
			// and by Y expose the extremes.
			Math.Matrix mat = Math.Matrix.ToPlane(Shape.Normal, Shape.Vector);
			Math.PointArray pointArray = new Math.PointArray();
			Math.PointArray pointArray2 = new Math.PointArray();
			Math.Point item = default(Math.Point);
			item = Shape.S * mat;
			pointArray.AddXSort(item);
			pointArray2.AddYSort(item);
			item = Shape.Middle * mat;
			pointArray.AddXSort(item);
			pointArray2.AddYSort(item);
			item = Shape.E * mat;
			pointArray.AddXSort(item);
			pointArray2.AddYSort(item);
			int quadrantAngle = 0;
			do
			{
				if (IsRangeAngle(quadrantAngle))
				{
					item = Shape.GetPointInCircumference(quadrantAngle) * mat;
					pointArray.AddXSort(item);
					pointArray2.AddYSort(item);
				}
				quadrantAngle += 90;
			}
			while (quadrantAngle < 360);
			Math.Box box = default(Math.Box);
			box.Normal = Shape.Normal;
			box.Vector = Shape.Vector;
			Math.Point item2 = pointArray[0];
			Math.Point point = pointArray[pointArray.Count - 1];
			box.Width = System.Math.Abs(item2.X - point.X);
			Math.Point item3 = pointArray2[0];
			Math.Point point2 = pointArray2[pointArray2.Count - 1];
			box.Height = System.Math.Abs(item3.Y - point2.Y);
			// The arc is planar, so the box has no depth.
			box.Depth = 0.0;
			// The centre starts at S and moves along Vector and YVector by half of each extreme's
			// offset from S. Example: S at x 2, extremes 0 and 10 gives shifts of -1 and +4, so
			// the centre lands at plane x 5.
			Math.Point point3 = Shape.S * mat;
			Math.Point s = Shape.S;
			box.Center = s;
			Math.Point item4 = pointArray[0];
			double x = point3.X;
			Math.Point point4 = Shape.Vector * ((item4.X - x) * 0.5);
			box.Center += point4;
			Math.Point item5 = pointArray[pointArray.Count - 1];
			Math.Point point5 = Shape.Vector * ((item5.X - x) * 0.5);
			box.Center += point5;
			Math.Point item6 = pointArray2[0];
			Math.Point yVector = Shape.YVector;
			double y = point3.Y;
			Math.Point point6 = yVector * ((item6.Y - y) * 0.5);
			box.Center += point6;
			Math.Point item7 = pointArray2[pointArray2.Count - 1];
			Math.Point point7 = Shape.YVector * ((item7.Y - y) * 0.5);
			box.Center += point7;
			return box;
		}

		public override void GetParameter(string targetName, Tools.SettingsProvider parameter)
		{
			short penColor = PenColor;
			// Parameter keys match the persistence names, and SetParameter reads the same set
			// back.
			parameter.SetValue(targetName + "PenColor", penColor);
			short penWidth = PenWidth;
			parameter.SetValue(targetName + "PenWidth", penWidth);
			short penPattern = PenPattern;
			parameter.SetValue(targetName + "PenPattern", penPattern);
			uint cGColor = CGColor;
			parameter.SetValue(targetName + "CGColor", cGColor);
			parameter.SetValue(targetName + "Center", Shape.Center);
			parameter.SetValue(targetName + "Normal", Shape.Normal);
			parameter.SetValue(targetName + "Vector", Shape.Vector);
			double xRadius = Shape.XRadius;
			parameter.SetValue(targetName + "XRadius", xRadius);
			double yRadius = Shape.YRadius;
			parameter.SetValue(targetName + "YRadius", yRadius);
			double startAngle = Shape.StartAngle;
			parameter.SetValue(targetName + "StartAngle", startAngle);
			double sweepAngle = Shape.SweepAngle;
			parameter.SetValue(targetName + "SweepAngle", sweepAngle);
		}

		public override void SetParameter(string targetName, Tools.SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "Center", ref Shape.Center);
			parameter.GetValue(targetName + "Normal", ref Shape.Normal);
			parameter.GetValue(targetName + "Vector", ref Shape.Vector);
			parameter.GetValue(targetName + "XRadius", ref Shape.XRadius);
			parameter.GetValue(targetName + "YRadius", ref Shape.YRadius);
			parameter.GetValue(targetName + "StartAngle", ref Shape.StartAngle);
			parameter.GetValue(targetName + "SweepAngle", ref Shape.SweepAngle);
		}

		public override void GetParametricPointParameter(string targetName, Tools.SettingsProvider parameter)
		{
			// The parametric point is the centre only.
			Math.Point center = Shape.Center;
			parameter.SetValue(targetName + "Center", center);
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, Tools.SettingsProvider parameter)
		{
			Math.Point[] array = new Math.Point[3]
			{
				Shape.Vector,
				Shape.YVector,
				Shape.Normal
			};

			// Picks which of the arc's own axes lies nearest the requested axis. X reports XRadius
			// and Y reports YRadius; any other result reports nothing.
			switch (GetNearAxis(axis, vectorBaseAxis, array))
			{
				case ParameterAxis.X:
					{
						double xRadius = Shape.XRadius;
						parameter.SetValue(targetName + "XRadius", xRadius);
						break;
					}
				case ParameterAxis.Y:
					{
						double yRadius = Shape.YRadius;
						parameter.SetValue(targetName + "YRadius", yRadius);
						break;
					}
			}
		}

		public override short GetPenColor()
		{
			return PenColor;
		}

		public override short GetPenWidth()
		{
			return PenWidth;
		}

		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		/// Arcs carry no hatch: the hatch getters return zero and the hatch setters ignore their
		/// input.
		/// </summary>
		public override short GetHatchStyle()
		{
			return 0;
		}

		public override float GetHatchPitch()
		{
			return 0f;
		}

		public override short GetHatchWidth()
		{
			return 0;
		}

		public override uint GetCGColor()
		{
			return CGColor;
		}

		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		public override void SetHatchStyle(short hatchStyle)
		{
		}

		public override void SetHatchPitch(float hatchPitch)
		{
		}

		public override void SetHatchWidth(short hatchWidth)
		{
		}

		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		public override Math.Point GetBasePoint()
		{
			return Shape.Center;
		}

		public override Math.PointArray GetCrossPointXY(Math.Point s, Math.Point e)
		{
			// The shape's crossing points with the segment s–e are passed through Line.ProjectXY
			// together with the segment.
			Math.PointArray result = Math.Line.ProjectXY(s, e, Shape.GetCrossPoint(s, e));
			return result;
		}

		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// Pen attributes and colours are not compared, only geometry. The start and sweep
			// angles use epsilonSize rather than epsilonAngle.
			EllipseArc ellipseArc = primitive as EllipseArc;
			if (ellipseArc == null)
			{
				return false;
			}
			if (!Shape.Center.IsNear(ellipseArc.Shape.Center, epsilonPoint))
			{
				return false;
			}
			if (!Shape.Normal.IsNear(ellipseArc.Shape.Normal, epsilonAngle))
			{
				return false;
			}
			if (!Shape.Vector.IsNear(ellipseArc.Shape.Vector, epsilonAngle))
			{
				return false;
			}
			if (!Math.Calc.IsNearValue(Shape.XRadius, ellipseArc.Shape.XRadius, epsilonSize))
			{
				return false;
			}
			if (!Math.Calc.IsNearValue(Shape.YRadius, ellipseArc.Shape.YRadius, epsilonSize))
			{
				return false;
			}
			if (!Math.Calc.IsNearValue(Shape.StartAngle, ellipseArc.Shape.StartAngle, epsilonSize))
			{
				return false;
			}
			if (!Math.Calc.IsNearValue(Shape.SweepAngle, ellipseArc.Shape.SweepAngle, epsilonSize))
			{
				return false;
			}
			return true;
		}

		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// Uses one tolerance for points, directions and sizes.
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}
	}
}
