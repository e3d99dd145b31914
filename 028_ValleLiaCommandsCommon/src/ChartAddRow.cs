/*
 * Interactive command that inserts rows into a chart table that has no workbook. OnInitialize
 * takes the first such chart from the preselection and clears the selection. Without a
 * preselection, OnStart ends the command at once. Mouse moves and presses map the cursor to an
 * insertion row index and draw one cell-line rubber preview there. Releasing the button inserts
 * the count from ChartAddPanel at that row, in both the chart and its edit-cell data list, then
 * flushes and ends.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
	public class ChartAddRow : Command
	{
		private SelectEntity selectEntity;
		/// <summary>
		/// Chart being edited, set only in OnInitialize. While it is null, every event handler
		/// clears the selection and returns.
		/// </summary>
		private Chart chartEntity;
		/// <summary>
		/// Selected item the chart was found in. Its Viewport is used for point conversion and the
		/// preview, and its SelectPoint is used by OnSelectChangedEntity.
		/// </summary>
		private SelectedEntity sel;
		private SelectPoint selectPoint;

		private Viewport viewport;
		private List<RubberOfCellLine> rubberItems;

		private ChartAddPanel panel;
		/// <summary>
		/// Insertion row under the cursor, refreshed on move and press. When it is -1, AddRubber
		/// builds a rubber with no lines.
		/// </summary>
		private int rowIndex;

		public ChartAddRow()
		{
		}

		#region －－－－－ ステータス －－－－－ 
		/// <summary>
		/// Enabled for an empty selection, or when at least one selected entity is a Chart with
		/// HaveWorkBook false.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity,
			CommandStatus status)
		{
			status.Enabled = false;
			if(selectEntity.Count > 0)
			{
				for(int i = 0;i < selectEntity.Count;i++)
				{
					if (selectEntity[i].Entity is Chart chart && !chart.HaveWorkBook())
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
		#endregion

		#region －－－－－ 初期化処理 －－－－－ 
		public override bool OnInitialize(string[] cmd,string[] args,
			SelectEntity selectEntity)
		{
			int count;
			SelectPoint selectPoint;

			count = selectEntity.Count;

			// ObjectStart tells OnStart whether to continue; without a preselection the command
			// ends immediately.
			if(count > 0) ObjectStart = true;
			else ObjectStart = false;
			EnterByObjectStart = false;

			panel = new ChartAddPanel(false);
			this.AddPanel(panel ,20);

			this.selectEntity = selectEntity;
			// Reads the selection, so it has to run before the Clear below; it also fills sel.
			chartEntity = FindChartEntity(selectEntity ,ref sel);

			selectPoint = new SelectPoint();
			this.selectPoint = selectPoint;
			selectPoint.Panel.Search = false;

			rubberItems = new List<RubberOfCellLine>();

			selectEntity.Clear();
			
			return true;
		}
		#endregion

		#region －－－－－ イベント －－－－－ 
		//--------------------------------
		// 開始
		//--------------------------------
		public override void OnStart()
		{
			if(!ObjectStart)
			{
				CommandEnd();
			}
			else
			{
				OperationMessage = "行を追加する表の位置を指定します";
				SelectItem = null;
			}
		}

		//--------------------------------
		// 終了
		//--------------------------------
		public override void OnEnd()
		{
			if(!ObjectStart)
			{
				if(selectEntity != null) selectEntity.Clear();
			}
		}

		//--------------------------------
		// ターゲット選択条件
		//--------------------------------
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (entity is Chart)
				return true;
			else
				return false;
		}

		//--------------------------------
		// ターゲットが選択された
		//--------------------------------
		public override void OnSelectChangedEntity()
		{
			if(chartEntity == null)
			{
				selectEntity.Clear();
				if(ObjectStart)
				{
					CommandEnd();
				}
				return;
			}

			// Inserts a single row at the stored selection point. The chart and the edit-cell list
			// receive the same index, keeping their rows aligned for UpdateDesignSymbol.
			int rowIndex = chartEntity.GetInsertRowIndex(sel.SelectPoint ,sel.Viewport);

			var editCellDataList = chartEntity.GetSymbolListEditCellDataList();

			chartEntity.InsertRow(rowIndex);

			editCellDataList.InsertRow(rowIndex);

			chartEntity.UpdateDesignSymbol(editCellDataList);		   

			FlushUpdateEntities();

			SelectItem = null;
			CommandEnd();
		}

		//--------------------------------
		// ENTERが押された
		//--------------------------------
		public override void OnEnter()
		{
			CommandEnd();
		}

		//--------------------------------
		// ENTERが押された場合の処理
		//--------------------------------
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		//--------------------------------
		// BACKが押された
		//--------------------------------
		public override void OnBack()
		{
			// Back undoes flushed changes when there are any; otherwise it ends with ReSelectOnEnd
			// set.
			if(FlushCount > 0)
			{
				Undo();
			}
			else
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
		}

		//--------------------------------
		// BACKが押された場合の処理
		//--------------------------------
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		//--------------------------------
		// マウスボタンが押された
		//--------------------------------
		public override void OnMouseDown(DrawingPanel drawingPanel,System.Drawing.Point point)
		{
			// Guard repeated in each handler, because chartEntity is fixed once in OnInitialize.
			if(chartEntity == null)
			{
				selectEntity.Clear();
				if(ObjectStart)
				{
					CommandEnd();
				}
				return;
			}

			SelectedPoint sp;
			sp = GetSelectedPoint(drawingPanel ,point);
			// Only the preview moves here; the insertion happens on OnMouseUp.
			rowIndex = chartEntity.GetInsertRowIndex( sp.Point ,sel.Viewport);
			AddRubber();
		}

		//--------------------------------
		// マウスドラッグ
		//--------------------------------
		public override void OnMouseDrag(DrawingPanel drawingPanel,System.Drawing.Point point)
		{
		}

		//--------------------------------
		// マウスによる座標入力
		//--------------------------------
		public override void OnMouseMove(DrawingPanel drawingPanel,System.Drawing.Point point)
		{
			if(chartEntity == null)
			{
				selectEntity.Clear();
				if(ObjectStart)
				{
					CommandEnd();
				}
				return;
			}

			SelectedPoint sp;
			sp = GetSelectedPoint(drawingPanel ,point);
			rowIndex = chartEntity.GetInsertRowIndex( sp.Point ,sel.Viewport);
			AddRubber();
		}

		//--------------------------------
		// マウスボタンがあげられた
		//--------------------------------
		public override void OnMouseUp(DrawingPanel drawingPanel,System.Drawing.Point point)
		{
			int count;
			int i;

			// Saved before rowIndex becomes -1, because that value makes AddRubber remove the
			// preview while the insert still needs the last row.
			int iRowIndex = rowIndex;

			rowIndex = -1;
			AddRubber();
			rubberItems.Clear();

			if(chartEntity == null)
			{
				selectEntity.Clear();
				if(ObjectStart)
				{
					CommandEnd();
				}
				return;
			}

			var editCellDataList = chartEntity.GetSymbolListEditCellDataList();

			count = panel.Count;
			if(count > 0)
			{
				// Repeats the insert count times at one index. With a count of 2,
				// InsertRow(iRowIndex) runs twice on the chart and twice on the edit-cell list, in
				// step. For a count of 0 or less nothing is inserted, but the update and flush
				// still happen.
				for(i = count;i > 0;i--)
				{
					chartEntity.InsertRow(iRowIndex);
					editCellDataList.InsertRow(iRowIndex);
				}
			}
			chartEntity.UpdateDesignSymbol(editCellDataList);		   

			FlushUpdateEntities();

			SelectItem = null;
			CommandEnd();
		}

		//--------------------------------
		// コンテキストパネルを表示する直前
		//--------------------------------
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ChartAddContext context;
			// The context copies the panel's count and is linked back to panel, so a change made
			// in the context form updates it.
			context = new ChartAddContext(false);
			context.InitContextPanel(panel);
			contextForm.Panel = context;
		}
		#endregion

		/// <summary>
		/// Returns the first selected Chart without a workbook and stores its item in
		/// retSelectedEntity. When none matches it returns null and retSelectedEntity is left
		/// untouched.
		/// </summary>
		public Chart FindChartEntity(SelectEntity selectEntity ,ref SelectedEntity retSelectedEntity)
		{
			foreach(SelectedEntity sel in selectEntity.Items)
			{
				if(sel.Entity is Chart chart && !chart.HaveWorkBook())					 
				{
					retSelectedEntity = sel;
					return chart;
				}
			}
			return null;
		}

		#region －－－－－ 変形 ← － － － － 
		public void ChangeEntities()
		{
			CancelUpdateEntities();
			SetRedrawRubber();
		}
		#endregion

		#region －－－－－ 座標を求める ←GetSelectedPoint－－－－－ 
		/// <summary>
		/// Maps a screen point to paper coordinates. When sel has no viewport, the paper point is
		/// used as is. Otherwise it is converted to model space and projected from Point.Empty,
		/// with ProjectPoint when PointReviseOnPaper is true and with the base-plane projection
		/// otherwise. The same point fills every point field, with no search entity.
		/// </summary>
		public SelectedPoint GetSelectedPoint(DrawingPanel drawingPanel ,System.Drawing.Point point)
		{
			SelectedPoint sp = new SelectedPoint();
			Point pickPoint = new Point();

			Point orgPoint = Point.Empty;
			Point cPoint = (Point)drawingPanel.PointToPaper(point);
			Viewport tempViewport = sel.Viewport;
			if(tempViewport == null)
			{
				pickPoint = cPoint;
			}
			else
			{
				if(tempViewport.PointReviseOnPaper)
				{
					Point revisePoint = sel.Viewport.PointToModel(cPoint);
					
					pickPoint = sel.Viewport.ProjectPoint(orgPoint ,revisePoint);
				}
				else
				{
					Point modelPoint = sel.Viewport.PointToModel(cPoint);
					
					pickPoint = sel.Viewport.ProjectPointToBasePlaneOnPaper(orgPoint ,modelPoint);
				}
			}

			sp.DrawingPanel = drawingPanel;
			sp.Layout = Layouts[drawingPanel.LayoutID];
			sp.Viewport = sel.Viewport;
			sp.SearchEntity = null;
			sp.SearchPropertyName = string.Empty;
			sp.SearchPointType = SearchPointType.Nothing;
			sp.Entity = null;
			sp.PropertyName = string.Empty;
			sp.SearchPoint = pickPoint;
			sp.ProjectPoint = pickPoint;
			sp.RevisePoint = pickPoint;
			sp.Point = pickPoint;

			return sp;
		}
		#endregion

		#region －－－－－ ラバーを付ける ←AddRubber －－－－－ 
		public void AddRubber()
		{
			// Previous previews are removed first, so only the newest rubber stays tracked.
			foreach(var r in rubberItems)
			{
				RemoveRubberItem(r);
			}
			rubberItems.Clear();

			RubberOfCellLine rubber;
			
			rubber = new RubberOfCellLine(sel.Viewport);
			if(rowIndex >= 0)
			{
				List<Point[]> pointsList = rubber.PointsList;
				// The same row is passed as start and end, giving one line in PointsList. This
				// call passes true where ChartAddColumn passes false.
				chartEntity.ChartForm.GetRubberOfCellLine(sel.Viewport ,rowIndex ,rowIndex ,true, false ,ref pointsList);
			}
			AddRubberItem(rubber);
			rubberItems.Add(rubber);
			SetRedrawRubber();
		}
		#endregion
	}
}
