/*
 * Returns fixed property identifiers, each a category and a name joined by a dot, through
 * parameterless methods rather than constants. Every call returns the same interned literal.
 * Unlike const fields, a changed string reaches callers without recompiling them.
 */
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 物件アイデンティファイヤ（"分類.名前"）を返します。ダクト・経路の物件一覧で使います。
    /// </summary>
    public static class PrmTitle
    {
        public static string GetDuctInnerFlange() { return "Duct.InnerFlange"; }
        public static string GetDuctLength() { return "Duct.Length"; }
        /// <summary>
        /// The Fabricate.Numbering entries come in Name and Number pairs for three levels:
        /// Fabricate, Individual and Prefab.
        /// </summary>
        public static string GetFabricateNumberingFabricateName() { return "Fabricate.NumberingFabricateName"; }
        public static string GetFabricateNumberingFabricateNumber() { return "Fabricate.NumberingFabricateNumber"; }
        public static string GetFabricateNumberingIndividualName() { return "Fabricate.NumberingIndividualName"; }
        public static string GetFabricateNumberingIndividualNumber() { return "Fabricate.NumberingIndividualNumber"; }
        public static string GetFabricateNumberingPrefabName() { return "Fabricate.NumberingPrefabName"; }
        public static string GetFabricateNumberingPrefabNumber() { return "Fabricate.NumberingPrefabNumber"; }
        /// <summary>
        /// The Route entries mirror the placement-edit names; for example, Route.BottomHeight1_Flow
        /// carries the PlacingEditForm value BottomHeight1_Flow after its prefix. The BaseFloorName
        /// pair exists only in _Flow form.
        /// </summary>
        public static string GetRouteBaseFloorName1_Flow() { return "Route.BaseFloorName1_Flow"; }
        public static string GetRouteBaseFloorName2_Flow() { return "Route.BaseFloorName2_Flow"; }
        public static string GetRouteBottomHeight() { return "Route.BottomHeight"; }
        public static string GetRouteBottomHeight1WithInsulation_Flow() { return "Route.BottomHeight1WithInsulation_Flow"; }
        public static string GetRouteBottomHeight1_Flow() { return "Route.BottomHeight1_Flow"; }
        public static string GetRouteBottomHeight2WithInsulation_Flow() { return "Route.BottomHeight2WithInsulation_Flow"; }
        public static string GetRouteBottomHeight2_Flow() { return "Route.BottomHeight2_Flow"; }
        public static string GetRouteBottomHeightWithInsulation() { return "Route.BottomHeightWithInsulation"; }
        /// <summary>
        /// The duct size identifiers use the bare names H, W and Phi plus the numbered H1, H2, W1
        /// and W2; Phi has no numbered forms.
        /// </summary>
        public static string GetRouteDuct_H() { return "Route.Duct_H"; }
        public static string GetRouteDuct_H1() { return "Route.Duct_H1"; }
        public static string GetRouteDuct_H2() { return "Route.Duct_H2"; }
        public static string GetRouteDuct_Phi() { return "Route.Duct_Phi"; }
        public static string GetRouteDuct_W() { return "Route.Duct_W"; }
        public static string GetRouteDuct_W1() { return "Route.Duct_W1"; }
        public static string GetRouteDuct_W2() { return "Route.Duct_W2"; }
        public static string GetRouteHeight1_Flow() { return "Route.Height1_Flow"; }
        public static string GetRouteHeight2_Flow() { return "Route.Height2_Flow"; }
        /// <summary>
        /// The TopHeight entries follow the same suffix pattern as the BottomHeight ones, so each
        /// Top name has a Bottom twin that differs only in that word.
        /// </summary>
        public static string GetRouteTopHeight() { return "Route.TopHeight"; }
        public static string GetRouteTopHeight1WithInsulation_Flow() { return "Route.TopHeight1WithInsulation_Flow"; }
        public static string GetRouteTopHeight1_Flow() { return "Route.TopHeight1_Flow"; }
        public static string GetRouteTopHeight2WithInsulation_Flow() { return "Route.TopHeight2WithInsulation_Flow"; }
        public static string GetRouteTopHeight2_Flow() { return "Route.TopHeight2_Flow"; }
        public static string GetRouteTopHeightWithInsulation() { return "Route.TopHeightWithInsulation"; }
    }
}
