/*
 * Collects one IFC import run's state as public fields: options taken from the settings and
 * dialog, and tables that the file reading fills (unit factors, site placement, floors, sort
 * items, entity properties) keyed by string ids. Fields start at neutral values so code can read
 * them before anything fills them: factors of 1.0, the identity matrix, origin points, empty
 * strings and empty collections. The import log needs the call order WriteLogInit, then any number
 * of WriteLog calls, then WriteLogEnd. Outside debug mode all three do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// What one IFC import reads and how: the choices of the import settings dialog (loaded by
    /// Import from the settings), and what the reading of the file finds (units, site placement,
    /// floors, classes, property sets, sort items). WriteLog keeps an import log in debug mode.
    /// </summary>
    public class ImportSettings
    {
        /// <summary>Which floor name wins when the file's and the drawing's differ.</summary>
        public enum PriortyName
        {
            LoadFile,
            Drawing,
        }

        /// <summary>
        /// How the import runs: OpenNone reads settings only (no file), OpenFile opens the file as
        /// a new drawing, Manual imports into the drawing after the settings dialog,
        /// FacilitySystemMap reads the facility system map only.
        /// </summary>
        public enum OpenModes
        {
            OpenNone,
            OpenFile,
            Manual,
            FacilitySystemMap,
        }

        public ImportSettings_ArchiInfo ArchiInfoSettings = new ImportSettings_ArchiInfo();
        public Point BasePoint = new Point(0, 0, 0);
        public Dictionary<string, CEQItem> CEQItemsP21 = new Dictionary<string, CEQItem>();
        public uint CGColorBeam;
        public uint CGColorCeiling;
        public uint CGColorColumn;
        public uint CGColorFooting;
        public uint CGColorLayer;
        public uint CGColorOther;
        public uint CGColorRoof;
        public uint CGColorSlab;
        public uint CGColorWall;
        public short ColorBeam;
        public short ColorCeiling;
        public short ColorColumn;
        public short ColorFooting;
        public short ColorLayer;
        public short ColorOther;
        public short ColorRoof;
        public short ColorSlab;
        public short ColorWall;
        public bool DebugAutoMesh;
        public bool DebugAutoMeshCreate;
        public bool DebugBaseMesh;
        public bool DebugCEQNotDelete;
        public bool DebugClipLine;
        public bool DebugEntBasePoint;
        public bool DebugIfcEngineNotExpendSweepOpeningDepth;
        public bool DebugIfcEngineNotExpendSweepOpeningPlane;
        public bool DebugIfcEngineUseOldMode;
        public bool DebugMode;
        public bool DebugNotConvertFigureSweep;
        public bool DebugNotConvertRectangleBrep;
        public bool DebugOpeningEntityCreate;
        public bool DebugOpeningNotMake;
        public bool DebugPsetAll;
        public string DebugSortP21ID = "";
        public bool DebugSortP21IDEnabled;
        public bool DebugSortP21IDIncludeFixtureRelation;
        public bool DebugSortP21IDIncludeOpeningRelation;
        public double DebugUserPartEpsilon;
        public bool DebugUserPartNotCreate;
        public Dictionary<string, string> EntityIDs = new Dictionary<string, string>();
        public Dictionary<string, IfcPropertySets> EntityProperties = new Dictionary<string, IfcPropertySets>();
        public List<string> ErrMsgGrid = new List<string>();
        public ImportExcelReport ExcelReport;
        public string FileName = "";
        public bool FlagByLayerColorCG;
        public bool FlagByLayerColorDraw;
        public bool FlagCreateLayout;
        public bool FlagCreateNewLayout;
        public bool FlagFaceDirectionFix;
        public bool FlagLoadBaseLine;
        public bool FlagLoadBaseLineBalloonB;
        public bool FlagLoadBaseLineBalloonL;
        public bool FlagLoadBaseLineBalloonR;
        public bool FlagLoadBaseLineBalloonT;
        public bool FlagLoadBaseLineShow;
        public bool FlagLoadDWG;
        public bool FlagLoadFloorDelete;
        public bool FlagLoadLayer;
        /// <summary>
        /// By default the floor name from the loaded file wins.
        /// </summary>
        public PriortyName FlagLoadPriortyFloorName = PriortyName.LoadFile;
        public bool FlagLoadSystem;
        public bool FlagLoadUsingPsetName;
        public bool FlagRemoveOverlappedDWG;
        public bool FlagSiteMoveXY;
        public bool FlagSiteMoveZAngle;
        public bool FlagTfasSheetName;
        public FloorHeightSetting FloorHeightData = new FloorHeightSetting();
        public FloorHeightSetting FloorHeightNew = new FloorHeightSetting();
        public FloorHeightSetting FloorHeightPlan = new FloorHeightSetting();
        public Dictionary<string, string> FloorNames = new Dictionary<string, string>();
        public bool FlugArchitectureEnvelope;
        public bool FlugCreatePlaneTopOnly;
        public bool FlugLoadArchitectureFixture;
        public bool FlugLoadArchitectureOpening;
        public bool FlugLoadCEQShape;
        public bool FlugLoadMeji;
        public bool FlugOverallFitFixture;
        /// <summary>
        /// Ifc4 is only the starting value until a file is read.
        /// </summary>
        public IfcSchemaVersionInfo.Versions IfcSchemaVersion = IfcSchemaVersionInfo.Versions.Ifc4;
        public bool IsLayerPurpose;
        public bool IsLayerZero;
        public bool IsLoadToLayoutGroup;
        public bool IsSetSitePlacement;
        public string LayoutGroupName = "";
        public List<string> LayoutGroupNames = new List<string>();
        public IfcPropertySetList LoadPsetList = new IfcPropertySetList();
        public MoveArg MoveArg = new MoveArg();
        /// <summary>
        /// Defaults to Manual, importing into the current drawing after the settings dialog.
        /// </summary>
        public OpenModes OpenMode = OpenModes.Manual;
        public ParentEntityDictionarIDs ParentEntities = new ParentEntityDictionarIDs();
        public double PsetVersion;
        /// <summary>
        /// The only dictionary not created here, so readers must allow for null.
        /// </summary>
        public Dictionary<string, string> ReplacedFloorNameForLoadIFCData;
        /// <summary>
        /// Identity matrix and origin point, which leave coordinates unchanged until a site
        /// placement is set.
        /// </summary>
        public Matrix SitePlacementMatrix = Matrix.Identity;
        public Point SitePlacementPoint = new Point(0, 0, 0);
        public Dictionary<string, SortItem> SortEntity = new Dictionary<string, SortItem>();
        public Dictionary<string, SortItems> SortFloor = new Dictionary<string, SortItems>();
        /// <summary>
        /// Read from the application when the object is constructed, so later changes there do not
        /// reach this instance.
        /// </summary>
        public SpotPartsTreeLanguage SpotPartsTreeLanguage = ValleLia.Application.SpotPartsTreeLanguage;
        public Dictionary<string, string> TfasSheetName = new Dictionary<string, string>();
        public Dictionary<string, bool> TreeViewClassCheckDic = new Dictionary<string, bool>();
        public Dictionary<string, bool> TreeViewFloorCheckDic = new Dictionary<string, bool>();
        public Dictionary<string, bool> TreeViewLayerCheckDic = new Dictionary<string, bool>();
        public Dictionary<string, bool> TreeViewPaintCheckDic = new Dictionary<string, bool>();
        public Dictionary<string, string> TypeClass = new Dictionary<string, string>();
        public Dictionary<string, IfcEntity> TypeClassEntity = new Dictionary<string, IfcEntity>();
        /// <summary>
        /// Multiplying by these defaults of 1.0 leaves values unchanged until the file's units are
        /// known.
        /// </summary>
        public double UnitConvertAngle = 1.0;
        public double UnitConvertLength = 1.0;
        public bool UsedLoadLayoutGroupName;
        public StringCollection UseFloorNames = new StringCollection();


        /// <summary>
        /// Null means logging is off; every log method tests it before touching the builder or the
        /// file name.
        /// </summary>
        private StringBuilder log;
        private string logFileName;

        public ImportSettings()
        {
            // Field initializers have already run, so ImportExcelReport receives a fully
            // initialised object.
            ExcelReport = new ImportExcelReport(this);
        }

        /// <summary>
        /// Starts the import log of the file ifcFileName (debug mode only): it is written beside
        /// the file as "name.import.log" by WriteLogEnd.
        /// </summary>
        public void WriteLogInit(string ifcFileName)
        {
            // Cleared first so a call outside debug mode, or with an empty name, turns logging off
            // and drops any unwritten text from an earlier run.
            log = null;
            logFileName = null;
            if (DebugMode && !string.IsNullOrEmpty(ifcFileName))
            {
                log = new StringBuilder();
                // "model.ifc" becomes "model.import.log" in the same folder.
                logFileName = Path.ChangeExtension(ifcFileName, ".import.log");
                // The first line is the time, a comma and the file name without its folder; "/" in
                // the format is the culture's date separator.
                log.AppendLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "," + Path.GetFileName(ifcFileName));
            }
        }

        public void WriteLog(string line)
        {
            // Lines written before WriteLogInit or after WriteLogEnd are dropped.
            if (log != null)
            {
                log.AppendLine(line);
            }
        }

        public void WriteLogEnd()
        {
            if (log != null)
            {
                try
                {
                    // Overwrites any earlier log of the same name and writes UTF-8 with a byte
                    // order mark.
                    File.WriteAllText(logFileName, log.ToString(), Encoding.UTF8);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                // Cleared whether or not the write succeeded, so a second WriteLogEnd writes
                // nothing.
                log = null;
            }
        }
    }
}
