/*
 * Collects the placement-edit property names as string constants, each value equal to its
 * identifier without the PropertyName prefix. Because they are const, each value is copied into
 * the calling code at compile time, so a changed value reaches other assemblies only after they
 * are rebuilt. Most names form families built from a base word plus an optional 1 or 2,
 * WithInsulation and _Flow.
 */
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配置編集で変更する物件の名前（SetParameter に渡る名前）
    /// </summary>
    public static class PlacingEditForm
    {
        /// <summary>
        /// The same text follows the Route. prefix in PrmTitle; for example, BottomHeight here
        /// matches Route.BottomHeight there.
        /// </summary>
        public const string PropertyNameBottomHeight = "BottomHeight";
        public const string PropertyNameBottomHeight1 = "BottomHeight1";
        public const string PropertyNameBottomHeight1WithInsulation = "BottomHeight1WithInsulation";
        /// <summary>
        /// The parts always come in this order: digit, then WithInsulation, then _Flow, as in
        /// BottomHeight1WithInsulation_Flow.
        /// </summary>
        public const string PropertyNameBottomHeight1WithInsulation_Flow = "BottomHeight1WithInsulation_Flow";
        public const string PropertyNameBottomHeight1_Flow = "BottomHeight1_Flow";
        public const string PropertyNameBottomHeight2 = "BottomHeight2";
        public const string PropertyNameBottomHeight2WithInsulation = "BottomHeight2WithInsulation";
        public const string PropertyNameBottomHeight2WithInsulation_Flow = "BottomHeight2WithInsulation_Flow";
        public const string PropertyNameBottomHeight2_Flow = "BottomHeight2_Flow";
        public const string PropertyNameBottomHeightWithInsulation = "BottomHeightWithInsulation";
        public const string PropertyNameFlowDisp = "FlowDisp";
        public const string PropertyNameHeight = "Height";
        public const string PropertyNameHeight1 = "Height1";
        public const string PropertyNameHeight1_Flow = "Height1_Flow";
        public const string PropertyNameHeight2 = "Height2";
        public const string PropertyNameHeight2_Flow = "Height2_Flow";
        public const string PropertyNameShowSectionMark = "ShowSectionMark";
        public const string PropertyNameSingleScale = "SingleScale";
        public const string PropertyNameSlope = "Slope";
        /// <summary>
        /// Slope_Duct is a separate key from Slope, and the two strings never match each other.
        /// </summary>
        public const string PropertyNameSlope_Duct = "Slope_Duct";
        public const string PropertyNameTopHeight = "TopHeight";
        public const string PropertyNameTopHeight1 = "TopHeight1";
        public const string PropertyNameTopHeight1WithInsulation = "TopHeight1WithInsulation";
        public const string PropertyNameTopHeight1WithInsulation_Flow = "TopHeight1WithInsulation_Flow";
        public const string PropertyNameTopHeight1_Flow = "TopHeight1_Flow";
        public const string PropertyNameTopHeight2 = "TopHeight2";
        public const string PropertyNameTopHeight2WithInsulation = "TopHeight2WithInsulation";
        public const string PropertyNameTopHeight2WithInsulation_Flow = "TopHeight2WithInsulation_Flow";
        public const string PropertyNameTopHeight2_Flow = "TopHeight2_Flow";
        public const string PropertyNameTopHeightWithInsulation = "TopHeightWithInsulation";
    }
}
