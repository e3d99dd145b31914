/*
 * Fits the line-type areas of a single line, held as LineArea records in a caller's list, to the
 * line and to the visible part of the drawing, changing that list in place. ReviceLineAreas with a
 * drawing surface flattens area ends onto the surface plane for Z3 surfaces, then hands over to
 * the overload that filters areas by direction and merges neighbours. That overload also pulls
 * area ends onto a reference line along the line's Vector and lets None and Hide areas trim their
 * neighbours. ClipLineAreas builds a scan line over the areas, clips it through GetClipLine, and
 * cuts or splits each area to the returned visible segments, dropping the rest. AddCurveAreas puts
 * curve areas built from four-point arc arrays at the list's start and end, trimming or removing
 * the areas they cover.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ラインエレメントクラス
	/// </summary>
	public partial class SingleLine : FacilityEntity, IRoute
	{
		#region 実行メソッド

		/// <summary>
		/// 配管代表線の表示エレメントの交点(ジャンクション)間の線種要素を
		/// クリッピングする。
		/// </summary>
		/// <param name="areaList"></param>
		/// <param name="drawingSurface"></param>
		/// <param name="clipCheck"></param>
		/// <param name="clipped"></param>
		/// <returns></returns>
		protected ViewportClipBox.ClipLineResultList ClipLineAreas(System.Collections.Generic.List<LineArea> areaList, IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
		{
			// A null or empty list gives an empty result and nothing else is touched; otherwise
			// the list is changed in place so that each kept area lies within a visible segment of
			// the returned result.
			if (areaList != null && areaList.Count != 0)
			{
				LineArea lineArea;
				Point chkPoint;
				ViewportClipBox.ClipLineResultList clipResult;
				ViewportClipBox.ClipLineResult line0;
				ValleLia.Math.Line clipLine;
				bool areaFlag;
				bool lineFlag;

				ValleLia.Math.Line scanLine;
				Point point1;
				Point point2;
				ValleLia.Math.Line areaLine;
				ValleLia.Math.Line clipRevLine;

				bool startOn;
				bool endOn;

				Point pt;

				// 捨て線指定領域の属性が単線のエリアの線に向き
				// を揃えたベクトルを持つエリアレコードをチェック
				scanLine = new ValleLia.Math.Line(areaList[0].S, areaList[areaList.Count - 1].E);
				// scanLine starts as the span from the first area's S to the last area's E. It is
				// then replaced by the extent of the last SingleLine, Hide or Mark area whose
				// extent is not a single point and is parallel to this line's Vector, so the scan
				// follows the line's own direction.
				int j = 0;
				if (0 < areaList.Count)
				{
					do
					{
						if (areaList[j].Type == LineArea.LineType.SingleLine ||
						    areaList[j].Type == LineArea.LineType.Hide ||
						    areaList[j].Type == LineArea.LineType.Mark)
						{
							if (!areaList[j].S.IsNear(areaList[j].E))
							{
								Point lineVector = Vector;
								Point areaVector = areaList[j].S - areaList[j].E;
								if (areaVector.IsParallel(lineVector))
								{
									scanLine.S = areaList[j].S;
									scanLine.E = areaList[j].E;
								}
							}
						}
						j++;
					} while (j < areaList.Count);
				}
				// 捨て線指定領域の属性が単線のエリアの線上に単線を伸ばす。
				int k = 0;
				// The same area types then widen scanLine: an area end whose projection falls off
				// the segment moves the nearer scanLine endpoint onto it. For example, with
				// scanLine (0,0)-(10,0) and an end projecting to (12,0), S is 12 away and E is 2,
				// so E becomes (12,0).
				if (0 < areaList.Count)
				{
					do
					{
						if (areaList[k].Type == LineArea.LineType.SingleLine ||
						    areaList[k].Type == LineArea.LineType.Hide ||
						    areaList[k].Type == LineArea.LineType.Mark)
						{
							pt = areaList[k].S;
							chkPoint = scanLine.Project(pt);
							// A projected point that IsSingleLineOnLine accepts also leaves
							// scanLine unchanged.
							if (!scanLine.IsOnLine(chkPoint) &&
							    !IsSingleLineOnLine(scanLine, chkPoint))
							{
								if (scanLine.S.Distance(chkPoint) < scanLine.E.Distance(chkPoint))
								{
									scanLine.S = chkPoint;
								}
								else
								{
									scanLine.E = chkPoint;
								}
							}
							pt = areaList[k].E;
							chkPoint = scanLine.Project(pt);
							if (!scanLine.IsOnLine(chkPoint) &&
							    !IsSingleLineOnLine(scanLine, chkPoint))
							{
								if (scanLine.S.Distance(chkPoint) < scanLine.E.Distance(chkPoint))
								{
									scanLine.S = chkPoint;
								}
								else
								{
									scanLine.E = chkPoint;
								}
							}
						}
						k++;
					} while (k < areaList.Count);
				}

				bool isAllClip = false;
				// GetClipLine clips the widened scanLine against the drawing surface; isAllClip is
				// set by that call and later adds 10 to the clip flags.
				clipResult = GetClipLine(drawingSurface, clipCheck, scanLine, ref isAllClip, ref clipped);

				// No visible segment: every area is dropped and the empty result is returned.
				if (clipResult.Count == 0)
				{
					areaList.Clear();
				    // GC.KeepAlive keeps this instance reachable up to this point; each exit of
				    // the method calls it before returning.
				    GC.KeepAlive(this);
					return clipResult;
				}
				else if(clipResult.ContainsSW(0))
				{
				    // When ContainsSW(0) holds, the result is returned with the areas left exactly
				    // as they were.
				    GC.KeepAlive(this);
                    return clipResult;
				}

				// Each area is matched against every clip segment. Areas overlapping none are
				// removed, and an area overlapping several is split into one area per segment.
				int i = 0;
				if (0 < areaList.Count)
				{
					do
					{
						lineArea = areaList[i];
						areaFlag = false;
						lineFlag = false;
						for (System.Collections.Generic.List<ViewportClipBox.ClipLineResult>.Enumerator enumerator = ((System.Collections.Generic.List<ViewportClipBox.ClipLineResult>)(clipResult)).GetEnumerator(); enumerator.MoveNext();)
						{
							line0 = enumerator.Current;
							startOn = false;
							endOn = false;
							// Both ends of the area are projected onto scanLine so ClipOnLine
							// compares segments on the same line; startOn and endOn decide which
							// ends are replaced by the segment's S and E.
							point2 = scanLine.Project(lineArea.E);
							point1 = scanLine.Project(lineArea.S);
							clipLine = new ValleLia.Math.Line(point1, point2);
							areaLine = line0.Line;
							if (ClipOnLine(clipLine, areaLine, ref startOn, ref endOn))
							{
								switch (lineArea.Type)
								{
										case LineArea.LineType.SingleLine:
										case LineArea.LineType.Hide:
										case LineArea.LineType.Mark:
										// newArea is a copy taken before any trimming. It becomes
										// the area matched against the next segment, so each
										// segment trims its own copy of the original extent.
										LineArea newArea = lineArea.Clone();
										// clipFlg records which ends were cut: 1 for the start, 2
										// for the end, 3 for both, and 11, 12 or 13 when isAllClip
										// was set.
										int clipFlg = 0;
										if (startOn)
										{
											lineArea.S = line0.S;
											clipFlg = 1;
										}
										if (endOn)
										{
											lineArea.E = line0.E;
											clipFlg += 2;
										}
										// When neither end was cut, the area keeps its type, flag
										// and hatching lines.
										if (clipFlg != 0)
										{
											// A Mark area that was cut becomes a SingleLine area.
											if (lineArea.Type == LineArea.LineType.Mark)
											{
												lineArea.Type = LineArea.LineType.SingleLine;
											}
											lineArea.ClipFlag = clipFlg;
											if (isAllClip)
											{
												lineArea.ClipFlag = clipFlg + 10;
											}
											clipRevLine = new ValleLia.Math.Line(line0.S, line0.E);
											// Hatching lines lying outside the visible segment are
											// removed from the trimmed area.
											lineArea.DeleteHatchingLinesOutsideOfLine(clipRevLine);
										}
										// The first matching segment trims the area already in the
										// list. Each later match inserts its trimmed copy right
										// after it and advances i past that insert, so the copy is
										// not matched again.
										if (lineFlag)
										{
											i++;
											areaList.Insert(i, lineArea);
										}
										else
										{
											lineFlag = true;
										}
										lineArea = newArea;
										areaFlag = true;
										// continue here moves on to the next clip segment, so the
										// areaFlag assignment below runs only for other area
										// types, which are kept whole.
										continue;
								}
								areaFlag = true;
							}
						}

						// Removing at i and stepping i back keeps the following area from being
						// skipped when i is incremented.
						if (!areaFlag)
						{
							areaList.RemoveAt(i);
							i--;
						}
						i++;
					} while (i < areaList.Count);
				}
				
				GC.KeepAlive(this);
				return clipResult;
			}
		    GC.KeepAlive(this);
			return new ViewportClipBox.ClipLineResultList();
		}

		/// <summary>
		/// 配管表示線の線種要素の座標を三次元座標から取扱い座標系に修正する
		/// </summary>
		/// <param name="areaList"></param>
		/// <param name="drawingSurface"></param>
		protected void ReviceLineAreas(List<LineArea> areaList, IDrawingSurface drawingSurface)
		{
			// On a Z3 surface each end point is taken into surface coordinates, has its Z set to 0
			// and is taken back, which flattens it onto the surface plane. The list is then
			// processed with addMarkAreas true, which skips the final snap onto the reference
			// line; any other surface, or null, goes to that processing with false.
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Z3)
			{
				foreach (LineArea area in areaList)
				{
					area.S *= drawingSurface.TransformMatrix;
					area.S.Z = 0;
					area.S *= drawingSurface.TransformReverseMatrix;
					area.E *= drawingSurface.TransformMatrix;
					area.E.Z = 0;
					area.E *= drawingSurface.TransformReverseMatrix;
				}
				ReviceLineAreas(areaList, true);
			}
			else
			{
				ReviceLineAreas(areaList, false);
			}
		}

		/// <summary>
		/// 配管表示線の線種要素を単線沿いの範囲に修正する
		/// </summary>
		/// <param name="areaList"></param>
		/// <param name="addMarkAreas"></param>
		protected void ReviceLineAreas(System.Collections.Generic.List<LineArea> areaList, bool addMarkAreas)
		{
			// A null or empty list is left alone. Otherwise areas are filtered, merged, fitted to
			// a reference line along this line's Vector and trimmed against each other in place;
			// several passes remove areas, so the list can end up empty.
			if (areaList != null && areaList.Count != 0)
			{
				// With the debug switch on, the list is dumped at each stage under a label
				// carrying this line's ID.
				if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("単線リスト表示"))
				{
					ValleLia.Application.Message.Debug("●元" + this.ID);
					for (System.Collections.Generic.List<LineArea>.Enumerator enumerator = areaList.GetEnumerator(); enumerator.MoveNext();)
					{
						ValleLia.Application.Message.Debug(enumerator.Current.ToString());
					}
					ValleLia.Application.Message.Debug("○End");
				}

				LineArea lineArea;
				int prev;
				int target;
				ValleLia.Math.Line startPoint;
				int k;
				int j;
				int i;
				int count;
				Point chkPoint;
				Point newPoint;
				Point cross;

				lineArea = null;
				// Every area takes this line's ID. Areas whose Vector has a negative component
				// along this line's Vector, that is, areas running backwards, are dropped.
				for (int index = 0; index < areaList.Count; index++)
				{
					areaList[index].ID = this.ID;
					Point v1 = this.Vector;
					Point value = areaList[index].Vector;
					if (value.ComponentsOfVector(v1) < 0)
					{
						areaList.RemoveAt(index);
						index--;
					}
				}

				if (areaList.Count != 0)
				{
					// startPoint is the reference line. It starts at the first area's S and ends
					// at the last area's E projected onto the line through that S along Vector;
					// for example, S (0,0), Vector (1,0) and last E (10,3) give (0,0)-(10,0).
					Point v2 = this.Vector;
					Point point = areaList[0].S + v2;
					Point lineE = areaList[areaList.Count - 1].E;
					Point endPoint = ValleLia.Math.Line.Project(areaList[0].S, point, lineE);
					startPoint = new ValleLia.Math.Line(areaList[0].S, endPoint);
					lineArea = areaList[0];
					// Neighbouring areas are merged: when Combin absorbs the next area, that area
					// is removed and the same area then tries the one after it.
					for (int n = 1; n < areaList.Count; n++)
					{
						if (lineArea.Combin(areaList[n]))
						{
							areaList.RemoveAt(n);
							n--;
						}
						else
						{
							lineArea = areaList[n];
						}
					}
					if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("単線リスト表示"))
					{
						ValleLia.Application.Message.Debug("●結合後" + this.ID);
						for (System.Collections.Generic.List<LineArea>.Enumerator enumerator = areaList.GetEnumerator(); enumerator.MoveNext();)
						{
							ValleLia.Application.Message.Debug(enumerator.Current.ToString());
						}
						ValleLia.Application.Message.Debug("○End");
					}

				    bool modefied = false;
					// An area end that projects beyond the reference segment and is not near
					// either endpoint is pulled in. The nearer reference endpoint is projected
					// onto the area's own line along Vector and the end is trimmed there, so the
					// area keeps its offset from the reference line.
					for (j = 0; j < areaList.Count; j++)
					{
                        chkPoint = startPoint.Project(areaList[j].S);
						if (!startPoint.IsOnLine(chkPoint) &&
                            !IsSingleLineOnLine(startPoint, chkPoint) &&
						    !startPoint.S.IsNear(chkPoint) &&
						    !startPoint.E.IsNear(chkPoint))
						{
							newPoint = new Point();
							if (startPoint.S.Distance(chkPoint) < startPoint.E.Distance(chkPoint))
							{
								Point v3 = this.Vector;
								Point alongPoint = areaList[j].S + v3;
								newPoint = ValleLia.Math.Line.Project(areaList[j].S, alongPoint, startPoint.S);
							}
							else
							{
								Point v3 = this.Vector;
								Point alongPoint = areaList[j].S + v3;
								newPoint = ValleLia.Math.Line.Project(areaList[j].S, alongPoint, startPoint.E);
							}
							areaList[j].TrimPointAndHatchingLine(true, newPoint, true);
						    modefied = true;
						}
                        chkPoint = startPoint.Project(areaList[j].E);
						if (!startPoint.IsOnLine(chkPoint) &&
						    !IsSingleLineOnLine(startPoint, chkPoint) &&
						    !startPoint.S.IsNear(chkPoint) &&
						    !startPoint.E.IsNear(chkPoint))
						{
							cross = new Point();
							// For the end point the comparison is written the other way round, but
							// the nearer reference endpoint is still the one used.
							if(startPoint.S.Distance(chkPoint) > startPoint.E.Distance(chkPoint))
							{
								Point v3 = Vector;
								Point alongPoint = areaList[j].E + v3;
								cross = ValleLia.Math.Line.Project(areaList[j].E, alongPoint, startPoint.E);
							}
							else
							{
								Point v3 = Vector;
								Point alongPoint = areaList[j].E + v3;
								cross = ValleLia.Math.Line.Project(areaList[j].E, alongPoint, startPoint.S);
							}
				            areaList[j].TrimPointAndHatchingLine(false, cross, true);
						    modefied = true;
						}
					}

					if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("単線リスト表示"))
					{
						ValleLia.Application.Message.Debug("●範囲外削除後" + this.ID);
						for (System.Collections.Generic.List<LineArea>.Enumerator enumerator = areaList.GetEnumerator(); enumerator.MoveNext();)
						{
							ValleLia.Application.Message.Debug(enumerator.Current.ToString());
						}
						ValleLia.Application.Message.Debug("○End");
					}

				    // Trimming can make neighbours meet, so the merge runs again only when an end
				    // was moved.
				    if (modefied)
				    {
				        lineArea = areaList[0];
				        int k1 = 1;
				        if (1 < areaList.Count)
				        {
				            do
				            {
				                if (lineArea.Combin(areaList[k1]))
				                {
				                    areaList.RemoveAt(k1);
				                    k1--;
				                }
				                else
				                {
				                    lineArea = areaList[k1];
				                }
				                k1++;
				            } while (k1 < areaList.Count);
				        }
				    }

				    // Without addMarkAreas, and only when the span from the first S to the last E
				    // is parallel to Vector, every end is snapped onto the reference line.
				    if (!addMarkAreas)
				    {
				        Point lastE = areaList[areaList.Count - 1].E;
				        Point vLine = areaList[0].S - lastE;
				        Point lineVector = Vector;
				        if (lineVector.IsParallel(vLine))
				        {
				            count = 0;
				            if (0 < areaList.Count)
				            {
				                do
				                {
				                    chkPoint = startPoint.Project(areaList[count].S);
				                    areaList[count].S = chkPoint;

				                    chkPoint = startPoint.Project(areaList[count].E);
				                    areaList[count].E = chkPoint;
				                    count++;
				                } while (count < areaList.Count);
				            }
				        }
				    }

				    // Overlapping None areas are widened to their union. For example, k (0-5) and
				    // target (3-8) both end up as (0-8); a target wholly inside k takes k's
				    // extent, and a k inside target takes target's.
				    k = 0;
				    if (0 < areaList.Count)
				    {
				        do
				        {
				            if (areaList[k].Type == LineArea.LineType.None)
				            {
				                target = k + 1;
				                if (k + 1 < areaList.Count)
				                {
				                    do
				                    {
				                        if (areaList[target].Type == LineArea.LineType.None)
				                        {
				                            bool startOn = areaList[k].IsOnLine(areaList[target].S) ||
				                                           areaList[k].S.IsNear(areaList[target].S) ||
				                                           areaList[k].E.IsNear(areaList[target].S);
				                            bool endOn = areaList[k].IsOnLine(areaList[target].E) ||
				                                         areaList[k].S.IsNear(areaList[target].E) ||
				                                         areaList[k].E.IsNear(areaList[target].E);
				                            if (startOn)
				                            {
				                                if (endOn)
				                                {
				                                    areaList[target].TrimPointAndHatchingLine(false, areaList[k].E, areaList[k].Type == LineArea.LineType.None);
				                                }
				                                else
				                                {
				                                    areaList[k].TrimPointAndHatchingLine(false, areaList[target].E, areaList[target].Type == LineArea.LineType.None);
				                                }
				                                areaList[target].TrimPointAndHatchingLine(true, areaList[k].S, areaList[k].Type == LineArea.LineType.None);
				                            }
				                            else if (endOn)
				                            {
				                                areaList[k].TrimPointAndHatchingLine(true, areaList[target].S, areaList[target].Type == LineArea.LineType.None);
				                                areaList[target].TrimPointAndHatchingLine(false, areaList[k].E, areaList[k].Type == LineArea.LineType.None);
				                            }
				                            else if (areaList[target].IsOnLine(areaList[k].S) ||
				                                     areaList[target].S.IsNear(areaList[k].S) ||
				                                     areaList[target].E.IsNear(areaList[k].S))
				                            {
				                                areaList[k].TrimPointAndHatchingLine(true, areaList[target].S, areaList[target].Type == LineArea.LineType.None);
				                                areaList[k].TrimPointAndHatchingLine(false, areaList[target].E, areaList[target].Type == LineArea.LineType.None);
				                            }
				                        }
				                        target++;
				                    } while (target < areaList.Count);
				                }
				            }
				            k++;
				        } while (k < areaList.Count);
				    }
				    
                    if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("単線リスト表示"))
				    {
				        ValleLia.Application.Message.Debug(string.Concat("●非表示エリア結合後", this.ID));
				        for (System.Collections.Generic.List<LineArea>.Enumerator enumerator = areaList.GetEnumerator(); enumerator.MoveNext();)
				        {
				            ValleLia.Application.Message.Debug(enumerator.Current.ToString());
				        }
				        ValleLia.Application.Message.Debug("○End");
				    }
				    
				    // Each None or Hide area cuts into its neighbours: earlier areas have their
				    // end trimmed to this area's S, and later ones their start trimmed to its E,
				    // each projected along vector onto the neighbour's own line. Delete areas are
				    // skipped, and a Hide area stops at a None area instead of cutting it.
				    target = 0;
				    if (0 < areaList.Count)
				    {
				        do
				        {
				            if (areaList[target].Type != LineArea.LineType.Delete)
				            {
				                if (areaList[target].Type == LineArea.LineType.None || areaList[target].Type == LineArea.LineType.Hide)
				                {
				                    if (target > 0)
				                    {
				                        prev = target - 1;
				                        do
				                        {
				                            if (areaList[prev].Type != LineArea.LineType.Delete)
				                            {
				                                if (areaList[prev].Type == LineArea.LineType.None && areaList[target].Type == LineArea.LineType.Hide)
				                                {
				                                    break;
				                                }
				                                Point v3 = areaList[prev].E + vector;
				                                chkPoint = ValleLia.Math.Line.Project(areaList[prev].E, v3, areaList[target].S);
				                                areaList[prev].TrimPointAndHatchingLine(false, chkPoint, areaList[target].Type == LineArea.LineType.None);
				                                // The walk goes on to the area before only while
				                                // that area's end lies on the cutting area;
				                                // otherwise it stops after this neighbour.
				                                j = prev - 1;
				                                if (j >= 0 && !areaList[target].IsOnLine(areaList[j].E))
				                                {
				                                    break;
				                                }
				                            }
				                            // After the decrement the loop continues while prev is
				                            // at least 0.
				                            prev--;
				                        } while (prev + 1 > 0);
				                    }
				                    if (target < areaList.Count - 1)
				                    {
				                        i = target + 1;
				                        do
				                        {
				                            if (areaList[i].Type != LineArea.LineType.Delete)
				                            {
				                                if (areaList[i].Type == LineArea.LineType.None && areaList[target].Type == LineArea.LineType.Hide)
				                                {
				                                    break;
				                                }
				                                Point v3 = areaList[i].S + vector;
				                                chkPoint = ValleLia.Math.Line.Project(areaList[i].S, v3, areaList[target].E);
				                                areaList[i].TrimPointAndHatchingLine(true, chkPoint, areaList[target].Type == LineArea.LineType.None);
				                                // Going forward, the walk continues only while the
				                                // next area's start lies on the cutting area, and it
				                                // ends at the last area.
				                                if (i + 1 < areaList.Count && !areaList[target].IsOnLine(areaList[i + 1].S))
				                                {
				                                    break;
				                                }
				                            }
				                            i++;
				                        } while (i - 1 < areaList.Count - 1);
				                    }
				                }
				            }
				            target++;
				        } while (target < areaList.Count);
				    }
				    
				    // Areas not in forward order along vector are removed, as are zero-length
				    // areas other than Hide, except that a zero-length first or last area is kept.
				    count = 0;
				    if (0 < areaList.Count)
				    {
				        do
				        {
				            if (!areaList[count].IsForwardOrder(vector) ||
				                (areaList[count].S.IsNear(areaList[count].E) && areaList[count].Type != LineArea.LineType.Hide && count != 0 && count != areaList.Count - 1))
				            {
				                areaList.RemoveAt(count);
				                count--;
				            }
				            count++;
				        } while (count < areaList.Count);
				    }
				    
				    // The same cutting pass is repeated on the list that remains after the
				    // removals.
				    target = 0;
				    if (0 < areaList.Count)
				    {
				        do
				        {
				            if (areaList[target].Type != LineArea.LineType.Delete)
				            {
				                if (areaList[target].Type == LineArea.LineType.None || areaList[target].Type == LineArea.LineType.Hide)
				                {
				                    if (target > 0)
				                    {
				                        k = target - 1;
				                        do
				                        {
				                            if (areaList[k].Type != LineArea.LineType.Delete)
				                            {
				                                if (areaList[k].Type == LineArea.LineType.None && areaList[target].Type == LineArea.LineType.Hide)
				                                {
				                                    break;
				                                }
				                                Point v3 = areaList[k].E + vector;
				                                chkPoint = ValleLia.Math.Line.Project(areaList[k].E, v3, areaList[target].S);
				                                areaList[k].TrimPointAndHatchingLine(false, chkPoint, areaList[target].Type == LineArea.LineType.None);
				                                j = k - 1;
				                                if (j >= 0 && !areaList[target].IsOnLine(areaList[j].E))
				                                {
				                                    break;
				                                }
				                            }
				                            k--;
				                        } while (k + 1 > 0);
				                    }
				                    if (target < areaList.Count - 1)
				                    {
				                        count = target + 1;
				                        do
				                        {
				                            if (areaList[count].Type != LineArea.LineType.Delete)
				                            {
				                                if (areaList[count].Type == LineArea.LineType.None && areaList[target].Type == LineArea.LineType.Hide)
				                                {
				                                    break;
				                                }
				                                Point v3 = areaList[count].S + vector;
				                                chkPoint = ValleLia.Math.Line.Project(areaList[count].S, v3, areaList[target].E);
				                                areaList[count].TrimPointAndHatchingLine(true, chkPoint, areaList[target].Type == LineArea.LineType.None);
				                                if (count + 1 < areaList.Count && !areaList[target].IsOnLine(areaList[count + 1].S))
				                                {
				                                    break;
				                                }
				                            }
				                            count++;
				                        } while (count - 1 < areaList.Count - 1);
				                    }
				                }
				            }
				            target++;
				        } while (target < areaList.Count);
				    }
				    
                    if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("単線リスト表示"))
				    {
				        ValleLia.Application.Message.Debug(string.Concat("●補正後", this.ID));
				        // This early return on an empty list happens only when debugging is on; in
				        // either case the method ends right after.
				        if (areaList.Count == 0)
				        {
				            GC.KeepAlive(this);
				            return;
				        }
				        for (System.Collections.Generic.List<LineArea>.Enumerator enumerator = areaList.GetEnumerator(); enumerator.MoveNext();)
				        {
				            ValleLia.Application.Message.Debug(enumerator.Current.ToString());
				        }
				        ValleLia.Application.Message.Debug("○End");
				    }
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 取りまわし線において直管の両端に付く曲管の範囲要素を追加する。
		/// </summary>
		/// <param name="areaList"></param>
		/// <param name="keepArcPoints1"></param>
		/// <param name="keepArcPoints2"></param>
		protected void AddCurveAreas(System.Collections.Generic.List<LineArea> areaList, ValleLia.Math.PointArray keepArcPoints1, ValleLia.Math.PointArray keepArcPoints2)
		{
			// The method acts only on a non-empty list. An arc array counts only when it holds
			// exactly four points: keepArcPoints1 adds an area at the start and keepArcPoints2
			// adds one at the end.
			if (areaList != null && areaList.Count > 0)
			{
				int i;
				int m;
				LineArea lineArea;
				LineArea temp;
				Point lineSE;
				Point addVec;
				Point addPoint;
				if (keepArcPoints1 != null && keepArcPoints1.Count == 4)
				{
					// The start curve area copies the first area, carries the arc points and runs
					// from its S along its Vector scaled by the length of the first arc point. For
					// example, Vector (1,0,0) and a length of 5 put E at S+(5,0,0).
					temp = areaList[0].Clone();
					temp.ArcPoints = keepArcPoints1;
					Point ap0 = keepArcPoints1[0];
					addVec = temp.Vector*ap0.Length();
					addPoint = temp.S + addVec;
					temp.E = addPoint;
					// Areas ending on the curve area are removed, and areas starting on it are
					// moved to begin at its end, so the rest of the list no longer overlaps the
					// curve inserted first.
					i = 0;
					if (0 < areaList.Count)
					{
						do
						{
							if (temp.IsOnLine(areaList[i].E))
							{
								areaList.RemoveAt(i);
								i = i - 1;
							}
							else if (temp.IsOnLine(areaList[i].S))
							{
								areaList[i].S = temp.E;
							}
							i = i + 1;
						}
						while (i < areaList.Count);
					}
					areaList.Insert(0, temp);
				}
				if (keepArcPoints2 != null && keepArcPoints2.Count == 4)
				{
					// The end curve area mirrors this: it copies the last area, ends where that
					// area ends and starts back along Vector by the length of the third arc point.
					lineArea = areaList[areaList.Count - 1].Clone();
					lineArea.ArcPoints = keepArcPoints2;
					lineSE = keepArcPoints2[2];
					addVec = lineArea.Vector*lineSE.Length();
					addPoint = lineArea.E - addVec;
					lineArea.S = addPoint;
					// Scanning backwards lets RemoveAt happen without index correction. Areas
					// starting on the curve area are removed, and areas ending on it are cut back
					// to its S before it is appended.
					m = areaList.Count - 1;
					if (m >= 0)
					{
						do
						{
							if (lineArea.IsOnLine(areaList[m].S))
							{
								areaList.RemoveAt(m);
							}
							else if (lineArea.IsOnLine(areaList[m].E))
							{
								areaList[m].E = lineArea.S;
							}
							m = m + -1;
						}
						while (m >= 0);
					}
					areaList.Add(lineArea);
				}
			}
			GC.KeepAlive(this);
		}
		
		#endregion
	}
}
