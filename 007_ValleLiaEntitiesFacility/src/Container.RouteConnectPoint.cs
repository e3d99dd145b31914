/*
 * Builds the geometry that joins two route parameters inside the Container entity.
 * RutCnt_GetConnectPoint turns both parameters' segments and the connection shape code into an
 * ordered point array. RutCnt_ConnectSPlane uses such an array, with points[0] as the join point
 * and points[2] as the moved edge position, to link the two edge nodes.
 * RutCnt_DeleteRutCntParameter may collapse a branching node and hand its replacement back through
 * prm.edgeNode, so callers must reread that field afterwards. RutCnt_GetPartsPath and
 * RutCnt_GetDefaultLength are lookups: a folder ID taken from the node's parts subset, and a value
 * capped at a maximum.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;


namespace ValleLia.Entities.Facility
{
	#region コンテナFcEntity
	/// <summary>
	/// コンテナFcEntity
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		#region 内部の主要メソッド・・・・配管経路作成メソッド

		/// <summary>
		/// パラメータの配管経路に関する接続点の配列を取得する。
		/// </summary>
		/// <param name="plane">ルーティング平面情報</param>
		/// <param name="info">接続情報</param>
		/// <param name="prm1">経路生成の対象パラメータ1</param>
		/// <param name="prm2">経路生成の対象パラメータ2</param>
		/// <param name="rev">逆転の有無</param>
		/// <returns>接続点の配列</returns>
		private Point[] RutCnt_GetConnectPoint(
			Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, ref bool rev)
		{
			// points collects the result in a fixed order for each shape. Entries such as
			// points[0] and points[1] are read back while the array is still being filled, so the
			// Add order matters.
			PointArray points = new PointArray();
			Point p1 = new Point();
			Point p2 = new Point();
			// line1 and line2 are local copies, since Line is a value type, as the default(Line)
			// field assignments below show. Only these copies get a stretched end; prm1.line and
			// prm2.line keep the original segment.
			Line line1 = prm1.line;
			Line line2 = prm2.line;

			// A zero-length segment has no direction, so its end is pushed out by the route node's
			// movement vector. This gives the cross products and projections below a usable
			// direction. Example: S=(0,0,0) with movement (0,0,100) gives E=(0,0,100).
			if (line1.IsZeroLength())
			{
				Point move = prm1.routeNode.Movement.Vector;
				Point ee = line1.S + move;
				line1.E = ee;
			}
			if (line2.IsZeroLength())
			{
				Point move = prm2.routeNode.Movement.Vector;
				Point ee = line2.S + move;
				line2.E = ee;
			}

			if ((info.Shape == "S") ||
					(info.Shape == "P") ||
					(info.Shape == "L"))
			{
				p1 = prm1.line.S;
				p2 = prm2.line.S;
				// The start-to-start pairing and its distance are the first best candidate.
				double d = prm1.line.S.Distance(prm2.line.S);

				// Tries the other three end pairings (S1-E2, E1-S2, E1-E2) and keeps the closest;
				// the strict > means a tie keeps the earlier pairing. Example: S1-S2 = 10 and
				// E1-S2 = 4, with the others larger, gives p1 = prm1.line.E and p2 = prm2.line.S.
				for (var i = 0; i < 3; i++)
				{
					Point from = new Point();
					Point to = new Point();
					switch (i)
					{
						case 0:
							from = prm1.line.S;
							to = prm2.line.E;
							break;
						case 1:
							from = prm1.line.E;
							to = prm2.line.S;
							break;
						case 2:
							from = prm1.line.E;
							to = prm2.line.E;
							break;
					}
					if (d > from.Distance(to))
					{
						d = from.Distance(to);
						p1 = from;
						p2 = to;
					}
				}

				// points[0] and points[1] are the closest pair of ends, one on each segment.
				points.Add(p1);
				points.Add(p2);

				// For shape L both segments are flattened onto the routing plane and intersected.
				// The crossing line is stood up along the plane normal and cut against each real
				// segment, giving points[2] on line1 and points[3] on line2.
				if (info.Shape == "L")
				{
					Line tl1 = default(Line), tl2 = default(Line), sl1 = default(Line), sl2 = default(Line);
					Point temp = plane.Project(line1.S);
					tl1.S = temp;
					temp = plane.Project(line1.E);
					tl1.E = temp;
					temp = plane.Project(line2.S);
					tl2.S = temp;
					temp = plane.Project(line2.E);
					tl2.E = temp;
					tl1.GetCrossPoint(tl2, ref sl1);

					temp = sl1.S + plane.Normal;
					sl1.E = temp;
					line1.GetCrossPoint(sl1, ref sl2);
					points.Add(sl2.S);
					line2.GetCrossPoint(sl1, ref sl2);
					points.Add(sl2.S);
				}
				else
				{
					// For shapes S and P, a line through p1 along the plane normal is crossed with
					// line2, and a line through p2 is crossed with line1. points[2] and points[3]
					// are the S ends of those results.
					Line sl = default(Line);
					Point temp = p1 + plane.Normal;
					line2.GetCrossPoint(p1, temp, ref sl);
					points.Add(sl.S);
					temp = p2 + plane.Normal;
					line1.GetCrossPoint(p2, temp, ref sl);
					points.Add(sl.S);
				}
				// v is the cross product of the two directions, line2 first. points[4] and
				// points[5] project each of the first two points using v, the other point and the
				// plane normal, so these shapes return six points.
				Point v = Point.Cross(line2.Vector, line1.Vector);
				Point prj = Plane.Project(points[1], v, points[0], plane.Normal);
				points.Add(prj);
				prj = Plane.Project(points[0], v, points[1], plane.Normal);
				points.Add(prj);
			}
			else if (info.Shape == "O")
			{
				// b0 and b3 pick prm1's start or end as the bend point, and b1 and b2 pick prm2's
				// start or end. They are set only when the two entities differ in type and one of
				// them is a Duct; otherwise the distance and projection tests below decide alone.
				bool b0 = false, b1 = false, b2 = false, b3 = false;
				bool found = false, revSide = false;
				Point bp = new Point();

				FacilityEntity e1, e2;
				e1 = prm1.fEntity;
				e2 = prm2.fEntity;
				// With a Duct on the prm1 side, prm2's ends are projected onto the duct line. If
				// both land on it, the end of prm2 nearer prm2.point is chosen; otherwise each
				// flag follows whether its own end projected onto the line.
				if (e1.GetType() != e2.GetType())
				{
					if (e1.GetType() == typeof(Duct))
					{
						Point prj;
						bool b4;
						bool b5;
						prj = prm1.line.Project(prm2.line.S);
						b5=prm1.line.IsOnLine(prj);
						prj = prm1.line.Project(prm2.line.E);
						b4 = prm1.line.IsOnLine(prj);
						if (b5 && b4)
						{
							if (prm2.point.Distance(prm2.line.S) <= prm2.point.Distance(prm2.line.E))
								b1 = true;
							else
								b2 = true;
						}
						else
						{
							b1 = b5;
							b2 = b4;
						}
					}
					else if (e2.GetType() == typeof(Duct))
					{
						// Mirror of the branch above with the Duct on the prm2 side, choosing
						// between prm1's start (b0) and end (b3).
						Point prj;
						bool b4;
						bool b5;
						prj = prm2.line.Project(prm1.line.S);
						b5 = prm2.line.IsOnLine(prj);
						prj = prm2.line.Project(prm1.line.E);
						b4 = prm2.line.IsOnLine(prj);
						if (b5 && b4)
						{
							if (prm1.point.Distance(prm1.line.S) <= prm1.point.Distance(prm1.line.E))
								b0 = true;
							else
								b3 = true;
						}
						else
						{
							b3 = b4;
							b0 = b5;
						}
					}
				}

				// Candidates are tried in a fixed order: prm1 start, prm1 end, prm2 start, prm2
				// end. Each is accepted only if RutCnt_FindNearNode finds a node near that point
				// with at most one parent or branch link, and found stops the later candidates.
				if (b0 ||
					((prm1.point.Distance(prm1.line.S) <= prm1.point.Distance(prm1.line.E)) &&
					prm2.line.IsOnLine(prm2.line.Project(prm1.line.S))))
				{
					ContainerNode nz;
					nz = RutCnt_FindNearNode(prm1.routeNode, prm1.line.S);
					if (nz != null)
					{
						if ((nz.ParentNodeCount + nz.BranchNodeCount) <= 1)
						{
							bp = prm1.line.S;
							found = true;
						}
					}
				}

				// The >= lets an end equidistant from prm1.point pass both the start and end
				// tests; the start test runs first, so it wins.
				if (!found &&
					(b3 ||
					((prm1.point.Distance(prm1.line.S) >= prm1.point.Distance(prm1.line.E)) &&
					prm2.line.IsOnLine(prm2.line.Project(prm1.line.E)))))
				{
					ContainerNode ny;
					ny = RutCnt_FindNearNode(prm1.routeNode, prm1.line.E);
					if (ny != null)
					{
						if ((ny.ParentNodeCount + ny.BranchNodeCount) <= 1)
						{
							bp = prm1.line.E;
							found = true;
						}
					}
				}

				// An accepted end on prm2 sets revSide. This becomes rev = true for the caller and
				// swaps which segment supplies the remaining points.
				if (!found &&
					(b1 ||
					((prm2.point.Distance(prm2.line.S) <= prm2.point.Distance(prm2.line.E)) &&
					prm1.line.IsOnLine(prm1.line.Project(prm2.line.S)))))
				{
					ContainerNode nx;
					nx = RutCnt_FindNearNode(prm2.routeNode, prm2.line.S);
					if (nx != null)
					{
						if ((nx.ParentNodeCount + nx.BranchNodeCount) <= 1)
						{
							bp = prm2.line.S;
							found = true;
							revSide = true;
						}
					}
				}

				// As the last candidate this one does not set found; revSide alone records the
				// success.
				if (!found &&
					(b2 ||
					((prm2.point.Distance(prm2.line.S) >= prm2.point.Distance(prm2.line.E)) &&
					prm1.line.IsOnLine(prm1.line.Project(prm2.line.E)))))
				{
					ContainerNode nw;
					nw = RutCnt_FindNearNode(prm2.routeNode, prm2.line.E);
					if (nw != null)
					{
						if ((nw.ParentNodeCount + nw.BranchNodeCount) <= 1)
						{
							bp = prm2.line.E;
							revSide = true;
						}
					}
				}

				// Layout when the bend point is on prm2: [0] bp, [1] bp carried onto line1 by
				// GetTiltToFlatProjectPoint, [2] and [3] the cross projections of [1] and [0]
				// using the plane normal, then prm1's two ends with the one nearer prm1.point
				// first.
				if (revSide)
				{
					rev = true;
					points.Add(bp);
					Point buf2 = GetTiltToFlatProjectPoint(line1, bp);
					points.Add(buf2);
					Point buf1 = points[0];
					buf2 = Plane.Project(points[1], plane.Normal, buf1);
					points.Add(buf2);
					Point buf = points[1];
					buf2 = Plane.Project(points[0], plane.Normal, buf);
					points.Add(buf2);
					if (prm1.point.Distance(prm1.line.S) <= prm1.point.Distance(prm1.line.E))
					{
						points.Add(prm1.line.S);
						points.Add(prm1.line.E);
					}
					else
					{
						points.Add(prm1.line.E);
						points.Add(prm1.line.S);
					}
				}
				else
				{
					// Same six-point layout with the roles swapped: bp lies on prm1, [1] is
					// carried onto line2, and prm2's ends close the array.
					points.Add(bp);
					Point buf3 = GetTiltToFlatProjectPoint(line2, bp);
					points.Add(buf3);
					Point buf4 = points[0];
					buf3 = Plane.Project(points[1], plane.Normal, buf4);
					points.Add(buf3);
					Point buf5 = points[1];
					buf3 = Plane.Project(points[0], plane.Normal, buf5);
					points.Add(buf3);
					if (prm2.point.Distance(prm2.line.S) <= prm2.point.Distance(prm2.line.E))
					{
						points.Add(prm2.line.S);
						points.Add(prm2.line.E);
					}
					else
					{
						points.Add(prm2.line.E);
						points.Add(prm2.line.S);
					}
				}
			}
			else if ((info.Shape == "T") ||
					(info.Shape == "V"))
			{
				// For shape V the working normal is replaced by the cross product of the two
				// segment directions. The projections below then use a normal perpendicular to
				// both segments instead of the given one.
				if (info.Shape == "V")
				{
					Point v2 = line2.Vector;
					Point temp = Point.Cross(line1.Vector, v2);
					plane.Normal = temp;
				}
				// Both segments are flattened onto the plane and intersected (l3), and l3 is stood
				// up along the normal. Cutting it against the real segments leaves l1.S on line1
				// and l1.E on line2; l1 is reused to hold those two results.
				Line l1 = default(Line), l2 = default(Line), l3 = default(Line), l4 = default(Line);
				{
					Point temp = plane.Project(line1.S);
					l1.S = temp;
					temp = plane.Project(line1.E);
					l1.E = temp;
					temp = plane.Project(line2.S);
					l2.S = temp;
					temp = plane.Project(line2.E);
					l2.E = temp;
					l1.GetCrossPoint(l2, ref l3);
					temp = l3.S + plane.Normal;
					l3.E = temp;
					line1.GetCrossPoint(l3, ref l4);
					l1.S = l4.S;
					line2.GetCrossPoint(l3, ref l4);
					l1.E = l4.S;
				}
				Point bp = new Point();
				// If line1's crossing point falls inside prm1's segment and is not near either
				// end, rev is set. prm2's end nearer that point and the crossing point start the
				// array. Otherwise prm1's nearer end and line2's crossing point are used.
				if ((prm1.line.IsOnLine(l1.S)) &&
					(!prm1.line.S.IsNear(l1.S)) &&
					(!prm1.line.E.IsNear(l1.S)))
				{
					rev = true;
					if (l1.S.Distance(prm2.line.S) < l1.S.Distance(prm2.line.E))
					{
						points.Add(prm2.line.S);
						bp = prm2.line.E;
						points.Add(l1.S);
					}
					else
					{
						points.Add(prm2.line.E);
						bp = prm2.line.S;
						points.Add(l1.S);
					}
					// v1 starts from the plane normal and is crossed twice with line2's direction.
					// points[2] and points[3] project each of the first two points with it.
					Point v2 = line2.Vector;
					Point v1 = Point.Cross(plane.Normal, v2);
					v2 = line2.Vector;
					v1 = Point.Cross(v1, v2);
					Point temp = points[1];
					temp = Plane.Project(points[0], v1, temp, plane.Normal);
					points.Add(temp);
					temp = points[0];
					temp = Plane.Project(points[1], v1, temp, plane.Normal);
					points.Add(temp);
					// pl2 and plt2 are the same unit vector from prm1.point to points[1], so the
					// two Valvavan calls differ only in the direction from prm1's start or end.
					// The result picks which end of prm1 becomes points[4], and bp, prm2's other
					// end, is last as points[5].
					temp = points[1] - prm1.line.S;
					Point pl1 = temp.UnitVector();
					temp = points[1] - prm1.point;
					Point pl2 = temp.UnitVector();
					temp = points[1] - prm1.line.E;
					Point plt1 = temp.UnitVector();
					temp = points[1] - prm1.point;
					Point plt2 = temp.UnitVector();
					if (Point.Valvavan(pl2, pl1) > Point.Valvavan(plt2, plt1))
						points.Add(prm1.line.S);
					else
						points.Add(prm1.line.E);
					points.Add(bp);
				}
				else
				{
					// Mirror of the branch above with the roles swapped and rev left unchanged. It
					// takes prm1's end nearer line1's crossing point, then l1.E on line2, then the
					// same projections and end choice made against prm2.
					if (l1.S.Distance(prm1.line.S) < l1.S.Distance(prm1.line.E))
					{
						points.Add(prm1.line.S);
						bp = prm1.line.E;
						points.Add(l1.E);
					}
					else
					{
						points.Add(prm1.line.E);
						bp = prm1.line.S;
						points.Add(l1.E);
					}
					Point v2 = line1.Vector;
					Point v1 = Point.Cross(plane.Normal, v2);
					v2 = line1.Vector;
					v1 = Point.Cross(v1, v2);
					Point temp = points[1];
					temp = Plane.Project(points[0], v1, temp, plane.Normal);
					points.Add(temp);
					temp = points[0];
					temp = Plane.Project(points[1], v1, temp, plane.Normal);
					points.Add(temp);
					temp = points[1] - prm2.line.S;
					Point pl1 = temp.UnitVector();
					temp = points[1] - prm2.point;
					Point pl2 = temp.UnitVector();
					temp = points[1] - prm2.line.E;
					Point plt1 = temp.UnitVector();
					temp = points[1] - prm2.point;
					Point plt2 = temp.UnitVector();
					if (Point.Valvavan(pl2, pl1) > Point.Valvavan(plt2, plt1))
						points.Add(prm2.line.S);
					else
						points.Add(prm2.line.E);
					points.Add(bp);
				}

			}
			else if (info.Shape == "F")
			{
				// For shape F the ends nearer each parameter's point come first as [0] and [1],
				// with ties going to E. pb collects the far ends, which are appended as [2] and
				// [3].
				PointArray pb = new PointArray();
				if (prm1.point.Distance(prm1.line.S) < prm1.point.Distance(prm1.line.E))
				{
					points.Add(prm1.line.S);
					pb.Add(prm1.line.E);
				}
				else
				{
					points.Add(prm1.line.E);
					pb.Add(prm1.line.S);
				}
				if (prm2.point.Distance(prm2.line.S) < prm2.point.Distance(prm2.line.E))
				{
					points.Add(prm2.line.S);
					pb.Add(prm2.line.E);
				}
				else
				{
					points.Add(prm2.line.E);
					pb.Add(prm2.line.S);
				}
				points.Add(pb);
			}

			// Any other shape code leaves points empty, so the caller gets a zero-length array.
			Point[] p = points.ToArray();
			return (p);
		}

		/// <summary>
		/// 指定したノードから名称が一致するパーツの親フォルダ名を取得する
		/// </summary>
		/// <param name="node">対象ノード</param>
		/// <param name="keyName">パーツ名</param>
		/// <returns>親フォルダ名</returns>
		private string RutCnt_GetPartsPath(ContainerNode node, string keyName)
		{
			// Returns an empty string when no subset is found or the key matches none of the names
			// below.
			PartsSubSet set = FindPartsSubSet(node.PartsSubSetID);
			if (set != null)
			{
                // Each recognised key name scans the subset's joints in order and returns the
                // folder ID of the first joint that gives a non-null PartsID. If none does, the
                // static PartsID default for that kind is used, so a matched key does not fall
                // through to the empty string.
                if (keyName == "ホッパー")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetDuctHopperFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetDuctHopperFolderPartsID().FolderFullID;
                }
                else if (keyName == "円形ホッパー")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetCircleDuctHopperFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetCircleDuctHopperFolderPartsID().FolderFullID;
                }
                else if (keyName == "Ｓ管")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetDuctScurveFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetDuctScurveFolderPartsID().FolderFullID;
                }
                else if (keyName == "ドン付け(ホッパー)")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetDuctBumpHopperFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetDuctBumpHopperFolderPartsID().FolderFullID;
                }
                else if (keyName == "ドン付け(角丸ホッパー)")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetDuctCubeCylinderBumpHopperFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetDuctCubeCylinderBumpHopperFolderPartsID().FolderFullID;
                }
                else if (keyName == "二方分岐(T字)")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetDuctSeparater3FolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetDuctSeparater3FolderPartsID().FolderFullID;
                }
                else if (keyName == "T字分岐")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetDuctBranch2FolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetDuctBranch2FolderPartsID().FolderFullID;
                }
                else if (keyName == "自在継ぎ金具")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetElRackFittingElbowFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }
                    }
                    return PartsID.GetElRackFittingElbowFolderPartsID().FolderFullID;
                }
                else if (keyName == "ベンドラック")
                {
                    for (int i = 0; i < set.Joints.Count; i++)
                    {
                        PartsID pid = set.Joints[i].GetElRackElbowFolderPartsID();
                        if (pid != null)
                        {
                            string result = pid.FolderFullID;
                            return result;
                        }

                    }
                    return PartsID.GetElRackElbowFolderPartsID().FolderFullID;
                }
            }
			return "";
		}

		/// <summary>
		/// ルート接続でのデフォルト長さを取得する
		/// 対象の値が最大値以上の場合は最大値を設定する
		/// </summary>
		/// <param name="value">対象の値</param>
		/// <param name="valueMax">対象の最大値</param>
		/// <returns>デフォルト長さ</returns>
		private double RutCnt_GetDefaultLength(double value, double valueMax)
		{
			// A plain cap: value below valueMax is returned as is, anything else gives valueMax.
			// Example: 300 with max 250 gives 250, 200 gives 200, and equal values give valueMax.
			double res;
			if (value < valueMax)
			{
				res = value;
			}
			else
			{
				res = valueMax;
			}
			return (res);
		}


		/// <summary>
		/// 必要に応じて配管路パラメータを削除
		/// </summary>
		/// <param name="prm">配管路パラメータ</param>
		/// <returns>true：削除した false：削除できなかった</returns>
		private bool RutCnt_DeleteRutCntParameter(RutCntParameter prm)
		{
			// A null parameter counts as not deleted.
			if (prm == null) return false;

			FacilityEntity fe = FindFacilityEntity(prm.routeNode);

			if (fe != null)
			{
				// Only route nodes whose entity is not displayed as a primitive are collapsed.
				if (!fe.IsDisplayPrimitive())
				{
					ContainerNode ne;
					// Walks from the route node, away from the edge node, to the branching node
					// and then to its main node. That node is removed only when it has fewer than
					// three links, so nodes joining three or more links are kept.
					ne = prm.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm.edgeNode);
					if (ne != null)
					{
						ne = ne.GetMainNode();
						if (ne != null)
						{
							if ((ne.ParentNodeCount + ne.BranchNodeCount) < 3)
							{
								// The notch is removed before the node is unlinked from the route
								// and edge nodes. ne then replaces prm.edgeNode so the caller
								// continues from it.
								RemoveNotch(ne);
								RemoveNode(ne, prm.routeNode);
								RemoveNode(ne, prm.edgeNode);
								prm.edgeNode = ne;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// S管接続を行う
		/// </summary>
		/// <param name="plane">ルーティング平面情報</param>
		/// <param name="info">接続情報</param>
		/// <param name="prm1">経路生成の対象パラメータ1</param>
		/// <param name="prm2">経路生成の対象パラメータ2</param>
		/// <param name="points">接続点配列</param>
		/// <param name="revBase">更新逆転ベースの有無</param>
		/// <returns>接続情報</returns>
		private ContainerNode RutCnt_ConnectSPlane(
			Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, bool revBase)
		{
			SettingsProvider sp;

			ContainerNode nin = prm1.edgeNode;
			// Both edge nodes must have fewer than two parent or branch links; otherwise nothing
			// is connected and null is returned.
			if ((nin.ParentNodeCount + nin.BranchNodeCount) < 2)
			{
				ContainerNode nup = prm2.edgeNode;
				if ((nup.ParentNodeCount + nup.BranchNodeCount) < 2)
				{
					sp = new SettingsProvider();

					ContainerNode nc = null;

					// Only Type1 and Type2 connect; any other type returns nc, which is still
					// null.
					if ((info.Type == "Type1") ||
						(info.Type == "Type2"))
					{
						// The flexible-shape connection is tried first. On success the junction
						// goes at the branching node beyond whichever route node has a flexible
						// movement, with prm2 winning when both do, or at nc when neither does.
						nc = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, points, revBase);
						if (nc != null)
						{
							ContainerNode nr = nc;
							if (prm1.routeNode.Movement.IsShapeFlexible())
							{
								nr = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm1.edgeNode);
							}
							if (prm2.routeNode.Movement.IsShapeFlexible())
							{
								nr = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm2.edgeNode);
							}
							BetweenNodeJunction(nr, 180);
						}
						else
						{
							FacilityEntity f2;
							// For this group prm1's edge node is moved onto prm2's edge origin,
							// marked for unconditional remake and trimmed before the two are
							// joined. The new node goes into prm2.edgeNode, which
							// RutCnt_DeleteRutCntParameter may then replace, and nc is read after
							// that call.
							if (info.GroupId == "Spiral.ShapeFlexibleDuct")
							{
								Point move;
								move = prm2.edgeNode.Movement.OrignPoint;
								prm1.edgeNode.Movement.Set(move);
								prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
								TrimNode(prm1.edgeNode);
								prm2.edgeNode = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);
								RutCnt_DeleteRutCntParameter(prm2);
								nc = prm2.edgeNode;
							}
							else
							{
								// Otherwise prm2's edge node moves to points[2] and both edge
								// nodes are joined at points[0]. points must therefore come from
								// RutCnt_GetConnectPoint with at least three entries.
								prm2.edgeNode.Movement.Set(points[2]);
								prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
								TrimNode(prm2.edgeNode);
								nc = ConnectContainerToNode(prm1.edgeNode, points[0], prm2.edgeNode, points[0]);

								if (nc == null)
									return null;

								// When both route nodes already hang off nc, they are linked only
								// if IsConnectRouteNode allows it. nc is then returned without the
								// size and hopper steps.
								if (info.GroupId == "ShapeFlexibleDuct.ShapeFlexibleDuct")
								{
									if ((nc.IsBranchOrParent(prm1.routeNode)) &&
										(nc.IsBranchOrParent(prm2.routeNode)))
									{
										if (IsConnectRouteNode(prm1.routeNode, prm2.routeNode))
										{
											ConnectNode(nc, prm1.routeNode, prm2.routeNode);
										}
										return nc;
									}
								}
								f2 = prm2.fEntity;
								// The size check gates the result: equal sizes reject Type2, and
								// different sizes reject Type1 for the Duct.Duct and
								// CircleDuct.CircleDuct groups. These returns come after the edge
								// node has been moved and joined, so those changes stay in place.
								bool b = prm1.fEntity.Size.IsEquals(f2.Size, FacilityItems.Size.GetSizeTable(DocumentSettings));
								if (b)
								{
									if (info.Type == "Type2")
									{
										return null;
									}
								}
								else
								{
									if ((info.GroupId == "Duct.Duct") ||
										(info.GroupId == "CircleDuct.CircleDuct"))
									{
										if (info.Type == "Type1")
										{
											return null;
										}
									}
								}
								{
									// A hopper length is stored on nc as a Length setting only
									// when the sizes differ and the computed length is not near
									// zero.
									double dd = RutCnt_GetDefaultHopperLength(info, prm1, points[0], points[1]);

									if (!Calc.IsNearZero(dd))
									{
										if (!b)
										{
											sp.set_Double("Length", dd);
											nc.WorkDuctParameter = sp;
										}
									}
								}
								if ((info.GroupId == "Duct.Duct") ||
										(info.GroupId == "CircleDuct.CircleDuct"))
								{
									// For hopper type HB in the duct groups, parts are created at
									// once. The connection counts only if the entity with nc's ID
									// is then a DuctJoint.
									if (info.HopperType == "HB")
									{
										CreateParts(0u, null, false);
										if (!(FindEntity(nc.ID) is DuctJoint))
											return null;
									}
								}
							}
						}
					}
					return nc;
				}
			}
			return null;
		}
		#endregion
	}
	#endregion
}
