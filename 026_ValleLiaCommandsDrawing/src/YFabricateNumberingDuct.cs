/*
 * An interactive drawing command that writes fabrication-drawing system names and part numbers
 * onto duct entities the user picks. The target panel's mode picks the scope: one entity, the
 * route between two picks, or a container's whole run. The numbering panel supplies the system
 * name, the next number and the OverWrite and Overlap flags. The shared datas collection mirrors
 * the numbered entities in the drawing; CreateSystematics rebuilds it after bulk clears, undo and
 * panel edits. Each pick passes IsNumberingEnable, then SetNumber writes the values, registers the
 * entity in datas and adds an on-screen label; one pick's changes are flushed or cancelled
 * together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	public class YFabricateNumberingDuct : Command
	{
		public YFabricateNumberingDuct()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			// Entity type names allowed for numbering. IsNumberingEnable uses this list for every
			// non-canvas entity.
			this.numberingDuctTypes = ValleLia.Application.EntityInfos.GetNumberingDuctTypes();
			this.datas = new YSystematicsDuct();
			// Runs before the panel is built so the panel starts from the numbering already
			// present in the drawing.
			this.CreateSystematics();
			this.panel = new YFabricateNumberingDuctPanel(this.datas);
			this.panelTarget = new YFabricateNumberingDuctTargetPanel();
			this.panel.UpdateSystematics += this.UpdateSystematics;
			this.panelTarget.RadioChanged += this.RadioChanged;
            AddPanel(panelTarget, 10);
            AddPanel(panel, 10);
			// The command's own selector, with range, group and mini-bar selection off, so picks
			// arrive one at a time. OnSelectChangedEntity reads it.
			this.selectEntity = new SelectEntity
			{
				EnabledSelectRange = false,
				EnabledSelectGroup = false,
				EnabledMiniBar = false
			};
			this.rubberItems = new List<RubberOfRouteText>();
			return true;
		}

		public override void OnStart()
		{
			// Draws labels for entities that were numbered before the command started.
			this.ShowRubber();
			base.OperationMessage = "ナンバリングするダクトを指定します";
			base.SelectItem = this.selectEntity;
		}

		public override void OnEnd()
		{
			// Removes this command's labels so they do not stay on screen after it ends.
			this.DeleteRubber();
			base.ClearDummySelectEntity();
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		public override void OnModeChanged()
		{
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			base.CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// When this command has flushed changes, a back step undoes the latest flush and rebuilds
		/// the labels, datas and panel from the restored drawing. With nothing flushed, it ends the
		/// command with ReSelectOnEnd set.
		/// </summary>
		public override void OnBack()
		{
			if (base.FlushCount > 0)
			{
				base.Undo();
				base.Invalidate();
				this.ShowRubber();
				// CreateSystematics has to run before SetSystematics so the panel receives the
				// state after the undo.
				this.CreateSystematics();
				this.panel.SetSystematics(this.datas);
				return;
			}
			this.ReSelectOnEnd = true;
			base.CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			contextForm.Panel = new YFabricateNumberingDuctContextPanel(this.panel, this.panelTarget);
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Filters picks so only entities that could be numbered under the current settings can
			// be selected.
			return entity is FacilityEntity && this.IsNumberingEnable(entity);
		}

		/// <summary>
		/// Dispatches each pick by target mode. Area mode needs two picks; after the first, it
		/// returns early and keeps the selection so a second pick can be added. Message.Stock is
		/// cleared first and flushed once, so messages from many SetNumber calls appear together.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			bool numberingDone = false;
			if (this.selectEntity.Count > 0)
			{
				Message.Stock.Clear();
				if (this.panelTarget.IsArea())
				{
					if (this.selectEntity.Count > 1)
					{
						// The route between the two picks is searched in the second pick's
						// viewport.
						Viewport viewport = this.selectEntity[1].Viewport;
						DbEntity entityE = this.selectEntity[1].Entity;
						if (this.SetNumber(this.selectEntity[0].Entity, entityE, viewport))
						{
							this.panel.SetComboBox();
							numberingDone = true;
						}
					}
					else
					{
						GC.KeepAlive(this);
						return;
					}
				}
				else if (this.panelTarget.IsSingle())
				{
					DbEntities setNumberEntities = new DbEntities();
					if (this.SetNumber(this.selectEntity[0].Entity, setNumberEntities, true))
					{
						this.panel.SetComboBox();
						numberingDone = true;
					}
				}
				else if (this.SetNumberAll(this.selectEntity[0].Entity))
				{
					this.panel.SetComboBox();
					numberingDone = true;
				}
			}
			Message.Stock.Flush();
			if (numberingDone)
			{
				// Commits every entity change from this pick as one flush, which OnBack can undo
				// as a unit. On failure, pending changes are cancelled instead.
				base.FlushUpdateEntities();
				this.ShowRubber();
			}
			else
			{
				base.CancelUpdateEntities();
			}
			// Clearing here makes the next pick start a fresh operation.
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Numbers the start entity, then each route entity, then the end entity, so numbers run
		/// along the path from the first pick. For example, with the panel at 5 and two ducts
		/// between, the parts get 5, 6, 7 and 8, unless Overlap reuses a number. The shared
		/// setNumberEntities keeps an entity that is both an endpoint and on the route from being
		/// numbered twice.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetNumber(DbEntity entityS, DbEntity entityE, Viewport viewport)
		{
			if (string.IsNullOrEmpty(this.panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}
			FacilityEntity facilityEntity = entityS as FacilityEntity;
			FacilityEntity facilityEntity2 = entityE as FacilityEntity;
			// Returns false when either pick is not a FacilityEntity.
			if (facilityEntity != null && facilityEntity2 != null)
			{
				// GetRouteBetween always returns a collection, empty when no route is found, so the
				// overwrite loop below needs no null check.
				DbEntities routeBetween = facilityEntity.GetRouteBetween(facilityEntity2, viewport);
				DbEntities setNumberEntities = new DbEntities();
				// With OverWrite on, old numbers on eligible entities are cleared and datas
				// rebuilt first, so stale entries cannot cause false conflicts in the checks that
				// follow.
				if (this.panel.OverWrite)
				{
					foreach (DbEntity dbEntity in routeBetween.Values)
					{
						if (this.IsNumberingEnable(dbEntity))
						{
							(dbEntity as FacilityEntity)?.ClearFabricate(false);
						}
					}
					if (this.IsNumberingEnable(facilityEntity))
					{
						facilityEntity.ClearFabricate(false);
					}
					if (this.IsNumberingEnable(facilityEntity2))
					{
						facilityEntity2.ClearFabricate(false);
					}
					this.CreateSystematics();
				}
				// The first failure stops the remaining entities, and the caller then cancels all
				// pending changes.
				if (this.IsNumberingEnable(facilityEntity) && !this.SetNumber(facilityEntity, setNumberEntities, true))
				{
					return false;
				}
				if (routeBetween != null)
				{
					foreach (DbEntity dbEntity2 in routeBetween.Values)
					{
						if (this.IsNumberingEnable(dbEntity2) && !this.SetNumber(dbEntity2, setNumberEntities, true))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}
				if (this.IsNumberingEnable(facilityEntity2) && !this.SetNumber(facilityEntity2, setNumberEntities, true))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The core numbering step. setNumberEntities is the visited set for one operation. An
		/// entity already in it returns true at once. The entity is added before validation, so one
		/// that fails is not retried within the same operation. Returns false for a null set, an
		/// empty system name, a non-facility entity, an already numbered part without OverWrite, or
		/// a name/number conflict.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetNumber(DbEntity entity, DbEntities setNumberEntities, [MarshalAs(UnmanagedType.U1)] bool countUp)
		{
			if (setNumberEntities == null)
			{
				return false;
			}
			if (setNumberEntities.Contains(entity.ID))
			{
				GC.KeepAlive(this);
				return true;
			}
			setNumberEntities.Add(entity);
			if (string.IsNullOrEmpty(this.panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity == null)
			{
				return false;
			}
			// Without OverWrite, refuses any entity that is already flagged and named.
			if (!this.panel.OverWrite && facilityEntity.YFablicateDuctUnit && !string.IsNullOrEmpty(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)))
			{
				Message.Stock.Error("既にナンバリングされた管が指定されました。上書きはできません。");
				GC.KeepAlive(this);
				return false;
			}
			// Removes the entity's old entry from datas and clears it, so it is neither counted
			// twice nor compared with itself in the conflict check.
			if (!string.IsNullOrEmpty(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)))
			{
				this.datas.Remove(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図), facilityEntity.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図), facilityEntity.ID);
				facilityEntity.ClearFabricate(false);
			}
			// A part already holding this name and number must match in shape and method.
			// Otherwise the number is refused.
			YFabricateDuct yfabricateDuct = this.datas.Find(this.panel.SystematicName, this.panel.SystematicNumber);
			if (yfabricateDuct != null && (!yfabricateDuct.IsSameShape(facilityEntity.GetFabricateDuctUnit()) || !yfabricateDuct.IsSameMethod(facilityEntity)))
			{
				Message.Stock.Error("同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。");
				GC.KeepAlive(this);
				return false;
			}
			// With Overlap on, GetSameShape may replace partNumber with the number of an existing part of
			// the same shape in this system, so identical parts reuse one number.
			short partNumber = this.panel.SystematicNumber;
			if (this.panel.Overlap)
			{
				this.datas.GetSameShape(facilityEntity, this.panel.SystematicName, ref partNumber);
			}
			facilityEntity.set_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図, this.panel.SystematicName);
			facilityEntity.set_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図, partNumber);
			facilityEntity.YFablicateDuctUnit = true;
			// Registering the entity right away lets later entities in the same operation see it
			// through Find and GetSameShape.
			this.datas.Add(facilityEntity);
			this.AddRubber(facilityEntity);
			// The panel number advances only if the entity took the panel's current number. For
			// example, with the panel at 7 and GetSameShape returning 3, the entity gets 3 and the
			// panel stays at 7 for the next distinct part.
			if (countUp)
			{
				short systematicNumber = this.panel.SystematicNumber;
				if (facilityEntity.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図) == systematicNumber)
				{
					this.panel.Increment();
				}
				else if (this.panel.Overlap)
				{
					Message.Stock.Information("加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。");
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// An entity outside any container (ContainerID 0) is numbered alone. Otherwise it must be
		/// a node of its container. With OverWrite, its route is gathered upward, downward and
		/// through boxes but not junctions, then cleared, and datas is rebuilt. NumberingAll then
		/// fills the node order that SetNumberAll_Normal numbers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetNumberAll(DbEntity entity)
		{
			if (string.IsNullOrEmpty(this.panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}
			if (entity == null)
			{
				return false;
			}
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity == null)
			{
				return false;
			}
			if (facilityEntity.ContainerID == 0U)
			{
				DbEntities dbEntities = new DbEntities();
				GC.KeepAlive(this);
				return this.SetNumber(entity, dbEntities, true);
			}
			Container container = base.FindEntity(facilityEntity.ContainerID) as Container;
			// Returns false when the container is not found or does not hold this entity as a
			// node.
			if (container != null && container.Nodes.Find(facilityEntity.ID) != null)
			{
				if (this.panel.OverWrite)
				{
					GetRouteArg getRouteArg = new GetRouteArg();
					getRouteArg.UpperFlag = true;
					getRouteArg.LowerFlag = true;
					getRouteArg.JunctionFlag = false;
					getRouteArg.BoxFlag = true;
					DbEntities routeWithParameter = facilityEntity.GetRouteWithParameter(base.CurrentViewport, getRouteArg);
					if (this.IsNumberingEnable(facilityEntity))
					{
						facilityEntity.ClearFabricate(false);
					}
					foreach (DbEntity routeEntity in routeWithParameter.Values)
					{
						FacilityEntity facilityEntity2 = routeEntity as FacilityEntity;
						if (facilityEntity2 != null && this.IsNumberingEnable(facilityEntity2))
						{
							facilityEntity2.ClearFabricate(false);
						}
					}
					this.CreateSystematics();
				}
				List<ContainerNode> list = null;
				// The list starts null and is filled through ref only when NumberingAll succeeds.
				if (container.NumberingAll(facilityEntity, ref list, false, false))
				{
					this.SetNumberAll_Normal(list);
					return true;
				}
				return false;
			}
			else
			{
				GC.KeepAlive(this);
			}
			return false;
		}

		/// <summary>
		/// Numbers the nodes in list order with one shared visited set. It skips ID 0 nodes and
		/// entities that are missing or ineligible. Single failures are ignored and true is
		/// returned for any non-null list, so a partial run is still flushed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetNumberAll_Normal(List<ContainerNode> numberingList)
		{
			if (numberingList == null)
			{
				return false;
			}
			DbEntities dbEntities = new DbEntities();
			foreach (ContainerNode containerNode in numberingList)
			{
				if (containerNode.ID != 0U)
				{
					DbEntity dbEntity = base.FindEntity(containerNode.ID);
					if (dbEntity != null && this.IsNumberingEnable(dbEntity))
					{
						this.SetNumber(dbEntity, dbEntities, true);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Switching mode discards unfinished picks, such as the first pick of an area.
		/// </summary>
		private void RadioChanged(object sender, EventArgs e)
		{
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A chain of rejections. It excludes pipes, electric parts, round duct parts, flexible
		/// ducts, zero-length routes and inverted Duct routes. Outside single mode, it excludes
		/// types not in the target panel's mask. It also excludes entities for which
		/// canSingleDepiction is true in the current viewport, listed accessories without a
		/// rectangular neighbour, circular canvases, and types missing from numberingDuctTypes. The
		/// GetType comparisons match exact types only, not subclasses.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsNumberingEnable(DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null)
			{
				if (facilityEntity.IsPipe() || facilityEntity.IsElectric() || facilityEntity.IsCircleDuctParts() || facilityEntity.IsFlexibleDuct())
				{
					return false;
				}
				if (facilityEntity.IsRoute())
				{
					if (facilityEntity.IsRouteZeroLength())
					{
						GC.KeepAlive(this);
						return false;
					}
					if (facilityEntity.GetType() == typeof(Duct) && ((Duct)facilityEntity).IsInversionRoute())
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				// Single mode skips the target panel's type mask.
				if (!this.panelTarget.IsSingle() && !this.IsNumberingByEntityMask(facilityEntity))
				{
					return false;
				}
				if (base.CurrentViewport != null && facilityEntity.canSingleDepiction(base.CurrentViewport))
				{
					GC.KeepAlive(this);
					return false;
				}
				// Flanges, wire edges and these accessory types count only when chained item 1 has
				// a rectangular duct size.
				if (facilityEntity.IsEdgeFlange() || facilityEntity.IsEdgeWovenWire() || facilityEntity.GetType() == typeof(Damper) || facilityEntity.GetType() == typeof(AirVolume) || facilityEntity.GetType() == typeof(ShortPipe) || facilityEntity.GetType() == typeof(SilentElbow) || facilityEntity.GetType() == typeof(Silencer))
				{
					var chainedItem = facilityEntity.get_ChainedItem(1);
					if (chainedItem == null || !chainedItem.Size.IsRectDuctType())
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				// A canvas is judged by its extended type rather than by numberingDuctTypes.
				if (facilityEntity.EntityType == "Facility.Canvas.Canvas")
				{
					Canvas canvas = (Canvas)facilityEntity;
					if (canvas.GetEntityTypeEx() == "Facility.Canvas.CircleCanvas")
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (!this.numberingDuctTypes.Contains(facilityEntity.EntityType))
				{
					GC.KeepAlive(this);
					return false;
				}
				// This check depends on OverWrite, so toggling that flag changes which entities
				// can be picked.
				if (!this.panel.OverWrite && !string.IsNullOrEmpty(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)))
				{
					GC.KeepAlive(this);
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces the contents of datas with a fresh scan of the drawing, so datas follows the
		/// drawing rather than piling up incremental edits.
		/// </summary>
		private void CreateSystematics()
		{
			DbEntities dbEntities = base.FindEntities(new FindEntitiesCallback(this.datas.FindEntitiesCallbackNumberinged));
			this.datas.Clear();
			this.datas.Add(dbEntities);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Handles edits made in the panel. For every system or part marked Update, each of its
		/// entities is renamed and renumbered. If either the system or the part is marked Delete,
		/// the entity is cleared instead. Only when at least one entity was visited does it flush,
		/// rebuild datas, push it back to the panel and redraw the labels.
		/// </summary>
		private void UpdateSystematics(YSystematicsDuct sms)
		{
			if (sms == null)
			{
				return;
			}
			bool anyUpdated = false;
			foreach (YSystematicDuct ysystematicDuct in sms.SystematicsDic.Values)
			{
				foreach (YFabricateDuct yfabricateDuct in ysystematicDuct.GetList())
				{
					if (ysystematicDuct.Update || yfabricateDuct.Update)
					{
						foreach (FacilityEntity facilityEntity in yfabricateDuct.Entities)
						{
							anyUpdated = true;
							if (!ysystematicDuct.Delete && !yfabricateDuct.Delete)
							{
								facilityEntity.set_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図, yfabricateDuct.Name);
								facilityEntity.set_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図, yfabricateDuct.Number);
								facilityEntity.YFablicateDuctUnit = true;
							}
							else
							{
								facilityEntity.ClearFabricate();
							}
						}
					}
				}
			}
			if (anyUpdated)
			{
				base.FlushUpdateEntities();
				this.CreateSystematics();
				this.panel.SetSystematics(this.datas);
				this.ShowRubber();
			}
		}

		/// <summary>
		/// Removes every tracked label, then adds one for each numbered entity drawn in the current
		/// viewport. With no viewport, it only clears.
		/// </summary>
		private void ShowRubber()
		{
			foreach (RubberOfRouteText rubberOfRouteText in this.rubberItems)
			{
				base.RemoveRubberItem(rubberOfRouteText);
			}
			this.rubberItems.Clear();
			if (base.CurrentViewport != null)
			{
				foreach (DbEntity rubberEntity in base.FindEntities(new FindEntitiesCallback(this.datas.FindEntitiesCallbackNumberinged)).Values)
				{
					if (rubberEntity.IsDraw(base.CurrentViewport))
					{
						this.AddRubber(rubberEntity);
					}
				}
			}
		}

		/// <summary>
		/// Entities of exactly type Duct get a segment label and all others a facility label. Null
		/// results are skipped. Labels are tracked in rubberItems so ShowRubber and DeleteRubber
		/// can remove them.
		/// </summary>
		private void AddRubber(DbEntity ent)
		{
			if (ent != null)
			{
				RubberOfRouteText rubberOfRouteText;
				if (ent.GetType() == typeof(Duct))
				{
					rubberOfRouteText = this.GetDuctRubberItem(ent);
				}
				else
				{
					rubberOfRouteText = this.GetFacilityRubberItem(ent);
				}
				if (rubberOfRouteText != null)
				{
					base.AddRubberItem(rubberOfRouteText);
					this.rubberItems.Add(rubberOfRouteText);
				}
				GC.KeepAlive(this);
			}
		}

		private void DeleteRubber()
		{
			foreach (RubberOfRouteText rubberOfRouteText in this.rubberItems)
			{
				base.RemoveRubberItem(rubberOfRouteText);
			}
			this.rubberItems.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Spans the duct from start to end and shows name, hyphen and number: name "A" with number
		/// 12 gives "A-12". Returns null when the duct has no name or lies in a hidden area of the
		/// viewport.
		/// </summary>
		private RubberOfRouteText GetDuctRubberItem(DbEntity ent)
		{
			Duct duct = ent as Duct;
			if (duct != null && !string.IsNullOrEmpty(duct.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)) && !duct.ContainsHideAreas(base.CurrentViewport))
			{
				Point startPoint = duct.StartPoint;
				Point endPoint = duct.EndPoint;
                string hyphen = "-";
				RubberOfRouteText rubberOfRouteText = new RubberOfRouteText(startPoint, endPoint, duct.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図) + hyphen + Convert.ToString(duct.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)))
				{
					DuctMode = true,
					TargetID = ent.ID,
					DrawingTargetIDOnly = true,
					DispTriangle = true
				};
				GC.KeepAlive(this);
				return rubberOfRouteText;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Needs both the YFablicateDuctUnit flag and a name. By default the label follows the
		/// entity vector. With a chained neighbour, it uses that neighbour's reversed vector. If a
		/// second neighbour is not parallel, or the entity is an unchained chamber or duct box, it
		/// uses the X axis mapped through the viewport's reverse matrix.
		/// </summary>
		private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
		{
			FacilityEntity facilityEntity = ent as FacilityEntity;
			if (facilityEntity != null && facilityEntity.YFablicateDuctUnit && !string.IsNullOrEmpty(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)))
			{
				if (base.CurrentViewport != null && facilityEntity.ContainsHideAreas(base.CurrentViewport))
				{
					GC.KeepAlive(this);
					return null;
				}
				Point basePoint = facilityEntity.BasePoint;
				Point routeInfomationBasePoint = basePoint;
				Point point = facilityEntity.Vector;
				var chainedItem = facilityEntity.get_ChainedItem(1);
				if (chainedItem != null)
				{
					point = -chainedItem.Vector;
					var chainedItem2 = facilityEntity.get_ChainedItem(2);
					if (chainedItem2 != null && !chainedItem2.Vector.IsParallel(point))
					{
						point = Point.XVector;
						if (base.CurrentViewport != null)
						{
							Matrix transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
							point.op_MultiplicationAssignment(transformReverseMatrix);
						}
					}
				}
				else if (facilityEntity.IsChamber() || facilityEntity.IsDuctBox())
				{
					point = Point.XVector;
					if (base.CurrentViewport != null)
					{
						Matrix transformReverseMatrix2 = base.CurrentViewport.TransformReverseMatrix;
						point.op_MultiplicationAssignment(transformReverseMatrix2);
					}
				}
				// Both points were set from the same value, so the label becomes a segment of ten
				// direction vectors on each side of the route information point. For example,
				// centre (100,0) with direction (1,0) gives (90,0) to (110,0).
				if (basePoint.IsNear(routeInfomationBasePoint))
				{
					Point point2 = facilityEntity.GetRouteInfomationBasePoint(true);
					Point point3 = point * 10.0;
					basePoint = point2 - point3;
					Point point4 = point * 10.0;
					routeInfomationBasePoint = point2 + point4;
				}
                string hyphen = "-";
				RubberOfRouteText rubberOfRouteText = new RubberOfRouteText(basePoint, routeInfomationBasePoint, facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図) + hyphen + Convert.ToString(facilityEntity.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.製作図)))
				{
					DuctMode = true,
					TargetID = ent.ID,
					DrawingTargetIDOnly = true,
					NoWidthCheck = true
				};
				GC.KeepAlive(this);
				return rubberOfRouteText;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Canvases are matched by their extended type and all other entities by EntityType against
		/// the target panel's selected types.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsNumberingByEntityMask(DbEntity ent)
		{
			bool isTargetType;
			if (ent.EntityType == "Facility.Canvas.Canvas")
			{
				Canvas canvas = (Canvas)ent;
				isTargetType = this.panelTarget.EntityTypes.Contains(canvas.GetEntityTypeEx());
				GC.KeepAlive(this);
				return isTargetType;
			}
			isTargetType = this.panelTarget.EntityTypes.Contains(ent.EntityType);
			GC.KeepAlive(this);
			return isTargetType;
		}

		/// <summary>
		/// Numbering mirror shared with the panel. It is rebuilt by CreateSystematics and changed
		/// one entity at a time by SetNumber.
		/// </summary>
		public YSystematicsDuct datas;

		private YFabricateNumberingDuctPanel panel;

		private YFabricateNumberingDuctTargetPanel panelTarget;

		private SelectEntity selectEntity;

		/// <summary>
		/// Labels this command has added. Keeping them here lets them be removed before a redraw
		/// and at the end of the command.
		/// </summary>
		private List<RubberOfRouteText> rubberItems;

		private List<string> numberingDuctTypes;
	}
}
