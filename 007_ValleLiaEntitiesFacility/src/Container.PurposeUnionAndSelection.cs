/*
 * Belongs to the partial Container class and handles two jobs on the container's node graph. The
 * first is merging purpose attributes when two route nodes are joined. UnionPurpose finds which
 * side lacks a purpose setting and gives that side's nodes and entities the other side's purpose,
 * layer, parts subset and rework flags. The second is building the set of nodes to move.
 * CollectingConnection fills a SelectionNodes group through AroundConnection and
 * BetweenConnection, adjusts it for neck fittings, and then fixes its boundary with SetBoundary
 * and AddDefinitelyNode. It ends with SetDrop, which stores a direction vector list for each
 * boundary node, so the boundary must be final before it runs. The group and the ids collection
 * are shared, changing state across all these calls, and AroundConnection removes ids as it visits
 * them.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	///	配置系統のコンテナ
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute  
	{
		/// <summary>
		/// ジャンクションのくっつけによるノード目的の埋め込み
		/// </summary>
		/// <param name="deleteContainer">削除するコンテナ</param>
		/// <param name="routenode0">この目的属性にくっつける</param>
		/// <param name="routenode1">この目的属性に置き換える</param>
		/// <param name="forciblyRoute0Layer"> 強制的に配置図レイヤーを合わせるフラグ 2009/05/20</param>
		private void UnionPurpose(Facility.Container deleteContainer, ContainerNode routenode0, ContainerNode routenode1, bool forciblyRoute0Layer)
		{
			// pur0 and pur1 are the Purpose entities named by the two nodes; if either ID does not
			// resolve to a Purpose, nothing is changed.
			Purpose pur0;
			Purpose pur1;
		    uint id_temp;
			// Both branches use this one argument to gather nodes: purpose, lower, upper and box
			// are searched, junctions are not.
			GetRouteArg arg = new GetRouteArg();
			arg.PurposeFlag	 = true;
			arg.LowerFlag	 = true;
			arg.UpperFlag	 = true;
			arg.JunctionFlag = false;
			arg.BoxFlag	   = true;
			if ((pur0 = FindEntity(routenode0.PurposeID) as Purpose) != null && (pur1 = FindEntity(routenode1.PurposeID) as Purpose) != null)
			{
				// In the first case routenode0 has no purpose setting and routenode1 has one, so
				// the nodes reached from routenode0 in this container take pur1. The else-branch
				// is the mirror case, where nodes reached from routenode1 through deleteContainer
				// take pur0.
				if (IsNoSettingPurpose(routenode0) && IsSettingPurpose(routenode1))
				{
					ContainerNodeCollection routeGets0 = GetNodesWithParameter(arg, routenode0);
					// ノードのルート属性分岐に対して、対象の属性レイヤー・コードを検索します 2013/07/27
					id_temp = GetLayerID(routenode1.ID); // "Route"
					// Layer fallback: first the layer of routenode1 itself, then the first nonzero
					// layer among routenode1's nodes in deleteContainer, then
					// CommonAttribute.LayerID. If all give zero or CommonAttribute is null, the
					// method returns with nothing changed.
					if (id_temp == 0)
					{
						ContainerNodeCollection routeGets = deleteContainer.GetNodesWithParameter(arg, routenode1);
						foreach (ContainerNode node0 in routeGets)
						{
							id_temp = GetLayerID(node0.ID); // "Route"
							if (id_temp != 0) break;
						}
						if (id_temp == 0)
						{
							if (CommonAttribute == null)
								return;
							uint layerid = CommonAttribute.LayerID;
							if (layerid == 0)
								return;
							id_temp = layerid;
						}
					}
					// When no nodes were gathered, only CommonAttribute is updated below.
					if(routeGets0 != null)
					{
						// 配管材料のノードを探し、属性レイヤー・コードを検索する ２００９／５／１３
						string sizeCategory = null;

						// chainedType stays Pipe unless routenode0's parts subset has pipes; then
						// it comes from the size category of the first pipe. It is later passed to
						// IsUpPartsSubSetID.
						SizeType chainedType = SizeType.Pipe;
						PartsSubSet partssubset = FindEntity(routenode0.PartsSubSetID) as PartsSubSet;
						if (partssubset != null)
						{
							if (partssubset.Pipes != null && partssubset.Pipes.Count > 0)
							{
								sizeCategory = null;
								partssubset.Pipes[0].GetSizeCategory(ref sizeCategory);

								chainedType = Size.GetSizeType(sizeCategory);
							}
						}

						PartsSubSet partssubset2 = null; // 付属部品サブセット
						// 付属部品数量の設定のために検索 付属部品ノードのためのもの

						foreach (ContainerNode node0 in routeGets0)
						{
							// A node with ID 0 has no entity to update, but it still receives the
							// purpose and flags set after this block.
							if (node0.ID > 0)
							{
								FacilityEntity fentity = FindEntity(node0.ID) as FacilityEntity;
								if (fentity != null)
								{
									// A junction entity is processed only if one of its property
									// IDs contains "Purpose.Purpose". Otherwise the continue skips
									// the node entirely, so its node purpose and flags stay
									// unchanged as well.
									if (node0.Movement.IsJunction())
									{
										// ジャンクション Purpose を持つものを処理する ２００９／５／１３
										bool isPurpose = false;
										StringCollection props = fentity.GetPropertyIDs();
										if (props != null && props.Count > 0)
										{
											foreach (string prop in props)
											{
												if (prop.IndexOf("Purpose.Purpose") >= 0)
												{
													isPurpose = true;
													break;
												}
											}
										}
										if (!isPurpose)
											continue;
									}
									// ノードにぶら下がったエンティティ属性の配置レイヤー・付属材料数量を再設定する
									// 同一レイヤーの時は、中心線も忘れないように 2009/05/20
									bool fissionResult = false;
									// The entity's layer moves only when IsUpPurposeLayer agrees.
									// fissionResult records this so that the node's center lines
									// and single lines follow the entity onto the same layer.
									if (IsUpPurposeLayer(node0, fentity))
									{
										fentity.LayerID = id_temp; // "Route"				
										fissionResult = true;
									}
									// The purpose is set whatever the layer decision was, and
									// SetSingleLength is called after it so the accessory quantity
									// is recomputed under the new purpose.
									fentity.PurposeID = pur1.ID;
									fentity.SetSingleLength(); // 付属材料数量の設定

									if (node0 != null  && fissionResult)
									{
										// 中心線を配置レイヤーへ移動する対応 2009/05/20
										int n;
										// Center lines are reached through the node's indexer and
										// accessory lines through get_SingleID. Only IDs that
										// resolve to a SingleLine are moved.
										for (n = 0; n < node0.CenterIDCount; n++)
										{
											SingleLine single = FindEntity(node0[n]) as SingleLine;
											if (single != null)
											{
												single.LayerID = id_temp; // "Route"
											}
										}
										// 付属材料をを配置レイヤーへ移動する対応 2013/07/27
										for (n = 0; n < node0.SingleIDCount; n++)
										{
											SingleLine single = FindEntity(node0.get_SingleID(n)) as SingleLine;
											if (single != null)
											{
												single.LayerID = id_temp; // "Route"
											}
										}
									}

								}
							}

							// 上のレイヤーも再設定する
							node0.PurposeID = pur1.ID;
							// Flag is assigned, which replaces earlier flags with Remake; FlagOr
							// below adds a further flag on top.
							node0.Flag = ContainerNode.WorkFlag.Remake;
							// The parts subset is copied only when it differs from routenode1's
							// and IsUpPartsSubSetID allows it for the chained type.
							if (node0.PartsSubSetID != routenode1.PartsSubSetID && IsUpPartsSubSetID(node0, partssubset2, chainedType))
							{
								// When routenode1 is a junction, only nodes with no subset (ID 0)
								// take its subset, but the rework flag below is still added.
								if (!routenode1.Movement.IsJunction() || node0.PartsSubSetID == 0) // 2007/09/07
								{
									node0.PartsSubSetID = routenode1.PartsSubSetID;
								}
								// 次からは Flag を使って処理する 2011/06/01
								if (node0.Movement.IsRoute())
								{
									// The flag depends on the node's movement kind: route nodes
									// get RemakeAttribute, flexible nodes get RemakeUnconditional,
									// and all others get Remake.
									node0.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
								}
								else if (node0.Movement.IsFlexible())
								{
									node0.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
								}
								else
								{
									node0.FlagOr = ContainerNode.WorkFlag.Remake;
								}
							}
						}
					}
					// 部品サブセットの再設定で改めて取得できる様に変更する
					if(CommonAttribute != null)
					{
						// The container's common attribute takes the new purpose and the resolved
						// layer, so later parts-subset lookups see the merged values.
						CommonAttribute.PurposeID = pur1.ID;
						// 配管材料矢印を表示するために付属材料のレイヤーを属性の
						CommonAttribute.LayerID = id_temp; // "Route"
					}
				}
				else if (IsNoSettingPurpose(routenode1))
				{
					// forciblyRoute0Layer lets this branch run even when routenode0 also has no
					// purpose setting.
					if (forciblyRoute0Layer || IsSettingPurpose(routenode0))
					{
						ContainerNodeCollection routeGets = deleteContainer.GetNodesWithParameter(arg, routenode1);
						if (routeGets != null)
						{
							// deleteContainer is backed up before its nodes and entities are
							// modified below; the early returns that follow come after this call.
							deleteContainer.Backup();
							// ノードのルート属性分岐に対して、対象の属性レイヤー・コードを検索します 2013/07/27
							id_temp = GetLayerID(routenode0.ID); // "Route"
							if (id_temp == 0)
							{
								ContainerNodeCollection routeGets0 = GetNodesWithParameter(arg, routenode0);
								foreach (ContainerNode node0 in routeGets0)
								{
									id_temp = GetLayerID(node0.ID); // "Route"
									if (id_temp != 0) break;
								}
								if (id_temp == 0)
								{
									if (CommonAttribute == null)
										return;
									uint layerid = CommonAttribute.LayerID;
									if (layerid == 0)
										return;
									id_temp = layerid;
								}
							}

							// 配管材料のノードを探し、属性レイヤー・コードを検索する ２００９／５／１３
							string sizeCategory = null;

							SizeType chainedType = SizeType.Pipe;
							// Here the chained type comes from routenode1's parts subset, the side
							// being rewritten.
							PartsSubSet partssubset = FindEntity(routenode1.PartsSubSetID) as PartsSubSet;
							if (partssubset != null)
							{
								if (partssubset.Pipes != null && partssubset.Pipes.Count > 0)
								{
									sizeCategory = null;
									partssubset.Pipes[0].GetSizeCategory(ref sizeCategory);

									chainedType = Size.GetSizeType(sizeCategory);
								}
							}

							// ノードにぶら下がったエンティティ属性の配置レイヤーを再設定する
							PartsSubSet partssubset0 = null; // 付属部品サブセット

							foreach (ContainerNode node0 in routeGets)
							{
								if (node0.ID > 0)
								{
									FacilityEntity fentity = FindEntity(node0.ID) as FacilityEntity;

									if (fentity != null)
									{
										if (node0.Movement.IsJunction())
										{
											// ジャンクション Purpose を持つものを処理する ２００９／５／１３
											bool isPurpose = false;
											StringCollection props = fentity.GetPropertyIDs();
											if (props != null && props.Count > 0)
											{
												foreach (string prop in props)
												{
													if (prop.IndexOf("Purpose.Purpose") >= 0)
													{
														isPurpose = true;
														break;
													}
												}
											}
											if (!isPurpose)
												continue;
										}

										// 同一レイヤーの時は、中心線も忘れないように 2009/05/20
										bool fissionResult = false;
										if (IsUpPurposeLayer(node0, fentity))
										{
											fentity.LayerID = id_temp; // "Route"
											fissionResult = true;
										}

										fentity.PurposeID = pur0.ID;
										fentity.SetSingleLength(); // 付属材料数量計算 2010/12/24
										
										if (node0 != null && fissionResult)
										{
											// 中心線を配置レイヤーへ移動する対応 2009/05/20
											int n;
											for (n = 0; n < node0.CenterIDCount; n++)
											{
												SingleLine single = FindEntity(node0[n]) as SingleLine;
												if (single != null)
												{
													single.LayerID = id_temp; // "Route"
												}
											}
											// 付属材料をを配置レイヤーへ移動する対応 2013/07/27
											for (n = 0; n < node0.SingleIDCount; n++)
											{
												SingleLine single = FindEntity(node0.get_SingleID(n)) as SingleLine;
												if (single != null)
												{
													single.LayerID = id_temp; // "Route"
												}
											}
										}
									}
								}

								// 上のレイヤーも再設定する
								node0.PurposeID = pur0.ID;
								node0.Flag = ContainerNode.WorkFlag.Remake;
								// Unlike the first branch, there is no junction guard here, so a
								// differing subset is always replaced when IsUpPartsSubSetID
								// allows it.
								if (node0.PartsSubSetID != routenode0.PartsSubSetID && IsUpPartsSubSetID(node0, partssubset0, chainedType))
								{
									node0.PartsSubSetID = routenode0.PartsSubSetID;
									// 次からは Flag を使って処理する 2011/06/01
									if (node0.Movement.IsRoute())
									{
										node0.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
									}
									else if (node0.Movement.IsFlexible())
									{
										node0.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
									}
									else
									{
										node0.FlagOr = ContainerNode.WorkFlag.Remake;
									}
								}
							}
						}
					}
				}

				// Keeps this container reachable until the end of the method.
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}
		private void UnionPurpose(Facility.Container deleteContainer, ContainerNode routenode0, ContainerNode routenode1)
		{
		    UnionPurpose(deleteContainer, routenode0, routenode1, false);
		}
		/// <summary>
		/// 選択図の境界ノードを選択図に加え、指定したリスト名で VisiableSwitch を移動リストに登録する。
		/// 境界ノードは可動可能ノードのみを探す
		/// </summary>
		/// <param name="group">移動元の選択図</param>
		private void SetBoundary(SelectionNodes group)
		{
			ContainerNode boundaryNode;
			ContainerNodeCollection nodes = new ContainerNodeCollection();  // 境界ノード
			// A selected node that has a neighbor outside the selection marks a boundary. For a
			// route node the outside neighbor is taken as the boundary, otherwise the selected
			// node itself, and either is normalized with GetMainNode.
			foreach (ContainerNode node in group.Selection)
			{
				for (int n = 0; n < node.NodeCount; n++)
				{
					if (!group.ContainsSelection(node.get_Node(n)))
					{
						boundaryNode = node;
						if (node.Movement.IsRoute())
						{
							boundaryNode = node.get_Node(n);
						}
						boundaryNode = boundaryNode.GetMainNode();

						if (!group.ContainsBoundary(boundaryNode))
						{
							group.AddBoundary(boundaryNode);
							// Boundary nodes that can turn are gathered here and added to the
							// selection only after the loop, so the selection is not changed while
							// it is being enumerated.
							if (boundaryNode.Movement.CanTurn())
							{
								if (!(nodes.Contains(boundaryNode) || group.ContainsSelection(boundaryNode)))
									nodes.Add(boundaryNode);
							}
						}
					}
				}
			}
			foreach (ContainerNode node in nodes)
			{
				group.AddSelection(node);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 境界ノードの方向ベクトル(配置図上)を求める
		///	 境界ノードから境界ノードの直近ルートノードまでの逆向きベクトルを求める
		///	境界が複数を持つ方向ベクトルは一方向となる」を前提とする。」
		/// </summary>
		/// <param name="boundary">境界ノード</param>
		/// <returns>配置図上の方向ベクトル</returns>
		private PointArray SetDrop(ContainerNode boundary)
		{
			int n = 0;
			PointArray groupvector = new PointArray();
			// Returns an empty list for a null node; otherwise it returns a list of direction
			// vectors for the boundary node.
			if (boundary == null)
				return groupvector;
			Point snodeVector = Point.Empty;
			// A wedge node gives at most one vector: start minus end of the line that
			// GetRouteCrossPoint builds from the branch and parent route lines. If either route
			// node is missing or no cross is found, the list is empty.
			if (boundary.IsWedgeNode())
			{
				ContainerNode joinNode = boundary.GetWedgeBranchRouteNode();
				ContainerNode brotherNode = boundary.GetWedgeParentRouteNode();
				if (joinNode != null && brotherNode != null)
				{
					// 1 対 1 の垂直ベクトルを求めます
					Line jLine = default(Line);
					Line brotherLine;
					brotherLine = brotherNode.Movement.GetLine();
					if(GetRouteCrossPoint(joinNode.Movement.GetLine(), brotherLine, ref jLine) == true)
					{
						snodeVector = jLine.S - jLine.E;
						groupvector.Add(snodeVector);
					}
				}
				GC.KeepAlive(this);
				return groupvector;
			}
			n = 0;
			// The incoming point starts at the node's origin. It is replaced by the route-node
			// point found from the last two nodes on the path toward the route node on the parent
			// side, or on branch 0 when there is no parent.
			Point incPoint = boundary.Movement.OrignPoint;
			if (boundary.Parent != null)
			{
				List<ContainerNode> inBoundaryNodes=
					boundary.Parent.GetNodesToRouteNodeOfOtherNodeSide(boundary);
				if (inBoundaryNodes.Count > 1)
				{
					incPoint = GetRouteNodePoint(inBoundaryNodes[inBoundaryNodes.Count - 2], inBoundaryNodes[inBoundaryNodes.Count - 1]);
				}
			}
			else
			{
				if (boundary.get_Branch(0) == null)
				{
					GC.KeepAlive(this);
					return groupvector;
				}
				List<ContainerNode> inBoundaryNodes =
					boundary.get_Branch(0).GetNodesToRouteNodeOfOtherNodeSide(boundary);
				if (inBoundaryNodes.Count > 1)
				{
					incPoint = GetRouteNodePoint(inBoundaryNodes[inBoundaryNodes.Count - 2], inBoundaryNodes[inBoundaryNodes.Count - 1]);
				}
				// Branch 0 already served as the incoming side, so the outgoing loop starts at 1.
				// With a parent, the result has BranchNodeCount entries; without one, it has
				// BranchNodeCount - 1.
				n = 1;
			}
			for (; n < boundary.BranchNodeCount; n++)
			{
				List<ContainerNode> nodes = boundary.get_Branch(n).GetNodesToRouteNodeOfOtherNodeSide(boundary);
				Point  outBoundaryPoint = Point.Empty;
				if (nodes.Count > 1)
				{
					outBoundaryPoint = GetRouteNodePoint(nodes[nodes.Count - 2], nodes[nodes.Count - 1]);
					// Each vector is relative to the incoming point, e.g. incoming (10,0) and
					// branch route point (10,5) give (0,5). A branch path shorter than two nodes
					// contributes Point.Empty.
					outBoundaryPoint -= incPoint;
				}
				groupvector.Add(outBoundaryPoint);
			}
			GC.KeepAlive(this);
			return groupvector;
		}
		/// <summary>
		/// 境界ノードの方向ベクトル(配置図上)を求める
		///	 境界ノードから境界ノードの直近ルートノードまでの逆向きベクトルを求める
		///	境界が複数を持つ方向ベクトルは一方向となる」を前提とする。」
		/// </summary>
		/// <param name="group">移動元の集合</param>
		private void SetDrop(SelectionNodes group)
		{
			foreach (ContainerNode node in group.Boundary)
			{
				// Stores each boundary node's vector list in the group under that node, replacing
				// any earlier list.
				group[node] = SetDrop(node);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 接続ノードの収集
		/// </summary>
		/// <param name="node">移動する対象ノード</param>
		/// <param name="ids">移動対象のidセット</param>
		/// <param name="group">選択図</param>
		/// <param name="flag">グループ生成フラグ</param>
		/// <param name="moveVector">移動ベクトル</param>
		private void CollectingConnection(ContainerNode node, UInt32Collection ids, SelectionNodes group, short flag, Point moveVector)
		{
			// Order matters: first the flood fill from node, then a pass that pulls in neighbors
			// whose links are covered, then neck adjustments, then boundary and drop vectors.
			AroundConnection(node, ids, group);
			BetweenConnection(ids, group, moveVector);
			ContainerNode removeNode;
			List<ContainerNode> nodes;
			int n;
			// The count is taken before the loop, so nodes added during it are not revisited.
			int selectionCount = group.SelectionCount;
			List<ContainerNode> addNeckNodes = new List<ContainerNode>(); // 垂れ継手のパイプノード
			for (int n0 = 0; n0 < selectionCount; n0++)
			{
				removeNode = group.get_Selection(n0);
				if (removeNode.Movement.IsJunction())
				{
					// For a selected junction, each path toward a route node is checked. If the
					// far route node is unselected and a neck, and the chained item between the
					// first two path nodes is a neck connection with No > 0, the far node joins
					// the selection with RemakePoint.
					for (int n1 = 0; n1 < removeNode.ParentNodeCount + removeNode.BranchNodeCount; n1++)
					{
						nodes = removeNode.get_Node(n1).GetNodesToRouteNodeOfOtherNodeSide(removeNode);
						if (nodes != null && nodes.Count > 1 && !group.ContainsSelection(nodes[nodes.Count - 1]))
						{
							if (IsNeck(nodes[nodes.Count - 1]))
							{
								ChainedItem chainedItem = GetChainedItem(nodes[0], nodes[1]);
								if (chainedItem != null && chainedItem.IsNeckConnectType() && chainedItem.No > 0)
								{
									group.AddSelection(nodes[nodes.Count - 1]);
									nodes[nodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakePoint;
								}
							}
						}
					}
				}
				else if (removeNode.Movement.IsRoute() && IsNeck(removeNode))
				{
					// A selected neck route node linked to an unselected neighbor through a neck
					// connection is recorded for removal. The same node may be recorded more than
					// once.
					for (int chainNo = 0; chainNo < removeNode.ParentNodeCount + removeNode.BranchNodeCount; chainNo++)
					{
						if (removeNode.get_Node(chainNo) != null  && !group.ContainsSelection(removeNode.get_Node(chainNo)))
						{
							ChainedItem chainedItem = GetChainedItem(removeNode.get_Node(chainNo), removeNode);
							if (chainedItem != null && chainedItem.IsNeckConnectType() && chainedItem.No > 0)
							{
								addNeckNodes.Add(removeNode);
							}
						}
					}
				}
			}
			// Recorded neck nodes are removed from the selection and flagged Remake. A duplicate
			// entry is skipped because the node is no longer selected.
			for (n = 0; n < addNeckNodes.Count; n++)
			{
				if (group.ContainsSelection(addNeckNodes[n])) // "ec407" で選択図に加わっているかチェック 2009/05/01
				{
					addNeckNodes[n].Flag = ContainerNode.WorkFlag.Remake;
					group.RemoveSelection(addNeckNodes[n]);
				}
			}
			// Bit 256 of flag requests one more BetweenConnection pass.
			if ((flag & 256) != 0)
			{
				BetweenConnection(ids, group, moveVector);
			}
			SetBoundary(group); // 注意 後でDefinitelyNodeを加えるとき使う AddChildrenConnection, ExtractionRelationBoundary でも使います
			// Bit 12 (value 4096) of flag selects rotation, e.g. flag 0x1100 sets both this and
			// the extra pass above.
			byte jchk = (byte)((((ushort)flag) >> 12) & 1);
			// If AddDefinitelyNode added nodes, the boundary is cleared and rebuilt after another
			// BetweenConnection pass, so SetDrop sees the final boundary.
			if (AddDefinitelyNode(group, (jchk == 1)))
			{
				group.ClearBoundary();
				BetweenConnection(ids, group, moveVector);
				SetBoundary(group); // T ジョイントなら変わるかも 中の方のジョイントは移動しない方向です。
			}
			SetDrop(group);
		}
		/// <summary>
		/// 境界ノードに接続する確定ノードを選択図に加える
		/// </summary>
		/// <param name="group">選択図</param>
		/// <param name="isRotate">回転するもの 2010/12/17</param>
		private bool AddDefinitelyNode(SelectionNodes group, bool isRotate)
		{
			double continuum0 = 0;
			double continuum1 = 0;
			bool isUpdate = false;
			foreach (ContainerNode node in group.Boundary)
			{
				// Only boundary nodes whose parts can change are considered.
				if (!node.Movement.CanChangeParts()) continue; // 垂れ継手の処理は単独配管上で行うので制御部品は含まない
				if (node.IsJointT() || node.IsJointX())
				{
					// When not rotating, a T or X joint brings in its cleanout nodes, but only if
					// there are more than two of them and none is already selected.
					if (!isRotate)
					{
						List<ContainerNode> nodes1 = GetJointwithCleanoutNodes(node, Database);
						if (nodes1 != null && nodes1.Count > 2)
						{
							bool selectExistent = true;
							foreach (ContainerNode node1 in nodes1)
							{
								if (group.ContainsSelection(node1))
									selectExistent = false;
							}
							if (selectExistent)
							{
								foreach (ContainerNode node1 in nodes1)
								{
									group.AddSelection(node1);
								}
								isUpdate = true;
							}
						}
					}
				}

				int count = node.ParentNodeCount + node.BranchNodeCount;
				int index;
				// Nodes with a single connection have nothing further to pull in.
				if (count == 1)
				{
					continue;
				}

				for (index = 0; index < node.NodeCount; index++)
				{
					// For each connection a path toward the route node is taken; only paths whose
					// far end is unselected are considered.
					List<ContainerNode> fnodes = node.GetNodesToRouteNode(index);
					if (fnodes != null && fnodes.Count > 1 && !group.ContainsSelection(fnodes[fnodes.Count - 1]))
					{
						// 分岐接続の場合
						if (node.IsParallelNode())
						{
							ContainerNode inodes = fnodes[fnodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(fnodes[fnodes.Count - 2]);
							if (inodes != null)
							{
								// Parallel case: the branching node beyond the far end must have
								// one connection and ID 0, and the far end's entity must not be a
								// display primitive. Then that node, the far end and the whole
								// path are selected.
								if ((inodes.ParentNodeCount + inodes.BranchNodeCount) == 1)
								{
									if (inodes.ID == 0)
									{
										FacilityEntity entity = FindFacilityEntity(fnodes[fnodes.Count - 1]);
										if (entity != null && !entity.IsDisplayPrimitive())
										{
											ContainerNodeCollection fissionNodes = new ContainerNodeCollection();
											fissionNodes.Add(inodes);
											fissionNodes.Add(fnodes[fnodes.Count - 1]);
											foreach (ContainerNode node0 in fissionNodes)
											{
												group.AddSelection(node0);
											}

											foreach (ContainerNode node0 in fnodes)
											{
												group.AddSelection(node0);
											}

											isUpdate = true;
										}
									}
								}
							}
						}
						else
						{
							// 視認連続連結を探して抽出図に加える
							List<ContainerNode> inodes = GetContinuumNode(fnodes[fnodes.Count - 1], fnodes[fnodes.Count - 2], ref continuum0, ref continuum1);
							if (inodes != null && inodes.Count > 0)
							{
								ContainerNode lastNode = null;
								// lastNode is the end of the continuous run opposite the path's
								// far end.
								if (ReferenceEquals(fnodes[fnodes.Count - 1], inodes[0]))
									lastNode = inodes[inodes.Count - 1];
								else
									lastNode = inodes[0];
								// Only runs ending in shape type "C" are added. They are skipped
								// for an inpre machine entity, or when the entity's chained item
								// count does not match the shape's port numbers.
								if (lastNode.ShapeType == "C")
								{
									FacilityEntity fentity = FindFacilityEntity(lastNode);
									if (fentity != null)
									{
										if (fentity.IsInpreMachine() || (fentity.ChainedItems != null && !lastNode.IsMatchPortNoForShapeType((short)fentity.ChainedItems.Count)))
											continue;
									}
									short portNo = (short)fnodes[0].GetPortNo(fnodes[1]);
									if (node.NodeCount >= 3)
									{
										// For a node with three or more connections reached at
										// port 1 or 2, the route node on the opposite port (2 or
										// 1) must already be selected. Otherwise the run is
										// skipped.
										if (portNo <= 2)
										{
											ContainerNode fiissionNode = null;
											if (portNo == 1)
												fiissionNode = node.GetRouteNodeOfPortNoSide(2);
											else if (portNo == 2)
												fiissionNode = node.GetRouteNodeOfPortNoSide(1);
											if (fiissionNode == null)
												continue;
											if (!group.ContainsSelection(fiissionNode))
												continue;
										}
									}
									foreach (ContainerNode insertNode in inodes)
									{
										group.AddSelection(insertNode);
									}
									foreach (ContainerNode addNode in fnodes)
									{
										group.AddSelection(addNode);
									}
									isUpdate = true;
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			// True when any node was added, which makes the caller rebuild the boundary.
			return isUpdate;
		}
		/// <summary>
		/// 1回のCheckNodeSelectionで使う移動ノードを選び出しグループ生成する
		/// </summary>
		/// <param name="ids">移動対象のidセット</param>
		/// <param name="group">選択図</param>
		private void AroundConnection(ContainerNode node, UInt32Collection ids, SelectionNodes group)
		{
			if (node != null)
			{
				if (node.ID != 0)
				{
					// A node's ID is consumed from ids; if it was there, the node is marked
					// RemakeMove.
					if (ids.Remove(node.ID))
					{
						node.FlagOr = ContainerNode.WorkFlag.RemakeMove;
					}
				}
				// The node is selected before its neighbors are visited, so the ContainsSelection
				// check stops recursion on cycles.
				group.AddSelection(node);
				for (int n = 0; n < node.ParentNodeCount + node.BranchNodeCount; n++)
				{
					if (!group.ContainsSelection(node.get_Node(n)))
					{
						// A neighbor with a nonzero ID that is not a move target, next to a route,
						// junction, inpre machine or module, is not entered. Instead, from a route
						// node, the recursion jumps to the main node at the end of the parent-side
						// or branch-side path through that neighbor. It does so only if that node
						// is unselected and still in ids.
						if (!ids.Contains(node.get_Node(n).ID) && node.get_Node(n).ID != 0)
						{
							if (node.Movement.IsRoute()
								|| node.get_Node(n).Movement.IsRoute()
								|| node.get_Node(n).Movement.IsJunction()
								|| IsInpreMachineNode(node.get_Node(n))
								|| IsModuleNode(node.get_Node(n))
								)
							{
								if (node.IsRoute())
								{
									List<ContainerNode> nodes = node.GetNodesToMainNodeOfParentSide();
									if (nodes != null && nodes.Contains(node.get_Node(n)))
									{
										if (!group.ContainsSelection(nodes[nodes.Count - 1]) && ids.Contains(nodes[nodes.Count - 1].ID))
										{
											AroundConnection(nodes[nodes.Count - 1], ids, group);
										}
									}
									else
									{
										nodes = node.GetNodesToMainNodeOfBranchSide();
										if (nodes != null && nodes.Contains(node.get_Node(n)))
										{
											if (!group.ContainsSelection(nodes[nodes.Count - 1]) && ids.Contains(nodes[nodes.Count - 1].ID))
											{
												AroundConnection(nodes[nodes.Count - 1], ids, group);
											}
										}
									}
								}
								continue;
							}
						}
						// Neighbors with ID 0, or whose ID is still in ids, are entered directly.
						AroundConnection(node.get_Node(n), ids, group);
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 図面変更モードでエンドポイント接続を行うでルートノードまでのすべてのノードが 移動ノード集合に含まれない時だけ、
		/// 中間の線分の接続を見て 2 点の接続不可部分を移動点列に加える。
		/// </summary>
		private void BetweenConnection(UInt32Collection ids, SelectionNodes group, Point moveVector)
		{
			// SelectionCount is read on each pass, so nodes that AroundConnection adds during the
			// loop are scanned too.
			for (int index0 = 0; index0 < group.SelectionCount; index0++)
			{
				ContainerNode node = group.get_Selection(index0);
				for (int route0 = 0; route0 < node.ParentNodeCount + node.BranchNodeCount; route0++)
				{
					ContainerNode rnode0 = node.get_Node(route0).GetMainNode();
					if (rnode0 != null && !group.ContainsSelection(rnode0))
					{
						// An unselected neighbor main node is considered if it is a route, or
						// movable and not an inpre machine. Flooding restarts from it when
						// IsSelectionNodeAllContains allows.
						if (rnode0.Movement.IsRoute() || (rnode0.Movement.CanMove() && !IsInpreMachineNode(rnode0)))
						{
							if (IsSelectionNodeAllContains(rnode0, group, ids, moveVector))
							{
								AroundConnection(rnode0, ids, group);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// 選択図に含まれないノード、ID が
		/// </summary>
		private bool IsSelectionNodeAllContains(ContainerNode node, SelectionNodes group, UInt32Collection ids, Point moveVector)
		{
			// A route node qualifies only if every non-null neighbor main node is selected or
			// still in ids.
			if (node.Movement.IsRoute())
			{
				moveVector.UnitVector();
				for (int n1 = 0; n1 < node.ParentNodeCount + node.BranchNodeCount; n1++)
				{
					ContainerNode subnode;

					subnode = node.get_Node(n1);
					if (subnode != null)
					{
						subnode = subnode.GetMainNode();
						if (!group.ContainsSelection(subnode) && !ids.Contains(subnode.ID))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
				return true;
			}
			else
			{
				// A non-route node qualifies as soon as one unselected route node around its main
				// node is still in ids.
				ContainerNode parentnode = node.GetMainNode();
				for (int n1 = 0; n1 < parentnode.ParentNodeCount + parentnode.BranchNodeCount; n1++)
				{
					ContainerNode subnode = parentnode.GetRouteNode(n1);
					if (subnode != null && !group.ContainsSelection(subnode))
					{
						if (ids.Contains(subnode.ID))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			return false;
		}
		private bool IsBoundaryNodeContains(ContainerNode node, SelectionNodes group)
		{
			if (node == null)
				return false;
			bool HitNode = false;
			bool NoHitNode;
			NoHitNode = false;
			// True only when the route nodes around the node are partly selected and partly not.
			// For example, with two route nodes of which one is selected, the result is true; null
			// route nodes are ignored.
			for (int n1 = 0; n1 < node.ParentNodeCount + node.BranchNodeCount; n1++)
			{
				ContainerNode tmp = node.GetRouteNode(n1);
				if (tmp != null)
				{
					if (group.ContainsSelection(tmp))
					{
						HitNode = true;
					}
					else
					{
						NoHitNode = true;
					}
				}
			}
			if (HitNode && NoHitNode)
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
	}
}
