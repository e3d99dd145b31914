/*
 * Rebuilds the SingleLine entities that stand for runs of route nodes in a Container, and holds
 * smaller helpers run while parts are remade. RemakeSingleLine drops every entity in the nodes'
 * center IDs, then reuses, splits or creates single lines so each run of route nodes shares one
 * line, queuing superseded lines in a pending-deletion set that is applied at the very end.
 * RemakeSingleLineForDrawingUpdate then calls Backup on the facility entities and lines touched by
 * that rebuild. The remaining helpers set remake work flags, align a junction's parts subset ID
 * with a neighbour's, and push a route's duct size into a part's chained items.
 */
namespace ValleLia.Entities.Facility
{
	using ValleLia.Databases;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;

	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{

		/// <summary>
		/// Works in passes over the same node collection, and the order matters. Center entities
		/// are deleted first. Existing single lines are then reused or split per run. Runs still
		/// without a line get new lines. Surplus IDs are trimmed from non-route main nodes. Only
		/// then are the touched entities backed up, mark-hide data applied and queued lines
		/// deleted. A null keepMarkHideDic skips the mark-hide step.
		/// </summary>
		private void RemakeSingleLine(ContainerNodeCollection allNodes, Dictionary<uint, List<uint>> keepMarkHideDic)
		{
			// Each center entity is added once even if several nodes refer to it, so Delete is
			// called at most once per entity.
			DbEntities deleteEntities = new DbEntities();
			foreach (ContainerNode node in allNodes)
			{
				for (int i = 0; i < node.CenterIDCount; ++i)
				{
					if (!deleteEntities.Contains(node[i]))
					{
						DbEntity entity = this.FindEntity(node[i]);
						if (entity != null) deleteEntities.Add(entity);
					}
				}
				node.ClearCenterID();
			}
			foreach (DbEntity item in deleteEntities.Values) item.Delete();
			// From here on deleteEntities holds lines queued for deletion. A line in it can still
			// be taken back out when a later segment reuses it.
			deleteEntities.Clear();
			DbEntities createSingleLines = new DbEntities();
			Dictionary<uint, ContainerNode> createSingleLineNodes = new Dictionary<uint, ContainerNode>();
			DbEntities deleteSingleLines = new DbEntities();
			// Maps each single-line ID to every node that referred to it before this pass changed
			// anything. Later steps use it to detach a line from nodes outside the run it ends up
			// on.
			Dictionary<uint, ContainerNodeCollection> oneSingleLineNodesCache = new Dictionary<uint, ContainerNodeCollection>();
			foreach (ContainerNode t_one1 in allNodes)
			{
				for (int i = 0; i < t_one1.SingleIDCount; ++i)
				{
					uint singleID = t_one1.get_SingleID(i);
					ContainerNodeCollection t_oneOfcol = null;
					if (oneSingleLineNodesCache.ContainsKey(singleID)) t_oneOfcol = oneSingleLineNodesCache[singleID];
					else
					{
						t_oneOfcol = new ContainerNodeCollection();
						oneSingleLineNodesCache[singleID] = t_oneOfcol;
					}
					t_oneOfcol.Add(t_one1);
				}
			}
			foreach (ContainerNode node3 in allNodes)
			{
				ContainerNode t_oneNode = node3;
				// Only live, non-flexible route nodes drive reuse and splitting. Other nodes are
				// handled in the final node loop.
				if (node3.IsNone() || node3.IsOnRemakeDelete() || node3.Movement.IsRoute() == false || node3.Movement.IsFlexible()) continue;
				// Individual section keep process
				Point t_keepVector = node3.Movement.Vector;
				// Get a list of nodes using the variable route part
				List<ContainerNode> t_oneSingleRoNode01 = this.GetOneSingleLineNodes(node3);
				// A run of one node keeps its existing line at the node's first single ID, taking
				// display and module properties from that node's facility entity. If that ID no
				// longer resolves to a SingleLine, the dead ID is just removed from the node.
				if (t_oneSingleRoNode01.Count == 1)
				{
					// Keep the individual part properties because there is only one variable route part
					SingleLine t_oneSingleKeep = this.FindEntity(node3.get_SingleID(0)) as SingleLine;
					if (t_oneSingleKeep != null)
					{
						FacilityEntity t_feOne = this.FindFacilityEntity(t_oneSingleRoNode01[0].ID);
						if (t_feOne != null)
						{
							t_oneSingleKeep.LayerID = t_feOne.LayerID;
							t_oneSingleKeep.PurposeID = t_feOne.PurposeID;
							// Added 20201005
							t_oneSingleKeep.PenColor = t_feOne.PenColor;
							t_oneSingleKeep.CGColor = t_feOne.CGColor;
							t_oneSingleKeep.PenWidth = t_feOne.PenWidth;
							t_oneSingleKeep.PenPattern = t_feOne.PenPattern;
							t_oneSingleKeep.BaseFloorName = t_feOne.BaseFloorName;
							t_oneSingleKeep.FlowDisp = t_feOne.FlowDisp;
							t_oneSingleKeep.ModuleID = t_feOne.ModuleID;
							t_oneSingleKeep.EditingModule = t_feOne.EditingModule;
						}
						createSingleLines.Add(t_oneSingleKeep);
						t_oneSingleKeep.Vector = t_oneNode.Movement.Vector;
						t_oneSingleKeep.ContainerID = this.ID;
						// Nodes that shared this line but are not in its run lose the reference,
						// so the line ends up listed on exactly one node.
						if (oneSingleLineNodesCache.ContainsKey(t_oneSingleKeep.ID))
						{
							foreach (ContainerNode n in oneSingleLineNodesCache[t_oneSingleKeep.ID])
							{
								if (t_oneSingleRoNode01.Contains(n) == false) n.RemoveSingleID(t_oneSingleKeep.ID);
							}
						}
						t_oneSingleKeep.ClearOnLineIDs();
						t_oneSingleKeep.AddOnLineIDs(t_oneSingleRoNode01[0].ID);
						if (!createSingleLineNodes.ContainsKey(t_oneSingleRoNode01[0].ID)) createSingleLineNodes.Add(t_oneSingleRoNode01[0].ID, t_oneSingleRoNode01[0]);
					}
					else
					{
						t_oneNode.RemoveSingleID(t_oneNode.get_SingleID(0));
					}
				}
				// For each individual parts
				List<ContainerNode> t_oneSingleRoNode02 = new List<ContainerNode>();
				// Cuts the run into segments at points where IsSeparateSingleNode reports a split.
				// Each pass consumes one segment and stops once at most one node is left.
				while (t_oneSingleRoNode01.Count > 1)
				{
					SingleLine t_oneSing = null;

					t_oneSingleRoNode02.Clear();

					bool t_find_sepa = false;
					ContainerNode t_found_nodeBase = null;
					// For each portion joined by a T-shape
					while (t_oneSingleRoNode01.Count > 0 && t_find_sepa == false)
					{
						// When a split is found, the front node is added to the segment but not
						// removed from the run, so it also starts the next segment. For example,
						// nodes A,B,C,D split at C give segments A,B,C and then C,D. A split is
						// only tested after a route node has been seen in the current segment.
						t_oneSingleRoNode02.Add(t_oneSingleRoNode01[0]);
						// Found a Node to be separated
						if (t_found_nodeBase != null && t_oneSingleRoNode02.Count > 1)
						{
							if (IsSeparateSingleNode(t_oneSingleRoNode01[0], t_oneSingleRoNode02[t_oneSingleRoNode02.Count - 2]))
							{
								t_find_sepa = true;
								continue;
							}
						}
						if (t_oneSingleRoNode01[0].Movement.IsRoute()) t_found_nodeBase = t_oneSingleRoNode01[0];
						t_oneSingleRoNode01.RemoveAt(0);
					}

					ContainerNode t_oneSingleNode = null;
					// Get the looking for one single line nodes
					for (int i = 0; i < t_oneSingleRoNode02.Count && t_oneSingleNode == null; ++i)
					{
						if (t_oneSingleRoNode02[i].Movement.IsRoute() && t_oneSingleRoNode02[i].SingleIDCount > 0)
						{
							t_oneSingleNode = t_oneSingleRoNode02[i];
							// A line queued for deletion by an earlier segment is taken back out
							// of the queue when this segment reuses it. An ID that does not
							// resolve to a SingleLine is removed from its node, and the search
							// goes on to the next route node.
							DbEntity t_dbTochokin = deleteEntities.Find(t_oneSingleNode.get_SingleID(0));
							if (t_dbTochokin != null) deleteEntities.Remove(t_dbTochokin.ID);
							else t_dbTochokin = FindEntity(t_oneSingleNode.get_SingleID(0));
							if (t_dbTochokin != null)
							{
								t_oneSing = t_dbTochokin as SingleLine;
								if (t_oneSing != null) break;
							}
							// Release the referrer that has lost its data
							t_oneSingleNode.RemoveSingleID(t_oneSingleNode.get_SingleID(0));
							t_oneSingleNode = null;
						}
					}

					bool t_newSingle = true;
					if (t_oneSingleNode != null)
					{
						if (t_oneSing == null) continue;

						t_newSingle = false;
						// Eliminate single line connection of serveral nodes
						for (int i = 0; i < t_oneSingleRoNode01.Count; ++i)
						{
							// Detaches the reused line from nodes beyond this segment, which later
							// segments will handle.
							t_oneSingleRoNode01[i].RemoveSingleID(t_oneSing.ID);
							t_oneSing.RemoveOnLineIDs(t_oneSingleRoNode01[i].ID);
						}
						// Eliminate the connection with serveral single lines
						for (int i = 0; i < t_oneSingleRoNode02.Count; ++i)
						{
							// Any other line held alone by a route node in this segment is queued
							// for deletion and unlinked from every segment node, so the segment
							// keeps a single line.
							if (t_oneSingleRoNode02[i].Movement.IsRoute() && t_oneSingleRoNode02[i].SingleIDCount == 1 && t_oneSingleRoNode02[i].get_SingleID(0) != t_oneSing.ID)
							{
								// Check if the one single line is registered already in deletion status
								DbEntity t_dbTochokin = deleteEntities.Find(t_oneSingleRoNode02[i].get_SingleID(0));
								if (t_dbTochokin == null)
								{
									// When not registered, find the one single line
									t_dbTochokin = FindEntity(t_oneSingleRoNode02[i].get_SingleID(0));
									if (t_dbTochokin != null) deleteEntities.Add(t_dbTochokin);
									else continue;
								}
								SingleLine t_oneSingTemp = t_dbTochokin as SingleLine;
								if (t_oneSingTemp != null)
								{
									for (int j = 0; j < t_oneSingleRoNode02.Count; ++j)
									{
										if (t_oneSingleRoNode02[j].FindSingleID(t_oneSingTemp.ID) >= 0)
										{
											t_oneSingleRoNode02[j].RemoveSingleID(t_oneSingTemp.ID);
											t_oneSingTemp.RemoveOnLineIDs(t_oneSingleRoNode02[j].ID);
										}
									}
								}
							}
						}
						// Eliminate one single line connection of serveral nodes
						for (int i = 0; i < t_oneSingleRoNode02.Count; ++i)
						{
							t_oneSingleRoNode02[i].RemoveSingleID(t_oneSing.ID);
							t_oneSing.RemoveOnLineIDs(t_oneSingleRoNode02[i].ID);
						}

						// If the line is still listed on nodes outside this segment, the original
						// is queued for deletion and a new line is made from it with CreateEntity.
						// This keeps one line per segment.
						if (t_oneSing.OnLineIDs != null && t_oneSing.OnLineIDs.Count > 0)
						{
							deleteEntities.Add(t_oneSing);
							t_oneSing = this.CreateEntity(t_oneSing) as SingleLine;
							t_newSingle = true;
						}

						FacilityEntity t_feOne = this.FindFacilityEntity(t_oneSingleNode.ID);
						if (t_feOne != null)
						{
							t_oneSing.LayerID = t_feOne.LayerID;
							t_oneSing.PurposeID = t_feOne.PurposeID;
							// Added 20201005
							t_oneSing.PenColor = t_feOne.PenColor;
							t_oneSing.CGColor = t_feOne.CGColor;
							t_oneSing.PenWidth = t_feOne.PenWidth;
							t_oneSing.PenPattern = t_feOne.PenPattern;
							t_oneSing.BaseFloorName = t_feOne.BaseFloorName;
							t_oneSing.FlowDisp = t_feOne.FlowDisp;
							t_oneSing.ModuleID = t_feOne.ModuleID;
							t_oneSing.EditingModule = t_feOne.EditingModule;
						}
					}
					else
					{
						// No usable line exists in this segment, so one is created from the outer
						// node. It is remembered in deleteSingleLines, and that set is what
						// receives mark-hide data after the rebuild.
						t_oneSingleNode = node3;
						t_oneSing = this.CreateSingleEntity(this.FindFacilityEntity(node3.ID), node3, false);
						deleteSingleLines.Add(t_oneSing);
					}

					if (t_oneSing != null)
					{
						t_oneSing.PurposeID = t_oneSingleNode.PurposeID;

						// A reused line is removed from every node that held it before the pass.
						// The segment's nodes are then added back below, so stale holders drop
						// out.
						if (!t_newSingle && oneSingleLineNodesCache.ContainsKey(t_oneSing.ID))
						{
							foreach (ContainerNode n in oneSingleLineNodesCache[t_oneSing.ID]) n.RemoveSingleID(t_oneSing.ID);
						}

						t_oneSing.ClearOnLineIDs();
						// OnLineIDs follow the direction of the outer node's vector. If the
						// segment node's vector has a positive component along it, nodes are added
						// in list order, otherwise in reverse. Nodes with ID 0 still get the
						// single ID but are not listed on the line and are not collected for
						// backup.
						if (t_keepVector.ComponentsOfVector(t_oneSingleNode.Movement.Vector) > 0)
						{
							for (int i = 0; i < t_oneSingleRoNode02.Count; ++i)
							{
								t_oneSingleRoNode02[i].AddSingleID(t_oneSing.ID);
								if (t_oneSingleRoNode02[i].ID > 0)
								{
									t_oneSing.AddOnLineIDs(t_oneSingleRoNode02[i].ID);
									if (!createSingleLineNodes.ContainsKey(t_oneSingleRoNode02[i].ID)) createSingleLineNodes.Add(t_oneSingleRoNode02[i].ID, t_oneSingleRoNode02[i]);
								}
							}
						}
						else
						{
							for (int i = t_oneSingleRoNode02.Count - 1; i >= 0; --i)
							{
								t_oneSingleRoNode02[i].AddSingleID(t_oneSing.ID);
								if (t_oneSingleRoNode02[i].ID > 0)
								{
									t_oneSing.AddOnLineIDs(t_oneSingleRoNode02[i].ID);
									if (!createSingleLineNodes.ContainsKey(t_oneSingleRoNode02[i].ID)) createSingleLineNodes.Add(t_oneSingleRoNode02[i].ID, t_oneSingleRoNode02[i]);
								}
							}
						}
						t_oneSing.Vector = t_oneSingleNode.Movement.Vector;
						t_oneSing.ContainerID = this.ID;
						createSingleLines.Add(t_oneSing);
					}
				}
			}
			// Final pass: route runs still without any line get new ones, and non-route main nodes
			// are trimmed.
			foreach (ContainerNode node6 in allNodes)
			{
				if (node6.IsNone() || node6.IsOnRemakeDelete()) continue;
				if (node6.Movement.IsRoute() && !node6.Movement.IsFlexible())
				{
					if (node6.SingleIDCount != 0) continue;

					List<ContainerNode> t_oneSingleRoNode03 = this.GetOneSingleLineNodes(node6);

					// For a run n0..n4 split at n2, n0..n2 get the first line. At n2 a second line
					// is made with CreateEntity, its OnLineIDs reset, and it starts with n2, so n2
					// holds both IDs. n3 and n4 then get the second line. The first and last nodes
					// are never tested for a split.
					SingleLine t_deleteOne = CreateSingleEntity(FindFacilityEntity(node6.ID), node6, false);
					for (int i = 0; i < t_oneSingleRoNode03.Count && t_deleteOne != null; ++i)
					{
						t_oneSingleRoNode03[i].AddSingleID(t_deleteOne.ID);
						if (t_oneSingleRoNode03[i].ID > 0)
						{
							t_deleteOne.AddOnLineIDs(t_oneSingleRoNode03[i].ID);
							if (!createSingleLineNodes.ContainsKey(t_oneSingleRoNode03[i].ID)) createSingleLineNodes.Add(t_oneSingleRoNode03[i].ID, t_oneSingleRoNode03[i]);
							createSingleLines.Add(t_deleteOne);
						}
						if (i != 0 && i != t_oneSingleRoNode03.Count - 1)
						{
							if (this.IsSeparateSingleNode(t_oneSingleRoNode03[i], t_oneSingleRoNode03[i - 1]) == true)
							{
								t_deleteOne = CreateEntity(t_deleteOne) as SingleLine;
								if (t_deleteOne != null)
								{
									t_oneSingleRoNode03[i].AddSingleID(t_deleteOne.ID);
									t_deleteOne.ClearOnLineIDs();
									if (t_oneSingleRoNode03[i].ID > 0)
									{
										t_deleteOne.AddOnLineIDs(t_oneSingleRoNode03[i].ID);
										if (!createSingleLineNodes.ContainsKey(t_oneSingleRoNode03[i].ID)) createSingleLineNodes.Add(t_oneSingleRoNode03[i].ID, t_oneSingleRoNode03[i]);
									}
									createSingleLines.Add(t_deleteOne);
								}
							}
						}
					}
					continue;
				}
				// Delete Single Line when you don't have to go individually (for any vectors)
				if (object.ReferenceEquals(node6.GetMainNode(), node6))
				{
					List<uint> singleIDsOfEnabledRouteNode = new List<uint>();
					// A main node whose parts cannot change loses all single IDs. These lines are
					// not queued for deletion.
					if (!node6.Movement.CanChangeParts())
					{
						if (node6.SingleIDCount > 0) node6.ClearSingleID();
					}
					else
					{
						// Keeps only IDs that are the first single ID of some attached route node.
						// For example, [5,7,9] with route IDs 5 and 9 drops 7 and queues it for
						// deletion. The --i compensates for the shift after removal.
						if (node6.SingleIDCount > 1)
						{
							singleIDsOfEnabledRouteNode.Clear();
							for (int i = 0; i < node6.NodeCount; ++i)
							{
								if (node6.GetRouteNode(i) != null && node6.GetRouteNode(i).SingleIDCount > 0
									&& !singleIDsOfEnabledRouteNode.Contains(node6.GetRouteNode(i).get_SingleID(0)))
									singleIDsOfEnabledRouteNode.Add(node6.GetRouteNode(i).get_SingleID(0));
							}
							for (int i = 0; i < node6.SingleIDCount; ++i)
							{
								if (!singleIDsOfEnabledRouteNode.Contains(node6.get_SingleID(i)))
								{
									if (!deleteEntities.Contains(node6.get_SingleID(i)))
									{
										DbEntity entity = this.FindEntity(node6.get_SingleID(i));
										if (entity != null) deleteEntities.Add(entity);
									}
									node6.RemoveSingleID(node6.get_SingleID(i));
									--i;
								}
							}
						}
					}
				}
			}
			// Must run before the queued deletions below, because it backs up lines found through
			// the nodes' current single IDs.
			RemakeSingleLineForDrawingUpdate(createSingleLineNodes, createSingleLines);
			if (keepMarkHideDic != null)
			{
				// Only the first OnLineID that has an entry in the dictionary sets a line's
				// mark-hide data.
				foreach (DbEntity one5 in deleteSingleLines.Values)
				{
					SingleLine t_one3 = one5 as SingleLine;
					if (t_one3 != null && t_one3.OnLineIDs.Count != 0)
					{
						foreach (uint t_id in t_one3.OnLineIDs)
						{
							if (keepMarkHideDic.ContainsKey(t_id))
							{
								t_one3.SetMarkHideData(keepMarkHideDic[t_id]);
								break;
							}
						}
					}
				}
			}
			// Each queued ID is removed from every node before the entity is deleted, so no node
			// keeps a reference to a deleted line. This costs queued entities times nodes. Only
			// SingleLine entities are actually deleted.
			foreach (DbEntity one4 in deleteEntities.Values)
			{
				foreach (ContainerNode node8 in allNodes)
				{
					node8.RemoveSingleID(one4.ID);
				}
				if (one4 is SingleLine) one4.Delete();
			}
			// GC.KeepAlive keeps this Container reachable until this point, as it does at each
			// exit of the methods below.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same rebuild with no mark-hide data to carry over.
		/// </summary>
		private void RemakeSingleLine(ContainerNodeCollection allNodes)
		{
			this.RemakeSingleLine(allNodes, null);
		}

		/// <summary>
		/// createSingleLines doubles as the set of lines already handled, so each line gets Backup
		/// called at most once here. Lines found here are added to it.
		/// </summary>
		private void RemakeSingleLineForDrawingUpdate(Dictionary<uint, ContainerNode> createSingleLineNodes, DbEntities createSingleLines)
		{
			foreach (ContainerNode node in createSingleLineNodes.Values)
			{
				if (node.Movement.IsRoute() == true)
				{
					// Branch index 0 is skipped, and only branch nodes with ID 0 are checked for
					// lines.
					for (int i = 1; i < node.BranchNodeCount; ++i)
					{
						ContainerNode t_routeNode = node.get_Branch(i);
						if (t_routeNode != null && t_routeNode.ID == 0)
						{
							for (int j = 0; j < t_routeNode.SingleIDCount; ++j)
							{
								if (!createSingleLines.Contains(t_routeNode.get_SingleID(j)))
								{
									SingleLine singleLine = this.FindEntity(t_routeNode.get_SingleID(j)) as SingleLine;
									if (singleLine != null)
									{
										singleLine.Backup();  // a series of backup lines
										createSingleLines.Add(singleLine);
									}
								}
							}
						}
					}
				}
				else
				{
					// For non-route nodes, the facility entity is backed up only when
					// IsStatusNormal, and then any of the node's lines not yet handled.
					FacilityEntity item = this.FindFacilityEntity(node);
					if ((item != null) && (item.IsStatusNormal))
						item.Backup();  // Backup from where components are removed
					for (int i = 0; i < node.SingleIDCount; ++i)
					{
						if (!createSingleLines.Contains(node.get_SingleID(i)))
						{
							SingleLine singleLine = this.FindEntity(node.get_SingleID(i)) as SingleLine;
							if (singleLine != null)
							{
								singleLine.Backup();  // backup of excess line
								createSingleLines.Add(singleLine);
							}
						}
					}
					// Flange entities around the node are backed up only when this node is none or
					// being reallocated, it is a main node, and flange display is on. Each
					// surrounding flange is checked because there may be several.
					if (node.IsNone() == true || node.IsRemakeReallocate() == true)
					{
						if (node.IsMainNode() == true && this.SingleLineSetting.FlangeDisplay == true)
						{
							// Process repeatedly because there are multiple flange surroundings
							foreach (ContainerNode aroundFlange in node.GetAroundNotchNodes())
							{
								if (aroundFlange.IsNone() == true)
								{
									item = this.FindFacilityEntity(aroundFlange);
									if ((item != null) && (item.IsFlange()) && (item.IsStatusNormal))
										item.Backup();
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets RemakeUnconditional only on a proxy node that is its own main node and whose
		/// CreateRemakeFlag is false. Every other case returns unchanged.
		/// </summary>
		private void SetRemakeUnconditionalProxyNode(ContainerNode proxyNode)
		{
			// Decide whether to execute as a proxy node
			if (proxyNode == null || proxyNode.Movement.IsProxy() == false)
			{ GC.KeepAlive(this); return; }
			if (object.ReferenceEquals(proxyNode.GetMainNode(), proxyNode) == false)
			{ GC.KeepAlive(this); return; }
			// Avoid double execution
			if (proxyNode.CreateRemakeFlag()) { GC.KeepAlive(this); return; }
			proxyNode.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets RemakeUnconditional only when every check passes: not null, CreateRemakeFlag false,
		/// a bend node, its own main node, and pipe bend parts per IsPipeBendParts.
		/// </summary>
		private void SetRemakeUnconditionalPipeBend(ContainerNode node)
		{
			if (node == null) { GC.KeepAlive(this); return; }
			// Avoid double execution
			if (node.CreateRemakeFlag()) { GC.KeepAlive(this); return; }
			if (node.IsBendNode() == false) { GC.KeepAlive(this); return; }
			if (!object.ReferenceEquals(node.GetMainNode(), node)) { GC.KeepAlive(this); return; }
			if (!this.IsPipeBendParts(node)) { GC.KeepAlive(this); return; }
			node.FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies only to non-route nodes whose parts cannot change. It does nothing when the node
		/// and all its parent and branch neighbours are none, or when the facility entity enables
		/// property parts subsets.
		/// </summary>
		private void AdjustmentPartsSubSetIDforJunction(ContainerNode node)
		{
			if (node != null && !node.IsRoute() && !node.Movement.CanChangeParts())
			{
				// The loop stops at the first neighbour that is not none, so t_allNone stays true
				// only if every node is none.
				bool t_allNone = node.IsNone();
				for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount && t_allNone; ++i)
				{
					t_allNone = node.get_Node(i).IsNone();
				}
				if (t_allNone) { GC.KeepAlive(this); return; }
				FacilityEntity one7 = this.FindFacilityEntity(node);
				if (one7 != null && one7.EnablePropertyPartsSubSet) { GC.KeepAlive(this); return; }
				uint newID = 0;
				for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
				{
					// If any neighbour already shares the node's subset ID, nothing changes.
					// Otherwise the last neighbour's ID is used. For example, subset 3 with
					// neighbours 4 and 6 becomes 6, while neighbours 3 and 5 leave it at 3.
					if (node.PartsSubSetID == node.get_Node(i).PartsSubSetID) return;
					newID = node.get_Node(i).PartsSubSetID;
				}
				// A neighbour ID of 0 never replaces the current one.
				if (newID != 0) node.PartsSubSetID = newID;
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only for a route node marked for size remake and not for attribute remake. It then sets
		/// RemakeSize on adjacent poly header main nodes that are not yet marked.
		/// </summary>
		private void SetRemakeSizePolyHeader(ContainerNode routeNode)
		{
			if (routeNode == null || routeNode.IsRoute() == false || routeNode.IsOnRemakeSize() == false || routeNode.IsOnRemakeAttribute() == true)
			{ GC.KeepAlive(this); return; }
			ContainerNode node = routeNode.GetMainNodeOfParentSide();
			int t_searchNodeCount = 2; // Search ParentSide and BranchSide once each
			do
			{
				// The loop runs exactly twice. The first pass checks the parent side, the second
				// the branch side. The reassignment after the second pass is not used.
				if (node != null && node.IsOnRemakeSize() == false)
				{
					FacilityEntity one7 = this.FindFacilityEntity(node);
					if (one7 != null && one7.IsPolyHeader() == true)
						node.FlagOr = ContainerNode.WorkFlag.RemakeSize;
				}
				node = routeNode.GetMainNodeOfBranchSide();
				--t_searchNodeCount;
			} while (t_searchNodeCount > 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For a non-route main node, each attached route whose pipe-type duct size differs from
		/// the matching chained item is looked up in the route's parts subset. A replacement size
		/// from FindPipeSize is then written into that item and every chained item of the same old
		/// size.
		/// </summary>
		private void CreateParts_AdjustmentDuctPartsPipeTypeSize(ContainerNode node)
		{
			ChainedItem t_changeChainedItem = null;
			string newParameterValue = null;
			if (node == null) { GC.KeepAlive(this); return; }
			if (node.IsRoute() == true || node.IsMainNode() == false) { GC.KeepAlive(this); return; }
			// A node that is not remade but has CreateRemakeFlag true is skipped.
			if (!node.IsRemake() && node.CreateRemakeFlag()) { GC.KeepAlive(this); return; }
			FacilityEntity one7 = this.FindFacilityEntity(node);
			if (one7 == null) { GC.KeepAlive(this); return; }
			PartsSubSet one8 = null;
			for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
			{
				ContainerNode route = node.GetRouteNode(i);
				if (route == null || route.IsRoute() == false) continue;
				t_changeChainedItem = null;
				// IsUseRouteSizeNode fills t_changeChainedItem through ref. It is reset to null
				// for each route so a previous route's item is never reused.
				if (this.IsUseRouteSizeNode(one7, node, route, ref t_changeChainedItem) && t_changeChainedItem != null)
				{
					Size t_Size = this.GetSize(route, null);
					if (t_Size != null && t_Size.IsPipeType() && t_Size.IsDuctCategory() && !t_changeChainedItem.Size.IsEquals(t_Size, Size.GetSizeTable(this.DocumentSettings)))
					{
						// The last PartsSubSet found is kept and looked up again only when it is
						// missing or its ID does not match this neighbour's subset ID.
						if (one8 == null || one8.ID != node.get_Node(i).PartsSubSetID)
							one8 = this.FindEntity(route.PartsSubSetID) as PartsSubSet;
						if (one8 == null) continue;
						// The clone is what FindPipeSize receives and what is later copied into
						// the items. A null result means no replacement is needed.
						Size t_repNewlSize = t_Size.Clone();
						if (one8.FindPipeSize(t_repNewlSize) == (PartsID)null)
						{ // No replacement size (replacement is not required)
							continue;
						}
						Size t_sizeBefore = t_changeChainedItem.Size;
						if (!t_repNewlSize.IsEquals(t_sizeBefore, Size.GetSizeTable(this.DocumentSettings)))
						{
							Size t_sourceSize = t_changeChainedItem.Size;
							// Items of the same size are collected while t_sourceSize still holds
							// the old value, before any Copy runs. Collecting them after the
							// change would not match the old size.
							ChainedItems t_sameSizeItems = one7.ChainedItems.GetSameSizeChainedItems(t_sourceSize, Size.GetSizeTable(this.DocumentSettings));
							if (t_sameSizeItems != null && t_sameSizeItems.Count > 0)
							{
								foreach (ChainedItem one in t_sameSizeItems.Dictionary.Values)
								{
									one.Size.Copy(t_repNewlSize);
									one7.UpdateChainedItem(one);  // Item parameter synchronization processing (detailed judgment example BendAngle direction value)
								}
							}
							t_changeChainedItem.Size.Copy(t_repNewlSize);
							one7.UpdateChainedItem(t_changeChainedItem);  // Item parameter synchronization processing (detailed judgment example BendAngle direction value)
							// For this hopper type, chained item 1 is moved into the literal size
							// category shown, via ExchangeSizeCategory. Its width and height
							// changes are then kept as deltas.
							if (one7.IsCubeCylinderBumpHopper() == true)
							{ // Hopper drain port
								t_changeChainedItem = one7.GetChainedItem(1);
								double widthBefore = t_changeChainedItem.Size.W;
								double heightBefore = t_changeChainedItem.Size.H;
								string t_newlCategory = "矩形ダクト系";
								Size t_newlSize = t_repNewlSize.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), t_newlCategory);
								t_changeChainedItem.Size = t_newlSize;
								t_changeChainedItem.Size.Category = "矩形ダクト系";
								one7.UpdateChainedItem(t_changeChainedItem);  // Item parameter synchronization processing (detailed judgment example BendAngle direction value)
								widthBefore = t_changeChainedItem.Size.W - widthBefore;
								heightBefore = t_changeChainedItem.Size.H - heightBefore;
								if (route.IsNone() == false)
								{
									// New solid processing
									newParameterValue = null;
									// Each parameter is reduced by the matching delta. For
									// example, a width growing from 300 to 350 gives a delta of
									// 50, so a parameter value of 120 becomes 70. A zero delta
									// leaves the parameter unchanged.
									if (widthBefore != 0 && one7.GetParameter("Tumor", ref newParameterValue) == true)
									{
										double t_afterValue = StringConvert.ToDouble(newParameterValue) - widthBefore;
										one7.SetParameter("Tumor", t_afterValue.ToString());
									}
									if (heightBefore != 0 && one7.GetParameter("Tumorh", ref newParameterValue) == true)
									{
										double t_afterValue = StringConvert.ToDouble(newParameterValue) - heightBefore;
										one7.SetParameter("Tumorh", t_afterValue.ToString());
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
