/*
 * Models a drawing primitive as a chain of cubic Bezier segments stored in one flat control-point
 * array, where anchors sit at indices that are multiples of three and neighbouring segments share
 * an anchor. GetBezier cuts segment k out of points 3k to 3k+3, and when Closed it wraps back to
 * point 0. GetBezierList and the search-point code build on GetBezier. Length, cross points,
 * hatching, gap meshes, shading and explode all work on a flattened polyline made by PointArray.
 * Pen, hatch, colour and closed state are persisted by Read/Write and by Get/SetParameter under
 * key prefixes supplied by the caller.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives {
	[Serializable]
	public class Bezier : Primitive {

		#region ñ{ëÃ

		//ç¿ïWíl
		private PointArray pointArray = new PointArray();

		/// <summary>
		/// Read treats this as an index into Application.Colors when it derives CGColor, and the
		/// drawing, hidden-line and fill items take it as their pen colour.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Packed colour used only by the shading path. Read fills it from the ARGB of the PenColor
		/// palette entry when the stored key is absent.
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// Gates hatching and fill, and makes GetBezier and the polyline helpers wrap from the last
		/// point back to point 0.
		/// </summary>
		public bool Closed;

		public PointArray Points {
			get { return pointArray; }
		}

		/// <summary>
		/// Sums straight distances along the flattened curve; because GetPolyline repeats the first
		/// point on closed shapes, the closing edge is counted too.
		/// </summary>
		public double Length {
			get {
				PointArray pa = GetPolyline();
				double length = 0;
				for(int i = 1; i < pa.Count; i++) {
					Math.Point e = pa[i];
					Math.Point s = pa[i - 1];
					length += s.Distance(e);
				}
				GC.KeepAlive(this);
				return length;
			}
		}

		/// <summary>
		/// Centre of the control points, not of the curve itself; GetBasePoint returns this value.
		/// </summary>
		public Math.Point CenterPoint {
			get {
				Math.Point pt = pointArray.CenterPoint;
				GC.KeepAlive(this);
				return pt;
			}
		}

		/// <summary>
		/// Fills the struct fields S, C1, C2 and E from points 3*index to 3*index+3, counting with
		/// m how many were taken before the array ran out. For example, 7 points give segment 0
		/// from points 0..3 and segment 1 from points 3..6, while index 2 reaches only point 6 and
		/// so ends with m=1.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetBezier(int index, ref ValleLia.Math.Bezier bezier) {
			bool f = false;
			int i = index * 3;
			int m = 0;
			if(i < pointArray.Count) {
				while(true) {
					if(m == 0) bezier.S = pointArray[i];
					else if(m == 1) bezier.C1 = pointArray[i];
					else if(m == 2) bezier.C2 = pointArray[i];
					else if(m == 3) {
						bezier.E = pointArray[i];
						f = true;
						break;
					}
					m++; i++;
					if(i >= pointArray.Count) break;
				}
			}
			// Array ran short. When Closed, point 0 supplies the next missing slot, and a straight
			// closing segment is then formed below. Closed with 9 points: index 2 takes points
			// 6,7,8 and gets E from point 0, a full cubic. Closed with 7 points: index 2 ends as
			// S=point 6 with C1, C2 and E all at point 0.
			if(!f) {
				if(Closed && pointArray.Count > 1) {
					if(m == 0) bezier.S = pointArray[0];
					else if(m == 1) bezier.C1 = pointArray[0];
					else if(m == 2) bezier.C2 = pointArray[0];
					else if(m == 3) {
						bezier.E = pointArray[0];
						GC.KeepAlive(this);
						return true;
					}
					m++;
				}
				// Missing trailing slots collapse onto the last point taken, which gives a
				// straight segment. Open with 8 points: index 2 becomes S=point 6 and
				// C1=C2=E=point 7. With only S taken (m=1), or none (m=0), there is no segment and
				// the result is false; that false is what ends GetBezierList.
				if(m == 2) bezier.C2 = bezier.C1;
				else if(m != 3) return false;
				bezier.E = bezier.C2; //í¼ê¸
				return true;
			}
			GC.KeepAlive(this);
			return f;
		}
		/// <summary>
		/// Asks for segments 0, 1, 2 and so on until GetBezier reports false, reusing one struct
		/// for every call; an array with fewer than two points yields an empty list.
		/// </summary>
		public List<ValleLia.Math.Bezier> GetBezierList() {
			List<ValleLia.Math.Bezier> ls = new List<ValleLia.Math.Bezier>();
			ValleLia.Math.Bezier b = new ValleLia.Math.Bezier();
			int i = 0;
			if(GetBezier(i, ref b)) {
				do {
					ls.Add(b);
					i++;
				} while(GetBezier(i, ref b));
			}
			GC.KeepAlive(this);
			return ls;
		}


		/// <summary>
		/// Flattens with BezierToMaxPolyline. For closed shapes it then appends the first vertex
		/// again so the polyline ends where it began, which Length and GetCrossPointXY rely on.
		/// </summary>
		public PointArray GetPolyline() {
			PointArray pa = pointArray.BezierToMaxPolyline(Closed);
			if(Closed && pa.Count > 1) {
				Math.Point pt = pa[0]; //1Ç¬áCÇ∑
				pa.Add(pt);
			}
			GC.KeepAlive(this);
			return pa;
		}
		#endregion

		public override bool Is2D {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return true; }
		}


		#region äÓñ{ëÄçÏ

		public override Primitive Clone() {
			Bezier prim = new Bezier();
			prim.Copy(this);
			return prim;
		}

		/// <summary>
		/// Base fields are always copied, and the Bezier-specific ones only when the source is also
		/// a Bezier. The point list is cleared and refilled, so this object keeps its own
		/// PointArray instance rather than sharing the source's.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive) {
			base.Copy(sourcePrimitive);
			if(sourcePrimitive is Bezier b) {
				this.PenColor = b.PenColor;
				this.PenWidth = b.PenWidth;
				this.PenPattern = b.PenPattern;
				this.HatchStyle = b.HatchStyle;
				this.HatchPitch = b.HatchPitch;
				this.HatchWidth = b.HatchWidth;
				this.CGColor = b.CGColor;
				this.Closed = b.Closed;
				this.pointArray.Clear();
				this.pointArray.Add(b.pointArray);
			}
			GC.KeepAlive(this);
		}

		public override void Read(DictionaryReader reader, string key) {
			base.Read(reader, key);
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			// When no CGColor key exists, it is derived from the palette entry for PenColor, or
			// set to 0 when that index is not enabled.
			if(!reader.ReadUInt32(key + "CGColor", ref this.CGColor)) {
				short pc = this.PenColor;
				if(Application.Colors.IsEnableIndex(pc)) CGColor = (uint)Application.Colors[this.PenColor].Color.ToArgb();
				else CGColor = 0;
			}
			reader.ReadBoolean(key + "Closed", ref Closed);

			// Points are stored as "<key>Point.Count" followed by "<key>Point.0", "<key>Point.1"
			// and so on. Write uses the same layout, so the two must change together.
			string lk = key + "Point.";
			pointArray.Clear();
			int count = 0;
			reader.ReadInt32(lk + "Count", ref count);
			Math.Point pt = new Math.Point();
			for(int i = 0; i < count; i++) {
				reader.ReadPoint(lk + i.ToString(), ref pt);
				pointArray.Add(pt);
			}
			GC.KeepAlive(this);

		}

		public override void Write(DictionaryWriter writer, string key) {
			base.Write(writer, key);
			short cg = this.PenColor;
			writer.WriteInt16(key + "PenColor", cg);
			cg = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", cg);
			cg = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", cg);
			cg = this.HatchStyle;
			writer.WriteInt16(key + "HatchStyle", cg);
			float c = this.HatchPitch;
			writer.WriteSingle(key + "HatchPitch", c);
			cg = this.HatchWidth;
			writer.WriteInt16(key + "HatchWidth", cg);
			uint dwrd = this.CGColor;
			writer.WriteUInt32(key + "CGColor", dwrd);
			bool b = Closed;
			writer.WriteBoolean(key + "Closed", b);

			string lk = key + "Point.";
			writer.WriteInt32(lk + "Count", pointArray.Count);
			for(int i = 0; i < pointArray.Count; i++) {
				Math.Point pt = pointArray[i];
				writer.WritePoint(lk + i.ToString(), pt);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Hands raw control points to the GDI items, first passing them through the surface matrix
		/// and scale when a surface is given. Only hatching uses a flattened polyline.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
			PointArray pa = new PointArray();
			if(drawingSurface != null) {
				for(int i = 0; i < pointArray.Count; i++) {
					Math.Point pp = pointArray[i];
					Math.Point p3 = pp * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
					pa.Add(p3);
				}
			} else {
				pa.Add(pointArray);
			}
			if(!NoneShowPart) {
				// Once the entity's hidden-line pass is finished, the outline is still drawn for
				// parts excluded from hidden-line processing or parts marked hidden.
				if(!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
					GdiItem cpt = new GdiItem();
					cpt.Hide = HideShowPart;
					cpt.PenColor = PenColor;
					cpt.PenWidth = PenWidth;
					cpt.PenPattern = PenPattern;
					cpt.AddBezier(pa, Closed);
					drawEntity.AddGdiItem(cpt);
					// Hatch needs a closed curve, a non-zero HatchStyle and a style found for that
					// pitch. It is always drawn with pen pattern 1 and a width from
					// GetDrawingHatchPenWidth.
					if(Closed) {
						short ht = HatchStyle;
						if(ht != 0) {
							float dtch = HatchPitch;
							HatchStyle hs = Application.HatchStyles.GetHatchStyle(ht, dtch);
							if(hs != null) {
								GdiItem ghi = new GdiItem();
								ghi.Hide = HideShowPart;
								ghi.PenColor = PenColor;
								ghi.PenWidth = (short)GetDrawingHatchPenWidth(hs, HatchWidth);
								ghi.PenPattern = 1;
								ghi.AddHatch(pa.BezierToPolyline(Closed), hs);
								drawEntity.AddGdiItem(ghi);
							}
						}
					}
				}
			}
			// Fill requires ShowPaint, an entity that allows painting, and a closed curve; it
			// takes its colour from PenColor.
			if(ShowPaint) {
				if(!drawEntity.NonePaint) {
					if(Closed) {
						FillItem cpt = new FillItem();
						cpt.PenColor = PenColor;
						cpt.Alpha = AlphaPaint;
						cpt.Always = AlwaysPaint;
						cpt.AddBezier(pa);
						drawEntity.AddFillItem(cpt);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Always adds exactly one HiddenEntityItem. Its hidden lines are filled only for visible
		/// parts that take part in hidden-line processing and only before the entity has finished
		/// that pass.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
			PointArray pa = new PointArray();
			if(drawingSurface != null) {
				for(int i = 0; i < pointArray.Count; i++) {
					Math.Point pp = pointArray[i];
					Math.Point p3 = pp * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
					pa.Add(p3);
				}
			} else {
				pa.Add(pointArray);
			}
			HiddenEntityItem cpt = new HiddenEntityItem();
			cpt.HiddenLineInEntity = !HL_NotHiddenInEntity;
			cpt.Insulation = InsulationMesh;
			cpt.CrossLinePenColor = PenColor;
			cpt.CrossLinePenWidth = PenWidth;
			cpt.CrossLinePenPattern = PenPattern;
			if(!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
				HiddenLine rs = new HiddenLine();
				rs.PenColor = PenColor;
				rs.PenWidth = PenWidth;
				rs.PenPattern = PenPattern;
				rs.AddBezier(pa, Closed);
				cpt.HiddenLines.Add(rs);
				if(Closed) {
					short ht = HatchStyle;
					if(ht != 0) {
						float dtch = HatchPitch;
						HatchStyle hs = Application.HatchStyles.GetHatchStyle(ht, dtch);
						if(hs != null) {
							HiddenLine gh = new HiddenLine();
							gh.PenColor = PenColor;
							gh.PenWidth = (short)GetDrawingHatchPenWidth(hs, HatchWidth);
							gh.PenPattern = 1;
							gh.AddHatch(pa.BezierToPolyline(Closed), hs);
							cpt.HiddenLines.Add(gh);
						}
					}
				}
			}
			// Builds the gap mesh from the flattened curve, closed by repeating its first point.
			// Each edge whose gap range GetGapRange can compute adds a four-point face. Even when
			// no face is added, the mesh is still attached.
			if(!HL_NoneHideMesh && !HL_NoneGapHideMesh && hiddenEntity.Gap > 0) {
				PointF[] points = new PointF[4];
				Math.Mesh mesh = new Math.Mesh();
				PointArray pa2 = pa.BezierToPolyline(Closed);
				if(Closed && pa2.Count > 1) {
					Math.Point pt = pa2[0]; //1Ç¬áCÇ∑
					pa2.Add(pt);
				}
				for(int i = 1; i < pa2.Count; i++) {
					PointF pt = (PointF)pa2[i];
					if(Line.GetGapRange((PointF)pa2[i - 1], pt, hiddenEntity.Gap, points)) mesh.AddVertexAndFace(points);
				}
				cpt.GapHideMeshes.Add(mesh);
			}
			hiddenEntity.Add(cpt);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shading draws a line from a polyline divided by the application's shading setting,
		/// coloured with CGColor rather than PenColor.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
			if(!NoneShowPart) {
				if(!HideShowPart) {
					ShadingLineItem cpt = new ShadingLineItem();
					cpt.Color = CGColor;
					cpt.AlphaType = ShadingAlphaType;
					cpt.AddPrimitive(pointArray.BezierToPolyline(Closed, Application.ShadingSettings.DivideSetting), Closed);
					shadingEntity.Add(cpt);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns null when the bounding box lies wholly outside the range, and also when no
		/// outline, hatch or paint is produced. Outline and hatch come from exploding the flattened
		/// curve and its hatch.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
			Box box = GetBoundingBox();
			if(explode2DSettings.Range.Contains3D(box) == Math.Rectangle.ContainsRes.Out) {
				GC.KeepAlive(this);
				return null; //RangeÉGÉäÉAÇ…ä‹Ç‹ÇÍÇ»Ç©Ç¡ÇΩ
			}
			PrimitiveList pl = null;
			if(!NoneShowPart) {
				if(!HideShowPart) {
					if(!explode2DSettings.PaintOnly) {
						if(!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
							PointArray lines = pointArray.BezierToPolyline(Closed);
							Polyline pl2 = new Polyline();
							pl2.PenColor = PenColor;
							pl2.PenWidth = PenWidth;
							pl2.PenPattern = PenPattern;
							pl2.Points.Add(lines);
							pl2.Closed = Closed;
							pl2.HL_NoneHiddenLine = HL_NoneHiddenLine;
							pl = pl2.Explode2D(explode2DSettings, null);
							short ht = HatchStyle;
							if(Closed && ht != 0) {
								float dtch = HatchPitch;
								HatchStyle hs = Application.HatchStyles.GetHatchStyle(ht, dtch);
								if(hs != null) {
									PrimitiveCreator pdr = new PrimitiveCreator();
									pdr.PenColor = PenColor;
									pdr.PenWidth = (short)GetDrawingHatchPenWidth(hs, HatchWidth);
									pdr.PenPattern = 1;
									pdr.AddHatch(lines, hs);
									foreach(Primitive item in pdr.List) {
										item.HL_NoneHiddenLine = HL_NoneHiddenLine;
										pl.AddRange(item.Explode2D(explode2DSettings, null));
									}
								}
							}
						}
					}
				}
			}
			// Paint is produced when the settings allow paint or AlwaysPaint is set, unless
			// PaintOnly and AlwaysPaint are both set; the curve must be closed.
			if(ShowPaint) {
				if(!explode2DSettings.NonePaint || AlwaysPaint) {
					if(!explode2DSettings.PaintOnly || !AlwaysPaint) {
						if(Closed) {
							if(pl == null) pl = new PrimitiveList();
							PrimitiveCreator pdr = new PrimitiveCreator();
							pdr.PenColor = PenColor;
							pdr.AlphaPaint = AlphaPaint;
							pdr.AlwaysPaint = AlwaysPaint;
							pdr.AddPaint(pointArray.BezierToPolyline(Closed));
							foreach(Primitive item in pdr.List) {
								pl.AddRange(item.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return pl;
		}

		/// <summary>
		/// Snap points are the anchors, plus each segment as a snap line.
		/// </summary>
		public override void AddSearchPoints(Drawing.SearchPoints searchPoints, IDrawingSurface drawingSurface) {
			PointArray pa = pointArray;
			if(pa.Count > 0) {
				Math.Point pt = pa[0];
				searchPoints.AddPrimitivePoint(pt, drawingSurface);
				// Steps through anchors 3, 6 and so on, stopping before the last index, which is
				// handled separately below.
				for(int i = 3; i < pa.Count - 1; i += 3) {
					Math.Point p = pa[i];
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}
				// The last point is an anchor on an open curve. On a closed curve it is an anchor
				// only when (Count-1) is a multiple of three: 7 points add index 6, while 8 points
				// skip index 7 because it is a control point leading back to point 0.
				if(!Closed || (pa.Count - 1) % 3 == 0) {
					Math.Point p = pa[pa.Count - 1];
					searchPoints.AddPrimitivePoint(p, drawingSurface);
				}
				List<ValleLia.Math.Bezier> bls = GetBezierList();
				for(int i = 0; i < bls.Count; i++) {
					ValleLia.Math.Bezier item = bls[i];
					searchPoints.AddPrimitiveLine(item, drawingSurface);
				}
			}
			GC.KeepAlive(this);
		}


		public override void Move(Math.Point vector) {
			pointArray.Move(vector);
			GC.KeepAlive(this);
		}

		public override void Rotate(Matrix mat) {
			pointArray.Rotate(mat);
			GC.KeepAlive(this);
		}

		public override void Scale(double xscale, double yscale, double zscale) {
			pointArray.Scale(xscale, yscale, zscale);
			GC.KeepAlive(this);
		}

		public override void Scale(double scale) {
			pointArray.Scale(scale);
			GC.KeepAlive(this);
		}

		public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z) {
			pointArray.Reverse(x, y, z);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Box of the control points; by the convex-hull property of Bezier curves it encloses the
		/// drawn curve.
		/// </summary>
		public override Box GetBoundingBox() {
			Box bx = pointArray.GetBoundingBox();
			GC.KeepAlive(this);
			return bx;
		}
		#endregion

		#region ê›íË
		/// <summary>
		/// Points go under "&lt;key&gt;Point&lt;i&gt;" with no dot, a different layout from
		/// Read/Write; SetParameter reads this layout.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter) {
			parameter.SetValue(targetName + "PenColor", this.PenColor);
			parameter.SetValue(targetName + "PenWidth", this.PenWidth);
			parameter.SetValue(targetName + "PenPattern", this.PenPattern);
			parameter.SetValue(targetName + "HatchStyle", this.HatchStyle);
			parameter.SetValue(targetName + "HatchPitch", this.HatchPitch);
			parameter.SetValue(targetName + "HatchWidth", this.HatchWidth);
			parameter.SetValue(targetName + "CGColor", this.CGColor);
			parameter.SetValue(targetName + "Closed", Closed);

			for(int i = 0; i < pointArray.Count; i++) {
				Math.Point pt = pointArray[i];
				parameter.SetValue(targetName + "Point" + i.ToString(), pt);
			}
			GC.KeepAlive(this);
		}

		public override void SetParameter(string targetName, SettingsProvider parameter) {
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);
			parameter.GetValue(targetName + "Closed", ref Closed);

			Math.Point pt = new Math.Point();
			int i = 0;
			// Only overwrites points at indices that already exist, so the point count never
			// changes here; extra indices are read and then ignored. The loop ends at the first
			// missing index.
			if(parameter.GetValue(targetName + "Point" + 0, ref pt)) {
				do {
					if(i < pointArray.Count) pointArray[i] = pt;
					i++;
				} while(parameter.GetValue(targetName + "Point" + i, ref pt));
			}

			double x = 1;
			double y = 1;
			double z = 1;

			bool bX = parameter.GetValue(targetName + "X_Scale", ref x);
			bool bY = parameter.GetValue(targetName + "Y_Scale", ref y);
			bool bZ = parameter.GetValue(targetName + "Z_Scale", ref z);

			// If any axis scale key is present, Scale is applied, with missing axes left at 1.
			// GetParametricAxisParameter seeds these keys with 1.0.
			if(bX || bY || bZ) Scale(x, y, z);
		}

		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
		}

		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter) {
			switch(axis) {
				case ParameterAxis.X:
					parameter.SetValue(targetName + "X_Scale", 1.0);
					break;
				case ParameterAxis.Y:
					parameter.SetValue(targetName + "Y_Scale", 1.0);
					break;
				case ParameterAxis.Z:
					parameter.SetValue(targetName + "Z_Scale", 1.0);
					break;
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ã§í ïîï™óp

		public override short GetPenColor() {
			return this.PenColor;
		}

		public override short GetPenWidth() {
			return this.PenWidth;
		}

		public override short GetPenPattern() {
			return this.PenPattern;
		}

		public override short GetHatchStyle() {
			return this.HatchStyle;
		}

		public override float GetHatchPitch() {
			return this.HatchPitch;
		}

		public override short GetHatchWidth() {
			return this.HatchWidth;
		}

		public override uint GetCGColor() {
			return this.CGColor;
		}

		public override void SetPenColor(short penColor) {
			this.PenColor = penColor;
		}

		public override void SetPenWidth(short penWidth) {
			this.PenWidth = penWidth;
		}

		public override void SetPenPattern(short penPattern) {
			this.PenPattern = penPattern;
		}

		public override void SetHatchStyle(short hatchStyle) {
			this.HatchStyle = hatchStyle;
		}

		public override void SetHatchPitch(float hatchPitch) {
			this.HatchPitch = hatchPitch;
		}

		public override void SetHatchWidth(short hatchWidth) {
			this.HatchWidth = hatchWidth;
		}

		public override void SetCGColor(uint cgColor) {
			this.CGColor = cgColor;
		}

		public override Math.Point GetBasePoint() {
			return CenterPoint;
		}

		/// <summary>
		/// Intersects the closed-aware flattened polyline with segment s-e using a 0.001 tolerance,
		/// then projects the hits with Line.ProjectXY.
		/// </summary>
		public override PointArray GetCrossPointXY(Math.Point s, Math.Point e) {
			bool c = Closed;
			PointArray pa = ValleLia.Math.Line.ProjectXY(s, e, GetPolyline().GetCrossPointXY(c, s, e, 0.001, false));
			GC.KeepAlive(this);
			return pa;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearPrimitiveForOverlapEntity(Primitive prim) {
			if(!(prim is Bezier b)) return false;
			if(Closed != b.Closed) return false;
			if(!pointArray.IsNear(b.pointArray)) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		#endregion
	}

}
