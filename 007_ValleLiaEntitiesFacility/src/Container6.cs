/*
 * Repairs a Container's node graph after nodes are cut, deleted or joined. When a neighbour is
 * removed, it rebuilds route nodes from a ChainedItem's point, vector, size and normal. It also
 * adds end nodes to routes left open, merges two route nodes across a removed fitting, walks
 * outward removing nodes that cannot be trimmed, and splits a fitting from its route. Most
 * builders follow one pattern: CreateRouteNode, then AddBranch in a direction chosen by whether
 * the anchor node has a Parent, then an optional UpperNormal copy for rectangular ducts, then a
 * WorkSize push, then the AddRouteNodeEdge results. The shared Nodes field holds the top node and
 * is reassigned whenever the node it points at is deleted or ends are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing;

using ValleLia.Primitives;

using ValleLia.Entities.FacilityItems;
using static ValleLia.Application;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクトボディ
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		//-------------------------------------------------------------------------
		/// <summary>切りかけた形状を再設定</summary>
		/// <param name="node">切りかけた形状ノード</param>
		/// <param name="deletenode">切りかけ元ノード</param>
		/// <param name="deleteNodes">削除対象リスト</param>
		//-------------------------------------------------------------------------
		private List<ContainerNode> ReviseNotchNodeEdge(ContainerNode node, ContainerNode deletenode, ContainerNodeCollection deleteNodes)
		{
				// The list is returned empty when work stops early or nothing applies. The method
				// returns null only when the opening guard fails, so callers can tell "not
				// applicable" apart from "nothing added".
				List<ContainerNode> addroutelist = new List<ContainerNode>();
				//管体であれば
				if ((node != null) && node.Movement.CanFollow() && (node.IsMainNode() == false) && (deletenode != null)) 
				{
					//データ有無
					FacilityEntity facilityEntity = FindFacilityEntity(node);
					// Without a facility entity for node, nothing is unlinked and the empty list
					// falls through to the return below.
					if (facilityEntity != null)
					{
						//削除元がルート管体であれば
						if (deletenode.Movement.IsRoute())
						{
							// 切りかけルート管体側のノードを求める
							ContainerNode branchingNodeRouteNode = node.GetNodeToBranchingNodeOfOtherNodeSide(deletenode);
							// If the route-side node beyond the branching node is already queued
							// in deleteNodes, the method returns before any link is removed, so no
							// replacement route is built.
							if ((branchingNodeRouteNode != null) && (deleteNodes.Contains(branchingNodeRouteNode) != false))
							{
								// すでに削除したルート管体側
								return addroutelist;
							}
							//切りかけ元ルート管体の切り元までの長さ
							Point originPoint = new Point();
							// When IsRouteParentSide reports true, the start point S of the
							// deleted route's line becomes the origin; otherwise its end point E
							// does.
							bool fsign = deletenode.IsRouteParentSide(node);
							if (fsign)
							{
								Line delline = deletenode.Movement.GetLine();
								originPoint = delline.S;
							}
							else
							{
								Line delline = deletenode.Movement.GetLine();
								originPoint = delline.E;
							}
							//切りかけ元ルート管体の削除
							int portno = node.GetPortNo(deletenode);
							node.RemoveOfNodeSide(deletenode);
							deletenode.RemoveOfNodeSide(node);
							//切りかけ形状であれば
							ChainedItem chainedItem = facilityEntity.get_ChainedItem((short)portno);
							if (chainedItem == null)
							{
								chainedItem = GetChainedItem(deletenode);
								if (chainedItem == null)
								{
									// なし
									return addroutelist;
								}
								//集合データ
								chainedItem.Point = originPoint;
								// Example: with fsign false and a chained vector of (1,0,0), the
								// vector becomes (-1,0,0), so it points away from the E end just
								// taken as origin.
								if (fsign == false)
								{
									//切りかけが反対側であれば
									chainedItem.Vector = -chainedItem.Vector;
								}
							}
							//切りかけルート管体を追加で作成
							ContainerNode addnode;
							// A parentless node gets the new route as its parent: the route runs
							// from chainedItem.Point to originPoint with the reversed vector, and
							// node becomes its branch. Otherwise the route runs from originPoint
							// to chainedItem.Point and hangs from node as a branch, which keeps
							// parent-to-branch order along the line.
							if (node.Parent == null)
							{
								Point branchVector = -chainedItem.Vector;
								addnode = CreateRouteNode(deletenode.PurposeID, deletenode.PartsSubSetID, chainedItem.Point, originPoint, branchVector, deletenode.ShapeType);
								addnode.AddBranch(node);
							}
							else
							{
								addnode = CreateRouteNode(deletenode.PurposeID, deletenode.PartsSubSetID, originPoint, chainedItem.Point, chainedItem.Vector, deletenode.ShapeType);
								node.AddBranch(addnode);
							}
							//矩形ダクトの面情報を引き継ぐ。
							Size chainedItemSize = chainedItem.Size;
							// In this path the duct face normal is copied only when the size is
							// rectangular and the chained vector is parallel to the new route's
							// own vector.
							if ((chainedItemSize != null) && chainedItemSize.IsRectDuctType())
							{
								Point addnodeVector	= addnode.Movement.Vector;
								if (chainedItem.Vector.IsParallel(addnodeVector))
								{
									addnode.Movement.UpperNormal = chainedItem.Normal;
								}
							}

							//追加ノードのワーク寸法を作成
							addnode.WorkSize = new Stack<Size>();
							// A new Size is filled by Copy and pushed, so the work stack holds its
							// own object rather than chainedItem.Size itself.
							Size addnodesz = new Size(); addnodesz.Copy(chainedItem.Size);
							addnode.WorkSize.Push(addnodesz);

							// The new route goes into the list first, followed by whatever edge
							// nodes AddRouteNodeEdge creates for it.
							addroutelist.Add(addnode);

							// 切りかけ管体端
							addroutelist.AddRange(AddRouteNodeEdge(addnode));
						}
						//削除元がルート管体以外であれば
						else
						{
							//削除元のメイン管体を求める
							ContainerNode mainnode = node.GetMainNode();
							// Without a main node, no link is changed and the empty list is
							// returned.
							if (mainnode != null)
							{
								//切りかけ管体元がフィッティングであるか削除元がルート管体元であれば
								if (object.ReferenceEquals(deletenode, mainnode) || (node.IsNodeSide(mainnode, node.get_Node(0)) == node.IsNodeSide(deletenode, node.get_Node(0))))
								{
									//切りかけ管体をフィッティングにする
									//ルート管体情報設定
									int portno = node.GetPortNo(deletenode);
									// The link is removed from both sides before TrimNode, so
									// trimming no longer sees deletenode.
									node.RemoveOfNodeSide(deletenode);
									deletenode.RemoveOfNodeSide(node);
									//切りかけを削除
									TrimNode(node);
									//動き修正
									if (node.Movement.IsChip())
									{
										// A node whose movement IsChip is reset with "Proxy"; any
										// other node is reset with "Node".
										SetMovement(node, "Proxy");
									}
									else
									{
										SetMovement(node, "Node");
									}
								}
								else
								{
									// 切りかけ管体がルート管体であれば
									// ルート管体情報設定
									int portno			= node.GetPortNo(deletenode);
									// The main node is fetched before deletenode is unlinked. It
									// later supplies the projection point and is trimmed at the
									// end.
									ContainerNode mainnode2	= node.GetMainNode();
									node.RemoveOfNodeSide(deletenode);
									deletenode.RemoveOfNodeSide(node);
									// If every neighbour of node is already queued for deletion,
									// no route is rebuilt, although the link to deletenode has
									// already been removed.
									if (ContainsEverythingAround(node, deleteNodes))
									{
										return addroutelist;
									}
									//切りかけ形状であれば
									ChainedItem chainedItem = facilityEntity.get_ChainedItem((short)portno);
									if (chainedItem != null)
									{
										//切りかけルート管体を追加で作成する。
										string shapetype = "S(T)";
										PartsSubSet partsSubSet = FindPartsSubSet(node.PartsSubSetID);
										if ((partsSubSet != null) && partsSubSet.IsShapeFlexible())
										{
											shapetype = "S(F)";
										}
										Point	projectpoint	= Point.Empty;
										Point	mainNodePoint	= mainnode2.Movement.OrignPoint;
										// One end of the new route is the main node's origin
										// projected onto the chained item's line; the other end is
										// chainedItem.Point.
										projectpoint	= chainedItem.Project(mainNodePoint);
										ContainerNode addnode;
										if (node.Parent == null)
										{
											Point branchVector = -chainedItem.Vector;
											addnode = CreateRouteNode(node.PurposeID, node.PartsSubSetID, chainedItem.Point, projectpoint, branchVector, shapetype);
											addnode.AddBranch(node);
										}
										else
										{
											addnode = CreateRouteNode(node.PurposeID, node.PartsSubSetID, projectpoint, chainedItem.Point, chainedItem.Vector, shapetype);
											node.AddBranch(addnode);
										}
										//矩形ダクトの面情報を引き継ぐ。
										Size chainedItemSize = chainedItem.Size;
										if ((chainedItemSize != null) && chainedItemSize.IsRectDuctType())
										{
											// Unlike the route-delete path above, this path copies
											// the normal only when the chained vector IsNearXY,
											// without comparing it with the new route's vector.
											if (chainedItem.Vector.IsNearXY())
											{
												//追加ルートノードの形状を設定（シートの法線を給排方向に平行にする）
												addnode.Movement.UpperNormal = chainedItem.Normal;
											}
										}

										//追加ノードのワーク寸法を作成
										addnode.WorkSize = new Stack<Size>();
										Size addnodesz = new Size(); addnodesz.Copy(chainedItem.Size);
										addnode.WorkSize.Push(addnodesz);

										addroutelist.Add(addnode);

										// 切りかけ管体端
										addroutelist.AddRange(AddRouteNodeEdge(addnode));

										// ルート管体上流端部側基本寸法修正、切りかけ管体を引いた残り部分
										// ルート管体メイン管体からルート管体までを最小寸法に調整。
										TrimNode(mainnode2);
									}
								}
							}
						}
					}
					// Either the empty list or the new route followed by its edge nodes is
					// returned.
					return addroutelist;
				}
				return null;
		}

		//-------------------------------------------------------------------------
		/// <summary>伸ばしかけのノードを再設定</summary>
		/// <param name="node">伸ばしかけ形状ノード</param>
		/// <param name="addPoint">伸ばし終わり点</param>
		/// <returns>最終の伸ばしかけ形状のルートノード</returns>
		//-------------------------------------------------------------------------
		private ContainerNode AddEdgeNodeRoute(ContainerNode node, Point addPoint)
		{
			// The extension starts at node's own origin point, with no forced normal and no size,
			// so the work size comes from the route's chained item.
			Point nodePoint = node.Movement.OrignPoint;
			ContainerNode resultNode = AddEdgeNodeRoute(node, nodePoint, addPoint, false, null);

			return resultNode;
		}

		//-------------------------------------------------------------------------
		/// <summary>伸ばしかけのノードを再設定</summary>
		/// <param name="node">伸ばしかけ形状ノード</param>
		/// <param name="nodePoint">伸ばし元点</param>
		/// <param name="addPoint">伸ばし終わり点</param>
		/// <param name="sameRectDuctNormal">矩形ダクトの法線を同一とする</param>
		/// <param name="size">ルート管体の寸法</param>
		/// <returns>最終の伸ばしかけ形状のルートノード</returns>
		//-------------------------------------------------------------------------
		private ContainerNode AddEdgeNodeRoute(ContainerNode node, Point nodePoint, Point addPoint, [MarshalAs(UnmanagedType.U1)] bool sameRectDuctNormal, Size size)
		{
			// 接続ノードが単体であれば
			if ((node != null) && ((node.ParentNodeCount + node.BranchNodeCount) == 1))
			{
				// Only a node with exactly one parent or branch link reaches here; any other link
				// count returns null.
				ContainerNode addRouteNode;
				// The single neighbouring route supplies the vector and shape type, and its
				// chained item supplies size and normal. If either is missing, null is returned
				// before anything is created.
				ContainerNode routeNode = node.GetRouteNode(0);
				if (routeNode == null) { return null; }
				ChainedItem chainedItem = GetChainedItem(routeNode);
				if (chainedItem == null) { return null; }

				//追加ルートノードを作成する。新規ルート管体は接続継手側を論理親にする。
				if (node.Parent == null)
				{
					Point routeNodeVector	= routeNode.Movement.Vector;	// ルート管体の接続側形状と同じにする
					// A parentless node gets a new route from addPoint to nodePoint that becomes
					// its parent. Otherwise the new route runs from nodePoint to addPoint as
					// node's branch. Either way the vector is copied from the existing route.
					addRouteNode = CreateRouteNode(node.PurposeID, node.PartsSubSetID, addPoint, nodePoint, routeNodeVector, routeNode.ShapeType);
					addRouteNode.AddBranch(node);
				}
				else
				{
					Point routeNodeVector	= routeNode.Movement.Vector;	// ルート管体の接続側形状と同じにする
					addRouteNode = CreateRouteNode(node.PurposeID, node.PartsSubSetID, nodePoint, addPoint, routeNodeVector, routeNode.ShapeType);
					node.AddBranch(addRouteNode);
				}
				Size chainedSize	= chainedItem.Size;
				if ((chainedSize != null) && chainedSize.IsRectDuctType())
				{
					// sameRectDuctNormal forces the normal copy for rectangular ducts even when
					// the chained vector is not near the XY plane.
					if ((chainedItem.Vector.IsNearXY()) || (sameRectDuctNormal))
					{
						//追加ルートノードの形状を設定（シートの法線を給排方向に平行にする）
						addRouteNode.Movement.UpperNormal = chainedItem.Normal;
					}
				}
				//追加ルートノードのワーク寸法を作成
				if (size != null)
				{
					//追加集合を作成
					SetSubsetToSizeCategory(addRouteNode, size);
				}
				// When a size is given, SetSubsetToSizeCategory runs on the new route just before
				// this.
				Size placeSz = new Size();
				// If the new route's subset ID differs from node's, the work size comes from the
				// size argument; otherwise it comes from the chained item's size.
				if (node.PartsSubSetID != addRouteNode.PartsSubSetID)
				{
					placeSz.Copy(size);
				}
				else
				{
					placeSz.Copy(chainedItem.Size);
				}
				addRouteNode.WorkSize			= new Stack<Size>();
				addRouteNode.WorkSize.Push(placeSz);
				// WorkID records the ID of the route whose shape and chained item were copied.
				addRouteNode.WorkID				= routeNode.ID;
				List<ContainerNode> addrouteList = new List<ContainerNode>();
				addrouteList.Add(addRouteNode);
				// 切りかけ管体端
				addrouteList.AddRange(AddRouteNodeEdge(addRouteNode));
				// The last list entry is returned: the final edge node from AddRouteNodeEdge, or
				// the new route itself when no edge nodes were added.
				ContainerNode answear = addrouteList[addrouteList.Count - 1];
				return answear;
			}
				return null;
		}

		//-------------------------------------------------------------------------
		/// <summary>単独で配置されている末端管体msdsケースに、補正ルート管体を追加する。</summary>
		/// <param name="node">ノード</param>
		/// <returns>追加したノードリスト</returns>
		//-------------------------------------------------------------------------
		private List<ContainerNode> AddNonConnectRoute(ContainerNode node)
		{
			// Work is done only for a non-route main node that CanChangeParts and has a nonzero
			// ID; any other node yields the empty list.
			List<ContainerNode> resultList = new List<ContainerNode>();

			//管体であれば
			if ((node != null) && (node.IsRoute()==false) && (node.Movement.CanChangeParts()) && (node.IsMainNode()) && (node.ID != 0))
			{
				//データ有無
				FacilityEntity facilityEntity = FindFacilityEntity(node);

				//データが存在し集合データがあれば
				if ((facilityEntity != null) && (facilityEntity.ChainedItems != null) && (facilityEntity.ChainedItems.Count > 0))
				{
					//ノードに接続されているルート管体の数
					int linkcount = node.ParentNodeCount + node.BranchNodeCount;

					//接続される分岐形状の数以上にノード管体が接続されていれば
					if (facilityEntity.ChainedItems.Count <= linkcount)
					{
						// Example: with three chained items and two links, routes are added; with
						// three or more links, the method returns here.
						return resultList;
					}

					//追加ルート管体を作成
					foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Dictionary.Values)
					{
						// 分岐の集合データのみ作成する。
						if (chainedItem.ConnectEnd)
						{
							//追加ルートノードを作成する。
							Point projectpoint = Point.Empty;
							// Each chained item with ConnectEnd set gets a route from the
							// projection of node's origin onto that item to the item's point. The
							// direction rule is the same parent/branch rule used elsewhere in this
							// file.
							Point nodePoint = node.Movement.OrignPoint;
							projectpoint = chainedItem.Project(nodePoint);
							ContainerNode addNode;
							if (node.Parent == null)
							{
								Point branchVector = -chainedItem.Vector;
								// The shape type here is always "S(T)", with no flexible-subset
								// check.
								string str = "S(T)";
								addNode = CreateRouteNode(node.PurposeID, node.PartsSubSetID, chainedItem.Point, projectpoint, branchVector, str);
								addNode.AddBranch(node);
							}
							else
							{
								string str = "S(T)";
								addNode = CreateRouteNode(node.PurposeID, node.PartsSubSetID, projectpoint, chainedItem.Point, chainedItem.Vector, str);
								node.AddBranch(addNode);
							}
							//矩形ダクトの面情報を引き継ぐ。
							Size chainedItemSize = chainedItem.Size;
							if ((chainedItemSize != null) && chainedItemSize.IsRectDuctType())
							{
								if (chainedItem.Vector.IsNearXY())
								{
									//追加ルートノードの形状を設定（シートの法線を給排方向に平行にする）
									addNode.Movement.UpperNormal = chainedItem.Normal;
								}
							}

							//ノードにワーク寸法を作成
							Size placeSz		= new Size(); placeSz.Copy(chainedItem.Size);
							// The work size is set through SetWorkSize, using a freshly copied
							// Size.
							addNode.SetWorkSize(placeSz);

							// The list collects each new route followed by its edge nodes, in loop
							// order.
							resultList.Add(addNode);
							// 切りかけ管体端
							resultList.AddRange(AddRouteNodeEdge(addNode));
						}
					}
				}
			}
			return resultList;
		}

		//-------------------------------------------------------------------------
		/// <summary>端部が未接続のルート管体の両端部にノードを追加する。</summary>
		/// <param name="nodes">ルート管体リスト</param>
		/// <returns>追加したノードリスト</returns>
		//-------------------------------------------------------------------------
		private List<ContainerNode> CheckNodesEnd(List<ContainerNode> nodes)
		{
			// Only the newly created end nodes are collected; the routes passed in are not added.
			List<ContainerNode> resultList = new List<ContainerNode>();

			// A null or empty list returns an empty result.
			if (nodes != null && nodes.Count > 0)
			{
				foreach (ContainerNode node in nodes)
				{
					// ルート管体でメイン管体に接続していないルート管体を抽出
					if (node.Movement.IsRoute())
					{
						// A route without a parent gets a new node at its line start S, and the
						// route becomes that node's branch.
						if (node.Parent == null)
						{
							//ルート管体の起点側にノードを追加
							Line nodeline	= node.Movement.GetLine();
							Point nodePoint	= nodeline.S;
							ContainerNode addNode = CreateNode(node.PurposeID, node.PartsSubSetID, nodePoint);
							addNode.AddBranch(node);
							resultList.Add(addNode);
						}
						// A route without branches gets a new node at its line end E as its
						// branch. A route free at both ends therefore receives two nodes.
						if (node.BranchNodeCount == 0)
						{
							//ルート管体の終点側にノードを追加
							Line nodeline	= node.Movement.GetLine();
							Point nodePoint	= nodeline.E;
							ContainerNode addNode = CreateNode(node.PurposeID, node.PartsSubSetID, nodePoint);
							node.AddBranch(addNode);
							resultList.Add(addNode);
						}
					}
				}
			}
			// Non-route entries are skipped without effect.
			return resultList;
		}

		//-------------------------------------------------------------------------
		/// <summary>端部が未接続のルート管体の両端部にノードを追加し、
		/// 最上位ノードを再設定する。</summary>
		//-------------------------------------------------------------------------
		private void CheckNodesEnd()
		{
			// ルート管体の両端部にフィッテイング管体を追加する
			foreach(ContainerNode node in Nodes.GetAllNodes())
			{
				// ルート管体でメイン管体に接続していないルート管体を抽出
				if (node.Movement.IsRoute())
				{
					// This is the same end completion as the list overload, applied to every node
					// from Nodes.GetAllNodes(), with the created nodes not collected.
					if (node.Parent == null)
					{
						//ルート管体の起点側にノードを追加
						Line nodeline	= node.Movement.GetLine();
						Point nodePoint	= nodeline.S;
						CreateNode(node.PurposeID, node.PartsSubSetID, nodePoint).AddBranch(node);
					}
					// The branch count is checked after any start node was added, so adding a
					// parent does not affect this test.
					if (node.BranchNodeCount == 0)
					{
						//ルート管体の終点側にノードを追加
						Line nodeline	= node.Movement.GetLine();
						Point nodePoint	= nodeline.E;
						// After the loop, Nodes is replaced by the result of
						// FindEndNodeOfParentSide, so the stored top node reflects the nodes just
						// added.
						ContainerNode addnode = CreateNode(node.PurposeID, node.PartsSubSetID, nodePoint);
						node.AddBranch(addnode);
					}
				}
			}
			// 両端部にあるルート管体の親側にルート管体を接続しているノードを検索
			Nodes = Nodes.FindEndNodeOfParentSide();
		}

		//-------------------------------------------------------------------------
		/// <summary>切られたフィッティング管体ノード同士の残りを追加処理
		/// </summary>
		/// <param name="deleteNode">削除管体ノード</param>
		/// <param name="deleteRouteNode">削除ルート管体ノード</param>
		/// <param name="connctRouteNode">接続ルート管体ノード</param>
		/// <returns>true:接続した</returns>
		//-------------------------------------------------------------------------
		private bool ConnectNode(ContainerNode deleteNode, ContainerNode deleteRouteNode, ContainerNode connctRouteNode)
		{
			// All three nodes are required; otherwise the method returns false without changes.
			if ((deleteNode != null) && (deleteRouteNode != null) && (connctRouteNode != null))
			{
				//切りかけフィッティング形状を削除する。
				if ((deleteNode.Movement.IsRoute() == false) && (connctRouteNode.Movement.IsRoute()))
				{
					//切りかけ管体が残さないキズを削除する
					RemoveNotch(deleteNode);
					//削除ルート管体が切り上がり長になっているか
					ContainerNode	deleteBranchingNodeRouteNode;
					// The node beyond deleteRouteNode, on the side away from deleteNode, is found.
					// The merge proceeds only if that node exists and its movement cannot trim;
					// otherwise the method returns false after RemoveNotch has already run.
					deleteBranchingNodeRouteNode	= deleteRouteNode.GetNodeToBranchingNodeOfOtherNodeSide(deleteNode);
					if ((deleteBranchingNodeRouteNode != null) && (deleteBranchingNodeRouteNode.Movement.CanTrim() == false))
					{
						//削除ルート管体側に存在するルート管体のすべての溶接対象を
						//この接続する管体上から削除する。
						List<ContainerNode> routelist = new List<ContainerNode>();
						// DeleteSingleLine receives only the route being removed, with true as its
						// flag.
						routelist.Add(deleteRouteNode);
						DeleteSingleLine(routelist, true);

						// A bend parameter on the removed route replaces the one on the kept route
						// only when it is non-null.
						if (deleteRouteNode.WorkBendRouteParameter != null)
						{
							connctRouteNode.WorkBendRouteParameter = deleteRouteNode.WorkBendRouteParameter;
						}

						// 連絡管の接続登録処理
						CopyRouteEntity(connctRouteNode, deleteRouteNode);
						// Route entity data and linkage items move from the removed route's entity
						// to the kept route's entity before the removed route is spliced out.
						ReplaceLinkageItemInPipeRange(base.FindEntity(deleteRouteNode.ID), base.FindEntity(connctRouteNode.ID), true);

						// 切かけ管体でワーク要素に適正な値セットを行っている場合は、
						// 継ぎ手作成時に継ぎ手に転送する
						List<ContainerNode> fromNodes = new List<ContainerNode>();
						// Wedges are gathered while deleteRouteNode is still linked, and handed to
						// WedgeTransfer only after all graph edits below.
						fromNodes.AddRange(GetWedgeList(deleteRouteNode, false));
						List<ContainerNode> toNodes = new List<ContainerNode>();
						// 切りかけ管体を１台目とする
						toNodes.Add(connctRouteNode);

						// 配置管体ではない場合は配置管体を切られた側に変更する
						ConnctPassPoint(connctRouteNode, deleteNode, deleteRouteNode, deleteNode);

						// ルート管体の方向を親側から見て逆方向
						bool directionFlag = false;
						// 接続ルート管体が親側であれば
						if (deleteBranchingNodeRouteNode.Parent != null) 
						{
							// 削除ルート管体側に接続されたルート管体が親側であれば 
							if (object.ReferenceEquals(deleteBranchingNodeRouteNode.Parent, deleteRouteNode))
							{
								// directionFlag becomes true when the removed route is the
								// branching node's parent, or, for a parentless branching node,
								// its first branch.
								directionFlag = true;
							}
						}
						// 削除ルート管体側が枝側であれば 
						else if(deleteBranchingNodeRouteNode.get_Branch(0)!=null)
						{
							//削除ルート管体側に接続されたルート管体が枝側であれば 
							if (object.ReferenceEquals(deleteBranchingNodeRouteNode.get_Branch(0), deleteRouteNode))
							{
								directionFlag = true;
							}
						}

						//切りかけ管体が残さないと設定されているルート管体を削除する
						//この時、電線管であれば切りかけ先ルート管体で自動配線しているケースがあるので
						//ケース再取得する。
						RemoveNode(connctRouteNode, deleteNode);
						// deleteNode is removed first, then deleteRouteNode, each spliced so that
						// connctRouteNode links to whatever lay beyond.
						RemoveNode(connctRouteNode, deleteRouteNode);
						// 接続した管体の端点を切りかけ位置に合わせる
						Point	routeCutLoc	= deleteBranchingNodeRouteNode.Movement.OrignPoint;
						Line	deleteLine	= deleteRouteNode.Movement.GetLine();

						// The kept route's end moves only if the removed line touches the cut
						// location and is collinear with the kept line, tested by projecting
						// either end of the removed line onto it.
						if( deleteLine.S.IsNear( routeCutLoc ) || deleteLine.E.IsNear( routeCutLoc ) )
						{
							Line	connctLine	= connctRouteNode.Movement.GetLine();
							Point projPoint1 = connctLine.Project( deleteLine.S );
							// Edge 1 is moved when the kept route is the branching node's parent;
							// edge 2 is moved otherwise.
							if( projPoint1.IsNear( deleteLine.S ) ||
							    connctLine.Project( deleteLine.E ).IsNear( deleteLine.E ) )
							{
								// 削除する管体は接続側と同じ線上にあるので
								// 連結後の接続管体の端点を移動する。
								if ( connctRouteNode.IsParent( deleteBranchingNodeRouteNode ) == true )
								{
									// 接続ルート管体が親側であれば
									connctRouteNode.Movement.EdgeMove(1, routeCutLoc);
								}
								else
								{
									// 接続ルート管体が親枝側であれば
									connctRouteNode.Movement.EdgeMove(2, routeCutLoc);
								}
							}
						}
						//切りかけ管体を最大寸法にする
						ContainerNode mainnode = deleteBranchingNodeRouteNode.GetMainNode();
						// If the main node is a junction, only it is trimmed. Otherwise the kept
						// route is trimmed at the main node's origin and its chained item is
						// adjusted.
						if( mainnode.Movement.IsJunction() )
						{
							TrimNode(mainnode);
						}
						else
						{
							Point	routeCutLocation	= mainnode.Movement.OrignPoint;
							TrimNode(connctRouteNode, deleteBranchingNodeRouteNode, routeCutLocation);
							// ルート管体の摺り合せ
							FacilityEntity entity = FindFacilityEntity(connctRouteNode);
							// The chained item is adjusted only for entities that are not display
							// primitives and whose chained items are not of bend-connect type.
							if( ( entity != null ) && ( entity.IsDisplayPrimitive() == false ) )
							{
								if( ( entity.ChainedItems != null ) && ( entity.ChainedItems.IsBendConnectType() == false ) )
								{
									ChainedItem chainedItem;
									// Port 1 or 2 is chosen by the same parent test used for
									// EdgeMove above.
									if ( connctRouteNode.IsParent( deleteBranchingNodeRouteNode ) == true )
									{
										// 接続ルート管体が親側であれば
										chainedItem = entity.GetChainedItem(1);
									}
									else
									{
										// 接続ルート管体が親枝側であれば
										chainedItem = entity.GetChainedItem(2);
									}
									// The point moves one vector length along the vector. Example:
									// point (10,0,0) with vector (1,0,0) becomes (11,0,0).
									chainedItem.Point += chainedItem.Vector;
									entity.UpdateChainedItem(chainedItem);
								}
							}

						}
						// A reversal happens only when directionFlag is set and the kept and
						// removed route vectors are not near each other.
						if (directionFlag == true)
						{
							// ルート管体の方向を判定
							Point	connctVector = connctRouteNode.Movement.Vector;
							Point	deleteVector = deleteRouteNode.Movement.Vector;
							if (! deleteVector.IsNear( connctVector))
							{
								// Passing the negation of ReverseFlag toggles the main node's
								// reverse state.
								mainnode.Movement.Set(mainnode.Movement.ReverseFlag == false);
							}
						}

						// 削除した管体のフラグを操作して管体を変更したことを報知する。
						connctRouteNode.FlagOr = ContainerNode.WorkFlag.Remake;
						// 切りかけ管体のワーク要素情報を転送する
						WedgeTransfer(fromNodes, toNodes);
						// The Remake flag and the wedge transfer both happen before true is
						// returned.
						return true;
					}
				}
			}
			// False here means nothing was merged.
			return false;
		}

		//-------------------------------------------------------------------------
		/// <summary>切られたフィッティング管体ノード同士の残りを追加処理
		/// </summary>
		/// <param name="deleteNode">削除管体ノード</param>
		/// <param name="deleteRouteVector">削除ルート管体ベクトル</param>
		/// <returns>true:接続した</returns>
		//-------------------------------------------------------------------------
		private bool ConnectNode(ContainerNode deleteNode, Point deleteRouteVector)
		{
			// Both neighbours start null, so a node without exactly two links falls through the
			// parallel test into IsConnectRouteNode with null arguments.
			ContainerNode	nodetmp1, nodetmp2;
			nodetmp1	= nodetmp2	= null;					// 初期化

			//管体管体が切りかけ形状であれば
			if ( ( deleteNode.Movement.CanChangeParts() == true) && (deleteNode.Movement.CanTurn() == true) )
			{
				//ルート管体を取得
				nodetmp1	= nodetmp2	= null;				// 初期化
				// With exactly two links, nodetmp1 is the branch-side route at index 0 and
				// nodetmp2 is the parent-side route.
				if ((deleteNode.ParentNodeCount + deleteNode.BranchNodeCount) == 2)
				{
					//両端ルート管体を取得する
					nodetmp1 = deleteNode.GetRouteNodeOfBranchSide(0);
					nodetmp2 = deleteNode.GetRouteNodeOfParentSide();
					if (nodetmp2 == null)
					{
						// Example: with no parent-side route, branch 0 moves into nodetmp2 and
						// branch 1 fills nodetmp1.
						nodetmp2 = nodetmp1;
						nodetmp1 = deleteNode.GetRouteNodeOfBranchSide(1);
					}
				}
				//削除ルート管体のベクトルが管本体に平行であれば
				if((deleteRouteVector.IsEmpty() == false) &&
				   ((nodetmp2 != null) && (nodetmp2.Movement.Vector.IsParallel(deleteRouteVector)) ||
					(nodetmp1 != null) && (nodetmp1.Movement.Vector.IsParallel(deleteRouteVector))))
				{
					// A non-empty deleteRouteVector parallel to either neighbouring route stops
					// the merge. An empty vector, as passed by the single-argument overload, skips
					// this test.
					return false;
				}
				//フィッティング管体両端部がルート管体であれば
				if (IsConnectRouteNode(nodetmp2, nodetmp1))
				{
					//切りかけが長いルート管体を切りかけ先から分岐させて造作する。
					DivideNode_MaxCutLengthDuct(deleteNode, ref nodetmp1, ref nodetmp2);
					//切りかけ管体と切られたルート管体を再接続処理
					ConnectNode(deleteNode, nodetmp1, nodetmp2);
					// nodetmp1 is passed as the route to delete and nodetmp2 as the route to keep.
					// True is returned whatever the inner ConnectNode reports.
					return true;
				}
			}
			// False is also returned when the node cannot change parts or turn.
			return false;
		}
		//-------------------------------------------------------------------------
		/// <summary>切られたフィッティング管体ノード同士の残りを追加処理
		/// </summary>
		/// <param name="deleteNode">削除管体ノード</param>
		/// <returns>true:接続した</returns>
		//-------------------------------------------------------------------------
		private bool ConnectNode(ContainerNode deleteNode)
		{
			// An empty vector disables the parallel-route test in the overload it calls.
			Point deleteRouteVector = Point.Empty;
			bool resultFlag = this.ConnectNode(deleteNode, deleteRouteVector);
			return resultFlag;
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけられた管体<c>addnode</c>を切りかけ先ノード<c>node</c>に接続する。
		/// </summary>
		/// <param name="node">切りかけ先ノード</param>
		/// <param name="addnode">接続する管体ノード</param>
		/// <returns>接続した管体ノード</returns>
		//-------------------------------------------------------------------------
		private ContainerNode ConnectNode(ContainerNode node, ContainerNode addnode)
		{
			// Null for either argument returns null with no link made.
			if ( (node != null) && (addnode != null) )
			{
				//切りかけ先管体管体が新規管体であれば
				if (node.Parent == null)
				{
					//すでに接続しているか
					if ( node.BranchNodeCount == 0)
					{	//接続していなければ親管体として管体の枝に追加
						// A parentless, branchless node links by addnode's state: a parentless
						// addnode becomes node's branch; otherwise node becomes addnode's branch.
						if (addnode.Parent == null)
						{
							node.AddBranch(addnode);
						}
						else
						{
							addnode.AddBranch(node);
						}
					}
					else
					{	//切られた管体と切りかけ形状との間にノードが存在する場合
						// When node already has branches and addnode has a parent, the two are
						// linked both ways with the false flag; otherwise addnode is added as
						// node's branch.
						if (addnode.Parent != null)
						{	//切りかけ管体がルート管体であれば切りかけフィッティング管体と既存のノードとは
							//双方向の関係で接続する。
							node.AddBranch(addnode, false);
							addnode.AddBranch(node, false);
						}
						else
						{
							node.AddBranch(addnode);
						}
					}
				}
				//切りかけ先管体がルート管体であれば
				else
				{
					//切りかけ管体が新規管体であれば
					if (addnode.Parent == null)
					{
						// When node has a parent, a parentless addnode becomes its branch;
						// otherwise the same two-way link with the false flag is made.
						node.AddBranch(addnode);
					}
					else
					{	//切りかけ管体がルート管体であれば切りかけフィッティング管体と既存のノードとは
						//双方向の関係で接続する。
						node.AddBranch(addnode, false);
						addnode.AddBranch(node, false);
					}
				}
				// addnode itself is returned once linked.
				return addnode;
			}
			return null;
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけた管体から端部までにあるキズを消す。</summary>
		/// <param name="node">管体ノード</param>
		/// <param name="deletenode">削除管体ノード</param>
		/// <param name="skipGasket">true:スキップ,false:実行</param>
		//-------------------------------------------------------------------------
		private void RemoveNotch(ContainerNode node, ContainerNode deletenode, [MarshalAs(UnmanagedType.U1)] bool skipGasket)
		{
			// The walk starts at deletenode and keeps removing nodes that cannot trim but can
			// follow. It stops at the first node that fails this test, when RemoveNode returns
			// null, or at a Gasket entity when skipGasket is set.
			ContainerNode nextnode = deletenode;
			if (node != null)
			{
				while (nextnode != null)
				{
					//切りかけ管体が切りかけ先管体から消せなければ
					if (nextnode.Movement.CanTrim() == false && nextnode.Movement.CanFollow() == true)
					{
						//ガスケットはスキップ指定時に残す
						if (skipGasket && (base.FindEntity(nextnode.ID) is Gasket))
						{
							break;
						}
						// RemoveNode returns the node beyond the removed one, so the loop advances
						// outward along the chain.
						nextnode = RemoveNode(node, nextnode);
					}
					else
					{
						nextnode = null;
					}
				}
			}
		}
		/// <summary>
		/// This overload never skips gaskets.
		/// </summary>
		private void RemoveNotch(ContainerNode node, ContainerNode deletenode)
		{
			this.RemoveNotch(node, deletenode, false);
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけた場所を削除</summary>
		/// <param name="node">管体ノード</param>
		/// <param name="skipGasket">true:スキップ,false:実行</param>
		//-------------------------------------------------------------------------
		private void RemoveNotch(ContainerNode node, [MarshalAs(UnmanagedType.U1)] bool skipGasket)
		{
			//親ノード
			if (node.Parent != null)
			{
				// The parent side is cleared first, then each branch by index.
				RemoveNotch(node, node.Parent, skipGasket);
			}
			//枝ノード
			int i = 0;
			if (0 < node.BranchNodeCount)
			{
				// BranchNodeCount is read again on each pass, since removals can relink branches
				// while the loop runs.
				do
				{
					RemoveNotch(node, node.get_Branch(i), skipGasket);
					i++;
				}
				while (i < node.BranchNodeCount);
			}
		}
		/// <summary>
		/// This overload clears every side of node without skipping gaskets.
		/// </summary>
		private void RemoveNotch(ContainerNode node)
		{
			this.RemoveNotch(node, false);
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけた場所であるルート管体を削除。</summary>
		/// <param name="node">管体ノード</param>
		/// <param name="routeNode">管体ノードに接続されたルート管体ノード</param>
		//-------------------------------------------------------------------------
		private void RemoveNotchForRoute(ContainerNode node, ContainerNode routeNode)
		{
			//管体ノードに接続された管体ノード内で引数に指定したルート管体を検索
			for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
			{
				// The first link index whose route list contains routeNode is cleared through
				// node.get_Node(i), and the search stops there; no match changes nothing.
				List<ContainerNode> list = node.GetNodesToRouteNode(i);
				if (list != null && list.Contains(routeNode))
				{
					//見つかったルート管体を削除
					RemoveNotch(node, node.get_Node(i));
					break;
				}
			}
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけた管体から端部までにあるキズを消す。
		/// </summary>
		/// <param name="node">管体ノード</param>
		/// <param name="deletenode">削除管体ノード</param>
		/// <returns>残した管体ノード</returns>
		//-------------------------------------------------------------------------
		private ContainerNode RemoveNode(ContainerNode node, ContainerNode deletenode)
		{
			//削除しようとするノードの反対側にあるルート管体は削除対象から除外する
			ContainerNode nextnode = deletenode.GetNodeToBranchingNodeOfOtherNodeSide(node);
			// Without a node beyond deletenode, nothing is deleted and null is returned.
			if (nextnode != null)
			{
				// After the entity is deleted, node and nextnode are linked to each other in place
				// of deletenode. The order of the two ReplaceOfNodeSide calls depends on whether
				// nextnode is a route and node is not.
				DeleteEntity(deletenode);
				//nextnode:残す側、node:切りかけられた途中のノード、TRIM対象ノードか
				if (nextnode.Movement.IsRoute() && node.Movement.IsRoute() == false)
				{
					nextnode.ReplaceOfNodeSide(deletenode,node);
					node.ReplaceOfNodeSide(deletenode, nextnode);
				}
				else
				{
					node.ReplaceOfNodeSide(deletenode, nextnode);
					nextnode.ReplaceOfNodeSide(deletenode, node);
				}
				//削除管体がメインであれば
				if (object.ReferenceEquals(deletenode, Nodes)) 
				{
					// The top-node pointer moves to nextnode when the deleted node was Nodes.
					Nodes = nextnode;
				}
				// Links are cleared only after both neighbours have been rewired.
				deletenode.LinkageClear();
				// The returned node lets callers continue the walk outward.
				return nextnode;
			}
			return null;
		}
		//-------------------------------------------------------------------------
		/// <summary>指定リストの末尾から削除管体を削除していく</summary>
		/// <param name="removenodes">削除対象リスト</param>
		/// <returns>最後の削除したノード</returns>
		//-------------------------------------------------------------------------
		private ContainerNode RemoveNodes(List<ContainerNode> removenodes)
		{
			// The last list element is kept and returned; null or an empty list returns null. The
			// list is modified in place.
			ContainerNode resultNode = null;
			if (removenodes != null && removenodes.Count > 0)
			{
				// 残す管体
				resultNode = removenodes[removenodes.Count - 1];
				//// リストの最後部の管体ノードを削除対象リストから削除
				removenodes.RemoveAt(removenodes.Count - 1);
				if (removenodes.Count > 0)
				{
					// Each remaining node gets DeleteSingleLine together with the whole remaining
					// set.
					ContainerNodeCollection ccnodeCollection = new ContainerNodeCollection(removenodes);
					foreach (ContainerNode node in ccnodeCollection)
					{
						DeleteSingleLine(node, ccnodeCollection, null);
					}
					// Example: for [a,b,c], c is kept, and RemoveNode(c,b) then RemoveNode(c,a)
					// run, one list entry popped per call. The loop stops when the list empties or
					// RemoveNode returns null.
					ContainerNode node1 = removenodes[removenodes.Count - 1];
					if (removenodes.Count > 0)
					{
						while (node1 != null)
						{
							node1 = RemoveNode(resultNode, node1);
							removenodes.RemoveAt(removenodes.Count - 1);
							if (removenodes.Count <= 0)
							{
								break;
							}
						}
					}
				}
			}
			return resultNode;
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけ管体端部までを削除する。</summary>
		/// <param name="node">残す管体ノード</param>
		/// <param name="list">削除対象ノードリスト</param>
		/// <returns>なし</returns>
		//-------------------------------------------------------------------------
		private void RemoveNodeIncludeLastNode(ContainerNode node, List<ContainerNode> list)
		{
			// An empty list returns at once, and node is not deleted.
			if (list.Count == 0) return;
			// The list is reversed when its first entry is not adjacent to node, so removal starts
			// next to node.
			if (node.IsBranchOrParent(list[0]) == false)
			{
				list.Reverse();
			}
			if (list.Count > 0)
			{
				do
				{
					// Each entry is line-deleted, then spliced out or dropped relative to node by
					// the other overload, then taken off the list.
					DeleteSingleLine(list[0]);
					RemoveNodeIncludeLastNode(node, list[0]);
					list.RemoveAt(0);
				}
				while (list.Count > 0);
			}
			// After the loop, node itself is passed to DeleteEntity.
			DeleteEntity(node);
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけ管体端部までを削除する。</summary>
		/// <param name="node">残す管体ノード</param>
		/// <param name="deletenode">削除管体ノード</param>
		/// <returns>なし</returns>
		//-------------------------------------------------------------------------
		private void RemoveNodeIncludeLastNode(ContainerNode node, ContainerNode deletenode)
		{
			// When a node lies beyond deletenode, RemoveNode splices it out. Otherwise
			// deletenode's entity is deleted and node's link to it is replaced with null.
			ContainerNode removenode = RemoveNode(node, deletenode);   
			if (removenode == null )
			{
				DeleteEntity(deletenode);
				node.ReplaceOfNodeSide(deletenode, null);
				//削除管体がメインであれば
				if (object.ReferenceEquals(deletenode, Nodes))
				{
					// The top-node pointer falls back to node when the removed end was Nodes.
					Nodes = node;
				}
				deletenode.LinkageClear();
			}
		}
		//-------------------------------------------------------------------------
		/// <summary>切りかけフィッティング管体を切りかけ先から分岐させて造作する。
		/// </summary>
		/// <param name="node0">ノード 切りかけ先（管体）</param>
		/// <param name="node1">ノード 切りかけ元（ルート管体） </param>
		/// <param name="trim">true:削除管体側も残し寸、false:残し寸をしない。</param>
		/// <param name="routedelete">true:分岐したルート管体を削除する</param>
		/// <returns>分岐して作成した連絡管のノード</returns>
		//-------------------------------------------------------------------------
		private ContainerNode SeparateNode(ContainerNode node0, ContainerNode node1, [MarshalAs(UnmanagedType.U1)] bool trim, [MarshalAs(UnmanagedType.U1)] bool routedelete)
		{
			// Null for either argument returns null.
			if ( (node0 != null) && (node1 != null) )
			{
				ContainerNode mainnode;
				ContainerNode addmainnode = null;
				ContainerNode editnode = null;
				mainnode = null;
				//切りかけフィッティング管体とルート管体である
				if (node0.Movement.IsRoute() == false && node1.Movement.IsRoute())
				{
					// editnode is the non-route side and mainnode the route side. When both or
					// neither are routes, mainnode stays null and the else branch just clears port
					// numbers and links both ways.
					editnode	= node0;
					mainnode	= node1;
				}
				else if (node1.Movement.IsRoute() == false && node0.Movement.IsRoute())
				{
					editnode	= node1;
					mainnode	= node0;
				}
				//切りかけ対象管体がルート管体であれば
				if (mainnode != null)
				{
					//切りかけフィッティング管体とダクト管体が接続していれば
					if (IsWedgeNode(editnode) && object.ReferenceEquals(editnode.GetWedgeParentRouteNode(), mainnode))
					{
						// wedgeを取り外した管体とルートを移動
						RemovePortNo(editnode, mainnode);
						// A wedge whose parent route is mainnode is only detached: its port is
						// removed and the link is cleared both ways, with no new node.
						mainnode.RemoveOfNodeSide(editnode);
						editnode.RemoveOfNodeSide(mainnode);
					}
					else
					{
						// Otherwise the port and single ID are removed, and a new node is created
						// at the route end that touched editnode.
						RemovePortNo(editnode, mainnode);
						RemoveSingleID(editnode, mainnode);
						//切りかけフィッティング管体のメインノードにルート管体を切りかけルート管体として
						//切りかけフィッティング管体の近くにノードを追加
						FacilityEntity facilityEntity = FindFacilityEntity(mainnode);
						// When IsParent(editnode) holds, chained item key 1 and the line start S
						// are used; otherwise key 2 and the line end E are used.
						if (mainnode.IsParent(editnode))
						{
							// 削除側でpipeRangeの情報が作成済みでルート管体の集合データが作成できない場合は、
							// pipeRangeの削除側の集合データを使用する
							if (trim && facilityEntity != null && facilityEntity.ChainedItems.ContainsKey(1))
							{
								// With trim set and the key present, the new node sits at the
								// chained item point instead of the line endpoint.
								Point chainedItemPoint = facilityEntity.ChainedItems[1].Point;
								addmainnode = CreateNode(mainnode.PurposeID, mainnode.PartsSubSetID, chainedItemPoint);
							}
							else
							{
								// 分岐するノードを作成
								Line mnodeline = mainnode.Movement.GetLine();
								Point mnodePoint = mnodeline.S;
								addmainnode = CreateNode(mainnode.PurposeID, mainnode.PartsSubSetID, mnodePoint);
							}
							if (addmainnode != null)
							{
								//切りかけられたルート管体を新規配管のノードから分岐させる。
								mainnode.RemoveOfNodeSide(editnode, false);
								if (mainnode.Parent == null)
								{
									addmainnode.AddBranch(mainnode);
								}
								else
								{
									mainnode.AddBranch(addmainnode);
								}
								// The new node is trimmed. With routedelete set, it is then
								// deleted together with the route.
								TrimNode(addmainnode);
								if (routedelete)
								{
									DeleteNode(addmainnode, mainnode, false);
								}
							}
						}
						else
						{
							// 削除側でpipeRangeの情報が作成済みでルート管体の集合データが作成できない場合は、
							// pipeRangeの削除側の集合データを使用する
							if (trim && facilityEntity != null && facilityEntity.ChainedItems.ContainsKey(2))
							{
								Point chainedItemPoint = facilityEntity.ChainedItems[2].Point;
								addmainnode = CreateNode(mainnode.PurposeID, mainnode.PartsSubSetID, chainedItemPoint);
							}
							else
							{
								// 分岐するノードを作成
								Line mnodeline = mainnode.Movement.GetLine();
								Point mnodePoint = mnodeline.E;
								addmainnode = CreateNode(mainnode.PurposeID, mainnode.PartsSubSetID, mnodePoint);
							}
							if (addmainnode != null)
							{
								//切りかけられたルート管体を新規配管のノードから分岐させる。
								mainnode.RemoveOfNodeSide(editnode, false);
								if (mainnode.Parent == null)
								{
									addmainnode.AddBranch(mainnode);
								}
								else
								{
									mainnode.AddBranch(addmainnode);
								}
								TrimNode(addmainnode);
								if (routedelete)
								{
									DeleteNode(addmainnode, mainnode, false);
								}
							}
						}
						// editnode drops its side of the link last, after the new node is in
						// place.
						editnode.RemoveOfNodeSide(mainnode);
					}
				}
				else
				{
					//ポートナンバーを削除
					RemovePortNo(node0, node1);
					RemovePortNo(node1, node0);
					//切りかけ管体の通常の切りかけキズを消す
					node0.RemoveOfNodeSide(node1);
					node1.RemoveOfNodeSide(node0);
				}
					// The created node is returned; it is null in the wedge case and in the
					// both-or-neither case.
					return addmainnode;
			}
			return null;
		}
		/// <summary>
		/// This overload keeps the split route, since routedelete is false.
		/// </summary>
		private ContainerNode SeparateNode(ContainerNode node0, ContainerNode node1, [MarshalAs(UnmanagedType.U1)] bool trim)
		{
			return this.SeparateNode(node0, node1, trim, false);
		}
		/// <summary>
		/// The defaults here are no trim and route deletion, the opposite of the three-argument
		/// overload.
		/// </summary>
		private ContainerNode SeparateNode(ContainerNode node0, ContainerNode node1)
		{
			return this.SeparateNode(node0, node1, false, true);
		}
		//-------------------------------------------------------------------------
		/// <summary>通常切りかけルート管体を追加処理
		/// </summary>
		/// <param name="routenode">切りかけられたルート管体</param>
		/// <param name="node">切りかけられたルート管体の最上位ノード</param>
		/// <param name="addPassRoutenode">切りかけ用ルート管体</param>
		/// <param name="addPassNode">切りかけ用ルート管体の最上位ノード</param>
		/// <returns>true:配置点を設定した</returns>
		//-------------------------------------------------------------------------
		private bool ConnctPassPoint(ContainerNode routenode, ContainerNode node, ContainerNode addPassRoutenode, ContainerNode addPassNode)
		{
			// Any null argument returns false.
			if ((routenode != null) && (node != null) && 
						(addPassRoutenode != null) && (addPassNode != null))
			{
				//配置管体を取得
				PointArray linepoint = routenode.Movement.GetPassPoint();
				PointArray addpoint = addPassRoutenode.Movement.GetPassPoint();
				// Both pass point arrays need at least two points; otherwise nothing changes and
				// false is returned.
				if ((linepoint != null) && (linepoint.Count > 1) && 
					(addpoint != null) && (addpoint.Count > 1))
				{
					//切りかけルート管体の方向性が正解な来るように配置管体の配列登録を編集する
					//切りかけられたルート管体の親側が管体であれば
					if (object.ReferenceEquals(routenode.Parent, node))
					{
						//切りかけルート管体の親側が管体であれば
						if (object.ReferenceEquals(addPassRoutenode.Parent, addPassNode))
						{
							//共に管体側であれば
							for (int i = 0; i < addpoint.Count; i++)
							{
								// Points are inserted at the front, so forward iteration reverses
								// them. Example: linepoint [P0,P1] and addpoint [A,B,C] give
								// [C,B,A,P0,P1]. Each point is compared only with the current
								// front, so only a point near the newest front is skipped.
								Point nodepoint = addpoint[i];
								if (linepoint[0].IsNear(nodepoint) == false)
								{
									Point addpoint2 = addpoint[i];
									linepoint.Insert(0, addpoint2);
								}
							}
						}
						else
						{
							// Iterating backward while inserting at the front keeps addpoint's
							// original order ahead of linepoint.
							for (int i = addpoint.Count - 1; i >= 0; i--)
							{
								Point nodepoint = addpoint[i];
								if (linepoint[0].IsNear(nodepoint) == false)
								{
									Point addpoint2 = addpoint[i];
									linepoint.Insert(0, addpoint2);
								}
							}
						}
					}
					else
					{
						if (object.ReferenceEquals(addPassRoutenode.Parent, addPassNode))
						{
							for (int i = 0; i < addpoint.Count; i++)
							{
								Point nodepoint = addpoint[i];
								// When routenode's parent is not node, points are appended at the
								// end instead, each compared with the current last point.
								if (linepoint[linepoint.Count - 1].IsNear(nodepoint) == false)
								{
									Point addpoint2 = addpoint[i];
									linepoint.Add(addpoint2);
								}
							}
						}
						else
						{
							// Backward iteration while appending lays addpoint's points on in
							// reverse order.
							for (int i = addpoint.Count - 1; i >= 0; i--)
							{
								Point nodepoint = addpoint[i];
								if (linepoint[linepoint.Count - 1].IsNear(nodepoint) == false)
								{
									Point addpoint2 = addpoint[i];
									linepoint.Add(addpoint2);
								}
							}
						}
					}
					// The merged array replaces routenode's pass points through Movement.Set.
					routenode.Movement.Set(linepoint);
					return true;
				}
					// This false covers pass point arrays that are null or too short.
					return false;
			}
		return false;
		}
	}
}
