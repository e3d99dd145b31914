/*
 * Finds the corners of a flexible pipe's vertex polyline and uses them to split the stored
 * hidden-line areas, to answer which viewports hide a bend, and to collect purpose-mark points and
 * a velocity check. GetBendPoints feeds GetRealBendPoints and GetBendHideAreas, whose per-viewport
 * result the point-based GetBendHideAreaIDs searches. GetPrimitivesFlexible works on the shared
 * vertex list in place: it saves deep copies, prunes duplicate and collinear vertices, and may add
 * a helper vertex. It then walks each corner, emitting straight runs and elbow arcs, and finally
 * rebuilds the list from the saved copies.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{

	public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
	{
		#region FlexiblePipe

		//フレキシブル配管専用
		//曲がり部の始点・終点を返す
		public List<FlexibleVertex> GetBendPoints()
		{
			// Corner test: a vertex is kept when the direction back to the previous vertex and the
			// direction on to the next one are not parallel by IsParallel. Example:
			// (0,0),(10,0),(10,5) gives (-10,0) against (0,5), so vertex 1 is returned. The first
			// and last vertices are never tested, so fewer than three vertices yield an empty
			// list.
			int index;
			int next;

			var lst = new List<FlexibleVertex>();

			index = 1;
			if (index < VertexCount - 1)
			{
				do
				{
					//直線部
					Point q0 = GetVertexPoint(index);

					next = index + 1;
					// next - 2 is index - 1, the previous vertex.
					Point vec0 = GetVertexPoint(next - 2) - q0;
					Point unitVec1 = vec0.UnitVector();

					//直線部
					Point p0 = GetVertexPoint(index);

					Point vec1 = GetVertexPoint(next) - p0;
					Point unitVec2 = vec1.UnitVector();

					if (!unitVec1.IsParallel(unitVec2) && index < vertexs.Count)
					{
						lst.Add(vertexs[index]);
					}
					index = next;
				} while (index < VertexCount - 1);
			}
			return lst;
		}

		//フレキシブル配管専用
		//'曲がり部を除いた真っすぐなエレメントの始点・終点を返す
		public List<FlexibleVertex> GetRealBendPoints()
		{
			// Drops a first or last corner that lies on the straight line to the pipe's connection
			// point, so only corners that really turn remain.
			List<FlexibleVertex> flexs;
			FlexibleVertex flex;

			flexs = GetBendPoints();

			if (flexs != null && flexs.Count > 0)
			{
				//始点
				Point p1 = GetChainedItem(1).Point;
				// With a single corner, the opposite connection point serves as the reference.
				// With several corners, the neighbouring corner is used instead.
				Point p2 = GetChainedItem(2).Point;

				if (flexs.Count > 1)
				{
					p2 = flexs[1].Point;
				}

				Point vc1, vc2;

				vc1 = p1 - p2;
				vc1 = vc1.UnitVector();

				flex = flexs[0];
				vc2 = flex.Point - p2;
				vc2 = vc2.UnitVector();

				// If the connection point and the corner point the same way from the reference,
				// the corner sits on that straight leg and is removed.
				if (vc1.IsParallel(vc2))
				{
					//除外
					flexs.RemoveAt(0);
				}

				// The removal above may have emptied the list, so the end side is checked again
				// before indexing.
				if (flexs.Count > 0)
				{
					//終点
					p1 = GetChainedItem(2).Point;
					p2 = GetChainedItem(1).Point;

					if (flexs.Count > 1)
					{
						// Second-to-last corner, the mirror of flexs[1] on the start side.
						p2 = flexs[flexs.Count - 2].Point;
					}

					vc1 = p1 - p2;
					vc1 = vc1.UnitVector();

					flex = flexs[flexs.Count - 1];
					vc2 = flex.Point - p2;
					vc2 = vc2.UnitVector();

					if (vc1.IsParallel(vc2))
					{
						//除外
						flexs.RemoveAt(flexs.Count - 1);
					}
				}
			}

			return flexs;
		}

		//曲がり部に隠れ線
		public Dictionary<uint, HideAreaList> GetBendHideAreas()
		{

			// Returns null unless hide areas exist, the pipe has vertices and at least one
			// viewport gets a non-empty list.
			if (HideAreas != null)
			{
				if (HideAreas.Count != 0)
				{
					if (VertexCount != 0)
					{

						List<FlexibleVertex> flexs;
						flexs = GetBendPoints();

						if (flexs == null)
						{
							flexs = new List<FlexibleVertex>();
						}

						// The start and end vertices wrap the corners, so consecutive entries
						// bound each straight run. A pipe with no corners gives one run from
						// vertex 0 to the last vertex.
						flexs.Insert(0, vertexs[0]);
						flexs.Add(vertexs[VertexCount - 1]);

						Dictionary<uint, HideAreaList> hidelist = new Dictionary<uint, HideAreaList>();
						HideAreaList hidelistNew;
						Point p1;
						Point p2;
						Point vec;
						Point unitVector;
						Point distance;
						Point hiddenStart;
						Point hiddenEnd;
						bool hiddenExist = false;
						int index;
						int sequence;

						foreach (uint viewKey in HideAreas.Keys)
						{

							hidelistNew = new HideAreaList();
							// The old list for this viewport is the source that DividePipeArea
							// splits. The new list is built from its hidden pieces.
							HideAreaList hidelistOld = GetHideAreaList(viewKey);

							//'開始側が隠れ線の中
							sequence = 0;

							bool hideRemake = false;
							if (hidelistOld != null)
							{
								Point s = flexs[0].Point;
								// A degenerate first area (S near E) that covers the start is
								// carried over as is, and sequence moves past it. A real area
								// there sets hideRemake for DividePipeArea instead.
								if (hidelistOld.IsHide(s))
								{
									Point e = hidelistOld[0].E;
									Point s0 = hidelistOld[0].S;
									if (s0.IsNear(e))
									{
										Point s1 = hidelistOld[0].S;
										Point e1 = hidelistOld[0].E;
										hidelistNew.Add(s1, e1);
										sequence = sequence + 1;
									}
									else
									{
										hideRemake = true;
									}
								}
							}

							//'フレキシブル配管の始点・もしくは変換点が隠れ線の中に入っているか
							index = 0;
							// Each run is passed as its start point, its length and its unit
							// direction. sequence and hideRemake are passed by reference, so the
							// state carries from one run to the next.
							if (index < flexs.Count - 1)
							{
								do
								{

									p1 = flexs[index].Point;
									vec = flexs[index + 1].Point - p1;
									unitVector = vec.UnitVector();
									p2 = flexs[index + 1].Point;
									p1 = flexs[index].Point;
									hiddenStart = flexs[index].Point;

									List<Area> hides = DividePipeArea(hiddenStart,
										p1.Distance(p2),
										unitVector,
										hidelistOld,
										ref sequence,
										ref hideRemake
										);

									if (hides != null)
									{
										if (hides.Count > 0)
										{
											for (int i = 0; i < hides.Count; i++)
											{
												// Only pieces flagged Hidden become areas in the new
												// list.
												if (hides[i].Hidden == true)
												{
													hiddenEnd = hides[i].E;
													hiddenStart = hides[i].S;
													hidelistNew.Add(hiddenStart, hiddenEnd);
												}
											}
										}
									}

									index = index + 1;
								} while (index < flexs.Count - 1);
							}
							if (hidelistNew.Count > 0 && flexs.Count > 0)
							{
								Point s1 = hidelistNew[0].E;
								Point e1 = hidelistNew[0].S;
								// A non-degenerate first area that begins at the pipe's start
								// vertex is stretched to the centre point of chained item 1, so
								// the hiding reaches the connected item.
								if (e1.IsNear(s1) == false)
								{
									Point s = hidelistNew[0].S;
									Point e = flexs[0].Point;
									if (e.IsNear(s) == true && GetChainedItem(1) != null)
									{
										distance = GetChainedItem(1).CenterPoint;
										hidelistNew[0].S = distance;
									}
								}

								Point s2 = hidelistNew[hidelistNew.Count - 1].E;
								Point e2 = hidelistNew[hidelistNew.Count - 1].S;
								// Same extension at the end: a last area ending at the final
								// vertex is stretched to chained item 2's centre point.
								if (e2.IsNear(s2) == false)
								{
									Point s = hidelistNew[hidelistNew.Count - 1].E;
									Point e = flexs[flexs.Count - 1].Point;
									if (e.IsNear(s) == true && GetChainedItem(2) != null)
									{
										distance = GetChainedItem(2).CenterPoint;
										hidelistNew[hidelistNew.Count - 1].E = distance;
									}
								}

								// Viewports whose new list is empty get no entry at all.
								hidelist[viewKey] = hidelistNew;

								hiddenExist = true;
							}
						}
						if (hiddenExist)
						{
							return hidelist;
						}
						return null;

					}
				}
			}
			return null;
		}

		//曲がり部に隠れ線
		public List<uint> GetBendHideAreaIDs(Dictionary<uint, HideAreaList> hidelist, Point s, Point e)
		{

			GetBendHideAreas();
			// Works on the hidelist argument. Returns null when it is null or empty, otherwise a
			// list that may be empty.
			if (hidelist != null)
			{
				if (hidelist.Count != 0)
				{
					Line line = new Line(s, e);

					List<uint> viewIDs = new List<uint>();
					foreach (uint viewKey in hidelist.Keys)
					{

						HideAreaList hidelistNew = hidelist[viewKey];
						if (hidelistNew != null)
						{
							if (hidelistNew.Count > 0)
							{
								foreach (HideArea item in hidelistNew.Areas)
								{
									// The 0.001 and 0.999 thresholds read the projection parameter
									// as 0 at s and 1 at e. A viewport matches when an area
									// touches the line s–e and its S projects before s and its E
									// beyond e, so the area spans the whole segment. Example:
									// s=(0,0), e=(10,0), S=(-1,0), E=(12,0) give -0.1 and 1.2, a
									// match.
									double interpl = line.GetProjectInterpolater(item.S);
									double interph = line.GetProjectInterpolater(item.E);
									if ((line.Distance(item.S) <= 0.001 || line.Distance(item.E) <= 0.001) &&
										interpl < 0.001 && interph > 0.999)
									{
										viewIDs.Add(viewKey);
										// The break adds each viewport at most once.
										break;
									}
								}
							}
						}
					}
					return viewIDs;
				}
			}
			return null;
		}

		public List<uint> GetBendHideAreaIDs(Point point)
		{

			// Recomputes the bend areas each call. A viewport matches when the point is near the
			// start or end of any of its areas.
			Dictionary<uint, HideAreaList> hidelist = GetBendHideAreas();
			if (hidelist != null)
			{
				if (hidelist.Count != 0)
				{

					List<uint> viewIDs = new List<uint>();

					foreach (uint viewKey in hidelist.Keys)
					{

						HideAreaList hidelistNew = hidelist[viewKey];
						if (hidelistNew != null)
						{
							if (hidelistNew.Count > 0)
							{
								foreach (HideArea item in hidelistNew.Areas)
								{
									if (point.IsNear(item.S))
									{
										viewIDs.Add(viewKey);
										break;
									}
									if (point.IsNear(item.E))
									{
										viewIDs.Add(viewKey);
										break;
									}
								}
							}
						}
					}
					return viewIDs;
				}
			}
			return null;
		}

		public Dictionary<uint, PointArray> GetBendPurposeMarkPoints()
		{
			// Order sets priority: stored points first, then empty arrays for viewports in
			// markHideViewIDs, then auto-computed points only for single-offset viewports still
			// missing. Hidden viewports are already keys, so they stay empty.
			var markPoints = new Dictionary<uint, PointArray>();

			foreach (var viewport in PurposeMarkPoints.Keys)
			{
				var points = GetPurposeMarkPoints(viewport);
				markPoints[viewport] = points;
			}

			var currentView = markHideViewIDs;
			if (currentView != null)
			{
				foreach (var viewport in currentView)
				{
					markPoints[viewport] = new PointArray();
				}
			}

			var singles = singleMarkOffsets;
			if (singles != null)
			{
				foreach (var viewport in singles.Keys)
				{
					if (!markPoints.ContainsKey(viewport))
					{
						// A viewport id that FindViewport cannot resolve is left out of the
						// result.
						var screen = FindViewport(viewport);
						if (screen != null)
						{
							var points = GetAutoPurposeMarkPoints(screen);
							markPoints[viewport] = points;
						}
					}
				}
			}
			return markPoints;
		}

		public bool CheckCalculation()
		{
			double maxVelocity;
			// The "高圧" classification uses the Hi setting with default 20. Every other value uses
			// Lo with default 15.
			if (SmallClassification == "高圧")
			{
				var keyString = "StaticSettings.Facility.Calculation.MaxVelocity.Duct.Hi";
				maxVelocity = Settings.GetDouble(keyString, 20);
			}
			else
			{
				var keyString = "StaticSettings.Facility.Calculation.MaxVelocity.Duct.Lo";
				maxVelocity = Settings.GetDouble(keyString, 15);
			}
			// The limit is exclusive. Example: Lo with no setting and AirVelocity 15 returns
			// false, while 14.9 returns true.
			if (AirVelocity >= maxVelocity) return false;
			return true;
		}

		private Primitives.Primitives GetPrimitivesFlexible(IDrawingSurface drawingSurface)
		{
			Primitives.Primitives prm = new Primitives.Primitives();

			int index;
			double angle;
			Point unitVector;
			bool start;
			bool end;
			double interval;
			double theta;
			double q;
			double leader;
			Point leaderEnd;
			Point leaderVector;
			Point middle;
			Point middleEnd;
			double offSetS;
			string suffix;
			double maxRadius = 0.0;

			FlexibleVertex vertex;

			// Both line buffers are cleared before drawing and again after the double-line pass.
			linesBuff = null;
			linesHiddenBuff = null;

			Point p = default(Point);
			Point m = default(Point);
			HideAreaList hidelist = default(HideAreaList);
			int hAreaInd = 0;
			bool straightHidden = false;
			Point vScan = default(Point);
			int scanInd;

			// With these zeroed, the first and last legs keep their full length in the q and theta
			// calculations below.
			straightLengthS = 0.0;
			straightLengthE = 0.0;

			//'情報の保存
			List<FlexibleVertex> datas = new List<FlexibleVertex>();
			// Deep copies let the pruning and helper-vertex insertion below be undone at the end.
			foreach (FlexibleVertex data1 in vertexs)
			{
				datas.Add(new FlexibleVertex(data1));
			}

			//'エラーチェック
			RemoveSamePoints();

			//'不要なエレメントを削除
			RemoveUnnecessaryVertex();

			if (VertexCount > 2)
			{
				//'最後の２つが一直線上
				Point p0 = GetVertexPoint(VertexCount - 3);
				Point p1 = GetVertexPoint(VertexCount - 2);
				Point vec = p1 - p0;

				Point p2 = GetVertexPoint(VertexCount - 2);
				Point p3 = GetVertexPoint(VertexCount - 1);
				Point vec2 = p3 - p2;
				// If the last three vertices are collinear, the middle one (VertexCount - 2) is
				// removed. The first three are checked the same way afterwards, removing vertex 1.
				if (vec2.IsParallel(vec))
				{
					index = VertexCount - 2;
					vertexs.RemoveAt(index);
				}

				//'最初の２つが一直線上
				if (VertexCount > 2)
				{
					p0 = GetVertexPoint(2);
					p1 = GetVertexPoint(1);
					vec = p1 - p0;

					p2 = GetVertexPoint(1);
					p3 = GetVertexPoint(0);
					vec2 = p3 - p2;

					if (vec2.IsParallel(vec))
					{
						vertexs.RemoveAt(1);
					}
				}
			}

			//始点・終点
			Point start_point = GetChainedItem(1).Point;
			Point end_point = GetChainedItem(2).Point;

			if (canSingleDepiction(drawingSurface))
			{
				ReviceEdgePoint(drawingSurface, ref start_point, ref end_point);
			}

			bool hiddenEnd = false;
			bool hidFirst = false;
			hidelist = GetHideAreaList(drawingSurface.ViewportID);

			//'重複線
			int newIndex = 0;
			// Removes consecutive duplicates. index stays newIndex + 1, and both step back after a
			// removal, so the new neighbour is compared again. Example: A,A,B drops the second A
			// and then compares B with A.
			if (0 < VertexCount - 1)
			{
				index = 1;
				do
				{
					Point cur = GetVertexPoint(index);
					Point nex = GetVertexPoint(newIndex);
					if (nex.IsNear(cur))
					{
						vertexs.RemoveAt(index);
						newIndex = newIndex - 1;
						index = index - 1;
					}
					newIndex = newIndex + 1;
					index = index + 1;
				} while (newIndex < VertexCount - 1);
			}

			//'始点１つ目は変化させない
			if (VertexCount > 4)
			{

				do
				{
					Point p0s = GetVertexPoint(1);
					Point p1s = GetVertexPoint(0);
					Point vecStart = p1s - p0s;

					Point v0 = GetVertexPoint(1);
					Point v1 = start_point;
					Point vec = v1 - v0;

					// While more than four vertices remain, vertex 1 is removed as long as
					// start_point lies on the line through vertices 1 and 0 and ComponentsOfVector
					// reports a negative component against the vertex 1→0 direction.
					if (!vec.IsParallel(vecStart)) break;

					Point param11 = GetVertexPoint(1);
					Point param12 = GetVertexPoint(0);
					Point param0 = param12 - param11;

					Point param13 = GetVertexPoint(1);
					Point param14 = start_point;
					Point param2 = param14 - param13;

					if (!(param2.ComponentsOfVector(param0) < 0)) break;
					vertexs.RemoveAt(1);
				} while (VertexCount > 4);
			}

			//'終点１つ前は変化させない
			if (VertexCount > 4)
			{
				do
				{
					Point p0e = GetVertexPoint(VertexCount - 2);
					Point p1e = GetVertexPoint(VertexCount - 1);
					Point vecEnd = p1e - p0e;

					Point v0 = GetVertexPoint(VertexCount - 2);
					Point v1 = end_point;
					Point vec = v1 - v0;

					// Mirror of the start loop: it removes the second-to-last vertex while
					// end_point meets the same test against the last vertex.
					if (!vec.IsParallel(vecEnd)) break;

					Point param11 = GetVertexPoint(VertexCount - 2);
					Point param12 = GetVertexPoint(VertexCount - 1);
					Point param0 = param12 - param11;

					Point param13 = GetVertexPoint(VertexCount - 2);
					Point param14 = end_point;
					Point param2 = param14 - param13;

					if (!(param2.ComponentsOfVector(param0) < 0)) break;
					index = VertexCount - 2;
					vertexs.RemoveAt(index);
				} while (VertexCount > 4);
			}


			q = 0.0;
			theta = 0.0;
			int i = 0;
			int elementIndex = 0;
			// Straight and elbow primitives are offset by half the outer diameter.
			offSetS = size.OutDiameter * 0.5;

			// Inserts a helper vertex one unit from vertex 0 toward vertex 1, so the corner loop
			// below gets a middle vertex.
			if (VertexCount == 2)
			{
				//'始点と終点だけだと曲がり部の描画ができないので
				//'始点と終点を結んだベクトルの中間に点を生成し　隠れ線の分割と曲がり部の描画を行う
				FlexibleVertex newSecondVertex = new FlexibleVertex(GetVertexPoint(0));
				Point parma0 = GetVertexPoint(0);
				Point param1 = GetVertexPoint(1);
				Point distanceVec = param1 - parma0;
				Point unitVec = distanceVec.UnitVector();
				double pipeLength = 1.0;
				Point newSecondPoint = GetVertexPoint(0) + (unitVec * pipeLength);
				newSecondVertex.Point = newSecondPoint;

				vertexs.Insert(1, newSecondVertex);
			}

			// Each pass handles the corner at vertex i = t - 1. p points from the corner back to
			// the previous vertex (start_point on the first pass), and m points on to the next
			// vertex (end_point on the last pass).
			int t = 2;
			if (2 < VertexCount)
			{
				do
				{

					//'線分方向ベクトル
					if (t == 2)
					{
						Point p1 = GetVertexPoint(1);
						p = start_point - p1;
					}
					else
					{
						Point vv = GetVertexPoint(t - 1);
						p = GetVertexPoint(t - 2) - vv;
					}

					if (t == VertexCount - 1)
					{
						i = t - 1;
						Point vv = GetVertexPoint(i);
						m = end_point - vv;
					}
					else
					{
						i = t - 1;
						Point vv = GetVertexPoint(i);
						m = GetVertexPoint(t) - vv;
					}

					if (p.IsNear() == false && m.IsNear() == false)
					{

						if (t == 2)
						{
							double straightLengthSTmp = straightLengthS;
							// End legs offer their full length, while inner legs offer half
							// because the next corner shares them. interval, the shorter side
							// optionally scaled by RadiusRate, is cut from each side to leave q
							// and theta as straight lengths. Example: first leg 100, inner leg 60
							// give interval 30, q 70, theta 0.
							q = p.Length() - straightLengthSTmp;
							if (q < 0) q = 0.0;
						}
						else
						{
							q = p.Length() * 0.5;
						}

						if (t == VertexCount - 1)
						{
							double straightLengthETmp = straightLengthE;
							theta = m.Length() - straightLengthETmp;
							if (theta < 0) theta = 0.0;
						}
						else
						{
							theta = m.Length() * 0.5;
						}

						interval = System.Math.Min(q, theta);
						if (vertexs[i].RadiusRate > 0)
						{
							interval = (vertexs[i].RadiusRate) * interval;
						}

						if (t == 2)
						{
							angle = p.Length();
						}
						else
						{
							angle = p.Length() * 0.5;
						}
						q = angle - interval;

						if (t == VertexCount - 1)
						{
							angle = m.Length();
						}
						else
						{
							angle = m.Length() * 0.5;
						}
						theta = angle - interval;

						// phi is the angle between the two legs. It feeds the tan((180 - phi)/2)
						// terms, which Angle.ToRadian converts from degrees.
						double phi = Point.Angle(p, m);
						start = t == 2;
						end = t == VertexCount - 1;

						if (start && hidelist != null)
						{
							Point param2 = GetVertexPoint(0);
							// When the pipe's first vertex is inside a hidden area, the start flag
							// is cleared. A non-degenerate first area also marks the straight part
							// as hidden and sets hidFirst.
							if (hidelist.IsHide(param2))
							{
								Point param0 = hidelist[0].E;
								Point param1 = hidelist[0].S;
								if (param1.IsNear(param0) == false)
								{
									straightHidden = true;
									hidFirst = true;
								}
								start = false;
							}
						}

						if (end && hidelist != null)
						{
							Point param2 = GetVertexPoint(VertexCount - 1);
							// The same test for the last vertex. A non-degenerate last area sets
							// hiddenEnd, which is passed to AddPrimitivesFlexibleMark.
							if (hidelist.IsHide(param2))
							{
								Point param0 = hidelist[hidelist.Count - 1].E;
								Point param1 = hidelist[hidelist.Count - 1].S;
								if (param1.IsNear(param0) == false)
								{
									hiddenEnd = true;
								}
								end = false;
							}
						}

						// For parallel legs no arc is drawn: two straights meet at the corner, one
						// of length q + interval coming in and one of length theta + interval
						// going out.
						if (p.IsParallel(m))
						{
							unitVector = p.Vertical();
							// When the helper vertex left the only corner on both ends, a single
							// straight from start_point to end_point is drawn.
							if (t == 2 && 2 == VertexCount - 1)
							{
								//'２点だけ
								Point p0 = end_point - start_point;
								Point vec = p0.UnitVector();
								suffix = "S";
								CreatePrimitivesFlexiblePipe(
									offSetS,
									start_point,
									start_point.Distance(end_point),
									vec,
									unitVector,
									true,
									true,
									drawingSurface,
									suffix + (2),
									hidelist,
									ref hAreaInd,
									ref straightHidden,
									ref prm,
									ref elementIndex
									);
							}
							else
							{

								Point vec = -p.UnitVector();
								Point vec2 = p.UnitVector();

								leader = q + interval;
								leaderEnd = vec2 * leader;
								leaderVector = GetVertexPoint(i) + leaderEnd;

								CreatePrimitivesFlexiblePipe(
									offSetS,
									leaderVector,
									leader,
									vec,
									unitVector,
									start,
									false,
									drawingSurface,
									"S" + t,
									hidelist,
									ref hAreaInd,
									ref straightHidden,
									ref prm,
									ref elementIndex
									);

								middle = m.UnitVector();
								middleEnd = GetVertexPoint(i);
								CreatePrimitivesFlexiblePipe(
									offSetS,
									middleEnd,
									theta + interval,
									middle,
									unitVector,
									false,
									end,
									drawingSurface,
									"E" + t,
									hidelist,
									ref hAreaInd,
									ref straightHidden,
									ref prm,
									ref elementIndex
									);
							}

						}
						else
						{
							Point p0 = Point.Cross(p, m);
							unitVector = Point.Cross(p, p0).UnitVector();
							// targetAngle = interval / tan((180 - phi)/2) = interval·tan(phi/2),
							// the radius of an arc tangent to both legs at distance interval from
							// the corner. Example: phi = 90 gives targetAngle = interval.
							double param12 = 180 - phi;
							double param13 = param12 * 0.5;
							double param21 = Angle.ToRadian(param13);
							double param2 = System.Math.Tan(param21);
							double param1 = interval / param2;
							double targetAngle = param1;

							// Double-line drawing of a non-refrigerant pipe uses MaxRadius.
							// Single-line depiction or a refrigerant pipe uses MaxRadiusSingle.
							if (!canSingleDepiction(drawingSurface) && !IsRefrigerantPipe())
							{
								maxRadius = vertexs[i].MaxRadius;
							}
							else
							{
								maxRadius = vertexs[i].MaxRadiusSingle;
							}

							// Capping the radius recomputes interval = maxRadius / tan(phi/2), and
							// q and theta with it, so the straights meet the smaller arc.
							if (maxRadius > 0 && targetAngle > maxRadius)
							{
								targetAngle = maxRadius;
								double tanRadian = System.Math.Tan(Angle.ToRadian((180 - phi) * 0.5));
								interval = tanRadian * maxRadius;

								if (t == 2)
								{
									angle = p.Length();
								}
								else
								{
									angle = p.Length() * 0.5;
								}

								q = angle - interval;

								if (t == VertexCount - 1)
								{
									angle = m.Length();
								}
								else
								{
									angle = m.Length() * 0.5;
								}
								theta = angle - interval;
							}

							// The lead-in straight is drawn only when q is positive. start is then
							// cleared so the elbow does not also take the start flag.
							if (q > 0)
							{
								Point vec = -p.UnitVector();
								Point vec2 = p.UnitVector() * (q + interval);
								leaderVector = GetVertexPoint(i) + vec2;

								CreatePrimitivesFlexiblePipe(
									offSetS,
									leaderVector,
									q,
									vec,
									unitVector,
									start,
									false,
									drawingSurface,
									"S" + t,
									hidelist,
									ref hAreaInd,
									ref straightHidden,
									ref prm,
									ref elementIndex
								);

								start = false;
							}

							Matrix matrix = drawingSurface.TransformMatrix;
							Point v0 = Point.Cross(p, m) * matrix;
							// If the same TransformMatrix holds after the elbow call, the second
							// flip below restores direction, so the reversal applies to the elbow
							// only.
							if (v0.Z < 0)
							{
								direction = direction * -1;
							}
							scanInd = t;

							Point endVector = m.UnitVector();

							// The elbow takes the start or end flag only when no straight piece
							// lies on that side.
							bool straightEnd;
							if (theta > 0)
							{
								straightEnd = false;
							}
							else
							{
								straightEnd = end;
							}

							bool straightStart;
							if (q > 0)
							{
								straightStart = false;
							}
							else
							{
								straightStart = start;
							}

							Point param3 = -p.UnitVector();
							Point param4 = p.UnitVector() * interval;
							// vScan is the tangent point on the incoming leg, interval back from
							// the corner.
							vScan = GetVertexPoint(i) + param4;

							CreatePrimitivesFlexibleElbow(
								offSetS,
								phi,
								targetAngle,
								vScan,
								param3,
								unitVector,
								interval,
								straightStart,
								straightEnd,
								endVector,
								drawingSurface,
								scanInd.ToString(),
								hidelist,
								ref hAreaInd,
								ref straightHidden,
								ref prm,
								ref elementIndex
							);

							//'プリミティブの向き（オフセット用の基準線・全体的な補正に使う）
							matrix = drawingSurface.TransformMatrix;
							Point v = Point.Cross(p, m) * matrix;

							if (v.Z < 0)
							{
								direction = direction * -1;
							}

							//'続きの直線
							if (theta > 0)
							{
								// The outgoing straight starts at the tangent point on m and runs
								// theta.
								Point nextVector = m.UnitVector();
								Point nextOffset = m.UnitVector() * interval;
								Point nextStart = GetVertexPoint(i) + nextOffset;
								CreatePrimitivesFlexiblePipe(
									offSetS,
									nextStart,
									theta,
									nextVector,
									unitVector,
									false,
									end,
									drawingSurface,
									"E" + t,
									hidelist,
									ref hAreaInd,
									ref straightHidden,
									ref prm,
									ref elementIndex
								);
							}
						}
					}
					t = t + 1;
				} while (t < VertexCount);
			}

			//'二重線用　プリミティブ
			GetPrimitivesFlexibleSingleLines(drawingSurface, ref prm);
			linesBuff = null;
			linesHiddenBuff = null;

			//'情報の復元
			vertexs.Clear();

			// Rebuilds the vertex list from the saved copies, removing the helper vertex and
			// restoring pruned ones.
			foreach (FlexibleVertex data2 in datas)
			{
				vertex = new FlexibleVertex(data2);
				vertexs.Add(vertex);
			}

			// Flexible marks are added only for ducts drawn in double line.
			if (canSingleDepiction(drawingSurface) == false && IsDuct() == true)
			{
				AddPrimitivesFlexibleMark(
					hidFirst,
					hiddenEnd,
					drawingSurface,
					ref prm);
			}

			return prm;
		}

		/// <summary>
		/// 指定ビューポートに記憶している用途マーク点列を取得する（無ければ null）。
		/// </summary>
		public PointArray GetPurposeMarkPoints(uint viewportID)
		{
			return get_PurposeMarkPoints(viewportID);
		}

		/// <summary>
		/// 指定ビューポートに記憶している隠れ線エリアリストを取得する（無ければ null）。
		/// フレキは経路が曲がるので、面の向きによらずビューポートごとの記憶をそのまま返す。
		/// </summary>
		public HideAreaList GetHideAreaList(uint viewportID)
		{
			var hideAreas = this.HideAreas;
			// The viewport's list is returned regardless of face orientation, and an unknown id
			// returns null rather than throwing.
			if (hideAreas != null && hideAreas.ContainsKey(viewportID))
			{
				return hideAreas[viewportID];
			}
			return null;
		}
	}
	#endregion FlexiblePipe
}
