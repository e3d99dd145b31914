/*
 * Holds the drawing constants and the per-part argument objects used to draw straight duct,
 * chamber, box and connecting-duct charts, plus a string comparer for CSV ordering. Each argument
 * object is built from one FabricateDuctExportValue. Its constructor reads the part ID from
 * PartsInfos and the sizes from Parameters, and any absent size defaults to zero, which IsValid
 * later rejects. OnStart uses the static part-ID checks to choose the class, then sets Plane
 * before each drawing call. WH and L read Plane to return the extent that view uses, and the
 * subclasses add their own parameters and change which sizes WH and L return.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    public partial class YFabricateDuctChartLoad
    {
        /// <summary>
        /// ダクト品番情報：フランジのオフセット量。
        /// </summary>
        const double DuctFlangeOffset = 25;

        /// <summary>
        /// 開口配置情報：L寸法のY座標。
        /// </summary>
        const double MeasureLOffsetY = 250;

        /// <summary>
        /// 開口配置情報：H・W寸法のX座標。
        /// </summary>
        const double MeasureHWOffsetX = 250;

        /// <summary>
        /// 測定寸法：1Gap当たりの数値。
        /// </summary>
        const double MeasureEntityGapValue = 40;

        /// <summary>
        /// 測定寸法：ガイドラインのオフセット値。
        /// </summary>
        const double MeasureEntityOffsetValue = 40;

        /// <summary>
        /// 下端表記：末端マーク用の線の長さ。
        /// </summary>
        const double BottomEndMarkLineLength = 80;

        /// <summary>
        /// 下端表記：線の右端から三角頂点までの距離。
        /// </summary>
        const double BottomEndMarkTrianglePosFromLineRightPos = 40;

        /// <summary>
        /// 開口表記：指示線のX位置から左図までのオフセット量。
        /// </summary>
        const double OpeningIndicatorTextOffsetFromMeasure = 40;

        /// <summary>
        /// 開口表記：指示線の先端から文字列中心までのオフセット量。
        /// </summary>
        const double OpeningIndicatorTextPosFromArrow = 70;

        /// <summary>
        /// ダクト品番情報：一般線の線幅。
        /// </summary>
        const short PenWidthDuct = 13;

        /// <summary>
        /// ダクト品番情報：フランジ部分の線幅。
        /// </summary>
        const short PenWidthDuctFlange = 5;

        /// <summary>
        /// ダクト品番情報：開口線の線幅。
        /// </summary>
        const short PenWidthDuctOpening = 13;

        /// <summary>
        /// チャンバー品番情報：チャンバー品番の一般線の線幅
        /// </summary>
        const short PenWidthBoxChamber = 13;

        /// <summary>
        /// 接続系品番情報：一般線の線幅。
        /// </summary>
        const short PenWidthConnectingDuct = 13;

        /// <summary>
        /// 接続系品番情報：フランジ部分の線幅。
        /// </summary>
        const short PenWidthConnectingDuctFlange = 1;

        /// <summary>
        /// 接続系品番情報：一点鎖線。
        /// </summary>
        const short PenPatternPermeationMethod = 21;

        /// <summary>
        /// 接続系品番情報：連結ダクトの稜線。
        /// </summary>
        const short PenPatternConnectingDuctRidgeLine = 24;

        /// <summary>
        /// 測定文字：文字サイズ。
        /// </summary>
        const double MeasureValueFontSize = 150.0;

        /// <summary>
        /// 開口表記：文字サイズ。
        /// </summary>
        const double OpeningIndicatorFontSize = 100.0;

        /// <summary>
        /// ポート番号：フォントサイズ
        /// </summary>
        const double PortNumberFontSize = 150;

        /// <summary>
        /// 接続系品番情報：切込表記用の文字サイズ。
        /// </summary>
        const double ConnectingDuctAlignFontSize = 100.0;

        /// <summary>
        /// チャンバー品番情報：切り欠き表記用の文字サイズ。
        /// </summary>
        const double BoxChamberNotchTextFontSize = 150.0;

        /// <summary>
        /// The three outline pen colours share one value and the opening pen colour differs from
        /// them, so openings are drawn in a colour of their own.
        /// </summary>
        const short PenColorDuct = 0;
        const short PenColorBoxChamber = 0;
        const short PenColorConnectingDuct = 0;
        const short PenColorOpening = 1;

        /// <summary>
        /// ダクト単品図作成用の引数
        /// </summary>
        public class FabricateDuctCreateEntityArg
        {
            #region フィールド

            /// <summary>
            /// The constructor does not set Plane. OnStart assigns it before each drawing call, and
            /// WH and L read it, so its value at call time decides which sizes they return.
            /// </summary>
            public FabricateDuctExportValue ExportValue;
            public YFabricateDuctOpeningPlanes Plane;
            public string PartsID;
            public double W;
            public double H;
            /// <summary>
            /// l holds the parsed L parameter. It is protected so the subclasses' L and WH
            /// overrides can return it for particular planes instead of the plane-based value.
            /// </summary>
            protected double l;

            #endregion

            #region コンストラクタ

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="exportValue"></param>
            public FabricateDuctCreateEntityArg(FabricateDuctExportValue exportValue)
            {
                this.ExportValue = exportValue;
                this.PartsID = "";
                // The part ID is the Key of the "部材ID" entry in PartsInfos. Without that entry
                // PartsID stays empty, IsValid rejects the argument, and every instance part-type
                // check returns false.
                if (exportValue.PartsInfos.ContainsKey("部材ID"))
                {
                    var kv = exportValue.PartsInfos["部材ID"];
                    this.PartsID = kv.Key;
                }
                // Each size starts at 0 and is overwritten only when its key exists, so a missing
                // W, H or L stays 0 and makes IsValid return false.
                this.l = 0;
                this.H = 0;
                this.W = 0;
                if (exportValue.Parameters.ContainsKey("W"))
                {
                    this.W = StringConvert.ToDouble(exportValue.Parameters["W"]);
                }
                if (exportValue.Parameters.ContainsKey("H"))
                {
                    this.H = StringConvert.ToDouble(exportValue.Parameters["H"]);
                }
                if (exportValue.Parameters.ContainsKey("L"))
                {
                    this.l = StringConvert.ToDouble(exportValue.Parameters["L"]);
                }
            }
            #endregion

            #region プロパティ
            public virtual double WH
            {
                get
                {
                    // Every plane other than Top and Bottom, None included, returns the height.
                    // For example, with W=600 and H=400, Plane Front gives 400 and Plane Top gives
                    // 600.
                    if (this.Plane != YFabricateDuctOpeningPlanes.Top && this.Plane != YFabricateDuctOpeningPlanes.Bottom)
                    {
                        return this.H;
                    }
                    else
                    {
                        return this.W;
                    }
                }
            }
            /// <summary>
            /// In the base class L ignores Plane and always returns the parsed L parameter.
            /// </summary>
            public virtual double L
            {
                get
                {
                    return this.l;
                }
            }
            #endregion

            #region メソッド

            /// <summary>
            /// この引数が有効かどうかを取得する
            /// </summary>
            public virtual bool IsValid()
            {
                // The checks run in order and stop at the first failure. Calc.IsNearZero is used,
                // so a size of 0 (the default for a missing key) makes the argument invalid.
                if (this.ExportValue == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(this.PartsID))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.W))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.H))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.l))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// 直ダクト（部材ID200）かどうかを取得する
            /// </summary>
            public static bool IsStraightDuct(FabricateDuctExportValue exportValue)
            {
                // The static checks read the part ID straight from the export value, so OnStart
                // can pick the argument subclass before any instance exists. When there is no
                // "部材ID" entry, each of them returns false.
                if (exportValue.PartsInfos.ContainsKey("部材ID"))
                {
                    var parts = exportValue.PartsInfos["部材ID"];
                    return parts.Key == "200";
                }
                return false;
            }

            /// <summary>
            /// 直ダクト（部材ID200）かどうかを取得する
            /// </summary>
            public bool IsStraightDuct()
            {
                // The instance checks compare the PartsID copied by the constructor. That field is
                // empty when the ID was missing, so they return false in that case too.
                return this.PartsID == "200";
            }

            /// <summary>
            /// チャンバー（部材ID204）かどうかを取得する
            /// </summary>
            public static bool IsChamber(FabricateDuctExportValue exportValue)
            {
                if (exportValue.PartsInfos.ContainsKey("部材ID"))
                {
                    var parts = exportValue.PartsInfos["部材ID"];
                    return parts.Key == "204";
                }
                return false;
            }

            /// <summary>
            /// チャンバー（部材ID204）かどうかを取得する
            /// </summary>
            public bool IsChamber()
            {
                return this.PartsID == "204";
            }

            /// <summary>
            /// ボックス（部材ID205）かどうかを取得する
            /// </summary>
            public static bool IsBox(FabricateDuctExportValue exportValue)
            {
                if (exportValue.PartsInfos.ContainsKey("部材ID"))
                {
                    var parts = exportValue.PartsInfos["部材ID"];
                    return parts.Key == "205";
                }
                return false;
            }

            /// <summary>
            /// ボックス（部材ID205）かどうかを取得する
            /// </summary>
            public bool IsBox()
            {
                return this.PartsID == "205";
            }

            /// <summary>
            /// 接続系ダクト（部材ID206）かどうかを取得する
            /// </summary>
            public static bool IsConnectingDuct(FabricateDuctExportValue exportValue)
            {
                if (exportValue.PartsInfos.ContainsKey("部材ID"))
                {
                    var parts = exportValue.PartsInfos["部材ID"];
                    return parts.Key == "206";
                }
                return false;
            }

            /// <summary>
            /// 接続系ダクト（部材ID206）かどうかを取得する
            /// </summary>
            public bool IsConnectingDuct()
            {
                return this.PartsID == "206";
            }

            /// <summary>
            /// このコマンドで図形を作成する部材かどうかを取得する
            /// </summary>
            public bool IsOwnerDrawParts()
            {
                // True for part IDs 200, 204, 205 and 206. OnStart draws these with its own
                // drawing methods and, for every other ID, copies template figures from the
                // figures file instead.
                return this.IsStraightDuct() || this.IsChamber() || this.IsBox() || this.IsConnectingDuct();
            }
            #endregion
        }

        /// <summary>
        /// ダクト単品図作成用の引数（チャンバー）
        /// </summary>
        public class FabricateDuctCreateBoxChamberEntityArg : FabricateDuctCreateEntityArg
        {
            #region フィールド

            /// <summary>
            /// S1 and S2 are read from the parameters of the same names and default to 0 when
            /// absent. IsValid does not check them.
            /// </summary>
            public double S1;
            public double S2;

            #endregion

            #region コンストラクタ

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="exportValue"></param>
            public FabricateDuctCreateBoxChamberEntityArg(FabricateDuctExportValue exportValue) : base(exportValue)
            {
                // The base constructor has already parsed W, H and L, so this class only adds S1
                // and S2.
                this.S2 = 0;
                this.S1 = 0;
                if (exportValue.Parameters.ContainsKey("S1"))
                {
                    this.S1 = StringConvert.ToDouble(exportValue.Parameters["S1"]);
                }
                if (exportValue.Parameters.ContainsKey("S2"))
                {
                    this.S2 = StringConvert.ToDouble(exportValue.Parameters["S2"]);
                }
            }
            #endregion

            #region プロパティ

            public override double L
            {
                get
                {
                    // For Left and Right, L returns W instead of the L parameter. For example,
                    // with W=600 and L=1500, Top gives 1500 and Left gives 600. WH is inherited
                    // unchanged.
                    if (this.Plane != YFabricateDuctOpeningPlanes.Left && this.Plane != YFabricateDuctOpeningPlanes.Right)
                    {
                        return this.l;
                    }
                    else
                    {
                        return this.W;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// ダクト単品図作成用の引数（接続系ダクト）
        /// </summary>
        public class FabricateDuctCreateConnectingDuctEntityArg : FabricateDuctCreateEntityArg
        {
            #region フィールド

            /// <summary>
            /// These are the two-ended sizes and offsets of the connecting duct. Each one is parsed
            /// in the constructor, and a missing key leaves it 0.
            /// </summary>
            public double W1;
            public double W2;
            public double H1;
            public double H2;
            public double L2;
            public double O1;
            public double O2;
            public double Z;
            /// <summary>
            /// IsO1Abs and IsO2Abs start false and change only through SetAbs.
            /// </summary>
            public bool IsO1Abs;
            public bool IsO2Abs;

            #endregion

            #region コンストラクタ

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="exportValue"></param>
            public FabricateDuctCreateConnectingDuctEntityArg(FabricateDuctExportValue exportValue) : base(exportValue)
            {

                this.Z = 0;
                this.O2 = 0;
                this.O1 = 0;
                this.L2 = 0;
                this.H2 = 0;
                this.H1 = 0;
                this.W2 = 0;
                this.W1 = 0;
                this.IsO2Abs = false;
                this.IsO1Abs = false;
                // The base W, H and L have already been parsed by the base constructor; here each
                // suffixed parameter is read only when its key exists.
                if (exportValue.Parameters.ContainsKey("W1"))
                {
                    this.W1 = StringConvert.ToDouble(exportValue.Parameters["W1"]);
                }
                if (exportValue.Parameters.ContainsKey("W2"))
                {
                    this.W2 = StringConvert.ToDouble(exportValue.Parameters["W2"]);
                }
                if (exportValue.Parameters.ContainsKey("H1"))
                {
                    this.H1 = StringConvert.ToDouble(exportValue.Parameters["H1"]);
                }
                if (exportValue.Parameters.ContainsKey("H2"))
                {
                    this.H2 = StringConvert.ToDouble(exportValue.Parameters["H2"]);
                }
                if (exportValue.Parameters.ContainsKey("L2"))
                {
                    this.L2 = StringConvert.ToDouble(exportValue.Parameters["L2"]);
                }
                if (exportValue.Parameters.ContainsKey("O1"))
                {
                    this.O1 = StringConvert.ToDouble(exportValue.Parameters["O1"]);
                }
                if (exportValue.Parameters.ContainsKey("O2"))
                {
                    this.O2 = StringConvert.ToDouble(exportValue.Parameters["O2"]);
                }
                if (exportValue.Parameters.ContainsKey("Z"))
                {
                    this.Z = StringConvert.ToDouble(exportValue.Parameters["Z"]);
                }
            }
            #endregion

            #region プロパティ

            public override double WH
            {
                get
                {
                    // Top and Bottom return the L parameter as WH. Other planes return the larger
                    // end height; for example, H1=300 and H2=450 gives 450.
                    if (this.Plane == YFabricateDuctOpeningPlanes.Top || this.Plane == YFabricateDuctOpeningPlanes.Bottom)
                    {
                        return this.l;
                    }
                    else
                    {
                        return System.Math.Max(this.H1, this.H2);
                    }
                }
            }

            public override double L
            {
                get
                {
                    // Left and Right return the L parameter. Other planes return the larger end
                    // width; for example, W1=500 and W2=400 gives 500.
                    if (this.Plane == YFabricateDuctOpeningPlanes.Left || this.Plane == YFabricateDuctOpeningPlanes.Right)
                    {
                        return this.l;
                    }
                    else
                    {
                        return System.Math.Max(this.W1, this.W2);
                    }
                }
            }
            #endregion

            #region メソッド

            /// <summary>
            /// この引数が有効かどうかを取得する
            /// </summary>
            public override bool IsValid()
            {
                // This override checks W1, W2, H1, H2, L2 and L rather than W and H, so the base W
                // and H may be 0 here. O1, O2 and Z may also be 0.
                if (this.ExportValue == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(this.PartsID))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.W1))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.W2))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.H1))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.H2))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.L2))
                {
                    return false;
                }

                // 有効な部材じゃない
                if (Calc.IsNearZero(this.l))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// 寸法をチャートパラメータに基づいて絶対値で表示するかどうかを設定します。
            /// </summary>
            /// <param name="unitChartParameter">参照する対象のチャートパラメータデータ</param>
            public void SetAbs(UnitChartParameter unitChartParameter)
            {
                // Each flag is set by asking the chart parameter whether it marks O1 or O2 as an
                // absolute-value parameter. This is the same IsAbsParameter test that
                // SetMeasureValue applies to dimension texts.
                this.IsO1Abs = unitChartParameter.IsAbsParameter("O1");
                this.IsO2Abs = unitChartParameter.IsAbsParameter("O2");
            }
            #endregion
        }

        /// <summary>
        /// CSVのソートに使用する比較クラス
        /// </summary>
        public class FabricateDuctCsvComparer : System.Collections.Generic.IComparer<string>
        {
            /// <summary>
            /// 左右の文字列を比較して整列順序の比較結果を返します。
            /// </summary>
            /// <param name="l">左の文字列</param>
            /// <param name="r">右の文字列</param>
            /// <returns>
            /// l がr より小さい場合は 0 未満、l がr と等しい場合は 0、l がr より大きい場合は 0 より大きい
            /// </returns>
            public int Compare(string l, string r)
            {
                // Strings fall into four ranks: empty or null first, then strings starting with
                // "***", then strings not ending in "1", then strings ending in "1". Two strings
                // in the same rank compare equal, so their relative order is left to the sorting
                // algorithm.
                if (string.IsNullOrEmpty(l) && string.IsNullOrEmpty(r))
                {
                    return 0;
                }

                if (string.IsNullOrEmpty(l))
                {
                    return -1;
                }

                if (string.IsNullOrEmpty(r))
                {
                    return 1;
                }

                // The "***" test comes before the trailing-digit test, so a "***" string ranks as
                // "***" even when it ends in "1".
                if (l.StartsWith("***"))
                {
                    int result = 0;
                    if (!r.StartsWith("***"))
                    {
                        // ~0 is -1. A "***" string therefore sorts before any non-"***" string and
                        // compares equal to another "***" string.
                        result = ~result;
                    }
                    return result;
                }
                else if (r.StartsWith("***"))
                {
                    return 1;
                }
                else
                {
                    if (!l.EndsWith("1"))
                    {
                        var result = -1;
                        if (!r.EndsWith("1"))
                        {
                            // ~(-1) is 0, so two strings that both lack a trailing "1" compare
                            // equal. A string without the trailing "1" sorts before one that has
                            // it; for example, Compare("**材料", "**材料1") returns -1.
                            result = ~result;
                        }

                        return result;
                    }
                    else
                    {
                        // A string ending in "1" equals another such string and sorts after one
                        // without the trailing "1".
                        return (r.EndsWith("1")) ? 0 : 1;
                    }
                }
            }
        }
    }
}
