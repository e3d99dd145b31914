/*
 * Rearranges a container's node graph after nodes move, mainly around junctions and wedges.
 * RemoveNodesforMaximumMainRoute cuts a downstream chain to a maximum main-route length and can
 * shift what remains onto a parallel junction item. UnionNode merges two nodes into one.
 * ReplaceOrignPointAndRecoverRoute re-places a node's origin and sends it down one of three paths:
 * module nodes are realigned in place, wedge nodes go to ReplaceOrignPointAndRecoverRouteToWedge,
 * and other changeable nodes go to ReplaceOrignPointAndRecoverRouteToNode. Nodes that none of
 * these recover go to ReplaceOrignPointAndRecoverRouteToJunction. The methods pass work to later
 * passes through node work flags and return the nodes they create.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using db = ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	// --- Junctionの分岐位置合わせ
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Takes the nodes from the last entry of list away from the second-to-last entry and cuts
		/// them where the maximum main-route length is reached. If witem is parallel to the last
		/// segment and points against it, the kept nodes are shifted onto witem. Returns true only
		/// when that shift happens. list needs at least two entries.
		/// </summary>
		private bool RemoveNodesforMaximumMainRoute(List<ContainerNode> list, ChainedItem witem, Viewport viewport, bool isJunction)
		{
			bool returnValue = false;
			List<ContainerNode> nodes = list[(list.Count - 1)].GetNodes_BentnessNodeOfOtherNodeSide(list[(list.Count - 2)]);
			// n is the split index. The block runs only when n lies strictly inside the chain, so
			// a chain within the limit (n of 0 or Count) is left alone and false is returned.
			int n = GetDivideNodesIndexByLength(nodes, GetMaximumMainRouteLength(), viewport, true, true);
			if (n > 0 && n < nodes.Count)
			{
				// 縦引き配管の前の品物を探す。
				int r = -1;
				int i = n;
				if (n < nodes.Count)
				{
					// Scans forward from the split point. r records the last route node passed.
					// The scan passes over non-main nodes and turnable S-shaped main nodes, and
					// stops at the first other main node.
					for (; i < nodes.Count; ++i)
					{
						if (nodes[i].IsRoute())
						{
							// 縦引き配管があるとき。
							r = i;
							continue;
						}
						else if (nodes[i].IsMainNode())
						{
							if ((nodes[i].IsShapeS() == false)
								|| ((nodes[i].Movement.CanTurn() == false)))
							{
								// 品物を見つけたとき。
								break;
							}
						}
					}
					// If no stopping item was found, i equals Count and n stays at the split
					// index.
					if (i < nodes.Count)
					{
						n = i;
					}
					if (r >= 0)
					{
						// 縦引き配管があったとき。
						if ((nodes[n].Movement.CanChangeParts() == false) || (nodes[n].Movement.CanTurn() == false)
							|| (nodes[n].ParentNodeCount + nodes[n].BranchNodeCount == 1)
							|| ((nodes[n].IsShapeT() == true) && (GetRouteNode_ParalleVector(nodes[n], nodes[r]) != null)))
						{
							int k = n - 1;
							while ((k >= 0) && (nodes[k].IsRoute() || !nodes[k].IsMainNode() || !nodes[k].IsShapeL()))
							{
								--k;
							}
							if (k >= 0)
							{
								// シェイプLを見つけたとき。
								n = k;
							}
						}
					}
				}

				// n番目より後を削除
				if (n < nodes.Count - 1)
				{
					// Drops every entry after n so that nodes[n] becomes the last. For example,
					// with 10 nodes and n = 6, indexes 9, 8 and 7 are removed, leaving 7.
					do
					{
						nodes.RemoveAt(nodes.Count - 1);
					}
					while (n < (nodes.Count - 1));
				}

				// At least two nodes are needed to form a segment for the steps below.
				if ((nodes != null) && (1 < nodes.Count))
				{
					RemoveNodeByVerticalRoute(nodes, viewport);

					// 最後のDividListが、連続するのは避ける。
					List<ContainerNode> groups = DivideNodesByLength(nodes, GetMaximumMainRouteLength(), viewport);
					// After regrouping by length, list's last entry is replaced by the RemoveNodes
					// result when the first group is that entry and the last group is not.
					if ((groups != null) && (0 < groups.Count))
					{
						// 前回の最下流を保存。
						if (groups[(groups.Count - 1)] != list[(list.Count - 1)])
						{
							if (groups[0] == list[(list.Count - 1)])
							{
								list[(list.Count - 1)] = RemoveNodes(groups);
							}
						}
					}

					byte nUnconditional;

					// A junction, or a witem with positive No, is checked with the unconditional
					// flag set. Otherwise the flag is clear.
					if (isJunction || witem.No > 0)
					{
						// ユニオン・字接続
						nUnconditional = 1;
					}
					else
					{
						// 最下流配管
						nUnconditional = 0;
					}
					Point dir = list[(list.Count - 1)].Movement.Vector;
					// The tilt tolerance comes from application settings and defaults to 2.0 when
					// the key is absent.
					string path = "StaticSettings.Facility.TiltMax";
					returnValue = witem.IsParallel_JunctionItem(dir, ValleLia.Application.Settings.GetDouble(path, 2.0), nUnconditional != 0);
					if (returnValue == true)
					{
						// --- 予算外、隣の分岐に落ちる。
						returnValue = false;

						Point pte = GetRouteNodeVector(list[(list.Count - 2)], list[(list.Count - 1)]);
						// Continues only when the last segment's direction has a positive
						// component along witem.Vector.
						if (pte.ComponentsOfVector(witem.Vector) > 0.0)
						{
							// --- 反対向きのとき。
							ContainerNode first = null;
							// Scans backward and keeps the route node nearest the end. The loop
							// breaks on the iteration after first is set.
							for (int i2 = (nodes.Count - 1); i2 >= 0; --i2)
							{
								if (first != null)
								{
									break;
								}
								if (nodes[i2].IsRoute() == true)
								{
									first = nodes[i2];
								}
							}
							if (first != null)
							{
								ContainerNode second = GetRouteNode_OtherRouteNode(nodes[(nodes.Count - 1)], nodes);
								// Without a viewport, the sight axis is the Z vector. If the other
								// route's direction is parallel to the sight axis, nothing is
								// moved.
								Point sightAxis = Point.ZVector;
								if (viewport != null)
								{
									sightAxis = viewport.Normal;
								}
								bool isSightParallel = false;
								if (second != null)
								{
									Point pt2 = second.Movement.Vector;
									isSightParallel = sightAxis.IsParallel(pt2);
								}

								if (isSightParallel == false)
								{
									returnValue = true;
									TrimNode(list[(0)]);
									Point vectorItem = GetRouteNodePoint(list[(list.Count - 2)], list[(list.Count - 1)]);

									// --- witemが、分岐先に向かって、nodes[nodes.Count-1]を、vectorItem方向に移動したベクトルを取得し、移動する。
									Point move = witem.Project(vectorItem) - vectorItem;

									MoveNode(nodes, move);
									SetOrignPoint(nodes[(nodes.Count - 1)]);
									TrimNode(nodes[(nodes.Count - 1)]);
									// The reverse offset keeps only its Z part. When a second
									// route exists, that Z is replaced by GetUpDownHeight. The
									// result is then applied node by node from the end backward.
									move = -move;
									move.X = 0.0;
									move.Y = 0.0;	// --- 段数の増減は、現状の位置に置いてきた。
									if (second != null)
									{
										move.Z = GetUpDownHeight(second, nodes[(nodes.Count - 1)], first);
									}

									int index = nodes.Count - 1;
									if (index >= 0)
									{
										// j stays at index + 1, so j < Count fails only on the
										// first pass. The last node never stops the walk. The walk
										// stops at the first earlier route parallel to the sight
										// axis, and that node and all nodes before it stay
										// unmoved.
										int j = index + 1;
										bool stopped = false;
										do
										{
											if (nodes[index].IsRoute())
											{
												Point vector = nodes[index].Movement.Vector;
												if (sightAxis.IsParallel(vector) && (j < nodes.Count))
												{
													stopped = true;
													break;
												}
											}
											MoveNode(nodes[index], move);
											--index;
											--j;
										}
										while (index >= 0);
										if (stopped == true)
										{
											// index + 1 is the last node that moved. Its main node
											// gets its origin reset and is trimmed.
											ContainerNode root = nodes[(index + 1)].GetMainNode();
											SetOrignPoint(root);
											TrimNode(root);
										}
									}

									SetOrignPoint(nodes[(nodes.Count - 1)]);
									TrimNode(nodes[(nodes.Count - 1)]);
								}
							}
						}
					}
				}
			}

			// Keeps this container reachable until the method returns.
			GC.KeepAlive(this);
			return returnValue;
		}
		/// <summary>
		/// Merges the nodes and resets the kept node's origin.
		/// </summary>
		private ContainerNode UnionNode(ContainerNode targetNode0, ContainerNode targetNode1)
		{
			return UnionNode(targetNode0, targetNode1, true);
		}
		/// <summary>
		/// Returns null when either node is null, both are the same node, or both are junctions.
		/// Otherwise keeps one node, moves the other's connections onto it, deletes the other, and
		/// returns the kept node.
		/// </summary>
		private ContainerNode UnionNode(ContainerNode targetNode0, ContainerNode targetNode1, bool setOrignPoint)
		{
			if ((targetNode0 != null) && (targetNode1 != null) && (targetNode0 != targetNode1))
			{
				if ((targetNode0.Movement.IsJunction() == true) && (targetNode1.Movement.IsJunction() == true))
				{
					GC.KeepAlive(this);
					return null;
				}

				// targetNode0 is kept by default. The branches below choose a swap or keep the
				// default, in order. A swap happens when node1 has an ID and fewer than two links
				// while node0 is an ID-less end. A swap also happens when node1 is a junction,
				// when node0 is an end and node1 has more links, or when only node1 has a parent.
				ContainerNode nodeSrc = targetNode0;	// 残すNode
				ContainerNode nodeDist = targetNode1;	// 削除するNode

					// ---
					if((targetNode0.ParentNodeCount + targetNode0.BranchNodeCount < 2) && (targetNode0.ID != 0) 
						&& (targetNode1.ParentNodeCount + targetNode1.BranchNodeCount == 1) && (targetNode1.ID == 0)){
					}else if((targetNode1.ParentNodeCount + targetNode1.BranchNodeCount < 2) && (targetNode1.ID != 0) 
						&& (targetNode0.ParentNodeCount + targetNode0.BranchNodeCount == 1) && (targetNode0.ID == 0)){
							nodeSrc = targetNode1;
							nodeDist = targetNode0;
					}else if(targetNode1.Movement.IsJunction()){
							nodeSrc = targetNode1;
							nodeDist = targetNode0;
					}else if(targetNode0.Movement.IsJunction()){
							// --- チェーンメーカー用。
					}else if(targetNode0.ParentNodeCount + targetNode0.BranchNodeCount == 1 
						&& targetNode1.ParentNodeCount + targetNode1.BranchNodeCount > 1){
							nodeSrc = targetNode1;
							nodeDist = targetNode0;
							// The deleted node's ID passes to the kept node when the kept node has
							// none. The deleted node's ID is then cleared.
							if(targetNode0.ID != 0 && targetNode1.ID == 0){
								targetNode1.ID = targetNode0.ID;
								targetNode0.ID = 0;
							}
					}else if(targetNode1.ParentNodeCount + targetNode1.BranchNodeCount == 1 
						&& targetNode0.ParentNodeCount + targetNode0.BranchNodeCount > 1){
					}else if(targetNode0.Parent == null && targetNode1.Parent != null){
							nodeSrc = targetNode1;
							nodeDist = targetNode0;
							if (targetNode0.ID != 0 && targetNode1.ID == 0)
							{
								targetNode1.ID = targetNode0.ID;
								targetNode0.ID = 0;
							}
					}
				if (nodeSrc != null & nodeDist != null)
				{
					// If the kept node is an ID-less proxy end attached to a route, it becomes a
					// plain Node.
					EdgeProxyToNode(nodeSrc);
					RemoveNotch(nodeDist);				// コンパス用

					// 削除するNode表示削除。
					DeleteEntity(nodeDist);

					ContainerNode cnodeTree = null;
					int i = 0;
					// Each neighbour of the deleted node is unhooked from it. If the kept node has
					// no parent but the neighbour does, the kept node hangs under that neighbour.
					// Otherwise the neighbour becomes a branch of the kept node.
					if (0 < nodeDist.ParentNodeCount + nodeDist.BranchNodeCount)
					{
						do 
						{
							cnodeTree = nodeDist.get_Node(i);

							cnodeTree.ReplaceOfNodeSide(nodeDist, null);
							if (nodeSrc.Parent == null && cnodeTree.Parent != null)
							{
								cnodeTree.AddBranch(nodeSrc);
							}
							else
							{
								nodeSrc.AddBranch(cnodeTree);
							}

							++i;
						} while(i < nodeDist.ParentNodeCount + nodeDist.BranchNodeCount);
					}

					PartsSubSetCheck(nodeSrc);
					// If the deleted node was the container root, the root becomes the last
					// neighbour handled. This is null when the deleted node had no links.
					if (object.ReferenceEquals(nodeDist, Nodes) == true)
					{
						Nodes = cnodeTree;		// ルート変更
					}

					if (setOrignPoint == true)
					{
						// The kept node is trimmed both before and after its origin is reset.
						TrimNode(nodeSrc);
						SetOrignPoint(nodeSrc, false, true);
						TrimNode(nodeSrc);
					}

					return nodeSrc;	// 残すNode
				}
			}
			return null;
		}
		/// <summary>
		/// Converts an ID-less proxy node with one link to a route into an ordinary Node movement.
		/// </summary>
		private void EdgeProxyToNode(ContainerNode node)
		{
			if ((node != null) && (node.Movement.IsProxy() == true) && (node.ParentNodeCount + node.BranchNodeCount == 1) && (node.ID == 0) && (node.get_Node(0).Movement.IsRoute() == true))
			{
				SetMovement(node, "Node");
			}
		}
		/// <summary>
		/// Works on the main node of targetNode. Returns null for a null target, or for a wedge
		/// whose parent route has a different module ID. Otherwise returns the nodes produced by
		/// the path taken, which may be an empty list.
		/// </summary>
		private List<ContainerNode> ReplaceOrignPointAndRecoverRoute(ContainerNode targetNode, PointArray points, Point drop, Viewport viewport, bool turnFlag, bool standAlone, bool addRoute, double addRouteAngle, bool lockedFlange)
		{
			if (targetNode == null)
			{
				return null;
			}

			ContainerNode cnode = targetNode.GetMainNode();
			// A main node in the none or remake state is flagged for origin rebuilding.
			if (cnode.IsNone() == true || cnode.IsRemake() == true)
			{
				cnode.FlagOr = ContainerNode.WorkFlag.RemakePoint;
			}

			List<ContainerNode> listJunction = new List<ContainerNode>();
			List<ContainerNode> listWedge = new List<ContainerNode>();
			bool moduleHandled = false;
			bool recovered = false;

			if (cnode.Movement.CanChangeParts())
			{
				// This amounts to CanTurn or turnFlag.
				if (cnode.Movement.CanTurn() || ((cnode.Movement.CanTurn() == false) && (turnFlag == true)))
				{
					if (standAlone == false)
					{
						if (IsModuleNodeAndRouteNode(cnode) == true)
						{
							// Module nodes are realigned in place. moduleHandled skips the forced
							// notch move later. recovered stays false, so junction recovery still
							// runs.
							moduleHandled = true;
							if (cnode.IsWedgeNode() == true)
							{
								ContainerNode cnodeRoute = cnode.GetWedgeParentRouteNode();
								if (IsSameModuleIDNode(cnodeRoute, cnode) == false)
								{
									return null;
								}
							}
							else
							{
								List<ContainerNode> ListBranch = null;
								List<ContainerNode> ListBack = null;
								List<ContainerNode> ListBetween = null;
								List<ContainerNode> ListBentness = null;
								ListBranch = new List<ContainerNode>();
								ListBack = new List<ContainerNode>();
								ListBetween = new List<ContainerNode>();
								ListBentness = new List<ContainerNode>();
								// The alignment info is saved, and whatever
								// GetRouteAndHeightAdjust leaves in it is overwritten by the saved
								// value.
								PartsAlignmentInfo partsAlignmentInfo = cnode.Movement.PartsAlignmentInfo;
								GetRouteAndHeightAdjust(cnode, points, drop, viewport, ref ListBranch, ref ListBack, ref ListBetween, ref ListBentness);
								cnode.Movement.Set(partsAlignmentInfo);

								MoveNotchNodeToMainNode(cnode);

								if (IsModuleNode(cnode) == false)
								{
									// --- コーナー
									Point move;
									// --- Root+正Notch+逆Notch
									if(cnode.IsShapeS() == false){
										// For a non-S corner, the shift is taken from the module
										// origin. If that shift is near zero, it comes from
										// SetOrignPoint instead, and the old origin is restored so
										// that only the shift is applied. The shift is applied to
										// the node and its surrounding notches together.
										move = GetModuleOrignPoint(cnode);
										if(move.IsNear() == true){
											Point ptt = cnode.Movement.OrignPoint;
											SetOrignPoint(cnode);
											move = cnode.Movement.OrignPoint - ptt;
											cnode.Movement.Set(ptt);
										}
										if (move.IsNear() == false)
										{
											List<ContainerNode> listNotch = cnode.GetAroundNotchNodes();
											listNotch.Add(cnode);
											MoveNode(listNotch, move);
											TrimNode(cnode);
										}
									}
									// --- Root+Notch+正Route
									if (IsBoundaryModuleNode(cnode, false) == true)
									{
										// For a boundary module, each module route end is set
										// back. A node under a remake move takes its route's
										// offset at once. Otherwise the last non-zero offset wins.
										move = default(Point);
										bool temp = false;
										for (int i = 0; i < cnode.ParentNodeCount + cnode.BranchNodeCount; i++)
										{
											List<ContainerNode> listRoute = cnode.GetNodesToRouteNode(i);
											if (listRoute != null)
											{
												if ((listRoute.Count > 1) && (IsModuleRouteNode(listRoute[listRoute.Count - 1]) == true))
												{
													Point mv = default(Point);
													SetBackModuleRouteNode(listRoute[listRoute.Count - 1], listRoute[listRoute.Count - 2], false, ref mv, ref temp);
													if (cnode.IsOnRemakeMove_AroundRouteNode() == true)
													{
														move = mv;
														break;
													}
													if (mv.IsNear() == false)
													{
														move = mv;
													}
												}
											}
										}
										if (move.IsNear() == false)
										{
											List<ContainerNode> listNotch = cnode.GetAroundNotchNodes();
											listNotch.Add(cnode);
											MoveNode(listNotch, move);
											TrimNode(cnode);
										}
									}
								}
								else
								{
									// The first route ending in the same module ID whose set-back
									// offset is non-zero moves the node and its notches. Later
									// routes are ignored.
									for (int i = 0; i < cnode.ParentNodeCount + cnode.BranchNodeCount; i++)
									{
										List<ContainerNode> listRoute = cnode.GetNodesToRouteNode(i);
										if (listRoute != null)
										{
											if ((listRoute.Count > 1) && (IsSameModuleIDNode(listRoute[listRoute.Count - 1], listRoute[0]) == true))
											{
												Point move = default(Point);
												SetBackModuleRouteNode(listRoute[listRoute.Count - 1], listRoute[listRoute.Count - 2], false, ref move);
												if (move.IsNear() == false)
												{
													List<ContainerNode> listNotch = cnode.GetAroundNotchNodes();
													listNotch.Add(cnode);
													MoveNode(listNotch, move);
													TrimNode(cnode);
													break;
												}
											}
										}
									}
								}
							}
						}
						else if (IsWedgeNode(cnode) == true)
						{
							recovered = true;
							listWedge.Add(cnode);
							SetWorkFlagToRemakeReallocate(cnode);
							// The wedge path creates nodes, then may rotate the wedge toward the
							// clicked extension angle.
							listJunction = ReplaceOrignPointAndRecoverRouteToWedge(cnode, points, drop, addRoute);
							if (0 < listJunction.Count && addRoute == true)
							{
								// Rotation happens only when the angle is above zero and at most
								// 80 degrees. The parent route must also not be a rectangular
								// duct.
								double ang = System.Math.Abs(addRouteAngle);
								// --- 鈍角、鋭角、到達不能のときは何もしない。
								if ((80.0 < ang || ValleLia.Math.Calc.IsNearZero(ang) == true) == false)
								{
									// --- クリック時の延長配管～Wedge～Route
									ContainerNode cnodeRoute = cnode.GetWedgeParentRouteNode();
									ChainedItem citemRoute = GetChainedItem(cnodeRoute);
									ContainerNode cnodeWedgeRoute = null;
									if (citemRoute != null && citemRoute.Size.IsRectDuctType() == false)
									{
										cnodeWedgeRoute = cnode.GetWedgeBranchRouteNode();
									}
									if (cnodeWedgeRoute != null)
									{
										ContainerNode cnodeBranch = cnodeWedgeRoute.GetNodeToBranchingNodeOfOtherNodeSide(cnode);
										if(cnodeBranch != null){
											cnodeBranch = cnodeBranch.GetMainNode();
										}
										if (cnodeBranch != null)
										{
											Point pt = cnode.Movement.OrignPoint;
											Line line = cnodeRoute.Movement.GetLine();
											Point pt1 = line.Project(pt);
											// Rotates the wedge, its branch route and the branch's
											// main node about the wedge origin's projection on the
											// parent route line. The rotation is about the branch
											// normal by 90 - ang. For example, ang = 30 gives 60
											// degrees.
											Matrix mt = Matrix.RotationV(cnodeBranch.Movement.Normal, 90.0 - ang);
											RotateNode(cnode, pt1, mt);
											RotateNode(cnodeWedgeRoute, pt1, mt);
											RotateNode(cnodeBranch, pt1, mt);
											SetOrignPoint(cnodeBranch);
											TrimNode(cnodeBranch);
										}
									}
								}
							}
						}
						else
						{
							recovered = true;
							// For other nodes, the wedges along the node's routes are collected so
							// they can be transferred afterward.
							listWedge = GetWedgeList(this.GetRouteNodes(cnode));
							listJunction = ReplaceOrignPointAndRecoverRouteToNode(cnode, points, drop, viewport, addRoute, addRouteAngle, lockedFlange);
						}
					}
				}
			}

			if (recovered == false)
			{
				if ((moduleHandled == false) && (IsModuleNodeAndRouteNode(cnode) == true))
				{
					// --- モジュールノードのときの強制移動
					MoveNotchNodeToMainNode(cnode);
				}

				// --- 機器＊ライン、同一グループ直線上の移動用
				// --- Junction
				if (CanMoveAlongRouteJunction(cnode) == true && turnFlag == true)
				{
					// --- ベースプレートをクリックしてオリジン点を合わせるとき、同一直線ライン上ならオリジン点を移動する
					// --- このガードがないと、エルボで、Vectorが確定していないとき、点が移動されてしまう。
					Line line = cnode.GetRouteNode(0).Movement.GetUpperVectorLine();	// Vectorにヌケ対策。
					Point org = cnode.Movement.OrignPoint;
					Point pt2 = GetOnLinePointForViewport(org, line, viewport);
					if (pt2.IsNear(cnode.Movement.OrignPoint) == false)
					{
						// --- オリジンから見て視線方向のベクトルで移動する
						Point mv = pt2 - cnode.Movement.OrignPoint;
						MoveNode(cnode, mv);
						TrimNode_Junction(cnode, null, true);
					}
				}
				listJunction = ReplaceOrignPointAndRecoverRouteToJunction(cnode, drop, viewport, addRouteAngle);
			}

			// Every collected wedge is transferred after recovery, whichever path ran.
			if (listWedge != null && listWedge.Count > 0)
			{
				for (int i1 = 0; i1 < listWedge.Count; i1++)
				{
					WedgeTransfer(listWedge[i1]);
				}
			}

			GC.KeepAlive(this);
			return listJunction;
		}

		/// <summary>
		/// IsOnRouteWedge fills the wedge origin, target points and branch node, and returns a
		/// mode: 1, 0 or negative. Nothing is done when no branch is found. The returned list holds
		/// nodes created for the wedge.
		/// </summary>
		private List<ContainerNode> ReplaceOrignPointAndRecoverRouteToWedge(ContainerNode node, PointArray points, Point drop, bool addRoute)
		{
			List<ContainerNode> list = new List<ContainerNode>();

			node.FlagOr = ContainerNode.WorkFlag.RemakePoint;

			ChainedItem pFrom0ro1to0 = null;
			ContainerNode cnodeBranch = null;
			Point ptOrign = new Point(0.0, 0.0, 0.0);
			Point ptTo0 = new Point(0.0, 0.0, 0.0);
			Point ptTo1 = new Point(0.0, 0.0, 0.0);
			int onRoute = IsOnRouteWedge(node, addRoute, ref ptOrign, ref ptTo0, ref ptTo1, ref cnodeBranch, ref pFrom0ro1to0);
			if (cnodeBranch != null)
			{
				node.Movement.Set(ptOrign);
				List<ContainerNode> listWedgeRoute = new List<ContainerNode>();
				listWedgeRoute.Add(node);
				listWedgeRoute.Add(cnodeBranch);

				ChainedItem citem;
				// Mode 1 places the branch item at ptTo0, pointing along ptTo1. A rectangular-duct
				// source item also shifts it by that item's side-point offset.
				if (onRoute == 1)
				{
					// --- Wedgeの向きを枝配管の向きに延長する。
					citem = GetChainedItem(cnodeBranch);
					if (citem != null)
					{
						citem.Point = ptTo0;
						if(pFrom0ro1to0 != null)
						{
							Size szTemp = pFrom0ro1to0.Size;
							if(szTemp != null && szTemp.IsRectDuctCategory() == true)
							{
								// --- キャビネット等の箱の位置調整。
								Point movTemp = pFrom0ro1to0.GetSidePoint(ptTo1) - pFrom0ro1to0.Point;
								citem.Point += movTemp;
							}
						}
						citem.Vector = ptTo1;
					}
				}
				else
				{
					// Other modes build the item from the wedge and branch pair. It takes the
					// branch's out size and, unless the branch is flexible, the wedge-to-branch
					// direction.
					citem = GetChainedItem(listWedgeRoute, true);
					// --- 箱
					if (citem != null && citem.Size != null)
					{
						citem.Size.Copy(GetOutSize(cnodeBranch));
						if(IsShapeFlexibleRoute(cnodeBranch) == false)
						{
							citem.Vector = node.GetVectorOfRouteNodeSide(cnodeBranch);
						}
					}
				}

				// -- ダクトの状態チェック
				ContainerNode first = null;
				// Runs when there is an item and either mode 1 has a branch not parallel to the
				// item, or the mode is negative.
				if ((citem != null) && (((cnodeBranch.Movement.Vector.IsParallel(citem.Vector) == false) && (onRoute == 1)) || (onRoute < 0)))
				{
					if (points != null && points.Count > 0)
					{
						// The first drag offset is kept only if the shifted item then overlaps
						// pFrom0ro1to0.
						citem.Point += points[(0)];
						if (citem.IsLapOver_Part(pFrom0ro1to0, 0.0) == false)
						{
							citem.Point -= points[(0)];
						}
					}
					List<ContainerNode> listRoute = cnodeBranch.GetNodesToMainNodeOfOtherNodeSide(node);
					if (listRoute != null && listRoute.Count > 1)
					{
						listRoute.Reverse();
						ChainedItem citemNext = GetChainedItem(listRoute);
						if (citemNext != null && citemNext.Size != null)
						{
							citemNext.Size.Copy(citem.Size);
						}
						if (cnodeBranch.Movement.IsShapeFlexible() == true)
						{
							// A flexible branch gets between nodes. The result is not used as
							// first when it already belongs to the route.
							first = BetweenNode(node, citem, listRoute, citemNext);
							if (listRoute.Contains(first) == true)
							{
								first = null;
							}
						}
						else
						{
							if (citemNext == null || IsCreateCommand() == false)
							{
								citemNext = GetChainedItem(listWedgeRoute[(listWedgeRoute.Count - 1)]);
							}
							if (citemNext != null)
							{
								// The branch is moved so its line passes through the next item's
								// point. If that point is off the item's line, between nodes are
								// inserted at the branch line's middle, and the last one becomes
								// first.
								Line lineBranch = listWedgeRoute[(listWedgeRoute.Count - 1)].Movement.GetLine();
								Point move = citemNext.Point - lineBranch.Project(citemNext.Point);
								MoveNode(listWedgeRoute[(listWedgeRoute.Count - 1)], move);
								move = citem.Project(citemNext.Point) - citemNext.Point;
								if (move.IsNear() == false)
								{
									Line lineMiddle = listWedgeRoute[(listWedgeRoute.Count - 1)].Movement.GetLine();
									list = BetweenNode(listWedgeRoute, lineMiddle.Middle, move, citem, 90.0, true);
									if (list != null && list.Count > 0)
									{
										first = list[(list.Count - 1)];
									}
								}
							}
						}
					}
				}
				else if (onRoute == 0)
				{
					// --- 角度が合わないとき。
					ContainerNode cone0 = node.GetWedgeParentRouteNode();
					ChainedItem citemParent = GetChainedItem(cone0);

					if (cone0 != null && citemParent != null && IsHeightAdjust(drop) == true && citemParent.Size.IsRectDuctType() == false 
						&& CanTilt(cone0) == true && CanTilt(cnodeBranch) == true)
					{
						// --- 着脱可能のとき。
						double zOut = ptOrign.Z - ptTo0.Z;
						Point drop3 = new Point(0.0, 0.0, 0.0);
						if (points != null && 0 < points.Count)
						{
							drop3 = points[0];
						}
						HeightAdjust(drop3, zOut, node, cone0);
					}
					else
					{
						// --- 着脱不可能のとき、カッターでLを切る
						RemoveNotch(node);
						TrimNode(cnodeBranch, node, ptTo0);
						first = BetweenNode(node, cnodeBranch, (ContainerNode)null);
						if (cnodeBranch.ID != 0)
						{
							// --- 分岐パーツナンバーを継承する
							first.WorkID = cnodeBranch.ID;
						}
						list.Add(first);		// 戻り値用
						node.FlagOr = ContainerNode.WorkFlag.RemakeShape;

						ContainerNode neFrom = GetBetweenRouteNode(node, first);
						if (neFrom != null)
						{
							ChainedItem itemTo = GetChainedItem(neFrom);
							if (citemParent.IsElKink(itemTo))
							{
								// --- Elbowになるとき。
								ContainerNode cnodeBetween2 = ElBetweenNode(node, first, cnodeBranch, citemParent.Size.Category);
								if (cnodeBetween2 != null)
								{
									ContainerNode cnodeCoin = GetBetweenRouteNode(cnodeBetween2, node);
									if (cnodeCoin != null)
									{
										// For the elbow case, the list ends up ordered as elbow
										// node, coincident route node, then first.
										list.Insert(0, cnodeCoin);
									}
									list.Insert(0, cnodeBetween2);
								}
							}
						}
					}
				}
				else if (cnodeBranch.Movement.IsShapeFlexible() == true && citem != null)
				{
					// --- Static Pipeと着脱
					List<ContainerNode> listn = cnodeBranch.GetNodesToMainNodeOfOtherNodeSide(node);
					if (listn != null && listn.Count > 1)
					{
						ContainerNode cnode = GetOtherNodebyShapeFlexible(listn[(listn.Count - 1)], listWedgeRoute);
						if (cnode != null)
						{
							// For a flexible branch in the remaining mode, the bent node is set
							// back and both ends are flagged for unconditional remake.
							if (SetBackBendNode(listn[(listn.Count - 1)], node) == true)
							{
								EdgeMove(listn[(listn.Count - 1)]);
								listn[(listn.Count - 1)].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
								cnode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
							}
						}
					}
				}

				PartsSubSet parts = null;
				if (first != null)
				{
					// The parts set found for first is passed into the lookup for the wedge node.
					parts = FindPartsSubSet(first, parts);
					CreateJointAndNotch(first, parts, 0, (Size)null);
					first.Flag = ContainerNode.WorkFlag.Remake;
				}
				parts = FindPartsSubSet(node, parts);
				CreateJointAndNotch(node, parts, 0, (Size)null);
				node.Flag = ContainerNode.WorkFlag.Remake;

				// The branch is flagged so later passes rebuild its origin.
				cnodeBranch.FlagOr = ContainerNode.WorkFlag.RemakePoint;
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Works only on nodes without a cell entity. A junction-linked, non-module node under a
		/// remake move is moved onto the first route on its path that is not itself being remade.
		/// Cell parts may then be height-adjusted. The node is then joined through
		/// BetweenNodeJunction using drop2.
		/// </summary>
		private List<ContainerNode> ReplaceOrignPointAndRecoverRouteToJunction(ContainerNode node, Point drop, Point drop2, Viewport viewport, double addRouteAngle)
		{
			List<ContainerNode> createdNodes = new List<ContainerNode>();

			if (GetCellEntity(node) == null)
			{
				FacilityEntity entity = null;
				List<ContainerNode> junctionPath = new List<ContainerNode>();

				if (IsConnectJunctionNode(node, ref junctionPath) == true && IsModuleNodeAndRouteNode(node) == false 
					&& node.IsOnRemakeMove() == true && node.Movement.CanChangeParts() == true)
				{
					for (int i = 0; i < junctionPath.Count; i++)
					{
						if (junctionPath[(i)].Movement.IsRoute() == true)
						{
							if (junctionPath[(i)].IsOnRemakeMove() == false)
							{
								ChainedItem item2 = GetChainedItem(junctionPath[(i)]);
								if (item2 != null)
								{
									ChainedItem item1 = GetChainedItem(junctionPath[(0)], junctionPath[(1)]);
									if (item1 != null)
									{
										// The offset moves the first item's point onto its
										// projection on the fixed route's item.
										Point p = item2.Project(item1.Point) - item1.Point;
										MoveNode(node, p);
									}
								}
								break;
							}
						}
					}
				}
				else 
				{
					entity = FindFacilityEntity(node);
					// If the owning entity is a Canvas, joints and notches are rebuilt, and the
					// node is flagged for remake.
					if (entity != null && entity.GetType() == typeof(Canvas))
					{
						PartsSubSet parts = null;
						CreateJointAndNotch(node, parts, 0, (Size)null);
						node.Flag = ContainerNode.WorkFlag.Remake;
					}
				}

				// Auto cell height adjustment runs only for a non-empty drop, and never in plan
				// mode.
				if (drop.IsEmpty() == false && IsPartsCellParts(node, ref entity) == true 
					&& IsAutoModeCellParts(node, ref entity) == true && IsHeightAdjust(drop) == true && ValleLia.Application.PlanMode == false)
				{
					TrimNode(node);
					List<ContainerNode> updatelist = new List<ContainerNode>();
					List<ChainedItem> citemlist = new List<ChainedItem>();

					int index = GetPartsCellAnchorRoute(node, entity, updatelist, citemlist);
					Cell cell = entity as Cell;

					if (cell != null)
					{
						int portNo;
						// The anchor port's depth is set from its route item. Every other port is
						// tilted to the cell's height for that port. If index is out of range, no
						// depth is set and every port is tilted.
						if (index >= 0 && index < updatelist.Count)
						{
							portNo = node.GetPortNo(updatelist[(index)]);
							cell.CellDepthByChainedItem((short)portNo, citemlist[(index)]);
						}
						for (int j = 0; j < updatelist.Count; j++)
						{
							if (j != index)
							{
								portNo = node.GetPortNo(updatelist[(j)]);
								TiltNodesChild(updatelist[(j)], node, cell.GetChainedItemHeightToPipeChainedItem((short)portNo, citemlist[(j)]));

							}
						}
						TrimNode(node);
					}

				}
				createdNodes = BetweenNodeJunction(node, drop2, viewport, addRouteAngle);
				if (createdNodes != null && 0 < createdNodes.Count)
				{
					PartsSubSet parts = null;
					// Only the last created node gets joints rebuilt and is flagged for remake.
					CreateJointAndNotch(createdNodes[(createdNodes.Count - 1)], parts, 0, (Size)null);
					createdNodes[(createdNodes.Count - 1)].Flag = ContainerNode.WorkFlag.Remake;
				}
			}
			GC.KeepAlive(this);
			return createdNodes;
		}

		/// <summary>
		/// Uses drop both for the cell height check and for the junction joining.
		/// </summary>
		private List<ContainerNode> ReplaceOrignPointAndRecoverRouteToJunction(ContainerNode node, Point drop, Viewport viewport, double addRouteAngle)
		{
			return ReplaceOrignPointAndRecoverRouteToJunction(node, drop, drop, viewport, addRouteAngle);
		}
	}
}
