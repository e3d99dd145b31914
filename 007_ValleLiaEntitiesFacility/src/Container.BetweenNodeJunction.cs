/*
 * Joins a moved or dropped node of a facility route to the route on its parent side and to the
 * route on each branch side. Where a route end no longer meets the connection point of the
 * neighbouring item, it splits route nodes and inserts connecting nodes. BetweenNodeJunction first
 * works out whether a poly header or a pipe cell shapes the joint. It then runs one sequence for
 * the parent side and the same sequence for every branch: find the connection item, compare its
 * direction with the route end, and either trim and offset the route or divide it and bend it into
 * a corner. Helper methods of the partial Container class do the geometry and edit nodes in place,
 * and the returned list holds only the nodes this call added.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility {

	/// <summary>
	/// 配線経路間のジョイント
	/// </summary>
	public partial class Container {
		/// <summary>
		/// Returns the nodes created while joining; route nodes that it trims, moves or tilts are
		/// changed in place and are not returned. drop is used only in the height-adjust test,
		/// viewport only in the corner reshaping, and addRouteAngle is only passed on to
		/// BetweenNode.
		/// </summary>
		private List<ContainerNode> BetweenNodeJunction(ContainerNode node, Point drop, Viewport viewport, double addRouteAngle) {
			short polyHeaderNo = 0;
			FacilityEntity polyHeader = null;
			// fixedParts starts true when the node's movement cannot change parts. Later it
			// decides the last argument of IsParallel_JunctionItem, which is false only when
			// fixedParts is false and the item number is zero or below.
			bool fixedParts = (!node.Movement.CanChangeParts());
			// A poly header survives this block only when it is not the S kind and is either the L
			// kind or one for which GetPolyHeaderVector succeeds. In every other case polyHeader
			// ends up null and all header-specific steps below are skipped.
			if (IsPolyHeaderAndParts(node, ref polyHeader))
			{
				if (polyHeader is not null)
				{
					// Any header found here clears fixedParts, including one that is dropped by
					// the checks that follow.
					fixedParts = false;
					if (polyHeader.IsPolyHeader_S())
					{
						polyHeader = null;
					}
					else if (!polyHeader.IsPolyHeader_L())
					{
						Point polyHeaderVector = default(Point);
						// Only the success of this call decides whether the header is kept.
						if (node.GetPolyHeaderVector(ref polyHeaderVector, ref polyHeaderNo) == false)
						{
							polyHeader = null;
						}
					}
				}
			}
			// When makeParentJunction is cleared below, the parent side is skipped entirely and
			// only the branches are joined. pipeCell can only be set when the movement cannot
			// change parts.
			bool makeParentJunction = true;
			Cell pipeCell = null;
			if (node.Movement.CanChangeParts())
			{
				// When the entity's base point has moved away from the movement origin, the
				// movement takes over the entity's parts alignment info.
				FacilityEntity facilityEntity = FindFacilityEntity(node);
				if (facilityEntity is not null)
				{
					Point orignPoint = node.Movement.OrignPoint;
					Point basePoint = facilityEntity.BasePoint;
					if (!(basePoint.IsNear(orignPoint)))
					{
						ValleLia.Databases.PartsAlignmentInfo alignmentInfo = facilityEntity.PartsAlignmentInfo;
						node.Movement.Set(alignmentInfo);
					}
				}
				// 寸法変更不可ルートは同じ経路出口にジョイントは作らない
				ContainerNode wedgeParent = node.GetWedgeParentRouteNode();
				// The wedge parent and the parent must both be non-null and be the same object for
				// the parent junction to be suppressed.
				if ((wedgeParent is not null) && (node.Parent is not null) && (object.ReferenceEquals(wedgeParent, node.Parent)))
				{
					makeParentJunction = false;
				}
			}
			else
			{
				// Only a pipe parts cell that is not an intracline slope is kept. When there is no
				// poly header, its height later shifts the joint in Z.
				if (base.FindEntity(node.ID) is Cell cell && cell.IsPipe_PartsCell() && (!cell.IsIntraclineSlope()))
				{
					pipeCell = cell;
				}
			}
			// Collects nodes added by divisions, between-node insertions, module divisions and
			// corner reshaping, in the order they are made.
			List<ContainerNode> result = new List<ContainerNode>();
			if ((node.Parent is not null) && (makeParentJunction == true))
			{
				// parentNodes leads from the parent to the route node on the far side: index 0 is
				// the parent, and the last entry is the route node whose end is checked against
				// the joint. At least two entries are needed to look up a connection item.
				List<ContainerNode> parentNodes = node.Parent.GetNodesToRouteNodeOfOtherNodeSide(node);
				ChainedItem parentItem = null;
				if (parentNodes is not null && parentNodes.Count > 1)
				{
					// Nodes with movable parts look the item up through the proxy first and fall
					// back to the node chain. Fixed parts use the port number that the first chain
					// node gives to the second.
					if (node.Movement.CanChangeParts())
					{
						if (!(ProxyGetChainedItem(parentNodes, ref parentItem)))
						{
							parentItem = GetChainedItem(parentNodes);
						}
					}
					else
					{
						short portNo = (short)parentNodes[0].GetPortNo(parentNodes[1]);
						parentItem = GetChainedItem(parentNodes[0].ID, portNo);
					}
				}
				// 前工程の終端値を、内部で扱うように位置補正
				if (parentItem is not null)
				{
					// When the item runs parallel to the route end and its normal is parallel to
					// the route's Y vector, the item takes the route's own normal, so the plane
					// tests below use the route's orientation.
					Point lastVector = parentNodes[parentNodes.Count - 1].Movement.Vector;
					if (parentItem.Vector.IsParallel(lastVector))
					{
						Point lastYVector = parentNodes[parentNodes.Count - 1].Movement.YVector;
						if (parentItem.Normal.IsParallel(lastYVector))
						{
							Point lastNormal = parentNodes[parentNodes.Count - 1].Movement.Normal;
							parentItem.Normal = lastNormal;
						}
					}
					// The steps below work on a copy, so scope, normal, length and point changes
					// leave the looked-up item untouched unless it is adopted again further down.
					ChainedItem parentJoint = parentItem;
					ChainedItem parentCopy = new ChainedItem();
					parentCopy.Copy(parentJoint);
					parentJoint = parentCopy;
					// parentLine is the route end's upper vector line. Its end point E is compared
					// with the joint point and is reassigned below in the tilt and header cases.
					Line parentLine = parentNodes[parentNodes.Count - 1].Movement.GetUpperVectorLine();
					// A route end that does not already sit on the joint point limits the joint to
					// one-way connection.
					if (!(parentLine.E.IsNear(parentCopy.Point)))
					{
						parentCopy.Scope = ChainedItem.ConnectScope.ONEWAY;
					}
					if (polyHeader is not null)
					{
						// For a T header with an item number above 2, or a C header above 1, the
						// joint becomes planar, with a normal perpendicular to both the item
						// vector and the node vector. An L header always takes the node's normal.
						if (((polyHeader.IsPolyHeader_T() && parentCopy.No > 2) || (polyHeader.IsPolyHeader_C() && parentCopy.No > 1)))
						{
							parentCopy.Scope = ChainedItem.ConnectScope.PLANE;
							Point nodeVector = node.Movement.Vector;
							Point crossNormal = Point.Cross(parentCopy.Vector, nodeVector);
							parentCopy.Normal = crossNormal;
						}
						else if (polyHeader.IsPolyHeader_L())
						{
							parentCopy.Scope = ChainedItem.ConnectScope.PLANE;
							Point nodeNormal = node.Movement.Normal;
							parentCopy.Normal = nodeNormal;
						}
					}
					// On the parent side the parallel test and the pipe item use the reversed line
					// vector.
					Point parentDirection = -parentLine.Vector;
					// The tilt tolerance comes from the StaticSettings.Facility.TiltMax setting
					// and is 2.0 when the setting is not present.
					bool parentParallel = (parentCopy.IsParallel_JunctionItem(parentDirection, ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2.0d), (fixedParts == false && parentCopy.No <= 0) ? false : true));
					// This flag is set further down when a shape-flexible route end cannot be
					// offset, and it sends this side through the corner path as well.
					bool parentFlexibleShape = false;
					if (parentParallel)
					{
						// The item is fetched again. It replaces the copy, taking the copy's scope
						// and normal, only when the route vector has a positive component along
						// the item vector: for example, route (1,0,0) against item (2,0,0) adopts
						// the item, while route (-1,0,0) keeps the copy.
						if (!(ProxyGetChainedItem(parentNodes, ref parentItem)))
						{
							parentItem = GetChainedItem(parentNodes);
						}
						if (parentItem is not null)
						{
							int lastIndex = parentNodes.Count - 1;
							Point routeVector = parentNodes[0].GetVectorOfRouteNodeSide(parentNodes[lastIndex]);
							if (routeVector.ComponentsOfVector(parentCopy.Vector) > 0.0d)
							{
								parentItem.Scope = parentCopy.Scope;
								parentItem.Normal = parentCopy.Normal;
								parentJoint = parentItem;
							}
							Point jointCenter = parentJoint.CenterPoint;
							int prevIndex = parentNodes.Count - 2;
							// The last route node is trimmed to the joint centre before any offset
							// is measured.
							TrimNode(parentNodes[lastIndex], parentNodes[prevIndex], jointCenter);
							FacilityEntity neckEntity = null;
							// A neck at the route end stops all further adjustment on this side.
							// neckEntity is also passed to the refrigerant check below.
							if (IsNeck(parentNodes[parentNodes.Count - 1], ref neckEntity) == false)
							{
								Point lineVector = parentLine.Vector;
								// parentOffset is the vector from the line end to its projection
								// on the joint along the line vector; a near-zero value means the
								// route already meets the joint.
								Point parentOffset = parentJoint.Project(parentLine.E, lineVector) - parentLine.E;
								// For a dummy junction whose item can tilt, the target becomes the
								// horizontal line from the joint point along the item vector's XY
								// direction.
								if (IsDummyJunction(node) && FacilityItems.Movement.CanTilt(parentJoint.Vector))
								{
									Point xyVector = parentJoint.Vector.UnitVectorXY() * 1.0d;
									Point xyPoint = parentJoint.Point + xyVector;
									parentOffset = Line.Project(parentJoint.Point, xyPoint, parentLine.E) - parentLine.E;
								}
								// A tiltable junction first moves the line end to the foot of the
								// node origin on the line, then measures the offset from there.
								if (CanTiltJunction(node))
								{
									Point orignPoint = node.Movement.OrignPoint;
									Point projectedOrign = parentLine.Project(orignPoint);
									parentLine.E = projectedOrign;
									Point tiltVector = parentLine.Vector;
									parentOffset = parentJoint.Project(parentLine.E, tiltVector) - parentLine.E;
								}
								// A poly header overrides the offsets above. The joint length is
								// set to reach the projection of the header base point, the line
								// end moves to the foot of the joint centre, and the offset
								// becomes the centre minus the line end.
								if (polyHeader is not null)
								{
									Point basePoint = polyHeader.BasePoint;
									Point projectedBase = parentJoint.Project(basePoint);
									parentJoint.Length = parentJoint.Point.Distance(projectedBase);
									Point centerPoint = parentJoint.CenterPoint;
									Point projectedCenter = parentLine.Project(centerPoint);
									parentLine.E = projectedCenter;
									parentOffset = parentJoint.CenterPoint - parentLine.E;
								}
								else if (pipeCell is not null)
								{
									// The pipe height is taken for a copy of the joint pointing
									// along parentDirection. It is added to both the offset Z and
									// the joint point Z so they stay consistent: for example, a
									// height of 50 turns an offset of (0,0,0) into (0,0,50).
									ChainedItem pipeItem = new ChainedItem();
									pipeItem.Copy(parentJoint);
									pipeItem.Vector = parentDirection;
									double pipeHeight = pipeCell.GetChainedItemHeightToPipeChainedItem(parentJoint.No, pipeItem);
									parentOffset.Z = parentOffset.Z + pipeHeight;
									parentJoint.Point.Z = parentJoint.Point.Z + pipeHeight;
								}
								// A non-zero offset means the route end has to move to reach the
								// joint. A zero offset goes to the else branch further down.
								if (!parentOffset.IsNear())
								{
									// Module route nodes are divided by a dedicated helper that
									// receives the offset.
									if (IsModuleNodeAndRouteNode(parentNodes[0]))
									{
										List<ContainerNode> moduleNodes = DivideModuleRouteNode(parentNodes, parentOffset);
										result.AddRange(moduleNodes);
									}
									else
									{
										Point zVector = Point.ZVector;
										// A purely vertical offset at a height-adjust drop point
										// never divides the route. Only a collecting pipe tilts
										// its child nodes by the Z value; for example, an offset
										// of (0,0,150) tilts them by 150.
										if ((parentOffset.IsParallel(zVector)) && (IsHeightAdjust(drop)))
										{
											// 計画平面図の呼び出し口は移動しない
											if (IsCollectingPipe(node))
											{
												double height = parentOffset.Z;
												TiltNodesChild(parentNodes[1], parentNodes[0], height);
											}
										}
										else
										{
											Point offsetVector = parentOffset.UnitVector();
											Point unitOffset = parentOffset.UnitVector();
											// The indexer gives the joint's direction for the
											// offset direction. When that direction is parallel to
											// the offset, the route is bent by dividing its last
											// node at the line end.
											Point jointVector = parentJoint[unitOffset];
											if (jointVector.IsParallel(offsetVector))
											{
												// The notch between the node and the first chain
												// node is removed before the route is split.
												RemoveNotch(node, parentNodes[1]);
												int divideIndex = parentNodes.Count - 1;
												ContainerNode dividedNode = DivideNode(parentNodes[divideIndex], parentLine.E);
												if (dividedNode != null)
												{
													result.Add(dividedNode);
													// If the node is not a branch or parent of the route
													// end, the divided node's first branch runs from the
													// line end to the joint centre. Otherwise its parent
													// runs from the joint centre to the line end. Both
													// keep the old route vector.
													if (node.IsBranchOrParent(parentNodes[parentNodes.Count - 1]) == false)
													{
														Point divideVector = parentNodes[parentNodes.Count - 1].Movement.Vector;
														Point divideCenter = parentJoint.CenterPoint;
														dividedNode.get_Branch(0).Movement.Set(parentLine.E, divideCenter, divideVector);
													}
													else
													{
														Point divideVector = parentNodes[parentNodes.Count - 1].Movement.Vector;
														Point divideCenter = parentJoint.CenterPoint;
														dividedNode.Parent.Movement.Set(divideCenter, parentLine.E, divideVector);
													}
													if (polyHeader is not null)
													{
														// The header is rotated only when a split actually
														// happened.
														RotatePolyHeader(node, polyHeader);
													}
												}
											}
											else if (parentNodes[parentNodes.Count - 1].Movement.IsShapeFlexible())
											{
												// A shape-flexible route end is not offset here; the
												// flag sends it to the corner path below.
												parentFlexibleShape = true;
											}
											else
											{
												// For item numbers below zero, the joint size is
												// replaced by the route end's size.
												if (parentJoint.No < 0)
												{
													parentJoint.Size = GetSize(parentNodes[parentNodes.Count - 1], null);
												}
												int nodeIndex = parentNodes.Count - 1;
												// While a create command runs, a refrigerant route
												// end is joined through its reversed main-node
												// chain. The chain's last two entries give the item,
												// and BetweenNode inserts one node, which is added
												// unless it already belongs to that chain.
												if (IsRefrigerantRouteNode(parentNodes[nodeIndex], neckEntity) == true && IsCreateCommand())
												{
													nodeIndex = parentNodes.Count - 2;
													int otherIndex = parentNodes.Count - 1;
													List<ContainerNode> mainNodes = parentNodes[otherIndex].GetNodesToMainNodeOfOtherNodeSide(parentNodes[nodeIndex]);
													if (mainNodes is not null && mainNodes.Count > 1)
													{
														mainNodes.Reverse();
														nodeIndex = mainNodes.Count - 1;
														otherIndex = mainNodes.Count - 2;
														ChainedItem mainItem = GetChainedItem(mainNodes[otherIndex], mainNodes[nodeIndex]);
														ContainerNode betweenNode = BetweenNode(parentNodes[0], parentJoint, mainNodes, mainItem, true);
														if (betweenNode != null && (mainNodes.Contains(betweenNode) == false))
														{
															result.Add(betweenNode);
														}
													}
												}
												else
												{
													// The start point is pushed 0.002 along the joint
													// vector off the line end: for example, an end at
													// (100,0,0) with vector (1,0,0) starts at
													// (100.002,0,0). BetweenNode then builds the
													// connecting nodes across the offset.
													Point shiftVector = parentJoint.Vector * 0.002;
													Point startPoint = parentLine.E + shiftVector;
													List<ContainerNode> betweenNodes = BetweenNode(parentNodes, startPoint, parentOffset, parentJoint, addRouteAngle, false);
													result.AddRange(betweenNodes);
												}
											}
										}
									}
								}
								else
								{
									// With no offset, work is done only when the joint direction
									// for parentDirection has a positive component along it.
									Point jointVector = parentJoint[parentDirection];
									if (jointVector.ComponentsOfVector(parentDirection) > 0.0d)
									{
										// A flexible route end is not divided. Instead, the end of
										// its main-node chain may be moved to the joint's divide
										// point.
										if (IsShapeFlexibleRoute(parentNodes[parentNodes.Count - 1]))
										{
											int nodeIndex = parentNodes.Count - 2;
											int otherIndex = parentNodes.Count - 1;
											List<ContainerNode> mainNodes = parentNodes[otherIndex].GetNodesToMainNodeOfOtherNodeSide(parentNodes[nodeIndex]);
											if (mainNodes is not null && mainNodes.Count > 1)
											{
												ContainerNode otherNode = GetOtherNodebyShapeFlexible(mainNodes[mainNodes.Count - 1], parentNodes);
												if (otherNode is not null)
												{
													// The joint takes the output size of the chain's
													// first node before the divide point is computed
													// from it.
													parentJoint.Size.Copy(GetOutSize(mainNodes[0]));
													Point dividePoint = parentJoint.GetDividePoint(parentJoint.Vector);
													Point mainOrign = mainNodes[mainNodes.Count - 1].Movement.OrignPoint;
													Point projectedMain = parentJoint.Project(mainOrign);
													// needMove stays true for inverted routes. Otherwise
													// the chain end stays put only if its projection
													// lies ahead of the joint point and no nearer than
													// the divide point. For example, with the divide
													// point 50 from the joint point, a projection 80
													// ahead stays, while one 30 ahead or any behind is
													// moved.
													bool needMove = true;
													if ((parentNodes[parentNodes.Count - 1].Movement.IsInversion()) == false)
													{
														Point projectedOffset = projectedMain - parentJoint.Point;
														if (!((parentJoint.Vector.ComponentsOfVector(projectedOffset) < 0.0d)) && !((projectedMain.Distance(parentJoint.Point) < dividePoint.Distance(parentJoint.Point))))
														{
															needMove = false;
														}
													}
													if (needMove)
													{
														int moveIndex = mainNodes.Count - 1;
														mainNodes[moveIndex].Movement.Set(dividePoint);
														// After the edge move, both the chain end and the
														// other flexible node are flagged for unconditional
														// remaking.
														EdgeMove(mainNodes[mainNodes.Count - 1]);
														mainNodes[mainNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
														otherNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
													}
												}
											}
										}
										else
										{
											// A module route end with no offset is still divided,
											// with an empty offset.
											if (IsModuleNodeAndRouteNode(parentNodes[0]))
											{
												result.AddRange(DivideModuleRouteNode(parentNodes, Point.Empty));
											}
										}
									}
								}
							}
						}
					}
					// The corner path runs when the item is not parallel to the route end, or when
					// a flexible route end could not be offset above.
					if (!parentParallel || parentFlexibleShape)
					{
						// On this path the joint size always comes from the route end, whatever
						// the item number.
						parentJoint.Size = GetSize(parentNodes[parentNodes.Count - 1], null);
						int nodeIndex = parentNodes.Count - 2;
						int otherIndex = parentNodes.Count - 1;
						List<ContainerNode> mainNodes = parentNodes[otherIndex].GetNodesToMainNodeOfOtherNodeSide(parentNodes[nodeIndex]);
						if (mainNodes is not null && mainNodes.Count > 1)
						{
							// After reversal, only a shape-flexible last entry gets a single
							// between node, which is added unless it already belongs to the chain.
							// A null result falls through to dividing the route.
							mainNodes.Reverse();
							ContainerNode dividedNode = null;
							if (mainNodes[mainNodes.Count - 1].Movement.IsShapeFlexible())
							{
								dividedNode = BetweenNode(parentNodes[0], parentJoint, mainNodes, GetChainedItem(mainNodes), true);
							}
							if (dividedNode != null)
							{
								if ((mainNodes.Contains(dividedNode) == false))
								{
									result.Add(dividedNode);
								}
							}
							else
							{
								// The last route node is divided at the line end and bent into a
								// corner.
								nodeIndex = parentNodes.Count - 1;
								dividedNode = DivideNode(parentNodes[nodeIndex], parentLine.E);
								if (dividedNode is not null)
								{
									// nearNode is first taken from the branch side of the divided
									// node. If that node is not on the junction node's branch or
									// parent side, near and far swap.
									ContainerNode nearNode = dividedNode.GetRouteNodeOfBranchSide(0);
									ContainerNode farNode = dividedNode.GetRouteNodeOfParentSide();
									if ((node.IsBranchOrParentSide(nearNode) == false))
									{
										nearNode = dividedNode.GetRouteNodeOfParentSide();
										farNode = dividedNode.GetRouteNodeOfBranchSide(0);
									}
									if (nearNode is not null)
									{
										// The near segment is set to the joint centre with the
										// joint vector, reversed when the near node is not on the
										// parent side of the node, and with the old route vector
										// as its end vector.
										if (nearNode.IsParentSide(node))
										{
											Point endVector = parentNodes[parentNodes.Count - 1].Movement.Vector;
											Point toCenter = parentJoint.CenterPoint;
											Point fromCenter = parentJoint.CenterPoint;
											nearNode.Movement.Set(fromCenter, toCenter, parentJoint.Vector, endVector);
										}
										else
										{
											Point endVector = parentNodes[parentNodes.Count - 1].Movement.Vector;
											Point reverseVector = -parentJoint.Vector;
											Point toCenter = parentJoint.CenterPoint;
											Point fromCenter = parentJoint.CenterPoint;
											nearNode.Movement.Set(fromCenter, toCenter, reverseVector, endVector);
										}
									}
									result.Add(dividedNode);
									// 端部再計算
									SetOrignPoint(dividedNode);
									TrimNode(dividedNode);

									// An acute corner between the near and far sides may be
									// replaced by an obtuse one. A non-null result is an extra
									// node that needs its own joint, notch and position.
									ContainerNode obtuseNode = AcuteCornerToObtuseCorner(dividedNode, nearNode, farNode, true, viewport);
									if (obtuseNode is not null)
									{
										result.Add(obtuseNode);
										// Near and far are chosen again around the obtuse node,
										// using the same side test as above.
										nearNode = obtuseNode.GetRouteNodeOfBranchSide(0);
										ContainerNode obtuseFarNode = obtuseNode.GetRouteNodeOfParentSide();
										if ((node.IsBranchOrParentSide(nearNode) == false))
										{
											nearNode = obtuseNode.GetRouteNodeOfParentSide();
											obtuseFarNode = obtuseNode.GetRouteNodeOfBranchSide(0);
										}
										CreateJointAndNotch(obtuseNode, null, 0u, null);
										ContainerNode backNode = null;
										// SetBackNode yields a move vector for the near side and
										// the obtuse node. GetMinimumMoveVetor reduces it for the
										// current viewport, and the obtuse node's far side,
										// flagged for a move remake, is shifted by it.
										Point moveVector = SetBackNode(nearNode, obtuseNode, ref backNode, true, false, true, viewport);
										moveVector = GetMinimumMoveVetor(moveVector, obtuseNode, base.CurrentViewport);
										obtuseFarNode.FlagOr = ContainerNode.WorkFlag.RemakeMove;
										MoveNode(obtuseFarNode, moveVector);
										// 端部再計算
										SetOrignPoint(dividedNode);
										TrimNode(dividedNode);
										SetOrignPoint(obtuseNode);
										TrimNode(obtuseNode);
										// Both outer sides are raised or lowered by the same
										// height from GetUpDownHeight. Ends are recomputed after
										// every move, so each later height or tilt reading sees
										// trimmed nodes.
										double upDownHeight = GetUpDownHeight(farNode, dividedNode, obtuseFarNode);
										Point farMove = new Point(0.0d, 0.0d, upDownHeight);
										MoveNode(obtuseFarNode, farMove);
										Point nearMove = new Point(0.0d, 0.0d, upDownHeight);
										MoveNode(nearNode, nearMove);
										SetOrignPoint(dividedNode);
										TrimNode(dividedNode);
										SetOrignPoint(obtuseNode);
										TrimNode(obtuseNode);
										double tilt = 0.0d;
										// A route tilt, when present, is applied with its sign
										// reversed to the obtuse far side about its point toward
										// the divided node. The near side is then re-levelled and
										// tilted the same way about its point toward the obtuse
										// node.
										if (GetRouteTilt(farNode, dividedNode, ref tilt) == true)
										{
											Point tiltPoint = obtuseFarNode.GetRoutePointOfNodeSide(dividedNode);
											TiltNode(obtuseFarNode, tiltPoint, -tilt);
											Point heightMove = new Point(0.0d, 0.0d, GetUpDownHeight(obtuseFarNode, dividedNode, nearNode));
											MoveNode(nearNode, heightMove);
											SetOrignPoint(obtuseNode);
											TrimNode(obtuseNode);
											tiltPoint = nearNode.GetRoutePointOfNodeSide(obtuseNode);
											TiltNode(nearNode, tiltPoint, -tilt);
										}
									}
									else
									{
										// Without an obtuse node, only the near side is moved
										// vertically and, if the route is tilted, tilted back
										// about its point toward the divided node.
										Point heightMove = new Point(0.0d, 0.0d, GetUpDownHeight(farNode, dividedNode, nearNode));
										MoveNode(nearNode, heightMove);
										SetOrignPoint(dividedNode);
										TrimNode(dividedNode);
										double tilt = 0.0d;
										if (GetRouteTilt(farNode, dividedNode, ref tilt) == true)
										{
											Point tiltPoint = nearNode.GetRoutePointOfNodeSide(dividedNode);
											TiltNode(nearNode, tiltPoint, -tilt);
										}
									}
								}
							}
						}
					}
				}
			}

			// Every branch goes through the same sequence as the parent side, and the differences
			// are noted where they occur. BranchNodeCount is read again after each pass.
			int branchIndex = 0;
			if (node.BranchNodeCount > 0)
			{
				do
				{
					List<ContainerNode> branchNodes = node.get_Branch(branchIndex).GetNodesToRouteNodeOfOtherNodeSide(node);
					ChainedItem branchItem = null;
					if (branchNodes is not null && branchNodes.Count > 1)
					{
						if (node.Movement.CanChangeParts())
						{
							if (!(ProxyGetChainedItem(branchNodes, ref branchItem)))
							{
								// A wedge node looks the item up by port number even when its
								// parts can change.
								if (node.IsWedgeNode())
								{
									short portNo = (short)branchNodes[0].GetPortNo(branchNodes[1]);
									branchItem = GetChainedItem(branchNodes[0].ID, portNo);
								}
								else
								{
									branchItem = GetChainedItem(branchNodes);
								}
							}
						}
						else
						{
							short portNo = (short)branchNodes[0].GetPortNo(branchNodes[1]);
							branchItem = GetChainedItem(branchNodes[0].ID, portNo);
						}
					}
					if (branchItem is not null)
					{
						Point lastVector = branchNodes[branchNodes.Count - 1].Movement.Vector;
						if (branchItem.Vector.IsParallel(lastVector))
						{
							Point lastYVector = branchNodes[branchNodes.Count - 1].Movement.YVector;
							if (branchItem.Normal.IsParallel(lastYVector))
							{
								Point lastNormal = branchNodes[branchNodes.Count - 1].Movement.Normal;
								branchItem.Normal = lastNormal;
							}
						}
						ChainedItem branchJoint = branchItem;
						ChainedItem branchCopy = new ChainedItem();
						branchCopy.Copy(branchJoint);
						branchJoint = branchCopy;
						// Branches measure from the start point S of the route end's lower vector
						// line. When the route end is a branch of the previous node, the upper
						// line is used instead, reversed so that its former end becomes S.
						Line branchLine = branchNodes[branchNodes.Count - 1].Movement.GetLowerVectorLine();
						int prevIndex = branchNodes.Count - 2;
						int lastIndex = branchNodes.Count - 1;
						if (branchNodes[lastIndex].IsBranch(branchNodes[prevIndex]))
						{
							branchLine = branchNodes[branchNodes.Count - 1].Movement.GetUpperVectorLine();
							branchLine.Swap();
						}
						if (!(branchLine.S.IsNear(branchCopy.Point)))
						{
							branchCopy.Scope = ChainedItem.ConnectScope.ONEWAY;
						}
						if (polyHeader is not null)
						{
							// Unlike the parent side, a T or C header here takes the node's normal
							// rather than a cross product.
							if (((polyHeader.IsPolyHeader_T() && branchCopy.No > 2) || (polyHeader.IsPolyHeader_C() && branchCopy.No > 1)))
							{
								branchCopy.Scope = ChainedItem.ConnectScope.PLANE;
								Point nodeNormal = node.Movement.Normal;
								branchCopy.Normal = nodeNormal;
							}
							else if (polyHeader.IsPolyHeader_L())
							{
								branchCopy.Scope = ChainedItem.ConnectScope.PLANE;
								Point nodeNormal = node.Movement.Normal;
								branchCopy.Normal = nodeNormal;
							}
						}
						// The branch direction is the line vector itself, not reversed as on the
						// parent side.
						Point branchDirection = branchLine.Vector;
						bool branchParallel = (branchCopy.IsParallel_JunctionItem(branchDirection, ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2.0d), (fixedParts == false && branchCopy.No <= 0) ? false : true));
						bool branchFlexibleShape = false;
						if (branchParallel)
						{
							if (!(ProxyGetChainedItem(branchNodes, ref branchItem)))
							{
								if (node.IsWedgeNode())
								{
									short portNo = (short)branchNodes[0].GetPortNo(branchNodes[1]);
									branchItem = GetChainedItem(branchNodes[0].ID, portNo);
								}
								else
								{
									branchItem = GetChainedItem(branchNodes);
								}
							}
							if (branchItem is not null)
							{
								// The item is adopted in place of the copy only when the route
								// vector has a positive component along the copy's vector, as on
								// the parent side.
								Point routeVector = branchNodes[0].GetVectorOfRouteNodeSide(branchNodes[lastIndex]);
								if (routeVector.ComponentsOfVector(branchCopy.Vector) > 0.0d)
								{
									branchItem.Scope = branchCopy.Scope;
									branchItem.Normal = branchCopy.Normal;
									branchJoint = branchItem;
								}
								Point jointCenter = branchJoint.CenterPoint;
								TrimNode(branchNodes[lastIndex], branchNodes[prevIndex], jointCenter);
								FacilityEntity branchNeck = null;
								if (IsNeck(branchNodes[branchNodes.Count - 1], ref branchNeck) == false)
								{
									Point lineVector = branchLine.Vector;
									// branchOffset is measured from S instead of E; otherwise it
									// follows the same tilt, header and pipe adjustments as the
									// parent side.
									Point branchOffset = branchJoint.Project(branchLine.S, lineVector) - branchLine.S;
									if (IsDummyJunction(node) && FacilityItems.Movement.CanTilt(branchJoint.Vector))
									{
										Point xyVector = branchJoint.Vector.UnitVectorXY() * 1.0d;
										Point xyPoint = branchJoint.Point + xyVector;
										branchOffset = Line.Project(branchJoint.Point, xyPoint, branchLine.S) - branchLine.S;
									}
									if (CanTiltJunction(node))
									{
										Point orignPoint = node.Movement.OrignPoint;
										Point projectedOrign = branchLine.Project(orignPoint);
										branchLine.S = projectedOrign;
										Point tiltVector = branchLine.Vector;
										branchOffset = branchJoint.Project(branchLine.S, tiltVector) - branchLine.S;
									}
									if (polyHeader is not null)
									{
										Point basePoint = polyHeader.BasePoint;
										Point projectedBase = branchJoint.Project(basePoint);
										branchJoint.Length = branchJoint.Point.Distance(projectedBase);
										Point centerPoint = branchJoint.CenterPoint;
										Point projectedCenter = branchLine.Project(centerPoint);
										branchLine.S = projectedCenter;
										branchOffset = branchJoint.CenterPoint - branchLine.S;
									}
									else if (pipeCell is not null)
									{
										ChainedItem pipeItem = new ChainedItem();
										pipeItem.Copy(branchJoint);
										pipeItem.Vector = branchDirection;
										double pipeHeight = pipeCell.GetChainedItemHeightToPipeChainedItem(branchJoint.No, pipeItem);
										branchOffset.Z = branchOffset.Z + pipeHeight;
										branchJoint.Point.Z = branchJoint.Point.Z + pipeHeight;
									}
									if (!(branchOffset.IsNear()))
									{
										if (IsModuleNodeAndRouteNode(branchNodes[0]))
										{
											List<ContainerNode> moduleNodes = DivideModuleRouteNode(branchNodes, branchOffset);
											result.AddRange(moduleNodes);
										}
										else
										{
											Point zVector = Point.ZVector;
											if ((branchOffset.IsParallel(zVector)) && (IsHeightAdjust(drop)))
											{
												// 計画平面図の呼び出し口は移動しない
												if (IsCollectingPipe(node))
												{
													double height = branchOffset.Z;
													// As on the parent side, only a collecting pipe
													// tilts its child nodes for a purely vertical offset
													// at a height-adjust drop point.
													TiltNodesChild(branchNodes[1], branchNodes[0], height);
												}
											}
											else
											{
												Point offsetVector = branchOffset.UnitVector();
												Point unitOffset = branchOffset.UnitVector();
												Point jointVector = branchJoint[unitOffset];
												if (jointVector.IsParallel(offsetVector))
												{
													RemoveNotch(node, branchNodes[1]);
													int divideIndex = branchNodes.Count - 1;
													// The split happens at S, and the new segment takes
													// the joint centre and the old route vector as on
													// the parent side.
													ContainerNode dividedNode = DivideNode(branchNodes[divideIndex], branchLine.S);
													if (dividedNode != null)
													{
														result.Add(dividedNode);
														if (node.IsBranchOrParent(branchNodes[branchNodes.Count - 1]) == false)
														{
															Point divideVector = branchNodes[branchNodes.Count - 1].Movement.Vector;
															Point divideCenter = branchJoint.CenterPoint;
															dividedNode.get_Branch(0).Movement.Set(branchLine.S, divideCenter, divideVector);
														}
														else
														{
															Point divideVector = branchNodes[branchNodes.Count - 1].Movement.Vector;
															Point divideCenter = branchJoint.CenterPoint;
															dividedNode.Parent.Movement.Set(divideCenter, branchLine.S, divideVector);
														}
														if (polyHeader is not null)
														{
															RotatePolyHeader(node, polyHeader);
														}
													}
												}
												else if (branchNodes[branchNodes.Count - 1].Movement.IsShapeFlexible())
												{
													branchFlexibleShape = true;
												}
												else
												{
													if (branchJoint.No < 0)
													{
														branchJoint.Size = GetSize(branchNodes[branchNodes.Count - 1], null);
													}
													// Branches have no refrigerant case: every remaining
													// offset goes straight to BetweenNode from a start
													// point pushed 0.002 along the joint vector.
													Point shiftVector = branchJoint.Vector * 0.002;
													Point startPoint = branchLine.S + shiftVector;
													List<ContainerNode> betweenNodes = BetweenNode(branchNodes, startPoint, branchOffset, branchJoint, addRouteAngle, false);
													result.AddRange(betweenNodes);
												}
											}
										}
									}
									else
									{
										Point jointVector = branchJoint[branchDirection];
										if (jointVector.ComponentsOfVector(branchDirection) > 0.0d)
										{
											// A flexible branch end has its chain end moved to the
											// divide point under the same needMove rule as the
											// parent side.
											if (branchNodes[branchNodes.Count - 1].Movement.IsShapeFlexible())
											{
												int nodeIndex = branchNodes.Count - 2;
												int otherIndex = branchNodes.Count - 1;
												List<ContainerNode> mainNodes = branchNodes[otherIndex].GetNodesToMainNodeOfOtherNodeSide(branchNodes[nodeIndex]);
												if (mainNodes is not null && mainNodes.Count > 1)
												{
													ContainerNode otherNode = GetOtherNodebyShapeFlexible(mainNodes[mainNodes.Count - 1], branchNodes);
													if (otherNode is not null)
													{
														branchJoint.Size.Copy(GetOutSize(mainNodes[0]));
														Point dividePoint = branchJoint.GetDividePoint(branchJoint.Vector);
														Point mainOrign = mainNodes[mainNodes.Count - 1].Movement.OrignPoint;
														Point projectedMain = branchJoint.Project(mainOrign);
														bool needMove = true;
														if ((branchNodes[branchNodes.Count - 1].Movement.IsInversion()) == false)
														{
															Point projectedOffset = projectedMain - branchJoint.Point;
															if (!((branchJoint.Vector.ComponentsOfVector(projectedOffset) < 0.0d)) && !((projectedMain.Distance(branchJoint.Point) < dividePoint.Distance(branchJoint.Point))))
															{
																needMove = false;
															}
														}
														if (needMove)
														{
															int moveIndex = mainNodes.Count - 1;
															mainNodes[moveIndex].Movement.Set(dividePoint);
															EdgeMove(mainNodes[mainNodes.Count - 1]);
															mainNodes[mainNodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
															otherNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
														}
													}
												}
											}
											else
											{
												if (IsModuleNodeAndRouteNode(branchNodes[0]))
												{
													Point emptyOffset = Point.Empty;
													result.AddRange(DivideModuleRouteNode(branchNodes, emptyOffset));
												}
											}
										}
									}
								}
							}
						}
						if (!branchParallel || branchFlexibleShape)
						{
							branchJoint.Size = GetSize(branchNodes[branchNodes.Count - 1], null);
							int nodeIndex = branchNodes.Count - 2;
							int otherIndex = branchNodes.Count - 1;
							List<ContainerNode> mainNodes = branchNodes[otherIndex].GetNodesToMainNodeOfOtherNodeSide(branchNodes[nodeIndex]);
							if (mainNodes is not null && mainNodes.Count > 1)
							{
								mainNodes.Reverse();
								ContainerNode dividedNode = null;
								if (mainNodes[mainNodes.Count - 1].Movement.IsShapeFlexible())
								{
									// BetweenNode is called here without the final flag that the
									// parent side passes.
									dividedNode = BetweenNode(branchNodes[0], branchJoint, mainNodes, GetChainedItem(mainNodes));
								}
								if (dividedNode != null)
								{
									if ((mainNodes.Contains(dividedNode) == false))
									{
										result.Add(dividedNode);
									}
								}
								else
								{
									nodeIndex = branchNodes.Count - 1;
									dividedNode = DivideNode(branchNodes[nodeIndex], branchLine.S);
									if (dividedNode is not null)
									{
										ContainerNode nearNode = dividedNode.GetRouteNodeOfBranchSide(0);
										ContainerNode farNode = dividedNode.GetRouteNodeOfParentSide();
										if ((node.IsBranchOrParentSide(nearNode) == false))
										{
											nearNode = dividedNode.GetRouteNodeOfParentSide();
											farNode = dividedNode.GetRouteNodeOfBranchSide(0);
										}
										if (nearNode is not null)
										{
											if (nearNode.IsParentSide(node))
											{
												Point endVector = branchNodes[branchNodes.Count - 1].Movement.Vector;
												Point toCenter = branchJoint.CenterPoint;
												Point fromCenter = branchJoint.CenterPoint;
												nearNode.Movement.Set(fromCenter, toCenter, branchJoint.Vector, endVector);
											}
											else
											{
												Point endVector = branchNodes[branchNodes.Count - 1].Movement.Vector;
												Point reverseVector = -branchJoint.Vector;
												Point toCenter = branchJoint.CenterPoint;
												Point fromCenter = branchJoint.CenterPoint;
												nearNode.Movement.Set(fromCenter, toCenter, reverseVector, endVector);
											}
										}
										result.Add(dividedNode);
										// 端部再計算
										SetOrignPoint(dividedNode);
										TrimNode(dividedNode);

										ContainerNode obtuseNode = AcuteCornerToObtuseCorner(dividedNode, nearNode, farNode, true, viewport);
										if (obtuseNode is not null)
										{
											result.Add(obtuseNode);
											// In the obtuse case the branch side assigns roles
											// differently from the parent side. The earlier far
											// node becomes nearNode, the obtuse node's matching
											// side becomes farNode, and farNode is the one that is
											// backed, moved vertically and tilted.
											nearNode = farNode;
											farNode = obtuseNode.GetRouteNodeOfBranchSide(0);
											ContainerNode obtuseFarNode = obtuseNode.GetRouteNodeOfParentSide();
											if ((node.IsBranchOrParentSide(farNode) == false))
											{
												farNode = obtuseNode.GetRouteNodeOfParentSide();
												obtuseFarNode = obtuseNode.GetRouteNodeOfBranchSide(0);
											}
											CreateJointAndNotch(obtuseNode, null, 0u, null);
											ContainerNode backNode = null;
											Point moveVector = SetBackNode(farNode, obtuseNode, ref backNode, true, false, true, viewport);
											moveVector = GetMinimumMoveVetor(moveVector, obtuseNode, base.CurrentViewport);
											obtuseFarNode.FlagOr = ContainerNode.WorkFlag.RemakeMove;
											MoveNode(obtuseFarNode, moveVector);
											// 端部再計算
											SetOrignPoint(dividedNode);
											TrimNode(dividedNode);
											SetOrignPoint(obtuseNode);
											TrimNode(obtuseNode);
											double upDownHeight = GetUpDownHeight(nearNode, dividedNode, obtuseFarNode);
											Point farMove = new Point(0.0d, 0.0d, upDownHeight);
											MoveNode(obtuseFarNode, farMove);
											Point nearMove = new Point(0.0d, 0.0d, upDownHeight);
											MoveNode(farNode, nearMove);
											SetOrignPoint(dividedNode);
											TrimNode(dividedNode);
											SetOrignPoint(obtuseNode);
											TrimNode(obtuseNode);
											double tilt = 0.0d;
											if (GetRouteTilt(nearNode, dividedNode, ref tilt) == true)
											{
												Point tiltPoint = obtuseFarNode.GetRoutePointOfNodeSide(dividedNode);
												TiltNode(obtuseFarNode, tiltPoint, -tilt);
												Point heightMove = new Point(0.0d, 0.0d, GetUpDownHeight(obtuseFarNode, dividedNode, farNode));
												MoveNode(farNode, heightMove);
												SetOrignPoint(obtuseNode);
												TrimNode(obtuseNode);
												tiltPoint = farNode.GetRoutePointOfNodeSide(obtuseNode);
												TiltNode(farNode, tiltPoint, -tilt);
											}
										}
										else
										{
											// Without an obtuse node, the near side gets the same
											// vertical move and tilt as on the parent side.
											Point heightMove = new Point(0.0d, 0.0d, GetUpDownHeight(farNode, dividedNode, nearNode));
											MoveNode(nearNode, heightMove);
											SetOrignPoint(dividedNode);
											TrimNode(dividedNode);
											double tilt = 0.0d;
											if (GetRouteTilt(farNode, dividedNode, ref tilt) == true)
											{
												Point tiltPoint = nearNode.GetRoutePointOfNodeSide(dividedNode);
												TiltNode(nearNode, tiltPoint, -tilt);
											}
										}
									}
								}
							}
						}
					}
					branchIndex++;
				} while (branchIndex < node.BranchNodeCount);
			}
			// The list is empty when no side needed a new node.
			return result;
		}
	}
}
