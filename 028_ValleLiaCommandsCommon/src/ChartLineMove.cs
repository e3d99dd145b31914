/*
 * Lets the user drag a chart's row, column or corner lines to resize its rows and columns through
 * the chart's ChartForm. OnInitialize reads the starting handle from the tracker arguments: a
 * point, a row index, a column index and a Row, Column or other mode. TrackerClickedEvent can
 * later switch the handle, and it arms either the single-axis selector or the free-vector
 * selector. Each mouse move cancels the pending preview and recomputes the sizes: axis drags go
 * through Modify, while free drags and outer lines go through Modify2. Selecting a point flushes
 * the change and ends the command, and OnBack undoes flushed changes before it ends the command.
 */
namespace ValleLia.Commands.Common {
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

/// <summary>
/// Tracker handle that carries the line address it stands for. TrackerClickedEvent treats both
/// indices above zero as a corner handle and anything else as a line moved along one axis.
/// </summary>
public class ChartTracker : Tracker
    {
    public int RowIndex;
    public int ColumnIndex;
    }

  public class ChartLineMove:Command {
    // チェンジするエンティティ
    SelectEntity selectEntity;
    /// <summary>
    /// Selector for dragging along one axis. Its panel's Search flag is the one saved in OnEnd
    /// unless the mode is Diagonal.
    /// </summary>
    SelectVectorOnAxis selectPoint;
    /// <summary>
    /// Selector for free two-dimensional drags, armed for corner handles. Its Search flag is the
    /// one saved in OnEnd in Diagonal mode.
    /// </summary>
    SelectVector selectVector;
    // 表エンティティ
    Chart chartEntity;
    // DB表の変更情報
    SymbolListEditCellDataList symbolList;
    // DBリンク図面のパスを保存するリスト
    DataLinkCellDataList dataLinkCells;
    // チェンジするチャートのアドレス
    ChartCellAddress address;
    // 表が存在する箇所の viewport
    Viewport selectedViewport;
    // 行のトラッカー
    List<ChartTracker> trackerRows;
    // 列のトラッカー
    List<ChartTracker> trackerColumns;

    // SHIFT キーが押されているか
    bool bShift;

    /// <summary>
    /// Side panel whose IsMove value is copied into bShift on every move. When it is true, Modify
    /// hands the size taken from one row or column to its neighbour instead of changing only one of
    /// them.
    /// </summary>
    ChartLineMovePanel panel;
    Point movePoint;

    /// <summary>
    /// Chosen from args[7]: "Row" or "Column" give those modes and any other text gives Diagonal.
    /// Modify uses it to route outer lines to Modify2, and OnEnd uses it to pick which selector's
    /// Search flag to save.
    /// </summary>
    LineMoveMode lineMoveMode;
    #region コンストラクタ
    public ChartLineMove() {
    }
    #endregion
    #region メニュー・ボタンイベント
    /// <summary>
    /// Enabled when at least one selected entity is a Chart, or when nothing is selected at all. A
    /// selection made only of other entity types disables the command.
    /// </summary>
    public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
        status.Enabled = false;
        if (selectEntity.Count > 0) {
            for (int i = 0; i < selectEntity.Count; ++i) {
                if (selectEntity[i].Entity is Chart) {
                    status.Enabled = true;
                    break;
                }
            }
        }
        else {
            status.Enabled = true;
        }
    }
    #endregion
    #region Command状態制御
    [return:MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
        // Records whether a selection existed before the command started; OnEnd clears the
        // selection only when it did not.
        this.ObjectStart = selectEntity.Count > 0;
        EnterByObjectStart = false;
        // Needs at least eight arguments with "TrackerInfo" in slot 1, because slots 4 to 7 are
        // read below as start point, row index, column index and mode.
        if (args.Length < 8) return false;   // コマンドメニューからの呼出しは無効
        if (args[1] != "TrackerInfo") return false;   // コマンドメニューからの呼出しは無効
        ChartLineMovePanel ctl = new ChartLineMovePanel();
        panel = ctl;
        AddPanel(ctl, 20);
        this.selectEntity = selectEntity;
        this.selectPoint = new SelectVectorOnAxis();
        this.selectVector = new SelectVector();

        this.trackerRows = new List<ChartTracker>();
        this.trackerColumns = new List<ChartTracker>();

        if (selectEntity.Count > 0) {
            // 選択された一つの表を探す
            SelectedEntity selectedEntity = null;
            // The chart comes from the selection's TrackerParam; if that is not a Chart, the
            // command refuses to start.
            Chart chartEntity = FindChartEntity(selectEntity, ref selectedEntity);
            this.chartEntity = chartEntity;
            if (chartEntity == null) {
                return false;
            }
            // These lists are captured here and passed to every Modify and Modify2 call, so design
            // symbols and linked pictures are updated after each size change.
            this.symbolList = chartEntity.GetSymbolListEditCellDataList();
            // DBリンク図面の情報を取得
            this.dataLinkCells = chartEntity.GetDataLinkCellData();
            this.selectedViewport = selectedEntity.Viewport;
        }

        // 引数
        Point start = Point.Parse(args[4]);
        movePoint = start;
        address.RowIndex = StringConvert.ToInt32(args[5]);
        address.ColumnIndex = StringConvert.ToInt32(args[6]);
        if (args[7] == "Row") {
            lineMoveMode = LineMoveMode.Row;
        }
        else if (args[7] == "Column") {
            lineMoveMode = LineMoveMode.Column;
        }
        else {
            lineMoveMode = LineMoveMode.Diagonal;
        }
        return true;
    }

    public override void OnEnd() {
        if (this.lineMoveMode==LineMoveMode.Diagonal) {
            Settings.set_Boolean("Cmd.Common.ChartLineMove.SearchFlag", this.selectVector.Panel.Search);
        }
        else {
            Settings.set_Boolean("Cmd.Common.ChartLineMove.SearchFlag", this.selectPoint.Panel.Search);
        }
        if (!ObjectStart) selectEntity.Clear();
    }

    [return:MarshalAs(UnmanagedType.U1)]
    public override bool OnSelectingEntity(DbEntity entity) {
        // Only charts can be picked while the command runs.
        if (entity as Chart != null) return true;
        return false;
    }

    /// <summary>
    /// Reloads the chart and its lists when the selection changes, and clears SelectItem so the
    /// user has to click a handle again.
    /// </summary>
    public override void OnSelectChangedEntity() {
        SelectedEntity selectedEntity = null;
        if (this.selectEntity.Count > 0) {
            // 選択された一つの表を探す
            selectedEntity = null;
            Chart chartEntity = FindChartEntity(this.selectEntity, ref selectedEntity);
            this.chartEntity = chartEntity;
            if (chartEntity != null) {
                this.symbolList = chartEntity.GetSymbolListEditCellDataList();
                // DBリンク図面の情報を取得
                this.dataLinkCells = chartEntity.GetDataLinkCellData();
                OperationMessage = "変更するハンドルをクリックしてください";
                SelectItem = null;
            }
        }
    }

    public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem) {
        this.bShift = this.panel.IsMove;
        // Each move calls CancelUpdateEntities before applying the new value, whereas selection
        // calls FlushUpdateEntities instead. The drag handlers rely on this pair to keep the
        // moving preview apart from the change that is kept.
        CancelUpdateEntities();
        Modify(tempItem);
        SetRedrawRubber();
    }

    public override void OnLeaveVectorOnAxis() {
        CancelUpdateEntities();
        SetRedrawRubber();
    }

    // 行・列の線の選択
    public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item) {
        SelectedEntity selectedEntity = null;
        // Flushing commits the last previewed change before the chart is reloaded and the command
        // ends; the selected item's own value is not applied again.
        FlushUpdateEntities();
        // 選択された一つの表の線を探す
        selectedEntity = null;
        Chart chartEntity = FindChartEntity(this.selectEntity, ref selectedEntity);
        this.chartEntity = chartEntity;
        if (chartEntity != null) {
            this.symbolList = chartEntity.GetSymbolListEditCellDataList();
            // DBリンク図面の情報を取得
            this.dataLinkCells = chartEntity.GetDataLinkCellData();
            OperationMessage = "変更するハンドルをクリックしてください";
            SelectItem = null;
            CommandEnd();
        }
    }

    // 対角の線の移動
    public override void OnMoveVector(SelectedVector tempItem) {
        this.bShift = this.panel.IsMove;
        CancelUpdateEntities();
        Modify2(tempItem);
        SetRedrawRubber();
    }

    public override void OnLeaveVector() {
        CancelUpdateEntities();
        SetRedrawRubber();
    }

    // 対角の線の選択
    public override void OnSelectVector(SelectedVector item) {
        SelectedEntity selectedEntity = null;
        FlushUpdateEntities();
        // 選択された一つの表を探す
        selectedEntity = null;
        Chart chartEntity = FindChartEntity(this.selectEntity, ref selectedEntity);
        this.chartEntity = chartEntity;
        if (chartEntity != null) {
            this.symbolList = chartEntity.GetSymbolListEditCellDataList();
            // DBリンク図面の情報を取得
            this.dataLinkCells = chartEntity.GetDataLinkCellData();
            OperationMessage = "変更するハンドルをクリックしてください";
            SelectItem = null;
            CommandEnd();
        }
    }

    public override void OnEnter() {
        CommandEnd();
    }

    public override void OnEnterStatus(CommandStatus status) {
        status.Enabled = true;
    }

    /// <summary>
    /// When changes have been flushed, Back undoes and stays in the command. Otherwise it ends the
    /// command and requests reselection.
    /// </summary>
    public override void OnBack() {
        if (FlushCount > 0) {
            Undo();
        }
        else {
            ReSelectOnEnd = true;
            CommandEnd();
        }
    }

    public override void OnBackStatus(CommandStatus status) {
        status.Enabled = true;
    }

    public override void OnShownContextForm(ContextForm contextForm) {
        ChartLineMoveContext context = new ChartLineMoveContext();
        context.InitContextPanel(panel);
        contextForm.Panel = context;
    }
    #endregion
    #region エンティティ処理
    /// <summary>
    /// Returns the Chart held by selectEntity.TrackerParam even when no selection item holds it.
    /// retSelectedEntity is set only when a matching item is found, and otherwise keeps what the
    /// caller passed in.
    /// </summary>
    public Chart FindChartEntity(SelectEntity selectEntity, ref SelectedEntity retSelectedEntity) {
        SelectedEntity item;
        Chart chartEntity = selectEntity.TrackerParam.Entity as Chart;
        for (int i = 0; i < selectEntity.Items.Count; ++i) {
            item = selectEntity.Items[i];
            Chart ce = item.Entity as Chart;
            if (ce != null) {
                if (ce == chartEntity) {
                    retSelectedEntity = item;
                    break;
                }
            }
        }

        GC.KeepAlive(this);
        return chartEntity;
    }
    #endregion
    #region 図形処理
    public void ChangeEntities() {
        CancelUpdateEntities();
    }
    #endregion
    #region Tracker処理
    /// <summary>
    /// トラッカーをクリックした場合
    /// </summary>
    public void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e) {
        ChartTracker chartTracker = tracker as ChartTracker;
        if(chartTracker != null) {
            // When both indices are above zero, the free-vector selector is based at the chart's
            // Vector. Otherwise the line moves along one axis: the chart's Vector when RowIndex is
            // 0, and its YVector otherwise.
            if ((chartTracker.RowIndex > 0) && (chartTracker.ColumnIndex > 0)) {
                Point basePoint;
                basePoint = this.chartEntity.Vector;
                this.selectVector.SetBasePoint(this.DrawingMode, tracker.Point, basePoint);
                this.SelectItem = this.selectVector;
            }
            else {
                Point vec;
                if (chartTracker.RowIndex == 0) {
                    vec = this.chartEntity.Vector;
                }
                else {
                    vec = this.chartEntity.YVector;
                }
                this.selectPoint.SetAxis(this.DrawingMode, tracker.Point, vec);
                this.SelectItem = this.selectPoint;
            }
            // Trackers are hidden once a handle is picked. The address and viewport are replaced
            // by the clicked tracker's, so later Modify calls act on that handle.
            this.SetTrackerVisible(false);
            address.RowIndex = chartTracker.RowIndex;
            address.ColumnIndex = chartTracker.ColumnIndex;
            selectedViewport = tracker.Viewport;
            // A Nose tracker starts in neighbour-compensating mode, but every move overwrites
            // bShift from the panel's IsMove.
            this.bShift = tracker.Mode == TrackerMode.Nose;
            Invalidate();
        }
    }
    /// <summary>
    /// Shows or hides every tracker in both lists.
    /// </summary>
    private void SetTrackerVisible([MarshalAs(UnmanagedType.U1)] bool visible) {
        if (trackerRows.Count > 0) {
            foreach (var item in trackerRows) {
                item.Visible = visible;
            }
        }
        if (trackerColumns.Count > 0) {
            foreach (var item in trackerColumns) {
                item.Visible = visible;
            }
        }
        GC.KeepAlive(this);
    }
#endregion
    #region 内部処理
    /// <summary>
    /// Resizes for an axis drag. When the chart scales with its viewport, the dragged value is
    /// multiplied by the viewport's TransformScale; a zero scale leaves it at 1.
    /// </summary>
    private void Modify(SelectedVectorOnAxis selectedItem) {
        double scale = 1.0;
        if (chartEntity.Scaling) {
            Viewport vp = selectedViewport;
            if (vp != null) {
                if (vp.TransformScale != 0.0d) {
                    scale = selectedViewport.TransformScale;
                }
            }
        }
        ChartForm form = chartEntity.ChartForm;
        // In Row mode the outer row lines, index 0 and Rows.Count, go to Modify2, and index 0 can
        // also move the base point there. Column mode does the same for the outer column lines.
        if (lineMoveMode == LineMoveMode.Row) {
            if (address.RowIndex == 0 || address.RowIndex == form.Rows.Count) {
                Modify2(selectedItem);
                return;
            }
        }
        if (lineMoveMode == LineMoveMode.Column) {
            if (address.ColumnIndex == 0 || address.ColumnIndex == form.Columns.Count) {
                Modify2(selectedItem);
                return;
            }
        }
        // Row r-1 ends with a height of -Value*scale: with height 10, Value -6 and scale 1, value
        // is 4 and the new height is 6. Capping value at move keeps row r-1 at or above
        // GetMinimumHeight. With bShift, row r gains the same amount, and value is raised to -size
        // so that row r stays at or above its own minimum.
        if (address.RowIndex > 0) {
            double value = selectedItem.Value * scale + form.Rows.get_Height(address.RowIndex - 1);
            double move = form.Rows.get_Height(address.RowIndex - 1) - form.GetMinimumHeight((address.RowIndex - 1));
            if (move - value < 0.0d) {
                value = move;
            }
            if (this.bShift) {
                double size = form.Rows.get_Height(address.RowIndex) - form.GetMinimumHeight(address.RowIndex);
                if ((size + value) < 0.0d) {
                    value = -size;
                }
            }
            form.Rows.set_Height(address.RowIndex - 1, form.Rows.get_Height(address.RowIndex - 1) - value);
            if (this.bShift) {
                form.Rows.set_Height(address.RowIndex, form.Rows.get_Height(address.RowIndex) + value);
            }
        }
        else if (address.ColumnIndex > 0) {
            // Column c-1 ends with a width of Value*scale, at least 1. With width 20, Value 5 and
            // scale 1, value is -15 and the width becomes 5. With Value 0.5, value is clamped to
            // -19, giving width 1. With bShift, column c absorbs the difference, and value is
            // limited so column c keeps a width of 1 or more.
            double value = selectedItem.Value * scale;
            double size;
            value = value - form.Columns.get_Width(address.ColumnIndex - 1);
            if ((form.Columns.get_Width(address.ColumnIndex - 1) + value - 1.0d) < 0.0d) {
                value = 1.0d - form.Columns.get_Width(address.ColumnIndex - 1);
            }
            if (this.bShift) {
                size = form.Columns.get_Width(address.ColumnIndex) - value - 1.0d;
                if (size < 0.0d) {
                    value = form.Columns.get_Width(address.ColumnIndex) - 1.0d;
                }
            }
            form.Columns.set_Width(address.ColumnIndex - 1, form.Columns.get_Width(address.ColumnIndex - 1) + value);
            if (this.bShift) {
                form.Columns.set_Width(address.ColumnIndex, form.Columns.get_Width(address.ColumnIndex) - value);
            }
        }
        // The edited form is rebuilt and assigned back to the chart, and then the symbols and
        // pictures are refreshed from the captured lists.
        UpdateChartForm(form);
        chartEntity.ChartForm = form;
        chartEntity.UpdateDesignSymbol(this.symbolList);
        chartEntity.ModifyDataLinkPictures(this.dataLinkCells);
    }

    /// <summary>
    /// Resizes for a free drag or an outer line. When the chart scales, the vector is first mapped
    /// by the viewport's TransformMatrix and TransformScale. An index of -1 matches neither branch,
    /// so that direction is left untouched.
    /// </summary>
    private void Modify2(SelectedVector selectedItem) {
        Point vector = selectedItem.Vector;
        if (chartEntity.Scaling) {
            Viewport vp = selectedViewport;
            if (vp != null) {
                if (vp.TransformScale != 0.0d) {
                    vector *= selectedViewport.TransformMatrix;
                    vector *= selectedViewport.TransformScale;
                }
            }
        }
        ChartForm form = chartEntity.ChartForm;
        // Row r-1 gets a height of -vector.Y, never below 1: height 10 and vector.Y of -4 give
        // value 6 and height 4.
        if (address.RowIndex > 0) {
            double value = vector.Y + form.Rows.get_Height(address.RowIndex - 1);
            if ((form.Rows.get_Height(address.RowIndex - 1) - value - 1.0d) < 0.0d) {
                value = form.Rows.get_Height(address.RowIndex - 1) - 1.0d;
            }
            form.Rows.set_Height(address.RowIndex - 1, form.Rows.get_Height(address.RowIndex - 1) - value);
        }
        else if (address.RowIndex == 0) {
            double value = vector.Y - form.Rows.get_Height(0);
            if ((form.Rows.get_Height(0) + value - 1.0d) < 0.0d) {
                value = 1.0d - form.Rows.get_Height(0);
            }
            form.Rows.set_Height(0, form.Rows.get_Height(0) + value);
            Point point = form.BasePoint;
            if (selectedViewport != null) {
                point *= selectedViewport.TransformMatrix;
                point *= selectedViewport.TransformScale;
            }
            point.Y = point.Y + value;
            if (selectedViewport != null) {
                point /= selectedViewport.TransformScale;
                point *= selectedViewport.TransformReverseMatrix;
            }
            form.BasePoint = point;
        }
        // Column c-1 gets a width of vector.X, never below 1.
        if (address.ColumnIndex > 0) {
            double value = vector.X - form.Columns.get_Width(address.ColumnIndex - 1);
            if ((form.Columns.get_Width(address.ColumnIndex - 1) + value - 1.0d) < 0.0d) {
                value = 1.0d - form.Columns.get_Width(address.ColumnIndex - 1);
            }
            form.Columns.set_Width(address.ColumnIndex - 1, form.Columns.get_Width(address.ColumnIndex - 1) + value);
        }
        else if (address.ColumnIndex == 0) {
            double value = vector.X;
            value = form.Columns.get_Width(0) + value;
            if ((form.Columns.get_Width(0) - value - 1.0d) < 0.0d) {
                value = form.Columns.get_Width(0) - 1.0d;
            }
            form.Columns.set_Width(0, form.Columns.get_Width(0) - value);
            Point point = form.BasePoint;
            if (selectedViewport != null) {
                point *= selectedViewport.TransformMatrix;
                point *= selectedViewport.TransformScale;
            }
            point.X = point.X + value;
            if (selectedViewport != null) {
                point /= selectedViewport.TransformScale;
                point *= selectedViewport.TransformReverseMatrix;
            }
            form.BasePoint = point;
        }
        UpdateChartForm(form);
        chartEntity.ChartForm = form;
        chartEntity.UpdateDesignSymbol(this.symbolList);
        chartEntity.ModifyDataLinkPictures(this.dataLinkCells);
    }

    /// <summary>
    /// An outer row or column line dragged along its axis: the axis value becomes the vector
    /// that Modify2 takes, and only the dragged line's index is used, so the other direction
    /// stays as it is.
    /// </summary>
    private void Modify2(SelectedVectorOnAxis selectedItem) {
        // The shared address is read again on every move, so it is saved here. The unused index is
        // set to -1 only for this call and restored afterwards.
        int rowIndex = address.RowIndex;
        int columnIndex = address.ColumnIndex;
        SelectedVector item = new SelectedVector();
        item.Viewport = selectedItem.Viewport;
        item.InputKey = selectedItem.InputKey;
        if (lineMoveMode == LineMoveMode.Row) {
            item.Vector = new Point(0.0d, selectedItem.Value, 0.0d);
            address.ColumnIndex = -1;
        }
        else {
            item.Vector = new Point(selectedItem.Value, 0.0d, 0.0d);
            address.RowIndex = -1;
        }
        Modify2(item);
        address.RowIndex = rowIndex;
        address.ColumnIndex = columnIndex;
    }

    /// <summary>
    /// Display text is refreshed, row heights are recalculated, and then the text is refreshed
    /// again, in that order.
    /// </summary>
    private void UpdateChartForm(ChartForm chartForm) {
        chartForm.UpdateDisplayText();
        chartForm.UpdateRowsHeight(false);
        chartForm.UpdateDisplayText();
    }
#endregion
}
}
