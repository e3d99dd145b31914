/*
 * Edits one smoke exhaust area's list of related area IDs, either the adjacent list or the
 * synchronous list depending on the mode. OnInitialize reads the mode, the edited area ID and the
 * drop-down bounds from the command arguments, and OnStart loads the working area setting and
 * opens the drop-down. When the drop-down closes, the edited setting is written back to the
 * document entity if it changed, and container volumes and static pressure are recalculated. A
 * dropper request starts a spuit: OnSpuitingEntity filters the candidate diffusers, and
 * OnSpuitedEntity or OnCancelSpuitEntity reopens the drop-down. The command ends once the
 * drop-down closes with no spuit active.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using static ValleLia.Application;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 排煙口のRelatedArea設定のエディットコマンド。
	/// </summary>
	public class SmokeExhaustAreaRelatedAreaEdit : Command
	{
		//================================================================
		// Fields.
		//================================================================
		CommandMode commandMode;
		SelectEntity cmdSelectEntity;
		/// <summary>
		/// ID of the area whose related list is edited; stays 0 when args has fewer than two
		/// elements.
		/// </summary>
		uint cmdSelectedAreaId;
		/// <summary>
		/// Bounds handed to CalcBounds for each drop-down; left empty when args[2] is absent.
		/// </summary>
		System.Drawing.Rectangle cmdDropDownBounds;

		/// <summary>
		/// Working copy of the setting, replaced by the drop-down's updated copy each time it
		/// closes and compared with the stored entity before writing.
		/// </summary>
		ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting;
		/// <summary>
		/// Row of the related list that a spuited area ID replaces; an index at or past the list
		/// count appends instead.
		/// </summary>
		int selectedRelatedAreaIndexForSpuit;

		//================================================================
		// Constructors.
		//================================================================
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public SmokeExhaustAreaRelatedAreaEdit()
		{
			// ドローコントロールのフォーカスさせない。
			NotFocusToDrawingPanel = true;
		}

		//================================================================
		// Methods.
		//================================================================
		/// <summary>
		/// コマンド初期化。
		/// </summary>
		/// <param name="cmd">コマンド。</param>
		/// <param name="args">引数。</param>
		/// <param name="selectEntity">選択状態の情報。</param>
		/// <returns>操作成否。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The mode is read from cmd[3], so at least four elements are required.
			if(cmd.Length <= 3) return false;

			this.commandMode = StringConvert.ToEnum<SmokeExhaustAreaRelatedAreaEdit.CommandMode>(cmd[3]);
			// Rejecting Unknown here means later methods only see Adjacent or Synchronous.
			if(commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Unknown) return false;

			// 引数(セレクト情報)取得。
			if(args.Length >= 2)
			{
				this.cmdSelectedAreaId = StringConvert.ToUInt32(args[1]);
			}

			// 引数(ドロップダウン配置)取得。
			if(args.Length >= 3)
			{
				// Expects "x,y,width,height", e.g. "10,20,200,150" gives X=10, Y=20, Width=200,
				// Height=150.
				int[] dropDownBoundsArray = StringConvert.SplitToInt32(args[2], ',');
				this.cmdDropDownBounds.X = dropDownBoundsArray[0];
				this.cmdDropDownBounds.Y = dropDownBoundsArray[1];
				this.cmdDropDownBounds.Width = dropDownBoundsArray[2];
				this.cmdDropDownBounds.Height = dropDownBoundsArray[3];
			}
 
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// コマンド開始。
		/// </summary>
		public override void OnStart()
		{
			// Reuses the document's setting entity or creates one when none exists.
			ValleLia.Entities.Facility.SmokeExhaustAreaSetting cad = this.FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
			if(cad == null) cad = this.CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;

			// With no setting the command ends without showing the drop-down.
			this.smokeExhaustAreaSetting = cad.Get();
			if(this.smokeExhaustAreaSetting == null)
			{
				this.CommandEnd();
				return;
			}

			// RelatedArea設定 >>
			this.RelatedAreaEdit(0);
		}
		/// <summary>
		/// コマンド終了時処理。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// 選択操作にエンティティを含められるか判定する。
		/// </summary>
		/// <param name="key">スポイトのキー。nullは全てのスポイト。</param>
		/// <param name="entity">エンティティ。</param>
		/// <returns>判定結果。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			// 排煙エリアが有効な排煙口のみ。
			ValleLia.Entities.Facility.FacilityEntity facilityEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
			// Only facility entities can be picked.
			if(facilityEntity == null) return false;

			ValleLia.Entities.ISmokeExhaustDiffuser diffuser = facilityEntity as ValleLia.Entities.ISmokeExhaustDiffuser;
			// Diffusers without an enabled smoke exhaust area fall through to the final false.
			if(diffuser != null && diffuser.IsEnabledSmokeExhaustArea)
			{
				// The diffuser must lie on the same base floor as the edited area.
				if(facilityEntity.BaseFloorName != this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId).BaseFloorName)
				{
					GC.KeepAlive(this);
					return false;
				}

				// 排煙口IDが未設定のものは除外。
				if(diffuser.SmokeExhaustAreaID == 0)
				{
					GC.KeepAlive(this);
					return false;
				}

				uint selectedAreaId = this.cmdSelectedAreaId;
				// An area cannot be related to itself.
				if(diffuser.SmokeExhaustAreaID == selectedAreaId)
				{
					return false;
				}

				ValleLia.Tools.SmokeExhaustArea selectedArea = this.smokeExhaustAreaSetting.get_Area(selectedAreaId);
				// IDs already in the current mode's list are rejected so picks add no duplicates;
				// e.g. editing area 5 with adjacent [3,7], diffusers in areas 5 or 7 are rejected
				// and one in area 9 is accepted.
				if (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
				{
					if(selectedArea.SynchronousAreaIDs.Contains(diffuser.SmokeExhaustAreaID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else
				{
					if(selectedArea.AdjacentAreaIDs.Contains(diffuser.SmokeExhaustAreaID))
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				return true;
			}

			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// エンティティの選択操作完了時の処理を行う。
		/// </summary>
		/// <param name="key">スポイトのキー。nullは全てのスポイト。</param>
		/// <param name="entity">エンティティ。</param>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			// The cast relies on OnSpuitingEntity having accepted only diffusers.
			ValleLia.Entities.ISmokeExhaustDiffuser diffuser = (ValleLia.Entities.ISmokeExhaustDiffuser)entity;

			// 代入。
			ValleLia.Tools.SmokeExhaustArea selectedArea = this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId);
			// Copies the current mode's list so it can be edited and passed whole to the setter.
			List<uint> newAreaIds = new List<uint>();
			if (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
			{
				newAreaIds.AddRange(selectedArea.SynchronousAreaIDs);
			}
			else
			{
				newAreaIds.AddRange(selectedArea.AdjacentAreaIDs);
			}
			// E.g. list [3,7] with picked area 9: index 1 gives [3,9], index 2 gives [3,7,9].
			if(this.selectedRelatedAreaIndexForSpuit < newAreaIds.Count)
			{
				newAreaIds[this.selectedRelatedAreaIndexForSpuit] = diffuser.SmokeExhaustAreaID;
			}
			else
			{
				newAreaIds.Add(diffuser.SmokeExhaustAreaID);
			}

			if (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous)
			{
				selectedArea.SetSynchronousAreas(newAreaIds);
			}
			else
			{
				selectedArea.SetAdjacentAreas(newAreaIds);
			}

			// Reopens the drop-down focused on the picked area; its close runs the save logic
			// again.
			this.RelatedAreaEdit(diffuser.SmokeExhaustAreaID);

			GC.KeepAlive(this);
		}
		/// <summary>
		/// エンティティの選択操作のキャンセル時の処理を行う。
		/// </summary>
		/// <param name="key">スポイトのキー。nullは全てのスポイト。</param>
		public override void OnCancelSpuitEntity(string key)
		{
			// ドロップダウン表示。
			ValleLia.Tools.SmokeExhaustArea selectedArea = this.smokeExhaustAreaSetting.get_Area(this.cmdSelectedAreaId);
			// Only read here, so the list is used without copying.
			List<uint> newAreaIds = (this.commandMode == SmokeExhaustAreaRelatedAreaEdit.CommandMode.Synchronous) ? selectedArea.SynchronousAreaIDs : selectedArea.AdjacentAreaIDs;
			int index = this.selectedRelatedAreaIndexForSpuit;
			// An index past the list, such as a new-entry row, reopens with no focused area.
			if(index < newAreaIds.Count)
			{
				this.RelatedAreaEdit(newAreaIds[index]);
			}
			else
			{
				this.RelatedAreaEdit(0);
			}
		}

		/// <summary>
		/// RelatedAreaドロップダウン表示。
		/// </summary>
		/// <param name="selectedRelatedAreaId">選択時にフォーカスするエリアの外部ID。</param>
		/// <returns>操作成否。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool RelatedAreaEdit(uint selectedRelatedAreaId)
		{
			// A new drop-down is built on each call from the current working setting, so spuited
			// changes are shown.
			SmokeExhaustAreaRelatedAreaEditDropDown select = new SmokeExhaustAreaRelatedAreaEditDropDown(this.commandMode, this.smokeExhaustAreaSetting, this.Document, this.cmdSelectedAreaId, selectedRelatedAreaId);
			select.CalcBounds(this.cmdDropDownBounds);
			// The close handler carries the rest of the command.
			select.DropDownClosed += new EventHandler(this.RelatedAreaEdit_DropDownClosed);
			select.Show(this.SmokeExhaustAreaPanel);

			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// RelatedArea設定のドロップダウンがクローズした。
		/// </summary>
		/// <param name="sender">センダー。</param>
		/// <param name="e">イベントオブジェクト。</param>
		void RelatedAreaEdit_DropDownClosed(object sender, EventArgs e)
		{
			SmokeExhaustAreaRelatedAreaEditDropDown dropDown = sender as SmokeExhaustAreaRelatedAreaEditDropDown;
			if(dropDown != null)
			{
				// The edited setting is taken whatever button closed the drop-down.
				this.smokeExhaustAreaSetting = dropDown.GetUpdateSmokeExhaustAreaSetting();

				// エリア選択指示の場合。
				uint selectedRelatedAreaId = 0;
				// Retry means the user chose an area to select; its ID is shown after the command
				// ends.
				if(dropDown.DialogResult == DialogResult.Retry)
				{
					selectedRelatedAreaId = dropDown.SelectedAdjacentAreaID;
				}
				// スポイト指示の場合。
				else if(dropDown.DialogResult == DialogResult.Abort)
				{
					// Abort means dropper: the row index is kept for OnSpuitedEntity, and the
					// started spuit keeps IsSpuiting true so the command stays alive.
					this.selectedRelatedAreaIndexForSpuit = dropDown.SelectedAdjacentAreaIndex;
					string key = "Dropper";
					StartSpuit(key, "エリアを取得する排煙口を選択してください。", key, true);
				}



				// 更新。 >>
				ValleLia.Entities.Facility.SmokeExhaustAreaSetting setting = this.FindEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
				if(setting == null) setting = this.CreateEntity(typeof(ValleLia.Entities.Facility.SmokeExhaustAreaSetting)) as ValleLia.Entities.Facility.SmokeExhaustAreaSetting;
				// An unchanged setting cancels pending updates; otherwise the entity is set,
				// containers are recalculated, updates are flushed, and static pressure is
				// computed last.
				if(this.smokeExhaustAreaSetting.IsEquals(setting.Get()))
				{
					this.CancelUpdateEntities();
				}
				else
				{
					// 更新。
					setting.Set(this.smokeExhaustAreaSetting);

					// BaseContainer再計算。
					foreach(ValleLia.Entities.Facility.Container baseContainer in this.get_Entities(typeof(ValleLia.Entities.Facility.Container)))
					{
						// Containers without nodes are skipped.
						if(baseContainer.Nodes != null)
						{
							this.Calc_UpdateVolumeData(1, baseContainer);
						}
					}
					this.FlushUpdateEntities();

					this.Calc_UpdateStaticPressure();
				}
				// 更新。 <<

				// スポイト中でなければ、選択状態を表示してコマンドを終了する。 >>
				if (!this.IsSpuiting())
				{
					// Highlights the chosen related area, or else shows the selection rubber
					// around the edited area.
					if(selectedRelatedAreaId != 0)
					{
						this.SmokeExhaustAreaPanel.SetSelectionSmokeExhaustArea(selectedRelatedAreaId);
					}
					else
					{
						ValleLia.Tools.UInt32Collection selectedAreaIds = new ValleLia.Tools.UInt32Collection();
						selectedAreaIds.Add(this.cmdSelectedAreaId);
						this.SmokeExhaustAreaPanel.ShowSelectRubber(selectedAreaIds, null, null, false);
					}
					// Ends the command only when no spuit is pending.
					this.CommandEnd();
				}
				// スポイト中でなければ、選択状態を表示してコマンドを終了する。 <<
			}
		}

		/// <summary>
		/// 種類。
		/// </summary>
		public enum CommandMode
		{
			/// <summary>
			/// Marks an unparsed mode, which OnInitialize rejects.
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 隣接区画。
			/// </summary>
			Adjacent = 1,
			/// <summary>
			/// 同期区画。
			/// </summary>
			Synchronous = 2,
		}
	}
}
