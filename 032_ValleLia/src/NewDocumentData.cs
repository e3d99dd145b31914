namespace ValleLia.Tools
{
    /// <summary>
    /// What a new drawing starts from: the drawing settings and the settings objects of the local
    /// settings, as Application.LocalSettingsData.GetNewDocumentData gives them.
    /// </summary>
    public class NewDocumentData
    {
        public SettingsProvider DatabaseSettings { get; set; }
        public LayoutCreateItems LayoutCreateItems { get; set; }
        public LayerCreateItems LayerCreateItems { get; set; }
        public PurposeCreateItem PurposeCreateItem { get; set; }
        public PartsSubSetCreateItem PartsSubSetCreateItem { get; set; }
        public CustomPatterns CustomPatterns { get; set; }
        public ArticleMarkSetting ArticleMarkSetting { get; set; }
        public ConstructDivisionSetting ConstructDivisionSetting { get; set; }
        public CustomPropertySettings CustomPropertySettings { get; set; }
        public ElectricBoardTypeSetting ElectricBoardTypeSetting { get; set; }
        public FloorHeightSetting FloorHeightSetting { get; set; }
        public RefrigerantSizeSetting RefrigerantSizeSetting { get; set; }
        public SingleLineSetting SingleLineSetting { get; set; }
        public WiringHiddenLineSetting WiringHiddenLineSetting { get; set; }
        public WiringMarkSetting WiringMarkSetting { get; set; }
        public ZoneSetting ZoneSetting { get; set; }
        public CustomPropertySettings DocumentInfoPropertySettings { get; set; }
        public CustomPropertySettings DrawingInfoPropertySettings { get; set; }
    }
}
