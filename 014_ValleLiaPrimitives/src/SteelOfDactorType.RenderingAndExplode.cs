/*
 * Turns a steel profile primitive into output for four consumers: screen drawing items,
 * hidden-line items, shading triangles and exploded 2D primitives. The drawing and hidden-line
 * methods first copy the geometry properties into locals and, when a drawing surface is given,
 * transform and scale those locals. In every method but shading, the code then takes one of two
 * paths. When neither end is cut, the outline points from GetPoints are passed to the
 * AddDrawItemTo, AddHatchItemTo and AddPaintItemTo helpers. When either end is cut, a mesh from
 * CreateMesh supplies the lines, hatching and fill. Broken lines from GetBrokenLines always go
 * into their own item with pen pattern 2.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	public partial class SteelOfDactorType : Primitive
	{
		//描画アイテムの追加
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// pen1 collects visible segments and pen2 hidden ones; each stays null when its part
			// is switched off, and AddDrawItemTo receives both.
			GdiItem pen1, pen2;

			// Read into locals so the surface transform below can be applied to them before
			// GetPoints and CreateMesh use them.
			Math.Point basePoint = this.BasePoint, normal = this.Normal, vector = this.Vector;
			double depth = this.Depth, thickness = this.Thickness;
			double heightA = this.HeightA, heightB = this.HeightB, heightLip = this.HeightLip;
			CutTypeFlag cutTypeOfLower = this.CutTypeOfLower, cutTypeOfUpper = this.CutTypeOfUpper;
			double cutAngleOfLower = this.CutAngleOfLower, cutAngleOfUpper = this.CutAngleOfUpper;
			short hatchStyle; float hatchPitch;

			//表示面積の拡張
			if (drawingSurface != null)
			{
				//初期条件の拡張
				basePoint *= drawingSurface.TransformMatrix;
				// The base point takes both the matrix and the scale, while normal and vector are
				// directions and take only the matrix; the lengths are scaled on their own below.
				basePoint *= drawingSurface.TransformScale;
				normal *= drawingSurface.TransformMatrix;
				vector *= drawingSurface.TransformMatrix;

				// Every length is multiplied by the same factor so the profile keeps its
				// proportions, e.g. TransformScale 2 turns a depth of 100 into 200; cut angles are
				// left as they are.
				depth = drawingSurface.TransformScale * depth;
				thickness = drawingSurface.TransformScale * thickness;
				heightA = drawingSurface.TransformScale * heightA;
				heightB = drawingSurface.TransformScale * heightB;
				heightLip = drawingSurface.TransformScale * heightLip;
			}

			//方向の取得
			byte directionFlag = GetDirectionFlag(normal, vector);

			//表示位置の取得
			PointArray points = GetPoints(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);

			// With both ends uncut the outline points are enough; otherwise the code takes the
			// mesh path in the else branch.
			if (cutTypeOfLower == CutTypeFlag.None && cutTypeOfUpper == CutTypeFlag.None)
			{
				// Both pens start null so that the check further down adds only the pens actually
				// created.
				pen1 = pen2 = null;

				//表示線
				if (!NoneShowPart)
				{
					// Visible lines are built when hidden-line processing on the entity has not
					// finished, when this primitive opts out of hidden-line removal, or when its
					// shown part is itself drawn hidden.
					if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
					{
						pen1 = new GdiItem();
						pen1.Hide = HideShowPart;
						pen1.PenColor = this.PenColor;
						pen1.PenWidth = this.PenWidth;
						pen1.PenPattern = this.PenPattern;

						//切欠き線の追加
						if (IsShowBrokenLine(directionFlag))
						{
							// Broken lines always use pen pattern 2, whatever PenPattern holds,
							// and this item is added to the entity before pen1.
							GdiItem pen = new GdiItem();
							pen.Hide = HideShowPart;
							pen.PenColor = this.PenColor;
							pen.PenWidth = this.PenWidth;
							pen.PenPattern = 2;
							foreach (Math.Line line in GetBrokenLines(points, directionFlag))
							{
								pen.AddLine(line);
							}
							drawEntity.AddGdiItem(pen);
						}
					}
				}

				//隠し線
				if (!NoneHidePart)
				{
					// The hidden pen copies the visible pen's colour, width and pattern and
					// differs only in Hide being true.
					pen2 = new GdiItem();
					pen2.Hide = true;
					pen2.PenColor = this.PenColor;
					pen2.PenWidth = this.PenWidth;
					pen2.PenPattern = this.PenPattern;
				}

				// Only AddDrawItemTo decides which segments go to which pen, so it is called
				// whenever at least one pen exists.
				if (pen1 != null || pen2 != null)
				{
					//線分の追加
					AddDrawItemTo(pen1, pen2, points, directionFlag);

					//GDIアイテムの追加
					if (pen1 != null)
					{
						drawEntity.AddGdiItem(pen1);
					}
					if (pen2 != null)
					{
						drawEntity.AddGdiItem(pen2);
					}
				}

				//ハッチング
				if (!NoneShowPart && (hatchStyle = this.HatchStyle) != 0)
				{
					if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
					{
						hatchPitch = this.HatchPitch;
						HatchStyle hatchStyleObject = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (hatchStyleObject != null)
						{
							GdiItem hatch = new GdiItem();
							hatch.Hide = HideShowPart;
							hatch.PenColor = this.PenColor;
							// The hatch pen width comes from the style and HatchWidth, cast to
							// short, and the hatch always uses pattern 1.
							hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleObject, this.HatchWidth);
							hatch.PenPattern = 1;
							AddHatchItemTo(hatch, hatchStyleObject, points, directionFlag);
							drawEntity.AddGdiItem(hatch);
						}
					}
				}

				//面塗り
				if (ShowPaint && !drawEntity.NonePaint)
				{
					// The fill is skipped when the entity sets NonePaint; the primitive's
					// AlwaysPaint is passed on to the fill item.
					FillItem paint = new FillItem();
					paint.PenColor = this.PenColor;
					paint.Alpha = this.AlphaPaint;
					paint.Always = AlwaysPaint;
					AddPaintItemTo(paint, points, directionFlag);
					drawEntity.AddFillItem(paint);
				}
			}
			else
			{
				//表示線
				List<PointFArray> lines, brokens;
				// GetDrawLine fills both lists from the mesh; the first feeds the visible pen and
				// the second feeds the hidden pen further down.
				lines = new List<PointFArray>();
				brokens = new List<PointFArray>();
				Math.Mesh mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);
				mesh.GetDrawLine(lines, brokens);
				// Collects every segment emitted so far, broken lines first, so that later
				// segments lying on the same place are not drawn twice.
				List<Math.Line> list = new List<Math.Line>();

				pen1 = null;
				if (!NoneShowPart)
				{
					if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
					{
						pen1 = new GdiItem();
						pen1.Hide = HideShowPart;
						pen1.PenColor = this.PenColor;
						pen1.PenWidth = this.PenWidth;
						pen1.PenPattern = this.PenPattern;

						//切欠き線の追加
						if (IsShowBrokenLine(directionFlag))
						{
							GdiItem pen = new GdiItem();
							pen.Hide = HideShowPart;
							pen.PenColor = this.PenColor;
							pen.PenWidth = this.PenWidth;
							pen.PenPattern = 2;
							foreach (Math.Line line in GetBrokenLines(points, directionFlag))
							{
								pen.AddLine(line);
								// Recording broken segments here keeps the mesh outline from
								// drawing the same edge again in a solid pattern.
								list.Add(line);
							}
							drawEntity.AddGdiItem(pen);
						}
					}
				}

				//隠し線
				pen2 = null;
				if (!NoneHidePart)
				{
					pen2 = new GdiItem();
					pen2.Hide = true;
					pen2.PenColor = this.PenColor;
					pen2.PenWidth = this.PenWidth;
					pen2.PenPattern = this.PenPattern;
				}

				if (pen1 != null)
				{
					//ポリラインの追加
					for (int n = 0; n < lines.Count; n++)
					{
						// A polyline of k points gives k-1 segments, e.g. 5 points give 4, and one
						// with 0 or 1 points gives none.
						for (int t = 0; t < lines[n].Count - 1; t++)
						{
							// The PointF values are converted to Math.Point so that a Math.Line
							// can be built from them.
							PointF o = lines[n][t + 1]; Math.Point p2 = o;
							PointF p = lines[n][t]; Math.Point p1 = p;
							Math.Line line = new Math.Line(p1, p2);
							bool exists = false;
							foreach (Math.Line l in list)
							{
								// A segment counts as a duplicate when it matches a stored one in
								// either direction, so A→B equals B→A; only XY positions are
								// compared, through IsNearXY.
								if (line.S.IsNearXY(l.S) && line.E.IsNearXY(l.E) || line.E.IsNearXY(l.S) && line.S.IsNearXY(l.E))
								{
									exists = true;
									break;
								}
							}
							// The new segment is recorded so that later copies, in this pass and
							// in the hidden pass, are skipped.
							if (!exists)
							{
								pen1.AddLine(line);
								list.Add(line);
							}
						}
					}

					//GDIアイテムの追加
					drawEntity.AddGdiItem(pen1);
				}

				//隠し線
				if (pen2 != null)
				{
					//ポリラインの追加
					for (int b = 0; b < brokens.Count; b++)
					{
						// Hidden segments are checked against the same list, which already holds
						// the visible and broken segments, so an edge drawn as visible is not
						// drawn again as hidden.
						for (int c = 0; c < brokens[b].Count - 1; c++)
						{
							PointF f = brokens[b][c + 1]; Math.Point p2 = f;
							PointF e = brokens[b][c]; Math.Point p1 = e;
							Math.Line line = new Math.Line(p1, p2);
							bool exists = false;
							foreach (Math.Line l in list)
							{
								if (line.S.IsNearXY(l.S) && line.E.IsNearXY(l.E) || line.E.IsNearXY(l.S) && line.S.IsNearXY(l.E))
								{
									exists = true;
									break;
								}
							}
							if (!exists)
							{
								pen2.AddLine(line);
								list.Add(line);
							}
						}
					}

					//GDIアイテムの追加
					drawEntity.AddGdiItem(pen2);
				}

				//ハッチング
				if (!NoneShowPart && (hatchStyle = this.HatchStyle) != 0)
				{
					if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
					{
						hatchPitch = this.HatchPitch;
						HatchStyle hatchStyleObject = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (hatchStyleObject != null)
						{
							GdiItem hatch = new GdiItem();
							hatch.Hide = HideShowPart;
							hatch.PenColor = this.PenColor;
							hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleObject, this.HatchWidth);
							hatch.PenPattern = 1;
							// On this path the hatching is computed from the mesh instead of the
							// outline points.
							hatch.AddHatch(mesh, hatchStyleObject);
							drawEntity.AddGdiItem(hatch);
						}
					}
				}

				//面塗り
				if (ShowPaint && !drawEntity.NonePaint)
				{
					FillItem paint = new FillItem();
					paint.PenColor = this.PenColor;
					paint.Alpha = this.AlphaPaint;
					paint.Always = AlwaysPaint;
					// The fill covers the whole mesh instead of an outline built by
					// AddPaintItemTo.
					paint.AddMesh(mesh);
					drawEntity.AddFillItem(paint);
				}
			}
		}

		//隠し線アイテムの追加
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			Math.Point basePoint = this.BasePoint, normal = this.Normal, vector = this.Vector;
			double depth = this.Depth, thickness = this.Thickness;
			double heightA = this.HeightA, heightB = this.HeightB, heightLip = this.HeightLip;
			CutTypeFlag cutTypeOfLower = this.CutTypeOfLower, cutTypeOfUpper = this.CutTypeOfUpper;
			double cutAngleOfLower = this.CutAngleOfLower, cutAngleOfUpper = this.CutAngleOfUpper;
			short hatchStyle; float hatchPitch;

			//表示面積の拡張
			if (drawingSurface != null)
			{
				//初期条件の拡張
				basePoint *= drawingSurface.TransformMatrix;
				basePoint *= drawingSurface.TransformScale;
				normal *= drawingSurface.TransformMatrix;
				vector *= drawingSurface.TransformMatrix;

				depth = drawingSurface.TransformScale * depth;
				thickness = drawingSurface.TransformScale * thickness;
				heightA = drawingSurface.TransformScale * heightA;
				heightB = drawingSurface.TransformScale * heightB;
				heightLip = drawingSurface.TransformScale * heightLip;
			}

			//要素アイテムの作成
			HiddenEntityItem item = new HiddenEntityItem();
			// The item's flag is the inverse of the primitive's HL_NotHiddenInEntity.
			item.HiddenLineInEntity = !HL_NotHiddenInEntity;
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = this.PenColor;
			item.CrossLinePenWidth = this.PenWidth;
			item.CrossLinePenPattern = this.PenPattern;

			// Lines are registered only when the shown part is visible, not drawn hidden, takes
			// part in hidden-line removal and the entity has not finished; the meshes further down
			// are added in every case.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				//方向の取得
				byte directionFlag = GetDirectionFlag(normal, vector);

				//表示位置の取得
				PointArray points = GetPoints(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);

				if (cutTypeOfLower == CutTypeFlag.None && cutTypeOfUpper == CutTypeFlag.None)
				{
					// Single-bit flags 1, 2, 4, 8, 16 and 32 leave HiddenLineInItem as the new
					// item holds it, and any other value, such as 0 or 3, sets it to true.
					switch (directionFlag)
					{
						case 1:
						case 2:
						case 4:
						case 8:
						case 16:
						case 32:
							break;
						default:
							item.HiddenLineInItem = true;
							break;
					}

					//切欠線
					if (IsShowBrokenLine(directionFlag))
					{
						// Broken lines go into a separate item with both hidden flags off, and it
						// is added to the entity before the main item.
						HiddenLine pen = new HiddenLine();
						pen.PenColor = this.PenColor;
						pen.PenWidth = this.PenWidth;
						pen.PenPattern = 2;
						foreach (Math.Line line in GetBrokenLines(points, directionFlag))
						{
							pen.AddLine(line);
						}
						HiddenEntityItem item1 = new HiddenEntityItem();
						item1.HiddenLineInEntity = false;
						item1.HiddenLineInItem = false;
						item1.CrossLinePenColor = this.PenColor;
						item1.CrossLinePenWidth = this.PenWidth;
						item1.CrossLinePenPattern = this.PenPattern;
						item1.HiddenLines.Add(pen);
						hiddenEntity.Add(item1);
					}

					//線分
					HiddenLine items = new HiddenLine();
					items.PenColor = this.PenColor;
					items.PenWidth = this.PenWidth;
					items.PenPattern = this.PenPattern;
					// Passing null as the second pen sends every segment into this one line set.
					AddDrawItemTo(items, null, points, directionFlag);
					item.HiddenLines.Add(items);

					//ハッチング
					if ((hatchStyle = this.HatchStyle) != 0)
					{
						hatchPitch = this.HatchPitch;
						HatchStyle hatchStyleObject = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (hatchStyleObject != null)
						{
							HiddenLine hatch = new HiddenLine();
							hatch.PenColor = this.PenColor;
							hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleObject, this.HatchWidth);
							hatch.PenPattern = 1;
							AddHatchItemTo(hatch, hatchStyleObject, points, directionFlag);
							item.HiddenLines.Add(hatch);
						}
					}
				}
				else
				{
					//切欠線
					if (IsShowBrokenLine(directionFlag))
					{
						HiddenLine pen = new HiddenLine();
						pen.PenColor = this.PenColor;
						pen.PenWidth = this.PenWidth;
						pen.PenPattern = 2;
						foreach (Math.Line line in GetBrokenLines(points, directionFlag))
						{
							pen.AddLine(line);
						}
						HiddenEntityItem item1 = new HiddenEntityItem();
						item1.HiddenLineInEntity = false;
						item1.HiddenLineInItem = false;
						item1.CrossLinePenColor = this.PenColor;
						item1.CrossLinePenWidth = this.PenWidth;
						item1.CrossLinePenPattern = this.PenPattern;
						item1.HiddenLines.Add(pen);
						hiddenEntity.Add(item1);
					}

					//線分
					HiddenLine items = new HiddenLine();
					items.PenColor = this.PenColor;
					items.PenWidth = this.PenWidth;
					items.PenPattern = this.PenPattern;
					List<PointFArray> lines = new List<PointFArray>();
					Math.Mesh mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);
					// Passing null for the second list collects only the first set of lines; on
					// the cut path HiddenLineInItem is always set to true.
					mesh.GetDrawLine(lines, null);
					items.AddPolyline(lines);
					item.HiddenLineInItem = true;
					item.HiddenLines.Add(items);

					//ハッチング
					if ((hatchStyle = this.HatchStyle) != 0)
					{
						hatchPitch = this.HatchPitch;
						HatchStyle hatchStyleObject = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
						if (hatchStyleObject != null)
						{
							HiddenLine hatch = new HiddenLine();
							hatch.PenColor = this.PenColor;
							hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleObject, this.HatchWidth);
							hatch.PenPattern = 1;
							hatch.AddHatch(mesh, hatchStyleObject);
							item.HiddenLines.Add(hatch);
						}
					}
				}
			}
			// This mesh is built on both paths, even when the line-registration block above was
			// skipped, and its back faces and unused vertices are removed before use.
			Math.Mesh mesh1 = CreateMesh(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper);
			mesh1.DeleteBackFace();
			mesh1.PurgeVertex();
			if (!HL_NoneHideMesh)
			{
				// The same mesh object can be added to up to four of the item's mesh lists.
				item.HideMeshes.Add(mesh1);
				if (!HL_NoneGapHideMesh)
				{
					float gap = hiddenEntity.Gap;
					// A gap mesh is built only for a positive gap, through the CreateMesh overload
					// that takes the gap as an extra argument.
					if (gap > 0)
					{
						Math.Mesh mesh = CreateMesh(basePoint, normal, vector, heightA, heightB, heightLip, thickness, depth, cutTypeOfLower, cutAngleOfLower, cutTypeOfUpper, cutAngleOfUpper, gap);
						mesh.DeleteBackFace();
						mesh.PurgeVertex();
						item.GapHideMeshes.Add(mesh);
					}
				}
			}

			if (!HL_NoneCrossLineMesh)
			{
				item.CrossLineMeshes.Add(mesh1);
			}
			if (!HL_NoneHideMeshInEntity)
			{
				item.HideMeshesInEntity.Add(mesh1);
			}
			if (!HL_NoneCrossLineMeshInEntity)
			{
				item.CrossLineMeshesInEntity.Add(mesh1);
			}

			// The main item is added last, after any broken-line item.
			hiddenEntity.Add(item);
		}

		//陰影アイテムの追加
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Shading uses the stored properties directly, with no surface transform.
			if (!NoneShowPart && !HideShowPart)
			{
				//陰影アイテムの作成
				ShadingItem item = new ShadingItem();
				item.Color = this.CGColor;
				item.AlphaType = ShadingAlphaType;
				// The shading code indexes 28 points: 0–13 form one face and 14–27 the other, with
				// point n+14 paired with point n.
				PointArray points = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, HeightLip, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);

				Math.Point pnA = YVector, pnN = -Normal, pn;

				// The first 14 vertices take -Normal as their normal and the next 14 take Normal,
				// so vertex indices match point indices for both faces.
				for (int n = 0; n < 14; n ++)
				{
					Math.Point p = points[n]; item.AddVertex(p, pnN);
				}
				pnN = Normal;
				for (int n = 14; n < 28; n ++)
				{
					pn = points[n]; item.AddVertex(pn, pnN);
				}
				// Each of the 14 edges adds four vertices, point n, the next point (13 wraps to 0)
				// and their partners offset by 14, stored at indices 28+4n to 31+4n; for n=13
				// these are points 13, 0, 14 and 27.
				for (int n = 0; n < 14; n ++)
				{
					int i, i2, i3;
					i = (n != 13) ? n + 1 : 0; i2 = i + 14; i3 = n + 14;

					Math.Point p = points[n];
					Math.Point p1 = points[i];
					Math.Point p2 = points[i2];
					Math.Point p3 = points[i3];
					Math.Point pn1;

					// Edges 0, 4 and 9 take Vector, edges 1 and 8 take pnA, edge 2 takes -Vector
					// and edges 3 and 10 take -pnA; every other edge gets the unit cross product
					// of its direction with Normal.
					switch (n)
					{
						case 0:
						case 4:
						case 9:
							pn = Vector;
							break;
						case 1:
						case 8:
							pn = pnA;
							break;
						case 2:
							pn = -Vector;
							break;
						case 3:
						case 10:
							pn = -pnA;
							break;
						default:
							Math.Point p4 = p; pn1 = p1;
							pn = Math.Point.Cross(pn1 - p4, Normal).UnitVector();
							break;
					}

					item.AddVertex(p, pn);
					item.AddVertex(p1, pn);
					item.AddVertex(p2, pn);
					item.AddVertex(p3, pn);
				}
				// Five four-index calls tile face 0–13, and the next five repeat the same pattern
				// offset by 14 for face 14–27.
				item.AddTriangle(11, 12, 13, 0);
				item.AddTriangle(0, 1, 2, 10);
				item.AddTriangle(10, 2, 3, 9);
				item.AddTriangle(9, 3, 4, 5);
				item.AddTriangle(8, 7, 6, 5);
				item.AddTriangle(25, 26, 27, 14);
				item.AddTriangle(14, 15, 16, 24);
				item.AddTriangle(24, 16, 17, 23);
				item.AddTriangle(23, 17, 18, 19);
				item.AddTriangle(22, 21, 20, 19);
				// n runs 30, 34, … 82, 14 times, so each call takes the side vertices 28+4k to
				// 31+4k; the first uses 28–31 and the last 80–83.
				for (int n = 30; n < 86; n += 4)
				{
					item.AddTriangle((short)(n - 2), (short)(n - 1), (short)n, (short)(n + 1));
				}
				// Edge lines are added only when the settings request them for this entity's
				// material type, and they index the face vertices 0–27, not the side copies.
				if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
				{
					for (int n = 0; n < 14; n ++)
					{
						int i, i3;
						i = (n != 13) ? n + 1 : 0; i3 = n + 14;
						short n1 = (short)n;
						// For each n this adds the edge joining the two faces, n to n+14, plus the
						// outline edge on each face.
						item.AddLine(n1, (short)i3);
						item.AddLine(n1, (short)i);
						item.AddLine((short)i3, (short)(i + 14));
					}
				}

				//要素アイテムへの追加
				shadingEntity.Add(item);
			}
		}

		//平面に展開するプリミティブのリストを求める
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			PrimitiveList list = new PrimitiveList();

			Box box = GetBoundingBox();
			// Anything is produced only when the bounding box is not reported as Inside the range;
			// otherwise the empty list is returned.
			if (explode2DSettings.Range.Contains3D(box) != Math.Rectangle.ContainsRes.Inside)
			{
				//方向の取得
				byte directionFlag = GetDirectionFlag(Normal, Vector);

				//表示位置の取得
				PointArray points = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, HeightLip, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);

				if (CutTypeOfLower == CutTypeFlag.None && CutTypeOfUpper == CutTypeFlag.None)
				{
					//線分の作成
					PrimitiveCreator pen = new PrimitiveCreator();
					pen.PenColor = PenColor;
					pen.PenWidth = PenWidth;
					pen.PenPattern = PenPattern;
					AddDrawItemTo(pen, null, points, directionFlag);

					//表示線
					if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine))
					{
						foreach (Primitive primitive in pen.List)
						{
							// Each created primitive inherits HL_NoneHiddenLine and is exploded in
							// turn, with a null envelope.
							primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
							list.AddRange(primitive.Explode2D(explode2DSettings, null));
						}

						//切欠き線
						if (IsShowBrokenLine(directionFlag))
						{
							PrimitiveCreator pen2 = new PrimitiveCreator();
							pen2.PenColor = PenColor;
							pen2.PenWidth = PenWidth;
							pen2.PenPattern = 2;
							foreach (Math.Line line in GetBrokenLines(points, directionFlag))
							{
								pen2.AddLine(line);
							}
							foreach (Primitive primitive in pen2.List)
							{
								primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
								list.AddRange(primitive.Explode2D(explode2DSettings, null));
							}
						}

						//ハッチング
						short hatchStyle = this.HatchStyle;
						if (hatchStyle != 0)
						{
							float hatchPitch = this.HatchPitch;
							HatchStyle hatchStyleObject = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
							if (hatchStyleObject != null)
							{
								PrimitiveCreator hatch = new PrimitiveCreator();
								hatch.PenColor = PenColor;
								hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleObject, HatchWidth);
								hatch.PenPattern = 1;
								AddHatchItemTo(hatch, hatchStyleObject, points, directionFlag);
								foreach (Primitive primitive in hatch.List)
								{
									primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
									list.AddRange(primitive.Explode2D(explode2DSettings, null));
								}
							}
						}
					}

					//面塗り
					if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
					{
						PrimitiveCreator paint = new PrimitiveCreator();
						paint.PenColor = PenColor;
						paint.AlphaPaint = AlphaPaint;
						paint.AlwaysPaint = AlwaysPaint;
						AddPaintItemTo(paint, points, directionFlag);
						foreach (Primitive primitive in paint.List)
						{
							// Paint primitives are exploded without copying HL_NoneHiddenLine onto
							// them.
							list.AddRange(primitive.Explode2D(explode2DSettings, null));
						}
					}
				}
				else
				{
					List<PointFArray> lines = new List<PointFArray>();
					Math.Mesh mesh = CreateMesh(BasePoint, Normal, Vector, HeightA, HeightB, HeightLip, Thickness, Depth, CutTypeOfLower, CutAngleOfLower, CutTypeOfUpper, CutAngleOfUpper);
					// Only the first line list is collected, because the second argument is null.
					mesh.GetDrawLine(lines, null);

					//表示線
					if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
					{
						PrimitiveCreator pen = new PrimitiveCreator();
						pen.PenColor = PenColor;
						pen.PenWidth = PenWidth;
						pen.PenPattern = PenPattern;
						// The whole set of mesh polylines goes to the creator in one call.
						pen.AddPolyline(lines);
						foreach (Primitive primitive in pen.List)
						{
							primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
							list.AddRange(primitive.Explode2D(explode2DSettings, null));
						}

						//切欠き線
						if (IsShowBrokenLine(directionFlag))
						{
							PrimitiveCreator pen2 = new PrimitiveCreator();
							pen2.PenColor = PenColor;
							pen2.PenWidth = PenWidth;
							pen2.PenPattern = 2;
							foreach (Math.Line line in GetBrokenLines(points, directionFlag))
							{
								pen2.AddLine(line);
							}
							foreach (Primitive primitive in pen2.List)
							{
								primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
								list.AddRange(primitive.Explode2D(explode2DSettings, null));
							}
						}

						//ハッチング
						short hatchStyle = this.HatchStyle;
						if (hatchStyle != 0)
						{
							float hatchPitch = this.HatchPitch;
							HatchStyle hatchStyleObject = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
							if (hatchStyleObject != null)
							{
								PrimitiveCreator hatch = new PrimitiveCreator();
								hatch.PenColor = PenColor;
								hatch.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyleObject, HatchWidth);
								hatch.PenPattern = 1;
								// As in drawing, on the cut path the hatching comes from the mesh.
								hatch.AddHatch(mesh, hatchStyleObject);
								foreach (Primitive primitive in hatch.List)
								{
									primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
									list.AddRange(primitive.Explode2D(explode2DSettings, null));
								}
							}
						}
					}

					//面塗り
					if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
					{
						PrimitiveCreator paint = new PrimitiveCreator();
						paint.PenColor = PenColor;
						paint.AlphaPaint = AlphaPaint;
						paint.AlwaysPaint = AlwaysPaint;
						paint.AddPaint(mesh);
						foreach (Primitive primitive in paint.List)
						{
							list.AddRange(primitive.Explode2D(explode2DSettings, null));
						}
					}
				}
			}
			// The list may be empty, either because of the range check or because every part was
			// switched off.
			return list;
		}
	}
}
