/*
 * Joins the open ends of two route runs, described by prm1 and prm2, by one of several fitting
 * strategies chosen from the exact info.Type string, with info.GroupId refining some branches.
 * Both methods first check that each edge node has fewer than two parent and branch links
 * combined. Each branch does one of three things. It may merge the two edges and attach a joint
 * part path with a Length setting. It may move prm2's edge to a computed point, trim it, then
 * build intermediate nodes with CreateNode and join them with ConnectContainerToNode. Or it may
 * hand the work to a dedicated S-curve, elbow or flexible-shape helper. Branches overwrite
 * prm1.edgeNode and prm2.edgeNode as they go, and each chain of CreateNode calls starts from the
 * newest node.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility {
	public partial class Container {
		/// <summary>
		/// Returns the node produced by the chosen branch, or null when either edge is already
		/// linked twice, when info.Type matches no branch, or when a Duct.Duct pair fails its size
		/// check.
		/// </summary>
		private ContainerNode RutCnt_ConnectSHeightPPlane(Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, [MarshalAs(UnmanagedType.U1)] bool revBase) {
			// Stays null unless a branch assigns it, so a failed guard or an unknown type string
			// returns null.
			ContainerNode node = null;
			// 繋ぎ部品の接続作業用。３０度の場合。

			// ラック[0]、ダクト[1]
			if (prm1.edgeNode.ParentNodeCount + prm1.edgeNode.BranchNodeCount < 2) {
				// Together with the enclosing check on prm1, each edge node must have at most one
				// parent or branch link. For example, one parent plus one branch gives 2 and skips
				// all work.
				if (prm2.edgeNode.ParentNodeCount + prm2.edgeNode.BranchNodeCount < 2) {
					// Fresh settings object; only the Type1 and Type2 branches fill it and attach
					// it as WorkDuctParameter.
					SettingsProvider prv = new SettingsProvider();
					ContainerNode point1;
					ContainerNode node5;
					Point point2;
					ContainerNode node7;
					ContainerNode node8;
					// Dispatch uses exact string equality, so an unmatched type falls through with
					// node still null.
					if (info.Type == "Type1") {
						// 内直角接続
						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
						// Only when the merged node reports prm2's route node on its parent side
						// is its movement enabled and the node flagged for unconditional remake.
						if (node.IsParentSide(prm2.routeNode)) {
							node.Movement.Set(true);
							node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
						}
						// The part name defaults to the first literal and changes only for the
						// CircleDuct.CircleDuct group.
						string name = "ホッパー";
						if (info.GroupId == "CircleDuct.CircleDuct") {
							name = "円形ホッパー";
						}
						node.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, name));
						// The hopper length comes from prm1 and the span between points[1] and
						// points[2], and is stored under the "Length" key.
						prv.set_Double("Length", this.RutCnt_GetDefaultHopperLength(info, prm1, points[1], points[2]));
						node.WorkDuctParameter = prv;
					} else if (info.Type == "Type2") {
						// 内直角接続
						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
						// Same merge as Type1, but with the S-pipe part, no parent-side check and
						// the S-curve default length.
						node.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "Ｓ管"));
						prv.set_Double("Length", RutCnt_GetDefaultScurveLength(info, prm1, points[1], points[2]));
						node.WorkDuctParameter = prv;
					} else if (info.Type == "Type3") {
						// 接続可能な起点にノードを移動して接続
						if (info.GroupId == "Duct.Duct") {
							// Only Duct.Duct pairs are size-checked. A mismatch returns null
							// before any node is changed, and KeepAlive is still called on this
							// early exit.
							if (!prm1.fEntity.Size.IsEquals(prm2.fEntity.Size, Size.GetSizeTable(DocumentSettings))) {
								// 異なるサイズの接続はしない
								GC.KeepAlive(this);
								return null;
							}
						}
						// A new node at points[1] grows from prm1's edge, prm2's edge is joined to
						// it at the same point, and the new node, not the join result, is
						// returned.
						node = CreateNode(prm1.edgeNode, points[1]);                // 片側のパーツをパス指定で移動
						prm2.edgeNode = ConnectContainerToNode(node, points[1], prm2.edgeNode, points[1]);
						// For ElRack.ElRack pairs, both resulting edges also get the joint-fitting
						// part path.
						if (info.GroupId == "ElRack.ElRack") {
							prm1.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm1.edgeNode, "自在継ぎ金具"));
							prm2.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "自在継ぎ金具"));
						}
					}else if (info.Type == "Type4") {
						// 終点同士を接続可能な位置に移動して接続
						if (info.GroupId == "Duct.Duct") {
							if (!prm1.fEntity.Size.IsEquals(prm2.fEntity.Size, Size.GetSizeTable(DocumentSettings))) {
								// 異なるサイズの接続はしない
								GC.KeepAlive(this);
								return null;
							}
						}
						// edgePoint2 lies past points[2] along prm2's straight direction, by the
						// distance from points[0] to points[2]. For example, with direction
						// (1,0,0) and a distance of 300, it is points[2] + (300,0,0).
						point2 = this.RutCnt_GetStraightVector(points[2], prm2);
						double distance = points[0].Distance(points[2]);
						ValleLia.Math.Point point3 = point2 * distance;
						Point edgePoint2 = (points[2] + point3);
						// Spiral and flexible-duct groups get two new nodes: one at edgePoint2,
						// and a second one runLength further along the same direction, where the
						// join happens.
						if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct") {
							prm1.edgeNode = CreateNode(prm1.edgeNode, edgePoint2);                // 片側のパーツをパス指定で移動
							// Twice the first size value of prm1.fEntity[1] plus the default
							// hopper length. For example, Value1 = 200 gives 400 +
							// DefaultHopperLength.
							double runLength = prm1.fEntity[1].Size.Value1 * 2 + DuctJoint.DefaultHopperLength;
							ValleLia.Math.Point point4 = point2 * runLength;
							edgePoint2 += point4;
							node8 = CreateNode(prm1.edgeNode, edgePoint2);
							prm1.edgeNode = node8;
							// Here node is the join result itself, unlike the other Type4 path,
							// which returns the created node.
							node = ConnectContainerToNode(node8, edgePoint2, prm2.edgeNode, edgePoint2);
						} else {
							// Shape "S" selects the S bend type; any other shape falls back to
							// Horizontal. The same choice is applied to both ends.
							Container.RutCnt_Types type = info.Shape == "S" ? RutCnt_Types.S : RutCnt_Types.Horizontal;
							RutCnt_SetBendrackPath(type, info, prm1.edgeNode);

							// prm2's edge is moved, flagged and trimmed before the new node is
							// connected to it, so the join sees the trimmed run at edgePoint2.
							prm2.edgeNode.Movement.Set(edgePoint2);
							prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
							TrimNode(prm2.edgeNode);

							node = CreateNode(prm1.edgeNode, edgePoint2);                // 片側のパーツをパス指定で移動
							prm2.edgeNode = ConnectContainerToNode(node, edgePoint2, prm2.edgeNode, edgePoint2);

							Container.RutCnt_Types type2 = info.Shape == "S" ? RutCnt_Types.S : RutCnt_Types.Horizontal;
							RutCnt_SetBendrackPath(type2, info, prm2.edgeNode);
						}
					} else if (info.Type == "Type5") {
						// 終点同士を接続可能な位置に移動して接続
						if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct") {
							// Unlike Type4, the direction is sampled at points[1]. The first node
							// is placed at points[2] and the extension of runLength starts from
							// there.
							Point vector = this.RutCnt_GetStraightVector(points[1], prm2);
							prm1.edgeNode = CreateNode(prm1.edgeNode, points[2]);                // 片側のパーツをパス指定で移動
							double runLength = prm1.fEntity[1].Size.Value1 * 2 + DuctJoint.DefaultHopperLength;
							ValleLia.Math.Point point6 = vector * runLength;
							ValleLia.Math.Point point7 = points[2] + point6;
							node7 = CreateNode(prm1.edgeNode, point7);
							prm1.edgeNode = node7;
							node = ConnectContainerToNode(node7, point7, prm2.edgeNode, point7);
						} else if (info.GroupId == "Spiral.ShapeFlexibleDuct") {
							// prm1 is extended to points[2], then to the origin point of prm2's
							// movement, and joined there with the two-argument overload.
							prm1.edgeNode = CreateNode(prm1.edgeNode, points[2]);                // 片側のパーツをパス指定で移動
							Point orignPoint = prm2.edgeNode.Movement.OrignPoint;
							node = CreateNode(prm1.edgeNode, orignPoint);
							prm1.edgeNode = node;
							prm2.edgeNode = ConnectContainerToNode(node, prm2.edgeNode);
							// The parameter is deleted after prm2.edgeNode has been reassigned.
							// The returned node is read from prm2.edgeNode afterwards.
							RutCnt_DeleteRutCntParameter(prm2);
							node = prm2.edgeNode;
						} else {
							// Same sequence as the non-spiral Type4 path, but the meeting point is
							// points[2] itself, with no offset.
							Container.RutCnt_Types type;
							if (info.Shape == "S") {
								type = RutCnt_Types.S;
							} else {
								type = RutCnt_Types.Horizontal;
							}
							RutCnt_SetBendrackPath(type, info, prm1.edgeNode);

							prm2.edgeNode.Movement.Set(points[2]);
							prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
							TrimNode(prm2.edgeNode);

							node = CreateNode(prm1.edgeNode, points[2]);                        // 片側のパーツをパス指定で移動
							prm2.edgeNode = ConnectContainerToNode(node, points[2], prm2.edgeNode, points[2]);

							Container.RutCnt_Types type2;
							if (info.Shape == "S") {
								type2 = RutCnt_Types.S;
							} else {
								type2 = RutCnt_Types.Horizontal;
							}
							RutCnt_SetBendrackPath(type2, info, prm2.edgeNode);
						}
					}else if (info.Type == "Type6") {
						// 始点同士を接続可能な位置に移動して接続するタイプ

						prm2.edgeNode.Movement.Set(points[2]);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						// Trimming follows the move, so prm2's run is cut to its new end before
						// the join.
						TrimNode(prm2.edgeNode);

						// Both ends are joined at points[2], the position prm2 was moved to.
						node = ConnectContainerToNode(prm1.edgeNode, points[2], prm2.edgeNode, points[2]);

					} else if (info.Type == "Type7") {
						// 終点を接続可能な位置に移動して接続するタイプ。片側は既存のノードにくっつくだけ

						node = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);

					} else if (info.Type == "Type8") {
						// 終点を接続可能な位置に移動して接続するタイプ
						// フレキシブルシリーズのみ

						node = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, points, revBase);

						// When the flexible-shape helper produces a node, the junction is placed
						// on the branching node of a flexible route. If both routes are flexible,
						// prm2's side wins because it is checked last.
						if (node!=null) {
							ContainerNode currentNode = node;
							if (prm1.routeNode.Movement.IsShapeFlexible()) {
								currentNode = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm1.edgeNode);
							}
							if (prm2.routeNode.Movement.IsShapeFlexible()) {
								currentNode = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm2.edgeNode);
							}
							// A 180 junction is placed between the chosen node and its neighbour;
							// the same value is used in each Type8 sub-branch.
							BetweenNodeJunction(currentNode, 180);

						} else if (info.GroupId == "Spiral.ShapeFlexibleDuct") {
							Point orignPoint = prm2.edgeNode.Movement.OrignPoint;
							node = CreateNode(prm1.edgeNode, orignPoint);
							prm1.edgeNode = node;
							prm2.edgeNode = ConnectContainerToNode(node, prm2.edgeNode);
							RutCnt_DeleteRutCntParameter(prm2);
							node = prm2.edgeNode;

							BetweenNodeJunction(node, 180);

						} else {
							node = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);

							// prm2's edge takes prm1's parts subset ID before the junction, so
							// both sides of the joint share it.
							prm2.edgeNode.PartsSubSetID = prm1.edgeNode.PartsSubSetID;
							BetweenNodeJunction(prm2.edgeNode, 180);
						}

					} else if (info.Type == "Type9") {
						// 終点同士を接続可能な位置に移動して接続
						Point vector = -this.RutCnt_GetStraightVector(points[2], prm2);
						// The direction is negated, so pt1 sits runLength behind points[1]. prm1
						// then runs through pt1 to points[1], where it meets prm2.
						double runLength = prm1.fEntity[1].Size.Value1 * 2 + DuctJoint.DefaultHopperLength;
						ValleLia.Math.Point point5 = vector * runLength;
						Point pt1 = points[1] + point5;
						point1 = CreateNode(prm1.edgeNode, pt1);
						prm1.edgeNode = point1;
						node5 = CreateNode(point1, points[1]);
						prm1.edgeNode = node5;
						node = ConnectContainerToNode(node5, points[1], prm2.edgeNode, points[1]);
					}
				}
			}

			// Reached on every path except the size-mismatch returns, which call KeepAlive
			// themselves.
			GC.KeepAlive(this);
			return node;
		}
		/// <summary>
		/// Same guard and string dispatch as the method above, with a wider set of types. Several
		/// branches compute midpoints and plane projections, create one node from each edge, and
		/// pass both new nodes with the original edges to the S-curve or elbow helpers.
		/// </summary>
		private ContainerNode RutCnt_ConnectPHeight(Plane plane, RouteConnectInfo info, RutCntParameter prm1, RutCntParameter prm2, Point[] points, [MarshalAs(UnmanagedType.U1)] bool revBase) {
			// Stays null for a busy edge or an unmatched type string.
			ContainerNode node = null;
			// 繋ぎ部品の接続作業用。３０度、４５度の場合。

			// ラック[0]、ダクト[1]
			if (prm1.edgeNode.ParentNodeCount + prm1.edgeNode.BranchNodeCount < 2) {
				// Each edge node must have fewer than two parent and branch links combined, as in
				// the method above.
				if (prm2.edgeNode.ParentNodeCount + prm2.edgeNode.BranchNodeCount < 2) {
					SettingsProvider prv = new SettingsProvider();
					// Type1 and Type2 repeat the merges of the method above, without the
					// parent-side check on Type1.
					if (info.Type == "Type1") {
						// 内４５度接続
						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
						string name = "ホッパー";
						if (info.GroupId == "CircleDuct.CircleDuct") {
							name = "円形ホッパー";
						}
						node.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, name));
						prv.set_Double("Length", this.RutCnt_GetDefaultHopperLength(info, prm1, points[1], points[2]));
						node.WorkDuctParameter = prv;
					} else if (info.Type == "Type2") {
						// 内４５度接続
						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
						node.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "Ｓ管"));
						prv.set_Double("Length", RutCnt_GetDefaultScurveLength(info, prm1, points[1], points[2]));
						node.WorkDuctParameter = prv;
					} else if (info.Type == "Type3") {
						//  内４５度接続
						Point vector = prm2.line.Vector;
						// The cross product with the plane normal gives a direction perpendicular
						// to both prm2's line and the plane normal. It feeds the projection of
						// points[2] relative to points[0].
						vector = Point.Cross(plane.Normal, vector);

						Point point = Plane.Project(points[0], vector, points[2]);
						// The spiral chain is: the projected point, then points[2], then a point
						// (DefaultHopperLength + Value1) further along prm2's straight direction.
						// The size is added once here, not doubled as in the method above.
						if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct") {
							node = CreateNode(prm1.edgeNode, point);
							prm1.edgeNode = node;
							prm1.edgeNode = CreateNode(node, points[2]);
							Point point2 = this.RutCnt_GetStraightVector(points[2], prm2);
							double ductSize = prm1.fEntity[1].Size.Value1;
							point = points[2] + (point2 * (DuctJoint.DefaultHopperLength + ductSize));

							ContainerNode node3 = CreateNode(prm1.edgeNode, point);
							prm1.edgeNode = node3;
							node = ConnectContainerToNode(node3, point, prm2.edgeNode, point);

						} else {
							// prm1's edge gets the None bend type before growing to the projected
							// point. prm2 is moved, trimmed and marked Horizontal, then grows a
							// node at the same point, and the two new nodes are joined.
							RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);

							node = CreateNode(prm1.edgeNode, point);

							prm2.edgeNode.Movement.Set(points[2]);
							prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
							TrimNode(prm2.edgeNode);
							RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm2.edgeNode);

							ContainerNode node2 = CreateNode(prm2.edgeNode, point);
							prm2.edgeNode = node2;

							ContainerNode node3 = ConnectContainerToNode(node, point, node2, point);
							// The join result replaces prm2.edgeNode and is later passed to
							// RutCnt_ElBetweenNode as prm2's edge.
							prm2.edgeNode = node3;

							RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, node3);
							RutCnt_ElBetweenNode(RutCnt_Types.None, info, prm1, prm2.edgeNode, prm1.edgeNode, prm1.routeNode);
						}
					} else if (info.Type == "Type4") {
						// 終点同士を接続可能な位置に移動して接続
						ValleLia.Math.Point pt1 = Plane.Project(points[0], plane.Normal, points[2]);
						// pt1 is the projection of points[2] relative to points[0] along the plane
						// normal. It is the first stop for prm1 in both sub-branches.
						if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct") {
							var point2 = RutCnt_GetStraightVector(points[2], prm2);
							prm1.edgeNode = CreateNode(prm1.edgeNode, pt1);
							prm1.edgeNode = CreateNode(prm1.edgeNode, points[2]);
							var ductSize = prm1.fEntity[1].Size.Value1;
							pt1 = points[2] + (point2 * (DuctJoint.DefaultHopperLength + ductSize));
							ContainerNode node3 = CreateNode(prm1.edgeNode, pt1);
							prm1.edgeNode = node3;

							node = ConnectContainerToNode(node3, pt1, prm2.edgeNode, pt1);
						} else {
							RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm1.edgeNode);

							prm1.edgeNode = CreateNode(prm1.edgeNode, pt1);
							RutCnt_SetBendrackPath(RutCnt_Types.None, info, prm1.edgeNode);
							// The route node is refreshed to the first node of the new edge, and
							// RutCnt_ElBetweenNode uses it at the end of this path.
							prm1.routeNode = prm1.edgeNode.get_Node(0);
							// When pt1 already lies near points[2], no second node is created and
							// the join starts from prm1's current edge.
							if (pt1.IsNear(points[2])) {
								node = prm1.edgeNode;
							} else {
								node = CreateNode(prm1.edgeNode, points[2]);
							}
							prm2.edgeNode.Movement.Set(points[2]);
							prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
							TrimNode(prm2.edgeNode);

							node = ConnectContainerToNode(node, points[2], prm2.edgeNode, points[2]);

							RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, node);
							RutCnt_ElBetweenNode(RutCnt_Types.None, info, prm1, node, prm1.edgeNode, prm1.routeNode);
						}
					} else if (info.Type == "Type5") {
						// 終点を移動可能にしてＳ管で移動
						Point pt101 = (points[0] + points[1])/2;
						// Each end gets a node at the projection of the midpoint of points[0] and
						// points[1] taken from its own side. prm1.edgeNode and prm2.edgeNode are
						// not reassigned.
						Point edgepoint1 = Plane.Project(points[0], plane.Normal, pt101);
						ContainerNode node4 = CreateNode(prm1.edgeNode, edgepoint1);

						Point pt102 = (points[0] + points[1]) / 2;
						Point edgepoint2 = Plane.Project(points[1], plane.Normal, pt102);
						ContainerNode node5 = CreateNode(prm2.edgeNode, edgepoint2);
						node = RutCnt_ConnectScurve(plane, info, prm1.edgeNode, prm2.edgeNode, node4, node5, points);
					}else if (info.Type == "Type6") {
						// 終点を移動可能にしてフェールセーフエルボで移動
						if (info.GroupId == "ElRack.ElRack") {
							// リスクがあるのでかなり限定的な場合のみ自在つなぎ金具
							prm1.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm1.edgeNode, "自在継ぎ金具"));
							// The ElRack joint paths are set before the elbow nodes are built.
							prm2.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "自在継ぎ金具"));
						}

						// 終点を移動可能にしてフェールセーフエルボで移動
						Point pt101 = (points[0] + points[1]) / 2;
						Point edgePoint1 = Plane.Project(points[0], plane.Normal, pt101);
						ContainerNode node4 = CreateNode(prm1.edgeNode, edgePoint1);


						Point pt102 = (points[0] + points[1]) / 2;
						Point edgePoint2 = Plane.Project(points[1], plane.Normal, pt102);
						ContainerNode node5 = CreateNode(prm2.edgeNode, edgePoint2);
						node = RutCnt_ConnectElbow(plane, info, prm1.edgeNode, prm2.edgeNode, node4, node5, points);

					} else if (info.Type == "Type7") {
						// 終点を移動可能にしてＳ管で移動
						Point pt1 = Plane.Project(points[0], plane.Normal, points[2]);
						// prm2 moves from points[2] toward points[1] by offsetLength. For example,
						// points[2] = (0,0,0), points[1] = (10,0,0) and offsetLength = 150 give
						// point2 = (150,0,0).
						double offsetLength = points[0].Distance(pt1);
						Point point = points[1] - points[2];
						ValleLia.Math.Point point1 = point.UnitVector() * offsetLength;

						ValleLia.Math.Point point2 = points[2] + point1;
						prm2.edgeNode.Movement.Set(point2);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						// The midpoint and projections use the moved end point2, not points[1] as
						// in Type5.
						Point pt201 = (points[0] + point2) / 2;
						Point edgePoint1 = Plane.Project(points[0], plane.Normal, pt201);
						ContainerNode node4 = CreateNode(prm1.edgeNode, edgePoint1);

						Point pt202 = (points[0] + point2) / 2;
						Point edgePoint2 = Plane.Project(point2, plane.Normal, pt202);
						ContainerNode node5 = CreateNode(prm2.edgeNode, edgePoint2);
						node = RutCnt_ConnectScurve(plane, info, prm1.edgeNode, prm2.edgeNode, node4, node5, points);
					} else if (info.Type == "Type8") {
						// 終点を移動可能にして片曲がりエルボで接続
						Point pt = Plane.Project(points[0], plane.Normal, points[2]);
						// prm2 shifts from points[2] along the parallel vector by the distance
						// between points[0] and its projection.
						Point parallelVector = this.RutCnt_GetParallelVector(pt, prm1, prm2);
						double offsetLength = points[0].Distance(pt);

						ValleLia.Math.Point point1 = parallelVector * offsetLength;
						pt = points[2] + point1;
						prm2.edgeNode.Movement.Set(pt);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						Point pt1 = (points[0] + pt) / 2;
						Point edgePoint1 = Plane.Project(points[0], plane.Normal, pt1);

						// Each edge gets a Horizontal bend path before its node is created and
						// before the elbow helper runs.
						RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm1.edgeNode);
						ContainerNode node4 = CreateNode(prm1.edgeNode, edgePoint1);

						Point pt2 = (points[0] + pt) / 2;
						Point edgePoint2 = Plane.Project(pt, plane.Normal, pt2);
						RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm2.edgeNode);
						ContainerNode node5 = CreateNode(prm2.edgeNode, edgePoint2);
						node = RutCnt_Connect45Elbow(plane, info, prm1.edgeNode, prm2.edgeNode, node4, node5, points);
					} else if (info.Type == "Type9") {
						// 終点を移動可能にしてＳ管で移動
						Point pt = points[2];
						// Type9 moves prm2 exactly to points[2] and then builds the same midpoint
						// nodes as Type7.
						prm2.edgeNode.Movement.Set(pt);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						Point pt1 = (points[0] + pt) / 2;
						Point edgePoint1 = Plane.Project(points[0], plane.Normal, pt1);
						ContainerNode node4 = CreateNode(prm1.edgeNode, edgePoint1);

						Point pt2 = (points[0] + pt) / 2;
						Point edgePoint2 = Plane.Project(pt, plane.Normal, pt2);
						ContainerNode node5 = CreateNode(prm2.edgeNode, edgePoint2);
						node = RutCnt_ConnectScurve(plane, info, prm1.edgeNode, prm2.edgeNode, node4, node5, points);
					} else if (info.Type == "Type10") {
						// 終点を移動可能にしてフェールセーフエルボで移動
						Point pt = points[2];
						// Same geometry as Type9, but with Horizontal bend paths on both edges and
						// the elbow helper instead of the S-curve.
						prm2.edgeNode.Movement.Set(pt);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						Point pt1 = (points[0] + pt) / 2;
						Point edgePoint1 = Plane.Project(points[0], plane.Normal, pt1);
						RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm1.edgeNode);
						ContainerNode node4 = CreateNode(prm1.edgeNode, edgePoint1);

						Point pt2 = (points[0] + pt) / 2;
						Point edgePoint2 = Plane.Project(pt, plane.Normal, pt2);
						RutCnt_SetBendrackPath(RutCnt_Types.Horizontal, info, prm2.edgeNode);
						ContainerNode node5 = CreateNode(prm2.edgeNode, edgePoint2);
						node = RutCnt_Connect45Elbow(plane, info, prm1.edgeNode, prm2.edgeNode, node4, node5, points);

					} else if (info.Type == "Type11") {
						// ４５度の場合の連絡ダクト接続
						// 終点同士を接続可能な位置に移動して接続
						Point parallelVector = this.RutCnt_GetParallelVector(points[0], prm1, prm2);
						// point2 is points[2] shifted along the parallel vector by the distance
						// from points[0] to points[2].
						ValleLia.Math.Point point1 = parallelVector * points[0].Distance(points[2]);
						Point point2 = (points[2] + point1);
						if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct") {
							prm1.edgeNode = CreateNode(prm1.edgeNode, point2);
							double ductSize = prm1.fEntity[1].Size.Value1;
							ValleLia.Math.Point point3 = parallelVector * (DuctJoint.DefaultHopperLength + ductSize);
							point2 += point3;
							ContainerNode node3 = CreateNode(prm1.edgeNode, point2);
							prm1.edgeNode = node3;
							node = ConnectContainerToNode(node3, point2, prm2.edgeNode, point2);
						} else {
							// The non-spiral case adds no nodes: each edge is joined at its own
							// point, points[0] for prm1 and point2 for prm2.
							node = ConnectContainerToNode(prm1.edgeNode, points[0],
								prm2.edgeNode, point2);
						}
					} else if (info.Type == "Type12") {
						// ４５度の場合の連絡ダクト接続
						// 終点同士を接続可能な位置に移動して接続
						if (info.GroupId == "Duct.Spiral" || info.GroupId == "Duct.ShapeFlexibleDuct") {
							Point point2 = this.RutCnt_GetStraightVector(points[2], prm2);
							prm1.edgeNode = CreateNode(prm1.edgeNode, points[2]);
							double ductSize = prm1.fEntity[1].Size.Value1;
							ValleLia.Math.Point point3 = point2 * (DuctJoint.DefaultHopperLength + ductSize);
							Point edgePoint2 = points[2] + point3;
							ContainerNode node3 = CreateNode(prm1.edgeNode, edgePoint2);
							prm1.edgeNode = node3;
							node = ConnectContainerToNode(node3, edgePoint2, prm2.edgeNode, edgePoint2);
						} else {
							// Joins prm1 at points[0] and prm2 at points[2] directly.
							node = ConnectContainerToNode(prm1.edgeNode, points[0],
								prm2.edgeNode, points[2]);
						}
					} else if (info.Type == "Type13" || info.Type == "Type15") {
						// ４５度の場合の連絡ダクト接続
						// 終点を移動可能にして４５度で移動
						ValleLia.Math.Point point = new ValleLia.Math.Point();
						// Type13 and Type15 differ only in which of points[0] and points[2] is
						// projected, and in the flag passed to RutCnt_GetElbowDistance.
						if (info.Type == "Type13") {
							point = Plane.Project(points[2], plane.Normal, points[0]);
						} else {
							point = Plane.Project(points[0], plane.Normal, points[2]);
						}
						ValleLia.Math.Point point1 = this.RutCnt_GetParallelVector(point, prm1, prm2);
						double offsetLength = points[0].Distance(point);
						ValleLia.Math.Point point2 = point1 * offsetLength;
						point += point2;
						prm1.edgeNode = CreateNode(prm1.edgeNode, point);

						// The elbow setback is asked for at 45; prm1 gains one node at the offset
						// point and another one setback further.
						double elbowSetback = RutCnt_GetElbowDistance(info.Type == "Type13", 45, plane, prm1);

						ValleLia.Math.Point pt = point1 * elbowSetback;
						point += pt;
						prm1.edgeNode = CreateNode(prm1.edgeNode, point);

						// prm2's new end is points[2] moved by setback plus offset. When
						// Point.Valvavan of point1 and prm2's line vector is negative, it moves
						// DefaultScurveLength further.
						ValleLia.Math.Point point1A = point1 * (elbowSetback + offsetLength);
						Point point3 = (points[2] + point1A);

						ValleLia.Math.Point vector = prm2.line.Vector;
						if (Point.Valvavan(point1, vector) < 0) {
							point3 += point1 * DuctJoint.DefaultScurveLength;
						}
						prm2.edgeNode.Movement.Set(point3);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						// The S-pipe length here is the fixed default, not the computed S-curve
						// length used by Type2.
						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
						node.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "Ｓ管"));
						prv.set_Double("Length", DuctJoint.DefaultScurveLength);
						node.WorkDuctParameter = prv;
					} else if (info.Type == "Type14" || info.Type == "Type16") {
						// ４５度の場合の連絡ダクト接続
						// 終点を移動可能にして４５度で移動
						bool nearerEnd = false;
						// nearerEnd records whether points[2] is nearer prm2's line end than its
						// start, which sets the direction in which the offsets are applied.
						if (points[2].Distance(prm2.line.S) > points[2].Distance(prm2.line.E)) {
							nearerEnd = true;
						}

						Point point4;
						if (info.Type == "Type14") {
							point4 = Plane.Project(points[2], plane.Normal, points[0]);
						} else {
							point4 = Plane.Project(points[0], plane.Normal, points[2]);
						}
						prm1.edgeNode = CreateNode(prm1.edgeNode, point4);

						// Same as the Type13 family, but the setback is taken at 90 and the
						// offsets run along prm2's line vector.
						double dis = RutCnt_GetElbowDistance(info.Type == "Type14", 90, plane,prm1);

						if (nearerEnd) {
							ValleLia.Math.Point point = -prm2.line.Vector * dis;
							point4 += point;
						} else {
							ValleLia.Math.Point point = prm2.line.Vector * dis;
							point4 += point;
						}
						prm1.edgeNode = CreateNode(prm1.edgeNode, point4);

						ValleLia.Math.Point pt = new ValleLia.Math.Point();
						if (nearerEnd) {
							// The offsets are asymmetric. With dis = 100, DefaultScurveLength =
							// 300 and line vector (1,0,0), nearerEnd gives points[2] - (400,0,0);
							// otherwise points[2] + (100,0,0).
							ValleLia.Math.Point point1 = -(prm2.line.Vector * (DuctJoint.DefaultScurveLength + dis));
							pt = points[2] + point1;
						} else {
							ValleLia.Math.Point point1 = prm2.line.Vector * dis;
							pt = points[2] + point1;
						}
						prm2.edgeNode.Movement.Set(pt);
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
						node.SetWorkPath(RutCnt_GetPartsPath(prm2.edgeNode, "Ｓ管"));
						prv.set_Double("Length", DuctJoint.DefaultScurveLength);
						node.WorkDuctParameter = prv;

					} else if (info.Type == "Type17") {
						// 終点同士を接続可能な位置に移動して接続
						prm2.edgeNode.Movement.Set(points[2]);
						// Type17 moves and trims prm2 and then merges, without setting a part path
						// or length.
						prm2.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(prm2.edgeNode);

						node = RutCnt_UnionNode(prm1.edgeNode, prm2.edgeNode);
					} else if (info.Type == "Type18") {
						// Type18 joins the two edges as they are, with no move.
						node = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);
					} else if (info.Type == "Type19") {
						// 終点を接続可能な位置に移動して接続するタイプ
						// フレキシブルシリーズのみ
						node = RutCnt_ConnectShapeFlexible(plane, info, prm1, prm2, points, revBase);

						// Mirrors the Type8 handling of the method above: helper result first,
						// then the Spiral.ShapeFlexibleDuct fallback, then a plain join.
						if (node != null) {
							ContainerNode currentNode = node;
							if (prm1.routeNode.Movement.IsShapeFlexible()) {
								currentNode = prm1.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm1.edgeNode);
							}
							if (prm2.routeNode.Movement.IsShapeFlexible()) {
								currentNode = prm2.routeNode.GetNodeToBranchingNodeOfOtherNodeSide(prm2.edgeNode);
							}
							BetweenNodeJunction(currentNode, 180);

						} else if (info.GroupId == "Spiral.ShapeFlexibleDuct") {
							Point orignPoint = prm2.edgeNode.Movement.OrignPoint;
							node = CreateNode(prm1.edgeNode, orignPoint);
							prm1.edgeNode = node;
							prm2.edgeNode = ConnectContainerToNode(node, prm2.edgeNode);
							RutCnt_DeleteRutCntParameter(prm2);
							node = prm2.edgeNode;

							BetweenNodeJunction(node, 180);

						} else {
							node = ConnectContainerToNode(prm1.edgeNode, prm2.edgeNode);

							prm2.edgeNode.PartsSubSetID = prm1.edgeNode.PartsSubSetID;
							BetweenNodeJunction(prm2.edgeNode, 180);
						}
					} else if (info.Type == "Type20") {
						// ハット中心にダクトがあるタイプ
						Point vector = -this.RutCnt_GetStraightVector(points[2], prm2);
						// Type20 repeats Type9 of the method above: prm1 runs from runLength
						// behind points[1] to points[1] and joins prm2 there.
						double runLength = prm1.fEntity[1].Size.Value1 * 2 + DuctJoint.DefaultHopperLength;
						ValleLia.Math.Point point = vector * runLength;
						Point point2 = points[1] + point;

						prm1.edgeNode = CreateNode(prm1.edgeNode, point2);
						ContainerNode node3 = CreateNode(prm1.edgeNode, points[1]);
						prm1.edgeNode = node3;
						node = ConnectContainerToNode(node3, points[1], prm2.edgeNode, points[1]);
					}
				}
			}

			// Every path of this method reaches this single exit.
			GC.KeepAlive(this);
			return node;
		}

	}

}
