/*
 * Re-fits a chain of junction route nodes after the chained item at its end is replaced, then
 * straightens the runs that moved with it. ReplacementAdjustmentPoint_CorrectionOfRoute either
 * keeps the item as it is, when it already lies along the last route, or turns it to match that
 * route. It then collects the nodes that move in parallel, fixes rect-duct orientation and can
 * change parts subsets or divide a node when sizes differ. Finally it either rotates the last
 * route and an S-shaped main node with the item, or shifts the parallel group by the item's offset
 * and walks the chain to pull nodes back. ReplacementAdjustmentStraightRoute cuts the moved nodes
 * into straight runs and passes each one to AdjustmentStraightRoute, which pulls S and C main
 * nodes back against their routes. Both rely on a shared collection so that no run is adjusted
 * twice.
 */
#pragma warning disable CA1416
using ValleLia.Databases;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using SizeType = ValleLia.Entities.FacilityItems.SizeType;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// The last entry of junctionroutenodes is the route attached to selectItem, and Count - 2
		/// is indexed, so the list needs at least two nodes. isConectRouteRecoverMove is set to
		/// true when the item has to be turned, or when it is aligned but the route movement is
		/// inverted. rotateEntities receives the route and main-node entities when they are rotated
		/// together with the item.
		/// </summary>
		private void ReplacementAdjustmentPoint_CorrectionOfRoute(ChainedItem selectItem, List<ContainerNode> junctionroutenodes, Viewport viewport, bool isPaste, DbEntities rotateEntities, ref bool isConectRouteRecoverMove)
		{
			// The first junction node is trimmed after each move and is the reference side for
			// GetMainNodeOfOtherMainNodeSide and IsJunctionSeparate.
			ContainerNode containerNode = junctionroutenodes[0];
			bool isChangeSizeStraight = false;
			// m stays the identity in the straight case; otherwise it ends up as the inverse of
			// the rotation applied to the item.
			Matrix m = Matrix.Identity;
			Point removeTiltVector = junctionroutenodes[junctionroutenodes.Count - 1].GetRemoveTiltVector(junctionroutenodes[junctionroutenodes.Count - 2]);
			// Straight case: the item is parallel to the last route within the TiltMax setting
			// (default 2.0) and its vector has a positive component along the route, so it points
			// the same way.
			if (selectItem != null && selectItem.IsParallel_JunctionItem(junctionroutenodes[junctionroutenodes.Count - 1].Movement.Vector, Application.Settings.GetDouble("StaticSettings.Facility.TiltMax", 2.0)) && selectItem.Vector.ComponentsOfVector(removeTiltVector) > 0.0)
			{
				isChangeSizeStraight = true;
				if (junctionroutenodes[junctionroutenodes.Count - 1].Movement.IsInversion())
				{
					isConectRouteRecoverMove = true;
				}
			}
			else
			{
				isConectRouteRecoverMove = true;
				Point unitVector = Point.ZVector;
				double rotationAngle;
				// The rotation axis is the cross product when the vectors are not parallel. When
				// they are parallel, and so opposite here, the viewport normal is used, or Z when
				// there is no viewport.
				if (!removeTiltVector.IsParallel(selectItem.Vector))
				{
					unitVector = Point.Cross(removeTiltVector, selectItem.Vector).UnitVector();
				}
				else if (viewport != null)
				{
					unitVector = viewport.Normal;
				}
				rotationAngle = selectItem.Vector.Angle(removeTiltVector);
				m = Matrix.RotationV(unitVector, rotationAngle);
				bool isReversed = false;
				// The angle carries no sign, so the rotation may turn the wrong way. If the
				// rotated vector is not parallel, or is parallel but reversed (isReversed), the opposite
				// sign is used.
				if (!(selectItem.Vector * m).IsParallel(removeTiltVector, ref isReversed) || isReversed)
				{
					rotationAngle = -rotationAngle;
					m = Matrix.RotationV(unitVector, rotationAngle);
				}
				// The item is now aligned with the route, and m is replaced by the opposite
				// rotation. If an S main node is found below, the item is turned back by m and the
				// last route and that node turn with it about the item point.
				selectItem.Rotate(m);
				m = Matrix.RotationV(unitVector, 0.0 - rotationAngle);
			}
			DbEntities dbEntities = new DbEntities();
			// Each call uses a fresh DbEntities. With no parallel nodes there is nothing to
			// adjust, so the method returns before any flags are set.
			List<ContainerNode> parallelMoveNodes = GetParallelMoveNodes(junctionroutenodes[junctionroutenodes.Count - 1], null, Point.Empty, false, false, false, false, true, true, dbEntities);
			if (parallelMoveNodes == null || parallelMoveNodes.Count <= 0)
			{
				return;
			}
			// For a vertical route, any route whose cross-section axes are crossed against the
			// item has its rect-duct normal swapped. Otherwise the item's own rect-duct size is
			// swapped to match the route's Normal and YVector.
			if (junctionroutenodes[junctionroutenodes.Count - 1].Movement.IsVertical())
			{
				for (int i = 0; i < parallelMoveNodes.Count; i++)
				{
					if (parallelMoveNodes[i].IsRoute() && (parallelMoveNodes[i].Movement.Normal.IsParallel(selectItem.YVector) || parallelMoveNodes[i].Movement.YVector.IsParallel(selectItem.Normal)))
					{
						parallelMoveNodes[i].Movement.SwapRectDuctNormal();
						parallelMoveNodes[i].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
					}
				}
			}
			else
			{
				selectItem.SwapRectDuctSize(junctionroutenodes[junctionroutenodes.Count - 1].Movement.Normal, junctionroutenodes[junctionroutenodes.Count - 1].Movement.YVector);
			}
			ContainerNode containerNode2 = null;
			FacilityEntity routeEntity = FindFacilityEntity(junctionroutenodes[junctionroutenodes.Count - 1]);
			// Size and subset work is done only when the route entity is not a display primitive.
			// The last route is flagged RemakeSize and given the item size converted by
			// GetPipeTypeOutSize.
			if (routeEntity != null && !routeEntity.IsDisplayPrimitive())
			{
				junctionroutenodes[junctionroutenodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeSize;
				if (selectItem.Size != null && !selectItem.Size.IsEmpty())
				{
					junctionroutenodes[junctionroutenodes.Count - 1].SetWorkSize(GetPipeTypeOutSize(selectItem.Size, junctionroutenodes[junctionroutenodes.Count - 1]));
				}
				// The candidate is the main node beyond the branching node on the far side of the
				// last route. It is used only if it belongs to the parallel group, can change
				// parts and is S-shaped.
				ContainerNode mainNode = junctionroutenodes[junctionroutenodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(junctionroutenodes[junctionroutenodes.Count - 1 - 1]);
				if (mainNode != null)
				{
					mainNode = mainNode.GetMainNode();
					if (mainNode != null && parallelMoveNodes.Contains(mainNode) && mainNode.Movement.CanChangeParts() && mainNode.IsShapeS())
					{
						containerNode2 = mainNode;
						ContainerNode routeNode_OtherRouteNode = GetRouteNode_OtherRouteNode(mainNode, junctionroutenodes[junctionroutenodes.Count - 1]);
						if (routeNode_OtherRouteNode != null && selectItem.Size != null && !selectItem.Size.IsEmpty())
						{
							mainNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
							FacilityEntity facilityEntity = FindFacilityEntity(mainNode);
							Canvas canvas2 = facilityEntity as Canvas;
							bool isDivide;
							if (canvas2 != null)
							{
								// Duct category, but with the rect-duct kind of the route and the
								// item differing: the parts subset is changed instead of dividing.
								if (selectItem.Size.IsDuctCategory() && ((routeEntity.GetSizeType() == SizeType.RectDuct) != selectItem.Size.IsRectDuctType()))
								{
									isDivide = false;
									// Cube-cylinder canvas: all junction nodes and the main node
									// take the other route's subset. That route briefly carries
									// the item size so joints and notches are made against it,
									// then it is reset to Remake with its work size cleared. The
									// parallel group is collected again because the nodes have
									// changed.
									if (canvas2.IsCubeCylinderCanvas())
									{
										for (int j = 0; j < junctionroutenodes.Count; j++)
										{
											junctionroutenodes[j].PartsSubSetID = routeNode_OtherRouteNode.PartsSubSetID;
											junctionroutenodes[j].FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
										}
										mainNode.PartsSubSetID = routeNode_OtherRouteNode.PartsSubSetID;
										mainNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
										routeNode_OtherRouteNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
										routeNode_OtherRouteNode.SetWorkSize(selectItem.Size);
										CreateJointAndNotch(mainNode, null, 0u, null);
										routeNode_OtherRouteNode.FlagOr = ContainerNode.WorkFlag.Remake;
										routeNode_OtherRouteNode.ClearWorkSize();
										dbEntities = new DbEntities();
										parallelMoveNodes = GetParallelMoveNodes(junctionroutenodes[junctionroutenodes.Count - 1], null, Point.Empty, false, false, false, false, true, true, dbEntities);
									}
									else
									{
										PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
										partsSubSetOrder.Load(base.DocumentSettings);
										// Looks up a subset for the item's size category in the
										// document's subset order; 0 means none was found and
										// nothing is changed. The main node's subset changes only
										// for rect duct.
										uint subsetToSizeCategory = GetSubsetToSizeCategory(FindEntities(typeof(PartsSubSet)), partsSubSetOrder, selectItem.Size.Category, 0);
										if (subsetToSizeCategory != 0)
										{
											for (int k = 0; k < junctionroutenodes.Count; k++)
											{
												junctionroutenodes[k].PartsSubSetID = subsetToSizeCategory;
												junctionroutenodes[k].FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
											}
											if (selectItem.Size.IsRectDuctType())
											{
												mainNode.PartsSubSetID = subsetToSizeCategory;
												mainNode.FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
											}
										}
									}
								}
								else
								{
									// Same category: a node is divided only on a cube or cylinder
									// canvas.
									isDivide = canvas2.IsCubeCanvas() || canvas2.IsCylinderCanvas();
								}
							}
							else
							{
								// Not a canvas: a node is divided only when the main node is not
								// flexible and all chained items of its entity share one size.
								isDivide = !mainNode.Movement.IsFlexible() && facilityEntity != null && facilityEntity.ChainedItems.IsAllSameSize(Size.GetSizeTable(base.DocumentSettings));
							}
							if (isDivide)
							{
								ChainedItem chainedItem = GetChainedItem(routeNode_OtherRouteNode);
								// The node is divided only if the other route's item size differs
								// from the selected item size. It is cut at the main node's
								// origin, the piece between them gets the item size, and both ends
								// get joints.
								if (chainedItem != null && chainedItem.Size != null && !chainedItem.Size.IsEquals(selectItem.Size, Size.GetSizeTable(base.DocumentSettings)))
								{
									ContainerNode containerNode3 = DivideNode(routeNode_OtherRouteNode, mainNode.Movement.OrignPoint);
									ContainerNode betweenRouteNode = GetBetweenRouteNode(containerNode3, mainNode);
									if (containerNode3 != null && betweenRouteNode != null)
									{
										betweenRouteNode.FlagOr = ContainerNode.WorkFlag.RemakeSize;
										betweenRouteNode.SetWorkSize(selectItem.Size);
										CreateJointAndNotch(mainNode, null, 0u, null);
										CreateJointAndNotch(containerNode3, null, 0u, null);
										Point moveVector = SetBackNode(betweenRouteNode, containerNode3, true, base.CurrentViewport);
										double spacingLength = Application.Settings.GetDouble("StaticSettings.Facility.SpacingLength", 50.0);
										// Non-duct sizes are pushed a further SpacingLength
										// (default 50) along the move direction. For example, a
										// move of (0, 30, 0) becomes (0, 80, 0).
										if (!selectItem.Size.IsDuctCategory())
										{
											Point p = moveVector.UnitVector() * spacingLength;
											moveVector += p;
										}
										MoveNode(containerNode3, moveVector);
										TrimNode(containerNode3);
									}
									dbEntities = new DbEntities();
									parallelMoveNodes = GetParallelMoveNodes(junctionroutenodes[junctionroutenodes.Count - 1], null, Point.Empty, false, false, false, false, true, true, dbEntities);
								}
							}
						}
						// Rotated case: the item turns back by m, and the last route and main node
						// turn about the item point. Both are then moved by the gap between the
						// item point and the main node's chained item on the route side, so they
						// meet. The method returns here even when no chained item is found.
						if (!isChangeSizeStraight)
						{
							selectItem.Rotate(m);
							RotateNode(junctionroutenodes[junctionroutenodes.Count - 1], selectItem.Point, m);
							RotateNode(containerNode2, selectItem.Point, m);
							ChainedItem chainedItem2 = GetChainedItem(containerNode2, containerNode2.GetNodeOfNodeSide(junctionroutenodes[junctionroutenodes.Count - 1]));
							if (chainedItem2 != null)
							{
								MoveNode(junctionroutenodes[junctionroutenodes.Count - 1], selectItem.Point - chainedItem2.Point);
								junctionroutenodes[junctionroutenodes.Count - 1].FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
								MoveNode(containerNode2, selectItem.Point - chainedItem2.Point);
								containerNode2.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
								TrimNode(containerNode2);
								TrimNode(containerNode);
								SetMovement(containerNode2, "Junction");
								rotateEntities.Add(routeEntity);
								rotateEntities.Add(FindFacilityEntity(containerNode2));
							}
							return;
						}
					}
				}
			}
			// A rotated item without a qualifying S main node needs no further adjustment.
			if (!isChangeSizeStraight)
			{
				return;
			}
			// offsetMove runs from the route end on the first node's side to the item centre. For
			// a sloped route, meaning neither along Z nor perpendicular to it, the part along the
			// route is removed, so the group shifts only across the route.
			Point routePointOfNodeSide = junctionroutenodes[junctionroutenodes.Count - 1].GetRoutePointOfNodeSide(junctionroutenodes[0]);
			Point offsetMove = selectItem.CenterPoint - routePointOfNodeSide;
			if (!offsetMove.IsEmptyXY())
			{
				Point zVector = Point.ZVector;
				if (!junctionroutenodes[junctionroutenodes.Count - 1].Movement.Vector.IsParallel(zVector) && !junctionroutenodes[junctionroutenodes.Count - 1].Movement.Vector.IsVertical(zVector))
				{
					double routeComponent = offsetMove.ComponentsOfVector(junctionroutenodes[junctionroutenodes.Count - 1].Movement.Vector);
					Point p2 = junctionroutenodes[junctionroutenodes.Count - 1].Movement.Vector * routeComponent;
					offsetMove -= p2;
				}
			}
			if (Application.PlanMode)
			{
				offsetMove.Z = 0.0;
			}
			// Intermediate junction nodes are moved to the front of the group in ascending order
			// (1 … Count-2), so the group's last element stays the far end used below.
			if (junctionroutenodes.Count > 2)
			{
				for (int nodeIndex = junctionroutenodes.Count - 2; nodeIndex > 0; nodeIndex--)
				{
					if (parallelMoveNodes.Contains(junctionroutenodes[nodeIndex]))
					{
						parallelMoveNodes.Remove(junctionroutenodes[nodeIndex]);
						parallelMoveNodes.Insert(0, junctionroutenodes[nodeIndex]);
					}
				}
			}
			// The far end's origin is saved before the shift so its height can be restored after
			// the walk.
			Point orignPoint = parallelMoveNodes[parallelMoveNodes.Count - 1].Movement.OrignPoint;
			if (!offsetMove.IsEmpty())
			{
				// This shift is temporary: it is undone before MoveEntities unless the far-end
				// branch returns first.
				MoveNode(parallelMoveNodes, offsetMove);
			}
			TrimNode(containerNode);
			bool isVerticalRoute = false;
			ContainerNode containerNode4 = junctionroutenodes[junctionroutenodes.Count - 1];
			ContainerNode startNode = containerNode4.GetMainNodeOfOtherMainNodeSide(containerNode);
			bool reachesFarEnd = false;
			// reachesFarEnd holds when the first main node past the last route is already the
			// group's far end and the item is not vertical.
			if (object.ReferenceEquals(startNode, parallelMoveNodes[parallelMoveNodes.Count - 1]) && !selectItem.Vector.IsParallel(Point.ZVector))
			{
				reachesFarEnd = true;
			}
			SelectionNodes selectionNodes = new SelectionNodes();
			bool isEndNode = false;
			// Walks main nodes and routes through the group, starting after the last route. It
			// stops at a node that is not main, is a route or lies outside the group, and sets
			// isEndNode on reaching the far end. S and C nodes are pulled back against the route
			// they were reached by; the rotated main node falls back to maxMoveVector.
			while (startNode != null)
			{
				if (!startNode.IsMainNode() || startNode.IsRoute() || !parallelMoveNodes.Contains(startNode))
				{
					break;
				}
				if (object.ReferenceEquals(startNode, parallelMoveNodes[parallelMoveNodes.Count - 1]))
				{
					isEndNode = true;
					break;
				}
				if (startNode.IsShapeS() || startNode.IsShapeC())
				{
					ContainerNode curveNode = null;
					Point maxMoveVector = new Point(0.0, 0.0, 0.0);
					Point moveVector2 = SetBackNode(containerNode4, startNode, ref curveNode, false, false, true, viewport, ref maxMoveVector);
					if (!moveVector2.IsEmpty())
					{
						MoveNode(startNode, moveVector2);
						TrimNode(startNode);
					}
					else if (object.ReferenceEquals(containerNode2, startNode) && !maxMoveVector.IsEmpty())
					{
						MoveNode(startNode, maxMoveVector);
						TrimNode(startNode);
					}
				}
				if (containerNode4.Movement.Vector.IsParallel(Point.ZVector))
				{
					isVerticalRoute = true;
				}
				ContainerNode containerNode6 = startNode;
				startNode = null;
				// The next route taken is the first connected one in the group other than the
				// route just crossed.
				for (int index = 0; index < containerNode6.ParentNodeCount + containerNode6.BranchNodeCount; index++)
				{
					ContainerNode routeNode = containerNode6.GetRouteNode(index);
					if (!object.ReferenceEquals(routeNode, containerNode4) && parallelMoveNodes.Contains(routeNode))
					{
						containerNode4 = routeNode;
						startNode = containerNode4.GetMainNodeOfOtherMainNodeSide(containerNode6);
						break;
					}
				}
			}
			// At the far end the origin is reset and trimmed, and point holds only the Z drop
			// between the saved origin and the route end now reached. A second walk moves nodes by
			// that drop and records the boundary and drop for MoveEntities.
			if (isEndNode)
			{
				SetOrignPoint(parallelMoveNodes[parallelMoveNodes.Count - 1]);
				TrimNode(parallelMoveNodes[parallelMoveNodes.Count - 1]);
				Point routePointOfNodeSide2 = containerNode4.GetRoutePointOfNodeSide(parallelMoveNodes[parallelMoveNodes.Count - 1]);
				Point point = new Point(0.0, 0.0, orignPoint.Z - routePointOfNodeSide2.Z);
				if (!point.IsEmpty())
				{
					ContainerNode containerNode5 = startNode;
					ContainerNode node = null;
					ContainerNode node2 = null;
					while (containerNode5 != null)
					{
						if (!containerNode5.IsMainNode() || containerNode5.IsRoute() || !parallelMoveNodes.Contains(containerNode5))
						{
							break;
						}
						for (int l = 0; l < containerNode5.ParentNodeCount + containerNode5.BranchNodeCount; l++)
						{
							ContainerNode nextRouteNode = containerNode5.GetRouteNode(l);
							if (!object.ReferenceEquals(nextRouteNode, node2) && parallelMoveNodes.Contains(nextRouteNode))
							{
								node2 = nextRouteNode;
								node = node2.GetMainNodeOfOtherMainNodeSide(containerNode5);
								break;
							}
						}
						if (node2 != null)
						{
							MoveNode(containerNode5, point);
							// A vertical route is moved only long enough to record the drop of
							// containerNode5, then moved back, and the walk stops.
							if (node2.Movement.Vector.IsParallel(Point.ZVector))
							{
								MoveNode(node2, point);
								selectionNodes.AddBoundary(containerNode5);
								selectionNodes.AddDrop(containerNode5, SetDrop(containerNode5));
								Point offsetMove3 = Point.Empty - point;
								MoveNode(node2, offsetMove3);
								break;
							}
							// The drop of the next node is taken before its route moves. When no
							// vertical route was crossed, that node becomes a junction if it can
							// change parts but cannot turn.
							PointArray value = SetDrop(node);
							MoveNode(node2, point);
							if (!isVerticalRoute)
							{
								if (node.Movement.CanChangeParts() && !node.Movement.CanTurn())
								{
									SetMovement(node, "Junction");
									node.Movement.Set("J");
								}
								selectionNodes.AddBoundary(node);
								selectionNodes.AddDrop(node, value);
								break;
							}
						}
						containerNode5 = node;
						node = null;
					}
				}
			}
			if (reachesFarEnd)
			{
				double length = 0.0;
				FacilityEntity facilityEntity4 = FindFacilityEntity(containerNode);
				// Far end reached: if the junction is separate, a between node of height length is
				// inserted 0.002 along the item vector past the route end. The method then returns
				// with the shift kept and no MoveEntities call.
				if (IsJunctionSeparate(junctionroutenodes, facilityEntity4, selectItem.No, false, ref length))
				{
					Point p3 = new Point(0.0, 0.0, length);
					Point p4 = selectItem.Vector * 0.002;
					Point point2 = junctionroutenodes[junctionroutenodes.Count - 1].GetRoutePointOfNodeSide(junctionroutenodes[junctionroutenodes.Count - 1 - 1]) + p4;
					BetweenNode(junctionroutenodes, point2, p3, selectItem, 0.0, true);
				}
				return;
			}
			// Undoes the temporary shift so MoveEntities applies offsetMove itself, together with
			// the recorded boundaries and drops.
			if (!offsetMove.IsEmpty())
			{
				Point offsetMove6 = Point.Empty - offsetMove;
				MoveNode(parallelMoveNodes, offsetMove6);
			}
			DbEntities dbEntities3 = new DbEntities();
			GetNodesEntities(parallelMoveNodes, ref dbEntities3);
			foreach (SelectionNodes item5 in MoveEntities(dbEntities3, selectionNodes, containerNode, offsetMove, viewport, false, false))
			{
				foreach (ContainerNode item6 in item5.Boundary)
				{
					// Boundary nodes that cannot change parts become Spot nodes when their entity
					// has a shape type other than "J" and its "動作タイプ" system data is "Spot". Their
					// surrounding nodes are then flagged InitAll.
					if (!item6.Movement.CanChangeParts())
					{
						FacilityEntity facilityEntity5 = FindFacilityEntity(item6);
						if (facilityEntity5 != null)
						{
							string partsShapeType3 = facilityEntity5.PartsShapeType;
							if (!string.IsNullOrEmpty(partsShapeType3) && partsShapeType3 != "J" && facilityEntity5.get_PartsSystemData("動作タイプ") == "Spot")
							{
								SetMovement(item6, "Spot");
								item6.Movement.Set(partsShapeType3);
								item6.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.InitAll);
							}
						}
					}
				}
			}
			// Straight-run adjustment is skipped when pasting.
			if (!isPaste)
			{
				ReplacementAdjustmentStraightRoute(parallelMoveNodes, viewport, isAllTurnAdjustment: false);
			}
		}

		/// <summary>
		/// Pass-through S nodes with exactly two connections are skipped, because runs start only
		/// from branching or end main nodes. For each connection, the last node of the path is
		/// replaced by the parallel nodes up to the next branching node. One collection is shared
		/// across all runs, and with isAllTurnAdjustment the run's nodes are removed from it first
		/// so they are adjusted again.
		/// </summary>
		private void ReplacementAdjustmentStraightRoute(List<ContainerNode> nodes, Viewport viewport, bool isAllTurnAdjustment)
		{
			ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
			foreach (ContainerNode node in nodes)
			{
				if (node.IsRoute() || !node.IsMainNode() || (node.IsShapeS() && node.ParentNodeCount + node.BranchNodeCount == 2))
				{
					continue;
				}
				for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
				{
					List<ContainerNode> list = node.GetNodesToRouteNode(i);
					if (list == null || list.Count <= 1)
					{
						continue;
					}
					List<ContainerNode> nodes_ParallelNodeToBranchingNodeOfOtherNodeSide = list[list.Count - 1].GetNodes_ParallelNodeToBranchingNodeOfOtherNodeSide(list[list.Count - 2]);
					if (nodes_ParallelNodeToBranchingNodeOfOtherNodeSide != null)
					{
						list.RemoveAt(list.Count - 1);
						list.AddRange(nodes_ParallelNodeToBranchingNodeOfOtherNodeSide);
						if (isAllTurnAdjustment)
						{
							foreach (ContainerNode item in list)
							{
								containerNodeCollection.Remove(item);
							}
						}
						AdjustmentStraightRoute(list, containerNodeCollection, viewport, isAllTurnAdjustment);
					}
				}
			}
		}

		/// <summary>
		/// Runs shorter than three nodes, and runs with any route already in adjustNodes, are left
		/// alone. isNotReverse keeps the order as given; otherwise the caller's list is reversed in
		/// place so that the end that cannot change parts, or else the end with a nonzero ID, comes
		/// first.
		/// </summary>
		private void AdjustmentStraightRoute(List<ContainerNode> straightNodes, ContainerNodeCollection adjustNodes, Viewport viewport, bool isNotReverse)
		{
			ContainerNode node = null;
			if (straightNodes == null || straightNodes.Count < 3)
			{
				return;
			}
			List<ContainerNode> list = new List<ContainerNode>();
			foreach (ContainerNode straightNode in straightNodes)
			{
				if (straightNode.IsRoute())
				{
					list.Add(straightNode);
					if (adjustNodes.Contains(straightNode))
					{
						return;
					}
				}
			}
			if (!isNotReverse)
			{
				if (straightNodes[0].Movement.CanChangeParts() && !straightNodes[straightNodes.Count - 1].Movement.CanChangeParts())
				{
					straightNodes.Reverse();
				}
				else if (straightNodes[0].ID == 0 && straightNodes[straightNodes.Count - 1].ID != 0)
				{
					straightNodes.Reverse();
				}
			}
			// The wedge list is built from the routes before any node moves and is transferred to
			// them afterwards.
			List<ContainerNode> wedgeList = GetWedgeList(list);
			for (int i = 0; i < straightNodes.Count; i++)
			{
				if (!straightNodes[i].IsRoute())
				{
					continue;
				}
				ContainerNode routeNode = straightNodes[i];
				int nextShapeIndex = i;
				// Finds the next S or C main node after this route. If there is none, nextShapeIndex becomes
				// -1 and the route is skipped.
				while (straightNodes[nextShapeIndex].IsRoute() || !straightNodes[nextShapeIndex].IsMainNode() || (!straightNodes[nextShapeIndex].IsShapeS() && !straightNodes[nextShapeIndex].IsShapeC()))
				{
					nextShapeIndex++;
					if (nextShapeIndex >= straightNodes.Count)
					{
						nextShapeIndex = -1;
						break;
					}
				}
				if (nextShapeIndex < 0)
				{
					continue;
				}
				ContainerNode containerNode = straightNodes[nextShapeIndex];
				node = null;
				Point maxMoveVector = new Point(0.0, 0.0, 0.0);
				Point moveVector = SetBackNode(routeNode, containerNode, ref node, false, false, true, viewport, ref maxMoveVector);
				if (!moveVector.IsEmpty())
				{
					MoveNode(containerNode, moveVector);
					TrimNode(containerNode);
				}
				else if (!maxMoveVector.IsEmpty() && !IsDisplayPrimitive(routeNode))
				{
					MoveNode(containerNode, maxMoveVector);
					TrimNode(containerNode);
				}
			}
			WedgeTransfer(wedgeList, list);
			// Recording the run makes later calls that share this collection skip any run
			// containing one of its routes.
			adjustNodes.Add(straightNodes);
		}
	}
}
