/*
 * Computes per-node volumes across a container's node tree and builds the lookup data used to sort
 * and list drawing layers. Calc_GetEdgeNodes collects terminal nodes into an edges list and start
 * nodes into a parentEdges list, and the two Sort methods order such lists with container-aware
 * comparers. Calc_SetVolumeFromBranchEdge walks upward from each terminal that has an edge volume.
 * It writes that volume onto pass-through nodes until it reaches a branching node, where sibling
 * branches are split or auto-distributed through Calc_SetVolumeFromParent. The layer half fills a
 * LayerComparer only with the purpose, layer-count and group lookups it reports needing, and turns
 * sorted layers into tree-view items.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using System.Windows.Forms;
using Forms = ValleLia.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// For each terminal with a non-zero entry in edgeVolumes, records that volume in
		/// inputVolumes and volumes, then climbs toward the parent side. Pass-through nodes take
		/// the same volume, and the first branching node reached has its other branches handled
		/// before the climb stops.
		/// </summary>
		private void Calc_SetVolumeFromBranchEdge(Boolean ductMode, List<ContainerNode> parentEdges, List<ContainerNode> edges,
			Dictionary<ContainerNode, Double> edgeVolumes, CalcVolumes volumes, Dictionary<uint, double> inputVolumes)
		{
			// IDs already given a volume during this call. The set is shared by all terminals, so
			// a node reached from two terminals keeps the first value, and a branching node is
			// distributed only once.
			HashSet<uint> exist = new HashSet<uint>();
			foreach (ContainerNode terminalNode in edges)
			{
				if (edgeVolumes.ContainsKey(terminalNode) == false)
					continue;
				if (exist.Contains(terminalNode.ID))
					continue;
				FacilityEntity terminalEntity = this.FindEntity(terminalNode.ID) as FacilityEntity;
				if (terminalEntity == null)
					continue;
				Container container = terminalEntity.GetContainer();
				if (container == null)
					continue;
				// Terminals whose volume is zero are skipped entirely, so nothing upstream of them
				// is written.
				Double volume = edgeVolumes[terminalNode];
				if (volume == 0)
					continue;
				inputVolumes[terminalNode.ID] = volume;
				volumes[terminalNode.ID] = volume;
				exist.Add(terminalNode.ID);
				ContainerNode parent = terminalNode.Parent;
				ContainerNode beforeParent = terminalNode;
				if (parent == null)
					continue;
				// Each pass either steps through a two-connection node (continue) or handles one
				// branching node and leaves through the break at the end.
				do {
					// A node with exactly two connections carries the arriving flow unchanged.
					// Nodes with ID 0 are walked through but never stored, because 0 is not used
					// as an entity key anywhere here.
					if (parent.NodeCount == 2 && !exist.Contains(parent.ID))
					{
						if (parent.ID != 0)
						{
							volumes[parent.ID] = volume;
							exist.Add(parent.ID);
						}
						Boolean stopAtJunction = false;
						// A junction stops the walk unless it resolves to a Chamber whose
						// DivideSimulation is false. A stopped junction falls through and is
						// treated as a branching node below.
						if (parent.Movement.IsJunction())
						{
							Chamber chamber = this.FindEntity(parent.ID) as Chamber;
							if (chamber == null || chamber.DivideSimulation)
								stopAtJunction = true;
						}
						if (!stopAtJunction)
						{
							ContainerNode beforeNode = parent;
							// Steps to the neighbour on the far side from beforeParent, so the
							// walk never turns back the way it came.
							parent = parent.GetNodeToBranchingNodeOfOtherNodeSide(beforeParent);
							beforeParent = beforeNode;
							continue;
						}
					}
					if (parent == null)
						break;
					// A branching node that is already in exist was handled from another terminal.
					// Stopping here prevents its siblings from being counted twice.
					if (exist.Contains(parent.ID))
						break;
					if (parent.ID != 0)
						exist.Add(parent.ID);
					// Starts with the arriving branch's volume. Every sibling that ends at a
					// terminal with its own volume is added, and the total is subtracted from the
					// parent's volume before the rest is shared.
					Double autoSimulationTotalVolume = volume;
					ContainerNodeCollection autoSimulationNodes = new ContainerNodeCollection();
					for (int i = 0; i < parent.NodeCount; ++i)
					{
						// Siblings are the neighbours other than the arrival side and nodes
						// already visited. A wedge node counts only if its route's parent main
						// node is itself, and any other node counts only if it hangs directly
						// under this parent, which keeps the upstream neighbour out.
						ContainerNode node = parent.get_Node(i);
						if (exist.Contains(node.ID))
							continue;
						if (object.ReferenceEquals(node, beforeParent))
							continue;
						if (node.IsWedgeNode())
						{
							ContainerNode mainBranch = node.GetWedgeBranchRouteNode();
							if (mainBranch != null)
							{
								if (!object.ReferenceEquals(mainBranch.Parent.GetMainNode(), node))
									continue;
							}
						}
						else
						{
							if (!object.ReferenceEquals(node.Parent, parent))
								continue;
						}
						List<ContainerNode> nodes;
						// Collects the run of nodes from this sibling up to the next branch. A
						// route parent uses the sibling directly, and otherwise the route node at
						// the same index is used; when that index has no route node, the sibling
						// is skipped.
						if (parent.IsRoute() && !node.IsWedgeNode())
						{ 
							nodes = container.GetNodes_ToBunki(node, parent);
						}
						else
						{
							if (parent.GetRouteNode(i) == null)
								continue;
							nodes = container.GetNodes_BunkiToBunki(parent.GetRouteNode(i));
						}
						if (nodes.Count > 1)
						{
							// The branch counts as ending at a terminal when its last or
							// second-to-last node is in edges.
							if (edges.Contains(nodes[nodes.Count - 1]) || edges.Contains(nodes[nodes.Count - 2]))
							{ 
								if (edgeVolumes.ContainsKey(nodes[nodes.Count - 1]))
								{
									// volume is set afresh for each sibling: its own edge volume,
									// or zero when neither end node has one.
									volume = edgeVolumes[nodes[nodes.Count - 1]];
								}
								else if (edgeVolumes.ContainsKey(nodes[nodes.Count - 2]))
								{
									volume = edgeVolumes[nodes[nodes.Count - 2]];
								}
								else
								{
									volume = 0;
								}
								// A fixed sibling writes its own volume onto each unvisited real
								// node of its run, except the parent. It then skips the
								// auto-distribution list.
								if (volume != 0)
								{
									autoSimulationTotalVolume = autoSimulationTotalVolume + volume;
									foreach (ContainerNode n in nodes)
									{
										if (exist.Contains(n.ID))
											continue;
										if (n.ID == 0)
											continue;
										if (object.ReferenceEquals(n, parent))
											continue;
										volumes[n.ID] = volume;
										exist.Add(n.ID);
									}
									continue;
								}
								else if (nodes[nodes.Count - 1].IsShapeC() && nodes[nodes.Count - 1].ID != 0)
                                {
									int index = nodes.Count - 1;
									FacilityEntity fe = FindEntity(nodes[index].ID) as FacilityEntity;
                                    if (fe != null)
                                    {
										if (!fe.IsEdgeWovenWire())
										{ 
											continue;
										}
                                    }
                                }
							}
						}
						autoSimulationNodes.Add(node);
					}
					// Leftover volume is shared only when the branching node allows auto
					// distribution; otherwise the collected siblings receive nothing here.
					if (this.Calc_IsAutoDistributeVolume(parent))
					{
						GetRouteArg funcArg = new GetRouteArg();
						funcArg.UpperFlag = true;
						funcArg.LowerFlag = false;
						funcArg.JunctionFlag = true;
						funcArg.AddInpreMachine = true;
						funcArg.BoxFlag = true;
						foreach (ContainerNode node in autoSimulationNodes)
						{
							// Siblings get nothing unless the parent already has an entry in
							// volumes.
							Double parentVolume = 0;
							if (volumes.ContainsKey(parent.ID))
							{
								parentVolume = volumes[parent.ID];
								List<ContainerNode> parentEndNodes = new List<ContainerNode>();
								ContainerNodeCollection endNodes;
								if (node.IsWedgeNode())
								{
									// For a wedge node the downstream search starts from its
									// branch route node, and the wedge node is then added by hand.
									endNodes = container.GetNodesWithParameter(funcArg, node.GetWedgeBranchRouteNode());
									endNodes.Add(node);
								}
								else
								{
									endNodes = container.GetNodesWithParameter(funcArg, node);
								}
								foreach (ContainerNode endNode in endNodes)
								{
									// Clears stale volumes on every downstream real node before
									// they are recomputed from this branch's share.
									if (endNode.ID != 0)
										volumes[endNode.ID] = 0;
									if (edges.Contains(endNode))
										parentEndNodes.Add(endNode);
								}
								// Makes sure the sibling itself is among the start nodes passed
								// on.
								if (parentEndNodes.Contains(node) == false)
									parentEndNodes.Add(node);
								// A temporary edge volume is put on the sibling. If the sibling
								// had no edge volume, the entry is removed afterwards; if it had
								// one, the old value is written back to both edgeVolumes and
								// inputVolumes.
								ContainerNode beforeEdgeNode = null;
								double beforeEdgeVolume = 0d;
								if (edgeVolumes.ContainsKey(node) == false)
								{
									beforeEdgeNode = node;
								}
								else
								{
									beforeEdgeVolume = edgeVolumes[node];
								}
								// Equal share of what is left. Example: parent 1000, arriving
								// branch 300 and one fixed sibling 200 give a total of 500; with
								// two auto siblings, each gets (1000 − 500) / 2 = 250.
								edgeVolumes[node] = (parentVolume - autoSimulationTotalVolume) / autoSimulationNodes.Count;
								Calc_SetVolumeFromParent(ductMode, parentEndNodes, edgeVolumes, volumes, inputVolumes, true);
								if (beforeEdgeNode != null)
									edgeVolumes.Remove(beforeEdgeNode);
								else
								{
									edgeVolumes[node] = beforeEdgeVolume;
									inputVolumes[node.ID] = beforeEdgeVolume;
								}
							}
						}
					}
					break;
				} while (parent != null);
			}
		}
		/// <summary>
		/// 端から始まるエッジの納まり端部取得
		/// </summary>
		private void Calc_GetEdgeNodes(Container container, ContainerNodeCollection allNodes
			, List<ContainerNode> edges, List<ContainerNode> parentEdges, HashSet<UInt32> exist)
		{
			// A node with a non-zero ID is processed only the first time its ID is seen. Nodes
			// with ID 0 are processed every time.
			foreach (ContainerNode node in allNodes)
			{
				if (node.ID != 0)
				{
					if (!exist.Contains(node.ID))
						exist.Add(node.ID);
					else if (node.ID != 0)
						continue;
				}
				// Leaf nodes with no branches. An unnamed leaf under a route adds the route's main
				// node to edges. A real non-route leaf adds itself when it is a non-dividing
				// chamber or is not a junction.
				if (node.BranchNodeCount == 0)
				{
					if (node.ID == 0 && node.Parent != null && node.Parent.GetMainNode().Movement.IsRoute())
					{
						if (edges.Contains(node.Parent.GetMainNode()) == false)
						{
							edges.Add(node.Parent.GetMainNode());
						}
					}
					else if (node.ID != 0 && node.Movement.IsRoute() == false)
					{
						FacilityEntity fE = FindEntity(node.ID) as FacilityEntity;
						if (Calc_IsNoDivideChamber(fE) || !node.Movement.IsJunction())
						{
							if (edges.Contains(node) == false)
							{
								edges.Add(node);
							}
						}
					}
				}
				else if (node.BranchNodeCount == 1)
				{
					ContainerNode branch = null;
					if (node.get_Branch(0) != null)
					{
						branch = node.get_Branch(0);
					}
					if (branch != null)
					{
						// A single-connection, non-route, non-junction node that is the parent of
						// its only branch is a start point, so it goes into parentEdges.
						if (node.NodeCount == 1 && node.ID != 0 && node.IsRoute() == false && object.ReferenceEquals(branch.Parent, node) && !node.IsJunction())
						{
							if (parentEdges.Contains(node) == false)
							{
								parentEdges.Add(node);
							}
						}
						else if (branch.Movement.IsJunction() || !branch.Movement.CanTurn() && !branch.Movement.CanChangeParts() && !branch.Movement.IsRoute())
						{
							FacilityEntity h = FindEntity(branch.ID) as FacilityEntity;
							// This continue also skips the parent-side checks below for this node.
							if (h == null)
								continue;
							// Non-dividing chambers are skipped, and so are Valves unless they are
							// sprinkler pipes without extended chained items. Non-junction "S"
							// shapes are also skipped; a diffuser-capable entity adds the branch
							// itself, and any other entity adds this node.
							if (Calc_IsNoDivideChamber(h) == false && (h.GetType() == typeof(Valve) == false || (h.IsPipe_Sprinkler() && (h.ChainedItems == null || h.ChainedItems.IsExistExtendChainedItem() == false))))
							{
								if (branch.Movement.IsJunction() == false && branch.Movement.ShapeType == "S")
								{
									continue;
								}
								else
								{
									if (h.CanSetAirVolumeDiffuser())
									{
										if (edges.Contains(branch) == false)
											edges.Add(branch);
									}
									else
									{
										if (edges.Contains(node) == false)
											edges.Add(node);
									}
								}
							}
							else
							{
								continue;
							}
						}
					}
				}
				if (node.Parent == null)
				{
					// For root nodes, an unnamed root whose first branch belongs to a route adds
					// that route's main node to parentEdges, unless it is already in edges.
					if (node.ID == 0 && node.BranchNodeCount != 0 && node.get_Branch(0).GetMainNode().Movement.IsRoute())
					{
						if (parentEdges.Contains(node.get_Branch(0).GetMainNode()) == false && edges.Contains(node.get_Branch(0).GetMainNode()) == false)
						{
							parentEdges.Add(node.get_Branch(0).GetMainNode());
						}
					}
					else if (node.ID != 0 && node.Movement.IsRoute() == false)
					{
						// A real root must have exactly one connection, and a root junction must
						// also be a non-dividing chamber. Its route decides the direction: if the
						// node is the route parent's main node it goes into parentEdges, and if it
						// is the main node of the route's first branch it goes into edges.
						FacilityEntity fE = FindEntity(node.ID) as FacilityEntity;
						if (node.Movement.IsJunction() == false)
						{
							if (node.NodeCount != 1)
								continue;
						}
						else if (node.NodeCount != 1 || Calc_IsNoDivideChamber(fE) == false)
							continue;
						ContainerNode route = node.GetRouteNode(0);
						if (route != null)
						{
							if (route.Parent != null && object.ReferenceEquals(route.Parent.GetMainNode(), node))
							{
								if (parentEdges.Contains(node) == false)
								{
									parentEdges.Add(node);
								}
							}
							else if (route.get_Branch(0) != null && object.ReferenceEquals(route.get_Branch(0).GetMainNode(), node))
							{
								if (edges.Contains(node) == false)
								{
									edges.Add(node);
								}
							}
						}
					}
				}
				else
				{
					ContainerNode parent = node.Parent;
					// The parent-side checks mirror the branch-side filters above, but the result
					// goes into parentEdges.
					if (parent.Movement.IsJunction() || !parent.Movement.CanTurn() && !parent.Movement.CanChangeParts() && !parent.Movement.IsRoute())
					{
						FacilityEntity fE = FindEntity(parent.ID) as FacilityEntity;
						if (fE == null)
							continue;
						if (Calc_IsNoDivideChamber(fE) 
							|| fE.GetType() == typeof(Valve) && (!fE.IsPipe_Sprinkler() || fE.ChainedItems != null && fE.ChainedItems.IsExistExtendChainedItem()))
						{
							continue;
						}
						if (parent.Movement.IsJunction() == false && parent.Movement.ShapeType == "S")
						{
							continue;
						}
						else
						{
							if (fE.CanSetAirVolumeDiffuser())
							{
								if (parentEdges.Contains(parent) == false)
									parentEdges.Add(parent);
							}
							else
							{
								if (parentEdges.Contains(node) == false)
									parentEdges.Add(node);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// For a route, the first wedge neighbour that resolves to a real entity decides the
		/// result, and with no such neighbour the result is true. For any other node, only an
		/// entity with more than two connections uses its AutoDistributeCalcVolume flag; everything
		/// else returns false.
		/// </summary>
		private Boolean Calc_IsAutoDistributeVolume(ContainerNode node)
		{
			if (node.IsRoute())
			{
				for (int i = 0; i < node.NodeCount; ++i)
				{
					ContainerNode n = node.get_Node(i);
					if (n.IsWedgeNode())
					{
						if (n.ID == 0)
						{
							n = n.GetWedgeBranchRouteNode();
						}
						if (n != null)
						{
							if (n.ID != 0)
							{
								FacilityEntity fE = FindEntity(n.ID) as FacilityEntity;
								if (fE != null)
								{
									return fE.AutoDistributeCalcVolume;
								}
							}
						}
					}
				}
				return true;
			}
			else
			{
				FacilityEntity fE = FindEntity(node.ID) as FacilityEntity;
				if (fE != null)
				{
					if (node.NodeCount > 2)
					{
						return fE.AutoDistributeCalcVolume;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// 風量端末かどうかの取得
		/// </summary>
		private Boolean Calc_IsEdgeClosed(ContainerNode beforeNode, ContainerNode nextNode)
		{
			ContainerNodeCollection noReEntryNodes = new ContainerNodeCollection();
			while (nextNode != null)
			{
				if (noReEntryNodes.Contains(nextNode) == true || (nextNode.IsRoute() && nextNode.HaveWedgeNode()))
				{
					break;
				}
				noReEntryNodes.Add(nextNode);
				if (nextNode.IsShapeC() && nextNode.ID != 0)
				{
					FacilityEntity fE = FindEntity(nextNode.ID) as FacilityEntity;
					if (fE != null)
					{
						if (!fE.IsEdgeWovenWire())
						{
							return true;
						}
					}
				}
				ContainerNode temp = nextNode;
				nextNode = nextNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeNode);
				beforeNode = temp;
				if (nextNode == null)
				{
					break;
				}
			}
			return false;
		}
		private void SortParentEdges(Container container, List<ContainerNode> parentEdges)
		{
			Calc_ParentEdgesComparer comparer = new Calc_ParentEdgesComparer(container);
			// An exception from the comparer is swallowed and only reported when Application.Debug
			// is set, so callers carry on with the list in whatever order Sort left it.
			try
			{
				parentEdges.Sort(comparer);
			}
			catch (Exception stderr)
			{
				if (Application.Debug == true)
					Application.Message.Error("[Command::SortParentEdges] " + stderr.Message);
			}
		}
		private void SortBranchEdges(Container container, List<ContainerNode> edges)
		{
			Calc_BranchEdgesComparer comparer = new Calc_BranchEdgesComparer(container);
			try
			{
				edges.Sort(comparer);
			}
			catch (Exception stderr)
			{
				if (Application.Debug == true)
					Application.Message.Error("[Command::SortBranchEdges] " + stderr.Message);
			}
		}
		public void UpdateHvacMeasurePanel(DbEntities ents) { }
		public void UpdateRouteInfomationLayerID(DbEntity entity, uint oldLayerID, uint newLayerID)
		{
			// Only linked RouteInfomationText entities that are on oldLayerID are moved. Other
			// linked entities and texts on other layers keep their layer.
			if (entity.IsLinked() == false)
				return;
			foreach (uint infoID in entity.GetLinkedList())
			{
				DbEntity info = database.FindEntity(infoID); 
				RouteInfomationText ri = info as RouteInfomationText;
				if (ri != null)
				{
					if (((Entity)ri).LayerID == oldLayerID)
					{
						((Entity)ri).LayerID = newLayerID;
					}
				}
			}
		}
		protected UInt32 GetLayerPurposeID()
		{
			// Returns 0 when there is no layer panel or no selected layer.
			if (layerPanel == null)
				return 0;
			Layer layer = layerPanel.SelectedLayer;
			if (layer != null)
				return layer.PurposeID;
			return 0;
		}
		protected UInt32 GetLayerPartsSubSetID()
		{
			if (layerPanel == null)
				return 0;
			Layer layer = layerPanel.SelectedLayer;
			if (layer != null)
				return layer.PartsSubSetID;
			return 0;
		}
		public List<Forms.Controls.LayerTreeView.Item> GetLayerTreeViewItems(Layers layers)
		{
			List<Forms.Controls.LayerTreeView.Item> items = new List<Forms.Controls.LayerTreeView.Item>();
			List<ValleLia.Drawing.Layer> layersSort = new List<ValleLia.Drawing.Layer>();
			foreach (ValleLia.Drawing.Layer layer in layers.LayerCollection)
			{
				layersSort.Add(layer);
			}
			// Layers are listed in the order given by the comparer built for tab number 3, or in
			// collection order when no comparer comes back.
			LayerComparer comparer = Command.GetLayerComparer(database, 3);
			if (comparer != null)
			{
				layersSort.Sort(comparer);
			}

			Int32 order = 0;
			foreach (Layer layer in layersSort)
			{
				Forms.Controls.LayerTreeView.Item item = new Forms.Controls.LayerTreeView.Item();
				// The name is a backslash path: the layer name, with the file name in front when
				// the layer has one.
				if (string.IsNullOrEmpty(layer.Filename))
				{
					item.Name = @"\" + layer.Name;
				}
				else
				{
					item.Name = @"\" + layer.Filename + @"\" + layer.Name;
				}
				// A PenColor of 0 falls back to color index 7.
				if (layer.PenColor != 0)
				{
					item.Color = this.database.Colors[(Int32)layer.PenColor].Color;
				}
				else
				{
					item.Color = this.database.Colors[7].Color;
				}
				// Order is the sorted position, counted from 0.
				item.Order = order;
				++order;
				items.Add(item);
			}
			return items;
		}
		public static LayerComparer GetLayerComparer(Database db, Int32 layerTabNo)
		{
			LayerComparer comparer = new LayerComparer(
				Application.Settings);
			// Each lookup is filled only when the comparer says it needs it, which avoids database
			// scans it would not use.
			if (comparer.IsNeedPurposeCategories())
			{
				comparer.PurposeCategories = Command.GetPurposeCategories(
					db.FindEntities(typeof(Purpose)));
			}
			if (comparer.IsNeedPurposeOrder())
			{
				comparer.PurposeOrder = Command.GetPurposeOrders(db);
			}
			if (comparer.IsNeedPartsSubSetOrder())
			{
				comparer.PartsSubSetOrder = Command.GetPartsSubSetOrders(db);
			}
			if (comparer.IsNeedLayerCounts())
			{
				comparer.LayerCounts = Command.GetEntityCountEveryLayer(db);
			}
			if (comparer.IsNeedLayerGroup())
			{
				comparer.LayerGroup = Command.GetLayerGroups(db);
			}

			// The tab number picks the Division string, and any unlisted tab number shares the
			// FACILITY value through default.
			switch (layerTabNo)
			{
				case (Int32)Enum_LayerVisibleTab.GENERAL:
					comparer.Division = "汎用"; break;
				case (Int32)Enum_LayerVisibleTab.FACILITY:
				default:
					comparer.Division = "設備"; break;
				case (Int32)Enum_LayerVisibleTab.ARCHITECTURE:
					comparer.Division = "建築"; break;
				case (Int32)Enum_LayerVisibleTab.ALL:
					comparer.Division = "すべて"; break;
				case (Int32)Enum_LayerVisibleTab.COMBINE_LIST:
					comparer.Division = "全体一覧"; break;
			}
			return comparer;
		}
		public LayerComparer GetLayerComparer(Int32 layerTabNo)
		{
			return Command.GetLayerComparer(database, layerTabNo);
		}
		public static LayerComparer GetLayerComparerOfExternal(Int32 tabIndex, Database externalDatabase, UInt32Counter entityCount)
		{
			LayerComparer comparer = new LayerComparer(tabIndex);
			if (comparer.IsNeedPurposeCategories())
			{
				comparer.PurposeCategories = Command.GetPurposeCategories(
					 externalDatabase.FindEntities(typeof(Purpose)));
			}
			if (comparer.IsNeedPurposeOrder())
			{
				comparer.PurposeOrder = Command.GetPurposeOrders(externalDatabase);
			}
			if (comparer.IsNeedPartsSubSetOrder())
			{
				comparer.PartsSubSetOrder = Command.GetPartsSubSetOrders(externalDatabase);
			}
			if (comparer.IsNeedLayerCounts())
			{
				// A count passed in by the caller is reused, and layers are counted only when none
				// is supplied and the comparer needs counts.
				if (entityCount == null)
					entityCount = GetEntityCountEveryLayer(externalDatabase);
				comparer.LayerCounts = entityCount;
			}
			if (comparer.IsNeedLayerGroup())
			{
				comparer.LayerGroup = Command.GetLayerGroups(externalDatabase);
			}
			return comparer;
		}
		public static LayerGroups GetLayerGroups(Database db)
		{
			LayerGroups items = new LayerGroups();
			// Groups saved in the document settings come first. Group names used by layers but not
			// yet known are then added once each, sorted, with true.
			items.Load(db.DocumentSettings);

			List<String> tempList = new List<String>();
			foreach (Layer layer in db.Layers.LayerCollection)
			{
				if (items.Contains(layer.GroupName) == false
					 && tempList.Contains(layer.GroupName) == false)
				{
					tempList.Add(layer.GroupName);
				}
			}

			tempList.Sort();
			foreach (String groupName in tempList)
			{
				items.Add(groupName, true);
			}

			return items;
		}
		public LayerGroups GetLayerGroups()
		{
			return Command.GetLayerGroups(database);
		}
		public UInt32Counter GetEntityCountEveryLayer()
		{
			return Command.GetEntityCountEveryLayer(database);
		}
		public static UInt32Counter GetEntityCountEveryLayer(Database db)
		{
			UInt32Counter entityCount = new UInt32Counter();
			// A null database gives an empty counter. Only DbEntities that are Entity objects are
			// counted, by LayerID.
			if (db != null)
			{
				foreach (DbEntity ent in db.Entities)
				{
					Entity entity = ent as Entity;
					if (entity != null)
					{
						entityCount.Increment(entity.LayerID);
					}
				}
			}
			return entityCount;
		}
		public static Dictionary<UInt32, Int32> GetPurposeOrders(
			SettingsProvider documentSettings, DbEntities purposeEnts)
		{
			Dictionary<UInt32, Int32> dic = new Dictionary<UInt32, int>();
			List<Purpose> sortedPurposeList = GetSortedPurposes(documentSettings, purposeEnts);
			if (sortedPurposeList != null && sortedPurposeList.Count > 0)
			{
				for (int i = 0; i < sortedPurposeList.Count; i++)
				{
					// Maps each purpose ID to its index in the sorted list. Example: sorted IDs
					// [5, 2] give {5: 0, 2: 1}. An empty or null list gives an empty dictionary.
					dic[((DbEntity)sortedPurposeList[i]).ID] = i;
				}
			}
			return dic;
		}
		public static Dictionary<UInt32, Int32> GetPurposeOrders(Database db)
		{
			DbEntities purposeEnts = db.FindEntities(typeof(Purpose));
			return GetPurposeOrders(db.DocumentSettings, purposeEnts);
		}
		public static Dictionary<UInt32, String> GetPurposeCategories(DbEntities purposeEnts)
		{
			Dictionary<UInt32, String> dic = new Dictionary<UInt32, String>();
			if (purposeEnts != null && purposeEnts.Count > 0)
			{
				foreach (DbEntity ent in purposeEnts.Values)
				{
					Purpose purpose = ent as Purpose;
					if (purpose != null)
					{
						// Purposes whose category finds no entry in Application.PurposeList are
						// left out of the map.
						var pc = Application.PurposeList[purpose.Category];
						if (pc != null)
						{
							String tmp = pc.GroupName;
							dic[ent.ID] = tmp;
						}
					}
				}
			}
			return dic;
		}
	}
}
