/*
 * Moves the single-line symbol of Machine or UserPart entities by changing their single offset,
 * for one viewport or for all views, or resets those offsets when the command arguments ask for
 * it. OnInitialize records the first selected entity, its viewport and the current symbol
 * position. OnStart then either runs the reset and ends, or opens a point pick based at the
 * entity's base point. Pointer moves preview the shift through MoveOffset until a pick commits it.
 * A tracker lets the user pick a different move base point, which changes the delta that every
 * later move applies.
 */
#region usings

using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Databases;
using SpreadsheetGear;

#endregion

namespace ValleLia.Commands.Facility
{
	public class SingleOffset : Command
	{
		#region 定義

		private SingleOffsetPanel panel = null;
		private SingleOffsetExPanel exPanel = null;
		private SelectPoint cmdSelectPoint = null;
		private SelectEntity cmdSelectEntity = null;
		private FacilityEntity fEntityBase = null;
		private ValleLia.Drawing.Viewport viewportBase = null;
		/// <summary>
		/// Model position of the base entity's symbol in viewportBase (single offset plus base
		/// point); every move delta is measured from it.
		/// </summary>
		private ValleLia.Math.Point offsetBase = ValleLia.Math.Point.Empty;
		/// <summary>
		/// Set from cmd[3]; when true no panels are created and OnStart resets offsets instead of
		/// moving.
		/// </summary>
		private bool reset = false;
		private bool resetAll = false;
		private ValleLia.Drawing.Tracker moveBasePointTracker = null;
		private SelectPoint selectMoveBasePoint = null;
		/// <summary>
		/// Distance from offsetBase to a user-picked move base point; it stays Empty until
		/// ChangeMoveBasePoint runs, so by default the delta is measured from the symbol itself.
		/// </summary>
		private ValleLia.Math.Point offsetByMoveBasePoint = ValleLia.Math.Point.Empty;

		#endregion

		#region コンストラクタ

		public SingleOffset()
			: base()
		{
			// この場合でも隠線を更新する
			EnabledUpdateAutoWiringHiddenLine = true;
		}

		#endregion

		#region オーバーライド

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			cmdSelectEntity = selectEntity;

			if (selectEntity.Count > 0) {
				ValleLia.Databases.DbEntity entity;
				entity = cmdSelectEntity.TrackerParam.Entity;

				fEntityBase = entity as FacilityEntity;

				ValleLia.Drawing.Viewport viewport;
				viewport = cmdSelectEntity.TrackerParam.Viewport;

				viewportBase = viewport;

				if (fEntityBase != null && viewport != null) {
					ValleLia.Math.Point offset;
					ValleLia.Math.Point basePoint;

					basePoint = fEntityBase.BasePoint;
					// The symbol position is the model-space offset added to the base point, so a
					// later pick at this point gives a zero delta.
					offset = fEntityBase.GetSingleOffsetToModel(viewportBase) + basePoint;

					offsetBase = offset;

					// 移動基準点のトラッカ
					if (cmdSelectEntity.TrackerParam.Layout != null) {
						CreateMoveBasePointTracker(cmdSelectEntity.TrackerParam.Layout.ID);
						CreateMoveBasePointSelectPoint();
					}
				}
			}

			if (fEntityBase != null && viewportBase != null) {
				// Exact type comparison, so subclasses of Machine or UserPart are rejected.
				if (fEntityBase.GetType() == typeof(Machine)
					|| fEntityBase.GetType() == typeof(UserPart)) {
					if (cmd.Length > 3) {
						// "ResetAll" sets both flags, so it takes the reset path and clears
						// offsets in every view.
						if (cmd[3] == "Reset" || cmd[3] == "ResetAll") {
							reset = true;
						}
						if (cmd[3] == "ResetAll") {
							resetAll = true;
						}
					}

					// The panels exist only on the move path; OnStart's move branch, MoveOffset
					// and the handlers dereference them without null checks.
					if (reset == false) {
						SingleOffsetPanel panel = new SingleOffsetPanel();
						this.panel = panel;
						AddPanel(panel, 20);
						panel.CheckedChanged += new EventHandler(CheckedChanged);

						SingleOffsetExPanel exPanel = new SingleOffsetExPanel();
						this.exPanel = exPanel;
						AddPanel(exPanel, 20);
						exPanel.IsDefaultSingleOffsetSimplePaperScaleCheckedChanged += new EventHandler(IsDefaultSingleOffsetSimplePaperScaleCheckedChanged);
					}
					GC.KeepAlive(this);
					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;

			FacilityEntity fEntity = selectEntity.TrackerParam.Entity as FacilityEntity;

			// The command is available only when the tracked entity is shown as single in its
			// viewport and is exactly a Machine or UserPart, the same test OnSelectingEntity
			// applies.
			if (fEntity != null && selectEntity.TrackerParam.Viewport != null && fEntity.IsSingle(selectEntity.TrackerParam.Viewport.ID)) {
				if (fEntity.GetType() == typeof(Machine) || fEntity.GetType() == typeof(UserPart)) {
					status.Enabled = true;
				}
			}
		}

		public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
		{
			bool b = false;
			FacilityEntity fEntity = entity as FacilityEntity;

			if (fEntity != null && fEntity.IsSingle(viewportBase.ID)) {
				if (entity.GetType() == typeof(Machine) || entity.GetType() == typeof(UserPart)) {
					b = true;
				}
			}
			GC.KeepAlive(this);
			return b;
		}

		public override void OnStart()
		{
			if (reset) {
				for (int i = 0; i < cmdSelectEntity.Count; i++) {
					FacilityEntity fEntity = cmdSelectEntity[i].Entity as FacilityEntity;
					if (fEntity != null) {
						if (resetAll) {
							fEntity.ResetSingleOffset();
						} else {
							// A per-view reset needs an offset in this viewport; otherwise an
							// error is stocked for each such entity and shown by Flush below.
							if (fEntity.IsSingleOffset(viewportBase.ID) == true) {
								fEntity.ResetSingleOffset(viewportBase.ID);
							} else {
								ValleLia.Application.Message.Stock.Error("ビューごとにオフセットされていません");
							}
						}
					}
				}
				ValleLia.Application.Message.Stock.Flush();
				FlushUpdateEntities();
				CommandEnd();
			} else {
				DbEntities entities = cmdSelectEntity.GetEntities();
				panel.SetEntities(entities);
				exPanel.SetEntities(entities);
				// The paper-scale option only matters when MoveOffset takes its all-view branch,
				// so it is enabled just for the all-view and mixed settings.
				exPanel.IsDefaultSingleOffsetSimplePaperScaleCheckEnabled = panel.IsOffsetAllView || panel.IsOffsetAllViewMixed;

				// 移動先の選択
				SelectPoint cmdSelectPoint = new SelectPoint();
				this.cmdSelectPoint = cmdSelectPoint;
				cmdSelectPoint.SelectMode = SelectPoint.SelectModeFlags.PointOnly;
				ValleLia.Math.Point basePoint = fEntityBase.BasePoint;
				cmdSelectPoint.SetBasePoint(basePoint);

				if (moveBasePointTracker != null) {
					moveBasePointTracker.Visible = true;
				}

				SelectItem = cmdSelectPoint;

				UpdateOperationMessage();

				OnSelectChangedEntity();
			}
		}

		public override void OnEnd()
		{
			cmdSelectEntity?.Clear();
			GC.KeepAlive(this);
		}

		public override void OnModeChanged()
		{
		}

		/// <summary>
		/// Enter ends the command without applying the previewed move.
		/// </summary>
		public override void OnEnter()
		{
			if (SelectItem == cmdSelectPoint) {
				CancelUpdateEntities();
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = (SelectItem == cmdSelectPoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// While picking a move base point, Back returns to the destination pick and shows the
		/// tracker again; from the destination pick it ends the command.
		/// </summary>
		public override void OnBack()
		{
			if (SelectItem == cmdSelectPoint) {
				CommandEnd();
			} else {
				if (moveBasePointTracker != null) {
					moveBasePointTracker.Visible = true;
				}

				SelectItem = cmdSelectPoint;

				UpdateOperationMessage();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			if (SelectItem == cmdSelectPoint) {
				ContextPanel panel = new ContextPanel();
				SingleOffsetExPanel exPanel = new SingleOffsetExPanel();
				exPanel.InitializeContext(this.exPanel);
				SingleOffsetPanel singleOffsetPanel = new SingleOffsetPanel();
				singleOffsetPanel.InitializeContext(this.panel, exPanel);
				panel.AddControl(singleOffsetPanel);
				panel.AddSeparator();
				panel.AddControl(exPanel);
				contextForm.Panel = panel;
				GC.KeepAlive(this);
			}
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (SelectItem == cmdSelectPoint) {
				// MoveOffset adds the delta to the entity's current offset, so the pending preview
				// is cancelled first to keep moves from stacking.
				CancelUpdateEntities();

				MoveOffset(tempItem);
				Invalidate();
			}
		}

		public override void OnLeavePoint()
		{
		}

		public override void OnSelectChangedPoint()
		{
			if (SelectItem == selectMoveBasePoint) {
				ChangeMoveBasePoint();
			} else {
				CancelUpdateEntities();
				// With no picked point, the cancel leaves nothing to flush, so the command ends
				// with the entities unchanged.
				if (cmdSelectPoint.Count >= 1) {
					MoveOffset(cmdSelectPoint[0]);
				}
				FlushUpdateEntities();
				CommandEnd();
			}
		}

		#endregion

		private void MoveOffset(SelectedPoint selectedPoint)
		{
			for (int i = 0; i < cmdSelectEntity.Count; i++) {
				FacilityEntity fEntity = cmdSelectEntity[i].Entity as FacilityEntity;
				if (fEntity != null) {
					bool allView;
					if (panel.IsOffsetAllViewMixed) {
						// In mixed mode each entity decides on its own: one with no per-viewport
						// offset moves in all views, one that has such offsets moves only in
						// viewportBase.
						allView = !fEntity.IsSingleOffsetExistByViewport() ? true : false;
					} else {
						allView = panel.IsOffsetAllView;
					}

					// Example: offsetBase (10,0), a picked base point at (13,0) giving
					// offsetByMoveBasePoint (3,0), and a pick at (15,2) give a delta of (2,2)
					// added to each entity's own offset.
					ValleLia.Math.Point point = selectedPoint.Point - offsetBase - offsetByMoveBasePoint;
					ValleLia.Math.Point offset = fEntity.GetSingleOffsetToModel(viewportBase) + point;

					// All-view moves clear the per-view offsets first and apply the paper-scale
					// choice unless the panel shows it as mixed.
					if (allView) {
						// ビューごとのオフセットをリセットする
						fEntity.ResetSingleOffset();
						if (!exPanel.IsDefaultSingleOffsetSimplePaperScaleMixed) {
							fEntity.IsDefaultSingleOffsetSimplePaperScale = exPanel.IsDefaultSingleOffsetSimplePaperScale;
						}
					}

					fEntity.SetSingleOffsetFromModel(offset, viewportBase, allView);
				}
			}
			GC.KeepAlive(this);
		}

		private void CheckedChanged(object sender, EventArgs e)
		{
			RepeatTemp();
			// Re-runs the preview with the new setting and applies the same enable rule as
			// OnStart.
			exPanel.IsDefaultSingleOffsetSimplePaperScaleCheckEnabled = panel.IsOffsetAllView || panel.IsOffsetAllViewMixed;
			GC.KeepAlive(this);
		}

		private void IsDefaultSingleOffsetSimplePaperScaleCheckedChanged(object sender, EventArgs e)
		{
			RepeatTemp();
		}

		/// <summary>
		/// Only one tracker is created, placed at the base entity's base point in the starting
		/// layout and viewport.
		/// </summary>
		private void CreateMoveBasePointTracker(UInt32 layoutID)
		{
			if (moveBasePointTracker == null && fEntityBase != null && viewportBase != null) {
				moveBasePointTracker = new ValleLia.Drawing.Tracker();
				moveBasePointTracker.ClientColorNo = SystemColorNo.ClientButton;
				moveBasePointTracker.CursorName = "MoveBasePoint";
				moveBasePointTracker.LayoutID = layoutID;
				moveBasePointTracker.Viewport = viewportBase;
				moveBasePointTracker.Point = fEntityBase.BasePoint;
				moveBasePointTracker.ToolTipText = "移動元となる基準点を変更します。";
				moveBasePointTracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);
				AddTracker(moveBasePointTracker);
			}
		}

		private void CreateMoveBasePointSelectPoint()
		{
			SelectPoint cmdMoveBasePoint = new SelectPoint();
			selectMoveBasePoint = cmdMoveBasePoint;
			cmdMoveBasePoint.CursorName = "SelectPointMoveBasePoint";
			cmdMoveBasePoint.SelectMode = SelectPoint.SelectModeFlags.PointOnly;

			offsetByMoveBasePoint = ValleLia.Math.Point.Empty;
			GC.KeepAlive(this);
		}

		private void ChangeMoveBasePoint()
		{
			if (selectMoveBasePoint.Count == 0) {
				return;
			}

			if (moveBasePointTracker != null && fEntityBase != null) {
				SelectedPoint item = selectMoveBasePoint[0];

				ValleLia.Math.Point offset;

				// Storing the pick relative to offsetBase keeps MoveOffset's subtraction valid
				// wherever the symbol currently is.
				offset = item.Point - offsetBase;

				offsetByMoveBasePoint = offset;

				moveBasePointTracker.LayoutID = item.Layout.ID;
				moveBasePointTracker.Viewport = item.Viewport;
				moveBasePointTracker.Point = item.Point;
				moveBasePointTracker.Visible = true;

				cmdSelectPoint.SetBasePoint(item.Point);

				SelectItem = cmdSelectPoint;

				UpdateOperationMessage();
			}
		}

		private void TrackerClickedEvent(ValleLia.Drawing.Tracker tracker, TrackerEventArgs e)
		{
			// The tracker is hidden and earlier picks are cleared while the new base point is
			// chosen; the preview is cancelled so the entities show unmoved.
			moveBasePointTracker.Visible = false;
			selectMoveBasePoint.Clear();

			SelectItem = selectMoveBasePoint;

			CancelUpdateEntities();

			UpdateOperationMessage();
		}

		private void UpdateOperationMessage()
		{
			if (SelectItem == cmdSelectPoint) {
				OperationMessage = "単線記号の表示位置を指定します";
			} else if (SelectItem == selectMoveBasePoint) {
				OperationMessage = "移動元となる基準点を指定します";
			}
		}
	}
}
