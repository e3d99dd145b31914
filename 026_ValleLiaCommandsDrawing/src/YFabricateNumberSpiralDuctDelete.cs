/*
 * A command that deletes fabrication numbering from spiral-duct units and shows each numbered
 * duct's system label as rubber text while it runs. OnStart builds the labels through ShowRubber,
 * and the rubberItems list tracks every label added to the view. OnEnter takes the selection and
 * follows each entity's bend route. Through a freshly built system table it adds the before and
 * next joints (and their over joints) that share the duct's system name, subcode and number, then
 * clears fabrication data on all of them and drops their labels. OnBack undoes the last flush and
 * rebuilds the labels.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Entities.Facility.YFabricateData;
namespace ValleLia.Commands.Drawing
{
	public class YFabricateNumberSpiralDuctDelete : Command
	{
		/// <summary>
		/// Selection handed in at initialize and bound as SelectItem in OnStart; it is cleared
		/// after each Enter pass, on end and on mode change.
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// Labels currently added to the view; RemoveRubber finds entries here by TargetID, so this
		/// list must stay in step with the base rubber items.
		/// </summary>
		private List<RubberOfRouteText> rubberItems;

		public YFabricateNumberSpiralDuctDelete()
		{
		}

		/// <summary>
		/// Enabled when nothing is selected, so the user can pick inside the command, or when at
		/// least one selected entity passes IsNumberingEnable; the scan stops at the first match,
		/// e.g. with three selected and the second qualifying, only two are checked.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				int entityIndex = 0;
				while (entityIndex < selectEntity.Count)
				{
					if (YFabricateNumberSpiralDuctDelete.IsNumberingEnable(selectEntity[entityIndex].Entity))
					{
						status.Enabled = true;
						break;
					}
					else
					{
						entityIndex++;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		/// <summary>
		/// ObjectStart records a pre-selected launch; OnEnter uses it to end the command after one
		/// pass instead of waiting for more picks.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			ObjectStart = selectEntity.Count > 0;
			EnterByObjectStart = false;
			this.selectEntity = selectEntity;
			rubberItems = new List<RubberOfRouteText>();
			return true;
		}

		/// <summary>
		/// コマンドを起動した直後に呼ばれます(最初的1回呼ばれる 再起動では呼ばれない)
		/// </summary>
		public override void OnStart()
		{
			base.OperationMessage = "加工情報を削除する管を指定します";
			base.SelectItem = selectEntity;
			this.ShowRubber();
		}

		/// <summary>
		/// Labels are removed before the selection is cleared.
		/// </summary>
		public override void OnEnd()
		{
			this.DeleteRubber();
			this.selectEntity.Clear();
			System.GC.KeepAlive(this);
		}

		public override void OnModeChanged()
		{
			this.selectEntity.Clear();
			System.GC.KeepAlive(this);
		}
    //========================================
    // 【メソッド名】 OnEnter
    // 
    // 【処理概要】 コマンド実行開始時に行われる処理を記述します。
    // 
    // 【引数】  なし
    // 
    // 【戻り値】  なし
    //========================================
    public override void OnEnter()
		{
			// Enter with an empty selection simply ends the command.
			if (this.selectEntity.Count > 0)
			{
				// The system table is built from every entity in the drawing on each Enter, so it
				// reflects fabrication deletions flushed by earlier passes.
				YSystematics systematics = this.CreateSystematicsForSpiralDuct();
				ValleLia.Databases.DbEntities entities = this.selectEntity.GetEntities();
				// Gathered IDs serve two roles: entities already covered by an earlier bend route
				// are skipped, and the joint IDs collected here are added to the deletion set
				// afterwards.
				System.Collections.Generic.List<uint> uInts = new System.Collections.Generic.List<uint>();
				foreach (ValleLia.Databases.DbEntity value in entities.Values)
				{
					if (uInts.Contains(value.ID))
					{
						continue;
					}
					FacilityEntity facilityEntity = value as FacilityEntity;
					if (facilityEntity == null)
					{
						continue;
					}
					// All route IDs are recorded up front, so another selected member of the same
					// route does not repeat this work.
					List<uint> bendRouteIDs = facilityEntity.GetBendRouteIDs();
					uInts.AddRange(bendRouteIDs);
					List<uint>.Enumerator enumerator = bendRouteIDs.GetEnumerator();
					while (enumerator.MoveNext())
					{
						uint current = enumerator.Current;
						FacilityEntity facilityEntity1 = base.FindEntity(current) as FacilityEntity;
						// Only spiral or flexible duct members of the route are looked up in the
						// system table.
						if (facilityEntity1 == null || !facilityEntity1.IsSpiralDuct() && !facilityEntity1.IsFlexibleDuct())
						{
							continue;
						}
            int systematicNumber = facilityEntity1.get_SystematicNumber(NumberingTypeFlag.WithCount);
            // The lookup is keyed by system name with subcode and by system number; a null result
            // or a missing ID means the duct is not in the computed system, so nothing is gathered
            // for it.
            YSystematicPipe systematic = systematics[facilityEntity1.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount), systematicNumber];
						if (systematic == null || !systematic.IDs.ContainsKey(facilityEntity1.ID))
						{
							continue;
						}
						FacilityEntity facilityEntity2;
						// A before joint is included only when its system name, subcode and number
						// match the duct's, which keeps joints numbered under another system
						// intact.
						if (systematic.IDs[facilityEntity1.ID].BeforeJoint != null)
						{
							//急侵入管の場合、前継手を削除対象に含める
							facilityEntity2 = base.FindEntity(systematic.IDs[facilityEntity1.ID].BeforeJoint.ID) as FacilityEntity;
              if (facilityEntity2 != null && 
                  facilityEntity2.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) && 
                  facilityEntity2.get_SystematicNumber(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNumber(NumberingTypeFlag.WithCount))
              {
                uInts.Add(systematic.IDs[facilityEntity1.ID].BeforeJoint.ID);
                //Ｔ分岐から分岐されている急侵入管付いている場合、急侵入管に付いている継手も削除対象に含める
                if (systematic.IDs[facilityEntity1.ID].BeforeJoint.OverJoints != null)
                {
                  foreach (YFabricateJoint overJoint in systematic.IDs[facilityEntity1.ID].BeforeJoint.OverJoints)
                  {
                    FacilityEntity facilityEntity3 = base.FindEntity(overJoint.ID) as FacilityEntity;
                    if (facilityEntity3 != null && facilityEntity3.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) && facilityEntity3.get_SystematicNumber(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNumber(NumberingTypeFlag.WithCount))
                    {
                      uInts.Add(overJoint.ID);
                    }
                  }
                }
              }
						}
            // Without a next joint the loop moves on to the next route member.
            if (systematic.IDs[facilityEntity1.ID].NextJoint == null)
            {
              continue;
            }
            facilityEntity2 = base.FindEntity(systematic.IDs[facilityEntity1.ID].NextJoint.ID) as FacilityEntity;
						// The next joint and its over joints follow the same matching rule as the
						// before joint.
						if (facilityEntity2 != null && facilityEntity2.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) && facilityEntity2.get_SystematicNumber(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNumber(NumberingTypeFlag.WithCount))
						{
							uInts.Add(systematic.IDs[facilityEntity1.ID].NextJoint.ID);
							//Ｔ分岐から分岐されている急侵入管付いている場合、急侵入管に付いている継手も削除対象に含める
							if (systematic.IDs[facilityEntity1.ID].NextJoint.OverJoints != null)
							{
								foreach (YFabricateJoint overJoint in systematic.IDs[facilityEntity1.ID].NextJoint.OverJoints)
								{
									FacilityEntity facilityEntity3 = base.FindEntity(overJoint.ID) as FacilityEntity;
									if (facilityEntity3 != null && facilityEntity3.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNameAndSubCode(NumberingTypeFlag.WithCount) && facilityEntity3.get_SystematicNumber(NumberingTypeFlag.WithCount) == facilityEntity1.get_SystematicNumber(NumberingTypeFlag.WithCount))
									{
										uInts.Add(overJoint.ID);
									}
								}
							}
						}
					}
				}
				// Gathered IDs are merged into the deletion set when they are not already present
				// and still exist in the drawing; a duplicate ID is skipped on its second visit
				// because the first visit already added it.
				List<uint>.Enumerator enumerator2 = uInts.GetEnumerator();
				while (enumerator2.MoveNext())
				{
					uint jointId = enumerator2.Current;
					if (entities.Contains(jointId))
					{
						continue;
					}
					DbEntity dbEntity = base.FindEntity(jointId);
					if (dbEntity == null)
					{
						continue;
					}
					entities.Add(dbEntity);
				}

        foreach (DbEntity value2 in entities.Values)
        {
          // Duct-unit entities are skipped here, matching their exclusion in IsNumberingEnable.
          if (!(value2 is FacilityEntity facilityEntity4) || facilityEntity4.YFablicateDuctUnit)
          {
            continue;
          }
          facilityEntity4.ClearFabricate();
          RemoveRubber(facilityEntity4.ID);
          // ShowRubber labels flexible-duct bend route entities under their own IDs, so those
          // labels are dropped as well.
          if (facilityEntity4.IsFlexibleDuct())
          {
            DbEntities bendRouteEntities = facilityEntity4.GetBendRouteEntities();
            if (bendRouteEntities != null && bendRouteEntities.Count > 0)
            {
              foreach (DbEntity value3 in bendRouteEntities.Values)
              {
                RemoveRubber(value3.ID);
              }
            }
          }
        }
				// All clearings are committed in one flush; OnBack relies on FlushCount to decide
				// between undo and exiting.
				base.FlushUpdateEntities();
				this.selectEntity.Clear();
				// After a normal launch the selection is cleared and the command stays active for
				// another pick.
				if (base.ObjectStart)
				{
					base.CommandEnd();
				}
			}
			else
			{
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// When at least one flush happened, the last one is undone and the labels are rebuilt to
		/// show the restored numbering; otherwise the command ends and the previous selection is
		/// restored.
		/// </summary>
		public override void OnBack()
		{
			if (base.FlushCount > 0)
			{
				base.Undo();
				this.ShowRubber();
			}
			else
			{
				base.ReSelectOnEnd = true;
				base.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// The pick filter applies the same rule as the command status check.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			bool isEnabled = YFabricateNumberSpiralDuctDelete.IsNumberingEnable(entity);
			System.GC.KeepAlive(this);
			return isEnabled;
		}

		/// <summary>
		/// True only for a facility entity that is not a duct unit, is a spiral-duct unit and has
		/// fabrication data; a non-facility or null entity fails the cast and returns false.
		/// </summary>
		private static bool IsNumberingEnable(ValleLia.Databases.DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null)
			{
				if (facilityEntity.YFablicateDuctUnit)
				{
					return false;
				}
				if (!facilityEntity.YFablicateSpiralDuctUnit)
				{
					return false;
				}
				if (facilityEntity.HaveFabricateData())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Rebuilds all labels from scratch. Old ones are removed and the list emptied first. With
		/// no current viewport the method stops there and leaves no labels.
		/// </summary>
		private void ShowRubber()
		{
			List<RubberOfRouteText> yRubberOfRouteTexts = this.rubberItems;
			if (yRubberOfRouteTexts != null)
			{
				List<RubberOfRouteText>.Enumerator enumerator = yRubberOfRouteTexts.GetEnumerator();
				while (enumerator.MoveNext())
				{
					RubberOfRouteText current = enumerator.Current;
					base.RemoveRubberItem(current);
				}
				this.rubberItems.Clear();
				if (base.CurrentViewport == null)
				{
					return;
				}
				ValleLia.Databases.DbEntities databaseEntity = base.FindEntities(new ValleLia.Databases.FindEntitiesCallback(this.FindEntitiesCallbackNumberinged));
				// The candidate set is passed by reference together with the viewport, so it may
				// be replaced before labelling.
				YSystematics.RemoveBendRouteWithoutLongestPipe(ref databaseEntity, base.CurrentViewport);
				foreach (ValleLia.Databases.DbEntity value in databaseEntity.Values)
				{
					// Entities not drawn in the current viewport get no label.
					if (!value.IsDraw(base.CurrentViewport))
					{
						continue;
					}
					this.AddRubber(value);
				}
			}
		}

		/// <summary>
		/// Flexible-duct bends get no label. Entities whose runtime type is exactly Pipe are
		/// labelled only when not zero length and either displayed as a primitive or not connected
		/// at both ends; all other types go through GetFacilityRubberItem.
		/// </summary>
		private void AddRubber(ValleLia.Databases.DbEntity ent)
		{
			RubberOfRouteText pipeRubberItem = null;
			if (ent != null)
			{
				if (ent.EntityType == "Facility.PipeBend.FlexibleDuctBend")
				{
					System.GC.KeepAlive(this);
					return;
				}
				else
				{
					if (ent.GetType() != typeof(Pipe))
					{
						pipeRubberItem = this.GetFacilityRubberItem(ent);
					}
					else
					{
            Pipe pipe = ent as Pipe;
						if (pipe == null || !pipe.StartPoint.IsNear(pipe.EndPoint) && (pipe.IsDisplayPrimitive() || !pipe.IsBothConnect()))
						{
							pipeRubberItem = this.GetPipeRubberItem(ent);
						}
					}
					if (pipeRubberItem != null)
					{
						base.AddRubberItem(pipeRubberItem);
						this.rubberItems.Add(pipeRubberItem);
					}
					System.GC.KeepAlive(this);
					return;
				}
			}
		}

		/// <summary>
		/// Same removal as the first half of ShowRubber, without rebuilding.
		/// </summary>
		private void DeleteRubber()
		{
			List<RubberOfRouteText> yRubberOfRouteTexts = this.rubberItems;
			if (yRubberOfRouteTexts != null)
			{
				List<RubberOfRouteText>.Enumerator enumerator = yRubberOfRouteTexts.GetEnumerator();
				while (enumerator.MoveNext())
				{
					RubberOfRouteText current = enumerator.Current;
					base.RemoveRubberItem(current);
				}
				this.rubberItems.Clear();
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// A zero ID is ignored. Matching labels are collected first and removed afterwards,
		/// because removing from a List while enumerating it makes the enumerator throw.
		/// </summary>
		private void RemoveRubber(uint removeID)
		{
			if (removeID != 0 && this.rubberItems != null)
			{
				List<RubberOfRouteText> yRubberOfRouteTexts = new List<RubberOfRouteText>();
				List<RubberOfRouteText>.Enumerator enumerator = this.rubberItems.GetEnumerator();
				while (enumerator.MoveNext())
				{
					RubberOfRouteText current = enumerator.Current;
					if (current.TargetID != removeID)
					{
						continue;
					}
					base.RemoveRubberItem(current);
					yRubberOfRouteTexts.Add(current);
				}
				List<RubberOfRouteText>.Enumerator enumerator1 = yRubberOfRouteTexts.GetEnumerator();
				while (enumerator1.MoveNext())
				{
					RubberOfRouteText yRubberOfRouteText = enumerator1.Current;
					this.rubberItems.Remove(yRubberOfRouteText);
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns null when the pipe has no system name, lies in a hidden area or has zero length.
		/// Otherwise the label spans the pipe and reads name-with-subcode, a dash and the system
		/// number, e.g. "SA1" and 3 give "SA1-3".
		/// </summary>
		private RubberOfRouteText GetPipeRubberItem(ValleLia.Databases.DbEntity ent)
		{
			Pipe pipe = ent as Pipe;
			if (pipe != null && !string.IsNullOrEmpty(pipe.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount)) && !pipe.ContainsHideAreas(base.CurrentViewport))
			{
				ValleLia.Math.Point startPoint = pipe.StartPoint;
				ValleLia.Math.Point endPoint = pipe.EndPoint;
				if (startPoint.IsNear(endPoint))
				{
					System.GC.KeepAlive(this);
					return null;
				}
				else
				{
					string str = "-";
					RubberOfRouteText yRubberOfRouteText = new RubberOfRouteText(startPoint, endPoint, string.Concat(string.Concat(pipe.get_SystematicNameAndSubCode(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount), str), pipe.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount)));
					yRubberOfRouteText.OffsetY = 0;
					yRubberOfRouteText.DuctMode = true;
					yRubberOfRouteText.TargetID = ent.ID;
					yRubberOfRouteText.DispTriangle = true;
					yRubberOfRouteText.DrawingTargetIDOnly = true;
					System.GC.KeepAlive(this);
					return yRubberOfRouteText;
				}
			}
			else
			{
				System.GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// Returns null for duct units, entities without a system name or entities in a hidden area
		/// of the current viewport.
		/// </summary>
		private RubberOfRouteText GetFacilityRubberItem(ValleLia.Databases.DbEntity ent)
		{
			FacilityEntity facilityEntity = ent as FacilityEntity;
			if (facilityEntity != null && !facilityEntity.YFablicateDuctUnit && !string.IsNullOrEmpty(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount)))
			{
				if (base.CurrentViewport != null && facilityEntity.ContainsHideAreas(base.CurrentViewport))
				{
					System.GC.KeepAlive(this);
					return null;
				}
				else
				{
					ValleLia.Math.Point point = facilityEntity.BasePoint;
					ValleLia.Math.Point basePoint = facilityEntity.BasePoint;
					// The label runs along the entity vector by default. With a first chained item
					// it runs opposite that item's vector. If a second chained item is not
					// parallel to it, the label uses the X axis mapped through the viewport's
					// reverse matrix, so it lies along the view's horizontal.
					ValleLia.Math.Point vector = facilityEntity.Vector;
					if (facilityEntity.get_ChainedItem(1) != null)
					{
						vector = -facilityEntity.get_ChainedItem(1).Vector;
						if (facilityEntity.get_ChainedItem(2) != null && !facilityEntity.get_ChainedItem(2).Vector.IsParallel(vector))
						{
							vector = ValleLia.Math.Point.XVector;
							if (base.CurrentViewport != null)
							{
								ValleLia.Math.Matrix transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
								vector *= transformReverseMatrix;
							}
						}
					}
					// Both ends start at BasePoint, so this branch places them around the
					// route-information base point, half the spread on each side along the chosen
					// direction.
					if (point.IsNear(basePoint))
					{
						ValleLia.Math.Point routeInfomationBasePoint = facilityEntity.GetRouteInfomationBasePoint(true);
						double halfSpread = 500;
						if (facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(2) != null)
						{
							ValleLia.Math.Point chainedPoint2 = facilityEntity.get_ChainedItem(2).Point;
							ValleLia.Math.Point chainedPoint1 = facilityEntity.get_ChainedItem(1).Point;
							// Half the summed distances to both chained points; e.g. distances 300
							// and 700 give 500, so the ends sit 500 before and after the base
							// point. Without both chained items the default is also 500.
							halfSpread = ((routeInfomationBasePoint.Distance(chainedPoint1) + routeInfomationBasePoint.Distance(chainedPoint2)) * 0.5);
						}
						ValleLia.Math.Point point1 = vector * halfSpread;
						point = routeInfomationBasePoint - point1;
						point1 = vector * halfSpread;
						basePoint = routeInfomationBasePoint + point1;
					}
          string str = "-";
          string text = string.Concat(string.Concat(facilityEntity.get_SystematicNameAndSubCode(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount), str), facilityEntity.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount));
          // Without a subcode the joint number is appended, e.g. "SA-3" becomes "SA-3-2" for joint
          // 2.
          if (string.IsNullOrEmpty(facilityEntity.get_SystematicSubCode(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount)))
					{
						string str1 = "-";
						text = string.Concat(text, string.Concat(str1, facilityEntity.get_SystematicJointNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount)));
					}
					RubberOfRouteText yRubberOfRouteText = new RubberOfRouteText(point, basePoint, text);
					yRubberOfRouteText.DuctMode = true;
					yRubberOfRouteText.TargetID = ent.ID;
					yRubberOfRouteText.DispTriangle = true;
					yRubberOfRouteText.DrawingTargetIDOnly = true;
					System.GC.KeepAlive(this);
					return yRubberOfRouteText;
				}
			}
			else
			{
				System.GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// Candidates for labels use the IsNumberingEnable rules, except that a system name is
		/// required instead of fabrication data.
		/// </summary>
		private bool FindEntitiesCallbackNumberinged(ValleLia.Databases.DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null && !facilityEntity.YFablicateDuctUnit && facilityEntity.YFablicateSpiralDuctUnit && !string.IsNullOrEmpty(facilityEntity.get_SystematicName(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.WithCount)))
			{
				System.GC.KeepAlive(this);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 継手削除用の急速挿入管配管計算書を作成しす。
		/// </summary>
		/// <returns>急速挿入管配管計算書</returns>
		private YSystematics CreateSystematicsForSpiralDuct()
		{
			// Entities are read while buffering is active, and the table is sorted before use by
			// OnEnter.
			YSystematics yHelmPipeSystematics = new YSystematics(true);
			base.BeginBufferingOfEntities();
			yHelmPipeSystematics.Add(base.FindEntities(), false);
			base.EndBufferingOfEntities();
			YSystematics.Sort(yHelmPipeSystematics, null);
			System.GC.KeepAlive(this);
			return yHelmPipeSystematics;
		}
	}
}
