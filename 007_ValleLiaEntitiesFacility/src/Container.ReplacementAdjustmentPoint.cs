/*
 * Re-aligns the routes leaving a junction after its facility entity's chained items have been
 * placed. First, for each route index (parents plus branches) it records the chained item that
 * deviates from that route. Unless pasting, it then trims the junction. For each recorded route it
 * either replaces the route outright (paste) or gathers nodes lying parallel across the branching,
 * resolves their overlaps and re-places the linked nodes. Pipe parts cells finish by re-placing
 * nodes with 180-degree recovery. Other junctions get each deviated route corrected one way, then
 * the junction entity is moved, parts are rebuilt, and boundary nodes whose parts data asks for it
 * are switched to Spot movement.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		private void ReplacementAdjustmentPoint(ContainerNode junctionNode, FacilityEntity fentJunction, Viewport viewport, bool isPaste)
		{
			// Without both the node and its entity there is nothing to compare, so the method does
			// nothing.
			if (fentJunction == null || junctionNode == null)
			{
				return;
			}
			// No chained items means no route can deviate, so it returns before any trimming or
			// moving happens.
			if (fentJunction.ChainedItems == null || fentJunction.ChainedItems.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// Keyed by route index, with entries only for routes whose deviation lookup returned
			// an item; the later loops fetch each route again by the same index after trimming.
			Dictionary<int, ChainedItem> deviatedItems = new Dictionary<int, ChainedItem>();
			int routeIndex = 0;
			// Visits indexes 0 to ParentNodeCount + BranchNodeCount - 1, for example 0, 1, 2 for
			// one parent and two branches; the guard keeps a node with no routes from entering the
			// loop.
			if (0 < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount)
			{
				while (true)
				{
					List<ContainerNode> routeNodes = junctionNode.GetNodesToRouteNode(routeIndex);
					// A route of one node has no segment to measure, so it is skipped.
					if (routeNodes != null && routeNodes.Count > 1)
					{
						ChainedItem deviatedItem = GetChainedItemDeviateFromRoute(fentJunction, routeNodes);
						if (deviatedItem != null)
						{
							deviatedItems.Add(routeIndex, deviatedItem);
						}
					}
					routeIndex++;
					if (routeIndex >= junctionNode.ParentNodeCount + junctionNode.BranchNodeCount)
					{
						break;
					}
				}
			}
			// Pasted content is left untrimmed.
			if (!isPaste)
			{
				TrimNode(junctionNode);
			}
			int adjustIndex = 0;
			// The route count is read again after TrimNode rather than reusing the earlier bound.
			while (adjustIndex < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount)
			{
				if (deviatedItems.ContainsKey(adjustIndex))
				{
					List<ContainerNode> adjustRoute = junctionNode.GetNodesToRouteNode(adjustIndex);
					if (adjustRoute != null && adjustRoute.Count > 1)
					{
						ChainedItem chainedItem = deviatedItems[adjustIndex];
						ContainerNodeCollection adjustNodes = new ContainerNodeCollection();
						// On paste the route is replaced directly, so adjustNodes stays empty and
						// only the overlap step below runs.
						if (isPaste)
						{
							ReplacementRoutes(chainedItem, adjustRoute);
						}
						else
						{
							// The route's last two nodes define its final segment, and the nodes
							// parallel to it on the far side of the branching are collected from
							// there.
							int secondLastIndex = adjustRoute.Count - 2;
							int lastIndex = adjustRoute.Count - 1;
							List<ContainerNode> parallelNodes = adjustRoute[lastIndex].GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(adjustRoute[secondLastIndex]);
							if (parallelNodes != null)
							{
								ContainerNode extraNode = null;
								// A route as the last parallel node yields the node across its own
								// branching, while a plain non-main node yields its main node;
								// either candidate is dropped if its movement can change parts.
								if (parallelNodes.Count > 1 && parallelNodes[parallelNodes.Count - 1].IsRoute())
								{
									int parallelSecondLast = parallelNodes.Count - 2;
									int parallelLast = parallelNodes.Count - 1;
									extraNode = parallelNodes[parallelLast].GetNodeToBranchingNodeOfOtherNodeSide(parallelNodes[parallelSecondLast]);
									if (extraNode != null && extraNode.Movement.CanChangeParts())
									{
										extraNode = null;
									}
								}
								else if (parallelNodes.Count > 0 && !parallelNodes[parallelNodes.Count - 1].IsRoute() && !parallelNodes[parallelNodes.Count - 1].IsMainNode())
								{
									extraNode = parallelNodes[parallelNodes.Count - 1].GetMainNode();
									if (extraNode != null && extraNode.Movement.CanChangeParts())
									{
										extraNode = null;
									}
								}
								// Wedges are appended before the extra node, so the loop below
								// also visits both.
								parallelNodes.AddRange(GetWedgeList(parallelNodes));
								if (extraNode != null)
								{
									parallelNodes.Add(extraNode);
								}
								foreach (ContainerNode parallelNode in parallelNodes)
								{
									// Only main, non-route nodes are expanded: each of their
									// routes whose end is not already in the parallel list is
									// followed one level further.
									if (!parallelNode.IsRoute() && parallelNode.IsMainNode())
									{
										int branchIndex = 0;
										if (0 < parallelNode.ParentNodeCount + parallelNode.BranchNodeCount)
										{
											while (true)
											{
												List<ContainerNode> branchRoute = parallelNode.GetNodesToRouteNode(branchIndex);
												if (branchRoute != null && branchRoute.Count > 1 && !parallelNodes.Contains(branchRoute[branchRoute.Count - 1]))
												{
													int branchSecondLast = branchRoute.Count - 2;
													int branchLast = branchRoute.Count - 1;
													List<ContainerNode> branchParallelNodes = branchRoute[branchLast].GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(branchRoute[branchSecondLast]);
													if (branchParallelNodes != null)
													{
														branchParallelNodes.AddRange(GetWedgeList(branchParallelNodes));
														foreach (ContainerNode branchNode in branchParallelNodes)
														{
															// Route nodes found across that branching go
															// straight into adjustNodes, and main nodes
															// contribute the end of each of their routes not
															// already in that set.
															if (branchNode.IsRoute())
															{
																adjustNodes.Add(branchNode);
																continue;
															}
															if (branchNode.IsMainNode())
															{
																int subIndex = 0;
																if (0 < branchNode.ParentNodeCount + branchNode.BranchNodeCount)
																{
																	while (true)
																	{
																		List<ContainerNode> subRoute = branchNode.GetNodesToRouteNode(subIndex);
																		if (subRoute != null && subRoute.Count > 1 && !branchParallelNodes.Contains(subRoute[subRoute.Count - 1]))
																		{
																			adjustNodes.Add(subRoute[subRoute.Count - 1]);
																		}
																		subIndex++;
																		if (subIndex >= branchNode.ParentNodeCount + branchNode.BranchNodeCount)
																		{
																			break;
																		}
																	}
																}
															}
														}
													}
												}
												branchIndex++;
												if (branchIndex >= parallelNode.ParentNodeCount + parallelNode.BranchNodeCount)
												{
													break;
												}
											}
										}
									}
								}
							}
						}
						ContainerNodeCollection link_Nodes = new ContainerNodeCollection();
						ContainerNodeCollection overlapNodes = new ContainerNodeCollection();
						// Fills overlapNodes and link_Nodes from the route and the gathered nodes.
						ReplacementAdjustmentPartsOverLap(adjustRoute, adjustNodes, overlapNodes, viewport, link_Nodes);
						foreach (ContainerNode overlapNode in overlapNodes)
						{
							// Overlapping nodes are forced to remake before their wedges are
							// transferred.
							overlapNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
							WedgeTransfer(overlapNode);
						}
						foreach (ContainerNode linkNode in link_Nodes)
						{
							Point vector = Point.ZVector;
							// Each linked node is re-placed at its drop point with the Z vector
							// and no viewport.
							ReplaceOrignPoint_List(linkNode, SetDrop(linkNode), vector, (Viewport)null, true, false, false, 0.0, false, Application.PlanMode);
						}
					}
				}
				adjustIndex++;
			}
			bool recoverRotation = true;
			// Pipe parts cells take their own path: the junction is re-placed about X, then every
			// node that is not empty, not a route and cannot change parts is re-placed about Z,
			// each with 180 degrees. The method then returns, skipping the move and part
			// rebuilding below.
			if (fentJunction.IsPipe_PartsCell())
			{
				junctionNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
				Point vector2 = Point.XVector;
				ReplaceOrignPointAndRecoverRouteToJunction(junctionNode, vector2, viewport, 180.0);
				foreach (ContainerNode anyNode in GetAllNodes())
				{
					if (!anyNode.IsNone() && !anyNode.IsRoute() && !anyNode.Movement.CanChangeParts())
					{
						Point vector3 = Point.ZVector;
						ReplaceOrignPointAndRecoverRouteToJunction(anyNode, vector3, viewport, 180.0);
					}
				}
				return;
			}
			// Collects the entities to move in one MoveEntities call.
			DbEntities dbEntities = new DbEntities();
			recoverRotation = false;
			int correctionIndex = 0;
			if (0 < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount)
			{
				do
				{
					if (deviatedItems.ContainsKey(correctionIndex))
					{
						List<ContainerNode> correctionRoute = junctionNode.GetNodesToRouteNode(correctionIndex);
						// Routes ending in a module route node are left alone; the others are
						// corrected one way, and the callee may set recoverRotation through the
						// ref.
						if (correctionRoute != null && correctionRoute.Count > 1 && !IsModuleRouteNode(correctionRoute[correctionRoute.Count - 1]))
						{
							ChainedItem correctionItem = deviatedItems[correctionIndex];
							correctionItem.Scope = ChainedItem.ConnectScope.ONEWAY;
							ReplacementAdjustmentPoint_CorrectionOfRoute(correctionItem, correctionRoute, viewport, isPaste, dbEntities, ref recoverRotation);
						}
					}
					correctionIndex++;
				}
				while (correctionIndex < junctionNode.ParentNodeCount + junctionNode.BranchNodeCount);
			}
			// The junction entity is moved with a zero offset.
			dbEntities.Add(fentJunction);
			Point moveSub = Point.Empty;
			List<SelectionNodes> movedSelections = MoveEntities(dbEntities, (SelectionNodes)null, (ContainerNode)null, moveSub, viewport, false, true);
			// Rotation recovery runs only if at least one correction asked for it.
			if (recoverRotation)
			{
				RotateJunction_ConectRouteRecoverMove(movedSelections, viewport);
			}
			// Parts are rebuilt before the vertical route is added; that call's result starts the
			// changed flag.
			CreateParts(0u, (Size)null);
			bool changed = Junction_AddVerticalRoute();
			foreach (SelectionNodes selection in movedSelections)
			{
				foreach (ContainerNode boundaryNode in selection.Boundary)
				{
					if (boundaryNode.Movement.CanChangeParts())
					{
						continue;
					}
					FacilityEntity facilityEntity = FindFacilityEntity(boundaryNode);
					if (facilityEntity != null)
					{
						string partsShapeType = facilityEntity.PartsShapeType;
						// Entities with an empty shape type or the "J" shape are skipped.
						if (!string.IsNullOrEmpty(partsShapeType) && !(partsShapeType == "J"))
						{
							string spotType = "Spot";
							if (facilityEntity.get_PartsSystemData("動作タイプ") == spotType)
							{
								// Boundary nodes are switched to Spot movement only when the
								// entity's parts data says so, and the nodes around them are
								// flagged for remake.
								SetMovement(boundaryNode, "Spot");
								boundaryNode.Movement.Set(partsShapeType);
								boundaryNode.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.RemakeFlag);
								changed = true;
							}
						}
					}
				}
			}
			// A second rebuild happens only if a vertical route was added or a node was switched
			// to Spot.
			if (changed)
			{
				CreateParts(0u, (Size)null);
			}
		}
	}
}
