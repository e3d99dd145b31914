/*
 * Converts drawing coordinates to PDF page space for an exporter that draws through native PDF
 * interfaces. It keeps a translation offset and a clip rectangle that move together. ToX and ToY
 * add the current translation, multiply by ToPDFScale and Scale, and round when Digits is 1 or 2;
 * ToY also flips the sign. Small helpers sort characters for vertical text. The same file also
 * holds PipeCenterLine and PlanHeightSettingItem. PipeCenterLine is a group of settings loaded
 * from and saved to a SettingsProvider, and its GetLength interpolates a marker length by pipe
 * size. PlanHeightSettingItem holds two height values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ValleLia.Math;
using System.Runtime.InteropServices;
using PDFXCore;
using PointF = System.Drawing.PointF;

namespace ValleLia.Tools
{
    /// <summary>
    /// PDFの出力クラス
    /// </summary>
    public partial class PDFExporter : IExporter
    {
        /// <summary>
        /// Native pointers for the document, the current page and the content creator, all null
        /// after construction.
        /// </summary>
        private unsafe IPXC_Document* pDocument;
        private unsafe IPXC_Page* pPage;
        private unsafe IPXC_ContentCreator* pContentCreator;
        private SizeF pageSize;
        /// <summary>
        /// Clip rectangle kept in the current translated coordinates; TranslateTransform shifts it
        /// opposite to the translation.
        /// </summary>
        private RectangleF clipBounds;
        private Stack<RectangleF> backupClipBounds;
        private PointF translate;
        private Stack<PointF> backupTranslate;

        private int fixColorCount;
        private Color fixColor;
        private uint brushColor;
        private int lastResult;
        public String Creator;
        /// <summary>
        /// Decimal places for ToX and ToY; only 1 and 2 enable rounding, and any other value leaves
        /// coordinates unrounded.
        /// </summary>
        public int Digits;
        public bool EmbedFont;

        /// <summary>
        /// Extra factor applied by ToX, ToY and ToValue after unit conversion; it is 1 unless
        /// changed.
        /// </summary>
        public double Scale;
        
        public double PenScale;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public unsafe PDFExporter()
        {
            pDocument = null;
            pPage = null;
            pContentCreator = null;
            backupClipBounds = new Stack<RectangleF>();
            backupTranslate = new Stack<PointF>();

            Scale = 1;
            PenScale = 1;
        }


        /// <summary>
        /// [override]
        /// ページの作成を開始する
        /// </summary>
        /// <param name="paperSize"></param>
        /// <returns></returns>
        public bool BeginExpotPage(SizeF paperSize)
        {
            // Builds a rectangle from the origin with the paper's width and height and passes it
            // as both rectangle arguments of the three-argument overload; for 297 by 210 the
            // rectangle is (0, 0, 297, 210).
            RectangleF rect;
            rect = new RectangleF(0, 0, paperSize.Width, paperSize.Height);
            GC.KeepAlive(this);
            return (BeginExpotPage(paperSize, rect, rect));
        }
        /// <summary>
        /// Equals 72 divided by 25.4, the number of PDF points (1/72 inch) in one millimetre;
        /// PointSize has the same value.
        /// </summary>
        public const double ToPDFScale = 2.834645669291339;
        public const double PointSize = ToPDFScale;

        /// <summary>
        /// The result is Scale × (translate.X + x) × ToPDFScale; with translate.X 5, x 10 and Scale
        /// 1 this is 15 × 2.8346, about 42.52, before any rounding by Calc.Round.
        /// </summary>
        public double ToX(float x)
        {
            int digits = Digits;
            double value;
            if (digits >= 1 && digits <= 2)
            {
                value = (translate.X + x) * ToPDFScale;
                return Calc.Round(Scale * value, digits);
            }
            value = (translate.X + x) * ToPDFScale;
            return Scale * value;
        }
        /// <summary>
        /// Same conversion as ToX with the sign flipped, as PDF y grows upward; y 10 with no
        /// translation and Scale 1 gives about -28.35.
        /// </summary>
        public double ToY(float y)
        {
            int digits = Digits;
            double value;
            if (digits >= 1 && digits <= 2)
            {
                value = -(translate.Y + y) * ToPDFScale;
                return Calc.Round(Scale * value, digits);
            }
            value = -(translate.Y + y) * ToPDFScale;
            return Scale * value;
        }

        /// <summary>
        /// Converts a length rather than a position: no translation, no sign flip and no rounding;
        /// 2 gives about 5.67 at Scale 1.
        /// </summary>
        public double ToValue(double v)
        {
            return Scale * (v * ToPDFScale);
        }

        /// <summary>
        /// クリッピング領域と交差しているかどうか
        /// </summary>
        /// <param name="rect">調べるRectangle</param>
        /// <returns></returns>
        public virtual bool IntersectsWithClipBounds(RectangleF rect)
        {
            // Tests against the clip rectangle in the current translated coordinates, so callers
            // must pass rectangles in those same coordinates.
            bool intersectsWithClipBounds = clipBounds.IntersectsWith(rect);
            GC.KeepAlive(this);
            return intersectsWithClipBounds;
        }

        /// <summary>
        /// [override]
        /// 変換行列を指定した座標に移動する
        /// </summary>
        /// <param name="point">移動同量</param>
        public virtual void TranslateTransform(PointF point)
        {
            // Translation accumulates across calls while the clip rectangle moves the opposite
            // way. Translating by (10, 20) from zero turns a clip of (0, 0, 100, 100) into (-10,
            // -20, 100, 100) and sets translate to (10, 20).
            double x;
            double y;
            float n = -point.Y;
            clipBounds.Offset(-point.X, n);
            x = translate.X;
            translate.X = (float)((double)point.X + x);
            y = translate.Y;
            translate.Y = (float)((double)point.Y + y);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// クリッピング領域を返す
        /// </summary>
        /// <returns>クリッピング領域</returns>
        public virtual RectangleF GetClipBounds()
        {
            // RectangleF is a struct, so callers get a copy and cannot change the stored bounds
            // through it.
            return clipBounds;
        }


        /// <summary>
        /// 縦向きで描かない文字を返す
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNotVerticalCharacter([MarshalAs(UnmanagedType.U2)] char c)
        {
            // Returns true for half-width characters, as StringConvert.IsHalfWidthCharacter
            // decides, and for the full-width brackets, quotes and dashes listed below; every
            // other character returns false.
            if (StringConvert.IsHalfWidthCharacter(c))
            {
                GC.KeepAlive(this);
                return true;
            }
            if ("（）「」｛｝〈〉［］【】『』《》〔〕≪≫“”‘’÷＝→←ー―‐～".IndexOf(c) >= 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsVerticalMirrorCharacter([MarshalAs(UnmanagedType.U2)] char c)
        {
            // Only the full-width wave dash matches, and it also appears in
            // IsNotVerticalCharacter's list.
            if("～".IndexOf(c) >= 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 縦向きでオフセットする文字を返す
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOffsetCharacter([MarshalAs(UnmanagedType.U2)] char c)
        {
            // Matches the four full-width and ideographic comma and full-stop characters.
            if ("、，。．".IndexOf(c) >= 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 配管の中心線の設定
    /// </summary>
    public class PipeCenterLine
    {
        /// <summary>
        /// 非表示か
        /// </summary>
        public bool Hide;

        /// <summary>
        /// ペンの色
        /// </summary>
        public System.Int16 PenColor;

        /// <summary>
        /// ペンの太さ
        /// </summary>
        public System.Int16 PenWidth;

        /// <summary>
        /// ペンのパターン
        /// </summary>
        public System.Int16 PenPattern;

        /// <summary>
        /// 小口径時の突出し量
        /// </summary>
        public double ProtrusionS;

        /// <summary>
        /// 大口径時の突出し量
        /// </summary>
        public double ProtrusionE;

        /// <summary>
        /// 小口径時の管種
        /// </summary>
        public double PipeSizeS;

        /// <summary>
        /// 大口径時の管種
        /// </summary>
        public double PipeSizeE;

        /// <summary>
        /// 保温のペンの太さ
        /// </summary>
        public System.Int16 InsulationPenWidth;

        /// <summary>
        /// 保温のペンのパターン
        /// </summary>
        public System.Int16 InsulationPenPattern;

        /// <summary>
        /// 保温の表示切り替え。falseで片側
        /// </summary>
        public bool IsShowInnerInsulation;

        /// <summary>
        /// 呼び管種180未満の垂直・艤装管を表示する
        /// </summary>
        public bool AddVertical;

        /// <summary>
        /// 溶接部分を表示する
        /// </summary>
        public bool GrowJointPaint;

        /// <summary>
        /// タスカロック部分を表示する
        /// </summary>
        public bool TuscalJointPaint;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PipeCenterLine()
        {
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        public void Load(SettingsProvider settingsProvider)
        {
            // Each value is preset to a default before GetValue and then copied into its field.
            // The defaults are pen color 8, width 1 and pattern 5; protrusions 1.2 and 0.6; pipe
            // sizes 200 and 500; insulation width 1 and pattern 4; inner insulation and vertical
            // true; both joint options false.
            Int16 iTmp;
            double dTmp, d;
            bool f_bolVertical, f_bolIsShowGrowJoint, f_bolIsShowTuscalJoint;
            double f_dblTmp;
            Int16 f_intTmp1, f_intTmp2, f_intTmp3;
            bool f_bolIsShowInnerInsulation;

            iTmp = 8;
            settingsProvider.GetValue("StaticSettings.Facility.CenterLinePenColor", ref iTmp);
            PenColor = iTmp;

            f_intTmp1 = 1;
            settingsProvider.GetValue("StaticSettings.Facility.CenterLinePenWidth", ref f_intTmp1);
            PenWidth = f_intTmp1;


            f_intTmp3 = 5;
            settingsProvider.GetValue("StaticSettings.Facility.CenterLinePenPattern", ref f_intTmp3);
            PenPattern = f_intTmp3;

            f_dblTmp = 1.2;
            settingsProvider.GetValue("StaticSettings.Facility.CenterLineProtrusionS", ref f_dblTmp);
            ProtrusionS = f_dblTmp;

            f_dblTmp = 0.6;
            settingsProvider.GetValue("StaticSettings.Facility.CenterLineProtrusionE", ref f_dblTmp);
            ProtrusionE = f_dblTmp;

            dTmp = 200;
            settingsProvider.GetValue("StaticSettings.Facility.PipeSizeS", ref dTmp);
            PipeSizeS = dTmp;

            d = 500;
            settingsProvider.GetValue("StaticSettings.Facility.PipeSizeE", ref d);
            PipeSizeE = d;


            f_intTmp1 = 1;
            settingsProvider.GetValue("StaticSettings.Facility.InsulationPenWidth", ref f_intTmp1);
            InsulationPenWidth = f_intTmp1;

            f_intTmp2 = 4;
            settingsProvider.GetValue("StaticSettings.Facility.InsulationPenPattern", ref f_intTmp2);
            InsulationPenPattern = f_intTmp2;

            f_bolIsShowInnerInsulation = true;
            settingsProvider.GetValue("StaticSettings.Facility.IsShowInnerInsulation", ref f_bolIsShowInnerInsulation);
            IsShowInnerInsulation = f_bolIsShowInnerInsulation;

            // The AddVertical field is stored under the key AddVerticalPipeCircle; Load and Save
            // must keep using that name.
            f_bolVertical = true;
            settingsProvider.GetValue("StaticSettings.Facility.AddVerticalPipeCircle", ref f_bolVertical);
            AddVertical = f_bolVertical;

            f_bolIsShowGrowJoint = false;
            settingsProvider.GetValue("StaticSettings.Facility.GrowJointPaint", ref f_bolIsShowGrowJoint);
            GrowJointPaint = f_bolIsShowGrowJoint;

            f_bolIsShowTuscalJoint = false;
            settingsProvider.GetValue("StaticSettings.Facility.TuscalJointPaint", ref f_bolIsShowTuscalJoint);
            TuscalJointPaint = f_bolIsShowTuscalJoint;


        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save(SettingsProvider settingsProvider)
        {
            // Writes the same thirteen keys that Load reads; Hide is neither loaded nor saved.
            settingsProvider.SetValue("StaticSettings.Facility.CenterLinePenColor", PenColor);

            settingsProvider.SetValue("StaticSettings.Facility.CenterLinePenWidth", PenWidth);

            settingsProvider.SetValue("StaticSettings.Facility.CenterLinePenPattern", PenPattern);

            settingsProvider.SetValue("StaticSettings.Facility.CenterLineProtrusionS", ProtrusionS);

            settingsProvider.SetValue("StaticSettings.Facility.CenterLineProtrusionE", ProtrusionE);
            settingsProvider.SetValue("StaticSettings.Facility.PipeSizeS", PipeSizeS);
            settingsProvider.SetValue("StaticSettings.Facility.PipeSizeE", PipeSizeE);
            settingsProvider.SetValue("StaticSettings.Facility.InsulationPenWidth", InsulationPenWidth);
            settingsProvider.SetValue("StaticSettings.Facility.InsulationPenPattern", InsulationPenPattern);
            settingsProvider.SetValue("StaticSettings.Facility.IsShowInnerInsulation", IsShowInnerInsulation);
            settingsProvider.SetValue("StaticSettings.Facility.AddVerticalPipeCircle", AddVertical);
            settingsProvider.SetValue("StaticSettings.Facility.GrowJointPaint", GrowJointPaint);
            settingsProvider.SetValue("StaticSettings.Facility.TuscalJointPaint", TuscalJointPaint);
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(PipeCenterLine data)
        {
            int b;
            // Compares the same thirteen fields that Copy copies, with exact equality for the
            // doubles; Hide is not compared, and a null argument throws on its first field access.
            if(PenColor == data.PenColor
                && PenWidth == data.PenWidth
                && PenPattern == data.PenPattern
                && ProtrusionS == data.ProtrusionS
                && ProtrusionE == data.ProtrusionE
                && PipeSizeS == data.PipeSizeS
                && PipeSizeE == data.PipeSizeE
                && InsulationPenWidth == data.InsulationPenWidth
                && InsulationPenPattern == data.InsulationPenPattern
                && IsShowInnerInsulation == data.IsShowInnerInsulation
                && AddVertical == data.AddVertical
                && GrowJointPaint == data.GrowJointPaint
                && TuscalJointPaint == data.TuscalJointPaint)
            {
                b = 1;
            }
            else
            {
                b = 0;
            }
            return (byte)b != 0;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="data"></param>
        public void Copy(PipeCenterLine data)
        {
            // Copies every field except Hide.
            PenColor = data.PenColor;
            PenWidth = data.PenWidth;
            PenPattern = data.PenPattern;
            ProtrusionS = data.ProtrusionS;
            ProtrusionE = data.ProtrusionE;
            PipeSizeS = data.PipeSizeS;
            PipeSizeE = data.PipeSizeE;
            InsulationPenWidth = data.InsulationPenWidth;
            InsulationPenPattern = data.InsulationPenPattern;
            IsShowInnerInsulation = data.IsShowInnerInsulation;
            AddVertical = data.AddVertical;
            GrowJointPaint = data.GrowJointPaint;
            TuscalJointPaint = data.TuscalJointPaint;
        }

        /// <summary>
        /// マーカーの長さを返す
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public double GetLength(double size)
        {
            // Hidden center lines have zero length whatever the size. Before Load runs, every
            // setting is zero, so any positive size meets size >= PipeSizeE and gets ProtrusionE
            // of 0.
            if (Hide)
            {
                return 0;
            }

            double val;
            // Sizes at or below PipeSizeS take ProtrusionS and sizes at or above PipeSizeE take
            // ProtrusionE; the first test is checked first, and sizes strictly between are
            // interpolated linearly.
            if (size <= PipeSizeS)
            {
                val = ProtrusionS;
            }
            else if (size >= PipeSizeE)
            {
                val = ProtrusionE;
            }
            else
            {
                if (PipeSizeS < PipeSizeE)
                {
                    // zz / w equals (size - PipeSizeS) / (PipeSizeE - PipeSizeS), the fraction of
                    // the way from PipeSizeS. With the defaults 200, 500, 1.2 and 0.6 and a size
                    // of 350, the fraction is 0.5, ww is 0.3 and val is 0.9.
                    double w = PipeSizeS - PipeSizeE;
                    double dd = ProtrusionS - ProtrusionE;
                    double zz = PipeSizeS - size;
                    double ww = (dd) * System.Math.Abs(zz / w);
                    val = ProtrusionS - ww;
                }
                else
                {
                    val = ProtrusionS;
                }
            }
            //制限は6Dまで
            if (val > 3)
            {
                val = 3;
            }
            // The factor multiplies the pipe size, so size 350 with val 0.9 returns 315; the cap
            // of 3 limits the result to three times the size.
            return (val * size);
        }
    }

    /// <summary>
    /// 配管選択画面に表示する高さのデータ本体クラス
    /// </summary>
    public class PlanHeightSettingItem
    {
        /// <summary>
        /// 表示するデータの本体
        /// 複数を意味する言葉と省略形は、どちらでも可（Height＜height）
        /// 表示はされない、高さ順位で並べたObjectの高さ本体の数値
        /// </summary>
        private Double floorHeight;

        /// <summary>
        /// 表示するデータの本体
        /// 複数を意味する言葉と省略形は、どちらでも可（Height＜height）
        /// 表示はされない、高さ順位で並べたObjectの高さのオフセットの数値
        /// </summary>
        private Double offsetHeight;

        /// <summary>
        /// 構築した時に、”floorHeight”と”offsetHeight”を入力する
        /// </summary>
        /// <param name="floorHeightValue">floorHeightに受け入れるデータ</param>
        /// <param name="offsetHeightValue">offsetHeightに受け入れるデータ</param>
        public PlanHeightSettingItem(Double floorHeightValue, Double offsetHeightValue)
        {
            // Stores both values as given; no check ties offsetHeight to floorHeight.
            this.floorHeight = floorHeightValue;
            this.offsetHeight = offsetHeightValue;
        }

        /// <summary>
        /// 配管選択画面に表示するデータを外部から読み書きする時用の窓口
        /// 　複数を意味する言葉と省略形は、どちらでも可（Height＜height）
        /// 表示はされない、高さ順位で並べたObjectの高さの入っているDoubleのpublic領域専用のクラス
        /// </summary>
        public Double FloorHeight
        {
            get
            {
                return floorHeight;
            }
            set
            {
                // The setter accepts any double, including negative values and NaN.
                floorHeight = value;
            }
        }

        /// <summary>
        /// 配管選択画面に表示するデータを外部から読み書きする時用の窓口
        /// 　複数を意味する言葉と省略形は、どちらでも可（Height＜height）
        /// 表示はされない、高さ順位で並べたObjectの高さのオフセットが入っているDoubleのpublic領域専用のクラス
        /// </summary>
        public Double OffsetHeight
        {
            get
            {
                return offsetHeight;
            }
            set
            {
                offsetHeight = value;
            }

        }
    }
}
