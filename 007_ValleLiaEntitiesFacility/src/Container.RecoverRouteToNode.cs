/*
 * Reconnects the routes that meet at a container node after that node has been dropped or moved,
 * by either rebuilding the node's own joint or inserting a new node between routes and rebuilding
 * both. The main overload collects four route lists for the node, then picks a case: a
 * two-connection node whose route ends differ in flexibility, a node that cannot turn, or a
 * turnable node where lap-over tests decide whether a between node is inserted. The short overload
 * repeats the main one on the node it hands back in againNode, collecting every created node. The
 * helpers pick lines and vectors from route ends, map a point onto a line through a viewport, and
 * wrap between-node creation with joint and notch rebuilding. Nodes are left flagged Remake once
 * their joints are rebuilt, and ChainedItem vectors are reassigned in place during the tests.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Returns the nodes created in this pass, or an empty list. againNode is set when a node
		/// needs another pass. Any path that ends with no created nodes falls through to a joint
		/// rebuild on node itself.
		/// </summary>
		private List<ContainerNode> ReplaceOrignPointAndRecoverRouteToNode(ContainerNode node, PointArray points, Point drop, Viewport viewport, bool addRoute, double addRouteAngle, bool lockedFlange, ref ContainerNode againNode)
		{
			// Cleared first so a caller looping on againNode stops unless a later step sets it.
			againNode = null;
			List<ContainerNode> list = new List<ContainerNode>();
			List<ContainerNode> routenode0 = new List<ContainerNode>();
			List<ContainerNode> linearRouteNode = new List<ContainerNode>();
			List<ContainerNode> routenode = new List<ContainerNode>();
			List<ContainerNode> branchRouteNode = new List<ContainerNode>();
			// When the four route lists cannot be filled, the empty list is returned and no joint
			// work is done.
			if (!GetRouteAndHeightAdjust(node, points, drop, viewport, ref routenode0, ref linearRouteNode, ref routenode, ref branchRouteNode))
			{
				return list;
			}
			// The shape type is read now, before the route work below, and compared with "W" when
			// deciding on SetBackNodeAndMove.
			string shapeType = node.Movement.ShapeType;
			// Case for a two-connection node outside plan mode that has a straight route of at
			// least two nodes.
			if (node.ParentNodeCount + node.BranchNodeCount == 2 && !ValleLia.Application.PlanMode && linearRouteNode != null && linearRouteNode.Count > 1)
			{
				// Applies only when exactly one of the two route ends is flexible.
				if (routenode0[routenode0.Count - 1].Movement.IsShapeFlexible() != linearRouteNode[linearRouteNode.Count - 1].Movement.IsShapeFlexible())
				{
					if (linearRouteNode != null && linearRouteNode.Count > 1)
					{
						// When the straight route's end is the rigid one, node is moved to the
						// point derived from that route's last two nodes, so the junction sits on
						// the rigid run.
						if (!linearRouteNode[linearRouteNode.Count - 1].Movement.IsShapeFlexible())
						{
							Point routeNodePoint = GetRouteNodePoint(linearRouteNode[linearRouteNode.Count - 2], linearRouteNode[linearRouteNode.Count - 1]);
							node.Movement.Set(routeNodePoint);
						}
					}
					list = BetweenNodeAndCreateJointAndNotch(node, addRouteAngle);
					// When no junction node was produced, node keeps its own joint and is flagged
					// Remake.
					if (list == null || list.Count == 0)
					{
						CreateJointAndNotch(node, null, 0u, null);
						node.Flag = ContainerNode.WorkFlag.Remake;
					}
					// GC.KeepAlive(this) before each return keeps the container reachable until
					// that point.
					System.GC.KeepAlive(this);
					return list;
				}
			}
			// A node that cannot turn is never handled by the route and lap-over logic below.
			if (!node.Movement.CanTurn())
			{
				bool allFixed = true;
				// allFixed stays true only if every flexible route neighbour has a nonzero ID.
				// With two neighbours, one rigid and one flexible with ID 0, it becomes false.
				// Null and rigid neighbours do not affect it.
				for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
				{
					ContainerNode routeNode = node.GetRouteNode(i);
					if (routeNode != null && routeNode.Movement.IsShapeFlexible())
					{
						allFixed = routeNode.ID != 0 && allFixed;
					}
				}
				if (allFixed)
				{
					PartsSubSet partsSubSet = null;
					partsSubSet = FindPartsSubSet(node, partsSubSet);
					CreateJointAndNotch(node, partsSubSet, 0u, null);
					node.Flag = ContainerNode.WorkFlag.Remake;
				}
				// A single-connection "S(H)" node is snapped sideways onto its neighbour's lower
				// vector line.
				if (node.ParentNodeCount + node.BranchNodeCount == 1 && node.ShapeType == "S(H)")
				{
					FacilityEntity facilityEntity = FindFacilityEntity(node);
					if (facilityEntity != null)
					{
						ContainerNode node2 = node.GetRouteNode(0);
						ValleLia.Entities.FacilityItems.ChainedItem chainedItem = facilityEntity.get_ChainedItem((short)node.GetPortNo(node.get_Node(0)));
						// Proceeds only when the chained item on node's first port has No equal to
						// 2 and a route neighbour exists.
						if (chainedItem != null && chainedItem.No == 2 && node2 != null)
						{
							Line lowerVectorLine = node2.Movement.GetLowerVectorLine();
							// The offset runs from the chained item's point to its projection on
							// the line. For a point (0,5,0) and a line along the X axis through
							// the origin, the offset is (0,-5,0), and node moves by that. A
							// near-zero offset falls through to the junction step.
							Point point = lowerVectorLine.Project(chainedItem.Point) - chainedItem.Point;
							if (!point.IsNear())
							{
								MoveNode(node, point);
								System.GC.KeepAlive(this);
								// list is still the empty list here, so the caller gets no created
								// nodes.
								return list;
							}
						}
					}
				}
				list = BetweenNodeAndCreateJointAndNotch(node, addRouteAngle);
				System.GC.KeepAlive(this);
				return list;
			}
			// A turnable node is handled here only when some route has at least two nodes.
			// Otherwise it goes straight to the fallback joint rebuild.
			if (routenode.Count > 1 || linearRouteNode.Count > 1)
			{
				// Trial joint: the current alignment is saved and a joint is created. If that
				// joint is a real part whose chained-item angle matches, it is kept. Otherwise the
				// saved alignment is restored.
				if (node.IsShapeMatchStep() && node.CanTilt_AroundRouteNode())
				{
					PartsSubSet fittingPartsSubSet = null;
					fittingPartsSubSet = FindPartsSubSet(node, fittingPartsSubSet);
					PartsAlignmentInfo partsAlignmentInfo = node.Movement.PartsAlignmentInfo;
					FacilityEntity facilityEntity2 = CreateJoint(node, fittingPartsSubSet, 0u, null);
					if (facilityEntity2 != null && !facilityEntity2.IsQuestionParts() && !facilityEntity2.IsDesignSymbol() && IsMatchChainedItem_Angle(node, facilityEntity2))
					{
						node.Flag = ContainerNode.WorkFlag.Remake;
						System.GC.KeepAlive(this);
						return new List<ContainerNode>();
					}
					node.Movement.Set(partsAlignmentInfo);
				}
				bool isLapOver = false;
				// Collects the end node of each route handled here. FindNoOrignRoutes later
				// receives it to know which routes are already dealt with.
				List<ContainerNode> routeEndNodes = new List<ContainerNode>();
				routeEndNodes.Add(routenode0[routenode0.Count - 1]);
				if (branchRouteNode.Count > 1)
				{
					routeEndNodes.Add(branchRouteNode[branchRouteNode.Count - 1]);
					// FlagOr adds RemakePoint to node's existing flags.
					node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
					ValleLia.Entities.FacilityItems.ChainedItem item0 = GetChainedItem(branchRouteNode[branchRouteNode.Count - 1]);
					ValleLia.Entities.FacilityItems.ChainedItem item = GetChainedItem(routenode[routenode.Count - 1]);
					isLapOver = IsShapeKeepNode(node, item0, item, addRouteAngle == 180.0);
					if (!isLapOver)
					{
						// When the route end vector is neither perpendicular nor parallel to
						// item0's vector, item0's vector is replaced by its part perpendicular to
						// the route vector. With vector (1,0,0) and item0 along (1,1,0), the first
						// cross product gives (0,0,1) and the second gives (0,-1,0). Its component
						// along item0 is negative, so item0.Vector becomes (0,1,0).
						Point vector = routenode0[routenode0.Count - 1].Movement.Vector;
						if (!vector.IsVertical(item0.Vector) && !vector.IsParallel(item0.Vector))
						{
							Point vector2 = Point.Cross(vector, item0.Vector);
							Point v = vector2.UnitVector();
							Point vector3 = Point.Cross(vector, v);
							Point point3 = vector3.UnitVector();
							if (point3.ComponentsOfVector(item0.Vector) > 0.0)
							{
								item0.Vector = point3;
							}
							else
							{
								item0.Vector = -point3;
							}
						}
						// The same perpendicular projection is applied to the chained item at the
						// end of routenode.
						if (!vector.IsVertical(item.Vector) && !vector.IsParallel(item.Vector))
						{
							Point vector4 = Point.Cross(vector, item.Vector);
							Point v2 = vector4.UnitVector();
							Point vector5 = Point.Cross(vector, v2);
							Point point4 = vector5.UnitVector();
							if (point4.ComponentsOfVector(item.Vector) > 0.0)
							{
								item.Vector = point4;
							}
							else
							{
								item.Vector = -point4;
							}
						}
						// The lap-over test runs on the adjusted vectors. Only when the ends do
						// not overlap is a between node inserted joining the branch route and
						// routenode0.
						isLapOver = IsLapOver(item0, item, !addRoute || addRouteAngle == 180.0);
						if (!isLapOver)
						{
							list = BetweenNodeAndCreateJointAndNotch(node, branchRouteNode, routenode0);
						}
					}
				}
				if (linearRouteNode.Count > 1)
				{
					routeEndNodes.Add(linearRouteNode[linearRouteNode.Count - 1]);
					ValleLia.Entities.FacilityItems.ChainedItem item1 = GetChainedItem(routenode0[routenode0.Count - 1]);
					ValleLia.Entities.FacilityItems.ChainedItem item2 = GetChainedItem(linearRouteNode[linearRouteNode.Count - 1]);
					if (item1 != null && item2 != null)
					{
						// item1's vector is kept in vector6, because item1 takes item2's vector
						// for the projection and is reset to vector6 in the duct branch.
						Point vector6 = item1.Vector;
						item1.Vector = item2.Vector;
						Point point6 = item1.Project(item2.Point);
						Point branchVector = item2.Point - point6;
						// Ends within 0.02 of each other count as coincident and go to the
						// locked-flange branch instead.
						if (!point6.IsNear(item2.Point, 0.02) && IsNoOrignRoute(linearRouteNode))
						{
							node.FlagOr = ContainerNode.WorkFlag.RemakePoint;
							bool ductFlag;
							if (!item1.Size.IsRectDuctType() && !item2.Size.IsRectDuctType())
							{
								ductFlag = false;
								// In plan mode the plan lap-over test is used unless the size is
								// electrical. Otherwise IsLapOverUnRectDuct decides.
								isLapOver = ((!ValleLia.Application.PlanMode || item1.Size.IsElCategory()) ? IsLapOverUnRectDuct(node, item1, item2) : item1.IsLapOver_Plan(item2));
								// A step-matched node that cannot tilt is dropped from routeEndNodes, so
								// FindNoOrignRoutes does not handle the straight run again.
								if (node.IsShapeMatchStep() && !node.CanTilt_AroundRouteNode())
								{
									routeEndNodes.Remove(linearRouteNode[linearRouteNode.Count - 1]);
								}
								else if (!isLapOver)
								{
									list = BetweenNodeWithElectricAndCreateJointAndNotch(node, routenode0, linearRouteNode, routenode, addRoute, addRouteAngle, ductFlag, branchVector, item1, item2, lockedFlange);
								}
							}
							else
							{
								// Rectangular duct: lap-over is tested in both directions. Before
								// the reverse test, both vectors are set to item1's saved vector.
								ductFlag = true;
								if (ValleLia.Application.PlanMode)
								{
									bool lapOverForward = item1.IsLapOver_Plan(item2);
									item1.Vector = vector6;
									item2.Vector = vector6;
									bool lapOverBackward = item2.IsLapOver_Plan(item1);
									if (lapOverForward || lapOverBackward)
									{
										isLapOver = true;
									}
								}
								else
								{
									bool value = false;
									// The last argument of IsLapOverRectDuct is true for a node
									// with ID 0 or one that is not shape S.
									if (node.ID == 0 || !node.IsShapeS())
									{
										value = true;
									}
									bool lapOverForward = IsLapOverRectDuct(node, item1, item2, addRoute, addRouteAngle, value);
									item1.Vector = vector6;
									item2.Vector = vector6;
									bool lapOverBackward = IsLapOverRectDuct(node, item2, item1, addRoute, addRouteAngle, value);
									if (lapOverForward || lapOverBackward)
									{
										isLapOver = true;
									}
								}
								// For each connection, the chain toward that route node replaces a
								// route list that is shorter and ends on the same node object. For
								// example, a 2-node routenode0 ending at node A is replaced by a
								// 4-node chain ending at A. continue keeps one chain from
								// replacing more than one list.
								for (int j = 0; j < node.ParentNodeCount + node.BranchNodeCount; j++)
								{
									List<ContainerNode> nodesToRouteNode = node.GetNodesToRouteNode(j);
									if (nodesToRouteNode != null)
									{
										if (routenode0.Count > 1 && nodesToRouteNode.Count > routenode0.Count)
										{
											int chainLastIndex = nodesToRouteNode.Count - 1;
											int routeLastIndex = routenode0.Count - 1;
											if (ReferenceEquals(routenode0[routeLastIndex], nodesToRouteNode[chainLastIndex]))
											{
												routenode0 = nodesToRouteNode;
												continue;
											}
										}
										if (linearRouteNode.Count > 1 && nodesToRouteNode.Count > linearRouteNode.Count)
										{
											int chainLastIndex = nodesToRouteNode.Count - 1;
											int routeLastIndex = linearRouteNode.Count - 1;
											if (ReferenceEquals(linearRouteNode[routeLastIndex], nodesToRouteNode[chainLastIndex]))
											{
												linearRouteNode = nodesToRouteNode;
												continue;
											}
										}
										if (routenode.Count > 1 && nodesToRouteNode.Count > routenode.Count)
										{
											int chainLastIndex = nodesToRouteNode.Count - 1;
											int routeLastIndex = routenode.Count - 1;
											if (ReferenceEquals(routenode[routeLastIndex], nodesToRouteNode[chainLastIndex]))
											{
												routenode = nodesToRouteNode;
											}
										}
									}
								}
								if (isLapOver)
								{
									// On overlap, a locked-flange move is made for a
									// two-connection node. The set-back then runs for
									// two-connection nodes or "W" shapes, whatever the move
									// returned.
									if (node.ParentNodeCount + node.BranchNodeCount == 2 && lockedFlange)
									{
										LockedFlangeMove(node, routenode0[routenode0.Count - 1], node, linearRouteNode[linearRouteNode.Count - 1]);
									}
									if (node.ParentNodeCount + node.BranchNodeCount == 2 || shapeType == "W")
									{
										SetBackNodeAndMove(node, routenode0[routenode0.Count - 1], node, linearRouteNode[linearRouteNode.Count - 1]);
									}
								}
								else
								{
									list = BetweenNodeWithElectricAndCreateJointAndNotch(node, routenode0, linearRouteNode, routenode, addRoute, addRouteAngle, ductFlag, branchVector, item1, item2, lockedFlange);
								}
							}
						}
						else if (node.ParentNodeCount + node.BranchNodeCount == 2 && lockedFlange)
						{
							if (node.ID == 0 || !node.IsShapeS())
							{
								CreateJointAndNotch(node, null, 0u, null);
								node.Flag = ContainerNode.WorkFlag.Remake;
							}
							if (LockedFlangeMove(node, routenode0[routenode0.Count - 1], node, linearRouteNode[linearRouteNode.Count - 1]))
							{
								SetBackNodeAndMove(node, routenode0[routenode0.Count - 1], node, linearRouteNode[linearRouteNode.Count - 1]);
							}
						}
					}
				}
				// Holds the route node moved onto a new between node, so later routes ending at
				// that node are skipped.
				ContainerNode node3 = null;
				List<List<ContainerNode>> noOrignRoutes = FindNoOrignRoutes(node, routeEndNodes);
				if (noOrignRoutes != null && noOrignRoutes.Count > 0)
				{
					for (int routeIndex = 0; routeIndex < noOrignRoutes.Count; routeIndex++)
					{
						List<ContainerNode> noOrignRoute = noOrignRoutes[routeIndex];
						if (node3 == null || !ReferenceEquals(noOrignRoute[noOrignRoute.Count - 1], node3))
						{
							PartsSubSet partsSubSet2 = null;
							partsSubSet2 = FindPartsSubSet(node, partsSubSet2);
							// The pipe and fixed-size busduct trial joint follows the same save,
							// try and restore pattern as above, but only keeps the joint when node
							// is not flexible.
							if (partsSubSet2.IsPipe() || partsSubSet2.IsElFixSizeBusduct())
							{
								PartsAlignmentInfo partsAlignmentInfo2 = node.Movement.PartsAlignmentInfo;
								FacilityEntity facilityEntity3 = CreateJoint(node, partsSubSet2, 0u, null);
								if (!node.Movement.IsFlexible() && IsMatchChainedItem(node, facilityEntity3))
								{
									node.Flag = ContainerNode.WorkFlag.Remake;
									System.GC.KeepAlive(this);
									return list;
								}
								node.Movement.Set(partsAlignmentInfo2);
							}
							// When an earlier step already created nodes, the loop stops and node
							// is handed back as againNode, so the wrapper runs another pass on it.
							if (list != null && list.Count != 0)
							{
								againNode = node;
								System.GC.KeepAlive(this);
								return list;
							}
							list = BetweenNodeWithElectricAndCreateJointAndNotch(node, noOrignRoute, routenode0, addRoute, addRouteAngle);
							// When exactly one new node was made and nothing has been moved yet,
							// every other connection whose side vector points the same way as the
							// new node's route is moved onto the new node. Notches are removed,
							// both sides unlinked, the nodes relinked as a branch, and the new
							// node re-placed, trimmed and rebuilt.
							if (list != null && list.Count == 1 && node3 == null)
							{
								ContainerNode betweenRouteNode = GetBetweenRouteNode(node, list[0]);
								if (betweenRouteNode != null)
								{
									Point vectorOfRouteNodeSide = node.GetVectorOfRouteNodeSide(betweenRouteNode);
									for (int k = 0; k < node.ParentNodeCount + node.BranchNodeCount; k++)
									{
										ContainerNode routeNode = node.GetRouteNode(k);
										if (routeNode == null || ReferenceEquals(routeNode, betweenRouteNode))
										{
											continue;
										}
										Point vectorOfRouteNodeSide2 = node.GetVectorOfRouteNodeSide(node.GetRouteNode(k));
										if (vectorOfRouteNodeSide2.IsSameDirection(vectorOfRouteNodeSide))
										{
											PartsSubSet partsSubSet3 = null;
											RemoveNotch(node);
											RemoveNotch(list[0]);
											node.RemoveOfNodeSide(routeNode);
											routeNode.RemoveOfNodeSide(node);
											// A route node without a parent takes the new node as
											// its parent. Otherwise the new node is added as its
											// branch.
											if (routeNode.Parent == null)
											{
												list[0].AddBranch(routeNode);
											}
											else
											{
												routeNode.AddBranch(list[0]);
											}
											SetOrignPoint(list[0]);
											TrimNode(list[0]);
											// RemakeUnconditional is held during the joint rebuild
											// and replaced by Remake afterwards.
											list[0].Flag = ContainerNode.WorkFlag.RemakeUnconditional;
											partsSubSet3 = FindPartsSubSet(list[0], partsSubSet3);
											CreateJointAndNotch(list[0], partsSubSet3, 0u, null);
											list[0].Flag = ContainerNode.WorkFlag.Remake;
											node3 = routeNode;
											againNode = list[0];
										}
									}
								}
							}
						}
					}
				}
			}
			// Fallback: no created nodes means node's own joint is rebuilt.
			if (list == null || list.Count == 0)
			{
				CreateJointAndNotch(node, null, 0u, null);
				node.Flag = ContainerNode.WorkFlag.Remake;
			}
			System.GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Runs the main overload, then reruns it on each returned againNode while that pass
		/// creates nodes. Results are appended in pass order. An empty pass or a null againNode
		/// ends the loop.
		/// </summary>
		private List<ContainerNode> ReplaceOrignPointAndRecoverRouteToNode(ContainerNode node, PointArray points, Point drop, Viewport viewport, bool addRoute, double addRouteAngle, bool lockedFlange)
		{
			ContainerNode node2 = null;
			List<ContainerNode> list = ReplaceOrignPointAndRecoverRouteToNode(node, points, drop, viewport, addRoute, addRouteAngle, lockedFlange, ref node2);
			if (node2 != null)
			{
				ContainerNode node3;
				do
				{
					node3 = null;
					List<ContainerNode> passNodes = ReplaceOrignPointAndRecoverRouteToNode(node2, points, drop, viewport, addRoute, addRouteAngle, lockedFlange, ref node3);
					if (passNodes == null || passNodes.Count == 0)
					{
						break;
					}
					list.AddRange(passNodes);
					node2 = node3;
				}
				while (node3 != null);
			}
			System.GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Returns an empty list when either node is null or the port number does not match the
		/// shape type. Otherwise the other-side chain from nextnode is returned as is. It is
		/// emptied when its last node is not a route.
		/// </summary>
		private List<ContainerNode> GetRouteListForShapeTypeMatchNo(ContainerNode node, ContainerNode nextnode, int portNo)
		{
			List<ContainerNode> list = new List<ContainerNode>();
			if (node != null && nextnode != null)
			{
				if (!node.IsMatchPortNoForShapeType((short)portNo))
				{
					System.GC.KeepAlive(this);
					return list;
				}
				List<ContainerNode> otherSideNodes = nextnode.GetNodesToRouteNodeOfOtherNodeSide(node);
				if (otherSideNodes != null && otherSideNodes.Count > 1 && !otherSideNodes[otherSideNodes.Count - 1].Movement.IsRoute())
				{
					otherSideNodes.Clear();
				}
				System.GC.KeepAlive(this);
				return otherSideNodes;
			}
			return list;
		}

		/// <summary>
		/// Maps orignPoint to a point on line0 through an interpolation parameter, then evaluates
		/// it on line0 so the result is in model space.
		/// </summary>
		private Point GetOnLinePointForViewport(Point orignPoint, Line line0, Viewport viewport)
		{
			double interpolater;
			if (line0.IsOnLine(orignPoint))
			{
				System.GC.KeepAlive(this);
				return orignPoint;
			}
			if (viewport == null)
			{
				// A line whose ends coincide in XY, such as (0,0,0) to (0,0,10), has no usable XY
				// direction, so a 3D projection is used instead.
				if (line0.S.IsNearXY(line0.E))
				{
					Point point = line0.Project(orignPoint);
					interpolater = line0.GetProjectInterpolater(point);
				}
				else
				{
					interpolater = line0.GetProjectInterpolaterXY(orignPoint);
				}
			}
			else
			{
				// With a viewport, the parameter comes from the paper-space projection of the line
				// and the point, so the choice follows what the view shows.
				Point point2 = viewport.PointToPaper(line0.E);
				Point point3 = viewport.PointToPaper(line0.S);
				Line line2 = new Line(point3, point2);
				Point point4 = viewport.PointToPaper(orignPoint);
				if (line2.S.IsNearXY(line2.E))
				{
					Point point = line0.Project(orignPoint);
					interpolater = line0.GetProjectInterpolater(point);
				}
				else
				{
					interpolater = line2.GetProjectInterpolaterXY(point4);
				}
			}
			Point result = line0.Lerp(interpolater);
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Needs at least two nodes, and otherwise returns false leaving line and vector unchanged.
		/// The last node's upper vector line is used when it is a branch of the second-last node,
		/// and its lower one otherwise. parent=true reverses the result by negating the upper
		/// vector or swapping the lower line.
		/// </summary>
		private bool GetLineAndVectorForRoute(List<ContainerNode> routenode, bool parent, ref Line line, ref Point vector)
		{
			if (routenode != null && routenode.Count > 1)
			{
				if (parent)
				{
					int index3 = routenode.Count - 2;
					int index2 = routenode.Count - 1;
					if (routenode[index2].IsBranch(routenode[index3]))
					{
						line = routenode[routenode.Count - 1].Movement.GetUpperVectorLine();
						vector = -routenode[routenode.Count - 1].Movement.UpperVector;
					}
					else
					{
						line = routenode[routenode.Count - 1].Movement.GetLowerVectorLine();
						line.Swap();
						vector = routenode[routenode.Count - 1].Movement.LowerVector;
					}
				}
				else
				{
					int secondLastIndex = routenode.Count - 2;
					int lastIndex = routenode.Count - 1;
					if (routenode[lastIndex].IsBranch(routenode[secondLastIndex]))
					{
						line = routenode[routenode.Count - 1].Movement.GetUpperVectorLine();
						vector = routenode[routenode.Count - 1].Movement.UpperVector;
					}
					else
					{
						line = routenode[routenode.Count - 1].Movement.GetLowerVectorLine();
						vector = routenode[routenode.Count - 1].Movement.LowerVector;
					}
				}
				System.GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// When a between node is created, node and the new node both get their joints rebuilt and
		/// end flagged Remake. node carries RemakeShape while its joint is built.
		/// </summary>
		private List<ContainerNode> BetweenNodeAndCreateJointAndNotch(ContainerNode node, List<ContainerNode> routenode, List<ContainerNode> onlineroutenode)
		{
			List<ContainerNode> list = new List<ContainerNode>();
			ContainerNode containerNode = BetweenNode(node, routenode, onlineroutenode);
			if (containerNode != null)
			{
				list.Add(containerNode);
				node.Flag = ContainerNode.WorkFlag.RemakeShape;
				PartsSubSet fittingPartsSubSet = null;
				fittingPartsSubSet = FindPartsSubSet(node, fittingPartsSubSet);
				CreateJointAndNotch(node, fittingPartsSubSet, 0u, null);
				node.Flag = ContainerNode.WorkFlag.Remake;
				fittingPartsSubSet = FindPartsSubSet(containerNode, fittingPartsSubSet);
				CreateJointAndNotch(containerNode, fittingPartsSubSet, 0u, null);
				containerNode.Flag = ContainerNode.WorkFlag.Remake;
			}
			System.GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Rebuilds joints only for created junction nodes that are not routes. The list from
		/// BetweenNodeJunction is returned as is, so callers test it for null.
		/// </summary>
		private List<ContainerNode> BetweenNodeAndCreateJointAndNotch(ContainerNode node, double addRouteAngle)
		{
			List<ContainerNode> list = BetweenNodeJunction(node, addRouteAngle);
			PartsSubSet fittingPartsSubSet = null;
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (!list[i].Movement.IsRoute())
					{
						fittingPartsSubSet = FindPartsSubSet(list[i], fittingPartsSubSet);
						CreateJointAndNotch(list[i], fittingPartsSubSet, 0u, null);
						list[i].Flag = ContainerNode.WorkFlag.Remake;
					}
				}
			}
			System.GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Inserts a between node joining the straight route to node, optionally adds an electrical
		/// node, and may rotate the between route toward a target angle before rebuilding joints.
		/// </summary>
		private List<ContainerNode> BetweenNodeWithElectricAndCreateJointAndNotch(ContainerNode node, List<ContainerNode> routenode0, List<ContainerNode> straightroutenode, List<ContainerNode> maxroutenode, bool addRoute, double addRouteAngle, bool ductFlag, Point branchVector, ValleLia.Entities.FacilityItems.ChainedItem item0, ValleLia.Entities.FacilityItems.ChainedItem item1, bool lockedFlange)
		{
			List<ContainerNode> list = new List<ContainerNode>();
			List<ContainerNode> onLineRoute = new List<ContainerNode>();
			// When the longest route has two or more nodes, a route along branchVector is sought.
			// The straight route's end is trimmed to where it crosses that route's lower vector
			// line.
			if (maxroutenode.Count > 1)
			{
				Point targetVector = branchVector.UnitVector();
				onLineRoute = FindOnLineRoute(node, targetVector);
				if (onLineRoute.Count > 1)
				{
					Line line = onLineRoute[onLineRoute.Count - 1].Movement.GetLowerVectorLine();
					Line result = default(Line);
					if (GetRouteCrossPoint(straightroutenode[straightroutenode.Count - 1].Movement.GetLowerVectorLine(), line, ref result))
					{
						int lastIndex = straightroutenode.Count - 1;
						int secondLastIndex = straightroutenode.Count - 2;
						TrimNode(straightroutenode[lastIndex], straightroutenode[secondLastIndex], result.S);
					}
				}
			}
			ContainerNode containerNode = BetweenNode(node, straightroutenode, onLineRoute, ductFlag);
			ContainerNode betweenRouteNode = GetBetweenRouteNode(node, containerNode);
			// Nothing is added unless both the new node and the route node between it and node
			// exist.
			if (containerNode != null && betweenRouteNode != null)
			{
				if (betweenRouteNode.WorkID != 0)
				{
					containerNode.WorkID = betweenRouteNode.WorkID;
				}
				list.Add(containerNode);
				// With addRoute and an angle other than 180, the angle is kept, but angles above
				// 80 or near zero turn off the rotation (60 keeps it, 90 does not). Otherwise the
				// target is 45, or 90 for cardboard or busduct sizes.
				bool ductFlag2 = true;
				double targetAngle = addRouteAngle;
				if (addRoute && addRouteAngle != 180.0)
				{
					if (addRouteAngle > 80.0 || Calc.IsNearZero(addRouteAngle))
					{
						ductFlag2 = false;
					}
				}
				else if (!item0.Size.IsRectCardboardDuctCategory() && !item1.Size.IsRectCardboardDuctCategory() && !item0.Size.IsPolygonCardboardDuctCategory() && !item1.Size.IsPolygonCardboardDuctCategory() && !item0.Size.IsElBusductCategory() && !item1.Size.IsElBusductCategory())
				{
					targetAngle = 45.0;
				}
				else
				{
					targetAngle = 90.0;
				}
				node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
				// Electrical rectangular duct: an extra electrical node is placed on one side,
				// chosen by whether the new node has two connections. Inserting at index 0 puts
				// the electrical node, then its route node, ahead of the between node.
				if (ductFlag2 && ((item0.Size.IsElCategory() && item0.Size.IsRectDuctType()) || (item1.Size.IsElCategory() && item1.Size.IsRectDuctType())))
				{
					if (maxroutenode.Count > 1)
					{
						if (containerNode.ParentNodeCount + containerNode.BranchNodeCount != 2)
						{
							ContainerNode elNode = ElBetweenNode(containerNode, node, routenode0[routenode0.Count - 1], item0.Size.Category);
							if (elNode != null)
							{
								ContainerNode betweenRouteNode2 = GetBetweenRouteNode(elNode, containerNode);
								if (betweenRouteNode2 != null)
								{
									list.Insert(0, betweenRouteNode2);
								}
								ductFlag2 = false;
								list.Insert(0, elNode);
							}
						}
						else
						{
							ContainerNode elNode2 = ElBetweenNode(node, containerNode, straightroutenode[straightroutenode.Count - 1], item0.Size.Category);
							if (elNode2 != null)
							{
								ContainerNode betweenRouteNode3 = GetBetweenRouteNode(elNode2, node);
								if (betweenRouteNode3 != null)
								{
									list.Insert(0, betweenRouteNode3);
								}
								ductFlag2 = false;
								list.Insert(0, elNode2);
							}
						}
					}
				}
				// Rotation applies only when both nodes have two connections. empty is a movement
				// vector: XVector forces the rotation for add-route, otherwise SetBackNode's
				// result is used, and a near-zero vector skips it.
				if (node.ParentNodeCount + node.BranchNodeCount == 2 && containerNode.ParentNodeCount + containerNode.BranchNodeCount == 2 && ductFlag2)
				{
					Point empty = Point.Empty;
					if (addRoute && addRouteAngle != 180.0)
					{
						empty = Point.XVector;
					}
					else
					{
						PartsSubSet fittingPartsSubSet = null;
						fittingPartsSubSet = FindPartsSubSet(node, fittingPartsSubSet);
						CreateJointAndNotch(node, fittingPartsSubSet, 0u, null);
						fittingPartsSubSet = FindPartsSubSet(containerNode, fittingPartsSubSet);
						CreateJointAndNotch(containerNode, fittingPartsSubSet, 0u, null);
						empty = SetBackNode(betweenRouteNode, node, base.CurrentViewport);
					}
					if (!empty.IsNear())
					{
						List<ContainerNode> fixedRoute = routenode0;
						List<ContainerNode> otherRoute = straightroutenode;
						ContainerNode containerNode2 = containerNode;
						// The roles swap when routenode0's end is moving for remake but the
						// straight route's end is not. The straight route then stays fixed and
						// node is re-placed instead.
						if (routenode0[routenode0.Count - 1].IsOnRemakeMove() && !straightroutenode[straightroutenode.Count - 1].IsOnRemakeMove())
						{
							fixedRoute = straightroutenode;
							otherRoute = routenode0;
							containerNode2 = node;
						}
						Point point4 = default(Point);
						if (betweenRouteNode.IsRouteParentSide(containerNode2))
						{
							point4 = betweenRouteNode.Movement.Vector;
						}
						else
						{
							point4 = -betweenRouteNode.Movement.Vector;
						}
						Point point5 = default(Point);
						if (otherRoute[otherRoute.Count - 1].IsRouteParentSide(containerNode2))
						{
							point5 = otherRoute[otherRoute.Count - 1].Movement.Vector;
						}
						else
						{
							point5 = -otherRoute[otherRoute.Count - 1].Movement.Vector;
						}
						// The rotation axis is normal to both route directions, and the angle is
						// 90 minus the target. A target of 45 gives a 45° turn, a target of 90
						// gives none. Identity is used when the turned vector is already parallel
						// to the other route.
						Point v = Point.Cross(-point4, point5);
						Point p = v.UnitVector();
						Matrix mat = Matrix.RotationV(p, 90.0 - targetAngle);
						Point point6 = point4 * mat;
						if (point5.IsParallel(point6))
						{
							mat = Matrix.Identity;
						}
						Line line3 = betweenRouteNode.Movement.GetLine();
						Line line4 = fixedRoute[fixedRoute.Count - 1].Movement.GetLine();
						Line line5 = fixedRoute[fixedRoute.Count - 1].Movement.GetLine();
						// line3 is swapped when its start lies farther than its end from the fixed
						// route's line.
						if (line4.Distance(line3.S) > line5.Distance(line3.E))
						{
							line3.Swap();
						}
						// The between route is moved to the origin, rotated, and moved back, so it
						// turns about line3.S.
						Point v2 = -line3.S;
						betweenRouteNode.Movement.Move(v2);
						betweenRouteNode.Movement.Rotate(mat);
						betweenRouteNode.Movement.Move(line3.S);
						SetOrignPoint(containerNode2);
						TrimNode(containerNode2);
					}
				}
				// One created node means no electrical node was added. Both joints are rebuilt
				// here, then the locked-flange move and, for a plain drop or a 180° route, the
				// set-back.
				if (list.Count == 1)
				{
					PartsSubSet fittingPartsSubSet = null;
					fittingPartsSubSet = FindPartsSubSet(node, fittingPartsSubSet);
					CreateJointAndNotch(node, fittingPartsSubSet, 0u, null);
					node.Flag = ContainerNode.WorkFlag.Remake;
					fittingPartsSubSet = FindPartsSubSet(containerNode, fittingPartsSubSet);
					CreateJointAndNotch(containerNode, fittingPartsSubSet, 0u, null);
					containerNode.Flag = ContainerNode.WorkFlag.Remake;
					if (node.ParentNodeCount + node.BranchNodeCount == 2 && containerNode.ParentNodeCount + containerNode.BranchNodeCount == 2 && lockedFlange)
					{
						int straightLastIndex = straightroutenode.Count - 1;
						int routeLastIndex = routenode0.Count - 1;
						LockedFlangeMove(node, routenode0[routeLastIndex], containerNode, straightroutenode[straightLastIndex]);
					}
					if (!addRoute || addRouteAngle == 180.0)
					{
						int straightLastIndex = straightroutenode.Count - 1;
						int routeLastIndex = routenode0.Count - 1;
						SetBackNodeAndMove(node, routenode0[routeLastIndex], containerNode, straightroutenode[straightLastIndex]);
					}
				}
			}
			System.GC.KeepAlive(this);
			return list;
		}
	}
}
