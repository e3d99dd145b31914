/*
 * Finds and groups the container nodes of a run so that parts can be capped, divided, deleted or
 * replaced. GetCapNodes collects pairs of joint-with-cleanout nodes and the nodes between them.
 * DivisionFirstLevel builds first-level chains from the nodes of given database entities.
 * DivisionLevel sorts those chains by the direction of the route they meet, producing second-level
 * runs, junction lists and delete lists that share one index. GetMainNodes_IncludedWedgeSplitter
 * and GetWedgeSplitterNode continue a chain across a wedge into the branch that splits it.
 * GetNodes_NonDisplayPipeDelete and GetReplacementNodes gather chains outward from one node;
 * GetReplacementNodes recurses and uses the shared allnodes collection to avoid revisiting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// For each input node, takes its joint-with-cleanout nodes and keeps only lists of exactly
		/// two. Each kept pair is widened with the inner nodes of the path from its first node to
		/// the main node. Every kept list is merged into one result, which is empty when the input
		/// is null or empty.
		/// </summary>
		private List<ContainerNode> GetCapNodes(ContainerNodeCollection nodes, bool mainRouteCheck)
		{
			int index;
			List<ContainerNode> joinWithCleanoutNodes;
			ContainerNode mainNodeOfOtherMainNodeSide;
			List<ContainerNode> nodesToMainNode;
			List<ContainerNode> containerNodes = new List<ContainerNode>();
			if (nodes != null && nodes.Count > 0)
			{
				foreach (ContainerNode node in nodes)
				{
					joinWithCleanoutNodes = GetJointwithCleanoutNodes(node, base.Database);
					if (joinWithCleanoutNodes != null)
					{
						// With mainRouteCheck set, a pair is dropped when the main node on the far
						// side has a route node that is neither in the input collection nor the
						// pair's first node.
						if (joinWithCleanoutNodes.Count == 2 && mainRouteCheck && (mainNodeOfOtherMainNodeSide = joinWithCleanoutNodes[0].GetMainNodeOfOtherMainNodeSide(joinWithCleanoutNodes[1])) != null)
						{
							index = 0;
							while (index < mainNodeOfOtherMainNodeSide.NodeCount)
							{
								// Once the pair has been dropped, stop scanning the remaining
								// route nodes.
								if (joinWithCleanoutNodes == null)
								{
									break;
								}
								if (!nodes.Contains(mainNodeOfOtherMainNodeSide.GetRouteNode(index)) && !object.ReferenceEquals(mainNodeOfOtherMainNodeSide.GetRouteNode(index), joinWithCleanoutNodes[0]))
								{
									joinWithCleanoutNodes = null;
								}
								index++;
							}
						}
						if (joinWithCleanoutNodes != null && joinWithCleanoutNodes.Count == 2)
						{
							nodesToMainNode = joinWithCleanoutNodes[0].GetNodes_ToMainNode();
							// A path of four or more nodes is trimmed at both ends and also loses
							// the pair's first node, so only the interior is added. For example,
							// [A,P,Q,M] with A as the first joint node leaves [P,Q].
							if (nodesToMainNode != null && nodesToMainNode.Count > 3)
							{
								nodesToMainNode.RemoveAt(0);
								nodesToMainNode.RemoveAt(nodesToMainNode.Count - 1);
								nodesToMainNode.Remove(joinWithCleanoutNodes[0]);
								ContainsAddRangeNodes(joinWithCleanoutNodes, nodesToMainNode);
							}
							ContainsAddRangeNodes(containerNodes, joinWithCleanoutNodes);
						}
					}
				}
			}
			// Keeps this instance reachable until the result is returned.
			GC.KeepAlive(this);
			return containerNodes;
		}

		private List<ContainerNode> GetCapNodes(ContainerNodeCollection nodes)
		{
			return this.GetCapNodes(nodes, false);
		}

		/// <summary>
		/// Wraps a plain list in a ContainerNodeCollection; a null list becomes an empty collection
		/// and gives an empty result.
		/// </summary>
		private List<ContainerNode> GetCapNodes(List<ContainerNode> nodes, bool mainRouteCheck)
		{
			ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
			if (nodes != null)
			{
				containerNodeCollection.Add(nodes);
			}
			GC.KeepAlive(this);
			return this.GetCapNodes(containerNodeCollection, mainRouteCheck);
		}

		private List<ContainerNode> GetCapNodes(List<ContainerNode> nodes)
		{
			return this.GetCapNodes(nodes, false);
		}

		private ContainerNode GetWedgeSplitterNode(ContainerNode wedgeParentRouteNode, ContainerNode wedgeNode, ChainedItem itemBase)
		{
			if (wedgeParentRouteNode != null && wedgeNode != null)
			{
				// Without a given item, the reference item is chained item 1 of the wedge's branch
				// route node when the wedge is on its parent side, and item 2 otherwise. If it
				// cannot be found, there is no splitter.
				if (itemBase == null)
				{
					ContainerNode wedgeBranchRouteNode = wedgeNode.GetWedgeBranchRouteNode();
					if (wedgeBranchRouteNode != null)
					{
						if (wedgeBranchRouteNode.IsParentSide(wedgeNode))
						{
							itemBase = this.GetChainedItem(wedgeBranchRouteNode, 1);
						}
						else
						{
							itemBase = this.GetChainedItem(wedgeBranchRouteNode, 2);
						}
					}
					if (itemBase == null)
					{
						return null;
					}
				}
				// Index 0 is skipped, and so is the wedge itself. The first other branch that
				// passes every test below is returned.
				for (int branchIndex = 1; branchIndex < wedgeParentRouteNode.BranchNodeCount; branchIndex++)
				{
					if (object.ReferenceEquals(wedgeParentRouteNode.get_Branch(branchIndex), wedgeNode))
					{
						continue;
					}
					ContainerNode wedgeBranchRouteNode1 = wedgeParentRouteNode.get_Branch(branchIndex).GetWedgeBranchRouteNode();
					if (wedgeBranchRouteNode1 != null && wedgeBranchRouteNode1.ID != 0)
					{
						Line line = wedgeBranchRouteNode1.Movement.GetLine();
						Point s = line.S;
						// Uses the end of the branch's route line that faces this branch: the
						// start point on the parent side, the end point otherwise. That point is
						// then projected onto the parent route line.
						if (!wedgeBranchRouteNode1.IsParentSide(wedgeParentRouteNode.get_Branch(branchIndex)))
						{
							Line line1 = wedgeBranchRouteNode1.Movement.GetLine();
							s = line1.E;
						}
						Line line2 = wedgeParentRouteNode.Movement.GetLine();
						Point point = line2.Project(s);
						FacilityEntity facilityEntity = this.FindFacilityEntity(wedgeBranchRouteNode1);
						if (facilityEntity != null)
						{
							ChainedItem chainedItem = facilityEntity.GetChainedItem(1);
							ChainedItem chainedItem1 = facilityEntity.GetChainedItem(2);
							if (chainedItem != null && chainedItem1 != null)
							{
								// Compares against whichever of the entity's two chained items
								// lies nearer the projected point.
								if (chainedItem.Point.Distance(point) > chainedItem1.Point.Distance(point))
								{
									chainedItem = chainedItem1;
								}
								// Rectangular metal duct overlaps are tested with a tolerance of
								// 1; other entities need an exact overlap.
								double lapTolerance = 1;
								if (!facilityEntity.IsRectMetalDuct())
								{
									lapTolerance = 0;
								}
								if (itemBase.IsLapOver_Part(chainedItem, lapTolerance))
								{
									// The branch counts as the splitter only if the step from its
									// end point to the projection does not point along the
									// reference item's vector, meaning the component is zero or
									// negative.
									Point point1 = point - s;
									if (!(point1.ComponentsOfVector(itemBase.Vector) > 0))
									{
										ContainerNode containerNode = wedgeParentRouteNode.get_Branch(branchIndex);
										GC.KeepAlive(this);
										return containerNode;
									}
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
				return null;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the main-node chain from selectedNode away from befornode. Without findLevel1, a
		/// chain ending at a wedge is extended through the wedge splitter into the branch beyond
		/// it. Chains of one node or fewer give an empty list.
		/// </summary>
		private List<ContainerNode> GetMainNodes_IncludedWedgeSplitter(ContainerNode selectedNode, ContainerNode befornode, bool findLevel1)
		{
			ContainerNode nodeToBranchingNodeOfOtherNodeSide;
			ContainerNode wedgeSplitterNode;
			ContainerNode wedgeBranchRouteNode;
			int nodeIndex;
			List<ContainerNode> containerNodes = new List<ContainerNode>();
			List<ContainerNode> mainNodesBentAndUnitCapRouteNode = this.GetMainNodes_BentAndUnitCapRouteNodes(selectedNode, befornode, findLevel1);
			if (mainNodesBentAndUnitCapRouteNode != null && mainNodesBentAndUnitCapRouteNode.Count > 1)
			{
				containerNodes.AddRange(mainNodesBentAndUnitCapRouteNode);
				// The splitter goes in front of the branch chain so that the appended part starts
				// at the split.
				if (!findLevel1 && mainNodesBentAndUnitCapRouteNode[mainNodesBentAndUnitCapRouteNode.Count - 1].IsWedgeNode())
				{
					nodeIndex = mainNodesBentAndUnitCapRouteNode.Count - 1;
					wedgeSplitterNode = this.GetWedgeSplitterNode(mainNodesBentAndUnitCapRouteNode[nodeIndex].GetWedgeParentRouteNode(), mainNodesBentAndUnitCapRouteNode[nodeIndex], null);
					if (wedgeSplitterNode != null)
					{
						wedgeBranchRouteNode = wedgeSplitterNode.GetWedgeBranchRouteNode();
						if (wedgeBranchRouteNode != null)
						{
							wedgeBranchRouteNode = wedgeSplitterNode.GetNodeOfNodeSide(wedgeBranchRouteNode);
							if (wedgeBranchRouteNode != null)
							{
								List<ContainerNode> mainNodesBentAndUnitCapRouteNodes = this.GetMainNodes_BentAndUnitCapRouteNodes(wedgeBranchRouteNode, wedgeSplitterNode, false);
								if (mainNodesBentAndUnitCapRouteNodes != null && mainNodesBentAndUnitCapRouteNodes.Count > 1)
								{
									mainNodesBentAndUnitCapRouteNodes.Insert(0, wedgeSplitterNode);
									containerNodes.AddRange(mainNodesBentAndUnitCapRouteNodes);
								}
							}
						}
					}
				}
			}
			// For first-level searches, one more node is appended: the branching node beyond the
			// last node, seen from the node before it. This only happens when that node is neither
			// a route nor able to change parts.
			if (containerNodes != null && containerNodes.Count > 1 && findLevel1)
			{
				nodeIndex = containerNodes.Count - 2;
				nodeToBranchingNodeOfOtherNodeSide = containerNodes[containerNodes.Count - 1].GetNodeToBranchingNodeOfOtherNodeSide(containerNodes[nodeIndex]);
				if (nodeToBranchingNodeOfOtherNodeSide != null && !nodeToBranchingNodeOfOtherNodeSide.Movement.CanChangeParts() && !nodeToBranchingNodeOfOtherNodeSide.IsRoute())
				{
					containerNodes.Add(nodeToBranchingNodeOfOtherNodeSide);
				}
			}
			GC.KeepAlive(this);
			return containerNodes;
		}
		/// <summary>
		/// Returns false when none of the entities maps to a non-route node. Otherwise, from each
		/// such node it follows every link into nodes not yet in allNodes, skipping links whose
		/// route node is a neck. Each chain that ends in a part able to change is recorded in both
		/// allNodes and level1Nodess.
		/// </summary>
		private bool DivisionFirstLevel(DbEntities entities, ref List<List<ContainerNode>> level1Nodess, ref ContainerNodeCollection allNodes, bool boxWithDiffuser)
		{
			List<ContainerNode> containerNodes;
			List<ContainerNode> mainNodesIncludedWedgeSplitter;
			ContainerNode containerNode;
			List<ContainerNode> nodesToRouteNode;
			int linkIndex;
			List<ContainerNode> containerNodes1 = new List<ContainerNode>();
			foreach (DbEntity value in entities.Values)
			{
				ContainerNode node = this.GetNode(value.ID);
				if (node == null || node.IsRoute())
				{
					continue;
				}
				containerNodes1.Add(node);
			}
			if (containerNodes1.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (ContainerNode containerNode1 in containerNodes1)
			{
				int parentNodeCount = 0;
				// Links are indexed over parent nodes and then branch nodes, so the bound is the
				// sum of both counts.
				while (parentNodeCount < containerNode1.ParentNodeCount + containerNode1.BranchNodeCount)
				{
					ContainerNode node1 = containerNode1.get_Node(parentNodeCount);
					if (node1 != null && !allNodes.Contains(node1) && !this.IsNeck(containerNode1.GetRouteNode(parentNodeCount)))
					{
						mainNodesIncludedWedgeSplitter = this.GetMainNodes_IncludedWedgeSplitter(node1, containerNode1, true);
						if (mainNodesIncludedWedgeSplitter != null && mainNodesIncludedWedgeSplitter.Count > 1)
						{
							mainNodesIncludedWedgeSplitter.Insert(0, containerNode1);
							// DivideNodesXorWT may return a second chain to process after this
							// one. When it returns null, the chain is instead trimmed with
							// RemoveNodesEdgeTToL.
							containerNodes = this.DivideNodesXorWT(mainNodesIncludedWedgeSplitter, entities);
							if (containerNodes == null)
							{
								this.RemoveNodesEdgeTToL(mainNodesIncludedWedgeSplitter);
							}
							// Runs at most twice: once on the chain and once on the divided
							// remainder, which is then cleared. Chains of two nodes or fewer are
							// skipped.
							while (mainNodesIncludedWedgeSplitter.Count > 2)
							{
								ContainerNode item1 = mainNodesIncludedWedgeSplitter[0];
								linkIndex = 0;
								if (0 < item1.ParentNodeCount + item1.BranchNodeCount)
								{
									do
									{
										containerNode = item1.GetRouteNode(linkIndex);
										if (this.IsNeck(containerNode))
										{
											nodesToRouteNode = containerNode.GetNodesToMainNodeOfParentSide();
											if (nodesToRouteNode != null)
											{
												if (nodesToRouteNode.Contains(item1))
												{
													nodesToRouteNode = containerNode.GetNodesToMainNodeOfBranchSide();
												}
												if (nodesToRouteNode != null)
												{
													// Nodes are inserted one at a time at the front, so
													// the neck path is prepended in reverse order. For
													// example, a path [x,y] in front of chain [n,...]
													// gives [y,x,n,...].
													while (nodesToRouteNode.Count > 0)
													{
														mainNodesIncludedWedgeSplitter.Insert(0, nodesToRouteNode[0]);
														nodesToRouteNode.RemoveAt(0);
													}
												}
											}
										}
										linkIndex++;
									}
									while (linkIndex < item1.ParentNodeCount + item1.BranchNodeCount);
								}
								ContainerNode item2 = mainNodesIncludedWedgeSplitter[mainNodesIncludedWedgeSplitter.Count - 1];
								// Only chains whose last node can change parts become level-one
								// groups; others are dropped without being added to allNodes.
								if (item2 != null && item2.Movement.CanChangeParts())
								{
									allNodes.Add(mainNodesIncludedWedgeSplitter);
									level1Nodess.Add(mainNodesIncludedWedgeSplitter);
								}
								mainNodesIncludedWedgeSplitter = containerNodes;
								containerNodes = null;
								if (mainNodesIncludedWedgeSplitter == null)
								{
									break;
								}
							}
						}
					}
					parentNodeCount++;
				}
			}
			// With boxWithDiffuser, each leftover node that has a single link through a neck also
			// forms a group. The group is that node followed by the neck's path on the side that
			// does not contain it, and the path must hold at least two nodes.
			if (boxWithDiffuser)
			{
				foreach (ContainerNode item3 in containerNodes1)
				{
					if (allNodes.Contains(item3) || item3.ParentNodeCount + item3.BranchNodeCount != 1)
					{
						continue;
					}
					ContainerNode routeNode = item3.GetRouteNode(0);
					if (!this.IsNeck(routeNode))
					{
						continue;
					}
					nodesToRouteNode = routeNode.GetNodesToMainNodeOfParentSide();
					if (nodesToRouteNode == null)
					{
						continue;
					}
					if (nodesToRouteNode.Contains(item3))
					{
						nodesToRouteNode = routeNode.GetNodesToMainNodeOfBranchSide();
					}
					if (nodesToRouteNode == null || nodesToRouteNode.Count <= 1)
					{
						continue;
					}
					nodesToRouteNode.Insert(0, item3);
					level1Nodess.Add(nodesToRouteNode);
					allNodes.Add(nodesToRouteNode);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Builds level-one chains and then walks them in order to form level-two runs along the
		/// route each chain meets. It also records, for each run, the start nodes of the chains on
		/// one side (haveJunctions) and the run trimmed to its route nodes (deleteNodess). It
		/// returns false if any chain breaks the shared direction or alignment.
		/// </summary>
		private bool DivisionLevel(DbEntities entities, Point rectangleNormal, ref List<List<ContainerNode>> level1Nodess, ref List<List<ContainerNode>> level2Nodess, ref List<List<ContainerNode>> deleteNodess, ref List<List<ContainerNode>> haveJunctions, ref ContainerNodeCollection allNodes, ref Point rectangleVector)
		{
			bool hasGroups;
			int runIndex;
			if (!this.DivisionFirstLevel(entities, ref level1Nodess, ref allNodes, false))
			{
				return false;
			}
			List<List<ContainerNode>> containerNodes1 = level1Nodess;
			if (containerNodes1 == null || containerNodes1.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			// point holds the flattened direction of the last accepted run; it starts as the X
			// axis and ends up in rectangleVector.
			Point point = Point.XVector;
			List<List<ContainerNode>> containerNodes2 = new List<List<ContainerNode>>();
			// Chains ending at a wedge, or at a node with three or more links, are moved to the
			// front so they are processed first. Simple chain ends go to the back.
			foreach (List<ContainerNode> level1Node in level1Nodess)
			{
				if (level1Node.Count <= 0)
				{
					continue;
				}
				if (!level1Node[level1Node.Count - 1].IsWedgeNode())
				{
					ContainerNode parentNodeCount = level1Node[level1Node.Count - 1];
					if (parentNodeCount.ParentNodeCount + parentNodeCount.BranchNodeCount <= 2)
					{
						containerNodes2.Add(level1Node);
						continue;
					}
				}
				containerNodes2.Insert(0, level1Node);
			}
			if (containerNodes2.Count > 0)
			{
				while (true)
				{
					List<ContainerNode> item1 = containerNodes2[0];
					containerNodes2.RemoveAt(0);
					if (item1.Count > 2)
					{
						List<ContainerNode> containerNodes4 = new List<ContainerNode>();
						List<ContainerNode> containerNodes5 = new List<ContainerNode>();
						ContainerNode item2 = item1[item1.Count - 1];
						ContainerNode routeNodeOtherRouteNode = this.GetRouteNode_OtherRouteNode(item2, allNodes);
						if (routeNodeOtherRouteNode != null)
						{
							Point vector = routeNodeOtherRouteNode.Movement.Vector;
							Point tiltToFlatVector = this.GetTiltToFlatVector(vector);
							// Once a run exists, a chain meeting a route in another direction is
							// allowed only if it ends in an L shape. In that case trailing nodes
							// are removed until a main, non-route node that can change parts meets
							// a route parallel to point.
							if (level2Nodess.Count > 0 && !point.IsParallel(tiltToFlatVector))
							{
								if (!item2.IsShapeL())
								{
									GC.KeepAlive(this);
									return false;
								}
								allNodes.Remove(item1[item1.Count - 1]);
								item1.RemoveAt(item1.Count - 1);
								if (item1.Count > 0)
								{
									do
									{
										if (!item1[item1.Count - 1].IsRoute() && item1[item1.Count - 1].IsMainNode() && item1[item1.Count - 1].Movement.CanChangeParts())
										{
											item2 = item1[item1.Count - 1];
											routeNodeOtherRouteNode = this.GetRouteNode_OtherRouteNode(item2, allNodes);
											if (routeNodeOtherRouteNode == null)
											{
												GC.KeepAlive(this);
												return false;
											}
											Point point1 = routeNodeOtherRouteNode.Movement.Vector;
											tiltToFlatVector = this.GetTiltToFlatVector(point1);
											if (point.IsParallel(tiltToFlatVector))
											{
												break;
											}
										}
										allNodes.Remove(item1[item1.Count - 1]);
										item1.RemoveAt(item1.Count - 1);
										item2 = null;
										routeNodeOtherRouteNode = null;
									}
									while (item1.Count > 0);
								}
								// If the trimming consumed the whole chain, no parallel route was
								// found and the division fails.
								if (routeNodeOtherRouteNode == null)
								{
									GC.KeepAlive(this);
									return false;
								}
							}
							point = tiltToFlatVector;
							// point2 is the in-plane direction across the run, perpendicular to
							// both the rectangle normal and the run direction. It is used to tell
							// the two sides of the run apart.
							Point point2 = Point.Cross(rectangleNormal, tiltToFlatVector);
							List<ContainerNode> mainNodesIncludedWedgeSplitter = this.GetMainNodes_IncludedWedgeSplitter(routeNodeOtherRouteNode, routeNodeOtherRouteNode.Parent, false);
							int nodesIndexByLevel1Nodes = this.GetNodesIndexByLevel1Nodes(mainNodesIncludedWedgeSplitter, level1Nodess);
							this.RemoveNodesEdgeTToL(mainNodesIncludedWedgeSplitter, nodesIndexByLevel1Nodes, rectangleNormal, point);
							List<ContainerNode> mainNodesIncludedWedgeSplitter1 = this.GetMainNodes_IncludedWedgeSplitter(routeNodeOtherRouteNode, routeNodeOtherRouteNode.get_Branch(0), false);
							int level1Index = this.GetNodesIndexByLevel1Nodes(mainNodesIncludedWedgeSplitter1, level1Nodess);
							this.RemoveNodesEdgeTToL(mainNodesIncludedWedgeSplitter1, level1Index, rectangleNormal, point);
							// The chains on both sides of the route node are joined into one run.
							// The branch-side chain loses the route node, is reversed, and has the
							// parent-side chain appended. Nodes already in allNodes are then
							// removed.
							if (mainNodesIncludedWedgeSplitter != null && mainNodesIncludedWedgeSplitter.Count > 1 && mainNodesIncludedWedgeSplitter1 != null && mainNodesIncludedWedgeSplitter1.Count > 1)
							{
								mainNodesIncludedWedgeSplitter1.Remove(routeNodeOtherRouteNode);
								mainNodesIncludedWedgeSplitter1.Reverse();
								mainNodesIncludedWedgeSplitter1.AddRange(mainNodesIncludedWedgeSplitter);
								ContainsRemoveNodes(mainNodesIncludedWedgeSplitter1, allNodes);
								this.RemoveNodesParallelMoveVectorRoute(rectangleNormal, point2, level1Nodess, mainNodesIncludedWedgeSplitter1);
							}
							if (mainNodesIncludedWedgeSplitter1 != null && mainNodesIncludedWedgeSplitter1.Count > 2)
							{
								// The current chain's first node defines the reference side. The
								// side is the sign of point2's component along the unit offset
								// from the chain's last node to its Plane.Project result.
								containerNodes4.Add(item1[0]);
								Point orignPoint = item1[0].Movement.OrignPoint;
								Point point3 = ValleLia.Math.Plane.Project(item2.Movement.OrignPoint, rectangleNormal, orignPoint);
								orignPoint = item2.Movement.OrignPoint;
								Point point4 = point3 - orignPoint;
								Point point5 = point4.UnitVector();
								bool componentsOfVector = point2.ComponentsOfVector(point5) > 0;
								// Every queued chain meeting this same run is consumed here. Each
								// one must meet it in the run direction, and its start node is
								// filed under the same side or the other side.
								for (runIndex = 0; runIndex < containerNodes2.Count; runIndex++)
								{
									int lastIndex = containerNodes2[runIndex].Count - 1;
									ContainerNode item3 = containerNodes2[runIndex][lastIndex];
									ContainerNode routeNodeOtherRouteNode1 = this.GetRouteNode_OtherRouteNode(item3, allNodes);
									if (routeNodeOtherRouteNode1 != null && mainNodesIncludedWedgeSplitter1.Contains(routeNodeOtherRouteNode1))
									{
										Point vector1 = routeNodeOtherRouteNode1.Movement.Vector;
										Point tiltToFlatVector1 = this.GetTiltToFlatVector(vector1);
										if (!point.IsParallel(tiltToFlatVector1))
										{
											GC.KeepAlive(this);
											return false;
										}
										Point orignPoint1 = containerNodes2[runIndex][0].Movement.OrignPoint;
										Point point6 = ValleLia.Math.Plane.Project(item3.Movement.OrignPoint, rectangleNormal, orignPoint1);
										Point point7 = item3.Movement.OrignPoint;
										Point point8 = point6 - point7;
										Point point9 = point8.UnitVector();
										bool sameSide = (point2.ComponentsOfVector(point9) > 0 ? true : false);
										if (sameSide == componentsOfVector)
										{
											if (!containerNodes4.Contains(containerNodes2[runIndex][0]) && !containerNodes5.Contains(containerNodes2[runIndex][0]))
											{
												containerNodes4.Add(containerNodes2[runIndex][0]);
											}
										}
										else if (!containerNodes4.Contains(containerNodes2[runIndex][0]) && !containerNodes5.Contains(containerNodes2[runIndex][0]))
										{
											containerNodes5.Add(containerNodes2[runIndex][0]);
										}
										containerNodes2.RemoveAt(runIndex);
										// Compensates for the removal so the chain that shifted
										// into this index is not skipped.
										runIndex--;
									}
								}
								// All start nodes on one side must line up: each projection has to
								// lie near zero distance from the line through the first start
								// node along point. Otherwise the division fails.
								if (containerNodes4.Count > 0)
								{
									Point point10 = containerNodes4[0].Movement.OrignPoint + point;
									Point orignPoint2 = containerNodes4[0].Movement.OrignPoint;
									Line line = new Line(orignPoint2, point10);
									Point point11 = ValleLia.Math.Plane.Project(line.S, rectangleNormal, line.E);
									line.E = point11;
									int sameSideIndex = 1;
									if (1 < containerNodes4.Count)
									{
										do
										{
											Point orignPoint3 = containerNodes4[sameSideIndex].Movement.OrignPoint;
											Point point12 = ValleLia.Math.Plane.Project(containerNodes4[0].Movement.OrignPoint, rectangleNormal, orignPoint3);
											if (!ValleLia.Math.Calc.IsNearZero(line.Distance(point12)))
											{
												GC.KeepAlive(this);
												return false;
											}
											sameSideIndex++;
										}
										while (sameSideIndex < containerNodes4.Count);
									}
									if (containerNodes5.Count > 0)
									{
										Point orignPoint4 = containerNodes5[0].Movement.OrignPoint + point;
										Point point13 = containerNodes5[0].Movement.OrignPoint;
										Line line1 = new Line(point13, orignPoint4);
										Point point14 = ValleLia.Math.Plane.Project(line1.S, rectangleNormal, line1.E);
										line1.E = point14;
										int otherSideIndex = 1;
										if (1 < containerNodes5.Count)
										{
											do
											{
												Point point15 = containerNodes5[otherSideIndex].Movement.OrignPoint;
												Point point16 = ValleLia.Math.Plane.Project(containerNodes5[0].Movement.OrignPoint, rectangleNormal, point15);
												if (!ValleLia.Math.Calc.IsNearZero(line1.Distance(point16)))
												{
													GC.KeepAlive(this);
													return false;
												}
												otherSideIndex++;
											}
											while (otherSideIndex < containerNodes5.Count);
										}
									}
								}
								// Each side becomes its own entry. When both sides have start
								// nodes, the run is added a second time so that level2Nodess and
								// haveJunctions stay index-aligned.
								level2Nodess.Add(mainNodesIncludedWedgeSplitter1);
								haveJunctions.Add(containerNodes4);
								if (containerNodes5.Count > 0)
								{
									level2Nodess.Add(ContainsCombineNodes(level2Nodess[level2Nodess.Count - 1], new List<ContainerNode>()));
									haveJunctions.Add(containerNodes5);
								}
							}
						}
					}
					if (containerNodes2.Count <= 0)
					{
						break;
					}
				}
			}
			// Each delete list is the run with leading non-route nodes stripped from both ends.
			// The list is reversed twice, so the original order is kept; a run with no route node
			// gives an empty list.
			for (int i = 0; i < level2Nodess.Count; i++)
			{
				List<ContainerNode> containerNodes6 = ContainsCombineNodes(level2Nodess[i], new List<ContainerNode>());
				for (uint j = 2; j > 0; j = j - 1)
				{
					if (containerNodes6.Count > 0)
					{
						while (true)
						{
							if (containerNodes6[0].IsRoute())
							{
								break;
							}
							containerNodes6.RemoveAt(0);
							if (containerNodes6.Count <= 0)
							{
								break;
							}
						}
					}
					containerNodes6.Reverse();
				}
				deleteNodess.Add(containerNodes6);
			}
			// Entries are merged pairwise. When the combined junction list is as long as both
			// together, they stay separate unless the offset between their first junctions and its
			// projection is parallel to the run direction.
			for (int k = 0; k < level2Nodess.Count - 1; k++)
			{
				for (int otherIndex = k + 1; otherIndex < level2Nodess.Count; otherIndex++)
				{
					List<ContainerNode> item4 = ContainsCombineNodes(haveJunctions[k], haveJunctions[otherIndex]);
					int junctionTotal = haveJunctions[otherIndex].Count + haveJunctions[k].Count;
					if (item4.Count == junctionTotal)
					{
						Point orignPoint5 = haveJunctions[otherIndex][0].Movement.OrignPoint;
						Point point17 = ValleLia.Math.Plane.Project(haveJunctions[k][0].Movement.OrignPoint, rectangleNormal, orignPoint5);
						Point point18 = haveJunctions[k][0].Movement.OrignPoint - point17;
						if (!point18.IsParallel(point))
						{
							continue;
						}
					}
					haveJunctions[k] = item4;
					haveJunctions.RemoveAt(otherIndex);
					List<ContainerNode> containerNodes8 = ContainsCombineNodes(level2Nodess[k], level2Nodess[otherIndex]);
					level2Nodess[k] = containerNodes8;
					level2Nodess.RemoveAt(otherIndex);
					List<ContainerNode> item8 = ContainsCombineNodes(deleteNodess[k], deleteNodess[otherIndex]);
					deleteNodess[k] = item8;
					deleteNodess.RemoveAt(otherIndex);
					// The merged-away entry was removed, so the same index is checked again
					// against entry k.
					otherIndex--;
				}
			}
			for (int l = 0; l < level2Nodess.Count; l++)
			{
				allNodes.Add(level2Nodess[l]);
			}
			// rectangleVector receives the last run direction, and true is returned only if at
			// least one level-two run was formed.
			rectangleVector = point;
			List<List<ContainerNode>> containerNodes10 = level2Nodess;
			if (containerNodes10 != null && containerNodes10.Count != 0)
			{
				hasGroups = true;
			}
			else
			{
				GC.KeepAlive(this);
				hasGroups = false;
			}
			return hasGroups;
		}
		/// <summary>
		/// Starting from an unnumbered end node (ID 0) with exactly one link, collects the path
		/// through its neighbour to the next main node. The path is returned only when it qualifies
		/// as a deletable, non-display run; otherwise the result is null.
		/// </summary>
		private List<ContainerNode> GetNodes_NonDisplayPipeDelete(ContainerNode node, Point vector, bool notchOnly)
		{
			ContainerNode containerNode;
			List<ContainerNode> containerNodes;
			ContainerNode containerNode1;
			if (node == null)
			{
				return null;
			}
			if (node.ParentNodeCount + node.BranchNodeCount == 1 && node.ID == 0 && node.get_Node(0) != null)
			{
				containerNode = node.get_Node(0);
				containerNodes = containerNode.GetNodesToMainNodeOfOtherNodeSide(node);
				if (containerNodes != null && containerNodes.Count >= 2)
				{
					Point vector1 = containerNode.Movement.Vector;
					// A neighbour pointing off the given vector is accepted only when its line has
					// zero length and the path ends at a proxy.
					if (!vector.IsParallel(vector1))
					{
						Line line = containerNode.Movement.GetLine();
						if (!line.IsZeroLength() || !containerNodes[containerNodes.Count - 1].Movement.IsProxy())
						{
							return null;
						}
					}
					// The path must run from a route node with fewer than three links to a part
					// that can change, and the neighbour's entity must exist and not be a display
					// primitive.
					if (!containerNodes[containerNodes.Count - 1].Movement.CanChangeParts() || !containerNodes[0].Movement.IsRoute())
					{
						return null;
					}
					containerNode1 = containerNodes[0];
					if (containerNode1.ParentNodeCount + containerNode1.BranchNodeCount >= 3)
					{
						return null;
					}
					FacilityEntity facilityEntity = this.FindFacilityEntity(containerNode);
					if (facilityEntity == null || facilityEntity.IsDisplayPrimitive())
					{
						return null;
					}
					containerNodes.Insert(0, node);
					// A path ending at a proxy is extended by the notch beyond it. With notchOnly,
					// this happens only when the path has at most three nodes, counting the start
					// node.
					if (containerNodes[containerNodes.Count - 1].Movement.IsProxy() && (!notchOnly || containerNodes.Count <= 3))
					{
						int secondLastIndex = containerNodes.Count - 2;
						int lastIndex = containerNodes.Count - 1;
						ContainerNode nodeToBranchingNodeOfOtherNodeSide = containerNodes[lastIndex].GetNodeToBranchingNodeOfOtherNodeSide(containerNodes[secondLastIndex]);
						if (nodeToBranchingNodeOfOtherNodeSide != null && nodeToBranchingNodeOfOtherNodeSide.Movement.IsNotch())
						{
							containerNodes.Add(nodeToBranchingNodeOfOtherNodeSide);
						}
					}
					FacilityEntity facilityEntity1 = this.FindFacilityEntity(containerNodes[containerNodes.Count - 1]);
					// With notchOnly, the last node must be a notch entered through port 2 from
					// the node before it; otherwise nothing is returned.
					if (notchOnly)
					{
						int secondLastIndex = containerNodes.Count - 2;
						int lastIndex = containerNodes.Count - 1;
						if (containerNodes[lastIndex].GetPortNo(containerNodes[secondLastIndex]) != 2)
						{
							facilityEntity1 = null;
						}
						else if (!containerNodes[containerNodes.Count - 1].Movement.IsNotch())
						{
							facilityEntity1 = null;
						}
					}
					if (facilityEntity1 != null)
					{
						GC.KeepAlive(this);
						return containerNodes;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the chain to allnodes and spreads outward from its last node to the main nodes on
		/// its parent and branch sides and to its wedges, recursing into each path. Because
		/// allnodes is checked first, a node already reached ends that branch of the recursion.
		/// </summary>
		private void GetReplacementNodes(List<ContainerNode> nodeRouteNodes, ContainerNodeCollection allnodes, bool isSizeChange)
		{
			if (nodeRouteNodes == null || nodeRouteNodes.Count < 2)
			{
				GC.KeepAlive(this);
				return;
			}
			ContainerNode item = nodeRouteNodes[nodeRouteNodes.Count - 1];
			if (allnodes.Contains(item))
			{
				GC.KeepAlive(this);
				return;
			}
			allnodes.Add(nodeRouteNodes);
			List<ContainerNode> nodesToMainNodeOfParentSide = item.GetNodesToMainNodeOfParentSide();
			// Two passes: the parent side first, then the branch side.
			uint sidesLeft = 2;
			do
			{
				if (nodesToMainNodeOfParentSide != null && nodesToMainNodeOfParentSide.Count > 1)
				{
					ContainerNode item1 = nodesToMainNodeOfParentSide[nodesToMainNodeOfParentSide.Count - 1];
					if (!allnodes.Contains(item1))
					{
						bool isMove = !isSizeChange;
						if (this.IsReplacementAdjustmentNode(item1, isMove))
						{
							bool recursed = false;
							int linkIndex = 0;
							if (0 < item1.ParentNodeCount + item1.BranchNodeCount)
							{
								do
								{
									List<ContainerNode> nodesToRouteNode = item1.GetNodesToRouteNode(linkIndex);
									// recursed becomes true as soon as any link of the adjustment
									// node leads somewhere other than back to item. This holds
									// even when the path is null or too short for the recursive
									// call to add anything.
									if (nodesToRouteNode == null || nodesToRouteNode.Count <= 1 || !object.ReferenceEquals(nodesToRouteNode[nodesToRouteNode.Count - 1], item))
									{
										recursed = true;
										this.GetReplacementNodes(nodesToRouteNode, allnodes, isSizeChange);
									}
									linkIndex++;
								}
								while (linkIndex < item1.ParentNodeCount + item1.BranchNodeCount);
							}
							// When a move, not a size change, finds only paths leading back to
							// item, the side path itself is recorded.
							if (!recursed && !isSizeChange)
							{
								allnodes.Add(nodesToMainNodeOfParentSide);
							}
						}
					}
				}
				nodesToMainNodeOfParentSide = item.GetNodesToMainNodeOfBranchSide();
				sidesLeft--;
			}
			while (sidesLeft > 0);
			FacilityEntity facilityEntity = this.FindFacilityEntity(item);
			// For size changes, wedge paths are not followed past a pipe.
			if (isSizeChange && facilityEntity != null && facilityEntity.IsPipe())
			{
				GC.KeepAlive(this);
				return;
			}
			// Every link of every wedge on item is followed, except paths that end back at item.
			List<ContainerNode> wedgeList = this.GetWedgeList(item);
			if (wedgeList != null && wedgeList.Count > 0)
			{
				for (int i = 0; i < wedgeList.Count; i++)
				{
					int linkIndex = 0;
					ContainerNode containerNode = wedgeList[i];
					if (0 < containerNode.ParentNodeCount + containerNode.BranchNodeCount)
					{
						do
						{
							List<ContainerNode> nodesToRouteNode1 = wedgeList[i].GetNodesToRouteNode(linkIndex);
							if (nodesToRouteNode1 != null && !object.ReferenceEquals(item, nodesToRouteNode1[nodesToRouteNode1.Count - 1]))
							{
								this.GetReplacementNodes(nodesToRouteNode1, allnodes, isSizeChange);
							}
							linkIndex++;
						}
						while (linkIndex < wedgeList[i].ParentNodeCount + wedgeList[i].BranchNodeCount);
					}
				}
			}
		}
	}
}
