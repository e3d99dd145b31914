/*
 * Lets the user move one row of a selected chart in two steps. OnInitialize takes the first chart
 * in the selection that has no workbook, keeps its selected entry for the viewport, and clears the
 * selection; OnStart then places one numbered tracker per row. Clicking a tracker stores that row
 * in moveIndex and removes the trackers. After that, mouse moves and presses turn the pointer into
 * an insert position in rowIndex and draw a cell-line rubber there. Mouse up applies the move to
 * both the chart and its symbol cell data, then puts the trackers back for another move; moveIndex
 * below zero means the picking step is active.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 表：行移動コマンド
	/// </summary>
	public class ChartMoveRow : Command
	{
		/// <summary>
		/// 最後に選択した図要素集合
		/// </summary>
		SelectEntity selectEntity;
		
		/// <summary>
		/// 表図形
		/// </summary>
		ValleLia.Entities.General.Chart chartEntity;
		
		/// <summary>
		/// 選択した図形
		/// </summary>
		private SelectedEntity sel;
		
		/// <summary>
		/// 点指示
		/// </summary>
		SelectPoint selectPoint;
		
		/// <summary>
		/// トラッカー作成ビューポート
		/// </summary>
		private Viewport viewport;
		
		/// <summary>
		/// 移動前ラバー集合
		/// </summary>
		private List<RubberOfCellLine> rubberItems;
		
		
		/// <summary>
		/// 移動する行の位置
		/// </summary>
		private int moveIndex;
		
		/// <summary>
		/// 行の位置
		/// </summary>
		private int rowIndex;
		
		public ChartMoveRow()
		{
		}
		
		/// <summary>
		/// Enabled only when the first chart in the selection without a workbook has more than one
		/// row; the loop stops at that chart, so later charts are never checked. A selection with
		/// no such chart leaves the command disabled.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = false;
			foreach(SelectedEntity sel in selectEntity.Items){
				ValleLia.Entities.General.Chart chart = sel.Entity as ValleLia.Entities.General.Chart;
				if(chart != null && ! chart.HaveWorkBook()){
					if(chart.RowCount > 1 && ! chart.HaveWorkBook()){
						status.Enabled = true;
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd">エイリアス文字列</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択集合</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether anything was selected when the command began; OnStart
			// ends the command at once when it is false.
			ObjectStart = selectEntity.Count > 0;
			EnterByObjectStart = false;
			this.selectEntity = selectEntity;
			// chartEntity and sel are set together by FindChartEntity, so sel is non-null whenever
			// chartEntity is; the viewport code in the mouse handlers and AddRubber relies on
			// that.
			chartEntity = FindChartEntity(selectEntity, ref sel);
			selectPoint = new SelectPoint();
			SelectPoint panel = selectPoint;
			panel.Panel.Search = false;
			this.rubberItems = new List<RubberOfCellLine>();
			// The selection is cleared only after the chart and its entry are captured, so the
			// command works from its own fields from here on.
			selectEntity.Clear();
			GC.KeepAlive(this);
			return true;
		}
		
		/// <summary>
		/// コマンド開始
		/// </summary>
		public override void OnStart()
		{
			if(! ObjectStart){
				CommandEnd();
			}else{
				// Both indices start at -1, meaning no row picked and no insert position yet.
				this.moveIndex = -1;
				this.rowIndex = -1;
				CreateTrackers();
				OperationMessage = "表の行を移動します。";
				SelectItem = null;
			}
		}
		
		/// <summary>
		/// コマンド終了
		/// </summary>
		public override void OnEnd()
		{
			if(! ObjectStart){
				selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Enterキー入力
		/// </summary>
		public override void OnEnter()
		{
			CommandEnd();
		}
		
		/// <summary>
		/// Enterコマンドメニュー状態更新
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is offered only while picking a row; once a tracker is clicked, the move is
			// finished by mouse up or cancelled with Backspace.
			if(this.moveIndex < 0){
				status.Enabled = true;
			}else{
				status.Enabled = false;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Backspaceキー入力
		/// </summary>
		public override void OnBack()
		{
			// During picking, Backspace ends the command and asks for reselection; after a row is
			// picked, it drops the rubber and rebuilds the trackers, which resets moveIndex to -1
			// and returns to picking.
			if(this.moveIndex < 0){
				ReSelectOnEnd = true;
				CommandEnd();			
			}else{
				ClearRubberItem();
				rubberItems.Clear();
				this.CreateTrackers();
			}
		}
		
		/// <summary>
		/// Backspaceコマンドメニュー状態更新
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// マウスボタンダウン
		/// </summary>
		/// <param name="drawingPanel">ドローイングパネル</param>
		/// <param name="point">マウスポインタ座標</param>
		public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// Without a chart nothing can be moved, so the selection is cleared and the command
			// ends.
			if(this.chartEntity == null){
				this.selectEntity.Clear();
				if(ObjectStart){
					CommandEnd();
				}
			}else{
				// Before a tracker is clicked, presses do nothing here; the trackers handle them.
				if(this.moveIndex < 0){
					
				}else{
					SelectedPoint spt = GetSelectedPoint(drawingPanel, point);
					// The projected pointer is turned into the insert row index that the rubber
					// and mouse up use.
					this.rowIndex = chartEntity.GetInsertRowIndex(spt.Point, sel.Viewport);
					AddRubber();
				}
			}
		}
		
		/// <summary>
		/// マウスドラッグ
		/// </summary>
		/// <param name="drawingPanel">ドローイングパネル</param>
		/// <param name="point">マウスポインタ座標</param>
		public override void OnMouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
		}
		
		/// <summary>
		/// マウスムーブ
		/// </summary>
		/// <param name="drawingPanel">ドローイングパネル</param>
		/// <param name="point">マウスポインタ座標</param>
		public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// Moves do the same as presses, so the rubber follows the pointer while a row is
			// picked.
			if(this.chartEntity == null){
				this.selectEntity.Clear();
				if(ObjectStart){
					CommandEnd();
				}
			}else{
				if(this.moveIndex < 0){
					
				}else{
					SelectedPoint spt = GetSelectedPoint(drawingPanel, point);
					this.rowIndex = chartEntity.GetInsertRowIndex(spt.Point, sel.Viewport);
					AddRubber();
				}
			}
		}
		
		/// <summary>
		/// マウスボタンアップ
		/// </summary>
		/// <param name="drawingPanel">ドローイングパネル</param>
		/// <param name="point">マウスポインタ座標</param>
		public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			// from and to are read before rowIndex is reset, because the AddRubber call below
			// needs rowIndex at -1 to replace the previous rubber with an empty one.
			int from = this.rowIndex;
			int to = this.moveIndex;
			this.rowIndex = -1;
			AddRubber();
			this.rubberItems.Clear();
			ValleLia.Entities.General.Chart chart = this.chartEntity;
			if(chart == null){
				this.selectEntity.Clear();
				if(ObjectStart){
					CommandEnd();
				}
			}else{
				// A mouse up that arrives while still picking moves nothing.
				if(this.moveIndex < 0){
					
				}else{
					this.moveIndex = -1;
					ValleLia.Entities.General.SymbolListEditCellDataList data =
						chart.GetSymbolListEditCellDataList();
					// The picked row (to) is passed first and the insert position (from) second,
					// in the same order to the chart and to its cell data list, so both stay
					// aligned.
					chartEntity.MoveRow(to, from);
					data.MoveRow(to, from);
					// The design symbol is rebuilt from the moved data and the change committed
					// before the trackers are recreated at the new row positions.
					chartEntity.UpdateDesignSymbol(data);
					FlushUpdateEntities();
					SelectItem = null;
					this.moveIndex = -1;
					this.rowIndex = -1;
					CreateTrackers();
				}
			}
		}
		
		/// <summary>
		/// 選択集合から挿入個所を計算し、番号トラッカーを配置します。
		/// </summary>
		private void CreateTrackers()
		{
			// Old trackers are removed and moveIndex reset, so this also returns the command to
			// picking; nothing is placed without a chart or a current layout.
			ClearTracker();
			this.moveIndex = -1;
			if(this.chartEntity != null && CurrentLayoutID != 0){
				
				double previousHeight = 0;
				ValleLia.Entities.General.ChartForm form = chartEntity.ChartForm;
				
				
				Trackers trackers = new Trackers();
				
				
				double scale = 1;
				// Trackers sit 12 units against form.Vector, on the side opposite the column
				// direction, from the row centres. For a model-space chart with a current
				// viewport, this offset is transformed by the viewport matrix, and with Scaling
				// on, positions are divided by the viewport scale.
				Point offset = -form.Vector * 12;
				
				if(CurrentViewport != null && chartEntity.IsModel){
					Matrix mat = CurrentViewport.TransformMatrix;
					offset *= mat;
					if(form.Scaling && CurrentViewport.TransformScale != 0.0){
						scale = 1 / CurrentViewport.TransformScale;
					}
				}
				// The offset becomes a whole-pixel Size with its Y component negated.
				System.Drawing.Size delta = new System.Drawing.Size((int)offset.X, (int)(- offset.Y));

				
				for(int i = 0; i < form.Rows.Count; ++i){
					// Rows whose flag is true get no tracker, and their height is not added to
					// previousHeight.
					if(form.Rows[i]){
					}else{
						Tracker trk = new Tracker();
						trk.LayoutID = CurrentLayoutID;
						// The row index is stored as the tracker name; TrackerClickedEvent parses
						// it back into moveIndex.
						trk.Name = i.ToString();
						trk.Clicked += TrackerClickedEvent;
						trk.ToolTipText = "移動する行を選択します。";
						trk.ClientColorNo = SystemColorNo.GridPaper;

						if(CurrentViewport != null && chartEntity.IsModel){
							trk.Viewport = CurrentViewport;
						}
						
						// Each position is the row centre, subtracted along form.YVector: with
						// heights 8 and 6 and scale 1, row 0 sits 4 and row 1 sits 8 + 6 * 0.5 =
						// 11 back from BasePoint.
						Point position = form.YVector * (form.Rows.get_Height(i) * 0.5 + previousHeight) * scale;
						
						Point delta2 = chartEntity.BasePoint - position;
						trk.Point = delta2;
						trk.Offset = delta;
						
						trackers.Add(trk);
						previousHeight += form.Rows.get_Height(i);
					}
				}
				AddTrackers(trackers);
				Invalidate();
			}
		}
		
		/// <summary>
		/// トラッカークリックイベント
		/// </summary>
		/// <param name="tracker">トラッカー</param>
		/// <param name="e">イベント引数</param>
		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			// The parsed name becomes the picked row; removing the trackers leaves mouse events to
			// drive the insert position.
			this.moveIndex = StringConvert.ToInt32(tracker.Name);
			ClearTracker();
		}
		
		/// <summary>
		/// 選択集合から文書図形を検索し取得します。
		/// </summary>
		/// <param name="selectEntity">選択集合</param>
		/// <param name="retSelectedEntity">選択された表図形</param>
		/// <returns>検索された表図形</returns>
		private ValleLia.Entities.General.Chart FindChartEntity(SelectEntity selectEntity, ref SelectedEntity retSelectedEntity)
		{
			// Returns the first chart without a workbook and sets retSelectedEntity to its entry;
			// with none it returns null and leaves retSelectedEntity as it was.
			foreach(SelectedEntity sel in selectEntity.Items){
				ValleLia.Entities.General.Chart chart = sel.Entity as ValleLia.Entities.General.Chart;
				if(chart != null && ! chart.HaveWorkBook()){
					retSelectedEntity = sel;
					GC.KeepAlive(this);
					return chart;
				}
			}
			return null;
		}

		/// <summary>
		/// コマンド実行により図面が変化し再レイアウトすることを通知します。
		/// </summary>
		private void ChangeEntities()
		{
			CancelUpdateEntities();
			SetRedrawRubber();
		}
		
		/// <summary>
		/// マウスポインタも選択点情報を取得します。
		/// </summary>
		/// <param name="drawingPanel">点指示したドローイングパネル</param>
		/// <param name="point">マウスポインタ位置</param>
		/// <returns>選択点情報</returns>
		private SelectedPoint GetSelectedPoint(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			SelectedPoint spt = new SelectedPoint();
			Point validPoint = new Point();
			Point projectPoint = Point.Empty;
			// The pixel point becomes a paper point. Without a viewport it is used directly;
			// otherwise it is mapped to model space and projected with Point.Empty as reference,
			// through ProjectPoint when PointReviseOnPaper is set and through
			// ProjectPointToBasePlaneOnPaper when it is not.
			Point paperPoint = (Point)drawingPanel.PointToPaper(point);
			ValleLia.Drawing.Viewport viewport = this.sel.Viewport;
			if(viewport == null){
				validPoint = paperPoint;
			}else{
				if(viewport.PointReviseOnPaper){
					Point modelRefPt = this.sel.Viewport.PointToModel(paperPoint);
					validPoint = this.sel.Viewport.ProjectPoint(projectPoint, modelRefPt);
				}else{
					Point modelPoint = this.sel.Viewport.PointToModel(paperPoint);
					validPoint = this.sel.Viewport.ProjectPointToBasePlaneOnPaper(projectPoint, modelPoint);
				}
			}
			
			// Every point field gets the same projected point and no search entity is set, so
			// callers may read any of them, such as spt.Point.
			spt.DrawingPanel = drawingPanel;
			spt.Layout = Layouts[drawingPanel.LayoutID];
			spt.Viewport = this.sel.Viewport;
			spt.SearchEntity = null;
			spt.SearchPropertyName = string.Empty;
			spt.SearchPointType = SearchPointType.Non;
			spt.Entity = null;
			spt.PropertyName = string.Empty;
			spt.SearchPoint = validPoint;
			spt.ProjectPoint = validPoint;
			spt.RevisePoint = validPoint;
			spt.Point = validPoint;
			return spt;
		}
		
		void AddRubber(){
			// Rubbers added by the previous call are removed first, so only one insert-position
			// rubber is shown at a time.
			foreach(RubberOfCellLine item in this.rubberItems){
				RemoveRubberItem(item);
			}
			this.rubberItems.Clear();
			
			RubberOfCellLine rubber = new RubberOfCellLine(this.sel.Viewport);
			// With no insert position (rowIndex -1) the rubber is added empty, which clears the
			// preview; otherwise the cell lines of that single row fill its PointsList, with the
			// first flag true for rows.
			if(this.rowIndex >= 0){
			ValleLia.Entities.General.ChartForm form = chartEntity.ChartForm;

				List<Point[]> pointsList = rubber.PointsList;
				
				form.GetRubberOfCellLine(sel.Viewport, this.rowIndex, this.rowIndex, true, false, ref pointsList);
			}

			AddRubberItem(rubber);
			this.rubberItems.Add(rubber);
			SetRedrawRubber();
		}
	}
}
