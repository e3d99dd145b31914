/*
 * Gives a flexible pipe, an entity made of an ordered run of vertices, its vertex editing and
 * geometric queries. The two MoveVertexPoint overloads shift one vertex or an inclusive range.
 * They first revise the hide areas and purpose marks lying on the moved segments against the old
 * and new segment positions, and only then write the new vertex positions. The GetNearLine and
 * GetConnectNearLine families and ProjectPoint find the segment nearest a point or crossing line
 * and return the index of its end vertex. So segment n runs from vertex n-1 to n, and 0 means
 * none. The remaining members toggle hide marks per view, scale bend radii and keep the purpose's
 * code in step with PurposeID.
 */
namespace ValleLia.Entities.Facility
{
	using System;
	using System.Collections.Generic;
	using ValleLia.Drawing;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using System.Runtime.InteropServices;
	using Line = ValleLia.Math.Line;
	using Point = ValleLia.Math.Point;

	// 可とう配管
	public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
	{
		#region プロパティ

		/// <summary>
		/// Setting only; the getter comes from the base type. Backup runs only when the ID actually
		/// changes, before the field is written, so reassigning the same ID records no undo step.
		/// </summary>
		public override Size Size
		{
			get { return size; }
		}

		public override uint PurposeID
		{
			set
			{
				if (purposeID != value)
				{
					Backup();
					purposeID = value;
					// GetPurpose runs after the new ID is stored, while the Backup before it saved
					// the old ID.
					Purpose purpose = GetPurpose();
					if (purpose != null)
					{
						// QuoteCode decides whether Code holds the purpose's note text code or its
						// parts path. CodePartsPathMode is set first so that Code is read in the
						// matching mode. If GetPurpose returns null, Code and the mode keep their
						// earlier values.
						if (purpose.QuoteCode)
						{
							CodePartsPathMode = false;
							Code = purpose.GetNoteTextCode();
						}
						else
						{
							CodePartsPathMode = true;
							Code = purpose.CodePartsPath;
						}
					}
					GC.KeepAlive(this);
				}
			}
		}

		#endregion

		#region 頂点を移動させる

		// 指定されたindexの頂点を移送させる
		private void MoveVertexPoint(int startindex, int endIndex, global::ValleLia.Math.Point moveVector)
		{
			int indexVertexp = 0;	// intバッファ
			int indexLinep = 0;    // intバッファ
			PointArray vertexPoint = this.VertexPoints;

			indexVertexp = startindex;
			// The range is inclusive: startindex 2 and endIndex 4 shift vertices 2, 3 and 4. A
			// start above the end shifts nothing.
			if (startindex < endIndex + 1)
			{
				do
				{
					// This shifts the local VertexPoints array, which the hide area lists are
					// revised against. The entity's own vertices are set only in the loop at the
					// end of the method, so the get_VertexPoint reads above that loop see
					// positions not yet set by this call.
					vertexPoint[indexVertexp] = vertexPoint[indexVertexp] + moveVector;
					indexVertexp = indexVertexp + 1;
				} while (indexVertexp < endIndex + 1);
			}
			// lines holds the adjoining segments at their old positions, and perpendicularLines
			// holds the same segments with the moved ends. ReviseOnlinePoint takes the two lists
			// as matching pairs. For example, start 2 and end 3 on six vertices give the pairs for
			// segments 1–2 and 3–4.
			List<Line> lines = new List<Line>();
			List<Line> perpendicularLines = new List<Line>();
			// The segment entering the moved run is kept twice: from get_VertexPoint and from the
			// shifted array. The same holds for the segment leaving the run below. A run that
			// touches an end of the pipe adds no segment on that side.
			if (startindex > 0)
			{
				lines.Add(new Line(this.get_VertexPoint(startindex - 1), this.get_VertexPoint(startindex)));
				perpendicularLines.Add(new Line(vertexPoint[startindex - 1], vertexPoint[startindex]));
			}
			if (endIndex < this.VertexCount - 1)
			{
				lines.Add(new Line(this.get_VertexPoint(endIndex), this.get_VertexPoint(endIndex + 1)));
				perpendicularLines.Add(new Line(vertexPoint[endIndex], vertexPoint[endIndex + 1]));
			}

			List<Line> stretchLines = new List<Line>();
			// With startindex 1 and endIndex 3, this collects the old segments 1–2 and 2–3.
			indexLinep = startindex;
			// These are the segments that lie wholly inside the moved run. Their points are
			// translated instead of re-projected. With startindex == endIndex the list stays
			// empty.
			if (startindex < endIndex)
			{
				do
				{
					Point firstPoint = this.get_VertexPoint(indexLinep + 1);
					Point secondPoint = this.get_VertexPoint(indexLinep);
					Line line1 = new Line(secondPoint, firstPoint);
					stretchLines.Add(line1);
					indexLinep = indexLinep + 1;
				} while (indexLinep < endIndex);
			}
			// 接続始点である場合、伸縮しないように、頂点2を設定する
			if (startindex == 0)
			{
				// When the run includes both ends, only the start branch runs, so only chained
				// item 1 is trimmed. The chained item's point is shifted by moveVector before
				// Trim.
				Point point = this.get_ChainedItem(1).Point + moveVector;
				this.Trim(1, point);
			}
			else if (endIndex == this.VertexCount - 1)
			{
				Point point = this.get_ChainedItem(2).Point + moveVector;
				this.Trim(2, point);
			}
			// 修正点
			Point revisePoint = new Point();
			// 非表示参照である場合、非表示範囲を修正する
			if (hideAreas != null && hideAreas.Count > 0)
			{
				// Within each list, every area is revised first. ReviceAreas then runs once with
				// the shifted vertex array.
				foreach (HideAreaList hideArealist in hideAreas.Values)
				{
					// An area is translated whole when its IsNear() is true and either its start
					// sits on a moved first vertex or its end sits on a moved last vertex. Any
					// other area has each end handled on its own. The end is projected between an
					// old and a new adjoining segment if ReviseOnlinePoint accepts it. Otherwise
					// it is translated if it lies on a segment inside the run, and otherwise it
					// stays where it is.
					foreach (HideArea hideArea in hideArealist.Areas)
					{
						// 頂点に近い場合
						if (hideArea.IsNear() && (startindex == 0 && hideArea.S.IsNear(this.get_VertexPoint(0)) || endIndex == this.VertexCount - 1 && hideArea.E.IsNear(this.get_VertexPoint(this.VertexCount - 1))))
						{
							var point = hideArea.S + moveVector;
							hideArea.S = point;
							point = hideArea.E + moveVector;
							hideArea.E = point;
						}
						else
						{
							revisePoint = hideArea.S;
							if (this.ReviseOnlinePoint(lines, perpendicularLines, ref revisePoint))
							{
								hideArea.S = revisePoint;
							}
							else if (this.MoveOnlinePoint(stretchLines, moveVector, ref revisePoint))
							{
								hideArea.S = revisePoint;
							}
							revisePoint = hideArea.E;
							if (this.ReviseOnlinePoint(lines, perpendicularLines, ref revisePoint))
							{
								hideArea.E = revisePoint;
							}
							else if (this.MoveOnlinePoint(stretchLines, moveVector, ref revisePoint))
							{
								hideArea.E = revisePoint;
							}
						}
					}
					// 必要な座標のみ残す
					hideArealist.ReviceAreas(vertexPoint);
				}
			}
			// 目地のあるエンティティであれば、目地も移動させる
			if (PurposeMarkPoints != null)
			{
				// Marks go only through ReviseOnlinePoint with the adjoining segments. Its result
				// is not checked, and the point is written back in either case.
				foreach (PointArray pointArray in this.PurposeMarkPoints.Values)
				{
					if (pointArray != null)
					{
						indexLinep = 0;
						if (0 < pointArray.Count)
						{
							do
							{
								revisePoint = pointArray[indexLinep];
								ReviseOnlinePoint(lines, perpendicularLines, ref revisePoint);
								pointArray[indexLinep] = revisePoint;
								indexLinep = indexLinep + 1;
							} while (indexLinep < pointArray.Count);
						}
					}
				}
			}
			// The entity vertices are written here, last, after the hide areas and marks were
			// revised.
			indexVertexp = startindex;
			if (startindex < endIndex + 1)
			{
				do
				{
					// Each vertex is read before it is set here, so every vertex in the range
					// moves by moveVector exactly once.
					Point point = this.get_VertexPoint(indexVertexp) + moveVector;
					this.set_VertexPoint(indexVertexp, point);
					indexVertexp = indexVertexp + 1;
				} while (indexVertexp < endIndex + 1);
			}
			GC.KeepAlive(this);
			return;
		}

		// 指定されたindexの頂点を移送させる
		private void MoveVertexPoint(int index, global::ValleLia.Math.Point moveVector)
		{
			int indexp = 0;  // intバッファ
			global::ValleLia.Math.Point buffer = new Point();
			global::ValleLia.Math.Point point = new Point();  // pointバッファ
			global::ValleLia.Math.Line line1 = new Line();	// 線分
			global::ValleLia.Math.Line line2 = new Line(); // 線分
			global::ValleLia.Math.Line line3 = new Line();	// 線分
			global::ValleLia.Math.Line line4 = new Line();	// 線分
			// An index outside 0 to VertexCount-1 changes nothing.
			if (index >= 0 && index <= this.VertexCount - 1)
			{
				global::ValleLia.Math.PointArray vertexPoint = this.VertexPoints;
				// Only the local array is shifted here, as in the range form. The entity vertex is
				// set at the end of the method.
				Point offset = vertexPoint[index] + moveVector;
				vertexPoint[index] = offset;
				// All four segments start as default lines. A side with no neighbour keeps its
				// default and is skipped by the same index checks below.
				line4 = default(global::ValleLia.Math.Line);
				line3 = line4;
				line2 = line3;
				line1 = line2;
				// line1 is the incoming segment at its old place, from the previous vertex to this
				// one. line2 is the same segment ending at the moved vertex.
				if (index > 0)
				{
					Point point1 = this.get_VertexPoint(index);
					int prevIndex = index - 1;
					Point vertexPoint1 = this.get_VertexPoint(prevIndex);
					line1 = new global::ValleLia.Math.Line(vertexPoint1, point1);
					Point vertexPoint2 = this.get_VertexPoint(index) + moveVector;
					Point point2 = this.get_VertexPoint(prevIndex);
					line2 = new global::ValleLia.Math.Line(point2, vertexPoint2);
				}
				// line3 and line4 do the same for the outgoing segment: old start to next vertex,
				// then moved start to next vertex. A first vertex builds only line3 and line4, and
				// a last vertex builds only line1 and line2.
				if (index < this.VertexCount - 1)
				{
					int nextIndex = index + 1;
					Point vertexPoint1 = this.get_VertexPoint(nextIndex);
					Point vertexPoint2 = this.get_VertexPoint(index);
					line3 = new global::ValleLia.Math.Line(vertexPoint2, vertexPoint1);
					Point nextPoint = this.get_VertexPoint(nextIndex);
					Point vertexPoint3 = this.get_VertexPoint(index) + moveVector;
					line4 = new global::ValleLia.Math.Line(vertexPoint3, nextPoint);
				}
				// 非表示参照である場合、非表示範囲を修正する
				if (hideAreas != null && hideAreas.Count > 0)
				{
					foreach (HideAreaList hideArealist in hideAreas.Values)
					{
						// As in the range form, an area with IsNear() true sitting on a moved end
						// vertex is translated whole. Here the single index serves for both end
						// tests.
						foreach (HideArea hideArea in hideArealist.Areas)
						{
							// 頂点に近い場合
							if (hideArea.IsNear() && (index == 0 && hideArea.S.IsNear(this.get_VertexPoint(0)) || index == this.VertexCount - 1 && hideArea.E.IsNear(this.get_VertexPoint(this.VertexCount - 1))))
							{
								var pointp = hideArea.S + moveVector;
								hideArea.S = pointp;
								pointp = hideArea.E + moveVector;
								hideArea.E = pointp;
							}
							else
							{
								// Each point is revised against the incoming segment, then against
								// the outgoing one. The second step sees the result of the first.
								if (index > 0)
								{
									buffer = hideArea.S;
									this.ReviseOnlinePoint(line1, line2, ref buffer);
									hideArea.S = buffer;
									buffer = hideArea.E;
									this.ReviseOnlinePoint(line1, line2, ref buffer);
									hideArea.E = buffer;
								}
								if (index < this.VertexCount - 1)
								{
									buffer = hideArea.S;
									this.ReviseOnlinePoint(line3, line4, ref buffer);
									hideArea.S = buffer;
									buffer = hideArea.E;
									this.ReviseOnlinePoint(line3, line4, ref buffer);
									hideArea.E = buffer;
								}
							}
						}
						// ReviceAreas gets the shifted array, in which only vertex index has
						// moved.
						hideArealist.ReviceAreas(vertexPoint);
					}
				}
				// 目地のあるエンティティであれば、目地も移動させる
				if (PurposeMarkPoints != null)
				{
					foreach (PointArray pointArray in this.PurposeMarkPoints.Values)
					{
						if (pointArray != null)
						{
							indexp = 0;
							if (0 < pointArray.Count)
							{
								do
								{
									// Marks are revised in the same order as the hide areas:
									// incoming pair, then outgoing pair, with each step seeing the
									// result of the previous one.
									if (index > 0)
									{
										Point p1 = pointArray[indexp];
										ReviseOnlinePoint(line1, line2, ref p1);
										pointArray[indexp] = p1;
									}
									if (index < this.VertexCount - 1)
									{
										Point p1 = pointArray[indexp];
										ReviseOnlinePoint(line3, line4, ref p1);
										pointArray[indexp] = p1;
									}
									indexp = indexp + 1;
								} while (indexp < pointArray.Count);
							}
						}
					}
				}
				// The entity vertex is set last, after all revisions have used its old position.
				point = this.get_VertexPoint(index) + moveVector;
				this.set_VertexPoint(index, point);
				GC.KeepAlive(this);
			}
			return;
		}
		#endregion 頂点を移動させる

		private void RemoveUnnecessaryVertex()
		{
		}

		#region 頂点取得

		// 指定したオンライン点情報を交互に配列に格納する
		[return: MarshalAs(UnmanagedType.U1)]
		private Boolean IsAddOnePoint(PointArray newPoints)
		{
			int vertexIndex = 0;
			int pointIndex = 0;
			// Only a pipe with more than three vertices and a list exactly one point longer can
			// qualify. Any other pair of counts returns false at once.
			if (this.VertexCount <= 3 || this.VertexCount + 1 != newPoints.Count)
			{
				return false;
			}
			pointIndex = 0;
			if (0 < newPoints.Count)
			{
				// Walks both lists together, and a new point that IsNear the next unmatched vertex
				// advances vertexIndex. For vertices A, B, C, D and new points A, X, B, C, D, only
				// X fails to match. The gap never exceeds 1, so the result is true.
				do
				{
					// pointIndex - vertexIndex counts the new points passed that matched no vertex. Once it
					// exceeds one, newPoints can't be a single insertion.
					if (pointIndex - vertexIndex > 1)
					{
						GC.KeepAlive(this);
						return false;
					}
					// Once every vertex is matched, the remaining new points are not checked. A,
					// B, C, D, X therefore breaks with pointIndex 4 and vertexIndex 4 and returns
					// true.
					if (vertexIndex >= this.VertexCount)
					{
						break;
					}
					Point vertexPoint = this.get_VertexPoint(vertexIndex);
					Point item = newPoints[pointIndex];
					if (item.IsNear(vertexPoint))
					{
						vertexIndex = vertexIndex + 1;
					}
					pointIndex = pointIndex + 1;
				} while (pointIndex < newPoints.Count);
			}
			if (pointIndex - vertexIndex > 1)
			{
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

        // インデックス位置の線番の補完点の位置を求める
        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean GetOnLinePoint(List<FlexibleVertex> vertexPoint, int no, Double interpolater, ref Point point)
		{
            if (vertexPoint == null)
            { return false; }
            // no names a segment by its end vertex: no = 2 interpolates between entries 1 and 2.
            // no must be at least 1 and below the count; otherwise point is left unchanged and
            // false is returned.
            if (no >= 1 && no < vertexPoint.Count)
			{
				Point vertexPoint1 = new Point();  // Pointバッファ
				Point vertexPoint2 = new Point();  // Pointバッファ
				vertexPoint1 = vertexPoint[no - 1].Point;
				vertexPoint2 = vertexPoint[no].Point;
				Point item = Line.Lerp(vertexPoint1, vertexPoint2, interpolater);
				point = item;
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

        // 名前のフォーマットより線番の補完点の位置を求める
        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean GetOnLinePoint(List<FlexibleVertex> vertexPoint, String name, ref Point point)
        {
            if (string.IsNullOrEmpty(name))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Only names whose parameter name is "OnLine" are read. The parenthesis value is the
            // segment number, and the bracket value is the interpolater.
            if (StringConvert.GetParameterName(name) == "OnLine")
            {
                Double interpolater;
                int no = StringConvert.GetParameterParenthesisToInt(name, 0);
                interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
                GC.KeepAlive(this);
                return GetOnLinePoint(vertexPoint, no, interpolater, ref point);
            }
            // A name with any other parameter name returns false and leaves point unchanged.
            return false;
        }

        // 点より、オンスプライン線、線番、線分補完値を求め、成功したらTRUEを返し、失敗したらFALSEを返す
        [return: MarshalAs(UnmanagedType.U1)]
		private Boolean GetOnLineInterpolater(Point point, ref int no, ref Double interpolater)
		{

			if (this.VertexCount > 1)
			{
				// Segments are tried in vertex order, and the first whose IsOnLine accepts the
				// point wins even if a later one also does. no gets that segment's end vertex
				// index and interpolater gets the projection along it. On false, both refs keep
				// their values.
				int index = 1;
				if (1 < this.VertexCount)
				{
					Point p1 = new Point();  // Pointバッファ
					Point vertexPoint = new Point(); // Pointバッファ
					Line line = new Line();	// 線分バッファ
					do
					{
						vertexPoint = this.get_VertexPoint(index);
						p1 = this.get_VertexPoint(index - 1);
						line = new global::ValleLia.Math.Line(p1, vertexPoint);
						if (line.IsOnLine(point))
						{
							interpolater = line.GetProjectInterpolater(point);
							no = index;
							return true;
						}
						index = index + 1;
					} while (index < this.VertexCount);
				}
			}
			GC.KeepAlive(this);
			return false;
		}


		// 指定された線分に近い配管線のインデックス番号を求める
		public int GetNearLine(global::ValleLia.Math.Point s, global::ValleLia.Math.Point e, global::ValleLia.Math.Matrix toXYMatrix)
		{
			int indexp, no = 0;
			Double lengthbuf, length;        // double長さバッファ
			Point Pointp = s * toXYMatrix;	// ポイント1
			Point point2 = new Point();    // 交点バッファ
			Point toXyPointp, vertexPointp;  // pointバッファ
			Point pToXyPoint = e * toXYMatrix;	// ポイント2

			// Each segment is taken in the transformed XY plane. A crossing with the probe line
			// counts only when it falls between the segment's ends (interpolater 0 to 1), and the
			// crossing nearest s wins. Ties keep the earlier segment because the test is strict. 0
			// comes back when nothing crosses.
			length = Double.MaxValue;	// 長さバッファ
			no = 0;	// 最低値
			indexp = 1;	// 配管経路点のインデックス
			if (1 < this.VertexCount)
			{
				do
				{
					toXyPointp = this.get_VertexPoint(indexp-1) * toXYMatrix;
					vertexPointp = this.get_VertexPoint(indexp) * toXYMatrix;
					point2 = new Point();
					if (Line.GetCrossPointXY(toXyPointp, vertexPointp, Pointp, pToXyPoint, ref point2))
					{
						lengthbuf = Line.GetProjectInterpolater(toXyPointp, vertexPointp, point2);
						// 点が線分上に存在した場合
						if (!(lengthbuf < 0.0) && !(lengthbuf > 1.0))
						{
							// 長さバッファを求める
							lengthbuf = point2.DistanceXY(Pointp);
							// 長さバッファがもっとも近い値であれば
							if (lengthbuf < length)
							{
								// 長さをバッファに格納
								length = lengthbuf;
								// 配管経路点を格納
								no = indexp;
							}
						}
					}
					indexp = indexp + 1;
				} while (indexp < this.VertexCount);
			}
			GC.KeepAlive(this);
			return no;
		}

		// 指定された線分に近い配管線のインデックス番号を求める
		public int GetNearLine(global::ValleLia.Math.Point s, global::ValleLia.Math.Point e, global::ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Uses the surface's TransformMatrix as the XY projection.
			int no = GetNearLine(s, e, drawingSurface.TransformMatrix);
			GC.KeepAlive(this);
			return no;
		}

		public int GetNearLine(global::ValleLia.Math.Point point, Double angle, global::ValleLia.Drawing.IDrawingSurface drawingSurface, global::ValleLia.Math.Point xVector)
		{
			int index = 0;
			Double length;   // double長さ
			Double lengthbuffer;   // double長さバッファ
			Point cross;	// Point交点
			Point toXyPoints = point * drawingSurface.TransformMatrix;
			Point toXYpoint = new Point();
			// The probe line runs from the transformed point along xVector turned by angle about
			// Z.
			toXYpoint = toXyPoints + xVector * Matrix.RotationZ(angle);
			// Runs the same search as the two-point form: the crossing nearest the transformed
			// point decides, and 0 is returned when no segment crosses within its ends.
			length = Double.MaxValue;	// 長さバッファ
			int no = 0;
			index = 1;
			if (1 < this.VertexCount)
			{
				do
				{
					Point point1 = this.get_VertexPoint(index - 1) * drawingSurface.TransformMatrix;
					Point vertexPoint = this.get_VertexPoint(index) * drawingSurface.TransformMatrix;
					cross = new Point();	// Point交点
					if (Line.GetCrossPointXY(point1, vertexPoint, toXyPoints, toXYpoint, ref cross))
					{
						lengthbuffer = Line.GetProjectInterpolaterXY(point1, vertexPoint, cross);
						if (!(lengthbuffer < 0.0) && !(lengthbuffer > 1.0))
						{
							lengthbuffer = cross.DistanceXY(toXyPoints);
							if (lengthbuffer < length)
							{
								length = lengthbuffer;
								no = index;
							}
						}
					}
					index = index + 1;
				} while (index < this.VertexCount);
			}
			GC.KeepAlive(this);
			return no;
		}

		// 指定された点に近い配管線のインデックス番号を求める
		public int GetNearLine(global::ValleLia.Math.Point point, Double distance, int number, global::ValleLia.Math.Matrix toXYMatrix)
		{
			int indexp = 0;
			Double lengthbuf = 0.0, length;		// double長さ & double長さバッファ
			// distance works as a threshold and number as the fallback result. A segment replaces
			// number only when its projected point is closer than the best distance so far. For
			// example, called with distance 5 and number 3, a segment whose projection lies 2 away
			// becomes the result, and 2 becomes the new threshold. If none lies under 5, 3 is
			// returned.
			int no = number;
			Point toXyPoints = point * toXYMatrix; 	// ポイント
			indexp = 1;
			if (1 < this.VertexCount)
			{
				do
				{
					Point vertexPoint = this.get_VertexPoint(indexp - 1) * toXYMatrix;
					Point point1 = this.get_VertexPoint(indexp) * toXYMatrix;
					lengthbuf = Line.GetProjectInterpolaterXY(vertexPoint, point1, toXyPoints);
					// 点が線分上に存在した場合
					if (!(lengthbuf < 0.0) && !(lengthbuf > 1.0))
					{
						// 座標と指定点での長さをバッファに格納し、
						// バッファと既定値を比較、
						Point point2 = Line.ProjectXYOnSegment(vertexPoint, point1, toXyPoints);
						length = point2.DistanceXY(toXyPoints);
						// 既定値のほうが大きかったら更新
						if (length < distance)
						{
							distance = length;
							no = indexp;
						}
					}
					indexp = indexp + 1;
				} while (indexp < this.VertexCount);
			}
			GC.KeepAlive(this);
			return no;
		}

		// 指定された点に近い配管線のインデックス番号を求める
		public int GetNearLine(global::ValleLia.Math.Point point, global::ValleLia.Math.Matrix toXYMatrix)
		{
			// Passing 0 as the starting result means 0 is returned when the point projects onto no
			// segment.
			return GetNearLine(point, Double.MaxValue, 0, toXYMatrix);
		}

		// 指定された点に近い配管線のインデックス番号を求める
		public int GetNearLine(global::ValleLia.Math.Point point)
		{
			// Works in 3D on the untransformed vertices; otherwise it matches the matrix form with
			// no starting threshold.
			int index = 0;
			Double num3;
			Double minDistance;
			int no = 0;
			minDistance = Double.MaxValue;
			no = 0;
			index = 1;
			if (1 < this.VertexCount)
			{
				do
				{
					Point vertexPoint = this.get_VertexPoint(index);
					num3 = Line.GetProjectInterpolater(this.get_VertexPoint(index - 1), vertexPoint, point);
					if (!(num3 < 0.0) && !(num3 > 1.0))
					{
						Point point1 = this.get_VertexPoint(index);
						Point point2 = Line.ProjectOnSegment(this.get_VertexPoint(index - 1), point1, point);
						num3 = point2.Distance(point);
						if (num3 < minDistance)
						{
							minDistance = num3;
							no = index;
						}
					}
					index = index + 1;
				} while (index < this.VertexCount);
			}
			GC.KeepAlive(this);
			return no;
		}

		// 指定された点に近い配管線のインデックス番号を求め、線分取得
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean GetConnectNearLine(global::ValleLia.Math.Point point, ref Line line, ref Boolean start, ref int indexS, ref Boolean end, ref int indexE)
		{
			int index = 0;
			// GetConnectNearLine starts from the segment at the nearer end and only replaces it
			// with another segment index. So it returns 0 only when VertexCount - 1 is 0.
			int no = GetConnectNearLine(point);
			// 0 means the point projected onto no segment, so the segment at the nearer pipe end
			// is used instead.
			if (no == 0)
			{
				Point vertexPoint = this.get_VertexPoint(0);
				if (point.Distance(vertexPoint) < point.Distance(this.get_VertexPoint(this.VertexCount - 1)))
				{
					no = 1;
				}
				else
				{
					no = this.VertexCount - 1;
				}
			}
			// The chosen segment runs from vertex no-1 to no.
			indexS = no - 1;
			indexE = no;
			line.S = this.get_VertexPoint(indexS);
			line.E = this.get_VertexPoint(indexE);
			// A zero-length segment returns false. indexS and indexE are already set by then, but
			// start and end are left as they were.
			if (no != 0 && !line.S.IsNear(line.E))
			{
				start = indexS == 0;
				// Walks back from the segment start, taking each earlier vertex as the new line.S
				// while the direction to it from S or from E is parallel to the current line.
				// start turns true on reaching vertex 0. For vertices (0,0), (5,0), (10,0), (10,5)
				// and segment 1–2, vertex 0 is parallel, so line.S becomes (0,0), indexS becomes 0
				// and start becomes true.
				index = indexS - 1;
				if (index >= 0)
				{
					do
					{
						Point vertexPoint = this.get_VertexPoint(index);
						Point unitVector = (line.S - vertexPoint).UnitVector();
						if (!line.Vector.IsParallel(unitVector))
						{
							Point point1 = (line.E - vertexPoint).UnitVector();
							if (!line.Vector.IsParallel(point1))
							{
								break;
							}
						}
						line.S = vertexPoint;
						start = index == 0;
						indexS = index;
						index = index + -1;
					} while (index >= 0);
				}
				end = indexE + 1 == this.VertexCount;
				// Walks forward the same way, extending line.E. In the example, vertex 3 at (10,5)
				// is parallel to neither check, so the walk stops with indexE 2 and end false.
				index = indexE + 1;
				if (index < this.VertexCount)
				{
					do
					{
						Point vertexPoint = this.get_VertexPoint(index);
						Point unitVector = (line.S - vertexPoint).UnitVector();
						if (!line.Vector.IsParallel(unitVector))
						{
							Point point1 = (line.E - vertexPoint).UnitVector();
							if (!line.Vector.IsParallel(point1))
							{
								break;
							}
						}
						line.E = vertexPoint;
						end = index + 1 == this.VertexCount;
						indexE = index;
						index = index + 1;
					} while (index < this.VertexCount);
				}
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		// 指定された点に近い配管線のインデックス番号を求める
		public int GetConnectNearLine(global::ValleLia.Math.Point point, global::ValleLia.Math.Matrix toXYMatrix)
		{
			int no;
			Double length;
			Point toXyPointp = point * toXYMatrix;
			Double startDistance = toXyPointp.DistanceXY(this.get_VertexPoint(0) * toXYMatrix);
			Point toXyPoint = this.get_VertexPoint(this.VertexCount - 1) * toXYMatrix;
			Double endDistance = toXyPointp.DistanceXY(toXyPoint);
			// Starts from the segment at the nearer end, with that end's XY distance as the
			// threshold; on a tie the end segment is chosen. Another segment then wins only if the
			// point projects onto it closer than that end vertex.
			if (startDistance < endDistance)
			{
				length = startDistance;
				no = 1;
			}
			else
			{
				length = endDistance;
				no = this.VertexCount - 1;
			}
			return GetNearLine(point, length, no, toXYMatrix);
		}

		// 指定された点に近い配管線のインデックス番号を求める
		public int GetConnectNearLine(global::ValleLia.Math.Point point)
		{
			int index = 0;
			Double num5;
			int no;
			Double length;
			Double startDistance = point.Distance(this.get_VertexPoint(0));
			Point vertexPoint = this.get_VertexPoint(this.VertexCount - 1);
			Double endDistance = point.Distance(vertexPoint);
			// Same start as the matrix form, but measured in 3D on the untransformed points, with
			// the search written out here instead of delegated.
			if (startDistance < endDistance)
			{
				length = startDistance;
				no = 1;
			}
			else
			{
				length = endDistance;
				no = this.VertexCount - 1;
			}
			index = 1;
			if (1 < this.VertexCount)
			{
				do
				{
					vertexPoint = this.get_VertexPoint(index);
					num5 = Line.GetProjectInterpolater(this.get_VertexPoint(index - 1), vertexPoint, point);
					if (!(num5 < 0.0) && !(num5 > 1.0))
					{
						Point point1 = this.get_VertexPoint(index);
						Point point2 = Line.ProjectOnSegment(this.get_VertexPoint(index - 1), point1, point);
						num5 = point2.Distance(point);
						if (num5 < length)
						{
							length = num5;
							no = index;
						}
					}
					index = index + 1;
				} while (index < this.VertexCount);
			}
			GC.KeepAlive(this);
			return no;
		}

		// 配管線に、点を投影した座標を得る。また、成功したらTRUEを返し、失敗したらFALSEを返す
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean ProjectPoint(global::ValleLia.Math.Point s, global::ValleLia.Math.Point e, global::ValleLia.Drawing.IDrawingSurface drawingSurface, ref global::ValleLia.Math.Point crossPoint)
		{
			int index = 0;
			Double interpolater;
			Double distance;
			Point point, point1, point2, point3 = new Point();
			Double minDistance = Double.MaxValue;
			bool found = false;
			// A null surface returns false with crossPoint untouched, as does a line that crosses
			// no segment.
			if (drawingSurface == null)
			{
				return false;
			}
			Point toXyPoints = s * drawingSurface.TransformMatrix;
			Point toXYpoints = e * drawingSurface.TransformMatrix;
			index = 1;
			if (1 < this.VertexCount)
			{
				do
				{
					Point point4 = this.get_VertexPoint(index - 1) * drawingSurface.TransformMatrix;
					Point vertexPoint = this.get_VertexPoint(index) * drawingSurface.TransformMatrix;
					point2 = new Point();
					if (Line.GetCrossPointXY(point4, vertexPoint, toXyPoints, toXYpoints, ref point2))
					{
						// The interpolater is measured on the transformed segment but applied to
						// the untransformed vertices, so crossPoint lies on the pipe itself. For
						// example, 0.25 on a segment from (0,0,0) to (8,0,4) gives (2,0,1).
						interpolater = Line.GetProjectInterpolater(point4, vertexPoint, point2);
						if (!(interpolater < 0.0) && !(interpolater > 1.0))
						{
							distance = point2.DistanceXY(toXyPoints);
							if (distance < minDistance)
							{
								minDistance = distance;
								point = this.get_VertexPoint(index - 1);
								point3 = (this.get_VertexPoint(index) - point) * interpolater;
								point1 = this.get_VertexPoint(index - 1) + point3;
								crossPoint = point1;
								found = true;
							}
						}
					}
					index = index + 1;
				} while (index < this.VertexCount);
			}
			GC.KeepAlive(this);
			return found;
		}
		#endregion 頂点取得

		#region 非表示マークを作図する
		// 非表示マークを作図できるならTRUEを返し、不可能であればFALSEを返す
		[return: MarshalAs(UnmanagedType.U1)]
		public Boolean IsMarkHide(uint viewID)
		{
			// markHide is the default for every view, and a listed view gets the opposite. With
			// markHide false and view 3 listed, IsMarkHide(3) is true and any other view is false.
			bool hide = markHide;
			if (markHideViewIDs != null && markHideViewIDs.Contains(viewID))
			{
				hide = !hide;
			}
			GC.KeepAlive(this);
			return hide;
		}

		// 非表示マーク作図ビューを追加する
		public void AddHideMarkView(uint viewID)
		{
			// Backup runs before the list is created or changed, so even the first add records an
			// undo step.
			Backup();
			if (markHideViewIDs == null)
			{
				markHideViewIDs = new List<uint>();
			}
			// Duplicates are not checked. A view added twice still needs two removals before it
			// leaves the list, though it inverts the default only once while listed.
			markHideViewIDs.Add(viewID);
			GC.KeepAlive(this);
		}

		// 非表示マーク作図ビューを削除する
		public void RemoveHideMarkView(uint viewID)
		{
			// With no list there is nothing to remove, and no backup is taken. List.Remove takes
			// out only the first occurrence of a duplicated ID.
			if (markHideViewIDs != null)
			{
				Backup();
				markHideViewIDs.Remove(viewID);
				GC.KeepAlive(this);
			}
		}

		// 非表示マーク作図ビューをクリアする
		public void ClearHideMarkView()
		{
			if (markHideViewIDs != null)
			{
				// Clearing leaves an empty list, not null, which IsMarkHide treats the same as no
				// list.
				Backup();
				markHideViewIDs.Clear();
				GC.KeepAlive(this);
			}
		}

		#endregion 非表示マークを作図する

		#region 半径

		// 半径を比率分変更する
		public void ModifyRadius(int vertexNo, Double ratio, [MarshalAs(UnmanagedType.U1)] Boolean single)
		{
			// Only inner vertices 1 to VertexCount-2 have a bend radius to scale. End vertices and
			// out-of-range numbers are ignored without a backup.
			if (vertexNo >= 1 && vertexNo < this.VertexCount - 1)
			{
				this.Backup();
				if (single)
				{
					// The max radius follows the new radius and is floored at 0.01 when it is zero
					// or negative; the radius itself is not floored. Ratio 0.5 on radius 20 gives
					// 10 for both, and ratio 0 gives radius 0 with max 0.01.
					this.vertexs[vertexNo].SingleRadius = this.vertexs[vertexNo].SingleRadius * ratio;
					this.vertexs[vertexNo].MaxRadiusSingle = this.vertexs[vertexNo].SingleRadius;
					if (this.vertexs[vertexNo].MaxRadiusSingle <= 0.0)
					{
						this.vertexs[vertexNo].MaxRadiusSingle = 0.01;
					}
				}
				else
				{
					// The double-line Radius and MaxRadius follow the same rule.
					this.vertexs[vertexNo].Radius = this.vertexs[vertexNo].Radius * ratio;
					this.vertexs[vertexNo].MaxRadius = this.vertexs[vertexNo].Radius;
					if (this.vertexs[vertexNo].MaxRadius <= 0.0)
					{
						this.vertexs[vertexNo].MaxRadius = 0.01;
					}
				}
				// Called after every change, so vertices may be removed once the radius changes.
				this.RemoveVertexByRadius();
			}
		}

		// 指定された頂点での限界半径を取得する
		public Double GetMaxRadius(int vertexNo, [MarshalAs(UnmanagedType.U1)] Boolean single)
		{
			// 入力された頂点番号の範囲チェック
			if (vertexNo >= 0 && vertexNo < this.VertexCount)
			{
				// Unlike ModifyRadius, this accepts the end vertices. An out-of-range number
				// returns 0.0.
				if (single)
				{
					Double radius = this.vertexs[vertexNo].MaxRadiusSingle;
					GC.KeepAlive(this);
					return radius;
				}
				else
				{
					Double radius = this.vertexs[vertexNo].MaxRadius;
					GC.KeepAlive(this);
					return radius;
				}
			}
			return 0.0;
		}
		#endregion 半径

		#region ガス管かどうか
		// ガス管の場合TRUEを返し、それ以外の場合FALSEを返す
		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean IsRefrigerantPipe()
		{
			// A null Size returns false; otherwise the answer comes from the size's own
			// refrigerant check.
			if (this.Size != null)
			{
				Boolean isRefrigerant = this.Size.IsRefrigerantPipeType();
				GC.KeepAlive(this);
				return isRefrigerant;
			}
			GC.KeepAlive(this);
			return false;
		}
		#endregion ガス管かどうか

		#region 描画以外
		// 中心点、固定点、移動点より回転点を求める
		private void RotatePoint(global::ValleLia.Math.Point center, global::ValleLia.Math.Point fixingPoint, ref global::ValleLia.Math.Point movePoint)
		{
			// Parallel directions from center leave movePoint where it is.
			Point item = (fixingPoint - center).UnitVector();
			Point point1 = (movePoint - center).UnitVector();
			if (item.IsParallel(point1))
			{
				GC.KeepAlive(this);
			}
			else
			{
				Point item1 = Point.Cross(item, point1).UnitVector();
				// angle is how far short of 90 the angle between the two directions is, so 60
				// gives 30. movePoint is rotated by that amount about center, around the axis
				// normal to both directions. At 90 or more it is not moved.
				Double angle = 90.0 - item.Angle(point1);
				if (angle > 0.0)
				{
					Matrix matrix1 = Matrix.RotationV(item1, angle);
					Point point2 = (movePoint - center) * matrix1 + center;
					movePoint = point2;
				}
				GC.KeepAlive(this);
				return;
			}
		}
		#endregion 描画以外

	}
}
