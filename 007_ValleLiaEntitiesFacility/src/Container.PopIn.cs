/*
 * Attaches a set of edge nodes to the routes of a bent node chain that starts from a connect route
 * node, optionally absorbing a second container in the process. PopInContainer first checks that
 * every edge node may join the chain. With a viewport, it can nudge each edge node's origin by a
 * spot-and-notch length so that it lands on a chain route. It then walks the chain, using
 * PopInContainer_FindOnLineEdgeNode to pick the nearest edge node for each route, and connects it
 * either to the route's end node or to a point along the route. Connections are paired through
 * pending state so that the chain nodes between two connections can be deleted and the container
 * split. This instance is backed up once, before its first change, and parts are recreated only if
 * something was attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		[return: MarshalAs(UnmanagedType.U1)]
		public bool PopInContainer(uint connectRouteEntityID, Container container, List<ContainerNode> edgeNodes, ValleLia.Drawing.Viewport viewport, SettingsProvider parameters, DbEntities sizeChengeRouteEntities)
		{
			// Becomes true on the first attachment; it guards the single base.Backup() and decides
			// both the final CreateParts call and the return value.
			bool isBackedUp = false;
			Container container2 = null;
			List<uint> list = new List<uint>();
			// A different container is remembered in container2 and its module IDs in list;
			// container2 is cleared once it is deleted after the first attachment, so later
			// iterations neither resize nor back it up.
			if (base.ID != container.ID)
			{
				container2 = container;
				list = container.GetModuleIDs();
			}
			// The chain starts from the node with the given route entity ID; if no such node
			// exists, nothing is attached and false is returned.
			ContainerNode node = GetNode(connectRouteEntityID);
			if (node == null)
			{
				return false;
			}
			// All-or-nothing precondition: if a single edge node cannot be joined as a wedge to
			// the start node, the call returns false before anything has been backed up or
			// changed.
			for (int edgeIndex = 0; edgeIndex < edgeNodes.Count; edgeIndex++)
			{
				if (!CanConnectWedgeNodeByPopInContainer(node, edgeNodes[edgeIndex]))
				{
					return false;
				}
			}
			// A chain with fewer than three nodes cannot have a route that is neither first nor
			// last, and PopInContainer_FindOnLineEdgeNode only accepts those, so the call fails
			// early.
			List<ContainerNode> nodes_BentnessNode = node.GetNodes_BentnessNode();
			if (nodes_BentnessNode == null || nodes_BentnessNode.Count < 3)
			{
				GC.KeepAlive(this);
				return false;
			}
			// With a viewport, each edge node that is not already on a chain route may get its
			// origin adjusted before matching. Ducts and electric items other than pipes and cable
			// pipes supply a chained item for the overlap test.
			if (viewport != null)
			{
				for (int edgeIndex = 0; edgeIndex < edgeNodes.Count; edgeIndex++)
				{
					ContainerNode edgeNode = edgeNodes[edgeIndex];
					if (nodes_BentnessNode.Contains(edgeNode.GetRouteNode(0)))
					{
						continue;
					}
					FacilityEntity facilityEntity = FindFacilityEntity(edgeNode.GetRouteNode(0));
					if (facilityEntity == null)
					{
						continue;
					}
					ChainedItem chainedItem = null;
					if (facilityEntity.IsDuct() || (facilityEntity.IsElectric() && !facilityEntity.IsElPipe() && !facilityEntity.IsElCablePipe()))
					{
						chainedItem = facilityEntity.GetChainedItem(1);
					}
					// A zero spot-and-notch length means there is nothing to shift, so this edge
					// node keeps its origin.
					double addLengthbySoptAndNotch = GetAddLengthbySoptAndNotch(edgeNode, facilityEntity, viewport);
					if (addLengthbySoptAndNotch == 0.0)
					{
						continue;
					}
					ValleLia.Math.Point orignPoint = edgeNode.Movement.OrignPoint;
					for (int bentnessIndex = 0; bentnessIndex < nodes_BentnessNode.Count; bentnessIndex++)
					{
						ContainerNode bentnessNode = nodes_BentnessNode[bentnessIndex];
						if (!bentnessNode.IsRoute())
						{
							continue;
						}
						ValleLia.Math.Point point = default(ValleLia.Math.Point);
						double onLineInterpolaterByPopIn = GetOnLineInterpolaterByPopIn(orignPoint, bentnessNode, viewport, ref point);
						// An interpolater between 0 and 1 means the origin projects onto the route
						// segment itself. The edge node is then reset to its own origin, and the
						// scan over routes stops, if the routes are parallel with overlapping
						// chained items or if the origin already lies near the projection.
						if (onLineInterpolaterByPopIn >= 0.0 && onLineInterpolaterByPopIn <= 1.0)
						{
							ValleLia.Math.Point vector = bentnessNode.Movement.Vector;
							ValleLia.Math.Point routeVector = edgeNode.GetRouteNode(0).Movement.Vector;
							if (routeVector.IsParallel(vector) && chainedItem != null)
							{
								FacilityEntity bentnessEntity = FindFacilityEntity(bentnessNode);
								if (bentnessEntity != null)
								{
									ChainedItem bentnessChainedItem = bentnessEntity.GetChainedItem(1);
									if (bentnessChainedItem != null && bentnessChainedItem.IsLapOver_Part(chainedItem, 0.0))
									{
										container.Backup();
										edgeNode.Movement.Set(orignPoint);
										break;
									}
								}
							}
							else if (orignPoint.IsNear(point))
							{
								container.Backup();
								edgeNode.Movement.Set(orignPoint);
								break;
							}
						}
						// The trial point is pulled back against the edge node's side vector by
						// the added length. For example, a side vector of (1,0,0) and a length of
						// 50 give an offset of (-50,0,0), so the point moves 50 units back.
						ValleLia.Math.Point offset = -edgeNode.GetVectorOfNodeSide(edgeNode.get_Node(0)) * addLengthbySoptAndNotch;
						ValleLia.Math.Point movedPoint = orignPoint + offset;
						onLineInterpolaterByPopIn = GetOnLineInterpolaterByPopIn(movedPoint, bentnessNode, viewport, ref point);
						if (onLineInterpolaterByPopIn >= 0.0 && onLineInterpolaterByPopIn <= 1.0)
						{
							// The moved point and its projection are both converted by the
							// viewport transform, and they are compared only in X and Y, so the
							// match holds on screen and depth is ignored.
							ValleLia.Math.Matrix transformMatrix = viewport.TransformMatrix;
							ValleLia.Math.Point movedViewPoint = movedPoint * transformMatrix;
							transformMatrix = viewport.TransformMatrix;
							ValleLia.Math.Point onLineViewPoint = point * transformMatrix;
							if (onLineViewPoint.IsNearXY(movedViewPoint))
							{
								container.Backup();
								edgeNode.Movement.Set(movedPoint);
							}
						}
					}
				}
			}
			// The pending values hold the first connection of a pair (node, its edge route, the
			// next chain route and an optional other route) until a second connection arrives to
			// be paired with it.
			ContainerNode pendingNode = null;
			ContainerNode pendingRoute = null;
			ContainerNode pendingNextRoute = null;
			ContainerNode pendingOtherRoute = null;
			// The bound is re-read on every pass because the loop can insert nodes into the chain,
			// and it can step i back to revisit the same route.
			for (int i = 0; i < nodes_BentnessNode.Count; i++)
			{
				ContainerNode edgeNode = null;
				ContainerNode mainEdgeNode = null;
				ValleLia.Math.Point onLinePoint = default(ValleLia.Math.Point);
				if (!PopInContainer_FindOnLineEdgeNode(nodes_BentnessNode, i, edgeNodes, viewport, ref edgeNode, ref mainEdgeNode, ref onLinePoint))
				{
					continue;
				}
				ContainerNode bentnessNode = nodes_BentnessNode[i];
				PartsSubSet partsSubSet = base.FindEntity(bentnessNode.PartsSubSetID) as PartsSubSet;
				PartsSubSet partsSubSet2 = base.FindEntity(edgeNode.PartsSubSetID) as PartsSubSet;
				ContainerNode edgeRoute = edgeNode.GetRouteNode(0);
				if (edgeRoute == null)
				{
					continue;
				}
				ContainerNode mainNodeOfOtherMainNodeSide = edgeRoute.GetMainNodeOfOtherMainNodeSide(edgeNode);
				if (mainNodeOfOtherMainNodeSide == null)
				{
					continue;
				}
				// A non-null mainEdgeNode means the chosen edge node projects exactly onto one end
				// of the route, so the edge node will connect to that end node and not into the
				// middle of the route.
				if (mainEdgeNode != null)
				{
					bool isMainEdgeModule = IsModuleNodeAndRouteNode(mainEdgeNode);
					if (!isMainEdgeModule)
					{
						// An unnumbered main edge node with a single connection next to a
						// non-display-primitive entity takes its module status from the branching
						// node beyond it. An unnumbered branching node is stepped over once.
						if (mainEdgeNode.ParentNodeCount + mainEdgeNode.BranchNodeCount == 1 && mainEdgeNode.ID == 0u && mainEdgeNode.get_Node(0) != null)
						{
							FacilityEntity mainEdgeEntity = FindFacilityEntity(mainEdgeNode.get_Node(0));
							if (mainEdgeEntity != null && !mainEdgeEntity.IsDisplayPrimitive())
							{
								ContainerNode branchingNode = mainEdgeNode.get_Node(0).GetNodeToBranchingNodeOfOtherNodeSide(mainEdgeNode);
								if (branchingNode != null)
								{
									if (branchingNode.ID == 0u)
									{
										branchingNode = branchingNode.GetNodeToBranchingNodeOfOtherNodeSide(mainEdgeNode.get_Node(0));
									}
									if (branchingNode != null && branchingNode.ID != 0u)
									{
										isMainEdgeModule = IsModuleNode(branchingNode);
									}
								}
							}
						}
					}
					bool isEdgeModule = IsModuleNodeAndRouteNode(edgeNode);
					// When either side is a module, joining requires a single-connection main edge
					// node and side vectors that are parallel and point the same way. If both
					// sides are modules, both must also be notches, and either a resize with
					// another container is pending or the route sizes are equal.
					if (isMainEdgeModule || isEdgeModule)
					{
						if (mainEdgeNode.ParentNodeCount + mainEdgeNode.BranchNodeCount != 1)
						{
							continue;
						}
						ValleLia.Math.Point vectorOfNodeSide = mainEdgeNode.GetVectorOfNodeSide(mainEdgeNode.get_Node(0));
						ValleLia.Math.Point vectorOfNodeSide2 = edgeNode.GetVectorOfNodeSide(edgeNode.get_Node(0));
						bool sameDirection = false;
						if (!vectorOfNodeSide.IsParallel(vectorOfNodeSide2, ref sameDirection) || !sameDirection || (isMainEdgeModule == isEdgeModule && (!edgeNode.Movement.IsNotch() || !mainEdgeNode.Movement.IsNotch() || ((sizeChengeRouteEntities.Count <= 0 || container2 == null) && !IsEqualsRouteSize(bentnessNode, edgeRoute)))))
						{
							continue;
						}
					}
					// An end that is a wedge node, or that is the far end of the edge node's own
					// route, cannot be used as the join point.
					if (mainEdgeNode.IsWedgeNode() || object.ReferenceEquals(mainNodeOfOtherMainNodeSide, mainEdgeNode))
					{
						continue;
					}
				}
				else
				{
					// Without an end node, a module chain route is skipped. A module edge node is
					// accepted only if it runs parallel to the route, and the pair must still pass
					// the wedge-connection check.
					if (IsModuleNodeAndRouteNode(nodes_BentnessNode[i]))
					{
						continue;
					}
					if (IsModuleNodeAndRouteNode(edgeNode))
					{
						ValleLia.Math.Point edgeVector = edgeNode.Movement.Vector;
						ValleLia.Math.Point bentnessVector = nodes_BentnessNode[i].Movement.Vector;
						if (!bentnessVector.IsParallel(edgeVector))
						{
							continue;
						}
					}
					if (!CanConnectWedgeNodeByPopInContainer(bentnessNode, edgeNode))
					{
						continue;
					}
				}
				// Reaching this point means an attachment will happen, so this container is backed
				// up exactly once, before its first modification.
				if (!isBackedUp)
				{
					base.Backup();
					isBackedUp = true;
				}
				uint layerID = 0u;
				uint purposeID = 0u;
				// When layer or purpose differ, the edge route takes those of the chain route,
				// after the other container has been backed up.
				if (IsDifferLayerIDAndPurposeID(bentnessNode, edgeRoute, ref layerID, ref purposeID))
				{
					if (container2 != null)
					{
						container2.Backup();
					}
					SetEntityLayer(edgeRoute, layerID, purposeID);
				}
				if (sizeChengeRouteEntities.Count > 0 && container2 != null)
				{
					container2.ResizeRoutes_SameSizeAsReferenceRoute(edgeRoute, bentnessNode, edgeNodes, sizeChengeRouteEntities);
				}
				// The other container is deleted at the first attachment. Its module IDs stay in
				// list and are used later by DeleteBetweenNodes.
				if (container2 != null)
				{
					DeleteContainer(container2);
					container2 = null;
				}
				// Removing the edge node from the list stops it from being matched again when the
				// same route is revisited.
				edgeNodes.Remove(edgeNode);
				RecoverSubSetIDByEdgeNode(edgeNode);
				string fullPath = null;
				string shapeType = null;
				ChainedItems chainedItems = null;
				SettingsProvider ductParameter = null;
				string workFullPath = null;
				string workShapeType = null;
				ChainedItems workChainedItems = null;
				GetEntityAttribute(edgeNode, ref fullPath, ref shapeType, ref chainedItems, ref ductParameter);
				// Work attributes are read from numbered edge nodes that are S-shaped and cannot
				// turn, or that are notches. A non-empty workFullPath later marks that these
				// attributes take precedence over the plain ones.
				if (edgeNode.ID != 0u && ((!edgeNode.Movement.CanTurn() && edgeNode.IsShapeS()) || edgeNode.Movement.IsNotch()))
				{
					SettingsProvider workParameter = null;
					GetEntityAttribute(edgeNode, ref workFullPath, ref workShapeType, ref workChainedItems, ref workParameter);
				}
				if (IsPackingEntity(edgeNode) && edgeNode.get_Node(0).ID != 0u && edgeNode.get_Node(0).Movement.IsNotch())
				{
					string notchFullPath = null;
					string notchShapeType = null;
					ChainedItems notchChainedItems = null;
					SettingsProvider notchParameter = null;
					GetEntityAttribute(edgeNode.get_Node(0), ref notchFullPath, ref notchShapeType, ref notchChainedItems, ref notchParameter);
					string separator = "|";
					// The notch node's full path is appended twice with a separator. For example,
					// "A" with notch "N" becomes "A|N|N".
					fullPath = string.Concat(fullPath, string.Concat(string.Concat(string.Concat(separator, notchFullPath), separator), notchFullPath));
				}
				// The edge node is snapped to the end of its route, S on the parent side and E
				// otherwise, to see whether it was sitting away from that end.
				ValleLia.Math.Point originalPoint = edgeNode.Movement.OrignPoint;
				if (edgeRoute.IsParentSide(edgeNode))
				{
					ValleLia.Math.Line line = edgeRoute.Movement.GetLine();
					edgeNode.Movement.Set(line.S);
				}
				else
				{
					ValleLia.Math.Line line2 = edgeRoute.Movement.GetLine();
					edgeNode.Movement.Set(line2.E);
				}
				ValleLia.Math.Point endPoint = edgeNode.Movement.OrignPoint;
				// If the snap moved the node, a route back to the original point is added for
				// work-attributed or module edge nodes. Any other node is restored and trimmed.
				if (!originalPoint.IsNear(endPoint))
				{
					if (!string.IsNullOrEmpty(workFullPath) && !string.IsNullOrEmpty(workShapeType))
					{
						edgeNode.SetWorkFullPath(workFullPath);
						edgeNode.SetWorkShapeType(workShapeType);
						edgeNode.SetWorkChainedItems(workChainedItems);
						workFullPath = null;
						workShapeType = null;
						workChainedItems = null;
						ContainerNode addedNode = AddEdgeNodeRoute(edgeNode, originalPoint);
						if (addedNode != null)
						{
							edgeNode = addedNode;
							edgeRoute = addedNode.GetRouteNode(0);
						}
					}
					else if (IsModuleNodeAndRouteNode(edgeNode))
					{
						workChainedItems = null;
						ContainerNode addedNode = AddEdgeNodeRoute(edgeNode, originalPoint);
						if (addedNode != null)
						{
							edgeNode = addedNode;
							edgeRoute = addedNode.GetRouteNode(0);
						}
					}
					else
					{
						edgeNode.Movement.Set(originalPoint);
						TrimNode(edgeNode);
					}
				}
				else if (string.IsNullOrEmpty(workFullPath) || string.IsNullOrEmpty(workShapeType))
				{
					ContainerNode flangeNode = null;
					ValleLia.Math.Point routeVector = edgeRoute.Movement.Vector;
					if (NonDisplayPipeDeleteByFlange(edgeNode, routeVector, ref flangeNode))
					{
						edgeNode = flangeNode;
						edgeRoute = edgeNode.GetRouteNode(0);
						SettingsProvider flangeParameter = null;
						GetEntityAttribute(edgeNode, ref workFullPath, ref workShapeType, ref workChainedItems, ref flangeParameter);
					}
				}
				ContainerNode connectedNode = null;
				ContainerNode otherRouteNode = null;
				ContainerNode otherRouteBase = null;
				// For a rectangular duct chain route meeting a duct edge at a cut-length end, an
				// unnumbered or B-shaped edge node lying along the route's normal or Y vector
				// drops the end connection, so it joins the route body instead.
				if (mainEdgeNode != null && partsSubSet.IsRectDuct() && partsSubSet2.IsDuct() && IsCutLengthNode(base.Database, mainEdgeNode))
				{
					if (edgeNode.ID == 0u || edgeNode.IsShapeB())
					{
						ValleLia.Math.Point edgeVector = edgeNode.Movement.Vector;
						ValleLia.Math.Point normal = bentnessNode.Movement.Normal;
						ValleLia.Math.Point yVector = bentnessNode.Movement.YVector;
						if (normal.IsParallel(edgeVector) || yVector.IsParallel(edgeNode.Movement.Vector))
						{
							mainEdgeNode = null;
						}
					}
				}
				if (mainEdgeNode != null)
				{
					ContainerNode replacedNode = null;
					ValleLia.Math.Point bentnessVector = bentnessNode.Movement.Vector;
					// First the flange deletion is tried on the end node itself. If that fails, up
					// to two passes look at the chain in each direction, step 1 and then step -1.
					if (NonDisplayPipeDeleteByFlange(mainEdgeNode, bentnessVector, ref replacedNode))
					{
						mainEdgeNode = replacedNode;
					}
					else
					{
						int step = 1;
						for (int pass = 0; pass < 2; pass++)
						{
							if (replacedNode != null)
							{
								break;
							}
							ValleLia.Math.Point currentVector = nodes_BentnessNode[i].Movement.Vector;
							// Each pass tests the adjacent chain node, then searches outward from
							// i+2*step for a route whose follower index is in range. For example,
							// with i=3 the forward pass tests [4] and then starts at [5] and [6];
							// the backward pass tests [2] and then starts at [1] and [0].
							if (NonDisplayPipeDeleteByFlange(nodes_BentnessNode[step + i], currentVector, ref replacedNode))
							{
								mainEdgeNode = replacedNode;
								break;
							}
							int routeIndex = step * 2 + i;
							if (routeIndex >= 0)
							{
								int nextIndex = routeIndex + step;
								while (routeIndex >= 0 && routeIndex < nodes_BentnessNode.Count && !(nodes_BentnessNode[routeIndex].IsRoute() && nextIndex >= 0 && nextIndex < nodes_BentnessNode.Count))
								{
									routeIndex += step;
									nextIndex += step;
								}
								if (routeIndex >= 0 && routeIndex < nodes_BentnessNode.Count)
								{
									replacedNode = null;
									ValleLia.Math.Point routeVector = nodes_BentnessNode[routeIndex].Movement.Vector;
									if (NonDisplayPipeDeleteByFlange(nodes_BentnessNode[nextIndex], routeVector, ref replacedNode))
									{
										mainEdgeNode = replacedNode;
									}
								}
							}
							step = -1;
						}
					}
					// Without a flange replacement, when the next chain node lies on the opposite
					// side of the route from the end node, i is decremented so that the same route
					// is examined again for the remaining edge nodes.
					if (replacedNode == null)
					{
						if (bentnessNode.IsRouteParentSide(mainEdgeNode))
						{
							if (!bentnessNode.IsRouteParentSide(nodes_BentnessNode[i + 1]))
							{
								i--;
							}
						}
						else if (!bentnessNode.IsRouteBranchSide(nodes_BentnessNode[i + 1]))
						{
							i--;
						}
					}
					// Two notches are joined through a new proxy node at the end node's origin.
					// Each side links as a branch in whichever direction its existing parent
					// allows, and each records port number 2.
					if (mainEdgeNode.Movement.IsNotch() && edgeNode.Movement.IsNotch())
					{
						ValleLia.Math.Point mainOrignPoint = mainEdgeNode.Movement.OrignPoint;
						connectedNode = CreateNode(mainEdgeNode.PurposeID, mainEdgeNode.PartsSubSetID, mainOrignPoint);
						ReplaceMovement(connectedNode, "Proxy");
						if (mainEdgeNode.Parent == null)
						{
							connectedNode.AddBranch(mainEdgeNode);
						}
						else
						{
							mainEdgeNode.AddBranch(connectedNode);
						}
						if (mainEdgeNode.IsParent(connectedNode))
						{
							mainEdgeNode.PortNo.Parent = 2;
						}
						else
						{
							mainEdgeNode.PortNo.Branches.Add(2);
						}
						if (edgeNode.Parent == null)
						{
							edgeNode.AddBranch(connectedNode);
						}
						else
						{
							connectedNode.AddBranch(edgeNode);
						}
						if (edgeNode.IsParent(connectedNode))
						{
							edgeNode.PortNo.Parent = 2;
						}
						else
						{
							edgeNode.PortNo.Branches.Add(2);
						}
					}
					else
					{
						// End nodes are otherwise joined directly. If the result is a route,
						// connectedNode moves to that route's end opposite the edge node, and work
						// attributes are dropped so that the edge node's plain attributes apply.
						if (string.IsNullOrEmpty(workFullPath) && mainEdgeNode.ID != 0u && ((!mainEdgeNode.Movement.CanTurn() && mainEdgeNode.IsShapeS()) || mainEdgeNode.Movement.IsNotch()))
						{
							SettingsProvider mainParameter = null;
							GetEntityAttribute(mainEdgeNode, ref workFullPath, ref workShapeType, ref workChainedItems, ref mainParameter);
						}
						ValleLia.Math.Point edgeOrignPoint = edgeNode.Movement.OrignPoint;
						ValleLia.Math.Point mainOrignPoint = mainEdgeNode.Movement.OrignPoint;
						connectedNode = ConnectNodeToNode(mainEdgeNode, mainOrignPoint, edgeNode, edgeOrignPoint);
						if (connectedNode.IsRoute())
						{
							if (object.ReferenceEquals(connectedNode.GetMainNodeOfParentSide(), edgeNode))
							{
								connectedNode = connectedNode.GetMainNodeOfBranchSide();
							}
							else
							{
								connectedNode = connectedNode.GetMainNodeOfParentSide();
							}
							workFullPath = null;
							workShapeType = null;
							workChainedItems = null;
						}
						else
						{
							PopInContainer_AdjustmentDuctParts(partsSubSet, partsSubSet2, connectedNode, ref fullPath, shapeType, ductParameter);
						}
					}
				}
				else
				{
					ContainerNode connectEdgeNode = edgeNode;
					ContainerNode connectEdgeRoute = edgeRoute;
					ValleLia.Math.Point edgeOrignPoint = edgeNode.Movement.OrignPoint;
					// When the on-line point is off the edge node's origin, a vertical pipe may be
					// added from the origin to the matching point on the edge route, and that new
					// node and its route then make the connection.
					if (!onLinePoint.IsNear(edgeOrignPoint))
					{
						FacilityEntity bentnessEntity = FindFacilityEntity(bentnessNode);
						FacilityEntity routeEntity = FindFacilityEntity(connectEdgeRoute);
						if (connectEdgeNode.ID == 0u || !connectEdgeNode.IsShapeB() || bentnessEntity == null || bentnessEntity.IsRectMetalDuct())
						{
							ValleLia.Math.Point orignPoint = edgeNode.Movement.OrignPoint;
							if (IsNecessaryVerticalPipe(bentnessEntity, routeEntity, orignPoint))
							{
								ValleLia.Math.Point routeOnLinePoint = connectEdgeRoute.Movement.GetOnLinePoint(onLinePoint);
								ValleLia.Math.Point orignPoint2 = edgeNode.Movement.OrignPoint;
								ContainerNode verticalNode = AddEdgeNodeRoute(edgeNode, orignPoint2, routeOnLinePoint, false, (ValleLia.Entities.FacilityItems.Size)null);
								if (verticalNode != null)
								{
									connectEdgeNode = verticalNode;
									connectEdgeRoute = verticalNode.GetRouteNode(0);
								}
							}
						}
					}
					ValleLia.Math.Point vector = connectEdgeNode.Movement.Vector;
					ValleLia.Math.Point yVector = connectEdgeNode.Movement.YVector;
					ValleLia.Math.Point connectOrignPoint = connectEdgeNode.Movement.OrignPoint;
					// Connecting into a route splits it at onLinePoint. A route result is resolved
					// to its end opposite the edge node; a wedge result is trimmed and reoriented
					// using the edge node's vector and Y vector, which are captured beforehand.
					connectedNode = ConnectNodeToRoute(bentnessNode, onLinePoint, connectEdgeNode, connectOrignPoint, true);
					if (connectedNode.IsRoute())
					{
						if (object.ReferenceEquals(connectedNode.GetMainNodeOfParentSide(), connectEdgeNode))
						{
							connectedNode = connectedNode.GetMainNodeOfBranchSide();
						}
						else
						{
							connectedNode = connectedNode.GetMainNodeOfParentSide();
						}
						workFullPath = null;
						workShapeType = null;
						workChainedItems = null;
					}
					else if (connectedNode.IsWedgeNode())
					{
						PopInContainer_TrimWedgeEdgeRoute(connectedNode);
						PopInContainer_RevrseWedgeNode(connectedNode, vector, yVector);
					}
					PopInContainer_AdjustmentDuctParts(partsSubSet, partsSubSet2, connectedNode, ref fullPath, shapeType, ductParameter);
					ValleLia.Math.Point connectRouteVector = connectEdgeRoute.Movement.Vector;
					ValleLia.Math.Point bentnessVector = bentnessNode.Movement.Vector;
					// If the chain route and the connecting route are not parallel, the connected
					// entity is deleted and flagged to be remade unconditionally.
					if (!bentnessVector.IsParallel(connectRouteVector))
					{
						DeleteEntity(connectedNode);
						connectedNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
					}
					ContainerNode[] excludeNodes = new ContainerNode[2]
					{
						bentnessNode,
						connectEdgeRoute
					};
					// A single route at the new node, other than the chain route and the edge
					// route, is kept as the other route so that it can be removed later as a
					// single line.
					List<ContainerNode> otherRoutes = GetRouteNode_OtherRouteNodes(connectedNode, excludeNodes);
					if (otherRoutes != null && otherRoutes.Count == 1)
					{
						otherRouteNode = otherRoutes[0];
						otherRouteBase = bentnessNode;
					}
					int nextBentnessIndex = i + 1;
					// The new node and the node between it and the next chain node are inserted
					// after i, in the order connectedNode then betweenNode, so the walk continues
					// through them. If the between node is the chain route itself, i is
					// decremented instead.
					ContainerNode betweenNode = GetBetweenRouteNode(connectedNode, nodes_BentnessNode[nextBentnessIndex]);
					if (betweenNode != null)
					{
						if (object.ReferenceEquals(betweenNode, bentnessNode))
						{
							i--;
						}
						else
						{
							nodes_BentnessNode.Insert(nextBentnessIndex, betweenNode);
							nodes_BentnessNode.Insert(nextBentnessIndex, connectedNode);
						}
					}
				}
				// A connected node without a work path takes the work attributes, falling back to
				// the edge node's own path, shape and chained items, and it copies the edge node's
				// parts alignment.
				if (connectedNode != null && connectedNode.WorkFullPath.Count == 0)
				{
					if (string.IsNullOrEmpty(workFullPath) || string.IsNullOrEmpty(workShapeType))
					{
						workFullPath = fullPath;
						workShapeType = shapeType;
						workChainedItems = chainedItems;
					}
					if (!string.IsNullOrEmpty(workFullPath) && !string.IsNullOrEmpty(workShapeType))
					{
						connectedNode.SetWorkFullPath(workFullPath);
						connectedNode.SetWorkShapeType(workShapeType);
						if (workChainedItems != null)
						{
							connectedNode.SetWorkChainedItems(workChainedItems);
						}
						if (ductParameter != null)
						{
							connectedNode.WorkDuctParameter = ductParameter;
						}
						PartsAlignmentInfo partsAlignmentInfo = edgeNode.Movement.PartsAlignmentInfo;
						connectedNode.Movement.Set(partsAlignmentInfo);
					}
				}
				// The next chain route is searched forward for the first connection of a pair and
				// backward from i+1 for the second. Only routes that are neither first nor last in
				// the chain are accepted.
				ContainerNode nextRoute = null;
				if (pendingNode == null)
				{
					for (int searchIndex = i + 1; searchIndex < nodes_BentnessNode.Count; searchIndex++)
					{
						if (nodes_BentnessNode[searchIndex].IsRoute() && searchIndex >= 1 && searchIndex <= nodes_BentnessNode.Count - 2)
						{
							nextRoute = nodes_BentnessNode[searchIndex];
							break;
						}
					}
				}
				else
				{
					for (int searchIndex = i + 1; searchIndex >= 0; searchIndex--)
					{
						if (nodes_BentnessNode[searchIndex].IsRoute() && searchIndex >= 1 && searchIndex <= nodes_BentnessNode.Count - 2)
						{
							nextRoute = nodes_BentnessNode[searchIndex];
							break;
						}
					}
				}
				// If the other route is the next route itself, the chain route is used as the
				// other route instead.
				if (otherRouteNode != null && object.ReferenceEquals(nextRoute, otherRouteNode))
				{
					otherRouteNode = otherRouteBase;
				}
				if (pendingNode == null)
				{
					pendingNode = connectedNode;
					pendingRoute = edgeRoute;
					pendingNextRoute = nextRoute;
					pendingOtherRoute = otherRouteNode;
				}
				else if (pendingNextRoute != null && connectedNode != null && pendingRoute != null)
				{
					ContainerNode pendingOverLap = pendingNode.GetOverLapRouteNode(pendingRoute.ID);
					ContainerNode overLap = connectedNode.GetOverLapRouteNode(edgeRoute.ID);
					// When the paired connections overlap, the pending other route is removed, the
					// chain nodes between the two connections are deleted, and the container is
					// separated at the pending node if anything was deleted.
					if (PopInContainer_IsOverLapCheck(ref pendingNode, ref pendingRoute, ref pendingNextRoute, ref pendingOtherRoute, ref pendingOverLap, ref connectedNode, ref edgeRoute, ref nextRoute, ref otherRouteNode, ref overLap))
					{
						if (pendingOtherRoute != null)
						{
							DeleteSingleLine(pendingOtherRoute);
						}
						ContainerNodeCollection allNodes = GetAllNodes();
						if (DeleteBetweenNodes(GetBetweenBentnesNodes(pendingNode, pendingNextRoute, connectedNode), list, allNodes))
						{
							SeparateContainer(allNodes, pendingNode, false);
						}
						// If the current node still overlaps a route other than the next one, the
						// pending pair is finished and the current connection becomes pending. The
						// break then ends the chain walk, so the code after the loop handles it.
						if (overLap != null && !object.ReferenceEquals(nextRoute, overLap))
						{
							CheckingConnectNodeOrKeepSizeParts(pendingNode, pendingRoute);
							pendingNode = connectedNode;
							pendingRoute = edgeRoute;
							pendingOtherRoute = otherRouteNode;
							break;
						}
					}
					// Otherwise both connections of the pair are finished and the pending state is
					// cleared for the next pair.
					CheckingConnectNodeOrKeepSizeParts(connectedNode, edgeRoute);
					CheckingConnectNodeOrKeepSizeParts(pendingNode, pendingRoute);
					pendingNode = null;
					pendingRoute = null;
					pendingNextRoute = null;
					pendingOtherRoute = null;
				}
			}
			// A connection left unpaired is finished alone. If it overlaps a route, the straight
			// run to the branching node is deleted and the container is split at the node returned
			// by the check, or at the pending node if that returns null.
			if (pendingNode != null && pendingRoute != null)
			{
				ContainerNodeCollection allNodes = GetAllNodes();
				ContainerNode overLapNode = pendingNode.GetOverLapRouteNode(pendingRoute.ID);
				bool isSeparated = false;
				if (overLapNode != null)
				{
					if (pendingOtherRoute != null)
					{
						DeleteSingleLine(pendingOtherRoute);
					}
					if (DeleteBetweenNodes(overLapNode.GetNodes_StraightNodeToBranchingNode(), list, allNodes))
					{
						overLapNode = CheckingConnectNodeOrKeepSizeParts(pendingNode, pendingRoute);
						if (overLapNode == null)
						{
							overLapNode = pendingNode;
						}
						SeparateContainer(allNodes, overLapNode, false);
						isSeparated = true;
					}
				}
				if (!isSeparated)
				{
					CheckingConnectNodeOrKeepSizeParts(pendingNode, pendingRoute);
				}
			}
			// Parts are recreated only when at least one edge node was attached, and that is the
			// only case that returns true.
			if (isBackedUp)
			{
				CreateParts(0u, (ValleLia.Entities.FacilityItems.Size)null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Chooses, for the chain route at bentnessIndex, the edge node whose origin projects
		/// nearest along the route. It returns the projection as onLinePoint and, if the hit is
		/// exactly at an end of the route, that end's main node as mainEdgeNode.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool PopInContainer_FindOnLineEdgeNode(List<ContainerNode> bentness, int bentnessIndex, List<ContainerNode> edgeNodes, ValleLia.Drawing.Viewport viewport, ref ContainerNode edgeNode, ref ContainerNode mainEdgeNode, ref ValleLia.Math.Point onLinePoint)
		{
			ContainerNode containerNode = bentness[bentnessIndex];
			if (containerNode == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Only routes with at least two connections that are neither first nor last in the
			// chain are considered; every other case returns false and leaves the ref outputs
			// unchanged.
			if (containerNode.IsRoute() && containerNode.ParentNodeCount + containerNode.BranchNodeCount >= 2)
			{
				if (bentnessIndex >= 1 && bentnessIndex <= bentness.Count - 2)
				{
					PartsSubSet partsSubSet = FindEntity(containerNode.PartsSubSetID) as PartsSubSet;
					// The starting value 2.0 lies above any accepted interpolater. Because the
					// comparison is strict, the earlier edge node wins a tie.
					double nearestInterpolater = 2.0;
					int nearestIndex = -1;
					ValleLia.Math.Point oPoint = default(ValleLia.Math.Point);
					bool flag = containerNode.IsRouteParentSide(bentness[bentnessIndex + 1]);
					for (int edgeIndex = 0; edgeIndex < edgeNodes.Count; edgeIndex++)
					{
						ContainerNode candidate = edgeNodes[edgeIndex];
						// Edge nodes that already belong to this route, or whose material category
						// differs from it, are skipped.
						if (object.ReferenceEquals(containerNode, candidate.GetRouteNode(0)))
						{
							continue;
						}
						PartsSubSet partsSubSet2 = FindEntity(candidate.PartsSubSetID) as PartsSubSet;
						if (!partsSubSet.IsEqualsMaterialCategory(partsSubSet2))
						{
							continue;
						}
						ValleLia.Math.Point oPoint2 = default(ValleLia.Math.Point);
						double onLineInterpolaterByPopIn = GetOnLineInterpolaterByPopIn(candidate.Movement.OrignPoint, containerNode, viewport, ref oPoint2);
						if (viewport != null)
						{
							// In view mode the projection must match the origin in X and Y. For a
							// view that is not along Z it must also match in 3D; along Z, an
							// off-route hit is rejected if the origin lies on a later chain route
							// instead.
							if (!oPoint2.IsNearXY(candidate.Movement.OrignPoint))
							{
								continue;
							}
							ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
							ValleLia.Math.Point normal = viewport.Normal;
							if (!normal.IsParallel(zVector))
							{
								if (!oPoint2.IsNear(candidate.Movement.OrignPoint))
								{
									continue;
								}
							}
							else if (!IsOnLineInterpolaterByPopIn(containerNode, onLineInterpolaterByPopIn, oPoint2))
							{
								bool isOnOtherRoute = false;
								for (int otherIndex = bentnessIndex + 1; otherIndex < bentness.Count - 1; otherIndex++)
								{
									ContainerNode otherNode = bentness[otherIndex];
									if (otherNode.IsRoute() && otherNode.ParentNodeCount + otherNode.BranchNodeCount >= 2)
									{
										ValleLia.Math.Point oPoint3 = default(ValleLia.Math.Point);
										double otherInterpolater = GetOnLineInterpolaterByPopIn(candidate.Movement.OrignPoint, otherNode, viewport, ref oPoint3);
										if (oPoint3.IsNear(candidate.Movement.OrignPoint) && IsOnLineInterpolaterByPopIn(otherNode, otherInterpolater, oPoint3))
										{
											isOnOtherRoute = true;
											break;
										}
									}
								}
								if (isOnOtherRoute)
								{
									continue;
								}
							}
							ValleLia.Math.Point vector = containerNode.Movement.Vector;
							ValleLia.Math.Point routeVector = candidate.GetRouteNode(0).Movement.Vector;
							// A candidate whose route is not parallel to this one but is parallel
							// to the view's Z axis gets a trial move: it is snapped to its route
							// end, moved onto the projection and trimmed, then moved back and
							// trimmed again.
							if (!routeVector.IsParallel(vector))
							{
								ValleLia.Math.Matrix transformMatrix = viewport.TransformMatrix;
								ValleLia.Math.Point viewZVector = ValleLia.Math.Point.ZVector * transformMatrix;
								transformMatrix = viewport.TransformMatrix;
								ValleLia.Math.Point viewRouteVector = candidate.GetRouteNode(0).Movement.Vector * transformMatrix;
								if (viewRouteVector.IsParallel(viewZVector))
								{
									ValleLia.Math.Point orignPoint = candidate.Movement.OrignPoint;
									if (candidate.GetRouteNode(0).IsParentSide(candidate))
									{
										ValleLia.Math.Line line = candidate.GetRouteNode(0).Movement.GetLine();
										candidate.Movement.Set(line.S);
									}
									else
									{
										ValleLia.Math.Line line2 = candidate.GetRouteNode(0).Movement.GetLine();
										candidate.Movement.Set(line2.E);
									}
									ValleLia.Math.Point endPoint = candidate.Movement.OrignPoint;
									ValleLia.Math.Point moveVector = oPoint2 - endPoint;
									MoveNode(candidate, moveVector);
									TrimNode(candidate);
									// The trial move is rejected if it inverts the candidate's
									// route or leaves that route with zero length; otherwise the
									// candidate's original origin is restored.
									bool isInvalidRoute = true;
									if (!candidate.GetRouteNode(0).Movement.IsInversion())
									{
										ValleLia.Math.Line line3 = candidate.GetRouteNode(0).Movement.GetLine();
										if (!line3.IsZeroLength())
										{
											isInvalidRoute = false;
										}
									}
									ValleLia.Math.Point backVector = -moveVector;
									MoveNode(candidate, backVector);
									TrimNode(candidate);
									if (isInvalidRoute)
									{
										continue;
									}
									candidate.Movement.Set(orignPoint);
								}
							}
							ValleLia.Math.Point currentPoint = candidate.Movement.OrignPoint;
							if (oPoint2.IsNear(currentPoint))
							{
								ValleLia.Math.Point vectorOfNodeSide = candidate.GetVectorOfNodeSide(candidate.get_Node(0));
								bool isChecked = false;
								// At an exact end whose main node has a single connection, a
								// candidate whose side vector points the same way as the route
								// leaving that end is skipped. The route vector is used at 0 and
								// the reversed vector at 1.
								if (onLineInterpolaterByPopIn == 0.0)
								{
									ContainerNode parentSideNode = containerNode.GetMainNodeOfParentSide();
									if (parentSideNode.ParentNodeCount + parentSideNode.BranchNodeCount == 1)
									{
										ValleLia.Math.Point parentVector = containerNode.Movement.Vector;
										if (vectorOfNodeSide.IsSameDirection(parentVector))
										{
											continue;
										}
										isChecked = true;
									}
								}
								if (!isChecked && onLineInterpolaterByPopIn == 1.0)
								{
									ContainerNode branchSideNode = containerNode.GetMainNodeOfBranchSide();
									if (branchSideNode.ParentNodeCount + branchSideNode.BranchNodeCount == 1)
									{
										ValleLia.Math.Point branchVector = -containerNode.Movement.Vector;
										if (vectorOfNodeSide.IsSameDirection(branchVector))
										{
											continue;
										}
									}
								}
							}
						}
						// Flipping makes every value measure from the end away from the next chain
						// node. For example, with the flip, raw values 0.9 and 0.25 become 0.1 and
						// 0.75, so the node at raw 0.9 is chosen.
						if (onLineInterpolaterByPopIn >= 0.0 && onLineInterpolaterByPopIn <= 1.0)
						{
							if (flag)
							{
								onLineInterpolaterByPopIn = 1.0 - onLineInterpolaterByPopIn;
							}
							if (nearestIndex < 0 || onLineInterpolaterByPopIn < nearestInterpolater)
							{
								nearestInterpolater = onLineInterpolaterByPopIn;
								nearestIndex = edgeIndex;
								oPoint = oPoint2;
							}
						}
					}
					if (nearestIndex >= 0)
					{
						edgeNode = edgeNodes[nearestIndex];
						onLinePoint = oPoint;
						mainEdgeNode = null;
						// The exact comparison maps the flipped value back to a raw end: raw 0
						// gives the parent-side main node, raw 1 gives the branch-side main node,
						// and anything between leaves mainEdgeNode null.
						if (nearestInterpolater == (flag ? 1.0 : 0.0))
						{
							mainEdgeNode = containerNode.GetMainNodeOfParentSide();
						}
						else if (nearestInterpolater == (flag ? 0.0 : 1.0))
						{
							mainEdgeNode = containerNode.GetMainNodeOfBranchSide();
						}
						GC.KeepAlive(this);
						return true;
					}
					GC.KeepAlive(this);
					return false;
				}
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
	}
}
