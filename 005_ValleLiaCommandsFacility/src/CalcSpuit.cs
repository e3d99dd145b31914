/*
 * Lets the user pick one facility entity and sends its Appellation to SimulationPanel, then ends
 * the command. OnStart locks the simulation and sets the dropper cursor, and OnEnd reverses both
 * and clears the selection. Selection is limited to facility entities, with external entities
 * allowed and group and range selection turned off.
 */
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Primitives;

namespace ValleLia.Commands.Facility {
	// 要素スポイトコマンド
	public class CalcSpuit : Commands.Command {
		SelectEntity selectEntity;
		Databases.DbEntities entities;

		public CalcSpuit() {
		}

		/// <summary>
		/// Starts from an empty selection so a previously selected entity is not taken immediately;
		/// always returns true.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			this.selectEntity = selectEntity;
			selectEntity.Clear();
			selectEntity.EnabledSelectExternal = true;
			selectEntity.EnabledSelectGroup = false;
			selectEntity.EnabledSelectRange = false;
			GC.KeepAlive(this);
			return true;
		}
		public override void OnStart() {
			OperationMessage = "名称を取得する要素を指定します。";
			SimulationPanel.SimulationLockBySpuit();
			selectEntity.CursorName = "Dropper";
			if (!ObjectStart) {
				SelectItem = selectEntity;
			}
		}
		/// <summary>
		/// Undoes each change made in OnStart, so the unlock is paired with the lock taken there.
		/// </summary>
		public override void OnEnd() {
			selectEntity.CursorName = null;
			selectEntity.Clear();
			SimulationPanel.SimulationUnlockBySpuit();
			GC.KeepAlive(this);
		}
		//モード切替
		public override void OnModeChanged() {
			selectEntity.Clear();
			GC.KeepAlive(this);
		}
		//状態
		public override void OnEnter() {
			CommandEnd();
		}
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status) {
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		public override void OnBack() {
		}
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status) {
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		//オブジェクトの選択
		public override bool OnSelectingEntity(Databases.DbEntity entity) {
			// Filters candidates so only facility entities can enter the selection that
			// OnSelectChangedEntity reads.
			return entity is FacilityEntity;
		}
		public override void OnSelectChangedEntity() {
			// Acts only when exactly one entity is selected and takes the first item of the first
			// non-empty list. If that item is not a facility entity, the command stays active.
			if (selectEntity.TotalCount == 1) {
				foreach (List<SelectedEntity> items in selectEntity.TotalItems) {
					if (items.Count != 0) {
						if (items[0].Entity is FacilityEntity selectedEntity) {
							SimulationPanel.SimulationSetSpuitData(selectedEntity.Appellation);
							CommandEnd();
							GC.KeepAlive(this);
							return;
						}
					}
				}
			}
		}
	}
}
