/*
 * Lets the user pick cells of a table entity by clicking or dragging, and then change their format
 * in a dialog. The command works on one chart: the first selected Chart that has no workbook.
 * Mouse handlers turn screen points into SelectedPoints and pass them to SelectRectangle.
 * SelectRectangle widens each rectangle over merged cells and marks the cells as either hover
 * (SelectingTmp) or committed (Selecting), and AddRubber redraws their outline. Committed
 * rectangles are also stored in addresslist, so BACKSPACE can remove them one at a time. ENTER
 * opens the format dialog and applies the result with undo data; a second ENTER ends the command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// ChartFormatコマンドの実装
	/// </summary>
	public class ChartFormat : Command
	{
		#region	フィールド

		/// <summary>
		/// The entity selection passed to OnInitialize, kept so OnEnd can clear it.
		/// </summary>
		SelectEntity		selectEntity;
		SelectPoint			selectPoint;
		/// <summary>
		/// The single chart being formatted, taken from the first selected Chart without a
		/// workbook; most handlers dereference it without a null check.
		/// </summary>
		Chart				chartEntity;
		/// <summary>
		/// Viewport of that chart's selection, or null when it was picked directly on paper;
		/// GetSelectedPoint and AddRubber use it for projection and drawing.
		/// </summary>
		Viewport			viewport;
		/// <summary>
		/// Rubber items currently shown; AddRubber removes and replaces them on each redraw, so the
		/// list holds at most one item.
		/// </summary>
		List<RubberOfCellLine>			rubberItems;
		/// <summary>
		/// Committed rectangles in pick order, each stored as {start, end} after normalising and
		/// widening over merged cells; BACKSPACE pops the last entry.
		/// </summary>
		List<ChartCellAddress[]>		addresslist;
		/// <summary>
		/// Anchor point of the current click or drag, or of the hovered cell; OnMouseUp sets it to
		/// null.
		/// </summary>
		SelectedPoint		selPoint1Tmp;
		/// <summary>
		/// Current far corner of a drag; OnMouseDrag needs it to unmark the previous hover
		/// rectangle before marking the new one.
		/// </summary>
		SelectedPoint		selPoint2Tmp;
		ChartFormatSettingDialog		dialog;
		ChartFormatPanel		panel;
		/// <summary>
		/// Set by OnMouseDrag; OnMouseUp reads it to choose between committing a rectangle and
		/// committing a single clicked cell.
		/// </summary>
		bool		areamodeflg;
		/// <summary>
		/// True right after a format was applied; while true, the next ENTER ends the command
		/// instead of opening the dialog again. Mouse down and BACKSPACE clear it.
		/// </summary>
		bool		enterokflg;

		#endregion


		#region	コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChartFormat()
		{
		}

		#endregion


		#region	Panelのイベント処理
		/// <summary>
		/// AppendMode ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnButtonAppendModeClick(Object sender, EventArgs e)
		{
			// Turning append mode off drops every earlier pick, so the next click starts a new
			// selection; turning it on keeps them.
			if (!(this.panel.AppendMode))
			{
				this.chartEntity.ClearSelecting();
				this.chartEntity.ClearSelectingTmp();
			}
			this.AddRubber();
			return;
		}

		/// <summary>
		/// AppendMode 状態更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnAppendModeUpdateState(Object sender, EventArgs e)
		{
			// Only the hover marks are dropped here; committed cells stay selected, unlike in the
			// button click handler.
			if (!(this.panel.AppendMode))
			{
				this.chartEntity.ClearSelectingTmp();
			}
			this.AddRubber();
			return;
		}
		/// <summary>
		/// ClearSelectionボタンクリック処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnClearSelectionClicked(Object sender, EventArgs e)
		{
			// Clears committed and hover marks on the chart cells but leaves addresslist
			// unchanged, so a later BACKSPACE replays the stored rectangles.
			this.chartEntity.ClearSelecting();
			this.chartEntity.ClearSelectingTmp();
			this.AddRubber();
			return;
		}
		#endregion

		#region　マウス等でSelectedPointを取得
		/// <summary>
		/// マウス座標からSelectedPoint取得
		/// </summary>
		/// <param name="drawingPanel"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		private SelectedPoint		GetSelectedPoint(DrawingPanel drawingPanel, Point point)
		{
			// Builds a SelectedPoint for a raw mouse position without snapping: the search fields
			// are left empty, and every point property gets the same projected point.
			SelectedPoint		selPoint;
			ValleLia.Math.Point		projectPoint;
			ValleLia.Math.Point		point1;
			ValleLia.Math.Point		point2;
			ValleLia.Math.Point		modelPoint;

			selPoint = new SelectedPoint();

			// Empty base point passed to the viewport projection calls below.
			point2 = ValleLia.Math.Point.Empty;
			modelPoint = drawingPanel.PointToPaper(point);
			// Without a viewport the paper point is used as is; with one, the point goes to model
			// space and is then projected by one of two methods, chosen by the viewport's
			// PointReviseOnPaper setting.
			if (viewport == null) {
				projectPoint = modelPoint;
			}
			else {
				if (viewport.PointReviseOnPaper) {
					point1 = viewport.PointToModel(modelPoint);
					projectPoint = viewport.ProjectPoint(point2, point1);
				}
				else {
					point1 = viewport.PointToModel(modelPoint);
					projectPoint = viewport.ProjectPointToBasePlaneOnPaper(point2, point1);
				}
			}
			selPoint.DrawingPanel = drawingPanel;
			// Layout is looked up by the panel's LayoutID, so the panel must belong to a known
			// layout.
			selPoint.Layout = base.Layouts[drawingPanel.LayoutID];
			selPoint.Viewport = viewport;
			selPoint.SearchEntity = null;
			selPoint.SearchPropertyName = string.Empty;
			selPoint.SearchPointType = SearchPointType.None;
			selPoint.Entity = null;
			selPoint.PropertyName = string.Empty;
			selPoint.SearchPoint = projectPoint;
			selPoint.ProjectPoint = projectPoint;
			selPoint.RevisePoint = projectPoint;
			selPoint.Point = projectPoint;

			return		selPoint;
		}
		#endregion

		#region	コマンドの初期化処理
		/// <summary>
		/// コマンドステータスの設定
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <param name="status"></param>
		public static void		OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// Enabled when nothing is preselected, because the command can then start and stop on
			// its own. With a selection, it is enabled only if at least one selected Chart has no
			// workbook; charts with a workbook do not count.
			status.Enabled = false;

			if (selectEntity.Count > 0)
			{
				for (int cnt = 0; cnt < selectEntity.Count; ++cnt)
				{
					if (selectEntity[cnt].Entity is Chart)
					{
						Chart chart = (Chart)selectEntity[cnt].Entity;
						if (!chart.HaveWorkBook())
						{
							status.Enabled = true;
							break;
						}
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}
		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <param name="selectEntity"></param>
		/// <returns></returns>
		public override bool	OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether anything was preselected; OnStart ends the command at
			// once when it is false.
			ObjectStart = (selectEntity.Count > 0);
			EnterByObjectStart = false;

			//ContextPanel の登録
			this.panel = new ChartFormatPanel();
			// Both panel events share the handlers that clear or keep the selection when append
			// mode changes.
			this.panel.ButtonAppendModeClick += new EventHandler(OnButtonAppendModeClick);
			this.panel.AppendModeUpdateState += new EventHandler(OnAppendModeUpdateState);
			base.AddPanel(panel, 20);

			//選択した図形を保持
			this.selectEntity = selectEntity;
			//親チャートを取得。最初に選択した集合図形を保持。
			this.chartEntity = this.FindChartEntity(selectEntity);

			//マウス座標を保持
			this.selectPoint = new SelectPoint();
			// Point search is turned off, which matches GetSelectedPoint leaving its search fields
			// empty.
			this.selectPoint.Panel.Search = false;

			rubberItems = new List<RubberOfCellLine>();
			addresslist = new List<ChartCellAddress[]>();
			selPoint2Tmp = null;

			// Runs after FindChartEntity, which reads the selection's items. Because
			// this.selectEntity is the same object, it is emptied as well.
			selectEntity.Clear();

			areamodeflg = false;

			enterokflg = false;

			return		true;
		}

		/// <summary>
		/// コマンドスタート
		/// </summary>
		public override void	OnStart()
		{
			// With nothing preselected there is no chart to work on, so the command ends
			// immediately.
			if (!ObjectStart)
				base.CommandEnd();
			else
			{
				OperationMessage = "書式を変更する表のセルを指定します";

				base.SelectItem = null;
			}
		}
		#endregion

		#region	コマンド終了処理
		/// <summary>
		/// コマンド終了
		/// </summary>
		public override void	OnEnd()
		{
			// The selection was already cleared in OnInitialize; this only repeats the clear when
			// nothing was preselected.
			if (!ObjectStart)
			{
				this.selectEntity.Clear();
			}

			// Only the local lists are emptied here; RemoveRubberItem is not called.
			this.rubberItems.Clear();

			this.addresslist.Clear();

			GC.KeepAlive(this);
		}
		#endregion
		
		#region	マウス動作

		/// <summary>
		/// マウスダウン
		/// </summary>
		/// <param name="drawingPanel"></param>
		/// <param name="point"></param>
		public override void	OnMouseDown(DrawingPanel drawingPanel, Point point)
		{
			// Any new pick cancels the "just applied" state, so the next ENTER opens the dialog
			// again.
			enterokflg = false;
			#region	マウスダウン
			//クリックモードの場合		区域選択モードでない場合		選択をリセット
			if (!(this.panel.AppendMode))
			{
				this.chartEntity.ClearSelecting();
				this.chartEntity.ClearSelectingTmp();
			}

			SelectedPoint		point2;
			SelectedPoint		point1;

			// Both corners start on the pressed point. A press without a drag therefore selects
			// one cell, and a drag moves only selPoint2Tmp.
			point1 = GetSelectedPoint(drawingPanel, point);
			point2 = GetSelectedPoint(drawingPanel, point);

			this.selPoint1Tmp = point1;
			this.selPoint2Tmp = point2;

			SelectedPoint		selPoint;

			selPoint = point1;
			// Marks the pressed cell as hover only (TempFlag true); it is committed in OnMouseUp.
			this.SelectRectangle(selPoint, selPoint, false, true);
			this.AddRubber();
			#endregion
		}

		/// <summary>
		/// マウスドラッグ
		/// </summary>
		/// <param name="drawingPanel"></param>
		/// <param name="point"></param>
		public override void	OnMouseDrag(DrawingPanel drawingPanel, Point point)
		{
			#region	マウスドラッグ
			// Marks the gesture as a rectangle pick for OnMouseUp.
			this.areamodeflg = true;
			// Unmarks the previous hover rectangle with the old corner before selPoint2Tmp moves.
			// Without this step the hover marks would build up along the drag path.
			this.SelectRectangle(this.selPoint1Tmp, this.selPoint2Tmp, true, true);
			SelectedPoint selPoint = GetSelectedPoint(drawingPanel, point);
			this.selPoint2Tmp = selPoint;
			this.SelectRectangle(this.selPoint1Tmp, selPoint, false, true);
			this.AddRubber();
			#endregion
		}

		/// <summary>
		/// マウスムーブ
		/// </summary>
		/// <param name="drawingPanel"></param>
		/// <param name="point"></param>
		public override void	OnMouseMove(DrawingPanel drawingPanel, Point point)
		{
			#region　マウスムーブ
			// Hover feedback runs in append mode, or while nothing is committed yet. In plain mode
			// with a committed selection, moving the mouse changes nothing.
			if (this.panel.AppendMode || !(this.chartEntity.IsSelecting(false)))
			{
				//選択リセット
				if (this.selPoint1Tmp != null)
				{
					// Unmarks the previously hovered cell. selPoint1Tmp is null after a mouse up,
					// so this step is skipped once.
					this.SelectRectangle(this.selPoint1Tmp, this.selPoint1Tmp, true, true);
				}
				SelectedPoint selPoint = GetSelectedPoint(drawingPanel, point);
				this.selPoint1Tmp = selPoint;
				//ドラッグ処理
				this.SelectRectangle(selPoint, selPoint, false, true);
				this.AddRubber();
			}
			#endregion
		}

		/// <summary>
		/// マウスアップ
		/// </summary>
		/// <param name="drawingPanel"></param>
		/// <param name="point"></param>
		public override void	OnMouseUp(DrawingPanel drawingPanel, Point point)
		{
			#region	マウスアップ
			SelectedPoint selPoint;
			// Each branch first removes the hover marks and then commits with TempFlag false. That
			// sets Selecting and stores the rectangle in addresslist.
			if (this.areamodeflg)
			{
				//区域選択モード
				this.SelectRectangle(this.selPoint1Tmp, this.selPoint2Tmp, true, true);
				selPoint = GetSelectedPoint(drawingPanel, point);
				this.selPoint2Tmp = selPoint;
				this.SelectRectangle(this.selPoint1Tmp, selPoint, false, false);
			}
			else
			{
				//クリックモード
				this.SelectRectangle(this.selPoint1Tmp, this.selPoint1Tmp, true, true);
				selPoint = GetSelectedPoint(drawingPanel, point);
				this.selPoint1Tmp = selPoint;
				this.SelectRectangle(selPoint, selPoint, false, false);
			}
			// Clearing both anchors lets the next mouse move start hover handling without trying
			// to unmark a stale rectangle.
			this.selPoint1Tmp = null;
			this.selPoint2Tmp = null;

			this.AddRubber();
			#endregion
		}
		#endregion

		#region ENTER/BACKSPACE処理
		/// <summary>
		/// 図形選択時に呼ばれるコールバック
		/// 図形の種類に応じてコマンド固有の処理を行いたい場合はここで実装する
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool	OnSelectingEntity(DbEntity entity)
		{
			// Only Chart entities can be picked while the command runs.
			if (!(entity is Chart))
				return		false;
			else
				return		true;
		}

		/// <summary>
		/// ENTER
		/// </summary>
		public override void	OnEnter()
		{
			#region ENTER処理
			// The dialog opens only when the chart has committed cells and the last ENTER did not
			// just apply a format; in every other case ENTER ends the command.
			if (null != this.chartEntity && this.chartEntity.IsSelecting(false) && !(this.enterokflg))
			{
				ChartForm chartForm;
				Point pnt;
				chartForm = this.chartEntity.ChartForm;
				// Hover marks are removed first so only committed cells reach the dialog and the
				// outline.
				this.chartEntity.ClearSelectingTmp();
				this.AddRubber();

				dialog = new ChartFormatSettingDialog();
				dialog.Colors = this.Colors;
				dialog.Patterns = this.Patterns;
				dialog.Widths = this.Widths;
				// The font and line colours both start from the chart layer's pen colour; width
				// and pattern also come from the layer pen.
				dialog.FontLayerColorNo = this.chartEntity.LayerPenColor;
				dialog.LineLayerColorNo = this.chartEntity.LayerPenColor;
				dialog.LineLayerWidth = this.chartEntity.LayerPenWidth;
				dialog.LineLayerPattern = this.chartEntity.LayerPenPattern;
				// The cursor position is saved before the modal dialog opens and is restored after
				// it closes in both branches.
				pnt = Control.MousePosition;
				dialog.SetChartFormat(chartForm);

				if (ModalDialog.Show(dialog) == DialogResult.OK)
				{
					//Undo用の記憶
					SymbolListEditCellDataList	undolist = this.chartEntity.GetSymbolListEditCellDataList();

					ChartForm form = dialog.GetChartFormat();
					// The form returned by the dialog has its selection cleared before it is set
					// on the chart, so no cells stay selected after the change.
					form.ClearSelecting();
					this.chartEntity.ChartForm = form;

					this.chartEntity.UpdateDesignSymbol(undolist);

					// Commits the changed entities. This raises FlushCount, which OnBack checks to
					// decide whether BACKSPACE can undo.
					base.FlushUpdateEntities();
					
					// Sets up the next ENTER to end the command. addresslist is emptied, so
					// BACKSPACE goes to undo instead of dropping rectangles.
					this.enterokflg = true;
					Cursor.Position = pnt;
					this.addresslist.Clear();
					this.AddRubber();
				}
				else
				{
					// On cancel, the original form is set back with its selection cleared, and the
					// rubber and stored rectangles are dropped.
					chartForm.ClearSelecting();
					this.chartEntity.ChartForm = chartForm;
					this.enterokflg = false;
					Cursor.Position = pnt;
					this.AddRubber();
					this.rubberItems.Clear();
					this.addresslist.Clear();
				}
			}
			else
			{
				base.CommandEnd();
			}
			#endregion
		}

		/// <summary>
		/// ENTERステータス
		/// </summary>
		/// <param name="status"></param>
		public override void	OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// BACKSPACE
		/// </summary>
		public override void	OnBack()
		{
			this.enterokflg = false;
			#region BACKSPACE処理
			// BACKSPACE works in three steps: first it drops picked rectangles, then it undoes
			// applied formats, and when neither is left it ends the command and asks for the
			// entities to be reselected.
			if (this.addresslist.Count != 0)
			{
				this.BackAddressList(true);
			}
			else
			{
				if (base.FlushCount > 0)
				{
					base.Undo();
				}
				else
				{
					this.ReSelectOnEnd = true;
					base.CommandEnd();
				}
			}
			#endregion
		}

		/// <summary>
		/// BACKSPACEステータス
		/// </summary>
		/// <param name="status"></param>
		public override void	OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}
		#endregion

		#region　コンテキストフォーム
		/// <summary>
		/// コンテキストフォームが表示される直前に呼ばれるコールバック
		/// 表示されているコマンドパネルをセットする
		/// </summary>
		/// <param name="contextForm"></param>
		public override	void	OnShownContextForm(ContextForm contextForm)
		{
			// Builds the context menu panel from the command panel's state and wires it to the
			// same handlers, so both controls act alike.
			ChartFormatContext	panel = new ChartFormatContext();
			panel.InitContextPanel(this.panel);
			panel.ClearSelectionClicked += new EventHandler(OnClearSelectionClicked);
			panel.ButtonAppendModeClick += new EventHandler(OnButtonAppendModeClick);
			contextForm.Panel = panel;

			GC.KeepAlive(this);
		}

		#endregion

		#region	その他の処理
		/// <summary>
		/// 集合図形を抜き出す
		/// </summary>
		/// <param name="selectEntity"></param>
		public Chart FindChartEntity(SelectEntity selectEntity)
		{
			// Takes the first selected Chart without a workbook; charts with a workbook are
			// skipped. When the pick came through a viewport, the command uses this command's own
			// Viewports entry with the same ViewportID. Returns null when nothing qualifies.
			Chart chart;
			Viewport viewportTmp;
			foreach (SelectedEntity selectedEntity in selectEntity.Items)
			{
				chart = (selectedEntity.Entity as Chart);
				if (chart != null && chart.HaveWorkBook() == false)
				{
					viewportTmp = selectedEntity.Viewport;
					if (viewportTmp != null)
					{
						this.viewport = this.Viewports[viewportTmp.ViewportID];
					}
					GC.KeepAlive(this);
					return chart;
				}
			}
			return		null;
		}

		/// <summary>	
		/// ドラッグで選択処理
		/// </summary>
		/// <param name="selPoint1"></param>
		/// <param name="selPoint2"></param>
		/// <param name="ResetFlag"></param>
		/// <param name="TempFlag"></param>
		public void		SelectRectangle(SelectedPoint selPoint1, SelectedPoint selPoint2, bool ResetFlag, bool TempFlag)
		{
			#region ドラッグで選択処理
			// Maps two points to a cell rectangle, widens it until no merged cell crosses its
			// edge, and then sets or clears SelectingTmp (TempFlag) or Selecting. ResetFlag
			// chooses false or true. Committed calls (both flags false) also store the rectangle
			// in addresslist.
			if (this.chartEntity != null)
			{
				CellSide cellSide1 = CellSide.None;
				CellSide cellSide2 = CellSide.None;
				// GetCellAddress returns a cell address and reports in cellSide whether the point
				// lies inside a cell or in one of eight border regions around the grid. Both
				// lookups pass the first point's viewport.
				ChartCellAddress addr1 = this.chartEntity.GetCellAddress(selPoint1.Point, selPoint1.Viewport, ref cellSide1);
				ChartCellAddress addr2 = this.chartEntity.GetCellAddress(selPoint2.Point, selPoint1.Viewport, ref cellSide2);
				// This table replaces addresses for border regions. Top and any Top corner move a
				// row index to RowCount - 1, and Right and any Right corner move a column index to
				// ColumnCount - 1. Example in a 5x4 chart: anchor InCell at (2,1) and end point
				// TopRight give end (4,3), so the rectangle covers rows 2..4 and columns 1..3.
				if (cellSide1 == CellSide.Bottom)			//下外周部分
				{
					if (cellSide2 == CellSide.Bottom)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Top)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Left)
					{

					}
					else if (cellSide2 == CellSide.Right)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
				}
				else if (cellSide1 == CellSide.Top)		//上外周部分
				{
					addr1.RowIndex = this.chartEntity.RowCount - 1;
					if (cellSide2 == CellSide.Bottom)
					{

					}
					else if (cellSide2 == CellSide.Top)
					{

					}
					else if (cellSide2 == CellSide.Left)
					{

					}
					else if (cellSide2 == CellSide.Right)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{

					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{

					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
				}
				else if (cellSide1 == CellSide.Left)	//左外周部分
				{
					if (cellSide2 == CellSide.Bottom)
					{

					}
					else if (cellSide2 == CellSide.Top)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Left)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.Right)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
				}
				else if (cellSide1 == CellSide.Right)	//右外周部分
				{
					addr1.ColumnIndex = this.chartEntity.ColumnCount - 1;
					if (cellSide2 == CellSide.Bottom)
					{
						
					}
					else if (cellSide2 == CellSide.Top)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Left)
					{
						
					}
					else if (cellSide2 == CellSide.Right)
					{
						
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
				}
				else if (cellSide1 == CellSide.BottomLeft)		//左下外周部分
				{
					if (cellSide2 == CellSide.Bottom)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Top)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Left)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.Right)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						// Both points lie in the same outside corner, so no cell is marked. A
						// committed non-append call still forgets the earlier stored rectangles.
						if (!(TempFlag) && !(ResetFlag) && !(this.panel.AppendMode))
						{
							this.addresslist.Clear();
						}
						GC.KeepAlive(this);
						return;
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
				}
				else if (cellSide1 == CellSide.BottomRight)		//右下外周部分
				{
					addr1.ColumnIndex = this.chartEntity.ColumnCount - 1;
					if (cellSide2 == CellSide.Bottom)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Top)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Left)
					{
						
					}
					else if (cellSide2 == CellSide.Right)
					{
						
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						if (!(TempFlag) && !(ResetFlag) && !(this.panel.AppendMode))
						{
							this.addresslist.Clear();
						}
						GC.KeepAlive(this);
						return;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
				}
				else if (cellSide1 == CellSide.TopLeft)		//左上外周部分
				{
					addr1.RowIndex = this.chartEntity.RowCount - 1;
					if (cellSide2 == CellSide.Bottom)
					{
						
					}
					else if (cellSide2 == CellSide.Top)
					{
						
					}
					else if (cellSide2 == CellSide.Left)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.Right)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						if (!(TempFlag) && !(ResetFlag) && !(this.panel.AppendMode))
						{
							this.addresslist.Clear();
						}
						GC.KeepAlive(this);
						return;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
				}
				else if (cellSide1 == CellSide.TopRight)		//右上外周部分
				{
					addr1.RowIndex = this.chartEntity.RowCount - 1;
					addr1.ColumnIndex = this.chartEntity.ColumnCount - 1;
					if (cellSide2 == CellSide.Bottom)
					{
						
					}
					else if (cellSide2 == CellSide.Top)
					{
						
					}
					else if (cellSide2 == CellSide.Left)
					{
						
					}
					else if (cellSide2 == CellSide.Right)
					{
						
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{
						
					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						if (!(TempFlag) && !(ResetFlag) && !(this.panel.AppendMode))
						{
							this.addresslist.Clear();
						}
						GC.KeepAlive(this);
						return;
					}
				}
				else if (cellSide1 == CellSide.InCell)
				{
					if (cellSide2 == CellSide.Bottom)
					{

					}
					else if (cellSide2 == CellSide.Top)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.Left)
					{

					}
					else if (cellSide2 == CellSide.Right)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.BottomLeft)
					{

					}
					else if (cellSide2 == CellSide.BottomRight)
					{
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
					else if (cellSide2 == CellSide.TopLeft)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
					}
					else if (cellSide2 == CellSide.TopRight)
					{
						addr2.RowIndex = this.chartEntity.RowCount - 1;
						addr2.ColumnIndex = this.chartEntity.ColumnCount - 1;
					}
				}

				// Orders the corners so the start is not greater than the end. Example: a drag
				// from row 4 up to row 1 gives startRow 1 and endRow 4.
				int startRow = addr1.RowIndex;
				int startColumn = addr1.ColumnIndex;
				int endRow = addr2.RowIndex;
				int endColumn = addr2.ColumnIndex;
				ChartForm chartForm;
				int row;
				int col;
				if (startRow > endRow)
				{
					row = startRow;
					startRow = endRow;
					endRow = row;
				}
				if (startColumn > endColumn)
				{
					col = startColumn;
					startColumn = endColumn;
					endColumn = col;
				}

				chartForm = this.chartEntity.ChartForm;
				Boolean retryflg;

				// Widens the rectangle over merged cells. Each pass checks the first and last
				// column of every row, and the first and last row of every column. For a hidden
				// cell or a merge main cell it reads the joint's start address and span, with end
				// = start + count - 1. Example: a joint at (3,2) spanning 2 rows and 3 columns
				// ends at (4,4).
				do
				{
					retryflg = false;
					for (int r = startRow; r <= endRow; r++)
					{
						if (chartForm[r, startColumn].IsHide())
						{
							ChartCellJoint hidejoint;
							hidejoint = chartForm[r, startColumn].Joint;
							if (hidejoint.Address.RowIndex < startRow)
							{
								startRow = hidejoint.Address.RowIndex;
								retryflg = true;
							}
							if (hidejoint.Address.ColumnIndex < startColumn)
							{
								startColumn = hidejoint.Address.ColumnIndex;
								retryflg = true;
							}
							if (endRow < (hidejoint.Address.RowIndex - 1 + hidejoint.RowCount))
							{
								endRow = (hidejoint.Address.RowIndex - 1 + hidejoint.RowCount);
								retryflg = true;
							}
							if (endColumn < (hidejoint.Address.ColumnIndex - 1 + hidejoint.ColumnCount))
							{
								endColumn = (hidejoint.Address.ColumnIndex - 1 + hidejoint.ColumnCount);
								retryflg = true;
							}
							// Any growth breaks the current scan, and the do-while runs a new
							// pass, because the new edges can cross other merges. Bounds only
							// widen, so the loop stops after a pass that finds no joint reaching
							// outside.
							if (retryflg)
							{
								break;
							}
						}
						if (chartForm[r, endColumn].IsJointMainCell() || chartForm[r, endColumn].IsHide())
						{
							ChartCellJoint joint;
							joint = chartForm[r, endColumn].Joint;
							if (joint.Address.RowIndex < startRow)
							{
								startRow = joint.Address.RowIndex;
								retryflg = true;
							}
							if (joint.Address.ColumnIndex < startColumn)
							{
								startColumn = joint.Address.ColumnIndex;
								retryflg = true;
							}
							if (endRow < (joint.Address.RowIndex - 1 + joint.RowCount))
							{
								endRow = (joint.Address.RowIndex - 1 + joint.RowCount);
								retryflg = true;
							}
							if (endColumn < (joint.Address.ColumnIndex - 1 + joint.ColumnCount))
							{
								endColumn = (joint.Address.ColumnIndex - 1 + joint.ColumnCount);
								retryflg = true;
							}
							if (retryflg)
							{
								break;
							}
						}
					}
					for (int c = startColumn; c <= endColumn; c++)
					{
						if (chartForm[startRow, c].IsHide())
						{
							ChartCellJoint hidejoint;
							hidejoint = chartForm[startRow, c].Joint;
							if (hidejoint.Address.RowIndex < startRow)
							{
								startRow = hidejoint.Address.RowIndex;
								retryflg = true;
							}
							if (hidejoint.Address.ColumnIndex < startColumn)
							{
								startColumn = hidejoint.Address.ColumnIndex;
								retryflg = true;
							}
							if (endRow < (hidejoint.Address.RowIndex - 1 + hidejoint.RowCount))
							{
								endRow = (hidejoint.Address.RowIndex - 1 + hidejoint.RowCount);
								retryflg = true;
							}
							if (endColumn < (hidejoint.Address.ColumnIndex - 1 + hidejoint.ColumnCount))
							{
								endColumn = (hidejoint.Address.ColumnIndex - 1 + hidejoint.ColumnCount);
								retryflg = true;
							}
							if (retryflg)
							{
								break;
							}
						}
						if (chartForm[endRow, c].IsJointMainCell() || chartForm[endRow, c].IsHide())
						{
							ChartCellJoint joint;
							joint = chartForm[endRow, c].Joint;
							if (joint.Address.RowIndex < startRow)
							{
								startRow = joint.Address.RowIndex;
								retryflg = true;
							}
							if (joint.Address.ColumnIndex < startColumn)
							{
								startColumn = joint.Address.ColumnIndex;
								retryflg = true;
							}
							if (endRow < (joint.Address.RowIndex - 1 + joint.RowCount))
							{
								endRow = (joint.Address.RowIndex - 1 + joint.RowCount);
								retryflg = true;
							}
							if (endColumn < (joint.Address.ColumnIndex - 1 + joint.ColumnCount))
							{
								endColumn = (joint.Address.ColumnIndex - 1 + joint.ColumnCount);
								retryflg = true;
							}
							if (retryflg)
							{
								break;
							}
						}
					}
				} while (retryflg);

				// A committed pick in plain mode replaces the old selection; in append mode the
				// new cells are added to it.
				if (!(this.panel.AppendMode) && !(ResetFlag) && !(TempFlag))
				{
					chartForm.ClearSelecting();
				}
				for (row = startRow; row <= endRow; row++)
				{
					for (col = startColumn; col <= endColumn; col++)
					{
						if (TempFlag)
						{
							if (ResetFlag)
							{
								chartForm[row, col].SelectingTmp = false;
							}
							else
							{
								chartForm[row, col].SelectingTmp = true;
							}
						}
						else
						{
							if (ResetFlag)
							{
								chartForm[row, col].Selecting = false;
							}
							else
							{
								chartForm[row, col].Selecting = true;
							}
						}
					}
				}
				// Stores the widened rectangle rather than the raw clicked cells, so BACKSPACE
				// replays exactly what was marked.
				if (!TempFlag && !ResetFlag)
				{
					addr1.RowIndex = startRow;
					addr1.ColumnIndex = startColumn;
					addr2.RowIndex = endRow;
					addr2.ColumnIndex = endColumn;
					this.SetAddressList(addr1, addr2, this.panel.AppendMode);
				}
				this.chartEntity.ChartForm = chartForm;
				GC.KeepAlive(this);
			}
			#endregion
		}

		/// <summary>
		/// リバー
		/// </summary>
		public void AddRubber()
		{
			#region RubberPointの追加処理
			// Removes the previous outline before drawing a new one, so only one RubberOfCellLine
			// is registered at a time.
			foreach (RubberOfCellLine rubber in this.rubberItems)
			{
				this.RemoveRubberItem(rubber);
			}
			this.rubberItems.Clear();

			RubberOfCellLine		rubberOfCellLine;

			rubberOfCellLine = new RubberOfCellLine(this.viewport);
			// The chart fills this list with line segments of the marked cells for the given
			// viewport; the filled list then becomes the drawn rubber.
			List<ValleLia.Math.Point[]> points = rubberOfCellLine.PointsList;
			this.chartEntity.GetRubberOfCellLine(this.viewport, ref points);
			this.AddRubberItem(rubberOfCellLine);
			this.rubberItems.Add(rubberOfCellLine);
			this.SetRedrawRubber();
			#endregion
		}

		/// <summary>
		/// アドレス配列の設定
		/// </summary>
		/// <param name="Address1"></param>
		/// <param name="Address2"></param>
		/// <param name="appendMode"></param>
		public void		SetAddressList(ChartCellAddress Address1, ChartCellAddress Address2, bool appendMode)
		{
			#region 区域選択の座標を配列に記憶
			// Outside append mode each committed rectangle replaces the stored list; in append
			// mode it is added after the others.
			if (!(appendMode))
			{
				this.addresslist.Clear();
			}
			// Element 0 is the start corner and element 1 the end corner; BackAddressList reads
			// them in that order.
			ChartCellAddress[] address = new ChartCellAddress[2];
			address[0] = Address1;
			address[1] = Address2;
			this.addresslist.Add(address);
			GC.KeepAlive(this);
			#endregion
		}

		/// <summary>
		/// アドレス配列から設定
		/// </summary>
		/// <param name="backFlag"></param>
		public void BackAddressList(Boolean backFlag)
		{
			#region アドレス配列してある部分のセルを再選択
			// With backFlag set, drops the most recent rectangle. All committed marks are then
			// cleared and rebuilt from the remaining entries, so removing the only entry leaves no
			// cells selected.
			if (this.addresslist.Count != 0)
			{
				if (backFlag)
				{
					int last = this.addresslist.Count - 1;
					this.addresslist.RemoveAt(last);
				}
				ChartForm chartForm = this.chartEntity.ChartForm;
				chartForm.ClearSelecting();
				int column;
				int row;
				ChartCellAddress[] address;
				for (int i = 0; i < this.addresslist.Count; i++)
				{
					address = this.addresslist[i];
					ChartCellAddress address2 = address[0];
					// Here address2 holds the start corner and address1 the end corner; the loops
					// walk from start to end, both inclusive.
					ChartCellAddress address1 = address[1];
					row = address2.RowIndex;
					while (row <= address1.RowIndex)
					{
						column = address2.ColumnIndex;
						while (column <= address1.ColumnIndex)
						{
							chartForm[row, column].Selecting = true;
							column = column + 1;
						}
						row = row + 1;
					}
				}

				this.chartEntity.ChartForm = chartForm;
				this.AddRubber();
			}
			#endregion
		}
		#endregion
    }
}
