/*
 * Moves IFC import options between stored settings and an ImportSettings object, and builds debug
 * base-point markers and CEQ machine entities during an IFC import. The static LoadImportSettings
 * reads each flag, pen color and CG color under a key prefix chosen by the caller. The instance
 * overload calls it with the command prefix and then fills in the layer group name and the layout
 * group names for the file being imported. LoadImportSettingsExternal reuses the same reader with
 * unprefixed keys, then forces layout and base-line options off and fills the tree-view check
 * tables. SaveImportSettings writes most of the same values back under the command prefix, so the
 * next command-line load reads them again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using System.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using File = System.IO.File;
using ValleLia.Databases;
using ValleLia.Drawing;
using Line = ValleLia.Entities.General.Line;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using Connector = ValleLia.Primitives.Connector;
using ValleLia.Entities.Architecture;
using static ValleLia.Commands.DWGdirect.Import;

using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// IFCファイル読み込み
    /// スキーマファイルパスは下記を参照させます。
    /// Options_Import_IFCdirect.GetSchemaFilePath()
    /// </summary>
    public partial class Import : ValleLia.Commands.DWGdirect.Import
    {

        //コマンドラインからインポート設定の初期化
        /// <summary>
        /// エクスプローラからインポート設定の初期化
        /// </summary>
        /// <param name="isExternal">外部エンティティ？</param>
        public static void LoadImportSettings( bool isExternal, SettingsProvider loadSettings, ref ImportSettings importSettings )
        {
            // External settings use bare keys such as "SiteMoveXY", while command settings use
            // "Cmd.IFCdirect.SiteMoveXY". The command keys are the ones SaveImportSettings writes.
            string prefix;
            if( isExternal ) {
                prefix = "";
            } else {
                prefix = "Cmd.IFCdirect.";
            }


            // The two SiteMove flags are stored inverted. A stored true, which is also the
            // default, gives FlagSiteMoveXY false. SaveImportSettings negates the flag again, so a
            // save followed by a load returns the same flag value.
            importSettings.FlagSiteMoveXY  = !loadSettings.GetBoolean( prefix + "SiteMoveXY", true );
            importSettings.FlagSiteMoveZAngle = !loadSettings.GetBoolean( prefix + "SiteMoveZAngle", true );
            importSettings.FlagCreateLayout = loadSettings.GetBoolean( prefix + "FlagCreateLayout", true );
            importSettings.FlagCreateNewLayout = loadSettings.GetBoolean( prefix + "FlagCreateNewLayout", true );
            importSettings.IsLoadToLayoutGroup = loadSettings.GetBoolean( prefix + "IsLoadToLayoutGroup", true );
            importSettings.FlugCreatePlaneTopOnly = loadSettings.GetBoolean( prefix + "FlugCreatePlaneTopOnly", true );

            importSettings.FlagLoadLayer = loadSettings.GetBoolean( prefix + "LoadLayer", true );
            importSettings.IsLayerPurpose = loadSettings.GetBoolean( prefix + "IsLayerPurpose", true );
            importSettings.FlagLoadBaseLine = loadSettings.GetBoolean( prefix + "FlagLoadBaseLine", true );
            importSettings.FlagLoadBaseLineShow = loadSettings.GetBoolean( prefix + "FlagLoadBaseLineShow", true );
            importSettings.FlagLoadBaseLineBalloonT = loadSettings.GetBoolean( prefix + "FlagLoadBaseLineBalloonT", true );
            importSettings.FlagLoadBaseLineBalloonB = loadSettings.GetBoolean( prefix + "FlagLoadBaseLineBalloonB", true );
            importSettings.FlagLoadBaseLineBalloonL = loadSettings.GetBoolean( prefix + "FlagLoadBaseLineBalloonL", true );
            importSettings.FlagLoadBaseLineBalloonR = loadSettings.GetBoolean( prefix + "FlagLoadBaseLineBalloonR", true );
            // The floor-name priority is read as an enum and defaults to LoadFile.
            // SaveImportSettings stores it as an Int32.
            importSettings.FlagLoadPriortyFloorName = loadSettings.GetEnum<ImportSettings.PriortyName>( prefix + "FlagLoadPriortyFloorName", ImportSettings.PriortyName.LoadFile );
            // Unlike most flags here, floor delete defaults to false. LoadImportSettingsExternal
            // later forces it to true.
            importSettings.FlagLoadFloorDelete = loadSettings.GetBoolean( prefix + "FlagLoadFloorDelete", false );

            // Opening, Meji and overall-fit fixture loading default to false; the other
            // architecture flags default to true.
            importSettings.FlugLoadArchitectureOpening = loadSettings.GetBoolean( prefix + "FlugLoadArchitectureOpening", false );
            importSettings.FlugLoadMeji = loadSettings.GetBoolean( prefix + "FlugLoadMeji", false );
            importSettings.FlugArchitectureEnvelope = loadSettings.GetBoolean( prefix + "FlugArchitectureEnvelope", true );
            importSettings.FlugLoadArchitectureFixture = loadSettings.GetBoolean( prefix + "FlugLoadArchitectureFixture", true );
            importSettings.FlugOverallFitFixture = loadSettings.GetBoolean( prefix + "FlugOverallFitFixture", false );
            importSettings.FlugLoadCEQShape = loadSettings.GetBoolean( prefix + "FlugLoadCEQShape", true );
            importSettings.FlagLoadDWG = loadSettings.GetBoolean( prefix + "FlagLoadDWG", true );

            importSettings.FlagRemoveOverlappedDWG = loadSettings.GetBoolean( prefix + "FlagRemoveOverlappedDWG", true );
			importSettings.FlagTfasSheetName = loadSettings.GetBoolean(prefix + "FlagTfasSheetName", true);
			importSettings.FlagLoadUsingPsetName = loadSettings.GetBoolean(prefix + "FlagLoadUsingPsetName", true);
			importSettings.FlagLoadSystem = loadSettings.GetBoolean(prefix + "FlagLoadSystem", true);
			importSettings.FlagFaceDirectionFix = loadSettings.GetBoolean(prefix + "FlagFaceDirectionFix", false);
            importSettings.FlagByLayerColorDraw = loadSettings.GetBoolean( prefix + "ByLayerColorDraw", true );
            // Every per-category pen color falls back to 171 when its key is missing, and all nine
            // categories share that default.
            importSettings.ColorLayer = loadSettings.GetInt16( prefix + "LayerColor.Layer", (short)171 );
            importSettings.ColorBeam = loadSettings.GetInt16(prefix + "LayerColor.Beam", (short)171 );
            importSettings.ColorColumn = loadSettings.GetInt16( prefix + "LayerColor.Column", (short)171 );
            importSettings.ColorSlab = loadSettings.GetInt16(prefix + "LayerColor.Slab", (short)171 );
            importSettings.ColorRoof = loadSettings.GetInt16(prefix + "LayerColor.Roof", (short)171 );
            importSettings.ColorCeiling = loadSettings.GetInt16( prefix + "LayerColor.Ceiling", (short)171 );
            importSettings.ColorWall = loadSettings.GetInt16(prefix + "LayerColor.Wall", (short)171 );
            importSettings.ColorFooting = loadSettings.GetInt16( prefix + "LayerColor.Footing", (short)171 );
			importSettings.ColorOther = loadSettings.GetInt16(prefix + "LayerColor.Other", (short)171 );
			//CG
			importSettings.FlagByLayerColorCG = loadSettings.GetBoolean(prefix + "ByLayerColorCG", false);
			// The CG default is an opaque gray (alpha 255, RGB 130,130,130). ToArgb returns a
			// signed int, which is cast to UInt32 to match the unsigned CG color fields and
			// GetUInt32.
			Color color_CGDefault = Color.FromArgb(255, 130, 130, 130);
			UInt32 CGDefault = (UInt32)color_CGDefault.ToArgb();
			importSettings.CGColorLayer = loadSettings.GetUInt32(prefix + "LayerCGColor.Layer", CGDefault);
			importSettings.CGColorBeam = loadSettings.GetUInt32(prefix + "LayerCGColor.Beam", CGDefault);
			importSettings.CGColorColumn = loadSettings.GetUInt32(prefix + "LayerCGColor.Column", CGDefault);
			importSettings.CGColorSlab = loadSettings.GetUInt32(prefix + "LayerCGColor.Slab", CGDefault);
			importSettings.CGColorRoof = loadSettings.GetUInt32(prefix + "LayerCGColor.Roof", CGDefault);
			importSettings.CGColorCeiling = loadSettings.GetUInt32(prefix + "LayerCGColor.Ceiling", CGDefault);
			importSettings.CGColorWall = loadSettings.GetUInt32(prefix + "LayerCGColor.Wall", CGDefault);
			importSettings.CGColorFooting = loadSettings.GetUInt32(prefix + "LayerCGColor.Footing", CGDefault);
			importSettings.CGColorOther = loadSettings.GetUInt32(prefix + "LayerCGColor.Other", CGDefault);

			//個別読込みPset 共通Pset
			importSettings.LoadPsetList = new IfcPropertySetList();
            // The new pset list is filled from ValleLia.Application.Settings, not from
            // loadSettings, so neither the prefix nor isExternal affects it.
            // LoadImportSettingsExternal may later overlay it from loadSettings.
            importSettings.LoadPsetList.Load(ValleLia.Application.Settings);

            //建築情報
            { //Options_Import_IFCdirect
                // Architecture info also gets a new object loaded from the application settings on
                // every call, replacing any earlier one.
                importSettings.ArchiInfoSettings = new ImportSettings_ArchiInfo( );
                importSettings.ArchiInfoSettings.Load( ValleLia.Application.Settings );
			}
		}

        //追加点群から点群配置ください動作のため追加
        private void LoadImportSettings(ValleLia.Tools.SettingsProvider loadSettings)
        {
            // Reads the stored command settings first, then picks the layer group name.
            // isInfiPoints takes priority, then isFromFilder, then a name built from the cloud
            // path or the local file argument.
            LoadImportSettings(false, loadSettings, ref importSettings);
            if (isInfiPoints)
            {
                this.layerGrpName = infiPointsLayerFileName;
            }
            else if (isFromFilder)
            {
                this.layerGrpName = "";
            }
            else
            {
                //レイヤグループ名生成
                if (!string.IsNullOrEmpty(cloudStorageService))
                {
                    // In the cloud case, FileName is set to the cloud path. For a path ending in
                    // "plan.ifc", "plan" and ".ifc" are passed to GetImportUniqueName, and its
                    // result becomes layerGrpName.
                    importSettings.FileName = cloudFilePath;
                    var fileName = Path.GetFileNameWithoutExtension(cloudFilePath);
                    var fileExt = Path.GetExtension(cloudFilePath);
                    layerGrpName = base.GetImportUniqueName(fileName, fileExt);
                }
                else
                {
                    // For a local file, the same split is applied to fileNameArg; FileName is not
                    // changed in this branch.
                    var fileName = Path.GetFileNameWithoutExtension(fileNameArg);
                    var fileExt = Path.GetExtension(fileNameArg);
                    layerGrpName = base.GetImportUniqueName(fileName, fileExt);
                }
            }
            // The isFromFilder case uses the fixed group name "FILDER - モデル", because layerGrpName
            // was set to empty above.
            if (isFromFilder)
            {
                importSettings.LayoutGroupNames.Add("FILDER - モデル");
                importSettings.LayoutGroupName = "FILDER - モデル";
            }
            else
            {
                importSettings.LayoutGroupNames.Add(layerGrpName);
                importSettings.LayoutGroupName = this.layerGrpName;
            }
            // LayoutGroupOrder entries are appended after the current group name. Nothing here
            // clears LayoutGroupNames first, so the names are added to whatever the list already
            // holds.
            var list = LayoutGroupOrder;
            for (int i = 0; i < list.Length; i++)
            {
                importSettings.LayoutGroupNames.Add(list[i]);
            }
        }

        /// <summary>
        /// エクスプローラからインポート設定の初期化
        /// </summary>
        /// <param name="importSettings"></param>
        public static void LoadImportSettingsExternal( SettingsProvider loadSettings, ref ImportSettings importSettings )
        {
            // モデルXMLからインポート設定を強制読み込み時
            if( loadSettings.Count > 0 ) {
                //パラメータ読み込み
                LoadImportSettings( true, loadSettings, ref importSettings );
            }

			// The code from here runs even when loadSettings is empty. In that case the shared
			// reader was skipped, and fields not set below keep their incoming values. Missing
			// base point coordinates default to 0.
			Point basePoint = new Point();
            basePoint.X = loadSettings.GetDouble("BasePointX", 0d);
            basePoint.Y = loadSettings.GetDouble("BasePointY", 0d);
            basePoint.Z = loadSettings.GetDouble("BasePointZ", 0d);
            importSettings.BasePoint = basePoint;
			// These assignments override whatever the shared reader loaded. An external load
			// therefore ends with layout creation and layout-group loading off, and planes created
			// for the top only, whatever was stored.
			importSettings.FlagCreateLayout = false;
            //ドロップイベントでコマンドを起動した時は、レイアウトは生成しない
            importSettings.FlagCreateNewLayout = false;
            importSettings.IsLoadToLayoutGroup = false;
            importSettings.FlugCreatePlaneTopOnly = true;
            //ベースラインは常に非表示にしておく
            importSettings.FlagLoadBaseLine = false;
            importSettings.FlagLoadBaseLineShow = false;
            importSettings.FlagLoadBaseLineBalloonT = false;
            importSettings.FlagLoadBaseLineBalloonB = false;
            importSettings.FlagLoadBaseLineBalloonL = false;
            importSettings.FlagLoadBaseLineBalloonR = false;
            importSettings.FlagLoadPriortyFloorName = ImportSettings.PriortyName.LoadFile;
            // Floor delete is forced on, DWG loading is forced off, and floor names take the
            // file's priority.
            importSettings.FlagLoadFloorDelete = true;
            importSettings.FlagLoadDWG = false;

            // The parts tree language falls back to the application-wide language when the key is
            // absent.
            string loda_key = "SpotPartsTreeLanguage";
            SpotPartsTreeLanguage loda_data = 
                loadSettings.GetEnum<SpotPartsTreeLanguage>(loda_key, 
                ValleLia.Application.SpotPartsTreeLanguage);
            importSettings.SpotPartsTreeLanguage = loda_data;

            // Overlapped DWG removal is forced on for external loads.
            importSettings.FlagRemoveOverlappedDWG = true;
            ////////////////////////////////////////////////////
            //読込みXmlファイルに記載されているXML TreeView Check情報記録
            string[] arr_class = loadSettings.GetString("TreeViewClass", "").Split('|');
            // The loop steps over pairs with i at each value position. For the example above, i=1
            // maps Wall to True and i=3 maps Slab to False. An odd trailing name, as in
            // "A|True|B", is ignored. An empty string splits into one element, so nothing is
            // added.
            for (int i = 1; i < arr_class.Length; i += 2)
            {
                string s = arr_class[i - 1];
                bool b = StringConvert.ToBoolean(arr_class[i]);
                // Assignment through the indexer means a repeated name keeps its last value and
                // existing entries are overwritten, not duplicated.
                importSettings.TreeViewClassCheckDic[s] = b;
            }
            // Layer, floor and paint check tables use the same pair format and loop as the class
            // table.
            string[] arr_layer = loadSettings.GetString("TreeViewLayer", "").Split('|');
            for (int i = 1; i < arr_layer.Length; i += 2)
            {
                string s = arr_layer[i - 1];
                bool b = StringConvert.ToBoolean(arr_layer[i]);
                importSettings.TreeViewLayerCheckDic[s] = b;
            }
            string[] arr_floor = loadSettings.GetString("TreeViewFloor", "").Split('|');
            for (int i = 1; i < arr_floor.Length; i += 2)
            {
                string s = arr_floor[i - 1];
                bool b = StringConvert.ToBoolean(arr_floor[i]);
                importSettings.TreeViewFloorCheckDic[s] = b;
            }
            string[] arr_paint = loadSettings.GetString("TreeViewPaint", "").Split('|');
            for (int i = 1; i < arr_paint.Length; i += 2)
            {
                string s = arr_paint[i - 1];
                bool b = StringConvert.ToBoolean(arr_paint[i]);
                importSettings.TreeViewPaintCheckDic[s] = b;
            }
            ////////////////////////////////////////////////////////////////////
            //IFCProp情報
            if (loadSettings.ContainsKey("Pset.Count"))
            {
                // The pset list is overlaid only when the model settings contain "Pset.Count". It
                // loads into the list object already held by importSettings, using an empty key
                // prefix.
                var prop = importSettings.LoadPsetList;
                prop.Load(loadSettings, "");
            }
            //建築情報
            if (loadSettings.ContainsKey("FireCompartment.Count"))
            {
                // Each architecture list is loaded only when its own Count key is present.
                // Otherwise the list already held by ArchiInfoSettings is left as is.
                importSettings.ArchiInfoSettings.Load_FireCompartmentList(loadSettings, "");
            }
            if (loadSettings.ContainsKey("FireProofStructure.Count"))
            {
                importSettings.ArchiInfoSettings.Load_FireProofStructureList(loadSettings, "");
            }
            if (loadSettings.ContainsKey("WallInfo.Count"))
            {
                importSettings.ArchiInfoSettings.Load_WallInfoList(loadSettings, "");
            }
            if (loadSettings.ContainsKey("FloorMaterialInfo.Count"))
            {
                importSettings.ArchiInfoSettings.Load_FloorMaterialInfoList(loadSettings, "");
            }
        }

        /// <summary>
        /// インポート設定の保存
        /// exeインストール先以下に保存
        /// </summary>
        private void SaveImportSettings()
        {
            // Writes to ValleLia.Application.Parameters under the "Cmd.IFCdirect." prefix,
            // matching the keys the non-external LoadImportSettings reads. The pset list,
            // architecture info, base point and tree-view tables are not written here. The locals
            // are scratch variables reused for each key and value pair.
            bool enabled;
            UInt32 cgColor;
            string value;
            Int16 penColor;
            string keyCompart;

            // The SiteMove flags are negated on save, mirroring the negation on load.
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.SiteMoveXY", !this.importSettings.FlagSiteMoveXY);
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.SiteMoveZAngle", !this.importSettings.FlagSiteMoveZAngle);
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.FlagCreateLayout", this.importSettings.FlagCreateLayout);
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.FlagCreateNewLayout", this.importSettings.FlagCreateNewLayout);
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.IsLoadToLayoutGroup", this.importSettings.IsLoadToLayoutGroup);
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.FlugCreatePlaneTopOnly", this.importSettings.FlugCreatePlaneTopOnly);

            ImportSettings importSettings2 = this.importSettings;
            // LoadLayer is written only when IsLayerZero is false; otherwise the previously stored
            // value stays.
            if (!importSettings2.IsLayerZero)
            {
                ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.LoadLayer", importSettings2.FlagLoadLayer);
            }
            ValleLia.Application.Parameters.set_Boolean("Cmd.IFCdirect.IsLayerPurpose", this.importSettings.IsLayerPurpose);
            // The enum is stored as its Int32 value, which GetEnum reads back on the next load.
            ValleLia.Application.Parameters.set_Int32("Cmd.IFCdirect.FlagLoadPriortyFloorName", (Int32)this.importSettings.FlagLoadPriortyFloorName);
            enabled = this.importSettings.FlagLoadFloorDelete;
            keyCompart = "Cmd.IFCdirect.FlagLoadFloorDelete";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadBaseLine;
            keyCompart = "Cmd.IFCdirect.FlagLoadBaseLine";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadBaseLineShow;
            keyCompart = "Cmd.IFCdirect.FlagLoadBaseLineShow";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadBaseLineBalloonT;
            keyCompart = "Cmd.IFCdirect.FlagLoadBaseLineBalloonT";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadBaseLineBalloonB;
            keyCompart = "Cmd.IFCdirect.FlagLoadBaseLineBalloonB";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadBaseLineBalloonL;
            keyCompart = "Cmd.IFCdirect.FlagLoadBaseLineBalloonL";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadBaseLineBalloonR;
            keyCompart = "Cmd.IFCdirect.FlagLoadBaseLineBalloonR";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlugLoadArchitectureOpening;
            keyCompart = "Cmd.IFCdirect.FlugLoadArchitectureOpening";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlugLoadMeji;
            keyCompart = "Cmd.IFCdirect.FlugLoadMeji";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlugArchitectureEnvelope;
            keyCompart = "Cmd.IFCdirect.FlugArchitectureEnvelope";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlugLoadArchitectureFixture;
            keyCompart = "Cmd.IFCdirect.FlugLoadArchitectureFixture";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlugOverallFitFixture;
            keyCompart = "Cmd.IFCdirect.FlugOverallFitFixture";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlugLoadCEQShape;
            keyCompart = "Cmd.IFCdirect.FlugLoadCEQShape";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

            enabled = this.importSettings.FlagLoadDWG;
            keyCompart = "Cmd.IFCdirect.FlagLoadDWG";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);


            enabled = this.importSettings.FlagRemoveOverlappedDWG;
            keyCompart = "Cmd.IFCdirect.FlagRemoveOverlappedDWG";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

			enabled = this.importSettings.FlagTfasSheetName;
			keyCompart = "Cmd.IFCdirect.FlagTfasSheetName";
			ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

			enabled = this.importSettings.FlagLoadUsingPsetName;
			keyCompart = "Cmd.IFCdirect.FlagLoadUsingPsetName";
			ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

			enabled = this.importSettings.FlagLoadSystem;
			keyCompart = "Cmd.IFCdirect.FlagLoadSystem";
			ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

			enabled = this.importSettings.FlagFaceDirectionFix;
			keyCompart = "Cmd.IFCdirect.FlagFaceDirectionFix";
			ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);

			enabled = this.importSettings.FlagByLayerColorDraw;
            keyCompart = "Cmd.IFCdirect.ByLayerColorDraw";
            ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);
            // Pen colors are written as Int16, matching the GetInt16 reads and their 171 default.
            penColor = this.importSettings.ColorLayer;
            keyCompart = "Cmd.IFCdirect.LayerColor.Layer";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorBeam;
            keyCompart = "Cmd.IFCdirect.LayerColor.Beam";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorColumn;
            keyCompart = "Cmd.IFCdirect.LayerColor.Column";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorSlab;
            keyCompart = "Cmd.IFCdirect.LayerColor.Slab";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorRoof;
            keyCompart = "Cmd.IFCdirect.LayerColor.Roof";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorCeiling;
            keyCompart = "Cmd.IFCdirect.LayerColor.Ceiling";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorWall;
            keyCompart = "Cmd.IFCdirect.LayerColor.Wall";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorFooting;
            keyCompart = "Cmd.IFCdirect.LayerColor.Footing";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
            penColor = this.importSettings.ColorOther;
            keyCompart = "Cmd.IFCdirect.LayerColor.Other";
            ValleLia.Application.Parameters.set_Int16(keyCompart, penColor);
			//CG
			enabled = this.importSettings.FlagByLayerColorCG;
			keyCompart = "Cmd.IFCdirect.ByLayerColorCG";
			ValleLia.Application.Parameters.set_Boolean(keyCompart, enabled);
			// CG colors are written as UInt32, matching the GetUInt32 reads.
			cgColor = this.importSettings.CGColorLayer;
			keyCompart = "Cmd.IFCdirect.LayerCGColor.Layer";
			ValleLia.Application.Parameters.set_UInt32(keyCompart, cgColor);
			cgColor = this.importSettings.CGColorBeam;
			keyCompart = "Cmd.IFCdirect.LayerCGColor.Beam";
			ValleLia.Application.Parameters.set_UInt32(keyCompart, cgColor);
			cgColor = this.importSettings.CGColorColumn;
			keyCompart = "Cmd.IFCdirect.LayerCGColor.Column";
			ValleLia.Application.Parameters.set_UInt32(keyCompart, cgColor);
			cgColor = this.importSettings.CGColorSlab;
			keyCompart = "Cmd.IFCdirect.LayerCGColor.Slab";
			ValleLia.Application.Parameters.set_UInt32(keyCompart, cgColor);
			cgColor = this.importSettings.CGColorRoof;
			// From Roof onward the key goes through the local "value" instead of keyCompart; the
			// written key and value are the same either way.
			value = "Cmd.IFCdirect.LayerCGColor.Roof";
			ValleLia.Application.Parameters.set_UInt32(value, cgColor);
			cgColor = this.importSettings.CGColorCeiling;
			value = "Cmd.IFCdirect.LayerCGColor.Ceiling";
			ValleLia.Application.Parameters.set_UInt32(value, cgColor);
			cgColor = this.importSettings.CGColorWall;
			value = "Cmd.IFCdirect.LayerCGColor.Wall";
			ValleLia.Application.Parameters.set_UInt32(value, cgColor);
			cgColor = this.importSettings.CGColorFooting;
			value = "Cmd.IFCdirect.LayerCGColor.Footing";
			ValleLia.Application.Parameters.set_UInt32(value, cgColor);
			cgColor = this.importSettings.CGColorOther;
			value = "Cmd.IFCdirect.LayerCGColor.Other";
			ValleLia.Application.Parameters.set_UInt32(value, cgColor);

		}

		private Entity CreateDebugEntBasePoint( IfcEntity ifcEntity )
        {
            // Returns null when ifcEntity is null. Otherwise it returns a rotate-point marker at
            // the entity's position, showing its local axes.
            ValleLia.Entities.Facility.PartsRotatePoint point = null;
            if( ifcEntity != null ) {
                var matrix = Matrix.Identity;
                Point entPos = new Point( );
                // The matrix starts as identity and, together with entPos, is filled by
                // GetEntityPointAndMatrix through ref.
                ifcEntity.GetEntityPointAndMatrix( ref entPos, ref matrix );

                point = (ValleLia.Entities.Facility.PartsRotatePoint)CreateEntity( typeof( ValleLia.Entities.Facility.PartsRotatePoint ) );
				// The marker goes on a Components layer named "要素座標" inside the group layerGrpName
				// + ".ifc", using the import's CGColorOther for CG.
				point.LayerID = base.GetLayerID( ValleLia.Drawing.Layer.LayerCategory.Components, "要素座標", layerGrpName + ".ifc", (Int16)7, (Int16)1, 6, 0, 0, importSettings.CGColorOther, layerGrpName + ".ifc" );

				point.PenColor = (Int16)1;
                point.BasePoint = entPos;
                // Vector is the X axis and Normal is the Z axis, each mapped through the entity
                // matrix, so the marker shows the entity's local X and Z directions.
                Point normal = Point.XVector * matrix;
                point.Vector = normal;
                Point normal1 = Point.ZVector * matrix;
                point.Normal = normal1;
            }
            return point;
        }

		private void CreateMachineCEQ( CreateEntityList createEntities, IfcEntity ifcEntity, CEQItem item, CreateEntityList ceqCreateEntities )
        {
            // Merges the primitives of the entities created for one IFC element into the machine
            // entity of item. It strips their own styling, moves them into the machine's local
            // frame, stores them as parts, and adds the machine to ceqCreateEntities. Each created
            // entity also passes its CGColor and Paint to the machine. The machine keeps a nonzero
            // CGColor once it has one, so it takes the CGColor of the first entity that has a
            // nonzero one.
            PrimitiveList list = new PrimitiveList( );
            foreach( ValleLia.Entities.Entity ent in createEntities ) {
               
				//塗装上書き
				if ( ((ValleLia.Entities.Facility.FacilityEntity)item.Machine.Entity).CGColor == 0 )
				{
					((ValleLia.Entities.Facility.FacilityEntity)item.Machine.Entity).CGColor = ent.CGColor;
				}
				// Paint is overwritten on every pass, so the last entity in createEntities decides
				// the machine's Paint.
				item.Machine.Entity.Paint = ent.Paint;
				// Only entities that can produce primitives contribute parts and are deleted.
				// Others are left undeleted but still drop out of createEntities when it is
				// cleared below.
				if ( ent is ICreatePrimitiveList ) {
                    PrimitiveList primList2 = ((ICreatePrimitiveList)ent).CreatePrimitiveList( );
                    if ( primList2 != null ) {
                        foreach ( Primitive prim in primList2 ) {
                            if ( prim != null ) {
                                //機器の色は部品で設定された色も取れるようにするため無しプリミティブの色
                                prim.SetPenColor( 0 );
                                prim.SetPenWidth( 0 );
                                prim.SetPenPattern( 0 );
                                prim.SetHatchStyle( 0 );
                                prim.SetCGColor( 0 );
                                // The crossing-line mesh flag and PaintFlags.None are set so the
                                // merged primitives draw without their own fill or mesh.
                                prim.HL_NoneCrossLineMeshInEntity = true;
                                prim.Paint = ValleLia.Drawing.PaintFlags.None;
                                list.Add( prim );
                            }
                        }
                    }
                    // The source entity is deleted only after its primitives have been copied into
                    // the local list.
                    ent.Delete();
                }
            }
            // The list is cleared so the caller does not also add the individual entities; only
            // the machine is passed on, through ceqCreateEntities.
            createEntities.Clear( );
            //機器基点が0と想定して座標をもどす
            if ( item.IsMachineItem ) {
                // When a machine item has an empty base point, ResetMachineBasePoint is applied
                // using the node movement. This must happen before BasePoint and Vector are read
                // below, or the primitives would be localized against the old base point.
                CEQFacilityItem ceqItem = item.Facility;
                if ( ceqItem.IsBasePointEmpty ) {
                    Entities.Facility.UserPart ceq = item.Machine.Entity;
                    ResetMachineBasePoint( ifcEntity, ceq, ceqItem.Node.Movement );
                }
            }
            Point basePoint = ((Entities.PartsEntity)item.Machine.Entity).BasePoint;
            Point vector = ((Entities.PartsEntity)item.Machine.Entity).Vector;
            // Each primitive is shifted so that the machine base point becomes the origin, then
            // transformed by the matrix built from the machine's Normal and Vector. This stores
            // the parts relative to the machine instead of in model coordinates.
            Matrix matrix = Matrix.ToPlane( ((Entities.PartsEntity)item.Machine.Entity).Normal, ((Entities.PartsEntity)item.Machine.Entity).Vector );
            Part.ViewMaskFlags viewMask = 0;
            Dictionary<string, Part> partList = new Dictionary<string, Part>( );
            for ( int i = 0; i < list.Count; i++ ) {
                Primitive prim = list[ i ];
                prim.Move( -basePoint );
                prim.Rotate( matrix );
                Part part = new Part( );
                part.Primitive = list[ i ];
                part.ViewMask = Part.ViewMaskFlags.ViewType1;
                // Parts are keyed "Prim(0)", "Prim(1)" and so on in list order. Every part uses
                // ViewType1, so the combined mask is ViewType1 when any primitive exists and 0
                // when the list is empty.
                partList[ "Prim(" + i + ")" ] = part;
                viewMask |= part.ViewMask;
            }
            PartsItem partsItem = item.Machine.Entity.GetPartsItem();
            // The machine's whole Parts dictionary is replaced, so any earlier parts are dropped.
            partsItem.Parts = partList;
            string attName = "ViewType";
            string value = "";
            // The combined view mask is recorded as Enum-typed property data under "ViewType".
            partsItem.PropertyDatasReferrer.SetData( attName, ((Part.ViewMaskFlags)viewMask).ToString( ), value, PartsDataTypes.Enum );
            // The machine entity is added once per call, after its parts are set.
            ceqCreateEntities.Add( item.Machine.Entity );
            ContainerNode container = item.Machine.Entity.GetContainerNode();
            if( container != null ) {
                int index = 0;
                if( container.NodeCount > 0 ) {
                    // Fills a missing PurposeID or PartsSubSetID from the child nodes in order,
                    // stopping when both are nonzero. A visited node with a nonzero ID overwrites
                    // the container's value. For example, node 0 with Purpose 5 and Subset 0, then
                    // node 1 with Purpose 7 and Subset 3, ends with Purpose 7 and Subset 3.
                    while( container.PurposeID == 0 || container.PartsSubSetID == 0 ) {
                        var node = container.get_Node( index );
                        if( node.PurposeID != 0 ) {
                            container.PurposeID = node.PurposeID;
                        }
                        if( node.PartsSubSetID != 0 ) {
                            container.PartsSubSetID = node.PartsSubSetID;
                        }
                        index++;
                        // The break stops the scan after the last node, so a container whose nodes
                        // all carry zero IDs does not loop forever.
                        if( index >= container.NodeCount ) {
                            break;
                        }
                    }
                }                
            }
        }
	}
}
