/*
 * Exposes the program's shared settings, lookup tables, command infos and spot parts trees as
 * static properties of the partial Application class. Simple properties return a backing field, or
 * a member of LocalSettingsData. Others load their object from an XML, CSV or text file on first
 * read and cache it in a static field. Parameters and TemporaryParameters switch to their own
 * cached providers while Script.Start is true, and CommandInfos switches on electricMode. Spot
 * parts trees, and the item lists built from them, load under per-field locks with double-checked
 * tests; the Reset methods clear those caches and rebuild by reading the getters again.
 */
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// Read through LocalSettingsData rather than a field of this class, like the pipe insert,
        /// cut length, weight and other settings further down, so the caller gets whatever
        /// LocalSettingsData holds at the moment of the call.
        /// </summary>
        public static ContextMenuInfos ContextMenuInfos { get { return LocalSettingsData.contextMenuInfos; } }

        /// <summary>
        /// The provider is chosen by Script.Start on every read, so one caller can get different
        /// objects before and after a script starts. Script mode gets its own provider, loaded from
        /// Parameters.xml with the device DPI, and the three SetValue calls below change only that
        /// copy, not the normal parameters field.
        /// </summary>
        public static SettingsProvider Parameters
        {
            get
            {
                if (Script.Start)
                {
                    // The script copy is built on the first read in script mode and reused
                    // afterwards. Later reads get it with every value written to it since,
                    // including the forced alignments, and it is not reloaded if Script.Start goes
                    // false and then true again.
                    if (parametersForScript == null)
                    {
                        parametersForScript = new SettingsProvider(DpiHelper.DeviceDpi);
                        string path = Directories.DefaultLocalDataFiles + "Parameters.xml";
                        parametersForScript.Load(path);

                        //スクリプトで実行する場合、中央レイアウトを設定する
                        parametersForScript.SetValue("CmdPanel.General.SteelCreatePanel.HType.Alignment", "Center");
                        parametersForScript.SetValue("CmdPanel.General.SteelCreatePanel.LType.Alignment", "Center");
                        parametersForScript.SetValue("CmdPanel.General.SteelCreatePanel.CType.Alignment", "Center");
                    }
                    return parametersForScript;
                }
                else
                {
                    // Outside script mode the normal provider field is returned as it is; this
                    // getter never creates or loads it.
                    return parameters;
                }
            }
        }

        /// <summary>
        /// Works like Parameters, but the script provider starts empty: no file is loaded into it,
        /// so script code sees only values written to it after it was created.
        /// </summary>
        public static SettingsProvider TemporaryParameters
        {
            get
            {
                if (Script.Start)
                {
                    if (temporaryParametersForScript == null)
                    {
                        temporaryParametersForScript = new SettingsProvider(DpiHelper.DeviceDpi);
                    }
                    return temporaryParametersForScript;
                }
                else
                {
                    return temporaryParameters;
                }
            }
        }

        public static IfcEntityInfosDic IfcEntityInfosDic { get { return ifcEntityInfosDic; } }

        public static UBoltSizeTable UBoltSizeTable { get { return uBoltSizeTable; } }

        public static PartAttributeJudgeTable PartAttributeJudgeTable { get { return partAttributeJudgeTable; } }

        /// <summary>
        /// electricMode picks one of the two command sets on each read. Callers that need a
        /// particular set whatever the mode use NormalCommandInfos or ElectricCommandInfos below.
        /// </summary>
        public static CommandInfos CommandInfos
        {
            get
            {
                CommandInfos commandInfos;
                if (electricMode)
                {
                    commandInfos = electricCommandInfos;
                }
                else
                {
                    commandInfos = Application.commandInfos;
                }
                return commandInfos;
            }
        }

        public static CommandInfos NormalCommandInfos { get { return commandInfos; } }

        public static CommandInfos ElectricCommandInfos { get { return electricCommandInfos; } }



        public static ToolTipInfos ToolTipInfos { get { return toolTipInfos; } }



        public static EntityInfos EntityInfos { get { return entityInfos; } }



        public static PurposeList PurposeList { get { return purposeList; } }

        /// <summary>
        /// Loaded from BeBridge.xml under Directories.Files on the first read, then cached. No lock
        /// is taken here, unlike in the spot parts getters further down; several getters below
        /// follow the same unlocked lazy pattern.
        /// </summary>
        public static CEQPurposeList CEQPurposeList 
        { 
            get 
            {
                if (ceqPurposeList == null)
                {
                    ceqPurposeList = new CEQPurposeList();
                    string path = Directories.Files + "BeBridge.xml";
                    ceqPurposeList.Load(path);
                }
                return ceqPurposeList; 
            }
        }



        public static PropertyInfos PropertyInfos { get { return propertyInfos; } }



        public static PropertyPartsOrder PropertyPartsOrder { get { return propertyPartsOrder; } }



        public static ShadingSettings ShadingSettings { get { return shadingSettings; } }

        public static HiddenLineSettings HiddenLineSettings { get { return hiddenLineSettings; } }

        public static AutoHiddenLineSettings AroundViewAutoHiddenLineSettings { get { return aroundViewAutoHiddenLineSettings; } }

        public static InterferenceSettings InterferenceSettings { get { return interferenceSettings; } }

        public static PartsSearchSettings PartsSearchSettings { get { return partsSearchSettings; } }



        public static SleeveSettings SleeveSettings { get { return sleeveSettings; } }



        public static PipeInsertLengthSettings PipeInsertLengthSettings { get { return LocalSettingsData.pipeInsertLengthSettings; } }

        public static CutLengthSettings CutLengthSettings { get { return LocalSettingsData.cutLengthSettings; } }

        public static WeightSettings WeightSettings { get { return LocalSettingsData.weightSettings; } }

        public static SupportIntervalSettings SupportIntervalSettings { get { return LocalSettingsData.supportIntervalSettings; } }

        public static DestinationSettings DestinationSettings { get { return LocalSettingsData.destinationSettings; } }

        public static SupportSelectionTable SupportSelectionTable { get { return LocalSettingsData.supportSelectionTable; } }

        /// <summary>
        /// Returns the MemoryStream object that LocalSettingsData holds. Every caller gets that
        /// same stream, so reading it moves the position the next reader starts from.
        /// </summary>
        public static MemoryStream SupportSelectionTableStream { get { return LocalSettingsData.supportSelectionTableStream; } }
        
        public static RouteInformationLocalSettings RouteInformationSettings { get { return LocalSettingsData.routeInformationSettings; } }

        public static FilenameFormatSetting FilenameFormatSetting { get { return LocalSettingsData.filenameFormatSetting; } }
        /// <summary>
        /// Backed by a field of this class, not by LocalSettingsData as FilenameFormatSetting just
        /// above is.
        /// </summary>
        public static TextFormatSettings TextFormatSettings { get { return textFormatSetting; } }

        public static MeasureStyleSettings MeasureStyleSettings { get { return measureStyleSettings; } }



        /// <summary>
        /// Builds the file path inside the per-user local application data folder and creates that
        /// folder when it is missing, so InternetInfos gets a path whose directory exists. The
        /// folder check runs only on the first read; after that the cached object is returned
        /// without touching the disk.
        /// </summary>
        public static InternetInfos InternetInfos
        {
            get
            {
                if (internetInfos == null)
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TALDEVIA Systems\\Rebro UpdateData";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // path has no trailing separator, so this part starts with a backslash to make
                    // plain concatenation give a valid full path.
                    string path2 = @"\InternetInfos.txt";
                    internetInfos = new InternetInfos(path + path2);
                }
                return internetInfos;
            }
        }

        /// <summary>
        /// NotifyUpdateInfo is given an UpdateInfo path under the common data folder, and
        /// LoadSetting runs before the object is cached, so the first caller already sees loaded
        /// settings.
        /// </summary>
        public static NotifyUpdateInfo NotifyUpdateInfo
        {
            get
            {
                if (notifyUpdateInfo == null)
                {
                    var path = Path.Combine(Directories.RebroCommonData, "UpdateInfo");
                    notifyUpdateInfo = new NotifyUpdateInfo(path);
                    notifyUpdateInfo.LoadSetting();
                }
                return notifyUpdateInfo;
            }
        }

        /// <summary>
        /// The layer defaults file path and defaultLayerNames both go to the constructor; no
        /// separate Load call is made here, unlike in most lazy getters of this class.
        /// </summary>
        public static LayersInitialInfo LayersInitialInfo
        {
            get
            {
                if (layersInitialInfo == null)
                {
                    string path = Directories.Files + "LayerInitialInfo.xml";
                    layersInitialInfo = new LayersInitialInfo(path, defaultLayerNames);
                }
                return layersInitialInfo;
            }
        }

        /// <summary>
        /// A plain SettingsProvider filled from SpotPartsInitialtLayerNames.xml. It is created
        /// without the DPI argument that the Parameters providers receive.
        /// </summary>
        public static SettingsProvider LayersInitialInfoForSpotParts
        {
            get
            {
                if (layersInitialInfoForSpotParts == null)
                {
                    string path = Directories.Files + "SpotPartsInitialtLayerNames.xml";
                    layersInitialInfoForSpotParts = new SettingsProvider();
                    layersInitialInfoForSpotParts.Load(path);
                }
                return layersInitialInfoForSpotParts;
            }
        }



        public static SteelSizeTable SteelSizeTable { get { return steelSizeTable; } }

        public static LightGaugeSteelSizeTable LightGaugeSteelSizeTable { get { return lightGaugeSteelSizeTable; } }



        public static OSnapSettings OSnapSettings { get { return oSnapSettings; } }

        public static EntityTypeOpacitySetting EntityTypeOpacitySetting { get { return entityTypeOpacitySetting; } }



        /// <summary>
        /// Same WeightSettings type as the WeightSettings property above, but a separate field of
        /// this class rather than the LocalSettingsData instance.
        /// </summary>
        public static WeightSettings CustomSizeDefaultWeightSettings { get { return customSizeDefaultWeightSettings; } }



        public static SleeveOuterDiameterSettings SleeveOuterDiameterSettings { get { return sleeveOuterDiameterSettings; } }



        public static SpotPartsTreeLanguagePack SpotPartsTreeLanguagePack { get { return spotPartsTreeLanguagePack; } }



        public static DebugFlags DebugFlags { get { return debugFlags; } }
        /// <summary>
        /// Three separate size table fields, each exposed unchanged through its own property.
        /// </summary>
        public static SizeTable SizeTable { get { return sizeTable; } }
        public static SizeTable SizeTableM { get { return sizeTableM; } }
        public static SizeTable SizeTableM2 { get { return sizeTableM2; } }



        public static RouteInfomationFormats RouteInfomationFormats { get { return routeInfomationFormats; } }

        /// <summary>
        /// Backing field for StemTable; null until the first read, and nothing here clears it
        /// again.
        /// </summary>
        private static StemTable stemTable;

        /// <summary>
        /// LoadCSV receives the Files directory itself, not a file path. The table is loaded once
        /// and cached.
        /// </summary>
        public static StemTable StemTable
        {
            get
            {
                if (stemTable == null)
                {
                    stemTable = new StemTable();
                    stemTable.LoadCSV(Directories.Files);
                }
                return stemTable;
            }
        }

        /// <summary>
        /// The only property here with a setter; the main form is assigned from outside and stored
        /// in mainForm.
        /// </summary>
        public static MainForm MainForm { get { return mainForm; } set { mainForm = value; } }
        public static FormManager FormManager { get { return formManager; } }



        public static SharingSettings SharingSettings { get { return sharingSettings; } }



        /// <summary>
        /// Backing field for DesignSymbolConvertTable; null until the first read.
        /// </summary>
        private static DesignSymbolConvertTable designSymbolConvertTable;

        /// <summary>
        /// This table is read from Parts.ProgramFiles, not Directories.Files like most other tables
        /// in this class.
        /// </summary>
        public static DesignSymbolConvertTable DesignSymbolConvertTable
        {
            get
            {
                if (designSymbolConvertTable == null)
                {
                    designSymbolConvertTable = new DesignSymbolConvertTable();
                    string path = Directories.Parts.ProgramFiles + "SystemDesignSymbolConvertTable.xml";
                    designSymbolConvertTable.Load(path);
                }
                return designSymbolConvertTable;
            }
        }

        public static SpotPartsComboBoxValue SpotPartsComboBoxValue
        {
            get
            {
                if (spotPartsComboBoxValue == null)
                {
                    spotPartsComboBoxValue = new SpotPartsComboBoxValue();
                    string path = Directories.Files + "SpotPartsComboBoxValue.xml";
                    spotPartsComboBoxValue.Load(path);
                }
                return spotPartsComboBoxValue;
            }
        }

        #region スポット部材ツリー

        /// <summary>
        /// Always JP; no setting or language pack is consulted.
        /// </summary>
        public static SpotPartsTreeLanguage SpotPartsTreeDefaultLanguage
        {
            get
            {
                return SpotPartsTreeLanguage.JP;
            }
        }

        /// <summary>
        /// Maps a language to its cached system tree getter. Any value other than JP, CN or EN
        /// falls back to the JP tree.
        /// </summary>
        public static SpotPartsTree get_SpotPartsTreeSystem(SpotPartsTreeLanguage language)
        {
            switch (language)
            {
                case SpotPartsTreeLanguage.JP:
                    return SpotPartsTreeSystem_JP;

                case SpotPartsTreeLanguage.CN:
                    return SpotPartsTreeSystem_CN;

                case SpotPartsTreeLanguage.EN:
                    return SpotPartsTreeSystem_EN;

                default:
                    return SpotPartsTreeSystem_JP;
            }
        }

        /// <summary>
        /// Always the JP tree, whatever language is selected elsewhere.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeSystem
        {
            get
            {
                return SpotPartsTreeSystem_JP;
            }
        }

        public static SpotPartsTree SpotPartsTreeSystem_JP
        {
            get
            {
                if (spotPartsTreeSystem_JP != null)
                {
                    return spotPartsTreeSystem_JP;
                }
                // Double-checked lazy load: the unlocked null test above lets later callers skip
                // the lock, and this second test stops two threads that both saw null from loading
                // the tree twice. The field is assigned only after loading finishes, so an unlocked
                // reader never sees a tree that is still filling.
                spotPartsTreeSystem_JP_SyncLocker.Lock();
                if (spotPartsTreeSystem_JP == null)
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    // The language pack supplies the extra JP files, and the system
                    // SpotPartsTree.xml is inserted at index 0 so it loads first and the pack
                    // files load on top of it into the same tree. The CN and EN getters below load
                    // only their pack files, without this base file.
                    List<string> paths = spotPartsTreeLanguagePack.GetSpotPartsTreeFilePathList(SpotPartsTreeLanguage.JP);
                    paths.Insert(0, Directories.Parts.ProgramFiles + "SpotPartsTree.xml");
                    foreach (string path in paths)
                    {
                        tree.Load(path);
                    }
                    // The barrier stops the writes made while loading from being reordered after
                    // the field store, so a reader on the unlocked path above that sees a non-null
                    // field also sees the loaded contents.
                    Thread.MemoryBarrier();
                    spotPartsTreeSystem_JP = tree;
                }
                spotPartsTreeSystem_JP_SyncLocker.Unlock();
                return spotPartsTreeSystem_JP;
            }
        }

        /// <summary>
        /// Same double-checked pattern as the JP tree, with its own lock object, so loading CN does
        /// not wait on a JP or EN load in progress.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeSystem_CN
        {
            get
            {
                if (spotPartsTreeSystem_CN != null)
                {
                    return spotPartsTreeSystem_CN;
                }
                spotPartsTreeSystem_CN_SyncLocker.Lock();
                if (spotPartsTreeSystem_CN == null)
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    // Only the language pack files are loaded. If the list is empty, the tree is
                    // cached just as it was constructed.
                    foreach (string path in spotPartsTreeLanguagePack.GetSpotPartsTreeFilePathList(SpotPartsTreeLanguage.CN))
                    {
                        tree.Load(path);
                    }
                    Thread.MemoryBarrier();
                    spotPartsTreeSystem_CN = tree;
                }
                spotPartsTreeSystem_CN_SyncLocker.Unlock();
                return spotPartsTreeSystem_CN;
            }
        }

        /// <summary>
        /// EN counterpart of the CN getter, with its own field and lock.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeSystem_EN
        {
            get
            {
                if (spotPartsTreeSystem_EN != null)
                {
                    return spotPartsTreeSystem_EN;
                }
                spotPartsTreeSystem_EN_SyncLocker.Lock();
                if (spotPartsTreeSystem_EN == null)
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    foreach (string path in spotPartsTreeLanguagePack.GetSpotPartsTreeFilePathList(SpotPartsTreeLanguage.EN))
                    {
                        tree.Load(path);
                    }
                    Thread.MemoryBarrier();
                    spotPartsTreeSystem_EN = tree;
                }
                spotPartsTreeSystem_EN_SyncLocker.Unlock();
                return spotPartsTreeSystem_EN;
            }
        }

        /// <summary>
        /// Loads one file, SpotPartsTreeUser.xml, from Parts.Common. The result of Load is not
        /// checked, so whatever Load leaves in the tree is cached, and later reads do not retry
        /// until ResetSpotPartsUserLocal clears the field.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeUserLocal
        {
            get
            {
                if (spotPartsTreeUserLocal != null)
                {
                    return spotPartsTreeUserLocal;
                }
                spotPartsTreeUserLocal_SyncLocker.Lock();
                if (spotPartsTreeUserLocal == null)
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    tree.Load(Directories.Parts.Common + "SpotPartsTreeUser.xml");
                    Thread.MemoryBarrier();
                    spotPartsTreeUserLocal = tree;
                }
                spotPartsTreeUserLocal_SyncLocker.Unlock();
                return spotPartsTreeUserLocal;
            }
        }
        /// <summary>
        /// Maker counterpart of the user tree, reading SpotPartsTreeMaker.xml from Parts.Common,
        /// with the same unchecked Load.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeMakerLocal
        {
            get
            {
                if (spotPartsTreeMakerLocal != null)
                {
                    return spotPartsTreeMakerLocal;
                }
                spotPartsTreeMakerLocal_SyncLocker.Lock();
                if (spotPartsTreeMakerLocal == null)
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    tree.Load(Directories.Parts.Common + "SpotPartsTreeMaker.xml");
                    Thread.MemoryBarrier();
                    spotPartsTreeMakerLocal = tree;
                }
                spotPartsTreeMakerLocal_SyncLocker.Unlock();
                return spotPartsTreeMakerLocal;
            }
        }
        /// <summary>
        /// The shared tree is loaded only when ReadStartParts returns true, and ReadEndParts
        /// follows the load. When ReadStartParts returns false the field stays null, this getter
        /// returns null, and the next read tries again.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeUserSharing
        {
            get
            {
                if (spotPartsTreeUserSharing != null)
                {
                    return spotPartsTreeUserSharing;
                }
                spotPartsTreeUserSharing_SyncLocker.Lock();
                // Because && short-circuits, ReadStartParts is called only when the field is still
                // null under the lock. A thread that finds the tree already loaded never starts a
                // read, which keeps each ReadStartParts matched by the ReadEndParts inside the
                // block.
                if (spotPartsTreeUserSharing == null && sharingSettings.ReadStartParts())
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    tree.Load(sharingSettings.FullPathParts + "SpotPartsTreeUser.xml");
                    sharingSettings.ReadEndParts();
                    Thread.MemoryBarrier();
                    spotPartsTreeUserSharing = tree;
                }
                spotPartsTreeUserSharing_SyncLocker.Unlock();
                return spotPartsTreeUserSharing;
            }
        }

        /// <summary>
        /// Gated by ReadStartParts and ReadEndParts like the user shared tree, with a fallback for
        /// the maker file.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeMakerSharing
        {
            get
            {
                if (spotPartsTreeMakerSharing != null)
                {
                    return spotPartsTreeMakerSharing;
                }
                spotPartsTreeMakerSharing_SyncLocker.Lock();
                if (spotPartsTreeMakerSharing == null && sharingSettings.ReadStartParts())
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    //SpotPartsTreeMaker.xmlが存在しない場合は、規定値ファイルを参照する
                    if (File.Exists(sharingSettings.FullPathParts + "SpotPartsTreeMaker.xml"))
                    {
                        tree.Load(sharingSettings.FullPathParts + "SpotPartsTreeMaker.xml");
                    }
                    else
                    {
                        // When the shared folder has no maker file, the default from
                        // Parts.ProgramDefault is loaded instead, and it is still cached as the
                        // shared maker tree. A maker file added to the shared folder afterwards is
                        // seen only after ResetSpotPartsMakerSharing.
                        tree.Load(Directories.Parts.ProgramDefault + "SpotPartsTreeMaker.xml");
                    }
                    sharingSettings.ReadEndParts();
                    Thread.MemoryBarrier();
                    spotPartsTreeMakerSharing = tree;
                }
                spotPartsTreeMakerSharing_SyncLocker.Unlock();
                return spotPartsTreeMakerSharing;
            }
        }

        /// <summary>
        /// Local design symbol tree, read from SpotPartsTreeUserDesignSymbol.xml in Parts.Common.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeUserDesignSymbolLocal
        {
            get
            {
                if (spotPartsTreeUserDesignSymbolLocal != null)
                {
                    return spotPartsTreeUserDesignSymbolLocal;
                }
                spotPartsTreeUserDesignSymbolLocal_SyncLocker.Lock();
                if (spotPartsTreeUserDesignSymbolLocal == null)
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    // When Load returns false, the tree gets one child folder with a fixed name,
                    // so callers find that folder instead of an empty tree. The folder exists only
                    // in memory; nothing here writes it back to the file.
                    if (!tree.Load(Directories.Parts.Common + "SpotPartsTreeUserDesignSymbol.xml"))
                    {
                        SpotPartsTree folder = new SpotPartsTree();
                        folder.Name = "単線記号[部材]";
                        tree.Add(folder);
                    }
                    Thread.MemoryBarrier();
                    spotPartsTreeUserDesignSymbolLocal = tree;
                }
                spotPartsTreeUserDesignSymbolLocal_SyncLocker.Unlock();
                return spotPartsTreeUserDesignSymbolLocal;
            }
        }

        /// <summary>
        /// Combines the ReadStartParts gating of the shared trees with the fallback folder of the
        /// local design symbol tree.
        /// </summary>
        public static SpotPartsTree SpotPartsTreeUserDesignSymbolSharing
        {
            get
            {
                if (spotPartsTreeUserDesignSymbolSharing != null)
                {
                    return spotPartsTreeUserDesignSymbolSharing;
                }
                spotPartsTreeUserDesignSymbolSharing_SyncLocker.Lock();
                if (spotPartsTreeUserDesignSymbolSharing == null && sharingSettings.ReadStartParts())
                {
                    SpotPartsTree tree = new SpotPartsTree();
                    if (!tree.Load(sharingSettings.FullPathParts + "SpotPartsTreeUserDesignSymbol.xml"))
                    {
                        SpotPartsTree folder = new SpotPartsTree();
                        folder.Name = "単線記号[部材]";
                        tree.Add(folder);
                    }
                    sharingSettings.ReadEndParts();
                    Thread.MemoryBarrier();
                    spotPartsTreeUserDesignSymbolSharing = tree;
                }
                spotPartsTreeUserDesignSymbolSharing_SyncLocker.Unlock();
                return spotPartsTreeUserDesignSymbolSharing;
            }
        }

        #endregion スポット部材ツリー

        #region スポット部材ツリー項目

        /// <summary>
        /// Same mapping as get_SpotPartsTreeSystem: JP, CN and EN get their own item lists, and any
        /// other value falls back to JP.
        /// </summary>
        public static SpotPartsTreeItems get_SpotPartsTreeItemsSystem(SpotPartsTreeLanguage language)
        {
            switch (language)
            {
                case SpotPartsTreeLanguage.JP:
                    return SpotPartsTreeItemsSystem_JP;

                case SpotPartsTreeLanguage.CN:
                    return SpotPartsTreeItemsSystem_CN;

                case SpotPartsTreeLanguage.EN:
                    return SpotPartsTreeItemsSystem_EN;

                default:
                    return SpotPartsTreeItemsSystem_JP;
            }
        }

        /// <summary>
        /// Always the JP item list, matching SpotPartsTreeSystem.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsSystem
        {
            get
            {
                return SpotPartsTreeItemsSystem_JP;
            }
        }

        /// <summary>
        /// Item lists are derived from the matching tree: SetItems receives the tree getter's
        /// result, which loads the tree first if needed. The items lock is held while the tree
        /// getter takes the tree lock, so these getters always take the items lock before the tree
        /// lock.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsSystem_JP
        {
            get
            {
                if (spotPartsTreeItemsSystem_JP != null)
                {
                    return spotPartsTreeItemsSystem_JP;
                }
                spotPartsTreeItemsSystem_JP_SyncLocker.Lock();
                if (spotPartsTreeItemsSystem_JP == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    // The items are cached apart from the tree. If only the tree field were
                    // cleared, these items would keep describing the old tree, which is why the
                    // Reset methods below clear both.
                    items.SetItems(SpotPartsTreeSystem_JP);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsSystem_JP = items;
                }
                spotPartsTreeItemsSystem_JP_SyncLocker.Unlock();
                return spotPartsTreeItemsSystem_JP;
            }
        }

        /// <summary>
        /// CN items, built from SpotPartsTreeSystem_CN under their own lock.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsSystem_CN
        {
            get
            {
                if (spotPartsTreeItemsSystem_CN != null)
                {
                    return spotPartsTreeItemsSystem_CN;
                }
                spotPartsTreeItemsSystem_CN_SyncLocker.Lock();
                if (spotPartsTreeItemsSystem_CN == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeSystem_CN);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsSystem_CN = items;
                }
                spotPartsTreeItemsSystem_CN_SyncLocker.Unlock();
                return spotPartsTreeItemsSystem_CN;
            }
        }

        /// <summary>
        /// EN items, built from SpotPartsTreeSystem_EN under their own lock.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsSystem_EN
        {
            get
            {
                if (spotPartsTreeItemsSystem_EN != null)
                {
                    return spotPartsTreeItemsSystem_EN;
                }
                spotPartsTreeItemsSystem_EN_SyncLocker.Lock();
                if (spotPartsTreeItemsSystem_EN == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeSystem_EN);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsSystem_EN = items;
                }
                spotPartsTreeItemsSystem_EN_SyncLocker.Unlock();
                return spotPartsTreeItemsSystem_EN;
            }
        }

        /// <summary>
        /// User local items, built from SpotPartsTreeUserLocal.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsUserLocal
        {
            get
            {
                if (spotPartsTreeItemsUserLocal != null)
                {
                    return spotPartsTreeItemsUserLocal;
                }
                spotPartsTreeItemsUserLocal_SyncLocker.Lock();
                if (spotPartsTreeItemsUserLocal == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeUserLocal);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsUserLocal = items;
                }
                spotPartsTreeItemsUserLocal_SyncLocker.Unlock();
                return spotPartsTreeItemsUserLocal;
            }
        }

        /// <summary>
        /// Maker local items, built from SpotPartsTreeMakerLocal.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsMakerLocal
        {
            get
            {
                if (spotPartsTreeItemsMakerLocal != null)
                {
                    return spotPartsTreeItemsMakerLocal;
                }
                spotPartsTreeItemsMakerLocal_SyncLocker.Lock();
                if (spotPartsTreeItemsMakerLocal == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeMakerLocal);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsMakerLocal = items;
                }
                spotPartsTreeItemsMakerLocal_SyncLocker.Unlock();
                return spotPartsTreeItemsMakerLocal;
            }
        }

        /// <summary>
        /// When ReadStartParts fails, SpotPartsTreeUserSharing returns null, SetItems receives that
        /// null, and the resulting items object is cached anyway. These items are then rebuilt only
        /// after the items field is cleared, not when the tree itself loads later.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsUserSharing
        {
            get
            {
                if (spotPartsTreeItemsUserSharing != null)
                {
                    return spotPartsTreeItemsUserSharing;
                }
                spotPartsTreeItemsUserSharing_SyncLocker.Lock();
                if (spotPartsTreeItemsUserSharing == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeUserSharing);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsUserSharing = items;
                }
                spotPartsTreeItemsUserSharing_SyncLocker.Unlock();
                return spotPartsTreeItemsUserSharing;
            }
        }

        /// <summary>
        /// Maker shared items. The shared tree getter may return null here in the same way as for
        /// the user shared items.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsMakerSharing
        {
            get
            {
                if (spotPartsTreeItemsMakerSharing != null)
                {
                    return spotPartsTreeItemsMakerSharing;
                }
                spotPartsTreeItemsMakerSharing_SyncLocker.Lock();
                if (spotPartsTreeItemsMakerSharing == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeMakerSharing);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsMakerSharing = items;
                }
                spotPartsTreeItemsMakerSharing_SyncLocker.Unlock();
                return spotPartsTreeItemsMakerSharing;
            }
        }

        /// <summary>
        /// Local design symbol items. The tree they come from always has at least the fallback
        /// folder when its file could not be loaded.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsUserDesignSymbolLocal
        {
            get
            {
                if (spotPartsTreeItemsUserDesignSymbolLocal != null)
                {
                    return spotPartsTreeItemsUserDesignSymbolLocal;
                }
                spotPartsTreeItemsUserDesignSymbolLocal_SyncLocker.Lock();
                if (spotPartsTreeItemsUserDesignSymbolLocal == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeUserDesignSymbolLocal);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsUserDesignSymbolLocal = items;
                }
                spotPartsTreeItemsUserDesignSymbolLocal_SyncLocker.Unlock();
                return spotPartsTreeItemsUserDesignSymbolLocal;
            }
        }

        /// <summary>
        /// Shared design symbol items. Like the other shared items, they are built and cached even
        /// when the shared tree getter returns null.
        /// </summary>
        public static SpotPartsTreeItems SpotPartsTreeItemsUserDesignSymbolSharing
        {
            get
            {
                if (spotPartsTreeItemsUserDesignSymbolSharing != null)
                {
                    return spotPartsTreeItemsUserDesignSymbolSharing;
                }
                spotPartsTreeItemsUserDesignSymbolSharing_SyncLocker.Lock();
                if (spotPartsTreeItemsUserDesignSymbolSharing == null)
                {
                    SpotPartsTreeItems items = new SpotPartsTreeItems();
                    items.SetItems(SpotPartsTreeUserDesignSymbolSharing);
                    Thread.MemoryBarrier();
                    spotPartsTreeItemsUserDesignSymbolSharing = items;
                }
                spotPartsTreeItemsUserDesignSymbolSharing_SyncLocker.Unlock();
                return spotPartsTreeItemsUserDesignSymbolSharing;
            }
        }

        #endregion スポット部材ツリー項目

        /// <summary>
        /// Clears the trees and items for all three languages, then reads
        /// SpotPartsTreeItemsSystem_JP, which reloads the JP tree and rebuilds its items at once;
        /// CN and EN stay null until their next read. The local variable is never used, since the
        /// read is made only for this reload. The fields are cleared without taking their locks.
        /// </summary>
        public static void ResetSpotPartsSystem()
        {
            spotPartsTreeSystem_JP = null;
            spotPartsTreeSystem_CN = null;
            spotPartsTreeSystem_EN = null;
            spotPartsTreeItemsSystem_JP = null;
            spotPartsTreeItemsSystem_CN = null;
            spotPartsTreeItemsSystem_EN = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsSystem_JP;
        }

        /// <summary>
        /// Each single reset clears one tree and its items and reloads both through the items
        /// getter. The items must be cleared as well, because they are cached separately and would
        /// otherwise keep describing the old tree.
        /// </summary>
        public static void ResetSpotPartsUserLocal()
        {
            spotPartsTreeUserLocal = null;
            spotPartsTreeItemsUserLocal = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsUserLocal;
        }

        /// <summary>
        /// Maker local reset, following the same clear-then-reload order as the user local reset.
        /// </summary>
        public static void ResetSpotPartsMakerLocal()
        {
            spotPartsTreeMakerLocal = null;
            spotPartsTreeItemsMakerLocal = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsMakerLocal;
        }

        /// <summary>
        /// The reload calls ReadStartParts again; if it returns false, the tree stays null and the
        /// rebuilt items are made from that null.
        /// </summary>
        public static void ResetSpotPartsUserSharing()
        {
            spotPartsTreeUserSharing = null;
            spotPartsTreeItemsUserSharing = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsUserSharing;
        }

        /// <summary>
        /// Clears and reloads the maker shared tree, which may again come from the
        /// Parts.ProgramDefault fallback file.
        /// </summary>
        public static void ResetSpotPartsMakerSharing()
        {
            spotPartsTreeMakerSharing = null;
            spotPartsTreeItemsMakerSharing = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsMakerSharing;
        }

        /// <summary>
        /// Reloading the local design symbol tree can bring back the fallback folder if its file
        /// still cannot be loaded.
        /// </summary>
        public static void ResetSpotPartsUserDesignSymbolLocal()
        {
            spotPartsTreeUserDesignSymbolLocal = null;
            spotPartsTreeItemsUserDesignSymbolLocal = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsUserDesignSymbolLocal;
        }

        /// <summary>
        /// Shared design symbol reset, gated by ReadStartParts in the same way as the other shared
        /// trees.
        /// </summary>
        public static void ResetSpotPartsUserDesignSymbolSharing()
        {
            spotPartsTreeUserDesignSymbolSharing = null;
            spotPartsTreeItemsUserDesignSymbolSharing = null;
            SpotPartsTreeItems items = SpotPartsTreeItemsUserDesignSymbolSharing;
        }

        /// <summary>
        /// Resets the three shared trees one after another. Each reload makes its own
        /// ReadStartParts and ReadEndParts pair, so the shared parts are opened three separate
        /// times.
        /// </summary>
        public static void ResetSpotPartsSharing()
        {
            ResetSpotPartsUserSharing();
            ResetSpotPartsMakerSharing();
            ResetSpotPartsUserDesignSymbolSharing();
        }

        /// <summary>
        /// Clears only the user local and user shared items and keeps their trees. The next read of
        /// either items getter rebuilds the items from the cached tree, reading a file only if that
        /// tree is itself null. Unlike the Reset methods above, nothing is rebuilt right away.
        /// </summary>
        public static void ResetSpotPartsTreeItems()
        {
            spotPartsTreeItemsUserLocal = null;
            spotPartsTreeItemsUserSharing = null;
        }

        /// <summary>
        /// Backing field for RouteConnectInfos; null until the first read.
        /// </summary>
        private static RouteConnectInfos routeConnectInfos;

        /// <summary>
        /// Loaded from RouteConnectInfos.xml under Directories.Files on the first read and cached,
        /// without a lock and with no reset method.
        /// </summary>
        public static RouteConnectInfos RouteConnectInfos
        {
            get
            {
                if (routeConnectInfos == null)
                {
                    routeConnectInfos = new RouteConnectInfos();
                    string path = Directories.Files + "RouteConnectInfos.xml";
                    routeConnectInfos.Load(path);
                }
                return routeConnectInfos;
            }
        }

        /// <summary>
        /// Backing field for AggregateInfos; null until the first read.
        /// </summary>
        private static AggregateInfos aggregateInfos;

        /// <summary>
        /// Loaded from AggregateInfos.xml under Directories.Files on the first read and cached in
        /// the same unlocked way as RouteConnectInfos.
        /// </summary>
        public static AggregateInfos AggregateInfos
        {
            get
            {
                if (aggregateInfos == null)
                {
                    aggregateInfos = new AggregateInfos();
                    string path = Directories.Files + "AggregateInfos.xml";
                    aggregateInfos.Load(path);
                }
                return aggregateInfos;
            }
        }
    }
}
