using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

using b = ValleLia.Entities.Facility;
using f = ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Drawing {

    /// <summary>
    /// データクラス
    /// </summary>
    public partial class DrawingSet {
        /// <summary>
        /// 描画での有効サイズ(w)
        /// </summary>
        public double areaWith;
        /// <summary>
        /// 描画での有効サイズ(h)
        /// </summary>
        public double areaHeight;
        // 開始列
        public int sCol;
        // 開始行
        public int sRow;
        // 終了列
        public int eCol;
        // 終了行
        public int eRow;
        /// <summary>
        /// 1配管当たりの線の長さ
        /// </summary>
        public double lenRoute;

        /// <summary>
        /// フォント表示ポイント数
        /// </summary>
        public int fontPoint;
        /// <summary>
        /// テキスト枠(w)
        /// </summary>
        public double boxWith;
        /// <summary>
        /// テキスト枠(h)
        /// </summary>
        public double boxHeight;
        /// <summary>
        /// テキスト枠(w)2 サヤ管、延長表示用
        /// </summary>
        public double boxWith2;
        /// <summary>
        /// テキスト枠(h)2 サヤ管、延長表示用
        /// </summary>
        public double boxHeight2;
        /// <summary>
        /// テキスト枠(w)3 サヤ管数字表示用
        /// </summary>
        public double boxWith3;
        /// <summary>
        /// テキスト枠(h)3 サヤ管数字表示用
        /// </summary>
        public double boxHeight3;
        /// <summary>
        /// テキスト枠間隔(付属品)
        /// </summary>
        public double boxSpace;
        /// <summary>
        /// Scale applied to a route line weight before it shifts labels away from the line. Every
        /// use has the form ptRate * width * 0.5, and the constructor sets 0.3528, so a route width
        /// of 2 moves a label by 0.3528 * 2 * 0.5 = 0.3528 drawing units.
        /// </summary>
        public double ptRate;
        /// <summary>
        /// 管継手テキスト枠(w)
        /// </summary>
        public double jointWidth;

        /// <summary>
        /// ヘッダー名テキスト枠(w)
        /// </summary>
        public double headerNameWidth;

        /// <summary>
        /// ヘッダーでの管本数
        /// </summary>
        public int headerCount;
        /// <summary>
        /// ヘッダー管径
        /// </summary>
        public double headerSize;
        /// <summary>
        /// Counts branch points that DrawElbow and the per-port loop of DrawHeader add to
        /// branchPList. The points DrawHeader adds while walking the through-port chain (the w4
        /// loop) are appended without changing this count, so it can be smaller than
        /// branchPList.Count.
        /// </summary>
        public int headeredacnt = 0;
        public int firstedacnt = 0;

        /// <summary>
        /// Report control that receives every shape and string in this class. Each drawing helper
        /// sets style, colour and weight on the cell (sCol, sRow), draws, and then calls Init on
        /// the same cell. The constructor sets this to null, so it has to be assigned before any
        /// Draw method or SetDispCoverData runs.
        /// </summary>
        public ExcelReportCtrl excel;

        /// <summary>
        /// Attributes keyed by the numeric entity ID. GetOneLineLength reads and updates them, and
        /// DrawCoverData reads them only when headerMode is false. A missing key throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        public Dictionary<uint, ValleLia.Entities.Facility.EdaAttribute> edaAttrDic;
        /// <summary>
        /// Attributes keyed by text. The key is the entity ID in decimal for the entity itself, or
        /// "ID-port" for one port of a header, for example "123-2" for port 2. DrawInRoute adds a
        /// new entry for a reducer whose ID is not yet present, and DrawHeader later looks that
        /// entry up to orient the reducer symbol.
        /// </summary>
        public Dictionary<string, ValleLia.Entities.Facility.EdaAttribute> edaAttrDicH;

        /// <summary>
        /// Line-type table with three parallel lists: the code at index i in strcodelist pairs with
        /// linestylelist[i] and widthlist[i]. InitRoutewidth appends all three together so the
        /// indexes stay aligned, and GetRouteWidth relies on that alignment.
        /// </summary>
        public List<string> strcodelist;
        public List<ExcelReportCtrl.LineStyle> linestylelist;
        public List<double> widthlist;
        /// <summary>
        /// Fallback style and width that GetRouteWidth returns when a code has no entry in the
        /// table: Solid and 1.0 as set by the constructor.
        /// </summary>
        public ExcelReportCtrl.LineStyle defaultlinestyle;
        public double defaultwidth;

        /// <summary>
        /// 付属品の名称変換テーブル
        /// </summary>
        public ExchangeNameSettings exNameSettings;
        /// <summary>
        /// サヤ管設定
        /// </summary>
        public SayaPipeSettings sayaSettings;

        /// <summary>
        /// Branch positions collected during the firstFlg pass. GetOneLineLength indexes this list
        /// directly with an EDA id, so entries must be added in the same order those ids are
        /// numbered.
        /// </summary>
        public List<BranchPoint> branchPList = new List<BranchPoint>();

        /// <summary>
        /// Listup used for hFindEntity and GetTopEntity lookups. The constructor does not set it;
        /// only polyPipeListup is filled from the constructor argument.
        /// </summary>
        public PolyPipeListup pplistup;

        /// <summary>
        /// Cover tally built by GetCoverData. Each row has five strings: [0] cover name, [1]
        /// display text (length, or parts name, or parts name with length), [2] legend number
        /// (empty until SetDispCoverData fills it), [3] count as text, [4] the CoverAreaType name.
        /// A name plus text pair identifies a row, so a repeat only raises the count.
        /// </summary>
        public List<string[]> coverdatalist = new List<string[]>();
        /// <summary>
        /// Joint numbers keyed by parts FullID, set through the JointNumbers property. It may stay
        /// null; DrawJointNumber and SetDispCoverData both treat null as having no joints.
        /// </summary>
        public Dictionary<string, JointNumberData> jointNumbers;
        /// <summary>
        /// Listup passed to the constructor. GetNotch uses it to resolve entities, and
        /// SetDispCoverData asks it whether header mode applies.
        /// </summary>
        public PolyPipeListup polyPipeListup;


        /// <summary>
        /// Spacing between cover markers placed along a pipe and between markers drawn outside the
        /// area. It also sets the crowding threshold: with n covers a pipe shorter than n * 6.5 +
        /// 13 is treated as too short. For example, 3 covers need 32.5 units.
        /// </summary>
        private const double CoverPipeDistance = 6.5;
        /// <summary>
        /// Number of cover groups already drawn outside the area, kept separately for horizontal
        /// and vertical pipes. DrawCoverDataOutside offsets each new group by 13 units per earlier
        /// group. The counters are never reset within an instance.
        /// </summary>
        private int outsideCoverCountH = 0;
        private int outsideCoverCountV = 0;

        /// <summary>
        /// Zeroes all layout metrics, sets ptRate and the default line style and width, creates
        /// empty line-type lists, and loads the line types from settings. The excel control,
        /// dictionaries and settings objects are left null for the caller to assign.
        /// </summary>
        public DrawingSet(PolyPipeListup polyPipeListup) {
            this.polyPipeListup = polyPipeListup;
            areaWith = 0;
            areaHeight = 0;
            sCol = 0;
            sRow = 0;
            eCol = 0;
            eRow = 0;
            lenRoute = 0;
            fontPoint = 0;
            boxWith = 0;
            boxHeight = 0;
            boxWith2 = 0;
            boxHeight2 = 0;
            boxWith3 = 0;
            boxHeight3 = 0;
            boxSpace = 0;
            ptRate = 0.3528;
            jointWidth = 0;
            headerNameWidth = 0;
            headerCount = 0;
            headerSize = 0;
            strcodelist = new List<string>();
            linestylelist = new List<ExcelReportCtrl.LineStyle>();
            widthlist = new List<double>();
            defaultlinestyle = ExcelReportCtrl.LineStyle.Solid;
            defaultwidth = 1.0;

            excel = null;

            edaAttrDic = null;
            edaAttrDicH = null;

            exNameSettings = null;
            sayaSettings = null;
            // Fills the three line-type lists from application settings. It runs here once, so the
            // lists hold exactly the configured entries when construction ends.
            InitRoutewidth();
        }

        /// <summary>
        /// Write-only setter for jointNumbers. Assigning null is allowed and is treated later as
        /// having no joint numbers.
        /// </summary>
        public Dictionary<string, JointNumberData> JointNumbers {
            set {
                jointNumbers = value;
            }
        }

        /// <summary>
        /// Reads the number of configured line types, then reads code, style and width for each
        /// index by appending the index to the key. For example, index 0 reads
        /// "...PolyPipeLineType.code0", "...style0" and "...width0". Calling it again appends a
        /// second copy of every entry; lookups still return the first match.
        /// </summary>
        public void InitRoutewidth() {
            string key = "";
            string val = "";
            string style;
            double width;
            string settingname = "StaticSettings.Drawing.PolyPipeLineTypeCount";
            // With no count setting the default is 0, so the loop does not run and every code
            // falls back to the default style and width.
            int cnt = ValleLia.Application.Settings.GetInt32(settingname, 0);

            for (int i = 0; i < cnt; i++) {
                settingname = "StaticSettings.Drawing.PolyPipeLineType.code";
                key = "";
                // The default passed here is an empty string, so a missing code entry is stored as
                // "".
                val = ValleLia.Application.Settings.GetString(settingname + i, key);
                settingname = "StaticSettings.Drawing.PolyPipeLineType.style";
                style = "";
                style = ValleLia.Application.Settings.GetString(settingname + i, style);
                settingname = "StaticSettings.Drawing.PolyPipeLineType.width";
                width = ValleLia.Application.Settings.GetDouble(settingname + i, 0);

                this.strcodelist.Add(val);
                // Maps the style text in settings to a line style: 二重線, 破線, 一点鎖線 and 二点鎖線 each map
                // to their own style, and any other value, empty included, becomes Solid.
                if (style == "二重線") {
                    this.linestylelist.Add(ExcelReportCtrl.LineStyle.Valvavan_4);
                } else if (style == "破線") {
                    this.linestylelist.Add(ExcelReportCtrl.LineStyle.Valvavan_1);
                } else if (style == "一点鎖線") {
                    this.linestylelist.Add(ExcelReportCtrl.LineStyle.Valvavan_4_1);
                } else if (style == "二点鎖線") {
                    this.linestylelist.Add(ExcelReportCtrl.LineStyle.Valvavan_4_2);
                } else {
                    this.linestylelist.Add(ExcelReportCtrl.LineStyle.Solid);
                }
                this.widthlist.Add(width);
            }
            // GC.KeepAlive(this) only keeps this instance reachable up to this call and changes no
            // state. The same call closes most methods in this class.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns, through the ref parameters, the style and width configured for a route code. It
        /// starts from the defaults, so a code with no match still gets Solid and 1.0 instead of
        /// whatever the caller passed in.
        /// </summary>
        public void GetRouteWidth(string code, ref ExcelReportCtrl.LineStyle linestyle, ref double width) {
            linestyle = this.defaultlinestyle;
            width = this.defaultwidth;

            int cnt = this.strcodelist.Count;
            if (0 < cnt) {
                // Linear search that stops at the first equal code. For example, with codes ["A",
                // "B"] and widths [1.5, 2.0], code "B" gives linestylelist[1] and width 2.0.
                for (int i = 0; i < cnt; i++) {
                    if (this.strcodelist[i] == code) {
                        linestyle = this.linestylelist[i];
                        width = this.widthlist[i];
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Draws a branch marker centred at (xx, yy) for one of four directions. Two weight-6 black
        /// strokes form a T whose arm reaches 3 units in the given direction. A weight-2 white
        /// outline is then traced 1 unit outside those strokes.
        /// </summary>
        private void DrawBranch(int sCol, int sRow, double xx, double yy,
            b.EdaAttribute.EntityDirection direc) {
            double ox1, ox2, ix1, ix2;
            double oy1, oy2, iy1, iy2;
            switch (direc) {
            case b.EdaAttribute.EntityDirection.Up:
                // Up: the crossbar runs from xx-3 to xx+3 at yy, and the stem runs from yy-3 to
                // yy, toward smaller y.
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);

                ox2 = xx + 3;
                ox1 = xx - 3;
                this.excel.DrawLine(sCol, sRow, ox1, yy, ox2, yy);
                oy1 = yy - 3;
                this.excel.DrawLine(sCol, sRow, xx, oy1, xx, yy);

                // The outline is drawn after the black strokes so that it lies over them. Each
                // segment joins the ±1 offsets (ix1, ix2, iy1, iy2) to the ±3 ends (ox1, ox2, oy1,
                // oy2).
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                iy1 = yy - 1;
                ix1 = xx - 1;
                this.excel.DrawLine(sCol, sRow, ox1, iy1, ix1, iy1);
                this.excel.DrawLine(sCol, sRow, ix1, oy1, ix1, iy1);
                ix2 = xx + 1;
                this.excel.DrawLine(sCol, sRow, ix1, oy1, ix2, oy1);
                this.excel.DrawLine(sCol, sRow, ix2, oy1, ix2, iy1);
                this.excel.DrawLine(sCol, sRow, ix2, iy1, ox2, iy1);
                iy2 = yy + 1;
                this.excel.DrawLine(sCol, sRow, ox2, iy1, ox2, iy2);
                this.excel.DrawLine(sCol, sRow, ox1, iy2, ox2, iy2);
                this.excel.DrawLine(sCol, sRow, ox1, iy1, ox1, iy2);
                // Init on the same cell ends this marker's drawing, as every helper here does
                // after its shapes.
                this.excel.Init(sCol, sRow);
                break;
            case b.EdaAttribute.EntityDirection.Down:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);

                ox2 = xx + 3;
                ox1 = xx - 3;
                this.excel.DrawLine(sCol, sRow, ox1, yy, ox2, yy);
                oy2 = yy + 3;
                this.excel.DrawLine(sCol, sRow, xx, yy, xx, oy2);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                iy1 = yy - 1;
                this.excel.DrawLine(sCol, sRow, ox1, iy1, ox2, iy1);
                iy2 = yy + 1;
                this.excel.DrawLine(sCol, sRow, ox2, iy1, ox2, iy2);
                ix2 = xx + 1;
                this.excel.DrawLine(sCol, sRow, ix2, iy2, ox2, iy2);
                this.excel.DrawLine(sCol, sRow, ix2, iy2, ix2, oy2);
                ix1 = xx - 1;
                this.excel.DrawLine(sCol, sRow, ix1, oy2, ix2, oy2);
                this.excel.DrawLine(sCol, sRow, ix1, iy2, ix1, oy2);
                this.excel.DrawLine(sCol, sRow, ox1, iy2, ix1, iy2);
                this.excel.DrawLine(sCol, sRow, ox1, iy1, ox1, iy2);
                this.excel.Init(sCol, sRow);
                break;
            // Start: a half bar to the left (xx-3 to xx) and a full vertical bar from yy-3 to
            // yy+3. Side mirrors this with the half bar to the right.
            case b.EdaAttribute.EntityDirection.Start:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);

                ox1 = xx - 3;
                this.excel.DrawLine(sCol, sRow, ox1, yy, xx, yy);
                oy2 = yy + 3;
                oy1 = yy - 3;
                this.excel.DrawLine(sCol, sRow, xx, oy1, xx, oy2);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                iy1 = yy - 1;
                ix1 = xx - 1;
                this.excel.DrawLine(sCol, sRow, ox1, iy1, ix1, iy1);
                this.excel.DrawLine(sCol, sRow, ix1, oy1, ix1, iy1);
                ix2 = xx + 1;
                this.excel.DrawLine(sCol, sRow, ix1, oy1, ix2, oy1);
                this.excel.DrawLine(sCol, sRow, ix2, oy1, ix2, oy2);
                this.excel.DrawLine(sCol, sRow, ix1, oy2, ix2, oy2);
                iy2 = yy + 1;
                this.excel.DrawLine(sCol, sRow, ix1, iy2, ix1, oy2);
                this.excel.DrawLine(sCol, sRow, ox1, iy2, ix1, iy2);
                this.excel.DrawLine(sCol, sRow, ox1, iy1, ox1, iy2);
                this.excel.Init(sCol, sRow);
                break;
            case b.EdaAttribute.EntityDirection.Side:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);

                ox2 = xx + 3;
                this.excel.DrawLine(sCol, sRow, xx, yy, ox2, yy);
                oy2 = yy + 3;
                oy1 = yy - 3;
                this.excel.DrawLine(sCol, sRow, xx, oy1, xx, oy2);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                ix2 = xx + 1;
                ix1 = xx - 1;
                this.excel.DrawLine(sCol, sRow, ix1, oy1, ix2, oy1);
                iy1 = yy - 1;
                this.excel.DrawLine(sCol, sRow, ix2, oy1, ix2, iy1);
                this.excel.DrawLine(sCol, sRow, ix2, iy1, ox2, iy1);
                iy2 = yy + 1;
                this.excel.DrawLine(sCol, sRow, ox2, iy1, ox2, iy2);
                this.excel.DrawLine(sCol, sRow, ix2, iy2, ox2, iy2);
                this.excel.DrawLine(sCol, sRow, ix2, iy2, ix2, oy2);
                this.excel.DrawLine(sCol, sRow, ix1, oy2, ix2, oy2);
                this.excel.DrawLine(sCol, sRow, ix1, oy1, ix1, oy2);
                this.excel.Init(sCol, sRow);
                break;
            // Any other direction draws nothing and leaves the cell's line settings unchanged.
            default:
                break;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sort comparer for coverdatalist rows. A row that is null or does not have exactly five
        /// elements sorts before valid rows, and two such rows compare equal. Valid rows compare by
        /// cover type, then by name, then by length. The loop over i only runs these three steps in
        /// order and returns at the first difference.
        /// </summary>
        public static int CompareCoverList(string[] output1, string[] output2) {
            // Handle arguments that are 'null'.
            if (output1 == null || output1.Length != 5) {
                // Only output1 is invalid here, so the result is -1 when output2 is valid and 0
                // when both are invalid.
                if ((output2 != null) && (output2.Length == 5))
                    return -1;  // Sort a 'null' value lower than any other value
                else
                    return 0;   // Two 'null' values are equal
            } else if ((output2 == null) || (output2.Length != 5)) {
                return 1; // Sort a 'non-null' value higher than a 'null' value
            }
            int val;
            double d1, d2;
            for (int i = 0; i < 3; i++) {
                switch (i) {
                // Step 1: when the type strings differ, they are parsed into CoverAreaType and
                // compared by the enum's integer value, so enum order decides which cover kind
                // comes first instead of alphabetical order.
                case 0:
                    // Order by 要素
                    if (output1[4] != output2[4]) {
                        f.CoverArea.CoverAreaType c1 =
                            StringConvert.ToEnum<f.CoverArea.CoverAreaType>(output1[4]);
                        f.CoverArea.CoverAreaType c2 = StringConvert.ToEnum<f.CoverArea.CoverAreaType>(output2[4]);
                        val = ((int)c1).CompareTo((int)c2);
                        if (val != 0) {
                            return val;
                        }
                    }
                    break;
                // Step 2: cover name, compared with string.Compare, which uses the current
                // culture.
                case 1:
                    // Order by サヤ管
                    val = string.Compare(output1[0], output2[0]);
                    if (val != 0) {
                        return val;
                    }
                    break;
                // Step 3: for UBpenet rows, column 1 holds a parts name and is compared as text.
                // For other rows it is parsed as a number, so "25" sorts before "100", the
                // opposite of a plain text comparison.
                case 2:
                    // Order by 長さ
                    if (output1[4] == "UBpenet") {
                        val = string.Compare(output1[1], output2[1]);
                        if (val != 0) {
                            return val;
                        }
                    } else {
                        // A length of "100" against "25" gives d1 = 100 and d2 = 25, so the method
                        // returns 1 and the 25 row comes first.
                        d1 = StringConvert.ToDouble(output1[1]);
                        d2 = StringConvert.ToDouble(output2[1]);
                        if (d1 != d2) {
                            if (d1 < d2) {
                                return -1;
                            } else {
                                return 1;
                            }
                        }
                    }
                    break;
                default:
                    break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Comparer for five-element rows that orders by name (column 0) and then by the numeric
        /// value of column 1. It ignores the type column that CompareCoverList uses. Invalid or
        /// null rows sort first, as in CompareCoverList.
        /// </summary>
        public static int CompareHeaderCoverList(string[] output1, string[] output2) {
            if (output1 == null || output1.Length != 5) {
                if ((output2 != null) && (output2.Length == 5))
                    return -1;
                else
                    return 0;
            } else if ((output2 == null) || (output2.Length != 5)) {
                return 1;
            }
            int val;
            double d1, d2;
            for (int i = 0; i < 2; i++) {
                switch (i) {
                case 0:
                    val = string.Compare(output1[0], output2[0]);
                    if (val != 0) {
                        return val;
                    }
                    break;
                case 1:
                    // Numeric comparison: "5.5" against "12" returns -1, whereas string.Compare
                    // would put "12" first.
                    d1 = StringConvert.ToDouble(output1[1]);
                    d2 = StringConvert.ToDouble(output2[1]);
                    if (d1 != d2) {
                        if (d1 < d2) {
                            return -1;
                        } else {
                            return 1;
                        }
                    }
                    break;
                default:
                    break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Comparer for the three-element rows built in OutHeaderinfo: [0] name, [1] item name, [2]
        /// count. Only the first two columns are compared, so rows that differ only in count
        /// compare equal. That lets the counting pass in OutHeaderinfo find duplicates next to each
        /// other.
        /// </summary>
        public static int CompareHeaderList(string[] output1, string[] output2) {
            // Handle arguments that are 'null'.
            if (output1 == null || output1.Length != 3) {
                if ((output2 != null) && (output2.Length == 3))
                    return -1;  // Sort a 'null' value lower than any other value
                else
                    return 0;   // Two 'null' values are equal
            } else if ((output2 == null) || (output2.Length != 3)) {
                return 1; // Sort a 'non-null' value higher than a 'null' value
            }
            int val;
            // Compares column 0, then column 1, with string.Compare; null sorts before any text,
            // which matters for option rows whose column 0 is never set.
            for (int i = 0; i < 2; i++) {
                val = string.Compare(output1[i], output2[i]);
                if (val != 0) {
                    return val;
                }
            }
            return 0;
        }

        // 一列あたりの線の長さを取得する
        private double GetOneLineLength(List<DbEntity> entities, int edaid) {
            // Returns a drawing length per unit. With edaid >= 0 it divides the vertical room
            // beside branch point edaid among the route entities. With edaid < 0 it divides the
            // usable width by the total LengthRange. It returns 0 when edaAttrDic is null or edaid
            // is past the end of branchPList.
            if (edaAttrDic == null)
                return 0;

            if (0 <= edaid) {
                if (branchPList.Count <= edaid) {
                    GC.KeepAlive(this);
                    return 0;
                }
                double cnt = 0;
                // Counts the entities whose container node moves as a route; only these share the
                // available height.
                foreach (var item in entities) {
                    if ((item as b.FacilityEntity).ContainerNode.Movement.IsRoute())
                        cnt++;
                }
                var branchp = branchPList[edaid];
                var ah = areaHeight;
                double ww;
                var yy = branchp.yy;
                // Room is measured from the branch point to the nearer edge of the area. With
                // areaHeight 200 and yy 150, yy is past the middle, so ww = 200 - 150 = 50.
                if (yy <= ah * 0.5) {
                    var h1 = yy;
                    ww = h1;
                } else {
                    var h1 = ah - yy;
                    ww = h1;
                }

                // Three box heights plus boxSpace are reserved for the labels at the end. With
                // boxHeight 5, boxSpace 4 and 2 routes, (50 - 15 - 4) / 2 = 15.5 units per route.
                var h2 = boxHeight * 3;
                var h3 = boxSpace;
                var hh = (ww - h2 - h3) / cnt;
                var entity = entities[0];
                var eAttr = edaAttrDic[entity.ID];
                // Side effect: the branch point's entity takes the direction of the first entity
                // in the list, so later code reads that direction for the branch.
                edaAttrDic[branchp.entity.ID].EntDirection =
                       eAttr.EntDirection;
                return hh;
            } else {
                // Main-line case: adds up LengthRange for every entity, then spreads the width
                // left after two boxWith margins. With areaWith 300, boxWith 20 and total range
                // 13, (300 - 40) / 13 = 20 units per range.
                double ZeroLineRange = 0;
                foreach (var item in entities) {
                    var eAttr = edaAttrDic[item.ID];
                    ZeroLineRange += eAttr.LengthRange;
                }

                var w2 = boxWith * 2;
                var ww = areaWith - w2;
                var hh = ww / ZeroLineRange;
                return hh;
            }
        }

        // packingが正しくない場合にEDA(下請け図)の正順に並び替える
        private void EdaReverse(ref List<DbEntity> entities) {
            // Moves each entity before the first poly header or header part to the front, which
            // reverses that leading run. For example, [A, B, C, H, ...] becomes [C, B, A, H, ...]:
            // B moves to the front at i = 1, then C at i = 2, and H stops the loop.
            for (int i = 0; i < entities.Count; i++) {
                var entity = entities[i];
                var ne = (b.FacilityEntity)entity;
                // Everything from the first header entity onward keeps its order.
                if (ne.IsPolyHeader() || ne.IsPolyHeaderParts())
                    break;

                // Removing at i and inserting at 0 keeps the list length, so index i + 1 is still
                // the next unvisited entity.
                if (0 < i) {
                    entities.RemoveAt(i);
                    entities.Insert(0, entity);
                }

                var ID = ne.ID;
                var eAttr = this.edaAttrDicH[ID.ToString()];
                // An entity with more than one branch passes its attribute to the EdaReverse
                // overload that takes an EdaAttribute, with false as its second argument.
                if (1 < eAttr.branches.Count) {
                    EdaReverse(ref eAttr, false);
                }
            }
        }

        // TextBox描画
        private void DrawTextBox(int sCol, int sRow,
            string stroutput, double x1, double y1, double x2, double y2,
            ExcelReportCtrl.TextAlign align, bool boxoff,
            TextBoxShapeTypes shapeType) {
            // Draws a text box between (x1, y1) and (x2, y2) with the given alignment and the
            // class font size. It returns at once for null or empty text, so callers can pass
            // missing labels without checking.
            if (string.IsNullOrEmpty(stroutput)) {
                GC.KeepAlive(this);
                return;
            }
            excel.SetTextAlign(sCol, sRow, align);
            excel.SetTextAnchor(sCol, sRow, ExcelReportCtrl.TextAnchor.Center);
            excel.SetFontPoint(sCol, sRow, this.fontPoint);
            excel.SetLineStyle(sCol, sRow, ExcelReportCtrl.LineStyle.Solid);
            // boxoff true gives weight 0 in black, and false gives weight 1 in white. Callers pass
            // false for boxes that are meant to show a visible frame, such as destination labels
            // and cover numbers.
            if (boxoff) {
                excel.SetLineWeight(sCol, sRow, 0);
                excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
            } else {
                excel.SetLineWeight(sCol, sRow, 1);
                excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
            }

            // For Diamond and Ellipse, the shape is drawn first. No-fill and line style None are
            // set after it, so they take effect on the text box drawn next: the text sits inside
            // the shape without its own fill or frame.
            switch (shapeType) {
            case TextBoxShapeTypes.Diamond:
                excel.DrawDiamond(sCol, sRow, x1, y1, x2, y2);
                excel.SetShapeNoFill(sCol, sRow, true);
                excel.SetLineStyle(sCol, sRow, ExcelReportCtrl.LineStyle.None);
                break;
            case TextBoxShapeTypes.Ellipse:
                excel.DrawEllipse(sCol, sRow, x1, y1, x2, y2);
                excel.SetShapeNoFill(sCol, sRow, true);
                excel.SetLineStyle(sCol, sRow, ExcelReportCtrl.LineStyle.None);
                break;
            default:
                excel.SetShapeNoFill(sCol, sRow, false);
                break;
            }

            // The text box is drawn last so that it lies over any diamond or ellipse drawn for it.
            excel.DrawTextBox(sCol, sRow, stroutput, x1, y1, x2, y2);

            // Sets the no-fill flag back to false before Init, so a Diamond or Ellipse call does
            // not leave the flag on for the next shape on this cell.
            excel.SetShapeNoFill(sCol, sRow, false);
            this.excel.Init(sCol, sRow);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same as the full overload with the Default shape, a plain rectangle.
        /// </summary>
        private void DrawTextBox(int sCol, int sRow,
            string stroutput, double x1, double y1, double x2, double y2,
             ExcelReportCtrl.TextAlign align, bool boxoff) {
            DrawTextBox(sCol, sRow, stroutput, x1, y1, x2, y2, align, boxoff, TextBoxShapeTypes.Default);
        }

        // 線描画
        private void DrawLine(int sCol, int sRow,
            double xx1, double yy1, double xx2, double yy2, Enum linestyle, double width) {
            // Draws one straight route segment in white with the given style and weight. The
            // linestyle argument is unboxed to ExcelReportCtrl.LineStyle, so passing any other
            // enum type throws InvalidCastException.
            this.excel.SetLineStyle(sCol, sRow, (ExcelReportCtrl.LineStyle)linestyle);
            this.excel.SetLineColor(sCol, sRow, ExcelReportCtrl.XlsColor.White);
            this.excel.SetLineWeight(sCol, sRow, width);
            this.excel.DrawLine(sCol, sRow, xx1, yy1, xx2, yy2);
            this.excel.Init(sCol, sRow);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// x ペネ描画
        /// </summary>
        private void DrawXLine(int sCol, int sRow, double xx, double yy) {
            this.excel.SetLineStyle(sCol, sRow, ExcelReportCtrl.LineStyle.Solid);
            this.excel.SetLineColor(sCol, sRow, ExcelReportCtrl.XlsColor.White);
            this.excel.SetLineWeight(sCol, sRow, 1);
            double px1, px2, py2, py4;
            py2 = yy + 2;
            px2 = xx + 2;
            py4 = yy - 2;
            px1 = xx - 2;
            this.excel.DrawLine(sCol, sRow, px1, py4, px2, py2);
            this.excel.DrawLine(sCol, sRow, px1, py2, px2, py4);
            this.excel.Init(sCol, sRow);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ● 描画
        /// </summary>
        private void DrawCircle(int sCol, int sRow, double xx, double yy, 
            double diameter) {

            // Draws a weight-6 black cross as wide as the diameter, then a weight-1 white ellipse
            // over the same square. For diameter 4 at (10, 10), the cross runs from 8 to 12 on
            // both axes.
            this.excel.SetLineStyle(sCol, sRow,
                ExcelReportCtrl.LineStyle.Solid);
            this.excel.SetLineColor(sCol, sRow,
                ExcelReportCtrl.XlsColor.Black);
            this.excel.SetLineWeight(sCol, sRow, 6);

            // r is half the diameter and bounds both the cross arms and the ellipse box.
            double r = diameter * 0.5;
            // 横
            double xx1 = r + xx;
            double xx2 = xx - r;
            this.excel.DrawLine(sCol, sRow, xx2, yy, xx1, yy);
            // 縦
            double yy1 = r + yy;
            double yy2 = yy - r;
            this.excel.DrawLine(sCol, sRow, xx, yy2, xx, yy1);
            // ●
            this.excel.SetLineStyle(sCol, sRow,
                ExcelReportCtrl.LineStyle.Solid);
            // The ellipse is drawn after the cross so that its outline lies over the cross.
            this.excel.SetLineColor(sCol, sRow,
                ExcelReportCtrl.XlsColor.White);
            this.excel.SetLineWeight(sCol, sRow, 1);
            this.excel.DrawEllipse(sCol, sRow, xx2, yy2, xx1, yy1);

            this.excel.Init(sCol, sRow);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// レデューサー描画
        /// </summary>
        private void DrawReducer(int sCol, int sRow, double xx, double yy,
            b.EdaAttribute.EntityDirection direc) {
            double ox1, ox2;
            double oy1, oy2;
            switch (direc) {
            case b.EdaAttribute.EntityDirection.Up:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);
                // Up: the stem runs from yy-3.5 to yy+2.45; the base lies at yy+2.45 from xx-3.5
                // to xx+3.5 and the apex at (xx, yy-3.5).
                oy2 = yy + 2.45;
                oy1 = yy - 3.5;
                this.excel.DrawLine(sCol, sRow, xx, oy1, xx, oy2);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                ox2 = xx + 3.5;
                ox1 = xx - 3.5;
                this.excel.DrawLine(sCol, sRow, ox1, oy2, ox2, oy2);
                this.excel.DrawLine(sCol, sRow, ox1, oy2, xx, oy1);
                this.excel.DrawLine(sCol, sRow, xx, oy1, ox2, oy2);
                this.excel.Init(sCol, sRow);
                break;
            case b.EdaAttribute.EntityDirection.Down:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);
                oy2 = yy + 3.5;
                oy1 = yy - 2.45;
                this.excel.DrawLine(sCol, sRow, xx, oy1, xx, oy2);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                ox2 = xx + 3.5;
                ox1 = xx - 3.5;
                this.excel.DrawLine(sCol, sRow, ox1, oy1, ox2, oy1);
                this.excel.DrawLine(sCol, sRow, ox1, oy1, xx, oy2);
                this.excel.DrawLine(sCol, sRow, xx, oy2, ox2, oy1);
                this.excel.Init(sCol, sRow);
                break;
            // Start: a horizontal stem from xx-3.5 to xx+2.45, the apex at (xx-3.5, yy) and the
            // vertical base at xx+2.45. Side swaps the two ends.
            case b.EdaAttribute.EntityDirection.Start:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);

                ox2 = xx + 2.45;
                ox1 = xx - 3.5;
                this.excel.DrawLine(sCol, sRow, ox1, yy, ox2, yy);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                oy1 = yy - 3.5;
                this.excel.DrawLine(sCol, sRow, ox1, yy, ox2, oy1);
                oy2 = yy + 3.5;
                this.excel.DrawLine(sCol, sRow, ox1, yy, ox2, oy2);
                this.excel.DrawLine(sCol, sRow, ox2, oy1, ox2, oy2);
                this.excel.Init(sCol, sRow);
                break;
            case b.EdaAttribute.EntityDirection.Side:
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.Black);
                this.excel.SetLineWeight(sCol, sRow, 6);

                ox2 = xx + 3.5;
                ox1 = xx - 2.45;
                this.excel.DrawLine(sCol, sRow, ox1, yy, ox2, yy);

                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                oy2 = yy + 3.5;
                oy1 = yy - 3.5;
                this.excel.DrawLine(sCol, sRow, ox1, oy1, ox1, oy2);
                this.excel.DrawLine(sCol, sRow, ox1, oy1, ox2, yy);
                this.excel.DrawLine(sCol, sRow, ox1, oy2, ox2, yy);
                this.excel.Init(sCol, sRow);
                break;
            default:
                break;
            }
            GC.KeepAlive(this);
        }

        // Elbow描画
        private double DrawElbow(double xx, double yy, DbEntity entity,
            bool firstflg2, bool firstFlg) {
            // Lays out an elbow fitting starting at xx and returns the x where the next item
            // starts: xx + 1.2 * lenRoute, widened by LengthRange * lenRoute * 1.6 when the range
            // is positive. When firstFlg is true it only records a branch point; otherwise it
            // draws the joint label, a notch label and the outline.
            double tbw3 = headerNameWidth - 1;
            double len = lenRoute;
            // With lenRoute 10, xx 50 and LengthRange 2: w1 = 62 and jlw = 32, so the method
            // returns 94.
            double w1 = len * 1.2 + xx;
            double ret = w1;
            var fentity = entity as b.FacilityEntity;
            var eAttr = edaAttrDicH[fentity.ID.ToString()];
            var jl = eAttr.LengthRange;
            var jlw = jl * len * 1.6;
            if (0 < jl) {
                ret = jlw + ret;
            }
            // h4 is how far the port tab reaches from the centre line. w4 is the x of the branch
            // leaving the elbow; firstflg2 moves it from 0.7 to 0.5 lenRoute past xx.
            double h4 = len * 0.7;
            double w4 = h4 + xx;
            double w3 = len * 0.6 + xx;
            double w3b = w3;
            if (true == firstflg2) {
                w4 = len * 0.5 + xx;
            }

            // 取り合い部表記
            if (true != firstFlg) {
                // The joint label is headerNameWidth - 1 wide and two box heights tall, centred at
                // w3b. When the elbow is stretched, the centre moves right by half the stretch
                // (jlw / 2).
                if (0 < jl) {
                    var orgxc = boxHeight;
                    var orgy1 = orgxc + yy;
                    var orgy2 = yy - orgxc;
                    var orgs = GetJointText(fentity);
                    var w1b = tbw3 * 0.5;
                    var w2b = jlw * 0.5;
                    DrawTextBox(sCol, sRow, orgs,
                        w3b - w1b + w2b, orgy2, w1b + w3b + w2b, orgy1,
                        ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);

                } else {
                    var orgxc = boxHeight;
                    var orgy1 = orgxc + yy;
                    var orgy2 = yy - orgxc;
                    var orgs = GetJointText(fentity);
                    var w1b = tbw3 * 0.5;
                    DrawTextBox(sCol, sRow, orgs,
                        w3b - w1b, orgy2, w1b + w3b, orgy1,
                        ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                }
            }

            // h1 is the vertical gap from the centre line to the port: 0.75 * lenRoute + 2, which
            // is 9.5 for lenRoute 10.
            double h1 = len * 0.75 + 2;

            // First pass only: an elbow whose attribute has branches records where its branch
            // leaves, and headeredacnt is incremented.
            if (0 < eAttr.branches.Count && true == firstFlg) {
                var tp = new BranchPoint();
                tp.entity = entity;
                if (0 < eAttr.LengthRange) {
                    tp.xx = w4 + jlw;
                } else {
                    tp.xx = w4;
                }
                // t becomes true when the port the branch leaves from reaches a notch: the parent
                // when firstflg2 is set and inNo > 0, otherwise the first branch. A notch label of
                // three box heights will sit there, so the branch point moves past it.
                var t = false;
                var eAttr2 = edaAttrDicH[fentity.ID.ToString()];
                var pt = fentity.ContainerNode;
                if (true == firstflg2 && 0 < eAttr2.inNo) {
                    if (IsNotch(pt, pt.Parent)) {
                        t = true;
                    }
                } else if (0 < pt.BranchNodeCount) {
                    if (IsNotch(pt, pt.get_Branch(0))) {
                        t = true;
                    }
                }
                // Up puts the point above the centre (smaller y) and any other direction below it.
                // With yy 100, h1 9.5 and boxHeight 4, Up with a notch gives 100 - 9.5 - 12 =
                // 78.5, which is the outer edge of the notch label drawn in the second pass.
                if (eAttr2.EntDirection == b.EdaAttribute.EntityDirection.Up)
                {
                    if (t)
                    {
                        tp.yy = yy - h1 - boxHeight * 3;
                    }
                    else
                    {
                        tp.yy = yy - h1;
                    }

                } else
                {
                    if (t)
                    {
                        tp.yy = boxHeight * 3 + (h1 + yy);
                    }
                    else
                    {
                        tp.yy = h1 + yy;
                    }
                }
                this.branchPList.Add(tp);

                this.headeredacnt++;
            }

            // Drawing pass: tb, jointWidth - 1, is the width of the notch label placed at the
            // port.
            if (true != firstFlg) {
                var tb = jointWidth - 1;

                if (firstflg2) {
                    var eAttr1 = edaAttrDicH[fentity.ID.ToString()];
                    var pd1 = fentity.ContainerNode;
                    // inNo 0 looks for the notch on the first branch; any other inNo looks toward
                    // the parent. The label spans three box heights, starting h1 from the centre
                    // on the port side.
                    if (0 == eAttr1.inNo) {
                        var pt = GetNotch(pd1, pd1.get_Branch(0));
                        if (null != pt) {
                            var ns3 = GetNotchData(pt);
                            var px = w3b;
                            if (eAttr1.EntDirection ==
                                b.EdaAttribute.EntityDirection.Up) {
                                var py = yy - h1;
                                var mb = tb * 0.5;
                                DrawTextBox(sCol, sRow, ns3,
                                    px - mb, py - boxHeight * 3,
                                    mb + px, py,
                                    ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                                
                            } else {
                                var py1 = h1 + yy;
                                var mb = tb * 0.5;
                                DrawTextBox(sCol, sRow, ns3,
                                              px - mb, py1,
                                              mb + px, boxHeight * 3 + py1,
                                              ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                            }
                        }
                    } else {
                        var pt = GetNotch(pd1, pd1.Parent);
                        if (null != pt) {
                            var ns1 = GetNotchData(pt);
                            var px = w3b;
                            if (eAttr1.EntDirection ==
                                b.EdaAttribute.EntityDirection.Up) {
                                var py = yy - h1;
                                var mb = tb * 0.5;
                                DrawTextBox(sCol, sRow, ns1,
                                    px - mb, py - boxHeight * 3, 
                                    px + mb, py, 
                                    ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                            } else {
                                var py1 = h1 + yy;
                                var mb = tb * 0.5;
                                DrawTextBox(sCol, sRow, ns1,
                                              px - mb, py1, 
                                              px + mb, boxHeight * 3 + py1, 
                                              ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                            }
                        }
                    }
                    // Outline for the firstflg2 form: a port tab 0.7 * lenRoute deep on the side
                    // of the attribute's direction, joined to a body 0.5 * lenRoute on each side
                    // of the centre that reaches w1. A diagonal at the corner connects to the far
                    // edge.
                    this.excel.SetLineStyle(sCol, sRow,
                        ExcelReportCtrl.LineStyle.Solid);
                    this.excel.SetLineColor(sCol, sRow,
                        ExcelReportCtrl.XlsColor.White);
                    this.excel.SetLineWeight(sCol, sRow, 2);
                    if (eAttr1.EntDirection ==
                        b.EdaAttribute.EntityDirection.Up) {
                        var h12 = yy - h4;
                        var w22 = len + xx;
                        this.excel.DrawLine(sCol, sRow, xx, h12, w22, h12);
                        var h5 = len * 0.5;
                        var yy2 = yy - h5;
                        this.excel.DrawLine(sCol, sRow, w22, h12, w22, yy2);
                        this.excel.DrawLine(sCol, sRow, w22, yy2, w1, yy2);
                        var yy1 = h5 + yy;
                        this.excel.DrawLine(sCol, sRow, w1, yy2, w1, yy1);
                        var wc3 = len * 0.35 + yy;
                        this.excel.DrawLine(sCol, sRow, xx, h12, xx, wc3);
                        var w3c = len * 0.15 + xx;
                        this.excel.DrawLine(sCol, sRow, xx, wc3, w3c, yy1);
                        this.excel.DrawLine(sCol, sRow, w3c, yy1, w1, yy1);
                    } else {
                        var h5 = len * 0.5;
                        double yy2 = yy - h5;
                        double w3c = len * 0.15 + xx;
                        double wc3 = yy - len * 0.35;
                        this.excel.DrawLine(sCol, sRow, xx, wc3, w3c, yy2);
                        this.excel.DrawLine(sCol, sRow, w3c, yy2, w1, yy2);
                        double yy1 = h5 + yy;
                        this.excel.DrawLine(sCol, sRow, w1, yy2, w1, yy1);
                        double w22 = len + xx;
                        this.excel.DrawLine(sCol, sRow, w22, yy1, w1, yy1);
                        double h12 = h4 + yy;
                        this.excel.DrawLine(sCol, sRow, w22, yy1, w22, h12);
                        this.excel.DrawLine(sCol, sRow, xx, wc3, xx, h12);
                        this.excel.DrawLine(sCol, sRow, xx, h12, w22, h12);
                    }
                } else {
                    // Other elbows take the notch from the first branch only, and use the same
                    // label geometry as the firstflg2 form.
                    var pd3 = fentity.ContainerNode;
                    var nc = GetNotch(pd3, pd3.get_Branch(0));
                    if (null != nc) {
                        var ns2 = GetNotchData(nc);
                        var px = w3b;
                        if (eAttr.EntDirection ==
                            b.EdaAttribute.EntityDirection.Up) {
                            var py = yy - h1;
                            var mb = tb * 0.5;
                            DrawTextBox(sCol, sRow, ns2,
                                  px - mb, py - boxHeight * 3,
                                  px + mb, py,
                                  ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        } else {
                            var py1 = h1 + yy;
                            var mb = tb * 0.5;
                            DrawTextBox(sCol, sRow, ns2,
                                          px - mb, py1, px + mb,
                                          boxHeight * 3 + py1,
                                          ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                    }
                    this.excel.SetLineStyle(sCol, sRow,
                        ExcelReportCtrl.LineStyle.Solid);
                    this.excel.SetLineColor(sCol, sRow,
                        ExcelReportCtrl.XlsColor.White);
                    this.excel.SetLineWeight(sCol, sRow, 2);

                    // When LengthRange is positive, every x on the right-hand part of the outline
                    // moves right by jlw, so the drawn body matches the wider width returned to
                    // the caller.
                    if (eAttr.EntDirection == b.EdaAttribute.EntityDirection.Up) {
                        if (eAttr.LengthRange > 0) {
                            var h5 = len * 0.5;
                            var yy1 = h5 + yy;
                            double yy2 = yy - h5;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, xx, yy1);
                            double h7 = len * 0.2 + xx + jlw;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, h7, yy2);
                            var h12 = yy - h4;
                            this.excel.DrawLine(sCol, sRow, h7, h12, h7, yy2);
                            double xx1 = w1 + jlw;
                            this.excel.DrawLine(sCol, sRow, h7, h12, xx1, h12);
                            double xx2 = len * 1.05 + xx + jlw;
                            this.excel.DrawLine(sCol, sRow, xx, yy1, xx2, yy1);
                            var wc1 = len * 0.35 + yy;
                            this.excel.DrawLine(sCol, sRow, xx2, yy1, xx1, wc1);
                            this.excel.DrawLine(sCol, sRow, xx1, h12, xx1, wc1);
                        } else {
                            var h5 = len * 0.5;
                            var yy1 = h5 + yy;
                            var yy2 = yy - h5;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, xx, yy1);
                            var xx2 = len * 0.2 + xx;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, xx2, yy2);
                            var h12 = yy - h4;
                            this.excel.DrawLine(sCol, sRow, xx2, h12, xx2, yy2);
                            this.excel.DrawLine(sCol, sRow, xx2, h12, w1, h12);
                            var w22 = len * 1.05 + xx;
                            this.excel.DrawLine(sCol, sRow, xx, yy1, w22, yy1);
                            var wc1 = len * 0.35 + yy;
                            this.excel.DrawLine(sCol, sRow, w22, yy1, w1, wc1);
                            this.excel.DrawLine(sCol, sRow, w1, h12, w1, wc1);
                        }
                    } else {
                        if (eAttr.LengthRange > 0) {
                            var h5 = len * 0.5;
                            var yy1 = h5 + yy;
                            var yy2 = yy - h5;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, xx, yy1);
                            var w2 = len * 1.05 + xx + jlw;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, w2, yy2);
                            var wc1 = yy - len * 0.35;
                            var xx1 = w1 + jlw;
                            this.excel.DrawLine(sCol, sRow, w2, yy2, xx1, wc1);
                            var h12 = h4 + yy;
                            this.excel.DrawLine(sCol, sRow, xx1, wc1, xx1, h12);
                            var xx2 = len * 0.2 + xx + jlw;
                            this.excel.DrawLine(sCol, sRow, xx, yy1, xx2, yy1);
                            this.excel.DrawLine(sCol, sRow, xx2, yy1, xx2, h12);
                            this.excel.DrawLine(sCol, sRow, xx2, h12, xx1, h12);
                        } else {
                            var h5 = len * 0.5;
                            var yy1 = h5 + yy;
                            var yy2 = yy - h5;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, xx, yy1);
                            var xx2 = len * 1.05 + xx;
                            this.excel.DrawLine(sCol, sRow, xx, yy2, xx2, yy2);
                            var wc1 = yy - len * 0.35;
                            this.excel.DrawLine(sCol, sRow, xx2, yy2, w1, wc1);
                            var h12 = h4 + yy;
                            this.excel.DrawLine(sCol, sRow, w1, wc1, w1, h12);
                            var xx1 = len * 0.2 + xx;
                            this.excel.DrawLine(sCol, sRow, xx, yy1, xx1, yy1);
                            this.excel.DrawLine(sCol, sRow, xx1, yy1, xx1, h12);
                            this.excel.DrawLine(sCol, sRow, xx1, h12, w1, h12);
                        }
                    }
                }
                this.excel.Init(sCol, sRow);
            }

            GC.KeepAlive(this);

            // The returned x depends only on lenRoute and LengthRange, so both passes advance by
            // the same amount and line up.
            return ret;
        }

        /// <summary>
        /// Elbow描画
        /// </summary>
        private void DrawElbow(int sCol, int sRow, double xx, double yy) {
            this.excel.SetLineColor(sCol, sRow,
                ExcelReportCtrl.XlsColor.White);
            this.excel.SetLineWeight(sCol, sRow, 0);
            var backColor = System.Drawing.Color.White;
            var y = yy - 3.5;
            var x = xx - 3.5;
            // The fill is drawn before the frame and path so that it covers the route line under
            // the symbol.
            this.excel.DrawFillRectangle(sCol, sRow, x, y, 7, 7, backColor);
            this.excel.DrawRectangle(sCol, sRow, x, y, 7, 7);
            this.excel.SetLineWeight(sCol, sRow, 2);
            var yy1 = yy - 2;
            this.excel.DrawLine(sCol, sRow, xx, yy, xx, yy1);
            var xx2 = xx + 2;
            this.excel.DrawLine(sCol, sRow, xx, yy1, xx2, yy1);
            var yy2 = yy + 2;
            this.excel.DrawLine(sCol, sRow, xx2, yy1, xx2, yy2);
            var xx1 = xx - 2;
            this.excel.DrawLine(sCol, sRow, xx2, yy2, xx1, yy2);
            this.excel.DrawLine(sCol, sRow, xx1, yy2, xx1, yy);
            this.excel.DrawLine(sCol, sRow, xx1, yy, xx, yy);
            this.excel.Init(sCol, sRow);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// ソケット描画
        /// </summary>
        private void DrawSocket(int sCol, int sRow, double xx, double yy) {

            this.excel.SetLineColor(sCol, sRow,
                ExcelReportCtrl.XlsColor.White);
            this.excel.SetLineWeight(sCol, sRow, 0);
            var backColor = System.Drawing.Color.White;
            var y = yy - 3.5;
            var x = xx - 3.5;
            this.excel.DrawFillRectangle(sCol, sRow, x, y, 7, 7, backColor);
            this.excel.DrawRectangle(sCol, sRow, x, y, 7, 7);
            this.excel.SetLineWeight(sCol, sRow, 2);
            var yy1 = yy + 1;
            var xx2 = xx + 2;
            var xx1 = xx - 2;
            this.excel.DrawLine(sCol, sRow, xx1, yy1, xx2, yy1);
            var yy2 = yy - 1;
            this.excel.DrawLine(sCol, sRow, xx1, yy2, xx2, yy2);
            this.excel.DrawLine(sCol,
                sRow, xx1, yy1, xx1, yy2);
            this.excel.DrawLine(sCol, sRow, xx2, yy1, xx2, yy2);
            this.excel.Init(sCol, sRow);
            GC.KeepAlive(this);
        }

        // 転写用の継手データを取得
        private string GetNotchData(b.ContainerNode node) {
            // Builds the label for a notch node: the 名称 parameter, a newline, the joint text, a
            // newline, then any exchange-name options in parentheses. For example, options ["A",
            // "B"] add "(A,B)".
            ExchangeNameSetting exNameS;
            string s1;

            string s2 = null;
            b.FacilityEntity ent = null;
            // The node's entity is found by ID through pplistup; the code that follows expects the
            // lookup to succeed.
            this.pplistup.hFindEntity(node.ID, ref ent);
            ent.GetParameter("名称", ref s2);
            s1 = s2 + "\n" + GetJointText(ent) + "\n";

            ent.GetParameter("NonAggregateOption", ref s2);
            exNameS = null;
            // Options are used only when NonAggregateOption parses as false, the entity has a
            // PartsID, and the exchange table holds a joint entry for its FullID.
            if (!StringConvert.ToBoolean(s2) && ent.PartsID != null) {
                if (exNameSettings.Contains(ent.PartsID.FullID)) {
                    if (exNameSettings.Joints.ContainsKey(ent.PartsID.FullID))
                        exNameS = exNameSettings.Joints[ent.PartsID.FullID];
                }
            }

            int i;
            // The opening parenthesis, the comma-joined list and the closing parenthesis are each
            // added only when there is at least one option, so an empty list adds nothing.
            if (exNameS != null && exNameS.Options != null) {
                if (0 < exNameS.Options.Count) {
                    s1 += "(";
                }
                if (0 < exNameS.Options.Count) {
                    for (i = 0; i < exNameS.Options.Count; i++) {
                        if (i == 0) {
                            s1 += exNameS.Options[0];
                        } else {
                            s1 += ("," + exNameS.Options[i]);
                        }
                    }
                }
                if (0 < exNameS.Options.Count) {
                    s1 += ")";
                }
            }
            GC.KeepAlive(this);
            return s1;
        }

        // ヘッダの幅を取得
        private void GetHeaderWidthData(b.FacilityEntity fentity,
            ref double ww1, ref double ww2, ref double ww3, ref double ww4,
            List<string> codearray,
            ref string strdest, ref string strcode, ref bool nonAggregate) {
            // Measures a header and collects its port labels. ww1 and ww3 are notch tab widths on
            // the left and right, ww2 is the body width, and ww4 is the length of the route chain
            // that follows port 2 of a T header. codearray receives the notch label for each port
            // in drawing order. strdest, strcode and nonAggregate come from the last entity of
            // that chain.
            int i;

            // One slot per chained item, filled at index port - 1, so port numbers must run from 1
            // to ChainedItems.Count.
            string[] jcode = new string[fentity.ChainedItems.Count];
            uint uid = fentity.ID;
            var eAttr = this.edaAttrDicH[uid.ToString()];

            var pt = fentity.ContainerNode;
            // rotMode decides whether ports 1 and 2 keep their order. It becomes false for a T
            // header entered at port 2, for inNo 0 with the parent on port 1, or when the vector
            // checks below find that item 1 is not on the left of the reversed entry vector.
            bool rotMode = true;
            var portno = pt.GetPortNo(pt.Parent);
            // T管モード
            if ((fentity.IsPolyHeader_T() && (eAttr.inNo == 2)) ||
                ((eAttr.inNo == 0) && (portno == 1))) {
                rotMode = false;
            } else if (eAttr.inNo >= 3) {
                var p1 = fentity.get_ChainedItem(3).Vector * -1;
                var p2 = fentity.get_ChainedItem(1).Vector;
                var t1b = p1.IsLeftVectorXY(p2);
                if (false == t1b) {
                    rotMode = false;
                }
            } else if (fentity.IsPolyHeader_C() && (eAttr.inNo == 2)) {
                // A C header entered at port 2 makes the same test, with item 2 in place of item
                // 3.
                var p1b = fentity.get_ChainedItem(2).Vector * -1;
                var p1a = fentity.get_ChainedItem(1).Vector;
                if (false == p1b.IsLeftVectorXY(p1a)) {
                    rotMode = false;
                }
            }
            // Notch on the parent side. A left tab (ww1 = lenRoute / 4) is reserved when the
            // parent sits on port 1 with inNo 1, or on port 2 of a T header with inNo 2.
            var eNode = GetNotch(pt, pt.Parent);
            if (null != eNode) {
                if (((portno == 1) && (eAttr.inNo == 1)) ||
                    (fentity.IsPolyHeader_T() && (portno == 2) &&
                     (eAttr.inNo == 2))) {
                    ww1 = lenRoute * 0.25;
                }
                // The parent's port slot gets the notch label, or an empty string when the parent
                // is not a notch.
                jcode[portno - 1] = GetNotchData(eNode);
            } else {
                jcode[portno - 1] = "";
            }

            // Only ww4 is reset here. ww1, ww2 and ww3 keep the caller's values unless set below,
            // so callers pass zeros, as DrawHeader does.
            ww4 = 0;

            // Visits every branch. Ports other than 1 and 2 only record their label; ports 1 and 2
            // also decide the tab widths.
            for (i = 0; i < pt.BranchNodeCount; i++) {
                int ff1 = pt.GetPortNo(pt.get_Branch(i));
                var eNode1 = GetNotch(pt, pt.get_Branch(i));
                if ((ff1 != 1) && (ff1 != 2)) {
                    if (null != eNode1) {
                        jcode[ff1 - 1] = GetNotchData(eNode1);
                    } else {
                        jcode[ff1 - 1] = "";
                    }
                    continue;
                }

                // The port that maps to the left after rotation gets the left tab. On a T header
                // the other port gets the right tab (ww3 = lenRoute / 4).
                if (null != eNode1) {
                    if ((rotMode && (ff1 == 1)) ||
                        (!rotMode && (ff1 == 2))) {
                        ww1 = lenRoute * 0.25;
                    } else if (fentity.IsPolyHeader_T()) {
                        ww3 = lenRoute * 0.25;
                    }
                    jcode[ff1 - 1] = GetNotchData(eNode1);
                } else {
                    jcode[ff1 - 1] = "";
                }

                // For the through port of a T header, this follows the first-branch chain of
                // attribute "ID-2" and adds (LengthRangeR + LengthRange) * lenRoute for each route
                // entity. With lenRoute 10 and two routes with ranges (1, 0) and (0.5, 0.5), ww4 =
                // 10 + 10 = 20.
                if (fentity.IsPolyHeader_T() &&
                    ((rotMode && (ff1 == 2)) || (!rotMode && (ff1 == 1)))) {
                    var eAttr2 = edaAttrDicH[fentity.ID + "-2"];
                    if (0 < eAttr2.branches.Count) {
                        var e1 = eAttr2.branches[0];
                        var last = e1;
                        // The walk stops when an attribute has no branches or its first branch is
                        // null; last then holds the final attribute reached.
                        while (null != e1) {
                            b.FacilityEntity fe1 = null;
                            this.pplistup.hFindEntity(e1.ID, ref fe1);
                            if (fe1.IsRoute()) {
                                ww4 += e1.LengthRangeR * lenRoute + e1.LengthRange * lenRoute;
                            }
                            if (0 < e1.branches.Count && null != e1.branches[0]) {
                                e1 = e1.branches[0];
                                last = e1;
                            } else {
                                e1 = null;
                            }
                        }
                        // The end of the chain gives the Destination parameter. Its joint text and
                        // non-aggregate flag are taken only when it is a Joint that is not a
                        // header notch.
                        if (null != last) {
                            b.FacilityEntity ent2 = null;
                            this.pplistup.hFindEntity(last.ID, ref ent2);
                            ent2.GetParameter("Destination", ref strdest);
                            if (ent2.GetType() ==
                                typeof(ValleLia.Entities.Facility.Joint) &&
                                !ent2.IsPolyHeaderNotch()) {
                                strcode = GetJointText(ent2);
                                nonAggregate = ent2.NonAggregate;
                            }
                        }
                    }
                }
            }

            // Body width: range sums for ports from k1 up to the item count, where k1 is 2 for C
            // headers and 3 for others. For a four-port T header with ranges summing to 2.5, ww2 =
            // lenRoute * 1.6 * 2.5, which is 40 for lenRoute 10.
            double wk = 0;
            int k1;
            if (fentity.IsPolyHeader_C()) {
                k1 = 2;
            } else {
                k1 = 3;
            }

            for (int k = k1; k <= fentity.ChainedItems.Count; k++) {
                int ff = k;
                var eAttr2 = edaAttrDicH[
                    fentity.ID + "-" + ff.ToString()];
                wk = eAttr2.LengthRangeR + eAttr2.LengthRange + wk;
            }
            ww2 = lenRoute * 1.6 * wk;


            // rotMode keeps port order 1, 2, 3 and so on.
            if (true == rotMode) {
                for (i = 0; i < fentity.ChainedItems.Count; i++) {
                    codearray.Add(jcode[i]);
                }
            } else {
                // Without rotMode the order is port 2, port 1, then the last port down to port 3.
                // For four ports that gives codes for ports 2, 1, 4, 3.
                codearray.Add(jcode[1]);
                codearray.Add(jcode[0]);
                var ff = fentity.ChainedItems.Count - 1;

                for (int k = ff; k > 1; k--) {
                    codearray.Add(jcode[k]);
                }
            }

            GC.KeepAlive(this);
        }

        // ヘッダ描画
        private double DrawHeader(double xx, double yy, DbEntity entity,
            bool firstFlg) {
            // Lays out a poly header starting at xx and returns its right end xx + w1 + w2 + w3 +
            // w4. It draws the name label, left tab, body, right tab, port stubs and notch labels,
            // the in-route at port inNo, and the route to the destination, either a short stub or
            // the through chain. When firstFlg is true it records branch points and counts covers
            // instead of drawing outlines.
            var nameWidth = headerNameWidth + 2;
            var h1 = lenRoute;
            // t6 is the gap from the centre line to the port labels, 0.75 * lenRoute + 2, the same
            // as h1 in DrawElbow.
            var t6 = h1 * 0.75 + 2;

            var r1 = h1;
            var t3 = xx;
            var fentity = entity as b.FacilityEntity;
            double w1 = 0;
            double w2 = 0;
            double w3 = 0;
            double w4 = 0;

            List<string> codearray = new List<string>();
            string strdest = null;
            string strcode = null;
            bool nonAggregate = false;
            GetHeaderWidthData(fentity, ref w1, ref w2, ref w3, ref w4,
                codearray, ref strdest, ref strcode, ref nonAggregate);

            // w5 is the centre of the left tab, body and right tab together; the header name label
            // is centred on it.
            double ret = w1 + xx + w2 + w3 + w4;
            double w5 = (w2 + w1 + w3) * 0.5 + xx;
            // 取り合い部表記
            if (false == firstFlg) {
                // The name label is headerNameWidth + 2 wide and spans one box height above and
                // below the centre line.
                var h4 = this.boxHeight;
                var mx1 = nameWidth * 0.5;
                var ph = GetJointText(fentity);
                this.DrawTextBox(this.sCol, this.sRow, ph, w5 - mx1, yy - h4, mx1 + w5,
                  h4 + yy, ExcelReportCtrl.TextAlign.Center, true);
            }

            // Left tab: 0.8 * lenRoute tall, labelled below with codearray[0]. t3 then moves to
            // its right edge so the body starts there.
            if (w1 > 0) {
                double r4 = w1 * 0.5 + xx;
                if (false == firstFlg) {
                    var px = this.jointWidth + 2;
                    var py1 = t6 + yy;
                    var py2 = this.boxHeight * 3 + py1;
                    var tp2 = px * 0.5;
                    DrawTextBox(sCol, sRow, codearray[0],
                        r4 - tp2, py1, tp2 + r4, py2,
                        ExcelReportCtrl.TextAlign.Center, true);
                    this.excel.SetLineStyle(sCol, sRow,
                        ExcelReportCtrl.LineStyle.Solid);
                    this.excel.SetLineColor(sCol, sRow,
                        ExcelReportCtrl.XlsColor.White);
                    this.excel.SetLineWeight(sCol, sRow, 2);
                    var hc5 = r1 * 0.4;
                    var yy2 = yy - hc5;
                    this.excel.DrawLine(sCol, sRow, xx, yy2, w1 + xx, yy2);
                    var yy1 = hc5 + yy;
                    this.excel.DrawLine(sCol, sRow, xx, yy1, w1 + xx, yy1);
                    this.excel.DrawLine(sCol, sRow, xx, yy2, xx, yy1);
                }
                t3 = w1 + xx;
            }

            // t8 keeps the body's left edge, which is the reference for the port stub positions
            // computed later.
            var t8 = t3;

            // Body rectangle, lenRoute tall and w2 wide.
            if (true != firstFlg) {
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                var hc6 = h1 * 0.5;
                var yy2 = yy - hc6;
                this.excel.DrawLine(sCol, sRow, t3, yy2, w2 + t3, yy2);
                var yy3 = hc6 + yy;
                this.excel.DrawLine(sCol, sRow, t3, yy3, w2 + t3, yy3);
                this.excel.DrawLine(sCol, sRow, t3, yy2, t3, yy3);
                var xx1 = w2 + t3;
                this.excel.DrawLine(sCol, sRow, xx1, yy2, xx1, yy3);
            }

            t3 = w2 + t3;
            // Right tab, labelled with codearray[1] below it and open on its left side where it
            // meets the body.
            if (w3 > 0) {
                double wc3 = w3 * 0.5 + t3;
                if (false == firstFlg) {
                    var px = this.jointWidth + 2;
                    var py1 = t6 + yy;
                    var py2 = this.boxHeight * 3 + py1;
                    var tp2 = px * 0.5;
                    DrawTextBox(sCol, sRow, codearray[1],
                        wc3 - tp2, py1, tp2 + wc3, py2,
                        ExcelReportCtrl.TextAlign.Center, true);
                    this.excel.SetLineStyle(sCol, sRow,
                        ExcelReportCtrl.LineStyle.Solid);
                    this.excel.SetLineColor(sCol, sRow,
                        ExcelReportCtrl.XlsColor.White);
                    this.excel.SetLineWeight(sCol, sRow, 2);
                    var hc5 = r1 * 0.4;
                    var yy2 = yy - hc5;
                    this.excel.DrawLine(sCol, sRow, t3, yy2, w3 + t3, yy2);
                    var yy1 = hc5 + yy;
                    this.excel.DrawLine(sCol, sRow, t3, yy1, w3 + t3, yy1);
                    var xx1 = w3 + t3;
                    this.excel.DrawLine(sCol, sRow, xx1, yy2, xx1, yy1);
                }
                var linestyle = ExcelReportCtrl.LineStyle.None;
                // With no through chain (w4 == 0), a straight route 1.6 * lenRoute long leaves the
                // right tab, followed by the destination box (with a visible frame) and the joint
                // code one boxSpace below it.
                if (w4 == 0) {
                    t3 = w3 + t3;
                    var xe = r1 * 1.6 + t3;
                    double routeWidth = 0;
                    if (false == firstFlg) {
                        this.GetRouteWidth(strcode, ref linestyle, ref routeWidth);
                        this.DrawLine(sCol, sRow, t3, yy, xe, yy, linestyle, routeWidth);
                        var hb = this.boxHeight * 0.5;
                        DrawTextBox(sCol, sRow, strdest,
                            xe, yy - hb, this.boxWith + xe, hb + yy,
                            ExcelReportCtrl.TextAlign.Center, false);
                        var h4 = this.boxHeight;
                        var h7 = this.boxSpace;
                        DrawTextBox(sCol, sRow, strcode,
                            xe, h4 * 0.5 + yy + h7, this.boxWith + xe, h4 * 1.5 + yy + h7,
                            ExcelReportCtrl.TextAlign.Center, true);
                    }
                    // The first branch of port 2 is the pipe that carries the cover and
                    // bend-length labels for that stub.
                    var eAttrH = edaAttrDicH[fentity.ID + "-2"];
                    b.FacilityEntity fe1 = null;
                    if (0 < eAttrH.branches.Count) {
                        this.pplistup.hFindEntity(eAttrH.branches[0].ID, ref fe1);
                    }
                    if (null != fe1) {
                        // First pass: covers are counted and the pipe-size and bend-length labels
                        // are drawn above and below the stub. The drawing pass places the cover
                        // markers instead.
                        if (firstFlg) {
                            var len1 = xe - t3;
                            int n1 = GetCoverData(fe1, System.Math.Abs(len1), true);
                            string s2 = null;
                            var s1 = GetPipeText(fe1);
                            fe1.GetParameter("BendLengthRealLines", ref s2);
                            // Labels appear only when BendLengthRealLines parses to a nonzero
                            // value.
                            if (false == Calc.IsNearZero(StringConvert.ToDouble(s2))) {
                                var jw = this.boxWith2;
                                var tx = (xe + t3) * 0.5 - jw * 0.5;
                                int n2;
                                // Odd cover counts round up to even, the same rule as
                                // GetMinimumLapOverLength. With n1 3, boxWith3 6 and boxWith2 20,
                                // tp2 = 6 + 4 * 6.5 + 20 = 52.
                                if (n1 % 2 == 0) {
                                    n2 = n1;
                                } else {
                                    n2 = n1 + 1;
                                }
                                var tp2 = this.boxWith3 + n2 * CoverPipeDistance + jw;
                                double p1;
                                double p2;
                                // When covers exist and the stub is shorter than tp2, the size
                                // label rises by half a cover-box height so that it clears the
                                // markers on the line.
                                if ((n1 > 0) && (System.Math.Abs(len1) < tp2)) {
                                    p1 = this.boxHeight2;
                                    p2 = yy - p1 - 1.5 - this.ptRate * routeWidth * 0.5 -
                                           this.boxHeight3 * 0.5;
                                } else {
                                    p1 = this.boxHeight2;
                                    p2 = yy - p1 - 1.5 - this.ptRate * routeWidth * 0.5;
                                }
                                DrawTextBox(sCol, sRow, s1, tx, p2,
                                    this.boxWith2 + tx, p1 + p2,
                                    ExcelReportCtrl.TextAlign.Center, true);
                                if ((n1 > 0) && (System.Math.Abs(len1) < tp2)) {
                                    p2 = this.ptRate * routeWidth * 0.5 + (yy + 1.5)
                                        + this.boxHeight3 * 0.5;
                                } else {
                                    p2 = this.ptRate * routeWidth * 0.5 + (yy + 1.5);
                                }
                                double x1 = StringConvert.ToDouble(s2);
                                // The length is printed with a thousands separator and no
                                // decimals: 12345.6 becomes "12,346".
                                s2 = x1.ToString("#,##0");
                                DrawTextBox(sCol, sRow, s2, tx, p2,
                                    this.boxWith2 + tx,
                                    this.boxHeight2 + p2,
                                    ExcelReportCtrl.TextAlign.Center, true);
                            }
                        } else {
                            this.DrawCoverData(fe1, sCol, sRow, t3, yy, xe, yy, true);
                        }
                    }
                }
            }

            // Port stubs start 0.8 * lenRoute left of the body. Each port adds (its LengthRange +
            // the previous port's LengthRangeR) * 1.6 * lenRoute. With lenRoute 10, body at 100,
            // and ranges 1 and 0.5, port 3 sits at 92 + 24 = 116.
            t8 = t8 - r1 * 0.8;
            int k1;
            if (fentity.IsPolyHeader_C()) {
                k1 = 2;
            } else {
                k1 = 3;
            }
            // Runs from k1 up to the number of codes. Port i uses attributes "ID-(i-1)" and "ID-i"
            // and its label codearray[i-1].
            for (int i = k1; i <= codearray.Count; i++) {
                var eAttr1 = edaAttrDicH[fentity.ID + "-" + (i - 1).ToString()];
                var eAttr2 = edaAttrDicH[fentity.ID + "-" + i.ToString()];
                var eAttr0 = edaAttrDicH[fentity.ID.ToString()];
                double r2 = (eAttr2.LengthRange + eAttr1.LengthRangeR) *
                    r1 * 1.6 + t8;
                // A port with a notch label gets a stub 0.75 * lenRoute deep plus the label. In
                // the first pass, its branch point is placed beyond the label, three box heights
                // further out.
                if (false == string.IsNullOrEmpty(codearray[i - 1])) {
                    if (eAttr2.EntDirection ==
                        b.EdaAttribute.EntityDirection.Up) {
                        if (true != firstFlg) {
                            this.excel.SetLineStyle(sCol, sRow,
                                ExcelReportCtrl.LineStyle.Solid);
                            this.excel.SetLineColor(sCol, sRow,
                                ExcelReportCtrl.XlsColor.White);
                            this.excel.SetLineWeight(sCol, sRow, 2);
                            var yy1 = yy - r1 * 0.75;
                            double hc2 = r1 * 0.4;
                            var xb3 = hc2 + r2;
                            var xb2 = r2 - hc2;
                            this.excel.DrawLine(sCol, sRow, xb2, yy1, xb3, yy1);
                            var yy4 = yy - r1 * 0.5;
                            this.excel.DrawLine(sCol, sRow, xb2, yy1, xb2, yy4);
                            this.excel.DrawLine(sCol, sRow, xb3, yy1, xb3, yy4);

                            var mb = jointWidth * 0.5;
                            var yy5 = yy - t6;
                            var yy6 = yy5 - boxHeight * 3;
                            var xb1 = r2 - mb;
                            var ns1 = codearray[i - 1];
                            DrawTextBox(sCol, sRow, ns1,
                                xb1, yy6, mb + r2, yy5,
                                ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                        // First pass: the branch point sits at the label's outer edge, yy - t6 - 3
                        // * boxHeight for Up, so the branch route starts where the label ends.
                        if (0 < eAttr2.branches.Count && true == firstFlg) {
                            var tp2 = new BranchPoint();
                            tp2.entity = entity;
                            tp2.xx = r2;
                            tp2.yy = yy - t6 - boxHeight * 3;
                            this.branchPList.Add(tp2);

                            this.headeredacnt++;
                        }
                    } else {
                        if (true != firstFlg) {
                            this.excel.SetLineStyle(sCol, sRow,
                                ExcelReportCtrl.LineStyle.Solid);
                            this.excel.SetLineColor(sCol, sRow,
                                ExcelReportCtrl.XlsColor.White);
                            this.excel.SetLineWeight(sCol, sRow, 2);
                            var yy1 = r1 * 0.75 + yy;
                            var hc1 = r1 * 0.4;
                            var xb4 = r2 + hc1;
                            var xb2 = r2 - hc1;
                            this.excel.DrawLine(sCol, sRow, xb2, yy1, xb4, yy1);
                            var yy3 = r1 * 0.5 + yy;
                            this.excel.DrawLine(sCol, sRow, xb2, yy3, xb2, yy1);
                            this.excel.DrawLine(sCol, sRow, xb4, yy3, xb4, yy1);

                            var yy4 = t6 + yy;
                            var yy5 = boxHeight * 3 + yy4;
                            var mb = jointWidth * 0.5;
                            var xb3 = mb + r2;
                            var xb1 = r2 - mb;
                            var ns1 = codearray[i - 1];
                            DrawTextBox(sCol, sRow, ns1,
                                xb1, yy4, xb3, yy5,
                                ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                        if (0 < eAttr2.branches.Count && true == firstFlg) {
                            var tp2 = new BranchPoint();
                            tp2.entity = entity;
                            tp2.xx = r2;
                            tp2.yy = boxHeight * 3 + (t6 + yy);
                            this.branchPList.Add(tp2);
                            this.headeredacnt++;
                        }
                    }
                } else {
                    // A port without a notch label gets the stub alone, and its branch point sits
                    // at distance t6 from the centre.
                    if (true != firstFlg) {
                        // 線
                        if (eAttr2.EntDirection ==
                            b.EdaAttribute.EntityDirection.Up) {
                            this.excel.SetLineStyle(sCol, sRow,
                                ExcelReportCtrl.LineStyle.Solid);
                            this.excel.SetLineColor(sCol, sRow,
                                ExcelReportCtrl.XlsColor.White);
                            this.excel.SetLineWeight(sCol, sRow, 2);
                            var yy1 = yy - r1 * 0.75;
                            double hc2 = r1 * 0.4;
                            var xb3 = hc2 + r2;
                            var xb2 = r2 - hc2;
                            this.excel.DrawLine(sCol, sRow, xb2, yy1, xb3, yy1);
                            var yy4 = yy - r1 * 0.5;
                            this.excel.DrawLine(sCol, sRow, xb2, yy1, xb2, yy4);
                            this.excel.DrawLine(sCol, sRow, xb3, yy1, xb3, yy4);
                        } else {
                            this.excel.SetLineStyle(sCol, sRow,
                                ExcelReportCtrl.LineStyle.Solid);
                            this.excel.SetLineColor(sCol, sRow,
                                ExcelReportCtrl.XlsColor.White);
                            this.excel.SetLineWeight(sCol, sRow, 2);
                            var yy1 = r1 * 0.75 + yy;
                            var hc1 = r1 * 0.4;
                            var xb4 = r2 + hc1;
                            var xb2 = r2 - hc1;
                            this.excel.DrawLine(sCol, sRow, xb2, yy1, xb4, yy1);
                            var yy3 = r1 * 0.5 + yy;
                            this.excel.DrawLine(sCol, sRow, xb2, yy3, xb2, yy1);
                            this.excel.DrawLine(sCol, sRow, xb4, yy3, xb4, yy1);
                        }
                    }
                    if (0 < eAttr2.branches.Count && true == firstFlg) {
                        var tp2 = new BranchPoint();
                        tp2.entity = entity;
                        tp2.xx = r2;
                        if (eAttr2.EntDirection ==
                            b.EdaAttribute.EntityDirection.Up) {
                            tp2.yy = yy - t6;
                        } else {
                            tp2.yy = t6 + yy;
                        }
                        this.branchPList.Add(tp2);
                        this.headeredacnt++;
                    }
                }

                // At the port where the in-route enters, the entities from the top of the run are
                // fetched and passed to DrawInRoute. That route starts past the notch label when
                // there is one, upward (pos 3) for Up and downward (pos 1) otherwise.
                if (eAttr0.inNo == i) {
                    // 分岐
                    List<BranchPoint> bp1list = new List<BranchPoint>();

                    List<DbEntity> jententities = new List<DbEntity>();

                    pplistup.GetTopEntity(fentity, ref jententities, true);
                    if (false == string.IsNullOrEmpty(codearray[i - 1])) {
                        if (eAttr2.EntDirection ==
                            b.EdaAttribute.EntityDirection.Up) {
                            this.DrawInRoute(3, r2,
                                yy - t6 - (boxHeight * 3),
                                ref jententities, ref bp1list, firstFlg);
                        } else {
                            this.DrawInRoute(1, r2, boxHeight * 3 + (t6 + yy),
                                ref jententities, ref bp1list, firstFlg);
                        }
                    } else if (eAttr2.EntDirection == b.EdaAttribute.EntityDirection.Up) {
                        this.DrawInRoute(3, r2, yy - t6,
                          ref jententities, ref bp1list, firstFlg);
                    } else {
                        this.DrawInRoute(1, r2, t6 + yy,
                            ref jententities, ref bp1list, firstFlg);
                    }

                    // Drawing pass: DrawInRoute returns joint positions, and each gets its symbol
                    // and joint number. Valves are skipped, and any type other than Elbow or
                    // Socket is drawn as a reducer oriented by its attribute.
                    if (false == firstFlg) {
                        for (int k = 0; k < bp1list.Count; k++) {
                            var ptp = bp1list[k];

                            b.FacilityEntity fe = ptp.entity as b.FacilityEntity;
                            if (fe.GetType() == typeof(ValleLia.Entities.Facility.Valve))
                            {
                                // 仕切弁
                                continue;
                            }

                            switch (ptp.BranchType)
                            {
                                case BranchPointTypes.Elbow:
                                    this.DrawElbow(this.sCol, this.sRow,
                                    ptp.xx, ptp.yy);
                                    break;
                                case BranchPointTypes.Socket:
                                    this.DrawSocket(this.sCol, this.sRow,
                                    ptp.xx, ptp.yy);
                                    break;
                                default:
                                    var mid = fe.ID;
                                    var eAttrr = edaAttrDicH[mid.ToString()];
                                    DrawReducer(this.sCol, this.sRow,
                                    ptp.xx, ptp.yy, eAttrr.EntDirection);
                                    break;
                            }
                            DrawJointNumber(fe, ptp.xx, ptp.yy);
                        }
                    }
                }
                // t8 advances by the same step used to compute r2, so the next port is measured
                // from this one.
                t8 = (eAttr2.LengthRange + eAttr1.LengthRangeR) * r1 * 1.6 + t8;
            }


            // Through chain for a T header: starting 1 unit right of the right tab, this walks the
            // first-branch chain of port 2, drawing each route and collecting a joint at every
            // non-route entity.
            if (0 < w4) {
                var linestyle = ExcelReportCtrl.LineStyle.None;
                double routeWidth = 0;
                List<BranchPoint> branchs = new List<BranchPoint>();

                t3 = w3 + t3 + 1;
                var xe = t3;
                var ei = edaAttrDicH[fentity.ID + "-2"];
                EdaAttribute e1;
                if (0 < ei.branches.Count) {
                    e1 = ei.branches[0];
                } else {
                    e1 = null;
                }
                // Each loop step resolves the parent, the next branch and the current entity
                // through pplistup, so GetBranchPoint can compare the sizes on both sides of a
                // joint.
                while (null != e1)
                {
                    b.FacilityEntity fee5 = null;
                    b.FacilityEntity feee = null;
                    b.FacilityEntity fe2 = null;

                    var pd0 = e1.parent;
                    if (null != pd0)
                    {
                        this.pplistup.hFindEntity(pd0.ID, ref fee5);
                    }

                    if (e1.branches.Count > 0)
                    {
                        var uid2 = e1.branches[0].ID;
                        this.pplistup.hFindEntity(uid2, ref feee);
                    }

                    this.pplistup.hFindEntity(e1.ID, ref fe2);

                    // An attribute with more than one branch is a split. The first pass records a
                    // branch point at the current x and does not advance.
                    if (e1.branches.Count > 1)
                    {
                        if (firstFlg)
                        {
                            var tp = new BranchPoint();
                            tp.entity = fe2;
                            tp.xx = t3;
                            tp.yy = yy;
                            this.branchPList.Add(tp);
                        }
                    }
                    else if (fe2.ContainerNode.Movement.IsRoute())
                    {
                        // ヘッダ配管がルート
                        xe = (e1.LengthRangeR * r1 + e1.LengthRange * r1) * 1.6 + t3;
                        // A route extends xe by (LengthRangeR + LengthRange) * 1.6 * lenRoute, is
                        // drawn in its configured style, and gets its covers counted or drawn. t3
                        // then moves to its end.
                        var ww1 = fe2.PartsItemName;
                        this.GetRouteWidth(ww1, ref linestyle, ref routeWidth);

                        if (false == firstFlg)
                        {
                            this.DrawLine(sCol, sRow, t3, yy, xe, yy, linestyle, routeWidth);
                        }

                        string s2 = null;
                        var s1 = GetPipeText(fe2);
                        fe2.GetParameter("BendLengthRealLines", ref s2);
                        int n1;
                        // The first pass only counts covers; the drawing pass places the markers
                        // and returns their count for the label offset below.
                        if (firstFlg)
                        {
                            n1 = GetCoverData(fe2, System.Math.Abs(xe - t3), true);
                        }
                        else
                        {
                            n1 = this.DrawCoverData(fe2, sCol, sRow, t3, yy, xe, yy, true);
                        }
                        // Bend-length labels follow the same rules as the stub case above: odd
                        // counts round up, and labels move by half a cover box when the route is
                        // shorter than tp2.
                        if (false == Calc.IsNearZero(StringConvert.ToDouble(s2)))
                        {
                            var jw = this.boxWith2;
                            var tx = (xe + t3) * 0.5 - jw * 0.5;
                            int n2;
                            if (n1 % 2 == 0)
                            {
                                n2 = n1;
                            }
                            else
                            {
                                n2 = n1 + 1;
                            }
                            var tp2 = this.boxWith3 + n2 * CoverPipeDistance + jw;
                            double p1;
                            double p2;
                            if ((n1 > 0) && (System.Math.Abs(xe - t3) < tp2))
                            {
                                p1 = this.boxHeight2;
                                p2 = yy - p1 - 1.5 - this.ptRate * routeWidth * 0.5 -
                                       this.boxHeight3 * 0.5;
                            }
                            else
                            {
                                p1 = this.boxHeight2;
                                p2 = yy - p1 - 1.5 - this.ptRate * routeWidth * 0.5;
                            }
                            if (firstFlg)
                            {
                                DrawTextBox(sCol, sRow, s1, tx, p2,
                                    this.boxWith2 + tx, p2 + p1,
                                       ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                            }

                            if ((n1 > 0) && (System.Math.Abs(xe - t3) < tp2))
                            {
                                p2 = this.ptRate * routeWidth * 0.5 + (yy + 1.5)
                                    + this.boxHeight3 * 0.5;
                            }
                            else
                            {
                                p2 = this.ptRate * routeWidth * 0.5 + (yy + 1.5);
                            }
                            double x1 = StringConvert.ToDouble(s2);
                            s2 = x1.ToString("#,##0");
                            if (firstFlg)
                            {
                                this.DrawTextBox(sCol, sRow, s2, tx, p2,
                                    this.boxWith2 + tx,
                                    this.boxHeight2 + p2,
                                    ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                            }
                        }
                        t3 = xe;
                    }
                    else
                    {
                        // A non-route entity becomes a joint at the current end x. It is collected
                        // only in the drawing pass, and only when GetBranchPoint recognises its
                        // shape.
                        var pt3 = fe2.ContainerNode;
                        if ((false == firstFlg) && (null != pt3))
                        {
                            var pf1 = GetBranchPoint(pt3, fe2, xe, yy, fee5, feee);
                            if (null != pf1)
                            {
                                branchs.Add(pf1);
                            }
                        }
                    }
                    // Only the first branch is followed, so side branches of a split are not
                    // walked here.
                    if (e1.branches.Count > 0)
                    {
                        e1 = e1.branches[0];
                    }
                    else
                    {
                        e1 = null;
                    }
                }

                // 取り合い部表記
                if (false == firstFlg)
                {
                    // The destination box goes at the chain end. The joint code below it is shown
                    // unless the end joint is non-aggregate, and its width is jointWidth instead
                    // of boxWith.
                    var hb = this.boxHeight * 0.5;
                    DrawTextBox(sCol, sRow, strdest,
                        xe, yy - hb, this.boxWith + xe, hb + yy,
                        ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Default);
                    if (false == nonAggregate)
                    {
                        var px1 = this.boxWith * 0.5 + xe;
                        var h4 = this.boxHeight;
                        var h7 = this.boxSpace;
                        var mx2 = this.jointWidth * 0.5;
                        DrawTextBox(sCol, sRow, strcode,
                            px1 - mx2, h4 * 0.5 + yy + h7, px1 + mx2, h4 * 2.5 + yy + h7,
                            ExcelReportCtrl.TextAlign.Center, true);
                    }

                    // Joint symbols are drawn after the routes so that their filled squares cover
                    // the line ends.
                    for (int k = 0; k < branchs.Count; k++) {
                        var ptp = branchs[k];
                        b.FacilityEntity fe = ptp.entity as b.FacilityEntity;
                        if (fe.GetType() == typeof(ValleLia.Entities.Facility.Valve))
                        {
                            // 仕切弁
                            continue;
                        }

                        switch (ptp.BranchType) {
                        case BranchPointTypes.Elbow:
                            this.DrawElbow(this.sCol, this.sRow,
                                ptp.xx, ptp.yy);
                            break;
                        case BranchPointTypes.Socket:
                            this.DrawSocket(this.sCol, this.sRow,
                                ptp.xx, ptp.yy);
                            break;
                        default:
                            var mid = fe.ID;
                            var eattr = edaAttrDicH[mid.ToString()];
                            DrawReducer(this.sCol, this.sRow,
                                ptp.xx, ptp.yy, eattr.EntDirection);
                            break;
                        }
                        DrawJointNumber(fe, ptp.xx, ptp.yy);
                    }
                }
            }
            this.excel.Init(sCol, sRow);
            GC.KeepAlive(this);
            return ret;
        }

        // 分岐描画
        private void DrawInRoute(int pos, double xc, double yy,
            ref List<DbEntity> entitylist,
            ref List<BranchPoint> jointPList, bool firstFlg) {
            // Draws the in-route leaving a header port at (xc, yy), going up for pos 3 or down for
            // pos 1. The room up to the labels at the area edge is shared equally among the route
            // entities. Intermediate fittings are collected into jointPList as elbow, reducer or
            // socket points, and the last entity gives the joint text.
            b.FacilityEntity fentity;
            double h2;

            // w1 and r1 are the width and height of the supply label box (主管 or 給湯器) drawn at the
            // end of the route.
            var w1 = boxWith;
            double r1 = boxHeight;
            ExcelReportCtrl.LineStyle t7 = ExcelReportCtrl.LineStyle.None;
            double t8 = 0;

            double jointlen;
            double yy2;
            string str1 = null;
            string label;

            // Stays empty unless the last entity is reached as a non-route, so no joint label is
            // drawn when the run ends on a route.
            string jointText = "";
            // 呼称のみ取得
            fentity = entitylist[0] as b.FacilityEntity;
            // The first entity's purpose picks the end label: 給水 gives 主管, and anything else gives
            // 給湯器. The list must have at least one entity.
            if (fentity.GetPurpose().PurposeType == "給水")
            {
                label = "主管";
            }
            else
            {
                label = "給湯器";
            }

            // 配管本数
            int rCount = 0;
            // Only route entities share the length; fittings take up no room.
            for (int k = 0; k < entitylist.Count; k++)
            {
                fentity = entitylist[k] as b.FacilityEntity;
                if (fentity.ContainerNode.Movement.IsRoute())
                {
                    rCount++;
                }
            }
            bool nonaggregate = false;
            if (3 == pos)
            {
                // 上
                h2 = boxHeight * 3 + boxSpace;
                // Upward: the top 3 * boxHeight + boxSpace is kept for labels. With yy 100,
                // boxHeight 5 and boxSpace 4, h2 = 19, and three routes get (100 - 19) / 3 = 27
                // each.
                if (0 != rCount)
                {
                    jointlen = (yy - h2) / rCount;
                }
                else
                {
                    // With no routes, the whole distance is used and no division by zero occurs.
                    jointlen = yy - h2;
                }
                for (int t4 = 0; t4 < entitylist.Count; t4++)
                {
                    fentity = entitylist[t4] as b.FacilityEntity;

                    var pt = fentity.ContainerNode;
                    if (pt.Movement.IsRoute())
                    {
                        var s2 = fentity.PartsItemName;
                        var s3 = GetPipeText(fentity);
                        fentity.GetParameter("BendLengthRealLines", ref str1);
                        // The line style and width are looked up in both passes, so t8 also
                        // offsets the labels in the first pass.
                        GetRouteWidth(s2, ref t7, ref t8);
                        yy2 = yy - jointlen;
                        int n1;
                        if (false == firstFlg)
                        {
                            this.DrawLine(this.sCol, this.sRow, xc, yy2, xc, yy, t7, t8);
                            n1 = this.DrawCoverData(fentity, this.sCol, this.sRow, xc, yy, xc, yy2, true);
                        }
                        else
                        {
                            n1 = this.GetCoverData(fentity, System.Math.Abs(yy2 - yy), true);
                        }

                        if (false == Calc.IsNearZero(StringConvert.ToDouble(str1)))
                        {
                            var w3 = this.boxSpace;
                            // The size and length labels sit left of the line, separated by
                            // boxSpace, half the scaled line width, and 1.2 more units. They stack
                            // around the segment's midpoint h4.
                            var xx2 = xc - this.boxWith2 - w3 - ptRate * t8 * 0.5 - 1.2;
                            var h4 = (yy2 + yy) * 0.5;
                            var r4 = this.boxHeight2;
                            var a = h4 - r4 - w3 * 0.5;
                            double m1 = r4 * 2;
                            int n2;
                            if (n1 % 2 == 0)
                            {
                                n2 = n1;
                            }
                            else
                            {
                                n2 = n1 + 1;
                            }
                            double n3 = this.boxWith3 + n2 * CoverPipeDistance + m1;
                            // When markers exist and the segment is shorter than the space they
                            // need, the labels move further left by half a cover-box width.
                            if ((n1 > 0) && (System.Math.Abs(yy2 - yy) < n3))
                            {
                                xx2 -= this.boxWith3 * 0.5;
                            }
                            if (firstFlg)
                            {
                                this.DrawTextBox(this.sCol, this.sRow, s3, xx2, a,
                                    this.boxWith2 + xx2,
                                    this.boxHeight2 + a,
                                    ExcelReportCtrl.TextAlign.Right, true);
                            }

                            a = this.boxSpace * 0.5 + h4;
                            // #,###
                            double x1 = StringConvert.ToDouble(str1);
                            var lenText = x1.ToString("#,##0");
                            if (firstFlg)
                            {
                                this.DrawTextBox(this.sCol, this.sRow, lenText, xx2, a,
                                    this.boxWith2 + xx2,
                                    this.boxHeight2 + a,
                                    ExcelReportCtrl.TextAlign.Right, true);
                            }
                        }
                        // The next segment starts where this one ended.
                        yy = yy2;
                    }
                    else if ((0 < t4) && (t4 < (entitylist.Count - 1))) {
                        // An L-shaped node in the middle of the run becomes an elbow point in both
                        // passes.
                        if (pt.IsShapeL()) {
                            var tp2 = new BranchPoint();
                            tp2.entity = fentity;
                            tp2.xx = xc;
                            tp2.yy = yy;
                            tp2.BranchType = BranchPointTypes.Elbow;
                            jointPList.Add(tp2);
                        } else {
                            // レデューサー
                            var fe3 = entitylist[t4 + 1 - 2] as b.FacilityEntity;
                            // Any other middle node compares FormatedSize of its neighbours at
                            // t4-1 and t4+1. Both neighbours must be routes; otherwise nothing is
                            // recorded.
                            var fe4 = entitylist[t4 + 1] as b.FacilityEntity;
                            b.ContainerNode pd1 = fe3.ContainerNode;
                            b.ContainerNode pd2 = fe4.ContainerNode;
                            if ((pd1.Movement.IsRoute()) &&
                                (pd2.Movement.IsRoute()))
                            {
                                string s3X = null;
                                string s4X = null;
                                fe3.GetParameter("FormatedSize", ref s3X);
                                fe4.GetParameter("FormatedSize", ref s4X);
                                // Different sizes mean a reducer, recorded only in the drawing
                                // pass. Equal sizes give a socket.
                                if (s3X != s4X) {
                                    if (false == firstFlg) {
                                        var tp2X = new BranchPoint();
                                        tp2X.entity = fentity;
                                        tp2X.xx = xc;
                                        tp2X.yy = yy;
                                        tp2X.BranchType = BranchPointTypes.Reducer;
                                        jointPList.Add(tp2X);
                                        uint uuid = fentity.ID;
                                        EdaAttribute eAttr1;
                                        // The reducer's attribute is created when its ID is not
                                        // yet in edaAttrDicH, because DrawHeader later looks it up
                                        // by that ID to orient the symbol.
                                        if (edaAttrDicH.ContainsKey(uuid.ToString()))
                                        {
                                            eAttr1 = edaAttrDicH[uuid.ToString()];
                                        }
                                        else
                                        {
                                            eAttr1 = new EdaAttribute();
                                        }

                                        // Going up, a smaller size before the node than after it
                                        // points the reducer Down, and otherwise Up. The downward
                                        // branch below uses the opposite mapping.
                                        var tp11 = StringConvert.ToDouble(s3X);
                                        if (tp11 < StringConvert.ToDouble(s4X))
                                        {
                                            eAttr1.EntDirection =
                                                        b.EdaAttribute.EntityDirection.Down;
                                        }
                                        else
                                        {
                                            eAttr1.EntDirection =
                                                        b.EdaAttribute.EntityDirection.Up;
                                        }

                                        edaAttrDicH[uuid.ToString()] = eAttr1;
                                    }
                                }
                                else
                                {
                                    if (false == firstFlg)
                                    {
                                        var tp2X = new BranchPoint();
                                        tp2X.entity = fentity;
                                        tp2X.xx = xc;
                                        tp2X.yy = yy;
                                        tp2X.BranchType = BranchPointTypes.Socket;
                                        jointPList.Add(tp2X);
                                    }
                                }
                            }
                        }
                    }
                    else if (t4 == (entitylist.Count - 1)) {
                        // The last entity, when it is not a route, gives the joint text and the
                        // non-aggregate flag for the label at the top.
                        jointText = GetJointText(fentity);
                        nonaggregate = fentity.NonAggregate;
                    }
                }
                if (false == firstFlg) {
                    // Drawing pass: the joint text fills y 0 to 2 * boxHeight, at the very top of
                    // the area, unless it is empty or non-aggregate.
                    if (false == string.IsNullOrEmpty(jointText) && false == nonaggregate) {
                        double w5 = this.jointWidth * 0.5;
                        this.DrawTextBox(this.sCol, this.sRow, jointText,
                            xc - w5, 0, w5 + xc, r1 * 2,
                            ExcelReportCtrl.TextAlign.Center, true);
                    }

                    // 加入管
                    double xx1 = boxHeight * 2 + boxSpace;
                    // The supply label spans 2 * boxHeight + boxSpace to 3 * boxHeight + boxSpace,
                    // so its bottom meets h2, where the routes end.
                    double hx1 = w1 * 0.5;
                    this.DrawTextBox(this.sCol, this.sRow, label,
                        xc - hx1, xx1, hx1 + xc, xx1 + r1,
                        ExcelReportCtrl.TextAlign.Center, false);
                }
            }
            else if (1 == pos)
            {
                // 下
                h2 = this.areaHeight - (this.boxHeight * 3) - this.boxSpace;
                // Downward: the routes end 3 * boxHeight + boxSpace above the bottom. yy2 starts
                // there, so the supply label has a place even when there are no routes.
                yy2 = h2;
                if (0 != rCount)
                {
                    jointlen = (h2 - yy) / rCount;
                }
                else
                {
                    jointlen = h2 - yy;
                }
                for (int t4 = 0; t4 < entitylist.Count; t4++)
                {
                    fentity = entitylist[t4] as b.FacilityEntity;
                    var pt = fentity.ContainerNode;
                    if (pt.Movement.IsRoute())
                    {
                        var s2 = fentity.PartsItemName;
                        var s3 = this.GetPipeText(fentity);
                        fentity.GetParameter("BendLengthRealLines", ref str1);
                        this.GetRouteWidth(s2, ref t7, ref t8);
                        // Segments grow toward larger y; otherwise the layout matches the upward
                        // case.
                        yy2 = jointlen + yy;
                        int n1;
                        if (false == firstFlg)
                        {
                            DrawLine(this.sCol, this.sRow, xc, yy, xc, yy2, t7, t8);
                            n1 = this.DrawCoverData(fentity, this.sCol, this.sRow, xc, yy, xc, yy2, true);
                        }
                        else
                        {
                            n1 = this.GetCoverData(fentity, System.Math.Abs(yy2 - yy), true);
                        }
                        if (false == Calc.IsNearZero(StringConvert.ToDouble(str1)))
                        {
                            var w3 = this.boxSpace;
                            var xx2 = xc - this.boxWith2 - w3 - ptRate * t8 * 0.5 - 1.2;
                            var h4 = (yy2 + yy) * 0.5;
                            var r4 = this.boxHeight2;
                            var a = h4 - r4 - w3 * 0.5;
                            double m1 = r4 * 2;
                            int n2;
                            if (n1 % 2 == 0)
                            {
                                n2 = n1;
                            }
                            else
                            {
                                n2 = n1 + 1;
                            }
                            double n3 = this.boxWith3 + n2 * CoverPipeDistance + m1;
                            if ((n1 > 0) && (System.Math.Abs(yy2 - yy) < n3))
                            {
                                xx2 -= this.boxWith3 * 0.5;
                            }
                            if (firstFlg)
                            {
                                this.DrawTextBox(this.sCol, this.sRow, s3, xx2, a,
                                    this.boxWith2 + xx2,
                                    this.boxHeight2 + a,
                                    ExcelReportCtrl.TextAlign.Right, true);
                            }
                            a = this.boxSpace * 0.5 + h4;
                            // #,###
                            double x1 = StringConvert.ToDouble(str1);
                            var lenText = x1.ToString("#,##0");
                            if (firstFlg)
                            {
                                this.DrawTextBox(this.sCol, this.sRow, lenText, xx2, a,
                                    this.boxWith2 + xx2,
                                    this.boxHeight2 + a,
                                    ExcelReportCtrl.TextAlign.Right, true);
                            }
                        }
                        yy = yy2;
                    }
                    else if ((0 < t4) && (t4 < (entitylist.Count - 1))) {
                        if (pt.IsShapeL()) {
                            var tp1 = new BranchPoint();
                            tp1.entity = fentity;
                            tp1.xx = xc;
                            tp1.yy = yy;
                            tp1.BranchType = BranchPointTypes.Elbow;
                            jointPList.Add(tp1);
                        } else {
                            // レデューサー
                            var fe3 = entitylist[t4 + 1 - 2] as b.FacilityEntity;
                            // Same neighbour size test as the upward case, with the opposite
                            // direction mapping.
                            var fe4 = entitylist[t4 + 1] as b.FacilityEntity;
                            var pd1 = fe3.ContainerNode;
                            var pd2 = fe4.ContainerNode;
                            if ((pd1.Movement.IsRoute()) &&
                                (pd2.Movement.IsRoute()))
                            {
                                string s3Y = null;
                                string s4X = null;
                                fe3.GetParameter("FormatedSize", ref s3Y);
                                fe4.GetParameter("FormatedSize", ref s4X);
                                if (s3Y != s4X) {

                                    if (false == firstFlg) {
                                        var tp1X = new BranchPoint();
                                        tp1X.entity = fentity;
                                        tp1X.xx = xc;
                                        tp1X.yy = yy;
                                        tp1X.BranchType = BranchPointTypes.Reducer;
                                        jointPList.Add(tp1X);
                                        uint uuid = fentity.ID;
                                        EdaAttribute eAttr1;
                                        if (edaAttrDicH.ContainsKey(uuid.ToString()))
                                        {
                                            eAttr1 = edaAttrDicH[uuid.ToString()];
                                        }
                                        else
                                        {
                                            eAttr1 = new EdaAttribute();
                                        }

                                        // Going down, a smaller size before the node than after it
                                        // points the reducer Up.
                                        var tp11 = StringConvert.ToDouble(s3Y);
                                        if (tp11 < StringConvert.ToDouble(s4X))
                                        {
                                            eAttr1.EntDirection =
                                                        b.EdaAttribute.EntityDirection.Up;
                                        }
                                        else
                                        {
                                            eAttr1.EntDirection =
                                                        b.EdaAttribute.EntityDirection.Down;
                                        }

                                        edaAttrDicH[uuid.ToString()] = eAttr1;
                                    }
                                }
                                else
                                {
                                    if (false == firstFlg)
                                    {
                                        var tp1X = new BranchPoint();
                                        tp1X.entity = fentity;
                                        tp1X.xx = xc;
                                        tp1X.yy = yy;
                                        tp1X.BranchType = BranchPointTypes.Socket;
                                        jointPList.Add(tp1X);
                                    }
                                }
                            }
                        }
                    }
                    else if (t4 == (entitylist.Count - 1)) {
                        jointText = GetJointText(fentity);
                        nonaggregate = fentity.NonAggregate;
                    }
                }
                if (false == firstFlg) {
                    // 加入管
                    double xx1 = w1 * 0.5;
                    // The supply label starts at yy2, where the last route ends.
                    this.DrawTextBox(this.sCol, this.sRow, label,
                        xc - xx1, yy2, xx1 + xc, yy2 + r1,
                        ExcelReportCtrl.TextAlign.Center, false);
                    if (false == string.IsNullOrEmpty(jointText) && false == nonaggregate) {
                        var jointWidth1 = this.jointWidth;
                        double jointx = xc -
                            jointWidth1 * 0.5;
                        // The joint text starts one box height and boxSpace below the supply label
                        // and is 2 * boxHeight tall, so it ends at areaHeight.
                        double jointy = boxHeight + yy2 + boxSpace;
                        this.DrawTextBox(this.sCol,
                            this.sRow, jointText, jointx, jointy,
                            jointWidth1 + jointx, r1 * 2 + jointy,
                            ExcelReportCtrl.TextAlign.Center, true);
                    }
                }
            }
        }

        // チーズ描画
        private double DrawCheese(double xx, double yy, DbEntity entity,
            bool firstflg2, bool firstFlg) {
            // Lays out a tee starting at xx and returns xx + 1.2 * lenRoute in both passes. Only
            // the drawing pass draws the joint label and outline.
            var h1 = lenRoute;
            var w1 = h1 * 1.2;
            var w2 = headerNameWidth + 2;
            var w3 = w1 + xx;
            // The joint label is headerNameWidth + 2 wide, centred at xx + 0.6 * lenRoute, and
            // spans one box height on each side of the centre line.
            if (false == firstFlg) {
                var fentity = entity as b.FacilityEntity;
                var w4 = h1 * 0.6 + xx;
                var r1 = this.boxHeight;
                var h7 = r1 + yy;
                var h8 = yy - r1;
                var s1 = GetJointText(fentity);
                var w5 = w2 * 0.5;
                this.DrawTextBox(this.sCol, this.sRow,
                    s1, w4 - w5, h8, w5 + w4, h7,
                    ExcelReportCtrl.TextAlign.Center, true);
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                // firstflg2: a wide section 0.7 * lenRoute each side of the centre from xx to xx +
                // lenRoute, then a narrower section 0.5 * lenRoute each side out to w3.
                if (true == firstflg2) {
                    var h9 = h1 * 0.7;
                    var yy2 = h9 + yy;
                    var yy1 = yy - h9;
                    this.excel.DrawLine(sCol, sRow, xx, yy1, xx, yy2);
                    var w6 = h1 + xx;
                    this.excel.DrawLine(sCol, sRow, xx, yy1, w6, yy1);
                    this.excel.DrawLine(sCol, sRow, xx, yy2, w6, yy2);
                    var r4a = h1 * 0.5;
                    var yy3 = yy - r4a;
                    this.excel.DrawLine(sCol, sRow, w6, yy1, w6, yy3);
                    var hc3 = r4a + yy;
                    this.excel.DrawLine(sCol, sRow, w6, hc3, w6, yy1);
                    this.excel.DrawLine(sCol, sRow, w6, yy3, w3, yy3);
                    this.excel.DrawLine(sCol, sRow, w6, hc3, w3, hc3);
                    this.excel.DrawLine(sCol, sRow, w3, yy3, w3, hc3);
                } else {
                    // Otherwise the order reverses: a narrow section from xx to xx + 0.2 *
                    // lenRoute, then the wide section out to w3.
                    var h5 = h1 * 0.5;
                    var h6 = h5 + yy;
                    var h7a = yy - h5;
                    this.excel.DrawLine(sCol, sRow, xx, h7a, xx, h6);
                    double h8a = h1 * 0.2 + xx;
                    this.excel.DrawLine(sCol, sRow, xx, h7a, h8a, h7a);
                    this.excel.DrawLine(sCol, sRow, xx, h6, h8a, h6);
                    var h9 = h1 * 0.7;
                    var yy2 = yy - h9;
                    this.excel.DrawLine(sCol, sRow, h8a, yy2, h8a, h7a);
                    var yy1 = h9 + yy;
                    this.excel.DrawLine(sCol, sRow, h8a, h6, h8a, yy1);
                    this.excel.DrawLine(sCol, sRow, h8a, yy2, w3, yy2);
                    this.excel.DrawLine(sCol, sRow, h8a, yy1, w3, yy1);
                    this.excel.DrawLine(sCol, sRow, w3, yy2, w3, yy1);
                }
                this.excel.Init(sCol, sRow);
            }


            GC.KeepAlive(this);
            return w3;
        }

        // 四角描画
        private double DrawBox(double xx, double yy, DbEntity entity,
            bool headerflg, bool firstFlg) {
            // Lays out a rectangular fitting and returns its right edge: xx + 0.25 * lenRoute, or
            // xx + lenRoute when headerflg is set. A null entity still gets its outline in the
            // drawing pass but no label.
            var h1 = lenRoute;
            var h3 = h1;
            // h2 matches the label gap used by the header and elbow, 0.75 * lenRoute + 2 below the
            // centre line.
            var h2 = h1 * 0.75 + 2;
            var a1 = h3 * 0.125 + xx;
            var w1 = h3 * 0.25 + xx;
            // For example, lenRoute 8 gives a box 2 units wide, or 8 units wide with headerflg.
            if (true == headerflg) {
                w1 = h3 + xx;
            }
            if (false == firstFlg) {
                if (null != entity) {
                    var px = jointWidth + 2;
                    var fentity = entity as b.FacilityEntity;
                    // Both modes put a one-box-height joint label jointWidth + 2 wide below the
                    // box, centred at xx + 0.125 * lenRoute.
                    if (true == headerflg) {
                        // 取り合い部表記
                        {
                            var yy2 = h2 + yy;
                            var h4 = this.boxHeight;
                            var h5 = h4 + yy2;
                            var s1 = GetJointText(fentity);
                            var px1 = px * 0.5;
                            var px2 = a1 - px1;
                            this.DrawTextBox(this.sCol, this.sRow, s1, px2, yy2, a1 + px1, h5,
                                ExcelReportCtrl.TextAlign.Center, true);
                        }
                    } else {
                        var yy3 = h2 + yy;
                        var h6 = this.boxHeight;
                        var h7 = h6 + yy3;
                        var s1 = GetJointText(fentity);
                        var px1 = px * 0.5;
                        var px2 = a1 - px1;
                        this.DrawTextBox(this.sCol, this.sRow, s1, px2, yy3, a1 + px1, h7,
                            ExcelReportCtrl.TextAlign.Center, true);
                    }
                }
                this.excel.SetLineStyle(sCol, sRow,
                    ExcelReportCtrl.LineStyle.Solid);
                this.excel.SetLineColor(sCol, sRow,
                    ExcelReportCtrl.XlsColor.White);
                this.excel.SetLineWeight(sCol, sRow, 2);
                // The header box is 0.5 * lenRoute tall on each side of the centre; the plain box
                // is 0.4 * lenRoute.
                if (true == headerflg) {
                    var h4 = h3 * 0.5;
                    var yy2 = yy - h4;
                    var px = w1;
                    this.excel.DrawLine(sCol, sRow, xx, yy2, px, yy2);
                    var h5 = h4 + yy;
                    this.excel.DrawLine(sCol, sRow, xx, h5, px, h5);
                    this.excel.DrawLine(sCol, sRow, xx, yy2, xx, h5);
                    this.excel.DrawLine(sCol, sRow, px, yy2, px, h5);
                } else {
                    var h4 = h3 * 0.4;
                    var yy2 = yy - h4;
                    var px = w1;
                    this.excel.DrawLine(sCol, sRow, xx, yy2, px, yy2);
                    var h5 = h4 + yy;
                    this.excel.DrawLine(sCol, sRow, xx, h5, px, h5);
                    this.excel.DrawLine(sCol, sRow, xx, yy2, xx, h5);
                    this.excel.DrawLine(sCol, sRow, px, yy2, px, h5);
                }
                this.excel.Init(sCol, sRow);
            }


            GC.KeepAlive(this);
            return w1;
        }

        /// <summary>
        /// カバーデータを集計する
        /// </summary>
        /// <param name="fentity">配管</param>
        /// <param name="routeLength">配管中心線の長さ</param>
        /// <returns>カバーデータ数（配管内に収まらない場合は負数）</returns>
        private int GetCoverData(b.FacilityEntity fentity, double routeLength,
            bool headerMode) {
            // Counts the covers of a pipe and adds them to coverdatalist. It returns the count,
            // negated when headerMode is false, there is more than one cover, and routeLength is
            // below count * 6.5 + 13. Entities that are not pipes return 0 and add nothing.
            int ret = 0;
            var pipeX = fentity as b.Pipe;
            if (null != pipeX) {
                // The cover list comes from the pipe, using the exchange-name and saya settings;
                // both need to be assigned before this runs.
                var list = pipeX.GetCoverAreaDatasAllHeader(this.exNameSettings, this.sayaSettings);
                ret = list.Count;
                // For example, 3 covers on a route of length 30 give -3, since 30 < 3 * 6.5 + 13 =
                // 32.5.
                if (ret > 1 && false == headerMode) {
                    if (routeLength < ret * CoverPipeDistance + 13) {
                        ret = -ret;
                    }
                }
                foreach (var data in
                    list) {
                    string text;
                    // Only saya, fireproof and UBpenet covers are added to the tally; other kinds
                    // such as ceiling caps count toward the return value but get no row.
                    if (data.IsSayaKan() || data.IsFireproof() || data.IsUBpenet()) {
                        if (data.IsUBpenet()) {
                            // 胴裏貫通
                            text = data.PartsName;
                        } else if (data.IsFireproof()) {
                            text = string.Format("{0} {1:#,##0}mm",
                                data.PartsName, data.Length);
                        } else {
                            text = string.Format("{0}", data.Length);
                        }
                        // Display text by kind: UBpenet uses the parts name, fireproof uses "name
                        // 1,234mm", and saya uses the bare length. A row with the same name and
                        // text has its count incremented instead of being duplicated.
                        int idx = -1;
                        string[] p3 = null;
                        if (0 < this.coverdatalist.Count) {
                            for (int i = 0; i < this.coverdatalist.Count; i++) {
                                idx = i;
                                p3 = this.coverdatalist[i];
                                if (p3[0] == data.Name && p3[1] == text) {
                                    break;
                                }
                                idx = -1;
                            }
                        }
                        // The matched row's array is changed in place, so the list entry itself
                        // holds the new count.
                        if (-1 != idx) {
                            var t = StringConvert.ToInt32(p3[3]) + 1;
                            p3[3] = string.Format("{0}", t);
                            continue;
                        }

                        // A new row starts with an empty legend number and a count of "1".
                        string[] p4 = new string[5];
                        p4[0] = data.Name;
                        p4[1] = text;
                        p4[2] = "";
                        p4[3] = "1";
                        p4[4] = data.Type.ToString();

                        this.coverdatalist.Add(p4);
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// カバーデータ表示用にデータを加工する
        /// </summary>
        private void SetDispCoverData() {
            // ソート
            if (this.coverdatalist.Count + (jointNumbers?.Count ?? 0) < 1) {
                // Returns without writing anything when there are neither covers nor joint
                // numbers.
                GC.KeepAlive(this);
                return;
            }
            // Sorts the cover rows with CompareCoverList, numbers them after the joints, builds
            // the legend text, and writes it to the range named 凡例.
            this.coverdatalist.Sort(CompareCoverList);

            // 番号表記
            string[] p1;
            string[] p3;
            string str1, str3, str6;
            string str5;

            // str3 holds the joint part of the legend: 【継手】 followed by each joint's ToString
            // text, each preceded by a full-width space.
            str3 = "";
            // 継手分
            int jointCount = 0;
            if (jointNumbers?.Count > 0) {
                jointCount = jointNumbers.Count;
                str3 = "【継手】";
                foreach (var item in jointNumbers.Values) {
                    str6 = "　";
                    str3 += str6 + item.ToString();
                }
            }
            if (0 < this.coverdatalist.Count) {
                // Cover numbers continue after the joints. With 2 joints the first cover row
                // becomes 3, so the numbers that GetDataNo returns for markers depend on running
                // this first.
                var idx = jointCount + 1;
                for (int i = 0; i < this.coverdatalist.Count; i++) {
                    // #, サヤ管Name, length, count, 要素
                    this.coverdatalist[i][2] = string.Format("{0}", idx + i);
                }
            }

            // str1 starts with the first row's name in 【】 and adds a new 【name】 heading each time
            // the name changes. Because of the sort, rows with the same name are adjacent.
            str1 = "";
            if (this.coverdatalist.Count > 0) {
                p3 = this.coverdatalist[0];
                var t = p3[0];
                str1 = string.Format("【{0}】", t);
                str5 = p3[0];
                for (int i1 = 0; i1 < this.coverdatalist.Count; i1++) {
                    p1 = this.coverdatalist[i1];
                    if (str5 != p1[0]) {
                        str1 += string.Format("　　【{0}】", p1[0]);
                        str5 = p1[0];
                    }
                    // UBpenet and fireproof rows show their text and a 個 count. Other rows add mm
                    // and a 本 count. A count of exactly "1" shows no count.
                    if (p1[4] == "UBpenet" || p1[4] == "Fireproof") {
                        if (p1[3] == "1") {
                            str1 += string.Format("　[{0}]{1}", p1[2],
                                p1[1]);
                        } else {
                            str1 += string.Format("　[{0}]{1}…{2}個", p1[2],
                                p1[1], p1[3]);
                        }
                    } else {
                        if (p1[3] == "1") {
                            str1 += string.Format("　[{0}]{1:#,##0}mm", p1[2],
                                p1[1]);
                        } else {
                            str1 += string.Format("　[{0}]{1:#,##0}mm…{2}本", p1[2],
                                p1[1], p1[3]);
                        }
                    }
                }
            }


            // 一行で表記
            {
                // The top-left cell of the 凡例 range receives the text.
                int row1 = 0, col1 = 0, row2 = 0, col2 = 0;
                this.excel.GetRangeAddress("凡例", ref row1, ref col1,
                    ref row2, ref col2);
                // In header mode, the joint text is appended to the legend already in that cell
                // and the covers go one column to the right. This combines with the header parts
                // summary that OutHeaderinfo writes to the same cell.
                if (polyPipeListup.IsPolyHeaderMode()) {
                    if (!string.IsNullOrEmpty(str3)) {
                        var legend = this.excel.GetString(row1, col1);
                        str6 = "　　";
                        this.excel.SetString(row1, col1, legend + str6 + str3);
                    }
                    this.excel.SetString(row1, col1 + 1, str1);
                } else {
                    // Otherwise joints and covers take adjacent columns, or the covers alone take
                    // the first cell.
                    if (!string.IsNullOrEmpty(str3)) {
                        this.excel.SetString(row1, col1, str3);
                        this.excel.SetString(row1, col1 + 1, str1);
                    } else {
                        this.excel.SetString(row1, col1, str1);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 登録済みのデータを取得する
        /// </summary>
        private bool GetDataNo(string sayaName, double sayaLen,
            ref string[] getdata) {
            // Finds the cover row with this name whose text equals the length as formatted by
            // string.Format. It returns true and hands back the row itself, so changes to it
            // change coverdatalist.
            bool ret = false;
            int p2 = -1;
            string[] p3 = null;
            if (0 < this.coverdatalist.Count) {
                for (int i = 0; i < this.coverdatalist.Count; i++) {
                    p2 = i;
                    p3 = this.coverdatalist[i];
                    // The length is formatted with no pattern, so it matches only rows whose text
                    // was also written without a pattern, which are saya rows.
                    if (p3[0] == sayaName && p3[1] == string.Format("{0}", sayaLen)) {
                        break;
                    }
                    p2 = -1;
                }
            }
            if (-1 != p2) {
                getdata = p3;
                ret = true;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// データ№を取得
        /// </summary>
        private string GetDataNo(f.CoverAreaData cdata) {
            // Returns the legend number of the row matching this cover, or an empty string when no
            // row matches. It rebuilds the same display text GetCoverData uses, so the lookup keys
            // agree.
            string str1;
            if (cdata.IsUBpenet()) {
                // 胴裏貫通
                str1 = cdata.PartsName;
            } else if (cdata.IsFireproof()) {
                str1 = string.Format("{0} {1:#,##0}mm",
                    cdata.PartsName, cdata.Length);
            } else {
                str1 = string.Format("{0}", cdata.Length);
            }
            // The match loop keeps p2 only when it breaks on a match; otherwise p2 returns to -1
            // after each row.
            string[] p1 = null;
            int p2 = -1;
            string[] p3 = null;
            string retno = "";
            if (0 < this.coverdatalist.Count) {
                for (int i = 0; i < this.coverdatalist.Count; i++) {
                    p2 = i;
                    p3 = this.coverdatalist[i];
                    if (p3[0] == cdata.Name && p3[1] == str1) {
                        break;
                    }
                    p2 = -1;
                }
            }
            // The number comes from column 2, which holds a value only after SetDispCoverData has
            // numbered the rows.
            if (-1 != p2) {
                p1 = this.coverdatalist[p2];
                var errorItem = StringConvert.ToInt32(p1[2]);
                retno = errorItem.ToString();
            }
            GC.KeepAlive(this);
            return retno;
        }



        /// <summary>
        /// サヤ管表記
        /// </summary>
        /// <param name="fentity">配管</param>
        /// <param name="xx1">始点X</param>
        /// <param name="yy1">始点Y</param>
        /// <param name="xx2">終点X</param>
        /// <param name="yy2">終点Y</param>
        /// <param name="headerMode">ヘッダー配管か</param>
        /// <returns>表記したカバーデータ数（枠外表記の場合は負数）</returns>
        private int DrawCoverData(b.FacilityEntity fentity,
            int sCol, int sRow, double xx1, double yy1,
            double xx2, double yy2, bool headerMode) {
            // Draws the cover markers along a pipe drawn from (xx1, yy1) to (xx2, yy2) and returns
            // how many covers it has. Non-pipes and pipes without covers return 0. A crowded
            // non-header pipe gets its markers outside the area and a negative count, matching
            // GetCoverData.
            double tyy;
            int p1;

            var pipe = fentity as b.Pipe;
            if (null == pipe) {
                return 0;
            }
            // The cover data is only read here; the tally in coverdatalist stays as GetCoverData
            // left it.
            var list = pipe.GetCoverAreaDatasAllHeader(this.exNameSettings, this.sayaSettings);
            int ret = list.Count;
            if (0 == ret) {
                GC.KeepAlive(this);
                return 0;
            }
            if (1 < ret && false == headerMode) {
                var p = xx2 - xx1;
                var q = yy2 - yy1;
                // Crowding uses the straight-line length. For example, a segment from (0, 0) to
                // (0, 30) with 3 covers is 30 < 32.5, so the markers go outside.
                if (System.Math.Sqrt(q * q + p * p) <
                    ret * CoverPipeDistance + 13) {
                    // The outside layout treats a pipe as horizontal only when its two y values
                    // are exactly equal.
                    byte replaceBypass;
                    // 水平と仮定した場合
                    if (yy1 == yy2) {
                        replaceBypass = 1;
                    } else {
                        replaceBypass = 0;
                    }
                    // 枠外表記
                    this.DrawCoverDataOutside(list,
                        sCol, sRow,
                        (xx1 + xx2) * 0.5, (yy1 + yy2) * 0.5,
                        replaceBypass != 0);
                    return -ret;
                }
            }

            // Horizontal pipe: markers sit on yy1 and spread along x. In non-header mode an end is
            // pulled in 3 units when it has a parent or branches.
            if (yy1 == yy2) {
                // 横向き
                if (false == headerMode) {
                    var pe1 = edaAttrDic[fentity.ID];
                    if (null != (pe1.parent)) {
                        xx1 += 3;
                    }
                    if (0 < pe1.branches.Count) {
                        xx2 -= 3;
                    }
                }
                // tyy is the midpoint, and markers placed from either end stop there.
                tyy = (xx1 + xx2) * 0.5;
                p1 = 0;
            } else {
                // 縦向き
                if (yy2 < (this.areaHeight * 0.5)) {
                    // Vertical pipe ending in the upper half (p1 = -1): markers start from yy2 and
                    // move toward larger y.
                    p1 = -1;
                    if (false == headerMode) {
                        var pe1 = edaAttrDic[fentity.ID];
                        if (null != (pe1.parent)) {
                            yy1 -= 3;
                        }
                        if (0 < pe1.branches.Count) {
                            yy2 += 3;
                        }
                    }
                } else {
                    // Vertical pipe ending in the lower half (p1 = 1): markers start from yy2 and
                    // move toward smaller y.
                    p1 = 1;
                    if (false == headerMode) {
                        var pe1 = edaAttrDic[fentity.ID];
                        if (null != (pe1.parent)) {
                            yy1 += 3;
                        }
                        if (0 < pe1.branches.Count) {
                            yy2 -= 3;
                        }
                    }
                }
                tyy = (yy1 + yy2) * 0.5;
            }
            double ww;
            // Markers alternate between the two ends. Odd i takes covers from the end of the list
            // and places them inward from yy2; even i takes covers from the start and places them
            // inward from yy1. Neither side crosses the midpoint.
            if (0 < p1) {
                // up
                for (int i = 1; i <= list.Count; i++) {
                    f.CoverAreaData cdata;
                    if (0 != i % 2) {
                        int ii = i / 2;
                        cdata = list[list.Count - ii - 1];
                        if (i == 1) {
                            ww = yy2 - CoverPipeDistance;
                        } else {
                            ww = yy2 - ii * CoverPipeDistance - CoverPipeDistance;
                        }
                        if (tyy > ww) {
                            ww = tyy;
                        }
                    } else {
                        // Even i: cover jj - 1 sits jj * 6.5 from yy1.
                        int jj = i / 2;
                        cdata = list[jj - 1];
                        ww = jj * CoverPipeDistance + yy1;
                        if (tyy < ww) {
                            ww = tyy;
                        }
                    }
                    // Marker by kind: saya gets a numbered box, fireproof a diamond, ceiling cap
                    // an X, and UBpenet an ellipse. All are centred on the pipe at the computed
                    // position.
                    if (cdata.IsSayaKan())
                    {
                        var bw = this.boxWith3;
                        var a = xx1 - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = ww - r1 * 0.5;
                        var ss2 = GetDataNo(cdata);
                        DrawTextBox(sCol, sRow, ss2, a, yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Default);
                    }
                    else if (cdata.IsFireproof()) {
                        // 耐火試験機関名
                        var bw = this.boxWith3;
                        var a = xx1 - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = ww - r1 * 0.5;
                        DrawTextBox(sCol, sRow, GetDataNo(cdata), a, yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Diamond);
                    } else if (cdata.IsCeilingCap()) {
                        //キャップカバー
                        DrawXLine(sCol, sRow, xx1, ww);
                    } else if (cdata.IsUBpenet()) {
                        var bw = this.boxWith3;
                        var a = xx1 - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = ww - r1 * 0.5;
                        DrawTextBox(sCol, sRow, GetDataNo(cdata), a, yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Ellipse);
                    }
                }
            } else if (0 == p1) {
                // Horizontal example with xx1 0, xx2 40 and 3 covers: i=1 puts list[2] at 33.5,
                // i=2 puts list[0] at 6.5, and i=3 puts list[1] at 27, all within the midpoint
                // limit of 20 from their own ends.
                for (int i = 1; i <= list.Count; i++) {
                    f.CoverAreaData cdata;
                    if (0 != i % 2) {
                        int ii = i / 2;
                        cdata = list[list.Count - ii - 1];
                        if (i == 1) {
                            ww = xx2 - CoverPipeDistance;
                        } else {
                            ww = xx2 - ii * CoverPipeDistance - CoverPipeDistance;
                        }
                        if (tyy > ww) {
                            ww = tyy;
                        }
                    } else {
                        int jj = i / 2;
                        cdata = list[jj - 1];
                        ww = jj * CoverPipeDistance + xx1;
                        if (tyy < ww) {
                            ww = tyy;
                        }
                    }
                    if (cdata.IsSayaKan())
                    {
                        var bw = this.boxWith3;
                        var a = ww - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = yy1 - r1 * 0.5;
                        var ss4 = GetDataNo(cdata);
                        DrawTextBox(sCol, sRow, ss4, a, yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Default);
                    }
                    else if (cdata.IsFireproof()) {
                        //耐火試験機関名
                        var bw = this.boxWith3;
                        var a = ww - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = yy1 - r1 * 0.5;
                        DrawTextBox(sCol, sRow,
                            GetDataNo(cdata), a,
                            yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Diamond);
                    } else if (cdata.IsCeilingCap()) {
                        //キャップカバー
                        DrawXLine(sCol, sRow, ww, yy1);
                    } else if (cdata.IsUBpenet()) {
                        var bw = this.boxWith3;
                        var a = ww - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = yy1 - r1 * 0.5;
                        DrawTextBox(sCol, sRow, GetDataNo(cdata),
                            a, yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Ellipse);
                    }
                }
            } else {
                // down
                for (int i = 1; i <= list.Count; i++) {
                    f.CoverAreaData cdata;
                    // Same alternation as the upward case with the signs reversed: odd i moves
                    // from yy2 toward larger y, even i from yy1 toward smaller y.
                    if (0 != i % 2) {
                        int ii = i / 2;
                        cdata = list[list.Count - ii - 1];
                        if (i == 1) {
                            ww = yy2 + CoverPipeDistance;
                        } else {
                            ww = ii * CoverPipeDistance + yy2 + CoverPipeDistance;
                        }
                        if (tyy < ww) {
                            ww = tyy;
                        }
                    } else {
                        int jj = i / 2;
                        cdata = list[jj - 1];
                        ww = yy1 - jj * CoverPipeDistance;
                        if (tyy > ww) {
                            ww = tyy;
                        }
                    }
                    if (cdata.IsSayaKan())
                    {
                        var bw = this.boxWith3;
                        var a = xx1 - bw * 0.5;
                        var r1 = this.boxHeight3;
                        var yy = ww - r1 * 0.5;
                        var ss4 = GetDataNo(cdata);
                        DrawTextBox(sCol, sRow, ss4, a, yy, bw + a, r1 + yy,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Default);
                    }
                    else if (cdata.IsFireproof()) {
                        //耐火試験機関名
                        var bw9 = this.boxWith3;
                        var a1b = xx1 - bw9 * 0.5;
                        var r1b = this.boxHeight3;
                        var yy2b = ww - r1b * 0.5;
                        DrawTextBox(sCol, sRow, GetDataNo(cdata),
                            a1b, yy2b, bw9 + a1b, r1b + yy2b,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Diamond);
                    } else if (cdata.IsCeilingCap()) {
                        //キャップカバー
                        DrawXLine(sCol, sRow, xx1, ww);
                    } else if (cdata.IsUBpenet()) {
                        var bw2 = this.boxWith3;
                        var a2 = xx1 - bw2 * 0.5;
                        var r2 = this.boxHeight3;
                        var yy2c = ww - r2 * 0.5;
                        DrawTextBox(sCol, sRow, GetDataNo(cdata),
                            a2, yy2c, bw2 + a2, r2 + yy2c,
                            ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Ellipse);
                    }
                }
            }
            // Returns the full cover count, including kinds that have no marker.
            return ret;
        }
        // 分岐管を取得して列挙
        private void OutHeaderinfo(List<DbEntity> entities) {
            // Builds a parts summary and writes it to the 凡例 cell, replacing what is there.
            // Headers and other entities are counted by name and item name, exchange-name options
            // are counted under 【付属品】, and each group is sorted before equal rows are merged.
            int i1;
            List<string[]> hdrlist;
            List<string[]> hdrlist2;
            string[] p1;
            string s1, s2, s3, s4;
            List<string[]> sdrlist;
            List<string[]> sd2rlist;
            string[] pp1, pp2, pp3, pp4, origitem3;
            ExchangeNameSetting exNameS;
            string[] p2;
            int row1 = 0, col1 = 0, row2 = 0, col2 = 0;
            b.FacilityEntity oFentity;
            string strx = null;
            sdrlist = new List<string[]>();
            sd2rlist = new List<string[]>();

            hdrlist2 = new List<string[]>();
            hdrlist = new List<string[]>();

            // Rows are [名称, PartsItemName, count]. Entities that are not FacilityEntity are
            // skipped.
            foreach (var item1 in entities) {
                oFentity = item1 as b.FacilityEntity;
                if (null != oFentity) {
                    string[] p20 = new string[3];
                    strx = null;
                    oFentity.GetParameter("名称", ref strx);
                    p20[0] = strx;
                    p20[1] = oFentity.PartsItemName;
                    // Poly headers go to hdrlist and other entities to sd2rlist, so headers are
                    // listed first in the text.
                    if (oFentity.IsPolyHeader()) {
                        hdrlist.Add(p20);

                    } else {
                        sd2rlist.Add(p20);
                    }
                    oFentity.GetParameter("NonAggregateOption", ref strx);
                    exNameS = null;
                    if (!StringConvert.ToBoolean(strx) &&
                        oFentity.PartsID != null) {
                        if (exNameSettings.Contains(oFentity.PartsID.FullID)) {
                            if (exNameSettings.Joints.ContainsKey(
                                oFentity.PartsID.FullID))
                                exNameS = exNameSettings.Joints[
                                    oFentity.PartsID.FullID];
                        }
                    }
                    // Option rows keep column 0 as null and column 1 as the option text, and go to
                    // the header or other option list according to the entity.
                    if ((null != exNameS) && (null != exNameS.Options)) {
                        for (int ff4 = 0; ff4 < exNameS.Options.Count; ff4++) {
                            p1 = new string[3];
                            p1[1] = exNameS.Options[ff4];
                            if (oFentity.IsPolyHeader()) {
                                hdrlist2.Add(p1);

                            } else {
                                sdrlist.Add(p1);
                            }
                        }
                    }
                }
            }
            // The sorts put equal name and item pairs next to each other so the merge passes below
            // can count them in one sweep.
            hdrlist.Sort(CompareHeaderList);
            sd2rlist.Sort(CompareHeaderList);
            hdrlist2.Sort(CompareHeaderList);
            sdrlist.Sort(CompareHeaderList);

            bool first1 = false;
            int ff1 = 0;
            p1 = null;
            // Merge pass: the first row of each run gets count 1, and each equal row after it
            // raises that first row's count and is removed, with the index stepped back. For
            // example, [(A,x),(A,x),(A,y)] becomes [(A,x,"2"),(A,y,"1")].
            for (int ff2 = 0; ff2 < hdrlist.Count; ff2++) {
                pp1 = hdrlist[ff2];
                if (!first1) {
                    first1 = true;
                    ff1 = 1;
                    p1 = pp1;
                    pp1[2] = ff1.ToString();
                } else if (p1[0] == pp1[0] && p1[1] == pp1[1]) {
                    ff1++;
                    p1[2] = ff1.ToString();
                    hdrlist.RemoveAt(ff2);
                    ff2--;
                } else {
                    ff1 = 1;
                    p1 = pp1;
                    pp1[2] = ff1.ToString();
                }
            }
            // The same merge pass for non-header entities.
            bool first2 = false;
            int p12 = 0;
            p2 = null;
            for (int ff3x = 0; ff3x < sd2rlist.Count; ff3x++) {
                pp2 = sd2rlist[ff3x];
                if (!first2) {
                    first2 = true;
                    p12 = 1;
                    p2 = pp2;
                    pp2[2] = p12.ToString();
                } else if (p2[0] == pp2[0] && p2[1] == pp2[1]) {
                    p12++;
                    p2[2] = p12.ToString();
                    sd2rlist.RemoveAt(ff3x);
                    ff3x--;
                } else {
                    p12 = 1;
                    p2 = pp2;
                    pp2[2] = p12.ToString();
                }
            }

            // The same merge pass for header options.
            bool first3 = false;
            int ff3xx = 0;
            string[] p3 = null;
            for (int ff0 = 0; ff0 < hdrlist2.Count; ff0++) {
                pp3 = hdrlist2[ff0];
                if (!first3) {
                    first3 = true;
                    ff3xx = 1;
                    p3 = pp3;
                    pp3[2] = ff3xx.ToString();
                } else if (p3[0] == pp3[0] && p3[1] == pp3[1]) {
                    ff3xx++;
                    p3[2] = ff3xx.ToString();
                    hdrlist2.RemoveAt(ff0);
                    ff0--;
                } else {
                    ff3xx = 1;
                    p3 = pp3;
                    pp3[2] = ff3xx.ToString();
                }
            }

            // The same merge pass for non-header options.
            bool first4 = false;
            int ff3 = 0;
            string[] p30 = null;
            for (int ff34 = 0; ff34 < sdrlist.Count; ff34++) {
                pp4 = sdrlist[ff34];
                if (!first4) {
                    first4 = true;
                    ff3 = 1;
                    p30 = pp4;
                    pp4[2] = ff3.ToString();
                } else if (p30[0] == pp4[0] && p30[1] == pp4[1]) {
                    ff3++;
                    p30[2] = ff3.ToString();
                    sdrlist.RemoveAt(ff34);
                    ff34--;
                } else {
                    ff3 = 1;
                    p30 = pp4;
                    pp4[2] = ff3.ToString();
                }
            }


            // nameList tracks the names already shown, so a repeated name adds only " item (n個)"
            // and not a new 【name】 heading.
            List<string> nameList = new List<string>();
            string todispl = "";
            for (i1 = 0; i1 < hdrlist.Count; i1++) {
                origitem3 = hdrlist[i1];
                s4 = "個)";
                s3 = origitem3[2];
                s1 = " (";
                // Only the very first header row has no leading full-width spaces. A new name
                // later gets two spaces before its heading.
                if (string.IsNullOrEmpty(todispl)) {
                    nameList.Add(origitem3[0]);
                    s2 = "】 ";
                    todispl += "【" + origitem3[0] + s2 + origitem3[1] + s1 + s3 + s4;
                } else if (nameList.Contains(origitem3[0])) {
                    todispl += "　" + origitem3[1] + s1 + s3 + s4;
                } else {
                    s2 = "】 ";
                    todispl += "　　【" + origitem3[0] + s2 + origitem3[1] + s1 + s3 + s4;
                    nameList.Add(origitem3[0]);
                }
            }
            // Non-header rows share nameList with headers, so a name already shown under a header
            // is not repeated. These rows use the two-space prefix even when nothing comes before
            // them.
            for (i1 = 0; i1 < sd2rlist.Count; i1++) {
                pp1 = sd2rlist[i1];
                s4 = "個)";
                s3 = pp1[2];
                s1 = " (";
                if (nameList.Contains(pp1[0])) {
                    todispl += "　" + pp1[1] + s1 + s3 + s4;
                } else {
                    s2 = "】 ";
                    todispl += "　　【" + pp1[0] + s2 + pp1[1] + s1 + s3 + s4;
                    nameList.Add(pp1[0]);
                }
            }
            // The 【付属品】 heading appears only when at least one option row exists.
            if (0 < hdrlist2.Count || 0 < sdrlist.Count) {
                todispl += "　【付属品】";
            }

            for (i1 = 0; i1 < hdrlist2.Count; i1++) {
                pp2 = hdrlist2[i1];
                s2 = "個)";
                s3 = pp2[2];
                s1 = " (";
                todispl += "　" + pp2[1] + s1 + s3 + s2;
            }
            for (i1 = 0; i1 < sdrlist.Count; i1++) {
                pp2 = sdrlist[i1];
                s2 = "個)";
                s3 = pp2[2];
                s1 = " (";
                todispl += "　" + pp2[1] + s1 + s3 + s2;
            }

            // The whole summary goes into the first cell of the 凡例 range.
            this.excel.GetRangeAddress("凡例", ref row1, ref col1,
                ref row2, ref col2);
            excel.SetString(row1, col1, todispl);
            GC.KeepAlive(this);
        }

        // 切込取得の為に使います
        private bool IsNotch(b.ContainerNode header, b.ContainerNode notch) {
            // True when GetNotch finds a notch between header and notch.
            return (null != GetNotch(header, notch));
        }

        // 切込取得の為に使います
        private b.ContainerNode GetNotch(b.ContainerNode header,
            b.ContainerNode notch) {
            // Returns the notch node reached from header through notch. That is the node itself
            // when it is a notch, or the node on the far side of a single connecting pipe when
            // that node's entity is neither a header nor a header part. Otherwise it returns null.
            if (null == notch) {
                return null;
            }
            // A node that is itself a notch is returned unchanged.
            if (true == notch.Movement.IsNotch()) {
                GC.KeepAlive(this);
                return notch;
            }
            // Non-route nodes that are not notches end the search.
            if (false == notch.Movement.IsRoute()) {
                GC.KeepAlive(this);
                return null;
            }
            var virtualEntityDatas = polyPipeListup.GetEntity(notch.ID);
            b.Pipe pipe = virtualEntityDatas as b.Pipe;
            // The connecting pipe must be a real pipe, not a display-only one, connected at both
            // ends; a header is also required, to tell which side is the far side.
            if (null != pipe && null != header &&
                !pipe.IsDisplayPrimitive() && pipe.IsBothConnect(notch)) {
                // Takes the branching node on the side of the pipe away from header.
                var pNode = notch.GetNodeToBranchingNodeOfOtherNodeSide(header);
                if (null != pNode) {
                    b.FacilityEntity fEntity1 = polyPipeListup.GetEntity(pNode.ID)
                        as b.FacilityEntity;
                    if (null != fEntity1) {
                        // A header or header part on the far side does not count, so two header
                        // parts joined by a pipe are not reported as a notch.
                        if (false == (fEntity1.IsPolyHeaderParts()) &&
                            false == (fEntity1.IsPolyHeader())) {
                            GC.KeepAlive(this);
                            return pNode;
                        }
                    }
                }
            }
            return null;
        }

        // 接続分を取得する
        private BranchPoint GetBranchPoint(b.ContainerNode node,
            DbEntity entity, double x, double y,
            DbEntity ent1, DbEntity ent2) {
            // Classifies the joint at (x, y). An L-shaped node is an Elbow. Otherwise, when both
            // neighbours are routes, it is a Reducer if their FormatedSize differs and a Socket if
            // it matches. Anything else returns null.
            string s1 = null;
            string s2 = null;
            if (true == node.IsShapeL()) {
                var tp2 = new BranchPoint();
                tp2.entity = entity;
                tp2.xx = x;
                tp2.yy = y;
                tp2.BranchType = BranchPointTypes.Elbow;
                GC.KeepAlive(this);
                return tp2;
            } else {
                var h1 = ent1 as b.FacilityEntity;
                var h2 = ent2 as b.FacilityEntity;
                // A missing neighbour on either side, for example at the end of a chain, gives no
                // point.
                if ((null != h1) && (null != h2)) {
                    var pp1 = h1.ContainerNode;
                    var pp2 = h2.ContainerNode;
                    if ((pp1.Movement.IsRoute()) &&
                        (pp2.Movement.IsRoute()))
                    {
                        h1.GetParameter("FormatedSize", ref s1);
                        h2.GetParameter("FormatedSize", ref s2);
                        if (s1 != s2) {
                            var tp2a = new BranchPoint();
                            tp2a.entity = entity;
                            tp2a.xx = x;
                            tp2a.yy = y;
                            tp2a.BranchType = BranchPointTypes.Reducer;
                            GC.KeepAlive(this);
                            return tp2a;
                        } else {
                            var tp2a = new BranchPoint();
                            tp2a.entity = entity;
                            tp2a.xx = x;
                            tp2a.yy = y;
                            tp2a.BranchType = BranchPointTypes.Socket;
                            return tp2a;
                        }
                    }
                }
            }
            return null;
        }

        // パイプのサイズ等を取得
        private string GetPipeText(b.FacilityEntity fentity) {
            // Returns the pipe label chosen by the WriteType setting, which defaults to "Size".
            // "Number" gives PartsItemName, "Note" gives the DrawingNote parameter, and any other
            // value gives FormatedSize.
            string writeConfig;
            var sss3 = "";

            var s3 = "Size";
            var cKey = "StaticSettings.Drawing.PolyPipeLineType.WriteType";
            // The setting is read on every call, so a change to it takes effect on the next label
            // without rebuilding this object.
            writeConfig = ValleLia.Application.Settings.GetString(cKey, s3);
            if (writeConfig == "Number") {
                sss3 = fentity.PartsItemName;
            } else if (writeConfig == "Note") {
                fentity.GetParameter("DrawingNote", ref sss3);
            } else {
                fentity.GetParameter("FormatedSize", ref sss3);
            }

            GC.KeepAlive(this);
            return sss3;
        }

        // 継ぎ手取り合い部取得
        private string GetJointText(b.FacilityEntity fentity) {
            // Returns the joint label chosen by the WriteTypeJoint setting, which defaults to
            // "Number". "Note" gives the DrawingNote parameter, and every other value gives
            // PartsItemName.
            var sss3 = "";
            string writeConfig;
            var s3 = "Number";
            var cKey = "StaticSettings.Drawing.PolyPipeLineType.WriteTypeJoint";
            writeConfig = ValleLia.Application.Settings.GetString(cKey, s3);
            if (writeConfig == "Number") {
                sss3 = fentity.PartsItemName;
            } else if (writeConfig == "Note") {
                fentity.GetParameter("DrawingNote", ref sss3);
            } else {
                sss3 = fentity.PartsItemName;
            }
            GC.KeepAlive(this);
            return sss3;
        }

        /// <summary>
        /// 枠外表記
        /// </summary>
        /// <param name="horizontal">true:水平、false:垂直</param>
        private void DrawCoverDataOutside(List<f.CoverAreaData> cdatalist,
              int sCol, int sRow, double x, double y, bool horizontal) {
            // Draws a cover group outside the drawing area, starting near (areaWith + 10,
            // areaHeight + 25), with a thin leader from the pipe midpoint (x, y). Each new group
            // moves 13 units from the last one of its orientation, using the class counters.
            var t = this.areaWith + 10;

            var areaH = areaHeight + 25;

            double hh = 0, ww = 0;

            // Horizontal groups rise 13 units per earlier group and start 6.5 units further right.
            // For example, with areaWith 300 and areaHeight 200, the first group starts at x
            // 316.5, y 221.75, and its markers advance 6.5 along x.
            if (horizontal) {
                t += CoverPipeDistance;
                int hCount = outsideCoverCountH;
                areaH = areaH - (hCount * 13 + (double)6.5 / 2);
                ww = CoverPipeDistance;
                outsideCoverCountH = hCount + 1;
            } else {
                // Vertical groups shift left 13 units per earlier group and move down 6.5. When
                // the pipe is in the upper half, a reversed copy of the list is used, so the
                // caller's list is left as it was.
                if (y < areaHeight * 0.5) {
                    var cDatalist2 = new List<f.CoverAreaData>();
                    foreach (var item in cdatalist) {
                        cDatalist2.Add(item);
                    }
                    cDatalist2.Reverse();
                    cdatalist = cDatalist2;
                }
                int vCount = outsideCoverCountV;
                t = t - (vCount * 13 + (double)6.5 / 2);
                areaH += CoverPipeDistance;
                hh = CoverPipeDistance;
                outsideCoverCountV = vCount + 1;
            }

            // The leader ends half a step before the first marker. In the horizontal example
            // above, that is (313.25, 221.75).
            DrawLine(sCol, sRow, x, y, t - ww * 0.5, areaH - hh * 0.5,
                            ExcelReportCtrl.LineStyle.Solid, 0.1);

            // Marker kinds match DrawCoverData: a numbered box, a diamond, an X or an ellipse.
            // Other kinds draw nothing but still move the position on.
            foreach (var cdata in cdatalist) {
                if (cdata.IsSayaKan()) {
                    double r1 = this.boxWith3;
                    var a = t - r1 * 0.5;
                    double p1 = this.boxHeight3;
                    var yy = areaH - p1 * 0.5;
                    var channel3 = p1 + yy;
                    var val4 = r1 + a;
                    var str1 = GetDataNo(cdata);
                    this.DrawTextBox(sCol, sRow, str1, a, yy, val4, channel3,
                        ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Default);
                } else if (cdata.IsFireproof()) {
                    //耐火試験機関名
                    var t1 = this.boxWith3;
                    var a = t - t1 * 0.5;
                    double p1 = this.boxHeight3;
                    var p1a = areaH - p1 * 0.5;
                    this.DrawTextBox(sCol, sRow, GetDataNo(cdata), a,
                        p1a, t1 + a, p1 + p1a,
                        ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Diamond);
                } else if (cdata.IsCeilingCap()) {
                    //キャップカバー
                    this.DrawXLine(sCol, sRow, t, areaH);
                } else if (cdata.IsUBpenet()) {
                    var ip1 = this.boxWith3;
                    var t1a = this.boxHeight3;
                    var t1b = (t - ip1 * 0.5);
                    var tp1 = areaH - t1a * 0.5;
                    var t1b1 = t1a + tp1;
                    var tp = t1b + ip1;
                    this.DrawTextBox(sCol, sRow, GetDataNo(cdata),
                        t1b, tp1, tp, t1b1,
                        ExcelReportCtrl.TextAlign.Center, false, TextBoxShapeTypes.Ellipse);
                }
                // Horizontal groups advance along x and vertical groups along y, because one of ww
                // and hh is zero.
                t = ww + t;
                areaH = hh + areaH;
            }
        }

        /// <summary>
        /// 継手を外径線で包括した場合の長さを算出する
        /// </summary>
        /// <param name="coverCount">外径線で包括するカバー管の数</param>
        /// <param name="textWidth">継手の文字幅</param>
        /// <returns>外径線で包括した場合の長さ</returns>
        private double GetMinimumLapOverLength(int coverCount, double textWidth) {
            // Width needed to fit the covers and a joint label along a pipe. Odd counts round up
            // to even, then boxWith3 + count * 6.5 + textWidth. For example, 3 covers, boxWith3 6
            // and text width 20 give 6 + 26 + 20 = 52.
            if (coverCount % 2 != 0) {
                coverCount++;
            }

            double pipeXOffset = boxWith3 + coverCount * CoverPipeDistance + textWidth;
            return pipeXOffset;
        }

        /// <summary>
        /// Places the joint number for an entity. It does nothing for a null entity or one without
        /// a PartsID.
        /// </summary>
        private void DrawJointNumber(b.FacilityEntity fentity, double jointCenterX, double jointCenterY) {
            if (fentity == null || fentity.PartsID == null) {
                GC.KeepAlive(this);
                return;
            }
            string partsFullID = fentity.PartsID.FullID;
            b.EdaAttribute.EntityDirection direction = b.EdaAttribute.EntityDirection.Down;
            // A joint at half the area height, on the header line, gets its number placed as Down.
            // Any other joint gets Side, which puts the number to its left.
            if (Calc.IsNearValue(areaHeight * 0.5, jointCenterY)) {
                direction = b.EdaAttribute.EntityDirection.Down;
            } else {
                direction = b.EdaAttribute.EntityDirection.Side;
            }
            // The number box starts 4 units from the joint centre.
            double offset = 4;
            DrawJointNumber(partsFullID, jointCenterX, jointCenterY, offset, direction);
        }

        /// <summary>
        /// Draws "[n]" for a part listed in jointNumbers, in a box boxWith3 * 1.2 wide and one box
        /// height tall, offset from the joint centre by direction. Parts not listed, or a null
        /// dictionary, draw nothing.
        /// </summary>
        private void DrawJointNumber(string partsFullID, double jointCenterX, double jointCenterY,
            double offset, ValleLia.Entities.Facility.EdaAttribute.EntityDirection direction) {
            double jointWidth2 = this.boxWith3 * 1.2;
            double tempBoxHight = this.boxHeight;

            // 文字列
            if (null != jointNumbers && jointNumbers.ContainsKey(partsFullID)) {
                int number = jointNumbers[partsFullID].Number;
                string jointNumberText = string.Format("[{0}]", number);
                switch (direction) {
                    // Up: the box spans from centre + offset to centre + offset + boxHeight in y,
                    // toward larger y.
                    case EdaAttribute.EntityDirection.Up: {
                            double jointY = jointCenterY + offset;
                            double jointX = jointWidth2 * 0.5;
                            DrawTextBox(sCol, sRow, jointNumberText,
                                jointCenterX - jointX, jointY,
                                jointX + jointCenterX, jointY + tempBoxHight,
                                ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                        break;
                    // Down: the box ends at centre - offset, so it lies toward smaller y. For
                    // offset 4 and boxHeight 5 at y 100, it spans 91 to 96.
                    case EdaAttribute.EntityDirection.Down: {
                            double jointY = jointCenterY - offset;
                            double jointX = jointWidth2 * 0.5;
                            DrawTextBox(sCol, sRow, jointNumberText,
                                jointCenterX - jointX, jointY - tempBoxHight,
                                jointX + jointCenterX, jointY,
                                ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                        break;
                    // Start: the box begins offset units right of the centre and is vertically
                    // centred on it.
                    case EdaAttribute.EntityDirection.Start: {
                            double jointHeight = tempBoxHight * 0.5;
                            double jointX = jointCenterX + offset;
                            DrawTextBox(sCol, sRow, jointNumberText,
                                jointX, jointCenterY - jointHeight,
                                jointX + jointWidth2, jointHeight + jointCenterY,
                                ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                        break;
                    // Side: the box ends offset units left of the centre and is vertically centred
                    // on it.
                    case EdaAttribute.EntityDirection.Side: {
                            double jointHeight = tempBoxHight * 0.5;
                            double jointX = jointCenterX - offset;
                            DrawTextBox(sCol, sRow, jointNumberText,
                                jointX - jointWidth2, jointCenterY - jointHeight,
                                jointX, jointHeight + jointCenterY,
                                ExcelReportCtrl.TextAlign.Center, true, TextBoxShapeTypes.Default);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
