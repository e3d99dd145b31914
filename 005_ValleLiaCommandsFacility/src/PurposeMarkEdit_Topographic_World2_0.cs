/*
 * Lets the user add, move, delete or reset the purpose-mark positions of selected SingleLine
 * entities in one viewport, with a small context panel that switches between these modes. The
 * command moves through three states, held in SelectItem. In the first, selectEntity picks lines.
 * In the second, selectPoint picks a position. In the third, SelectItem is null and each existing
 * mark is shown as a clickable tracker. Point moves preview an edit after CancelUpdateEntities
 * drops the previous preview, and a confirmed pick or click commits it with FlushUpdateEntities.
 * Positions are read from the line but written to the route entities on it. OnBack compares
 * FlushCount with the count saved at the last Enter to decide between undoing and stepping back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
	public class PurposeMarkEdit : Command
	{
		public PurposeMarkEdit()
		{
		}

		/// <summary>
		/// Enabled when nothing is selected, or when at least one selected entity is a SingleLine.
		/// For example, a selection of two entities with no SingleLine leaves the command disabled.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					SelectedEntity curItem = selectEntity[i];
					if (curItem.Entity is SingleLine)
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart is true when the command starts on an existing selection. In that case
			// OnEnd keeps the selection, and Enter or Back ends the command instead of changing
			// state.
			ObjectStart = selectEntity.Count > 0;
			EnterByObjectStart = false;
			this.selectEntity = selectEntity;
			selectEntity.EnabledSelectModule = false;
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.OnlyEntity;
			panel = new PurposeMarkEditPanel();
			AddPanel(panel);
			panel.PanelChanged += new EventHandler(Panel_Changed);
			panel.ResetClicked += new EventHandler(Panel_Reset);
			trackers = new List<Tracker>();
			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.OnlyPoint;
			clickedTrackerPoints = new List<Point>();
			// Baseline for OnBack: commits whose FlushCount is above this value are undone rather
			// than stepped back through.
			lastEnteredFlushCount = 0;

			return true;
		}

		public override void OnStart()
		{
			if (Application.get_Debug("ラバー色表示"))
			{
				// ラバー表示エンティティの色を使う
				base.RubberColorInRubberEntities = true;
			}

			base.SelectItem = selectEntity;
			base.OperationMessage = GetOperationMessage();
			// Chooses the first state from the panel mode when lines are already selected; with no
			// selection, entity picking stays active.
			Panel_Changed(this, null);
		}

		public override void OnEnd()
		{
			selectPoint.Clear();
			// Only a selection made inside the command is cleared; one handed in at start belongs
			// to the caller.
			if (ObjectStart == false)
			{
				selectEntity.Clear();
			}
		}

		public override void OnModeChanged()
		{
			base.CancelUpdateEntities();
			selectEntity.Clear();
			selectPoint.Clear();
		}

		public override void OnEnter()
		{
			ClearTracker();

			if (ObjectStart)
			{
				base.CommandEnd();
				return;
			}

			// From entity picking, Enter goes to point picking in Add mode and to tracker mode
			// otherwise, or ends the command if no line is chosen. From either other state it
			// drops any preview, goes back to entity picking and stores FlushCount as the new Back
			// baseline.
			if (SelectItem == selectEntity)
			{
				if (selectEntity.Count == 0)
				{
					base.CommandEnd();
					return;
				}
				else
				{
					if (panel.Add == true)
					{
						SelectItem = selectPoint;
					}
					else
					{
						SelectItem = null;
						CreateTracker();
					}
					OperationMessage = GetOperationMessage();
				}
			}
			else
			{
				base.CancelUpdateEntities();

				ClearTracker();
				selectEntity.Clear();
				selectPoint.Clear();
				SelectItem = selectEntity;
				lastEnteredFlushCount = FlushCount;
				OperationMessage = GetOperationMessage();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnBack()
		{
			base.CancelUpdateEntities();

			// If edits were committed since the last Enter, Back calls Undo and rebuilds the
			// handles in tracker mode instead of changing state.
			int mainCount = lastEnteredFlushCount;
			if (FlushCount > mainCount)
			{
				base.Undo();
				if (SelectItem == null)
				{
					CreateTracker();
				}
				return;
			}

			if (SelectItem == selectPoint)
			{
				if (ObjectStart)
				{
					// OnStartでこの状態になっている
					base.CommandEnd();
				}
				else
				{
					if (panel.Add == true)
					{
						SelectItem = selectEntity;
					}
					else
					{
						SelectItem = null;
						// Drops the handle picked for moving so that it is shown as a tracker
						// again.
						clickedTrackerPoints.Clear();
						CreateTracker();
					}
					OperationMessage = GetOperationMessage();
				}
			}
			else if (SelectItem == null)
			{
				if (ObjectStart)
				{
					// OnStartでこの状態になっている
					base.CommandEnd();
				}
				else
				{
					ClearTracker();
					SelectItem = selectEntity;
				}
			}
			else if (SelectItem == selectEntity)
			{
				base.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			Control control = new PurposeMarkEditContextPanel(panel);
			contextForm.Panel = control;
		}

		/// <summary>
		/// Only SingleLine entities can be picked.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return (entity is SingleLine);
		}

		public override void OnSelectChangedEntity()
		{
			base.CancelUpdateEntities();
			OperationMessage = GetOperationMessage();
			ClearTracker();
			base.Invalidate();
		}

		/// <summary>
		/// Preview only: the earlier preview is cancelled and the edit is applied again at the
		/// cursor, but nothing is flushed here. In Move mode each handle in clickedTrackerPoints is
		/// moved to the cursor.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (panel.Add == true)
			{
				base.CancelUpdateEntities();
				Viewport viewport = tempItem.Viewport;
				if (viewport == null)
				{
					viewport = GetViewport();
				}
				AddPurposeMark(tempItem.Point, viewport);
			}
			else if (panel.Move == true)
			{
				base.CancelUpdateEntities();
				Viewport viewport = tempItem.Viewport;
				if (viewport == null)
				{
					viewport = GetViewport();
				}
				foreach (Point oldPoint in clickedTrackerPoints)
				{
					MovePurposeMark(oldPoint, tempItem.Point, viewport);
				}
			}
		}

		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count == 0)
			{
				return;
			}

			if (panel.Move == true)
			{
				base.CancelUpdateEntities();
				{
					// The most recent pick is the move target.
					int index = selectPoint.Count - 1;
					SelectedPoint selectedPoint = selectPoint[index];
					Viewport viewport = selectedPoint.Viewport;
					if (viewport == null)
					{
						viewport = GetViewport();
					}
					foreach (Point oldPoint in clickedTrackerPoints)
					{
						MovePurposeMark(oldPoint, selectedPoint.Point, viewport);
					}
				}
				base.FlushUpdateEntities();

				// After the move is committed, the command goes back to tracker mode so another
				// handle can be picked.
				clickedTrackerPoints.Clear();
				SelectItem = null;
				OperationMessage = GetOperationMessage();
				CreateTracker();
			}
			else if (panel.Add == true)
			{
				base.CancelUpdateEntities();

				int index;

				index = selectPoint.Count - 1;
				Viewport viewport = selectPoint[index].Viewport;
				if (viewport == null)
				{
					viewport = GetViewport();
				}

				// Same index as above; the last pick is both the viewport source and the position
				// added.
				index = selectPoint.Count - 1;
				AddPurposeMark(selectPoint[index].Point, viewport);

				base.FlushUpdateEntities();

				// Add mode stays in point picking; clearing the picks lets each new click add one
				// more mark.
				selectPoint.Clear();
			}
		}

		#region EventMethod

		/// <summary>
		/// Reacts only while lines are selected. It discards pending picks, then enters point
		/// picking for Add (or no mode) and tracker mode for Move or Delete.
		/// </summary>
		public void Panel_Changed(object sender, EventArgs e)
		{
			if (selectEntity.Count > 0)
			{
				selectPoint.Clear();
				clickedTrackerPoints.Clear();
				if (panel.Move == false && panel.Delete == false)
				{
					SelectItem = selectPoint;
					OperationMessage = GetOperationMessage();
					ClearTracker();
				}
				else
				{
					SelectItem = null;
					OperationMessage = GetOperationMessage();
					CreateTracker();
				}
			}
		}

		public void Panel_Reset(object sender, EventArgs e)
		{
			ResetPurposeMark();
		}

		/// <summary>
		/// Builds one tracker per mark position of each selected line in the current viewport. Any
		/// position near a point in clickedTrackerPoints is skipped, so the handle being moved is
		/// hidden. The cursor and colour depend on the mode, and every tracker takes its layout
		/// from the first selected entity.
		/// </summary>
		private void CreateTracker()
		{
			bool autoMode;

			ClearTracker();
			DbEntities entities = selectEntity.GetEntities();
			if (entities == null || entities.Count == 0)
			{
				return;
			}
			{
				Viewport viewport = GetViewport();
				if (viewport == null)
				{
					return;
				}
				string toolTipText = null;
				if (panel.Delete == true)
				{
					toolTipText = "用途記号を削除します";
				}
				else if (panel.Move == true)
				{
					toolTipText = "用途記号を移動します";
				}
				// Discards any uncommitted preview before the positions are read.
				base.CancelUpdateEntities();
				foreach (DbEntity dbEntity in entities.Values)
				{
					PointArray points = GetPurposPoints(dbEntity, viewport, out autoMode);
					if (points == null || points.Count == 0)
					{
						continue;
					}
					for (int i = 0; i < points.Count; i++)
					{
						bool clicked = false;
						foreach (Point clickedPoint in clickedTrackerPoints)
						{
							Point point = points[i];
							if (clickedPoint.IsNear(point) == true)
							{
								clicked = true;
								break;
							}
						}
						if (clicked)
						{
							continue;
						}
						Tracker tracker = new Tracker();
						tracker.Visible = true;
						if (panel.Delete == true)
						{
							tracker.CursorName = "Delete";
							tracker.ClientColorNo = SystemColorNo.CursorRed;
						}
						else if (panel.Move == true)
						{
							tracker.CursorName = "Move";
							tracker.ClientColorNo = SystemColorNo.CursorGreen;
						}
						tracker.ToolTipText = toolTipText;
						tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);
						tracker.LayoutID = selectEntity[0].Layout.ID;
						tracker.Viewport = viewport;
						Point point1 = points[i];
						tracker.Point = point1;
						trackers.Add(tracker);
						base.AddTracker(tracker);
					}
				}
				base.Invalidate();
			}
		}

		private void ClearTracker()
		{
			if (trackers.Count > 0)
			{
				foreach (var tracker in trackers)
				{
					RemoveTracker(tracker);
				}
				trackers.Clear();
			}
			base.Invalidate();
		}

		/// <summary>
		/// Uses the viewport of the last selected entity that has one, searching backwards, and
		/// falls back to CurrentViewport.
		/// </summary>
		private Viewport GetViewport()
		{
			Viewport viewport = null;
			for (int i = selectEntity.Count - 1; i >= 0; i--)
			{
				if (selectEntity[i].Viewport != null)
				{
					viewport = selectEntity[i].Viewport;
					break;
				}
			}
			if (viewport == null)
			{
				viewport = CurrentViewport;
			}
			return viewport;
		}

		#endregion

		/// <summary>
		/// In Move mode the clicked point is kept and point picking starts. In Delete mode the mark
		/// is removed and committed at once, and tracker mode stays. The trackers are then rebuilt,
		/// which in Move mode leaves out the clicked handle.
		/// </summary>
		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			ClearTracker();
			selectPoint.CursorName = "";
			if (panel.Move == true)
			{
				clickedTrackerPoints.Add(tracker.Point);
				SelectItem = selectPoint;
				OperationMessage = GetOperationMessage();
			}
			else if (panel.Delete == true)
			{
				DeletePurposeMark(tracker.Point, tracker.Viewport);
				base.FlushUpdateEntities();
				SelectItem = null;
				OperationMessage = GetOperationMessage();
			}
			CreateTracker();
			base.Invalidate();
		}

		#region PrivateMemberMethod
		/// <summary>
		/// 操作メッセージを取得
		/// </summary>
		private string GetOperationMessage()
		{
			// Entity picking is tested first, so its prompt wins over any mode; the Move prompt
			// depends on whether a target or a handle is awaited. An empty string results when no
			// mode is set.
			if (SelectItem == selectEntity)
			{
				return "単線を選択します。";
			}

			if (panel.Add == true)
			{
				return "用途記号を追加する位置を指定します。";
			}

			if (panel.Move == true)
			{
				if (SelectItem == selectPoint)
				{
					return "移動先の位置を指定します。";
				}
				return "移動する用途記号のハンドルをクリックします。";
			}
			if (panel.Delete == true)
			{
				return "削除する用途記号のハンドルをクリックします。";
			}
			return "";
		}

		/// <summary>
		/// 用途記号の位置を取得
		/// </summary>
		private PointArray GetPurposPoints(DbEntity entity, Viewport viewport, out bool autoMode)
		{
			// Reads the stored marks for this viewport's ID and projects them onto the line from
			// start to end through the viewport transform. If there are none, or the projection
			// gives null, it returns the line's automatic positions and sets autoMode. Any entity
			// that is not a SingleLine gives null.
			autoMode = false;
			if (viewport == null)
			{
				return null;
			}
			PointArray ret = null;
			SingleLine line = entity as SingleLine;
			if (line != null)
			{
				ret = line.GetPurposeMarkPoints(viewport.ID);
				if (ret != null)
				{
					Point sp = line.StartPoint;
					Point ep = line.EndPoint;

					Matrix matrix = viewport.TransformMatrix;
					ret = ret.GetOnLineXYProjectPoints(sp, ep, matrix);
					if (ret != null)
					{
						return ret;
					}
				}

				ret = line.GetAutoPurposeMarkPoints(viewport);
				autoMode = true;
			}

			return ret;
		}

		/// <summary>
		/// 用途記号の位置を設定
		/// </summary>
		private void SetPurposPoints(DbEntity entity, Viewport viewport, PointArray points)
		{
			// Points are not stored on the line itself. Each route FacilityEntity listed in
			// OnLineIDs whose start and end chain items both exist gets them, projected onto the
			// segment between those items' centre points. Other entries are skipped, and the line
			// is backed up afterwards.
			if (viewport == null || entity == null)
			{
				return;
			}

			SingleLine line = entity as SingleLine;
			if (line != null)
			{
				foreach (uint entityID in line.OnLineIDs)
				{
					FacilityEntity onLineEntity = FindEntity(entityID) as FacilityEntity;
					if (onLineEntity == null || onLineEntity.IsRoute() == false ||
						onLineEntity.get_ChainedItem(ChainEnd.StartPoint) == null ||
						onLineEntity.get_ChainedItem(ChainEnd.EndPoint) == null)
					{
						continue;
					}
					Point sp = onLineEntity.get_ChainedItem(ChainEnd.StartPoint).CenterPoint;
					Point ep = onLineEntity.get_ChainedItem(ChainEnd.EndPoint).CenterPoint;

					Matrix matrix = viewport.TransformMatrix;
					PointArray convPoints = points.GetOnLineXYProjectPoints(sp, ep, matrix);
					if (convPoints != null)
					{
						onLineEntity.SetPurposeMarkPoints(viewport.ID, convPoints);
					}
				}
				line.Backup();
			}
		}

		/// <summary>
		/// 単線上の最近接位置を算出
		/// </summary>
		/// <param name="entity">対象の単線</param>
		/// <param name="viewport">ビューポート</param>
		/// <param name="point">点</param>
		/// <param name="projectPoint">算出された最近接位置</param>
		private bool GetProjectPoint(DbEntity entity, Viewport viewport, Point point, out Point projectPoint)
		{
			// The interpolation factor is measured on paper coordinates when a viewport is given,
			// but it is applied to the model-space line. For example, 0.5 gives the midpoint of
			// the line.
			SingleLine line = entity as SingleLine;
			Point sp = new Point();
			Point ep = new Point();
			if (line != null)
			{
				ep = line.EndPoint;
				sp = line.StartPoint;
			}

            double interpolater;
            if (viewport != null)
			{
				Point newPp = viewport.PointToPaper(point);
                Point epP = viewport.PointToPaper(ep);
				interpolater = Line.GetProjectInterpolaterXY(viewport.PointToPaper(sp), epP, newPp);
			}
			else
			{
				interpolater = Line.GetProjectInterpolaterXY(sp, ep, point);
			}

			// Allows 0.001 past either end: 1.0005 is accepted as a point just beyond the end,
			// while 1.002 is rejected.
			if (interpolater < -0.001 || interpolater > 1.001)
			{
				projectPoint = Point.Empty;
				return false;
			}
			else
			{
				Point lineCP = new Line(sp, ep).Lerp(interpolater);
				projectPoint = lineCP;
				return true;
			}
		}

		/// <summary>
		/// 用途記号の位置を初期化
		/// </summary>
		private void ResetPurposeMark()
		{
			// Resets every selected line, commits once, then reruns Panel_Changed to rebuild the
			// picking state and the trackers.
			Viewport viewport = GetViewport();
			if (viewport == null)
			{
				return;
			}
			DbEntities entities = selectEntity.GetEntities();
			if (entities == null || entities.Count == 0)
			{
				return;
			}
			foreach (DbEntity dbEntity in entities.Values)
			{
				ResetPurposeMark(dbEntity, viewport);
			}
			base.FlushUpdateEntities();
			Panel_Changed(this, null);
		}

		/// <summary>
		/// 用途記号の位置を初期化
		/// </summary>
		private void ResetPurposeMark(DbEntity entity, Viewport viewport)
		{
			SingleLine line = entity as SingleLine;
			if (line != null)
			{
				foreach (uint entityID in line.OnLineIDs)
				{
					FacilityEntity onLineEntity = FindEntity(entityID) as FacilityEntity;
					if (onLineEntity != null)
					{
						onLineEntity.ResetPurposeMarkPoints(viewport.ID);
					}
				}
				line.Backup();
			}
		}

		/// <summary>
		/// 用途記号の位置を削除
		/// </summary>
		private void DeletePurposeMark(Point point, Viewport viewport)
		{
			// Tracker points come from GetPurposPoints, so IndexOf can match them exactly. Only
			// the first selected line whose list contains the point is changed. autoMode is not
			// checked, so automatic positions are written back the same way as stored ones.
			bool autoMode;
			if (viewport == null)
			{
				return;
			}
			DbEntities entities = selectEntity.GetEntities();
			if (entities == null || entities.Count == 0)
			{
				return;
			}
			foreach (DbEntity dbEntity in entities.Values)
			{
				PointArray points = GetPurposPoints(dbEntity, viewport, out autoMode);
				if (points == null)
				{
					continue;
				}
				int index = points.IndexOf(point);
				if (index < 0)
				{
					continue;
				}
				points.RemoveAt(index);
				SetPurposPoints(dbEntity, viewport, points);
				return;
			}
		}

		/// <summary>
		/// 用途記号の位置を移動
		/// </summary>
		private void MovePurposeMark(Point oldPoint, Point newPoint, Viewport viewport)
		{
			// The old position is removed and the projected new one is appended, so the moved mark
			// ends up last in the list. A line onto which the target does not project within range
			// is skipped, and only the first matching line is changed.
			bool autoMode;
			if (viewport == null)
			{
				return;
			}
			DbEntities entities = selectEntity.GetEntities();
			if (entities == null || entities.Count == 0)
			{
				return;
			}
			foreach (DbEntity dbEntity in entities.Values)
			{
				PointArray points = GetPurposPoints(dbEntity, viewport, out autoMode);
				if (points == null)
				{
					continue;
				}
				int index = points.IndexOf(oldPoint);
				if (index < 0)
				{
					continue;
				}
				Point p;
				if (GetProjectPoint(dbEntity, viewport, newPoint, out p) == false)
				{
					continue;
				}
				points.RemoveAt(index);
				points.Add(p);
				SetPurposPoints(dbEntity, viewport, points);
				return;
			}
		}

		/// <summary>
		/// 用途記号の位置を追加
		/// </summary>
		private void AddPurposeMark(Point point, Viewport viewport)
		{
			// Unlike move and delete, the mark is added to every selected line onto which the
			// point projects within range.
			if (viewport == null)
			{
				return;
			}
			DbEntities entities = selectEntity.GetEntities();
			if (entities == null || entities.Count == 0)
			{
				return;
			}
			foreach (DbEntity dbEntity in entities.Values)
			{
				Point projectPoint;
				if (GetProjectPoint(dbEntity, viewport, point, out projectPoint) == false)
				{
					continue;
				}
				bool autoMode;
				PointArray points = GetPurposPoints(dbEntity, viewport, out autoMode);
				if (points == null)
				{
					continue;
				}

				points.Add(projectPoint);
				SetPurposPoints(dbEntity, viewport, points);
			}
		}
		#endregion

		private PurposeMarkEditPanel panel;
		private SelectEntity selectEntity;
		private SelectPoint selectPoint;
		private List<Tracker> trackers;
		/// <summary>
		/// Positions of handles clicked in Move mode; they wait for a target and are hidden from
		/// the rebuilt trackers.
		/// </summary>
		private List<Point> clickedTrackerPoints;

		private int lastEnteredFlushCount;
	}

	/// <summary>
	/// Context-menu copy of the mode controls, bound to the command's PurposeMarkEditPanel. The
	/// radio buttons write the mode into that panel, and the reset button raises its reset event,
	/// which the command handles in Panel_Reset.
	/// </summary>
	public class PurposeMarkEditContextPanel : System.Windows.Forms.UserControl
	{
		public PurposeMarkEditContextPanel(PurposeMarkEditPanel panel1)
		{
			try
			{
				// If setup throws, the control is disposed before the exception is rethrown.
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				bStarted = false;
				this.panel = panel1;
				this.InitParam();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

		#region コンポーネント デザイナで生成されたコード
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurposeMarkEditContextPanel));
			this.radioButtonMove = new System.Windows.Forms.RadioButton();
			this.radioButtonAdd = new System.Windows.Forms.RadioButton();
			this.radioButtonDelete = new System.Windows.Forms.RadioButton();
			this.buttonReset = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radioButtonMove
			// 
			resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
			this.radioButtonMove.Name = "radioButtonMove";
			this.radioButtonMove.TabStop = true;
			this.radioButtonMove.UseVisualStyleBackColor = true;
			this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButtonMove_CheckedChanged);
			// 
			// radioButtonAdd
			// 
			resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
			this.radioButtonAdd.Name = "radioButtonAdd";
			this.radioButtonAdd.TabStop = true;
			this.radioButtonAdd.UseVisualStyleBackColor = true;
			this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);
			// 
			// radioButtonDelete
			// 
			resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.TabStop = true;
			this.radioButtonDelete.UseVisualStyleBackColor = true;
			this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButtonDelete_CheckedChanged);
			// 
			// buttonReset
			// 
			resources.ApplyResources(this.buttonReset, "buttonReset");
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// PurposeMarkEditContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.radioButtonDelete);
			this.Controls.Add(this.radioButtonMove);
			this.Controls.Add(this.radioButtonAdd);
			this.Name = "PurposeMarkEditContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion

		private System.Windows.Forms.RadioButton radioButtonMove;
		private System.Windows.Forms.RadioButton radioButtonAdd;
		private System.Windows.Forms.RadioButton radioButtonDelete;
		private System.Windows.Forms.Button buttonReset;

		private PurposeMarkEditPanel panel;

		private bool bStarted;

		private void InitParam()
		{
			if (panel != null)
			{
				// Setting Checked can raise CheckedChanged, which writes the same values back into
				// the panel.
				this.radioButtonAdd.Checked = panel.Add;
				this.radioButtonMove.Checked = panel.Move;
				this.radioButtonDelete.Checked = panel.Delete;
			}
			bStarted = true;
		}

		private void radioButtonAdd_CheckedChanged(object sender, EventArgs e)
		{
			// Radio buttons in one container exclude each other, so unchecking also fires this
			// handler and clears the mode that was active before.
			this.panel.Add = this.radioButtonAdd.Checked;
		}

		private void radioButtonMove_CheckedChanged(object sender, EventArgs e)
		{
			this.panel.Move = this.radioButtonMove.Checked;
		}

		private void radioButtonDelete_CheckedChanged(object sender, EventArgs e)
		{
			this.panel.Delete = this.radioButtonDelete.Checked;
		}

		private void buttonReset_Click(object sender, EventArgs e)
		{
			this.panel.RiseResetEvent();
		}
	}

}
