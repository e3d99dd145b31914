/*
 * Represents a flat line segment with pen attributes, a fallback ARGB colour and a two-point
 * Shape. Read and Write share the same key suffixes, and SetParameter and GetParameter share them
 * too. The drawing, hidden-line and search paths apply the surface transform to a local copy of
 * Shape before handing geometry on. The shading path passes Shape as stored. Explode2D,
 * CuttingForExplode2D and DeleteRange split the segment against a range or polygon and return new
 * Line pieces, while the transform methods edit Shape's endpoints directly.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Geometry lives entirely in Shape's S and E endpoints, and hatch settings do not apply to
	/// this primitive.
	/// </summary>
	[Serializable]
	public class Line : Primitive
	{
		/// <summary>
		/// Index into Application.Colors, which Read uses to derive CGColor when no stored value is
		/// found.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// ARGB colour used by shading, kept separately from the palette index in PenColor.
		/// </summary>
		public uint CGColor;

		public ValleLia.Math.Line Shape;

		public override bool Is2D
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Fills rangePoints[0..3] with a rectangle that extends the segment by gap along its
		/// direction and offsets it by gap on both sides. For example, with s=(0,0), e=(10,0) and
		/// gap=2, the corners are (-2,2), (12,2), (12,-2) and (-2,-2), listed in an order that
		/// depends on the sign of Vertical(). rangePoints must hold at least four entries.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetGapRange(PointF s, PointF e, float gap, PointF[] rangePoints)
		{
			// Nearly coincident endpoints have no direction to normalize, so false is returned and
			// rangePoints is left untouched.
			if (s.IsNearXY(e))
			{
				return false;
			}
			PointF pointF = e - s;
			pointF.Normalize();
			PointF value = pointF.Vertical();
			pointF.op_MultiplicationAssignment(gap);
			value.op_MultiplicationAssignment(gap);
			PointF pointF2 = s - pointF + value;
			rangePoints[0] = pointF2;
			pointF2 = e + pointF + value;
			rangePoints[1] = pointF2;
			pointF2 = e + pointF - value;
			rangePoints[2] = pointF2;
			pointF2 = s - pointF - value;
			rangePoints[3] = pointF2;
			return true;
		}

		public override Primitive Clone()
		{
			// Goes through Copy, so both base state and line fields are duplicated.
			Line line = new Line();
			line.Copy(this);
			return line;
		}

		public override void Copy(Primitive sourcePrimitive)
		{
			base.Copy(sourcePrimitive);
			// A source that is not a Line copies only the base fields and leaves the pen, colour
			// and Shape as they were.
			Line line = sourcePrimitive as Line;
			if (line != null)
			{
				this.PenColor = line.PenColor;
				this.PenWidth = line.PenWidth;
				this.PenPattern = line.PenPattern;
				this.CGColor = line.CGColor;
				this.Shape = line.Shape;
			}
		}

		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			// When the CGColor key is absent, the colour is derived from the palette entry at
			// PenColor, or set to 0 if that index is not enabled. This relies on PenColor having
			// been read above.
			if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
			{
				short penColor = this.PenColor;
				if (Application.Colors.IsEnableIndex((int)penColor))
				{
					this.CGColor = (uint)Application.Colors[(int)this.PenColor].Color.ToArgb();
				}
				else
				{
					this.CGColor = 0U;
				}
			}
			reader.ReadPoint(key + "S", ref this.Shape.S);
			reader.ReadPoint(key + "E", ref this.Shape.E);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			// Writes the same keys that Read expects, and always writes CGColor, so a saved line
			// never needs the palette fallback.
			base.Write(writer, key);
			short penColor = this.PenColor;
			writer.WriteInt16(key + "PenColor", penColor);
			short penWidth = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);
			short minorPenPattern = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", minorPenPattern);
			uint cgcolor = this.CGColor;
			writer.WriteUInt32(key + "CGColor", cgcolor);
			writer.WritePoint(key + "S", this.Shape.S);
			writer.WritePoint(key + "E", this.Shape.E);
		}

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Line shape = this.Shape;
			if (drawingSurface != null)
			{
				// Only the matrix and scale are applied here. GetDrawRange additionally adds
				// TransformOffset.
				shape.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				shape.op_MultiplicationAssignment(drawingSurface.TransformScale);
			}
			// Drawing is skipped for lines with NoneShowPart. After hidden-line processing has
			// finished, a line is drawn only if it opts out of hidden-line handling or is a
			// hidden-shown part.
			if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart))
			{
				GdiItem gdiItem = new GdiItem();
				gdiItem.NotSearch = this.NotSearch;
				gdiItem.NoneDrawPoint = this.NoneDrawPoint;
				gdiItem.Hide = this.HideShowPart;
				gdiItem.EraseBackground = this.EraseBackground;
				gdiItem.PenColor = this.PenColor;
				gdiItem.PenWidth = this.PenWidth;
				gdiItem.PenPattern = this.PenPattern;
				gdiItem.AddLine(shape);
				drawEntity.AddGdiItem(gdiItem);
			}
		}

		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			ValleLia.Math.Line shape = this.Shape;
			if (drawingSurface != null)
			{
				shape.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				shape.op_MultiplicationAssignment(drawingSurface.TransformScale);
			}
			HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
			// An item is always added to hiddenEntity, carrying the cross-line pen, even when
			// neither a hidden line nor a gap mesh is attached.
			hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
			hiddenEntityItem.Insulation = this.InsulationMesh;
			hiddenEntityItem.CrossLinePenColor = this.PenColor;
			hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
			hiddenEntityItem.CrossLinePenPattern = this.PenPattern;
			// A hidden line is produced only for visible, non-hidden lines that take part in
			// hidden-line processing that has not yet finished.
			if (!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				HiddenLine hiddenLine = new HiddenLine();
				hiddenLine.PenColor = this.PenColor;
				hiddenLine.PenWidth = this.PenWidth;
				hiddenLine.PenPattern = this.PenPattern;
				hiddenLine.RouteCenterLine = this.HL_RouteCenterLine;
				hiddenLine.AddLine(shape);
				hiddenEntityItem.HiddenLines.Add(hiddenLine);
			}
			// The gap mesh is the rectangle from GetGapRange with the entity's Gap. A zero gap, or
			// a degenerate segment, adds no mesh.
			if (!this.HL_NoneHideMesh && !this.HL_NoneGapHideMesh && hiddenEntity.Gap > 0f)
			{
				PointF[] array = new PointF[4];
				PointF e = (PointF)shape.E;
				if (Line.GetGapRange((PointF)shape.S, e, hiddenEntity.Gap, array))
				{
					Math.Mesh mesh = new Math.Mesh();
					mesh.AddVertexAndFace(array);
					hiddenEntityItem.GapHideMeshes.Add(mesh);
				}
			}
			hiddenEntity.Add(hiddenEntityItem);
		}

		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Neither hidden nor non-shown lines contribute anything to shading.
			if (this.NoneShowPart || this.HideShowPart)
			{
				return;
			}
			ShadingLineItem shadingLineItem = new ShadingLineItem();
			shadingLineItem.Color = this.CGColor;
			shadingLineItem.AlphaType = this.ShadingAlphaType;
			// Uses the untransformed Shape, because no drawing surface is involved here.
			shadingLineItem.AddPrimitive(this.Shape);
			shadingEntity.Add(shadingLineItem);
		}

		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveList primitiveList = new PrimitiveList();
			PointArray pointArray = new PointArray();
			// The cheap bounding-box test runs first. Only a Cross result triggers the exact
			// intersection, which fills pointArray and may replace the result. Any other outcome
			// yields an empty list.
			Box boundingBox = this.GetBoundingBox();
			Math.Rectangle.ContainsRes containsRes = explode2DSettings.Range.Contains3D(boundingBox);
			if (containsRes == Math.Rectangle.ContainsRes.Cross)
			{
				containsRes = explode2DSettings.Range.Intersect3D(this.Shape, pointArray);
			}
			if (containsRes == Math.Rectangle.ContainsRes.Inside)
			{
				if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
				{
					// The line itself is added rather than a clone, so the caller receives this
					// instance.
					primitiveList.Add(this);
				}
			}
			else if (containsRes == Math.Rectangle.ContainsRes.Cross && !this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
			{
				// Walks consecutive intersection points as sub-segments: points A, B, C give (A,B)
				// and (B,C). A piece is kept only if its midpoint, projected to the Z=0 plane and
				// rounded, lies strictly inside the rounded range edges.
				int pointIndex = 1;
				if (1 < pointArray.Count)
				{
					do
					{
						Math.Point point = pointArray[pointIndex - 1];
						Math.Point value = pointArray[pointIndex];
						Math.Point source = (point + value) * 0.5;
						Math.Point normal = Math.Point.ZVector;
						Math.Point point2 = Plane.Project(Math.Point.Empty, normal, source);
						point2.Round();
						if (Calc.Round(explode2DSettings.Range.Left.X) < point2.X && point2.X < Calc.Round(explode2DSettings.Range.Right.X) && Calc.Round(explode2DSettings.Range.Bottom.Y) < point2.Y && point2.Y < Calc.Round(explode2DSettings.Range.Top.Y))
						{
							// The clone keeps every attribute and flag, and only the endpoints are
							// replaced.
							Line line = (Line)this.Clone();
							line.Shape.S = point;
							line.Shape.E = value;
							primitiveList.Add(line);
						}
						pointIndex++;
					}
					while (pointIndex < pointArray.Count);
				}
			}
			return primitiveList;
		}

		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			// Passes inside=true to DeleteRange, so pieces lying inside cuttingPoints are dropped
			// and the rest are returned.
			return this.DeleteRange(cuttingPoints, true);
		}

		/// <summary>
		/// Finds the XY crossings of the segment with the polygon (tolerance 0.001) and converts
		/// them to parameters along Shape. It sorts them, then walks the intervals starting from 0,
		/// classifying each interval by its midpoint. With crossings at 0.3 and 0.7, the intervals
		/// are [0,0.3], [0.3,0.7] and [0.7,1]. With inside=true and the middle interval inside the
		/// polygon, the first and last intervals are kept. With no crossings, the whole line
		/// becomes one interval.
		/// </summary>
		public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
		{
			PointArray pointArray = new PointArray();
			pointArray.Add(this.Shape.S);
			pointArray.Add(this.Shape.E);
			PointArray crossPointXY = rangePoints.GetCrossPointXY(true, pointArray, false, 0.001);
			List<double> list = new List<double>();
			foreach (Math.Point s in crossPointXY)
			{
				list.Add(this.Shape.GetProjectInterpolaterXY(s));
			}
			list.Sort();
			// Added after sorting, so the last interval always ends at parameter 1.0.
			list.Add(1.0);
			PrimitiveList value = new PrimitiveList();
			Math.Point s2 = this.Shape.S;
			double prevCut = 0.0;
			using (List<double>.Enumerator enumerator2 = list.GetEnumerator())
			{
				if (enumerator2.MoveNext())
				{
					do
					{
						double cutParam = enumerator2.Current;
						Math.Point point = this.Shape.Lerp(cutParam);
						Math.Point source = this.Shape.Lerp((cutParam + prevCut) * 0.5);
						SpatialResult spatialResult = rangePoints.SpatialXY(source);
						// An interval is kept if its midpoint lies on the boundary, or on the side
						// opposite the one being deleted.
						if ((spatialResult & SpatialResult.OnLine) != SpatialResult.Empty || (inside ? (spatialResult & SpatialResult.Out) != SpatialResult.Empty : (spatialResult & SpatialResult.In) != SpatialResult.Empty))
						{
							// New pieces copy only the pen fields and CGColor. Base-class flags
							// keep their defaults.
							Line line = new Line();
							line.Shape.S = s2;
							line.Shape.E = point;
							line.PenColor = this.PenColor;
							line.PenWidth = this.PenWidth;
							line.PenPattern = this.PenPattern;
							line.CGColor = this.CGColor;
							value.Add(line);
						}
						// Advances even when the piece was dropped, so the next piece starts at
						// this cut.
						s2 = point;
						prevCut = cutParam;
					}
					while (enumerator2.MoveNext());
				}
			}
			return value;
		}

		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Offers both endpoints, the midpoint and the segment itself as snap targets.
			searchPoints.AddPrimitivePoint(this.Shape.S, drawingSurface);
			searchPoints.AddPrimitivePoint(this.Shape.E, drawingSurface);
			Math.Point middle = this.Shape.Middle;
			searchPoints.AddPrimitivePoint(middle, drawingSurface);
			searchPoints.AddPrimitiveLine(this.Shape, drawingSurface);
		}

		public override void Move(Math.Point vector)
		{
			this.Shape.Move(vector);
		}

		public override void Rotate(ValleLia.Math.Matrix mat)
		{
			this.Shape.Rotate(mat);
		}

		/// <summary>
		/// Scales each coordinate about the origin independently, so non-uniform factors change
		/// both direction and length.
		/// </summary>
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			this.Shape.S.X = this.Shape.S.X * scaleX;
			this.Shape.S.Y = this.Shape.S.Y * scaleY;
			this.Shape.S.Z = this.Shape.S.Z * scaleZ;
			this.Shape.E.X = this.Shape.E.X * scaleX;
			this.Shape.E.Y = this.Shape.E.Y * scaleY;
			this.Shape.E.Z = this.Shape.E.Z * scaleZ;
		}

		public override void Scale(double scale)
		{
			this.Shape.Scale(scale);
		}

		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			this.Shape.Reverse(x, y, z);
		}

		/// <summary>
		/// Width, Height and Depth are the absolute Valvavan values of E−S with Vector, YVector and
		/// Normal. The centre is the midpoint moved back along Normal by half the depth.
		/// </summary>
		public override Box GetBoundingBox(Math.Point normal, Math.Point vector)
		{
			Box result = default(Box);
			result.Normal = normal;
			result.Vector = vector;
			result.Width = System.Math.Abs(Math.Point.Valvavan(this.Shape.E - this.Shape.S, result.Vector));
			Math.Point yVector = result.YVector;
			result.Height = System.Math.Abs(Math.Point.Valvavan(this.Shape.E - this.Shape.S, yVector));
			double boxDepth = System.Math.Abs(Math.Point.Valvavan(this.Shape.E - this.Shape.S, result.Normal));
			result.Depth = boxDepth;
			Math.Point source = result.Normal * boxDepth * 0.5;
			Math.Point source2 = (this.Shape.S + this.Shape.E) * 0.5 - source;
			result.Center = source2;
			return result;
		}

		/// <summary>
		/// A flat box whose width is the segment length, with zero height and depth, oriented along
		/// the segment with a normal perpendicular to it.
		/// </summary>
		public override Box GetBoundingBox()
		{
			Box result = default(Box);
			result.Width = this.Shape.Length();
			result.Height = 0.0;
			result.Depth = 0.0;
			Math.Point middle = this.Shape.Middle;
			result.Center = middle;
			Math.Point value = this.Shape.Vector.Vertical();
			result.Normal = value;
			Math.Point vector = this.Shape.Vector;
			result.Vector = vector;
			return result;
		}

		/// <summary>
		/// Applies matrix, then scale, then offset to both endpoints, and then orders the
		/// coordinates so that width and height are never negative. For example, S=(5,1) and
		/// E=(2,4) give X=2, Width=3, Y=1 and Height=3.
		/// </summary>
		public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			Math.Point ss = this.Shape.S;
			Math.Point e = this.Shape.E;
			if (drawingSurface != null)
			{
				ss.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				ss.op_MultiplicationAssignment(drawingSurface.TransformScale);
				ss.op_AdditionAssignment(drawingSurface.TransformOffset);
				e.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
				e.op_MultiplicationAssignment(drawingSurface.TransformScale);
				e.op_AdditionAssignment(drawingSurface.TransformOffset);
			}
			System.Drawing.RectangleF result = default(System.Drawing.RectangleF);
			double x = ss.X;
			double x2 = e.X;
			if (x > x2)
			{
				result.X = (float)x2;
				result.Width = (float)(ss.X - e.X);
			}
			else
			{
				result.X = (float)x;
				result.Width = (float)(e.X - ss.X);
			}
			double y = ss.Y;
			double y2 = e.Y;
			if (y > y2)
			{
				result.Y = (float)y2;
				result.Height = (float)(ss.Y - e.Y);
			}
			else
			{
				result.Y = (float)y;
				result.Height = (float)(e.Y - ss.Y);
			}
			return result;
		}

		/// <summary>
		/// Uses the same key suffixes that SetParameter reads back.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			short value = this.PenColor;
			parameter.SetValue<short>(targetName + "PenColor", value);
			value = this.PenWidth;
			parameter.SetValue<short>(targetName + "PenWidth", value);
			value = this.PenPattern;
			parameter.SetValue<short>(targetName + "PenPattern", value);
			uint value2 = this.CGColor;
			parameter.SetValue<uint>(targetName + "CGColor", value2);
			parameter.SetValue<Math.Point>(targetName + "S", this.Shape.S);
			parameter.SetValue<Math.Point>(targetName + "E", this.Shape.E);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);
			parameter.GetValue(targetName + "S", ref this.Shape.S);
			parameter.GetValue(targetName + "E", ref this.Shape.E);
		}

		/// <summary>
		/// Only the endpoints are exposed as parametric points.
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
			parameter.SetValue<Math.Point>(targetName + "S", this.Shape.S);
			parameter.SetValue<Math.Point>(targetName + "E", this.Shape.E);
		}

		/// <summary>
		/// Lines contribute no axis parameters.
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		public override short GetPenColor()
		{
			return this.PenColor;
		}

		public override short GetPenWidth()
		{
			return this.PenWidth;
		}

		public override short GetPenPattern()
		{
			return this.PenPattern;
		}

		/// <summary>
		/// The hatch getters return zero and the hatch setters ignore their input, because a line
		/// has no hatch.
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
			return this.CGColor;
		}

		public override void SetPenColor(short penColor)
		{
			this.PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth)
		{
			this.PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern)
		{
			this.PenPattern = penPattern;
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
			this.CGColor = cgColor;
		}

		public override Math.Point GetBasePoint()
		{
			Math.Point middle = this.Shape.Middle;
			GC.KeepAlive(this);
			return middle;
		}

		/// <summary>
		/// A crossing is reported only when the intersection with the s–e line also lies on this
		/// segment. The result is then passed through ProjectXY with s and e.
		/// </summary>
		public override PointArray GetCrossPointXY(Math.Point s, Math.Point e)
		{
			PointArray pointArray = new PointArray();
			Math.Point point = default(Math.Point);
			if (this.Shape.GetCrossPointXY(s, e, ref point) && this.Shape.IsOnLineXY(point))
			{
				pointArray.Add(point);
				pointArray = ValleLia.Math.Line.ProjectXY(s, e, pointArray);
			}
			return pointArray;
		}

		/// <summary>
		/// Two lines count as near when their midpoints are within epsilonPoint and their
		/// directions are parallel within epsilonAngle. Length is not compared, so segments of
		/// different length sharing a midpoint can match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			Line line = primitive as Line;
			if (line == null)
			{
				return false;
			}
			Math.Point middle = line.Shape.Middle;
			Math.Point point = this.Shape.Middle;
			if (!point.IsNear(middle, epsilonPoint))
			{
				return false;
			}
			Math.Point vector = line.Shape.Vector;
			return Math.Point.IsParallel(this.Shape.Vector, vector, epsilonAngle);
		}

		/// <summary>
		/// Applies the same epsilon to point, angle and size.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			return this.IsNear(primitive, epsilon, epsilon, epsilon);
		}
	}
}
