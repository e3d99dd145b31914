/*
 * Declares the integer codes for automatic connection settings: the kind of pipe or duct, the
 * sanitary routing method, the sanitary system type and the shape of a flow cell in a shaft route.
 * The system-type and flow-cell enums are built from bit values. Each of them also has plainly
 * numbered members appended after the documented ones, and those appended values overlap the bits.
 */
using System.Diagnostics.CodeAnalysis;

namespace ValleLia.Tools
{
    /// <summary>自動接続の配管・ダクト等の種類を表します。</summary>
    public enum AutomaticConnectionSettingType
    { 
        /// <summary>
        /// Unknown is 0, so a default or unset setting type reads as Unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>冷媒配管</summary>
        Refrigerant = 1,

        /// <summary>ドレン配管</summary>
        Drain = 2,

        /// <summary>衛生設備配管</summary>
        Toilet = 3,

        /// <summary>排煙ダクト</summary>
        SmokeExhaust = 4,

        /// <summary>配管</summary>
        GenericPipe = 5,
        // 呼び出し側が使う項目
        ChangeDiameter = 6,
        /// <summary>
        /// No member takes 7; the values jump from ChangeDiameter = 6 to 8.
        /// </summary>
        ExtendFromCenter = 8,
        InsertCross = 9,
        InsertElbow = 10,
        Pattern = 11,
        Pipe = 12,
    }

    /// <summary>衛生配管の設定で合流・分流を切替えるのに使います。</summary>
    public enum AutomaticConnectionToiletSettingSanitaryRoutingMethod
	{
		/// <summary>合流。</summary>
		Confluence = 0,

		/// <summary>分流。</summary>
		Tributary,
		// 呼び出し側が使う項目
		None = 2,
	}

    /// <summary>衛生配管の設定で使うシステムの種類を表します。</summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum AutomaticConnectionToiletSettingUseType : short
    {
        /// <summary>不明。</summary>
        Unknown = 0,

        /// <summary>給水。</summary>
        WaterSupply = 1 << 0,

        /// <summary>給湯。</summary>
        HotWaterSupply = 1 << 1,

        /// <summary>汚水。</summary>
        SoilWater = 1 << 4,

        /// <summary>排水。</summary>
        WasteWater = 1 << 5,

        /// <summary>雑排水。</summary>
        Sanitary = 1 << 4 | 1 << 5,

        /// <summary>通気。</summary>
        Vent = 1 << 8,
        // 呼び出し側が使う項目
        Hot_Backward = 257,
        /// <summary>
        /// From Hot_Backward = 257 upward, every value has bit 256 (Vent) set. For example,
        /// Hot_Forward = 258 = Vent | HotWaterSupply. Test these members with == rather than with a
        /// bitwise mask.
        /// </summary>
        Hot_Forward = 258,
        None = 259,
        RecycleWater = 260,
        Stw = 261,
        StwService = 262,
        ToiletFlush = 263,
        Va = 264,
        VentPiping = 265,
        WaterDrainage = 266,
        WaterDrainageNoGrading = 267,
        Wte = 268,
        Wtr = 269,
    }

    /// <summary>
    /// The direction bits Left 1, Right 2, Top 16 and Bottom 32 are added, which equals OR because
    /// no bit repeats: HorizonTop = 1 + 2 + 16 = 19 and Cross = 51. OpenLeftLink to OpenUpperLink
    /// take 52 to 55, which contain the Top and Bottom bits, so compare them by equality.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum AutomaticShaftRouteCreateFlowCellType : uint
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 16,
        Bottom = 32,
        LeftTop = Left + Top,
        RightTop = Right + Top,
        LeftBottom = Left + Bottom,
        RightBottom = Right + Bottom,
        Horizon = Left + Right,
        HorizonTop = Left + Right + Top,
        HorizonBottom = Left + Right + Bottom,
        Vertical = Top + Bottom,
        VerticalLeft = Top + Bottom + Left,
        VerticalRight = Top + Bottom + Right,
        Cross = Top + Bottom + Left + Right
        ,
        // 呼び出し側が使う項目
        OpenLeftLink = 52,
        OpenLowerLink = 53,
        OpenRightLink = 54,
        OpenUpperLink = 55,
    }
}
