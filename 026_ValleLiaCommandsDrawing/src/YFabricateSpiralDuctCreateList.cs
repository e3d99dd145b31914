/*
 * Builds a spiral-duct list as an Excel workbook, and optionally as a CSV file. The list holds
 * straight pipes, joints or flexible ducts, chosen by the fourth command token. OnInitialize
 * parses that mode. OnStart gathers the numbered systems from the drawing, sorts them by the order
 * kept in a SystematicOrder entity, shows the settings dialog, writes the user's order back, and
 * asks for a save path. The chosen template is copied to that path and ListupAll fills it through
 * a per-mode builder, while ExportCSV writes the CSV from a separate CSV template. The inputData
 * dictionary is shared: TemplateChanged reloads it from the template's settings sheet plus saved
 * settings, and OnStart stores it before exporting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Drawing
{
    //「yfabsdcreatelist」コマンド
    /// <summary>
    /// 螺旋ダクトリストを作成する
    /// </summary>
    [Serializable]
    public class YFabricateSpiralDuctCreateList : YFabricateCommand
    {
        #region メンバ変数
        //出力モード
        private ExportModesForSpiralDuct exportMode;
        //入力データ
        private Dictionary<string, string> inputData = null;
        //ダイアログボックス
        private YUnitChartSpiralDuctSaveDialog dlg = null;
        //対象の系統
        private YSystematics systematics = null;
        //ダイアログ表示中かどうか
        private bool init = false;
        #endregion


        #region 生成と破棄
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public YFabricateSpiralDuctCreateList() : base() { }
        #endregion


        #region オーバーライドされるメソッド
        //コマンドを初期化する
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The mode comes from cmd[3], so fewer than four tokens rejects the command before any
            // state is created.
            if (cmd.Length < 4)
            {
                return false;
            }

            // This mode later selects the sort-order property, the dialog title, the default file
            // name, the sheet name and the builder used in OnStart and ListupAll.
            exportMode = StringConvert.ToEnum<ExportModesForSpiralDuct>(cmd[3]);
            // The dictionary must exist before OnStart, because TemplateChanged and
            // InputDataForExcel write into it with no null check.
            this.inputData = new Dictionary<string, string>();
            return true;
        }

        //コマンド選択時の処理
        public override void OnStart()
        {
            // In the academic edition the limits are shown first. The eight-row cap is enforced by
            // the joint and flexible builders through their start_row + 7 check, and the masked
            // lengths by the flexible builder.
            if (Info.AcademicOption)
            {
                // mes stays null for a mode outside the three listed. String += treats null as
                // empty, so in that case only the limit lines would be shown.
                string mes = null;
                if (exportMode == ExportModesForSpiralDuct.StraightList)
                {
                    mes = "教育用レブロの直管リストコマンドは、下記の制限があります。\n";
                }
                else if (exportMode == ExportModesForSpiralDuct.JointList)
                {
                    mes = "教育用レブロの継手リストコマンドは、下記の制限があります。\n";
                }
                else if (exportMode == ExportModesForSpiralDuct.FlexibleList)
                {
                    mes = "教育用レブロのフレキシブルダクトリストコマンドは、下記の制限があります。\n";
                }

                mes += "・系統出力の上限が3件\n";
                mes += "・帳票出力時の行数の上限が8行\n";
                mes += "・長さの値を「×××」で表示\n";
                mes += "・寸法線は非表示";

                MessageBox.ShowInformation(mes);
            }

            //対象系統を取得
            this.systematics = new YSystematics(true);
            // Entity lookup runs between BeginBufferingOfEntities and EndBufferingOfEntities. The
            // entities found are handed to systematics.Add, which groups them into the system
            // collection used by every later step.
            this.BeginBufferingOfEntities();
            this.systematics.Add(FindEntities());
            this.EndBufferingOfEntities();
            this.systematics.UpdateUnitChartHide();//帳票出力先設定が1つでもオンならダクトの用紙非表示フラグをオン
            // An empty SystematicsDic means no numbered routes were found. In that case only the
            // error message is raised here.
            if (this.systematics.SystematicsDic.Count == 0)
            {
                Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
            }

            //Sysマスター
            SystematicOrder masterSys = null;
            // Only the first SystematicOrder entity found is used. If the drawing has none, a new
            // one is created, so masterSys is never null in the sort and write-back switches
            // below.
            Databases.DbEntities masterEntities = this.FindEntities(typeof(SystematicOrder));
            if (masterEntities != null && masterEntities.Count > 0)
            {
                foreach (Databases.DbEntity entity in masterEntities.Values)
                {
                    masterSys = entity as SystematicOrder;
                    break;
                }
            }
            if (masterSys == null)
            {
                masterSys = this.CreateEntity(typeof(SystematicOrder)) as SystematicOrder;
            }

            //条件によって並び順の保持先を変更
            switch (this.exportMode)
            {
                // Each list type keeps its own stored order in a separate property. Sorting or
                // saving for one mode leaves the other two orders untouched, and the same property
                // is written back after OK.
                case ExportModesForSpiralDuct.StraightList:
                    YSystematics.Sort(this.systematics, masterSys.SpiralDuctOrderForStraightList);
                    break;

                case ExportModesForSpiralDuct.JointList:
                    YSystematics.Sort(this.systematics, masterSys.SpiralDuctOrderForJointList);
                    break;

                case ExportModesForSpiralDuct.FlexibleList:
                    YSystematics.Sort(this.systematics, masterSys.SpiralDuctOrderForFlexibleDuctList);
                    break;
            }

            //ダイアログ表示
            string commandName = "直管リストの作成";
            // Both the title and the default file name start with the straight-list text. Only the
            // joint and flexible modes replace it, so any other mode falls back to the
            // straight-list wording.
            switch (this.exportMode)
            {
                case ExportModesForSpiralDuct.JointList:
                    commandName = "継手リストの作成";
                    break;

                case ExportModesForSpiralDuct.FlexibleList:
                    commandName = "フレキシブルダクトリストの作成";
                    break;
            }

            string initialFileName = "直管リスト";
            switch (this.exportMode)
            {
                case ExportModesForSpiralDuct.JointList:
                    initialFileName = "継手リスト";
                    break;

                case ExportModesForSpiralDuct.FlexibleList:
                    initialFileName = "フレキシブルダクトリスト";
                    break;
            }

            // The dialog receives the sorted systems and the mode. Its TemplateChanged event is
            // wired to the handler below, so each template switch reloads the input items.
            this.dlg = new YUnitChartSpiralDuctSaveDialog(systematics, null, null, this.exportMode);
            this.dlg.TemplateChanged += new EventHandler(this.TemplateChanged);
            // With init set, the first TemplateChanged call skips SetInputData and only loads the
            // current template's items into inputData and the grid. Later calls from the dialog
            // run SetInputData before the reload.
            this.init = true;
            this.TemplateChanged(null, null);
            this.init = false;

            // The order write-back, the settings save and every export step run only when the
            // dialog returns OK. Any other result goes straight to CommandEnd.
            if (ModalDialog.Show(this.dlg) == DialogResult.OK)
            {
                //条件によって並び順の保持先を変更
                switch (this.exportMode)
                {
                    case ExportModesForSpiralDuct.StraightList:
                        // GetOrder captures the order the user left in the dialog, so the next run
                        // of this mode sorts the same way through YSystematics.Sort.
                        masterSys.SpiralDuctOrderForStraightList = this.systematics.GetOrder();
                        break;

                    case ExportModesForSpiralDuct.JointList:
                        masterSys.SpiralDuctOrderForJointList = this.systematics.GetOrder();
                        break;

                    case ExportModesForSpiralDuct.FlexibleList:
                        masterSys.SpiralDuctOrderForFlexibleDuctList = this.systematics.GetOrder();
                        break;
                }

                FlushUpdateEntities();

                //作成前に入力データを記憶
                foreach (string name in this.inputData.Keys)
                {
                    // Each input value is stored under UnitChartSpiralDuct.<name> before the save
                    // dialog opens. These are the same keys that InputDataForExcel later reads
                    // back as overrides of the template defaults.
                    this.Settings.set_String("UnitChartSpiralDuct." + name, this.inputData[name]);
                }

                //保存先指定ダイアログ表示
                var saveDlg = new SaveFileDialog();
                string extensionName = "";
                YFabricateTemplate fabTemplate = this.dlg.CurrentTemplate;
                // A missing template ends the command with an error before any file location is
                // asked for.
                if (fabTemplate == null)
                {
                    MessageBox.ShowError("テンプレートの読み込みに失敗しました。", commandName);
                    this.CommandEnd();
                    return;
                }
                // The starting folder is the one remembered from the previous save. It is stored
                // again under the same key once a file is chosen.
                saveDlg.InitialDirectory = Parameters.GetDirectory("UnitChartSpiralDuctSave.SaveFolder");

                // The filter follows the template's extension, so the copy keeps a matching
                // format. For example, a .XLSX template, compared in lower case, offers *.xlsx,
                // and anything else offers *.xls.
                if (fabTemplate.FullPath.ToLower().EndsWith(".xlsx"))
                {
                    saveDlg.Filter = "Microsoft Excelファイル (*.xlsx)|*.xlsx";
                }
                else
                {
                    saveDlg.Filter = "Microsoft Excelファイル (*.xls)|*.xls";
                }

                saveDlg.RestoreDirectory = true;
                saveDlg.DefaultExt = "xlsx";
                // The default name is the list name, the document name in full-width parentheses,
                // and today's date as yyMMdd.
                saveDlg.FileName = initialFileName + "（" + this.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");
                // GetUniqueFileName adjusts that default against the starting folder and the xlsx
                // extension before the dialog shows it.
                saveDlg.FileName = StringConvert.GetUniqueFileName(saveDlg.InitialDirectory, saveDlg.FileName, saveDlg.DefaultExt);//デフォルトのファイル名で保存可能な名前に修正
                // CheckExcelFileName runs on FileOk and can cancel the dialog's acceptance through
                // the CancelEventArgs it receives.
                saveDlg.FileOk += new CancelEventHandler(Application.Tools.CheckExcelFileName);
                string csvFileName = null;
                // The loop reopens the save dialog whenever the user declines to overwrite an
                // existing CSV. Cancelling the dialog ends the command.
                while (true)
                {
                    if (ModalDialog.Show(saveDlg) != DialogResult.OK)
                    {
                        this.CommandEnd();
                        return;
                    }

                    // The CSV path is derived from the chosen workbook path. It is computed on
                    // every pass, but checked only when CSV output is enabled.
                    csvFileName = StringConvert.GetCSVFilename(saveDlg.FileName);
                    if (this.dlg.OutputCSV)
                    {
                        if (File.Exists(csvFileName))
                        {
                            // SaveFileDialog already asks about an existing workbook, because
                            // OverwritePrompt defaults to true. A second question is therefore
                            // asked only when the CSV exists and the workbook does not.
                            if (!File.Exists(saveDlg.FileName))
                            {
                                if (MessageBox.ShowWarningYesNo(string.Format("{0}はすでに存在します。上書きしますか？", csvFileName), commandName) != DialogResult.Yes)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    break;
                }

                //保存先のフォルダを記憶する
                Parameters.set_String("UnitChartSpiralDuctSave.SaveFolder", Path.GetDirectoryName(saveDlg.FileName));
                // saveFilename starts as the dialog's path. The extension block below changes it
                // only when extensionName is non-empty.
                string saveFilename = saveDlg.FileName;

                if (!string.IsNullOrEmpty(extensionName))
                {
                    if (!saveFilename.ToLowerInvariant().EndsWith("." + extensionName))
                    {
                        saveFilename = string.Concat(saveFilename, "." + extensionName);
                    }
                }

                //テンプレートを保存先に複写
                try
                {
                    // The template is copied over the target, since overwrite is true. Its
                    // attributes are then reset to Normal, because File.Copy carries the source's
                    // attributes and a read-only template would otherwise give a read-only output
                    // for the later Save.
                    File.Copy(this.dlg.CurrentTemplate.FullPath, saveFilename, true);
                    File.SetAttributes(saveFilename, FileAttributes.Normal);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + ex.Message + ")", commandName);
                    this.CommandEnd();
                    GC.KeepAlive(this);
                    return;
                }

                //テンプレートにリストアップ
                bool createResult = this.ListupAll(saveFilename);
                // The finished workbook is opened only if the user asked for it, the write
                // succeeded, Excel is installed and the file exists. The open is queued for idle
                // time rather than run here.
                if (this.dlg.DispExcel && createResult && ExcelReportCtrl.IsExcelInstall() && File.Exists(saveFilename))
                {
                    Application.Tools.AddOpenFileProcessByIdle(saveFilename);
                }

                if (this.dlg.OutputCSV)
                {//CSV出力
                    // The CSV is built from a fixed template in the templates directory,
                    // independent of the chosen Excel template. It is written even when the Excel
                    // step returned false.
                    if (!this.ExportCSV(this.systematics, tempFileName: Application.Directories.Templates + "YCSVTemplateForSpiralDuct.csv", exportFilePath: csvFileName, this.dlg.CharacterCodeForCSV))
                    {
                        MessageBox.ShowError("CSVファイルの保存に失敗しました。", commandName);
                    }
                }
            }

            // CommandEnd runs here on the normal path. Every early return above calls it itself.
            this.CommandEnd();
        }

        //コマンド終了時の処理
        public override void OnEnd()
        { }
        #endregion


        #region イベント
        //テンプレート変更時
        private void TemplateChanged(object sender, EventArgs e)
        {
            // The field is copied to a local so that the null test and the later use see the same
            // dialog reference.
            YUnitChartSpiralDuctSaveDialog dlg = this.dlg;
            if (dlg != null)
            {
                YFabricateTemplate template = dlg.CurrentTemplate;
                // Without a template the handler returns, leaving both inputData and the grid
                // unchanged.
                if (template == null)
                {
                    return;
                }

                if (!this.init)
                {
                    this.dlg.SetInputData(this.inputData);
                }

                // InputDataForExcel clears inputData before checking the start marker. When it
                // returns false, the dictionary is already empty but the grid is not refreshed.
                if (this.InputDataForExcel(template.FullPath))
                {
                    this.dlg.SetDataGridData(this.inputData);
                }
            }
        }
        #endregion


        #region 抽象メソッド

        //入力項目データをExcelから読み込む
        private bool InputDataForExcel(string filePath)
        {
            // The template is opened and its 設定 sheet selected. Item names run down the column of
            // the 入力項目名S marker, with their values in the next column to the right.
            ExcelReportCtrl excelFile = ExcelReportCtrl.OpenFile(filePath);

            excelFile.SelectSheet("設定");
            this.inputData.Clear();

            int st_col = excelFile.GetCellPos("入力項目名S").X;
            int st_row = excelFile.GetCellPos("入力項目名S").Y;
            int ed_row = excelFile.GetCellPos("入力項目名E").Y;
            // A negative column means the S marker is missing, and the method returns false. A
            // missing E marker falls back to row 20, so an S marker on row 3 scans rows 3 through
            // 20.
            if (st_col < 0) { return false; }
            if (ed_row < 0)
            {
                ed_row = 20;
            }

            for (int row = st_row; row <= ed_row; row++)
            {
                string name = excelFile.GetString(st_col, row);
                // Blank name cells are skipped. A name that appears twice keeps the value from the
                // lower row.
                if (!string.IsNullOrEmpty(name))
                {
                    this.inputData[name] = excelFile.GetString(st_col + 1, row);
                    // A value saved earlier under UnitChartSpiralDuct.<name> overrides the
                    // template cell, which serves only as the default passed to GetString.
                    this.inputData[name] = this.Settings.GetString("UnitChartSpiralDuct." + name, this.inputData[name]);
                }
            }

            // The template is closed before returning true. The dictionary now holds one entry per
            // named row.
            excelFile.Close();
            return true;
        }

        /// <summary>
        /// EXCELにリストアップする
        /// </summary>
        /// <param name="saveFilename"></param>
        /// <returns></returns>
        private bool ListupAll(string saveFilename)
        {
            // treeNodes is passed by reference only to the straight-list builder. It is not read
            // afterwards in this method.
            EntityTreeNodes treeNodes = null;

            YUnitChartSpiralDuctSaveDialog tmpDlg = this.dlg;
            if (tmpDlg == null)
            {
                return false;
            }

            YFabricateTemplate template = tmpDlg.CurrentTemplate;
            if (template == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The sheet name uses the same per-mode text as the default file name. It must match a
            // sheet in the template, because the builders select it by name.
            var sheetNameStr = "直管リスト";
            switch (this.exportMode)
            {
                case ExportModesForSpiralDuct.JointList:
                    sheetNameStr = "継手リスト";
                    break;

                case ExportModesForSpiralDuct.FlexibleList:
                    sheetNameStr = "フレキシブルダクトリスト";
                    break;
            }

            string tempFileName = template.FullPath;

            ExcelReportCtrl reportCtrl = null;
            //テンプレートの[Start]オブジェクトが列の先頭になきゃだめ
            switch (this.exportMode)
            {
                case ExportModesForSpiralDuct.StraightList:
                    // Straight lists use the shared base builder with both offsets at zero. Joint
                    // and flexible lists use the two builders defined below.
                    reportCtrl = this.CreateExcelForTemplate(this.systematics, this.inputData, 0, 0, tempFileName, sheetNameStr, ref treeNodes);
                    break;

                case ExportModesForSpiralDuct.JointList:
                    reportCtrl = this.CreateExcelForJointListTemplate(this.systematics, this.inputData, tempFileName, sheetNameStr);
                    break;

                case ExportModesForSpiralDuct.FlexibleList:
                    reportCtrl = this.CreateExcelForFlexibleListTemplate(this.systematics, this.inputData, tempFileName, sheetNameStr);
                    break;
            }

            // A null report means the builder rejected its inputs or the mode matched no case.
            // Nothing is saved, and the method returns false.
            if (reportCtrl == null)
            {
                return false;
            }

            bool result = false;
            // Without Excel installed, the report is shown in a preview window instead of being
            // saved. result stays false, so OnStart will not try to open the file.
            if (ExcelReportCtrl.IsExcelInstall())
            {
                if (reportCtrl.Save(saveFilename))
                {
                    result = true;
                }
                else
                {
                    // The library's last error text is appended on a new line in parentheses, with
                    // the sheet name as the message title.
                    string err = "\n({0})";
                    MessageBox.ShowError("ファイルの保存に失敗しました。" + string.Format(err, reportCtrl.GetLastErrorMessage()), sheetNameStr);
                }
            }
            else
            {
                reportCtrl.Preview(ValleLia.Application.MainForm, false);
            }

            // The report is closed and disposed on both the save path and the preview path before
            // the result is returned.
            reportCtrl.Close();
            ((IDisposable)reportCtrl).Dispose();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Fills the joint sheet with one row per distinct joint in each system, plus a count of
        /// identical joints. Values go to columns located by ** markers in the template. The open
        /// report is returned for the caller to save and close, or null when the system collection,
        /// the sheet name or the template path is unusable.
        /// </summary>
        private ExcelReportCtrl CreateExcelForJointListTemplate(YSystematics systematics, Dictionary<string, string> inputData, string tempFileName, string sheetName)
        {
            if (systematics == null || string.IsNullOrEmpty(sheetName) || string.IsNullOrEmpty(tempFileName))
            {
                GC.KeepAlive(this);
                return null;
            }

            if (!File.Exists(tempFileName))
            {
                GC.KeepAlive(this);
                return null;
            }

            //テンプレートを開いて、入力データに基づいて文字列を置き換える
            if (string.IsNullOrEmpty(Path.GetExtension(tempFileName)))
            {
                GC.KeepAlive(this);
                return null;
            }

            ExcelReportCtrl excel = ExcelReportCtrl.OpenFile(tempFileName, ExcelReportVarInsertMode.LimitedInsert);

            excel.SelectSheet(sheetName, "1-999");

            //開始行
            int start_row = excel.GetCellPos("**Start").Y;
            //終了行
            int end_row = excel.GetCellPos("**End").Y;
            //系統名
            int col_sysName = excel.GetCellPos("**系統名").X;
            //系統番号
            int col_sysNum = excel.GetCellPos("**系統番号").X;
            //継手名称
            int col_jointName = excel.GetCellPos("**継手名称").X;
            //略号
            int col_code = excel.GetCellPos("**略号").X;
            //サイズ
            int col_size = excel.GetCellPos("**サイズ").X;
            //板厚
            int col_thickness = excel.GetCellPos("**板厚").X;
            //個数
            int col_count = excel.GetCellPos("**個数").X;
            //規格
            int col_type = excel.GetCellPos("**規格").X;
            //名称
            int col_name = excel.GetCellPos("**名称").X;
            //日付
            var datePos = excel.GetCellPos("**日付");

            // Each input item replaces its **name marker anywhere on the sheet, so headers can
            // show any value read from the settings sheet.
            foreach (string name in inputData.Keys)
            {
                excel.SetString("**" + name, inputData[name]);
            }

            // The date is written only when a **日付 marker exists. It uses the year-month-day
            // format with Japanese unit characters.
            if (datePos.X >= 0)
            {
                excel.SetString(datePos.X, datePos.Y, DateTime.Today.ToString("yyyy年M月d日"));
            }

            // row is shared by all systems, so their lines follow one another down from the Start
            // row, with no reset per system.
            int row = start_row;

            foreach (YSystematic syst in systematics.SystematicsDic.Values)
            {
                // Systems of any other type are skipped, as are pipes of other types below. The
                // casts give access to the spiral-duct members.
                if (!(syst is YSystematicForSpiralDuct sys))
                {
                    continue;
                }

                HashSet<uint> usedIDs = new HashSet<uint>();
                // A system without a sub-code collects joints only from pipes whose own Output
                // flag is on. A system with a sub-code is skipped unless its Output is on, and
                // then contributes all of its joints.
                if (string.IsNullOrEmpty(sys.SubCode))
                {//両系統
                    for (int i = 0; i < sys.Pipes.Count; i++)
                    {//管路のつぶやき込み
                        if (!(sys.Pipes[i] is YSystematicPipeForSpiralDuct pip))
                        {
                            continue;
                        }

                        if (pip.Output)
                        {
                            usedIDs.UnionWith(pip.GetUsedJointsIDHashSet());
                        }
                    }
                }
                else
                {//幹/枝
                    if (!sys.Output)
                    {
                        continue;
                    }

                    usedIDs.UnionWith(sys.GetAllUsedJointsIDHashSetForSpiralDuct());
                }


                // isCounted is created per system. It holds IDs already written or merged into an
                // earlier row, so each joint appears in exactly one row.
                HashSet<uint> isCounted = new HashSet<uint>(); //数え済みのIDを保持

                foreach (uint id in usedIDs)
                {
                    // In the academic edition, rows start_row through start_row + 7 are written,
                    // which is eight rows. With Start on row 10, rows 10 to 17 are filled and row
                    // 18 breaks. Because row is shared, later systems break on their first joint.
                    if (Info.AcademicOption)
                    {
                        //地紋を考慮してヘッダ分(-8)を引く
                        if (row > (start_row + 7))
                        {
                            break;
                        }
                    }

                    YFabricateJointForSpiralDuct joint = sys.GetJointForSpiralDuct(id);

                    // A joint ID that has no joint object, or that was already merged into an
                    // earlier row, produces no line.
                    if (joint == null || isCounted.Contains(id))
                    {
                        continue;
                    }


                    //最大行目から下に移動する時は最大行の行位置に1行挿入し、
                    //最大行（行挿入前）の次の行を上行へコピー
                    if (row >= (end_row - 1))
                    {
                        // With the End marker on row 20, rows up to 18 are written in place. From
                        // row 19 on, each line inserts a row and copies the shifted row beneath
                        // into it. end_row itself is never updated, so every later line also
                        // inserts.
                        excel.RowInsert(row);
                        excel.RowCopy(row + 1, row);
                    }

                    //系統名
                    string sysname = sys.NameAndSubCode;
                    excel.SetValue(col_sysName, row, sysname);
                    //系統番号
                    excel.SetValue(col_sysNum, row, joint.SystematicNumber);

                    // count starts at 1 and rises for every other unvisited ID whose joint has the
                    // same system name, number and Equals result. For IDs 5, 8 and 9 where 8
                    // equals 5, the row for 5 shows 2 and 8 is later skipped.
                    int count = 1;
                    foreach (uint id1 in usedIDs)
                    {
                        if (isCounted.Contains(id1) || id == id1)
                        {
                            continue;
                        }

                        YFabricateJointForSpiralDuct joint2 = sys.GetJointForSpiralDuct(id1);
                        if (joint2 == null)
                        {
                            continue;
                        }

                        if (joint.SystematicNameAndSubCode == joint2.SystematicNameAndSubCode && joint.SystematicNumber == joint2.SystematicNumber //これも要らないかもしれないが一応比較する
                            && joint.Equals(joint2))
                        {
                            isCounted.Add(id1);
                            count++;
                        }
                    }

                    //個数
                    excel.SetValue(col_count, row, count);

                    //名称
                    if (col_name >= 0)
                    {
                        excel.SetValue(col_name, row, joint.LongName);
                    }

                    //規格
                    if (col_type >= 0)
                    {
                        excel.SetValue(col_type, row, joint.Name);
                    }

                    //板厚
                    if (col_thickness >= 0)
                    {
                        double thickness = joint.Thickness;
                        // A thickness of -1 leaves the cell empty instead of writing a number.
                        if (thickness != -1)
                        {
                            excel.SetValue(col_thickness, row, thickness);
                        }
                    }

                    //略号
                    if (col_code >= 0)
                    {
                        excel.SetValue(col_code, row, joint.Code);
                    }

                    //継手名称
                    if (col_jointName >= 0)
                    {
                        excel.SetValue(col_jointName, row, joint.JointName);
                    }

                    //サイズ
                    if (col_size >= 0)
                    {
                        excel.SetValue(col_size, row, joint.SizeWithUnit);
                    }

                    // The current ID is marked only after its row is written. The matching IDs
                    // were already marked inside the counting loop.
                    isCounted.Add(id);
                    row++;
                }

                //最大行目から下に移動する時は最大行の行位置に1行挿入し、
                //最大行（行挿入前）の次の行を上行へコピー
                if (row >= (end_row - 1))
                {
                    // After each system the same check runs again. It inserts a row at the current
                    // position, even though row is not advanced.
                    excel.RowInsert(row);
                    excel.RowCopy(row + 1, row);
                }
            }

            GC.KeepAlive(this);
            return excel;
        }

        /// <summary>
        /// Fills the flexible-duct sheet with one row per bent pipe that passes the output filters.
        /// Lengths and size are written to marker columns found in the template. It returns the
        /// open report, or null under the same input checks as the joint builder.
        /// </summary>
        private ExcelReportCtrl CreateExcelForFlexibleListTemplate(YSystematics systematics, Dictionary<string, string> inputData, string tempFileName, string sheetName)
        {
            if (systematics == null || string.IsNullOrEmpty(sheetName) || string.IsNullOrEmpty(tempFileName))
            {
                GC.KeepAlive(this);
                return null;
            }

            if (!File.Exists(tempFileName))
            {
                GC.KeepAlive(this);
                return null;
            }

            //テンプレートを開いて、入力データに基づいて文字列を置き換える
            if (string.IsNullOrEmpty(Path.GetExtension(tempFileName)))
            {
                GC.KeepAlive(this);
                return null;
            }

            ExcelReportCtrl excel = ExcelReportCtrl.OpenFile(tempFileName, ExcelReportVarInsertMode.LimitedInsert);

            excel.SelectSheet(sheetName, "1-999");

            //開始行
            int start_row = excel.GetCellPos("**Start").Y;
            //終了行
            int end_row = excel.GetCellPos("**End").Y;
            //系統名
            int col_sysName = excel.GetCellPos("**系統名").X;
            //系統番号
            int col_sysNum = excel.GetCellPos("**系統番号").X;
            //名称
            int col_name = excel.GetCellPos("**名称").X;
            //略号
            int col_code = excel.GetCellPos("**略号").X;
            //口径
            int col_size = excel.GetCellPos("**口径").X;
            //長さ(芯々)
            int col_centerLength = excel.GetCellPos("**長さ(芯々)").X;
            //個数
            int col_count = excel.GetCellPos("**個数").X;
            //長さ(実長)
            int col_realLength = excel.GetCellPos("**長さ(実長)").X;
            //日付
            var datePos = excel.GetCellPos("**日付");

            foreach (string name in inputData.Keys)
            {
                excel.SetString("**" + name, inputData[name]);
            }

            if (datePos.X >= 0)
            {
                excel.SetString(datePos.X, datePos.Y, DateTime.Today.ToString("yyyy年M月d日"));
            }

            #region ヘッダ書式設定
            // Only the columns that exist are formatted. A missing marker yields a negative
            // column, which the loop below skips.
            int[] digitsCol = new int[2]
            {
                col_realLength, //長さ(実長)
                col_centerLength //長さ(芯々)
            };

            int digitsSetRow = start_row;
            // With the Fabricate.SpiralDuct.Length.Digits setting at 0, lengths use a thousands
            // separator with no decimals. Any other value, such as 2, still gives exactly one
            // decimal.
            int pointDigits = Application.Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);

            // Formatting covers the rows from Start to End only. Rows inserted later take their
            // format from the copied row.
            while (digitsSetRow <= end_row)
            {
                foreach (int col in digitsCol)
                {
                    if (col >= 0)
                    {
                        if (pointDigits == 0)
                        {
                            excel.SetFormat(col, digitsSetRow, "#,##0");
                        }
                        else
                        {
                            excel.SetFormat(col, digitsSetRow, "#,##0.0");
                        }
                    }
                }

                digitsSetRow++;
            }
            #endregion

            int row = start_row;
            foreach (YSystematic syst in systematics.SystematicsDic.Values)
            {
                if (!(syst is YSystematicForSpiralDuct sys))
                {
                    continue;
                }

                //枝系統だけ出力オプションを無視する
                if (!string.IsNullOrEmpty(sys.SubCode) && !sys.Output)
                {
                    continue;
                }

                for (int i = 0; i < sys.Pipes.Count; i++)
                {//管路
                    if (!(sys.Pipes[i] is YSystematicPipeForSpiralDuct pip))
                    {
                        continue;
                    }

                    //枝系統じゃない、かつ管路の出力がなしならスキップ
                    if (string.IsNullOrEmpty(sys.SubCode))
                    {
                        if (!pip.Output)
                        {
                            continue;
                        }
                    }

                    // This applies the same eight-row academic cap as the joint list. Here break
                    // leaves only the current system's pipe loop, so the post-system insert check
                    // still runs.
                    if (Info.AcademicOption)
                    {
                        //地紋を考慮してヘッダ分(-8)を引く
                        if (row > (start_row + 7))
                        {
                            break;
                        }
                    }

                    // Only pipes whose data marks them as bends get a row. Other pipes are passed
                    // over without using a row.
                    if (pip.Data.Pipe.Bend)
                    {//曲管
                        //最大行目から下に移動する時は最大行の行位置に1行挿入し、最大行（行挿入前）の次の行を上行へコピー
                        if (row >= (end_row - 1))
                        {
                            excel.RowInsert(row);
                            excel.RowCopy((row + 1), row);
                        }

                        //系統名
                        string sysname = sys.NameAndSubCode;
                        excel.SetValue(col_sysName, row, sysname);

                        //系統番号
                        excel.SetValue(col_sysNum, row, pip.Number);

                        //個数
                        excel.SetValue(col_count, row, pip.Count);

                        //長さ(実長)
                        if (col_realLength >= 0)
                        {
                            // Academic mode writes ××× instead of the real length, matching the
                            // restriction announced in OnStart.
                            if (Info.AcademicOption)
                            {
                                excel.SetValue(col_realLength, row, "×××");
                            }
                            else
                            {
                                // The real length is written as a number, so it takes the #,##0 or
                                // #,##0.0 format applied to this column above.
                                double length2 = pip.Data.Pipe.LengthRealLines;
                                excel.SetValue(col_realLength, row, length2);
                            }
                        }

                        //略号
                        if (col_code >= 0)
                        {
                            excel.SetValue(col_code, row, pip.Data.Pipe.Code);
                        }

                        //名称
                        if (col_name >= 0)
                        {
                            excel.SetValue(col_name, row, pip.Data.Pipe.Name);
                        }

                        //長さ(芯々)
                        if (col_centerLength >= 0)
                        {
                            if (Info.AcademicOption)
                            {
                                excel.SetValue(col_centerLength, row, "×××");
                            }
                            else
                            {
                                // The center-line length follows the same rule as the real length:
                                // masked in academic mode, otherwise written as a number.
                                double length1 = pip.Data.Pipe.LengthCenterLines;
                                excel.SetValue(col_centerLength, row, length1);
                            }
                        }

                        //口径
                        if (col_size >= 0)
                        {
                            double size = pip.Data.Pipe.Size;
                            excel.SetValue(col_size, row, size);
                        }

                        // row advances only when a bend was written, so filtered and non-bent
                        // pipes leave no gaps.
                        row++;
                    }
                }

                //最大行目から下に移動する時は最大行の行位置に1行挿入し、最大行（行挿入前）の次の行を上行へコピー
                if (row >= (end_row - 1))
                {
                    // As in the joint list, one more row is inserted after each system once row is
                    // at end_row - 1 or below the End marker.
                    excel.RowInsert(row);
                    excel.RowCopy((row + 1), row);
                }
            }

            GC.KeepAlive(this);
            return excel;
        }

        //CSVファイルに出力する
        private bool ExportCSV(YSystematics systematics, string tempFileName, string exportFilePath, Encoding encoding)
        {
            // Returns false without touching files only when the template, the system collection
            // and the export path are all unusable at once.
            if ((string.IsNullOrEmpty(tempFileName) || !File.Exists(tempFileName)) && systematics == null && string.IsNullOrEmpty(exportFilePath))
            {
                GC.KeepAlive(this);
                return false;
            }

            bool exportOldCSV = false;
            try
            {
                var cDoc = new CSVDocument();
                // A non-CSV export path, or a template that cannot be loaded, returns false before
                // anything is written.
                if (!CSVDocument.IsCSVFileName(exportFilePath))
                {
                    return exportOldCSV;
                }

                if (!cDoc.Load(tempFileName, false))
                {
                    return exportOldCSV;
                }

                CSVDocument csvDoc = new CSVDocument();
                // Only the template's first line is used. It becomes the output header and is also
                // passed to ExportCSVCommon with each pipe.
                List<string> line = cDoc[0];
                csvDoc.AddLine(line);

                foreach (YSystematic system in systematics.SystematicsDic.Values)
                {
                    if (!(system is YSystematicForSpiralDuct sys))
                    {
                        continue;
                    }

                    // These are the same filters as the flexible list: a sub-code system with
                    // Output off is skipped, and a system without a sub-code drops pipes whose
                    // Output is off.
                    if (!string.IsNullOrEmpty(sys.SubCode) && !sys.Output)
                    {//枝系統のオプションでOFFは出力しない
                        continue;
                    }

                    for (int j = 0; j < system.Pipes.Count; j++)
                    {
                        if (!(sys.Pipes[j] is YSystematicPipeForSpiralDuct pip))
                        {
                            continue;
                        }

                        if (string.IsNullOrEmpty(sys.SubCode) && !pip.Output)
                        {//枝系統じゃない、かつ系統パイプのオプションでOFFなら出力しない
                            continue;
                        }

                        // Pipes without a number, meaning a negative value, or with a data pipe ID
                        // of 0 are left out. Unlike the flexible sheet, bends and straight pipes
                        // are both exported.
                        if (system.Pipes[j].Number < 0)
                        {//番号がない要素は出力しない
                            continue;
                        }

                        if (system.Pipes[j].Data.Pipe.ID == 0)
                        {
                            continue;
                        }

                        string sysName = sys.NameAndSubCode;
                        // ExportCSVCommon receives the header line, the system name with sub-code,
                        // and the pipe. The list it returns is appended as one CSV line.
                        List<string> dataList = ExportCSVCommon(line, sysName, (YSystematicPipe)system.Pipes[j]);
                        csvDoc.AddLine(dataList);
                    }
                }

                // The file is written with the encoding chosen in the dialog. The result becomes
                // true only after Save returns without throwing.
                csvDoc.Save(exportFilePath, encoding);
                exportOldCSV = true;
            }
            catch (Exception)
            {
                // Any exception during loading, building or saving is reported to OnStart as
                // false, which then shows the CSV save error.
                return false;
            }

            return exportOldCSV;
        }
        #endregion
    }
}
