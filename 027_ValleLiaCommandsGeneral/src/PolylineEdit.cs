/*
 * Drives interactive editing of one selected polyline in six modes picked on PolylineEditPanel:
 * moving an edge, moving, adding or deleting vertices, splitting, and joining another polyline or
 * line. CreateTrackers lays out clickable trackers for the current mode, each named with a vertex
 * index. Clicks and tracker selections push those indices into moveIndex, and the point,
 * vector-on-axis, mouse, Enter and Back handlers read it as the state of the step in progress. A
 * preview is shown by calling CancelUpdateEntities and then editing the polyline directly, and a
 * step is committed with FlushUpdateEntities, after which moveIndex is cleared and the trackers
 * are rebuilt. Around commits, measure link items are taken from the polyline and written back
 * with UpdateMeasureLinkItems; some modes first adjust their parameters and call RemoveNearPoint.
 * OnInitialize must succeed first, because it creates the panel, rubber line and pickers that the
 * later handlers use.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Architecture;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Entities.General.Polyline;

namespace ValleLia.Commands.General
{
	public class PolylineEdit : PointsEditCommand
	{
		/// <summary>
		/// Point picker used by PointMove and PointAdd once a vertex has been chosen. In PointAdd
		/// its Count is compared with moveIndex to tell a new pick from a withdrawn one.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// Entity picker used only in Combination mode. OnSelectingEntity decides which entities it
		/// may pick.
		/// </summary>
		private SelectEntity editselectEntity;
		private SelectedEntity selectedEntity;
		/// <summary>
		/// Picks a distance along moveVector while an edge is being moved in LineMove mode.
		/// </summary>
		private SelectVectorOnAxis selectVectorOnAxis;
		/// <summary>
		/// Click or rectangle selection of trackers, used as the idle SelectItem in PointMove and
		/// PointDelete.
		/// </summary>
		private SelectTracker selectTracker;

		private PolylineEditPanel panel;
		private Polyline entity;

		/// <summary>
		/// Unit vector at right angles to the clicked edge, set by LineMoveClickedEvent. The value
		/// picked on the axis is multiplied by it to give the offset for both edge endpoints.
		/// </summary>
		private Point moveVector;

		/// <summary>
		/// Vertex indices of the step in progress; what they mean depends on the mode. LineMove
		/// holds the edge start and the next vertex. PointMove holds the selected vertices.
		/// PointAdd holds the clicked vertex followed by the inserted points, and the last entry is
		/// the floating point that follows the cursor. Division holds the first and second split
		/// vertices. An empty list means no step is in progress.
		/// </summary>
		private List<int> moveIndex;
		private RubberOfLine rubberLineItem;
		/// <summary>
		/// Snapshot of the polyline's measure links, taken before or during an edit and written
		/// back after the edit's point changes.
		/// </summary>
		private MeasureLinkItems myMeasureLinkItemsBf;
		private MeasureLinkItems yourMeasureLinkItemsBf;
		#region PolylineEdit
		public PolylineEdit()
		{
			this.moveIndex = new List<int>();
		}
		#endregion
		#region OnCommandStatus
		/// <summary>
		/// Enables the command only when exactly one entity is selected and that entity is a
		/// Polyline.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = false;
			if (selectEntity.Count == 1 && selectEntity[0].Entity is Polyline) {
				status.Enabled = true;
			}
		}
		#endregion
		#region OnInitialize
		/// <summary>
		/// Sets ObjectStart before any check, so it is false whenever the selection count is not
		/// one. Returns false on a wrong count or on a non-polyline entity. The panel, rubber line
		/// and pickers are created only when the method returns true, so later handlers depend on
		/// that result.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			bool isSingleEntity = selectEntity.Count == 1;
			// ポリラインの選択済みの時は始めから編集ボタンを有効に
			this.ObjectStart = isSingleEntity;
			if (!isSingleEntity) {
				return false;
			}
			SelectedEntity selectedEntity = selectEntity[0];
			this.selectedEntity = selectedEntity;

			Polyline entity = selectedEntity.Entity as Polyline;
			this.entity = entity;
			if (entity == null) {
				return false;
			}

			// パネルの登録
			PolylineEditPanel panel = new PolylineEditPanel();
			this.panel = panel;
			this.AddPanel(panel, 10);

			// ラバーラインの登録
			RubberOfLine rubberLine = new RubberOfLine();
			this.rubberLineItem = rubberLine;
			this.AddRubberItem(rubberLine);

			this.selectPoint = new SelectPoint();
			this.editselectEntity = new SelectEntity();
			this.selectVectorOnAxis = new SelectVectorOnAxis();
			this.selectTracker = new SelectTracker();

			// Model drawings pick entities, and any other drawing mode picks in drawing space; the
			// entity picker and the point picker always get the same setting.
			if (this.DrawingMode == DrawingMode.Model) {
				this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Entity;
				this.editselectEntity.SelectMode = SelectEntity.SelectModeFlags.Entity;
			}
			else {
				this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Drawing;
				this.editselectEntity.SelectMode = SelectEntity.SelectModeFlags.Drawing;
			}
			return true;
		}
		#endregion
		#region OnStart
		/// <summary>
		/// Chooses the first picker from the mode the panel opens with. LineMove, PointAdd and
		/// Division start with no picker, so their first input is a tracker click. The
		/// EditTypeChanged handler is attached before the first trackers are built.
		/// </summary>
		public override void OnStart()
		{
			if (this.panel.EditType == PolylineEditPanel.PolylineEditType.Combination) {
				this.SelectItem = this.editselectEntity;
			}
			else if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove || this.panel.EditType == PolylineEditPanel.PolylineEditType.PointDelete) {
				this.SelectItem = this.selectTracker;
			}
			else {
				this.SelectItem = null;
			}
			this.panel.EditTypeChanged += new EventHandler(this.EditTypeChanged);
			this.CreateTrackers();
			this.SetOperationMessage();
		}
		#endregion

		#region OnEnd
		public override void OnEnd()
		{
		}
		#endregion

		#region OnEnter
		public override void OnEnter()
		{
			// In PointAdd, Enter finishes the insert. The last moveIndex entry is the floating
			// cursor point, so it is removed from both the polyline and moveIndex first. Example:
			// moveIndex [3,4,5] over points P3,Q1,F,P4 becomes [3,4] over P3,Q1,P4.
			// ResetPtAddLkInfo must run while moveIndex still lists the inserted indices, before
			// the Clear further down.
			if (this.SelectItem != null && this.panel.EditType == PolylineEditPanel.PolylineEditType.PointAdd) {
				int lastIndex = this.moveIndex.Count - 1;
				this.entity.RemoveAtPoint(this.moveIndex[lastIndex]);
				lastIndex = this.moveIndex.Count - 1;
				this.moveIndex.RemoveAt(lastIndex);

				//採寸リンク情報の追加後の整理
				this.ResetPtAddLkInfo(this.myMeasureLinkItemsBf);

				//採寸リンク情報の取得
				yourMeasureLinkItemsBf	= this.entity.GetMeasureLinkItems();

				// Runs between adjusting the link snapshot and writing it back, so the links are
				// applied to the point list as it is after this call.
				this.entity.RemoveNearPoint(this.entity.Closed);

				//採寸リンク情報の反映
				this.entity.UpdateMeasureLinkItems(this.myMeasureLinkItemsBf);

				this.FlushUpdateEntities();
				this.CreateTrackers();
				this.selectPoint.Clear();
				this.moveIndex.Clear();
				this.SelectItem = null;
				this.SetOperationMessage();
			}
			else if (this.moveIndex.Count == 0) {
				// Outside a PointAdd insert, Enter ends the command only when no step is in
				// progress; in the middle of a step it does nothing.
				this.CommandEnd();
			}
		}
		#endregion

		#region OnEnterStatus
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			// Enter stays enabled in PointDelete and Combination. In the other modes it is
			// disabled while a step is in progress, except in PointAdd once moveIndex has at least
			// two entries, which is already true right after the edge click.
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.PointDelete && this.panel.EditType != PolylineEditPanel.PolylineEditType.Combination) {
				if (this.moveIndex.Count > 0) {
					if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointAdd && this.moveIndex.Count > 1) {
						status.Enabled = true;
					}
					else {
						status.Enabled = false;
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region OnBack
		public override void OnBack()
		{
			// Each mode backs out in up to three levels. First it drops the step in progress, then
			// it undoes the last committed step while FlushCount is above zero, and finally it
			// cancels the preview and ends the command with the selection restored. The test for a
			// step in progress differs by mode because the idle picker differs.
			switch (this.panel.EditType) {
				case PolylineEditPanel.PolylineEditType.LineMove: {
					if (this.SelectItem != null) {
						this.SelectItem = null;
						this.CancelUpdateEntities();
						this.moveIndex.Clear();
						this.rubberLineItem.Clear();
						this.SetRedrawRubber();
						this.CreateTrackers();
					}
					else if (this.FlushCount > 0) {
						this.Undo();
						this.SetOperationMessage();
						this.CreateTrackers();
					}
					else {
						this.CancelUpdateEntities();
						this.ReSelectOnEnd = true;
						this.SelectItem = null;
						this.CommandEnd();
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.PointMove: {
					// PointMove idles on selectTracker, so a step is in progress only while the
					// point picker is active. Backing out returns to tracker selection.
					if (this.SelectItem == this.selectPoint) {
						this.selectPoint.Clear();
						this.selectPoint.SetBasePoint();
						this.SelectItem = this.selectTracker;
						this.CancelUpdateEntities();
						this.moveIndex.Clear();
						this.rubberLineItem.Clear();
						this.SetRedrawRubber();
						this.CreateTrackers();
					}
					else if (this.FlushCount > 0) {
						this.Undo();
						this.SetOperationMessage();
						this.CreateTrackers();
					}
					else {
						this.CancelUpdateEntities();
						this.ReSelectOnEnd = true;
						this.SelectItem = null;
						this.CommandEnd();
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.PointAdd: {
					if (this.SelectItem != null) {
						this.SelectItem = null;
						this.CancelUpdateEntities();
						this.moveIndex.Clear();
						this.rubberLineItem.Clear();
						this.SetRedrawRubber();
						this.CreateTrackers();
					}
					else if (this.FlushCount > 0) {
						this.Undo();
						this.SetOperationMessage();
						this.CreateTrackers();
					}
					else {
						this.CancelUpdateEntities();
						this.ReSelectOnEnd = true;
						this.SelectItem = null;
						this.CommandEnd();
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.PointDelete: {
					// Deleting has no multi-step state, so Back only undoes or ends.
					if (this.FlushCount > 0) {
						this.Undo();
						this.SetOperationMessage();
						this.CreateTrackers();
					}
					else {
						this.CancelUpdateEntities();
						this.ReSelectOnEnd = true;
						this.SelectItem = null;
						this.CommandEnd();
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.Division: {
					// Division has no picker between its two clicks, so moveIndex alone shows that
					// a first vertex is pending.
					if (this.moveIndex.Count > 0) {
						this.CancelUpdateEntities();
						this.moveIndex.Clear();
						this.rubberLineItem.Clear();
						this.SetRedrawRubber();
						this.CreateTrackers();
					}
					else if (this.FlushCount > 0) {
						this.Undo();
						this.SetOperationMessage();
						this.CreateTrackers();
					}
					else {
						this.CancelUpdateEntities();
						this.ReSelectOnEnd = true;
						this.SelectItem = null;
						this.CommandEnd();
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.Combination: {
					// Combination commits on each pick, so Back only undoes or ends.
					if (this.FlushCount > 0) {
						this.Undo();
						this.SetOperationMessage();
						this.CreateTrackers();
					}
					else {
						this.CancelUpdateEntities();
						this.ReSelectOnEnd = true;
						this.SelectItem = null;
						this.CommandEnd();
					}
					break;
				}
			}
		}
		#endregion

		#region OnBackStatus
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always available, because OnBack ends the command when there is nothing to
			// undo.
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		#endregion

		#region OnShownContextForm
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// One button per edit mode. The fifth AddButton argument is true only for the button
			// whose mode is current.
			ContextPanel panel = new ContextPanel();
			{
				string text = "辺の移動";
				panel.AddButton(text, null, null, true, this.panel.EditType == PolylineEditPanel.PolylineEditType.LineMove, new EventHandler(ClickContextMenuItemLineMove));

				text = "頂点の移動";
				panel.AddButton(text, null, null, true, this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove, new EventHandler(ClickContextMenuItemPointMove));

				text = "頂点の追加";
				panel.AddButton(text, null, null, true, this.panel.EditType == PolylineEditPanel.PolylineEditType.PointAdd, new EventHandler(ClickContextMenuItemPointAdd));

				text = "頂点の削除";
				panel.AddButton(text, null, null, true, this.panel.EditType == PolylineEditPanel.PolylineEditType.PointDelete, new EventHandler(ClickContextMenuItemPointDelete));

				text = "分割";
				panel.AddButton(text, null, null, true, this.panel.EditType == PolylineEditPanel.PolylineEditType.Division, new EventHandler(ClickContextMenuItemDivision));

				text = "結合";
				panel.AddButton(text, null, null, true, this.panel.EditType == PolylineEditPanel.PolylineEditType.Combination, new EventHandler(ClickContextMenuItemCombination));
			}
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}
		#endregion

		#region OnMovePoint
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (this.moveIndex.Count > 0) {
				int lastIndex = this.moveIndex.Count - 1;
				// Works on the previewed polyline only after the preview is reset by
				// CancelUpdateEntities. The offset is measured from the first selected vertex, so
				// that vertex lands on the cursor and the others keep their relative layout.
				// Example: vertices 2 and 5 are selected, vertex 2 is at (0,0) and the cursor is
				// at (3,1); both vertices move by (3,1).
				if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove) {
					this.CancelUpdateEntities();
					Point bfPoint = this.entity.get_PassPoint(this.moveIndex[0]);
					Point vec = tempItem.Point - bfPoint;

					int index;
					int i;
					Point point;
					for (i = 0; i < this.moveIndex.Count; i++) {
						index = this.moveIndex[i];
						point = this.entity.get_PassPoint(index) + vec;
						this.entity.set_PassPoint(index, point);
					}
				}
				else if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointAdd) {
					// In PointAdd only the floating last point follows the cursor; earlier
					// inserted points stay where they were picked.
					this.entity.set_PassPoint(this.moveIndex[lastIndex], tempItem.Point);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region OnLeavePoint
		public override void OnLeavePoint()
		{
			if (this.moveIndex.Count > 0) {
				int lastIndex = this.moveIndex.Count - 1;
				if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove) {
					// Drops the PointMove preview when the pointer leaves.
					this.CancelUpdateEntities();
					this.SetRedrawRubber();
				}
				else if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointAdd) {
					// Removes the floating point and recreates it as a copy of the vertex that now
					// follows it. Example: with moveIndex [3,4] over P3,F,P4, F is removed, index
					// 4 is pushed back and P4 is duplicated at 4, giving P3,P4,P4. The preview
					// then has a zero-length segment instead of a point at the last cursor
					// position.
					this.entity.RemoveAtPoint(this.moveIndex[lastIndex]);
					lastIndex = this.moveIndex.Count - 1;
					this.moveIndex.RemoveAt(lastIndex);
					lastIndex = this.moveIndex.Count - 1;
					int index = this.moveIndex[lastIndex] + 1;
					this.moveIndex.Add(index);

					lastIndex = this.moveIndex.Count - 1;
					Point point = this.entity.get_PassPoint(this.moveIndex[lastIndex]);
					lastIndex = this.moveIndex.Count - 1;
					this.entity.InsertPoint(this.moveIndex[lastIndex], point);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region OnSelectChangedPoint
		public override void OnSelectChangedPoint()
		{
			int i, index;
			if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove) {
				this.CancelUpdateEntities();

				// Commits a PointMove. The same offset as the preview is applied again after a
				// reset, then the link snapshot is retaken from the moved polyline, replacing the
				// one taken when the vertices were chosen.
				Point bfPoint = this.entity.get_PassPoint(this.moveIndex[0]);
				Point vec = this.selectPoint[0].Point - bfPoint;

				int index2;
				int i2;
				Point point;
				for (i2 = 0; i2 < this.moveIndex.Count; i2++) {
					index2 = this.moveIndex[i2];
					point = this.entity.get_PassPoint(index2) + vec;
					this.entity.set_PassPoint(index2, point);
				}

				//採寸リンク情報の取得
				MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
				this.myMeasureLinkItemsBf = savedMeasureLinkItems;

				//採寸リンク情報
				this.ResetPtmvLkInfo(savedMeasureLinkItems);

				this.entity.RemoveNearPoint(this.entity.Closed);
				//採寸リンク情報の反映

				this.entity.UpdateMeasureLinkItems(this.myMeasureLinkItemsBf);

				this.FlushUpdateEntities();
				this.SetRedrawRubber();
				// Resets the picker and returns to tracker selection so another set of vertices
				// can be moved.
				this.selectPoint.SetBasePoint();
				this.selectPoint.Clear();
				this.SelectItem = this.selectTracker;
				this.moveIndex.Clear();
				this.CreateTrackers();
				this.SetOperationMessage();
			}
			else if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointAdd) {
				// A pick count equal to moveIndex.Count - 1 means a new point was added. The
				// floating point is fixed at the picked position and a copy of it is inserted as
				// the new floating point. Example: moveIndex [3,4] with one pick Q becomes [3,4,5]
				// over P3,Q,Q', and Q is the next base point.
				int lastIndex = this.moveIndex.Count - 1;
				if (this.selectPoint.Count == lastIndex) {
					int lastIndex2 = this.selectPoint.Count - 1;
					Point point2 = this.selectPoint[lastIndex2].Point;
					this.entity.set_PassPoint(this.moveIndex[lastIndex], point2);
					int index2 = this.moveIndex[lastIndex] + 1;
					this.moveIndex.Add(index2);
					Point point = this.entity.get_PassPoint(this.moveIndex[lastIndex]);
					this.entity.InsertPoint(this.moveIndex[lastIndex], point);
					Point basePoint = this.entity.get_PassPoint(this.moveIndex[lastIndex]);
					this.selectPoint.SetBasePoint(basePoint);
				}
				else {
					// Otherwise picks were withdrawn, and trailing inserted points are removed
					// until the counts match again. Example: moveIndex [3,4,5] with the pick count
					// dropping to 0 removes point 5, leaving [3,4], and the base point returns to
					// vertex 3.
					index = lastIndex - 1;
					if (this.selectPoint.Count < index) {
						for (i = index; this.selectPoint.Count < i; i--) {
							this.entity.RemoveAtPoint(this.moveIndex[lastIndex]);
							this.moveIndex.RemoveAt(lastIndex);
							lastIndex--;
						}
					}
					Point basePoint = this.entity.get_PassPoint(this.moveIndex[lastIndex - 1]);
					this.selectPoint.SetBasePoint(basePoint);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region OnMoveVectorOnAxis
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			if (this.moveIndex.Count > 0) {
				// Needs both edge endpoints in moveIndex, which LineMoveClickedEvent provides.
				// Example: moveVector (0,1) and value 5 move both endpoints by (0,5).
				this.CancelUpdateEntities();
				Point vec = this.moveVector * tempItem.Value;
				int index = this.moveIndex[0];
				Point point = this.entity.get_PassPoint(index) + vec;
				this.entity.set_PassPoint(index, point);
				int secondIndex = this.moveIndex[1];
				Point point2 = this.entity.get_PassPoint(secondIndex) + vec;
				this.entity.set_PassPoint(secondIndex, point2);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region OnLeaveVectorOnAxis
		public override void OnLeaveVectorOnAxis()
		{
			if (this.moveIndex.Count > 0) {
				// Drops the edge preview when the pointer leaves the axis.
				this.CancelUpdateEntities();
				this.SetRedrawRubber();
			}
		}
		#endregion

		#region OnSelectVectorOnAxis
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			// Commits the edge move by applying the same offset as the preview after a reset. It
			// then follows the same link sequence as a committed point move: snapshot, collapse
			// check, RemoveNearPoint, write-back.
			this.CancelUpdateEntities();

			Point vec = this.moveVector * tempItem.Value;

			int index = this.moveIndex[0];
			Point point = this.entity.get_PassPoint(index) + vec;
			this.entity.set_PassPoint(index, point);
			int secondIndex = this.moveIndex[1];
			Point point2 = this.entity.get_PassPoint(secondIndex) + vec;
			this.entity.set_PassPoint(secondIndex, point2);

			//採寸リンク情報の取得
			MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
			this.myMeasureLinkItemsBf = savedMeasureLinkItems;

			//採寸リンク情報
			this.ResetPtmvLkInfo(savedMeasureLinkItems);

			this.entity.RemoveNearPoint(this.entity.Closed);

			//採寸リンク情報の反映
			this.entity.UpdateMeasureLinkItems(this.myMeasureLinkItemsBf);
			
			this.FlushUpdateEntities();
			// LineMove idles with no picker, so the next edge is chosen by clicking a tracker.
			this.SelectItem = null;
			this.moveIndex.Clear();
			this.CreateTrackers();
			this.SetOperationMessage();
		}
		#endregion

		#region OnMouseMove
		public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// The rubber line is shown only while a first split vertex is pending. Open polylines
			// split on the first click, so in practice this applies to closed ones.
			if (this.moveIndex.Count > 0 && this.panel.EditType == PolylineEditPanel.PolylineEditType.Division) {
				Point paperPoint = drawingPanel.PointToPaper(point);
				this.rubberLineItem.E = paperPoint;
				this.rubberLineItem.Visible = true;
				this.SetRedrawRubber();
			}
		}
		#endregion

		#region OnMouseLeave
		public override void OnMouseLeave(DrawingPanel drawingPanel)
		{
			if (this.moveIndex.Count > 0 && this.panel.EditType == PolylineEditPanel.PolylineEditType.Division) {
				this.rubberLineItem.Visible = false;
				this.SetRedrawRubber();
			}
		}
		#endregion

		#region OnSelectingEntity
		public override bool OnSelectingEntity(DbEntity dbentity)
		{
			// Accepts any polyline other than the one being edited, and any Line. All other
			// entities are rejected.
			Polyline polyline = dbentity as Polyline;
			if (polyline != null && this.entity.ID != polyline.ID) {
				GC.KeepAlive(this);
				return true;
			}
			return dbentity as Line != null;
		}
		#endregion

		#region OnSelectChangedEntity
		public override void OnSelectChangedEntity()
		{
			// Joins as soon as one entity is picked, then clears the picker so Combination mode
			// can take another entity right away.
			if (this.editselectEntity.Count == 1) {
				this.PolyLineComb();
				this.FlushUpdateEntities();
			}
			this.editselectEntity.Clear();
			GC.KeepAlive(this);
		}
		#endregion

		#region OnSelectTracker
		public override void OnSelectTracker(SelectedTracker item)
		{
			// Tracker names are vertex indices, so a rectangle selection can add several vertices.
			// PointMove then switches to the point picker based at the first of them. PointDelete
			// removes them all at once and commits.
			for (int i = 0; i < item.Count; i++) {
				string name = item[i].Name;
				this.moveIndex.Add(StringConvert.ToInt32(name));
			}
			if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove) {
				//採寸リンク情報の取得
				MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
				this.myMeasureLinkItemsBf = savedMeasureLinkItems;
				this.ClearTracker();
				this.SelectItem = this.selectPoint;
				Point point = this.entity.get_PassPoint(this.moveIndex[0]);
				this.selectPoint.SetBasePoint(point);
				this.SetOperationMessage();
			}
			else if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointDelete) {
				this.PolyLineDeletePoint();
				this.FlushUpdateEntities();
				this.moveIndex.Clear();
				this.CreateTrackers();
				this.SetOperationMessage();
			}
		}
		#endregion

		#region OnTrackerMouseEnter
		public override void OnTrackerMouseEnter(Tracker tracker)
		{
			// Snaps the rubber line's end to the tracker under the pointer. When the tracker has a
			// viewport, its point is converted to paper coordinates with it.
			if (this.moveIndex.Count > 0 && this.panel.EditType == PolylineEditPanel.PolylineEditType.Division) {
				Viewport viewport = tracker.Viewport;
				if (viewport != null) {
					Point paperPoint = viewport.PointToPaper(tracker.Point);
					this.rubberLineItem.E = paperPoint;
				}
				else {
					this.rubberLineItem.E = tracker.Point;
				}
				this.rubberLineItem.Visible = true;
				this.SetRedrawRubber();
			}
		}
		#endregion

		#region InsertPoint
		/// <summary>
		/// Forwards to the edited polyline and does not use radius.
		/// </summary>
		public override void InsertPoint(int index, Point point, double radius)
		{
			this.entity.InsertPoint(index, point);
			GC.KeepAlive(this);
		}
		#endregion

		#region DeletePoint
		/// <summary>
		/// Works on the entity passed in, which need not be the polyline being edited.
		/// Non-polylines are ignored.
		/// </summary>
		public override void DeletePoint(DbEntity entity, int index)
		{
			Polyline polyline = entity as Polyline;
			if (polyline != null) {
				polyline.RemoveAtPoint(index);
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region GetPoints
		public override PointArray GetPoints(DbEntity entity)
		{
			// A polyline gives its points through Clone, a Line gives a two-point array of its
			// start and end, and any other entity gives null.
			Polyline polyline = entity as Polyline;
			if (polyline != null) {
				PointArray pointArray = polyline.Points.Clone();
				GC.KeepAlive(this);
				return pointArray;
			}
			Line line = entity as Line;
			if (line != null) {
				PointArray pointArray = new PointArray();
				Point startPoint = line.StartPoint;
				pointArray.Add(startPoint);
				Point endPoint = line.EndPoint;
				pointArray.Add(endPoint);
				GC.KeepAlive(this);
				return pointArray;
			}
			return null;
		}
		#endregion

		#region BeforeCombination
		public override void BeforeCombination(MeasureLinkItems measureLinkItems)
		{

            // 線を結合する場合は、線情報が直線から線分になるので、線情報が伸びています
			// の表記を上手く反映出来るように線情報の表記の名前を変更してあげる。
			if (this.editselectEntity[0].Entity is Line) {
				this.ReNameMiddlePointLink(measureLinkItems);
			}
		}
		#endregion

		#region AfterCombination
		/// <summary>
		/// Runs RemoveNearPoint on the edited polyline once the base class has joined the other
		/// entity into it.
		/// </summary>
		public override void AfterCombination()
		{
			this.entity.RemoveNearPoint(this.entity.Closed);
			GC.KeepAlive(this);
		}
		#endregion


		#region CreateTrackers
		private void CreateTrackers()
		{
			// Old trackers are cleared first. The nested checks dispatch on the mode; Combination
			// matches none of them and gets an empty tracker set.
			this.ClearTracker();
			Trackers trackers = new Trackers();
			PolylineEditPanel.PolylineEditType editType = this.panel.EditType;
			if (editType != PolylineEditPanel.PolylineEditType.LineMove) {
				if (editType != PolylineEditPanel.PolylineEditType.PointMove) {
					if (editType != PolylineEditPanel.PolylineEditType.PointAdd) {
						if (editType != PolylineEditPanel.PolylineEditType.PointDelete) {
							if (editType == PolylineEditPanel.PolylineEditType.Division) {
								trackers = this.DivisionCreateTrackers();
							}
						}
						else {
							trackers = this.PointDeleteCreateTrackers();
						}
					}
					else {
						trackers = this.PointAddCreateTrackers();
					}
				}
				else {
					trackers = this.PointMoveCreateTrackers();
				}
			}
			else {
				trackers = this.LineMoveCreateTrackers();
			}
			this.AddTrackers(trackers);
			this.Invalidate();
		}
		#endregion

		#region TrackerClickedEvent
		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// The clicked index is pushed before dispatch, so every per-mode handler can read it
			// as moveIndex[0], or as moveIndex[1] for a second Division click.
			this.moveIndex.Add(StringConvert.ToInt32(tracker.Name));
			PolylineEditPanel.PolylineEditType editType = this.panel.EditType;
			if (editType != PolylineEditPanel.PolylineEditType.LineMove) {
				if (editType != PolylineEditPanel.PolylineEditType.PointMove) {
					if (editType != PolylineEditPanel.PolylineEditType.PointAdd) {
						if (editType != PolylineEditPanel.PolylineEditType.PointDelete) {
							if (editType == PolylineEditPanel.PolylineEditType.Division) {
								this.DivisionClickedEvent(tracker);
							}
						}
						else {
							this.PointDeleteClickedEvent();
						}
					}
					else {
						this.PointAddClickedEvent();
					}
				}
				else {
					this.PointMoveClickedEvent();
				}
			}
			else {
				this.LineMoveClickedEvent(tracker);
			}
		}
		#endregion 

		#region ContextMenu
		private void ClickContextMenuItemLineMove(object sender, System.EventArgs e)
		{
			// Only assigns EditType when the mode actually changes; each of the six menu handlers
			// follows this pattern.
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.LineMove) {
				this.panel.EditType = PolylineEditPanel.PolylineEditType.LineMove;
			}
			GC.KeepAlive(this);
		}

		private void ClickContextMenuItemPointMove(object sender, System.EventArgs e)
		{
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.PointMove) {
				this.panel.EditType = PolylineEditPanel.PolylineEditType.PointMove;
			}
			GC.KeepAlive(this);
		}

		private void ClickContextMenuItemPointAdd(object sender, System.EventArgs e)
		{
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.PointAdd) {
				this.panel.EditType = PolylineEditPanel.PolylineEditType.PointAdd;
			}
			GC.KeepAlive(this);
		}

		private void ClickContextMenuItemPointDelete(object sender, System.EventArgs e)
		{
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.PointDelete) {
				this.panel.EditType = PolylineEditPanel.PolylineEditType.PointDelete;
			}
			GC.KeepAlive(this);
		}

		private void ClickContextMenuItemDivision(object sender, System.EventArgs e)
		{
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.Division) {
				this.panel.EditType = PolylineEditPanel.PolylineEditType.Division;
			}
			GC.KeepAlive(this);
		}

		private void ClickContextMenuItemCombination(object sender, System.EventArgs e)
		{
			if (this.panel.EditType != PolylineEditPanel.PolylineEditType.Combination) {
				this.panel.EditType = PolylineEditPanel.PolylineEditType.Combination;
			}
			GC.KeepAlive(this);
		}
		#endregion 

		#region EditTypeChanged
		private void EditTypeChanged(object sender, EventArgs e)
		{
			// Abandons any step in progress: cancels the preview, clears moveIndex and the rubber
			// line, sets the picker for the new mode and rebuilds trackers and the message.
			this.CancelUpdateEntities();
			if (this.panel.EditType == PolylineEditPanel.PolylineEditType.Combination) {
				this.editselectEntity.Clear();
				this.SelectItem = this.editselectEntity;
			}
			else if (this.panel.EditType == PolylineEditPanel.PolylineEditType.PointMove || this.panel.EditType == PolylineEditPanel.PolylineEditType.PointDelete) {
				this.selectPoint.Clear();
				this.SelectItem = this.selectTracker;
			}
			else {
				this.SelectItem = null;
			}
			this.rubberLineItem.Clear();
			this.SetRedrawRubber();
			this.moveIndex.Clear();
			this.CreateTrackers();
			this.SetOperationMessage();
		}
		#endregion

		#region SetOperationMessage
		private void SetOperationMessage()
		{
			// The text depends on moveIndex, so this is called after every change to it. Division
			// asks for two vertices only on a closed polyline.
			switch (this.panel.EditType) {
				case PolylineEditPanel.PolylineEditType.LineMove: {
					if (this.moveIndex.Count > 0) {
						this.OperationMessage = "変更先の位置を指定します";
					}
					else {
						this.OperationMessage = "移動する辺を指定します";
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.PointMove: {
					if (this.moveIndex.Count > 0) {
						this.OperationMessage = "移動する位置を指定します";
					}
					else {
						this.OperationMessage = "移動する頂点をクリックもしくは矩形範囲で指定します";
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.PointAdd: {
					if (this.moveIndex.Count > 0) {
						this.OperationMessage = "通過する位置を指定して、右クリックの「確定(Enter)」を選択します。";
					}
					else {
						this.OperationMessage = "追加する頂点を指定して、右クリックの「確定(Enter)」を選択します。";
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.PointDelete: {
					this.OperationMessage = "削除する頂点をクリックもしくは矩形範囲で指定します";
					break;
				}
				case PolylineEditPanel.PolylineEditType.Division: {
					if (this.entity.Closed) {
						this.OperationMessage = "分割する２点の頂点を指定します";
					}
					else {
						this.OperationMessage = "分割する頂点を指定します";
					}
					break;
				}
				case PolylineEditPanel.PolylineEditType.Combination: {
					this.OperationMessage = "結合するポリライン、線を選択します";
					break;
				}
			}
		}
		#endregion

		#region PolyLineDecomp
		private void PolyLineDecomp(bool closed)
		{
			//採寸リンク情報の取得
			MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
			this.myMeasureLinkItemsBf = savedMeasureLinkItems;

			if (closed) {
				// The new polyline is made from the edited one by CreateEntity, and its points are
				// then replaced.
				Polyline polyline = (Polyline)this.CreateEntity(this.entity);
				polyline.ClearPoints();
				// Sorting makes firstSplit <= secondSplit, so the first loop copies the run firstSplit..secondSplit in order.
				this.moveIndex.Sort();
				int firstSplit = this.moveIndex[0];
				int secondSplit = this.moveIndex[1];
				// Example: with 6 points and split vertices 1 and 4, the new polyline gets
				// 1,2,3,4. this.entity keeps 1,4,5,0, walking from secondSplit past the end back to firstSplit.
				int copyIndex = firstSplit;
				if (firstSplit <= secondSplit) {
					int i;
					Point point;
					do {
						point = this.entity.get_PassPoint(copyIndex);
						polyline.Add(point);
						i = copyIndex + 1;
						copyIndex = i;
					} while (i <= secondSplit);
				}
				PointArray pointArray = new PointArray();
				Point point2 = this.entity.get_PassPoint(firstSplit);
				pointArray.Add(point2);
				Point point3 = this.entity.get_PassPoint(secondSplit);
				pointArray.Add(point3);
				// spanDelta is negative (firstSplit - secondSplit), so Count + spanDelta is the number of points outside
				// the copied run plus the wrap. The loop runs only when that exceeds 1.
				int spanDelta = firstSplit - secondSplit;
				if (1 < this.entity.Count + spanDelta) {
					int j = secondSplit + 1;
					int num5 = -secondSplit;
					int wrappedIndex;
					Point point4;
					do {
						// Wraps indices past the end back to the start; index Count is passed as
						// is, and get_PassPoint reads it on this closed polyline as point 0.
						if (j > this.entity.Count) {
							wrappedIndex = j - this.entity.Count;
						}
						else {
							wrappedIndex = j;
						}
						point4 = this.entity.get_PassPoint(wrappedIndex);
						pointArray.Add(point4);
						j++;
					} while (num5 + j < this.entity.Count + spanDelta);
				}
				// The edited polyline's points are replaced only after both point lists are built,
				// because both loops read its original indices.
				this.entity.ClearPoints();
				IEnumerator enumerator = pointArray.GetEnumerator();
				try {
					while (enumerator.MoveNext()) {
						Point point5 = (Point)enumerator.Current;
						this.entity.Add(point5);
					}
				}
				finally {
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null) {
						disposable.Dispose();
					}
				}
				//採寸リンク情報の反映
				MeasureLinkItems myMeasureLinkItemsForPolyline;
				// Links go to the kept polyline first, and whatever that call returns is applied
				// to the new polyline, so this order matters.
				myMeasureLinkItemsForPolyline = 	this.entity.UpdateMeasureLinkItems(this.myMeasureLinkItemsBf);
				polyline.UpdateMeasureLinkItems(myMeasureLinkItemsForPolyline);

			}
			else {
				Polyline polyline = (Polyline)this.CreateEntity(this.entity);
				polyline.ClearPoints();
				// Open case: both halves share the split vertex. Example: with 5 points split at
				// 2, the new polyline gets points 2,3,4, and the loop below removes 4 and 3 so the
				// edited one keeps 0,1,2.
				int k = this.moveIndex[0];
				if (k < this.entity.Count) {
					int l;
					Point point;
					do {
						point = this.entity.get_PassPoint(k);
						polyline.Add(point);
						l = k + 1;
						k = l;
					} while (l < this.entity.Count);
				}
				int count = this.entity.Count - 1;
				if (count > this.moveIndex[0]) {
					int lastIndex;
					do {
						this.entity.RemoveAtPoint(count);
						lastIndex = count + -1;
						count = lastIndex;
					} while (lastIndex > this.moveIndex[0]);
				}
				//採寸リンク情報の反映
				MeasureLinkItems myMeasureLinkItemsForPolyline;
				myMeasureLinkItemsForPolyline = 	this.entity.UpdateMeasureLinkItems(this.myMeasureLinkItemsBf);
				polyline.UpdateMeasureLinkItems(myMeasureLinkItemsForPolyline);
			}
			this.moveIndex.Clear();
			GC.KeepAlive(this);
		}
		#endregion

		#region PolyLineComb
		private void PolyLineComb()
		{
			Polyline otherpolyline = this.editselectEntity[0].Entity as Polyline;
			Line otherline = this.editselectEntity[0].Entity as Line;
			if (otherpolyline != null || otherline != null) {
				Polyline chgEntity = this.entity as Polyline;
				DbEntity otherEntity = this.editselectEntity[0].Entity;
				// Passes the edited polyline's Closed flag to the base class join.
				base.CombinationEntity(chgEntity, otherEntity, this.entity.Closed);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region PolyLineDeletePoint
		private void PolyLineDeletePoint()
		{
			// At least two points must remain after deleting. Example: 4 points with 3 selected
			// gives 4 - 3 = 1, so the error is shown and nothing is removed.
			if (this.entity.Count > 2) {
				int selectedCount = this.moveIndex.Count;
				if (this.entity.Count - selectedCount > 1) {
					//採寸リンク情報の取得
					MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
					this.myMeasureLinkItemsBf = savedMeasureLinkItems;
					// Indices are removed from the highest down, so each removal leaves the lower
					// indices still to be removed unchanged. Example: with [1,3], point 3 is
					// removed before point 1.
					this.moveIndex.Sort();
					for (int i = this.moveIndex.Count - 1; i >= 0; i--) {
						this.entity.RemoveAtPoint(this.moveIndex[i]);
					}
					//採寸リンク情報の反映
					this.entity.UpdateMeasureLinkItems(savedMeasureLinkItems);

					GC.KeepAlive(this);
					return;
				}
			}
			Message.Error("ポリラインの形状を維持できなくなるため、削除することはできません。");
			GC.KeepAlive(this);
		}
		#endregion

		#region LineMoveCreateTrackers
		private Trackers LineMoveCreateTrackers()
		{
			Trackers trackers = new Trackers();
			// One tracker per edge, placed at the midpoint between vertex i and the next vertex,
			// wrapping to 0 after the last vertex.
			for (int i = 0; i < this.entity.Count; i++) {
				Tracker tracker = new Tracker();
				tracker.LayoutID = this.selectedEntity.Layout.LayoutID;
				int vertexIndex = i;
				tracker.Name = vertexIndex.ToString();
				tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
				tracker.ToolTipText = "辺を移動します。";
				tracker.ClientColorNo = SystemColorNo.Temporary;
				// On an open polyline the last-to-first edge does not exist, so its tracker is
				// hidden. Example: with 4 open points, tracker 3 (midpoint of P3 and P0) is
				// hidden.
				if (i == this.entity.Count - 1 && !this.entity.Closed) {
					tracker.Visible = false;
				}
				tracker.Viewport = this.selectedEntity.Viewport;
				int index = (i + 1) % this.entity.Count;
				Point point = this.entity.get_PassPoint(index);
				Point point2 = (this.entity.get_PassPoint(i) + point) / 2.0;
				tracker.Point = point2;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		#endregion

		#region PointMoveCreateTrackers
		private Trackers PointMoveCreateTrackers()
		{
			// One tracker on each vertex; its name is the index that OnSelectTracker and
			// TrackerClickedEvent read back.
			Trackers trackers = new Trackers();
			for (int i = 0; i < this.entity.Count; i++) {
				Tracker tracker = new Tracker();
				tracker.LayoutID = this.selectedEntity.Layout.LayoutID;
				int vertexIndex = i;
				tracker.Name = vertexIndex.ToString();
				tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
				tracker.ToolTipText = "頂点を移動します。";
				tracker.ClientColorNo = SystemColorNo.Temporary;
				tracker.Viewport = this.selectedEntity.Viewport;
				Point point = this.entity.get_PassPoint(i);
				tracker.Point = point;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		#endregion

		#region PointAddCreateTrackers
		private Trackers PointAddCreateTrackers()
		{
			Trackers trackers = new Trackers();
			// Same edge-midpoint layout as the LineMove trackers: tracker i starts an insert on
			// the edge from vertex i to the next one.
			for (int i = 0; i < this.entity.Count; i++) {
				Tracker tracker = new Tracker();
				tracker.LayoutID = this.selectedEntity.Layout.LayoutID;
				int vertexIndex = i;
				tracker.Name = vertexIndex.ToString();
				tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
				tracker.ToolTipText = "頂点を追加します。";
				tracker.ClientColorNo = SystemColorNo.Blue;
				if (i == this.entity.Count - 1 && !this.entity.Closed) {
					tracker.Visible = false;
				}
				tracker.Viewport = this.selectedEntity.Viewport;
				int index = (i + 1) % this.entity.Count;
				Point point = this.entity.get_PassPoint(index);
				Point point2 = (this.entity.get_PassPoint(i) + point) / 2.0;
				tracker.Point = point2;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		#endregion

		#region PointDeleteCreateTrackers
		private Trackers PointDeleteCreateTrackers()
		{
			// One tracker on each vertex, used by clicks and rectangle selection alike.
			Trackers trackers = new Trackers();
			for (int i = 0; i < this.entity.Count; i++) {
				Tracker tracker = new Tracker();
				tracker.LayoutID = this.selectedEntity.Layout.LayoutID;
				int vertexIndex = i;
				tracker.Name = vertexIndex.ToString();
				tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
				tracker.ToolTipText = "頂点を削除します。";
				tracker.ClientColorNo = SystemColorNo.Magenta;
				tracker.Viewport = this.selectedEntity.Viewport;
				Point point = this.entity.get_PassPoint(i);
				tracker.Point = point;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		#endregion

		#region DivisionCreateTrackers
		private Trackers DivisionCreateTrackers()
		{
			Trackers trackers = new Trackers();
			for (int i = 0; i < this.entity.Count; i++) {
				Tracker tracker = new Tracker();
				tracker.LayoutID = this.selectedEntity.Layout.LayoutID;
				int vertexIndex = i;
				tracker.Name = vertexIndex.ToString();
				tracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);
				// After the first split vertex is picked, its own tracker is hidden so the second
				// pick cannot be the same vertex.
				if (this.moveIndex.Count > 0 && this.moveIndex[0] == i) {
					tracker.Visible = false;
				}
				tracker.ToolTipText = "頂点を分割します。";
				tracker.ClientColorNo = SystemColorNo.Temporary;
				tracker.Viewport = this.selectedEntity.Viewport;
				Point point = this.entity.get_PassPoint(i);
				tracker.Point = point;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		#endregion

		#region LineMoveClickedEvent
		private void LineMoveClickedEvent(Tracker tracker)
		{
			this.ClearTracker();

			//採寸リンク情報の取得
			MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
			this.myMeasureLinkItemsBf = savedMeasureLinkItems;

			// The edge runs from the clicked vertex to the next one, with % wrapping the last
			// vertex of a closed polyline to 0.
			int nextIndex = (this.moveIndex[0] + 1) % this.entity.Count;
			this.moveIndex.Add(nextIndex);
			Point point = this.entity.get_PassPoint(this.moveIndex[0]);
			Point point2 = this.entity.get_PassPoint(this.moveIndex[1]) - point;
			Viewport viewport = tracker.Viewport;
			if (viewport != null) {
				// The direction is rotated in the viewport's frame and then mapped back, so the
				// perpendicular is taken as the view shows it. Example with no viewport: an edge
				// from (0,0) to (4,0) gives (4,0), which is rotated by 90 degrees about Z and
				// normalized to a unit vector along the Y axis.
				Matrix transformMatrix = viewport.TransformMatrix;
				point2 *= transformMatrix;
			}
			point2.RotateZ(90.0);
			Viewport viewport2 = tracker.Viewport;
			if (viewport2 != null) {
				Matrix transformReverseMatrix = viewport2.TransformReverseMatrix;
				point2 *= transformReverseMatrix;
			}
			point2.Normalize();
			this.moveVector = point2;
			this.SelectItem = this.selectVectorOnAxis;
			// The axis passes through the clicked tracker, which sits at the edge's midpoint.
			this.selectVectorOnAxis.SetAxis(this.DrawingMode, tracker.Point, point2);
			this.SetOperationMessage();
		}
		#endregion

		#region PointMoveClickedEvent
		private void PointMoveClickedEvent()
		{
			this.ClearTracker();

			//採寸リンク情報の取得
			MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
			this.myMeasureLinkItemsBf = savedMeasureLinkItems;

			// Keeps the index in 0..Count-1 before it is used as the base point of the move.
			int index = this.moveIndex[0] % this.entity.Count;
			this.moveIndex[0] = index;
			this.SelectItem = this.selectPoint;
			Point basePoint = this.entity.get_PassPoint(this.moveIndex[0]);
			this.selectPoint.SetBasePoint(basePoint);
			this.selectPoint.Clear();
			this.SetRedrawRubber();
			this.SetOperationMessage();
		}
		#endregion

		#region PointAddClickedEvent
		private void PointAddClickedEvent()
		{
			this.ClearTracker();
			// The tracker for edge i is at the midpoint of vertices i and i+1. Inserting a copy of
			// vertex i at i moves the original to i+1, and that copy at i+1 becomes the floating
			// point moveIndex[1] that follows the cursor. Example: clicking edge 3 gives moveIndex
			// [3,4] over P3,P3',P4.
			int nextIndex = this.moveIndex[0] + 1;
			this.moveIndex.Add(nextIndex);

			//採寸リンク情報の取得
			MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
			this.myMeasureLinkItemsBf = savedMeasureLinkItems;

			Point point = this.entity.get_PassPoint(this.moveIndex[0]);
			this.entity.InsertPoint(this.moveIndex[0], point);
			Point basePoint = this.entity.get_PassPoint(this.moveIndex[0]);
			this.selectPoint.SetBasePoint(basePoint);
			this.SelectItem = this.selectPoint;
			this.SetOperationMessage();
		}
		#endregion

		#region PointDeleteClickedEvent
		private void PointDeleteClickedEvent()
		{
			// With more than two points, one can be removed and two still remain. Either way the
			// click ends the step.
			if (this.entity.Count > 2) {
				//採寸リンク情報の取得
				MeasureLinkItems savedMeasureLinkItems = this.entity.GetMeasureLinkItems();
				this.myMeasureLinkItemsBf = savedMeasureLinkItems;
				this.entity.RemoveAtPoint(this.moveIndex[0]);
				this.SetRedrawRubber();
				//採寸リンク情報の反映
				this.entity.UpdateMeasureLinkItems(savedMeasureLinkItems);

				this.FlushUpdateEntities();
			}
			else {
				Message.Error("ポリラインの形状を維持できなくなるため、削除することはできません。");
			}
			this.moveIndex.Clear();
			this.CreateTrackers();
			this.SetOperationMessage();
		}
		#endregion

		#region DivisionClickedEvent
		private void DivisionClickedEvent(Tracker tracker)
		{
			// Splitting needs more than two points. A closed polyline takes two clicks and an open
			// one takes one.
			if (this.entity.Count > 2) {
				if (this.entity.Closed) {
					if (this.moveIndex.Count > 1) {
						int nextVertex;
						// Neighbours of the second vertex are found with wrapping. Example: with 6
						// points, first vertex 0 and second vertex 5, nextVertex becomes 0, which
						// is the first vertex, so the split is refused as adjacent.
						if (this.moveIndex[1] == this.entity.Count - 1) {
							nextVertex = 0;
						}
						else {
							nextVertex = this.moveIndex[1] + 1;
						}
						int previousVertex;
						if (this.moveIndex[1] == 0) {
							previousVertex = this.entity.Count - 1;
						}
						else {
							previousVertex = this.moveIndex[1] - 1;
						}
						if (nextVertex != this.moveIndex[0] && previousVertex != this.moveIndex[0]) {
							this.PolyLineDecomp(this.entity.Closed);
							this.FlushUpdateEntities();
						}
						else {
							Message.Error("1点目と隣接する点で分割することはできません。");
							this.moveIndex.Clear();
							this.CancelUpdateEntities();
						}
						this.rubberLineItem.Clear();
						this.SetRedrawRubber();
						this.moveIndex.Clear();
					}
					else {
						// First click on a closed polyline: the rubber line starts at the chosen
						// vertex, converted to paper coordinates when the tracker has a viewport.
						// The later CreateTrackers call hides that vertex's tracker.
						if (tracker.Viewport != null) {
							Point point = this.entity.get_PassPoint(this.moveIndex[0]);
							Point s = tracker.Viewport.PointToPaper(point);
							this.rubberLineItem.S = s;
						}
						else {
							Point point = this.entity.get_PassPoint(this.moveIndex[0]);
							this.rubberLineItem.S = point;
						}
						this.rubberLineItem.LayoutID = tracker.LayoutID;
					}
				}
				else if (this.moveIndex[0] != 0 && this.moveIndex[0] != this.entity.Count - 1) {
					// An open polyline cannot be split at its first or last vertex. Example: with
					// 5 points, only vertices 1, 2 and 3 are accepted.
					this.PolyLineDecomp(this.entity.Closed);
					this.FlushUpdateEntities();
					this.moveIndex.Clear();
				}
				else {
					Message.Error("ポリラインの形状を維持できなくなるため、分割することはできません。");
					this.moveIndex.Clear();
				}
				this.CreateTrackers();
			}
			else {
				Message.Error("ポリラインの形状を維持できなくなるため、分割することはできません。");
				this.CancelUpdateEntities();
				this.moveIndex.Clear();
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ResetPtmvLkInfo
		private void ResetPtmvLkInfo(MeasureLinkItems linkItems)
		{
			//採寸リンク情報
			foreach (MeasureLinkItem item in linkItems) {
				// Only OnLine links are touched; the segment index is read from Parameter1.
				if (StringConvert.GetParameterName(item.Parameter1) == "OnLine") {
					//line用パラメータはPolylineの点番011OnLine[11]11
					int polylineIndex = StringConvert.GetParameterParenthesisToInt(item.Parameter1 , 0);
					// The loop acts only when index equals polylineIndex, so it checks that one
					// segment and its next vertex, wrapping to 0 after the last. An index outside
					// 0..Count-1 leaves the link unchanged.
					for (int index = 0 ; index < this.entity.Count ; index ++) {
						int nextIndex ;
						//次の点の添え字
						if (index == this.entity.Count -1)
						{
							nextIndex = 0 ;
						}else{
							nextIndex = index + 1 ;
						}
						////ラインとして存在しているならば
						if (index == polylineIndex) {
							Point nextPoint = this.entity.Points[nextIndex];
							Point point = this.entity.Points[index];
							// When the move has collapsed the segment to zero length within
							// 0.0001, an on-line position no longer means anything, so the link
							// becomes a pass-point link on the segment's start vertex.
							if (point.IsNear(nextPoint, 0.0001)) {
								Point polylinePoint = this.entity.get_PassPoint(polylineIndex);
								item.Point = polylinePoint;
								item.Parameter1 = PrmName.get_PassPoints(polylineIndex);
								break;
								//直線から線分になるので
								//この線分と下で存在しうる後ろの線分は、
								//ラインではない、と出て、ラインが切れるので、
								//一回目に成立したらbreakでおしまいにする
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ResetPtAddLkInfo
		private void ResetPtAddLkInfo(MeasureLinkItems linkItems)
		{
			//採寸リンク情報
			foreach (MeasureLinkItem item in linkItems) {
				if (StringConvert.GetParameterName(item.Parameter1) == "OnLine") {
					//line用パラメータはPolylineの点番011OnLine[11]11
					int polylineIndex = StringConvert.GetParameterParenthesisToInt(item.Parameter1 , 0);
					if (this.moveIndex[0] == polylineIndex) {
						// Relative position of the link along the original edge, read from
						// Parameter1. It is turned into a distance along the new path of straight
						// sub-segments, from moveIndex[0] through the inserted points to the
						// following vertex.
						double beforeRelativePosi = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
						double ployObjLength = 0;
						//線全部の長さを取得
						for (int index2 = 0 ; index2 < this.moveIndex.Count ; index2 ++) {
							// After OnEnter the polyline has the original n points plus
							// moveIndex.Count - 1 inserted ones, so Count - moveIndex.Count equals
							// n-1. The start adjustment below therefore applies only when the
							// clicked edge starts at the original last vertex.
							int firstPointInd = this.moveIndex[index2];
							int lastPointInd;
							//Addによって１点増えてる可能性がある
							if (index2 == 0) {
								int addedCount = this.moveIndex.Count;
								int lastStartIndex = this.entity.Count - addedCount ;
								if(this.moveIndex[0] == lastStartIndex)
								{
									firstPointInd += this.moveIndex.Count - 1;
								}
							}
							
							if (index2 == this.moveIndex.Count - 1) {
								lastPointInd = this.moveIndex[this.moveIndex.Count - 1] + 1;
							}else{
								lastPointInd = this.moveIndex[index2 + 1];
							}
							double length = this.entity.Points[firstPointInd].Distance(this.entity.Points[lastPointInd]);
							ployObjLength = ployObjLength + length;
						}
						// Example: the original edge runs from (0,0) to (10,0) with one inserted
						// point at (4,0), so the sub-segments are 4 and 6 and the total is 10. A
						// link at 0.75 gives 7.5.
						double upToMyLineLength = ployObjLength * beforeRelativePosi;
						//自分の線までの距離を取得
						int firstPoi = 0; int lastPoi = 0;
						for (int i = 0 ; i < this.moveIndex.Count ; i ++) {
							firstPoi = this.moveIndex[i];
							if (i == 0) {
								int addedCount = this.moveIndex.Count;
								int lastStartIndex = this.entity.Count - addedCount ;
								if(this.moveIndex[0] == lastStartIndex)
								{
									firstPoi += this.moveIndex.Count - 1;
								}
							}
							if (i == this.moveIndex.Count - 1) {
								lastPoi = this.moveIndex[this.moveIndex.Count - 1] + 1;
							}else{
								lastPoi = this.moveIndex[i + 1];
							}
							// Walks the sub-segments, subtracting each length until the remaining
							// distance falls inside one; the last sub-segment takes any remainder.
							// In the example, 7.5 passes the first segment of 4 and leaves 3.5 on
							// the second.
							double eachLength = this.entity.Points[firstPoi].Distance(this.entity.Points[lastPoi]);
							
							//見つからなかったら次へ
							if (upToMyLineLength >= eachLength && i != this.moveIndex.Count -1) {
								upToMyLineLength = upToMyLineLength - eachLength;
							}else{
								//見つけたら終わり
								break;
							}
						}
						Point nextPoint = this.entity.Points[lastPoi];
						Point point = this.entity.Points[firstPoi];
						// Converts the remaining distance to a relative position on the chosen
						// sub-segment. In the example 3.5 / 6 is about 0.583, on the sub-segment
						// that starts at the inserted point.
						double firstKeyPosi = upToMyLineLength / point.Distance(nextPoint);
						Point firstPoiPoint = this.entity.get_PassPoint(firstPoi);
						Point interPoint = this.entity.get_OnLinePoint(firstPoi, firstKeyPosi);
						// A position landing on the sub-segment's start vertex becomes a
						// pass-point link. Example: a link at 0.4 gives 4, which consumes the
						// whole first sub-segment and leaves 0 on the second, so it becomes a
						// pass-point link on the inserted point.
						if (! interPoint.IsNear(firstPoiPoint, 0.0001)) {
							//交わるならば、ポリラインのパラメータをOnLineにする
							Point normalOnLinePoin = this.entity.get_OnLinePoint(firstPoi, firstKeyPosi);
							item.Point = normalOnLinePoin;
							string parenthesisLastCode = "]";
							string parenthesisFirstCode = "[";
							item.Parameter1 = PrmName.get_OnLines(firstPoi) + parenthesisFirstCode +firstKeyPosi + parenthesisLastCode;
						}else{
							//交わらないならばポリラインのパラメータはPassPointsだが、
							//測量テーブルの座標の参照は変わるので、座標上は反映。
							Point firstPoiponi = this.entity.get_PassPoint(firstPoi);
							item.Point = firstPoiponi;
							item.Parameter1 = PrmName.get_PassPoints(firstPoi);
						}	
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ReNameMiddlePointLink
		private void ReNameMiddlePointLink(MeasureLinkItems linkItems)
		{
			// MiddlePoint links become OnLine links at relative position 0.5, the halfway point
			// expressed in the on-line form.
			foreach (MeasureLinkItem item in linkItems) {
				if (StringConvert.GetParameterName(item.Parameter1) == "MiddlePoint") {
					string parenthesisLastCode = "]";
					item.Parameter1 = "OnLine" + "[" + 0.5 + parenthesisLastCode;
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
