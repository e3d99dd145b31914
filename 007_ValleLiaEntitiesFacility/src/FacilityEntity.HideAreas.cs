/*
 * Computes connection-dependent pipe data and manages the per-id hide areas of a facility entity.
 * GetConnectEntity walks the container-node tree around this entity and returns the facility
 * entities joined to it, along with a parallel list of port numbers. GetDefaultPipeMethodWeld and
 * GetDefaultJointMethodWeld map the connect types of those neighbours to WeldDBSettings values and
 * can also record weld positions. The hide-area members read and change the HideAreas dictionary,
 * keyed by uint id. Each change calls Backup first and most finish with RedrawSingleLine; a class
 * turns the feature on by overriding CanHideAreas and HideAreas.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using WeldType = ValleLia.Tools.WeldDBSettings.WeldType;

#endregion

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange,
		IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName,
		IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		#region
		/// <summary>
		/// Returns the PartsFolderFullID of the entity on the last node that GetNodesOfPortNoSide
		/// reports for this port. Returns null when the port has no chained item, there is no
		/// container node, the node list is empty, the last node's ID is 0, or that entity is not a
		/// FacilityEntity.
		/// </summary>
		private string GetPipeFolderFullID(short chainNo)
		{
			if(get_ChainedItem(chainNo) == null)
			{
				return null;
			}
			ContainerNode containerNode = ContainerNode;
			if(containerNode != null)
			{
				List<ContainerNode> nodesOfPortNoSide =
					containerNode.GetNodesOfPortNoSide(chainNo);
				if(nodesOfPortNoSide != null && nodesOfPortNoSide.Count > 0 &&
				   nodesOfPortNoSide[nodesOfPortNoSide.Count - 1].ID != 0)
				{
					string str =
						(FindEntity(nodesOfPortNoSide[nodesOfPortNoSide.Count - 1].ID) as
						 FacilityEntity)?.PartsFolderFullID;
					// GC.KeepAlive(this) keeps this instance reachable up to this point; the same
					// call appears before most returns in this file.
					GC.KeepAlive(this);
					return str;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Only non-route parts placed in a container are considered. The result is true only when
		/// PipeInsertLengthSettings.GetInsertLength reports a match for this part's folder, the far
		/// pipe's folder, the "Connect(Insert)" type key and the size's Value1.
		/// </summary>
		private bool GetCustomInsertLength(short chainNo, ref double length)
		{
			if(get_ChainedItem(chainNo) == null)
			{
				return false;
			}
			if(!IsRoute() && ContainerID != 0)
			{
				// Builds the lookup key from the port's connect and insert type names, for example
				// connect "X" and insert "Y" give "X(Y)".
				string str2 =
					get_ChainedItem(chainNo).ConnectTypeName + "(" +
					get_ChainedItem(chainNo).InsertTypeName + ")";
				// Takes the part's folder by cutting the full ID at its last backslash: "A\B\C"
				// gives "A\B".
				string str3 =
					PartsID.FullID.Substring(0, PartsID.FullID.LastIndexOf("\\"));
				string pipeFolderFullID = GetPipeFolderFullID(chainNo);
				// Without the folder of the pipe on that port there is nothing to look up, so no
				// custom length applies.
				if(string.IsNullOrEmpty(pipeFolderFullID))
				{
					GC.KeepAlive(this);
					return false;
				}
				Size size = get_ChainedItem(chainNo).Size;

				if(PipeInsertLengthSettings.GetInsertLength(str3, pipeFolderFullID, str2,
						size.Value1, ref length))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when either joint table in PipeInsertLengthSettings has an entry for this part's
		/// folder (the full ID up to its last backslash).
		/// </summary>
		private bool IsSettingsCustomInsertLength()
		{
			string str =
				PartsID.FullID.Substring(0, PartsID.FullID.LastIndexOf("\\"));
			if(PipeInsertLengthSettings.GetJoint(str) != null)
			{
				GC.KeepAlive(this);
				return true;
			}
			if(PipeInsertLengthSettings.GetJoint2(str) != null)
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only shows the fixed error message; the numbering itself is not changed here.
		/// </summary>
		private void ShowClearSystematicNumberMsg()
		{
			Message.Error("同じ系統番号を他の管でも使用しているため、ナンバリングをクリアします。");
		}

		/// <summary>
		/// Collects the pipe entities joined to this entity's container node and appends their port
		/// numbers to numbers, one per returned entity, in the same order. So numbers[i] belongs to
		/// result[i] when the caller passes an empty list; null skips this. With branch true, the
		/// child nodes are searched; otherwise the parent chain is. A Packing or Weld neighbour is
		/// looked through, so the entity beyond it is added as well.
		/// </summary>
		private List<FacilityEntity> GetConnectEntity(List<short> numbers, bool branch, bool wedge)
		{
			List<FacilityEntity> facilityEntities = new List<FacilityEntity>();
			ContainerNode containerNode = GetContainerNode();
			ContainerNode parent = null;
			if(containerNode == null)
			{
				return facilityEntities;
			}
			List<short> nums = new List<short>();
			FacilityEntity findEntity;
			// In branch mode, children whose port number toward this node is 0 are skipped. With
			// wedge set, only children that IsWedgeParentRouteNode accepts are handled directly.
			if(branch)
			{
				for(int i = 0; i < containerNode.BranchNodeCount; i++)
				{
					if(containerNode.get_Branch(i) == null)
					{
						continue;
					}
					short no = (short)containerNode.get_Branch(i).GetPortNo(containerNode);
					if(no == 0)
					{
						continue;
					}
					ContainerNode cn = containerNode.get_Branch(i);
					if(cn.ID != 0 && (wedge == false || containerNode.IsWedgeParentRouteNode(cn)))
					{
						findEntity = FindEntity(cn.ID) as FacilityEntity;
						if(findEntity == null || !findEntity.IsPipe())
						{
							continue;
						}
						facilityEntities.Add(findEntity);
						nums.Add(no);
						if(findEntity.EntityType != "Facility.Packing.Packing" &&
						   findEntity.EntityType != "Facility.Packing.Weld")
						{
							continue;
						}
						// Finds the node beyond a packing or weld. That is its first branch,
						// unless that branch leads back to this node; in that case its Parent is
						// used, or failing that its second branch.
						parent = cn.get_Branch(0);
						if(ReferenceEquals(containerNode, parent))
						{
							parent = null;
							if(cn.Parent != null)
							{
								parent = cn.Parent;
							}
							else
							{
								if(cn.get_Branch(1) != null)
								{
									parent = cn.get_Branch(1);
								}
							}
						}
						if(parent == null)
						{
							continue;
						}
						findEntity = FindEntity(parent.ID) as FacilityEntity;
						if(findEntity == null)
						{
							continue;
						}
						facilityEntities.Add(findEntity);
						nums.Add((short)parent.GetPortNo(cn));
					}
					else
					{
						// A child without an ID, or one the wedge filter rejects, is looked
						// through one level. Each entity found there is recorded with the
						// intermediate child's port number no.
						for(int j = 0; j < cn.BranchNodeCount; j++)
						{
							if(cn.get_Branch(j) == null ||
							   cn.get_Branch(j).ID == 0)
							{
								continue;
							}
							findEntity = FindEntity(cn.get_Branch(j).ID) as FacilityEntity;
							// As with the other lookups, the result of FindEntity is
							// null-checked here.
							if(findEntity == null || findEntity.IsPipe() == false)
							{
								continue;
							}
							facilityEntities.Add(findEntity);
							nums.Add(no);
							if(findEntity.EntityType != "Facility.Packing.Packing" &&
							   findEntity.EntityType != "Facility.Packing.Weld")
							{
								continue;
							}
							// When a packing or weld is found at this depth, each entity on its
							// branches is added with its own port number toward it.
							parent = cn.get_Branch(j);
							for(int k = 0; k < parent.BranchNodeCount; k++)
							{
								if(parent.get_Branch(k) == null)
								{
									continue;
								}
								findEntity = FindEntity(parent.get_Branch(k).ID) as FacilityEntity;
								if(findEntity == null)
								{
									continue;
								}
								facilityEntities.Add(findEntity);
								nums.Add((short)parent.get_Branch(k).GetPortNo(parent));
							}
						}
					}
				}
			}
			else
			{
				// In parent mode, a parent with ID 0 is skipped and the grandparent is used in its
				// place. The port number recorded is always item, the parent's port toward this
				// node.
				if(containerNode.Parent != null)
				{
					short item = (short)containerNode.Parent.GetPortNo(containerNode);
					if(item != 0 || containerNode.Parent.IsWedgeParentRouteNode(containerNode))
					{
						ContainerNode parent1 = containerNode.Parent;
						if(parent1.ID != 0)
						{
							findEntity = FindEntity(parent1.ID) as FacilityEntity;
							if(findEntity != null && findEntity.IsPipe())
							{
								facilityEntities.Add(findEntity);
								nums.Add(item);
								if((findEntity.EntityType == "Facility.Packing.Packing" ||
								    findEntity.EntityType == "Facility.Packing.Weld") &&
								   parent1.Parent != null)
								{
									findEntity = FindEntity(parent1.Parent.ID) as FacilityEntity;
									if(findEntity != null)
									{
										facilityEntities.Add(findEntity);
										nums.Add((short)parent1.Parent.GetPortNo(parent1));
									}
								}
							}
						}
						else
						{
							if(parent1.Parent != null &&
							   parent1.Parent.ID != 0)
							{
								findEntity = FindEntity(parent1.Parent.ID) as FacilityEntity;
								if(findEntity != null && findEntity.IsPipe())
								{
									facilityEntities.Add(findEntity);
									nums.Add(item);
									if((findEntity.EntityType == "Facility.Packing.Packing" ||
									    findEntity.EntityType == "Facility.Packing.Weld") &&
									   parent1.Parent.Parent != null)
									{
										findEntity =
											FindEntity(parent1.Parent.Parent.ID) as
											FacilityEntity;
										if(findEntity != null)
										{
											facilityEntities.Add(findEntity);
											nums.Add(
												(short)parent1.Parent.Parent.GetPortNo(
													parent1.Parent));
										}
									}
								}
							}
						}
					}
				}
			}
			if(numbers != null)
			{
				numbers.AddRange(nums);
			}
			return facilityEntities;
		}

		/// <summary>
		/// Same as the three-argument form with the wedge filter off.
		/// </summary>
		private List<FacilityEntity> GetConnectEntity(List<short> numbers, bool branch)
		{
			return this.GetConnectEntity(numbers, branch, false);
		}

		/// <summary>
		/// Returns the weld values for this pipe from WeldDBSettings. When posList is given, it is
		/// cleared and filled with (this ID, weld point) pairs in the same order as the values.
		/// </summary>
		private List<double> GetDefaultPipeMethodWeld(bool zeroLength, bool branch, bool isAll,
			List<KeyValuePair<uint, Point>> posList)
		{
			List<double> nums = new List<double>();
			if(posList != null)
			{
				posList.Clear();
			}
			if(get_ChainedItem(1) != null)
			{
				// A first port with either of these two connect types, or a wedge socket sheet
				// part, gives a single weld value. That value is looked up against a neighbouring
				// entity's part ID.
				if(get_ChainedItem(1).ConnectTypeName == "ボス溶接" ||
				   get_ChainedItem(1).ConnectTypeName == "サドル溶接" ||
				   PartsID.IsWedgeSocketSheet())
				{
					ContainerNode containerNode = GetContainerNode();
					List<FacilityEntity> connectEntity = GetConnectEntity(null, true);
					FacilityEntity item = null;
					// Takes the first connected entity that is not a packing or weld. If it is a
					// route, it is used directly. Otherwise the path from it to the route node on
					// the far side is followed, and the entity on the path's last node is used.
					for(int index = 0; index < connectEntity.Count; index++)
					{
						if(connectEntity[index].EntityType == "Facility.Packing.Packing" ||
						   connectEntity[index].EntityType == "Facility.Packing.Weld")
						{
							continue;
						}
						item = connectEntity[index];
						ContainerNode containerNode1 = connectEntity[index].GetContainerNode();
						if(containerNode1.IsRoute())
						{
							break;
						}
						List<ContainerNode> nodesToRouteNodeOfOtherNodeSide =
							containerNode1.GetNodesToRouteNodeOfOtherNodeSide(containerNode);
						if(nodesToRouteNodeOfOtherNodeSide.Count <= 0)
						{
							break;
						}
						ContainerNode item1 =
							nodesToRouteNodeOfOtherNodeSide[
								nodesToRouteNodeOfOtherNodeSide.Count - 1];
						item = FindEntity(item1.ID) as FacilityEntity;
						if(item != null)
						{
							break;
						}
					}
					if(item == null)
					{
						return nums;
					}
					if(PartsID.IsWedgeSocketSheet())
					{
						nums.Add(
							WeldDBSettings.get_WeldDB(WeldType.楔止め板,
								item.PartsID.FullID));
					}
					else
					{
						if(get_ChainedItem(1).ConnectTypeName == "ボス溶接")
						{
							nums.Add(
								WeldDBSettings.get_WeldDB(WeldType.ボス溶接,
									item.PartsID.FullID));
						}
						else
						{
							nums.Add(
								WeldDBSettings.get_WeldDB(WeldType.サドル溶接,
									item.PartsID.FullID));
						}
					}
					if(posList != null)
					{
						posList.Add(new KeyValuePair<uint, Point>(ID,
							get_ChainedItem(1).Point));
					}
					return nums;
				}
			}
			ContainerNode pipe = null;
			Container container = null;
			// Otherwise the ends of this entity's bend route are inspected through its container.
			if(ContainerID > 0)
			{
				container = FindEntity(containerID) as Container;
			}
			if(container != null)
			{
				List<ContainerNode> bendRouteNodes = container.GetBendRouteNodes(this);
				if(bendRouteNodes != null)
				{
					// Pass 0 handles the parent side and pass 1 the branch side. When isAll is
					// false, only pass 1 runs if branch is set and only pass 0 runs if it is not.
					for(int passNo = 0; passNo < 2; passNo++)
					{
						if(!isAll)
						{
							if(branch)
							{
								if(passNo == 0)
								{
									continue;
								}
							}
							else
							{
								if(passNo == 1)
								{
									continue;
								}
							}
						}
						ContainerNode item2 = bendRouteNodes[0];
						ContainerNode containerNode2 = bendRouteNodes[bendRouteNodes.Count - 1];
						// Pass 0 picks the bend-route end whose Parent lies outside the route.
						// Pass 1 picks the end whose first branch lies outside it.
						if(passNo == 0)
						{
							if(!bendRouteNodes.Contains(item2.Parent))
							{
								pipe = item2;
							}
							else
							{
								if(!bendRouteNodes.Contains(containerNode2.Parent))
								{
									pipe = containerNode2;
								}
							}
						}
						else
						{
							if(!bendRouteNodes.Contains(item2.get_Branch(0)))
							{
								pipe = item2;
							}
							else
							{
								if(!bendRouteNodes.Contains(containerNode2.get_Branch(0)))
								{
									pipe = containerNode2;
								}
							}
						}
						if(pipe != null)
						{
							bool one = passNo == 1;
							FacilityEntity findEntity = FindEntity(pipe.ID) as FacilityEntity;
							if(findEntity != null)
							{
								List<short> shorts = new List<short>();
								List<FacilityEntity> connectEntity1 = findEntity.GetConnectEntity(
									shorts, one);
								for(int connectIndex = 0; connectIndex < connectEntity1.Count; connectIndex++)
								{
									// On the parent side, packing and weld neighbours add nothing.
									// On the branch side they are passed to GetConnectEntity,
									// which looks through them, but the check that follows still
									// excludes them.
									if(!one && (connectEntity1[connectIndex].EntityType == "Facility.Packing.Packing"
									            || connectEntity1[connectIndex].EntityType ==
									            "Facility.Packing.Weld"))
									{
										continue;
									}
									if(connectEntity1[connectIndex].get_ChainedItem(shorts[connectIndex]) != null
									   && connectEntity1[connectIndex].EntityType !=
									   "Facility.Packing.Packing"
									   && connectEntity1[connectIndex].EntityType !=
									   "Facility.Packing.Weld")
									{
										string connectTypeName =
											connectEntity1[connectIndex].
												get_ChainedItem(shorts[connectIndex]).ConnectTypeName;
										// A route neighbour on the branch side is always treated
										// as a butt weld, whatever its own connect type.
										if(connectEntity1[connectIndex].IsRoute() && one)
										{
											connectTypeName = "突合せ溶接";
										}
										WeldType weldType;
										if(connectTypeName == "突合せ溶接")
										{
											weldType = WeldType.突合せ溶接;
										}
										else
										{
											// The insert-weld connect types give a flange weld
											// when the neighbour IsFlange and a butt weld
											// otherwise. Connect types not listed here add no
											// value and no position.
											if(connectTypeName == "差込み溶接" ||
											   connectTypeName == "突合せ溶接(差込み)")
											{
												if(connectEntity1[connectIndex].IsFlange())
												{
													weldType = WeldType.フランジ溶接;
												}
												else
												{
													weldType = WeldType.突合せ溶接;
												}
											}
											else
											{
												if(connectTypeName == "ハウジング（リング型）")
												{
													weldType =
														WeldType.ハウジング_リング型;
												}
												else
												{
													if(connectTypeName == "ハウジング（ショルダー型）")
													{
														weldType =
															WeldType.ハウジング_ショルダー型;
													}
													else
													{
														continue;
													}
												}
											}
										}
										nums.Add(
											WeldDBSettings.get_WeldDB(weldType,
												findEntity.PartsID.FullID));
										if(posList != null)
										{
											posList.Add(new KeyValuePair<uint, Point>(ID,
												connectEntity1[connectIndex].get_ChainedItem(shorts[connectIndex]).
													Point));
										}
									}
								}
							}
						}
						// With zeroLength, the loop stops after the first pass that is not
						// skipped. With isAll true, that means only the parent side is used.
						if(zeroLength)
						{
							break;
						}
					}
				}
			}
			return nums;
		}

		/// <summary>
		/// Collects weld values from connected branch pipes whose first and second ports lie at the
		/// same point. Each such pipe is asked for its own values through GetDefaultPipeMethodWeld
		/// with zeroLength set.
		/// </summary>
		private List<double> GetDefaultJointMethodWeld(bool branch, bool isAll,
			List<KeyValuePair<uint, Point>> posList)
		{
			List<double> nums = new List<double>();
			if(posList != null)
			{
				posList.Clear();
			}
			List<short> shorts = new List<short>();
			// The port numbers in shorts follow the same order as connectEntity, so shorts[i] is
			// the port of connectEntity[i].
			List<FacilityEntity> connectEntity = GetConnectEntity(shorts, true);
			for(int i = 0; i < connectEntity.Count; i++)
			{
				if(connectEntity[i].EntityType == "Facility.Packing.Packing" ||
				   connectEntity[i].EntityType == "Facility.Packing.Weld")
				{
					continue;
				}
				Pipe pipe = connectEntity[i] as Pipe;
				if(pipe == null || pipe.ChainedItems[1] == null ||
				   pipe.ChainedItems[2] == null || !pipe.ChainedItems[1].Point.IsNear(
														pipe.ChainedItems[2].Point))
				{
					continue;
				}
				// A pipe whose two ports both carry the insert type name checked here is skipped.
				if(pipe.ChainedItems[1].InsertTypeName == "オス" &&
				   pipe.ChainedItems[2].InsertTypeName == "オス")
				{
					continue;
				}
				// For a Burring, a neighbour on port 2 switches to branch-only mode. The change to
				// isAll and branch stays in effect for every later neighbour in the loop.
				if(this.GetType() == typeof(Burring))
				{
					if(shorts[i] == 2)
					{
						isAll = false;
						branch = true;
					}
				}
				else
				{
					bool bothConnect = false;
					// For other entity types, a neighbour on port 2 is skipped, and so is one that
					// IsBothConnect reports as connected at both ends.
					if(this.IsBothConnect(pipe.GetContainerNode(), ref bothConnect) && bothConnect ||
					   shorts[i] == 2)
					{
						continue;
					}
				}
				List<KeyValuePair<uint, Point>> keyValuePairs =
					new List<KeyValuePair<uint, Point>>();
				List<double> defaultPipeMethodWeld = connectEntity[i].GetDefaultPipeMethodWeld(
					true, branch, isAll, keyValuePairs);
				if(defaultPipeMethodWeld.Count <= 0)
				{
					continue;
				}
				for(int j = 0; j < defaultPipeMethodWeld.Count; j++)
				{
					nums.Add(defaultPipeMethodWeld[j]);
				}
				if(posList == null)
				{
					continue;
				}
				posList.AddRange(keyValuePairs);
			}
			return nums;
		}
		#endregion

		#region
		/// <summary>
		/// The feature is off here: CanHideAreas is false, and HideAreas returns null and ignores
		/// assignments. Only an override turns hide areas on.
		/// </summary>
		public virtual bool CanHideAreas()
		{
			return false;
		}

		public virtual Dictionary<uint, HideAreaList> HideAreas
		{
			get => null;
			set
			{
			}
		}

		/// <summary>
		/// Returns the list for id, or null when there is no dictionary or no entry for that id.
		/// </summary>
		public HideAreaList get_HideAreaList(uint id)
		{
			if(this.HideAreas == null)
				return null;
			if(!this.HideAreas.ContainsKey(id))
			{
				GC.KeepAlive(this);
				return null;
			}

			HideAreaList hideArea = this.HideAreas[id];
			GC.KeepAlive(this);
			return hideArea;
		}

		/// <summary>
		/// Adds the span from s to e to id's list and creates the dictionary and the list if
		/// needed. Nothing happens when CanHideAreas is false.
		/// </summary>
		public void AddHideArea(uint id, Point s, Point e)
		{
			if(!this.CanHideAreas())
				return;
			this.Backup();
			if(this.HideAreas == null)
				this.HideAreas = new Dictionary<uint, HideAreaList>();
			if(!this.HideAreas.ContainsKey(id))
				this.HideAreas[id] = new HideAreaList();
			// The stored direction follows the entity's port 1 to port 2 when both ports exist,
			// not s to e. For example, ports at (0,0) and (10,0) give (1,0) even for s (0,0) and e
			// (0,5).
			Point vector = (e - s).UnitVector();
			if(this.ChainedItems.ContainsKey(2) && this.ChainedItems.ContainsKey(1))
			{
				Point point = this.get_ChainedItem(2).Point - this.get_ChainedItem(1).Point;
				vector = point.UnitVector();
			}

			this.HideAreas[id].Add(s, e, vector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Merges areas into this entity. A new id whose incoming list is empty is stored as a
		/// Clone. Other areas are re-added one by one through AddHideArea, so their direction is
		/// recomputed and Backup runs once per area.
		/// </summary>
		public void AddHideArea(Dictionary<uint, HideAreaList> addAreas)
		{
			if(!this.CanHideAreas())
				return;
			if(addAreas != null && addAreas.Count != 0)
			{
				this.Backup();
				if(this.HideAreas == null)
					this.HideAreas = new Dictionary<uint, HideAreaList>();
				foreach(uint key in addAreas.Keys)
				{
					if(addAreas[key].Areas != null)
					{
						if(!this.HideAreas.ContainsKey(key))
						{
							if(addAreas[key].Areas.Count == 0)
							{
								this.HideAreas.Add(key, addAreas[key].Clone());
								continue;
							}

							this.HideAreas.Add(key, new HideAreaList());
						}

						for(int index = 0; index < addAreas[key].Count; ++index)
						{
							Point e = addAreas[key][index].E;
							Point s = addAreas[key][index].S;
							this.AddHideArea(key, s, e);
						}
					}
				}

				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// Drops every area of one id and redraws; an unknown id changes nothing and takes no
		/// Backup.
		/// </summary>
		public void ClearHideArea(uint id)
		{
			if(this.HideAreas == null)
				return;
			if(!this.HideAreas.ContainsKey(id))
			{
				GC.KeepAlive(this);
			}
			else
			{
				this.Backup();
				this.HideAreas.Remove(id);
				this.RedrawSingleLine();
			}
		}

		/// <summary>
		/// Drops all hide areas without checking CanHideAreas, then redraws.
		/// </summary>
		public void ClearHideArea()
		{
			this.Backup();
			this.HideAreas = null;
			this.RedrawSingleLine();
		}

		/// <summary>
		/// False when there is no dictionary or no entry for id; otherwise the list's IsHide result
		/// for the point.
		/// </summary>
		public bool IsHideAreaPoint(uint id, Point point)
		{
			if(this.HideAreas == null || this.HideAreas.Count == 0 ||
			   !this.HideAreas.ContainsKey(id))
			{
				GC.KeepAlive(this);
				return false;
			}

			bool isHidden = this.get_HideAreaList(id).IsHide(point);
			GC.KeepAlive(this);
			return isHidden;
		}

		/// <summary>
		/// Takes a Backup and redraws even when id has no list.
		/// </summary>
		public void DeleteHideArea(uint id, Point s, Point e)
		{
			if(this.HideAreas == null)
				return;
			this.Backup();
			if(this.HideAreas.ContainsKey(id))
				this.HideAreas[id].Delete(s, e);
			this.RedrawSingleLine();
		}

		public void DeleteHideArea(uint id, int index)
		{
			if(this.HideAreas == null)
				return;
			if(!this.HideAreas.ContainsKey(id))
			{
				GC.KeepAlive(this);
			}
			else
			{
				this.Backup();
				this.HideAreas[id].RemoveAt(index);
				this.RedrawSingleLine();
			}
		}

		/// <summary>
		/// For each non-empty list, removes the area at this port's point by passing that point as
		/// both s and e. Each call takes its own Backup and redraw.
		/// </summary>
		public void DeleteHideArea(short no)
		{
			ChainedItem chainedItem = this.get_ChainedItem(no);
			if(this.HideAreas != null && this.HideAreas.Count != 0 && chainedItem != null)
			{
				foreach(uint key in this.HideAreas.Keys)
				{
					if(this.HideAreas[key] != null && this.HideAreas[key].Count > 0)
						this.DeleteHideArea(key, chainedItem.Point, chainedItem.Point);
				}
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// Removes the ids whose lists have become empty. Keys are gathered first, because removing
		/// from the dictionary while enumerating its Keys would throw.
		/// </summary>
		public void DeleteHideArea()
		{
			if(this.HideAreas != null && this.HideAreas.Count != 0)
			{
				List<uint> uintList = new List<uint>();
				foreach(uint key in this.HideAreas.Keys)
				{
					if(this.HideAreas[key] != null && this.HideAreas[key].Count == 0)
						uintList.Add(key);
				}

				if(uintList.Count == 0)
				{
					GC.KeepAlive(this);
				}
				else
				{
					this.Backup();
					foreach(uint key in uintList)
						this.HideAreas.Remove(key);
					this.RedrawSingleLine();
				}
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// A move vector that IsNear treats as zero is ignored, with no Backup and no redraw.
		/// </summary>
		public void MoveHideArea(uint id, int index, string side, Point moveVector)
		{
			if(this.HideAreas == null)
				return;
			if(this.HideAreas.ContainsKey(id) && !moveVector.IsNear())
			{
				this.Backup();
				this.HideAreas[id].MovePoint(index, side, moveVector);
				this.RedrawSingleLine();
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// Passes the segment from pointS to pointE to every list's ReviceAreas. Unlike the members
		/// nearby, this does not redraw.
		/// </summary>
		public void ReviceHideArea(Point pointS, Point pointE)
		{
			if(this.HideAreas != null && this.HideAreas.Count != 0)
			{
				this.Backup();
				foreach(HideAreaList hideArea in this.HideAreas.Values)
					hideArea.ReviceAreas(pointS, pointE);
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// When s and e coincide, each id whose areas cover s is passed to HideViewportIDAdd before
		/// the areas are revised. Afterwards, ids left with empty lists are removed through
		/// DeleteHideArea().
		/// </summary>
		public void RouteSetReviceHide(Point s, Point e)
		{
			if(this.HideAreas == null)
				return;
			if(s.IsNear(e))
			{
				foreach(uint key in this.HideAreas.Keys)
				{
					if(this.IsHideAreaPoint(key, s))
						this.HideViewportIDAdd(key);
				}
			}

			foreach(HideAreaList hideArea in this.HideAreas.Values)
				hideArea.ReviceAreas(s, e);
			this.DeleteHideArea();
		}

		/// <summary>
		/// Returns the ids whose areas hide the point, or null (not an empty list) when there are
		/// no hide areas at all.
		/// </summary>
		public List<uint> GetHideAreaIDs(Point point, bool edgeExclude)
		{
			if(this.HideAreas != null && this.HideAreas.Count != 0)
			{
				List<uint> uintList = new List<uint>();
				foreach(uint key in this.HideAreas.Keys)
				{
					if(this.get_HideAreaList(key).IsHide(point, edgeExclude))
						uintList.Add(key);
				}

				GC.KeepAlive(this);
				return uintList;
			}

			GC.KeepAlive(this);
			return null;
		}

		public List<uint> GetHideAreaIDs(Point point) => this.GetHideAreaIDs(point, false);

		/// <summary>
		/// Builds new lists from hideViewportIDs, each holding the span from port 1 to port 2 with
		/// its unit direction. The result is empty when the feature is off, when there are no ids,
		/// or when either port is missing.
		/// </summary>
		public Dictionary<uint, HideAreaList> GetHideAreas()
		{
			Dictionary<uint, HideAreaList> dictionary1 = new Dictionary<uint, HideAreaList>();
			if(!this.CanHideAreas())
				return dictionary1;
			List<uint> viwportIDs = this.hideViewportIDs;
			if(viwportIDs != null && viwportIDs.Count > 0 &&
			   (this.ChainedItems.ContainsKey(2) && this.ChainedItems.ContainsKey(1)))
			{
				Point point1 = this.get_ChainedItem(1).Point;
				Point point2 = this.get_ChainedItem(2).Point;
				Point vector = (point2 - point1).UnitVector();
				foreach(uint key in this.hideViewportIDs)
				{
					if(!dictionary1.ContainsKey(key))
						dictionary1[key] = new HideAreaList();
					dictionary1[key].Add(point1, point2, vector);
				}
			}

			GC.KeepAlive(this);
			return dictionary1;
		}
		#endregion
	}
}
