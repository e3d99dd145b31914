/*
 * Holds everything that belongs to one drawing document: settings stores, domain settings, drawing
 * resources such as colors, widths, patterns and layers, the layouts and viewports, the entity
 * store with its undo and redo stacks, and the shading view. A database is either owned by a
 * Document, with ExternalID 0, or is an external reference database built with a nonzero
 * ExternalID and a parent database. Several properties pass through to the parent when the
 * database is external. The current layout and viewport are found from the document's active
 * drawing panel, and some collections are created on first access.
 */
namespace ValleLia.Databases
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using ValleLia.Drawing;

    /*--------------------*/
    /* ドキュメントデータベース */
    /*--------------------*/
    public partial class Database
    {
        /// <summary>
        /// Set only by the Document constructor, so it stays null for a database built with an
        /// external ID unless assigned later.
        /// </summary>
        private Document document;
        /// <summary>
        /// Set only by the external constructor; it is null for a database owned directly by a
        /// Document.
        /// </summary>
        private Database parentDatabase;
        /// <summary>
        /// 0 means the database belongs to its own document, any other value marks an external
        /// reference, and UInt32.MaxValue marks the frame external reference.
        /// </summary>
        private UInt32 externalID;
        /// <summary>
        /// An external database reports its parent document's batch-open type rather than its own.
        /// The external branch reads parentDatabase without a null check, so any database with a
        /// nonzero ID must have been built with a parent. A null document gives None.
        /// </summary>
        public BatchOpenType BatchOpenType
        {
            get
            {
                if (externalID == 0)
                {
                    BatchOpenType result = this.document?.BatchOpenType ?? BatchOpenType.None;
                    // GC.KeepAlive keeps this instance reachable until the field reads above have
                    // finished; the same call follows field reads throughout the class.
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    BatchOpenType result = this.parentDatabase.document?.BatchOpenType ?? BatchOpenType.None;
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }
        public Document Document { get { return this.document; } }
        /// <summary>
        /// True for any type other than None, so it follows the parent's document when the database
        /// is external.
        /// </summary>
        public Boolean IsBatchOpen { get { return (this.BatchOpenType != BatchOpenType.None); } }
        public Boolean IsExternal { get { return (externalID != 0); } }
        /// <summary>
        /// The frame sentinel UInt32.MaxValue is nonzero, so a frame external database is also
        /// IsExternal.
        /// </summary>
        public Boolean IsFrameExternal { get { return (externalID == UInt32.MaxValue); } }
        public UInt32 ExternalID { get { return (this.externalID); } }
        public Database ParentDatabase { get { return (this.parentDatabase); } }

        private SettingsProvider parameters;
        private SettingsProvider settings;
        private SettingsProvider documentSettings;
        private FloorHeightSetting floorHeightSetting;
        private Dictionary<UInt32, ArchiBaseLineList> archiBaseLineLists;
        private SingleLineSetting singleLineSetting;
        private RefrigerantSizeSetting refrigerantSizeSetting;
        private ArticleMarkSetting articleMarkSetting;
        private WiringMarkSetting wiringMarkSetting;
        private WiringHiddenLineSetting wiringHiddenLineSetting;
        private ConstructDivisionSetting constructDivisionSetting;
        private CaltaNoBimProperties caltaNoBimProperties;
        private CustomPropertySettings customPropertySettings;
        private CustomPropertySettings documentInfoPropertySettings;
        private CustomPropertySettings drawingInfoPropertySettings;
        private CustomPropertySettings designOutdoorConditionSettings;
        private ExternalDocumentPropertyData externalDocumentPropertyData;
        private ExternalPropertySettings externalPropertySettings;
        private ExternalPropertyData externalPropertyData;
        private ZoneSetting zoneSetting;
        private ZoneSetting zoneSettingWithExternal;
        private ElectricBoardTypeSetting electricBoardTypeSetting;
        private ElectricBoardManagementInfo electricBoardManagementInfo;
        private PipeCenterLine pipeCenterLine;
        private PlanHeightSettings planHeightSettings;
        private SleeveCenterLineSettings sleeveCenterLineSettings;
        private SmokeExhaustAreaSetting smokeExhaustAreaSetting;
        private ExternalReferenceSetting externalReferenceSetting;
        private ExternalReferenceDatabases externalReferenceDatabases;
        private FrameExternalReferenceSetting frameExternalReferenceSetting;
        private Database frameExternalReferenceDatabase;
        private InfiPointsSetting infiPointsSetting;
        private ExternalIfcEntitySetting externalIfcEntitySetting;
        private PDFDocuments pdfDocuments;
        private String pdfDocumentsTemporaryFolder;
        private EmbeddedImagesInfo embeddedImagesInfo;
        private String embeddedImagesInfoTemporaryFolder;
        private GuidExchangeSetting guidExchangeSetting;
        private LightDistributionDatas lpLightDistributionDatas;
        private MarkerManagementInfos markerManagementInfos;
        private RoomSpecificationSettings roomSpecificationSettings;
        private RoomSpecificationData roomSpecificationData;
        private RoomSpecificationDataGridViewSettings roomSpecificationDataGridViewSettings;
        private Colors colors;
        private Widths widths;
        private PatternsEx patterns;
        private Layers layers;
        private Layouts layouts;
        private Viewports viewports;
        private Mask layerMask;
        private ExternalMask externalLayerMask;
        private Mask externalGroupMask;
        private ExternalOpacities externalLayerOpacities;
        private Opacities layerOpacities;
        private Zones zones;
        /// <summary>
        /// Keyed by string to lists of zones; it is not created by Initialize.
        /// </summary>
        private Dictionary<String, List<Zone>> cacheZones;
        private FireCompartments fireCompartments;
        private SmokeExhaustAreas smokeExhaustAreas;
        /// <summary>
        /// Both order arrays start empty in Initialize, so readers see a zero-length array rather
        /// than null until a setter replaces them.
        /// </summary>
        private UInt32[] layoutOrder;
        private String[] layoutGroupOrder;

        private PartsAssembly cachePartsAssembly;
        private PartsSheets cachePartsSheets;
        /// <summary>
        /// Unlike CachePartsSheets, this is never created on demand and is null after construction.
        /// </summary>
        public PartsAssembly CachePartsAssembly { get { return this.cachePartsAssembly; } }
        /// <summary>
        /// Lazily creates an empty PartsSheets on first read; `default` for a reference type is
        /// null, so the check is a null test.
        /// </summary>
        public PartsSheets CachePartsSheets
        {
            get
            {
                if (cachePartsSheets == default)
                    cachePartsSheets = new PartsSheets();
                return (this.cachePartsSheets);
            }
        }

        private UInt32 newEntityID;
        private DbEntitiesEx entities;
        private BackupDbEntities backupEntities;
        private BackupDbEntitiesStack undo;
        private BackupDbEntitiesStack redo;
        private Boolean dirtyFlag;
        private Boolean markerDirtyFlag;
        /// <summary>
        /// Holds the undo entry that matches the last non-dirty state, letting undo and redo
        /// compare against it.
        /// </summary>
        private BackupDbEntities undoNotDirtyPosition;
        private TemporaryIDs temporaryIDs;
        private UInt32 updateCount;
        /// <summary>
        /// MaxEntityID is Int32.MaxValue, 2147483647, held as UInt32, so any ID up to it also fits
        /// in a non-negative Int32. MinEntityID is 256.
        /// </summary>
        private const Int32 EntityPartitionSize = 1000;
        private const UInt32 MaxEntityID = Int32.MaxValue;
        private const UInt32 MinEntityID = 256;
        private ShadingDocument shadingDocument;
        /// <summary>
        /// Not created by Initialize, so it is null after construction; ShadingPanel guards it with
        /// a null-conditional read.
        /// </summary>
        public ShadingDocument ShadingDocument { get { return (this.shadingDocument); } }
        private ShadingView shadingView;
        private CutPlanes shadingCutPlanes;
        private Boolean shadingNotFitInActive;
        private String shaingFloorName;
        private ShadingInfo[] shadingInfosOfViewportBar;
        private Calculations calculations;
        private CheckModeSetting checkModeSetting;
        private PartsOutlineSettings partsOutlineSettings;
        private RubberEntities rubberEntities;
        public virtual RubberEntities RubberEntities { get { return (this.rubberEntities); } }
        private UInt32Collection dummyEdit;
        private UInt32Collection dummySelect;
        private Boolean invalidateTabPanel;
        private Int32 countBeginBufferingContainerNode;
        private Dictionary<PointIndex, List<DrillInfo>> drillInfos;
        private DbEntities entitiesToRecallNotifyLinkage;
        private Boolean autoBackup;
        private Boolean editingModule;
        private Boolean openImportError;
        /// <summary>
        /// Static, so this list is shared by every Database instance in the process rather than
        /// owned by one document.
        /// </summary>
        private static List<Layout> keepDrawEntityLayouts = new List<Layout>();
        private List<CannotReferenceFileInfo> cannotReferenceFileInfos;
        private RecentUserInfos recentUserInfos;

        private String documentGUID;
        private String documentRevisionGUID;


        /// <summary>
        /// Builds an external reference database. The document field stays null, so document-based
        /// panels read null here while the properties that redirect to the parent still work.
        /// </summary>
        public Database(UInt32 externalID, Database parentDatabase)
        {
            this.externalID = externalID;
            this.parentDatabase = parentDatabase;
            // Initialize does not read externalID or parentDatabase, so the assignments above
            // could come after it without changing the result.
            this.Initialize();
        }

        /// <summary>
        /// Builds the document's own database; externalID stays 0, so IsExternal is false and no
        /// parent is consulted.
        /// </summary>
        public Database(Document document)
        {
            this.document = document;
            this.Initialize();
        }

        /// <summary>
        /// Gives every collection and setting an empty instance, so the properties never return
        /// null for them, except CaltaNoBimProperties, the frame external reference database and
        /// CachePartsAssembly.
        /// </summary>
        private void Initialize()
        {
            // parameters and settings are sized for the current device DPI, while documentSettings
            // on the next lines is created without it.
            this.parameters = new SettingsProvider(Application.DpiHelper.DeviceDpi);
            this.settings = new SettingsProvider(Application.DpiHelper.DeviceDpi);
            this.documentSettings = new SettingsProvider();
            this.floorHeightSetting = new FloorHeightSetting();
            this.archiBaseLineLists = new Dictionary<UInt32, ArchiBaseLineList>();
            this.singleLineSetting = new SingleLineSetting();
            this.refrigerantSizeSetting = new RefrigerantSizeSetting();
            this.articleMarkSetting = new ArticleMarkSetting();
            this.wiringMarkSetting = new WiringMarkSetting();
            this.wiringHiddenLineSetting = new WiringHiddenLineSetting();
            this.constructDivisionSetting = new ConstructDivisionSetting();
            this.externalReferenceSetting = new ExternalReferenceSetting();
            this.externalReferenceDatabases = new ExternalReferenceDatabases();
            this.infiPointsSetting = new InfiPointsSetting();
            this.frameExternalReferenceSetting = new FrameExternalReferenceSetting();
            this.customPropertySettings = new CustomPropertySettings();
            this.documentInfoPropertySettings = new CustomPropertySettings();
            this.drawingInfoPropertySettings = new CustomPropertySettings();
            this.designOutdoorConditionSettings = new CustomPropertySettings();
            this.externalDocumentPropertyData = new ExternalDocumentPropertyData();
            this.externalPropertySettings = new ExternalPropertySettings();
            this.externalPropertyData = new ExternalPropertyData();
            this.zoneSetting = new ZoneSetting();
            this.zoneSettingWithExternal = new ZoneSetting();
            this.electricBoardTypeSetting = new ElectricBoardTypeSetting();
            this.electricBoardManagementInfo = new ElectricBoardManagementInfo();
            // The management info is linked to the type setting just created, so the type setting
            // must be built before this call.
            this.electricBoardManagementInfo.SetReferenceBoardTypeSetting(this.electricBoardTypeSetting);
            this.externalIfcEntitySetting = new ExternalIfcEntitySetting();
            this.guidExchangeSetting = new GuidExchangeSetting();
            this.lpLightDistributionDatas = new LightDistributionDatas();
            this.markerManagementInfos = new MarkerManagementInfos();
            this.smokeExhaustAreaSetting = new SmokeExhaustAreaSetting();
            this.roomSpecificationSettings = new RoomSpecificationSettings();
            this.roomSpecificationData = new RoomSpecificationData();
            this.roomSpecificationDataGridViewSettings = new RoomSpecificationDataGridViewSettings();
            // Colors and widths come from the application-wide settings instead of starting empty,
            // and patterns wrap the application's pattern set.
            this.colors = Application.ColorSettings.DisplayColors;
            this.widths = Application.Widths;
            this.patterns = new PatternsEx(Application.Patterns);
            this.layers = new Layers();
            this.layouts = new Layouts();
            this.viewports = new Viewports();
            this.layerMask = new Mask();
            this.layerOpacities = new Opacities();
            this.externalLayerMask = new ExternalMask();
            this.externalGroupMask = new Mask();
            this.externalLayerOpacities = new ExternalOpacities();
            this.zones = new Zones();
            this.fireCompartments = new FireCompartments();
            this.smokeExhaustAreas = new SmokeExhaustAreas();
            // Empty arrays rather than null, so code that enumerates the layout order needs no
            // null check after construction.
            this.layoutOrder = new UInt32[0];
            this.layoutGroupOrder = new String[0];

            this.checkModeSetting = new CheckModeSetting();
            this.partsOutlineSettings = new PartsOutlineSettings(Application.AggregateInfos);
            // Entity ID numbering starts from 0 here; MinEntityID and MaxEntityID set the allowed
            // range.
            this.newEntityID = 0;
            this.entities = new DbEntitiesEx();
            this.undo = new BackupDbEntitiesStack();
            this.redo = new BackupDbEntitiesStack();
            this.temporaryIDs = new TemporaryIDs();
            this.rubberEntities = new RubberEntities();
            // shadingView is a value-type field, so its members can be set directly without
            // constructing it first; a reference type would throw here. The view starts with
            // elevation 90, direction 0, position at the origin and distance 10000.
            this.shadingView.Elevation = 90f;
            this.shadingView.Direction = 0f;
            this.shadingView.Position.X = 0f;
            this.shadingView.Position.Y = 0f;
            this.shadingView.Position.Z = 0f;
            this.shadingView.Distance = 10000f;
            // Ten ShadingInfo slots are allocated up front for the viewport bar; each starts with
            // its default value.
            this.shadingInfosOfViewportBar = new ShadingInfo[10];
            this.DisabledUpdateEntityTree = false;
            this.entitiesToRecallNotifyLinkage = new DbEntities();
            this.cannotReferenceFileInfos = new List<CannotReferenceFileInfo>();
            this.recentUserInfos = new RecentUserInfos();
        }

        public Boolean DeleteHiddenLinesByBackupOfCreatedEntity;
        public Boolean DeleteHiddenLinesByEveryTimeBackup;
        public Boolean DisabledUpdateTabPanel;
        public Boolean DisabledUpdateEntityTree;
        
        public Boolean HideViewButtonOnlyCurrentViewport;



        internal Boolean FindBackupEntityMode;
        public Boolean ResetTemporary;
        /// <summary>
        /// Not set by Initialize, so it is null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<UInt32, String> ExternalReferenceBeforeExchangeFloorName;
        /// <summary>
        /// 現在のレイアウトのベース階
        /// </summary>
        public String CurrentBaseFloor
        {
            // CurrentLayoutID is 0 when no drawing panel is active. In that case the getter falls
            // back to the current floor and the setter stores nothing.
            get { return (this.get_BaseFloor(this.CurrentLayoutID)); }
            set { this.set_BaseFloor(this.CurrentLayoutID, value); }
        }

        /// <summary>
        /// レイアウトのベース階
        /// </summary>
        public String get_BaseFloor(UInt32 layoutID)
        {
            String result = null;
            if (layoutID != 0)
                result = this.settings[$"BaseFloorOfLayout.{layoutID}"];
            if ((String.IsNullOrEmpty(result) == true) || (!this.floorHeightSetting.Contains(result)))
                result = this.floorHeightSetting.CurrentFloorName;
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// レイアウトのベース階
        /// </summary>
        public void set_BaseFloor(UInt32 layoutID, String baseFloor)
        {
            // Layout 0 and a null floor are ignored. An empty string is stored, but get_BaseFloor
            // then treats it as unset and falls back to the current floor.
            if ((layoutID != 0) && (baseFloor != null))
                this.settings[$"BaseFloorOfLayout.{layoutID}"] = baseFloor;
            GC.KeepAlive(this);
        }



        public String PdfDocumentsTemporaryFolder
        {
            get { return (this.pdfDocumentsTemporaryFolder); }
            set { this.pdfDocumentsTemporaryFolder = value; }
        }



        public String EmbeddedimagesTemporaryFolder
        {
            get { return (this.embeddedImagesInfoTemporaryFolder); }
            set { this.embeddedImagesInfoTemporaryFolder = value; }
        }

        public SettingsProvider Parameters { get { return (this.parameters); } }
        public SettingsProvider Settings { get { return (this.settings); } }

        public SettingsProvider DrawingSettings
        {
            // An external database shares its parent's settings store for drawing settings, so
            // writes through this property change the parent's values.
            get { return (this.IsExternal == true) ? this.parentDatabase.settings : this.settings; }
        }

        public SettingsProvider DocumentSettings { get { return (this.documentSettings); } }
        public FloorHeightSetting FloorHeightSetting { get { return (this.floorHeightSetting); } }

        /// <summary>
        /// Returns a cached list per viewport ID. On a miss, or if a null is cached, it builds the
        /// list by letting every entity add its base lines for that viewport. The list is stored
        /// under the viewport's own ID, or under key 0 when the viewport indexer gives null. For
        /// example, an unknown ID 42 is rebuilt on every call and each time overwrites the entry at
        /// key 0.
        /// </summary>
        public ArchiBaseLineList get_ArchiBaseLineList(UInt32 id)
        {
            ArchiBaseLineList result = null;
            if (this.archiBaseLineLists.ContainsKey(id))
                result = this.archiBaseLineLists[id];
            if (result == null)
            {
                result = new ArchiBaseLineList();
                Viewport viewport = this.viewports[id];
                foreach (DbEntity inEntity in this.entities.Values)
                    inEntity.GetArchiBaseLine(viewport, result);
                if (viewport != null)
                    this.archiBaseLineLists[viewport.ID] = result;
                else
                    this.archiBaseLineLists[0] = result;
            }
            GC.KeepAlive(this);
            return (result);
        }

        public SingleLineSetting SingleLineSetting { get { return (this.singleLineSetting); } }
        public RefrigerantSizeSetting RefrigerantSizeSetting { get { return (this.refrigerantSizeSetting); } }
        public ArticleMarkSetting ArticleMarkSetting { get { return (this.articleMarkSetting); } }
        public WiringMarkSetting WiringMarkSetting { get { return (this.wiringMarkSetting); } }
        public WiringHiddenLineSetting WiringHiddenLineSetting { get { return (this.wiringHiddenLineSetting); } }
        public ConstructDivisionSetting ConstructDivisionSetting { get { return (this.constructDivisionSetting); } }
        /// <summary>
        /// The only domain setting with a setter; Initialize does not create it, so it is null
        /// until assigned.
        /// </summary>
        public CaltaNoBimProperties CaltaNoBimProperties { get { return (this.caltaNoBimProperties); } set { this.caltaNoBimProperties = value; } }
        public CustomPropertySettings CustomPropertySettings { get { return (this.customPropertySettings); } }
        public CustomPropertySettings DocumentInfoPropertySettings { get { return (this.documentInfoPropertySettings); } }
        public CustomPropertySettings DrawingInfoPropertySettings { get { return (this.drawingInfoPropertySettings); } }
        public CustomPropertySettings DesignOutdoorConditionSettings { get { return (this.designOutdoorConditionSettings); } }
        public ExternalDocumentPropertyData ExternalDocumentPropertyData { get { return (this.externalDocumentPropertyData); } }
        public ExternalPropertySettings ExternalPropertySettings { get { return (this.externalPropertySettings); } }
        public ExternalPropertyData ExternalPropertyData { get { return (this.externalPropertyData); } }
        public ZoneSetting ZoneSetting { get { return (this.zoneSetting); } }
        public ZoneSetting ZoneSettingWithExternal
        {
            // An external database returns its parent's zone setting, so every reference shares
            // the single combined setting of the parent.
            get { return ((this.IsExternal == true) ? this.parentDatabase.zoneSettingWithExternal : this.zoneSettingWithExternal); }
        }

        public ElectricBoardTypeSetting ElectricBoardTypeSetting { get { return (this.electricBoardTypeSetting); } }
        public ElectricBoardManagementInfo ElectricBoardManagementInfo { get { return (this.electricBoardManagementInfo); } }
        public ExternalReferenceSetting ExternalReferenceSetting { get { return (this.externalReferenceSetting); } }
        public ExternalReferenceDatabases ExternalReferenceDatabases { get { return (this.externalReferenceDatabases); } }

        public FrameExternalReferenceSetting FrameExternalReferenceSetting
        {
            get { return this.frameExternalReferenceSetting; }
        }

        /// <summary>
        /// There is no setter and Initialize does not create it, so it reads null after
        /// construction.
        /// </summary>
        public Database FrameExternalReferenceDatabase
        {
            get { return (this.frameExternalReferenceDatabase); }
        }

        /// <summary>
        /// A local database uses its own document's path, or an empty string without a document. An
        /// external one prefers the parent's document, then its own, then empty. This branch
        /// tolerates a null parent, unlike BatchOpenType and ShadingPanel.
        /// </summary>
        public String EmbeddedFilesFolderPath
        {
            get
            {
                if (this.IsExternal == false)
                {
                    String result = (this.document != null) ? this.document.EmbeddedFilesFolderPath : String.Empty;
                    GC.KeepAlive(this);
                    return (result);
                }
                else
                {
                    Document parentDocument = this.parentDatabase?.document;
                    String result;
                    if (parentDocument != null)
                        result = parentDocument.EmbeddedFilesFolderPath;
                    else if (this.document != null)
                        result = this.document.EmbeddedFilesFolderPath;
                    else
                        result = String.Empty;
                    GC.KeepAlive(this);
                    return (result);
                }
            }
        }

        public ExternalIfcEntitySetting ExternalIfcEntitySetting { get { return (this.externalIfcEntitySetting); } }
        public InfiPointsSetting InfiPointsSetting { get { return (this.infiPointsSetting); } }
        public GuidExchangeSetting GUIDExchangeSetting { get { return (this.guidExchangeSetting); } }
        public LightDistributionDatas LpLightDistributionDatas { get { return (this.lpLightDistributionDatas); } }
        public MarkerManagementInfos MarkerManagementInfos { get { return (this.markerManagementInfos); } }

        public RoomSpecificationSettings RoomSpecificationSettings
        {
            get { return (this.roomSpecificationSettings); }
        }

        public RoomSpecificationData RoomSpecificationData
        {
            get { return (this.roomSpecificationData); }
        }

        public RoomSpecificationDataGridViewSettings RoomSpecificationDataGridViewSettings
        {
            get { return (this.roomSpecificationDataGridViewSettings); }
        }

        public Colors Colors { get { return (this.colors); } }
        public Widths Widths { get { return (this.widths); } }
        public PatternsEx Patterns { get { return (this.patterns); } }
        public Layers Layers { get { return (this.layers); } }
        public Layouts Layouts { get { return (this.layouts); } }
        public Viewports Viewports { get { return (this.viewports); } }
        public Mask LayerMask { get { return (this.layerMask); } }
        public ExternalMask ExternalLayerMask { get { return (this.externalLayerMask); } }
        public Mask ExternalGroupMask { get { return (this.externalGroupMask); } }
        public Opacities LayerOpacities { get { return (this.layerOpacities); } }
        public ExternalOpacities ExternalLayerOpacities { get { return (this.externalLayerOpacities); } }
        public Zones Zones { get { return (this.zones); } }
        public FireCompartments FireCompartments { get { return (this.fireCompartments); } }
        public SmokeExhaustAreas SmokeExhaustAreas { get { return (this.smokeExhaustAreas); } }

        /// <summary>
        /// The setter stores whatever array it is given, null included, so the empty-array default
        /// only holds until it is replaced.
        /// </summary>
        public UInt32[] LayoutOrder
        {
            get { return (this.layoutOrder); }
            set { this.layoutOrder = value; }
        }

        public String[] LayoutGroupOrder
        {
            get { return (this.layoutGroupOrder); }
            set { this.layoutGroupOrder = value; }
        }

        /// <summary>
        /// MovieScenes, Scenes and PartsOutlines are created on first read and are null in their
        /// fields until then.
        /// </summary>
        public MovieScenes MovieScenes
        {
            get
            {
                if (movieScenes == default)
                    movieScenes = new MovieScenes();
                return (this.movieScenes);
            }
        }

        public Scenes Scenes
        {
            get
            {
                if (scenes == default)
                    scenes = new Scenes();
                return (this.scenes);
            }
        }

        public PartsOutlines PartsOutlines
        {
            get
            {
                if (partsOutlines == default)
                    partsOutlines = new PartsOutlines();
                return (this.partsOutlines);
            }
        }

        /// <summary>
        /// An external database asks its parent, recursing until a non-external database answers.
        /// That database returns null when it has no shading document.
        /// </summary>
        public ShadingPanel ShadingPanel
        {
            get
            {
                if (this.IsExternal == true)
                {
                    ShadingPanel result = this.parentDatabase.ShadingPanel;
                    GC.KeepAlive(this);
                    return (result);
                }
                else
                {
                    return (this.shadingDocument?.ShadingPanel);
                }
            }
        }


        /// <summary>
        /// 描画パネル
        /// </summary>
        public DrawingPanel CurrentDrawingPanel
        {
            get
            {
                // Null whenever there is no document, which is the case for a database made with
                // the external constructor.
                DrawingPanel result = this.document?.ActiveDrawingPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// レイヤパネル
        /// </summary>
        public LayersPanel LayersPanel
        {
            get
            {
                LayersPanel result = this.document?.LayersPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 干渉検査パネル
        /// </summary>
        public InterferencePanel InterferencePanel
        {
            get
            {
                InterferencePanel result = this.document?.InterferencePanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// シミュレーションパネル
        /// </summary>
        public SimulationPanel SimulationPanel
        {
            get
            {
                SimulationPanel result = this.document?.SimulationPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 部品検索パネル
        /// </summary>
        public PartsSearchPanel PartsSearchPanel
        {
            get
            {
                PartsSearchPanel result = this.document?.PartsSearchPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 指引線倉庫パネル
        /// </summary>
        public MarkerPanel MarkerPanel
        {
            get
            {
                MarkerPanel result = this.document?.MarkerPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 室仕上表パネル
        /// </summary>
        public RoomSpecificationPanel RoomSpecificationPanel
        {
            get
            {
                RoomSpecificationPanel result = this.document?.RoomSpecificationPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 排煙領域パネル
        /// </summary>
        public SmokeExhaustAreaPanel SmokeExhaustAreaPanel
        {
            get
            {
                SmokeExhaustAreaPanel result = this.document?.SmokeExhaustAreaPanel;
                GC.KeepAlive(this);
                return (result);
            }
        }


        /// <summary>
        /// デバッグパネル
        /// </summary>
        public System.Windows.Forms.UserControl get_DebugPanel(String name)
        {
            System.Windows.Forms.UserControl result = this.document.get_DebugPanel(name);
            GC.KeepAlive(this);
            return (result);
        }

        /// <summary>
        /// 現在のレイアウト
        /// </summary>
        public Layout CurrentLayout
        {
            get
            {
                DrawingPanel drawingPanel = this.CurrentDrawingPanel;
                if (drawingPanel == null)
                    return (null);
                Layout result = this.layouts[drawingPanel.LayoutID];
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 現在のビューポート
        /// </summary>
        public Viewport CurrentViewport
        {
            get
            {
                Layout layout = this.CurrentLayout;
                if (layout == null)
                    return (null);
                // The viewport comes from the layout's own current viewport ID, so each layout
                // keeps its own current viewport.
                Viewport result = this.viewports[layout.CurrentViewportID];
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// 現在のレイアウトのID
        /// </summary>
        public UInt32 CurrentLayoutID
        {
            get
            {
                Layout layout = this.CurrentLayout;
                return ((layout != null) ? layout.ID : 0);
            }
        }

        /// <summary>
        /// 現在のビューポートのID
        /// </summary>
        public UInt32 CurrentViewportID
        {
            get
            {
                Viewport viewport = this.CurrentViewport;
                return ((viewport != null) ? viewport.ID : 0);
            }
        }

        /// <summary>
        /// 現在表示しているレイアウトタブのグループ
        /// </summary>
        public String CurrentLayoutTabGroup
        {
            // Without a document the group is an empty string rather than null.
            get
            {
                if (this.document == null)
                    return (String.Empty);
                else
                {
                    String result = this.document.CurrentLayoutTabGroup;
                    GC.KeepAlive(this);
                    return (result);
                }
            }
        }

        /// <summary>
        /// 現在のレイアウト名
        /// </summary>
        public String CurrentLayoutName
        {
            get
            {
                Layout layout = this.CurrentLayout;
                return ((layout != null) ? layout.Name : String.Empty);
            }
        }

        /// <summary>
        /// 現在のビューポート名
        /// </summary>
        public String CurrentViewportName
        {
            get
            {
                Viewport viewport = this.CurrentViewport;
                return ((viewport != null) ? viewport.Name : String.Empty);
            }
        }

        /// <summary>
        /// 動画シーン
        /// </summary>
        private MovieScenes movieScenes;
        /// <summary>
        /// シーン
        /// </summary>
        private Scenes scenes;

        private PartsOutlines partsOutlines;

        /// <summary>
        /// These are read-only counts taken from the undo and redo stacks at the moment of the
        /// call.
        /// </summary>
        public Int32 UndoCount { get { int  result = this.undo.Count;GC.KeepAlive(this);return (result); } }
        public Int32 RedoCount { get { int result = this.redo.Count;GC.KeepAlive(this);return (result); } }
    }
}
