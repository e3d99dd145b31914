/*
 * Plain holder of settings objects with no logic of its own. Every property except
 * DatabaseSettings is filled with a fresh empty object at construction, so readers need no null
 * check unless a caller assigns null.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// What a new drawing starts from: the drawing settings and the settings objects of the local
    /// settings, as Application.LocalSettingsData.GetNewDocumentData gives them; an object the
    /// local settings do not hold starts empty.
    /// </summary>
    public class NewDocumentData
    {
        /// <summary>
        /// This is the only property with no initializer, so it stays null until a caller assigns
        /// it, and code reading it must allow for null.
        /// </summary>
        public SettingsProvider DatabaseSettings { get; set; }
        public SettingsProvider DocumentSettings { get; set; } = new SettingsProvider();
        public LayoutCreateItems LayoutCreateItems { get; set; } = new LayoutCreateItems();
        public LayerCreateItems LayerCreateItems { get; set; } = new LayerCreateItems();
        public PurposeCreateItem PurposeCreateItem { get; set; } = new PurposeCreateItem();
        public PartsSubSetCreateItem PartsSubSetCreateItem { get; set; } = new PartsSubSetCreateItem();
        public CustomPatterns CustomPatterns { get; set; } = new CustomPatterns();
        public ArticleMarkSetting ArticleMarkSetting { get; set; } = new ArticleMarkSetting();
        public ConstructDivisionSetting ConstructDivisionSetting { get; set; } = new ConstructDivisionSetting();
        public CustomPropertySettings CustomPropertySettings { get; set; } = new CustomPropertySettings();
        public ElectricBoardTypeSetting ElectricBoardTypeSetting { get; set; } = new ElectricBoardTypeSetting();
        public FloorHeightSetting FloorHeightSetting { get; set; } = new FloorHeightSetting();
        public RefrigerantSizeSetting RefrigerantSizeSetting { get; set; } = new RefrigerantSizeSetting();
        public SingleLineSetting SingleLineSetting { get; set; } = new SingleLineSetting();
        public WiringHiddenLineSetting WiringHiddenLineSetting { get; set; } = new WiringHiddenLineSetting();
        public WiringMarkSetting WiringMarkSetting { get; set; } = new WiringMarkSetting();
        public ZoneSetting ZoneSetting { get; set; } = new ZoneSetting();
        /// <summary>
        /// This property and DrawingInfoPropertySettings have the same type as
        /// CustomPropertySettings, but each is a separate instance created empty here, so changing
        /// one does not touch the others.
        /// </summary>
        public CustomPropertySettings DocumentInfoPropertySettings { get; set; } = new CustomPropertySettings();
        public CustomPropertySettings DrawingInfoPropertySettings { get; set; } = new CustomPropertySettings();
    }
}
