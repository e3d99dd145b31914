/*
 * Lets the user draw, move, resize and delete rectangular-cornered openings in a single selected
 * PolyfaceSolid; a Cube selection is first replaced by an equivalent PolyfaceSolid. The edit
 * panel's mode decides the input. Create mode uses selectPoint, taking either two diagonal corners
 * or one placement point. Move and Delete modes use trackers placed at edge midpoints and opening
 * centers. Each preview is written into the solid and later kept with FlushUpdateEntities or
 * dropped with CancelUpdateEntities, while rubber lines redraw every opening. Tracker handlers
 * fill openingList, moveOpeningIndex, moveIndex and moveVector, which the move callbacks then
 * read, so CreateTrackers must run before any tracker can be clicked.
 */
using static ValleLia.Application;
using Databases = ValleLia.Databases;
using ValleLia.Drawing;
using Enums = ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Cube = ValleLia.Entities.General.Cube;
using Point = ValleLia.Math.Point;
using PolyfaceSolid = ValleLia.Entities.General.PolyfaceSolid;

namespace ValleLia.Commands.General
{
	/// <summary>
	///      開口編集コマンド
	/// </summary>
	public class OpeningEdit : Command
	{
		/// <summary>
		/// Holds the PolyfaceSolid created in place of a Cube; it is non-empty only after that
		/// conversion, and OnBack uses this to end the command once undo has gone back past it.
		/// </summary>
		private Databases.DbEntities newEntities;
		/// <summary>
		/// The single selected entity; every method reads selectEntity[0] and casts its Entity to
		/// PolyfaceSolid, leaving the shape untouched when the cast fails.
		/// </summary>
		private SelectEntity selectEntity;
		private SelectPoint selectPoint;
		/// <summary>
		/// Picks a replacement move origin; while it is the active SelectItem, point moves only
		/// redraw rubbers, and its first point replaces the opening center in the move offset.
		/// </summary>
		private SelectPoint baseSelectPoint;
		private SelectVectorOnAxis selectVectorOnAxis;
		private RubberOfPrimitive rubberItem;
		/// <summary>
		/// Snapshot of each opening's corners taken in CreateTrackers; move and resize build new
		/// corners from this snapshot rather than the live solid, so repeated previews don't pile
		/// up.
		/// </summary>
		private List<PointArray> openingList;
		/// <summary>
		/// Direction perpendicular to the clicked edge, inside the opening plane, along which
		/// OnMoveVectorOnAxis shifts that edge.
		/// </summary>
		private Point moveVector;
		private OpeningEditPanel panelEdit;
		private OpeningCreatePanel panelCreate;
		private int moveOpeningIndex;
		/// <summary>
		/// Index of the clicked edge's first corner; its second corner is the next one, wrapping to
		/// 0 after the last.
		/// </summary>
		private int moveIndex;
		private Tracker basePointTracker;
		/// <summary>
		/// Set only by CreatePolyfaceSolid; OnEnd reads it.
		/// </summary>
		private bool isReplaceToPolyfaceSolid;

		/// <summary>
		///      トラッカを作成します。
		/// </summary>
		protected void CreateTrackers()
		{
			// Rebuilt from the solid on every call so tracker indices match the current openings
			// after an add, delete or undo.
			openingList = new List<PointArray>();
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			if(solid != null) {
				for(int i = 0; i < solid.GetOpeningCount(); i++) openingList.Add(solid.GetOpeningPoints(i));
			}
			Trackers trackers = new Trackers();
			// Move mode gets one resize tracker per edge midpoint plus one move tracker per
			// opening center; Delete mode gets only the center trackers.
			if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move) {
				for(int i = 0; i < openingList.Count; i++) {
					for(int j = 0; j < openingList[i].Count; j++) {
						Tracker tracker = new Tracker();
						tracker.LayoutID = selectEntity[0].Layout.LayoutID;
						// CursorName carries the opening and edge indices that the click handlers
						// read back with StringConvert.GetParameterBracketToInt, so this format
						// and those reads must stay in step.
						tracker.CursorName = "Opening[" + i.ToString() + "].Line[" + j.ToString() + "]";
						tracker.Clicked += new TrackerEventHandler(TrackerModifyOnAxisClickedEvent);
						int pi;
						// Wraparound: with four corners, edge 3 runs from corner 3 back to corner
						// 0, and its midpoint is their average.
						if(j == openingList[i].Count - 1) pi = 0;
						else pi = j + 1;
						Point p = (openingList[i][j] + openingList[i][pi]) * 0.5;
						tracker.ToolTipText = "修改挖孔尺寸。";
						tracker.ClientColorNo = SystemColorNo.OpeningVectorTracker;
						tracker.Viewport = selectEntity[0].Viewport;
						tracker.Point = p;
						trackers.Add(tracker);
					}
					Tracker basePointTracker = new Tracker();
					basePointTracker.LayoutID = selectEntity[0].Layout.LayoutID;
					basePointTracker.CursorName = "Opening[" + i.ToString() + "].BasePoint";
					basePointTracker.Clicked += new TrackerEventHandler(TrackerMoveClickedEvent);
					basePointTracker.ToolTipText = "移动挖孔。";
					basePointTracker.ClientColorNo = SystemColorNo.BasePointTracker;
					basePointTracker.Viewport = selectEntity[0].Viewport;
					Point p2 = openingList[i].CenterPoint;
					basePointTracker.Point = p2;
					trackers.Add(basePointTracker);
				}
			} else if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Delete) {
				for(int i = 0; i < openingList.Count; i++) {
					Tracker tracker = new Tracker();
					tracker.LayoutID = selectEntity[0].Layout.LayoutID;
					tracker.CursorName = "Opening[" + i.ToString() + "].BasePoint";
					tracker.Clicked += new TrackerEventHandler(TrackerDeleteClickedEvent);
					tracker.ToolTipText = "删除挖孔。";
					tracker.ClientColorNo = SystemColorNo.DeleteVectorTracker;
					tracker.Viewport = selectEntity[0].Viewport;
					Point p = openingList[i].CenterPoint;
					tracker.Point = p;
					trackers.Add(tracker);
				}
			}
			// Old trackers are cleared first so none with stale indices stay clickable.
			ClearTracker();
			AddTrackers(trackers);
		}

		/// <summary>
		///      ラバーを作成します。
		/// </summary>
		protected void CreateRubbers()
		{
			// Reads the live solid, not openingList, so the dashed outlines show whatever preview
			// SetOpeningPoints has just applied.
			List<PointArray> lists = new List<PointArray>();
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			if(solid != null) {
				for(int i = 0; i < solid.GetOpeningCount(); i++) lists.Add(solid.GetOpeningPoints(i));
			}
			rubberItem.Clear();
			for(int i = 0; i < lists.Count; i++) {
				for(int j = 0; j < lists[i].Count; j++) {
					int pi;
					if(j == lists[i].Count - 1) pi = 0;
					else pi = j + 1;
					Primitives.Line line = new Primitives.Line();
					line.Shape.S = lists[i][j];
					line.Shape.E = lists[i][pi];
					line.PenColor = 7;
					line.PenPattern = 2;
					line.PenWidth = 1;
					rubberItem.Add(line);
				}
			}
			rubberItem.Visible = true;
		}

		/// <summary>
		///      コマンドメッセージを設定します。
		/// </summary>
		protected void SetOperationMessage()
		{
			// The message depends on mode: in Create on RadioType and how many points are picked,
			// in Move on which selector is active, with a null selector meaning a tracker click is
			// awaited.
			switch(panelEdit.EditType) {
				case OpeningEditPanel.OpeningEditType.Create:
					if(panelCreate.RadioType == 0) {
						if(selectPoint.Count == 1) OperationMessage = "指定对角的另一顶点";
						else OperationMessage = "指定挖孔的顶点";
					} else if(panelCreate.RadioType == 1) {
						if(selectPoint.Count == 1) OperationMessage = "指定挖孔的顶点";
						else OperationMessage = "指定布置挖孔的位置。选项卡中的[基准位置]指定的位置为基准。";
					}
					break;
				case OpeningEditPanel.OpeningEditType.Move:
					if(SelectItem == selectVectorOnAxis) OperationMessage = "指定更改后的位置";
					else if(SelectItem == selectPoint) OperationMessage = "指定移动后的位置";
					else if(SelectItem == baseSelectPoint) OperationMessage = "修改要移动对象的基点。";
					else OperationMessage = "指定要移动或尺寸修改的挖孔";
					break;
				case OpeningEditPanel.OpeningEditType.Delete:
					OperationMessage = "指定要删除的挖孔";
					break;
			}
		}

		/// <summary>
		///      開口を設定します。
		/// </summary>
		/// <param name="p1">対角点1</param>
		/// <param name="p2">対角点2</param>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		protected bool SetOpening(SelectedPoint p1, SelectedPoint p2)
		{
			Point p1t = new Point();
			Point p2t = new Point();
			{
				PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
				if(solid != null) {
					// Both picks are projected with Plane.Project onto the plane of
					// solid.BasePoint and solid.Normal, both using p2.Normal; without a solid they
					// stay default points.
					p1t = Plane.Project(solid.BasePoint, solid.Normal, p1.Point, p2.Normal);
					p2t = Plane.Project(solid.BasePoint, solid.Normal, p2.Point, p2.Normal);
				}
			}
			// Dropping the previous preview first means each mouse move leaves exactly one added
			// opening pending.
			CancelUpdateEntities();
			Point basep = (p1t + p2t) * 0.5;
			Point xv = new Point();
			Point yv = new Point();
			Point zv = new Point();
			GetVectorOfFrame(ref xv, ref yv, ref zv);
			// Absolute values make the rectangle the same whichever diagonal corner was picked
			// first, and it is centered on the midpoint of the two picks.
			double w = System.Math.Abs(Point.Valvavan(p2t - p1t, xv));
			double h = System.Math.Abs(Point.Valvavan(p2t - p1t, yv));
			PointArray points = new PointArray();
			// Corners are added as (+w/2,+h/2), (-w/2,+h/2), (-w/2,-h/2), (+w/2,-h/2) in the
			// frame, the same winding the placement overload uses.
			points.Add(basep + xv * w * 0.5 + yv * h * 0.5);
			points.Add(basep + xv * -w * 0.5 + yv * h * 0.5);
			points.Add(basep + xv * -w * 0.5 + yv * -h * 0.5);
			points.Add(basep + xv * w * 0.5 + yv * -h * 0.5);
			return SetPointsToFrame(points);
		}

		/// <summary>
		///      開口を設定します。
		/// </summary>
		/// <param name="center">配置点</param>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		protected bool SetOpening(SelectedPoint center)
		{
			CancelUpdateEntities();
			Point xv = new Point();
			Point yv = new Point();
			Point zv = new Point();
			GetVectorOfFrame(ref xv, ref yv, ref zv);
			// Frame axes are flipped to agree with the pick's Vector and with the Cross of its
			// Normal and Vector; zv is then rebuilt from the flipped axes.
			if(Point.Valvavan(center.Vector, xv) < 0d) xv.Reverse();
			Point v = Point.Cross(center.Normal, center.Vector);
			if(Point.Valvavan(v.UnitVector(), yv) < 0d) yv.Reverse();
			zv = Point.Cross(xv, yv);
			zv = zv.UnitVector();
			Point basep = center.Point;
			{
				PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
				if(solid != null) {
					// The placement point is projected onto the solid's plane, so an off-plane
					// pick still lands on the face.
					basep = Plane.Project(solid.BasePoint, solid.Normal, basep, center.Normal);
				}
			}
			PointArray points = new PointArray();
			{
				double x;
				double y;
				// x and y are the fractions of width and height, measured from the left and
				// bottom, at which the picked point sits; Center and any unlisted value give 0.5,
				// 0.5.
				switch(panelCreate.Position) {
					case Enums.Alignment.LeftTop:
						x = 0d;
						y = 1d;
						break;
					case Enums.Alignment.Top:
						x = 0.5d;
						y = 1d;
						break;
					case Enums.Alignment.RightTop:
						x = 1d;
						y = 1d;
						break;
					case Enums.Alignment.Left:
						x = 0d;
						y = 0.5d;
						break;
					case Enums.Alignment.Center:
					default:
						x = 0.5d;
						y = 0.5d;
						break;
					case Enums.Alignment.Right:
						x = 1d;
						y = 0.5d;
						break;
					case Enums.Alignment.LeftBottom:
						x = 0d;
						y = 0d;
						break;
					case Enums.Alignment.Bottom:
						x = 0.5d;
						y = 0d;
						break;
					case Enums.Alignment.RightBottom:
						x = 1d;
						y = 0d;
						break;
				}
				// Example: LeftTop (x=0, y=1) with Width 100 and Height 50 gives basep+100xv,
				// basep, basep-50yv, basep-50yv+100xv, so the pick is the top-left corner; Center
				// gives ±50xv and ±25yv around it.
				points.Add(basep + yv * panelCreate.Height * (1d - y) + xv * panelCreate.Width * (1d - x));
				points.Add(basep + yv * panelCreate.Height * (1d - y) - xv * panelCreate.Width * x);
				points.Add(basep - yv * panelCreate.Height * y - xv * panelCreate.Width * x);
				points.Add(basep - yv * panelCreate.Height * y + xv * panelCreate.Width * (1d - x));
			}
			return SetPointsToFrame(points);
		}

		/// <summary>
		///      挖孔座標を枠にセットします。
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		protected bool SetPointsToFrame(PointArray points)
		{
			// The opening stays pending on the solid even when invalid; the return value is false
			// when IsOpeningError reports a problem, and the caller then flushes or cancels.
			// Without a solid it returns true and changes nothing.
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			bool b = true;
			if(solid != null) {
				solid.AddOpening(points);
				b = !solid.IsOpeningError();
			}
			return b;
		}

		/// <summary>
		///      枠のベクトルを取得します。
		/// </summary>
		/// <param name="xv">X軸ベクトル</param>
		/// <param name="yv">Y軸ベクトル</param>
		/// <param name="zv">Z軸ベクトル</param>
		protected void GetVectorOfFrame(ref Point xv, ref Point yv, ref Point zv)
		{
			// When the entity is not a PolyfaceSolid, the caller's vectors are left as passed in.
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			if(solid != null) {
				xv = solid.Vector;
				yv = solid.YVector;
				zv = solid.Normal;
			}
		}

		/// <summary>
		///      挖孔作成コマンドが実行されたときに発生するイベントです。
		/// </summary>
		protected void ClickContextMenuItemCreate(object sender, EventArgs e)
		{
			panelEdit.EditType = OpeningEditPanel.OpeningEditType.Create;
			panelCreate.Enabled = true;
			// Clearing the picks and resetting the base point starts a fresh corner or placement
			// sequence; rubbers are hidden because in this mode the preview is the solid itself.
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			SelectItem = selectPoint;
			rubberItem.Visible = false;
			SetOperationMessage();
		}

		/// <summary>
		///      挖孔移動コマンドが実行されたときに発生するイベントです。
		/// </summary>
		protected void ClickContextMenuItemMove(object sender, EventArgs e)
		{
			panelEdit.EditType = OpeningEditPanel.OpeningEditType.Move;
			panelCreate.Enabled = false;
			// A null SelectItem means only tracker clicks act; EditType is set first because
			// CreateTrackers reads it to choose which trackers to build.
			SelectItem = null;
			CreateTrackers();
			CreateRubbers();
			SetOperationMessage();
		}

		/// <summary>
		///      挖孔削除コマンドが実行されたときに発生するイベントです。
		/// </summary>
		protected void ClickContextMenuItemDelete(object sender, EventArgs e)
		{
			panelEdit.EditType = OpeningEditPanel.OpeningEditType.Delete;
			panelCreate.Enabled = false;
			SelectItem = null;
			CreateTrackers();
			CreateRubbers();
			SetOperationMessage();
		}

		/// <summary>
		///      Trackerのクリック時に発生するイベントです。
		/// </summary>
		public void TrackerModifyOnAxisClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// For a CursorName of "Opening[1].Line[2]", moveOpeningIndex becomes 1 and moveIndex
			// becomes 2.
			moveOpeningIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 0);
			moveIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 1);
			int i = moveIndex;
			int pi;
			if(i == openingList[moveOpeningIndex].Count - 1) pi = 0;
			else pi = i + 1;
			Point p1 = openingList[moveOpeningIndex][i];
			Point p2 = openingList[moveOpeningIndex][pi];
			// moveVector starts as the edge direction from corner i to corner pi.
			Math.Line line = new Math.Line(p1, p2);
			moveVector = line.Vector;
			{
				PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
				Point zv = new Point(), xv = new Point();
				if(solid != null) {
					xv = solid.Vector;
					zv = solid.Normal;
				}
				// Rotating 90 degrees about the reversed normal turns the edge direction into an
				// in-plane perpendicular; the reversal decides which side counts as positive drag.
				zv = -zv;
				moveVector.RotateV(zv, 90d);
			}
			// Trackers are removed during the drag so only the axis selector responds;
			// OnSelectVectorOnAxis recreates them.
			ClearTracker();
			SelectItem = selectVectorOnAxis;
			// The axis is anchored at the clicked edge midpoint, which is the tracker's position.
			selectVectorOnAxis.SetAxis(DrawingMode.Model, tracker.Point, moveVector);
			SetOperationMessage();
		}

		/// <summary>
		///      Trackerのクリック時に発生するイベントです。
		/// </summary>
		public void TrackerMoveClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			moveOpeningIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 0);
			ClearTracker();
			// Clearing drops a base point chosen for an earlier move, so this move starts from the
			// opening center.
			baseSelectPoint.Clear();
			// A separate tracker at the center lets the user pick a different base; clicking it
			// hands input to baseSelectPoint.
			basePointTracker = new Tracker();
			basePointTracker.LayoutID = selectEntity[0].Layout.LayoutID;
			basePointTracker.Name = "MoveBasePoint";
			basePointTracker.Clicked += new TrackerEventHandler(TrackerMoveBasePointClickedEvent);
			basePointTracker.ToolTipText = "修改要移动对象的基点。";
			basePointTracker.ClientColorNo = SystemColorNo.MoveBasePointTracker;
			basePointTracker.Viewport = selectEntity[0].Viewport;
			Point p = openingList[moveOpeningIndex].CenterPoint;
			basePointTracker.Point = p;
			AddTracker(basePointTracker);
			SelectItem = selectPoint;
			// Rubber-banding starts at the clicked center; OnMovePoint offsets from that center
			// unless baseSelectPoint holds a point.
			selectPoint.SetBasePoint(tracker.Point);
			SetOperationMessage();
		}

		/// <summary>
		///      Trackerのクリック時に発生するイベントです。
		/// </summary>
		public void TrackerMoveBasePointClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// Both pickers are cleared and the preview cancelled, so the opening returns to its
			// committed place while the new base is chosen; the tracker stays hidden until that
			// pick finishes or OnBack restores it.
			selectPoint.Clear();
			baseSelectPoint.Clear();
			SelectItem = baseSelectPoint;
			if(basePointTracker != null) basePointTracker.Visible = false;
			CancelUpdateEntities();
			rubberItem.Visible = false;
			SetOperationMessage();
		}

		/// <summary>
		///      Trackerのクリック時に発生するイベントです。
		/// </summary>
		public void TrackerDeleteClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			moveOpeningIndex = StringConvert.GetParameterBracketToInt(tracker.CursorName, 0);
			ClearTracker();
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			if(solid != null) {
				// The opening is removed and flushed at once, making each deletion its own undo
				// step. Trackers are rebuilt because later openings shift down one index.
				solid.RemoveOpeningAt(moveOpeningIndex);
			}
			FlushUpdateEntities();
			CreateTrackers();
			CreateRubbers();
		}

		/// <summary>
		///      編集モードが変更されたときに発生するイベントです。
		/// </summary>
		public void EditModeChangedEvent(object sender, EventArgs e)
		{
			// Pending previews and trackers from the old mode are dropped before the new mode is
			// set up.
			ClearTracker();
			CancelUpdateEntities();
			if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create) {
				panelCreate.Enabled = true;
				selectPoint.Clear();
				selectPoint.SetBasePoint();
				SelectItem = selectPoint;
				rubberItem.Visible = false;
			} else {
				panelCreate.Enabled = false;
				SelectItem = null;
				CreateTrackers();
				CreateRubbers();
			}
			SetOperationMessage();
		}

		/// <summary>
		///      作成モードが変更されたときに発生するイベントです。
		/// </summary>
		public void CreateModeChangedEvent(object sender, EventArgs e)
		{
			// Switching between corner and placement input discards a half-finished pick.
			CancelUpdateEntities();
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			SetOperationMessage();
		}

		/// <summary>
		///      フォームが表示されたときに発生するイベントです。
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel panel = new ContextPanel();
			// The boolean marks the button of the current mode; the create sub-panel wraps
			// panelCreate and is disabled outside Create mode.
			panel.AddButton("挖孔绘制", null, null, true, panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create, new EventHandler(ClickContextMenuItemCreate));
			panel.AddButton("挖孔移动", null, null, true, panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move, new EventHandler(ClickContextMenuItemMove));
			panel.AddButton("挖孔删除", null, null, true, panelEdit.EditType == OpeningEditPanel.OpeningEditType.Delete, new EventHandler(ClickContextMenuItemDelete));
			panel.AddSeparator();
			OpeningCreateContextPanel createPanel = new OpeningCreateContextPanel(panelCreate);
			if(panelEdit.EditType != OpeningEditPanel.OpeningEditType.Create) createPanel.Enabled = false;
			panel.AddControl(createPanel);
			contextForm.Panel = panel;
		}

		/// <summary>
		///      コマンドの状態を設定します。
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// Enabled only with exactly one selection and when Calc.IsNearZero rejects the
			// Point.Valvavan of its normal with the viewport normal; an entity that is neither
			// solid nor cube keeps a default Point for n.
			status.Enabled = false;
			if(selectEntity.Count == 1) {
				Point n = new Point();
				PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
				Cube cube = selectEntity[0].Entity as Cube;
				if(solid != null) n = solid.Normal;
				else if(cube != null) n = cube.Normal;
				double d = Point.Valvavan(n, selectEntity[0].Viewport.Normal);
				if(!Calc.IsNearZero(d)) status.Enabled = true;
			}
		}

		/// <summary>
		///      コマンドが開始されたときに発生するイベントです。
		/// </summary>
		/// <param name="cmd">引数リスト(コマンド名)</param>
		/// <param name="args">引数リスト(後続の引数リスト)</param>
		/// <param name="selectEntity">選択アイテム</param>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any selection count other than one makes the command refuse to start.
			if(selectEntity.Count != 1) return false;
			this.selectEntity = selectEntity;
			AddPanel(panelEdit = new OpeningEditPanel(), 10);
			AddPanel(panelCreate = new OpeningCreatePanel(), 10);
			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Normal;
			selectVectorOnAxis = new SelectVectorOnAxis();
			baseSelectPoint = new SelectPoint() { CursorName = "SelectPointMoveBasePoint" };
			baseSelectPoint.SelectMode = SelectPoint.SelectModeFlags.Normal;
			rubberItem = new RubberOfPrimitive();
			rubberItem.SetFixColor(Application.SystemColors.Rubber);
			// SelectItem starts as the entity selection; OnStart replaces it by mode.
			SelectItem = this.selectEntity;
			panelEdit.PanelChanged += new EventHandler(EditModeChangedEvent);
			panelCreate.RadioChanged += new EventHandler(CreateModeChangedEvent);
			basePointTracker = null;
			newEntities = new Databases.DbEntities();
			return true;
		}

		/// <summary>
		///      コマンドが実行準備に入ったときに発生するイベントです。
		/// </summary>
		public override void OnStart()
		{
			// The exact type is compared, so only a plain Cube is converted; it is replaced by a
			// new PolyfaceSolid, deleted, flushed, and selectEntity is repointed at the new entity
			// with the original layout and viewport.
			if(selectEntity[0].Entity.GetType() == typeof(Cube)) {
				Layout layout = selectEntity[0].Layout;
				Viewport viewport = selectEntity[0].Viewport;
				Cube cube = selectEntity[0].Entity as Cube;
				selectEntity.Clear();
				newEntities.Clear();
				CreatePolyfaceSolid(cube);
				cube.Delete();
				FlushUpdateEntities();
				selectEntity.Add(newEntities, layout, viewport);
			}
			// The rubber item is registered once here; later code only refills it and toggles its
			// visibility.
			AddRubberItem(rubberItem);
			if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create) {
				panelCreate.Enabled = true;
				SelectItem = selectPoint;
				rubberItem.Visible = false;
			} else {
				panelCreate.Enabled = false;
				SelectItem = null;
				CreateTrackers();
				CreateRubbers();
			}
			SetOperationMessage();
		}

		/// <summary>
		///      コマンドが実行終了したときに発生するイベントです。
		/// </summary>
		public override void OnEnd()
		{
			// If nothing beyond the conversion made in OnStart was kept, FlushCount is 1 and
			// undoing it brings the original cube back.
			if(isReplaceToPolyfaceSolid == true && FlushCount == 1) Undo();
		}

		/// <summary>
		///      コマンド実行中にリターンキー(エンターキー)がクリックされた時に発生するイベントです。
		/// </summary>
		public override void OnEnter()
		{
			CommandEnd();
		}

		/// <summary>
		///      コマンド実行可能時にリターンキー(エンターキー)がクリックされた時に発生するイベントです。
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		///      コマンド実行中にバックキー(アンドゥ処理)がクリックされた時に発生するイベントです。
		/// </summary>
		public override void OnBack()
		{
			// Outside Create mode, Back abandons a drag or move pick and returns to tracker
			// selection. During a base-point pick it returns to moving from the center. Otherwise
			// it undoes the last flush, or ends the command when nothing has been flushed.
			if(panelEdit.EditType != OpeningEditPanel.OpeningEditType.Create) {
				if(SelectItem == selectPoint || SelectItem == selectVectorOnAxis) {
					CancelUpdateEntities();
					CreateTrackers();
					CreateRubbers();
					SelectItem = null;
				} else if(SelectItem == baseSelectPoint) {
					Point p = openingList[moveOpeningIndex].CenterPoint;
					selectPoint.SetBasePoint(p);
					SelectItem = selectPoint;
					if(basePointTracker != null) basePointTracker.Visible = true;
				} else if(FlushCount == 0) {
					CommandEnd();
				} else {
					Undo();
					CreateTrackers();
					CreateRubbers();
				}
			} else if(FlushCount == 0) {
				CommandEnd();
			} else {
				Undo();
			}
			// After a conversion, an undo that reaches FlushCount 0 has undone the conversion
			// itself, so the command ends.
			if(newEntities.Count > 0 && FlushCount == 0) {
				CommandEnd();
			}
			SetOperationMessage();
		}

		/// <summary>
		///      コマンド実行中にバックキー(アンドゥ処理)がクリックされた時に発生するイベントです。
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is disabled between the two corner picks in Create mode.
			if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create && selectPoint.Count != 0) status.Enabled = false;
			else status.Enabled = true;
		}

		/// <summary>
		///      点が選択されようとしているときに発生するイベントです。
		/// </summary>
		/// <param name="tempItem">仮選択アイテム</param>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			// A point is accepted only when Calc.IsNearZero rejects the Point.Valvavan of the
			// solid's normal with the viewport normal, or with the pick's own normal when it has
			// no viewport.
			Point xv = new Point();
			Point yv = new Point();
			Point zv = new Point();
			GetVectorOfFrame(ref xv, ref yv, ref zv);
			double d;
			if(tempItem.Viewport != null) {
				d = Point.Valvavan(zv, tempItem.Viewport.Normal);
			} else {
				d = Point.Valvavan(zv, tempItem.Normal);
			}
			return !Calc.IsNearZero(d);
		}

		/// <summary>
		///      点が移動されているときに発生するイベントです。
		/// </summary>
		/// <param name="tempItem">仮選択アイテム</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Create previews appear once the first corner is fixed in corner mode, or before any
			// pick in placement mode.
			if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create) {
				if(panelCreate.RadioType == 0) {
					if(selectPoint.Count == 1) {
						SetOpening(selectPoint[0], tempItem);
					}
				} else if(panelCreate.RadioType == 1) {
					if(selectPoint.Count == 0) {
						SetOpening(tempItem);
					}
				}
			} else if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move) {
				if(SelectItem == baseSelectPoint) CreateRubbers();
				else {
					// Example: center (10,10) and cursor (25,10) shift every corner by (15,0); a
					// chosen base point replaces the center in this subtraction.
					Point center = openingList[moveOpeningIndex].CenterPoint;
					Point offsetp = tempItem.Point - center;
					if(baseSelectPoint != null && baseSelectPoint.Count > 0) {
						offsetp = tempItem.Point - baseSelectPoint[0].Point;
					}
					PointArray temp = new PointArray();
					for(int i = 0; i < openingList[moveOpeningIndex].Count; i++) {
						Point p = openingList[moveOpeningIndex][i] + offsetp;
						temp.Add(p);
					}
					PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
					// Cancelling before setting makes each preview start from the committed shape.
					CancelUpdateEntities();
					if(solid != null) {
						solid.SetOpeningPoints(moveOpeningIndex, temp);
					}
					CreateRubbers();
				}
			}
		}

		/// <summary>
		///      選択中の点が変更されたときに発生するイベントです。
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			string itemName = null;
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			if(solid != null) itemName = "多边形柱";
			if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Create) {
				if(panelCreate.RadioType == 0) {
					if(selectPoint.Count == 0) {
						CancelUpdateEntities();
						selectPoint.SetBasePoint();
					} else if(selectPoint.Count == 1) {
						selectPoint.SetBasePoint(selectPoint[0].Point);
						selectPoint.Panel.AnglePitch = "X,Y";
						selectPoint.Panel.LengthPitchModel = 0d;
					} else if(selectPoint.Count == 2) {
						// The final picks re-apply the opening; success flushes it, failure
						// cancels it and shows an error naming the solid (itemName is null without
						// one). Either way the picks reset for the next opening.
						if(SetOpening(selectPoint[0], selectPoint[1])) {
							FlushUpdateEntities();
						} else {
							CancelUpdateEntities();
							Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制挖孔。", itemName));
						}
						selectPoint.Clear();
						selectPoint.SetBasePoint();
					}
				} else if(panelCreate.RadioType == 1) {
					if(selectPoint.Count == 1) {
						if(SetOpening(selectPoint[0])) {
							FlushUpdateEntities();
						} else {
							CancelUpdateEntities();
							Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制挖孔。", itemName));
						}
						selectPoint.Clear();
					}
				}
			} else if(panelEdit.EditType == OpeningEditPanel.OpeningEditType.Move) {
				// Finishing a base-point pick makes it selectPoint's base and moves the tracker
				// there; the early return avoids flushing the still-unmoved opening.
				if(SelectItem == baseSelectPoint) {
					SelectedPoint temp = baseSelectPoint[0];
					selectPoint.SetBasePoint(temp.Point);
					SelectItem = selectPoint;
					if(basePointTracker != null) {
						basePointTracker.Visible = true;
						basePointTracker.Point = temp.Point;
					}
					SetOperationMessage();
					return;
				}
				// OnMovePoint has already applied the moved corners, so they are kept or discarded
				// according to IsOpeningError.
				bool b = false;
				if(solid != null) b = solid.IsOpeningError();
				if(b) {
					CancelUpdateEntities();
					Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制挖孔。", itemName));
				} else FlushUpdateEntities();
				SelectItem = null;
				CreateTrackers();
				CreateRubbers();
			}
			SetOperationMessage();
		}

		/// <summary>
		///      選択中のベクトルが変更されたときに発生するイベントです。
		/// </summary>
		/// <param name="tempItem">仮選択アイテム</param>
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			int pi;
			{
				int i = moveIndex;
				if(i == openingList[moveOpeningIndex].Count - 1) pi = 0;
				else pi = i + 1;
			}
			// The working copy is taken from the snapshot; both corners of the edge move by
			// moveVector times the dragged value, so the edge shifts parallel and its two
			// neighbours stretch.
			PointArray temp = new PointArray();
			temp.Add(openingList[moveOpeningIndex]);
			{
				int i = moveIndex;
				// Example: corners (0,0),(100,0),(100,50),(0,50), edge 1, moveVector (1,0), value
				// 20 moves corners 1 and 2 to (120,0) and (120,50).
				temp[i] += moveVector * tempItem.Value;
			}
			temp[pi] += moveVector * tempItem.Value;
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			CancelUpdateEntities();
			if(solid != null) {
				solid.SetOpeningPoints(moveOpeningIndex, temp);
			}
			CreateRubbers();
		}

		/// <summary>
		///      ベクトルが選択されようとしているときに発生するイベントです。
		/// </summary>
		/// <param name="tempItem">仮選択アイテム</param>
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			// Commits or rejects the resize previewed by OnMoveVectorOnAxis, then returns to
			// tracker selection.
			bool b = false;
			string itemName = null;
			PolyfaceSolid solid = selectEntity[0].Entity as PolyfaceSolid;
			if(solid != null) itemName = "多边形柱";
			if(solid != null) b = solid.IsOpeningError();
			if(b) {
				CancelUpdateEntities();
				Message.Error(string.Format("{0}范围以外以及要打断{0}时无法绘制挖孔。", itemName));
			} else FlushUpdateEntities();
			SelectItem = null;
			CreateTrackers();
			CreateRubbers();
			SetOperationMessage();
		}

		/// <summary>
		///      座標選択が離れたときに発生するイベントです。
		/// </summary>
		public override void OnLeavePoint()
		{
			// Moving the cursor away discards any pending preview.
			CancelUpdateEntities();
		}

		/// <summary>
		///      立方体を多面体柱に変更します。
		/// </summary>
		/// <param name="cube">立方体</param>
		private void CreatePolyfaceSolid(Cube cube)
		{
			// The solid takes the cube's common members, normal and vector; each Primitives.Cube
			// primitive supplies four lower-face edge points for the polyface and the centers for
			// the lower and upper planes.
			PolyfaceSolid solid = CreateEntity(typeof(PolyfaceSolid)) as PolyfaceSolid;
			solid.CopyCommonMember(cube);
			solid.Normal = cube.Normal;
			solid.Vector = cube.Vector;
			foreach(Primitive pi in cube.CreatePrimitiveList()) {
				Primitives.Cube cp = pi as Primitives.Cube;
				if(cp != null) {
					PointArray d = new PointArray();
					d.Add(cp.ShapeOfLower.get_Edge(0));
					d.Add(cp.ShapeOfLower.get_Edge(1));
					d.Add(cp.ShapeOfLower.get_Edge(2));
					d.Add(cp.ShapeOfLower.get_Edge(3));
					Polyface p = solid.Polyface;
					p.Point = cube.CenterPoint;
					p.Normal = solid.Normal;
					p.Vector = solid.Vector;
					p.SetPoints(d);
					solid.Polyface = p;
					Plane lp = new Plane();
					lp.Point = cp.ShapeOfLower.Center;
					lp.Normal = solid.Normal;
					solid.PlaneOfLower = lp;
					Plane up = new Plane();
					up.Point = cp.ShapeOfUpper.Center;
					up.Normal = solid.Normal;
					solid.PlaneOfUpper = up;
				}
			}
			solid.HideRidgeline = true;
			// ArrangeBaseID 0–2 is kept with the cube's base point, 3–6 becomes 0 at the lower
			// center, and 7–10 becomes 1 at the upper center; for example, 8 maps to 1. Values
			// above 10 leave the new solid's defaults.
			if(cube.ArrangeBaseID <= 2) {
				solid.ArrangeBaseID = cube.ArrangeBaseID;
				solid.BasePoint = cube.BasePoint;
			} else if(cube.ArrangeBaseID >= 3 && cube.ArrangeBaseID <= 6) {
				solid.ArrangeBaseID = 0;
				solid.BasePoint = cube.CenterPointOfLower;
			} else if(cube.ArrangeBaseID >= 7 && cube.ArrangeBaseID <= 10) {
				solid.ArrangeBaseID = 1;
				solid.BasePoint = cube.CenterPointOfUpper;
			}
			solid.SetCustomProperties(cube.GetCustomProperties());
			// Recorded in newEntities so OnStart can reselect it, and flagged for OnEnd.
			newEntities.Add(FindEntity(solid.ID));
			isReplaceToPolyfaceSolid = true;
		}

	}
}
