/// <summary>
/// 設備　Container.cs
/// </summary>
using System;
using System.Collections.Generic;

using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Primitives;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクトクラス
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// ダクトチェンジャー実行
		/// </summary>
		/// <param name="connectEnt">接続元設備物</param>
		/// <param name="points">ポイント配列</param>
		/// <param name="newRouteID">新規ルートｲﾝﾃｨﾃｨｰID</param>
		/// <returns>新規ﾙｰﾄ作成true/false</returns>
		public bool CreateContainer(FacilityEntity connectEnt, ValleLia.Math.PointArray points, ref uint newRouteID)
		{
			newRouteID = 0;
			double spanLength;
			bool cancelIntersection = false;
			spanLength = 0.0; 
			return CreateContainer(connectEnt, points, null, null, null, null, null, ref cancelIntersection, ref newRouteID, ref spanLength);
		}

        /// <summary>
        /// 等面積管をダクトを使って実行
        /// 等面積管をダクトを使って取り回すメソッド
        /// </summary>
        /// <param name="offSetLength">オフセット距離</param>
        /// <param name="connectNode">結合ノード</param>
        /// <param name="alignmentH">オフセット揃え位置</param>
        /// <param name="baseVector">基準方向</param>
        /// <param name="routeEntityID">ルートになっているエンティティのID</param>
        /// <param name="firstEntityID">ひろったエンティティのID</param>
        /// <param name="addHopperOnly">ﾎｯﾊﾟｰだけ作りたいか？</param>
        public void EqualSurfaceContainerByPipingCreate(int alignmentH, double offSetLength, ContainerNode connectNode, ValleLia.Math.Point baseVector, uint routeEntityID, uint firstEntityID, bool addHopperOnly)
		{
			if (connectNode != null && firstEntityID != 0)
			{
				FacilityEntity firstEnt = FindFacilityEntity(firstEntityID);

				if (null == firstEnt)
				{
					firstEnt = FindFacilityEntity(connectNode);
				}

				if (null != firstEnt)
				{                    
					if (true == firstEnt.IsRoute())
					{
						// The picked entity is itself a route, so nothing is moved.
						// GC.KeepAlive(this) only keeps this instance reachable up to this call
						// and changes no route data.
						GC.KeepAlive(this);
						return;
					}
					else
					{
						ContainerNode routeNode;
						// A route ID of 0 means none was given, so the route node is found
						// geometrically. It is the last of the nodes that
						// GetSameDirectionRouteNodes returns from the connect node along
						// baseVector. Fewer than two such nodes means there is no run to offset,
						// and the method returns.
						if (0 == routeEntityID)
						{
							List<ContainerNode> list;
							list = connectNode.GetSameDirectionRouteNodes(baseVector);
							if (null == list || 2 > list.Count)
							{
								GC.KeepAlive(this);
								return;
							}
							routeNode = list[list.Count - 1];
						}
						else
						{
							routeNode = this.GetNode(routeEntityID);
						}
						if (null != routeNode)
						{
							List<ContainerNode> connectToRouteNodes = null;
							// Two passes: the first uses the node list toward the parent-side main
							// node, and the second uses the list toward the branch-side main node.
							// The first side whose list has more than one node and ends at a node
							// with exactly one connection, or at the connect node itself, gives
							// the list of nodes to shift.
							List<ContainerNode> nodes = routeNode.GetNodesToMainNodeOfParentSide();
							for (int loop = 0; 2 > loop; ++loop)
							{
								if (null == connectToRouteNodes && null != nodes && 1 < nodes.Count)
								{
									ContainerNode endNode = nodes[nodes.Count - 1];
									if (1 == endNode.ParentNodeCount + endNode.BranchNodeCount || object.ReferenceEquals(connectNode, nodes[nodes.Count - 1]))
									{
										connectToRouteNodes = GetNextNodes_ToCutLengthNode(routeNode, nodes[1]);
									}
								}
								// Assigning the branch-side list at the end of the first pass is
								// what gives the second pass its data. The second assignment after
								// the last pass is never read.
								nodes = routeNode.GetNodesToMainNodeOfBranchSide();
							}
							if (null != connectToRouteNodes)
							{
								// The last node of the cut-length list is the joint that absorbs
								// the offset, so it is taken out of the list. For example, [A, B,
								// C] gives offSetNode C and leaves [A, B] as the nodes to move.
								if (2 <= connectToRouteNodes.Count)
								{
									ContainerNode offSetNode = connectToRouteNodes[connectToRouteNodes.Count - 1];
									connectToRouteNodes.RemoveAt(connectToRouteNodes.Count - 1);
									// Only a flexible S-shaped joint can take up the sideways
									// offset. If that joint is the entity the user picked, the
									// method returns without changes.
									if (offSetNode.IsFlexibleNodeShapeS() && firstEntityID != offSetNode.ID)
									{
										ContainerNode nextFirstConnectNode;
										ContainerNode nextTrimConnectNode;
										// The neighbour is taken on the side of the S joint away
										// from the last node to be moved. When that neighbour is
										// not a route, one more step is taken past it, so the trim
										// target is always the nearest route beyond the joint.
										nextFirstConnectNode = offSetNode.GetNodeToBranchingNodeOfOtherNodeSide(connectToRouteNodes[connectToRouteNodes.Count - 1]);
										if (null == nextFirstConnectNode)
										{
											GC.KeepAlive(this);
											return;
										}
										nextTrimConnectNode = nextFirstConnectNode;
										if (false == nextFirstConnectNode.IsRoute())
										{
											nextTrimConnectNode = nextFirstConnectNode.GetNodeToBranchingNodeOfOtherNodeSide(offSetNode);
										}
										if (null == nextTrimConnectNode)
										{
											GC.KeepAlive(this);
											return;
										}
										// The S joint's connection point facing the outer
										// neighbour is used as the first reference. Its vector is
										// flipped so that both chained items are measured in the
										// same sense before GetOffsetVectorH combines them with
										// the alignment and offset length.
										short portNo = (short)offSetNode.GetPortNo(nextFirstConnectNode);
										ChainedItem chainFirst = GetChainedItem(offSetNode.ID, portNo);
										if (null == chainFirst)
										{
											GC.KeepAlive(this);
											return;
										}

										chainFirst.Vector = -chainFirst.Vector;
										ChainedItem chainSecond = GetChainedItem(routeNode);
										if (null == chainSecond)
										{
											return;
										}
										if (addHopperOnly)
										{
											FacilityEntity ent = FindFacilityEntity(offSetNode);
											// The hopper-only request is honoured only when the S
											// joint's entity really is a hopper. Otherwise it is
											// cleared, and a zero offset then ends the method.
											addHopperOnly = null != ent && ent.IsHopper();
										}
										ValleLia.Math.Point offSetVector = GetOffsetVectorH(chainFirst, chainSecond, alignmentH, offSetLength);
										// A zero offset with no hopper to build means nothing
										// would change. The method returns before Backup, so no
										// undo state is recorded.
										if (offSetVector.IsNear() && !addHopperOnly)
										{
											return;
										}
										// Backup is taken before the first MoveNode so that
										// everything that follows can be restored.
										Backup();
										for (int loop = 0; loop < connectToRouteNodes.Count; ++loop)
										{
											// Only nodes whose parts may be replaced, or that are
											// routes, are shifted. Fixed equipment in the run
											// stays where it is.
											if (connectToRouteNodes[loop].Movement.CanChangeParts() || connectToRouteNodes[loop].Movement.IsRoute())
											{
												MoveNode(connectToRouteNodes[loop], offSetVector);
											}
										}
										// The S joint's origin is reset and it is trimmed after
										// its neighbours have moved. This lets its geometry
										// stretch across the new gap.
										SetOrignPoint(offSetNode);
										TrimNode(offSetNode);
										if (addHopperOnly)
										{
											// The hopper is sized either by a default length or by
											// a limit angle, depending on the DuctJoint mode. The
											// value is stored as text in the joint's work
											// parameters under "Length" or "LimitAngle".
											if (DuctJoint.DefaultHopperLengthMode)
											{
												double length = DuctJoint.DefaultHopperLength;
												offSetNode.WorkDuctParameter["Length"] = length.ToString();
											}
											else
											{
												double length = DuctJoint.DefaultHopperLimitAngle;
												offSetNode.WorkDuctParameter["LimitAngle"] = length.ToString();
											}
											this.CreateJointAndNotch(offSetNode);
											ContainerNode bentNode = null;
											ValleLia.Math.Point backOffset = default(ValleLia.Math.Point);
											// SetBackNode computes how far the hopper must be
											// pulled back toward the trim neighbour. When its
											// returned point is zero but the ref offset is not,
											// the ref offset is used instead.
											ValleLia.Math.Point backPoint = SetBackNode(nextTrimConnectNode, offSetNode, ref bentNode, false, true, true, null, ref backOffset);
											if (backPoint.IsNear() && !backOffset.IsNear())
											{
												backPoint = backOffset;
											}
											if (!backPoint.IsNear())
											{
												MoveNode(offSetNode, backPoint);
												TrimNode(offSetNode);
											}
										}
										// The connect node is re-trimmed last, and CreateParts
										// then rebuilds the entities from the edited nodes.
										SetOrignPoint(connectNode);
										TrimNode(connectNode);
										CreateParts();
										return;
									}
									else
									{
										GC.KeepAlive(this);
										return;
									}
								}
								else
								{
									GC.KeepAlive(this);
									return;
								}
							}
							GC.KeepAlive(this);
						}
					}
				}
			}
        }

		/// <summary>
		/// ダクトトリム
		/// ダクトの調整移動時のトリム
		/// </summary>
		/// <param name="verticalRouteNode">垂直方向のルートノード</param>
		/// <param name="movePoint">移動先の座標</param>
		/// <param name="trimRouteID">移動したルートのID</param>
		/// <returns>ダクトのトリム実行(True) or スキップ(False)</returns>
		public bool VerticalRouteTrimContainer(ContainerNode verticalRouteNode, ValleLia.Math.Point movePoint, ref uint trimRouteID)
		{
			// The reported route ID is cleared first, so every false return leaves it at 0.
			trimRouteID = 0;
			if (null == verticalRouteNode)
			{
				return false;
			}
			ContainerNode trimNode = null;
			ValleLia.Math.Line line = verticalRouteNode.Movement.GetLowerVectorLine();
			ValleLia.Math.Point lineMovePoint;
			// The requested point is projected onto the line from the vertical route's lower
			// vector, so the trim target always lies on the vertical axis.
			lineMovePoint = line.Project(movePoint);
			// From the straight run around the vertical node, the first and last route nodes are
			// found. Their outer main nodes are the candidates to trim.
			List<ContainerNode> straight = verticalRouteNode.GetStraight();
			if (null != straight && 0 < straight.Count)
			{
				ContainerNode first, last;
				first = null;
				last = null;
				for (int loop = 0; loop < straight.Count; ++loop)
				{
					if (straight[loop].Movement.IsRoute())
					{
						if (first == null)
						{
							first = straight[loop];
						}
						last = straight[loop];
					}
				}
				if (null != first && null != last)
				{
					if (null == trimNode)
					{
						/*最初の垂直部が垂直Bなので、上方向側*/
						if (null != first.GetMainNodeOfParentSide())
						{
							// A candidate main node must allow part changes, have exactly one
							// connection (an open end), have ID 0, and not already sit at the
							// projected point.
							if (first.GetMainNodeOfParentSide().Movement.CanChangeParts())
							{
								ContainerNode nextMainNode;
								nextMainNode = first.GetMainNodeOfParentSide();
								if (1 == nextMainNode.ParentNodeCount + nextMainNode.BranchNodeCount && 0 == first.GetMainNodeOfParentSide().ID)
								{
									if (!first.GetMainNodeOfParentSide().Movement.OrignPoint.IsNear(lineMovePoint))
									{
										ValleLia.Math.Point firstVector = first.Movement.LowerVector;
										ValleLia.Math.Point moveVector = first.GetMainNodeOfParentSide().Movement.OrignPoint - lineMovePoint;
										// The candidate is taken only when ComponentsOfVector of
										// (its origin minus the projected point) on the route's
										// lower vector is positive. The branch-side checks below
										// use the upper vector instead.
										if (moveVector.ComponentsOfVector(firstVector) > 0)
										{/*移動方向にあふれに行く時*/
											trimNode = first.GetMainNodeOfParentSide();
										}
									}
								}
							}
						}
						if (null == trimNode && null != first.GetMainNodeOfBranchSide())
						{
							if (first.GetMainNodeOfBranchSide().Movement.CanChangeParts())
							{
								ContainerNode nextMainNode;
								nextMainNode = first.GetMainNodeOfBranchSide();
								if (1 == nextMainNode.ParentNodeCount + nextMainNode.BranchNodeCount && 0 == first.GetMainNodeOfBranchSide().ID)
								{
									if (!first.GetMainNodeOfBranchSide().Movement.OrignPoint.IsNear(lineMovePoint))
									{
										ValleLia.Math.Point firstVector = first.Movement.UpperVector;
										ValleLia.Math.Point moveVector = first.GetMainNodeOfBranchSide().Movement.OrignPoint - lineMovePoint;
										if (moveVector.ComponentsOfVector(firstVector) > 0)
										{/*移動方向にあふれに行く時*/
											trimNode = first.GetMainNodeOfBranchSide();
										}
									}
								}
							}
						}
					}
					// When the run has a single route node, first and last are the same node, so
					// the far-end checks are skipped.
					if (false == object.ReferenceEquals(first, last))
					{
						if (null == trimNode)
						{
							/*最初の垂直部が垂直Bなので、下方向側*/
							if (null != last.GetMainNodeOfParentSide())
							{
								if (last.GetMainNodeOfParentSide().Movement.CanChangeParts())
								{
									ContainerNode nextMainNode;
									nextMainNode = last.GetMainNodeOfParentSide();
									if (1 == nextMainNode.ParentNodeCount + nextMainNode.BranchNodeCount && 0 == last.GetMainNodeOfParentSide().ID)
									{
										if (false == last.GetMainNodeOfParentSide().Movement.OrignPoint.IsNear(lineMovePoint))
										{
											ValleLia.Math.Point lastVector = last.Movement.LowerVector;
											ValleLia.Math.Point moveVector = last.GetMainNodeOfParentSide().Movement.OrignPoint - lineMovePoint;
											if (moveVector.ComponentsOfVector(lastVector) > 0)
											{/*移動方向にあふれに行く時*/
												trimNode = last.GetMainNodeOfParentSide();
											}
										}
									}
								}
							}

							if (null == trimNode)
							{
								if (last.GetMainNodeOfBranchSide() != null)
								{
									if (last.GetMainNodeOfBranchSide().Movement.CanChangeParts())
									{
										ContainerNode nextMainNode;
										nextMainNode = last.GetMainNodeOfBranchSide();
										if (1 == nextMainNode.ParentNodeCount + nextMainNode.BranchNodeCount && 0 == last.GetMainNodeOfBranchSide().ID)
										{
											if (false == last.GetMainNodeOfBranchSide().Movement.OrignPoint.IsNear(lineMovePoint))
											{
												ValleLia.Math.Point lastVector = last.Movement.UpperVector;
												ValleLia.Math.Point moveVector = last.GetMainNodeOfBranchSide().Movement.OrignPoint - lineMovePoint;
												if (moveVector.ComponentsOfVector(lastVector) > 0)
												{/*移動方向にあふれに行く時*/
													trimNode = last.GetMainNodeOfBranchSide();
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (null == trimNode)
			{
				GC.KeepAlive(this);
				return false;
			}
			ContainerNode nextNode;
			// The route attached to the chosen end node, at route index 0, is the one whose end
			// gets moved.
			nextNode = trimNode.GetRouteNode(0);
			if (null == nextNode)
			{
				GC.KeepAlive(this);
				return false;
			}
			DbEntity trimRouteEntity;
			trimRouteEntity = FindEntity(nextNode.ID);
			if (null == trimRouteEntity)
			{
				GC.KeepAlive(this);
				return false;
			}
            short trimNo = (short)2;
            // The port number tells TrimContainer which end to move. Port 1 is used when the end
            // node is on the route's parent side, and port 2 otherwise.
            if (nextNode.IsRouteParentSide(trimNode))
            {
                trimNo = (short)1;
            }
            else
            {
                trimNo = (short)2;
            }
            // The route ID is reported only when the overload returns true. That overload also
            // returns true for several cases where it changes nothing.
            if (TrimContainer(trimRouteEntity, trimNo, lineMovePoint))
			{
				trimRouteID = trimRouteEntity.ID;
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// ダクトトリム
		/// 配管ルートのトリム メソッド
		/// </summary>
		/// <param name="entityID">配管ルート上の１つのノードのID</param>
		/// <param name="targetNode">ノードのポインター</param>
		public void TrimContainer(ContainerNode targetNode, uint entityID)
		{
			// Backup runs even when no node is found. This means an undo state is recorded for a
			// call that changes nothing.
			Backup();
			ContainerNode node = targetNode;
			// The passed node is used only if it is non-null and its ID matches entityID.
			// Otherwise the node is looked up by ID, so the ID always takes precedence.
			if (null == targetNode || targetNode.ID != entityID)
			{
				node = GetNode(entityID);
			}
			if (null != node)
			{
				TrimNode(node);
			}
		}

		/// <summary>
		/// 配管のトリム調整
		/// </summary>
		/// <param name="entity">配管のルートのエンティティ</param>
		/// <param name="no">接続ポート番号</param>
		/// <param name="movePoint">移動先のポジション</param>
		/// <returns>間引き及びトリムの実行(True) or 実行しない(False)</returns>
		public bool TrimContainer(DbEntity entity, short no, ValleLia.Math.Point movePoint)
		{
			// Module entities are never trimmed and return true. Every other entity gets a Backup
			// before its node is looked up.
			if (null != entity && false == entity.IsModule)
			{
				Backup();
				ContainerNode targetNode = null;
				ContainerNode node;
				node = GetNode(entity.ID);
				if (null != node)
				{
					// Port 1 selects the main node on the parent side, and port 2 selects the main
					// node of the first branch. A missing neighbour returns true, and any other
					// port number leaves the target null, which also ends at true.
					if (no == (short)1)
					{
						targetNode = node.Parent;
						if (null != targetNode)
						{
							targetNode = targetNode.GetMainNode();
						}
						else
						{
							return true;
						}
					}
					else if (no == (short)2)
					{
						targetNode = node.get_Branch(0);
						if (null != targetNode)
						{
							targetNode = targetNode.GetMainNode();
						}
						else
						{
							return true;
						}
					}
				}
				else
				{
					return true;
				}
				// Only an open end with exactly one connection is moved. A node joined on both
				// sides is left in place.
				if (null != targetNode && targetNode.ParentNodeCount + targetNode.BranchNodeCount == 1)
				{
					ValleLia.Math.Point targetPoint = targetNode.Movement.OrignPoint;
					// The offset is the move point minus the end's origin, so the origin lands
					// exactly on the move point. For example, an origin of (100,0,0) and a move
					// point of (100,0,250) give an offset of (0,0,250).
					ValleLia.Math.Point offsetVector = movePoint - targetPoint;
					targetNode.FlagOr = ContainerNode.WorkFlag.RemakePoint;
					MoveNode(targetNode, offsetVector);
					TrimNode(targetNode);
					ReverseNode(node);
					// Each route node connected to the moved end is offered to DeleteNode. When it
					// is not deleted and has more than one branch, the origins of branches 1 and
					// up are reset; branch 0 is the one on the edited line.
					for (int loop = 0; loop < targetNode.ParentNodeCount + targetNode.BranchNodeCount; ++loop)
					{
						ContainerNode deleteNode = targetNode.GetRouteNode(loop);
						if (null != deleteNode)
						{
							if (true == DeleteNode(targetNode, deleteNode, false))
							{
								continue;
							}
							if (deleteNode.BranchNodeCount > 1)
							{
								for (int count = 1; count < deleteNode.BranchNodeCount; ++count)
								{
									ReplaceOrignPoint(deleteNode.get_Branch(count));
								}
							}
						}
					}
					CreateParts();
					// When the rebuilt container fails ErrorChackContainer, the method returns
					// false before SeparateCreateParts runs.
					if (false == ErrorChackContainer())
					{
						return false;
					}
					SeparateCreateParts();
				}
				return true;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 45゜出直し管ルート（チェンジャーダクト使用側）
		/// </summary>
		/// <param name="entities">斜めルート出直し位置にある接続物設備物()</param>
		/// <returns>出直し管</returns>
		public ValleLia.Databases.DbEntities Tilt45_AddRouteByModuleContainer(ValleLia.Databases.DbEntities entities)
		{
			ContainerNode node;
			List<ContainerNode> empty, nodeList;
			ValleLia.Databases.DbEntities newRoutes = new ValleLia.Databases.DbEntities();

			nodeList = ToNodeList(entities);
			// With no matching nodes, an empty collection is returned and no Backup is taken.
			if (null == nodeList || 0 == nodeList.Count)
			{
				GC.KeepAlive(this);
				return newRoutes;
			}
			Backup();
			// Despite its name, this list records every main node already divided. This ensures
			// DivideUnModuleRouteNode runs once per main node, even when several input nodes share
			// it.
			empty = new List<ContainerNode>();
			List<ContainerNode> createList = new List<ContainerNode>();	// ここのリストはでっきたルートを格納するリスト
			foreach (ContainerNode node_loopVariable in nodeList)
			{
				node = node_loopVariable;
				// A route node has a main node at each end, and both ends are divided. A non-route
				// node is divided only at its own main node.
				if (node.IsRoute())
				{
					if (!empty.Contains(node.GetMainNodeOfParentSide()))
					{
						empty.Add(node.GetMainNodeOfParentSide());
						DivideUnModuleRouteNode(node.GetMainNodeOfParentSide(), nodeList, createList);
					}
					if (!empty.Contains(node.GetMainNodeOfBranchSide()))
					{
						empty.Add(node.GetMainNodeOfBranchSide());
						DivideUnModuleRouteNode(node.GetMainNodeOfBranchSide(), nodeList, createList);
					}
				}
				else if (!empty.Contains(node.GetMainNode()))
				{
					empty.Add(node.GetMainNode());
					DivideUnModuleRouteNode(node.GetMainNode(), nodeList, createList);
				}
			}
			// CreateParts runs only when at least one route was divided. Each created node's
			// entity is then looked up and added to the result.
			if (0 < createList.Count)
			{
				CreateParts();
				foreach (ContainerNode it in createList)
				{
					newRoutes.Add(FindEntity(it.ID));
				}
			}
			GC.KeepAlive(this);
			return newRoutes;
		}

        /// <summary>
        /// クリーンアウト追加
        /// </summary>
        /// <param name="exchangeNode">継ぎ手ノード</param>
        /// <param name="capShapePath">ｷｬｯﾌﾟの形状ﾊﾟｽ</param>
        /// <param name="keepAttribute">ｷｬｯﾌﾟの共通属性</param>
        /// <returns>クリーンアウト追加成功失敗</returns>
        private bool CreateContainer_AddCleanOut(ContainerNode exchangeNode, string capShapePath, FacilityCommonAttribute keepAttribute)
        {
            if (null != exchangeNode && false == string.IsNullOrEmpty(capShapePath))
            {
                ContainerNode addNode = null;
                // The cap path may carry a suffix after '+'. For example, "X+L-45" gives the shape
                // path "X" and sets the 45° cross flag, while "X" alone leaves the flag false.
                string[] capShape = capShapePath.Split('+');
                string shapePath = capShape[0];
                bool cross45 = false;
                if (2 <= capShape.Length)
                {
                    cross45 = ("L-45" == capShape[1]);
                }
                ValleLia.Entities.FacilityItems.ChainedItem chainedItem = GetCleanoutChainedItem(exchangeNode, ref addNode);
                // AddCleanoutNode may return null, and in that case the method returns false and
                // nothing is set.
                addNode = AddCleanoutNode(exchangeNode, addNode, chainedItem, cross45);
                if (null != addNode)
                {
                    addNode.SetWorkPath(shapePath);
                    addNode.SetWorkShapeType('C'.ToString());
                    addNode.SetWorkAngle(0.0);
                    // The caller's common attribute is restored just before each CreateParts, so
                    // the cap is built with it.
                    CommonAttribute = keepAttribute;
                    CreateParts();
                    // In plan mode, a cap that resolves to a question part is rebuilt. It uses the
                    // free-angle pipe cap ID for the same parts language, with an unconditional
                    // remake flag so the existing entity is replaced.
                    if (ValleLia.Application.PlanMode)
                    {
                        FacilityEntity ent = FindFacilityEntity(addNode);
                        if (ent != null && ent.IsQuestionParts())
                        {
                            Tools.PartsID capid = new Tools.PartsID(shapePath);
                            addNode.SetWorkPath(ValleLia.Tools.PartsID.GetFreeAnglePipeCapFolderPartsID(capid.GetPartsLanguage()).FullID);
                            addNode.SetWorkShapeType('C'.ToString());
                            addNode.SetWorkAngle(0.0);
                            addNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
                            CommonAttribute = keepAttribute;
                            CreateParts();
                        }
                    }
                    FacilityEntity addEnt;
                    addEnt = FindFacilityEntity(addNode);
                    // An MdJointCo cap is turned to agree with the joint's connection point.
                    // Success is reported once the node was added, even if this lookup finds
                    // nothing.
                    if (null != addEnt && (true == addEnt.PartsID.IsMdJointCo()))
                    {
                        AgreementRotateCapJoint(chainedItem, addEnt, addNode);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// モジュール本体ノードの移動
        /// </summary>
        /// <param name="startConnectID">開始接続ID</param>
        /// <param name="endConnectID">終了接続ID</param>
        /// <param name="startNode">開始ノード</param>
        /// <param name="endNode">終了ノード</param>
        private void CreateContainer_MoveModuleNod(uint startConnectID, uint endConnectID, ContainerNode startNode, ContainerNode endNode)
        {
            ContainerNode pullNode = null;
            List<ContainerNode> nodes = null;
            ValleLia.Math.Point offSetVector;
            // When the start connection is a module attached to a route, pullNode is set. The node
            // list then runs from the end node back to that start connection, with the end node
            // appended.
            if (IsModuleNodeAndRouteNode(GetNode(startConnectID), ref pullNode))
            {
                nodes = CreateContainer_GetCreateRouteNodes(null, endNode, null, startConnectID, false);
                if (null == nodes || 0 == nodes.Count)
                {
                    GC.KeepAlive(this);
                    return;
                }
                nodes.Add(endNode);

                // 終了接続IDが指定されていれば、終了設備物までのパスを追加する
                if (endConnectID != 0)
                {
                    List<ContainerNode> endNodes = null;
                    endNodes = CreateContainer_GetCreateRouteNodes(null, endNode, null, endConnectID, false);
                    if (null != endNodes && 0 < endNodes.Count)
                    {
                        endNodes.Reverse();
                        nodes.AddRange(endNodes);
                    }
                }
            }
            else if (IsModuleNodeAndRouteNode(GetNode(endConnectID), ref pullNode))
            {
                nodes = CreateContainer_GetCreateRouteNodes(null, startNode, null, endConnectID, false);
                if (null == nodes || 0 == nodes.Count)
                {
                    GC.KeepAlive(this);
                    return;
                }
                nodes.Add(startNode);
            }
            if (null != nodes && 0 < nodes.Count)
            {
                // A node with ID 0 has no entity yet, so its joint and notch are created before
                // its pull-back is computed.
                if (0 == nodes[0].ID)
                {
                    CreateJointAndNotch(nodes[0]);
                }
                offSetVector = SetBackModuleRouteNode(pullNode, nodes[0]);
                if (false == offSetVector.IsNear())
                {
                    ContainerNode tempMainNode;
                    tempMainNode = nodes[0].GetMainNode();
                    // When the first node's main node is an S-shaped joint, the joint absorbs the
                    // offset. Only the leading non-route nodes up to the first route are moved,
                    // and then the joint is re-trimmed.
                    if (true == tempMainNode.IsShapeS())
                    {
                        // S字管が接続物（ｽﾗｲﾄﾞダンパー等）
                        // ノードを移動
                        for (int count = 0; count < nodes.Count; ++count)
                        {
                            if (false == nodes[count].IsRoute())
                            {
                                MoveNode(nodes[count], offSetVector);
                            }
                            else
                            {
                                break;
                            }
                        }
                        TrimNode(tempMainNode);
                    }
                    else
                    {
                        bool vertRemove = true;/*削除が終わったら垂直は処理しない*/
                        for (int count = 0; count < nodes.Count; ++count)
                        {
                            // Routes are moved until one runs parallel to the offset, either
                            // directly or after dropping Z from whichever vectors can tilt. That
                            // route can slide along itself and take up the shift.
                            if (true == nodes[count].IsRoute())
                            {
                                ValleLia.Math.Point nodeVector = nodes[count].Movement.Vector;
                                if (true == nodeVector.IsParallel(offSetVector))
                                {
                                    break;
                                }
                                // The first vertical route moves with the full offset. On each
                                // later vertical, the offset's Z is zeroed for this and every
                                // following move, so one vertical keeps the height change.
                                if (true == nodes[count].Movement.IsVertical())
                                {
                                    if (false == vertRemove)
                                    {
                                        offSetVector.Z = 0.0;
                                    }
                                    vertRemove = false;
                                }
                                else
                                {
                                    ValleLia.Math.Point nVec = nodes[count].Movement.Vector, offVec = offSetVector;
                                    if (Movement.CanTilt(nVec))
                                    {
                                        nVec.Z = 0.0;
                                    }
                                    if (Movement.CanTilt(offVec))
                                    {
                                        offVec.Z = 0.0;
                                    }
                                    if (nVec.IsParallel(offVec))
                                    {
                                        break;
                                    }
                                }
                                MoveNode(nodes[count], offSetVector);
                            }
                            else if (nodes[count].Movement.CanChangeParts() && false == IsInpreMachineNode(nodes[count]))
                            {
                                MoveNode(nodes[count], offSetVector);
                            }
                        }
                        // After the moves, each non-route node is trimmed. Nodes with other than
                        // one connection get their origin reset first, and every trimmed node gets
                        // it reset again afterwards.
                        for (int count = 0; count < nodes.Count; ++count)
                        {
                            if (false == nodes[count].IsRoute())
                            {
                                ContainerNode nextNode;
                                nextNode = nodes[count];
                                if (nextNode.ParentNodeCount + nextNode.BranchNodeCount != 1)
                                {
                                    SetOrignPoint(nodes[count]);
                                }
                                TrimNode(nodes[count]);
                                SetOrignPoint(nodes[count]);
                            }
                        }
                    }
                }
                // When both ends are module connections, the list is reversed and the same
                // pull-back is applied from the end module.
                if (startConnectID != 0 && IsModuleNodeAndRouteNode(GetNode(endConnectID), ref pullNode))
                {
                    nodes.Reverse();
                    offSetVector = SetBackModuleRouteNode(pullNode, nodes[0]);
                    if (!offSetVector.IsNear())
                    {
                        if (nodes[0].IsShapeS())
                        {
                            MoveNode(nodes[0], offSetVector);
                            TrimNode(nodes[0]);
                        }
                        else
                        {
                            int stopNode = 0;
                            // stopNode becomes the index of the first non-vertical route parallel
                            // to the offset. It stays 0 if none is found, so both "found at 0" and
                            // "not found" leave the move loops below empty.
                            for (int count = 0; count < nodes.Count && 0 == stopNode; ++count)
                            {
                                if (true == nodes[count].IsRoute() && false == nodes[count].Movement.IsVertical())
                                {
                                    ValleLia.Math.Point nodeVec = nodes[count].Movement.Vector, offVec = offSetVector;
                                    if (true == nodeVec.IsParallel(offVec))
                                    {
                                        stopNode = count;
                                    }
                                    else
                                    {
                                        if (Movement.CanTilt(nodeVec))
                                        {
                                            nodeVec.Z = 0.0;
                                        }
                                        if (Movement.CanTilt(offVec))
                                        {
                                            offVec.Z = 0.0;
                                        }
                                        if (nodeVec.IsParallel(offVec))
                                        {
                                            stopNode = count;
                                        }
                                    }
                                }
                            }
                            bool vertRemove = true;/*削除が終わったら垂直は処理しない*/
                            for (int count = 0; count < stopNode; ++count)
                            {
                                if (true == nodes[count].IsRoute())
                                {
                                    ValleLia.Math.Point nodeVector = nodes[count].Movement.Vector;
                                    if (true == nodeVector.IsParallel(offSetVector))
                                    {
                                        break;
                                    }
                                    if (true == nodes[count].Movement.IsVertical())
                                    {
                                        if (false == vertRemove)
                                        {
                                            offSetVector.Z = 0.0;
                                        }
                                        vertRemove = false;
                                    }
                                    else
                                    {
                                        ValleLia.Math.Point nVec = nodes[count].Movement.Vector, offVec = offSetVector;
                                        if (Movement.CanTilt(nVec))
                                        {
                                            nVec.Z = 0.0;
                                        }
                                        if (Movement.CanTilt(offVec))
                                        {
                                            offVec.Z = 0.0;
                                        }
                                        if (nVec.IsParallel(offVec))
                                        {
                                            break;
                                        }
                                    }
                                    MoveNode(nodes[count], offSetVector);
                                }
                                else if (nodes[count].Movement.CanChangeParts() && false == IsInpreMachineNode(nodes[count]))
                                {
                                    MoveNode(nodes[count], offSetVector);
                                }
                            }
                            for (int count = 0; count < stopNode; ++count)
                            {
                                if (false == nodes[count].IsRoute())
                                {
                                    ContainerNode nextNode;
                                    nextNode = nodes[count];
                                    if (nextNode.ParentNodeCount + nextNode.BranchNodeCount != 1)
                                    {
                                        SetOrignPoint(nodes[count]);
                                    }
                                    TrimNode(nodes[count]);
                                    SetOrignPoint(nodes[count]);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// L90°管を２つの45°エルボにする処理
        /// </summary>
        /// <param name="jNode">移動始点を行うノード（45°エルボ２つ使用時の派生元）</param>
        /// <param name="no">移動始点を行うジョイントの接続番号</param>
        private void CreateContainer_90LTo45L(ContainerNode jNode, short no)
        {
            if (null != jNode)
            {
                // Only fixed joints that are not routes and whose parts cannot be replaced are
                // processed.
                if (false == jNode.IsRoute() && false == jNode.Movement.CanChangeParts())
                {
                    ContainerNode startNode, endNode;
                    List<ContainerNode> nodes;
                    bool existCanvas = false, cut = false;
                    double lengthAll = 0;
                    ChainedItem chain = null;
                    FacilityEntity ent;
                    ent = FindFacilityEntity(jNode.ID);
                    if (null != ent && null != ent.get_ChainedItem(no))
                    {
                        chain = ent.get_ChainedItem(no);
                    }
                    if (null == chain)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    nodes = new List<ContainerNode>();
                    ContainerNode targetNode;
                    targetNode = jNode.GetNodeOfPortNoSide(no);
                    if (null != targetNode)
                    {
                        // The nodes are collected from the port side of the joint out to the next
                        // bend away from it. At least two nodes are needed.
                        nodes = targetNode.GetNodes_BentnessNodeOfOtherNodeSide(jNode);
                    }
                    if (null == nodes || 2 > nodes.Count)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    int count;
                    // Route lengths are summed up to the first 90° elbow, and any Canvas among the
                    // equipment before it is noted. If no elbow is found, the method returns.
                    for (count = 0; count < nodes.Count; ++count)
                    {
                        if (true == nodes[count].IsRoute())
                        {
                            ValleLia.Math.Line nodeLine;
                            nodeLine = nodes[count].Movement.GetLine();
                            lengthAll += nodeLine.Length();
                        }
                        else
                        {
                            if (true == nodes[count].IsShapeL90())
                            {
                                break;
                            }
                            FacilityEntity targetEntity;
                            targetEntity = FindFacilityEntity(nodes[count]);
                            if (null != targetEntity && typeof(Canvas) == targetEntity.GetType())
                            {
                                existCanvas = true;
                            }
                        }
                    }
                    if (count >= nodes.Count)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    startNode = null;
                    endNode = null;
                    int loop;
                    // After the first elbow, the first and last routes are recorded up to the
                    // second 90° elbow. If there is no second elbow, the method returns.
                    for (loop = count + 1; loop < nodes.Count; ++loop)
                    {
                        if (nodes[loop].IsRoute())
                        {
                            if (null == startNode)
                            {
                                startNode = nodes[loop];
                            }
                            endNode = nodes[loop];
                        }
                        else if (nodes[loop].IsShapeL90())
                        {
                            break;
                        }
                    }
                    if (loop >= nodes.Count)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    ValleLia.Math.Point ptSt, ptEnt;
                    ptSt = nodes[count].Movement.OrignPoint;
                    ptEnt = nodes[loop].Movement.OrignPoint;
                    // dist is the straight distance between the two elbow origins. gapLen sums the
                    // routes beyond the second elbow until the first main node that is not a
                    // cut-length node; if that node is a Canvas, cut is set.
                    double dist = ptEnt.Distance(ptSt);
                    double gapLen = 0;
                    for (int j = (loop + 1); j < nodes.Count; ++j)
                    {
                        if (nodes[j].IsRoute())
                        {
                            ValleLia.Math.Line nodeLine;
                            nodeLine = nodes[j].Movement.GetLine();
                            gapLen += nodeLine.Length();
                        }
                        else if (true == nodes[j].IsMainNode() && false == IsCutLengthNode(Database, nodes[j]))
                        {
                            FacilityEntity targetEntity;
                            targetEntity = FindFacilityEntity(nodes[j]);
                            if (null != targetEntity && typeof(Canvas) == targetEntity.GetType())
                            {
                                cut = true;
                            }
                            break;
                        }
                    }
                    bool rotated = false;
                    // A rotation is tried only when the elbows are closer than the available route
                    // length. For example, dist 300 with lengthAll 200 and gapLen 150 gives 300 <
                    // 350.
                    if (dist < gapLen + lengthAll)
                    {
                        short portNo;
                        ChainedItem startChain, endChain;
                        portNo = (short)nodes[count].GetMainNodePortNoOfNodeSide(startNode);
                        startChain = GetChainedItem(nodes[count].ID, portNo);
                        portNo = (short)nodes[loop].GetMainNodePortNoOfNodeSide(endNode);
                        endChain = GetChainedItem(nodes[loop].ID, portNo);
                        if (null != startChain && null != endChain && false == startChain.Point.IsNear(endChain.Point))
                        {
                            ValleLia.Math.Point projectStart = startChain.Project(ptSt);
                            ValleLia.Math.Point projectEnd = endChain.Project(ptEnt);
                            // The second elbow is turned 45° about its route's direction only when
                            // dist is shorter than the two elbow origins' projected distances to
                            // their connection points combined.
                            if (dist < projectEnd.Distance(endChain.Point) + projectStart.Distance(startChain.Point))
                            {
                                ValleLia.Math.Point vec;
                                vec = endNode.Movement.Vector;
                                Rotate45Node(nodes[loop], endNode, 45.0, vec);
                                rotated = true;
                            }
                        }
                    }
                    // When there is no rotation and no Canvas, nothing is pulled back.
                    if (false == rotated && false == existCanvas)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    ValleLia.Math.Point bp1, bp2;
                    bp1 = SetBackNode(GetRouteNode_OtherRouteNode(nodes[count], startNode), nodes[count], CurrentViewport);
                    bp2 = SetBackNode(GetRouteNode_OtherRouteNode(nodes[loop], endNode), nodes[loop], CurrentViewport);
                    // With a Canvas beyond the second elbow, the longer of the two pull-back
                    // vectors is used.
                    if (bp1.Length() < bp2.Length() && true == cut)
                    {
                        bp1 = bp2;
                    }
                    if (!bp1.IsNear())
                    {
                        // Every node from the first elbow to the second, inclusive, is moved by
                        // the same vector. Both elbows are then re-trimmed.
                        for (int j = count; j <= loop; ++j)
                        {
                            MoveNode(nodes[j], bp1);
                        }
                        TrimNode(nodes[count]);
                        TrimNode(nodes[loop]);
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
	}
}
