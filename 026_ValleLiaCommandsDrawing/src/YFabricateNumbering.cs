/*
 * Interactive drawing command that assigns system names and numbers to the pipes, joints, valves
 * and packings the user picks, by single pick, start–end range, or whole connected run. The
 * framework hooks (OnInitialize, OnStart, OnSelectChangedEntity, OnEnter, OnBack, OnEnd) route
 * each pick to SetNumberSingle, SetNumberRange or SetNumberAll, or to their unit-mode and
 * valve-joint variants. Those variants write fabrication data onto entities and register them in
 * the shared `systematics` object, keyed by the current `panelNumberingType`. After each change,
 * CreateSystematics can rebuild that object from the database. UpdateDummySelectEntity recomputes
 * the `dummyEnts` and `addPackings` sets that later picks are checked against, and ShowRubber
 * redraws the name/number overlays. A numbering pass ends with Message.Stock flushed and either
 * FlushUpdateEntities on success or CancelUpdateEntities on failure.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	using Viewport = ValleLia.Drawing.Viewport;

	/// <summary>
	/// Holds the three option panels, the private selection object and the shared systematics
	/// state. Every handler reads the panels live rather than caching their values. The one
	/// exception is the numbering type, which is copied into panelNumberingType whenever the mode
	/// changes.
	/// </summary>
	public class YFabricateNumbering : ValleLia.Commands.Command
	{
		public YFabricateNumbering() { }
		// パネル
		private YFabricateNumberingPanel panel;
		/// <summary>
		/// Selection-mode panel. Single/area/all selection, unit mode and the numbering-type radio
		/// buttons are queried from it on every decision.
		/// </summary>
		private YFabricateNumberingPanel2 panel2;
		/// <summary>
		/// Supplies the BeforeJoint/NextJoint flags that say which adjoining joints belong to a
		/// numbered pipe. It is enabled only in unit mode with single selection.
		/// </summary>
		private YFabricateNumberingPanel3 panel3;
		// 選択
		private SelectEntity selectEntity;
		/// <summary>
		/// Snapshot of the selection IDs taken at the end of the previous OnSelectChangedEntity
		/// call. It lets the next call tell whether the user added entities (count grew) or removed
		/// some, when divide-point selection is on.
		/// </summary>
		private UInt32Collection selectedEntityIDs;
        // 系統化クラス
        private YSystematics systematics;
		// パネルナンバリングタイプ
		private ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag panelNumberingType;
		// ラバー
		private List<RubberOfRouteText> rubberItems;
		// ダミー
		private DbEntities dummyEnts;
		// パッキン
		private DbEntities addPackings;

		/// <summary>
		/// Clears the incoming selection and builds the panels and systematics through
		/// InitializePipe. It then replaces the framework selection with a private SelectEntity, so
		/// picks arrive one entity at a time with range, group, mini-bar and module selection off.
		/// Returning true lets the command proceed to OnStart.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, ValleLia.Commands.SelectEntity selectEntity)
		{
			selectEntity.Clear();

			// Must run before OnStart, because ShowRubber and UpdateDummySelectEntity dereference
			// panel, panel2, panel3 and systematics.
			InitializePipe();

			this.selectEntity = new ValleLia.Commands.SelectEntity();
			this.selectEntity.EnabledSelectRange = false;
			this.selectEntity.EnabledSelectGroup = false;
			this.selectEntity.EnabledMiniBar = false;
			this.selectEntity.EnabledSelectModule = false;

            // Created here rather than in OnStart, because OnStart's ShowRubber iterates
            // rubberItems immediately.
            selectedEntityIDs = new UInt32Collection();
            rubberItems = new List<RubberOfRouteText>();

			return true;
		}

		/// <summary>
		/// Draws labels for everything already numbered and computes the dummy-selectable set. It
		/// then hands the private selection object to the framework, so later picks flow into
		/// OnSelectingEntity and OnSelectChangedEntity.
		/// </summary>
		public override void OnStart()
		{
			// Rubber and dummy sets are built before SelectItem is assigned, so the first pick is
			// already filtered against dummyEnts.
			ShowRubber();
			UpdateDummySelectEntity();

            this.OperationMessage = "ナンバリングする管を指定します";
            this.SelectItem = selectEntity;
		}

		/// <summary>
		/// Tear-down mirrors OnStart: overlay labels are removed, then the dummy selection, then
		/// any pending picks.
		/// </summary>
		public override void OnEnd()
		{
			DeleteRubber();

			ClearDummySelectEntity();
			selectEntity.Clear();

			// Keeps this command object reachable by the garbage collector up to this point. The
			// same call appears at most exits in the class and has no other effect.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The dummy set depends on the current selection (see SetDummyEntities), so it is
		/// recomputed after the selection is cleared.
		/// </summary>
		public override void OnModeChanged()
		{
			selectEntity.Clear();
			UpdateDummySelectEntity();
		}

        /// <summary>
        /// Enter key. Outside unit mode, or with nothing selected, it ends the command. In unit
        /// mode, area selection does nothing here, all-selection discards pending updates, and
        /// single selection numbers every picked entity in one pass.
        /// </summary>
        public override void OnEnter()
        {
			if (!panel2.IsUnitMode())
			{
				CommandEnd();
				return;
			}
            if (selectEntity.Count == 0)
			{
				CommandEnd();
				return;
				
			}

            Message.Stock.Clear();

			// Area numbering is done in OnSelectChangedEntity as soon as the second entity is
			// picked, so Enter has nothing to add in this mode.
			if (panel2.IsArea())
			{
				GC.KeepAlive(this);
			}
            else if (panel2.IsAll())
			{
				// Pending messages are shown, then uncommitted entity changes are discarded and
				// the selection is reset for a new pick.
				Message.Stock.Flush();
                CancelUpdateEntities();

                selectEntity.Clear();
                UpdateDummySelectEntity();
			}
			else
			{
				// With divide-point selection on, a bend can sit in the selection as several
				// sibling pipes. Only one representative per bend is kept, so the bend is numbered
				// once.
				if (panel.SelectDividePoint)
				{
					RemoveExpandBendRoute();
				}

				// Becomes true as soon as any pick succeeds, so one failed entity does not discard
				// the others' changes.
				bool returnValue = false;
				DbEntity entity;
				// Shared across the loop. SetNumberSingle returns true without work for an ID
				// already in it, so entities reached through an earlier pick, its joints, burrings
				// or packings, are not numbered twice.
				DbEntities setNumberEntities = new DbEntities();
				DbEntities errorEntities = new DbEntities();

				// タゲ節点
				for (int i = 0; i < selectEntity.Count; i++)
				{
					// Always false here, because non-unit mode returned at the top. Every pick
					// therefore keeps the same panel number, and the number advances once after
					// the loop.
					bool countUp = !panel2.IsUnitMode();

					YFabricateNumberingPanel3 p = panel3;
					YFabricateNumberingPanel3 p3 = panel3;

					entity = selectEntity[i].Entity;
					// p and p3 both refer to panel3. The joint flags passed here only reach the
					// recursive calls inside SetNumberSingle.
					if (SetNumberSingle(entity, setNumberEntities, countUp, p3.BeforeJoint, p.NextJoint, errorEntities))
					{
						returnValue = true;
					}
				}
				// errorEntities holds picks whose unit numbering was cancelled because of an
				// already-used joint. ClearNumber then strips the numbers given to the rest of
				// those units, and the snapshot is reset because the selection is cleared below.
				if (panel.SelectDividePoint)
				{
					ClearNumber(errorEntities);
					selectedEntityIDs.Clear();
				}

				// One increment for the whole batch. SetComboBox then refreshes the panel list
				// with the names just used.
				panel.Increment();
				panel.SetComboBox();
				Message.Stock.Flush();

				// Success commits all entity edits in one flush. OnBack counts these flushes
				// through FlushCount to decide whether to undo or end.
				if (returnValue)
				{
					FlushUpdateEntities();
					ShowRubber();
				}
				else
				{   // 何も選択されていない・・・・
					CancelUpdateEntities();
				}

				selectEntity.Clear();
				UpdateDummySelectEntity();
			}
        }

		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			// Enter is always available while this command runs.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		// 戻る１
		public override void OnBack()
		{
			if (FlushCount > 0)
			{
				// Undo changes entity data underneath the in-memory systematics, so the rubber,
				// systematics and dummy set are all rebuilt from the database afterwards.
				Undo();
				Invalidate();
				ShowRubber();

				// false forces a fresh YSystematics even when the numbering type is unchanged. The
				// true form used by ModeChanged would keep the stale instance.
				CreateSystematics(false);
				panel.SetSystematics(systematics, true);
                UpdateDummySelectEntity();
				return;
			}
			else
			{
				// 戻る２
				ReSelectOnEnd = true;
				// Reached only when FlushCount is zero, that is, nothing numbered in this command
				// is left to undo.
				CommandEnd();
			}
		}

		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			// Back is always available.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context menu panel wraps the three live panels, so choices made there change the
			// same state the handlers read.
			YFabricateNumberingContextPanel panel = new YFabricateNumberingContextPanel(this.panel, panel2 ,panel3);
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pick filter: returning false rejects the entity before it enters the selection.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// 個数入力で系統管種はパッキンにつかないので
			if (panel.CheckBoxValve && panel.IsValveJointNumbering())
			{
				// The valve-joint checkbox and valve-joint numbering mode together switch to the
				// stricter valve rules. Under those rules, an entity numbered under another
				// numbering type can still be picked.
				return IsNumberingEnableForValveJoint(entity);
			}

			return IsNumberingEnable(entity);
		}

		/// <summary>
		/// In unit mode with single selection, picking a pipe also selects the joints hanging off
		/// it (wedge branch nodes that are not burrings). In every other mode null is returned.
		/// </summary>
		public override ValleLia.Databases.DbEntities OnSelectTogetherEntity(ValleLia.Databases.DbEntity entity, bool cancel)
		{
			if (panel2.IsUnitMode() && panel2.IsSingle())
			{
				return GetFabricateJoints(entity as FacilityEntity);
			}

			return null;
		}

		/// <summary>
		/// Runs after every selection change. In unit single mode it only grows or shrinks the
		/// selection to whole units; numbering waits for Enter. In all other modes it numbers
		/// immediately and clears the selection.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			if (panel2.IsUnitMode() && panel2.IsSingle() == true)
			{
				if (panel.SelectDividePoint)
				{
					// With divide-point selection on, adding one entity pulls in its whole unit
					// and removing one drops its whole bend. That way a unit is always picked or
					// released together.
					if (selectEntity.Count > 0)
					{
						int count = selectedEntityIDs.Count;
						// More entities than the snapshot means the user just added one, which is
						// always the last entry.
						if (selectEntity.Count > count)
						{
							int lastIndex = selectEntity.Count - 1;
							SelectedEntity se = selectEntity[lastIndex];
							int selectNo = se.SelectNo;

							// GetOneUnit returns every member of the unit around the new pick. A
							// null result means the entity has no container node, and the
							// selection is left as the user made it.
							List<FacilityEntity> expandList = GetExpandEntities(se.Entity as FacilityEntity);
							if (expandList == null)
							{
								// なんかエラー起きてる
								return;
							}
							else
							{
								foreach (FacilityEntity fe in expandList)
								{
									if (!selectEntity.ContainsEntity(fe.ID) && !fe.Selected)
									{
										Point ept = Point.Empty;
										Point spt = Point.Empty;

										// Members get the same SelectNo as the triggering pick, so
										// they count as part of that pick. Entities already
										// selected, or flagged Selected, are not added again.
										selectEntity.Add(fe, null, null, null, spt, ept, SelectedEntity.SelectMethod.None, selectNo, false);
									}
								}
							}
						}
						else
						{
							// Removed IDs = previous snapshot minus current selection. For
							// example, a snapshot {10,11,12} against a current {10,12} gives {11}.
							// All bend-route siblings of 11 are then removed as well, so a bend
							// leaves the selection whole.
							UInt32Collection updateIDs = selectedEntityIDs.Clone();
							updateIDs.RemoveRange(selectEntity.GetEntityIDs());

							UInt32Collection removeIDs = new UInt32Collection();
							foreach (uint id in updateIDs)
							{
								FacilityEntity fe = FindEntity(id) as FacilityEntity;
								if (fe == null) continue;

								DbEntities des = fe.GetBendRouteEntities();
								if (des == null) continue;

								removeIDs.AddRange(des.ToIDArray());
							}

							selectEntity.Remove(removeIDs);
						}
					}

					// The snapshot is refreshed on every pass in this mode, including the
					// early-return-free add path, so the next comparison starts from what is
					// selected now.
					selectedEntityIDs = selectEntity.GetEntityIDs();
				}

				UpdateDummySelectEntity();
			}
			else
			{
				// 処理されたかどうか
				bool returnValue = false;

				// Immediate-numbering path: area needs two picks, single numbers the first pick,
				// all numbers the whole run from the first pick.
				if (selectEntity.Count > 0)
				{
					Message.Stock.Clear();

					// ターゲット管
					bool modeValve = panel.IsValveJointNumbering();

					if (panel2.IsArea())
					{
						// ★複数選択★
						if (selectEntity.Count > 1)
						{
							if (modeValve)
							{
								// The second pick's viewport decides the route between the two
								// entities in all three range variants.
								Viewport vp2 = selectEntity[1].Viewport;
								DbEntity entity2 = selectEntity[1].Entity;
								if (SetNumberRangeForValveJoint(selectEntity[0].Entity, entity2, vp2))
								{
									panel.SetComboBox();
									returnValue = true;
								}
							}
							else if (panel2.IsUnitMode())
							{
								Viewport vp2 = selectEntity[1].Viewport;
								DbEntity entity2 = selectEntity[1].Entity;
								if (SetNumberRangeForUnit(selectEntity[0].Entity, entity2, vp2))
								{
									panel.SetComboBox();
									returnValue = true;
								}
							}
							else
							{
								Viewport vp2 = selectEntity[1].Viewport;
								DbEntity entity2 = selectEntity[1].Entity;
								if (SetNumberRange(selectEntity[0].Entity, entity2, vp2))
								{
									panel.SetComboBox();
									returnValue = true;
								}
							}
						}
						else
						{
							// コマンドのターゲット管を選択してください。
        					GC.KeepAlive(this);
							return;
						}
					}
					else
					{
						// Valve-joint entities go through the valve path only when valve numbering
						// is on and the numbering type is not Single. Under Single they are
						// numbered like pipes.
						if (panel2.IsSingle())
						{
							DbEntity entity = selectEntity[0].Entity;
							IYFabricateListUpForValveJoint forValveJoint = entity as IYFabricateListUpForValveJoint;
							if (modeValve && forValveJoint != null && panelNumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single)
							{
								returnValue = SetNumberSingleForValveJoint(selectEntity[0].Entity);
							}
							else
							{
								DbEntities errorEntities = new DbEntities();

                                // countUp is true outside unit mode, so SetNumberSingle advances
                                // the panel number after a successful pick.
                                bool countUp = !panel2.IsUnitMode();
                                YFabricateNumberingPanel3 p = panel3;
                                YFabricateNumberingPanel3 p3 = panel3;
                                entity = selectEntity[0].Entity;
                                // A fresh collection is passed as the handled-entity set, and no
                                // error collection is given, so cancelled units are not cleared
                                // afterwards in this path.
                                returnValue = SetNumberSingle(entity, errorEntities, countUp, p3.BeforeJoint, p.NextJoint, null);
                            }

							if (returnValue)
							{
								panel.SetComboBox();
							}
						}
						else
						{
							// Numbers every numberable entity in the run of the first pick,
							// choosing the normal, unit or valve variant inside SetNumberAll.
							returnValue = SetNumberAll(selectEntity[0].Entity);

							if (returnValue)
							{
								panel.SetComboBox();
							}
						}
					}
				}

				// Messages collected during numbering are shown before the changes are committed
				// or discarded.
				Message.Stock.Flush();
				if (returnValue)
				{
					FlushUpdateEntities();
					ShowRubber();
				}
				else
				{   // 何も選択されていない・・・・
					CancelUpdateEntities();
				}

				// The dummy set is rebuilt while the picks are still selected, and the selection
				// is cleared only afterwards.
				UpdateDummySelectEntity();
				selectEntity.Clear();

				GC.KeepAlive(this);
			}
		}

		// 初期化
		private void InitializePipe()
		{
            // A placeholder with type None lets the panel be constructed. It is replaced once
            // panelNumberingType is known.
            systematics = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None);
            panel = new YFabricateNumberingPanel(systematics, true);
			// The panel raises UpdateSystematics when the user edits or deletes systems.
			// UpdateSystematics writes those edits back to entities.
			panel.UpdateSystematics += new YFabricateNumberingPanel.UpdateSystematicsEventHandler(UpdateSystematics);
			panel3 = new YFabricateNumberingPanel3(true);
			panel3.CheckedChanged += new EventHandler(CheckedChanged);
			panel2 = new YFabricateNumberingPanel2();
			panel2.RadioChanged += new EventHandler(RadioChanged);
			panel2.ModeChanged += new EventHandler(ModeChanged);
			// Panels are added in this order, each with the same argument 10.
			AddPanel(panel2, 10);
			AddPanel(panel, 10);
			AddPanel(panel3, 10);

			// パネルへ初期値設定
			panel.SelectDividePointEnabled = (panel2.IsUnitMode() && panel2.IsSingle());
			panel.OverlapEnabled = !panel2.IsNumberingTypSingle();
			panel.UnitMode = panel2.IsUnitMode();
			panel3.Enabled = (panel2.IsUnitMode() && panel2.IsSingle());

			// パネルナンバリングタイプ
			panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Normal;
			if (panel2.IsNumberingTypUnit()) panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Unit;
			else if (panel2.IsNumberingTypGroup()) panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group;
			else if (panel2.IsNumberingTypSingle()) panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single;
		
			// Rebuilds systematics from the database with the real type. Group and Single get a
			// typed instance; Normal and Unit use None.
			CreateSystematics(false);
			panel.SetSystematics(systematics, true);

			GC.KeepAlive(this);
		}

		// パネル系統管理タイプを管のナンバリングタイプに設定
        private bool IsPipeSingleNumberingType()
		{
			int returnValue;
			if (panelNumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single && panel.IsValveJointNumbering())
			{
				returnValue = 1;
			}
			else
			{
				returnValue = 0;
			}

			GC.KeepAlive(this);
			// 1 converts to true and 0 to false.
			return Convert.ToBoolean(returnValue);

		}

		// ナンバリングできるかどうか
        private bool IsNumberingEnable(DbEntity entity)
		{
			FacilityEntity fe = entity as FacilityEntity;
			if (fe == null) return false;

			// 上書きを行う
			if (!panel.OverWrite)
			{
				IYFabricateListUpForValveJoint abjleVentil = fe as IYFabricateListUpForValveJoint;
				// A valve-joint value already present blocks Normal and Unit numbering only. Group
				// and Single numbering may still use the entity.
				if (abjleVentil != null && abjleVentil.IsExistSystematicValue())
				{
                    ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt = panelNumberingType;
					if (cnt == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Normal || cnt == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Unit)
					{
                        return false;
					}
				}
                

				// 既にナンバリングされているか
				if (!string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
				{
					GC.KeepAlive(this);
					return false;
				}

				// ダミー選択対象
				if (dummyEnts != null && dummyEnts.Contains(fe.ID))
				{
					if (selectEntity.Count > 0)
					{
						for (int i = 0; i < selectEntity.Count; i++)
						{
							if (selectEntity[i].Entity.ID == fe.ID)
							{
								goto TERMINAL;
							}
						}
					}
					GC.KeepAlive(this);
					return false;
				}
			}

		TERMINAL:
			// ダクトは1.9.4.7の時点ではナンバリング機能なし
			if (fe.IsDuct())
			{
				GC.KeepAlive(this);
				return false;
			}

			// 単位表記
			if (panel2.IsUnitMode())
			{
				// A joint or valve qualifies in unit mode only when there is no current viewport,
				// or it is not drawn as a single depiction there.
				if (YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
				{
					GC.KeepAlive(this);
					return true;
				}
				else
				{
					if (YSystematics.CanNumberingJointValveForUnit(fe))
					{
						if (CurrentViewport == null || !fe.canSingleDepiction(CurrentViewport))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			else
			{
				// Outside unit mode only numberable routes qualify.
				if (YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		// ナンバリングを行う
        private bool SetNumberSingle(DbEntity entity, DbEntities setNumberEntities, bool countUp, bool useBeforeJoint, bool useNextJoint, DbEntities errorEntities)
		{
			if (setNumberEntities == null) return false;
			// An entity already handled in this pass counts as success. This also stops the
			// recursive burring and packing calls from revisiting it.
			if (setNumberEntities.Contains(entity.ID))
			{
				GC.KeepAlive(this);
				return true;
			}

			// Added before validation, so an entity that fails is not retried later in the same
			// pass either.
			setNumberEntities.Add(entity);

			if (string.IsNullOrEmpty(panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}

			FacilityEntity fe = entity as FacilityEntity;
			if (fe == null) return false;

			// Without overwrite, an entity that already has both a name and a non-zero number
			// fails. The error message is stocked only for route entities, and other kinds fail
			// silently.
			if (!panel.OverWrite && 
				!string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)) && 
				fe.get_SystematicNumber(panelNumberingType) != 0) 
			{
				if (fe.IsRoute())
				{
					// 既に登録している、上書きはできない
					Message.Stock.Error("既にナンバリングされた管が指定されました。上書きはできません。");
				}

				GC.KeepAlive(this);
				return false;
			}

			// 継手データ消去
			if (panel.OverWrite &&
				!string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
			{
				systematics.Remove(fe.get_SystematicName(panelNumberingType),
					fe.get_SystematicNumber(panelNumberingType), fe.ID);
			}

			int targetIndex = panel.SystematicNumber;

            // Uniqueness rule: within one system, one number may only cover entities of identical
            // fabrication content. For example, if A-5 already holds a pipe whose YFabricateData
            // differs from this entity's, the pick fails and the user must choose another number.
            YSystematicPipe checkSystematic = systematics[panel.SystematicName, targetIndex];
			if (checkSystematic != null)
			{
				YFabricateData fab = new YFabricateData();
				fab.Set(fe, false);
				if (!checkSystematic.Equals(fab))
				{
					Message.Stock.Error("同じ系統に、番号が同じで内容の異なる管があります。別の番号を指定してください。");
					GC.KeepAlive(this);
					return false;
				}
			}

			// 単位表記のときはここで端末を選択しているので、ビベ、配管品を確認してナンバリングする
			if (panel2.IsUnitMode())
			{
				DbEntities des = GetBurrings(fe);
				if (des != null && des.Count > 0)
				{
					foreach (DbEntity deTemp in des.Values)
					{
						if (!IsExistExpandEntityByUnitSingleSelect(deTemp.ID))
						{
							SetNumberSingle(deTemp, setNumberEntities, countUp, useBeforeJoint, useNextJoint, errorEntities);
						}
					}
				}

				DbEntities packings = addPackings as DbEntities;
				if (packings != null && packings.Count > 0)
				{
					foreach (DbEntity deTemp in addPackings.Values)
					{
						if (!IsExistExpandEntityByUnitSingleSelect(deTemp.ID))
						{
							SetNumberSingle(deTemp, setNumberEntities, countUp, useBeforeJoint, useNextJoint, errorEntities);
						}
					}
				}
			}

			// Writes name, number (narrowed to short), joint flags and type onto the entity and
			// returns the entities it touched. The joint flags here come from panel3; the
			// useBeforeJoint/useNextJoint parameters are only forwarded to recursive calls.
			DbEntities progressEnts = YSystematics.FabricateUpdateEntities(fe,
					panel.SystematicName, (short)panel.SystematicNumber,
					panel3.BeforeJoint, panel3.NextJoint, CurrentViewport,
					false, panelNumberingType);

			// 単位表記は系統化フラグ変更があった継手をデーターベースから更新
			if (panel2.IsUnitMode())
			{
				if (panel3.NextJoint || panel3.BeforeJoint)
				{
					// 以前に登録された継手
					HashSet<UInt32> existJointIDs = systematics.GetAllUsedJointsID();

					// 今回登録する継手
					YSystematic addynSys = new YSystematic(panelNumberingType);
					addynSys.Add(fe, panelNumberingType, false);
					HashSet<UInt32> allSystematicsPipeID = addynSys.GetAllUsedJointsIDHashSet();

					HashSet<UInt32> elimIDs = new HashSet<uint>();
					foreach (UInt32 exiId in allSystematicsPipeID)
					{
						FacilityEntity exiFe = this.FindEntity(exiId) as FacilityEntity;
						if (exiFe == null || exiFe.IsPacking() || IsExistExpandEntityByUnitSingleSelect(exiFe.ID))
						{
							continue;
						}

						elimIDs.Add(exiFe.ID);
					}

					// 既に登録されている継手であれば
					if (existJointIDs.Overlaps(elimIDs))
					{
						// With overwrite, each contested joint is taken away from every pipe entry
						// that held it. That entity's unit-chart joint flags are also reset, and
						// Clean afterwards drops entries emptied this way.
						if (panel.OverWrite)
						{
							elimIDs.IntersectWith(existJointIDs);
							foreach (UInt32 id in elimIDs)
							{
								foreach (YSystematicPipe tempPipe in systematics.GetAllPipes())
								{
									UInt32 bePipeID = 0;
									bool beBeforeJointRemove = false;
									bool beNextJointRemove = false;

									if (tempPipe.Data.Pipe != null)
									{
										bePipeID = tempPipe.Data.Pipe.ID;
									}

									if (tempPipe.UseBeforeJoint && tempPipe.Data.BeforeJoint != null && tempPipe.Data.BeforeJoint.ID == id)
									{
										beBeforeJointRemove = true;
										tempPipe.UseBeforeJoint = false;

										// A pipe entry with a negative number exists only for its
										// before joint, so losing that joint marks the entry for
										// deletion.
										if (tempPipe.Number < 0) tempPipe.Delete = true;
									}

									if (tempPipe.UseNextJoint && tempPipe.Data.NextJoint != null && tempPipe.Data.NextJoint.ID == id)
									{
										beNextJointRemove = true;
										tempPipe.UseNextJoint = false;
									}

									if (beBeforeJointRemove || beNextJointRemove)
									{
										if (bePipeID != 0)
										{
											FacilityEntity bePipe = this.FindEntity(bePipeID) as FacilityEntity;
											if (bePipe != null)
											{
												bool beforeJointUse = (beBeforeJointRemove ? false : bePipe.get_YUnitChartUseBeforeJoint(panelNumberingType));
												bool nextJointUse = (beNextJointRemove ? false : bePipe.get_YUnitChartUseNextJoint(panelNumberingType));
												
                                                bePipe.SetUnitChartUse(panelNumberingType, beforeJointUse, nextJointUse);
											}
										}
									}
								}
							}

							systematics.Clean();
						}
						else
						{
							// 単位表記キャンセル
							fe.ClearFabricate(panelNumberingType, true);
							if (errorEntities != null) errorEntities.Add(fe);

							// 既に登録している、上書きはできない
							Message.Stock.Error("既にナンバリングされた継手が指定されました。上書きはできません。");
							GC.KeepAlive(this);
							return false;
						}
					}
				}
			}

			// The touched entities join the handled set so later picks in the same pass skip them.
			// fe itself is excluded because it is registered separately below.
			if (progressEnts != null)
			{
				// 自分自身は除外、もう１回使うので
				progressEnts.Remove(fe.ID);

				foreach (DbEntity de in progressEnts.Values)
				{
					if (!setNumberEntities.Contains(de.ID))
					{
						setNumberEntities.Add(de);
					}
				}
			}

			// ラバー追加
			AddRubber(fe);

			// 探査対象に追加
			if (!systematics.Add(fe, panel.IsOverlap()))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Routes, nipples, and Single-type joints or valves carry the number for their
			// expanded joints. The number read back from fe can differ from the panel's when an
			// overlap merged it with an identical existing entry.
			if (fe.IsRoute() || fe.IsNipple() || (panelNumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single && YSystematics.CanNumberingJointValveForSingle(fe)))
			{
				int dpSystematicNumber = fe.get_SystematicNumber(panelNumberingType);
				YSystematicPipe sys = systematics[fe.get_SystematicName(panelNumberingType), dpSystematicNumber];

				if (sys != null)
				{
					// 展開継手
					if (sys.IDs != null && sys.IDs.Count > 0)
					{
						foreach (YFabricateData collection in sys.IDs.Values)
						{
							List<UInt32> ids = collection.GetAllEntityIDs(sys.UseBeforeJoint, sys.UseNextJoint);
							if (ids == null) continue;

							for (int i = 0; i < ids.Count; i++)
							{
								FacilityEntity fe2 = FindEntity(ids[i]) as FacilityEntity;
								// Entities that are themselves numbered carriers are skipped. Only
								// the joints attached to them are tagged here.
								if (fe2 == null || fe2.IsRoute() || fe2.IsNipple() || (panelNumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single && YSystematics.CanNumberingJointValveForSingle(fe2)))
								{
									continue;
								}

								if (!panel2.IsUnitMode())
								{
									// 単位表記でない場合は分岐、端末のときのみ系統化
									ContainerNode cn = fe2.ContainerNode;
									// Outside unit mode, joints on junction nodes are left alone.
									// Only the unit-mode branch below writes any data, so non-unit
									// passes tag nothing in this loop.
									if (cn != null && cn.GetMainNode().Movement.IsJunction())
									{
										continue;
									}
								}

								if (string.IsNullOrEmpty(fe2.get_SystematicName(panelNumberingType)) || panel.OverWrite)
								{
									// ★単位表記★
									if (panel2.IsUnitMode())
									{
										fe2.ClearFabricate(panelNumberingType, true);

										fe2.set_SystematicName(panelNumberingType, panel.SystematicName);
										// Unit-mode joints take the system name with number and
										// joint number -1, marking them as belonging to the pipe's
										// unit rather than holding a number of their own. They are
										// then registered and added to the handled set.
										fe2.set_SystematicNumber(panelNumberingType, -1);
										fe2.set_SystematicJointNumber(panelNumberingType, -1);
										fe2.set_YSystematicNumberingType(panelNumberingType, panelNumberingType);

										// 系統に登録（あとで区別を行う）
										systematics.Add(fe2, false);
										setNumberEntities.Add(fe2);
									}
								}
							}
						}
					}
				}
			}

			// カウントアップ、単位表記でない
			if (countUp)
			{
				// countUp advances the panel only when the entity took the panel's number. For
				// example, with the panel at 7, an entity merged into an identical existing entry
				// numbered 3 keeps 3, 7 stays unused and an information message is stocked
				// instead.
				short value = fe.get_SystematicNumber(panelNumberingType);
				if (value == panel.SystematicNumber)
				{
					panel.Increment();
				}
				else
				{
					if (panel.IsOverlap())
					{
						Message.Stock.Information("加工内容が同じ要素を、系統内で発見しました。同じ番号に変更します。");
					}
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		// ナンバリングを行う（始点、終点）
        private bool SetNumberRange(DbEntity entityS, DbEntity entityE, Viewport viewport)
		{
			if (string.IsNullOrEmpty(panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}

			FacilityEntity fe1 = entityS as FacilityEntity;
			FacilityEntity fe2 = entityE as FacilityEntity;

			if (fe1 != null && fe2 != null)
			{
				// 配管経路
				DbEntities route = fe1.GetRouteBetween(fe2, viewport);
				DbEntities setNumberEntities = new DbEntities();
				HashSet<UInt32> exists = new HashSet<UInt32>();

				// Overwrite clears existing data for this numbering type on every eligible entity,
				// then rebuilds systematics and the dummy set, so the checks below see them as
				// unnumbered.
				if (panel.OverWrite)
				{
					foreach (DbEntity de in route.Values)
					{
						if (IsNumberingEnable(de))
						{
							FacilityEntity _fe = de as FacilityEntity;
							if (_fe != null)
							{
								_fe.ClearFabricate(panelNumberingType, true);
							}
						}
					}
					if (IsNumberingEnable(fe1))
					{
						fe1.ClearFabricate(panelNumberingType, true);
					}
					if (IsNumberingEnable(fe2))
					{
						fe2.ClearFabricate(panelNumberingType, true);
					}

					CreateSystematics(false);
					panel.SetSystematics(systematics, false);
					UpdateDummySelectEntity();
				}
			
				if (IsNumberingEnable(fe1))
				{
					// A bend is several pipe IDs. All of them are marked done, so the route loop
					// does not number the bend's other parts again.
					List<UInt32> brList = fe1.GetBendRouteIDs();
					if (brList != null && brList.Count > 1)
					{
						foreach (UInt32 id in brList)
						{
							exists.Add(id);
						}
					}
	
					bool countUp = !panel2.IsUnitMode();
					// The start entity takes only its next joint (before false, next true).
					if (!SetNumberSingle(fe1, setNumberEntities, countUp, false, true, null))
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				if (route != null)
				{
					List<DbEntity> es = new List<DbEntity>();
					// The route's stored order may run from the end back to the start. If the
					// first route entity's node is not on fe1's branch or parent side, every
					// entity is inserted at the front, reversing the list. For example, [a,b,c]
					// becomes [c,b,a].
					bool needInvert = false;
					foreach (DbEntity de in route.Values)
					{
						if (es.Count == 0)
						{
							FacilityEntity f = de as FacilityEntity;
							if (f != null)
							{
								ContainerNode cn = f.ContainerNode;
								ContainerNode cn1 = fe1.ContainerNode;
								if (cn != null && cn1 != null && !cn.IsBranchOrParentSide(cn1))
								{
									needInvert = true;
								}
							}
						}

						if (needInvert)
						{
							es.Insert(0, de);
						}
						else
						{
							es.Add(de);
						}
					}

					foreach (DbEntity de in es)
					{
						if (exists.Contains(de.ID))
						{
							continue;
						}

						List<UInt32> brList = fe1.GetBendRouteIDs();
						if (brList != null && brList.Count > 1)
						{
							foreach (UInt32 id in brList)
							{
								exists.Add(id);
							}
						}

						
						if (IsNumberingEnable(de))
						{
							bool countUp = !panel2.IsUnitMode();
							// Middle entities take both joints.
							if (!SetNumberSingle(de, setNumberEntities, countUp, true, true, null))
							{
								GC.KeepAlive(this);
								return false;
							}
						}
					}
				}

				// The end entity is skipped when it is part of a bend that was already numbered.
				if (IsNumberingEnable(fe2) && !exists.Contains(fe2.ID))
				{
					bool countUp = !panel2.IsUnitMode();
					if (!SetNumberSingle(fe2, setNumberEntities, countUp, false, true, null))
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				return true;
			}

			return false;
		}
		// ナンバリングを行う（入力（始終点ナンバリング））　コマンドオペレーターからの流れ
		private bool SetNumberRangeForUnit(DbEntity entityS, DbEntity entityE, Viewport viewport)
		{
			if (string.IsNullOrEmpty(panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}

			FacilityEntity fe1 = entityS as FacilityEntity;
			FacilityEntity fe2 = entityE as FacilityEntity;

			if (fe1 != null && fe2 != null && fe1.ContainerID != 0 && fe2.ContainerID != 0)
			{
				// 配管経路
				List<ContainerNode> rangeNodes = GetTagetNodesForUnitRange(fe1, fe2, viewport);

				// 上書きの場合
                if (panel.OverWrite)
				{
					foreach (ContainerNode cn in rangeNodes)
					{
						DbEntity de = FindEntity(cn.ID);
						if (de != null && IsNumberingEnable(de))
						{
							FacilityEntity _fe = de as FacilityEntity;
							if (_fe != null)
							{
								_fe.ClearFabricate(panelNumberingType, true);
							}
						}
					}

					CreateSystematics(false);
					panel.SetSystematics(systematics, false);
					UpdateDummySelectEntity();
				}

				List<ContainerNode> setFirstNodes = SetFirstNumberingForUnitRange(rangeNodes);
				if (setFirstNodes == null)
				{
					return false;
				}

				// The second pass works only on the nodes numbered in the first pass.
				SetSecondNumberingForUnitRange(setFirstNodes);

				return true;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		// ナンバリングを行う（全て）
		private bool SetNumberAll(DbEntity entity)
		{
			if (string.IsNullOrEmpty(panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}

			if (entity == null) return false;
			FacilityEntity fe = entity as FacilityEntity;

			if (fe != null && fe.ContainerID != 0)
			{
				Container container = FindEntity(fe.ContainerID) as Container;
				if (container != null)
				{
					if (container.Nodes.Find(fe.ID) != null)
					{
						bool clear = false;
						if (panel.OverWrite)
						{
							// With overwrite, the run reached through GetRouteWithParameter plus
							// the pick itself is cleared before numbering. Systematics and the
							// dummy set are rebuilt only if anything was actually cleared.
							GetRouteArg arg = new GetRouteArg();
							arg.JunctionFlag = false;
							arg.LowerFlag = true;
							arg.UpperFlag = true;
							arg.BoxFlag = true;
							arg.NonCellPartsJudgmentJunction = true;

							DbEntities DbEnteties = fe.GetRouteWithParameter(CurrentViewport, arg);
							DbEnteties.Add(fe);

							foreach (DbEntity de in DbEnteties.Values)
							{
								if (IsNumberingEnable(de))
								{
									FacilityEntity _fe = de as FacilityEntity;
									if (_fe != null)
									{
										if (!string.IsNullOrEmpty(_fe.get_SystematicName(panelNumberingType)))
										{
											_fe.ClearFabricate(panelNumberingType, true);
											clear = true;
										}
									}
								}
							}

							if (clear)
							{
								CreateSystematics(false);
								panel.SetSystematics(systematics, false);
								UpdateDummySelectEntity();
							}
						}

						List<ContainerNode> numberingList = null;
						// Fills numberingList with the container's nodes for this run. A false
						// result fails the whole command step.
						if (container.NumberingAll(fe, ref numberingList, false, panel2.IsUnitMode()))
						{
							// Valve-joint numbering applies to every numbering type except Single,
							// where valves are numbered like pipes.
							if (panel.IsValveJointNumbering() && !panel2.IsNumberingTypSingle())
							{
								SetNumberAllForValveJoint(numberingList);
							}
							else
							{
								if (!panel2.IsUnitMode())
								{
									SetNumberAll_Normal(numberingList);
								}
								else
								{
									SetNumberAll_Unit(numberingList);
								}
							}
							
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		// 全て選択ナンバリング　通常
		private bool SetNumberAll_Normal(List<ContainerNode> numberingList)
		{
			if (numberingList == null) return false;
			ContainerNode cnTemp;

			HashSet<uint> exists = new HashSet<uint>();

			FacilityEntity feTemp;
			List<uint> brList;

            DbEntities setNumberEntities = new DbEntities();
            for (int i = 0; i < numberingList.Count; i++)
			{
				cnTemp = numberingList[i];
				// Node ID 0 has no entity. `exists` holds node IDs plus bend siblings, so a bend
				// made of three pipe IDs is numbered once through whichever part comes first.
				if (cnTemp.ID == 0 || exists.Contains(cnTemp.ID)) continue;

				DbEntity funcResult = FindEntity(cnTemp.ID);
				if (funcResult == null)
				{
					continue;
				}
				if (IsNumberingEnable(funcResult))
				{
					exists.Add(funcResult.ID);
					feTemp = funcResult as FacilityEntity;
					if (feTemp != null)
					{
						brList = feTemp.GetBendRouteIDs();
						if (brList != null && brList.Count > 1)
						{
							foreach (UInt32 id in brList)
							{
								exists.Add(id);
							}
						}
					}

					// Individual results are not checked. A failed entity is skipped and the rest
					// of the run is still numbered.
					SetNumberSingle(funcResult, setNumberEntities, true, panel3.BeforeJoint, panel3.NextJoint, null);
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		// 全て選択ナンバリング　単位表記
		private bool SetNumberAll_Unit(List<ContainerNode> numberingList)
		{
			if (numberingList == null) return false;
			ContainerNode cnTemp;

			Dictionary<uint, bool> existsDic = new Dictionary<uint, bool>();
			FacilityEntity feTemp;
			int subLoopIndex;
			List<FacilityEntity> entList;

            DbEntities setFirstEntities = new DbEntities();
            for (int i = 0; i < numberingList.Count; i++)
			{
				cnTemp = numberingList[i];
				if (cnTemp.ID != 0)
				{
					if (!existsDic.ContainsKey(cnTemp.ID))
					{
						// 配管品はいらない
						if (cnTemp.Movement.IsChip())
						{
							continue;
						}

						bool unitMove = false;
						entList = GetOneUnit(cnTemp, false);
						if (entList == null) continue;
						if (entList.Count == 0) continue;
						for (subLoopIndex = 0; subLoopIndex < entList.Count; subLoopIndex++)
						{
							DbEntity functionReturnValue = entList[subLoopIndex];
							if (functionReturnValue == null)
							{
								continue;
							}
							if (existsDic.ContainsKey(functionReturnValue.ID))
							{
								continue;
							}
							if (IsNumberingEnable(functionReturnValue))
							{
								existsDic[entList[subLoopIndex].ID] = true;

								feTemp = functionReturnValue as FacilityEntity;
								if (feTemp != null)
								{
									List<uint> brList = feTemp.GetBendRouteIDs();
									if (brList != null && brList.Count > 1)
									{
										foreach (UInt32 id in brList)
										{
											existsDic[id] = true;
										}
									}
								}

								// ★単位表記から呼ばれるナンバリング★
								// ナンバリングを行う
								SetNumberSingle(functionReturnValue, setFirstEntities, false,
									panel3.BeforeJoint, panel3.NextJoint, null);

								// Everything touched so far, including recursively numbered
								// burrings and packings, is marked seen so no later node starts a
								// new unit from it. The set accumulates across units.
								foreach (DbEntity e in setFirstEntities)
								{
									existsDic[e.ID] = true;
								}

								unitMove = true;
							}
						}

						if (unitMove)
						{
							// カウント＋１
							panel.Increment();
						}
					}
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		// ナンバリングできるかどうか　バルブＡＢＬ
		private bool IsZeroLengthPipeForValveJoint(Pipe pipe)
		{
			if (Calc.IsNearZero(pipe.BendLengthRealLines) && pipe.ChainedItems[1].Point.IsNear(pipe.ChainedItems[2].Point))
			{
				if (pipe.ChainedItems[1].InsertTypeName != "オス" || pipe.ChainedItems[2].InsertTypeName != "オス")
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		// ナンバリングできるかどうか　バルブＡＢＬ
		private bool IsNumberingEnableForValveJoint(DbEntity entity)
		{
			FacilityEntity fe = entity as FacilityEntity;
			if (fe == null) return false;

			// ダクトは1.9.4.7の時点ではナンバリング機能なし
			if (fe.IsDuct())
			{
				GC.KeepAlive(this);
				return false;
			}

			// 上書きを行う
			if (!panel.OverWrite)
			{
				IYFabricateListUpForValveJoint abjleVentil = fe as IYFabricateListUpForValveJoint;
				if (abjleVentil != null && abjleVentil.IsExistSystematicValue())
				{
					// 単位表記か通常
					ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt = panelNumberingType;
					// A valve-joint value blocks the pick only if it was made under the current
					// numbering type.
					if (YSystematics.EqualsNumberingType(fe.get_YSystematicNumberingType(cnt), cnt))
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				// 既にナンバリングされているか　（単位表記で作成した継手などを考慮しながら）
				string label = fe.get_SystematicName(panelNumberingType);
				// The same type comparison applies to an existing system name, so entities named
				// under another numbering type stay pickable.
				if (!string.IsNullOrEmpty(label))
				{
					ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt = panelNumberingType;

					// 単位表記か通常
					if (YSystematics.EqualsNumberingType(fe.get_YSystematicNumberingType(cnt), cnt))
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				// ダミー選択対象
				if (dummyEnts != null && dummyEnts.Contains(fe.ID))
				{
					if (selectEntity.Count > 0)
					{
						for (int i = 0; i < selectEntity.Count; i++)
						{
							if (selectEntity[i].Entity.ID == fe.ID)
							{
								goto TERMINAL;
							}
						}
					}
					GC.KeepAlive(this);
					return false;
				}
			}

		// Routes are accepted first. Non-routes must be valve-joint entities not drawn as a single
		// depiction in the current view (or with no current view).
		TERMINAL:
			if (YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
			{
				GC.KeepAlive(this);
				return true;
			}
			else
			{
				if (fe is IYFabricateListUpForValveJoint)
				{
					if (CurrentViewport == null || !fe.canSingleDepiction(CurrentViewport))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			return false;
		}

		// ナンバリングを行う　バルブＡＢＬ
		private bool SetNumberSingleForValveJoint(DbEntity entity)
		{
			if (string.IsNullOrEmpty(panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}

			IYFabricateListUpForValveJoint abjleVentil = entity as IYFabricateListUpForValveJoint;
			if (abjleVentil == null) return false;

			if (!panel.OverWrite && abjleVentil.IsExistSystematicValue())
			{
				Message.Stock.Error("既にナンバリングされた要素が指定されました。上書きはできません。");
				GC.KeepAlive(this);
				return false;
			}

			abjleVentil.YSystematicNameForValveJoint = panel.SystematicName;
			abjleVentil.YSystematicNumberForValveJoint = panel.SystematicNumber;

			// The interface is assumed to be implemented by a FacilityEntity; the cast throws
			// otherwise.
			FacilityEntity fe = (FacilityEntity)abjleVentil;
			// Resets both unit-chart joint flags for this type.
			fe.SetUnitChartUse(panelNumberingType, false, false);		// 使用値が戻らないためここで修正

			ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt = panelNumberingType;
			fe.set_SystematicName(cnt, string.Empty); 
			fe.set_YSystematicNumberingType(cnt, cnt);

			GC.KeepAlive(this);
			return true;
		}

		// ナンバリングを行う（始点、終点）　バルブＡＢＬ
		private bool SetNumberRangeForValveJoint(DbEntity entityS, DbEntity entityE, Viewport viewport)
		{
			List<DbEntity> es = null;
			List<ContainerNode> cns = null;

			if (string.IsNullOrEmpty(panel.SystematicName))
			{
				Message.Stock.Error("系統名を入力してください。");
				GC.KeepAlive(this);
				return false;
			}

			// Any pipe-numbering failure fails the whole range before any valve joint is touched.
			if (!SetNumberRange(entityS, entityE, selectEntity[1].Viewport))
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				FacilityEntity fe1 = entityS as FacilityEntity;
				FacilityEntity fe2 = entityE as FacilityEntity;

				if (fe1 != null && fe2 != null)
				{
					HashSet<UInt32> exists = new HashSet<UInt32>();

					// 配管経路
					DbEntities route = fe1.GetRouteBetween(fe2, viewport);

					// 始点終点も含めて昇順にする
					es = new List<DbEntity>();

					// Dictionaryなので昇順になる
					foreach (DbEntity de in route.Values)
					{
						es.Add(de);
					}
					// Node order is start, route entities in stored order, then end. The grouping
					// pass depends on this order to attach joints to the preceding route.
					es.Insert(0, fe1);
					es.Add(fe2);

					// 要素をソートするためノードを取得
					cns = new List<ContainerNode>();

					foreach (DbEntity de in es)
					{
						if (exists.Contains(de.ID)) continue;
						exists.Add(de.ID);

						FacilityEntity fep = de as FacilityEntity;
						if (fep != null)
						{
							ContainerNode cn = fep.ContainerNode;
							if (cn != null)
							{
								cns.Add(cn);
							}
						}							
					}
				}
			}

			// ダメ
			if (cns == null)
			{
				return false;
			}

			// Null means an already-numbered valve joint was met without overwrite. An empty list
			// means no route was found and the joints were numbered directly with panel values.
			List<ContainerNode> numberinedList = SetNumberFirstForValveJoint(cns, null);
			if (numberinedList == null)
			{
				// 登録されているのでキャンセル
				return false;
			}
			else
			{
				if (numberinedList.Count == 0)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			SetNumberThirdForValveJoint(numberinedList);

			return true;
		}

		// ナンバリングを行う（全て）　バルブＡＢＬ
		private bool SetNumberAllForValveJoint(List<ContainerNode> numberingList)
		{
			SetNumberAll_Normal(numberingList);

			List<ContainerNode> reStartNodes = new List<ContainerNode>();
			List<ContainerNode> numberinedList = SetNumberFirstForValveJoint(numberingList, reStartNodes);
			if (numberinedList == null) return false;
			if (numberinedList.Count == 0)
			{
				GC.KeepAlive(this);
				return true;
			}

			SetNumberReStartNodesForValveJoint(reStartNodes);

			List<ContainerNode> numberingJointUnits = SetNumberSecondForValveJoint(numberinedList);

			SetNumberThirdForValveJoint(numberingJointUnits);

			return true;
		}

		// ナンバリングできる節点かどうか　バルブＡＢＬ
		private bool IsDivideForValveJoint(ContainerNode node)
		{
			if (node == null) return false;

			// 分岐
			if (node.Movement.IsJunction())
			{
				GC.KeepAlive(this);
				return true;
			}

			if (node.ID == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			FacilityEntity fe = FindEntity(node.ID) as FacilityEntity;
			if (fe == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 分離部材節点
			if (node.IsWedgeNode())
			{
				GC.KeepAlive(this);
				return true;
			}

			// 配管品ならだめ
			if (node.Movement.IsChip())
			{
				GC.KeepAlive(this);
				return false;
			}

			if (YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
			{
				GC.KeepAlive(this);
				return false;
			}

			// フランジ、ハウジング・・・継手はアブレビエーションを使うため、管とは別に処理
			for (short i = 1; i <= fe.ChainedItems.Count; i++)
			{
				if (fe.ChainedItems[i] != null)
				{
					if (fe.ChainedItems[i].IsFlangeConnectType() ||
						fe.ChainedItems[i].IsHousingConnectType() ||
						fe.ChainedItems[i].IsConstrictionConnectType() ||
						fe.ChainedItems[i].IsMechanicalGJConnectType())
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			// 接続端かどうか
			return IsConnectEndForValveJoint(node);
		}

		// ナンバリングできる節点かどうか　バルブＡＢＬ
		private bool IsConnectEndForValveJoint(ContainerNode node)
		{
			if (node == null) return false;

			if (FindEntity(node.ID) as FacilityEntity == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (node.IsShapeC())
			{
				GC.KeepAlive(this);
				return true;
			}

			int cntConnectEnd = 0;
			int cntEnd = 0;

			for (int i = 0; i < node.BranchNodeCount; i++)
			{
				if (node.Branches[i] != null)
				{
					if (node.Branches[i].IsShapeC() || node.Branches[i].IsJunction())
					{
						// 形鋼っぽいもの
						cntConnectEnd += 1;
					}

					cntEnd += 1;
				}
			}

			if (cntEnd != cntConnectEnd) return false;

			GC.KeepAlive(this);
			return true;
		}

		// 要素をソートしたうえでナンバリングする
		private List<ContainerNode> SetNumberlingNodesForValveJoint(List<ContainerNode> addNumberNodes)
		{
			// 順序はソートしたもの
			foreach (ContainerNode cn in addNumberNodes)
			{
				FacilityEntity fe = FindEntity(cn.ID) as FacilityEntity;
				if (fe == null) continue;
				if (!YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
				{
					continue;
				}

				string nameValue = fe.get_SystematicName(panelNumberingType);
				short numberValue = fe.get_SystematicNumber(panelNumberingType);
				// A route numbered -1 carries no number of its own, and the whole group is
				// abandoned with a null result.
				if (numberValue == -1) break;
				List<ContainerNode> retNodes = new List<ContainerNode>();

				foreach (ContainerNode cn2 in addNumberNodes)
				{
					DbEntity _fe = FindEntity(cn2.ID);
					if (_fe != null)
					{
						if (YSystematics.CanNumberingRoute(_fe, IsPipeSingleNumberingType()))
						{
							// 描画に使用する
							AddRubber(_fe);

							// 戻すノード
							retNodes.Add(cn2);
						}
						else
						{
							IYFabricateListUpForValveJoint abjleVentil = _fe as IYFabricateListUpForValveJoint;
							if (abjleVentil != null)
							{
								abjleVentil.YSystematicNameForValveJoint = nameValue;
								abjleVentil.YSystematicNumberForValveJoint = numberValue;

								FacilityEntity fe2 = (FacilityEntity)abjleVentil;
								fe2.SetUnitChartUse(panelNumberingType, false, false);

								// 単位表記か通常
								ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt = panelNumberingType;
								fe2.set_YSystematicNumberingType(cnt, cnt);

								// 描画に使用する
								AddRubber(fe2);

								// 戻すノード
								retNodes.Add(cn2);
							}
						}
					}
				}

				// The return sits inside the outer loop, so only the first qualifying route is
				// ever used as the source.
				GC.KeepAlive(this);
				return retNodes;
			}

			GC.KeepAlive(this);
			return null;
		}

		// 要素を親から順番にたどる　バルブＡＢＬ
		private ContainerNode GetParentRouteNodeForValveJoint(ContainerNode node)
		{
			FacilityEntity fe = FindEntity(node.ID) as FacilityEntity;
			if (fe == null)
			{
				if (node.Parent == null)
				{
					GC.KeepAlive(this);
					return null;
				}
				else
				{
					return GetParentRouteNodeForValveJoint(node.Parent);
				}
			}

			if (YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
			{
				Pipe pp = FindEntity(node.ID) as Pipe;
				if (pp != null)
				{
					// ダミー管のとき
					if (IsZeroLengthPipeForValveJoint(pp))
					{
						if (node.Parent == null)
						{
							GC.KeepAlive(this);
							return null;
						}
						return GetParentRouteNodeForValveJoint(node.Parent);
					}

					GC.KeepAlive(this);
					return node;
				}

				GC.KeepAlive(this);
				return node;
			}

			if (node.Parent == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			return GetParentRouteNodeForValveJoint(node.Parent);
		}

		// ナンバリングを行う（ステップ１）　バルブＡＢＬ
		private List<ContainerNode> SetNumberFirstForValveJoint(List<ContainerNode> numberingList, List<ContainerNode> reStartNodes)
		{
			// 途中から始まる口金は除く（30934）
			bool findReStarted = (reStartNodes != null ? true : false);

			List<ContainerNode> setNumberingList;
			FacilityEntity fe;
			ContainerNode cnTemp;

			// flangeRouteMove latches once the first route is seen. searchRouteMove says whether
			// the current node is a route. connectEndMove marks that the previous node was a
			// connect end.
			bool flangeRouteMove = false, searchRouteMove = false, connectEndMove = false;

			// 最終的に戻すノード
			List<ContainerNode> retNodes = new List<ContainerNode>();

			// 判定検出
			List<ContainerNode> jointUnit = new List<ContainerNode>();

			HashSet<UInt32> exists = new HashSet<uint>();

			List<ContainerNode> ContainerNodes = new List<ContainerNode>();

			for (int loop = 0; loop < numberingList.Count; loop++)
			{
				cnTemp = numberingList[loop];
				if (cnTemp.ID == 0 || exists.Contains(cnTemp.ID)) continue;
				exists.Add(cnTemp.ID);

				fe = FindEntity(cnTemp.ID) as FacilityEntity;
				if (fe == null) continue;

				// 配管経路系ID（ベンド以外は１つ、ベンドは３つ）
				List<UInt32> brList = fe.GetBendRouteIDs();
				if (brList != null && brList.Count > 1)
				{
					foreach(UInt32 id in brList)
					{
						exists.Add(id);
					}
				}

				{	// すでに継手としてナンバリングされているか
					// Without overwrite, any already valve-numbered entity aborts the whole pass
					// with null.
					if (!panel.OverWrite)
					{
						IYFabricateListUpForValveJoint abjleVentil = fe as IYFabricateListUpForValveJoint;
						if (abjleVentil != null && abjleVentil.IsExistSystematicValue())
						{
							Message.Stock.Error("既にナンバリングされた要素が指定されました。上書きはできません。");
							GC.KeepAlive(this);
							return null;
						}
					}

					Pipe pp = FindEntity(cnTemp.ID) as Pipe;
					if (pp != null)
					{
						// Zero-length pipes and non-numberable pipes are dropped entirely, so they
						// never join a group.
						if (IsZeroLengthPipeForValveJoint(pp) || !YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
						{
							continue;
						}
						searchRouteMove = true;
					}
					else
					{
						searchRouteMove = YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType());
					}
				}
				if (!flangeRouteMove) flangeRouteMove = searchRouteMove;

				if (findReStarted)
				{
					if (connectEndMove)
					{
						if (!searchRouteMove && fe is IYFabricateListUpForValveJoint)
						{
							reStartNodes.Add(cnTemp);
						}
						connectEndMove = false;
					}

					if (IsConnectEndForValveJoint(cnTemp))
					{
						connectEndMove = true;
					}
				}

				if (!flangeRouteMove)
				{
					// 配管経路が始まる前の継手
					if (fe is IYFabricateListUpForValveJoint)
					{
						jointUnit.Add(cnTemp);
					}
				}
				else
				{
					// A new route closes the open group. For example, [J1,P1,J2,P2,J3]: J1 waits
					// as a leading joint; [P1,J2] closes when P2 arrives with J1 prepended and
					// takes P1's number; [P2,J3] is numbered after the loop with P2's number.
					if (searchRouteMove && ContainerNodes.Count > 0)
					{
						if (retNodes.Count == 0 && jointUnit.Count > 0)
						{
							// With restart detection, only the last leading joint is prepended,
							// and only if it is a notch with one of the four dividing connection
							// kinds. Without it, all leading joints are prepended.
							if (findReStarted)
							{
								ContainerNode cn = jointUnit[jointUnit.Count - 1];
								if (cn.Movement.IsNotch())
								{
									FacilityEntity feTemp = FindEntity(cn.ID) as FacilityEntity;
									for (short subLoop = 1; subLoop <= feTemp.ChainedItems.Count; subLoop++)
									{
										if (feTemp.ChainedItems[subLoop] != null)
										{
											if (feTemp.ChainedItems[subLoop].IsFlangeConnectType() || 
												feTemp.ChainedItems[subLoop].IsHousingConnectType() ||
												feTemp.ChainedItems[subLoop].IsConstrictionConnectType() || 
												feTemp.ChainedItems[subLoop].IsMechanicalGJConnectType())
											{
												ContainerNodes.Insert(0, cn);
												break;
											}
										}
									}
								}
							}
							else
							{
								ContainerNodes.InsertRange(0, jointUnit);
							}
							jointUnit.Clear();
						}

						List<ContainerNode> ss = SetNumberlingNodesForValveJoint(ContainerNodes);
						ContainerNodes.Clear();

						if (ss != null && ss.Count > 0)
						{
							// 番号が登録される
							retNodes.AddRange(ss);
						}
                    }

					ContainerNodes.Add(cnTemp);
				}
			}

			// The final open group is numbered after the loop, applying the same leading-joint
			// rule.
			if (ContainerNodes.Count > 0)
			{
				if (jointUnit.Count > 0)
				{
					if (findReStarted)
					{
						ContainerNode cn = jointUnit[jointUnit.Count-1];
						if (cn.Movement.IsNotch())
						{
							FacilityEntity feTemp = FindEntity(cn.ID) as FacilityEntity;
							for (short subLoop = 1; subLoop <= feTemp.ChainedItems.Count; subLoop++)
							{
								if (feTemp.ChainedItems[subLoop] != null)
								{
									if (feTemp.ChainedItems[subLoop].IsFlangeConnectType() || 
										feTemp.ChainedItems[subLoop].IsHousingConnectType() ||
										feTemp.ChainedItems[subLoop].IsConstrictionConnectType() || 
										feTemp.ChainedItems[subLoop].IsMechanicalGJConnectType())
									{
										ContainerNodes.Insert(0, cn);
										break;
									}
								}
							}
						}
					}
					else
					{
						ContainerNodes.InsertRange(0, jointUnit);
					}
				}

				// 最後の管
				setNumberingList = SetNumberlingNodesForValveJoint(ContainerNodes);

				// 戻すAB管
				if (setNumberingList != null && setNumberingList.Count > 0)
				{
					retNodes.AddRange(setNumberingList);
				}
			}
			else if (jointUnit.Count > 0)
			{
				// No route anywhere: each leading joint gets the panel's name and number directly,
				// and the empty list tells the caller to stop.
				foreach (ContainerNode thisCnt in jointUnit)
				{
					DbEntity nameValueEnt = FindEntity(thisCnt.ID);
					SetNumberSingleForValveJoint(nameValueEnt);

                    // 描画に使用する
                    AddRubber(nameValueEnt);
				}

				// 登録されているのでキャンセル
				return new List<ContainerNode>();
			}

			GC.KeepAlive(this);
			return retNodes;
		}

		// ナンバリングを行う（ステップ２・終点以降）　バルブＡＢＬ
		//先ほど検出できなかったがナンバリングした節点から、探索し直す
		private void SetNumberReStartNodesForValveJoint(List<ContainerNode> reStartNodes)
		{
			ContainerNode cn;

			HashSet<uint> resets = new HashSet<uint>();
			foreach (ContainerNode cnValue in reStartNodes)
			{
				if (!resets.Contains(cnValue.ID))
				{
					resets.Add(cnValue.ID);
					cn = GetParentRouteNodeForValveJoint(cnValue);
					if (cn != null)
					{
						FacilityEntity fe = FindEntity(cn.ID) as FacilityEntity;
						if (fe != null)
						{
							// Restart nodes are recorded only for valve-joint entities, so both
							// lookups find the same entity.
							FacilityEntity fe1 = FindEntity(cnValue.ID) as FacilityEntity;
							IYFabricateListUpForValveJoint abjleVentil = FindEntity(cnValue.ID) as IYFabricateListUpForValveJoint;
							fe1.SetUnitChartUse(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None, false, false);

							abjleVentil.YSystematicNameForValveJoint = fe.get_SystematicName(panelNumberingType);
							abjleVentil.YSystematicNumberForValveJoint = fe.get_SystematicNumber(panelNumberingType);
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		// ナンバリングを行う（ステップ３）　バルブＡＢＬ
		private List<ContainerNode> SetNumberSecondForValveJoint(List<ContainerNode> firstNumberingNodes)
		{
			List<ContainerNode> unitMoveds = new List<ContainerNode>();
			FacilityEntity fe, feTemp;
			List<ContainerNode> lstTemp;

			foreach (ContainerNode fnNode in firstNumberingNodes)
			{
				unitMoveds.Add(fnNode);

				fe = FindEntity(fnNode.ID) as FacilityEntity;
				if (YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()) && fnNode.Parent != null)
				{
					lstTemp = new List<ContainerNode>();
					// uint.MaxValue means the chain reached the root without another route. Then
					// nothing is assigned.
					uint subID = GetJointUnitForValveJoint(fnNode.Parent, lstTemp);
					if (subID != uint.MaxValue && lstTemp.Count >= 1)
					{
						FacilityEntity fubp = FindEntity(subID) as FacilityEntity;
						FacilityEntity fep = FindEntity(fnNode.ID) as FacilityEntity;

						if (fubp != null && fep != null)
						{
							foreach (ContainerNode ztemp in lstTemp)
							{
								feTemp = FindEntity(ztemp.ID) as FacilityEntity;
								IYFabricateListUpForValveJoint abjleVentil = feTemp as IYFabricateListUpForValveJoint;
								if (abjleVentil != null)
								{
									FacilityEntity fe2 = FindEntity(ztemp.ID) as FacilityEntity;
									fe2.SetUnitChartUse(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None, false, false);
									abjleVentil.YSystematicNameForValveJoint = fubp.get_SystematicName(panelNumberingType);
									abjleVentil.YSystematicNumberForValveJoint = fubp.get_SystematicNumber(panelNumberingType);
								}
							}

							// lstTemp is ordered from nearest to farthest, so the index of the
							// first divider bounds the joints that belong to this route.
							int haltSubNo = -1;
							for (int m = 0; m < lstTemp.Count; m++)
							{
								if (IsDivideForValveJoint(lstTemp[m]))
								{
									haltSubNo = m;
									break;
								}
							}

							if (haltSubNo != -1)
							{
								for (int m = 0; m <= haltSubNo; m++)
								{
									IYFabricateListUpForValveJoint abjleVentil = FindEntity(lstTemp[m].ID) as IYFabricateListUpForValveJoint;
									if (abjleVentil != null)
									{
										FacilityEntity fe3 = FindEntity(lstTemp[m].ID) as FacilityEntity;
										fe3.SetUnitChartUse(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None, false, false);
										abjleVentil.YSystematicNameForValveJoint = fep.get_SystematicName(panelNumberingType);
										abjleVentil.YSystematicNumberForValveJoint = fep.get_SystematicNumber(panelNumberingType);
									}
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return unitMoveds;
		}

		// ナンバリングを行う（ステップ４）　バルブＡＢＬ
		private List<ContainerNode> SetNumberThirdForValveJoint(List<ContainerNode> secondNumberingNodes)
		{
			UInt32 id = 0;
			FacilityEntity fe, subFe;
			List<ContainerNode > retNodes = new List<ContainerNode>();

			foreach (ContainerNode cnTemp in secondNumberingNodes)
			{
				if (cnTemp.Movement.IsNotch() || cnTemp.Movement.IsWedge() || cnTemp.IsShapeC())
				{
					if (IsDivideForValveJoint(cnTemp))
					{
						id = uint.MaxValue;
						if (cnTemp.Movement.IsWedge())
						{
							foreach (ContainerNode temp in secondNumberingNodes)
							{
								if (temp.Movement.IsRoute() && temp.IsWedgeParentRouteNode(cnTemp))
								{
									id = temp.ID;
									break;
								}
							}
						}
						else
						{
							//頂点の場合がある
							if (cnTemp.Movement.IsNotch())
							{
								// A notch can sit at a vertex, with a non-route parent. Then the
								// first route branch is used instead.
								if (cnTemp.Parent != null && cnTemp.Parent.ID != 0 && cnTemp.Parent.Movement.IsRoute())
								{
									id = cnTemp.Parent.ID;
								}
								else
								{
									foreach (ContainerNode temp in cnTemp.Branches)
									{
										if (temp != null && temp.ID != 0 && temp.IsRoute())
										{
											id = temp.ID;
											break;
										}
									}
								}
								// The candidate route must itself be in this pass's node list. If
								// not, the notch is skipped.
								if (id > 0)
								{
									foreach (ContainerNode temp in secondNumberingNodes)
									{
										// IDを持っているかも・・・ＩＤがない場合もあるぽい？
										if (temp.Movement.IsRoute() && id == temp.ID)
										{
											goto OutOfLoop;
										}
									}

									continue;
								}
							}
							else
							{
								ContainerNode pubParentNode = GetParentRouteNodeForValveJoint(cnTemp);
								if (pubParentNode == null) continue;
								if (pubParentNode.ID == 0) continue;

								id = pubParentNode.ID;
							}
						}
					OutOfLoop:
						if (id > 0)
						{
							fe = FindEntity(cnTemp.ID) as FacilityEntity;
							IYFabricateListUpForValveJoint abjleVentil = fe as IYFabricateListUpForValveJoint;
							if (abjleVentil != null)
							{
								subFe = FindEntity(id) as FacilityEntity;
								if (fe != null && subFe != null)
								{
									//系統返して
									fe.SetUnitChartUse(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None, false, false);
									abjleVentil.YSystematicNameForValveJoint = subFe.get_SystematicName(panelNumberingType);
									abjleVentil.YSystematicNumberForValveJoint = subFe.get_SystematicNumber(panelNumberingType);

									retNodes.Add(cnTemp);
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return retNodes;
		}

		// 継ぎ手ユニットの系統代表値を返す　バルブＡＢＬ
		private UInt32 GetJointUnitForValveJoint(ContainerNode node, List<ContainerNode> jointUnitNodes)
		{
			FacilityEntity fe = FindEntity(node.ID) as FacilityEntity;
			if (fe != null && YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
			{
				Pipe p = fe as Pipe;
				if (p != null && IsZeroLengthPipeForValveJoint(p))
				{
					if (node.Parent == null)
					{
						GC.KeepAlive(this);
						return uint.MaxValue;
					}
					return GetJointUnitForValveJoint(node.Parent, jointUnitNodes);
				}
				else
				{
					GC.KeepAlive(this);
					return node.ID;
				}
			}

			IYFabricateListUpForValveJoint abjleVentil = fe as IYFabricateListUpForValveJoint;
			if (abjleVentil != null)
			{
				jointUnitNodes.Add(node);
			}

			if (node.Parent == null)
			{
				GC.KeepAlive(this);
				return uint.MaxValue;
			}
			return GetJointUnitForValveJoint(node.Parent, jointUnitNodes);
		}

		// 範囲指定（単位表記）のナンバリング開始を用意する
		private List<ContainerNode> GetTagetNodesForUnitRange(FacilityEntity fentS, FacilityEntity fentE, Viewport viewport)
		{
			DbEntities Dbents = fentS.GetRouteBetween(fentE, viewport);

			DbEntities DbItems = new DbEntities();
			DbItems.Add(fentS);
			DbItems.Add(Dbents);
			DbItems.Add(fentE);

			List<ContainerNode> getNodes = new List<ContainerNode>();

			foreach (DbEntity item in DbItems)
			{
				FacilityEntity fep = item as FacilityEntity;
				if (fep == null) continue;

				ContainerNode cn = fep.GetContainerNode();
				if (cn == null) continue;

				getNodes.Add(cn);
			}

			GC.KeepAlive(this);

			return getNodes;
		}

		// 範囲指定（単位表記）のナンバリング　始点終点から分離部材、位置を変える管、分岐部も含めてナンバリングする
		private List<ContainerNode> SetFirstNumberingForUnitRange(List<ContainerNode> tagetNodes)
		{
			List<ContainerNode> dividNodes = new List<ContainerNode>();

			bool trash = false;

			HashSet<UInt32> exitsts = new HashSet<uint>();

			FacilityEntity fe;
			List<UInt32> brList;

			// 製品内で始終点が分岐点になる　製品が構成するくくりでナンバリングは独立する
			List<ContainerNode> moveModuleUnits = new List<ContainerNode>();

			bool movePipeUnits = false;
			bool firstDivide;

			// A packing at the start is numbered alone with the current number. The divider test
			// then looks at the node after it.
			int offset;
			// パッキンが始点であるかを判定
			if ((FindEntity(tagetNodes[0].ID) as Packing) == null)
			{
				offset = 0;
			}
			else
			{
				offset = 1;
			}

			if (Convert.ToBoolean(offset))
			{
				// パッキンが開始である場合は
				exitsts.Add(tagetNodes[0].ID);
				moveModuleUnits.AddRange(SetNumberlingNodesForUnitRange(tagetNodes[0], panel.SystematicName, panel.SystematicNumber, exitsts));

				firstDivide = IsDivideForValveJoint(tagetNodes[1]);
			}
			else
			{
				firstDivide = IsDivideForValveJoint(tagetNodes[0]);
			}

			// Trace for [P1, J1 (divider), P2] with P1 no divider: P1 is buffered; J1 sets
			// movePipeUnits and is buffered; P2 flushes [P1,J1] with N and advances to N+1; P2 is
			// flushed at the end with N+1.
			foreach (ContainerNode cnTemp in tagetNodes)
			{
				if (cnTemp.ID == 0) continue;

				fe = FindEntity(cnTemp.ID) as FacilityEntity;
				if (fe == null) continue;
				// Already-numbered nodes are skipped. A module met again still closes any open
				// group so its count step is not lost.
				if (exitsts.Contains(cnTemp.ID))
				{
					if (fe.IsModule)
					{
						// 製品のナンバリング終了処理
						if (dividNodes.Count > 0)
						{
							foreach (ContainerNode cnSub in dividNodes)
							{
								moveModuleUnits.AddRange(SetNumberlingNodesForUnitRange(cnSub, 
									panel.SystematicName, panel.SystematicNumber, exitsts));
							}
							dividNodes.Clear();

							// カウント＋１
							panel.Increment();
							movePipeUnits = false;
						}
					}
					continue;
				}
				exitsts.Add(cnTemp.ID);

				// 配管経路系ID（ベンド以外は１つ、ベンドは３つ）を登録する
				brList = fe.GetBendRouteIDs();
				if (brList != null && brList.Count > 1)
				{
					foreach (UInt32 id in brList)
					{
						exitsts.Add(id);
					}
				}

				// A product closes the open group and advances the panel. It then numbers itself
				// and all its module entities with the next number, and advances again. trash
				// records that the last unit was a product.
				if (fe.IsModule)
				{
					// 分離部材
					if (dividNodes.Count > 0)
					{
						foreach (ContainerNode cn in dividNodes)
						{
							moveModuleUnits.AddRange(SetNumberlingNodesForUnitRange(cn, panel.SystematicName, panel.SystematicNumber, exitsts));
						}
						dividNodes.Clear();

						// カウント＋１
						panel.Increment();
						movePipeUnits = false;
					}

					DbEntities moduleEntities = new DbEntities();
					moduleEntities.Add(fe);
					moduleEntities.Add(fe.GetModuleEntities());

					foreach (DbEntity feSubTemp in moduleEntities)
					{
						exitsts.Add(feSubTemp.ID);

						FacilityEntity fest = feSubTemp as FacilityEntity;
						if (fest == null) continue;
						ContainerNode cnSub = fest.GetContainerNode();
						if (cnSub == null) continue;
						moveModuleUnits.AddRange(SetNumberlingNodesForUnitRange(cnSub, panel.SystematicName, panel.SystematicNumber, exitsts));
					}

					// カウント＋１
					panel.Increment();
					trash = true;
				}
				else
				{
					if (IsDivideForValveJoint(cnTemp))
					{
						movePipeUnits = true;
					}

					bool mtFlag = false;
					Pipe p = fe as Pipe;
					if (p != null)
					{
						// Zero-length pipes are kept in the group without counting as a route.
						// Non-numberable pipes of real length are dropped.
						if (!IsZeroLengthPipeForValveJoint(p))
						{
							if (!YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()))
							{
								continue;
							}
							mtFlag = true;
						}
					}
					else
					{
						mtFlag = YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType());
					}

					if (dividNodes.Count > 0 && mtFlag && movePipeUnits)
					{
						// 分岐（管種類変更・線種線色変更・太さ変更）
						foreach (ContainerNode cn in dividNodes)
						{
							moveModuleUnits.AddRange(SetNumberlingNodesForUnitRange(cn, panel.SystematicName, panel.SystematicNumber, exitsts));
						}

						// When the range starts on a divider, the first group shares its number
						// with the next, so the panel does not advance. After a product, the first
						// group advances only if it holds a node that is neither notch nor chip,
						// and that clears trash.
						if (firstDivide && !(dividNodes.Count != 1 && trash))
						{
							// 始点の単位はナンバリング追加しない
							firstDivide = false;
						}
						else if (!trash)
						{
							// カウント＋１
							panel.Increment();
						}
						else
						{
							// 製品の終点は記号管異形管はカウントしない
							foreach (ContainerNode n in dividNodes)
							{
								// フレキガスケット直管が終点を飛ばさないように
								if (!n.Movement.IsNotch() && !n.Movement.IsChip())
								{
									// カウント＋１
									panel.Increment();
									trash = false;
									break;
								}
							}
						}

						dividNodes.Clear();
						movePipeUnits = false;
					}
					dividNodes.Add(cnTemp);
				}
			}

			// 最後にたまっている分
			if (dividNodes.Count > 0)
			{
				foreach (ContainerNode cn in dividNodes)
				{
					moveModuleUnits.AddRange(SetNumberlingNodesForUnitRange(cn, panel.SystematicName, panel.SystematicNumber, exitsts));
				}
			}

			GC.KeepAlive(this);
			return moveModuleUnits;
		}

		// 範囲指定（単位表記）のナンバリング　２　似た処理が異形管から継手が生えた場合にも必要
		private List<ContainerNode> SetSecondNumberingForUnitRange(List<ContainerNode> setFirstNodes)
		{
			List<ContainerNode> returnValue = new List<ContainerNode>();

			FacilityEntity fe;
			ContainerNode cn2;

			uint id;
			FacilityEntity fe2;

			ContainerNode pnt;
			Packing p;
			ContainerNode routeNode;

			// パッキンは探査対象になっていないので追加
			for (int i = 0; i < setFirstNodes.Count; i++)
			{
				cn2 = setFirstNodes[i];
				if (cn2.Movement.IsNotch())
                {
					fe = FindEntity(cn2.ID) as FacilityEntity;
					if (fe != null && !fe.IsModule)
					{
						id = uint.MaxValue;
						if (cn2.Movement.IsNotch())
						{
							//頂点の場合がある
							if (cn2.Parent != null && cn2.Parent.ID != 0 && cn2.Parent.Movement.IsRoute())
							{
								id = cn2.Parent.ID;
							}
							else
							{
								foreach (ContainerNode temp in cn2.Branches)
								{
									if (temp != null && temp.ID != 0 && temp.IsRoute())
									{
										id = temp.ID;
										break;
									}
								}
							}
							if (id > 0)
							{
								foreach (ContainerNode temp in setFirstNodes)
								{
									// IDを持っているかも・・・ＩＤがない場合もあるぽい？
									if (temp.Movement.IsRoute() && id == temp.ID)
									{
										goto OutOfLoop;
									}
								}
								continue;
							}
						}

					OutOfLoop:
						if (id > 0)
						{
							fe2 = FindEntity(id) as FacilityEntity;
							if (fe2 != null)
							{
								if (!fe2.IsModule)
								{
									// The old registration is removed before rewriting, so the
									// joint is not listed under two numbers.
									systematics.Remove(fe.get_SystematicName(panelNumberingType),
									   fe.get_SystematicNumber(panelNumberingType), fe.ID);

									YSystematics.FabricateUpdateEntities(fe, fe2.get_SystematicName(panelNumberingType),
									   fe2.get_SystematicNumber(panelNumberingType), false, false, CurrentViewport, false, fe2.get_YSystematicNumberingType(panelNumberingType));

									// 継手を登録
									if (!systematics.Add(fe, panel.IsOverlap()))
									{
										continue;
									}
									returnValue.Add(cn2);
								}

								//次の異形管とか　30002で追加
								//20155位置を変えない異型管は、ここはループさせない
								routeNode = fe2.GetContainerNode();
								// A route without a container node ends the whole pass, not just
								// this joint.
								if (routeNode == null) break;
								// The packing, if any, lies on the joint's far side as seen from
								// the route.
								pnt = cn2.GetNodeToBranchingNodeOfOtherNodeSide(routeNode);
								if (pnt != null)
								{
									p = FindEntity(pnt.ID) as Packing;
									if ((p != null) && !(p.IsModule))
									{
										//20155軸回転用
										bool inFirstNodes = false;
										foreach (ContainerNode temp in setFirstNodes)
										{
											if (pnt.ID == temp.ID)
											{
												inFirstNodes = true;
												break;
											}
										}

										if (inFirstNodes)
										{
											systematics.Remove(p.get_SystematicName(panelNumberingType),
												p.get_SystematicNumber(panelNumberingType), p.ID);

											YSystematics.FabricateUpdateEntities(p, fe.get_SystematicName(panelNumberingType), fe.get_SystematicNumber(panelNumberingType), false, false, CurrentViewport, false,
												fe.get_YSystematicNumberingType(panelNumberingType));

											// ★ここから追加するパッキンを登録★
											if (systematics.Add(p, panel.IsOverlap()))
											{
												returnValue.Add(pnt);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return returnValue;
		}

		// 範囲指定（単位表記）の節点をナンバリングする
		private List<ContainerNode> SetNumberlingNodesForUnitRange(ContainerNode addNode,
										 string systematicName,
										 short systematicNumber,
										 HashSet<uint> exists)
		{
			FacilityEntity fe = FindEntity(addNode.ID) as FacilityEntity;
			if (fe == null)
			{
				GC.KeepAlive(this);
				return new List<ContainerNode>();
			}
			// Already named: with overwrite the old registration is dropped and numbering
			// continues; without it the node is skipped.
			if (!string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
			{
				if (panel.OverWrite)
				{
					systematics.Remove(fe.get_SystematicName(panelNumberingType),
					   fe.get_SystematicNumber(panelNumberingType), fe.ID);
				}
				else
				{
					GC.KeepAlive(this);
					return new List<ContainerNode>();
				}
			}

			if (!YSystematics.CanNumberingRoute(fe, IsPipeSingleNumberingType()) &&
				!YSystematics.CanNumberingJointValveForUnit(fe))
			{
				GC.KeepAlive(this);
				return new List<ContainerNode>();
			}

			List<ContainerNode> setNumberingList = new List<ContainerNode>();
            YSystematics.FabricateUpdateEntities(fe, systematicName, systematicNumber, false, false, CurrentViewport, false,panelNumberingType);
			if (!systematics.Add(fe, panel.IsOverlap()))
			{
				GC.KeepAlive(this);
				return new List<ContainerNode>();
			}
			setNumberingList.Add(addNode);

			// モジュール内で始点終点がある物
			Pipe pp = fe as Pipe;
			if (pp != null && pp.ChainedItems[1] != null && pp.ChainedItems[2] != null)
			{
				DbEntities wes = pp.GetWedges();
				FacilityEntity fep;
				if (wes.Count > 0)
				{
					foreach (DbEntity wesTemp in wes)
					{
						exists.Add(wesTemp.ID);

						fep = wesTemp as FacilityEntity;
						if (fep == null) continue;

						if (!string.IsNullOrEmpty(fep.get_SystematicName(panelNumberingType)))
						{
							if (panel.OverWrite)
							{
								systematics.Remove(fep.get_SystematicName(panelNumberingType),
								   fep.get_SystematicNumber(panelNumberingType), fep.ID);
							}
							else
							{
								continue;
							}
						}
						// Wedge members go through the same overwrite rule. Unnamed or overwritten
						// ones get the same number as the pipe.
						DbEntities DbEnteties = YSystematics.FabricateUpdateEntities(fep, systematicName, systematicNumber, false, false, CurrentViewport, false, panelNumberingType);
						if (!systematics.Add(fep, panel.IsOverlap()))
						{
							continue;
						}

						ContainerNode cn = fep.GetContainerNode();
						if (cn == null) continue;

						setNumberingList.Add(cn);
					}
				}
			}

			GC.KeepAlive(this);
			return setNumberingList;
		}

		// 範囲指定（単位表記）のダミー選択対象を作成
		private void SetDummyEntitiesForUnitRange()
		{
			dummyEnts = new DbEntities();
			addPackings = new DbEntities();

			foreach (YSystematicPipe nSysPipe in systematics.GetAllPipes())
			{
				if (nSysPipe.IDs != null && nSysPipe.IDs.Count > 0)
				{
					foreach (var item in nSysPipe.IDs.Keys)
					{
						if (dummyEnts.Contains(item)) continue;
						FacilityEntity fe = FindEntity(item) as FacilityEntity;
						if (fe != null)
						{
							dummyEnts.Add(fe.GetBendRouteEntities());
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		// １系統に属する部材を返す
		private List<FacilityEntity> GetOneUnit(ContainerNode node, bool isSpiralDuct)
		{
			if (node == null) return null;
			if (node.NodeCount == 0) return null;

			FacilityEntity fentReveserdContainerNode = null;

			List<FacilityEntity> retFes = new List<FacilityEntity>();

			// 製品か
			if (IsModule(node))
			{
				FacilityEntity fe = FindEntity(node.ID) as FacilityEntity;
				if (fe != null)
				{
					retFes.Add(fe);
				}
				foreach(DbEntity dbEntity in fe.GetModuleEntities())
				{
					FacilityEntity _fe = dbEntity as FacilityEntity;
					if (_fe != null)
					{
						retFes.Add(_fe);
					}
				}

				GC.KeepAlive(this);
				return retFes;
			}

			// 始点終点でない物
			Dictionary<ContainerNode, bool> nodeDic = new Dictionary<ContainerNode, bool>();

			FacilityEntity feP;
			ContainerNode cn = node;

			fentReveserdContainerNode = null;
			if (node.Parent != null)
			{
				// 分離部は拾わない
				while (!IsModule(cn.Parent))
				{
					// 管は拾わない
					if (cn.Parent.Movement.IsJunction())
					{
						if (isSpiralDuct) break;

						feP = FindEntity(cn.Parent.ID) as FacilityEntity;
						if (feP is Chamber || feP != null && !feP.IsPolyHeader())
						{
							break;
						}
					}

					nodeDic[cn] = true;
					// A divider stops the climb unless it is a chip whose next step up is also a
					// divider. Then the climb continues past it, so a chip between two boundaries
					// stays in the unit above.
					if ((IsDivideUnitNode(cn, cn.Parent, out fentReveserdContainerNode) &&
						(fentReveserdContainerNode == null || !fentReveserdContainerNode.IsChip() || cn.Parent == null ||
							(cn.Parent.Parent != null && !IsDivideUnitNode(cn.Parent, cn.Parent.Parent, out fentReveserdContainerNode)))) ||
							(cn.Parent != null && nodeDic.ContainsKey(cn.Parent)))
					{
						break;
					}

					cn = cn.Parent;

					if (cn.Parent == null) break;
				}
			}
			nodeDic.Clear();

			List<ContainerNode> numberingList = new List<ContainerNode>();
			// Collects the unit downward from the top node found by the climb.
			GetNumberingNodes(cn, numberingList);

			for (int i = 0; i < numberingList.Count; i++)
			{
				if (numberingList[i].ID != 0)
				{
					FacilityEntity fe = FindEntity(numberingList[i].ID) as FacilityEntity;
					if (fe != null)
					{
						retFes.Add(fe);
					}
				}
			}

			GC.KeepAlive(this);

			return retFes;
		}

		// 単位系の分かれ目かどうか
		private bool IsDivideUnitNode(ContainerNode node, ContainerNode beforenode, out FacilityEntity fent)
		{
			fent = null;

			if (node != null && !node.Movement.IsJunction())
			{
				if (node.ID == 0)
				{
					GC.KeepAlive(this);
					return false;
				}

				FacilityEntity fe = FindEntity(node.ID) as FacilityEntity;
				fent = fe;
				if (fe == null)
				{
					GC.KeepAlive(this);
					return false;
				}

				// バーリングは分かれ目にしない
				if (fe.GetType() == typeof(Burring))
				{
					GC.KeepAlive(this);
					return false;
				}

				// 分離部材節点
				if (node.IsWedgeNode())
				{
					GC.KeepAlive(this);
					return true;
				}

				if (beforenode == null) return true;

				// 配管品ならだめ
				if (fe.IsChip())
				{
					GC.KeepAlive(this);
					return false;
				}

				FacilityEntity feBefore;
				// For a route node the connection item is read from the predecessor at its port
				// toward node. For other nodes it is read from node at its port toward the
				// predecessor.
				if (node.Movement.IsRoute())
				{
					feBefore = FindEntity(beforenode.ID) as FacilityEntity;
					if (feBefore != null)
					{
						short cnb = (short)beforenode.GetPortNo(node);
						if (feBefore.get_ChainedItem(cnb) != null && 
							(feBefore.get_ChainedItem(cnb).IsFlangeConnectType() ||
							 feBefore.get_ChainedItem(cnb).IsHousingConnectType() ||
							 feBefore.get_ChainedItem(cnb).IsConstrictionConnectType() ||
							 feBefore.get_ChainedItem(cnb).IsMechanicalGJConnectType()))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
				else
				{
					short cn = (short)node.GetPortNo(beforenode);
					if (fe.get_ChainedItem(cn) != null &&
						(fe.get_ChainedItem(cn).IsFlangeConnectType() ||
						 fe.get_ChainedItem(cn).IsHousingConnectType() ||
						 fe.get_ChainedItem(cn).IsConstrictionConnectType() ||
						 fe.get_ChainedItem(cn).IsMechanicalGJConnectType()))
					{
						GC.KeepAlive(this);
						return true;
					}
				}

				return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		// 要素を探査する
		private void GetNumberingNodes(ContainerNode startNode, List<ContainerNode> numberingList)
		{
			ContainerNode before = startNode;
			FacilityEntity fec = null;
			if (numberingList.Contains(startNode))
			{
				GC.KeepAlive(this);
			}
			else
			{
				numberingList.Add(startNode);

				ContainerNode cn;
				List<ContainerNode> otherSides = new List<ContainerNode>();
				if (startNode.Parent == null)
				{
					cn = startNode.get_Branch(0);
				}
				else
				{
					cn = startNode.GetNumberingNodeOfOtherNodeSide(startNode.Parent, otherSides);
				}
				if (cn != null)
				{
					// to cn
					while (!cn.Movement.IsJunction())
					{
						if (numberingList.Contains(cn) || IsModule(cn)) break;

						bool hitDivideUnitNode = false;
						if (IsDivideUnitNode(cn, before, out fec))
						{
							// A boundary is still taken when the list holds exactly two nodes and
							// the previous one is a chip, or when it belongs to the unit. The walk
							// ends right after adding it.
							if (!(numberingList.Count == 2 && before.Movement.IsChip()) && !IsAppendUnit(cn, fec))
							{
								break;
							}
							hitDivideUnitNode = true;
						}

						numberingList.Add(cn);

						if (hitDivideUnitNode) break;

						ContainerNode before2 = cn;

						// Moves one step along the chain. Branches off the path are queued in
						// otherSides for the loop below.
						cn = cn.GetNumberingNodeOfOtherNodeSide(before, otherSides);
						before = before2;
						if (cn == null) break;
					}
				}

				// from ps
				if (otherSides.Count > 0)
				{
					do
					{
						List<ContainerNode> nextOtherSides = new List<ContainerNode>();
						foreach (ContainerNode psNode in otherSides)
						{
							ContainerNode before2 = psNode;
							if (!numberingList.Contains(psNode) && !IsModule(psNode))
							{
								// The node is passed as its own predecessor, so the port lookups
								// in IsDivideUnitNode use the node itself.
								if (IsDivideUnitNode(psNode, psNode, out fec))
								{
									if (IsAppendUnit(psNode, fec))
									{
										numberingList.Add(psNode);
									}
								}
								else
								{
									numberingList.Add(psNode);

									// Branch 0 continues the chain. The other branches are queued
									// for the next round, which stops when a round queues nothing.
									cn = psNode.get_Branch(0);
									for (int i = 1; i < psNode.BranchNodeCount; i++)
									{
										nextOtherSides.Add(psNode.get_Branch(i));
									}

									if (cn != null)
									{
										// to cn
										while (!cn.Movement.IsJunction())
										{
											if (numberingList.Contains(cn)) break;

											if (IsModule(cn)) break;

											if (IsDivideUnitNode(cn, before2, out fec) && !IsAppendUnit(cn, fec))
											{
												break;
											}
											numberingList.Add(cn);

											ContainerNode before3 = cn;

											cn = cn.GetNumberingNodeOfOtherNodeSide(before2, nextOtherSides);
											before2 = before3;
											if (cn == null) break;
										}
									}
								}
							}
						}
						otherSides = nextOtherSides;

					} while (otherSides.Count > 0);
				}

				GC.KeepAlive(this);
			}
		}

		// 単位系の対象部材かどうか
		private bool IsAppendUnit(ContainerNode node, FacilityEntity fent)
		{
			if (fent == null)
			{
				return false;
			}

			if (node.IsWedgeNode() && !(fent.GetType() == typeof(Burring)))
			{
				GC.KeepAlive(this);
				return true;
			}

			if (node.Movement.IsNotch())
			{
				foreach (ChainedItem et in fent.ChainedItems.Dictionary.Values)
				{
					if (!et.IsFlangeConnectType() && !et.IsHousingConnectType() && !et.IsConstrictionConnectType() && !et.IsMechanicalGJConnectType())
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			else if (node.Movement.ShapeType != "S")
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				foreach (ChainedItem et in fent.ChainedItems.Dictionary.Values)
				{
					if (et.IsMechanicalGJConnectType())
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}

			return true;
		}

		// 単位表記、範囲選択に切り替えたときの処理
		private void RadioChanged(object sender, EventArgs e)
		{
			bool state = (panel2.IsUnitMode() && panel2.IsSingle());

			panel3.Enabled = state;
			panel.SelectDividePointEnabled = state;

			selectEntity.Clear();
			UpdateDummySelectEntity();
		}

		// 原点表記、単位表記に切り替えたときの処理
		private void ModeChanged(object sender, EventArgs e)
		{
			bool state = (panel2.IsUnitMode() && panel2.IsSingle());

			panel3.Enabled = state;
			panel.SelectDividePointEnabled = state;
			panel.OverlapEnabled = !panel2.IsNumberingTypSingle();
			
			panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Normal;
			if (panel2.IsNumberingTypUnit()) panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Unit;
			else if (panel2.IsNumberingTypGroup()) panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group;
			else if (panel2.IsNumberingTypSingle()) panelNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single;

			// 新規に系統を作成
			CreateSystematics(true);

			panel.SetSystematics(systematics, true);

			selectEntity.Clear();

			panel.UnitMode = panel2.IsUnitMode();

			UpdateDummySelectEntity();

			// ラバー更新
			ShowRubber();

			Invalidate();
		}

		// チェックボックスON・OFF切り替えたを認識するイベント
		private void CheckedChanged(object sender, EventArgs e)
		{
			UpdateDummySelectEntity();
		}

		// ダミー選択対象を作成
		private void SetDummyEntities()
		{
			dummyEnts = new DbEntities();
			addPackings = new DbEntities();

			Dictionary<UInt32, bool> existValveJoints = new Dictionary<UInt32, bool>();

			YFabricateNumberingPanel p = panel;
			// Starts from the joints already used in the system named on the panel, if that system
			// exists.
			if (systematics.SystematicsDic.ContainsKey(p.SystematicName))
			{
				YFabricateNumberingPanel _p = panel;
				existValveJoints = systematics.SystematicsDic[_p.SystematicName].GetAllJointsID();
			}

			// 要素ＩＤ
			List<UInt32> existIDs = new List<UInt32>();
			// existIDs gathers entities reachable from every registered pipe, keeping only those
			// that already carry a name for the current type.
			foreach (YSystematicPipe nSysPipe in systematics.GetAllPipes())
			{
				if (nSysPipe.IDs != null && nSysPipe.IDs.Count > 0)
				{
					foreach (YFabricateData nIDCollection in nSysPipe.IDs.Values)
					{
						foreach (UInt32 idTemp in nIDCollection.GetAllEntityIDs(nSysPipe.UseBeforeJoint, nSysPipe.UseNextJoint))
						{
							FacilityEntity fe = FindEntity(idTemp) as FacilityEntity;
							if (fe != null && !string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
							{
								existIDs.Add(idTemp);
							}
						}
					}
				}
			}

			List<UInt32> dummyIDs = new List<UInt32>();
			FacilityEntity facTemp;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					facTemp = selectEntity[i].Entity as FacilityEntity;
					// Selected numberable routes other than spiral ducts contribute their expanded
					// joints, chosen by the panel3 flags, and their burrings. Any other selected
					// entity is itself treated as a joint.
					if (facTemp != null && YSystematics.CanNumberingRoute(facTemp, IsPipeSingleNumberingType()))
					{
						if (facTemp.EntityType != "Facility.Pipe.SpiralDuct")
						{
							YFabricateData fd = new YFabricateData();
							fd.Set(facTemp, false);

							// 展開継手
							YFabricateNumberingPanel3 p3 = panel3;
							YFabricateNumberingPanel3 _p3 = panel3;
							dummyIDs.AddRange(fd.GetAllEntityIDs(_p3.BeforeJoint, p3.NextJoint));

							// バーリング
							DbEntities bes = GetBurrings(facTemp);
							if (bes != null && bes.Count > 0)
							{
								foreach (UInt32 dpID in bes.Keys)
								{
									dummyIDs.Add(dpID);
								}
							}
						}
					}
					else
					{
						existValveJoints[selectEntity[i].Entity.ID] = true;
					}

				}

				foreach (UInt32 uintTemp in dummyIDs)
				{
					existValveJoints[uintTemp] = true;
				}
				existIDs.AddRange(dummyIDs);

			}

			// パッキン
			DbEntities packings = base.FindEntities(typeof(Packing));
			if (packings.Count > 0)
			{
				foreach (DbEntity de in packings.Values)
				{
					Packing pac = (Packing)de;
					if (string.IsNullOrEmpty(pac.get_SystematicName(panelNumberingType)) && pac.IsPacking())
					{
						ContainerNode cn = ((FacilityEntity)pac).GetContainerNode();

						if (cn != null)
						{
							// Only packings with exactly two neighbour nodes are checked. A route
							// neighbour is stepped over to the node on its far side.
							if (cn.NodeCount == 2)
							{
								int cntPossibleItems = 0;

								for (int y = 0; y < cn.NodeCount; y++)
								{
									ContainerNode cnTemp = cn.get_Node(y);
									if (cnTemp.Movement.IsRoute())
									{
										cnTemp = cnTemp.GetNodeToBranchingNodeOfOtherNodeSide(cn);
									}

									if (cnTemp != null && cnTemp.ID != 0 && existValveJoints.ContainsKey(cnTemp.ID))
									{
										// チェックしたのは
										cntPossibleItems += 1;
									}
								}

								// Both neighbours must be known joints. For example, a packing
								// between two joints of the picked pipe qualifies, one between a
								// joint and a free pipe end does not.
								if (cntPossibleItems == 2)
								{
									// パッキン
									addPackings.Add(de);
									dummyEnts.Add(de);
								}
							}
						}
					}
				}
			}

			FacilityEntity fac;
			// ダミー化したくないもの
			foreach (UInt32 subID in existIDs)
			{
				if (!dummyEnts.Contains(subID))
				{
					fac = FindEntity(subID) as FacilityEntity;
					if (fac != null)
					{
						dummyEnts.Add(fac.GetBendRouteEntities());
					}
				}
			}

			GC.KeepAlive(this);
		}

		// 系統化
		private void CreateSystematics(bool modeChanged)
		{
            switch (panelNumberingType)
			{
				case ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group:
				case ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single:
					if (modeChanged)
					{
						if (systematics != null && systematics.NumberingType == panelNumberingType)
						{
							return;
						}
					}
					systematics = new YSystematics(panelNumberingType);
					break;
				default:
					if (modeChanged)
					{
						if (systematics != null && systematics.NumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None)
						{
							GC.KeepAlive(this);
							return;
						}
					}
					systematics = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None);
					break;
			}
			systematics.Clear();

			// Buffering wraps the load of all entities.
			BeginBufferingOfEntities();
			systematics.Add(FindEntities(), false);
			EndBufferingOfEntities();

            SystematicOrder order = null;

            // Only the first SystematicOrder entity found is used for sorting.
            DbEntities dbEntities = FindEntities(typeof(SystematicOrder));
			if (dbEntities != null && dbEntities.Count > 0)
			{
				foreach (var item in dbEntities.Values)
				{
                    order = item as SystematicOrder;
                    break;
				}
			}

			// 系統の並びに従う
			if (order != null)
			{
				string thisSingle = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single);
				string thisGroup = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group);

				order.GetOrder(ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(panelNumberingType), thisGroup, thisSingle);
				YSystematics.Sort(systematics, order.GetOrder(ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(panelNumberingType), thisGroup, thisSingle));
			}
			// 系統の並びにしたがわない
			else
			{
				// Without an order entity the default sort is applied.
				YSystematics.Sort(systematics, null);
			}

			GC.KeepAlive(this);
		}

		// 系統を更新し、データベースで認識されている配管を系統化する
		private void UpdateSystematics(YSystematics sms)
		{
			if (sms != null)
			{
				FacilityEntity fe;
				bool trash = false;

				// 系統
				foreach (YSystematic sys in sms.SystematicsDic.Values)
				{
					// A deleted system clears valve-joint entities carrying its name unless they
					// are flagged as group or single pipes. It also clears entities whose name and
					// numbering type both match the system.
					if (sys.Update && sys.DeleteFlag)
					{	
						foreach (DbEntity de in base.FindEntities())
						{
							IYFabricateListUpForValveJoint vtJoint = de as IYFabricateListUpForValveJoint;
							if (vtJoint != null && vtJoint.YSystematicNameForValveJoint == sys.Name)
							{
								FacilityEntity fe2 = de as FacilityEntity;
								if (fe2.YFablicatePipeGroup == false && fe2.YFablicatePipeSingle == false)
								{
									fe2.ClearFabricate(sys.NumberingType, true);
									continue;
								}
							}
							
							FacilityEntity feSub = de as FacilityEntity;
							if (feSub != null && !string.IsNullOrEmpty(feSub.get_SystematicName(sys.NumberingType)) &&
								feSub.get_SystematicName(sys.NumberingType) == sys.Name &&
								feSub.get_YSystematicNumberingType(sys.NumberingType) == sys.NumberingType)
							{
								feSub.ClearFabricate(sys.NumberingType, true);
							}
						}
					}

					// 管
					foreach (YSystematicPipe pp in sys.Pipes)
					{
						if (sys.Update || pp.Update)
						{
							// ID
							foreach (uint id in pp.IDs.Keys)
							{
								fe = FindEntity(id) as FacilityEntity;
								if (fe != null)
								{
									if (!pp.Delete && !sys.DeleteFlag)
									{
										// Number -1 marks a spiral-duct joint entry. Its entity
										// takes the name and the joint's own number instead of a
										// full rewrite.
										if (pp.Number != -1)
										{
											YSystematics.FabricateUpdateEntities(fe, sys.Name, pp.Number, pp.UseBeforeJoint,
											pp.UseNextJoint, CurrentViewport, false, sys.NumberingType);
											
										}
										else
										{
											// スパイラルダクトの継手の番号を設定
											YFabricateJointForSpiralDuct jSpiral = pp.Data.BeforeJoint as YFabricateJointForSpiralDuct;
											if (jSpiral != null)
											{
												fe.set_SystematicName(sys.NumberingType, sys.Name);

												short tempSystematicNumber = (short)jSpiral.SystematicNumber;
												fe.set_SystematicNumber(sys.NumberingType, tempSystematicNumber);
												fe.set_YSystematicNumberingType(sys.NumberingType, sys.NumberingType);
											}
										}
									}
									else
									{
										YSystematics.FabricateDeleteEntities(fe, sys.NumberingType);
									}

									// Only this loop sets trash. The commit and refresh below run
									// only when at least one pipe entry pointed at an existing
									// entity.
									trash = true;
								}
							}
						}
					}
				}

				// 再描画する
				if (trash)
				{
					// Commits immediately, so each panel edit becomes its own flush, which OnBack
					// can undo.
					FlushUpdateEntities();
					// 記号ナンバリングが変更された場合のパネル更新処理
					sms.Clean();

					systematics = sms;

					panel.SetSystematics(sms, true);
					UpdateDummySelectEntity();

					// ラバー
					ShowRubber();
				}
			}
		}

		#region rubber

		// ラバー表示
		private void ShowRubber()
		{
			DbEntities DbEnteties = null;

			// 一度削除
			foreach (RubberOfRouteText tempText in rubberItems)
			{
				RemoveRubberItem(tempText);
			}
			rubberItems.Clear();

			if (CurrentViewport != null)
			{
				DbEnteties = null;
				DbEnteties = FindEntities(systematics.FindEntitiesCallbackNumberinged);
				// A bend is reduced to its longest pipe, so each bend gets one label.
				YSystematics.RemoveBendRouteWithoutLongestPipe(ref DbEnteties, CurrentViewport);
				foreach (DbEntity de in DbEnteties.Values)
				{
					if (de.IsDraw(CurrentViewport))
					{
						AddRubber(de);
					}
				}

				DbEnteties = FindEntities(typeof(IYFabricateListUpForValveJoint));
				foreach (DbEntity de in DbEnteties.Values)
				{
					IYFabricateListUpForValveJoint iyVertJointValve = de as IYFabricateListUpForValveJoint;
					if (de.IsDraw(CurrentViewport) && iyVertJointValve.IsExistSystematicValue())
					{
						AddRubber(de);
					}
				}
			}
		}

		// ラバー追加
        private void AddRubber(DbEntity de)
		{
			if (de != null)
			{
				// パイプ元管用ラバー
				RubberOfRouteText rt = null;

				if (de.EntityType != "Facility.PipeBend.FlexiblePipeBend" && 
					de.EntityType != "Facility.PipeBend.FlexibleDuctBend")
				{
					if (de.GetType() == typeof(Pipe) && de.EntityType != "Facility.Pipe.FlexibleDuct")
					{
						Pipe pipe = de as Pipe;
						Point spt = pipe.StartPoint;
						Point ept = pipe.EndPoint;

						// 長さのない管、表示されない両端接続の管は除く
						if (!spt.IsNear(ept) && (pipe.IsDisplayPrimitive() || !pipe.IsBothConnect()))
						{
							rt = GetPipeRubberItem(de);
						}
					}
					else
					{
						rt = GetFacilityRubberItem(de);
					}
				}

				if (rt != null)
				{
					AddRubberItem(rt);
					rubberItems.Add(rt);
				}
			}

			GC.KeepAlive(this);
		}

		// ラバー削除
		private void DeleteRubber()
		{
			foreach (RubberOfRouteText rt in rubberItems)
			{
				RemoveRubberItem(rt);
			}
			rubberItems.Clear();

			GC.KeepAlive(this);
		}

		// パイプ用ラバー
		private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
		{
			// Labels a named pipe not hidden in the current view. Group- and Single-typed pipes
			// show only under the same panel type, and other pipes never show under those types.
			// Unit mode shows the name alone, and other modes show name-number, for example "A-3",
			// for pipes with distinct end points.
			Pipe pipe = ent as Pipe;

			// 系統番号がなかったらダメ
			if (pipe != null && !string.IsNullOrEmpty(pipe.get_SystematicName(panelNumberingType)) && CurrentViewport != null)
			{
				// 隠されているエリアにいたら拒否
				if (!pipe.ContainsHideAreas(CurrentViewport))
				{
					if (pipe.get_YSystematicNumberingType(panelNumberingType) == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group)
					{
						// 描画不能な場合はGroup（同じ部類）のみ描画OK
						if (!panel2.IsNumberingTypGroup())
						{
							GC.KeepAlive(this);
							return null;
						}
					}
					else if (pipe.get_YSystematicNumberingType(panelNumberingType) == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single)
					{
						// 描画不能な場合はSingle（同じ部類）のみ描画OK
						if (!panel2.IsNumberingTypSingle())
						{
							GC.KeepAlive(this);
							return null;
						}
					}
					else if (panel2.IsNumberingTypGroup() || panel2.IsNumberingTypSingle())
					{
						// 描画できるけど、描画不能な場合はGroup（同じ部類）のみ描画OK
						// 描画できるけど、描画不能な場合はSingle（同じ部類）のみ描画OK
						GC.KeepAlive(this);
						return null;
					}

					Point ep = pipe.StartPoint;
					Point sp = pipe.EndPoint;

					RubberOfRouteText rrt = null;

					if (panel.UnitMode)
					{
						rrt = new RubberOfRouteText(ep, sp, pipe.get_SystematicName(panelNumberingType));
					}
					else
					{
						// ３．８．０以前はどのナンバリングタイプでも表示していたので、そのように戻しておく
						if (!ep.IsNear(sp))
						{
							rrt = new RubberOfRouteText(ep, sp,
								pipe.get_SystematicName(panelNumberingType) + "-" + 
								pipe.get_SystematicNumber(panelNumberingType));
						}
					}

					if (rrt != null)
					{
						rrt.DuctMode = true;
						rrt.TargetID = ent.ID;
						rrt.DrawingTargetIDOnly = true;
						rrt.DispTriangle = true;
					}

					GC.KeepAlive(this);
					return rrt;
				}
			}

			GC.KeepAlive(this);
			return null;
		}

		// ファシリティー用ラバー
		private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
		{
			FacilityEntity fe = ent as FacilityEntity;
			if (fe != null)
			{
				if (fe.YFablicateDuctUnit) return null;

				// ナンバリングタイプを確認する
				if (fe.get_YSystematicNumberingType(panelNumberingType) == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group)
				{
					// 描画不能な場合はGroup（同じ部類）のみ描画OK
					if (!panel2.IsNumberingTypGroup())
					{
						GC.KeepAlive(this);
						return null;					
					}
				}
				else if (fe.get_YSystematicNumberingType(panelNumberingType) == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single)
				{
					// 描画不能な場合はSingle（同じ部類）のみ描画OK
					if (!panel2.IsNumberingTypSingle())
					{
						GC.KeepAlive(this);
						return null;						
					}
				}
				else if (panel2.IsNumberingTypGroup() || panel2.IsNumberingTypSingle())
				{
					// 描画できるけど、描画不能な場合はGroup（同じ部類）のみ描画OK
					// 描画できるけど、描画不能な場合はSingle（同じ部類）のみ描画OK
					GC.KeepAlive(this);
					return null;					
				}

				IYFabricateListUpForValveJoint forValveJoint = fe as IYFabricateListUpForValveJoint;
				bool blockMove = false;

				// blockMove: under Normal or Unit numbering, a valve joint is labelled from its
				// valve fields even when it has no regular system name.
				if (forValveJoint != null && forValveJoint.IsExistSystematicValue())
				{
					ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt = panelNumberingType;
					if (cnt == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Normal || cnt == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Unit)
					{
						blockMove = true;
					}
				}

				if (!blockMove && string.IsNullOrEmpty(fe.get_SystematicName(panelNumberingType)))
				{
					GC.KeepAlive(this);
					return null;
				}

				if (CurrentViewport != null && fe.ContainsHideAreas(CurrentViewport))
				{
					GC.KeepAlive(this);
					return null;
				}

				Point spt = fe.BasePoint;
				Point ept = spt;
				Point prpVec = fe.Vector;

				// Text direction is the reverse of the first item's vector. When the second item
				// is not parallel to it, the screen X axis mapped back through the viewport is
				// used instead.
				if (fe.get_ChainedItem(1) != null)
				{
					prpVec = -fe.get_ChainedItem(1).Vector;
					if (fe.get_ChainedItem(2) != null && !fe.get_ChainedItem(2).Vector.IsParallel(prpVec))
					{
						prpVec = Math.Point.XVector;
						if (CurrentViewport != null)
						{
							Math.Matrix matTemp = CurrentViewport.TransformReverseMatrix;
							prpVec *= matTemp;
						}
					}
				}

				if (spt.IsNear(ept))
				{
					Point bp = fe.GetRouteInfomationBasePoint(true);

					double ln = 500;

					if (fe.get_ChainedItem(1) != null && fe.get_ChainedItem(2) != null)
					{
						ln = (bp.Distance(fe.get_ChainedItem(2).Point) + bp.Distance(fe.get_ChainedItem(1).Point)) / 2.0;
					}

					spt = bp - prpVec * ln;
					ept = bp + prpVec * ln;
				}

				RubberOfRouteText rrt = null;

				if (fe.YFablicateSpiralDuctUnit)
				{
					// Spiral-duct units are labelled only when they have a real number (not -1)
					// and a non-zero joint number.
					if (fe.get_SystematicNumber(panelNumberingType) != -1 && fe.get_SystematicJointNumber(panelNumberingType) != 0)
					{
						rrt = new RubberOfRouteText(spt, ept,
							fe.get_SystematicName(panelNumberingType) + "-" +
							fe.get_SystematicNumber(panelNumberingType) + "-" +
							fe.get_SystematicJointNumber(panelNumberingType));
					}
					else
					{
						GC.KeepAlive(this);
						return null;
					}
				}
				else
				{
					if (blockMove)
					{
						rrt = new RubberOfRouteText(spt, ept,
							forValveJoint.YSystematicNameForValveJoint + "-" +
							forValveJoint.YSystematicNumberForValveJoint);
					}
					else
					{
						if (!fe.IsNipple() && panelNumberingType != ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single)
						{
							rrt = new RubberOfRouteText(spt, ept,
								fe.get_SystematicName(panelNumberingType));
						}
						else
						{
							if (panel.UnitMode)
							{
								rrt = new RubberOfRouteText(spt, ept,
										fe.get_SystematicName(panelNumberingType));
							}
							else
							{
								if (fe.get_SystematicNumber(panelNumberingType) != -1)
								{
									rrt = new RubberOfRouteText(spt, ept,
										fe.get_SystematicName(panelNumberingType) + "-" +
										fe.get_SystematicNumber(panelNumberingType));
								}
								else
								{
									rrt = new RubberOfRouteText(spt, ept, 
										fe.get_SystematicName(panelNumberingType));
								}
							}
						}
					}
				}

				rrt.DuctMode = true;
				rrt.TargetID = ent.ID;
				rrt.DrawingTargetIDOnly = true;
				rrt.DispTriangle = true;

				GC.KeepAlive(this);
				return rrt;
			}

			GC.KeepAlive(this);
			return null;
		}
		#endregion


		// ダミー接続できる対象を決める
		private void UpdateDummySelectEntity()
		{
			ClearDummySelectEntity();

			if (panel.UnitMode)
			{
				// どの単位でも
				if (panel2.IsArea())
				{
					SetDummyEntitiesForUnitRange();
				}
				else
				{
					SetDummyEntities();
				}
				
				AddDummySelectEntity(dummyEnts);
			}
			else
			{
				// クリア
				dummyEnts = new DbEntities();
			}
		}

		// 管に帰属してるバーリングを返す
		private DbEntities GetBurrings(FacilityEntity fent)
		{
			if (fent == null) return null;

			// 管でない場合はダメ
			if (!fent.IsPipe())
			{
				GC.KeepAlive(this);
				return null;
			}

			int loop;
			ContainerNode cn;
			DbEntity funcResult;
			FacilityEntity fe;
			DbEntities bes;
			DbEntities returnBes = new DbEntities();

			bes = fent.GetBendRouteEntities();
			if (bes == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			foreach (var item in bes.Values)
			{
				fe = item as FacilityEntity;
				if (fe != null && fe.IsPipe())
				{
					cn = fe.GetContainerNode();
					if (cn != null)
					{
						for (loop = 0; loop < cn.NodeCount; loop++)
						{
							// 分離部材節点
							if (cn.get_Node(loop).IsWedgeNode())
							{
								funcResult = FindEntity(cn.get_Node(loop).ID);
								if (funcResult != null && funcResult.GetType() == typeof(Burring))
								{
									returnBes.Add(funcResult);
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return returnBes;
		}

		// 管に帰属してる継手を返す
		private DbEntities GetFabricateJoints(FacilityEntity fent)
		{
			if (fent == null) return null;
			// 管でない場合はダメ
			if (!fent.IsPipe())
			{
				GC.KeepAlive(this);
				return null;
			}

			int loop;
			ContainerNode cn;
			DbEntity funcResult;
			FacilityEntity fe;
			DbEntities bes;
			DbEntities returnBes = new DbEntities();

			bes = fent.GetBendRouteEntities();
			if (bes == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			foreach (var item in bes.Values)
			{
				fe = item as FacilityEntity;
				if (fe != null && fe.IsPipe())
				{
					cn = fe.GetContainerNode();
					if (cn != null)
					{
						// 管から以下に伸びている継手
						for (loop = 1; loop < cn.BranchNodeCount; loop++)
						{
							// 分離部材節点
							if (cn.Branches[loop].IsWedgeNode())
							{
								funcResult = FindEntity(cn.Branches[loop].ID);
								if (funcResult != null && funcResult.GetType() != typeof(Burring))
								{
									returnBes.Add(funcResult);
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return returnBes;
		}

		// 管の端に帰属してるパッキンを返す
		private DbEntities GetPackings(FacilityEntity fent)
		{
			if (fent == null) return null;

			ContainerNode cn;

			cn = fent.GetContainerNode();
			if (cn == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			ContainerNode cnSub;
			int loop;
			DbEntity funcResult;
			Dictionary<UInt32, bool> thisSetHonbu;
			DbEntities retBes = new DbEntities();

			for (loop = 0; loop < cn.NodeCount; loop++)
			{
				cnSub = cn.get_Node(loop).GetNodeToBranchingNodeOfOtherNodeSide(cn);
				if (cnSub != null)
				{
					if (cnSub.ID == 0 || cn.get_Node(loop).ID == 0)
					{
						cnSub = cnSub.GetNodeToBranchingNodeOfOtherNodeSide(cn.get_Node(loop));
					}

					if (cnSub != null && cnSub.ID != 0)
					{
						YFabricateNumberingPanel p = panel;
						if (systematics.SystematicsDic.ContainsKey(p.SystematicName))
						{
							YFabricateNumberingPanel _p = panel;
							thisSetHonbu = systematics.SystematicsDic[_p.SystematicName].GetAllJointsID();
							if (thisSetHonbu != null)
							{
								if (thisSetHonbu.ContainsKey(cnSub.ID))
								{
									funcResult = FindEntity(cn.get_Node(loop).ID);
									if (funcResult != null && funcResult.GetType() == typeof(Packing))
									{
										retBes.Add(funcResult);
									}
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return retBes;
		}

		// 展開前のパイプを取得する
		private List<FacilityEntity> GetExpandEntities(FacilityEntity fent)
		{
			if (fent == null) return null;
			ContainerNode cn = fent.GetContainerNode();
			if (cn == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			return GetOneUnit(cn, false);
		}

		// 単位表記で単一表記のとき、既に同じ継手を選択しているかどうか
		private bool IsExistExpandEntityByUnitSingleSelect(UInt32 checkEntityID)
		{
			if (panel2 != null && panel2.IsUnitMode() && panel2.IsSingle())
			{
				if (!panel.SelectDividePoint)
				{
					GC.KeepAlive(this);
					return false;
				}

				bool returnValue = selectEntity.GetEntityIDs().Contains(checkEntityID);

				GC.KeepAlive(this);
				return returnValue;
			}
			GC.KeepAlive(this);
			return false;
		}

		// 分岐節点を裏返した場合に、重複したベンド管を、追加された管を除き除去する
		private void RemoveExpandBendRoute()
		{
			FacilityEntity fent;
			int loop;
			UInt32Collection removeUintCollection = new UInt32Collection();
			UInt32Collection expandEntities = new UInt32Collection();
			for (loop = 0; loop < selectEntity.Count; loop++)
			{
				fent = selectEntity[loop].Entity as FacilityEntity;
				if (fent != null)
				{
					DbEntities subDes = fent.GetBendRouteEntities();
					if (subDes != null)
					{
						subDes.Remove(fent.ID);
						foreach (var subLopp in subDes.Values)
						{
							if (!removeUintCollection.Contains(subLopp.ID) && !expandEntities.Contains(subLopp.ID))
							{
								expandEntities.Add(subLopp.ID);
							}

						}


						if (!removeUintCollection.Contains(fent.ID) && !(expandEntities.Contains(fent.ID)))
						{
							removeUintCollection.Add(fent.ID);
						}
					}
				}

			}
			selectEntity.Remove(expandEntities);
		}

		// 指定した要素を未ナンバリングする
		private void ClearNumber(DbEntities errorEntities)
		{
			if (errorEntities != null && errorEntities.Count > 0)
			{
				FacilityEntity fe;
				List<FacilityEntity> unitEnts;

				foreach (DbEntity de in errorEntities)
				{
					FacilityEntity fentSub = de as FacilityEntity;
					if (fentSub == null) continue;

					unitEnts = GetExpandEntities(fentSub);
					if (unitEnts == null) continue;

					// 対象を除去してクリア対象をつくる
					unitEnts.Remove(fentSub);

					ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag cnt;
					foreach (FacilityEntity ufe in unitEnts)
					{
						if (string.IsNullOrEmpty(ufe.get_SystematicName(panelNumberingType)))
						{
							continue;
						}

						// 未ナンバリング
						cnt = panelNumberingType;
						systematics.Remove(ufe.get_SystematicName(cnt), ufe.get_SystematicNumber(cnt), ufe.ID);

						ufe.ClearFabricate(panelNumberingType, true);
					}
				}
			}

			GC.KeepAlive(this);
		}

		// 製品のノードかどうか
		private bool IsModule(ContainerNode node)
		{
			DbEntity de = FindEntity(node.ID);
			int move;
			if (de != null && de.IsModule)
			{
				move = 1;
			}
			else
			{
				move = 0;
			}

			GC.KeepAlive(this);
			return Convert.ToBoolean(move);
		}
	}
}
