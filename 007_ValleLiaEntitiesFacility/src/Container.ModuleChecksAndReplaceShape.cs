/*
 * Answers module-membership questions about container nodes and rebuilds a node's shape from the
 * chained items of its neighbouring routes. The membership checks resolve nodes to facility
 * entities with FindFacilityEntity and read IsModule and ModuleID. Many of them start from the
 * node's main node and walk each port path from GetNodesToRouteNode, one per parent or branch
 * port. ReplaceShape first tries the priority-joint path, then gathers up to four route chained
 * items. It clears the node's ports and shape and rebuilds movement, port numbers and chained
 * items by a branch chosen from how many items were found.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Resolves the nodes to their database entities and applies the static entity check.
		/// </summary>
		private bool IsSelectedPartOfModule(ContainerNodeCollection nodes)
		{
			return IsSelectedPartOfModule(GetNodesEntities(nodes));
		}

		/// <summary>
		/// Returns true when a module is only partly selected. For each module entity, the entities
		/// from GetDoubleModuleEntities are gathered, and any gathered entity whose ID is absent
		/// from the selection makes the result true. A null selection, or one with no module
		/// entity, gives false.
		/// </summary>
		public static bool IsSelectedPartOfModule(DbEntities entities)
		{
			if (entities == null)
			{
				return false;
			}
			
			DbEntities dbEntities = new DbEntities();
			foreach (DbEntity entity in entities)
			{
				// Entities whose ID is already gathered are skipped, so a module group reached
				// through several of its members is added only once.
				if (entity.IsModule && !dbEntities.Contains(entity.ID))
				{
					dbEntities.Add(GetDoubleModuleEntities(entity));
				}
			}
			
			// One gathered entity outside the selection is enough to report a partial module.
			foreach (DbEntity moduleEntity in dbEntities)
			{
				if (!entities.Contains(moduleEntity.ID))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Walks every port path of the new entity's node and returns true at the first port that
		/// matches. A port matches when the old entity has a chained item on that port and the
		/// node's parts subset finds a non-empty pipe PartsID for a copy of the item's size. That
		/// size, read after the lookup, must still equal the item's own size under the document's
		/// size table. Null entities, a missing node or a route node give false.
		/// </summary>
		public bool IsValidSpotPartsFixSize(FacilityEntity newFentity, FacilityEntity oldFentity)
		{
			if (newFentity != null && oldFentity != null)
			{
				ContainerNode node = GetNode(newFentity.ID);
				if (node != null && !node.IsRoute())
				{
					int index = 0;
					while (index < node.ParentNodeCount + node.BranchNodeCount)
					{
						List<ContainerNode> nodesToRouteNode = node.GetNodesToRouteNode(index);
						if (nodesToRouteNode != null && nodesToRouteNode.Count > 1)
						{
							// The port number is the one on the path's first node that leads to
							// its second node, and it selects the matching chained item of the old
							// entity.
							short portNo = (short)nodesToRouteNode[0].GetPortNo(nodesToRouteNode[1]);
							ValleLia.Entities.FacilityItems.ChainedItem chainedItem = oldFentity.GetChainedItem(portNo);
							if (chainedItem != null)
							{
								// The size is copied before FindPipeSize, and the copy is compared
								// afterwards against the chained item's own size.
								Size size = new Size();
								size.Copy(chainedItem.Size);
								PartsSubSet partsSubSet = FindPartsSubSet(nodesToRouteNode[0].PartsSubSetID);
								if (partsSubSet != null)
								{
									PartsID partsID = partsSubSet.FindPipeSize(size);
									if (partsID != null && !partsID.IsEmpty() && chainedItem.Size.IsEquals(size, Size.GetSizeTable(DocumentSettings)))
									{
										return true;
									}
								}
							}
						}
						index++;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reports whether the node is a module or sits beside one. A module node is its own
		/// moduleRouteNode. A non-module route node gives false. Otherwise each port path of the
		/// main node is searched, and the first path holding a module yields that path's last node,
		/// not the module node that was found. The out value is reset to null first, so it is null
		/// on every false result.
		/// </summary>
		private bool IsModuleNodeAndRouteNode(ContainerNode node, ref ContainerNode moduleRouteNode)
		{
			moduleRouteNode = null;
			if (node == null)
			{
				return false;
			}
			if (IsModuleNode(node))
			{
				moduleRouteNode = node;
				return true;
			}
			if (node.IsRoute())
			{
				return false;
			}
			
			node = node.GetMainNode();
			int index = 0;
			if (index < node.ParentNodeCount + node.BranchNodeCount)
			{
				while (true)
				{
					List<ContainerNode> nodesToRouteNode = node.GetNodesToRouteNode(index);
					if (nodesToRouteNode != null && nodesToRouteNode.Count > 1)
					{
						// The path's first entry is dropped, so only the nodes after it are tested
						// for module membership.
						nodesToRouteNode.RemoveAt(0);
						using (List<ContainerNode>.Enumerator enumerator = nodesToRouteNode.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								ContainerNode routeNode = enumerator.Current;
								if (IsModuleNode(routeNode))
								{
									moduleRouteNode = nodesToRouteNode[nodesToRouteNode.Count - 1];
									return true;
								}
							}
						}
					}
					index++;
					if (index >= node.ParentNodeCount + node.BranchNodeCount)
					{
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Overload for callers that need only the answer, not the module route node.
		/// </summary>
		private bool IsModuleNodeAndRouteNode(ContainerNode node)
		{
			ContainerNode moduleRouteNode = null;
			return IsModuleNodeAndRouteNode(node, ref moduleRouteNode);
		}

		/// <summary>
		/// True when the main node of this node, or any notch node around that main node, belongs
		/// to a module.
		/// </summary>
		private bool IsModuleAroundMainNode(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			
			node = node.GetMainNode();
			if (IsModuleNode(node))
			{
				return true;
			}
			
			using (List<ContainerNode>.Enumerator enumerator = node.GetAroundNotchNodes().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ContainerNode notchNode = enumerator.Current;
					if (IsModuleNode(notchNode))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True only for a route node whose entity is a module, and false for null and for
		/// non-route nodes.
		/// </summary>
		private bool IsModuleRouteNode(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			if (!node.IsRoute())
			{
				return false;
			}
			return IsModuleNode(node);
		}

		/// <summary>
		/// The out entity is cleared first and then set to whatever FindFacilityEntity returns,
		/// even when that entity is not a module. Callers can therefore reuse it without a second
		/// lookup.
		/// </summary>
		private bool IsModuleNode(ContainerNode node, ref FacilityEntity entity)
		{
			entity = null;
			if (node == null)
			{
				return false;
			}
			FacilityEntity facilityEntity = FindFacilityEntity(node);
			entity = facilityEntity;
			if (facilityEntity != null)
			{
				return facilityEntity.IsModule;
			}
			return false;
		}

		private bool IsModuleNode(ContainerNode node)
		{
			FacilityEntity entity = null;
			return IsModuleNode(node, ref entity);
		}

		/// <summary>
		/// True when any node in the list is a module, and false for a null or empty list.
		/// </summary>
		private bool IsModuleNodes(List<ContainerNode> nodes)
		{
			if (nodes == null)
			{
				return false;
			}
			
			for (int i = 0; i < nodes.Count; i++)
			{
				if (IsModuleNode(nodes[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For a notch node, finds the first port path of its main node that contains it and tests
		/// the route node at that path's end. Main nodes and null give false, as does a node found
		/// on no path.
		/// </summary>
		private bool IsModuleRouteNodeByNotchNode(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			if (node.IsMainNode())
			{
				return false;
			}
			
			ContainerNode mainNode = node.GetMainNode();
			int index = 0;
			if (index < mainNode.ParentNodeCount + mainNode.BranchNodeCount)
			{
				while (true)
				{
					List<ContainerNode> nodesToRouteNode = mainNode.GetNodesToRouteNode(index);
					if (nodesToRouteNode != null && nodesToRouteNode.Contains(node))
					{
						return IsModuleNode(nodesToRouteNode[nodesToRouteNode.Count - 1]);
					}
					index++;
					if (index >= mainNode.ParentNodeCount + mainNode.BranchNodeCount)
					{
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Collects the distinct ModuleIDs of module entities found on the route node of each port
		/// of the main node. The node is a boundary when more than one module meets there. For
		/// example, ports reaching modules 5, 5 and 7 give the list {5, 7}, which has two entries
		/// and so returns true.
		/// </summary>
		private bool IsBoundaryModuleRouteNode(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			
			ContainerNode mainNode = node.GetMainNode();
			List<uint> list = new List<uint>();
			
			int index = 0;
			if (index < mainNode.ParentNodeCount + mainNode.BranchNodeCount)
			{
				do
				{
					ContainerNode routeNode = mainNode.GetRouteNode(index);
					FacilityEntity facilityEntity = FindFacilityEntity(routeNode);
					if (facilityEntity != null && facilityEntity.IsModule && !list.Contains(facilityEntity.ModuleID))
					{
						list.Add(facilityEntity.ModuleID);
					}
					index++;
				}
				while (index < mainNode.ParentNodeCount + mainNode.BranchNodeCount);
			}
			return list.Count > 1;
		}

		/// <summary>
		/// Collects IDs along every node of every port path, recording a non-module entity as 0.
		/// With moduleOnly false, the result is true when a non-module meets at least one module,
		/// so {0, 5} is true. With moduleOnly true, 0 is removed and at least two distinct modules
		/// are required, so {0, 5} is false and {0, 5, 7} is true.
		/// </summary>
		private bool IsBoundaryModuleNode(ContainerNode node, bool moduleOnly)
		{
			if (node == null)
			{
				return false;
			}
			
			ContainerNode mainNode = node.GetMainNode();
			List<uint> list = new List<uint>();
			
			int index = 0;
			if (index < mainNode.ParentNodeCount + mainNode.BranchNodeCount)
			{
				do
				{
					List<ContainerNode> nodesToRouteNode = mainNode.GetNodesToRouteNode(index);
					if (nodesToRouteNode != null)
					{
						using (List<ContainerNode>.Enumerator enumerator = nodesToRouteNode.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								ContainerNode routeNode = enumerator.Current;
								FacilityEntity facilityEntity = FindFacilityEntity(routeNode);
								if (facilityEntity != null)
								{
									uint moduleID = 0u;
									if (facilityEntity.IsModule)
									{
										moduleID = facilityEntity.ModuleID;
									}
									if (!list.Contains(moduleID))
									{
										list.Add(moduleID);
									}
								}
							}
						}
					}
					index++;
				}
				while (index < mainNode.ParentNodeCount + mainNode.BranchNodeCount);
			}
			if (!moduleOnly)
			{
				if (list.Contains(0u) && list.Count > 1)
				{
					return true;
				}
			}
			else
			{
				list.Remove(0u);
				if (list.Count > 1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// False when the node has no entity or is not a module, otherwise compares its ModuleID
		/// with the given one.
		/// </summary>
		private bool IsSameModuleIDNode(uint moduleID, ContainerNode node)
		{
			FacilityEntity facilityEntity = FindFacilityEntity(node);
			return facilityEntity != null && facilityEntity.IsModule && moduleID == facilityEntity.ModuleID;
		}

		/// <summary>
		/// Both nodes must be modules with the same ModuleID, and the first node's ID is checked
		/// through the single-node overload.
		/// </summary>
		private bool IsSameModuleIDNode(ContainerNode node0, ContainerNode node1)
		{
			FacilityEntity facilityEntity = FindFacilityEntity(node0);
			return facilityEntity != null && facilityEntity.IsModule && IsSameModuleIDNode(facilityEntity.ModuleID, node1);
		}

		/// <summary>
		/// Only a proxy main node qualifies. It is a pair flange when its parent path (port 0) and
		/// branch path (port 1) each have more than two nodes and each has a module among its
		/// interior nodes, that is, excluding the first and last entries. A path of three nodes
		/// therefore tests just its middle node.
		/// </summary>
		private bool IsModulePairFlange(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			if (node.Movement.IsProxy() && node.IsMainNode())
			{
				List<ContainerNode> parentNodes = node.GetNodesToRouteNode(0);
				List<ContainerNode> branchNodes = node.GetNodesToRouteNode(1);
				if (parentNodes != null && parentNodes.Count > 2 && branchNodes != null && branchNodes.Count > 2)
				{
					for (int i = 1; i < parentNodes.Count - 1; i++)
					{
						if (IsModuleNode(parentNodes[i]))
						{
							for (int j = 1; j < branchNodes.Count - 1; j++)
							{
								if (IsModuleNode(branchNodes[j]))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Compares the route entity sizes of both nodes through the document's size table, and
		/// false when either size is missing.
		/// </summary>
		private bool IsEqualsRouteSize(ContainerNode sizeRouteNode, ContainerNode keyRouteNode)
		{
			Size size = GetRouteEntitySize(sizeRouteNode);
			Size keySize = GetRouteEntitySize(keyRouteNode);
			FindEntity(keyRouteNode.PartsSubSetID);
			if (size != null && keySize != null)
			{
				return size.IsEquals(keySize, Size.GetSizeTable(DocumentSettings));
			}
			return false;
		}

		/// <summary>
		/// True when every node adjacent to this node through its parent and branch ports is in the
		/// collection. The loop stops at the first adjacent node that is missing. A node with no
		/// ports counts as fully contained, while a null node or null collection gives false.
		/// </summary>
		private bool ContainsEverythingAround(ContainerNode node, ContainerNodeCollection containsNodes)
		{
			if (node != null && containsNodes != null)
			{
				int index = 0;
				if (index < node.ParentNodeCount + node.BranchNodeCount)
				{
					while (containsNodes.Contains(node.get_Node(index)))
					{
						index++;
						if (index >= node.ParentNodeCount + node.BranchNodeCount)
						{
							return true;
						}
					}
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The edge qualifies when moveNode is neither a wedge nor a single-port node and
		/// jumpOverNode is a single-port, turnable S or L shape. For a jumpOverNode with a nonzero
		/// ID, the edge is then rejected when that node is a plain S shape other than "S(S)", not a
		/// chip, not any of the listed cut-length part kinds, and moveNode is S or C shaped. A zero
		/// ID skips that rejection.
		/// </summary>
		private bool IsDeleteEdge_RouteReverseNode(ContainerNode moveNode, ContainerNode jumpOverNode)
		{
			if (moveNode != null && !moveNode.IsWedgeNode() && moveNode.ParentNodeCount + moveNode.BranchNodeCount != 1 && jumpOverNode.ParentNodeCount + jumpOverNode.BranchNodeCount == 1 && jumpOverNode.Movement.CanTurn() && (jumpOverNode.IsShapeS() || jumpOverNode.IsShapeL()))
			{
				if (jumpOverNode.ID != 0u)
				{
					string data = "S(S)";
					if (!(jumpOverNode.Movement.ShapeType == data) && !jumpOverNode.Movement.IsChip() && !IsBusductCutLengthParts(Database, jumpOverNode) && !IsElRackCutLengthParts(Database, jumpOverNode) && !IsElDuctCutLengthParts(Database, jumpOverNode) && !IsElRacewayCutLengthParts(Database, jumpOverNode) && !IsSpiralDuctCutLengthParts(Database, jumpOverNode) && (moveNode.IsShapeS() || moveNode.IsShapeC()))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// One of the two paths must have exactly three nodes and the other at least three. The
		/// second entries of both paths must share a PartsID, and the parent's chained items must
		/// all have the same size and connect type. With isNearBasePoint, both entities' base
		/// points, projected onto the lower line of the parent path's first node, must nearly
		/// coincide. isParent is true when the parent path is the three-node one, and it stays true
		/// on every false result.
		/// </summary>
		private bool IsDeleteOverlapNotchNodeSocket(List<ContainerNode> parentList, List<ContainerNode> branchList, bool isNearBasePoint, ref bool isParent)
		{
			isParent = true;
			if (parentList != null && branchList != null)
			{
				if ((parentList.Count >= 3 && branchList.Count == 3) || (parentList.Count == 3 && branchList.Count >= 3))
				{
					FacilityEntity parentEntity = FindFacilityEntity(parentList[1]);
					FacilityEntity branchEntity = FindFacilityEntity(branchList[1]);
					if (parentEntity != null && branchEntity != null && parentEntity.PartsID != null && parentEntity.ChainedItems != null && parentEntity.ChainedItems.Count > 0 && parentEntity.PartsID.IsEqual(branchEntity.PartsID) && parentEntity.ChainedItems.IsAllSameSizeAndConnectType(Size.GetSizeTable(DocumentSettings)))
					{
						if (isNearBasePoint)
						{
							Line lowerLine = parentList[0].Movement.GetLowerLine();
							Point branchBasePoint = branchEntity.BasePoint;
							Point branchPoint = lowerLine.Project(branchBasePoint);
							Point parentBasePoint = parentEntity.BasePoint;
							Point parentPoint = lowerLine.Project(parentBasePoint);
							if (!parentPoint.IsNear(branchPoint))
							{
								return false;
							}
						}
						isParent = (parentList.Count == 3);
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Public entry to the bump-hopper centre-length calculation, passing null for the last
		/// argument.
		/// </summary>
		public static Point CalcBumpHopperToMainCenterLengthPoint(string type, ChainedItem item0, ChainedItem item1)
		{
			return ReplaceShape_Setmovement_CalcBumpHopperToMainCenterLengthPoint(type, item0, item1, null);
		}

		/// <summary>
		/// Rebuilds the node's movement, port numbers and chained items. bRet becomes false only
		/// when the priority-joint path produced the items, and the found items are returned at
		/// once. Otherwise the branch taken depends on how many route chained items were found:
		/// first only, first and second, up to third, or all four. With no first item, an empty
		/// ChainedItems is returned.
		/// </summary>
		private ChainedItems ReplaceShape(PartsSubSet subset, ContainerNode node, FacilityEntity fentity, ref bool bRet, ref bool unfixedSizeFlag, ref Point outHandleVector)
		{
			ChainedItem firstItem = null;
			ChainedItem secondItem = null;
			bRet = true;
			
			ChainedItems chainedItems = ReplaceShape_PriorityJoint(subset, node, fentity, ref unfixedSizeFlag);
			if (chainedItems != null)
			{
				bRet = false;
				return chainedItems;
			}
			
			chainedItems = new ChainedItems();
			firstItem = null;
			secondItem = null;
			
			ChainedItem thirdItem = null;
			ChainedItem fourthItem = null;
			ContainerNode routeNode0 = null;
			ContainerNode routeNode1 = null;
			
			ReplaceShape_GetRouteChainedItem(node, subset, ref firstItem, ref secondItem, ref thirdItem, ref fourthItem, ref routeNode0, ref routeNode1, ref unfixedSizeFlag);
			
			// Ports and shape are cleared before rebuilding, and the previous shape string is kept
			// in shapeType so the AddItems helpers can compare old and new shapes.
			node.PortNo.Parent = 0;
			node.PortNo.Branches.Clear();
			string shapeType = node.ShapeType;
			node.Movement.Set("");
			
			if (firstItem != null)
			{
				ChainedItems workItems = ReplaceShape_GetChainedItems(node, fentity, firstItem);
				
				// Only one route item was found, so the remaining items and the port number are
				// taken from the node's work chained items.
				if (secondItem == null)
				{
					bool reverseFlag = node.Movement.ReverseFlag;
					node.Movement.Set(false);
					
					short portNo = 1;
					ChainedItem workItem = null;
					bool bIsRectToRoundAdapter = false;
					
					ReplaceShape_GetChainedItemFromWorkChainedItems(workItems, firstItem, ref workItem, ref secondItem, ref thirdItem, ref fourthItem, ref portNo, ref bIsRectToRoundAdapter);
					
					// A node with no branch nodes stores the chosen port as its parent port, and
					// any other node stores it as a branch.
					if (node.BranchNodeCount == 0)
					{
						node.PortNo.Parent = portNo;
					}
					else
					{
						node.PortNo.Branches.Add(portNo);
					}
					firstItem.No = portNo;
					
					Point handleVector = new Point(0.0, 0.0, 0.0);
					ReplaceShape_RecoverChainedItemFromWorkChainedItems(node, portNo, bIsRectToRoundAdapter, workItems, workItem, firstItem, secondItem, thirdItem, fourthItem, ref handleVector);
					
					string newShapeType = ReplaceShape_GetShapeType(node, fentity, null, subset);
					// The work angle overrides the recovered handle vector only when there are
					// fewer than two work chained items or the recovered vector is empty.
					if (node.WorkAngle != null && node.WorkAngle.Count > 0 && (node.WorkChainedItems == null || node.WorkChainedItems.Count < 2 || handleVector.IsEmpty()))
					{
						handleVector = Movement.GetHandleVector(firstItem.Vector, node.GetWorkAngle());
					}
					
					// For shapes starting with "B" that use port 1, the first and second item
					// vectors are reversed and ports 1 and 2 swap. For rectangular ducts with a
					// usable handle vector not already on YVector, Normal moves to YVector with
					// width and height swapped when the unit cross vector lies more along YVector.
					// Normal is then negated when YVector points against the handle.
					if (newShapeType.StartsWith("B") && node.PortNo.Contains(1))
					{
						Point vector = -firstItem.Vector;
						firstItem.Vector = vector;
						if (secondItem != null)
						{
							Point secondVector = -secondItem.Vector;
							secondItem.Vector = secondVector;
						}
						node.PortNo.Swap(1, 2);
						
						if (!handleVector.IsNear() && firstItem.Size.IsRectDuctCategory() && !firstItem.YVector.IsNear(handleVector))
						{
							Point crossVector = Point.Cross(firstItem.Vector, handleVector);
							Point unitVector = crossVector.UnitVector();
							if (System.Math.Abs(unitVector.ComponentsOfVector(firstItem.Normal)) < System.Math.Abs(unitVector.ComponentsOfVector(firstItem.YVector)))
							{
								firstItem.Normal = firstItem.YVector;
								firstItem.Size.SwapWHSize();
							}
							if (firstItem.YVector.ComponentsOfVector(handleVector) < 0.0)
							{
								firstItem.Normal.op_MultiplicationAssignment(-1.0);
							}
						}
					}
					
					// For Y shapes, a handle vector parallel to the third item's direction is
					// replaced by the second item's vector.
					if (newShapeType.StartsWith("Y") && secondItem != null && thirdItem != null && handleVector.IsParallel(thirdItem.Vector))
					{
						handleVector = secondItem.Vector;
					}
					
					// The first item is renumbered to 1 after its chosen port number has been used
					// for the port table and recovery.
					firstItem.No = 1;
					chainedItems.Add(firstItem);
					
					// An empty handle vector falls back to the movement's YVector, then to the
					// first item's YVector.
					if (handleVector.IsNear())
					{
						handleVector = node.Movement.YVector;
						if (handleVector.IsNear())
						{
							handleVector = firstItem.YVector;
						}
					}
					
					node.Movement.Set(firstItem.Point, firstItem.Vector, handleVector);
					ReplaceShape_AddItems1(node, newShapeType, shapeType, reverseFlag, chainedItems, ref firstItem, ref secondItem, ref thirdItem, ref fourthItem);
					RotatePartsAlignmentInfo(node, chainedItems);
					BusDuctChainedItemSwapWHSize(subset, node, chainedItems);
				}
				else if (thirdItem == null)
				{
					// For wedge nodes, a "Direction" value of "True" flips the reverse flag. The
					// value is read from the entity's parameter, or from the node's work duct
					// parameter when there is no entity. "False" is then written to the node's
					// parameter, so a later call that reads it does not flip again.
					if (IsWedgeNode(node))
					{
						string direction = null;
						if (fentity != null)
						{
							if (fentity.GetParameter("Direction", ref direction) && direction == "True")
							{
								node.Movement.Set(!node.Movement.ReverseFlag);
							}
						}
						else if (node.WorkDuctParameter != null)
						{
							string key = "Direction";
							direction = node.WorkDuctParameter[key];
							if (direction == "True")
							{
								node.Movement.Set(!node.Movement.ReverseFlag);
							}
						}
						chainedItems = ReplaceShape_Setmovement(node, firstItem, secondItem, workItems);
						
						if (node.WorkDuctParameter == null)
						{
							node.WorkDuctParameter = new SettingsProvider();
						}
						string value = "False";
						string directionKey = "Direction";
						node.WorkDuctParameter[directionKey] = value;
						
						string newShapeType = ReplaceShape_GetShapeType(node, fentity, null, subset);
						ReplaceShape_AddItems4(node, newShapeType, shapeType, chainedItems, ref firstItem, ref secondItem, ref thirdItem, ref fourthItem);
					}
					else
					{
						bool reverseFlag = node.Movement.ReverseFlag;
						ContainerNode mainNode = node.GetMainNode();
						// A notch node that can follow its main node has its items recovered
						// against the main node, and any other node recomputes its reverse flag
						// from the work items.
						if (!ReferenceEquals(mainNode, node) && node.Movement.CanFollow())
						{
							ReplaceShape_RecoverChainedItemToNotch(node, mainNode, routeNode0, routeNode1, firstItem, secondItem);
						}
						else
						{
							reverseFlag = ReplaceShape_GetReverseFlag(node, workItems, firstItem, secondItem, thirdItem, fourthItem);
						}
						
						// The handle vector comes from the Elx90 helper, is replaced by the work
						// angle when one is set, and falls back to the first item's YVector when
						// empty.
						Point handleVector = GetHandleVector_Elx90ShapType(node, fentity, firstItem, secondItem);
						if (node.WorkAngle != null && node.WorkAngle.Count > 0)
						{
							handleVector = Movement.GetHandleVector(firstItem.Vector, node.GetWorkAngle());
						}
						if (handleVector.IsNear())
						{
							handleVector = firstItem.YVector;
						}
						
						// When the node is reversed, the first and second items swap before the
						// movement and ports are set.
						if (reverseFlag)
						{
							firstItem.Swap(secondItem);
						}
						
						outHandleVector = handleVector;
						chainedItems = node.SetMovementAndPortNo(firstItem, secondItem, handleVector, reverseFlag);
						
						// For S shapes, weld connect types are set only on a main node or a node
						// that cannot follow. The shape becomes L when both neighbouring routes
						// are flexible, not straight and connected by attribute, and the node can
						// turn and is not separate.
						if (node.Movement.ShapeType == "S")
						{
							if (ReferenceEquals(node.GetMainNode(), node) || !node.Movement.CanFollow())
							{
								SetWeldConnectType(subset, chainedItems[1], chainedItems[2], thirdItem, fourthItem);
							}
							
							if (!node.IsSeparate() && node.Movement.CanTurn() && routeNode0.Movement.IsShapeFlexible() && routeNode1.Movement.IsShapeFlexible() && !IsStraight(routeNode0, routeNode1) && IsConnectRouteNodeByAttribute(routeNode0, routeNode1, false, false, false, false, false, false))
							{
								node.Movement.Set("L");
							}
						}
						
						string newShapeType = ReplaceShape_GetShapeType(node, fentity, chainedItems, subset);
						ReplaceShape_AddItems2(node, newShapeType, shapeType, chainedItems, workItems, ref firstItem, ref secondItem, ref thirdItem, ref fourthItem);
					}
					RotatePartsAlignmentInfo(node, chainedItems);
					BusDuctChainedItemSwapWHSize(subset, node, chainedItems);
				}
				else
				{
					bool unfixedSize = false;
					// Unfixed size applies only in plan mode, and the entity's own flag overrides
					// the one passed in.
					if (Application.PlanMode)
					{
						unfixedSize = unfixedSizeFlag;
						if (fentity != null)
						{
							unfixedSize = fentity.UnfixedSize;
						}
					}
					if (fourthItem == null)
					{
						// Separater entities pass their chained item 1 into the three-port
						// movement setup.
						ChainedItem separaterItem = null;
						if (fentity != null && (fentity.IsSeparater() || fentity.IsSeparater3()))
						{
							separaterItem = fentity.get_ChainedItem(1);
						}
						bool reverseFlag = node.Movement.ReverseFlag;
						chainedItems = node.SetMovementAndPortNo(firstItem, secondItem, thirdItem, reverseFlag, unfixedSize, separaterItem, Size.GetSizeTable(DocumentSettings));
						
						// When work items 1 and 2 are parallel and the new movement vector lies
						// along item 1, the items are rebuilt once more with the reverse flag
						// inverted and the branch ports cleared.
						if (workItems != null && workItems[1] != null && workItems[2] != null && workItems[1].Vector.IsParallel(workItems[2].Vector) && node.Movement.Vector.IsNear(workItems[1].Vector))
						{
							bool reversed = !reverseFlag;
							node.Movement.Set(reversed);
							node.PortNo.Branches.Clear();
							chainedItems = node.SetMovementAndPortNo(firstItem, secondItem, thirdItem, reversed, unfixedSize, separaterItem, Size.GetSizeTable(DocumentSettings));
						}
						if (subset == null)
						{
							subset = FindPartsSubSet(node.PartsSubSetID);
						}
						// For a rectangular cardboard duct tee, when two items are collinear and
						// the third runs along a cross-section axis (Normal or YVector) of one of
						// the collinear items, the shape becomes "T-90".
						if (node.ShapeType == "T" && subset != null && subset.IsRectCardboardDuct())
						{
							if (firstItem.Vector.IsParallel(secondItem.Vector))
							{
								if (firstItem.Normal.IsParallel(thirdItem.Vector) || firstItem.YVector.IsParallel(thirdItem.Vector))
								{
									node.Movement.Set("T-90");
								}
							}
							else if (firstItem.Vector.IsParallel(thirdItem.Vector))
							{
								if (firstItem.Normal.IsParallel(secondItem.Vector) || firstItem.YVector.IsParallel(secondItem.Vector))
								{
									node.Movement.Set("T-90");
								}
							}
							else if (secondItem.Vector.IsParallel(thirdItem.Vector) && (secondItem.Normal.IsParallel(firstItem.Vector) || secondItem.YVector.IsParallel(firstItem.Vector)))
							{
								node.Movement.Set("T-90");
							}
						}
						string newShapeType = ReplaceShape_GetShapeType(node, fentity, chainedItems, subset);
						ReplaceShape_AddItems3(node, newShapeType, shapeType, chainedItems, workItems, ref firstItem, ref secondItem, ref thirdItem, ref fourthItem);
						BusDuctChainedItemSwapWHSize(subset, node, chainedItems);
					}
					else
					{
						// Splitter entities pass their chained item 3. The reverse flag swaps the
						// first and second items before setup, and the parallel-work-item rebuild
						// swaps them back and inverts the flag.
						ChainedItem splitterItem = null;
						if (fentity != null && fentity.IsSplitter())
						{
							splitterItem = fentity.get_ChainedItem(3);
						}
						if (node.Movement.ReverseFlag)
						{
							firstItem.Swap(secondItem);
						}
						chainedItems = node.SetMovementAndPortNo(firstItem, secondItem, thirdItem, fourthItem, unfixedSize, splitterItem, Size.GetSizeTable(DocumentSettings));
						
						if (workItems != null && workItems[1] != null && workItems[2] != null && workItems[1].Vector.IsParallel(workItems[2].Vector) && node.Movement.Vector.IsNear(workItems[1].Vector))
						{
							firstItem.Swap(secondItem);
							bool reversed = !node.Movement.ReverseFlag;
							node.Movement.Set(reversed);
							node.PortNo.Branches.Clear();
							chainedItems = node.SetMovementAndPortNo(firstItem, secondItem, thirdItem, fourthItem, unfixedSize, splitterItem, Size.GetSizeTable(DocumentSettings));
						}
						string newShapeType = ReplaceShape_GetShapeType(node, fentity, null, subset);
						ReplaceShape_AddItems4(node, newShapeType, shapeType, chainedItems, ref firstItem, ref secondItem, ref thirdItem, ref fourthItem);
						BusDuctChainedItemSwapWHSize(subset, node, chainedItems);
					}
				}
			}
			return chainedItems;
		}
	}
}
