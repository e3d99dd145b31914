/*
 * Holds the application-wide state as static fields of Application, which are created when the
 * class is first used, and hands it out through static properties and a few helpers. Two stores
 * come from XML files: settings, which backs the typed option classes, and parameters, which holds
 * dialog state such as the local settings page. temporaryParameters is constructed directly rather
 * than loaded. Members that need the main form check it for null first, and fall back or do
 * nothing when it is unset. The name table and the calculation tables are loaded only on their
 * first use.
 */
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ValleLia
{
    /// <summary>
    /// The program's shared state: the fields that Application.cs reads and the settings objects
    /// that every part reaches through Application.
    /// </summary>
    public partial class Application
    {
        // Parameters.xml is read once from the user's local data folder, else from the defaults
        // that ship with the program.
        private static SettingsProvider parameters = LoadSettings("Parameters.xml");
        /// <summary>
        /// Starts null, as do the other fields below that are declared without an initializer.
        /// </summary>
        private static SettingsProvider parametersForScript;
        /// <summary>
        /// Built in memory from the current device DPI rather than read from a file.
        /// ShowOptionSettingsDialog reads the selected tab of the settings dialog from it.
        /// </summary>
        private static SettingsProvider temporaryParameters = new SettingsProvider(DpiHelper.DeviceDpi);
        private static SettingsProvider temporaryParametersForScript;
        /// <summary>
        /// The store behind SettingKeys and every typed settings class. It is filled by one
        /// LoadSettings call during static initialization, and each settings getter reads it
        /// afresh.
        /// </summary>
        private static SettingsProvider settings = LoadSettings("LocalSettings.xml");

        private static IfcEntityInfosDic ifcEntityInfosDic = new IfcEntityInfosDic();
        private static UBoltSizeTable uBoltSizeTable = new UBoltSizeTable();
        private static PartAttributeJudgeTable partAttributeJudgeTable = new PartAttributeJudgeTable();
        /// <summary>
        /// Backs ElectricMode; when it is true, ModeIndex reads 2 whatever PlanMode holds.
        /// </summary>
        private static bool electricMode;
        private static CommandInfos commandInfos = new CommandInfos();
        private static CommandInfos electricCommandInfos = new CommandInfos();
        private static ToolTipInfos toolTipInfos = new ToolTipInfos();
        private static EntityInfos entityInfos = new EntityInfos();
        private static PurposeList purposeList = new PurposeList();
        private static CEQPurposeList ceqPurposeList;
        private static PropertyInfos propertyInfos = new PropertyInfos();
        private static PropertyPartsOrder propertyPartsOrder = new PropertyPartsOrder();
        private static ShadingSettings shadingSettings = new ShadingSettings();
        private static HiddenLineSettings hiddenLineSettings = new HiddenLineSettings();
        private static AutoHiddenLineSettings aroundViewAutoHiddenLineSettings = new AutoHiddenLineSettings();
        private static InterferenceSettings interferenceSettings = new InterferenceSettings();
        private static PartsSearchSettings partsSearchSettings = new PartsSearchSettings();
        private static SleeveSettings sleeveSettings = new SleeveSettings();
        private static TextFormatSettings textFormatSetting = new TextFormatSettings();
        private static MeasureStyleSettings measureStyleSettings = new MeasureStyleSettings();
        private static InternetInfos internetInfos;
        private static NotifyUpdateInfo notifyUpdateInfo;
        private static LayersInitialInfo layersInitialInfo;
        // The default layer names by layer key, from the program's Files folder.
        private static SettingsProvider defaultLayerNames = LoadFile(Directories.Files + "DefaultLayerNames.xml");
        private static SettingsProvider layersInitialInfoForSpotParts;
        private static SteelSizeTable steelSizeTable = new SteelSizeTable();
        private static LightGaugeSteelSizeTable lightGaugeSteelSizeTable = new LightGaugeSteelSizeTable();
        private static OSnapSettings oSnapSettings = new OSnapSettings();
        private static EntityTypeOpacitySetting entityTypeOpacitySetting = new EntityTypeOpacitySetting();
        private static WeightSettings customSizeDefaultWeightSettings = new WeightSettings();
        private static SleeveOuterDiameterSettings sleeveOuterDiameterSettings = new SleeveOuterDiameterSettings();
        private static SpotPartsTreeLanguagePack spotPartsTreeLanguagePack = new SpotPartsTreeLanguagePack();
        private static DebugFlags debugFlags = new DebugFlags();
        private static SizeTable sizeTable = new SizeTable();
        private static SizeTable sizeTableM = new SizeTable();
        private static SizeTable sizeTableM2 = new SizeTable();
        private static RouteInfomationFormats routeInfomationFormats = new RouteInfomationFormats();
        /// <summary>
        /// Null until assigned. ShortcutBar, ShowOptionSettingsDialog and OpenHyperLink check it
        /// before using it.
        /// </summary>
        private static MainForm mainForm;
        private static FormManager formManager = new FormManager();
        // The licence cannot be had here, so the academic mode that it would set stays off.
        private static SharingSettings sharingSettings = new SharingSettings(Info.AcademicOption);
        private static SpotPartsComboBoxValue spotPartsComboBoxValue;

        /// <summary>
        /// One tree per source, all starting null. Each tree and each items list below is paired
        /// with a SyncLocker of its own.
        /// </summary>
        private static SpotPartsTree spotPartsTreeSystem_JP;
        private static SpotPartsTree spotPartsTreeSystem_CN;
        private static SpotPartsTree spotPartsTreeSystem_EN;
        private static SpotPartsTree spotPartsTreeUserLocal;
        private static SpotPartsTree spotPartsTreeMakerLocal;
        private static SpotPartsTree spotPartsTreeUserSharing;
        private static SpotPartsTree spotPartsTreeMakerSharing;
        private static SpotPartsTree spotPartsTreeUserDesignSymbolLocal;
        private static SpotPartsTree spotPartsTreeUserDesignSymbolSharing;
        private static SpotPartsTreeItems spotPartsTreeItemsSystem_JP;
        private static SpotPartsTreeItems spotPartsTreeItemsSystem_CN;
        private static SpotPartsTreeItems spotPartsTreeItemsSystem_EN;
        private static SpotPartsTreeItems spotPartsTreeItemsUserLocal;
        private static SpotPartsTreeItems spotPartsTreeItemsMakerLocal;
        private static SpotPartsTreeItems spotPartsTreeItemsUserSharing;
        private static SpotPartsTreeItems spotPartsTreeItemsMakerSharing;
        private static SpotPartsTreeItems spotPartsTreeItemsUserDesignSymbolLocal;
        private static SpotPartsTreeItems spotPartsTreeItemsUserDesignSymbolSharing;
        /// <summary>
        /// Readonly, so the locker paired with a tree is never replaced for the life of the
        /// process.
        /// </summary>
        private static readonly SyncLocker spotPartsTreeSystem_JP_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeSystem_CN_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeSystem_EN_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeUserLocal_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeMakerLocal_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeUserSharing_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeMakerSharing_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeUserDesignSymbolLocal_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeUserDesignSymbolSharing_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsSystem_JP_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsSystem_CN_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsSystem_EN_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsUserLocal_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsMakerLocal_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsUserSharing_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsMakerSharing_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsUserDesignSymbolLocal_SyncLocker = new SyncLocker();
        private static readonly SyncLocker spotPartsTreeItemsUserDesignSymbolSharing_SyncLocker = new SyncLocker();

        /// <summary>The settings the user changes in the option dialogs.</summary>
        public static SettingsProvider Settings { get { return settings; } }

        /// <summary>
        /// Setting it only stores the flag. ModeIndex reads the flag on each call and ranks it
        /// above PlanMode, so with both true it gives 2.
        /// </summary>
        public static bool ElectricMode { get { return electricMode; } set { electricMode = value; } }
        public static bool PlanMode { get; set; }
        /// <summary>The ribbon's mode: 0 plan (single line), 1 fabrication (double line), 2 equipment (electric).</summary>
        public static int ModeIndex { get { return electricMode ? 2 : (PlanMode ? 0 : 1); } }
        /// <summary>
        /// JP until something sets another language.
        /// </summary>
        public static SpotPartsTreeLanguage SpotPartsTreeLanguage { get; set; } = SpotPartsTreeLanguage.JP;

        /// <summary>True when the program runs with its debug switches on.</summary>
        public static bool Debug { get { return debugFlags.Enabled; } }
        /// <summary>
        /// Needs both the global switch and the named flag. With the switch off, short-circuiting
        /// means the named flag is never looked up.
        /// </summary>
        public static bool get_Debug(string name) { return debugFlags.Enabled && debugFlags[name]; }
        /// <summary>
        /// Another name for get_Debug, with the same result.
        /// </summary>
        public static bool GetDebug(string name) { return get_Debug(name); }

        public static ValueLists ValueLists { get { return valueLists; } }
        /// <summary>
        /// ValueLists and ValueLists_JP return the same object, so a change made through one is
        /// seen through the other.
        /// </summary>
        public static ValueLists ValueLists_JP { get { return valueLists; } }
        public static ValueLists ValueLists_CN { get { return valueListsCN; } }
        public static ValueLists ValueLists_EN { get { return valueListsEN; } }
        public static ValueLists get_ValueLists(SpotPartsTreeLanguage language)
        {
            // Any language other than CN or EN, JP included, falls to the default branch and gets
            // the JP lists.
            switch (language)
            {
                case SpotPartsTreeLanguage.CN:
                    return valueListsCN;
                case SpotPartsTreeLanguage.EN:
                    return valueListsEN;
                default:
                    return valueLists;
            }
        }
        /// <summary>
        /// The name in one language of the value list item named in another: the item at the same
        /// place in the list. The name is kept as it is when either list lacks it.
        /// </summary>
        public static bool ConvertLanguageOfValueListName(string listName, SpotPartsTreeLanguage fromLanguage, string name, SpotPartsTreeLanguage toLanguage, ref string result)
        {
            // Looks up the list by the same name in both languages. A missing source list makes
            // the index -1 and a missing target list is null; both end in the fallback below.
            ValueList source = get_ValueLists(fromLanguage)[listName];
            ValueList target = get_ValueLists(toLanguage)[listName];
            int index = source != null ? source.get_IndexOfName(name) : -1;
            // Example: a name at index 4 of the source list, with a target list of 3 items, fails
            // the bound check, so result keeps the name and false is returned. With 5 or more
            // target items, result becomes the target's fifth name.
            if (target == null || index < 0 || index >= target.Count)
            {
                result = name;
                return false;
            }
            result = target.get_NameOfIndex(index);
            return true;
        }

        /// <summary>
        /// One list set per language. ConvertLanguageOfValueListName relies on their items lining
        /// up by position.
        /// </summary>
        private static ValueLists valueLists = new ValueLists();
        private static ValueLists valueListsCN = new ValueLists();
        private static ValueLists valueListsEN = new ValueLists();

        public static ValleLia.Tools.SystemColors SystemColors { get; } = new ValleLia.Tools.SystemColors();
        /// <summary>The named views of the viewport bar and the shading form.</summary>
        public static ValleLia.Tools.ViewSettings ViewSettings { get; } = new ValleLia.Tools.ViewSettings();
        /// <summary>
        /// The table that ColorSettings uses for shading, and for the screen when the black
        /// background is off.
        /// </summary>
        public static Colors Colors { get; } = new Colors();
        public static Widths Widths { get; } = new Widths();
        public static Patterns Patterns { get; } = new Patterns();
        public static TilePatterns TilePatterns { get; } = new TilePatterns();
        public static HatchStyles HatchStyles { get; } = new HatchStyles();
        public static RGBColorNames RGBColorNames { get; } = new RGBColorNames();
        public static AggregateFiles AggregateFiles { get; } = new AggregateFiles();
        public static UserInfo UserInfo { get; } = new UserInfo();
        /// <summary>
        /// Returns the same UserInfo instance as the property.
        /// </summary>
        public static UserInfo GetUserInfo() { return UserInfo; }
        public static ValleLia.Tools.Cursors Cursors { get; } = new ValleLia.Tools.Cursors();
        public static CalculationTables CalculationTables
        {
            get
            {
                // Created on the first read and kept for later reads. The program's Files folder
                // is passed as both the first and the third argument, and the local data files
                // folder as the second.
                if (calculationTables == null)
                {
                    calculationTables = new CalculationTables(Directories.Files, Directories.LocalDataFiles, Directories.Files);
                }
                return calculationTables;
            }
        }
        private static CalculationTables calculationTables;

        /// <summary>Set by the database part, which implements the protected classes.</summary>
        public static ProtectedClassManager ProtectedClassManager { get { return protectedClassManager; } set { protectedClassManager = value; } }
        /// <summary>
        /// Readers get null until the setter has run.
        /// </summary>
        private static ProtectedClassManager protectedClassManager;

        /// <summary>
        /// Each read fetches the current field of LocalSettingsData, so a replacement there shows
        /// at once.
        /// </summary>
        public static FablicateDBSettings BendDBSettings { get { return LocalSettingsData.bendDBSettings; } }
        public static FablicateDBSettings BurringDBSettings { get { return LocalSettingsData.burringDBSettings; } }
        public static FablicateDBSettings FlareDBSettings { get { return LocalSettingsData.flareDBSettings; } }
        public static FablicateDBSettings GroovingDBSettings { get { return LocalSettingsData.groovingDBSettings; } }
        public static FablicateDBSettings ClincherDBSettings { get { return LocalSettingsData.clincherDBSettings; } }
        public static FablicateDBSettings ExpansionDBSettings { get { return LocalSettingsData.expansionDBSettings; } }
        public static ValleLia.Tools.WeldDBSettings WeldDBSettings { get { return LocalSettingsData.weldDBSettings; } }

        /// <summary>The display name of a name the program uses inside, from Files\Names.xml; the name itself when it has none.</summary>
        public static string get_Names(string name)
        {
            // Names.xml is loaded on the first call only; later calls reuse the same provider.
            if (names == null)
            {
                names = LoadFile(Directories.Files + "Names.xml");
            }
            string text = names.get_String(name);
            // Null or empty text falls back to the name itself, so get_Names("X") with no entry
            // returns "X".
            return string.IsNullOrEmpty(text) ? name : text;
        }
        /// <summary>
        /// Another name for get_Names, with the same result.
        /// </summary>
        public static string Names(string name) { return get_Names(name); }
        private static SettingsProvider names;

        /// <summary>The pen colours by number, as colours to draw with.</summary>
        public class CustomColorTable
        {
            /// <summary>
            /// Each CustomColorTable owns a Colors of its own, a separate object from
            /// Application.Colors.
            /// </summary>
            private readonly Colors colors = new Colors();

            public Color this[int index] { get { return get_Color(index); } }
            public bool IsEnableIndex(int index) { return colors.IsEnableIndex(index); }
            /// <summary>
            /// An index that Colors does not report as enabled gives Color.Empty without reaching
            /// the indexer.
            /// </summary>
            public Color get_Color(int index) { return colors.IsEnableIndex(index) ? colors[index].Color : Color.Empty; }
            /// <summary>The pen colour number nearest the colour.</summary>
            public short GetPenColor(Color color) { return (short)colors.NearIndexOf(color.R, color.G, color.B); }
        }

        public static CustomColorTable CustomColors { get; } = new CustomColorTable();

        /// <summary>The shortcut keys in force, as the local settings set them.</summary>
        public static ShortcutKeys ShortcutKeys { get { return LocalSettingsData.shortcutKeys; } }

        /// <summary>
        /// Null when no main form has been set.
        /// </summary>
        public static IMainFormShortcutBar ShortcutBar { get { return mainForm != null ? mainForm.ShortcutBar : null; } }

        /// <summary>The default layer name for a key, as read from the layer names file.</summary>
        public static string get_DefaultLayerNames(string key) { return defaultLayerNames.get_String(key); }

        /// <summary>
        /// Opens the local settings dialog at a page: the dialog opens at the page that Parameters
        /// names for its selected tab.
        /// </summary>
        public static void ShowOptionSettingsDialog(string category, string page)
        {
            // The tab comes from temporaryParameters, 0 when unset, while the three page values go
            // to parameters under keys numbered by that tab. With tab 2 the keys are
            // LocalSettingsDialog.2.Category, LocalSettingsDialog.2.SubCategory and
            // LocalSettingsDialog.2.Page.
            int tab = temporaryParameters.GetInt32("LocalSettingsDialog.SelectedTab", 0);
            parameters.SetValue("LocalSettingsDialog." + tab + ".Category", category);
            // Stores an empty sub-category for this tab, so one stored earlier is not kept next to
            // the new category.
            parameters.SetValue("LocalSettingsDialog." + tab + ".SubCategory", string.Empty);
            parameters.SetValue("LocalSettingsDialog." + tab + ".Page", page);
            // All three values are written before the command runs. Without a main form they are
            // still stored, but no dialog opens.
            if (mainForm != null)
            {
                mainForm.OnCommand("Main.LocalSettings");
            }
        }

        public static bool OpenHyperLink(string path)
        {
            // With a main form, the link is handed to it and its answer is returned; Process.Start
            // is used only when there is no main form.
            if (mainForm != null)
            {
                return mainForm.OpenHyperLink(path);
            }
            try
            {
                Process.Start(path);
                return true;
            }
            catch (Exception)
            {
                // Any exception from Process.Start, such as for a missing file, yields false
                // instead of propagating.
                return false;
            }
        }
    }
}
