/*
 * Builds an Excel list, and optionally a CSV, of fabricated duct parts from records parsed out of
 * an XML export, laid out by the Excel template chosen in the export dialog. The mode taken from
 * the command arguments picks either a straight-duct list with one row per record, or a flange,
 * reinforcement and flat-iron list with one row per steel piece found on each duct. Page variables
 * placed in the template sheet decide what is written: keywords above the **Start cell become
 * per-sheet header values that also group the records, and the rest become row columns. Rows are
 * deduplicated, counted for the quantity column, sorted, and written between the **Start and **End
 * rows, with one sheet per header group. OnInitialize, TemplateChanged, WriteFile and OnStart fill
 * the shared state (mode, input values, keyword lists, parsed records), and the export methods
 * read it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Point = System.Drawing.Point;
// The Y duct export stands on the plain FPC export and its dialog (one copy of each is built).
using YFabricateDuctFPCExport = ValleLia.Commands.Drawing.FabricateDuctFPCExport;
using YFabricateDuctExportDialog = ValleLia.Commands.Drawing.FabricateDuctExportDialog;

namespace ValleLia.Commands.Drawing
{
    public partial class YFabricateDuctCreateList : YFabricateDuctFPCExport
    {
        #region クラス

        //*** 行データクラス定義 ***
        // クラス名：ExportRowItem
        // 機　　能：出力≒CSV用の行データを保持
        public class ExportRowItem
        {
            #region フィールド定義

            /// <summary>
            /// Set from the entity's max-length test in straight-list mode; flange-list rows always
            /// keep false. Both Equals and the comparer's max-length sort read it.
            /// </summary>
            private bool isMaxLength;
            /// <summary>
            /// Maps each template keyword, as written with its leading "**", to its text for this
            /// row. It stays null for an ExportEmptyRowItem built with the parameterless
            /// constructor.
            /// </summary>
            private Dictionary<string, string> exportValues;

            #endregion

            #region コンストラクタ

            /// <summary>
            /// Builds a straight-list row, where the max-length flag takes part in both equality
            /// and sorting.
            /// </summary>
            public ExportRowItem(bool isMaxLen, Dictionary<string, string> values)
            {
                this.isMaxLength = isMaxLen;
                this.exportValues = values;
            }

            /// <summary>
            /// Builds a flange-list row. The flag is false, so rows differ only by their values.
            /// </summary>
            public ExportRowItem(Dictionary<string, string> values)
            {
                this.isMaxLength = false;
                this.exportValues = values;
            }

            /// <summary>
            /// Leaves the flag false and the values null. ExportEmptyRowItem uses this, and its
            /// values are never read because both writers check IsEmptyRow before touching
            /// ExportValues.
            /// </summary>
            public ExportRowItem()
            {
            }

            #endregion

            #region プロパティー

            #region IsMaxLength
            /// <summary>
            /// IsMaxLengthを取得する
            /// </summary>
            public bool IsMaxLength
            {
                get
                {
                    return this.isMaxLength;
                }
            }
            #endregion

            #region ExportValues
            /// <summary>
            /// ExportValuesを取得する
            /// </summary>
            public Dictionary<string, string> ExportValues
            {
                get
                {
                    return this.exportValues;
                }
            }
            #endregion

            #region IsEmptyRow
            /// <summary>
            /// IsEmptyRowを取得する
            /// </summary>
            public virtual bool IsEmptyRow
            {
                // Plain rows are never spacers; only ExportEmptyRowItem overrides this to true.
                get
                {
                    return false;
                }
            }
            #endregion

            #endregion

            #region メソッド

            #region Equals
            /// <summary>
            /// 2つの行データが等しいかどうかを判断する
            ///
            /// ※ IsMaxLengthも含めて判定する
            /// </summary>
            /// <param name="obj">比較対象となる行データ</param>
            /// <returns>true:等しい、false:等しくない</returns>
            public override bool Equals(object obj)
            {
                // Equality drives both deduplication (List.Contains in GetExportRowItemList) and
                // the quantity count (GetItemCount). Rows are equal when their flags match and
                // both maps hold the same keys with the same texts. For example, two rows with
                // identical values, one of them max length, count as two different rows.
                YFabricateDuctCreateList.ExportRowItem item;
                item = obj as YFabricateDuctCreateList.ExportRowItem;
                if (item == null)
                {
                    return false;
                }

                if (this.isMaxLength != item.isMaxLength)
                {
                    return false;
                }

                // Equal counts, plus every key of this map being found in the other with the same
                // text, mean the key sets match too, so no reverse pass is needed.
                if (this.exportValues.Count != item.exportValues.Count)
                {
                    return false;
                }

                foreach (string key in this.exportValues.Keys)
                {
                    string value;
                    if (!item.exportValues.TryGetValue(key, out value))
                    {
                        return false;
                    }
                    // Because value is a string, this calls string.Equals(string), an ordinal,
                    // case-sensitive comparison.
                    if (!this.exportValues[key].Equals(value))
                    {
                        return false;
                    }
                }

                return true;
            }
            #endregion

            #endregion
        }
        /// <summary>
        /// A blank spacer row: IsEmptyRow is true and it carries no values. The Excel writer moves
        /// down one row without writing or numbering it, and the CSV writer adds an empty line for
        /// it.
        /// </summary>
        public class ExportEmptyRowItem : YFabricateDuctCreateList.ExportRowItem
        {
            #region プロパティー

            #region IsEmptyRow
            /// <summary>
            /// IsEmptyRowを取得する
            /// </summary>
            public override bool IsEmptyRow
            {
                get
                {
                    return true;
                }
            }
            #endregion

            #endregion
        }

        //*** 行データソートクラス定義 ***
        // クラス名：ExportRowItemComparer
        // 機　　能：行データのソートを行う
        public class ExportRowItemComparer : IComparer<YFabricateDuctCreateList.ExportRowItem>
        {
            #region フィールド定義

            /// <summary>
            /// Both flags start false; GetExportRowItemList sets them from the dialog before
            /// sorting.
            /// </summary>
            public bool IsSortMaxLength = false;
            public bool IsSortSystem = false;

            #endregion

            #region メソッド

            #region Compareメソッド
            /// <summary>
            /// 2つの行データの並び順を比較する
            /// </summary>
            /// <param name="x">比較対象となる行データ</param>
            /// <param name="y">比較対象となる行データ</param>
            public virtual int Compare(YFabricateDuctCreateList.ExportRowItem x, YFabricateDuctCreateList.ExportRowItem y)
            {
                //Maxの長さのみの場合
                if (this.IsSortMaxLength)
                {
                    //ソート用に判定反転：/Maxを1、その他を2にソート
                    bool nx = !x.IsMaxLength;
                    // Inverting the flag makes max-length rows false and other rows true, and
                    // false sorts before true. For example, with x max length and y not, nx is
                    // false and ny is true, so CompareTo is negative and x goes first.
                    bool ny = !y.IsMaxLength;
                    if (nx != ny)
                    {
                        return nx.CompareTo(ny);
                    }
                }

                //系統でソートする場合
                if (this.IsSortSystem)
                {
                    // Keys are tried in order: max-length flag, system, size, length, thickness. A
                    // later key is reached only when all earlier ones tie, and a key missing from
                    // either row's map is skipped rather than ordered.
                    string key;
                    // The system text is split at its last hyphen into a prefix, compared as text,
                    // and a number, compared numerically. For example, "SA-2" and "SA-10" share
                    // the prefix "SA" and order as 2 before 10, whereas plain text order would put
                    // "SA-10" first.
                    key = "**系統";
                    if (x.ExportValues.ContainsKey(key) && y.ExportValues.ContainsKey(key))
                    {
                        string vx;
                        string vy;
                        int dpx;
                        int dpy;
                        string px;
                        string py;
                        int numx;
                        int numy;

                        vx = x.ExportValues[key];
                        vy = y.ExportValues[key];
                        dpx = vx.LastIndexOf("-");
                        dpy = vy.LastIndexOf("-");
                        // A value with no hyphen has an index of -1, so the whole text becomes the
                        // prefix, and the Substring(dpx + 1, ...) below also takes the whole text.
                        px = dpx < 0 ? vx : vx.Substring(0, dpx);
                        py = dpy < 0 ? vy : vy.Substring(0, dpy);
                        if (px != py)
                        {
                            return px.CompareTo(py);
                        }
                        else
                        {
                            //系統番号を数値で比較する
                            numx = (int)StringConvert.ToInt32(vx.Substring(dpx + 1, vx.Length - dpx - 1));
                            numy = (int)StringConvert.ToInt32(vy.Substring(dpy + 1, vy.Length - dpy - 1));
                            if (numx != numy)
                            {
                                return numx.CompareTo(numy);
                            }
                        }
                    }
                }

                //サイズでソートする
                {
                    string key;
                    // A size text may carry a leading number before a parenthesised part. That
                    // number is compared first, and the text inside the last parentheses is then
                    // read as width × height.
                    key = "**サイズ";
                    if (x.ExportValues.ContainsKey(key) && y.ExportValues.ContainsKey(key))
                    {
                        string vx;
                        string vy;
                        vx = x.ExportValues[key];
                        vy = y.ExportValues[key];

                        double v1x = 0.0;
                        double v1y = 0.0;
                        // Without both parentheses the leading number stays 0, so such rows sort
                        // ahead of rows whose leading number is positive. With them, the text
                        // before the last "(" gives the number, and vx becomes the text between
                        // the last "(" and the last ")".
                        if (vx.Contains("(") && vx.Contains(")"))
                        {
                            int p;
                            int p1;

                            p = vx.LastIndexOf("(");
                            p1 = vx.LastIndexOf(")");
                            v1x = StringConvert.ToDouble(vx.Substring(0, p));
                            vx = vx.Substring(p + 1, p1 - p - 1);
                        }
                        if (vy.Contains("(") && vy.Contains(")"))
                        {
                            int p;
                            int p1;

                            p = vy.LastIndexOf("(");
                            p1 = vy.LastIndexOf(")");
                            v1y = StringConvert.ToDouble(vy.Substring(0, p));
                            vy = vy.Substring(p + 1, p1 - p - 1);
                        }

                        // Values that Calc.IsNearValue reports as near count as a tie and fall
                        // through to width, then height.
                        if (!Calc.IsNearValue(v1x, v1y))
                        {
                            return v1x.CompareTo(v1y);
                        }

                        int pos;
                        double w;
                        double h;
                        // Width is parsed from the text before the last ×, leaving out the one
                        // character just before it. Height is parsed from the text after the ×,
                        // leaving out the final character. v1x and v1y are reused here to hold the
                        // second row's width and height.
                        pos = vx.LastIndexOf("×");
                        w = StringConvert.ToDouble(vx.Substring(0, pos - 1));
                        h = StringConvert.ToDouble(vx.Substring(pos + 1, vx.Length - 1 - 1 - pos));
                        pos = vy.LastIndexOf("×");
                        v1x = StringConvert.ToDouble(vy.Substring(0, pos - 1));
                        v1y = StringConvert.ToDouble(vy.Substring(pos + 1, vy.Length - 1 - 1 - pos));
                        if (!Calc.IsNearValue(w, v1x))
                        {
                            return w.CompareTo(v1x);
                        }
                        if (!Calc.IsNearValue(h, v1y))
                        {
                            return h.CompareTo(v1y);
                        }
                    }
                }

                //長さでソートする
                {
                    string key;
                    key = "**長さ(実長)";
                    if (x.ExportValues.ContainsKey(key) && y.ExportValues.ContainsKey(key))
                    {
                        string vx;
                        string vy;
                        vx = x.ExportValues[key];
                        vy = y.ExportValues[key];

                        double v1x;
                        double v1y;
                        // The final character of each length text is dropped before the number is
                        // parsed.
                        v1x = StringConvert.ToDouble(vx.Substring(0, vx.Length - 1));
                        v1y = StringConvert.ToDouble(vy.Substring(0, vy.Length - 1));
                        if (!Calc.IsNearValue(v1x, v1y))
                        {
                            return v1x.CompareTo(v1y);
                        }
                    }
                }

                //板厚でソートする
                {
                    // Thickness, the last key, is parsed whole, and near values tie. If it ties
                    // too, the method returns 0; List.Sort is not a stable sort, so such rows may
                    // come out in either order.
                    string key;
                    key = "**板厚";
                    if (x.ExportValues.ContainsKey(key) && y.ExportValues.ContainsKey(key))
                    {
                        double vx;
                        double vy;
                        vx = StringConvert.ToDouble(x.ExportValues[key]);
                        vy = StringConvert.ToDouble(y.ExportValues[key]);
                        if (!Calc.IsNearValue(vx, vy))
                        {
                            return vx.CompareTo(vy);
                        }
                    }
                }

                //順番に影響なし
                return 0;
            }
            #endregion

            #endregion
        }

        //*** 行データリストの配列クラス定義 ***
        // クラス名：ExportRowItemList
        // 機　　能：行データリストの配列
        public class ExportRowItemList : List<YFabricateDuctCreateList.ExportRowItem>
        {
            #region メソッド

            #region GetItemCount

            /// <summary>
            /// 同じ行データがリストの中にいくつあるかを求める
            /// </summary>
            /// <param name="rowItem">要素</param>
            /// <returns>同一データの個数</returns>
            public int GetItemCount(YFabricateDuctCreateList.ExportRowItem rowItem)
            {
                // Counts the rows equal to rowItem under ExportRowItem.Equals, including rowItem
                // itself if present. The writers call this on the list before deduplication, so
                // the count is the quantity of identical rows; three identical reinforcement rows
                // give 3. It does a linear scan on every call.
                int count = 0;
                foreach (YFabricateDuctCreateList.ExportRowItem item in this)
                {
                    if (item.Equals(rowItem))
                    {
                        count++;
                    }
                }
                return count;
            }

            #endregion

            #endregion
        }

        //*** 鋼材クラス定義 ***
        // クラス名：ExportSteelItem
        // 機　　能：鋼材要素を保持
        public class ExportSteelItem
        {
            #region 列挙型定義
            /// <summary>
            /// The kind of steel piece. GetExportValue maps each kind to its label text, and
            /// GetSteelSize uses FlatIron to leave out the height.
            /// </summary>
            public enum ItemTypes
            {
                Flange,
                Horizontal,
                Vertical,
                FlatIron,
            }
            #endregion

            #region フィールド定義

            public ItemTypes ItemType;
            /// <summary>
            /// Width and height of the duct opening the piece belongs to, exchanged when the
            /// chained item reports a size swap. The larger of the two selects the steel size.
            /// </summary>
            public double SizeW;
            public double SizeH;
            public double SizeL;
            /// <summary>
            /// Steel section width, height and thickness, filled by the FacilityEntity size lookups
            /// through ref arguments.
            /// </summary>
            public double SteelSizeW;
            public double SteelSizeH;
            public double SteelSizeT;
            /// <summary>
            /// The port key the flange or flat iron was found on; reinforcement pieces leave it at
            /// 0.
            /// </summary>
            public short PortNo;

            #endregion

            #region メソッド

            #region GetMaxSize
            /// <summary>
            /// WとHのうち大きい方のサイズを取得する
            /// </summary>
            /// <returns>大きい方のサイズ</returns>
            public double GetMaxSize()
            {
                // Ties return SizeH. For example, W 600 and H 400 give 600, while W 400 and H 400
                // give 400.
                double d;
                {
                    if (this.SizeW > this.SizeH)
                    {
                        d = this.SizeW;
                    }
                    else
                    {
                        d = this.SizeH;
                    }
                }

                return d;
            }
            #endregion

            #region GetSteelSize
            /// <summary>
            /// 鋼材のサイズの文字列を取得する
            ///
            /// 鋼材の形式を考慮して返す
            /// </summary>
            /// <returns>鋼材サイズの文字列</returns>
            public string GetSteelSize()
            {
                string ret;
                // For example, W 40, H 40 and T 3 give "40×40×t3" for angles and reinforcement,
                // and a flat iron with W 40 and T 3 gives "40×t3". double.ToString uses the
                // current culture's number format.
                if (this.ItemType != ItemTypes.FlatIron)
                {
                    //それ以外
                    ret = this.SteelSizeW.ToString() + "×" + this.SteelSizeH.ToString() + "×t" + this.SteelSizeT.ToString();
                }
                else
                {
                    //平鉄
                    ret = this.SteelSizeW.ToString() + "×t" + this.SteelSizeT.ToString();
                }

                return ret;
            }
            #endregion

            #endregion
        }

        //*** 鋼材リストクラス定義 ***
        // クラス名：ExportSteelItemList
        // 機　　能：鋼材リストを取得する
        public class ExportSteelItemList : List<YFabricateDuctCreateList.ExportSteelItem>
        {
        }

        #endregion

        #region フィールド

        /// <summary>
        /// Set from the fourth command argument in OnInitialize. It picks the sheet name, titles,
        /// row builder and sort options.
        /// </summary>
        private FabricateDuctCommonCommand.ExportModes exportMode;
        /// <summary>
        /// Input item names and their values, read from the template's settings sheet and then
        /// overlaid with the last saved values. They are written into the "***" cells of every
        /// sheet and as the leading CSV columns.
        /// </summary>
        private Dictionary<string, string> inputData;
        /// <summary>
        /// Template keywords above the **Start row, sorted by column then row. Their values form
        /// the group key and the per-sheet header.
        /// </summary>
        private List<string> headerKeywordList;
        /// <summary>
        /// Template keywords on or below the **Start row, sorted by column then row, giving one
        /// column per keyword in each list row. Only GetKeywordListFromTemplate fills this list and
        /// the header list.
        /// </summary>
        private List<string> keywordList;
        /// <summary>
        /// Records parsed from the XML in OnStart. CreateExcel and CreateCSV both read them, so
        /// neither can run before parsing.
        /// </summary>
        private List<FabricateDuctCommonCommand.FabricateDuctExportValue> xmlList;

        /// <summary>
        /// Page variable names marking the first and last template rows of the list area. Neither
        /// is treated as a data keyword.
        /// </summary>
        private const string StartCellName = "**Start";
        private const string EndCellName = "**End";

        #endregion

        #region コンストラクタ
        /// <summary>
        /// The mode and record list are not set here; OnInitialize and OnStart fill them.
        /// </summary>
        public YFabricateDuctCreateList() : base()
        {
            this.inputData = new Dictionary<string, string>();
            this.headerKeywordList = new List<string>();
            this.keywordList = new List<string>();
        }

        #endregion

        #region プロパティ

        #region ExportMode
        public override FabricateDuctCommonCommand.ExportModes ExportMode
        {
            get
            {
                return this.exportMode;
            }
        }
        #endregion

        #endregion

        #region メソッド

        #region OnInitializeメソッド
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // cmd[3] carries the mode name, so fewer than four entries ends initialization with
            // false.
            if (cmd.Length < 4)
            {
                return false;
            }
            this.exportMode = StringConvert.ToEnum<FabricateDuctCommonCommand.ExportModes>(cmd[3]);

            selectEntity.Clear();
            // GC.KeepAlive(this) here and throughout only keeps this command object reachable up
            // to that call.
            GC.KeepAlive(this);

            return true;
        }
        #endregion

        #region OnStartメソッド
        public override void OnStart()
        {
            // Ends the command without any output when the base XML creation fails.
            if(!CreateXml())
            {
                this.CommandEnd();
                return;
            }

            //情報の入力
            foreach (string keyword in this.inputData.Keys)
            {
                // Saves each input value under "FabricateDuctCreateList.<mode>.<item>". InputData
                // reads these keys back as defaults, so the next run starts with the values used
                // now.
                this.Settings.set_String("FabricateDuctCreateList." + this.ExportMode.ToString() + "." + keyword, this.inputData[keyword]);
            }

            //xmlファイルの入力
            List<FabricateDuctCommonCommand.FabricateDuctExportValue> list;
            // An empty record list ends the command with an error before any file dialog is shown.
            this.xmlList = list = this.ParseXml();
            if (list.Count < 1)
            {
                ValleLia.Application.Message.Error("出力可能な要素がありませんでした。");
                this.CommandEnd();
                return;
            }

            //ファイルダイアログ
            string filter;
            string title;
            string fileName;
            string csvFileName;
            // Both names stay empty when Excel is not installed, so ExportExcel receives an empty
            // path and, with CSV output on, CreateCSV returns false and the CSV save error is
            // shown.
            fileName = "";
            csvFileName = fileName;
            if (ExcelReportCtrl.IsExcelInstall())
            {
                SaveFileDialog dialog;

                filter = null;
                title = null;
                // Modes other than the two lists leave filter and title null.
                switch (this.ExportMode)
                {
                    case FabricateDuctCommonCommand.ExportModes.StraightList:
                        filter = "直管リストファイル (*.xlsx)|*.xlsx";
                        title = "直管リスト";
                        break;
                    case FabricateDuctCommonCommand.ExportModes.FlangeList:
                        filter = "フランジ・補強・平鉄リストファイル (*.xlsx)|*.xlsx";
                        title = "フランジ・補強・平鉄リスト";
                        break;
                }

                dialog = new SaveFileDialog();
                dialog.InitialDirectory = Parameters.GetDirectory("FabricateDuctCreateList." + this.ExportMode.ToString() + ".SaveFolder");
                dialog.Filter = filter;
                dialog.RestoreDirectory = true;
                dialog.DefaultExt = "xlsx";
                // The suggested name is the title, the document name in full-width parentheses,
                // and today's date as yyMMdd. It is then made unique within the start folder with
                // the xlsx extension.
                dialog.FileName = title + "（" + this.DocumentName + "）- " + System.DateTime.Today.ToString("yyMMdd");
                dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
                dialog.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
                // Shows the dialog until the user either cancels, which ends the command, or picks
                // a name the CSV check accepts. The CSV path is derived from the chosen xlsx name.
                do
                {
                    if (ModalDialog.Show(dialog) != DialogResult.OK)
                    {
                        this.CommandEnd();
                        GC.KeepAlive(this);
                        return;
                    }
                    else
                    {
                        csvFileName = StringConvert.GetCSVFilename(dialog.FileName);
                    }

                    // CSVファイルの存在チェック
                    if (this.dlg.OutputCSV == true && File.Exists(csvFileName) == true && File.Exists(dialog.FileName) == false && ValleLia.Application.MessageBox.ShowWarningYesNo(string.Format("{0}はすでに存在します。上書きしますか？", csvFileName), title) != DialogResult.Yes)
                    {
                        // Declining to overwrite an existing CSV reopens the dialog. The question
                        // is asked only with CSV output on and only while the xlsx file itself
                        // does not exist yet.
                        continue;
                    }

                    break;
                }
                while (true);
                // Remembers the chosen file's folder as the start directory for the next run.
                Parameters.set_String("FabricateDuctCreateList." + this.ExportMode.ToString() + ".SaveFolder", Path.GetDirectoryName(dialog.FileName));

                fileName = dialog.FileName;
            }

            //エクセル出力
            bool isExportExcel;
            // True only when the workbook was saved. The preview path returns false, so Excel is
            // not opened afterwards.
            isExportExcel = this.ExportExcel(fileName);

            //エクセルの表示
            if (this.dlg.DispExcel == true && isExportExcel == true && ExcelReportCtrl.IsExcelInstall() && File.Exists(fileName))
            {
                // Opens the saved workbook once the application is idle.
                ValleLia.Application.Tools.AddOpenFileProcessByIdle(fileName);
            }

            // CSVのみを出力もチェックされている場合はファイルを保存する
            if (this.dlg.OutputCSV == true)
            {
                string targetPv;
                bool saveIsOk;

                targetPv = this.GetCommandName();

                // Writes the CSV even when the Excel export failed; both outputs come from the
                // same records and keyword lists.
                saveIsOk = this.CreateCSV(csvFileName);
                if (saveIsOk == false)
                {
                    ValleLia.Application.MessageBox.ShowError("CSVファイルの保存に失敗しました。", targetPv);
                }
            }

            //コマンドの終了
            this.CommandEnd();
            return;
        }
        #endregion

        #region OnEndメソッド
        public override void OnEnd()
        {
        }
        #endregion

        #region GetFileNameメソッド
        protected override string GetFileName()
        {
            // The XML file goes to the temporary directory under FPCXmlFileName.
            return Directories.Temporary + FPCXmlFileName;
        }
        #endregion

        #region WriteFileメソッド
        protected override bool WriteFile(string fileName)
        {
            // Refreshes both keyword lists from the current template. This is also the step that
            // fills them for the later Excel and CSV writing.
            if (!this.GetKeywordListFromTemplate())
            {
                return false;
            }

            //xmlファイルに出力するキーワードリスト
            List<string> writeKeywordList;

            // サイズ、長さ、材料、板厚、塗装COLに該当のコマンド、ファンネル、ベンドが入力されている場合は、特定のキーワードもxmlファイルに記載しておく
            writeKeywordList = new List<string>();
            // Only keywords of the "**[...]" form are passed on, header keywords first and then
            // row keywords; any other keyword is left out of the list given to CreateXmlDocument.
            foreach (string keyword in this.headerKeywordList)
            {
                if (keyword.StartsWith("**["))
                {
                    writeKeywordList.Add(keyword);
                }
            }
            foreach (string keyword in this.keywordList)
            {
                if (keyword.StartsWith("**["))
                {
                    writeKeywordList.Add(keyword);
                }
            }

            //xmlドキュメントを作成
            XmlDocument doc;
            // A null document or a failed save makes WriteFile return false.
            if ((doc = this.CreateXmlDocument(writeKeywordList)) == null)
            {
                return false;
            }

            //xmlの保存
            return this.SaveXml(fileName, doc);
        }
        #endregion

        #region TemplateChangedメソッド
        protected override void TemplateChanged(object sender, EventArgs e)
        {
            YFabricateTemplate template;
            // Without a dialog nothing happens, and without a current template the grid is left as
            // it is.
            if (this.dlg != null)
            {
                if ((template = this.dlg.CurrentTemplate) == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Reloads the input items from the new template, and refreshes the dialog grid
                // only when the settings sheet has its start cell.
                if (this.InputData(template.FullPath))
                {
                    this.dlg.SetDataGridData(this.inputData);
                }

                GC.KeepAlive(this);
            }
        }
        #endregion

        #region InputDataメソッド
        private bool InputData(string excelFilePath)
        {
            ExcelReportCtrl report;
            // Input items are read from the "設定" sheet. Names come from the column of the 入力項目名S
            // cell, from its row down to the row of 入力項目名E, and values come from the next column.
            report = ExcelReportCtrl.OpenFile(excelFilePath, ExcelReportFormat.e2003Xml);
            report.SelectSheet("設定");

            string keyword;
            int col;
            int r;
            int row;
            int row2;
            col = report.GetCellPos("入力項目名S").X;
            row = report.GetCellPos("入力項目名S").Y;
            row2 = report.GetCellPos("入力項目名E").Y;
            // A missing start cell gives a negative column, so the method returns false. Because
            // the clear below has not run yet, the earlier input data stays in place.
            if (col < 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (row2 < 0)
            {
                // Without an end cell the scan stops at row 20.
                row2 = 20;
            }

            this.inputData.Clear();
            for (r = row; r <= row2; r++)
            {
                keyword = report.GetString(col, r);
                // Blank name cells are skipped, and a name repeated further down overwrites the
                // earlier entry.
                if (!string.IsNullOrEmpty(keyword))
                {
                    this.inputData[keyword] = report.GetString(col + 1, r);
                    // The saved setting, keyed by mode and item name, overrides the template's
                    // value, which is used only as the fallback.
                    this.inputData[keyword] = this.Settings.GetString("FabricateDuctCreateList." + this.ExportMode.ToString() + "." + keyword, this.inputData[keyword]);
                }
            }

            report.Close();
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        #region GetKeywordListFromTemplateメソッド
        private bool GetKeywordListFromTemplate()
        {
            YFabricateDuctExportDialog dlg;
            if ((dlg = this.dlg) == null)
            {
                return false;
            }

            YFabricateTemplate template;
            if ((template = dlg.CurrentTemplate) == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            ExcelReportCtrl report;
            report = ExcelReportCtrl.OpenFile(template.FullPath, ExcelReportFormat.e2003Xml);
            // Reads the list sheet for the current mode, as named by GetTemplateSheetName.
            report.SelectSheet(this.GetTemplateSheetName());

            List<Tuple<int, int, string>> headerList;
            List<Tuple<int, int, string>> keywordList;
            headerList = new List<Tuple<int, int, string>>();
            keywordList = new List<Tuple<int, int, string>>();

            Point startPos;
            // The **Start row splits header keywords from row keywords; a keyword on the Start row
            // itself counts as a row keyword.
            startPos = report.GetCellPos(YFabricateDuctCreateList.StartCellName);
            foreach (string keyword in report.GetPageVarNames())
            {
                // "***" variables are input-data cells that CreateExcel fills, and the Start and
                // End markers only bound the list area, so none of them become keywords.
                if (!keyword.StartsWith("***") && keyword != YFabricateDuctCreateList.StartCellName && keyword != YFabricateDuctCreateList.EndCellName)
                {
                    Point varPos;
                    varPos = report.GetCellPos(keyword);
                    if (varPos.Y < startPos.Y)
                    {
                        headerList.Add(new Tuple<int, int, string>(varPos.X, varPos.Y, keyword));
                    }
                    else
                    {
                        keywordList.Add(new Tuple<int, int, string>(varPos.X, varPos.Y, keyword));
                    }
                }
            }
            // Tuples compare X, then Y, then the name, so keywords are ordered by column first.
            // For example, a keyword at (1,4) comes before one at (3,2).
            headerList.Sort();
            keywordList.Sort();

            // Both lists are replaced, not merged, on every call.
            this.headerKeywordList.Clear();
            foreach (Tuple<int, int, string> tuple in headerList)
            {
                this.headerKeywordList.Add(tuple.Item3);
            }

            this.keywordList.Clear();
            foreach (Tuple<int, int, string> tuple in keywordList)
            {
                this.keywordList.Add(tuple.Item3);
            }

            report.Close();
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        #region ExportExcelメソッド
        private bool ExportExcel(string saveFilename)
        {
            YFabricateDuctExportDialog dlg;
            if ((dlg = this.dlg) == null)
            {
                return false;
            }

            YFabricateTemplate template;
            if ((template = dlg.CurrentTemplate) == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            string tempFileName = template.FullPath;

            ExcelReportCtrl report;
            // CreateExcel returns null for a missing template file or an empty sheet name, and
            // then nothing is saved.
            if ((report = this.CreateExcel(tempFileName)) == null)
            {
                return false;
            }

            bool ret;
            ret = false;
            // When the Excel format is supported, the workbook is saved and a failure shows the
            // library's last error. Otherwise it is only previewed and the result stays false.
            if (ExcelReportCtrl.IsExcelInstall(ExcelReportFormat.e2003Xml))
            {
                if (report.Save(saveFilename))
                {
                    ret = true;
                }
                else
                {
                    string targetPv;
                    targetPv = GetCommandName();
                    ValleLia.Application.MessageBox.ShowError("ファイルの保存に失敗しました。" + string.Format("\n({0})", report.GetLastErrorMessage()), targetPv);
                }
            }
            else
            {
                report.Preview(ValleLia.Application.MainForm, false);
            }

            // The report is closed, and disposed when it implements IDisposable, whether or not it
            // was saved.
            report.Close();
            (report as IDisposable)?.Dispose();

            GC.KeepAlive(this);
            return ret;
        }
        #endregion

        #region CreateExcelメソッド
        private ExcelReportCtrl CreateExcel(string tempFileName)
        {
            ExcelReportCtrl report;
            string sheetName;
            int sheetNo;
            int outputConut;

            if (string.IsNullOrEmpty(tempFileName) || !File.Exists(tempFileName))
            {
                GC.KeepAlive(this);
                return null;
            }
            // Modes other than the two lists give an empty sheet name and therefore no report.
            sheetName = this.GetTemplateSheetName();
            if (string.IsNullOrEmpty(sheetName))
            {
                GC.KeepAlive(this);
                return null;
            }

            // Records are grouped by their header keyword values, and each group gets its own
            // sheet.
            var dic = this.SortEntitiesByKeywordList(this.xmlList, this.headerKeywordList);
            report = ExcelReportCtrl.OpenFile(tempFileName, ExcelReportFormat.e2003Xml, ExcelReportVarInsertMode.Row);
            sheetNo = 1;
            outputConut = 0;
            foreach (FabricateDuctCommonCommand.FabricateDuctExportValueSortKey key in dic.Keys)
            {
                YFabricateDuctCreateList.ExportRowItemList itemList;
                int rr;
                List<FabricateDuctCommonCommand.FabricateDuctExportValue> list;

                // Input values go into the "***"+item cells on every group's sheet.
                report.SelectSheet(sheetName);
                foreach (string inputKey in this.inputData.Keys)
                {
                    report.SetString("***" + inputKey, this.inputData[inputKey]);
                }

                list = dic[key];
                foreach (string headerKeyword in this.headerKeywordList)
                {
                    Point hpos;
                    string o;
                    hpos = report.GetCellPos(headerKeyword);
                    // Header values are taken from the group's first record. All records in a
                    // group share them, because the group key was built from those same values.
                    o = this.GetExportValue(headerKeyword, list[0]);
                    report.SetValue(hpos.X, hpos.Y, o);
                }

                itemList = new YFabricateDuctCreateList.ExportRowItemList();
                // Other modes keep the empty list, which produces a sheet with only the header.
                switch (this.ExportMode)
                {
                    case FabricateDuctCommonCommand.ExportModes.StraightList:
                        itemList = this.GetExportRowItemList_StraightList(this.keywordList, list);
                        break;
                    case FabricateDuctCommonCommand.ExportModes.FlangeList:
                        itemList = this.GetExportRowItemList_FlangeList(this.keywordList, list);
                        break;
                }
                YFabricateDuctCreateList.ExportRowItemList itemList2;
                // itemList keeps every row, duplicates included, for the quantity count; itemList2
                // is the deduplicated, sorted list that actually gets written.
                itemList2 = this.GetExportRowItemList(itemList);
                // The count of written rows includes any inserted blank spacer row.
                outputConut += itemList2.Count;

                int col;
                int r;
                int row;
                int row2;
                Point cpos;
                Point rpos;
                // The Start and End rows are read once per group, before writing begins.
                cpos = report.GetCellPos(YFabricateDuctCreateList.StartCellName);
                row = cpos.Y;
                rpos = report.GetCellPos(YFabricateDuctCreateList.EndCellName);
                row2 = rpos.Y;
                r = row;
                rr = 1;
                foreach (YFabricateDuctCreateList.ExportRowItem item in itemList2)
                {
                    // row2 is not updated after an insert, so once r reaches row2 - 1 every
                    // further item inserts a row, with RowCopy called on r + 1 and r. For example,
                    // with Start at row 10 and End at row 13, items at rows 10 and 11 use the
                    // template rows, and row 12 onward are inserted.
                    if (r >= row2 - 1)        //追加する行と、ループ中の下側の行が重なる場合があるため、ここで1行を減ずる判定をする。
                    {
                        report.RowInsert(r);
                        report.RowCopy(r + 1, r);
                    }

                    // A blank spacer row advances r but not rr, so numbering continues unbroken
                    // after the gap.
                    if (!item.IsEmptyRow)
                    {
                        foreach (string keyword in this.keywordList)
                        {
                            string s;
                            if (keyword == "**番号")
                            {
                                s = rr.ToString();
                            }
                            else if (keyword == "**数量")
                            {
                                // Quantity counts equal rows in the undeduplicated itemList. For
                                // example, two ducts with identical values give one row showing 2.
                                s = itemList.GetItemCount(item).ToString();
                            }
                            else
                            {
                                // Every row keyword is present here, because the row builders were
                                // given this same keywordList.
                                s = item.ExportValues[keyword];
                            }
                            Point pos;
                            pos = report.GetCellPos(keyword);
                            col = pos.X;
                            report.SetValue(col, r, s);
                        }
                        rr++;
                    }
                    r++;
                }

                // Each group's sheet is renamed with a two-digit number, for example 直管リスト(01),
                // then 直管リスト(02) for the next group.
                report.SetSheetName(sheetName + "(" + sheetNo.ToString("00") + ")");
                sheetNo++;
                report.CloseSheet();
            }

            // When no rows were written across all groups, the report is still returned, so an
            // empty file gets saved along with the error message.
            if (outputConut == 0)
            {
                ValleLia.Application.Message.Error("出力する項目が存在しません。空のファイルを出力しました。");
            }

            GC.KeepAlive(this);
            return report;
        }
        #endregion

        #region CreateCSVメソッド
        /// <summary>
        /// CSVを作成する
        /// </summary>
        /// <param name="exportFilePath">出力先のファイルパス</param>
        /// <returns>true:成功、false:失敗</returns>
        private bool CreateCSV(string exportFilePath)
        {
            // An empty path, as left by OnStart when no save dialog ran, gives false.
            if (string.IsNullOrEmpty(exportFilePath))
            {
                GC.KeepAlive(this);
                return false;
            }

            try
            {
                List<string> allKeywordList;
                allKeywordList = new List<string>();
                // The CSV columns are the input item names, then the header keywords, then the row
                // keywords.
                allKeywordList.AddRange(this.headerKeywordList);
                allKeywordList.AddRange(this.keywordList);

            { // CSVドキュメント作成
                ValleLia.Tools.CSVDocument csvDoc;
                string i;
                YFabricateDuctCreateList.ExportRowItemList itemList;
                YFabricateDuctCreateList.ExportRowItemList outputItemList;
                List<string> colDataList;
                int cnt;
                List<FabricateDuctCommonCommand.FabricateDuctExportValue> list;

                // 各ファイルの出力
                List<string> inputList;
                inputList = new List<string>();
                foreach (string str in this.inputData.Keys)
                {
                    inputList.Add(str);
                }
                foreach (string str in allKeywordList)
                {
                    // Keyword headings drop their first two characters, the leading "**"; for
                    // example, "**番号" becomes "番号".
                    inputList.Add(str.Substring(2));
                }
                csvDoc = new ValleLia.Tools.CSVDocument();
                csvDoc.AddLine(inputList);

                // 出力対象エンティティの選択
                list = new List<FabricateDuctCommonCommand.FabricateDuctExportValue>();
                // All records go into one list. Unlike the Excel output, the CSV is not split into
                // header groups, and header values are repeated as columns on every row.
                foreach (FabricateDuctCommonCommand.FabricateDuctExportValue item in this.xmlList)
                {
                    list.Add(item);
                }

                itemList = new YFabricateDuctCreateList.ExportRowItemList();
                switch (this.ExportMode)
                {
                    case FabricateDuctCommonCommand.ExportModes.StraightList:
                        // Rows are built with both header and row keywords, so equality and
                        // quantity here also take header values into account.
                        itemList = this.GetExportRowItemList_StraightList(allKeywordList, list);
                        break;
                    case FabricateDuctCommonCommand.ExportModes.FlangeList:
                        itemList = this.GetExportRowItemList_FlangeList(allKeywordList, list);
                        break;
                }
                outputItemList = this.GetExportRowItemList(itemList);

                cnt = 1;
                // Numbering and quantity work as in CreateExcel. A blank spacer row becomes an
                // empty CSV line, and input values are repeated on every data row.
                foreach (YFabricateDuctCreateList.ExportRowItem item in outputItemList)
                {
                    colDataList = new List<string>();
                    if (!item.IsEmptyRow)
                    {
                        foreach (string str in this.inputData.Keys)
                        {
                            colDataList.Add(this.inputData[str]);
                        }
                        foreach (string str in allKeywordList)
                        {
                            i = null;
                            if (str == "**番号")
                            {
                                i = cnt.ToString();
                            }
                            else if (str == "**数量")
                            {
                                i = itemList.GetItemCount(item).ToString();
                            }
                            else
                            {
                                i = item.ExportValues[str];
                            }
                            colDataList.Add(i);
                        }
                        cnt++;
                    }
                    csvDoc.AddLine(colDataList);
                }

                // Saved with the character encoding chosen in the dialog.
                csvDoc.Save(exportFilePath, this.dlg.CharacterCodeForCSV);
            }

                return true;
            }
            catch (System.Exception)
            {
                // Any exception while building or saving becomes false, which OnStart reports as a
                // CSV save failure.
                return false;
            }
        }
        #endregion

        #region GetCommandNameメソッド
        /// <summary>
        /// 出力モードからそれに対応する名称を取り出す
        /// </summary>
        /// <returns>出力モードの名称</returns>
        private string GetCommandName()
        {
            // The title used in message boxes; modes other than the two lists give an empty text.
            string targetPv;
            targetPv = "";
            switch (this.ExportMode)
            {
                case FabricateDuctCommonCommand.ExportModes.StraightList:
                    targetPv = "直管リスト";
                    break;
                case FabricateDuctCommonCommand.ExportModes.FlangeList:
                    targetPv = "フランジ・補強・平鉄リスト";
                    break;
            }
            return targetPv;
        }
        #endregion

        #region GetTemplateSheetNameメソッド
        private string GetTemplateSheetName()
        {
            // For the flange list the sheet name differs from the command name.
            string ret;
            ret = "";
            switch (this.ExportMode)
            {
                case FabricateDuctCommonCommand.ExportModes.StraightList:
                    ret = "直管リスト";
                    break;
                case FabricateDuctCommonCommand.ExportModes.FlangeList:
                    ret = "リスト";
                    break;
            }
            return ret;
        }
        #endregion

        #region SortEntitiesByKeywordListメソッド
        private Dictionary<FabricateDuctCommonCommand.FabricateDuctExportValueSortKey, List<FabricateDuctCommonCommand.FabricateDuctExportValue>> SortEntitiesByKeywordList(List<FabricateDuctCommonCommand.FabricateDuctExportValue> fabricateDuctExportValueList, List<string> keywordList)
        {
            var dic = new Dictionary<FabricateDuctCommonCommand.FabricateDuctExportValueSortKey, List<FabricateDuctCommonCommand.FabricateDuctExportValue>>();

            // With no header keywords there is a single group holding every record under an empty
            // key.
            if (keywordList.Count == 0)
            {
                var key = new FabricateDuctCommonCommand.FabricateDuctExportValueSortKey();
                dic[key] = new List<FabricateDuctCommonCommand.FabricateDuctExportValue>();
                dic[key].AddRange(fabricateDuctExportValueList);
            }
            else
            {
                foreach (FabricateDuctCommonCommand.FabricateDuctExportValue value in fabricateDuctExportValueList)
                {
                    // Each record's key holds its header values in header keyword order. Records
                    // whose keys compare equal under the key type share a list, and each list
                    // keeps the records in input order.
                    var key = new FabricateDuctCommonCommand.FabricateDuctExportValueSortKey();

                    foreach (string keyword in keywordList)
                    {
                        key.Add(this.GetExportValue(keyword, value));
                    }

                    if (!dic.ContainsKey(key))
                    {
                        dic[key] = new List<FabricateDuctCommonCommand.FabricateDuctExportValue>();
                    }

                    dic[key].Add(value);
                }
            }

            GC.KeepAlive(this);
            return dic;
        }
        #endregion

        #region GetExportValueメソッド
        private string GetExportValue(string keyword, FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            return GetExportValue(keyword, fabricateDuctExportValue, null);
        }

        /// <summary>
        /// The text of one template keyword for one record. A "**[field][owner]" keyword (a trailing
        /// number allowed) is read from the record's properties, which the XML holds under the name
        /// without the number. On a steel row the kind, steel size and flange size keywords describe
        /// that steel item. Anything else gives an empty text.
        /// </summary>
        private string GetExportValue(string keyword, FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue, YFabricateDuctCreateList.ExportSteelItem exportSteelItem)
        {
            // The steel keywords apply only when a steel item is given. Other keywords, and every
            // keyword on a straight-list row, go to the property lookup below.
            if (exportSteelItem != null)
            {
                switch (keyword)
                {
                    case YLanguageText.YFabricateDuctCreateList.Keyword21:
                        switch (exportSteelItem.ItemType)
                        {
                            case YFabricateDuctCreateList.ExportSteelItem.ItemTypes.Flange: return "フランジ";
                            case YFabricateDuctCreateList.ExportSteelItem.ItemTypes.Horizontal: return "横補強";
                            case YFabricateDuctCreateList.ExportSteelItem.ItemTypes.Vertical: return "縦補強";
                            // Any kind other than the first three, which here is FlatIron, gives
                            // 平鉄.
                            default: return "平鉄";
                        }
                    case YLanguageText.YFabricateDuctCreateList.Keyword22:
                        return exportSteelItem.GetSteelSize();
                    case YLanguageText.YFabricateDuctCreateList.Keyword23:
                        return exportSteelItem.SizeW.ToString() + "×" + exportSteelItem.SizeH.ToString();
                }
            }

            string[] names = null;
            string key = keyword;
            // The pattern is built anew on every call. When it matches, the trailing number is
            // left out of the lookup key.
            if (this.TryGetPropertyNameFormat(new System.Text.RegularExpressions.Regex(PropertyKeyPattern), keyword, ref names))
            {
                key = "**[" + names[1] + "][" + names[2] + "]";
            }
            string value;
            // A missing property gives an empty text.
            return fabricateDuctExportValue.Properties.TryGetValue(key, out value) ? value : "";
        }
        #endregion

        #region GetFacilityEntityメソッド
        private FacilityEntity GetFacilityEntity(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            uint id;
            FacilityEntity facilityEntity;

            // "要素ID" from the record's systematic values is parsed as the entity id. A lookup that
            // finds nothing, or finds a non-facility entity, gives null.
            id = StringConvert.ToUInt32(fabricateDuctExportValue.Systematics["要素ID"]);
            facilityEntity = this.FindEntity(id) as FacilityEntity;

            GC.KeepAlive(this);
            return facilityEntity;
        }
        #endregion

        #region IsMaxLengthDataメソッド
        private bool IsMaxLengthData(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            FacilityEntity facilityEntity;
            facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue);
            if (facilityEntity == null)
            {
                return false;
            }
            bool ret;
            // Records without a matching facility entity count as not max length.
            ret = YFabricateDuctFPCExport.IsMaxLength(facilityEntity);

            GC.KeepAlive(this);
            return ret;
        }
        #endregion

        #region IsLowPressureメソッド
        private static bool IsLowPressure(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            ValleLia.Tools.ValueList valueList = ValleLia.Application.ValueLists["FabricateDuctMethodTargetPressures"];
            // A record is low pressure when its "仕様" method value equals the second entry (index
            // 1) of the value list; a missing list gives false.
            return valueList != null && fabricateDuctExportValue.Methods["仕様"].Value == valueList.get_NameOfIndex(1);
        }
        #endregion

        #region GetExportRowItemList_StraightListメソッド
        private YFabricateDuctCreateList.ExportRowItemList GetExportRowItemList_StraightList(List<string> keywordList, List<FabricateDuctCommonCommand.FabricateDuctExportValue> fabricateDuctExportValueList)
        {
            YFabricateDuctCreateList.ExportRowItemList rowItemList = new YFabricateDuctCreateList.ExportRowItemList();
            foreach (FabricateDuctCommonCommand.FabricateDuctExportValue item in fabricateDuctExportValueList)
            {
                bool isMaxLength;
                Dictionary<string, string> keywordValues;
                YFabricateDuctCreateList.ExportRowItem rowItem;

                // Each record gives exactly one row. The flag comes from the entity, so a record
                // whose entity is missing becomes a non-max row.
                isMaxLength = this.IsMaxLengthData(item);

                keywordValues = new Dictionary<string, string>();
                foreach (string keyword in keywordList)
                {
                    keywordValues[keyword] = this.GetExportValue(keyword, item);
                }

                rowItem = new YFabricateDuctCreateList.ExportRowItem(isMaxLength, keywordValues);

                rowItemList.Add(rowItem);
            }

            GC.KeepAlive(this);
            return rowItemList;
        }
        #endregion

        #region GetExportRowItemList_FlangeListメソッド
        private YFabricateDuctCreateList.ExportRowItemList GetExportRowItemList_FlangeList(List<string> keywordList, List<FabricateDuctCommonCommand.FabricateDuctExportValue> fabricateDuctExportValueList)
        {
            YFabricateDuctCreateList.ExportRowItemList rowItemList = new YFabricateDuctCreateList.ExportRowItemList();

            foreach (FabricateDuctCommonCommand.FabricateDuctExportValue value in fabricateDuctExportValueList)
            {
                YFabricateDuctCreateList.ExportSteelItemList itemList;
                // Gives one row per steel piece; a record with no pieces adds no row.
                // Reinforcement pieces repeated pieceCount times produce repeated equal rows,
                // which GetItemCount later counts.
                itemList = this.GetExportSteelItemList(value);
                foreach (YFabricateDuctCreateList.ExportSteelItem item in itemList)
                {
                    Dictionary<string, string> keywordValues;
                    keywordValues = new Dictionary<string, string>();
                    foreach (string keyword in keywordList)
                    {
                        keywordValues[keyword] = this.GetExportValue(keyword, value, item);
                    }

                    YFabricateDuctCreateList.ExportRowItem rowItem;
                    rowItem = new YFabricateDuctCreateList.ExportRowItem(keywordValues);
                    rowItemList.Add(rowItem);
                }
            }

            GC.KeepAlive(this);
            return rowItemList;
        }
        #endregion

        #region GetExportRowItemListメソッド
        private YFabricateDuctCreateList.ExportRowItemList GetExportRowItemList(YFabricateDuctCreateList.ExportRowItemList rowItemList)
        {
            YFabricateDuctCreateList.ExportRowItemList list;
            list = new YFabricateDuctCreateList.ExportRowItemList();
            foreach (YFabricateDuctCreateList.ExportRowItem item in rowItemList)
            {
                // Keeps the first of each set of equal rows under ExportRowItem.Equals; the cost
                // grows with the square of the row count.
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }

            YFabricateDuctCreateList.ExportRowItemComparer comparer;
            comparer = new YFabricateDuctCreateList.ExportRowItemComparer();
            comparer.IsSortMaxLength = false;
            // The max-length sort is used only for the straight list, and only when the dialog
            // asks for non-max lengths later. The system sort follows the dialog in both modes.
            if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList && this.dlg.OutputNotMaxLengthLater)
            {
                comparer.IsSortMaxLength = true;
            }
            comparer.IsSortSystem = this.dlg.OutputSystemOrder;

            list.Sort(comparer);

            //Maxの長さではない行がその前にある行と繋がらないように空行をいれる
            if (this.ExportMode == FabricateDuctCommonCommand.ExportModes.StraightList && this.dlg.OutputNotMaxLengthLater)
            {
                // Inserts one blank row before the first row after index 0 that is not max length,
                // then stops. For example, a sorted [max, max, non, non] becomes [max, max, blank,
                // non, non].
                int i = 0;
                while (i < list.Count)
                {
                    YFabricateDuctCreateList.ExportRowItem item = list[i];
                    if (i > 0 && !item.IsMaxLength)     //先頭行は除く
                    {
                        YFabricateDuctCreateList.ExportEmptyRowItem emptyItem = new YFabricateDuctCreateList.ExportEmptyRowItem();
                        list.Insert(i, emptyItem);       //空行を挿入
                        break;
                    }
                    i++;
                }
            }

            GC.KeepAlive(this);
            return list;
        }
        #endregion

        #region GetExportSteelItemListメソッド
        /// <summary>
        /// 鋼材のサイズのリストを取得する
        /// </summary>
        /// <param name="fabricateDuctExportValue">直管のエンティティ</param>
        /// <returns>鋼材のサイズリスト</returns>
        private YFabricateDuctCreateList.ExportSteelItemList GetExportSteelItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            YFabricateDuctCreateList.ExportSteelItemList itemList = new YFabricateDuctCreateList.ExportSteelItemList();

            // Pieces are collected in a fixed order: flanges, horizontal reinforcement, vertical
            // reinforcement, flat iron.
            YFabricateDuctCreateList.ExportSteelItemList flangeItemList;
            flangeItemList = this.GetExportFlangeItemList(fabricateDuctExportValue);
            itemList.AddRange(flangeItemList);

            YFabricateDuctCreateList.ExportSteelItemList horizontalItemList;
            horizontalItemList = this.GetExportHorizontalItemList(fabricateDuctExportValue);
            itemList.AddRange(horizontalItemList);

            YFabricateDuctCreateList.ExportSteelItemList verticalItemList;
            verticalItemList = this.GetExportVerticalItemList(fabricateDuctExportValue);
            itemList.AddRange(verticalItemList);

            YFabricateDuctCreateList.ExportSteelItemList flatIronItemList;
            flatIronItemList = this.GetExportFlatIronItemList(fabricateDuctExportValue);
            itemList.AddRange(flatIronItemList);

            GC.KeepAlive(this);
            return itemList;
        }
        #endregion

        #region GetExportFlangeItemList : 鋼材フランジのサイズのリストを取得する

        private YFabricateDuctCreateList.ExportSteelItemList GetExportFlangeItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            YFabricateDuctCreateList.ExportSteelItemList steelItemList = new YFabricateDuctCreateList.ExportSteelItemList();

            FacilityEntity facilityEntity;
            if ((facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue)) == null)
            {
                return steelItemList;
            }

            // Entities without a flange type property give no flanges.
            if (!facilityEntity.EnablePropertyFlangeType)
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            Dictionary<short, string> dic;
            dic = facilityEntity.GetFabricateDuctMethodValues();
            foreach (short key in dic.Keys)
            {
                string s;
                s = dic[key];
                // Only ports whose fabrication method is one of the three angle methods get a
                // flange piece.
                if (s == "アングル工法" || s == "アングル(内)工法" || s == "アングル(実管内)工法")
                {
                    ChainedItem chainedItem = facilityEntity.GetChainedItem(key);
                    YFabricateDuctCreateList.ExportSteelItem steelItem = new ExportSteelItem();
                    // When the chained item reports a size swap, W and H are taken crosswise from
                    // its size.
                    if (chainedItem.IsSizeSwap())
                    {
                        steelItem.SizeW = chainedItem.Size.H;
                    }
                    else
                    {
                        steelItem.SizeW = chainedItem.Size.W;
                    }
                    if (chainedItem.IsSizeSwap())
                    {
                        steelItem.SizeH = chainedItem.Size.W;
                    }
                    else
                    {
                        steelItem.SizeH = chainedItem.Size.H;
                    }

                    // The larger side, passed through Calc.RoundUp with 0 digits and cast to int,
                    // selects the flange section sizes written into the ref fields.
                    FacilityEntity.GetFlangeSizeByRectDuct2((int)ValleLia.Math.Calc.RoundUp(steelItem.GetMaxSize(), 0), ref steelItem.SteelSizeW, ref steelItem.SteelSizeH, ref steelItem.SteelSizeT);

                    steelItem.ItemType = ExportSteelItem.ItemTypes.Flange;
                    steelItem.PortNo = key;
                    steelItemList.Add(steelItem);
                }
            }

            GC.KeepAlive(this);
            return steelItemList;
        }
        #endregion

        #region GetExportHorizontalItemList : 鋼材横補強のサイズのリストを取得する

        private YFabricateDuctCreateList.ExportSteelItemList GetExportHorizontalItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            YFabricateDuctCreateList.ExportSteelItemList steelItemList = new YFabricateDuctCreateList.ExportSteelItemList();

            FacilityEntity facilityEntity;
            if ((facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue)) == null)
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            // Reinforcement is listed only for entities of type "Facility.Duct.Duct".
            if (facilityEntity.EntityType != "Facility.Duct.Duct")
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            ValleLia.Tools.ValueList valueList = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
            // Skipped when the record's 横補強 method value equals the first entry (index 0) of the
            // "BooleanFewOrNo2" list; a missing list does not skip.
            if (valueList != null && fabricateDuctExportValue.Methods["横補強"].Value == valueList.get_NameOfIndex(0))
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            YFabricateDuctCreateList.ExportSteelItem steelItem = new YFabricateDuctCreateList.ExportSteelItem();
            steelItem.ItemType = ExportSteelItem.ItemTypes.Horizontal;
            // The size comes from the record's W and H parameters, not from a chained item.
            steelItem.SizeW = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["W"]);
            steelItem.SizeH = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H"]);
            int size = (int)ValleLia.Math.Calc.RoundUp(steelItem.GetMaxSize(), 0);
            bool isLowPressure = YFabricateDuctCreateList.IsLowPressure(fabricateDuctExportValue);

            int pieceCount = 0;
            // The lookup takes the low-pressure flag and the rounded larger side, and sets the
            // section sizes and the piece count.
            FacilityEntity.GetReinforcingHorizontalByRectDuct(isLowPressure, size, ref steelItem.SteelSizeW, ref steelItem.SteelSizeH, ref steelItem.SteelSizeT, ref pieceCount);
            // The same instance is added pieceCount times, once per reinforcement piece. A pieceCount of 0 adds
            // nothing.
            for (int i = 0; i < pieceCount; i++) { steelItemList.Add(steelItem); }

            GC.KeepAlive(this);
            return steelItemList;
        }
        #endregion

        #region GetExportVerticalItemList : 鋼材縦補強のサイズのリストを取得する

        private YFabricateDuctCreateList.ExportSteelItemList GetExportVerticalItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            YFabricateDuctCreateList.ExportSteelItemList steelItemList = new YFabricateDuctCreateList.ExportSteelItemList();

            FacilityEntity facilityEntity;
            if ((facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue)) == null)
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            if (facilityEntity.EntityType != "Facility.Duct.Duct")
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            ValleLia.Tools.ValueList valueList = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
            // Skipped when the record's 縦補強 method value equals the first entry of the same list,
            // just as for horizontal reinforcement.
            if (valueList != null && fabricateDuctExportValue.Methods["縦補強"].Value == valueList.get_NameOfIndex(0))
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            YFabricateDuctCreateList.ExportSteelItem steelItem = new YFabricateDuctCreateList.ExportSteelItem();
            steelItem.ItemType = ExportSteelItem.ItemTypes.Vertical;
            steelItem.SizeW = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["W"]);
            steelItem.SizeH = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H"]);
            steelItem.SizeL = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["L"]);
            int size = (int)ValleLia.Math.Calc.RoundUp(steelItem.GetMaxSize(), 0);

            int pieceCount = 0;
            // The same kind of lookup as for horizontal reinforcement, but without the pressure
            // flag; each of the pieceCount entries is the same instance.
            FacilityEntity.GetReinforcingVerticalByRectDuct(size, ref steelItem.SteelSizeW, ref steelItem.SteelSizeH, ref steelItem.SteelSizeT, ref pieceCount);
            for (int i = 0; i < pieceCount; i++) { steelItemList.Add(steelItem); }

            GC.KeepAlive(this);
            return steelItemList;
        }
        #endregion

        #region GetExportFlatIronItemList : 鋼材平鉄のサイズのリストを取得する

        private YFabricateDuctCreateList.ExportSteelItemList GetExportFlatIronItemList(FabricateDuctCommonCommand.FabricateDuctExportValue fabricateDuctExportValue)
        {
            YFabricateDuctCreateList.ExportSteelItemList steelItemList = new YFabricateDuctCreateList.ExportSteelItemList();

            FacilityEntity facilityEntity;
            if ((facilityEntity = this.GetFacilityEntity(fabricateDuctExportValue)) == null)
            {
                return steelItemList;
            }

            // Flat iron is listed only for entities with a flange edge or a woven-wire edge.
            if (!(facilityEntity.IsEdgeFlange() || facilityEntity.IsEdgeWovenWire()))
            {
                GC.KeepAlive(this);
                return steelItemList;
            }

            Dictionary<short, string> dic;
            dic = facilityEntity.GetFabricateDuctMethodValues();
            foreach (short key in dic.Keys)
            {
                string s;
                s = dic[key];
                if (s == "アングル工法" || s == "アングル(内)工法" || s == "アングル(実管内)工法")
                {
                    // A port must also have a node; otherwise it is skipped even when it uses an
                    // angle method.
                    if (facilityEntity.GetPortNode(key) != null)
                    {
                        ChainedItem chainedItem = facilityEntity.GetChainedItem(key);
                        YFabricateDuctCreateList.ExportSteelItem steelItem = new ExportSteelItem();
                        if(chainedItem.IsSizeSwap())
                        {
                            steelItem.SizeW = chainedItem.Size.H;
                        }
                        else
                        {
                            steelItem.SizeW = chainedItem.Size.W;
                        }
                        if (chainedItem.IsSizeSwap())
                        {
                            steelItem.SizeH = chainedItem.Size.W;
                        }
                        else
                        {
                            steelItem.SizeH = chainedItem.Size.H;
                        }

                        // Uses the flange size lookup; the FlatIron type below makes GetSteelSize
                        // print only width and thickness.
                        FacilityEntity.GetFlangeSizeByRectDuct2((int)ValleLia.Math.Calc.RoundUp(steelItem.GetMaxSize(), 0), ref steelItem.SteelSizeW, ref steelItem.SteelSizeH, ref steelItem.SteelSizeT);

                        steelItem.ItemType = ExportSteelItem.ItemTypes.FlatIron;
                        steelItem.PortNo = key;
                        steelItemList.Add(steelItem);
                    }
                }
            }

            GC.KeepAlive(this);
            return steelItemList;
        }
        #endregion

        #endregion
    }
}
