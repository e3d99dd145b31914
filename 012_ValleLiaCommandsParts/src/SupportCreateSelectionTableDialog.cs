/*
 * A dialog that shows the support selection table for the current command argument, read from a
 * workbook that the application supplies as a stream. Each lookup opens a fresh copy of that
 * workbook and searches its "settings3" sheet by key, support class and, on the electric tab, by
 * steel type to find a sheet name. The sheet it finds is loaded into the WorkbookView of the
 * active tab. The load handler first checks whether an electric sheet exists and removes the
 * electric tab if not. The tab, steel-type and settings handlers all reload the table through
 * SetSlectionTable, and OK writes the chosen steel type back into the command's parts parameters.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;

namespace ValleLia.Commands.Parts
{
    public class SupportCreateSelectionTableDialog : Form
    {
        #region コンストラクタ

        // ReSharper disable once InconsistentNaming
        private SupportCommandArg arg;

        /// <summary>
        /// When true on the pipe/duct tab, the combined "also serves as standard support" sheet is
        /// tried first.
        /// </summary>
        private bool bothChecked;
        /// <summary>
        /// Display name (not value) of the electric steel type; converted back to a value only in
        /// UpdateParameters.
        /// </summary>
        private string groupSelectionTable;

        private const string selectionTableFileName = "SupportSelectionTable.xlsx";
        /// <summary>
        /// Appended to arg.Key to form the key looked up in the settings sheet.
        /// </summary>
        private const string addSelectionKey = "Selection";
        /// <summary>
        /// Zero-based row of the cell named "Header" on the shown sheet; set by
        /// SetSpreadSheetGearDisplayReference and used by the row-layout properties below.
        /// </summary>
        private int headerCellRowIndex;
        /// <summary>
        /// Points at the WorkbookView of the selected tab; every workbook, lock and display call
        /// goes through it, so it must be switched before a table is reloaded.
        /// </summary>
        private ValleLia.Forms.Controls.WorkbookView view;
        /// <summary>
        /// Three class labels read by GetWorkSheetName from columns 1 to 3 of the matched settings
        /// row. They keep the values from the most recent lookup that reached that step and are
        /// passed on by SettingButton_ButtonClick.
        /// </summary>
        private string[] supportClass;

        /// <summary>
        /// Starts on the pipe/duct view. If anything throws before the end of the try block, the
        /// form's resources are released before the exception leaves the constructor.
        /// </summary>
        public SupportCreateSelectionTableDialog(SupportCommandArg arg, bool bothChecked)
        {
            bool constructed = false;
            try
            {
                InitializeComponent();
                // Overrides the None border style that InitializeComponent sets, so the dialog can
                // be resized.
                FormBorderStyle = FormBorderStyle.Sizable;
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                selectionTablePipeDuctSpreadsheetGearView.ContextMenuStrip = null;
                selectionTableElectricSpreadsheetGearView.ContextMenuStrip = null;
                view                 = selectionTablePipeDuctSpreadsheetGearView;
                this.arg             = arg;
                this.bothChecked     = bothChecked;
                // Fixed at three entries; GetWorkSheetName fills exactly this many and
                // SettingButton_ButtonClick reads indexes 0 to 2.
                this.supportClass = new string[3];
                constructed = true;
            }
            finally
            {
                if (!constructed) base.Dispose(true);
            }
        }
        #endregion コンストラクタ

        #region Windows フォーム デザイナで生成されたコード

        private System.ComponentModel.IContainer components;
        private Button                       buttonOK;
        private PictureBox                   supportPipeDuctPictureBox;
        private ValleLia.Forms.Controls.WorkbookView selectionTablePipeDuctSpreadsheetGearView;
        private TabControl                   tabControl1;
        private TabPage                      tabPage1;
        private TabPage                      tabPage2;
        private PictureBox                   supportElectricPictureBox;
        private ValleLia.Forms.Controls.WorkbookView selectionTableElectricSpreadsheetGearView;
        private ValueBox electricSteelTypeValueBox;
        private FlatButton settingButton;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップしてください。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed first, and base disposal still runs if that
            // throws.
            if (disposing)
            {
                try
                {
                    OnDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else base.Dispose(false);
        }

        /// <summary>
        /// The values equal the tab indexes of tabControl1 and are compared directly against
        /// SelectedIndex.
        /// </summary>
        public enum MaterialType
        {
            PIPE_OR_DUCT = 0,
            ELECTRIC = 1
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SupportCreateSelectionTableDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.supportPipeDuctPictureBox = new System.Windows.Forms.PictureBox();
            this.selectionTablePipeDuctSpreadsheetGearView =
                new ValleLia.Forms.Controls.WorkbookView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.electricSteelTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.supportElectricPictureBox = new System.Windows.Forms.PictureBox();
            this.selectionTableElectricSpreadsheetGearView =
                new ValleLia.Forms.Controls.WorkbookView();
            this.settingButton = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize) (this.supportPipeDuctPictureBox)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.supportElectricPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // supportPipeDuctPictureBox
            // 
            this.supportPipeDuctPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.supportPipeDuctPictureBox, "supportPipeDuctPictureBox");
            this.supportPipeDuctPictureBox.Name = "supportPipeDuctPictureBox";
            this.supportPipeDuctPictureBox.TabStop = false;
            // 
            // selectionTablePipeDuctSpreadsheetGearView
            // 
            this.selectionTablePipeDuctSpreadsheetGearView.AllowChartExplorer = false;
            this.selectionTablePipeDuctSpreadsheetGearView.AllowEditCommands = false;
            this.selectionTablePipeDuctSpreadsheetGearView.AllowRangeExplorer = false;
            this.selectionTablePipeDuctSpreadsheetGearView.AllowShapeExplorer = false;
            this.selectionTablePipeDuctSpreadsheetGearView.AllowWorkbookDesigner = false;
            this.selectionTablePipeDuctSpreadsheetGearView.AllowWorkbookExplorer = false;
            resources.ApplyResources(this.selectionTablePipeDuctSpreadsheetGearView,
                "selectionTablePipeDuctSpreadsheetGearView");
            this.selectionTablePipeDuctSpreadsheetGearView.FormulaBar = null;
            this.selectionTablePipeDuctSpreadsheetGearView.HollowSelection = true;
            this.selectionTablePipeDuctSpreadsheetGearView.Name = "selectionTablePipeDuctSpreadsheetGearView";
            this.selectionTablePipeDuctSpreadsheetGearView.WorkbookSetState =
                resources.GetString("selectionTablePipeDuctSpreadsheetGearView.WorkbookSetState");
            this.selectionTablePipeDuctSpreadsheetGearView.ShowError +=
                new SpreadsheetGear.Windows.Forms.ShowErrorEventHandler(
                    this.SelectionTableSpreadsheetGearView_ShowError);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged +=
                new System.EventHandler(this.TabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.supportPipeDuctPictureBox);
            this.tabPage1.Controls.Add(this.selectionTablePipeDuctSpreadsheetGearView);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.electricSteelTypeValueBox);
            this.tabPage2.Controls.Add(this.supportElectricPictureBox);
            this.tabPage2.Controls.Add(this.selectionTableElectricSpreadsheetGearView);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // electricSteelTypeValueBox
            // 
            resources.ApplyResources(this.electricSteelTypeValueBox, "electricSteelTypeValueBox");
            this.electricSteelTypeValueBox.Name = "electricSteelTypeValueBox";
            this.electricSteelTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.electricSteelTypeValueBox.SelectedIndexChanged +=
                new System.EventHandler(this.ElectricSteelTypeValueBox_SelectedIndexChanged);
            // 
            // supportElectricPictureBox
            // 
            this.supportElectricPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.supportElectricPictureBox, "supportElectricPictureBox");
            this.supportElectricPictureBox.Name = "supportElectricPictureBox";
            this.supportElectricPictureBox.TabStop = false;
            // 
            // selectionTableElectricSpreadsheetGearView
            // 
            this.selectionTableElectricSpreadsheetGearView.AllowChartExplorer = false;
            this.selectionTableElectricSpreadsheetGearView.AllowEditCommands = false;
            this.selectionTableElectricSpreadsheetGearView.AllowRangeExplorer = false;
            this.selectionTableElectricSpreadsheetGearView.AllowShapeExplorer = false;
            this.selectionTableElectricSpreadsheetGearView.AllowWorkbookDesigner = false;
            this.selectionTableElectricSpreadsheetGearView.AllowWorkbookExplorer = false;
            resources.ApplyResources(this.selectionTableElectricSpreadsheetGearView,
                "selectionTableElectricSpreadsheetGearView");
            this.selectionTableElectricSpreadsheetGearView.FormulaBar = null;
            this.selectionTableElectricSpreadsheetGearView.HollowSelection = true;
            this.selectionTableElectricSpreadsheetGearView.Name = "selectionTableElectricSpreadsheetGearView";
            this.selectionTableElectricSpreadsheetGearView.WorkbookSetState =
                resources.GetString("selectionTableElectricSpreadsheetGearView.WorkbookSetState");
            this.selectionTableElectricSpreadsheetGearView.ShowError +=
                new SpreadsheetGear.Windows.Forms.ShowErrorEventHandler(
                    this.SelectionTableSpreadsheetGearView_ShowError);
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ButtonClick += new System.EventHandler(this.SettingButton_ButtonClick);
            // 
            // SupportCreateSelectionTableDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.settingButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SupportCreateSelectionTableDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SupportCreateSelectionTableDialog_Load);
            ((System.ComponentModel.ISupportInitialize) (this.supportPipeDuctPictureBox)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (this.supportElectricPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        private void OnDispose()
        {
            components?.Dispose();
        }
        #endregion Windows フォーム デザイナで生成されたコード

        #region Library

        /// <summary>
        /// Setting this replaces the workbook of whichever view is current.
        /// </summary>
        private IWorkbook ActiveWorkBook
        {
            get => view.ActiveWorkbook;
            set => view.ActiveWorkbook = value;
        }

        private IWorksheet ActiveWorkSheet => ActiveWorkBook.ActiveWorksheet;

        /// <summary>列指定キーセルの行</summary>
        /// <value>指定キーセルの行</value>
        private int ColumnKeyRowIndex => headerCellRowIndex;

        /// <summary>
        /// With the Header row at index h, the four rows h to h+3 are the key rows, the next two
        /// are header rows, and editable rows begin at h+6.
        /// </summary>
        private int ColumnKeyRowCount => 4;

        private int HiddenRowCount => ColumnKeyRowIndex + ColumnKeyRowCount;

        private int FirstHeaderRowIndex => HiddenRowCount;

        private int HeaderRowCount => 2;

        /// <summary>最初の入力可能行のインデックス</summary>
        /// <value>最初の入力可能行のインデックス</value>
        private int FirstEditableRowIndex => FirstHeaderRowIndex + HeaderRowCount;

        private string GetBookSheetNameForReference()
        {
            // For a sheet named S this yields '[SupportSelectionTable.xlsx]S'!, the prefix used in
            // DisplayReference.
            return "'" + "[" + selectionTableFileName + "]" + ActiveWorkSheet.Name + "'" + "!";
        }

        /// <summary>
        /// SpreadSheetGearのWorkBookView表示情報を一括セットするメソッド
        /// </summary>
        private void SetSpreadSheetGearDisplayInfo()
        {
            var sheetInfo = ActiveWorkSheet.WindowInfo;
            sheetInfo.DisplayHeadings = false;
            // Freezes the rows above FirstEditableRowIndex. It depends on headerCellRowIndex, so
            // the display reference must be set first.
            sheetInfo.SplitRows = FirstEditableRowIndex;
            sheetInfo.FreezePanes = true;
            // Workbook tabs are shown only when the application's debug flag for this name is on.
            ActiveWorkBook.WindowInfo.DisplayWorkbookTabs = ValleLia.Application.get_Debug("選定表");
        }

        /// <summary>
        /// Usedrange.Addressを参照して表示用参照枠の設定
        /// </summary>
        private void SetSpreadSheetGearDisplayReference()
        {
            // For example "$A$1:$K$40" splits into "$A$1" and "$K$40"; a single-cell used range
            // gives one part and no colon.
            var addressArray = ActiveWorkSheet.UsedRange.Address.Split(':');
            string displayRange = "";

            for (int i = 0; i < addressArray.Length; i++)
            {
                // The first character is taken as the column letter and the rest as the row
                // number.
                var address = addressArray[i].Replace("$", "");
                int rowIndex = StringConvert.ToInt32(address.Substring(1));
                if (i == 0)
                {
                    const string headerName = "Header";
                    headerCellRowIndex = ActiveWorkSheet.Cells[headerName].Row;
                    // The start row is replaced by h+5 (one-based), which is zero-based h+4, the
                    // first header row. With Header at index 3 and the example above, the
                    // reference becomes $A$8:$K$40.
                    rowIndex = headerCellRowIndex + ColumnKeyRowCount + 1;
                }
                else
                {
                    displayRange += ":";
                }

                displayRange += "$" + address.Substring(0, 1) + "$" + rowIndex;
            }

            view.DisplayReference =
                $"{GetBookSheetNameForReference()}{displayRange}";
        }

        /// <summary>
        /// 選定表設定Excelブックの取得
        /// </summary>
        private IWorkbook ReadSupportSelectionTable()
        {
            //テンポラリーフォルダに設定表ファイルのコピーを作り、ロード
            var folder = ValleLia.Application.Temporary.CreateFolder();
            var filePath = folder + "\\" + selectionTableFileName;
            var stream = ValleLia.Application.SupportSelectionTableStream;
            // The shared stream is rewound because every lookup reads it again from the start.
            stream.Position = 0;
            SectionFileReader.ReadFile(stream, filePath);
            // Each call returns a new workbook that the caller owns; GetWorkSheetName closes it,
            // while SetWorkSheet hands it to the view.
            var wb = Factory.GetWorkbook(filePath);
            ValleLia.Application.Temporary.DeleteFolder(folder);
            return wb;
        }

        /// <summary>
        /// ワークシート名の取得
        /// </summary>
        private string GetWorkSheetName(string key, string supportClass)
        {
            // Returns "" when the key or the class is not found, and null when any exception
            // occurs. Callers test with IsNullOrEmpty, so both mean that no sheet exists.
            IWorkbook wb = null;
            try
            {
                //テンポラリーフォルダに設定表ファイルのコピーを作り、ロード
                wb = ReadSupportSelectionTable();

                //対象の設定表行取得
                var settings = wb.Worksheets["settings" + 3];
                // The named cell marks the top of the key column. Relative to its column c, the
                // class sits in c-3, the steel type in c-2 and the sheet name in c-1.
                var keyRange = settings.Cells["SupportClassKey"];
                int settingsRow = keyRange.Row;
                // For example, with settingsRow 2 and a used range of 50 rows, the search runs
                // from row 2 to row 50.
                int lastRow = settings.UsedRange.RowCount + (settingsRow - 2);
                int column = keyRange.Column;
                var keyFindRange = settings.Cells[settingsRow, column, lastRow, column]
                    .Find(key, null, FindLookIn.Values, LookAt.Whole,
                        SearchOrder.ByRows, SearchDirection.Next, false);
                if (keyFindRange == null) return "";
                // Widening to the merge area lets the class search cover every row that belongs to
                // the key.
                if (keyFindRange.MergeCells) keyFindRange = keyFindRange.MergeArea;


                //類別の取得行絞込み検索
                const int classColumnIndex = 3;
                var classStartColumn = column - classColumnIndex;
                var rowStart = keyFindRange.Row - 1;
                // For a key merged over rows 10 to 13, rowStart is 9 and rowEnd is 13, so the
                // class search spans rows 10 to 13.
                var rowEnd = keyFindRange.RowCount + rowStart;
                var supportClassRange = settings.Cells[keyFindRange.Row, classStartColumn, rowEnd, classStartColumn]
                    .Find(supportClass, null, FindLookIn.Values, LookAt.Whole,
                        SearchOrder.ByRows, SearchDirection.Next, false);
                if (supportClassRange == null) return "";


                //シート名取得
                var sheetNameAndData = supportClassRange; 
                // Only the electric tab narrows further by steel type; on the pipe/duct tab the
                // class row itself is used.
                if (tabControl1.SelectedIndex == (int) MaterialType.ELECTRIC)
                {
                    if (supportClassRange.MergeCells) supportClassRange = supportClassRange.MergeArea;
                    LookAt en = LookAt.Whole;
                    // The L-type name is matched as part of the cell text, and every other type
                    // must match the whole cell.
                    if (this.electricSteelTypeValueBox.SelectedItem.ToString() ==
                        ValleLia.Application.ValueLists["SupportPartsSteelType"].get_NameOfValue("SteelOfLType")) en = LookAt.Part;

                    int clmLeft = column - 2;
                    int rowTop = supportClassRange.Row - 1;
                    int rowBottom = supportClassRange.RowCount + rowTop;
                    var pointed = settings.Cells[supportClassRange.Row, clmLeft, rowBottom, clmLeft].Find(
                        this.electricSteelTypeValueBox.SelectedItem.ToString(), null, FindLookIn.Values, en,
                        SearchOrder.ByRows, SearchDirection.Next, false);
                    // If no steel-type row matches, the class row is kept.
                    if (pointed != null) sheetNameAndData = pointed;
                }

                //支持類別取得
                for (int j = 0; j < this.supportClass.Length; j++)
                {
                    int clmLeft = j + 1;
                    // For merged cells the value comes from the top-left cell of the merge area;
                    // empty cells become "".
                    this.supportClass[j] = (settings.Cells[sheetNameAndData.Row, clmLeft].MergeCells ? settings.Cells[sheetNameAndData.Row, clmLeft].MergeArea[0,0].Value?.ToString() : settings.Cells[sheetNameAndData.Row, clmLeft].Value?.ToString()) ?? "";
                }

                //選定表選択設定シート名取得
                object sheetName = settings.Cells[sheetNameAndData.Row, column - 1].Value;
                return sheetName?.ToString() ?? "";
            }
            catch (Exception)
            {
            }
            finally
            {
                // The temporary workbook is closed on every path, including the early returns.
                wb?.Close();
            }

            return null;
        }

        /// <summary>
        /// 指定シートの呼び出し
        /// </summary>
        private void SetWorkSheet(string workSheetName)
        {
            // A fresh workbook is loaded into the current view each time a sheet is shown.
            ActiveWorkBook = ReadSupportSelectionTable();

            var sheet = ActiveWorkBook.Worksheets[workSheetName];
            sheet.Select();
            // Locks the cells so the table is read-only in the dialog.
            sheet.ProtectContents = true;

            //  Usedrange.Addressを参照して表示用参照枠の設定
            SetSpreadSheetGearDisplayReference();
            //  SpreadSheetGearのWorkBookView表示情報を一括セット
            SetSpreadSheetGearDisplayInfo();
        }

        /// <summary>
        /// 選定表を設定
        /// </summary>
        /// <param name="antiseismicClass">標準支持か耐震支持か的支持種別</param>
        /// <param name="useOwnWeight">標準支持兼用のとき「true」</param>
        private void SetSlectionTable(string key, SupportSelectionAntiseismicClass antiseismicClass, bool useOwnWeight)
        {
            // The same parameter image is shown on both tabs, chosen by the lookup key.
            Image image = ValleLia.Application.Images.GetOtherLanguage("Cmd.Parts." +
                                                                     "SupportParts." +
                                                                     "Parameter." +
                                                                     key);

            this.supportPipeDuctPictureBox.Image = image;
            this.supportElectricPictureBox.Image = image;

            try
            {
                // The view stays locked during the lookup and load, and is unlocked in finally
                // even on failure.
                view.GetLock();


                bool isPipeOrDuct;

                if (this.tabControl1.SelectedIndex == (int) MaterialType.PIPE_OR_DUCT)
                {
                    if (useOwnWeight)
                    {
                        // Probes for the combined sheet; if none exists, it falls back to the
                        // plain class name.
                        if (string.IsNullOrEmpty(GetWorkSheetName(key, this.GetAntiseismicClassString(antiseismicClass, true, true))))
                        {
                            useOwnWeight = false;
                        }
                    }

                    isPipeOrDuct = true;
                }
                else
                {
                    // The electric tab never uses the combined sheet and always takes the "(電気)"
                    // class suffix.
                    useOwnWeight = false;
                    isPipeOrDuct = false;
                }


                // When no sheet is found, the view keeps whatever it showed before.
                string sheetName = GetWorkSheetName(key, this.GetAntiseismicClassString(antiseismicClass, useOwnWeight, isPipeOrDuct));
                if (string.IsNullOrEmpty(sheetName) == false) SetWorkSheet(sheetName);
            }
            catch (Exception)
            {
                // On any failure, the workbook of the current view is closed.
                ActiveWorkBook.Close();
            }
            finally
            {
                view.ReleaseLock();
            }
        }

        /// <summary>
        /// 耐震支持区分の文字返還
        /// </summary>
        private string GetAntiseismicClassString(SupportSelectionAntiseismicClass antiseismicClass, bool useOwnWeight, bool isPipeOrDuct)
        {
            // Values not listed map to "", so only the suffix would remain.
            string str = antiseismicClass switch
            {
                SupportSelectionAntiseismicClass.StandardSupport => "標準支持",
                SupportSelectionAntiseismicClass.AntiseismicSupportB => "耐震支持(B)",
                SupportSelectionAntiseismicClass.AntiseismicSupportA => "耐震支持(A)",
                SupportSelectionAntiseismicClass.AntiseismicSupportAs => "耐震支持(SA)",
                _ => ""
            };

            // For example, AntiseismicSupportA gives "耐震支持(A)" plus "(標準支持を兼ねる)" for a combined
            // pipe/duct sheet, and "耐震支持(A)(電気)" for the electric tab.
            if (isPipeOrDuct)
            {
                if (useOwnWeight) str += "(標準支持を兼ねる)";
            }
            else
            {
                str += "(電気)";
            }

            return str.TrimEnd();
        }
        #endregion Library

        #region パラメータ取得・更新

        public void AcquireParameters()
        {
            // Falls back to the SteelOfLType value when the parameter is missing, then stores its
            // display name.
            this.groupSelectionTable = ValleLia.Application.ValueLists["SupportPartsSteelType"].get_NameOfValue(this.arg.GetPartsParameters("GroupSelectionTable", "SteelOfLType"));
        }

        public void UpdateParameters()
        {
            // Converts the stored display name back to its value before writing it.
            this.arg.SetPartsParameters("GroupSelectionTable", ValleLia.Application.ValueLists["SupportPartsSteelType"].get_ValueOfName(this.groupSelectionTable));
        }
        #endregion パラメータ取得・更新

        #region EventHandler

        private void SupportCreateSelectionTableDialog_Load(object sender, EventArgs e)
        {
            //*支持記号による選定表呼び出し
            string sheetName = null;
            try
            {
                view.GetLock();
                // The electric class string is used to test whether an electric sheet exists. At
                // load the selected tab is 0, so the steel-type filter, which reads the
                // still-empty drop-down, is skipped.
                sheetName = GetWorkSheetName(this.arg.Key + SupportCreateSelectionTableDialog.addSelectionKey, this.GetAntiseismicClassString(this.arg.AntiseismicClass, false, false));
            }
            finally
            {
                view.ReleaseLock();
            }


            //*シートがなかったとき(配管と電気の)タブを消しておく
            if (string.IsNullOrEmpty(sheetName))
            {
                // Index 1 is the electric tab, so only the pipe/duct tab remains.
                this.tabControl1.TabPages.RemoveAt(1);
            }
            else
            {
                //*電気鋼材形状区分選択肢のセット
                ValleLia.Tools.ValueList steelValues = ValleLia.Application.ValueLists["SupportPartsSteelType"];
                // The drop-down is filled only when the electric tab is kept.
                this.electricSteelTypeValueBox.Items.Add(steelValues.get_NameOfValue("SteelOfLType"));
                this.electricSteelTypeValueBox.Items.Add(steelValues.get_NameOfValue("SteelOfCType"));
                this.electricSteelTypeValueBox.Items.Add(steelValues.get_NameOfValue("SteelOfLipType"));
                this.electricSteelTypeValueBox.Items.Add(steelValues.get_NameOfValue("SteelOfDactorType"));
            }

            // Called directly so the first table is loaded for the initially selected tab.
            this.TabControl1_SelectedIndexChanged(sender, e);
        }

        private void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The view must be switched before SetSlectionTable, which works on whichever view the
            // view field holds.
            switch (this.tabControl1.SelectedIndex)
            {
                //*電気
                case (int)MaterialType.ELECTRIC:
                    view = this.selectionTableElectricSpreadsheetGearView;
                    // Restores the saved steel type into the drop-down whenever the electric tab
                    // is entered.
                    this.electricSteelTypeValueBox.Value = this.groupSelectionTable;
                    break;

                //*配管
                default:
                    view = this.selectionTablePipeDuctSpreadsheetGearView;
                    break;
            }

            //*支持記号による選定表呼び出し
            bool useOwnWeight = this.bothChecked;
            SupportCommandArg commandArg = this.arg;
            var antiseismicClass = commandArg.AntiseismicClass;
            // The combined-sheet choice comes from bothChecked; on the electric tab
            // SetSlectionTable forces it to false.
            this.SetSlectionTable(commandArg.Key + SupportCreateSelectionTableDialog.addSelectionKey, antiseismicClass, useOwnWeight);
        }

        private void ElectricSteelTypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remembers the choice so that later tab switches and OK use it.
            this.groupSelectionTable =this.electricSteelTypeValueBox.Value;

            //*支持記号による選定表呼び出し
            SupportCommandArg commandArg = this.arg;
            var antiseismicClass = commandArg.AntiseismicClass;
            // Passes false because this control lives on the electric tab, where the combined
            // sheet is never used.
            this.SetSlectionTable(commandArg.Key + SupportCreateSelectionTableDialog.addSelectionKey, antiseismicClass, false);
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            //*パラメータ更新
            this.UpdateParameters();

            //*OK
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Marks SpreadsheetGear errors as handled and sends their text only to the debug message
        /// output.
        /// </summary>
        private void SelectionTableSpreadsheetGearView_ShowError(object sender, ShowErrorEventArgs e)
        {
            //*エラーメッセージ抑制
            e.Handled = true;
            ValleLia.Application.Message.Debug(e.Message);
        }

        private void SettingButton_ButtonClick(object sender, EventArgs e)
        {
            // Passes the class labels from the last lookup to the option panel before it opens.
            ValleLia.Application.Parameters.set_String("OptionPanel.OptionSupportSelectionTablePanel.SupportClass1", this.supportClass[0]);
            ValleLia.Application.Parameters.set_String("OptionPanel.OptionSupportSelectionTablePanel.SupportClass2", this.supportClass[1]);
            ValleLia.Application.Parameters.set_String("OptionPanel.OptionSupportSelectionTablePanel.SupportClass3", this.supportClass[2]);

            // After the settings dialog returns, the table is reloaded.
            ValleLia.Application.ShowOptionSettingsDialog("標準支持・耐震支持", "選定表");

            // Matches the rule in SetSlectionTable: the combined sheet applies only outside the
            // electric tab.
            bool useOwnWeight = this.tabControl1.SelectedIndex != (int)MaterialType.ELECTRIC && this.bothChecked;

            SupportCommandArg commandArg = this.arg;
            var antiseismicClass = commandArg.AntiseismicClass;
            this.SetSlectionTable(commandArg.Key + SupportCreateSelectionTableDialog.addSelectionKey, antiseismicClass, useOwnWeight);
        }
        #endregion EventHandler
    }
}
