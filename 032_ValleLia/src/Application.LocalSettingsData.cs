using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// The local settings: what the user sets for this machine (Application.Settings, kept in
        /// LocalSettings.xml under the local data folder) and the settings objects built from them.
        /// The static fields are the settings in force; an instance is a copy that the local
        /// settings dialog edits and hands back with SetData.
        /// </summary>
        public class LocalSettingsData
        {
            private const string FileName = "LocalSettings.xml";
            private const string CustomRibbonFileName = "CustomRibbonInfo.xml";
            private static RibbonInfo customRibbonInfo;

            /// <summary>
            /// The custom ribbon in force (the tabs and groups the user added in the local settings),
            /// read once from the local data folder; the ribbon builds its custom tabs from it.
            /// </summary>
            public static RibbonInfo CurrentCustomRibbonInfo
            {
                get
                {
                    if (customRibbonInfo == null)
                    {
                        customRibbonInfo = LoadCustomRibbonInfo();
                    }
                    return customRibbonInfo;
                }
            }

            private static RibbonInfo LoadCustomRibbonInfo()
            {
                RibbonInfo info = new RibbonInfo();
                string path = Directories.LocalDataFiles + CustomRibbonFileName;
                if (File.Exists(path))
                {
                    info.Load(path);
                }
                return info;
            }

            internal static ContextMenuInfos contextMenuInfos = new ContextMenuInfos();
            internal static PipeInsertLengthSettings pipeInsertLengthSettings = new PipeInsertLengthSettings();
            internal static CutLengthSettings cutLengthSettings = new CutLengthSettings();
            internal static WeightSettings weightSettings = new WeightSettings();
            internal static SupportIntervalSettings supportIntervalSettings = new SupportIntervalSettings();
            internal static DestinationSettings destinationSettings = new DestinationSettings();
            internal static SupportSelectionTable supportSelectionTable = new SupportSelectionTable();
            internal static MemoryStream supportSelectionTableStream = new MemoryStream();
            internal static RouteInformationLocalSettings routeInformationSettings = new RouteInformationLocalSettings();
            internal static FilenameFormatSetting filenameFormatSetting = new FilenameFormatSetting();
            internal static FablicateDBSettings bendDBSettings = new FablicateDBSettings();
            internal static FablicateDBSettings burringDBSettings = new FablicateDBSettings();
            internal static FablicateDBSettings flareDBSettings = new FablicateDBSettings();
            internal static FablicateDBSettings groovingDBSettings = new FablicateDBSettings();
            internal static FablicateDBSettings clincherDBSettings = new FablicateDBSettings();
            internal static FablicateDBSettings expansionDBSettings = new FablicateDBSettings();
            internal static ValleLia.Tools.WeldDBSettings weldDBSettings = new ValleLia.Tools.WeldDBSettings();
            internal static ShortcutKeys shortcutKeys = new ShortcutKeys();
            internal static PrintPenWidths printPenWidths = new PrintPenWidths();
            internal static PrintPenColors printPenColors = new PrintPenColors();
            // The settings that new drawings start with.
            private static SettingsProvider databaseSettings = LoadSettings("DatabaseSettings.xml");
            // The document settings (the DocumentSettings entity's) that new drawings start with.
            private static SettingsProvider documentSettings = LoadSettings("DocumentSettings.xml");

            public SettingsProvider LocalSettings { get; set; } = new SettingsProvider(DpiHelper.DeviceDpi);
            public SettingsProvider DatabaseSettings { get; set; } = new SettingsProvider(DpiHelper.DeviceDpi);
            public SettingsProvider DocumentSettings { get; set; } = new SettingsProvider(DpiHelper.DeviceDpi);
            public ContextMenuInfos ContextMenuInfos { get; set; }
            public PipeInsertLengthSettings PipeInsertLengthSettings { get; set; }
            public CutLengthSettings CutLengthSettings { get; set; }
            public WeightSettings WeightSettings { get; set; }
            public SupportIntervalSettings SupportIntervalSettings { get; set; }
            public DestinationSettings DestinationSettings { get; set; }
            public MemoryStream SupportSelectionTableStream { get; set; }
            public RouteInformationLocalSettings RouteInformationSettings { get; set; }
            public FilenameFormatSetting FilenameFormatSetting { get; set; }
            public FablicateDBSettings BendDBSettings { get; set; }
            public FablicateDBSettings BurringDBSettings { get; set; }
            public FablicateDBSettings FlareDBSettings { get; set; }
            public FablicateDBSettings GroovingDBSettings { get; set; }
            public FablicateDBSettings ClincherDBSettings { get; set; }
            public FablicateDBSettings ExpansionDBSettings { get; set; }
            public ValleLia.Tools.WeldDBSettings WeldDBSettings { get; set; }
            public ShortcutKeys ShortcutKeys { get; set; } = new ShortcutKeys();

            // What the local settings dialog exports and imports besides the above; a copy from
            // GetData leaves them empty for the dialog to fill from its pages.
            public List<string> IDs { get; } = new List<string>();
            public ValleLia.Tools.SystemColors SystemColors { get; set; }
            public RestartCondition RestartCondition { get; } = new RestartCondition();
            // The add-ins' import and export settings, and the document and drawing information
            // properties that file names link to.
            public PropertyImportSettings DordeNoImportSettings { get; set; }
            public PropertyImportSettings DordeNoImportJSONForIlluminanceSettings { get; set; }
            public PropertyImportSettings DordeNoImportJSONForPressureSettings { get; set; }
            public PropertyImportSettings CheXImportSettings { get; set; }
            public PropertyExportSettings CheXExportSettings { get; set; }
            public PropertyExportSettings ANDPADExportSettings { get; set; }
            public CustomPropertySettings DocumentInfoPropertySettings { get; set; } = new CustomPropertySettings();
            public CustomPropertySettings DrawingInfoPropertySettings { get; set; } = new CustomPropertySettings();
            /// <summary>The shortcut bar's layout, as files of the oldest format carry it.</summary>
            public ShortcutPanelInfo ShortcutPanelInfo { get; set; }
            public ToolBarInfo QuickAccessToolBarInfo { get; set; } = new ToolBarInfo();
            public RibbonInfo CustomRibbonInfo { get; set; } = new RibbonInfo();
            public ArticleMarkSetting ArticleMarkSetting { get; set; }
            public ConstructDivisionSetting ConstructDivisionSetting { get; set; }
            public CustomPatterns CustomPatterns { get; set; }
            public ElectricBoardTypeSetting ElectricBoardTypeSetting { get; set; }
            public RefrigerantSizeSetting RefrigerantSizeSetting { get; set; }
            public ZoneSetting ZoneSetting { get; set; }
            public LayoutCreateItems LayoutCreateItems { get; set; }
            public LayerCreateItems LayerCreateItems { get; set; }
            public PurposeCreateItem PurposeCreateItem { get; set; }
            public PartsSubSetCreateItem PartsSubSetCreateItem { get; set; }
            public PropertyExportSettings PropertyExportSettings { get; set; }
            public PropertyImportSettings PropertyImportSettings { get; set; }
            public SingleLineSetting SingleLineSetting { get; set; }
            public WiringHiddenLineSetting WiringHiddenLineSetting { get; set; }
            public WiringMarkSetting WiringMarkSetting { get; set; }
            public FloorHeightSetting FloorHeightSetting { get; set; }
            public PrintPenWidths PrintPenWidths { get; set; }
            public PrintPenColors PrintPenColors { get; set; }
            public CustomPropertySettings CustomPropertySettings { get; set; }
            public LinkedChartSettings LinkedChartSettings { get; set; }
            public DataLinkSettings DataLinkSettings { get; set; }
            public MemoryStream AggregateFilesStream { get; set; }
            public MemoryStream AggregateTemplatesStream { get; set; }
            public MemoryStream AutomaticConnectionSettingsStream { get; set; }
            public MemoryStream FabricateTemplatesStream { get; set; }
            public MemoryStream FramesStream { get; set; }
            public MemoryStream LayoutsStream { get; set; }
            public MemoryStream LibraryStream { get; set; }
            public MemoryStream OldAutoConnectionSettingsStream { get; set; }
            public MemoryStream PartsLibraryStream { get; set; }
            public MemoryStream PolyPipeTemplatesStream { get; set; }
            public MemoryStream RevitMEPMappingsStream { get; set; }
            public MemoryStream SmokeExhaustDiffuserSelectionTableStream { get; set; }
            public MemoryStream SystemDesignSymbolStream { get; set; }
            public MemoryStream SystemPartsStream { get; set; }
            public MemoryStream UserDesignSymbolStream { get; set; }
            public MemoryStream UserPartsStream { get; set; }

            /// <summary>
            /// The local settings in force, for the local settings dialog: Settings and the drawing
            /// settings as copies, the settings objects as they are (the dialog's panels copy what
            /// they edit).
            /// </summary>
            public static LocalSettingsData GetData(bool sharing)
            {
                LocalSettingsData data = new LocalSettingsData();
                data.LocalSettings = settings.Clone();
                data.DatabaseSettings = databaseSettings.Clone();
                data.DocumentSettings = documentSettings.Clone();
                data.ContextMenuInfos = contextMenuInfos;
                data.PipeInsertLengthSettings = pipeInsertLengthSettings;
                data.CutLengthSettings = cutLengthSettings;
                data.WeightSettings = weightSettings;
                data.SupportIntervalSettings = supportIntervalSettings;
                data.DestinationSettings = destinationSettings;
                data.SupportSelectionTableStream = supportSelectionTableStream;
                data.RouteInformationSettings = routeInformationSettings;
                data.FilenameFormatSetting = filenameFormatSetting;
                data.BendDBSettings = bendDBSettings;
                data.BurringDBSettings = burringDBSettings;
                data.FlareDBSettings = flareDBSettings;
                data.GroovingDBSettings = groovingDBSettings;
                data.ClincherDBSettings = clincherDBSettings;
                data.ExpansionDBSettings = expansionDBSettings;
                data.WeldDBSettings = weldDBSettings;
                data.ShortcutKeys.Copy(shortcutKeys);
                data.PrintPenWidths = printPenWidths;
                data.PrintPenColors = printPenColors;
                // A copy read from the file, since the dialog's custom ribbon page rebuilds it in place.
                data.CustomRibbonInfo = LoadCustomRibbonInfo();
                SharingDocumentData document = GetSharingDocumentData(sharing);
                data.LayoutCreateItems = document.LayoutCreateItems;
                data.LayerCreateItems = document.LayerCreateItems;
                data.PurposeCreateItem = document.PurposeCreateItem;
                data.PartsSubSetCreateItem = document.PartsSubSetCreateItem;
                data.CustomPatterns = document.CustomPatterns;
                return data;
            }

            /// <summary>The settings as the program ships them, read from its default files.</summary>
            public static LocalSettingsData GetDefaultData()
            {
                return GetDefaultData(false);
            }

            public static LocalSettingsData GetDefaultData(bool sharing)
            {
                LocalSettingsData data = GetData(sharing);
                data.LocalSettings = new SettingsProvider(DpiHelper.DeviceDpi);
                data.LocalSettings.Load(Directories.DefaultLocalDataFiles + FileName);
                data.DatabaseSettings = new SettingsProvider(DpiHelper.DeviceDpi);
                data.DatabaseSettings.Load(Directories.DefaultLocalDataFiles + "DatabaseSettings.xml");
                data.DocumentSettings = new SettingsProvider(DpiHelper.DeviceDpi);
                data.DocumentSettings.Load(Directories.DefaultLocalDataFiles + "DocumentSettings.xml");
                return data;
            }

            // The drawing-creation data of the local settings (read at first use) and of the shared folder.
            private static SharingDocumentData localDocumentData;
            private static SharingDocumentData sharingDocumentData = new SharingDocumentData();

            private static SharingDocumentData LocalDocumentData
            {
                get
                {
                    if (localDocumentData == null)
                    {
                        localDocumentData = LoadLocalDocumentData();
                    }
                    return localDocumentData;
                }
            }

            /// <summary>
            /// The drawing-creation data of the user's local data folder, each file from the one that
            /// ships with the program where the user has none; a missing file leaves its part empty.
            /// </summary>
            private static SharingDocumentData LoadLocalDocumentData()
            {
                SharingDocumentData data = new SharingDocumentData();
                data.LayoutCreateItems.Load(LocalDataFile("LayoutCreateInfos.dat"));
                data.LayerCreateItems.Load(LocalDataFile("LayerInfos.dat"));
                data.PurposeCreateItem.Load(LocalDataFile("PurposeInfos.dat"));
                data.PartsSubSetCreateItem.Load(LocalDataFile("PartsSubSetInfos.dat"));
                data.CustomPatterns.Load(LocalDataFile("CustomPatterns.xml"));
                return data;
            }

            private static string LocalDataFile(string fileName)
            {
                string path = Directories.LocalDataFiles + fileName;
                return File.Exists(path) ? path : Directories.DefaultLocalDataFiles + fileName;
            }

            /// <summary>A copy of the drawing-creation data, the shared folder's when sharing is set.</summary>
            public static SharingDocumentData GetSharingDocumentData(bool sharing)
            {
                SharingDocumentData source = sharing ? sharingDocumentData : LocalDocumentData;
                SharingDocumentData data = new SharingDocumentData();
                data.LayoutCreateItems = source.LayoutCreateItems;
                data.LayerCreateItems = source.LayerCreateItems;
                data.PurposeCreateItem = source.PurposeCreateItem;
                data.PartsSubSetCreateItem = source.PartsSubSetCreateItem;
                data.CustomPatterns = source.CustomPatterns;
                return data;
            }

            public static void SetSharingDocumentData(SharingDocumentData data, bool sharing)
            {
                if (sharing)
                {
                    sharingDocumentData = data;
                }
                else
                {
                    localDocumentData = data;
                }
            }

            /// <summary>What a new drawing starts from: the drawing and document settings in force and the drawing-creation data.</summary>
            public static NewDocumentData GetNewDocumentData(bool sharing)
            {
                SharingDocumentData document = GetSharingDocumentData(sharing);
                NewDocumentData data = new NewDocumentData();
                data.DatabaseSettings = databaseSettings.Clone();
                data.DocumentSettings = documentSettings.Clone();
                data.LayoutCreateItems = document.LayoutCreateItems ?? data.LayoutCreateItems;
                data.LayerCreateItems = document.LayerCreateItems ?? data.LayerCreateItems;
                data.PurposeCreateItem = document.PurposeCreateItem ?? data.PurposeCreateItem;
                data.PartsSubSetCreateItem = document.PartsSubSetCreateItem ?? data.PartsSubSetCreateItem;
                data.CustomPatterns = document.CustomPatterns ?? data.CustomPatterns;
                return data;
            }

            /// <summary>The same data, for bringing an old drawing up to date.</summary>
            public static NewDocumentData GetNewDocumentDataForDatabaseConvert(bool sharing)
            {
                return GetNewDocumentData(sharing);
            }

            /// <summary>Puts the edited settings in force; the objects it does not hold are kept.</summary>
            public static void SetData(LocalSettingsData data, bool sharing, bool isSelectLocalSetting)
            {
                settings.Copy(data.LocalSettings);
                databaseSettings.Copy(data.DatabaseSettings);
                documentSettings.Copy(data.DocumentSettings);
                contextMenuInfos = data.ContextMenuInfos ?? contextMenuInfos;
                pipeInsertLengthSettings = data.PipeInsertLengthSettings ?? pipeInsertLengthSettings;
                cutLengthSettings = data.CutLengthSettings ?? cutLengthSettings;
                weightSettings = data.WeightSettings ?? weightSettings;
                supportIntervalSettings = data.SupportIntervalSettings ?? supportIntervalSettings;
                destinationSettings = data.DestinationSettings ?? destinationSettings;
                supportSelectionTableStream = data.SupportSelectionTableStream ?? supportSelectionTableStream;
                routeInformationSettings = data.RouteInformationSettings ?? routeInformationSettings;
                filenameFormatSetting = data.FilenameFormatSetting ?? filenameFormatSetting;
                bendDBSettings = data.BendDBSettings ?? bendDBSettings;
                burringDBSettings = data.BurringDBSettings ?? burringDBSettings;
                flareDBSettings = data.FlareDBSettings ?? flareDBSettings;
                groovingDBSettings = data.GroovingDBSettings ?? groovingDBSettings;
                clincherDBSettings = data.ClincherDBSettings ?? clincherDBSettings;
                expansionDBSettings = data.ExpansionDBSettings ?? expansionDBSettings;
                weldDBSettings = data.WeldDBSettings ?? weldDBSettings;
                printPenWidths = data.PrintPenWidths ?? printPenWidths;
                printPenColors = data.PrintPenColors ?? printPenColors;
                if (data.ShortcutKeys != null)
                {
                    shortcutKeys.Copy(data.ShortcutKeys);
                }
                customRibbonInfo = data.CustomRibbonInfo ?? customRibbonInfo;
            }

            /// <summary>
            /// Brings the settings in force into Settings before Settings is shown for editing. The
            /// settings groups (StaticSettings, SelectEntitySettings, ...) read and write Settings
            /// itself, so only the shortcut keys are copied.
            /// </summary>
            public static void FromStatic()
            {
                settings.RemoveStartsWith("ShortcutKeys.");
                foreach (ShortcutKeys.ShortCutKeyItem item in shortcutKeys.GetShortCutKeyItems())
                {
                    settings.SetValue("ShortcutKeys." + item.ShortCutKey, item.CommandID);
                }
            }

            /// <summary>Puts the edited Settings back in force: the reverse of FromStatic.</summary>
            public static void ToStatic()
            {
                ShortcutKeys keys = new ShortcutKeys();
                foreach (string key in settings.GetPrefixKeys("ShortcutKeys."))
                {
                    keys[key.Substring("ShortcutKeys.".Length)] = settings.get_String(key);
                }
                shortcutKeys.Copy(keys);
            }

            /// <summary>Writes the settings in force to the local data folder.</summary>
            public static bool Save()
            {
                Directory.CreateDirectory(Directories.LocalDataFiles);
                if (customRibbonInfo != null)
                {
                    customRibbonInfo.Save(Directories.LocalDataFiles + CustomRibbonFileName);
                }
                return settings.Save(Directories.LocalDataFiles + FileName) && databaseSettings.Save(Directories.LocalDataFiles + "DatabaseSettings.xml")
                    && documentSettings.Save(Directories.LocalDataFiles + "DocumentSettings.xml");
            }

            /// <summary>
            /// Builds this copy's electric parts subsets from the electric materials, then gives
            /// every electric purpose the subset it names, both from the defaults where this copy
            /// lacks them.
            /// </summary>
            public void CreateElectricMaterialAndPurpose(LocalSettingsData defaultData, ElectricMaterials electricMaterials)
            {
                if (PartsSubSetCreateItem == null || defaultData.PartsSubSetCreateItem == null)
                {
                    return;
                }
                PartsSubSetCreateItem.CreateElectricPartsSubSet(electricMaterials, defaultData.PartsSubSetCreateItem);
                if (PurposeCreateItem != null)
                {
                    PurposeCreateItem.CreateElectricPurpose(defaultData.PurposeCreateItem, PartsSubSetCreateItem, defaultData.PartsSubSetCreateItem);
                }
            }

            /// <summary>Writes this copy's local settings to a file, for the export of the dialog.</summary>
            public bool Save(string fileName)
            {
                return LocalSettings.Save(fileName);
            }

            /// <summary>
            /// Reads a file that Save wrote into this copy's local settings and gives its format
            /// version: 0, the format Save writes (the older formats had negative numbers).
            /// </summary>
            public int Load(string fileName, EntityInfos entityInfos)
            {
                SettingsProvider loaded = new SettingsProvider(DpiHelper.DeviceDpi);
                if (!loaded.Load(fileName))
                {
                    throw new InvalidDataException(fileName);
                }
                LocalSettings = loaded;
                return 0;
            }
        }

        /// <summary>The settings pages whose changes take effect only after the program restarts.</summary>
        public class RestartCondition
        {
            private readonly List<string> classes = new List<string>();

            public void AddRestartRequiredClass(string className)
            {
                if (!classes.Contains(className))
                {
                    classes.Add(className);
                }
            }

            /// <summary>The pages named so far, null when none is.</summary>
            public string[] GetRestartRequiredClasses()
            {
                return classes.Count == 0 ? null : classes.ToArray();
            }
        }

        /// <summary>The data new drawings are created with, kept locally or in the shared folder.</summary>
        public class SharingDocumentData
        {
            public LayoutCreateItems LayoutCreateItems { get; set; } = new LayoutCreateItems();
            public LayerCreateItems LayerCreateItems { get; set; } = new LayerCreateItems();
            public PurposeCreateItem PurposeCreateItem { get; set; } = new PurposeCreateItem();
            public PartsSubSetCreateItem PartsSubSetCreateItem { get; set; } = new PartsSubSetCreateItem();
            public CustomPatterns CustomPatterns { get; set; } = new CustomPatterns();
        }

        /// <summary>Reads a settings file from the user's local data folder, else the one that ships with the program.</summary>
        private static SettingsProvider LoadSettings(string fileName)
        {
            string path = Directories.LocalDataFiles + fileName;
            return LoadFile(File.Exists(path) ? path : Directories.DefaultLocalDataFiles + fileName);
        }

        /// <summary>The settings the file holds; empty settings when there is no such file.</summary>
        private static SettingsProvider LoadFile(string path)
        {
            SettingsProvider provider = new SettingsProvider(DpiHelper.DeviceDpi);
            if (File.Exists(path))
            {
                provider.Load(path);
            }
            return provider;
        }
    }
}
