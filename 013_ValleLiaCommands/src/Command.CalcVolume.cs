/*
 * Recalculates the air or flow volumes stored on facility entities in each container, and tidies
 * interval sets so that they refer only to entities that still exist. Calc_UpdateVolumeData groups
 * the given entities by container and collects the edge and side nodes reachable from them. It
 * reads each node's input volume with Calc_GetVolume and chooses between two distribution orders.
 * It then adds smoke-exhaust adjustments in air mode and writes the results back through
 * Calc_SetEntityVolume. Calc_SetVolume is the recursive walk that spreads one volume over
 * connected nodes, splitting it evenly at branches that auto-distribute. The interval helpers drop
 * missing IDs, split an interval wherever a gap appears, and remove intervals left empty.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
	partial class Command
	{
		#region パラメータの更新処理

		/// <summary>
		/// Returns the distinct single IDs of every route node among the entities, followed by the
		/// bend route IDs of each such facility entity. The single IDs are deduplicated but the
		/// bend IDs are appended as they come, so the list can hold repeats. Returns an empty list
		/// when ents is null or empty, or when no entity resolves to a route node in a container
		/// found in the database.
		/// </summary>
		static private List<uint> Calc_GetSingleIDs(Database database, DbEntities ents)
		{
			List<uint> ids = new List<uint>();

			if (ents != null && 0 < ents.Count)
			{
				Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(ents);

				foreach (uint containerID in containerEntities.Keys)
				{
					Container container = database.FindEntity(containerID) as Container;

					if (container != null)
					{
						foreach (DbEntity ent in containerEntities[containerID].Values)
						{
							ContainerNode node = container.Nodes.Find(ent.ID);

							if (node != null && node.Movement.IsRoute())
							{
								for (int i = 0; i < node.SingleIDCount; i++)
								{
									if (!ids.Contains(node.get_SingleID(i)))
									{
										ids.Add(node.get_SingleID(i));
									}
								}
								FacilityEntity f = ent as FacilityEntity;
								if (f != null)
								{
									List<uint> bendIDs = f.GetBendRouteIDs();
									// A bend list is only taken when it holds two or more IDs; a
									// single bend ID is ignored.
									if (bendIDs != null && 1 < bendIDs.Count)
									{
										ids.AddRange(bendIDs);
									}
								}
							}
						}
					}
				}
				return ids;
			}
			return ids;
		}

        /// <summary>
        /// Removes IDs whose entities cannot be found by the interval's ExternalID, and splits an
        /// interval in two at the first gap found after its head. The clone inserted at i+1 is
        /// visited on the next iteration, so a later gap in it is split again. Intervals left empty
        /// are then dropped.
        /// </summary>
        private static void Calc_CheckAndDivideLiftionHeightSet(Database database, LiftingHeightSet set)
		{
			// 分割した情報が正しいかどうかの確認処理
			for (int i = 0; i < set.IntervalCount; i++)
			{
				LiftingHeightInterval interval = set.get_Interval(i);

				int l;
				for (l = 0; l < interval.IDs.Count; l++)
				{
					{
						if (database.FindEntity(interval.ExternalID, interval.IDs[l]) == null)
						{
							// After removal at index 0, l becomes -1 so that the increment rescans
							// from index 0. A removal in the middle breaks with l at the split
							// point. A removal of the last entry leaves l past the end, so no
							// split happens.
							interval.RemoveAt(l);
							if (l == 0)
							{
								l = -1;
							}
							else if (l != interval.IDs.Count)
							{
								break;
							}
						}
					}
				}
				// Example: IDs [a,b,X,c,d] with X missing. At l=2, X is removed, leaving
				// [a,b,c,d], and the loop breaks. The clone drops its first two IDs and becomes
				// [c,d], the original is cut to [a,b], and [c,d] is inserted right after it.
				if (l < interval.IDs.Count)
				{
					LiftingHeightInterval add = interval.Clone();
					for (int n = 0; n < l; n++)
					{
						if (n < l)
						{
							add.RemoveAt(0);
						}
					}

					for (; interval.IDs.Count > l; )
					{
						interval.RemoveAt(l);
					}

					set.Insert(i + 1, add);
				}
			}

			// i is decremented after each removal so the interval that shifts into slot i is not
			// skipped.
			for (int i = 0; i < set.IntervalCount; i++)
			{
				if (set.get_Interval(i).IDs.Count == 0)
				{
					set.RemoveAt(i);
					i--;
				}
			}
		}

        /// <summary>
        /// Does the same as the lifting-height version, except that IDs are looked up in the
        /// interval's own database. After splitting, it also discards intervals that are
        /// machine-only as well as empty ones.
        /// </summary>
        private static void Calc_CheckAndDivideStaticPressureSet(Database database, StaticPressureSet set)
		{
			// 分割した情報が正しいかどうかの確認処理
			for (int i = 0; i < set.IntervalCount; i++)
			{
				StaticPressureInterval interval = set.get_Interval(i);
				Database db;
				// A nonzero ExternalID selects an external reference database. If that database is
				// not registered, the interval is left unchecked and unsplit.
				if (interval.ExternalID != 0)
				{
					ExternalReferenceDatabases.Item item = database.ExternalReferenceDatabases.Find(interval.ExternalID);
					if (item== null)
					{
						continue;
					}
					db = item.Database;
				}
				else
				{
					db = database;
				}

				int l;
				for (l = 0; l < interval.IDs.Count; l++)
				{
					{
						if (db.FindEntity(interval.IDs[l]) == null)
						{
							interval.RemoveAt(l);
							if (l == 0)
							{
								l = -1;
							}
							else if (l != interval.IDs.Count)
							{
								break;
							}
						}
					}
				}
				if (l < interval.IDs.Count)
				{
					StaticPressureInterval add = interval.Clone();
					for (int n = 0; n < l; n++)
					{
						if (n < l)
						{
							add.RemoveAt(0);
						}
					}

					for (; interval.IDs.Count > l; )
					{
						interval.RemoveAt(l);
					}

					set.Insert(i + 1, add);
				}
			}

			for (int i = 0; i < set.IntervalCount; i++)
			{
				if (set.get_Interval(i).IDs.Count == 0 || set.get_Interval(i).IsMachineOnly())
				{
					set.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// For each wedge node in the ordered node list, collapses its lifting-height result to the
		/// centre of its second chained item. It then moves one end of the wedge's parent route
		/// result onto that same point. Nodes with no interval, no facility entity or no second
		/// chained item are left as they are.
		/// </summary>
		private static void Calc_AdjustTerminalPointsOnWedge(Database database, LiftingHeightSet set, List<ContainerNode> nodes, bool reverseFlow)
		{
			int c = nodes.Count;
			for (int i = 0; i < c; i++)
			{
				if (nodes[i].IsWedgeNode())
				{
					uint id = nodes[i].ID;

					LiftingHeightInterval interval = set.FindIntervalInEntity(id);
					if (interval != null)
					{
						LiftingHeightResult result = interval.Results[id];
						FacilityEntity fctEnt = database.FindEntity(id) as FacilityEntity;
						if (fctEnt != null && fctEnt.ChainedItems[1] != null)
						{
							Point pnt = fctEnt.ChainedItems[1].CenterPoint;
							result.StartPoint = pnt;
							result.EndPoint = pnt;

							ContainerNode node = nodes[i];
							ContainerNode prevNode;
							if (0 < i)
							{
								prevNode = nodes[i - 1];
							}
							else
							{
								prevNode = null;
							}
							ContainerNode nextNode;
							if (i < c - 1)
							{
								nextNode = nodes[i + 1];
							}
							else
							{
								nextNode = null;
							}
							ContainerNode parentNode = node.GetWedgeParentRouteNode();
							uint parentID = parentNode.ID;
							bool isParent;
							// The neighbour decides which side of the parent the wedge sits on: a
							// previous node that is the parent, or a next node that is not the
							// parent, counts as the parent side. A lone node with neighbours on
							// neither side is skipped.
							if (prevNode != null)
							{
								isParent = (ReferenceEquals(prevNode, parentNode));
							}
							else if (nextNode != null)
							{
								isParent = (!ReferenceEquals(nextNode, parentNode));
							}
							else
							{
								continue;
							}

							LiftingHeightResult parentResult;
							// The parent result may belong to a different interval of the set; if
							// no interval holds the parent, nothing is adjusted.
							if (interval.Contains(parentID))
							{
								parentResult = interval.Results[parentID];
							}
							else
							{
								interval = set.FindIntervalInEntity(parentID);
								if (interval == null)
								{
									continue;
								}
								parentResult = interval.Results[parentID];
							}

							Point parentPoint = result.StartPoint;

							// In forward flow, the parent side moves the parent's end point and
							// the other side moves its start point; reverse flow swaps these.
							if (reverseFlow)
							{
								if (isParent)
								{
									parentResult.StartPoint = parentPoint;
								}
								else
								{
									parentResult.EndPoint = parentPoint;
								}
							}
							else
							{
								if (isParent)
								{
									parentResult.EndPoint = parentPoint;
								}
								else
								{
									parentResult.StartPoint = parentPoint;
								}
							}
						}
					}
				}
			}
		}
        #endregion

        #region 外部参照オブジェクト対応の体積再計算
        /// <summary>
        /// Returns true if any entity's volume or input volume changed in any container. ductMode 1
        /// computes air volumes only and 2 computes flow and then air in a second pass; any other
        /// value computes flow only. flowDisps receives the nonzero IDs of every node gathered for
        /// calculation, and may receive the same ID more than once.
        /// </summary>
        protected bool Calc_UpdateVolumeData(int ductMode, DbEntities ents, List<uint> flowDisps, Dictionary<uint, uint> hideRubberEntIDs)
		{
			if (hideRubberEntIDs == null)
			{
				hideRubberEntIDs = new Dictionary<uint, uint>();
			}
			// hideRubberEntIDs is only reset here; the calculation below neither reads it nor
			// fills it.
			hideRubberEntIDs.Clear();

			GetRouteArg routeArg = new GetRouteArg();
			routeArg.UpperFlag = true;
			routeArg.LowerFlag = true;
			routeArg.JunctionFlag = true;
			routeArg.AddInpreMachine = true;
			routeArg.BoxFlag = true;

			bool isUpdateVolume = false;

			Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(ents);

			foreach (uint containerID in containerEntities.Keys)
			{
				Container container = FindEntity(containerID) as Container;

				if (container != null)
				{
					#region 流量計算の準備
					DbEntities containerEnts = containerEntities[containerID];
					#region 流量計算の対象になるものだけを抽出
					List<ContainerNode> edgeNodes = new List<ContainerNode>();
					List<ContainerNode> sideNodes = new List<ContainerNode>();
					HashSet<uint> registed = new HashSet<uint>();
					
					foreach (DbEntity ent in containerEnts.Values)
					{
						// Disabled entities, and entities already registered while the nodes of an
						// earlier entity were gathered, are skipped.
						if (!ent.IsStatusEnable)
						{
							continue;
						}
						if (registed.Contains(ent.ID))
						{
							continue;
						}
						FacilityEntity fctEnt = ent as FacilityEntity;

						if (fctEnt != null)
						{
							Container ctnr = FindEntity(fctEnt.ContainerID) as Container;

							if (ctnr != null)
							{
								ContainerNode node = fctEnt.ContainerNode;

								if (node != null)
								{
									ContainerNodeCollection calcNodes;

									// Diffuser-capable entities, and sprinkler pipes without an
									// extended chained item, gather nodes starting from their
									// first child node, so that child and the node itself are both
									// added explicitly.
									if (fctEnt.CanSetAirVolumeDiffuser() || (fctEnt.IsPipe_Sprinkler() && fctEnt.ChainedItems != null &&
										!fctEnt.ChainedItems.IsExistExtendChainedItem()))
									{
										if (node.NodeCount > 0)
										{
											calcNodes = ctnr.GetNodesWithParameter(routeArg, node.get_Node(0));
											if (!calcNodes.Contains(node.get_Node(0)))
											{
												calcNodes.Add(node.get_Node(0));
											}
											if (!calcNodes.Contains(node))
											{
												calcNodes.Add(node);
											}
										}
										else
										{
											calcNodes = ctnr.GetNodesWithParameter(routeArg, node);
											if (!calcNodes.Contains(node))
											{
												calcNodes.Add(node);
											}
										}
									}
									else
									{
										calcNodes = ctnr.GetNodesWithParameter(routeArg, node);
										if (!calcNodes.Contains(node))
										{
											calcNodes.Add(node);
										}
									}
									

									if (flowDisps != null)
									{
										foreach (ContainerNode cnr in calcNodes)
										{
											if (cnr.ID != 0)
											{
												flowDisps.Add(cnr.ID);
											}
										}
									}

									// registed is passed along so that the same nodes are not
									// gathered again for a later entity of this container.
									Calc_GetEdgeNodes(ctnr, calcNodes, edgeNodes, sideNodes, registed);
								}
							}
						}
					}
					#endregion

					#region Edge/Sideの内、電気機器を除外する
					// Edge and side nodes whose facility entity is electric are left out; nodes
					// with no facility entity are kept.
					List<ContainerNode> edges = new List<ContainerNode>();
					List<ContainerNode> sides = new List<ContainerNode>();
					foreach (ContainerNode node in edgeNodes)
					{
						FacilityEntity ent = FindEntity(node.ID) as FacilityEntity;
						if (ent == null || !ent.IsElectric())
						{
							edges.Add(node);
						}
					}

					foreach (ContainerNode node in sideNodes)
					{
						FacilityEntity ent = FindEntity(node.ID) as FacilityEntity;
						if (ent == null || !ent.IsElectric())
						{
							sides.Add(node);
						}
					}
					#endregion

					bool isCalcAir = (ductMode == 1);

					// Runs at most twice: the second pass happens only for ductMode 2, with
					// isCalcAir switched to true. edges and sides keep the reordering made by the
					// first pass.
					for (int i=0; i<2; i++)
					{
						#region 体積取得
						Dictionary<ContainerNode, double> volumes = new Dictionary<ContainerNode, double>();
						Dictionary<uint, double> inputVolumes = new Dictionary<uint, double>();

						bool isNoVolumeZero = false;
						bool isNormalRoutFlow = true;

						foreach (ContainerNode ctNode in edges)
						{
							double vol = Calc_GetVolume(isCalcAir, ctNode);
							// A non-route node with no volume of its own falls back to the volume
							// of its route node on the parent side; side nodes below fall back to
							// their first branch-side route node.
							if (vol <= 0 && !ctNode.Movement.IsRoute() && ctNode.GetRouteNodeOfParentSide() != null)
							{
								vol = Calc_GetVolume(isCalcAir, ctNode.GetRouteNodeOfParentSide());
							}
							// Despite their names, isNoVolumeZero becomes true when any edge has a
							// volume, and isNormalRoutFlow stays true only while every edge has
							// one; the branch flags work the same way for sides.
							if (vol == 0)
							{
								isNormalRoutFlow = false;
							}
							else
							{
								isNoVolumeZero = true;
							}
							volumes[ctNode] = vol;
							if (ctNode.ID != 0)
							{
								inputVolumes[ctNode.ID] = vol;
							}
						}

						bool isNoVolumeZeroBranch = false;
						bool isNormalRouteBranch = true;

						foreach (ContainerNode ctNode in sides)
						{
							double vol = Calc_GetVolume(isCalcAir, ctNode);
							if (vol <= 0 && !ctNode.Movement.IsRoute() && ctNode.GetRouteNodeOfBranchSide(0) != null)
							{
								vol = Calc_GetVolume(isCalcAir, ctNode.GetRouteNodeOfBranchSide(0));
							}
							if (vol == 0)
							{
								isNormalRouteBranch = false;
							}
							else
							{
								isNoVolumeZeroBranch = true;
							}
							volumes[ctNode] = vol;
							if (ctNode.ID != 0)
							{
								inputVolumes[ctNode.ID] = vol;
							}
						}

						if (sides.Count == 0)
						{
							isNormalRouteBranch = false;
						}

						bool isAutoRoute = false;

						// Automatic routing is chosen when sides carry volume but no edge does. It
						// is also chosen when every side has volume and some edges have volume but
						// not all: for example sides [100,100] and edges [50,0].
						if (isNoVolumeZeroBranch && !isNoVolumeZero)
						{ 
							isAutoRoute = true;
						}
						else if (isNormalRouteBranch)
						{
							isAutoRoute = isNormalRoutFlow ? false : true;
						}

						// Nodes with a volume are moved behind those without one, keeping their
						// order, and are sorted only when both lists contain volume nodes.
						List<ContainerNode> volumeEdges = new List<ContainerNode>();
						for (int l=0; l<edges.Count; l++)
						{
							if (volumes.ContainsKey(edges[l]) && volumes[edges[l]] != 0)
							{
								volumeEdges.Add(edges[l]);
								edges.RemoveAt(l);
								l--;
							}
						}

						List<ContainerNode> volumeSides = new List<ContainerNode>();
						for (int l = 0; l < sides.Count; l++)
						{
							if (volumes.ContainsKey(sides[l]) && volumes[sides[l]] != 0)
							{
								volumeSides.Add(sides[l]);
								sides.RemoveAt(l);
								l--;
							}
						}
						if (volumeSides.Count > 0)
						{
							if (volumeEdges.Count > 0)
							{
								SortParentEdges(container, volumeSides);
							}
							sides.AddRange(volumeSides);
						}
						if (volumeEdges.Count > 0)
						{
							if (volumeSides.Count > 0)
							{
								SortBranchEdges(container, volumeEdges);
							}
							edges.AddRange(volumeEdges);
						}
						#endregion
						#region 体積設定

						CalcVolumes volume = new CalcVolumes();

						// The two orders start the distribution from opposite ends: edges before
						// sides normally, sides before edges in automatic routing.
						if (!isAutoRoute)
						{
							Calc_SetVolumeFromBranch(isCalcAir, edges, volumes, volume, inputVolumes, false);
							Calc_SetVolumeFromParentEdge(isCalcAir, sides, edges, volumes, volume, inputVolumes);
						}
						else
						{
							Calc_SetVolumeFromParent(isCalcAir, sides, volumes, volume, inputVolumes, false);
							Calc_SetVolumeFromBranchEdge(isCalcAir, sides, edges, volumes, volume, inputVolumes);
						}
						#endregion
						#region 給気口を集煙口へのパラメータ反映
						if (isCalcAir)
						{
							// Maps each edge diffuser with an enabled, registered smoke-exhaust
							// area to the smallest ID among that area and its synchronous areas,
							// so synchronised areas share one key. For example, area 7
							// synchronised with 3 and 9 maps to 3.
							Dictionary<uint, uint> smokeExhaustAreaIDFromDisplayID = new Dictionary<uint, uint>();
							foreach (ContainerNode ctNode in edges)
							{
								ISmokeExhaustDiffuser disp = FindEntity(ctNode.ID) as ISmokeExhaustDiffuser;
								if (disp != null && disp.IsEnabledSmokeExhaustArea)
								{
									if (Database.SmokeExhaustAreaSetting.ContainsArea(disp.SmokeExhaustAreaID))
									{
										SmokeExhaustArea area = Database.SmokeExhaustAreaSetting.get_Area(disp.SmokeExhaustAreaID);
										if (area != null)
										{
											uint id = disp.SmokeExhaustAreaID;
											foreach (uint syn in area.SynchronousAreaIDs)
											{
												if (syn < id)
												{
													id = syn;
												}
											}
											smokeExhaustAreaIDFromDisplayID[ctNode.ID] = id;
										}
									}
								}
							}

							if (smokeExhaustAreaIDFromDisplayID.Count > 0)
							{
								volume.UpdateVolumeBySmokeExhaustArea(Database.SmokeExhaustAreaSetting, smokeExhaustAreaIDFromDisplayID, inputVolumes);
							}
						}
						#endregion
						
						// Results are written back after each pass, so in ductMode 2 the flow
						// values are stored before the air pass starts.
						if (Calc_SetEntityVolume(isCalcAir, volume, inputVolumes))
						{
							isUpdateVolume = true;
						}

						if (ductMode == 2)
						{
							isCalcAir = true;
						}
						else
						{
							break;
						}
					}
					#endregion
				}
			}
			return isUpdateVolume;
		}

		/// <summary>
		/// Recalculates every node of the container that has a nonzero ID, without collecting flow
		/// displays.
		/// </summary>
		protected bool Calc_UpdateVolumeData(int volumeType, Container container)
		{
			DbEntities ents = new DbEntities();
			foreach (ContainerNode node in container.Nodes.GetAllNodes())
			{
				if (node.ID != 0)
				{
					ents.Add(FindEntity(node.ID));
				}
			}
			// GC.KeepAlive keeps this object reachable until this point; the same call appears
			// after the other lookups below.
			GC.KeepAlive(this);
			List<uint> vals = new List<uint>();
			Dictionary<uint, uint> dic = new Dictionary<uint, uint>();
			return Calc_UpdateVolumeData(volumeType, ents, vals, dic);
		}

		/// <summary>Recalculates by simulation kind: the duct's (static pressure) as duct mode 1, else the pipe's (0).</summary>
		protected bool Calc_UpdateVolumeData(CalcType type, DbEntities ents)
		{
			// This overload only ever passes 1 or 0, so the two-pass mode 2 cannot be reached
			// through it.
			return Calc_UpdateVolumeData(type == CalcType.Duct ? 1 : 0, ents);
		}

		/// <summary>
		/// Passes throwaway collections, so the displayed-flow IDs gathered during the calculation
		/// are discarded.
		/// </summary>
		protected bool Calc_UpdateVolumeData(int volumeType, DbEntities ents)
		{
			List<uint> vals = new List<uint>();
			Dictionary<uint, uint> dic = new Dictionary<uint, uint>();

			return Calc_UpdateVolumeData(volumeType, ents, vals, dic);
		}
		#endregion
		
		#region 体積計算用

		/// <summary>
		/// Returns the node's entered air volume when ductMode is true and its entered flow volume
		/// otherwise. The result is 0 for a null node, a node with ID 0, or a node that is not a
		/// facility entity.
		/// </summary>
		protected double Calc_GetVolume(bool ductMode, ContainerNode node)
		{
			if (node != null && node.ID != 0)
			{
				FacilityEntity ent = FindEntity(node.ID) as FacilityEntity;
				if (ent != null)
				{
					double vol;
					if (ductMode)
					{
						vol = ent.AirVolumeInput;
					}
					else
					{
						vol = ent.FlowVolumeInput;
					}
					double ret = vol;
					// A route entity with no volume of its own and a connected end on chained item
					// 1 or 2 takes its parent node's input volume instead, for example a zero pipe
					// under a parent entered as 120 returns 120.
					if (vol == 0 && !ent.IsDisplayPrimitive() && ent.IsRoute())
					{
						if ((ent.get_ChainedItem(1) != null && ent.get_ChainedItem(1).ConnectEnd) ||
							(ent.get_ChainedItem(2) != null && ent.get_ChainedItem(2).ConnectEnd))
						{
							if (node.Parent != null)
							{
								FacilityEntity parent = FindEntity(node.Parent.ID) as FacilityEntity;
								if (parent != null)
								{
									if (ductMode)
									{
										vol = parent.AirVolumeInput;
									}
									else
									{
										vol = parent.FlowVolumeInput;
									}
									ret = vol;
								}
							}
						}
					}
					GC.KeepAlive(this);
					return ret;

				}
			}
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// Writes each calculated volume to its entity and sets the input volume to the entered
		/// value, or to 0 when no value was entered. Returns true when any compared value differed
		/// from what was already stored.
		/// </summary>
		protected bool Calc_SetEntityVolume(bool ductMode, CalcVolumes volumes, Dictionary<uint, double> inputVolumes)
		{
			bool isUpdateVolume = false;

			foreach (uint id in volumes.Keys)
			{
				FacilityEntity ent = FindEntity(id) as FacilityEntity;
				if (ent != null)
				{
					if (ductMode)
					{
						// The change test compares against the value without distribution, while
						// the new value is written to AirVolume; the flow branch below does the
						// same.
						if (ent.AirVolumeWithoutDistribution != volumes[id])
						{
							isUpdateVolume = true;
						}
						ent.AirVolume = volumes[id];
						if (inputVolumes.ContainsKey(id))
						{
							if (ent.AirVolumeInput != inputVolumes[id])
							{
								isUpdateVolume = true;
							}
							ent.AirVolumeInput = inputVolumes[id];
						}
						else
						{
							if (ent.AirVolumeInput != 0)
							{
								isUpdateVolume = true;
							}
							ent.AirVolumeInput = 0;
						}
					}
					else
					{
						if (ent.FlowVolumeWithoutDistribution != volumes[id])
						{
							isUpdateVolume = true;
						}
						ent.FlowVolume = volumes[id];
						if (inputVolumes.ContainsKey(id))
						{
							if (ent.FlowVolumeInput != inputVolumes[id])
							{
								isUpdateVolume = true;
							}
							ent.FlowVolumeInput = inputVolumes[id];
						}
						else
						{
							if (ent.FlowVolumeInput != 0)
							{
								isUpdateVolume = true;
							}
							ent.FlowVolumeInput = 0;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return isUpdateVolume;
		}


		/// <summary>
		/// Walks from edge and records volume for every visited node ID, with orgEdge's ID as the
		/// source. exists holds nodes already visited and boxs holds nodes where the walk stops.
		/// With nothing to branch into, the walk climbs to the parent; at a real fork it recurses
		/// and ends this loop.
		/// </summary>
		private void Calc_SetVolume(
			ContainerNode edge,
			double volume,
			ContainerNodeCollection boxs,
			CalcVolumes volumes,
			ContainerNodeCollection exists,
			ContainerNode orgEdge
			)
		{
			ContainerNode current = edge;
			Queue<ContainerNode> queue = new Queue<ContainerNode>();
			while ((current != null && !exists.Contains(current) && !boxs.Contains(current)) || 0 < queue.Count)
			{
				if (current == null || exists.Contains(current) || boxs.Contains(current))
				{
					current = queue.Dequeue();
					if (current == null)
					{
						continue;
					}
					if (exists.Contains(current))
					{
						continue;
					}
					if (boxs.Contains(current))
					{
						continue;
					}
				}

				exists.Add(current);

				if (current.ID != 0)
				{
					volumes.Add(current.ID, volume, orgEdge.ID);
				}

				// A junction ends the walk unless it is a chamber that does not divide the
				// simulation. The only exception is when the junction is the starting edge with
				// exactly one child, in which case the walk steps into that child.
				if (current.Movement.IsJunction())
				{
					Chamber ch = FindEntity(current.ID) as Chamber;
					
					if (ch == null || ch.DivideSimulation)
					{
						if (ReferenceEquals(current, orgEdge) && current.NodeCount == 1)
						{
							current = current.get_Node(0);
							continue;
						}
						current = null;
						continue;
					}
				}
				List<ContainerNode> branchs = new List<ContainerNode>();
				List<ContainerNode> closeds = new List<ContainerNode>();

				for (int i = 0; i < current.BranchNodeCount; i++)
				{
					if (!exists.Contains(current.get_Branch(i)))
					{
						// From a route node, only wedge branches are followed; from other nodes,
						// every unvisited branch is a candidate.
						if (!current.IsRoute() || (current.get_Branch(i).IsWedgeNode()))
						{
							// A branch that has a parent and does not lie on this node's parent
							// side is followed. It goes into closeds instead if the edge between
							// them is closed.
							if (current.get_Branch(i).Parent != null && !current.get_Branch(i).IsParentSide(current))
							{
								if (!Calc_IsEdgeClosed(current, current.get_Branch(i)))
								{
									branchs.Add(current.get_Branch(i));
								}
								else
								{
									closeds.Add(current.get_Branch(i));
								}
							}
							else
							{
								// A branch on the parent side is followed only when it is a wedge
								// whose parent route node is this node, and the wedge is not the
								// main node of its branch route node's parent.
								if (current.HaveWedgeNode() && current.get_Branch(i).IsWedgeNode() && current.IsWedgeParentRouteNode(current.get_Branch(i)))
								{
									ContainerNode parentNode = (current.get_Branch(i)).GetWedgeBranchRouteNode();
									if (parentNode != null && parentNode.Parent != null && !(ReferenceEquals(current.get_Branch(i), parentNode.Parent.GetMainNode())))
									{
										if (!Calc_IsEdgeClosed(current, current.get_Branch(i)))
										{
											branchs.Add(current.get_Branch(i));
										}
										else
										{
											closeds.Add(current.get_Branch(i));
										}
									}
								}
							}
						}
					}
				}
				if (branchs.Count <= 0 && closeds.Count <= 0)
				{
					current = current.Parent;
				}
				else
				{
					// Without automatic distribution, the parent and every open branch get the
					// full volume and share the same visited set, so each node is reached once.
					if (!Calc_IsAutoDistributeVolume(current))
					{
						if (current.Parent != null)
						{
							Calc_SetVolume(current.Parent, volume, boxs, volumes, exists, orgEdge);
						}
						int c = branchs.Count;
						for (int i = 0; i < c; i++)
						{
							Calc_SetVolume(branchs[i], volume, boxs, volumes, exists, orgEdge);
						}
					}
					else
					{
						// With automatic distribution, the volume is split evenly over the open
						// branches and, for a non-wedge node, the unvisited open parent. For
						// example, 300 over two branches plus the parent gives 100 each. Each path
						// gets copies of boxs and exists, so sibling paths do not block one
						// another.
						int div = branchs.Count;
						if (!current.IsWedgeNode() && current.Parent != null && !exists.Contains(current.Parent))
						{
							if (!Calc_IsEdgeClosed(current, current.Parent))
							{
								div++;
								Calc_SetVolume(current.Parent, volume / div, new ContainerNodeCollection(boxs), volumes, new ContainerNodeCollection(exists), orgEdge);
							}
							else
							{
								closeds.Add(current.Parent);
							}
						}
						int c = branchs.Count;
						for (int i = 0; i < c; i++)
						{
							Calc_SetVolume(branchs[i], volume / div, new ContainerNodeCollection(boxs), volumes, new ContainerNodeCollection(exists), orgEdge);
						}
						c = closeds.Count;
						for (int i = 0; i < c; i++)
						{
							// Paths behind closed edges, including a closed parent, are still
							// walked but receive 0.
							Calc_SetVolume(closeds[i], 0, new ContainerNodeCollection(boxs), volumes, new ContainerNodeCollection(exists), orgEdge);
						}

					}
					// All onward paths were handled by the recursive calls, so this walk ends
					// here.
					current = null;
				}
			}

			GC.KeepAlive(this);
		}


		/// <summary>
		/// Starts a walk whose source edge is the starting node itself.
		/// </summary>
		private void Calc_SetVolume(
			ContainerNode edge,
			double volume,
			ContainerNodeCollection boxs,
			CalcVolumes volumes,
			ContainerNodeCollection exists
			)
		{
			Calc_SetVolume(edge, volume, boxs, volumes, exists, edge);
		}

		#endregion
	}
}
