/*
 * Places copies of a data-linked chart as one chart per sheet page, starting from a single
 * selected chart that holds a workbook. OnInitialize takes the source chart and its sheet list and
 * sets up the page panel, and OnStart builds the key categorization and starts point picking. Each
 * cursor move calls CreateExcelChart, which builds or reuses a preview chart grouped with its
 * shapes and moves it to the cursor. Picking a point commits that preview if its parameters check
 * out and then advances the panel page. The first full Excel rebuild is cached in rubberWorkBook
 * and rubberDataLinkSetting, so later previews copy that state instead of rebuilding it.
 */
using System;
using System.Collections.Generic;

using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Placement command for data-linked charts; the fields below carry preview state between the
    /// event handlers and are reset when a preview is committed or discarded.
    /// </summary>
    public class DataLinkAddChart : Command
    {
        public DataLinkAddChart() { }

        /// <summary>
        /// Page panel added in OnInitialize; its CurrentPage and MaxPage choose the sheet and feed
        /// the operation message and rubber text.
        /// </summary>
        private DataLinkPanel panel = null;

        /// <summary>
        /// 位置の指定
        /// </summary>
        private SelectPoint selectPoint = null;

        /// <summary>
        /// 作成中の図形
        /// </summary>
        private Entities.General.Chart entity = null;

        /// <summary>
        /// 基準となる図形
        /// </summary>
        private Entities.General.Chart baseEntity = null;
        /// <summary>
        /// Shapes produced from the chart form and grouped with the preview, plus the offset, axes
        /// and scale last applied to them, so each move applies only the difference from the
        /// previous placement.
        /// </summary>
        private DbEntities shapesEntities = null;
        private ValleLia.Math.Point shapesOffset;
        private ValleLia.Math.Point shapesVector;
        private ValleLia.Math.Point shapesNormal;
        private double shapeScale;
        /// <summary>
        /// Sheet shown on the current page, or null when the page is outside the list;
        /// chartSheetNames is refreshed from each newly built preview.
        /// </summary>
        private string sheetName = null;
        private List<string> chartSheetNames = null;

        /// <summary>
        /// ラバー要素
        /// </summary>
        private RubberOfText rubberItem = null;
        /// <summary>
        /// Key categorization built in OnStart and passed to every Excel update and electric board
        /// update of the previews.
        /// </summary>
        private DataLinkKeyCategorize keyCategorize = null;

        /// <summary>
        /// 表示用のワークブック 
        /// </summary>
        private SpreadsheetGear.IWorkbook rubberWorkBook = null;
        /// <summary>
        /// Data link setting cloned together with rubberWorkBook after the first full build; both
        /// stay null until that build succeeds.
        /// </summary>
        private DataLinkSetting rubberDataLinkSetting = null;
        #region コマンドイベント
        /// <summary>
        /// リボンへ変更有無の通知
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, Tools.CommandStatus status)
        {
            // Stops counting at two, because only the case of exactly one qualifying chart
            // matters; for example, three selected items of which two are charts with workbooks
            // give a count of 2 and disable the command.
            int count = 0;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                var entity = selectEntity[i].Entity as Entities.General.Chart;
                if (entity != null && entity.HaveWorkBook())
                {
                    count++;
                    if (count > 1)
                        break;
                }
            }

            if (0 < selectEntity.Count && count == 1)
            {
                status.Enabled = true;
            }
            else
            {
                status.Enabled = false;
            }
        }

        /// <summary>
        /// [OnInitialize] コマンドがアクティブになった後に実行されます。
        /// </summary>
        /// <param name="cmd">コマンド引数</param>
        /// <param name="args">選択ボックスの引数</param> 
        /// <param name="selectEntity">選択図形 外部での事前選択やコマンド後の選択図形の設定が反映されています</param> 
        /// <returns>
        /// 正常時は true を返し、エラー発生した時 false を返します。
        /// </returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Takes the first selected chart that has a workbook as the source, even if more are
            // selected.
            for (int i = 0; i < selectEntity.Count; i++)
            {
                var entity = selectEntity[i].Entity as Entities.General.Chart;
                if (entity != null && entity.HaveWorkBook())
                {
                    baseEntity = entity;
                    break;
                }
            }

            if (baseEntity == null)
                return false;

            panel = new DataLinkPanel();
            AddPanel(panel);

            // With DataLinkPageNo 0 the panel starts on page 1 and sheetName becomes
            // chartSheetNames[0].
            var sheets = baseEntity.GetDataLinkUsedSheetNames();
            chartSheetNames = sheets;
            if (sheets != null)
            {
                panel.MaxPage = sheets.Count;
                panel.CurrentPage = baseEntity.DataLinkPageNo + 1;
                if (panel.CurrentPage > 0 && chartSheetNames.Count > 0)
                {
                    int index = panel.CurrentPage - 1;
                    sheetName = chartSheetNames[index];
                }
            }

            // The electric board classification is shown but locked to the source chart's value
            // when the Excel setting has a board link, and hidden otherwise.
            if (baseEntity.DataLinkExcelSetting.ElBoardLink != null)
            {
                panel.IntializeElBoardClassification(baseEntity.DataLinkExcelSetting, Database.ElectricBoardManagementInfo);
                panel.ElBoardClassificationID = baseEntity.ChartForm.ElBoardClassificationID;
                panel.DisableElBoardClassification();
            }
            else
            {
                panel.HideElBoardClassification();
            }

            panel.PageChanged += PageChanged;
            EnabledCreateLayout = true;

            return true;
        }

        
        /// <summary>
        /// Builds the key categorization from the source chart's setting and the panel's
        /// classification ID, sorting it only when IsSaveAll is set, and then starts picking one
        /// point with X,Y angle pitch.
        /// </summary>
        public override void OnStart()
        {
            keyCategorize = GetReNewDataLinkKeyCategorize(baseEntity.DataLinkSetting, panel.ElBoardClassificationID);
            if (baseEntity.DataLinkSetting.IsSaveAll)
            {
                SortDataLinkKeyCategorize(keyCategorize, baseEntity.DataLinkSetting, panel.ElBoardClassificationID);
            }

            selectPoint = new SelectPoint();
            SelectItem = selectPoint;
            string angle = "X,Y";
            selectPoint.Panel.AnglePitch = angle;

            SetOperationMessage();
        }

        /// <summary>
        /// [OnEnd] コマンドが非アクティブになる時に発生します。
        /// </summary>
        public override void OnEnd()
        {
            if (selectPoint != null)
                selectPoint.Clear();
            ClearRubber();
        }

        /// <summary>
        /// [OnEnter] リターンキーを押下した場合を処理します。
        /// </summary>
        public override void OnEnter()
        {
            ClearRubber();
            CommandEnd();
        }

        /// <summary>
        /// [OnEnterStatus] ==> リターンキーを押下した場合を処理します。
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;

            // Enter is allowed only while no point has been picked yet.
            if (selectPoint != null)
                status.Enabled = 0 == selectPoint.Count;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Undoes the last committed chart when at least one has been flushed, so repeated Back
        /// steps remove placements one by one; with nothing flushed it ends the command.
        /// </summary>
        public override void OnBack()
        {
            ClearRubber();

            if (0 < FlushCount)
            {
                Undo();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// On a mode change the picked point and base point are reset and any uncommitted preview
        /// is cancelled.
        /// </summary>
        public override void OnModeChanged()
        {
            if (selectPoint != null)
            {
                selectPoint.Clear();
                selectPoint.SetBasePoint();

                ClearChartEntity();
            }
        }

        /// <summary>
        /// The preview follows the cursor; CreateExcelChart only rebuilds it when the page's sheet
        /// differs from the one displayed.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            CreateExcelChart(tempItem);
        }

        /// <summary>
        /// Leaving the drawing area cancels the preview and its rubber text.
        /// </summary>
        public override void OnLeavePoint()
        {
            ClearChartEntity();
        }

        /// <summary>
        /// Builds or moves the preview to the picked point and commits it when CheckParameters
        /// passes; otherwise it shows the collected messages and cancels it.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            CreateExcelChart(selectPoint[0]);
            if (entity != null)
            {
                entity.UpdateDataLinkAllLinkageByStringFormat();
                var resultMessages = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(resultMessages))
                {
                    // NonNotifyLink is held true only around the flush and then cleared.
                    NonNotifyLink = true;
                    FlushUpdateEntities();
                    NonNotifyLink = false;
                }
                else
                {
                    ValleLia.Application.Message.Error(resultMessages);
                    CancelUpdateEntities();
                }
            }

            // Clearing entity makes the next cursor move build a new preview, normally for the
            // next page after IncrementPage.
            entity = null;
            ClearRubber();

            selectPoint.Clear();
            selectPoint.SetBasePoint();

            panel.IncrementPage();

            SetOperationMessage();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }


        /// <summary>
        /// [OnCreateLayout] コマンド実行中にレイアウト操作が発生した場合に実行されます。
        /// </summary>
        /// <param name="e"></param>
        public override void OnCreateLayout(CreateLayoutArgs e)
        {
            // The uncommitted preview is cancelled before the base class handles the layout
            // operation.
            ClearChartEntity();
            base.OnCreateLayout(e);
        }
        #endregion

        #region private メソッド/関数
        /// <summary>
        /// エクセル図に変更を実行する
        /// </summary>
        /// <param name="point"></param>
        private void CreateExcelChart(SelectedPoint point)
        {
            // A new preview is built when none exists, or when a sheet is selected that differs
            // from the sheet the current preview displays; with sheetName null an existing preview
            // is kept.
            bool createEntity = true;
            if (entity != null)
            {
                if (string.IsNullOrEmpty(sheetName) || sheetName == entity.GetDataLinkDisplaySheet())
                {
                    createEntity = false;
                }
            }

            if (createEntity)
            {
                var prevCurosr = ValleLia.Application.MainForm.Cursor;
                ValleLia.Application.MainForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                uint classificationID = panel.ElBoardClassificationID;
                var chartForm = baseEntity.ChartForm;
                // Display scales are saved here and restored after UpdateChartByExcel, then used
                // to scale the group.
                double scaleX = chartForm.GetDisplayScaleX();
                double scaleY = chartForm.GetDisplayScaleY();
                var linkageWorkBook = rubberWorkBook;
                var dataLinkSetting = rubberDataLinkSetting;

                // Without a cached workbook the chart form is rebuilt from Excel on a clone of its
                // setting, with the sheet's picture shapes cleared before and deleted after; with
                // a cache the workbook and setting are copied in instead.
                if (linkageWorkBook == null)
                {
                    var currentDataLinkSetting = chartForm.DataLinkSetting.Clone();
                    var pictures = chartForm.ClearDataLinkPicrureShapes(this.sheetName);
                    UpdateDataLinkChartFormByExcel(chartForm, currentDataLinkSetting, this.keyCategorize);
                    DeleteDataLinkPictures(pictures);
                }
                else
                {
                    chartForm.WorkBook = linkageWorkBook;
                    chartForm.DataLinkSetting.Copy(dataLinkSetting);
                }

                entity = (Entities.General.Chart)CreateEntity(baseEntity);
                // If no entity can be created, the cursor is restored and the method returns
                // before any placement or rubber update.
                if (entity == null)
                {
                    ValleLia.Application.MainForm.Cursor = prevCurosr;
                    GC.KeepAlive(this);
                    return;
                }

                var currentSheetName = this.sheetName;
                var currentKeyCategorize = this.keyCategorize;
                chartForm.UpdateChartByExcel(entity.Database, currentKeyCategorize, currentSheetName, classificationID);

                chartForm.SetDisplayScaleX(scaleX);
                chartForm.SetDisplayScaleY(scaleY);

                entity.ChartForm = chartForm;

                if (linkageWorkBook == null)
                {
                    entity.UpdateAllLinkageByStringFormat();
                }

                entity.UpdateDaraLinkElboardInfo(this.keyCategorize);

                entity.BasePoint = ValleLia.Math.Point.Empty;
                entity.Background = !panel.Transparent;
                // Only a freshly rebuilt preview renotifies each linkage item with its linked
                // entity, with display text updates suspended around the loop, and then stores the
                // result as the cache for later previews.
                if (linkageWorkBook == null)
                {
                    entity.SuspendUpdateDisplayText();
                    foreach (LinkageItem item in entity.GetLinkageItems())
                    {
                        var linkageValue2 = item.Parameter2;
                        var linkageValue1 = item.Parameter1;
                        var trueWord = item.Name;
                        entity.NotifyLinkage(trueWord, FindEntity(item.ID), linkageValue1, linkageValue2);
                    }
                    entity.ResumeUpdateDisplayText();

                    // 各図形の再設定が終わったから 作成後の状態を保存
                    rubberWorkBook = chartForm.WorkBook;
                    rubberDataLinkSetting = chartForm.DataLinkSetting.Clone();
                }

                var listSheetNames = entity.GetDataLinkUsedSheetNames();
                chartSheetNames = listSheetNames;
                // The page count is refreshed from the new preview's sheet list.
                panel.MaxPage = listSheetNames.Count;

                // 図形作成
                shapesOffset = ValleLia.Math.Point.Empty;
                shapesVector = ValleLia.Math.Point.XVector;
                shapesNormal = ValleLia.Math.Point.ZVector;
                shapeScale = 1.0;
                shapesEntities = DataLinkCreateShapeEntities(chartForm);
                DbEntities entities = new DbEntities();
                entities.Add(entity);
                entities.Add(shapesEntities);
                Grouping(entities);
                entity.MoveGroupEntityByScale(scaleX, scaleY);
                ValleLia.Application.MainForm.Cursor = prevCurosr;
                SetOperationMessage();
            }

            ValleLia.Math.Point offsetPoint;
            ValleLia.Math.Point basePoint;
            ValleLia.Math.Point currentPoint;
            ValleLia.Math.Point currentpoint;
            Matrix mx;

            ModelMode mode;
            // An empty viewport name gives model mode; the fixed name below gives the common top
            // plan line mode; any other name gives projection line mode.
            if (string.IsNullOrEmpty(baseEntity.ViewportName))
            {
                mode = ModelMode.Model;
            }
            else
            {
                string buf = "#####_CommonTopPlane_$$$$$";
                if (baseEntity.ViewportName == buf)
                {
                    mode = ModelMode.CommonTopPlanViewModelLine;
                }
                else
                {
                    mode = ModelMode.ProjectionModelLine;
                }
            }

            entity.SetCommonMode(point.Layout, point.Viewport, mode);

            foreach (DbEntity shape in this.shapesEntities)
            {
                var shapeEntity = (CommonEntity)shape;
                shapeEntity.SetCommonMode(point.Layout, point.Viewport, mode);
                shapeEntity.LayerID = GetLayerID();
            }
            // Outside a viewport the chart uses the X and Z axes and the shapes are not rotated or
            // scaled.
            if (point.Viewport != null)
            {
                entity.Vector = point.Vector;
                entity.Normal = point.Normal;
            }
            else
            {
                entity.Vector = ValleLia.Math.Point.XVector;
                entity.Normal = ValleLia.Math.Point.ZVector;
            }

            entity.BasePoint = point.Point;

            // Shapes move by the difference from their last offset; for example, from (10,0) to
            // (15,5) they move by (5,5).
            offsetPoint = point.Point - this.shapesOffset;
            DataLinkMoveEntities(this.shapesEntities, offsetPoint);
            this.shapesOffset = point.Point;
            // 回転
            if (point.Viewport != null)
            {
                // Rotation first maps the shapes out of the previous plane and then into the
                // picked point's plane, both about the base point.
                mx = Matrix.ToPlane(this.shapesNormal, this.shapesVector);
                basePoint = entity.BasePoint;
                DataLinkRotateEntities(this.shapesEntities, basePoint, mx);
                mx = Matrix.FromPlane(point.Normal, point.Vector);
                currentPoint = entity.BasePoint;
                DataLinkRotateEntities(this.shapesEntities, currentPoint, mx);
                this.shapesNormal = point.Normal;
                this.shapesVector = point.Vector;
                currentpoint = entity.BasePoint;
                // The factor removes the old scale and applies the new one: with scale 1.0 and a
                // viewport scale of 2 it is 0.5, and a second move in the same viewport gives
                // (1/2)*2 = 1, leaving the size unchanged.
                DataLinkScaleEntities(this.shapesEntities, currentpoint, (1 / point.Viewport.Scale) * this.shapeScale);
                this.shapeScale = point.Viewport.Scale;  // それまでのスケール
            }
            ClearRubber();
            {
                // The rubber text shows current/total pages at the point, converted to paper
                // coordinates when a viewport is present and tied to the point's layout.
                rubberItem = new RubberOfText
                {
                    OffsetX = 0.0f,
                    OffsetY = 0.0f,
                };
                String buf = String.Format("{0}/{1}", panel.CurrentPage, panel.MaxPage);
                rubberItem.Text = buf;
                System.Drawing.PointF b = point.Point;
                rubberItem.Point = b;
                var vp = point.Viewport;
                if (vp != null)
                {
                    b = vp.PointToPaper(point.Point);
                    rubberItem.Point = b;
                }
                var layout = point.Layout;
                if (layout != null)
                {
                    rubberItem.LayoutID = layout.ID;
                }
                AddRubberItem(rubberItem);
                Invalidate();
            }
        }
        
        /// <summary>
        /// コマンドライン上で操作表示のメッセージを設定する
        /// </summary>
        private void SetOperationMessage()
        {
            // Without a panel the message is left unchanged.
            if (panel != null)
            {
                var format = "表(データリンク)を配置する位置を指定します({0}/{1})";
                OperationMessage = string.Format(format, panel.CurrentPage, panel.MaxPage);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 未確定の場合、仮想的に作成した図形を削除する
        /// </summary>
        private void ClearChartEntity()
        {
            // Does nothing when no preview exists, so it is safe to call from several handlers in
            // a row.
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;

                ClearRubber();
                Invalidate();
            }
        }
        
        /// <summary>
        /// Maps the panel page to a sheet name; a page outside 1..count leaves sheetName null,
        /// which keeps any existing preview instead of building a new one.
        /// </summary>
        private void PageChanged(object sender, EventArgs e)
        {
            sheetName = null;
            if (chartSheetNames != null)
            {
                var count = chartSheetNames.Count;
                if (panel.CurrentPage <= count && panel.CurrentPage >= 1)
                {
                    var index = panel.CurrentPage - 1;
                    sheetName = chartSheetNames[index];
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバー要素を消去する
        /// </summary>
        private void ClearRubber()
        {
            // Removes the current rubber text if any and always clears the reference.
            var v = rubberItem;
            if (v != null)
            {
                RemoveRubberItem(v);
            }
            rubberItem = null;
        }
        #endregion
    }
}
