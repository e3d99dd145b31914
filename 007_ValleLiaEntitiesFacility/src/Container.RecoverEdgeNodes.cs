/*
 * Rebuilds drawn piping from an ordered list of ContainerNode objects. RecoverEndNode works on the
 * end side of the list and RecoverStartNode on the start side; each sets shapes, heights and flow
 * direction on the nodes, then creates joints and notches from them. Both methods append the nodes
 * they generate to nodelist2 and report back through ref parameters whether a route was added,
 * whether flow was reversed and which joint shape ("L90" or "S") was produced. Both turn the
 * static DuctJoint.UseDefaultDuctParameter on for the piping-create command and set it back to
 * false near the end of their main work. KeepJointDirectionByReverseFlag rebuilds a single joint
 * and flips its reverse flag when the rebuilt port vector points against the old one.
 */
namespace ValleLia.Entities.Facility
{
	using ValleLia.Drawing;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Forms;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Shading;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;
	using Point = ValleLia.Math.Point;

	/// <summary>
	/// 配管エンティティです。
	/// </summary>
	public partial class Container : SystemEntity, ValleLia.Entities.IMove
		, ValleLia.Entities.IFireCompartmentRoute
	{
		#region [method] RecoverEndNode

		/// <summary>
		/// ノードの情報を元に図面中に配管エンティティを作り直します。(終点寄り半面)
		/// </summary>
		/// <param name="nodelist">ノードリスト</param>
		/// <param name="subset">パーツサブセット</param>
		/// <param name="arg">作成コンテナ引数</param>
		/// <param name="outRouteNode">ルートノード</param>
		/// <param name="nodelist2">ノードリスト</param>
		/// <param name="addRoute">ルートを追加したか</param>
		/// <param name="runReverse">流向逆転をしたか</param>
		/// <param name="betweennodeFlag">中継ノードの使用有無</param>
		/// <param name="pathnode">最後に作るジョイントのパスノード</param>
		/// <param name="addType">作成したルート継手の形状種別文字</param>
		/// <returns>処理の成否</returns>
		private bool RecoverEndNode(List<ContainerNode> nodelist,
			PartsSubSet subset, CreateContainerArg arg, ContainerNode outRouteNode,
			List<ContainerNode> nodelist2, ref bool addRoute, ref bool runReverse,
			bool betweennodeFlag, ref ContainerNode pathnode, ref string addType)
		{
			// Cleared first so that callers get null and empty when any of the guards below stops
			// the work (null or empty nodelist, null nodelist2 or null arg); the method still
			// returns true in those cases.
			pathnode = null;
			addType = string.Empty;
			if(nodelist != null && 0 < nodelist.Count)
			{
				if(nodelist2 != null)
				{
					if(arg != null)
					{
						if(this.IsEqualCommandName("Cmd.Facility.PipingCreate"))
						{	// 配管作成
							// Static switch shared with DuctJoint; it is turned on only for the
							// piping-create command and reset to false after the curve-matching
							// step.
							DuctJoint.UseDefaultDuctParameter = true;
						}
						bool isScurveFlag = false;
						// May set isScurveFlag through ref; that value is passed to
						// ReplaceOrignPoint_List further down unless the plan-mode check clears
						// it.
						this.FittingRouteToChainedItem(nodelist, outRouteNode, subset, ref isScurveFlag);
						ContainerNodeCollection fittingSideNodeList = null;
						ContainerNode fromFittingNode = null;
						ContainerNode toFittingNode = null;
						if(this.GetFittingNodesRouteToRoute(nodelist, outRouteNode,
							ref fittingSideNodeList, ref fromFittingNode, ref toFittingNode))
						{	// ルートからルートへの異形の高さ同調
							// Must be computed before fittingSideNodeList may be set to null
							// below, since Contains is called on that list; it decides which
							// fitting node is passed to FittingRouteToRoute as the first one.
							bool reverseFittingNode = fittingSideNodeList.Contains(toFittingNode);
							if(!arg.SameHeight)
							{
								fittingSideNodeList = null;
							}
							if(reverseFittingNode)
							{
								// The result of the height matching replaces arg.SameHeight, so
								// later readers of arg see the outcome of this call, not the
								// caller's request.
								arg.SameHeight = this.FittingRouteToRoute(fittingSideNodeList, toFittingNode, fromFittingNode);
							}
							else
							{
								arg.SameHeight = this.FittingRouteToRoute(fittingSideNodeList, fromFittingNode, toFittingNode);
							}
						}
						// The command name is swapped only when both names are non-empty; every
						// later IsEqualCommandName check in this method then compares against the
						// swapped name.
						if(!string.IsNullOrEmpty(this.CommandName)
							&& !string.IsNullOrEmpty(arg.LastCommandName))
						{
							this.CommandName = arg.LastCommandName;
						}
						// Reads the last three entries, so at least three nodes are required; with
						// Count 3 the indexes used are 2, 1 and 0.
						if(!betweennodeFlag
							&& 2 < nodelist.Count && nodelist[nodelist.Count - 2].Movement.IsShapeFlexible()
							&& nodelist[nodelist.Count - 1].Movement.CanChangeParts()
							&& nodelist[nodelist.Count - 1].Movement.CanTurn()
							&& !nodelist[nodelist.Count - 1].IsWedgeNode())
						{	// 振止伸縮の微調整
							// The same list is reused: first it holds the last two nodes for
							// hItem, then it is cleared and refilled with the third-last and
							// second-last nodes for lItem, and that second pair is what
							// BetweenNode receives.
							List<ContainerNode> nodes =
								new List<ContainerNode>();
							nodes.Add(nodelist[nodelist.Count - 1]);
							nodes.Add(nodelist[nodelist.Count - 2]);
							ChainedItem hItem = this.GetChainedItem(nodes);
							nodes.Clear();
							nodes.Add(nodelist[nodelist.Count - 3]);
							nodes.Add(nodelist[nodelist.Count - 2]);
							ChainedItem lItem =
								this.GetChainedItem(nodes);

							if(hItem != null)
							{
								ContainerNode lowNode = nodelist[nodelist.Count - 3];
								// BetweenNode runs when no chained item exists on the lower side,
								// or when the third-last node is a free end (exactly one
								// connection) without an entity ID.
								if(lItem == null
									|| (lowNode.ParentNodeCount + lowNode.BranchNodeCount == 1 && lowNode.ID == 0))
								{
									BetweenNode(nodelist[nodelist.Count - 1],
										hItem, nodes, lItem);
								}
							}
						}
						#region ムーブメント合わせ

						// 接続点
						if(nodelist[nodelist.Count - 1] != null && 1 < nodelist[nodelist.Count - 1].ParentNodeCount + nodelist[nodelist.Count - 1].BranchNodeCount
							&& nodelist[nodelist.Count - 1].Movement.CanChangeParts()
							&& nodelist[nodelist.Count - 1].IsWedgeNode())
						{	// 終点側 楔ノードであった場合
							// An end wedge with more than one connection gets the shape data from
							// arg; the joint and notch are created right away only for shape types
							// starting with "S" that also have a path.
							this.SetTypeChangePath(nodelist[nodelist.Count - 1],
								arg.ShapeType, arg.ShapePath, arg.DuctJointData);
							if(!string.IsNullOrEmpty(arg.ShapeType)
								&& arg.ShapeType.StartsWith("S")
								&& !string.IsNullOrEmpty(arg.ShapePath))
							{
								this.CreateJointAndNotch(nodelist[nodelist.Count - 1],
									subset, this.CommonAttribute.LayerID, arg.Size);
							}
						}
						// Defaults for the ReplaceOrignPoint_List call below. Plan mode changes
						// the angle to 90, except for a connected end (one connection, nonzero
						// ID), which keeps 180.
						bool plusOffset = false;
						double plusAngle = 180.0;
						// 交点
						if(Application.PlanMode)
						{	// 平面モードであった場合
							plusAngle = 90.0;
							if(nodelist[nodelist.Count - 1].ParentNodeCount + nodelist[nodelist.Count - 1].BranchNodeCount == 1
								&& nodelist[nodelist.Count - 1].ID != 0)
							{
								plusAngle = 180.0;
								FacilityEntity entity =
									this.FindFacilityEntity(nodelist[nodelist.Count - 1]);
								// The offset is added, and the S-curve flag dropped, when no
								// facility entity is found or the entity is neither an
								// IsInpreMachine nor an IsPipe_Sprinkler item.
								if(entity == null
									|| (!entity.IsInpreMachine()
										&& !entity.IsPipe_Sprinkler()))
								{
									plusOffset = true;
									isScurveFlag = false;
								}
							}
						}
						else if(IsShapeScurveOrHopper(nodelist[nodelist.Count - 1])
							&& nodelist[nodelist.Count - 1].ID == 0
							&& !string.IsNullOrEmpty(arg.ShapeType)
							&& !string.IsNullOrEmpty(arg.ShapePath) && this.IsEqualCommandName("Cmd.Facility.PipingCreate"))
						{	// 立面モードで終点側が交点でS字曲管の場合
							// In elevation mode, an S-curve or hopper end without an ID gets its
							// joint created here during the piping-create command.
							FacilityEntity entity =
								this.CreateJoint(nodelist[nodelist.Count - 1],
								subset, this.CommonAttribute.LayerID, arg.Size);
							if(entity != null && arg.ShapeType.StartsWith("L"))
							{	// L字曲管の場合
								string keyString = null;
								// An "L" joint whose NGParts_Default parameter is true is deleted,
								// and the node's ID and port numbers are reset so that it counts
								// as a non-joint again; a false value keeps the joint and narrows
								// the angle to 45.
								if(entity.GetParameter("NGParts_Default", ref keyString))
								{	// デフォルトで作られたパーツの場合
									if(StringConvert.ToBoolean(keyString))
									{	// 大元がL字でジョイントを作ったらデフォルトの技術式だった場合
										((ValleLia.Databases.DbEntity)entity).Delete();
										nodelist[nodelist.Count - 1].ID = 0;
										nodelist[nodelist.Count - 1].PortNo.Parent = 0;
										nodelist[nodelist.Count - 1].PortNo.Branches.Clear();
									}
									else
									{
										plusAngle = 45.0;
									}
								}
							}
						}

						// 最終値合わせ
						ContainerNode otherRouteNodeFirst =
							null;
						// otherRouteNodeFirst is looked up only for a changeable end with a
						// connection count other than one. The reference node is the second-last
						// node, or outRouteNode when the list holds a single node.
						if(nodelist[nodelist.Count - 1].Movement.CanChangeParts())
						{	// 移動できるパーツであった場合
							if(nodelist[nodelist.Count - 1].ParentNodeCount + nodelist[nodelist.Count - 1].BranchNodeCount != 1)
							{
								if(1 < nodelist.Count)
								{
									int index = nodelist.Count - 2;
									int index2 = nodelist.Count - 1;
									otherRouteNodeFirst =
										this.GetRouteNode_OtherRouteNodeParentFirst(nodelist[index2], nodelist[index]);
								}
								else
								{
									otherRouteNodeFirst =
										this.GetRouteNode_OtherRouteNodeParentFirst(nodelist[nodelist.Count - 1], outRouteNode);
								}
							}
						}
						// Unit Z axis used as the view axis for regenerating the nodes.
						Point viewAxis =
							new Point(0.0, 0.0, 1.0);
						List<ContainerNode> buf =
							this.ReplaceOrignPoint_List(nodelist[nodelist.Count - 1],
							null, viewAxis, null, plusOffset, isScurveFlag, true, plusAngle, false, false);
						// Any generated node marks a route as added. addType is taken from
						// non-route nodes; later nodes overwrite earlier ones, and within one node
						// "S" wins over "L90" because it is checked second.
						if(buf != null && 0 < buf.Count)
						{
							addRoute = true;
							int h;
							for(h = 0;h < buf.Count;h++)
							{
								if(!buf[h].IsRoute())
								{
									if(buf[h].IsShapeL90())
									{
										addType = "L90";
									}
									if(buf[h].IsShapeS())
									{
										addType = "S";
									}
								}
							}
							// サブセットの種類を調べる
							PartsSubSet subSet =
								this.FindPartsSubSet(buf[0].PartsSubSetID);
							if(subSet != null)
							{
								if(subSet.IsElRack())
								{	// エルラック
									for(h = 0;h < buf.Count;h++)
									{
										if(buf[h].IsJoint())
										{
											this.SetElTypeChangePath(buf[h], null, false);
										}
									}
								}
								else
								{
									if(!string.IsNullOrEmpty(arg.ShapeType)
										&& !string.IsNullOrEmpty(arg.ShapePath))
									{
										for(h = 0;h < buf.Count;h++)
										{
											if(buf[h].IsJoint()
												&& (buf[h].Movement.ShapeType == arg.ShapeType
													|| buf[h].Movement.ShapeType.StartsWith(arg.ShapeType)))
											{	//arg.ShapeTypeが配列の一部 EL設定を初期値で
												this.SetTypeChangePath(buf[h],
													arg.ShapeType, arg.ShapePath, arg.DuctJointData);
											}
										}
									}
								}
							}
							// The generated nodes are handed to the caller and are also merged in
							// below when the end joints are grouped.
							nodelist2.AddRange(buf);
						}
						// For a free end without an ID, the backward scan keeps overwriting
						// pathnode down to index 0, so it ends on the earliest non-route node. For
						// [A non-route, B route, C non-route, D end], the scan sets C and then A.
						pathnode = nodelist[nodelist.Count - 1];	// 終点が共通
						if(pathnode.ID == 0)
						{	// ジョイントでない場合
							pathnode = nodelist[nodelist.Count - 1];
							if(pathnode.ParentNodeCount + pathnode.BranchNodeCount == 1 && 1 < nodelist.Count)
							{	// 終点が新規でない場合
								int index2 = nodelist.Count - 2;
								if(0 <= index2)
								{
									do
									{
										if(!nodelist[index2].Movement.IsRoute())
										{
											pathnode = nodelist[index2];
										}
										index2--;
									} while(0 <= index2);
								}
							}
						}
						// The destination override is written to every non-route node in the list
						// that is a free end without an ID, not just to the last node.
						if(!string.IsNullOrEmpty(arg.DestinationPath))
						{	// 終点 setworkDataの上書きパス名がある場合
							int index = nodelist.Count - 1;
							if(0 <= index)
							{
								do
								{
									if(!nodelist[index].Movement.IsRoute())
									{
										ContainerNode destNode = nodelist[index];
										if(destNode.ParentNodeCount + destNode.BranchNodeCount == 1
											&& nodelist[index].ID == 0)
										{
											nodelist[index].SetWorkDataAndWorkFlag(
												arg.DestinationShapeType,
												arg.DestinationPath, arg.DuctJointData,
												arg.DestinationAngle);
										}
									}
									index--;
								} while(0 <= index);
							}
						}
						#endregion // ムーブメント合わせ ------------------

						#region カーブ化

						if(pathnode != null)
						{
							// Curve handling for a changeable path node joined to more than one
							// node. arg.Reverse toggles its reverse flag, except when the path
							// node is the first node of a list with three or more nodes.
							if(pathnode.ParentNodeCount + pathnode.BranchNodeCount > 1 && pathnode.Movement.CanChangeParts())
							{
								if(arg.Reverse)
								{
									if(!object.ReferenceEquals(pathnode, nodelist[0])
										|| nodelist.Count < 3)
									{
										if(pathnode.Movement.ReverseFlag)
										{
											pathnode.Movement.Set(false);
										}
										else
										{
											pathnode.Movement.Set(true);
										}
										pathnode.Flag = ContainerNode.WorkFlag.RemakeShape;
									}
								}
								pathnode.SetWorkDataAndWorkFlag(
									arg.ShapeType, arg.ShapePath, arg.DuctJointData);
								if(nodelist[nodelist.Count - 1].ID == 0)
								{	//終点側ジョイントの作成
									if(nodelist[nodelist.Count - 1].ParentNodeCount + nodelist[nodelist.Count - 1].BranchNodeCount == 1
										&& 1 < nodelist.Count)
									{
										// The combined list is nodelist without its last node,
										// followed by nodelist2. The loop stops before the final
										// element, so that element never gets the shape data.
										List<ContainerNode> list =
											new List<ContainerNode>();
										list.AddRange(nodelist);
										list.RemoveAt(nodelist.Count - 1);
										// 終点側ジョイントをfittingnode側にまとめる
										list.AddRange(nodelist2);
										for(int i = 0;i < list.Count - 1;i++)
										{
											if(!object.ReferenceEquals(pathnode, list[i])
												&& !list[i].Movement.IsRoute()
												&& list[i].Movement.CanChangeParts()
												&& object.ReferenceEquals(list[i].GetMainNode(), list[i]))
											{
												// A node whose shape type differs from the path
												// node's is still updated when GetShapeTypeElbow
												// returns the same non-empty elbow type for both
												// nodes.
												if(list[i].ShapeType != pathnode.ShapeType)
												{
													string pathnodeshape =
														this.GetShapeTypeElbow(pathnode);
													string listshape =
														this.GetShapeTypeElbow(list[i]);
													if(string.IsNullOrEmpty(pathnodeshape)
														|| string.IsNullOrEmpty(listshape)
														|| pathnodeshape != listshape)
													{
														continue;
													}
												}
												list[i].SetWorkDataAndWorkFlag(
													arg.ShapeType, arg.ShapePath, arg.DuctJointData);
											}
										}
									}
								}
								// The joint is not rebuilt during paste, nor when the path node is
								// the first node of a reversed list with three or more nodes.
								if(!IsEqualCommandName("Cmd.Common.Paste")
									&& (!object.ReferenceEquals(pathnode, nodelist[0])
										|| !runReverse || nodelist.Count < 3))
								{
									ContainerNode prevNode =
										null;
									if(1 < nodelist.Count)
									{
										prevNode = nodelist[nodelist.Count - 2];
									}
									else
									{
										prevNode = outRouteNode;
									}
									ContainerNode parentNode =
										null;
									// With another route, flow follows parent to branch unless
									// arg.FlowReverse is set. In that case a failed three-argument
									// check triggers a parent-route reversal in mode 4, and
									// runReverse is set.
									if(otherRouteNodeFirst != null)
									{
										if(!arg.FlowReverse)
										{	// ルート流向は親から枝に対応させる
											runReverse = this.ReviseFlowDirection(prevNode,
												otherRouteNodeFirst);
										}
										else if(!this.ReviseFlowDirection(prevNode,
											otherRouteNodeFirst, true))
										{	// 流向を合わせるために反転
											parentNode = null;
											this.ReviseFlowDirectionByParentRoute(4, pathnode,
												prevNode, null, false, ref parentNode);
											runReverse = true;
										}
									}
									else if(arg.FlowReverse)
									{
										runReverse = this.ReviseFlowDirection(prevNode);
										// Clearing prevNode skips the second parent-route revision
										// below, because flow was already revised from this node.
										prevNode = null;
									}
									this.CreateJointAndNotch(pathnode, subset,
										this.CommonAttribute.LayerID, arg.Size);
									pathnode.Flag = ContainerNode.WorkFlag.Remake;
									// When the parent-route revision reports a change, the joint
									// is built a second time so that it reflects the new
									// direction.
									if(prevNode != null && ReviseFlowDirectionByParentRoute(
										pathnode, null, prevNode, false, nodelist))
									{
										runReverse = true;
										this.CreateJointAndNotch(pathnode, subset,
											this.CommonAttribute.LayerID, arg.Size);
									}
									bool lockedFlange = false;
									if(1 < nodelist.Count)
									{
										lockedFlange = this.LockedFlangeMove(pathnode, nodelist);
									}
									else
									{
										lockedFlange = this.LockedFlangeMove(pathnode, outRouteNode);
									}
									// A locked flange passes its data on to each wedge node found
									// along the path node's routes.
									if(lockedFlange)
									{	// フランジ情報の受け渡し
										List<ContainerNode> wedgeNodes =
											this.GetWedgeList(this.GetRouteNodes(pathnode));
										if(wedgeNodes != null && 0 < wedgeNodes.Count)
										{
											for(int i = 0;i < wedgeNodes.Count;i++)
											{
												this.WedgeTransfer(wedgeNodes[i]);
											}
										}
									}
								}
							}
							else if(pathnode != null && ((pathnode.ParentNodeCount + pathnode.BranchNodeCount == 1
								&& pathnode.Movement.CanChangeParts()) || !pathnode.Movement.CanChangeParts()))
							{	// 枝管での作り始め か ルートの端の場合
								bool lockedFlange = false;
								if(nodelist.Count == 1)
								{
									lockedFlange = true;
								}
								if(nodelist.Count == 2 && nodelist[0].IsRoute())
								{
									ContainerNode parentNode = null;
									if(!nodelist.Contains(nodelist[0].GetMainNodeOfParentSide()))
									{
										parentNode =
											nodelist[0].GetMainNodeOfParentSide();
									}
									// When both main nodes lie outside the list, the branch-side
									// node replaces the parent-side one.
									if(!nodelist.Contains(nodelist[0].GetMainNodeOfBranchSide()))
									{
										parentNode =
											nodelist[0].GetMainNodeOfBranchSide();
									}
									if(parentNode != null)
									{
										if(parentNode.Movement.CanChangeParts())
										{
											lockedFlange = true;
										}
										else
										{
											int portno =
												parentNode.GetPortNo(nodelist[0]);
											FacilityEntity facEntity =
												this.FindFacilityEntity(parentNode);
											if(facEntity != null)
											{
												ChainedItem citem =
													facEntity.get_ChainedItem((short)portno);
												if(citem != null
													&& citem.Flow == ChainedItem.FlowDirection.NONE)
												{
													lockedFlange = true;
												}
											}
										}
									}
								}
								if(!pathnode.Movement.CanChangeParts() && outRouteNode == null)
								{
									// outRouteNode is a by-value parameter, so this assignment
									// affects only the reversal call just below.
									outRouteNode = nodelist[0];
								}
								if(lockedFlange && !IsEqualCommandName("Cmd.Common.Paste")
									&& arg.FlowReverse)
								{
									ContainerNode parentNode =
										null;
									this.ReviseFlowDirectionByParentRoute(4, pathnode,
										outRouteNode, null, false, ref parentNode);
									runReverse = true;
								}
							}
						}

						#endregion // カーブ化 -----------------

						#region 曲線合わせ

						// Only in elevation mode with more than two nodes. The step of Count - 1
						// visits just the first and last nodes: with Count 5, i takes 0, then 4,
						// then stops at 8.
						if(2 < nodelist.Count)
						{
							if(!Application.PlanMode)
							{
								// 始点と終点のみ調べる
								for(int i = 0;i < nodelist.Count;i += nodelist.Count - 1)
								{
									for(int j = 0;j < nodelist[i].ParentNodeCount + nodelist[i].BranchNodeCount;j++)
									{
										ContainerNode node =
											nodelist[i].GetRouteNode(j);
										if(node != null && !nodelist.Contains(node)
											&& ValleLia.Math.Calc.IsNearZero(node.Movement.GetLine().Length()))
										{
											// A zero-length neighbour outside the list is deleted;
											// the inner loop ends after the first deletion because
											// the connection count it is iterating has changed.
											if(this.DeleteNode(nodelist[i], node, false))
											{
												break;
											}
										}
									}
								}
							}
						}
						// Runs whenever the guards above passed, in both plan and elevation modes.
						this.TrimPipeBendEdge(nodelist);

						#endregion // 曲線合わせ ---------------
						DuctJoint.UseDefaultDuctParameter = false;
					}
				}
			}
			// Keeps this instance reachable until the method has finished.
			GC.KeepAlive(this);
			return true;
		}

		#endregion // RecoverEndNode -----------------

		#region [method] RecoverStartNode

		/// <summary>
		/// ノードの情報を元に図面中に配管エンティティを作り直します。(始点寄り半面)
		/// </summary>
		/// <param name="nodelist">ノードリスト</param>
		/// <param name="subset">パーツサブセット</param>
		/// <param name="arg">作成コンテナ引数</param>
		/// <param name="lastconnectID">前回のルート</param>
		/// <param name="nodelist2">ノードリスト</param>
		/// <param name="addRoute">ルートを追加したか</param>
		/// <param name="runReverse">流向逆転をしたか</param>
		/// <param name="betweennodeFlag">中継ノードの使用有無</param>
		/// <param name="addType">作成したルート継手の形状種別文字</param>
		/// <returns>処理の成否</returns>
		private bool RecoverStartNode(List<ContainerNode> nodelist,
			PartsSubSet subset, CreateContainerArg arg, uint lastconnectID,
			List<ContainerNode> nodelist2, ref bool addRoute, ref bool runReverse,
			ref bool betweennodeFlag, ref string addType)
		{
			// The work requires more than two nodes, together with non-null nodelist2, arg and
			// subset; otherwise only addType is cleared and true is returned.
			addType = string.Empty;
			if(nodelist != null)
			{
				if(2 < nodelist.Count && nodelist2 != null)
				{
					if(arg != null)
					{
						if(subset != null)
						{
							if(this.IsEqualCommandName("Cmd.Facility.PipingCreate"))
							{	// 配管作成
								DuctJoint.UseDefaultDuctParameter = true;
							}
							#region ムーブメント合わせ

							// otherNode1 and otherNode2 are looked up from the start node. They
							// feed the S-curve test and the later walk along the neighbouring
							// route.
							ContainerNode otherNode1 =
								this.GetRouteNode_OtherRouteNode(nodelist[0], nodelist[1]);
							ContainerNode otherNode2 = null;
							if(otherNode1 != null)
							{
								otherNode2 =
									otherNode1.GetNodeToBranchingNodeOfOtherNodeSide(nodelist[0]);
							}
							// isScurveShape begins as the detected S-curve flag. A specified top
							// or end shape type that does not start with "S" turns it off, while
							// an empty type leaves it alone. hasShapePath becomes true if either
							// matching path is given.
							bool isScurveFlag = IsShapeScurveOrHopper(nodelist[1], otherNode1);
							bool isScurveShape = isScurveFlag;
							bool hasShapePath = false;

							#region S字曲管の指定確認

							if(isScurveFlag)
							{
								if(nodelist[0] != null && 1 < nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount
									&& nodelist[0].Movement.CanChangeParts())
								{	// 始点側 楔ノードであった場合
									if(!string.IsNullOrEmpty(arg.TopShapeType))
									{
										isScurveShape = isScurveShape && arg.TopShapeType.StartsWith("S");
									}
									if(!string.IsNullOrEmpty(arg.TopShapePath))
									{
										hasShapePath = true;
									}
								}
								if(nodelist[nodelist.Count - 1].ID == 0)
								{	// 終点側がジョイントでない場合
									ContainerNode lastNode = nodelist[nodelist.Count - 1];
									if(lastNode.ParentNodeCount + lastNode.BranchNodeCount == 1
										&& 1 < nodelist.Count)
									{	// 終点側が楔であった場合
										if(!string.IsNullOrEmpty(arg.ShapeType))
										{
											isScurveShape = isScurveShape && arg.ShapeType.StartsWith("S");
										}
										if(!string.IsNullOrEmpty(arg.ShapePath))
										{
											hasShapePath = true;
										}
									}
								}
							}

							#endregion // S字曲管の指定確認 -------------------

							#region ジョイントの数を基準に最始点底上げ

							// A non-negative AlignmentH asks for bottom alignment. A fixed start
							// with an ID aligns with no offset; a changeable start without an ID
							// uses OffsetLength only for a specified S shape with a path; a
							// changeable start with an ID is left alone.
							if(arg.AlignmentH >= 0)
							{	// 底合わせ設定の場合
								if(!nodelist[0].Movement.CanChangeParts())
								{
									if(nodelist[0].ID != 0)
									{	// 法線取得、底合わせ
										this.EqualSurfaceToSide(arg.AlignmentH,
											0, nodelist);
									}
								}
								else if(nodelist[0].ID == 0)
								{
									if(isScurveShape && hasShapePath)
									{
										this.EqualSurfaceToSide(arg.AlignmentH,
											arg.OffsetLength, nodelist);
									}
									else
									{
										this.EqualSurfaceToSide(arg.AlignmentH,
											0, nodelist);
									}
								}
							}

							#endregion // ジョイントの数を基準に最始点底上げ -------------------

							#region 始点側・終点側の形状設定

							if(nodelist[0] != null && 1 < nodelist[0].ParentNodeCount + nodelist[0].BranchNodeCount
								&& nodelist[0].Movement.CanChangeParts())
							{	// 始点側 楔ノードであった場合
								// TopReverse toggles the start wedge's reverse flag and marks its
								// shape for rebuilding.
								if(arg.TopReverse)
								{
									if(nodelist[0].Movement.ReverseFlag)
									{
										nodelist[0].Movement.Set(false);
									}
									else
									{
										nodelist[0].Movement.Set(true);
									}
									nodelist[0].Flag = ContainerNode.WorkFlag.RemakeShape;
								}
								nodelist[0].SetWorkDataAndWorkFlag(
									arg.TopShapeType, arg.TopShapePath, arg.TopDuctJointData);
							}
							if(nodelist[nodelist.Count - 1].ID == 0)
							{	// 終点側がジョイントでない場合
								if(nodelist[nodelist.Count - 1].ParentNodeCount + nodelist[nodelist.Count - 1].BranchNodeCount == 1
									&& 1 < nodelist.Count)
								{	// 終点側が楔であった場合
									// The end-side shape data from arg is written to the start
									// node, after any top-side data set just above.
									nodelist[0].SetWorkDataAndWorkFlag(
										arg.ShapeType, arg.ShapePath, arg.DuctJointData);
								}
							}
							#endregion // 始点側・終点側の形状設定 -------------------

							#region 中継ノードの計算
							List<ContainerNode> newNodelist =
								new List<ContainerNode>();
							// When RecoverShapeTypeSH succeeds, newNodelist is filled with
							// nodelist, and its non-zero count skips the whole relay recomputation
							// block below.
							if(nodelist[0].Movement.CanChangeParts()
								&& arg.AlignmentH >= 0)
							{	// 既存配管ではない高さを変更する場合
								if(this.RecoverShapeTypeSH(nodelist, subset))
								{	// ダクトの時
									newNodelist.AddRange(nodelist);
								}
							}
							if(newNodelist.Count == 0)
							{	// 中継ノードの作り直しをしていない場合
								#region 最始点の生成

								#region プランモード　配管経路最始点の底合わせ
								bool renderplusoffset = false;
								double renderplusangle = 0.0;
								// Any slope, or plan mode on a non-electric subset, raises the
								// start with a 90 degree render offset.
								if(arg.Slope != 0.0 || (Application.PlanMode && !subset.IsElectric()))
								{
									renderplusoffset = true;
									renderplusangle = 90.0;
								}
								#endregion // プランモード　配管経路最始点の底合わせ -------------------

								#region 最大傾斜の制限
								// Slopes above 80 are handed to RecoverSlopeRoute.
								if(80 < arg.Slope)
								{
									this.RecoverSlopeRoute(nodelist, subset);
								}

								#endregion // 最大傾斜の制限 ----------------------

								#region フレキ調整画面（振止・防振・伸縮）の微調整

								// Combined with the guard above that requires more than two nodes,
								// this fine adjustment runs only for lists of exactly three nodes;
								// it may set betweennodeFlag.
								if(nodelist[1].Movement.IsShapeFlexible()
									&& !nodelist[0].IsWedgeNode()
									&& nodelist[0].Movement.CanChangeParts()
									&& nodelist.Count < 4)
								{
									if(!string.IsNullOrEmpty(this.CommandName)
										&& !string.IsNullOrEmpty(arg.LastCommandName))
									{
										this.CommandName = arg.LastCommandName;
									}
									this.RecoverStartShapeFlexible(nodelist, subset, arg, ref betweennodeFlag);
								}

								#endregion // フレキ調整画面（振止・防振・伸縮）の微調整 -------------------

								#region 立面モード
								// An S shape with a path and existing work data gets a 180 degree
								// offset and its joint built at once. A plain S-curve in elevation
								// mode or in an electric subset drops the offset, and an "L" top
								// type (or, with no top type, an "L" end type) brings back the 90
								// degree offset.
								if(isScurveShape && hasShapePath
									&& nodelist[0].WorkPath != null
									&& 0 < nodelist[0].WorkPath.Count
									&& this.IsEqualCommandName("Cmd.Facility.PipingCreate"))
								{	// 立面モードで始点側が交点でS字曲管の場合
									renderplusoffset = true;
									renderplusangle = 180.0;
									this.CreateJointAndNotch(nodelist[0],
										subset, this.CommonAttribute.LayerID, arg.Size);
								}
								else if(isScurveFlag == true && this.IsEqualCommandName("Cmd.Facility.PipingCreate"))
								{
									if(!Application.PlanMode || subset.IsElectric())
									{
										renderplusoffset = false;
										renderplusangle = 0.0;
									}
									if(nodelist[0].WorkPath != null && 0 < nodelist[0].WorkPath.Count)
									{	// Sの作り直し
										if(!string.IsNullOrEmpty(arg.TopShapeType))
										{
											if(arg.TopShapeType.StartsWith("L"))
											{
												renderplusoffset = true;
												renderplusangle = 90.0;
											}
										}
										else if(!string.IsNullOrEmpty(arg.ShapeType) && arg.ShapeType.StartsWith("L"))
										{
											renderplusoffset = true;
											renderplusangle = 90.0;
										}
									}
								}
								#endregion

								#region 純粋な配線の生成
								ValleLia.Math.PointArray ductRise = null;
								// The rise is a single point (0, 0, AutoRemoveHeightDuct), built
								// only for a wedge start with a non-zero height; otherwise null is
								// passed.
								if(nodelist[0].IsWedgeNode()
									&& !ValleLia.Math.Calc.IsNearZero(arg.AutoRemoveHeightDuct))
								{
									ductRise = new ValleLia.Math.PointArray();
									ValleLia.Math.Point upP =
										new ValleLia.Math.Point(0.0, 0.0,
										arg.AutoRemoveHeightDuct);
									ductRise.Add(upP);
								}
								#region RenderNode

								Point viewAxis = new Point(0.0, 0.0, 1.0);
								newNodelist = this.ReplaceOrignPoint_List(nodelist[0],
									ductRise, viewAxis, null, true, false,
									renderplusoffset, renderplusangle, false, false);
								#endregion // RenderNode -------------
								#endregion // 純粋な配線の生成 ---------------
								#region 最始点の高さ設定

								// An S start without a path is aligned and rebuilt only when both
								// AlignmentH and OffsetLength are positive.
								if(isScurveShape && !hasShapePath)
								{
									if(nodelist[0].ShapeType.StartsWith("S"))
									{
										int tmp = arg.AlignmentH;	// サブセットの高さ設定
										if(0 < tmp)
										{
											double lLe =
												arg.OffsetLength;
											if(0 < lLe)
											{
												this.EqualSurfaceToSide(tmp, lLe, nodelist);
												this.CreateJointAndNotch(nodelist[0],
													subset, this.CommonAttribute.LayerID, arg.Size);
											}
										}
									}
								}

								#endregion // 最始点の高さ設定 --------------------
								#endregion // 最始点の生成 ---------------

								#region カットモードなら

								if(newNodelist != null && 0 < newNodelist.Count)
								{
									// The start node's reverse flag is copied onto the first
									// generated node. The node is then rebuilt once with
									// RemakeUnconditional, and its previous work flag, read from
									// Wflag, is restored.
									if(nodelist[0].Movement.ReverseFlag != newNodelist[0].Movement.ReverseFlag)
									{
										newNodelist[0].Movement.Set(nodelist[0].Movement.ReverseFlag);
										ContainerNode.WorkFlag temp =
											newNodelist[0].Wflag;
										newNodelist[0].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
										this.CreateJointAndNotch(newNodelist[0],
											subset, this.CommonAttribute.LayerID,
											arg.Size);
										newNodelist[0].Flag = temp;	// 戻す
									}
									betweennodeFlag = true;
									// betweennodeFlag is set for any generated nodes, but a route
									// counts as added only when lastconnectID is 0.
									if(lastconnectID == 0)
									{	// 中継ノードに使われている時はルートを追加する？
										addRoute = true;
									}
									for(int i = 0;i < newNodelist.Count;i++)
									{	// ルート以外のジョイントをカットモードに
										if(!newNodelist[i].IsRoute())
										{
											if(newNodelist[i].IsShapeL90())
											{
												addType = "L90";
											}
											if(newNodelist[i].IsShapeS())
											{
												addType = "S";
											}
										}
									}
								}

								#endregion // カットモードなら -------------------
								#region 末端が曲管だったら2つ目以降の流向を変える

								if(otherNode1 != null && otherNode1.IsBranchOrParentSide(nodelist[0]) == false
									&& nodelist[0].IsWedgeNode() == false
									&& nodelist[0].Movement.CanChangeParts() && nodelist[0].Movement.CanTurn())
								{
									if(otherNode2 != null)
									{	// 2つ目以降の流向が反転
										// Walks along the neighbouring route, appending each next
										// node to nodelist2 and shifting the pair forward. The
										// walk stops at a null node or at a node already held in
										// either list.
										while(otherNode2 != null)
										{
											ContainerNode tmpnode =
												otherNode1.GetNodeToBranchingNodeOfOtherNodeSide(otherNode2);
											if(tmpnode == null || nodelist2.Contains(tmpnode) || nodelist.Contains(tmpnode))
											{	//すでに含まれていたら抜ける
												break;
											}
											nodelist2.Add(tmpnode);
											otherNode2 = otherNode1;
											otherNode1 = tmpnode;
										}

										newNodelist.AddRange(nodelist2);
										newNodelist.AddRange(nodelist);
										if(subset.IsElectric())
										{
											// Electric subsets have their slope set to 0, so the
											// crank step at the end gets no slope.
											arg.Slope = 0;
										}
									}
								}
								else
								{	// 最始点方向に１本程度、配管が合流しているなら
									ContainerNode node =
										nodelist[1];
									// nodelist[1] is read again after each insert and i is reset
									// to -1, so the scan continues from the inserted node.
									// Connected nodes are inserted behind the start node until the
									// current second node has no neighbour outside the list; this
									// changes the caller's list.
									if(node.ParentNodeCount + node.BranchNodeCount == 2 && !nodelist[1].IsBranchOrParent(nodelist[0]))
									{
										for(int i = 0;i < nodelist[1].ParentNodeCount + nodelist[1].BranchNodeCount;i++)
										{
											if(nodelist.Contains(nodelist[1].get_Node(i)))
											{
												continue;
											}
											nodelist.Insert(1, nodelist[1].get_Node(i));
											i = -1;
										}
									}
									newNodelist.AddRange(nodelist);
								}

								#endregion // 末端が曲管だったら2つ目以降の流向を変える ------------------

								#region 末端に合わせる (底) 高さ設定 axis 軸

								// Bottom alignment runs over the full regenerated list, including
								// any nodes gathered from the neighbouring route.
								this.EqualSurfaceToDuctJoint(newNodelist, arg.OffsetLength);

								#endregion // 末端に合わせる (底) 高さ設定 axis 軸 ---------------
							}
							#endregion // 中継ノードの計算 ---------------

							#region 形状更新を行っていない

							// FlagOr sets the Remake flag so the start node is rebuilt even if no
							// shape update happened above.
							nodelist[0].FlagOr = ContainerNode.WorkFlag.Remake;

							#endregion // 形状更新を行っていない ---------------

							#endregion // ムーブメント合わせ ------------------

							#region 流向合せ

							if(!this.IsEqualCommandName("Cmd.Common.Paste"))
							{
								ContainerNode parentNode =
									null;

								#region 親管のノードを取る

								// The parent route is the first route node in the list, or null
								// when the list has none.
								for(int i = 0;i < nodelist.Count;i++)
								{
									if(nodelist[i].IsRoute())
									{
										parentNode = nodelist[i];
										break;
									}
								}

								#endregion // 親管のノードを取る -------------

								bool flowReverse =
									arg.FlowReverse;
								ContainerNode node =
									nodelist[nodelist.Count - 1];
								// A changeable end with a connection count other than one never
								// asks for flow reversal here.
								if(node.ParentNodeCount + node.BranchNodeCount != 1
									&& nodelist[nodelist.Count - 1].Movement.CanChangeParts())
								{
									flowReverse = false;
								}

								#region 親管に合わせるように流向を反転

								if(this.ReviseFlowDirectionByParentRoute(
									nodelist[0], parentNode, null, flowReverse, nodelist))
								{
									runReverse = true;
									this.CreateJointAndNotch(nodelist[0],
										subset, this.CommonAttribute.LayerID, arg.Size);
								}

								#endregion // 親管に合わせるように流向を反転 -------------
							}
							#endregion // 流向合せ -------------
							// Its result is not used.
							this.LockedFlangeMove(nodelist[0], nodelist);
							Joint joint =
								this.FindEntity(nodelist[0].ID) as Joint;
							// SetBackNodeMove is called only for a start that is not a mutation
							// joint, when no extra nodes were gathered and no paste is running.
							// Its failure is the only case in which this method returns false.
							if(joint == null || !joint.IsMutationJoint())
							{
								if(nodelist2.Count == 0 && !IsEqualCommandName("Cmd.Common.Paste"))
								{
									if(!this.SetBackNodeMove(nodelist, arg.Error, lastconnectID != 0))
									{
										return false;
									}
								}
							}
							#region スロープ
							if(newNodelist.Count > 2)
							{
								// Cranks the regenerated route along the negated vertical vector,
								// and only when it has more than two nodes.
								ValleLia.Math.Point moveAxis = -arg.VerticalVector;
								this.CrankToSlopeRoute(newNodelist, moveAxis, arg.Slope);
							}
							#endregion

							DuctJoint.UseDefaultDuctParameter = false;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		#endregion // RecoverStartNode ----------------

		#region [method] KeepJointDirectionByReverseFlag

		/// <summary>
		/// ジョイントをパート情報の指定ポート向きにしてから再作り直します。
		/// </summary>
		/// <param name="node">作り直しの対象となるノード</param>
		/// <param name="chainNo">パートのポート番号</param>
		/// <param name="layerID">レイヤー番号</param>
		/// <param name="size">配管サイズ</param>
		private void KeepJointDirectionByReverseFlag(ContainerNode node,
			short chainNo, uint layerID, ValleLia.Entities.FacilityItems.Size size)
		{
			// Applies only to a nonzero port on a joint that is not a free end and not a notch.
			if (chainNo != 0 && node != null && node.IsJoint()
				&& !(node.ParentNodeCount + node.BranchNodeCount == 1)
				&& !node.Movement.IsNotch())
			{
				FacilityEntity fac = this.FindFacilityEntity(node);
				if (fac != null && fac.get_ChainedItem(chainNo) != null)
				{
					// The port vector, ID and cloned part ID are captured before the rebuild so
					// that they can be compared with the rebuilt joint afterwards.
					ValleLia.Math.Point basisVec = fac.get_ChainedItem(chainNo).Vector;
					uint oldID = node.ID;
					ValleLia.Tools.PartsID oldTypeID = fac.PartsID.Clone();
					PartsSubSet oldSubSet = null;
					this.CreateJoint(node, oldSubSet,layerID, size);
					// The direction is compared only when the rebuild kept the same entity ID and
					// part folder.
					if(oldID == node.ID && oldTypeID.FolderFullID == fac.PartsID.FolderFullID)
					{
						ChainedItem newItem = fac.get_ChainedItem(chainNo);
						// A negative component of the rebuilt port vector along the old one means
						// the port turned around, so the reverse flag is toggled.
						if (newItem != null && 0 > newItem.Vector.ComponentsOfVector(basisVec))
						{
							node.Movement.Set(node.Movement.ReverseFlag == false);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		#endregion
	}
}
