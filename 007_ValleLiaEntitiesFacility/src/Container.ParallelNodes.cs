/*
 * Decides which nodes of the container's node graph (routes joined by fittings and other main
 * nodes) move together, are reconnected or are reported. GetParallelMoveNodes starts from a
 * straight route and calls the recursive GetParallelNodes, which adds each reached node to one
 * shared list. That list also serves as the visited set, and the walk stops at routes that are not
 * parallel to the move direction in paper space and at parts that are fixed, separate or excluded.
 * DeleteInversionRouteNode joins the two routes around fittings that sit at or beyond the Z span
 * of a vertical straight. Most methods call GC.KeepAlive(this) so the container stays reachable
 * until that point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// For each branch of node, takes the route node list that
		/// GetNodesToRouteNodeOfOtherNodeSide gives back and keeps it only if it holds at least two
		/// nodes, its last node is not in nonChkRouteNode and IsNoOrignRoute accepts it. A null
		/// node or a node with no branches yields an empty list, never null.
		/// </summary>
		private List<List<ContainerNode>> FindNoOrignRoutes(ContainerNode node, List<ContainerNode> nonChkRouteNode)
		{
			List<ContainerNode> routeNodes = null;
			List<List<ContainerNode>> routes = new List<List<ContainerNode>>();
			if (node != null)
			{
				List<ContainerNode> branches = new List<ContainerNode>();
				if (node.BranchNodeCount > 0)
				{
					branches.AddRange(node.Branches);
				}
				for (int i = 0; i < branches.Count; i++)
				{
					routeNodes = branches[i].GetNodesToRouteNodeOfOtherNodeSide(node);
					// The last element is the far end of the walked path, so nonChkRouteNode
					// excludes paths by where they end, not by what they pass through.
					if (routeNodes.Count <= 1 || (nonChkRouteNode != null && nonChkRouteNode.Contains(routeNodes[routeNodes.Count - 1])) || !IsNoOrignRoute(routeNodes))
					{
						continue;
					}
					routes.Add(routeNodes);
				}
			}
			GC.KeepAlive(this);
			return routes;
		}

		/// <summary>
		/// For each boundary that can change parts, finds its Z-parallel route and the straight
		/// through it. Along that straight it builds a Z span from the anchoring main nodes and
		/// from the outer ends of the first and last routes. It then lists the pass-through main
		/// nodes as candidates. A candidate whose Z is not strictly inside that span gets its two
		/// neighbouring routes joined by ConnectNode and is returned, unless its chained items show
		/// it bridging the span.
		/// </summary>
		private List<ContainerNode> DeleteInversionRouteNode(SelectionNodes selectionNodes)
		{
			double minZ = 0.0;
			double maxZ = 0.0;
			double lastRouteZ = 0.0;
			double firstRouteZ = 0.0;
			double chainedZ = 0.0;
			double chainedZ2 = 0.0;
			List<ContainerNode> straight = null;
			List<ContainerNode> list = new List<ContainerNode>();
			if (selectionNodes != null)
			{
				for (int i = 0; i < selectionNodes.BoundaryCount; i++)
				{
					if (!selectionNodes.get_Boundary(i).Movement.CanChangeParts())
					{
						continue;
					}
					Point point = Point.ZVector;
					// A boundary without a route parallel to Z has no vertical straight to check
					// and is skipped.
					ContainerNode routeNode_ParalleVector = GetRouteNode_ParalleVector(selectionNodes.get_Boundary(i), point);
					if (routeNode_ParalleVector == null)
					{
						continue;
					}
					straight = routeNode_ParalleVector.GetStraight();
					// A straight with fewer than two nodes skips only this boundary. A null
					// straight passes this check and fails in the loop below.
					if (straight != null && straight.Count < 2)
					{
						continue;
					}
					// Candidates are main nodes with exactly two connections that are not
					// junctions and have no further Z-parallel route. A main node with one
					// connection, or one with another Z-parallel route, instead widens the Z span.
					List<ContainerNode> candidates = new List<ContainerNode>();
					bool hasZRange = false;
					int firstRoute = -1;
					int lastRoute = -1;
					for (int j = 0; j < straight.Count; j++)
					{
						if (straight[j].Movement.IsRoute())
						{
							if (firstRoute < 0)
							{
								firstRoute = j;
							}
							lastRoute = j;
						}
						else if (straight[j].IsMainNode())
						{
							ContainerNode mainNode = straight[j];
							// A main node with only one connection is a dead end of the straight,
							// so its Z always counts toward the span.
							if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 1)
							{
								Point zVector = Point.ZVector;
								if (GetRouteNode_OtherParalleVector(straight[j], zVector) == null)
								{
									if (!straight[j].Movement.IsJunction() && mainNode.ParentNodeCount + mainNode.BranchNodeCount == 2)
									{
										candidates.Add(straight[j]);
									}
									continue;
								}
							}
							double z = straight[j].Movement.OrignPoint.Z;
							if (!hasZRange)
							{
								maxZ = z;
								minZ = z;
								hasZRange = true;
							}
							else
							{
								if (z > maxZ)
								{
									maxZ = z;
								}
								if (z < minZ)
								{
									minZ = z;
								}
							}
						}
					}
					// For the first route, the Z of one line end goes into the span. Which end (S
					// or E) depends on IsParent with its following neighbour, or with its
					// preceding one when the route is last in the straight.
					if (firstRoute >= 0)
					{
						if (firstRoute + 1 < straight.Count)
						{
							if (straight[firstRoute].IsParent(straight[firstRoute + 1]))
							{
								firstRouteZ = straight[firstRoute].Movement.GetLine().E.Z;
							}
							else
							{
								firstRouteZ = straight[firstRoute].Movement.GetLine().S.Z;
							}
						}
						else if (firstRoute - 1 >= 0)
						{
							if (straight[firstRoute].IsParent(straight[firstRoute - 1]))
							{
								firstRouteZ = straight[firstRoute].Movement.GetLine().S.Z;
							}
							else
							{
								firstRouteZ = straight[firstRoute].Movement.GetLine().E.Z;
							}
						}
						if (!hasZRange)
						{
							maxZ = firstRouteZ;
							minZ = firstRouteZ;
							hasZRange = true;
						}
						else
						{
							if (firstRouteZ > maxZ)
							{
								maxZ = firstRouteZ;
							}
							if (firstRouteZ < minZ)
							{
								minZ = firstRouteZ;
							}
						}
					}
					// Mirrors the first-route step, but checks the preceding neighbour first,
					// because the last route's outer end faces the other way.
					if (lastRoute >= 0)
					{
						if (lastRoute - 1 >= 0)
						{
							if (straight[lastRoute].IsParent(straight[lastRoute - 1]))
							{
								lastRouteZ = straight[lastRoute].Movement.GetLine().E.Z;
							}
							else
							{
								lastRouteZ = straight[lastRoute].Movement.GetLine().S.Z;
							}
						}
						else if (lastRoute + 1 < straight.Count)
						{
							if (straight[lastRoute].IsParent(straight[lastRoute + 1]))
							{
								lastRouteZ = straight[lastRoute].Movement.GetLine().S.Z;
							}
							else
							{
								lastRouteZ = straight[lastRoute].Movement.GetLine().E.Z;
							}
						}
						// hasZRange is not set here. Nothing after this point reads it again within
						// this boundary.
						if (!hasZRange)
						{
							maxZ = lastRouteZ;
							minZ = lastRouteZ;
						}
						else
						{
							if (lastRouteZ > maxZ)
							{
								maxZ = lastRouteZ;
							}
							if (lastRouteZ < minZ)
							{
								minZ = lastRouteZ;
							}
						}
					}
					// A candidate strictly inside the span is left alone. Example: a span of 0 to
					// 3000 with a candidate at 3000 goes on to the check below because it is near
					// maxZ, while a candidate at 1500 is never touched.
					for (int k = 0; k < candidates.Count; k++)
					{
						if (candidates[k].Movement.OrignPoint.Z > maxZ || candidates[k].Movement.OrignPoint.Z < minZ || Calc.IsNearValue(candidates[k].Movement.OrignPoint.Z, maxZ) || Calc.IsNearValue(candidates[k].Movement.OrignPoint.Z, minZ))
						{
							FacilityEntity facilityEntity = FindFacilityEntity(candidates[k]);
							// The candidate is kept when one chained item lies at one edge of the
							// span and the other lies inside it or at the opposite edge. Example:
							// items at 3000 and 1500 in a span of 0 to 3000 cause a skip.
							if (facilityEntity != null && facilityEntity.GetChainedItem(1) != null && facilityEntity.GetChainedItem(2) != null)
							{
								chainedZ = facilityEntity.GetChainedItem(1).Point.Z;
								chainedZ2 = facilityEntity.GetChainedItem(2).Point.Z;
								if (Calc.IsNearValue(chainedZ, maxZ))
								{
									if (chainedZ2 < maxZ && (chainedZ2 > minZ || Calc.IsNearValue(chainedZ2, minZ)))
									{
										continue;
									}
								}
								else if (Calc.IsNearValue(chainedZ, minZ))
								{
									if (chainedZ2 > minZ && (chainedZ2 < maxZ || Calc.IsNearValue(chainedZ2, maxZ)))
									{
										continue;
									}
								}
								else if (Calc.IsNearValue(chainedZ2, maxZ))
								{
									if (chainedZ < maxZ && (chainedZ > minZ || Calc.IsNearValue(chainedZ, minZ)))
									{
										continue;
									}
								}
								else if (Calc.IsNearValue(chainedZ2, minZ) && chainedZ > minZ && (chainedZ < maxZ || Calc.IsNearValue(chainedZ, maxZ)))
								{
									continue;
								}
							}
							// When no route is found on the parent side, the first branch-side
							// route takes its place and the second branch-side route is used
							// instead, so both routes can come from branches.
							ContainerNode routeNodeOfBranchSide = candidates[k].GetRouteNodeOfBranchSide(0);
							ContainerNode routeNodeOfParentSide = candidates[k].GetRouteNodeOfParentSide();
							if (routeNodeOfParentSide == null)
							{
								routeNodeOfParentSide = routeNodeOfBranchSide;
								routeNodeOfBranchSide = candidates[k].GetRouteNodeOfBranchSide(1);
							}
							if (routeNodeOfBranchSide != null && routeNodeOfParentSide != null)
							{
								// The candidate is returned only when both neighbouring routes
								// exist and were passed to ConnectNode.
								ConnectNode(candidates[k], routeNodeOfBranchSide, routeNodeOfParentSide);
								list.Add(candidates[k]);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// For each route node in nodes, appends the bend route nodes from GetBendRouteNodes that
		/// were not in nodes at the start. New items are gathered in a separate list and appended
		/// after the loop, so the loop never visits them.
		/// </summary>
		private void ExpansionBendRouteNodes(List<ContainerNode> nodes)
		{
			List<ContainerNode> list = new List<ContainerNode>();
			for (int i = 0; i < nodes.Count; i++)
			{
				ContainerNode containerNode = nodes[i];
				if (containerNode.Movement.IsRoute())
				{
					foreach (ContainerNode item in GetBendRouteNodes(containerNode))
					{
						if (!nodes.Contains(item))
						{
							list.Add(item);
						}
					}
				}
			}
			nodes.AddRange(list);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Starts from a flexible node with exactly two connections and follows each unselected
		/// neighbour that is a shape-flexible route to the branching node past it. It returns that
		/// node only if it is a flexible non-route with two connections. Returns null when nothing
		/// matches or when node is null.
		/// </summary>
		private ContainerNode GetOtherNodebyShapeFlexible(ContainerNode node, SelectionNodes selectionNodes)
		{
			if (node == null)
			{
				return null;
			}
			if (node.Movement.IsFlexible() && node.ParentNodeCount + node.BranchNodeCount == 2)
			{
				for (int i = 0; i < 2; i++)
				{
					ContainerNode containerNode = node.GetNode(i);
					if (containerNode != null && !selectionNodes.ContainsSelection(containerNode) && containerNode.Movement.IsRoute() && containerNode.Movement.IsShapeFlexible())
					{
						ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
						if (nodeToBranchingNodeOfOtherNodeSide != null && !nodeToBranchingNodeOfOtherNodeSide.Movement.IsRoute() && nodeToBranchingNodeOfOtherNodeSide.Movement.IsFlexible() && nodeToBranchingNodeOfOtherNodeSide.ParentNodeCount + nodeToBranchingNodeOfOtherNodeSide.BranchNodeCount == 2)
						{
							GC.KeepAlive(this);
							return nodeToBranchingNodeOfOtherNodeSide;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as the SelectionNodes overload, but the selection test is membership in
		/// selects.
		/// </summary>
		private ContainerNode GetOtherNodebyShapeFlexible(ContainerNode node, List<ContainerNode> selects)
		{
			if (node == null)
			{
				return null;
			}
			if (node.Movement.IsFlexible() && node.ParentNodeCount + node.BranchNodeCount == 2)
			{
				for (int i = 0; i < 2; i++)
				{
					ContainerNode containerNode = node.GetNode(i);
					if (containerNode != null && !selects.Contains(containerNode) && containerNode.Movement.IsRoute() && containerNode.Movement.IsShapeFlexible())
					{
						ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
						if (nodeToBranchingNodeOfOtherNodeSide != null && !nodeToBranchingNodeOfOtherNodeSide.Movement.IsRoute() && nodeToBranchingNodeOfOtherNodeSide.Movement.IsFlexible() && nodeToBranchingNodeOfOtherNodeSide.ParentNodeCount + nodeToBranchingNodeOfOtherNodeSide.BranchNodeCount == 2)
						{
							GC.KeepAlive(this);
							return nodeToBranchingNodeOfOtherNodeSide;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first walk that adds targetNode to nodes and recurses into each neighbour that
		/// passes the checks. Neighbours already in nodes when nextNodes is built are not queued
		/// again, so the shared list stops cycles. paperVector is the direction that routes must
		/// stay parallel to, and mat4 maps route vectors into that same space.
		/// </summary>
		private void GetParallelNodes(ContainerNode targetNode, Point paperVector, Math.Matrix mat4, bool zVector, ref List<ContainerNode> nodes, bool addSkan, bool addCellParts, bool addMovableJunction, bool addMovableCollectingPipe, bool machineSeparate, DbEntities entities)
		{
			FacilityEntity endEntity = null;
			FacilityEntity nextEntity = null;
			// Cap on the summed length of a free-standing straight that may be dragged along. The
			// default is 2000.0 when the setting is absent.
			double maxVerticalRouteLength = Application.Settings.GetDouble("StaticSettings.Facility.MoveVirticalRouteLength", 2000.0);
			bool skipTarget = false;
			// On a Z move, a target that cannot turn, is not in entities and has an extendable
			// chained item is left out of the result. Its neighbours are still walked.
			if (zVector && !targetNode.Movement.CanTurn() && !entities.Contains(targetNode.ID))
			{
				FacilityEntity targetEntity = FindFacilityEntity(targetNode.ID);
				if (targetEntity != null && targetEntity.CanExtendChainedItem() && targetEntity.ChainedItems != null && targetEntity.ChainedItems.IsExistExtendChainedItem())
				{
					skipTarget = true;
				}
			}
			if (!skipTarget)
			{
				nodes.Add(targetNode);
			}
			List<ContainerNode> nextNodes = new List<ContainerNode>();
			// For a route, branch 0 is appended, later branches are inserted at the front, and the
			// parent goes last. With branches b0, b1 and b2 plus a parent, the order is b2, b1,
			// b0, parent.
			if (targetNode.IsRoute())
			{
				for (int i = 0; i < targetNode.BranchNodeCount; i++)
				{
					ContainerNode branch = targetNode.GetBranch(i);
					if (branch != null && !nodes.Contains(branch))
					{
						if (i == 0)
						{
							nextNodes.Add(branch);
						}
						else
						{
							nextNodes.Insert(0, branch);
						}
					}
				}
				if (targetNode.Parent != null && !nodes.Contains(targetNode.Parent))
				{
					nextNodes.Add(targetNode.Parent);
				}
			}
			else
			{
				for (int i = 0; i < targetNode.ParentNodeCount + targetNode.BranchNodeCount; i++)
				{
					ContainerNode node = targetNode.GetNode(i);
					if (node != null && !nodes.Contains(node))
					{
						nextNodes.Add(node);
					}
				}
			}
			for (int n = 0; n < nextNodes.Count; n++)
			{
				ContainerNode next = nextNodes[n];
				if (next.Movement.IsRoute())
				{
					Line lowerLine = next.Movement.GetLowerVectorLine();
					Point nextVector = lowerLine.Vector * mat4;
					List<ContainerNode> straight = next.GetStraight();
					// Unless some route before the last node of the straight is among entities,
					// the code looks for the fitting at an end of the straight. The walk stops at
					// that fitting when it is fixed.
					if (straight.Count > 1 && !machineSeparate)
					{
						bool containsSelected = false;
						for (int p = 0; p < straight.Count - 1; p++)
						{
							if (straight[p].Movement.IsRoute() && entities.Contains(straight[p].ID))
							{
								containsSelected = true;
								break;
							}
						}
						if (!containsSelected)
						{
							ContainerNode endNode = null;
							ContainerNode endRoute = null;
							// The end node is found in this order: a non-route last node whose
							// main node is a junction, then the same test on the first node, then
							// the branching node beyond the last route, and finally the branching
							// node beyond the first route.
							if (!straight[straight.Count - 1].Movement.IsRoute())
							{
								endRoute = straight[straight.Count - 2];
								endNode = straight[straight.Count - 1];
								if (endNode != null)
								{
									endNode = endNode.GetMainNode();
								}
								if (!endNode.Movement.IsJunction())
								{
									endNode = null;
								}
							}
							if (endNode == null)
							{
								if (!straight[0].Movement.IsRoute())
								{
									endRoute = straight[1];
									endNode = straight[0];
									if (endNode != null)
									{
										endNode = endNode.GetMainNode();
									}
									if (!endNode.Movement.IsJunction())
									{
										endNode = null;
									}
								}
								if (endNode == null)
								{
									if (straight[straight.Count - 1].Movement.IsRoute())
									{
										endRoute = straight[straight.Count - 1];
										endNode = straight[straight.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(straight[straight.Count - 2]);
										if (endNode != null)
										{
											endNode = endNode.GetMainNode();
										}
									}
									else if (straight[0].Movement.IsRoute())
									{
										endRoute = straight[0];
										endNode = straight[0].GetNodeToBranchingNodeOfOtherNodeSide(straight[1]);
										if (endNode != null)
										{
											endNode = endNode.GetMainNode();
										}
									}
								}
							}
							if (endNode != null)
							{
								endEntity = null;
								// The walk stops only when the end node is not a box node and not
								// cell parts or an allowed collecting pipe, is fixed (or lies in a
								// pre-machine), and is neither in entities nor ID 0.
								if (!endNode.IsBoxNode() && !IsPartsCellParts(endNode, ref endEntity))
								{
									if (!addMovableCollectingPipe || !IsCollectingPipe(endNode, ref endEntity))
									{
										if ((!endNode.Movement.CanMove() && (!addMovableJunction || !IsMoveByRoute(endNode, ref endEntity))) || IsInpreMachineNode(endNode))
										{
											if (entities == null || (!entities.Contains(endNode.ID) && endNode.ID != 0))
											{
												// A fixed end blocks a vertical route outright. A
												// non-vertical route still passes when the chained
												// item on the end node's port facing endRoute is
												// extendable.
												if (next.IsVerticalVector())
												{
													next = null;
												}
												else
												{
													int portNo = endNode.GetMainNodePortNoOfNodeSide(endRoute);
													ChainedItem chainedItem = GetChainedItem(endNode.ID, (short)portNo);
													if (chainedItem == null || !chainedItem.IsExtend())
													{
														next = null;
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// Direction test. When paperVector passes IsNearXY, the route must be fully
					// parallel to it. Otherwise it must be parallel in XY or pass IsNearXY itself.
					if (next != null)
					{
						if (paperVector.IsNearXY())
						{
							if (!paperVector.IsParallel(nextVector))
							{
								next = null;
							}
						}
						else if (!paperVector.IsParallelXY(nextVector) && !nextVector.IsNearXY())
						{
							next = null;
						}
						else if (lowerLine.Vector.IsNearXY() && straight.Count > 1)
						{
							ContainerNode lastNode = straight[straight.Count - 1];
							if (lastNode.ParentNodeCount + lastNode.BranchNodeCount == 1)
							{
								ContainerNode firstNode = straight[0];
								if (firstNode.ParentNodeCount + firstNode.BranchNodeCount == 1 && nextVector.IsNearXY())
								{
									// Both ends of the straight are dead ends, so the whole run
									// would move. It is dropped once the summed length from index
									// 1 passes the cap. Example: 800, 900 and 700 give 800, 1700,
									// then 2400, which is over 2000, so next becomes null.
									double length = 0.0;
									for (int s = 1; s < straight.Count; s++)
									{
										if (next == null)
										{
											break;
										}
										length = straight[s].Movement.GetLine().Length() + length;
										if (length > maxVerticalRouteLength)
										{
											next = null;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Non-route neighbours stop the walk when they are separate, of shape type
					// "W", fixed, or inside a pre-machine.
					nextEntity = null;
					if (next.IsSeparate())
					{
						next = null;
					}
					else if (next.ShapeType == "W")
					{
						next = null;
					}
					else if (!next.Movement.CanMove())
					{
						// A fixed neighbour that is not cell parts may still pass as a collecting
						// pipe (only while the target is vertical) or as a movable junction, if
						// the matching flag allows it. Cell parts pass only when addCellParts is
						// set.
						if (!IsSmallerCellParts(next, ref nextEntity) && !IsPartsCellParts(next, ref nextEntity))
						{
							if ((!addMovableCollectingPipe || !IsCollectingPipe(next, ref nextEntity) || !targetNode.IsVerticalVector()) && (!addMovableJunction || !IsMoveByRoute(next, ref nextEntity)))
							{
								next = null;
							}
						}
						else if (!addCellParts)
						{
							next = null;
						}
					}
					else if (IsInpreMachineNode(next, ref nextEntity))
					{
						next = null;
					}
					else if (addSkan)
					{
						// The entity may already have been looked up by an earlier check, and it
						// is reused only if its ID matches next. With addSkan, the walk stops at
						// entities where the IsScurve-type checks or the two bus-duct-joiner
						// checks hold, and at hopper- or canvas-type DuctParts that IsStraight
						// reports as not straight under mat4.
						if (nextEntity == null || nextEntity.ID != next.ID)
						{
							nextEntity = FindFacilityEntity(next.ID);
						}
						if (nextEntity != null)
						{
							if (nextEntity.IsScurve() || nextEntity.IsScurve2() || nextEntity.IsCardboardRectSCurve() || nextEntity.PartsID.IsElBusDuctJoinerKyodoKyTecVZ() || nextEntity.PartsID.IsElBusDuctJoinerKyodoKyTecHZ())
							{
								next = null;
							}
							else if (nextEntity.IsHopper() || nextEntity.IsCircleHopper() || nextEntity.IsCubeCylinderHopper() || nextEntity.IsCanvas() || nextEntity.IsCardboardRectHopper() || nextEntity.IsCardboardRectPolygonHopper())
							{
								DuctParts ductParts = nextEntity as DuctParts;
								if (ductParts != null && !ductParts.IsStraight(mat4))
								{
									next = null;
								}
							}
						}
					}
				}
				if (next != null)
				{
					// Recursion passes the same paperVector and flags, so the whole walk keeps one
					// direction.
					GetParallelNodes(next, paperVector, mat4, zVector, ref nodes, addSkan, addCellParts, addMovableJunction, addMovableCollectingPipe, machineSeparate, entities);
				}
			}
		}

		/// <summary>
		/// Returns the nodes that move with baseNode. A straight route starts a parallel walk, and
		/// any other node yields just itself. A null baseNode yields an empty list.
		/// </summary>
		private List<ContainerNode> GetParallelMoveNodes(ContainerNode baseNode, ValleLia.Drawing.Viewport viewport, Point moveVector, bool skan, bool cellParts, bool addMovableJunction, bool addMovableCollectingPipe, bool machineSeparate, bool AddEndJoint, DbEntities entities)
		{
			List<ContainerNode> list = null;
			list = new List<ContainerNode>();
			if (baseNode != null)
			{
				if (baseNode.Movement.IsStraight() && baseNode.Movement.IsRoute())
				{
					Math.Matrix paperMatrix = (viewport != null) ? viewport.ToPaperMatrix : Math.Matrix.Identity;
					Point point = baseNode.Movement.GetLowerVectorLine().Vector * paperMatrix;
					Point point2 = Point.ZVector;
					// A move counts as a Z move when moveVector has a non-zero component along Z.
					// This only affects which extendable targets GetParallelNodes leaves out.
					bool isZMove = !Calc.IsNearZero(System.Math.Abs(moveVector.ComponentsOfVector(point2)));
					GetParallelNodes(baseNode, point, paperMatrix, isZMove, ref list, skan, cellParts, addMovableJunction, addMovableCollectingPipe, machineSeparate, entities);
					// When the base route passes IsNearXY, fittings already gathered are also
					// walked through their other routes that are not parallel in XY to the move
					// direction. Each such route becomes its own paperVector.
					if (point.IsNearXY())
					{
						Point point3 = moveVector.UnitVector() * paperMatrix;
						// Fittings are copied first because the recursion below appends to list
						// while it is being enumerated.
						List<ContainerNode> fittingNodes = new List<ContainerNode>();
						foreach (ContainerNode item in list)
						{
							if (!item.Movement.IsRoute())
							{
								fittingNodes.Add(item);
							}
						}
						foreach (ContainerNode item2 in fittingNodes)
						{
							for (int i = 0; i < item2.ParentNodeCount + item2.BranchNodeCount; i++)
							{
								if (list.Contains(item2.GetNode(i)))
								{
									continue;
								}
								ContainerNode routeNode = item2.GetRouteNode(i);
								if (routeNode != null)
								{
									Point routeVector = routeNode.Movement.Vector * paperMatrix;
									// An empty move vector adds no further routes.
									if (!point3.IsParallelXY(routeVector) && !point3.IsEmpty())
									{
										GetParallelNodes(item2.GetNode(i), routeVector, paperMatrix, isZMove, ref list, skan, cellParts, addMovableJunction, addMovableCollectingPipe, machineSeparate, entities);
									}
								}
							}
						}
					}
					// Without AddEndJoint, main fittings that have more than one connection, are
					// not wedges, and can change parts and turn are removed when exactly one of
					// their route nodes is in the list. Their notch nodes are removed with them.
					// Example: an elbow with only one of its two routes gathered is removed.
					if (!AddEndJoint && list != null && list.Count > 0)
					{
						List<ContainerNode> endNodesToRemove = new List<ContainerNode>();
						for (int j = 0; j < list.Count; j++)
						{
							if (list[j].IsRoute() || !list[j].IsMainNode())
							{
								continue;
							}
							ContainerNode containerNode = list[j];
							if (!(containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1) && !list[j].IsWedgeNode() && list[j].Movement.CanChangeParts() && list[j].Movement.CanTurn())
							{
								int routeCount = 0;
								for (int k = 0; k < list[j].ParentNodeCount + list[j].BranchNodeCount; k++)
								{
									ContainerNode routeNode2 = list[j].GetRouteNode(k);
									if (routeNode2 != null && list.Contains(routeNode2))
									{
										routeCount++;
									}
								}
								if (routeCount == 1)
								{
									endNodesToRemove.Add(list[j]);
									endNodesToRemove.AddRange(list[j].GetAroundNotchNodes());
								}
							}
						}
						if (endNodesToRemove != null && endNodesToRemove.Count > 0)
						{
							// Stepping the index back after RemoveAt keeps the element that slid
							// into this slot from being skipped.
							for (int nodeIndex = 0; nodeIndex < list.Count; nodeIndex++)
							{
								if (endNodesToRemove.Contains(list[nodeIndex]))
								{
									list.RemoveAt(nodeIndex);
									nodeIndex--;
								}
							}
						}
					}
				}
				else
				{
					// Anything other than a straight route is returned alone, without a walk.
					list.Add(baseNode);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Collects the single IDs and center IDs of every node, each ID once, in the order first
		/// seen. Center IDs are read through the node indexer.
		/// </summary>
		private UInt32Collection GetSingleLineIDs()
		{
			UInt32Collection ids = new UInt32Collection();
			foreach (ContainerNode node in GetAllNodes())
			{
				for (int i = 0; i < node.SingleIDCount; i++)
				{
					if (!ids.Contains(node.GetSingleID(i)))
					{
						((ICollection<uint>)ids).Add(node.GetSingleID(i));
					}
				}
				for (int j = 0; j < node.CenterIDCount; j++)
				{
					if (!ids.Contains(node[j]))
					{
						((ICollection<uint>)ids).Add(node[j]);
					}
				}
			}
			GC.KeepAlive(this);
			return ids;
		}

		/// <summary>
		/// Picks the node that point refers to on routenode. That is a main node when point is at a
		/// line end or off the line, and routenode itself when point is inside the line with no
		/// overlapping parallel route at the nearer end. Returns null if either argument is null or
		/// either side has no main node.
		/// </summary>
		private ContainerNode FindNearNode(ContainerNode routenode, Point point, ContainerNode addroutenode)
		{
			if (routenode == null || addroutenode == null)
			{
				return null;
			}
			ContainerNode mainNodeOfParentSide = routenode.GetMainNodeOfParentSide();
			ContainerNode mainNodeOfBranchSide = routenode.GetMainNodeOfBranchSide();
			if (mainNodeOfParentSide == null || mainNodeOfBranchSide == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			ContainerNode nearNode = null;
			Line line = routenode.Movement.GetLine();
			if (line.IsZeroLength())
			{
				// For a zero-length route, a dead-end side is not chosen while the other side is
				// also a dead end. When only the parent side is a dead end, the branch side is
				// returned, and vice versa. When both are dead ends, the parent side is returned
				// if its ID is 0, otherwise the branch side.
				return (mainNodeOfParentSide.ParentNodeCount + mainNodeOfParentSide.BranchNodeCount != 1) ? mainNodeOfBranchSide : ((mainNodeOfBranchSide.ParentNodeCount + mainNodeOfBranchSide.BranchNodeCount != 1) ? mainNodeOfParentSide : ((mainNodeOfParentSide.ID == 0) ? mainNodeOfParentSide : mainNodeOfBranchSide));
			}
			Point vector = routenode.Movement.Vector;
			Line line2 = routenode.Movement.GetLine();
			Point point2 = line2.Vector;
			// When the line runs against the movement vector, the sides are swapped so that
			// "parent side" matches line start S in the distance tests below.
			if (point2.ComponentsOfVector(vector) < 0.0)
			{
				mainNodeOfParentSide = routenode.GetMainNodeOfBranchSide();
				mainNodeOfBranchSide = routenode.GetMainNodeOfParentSide();
			}
			Line line3 = routenode.Movement.GetLine();
			Point point3 = line3.S - point;
			double startDistance = point3.Length();
			Line line4 = routenode.Movement.GetLine();
			Point point4 = line4.E - point;
			double endDistance = point4.Length();
			// A point on an end returns that end's main node.
			if (Calc.IsNearZero(startDistance))
			{
				nearNode = mainNodeOfParentSide;
			}
			else if (Calc.IsNearZero(endDistance))
			{
				nearNode = mainNodeOfBranchSide;
			}
			else if (routenode.Movement.IsOnLine(point))
			{
				// For a point inside the line, the nearer end's main node is returned only if that
				// node has a route parallel to addroutenode that IsLapOver reports as overlapping
				// it. Otherwise routenode itself is returned.
				ContainerNode parallelNode;
				if (startDistance < endDistance)
				{
					Point addVector = addroutenode.Movement.Vector;
					parallelNode = GetRouteNode_ParalleVector(mainNodeOfParentSide, addVector);
					nearNode = mainNodeOfParentSide;
				}
				else
				{
					Point addVector = addroutenode.Movement.Vector;
					parallelNode = GetRouteNode_ParalleVector(mainNodeOfBranchSide, addVector);
					nearNode = mainNodeOfBranchSide;
				}
				if (parallelNode != null)
				{
					if (!IsLapOver(parallelNode, addroutenode))
					{
						nearNode = routenode;
					}
				}
				else
				{
					nearNode = routenode;
				}
			}
			else if (mainNodeOfParentSide != null && mainNodeOfParentSide.ParentNodeCount + mainNodeOfParentSide.BranchNodeCount == 1)
			{
				// For a point off the line, dead-end sides are preferred. The branch side wins
				// only if it is also a dead end and point is closer to E. If neither side is a
				// dead end, the result is null.
				nearNode = mainNodeOfParentSide;
				if (mainNodeOfBranchSide != null && mainNodeOfBranchSide.ParentNodeCount + mainNodeOfBranchSide.BranchNodeCount == 1 && startDistance > endDistance)
				{
					nearNode = mainNodeOfBranchSide;
				}
			}
			else if (mainNodeOfBranchSide != null && mainNodeOfBranchSide.ParentNodeCount + mainNodeOfBranchSide.BranchNodeCount == 1)
			{
				nearNode = mainNodeOfBranchSide;
			}
			GC.KeepAlive(this);
			return nearNode;
		}
	}
}
