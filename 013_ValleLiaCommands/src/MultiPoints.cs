/*
 * Joins several picked lines into one outline. Each picked line is stored with its pick point;
 * bezier lines are first turned into polylines. CreateMultiPoints visits the lines in the order
 * they were added, treating the list as a ring. For each line it finds where the line crosses the
 * next one and picks a travel direction that keeps the side holding the pick point. It then emits
 * the part of the line from its entry point to that crossing, and the crossing's position on the
 * next line becomes that line's entry point. Work is done in viewport-transformed coordinates, and
 * the joined points are mapped back at the end.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Commands
{
	/// <summary>
	/// Holds the picked lines in the order they were added; that order decides which line is joined
	/// to which in CreateMultiPoints.
	/// </summary>
	public class MultiPoints
	{
		/// <summary>
		/// One picked line: its control or vertex points, the point used to pick it, and whether
		/// the points are bezier control points.
		/// </summary>
		class TagSelectedLine
		{
			public TagSelectedLine(PointArray points, Point selectPoint, bool bezier)
			{
				// Stores a Clone of the caller's array rather than the array itself.
				this.points = points.Clone();
				this.selectPoint = selectPoint;
				this.bezier = bezier;
			}
			public TagSelectedLine(SelectedLine selectedLine)
			{
				this.points = selectedLine.Points.Clone();
				this.selectPoint = selectedLine.SelectPoint;
				this.bezier = selectedLine.Bezier;
			}

			PointArray points;
			Point selectPoint;
			bool bezier;

			public PointArray Points
			{
				get
				{
					return this.points;
				}
			}

			public Point SelectPoint
			{
				get
				{
					return this.selectPoint;
				}
			}

			public bool IsBezier
			{
				get
				{
					return this.bezier;
				}
			}
		}

		/// <summary>
		/// Ring of picked lines: entry i is joined to entry i + 1, and the last entry is joined
		/// back to the first.
		/// </summary>
		List<TagSelectedLine> tagSelectedLineList;
		public MultiPoints()
		{
			this.tagSelectedLineList = new List<TagSelectedLine>();
		}
		public int Count
		{
			get
			{
				Int32 result = this.tagSelectedLineList.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// Chooses where to start and stop on the first line. Positions along a line are parameters
		/// from 0 to 1. inpCrossList is sorted and always has 0.0 and 1.0 at its ends, so a count
		/// of 2 means no crossing and 3 means one. It returns true when the line is walked
		/// backward. inpLastCross receives the starting parameter; inpCrossPoint receives the
		/// stopping one.
		/// </summary>
		bool CreateFigureList_GetCrossPointFirst(PointArray points1, bool line1Closed, PointArray points2, bool line2Closed, List<double> inpCrossList, double inpSelectPoint, ref double inpCrossPoint, ref double inpLastCross, ref double inpLastCrossNext)
		{
			bool result = false;
			bool sw;
			// With no crossing, the nearest pair of endpoints decides the direction. dist indices
			// are 0: start1-start2, 1: start1-end2, 2: end1-start2, 3: end1-end2. For example, if
			// index 2 is smallest, line1 is walked forward from 0.0 to 1.0, and the next line is
			// entered at 0.0.
			if (inpCrossList.Count == 2)
			{
				List<double> dist = new List<double>();
				dist.Add(points1[0].DistanceXY(points2[0]));
				dist.Add(points1[0].DistanceXY(points2[points2.Count - 1]));
				dist.Add(points1[points1.Count - 1].DistanceXY(points2[0]));
				dist.Add(points1[points1.Count - 1].DistanceXY(points2[points2.Count - 1]));
				int minIndex = -1;
				double minDist = 0;
				for (int i = 0; i < dist.Count; ++i)
				{
					if (minIndex == -1 || dist[i] < minDist)
					{
						minIndex = i;
						minDist = dist[i];
					}
				}
				if (minIndex < 2)
				{
					sw = true;
				}
				else
				{
					sw = false;
				}
				result = sw;
				if (result)
				{
					inpCrossPoint = 0.0;
				}
				else
				{
					inpCrossPoint = 1.0;
				}
				// An odd index means line2's end is the nearer endpoint, so the next line is
				// entered at parameter 1.0.
				if (minIndex % 2 == 1)
				{
					inpLastCrossNext = 1.0;
				}
				else
				{
					inpLastCrossNext = 0.0;
				}
				if (result)
				{
					inpLastCross = 1.0;
				}
				else
				{
					inpLastCross = 0.0;
				}
			}
			else if (inpCrossList.Count == 3)
			{
				// With one crossing at t, the line is walked toward t from the side holding the
				// pick point. A closed line starts and stops at t, which makes one full lap.
				if (inpSelectPoint > inpCrossList[1])
				{
					sw = true;
				}
				else
				{
					sw = false;
				}
				result = sw;
				double t = inpCrossList[1];
				inpCrossPoint = t;
				if (line1Closed)
				{
					inpLastCross = t;
				}
				else
				{
					if (result)
					{
						inpLastCross = 1.0;
					}
					else
					{
						inpLastCross = 0.0;
					}
				}
			}
			else if (inpCrossList.Count >= 4)
			{
				// qt holds the crossings with neighbours at both ends. On a closed line, the last
				// crossing shifted by -1 and the first shifted by +1 wrap around the seam; an open
				// line keeps its 0.0 and 1.0 ends.
				List<double> qt = new List<double>();
				if (line1Closed)
				{
					qt.Add(inpCrossList[inpCrossList.Count - 2] - 1.0);
				}
				else
				{
					qt.Add(inpCrossList[0]);
				}
				for (int i = 1; i < inpCrossList.Count - 1; ++i)
				{
					qt.Add(inpCrossList[i]);
				}
				if (line1Closed)
				{
					qt.Add(inpCrossList[1] + 1.0);
				}
				else
				{
					qt.Add(inpCrossList[inpCrossList.Count - 1]);
				}

				int minIndex = -1;
				bool left = false;
				double minDist = 0;
				// Finds the crossing nearest the pick parameter. left records whether that
				// crossing lies below the pick point.
				for (int i = 0; i < qt.Count; ++i)
				{
					double sa = qt[i] - inpSelectPoint;
					double s = System.Math.Abs(sa);
					if (minIndex == -1 || s < minDist)
					{
						minIndex = i;
						minDist = s;
						if (sa < 0)
						{
							left = true;
						}
						else
						{
							left = false;
						}
					}
				}
				// If the nearest is an open line's end, the walk starts there and stops at the
				// crossing next to it.
				if (!line1Closed && minIndex == qt.Count - 1)
				{
					result = true;
					inpCrossPoint = qt[minIndex - 1];
					inpLastCross = 1.0;
				}
				else if (!line1Closed && minIndex == 0)
				{
					result = false;
					inpCrossPoint = qt[1];
					inpLastCross = 0.0;
				}
				else
				{
					result = left;
					double a = qt[minIndex];
					inpCrossPoint = a;
					if (a < 0)
					{
						inpCrossPoint = a + 1.0;
					}
					else if (a > 1.0)
					{
						inpCrossPoint = a - 1.0;
					}
					int c;
					if (left)
					{
						c = minIndex + 1;
						if (c >= qt.Count)
						{
							c = 0;
						}
					}
					else
					{
						c = minIndex - 1;
						if (c < 0)
						{
							c = qt.Count - 1;
						}
					}
					double t = qt[c];
					inpLastCross = t;
					if (t < 0)
					{
						inpLastCross = t + 1.0;
					}
					else if (t > 1.0)
					{
						inpLastCross = t - 1.0;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Chooses where to stop on a line after the first. inpLastCross is the entry parameter
		/// found from the previous crossing. It returns true when the walk from the entry to
		/// inpCrossPoint runs toward lower parameters. inpLastCrossNext is set only when there is
		/// no crossing; it gives the end (0.0 or 1.0) at which the next line is entered.
		/// </summary>
		bool CreateFigureList_GetCrossPoint(PointArray points1, bool line1Closed, PointArray points2, bool line2Closed, List<double> inpCrossList, double inpLastCross, double inpSelectPoint, ref double inpCrossPoint, ref double inpLastCrossNext, bool isTwoPointsMode, bool isLastIndex, PointArray crossedPoints)
		{
			bool result = false;
			if (inpCrossList.Count == 2)
			{
				// A closed line with no crossing is walked one full lap back to its entry. The
				// next line is entered at whichever of its ends lies nearer the entry point, or at
				// 0.0 when this is the last line of the ring.
				if (line1Closed)
				{
					result = false;
					Point lastCrossPoint = points1.LerpXY(line1Closed, inpLastCross);
					List<double> dist = new List<double>();
					dist.Add(lastCrossPoint.DistanceXY(points2[0]));
					dist.Add(lastCrossPoint.DistanceXY(points2[points2.Count - 1]));
					int minIndex = -1;
					double minDist = 0;
					for (int i = 0; i < dist.Count; ++i)
					{
						if (minIndex == -1 || dist[i] < minDist)
						{
							minIndex = i;
							minDist = dist[i];
						}
					}
					inpCrossPoint = inpLastCross;
					if (isLastIndex)
					{
						inpLastCrossNext = 0.0;
					}
					else
					{
						if (minIndex == 1)
						{
							inpLastCrossNext = 1.0;
						}
						else
						{
							inpLastCrossNext = 0.0;
						}
					}
				}
				else
				{
					// An open line with no crossing runs from its entry to the end past the pick
					// point. The next line is entered at its end nearer to that exit.
					if (inpLastCross > inpSelectPoint)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					List<double> dist = new List<double>();
					if (result)
					{
						dist.Add(points1[0].DistanceXY(points2[0]));
						dist.Add(points1[0].DistanceXY(points2[points2.Count - 1]));
					}
					else
					{
						dist.Add(points1[points1.Count - 1].DistanceXY(points2[0]));
						dist.Add(points1[points1.Count - 1].DistanceXY(points2[points2.Count - 1]));
					}
					int minIndex = -1;
					double minDist = 0;
					for (int i = 0; i < dist.Count; ++i)
					{
						if (minIndex == -1 || dist[i] < minDist)
						{
							minIndex = i;
							minDist = dist[i];
						}
					}
					if (result)
					{
						inpCrossPoint = 0.0;
					}
					else
					{
						inpCrossPoint = 1.0;
					}
					if (isLastIndex)
					{
						inpLastCrossNext = 0.0;
					}
					else
					{
						if (minIndex == 1)
						{
							inpLastCrossNext = 1.0;
						}
						else
						{
							inpLastCrossNext = 0.0;
						}
					}
				}
			}
			else if (inpCrossList.Count == 3)
			{
				if (line1Closed)
				{
					// On a closed line, the walk goes backward when the single crossing lies on
					// the forward arc from the entry to the pick point. The second branch handles
					// an arc that wraps past 1.0.
					if (inpSelectPoint > inpLastCross)
					{
						if (inpCrossList[1] > inpLastCross && inpCrossList[1] < inpSelectPoint)
						{
							result = true;
						}
					}
					else
					{
						if (inpCrossList[1] > inpLastCross || inpCrossList[1] < inpSelectPoint)
						{
							result = true;
						}
					}
					inpCrossPoint = inpCrossList[1];
				}
				else
				{
					if (inpLastCross > inpSelectPoint)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					inpCrossPoint = inpCrossList[1];
				}
			}
			else if (inpCrossList.Count >= 4)
			{
				if (line1Closed)
				{
					// The crossings and the entry go into a sorted ring. Neighbours that map to
					// nearly the same point are merged, and an end entry that repeats the seam at
					// 0 is dropped.
					List<double> list = new List<double>();
					for (int i = 1; i < inpCrossList.Count - 1; ++i)
					{
						list.Add(inpCrossList[i]);
					}
					list.Add(inpLastCross);
					list.Sort();
					double preV = list[0];
					for (int i = 1; i < list.Count; ++i)
					{
						double nextV = list[i];

						Point pt1 = points1.LerpXY(line1Closed, preV);
						Point pt2 = points1.LerpXY(line1Closed, list[i]);
						if (pt1.IsNearXY(pt2))
						{
							list.RemoveAt(i);
							i--;
						}
						preV = nextV;
					}
					Point begin = points1.LerpXY(line1Closed, list[0]);
					if (points1[0].IsNearXY(begin))
					{
						Point end = points1.LerpXY(line1Closed, list[list.Count - 1]);
						if (points1[0].IsNearXY(end))
						{
							list.RemoveAt(list.Count - 1);
						}
					}

					// Locates the entry in the ring. A difference of about 1 also counts, so an
					// entry at 1.0 matches a crossing at 0.0.
					int index = -1;
					for (int i = 0; i < list.Count; ++i)
					{
						if (Calc.IsNearValue(list[i], inpLastCross) || Calc.IsNearValue(System.Math.Abs(list[i] - inpLastCross), 1.0))
						{
							index = i;
							break;
						}
					}

					// selectIndex is the ring gap [list[i], list[i+1]) holding the pick point; the
					// last gap wraps past 1.0.
					int selectIndex = -1;
					for (int i = 0; i < list.Count; ++i)
					{
						if (i == list.Count - 1)
						{
							if (inpSelectPoint >= list[i] || inpSelectPoint < list[0])
							{
								selectIndex = i;
								break;
							}
						}
						else
						{
							if (inpSelectPoint >= list[i] && inpSelectPoint < list[i + 1])
							{
								selectIndex = i;
								break;
							}
						}
					}

					if (selectIndex != -1)
					{
						int index1 = index + 1;
						if (index1 >= list.Count)
						{
							index1 -= list.Count;
						}
						int index2 = index - 1;
						if (index2 < 0)
						{
							index2 += list.Count;
						}
						// A pick in the gap just after the entry means walking forward to the next
						// crossing. A pick in the gap just before it means walking backward to the
						// previous one. In other cases the forward distances to the next crossing
						// are compared, with wrap-around.
						if (selectIndex == index)
						{
							result = false;
							inpCrossPoint = list[index1];
						}
						else if (selectIndex == index2)
						{
							result = true;
							inpCrossPoint = list[index2];
						}
						else
						{
							double c = list[index1];
							inpCrossPoint = c;
							double d1 = c - inpLastCross;
							if (d1 <= 0.0) d1 += 1.0;
							double d2 = c - inpSelectPoint;
							if (d2 <= 0.0) d2 += 1.0;
							if (d2 > d1)
							{
								result = true;
							}
							else
							{
								result = false;
							}
						}
					}
					else
					{
						// When no gap holds the pick point, the stop is set just short of the
						// entry.
						inpCrossPoint = inpLastCross - 0.001;
					}
				}
				else
				{
					List<double> list = new List<double>();
					for (int i = 1; i < inpCrossList.Count - 1; ++i)
					{
						list.Add(inpCrossList[i]);
					}
					list.Sort();
					// On an open line, the first try keeps only crossings on the pick point's side
					// of the entry and takes the one nearest the pick point. If none exist, the
					// direction is flipped once and the search is retried. If both tries fail,
					// inpCrossPoint is left as passed in.
					if (inpLastCross > inpSelectPoint)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					double timeOut = 0;
					while (timeOut < 2)
					{
						int index = -1;
						double dist = 0;
						for (int i = 0; i < list.Count; ++i)
						{
							double t = list[i];
							if (result)
							{
								if (t >= inpLastCross)
									continue;
							}
							else
							{
								if (t <= inpLastCross)
									continue;
							}
							double distCurr = System.Math.Abs(t - inpSelectPoint);
							if (index == -1 || dist > distCurr)
							{
								index = i;
								dist = distCurr;
							}
						}
						if (index != -1)
						{
							inpCrossPoint = list[index];
							break;
						}
						result = !result;
						timeOut += 1;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns parameters on points1 where it crosses points2, plus 0.0 and 1.0, sorted. A
		/// crossing whose point lies near one already used in the outline is left out, so a corner
		/// is not taken twice. The viewport's inverse scale is passed on to the crossing search
		/// along with 0.001.
		/// </summary>
		List<double> GetCrossPointProjectInterpolaterXY(PointArray points1, bool line1Closed, PointArray points2, bool line2Closed, Viewport viewport, PointArray crossedPoints)
		{
			double inv = 1.0;
			if (viewport != null)
			{
				inv = 1.0 / viewport.TransformScale;
			}
			List<double> result = new List<double>();
			double[] crossPoints = points1.GetCrossPointProjectInterpolaterXY(line1Closed, points2, line2Closed, 0.001, inv);
			for (int i1 = 0; i1 < crossPoints.Length; ++i1)
			{
				double c = crossPoints[i1];
				if (!result.Contains(c))
				{
					bool ignore = false;
					Point t = points1.LerpXY(line1Closed, c);
					foreach (Point pt in crossedPoints)
					{
						if (pt.IsNearXY(t))
						{
							ignore = true;
						}
					}
					if (!ignore)
					{
						result.Add(c);
					}
				}
			}
			result.Add(0.0);
			result.Add(1.0);
			result.Sort();
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Builds the joined outline and returns it in untransformed coordinates. It returns no
		/// points when fewer than two stored lines have at least two points after conversion. A
		/// single line is returned as a polyline with any repeated closing point removed.
		/// bezierDivideCount is passed to BezierToPolyline for each bezier line.
		/// </summary>
		public PointArray CreateMultiPoints(Viewport viewport, int bezierDivideCount)
		{
			PointArray result = new PointArray();
			if (tagSelectedLineList.Count >= 2)
			{
				List<PointArray> pointsList = new List<PointArray>();
				List<bool> lineBezier = new List<bool>();
				List<Point> selectPoints = new List<Point>();
				for (int i = 0; i < tagSelectedLineList.Count; ++i)
				{
					PointArray points;
					if (tagSelectedLineList[i].IsBezier)
					{
						// A bezier line counts as closed when its first and last control points
						// nearly coincide.
						Int32 c = tagSelectedLineList[i].Points.Count - 1;
						Point ptLast = tagSelectedLineList[i].Points[c];
						Point ptFirst = tagSelectedLineList[i].Points[0];
						points = tagSelectedLineList[i].Points.BezierToPolyline(ptFirst.IsNearXY(ptLast), bezierDivideCount);
					}
					else
					{
						points = tagSelectedLineList[i].Points.Clone();
					}
					Point selectPoint = tagSelectedLineList[i].SelectPoint;
					// Lines with fewer than two points are skipped, so the pointsList indices can
					// differ from the stored indices.
					if (points.Count >= 2)
					{
						if (viewport != null)
						{
							Matrix mt = viewport.TransformMatrix;
							points.Rotate(mt);
							Matrix mt2 = viewport.TransformMatrix;
							selectPoint *= mt2;
						}
						pointsList.Add(points);
						selectPoints.Add(selectPoint);
						lineBezier.Add(tagSelectedLineList[i].IsBezier);
					}
				}
				if (pointsList.Count < 2)
				{
					GC.KeepAlive(this);
					return result;
				}
				// lastPoint carries the entry parameter from one line to the next. crossedPoints
				// collects every crossing used so far, and later crossing searches skip points
				// near them.
				bool twoPointsMode = (pointsList.Count == 2);
				PointArray crossedPoints = new PointArray();
				double lastPoint = 0.0;
				for (int i = 0; i < pointsList.Count; ++i)
				{
					int selected = i;
					if (i >= pointsList.Count)
					{
						selected -= pointsList.Count;
					}
					int curr = selected + 1;
					if (curr >= pointsList.Count)
					{
						curr -= pointsList.Count;
					}
					PointArray points1 = pointsList[selected];
					PointArray points2 = pointsList[curr];
					// A line is treated as closed when its first and last points nearly coincide.
					bool line1Closed = points1[0].IsNearXY(points1[points1.Count - 1]);
					bool line2Closed = points2[0].IsNearXY(points2[points2.Count - 1]);
					Point selectPoint = selectPoints[selected];
					double inpCheck = points1.GetProjectInterpolaterXY(line1Closed, selectPoint);
					double inpCrossPoint = 0.0;
					double inpLastCrossPoint = 0.0;
					bool isLastIndex = (i == pointsList.Count - 1);
					List<double> CrossList = GetCrossPointProjectInterpolaterXY(points1, line1Closed, points2, line2Closed, viewport, crossedPoints);
					bool hasOnlyTwoCross = (CrossList.Count == 2);
					bool sw;
					if (i == 0)
					{
						sw = CreateFigureList_GetCrossPointFirst(points1, line1Closed, points2, line2Closed, CrossList, inpCheck, ref inpCrossPoint, ref lastPoint, ref inpLastCrossPoint);
					}
					else
					{
						sw = CreateFigureList_GetCrossPoint(points1, line1Closed, points2, line2Closed, CrossList, lastPoint, inpCheck, ref inpCrossPoint, ref inpLastCrossPoint, twoPointsMode, isLastIndex, crossedPoints);
					}
					Point crossPoint = points1.LerpXY(line1Closed, inpCrossPoint);
					crossedPoints.Add(crossPoint);
					PointArray currNewPoints = new PointArray();
					// Vertex parameters are sorted, and reversed for a backward walk. A closed
					// line walked backward drops its first reversed entry and moves an entry of
					// 0.0 to 1.0, so the walk starts from the seam's upper end.
					double[] lineInterp = points1.GetInterpolaterArrayXY(line1Closed);
					List<double> lineInterpList = new List<double>();
					lineInterpList.AddRange(lineInterp);
					lineInterpList.Sort();
					if (sw)
					{
						lineInterpList.Reverse();
						if (line1Closed)
						{
							lineInterpList.RemoveAt(0);
							if (lastPoint == 0.0)
							{
								lastPoint = 1.0;
							}
						}
					}
					// minIndex is the first vertex strictly past the entry in the direction of
					// travel.
					int minIndex = 0;
					for (int j = 0; j < lineInterpList.Count; ++j)
					{
						if (sw)
						{
							if (lastPoint > lineInterpList[j])
							{
								minIndex = j;
								break;
							}
						}
						else
						{
							if (lastPoint < lineInterpList[j])
							{
								minIndex = j;
								break;
							}
						}
					}
					int maxIndex;
					if (line1Closed)
					{
						maxIndex = minIndex;
					}
					else
					{
						maxIndex = points1.Count;
					}
					// If the stop lies behind the entry in the direction of travel, the stop is
					// shifted by one lap. This lets a closed line be walked through its seam.
					double correctedCrossPoint = inpCrossPoint;
					if (!sw)
					{
						if (inpCrossPoint < lastPoint)
						{
							correctedCrossPoint = inpCrossPoint + 1.0;
						}
					}
					else
					{
						if (inpCrossPoint > lastPoint)
						{
							correctedCrossPoint = inpCrossPoint - 1.0;
						}
					}
					// maxIndex is the first vertex at or past the stop. On a closed line the scan
					// runs a second lap, with the parameters shifted by ±1. An open line defaults
					// to the end of its points.
					for (int j = minIndex; j - minIndex < lineInterpList.Count; ++j)
					{
						int k = j;
						double a;
						if (j >= lineInterpList.Count)
						{
							if (!line1Closed)
							{
								break;
							}
							k = j - lineInterpList.Count;
							if (!sw)
							{
								a = lineInterpList[k] + 1.0;
							}
							else
							{
								a = lineInterpList[k] - 1.0;
							}
						}
						else
						{
							a = lineInterpList[j];
						}
						if (sw)
						{
							if (correctedCrossPoint >= a)
							{
								maxIndex = k;
								break;
							}
						}
						else
						{
							if (correctedCrossPoint <= a)
							{
								maxIndex = k;
								break;
							}
						}
					}

					// Each piece is the entry point, the vertices between the entry and the stop
					// (wrapping past the end when maxIndex ≤ minIndex), and the crossing point.
					Point lastSelectedPoint = points1.LerpXY(line1Closed, lastPoint);
					currNewPoints.Add(lastSelectedPoint);
					if (minIndex != maxIndex || line1Closed)
					{
						PointArray points = points1.Clone();
						if (sw)
						{
							points.Reverse();
						}
						if (maxIndex > minIndex)
						{
							for (int j = minIndex; j < maxIndex; ++j)
							{
								Point pt = points[j];
								currNewPoints.Add(pt);
							}
						}
						else
						{
							for (int j = minIndex; j < points.Count; ++j)
							{
								Point pt = points[j];
								currNewPoints.Add(pt);
							}
							for (int j = 0; j < maxIndex; ++j)
							{
								Point pt = points[j];
								currNewPoints.Add(pt);
							}
						}
					}
					currNewPoints.Add(crossPoint);
					// With no crossing, the next line is entered at the end chosen above.
					// Otherwise the next line is entered where the crossing point projects onto
					// it.
					if (hasOnlyTwoCross)
					{
						lastPoint = inpLastCrossPoint;
					}
					else
					{
						lastPoint = points2.GetProjectInterpolaterXY(line2Closed, crossPoint);
					}
					pointsList[selected] = currNewPoints;
				}
				// With three or more lines, the first piece is trimmed by the final entry
				// parameter, so the ring closes where the last line reached it.
				if (!twoPointsMode)
				{
					pointsList[0] = pointsList[0].TrimXY(false, lastPoint, 1.0);
				}
				foreach (PointArray newPoints in pointsList)
				{
					result.Add(newPoints);
				}
				result.RemoveNearPointXY(true);
			}
			else if (tagSelectedLineList.Count == 1)
			{
				PointArray points;
				if (tagSelectedLineList[0].IsBezier)
				{
					Int32 c = tagSelectedLineList[0].Points.Count - 1;
					Point ptLast = tagSelectedLineList[0].Points[c];
					Point ptFirst = tagSelectedLineList[0].Points[0];
					points = tagSelectedLineList[0].Points.BezierToPolyline(ptFirst.IsNearXY(ptLast), bezierDivideCount);
				}
				else
				{
					points = tagSelectedLineList[0].Points.Clone();
				}
				if (points.Count >= 2)
				{
					if (viewport != null)
					{
						Matrix mt = viewport.TransformMatrix;
						points.Rotate(mt);
					}
					Point ptFirst = points[points.Count - 1];
					Point ptLast = points[0];
					if (ptLast.IsNearXY(ptFirst))
					{
						points.RemoveAt(points.Count - 1);
					}

					result.Add(points);
				}
			}
			// rotate
			if (viewport != null)
			{
				// Maps the outline back with the viewport's reverse matrix. When the paper-revise
				// option is enabled but off, each point is then projected with Plane.Project using
				// the base-plane normal and the view normal.
				Matrix mtIversed = viewport.TransformReverseMatrix;
				result.Rotate(mtIversed);
				if (viewport.EnabledPointReviseOnPaper && !viewport.PointReviseOnPaper)
				{
					Point normal = viewport.Normal;
					Point planeNormal = viewport.BasePlaneNormal;
					for (int i = 0; i < result.Count; ++i)
					{
						Point tt = result[i];
						Point t = Plane.Project(Point.Empty, planeNormal, tt, normal);
						result[i] = t;
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}



		/// <summary>
		/// Appends a line; it joins the ring after the previous addition.
		/// </summary>
		public void Add(PointArray points, Point selectPoint, bool bezier)
		{
			TagSelectedLine tag = new TagSelectedLine(points, selectPoint, bezier);
			this.tagSelectedLineList.Add(tag);
			GC.KeepAlive(this);
		}

		public void Add(SelectedLine selectedLine)
		{
			TagSelectedLine tag = new TagSelectedLine(selectedLine);
			this.tagSelectedLineList.Add(tag);
			GC.KeepAlive(this);
		}

		public void RemoveLastSelectedLine()
		{
			// On an empty list, index is -1 and RemoveAt throws ArgumentOutOfRangeException.
			Int32 index = this.Count - 1;
			this.tagSelectedLineList.RemoveAt(index);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			this.tagSelectedLineList.Clear();
			GC.KeepAlive(this);
		}
	}
}
