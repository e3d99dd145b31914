/*
 * Computes placement points for parts in a plan-view drag: a sprinkler grid fitted to a picked
 * region, an emergency-lighting grid inside a dragged rectangle, and the height of a picked spot
 * point. The sprinkler path maps the region into the pick's plane, snaps a pitch grid to it, marks
 * cells that are inside the region, cross its edge or close gaps in spray coverage, and maps them
 * back. The lighting path takes count, spacing and padding for each side from GetBSquareInfo and
 * GetASquareInfo, and calls CreateEntity once per point through createArg.SpotPoint. Panel state
 * and createArg are shared by all of these.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using Circle = ValleLia.Math.Circle;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCreate : Command
	{
		#region ビュー操作

		/// <summary>
		/// Returns sprinkler positions for rubberRange in model coordinates. The placed cell
		/// nearest the pick comes first, and the rest follow column by column. A missing pick, a
		/// pitch below MaxCount or a negative radius gives an empty array.
		/// </summary>
		private PointArray GetPoints_CreateEntityBaseSelectBasePoint(
			SelectedPoint basePoint, PointArray rubberRange)
		{
			var points = new PointArray();
			if (basePoint == null)
			{
				return points;
			}

			// Grid pitch along the plane X and Y. Throughout this method, cell (col,row) sits at
			// (col*w + offsetX, row*h + offsetY).
			var w = alignmentPanel.SprinklerPitchW;
			var h = alignmentPanel.SprinklerPitchH;
			if (w < MaxCount || h < MaxCount)
			{
				return points;
			}

			if (createArg.SprayWaterCircleRadius < 0)
			{
				return points;
			}

			#region スプリンクラー座標セット

			var p = basePoint.Point;

			if (createArg.IsConnectMode)
			{
				// In connect mode the grid is anchored at the point that GetSelectedPoint derives
				// from the pick, not at the raw picked point.
				p = GetSelectedPoint(basePoint);
			}

			//指示点の平面座標系に変換する。
			var vm = Matrix.ToPlane(basePoint.Normal, basePoint.Vector);
			// invVm maps plane coordinates back to the model and is applied to every returned
			// point.
			var invVm = Matrix.FromPlane(basePoint.Normal, basePoint.Vector);
			p *= vm;
			//四捨五入して、誤差を無くす。
			p.Round();

			//2D領域点
			var p2ds = new Point2DArray();

			//高さ情報は不要
			foreach (Point rp in rubberRange)
			{
				// Each region vertex is taken into the pick's plane and its Z is dropped, so the
				// containment and edge tests below are purely 2D.
				var rp2 = rp;
				rp2 *= vm;
				p2ds.Add(new Point2D(rp2.X, rp2.Y));
			}

			//最大値
			var max2d = p2ds.Maximum();
			//最小値
			var min2d = p2ds.Minimum();

			// The bounding box is rounded the same way as p. Its minimum fixes where the grid
			// starts and its maximum fixes the counts.
			max2d.Round();
			min2d.Round();

			var initP = Point.Empty;
			var alignmentPoints =
				GetSprinklerAlignmentPoints(initP);

			var alignmentP = Point.Empty;
			// AlignmentIndex is one-based. A value of 0 or less keeps the plane origin as the
			// reference; otherwise the chosen alignment point is taken into the plane and the pick
			// is measured from it.
			var revA = createArg.AlignmentIndex;
			if (revA > 0)
			{
				alignmentP = alignmentPoints[revA - 1] * vm;
			}

			var baseX = alignmentP.X;
			var baseY = alignmentP.Y;

			// The offsets start as the pick relative to the reference. They are then moved by
			// whole pitches until the first column and row lie within one pitch of the region
			// minimum, which keeps the pick on a grid line.
			var offsetX = p.X - baseX;
			var offsetY = p.Y - baseY;

			//領域の最小座標の手前までスプリンクラーの開始座標を移動する。
			var minvpX = min2d.X;
			// Pick below the minimum: step up by w until it is less than one pitch below minX, or
			// reaches it. Example: minX 0, offsetX -2500, w 1000 gives -1500, then -500, where it
			// stops.
			if (offsetX < minvpX)
			{
				var max = minvpX;
				var cw = (double)w;
				for (;;)
				{
					offsetX = cw + offsetX;
					if ((minvpX - offsetX) < cw)
					{
						break;
					}

					if (offsetX >= max)
					{
						break;
					}
				}
			}
			else
			{
				// Pick above the minimum: step down by w until it is less than one pitch above
				// minX. Example: minX 0, offsetX 2500, w 1000 gives 1500, then 500, where it
				// stops.
				var max = minvpX;
				if (max < offsetX)
				{
					var cw = (double)w;
					do
					{
						offsetX -= cw;
						if ((offsetX - minvpX) < cw)
						{
							break;
						}
					}
					while (max < offsetX);
				}
			}

			var minvpY = min2d.Y;
			// The same stepping is applied to rows, using pitch h.
			if (offsetY < minvpY)
			{
				var max = minvpY;
				var ch = (double)h;
				for (;;)
				{
					offsetY = ch + offsetY;
					if ((minvpY - offsetY) < ch)
					{
						break;
					}

					if (offsetY >= max)
					{
						break;
					}
				}
			}
			else
			{
				var max = minvpY;
				if (max < offsetY)
				{
					var ch = (double)h;
					do
					{
						offsetY -= ch;
						if ((offsetY - minvpY) < ch)
						{
							break;
						}
					}
					while (max < offsetY);
				}
			}

			var xCount = 0;
			var yCount = 0;
			// Counts the cells from the start up to the maximum; the difference is truncated to
			// int before it is divided by the pitch. Example: maxX 5500, offsetX 500, w 1000 gives
			// 5000 / 1000 + 1 = 6 columns, from 500 to 5500.
			if (w > 0)
			{
				xCount = (int)(max2d.X - offsetX) / w + 1;
			}

			if (h > 0)
			{
				yCount = (int)(max2d.Y - offsetY) / h + 1;
			}

			//領域の外周に1つずつ広げる
			if (!alignmentPanel.SprinklerInsideAreaOnly)
			{
				// Adds one extra ring of cells on every side, so that cells just outside the
				// region can be picked up by the crossing and gap tests below.
				xCount = xCount + 2;
				yCount = yCount + 2;
				offsetX = offsetX - w;
				offsetY = offsetY - h;
			}

			#endregion

			#region 初期化

			// The region outline as a closed polygon at Z 0. In every edge loop below, the last
			// vertex wraps back to the first.
			var pointList = new PointArray();
			for (var ii = 0; ii < p2ds.Count; ii++)
			{
				var p2dl = p2ds[ii];
				var p3dl = new Point(p2dl.X, p2dl.Y, 0.0);
				pointList.Add(p3dl);
			}

			// checkSprinkler is indexed [row][col], with yCount rows of xCount flags. A true flag
			// means a sprinkler is placed in that cell.
			var checkSprinkler = new bool[yCount][];
			for (var row = 0; row < yCount; row++)
			{
				checkSprinkler[row] = new bool[xCount];
			}

			#endregion

			#region 領域内のスプリンクラーの判定

			// The pick measured from the reference, the same way the offsets began. It is used
			// only to choose the placed cell nearest the pick.
			var point = new Point2D(p.X - baseX, p.Y - baseY);
			for (var col = 0; col < xCount; col++)
			{
				for (var row = 0; row < yCount; row++)
				{
					var p3dl = new Point(col * w + offsetX, row * h + offsetY, 0.0);
					// A cell counts when its centre is inside the outline or on it, meaning any
					// result other than Outside.
					if (pointList.SpatialXY(p3dl) != SpatialResult.Outside)
					{
						checkSprinkler[row][col] = true;
					}
				}
			}

			if (!alignmentPanel.SprinklerInsideAreaOnly)
			{
				#region 領域と交差するスプリンクラーの判定

				for (var col = 0; col < xCount; col++)
				{
					for (var row = 0; row < yCount; row++)
					{
						if (checkSprinkler[row][col])
						{
							continue;
						}

						// For each cell whose centre lies outside, the rectangle from
						// GetSprinklerInsideAreaRectangle is tested against every outline edge.
						var p2dl = new Point2D(col * w + offsetX, row * h + offsetY);
						var p3dl = new Point(p2dl.X, p2dl.Y, 0.0);
						//スプリンクラーの矩形が領域の辺と交差するかチェック
						var spriRect =
							new PointArray {GetSprinklerInsideAreaRectangle(p3dl).Edges};

						var isCrossed = false;
						for (var si = 0; si < spriRect.Count && !isCrossed; si++)
						{
							var sNext = si + 1 == spriRect.Count ? 0 : si + 1;
							for (var ai = 0; ai < pointList.Count && !isCrossed; ai++)
							{
								var aNext = ai + 1 == pointList.Count ? 0 : ai + 1;
								var cross = default(Point);
								// Only a real crossing counts: the intersection must lie on both
								// segments and be more than 1.0 from all four end points. A
								// rectangle that only touches the outline at a vertex is therefore
								// not added.
								if (Line.GetCrossPointXY(spriRect[si], spriRect[sNext],
									    pointList[ai], pointList[aNext], ref cross) &&
								    Line.IsOnLineXY(spriRect[si], spriRect[sNext], cross) &&
								    Line.IsOnLineXY(pointList[ai], pointList[aNext], cross) &&
								    !cross.IsNearXY(spriRect[si], 1.0) &&
								    !cross.IsNearXY(spriRect[sNext], 1.0) &&
								    !cross.IsNearXY(pointList[ai], 1.0) &&
								    !cross.IsNearXY(pointList[aNext], 1.0))
								{
									isCrossed = true;
								}
							}
						}

						if (isCrossed)
						{
							checkSprinkler[row][col] = true;
						}
					}
				}

				#endregion

				#region 放水範囲の不足箇所をスプリンクラーで埋める

				// Gap filling runs only when CheckSprinklerPitchOverwise returns 7, and only in
				// the mode that is not limited to the inside of the area.
				if (CheckSprinklerPitchOverwise() == 7)
				{
					#region 放水範囲の保存

					// For each placed cell whose spray circle (using the alignment panel's radius)
					// meets the outline, as FindEnvelopeLine reports, stores the parts of the
					// outline it covers. Envelope later returns the parts of an edge that are
					// still uncovered.
					var envelope = new EnvelopeData();

					for (var col = 0; col < xCount; col++)
					{
						for (var row = 0; row < yCount; row++)
						{
							if (checkSprinkler[row][col])
							{
								var p3dl = new Point(col * w + offsetX, row * h + offsetY, 0.0);
								var c = default(Circle);
								c.Center = p3dl;
								c.Normal = Point.ZVector;
								c.Vector = Point.XVector;
								c.Radius = alignmentPanel.SprayWaterCircleRadius;
								if (EnvelopeData.FindEnvelopeLine(pointList, c))
								{
									envelope.AddLines(pointList, c);
								}
							}
						}
					}

					#endregion

					// Each pass adds one sprinkler, the free cell nearest the first uncovered edge
					// segment, and then recomputes the segments. The loop ends when no segment
					// over 1.0 remains, or when no free cell reaches the first one.
					while (true)
					{
						var toCoverVariableArea = new List<Line>();
						for (var i = 0; i < pointList.Count; i++)
						{
							var next = i + 1 == pointList.Count ? 0 : i + 1;
							var specialEnvelopeToCheck = envelope.Envelope(pointList[i], pointList[next]);
							if (specialEnvelopeToCheck != null)
							{
								foreach (var envelopeLine in specialEnvelopeToCheck)
								{
									// Uncovered pieces of length 1.0 or less are ignored.
									if (envelopeLine.Length() > 1.0)
									{
										toCoverVariableArea.Add(envelopeLine);
									}
								}
							}
						}

						if (toCoverVariableArea.Count == 0)
						{
							break;
						}

						// Only the first remaining piece is handled in each pass; the other pieces
						// are recomputed after the new circle is added.
						var line = toCoverVariableArea[0];
						var circle = default(Circle);
						var nearestDistance = 0.0;
						var nearestCol = -1;
						var nearestRow = -1;
						// Among the free cells, chooses the one whose centre is closest to the
						// piece's midpoint and whose circle either contains that midpoint or
						// crosses the piece away from its ends.
						for (var col = 0; col < xCount; col++)
						{
							for (var row = 0; row < yCount; row++)
							{
								if (checkSprinkler[row][col])
								{
									continue;
								}

								var c2 = default(Circle);
								c2.Center = new Point(col * w + offsetX, row * h + offsetY, 0.0);
								c2.Normal = Point.ZVector;
								c2.Vector = Point.XVector;
								c2.Radius = alignmentPanel.SprayWaterCircleRadius;
								var middle = line.Middle;
								//中点が円の内側にあるか
								var isInside = (c2.SpatialXY(middle) & SpatialResult.Inside) != 0;
								var crossPoints = c2.GetCrossPointXY(line.S, line.E);
								// Removes crossings that lie at the piece's end points or off the
								// segment. t is stepped back after RemoveAt so that the item moved
								// into index t is not skipped.
								for (var t = 0; t < crossPoints.Count; t++)
								{
									var crossPoint = crossPoints[t];
									if (line.S.IsNearXY(crossPoint) ||
									    line.E.IsNearXY(crossPoint) ||
									    !line.IsOnLineXY(crossPoint))
									{
										crossPoints.RemoveAt(t);
										t = t + -1;
									}
								}

								var distance = line.Middle.DistanceXY(c2.Center);
								//距離が短く、線と円が重なっていることを確認
								if ((isInside || crossPoints.Count != 0) &&
								    (nearestCol == -1 || distance < nearestDistance))
								{
									nearestDistance = distance;
									nearestCol = col;
									nearestRow = row;
									circle = c2;
								}
							}
						}

						if (nearestCol == -1 || nearestRow == -1)
						{
							// No free cell reaches the segment, so the remaining gaps stay uncovered.
							Application.Message.Debug("放水範囲を埋められません。");
							break;
						}

						// The new circle joins the envelope only if it meets the outline, but its
						// cell is marked in either case. That cell is therefore never chosen
						// again, and each pass uses up one free cell.
						if (EnvelopeData.FindEnvelopeLine(pointList, circle))
						{
							envelope.AddLines(pointList, circle);
						}

						checkSprinkler[nearestRow][nearestCol] = true;
					}
				}

				#endregion
			}

			#endregion

			#region 指示点に一番近いスプリンクラーから座標を追加

			// closestIndexR holds the column and closestIndexC the row of the placed cell nearest
			// point. On a tie, the first cell found in column-major order is kept.
			var closestDistance = 0.0;
			var closestIndexR = -1;
			var closestIndexC = -1;
			for (var col = 0; col < xCount; col++)
			{
				for (var row = 0; row < yCount; row++)
				{
					if (checkSprinkler[row][col])
					{
						var p2dl = new Point2D(col * w + offsetX, row * h + offsetY);
						var distance = p2dl.Distance(point);
						//一番近いスプリンクラー
						if (closestIndexR == -1 || distance < closestDistance)
						{
							closestIndexC = row;
							closestIndexR = col;
							closestDistance = distance;
						}
					}
				}
			}

			// The nearest cell is emitted first and is skipped in the loop that follows. With no
			// placed cell, the empty array is returned.
			if (closestIndexR != -1 || closestIndexC != -1)
			{
				//平面座標系から元の座標系に戻す
				var linkinSpotCenter = new Point(closestIndexR * w + offsetX, closestIndexC * h + offsetY, 0.0);
				linkinSpotCenter *= invVm;
				points.Add(linkinSpotCenter);
				for (var col = 0; col < xCount; col++)
				{
					for (var row = 0; row < yCount; row++)
					{
						if (col == closestIndexR && row == closestIndexC)
						{
							continue;
						}

						if (checkSprinkler[row][col])
						{
							var sp = new Point(col * w + offsetX, row * h + offsetY, 0.0);
							sp *= invVm;
							points.Add(sp);
						}
					}
				}

				GC.KeepAlive(this);
				return points;
			}

			GC.KeepAlive(this);

			#endregion

			return points;
		}

		#endregion

		#region ビュー操作

		/// <summary>
		/// 非常照明配置矩形のエンティティ作成
		/// </summary>
		/// <param name="p1">対角点１</param>
		/// <param name="p2">対角点２</param>
		/// <param name="selPoint">選択点の情報</param>
		private void CreateEntityBaseEmergencyLightingRectangle(Point p1, Point p2, SelectedPoint selPoint)
		{
			double reviceHeight = 0;
			PointArray points = null;

			#region 4辺の設定

			var ps = p1;
			var pe = p2;

			#region 基準階高さによる配置
			// Room-height placement applies unless connect mode already has a chained item
			// selected. A first layout at mounting height 0 supplies a point for
			// SetRoomsCeilingHeight; its Z becomes the height of both corners and, through the
			// floor setting, the mounting height for the final layout.
			if (!(this.createArg.IsConnectMode &&
			      this.selectedChainedItems.Length > 0 &&
			      this.selectedChainedItems[0] != null) &&
			    this.heightPanel != null &&
			    this.heightPanel.IsRoomHeight)
			{
				ps.Z = 0;
				pe.Z = 0;
				var selectedPointNormal = this.cmdSelectedPoint.Normal;
				var selectedPointVector = this.cmdSelectedPoint.Vector;
				points = this.GetPoints_CreateEntityBaseEmergencyLightingRectangle(
					ps, pe, 0, selectedPointNormal, selectedPointVector);
				// If the first layout is empty, points stays a non-null empty array. The fallback
				// below is then skipped, and no entity is created.
				if (points.Count > 0)
				{
					var p = points[0];
					this.SetRoomsCeilingHeight(selPoint, ref p);
					var revHeight = p.Z;
					ps.Z = revHeight;
					pe.Z = revHeight;

					var floorName = this.createArg.FloorName;
					var reviceHeight2 = this.FloorHeightSetting.GetReviceHeightFromFloor(
						revHeight, floorName);
					selectedPointNormal = this.cmdSelectedPoint.Normal;
					selectedPointVector = this.cmdSelectedPoint.Vector;
					points = this.GetPoints_CreateEntityBaseEmergencyLightingRectangle(
						ps, pe, reviceHeight2, selectedPointNormal, selectedPointVector);
				}
			}
			#endregion

			// Fallback mounting height: the design-symbol panel is used first. Otherwise the
			// height panel gives an auto height derived from the far corner's Z, or its fixed
			// floor height. With neither panel, the height is 0.
			if (points == null)
			{
				if (this.designSymbolHeightPanel != null)
				{
					reviceHeight = this.FloorHeightSetting.GetReviceHeightFromFloor(
						pe.Z, this.designSymbolHeightPanel.BaseFloorName);
				}
				else if (this.heightPanel != null)
				{
					if (this.heightPanel.IsAutoHeight)
					{
						reviceHeight = this.FloorHeightSetting.GetReviceHeightFromFloor(pe.Z, this.heightPanel.FloorName);
					}
					else
					{
						reviceHeight = this.heightPanel.FloorHeight;
					}
				}

				var selectedPointNormal = this.cmdSelectedPoint.Normal;
				var selectedPointVector = this.cmdSelectedPoint.Vector;
				points = this.GetPoints_CreateEntityBaseEmergencyLightingRectangle(ps, pe, reviceHeight, selectedPointNormal, selectedPointVector);
			}
			// Each point is rounded by BasePointRound and handed over through createArg.SpotPoint,
			// so it must be assigned before CreateEntity reads it.
			for (var i = 0; i < points.Count; i++)
			{
				var p = points[i];
				var spotPoint = Point.BasePointRound(p);
				createArg.SpotPoint = spotPoint;
				CreateEntity();
			}

			#endregion

			#region 表示

			//対角線
			AddRubberRectangle(ps, pe);
			#endregion
		}

		/// <summary>
		/// Lays out lighting points on the rectangle p1-p2 in the pick's plane. B is the plane X
		/// extent, with spacing l and padding aPadding; A is the Y extent, with pInc and aPadding2.
		/// Points are offsets from p1, with the B index in the outer loop.
		/// </summary>
		private PointArray GetPoints_CreateEntityBaseEmergencyLightingRectangle(Point p1, Point p2, double mountingHeight, Point selectedPointNormal, Point selectedPointVector)
		{
			var vector = Matrix.ToPlane(selectedPointNormal, selectedPointVector);
			var p = p1 * vector;
			var p2d = p2 * vector;
			p.Z = p2d.Z;
			//B 辺の長さ
			var b = System.Math.Abs(p.X - p2d.X);
			//A 辺の長さ
			var a = System.Math.Abs(p.Y - p2d.Y);

			var l = 0.0;
			var pInc = 0.0;
			var aPadding = 0.0;
			var aPadding2 = 0.0;
			var countB = 0;
			var countA = 0;
			var shortSideCount = 0;
			// A side of 2000.001 or less gets a single light at its middle: count 1 and padding
			// half the side. Longer sides keep a count of 0 until the distance table fills them
			// in.
			if (b <= 2000.001)
			{
				countB = 1;
				l = b;
				aPadding = b * 0.5;
				shortSideCount++;
			}

			if (a <= 2000.001)
			{
				countA = 1;
				pInc = a;
				aPadding2 = a * 0.5;
				shortSideCount++;
			}

			// With no item list, any long side keeps a count of 0 and the method returns no
			// points. When both sides are short, the result is the single centre point.
			var d2 = this.emergencyLightingItemList;
			if (d2 != null)
			{
				//回転角が90°かどうか
				var isRotated90 = false;
				var mat = Matrix.Identity;
				if (this.createArg.IsXReverse)
				{
					//xの向きを-xの方向に変える
					mat = Matrix.RotationY(180) * mat;
				}

				// Combines the optional X mirror with the placement rotation to find where the
				// item's X axis points in the plan.
				mat = this.createArg.RotateMatrix * mat;
				var vecA = Point.XVector * mat;
				var radA = Point.XVector.AngleXY(vecA);
				// A non-zero angle is given the sign of its Y component, snapped to a multiple of
				// 90 and normalised by ReviseHalf180. isRotated90 is set only when the result is
				// 90, and it swaps which helper serves each side below.
				if (!ValleLia.Math.Calc.IsNearZero(radA))
				{
					if (vecA.ComponentsOfVector(Point.YVector) < 0.0)
					{
						radA = -radA;
					}

					radA = ValleLia.Math.Angle.ReviseAngleTo90Multiple(radA);//どんな角度で配置しても、90度単位にする
					radA = ValleLia.Math.Angle.ReviseHalf180(radA);
					isRotated90 = ValleLia.Math.Calc.IsNearValue(radA, 90.0);
				}

				//一辺のみ短い場合
				if (shortSideCount == 1)
				{
					// One short side: line distances at this mounting height fill in the long side
					// only, and the short side keeps its single centred light.
					var diameterToLightningRange = d2.GetDistancesOnLine(mountingHeight);
					//A辺が短い場合は、B辺方向に並べる
					if (a <= 2000.001)
					{
						if (!isRotated90)
						{
							this.GetBSquareInfo(diameterToLightningRange, true, b, ref countB, ref l, ref aPadding);
						}
						else
						{
							this.GetASquareInfo(diameterToLightningRange, true, b, ref countB, ref l, ref aPadding);
						}
					}
					//B辺が短い場合は、A辺方向に並べる
					else
					{
						if (!isRotated90)
						{
							this.GetASquareInfo(diameterToLightningRange, true, a, ref countA, ref pInc, ref aPadding2);
						}
						else
						{
							this.GetBSquareInfo(diameterToLightningRange, true, a, ref countA, ref pInc, ref aPadding2);
						}
					}
				}
				//矩形レイアウト
				else if (shortSideCount == 0)
				{
					// Both sides long: square distances fill both sides, with the A and B helpers
					// exchanged when the item is turned 90 degrees.
					var diameterToLightningRange =
						d2.GetDistancesOnSquare(mountingHeight);
					if (!isRotated90)
					{
						GetBSquareInfo(diameterToLightningRange, false, b, ref countB, ref l, ref aPadding);
						this.GetASquareInfo(diameterToLightningRange, false, a, ref countA, ref pInc, ref aPadding2);
					}
					//回転角が90度の場合
					else
					{
						GetASquareInfo(diameterToLightningRange, false, b, ref countB, ref l, ref aPadding);
						this.GetBSquareInfo(diameterToLightningRange, false, a, ref countA, ref pInc, ref aPadding2);
					}
				}
			}

			// Direction vectors for the two sides. Each is negated according to which side of p1
			// the corner p2 lies on in plane coordinates, so the offsets from p1 point toward p2.
			var vecAd = selectedPointVector;
			var vecBd = Point.Cross(selectedPointVector, selectedPointNormal);
			if (p.X > p2d.X)
			{
				vecAd *= -1;
			}

			if (p.Y < p2d.Y)
			{
				vecBd *= -1;
			}

			//各辺の均等割
			if (this.alignmentPanel == null ||
			    this.alignmentPanel.Equalizing)
			{
				// Equalising also applies when there is no alignment panel. It respaces any side
				// with more than two lights so the first and last sit exactly one padding from the
				// ends. Example: b 10000, padding 1000, countB 4 gives l = 8000 / 3 = 2666.7.
				if (countB > 2)
				{
					l = (b - aPadding * 2) / (countB - 1);
				}

				if (countA > 2)
				{
					pInc = (a - aPadding2 * 2) / (countA - 1);
				}
			}

			// Far limit for each side: a position more than 0.001 past the side length minus the
			// padding is clamped to it. Example: b 10000, padding 1000, l 3000, countB 4 gives
			// 1000, 4000, 7000, and 10000 clamped to 9000.
			var revB = b - aPadding;
			var revA = a - aPadding2;
			var points = new PointArray();
			var ii = 0;
			if (0 < countB)
			{
				do
				{
					var jj = 0;
					if (0 < countA)
					{
						do
						{
							//加算0.001mm
							var rb = ii * l + aPadding;
							var valB = revB + 0.001;
							if (rb > valB)
							{
								rb = revB;
							}

							//加算0.001mm
							var ra = jj * pInc + aPadding2;
							var valA = revA + 0.001;
							if (ra > valA)
							{
								ra = revA;
							}

							var pointA = vecBd * ra;
							var pointB = vecAd * rb;
							// mountingHeight is used only for the distance lookup. Points keep
							// p1's height plus the in-plane offsets.
							var point = p1 + pointB + pointA;
							points.Add(point);

							jj = jj + 1;
						}
						while (jj < countA);
					}

					ii = ii + 1;
				}
				while (ii < countB);
			}

			GC.KeepAlive(this);

			return points;
		}

		/// <summary>
		/// B辺方向の個数、間隔、余白を求める
		/// </summary>
		/// <param name="dists">ライン、矩形の距離情報</param>
		/// <param name="isLineType">線かどうか</param>
		/// <param name="length">辺の長さ</param>
		/// <param name="rowCount">個数</param>
		/// <param name="dist">間隔</param>
		/// <param name="padding">余白</param>
		private void GetBSquareInfo(Dictionary<string, double> dists, bool isLineType, double length, ref int rowCount, ref double dist, ref double padding)
		{
			// A null or empty table gives one centred light with spacing 0, as does the path at
			// the end.
			if (dists != null &&
				dists.Count > 0)
			{
				string typeName;
				string rName;
				// Spacing key: B2 for a line or B4 for a square, falling back to A2 or A4. Table
				// values are in metres and are multiplied by 1000.
				if (isLineType)
				{
					typeName = "B2";
					rName = "A2";
				}
				else
				{
					typeName = "B4";
					rName = "A4";
				}
				dist = 0;
				if (dists.ContainsKey(typeName))
				{
					dist = dists[typeName] * 1000;
				}
				else if (dists.ContainsKey(rName))
				{
					dist = dists[rName] * 1000;
				}

				padding = 0;
				// Line padding is the smaller of B1 and B'1 when both exist, otherwise B1,
				// otherwise A1, otherwise 0.
				if (isLineType)
				{
					var rName2 = "A1";
					var bName1 = "B1";
					var bName2 = "B'1";
					if (dists.ContainsKey(bName1) && dists.ContainsKey(bName2))
					{
						padding = System.Math.Min(dists[bName1], dists[bName2]);
					}
					else if (dists.ContainsKey(bName1))
					{
						padding = dists[bName1];
					}
					else if (dists.ContainsKey(rName2))
					{
						padding = dists[rName2];
					}
				}
				else
				{
					var rName3 = "A0";
					var bName4 = "B0";
					if (dists.ContainsKey(bName4))
					{
						padding = dists[bName4];
					}
					else if (dists.ContainsKey(rName3))
					{
						padding = dists[rName3];
					}

					// Square padding has a 1 m minimum; any value below 0.999 becomes 1.
					if (padding < 0.999)
					{
						padding = 1;
					}
				}

				//[m]->[mm]
				var revPadding = padding * 1000;
				padding = revPadding;
				// When the side is shorter than twice the padding, the padding is cut to half the
				// side, which centres the lights.
				if (length < revPadding * 2 - 0.001)
				{
					padding = length * 0.5;
				}

				var legnth = dist;
				//（全体の長さ-余白*2)/間隔
				if (legnth > 0)
				{
					// The count is the inner length divided by the spacing, rounded up, plus one.
					// Example: length 10000, padding 1000, spacing 3000 gives 8000 / 3000 = 2.67,
					// rounded up to 3, so 4 lights.
					rowCount = (int)Math.Calc.RoundUp((length - padding * 2) / legnth, 0) + 1;
				}
				else
				{
					// Without a spacing value, only one centred light is placed.
					rowCount = 1;
					dist = 0;
					padding = length * 0.5;
				}
				GC.KeepAlive(this);
				return;
			}

			rowCount = 1;
			dist = 0;
			padding = length * 0.5;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A辺方向の個数、間隔、余白を求める
		/// </summary>
		/// <param name="dists">ライン、矩形の距離情報</param>
		/// <param name="isLineType">線かどうか</param>
		/// <param name="length">辺の長さ</param>
		/// <param name="rowCount">個数</param>
		/// <param name="dist">間隔</param>
		/// <param name="padding">余白</param>
		private void GetASquareInfo(Dictionary<string, double> dists, bool isLineType, double length, ref int rowCount, ref double dist, ref double padding)
		{
			if (dists != null &&
			    dists.Count > 0)
			{
				string name;
				string rName;
				// Unlike GetBSquareInfo, the spacing comes only from A2 (line) or A4 (square),
				// with no B key tried.
				if (isLineType)
				{
					rName = "A2";
				}
				else
				{
					rName = "A4";
				}

				dist = 0;
				if (dists.ContainsKey(rName))
				{
					dist = dists[rName] * 1000;
				}

				padding = 0;
				// Line padding is the smaller of A1 and A'1, otherwise A1, otherwise 0. Square
				// padding is A0, with the same 1 m minimum.
				if (isLineType)
				{
					name = "A1";
					var bName = "A'1";
					if (dists.ContainsKey(name) && dists.ContainsKey(bName))
					{
						padding = System.Math.Min(dists[name], dists[bName]);
					}
					else if (dists.ContainsKey(name))
					{
						padding = dists[name];
					}
				}
				else
				{
					name = "A0";
					if (dists.ContainsKey(name))
					{
						padding = dists[name];
					}

					if (padding < 0.999)
					{
						padding = 1;
					}
				}

				//[m]を[mm]に変更
				var revPadding = padding * 1000;
				padding = revPadding;
				// Uses the same padding clamp and count rule as GetBSquareInfo.
				if (length < revPadding * 2 - 0.001)
				{
					padding = length * 0.5;
				}
				var legnth = dist;
				//（全体の長さ-余白*2)/間隔
				if (legnth > 0)
				{
					rowCount = (int)Math.Calc.RoundUp((length - padding * 2) / legnth, 0) + 1;
				}
				else
				{
					rowCount = 1;
					dist = 0;
					padding = length * 0.5;
				}
				GC.KeepAlive(this);
				return;
			}

			rowCount = 1;
			dist = 0;
			padding = length * 0.5;
			GC.KeepAlive(this);
		}

		#endregion

		#region 始点選択

		/// <summary>
		/// Sets spotPoint from the pick, or from its connect-mode point, and in a plan view sets
		/// its Z from the active height mode. It returns true only for a viewport looking along the
		/// model Z axis; with no viewport or another view it returns false, although spotPoint has
		/// already been overwritten.
		/// </summary>
		private Boolean CalcSpotPoint(SelectedPoint selPoint, ref Point spotPoint)
		{
			if (selPoint == null)
			{
				return false;
			}

			spotPoint = selPoint.Point;
			if (this.createArg.IsConnectMode)
			{
				var point = this.GetSelectedPoint(selPoint);
				spotPoint = point;
			}

			if (selPoint.Viewport == null)
			{
				return false;
			}

			//ビューポートの法線ベクトルとZ方向ベクトルが平行な場合
			var modelTop = Point.ZVector;
			var normal = selPoint.Viewport.Normal;
			// Only plan views, where the viewport normal is parallel to Z, get a computed height.
			if (normal.IsParallel(modelTop))
			{
				//高さ指定の場合
				if (this.heightPanel != null &&
				    !this.heightPanel.IsAutoHeight)
				{
					// Fixed height: the floor name always comes from the panel, but Z stays at the
					// picked height when connect mode already has a chained item.
					this.createArg.FloorName = this.heightPanel.FloorName;
					//接続モードで接続先が選択されている場合は、高さを変更しない
					if (!(this.createArg.IsConnectMode && this.selectedChainedItems.Length > 0 && this.selectedChainedItems[0] != null))
					{
						spotPoint.Z = this.heightPanel.BaseHeight;
						//部屋の高さを基準にする場合
						if (this.heightPanel.IsRoomHeight)
						{
							// Room height is the base height minus the floor height plus the room
							// offset. FindRooms then receives Z, the floor name and the tooltip
							// room name by ref.
							spotPoint.Z = this.heightPanel.BaseHeight - this.heightPanel.FloorHeight;
							var db = spotPoint.Z;
							spotPoint.Z = this.heightPanel.RoomOffsetHeight + db;
							this.FindRooms(selPoint.Viewport, this.heightPanel.IsCeiling, this.heightPanel.RoomOffsetHeight, ref this.createArg.FloorName, ref this.toolTipRoomName, ref spotPoint);
						}
					}
				}
				//設計記号モードの場合
				else if (this.IsDesignSymbolMode())
				{
					// Design-symbol mode: Z is the parts height converted through the base floor.
					// The plan height settings then decide from PanelDefaultHeight whether
					// FindRooms works from the ceiling and with which offset. A missing panel
					// leaves Z as picked.
					var height = this.designSymbolHeightPanel;

					if (height != null)
					{
						this.createArg.FloorName = height.BaseFloorName;
						var db = this.designSymbolHeightPanel.PartsHeight;
						spotPoint.Z = db;
						var designSymbolHeightPanel = this.designSymbolHeightPanel;
						spotPoint.Z = this.FloorHeightSetting.GetHeight(designSymbolHeightPanel.BaseFloorName, db);
						var panelDefaultHeight = this.createArg.SpotInfo.PanelDefaultHeight;
						double revHeight = 0;
						var isCeiling = this.Database.PlanHeightSettings.IsCeiling(panelDefaultHeight, ref revHeight);
						this.FindRooms(selPoint.Viewport, isCeiling, revHeight, ref this.createArg.FloorName, ref this.toolTipRoomName, ref spotPoint);
					}
				}
				else
				{
					// In any other plan-view case, Z is taken from cmdSelectedPoint.
					spotPoint.Z = this.cmdSelectedPoint.Point.Z;
				}
				return true;
			}

			return false;
		}

		#endregion
		
	}
	
	
}
