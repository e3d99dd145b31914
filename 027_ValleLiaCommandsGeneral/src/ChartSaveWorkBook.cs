/*
 * Implements an interactive command that writes the Excel workbook behind a data-linked chart
 * entity to a file the user picks. OnSelectChangedEntity drives the flow. For the first selected
 * chart that has a workbook, it calls GetWorkbook, which clones the chart's workbook, refreshes
 * every chart sharing that workbook through UpdateCharts, and rebuilds the sheets from the
 * refreshed key categorization. UpdateWorkbookExtraShapes and the Add*Shape helpers then copy
 * display-sheet cell values and the chart group's front-drawn entities onto the sheets. The
 * selection handed to OnInitialize is kept in a field and shared by the selection callbacks, and a
 * HashSet of chart IDs is passed down so each chart gets its extra shapes at most once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using Message = ValleLia.Application.Message;
using Cursors = System.Windows.Forms.Cursors;

namespace ValleLia.Commands.General;

public class ChartSaveWorkBook : Command {
    #region フィールド
    /// <summary>
    /// Selection supplied by OnInitialize; the later callbacks dereference it with the
    /// null-forgiving operator, so OnInitialize must run before them.
    /// </summary>
    SelectEntity? selectEntity = null;
    #endregion

    #region クラスメソッド
    /// <summary>
    /// Always reports the command as existing. With a non-empty selection it is enabled only if at
    /// least one selected entity is a chart with a workbook; with an empty selection it is enabled
    /// so the user can pick charts interactively.
    /// </summary>
    public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
        status.Exists = true;
        status.Enabled = false;
        if (selectEntity.Count > 0) {
            for (int i = 0; i < selectEntity.Count; i++) {
                if (selectEntity[i].Entity is Entities.General.Chart chart) {
                    if (chart.HaveWorkBook()) {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        } else {
            status.Enabled = true;
        }
    }
    #endregion

    #region メソッド
    /// <summary>
    /// コマンド初期化処理関数
    /// </summary>
    /// <param name="cmd">コマンド</param>
    /// <param name="args">引数</param>
    /// <returns>初期化が正常ならばtrue</returns>
    public override bool OnInitialize(string[] cmd, string[] args,SelectEntity selectEntity) {
        // ObjectStart records whether charts were preselected. OnSelectChangedEntity and OnEnd use
        // it to decide whether one pick ends the command and whether the selection is cleared on
        // exit.
        ObjectStart = selectEntity.Count > 0;
        this.selectEntity = selectEntity;
        return true;
    }
    /// <summary>
    /// コマンド開始処理関数
    /// </summary>
    public override void OnStart() {
        OperationMessage = "保存するデータリンクの表を指定します。";
        SelectItem = selectEntity;
    }
    /// <summary>
    /// コマンド終了処理関数
    /// </summary>
    public override void OnEnd() {
        // Only an interactively built selection is cleared here; a preselection passed in by the
        // caller is left as it was.
        if (!ObjectStart) {
            selectEntity!.Clear();
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Enterキー確定時処理関数
    /// </summary>
    public override void OnEnter() {
        CommandEnd();
    }
    /// <summary>
    /// Enter確定時のステータス変更処理関数
    /// </summary>
    /// <param name="status">ステータス</param>
    public override void OnEnterStatus(CommandStatus status) {
        status.Enabled = true;
        GC.KeepAlive(this);
    }
    /// <summary>
    /// BSキーで誤り訂正する処理関数
    /// </summary>
    public override void OnBack() {
        // Backspace undoes the last flushed change when there is one; otherwise it ends the
        // command and asks for the selection to be restored.
        if (FlushCount > 0) {
            Undo();
        } else {
            ReSelectOnEnd = true;
            CommandEnd();
        }
    }
    /// <summary>
    /// BSキー確定時のステータス変更処理関数
    /// </summary>
    /// <param name="status">ステータス</param>
    public override void OnBackStatus(CommandStatus status) {
        status.Enabled = true;
        GC.KeepAlive(this);
    }
    /// <summary>
    /// 要素選択時処理関数
    /// </summary>
    /// <param name="entity">選択された要素</param>
    /// <returns>選択可能なときはtrue</returns>
    public override bool OnSelectingEntity(DbEntity entity) {
        // Restricts picking to charts that own a workbook, matching the test in OnCommandStatus.
        if (entity is Entities.General.Chart chart) {
            if (chart.HaveWorkBook()) {
                GC.KeepAlive(this);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// CHARTオブジェクト選択完了処理関数
    /// </summary>
    public override void OnSelectChangedEntity() {
        // An empty selection means nothing to save, so the command keeps waiting.
        if (selectEntity!.Count <= 0) {
            GC.KeepAlive(this);
            return;
        }
        string? filename = null;
        // IDs of charts already handled; GetWorkbook passes it to UpdateWorkbookExtraShapes, which
        // adds each chart sharing the same workbook.
        HashSet<uint> exists = new();
        // Every branch that reaches the dialog ends with break (cancel, success or exception), so
        // only the first qualifying chart in the selection is processed per call.
        for (int n = 0;n<selectEntity.Count;n++) {
            if (exists.Contains(selectEntity[n].Entity.ID)) {
                continue;
            }
            if (selectEntity[n].Entity is Entities.General.Chart chart) {
                if (chart.HaveWorkBook()) {
                    // Reset before each call so a name from an earlier chart is never reused;
                    // GetWorkbook fills it with the linked Excel file's full path.
                    filename = null;
                    IWorkbook? workBook = GetWorkbook(chart, exists,ref filename);
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    string key = "General.ChartSaveWorkBook.OpenFolder";
                    // The start folder comes from the stored parameter and is written back after a
                    // confirmed save, so the dialog reopens where the user last saved.
                    saveFileDialog.InitialDirectory = Parameters.GetDirectory(key);
                    saveFileDialog.DefaultExt = "xlsx";
                    saveFileDialog.Filter = "Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls";
                    saveFileDialog.RestoreDirectory = true;
                    // Proposes a name built from the linked Excel file's base name with the
                    // default xlsx extension, made unique within the start folder.
                    saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory,System.IO.Path.GetFileNameWithoutExtension(filename!),saveFileDialog.DefaultExt);

                    // Cancelling the dialog stops processing without saving; the selection is
                    // still cleared below.
                    if (ModalDialog.Show(saveFileDialog) != DialogResult.OK) {
                        break;
                    }
                    key = "General.ChartSaveWorkBook.OpenFolder";
                    Parameters.String[key] = Path.GetDirectoryName(saveFileDialog.FileName);
                    Cursor cursor = Application.MainForm!.Cursor;
                    // The wait cursor is reverted on both the success and exception paths, each of
                    // which restores the saved cursor before breaking out.
                    Application.MainForm.Cursor = Cursors.WaitCursor;
                    try {
                        // Collects the horizontal locations of the chart form's registered shapes
                        // into the workbook before it is written.
                        CollectHorizontalLocationInWorkBook(workBook!, chart.ChartForm.ShapeManager);
                        SaveWorkBookAsExcelFile(workBook!, saveFileDialog.FileName);
                        // The saved file is opened only when an Excel installation is detected for
                        // the xlsx format and the file actually exists on disk.
                        if (Forms.Controls.ExcelReportCtrl.IsExcelInstall(Forms.Controls.ExcelReportFormat.XLSX) && File.Exists(saveFileDialog.FileName)) {
                            Process.Start(saveFileDialog.FileName);
                        }
                        Application.MainForm.Cursor = cursor;
                        break;
                    } catch (System.Exception ex) {
                        Application.MainForm.Cursor = cursor;
                        // Any failure while collecting or saving is reported to the user instead
                        // of propagating out of the selection callback.
                        Message.Error($"Excelブックの保存に失敗しました({ex.Message})");
                        break;
                    }
                }
            }
        }
        // Clearing lets the next pick start fresh; with a preselection the command then ends,
        // otherwise it stays active for another pick.
        selectEntity!.Clear();
        if (ObjectStart) {
            CommandEnd();
        }
    }

    /// <summary>
    /// Builds the workbook to save for a chart and returns null if the data link refresh or
    /// workbook creation fails. On return, filename holds the linked Excel path.
    /// </summary>
    private IWorkbook? GetWorkbook(Entities.General.Chart chartEntity, HashSet<uint> exists,ref string? filename) {
        IWorkbook? workBook = null;
        Entities.General.ChartForm chart = chartEntity.ChartForm;
        // Works on a clone so the chart's own workbook is not modified by the rebuild. If cloning
        // yields null, the original workbook is used instead.
        workBook = CreateCloneWorkBook(chart.WorkBook!);
        filename = chart.DataLinkSetting!.GetExcelFullPath(chartEntity.Database.Document!);

        if (workBook == null) {
            workBook = chart.WorkBook!;
        } else {
            // Shapes the chart form registered as data-link pictures are removed from the clone
            // first, so the rebuild does not leave duplicates.
            DeleteDataLinkPictureShape(workBook,chart);
        }
        // Messages raised during the update are stocked and flushed together, so each refresh
        // reports its warnings as one batch.
        Message.Stock.Clear();
        // All charts bound to the same workbook are refreshed together, because they share one key
        // categorization.
        var set = chartEntity.GetSameWorkbookChart();
        DataLinkKeyCategorize? categorize = UpdateCharts(set);
        // A null categorization means no chart in the set had a data link setting; the pending
        // entity updates are rolled back rather than flushed.
        if (categorize == null) {
            CancelUpdateEntities();
            Message.Stock.Flush();
            GC.KeepAlive(this);
            return null;
        }
        FlushUpdateEntities();
        Message.Stock.Flush();
        // A cloned setting is passed to the workbook builders rather than the chart form's own
        // DataLinkSetting object.
        var setting = chart.DataLinkSetting.Clone();
        DataLinkShapeManager shapeManager = new DataLinkShapeManager();
        // IsSaveAll rebuilds the workbook from sorted categories with -1 passed as the index
        // argument; otherwise the existing sheets are overwritten in place.
        if (setting.IsSaveAll) {
            SortDataLinkKeyCategorize(categorize, setting, chart.ElBoardClassificationID);
            workBook = DataLinkCreateWorkbook(setting, categorize, workBook, chart.ElBoardClassificationID, -1, chart.WorksheetCopyManager, shapeManager);
        } else {
            workBook = DataLinkCreateWorkbookOverWrite(setting, categorize, workBook, false, chart.ElBoardClassificationID, chart.WorksheetCopyManager, shapeManager);
        }
        Message.Stock.Flush();
        if (workBook == null) {
            GC.KeepAlive(this);
            return null;
        }
        // Extra shapes are added only after the data sheets exist, because they are placed on
        // sheets looked up by name.
        UpdateWorkbookExtraShapes(workBook,shapeManager,set,exists);
        return workBook;
    }

    /// <summary>
    /// Refreshes each chart in the list from its Excel data and returns the shared key
    /// categorization, or null when no chart has a data link setting. The work runs in three
    /// passes: update every chart form, delete the old pictures, then reattach the forms and
    /// recreate pictures.
    /// </summary>
    private DataLinkKeyCategorize? UpdateCharts(List<Entities.General.Chart> list) {
        DataLinkKeyCategorize? categorize = null;
        DataLinkChartBackUpList backUpList = new();
        Dictionary<uint,DataLinkPictureDictionary> saveDictionaries = new Dictionary<uint, DataLinkPictureDictionary>();
        foreach (var chart in list) {
            Entities.General.ChartForm chartForm = chart.ChartForm;
            if (chartForm.DataLinkSetting != null) {
                var setting = chartForm.DataLinkSetting.Clone();
                // The categorization is computed once from the first chart with a setting and
                // reused for the rest of the list; it is sorted only when that first setting saves
                // all.
                if (categorize == null) {
                    categorize = GetReNewDataLinkKeyCategorize(setting, chartForm.ElBoardClassificationID);
                    if (setting.IsSaveAll) {
                        SortDataLinkKeyCategorize(categorize, setting, chartForm.ElBoardClassificationID);
                    }
                }
                // The display scale is captured before the update and restored afterwards, so
                // refreshing from Excel does not change the chart's zoom.
                double scaleX = chartForm.GetDisplayScaleX();
                double scaleY = chartForm.GetDisplayScaleY();
                // The cleared pictures are kept by chart ID so they can be deleted after all forms
                // are updated and their dictionaries reused when the pictures are recreated.
                var pictureDictionary = chartForm.ClearDataLinkPicrureShapes();
                saveDictionaries[chart.ID] = pictureDictionary;
                UpdateDataLinkChartFormByExcel(chartForm,setting, categorize);
                chartForm.UpdateChartByExcel(chart.Database,  categorize, null, chartForm.ElBoardClassificationID);
                chartForm.SetDisplayScaleX(scaleX);
                chartForm.SetDisplayScaleY(scaleY);
                backUpList.Add(new DataLinkChartBackUp(chart,chartForm,categorize));
            }
        }
        // Old pictures are deleted only after every chart form has been refreshed.
        foreach (var dataLinkPictureDictionary in saveDictionaries.Values) {
            DeleteDataLinkPictures(dataLinkPictureDictionary.GetAllPictureInfos());
        }
        foreach (var backup in backUpList) {
            var chart = backup.Chart!;
            var chartForm = backup.ChartForm;
            var keyCategorize = backup.KeyCategorize;
            // The used-sheet count is read before the refreshed form is assigned, so the
            // comparison below detects sheets added by this update.
            int oldUsed = chart.GetDataLinkUsedSheetCount();
            chart.ChartForm = chartForm!;
            DataLinkPictureDictionary picDictionaries;
            // A chart without a saved dictionary gets an empty one, so CreateDataLinkPictures
            // always receives a dictionary.
            if (saveDictionaries.ContainsKey(chart.ID)) {
                picDictionaries = saveDictionaries[chart.ID];
            } else {
                picDictionaries = new DataLinkPictureDictionary();
            }
            CreateDataLinkPictures(chart, picDictionaries);
            chart.UpdateAllLinkageByStringFormat();
            chart.UpdateDaraLinkElboardInfo(keyCategorize);
            // If the refresh used more sheets than before, a stocked error tells the user that
            // sheets were added automatically.
            if (chart.GetDataLinkUsedSheetCount() > oldUsed) {
                Message.Stock.Error("対象要素が増えたため、シートが追加されました。追加で貼り付ける場合は、「別シートを追加」で追加してください。");
            }
        }
        GC.KeepAlive(this);
        return categorize;
    }

    /// <summary>
    /// For each chart in the list not yet in exists, copies its display worksheet's used cell
    /// values onto the sheet of the same name. It then deletes shapes that shapeManager does not
    /// track, draws the chart group's front-drawn entities as shapes and shifts those shapes to the
    /// chart's range origin.
    /// </summary>
    private void UpdateWorkbookExtraShapes(IWorkbook workBook,DataLinkShapeManager shapeManager,List<Entities.General.Chart> list,HashSet<uint> exists) {
        foreach (Entities.General.Chart chart in list) {
            if (exists.Contains(chart.ID)) {
                continue;
            }
            // The ID is recorded before any sheet checks, so a chart whose sheet is missing is
            // also skipped on later calls.
            exists.Add(chart.ID);
            string sheetName = chart.DataLinkDisplaySheetName;
            IWorksheet? targetWorksheet = workBook.Worksheets[sheetName];
            IWorksheet? textWorksheet = chart.DataLinkDisplayWorksheet;
            if (targetWorksheet != null) {
                if (textWorksheet != null) {
                    // Values are copied cell by cell at the same row and column; formatting is not
                    // copied.
                    foreach (IRange range in textWorksheet.UsedRange.Cells) {
                        targetWorksheet.Cells[range.Row,range.Column].Value = range.Value;
                    }
                    // Shapes are copied into a list before deletion so the sheet's shape
                    // collection is not changed while it is being enumerated.
                    List<IShape> targetShapes = new List<IShape>();
                    foreach (IShape s in targetWorksheet.Shapes) {
                        targetShapes.Add(s);
                    }
                    foreach (IShape shape in targetShapes) {
                        // Only shapes registered in the manager produced by the rebuild survive;
                        // anything else on the sheet is deleted so it can be redrawn below.
                        if (shapeManager.Contains(sheetName)) {
                            if (shapeManager[sheetName].Contains(shape.ID)) {
                                continue;
                            }
                        }
                        shape.Delete();
                    }

                    Point p = chart.Vector;
                    // The plane matrix maps the chart's entities into the chart's own plane, using
                    // its normal and origin vector.
                    Matrix pMat = Matrix.ToPlane(chart.Normal, p);
                    // Defaults to 1 when the chart has no drawing surface; otherwise the surface's
                    // transform scale is applied to all coordinates and sizes.
                    double chartScale = 1;
                    if (chart.OwnerDrawingSurface != null) {
                        chartScale = chart.OwnerDrawingSurface.TransformScale;
                    }

                    DbEntities? entities = chart.GetGroupEntities();
                    if (entities != null) {
                        foreach (DbEntity dbEntity in entities) {
                            // Only entities flagged FrontDraw are exported, and those already
                            // represented as data-link pictures in the chart form's manager are
                            // skipped to avoid drawing them twice.
                            if (dbEntity is Entity entity && entity.FrontDraw) {
                                DataLinkShapeManager manager = chart.ChartForm.ShapeManager;
                                if (manager.Contains(sheetName)) {
                                    if (manager[sheetName].ContainsPictEntityID(dbEntity.ID)) {
                                        continue;
                                    }
                                }
                                CreateShape(targetWorksheet,entity,pMat,chartScale,chart);
                            }
                        }
                        IRange workSheetInfo = chart.ChartForm.WorkBookRange;
                        IWorksheetWindowInfo winInfo = targetWorksheet.WindowInfo;
                        // The new shapes were placed relative to the sheet's origin; they are
                        // shifted right by the column position and down by the row position of the
                        // chart's workbook range. For example, if that range starts at 96 points
                        // across and 45 points down, a shape at Left 10, Top 5 moves to 106, 50.
                        double logPosX = winInfo.ColumnToPoints(workSheetInfo.Column);
                        double logPosY = -winInfo.RowToPoints(workSheetInfo.Row);
                        foreach (IShape shape in targetWorksheet.Shapes) {
                            if (shapeManager.Contains(sheetName)) {
                                if (shapeManager[sheetName].Contains(shape.ID)) {
                                    continue;
                                }
                            }
                            // Shapes tracked by the rebuild manager are already in place and are
                            // not moved. The shift runs only when the chart has group entities.
                            shape.Left += logPosX;
                            shape.Top -= logPosY;
                        }
                    }
                }
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Dispatches on the exact runtime type, so subclasses of these types and any other entity
    /// types are ignored. The result is always true.
    /// </summary>
    bool CreateShape(IWorksheet sheet,Entity entity,Matrix mat,double scale,Entities.General.Chart chart) {
        Point basePoint = chart.BasePoint;
        if (entity.GetType() == typeof(Entities.General.Line)) {
            Entities.General.Line line = (Entities.General.Line)entity;
            AddLineShape(sheet, line, mat, scale, basePoint);
        } else if (entity.GetType() == typeof(Entities.General.Rectangle)) {
            Entities.General.Rectangle rect = (Entities.General.Rectangle)entity;
            AddRectangleShape(sheet, rect, mat, scale, basePoint);
        } else if (entity.GetType() == typeof(Entities.General.Circle)) {
            Entities.General.Circle circle = (Entities.General.Circle)entity;
            AddCircleShape(sheet, circle, mat, scale, basePoint);
        } else if (entity.GetType() == typeof(Entities.General.Ellipse)) {
            Entities.General.Ellipse ellipse = (Entities.General.Ellipse)entity;
            AddEllipseShape(sheet, ellipse, mat, scale, basePoint);
        } else if (entity.GetType() == typeof(Entities.General.Text)) {
            Entities.General.Text text = (Entities.General.Text)entity;
            AddTextShape(sheet, text, mat, scale, chart);
        } else if (entity.GetType() == typeof(Entities.General.Image)) {
            Entities.General.Image image = (Entities.General.Image)entity;
            AddPictureShape(sheet, image, mat, scale, basePoint);
        }
        return true;
    }


    /// <summary>
    /// Removes from a workbook every shape whose ID the chart form's shape manager records for that
    /// sheet name.
    /// </summary>
    private void DeleteDataLinkPictureShape(IWorkbook workBook, Entities.General.ChartForm chartForm) {
        foreach (string sheetName in chartForm.ShapeManager.Keys) {
            IWorksheet? sheet = null;
            // A failing sheet lookup is swallowed and leaves sheet null, so a sheet name absent
            // from the workbook is simply skipped.
            try {
                sheet = workBook.Worksheets[sheetName];
            } catch (Exception) {
                
            }
            if (sheet != null) {
                DataLinkSheetShapes sheetShapes = chartForm.ShapeManager[sheetName];
                List<IShape> shapes = new List<IShape>();
                // The shapes are snapshotted into a list so deleting them does not disturb the
                // enumeration.
                foreach (IShape s in sheet.Shapes) {
                    shapes.Add(s);
                }
                foreach (IShape shape in shapes) {
                    if (sheetShapes.Contains(shape.ID)) {
                        shape.Delete();
                    }
                }
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Coordinates are offset from the chart base point, scaled, mapped into the chart plane and
    /// divided by 0.35. Y is negated because worksheet positions grow downward. For example, an end
    /// point 7 units right and 3.5 units above the base point at scale 1 becomes 20, -10.
    /// </summary>
    private void AddLineShape(IWorksheet sheet, Entities.General.Line line, Matrix mat, double scale, Point basePoint) {
        var sPoint = (line.StartPoint - basePoint) * scale * mat / 0.35;
        var ePoint = (line.EndPoint - basePoint) * scale * mat / 0.35;
        IShape shape = sheet.Shapes.AddLine(sPoint.X, -sPoint.Y, ePoint.X, -ePoint.Y);
        // A pen color of 0 falls back to the layer's color; width and pattern use the same
        // fallback below.
        short color = line.PenColor;
        if (color == 0) {
            color = line.LayerPenColor;
        }
        // The color index is looked up in the Colors table and converted through ARGB into a
        // spreadsheet color.
        SpreadsheetGear.Color excelColor = SpreadsheetGear.Color.FromArgb(Colors[color].Color.ToArgb());
        shape.Line.ForeColor.RGB = excelColor;
        short width = line.PenWidth;
        if (width == 0) {
            width = line.LayerPenWidth;
        }
        // Line weight is the Widths table entry divided by the same 0.35 factor used for
        // coordinates.
        double excelWidth = Widths[width].Width / 0.35;
        shape.Line.Weight = excelWidth;
        short pattern = line.PenPattern;
        if (pattern == 0) {
            pattern = line.LayerPenPattern;
        }
        shape.Line.DashStyle = ValleLia.Entities.General.ChartForm.GetLineDashStyleByPenPattern(pattern);
        GC.KeepAlive(this);
    }

    private void  AddRectangleShape(IWorksheet sheet, Entities.General.Rectangle rect, Matrix mat, double scale, Point basePoint) {
        var ltPoint = (rect.LeftTopPoint - basePoint) * scale * mat / 0.35;
        // Height and width are scaled but not passed through the plane matrix, so only the
        // left-top corner is transformed.
        double height = rect.Height*scale / 0.35;
        double width = rect.Width * scale / 0.35;
        IShape shape = sheet.Shapes.AddShape(SpreadsheetGear.Shapes.AutoShapeType.Rectangle, ltPoint.X, -ltPoint.Y, width, height);
        short color = rect.PenColor;
        if (color == 0) {
            color = rect.LayerPenColor;
        }
        SpreadsheetGear.Color excelColor = SpreadsheetGear.Color.FromArgb(Colors[color].Color.ToArgb());
        shape.Line.ForeColor.RGB = excelColor;
        short width2 = rect.PenWidth;
        if (width2 == 0) {
            width2 = rect.LayerPenWidth;
        }
        double excelWidth = Widths[width2].Width / 0.35;
        shape.Line.Weight = excelWidth;
        short pattern = rect.PenPattern;
        if (pattern == 0) {
            pattern = rect.LayerPenPattern;
        }
        shape.Line.DashStyle = ValleLia.Entities.General.ChartForm.GetLineDashStyleByPenPattern(pattern);
        // Fill is hidden so only the outline is exported, as for circles and ellipses.
        shape.Fill.Visible = false;
        GC.KeepAlive(this);
    }

    private void AddCircleShape(IWorksheet sheet, Entities.General.Circle circle, Matrix mat, double scale, Point basePoint) {
        var ltPoint = (circle.CenterPoint - basePoint) * scale * mat / 0.35;
        double radius = circle.Radius * scale / 0.35;
        double diam = radius * 2;
        // The oval's bounding box is derived from the center: left is X minus the radius, and top
        // is -(Y + radius). For example, a center at 100, -100 with radius 10 gives left 90, top
        // 90 and size 20.
        IShape shape = sheet.Shapes.AddShape(SpreadsheetGear.Shapes.AutoShapeType.Oval, ltPoint.X-radius, -(ltPoint.Y +radius), diam, diam);
        short color = circle.PenColor;
        if (color == 0) {
            color = circle.LayerPenColor;
        }
        SpreadsheetGear.Color excelColor = SpreadsheetGear.Color.FromArgb(Colors[color].Color.ToArgb());
        shape.Line.ForeColor.RGB = excelColor;
        short width = circle.PenWidth;
        if (width == 0) {
            width = circle.LayerPenWidth;
        }
        double excelWidth = Widths[width].Width / 0.35;
        shape.Line.Weight = excelWidth;
        short pattern = circle.PenPattern;
        if (pattern == 0) {
            pattern = circle.LayerPenPattern;
        }
        shape.Line.DashStyle = ValleLia.Entities.General.ChartForm.GetLineDashStyleByPenPattern(pattern);
        shape.Fill.Visible = false;
        GC.KeepAlive(this);
    }

    private void AddEllipseShape(IWorksheet sheet, Entities.General.Ellipse ellipse, Matrix mat, double scale, Point basePoint) {
        var ltPoint = (ellipse.CenterPoint - basePoint) * scale * mat / 0.35;
        double radiusX = ellipse.RadiusX * scale / 0.35;
        double radiusY = ellipse.RadiusY * scale / 0.35;
        double diamX = radiusX * 2;
        double diamY = radiusY * 2;
        // Same as the circle but with separate X and Y radii, so the bounding box is diamX by
        // diamY.
        IShape shape = sheet.Shapes.AddShape(SpreadsheetGear.Shapes.AutoShapeType.Oval, ltPoint.X - radiusX, -(ltPoint.Y + radiusY), diamX, diamY);
        short color = ellipse.PenColor;
        if (color == 0) {
            color = ellipse.LayerPenColor;
        }
        SpreadsheetGear.Color excelColor = SpreadsheetGear.Color.FromArgb(Colors[color].Color.ToArgb());
        shape.Line.ForeColor.RGB = excelColor;
        short width = ellipse.PenWidth;
        if (width == 0) {
            width = ellipse.LayerPenWidth;
        }
        double excelWidth = Widths[width].Width / 0.35;
        shape.Line.Weight = excelWidth;
        short pattern = ellipse.PenPattern;
        if (pattern == 0) {
            pattern = ellipse.LayerPenPattern;
        }
        shape.Line.DashStyle = ValleLia.Entities.General.ChartForm.GetLineDashStyleByPenPattern(pattern);
        shape.Fill.Visible = false;
        GC.KeepAlive(this);
    }

    private void AddTextShape(IWorksheet sheet, Entities.General.Text text, Matrix mat, double scale, Entities.General.Chart chart) {
        Point basePoint = chart.BasePoint;
        // The text's edge points come from the drawing surface, so without one no text box is
        // created.
        if (chart.OwnerDrawingSurface == null) {
            GC.KeepAlive(this);
            return;
        }
        // Edge corners 3 and 1 are used as the left-top and right-bottom points of the box.
        Point[] edge = text.GetEdge(chart.OwnerDrawingSurface);
        var ltPoint = (edge[3] - basePoint) * scale * mat / 0.35;
        var rbPoint = (edge[1] - basePoint) * scale * mat / 0.35;
        // The variable ltX holds the Y coordinate and ltY the X coordinate, so the box is placed
        // at left ltPoint.X and top -ltPoint.Y.
        double ltX = ltPoint.Y;
        double ltY = ltPoint.X;
        // The width is widened by 20 percent, e.g. a span of 50 becomes 60. The height is the
        // unwidened vertical span.
        double width = (System.Math.Abs(ltY - rbPoint.X))*1.2;
        IShape shape = sheet.Shapes.AddTextBox(ltY, -ltX, width, System.Math.Abs(ltX - rbPoint.Y));
        shape.TextFrame.Characters.Font.Name = text.FontName;
        shape.TextFrame.Characters.Font.Bold = text.Bold;
        shape.TextFrame.Characters.Font.Italic = text.Italic;
        double size = text.Size / 0.35;
        shape.TextFrame.Characters.Font.Size = size;
        shape.TextFrame.Characters.Text = text.StringFormat;
        if (text.Decoration == Primitives.Text.DecorationType.Underline) {
            shape.TextFrame.Characters.Font.Underline = SpreadsheetGear.UnderlineStyle.Single;
        }
        // For lateral text, the orientation is turned upward and the two margins are swapped: the
        // vertical margin goes to MarginLeft and the horizontal margin to MarginTop.
        if (text.Lateral) {
            shape.TextFrame.Orientation = SpreadsheetGear.Shapes.TextOrientation.Upward;
            double marginTop = text.VerticalMargin / 0.35;
            shape.TextFrame.MarginLeft = marginTop;
            double marginLeft = text.HorizontalMargin / 0.35;
            shape.TextFrame.MarginTop = marginLeft;
        } else {
            double marginLeft = text.HorizontalMargin / 0.35;
            shape.TextFrame.MarginLeft = marginLeft;
            double marginTop = text.VerticalMargin / 0.35;
            shape.TextFrame.MarginTop = marginTop;
        }
        short color = text.PenColor;
        if (color == 0) {
            color = text.LayerPenColor;
        }
        SpreadsheetGear.Color excelColor = SpreadsheetGear.Color.FromArgb(Colors[color].Color.ToArgb());
        shape.TextFrame.Characters.Font.Color = excelColor;
        short width2 = text.PenWidth;
        if (width2 == 0) {
            width2 = text.LayerPenWidth;
        }
        double excelWidth = Widths[width2].Width / 0.35;
        // Line weight and dash are set but the border is hidden right after, so the text box shows
        // neither border nor fill.
        shape.Line.Weight = excelWidth;
        short pattern = text.PenPattern;
        if (pattern == 0) {
            pattern = text.LayerPenPattern;
        }
        shape.Line.DashStyle = ValleLia.Entities.General.ChartForm.GetLineDashStyleByPenPattern(pattern);
        shape.Line.Visible = false;
        shape.Fill.Visible = false;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The bitmap is converted to bytes and placed at the transformed left-top corner with scaled
    /// width and height.
    /// </summary>
    private void AddPictureShape(IWorksheet sheet, Entities.General.Image image, Matrix mat, double scale, Point basePoint) {
        var points = (image.LeftTopPoint - basePoint) * scale * mat / 0.35;
        double height = image.Height * scale / 0.35;
        double width = image.Width * scale / 0.35;
        byte[] imageData = DataLinkPicture.GetBytes(image.Bitmap!);
        IShape? shape = sheet.Shapes.AddPicture(imageData, points.X, -points.Y, width, height);
        // The picture is made free floating, so it is not moved or resized with cells, and its
        // aspect ratio is locked.
        if (shape != null) {
            shape.Placement = SpreadsheetGear.Shapes.Placement.FreeFloating;
            shape.LockAspectRatio = true;
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Produces an independent copy by saving the workbook in Open XML format and reopening it in a
    /// new workbook set.
    /// </summary>
    private IWorkbook? CreateCloneWorkBook(IWorkbook workBook) {
        try {
            byte[] bytes = workBook.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbook);
            IWorkbook? newBook = SpreadsheetGear.Factory.GetWorkbookSet().Workbooks.OpenFromMemory(bytes);
            GC.KeepAlive(this);
            return newBook;
        } catch (Exception) {
            var fileStream = Temporary.CreateStream();
            workBook.SaveToStream(fileStream, SpreadsheetGear.FileFormat.OpenXMLWorkbook);
            var newBook = SpreadsheetGear.Factory.GetWorkbookSet().Workbooks.OpenFromStream(fileStream);
            Temporary.DeleteStream(fileStream);
            return newBook;
        }
    }
    #endregion
}
