/*
 * Defines a planar regular polygon primitive: pen, hatch and shading-color fields plus a Polygon
 * shape holding center, normal, in-plane vector, radius and corner count. CreateMesh turns a shape
 * into a flat mesh or, with a gap, a closed prism, and the hidden-line output uses it. The draw,
 * hidden-line and 2D-explode paths each build an outline and an optional hatch resolved from
 * HatchStyle and HatchPitch. Draw and explode also build an optional paint fill, while shading
 * adds one line item in CGColor. Persistence, cloning, snapping, range deletion through a closed
 * Polyline, transforms, bounding box and near-equality complete the primitive.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
	[Serializable()]
	public partial class RegularPolygon : Primitive
	{
		/// <summary>
		/// Pen attributes are shared by outline, hatch and fill output; PenColor also colors hatch
		/// lines and paint, and Read uses it as a palette index when CGColor is absent.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;

		/// <summary>
		/// A HatchStyle of 0 means no hatch; otherwise style and pitch are resolved through
		/// Application.HatchStyles, and HatchWidth feeds GetDrawingHatchPenWidth for the hatch pen.
		/// </summary>
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;

		/// <summary>
		/// Color used by the shading output; when Read derives it, it holds the ARGB value of a
		/// palette entry.
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// Geometry of the polygon; get_Edge(i) yields corner i and get_EdgeLine(i) yields edge i.
		/// </summary>
		public Polygon Shape;

		public override bool Is2D => true;

		/// <summary>
		/// With gap 0 the mesh is the flat polygon; with a nonzero gap it is a closed prism
		/// reaching gap beyond the plane on each side. It changes shape's normal, center and radius
		/// in place before reading the corners.
		/// </summary>
		public static Math.Mesh CreateMesh(Polygon shape, double gap)
		{
			var shapeMesh = new Math.Mesh();
			if (gap == 0d)
			{
				// Returns an empty mesh when the plane is edge-on to Z or there are fewer than
				// three corners.
				if (!Calc.IsNearZero(shape.Normal.Z) && shape.Corners >= 3)
				{
					// Makes the normal point toward +Z before corners are generated from it.
					if (shape.Normal.Z < 0d) shape.Normal.Reverse();

					for (var i = 0; i < shape.Corners; i++)
					{
						var shapePoint = (PointF)shape.get_Edge(i);
						shapeMesh.AddVertex(shapePoint);
					}

					switch (shape.Corners)
					{
						// Faces take four indices, so a triangle repeats index 0 as its fourth.
						case 3:
							shapeMesh.AddFace(0, 1, 2, 0);
							break;
						case 4:
							shapeMesh.AddFace(0, 1, 2, 3);
							break;
						// With more than four corners, a center vertex is appended at index
						// Corners and the polygon is covered by a fan of quads, each spanning two
						// edges.
						default:
							var shapePointCenter = (PointF)shape.Center;
							shapeMesh.AddVertex(shapePointCenter);

							var sc = (short)shape.Corners;
							// For Corners 5 this gives (5,0,1,2), (5,2,3,4), then (5,4,0,0), where
							// out-of-range indices fall back to 0 and close the fan.
							for (var pp = 2; pp - 2 < shape.Corners; pp += 2)
							{
								short pp0 = (short)(pp - 2);
								short pp1 = (pp - 1) < shape.Corners ? (short)(pp - 1) : (short)0;
								short pp2 = pp < shape.Corners ? (short)pp : (short)0;
								shapeMesh.AddFace(sc, pp0, pp1, pp2);
							}
							break;
					}
				}
			}
			else
			{
				// This is half the central angle; growing the radius by gap/cos of it moves every
				// edge outward by gap. Example: square, ag 45°, cos ≈ 0.707, gap 1 → radius
				// +1.414.
				var ag = 360d / shape.Corners * 0.5d;
				var co = System.Math.Cos(Angle.ToRadian(ag));

				var gapShape = shape.Normal * gap;

				// Shifting the center back by Normal*gap and placing the second ring 2·gap along
				// the normal makes the prism span Normal*gap on both sides of the original plane.
				shape.Center.op_SubtractionAssignment(gapShape);
				shape.Radius += gap / co;

				// Vertex layout: 0..n−1 bottom ring, n..2n−1 top ring, 2n bottom center, 2n+1 top
				// center.
				for (var i = 0; i < shape.Corners; i++)
				{
					var shapePoint = (PointF)shape.get_Edge(i);
					shapeMesh.AddVertex(shapePoint);
				}
				for (var i = 0; i < shape.Corners; i++)
				{
					var shapePoint = shape.get_Edge(i) + (shape.Normal * gap * 2d);
					var shapePointPointF = (PointF)shapePoint;
					shapeMesh.AddVertex(shapePointPointF);
				}
				{
					var shapePoint = (PointF)shape.Center;

					shapeMesh.AddVertex(shapePoint);

					var shapeCenter = shape.Center + (shape.Normal * gap * 2d);
					var shapeCenterPoint = (PointF)shapeCenter;
					shapeMesh.AddVertex(shapeCenterPoint);
				}

				// Side quads join edge i to its copy on the top ring, and the last edge wraps to
				// corner 0; e.g. n=5, i=4 gives (4,0,5,9).
				for (var i = 0; i < shape.Corners; i++)
				{
					var ii = i + 1;
					int iii = ii < shape.Corners ? ii : 0;
					shapeMesh.AddFace((short)i, (short)iii, (short)(shape.Corners + iii), (short)(shape.Corners + i));
				}
				var sc = (short)(shape.Corners * 2);

				// The bottom fan lists its indices in a different order from the top fan, so the
				// two caps get opposite windings.
				if (shape.Corners > 4)
				{
					for (var iii = 2; iii - 2 < shape.Corners; iii += 2)
					{
						short pp0 = (short)(iii - 2);
						short pp1 = iii - 1 < shape.Corners ? (short)(iii - 1) : (short)0;
						short pp2 = iii < shape.Corners ? (short)iii : (short)0;
						shapeMesh.AddFace(pp1, pp0, sc, pp2);
					}
					// The top fan uses the top-center vertex and the top ring, and it wraps to
					// index n (top corner 0) instead of 0.
					sc = (short)(shape.Corners * 2 + 1);

					for (var ii = 0; ii < shape.Corners; ii += 2)
					{
						short pp0 = (short)(shape.Corners + ii);
						short pp1 = ii + 2 - 1 < shape.Corners ? (short)(shape.Corners + ii + 1) : (short)shape.Corners;
						var pp2 = ii + 2 < shape.Corners ? (short)(shape.Corners + ii + 2) : (short)shape.Corners;
						shapeMesh.AddFace(sc, pp0, pp1, pp2);
					}
				}
				else if (shape.Corners == 4)
				{
					// Square caps use the four ring corners directly, with the bottom in reverse
					// order.
					shapeMesh.AddFace(2, 1, 0, 3);
					shapeMesh.AddFace(4, 5, 6, 7);
				}
				else
				{
					// Remaining counts are treated as triangles, and each cap repeats its last
					// index.
					shapeMesh.AddFace(2, 1, 0, 0);
					shapeMesh.AddFace(3, 4, 5, 5);
				}
			}
			return shapeMesh;
		}
		/// <summary>
		/// Clone relies on Copy, so one list of copied fields serves both.
		/// </summary>
		public override Primitive Clone()
		{
			var result = new RegularPolygon();
			result.Copy(this);
			return result;
		}
		public override void Copy(Primitive sourcePrimitive)
		{
			// Base state is copied for any source, and the polygon fields only when the source is
			// also a RegularPolygon.
			base.Copy(sourcePrimitive);
			if (sourcePrimitive is RegularPolygon _RegularPolygon)
			{
				PenColor = _RegularPolygon.PenColor;
				PenWidth = _RegularPolygon.PenWidth;
				PenPattern = _RegularPolygon.PenPattern;
				HatchStyle = _RegularPolygon.HatchStyle;
				HatchPitch = _RegularPolygon.HatchPitch;
				HatchWidth = _RegularPolygon.HatchWidth;
				CGColor = _RegularPolygon.CGColor;
				Shape = _RegularPolygon.Shape;
			}
		}
		public override void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);

			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);

			// When the CGColor key cannot be read, the color comes from the palette entry at
			// PenColor as ARGB, or is 0 if that index is not enabled.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				int penColor = PenColor;
				if (Application.Colors.IsEnableIndex(penColor))
					CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
				else
					CGColor = 0;
			}

			reader.ReadVector(key + "Normal", ref Shape.Normal);
			reader.ReadVector(key + "Vector", ref Shape.Vector);
			reader.ReadPoint(key + "Center", ref Shape.Center);
			reader.ReadDouble(key + "Radius", ref Shape.Radius);
			reader.ReadInt32(key + "Corners", ref Shape.Corners);
		}
		/// <summary>
		/// Writes under the same key names Read uses, so a written polygon reads back with CGColor
		/// present and needs no palette fallback.
		/// </summary>
		public override void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			short penColor = PenColor; writer.WriteInt16(key + "PenColor", penColor);
			short penWidth = PenWidth; writer.WriteInt16(key + "PenWidth", penWidth);
			short penPattern = PenPattern; writer.WriteInt16(key + "PenPattern", penPattern);

			short hatchStyle = HatchStyle; writer.WriteInt16(key + "HatchStyle", hatchStyle);
			float hatchPitch = HatchPitch; writer.WriteSingle(key + "HatchPitch", hatchPitch);
			short hatchWidth = HatchWidth; writer.WriteInt16(key + "HatchWidth", hatchWidth);

			uint cgColor = CGColor; writer.WriteUInt32(key + "CGColor", cgColor);

			writer.WriteVector(key + "Normal", Shape.Normal);
			writer.WriteVector(key + "Vector", Shape.Vector);
			writer.WritePoint(key + "Center", Shape.Center);
			double radius = Shape.Radius; writer.WriteDouble(key + "Radius", radius);
			int corners = Shape.Corners; writer.WriteInt32(key + "Corners", corners);
		}

		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// When a surface is given, its transform matrix and scale are applied to this working
			// shape, and all drawing below uses it.
			var shapeMatrix = Shape;
			if (drawingSurface != null)
			{
				Matrix _Matrix = drawingSurface.TransformMatrix;

				shapeMatrix.op_MultiplicationAssignment(_Matrix);
				shapeMatrix.op_MultiplicationAssignment(drawingSurface.TransformScale);
			}
			if (!NoneShowPart)
			{
				// The outline is emitted before hidden-line processing finishes, and afterwards
				// only if the primitive is exempt from hidden-line removal or is drawn hidden.
				if ((!drawEntity.FinishedHiddenLine) || (HL_NoneHiddenLine || HideShowPart))
				{
					var drawItem = new GdiItem();
					drawItem.Hide = HideShowPart;
					drawItem.PenColor = PenColor;
					drawItem.PenWidth = PenWidth;
					drawItem.PenPattern = PenPattern;
					drawItem.AddPolygon(shapeMatrix);
					drawEntity.AddGdiItem(drawItem);

					var hatchStyle = HatchStyle;
					// Hatch lines use PenColor, pattern 1 and a width from
					// GetDrawingHatchPenWidth; a null style handle skips them.
					if (hatchStyle != 0)
					{
						var hatchPitch = HatchPitch;
						var hatchStyleHandle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (!(hatchStyleHandle is null))
						{
							drawItem = new GdiItem();
							drawItem.Hide = HideShowPart;
							drawItem.PenColor = PenColor;
							drawItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleHandle, HatchWidth);
							drawItem.PenPattern = 1;
							drawItem.AddHatch(shapeMatrix, hatchStyleHandle);
							drawEntity.AddGdiItem(drawItem);
						}
					}
				}
			}
			if (ShowPaint)
			{
				if (!drawEntity.NonePaint)
				{
					// Paint is skipped when the transformed normal has near-zero Z, that is, when
					// the polygon is seen edge-on.
					if (!Calc.IsNearZero(shapeMatrix.Normal.Z))
					{
						var fillItem = new FillItem();
						fillItem.PenColor = PenColor;
						fillItem.Alpha = AlphaPaint;
						fillItem.Always = AlwaysPaint;
						fillItem.AddPolygon(shapeMatrix);
						drawEntity.AddFillItem(fillItem);
					}
				}
			}
		}
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			var shapeMatrix = Shape;
			if (drawingSurface != null)
			{
				Matrix _Matrix = drawingSurface.TransformMatrix;

				shapeMatrix.op_MultiplicationAssignment(_Matrix);
				shapeMatrix.op_MultiplicationAssignment(drawingSurface.TransformScale);
			}
			var hiddenItem = new HiddenEntityItem();
			hiddenItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			hiddenItem.Insulation = InsulationMesh;
			hiddenItem.CrossLinePenColor = PenColor;
			hiddenItem.CrossLinePenWidth = PenWidth;
			hiddenItem.CrossLinePenPattern = PenPattern;

			// One flat mesh, with back faces and unused vertices removed, goes into each of the
			// three mesh lists below.
			var shapeMesh = CreateMesh(shapeMatrix, 0d);
			shapeMesh.DeleteBackFace();
			shapeMesh.PurgeVertex();

			if (!NoneShowPart && !HideShowPart)
			{
				// Hidden lines for outline and hatch are added only for shown, non-hidden parts
				// that take part in hidden-line removal, and only before that pass has finished.
				if ((!HL_NoneHiddenLine) && !hiddenEntity.FinishedHiddenLine)
				{
					var hiddenLine = new HiddenLine();
					hiddenLine.PenColor = PenColor;
					hiddenLine.PenWidth = PenWidth;
					hiddenLine.PenPattern = PenPattern;
					hiddenLine.AddPolygon(shapeMatrix);
					hiddenItem.HiddenLines.Add(hiddenLine);
					var hatchStyle = HatchStyle;
					if (hatchStyle != 0)
					{
						var hatchPitch = HatchPitch;
						var hatchStyleHandle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (!(hatchStyleHandle is null))
						{
							hiddenLine = new HiddenLine();
							hiddenLine.PenColor = PenColor;
							hiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleHandle, HatchWidth);
							hiddenLine.PenPattern = 1;
							hiddenLine.AddHatch(shapeMatrix, hatchStyleHandle);
							hiddenItem.HiddenLines.Add(hiddenLine);
						}
					}
				}
			}
			if (!HL_NoneHideMesh)
			{
				if (!HL_NoneGapHideMesh)
				{
					// For each edge i→i+1, with the last edge wrapping to corner 0, GetGapRange
					// fills the reused four-point buffer, and the quad is added when it returns
					// true.
					if (hiddenEntity.Gap > 0)
					{
						var shapePoints = new PointF[4];
						var shapeGapMesh = new Math.Mesh();

						for (var i = 0; i < shapeMatrix.Corners; i++)
						{
							var ii = i + 1;
							int iii = (i + 1 == shapeMatrix.Corners) ? 0 : ii;
							var ep = (PointF)shapeMatrix.get_Edge(iii);

							if (Line.GetGapRange((PointF)shapeMatrix.get_Edge(i), ep, hiddenEntity.Gap, shapePoints))
							{
								shapeGapMesh.AddVertexAndFace(shapePoints);
							}
						}
						hiddenItem.GapHideMeshes.Add(shapeGapMesh);
					}
				}
			}
			if (!HL_NoneCrossLineMesh)
			{
				hiddenItem.CrossLineMeshes.Add(shapeMesh);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				hiddenItem.HideMeshesInEntity.Add(shapeMesh);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				hiddenItem.CrossLineMeshesInEntity.Add(shapeMesh);
			}
			hiddenEntity.Add(hiddenItem);
		}
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			if (!NoneShowPart && !HideShowPart)
			{
				// Shading receives one line item for the untransformed Shape in CGColor, only for
				// a shown, non-hidden part.
				var shadingLineItem = new ShadingLineItem();
				shadingLineItem.Color = CGColor;
				shadingLineItem.AlphaType = ShadingAlphaType;
				shadingLineItem.AddPrimitive(Shape);
				shadingEntity.Add(shadingLineItem);
			}
		}
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			var result = new PrimitiveList();
			Box boundingBox = GetBoundingBox();
			// The bounding box is checked first, and an Inside result is refined by intersecting
			// the exact shape with the range; any final result other than Intersect or Inside
			// returns an empty list.
			Math.Rectangle.ContainsRes containsRes = explode2DSettings.Range.Contains3D(boundingBox);
			if (containsRes == Math.Rectangle.ContainsRes.Inside)
			{
				containsRes = explode2DSettings.Range.Intersect3D(Shape, null);
			}
			// On Intersect the polygon itself is added unchanged, together with its hatch and
			// paint primitives.
			if (containsRes == Math.Rectangle.ContainsRes.Intersect)
			{
				if (!NoneShowPart && !HideShowPart)
				{
					if (!explode2DSettings.PaintOnly)
					{
						// Outline and hatch are emitted unless hidden-line processing is finished
						// and the primitive is not exempt from it.
						if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
						{
							result.Add(this);
							var hatchStyle = HatchStyle;
							if (hatchStyle != 0)
							{
								var hatchPitch = HatchPitch;
								var hatchStyleHandle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
								if (!(hatchStyleHandle is null))
								{
									PrimitiveCreator hatchCreator = new PrimitiveCreator();
									hatchCreator.PenColor = PenColor;
									hatchCreator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleHandle, HatchWidth);
									hatchCreator.PenPattern = 1;
									hatchCreator.AddHatch(Shape, hatchStyleHandle);
									foreach (Primitive primitive in hatchCreator.List)
									{
										result.Add(primitive);
									}
								}
							}
						}
					}
				}
				// Paint needs ShowPaint; under NonePaint it is kept only with AlwaysPaint, and
				// under PaintOnly it is dropped when AlwaysPaint is set.
				if (ShowPaint && ((!explode2DSettings.NonePaint) || AlwaysPaint) && ((!explode2DSettings.PaintOnly) || !AlwaysPaint))
				{
					PrimitiveCreator paintCreator = new PrimitiveCreator();
					paintCreator.PenColor = PenColor;
					paintCreator.AlphaPaint = AlphaPaint;
					paintCreator.AlwaysPaint = AlwaysPaint;
					paintCreator.AddPaint(Shape);
					foreach (Primitive primitive in paintCreator.List)
					{
						result.Add(primitive);
					}
				}
			}
			else if (containsRes == Math.Rectangle.ContainsRes.Inside)
			{
				if (!NoneShowPart && !HideShowPart)
				{
					if (!explode2DSettings.PaintOnly)
					{
						if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
						{
							// On Inside each edge becomes a Line with the same pen and hidden-line
							// flag and is exploded again with the same settings; hatch and paint
							// primitives are exploded the same way.
							for (var i = 0; i < Shape.Corners; i++)
							{
								var line = new Line();
								line.PenColor = PenColor;
								line.PenWidth = PenWidth;
								line.PenPattern = PenPattern;
								Math.Line shapeLine = Shape.get_EdgeLine(i);
								line.Shape.S = shapeLine.S;
								line.Shape.E = shapeLine.E;
								line.HL_NoneHiddenLine = HL_NoneHiddenLine;
								result.AddRange(line.Explode2D(explode2DSettings, null));
							}
							var hatchStyle = HatchStyle;
							if (hatchStyle != 0)
							{
								var hatchPitch = HatchPitch;
								var hatchStyleHandle = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
								if (!(hatchStyleHandle is null))
								{
									PrimitiveCreator hatchCreator = new PrimitiveCreator();
									hatchCreator.PenColor = PenColor;
									hatchCreator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleHandle, HatchWidth);
									hatchCreator.PenPattern = 1;
									hatchCreator.AddHatch(Shape, hatchStyleHandle);
									foreach (Primitive primitive in hatchCreator.List)
									{
										primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
										result.AddRange(primitive.Explode2D(explode2DSettings, null));
									}
								}
							}
						}
					}
				}
				if (ShowPaint)
				{
					if ((!explode2DSettings.NonePaint) || AlwaysPaint)
					{
						if ((!explode2DSettings.PaintOnly) || !AlwaysPaint)
						{
							PrimitiveCreator paintCreator = new PrimitiveCreator();
							paintCreator.PenColor = PenColor;
							paintCreator.AlphaPaint = AlphaPaint;
							paintCreator.AlwaysPaint = AlwaysPaint;
							paintCreator.AddPaint(Shape);
							foreach (Primitive primitive in paintCreator.List)
							{
								result.AddRange(primitive.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}
			return result;
		}
		public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
		{
			return DeleteRange(cuttingPoints, true);
		}
		public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
		{
			// The polygon becomes a closed Polyline over its corner points with the same pen and
			// CGColor, and the range deletion is done by that polyline.
			var polyline = new Polyline();
			polyline.PenColor = PenColor;
			polyline.PenWidth = PenWidth;
			polyline.PenPattern = PenPattern;
			polyline.CGColor = CGColor;
			polyline.Closed = true;
			polyline.Points.Add(Shape.GetEdgePointArray());
			PrimitiveList result = polyline.DeleteRange(rangePoints, inside);
			// KeepAlive keeps this instance reachable until the delegated call has returned.
			GC.KeepAlive(this);
			return result;
		}
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Snap candidates are the center, every corner, every edge midpoint and every edge as
			// a line; nothing is added when Corners is zero or less.
			if (Shape.Corners > 0)
			{
				// center point
				searchPoints.AddPrimitivePoint(Shape.Center, drawingSurface);

				// end points
				for (var i = 0; i < Shape.Corners; i++)
				{
					Math.Point p = Shape.get_Edge(i);
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}

				// mid points
				for (var i = 0; i < Shape.Corners; i++)
				{
					Math.Line l = Shape.get_EdgeLine(i);
					Math.Point p = l.Middle;
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}

				// lines
				for (var i = 0; i < Shape.Corners; i++)
				{
					Math.Line p = Shape.get_EdgeLine(i);
					searchPoints.AddPrimitiveLine(p, drawingSurface);
				}
			}
		}
		public override void Move(Math.Point vector)
		{
			Shape.Move(vector);
		}
		public override void Rotate(Matrix mat)
		{
			Shape.Rotate(mat);
		}
		public override void Scale(double scaleX, double scaleY, double scaleZ)
		{
			Shape.Center.Scale(scaleX, scaleY, scaleZ);
			// The center is scaled per axis, but the radius only by the factor of the axis whose
			// Vector component is near 1; e.g. Vector (1,0,0) with scales (2,3,1) gives radius ×2.
			// Any other Vector leaves the radius unchanged, and Normal and Vector are not touched.
			if (Calc.IsNearValue(Shape.Vector.X, 1d))
			{
				Shape.Radius *= scaleX;
			}
			else if (Calc.IsNearValue(Shape.Vector.Y, 1d))
			{
				Shape.Radius *= scaleY;
			}
			else if (Calc.IsNearValue(Shape.Vector.Z, 1d))
			{
				Shape.Radius *= scaleZ;
			}
		}
		public override void Scale(double scale)
		{
			Shape.Scale(scale);
		}
		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
		{
			Shape.Reverse(x, y, z);
		}
		public override Box GetBoundingBox()
		{
			// Corners are rotated into the plane's own frame, and the first and last entries of
			// the two arrays are taken as the X and Y extremes.
			Matrix rotMat = Matrix.ToPlane(Shape.Normal, Shape.Vector);
			var point = new PointArray();
			var point0 = new PointArray();
			for (var i = 0; i < Shape.Corners; i++)
			{
				Math.Point shapePoint = Shape.get_Edge(i) * rotMat;
				point.AddXSort(shapePoint);
				point0.AddYSort(shapePoint);
			}
			// The center starts at corner 0 and adds half of each extreme's offset from it along
			// Vector and YVector, which lands on the midpoint; e.g. X extremes −1 and 3 with
			// corner 0 at 3 give 3 + (−2) + 0 = 1.
			Math.Point rotatedEdge = Shape.get_Edge(0) * rotMat;
			return new Box()
			{
				Normal = Shape.Normal,
				Vector = Shape.Vector,
				Width = System.Math.Abs(point[0].X - point[point.Count - 1].X),
				Height = System.Math.Abs(point0[0].Y - point0[point0.Count - 1].Y),
				Depth = 0,
				Center =
				Shape.get_Edge(0)
				+ (Shape.Vector * ((point[0].X - rotatedEdge.X) * 0.5d))
				+ (Shape.Vector * ((point[point.Count - 1].X - rotatedEdge.X) * 0.5d))
				+ (Shape.YVector * ((point0[0].Y - rotatedEdge.Y) * 0.5d))
				+ (Shape.YVector * ((point0[point0.Count - 1].Y - rotatedEdge.Y) * 0.5d)),
			};
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
		{
			// Two polygons are near only if the other is a RegularPolygon with the same corner
			// count, its center lies within epsilonPoint, and normals and vectors are parallel
			// within epsilonAngle. The radius must also lie within epsilonSize.
			if (!(primitive is RegularPolygon _RegularPolygon)) return false;
			if (Shape.Corners != _RegularPolygon.Shape.Corners) return false;
			if (!Shape.Center.IsNear(_RegularPolygon.Shape.Center, epsilonPoint)) return false;
			if (!Math.Point.IsParallel(Shape.Normal, _RegularPolygon.Shape.Normal, epsilonAngle)) return false;
			if (!Math.Point.IsParallel(Shape.Vector, _RegularPolygon.Shape.Vector, epsilonAngle)) return false;
			return Calc.IsNearValue(Shape.Radius, _RegularPolygon.Shape.Radius, epsilonSize);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// One epsilon serves as the point, angle and size tolerance.
			return IsNear(primitive, epsilon, epsilon, epsilon);
		}
	}
}
