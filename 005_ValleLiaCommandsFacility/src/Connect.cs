/*
 * Joins two selected facility entities, such as routes, parts, machines, design symbols, diffusers
 * or free-size cells. OnCommandStatus decides from the selection alone whether the command is
 * offered. OnInitialize stores the selection, then OnStart and OnSelectChangedEntity first try the
 * diffuser path through CheckDiffuserMode and ConnectDiffusers. Otherwise GetEntities fills
 * entities0 and entities1 with one candidate each, and ConnectEntity dispatches to the matching
 * connection routine. Selected module members other than the one nearest the pick are excluded,
 * and an external-reference entity paired with a local one is replaced by a substitute built from
 * its connect ends. After a connection, volume, lifting height and static pressure are
 * recalculated and the selection is cleared.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands.Fabricate;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;


namespace ValleLia.Commands.Facility
{
	public partial class Connect : FacilityCommand
	{
		/// <summary>
		/// Selection handed over in OnInitialize; it is cleared after a successful connection and
		/// again in OnEnd.
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// Candidate lists rebuilt by GetEntities on every attempt; each holds at most one entity,
		/// and both stay empty when no valid pair is found, which makes ConnectEntity return 0.
		/// </summary>
		private DbEntities entities0;

		private DbEntities entities1;

		public Connect()
		{
			// Lets entities inside external references be picked; GetEntities later swaps such a
			// pick for a substitute entity when it is paired with a local one.
			EnabledSelectExternal = true;
		}

		/// <summary>
		/// Static so the status can be judged from a selection without an instance; Enabled starts
		/// false and is switched on only by the checks below.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;

			DbEntities nonSelectModuleEntities = GetNonSelectModuleEntities(selectEntity);
			// One usable local entity (after module exclusions) plus exactly one external pick is
			// enough; for example Count 3 with 2 excluded module members and ExternalCount 1
			// enables the command.
			if (selectEntity.Count - nonSelectModuleEntities.Count == 1 && selectEntity.ExternalCount == 1)
			{
				status.Enabled = true;
			}
			else
			{
				if (selectEntity.Count - nonSelectModuleEntities.Count <= 1)
				{
					return;
				}
				DbEntities connectEntities0;
				DbEntities connectEntities1;
				// The chained assignment sets all three lists to null; CheckDiffuserMode fills
				// them through ref.
				DbEntities connectEntities2 = (connectEntities0 = (connectEntities1 = null));
				if (CheckDiffuserMode(selectEntity, ref connectEntities0, ref connectEntities1, ref connectEntities2))
				{
					status.Enabled = true;
					return;
				}
				
				// Enabled is set true here, so when no single-view design symbol is found the
				// method returns enabled at the next check; the sprinkler and machine checks are
				// reached only for a design symbol with no selected route.
				status.Enabled = true;
				// Zero means no such entity was found; when several match, the last one in
				// selection order wins.
				ulong designSymbolId = 0uL;
				ulong sprinklerId = 0uL;
				ulong machineId = 0uL;
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (selectEntity[i].Entity is FacilityEntity facilityEntity && !nonSelectModuleEntities.Contains(facilityEntity.ID))
					{
						// A design symbol counts only if IsSingle holds for the viewport in which
						// it was picked.
						if (facilityEntity.IsDesignSymbol() && facilityEntity.IsSingle(selectEntity[i].Viewport.ID))
						{
							designSymbolId = facilityEntity.ID;
						}
						if (facilityEntity.IsPipe_Sprinkler())
						{
							sprinklerId = facilityEntity.ID;
						}
						else if (facilityEntity.IsMachine())
						{
							machineId = facilityEntity.ID;
						}
					}
				}
				if (designSymbolId != 0L)
				{
					status.Enabled = false;
					for (int i = 0; i < selectEntity.Count; i++)
					{
						if (selectEntity[i].Entity is FacilityEntity routeEntity && routeEntity.IsRoute() && !nonSelectModuleEntities.Contains(routeEntity.ID))
						{
							status.Enabled = true;
							break;
						}
					}
				}
				if (status.Enabled)
				{
					return;
				}
				if (sprinklerId != 0L)
				{
					status.Enabled = false;
					for (int i = 0; i < selectEntity.Count; i++)
					{
						// With a sprinkler, the command is enabled if any other usable entity is
						// exactly a UserPart, or a pipe that is a route or exactly a Joint that is
						// not a poly header.
						if (selectEntity[i].Entity is FacilityEntity partEntity && 
							sprinklerId != partEntity.ID && 
							!nonSelectModuleEntities.Contains(partEntity.ID) &&
							(partEntity.GetType() == typeof(UserPart) ||
								partEntity.IsPipe() && (partEntity.IsRoute() || partEntity.GetType() == typeof(Joint) && !partEntity.IsPolyHeader()))
						)
						{
							status.Enabled = true;
							break;
						}
					}
				}
				else
				{
					if (machineId == 0L)
					{
						return;
					}
					status.Enabled = false;
					for (int i = 0; i < selectEntity.Count; i++)
					{
						if (selectEntity[i].Entity is FacilityEntity routeEntity && routeEntity.IsRoute() && !nonSelectModuleEntities.Contains(routeEntity.ID))
						{
							status.Enabled = true;
							break;
						}
					}
				}
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records that entities were selected before the command began; in that
			// case the command ends after the first attempt instead of waiting for picks.
			base.ObjectStart = selectEntity.Count > 0;
			this.selectEntity = selectEntity;
			return true;
		}

		public override void OnStart()
		{
			if (Application.get_Debug("ラバー色表示"))
			{
				//ラバー色表示
				RubberColorInRubberEntities = true;
			}
			CreateElectricMaterials();
			FlushUpdateEntities();

			DbEntities connectEntities0;
			DbEntities connectEntities1;
			DbEntities connectEntities2 = connectEntities0 = (connectEntities1 = null);
			// The diffuser path is tried before the pairwise connection; its result decides which
			// recalculations run.
			if (CheckDiffuserMode(ref connectEntities0, ref connectEntities1, ref connectEntities2))
			{
				if (ConnectDiffusers(connectEntities0, connectEntities1, connectEntities2))
				{
					Calc_UpdateVolumeData(2, connectEntities0);
					FlushUpdateEntities();
					Invalidate();
					Calc_UpdateLiftingHeight();
					Calc_UpdateStaticPressure();
					selectEntity.Clear();
				}
				// Without a preselection the command stays active, so further picks arrive through
				// OnSelectChangedEntity.
				if (base.ObjectStart)
				{
					CommandEnd();
				}
			}
			else
			{
				GetEntities();
				Application.Message.Stock.Clear();
				// Result 0 means no usable pair, so pending updates are discarded and the user is
				// prompted while the command keeps running; 2 means the pair was tried and failed;
				// any other value means the connection succeeded.
				switch (ConnectEntity(entities0, entities1))
				{
				case 0:
				{
					CancelUpdateEntities();
					OperationMessage = "結合する要素を２つ選択します";
					SelectItem = selectEntity;
					return;
				}
				case 2:
					CancelUpdateEntities();
					break;
				default:
				{
						//外部参照の書き込みに対応

						var deleteEnities = new DbEntities();
						deleteEnities.Add(GetExternalReferenceSubstituteEntity(entities0));
						deleteEnities.Add(GetExternalReferenceSubstituteEntity(entities1));
						DeleteEntities(deleteEnities, DeleteMode.ConnectCancel);

						Application.Message.Stock.Clear();
						Calc_UpdateVolumeData(2, entities0);
						UpdateDrawEnityOfDiffuser();
						FlushUpdateEntities();
						Calc_UpdateLiftingHeight();
						Calc_UpdateStaticPressure();
					break;
				}
				}
				Invalidate();
				CommandEnd();
			}
		}

		public override void OnEnd()
		{
			selectEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only facility entities can be picked while the command runs.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return entity is FacilityEntity;
		}

		public override void OnSelectChangedEntity()
		{
			// Each selection change discards pending updates first, so one attempt's changes are
			// not stacked on the previous one.
			CancelUpdateEntities();
			DbEntities connectEntities0 = null;
			DbEntities connectEntities1 = null;
			DbEntities connectEntities2 = null;
			if (CheckDiffuserMode(ref connectEntities0, ref connectEntities1, ref connectEntities2))
			{
				if (ConnectDiffusers(connectEntities0, connectEntities1, connectEntities2))
				{
					Calc_UpdateVolumeData(2, connectEntities0);
					UpdateDrawEnityOfDiffuser();
					FlushUpdateEntities();
					Invalidate();
					Calc_UpdateLiftingHeight();
					Calc_UpdateStaticPressure();
					selectEntity.Clear();
				}
			}
			else
			{
				GetEntities();
				int result = ConnectEntity(entities0, entities1);
				if (result == 0)
				{
					CancelUpdateEntities();
				}
				else
				{
					// On a failed attempt the stocked messages are flushed rather than cleared,
					// and unlike OnStart the recalculation and flush below still run.
					if (result == 2)
					{
						Application.Message.Stock.Flush();
					}
					else
					{
						Application.Message.Stock.Clear();
					}
					Calc_UpdateVolumeData(2, entities0);
					UpdateDrawEnityOfDiffuser();
					FlushUpdateEntities();
					Invalidate();
					Calc_UpdateLiftingHeight();
					Calc_UpdateStaticPressure();
					selectEntity.Clear();
				}
			}

			if (base.ObjectStart)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// Returns 0 when either list is empty or no facility pair passes the category filter, 1 on
		/// success and 2 on failure; since every later branch returns, only the first pair that
		/// passes the filter is tried.
		/// </summary>
		private int ConnectEntity(DbEntities entities0, DbEntities entities1)
		{
			if (entities0.Count == 0 || entities1.Count == 0)
			{
				GC.KeepAlive(this);
				return 0;
			}
			foreach (DbEntity item0 in entities0.Values)
			{
				if (!(item0 is FacilityEntity))
				{
					continue;
				}
				FacilityEntity fent0 = (FacilityEntity)item0;
				foreach (DbEntity item1 in entities1.Values)
				{
					if (item1 is FacilityEntity)
					{
						FacilityEntity fent1 = (FacilityEntity)item1;
						// The pair is skipped unless fent1 is a machine or fent1 has every
						// category fent0 has; for example duct with pipe is skipped, duct with
						// machine is kept, and a pipe fent0 with a duct fent1 is skipped.
						if (           !fent1.IsMachine()
									&& !(  (!fent0.IsDuct() || fent1.IsDuct())
										&&(!fent0.IsPipe() || fent1.IsPipe())
										&&(!fent0.IsElRack() || fent1.IsElRack())
										&&(!fent0.IsElDuct() || fent1.IsElDuct())
										&&(!fent0.IsElLaceway() || fent1.IsElLaceway())
										&&(!fent0.IsElBusduct() || fent1.IsElBusduct())
										&&(!fent0.IsElPipe() || fent1.IsElPipe())
										&&(!fent0.IsElCablePipe() || fent1.IsElCablePipe()))
						)
						{
							continue;
						}
						// Two flanges that both still have an unconnected chained item are
						// replaced by the route entities at node 0 of their containers, so the
						// connection is made route to route; the swap only happens when both
						// routes resolve.
						if (fent0.IsFlange() && fent1.IsFlange() && fent0.ChainedItems != null && !fent0.ChainedItems.IsAllConnect() && fent1.ChainedItems != null && !fent1.ChainedItems.IsAllConnect())
						{
							ContainerNode containerNode0 = fent0.GetContainerNode();
							ContainerNode containerNode1 = fent1.GetContainerNode();
							if (containerNode0 != null && containerNode1 != null)
							{
								containerNode0 = containerNode0.GetRouteNode(0);
								containerNode1 = containerNode1.GetRouteNode(0);
								if (containerNode0 != null && containerNode1 != null)
								{
									FacilityEntity routeEntity0 = FindEntity(containerNode0.ID) as FacilityEntity;
									FacilityEntity routeEntity1 = FindEntity(containerNode1.ID) as FacilityEntity;
									if (routeEntity0 != null && routeEntity1 != null)
									{
										fent0 = routeEntity0;
										fent1 = routeEntity1;
									}
								}
							}
						}
						// True when either entity is a design symbol drawn singly in the current
						// viewport; fent1 is checked first.
						bool isDesignSymbol = fent1.IsDesignSymbol() && fent1.IsSingle(base.CurrentViewportID);
						if (!isDesignSymbol)
						{
							isDesignSymbol = fent0.IsDesignSymbol() && fent0.IsSingle(base.CurrentViewportID);
						}
						if (fent0.IsRoute() && fent1.IsRoute())
						{
							if (ConnectRoute(fent0, fent1))
							{
								GC.KeepAlive(this);
								return 1;
							}
							GC.KeepAlive(this);
							return 2;
						}
						// Route with non-route: design symbols use ConnectRouteAndDesignSymbol
						// when the symbol can extend a chained item, else ConnectFent; free-size
						// cells are never joined to a route; machines use ConnectRouteAndMachine;
						// other parts try ConnectFent and then ConnectRouteWedge.
						if (fent0.IsRoute())
						{
							if (isDesignSymbol)
							{
								if (fent1.CanExtendChainedItem())
								{
									if (ConnectRouteAndDesignSymbol(fent0, fent1))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
								else if (ConnectFent(fent0, fent1, false))
								{
									GC.KeepAlive(this);
									return 1;
								}
							}
							else if (!fent1.IsPipe_FreeSizeCell())
							{
								if (fent1.IsMachine())
								{
									if (ConnectRouteAndMachine(fent0, fent1))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
								else
								{
									if (ConnectFent(fent0, fent1, false))
									{
										GC.KeepAlive(this);
										return 1;
									}
									if (ConnectRouteWedge(fent0, fent1))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
							}
							GC.KeepAlive(this);
							return 2;
						}
						// Mirror of the previous branch with the route passed first; ConnectFent
						// gets true here instead of false.
						if (fent1.IsRoute())
						{
							if (isDesignSymbol)
							{
								if (fent0.CanExtendChainedItem())
								{
									if (ConnectRouteAndDesignSymbol(fent1, fent0))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
								else if (ConnectFent(fent1, fent0, true))
								{
									GC.KeepAlive(this);
									return 1;
								}
							}
							else if (!fent0.IsPipe_FreeSizeCell())
							{
								if (fent0.IsMachine())
								{
									if (ConnectRouteAndMachine(fent1, fent0))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
								else
								{
									if (ConnectFent(fent1, fent0, true))
									{
										GC.KeepAlive(this);
										return 1;
									}
									if (ConnectRouteWedge(fent1, fent0))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
							}
							GC.KeepAlive(this);
							return 2;
						}
						// Neither entity is a route or a free-size cell; with a design symbol only
						// a diffuser paired with an entity whose exact type is Chamber is
						// connected, in either order.
						if (!fent0.IsPipe_FreeSizeCell() && !fent1.IsPipe_FreeSizeCell())
						{
							if (isDesignSymbol)
							{
								if (fent0.IsDiffuser() && fent1.GetType() == typeof(Chamber))
								{
									if (ConnectFent(fent0, fent1, true))
									{
										GC.KeepAlive(this);
										return 1;
									}
								}
								else if (fent1.IsDiffuser() && fent0.GetType() == typeof(Chamber) && ConnectFent(fent0, fent1, true))
								{
									GC.KeepAlive(this);
									return 1;
								}
							}
							else if (ConnectFent(fent0, fent1, true))
							{
								GC.KeepAlive(this);
								return 1;
							}
							GC.KeepAlive(this);
							return 2;
						}
						// Two free-size cells are joined by ConnectCell unless a design symbol is
						// involved; a cell paired with a non-cell falls through to result 2.
						if (fent0.IsPipe_FreeSizeCell() && fent1.IsPipe_FreeSizeCell())
						{
							if (isDesignSymbol)
							{
								GC.KeepAlive(this);
								return 2;
							}
							if (ConnectCell(fent0, fent1))
							{
								GC.KeepAlive(this);
								return 1;
							}
						}
						GC.KeepAlive(this);
						return 2;
					}
				}
			}
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// Picks the first two usable facility entities in TotalItems order, then refines the
		/// choice for external picks, module joints and external references; the lists stay empty
		/// on every early return.
		/// </summary>
		private void GetEntities()
		{
			long firstSelectNo = 0L;
			bool isExternal0 = false;
			bool isExternal1 = false;
			double firstDistance = default(double);

			entities0 = new DbEntities();
			entities1 = new DbEntities();
			int i;
			int foundCount;
			int j;
			DbEntity entity0 = null;
			DbEntity entity1 = null;
			DbEntities nonSelectModuleEntities = GetNonSelectModuleEntities(selectEntity);
			int selectCount = selectEntity.Count - nonSelectModuleEntities.Count;
			// Fewer than two usable or external picks leaves both lists empty.
			if (selectEntity.ExternalCount + selectCount < 2)
			{
				GC.KeepAlive(this);
				return;
			}
			entity0 = null;
			entity1 = null;
			for (i = 0; i < selectEntity.TotalItems.Length; i++)
			{
				for (j = 0; j < selectEntity.TotalItems[i].Count; j++)
				{
					if (selectEntity.TotalItems[i][j].Entity is FacilityEntity facilityEntity && !nonSelectModuleEntities.Contains(facilityEntity.ID))
					{
						if (entity0 == null)
						{
							entity0 = selectEntity.TotalItems[i][j].Entity;
							isExternal0 = selectEntity.TotalItems[i][j].Method == SelectedEntity.SelectMethod.External;
							continue;
						}
						if (entity1 != null)
						{
							break;
						}
						entity1 = selectEntity.TotalItems[i][j].Entity;
						isExternal1 = selectEntity.TotalItems[i][j].Method == SelectedEntity.SelectMethod.External;
						// Setting i to the array length before breaking ends the outer loop as
						// well as the inner one.
						i = selectEntity.TotalItems.Length;
						break;
					}
				}
			}
			if (entity0 == null || entity1 == null)
			{
				GC.KeepAlive(this);
				return;
			}
			// When both picks are external, the scan is redone over consecutive external picks
			// sharing the first one's SelectNo, and the one nearer its pick point becomes entity0;
			// with distances 3.0 then 1.5, the second becomes entity0 and the first entity1.
			if (isExternal0 && isExternal1)
			{
				foundCount = 0;
				firstSelectNo = 0L;
				for (i = 0; i < selectEntity.TotalItems.Length; i++)
				{
					for (j = 0; j < selectEntity.TotalItems[i].Count; j++)
					{
						if (!(selectEntity.TotalItems[i][j].Entity is FacilityEntity facilityEntity))
						{
							continue;
						}
						if (nonSelectModuleEntities.Contains(facilityEntity.ID))
						{
							continue;
						}
						if (selectEntity.TotalItems[i][j].Method != SelectedEntity.SelectMethod.External)
						{
							i = selectEntity.TotalItems.Length;
							break;
						}
						if (foundCount == 1 && firstSelectNo != selectEntity.TotalItems[i][j].SelectNo)
						{
							i = selectEntity.TotalItems.Length;
							break;
						}
						ValleLia.Math.Point selectPaperPoint = selectEntity.TotalItems[i][j].SelectPaperPoint2;
						double selectPointDistanceXY = GetSelectPointDistanceXY(facilityEntity, selectPaperPoint, selectEntity.TotalItems[i][j].Viewport, isModule: false);
						if (foundCount == 0)
						{
							entity0 = selectEntity.TotalItems[i][j].Entity;
							firstDistance = selectPointDistanceXY;
							firstSelectNo = selectEntity.TotalItems[i][j].SelectNo;
							foundCount = 1;
							continue;
						}
						entity1 = selectEntity.TotalItems[i][j].Entity;
						if (firstDistance > selectPointDistanceXY)
						{
							entity1 = entity0;
							entity0 = selectEntity.TotalItems[i][j].Entity;
						}
						i = selectEntity.TotalItems.Length;
						break;
					}
				}
			}
			// Both helpers can replace either candidate through ref, so the null check follows
			// them.
			JointToRouteEntity(ref entity0, ref entity1);
			SingleToDoubleRouteEntity(ref entity0, ref entity1);
			if (entity0 == null || entity1 == null)
			{
				GC.KeepAlive(this);
				return;
			}
			// A local entity paired with an external one gets a substitute for the external side
			// if their categories match; otherwise that side becomes null and no candidates are
			// stored. When entity1 becomes null here, entity0 is local, so the next condition
			// stops before reading entity1.
			if (!entity0.IsExternal && entity1.IsExternal)
			{
				if (IsMatchMaterialExternalEntity(entity0, entity1))
				{
					entity1 = CreateExternalReferenceSubstituteEntity(entity0, entity1);
				}
				else
				{
					entity1 = null;
				}
			}
			if (entity0.IsExternal && !entity1.IsExternal)
			{
				if (IsMatchMaterialExternalEntity(entity1, entity0))
				{
					entity0 = CreateExternalReferenceSubstituteEntity(entity1, entity0);
				}
				else
				{
					entity0 = null;
				}
			}
			if (entity0 != null && entity1 != null)
			{
				entities0.Add(entity0);
				entities1.Add(entity1);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns false unless both are facility entities; true when either is a machine;
		/// otherwise false when the external entity has a category the local one lacks, for example
		/// an external pipe against a local duct.
		/// </summary>
		private bool IsMatchMaterialExternalEntity(DbEntity entity, DbEntity externalEntity)
		{
			if (entity is FacilityEntity facilityEntity
				&& externalEntity is FacilityEntity externalFacilityEntity)
			{
				if (!facilityEntity.IsMachine() && !externalFacilityEntity.IsMachine())
				{
					if (externalFacilityEntity.IsDuct() && !facilityEntity.IsDuct()
						|| externalFacilityEntity.IsPipe() && !facilityEntity.IsPipe()
						|| externalFacilityEntity.IsElRack() && !facilityEntity.IsElRack()
						|| externalFacilityEntity.IsElDuct() && !facilityEntity.IsElDuct()
						|| externalFacilityEntity.IsElLaceway() && !facilityEntity.IsElLaceway()
						|| externalFacilityEntity.IsElBusduct() && !facilityEntity.IsElBusduct()
						|| externalFacilityEntity.IsElPipe() && !facilityEntity.IsElPipe()
						|| externalFacilityEntity.IsElCablePipe() && !facilityEntity.IsElCablePipe())
					{
						GC.KeepAlive(this);
						return false;
					}
					return true;
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a substitute at the external entity's base point, vector and normal on the local
		/// entity's layer, from chained items that are connect ends or pass
		/// IsExternalSkipConnectEnd; returns null for a diffuser, no chained items or no such
		/// items.
		/// </summary>
		private DbEntity CreateExternalReferenceSubstituteEntity(DbEntity entity, DbEntity externalEntity)
		{
			if (entity is FacilityEntity facilityEntity && externalEntity is FacilityEntity externalFacilityEntity)
			{
				if (externalEntity is Diffuser)
				{
					return null;
				}
				if (externalFacilityEntity.ChainedItems == null || externalFacilityEntity.ChainedItems.Count == 0)
				{
					GC.KeepAlive(this);
					return null;
				}
				List<ChainedItem> connectItems = new List<ChainedItem>();
				foreach (ChainedItem value in externalFacilityEntity.ChainedItems.Values)
				{
					if (value.ConnectEnd || IsExternalSkipConnectEnd(externalFacilityEntity, value.No))
					{
						connectItems.Add(value);
					}
				}
				if (connectItems.Count == 0)
				{
					GC.KeepAlive(this);
					return null;
				}
				ValleLia.Math.Point normal = externalFacilityEntity.Normal;
				ValleLia.Math.Point vector = externalFacilityEntity.Vector;
				ValleLia.Math.Point basePoint = externalFacilityEntity.BasePoint;
				FacilityEntity substituteEntity = CreateExternalReferenceSubstituteEntity(externalFacilityEntity, basePoint, vector, normal);
				((Entity)substituteEntity).LayerID = entity.LayerID;
				ChainedItem nearestItem = null;
				short itemNo = 1;
				foreach (ChainedItem item in connectItems)
				{
					ChainedItem newItem = item.Clone();
					newItem.ConnectEnd = true;
					ValleLia.Math.Point externalBasePoint = externalFacilityEntity.ExternalBasePoint;
					// Item points are shifted by ExternalBasePoint; each copy is marked as a
					// connect end with zero length.
					newItem.Point.op_AdditionAssignment(externalBasePoint);
					if (externalFacilityEntity.IsPacking())
					{
						newItem.ConnectTypeName = item.ConnectTypeName + "(パッキン不要)";
					}
					// Electrical sizes with an empty connect type name get a single space instead.
					if (newItem.Size.IsElCategory() && string.IsNullOrEmpty(newItem.ConnectTypeName))
					{
						newItem.ConnectTypeName = " ";
					}
					newItem.Length = 0.0;
					newItem.No = itemNo;
					// For non-machines each accepted item is written under No 1 and a farther item
					// is skipped, so the last one written is the item nearest the local base
					// point, ties going to the later one; for machines all items are written as 1,
					// 2, 3 in order.
					if (!externalFacilityEntity.IsMachine())
					{
						if (nearestItem == null)
						{
							nearestItem = newItem.Clone();
						}
						else
						{
							if ((nearestItem.Point - facilityEntity.BasePoint).Length() < (newItem.Point - facilityEntity.BasePoint).Length())
							{
								continue;
							}
							newItem.No = nearestItem.No;
							nearestItem = newItem.Clone();
							itemNo--;
						}
						newItem.PurposeName = facilityEntity.GetSystemPurpose();
					}
					substituteEntity.UpdateChainedItem(newItem);
					itemNo = (short)(itemNo + 1);
				}
				GC.KeepAlive(this);
				return substituteEntity;
			}
			return null;
		}

		/// <summary>
		/// For each selected module not yet handled, collects the module's entities plus the module
		/// itself and keeps only the member nearest the pick point; the returned set is every other
		/// member, which callers exclude from counts and candidates.
		/// </summary>
		private static DbEntities GetNonSelectModuleEntities(SelectEntity selectEntity)
		{
			DbEntities result = new DbEntities();
			for (int i = 0; i < selectEntity.Count; i++)
			{
				if (selectEntity[i].Entity is FacilityEntity facilityEntity && facilityEntity.IsModule)
				{
					DbEntities moduleEntities = facilityEntity.GetModuleEntities();
					moduleEntities.Add(facilityEntity);
					bool alreadyAdded = false;
					foreach (DbEntity item in moduleEntities)
					{
						// Any member already in the result means this module was handled through
						// an earlier selected item.
						if (result.Contains(item.ID))
						{
							alreadyAdded = true;
							break;
						}
					}
					if (alreadyAdded)
					{
						continue;
					}
					uint nearestId = 0u;
					double nearestDistance = 0.0;
					foreach (DbEntity moduleItem in moduleEntities)
					{
						FacilityEntity moduleEntity = moduleItem as FacilityEntity;
						if (moduleEntity == null || moduleEntity is SingleLine)
						{
							continue;
						}
						ValleLia.Math.Point selectPaperPoint = selectEntity[i].SelectPaperPoint2;
						double selectPointDistanceXY = GetSelectPointDistanceXY(moduleEntity, selectPaperPoint, selectEntity[i].Viewport, isModule: true);
						// Negative distances mark members without a usable connect end; nearestId
						// 0 means none has been chosen yet.
						if (selectPointDistanceXY >= 0.0 && (nearestId == 0 || nearestDistance > selectPointDistanceXY))
						{
							nearestDistance = selectPointDistanceXY;
							nearestId = moduleEntity.ID;
						}
					}
					moduleEntities.Remove(nearestId);
					result.Add(moduleEntities);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the paper-space XY distance from the pick point to the entity; a null viewport
		/// compares the points unchanged.
		/// </summary>
		private static double GetSelectPointDistanceXY(FacilityEntity fent, ValleLia.Math.Point selectPaperPoint2, Viewport viewport, bool isModule)
		{
			bool useEndPoints = fent.IsRoute();
			// Module members with exactly two chained items whose vectors are parallel are
			// measured like routes, by their end points.
			if (isModule && fent.get_ChainedItem(1) != null && fent.get_ChainedItem(2) != null && fent.ChainedItems.Count == 2)
			{
				if (fent.get_ChainedItem(1).Vector.IsParallel(fent.get_ChainedItem(2).Vector))
				{
					useEndPoints = true;
				}
			}
			if (useEndPoints && fent.get_ChainedItem(1) != null && fent.get_ChainedItem(2) != null)
			{
				ValleLia.Math.Point point1 = fent.get_ChainedItem(1).Point;
				ValleLia.Math.Point point2 = fent.get_ChainedItem(2).Point;
				if (viewport != null)
				{
					point1 = viewport.PointToPaper(point1);
					point2 = viewport.PointToPaper(point2);
				}
				double distance1 = selectPaperPoint2.DistanceXY(point1);
				double distance2 = selectPaperPoint2.DistanceXY(point2);
				// For module members only connect ends count: neither gives -1, one gives that
				// end's distance, both fall through to the nearer end, for example 2 when the ends
				// are 4 and 2 away.
				if (isModule)
				{
					if (!fent.get_ChainedItem(1).ConnectEnd && !fent.get_ChainedItem(2).ConnectEnd)
					{
						return -1.0;
					}
					if (fent.get_ChainedItem(1).ConnectEnd && !fent.get_ChainedItem(2).ConnectEnd)
					{
						return distance1;
					}
					if (fent.get_ChainedItem(2).ConnectEnd && !fent.get_ChainedItem(1).ConnectEnd)
					{
						return distance2;
					}
				}
				return distance1 > distance2 ? distance2 : distance1;
			}
			// Other entities are measured from their base point.
			ValleLia.Math.Point basePoint = fent.BasePoint;
			if (viewport != null)
			{
				basePoint = viewport.PointToPaper(basePoint);
			}
			return selectPaperPoint2.DistanceXY(basePoint);
		}
	}
}
