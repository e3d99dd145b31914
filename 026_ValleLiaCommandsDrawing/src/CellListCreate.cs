/*
 * Interactive command that builds a CellList table entity listing Cell entities and places it in
 * the drawing. It runs in two phases, told apart by comparing SelectItem with selectEntities. In
 * the first phase the user picks Cells, or sets the panel's all mode, and presses Enter or the
 * start button. In the second phase selectPoint is active: each pointer move rebuilds the preview
 * through CreateChart, and a committed point checks the table's parameters and then flushes or
 * cancels it. The entity field carries the table under construction across moves and is reset to
 * null whenever the preview is discarded, so the next CreateChart starts over.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Entities.Drawing;
using TextSetting = ValleLia.Drawing.Text.Setting;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 桝・制気口リスト図形作成
	/// </summary>
	public class CellListCreate : Command
	{
		#region インスタンス変数
		/// <summary>
		/// Point selector for the placement phase; OnInitialize turns on its layer and base floor
		/// check.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// The selection handed to OnInitialize; it holds the chosen Cells and also marks the first
		/// phase, because other methods compare SelectItem with it.
		/// </summary>
		private SelectEntity selectEntities;
		private CellListCreatePanel panel;
		private CellListCreatePanel2 panel2;
		/// <summary>
		/// Table being previewed; null makes CreateChart create and fully lay out a new table,
		/// while non-null makes it only refresh position, orientation and pen attributes.
		/// </summary>
		private CellList entity;
		#endregion

        #region 構築／消滅
        public CellListCreate()
        {
        }
        #endregion

        #region 列挙型
        #endregion

        #region 定数
        /// <summary>
        /// Layer key shared by AddLayerPanel in OnInitialize and SetLayerInitial in OnStart.
        /// </summary>
        private const string LayerInitialKey = "図形\\表\\";
        #endregion

        #region コマンドメソッド
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンドライン</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択部材</param>
        /// <returns>初期化成否</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The caller's preselection is emptied, so the Cell selection always starts empty.
            selectEntity.Clear();
            selectEntities = selectEntity;

            AddLayerPanel(LayerPanelValueType.GENERAL, LayerInitialKey);

            AddDesignPanel(DesignPanelValueType.GENERAL, true, true, true, false, true);

            this.panel = new CellListCreatePanel();
            this.panel.ButtonStartClick += new EventHandler(this.OnButtonStartClick);
            this.panel.RadioButton_CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            this.panel2 = new CellListCreatePanel2(Database.Settings);
            // A column change throws away the preview, so the next CreateChart lays the table out
            // again with the new columns.
            this.panel2.ColumnChanged += new EventHandler(this.OnColumnChanged);
            AddPanel(this.panel, 20);
            AddPanel(this.panel2, 20);

            this.selectPoint = new SelectPoint();
            this.selectPoint.CheckLayerAndBaseFloor = true;
            return true;
        }
        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            SetLayerInitial(LayerInitialKey);
            SelectItem = selectEntities;
            // The start button's enabled state follows how many entities are currently selected.
            panel.SetButtonEnable(selectEntities.Count);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 実行時あらかじめ設定された状態が変更された
        /// </summary>
        public override void OnModeChanged()
        {
            selectPoint.Clear();
            if (entity != null)
            {
                //作成中の図形を削除
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
        /// <summary>
        /// 「Enter」が押下された時
        /// </summary>
        public override void OnEnter()
        {
            SelectEntity selectP = selectEntities;
            if (SelectItem == selectP)
            {
                // In the first phase Enter ends the command when all mode is off and nothing is
                // selected; otherwise it moves on to placement, and in the placement phase Enter
                // ends the command.
                if (!panel.IsAll && selectEntities.Count == 0)
                {
                    CommandEnd();
                    return;
                }

                OperationMessage = "表を配置する位置を指定します";
                SelectItem = selectPoint;
            }
            else
            {
                CommandEnd();
            }
        }
        /// <summary>
        /// 「Enter」のステータスの更新
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 「Backspace」が押下
        /// </summary>
        public override void OnBack()
        {
            // Only the reference is dropped here; Undo reverts the last flushed table if any was
            // flushed, otherwise the command ends.
            entity = null;

            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }
        /// <summary>
        /// 「Backspace」のステータスの更新
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 要素選択中の要素の確認
        /// </summary>
        /// <param name="entity">要素</param>
        /// <returns>true:追加</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            if (entity != null)
            {
                // The type is compared exactly, so only entities whose runtime type is Cell itself
                // are accepted, not derived types.
                if (entity.GetType() == typeof(Cell))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 要素が選択された時
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            //Enterボタンの変更
            panel.SetButtonEnable(selectEntities.Count);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 点移動中
        /// </summary>
        /// <param name="tempItem">点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // CreateChart returns false when no column is checked; pending updates are then
            // cancelled so that no earlier preview stays on screen.
            if (!CreateChart(tempItem))
            {
                CancelUpdateEntities();
            }
            Invalidate();
        }
        /// <summary>
        /// 点選択がキャンセルされた時
        /// </summary>
        public override void OnLeavePoint()
        {
            if (entity != null)
            {
                //作成中の図形を削除
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
        /// <summary>
        /// 表の基点が選択された時の図形
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // A point in selectPoint means the placement was committed rather than just hovered.
            if (selectPoint.Count >= 1)
            {
                if (CreateChart(selectPoint[0]))
                {
                    StringCollection errorMessages = new StringCollection();
                    // CheckParameters collects its problems in errorMessages; the table is flushed
                    // only when it returns true, otherwise the messages are shown and the pending
                    // table is cancelled.
                    if (entity.CheckParameters(errorMessages))
                    {
		                FlushUpdateEntities();
                    }
                    else
                    {
                        //保存エラー
                        Message.Error(errorMessages);
                        CancelUpdateEntities();
                    }
                }
                else
                {
                    CancelUpdateEntities();
                }
                Invalidate();
                // State is reset for the next table, so a later CreateChart builds a new entity
                // from an empty point and selection.
                entity = null;
                selectPoint.Clear();
                selectEntities.Clear();

                // In all mode one table already covers every Cell, so the command ends; otherwise
                // it goes back to the selection phase, and RadioButton_CheckedChanged refreshes
                // the message and the start button.
                if (panel.IsAll)
                {
                    CommandEnd();
                    return;
                }
                else
                {
                    SelectItem = selectEntities;
                    RadioButton_CheckedChanged(null, null);
                }
            }
            else if (entity != null)
            {
                //作成中の図形を削除
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
        /// <summary>
        /// 右クリックコンテキストが表示された時
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel is given the same CellListCreatePanel, so choosing a radio button
            // in the context menu changes panel.IsAll directly.
            CellListCreateContextPanel contextPanel = new CellListCreateContextPanel(this.panel);
            contextForm.Panel = contextPanel;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 桝・制気口リスト図形作成
        /// </summary>
        private bool CreateChart(SelectedPoint p1)
        {
            int i, index;
            int columns = 0;
            index = 0;
            // Counts the checked columns; for example 5 columns with 3 checked gives columns = 3,
            // and with none checked the method returns false without touching entity.
            if (0 < panel2.Columns.Count)
            {
				do
				{
                    if (panel2.Columns[index].Checked)
                    {
                        ++columns;
                    }
                    ++index;
				} while (index < panel2.Columns.Count);
            }
            if (columns == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // update stays true when a preview already exists, so only its placement is refreshed.
            bool update = true;
            if (entity == null)
            {
                entity = (CellList)CreateEntity(typeof(CellList));
                update = false;
            }

            Viewport viewport = p1.Viewport;
            Layout layout = p1.Layout;

            //同じ仕様を設定
            //ビューポートの状態を設定
            entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            //属性の共通設定
            entity.LayerID = GetLayerID();						//レイヤ
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;

            // With a viewport the table takes that viewport's direction and normal; without one it
            // falls back to the X vector and the Z normal.
            if (viewport != null)
            {
                Point vector = viewport.Vector;
                entity.Vector = vector;

                Point normal = p1.Viewport.Normal;
                entity.Normal = normal;
            }
            else
            {
                Point vector = Point.XVector;
                entity.Vector = vector;
                Point normal = Point.ZVector;
                entity.Normal = normal;
            }
            entity.BasePoint = p1.Point;
            // On a refresh the method stops here, keeping the layout and rows built on the first
            // call.
            if (update)
            {
                GC.KeepAlive(this);
                return true;
            }
            //2）図形フォームの設定
			ChartForm chartForm = entity.ChartForm;

            chartForm.Scaling = true;

            //列に対する設定
            TextSetting textSetting = new TextSetting();
            textSetting.FamilyName = panel2.FamilyName;
            textSetting.Size = panel2.FontSize;
            textSetting.Bold = false;
            textSetting.Italic = false;
            textSetting.LineSpace = 0;
            textSetting.Magnification = 1.0d;
            textSetting.Space = 0;
            textSetting.Position = Alignment.Left;
            chartForm.DefaultCellStyle.TextSetting = textSetting;
            chartForm.DefaultCellStyle.AutoBreak = false;
            chartForm.DefaultCellStyle.ShrinkToFit = true;
            // All four borders of the default cell style get a fresh default ChartLineStyle.
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Left , new ChartLineStyle());
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Right, new ChartLineStyle());
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Upper, new ChartLineStyle());
            chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Below, new ChartLineStyle());
            double fontSize = panel2.FontSize;
            // The left and right margins come from the font size; for fontSize 10 the expression
            // is 10 / 1.41421356 - 5, about 2.07, before Calc.RoundUp with 1.
            double width1 = Calc.RoundUp(fontSize / 1.41421356 - fontSize * 0.5, 1);
            chartForm.DefaultCellStyle.MarginLeft  = width1;
            chartForm.DefaultCellStyle.MarginRight = width1;

            // The chart starts with a single row and one column for each checked setting.
            chartForm.CreateChart(1, columns);

            // The first row is twice the panel's row height, for example RowHeight 5 gives 10,
            // while AddCell is passed RowHeight itself.
            double rowHeight = panel2.RowHeight * 2.0;
            chartForm.Rows.set_Height(0, rowHeight);

            chartForm.UpdateDisplayText();
            chartForm.UpdateRowsHeight(false);

            entity.ChartForm = chartForm;
            entity.ClearCellList();

            // i walks every setting and index counts only the checked ones, so checked settings 0
            // and 2 become table columns 0 and 1.
            index = 0;
            i = 0;
            if (0 < panel2.Columns.Count)
            {
				do
				{
                    if (panel2.Columns[i].Checked)
                    {
                        // Numeric columns are right-aligned and all others left-aligned.
                        Alignment hr = panel2.Columns[i].IsNumber() ? Alignment.Right :  Alignment.Left;
                        double width = panel2.Columns[i].Width;
                        string title = panel2.Columns[i].Title;
                        List<ColumnFormatSetting> column = panel2.Columns;
                        entity.SetColumnFormat(index, title, column[i].ParameterID, column[i].Format, column[i].ReadOnly, column[i].MeterMode, width, hr);
                        ++index;
                    }
                    ++i;
				} while (i < panel2.Columns.Count);
            }
            // All mode adds every Cell that FindEntities returns; otherwise the selected entities
            // are added, and with no selection only the first row remains.
            if (panel.IsAll)
            {
                DbEntities refEntities = FindEntities(typeof(Cell));
                entity.AddCell(panel2.RowHeight, refEntities);
            }
            else if (selectEntities.Count > 0)
            {
                double height = panel2.RowHeight;
                entity.AddCell(height, selectEntities.GetEntities());
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// 選択指定が変更された
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">EventArgs</param>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // In the selection phase, switching to all mode clears the current selection, because
            // it is not used then.
            if (SelectItem == selectEntities)
            {
                if (panel.IsAll)
                {
                    //取消し
                    this.selectEntities.Clear();
                    OperationMessage = "[開始する]ボタンを押します";
                }
                else
                {
                    OperationMessage = "要素を選択して､[開始する]ボタンを押します";
                }
                OnSelectChangedEntity();
            }
            else
            {
                OperationMessage = "表を配置する位置を指定します";
            }
        }
        /// <summary>
        /// 開始ボタンが押された
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void OnButtonStartClick(object sender, EventArgs e)
        {
            // The start button behaves exactly like pressing Enter.
            OnEnter();
        }
        /// <summary>
        /// 列情報が変更された
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void OnColumnChanged(object sender, EventArgs e)
        {
            // Cancels the pending preview and drops it, so the next move rebuilds the table with
            // the changed columns.
            CancelUpdateEntities();
            entity = null;
        }
        #endregion
    }
}
