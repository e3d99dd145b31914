/*
 * Searches the connection graph of ContainerNode objects for several purposes: gathering a
 * refrigerant system's entities and branch links, collecting an unbranched run, choosing pipes to
 * support, and finding the first route entity on the way to an end node. The last two methods
 * check fire-compartment penetrations and place dampers. Most searches are iterative depth-first
 * walks: a visited HashSet, a node Stack and a parallel int Stack that records which neighbour
 * index (0 to ParentNodeCount+BranchNodeCount-1, read through get_Node) was being followed. The
 * penetration method edits nodes after Backup() and rebuilds them with CreateParts(0, null).
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Db = ValleLia.Databases;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute {

		/// <summary>
		/// Returns the start entity plus every facility entity reachable from its node, and
		/// optionally attached SingleLine entities. A reachable entity whose parts subset is
		/// enabled is skipped unless that subset is a refrigerant pipe. The walk does not continue
		/// past a skipped entity.
		/// </summary>
		public Db.DbEntities GetRefrigerantSystemEntities(FacilityEntity entity, [MarshalAs(UnmanagedType.U1)] bool includeSingleLine) {

			// The start entity is added before the node lookup, so even an unconnected entity
			// comes back in a one-element result.
			Db.DbEntities _entities = new Db.DbEntities();
			_entities.Add(entity);

			ContainerNode node0 = this.GetNode(entity.ID);
			if (node0 == null) {
				GC.KeepAlive(this);
				return _entities;
			}

			// The start node is marked visited up front, so a loop back to it is never walked
			// again.
			var hashSet = new HashSet<ContainerNode>();
			hashSet.Add(node0);

			Stack<ContainerNode> stack = new Stack<ContainerNode>();

			// iStack always holds the same number of items as stack. Each entry is the neighbour
			// index of the matching stacked node that was being followed when the walk went down.
			var iStack = new Stack<int>();

			// iStack...一度topのノードに戻ってきたときに、巡回したノードがnodeのどのインデックスだったかを記録しておくスタック ---> 再度トップに戻ってきたときに次のノードに行くため

			ContainerNode node = node0;
			int i = 0;
			while (true) {
				// Trace: start node A has neighbours [B, C]. At i=0 the walk pushes A with index 0
				// and moves to B. When B's neighbours run out, A is popped and i becomes 0+1, so C
				// is examined next.
				if (i >= node.ParentNodeCount + node.BranchNodeCount) {
					// ノードの最後まで到達した（つまり、繋がっているノードがない）場合、スタックを取り出してループして次のノードに行く
					if (stack.Count == 0) {
						break;
					}
					node = stack.Pop();
					i = iStack.Pop() + 1;
				} else {
					var nextNode = node.get_Node(i);
					if (nextNode != null && !hashSet.Contains(nextNode)) {
						hashSet.Add(nextNode);
						FacilityEntity fEntity = this.FindFacilityEntity(nextNode);
						if (fEntity != null) {
							if (fEntity.EnablePropertyPartsSubSet) {
								var procSubSet = this.FindPartsSubSet(nextNode.PartsSubSetID);
								if (procSubSet == null) {
									// No increment of i is needed here. nextNode is already in
									// hashSet, so on the next pass the same index fails the
									// visited test and i advances. As a result, this node is
									// neither collected nor walked through.
									continue;
								}

								if(procSubSet.IsRefrigerantPipe() == false) {
									continue;
								}
							}
							_entities.Add(fEntity);
						}

						// Single-line IDs are gathered for every newly visited node, even one with
						// no facility entity. IDs already in the result are not added twice.
						if (includeSingleLine) {
							for (int j = 0; j < nextNode.SingleIDCount; ++j) {
								if (_entities.Contains(nextNode.get_SingleID(j))) {
									continue;
								}

								SingleLine sEntity = this.FindEntity(nextNode.get_SingleID(j)) as SingleLine;
								if (sEntity != null) {
									_entities.Add(sEntity);
								}
							}
						}

						// Descends into nextNode. The current node and index are saved so the walk
						// can resume at index i+1 on return.
						stack.Push(node);
						iStack.Push(i);
						node = nextNode;
						i = 0;
					} else {
						++i;
					}
				}
			}

			GC.KeepAlive(this);
			return _entities;
		}

		// 冷媒システムの分岐情報の取得
		public List<EntityChainInfo> GetRefrigerantSystemChainInfos(FacilityEntity baseEntity) {
			// Only a junction start node is walked; for any other start, the result is an empty
			// list. Each result entry pairs a reached entity with connectedEntity, the nearest
			// facility entity above it on the current path.
			var ret = new List<EntityChainInfo>();
			var node0 = this.GetNode(baseEntity.ID);
			if (node0 != null && node0.IsJunction()) {
				var hashSet = new HashSet<ContainerNode>();
				hashSet.Add(node0);

				Stack<ContainerNode> stack = new Stack<ContainerNode>();
				var connectedEntities = new Stack<FacilityEntity>();
				var iStack = new Stack<int>();

				// iStack...一度topのノードに戻ってきたときに、巡回したノードがnodeのどのインデックスだったかを記録しておくスタック ---> 再度トップに戻ってきたときに次のノードに行くため

				ContainerNode node = node0;
				FacilityEntity connectedEntity = baseEntity;
				int i = 0;
				while (true) {
					if (i >= node.ParentNodeCount + node.BranchNodeCount) {
						// ノードの最後まで到達した（つまり、繋がっているノードがない）場合、スタックを取り出してループして次のノードに行く
						if (stack.Count == 0) {
							break;
						}
						node = stack.Pop();
						// connectedEntity is restored together with the node, so the pairing
						// follows the path being walked back up and not the last entity found.
						connectedEntity = connectedEntities.Pop();
						i = iStack.Pop() + 1;
					} else {
						var nextNode = node.get_Node(i);
						if (nextNode != null && !hashSet.Contains(nextNode)) {
							hashSet.Add(nextNode);
							FacilityEntity fEntity = this.FindFacilityEntity(nextNode);
							if (fEntity != null) {
								if (fEntity.EnablePropertyPartsSubSet) {
									var procSubSet = this.FindPartsSubSet(nextNode.PartsSubSetID);
									if (procSubSet == null) {
										// As in GetRefrigerantSystemEntities, the node stays
										// marked visited, so later passes skip it and it gets no
										// chain entry.
										continue;
									}

									if (procSubSet.IsRefrigerantPipe() == false) {
										continue;
									}
								}
								ret.Add(new EntityChainInfo(fEntity, connectedEntity));

								// 配管もしくは菅曲げであれば、菅曲げで分岐がなく、連続していれば、菅曲げ部を辿る
								if (fEntity.IsRefrigerantPipe() || fEntity.IsPipeBend()) {
									// Element 0 of the returned list is skipped. Later elements
									// are absorbed while each is unvisited and is either a route
									// node, a node with no facility entity, or a pipe bend. The
									// walk then continues from the last absorbed node, and
									// absorbed nodes get no chain entry of their own.
									var _nodes = nextNode.GetNodes_BendNodeOfOtherNodeSide(node);
									for (var j = 1; j < _nodes.Count; ++j) {
										var node2 = _nodes[j];
										if (hashSet.Contains(node2)) {
											break;
										}
										if (!node2.IsRoute()) {
											// ルート以外のエンティティの場合、菅曲げであれば辿る
											var fEntity2 = FindFacilityEntity(node2);
											if (fEntity2 != null && !fEntity2.IsPipeBend()) {
												break;
											}
										}

										hashSet.Add(node2);
										nextNode = node2;
									}
								}
							}

							stack.Push(node);
							connectedEntities.Push(connectedEntity);
							iStack.Push(i);
							node = nextNode;
							// Nodes with no facility entity keep the previous connectedEntity, so
							// their children are paired with the last real entity above them.
							connectedEntity = fEntity ?? connectedEntity;
							i = 0;
						} else {
							++i;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 繋がったエンティティにおいて、分岐のないエンティティのみ取得する
		/// </summary>
		/// <param name="baseEntity"> 繋がりに使用するエンティティ </param>
		/// <param name="connectNo">　baseEntityの繋がりポートNo </param>
		/// <param name="nextEntity"> 次のエンティティ </param>
		/// <returns> 分岐のないエンティティのみリストで返す </returns>
		public List<FacilityEntity> GetUnbranchedEntities(FacilityEntity baseEntity, short connectNo, ref FacilityEntity nextEntity) {
			// Returns the entities along the run leaving baseEntity through port connectNo.
			// nextEntity is only written when the run ends at a branch; otherwise it keeps the
			// caller's value.
			var ret = new List<FacilityEntity>();

			// BaseEntityの連なりノードを取得する
			var node0 = this.GetNode(baseEntity.ID);
			if (node0 == null) {
				GC.KeepAlive(this);
				return ret;
			}

			// BaseEntityの指定したポート番号のノードを取得する
			var node_target = node0.GetNodeOfPortNoSide(connectNo);
			if (node_target == null) {
				GC.KeepAlive(this);
				return ret;
			}

			var nodes = node_target.GetNodes_BentnessNodeOfOtherNodeSide(node0);
			var lastNode = nodes[nodes.Count - 1];
			// A last node that is a junction, or whose neighbour count is not exactly 1, is a
			// branch point. It is moved out of the list and into nextEntity. A count of exactly 1
			// is a dead end and stays in the run.
			if(lastNode.IsJunction() || lastNode.ParentNodeCount + lastNode.BranchNodeCount != 1) {
				// 分岐したノードをnextEntityに格納する
				nodes.RemoveAt(nodes.Count - 1);
				nextEntity = FindFacilityEntity(lastNode);
			}

			// Nodes with no facility entity are dropped, so the result can be shorter than the
			// node list.
			for (var i = 0; i < nodes.Count; ++i) {
				var entity = FindFacilityEntity(nodes[i]);
				if (entity != null) {
					ret.Add(entity); 
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Clears the reverse flag on the nodes of the given entities and rebuilds parts. Entities
		/// with no node are ignored.
		/// </summary>
		public void ClearReverseFlag(Db.DbEntities entities) {
			// Node lookups are gathered between BeginBuffering and EndBuffering. The flag changes
			// are made only after buffering ends.
			BeginBuffering();

			var nodes = new List<ContainerNode>(entities.Count);
			foreach (Db.DbEntity entity in entities) {
				//節点収得
				var node = GetNode(entity.ID);

				if (node != null) {
					nodes.Add(node);
				}
			}
			
			EndBuffering();

			foreach(var node in nodes) {
				if (node.Movement.ReverseFlag) {
					// Set(false) clears the reversal. RemakeUnconditional is then added to FlagOr
					// so that the CreateParts(0, null) call below remakes this node.
					node.Movement.Set(false);
					node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
				}
			}

			CreateParts(0, null);
		}

		/// <summary>
		/// Returns the entities, including single lines, whose pipes a support may cover. A
		/// SingleLine is first mapped to its double route. A null entity, an unmapped SingleLine or
		/// a missing node gives an empty collection.
		/// </summary>
		public Db.DbEntities GetSupportCreateEntities(FacilityEntity routeFacilityEntity, [MarshalAs(UnmanagedType.U1)]bool isPassOverJoint) {
			ContainerNode node = null;
			Db.DbEntities entities = null;
			if (routeFacilityEntity == null) {
				return new Db.DbEntities();
			}
			if (routeFacilityEntity as ValleLia.Entities.Facility.SingleLine != null) {
				var entity = (routeFacilityEntity as ValleLia.Entities.Facility.SingleLine).GetDoubleRoute();
				if (entity == null) {
					GC.KeepAlive(this);
					return new Db.DbEntities();
				}
				node = GetNode(entity.ID);
			}
			else {
				node = GetNode(routeFacilityEntity.ID);
			}

			// node null check
			if (node == null)
			{
				GC.KeepAlive(this);
				return new Db.DbEntities();
			}

			//==========================================================
			//垂直部分
			//==========================================================
			List<ContainerNode> seachedNodes = null;
			// For a vertical starting pipe, the candidates are its parallel nodes. Otherwise a
			// recursive search runs with a vertical bypass limit of 4000.
			if (node.Movement.IsVertical()) {
				seachedNodes = node.GetParallel();
			}

			//==========================================================
			//垂直部分以外
			//==========================================================
			else {
				seachedNodes = GetNodesWithSupportCreate(isPassOverJoint, node, 4000);
			}

			//取得エンティティ
			entities = new Db.DbEntities();
			GetNodesEntities(seachedNodes, ref entities);
			GetNodesSingleLineEntities(seachedNodes, ref entities);

			return entities;
		}

		/// <summary>
		/// サポート対象配管を探索し、走査しているリストに格納する
		/// </summary>
		/// <param name="isPassOverJoint"> TEE接続、エルボ接続を跨ぐ </param>
		/// <param name="node"> 探索場所のノード </param>
		/// <param name="verticalLengthLimit"> 垂直配管を跨ぐ(バイパスする)上限長さ </param>
		/// <param name="nodes"> 探索しているリスト </param>
		public void GetNodesWithSupportCreate([MarshalAs(UnmanagedType.U1)] bool isPassOverJoint, ContainerNode node, double verticalLengthLimit, List<ContainerNode> nodes) {
			// Depth-first search that appends acceptable nodes to nodes and recurses through every
			// neighbour of each accepted node. Whichever node is added first becomes nodes[0], and
			// every later node must match its PurposeID. The first node therefore faces no purpose
			// check.
			if(node == null) {
				return;
			}

			// 閉じたループを排除する
			if (nodes.Contains(node)) {
				GC.KeepAlive(this);
				return;
			}

			if (node.IsRoute() == true) {
				//==========================================================
				//配管系ノードで収得されていた場合
				//==========================================================	

				if(nodes.Count > 0) {
					// 終点側の用途ID
					var routeNode = nodes[0];
					// 用途IDが異なればサポート計算時には対象としない
					if (routeNode.PurposeID != node.PurposeID) {
						GC.KeepAlive(this);
						return;
					}
				}

				var fe = FindFacilityEntity(node);
				if (fe == null) {
					return;
				}

				// シャフトの配下は跨ぐ判定は行わない
				// 2021/11/12 WBS-Issue-No.VSTS104666 No.5
				if (fe.IsShaft) {
					GC.KeepAlive(this);
					return;
				}

				// A vertical route is bypassed only when both its own line and its expanded
				// straight run are shorter than the limit. A length near the limit counts as
				// reaching it. Example with limit 4000: a 2500 vertical pipe whose expanded
				// straight run is 4500 is rejected at the second check.
				if (node.Movement.IsVertical()) {
					var line = node.Movement.GetLine();
					var nodeLength = line.Length();
					// 上限長さより長い場合は探索対象外
					if (nodeLength >= verticalLengthLimit || Math.Calc.IsNearValue(nodeLength, verticalLengthLimit)) {
						// 長さが上限を超えると伸ばさないので、サポートは作成しない
						GC.KeepAlive(this);
						return;
					}

					var line2 = node.GetLineByExpandStraightRoutes();
					var nodeLength2 = line2.Length();
					if (nodeLength2 >= verticalLengthLimit || Math.Calc.IsNearValue(nodeLength2, verticalLengthLimit)) {
						GC.KeepAlive(this);
						return;
					}
				}

				nodes.Add(node);
			} else {
				// A non-route node (a fitting) is accepted only if its parts can change or the
				// route moves it, its PurposeID matches, and either joints may be crossed or it is
				// S-shaped.
				if (!node.Movement.CanChangeParts() && !IsMoveByRoute(node)) {
					GC.KeepAlive(this);
					return;
				}

				if (nodes.Count > 0) {
					// 終点側の用途ID
					var routeNode = nodes[0];
					// 用途IDが異なればサポート計算時には対象としない
					if (routeNode.PurposeID != node.PurposeID) {
						GC.KeepAlive(this);
						return;
					}
				}

				// 継手を跨がない場合はS字のみをバイパス可能とする
				if (!isPassOverJoint && !node.IsShapeS()) {
					GC.KeepAlive(this);
					return;
				}

				nodes.Add(node);
			}


			//==========================================================
			//連なるノード
			//==========================================================
			for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i) {
				GetNodesWithSupportCreate(isPassOverJoint, node.get_Node(i), verticalLengthLimit, nodes);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// サポート対象配管を探索し、探索結果を返す
		/// </summary>
		/// <param name="isPassOverJoint"> TEE接続、エルボ接続を跨ぐ </param>
		/// <param name="node"> 探索場所のノード </param>
		/// <param name="verticalLengthLimit"> 垂直配管を跨ぐ(バイパスする)上限長さ </param>
		/// <returns> 探索結果リスト </returns>
		public List<ContainerNode> GetNodesWithSupportCreate([MarshalAs(UnmanagedType.U1)] bool isPassOverJoint, ContainerNode node, double verticalLengthLimit) {
			// Convenience overload that starts with an empty list and returns the nodes it
			// collected, in visit order.
			var list = new List<ContainerNode>();
			GetNodesWithSupportCreate(isPassOverJoint, node, verticalLengthLimit, list);
			return list;
		}

		/// <summary>
		/// Depth-first walk from startEntity's node toward endEntity's node. The walk only enters
		/// nodes with ID 0 or IDs contained in entities. It returns the first displayable route
		/// entity on the path that reaches the end node, and writes into nearPortNo that entity's
		/// port facing the previous node. If the end node is not reached, it returns null and
		/// leaves nearPortNo unchanged.
		/// </summary>
		public FacilityEntity GetNextRouteEntity(FacilityEntity startEntity, FacilityEntity endEntity, DbEntities entities, ref int nearPortNo) {

			// 開始ノードを探す...連結ルートの始点
			ContainerNode node0 = this.GetNode(startEntity.ID);
			if (node0 == null) {
				GC.KeepAlive(this);
				return null;
			}

			// 終了ノード
			ContainerNode toNode = this.GetNode(endEntity.ID);
			if (toNode == null) {
				GC.KeepAlive(this);
				return null;
			}


			var hashSet = new HashSet<ContainerNode>();
			hashSet.Add(node0);

			Stack<ContainerNode> stack = new Stack<ContainerNode>();
			var iStack = new Stack<int>();

			// iStack...一度topのノードに戻ってきたときに、巡回したノードがnodeのどのインデックスだったかを記録しておくスタック ---> 再度トップに戻ってきたときに次のノードに行くため

			ContainerNode node = node0;
			int i = 0;

			FacilityEntity retEntity = null;
			ContainerNode retNode = null;
			int retNearPortNo = 0;
			while (true) {
				if (i >= node.ParentNodeCount + node.BranchNodeCount) {
					// ノードの最後まで到達した（つまり、繋がっているノードがない）場合、スタックを取り出してループして次のノードに行く
					if (stack.Count == 0) {
						break;
					}
					// A candidate found on a branch that was fully walked without reaching the end
					// node is dropped. A later branch can then choose its own candidate.
					if (retNode != null && ContainerNode.ReferenceEquals(node, retNode)) {
						retNode = null;
						retEntity = null;
						retNearPortNo = 0;
					}
					node = stack.Pop();
					i = iStack.Pop() + 1;
				} else {
					var nextNode = node.get_Node(i);
					if (nextNode != null && !hashSet.Contains(nextNode)) {
						hashSet.Add(nextNode);
						if (nextNode.ID == 0 || entities.Contains(nextNode.ID)) {
							// Only the first qualifying route on the current path is kept; later
							// ones are ignored while a candidate is held.
							if (retNode == null) {
								if (nextNode.IsRoute()) {
									FacilityEntity entity = this.FindFacilityEntity(nextNode);
									if (entity != null && entity.IsDisplayPrimitive()) {
										retNode = nextNode;
										retEntity = entity;
										retNearPortNo = nextNode.GetPortNo(node);
									}
								}
							}
							// If the end node is itself the first qualifying route, it is recorded
							// above and returned at once.
							if (ContainerNode.ReferenceEquals(nextNode, toNode)) {
								//終了ノードまでの道のりなので、配下のノードは検査の必要なし。
								nearPortNo = retNearPortNo;
								GC.KeepAlive(this);
								return retEntity;
							}

							stack.Push(node);
							iStack.Push(i);
							node = nextNode;
							i = 0;
						} else {
							++i;
						}
					} else {
						++i;
					}
				}
			}

			GC.KeepAlive(this);
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool DefinedFireCompartment(FacilityEntity fEntity, Math.Point onPoint, Tools.FireCompartmentPenetrationItem.PenetrationInfo penetrationInfo, double[] lengthList, ref int errorIndex, ref int errorIndexForDamper) {
			double reset_0;
			double reset_1;

			if (penetrationInfo.Length <= 0 && penetrationInfo.DamperLength <= 0) {
				return true;
			}

			ContainerNode node = this.GetNode(fEntity.ID);
			if (node == null) {
				GC.KeepAlive(this);
				return false;
			}
			var nodes = new ContainerNode[2] { node, node };
			var onPoints = new Math.Point[2] { onPoint, onPoint };

			List<ContainerNode>[] fcNodes = new List<ContainerNode>[2] { null, null };

			FacilityEntity routeEntity = FindFacilityEntity(node);
			if (routeEntity == null) {
				return false;
			}

			// For a non-route entity (a fitting), the two directions are port 1 and the port whose
			// vector is opposite to port 1's. Each direction uses the route node on that side.
			if (!routeEntity.IsRoute()) {

				// PORT1
				ChainedItem chainedItem_P1 = routeEntity.get_ChainedItem(1);
				if (chainedItem_P1 == null) {
					GC.KeepAlive(this);
					return false;
				}

				ContainerNode node_P1 = node.GetRouteNodeOfPortNoSide(1);
				if (node_P1 != null) {
					nodes[0] = node_P1;

					fcNodes[0] = node_P1.GetFireCompartmentNodes(Database);
					if (fcNodes[0] != null) {
						// The compartment list is reversed when needed so that, where possible, it
						// starts at the fitting.
						if (fcNodes[0][0].ID != routeEntity.ID) {
							fcNodes[0].Reverse();
						}

						var projectPoint = chainedItem_P1.Project(onPoint);
						var reset_2 = lengthList[0];
						// The allowed length is reduced by the distance from the port point to
						// onPoint's projection, and the search then starts at the port point.
						// Example: lengthList[0]=500 and a distance of 120 leave 380.
						reset_0 = reset_2 - chainedItem_P1.Point.Distance(projectPoint);
						lengthList[0] = reset_0;
						onPoints[0] = chainedItem_P1.Point;
					}
				}

				// PORT1の反対側
				ChainedItem chainedItem_Opposite = routeEntity.get_ChainedItem(routeEntity.ChainedItems.FindVector(-chainedItem_P1.Vector));
				if (chainedItem_Opposite != null) {
					ContainerNode node_Opposite = node.GetRouteNodeOfPortNoSide(chainedItem_Opposite.No);
					if (node_Opposite != null) {
						nodes[1] = node_Opposite;

						fcNodes[1] = node_Opposite.GetFireCompartmentNodes(Database);
						if (fcNodes[1] != null) {
							if (fcNodes[1][0].ID != routeEntity.ID) {
								fcNodes[1].Reverse();
							}

							var projectPoint = chainedItem_Opposite.Project(onPoint);
							var reset_2 = lengthList[1];
							reset_1 = reset_2 - chainedItem_Opposite.Point.Distance(projectPoint);
							lengthList[1] = reset_1;
							onPoints[1] = chainedItem_Opposite.Point;
						}
					}
				}
			} else {
				// For a route, both directions use the same compartment list, and the second copy
				// is reversed.
				fcNodes[0] = node.GetFireCompartmentNodes(Database);
				fcNodes[1] = node.GetFireCompartmentNodes(Database);
				if (fcNodes[1] != null) {
					fcNodes[1].Reverse();
				}
			}

			List<ContainerNode> fcNodesOrg = fcNodes[0];
			// Requires at least three compartment nodes in direction 0. Otherwise the method
			// returns false.
			if (fcNodesOrg != null && fcNodesOrg.Count >= 3) {
				ContainerNode splittedNode = null;
				Math.Point penetrationPoint = new Math.Point();
				double frontLength = 0;
				double backLength = 0;
				bool bConnectionSecour = true;
				bool bFutureConection = true;
				int errorIndex_1 = 0;
				int errorIndex_2 = 0;

				InvestigationFireCompartment(fcNodes[0], onPoints[0], lengthList[0], penetrationInfo.DamperLength, penetrationInfo.MaterialPath, ref splittedNode, ref penetrationPoint,
					ref frontLength, ref bConnectionSecour, penetrationInfo.Damper, ref errorIndex, ref errorIndex_1, true);
				// The same errorIndex is passed to both investigations, so the checks below read
				// the value left by the second call.
				var condition1 = (errorIndex >= 0 && errorIndex_1 >= 0);
				if (condition1 && fcNodes[1] == null) {
					return true;
				}

				InvestigationFireCompartment(fcNodes[1], onPoints[1], lengthList[1], penetrationInfo.DamperLength, penetrationInfo.MaterialPath, ref splittedNode, ref penetrationPoint,
					ref backLength, ref bFutureConection, penetrationInfo.Damper, ref errorIndex, ref errorIndex_2, true);
				var condition2 = (errorIndex >= 0 && errorIndex_2 >= 0);
				if (condition1 == false || condition2 == false) {
					// ダンパの長さがあり、始点終点の配置で失敗した場合は、ダンパ部と貫通部が沿ったかを検出する。
					if (!Math.Calc.IsNearZero(penetrationInfo.DamperLength)) {
						// With a damper length, -1 on both sides is reported as -4. Other failures
						// on both sides report the first side's code unless it is -1. A failure on
						// only one side returns false only when errorIndex is negative.
						if (errorIndex_1 == -1 && errorIndex_2 == -1) {
							errorIndexForDamper = -4;
							GC.KeepAlive(this);
							return false;
						}
						if (errorIndex_1 < 0 && errorIndex_2 < 0) {
							errorIndexForDamper = errorIndex_1 != -1 ? errorIndex_1 : errorIndex_2;
							return false;
						}

						if (errorIndex < 0) {
							return false;
						}
					} else if (errorIndex < 0) {
						return false;
					}
				}

				return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool FireCompartmentPenetrationForDuct(uint routeID, Math.Point onPoint, Tools.FireCompartmentPenetrationItem.PenetrationInfo penetrationInfo, int typeIndex, ref bool damperCreateFailed, [MarshalAs(UnmanagedType.U1)] bool isRouteT16, List<string> excludeRoomNameList) {
			ContainerNode node1_replace_BeforeDevide = null;
			ContainerNode node2_replace_BeforeDevide = null;
			ContainerNode partNode1 = null;
			ContainerNode partNode2 = null;
			damperCreateFailed = false;

			if (penetrationInfo.Length <= 0 && penetrationInfo.DamperLength <= 0) {
				return false;
			}

			ContainerNode node = this.GetNode(routeID);
			if (node != null && node.IsRoute()) {

				List<ContainerNode> fcNodes = node.GetFireCompartmentNodes(Database);
				if (fcNodes != null) {
					// Fewer than three compartment nodes leaves nothing to penetrate, so the
					// method returns before any edit.
					if (fcNodes.Count < 3) {
						GC.KeepAlive(this);
						damperCreateFailed = false;
						return false;
					}

					bool frontReplaced = false;
					int errorIndex_1 = 0;
					int errorIndex_3 = 0;

					double frontLength = 0;
					double backLength = 0;
					bool bConnectionSecour = true;
					bool bFutureConection = true;

					Math.Point frontPoint = new Math.Point();
					if (!InvestigationFireCompartment(fcNodes, onPoint, penetrationInfo.Length, penetrationInfo.DamperLength, penetrationInfo.MaterialPath, ref node1_replace_BeforeDevide, ref frontPoint, ref frontLength, ref bConnectionSecour, penetrationInfo.Damper, ref errorIndex_1, ref errorIndex_3, ref partNode1)) {
						return false;
					}

					// Back側の算出
					fcNodes.Reverse();

					Math.Point backPoint = new Math.Point();
					int errorIndex_2 = 0;
					int errorIndex_4 = 0;

					if (isRouteT16) {
						// 条件によっては、バイパス配管が過大になる場合があるので、経路長目いっぱいでバイパス線を引かない
						if (!InvestigationFireCompartment(fcNodes, onPoint, -1, penetrationInfo.DamperLength, penetrationInfo.MaterialPath, ref node2_replace_BeforeDevide, ref backPoint, ref backLength, ref bFutureConection, penetrationInfo.Damper, ref errorIndex_2, ref errorIndex_4, ref partNode2)) {
							return false;
						}
					} else {
						if (!InvestigationFireCompartment(fcNodes, onPoint, penetrationInfo.Length, penetrationInfo.DamperLength, penetrationInfo.MaterialPath, ref node2_replace_BeforeDevide, ref backPoint, ref backLength, ref bFutureConection, penetrationInfo.Damper, ref errorIndex_2, ref errorIndex_4, ref partNode2)) {
							return false;
						}
					}
					var backNode = node2_replace_BeforeDevide;

					// When both connection flags stay true and all four error indices are
					// non-negative, the method returns false before Backup(), so nothing is
					// edited.
					if (bConnectionSecour && bFutureConection && errorIndex_1 >= 0 && errorIndex_3 >= 0 && errorIndex_2 >= 0 && errorIndex_4 >= 0) {
						return false;
					}

					fcNodes.Reverse();

					frontReplaced = false;

					FacilityEntity existedFE_Front = FindFacilityEntity(node1_replace_BeforeDevide);
					FacilityEntity excludeFE_back = FindFacilityEntity(node2_replace_BeforeDevide);

					//防火区画貫通が発生改修と判定するエンティティのゾーン配置点を取得する
					ZoneData front_zone = null;
					ZoneData back_zone = null;
					if (existedFE_Front != null) {
						// Each zone is picked one damper length inside the penetration point:
						// forward from the front point and backward from the back point.
						Math.Point projPt = (Math.Point)existedFE_Front.Vector * penetrationInfo.DamperLength;
						Math.Point zonePickPt = frontPoint + projPt;

						front_zone = existedFE_Front.GetZoneInnerPoint("___ROOM___", zonePickPt, true);
					}

					if (excludeFE_back != null) {
						Math.Point projPt = (Math.Point)excludeFE_back.Vector * penetrationInfo.DamperLength;
						Math.Point zonePickPt = backPoint - projPt;

						back_zone = excludeFE_back.GetZoneInnerPoint("___ROOM___", zonePickPt, true);
					}

					// The first excluded room name that matches decides the side. A front-zone
					// match keeps the front side. A back-zone match sets frontReplaced, which
					// makes the later steps work from the other end.
					foreach (string roomName in excludeRoomNameList) {
						if (front_zone != null && front_zone.Name.Contains(roomName)) {
							break;
						}
						if (back_zone != null && back_zone.Name.Contains(roomName)) {
							frontReplaced = true;
							break;
						}
					}

					// Backup() runs before the first node edit below.
					Backup();

					double gasketLength = 0;
					if (IsUseGasket()) {
						// Gasket length comes from drawing settings and falls back to 5 when the
						// setting is absent. It is 0 when gaskets are not used.
						gasketLength = DrawingSettings.GetDouble("StaticSettings.Facility.GasketLength", 5);
					}

					bool damperDevied = false;
					bool penetrationCut = false;
					bool gasketInstalled = false;

					ContainerNode divideNodeFront = node;

					if (penetrationInfo.Length > 0) {
						if (isRouteT16) {
							// A T16 route is only split at the part node whose side reported -4.
							// Any other case returns false here.
							if (!frontReplaced && errorIndex_4 == -4 && partNode2 != null) {
								divideNodeFront = partNode2;
							} else if (frontReplaced && errorIndex_3 == -4 && partNode1 != null) {
								divideNodeFront = partNode1;
							} else {
								GC.KeepAlive(this);
								return false;
							}
						} else {
							bool bInsulation = (!string.IsNullOrEmpty(penetrationInfo.MaterialPath));

							if (!frontReplaced) {
								// Non-T16 routes get an inserted or replaced section spanning
								// frontLength+backLength. The front variant runs on the reversed
								// list, which is then restored. An insulation material path also
								// counts as a division for the return value.
								divideNodeFront = InsertOrReplaceForT16(fcNodes, backNode, backPoint, frontLength + backLength, gasketLength, bInsulation);
							} else {
								fcNodes.Reverse();
								divideNodeFront = InsertOrReplaceForT16(fcNodes, node1_replace_BeforeDevide, frontPoint, frontLength + backLength, gasketLength, bInsulation);
								fcNodes.Reverse();
							}
							damperDevied = bInsulation;
						}
					}

					if (divideNodeFront != null) {
						// When the error index for the chosen side is non-negative, no damper is
						// placed, and the step counts as a successful gasket step.
						if ((!frontReplaced && errorIndex_3 >= 0) || (frontReplaced && errorIndex_4 >= 0)) {
							divideNodeFront = null;
							gasketInstalled = true;
						}
					}

					if (penetrationInfo.DamperLength > 0 && divideNodeFront != null) {
						gasketInstalled = false;

						if (divideNodeFront.IsRoute()) {
							var nodes = GetNodes_ToCutLengthNode(divideNodeFront);
							if (nodes != null && nodes.Count > 2) {
								Math.Line lineBack = new Math.Line();
								Math.Line lineFront = new Math.Line();
								int indexCreated = 0;
								if (GetRoutesLine(nodes, divideNodeFront, ref lineBack, ref lineFront, ref indexCreated)) {

									// Damper only, with no penetration length: the front line is
									// clipped at onPoint, at its end or at its start depending on
									// the side. If onPoint is off the line, the front line is
									// collapsed to zero length.
									if (penetrationInfo.Length <= 0) {
										if (lineFront.IsOnLine(onPoint)) {
											if (!frontReplaced) {
												lineFront.E = onPoint;
											} else {
												lineFront.S = onPoint;
											}
										} else {
											lineFront.E = lineFront.S;
										}
									}

									bool adjusted = false;
									// adjusted becomes true when an existing damper already sits
									// where the front line has zero length, checked on this route
									// or on the neighbouring route. No new damper is then created.
									if (fcNodes.Contains(divideNodeFront)) {
										Damper frontDumper;
										if (!frontReplaced) {
											frontDumper = FindEntity(nodes[0].ID) as Damper;
										} else {
											frontDumper = FindEntity(nodes[nodes.Count - 1].ID) as Damper;
										}

										// 配管開始位置と防火区画線の指定位置が重なっている場合はダンパを作成しない
										if (frontDumper != null && Math.Calc.IsNearZero(lineFront.Length())) {
											adjusted = true;
										}
									} else {
										Damper backDumper;
										if (!frontReplaced) {
											backDumper = FindEntity(nodes[nodes.Count - 1].ID) as Damper;
										} else {
											backDumper = FindEntity(nodes[0].ID) as Damper;
										}

										if (backDumper != null) {
											var otherP2Node = GetRouteNode_OtherRouteNode(nodes[nodes.Count - 1], nodes);
											if (otherP2Node != null) {
												var test = GetNodes_ToCutLengthNode(otherP2Node);

												Math.Line lines2 = new Math.Line();
												Math.Line line3 = new Math.Line();
												int int3 = 0;

												if (GetRoutesLine(test, divideNodeFront, ref line3, ref lines2, ref int3) && Math.Calc.IsNearZero(lines2.Length())) {
													adjusted = true;
												}
											}
										}
									}

									if (adjusted) {
										gasketInstalled = true;
									} else {
										var divideNode1 = nodes[0];
										// Because && binds tighter than ||, this reads: (first
										// node has exactly one neighbour and ID 0) or the front
										// line is longer than the damper length.
										if ((divideNode1.ParentNodeCount + divideNode1.BranchNodeCount == 1) && (nodes[0].ID == 0) || (lineFront.Length() > penetrationInfo.DamperLength)) {
											// 正規ルート(開始位置がTeeに接続しているなど...)ではないものは、途中から作成されている場合があるので、lengthFront > penetrationInfo.DamperLength
											Math.Point damperBasePoint = new Math.Point();

											if (!frontReplaced) {
												// Example: front line end at x=1000, node vector
												// (1,0,0), damper 300, gasket 5. The damper base is
												// 1000-305=695. On the replaced side the base is
												// instead the line start moved forward by the gasket
												// length.
												var retract = (divideNodeFront.Movement.Vector * (penetrationInfo.DamperLength + gasketLength));
												damperBasePoint = lineFront.E - retract;
											} else {
												var add = (divideNodeFront.Movement.Vector * gasketLength);
												damperBasePoint = lineFront.S + add;
											}

											var newNode = DivideNode(divideNodeFront, damperBasePoint);
											if (newNode != null) {
												var nodeVector = divideNodeFront.Movement.Vector;
												var lineVector = lineFront.Vector;
												// If the split node runs against the front line, its
												// movement is set reversed. This is the same flag
												// that ClearReverseFlag clears with Set(false).
												if (!lineVector.IsSameDirection(nodeVector)) {
													newNode.Movement.Set(true);
												}

												SetDamper(newNode, penetrationInfo.Damper, typeIndex, penetrationInfo.DamperLength);
												penetrationCut = true;
											}
											gasketInstalled = true;
										}
									}
								}
							}
						}
					}

					// Rebuilds parts for the nodes edited above before the result flags are
					// computed.
					CreateParts(0, null);

					damperCreateFailed = (!gasketInstalled) ? true : false;

					return ((damperDevied == true || penetrationCut == true) ? true : false);
				}

				GC.KeepAlive(this);
				damperCreateFailed = false;
				return false;
			}

			GC.KeepAlive(this);
			damperCreateFailed = false;
			return false;
		}
	}
}
