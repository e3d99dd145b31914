/*
 * Holds the default settings for drawing a system diagram: fonts, floor and outside-facility
 * options, line widths and grid pitch. Each class sets its defaults in its constructor.
 * SystemDiagramTextSetting builds two SystemDiagramFontSetting objects, one for each Type value,
 * so the floor-name and measure text start from different sizes.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Tools;
using SpreadsheetGear;
using static ValleLia.Commands.General.SystemDiagramFontSetting;

namespace ValleLia.Commands.General
{
    public class SystemDiagramFontSetting
    {
        public TextFormatSetting TextFormat;
        public Double StandardScale;
        public Boolean Billboard;
        public Boolean Background;
        public Boolean TextFormatSpuitButtonChecked;

        /// <summary>
        /// Every kind starts from the same font family and a 0.8 magnification. The Type value then
        /// picks the size: FloorHeightName gets 5.0 with margins, and Measure gets 4.0.
        /// </summary>
        public SystemDiagramFontSetting(Type type)
        {
            this.TextFormat = new TextFormatSetting
            {
                FamilyName = "HGPｺﾞｼｯｸM",
                Magnification = 0.8,
            };
            // Only the floor and height name text sets margins of 1.0 and 2.0. Measure text and
            // any other value keep whatever TextFormatSetting gives them by default.
            if (type == Type.FloorHeightName)
            {
                this.TextFormat.TextSize = 5.0;
                this.TextFormat.TopBottomMargin = 1.0;
                this.TextFormat.LeftRightMargin = 2.0;

            }
            else if (type == Type.Measure)
            {
                this.TextFormat.TextSize = 4.0;
            }
            this.StandardScale = 10.0;
            this.Billboard = false;
            this.Background = false;
            this.TextFormatSpuitButtonChecked = false;
        }

        /// <summary>
        /// Chooses which set of size and margin defaults the constructor applies.
        /// </summary>
        public enum Type
        {
            //主に矩形枠内に配置する床名称、高さ
            FloorHeightName,
            //主に寸法線を置く外部施設側の文字
            Measure,
        }
    }

    public class SystemDiagramOutSideSetting
    {
        //各階設定（階名称、天井高など）
        public List<SystemDiagramColumnFormatSetting> FloorSetting;
        //天井を生図するか否か
        public bool IsDrawCeiling;
        //天井の寸法が設定されていない場合に、天井天端を床天端から元スラブ厚さで割った値 80% 以上に設定
        public double CeilingRatio;
        public double CeilingAboveMin;
        //シャフト本数
        public int ShaftNumber;
        //シャフト幅
        public double ShaftWidth;

        //各階寸法を記入するか否か
        public bool IsDrawMeasure;
        //各階寸法を生図する際に左側を記入するか否か
        public bool IsDrawMeasureLeft;
        //各階寸法を生図する際に右側を記入するか否か
        public bool IsDrawMeasureRight;
        //GLを生図するか否か
        public bool IsDrawGL;
        //GLを設定する階を区分するために、対象階までの個数を指定
        public int GLBaseFloorNumber;
        //地下GLから地上基準階GLまでのレベルを記入
        public double GLBaseFloorDiff;

        public SystemDiagramOutSideSetting()
        {
            // FloorSetting starts as an empty list rather than null, so callers can add floors
            // straight away.
            this.FloorSetting = new List<SystemDiagramColumnFormatSetting>();
            this.IsDrawCeiling = true;
            // Stored as a percentage, 80, not as the fraction 0.8, which matches the 80% in the
            // comment above.
            this.CeilingRatio = 80;
            this.CeilingAboveMin = 15;
            this.ShaftNumber = 1;
            this.ShaftWidth = 50;

            this.IsDrawMeasure = true;
            this.IsDrawMeasureLeft = true;
            this.IsDrawMeasureRight = false;
            this.IsDrawGL = true;
            this.GLBaseFloorNumber = -1;
            this.GLBaseFloorDiff = 150;
        }


    }

    /// <summary>
    /// 系統図の文字の書式
    /// FloorNameFontSetting: 階名称と天高文字書式
    /// MeasureFontSetting:   寸法文字書式
    /// LineWidthBuilding:    外部施設の書式
    /// LineWidthCeiling:     天井の書式
    /// LineWidthMeasure:     補助図形の書式
    /// </summary>
    public class SystemDiagramTextSetting
    {
        public SystemDiagramFontSetting FloorNameFontSetting;
        public SystemDiagramFontSetting MeasureFontSetting;

        public short LineWidthBuilding;
        public short LineWidthCeiling;
        public short LineWidthMeasure;

        /// <summary>
        /// Each instance creates its own two font objects, so changing one diagram's text setting
        /// does not affect another instance. All three line widths start at 0.
        /// </summary>
        public SystemDiagramTextSetting()
        {
            this.FloorNameFontSetting = new SystemDiagramFontSetting(SystemDiagramFontSetting.Type.FloorHeightName);
            this.MeasureFontSetting = new SystemDiagramFontSetting(SystemDiagramFontSetting.Type.Measure);

            this.LineWidthBuilding = 0;
            this.LineWidthCeiling = 0;
            this.LineWidthMeasure = 0;
        }
    }

    /// <summary>
    /// 印刷座標PaperPitch格子の倍数の間隔に寸法が並ぶように調整する。
    /// </summary>
    public class SystemDiagramGridSetting
    {
        /// <summary>
        /// Defaults to a 5-unit pitch, so measures are spaced at multiples of 5, such as 5, 10 or
        /// 15.
        /// </summary>
        public int PaperPitch;

        public SystemDiagramGridSetting()
        {
            this.PaperPitch = 5;
        }
    }
}
