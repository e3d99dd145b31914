/*
 * Models a spline curve defined by the points it passes through, kept in one point list that every
 * operation reads or transforms. Geometry is derived on demand from that list: Bezier segments for
 * hit-testing, and flattened polylines for length, hatching, hidden-line gap meshes, shading, 2D
 * explosion and intersection. Read and Write use matching dictionary keys built from a
 * caller-supplied prefix. The Closed flag switches between an open curve and a closed loop, and
 * only a closed curve gets hatching or an interior fill. DeleteRange cuts the curve where it
 * crosses a range outline and returns the kept pieces as new open splines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
	/// <summary>
	/// 通過点指定の三値Spline曲線プリミティブ
	/// </summary>
	[Serializable]
	public class Spline : Primitive
	{
#region メンバー変数
		/// <summary> 通過点の座標リスト </summary>
		private PointArray pointArray = new PointArray();

		/// <summary> ペンの色 </summary>
		public short PenColor = Primitive.DefPen;
		/// <summary> ペンの線太さ </summary>
		public short PenWidth = Element.DefPenWidth;
		/// <summary> ペンの線種 </summary>
		public short PenPattern = Element.DefPenPatrn;
		/// <summary> ハッチングの種類 </summary>
		public short HatchStyle = Element.DefHatchStyle;
		/// <summary> ハッチングの模様の間隔 </summary>
		public float HatchPitch = Element.DefHatchPitch;
		/// <summary> ハッチングの模様の線の幅 </summary>
		public short HatchWidth = Element.DefHatchWidth;

		/// <summary> 着色実色 </summary>
		public uint CGColor = Element.DefCGColor;

		/// <summary> 閉ループおよび内部塗りつぶしをするフラグ </summary>
		public bool Closed = false;
#endregion

//++++++++++++++++++++++++++++++++++++++++++++++++++ プロパティー宣言 (ここから) ++++++++++++++++++++++++++++++++++++++++++++++++++
		/// <summary>
		/// 通過点座標配列の参照を返します。
		/// </summary>
		public PointArray Points
		{
			// Returns the live list, not a copy, so editing it changes this spline's shape
			// directly.
			get {
				return pointArray;
			}
		}
		/// <summary>
		/// 弧長を返します。
		/// </summary>
		public double Length
		{
			get {
				// Adds up the straight segment lengths of the flattened polyline, so the result
				// approaches the true arc length only as closely as the flattening does; for
				// example, points (0,0) and (3,4) give a segment of 5.
				double ret = 0;
				PointArray segList = GetPolyline();

				// Starts at 1 so each step measures from the previous point; a list with zero or
				// one point adds nothing and returns 0.
				for (int i = 1; i < segList.Count; i++) {
					Math.Point p1 = segList[i];
					Math.Point p2 = segList[i - 1];

					ret += p2.Distance(p1);
				}
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 中心点を取得します。
		/// </summary>
		public Math.Point CenterPoint
		{
			get {
				// Recomputed from the point list on every read, so callers that need it repeatedly
				// should keep the value.
				Math.Point val = pointArray.CenterPoint;   // Propetyのため複数回呼ばれるとパフォーマンスが悪い

				GC.KeepAlive(this);
				return val;
			}
		}

		/// <summary>
		/// 平面プリミティブかどうかを返します。
		/// </summary>
		public override bool Is2D
		{
			get {
				// A spline is always reported as planar, whatever Z values its points hold.
				return true;
			}
		}
//------------------------------------------------- プロパティー宣言 (ここまで) --------------------------------------------------

		/// <summary>
		/// ベジール曲線リストを獲得します。
		/// </summary>
		public List<Math.Bezier> GetBezierList()
		{
			List<Math.Bezier> ret;
			Math.Point vector;
			// The converted list is read as shared-endpoint segments: start, control 1, control 2,
			// end, with each end becoming the next segment's start.
			PointArray splRes = pointArray.SplineToBezier(Closed);

			// For a closed curve the first point is appended so the last segment finishes back at
			// the start; with one point or none nothing is appended.
			if (Closed && splRes.Count > 1) {
				Math.Point t = splRes[0];

				splRes.Add(t);
			}

			ret = new List<Math.Bezier>();
			if (3 < splRes.Count) {
				// Steps by 3 so neighbouring segments share an endpoint; for example, 7 points
				// give ii=1 (points 0 to 3) and ii=4 (points 3 to 6), then ii=7 stops because 9 is
				// not below 7, giving 2 segments.
				for (int ii = 1; ii + 2 < splRes.Count; ii += 3) {
					Math.Bezier bezier = new Math.Bezier();
					Math.Point s = splRes[ii - 1];

					bezier.S = s;
					Math.Point c1 = splRes[ii];

					bezier.C1 = c1;
					Math.Point c2 = splRes[ii + 1];

					bezier.C2 = c2;
					vector = splRes[ii + 2];
					bezier.E = vector;
					ret.Add(bezier);
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ポリライン点列を獲得します
		/// </summary>
		public PointArray GetPolyline()
		{
			// The dense polyline is repeated as the curve's outline for Length and
			// GetCrossPointXY.
			PointArray plineList = pointArray.SplineToMaxPolyline(Closed);

			if (Closed) {
				// Appending the first point makes the closing segment an explicit edge, so Length
				// counts it and intersection tests see it.
				if (plineList.Count > 1) {
					Math.Point t = plineList[0];

					plineList.Add(t);
				}
			}

			GC.KeepAlive(this);
			return plineList;
		}
#region 初期化、コピー、生成
		/// <summary>
		/// 自らをクローンする
		/// </summary>
		public override Primitive Clone()
		{
			// Builds a new instance and fills it through Copy, so base-class state and all spline
			// fields are copied the same way.
			Spline ret = new Spline();

			ret.Copy(this);
			return ret;
		}

		/// <summary>
		/// 指定したプリミティブをコピーする
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			Spline sourceSpline = sourcePrimitive as Spline;

			// Base state is always copied; the spline fields below are copied only when the source
			// really is a Spline, and otherwise they stay as they were.
			base.Copy(sourcePrimitive);
			if (sourceSpline != null) {
				PenColor = sourceSpline.PenColor;
				PenWidth = sourceSpline.PenWidth;
				PenPattern = sourceSpline.PenPattern;
				HatchStyle = sourceSpline.HatchStyle;
				HatchPitch = sourceSpline.HatchPitch;
				HatchWidth = sourceSpline.HatchWidth;
				CGColor = sourceSpline.CGColor;
				Closed = sourceSpline.Closed;
				// Clears the list before adding so the result holds exactly the source's points,
				// not this spline's old points plus the source's.
				pointArray.Clear();
				pointArray.Add(sourceSpline.pointArray);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ディクショナリーでファイルに読み込む。
		/// </summary>
		public override void Read(Tools.DictionaryReader reader, string key)
		{
			int ii;
			int cnt;
			string buf;
			Math.Point p;

			base.Read(reader, key);

			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// When the file has no CGColor entry, the colour is taken from the palette entry at
			// PenColor if that index is valid, otherwise it falls back to 0.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor)) {
				if (Application.Colors.IsEnableIndex(PenColor)) {
					CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
				} else {
					CGColor = 0;
				}
			}
			reader.ReadBoolean(key + "Closed", ref Closed);

			// Points are stored as prefix "Point." plus "Count" and then one entry per index from
			// 0, matching the layout that Write produces.
			buf = key + "Point.";
			pointArray.Clear();
			cnt = 0;
			reader.ReadInt32(buf + "Count", ref cnt);
			p = new Math.Point();
			ii = 0;
			// With a missing or zero count the list stays empty, because it was cleared above.
			if (0 < cnt) {
				do {
					reader.ReadPoint(buf + ii, ref p);
					pointArray.Add(p);
					ii++;
				} while (ii < cnt);
			}
			GC.KeepAlive(this);
		}
#endregion

		/// <summary>
		/// ディクショナリーでファイルに書き出す。
		/// </summary>
		public override void Write(Tools.DictionaryWriter writer, string key)
		{
			// Writes the same keys Read expects, and in the same naming scheme, so a saved spline
			// can be read back under the same prefix.
			base.Write(writer, key);

			int ii;
			string key3;
			Math.Point pt;
			string key2;
			PointArray pointArray3;
			bool closed;
			uint cgColor2;
			short hatchWidth;
			float hatchPitch2;
			short hatchStyle2;
			short penPattern2;
			short penWidth2;
			short penColor2 = PenColor;
			writer.WriteInt16(key + "PenColor", penColor2);
			penWidth2 = PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth2);
			penPattern2 = PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern2);
			hatchStyle2 = HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyle2);
			hatchPitch2 = HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitch2);
			hatchWidth = HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidth);
			cgColor2 = CGColor;
			writer.WriteUInt32(key + "CGColor", cgColor2);
			closed = Closed;
			writer.WriteBoolean(key + "Closed", closed);
			key3 = key + "Point.";
			pointArray3 = pointArray;
			key2 = "Count";
			// The count goes first so Read knows how many indexed points to fetch.
			writer.WriteInt32(key3 + key2, pointArray3.Count);
			ii = 0;
			if (0 < pointArray.Count) {
				do {
					pt = pointArray[ii];
					writer.WritePoint(key3 + ii, pt);
					ii++;
				} while (ii < pointArray.Count);
			}
			GC.KeepAlive(this);
		}
#region 変形
		/// <summary>
		/// 図示方法を附加して図形要素を追加
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			GdiItem drawItem;
			short hatchStyleID;
			HatchStyle hatchStyle;
			PointArray rtPointArray = new PointArray();
			float hatchPitch;

			// With a drawing surface each point is mapped by the surface matrix and then scaled;
			// without one, the model points are used unchanged.
			if (drawingSurface != null) {
				for (int ii = 0; ii < pointArray.Count; ii++) {
					Matrix dm = drawingSurface.TransformMatrix;
					Math.Point pt = pointArray[ii] * dm * drawingSurface.TransformScale;

					rtPointArray.Add(pt);
				}
			} else {
				rtPointArray.Add(pointArray);
			}

			if (!NoneShowPart) {
				// Once hidden-line processing has finished, the outline is only added here if the
				// spline opts out of hidden lines or is shown as hidden.
				if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart) {
					drawItem = new GdiItem();
					drawItem.Hide = HideShowPart;

					drawItem.PenColor = PenColor;
					drawItem.PenWidth = PenWidth;
					drawItem.PenPattern = PenPattern;

					drawItem.AddSpline(rtPointArray, Closed);
					drawEntity.AddGdiItem(drawItem);

					// ハッチング追加
					if (Closed) {
						hatchStyleID = HatchStyle;
						if (hatchStyleID != 0) {
							hatchPitch = HatchPitch;
							hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleID, hatchPitch);

							if (hatchStyle != null) {
								GdiItem hatchDrawItem = new GdiItem();

								hatchDrawItem.Hide = HideShowPart;

								hatchDrawItem.PenColor = PenColor;
								hatchDrawItem.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
								hatchDrawItem.PenPattern = 1;

								hatchDrawItem.AddHatch(rtPointArray.SplineToPolyline(Closed), hatchStyle);

								drawEntity.AddGdiItem(hatchDrawItem);
							}
						}
					}
				}
			}
			// 内部塗りつぶし
			if (ShowPaint){
				if (!drawEntity.NonePaint) {
					if (Closed) {
						FillItem fillDrawItem = new FillItem();

						fillDrawItem.PenColor = PenColor;
						fillDrawItem.Alpha = AlphaPaint;
						fillDrawItem.Always = AlwaysPaint;

						fillDrawItem.AddSpline(rtPointArray);

						drawEntity.AddFillItem(fillDrawItem);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図示方法を附加して隠線図形要素を追加。（交点処理）
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			int ii;
			HiddenLine hitdenLine;

			HiddenLine crossHiddenLine;
			PointF[] pf4;
			Math.Mesh mesh;
			PointArray rtPointArray = new PointArray();
			HiddenEntityItem drawItem;
			HatchStyle hatchStyle;
			short hatchStyleID;
			PointArray plineList;
			PointArray dPointArray;
			PointF pt;
			Math.Point p;

			if (drawingSurface != null) {
				for (int ii2 = 0; ii2 < pointArray.Count; ii2++) {
					Matrix dm = drawingSurface.TransformMatrix;
					Math.Point pt2 = pointArray[ii2] * dm * drawingSurface.TransformScale;

					rtPointArray.Add(pt2);
				}
			} else {
				rtPointArray.Add(pointArray);
			}

			drawItem = new HiddenEntityItem();
			// Builds one hidden-line item per spline; crossing-line pen settings are copied from
			// the spline's pen.
			drawItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
			drawItem.Insulation = InsulationMesh;
			drawItem.CrossLinePenColor = PenColor;
			drawItem.CrossLinePenWidth = PenWidth;
			drawItem.CrossLinePenPattern = PenPattern;

			// Outline and hatch lines are added only when the part is visible, not hidden, takes
			// part in hidden-line removal, and the entity has not finished it yet.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
				hitdenLine = new HiddenLine();
				hitdenLine.PenColor = PenColor;
				hitdenLine.PenWidth = PenWidth;
				hitdenLine.PenPattern = PenPattern;
				bool closed2 = Closed;

				hitdenLine.AddPolyline(rtPointArray.SplineToPolyline(closed2), closed2);
				drawItem.HiddenLines.Add(hitdenLine);
				if (Closed) {
					hatchStyleID = HatchStyle;
					if (hatchStyleID != 0) {
						float hatchPitch = HatchPitch;

						hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleID, hatchPitch);
						if (hatchStyle != null) {
							crossHiddenLine = new HiddenLine();
							crossHiddenLine.PenColor = PenColor;
							crossHiddenLine.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
							crossHiddenLine.PenPattern = 1;
							crossHiddenLine.AddHatch(rtPointArray.SplineToPolyline(Closed), hatchStyle);
							drawItem.HiddenLines.Add(crossHiddenLine);
						}
					}
				}
			}

			if (!HL_NoneHideMesh && !HL_NoneGapHideMesh) {
				// Gap meshes are built only when the entity has a positive gap width.
				if (hiddenEntity.Gap > 0f) {
					pf4 = new PointF[4];
					mesh = new Math.Mesh();

					plineList = rtPointArray.SplineToPolyline(Closed);
					dPointArray = plineList;

					// Closing the polyline here gives the closing segment its own gap quad as
					// well.
					if (Closed) {
						if (dPointArray.Count > 1) {
							p = dPointArray[0];
							dPointArray.Add(p);
						}
					}

					if (1 < dPointArray.Count) {
						ii = 1;
						do {
							pt = (PointF)dPointArray[ii];
							// For each segment, the four corners of the gap band around it are
							// filled into pf4, and a face is added only when the call reports
							// success.
							if (Line.GetGapRange((PointF)dPointArray[ii - 1], pt, hiddenEntity.Gap, pf4)) {
								mesh.AddVertexAndFace(pf4);
							}
							ii++;
						} while (ii < dPointArray.Count);
					}

					drawItem.GapHideMeshes.Add(mesh);
				}
			}
			hiddenEntity.Add(drawItem);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 図示方法を附加してシェーディング図形要素を追加
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			ShadingLineItem drawItem;
			bool closed;
			PointArray pointArray2;
			bool closed2;

			if (!NoneShowPart) {
				if (!HideShowPart) {
					drawItem = new ShadingLineItem();
					drawItem.Color = CGColor;
					drawItem.AlphaType = ShadingAlphaType;

					closed = Closed;
					closed2 = Closed;
					pointArray2 = pointArray;

					// Uses model coordinates, not surface-transformed ones, and flattens with the
					// application's shading divide setting.
					drawItem.AddPrimitive(pointArray2.SplineToPolyline(closed2, Application.ShadingSettings.DivideSetting), closed);

					shadingEntity.Add(drawItem);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 二次元要素に分解する
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			Polyline polyline;
			PrimitiveCreator pc4;
			PrimitiveList ret = new PrimitiveList();
			HatchStyle hatchStyle;

			Box pmb = GetBoundingBox();

			// A spline whose bounding box lies entirely outside the explode range yields an empty
			// list.
			if (explode2DSettings.Range.Contains3D(pmb) != Math.Rectangle.ContainsRes.Out) {
				// One flattened outline is reused for the polyline, the hatch and the paint, so
				// all three follow the same vertices.
				PointArray polylineA = pointArray.SplineToPolyline(Closed);

				if (!NoneShowPart) {
					if (!HideShowPart) {
						if (!explode2DSettings.PaintOnly) {
							if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
								polyline = new Polyline();
								polyline.PenColor = PenColor;
								polyline.PenWidth = PenWidth;
								polyline.PenPattern = PenPattern;
								polyline.Points.Add(polylineA);
								polyline.Closed = Closed;
								polyline.HL_NoneHiddenLine = HL_NoneHiddenLine;

								// Replaces the empty result with the exploded outline; hatch and
								// paint primitives are appended after it.
								ret = polyline.Explode2D(explode2DSettings, null);

								// 係被格化
								short hs = HatchStyle;
								if (hs != 0) {
									float hp = HatchPitch;

									hatchStyle = Application.HatchStyles.GetHatchStyle(hs, hp);
									if (hatchStyle != null) {
										pc4 = new PrimitiveCreator();
										pc4.PenColor = PenColor;
										pc4.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
										pc4.PenPattern = 1;

										pc4.AddHatch(polylineA, hatchStyle);
										// Each hatch primitive inherits the spline's hidden-line
										// opt-out before it is exploded.
										foreach (Primitive prim in pc4.List) {
											prim.HL_NoneHiddenLine = HL_NoneHiddenLine;
											ret.AddRange(prim.Explode2D(explode2DSettings, null));
										}
									}
								}
							}
						}
					}
				}
				// 内部塗りつぶし
				if (ShowPaint) {
					// When the settings suppress paint, the fill is still produced if AlwaysPaint
					// is set.
					if (!explode2DSettings.NonePaint || AlwaysPaint) {
						if (!explode2DSettings.PaintOnly || !AlwaysPaint) {
							if (Closed) {
								PrimitiveCreator pc = new PrimitiveCreator();

								pc.PenColor = PenColor;
								pc.AlphaPaint = AlphaPaint;
								pc.AlwaysPaint = AlwaysPaint;

								pc.AddPaint(polylineA);

								foreach (Primitive prim in pc.List) {
									ret.AddRange(prim.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 指定した範囲内の単純プリミティブを求める
		/// </summary>
		public override PrimitiveList DeleteRange(PointArray rangePoints, bool inside)
		{
			PointArray pl;   // Closeした正規化座標列
			double[] crossPointArray;
			int count;
			List<double> interpolaters;
			double itp;
			double[] interpolaterList;
			Math.Point vectorS;
			SpatialResult sr;
			SpatialResult sr2;
			PrimitiveList ret;
			Spline spline;
			int ij;
			Math.Point endPt;
			Math.Point vectorMid;
			Math.Point startPt;
			double itpStart;
			bool inRange;

			pl = pointArray.Clone();
			// Works on a copy with near-coincident points removed, so the stored points are not
			// changed by the cut.
			pl.RemoveNearPointXY(Closed);

			// The result is treated as curve parameters where the flattened curve crosses the
			// range outline; the parameters run up to 1.0 at the curve's end.
			crossPointArray = pl.GetCrossPointProjectInterpolaterXY(Closed, rangePoints, true, 0.001);

			ret = new PrimitiveList();
			// With no crossings the whole curve lies on one side, so testing its first point
			// decides whether the whole spline is kept as a clone.
			if (crossPointArray.Length == 0) {
				sr2 = rangePoints.SpatialXY(pl[0]);
				// A point that lies on the outline counts as in range whether inside or outside
				// pieces are wanted.
				if ((sr2 & SpatialResult.Cross) != 0) {
					inRange = true;
				} else if (inside) {
					inRange = (sr2 & SpatialResult.In) != 0;
				} else {
					inRange = (sr2 & SpatialResult.Out) != 0;
				}

				if (inRange) {
					ret.Add(this.Clone());
				}
				GC.KeepAlive(this);
				return ret;
			}

			interpolaters = new List<double>();
			count = 0;
			if (0 < crossPointArray.Length) {
				do {
					interpolaters.Add(crossPointArray[count]);
					count++;
				} while (count < crossPointArray.Length);
			}
			// Adding 1.0 and sorting closes the last interval at the curve's end; for example,
			// crossings 0.7 and 0.3 give the intervals [0,0.3], [0.3,0.7] and [0.7,1].
			interpolaters.Add(1.0);
			interpolaters.Sort();

			// Each entry is used as the parameter of the vertex at the same index in pl, so the
			// vertices that fall inside an interval can be found.
			interpolaterList = pl.GetInterpolaterArrayXY(Closed);

			vectorS = pl[0];
			itpStart = 0;
			ij = 1;
			foreach (double itp2 in interpolaters) {
				itp = itp2;

				endPt = pl.LerpXY(Closed, itp);
				// Each interval is classified by its midpoint; for [0.3,0.7] the point at 0.5 is
				// tested.
				vectorMid = pl.LerpXY(Closed, (itp + itpStart) * 0.5);
				sr = rangePoints.SpatialXY(vectorMid);
				if ((sr & SpatialResult.Cross) != 0) {
					inRange = true;
				} else if (inside) {
					inRange = (sr & SpatialResult.In) != 0;
				} else {
					inRange = (sr & SpatialResult.Out) != 0;
				}

				if (inRange) {
					spline = new Spline();
					spline.pointArray.Add(vectorS);
					// The piece runs from the previous cut point, through every original vertex
					// whose parameter lies before this cut, to the new cut point.
					if (ij < interpolaterList.Length) {
						while (ij < pl.Count && interpolaterList[ij] < itp) {
							startPt = pl[ij];
							spline.pointArray.Add(startPt);
							ij++;
							if (ij >= interpolaterList.Length) {
								break;
							}
						}
					}
					spline.pointArray.Add(endPt);

					spline.PenColor = PenColor;
					spline.PenWidth = PenWidth;
					spline.PenPattern = PenPattern;

					spline.CGColor = CGColor;
					// Pieces are always open and take only the pen and colour settings; hatch and
					// fill fields keep their defaults.
					spline.Closed = false;

					ret.Add(spline);
				} else {
					count = interpolaterList.Length;
					// A skipped interval still moves ij past its vertices, so the next kept piece
					// does not pick them up.
					while (ij < count && interpolaterList[ij] < itp) {
						ij++;
					}
				}

				// The cut point and its parameter become the start of the next interval.
				vectorS = endPt;
				itpStart = itp;
			}

			GC.KeepAlive(this);
			return ret;
		}
#endregion

		/// <summary>
		/// マウス捕捉処理用の検出点列を求める
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			int ii;
			Math.Bezier bezier;
			Math.Point et;

			Math.Point vectorBuffer;

			PointArray pointArray2 = pointArray;

			if (pointArray2.Count > 0) {
				Math.Point startPt = pointArray2[0];

				// Every stored point is offered for snapping: first, each interior point, then
				// last. A single-point spline offers the same point twice.
				searchPoints.AddPrimitivePoint(startPt, drawingSurface);
				if (1 < pointArray2.Count - 1) {
					for (int ii2 = 1; ii2 < pointArray2.Count - 1; ii2++) {
						vectorBuffer = pointArray2[ii2];
						searchPoints.AddPrimitivePoint(vectorBuffer, drawingSurface);
					}
				}
				et = pointArray2[pointArray2.Count - 1];
				searchPoints.AddPrimitivePoint(et, drawingSurface);

				// Clicks on the curve itself are caught through its Bezier segments, not through
				// straight chords.
				List<Math.Bezier> bl = GetBezierList();

				ii = 0;
				if (0 < bl.Count) {
					do {
						bezier = bl[ii];
						searchPoints.AddPrimitiveLine(bezier, drawingSurface);
						ii++;
					} while (ii < bl.Count);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動する
		/// </summary>
		public override void Move(Math.Point vector)
		{
			// Transforms only change the stored points; every derived curve is rebuilt from them
			// when it is next needed.
			pointArray.Move(vector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転する
		/// </summary>
		public override void Rotate(Matrix mat)
		{
			pointArray.Rotate(mat);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 伸縮する
		/// </summary>
		public override void Scale(double xscale, double yscale, double zscale)
		{
			pointArray.Scale(xscale, yscale, zscale);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 伸縮する
		/// </summary>
		public override void Scale(double scale)
		{
			pointArray.Scale(scale);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 反転する
		/// </summary>
		public override void Reverse(bool x, bool y, bool z)
		{
			pointArray.Reverse(x, y, z);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 境界ボックスを求める
		/// </summary>
		public override Box GetBoundingBox()
		{
			// The box is taken from the pass-through points, so curve bulges between points may
			// reach beyond it.
			Box pmb = pointArray.GetBoundingBox();

			GC.KeepAlive(this);
			return pmb;
		}

		/// <summary>
		/// 図形パラメータを求める
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			int ij;
			Math.Point vectorElem;

			parameter.SetValue(targetName + "PenColor", PenColor);
			parameter.SetValue(targetName + "PenWidth", PenWidth);
			parameter.SetValue(targetName + "PenPattern", PenPattern);
			parameter.SetValue(targetName + "CGColor", CGColor);
			parameter.SetValue(targetName + "Closed", Closed);

			ij = 0;
			if (0 < pointArray.Count) {
				do {
					vectorElem = pointArray[ij];
					// Each point is published as "Point" plus its index, starting at 0, which
					// SetParameter reads back.
					parameter.SetValue(targetName + "Point" + ij.ToString(), vectorElem);
					ij++;
				} while (ij < pointArray.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形パラメータを設定
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "Closed", ref Closed);

			int ij = 0;
			int count2 = 0;
			string p9 = "Point";
			Math.Point pt;

			pt = new Math.Point();
			// Reads Point0, Point1 and onward until a key is missing; indexes past the current
			// point count are read but ignored, so this never adds points.
			if (parameter.GetValue(targetName + p9 + count2.ToString(), ref pt)) {
				do {
					if (ij < pointArray.Count) {
						pointArray[ij] = pt;
					}
					ij++;
					count2 = ij;
					p9 = "Point";
				} while (parameter.GetValue(targetName + p9 + count2.ToString(), ref pt));
			}

			double xScale = 1;
			double yScale = 1;
			double zScale = 1;

			bool flg = parameter.GetValue(targetName + "X_Scale", ref xScale);
			bool flg2 = parameter.GetValue(targetName + "Y_Scale", ref yScale);
			bool flg3 = parameter.GetValue(targetName + "Z_Scale", ref zScale);
			// Scaling runs if any axis key is present; missing axes stay at 1, so only X_Scale=2
			// gives Scale(2,1,1).
			if ((flg | flg2) | flg3) {
				Scale(xScale, yScale, zScale);
			}
		}

		/// <summary>
		/// 図形パラメトリック点パラメータを求める
		/// </summary>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		/// <summary>
		/// 図形パラメトリック軸パラメータを求める
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
			// Seeds the scale key for the chosen axis with 1.0, a neutral value that SetParameter
			// applies as a scale.
			switch (axis) {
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

		/// <summary>
		/// 線の色を獲得する
		/// </summary>
		public override short GetPenColor()
		{
			return PenColor;
		}

		/// <summary>
		/// 線の太さを獲得する
		/// </summary>
		public override short GetPenWidth()
		{
			return PenWidth;
		}

		/// <summary>
		/// 線種を獲得する
		/// </summary>
		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		/// 係被格する模様のスタイルを獲得する
		/// </summary>
		public override short GetHatchStyle()
		{
			return HatchStyle;
		}

		/// <summary>
		/// 係被格する模様のピッチを獲得する
		/// </summary>
		public override float GetHatchPitch()
		{
			return HatchPitch;
		}

		/// <summary>
		/// 係被格模様の線の太さを獲得する
		/// </summary>
		public override short GetHatchWidth()
		{
			return HatchWidth;
		}

		/// <summary>
		/// 着色実色を獲得する
		/// </summary>
		public override uint GetCGColor()
		{
			return CGColor;
		}

		/// <summary>
		/// 線の色を設定する
		/// </summary>
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		/// <summary>
		/// 線の太さを設定する
		/// </summary>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		/// <summary>
		/// 線種を設定する
		/// </summary>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		/// <summary>
		/// 係被格する模様のスタイルを設定する
		/// </summary>
		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		/// <summary>
		/// 係被格する模様のピッチを設定する
		/// </summary>
		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		/// <summary>
		/// 係被格模様の線の太さを設定する
		/// </summary>
		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		/// <summary>
		/// 着色実色を設定する
		/// </summary>
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		/// <summary>
		/// 基準点を獲得する
		/// </summary>
		public override Math.Point GetBasePoint()
		{
			// The base point is the point list's centre, recomputed on each call.
			return CenterPoint;
		}

		/// <summary>
		/// 指定した二点による線分で最も近い交点を投影して求める
		/// </summary>
		public override PointArray GetCrossPointXY(Math.Point s, Math.Point e)
		{
			bool tmpClosed = Closed;

			// Intersects the segment from s to e with the closed-as-needed polyline at tolerance
			// 0.001, then projects the hits onto the line through s and e.
			PointArray pointArray = Math.Line.ProjectXY(s, e, GetPolyline().GetCrossPointXY(tmpClosed, s, e, 0.001, false));

			GC.KeepAlive(this);
			return pointArray;
		}

		/// <summary>
		/// 指定したプリミティブと等しいプリミティブか？
		/// </summary>
		public override bool IsNearPrimitiveForOverlapEntity(Primitive prim)
		{
			Spline spline = prim as Spline;

			if (spline == null) {
				return false;
			}

			// Two splines match only when both are open or both are closed and their points are
			// near; pen, hatch and colour settings are not compared.
			if (Closed != spline.Closed) {
				return false;
			}

			if (!pointArray.IsNear(spline.pointArray)) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
	}
}
