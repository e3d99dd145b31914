/*
 * Represents a flat polygon as a 3D frame (origin Point, Normal, in-plane axis Vector and the
 * derived YVector) plus a list of 2D vertices expressed in that frame. Incoming 3D points are
 * converted by subtracting Point and taking Point.Valvavan against Vector and YVector. Outgoing
 * points are rebuilt as Point + Vector*X + YVector*Y. Most polygon work (triangulation, openings,
 * combining, clipping, shape detection) is handed to Point2DArray, and each 2D result is wrapped
 * in a new Polyface on the same frame. Because every conversion reads the frame at call time, the
 * frame must be set before points are added.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Math
{
	/// <summary>
	/// ポリフェイス
	/// </summary>
	[Serializable]
	public class Polyface
	{
		/// <summary>
		/// Origin of the local frame; every 2D vertex is an offset from it, so moving it moves the
		/// whole face.
		/// </summary>
		public Point Point;
		/// <summary>
		/// Face normal; it is used with Vector to form YVector, and GetPoints(Plane) slides points
		/// along it.
		/// </summary>
		public Point Normal;
		/// <summary>
		/// Local X axis; vertex X values are measured against it with Point.Valvavan.
		/// </summary>
		public Point Vector;

		/// <summary>
		/// Vertices in local coordinates, read relative to Point, Vector and YVector; changing a
		/// frame field without reconverting changes every vertex's 3D position.
		/// </summary>
		Point2DArray vertexs;

		/// <summary>
		/// Wraps a 2D result on the same frame as source with a cloned vertex list; DivideTwist,
		/// Opening, Combine and Cliping all build their results through it.
		/// </summary>
		public Polyface(Polyface source, Point2DArray vtxs)
		{
			this.Point = source.Point;
			this.Normal = source.Normal;
			this.Vector = source.Vector;
			this.vertexs = vtxs.Clone();
		}
		
		/// <summary>
		/// Frame fields stay at their defaults here, so callers must assign Point, Normal and
		/// Vector before any point conversion.
		/// </summary>
		public Polyface()
		{
			vertexs = new Point2DArray();
		}

		public Point YVector
		{
			get
			{
				// Recomputed from Normal and Vector on every read, so it always follows the
				// current frame; the loops below cache it in a local to avoid repeating
				// Point.Cross.
				return Point.Cross(Normal, Vector);
			}
		}

		/// <summary>
		/// 頂点配列
		/// </summary>
		public  Point2DArray Vertexs
		{
			get { return vertexs; }
		}

		/// <summary>
		/// ポリフェイスを複製します
		/// </summary>
		/// <returns></returns>
		public Polyface Clone()
		{
			// The new face gets its own vertex list filled by Copy, so later edits to the clone's
			// list do not reach this face's list.
			Polyface ret = new Polyface();
			ret.Copy(this);
			return ret;
		}

		/// <summary>
		/// ポリフェイスの値を複製します
		/// </summary>
		/// <param name="source"></param>
		public void Copy(Polyface source)
		{
			this.Point = source.Point;
			this.Normal = source.Normal;
			this.Vector = source.Vector;
			// Clearing first makes Copy replace the existing vertices rather than append to them.
			this.vertexs.Clear();
			this.vertexs.Capacity = source.vertexs.Count;
			this.vertexs.Add(source.vertexs);
		}

		public void SetPoint(int index, Point point)
		{
			// An index outside 0..Count-1 is ignored without error, and nothing is appended.
			if (this.vertexs.Count > index && 0 <= index)
			{
				Point p = new Point();
				Point2D pt2D = new Point2D();

				// Same conversion used throughout: offset from the origin, then X from Valvavan
				// with Vector and Y from Valvavan with YVector.
				p = point - this.Point;
				pt2D.X = Point.Valvavan(this.Vector, p);
				Point yVector = this.YVector;
				pt2D.Y = Point.Valvavan(yVector, p);
				this.vertexs[index] = pt2D;
			}
		}

		public bool SetPoints(PointArray points, bool needsNormalize)
		{
			// Replaces every existing vertex rather than appending.
			this.vertexs.Clear();
			this.vertexs.Capacity = points.Count;

			Point vector = this.Vector;
			Point yVector = this.YVector;
			Point p = new Point();
			Point2D pt2D = new Point2D();
			for (int i = 0; i < points.Count; i++)
			{
				p = points[i] - this.Point;
				pt2D.X = Point.Valvavan(vector, p);
				pt2D.Y = Point.Valvavan(yVector, p);
				this.vertexs.Add(pt2D);
			}

			// The result is true only when Normalize reversed the vertex order; without
			// normalization it is always false.
			if (needsNormalize)
			{
				return Normalize(false);
			}
			return false;
		}

		public bool SetPoints(PointArray points)
		{
			// Defaults to normalizing, so the stored order may end up reversed.
			return this.SetPoints(points, true);
		}

		public Point GetPoint(int index)
		{
			Point ret = Point.Empty;

			// An out-of-range index yields Point.Empty instead of throwing.
			if (index < 0 || index >= this.vertexs.Count)
			{
				return ret;
			}

			Point2D pt2D = this.vertexs[index];
			Point point1 = (this.Vector * pt2D.X);
			Point point2 = (this.YVector * pt2D.Y);
			// Inverse of the 2D conversion; e.g. Point (10,0,0), Vector (1,0,0), YVector (0,1,0)
			// and vertex (2,3) give (12,3,0).
			ret = this.Point + point1 + point2;
			return ret; 
		}

		/// <summary>
		/// ポリフェイス上の図形の頂点群を平面に投影した点群を返します。
		/// </summary>
		/// <param name="pointArray"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		public PointArray GetPoints(Point2DArray pointArray, Plane plane)
		{
			// Lifts each given 2D point to 3D, then slides it along Normal onto the plane by t =
			// Valvavan(plane.Normal, plane.Point - point) / Valvavan(plane.Normal, Normal).
			int count = pointArray.Count;
			PointArray pointArray2 = new PointArray(count);

			Point vector = this.Vector;
			Point yVector = this.YVector;
			Point point = new Point();
			Point2D pt2D;
			Point vector2;
			Point point1;
			Point vector3;
			Point intersection;

			double denominator = Point.Valvavan(plane.Normal, this.Normal);
			// A near-zero denominator means no usable projection along Normal, so an empty array
			// is returned rather than dividing.
			if (Calc.IsNearZero(denominator))
			{
				return pointArray2;
			}
			for (int i = 0; i < pointArray.Count; i++)
			{
				pt2D = pointArray[i];
				point1 = yVector * pt2D.Y;
				vector2 = vector * pt2D.X;
				point = this.Point + vector2 + point1;
				vector3 = plane.Point - point;
				double numerator = Point.Valvavan(plane.Normal, vector3);
				intersection = this.Normal * (numerator / denominator) + point;
				pointArray2.Add(intersection);
			}
			return pointArray2;
		}

		/// <summary>
		/// ポリフェイス上の頂点群を平面に投影した点群を返します。
		/// </summary>
		/// <param name="plane"></param>
		/// <returns></returns>
		public PointArray GetPoints(Plane plane)
		{
			// Same projection as the overload above, applied to this face's own vertices.
			int count = this.vertexs.Count;
			PointArray pointArray = new PointArray(count);
			
			Point vector = this.Vector;
			Point yVector = this.YVector;
			Point point = new Point();
			Point2D pt2D;
			Point vector2;
			Point point1;
			Point vector3;
			Point intersection;

			double denominator = Point.Valvavan(plane.Normal, this.Normal);
			if (Calc.IsNearZero(denominator))
			{
				return pointArray;
			}
			for (int i = 0; i < this.vertexs.Count; i++)
			{
				pt2D = this.vertexs[i];
				point1 = yVector * pt2D.Y;
				vector2 = vector * pt2D.X;
				point = this.Point + vector2 + point1;
				vector3 = plane.Point - point;
				double numerator = Point.Valvavan(plane.Normal, vector3);
				intersection = this.Normal * (numerator / denominator) + point;
				pointArray.Add(intersection);
			}
			return pointArray;
		}

		/// <summary>
		/// ポリフェイス上の頂点群から点群を返します
		/// </summary>
		/// <returns></returns>
		public PointArray GetPoints()
		{
			// Plain lift of every vertex to 3D with no projection.
			int count = this.vertexs.Count;
			PointArray pointArray = new PointArray(count);

			Point vector = this.Vector;
			Point yVector = this.YVector;
			Point point = new Point();
			Point2D pt2D;
			Point vector2;
			Point point1;

			for (int i = 0; i < this.vertexs.Count; i++)
			{
				pt2D = this.vertexs[i];
				point1 = yVector * pt2D.Y;
				vector2 = vector * pt2D.X;
				point = this.Point + vector2 + point1;
				pointArray.Add(point);
			}
			return pointArray;
		}

		/// <summary>
		/// 指定された点群をポリフェイスの末尾に追加します。
		/// </summary>
		/// <param name="points"></param>
		public void AddPoint(PointArray points)
		{
			Point vector = this.Vector;
			Point yVector = this.YVector;
			Point p = new Point();
			Point2D pt2D = new Point2D();
			// Points are appended after the existing ones and not normalized, so the resulting
			// order is not checked.
			for (int i = 0; i < points.Count; i++)
			{
				p = points[i] - this.Point;
				pt2D.X = Point.Valvavan(vector, p);
				pt2D.Y = Point.Valvavan(yVector, p);
				this.vertexs.Add(pt2D);
			}
		}

		/// <summary>
		/// 指定された点をポリフェイスの末尾に追加します。
		/// </summary>
		/// <param name="point"></param>
		public void AddPoint(Point point)
		{
			Point p = new Point();
			Point2D pt2D = new Point2D();
			p = point - this.Point;
			pt2D.X = Point.Valvavan(this.Vector, p);
			Point yVector = this.YVector;
			pt2D.Y = Point.Valvavan(yVector, p);
			this.vertexs.Add(pt2D);
		}

		/// <summary>
		/// 指定されたインデックスの位置に指定された点を挿入します。
		/// </summary>
		/// <param name="index"></param>
		/// <param name="points"></param>
		public void InsertPoint(int index, PointArray points)
		{
			// index == Count is accepted and inserts at the end; a negative index or one beyond
			// Count is ignored.
			if (this.vertexs.Count < index || 0 > index)
			{
				return;
			}
			
			int orgCnt = this.vertexs.Count;
			int newCnt = points.Count + orgCnt;
			this.vertexs.Capacity = newCnt;
			
			Point vector = this.Vector;
			Point yVector = this.YVector;
			Point p = new Point();
			Point2D pt2D = new Point2D();
			for (int i = 0; i < points.Count; i++)
			{
				p = points[i] - this.Point;
				pt2D.X = Point.Valvavan(vector, p);
				pt2D.Y = Point.Valvavan(yVector, p);
				// Advancing index keeps the inserted points in the given order; e.g. inserting A,B
				// at index 1 puts A at 1 and B at 2.
				this.vertexs.Insert(index, pt2D);
				index++;
			}
		}

		/// <summary>
		/// 指定されたインデックスの位置に指定された点を挿入します。
		/// </summary>
		/// <param name="index"></param>
		/// <param name="point"></param>
		public void InsertPoint(int index, Point point)
		{
			if (this.vertexs.Count < index || 0 > index)
			{
				return;
			}
			Point p = new Point();
			Point2D pt2D = new Point2D();
			p = point - this.Point; 
			pt2D.X = Point.Valvavan(this.Vector, p);
			Point yVector = this.YVector;
			pt2D.Y = Point.Valvavan(yVector, p);
			this.vertexs.Insert(index, pt2D);
		}

		/// <summary>
		/// 指定されたインデックスの位置頂点を削除します。
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAtPoint(int index)
		{
			// Unlike the insert methods, index == Count is rejected here.
			if (this.vertexs.Count <= index || 0 > index)
			{
				return;
			}
			this.vertexs.RemoveAt(index);
		}

		/// <summary>
		/// 指定されたインデックスの位置の頂点群を移動させます。
		/// </summary>
		/// <param name="moveIndex"></param>
		/// <param name="moveVector"></param>
		public void MovePoint(List<int> moveIndex, Point moveVector)
		{
			// moveVector is a direction, so it is converted without subtracting Point; the same
			// local offset is added to each listed vertex, invalid indices are skipped, and a
			// duplicated index moves that vertex twice.
			int cnt = 0;
			for (int i = 0; i < moveIndex.Count; i++)
			{
				if (this.vertexs.Count <= moveIndex[i] || 0 > moveIndex[i])
				{
					continue;
				}
				Point2D v1 = new Point2D();
				v1.X = Point.Valvavan(this.Vector, moveVector);
				Point yv1 = this.YVector;
				v1.Y = Point.Valvavan(yv1, moveVector);
				cnt = moveIndex[i];
				Point2D p2d1 = Vertexs[cnt] + v1;
				Vertexs[cnt] = p2d1;
			}
		}

		/// <summary>
		/// 拡大や回転を行ったときに、グリッドを調整基準とするため、
		/// ポリフェイスの基準点を各頂点の二次元配列の最大値と最小値の中点に移動させます
		/// </summary>
		public void AdjustBasePoint()
		{
			// Recenters the frame on the midpoint of the vertex bounds while keeping 3D positions;
			// e.g. min (0,0), max (4,2) give center (2,1), vertices shift by (-2,-1) and Point
			// moves by Vector*2 + YVector*1.
			Point2D min = this.vertexs.Minimum();
			Point2D max = this.vertexs.Maximum();
			Point2D center = new Point2D();
			center.X = (max.X + min.X) * 0.5f;
			center.Y = (max.Y + min.Y) * 0.5f;
			Point2D vector = center;
			Point2D v = center * -1;
			this.vertexs.Move(v);
			Point yVector = (this.YVector * vector.Y);
			Point vector2 = (this.Vector * vector.X);
			this.Point = this.Point + vector2 + yVector;
		}

		/// <summary>
		/// ポリフェイスの二次元ベクトルが右回りに状に並んでいないときに
		/// 右回りに成形します
		/// </summary>
		/// <param name="isRemovePricklePoint"></param>
		/// <returns></returns>
		public bool Normalize(bool isRemovePricklePoint)
		{
			// Cleanup runs first so nearly coincident or spiking points do not disturb the
			// orientation test.
			if (isRemovePricklePoint)
			{
				this.vertexs.RemovePricklePoint(true);
			}
			else
			{
				this.vertexs.RemoveContinueNearPoint(true);
			}

			// The order is reversed only when IsClockwise reports true, and the return value tells
			// the caller whether that happened.
			if (this.vertexs.IsClockwise())
			{
				this.vertexs.Reverse();
				return true;
			}
			return false;
		}

		/// <summary>
		/// ポリフェイスの二次元ベクトルが右回りに状に並んでいないときに
		/// 右回りに成形します
		/// </summary>
		/// <returns></returns>
		public bool Normalize()
		{
			return this.Normalize(false);
		}

		/// <summary>
		/// 二次元ベクトルの配列値を正規化して矩形にします
		/// </summary>
		/// <returns></returns>
		public Rectangle GetRange()
		{
			// The rectangle shares the face's frame; with no vertices its center stays at Point
			// and its size is zero.
			Rectangle rctRet = new Rectangle();
            rctRet.Normal = this.Normal;
            rctRet.Vector = this.Vector;
            rctRet.Center = this.Point;

			if (this.vertexs.Count > 0)
			{
				Point yVector = this.YVector;
				Point vector = this.Vector;
				// Bounds are seeded from the first vertex, then widened by Maximize and Minimize
				// for each remaining one.
				Point2D max = this.vertexs[0];
				Point2D min = this.vertexs[0];
				for (int i = 1; i < this.vertexs.Count; i++)
				{
					max.Maximize(this.vertexs[i]);
					min.Minimize(this.vertexs[i]);
				}

				Point point1, point2;
				// Center is the 2D bounds midpoint lifted into 3D; e.g. bounds (0,0)-(4,2) give
				// center Point + Vector*2 + YVector*1, width 4, height 2.
				point2 = (yVector * ((min.Y + max.Y) * 0.5f));
				point1 = (vector * ((min.X + max.X) * 0.5f)) + point2;
                rctRet.Center += point1;
				rctRet.Width = max.X - min.X;
				rctRet.Height = max.Y - min.Y;
			}
			else
			{
				rctRet.Width = 0;
				rctRet.Height = 0;
			}
			return rctRet;
		}

		/// <summary>
		/// ポリフェイスに含まれ他の頂点配列を三角形に分割し、間接リスト配列を返します
		/// </summary>
		/// <returns></returns>
		public List<short> DivideTriangle()
		{
			// The returned indices refer to positions in this face's vertex list.
			return this.vertexs.DivideTriangle();
		}

		/// <summary>
		/// ポリフェイスに含まれる頂点配列を分割します
		/// </summary>
		/// <returns></returns>
		public List<Polyface> DivideTwist(Dictionary<int, Point2DArrayArray> openings)
		{
			List<Polyface> polyfaces = new List<Polyface>();
			// Each piece from Point2DArray.DivideTwist becomes its own face on this frame.
			Point2DArrayArray vtxsDiv = this.vertexs.DivideTwist(true, openings);
			for (int i = 0; i < vtxsDiv.Count; i++)
			{
				polyfaces.Add(new Polyface(this, vtxsDiv[i]));
			}
			return polyfaces;
		}

		/// <summary>
		/// ポリフェイスに含まれる頂点配列を分割します
		/// 投影した平面でポリフェイスの頂点配列をより交点で区分し、交点を配列化します
		/// </summary>
		/// <returns></returns>
		public List<PointArray> DivideFace(int devideCnt, Plane plane)
		{
			// Splits a cleaned, counterclockwise copy of the vertices into fan pieces cut from
			// work[0], each piece then projected onto plane; the stored vertices are not changed.
			List<Point2DArray> divides = new List<Point2DArray>();
			Point2DArray work = new Point2DArray(this.vertexs.Count + 1);
			Point2DArray vtxs = this.vertexs.Clone();
			vtxs.RemoveContinueNearPoint(false);
			if (vtxs.IsClockwise())
			{
                vtxs.Reverse();
			}
			Point2DArray div;
			bool fullDiv = false;
			bool finished = false;
			int m = 0;
			do
			{
				divides.Clear();
				work = vtxs.Clone();
				fullDiv = false;
				// Fewer than three vertices leaves divides empty, so an empty list is returned.
				if (work.Count < 3)
				{
					break;
				}
				while (true)
				{
					int currentDivideCnt;
					// A piece has at most devideCnt vertices; the chord from work[0] to work[i] is
					// tried from the largest i down to 2.
					if (work.Count < devideCnt)
					{
						currentDivideCnt = work.Count - 1;
					}
					else
					{
						currentDivideCnt = devideCnt - 1;
					}
					int i = currentDivideCnt;
					for (; i >= 2; i--)
					{
						Line line = new Line();
						line.S = new Point(work[0].X, work[0].Y, 0);
						line.E = new Point(work[i].X, work[i].Y, 0);
						// Any candidate chord fails if it properly crosses an edge or if
						// work[0..i] is clockwise; that check does not depend on j, so a clockwise
						// piece fails at the first edge.
						for (int j = 0; j < work.Count; j++)
						{
							Point crossPoint = new Point();
							bool crossed = false;
							Line outLine = new Line();
							//　与辺との交点がないか
							if (j == work.Count - 1)
							{
								outLine.S = new Point(work[j].X, work[j].Y, 0);
								outLine.E = new Point(work[0].X, work[0].Y, 0);
							}
							else
							{
								outLine.S = new Point(work[j].X, work[j].Y, 0);
								outLine.E = new Point(work[j + 1].X, work[j + 1].Y, 0);
							}
							if (line.GetCrossPointXY(outLine.S, outLine.E, ref crossPoint))
							{
								Point divideStart = line.S - crossPoint;
								// Crossings within 0.001 of either chord end, or not strictly
								// inside both segments, do not count, so edges touching the
								// chord's ends are allowed.
								if (!divideStart.IsNearXY(0.001))
								{
									Point divideEnd = line.E - crossPoint;
									if (!divideEnd.IsNearXY(0.001))
									{
										double param = line.GetProjectInterpolaterXY(crossPoint);
										double paramOut = outLine.GetProjectInterpolaterXY(crossPoint);
										if (param < 1 && param > 0 && paramOut < 1 && paramOut > 0)
										{
											crossed = true;
										}
										else
										{
											crossed = false;
										}
									}
									else
									{
										crossed = false;
									}
								}
								else
								{
									crossed = false;
								}
							}
							Point2DArray tmpDiv = new Point2DArray(i + 1);
							for (int k = 0; k <= i; k++)
							{
								tmpDiv.Add(work[k]);
							}
							bool isClock = tmpDiv.IsClockwise();
							if (!crossed && !isClock)
							{
								//　交点なし
								fullDiv = false;
							}
							else
							{
								fullDiv = true;
								break;
							}
						}
						if (!fullDiv)
						{
							break;
						}
					}
					if (currentDivideCnt >= 2)
					{
						if (fullDiv)
						{
							break;
						}
						// The accepted piece is copied from work[i] down to work[0], so it is
						// stored in reverse order; its inner vertices leave work, keeping both
						// chord ends for the next piece.
						div = new Point2DArray(i + 1);
						for (int k = i; k >= 0; k--)
						{
							div.Add(work[k]);
							if (k != 0 && k != i)
							{
								work.RemoveAt(k);
							}
						}
						div.RemoveContinueNearPoint(true);
						divides.Add(div);
					}
					// E.g. devideCnt 4 and six vertices: chord 0-3 is cut first, work keeps
					// 0,3,4,5, the next piece takes all four, and two remain, which finishes.
					if (work.Count < 3)
					{
						finished = true;
						break;
					}
				}
				if (finished)
				{
					break;
				}
				// When some step finds no valid chord, the partial pieces are dropped and the
				// start vertex rotates; after vertexs.Count failed tries divides stays empty.
				divides.Clear();
				Point2D primPoint = vtxs[0];
				vtxs.RemoveAt(0);
				vtxs.Add(primPoint);
				m++;
			} while(m < this.vertexs.Count);

			List<PointArray> points = new List<PointArray>();
			foreach (Point2DArray vtxsDiv in divides)
			{
				points.Add(GetPoints(vtxsDiv, plane));
			}
			return points;
		}

		/// <summary>
		/// 面の境界線の最終点の間接リストを返します
		/// </summary>
		/// <param name="notHideConnection"></param>
		/// <returns></returns>
		public List<short> GetEndIndexOfLine(bool notHideConnection)
		{
			if (notHideConnection)
			{
				List<short> ret = new List<short>(this.vertexs.Count);
				if (0 < this.vertexs.Count)
				{
					// With notHideConnection each entry is the index of the edge's end vertex,
					// wrapping to 0; e.g. four vertices give 1,2,3,0.
					for (int i = 1; i - 1 < this.vertexs.Count; )
					{
						int cnt0 = i;
						int cnt1;
						if (!(i < this.vertexs.Count))
						{
							cnt1 = 0;
						}
						else
						{
							cnt1 = cnt0;
						}
						cnt0 = cnt1;
						ret.Add((short)cnt0);

						i += 1;
					}
				}
				return ret;
				
			}
			return this.vertexs.GetEndIndexOfLine();
		}

		/// <summary>
		/// 開口を含むポリフェイスの配列を返します
		/// </summary>
		/// <param name="vtxsArray"></param>
		/// <param name="errorList"></param>
		/// <returns></returns>
		public List<Polyface> Opening(Point2DArrayArray vtxsArray, List<int> errorList)
		{
			// errorList is handed straight to Point2DArray.Opening, which fills it; each resulting
			// outline becomes a face on this frame.
			Point2DArrayArray opened = Point2DArray.Opening(this.vertexs, vtxsArray, errorList);
			List<Polyface> polyFaces = new List<Polyface>();
			foreach (Point2DArray vtxs in opened)
			{
				polyFaces.Add(new Polyface(this, vtxs));
			}
			return polyFaces;
		}

		public List<int> Opening(Point2DArrayArray vtxsArray)
		{
			// Returns the list from Point2DArray.Opening unchanged and builds no faces.
			return this.vertexs.Opening(vtxsArray);
		}

		/// <summary>
		/// ポリフェイスに指定された複数のポリフェイスを結合します
		/// </summary>
		/// <param name="vtxsArray"></param>
		/// <param name="openings"></param>
		/// <returns></returns>
		public List<Polyface> Combine(Point2DArrayArray vtxsArray, Dictionary<int, Point2DArrayArray> openings)
		{
			Point2DArrayArray atLeastOne = new Point2DArrayArray();
			// This face's outline is placed first, ahead of the other outlines passed to
			// Point2DArray.Combine.
			atLeastOne.Add(this.vertexs);
            foreach (Point2DArray pointArray in vtxsArray)
	        {
		        atLeastOne.Add(pointArray);
	        }
			Point2DArrayArray combined = Point2DArray.Combine(atLeastOne, openings);
			List<Polyface> polyFaces = new List<Polyface>();
			foreach (Point2DArray vtxs in combined)
			{
				polyFaces.Add(new Polyface(this, vtxs));
			}
			return polyFaces;
		}

		/// <summary>
		/// 開口用の座標配列を作成して返します
		/// </summary>
		/// <param name="points"></param>
		/// <returns></returns>
		public static Point2DArray CreateOpeningPoints(PointArray points, Point basePoint, Point normal, Point vector)
		{
			// Converts against an explicit frame, so callers can build openings without a
			// Polyface; the orientation rule matches Normalize(false).
			Point yVector = Point.Cross(normal , vector);
			Point2DArray pointArray = new Point2DArray();
			pointArray.Capacity = points.Count;
			for (int i = 0; i < points.Count; i++)
			{
				Point dif = points[i] - basePoint;
				double pY = Point.Valvavan(yVector, dif);
				Point2D pt2D = new Point2D();
				pt2D.X = Point.Valvavan(vector, dif); 
				pt2D.Y = pY;
				pointArray.Add(pt2D);
			}
			pointArray.RemoveContinueNearPoint(true);
			if (pointArray.IsClockwise())
			{
				pointArray.Reverse();
			}
			return pointArray;
		}

		/// <summary>
		/// 開口用の座標配列を作成して返します
		/// </summary>
		/// <param name="points"></param>
		/// <returns></returns>
		public Point2DArray CreateOpeningPoints(PointArray points)
		{
			// Uses this face's frame, so the result lines up with this face's vertices.
			Point2DArray ret = CreateOpeningPoints(points, this.Point, Normal, Vector);
			return ret;
		}

		/// <summary>
		/// 指定された切断平面に対して切断された
		/// ポリフェイスの配列値を返します
		/// </summary>
		/// <param name="plane"></param>
		/// <param name="clippedLines"></param>
		/// <returns></returns>
		public List<Polyface> Cliping(Plane plane, List<Line> clippedLines)
		{
			List<Polyface> ret = new List<Polyface>();
			Point pointOnLine = new Point();
			Point pointOnPlane = new Point();
			// When the face's plane meets the cutting plane, the crossing line is expressed in 2D
			// as origin (its point on the face) and linePoint, with the plane normal also moved
			// into the face's 2D space.
			if (plane.GetCrossLine(this.Point, this.Normal, ref pointOnLine, ref pointOnPlane))
			{
				Point sub = pointOnLine - this.Point;
				double pY = Point.Valvavan(this.YVector, sub);
				double pX = Point.Valvavan(this.Vector, sub);
				Point2D origin = new Point2D(pX, pY);

				Matrix ptPl = Matrix.ToPlane(this.Normal, this.Vector);
				Point pl = pointOnPlane * ptPl;
				Point2D linePoint = new Point2D(pl.X, pl.Y);
				
				Matrix plPt = Matrix.ToPlane(this.Normal, this.Vector);
				Point lleq = plane.Normal * plPt;
				Point2D planeNormal = new Point2D(lleq.X, lleq.Y);

				bool normal = false;
				// Crossing data is requested only when some vertex lies more than 0.001 on the
				// negative side of the plane normal; otherwise the whole face is judged as one.
				for (int i = 0; i < this.vertexs.Count; i++)
				{
					double normalCalc = Point2D.Valvavan(this.vertexs[i] - origin, planeNormal);
					if (normalCalc < -0.001)
					{
						normal = true;
						break;
					}
				}

                List<Point2DArray.CrossInfo> crossInfoList = normal ? this.vertexs.GetCrossInfo(origin, linePoint) : null;
				if (crossInfoList != null && 0 < crossInfoList.Count)
				{
					Point2DArrayArray fillInArea = new Point2DArrayArray();
					int remain = 0;
                    // Each piece is a clone whose vertex list is then replaced by the piece;
                    // fillInArea gathers the cut runs that become lines.
                    foreach (Point2DArray vtxs in this.vertexs.ClipingDivide(crossInfoList, fillInArea, ref remain))
					{
						Polyface polyFace = this.Clone();
						polyFace.vertexs = vtxs;
					    ret.Add(polyFace);
					}

                    foreach (Point2DArray points in fillInArea)
					{
						// Runs with fewer than two points cannot form a line and are skipped;
						// otherwise only their first and last points are lifted into clippedLines.
						if (points.Count < 2)
						{
							continue;
						}
						Line line = new Line();

				        Point2D vS = points[0];
                        Point zVec1 = this.YVector * vS.Y;
                        Point yVec1 = this.Vector * vS.X;
                        Point p1 = this.Point + yVec1 + zVec1;
                        line.S = p1;

                        Point2D vE = points[points.Count - 1];
                        Point zVec2 = this.YVector * vE.Y;
                        Point yVec2 = this.Vector * vE.X;
                        Point p2 = this.Point + yVec2 + zVec2;
                        line.E = p2;
						
                        clippedLines.Add(line);
					}
				}
				else if(0 < vertexs.Count)
                {
                    Point2D yVector = Point2D.YVector;
                    Point2D xVector = Point2D.XVector;
                    // With no crossing, the face is kept whole when the center of its bounding
                    // rectangle, lifted to 3D, is not more than 0.001 on the negative side of the
                    // plane.
                    Rectangle contain = this.vertexs.GetRectangleIncludeVector(xVector, yVector);
					Point y = this.YVector * contain.Center.Y;
					Point x = this.Vector * contain.Center.X;
					Point w =  this.Point + x + y;
					Point ux = w - plane.Point;
					if(Point.Valvavan(ux, plane.Normal) > -0.001)
					{
						Polyface polyFace = new Polyface();
						polyFace.Copy(this);
						ret.Add(polyFace);
					}
                }
			}
			else
			{
				if (0 < vertexs.Count)
				{
					// When GetCrossLine reports no crossing line, the face is kept or dropped by
					// testing its origin Point against the plane alone.
					if (Point.Valvavan(this.Point - plane.Point, plane.Normal) > -0.001)
					{
						Polyface polyFace = new Polyface();
						polyFace.Copy(this);
						ret.Add(polyFace);
					}
				}
			}
			return ret;
		}
		public List<Polyface> Cliping(Plane plane, ref bool clipped)
		{
			List<Line> clippedLines = new List<Line>();
			List<Polyface> result = this.Cliping(plane, clippedLines);
			// clipped is false only when something was kept and no cut lines were made, so a face
			// removed completely also counts as clipped.
			if (result.Count > 0 && clippedLines.Count == 0)
			{
				clipped = false;
			}
			else
			{
				clipped = true;
			}
			return result;
		}
		public List<Polyface> Cliping(Plane plane)
		{
			// The clipped flag is discarded; only the pieces are returned.
			bool clipped = false;
			return this.Cliping(plane, ref clipped);
		}

		/// <summary>
		/// 指定された二次元ベクトルで切断された
		/// ポリフェイスの配列値を返します
		/// </summary>
		/// <param name="vtxs"></param>
		/// <param name="polyfaceResults"></param>
		/// <returns></returns>
		public bool Cliping(Point2DArray vtxs, List<Polyface> polyfaceResults)
		{
			// Reverses this face's own vertices in place when they are clockwise, so the call can
			// change this face even when nothing is cut.
			if (this.vertexs.IsClockwise())
			{
				this.vertexs.Reverse();
			}
			List<int> errCodes = new List<int>();
			Point2DArrayArray committed = Point2DArray.Cliping(this.vertexs, vtxs, errCodes);
			if (polyfaceResults != null)
			{
				foreach(Point2DArray poly in committed)
				{
					polyfaceResults.Add(new Polyface(this, poly));
				}
			}

			// true means Point2DArray.Cliping added no error codes; a null polyfaceResults skips
			// building faces but still runs the clip.
			return 0 == errCodes.Count;
		}

		/// <summary>
		/// 指定された点群を閉じた二次元ベクトル配列に成形して
		/// 切断を行い、切断された
		/// ポリフェイスの配列値を返します
		/// </summary>
		/// <param name="points"></param>
		/// <param name="polyfaceResults"></param>
		/// <returns></returns>
		public bool Cliping(PointArray points, List<Polyface> polyfaceResults)
		{
            Point2DArray opening = this.CreateOpeningPoints(points);
            return this.Cliping(opening, polyfaceResults);
		}

		/// <summary>
		/// 指定された二次元ベクトルで切断します
		/// </summary>
		/// <param name="vtxs"></param>
		/// <returns></returns>
		public bool Cliping(Point2DArray vtxs)
		{
			// Same in-place reversal as above; the result is true when vertexs.Cliping returns an
			// empty list, and the vertices are not replaced.
			if (this.vertexs.IsClockwise())
			{
				this.vertexs.Reverse();
			}
			return this.vertexs.Cliping(vtxs).Count == 0;
		}

		/// <summary>
		/// 指定された点群を閉じた二次元ベクトル配列に成形して
		/// 切断を行います
		/// </summary>
		/// <param name="points"></param>
		/// <returns></returns>
		public bool Cliping(PointArray points)
		{
            Point2DArray opening = this.CreateOpeningPoints(points);
            return this.Cliping(opening);
		}

		/// <summary>
		/// 指定された矩形で切断された
		/// ポリフェイスの配列値を返します
		/// </summary>
		/// <param name="rectangle"></param>
		/// <returns></returns>
		public List<Polyface> ClipingRectangle(Rectangle rectangle)
        {
			// A rectangle becomes a zero-depth box, so ClipingBox skips its first two planes.
			Box box = new Box();
			box.Center = rectangle.Center;
            box.Normal = rectangle.Normal;
			box.Vector = rectangle.Vector;
			box.Width = rectangle.Width;
			box.Height = rectangle.Height;
			box.Depth = 0;
			return ClipingBox(box);
        }

        /// <summary>
        /// 指定された直方体で切断された
        /// ポリフェイスの配列値を返します
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
		public List<Polyface> ClipingBox(Box box)
		{
			Polyface polyFace = new Polyface();
			polyFace.Copy(this);
			List<Polyface> polyFaceList = new List<Polyface>();
			List<Polyface> dividedFaceList = new List<Polyface>();
			polyFaceList.Add(polyFace);
			bool clipped = false;
			// Each box plane in turn clips every piece produced so far, and the new pieces replace
			// the list; the face planes' normals are reversed before clipping.
			for (int i = 0; i <= 5; i++)
			{
				if (i <= 1 && box.Depth <= 0)
				{
					continue;
				}
				Rectangle face = box.get_Plane(i);
				Plane plane = new Plane();
				plane.Point = face.Center;
				plane.Normal = face.Normal;
				plane.Normal.Reverse();
				foreach (Polyface poly in polyFaceList)
				{
					dividedFaceList.AddRange(poly.Cliping(plane, ref clipped));
				}
				polyFaceList.Clear();
				polyFaceList.AddRange(dividedFaceList);
				dividedFaceList.Clear();
			}
            // Runs backwards so RemoveAt does not skip entries; pieces left with fewer than three
            // vertices after cleanup are dropped.
            for (int i = polyFaceList.Count - 1; i >= 0; i--)
            {
				polyFaceList[i].vertexs.RemoveContinueNearPoint(true);
				if (polyFaceList[i].vertexs.Count < 3)
				{
					polyFaceList.RemoveAt(i);
				}
            }
			return polyFaceList;
		}

		public bool IsLine()
		{
			// Works on a copy so the cleanup does not alter this face.
			Point2DArray vertexs = this.vertexs.Clone();
			vertexs.RemoveContinueSamePoint(true);
			for (int i = 0; i < vertexs.Count; i++)
			{
				int index0, index1;
				if (0 == i)
				{
					index0 = vertexs.Count - 1;
				}
				else
				{
					index0 = i - 1;
				}
				if (vertexs.Count - 1 == i)
				{
					index1 = 0;
				}
				else
				{
					index1 = i + 1;
				}
				Point2D pt2d0, pt2d1, pt2d2;
				Point pt0, pt1;
				pt2d0 = vertexs[index0];
				// Compares the unit direction into each vertex with the unit direction out of it,
				// wrapping at both ends; any non-parallel pair means the outline is not a line. An
				// empty list returns true.
				pt2d1 = vertexs[i] - pt2d0;
				pt2d0 = pt2d1.UnitVector();
				pt2d2 = vertexs[i];
				pt2d1 = vertexs[index1] - pt2d2;
				pt2d2 = pt2d1.UnitVector();
				pt0.X = pt2d2.X;
				pt0.Y = pt2d2.Y;
				pt0.Z = 0.0;
				pt1.X = pt2d0.X;
				pt1.Y = pt2d0.Y;
				pt1.Z = 0.0;
				if (!Point.IsParallelXY(pt1, pt0))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 指定されたベクトルにポリフェイスを移動させます
		/// </summary>
		/// <param name="vector"></param>
		public void Move(Point vector)
		{
			// Vertices are relative to Point, so shifting the origin translates the whole face.
			this.Point += vector;
		}

		/// <summary>
		/// マトリックスを乗じます
		/// </summary>
		/// <param name="mat"></param>
		public void Rotate(Matrix mat)
		{
			// Only the frame is transformed; the local vertices stay valid, and YVector follows
			// because it is recomputed.
			this.Point *= mat;
			this.Normal *= mat;
			this.Vector *= mat;
		}

		/// <summary>
		/// ポリフェイスの点群をスケール変換します
		/// </summary>
		/// <param name="scale"></param>
		public void Scale(double scale)
		{
			// Scales the origin as well, so the face scales about the world origin; Normal and
			// Vector are unchanged.
			this.Point *= scale;
			this.vertexs.Scale(scale);
		}

		/// <summary>
		/// Pointのメソッドを呼び出す際に正の数を指定してください。
		/// </summary>
		/// <param name="x">xの正の数</param>
		/// <param name="y">yの正の数</param>
		/// <param name="z">zの正の数</param>
		public void Reverse(bool x, bool y, bool z)
		{
			// Point is a struct, so yVec is a separate copy of the old YVector and reversing it
			// leaves the face untouched.
			Point yVec = this.YVector;
			this.Point.Reverse(x, y, z);
			this.Normal.Reverse(x, y, z);
			this.Vector.Reverse(x, y, z);
			yVec.Reverse(x, y, z);
			Point yVector = this.YVector;
			// When the new YVector points against the mirrored old one, the vertices go through
			// Reverse(false, true) and their order is reversed.
			if (Point.Valvavan(yVec, yVector) < 0)
			{
				this.vertexs.Reverse(false, true);
				this.vertexs.Reverse();
			}
		}
		
		/// <summary>
		/// Pointのメソッドを呼び出す際に正の数を指定してください。
		/// </summary>
		/// <param name="x">xの正の数</param>
		/// <param name="y">yの正の数</param>
		/// <param name="z">zの正の数</param>
		public void ReverseMachineFoundation(bool x, bool y, bool z, bool isPartsReverse)
		{
			Point yVec = this.YVector;
			this.Point.Reverse(x, y, z);
			// The origin is always mirrored, but the axes and vertices change only when
			// isPartsReverse is true.
			if (isPartsReverse)
			{
				this.Normal.Reverse(x, y, z);
				this.Vector.Reverse(x, y, z);
				yVec.Reverse(x, y, z);
				Point yVector = this.YVector;
				if (Point.Valvavan(yVec, yVector) < 0)
				{
					this.vertexs.Reverse(false, true);
					this.vertexs.Reverse();
				}
			}
		}

		/// <summary>
		/// 指定された点がポリフェイスの中に含まれているか判断を行います。
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public bool AlternateContains(Point p)
		{
			// The point is converted the same way as stored vertices, and the test itself is done
			// by Point2DArray.AlternateContains.
			Point v = new Point();
			v = p - this.Point;
			Point2D pt2d = new Point2D();
			pt2d.X = Point.Valvavan(this.Vector, v);
			Point yVector = this.YVector;
			pt2d.Y = Point.Valvavan(yVector, v);
			return this.vertexs.AlternateContains(pt2d);
		}

        /// <summary>
        /// 指定された矩方形にポリフェイスの矩方形が含まれているか
        /// 判断を行います
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
		public bool TryGetRectangle(ref Rectangle shape)
		{
            // Shape detection runs on a cleaned copy, so this face's vertices are not changed.
            Point2DArray vtxs = this.vertexs.Clone();
			vtxs.RemoveOnLinePoint(true, 1.523086712301197e-06);
			if (!vtxs.TryGetRectangle(ref shape))
			{
				return false;
			}
            // On success the shape's 2D center is lifted to 3D and its Normal and Vector are taken
            // through Matrix.FromPlane of this frame.
            Matrix matFromPlane = Matrix.FromPlane(this.Normal, this.Vector);
			Point center;
			Point yVec = (this.YVector * shape.Center.Y);
            Point xVec = (this.Vector * shape.Center.X);
            center = (this.Point + xVec) + yVec;
			shape.Center = center;
            shape.Normal *= matFromPlane;
            shape.Vector *= matFromPlane;
			return true;
		}

		/// <summary>
		/// 指定された円にポリフェイスの矩方形が含まれているか
		/// 判断を行います
		/// </summary>
		/// <param name="shape"></param>
		/// <returns></returns>
		public bool TryGetCircle(ref Circle shape)
		{
            // Same flow as TryGetRectangle: clean a copy, detect in 2D, then map center and axes
            // into 3D.
            Point2DArray vtxs = this.vertexs.Clone();
            vtxs.RemoveOnLinePoint(true, 1.523086712301197e-06);
			if (!vtxs.TryGetCircle(ref shape))
			{
				return false;
			}
            Matrix matFromPlane = Matrix.FromPlane(this.Normal, this.Vector);
			Point center;
			Point yVec = (this.YVector * shape.Center.Y);
			Point xVec = (this.Vector * shape.Center.X);
			center = (this.Point + xVec) + yVec;
			shape.Center = center;
            shape.Normal *= matFromPlane;
            shape.Vector *= matFromPlane;
			return true;
		}

		/// <summary>
		/// 指定された台形にポリフェイスの矩方形が含まれているか
		/// 判断を行います
		/// </summary>
		/// <param name="trapezoid"></param>
		/// <returns></returns>
		public bool TryGetTrapezoid(ref Trapezoid trapezoid)
		{
			// Same flow, but the trapezoid's BasePoint is what gets lifted into 3D.
			Point2DArray vtxs = this.vertexs.Clone();
			vtxs.RemoveOnLinePoint(true, 1.523086712301197e-06);
			if (!vtxs.TryGetTrapezoid(ref trapezoid))
			{
				return false;
			}
			Matrix matFromPlane = Matrix.FromPlane(this.Normal, this.Vector);
			Point center;
			Point yVec = (this.YVector * trapezoid.BasePoint.Y);
			Point xVec = (this.Vector * trapezoid.BasePoint.X);
			center = (this.Point + xVec) + yVec;
			trapezoid.BasePoint = center;
			trapezoid.Normal *= matFromPlane;
			trapezoid.Vector *= matFromPlane;
			return true;
		}

		/// <summary>
		/// 指定されたＨ形図形にポリフェイスの矩方形が含まれているか
		/// 判断を行います
		/// </summary>
		/// <param name="shape"></param>
		/// <returns></returns>
		public bool TryGetShapeOfHType(ref ShapeOfHType shape)
		{
            // Same flow, lifting the shape's BasePoint into 3D.
            Point2DArray vtxs = this.vertexs.Clone();
            vtxs.RemoveOnLinePoint(true, 1.523086712301197e-06);
			if (!vtxs.TryGetShapeOfHType(ref shape))
			{
				return false;
			}
            Matrix matFromPlane = Matrix.FromPlane(this.Normal, this.Vector);
			Point center;
			Point yVec = (this.YVector * shape.BasePoint.Y);
			Point xVec = (this.Vector * shape.BasePoint.X);
			center = (this.Point + xVec) + yVec;
			shape.BasePoint = center;
            shape.Normal *= matFromPlane;
            shape.Vector *= matFromPlane;
			return true;
		}
	}
}
