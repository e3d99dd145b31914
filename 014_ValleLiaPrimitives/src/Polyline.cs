/*
 * Models a drawable polyline as an ordered point list that may be closed, with pen, hatch and
 * shading colour attributes. The same point list and the Closed flag feed every operation. They
 * are saved and restored through key-prefixed dictionaries and parameter sets. They are turned
 * into draw, hidden-line and shading items, and they are clipped or split into new open polylines
 * by Explode2D and DeleteRange. Closed changes behaviour throughout: it adds the segment from the
 * last point back to the first, and it is the gate for hatch and paint output.
 */
namespace ValleLia.Primitives
{
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    [Serializable]
    public class Polyline : Primitive
    {
        /// <summary>
        /// The vertex list behind Points. It is created once and never replaced: Copy and Read
        /// clear and refill it, so callers holding the Points reference see the new contents.
        /// </summary>
        private PointArray pointArray = new PointArray();
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        /// <summary>
        /// The colour used for shading output, as packed ARGB when Read derives it from the pen
        /// colour palette; 0 when no palette entry is enabled.
        /// </summary>
        public uint CGColor;
        /// <summary>
        /// When true, every consumer treats the path as having an extra segment from the last point
        /// to the first, and only then are hatch and paint produced.
        /// </summary>
        public bool Closed;

        /// <summary>
        /// Returns the live list, not a copy, so edits through it change this primitive directly.
        /// </summary>
        public PointArray Points
        {
            get
            {
                return this.pointArray;
            }
        }        
        /// <summary>
        /// Sums the distances between consecutive points, plus the closing segment when Closed. For
        /// (0,0),(3,0),(3,4) the open length is 3+4=7, and the closed length adds 5 for 12. Fewer
        /// than two points give 0.
        /// </summary>
        public double Length
        {
            get
            {
                int index;
                double totalLength = 0.0;
				index = 1;
				ValleLia.Math.Point p, s, t;
				if (1 < this.pointArray.Count)
				{
					do
					{
						s = this.pointArray[index];
						ValleLia.Math.Point v = this.pointArray[index - 1];
						totalLength = v.Distance(s) + totalLength;
						index = index + 1;
					} while (index < this.pointArray.Count);
				}

				if (this.Closed && this.pointArray.Count > 1)
                {
                    p = this.pointArray[0];
					var count = this.pointArray.Count - 1;
                    t = this.pointArray[count];
                    totalLength = t.Distance(p) + totalLength;
                }
                GC.KeepAlive(this);
                return totalLength;
            }
        }

        /// <summary>
        /// Delegates to the point list's own centre computation; GetBasePoint returns this value
        /// too.
        /// </summary>
        public ValleLia.Math.Point CenterPoint
        {
            get
            {
                ValleLia.Math.Point centerPoint = this.pointArray.CenterPoint;
                GC.KeepAlive(this);
                return centerPoint;
            }
        }

        /// <summary>
        /// Fills line with segment index, from point index to index+1, and returns true. The last
        /// index is the closing segment back to point 0 and exists only when Closed. With three
        /// points, an open polyline yields segments 0 and 1 and a closed one yields 0, 1 and 2.
        /// Out-of-range indices or fewer than two points return false and leave line unchanged,
        /// which lets callers loop until false.
        /// </summary>
        public bool GetLine(int index, ref ValleLia.Math.Line line)
        {
            if ((index >= 0) && (index < this.pointArray.Count) && (this.pointArray.Count > 1))
            {
                ValleLia.Math.Point point;
                if (index == (this.pointArray.Count - 1))
                {
                    if (!this.Closed)
                    {
                        return false;
                    }
					ValleLia.Math.Point p, e;
					p = this.pointArray[index];
					line.S = p;
					e = this.pointArray[0];
					line.E = e;
				}
                else
                {
					point = this.pointArray[index];
					line.S = point;
					ValleLia.Math.Point a;
					a = this.pointArray[index + 1];
					line.E = a;
				}
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        public override bool Is2D
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds an empty Polyline and runs Copy, so the clone gets its own point list filled from
        /// this one.
        /// </summary>
        public override Primitive Clone()
        {
            Polyline polyline = new Polyline();
            polyline.Copy(this);
            return polyline;
        }

        /// <summary>
        /// Copies the base attributes first. The polyline fields and points follow only when the
        /// source is a Polyline, so any other source leaves this object's points and pen fields as
        /// they were. The points are cleared before appending, so none of the old vertices survive.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            if (sourcePrimitive is Polyline)
            {
                Polyline polyline = (Polyline)sourcePrimitive;
                this.PenColor = polyline.PenColor;
                this.PenWidth = polyline.PenWidth;
                this.PenPattern = polyline.PenPattern;
                this.HatchStyle = polyline.HatchStyle;
                this.HatchPitch = polyline.HatchPitch;
                this.HatchWidth = polyline.HatchWidth;
                this.CGColor = polyline.CGColor;
                this.Closed = polyline.Closed;
                this.pointArray.Clear();
                this.pointArray.Add(polyline.pointArray);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads each field under key plus the field name, the inverse of Write; the key layout
        /// must stay in step with Write.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // If the CGColor key cannot be read, the shading colour is derived from the pen
            // colour's palette entry as ARGB, or set to 0 when that palette index is not enabled.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                int penColor = this.PenColor;
                if (Application.Colors.IsEnableIndex(penColor))
                {
                    penColor = this.PenColor;
                    this.CGColor = (uint)Application.Colors[penColor].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0;
                }
            }
            reader.ReadBoolean(key + "Closed", ref this.Closed);
            // Points are stored under key + "Point." + index, with the number of points under
            // "Count".
            string path = key + "Point.";
            this.pointArray.Clear();
            // Starts at 0, so if the count key leaves it untouched, no points are read and the
            // list stays empty.
            int pointCount = 0;
            reader.ReadInt32(path + "Count", ref pointCount);
            this.pointArray.Capacity = pointCount;
            ValleLia.Math.Point point = new ValleLia.Math.Point();
			int pointIndex = 0;
            if (0 < pointCount)
            {
                do
                {
                    reader.ReadPoint(path + pointIndex.ToString(), ref point);
                    this.pointArray.Add(point);
                    pointIndex = pointIndex + 1;
                }
                while (pointIndex < pointCount);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes every field in the same key layout that Read expects, including all points under
        /// key + "Point." + index.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
			writer.WriteInt16(key + "PenColor", this.PenColor);
            writer.WriteInt16(key + "PenWidth", this.PenWidth);
            writer.WriteInt16(key + "PenPattern", this.PenPattern);
            writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
            writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
            writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
            writer.WriteUInt32(key + "CGColor", this.CGColor);
            writer.WriteBoolean(key + "Closed", this.Closed);
            string path = key + "Point.";
            writer.WriteInt32(path + "Count", this.pointArray.Count);
			
			int index;
			index = 0;
			ValleLia.Math.Point e;
			if (0 < this.pointArray.Count)
			{
				do
				{
					e = this.pointArray[index];
					writer.WritePoint(path + index, e);
					index = index + 1;
				} while (index < this.pointArray.Count);
			}

			GC.KeepAlive(this);
        }

        /// <summary>
        /// Queues the outline, optional hatch and optional fill for drawing. When a surface is
        /// given, each point is multiplied by its transform matrix and then its scale; with no
        /// surface, the raw points are used.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            GdiItem item;
            FillItem item2;
            PointArray points = new PointArray();
            if (drawingSurface != null)
            {
                int index = 0;
				if (0 < this.pointArray.Count)
				{
					do
					{
						ValleLia.Math.Point v;
						Matrix m = drawingSurface.TransformMatrix;
						v = this.pointArray[index] * m * drawingSurface.TransformScale;
						points.Add(v);
						index = index + 1;
					} while (index < this.pointArray.Count);
				}
			}
            else
            {
                points.Add(this.pointArray);
            }
            // The outline is skipped for NoneShowPart. Once hidden-line processing has finished,
            // it is emitted only for parts marked HL_NoneHiddenLine or HideShowPart, which are
            // drawn directly.
            if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || (this.HL_NoneHiddenLine || this.HideShowPart)))
            {
                item = new GdiItem();
                item.Hide = this.HideShowPart;
                item.EraseBackground = this.EraseBackground;
                item.PenColor = this.PenColor;
                item.PenWidth = this.PenWidth;
                item.PenPattern = this.PenPattern;
                item.AddPolyline(points, this.Closed);
                drawEntity.AddGdiItem(item);
                // Hatch needs a closed outline, a nonzero style index and a style that the pitch
                // resolves to. It is drawn with pattern 1 and a width from
                // GetDrawingHatchPenWidth.
                if (this.Closed)
                {
                    short index = this.HatchStyle;
                    if (index != 0)
                    {
                        float hatchPitch = this.HatchPitch;
                        HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(index, hatchPitch);
                        if (hatchStyle != null)
                        {
                            item = new GdiItem();
                            item.Hide = this.HideShowPart;
                            item.EraseBackground = this.EraseBackground;
                            item.PenColor = this.PenColor;
                            item.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                            item.PenPattern = 1;
                            item.AddHatch(points, hatchStyle);
                            drawEntity.AddGdiItem(item);
                        }
                    }
                }
            }
            // Fill is added only for closed polylines whose paint is shown and when the entity
            // does not suppress painting. It reuses the pen colour.
            if (this.ShowPaint && !drawEntity.NonePaint && this.Closed)
            {
                item2 = new FillItem();
                item2.PenColor = this.PenColor;
                item2.Alpha = this.AlphaPaint;
                item2.Always = this.AlwaysPaint;
                item2.AddPolyline(points);
                drawEntity.AddFillItem(item2);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a hidden-line entry from the same transformed points as drawing. The entry is
        /// added to hiddenEntity on every call, even when it ends up with no lines and no gap
        /// meshes.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            HiddenEntityItem item;
            PointArray array = new PointArray();
			int segmentIndex;
            if (drawingSurface != null)
            {
                int index = 0;
				if (index < this.pointArray.Count)
				{
					do
					{
						ValleLia.Math.Point v;
						Matrix m = drawingSurface.TransformMatrix;
						v = this.pointArray[index] * m * drawingSurface.TransformScale;
						array.Add(v);
						index = index + 1;
					} while (index < this.pointArray.Count);
				}
			}
            else
            {
                array.Add(this.pointArray);
            }
            item = new HiddenEntityItem();
            item.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
            item.Insulation = this.InsulationMesh;
            item.CrossLinePenColor = this.PenColor;
            item.CrossLinePenWidth = this.PenWidth;
            item.CrossLinePenPattern = this.PenPattern;
            // Outline and hatch lines go into hidden-line processing only for parts that are
            // shown, not hidden, not excluded from hidden lines and not yet finished.
            if (!this.NoneShowPart && (!this.HideShowPart && (!this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)))
            {
                ValleLia.Drawing.HiddenLine item2 = new ValleLia.Drawing.HiddenLine();
                item2.PenColor = this.PenColor;
                item2.PenWidth = this.PenWidth;
                item2.PenPattern = this.PenPattern;
                item2.AddPolyline(array, this.Closed);
                item.HiddenLines.Add(item2);
                if (this.Closed)
                {
                    short index = this.HatchStyle;
                    if (index != 0)
                    {
                        float hatchPitch = this.HatchPitch;
                        HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(index, hatchPitch);
                        if (hatchStyle != null)
                        {
                            item2 = new ValleLia.Drawing.HiddenLine();
                            item2.PenColor = this.PenColor;
                            item2.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                            item2.PenPattern = 1;
                            item2.AddHatch(array, hatchStyle);
                            item.HiddenLines.Add(item2);
                        }
                    }
                }
            }
            // For a positive gap, each segment contributes the quad that GetGapRange returns to
            // one mesh. The mesh is added even if no segment produced a face.
            if ((!this.HL_NoneHideMesh && !this.HL_NoneGapHideMesh) && (hiddenEntity.Gap > 0f))
            {
                PointF[] rangePoints = new PointF[4];
                ValleLia.Math.Mesh item3 = new ValleLia.Math.Mesh();
                segmentIndex = 0;
                if (segmentIndex < array.Count)
                {
                    // With three points, an open polyline stops after segment 1-2, while a closed
                    // one wraps nextIndex to 0 and also adds segment 2-0.
                    do
                    {
                        PointF tf3;
                        int nextIndex = segmentIndex + 1;
                        if ((segmentIndex + 1) >= array.Count)
                        {
                            if (!this.Closed)
                            {
                                break;
                            }
                            nextIndex = 0;
                        }
                        tf3 = (PointF)array[nextIndex];
                        if (Line.GetGapRange((PointF)array[segmentIndex], tf3, hiddenEntity.Gap, rangePoints))
                        {
                            item3.AddVertexAndFace(rangePoints);
                        }
                        segmentIndex++;
                    } while (segmentIndex < array.Count);
                }
                item.GapHideMeshes.Add(item3);
            }
			hiddenEntity.Add(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds one shading line item coloured by CGColor, using the untransformed points, unless
        /// the part is hidden or not shown.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            if (!this.NoneShowPart && !this.HideShowPart)
            {
                ShadingLineItem item = new ShadingLineItem();
                item.Color = this.CGColor;
                item.AlphaType = this.ShadingAlphaType;
                item.AddPrimitive(this.pointArray, this.Closed);
                shadingEntity.Add(item);
                GC.KeepAlive(this);
            }
        }

		/// <summary>
		/// Clips this polyline against the explode range. The bounding box is tested first; when it
		/// only intersects, the path is intersected with the range into pa and res is replaced by
		/// that result. Only Outside and Intersect produce output, and any other result returns an
		/// empty list.
		/// </summary>
		public override ValleLia.Primitives.PrimitiveList Explode2D(Explode2DSettings explode2DSettings, ValleLia.Drawing.EnvelopeData envelopeData)
		{
			ValleLia.Primitives.PrimitiveList list = new ValleLia.Primitives.PrimitiveList();
			ValleLia.Math.PointArray pa = new ValleLia.Math.PointArray();
			ValleLia.Math.Rectangle.ContainsRes res = ValleLia.Math.Rectangle.ContainsRes.None;
			res = explode2DSettings.Range.Contains3D(GetBoundingBox());
			if (res == ValleLia.Math.Rectangle.ContainsRes.Intersect)
			{
				ValleLia.Math.PointArray pa2 = new ValleLia.Math.PointArray();
				pa2.Add(this.pointArray);
				// Repeating the first point makes the closing segment part of the intersected
				// path.
				if (this.Closed)
				{
					pa2.Add(this.pointArray[0]);
				}
				res = explode2DSettings.Range.Intersect3D(pa2, pa);
			}
			// Here the polyline itself, not a copy, goes into the list unchanged, together with
			// fresh hatch and paint primitives built from its points.
			if (res == ValleLia.Math.Rectangle.ContainsRes.Outside)
			{
				if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly)
				{
					if (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)
					{
						list.Add(this);
						if (this.Closed)
						{
							short index = this.HatchStyle;
							if (index != 0)
							{
								float hatchPitch = this.HatchPitch;
								ValleLia.Tools.HatchStyle style = ValleLia.Application.HatchStyles.GetHatchStyle(index, hatchPitch);
								if (style != null)
								{
									ValleLia.Primitives.PrimitiveCreator creator2 = new ValleLia.Primitives.PrimitiveCreator();
									creator2.PenColor = this.PenColor;
									creator2.PenWidth = (short)ValleLia.Primitives.Primitive.GetDrawingHatchPenWidth(style, this.HatchWidth);
									creator2.PenPattern = 1;
									creator2.AddHatch(this.pointArray, style);
									foreach (ValleLia.Primitives.Primitive local2 in creator2.List)
									{
										list.Add(local2);
									}
								}
							}
						}
					}
				}
				// Paint requires ShowPaint and Closed, and either no NonePaint or AlwaysPaint.
				// When PaintOnly is set, polylines with AlwaysPaint are excluded.
				if (this.ShowPaint && ((!explode2DSettings.NonePaint || this.AlwaysPaint) && ((!explode2DSettings.PaintOnly || !this.AlwaysPaint) && this.Closed)))
				{
					ValleLia.Primitives.PrimitiveCreator creator = new ValleLia.Primitives.PrimitiveCreator();
					creator.PenColor = this.PenColor;
					creator.AlphaPaint = this.AlphaPaint;
					creator.AlwaysPaint = this.AlwaysPaint;
					creator.AddPaint(this.pointArray);
					list.AddRange(creator.List);
				}
			}
			else
			{
				if (res == ValleLia.Math.Rectangle.ContainsRes.Intersect && (!this.NoneShowPart && (!this.HideShowPart && !explode2DSettings.PaintOnly)))
				{
					if (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)
					{
						Polyline line = null;
						int pointIndex = 1;
						// Each consecutive pair in pa is kept only if its midpoint, projected onto
						// the plane through the origin with normal ZVector and then rounded, lies
						// strictly inside the rounded range bounds.
						if (1 < pa.Count)
						{
							do
							{
								ValleLia.Math.Point p10, p11;
								p10 = pa[pointIndex - 1];
								p11 = pa[pointIndex];
								ValleLia.Math.Point t;
								ValleLia.Math.Point vector = ValleLia.Math.Point.ZVector;
								t = (p10 + p11) * 0.5;
								ValleLia.Math.Point temp = ValleLia.Math.Plane.Project(ValleLia.Math.Point.Empty, vector, t);
								temp.Round();
								if (ValleLia.Math.Calc.Round(explode2DSettings.Range.Left.X) < temp.X && temp.X < ValleLia.Math.Calc.Round(explode2DSettings.Range.Right.X) && ValleLia.Math.Calc.Round(explode2DSettings.Range.Bottom.Y) < temp.Y && temp.Y < ValleLia.Math.Calc.Round(explode2DSettings.Range.Top.Y))
								{
									// A kept segment extends the current output polyline when it
									// starts at that polyline's last point, and otherwise starts a
									// new one. Kept A-B, dropped B-C and kept C-D give two
									// polylines, [A,B] and [C,D]. The pieces copy only the pen
									// colour, width and pattern, and are open.
									if ((line == null) || ((0 == line.pointArray.Count) || (line.pointArray[(line.pointArray.Count - 1)] != p10)))
									{
										line = new Polyline();
										line.PenColor = this.PenColor;
										line.PenWidth = this.PenWidth;
										line.PenPattern = this.PenPattern;
										line.pointArray.Add(p10);
										list.Add(line);
									}
									if (line.pointArray[(line.pointArray.Count - 1)] != p11)
									{
										line.pointArray.Add(p11);
									}
								}
								pointIndex = pointIndex + 1;
							} while (pointIndex < pa.Count);
						}
						// The hatch is generated from the whole original outline, and each
						// generated primitive is exploded again against the same settings so that
						// it is clipped too.
						if (this.Closed)
						{
							short index = this.HatchStyle;
							if (index != 0)
							{
								float hatchPitch = this.HatchPitch;
								ValleLia.Tools.HatchStyle style3 = ValleLia.Application.HatchStyles.GetHatchStyle(index, hatchPitch);
								if (style3 != null)
								{
									ValleLia.Primitives.PrimitiveCreator creator3 = new ValleLia.Primitives.PrimitiveCreator();
									creator3.PenColor = this.PenColor;
									creator3.PenWidth = (short)ValleLia.Primitives.Primitive.GetDrawingHatchPenWidth(style3, this.HatchWidth);
									creator3.PenPattern = 1;
									creator3.AddHatch(this.pointArray, style3);
									foreach (ValleLia.Primitives.Primitive local3 in creator3.List)
									{
										local3.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
										list.AddRange(local3.Explode2D(explode2DSettings, null));
									}
								}
							}
						}
					}
				}
				// Paint uses the same conditions as the unclipped case, but each paint primitive
				// is exploded again so that it is clipped to the range.
				if (res == ValleLia.Math.Rectangle.ContainsRes.Intersect && this.ShowPaint && ((!explode2DSettings.NonePaint || this.AlwaysPaint) && ((!explode2DSettings.PaintOnly || !this.AlwaysPaint) && this.Closed)))
				{
					ValleLia.Primitives.PrimitiveCreator creator4 = new ValleLia.Primitives.PrimitiveCreator();
					creator4.PenColor = this.PenColor;
					creator4.AlphaPaint = this.AlphaPaint;
					creator4.AlwaysPaint = this.AlwaysPaint;
					creator4.AddPaint(this.pointArray);
					foreach (ValleLia.Primitives.Primitive local4 in creator4.List)
					{
						list.AddRange(local4.Explode2D(explode2DSettings, null));
					}
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Keeps the parts of this polyline that lie inside or on the cutting outline, by calling
		/// DeleteRange with inside set to true.
		/// </summary>
		public override ValleLia.Primitives.PrimitiveList CuttingForExplode2D(ValleLia.Primitives.Explode2DSettings explode2DSettings, ValleLia.Math.PointArray cuttingPoints)
		{
			return DeleteRange(cuttingPoints, true);
		}

		/// <summary>
		/// Splits the path where it crosses rangePoints in XY. It returns new open polylines for
		/// the spans whose midpoints lie on the requested side or on the boundary; inside selects
		/// which side.
		/// </summary>
		public override ValleLia.Primitives.PrimitiveList DeleteRange(ValleLia.Math.PointArray rangePoints, bool inside)
		{
			// Works on a clone with near-duplicate XY points removed, so this polyline's own
			// points are not altered.
			PointArray destPoints = this.pointArray.Clone();
			destPoints.RemoveNearPointXY(this.Closed);
			// Crossing positions are path parameters; the final span ends at 1.
			double[] array = destPoints.GetCrossPointProjectInterpolaterXY(this.Closed, rangePoints, true, 0.001);
			PrimitiveList list = new PrimitiveList();
			// With no crossings, the whole path lies on one side, so the first vertex alone
			// decides whether to return a single clone or nothing.
			if (array.Length == 0)
			{
				ValleLia.Math.SpatialResult result = rangePoints.SpatialXY(destPoints[0]);
				if ((((result & SpatialResult.OnTheLine) == SpatialResult.None) && ((inside && ((result & SpatialResult.Inside) != SpatialResult.None)) || (!inside && ((result & SpatialResult.Outside) != SpatialResult.None)))) || ((result & SpatialResult.OnTheLine) != SpatialResult.None))
				{
					list.Add(this.Clone());
				}
				GC.KeepAlive(this);
				return list;
			}

			// The crossings are sorted with 1 appended, so the spans cover the path from 0 up to 1
			// in order.
			List<double> set = new List<double>();
			int index = 0;
			if (0 < array.Length)
			{
				do
				{
					set.Add(array[index]);
					index = index + 1;
				} while (index < array.Length);
			}
			set.Add(1);
			set.Sort();
			// Gives each vertex its path parameter. vertexCursor starts at 1 because vertex 0 is
			// already the start point np.
			double[] interpolaterArrayXY = destPoints.GetInterpolaterArrayXY(this.Closed);
			ValleLia.Math.Point np = destPoints[0];
			double inp = 0;
			int vertexCursor = 1;
			// Each span runs from inp to spanEnd. It is judged by its midpoint: crossings at 0.2 and
			// 0.6 give spans 0-0.2, 0.2-0.6 and 0.6-1, tested at 0.1, 0.4 and 0.8.
			foreach (double spanEnd in set)
			{
				ValleLia.Math.Point point4 = destPoints.LerpXY(this.Closed, spanEnd);
				ValleLia.Math.Point point2 = destPoints.LerpXY(this.Closed, ((spanEnd + inp) * 0.5));
				ValleLia.Math.SpatialResult result2 = rangePoints.SpatialXY(point2);
				if ((((result2 & SpatialResult.OnTheLine) == SpatialResult.None) && ((inside && ((result2 & SpatialResult.Inside) != SpatialResult.None)) || (!inside && ((result2 & SpatialResult.Outside) != SpatialResult.None)))) || ((result2 & SpatialResult.OnTheLine) != SpatialResult.None))
				{
					Polyline line = new Polyline();
					line.pointArray.Add(np);
					// Interior vertices whose parameter is below spanEnd are added between the
					// span's start and end points. For three equally spaced vertices at 0, 0.5 and
					// 1 with crossings 0.2 and 0.6, only the span 0.2 to 0.6 picks up the vertex
					// at 0.5.
					if (vertexCursor < interpolaterArrayXY.Length)
					{
						while ((vertexCursor < destPoints.Count) && (interpolaterArrayXY[vertexCursor] < spanEnd))
						{
							ValleLia.Math.Point p = destPoints[vertexCursor];
							line.pointArray.Add(p);
							vertexCursor++;
							if (vertexCursor >= interpolaterArrayXY.Length)
							{
								break;
							}
						}
					}
					line.pointArray.Add(point4);
					line.PenColor = this.PenColor;
					line.PenWidth = this.PenWidth;
					line.PenPattern = this.PenPattern;
					// Unlike the Explode2D pieces, these pieces also carry the shading colour.
					line.CGColor = this.CGColor;
					line.Closed = false;
					list.Add(line);
				}
				else
				{
					// A rejected span still advances the cursor past its vertices, so a later kept
					// span does not pick them up.
					while ((vertexCursor < interpolaterArrayXY.Length) && (interpolaterArrayXY[vertexCursor] < spanEnd))
					{
						vertexCursor++;
					}
				}
				// The next span starts where this one ended.
				np = point4;
				inp = spanEnd;
			}
			GC.KeepAlive(this);
			return list;
		}

        

        /// <summary>
        /// Registers snap points in this order: the first and last points, then the interior
        /// points, then every segment that GetLine yields, including the closing one when Closed. A
        /// single point is added twice, once as first and once as last, and gives no segments.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            PointArray pointArray = this.pointArray;
			int i;
            if (pointArray.Count > 0)
            {
                searchPoints.AddPrimitivePoint(pointArray[0], drawingSurface);
                searchPoints.AddPrimitivePoint(pointArray[pointArray.Count - 1], drawingSurface);
				i = 1;
				if (1 < pointArray.Count - 1)
				{
					do
					{
						ValleLia.Math.Point pt;
						pt = pointArray[i];
						searchPoints.AddPrimitivePoint(pt, drawingSurface);
						i = i + 1;
					} while (i < pointArray.Count - 1);
				}
				ValleLia.Math.Line line = new ValleLia.Math.Line();
				i = 0;
				if (this.GetLine(0, ref line))
				{
					do
					{
						searchPoints.AddPrimitiveLine(line, drawingSurface);
						i++;
					} while (this.GetLine(i, ref line));
				}
			}
            GC.KeepAlive(this);
        }

        /// <summary>
        /// All geometric transforms act on the point list in place; the pen and hatch fields are
        /// unaffected.
        /// </summary>
        public override void Move(ValleLia.Math.Point vector)
        {
            this.pointArray.Move(vector);
            GC.KeepAlive(this);
        }

        public override void Rotate(ValleLia.Math.Matrix mat)
        {
            this.pointArray.Rotate(mat);
            GC.KeepAlive(this);
        }

        public override void Scale(double xscale, double yscale, double zscale)
        {
            this.pointArray.Scale(xscale, yscale, zscale);
            GC.KeepAlive(this);
        }

        public override void Scale(double scale)
        {
            this.pointArray.Scale(scale);
            GC.KeepAlive(this);
        }

        public override void Reverse(bool x, bool y, bool z)
        {
            this.pointArray.Reverse(x, y, z);
            GC.KeepAlive(this);
        }

        public override ValleLia.Math.Box GetBoundingBox()
        {
            ValleLia.Math.Box boundingBox = this.pointArray.GetBoundingBox();
            GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// Exports the fields under targetName plus the field name, and the points as "Point" plus
        /// index with no dot, unlike the "Point." prefix used by Read and Write.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
			int index;
            parameter.SetValue<short>(targetName + "PenColor", this.PenColor);
            parameter.SetValue<short>(targetName + "PenWidth", this.PenWidth);
            parameter.SetValue<short>(targetName + "PenPattern", this.PenPattern);
            parameter.SetValue<short>(targetName + "HatchStyle", this.HatchStyle);
            parameter.SetValue<float>(targetName + "HatchPitch", this.HatchPitch);
            parameter.SetValue<short>(targetName + "HatchWidth", this.HatchWidth);
            parameter.SetValue<uint>(targetName + "CGColor", this.CGColor);
            parameter.SetValue<bool>(targetName + "Closed", this.Closed);
            index = 0;
			ValleLia.Math.Point p;
			if (0 < this.pointArray.Count)
			{
				do
				{
					p = this.pointArray[index];
					parameter.SetValue<ValleLia.Math.Point>(targetName + "Point" + index, p);
					index = index + 1;
				} while (index < this.pointArray.Count);
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Reads back the keys that GetParameter writes. Points are read in sequence until the
        /// first missing key.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "Closed", ref this.Closed);
            ValleLia.Math.Point p = new ValleLia.Math.Point();
            int index = 0;
            int keyIndex = 0;
            string text = "Point";
            if (parameter.GetValue(targetName + text + keyIndex, ref p))
            {
                do
                {
                    // Points only overwrite existing indices; keys beyond the current count are
                    // read and dropped, so the list never grows or shrinks here.
                    if (index < this.pointArray.Count)
                    {
                        this.pointArray[index] = p;
                    }
                    index = index + 1;
                    keyIndex = index;
                }
                while (parameter.GetValue(targetName + text + keyIndex, ref p));
            }
            // Each scale defaults to 1, and Scale runs if any one key is present. Supplying only
            // X_Scale=2 gives Scale(2, 1, 1).
            double x = 1;
            double y = 1;
            double z = 1;
            bool xflag = parameter.GetValue(targetName + "X_Scale", ref x);
            bool yflag = parameter.GetValue(targetName + "Y_Scale", ref y);
            bool zflag = parameter.GetValue(targetName + "Z_Scale", ref z);
            if (xflag || yflag || zflag)
            {
                this.Scale(x, y, z);
            }
        }

        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// Writes a unit scale key for the requested axis, which SetParameter later reads back as a
        /// scale factor. Other axis values write nothing.
        /// </summary>
        public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
			switch (axis)
			{
				case Primitive.ParameterAxis.X:
					parameter.SetValue<double>(targetName + "X_Scale", 1);
					break;
				case Primitive.ParameterAxis.Y:
					parameter.SetValue<double>(targetName + "Y_Scale", 1);
					break;
				case Primitive.ParameterAxis.Z:
					parameter.SetValue<double>(targetName + "Z_Scale", 1);
					break;
			}
			GC.KeepAlive(this);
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

        public override short GetHatchStyle()
        {
            return this.HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return this.HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return this.HatchWidth;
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
            this.HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// Uses the centre of the points as the base point.
        /// </summary>
        public override ValleLia.Math.Point GetBasePoint()
        {
            return this.CenterPoint;
        }

        /// <summary>
        /// Finds where the path crosses the segment from s to e in XY with tolerance 0.001, passing
        /// Closed through, and projects the hits onto the line from s to e.
        /// </summary>
        public override PointArray GetCrossPointXY(ValleLia.Math.Point s, ValleLia.Math.Point e)
        {

			PointArray part = this.pointArray;
			PointArray array = ValleLia.Math.Line.ProjectXY(s, e, part.GetCrossPointXY(this.Closed, s, e, 0.001, false));
			GC.KeepAlive(this);
			return array;
		}

		/// <summary>
		/// Two polylines match when they have the same count, the same Closed flag, and the same
		/// vertices within epsilonPoint. The match may start at a rotated position, and the
		/// vertices may run in the same or the reverse direction. Two empty polylines never match,
		/// because no start vertex is found.
		/// </summary>
		public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
        {
            if (!(primitive is Polyline))
            {
                return false;
            }
			ValleLia.Math.Point item;
            Polyline polyline = (Polyline)primitive;
            if (this.pointArray.Count != polyline.pointArray.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.Closed != polyline.Closed)
            {
                return false;
            }
            int count = this.pointArray.Count;
            int start = -1;
            int index = 0;
			// Takes the first vertex of this polyline that lies near the other's first vertex as
			// the alignment point.
			while (index < count)
			{
				item = this.pointArray[index];
				ValleLia.Math.Point n = polyline.pointArray[0];
				if (n.IsNear(item, epsilonPoint))
				{
					start = index;
					break;
				}
				index = index + 1;
			}
			if (start == -1)
			{
				GC.KeepAlive(this);
				return false;
			}

			bool forward = true;
			int thisIndex = start;
			// Walks both lists forward together, with this polyline's index wrapping from count
			// back to 0.
			for (int otherIndex = 0; otherIndex < count; otherIndex++)
			{
				if (thisIndex == count)
				{
					thisIndex = 0;
				}
				item = this.pointArray[thisIndex];
				ValleLia.Math.Point n = polyline.pointArray[otherIndex];
				if (!n.IsNear(item, epsilonPoint))
				{
					forward = false;
					break;
				}
				thisIndex = thisIndex + 1;
			}

			bool backward = false;
			// Reverse check: this index still moves forward from start, while the other's index
			// goes 0, count-1, count-2 and so on. For this [A,B,C] and other [B,A,C], start is 1,
			// the forward walk fails at C against A, and the reverse walk compares B,C,A against
			// B,C,A and succeeds.
			if (!forward)
			{
				backward = true;
				int otherIndexBack = 0;
				int thisIndexBack = start;
				for (int stepBack = 0; stepBack < count; stepBack++)
				{
					if (thisIndexBack == count)
					{
						thisIndexBack = 0;
					}
					item = this.pointArray[thisIndexBack];
					ValleLia.Math.Point a = polyline.pointArray[otherIndexBack];
					if (!a.IsNear(item, epsilonPoint))
					{
						backward = false;
						break;
					}
					if (otherIndexBack == 0)
					{
						otherIndexBack = count - 1;
					}
					else
					{
						otherIndexBack += -1;
					}
					thisIndexBack += 1;
				}
			}
			GC.KeepAlive(this);
			return forward || backward;
		}

		/// <summary>
		/// Uses one tolerance for all three epsilon values.
		/// </summary>
		public override bool IsNear(Primitive primitive, double epsilon)
        {
            return this.IsNear(primitive, epsilon, epsilon, epsilon);
        }
    }
}
