/*
 * Imports a RebroLinkFromRevit file into the current database, either as a newly opened document
 * or into the one already open. OnInitialize checks that the Revit add-in is present and reads
 * file paths from the command arguments. OnStart asks for a file if none was given and loads it
 * with LoadFile. It then builds the RGF mappings and prepares the settings dialog with a unique
 * layout group name before handing off to ShowDialog. ShowDialog either runs LoadEntities,
 * cancels, or switches to point picking; OnSelectChangedPoint stores the picked base point and
 * reopens the dialog. The remaining helpers turn Revit categories and MEP systems into IFC class
 * names, layers and paint flags.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Databases;
using static ValleLia.Application;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;
using RebroLinkForRevit.Elements;
using ValleLia.Commands.RebroLink.RevitEnum;
using SpreadsheetGear;
using DrwLayer = ValleLia.Drawing.Layer;
using DrwPaintFlags = ValleLia.Drawing.PaintFlags;
using EntPoint = ValleLia.Entities.General.Point;
using FacFacilityEntity = ValleLia.Entities.Facility.FacilityEntity;
using FacPartsSubSet = ValleLia.Entities.Facility.PartsSubSet;
using FacPurpose = ValleLia.Entities.Facility.Purpose;

namespace ValleLia.Commands.RebroLink
{
	// RebroLinkFromRevitファイルを開きます
	public partial class RevitImport : FacilityCommand
	{
		/// <summary>
		/// Set to true only when OnInitialize receives a file path in args. It chooses the dialog
		/// title and decides whether failures set OpenImportError.
		/// </summary>
		private bool isNewDocument;
		private string importFileName;
		/// <summary>
		/// Set only when cmd[3] is "FromCloud" and args holds at least three items. It is used for
		/// the displayed file name and the layout group base name, while importFileName stays the
		/// file that is actually read.
		/// </summary>
		private string cloudFilePath;
		private string layerGrpName;
		private string ceqLayerGrpName;
		private string layoutGroupName;
		private RevitMEPMappings mepMappings;
		private RevitMEPRGFMappings mepRgfMappings;
		private RevitFile revitFile;
		private RevitImportSettingsDialog importSettingsDialog;
		private DbEntities purposeEntities;
		private DbEntities partsSubSetEntities;
		private UInt32Collection userPartsOfGeneralIDs;
		private ValleLia.Databases.Database thisDatabase;
		private LoadPartsCache partsCache;
		private TextFormatSetting roomTextSetting;
		private TextFormatSetting archiBaseLineTextSetting;
		private SelectPoint cmdSelectPoint;
		private SelectEntity cmdSelectEntity;
		private int indexOfZoneColor;
		private string extractTemporaryFolder;
		/// <summary>
		/// Created empty in the constructor so it exists before any import step adds to it.
		/// </summary>
		private Dictionary<int, PrimitiveList> annotationSymbolDWGPrimitives;
		private const double polygonMeshEdgeAngle = 45d;
		private const float polygonVertexEpsilon = 0.01f;
		private const int roundDigits = 2;
		/// <summary>
		/// Indexing by n gives the circled form of n for 1 to 20, with a full-width zero at index
		/// 0.
		/// </summary>
		private const string chainNumbers = "０①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
		private Dictionary<string, FacPurpose> purposeDictionary;
		private Dictionary<string, FacPartsSubSet> subsetDictionary;

		public RevitImport()
		//------------------
		{
			partsCache = new LoadPartsCache();
			annotationSymbolDWGPrimitives = new Dictionary<int, PrimitiveList>();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		//------------------------------------------------
		{
			// Without the add-in flag the command refuses to start, and returning false keeps
			// OnStart from running.
			if (!Info.RevitAddin) {
				Application.Message.Error("アドインの追加を行ってください。");
				GC.KeepAlive(this);
				return false;
			}

			// Positions are fixed: args[1] is the local file and args[2] the cloud path. With cmd
			// {…,"FromCloud"} and three args, both paths are set and the document counts as new.
			if (cmd.Length >= 4 && cmd[3] == "FromCloud" && args.Length >= 3) {
				cloudFilePath = args[2];
			}
			if (args.Length >= 2) {
				importFileName = args[1];
				isNewDocument = true;
			}

			cmdSelectPoint = new SelectPoint();
			cmdSelectEntity = selectEntity;
			selectEntity.Clear(); // 新規に選択要素を設定するために前回の選択要素をクリア

			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart()
		//----------------------------
		{
			// An empty path means the command was started without arguments, so the user picks a
			// file. Cancelling ends the command before anything is loaded.
			if (string.IsNullOrEmpty(importFileName)) {
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckFileNameLength);
				ofd.InitialDirectory = Application.Parameters.GetDirectory("Doc.OtherDocumentFolder");
				ofd.Filter = "Revit専用レブロリンクファイル (*.RebroLinkFromRevit)|*.RebroLinkFromRevit";
				ofd.RestoreDirectory = true;
				ofd.Title = "読み込み";

				if (Application.ModalDialog.Show(ofd) != DialogResult.OK) {
					CommandEnd();
					return;
				}

				// Saves the chosen folder so the next dialog opens there.
				ValleLia.Application.Parameters.set_String("Doc.OtherDocumentFolder", Path.GetDirectoryName(ofd.FileName));

				importFileName = ofd.FileName;
			}

			// A failed load rolls back pending entity updates and ends the command.
			// OpenImportError is flagged only when this call was meant to open a new document.
			if (!LoadFile(importFileName)) {
				if (isNewDocument) OpenImportError = true;
				CancelUpdateEntities();
				CommandEnd();
				return;
			}

			this.thisDatabase = Database;

			// The bar runs from 0 to 4 in steps of 1. Steps come from this method and, through
			// OnPerformStep, from the PerformStep event of the mappings object.
			Application.ProgressBar.Start(false, "環境設定の読み込み中", 0, 4, 1, 1);
			Application.ProgressBar.PerformStep();
			mepRgfMappings = new RevitMEPRGFMappings(thisDatabase, partsCache);
			mepRgfMappings.PerformStep += new EventHandler(OnPerformStep);

			// Kept in a field as well, because ShowDialog and OnSelectChangedPoint reuse the same
			// dialog instance across point-pick round trips.
			RevitImportSettingsDialog importSettingsDialog = new RevitImportSettingsDialog(this, thisDatabase, partsCache, mepRgfMappings, revitFile, isNewDocument);
			this.importSettingsDialog = importSettingsDialog;
			if (isNewDocument) {
				importSettingsDialog.Text = "Revit専用レブロリンク形式を開く";
			}
			else {
				importSettingsDialog.Text = "Revit専用レブロリンク形式の読み込み";
			}
			importSettingsDialog.FilePath = importFileName;
			// For cloud imports the label shows the cloud file name, while FilePath still points
			// at the local file being read.
			if (!string.IsNullOrEmpty(cloudFilePath)) {
				importSettingsDialog.LabelFileName = Path.GetFileName(cloudFilePath);
			}
			importSettingsDialog.FileVersion = revitFile.LoadFileFormatVersion;
			// FileVersion is set first, so the dialog fills its controls knowing the loaded format
			// version.
			importSettingsDialog.AcquireParameters();

			Application.ProgressBar.PerformStep();

			// The base name comes from the cloud path when there is one, so a cloud import is
			// named after the cloud file rather than the local copy.
			if (string.IsNullOrEmpty(cloudFilePath))
				layoutGroupName = Path.GetFileNameWithoutExtension(importFileName);
			else
				layoutGroupName = Path.GetFileNameWithoutExtension(cloudFilePath);
			string[] layoutGroupOrder = LayoutGroupOrder;
			// The candidate list holds the new unique name at index 0, followed by the existing
			// LayoutGroupOrder. For example, two existing groups give a three-item array.
			string[] names = new string[layoutGroupOrder.Length + 1];
			string ext = Path.GetExtension(importFileName);
			// The base name plus the import file's extension yields a name that replaces the plain
			// file name, and that name is also preselected in the dialog.
			string unique = GetImportUniqueName(layoutGroupName, ext);
			layoutGroupName = unique;
			names[0] = unique;
			for (int i = 0; i < layoutGroupOrder.Length; i++) {
				names[i + 1] = layoutGroupOrder[i];
			}
			importSettingsDialog.SetCandidateLayoutGroupNames(names);
			importSettingsDialog.LayoutGroupName = layoutGroupName;

			// The progress bar is closed before the modal settings dialog appears.
			Application.ProgressBar.End();

			ShowDialog();
		}

		public override void OnEnd()
		//--------------------------
		{
		}

		public override void OnEnterStatus(CommandStatus status)
		//------------------------------
		{
			// Going forward is disabled; the command advances only through the dialog.
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		//---------------------------
		{
			// Any point picked earlier is discarded, so reopening the dialog starts clean.
			cmdSelectPoint.Clear();
			ShowDialog();
		}

		public override void OnBackStatus(CommandStatus status)
		//------------------------------
		{
			// Back stays available, letting the user return to the settings dialog while picking a
			// point.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnSelectChangedPoint()
		//------------------------------------
		{
			// Runs only once a point exists. The first pick becomes the dialog's BasePoint, and
			// the selection is cleared so a later Retry waits for a fresh pick.
			if (cmdSelectPoint.Count > 0) {
				if (this.importSettingsDialog != null) {
					ValleLia.Math.Point point = cmdSelectPoint[0].Point;
					this.importSettingsDialog.BasePoint = point;
					cmdSelectPoint.Clear();
				}
				ShowDialog();
			}
		}

		/// <summary>
		/// Returns the first subset in partsSubSetEntities that passes the three-pipe or two-pipe
		/// refrigerant test, or null if none does. partsSubSetEntities must be filled first, since
		/// foreach over null throws.
		/// </summary>
		public FacPartsSubSet GetRefrigerantSubset(bool is3Pipe)
		//---------------------------
		{
			if (is3Pipe) {
				foreach (FacPartsSubSet partsSubSet in this.partsSubSetEntities) {
					if (partsSubSet.IsRefrigerantPipe3()) {
						GC.KeepAlive(this);
						return partsSubSet;
					}
				}
			}
			else {
				foreach (FacPartsSubSet partsSubSet in this.partsSubSetEntities) {
					if (partsSubSet.IsRefrigerantPipe2()) {
						GC.KeepAlive(this);
						return partsSubSet;
					}
				}
			}

			GC.KeepAlive(this);
			return null;
		}

		private void OnPerformStep(object @object, EventArgs args)
		//---------------------------------------------------------
		{
			// Forwards each mapping step to the shared progress bar started in OnStart.
			Application.ProgressBar.PerformStep();
			GC.KeepAlive(this);
		}

		private BuiltInCategory GetBuiltInCategory(ContentsItem contentsItem, RevitElement element, bool isMainCategory)
		//---------------------------------------
		{
			// A null element or an unknown category ID yields INVALID rather than an exception.
			if (element == null) return BuiltInCategory.INVALID;

			int categoryID = element.CategoryID;
			RevitCategory category = null;
			if (!contentsItem.Contents.Categories.TryGetValue(categoryID, out category)) {
				GC.KeepAlive(this);
				return BuiltInCategory.INVALID;
			}
			// Rev1.0.0 BuiltInCat は親カテゴリのみ
			if (isMainCategory && revitFile.LoadFileFormatVersion >= 0x300) {
				// For the main category of files at format 0x300 or later, a non-zero ParentID
				// swaps in the parent. For example, a sub-category whose ParentID is 5 is reported
				// with category 5's BuiltInCategory string, and INVALID if 5 is not found.
				int parentCategoryID = category.ParentID;
				if (parentCategoryID != 0) {
					if (!contentsItem.Contents.Categories.TryGetValue(parentCategoryID, out category)) {
						GC.KeepAlive(this);
						return BuiltInCategory.INVALID;
					}
				}
			}

			// The stored string must match an enum member name exactly. Enum.Parse throws for an
			// unknown, null or empty string, and the catch turns that into INVALID.
			try {
				string builtInCategoryString = category.BuiltInCategory;
				BuiltInCategory builtInCategory = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), builtInCategoryString);
				return builtInCategory;
			}
			catch (System.Exception) { }

			GC.KeepAlive(this);
			return BuiltInCategory.INVALID;
		}

		private string GetIfcEntityClass(ContentsItem contentsItem, RevitElement element, ValleLia.Entities.Entity entity)
		//---------------------------------------------
		{
			// Only some main categories map straight to an IFC class. Every category that breaks
			// out of the switch, including INVALID, falls through to the entity-type test below.
			BuiltInCategory builtInCategory = GetBuiltInCategory(contentsItem, element, true);
			switch (builtInCategory) {
				case BuiltInCategory.OST_CurtainWallMullions:
					return "IfcMember";
				case BuiltInCategory.OST_StructuralColumns:
				case BuiltInCategory.OST_Columns:
					return "IfcColumn";
				case BuiltInCategory.OST_StructuralFraming:
					return "IfcBeam";
				case BuiltInCategory.OST_StructuralFoundation:
					return "IfcFooting";

				case BuiltInCategory.OST_CurtainWallPanels:
					return "IfcPlate";
				case BuiltInCategory.OST_CableTray:
					break;
				case BuiltInCategory.OST_CableTrayFitting:
					break;
				case BuiltInCategory.OST_Conduit:
					break;
				case BuiltInCategory.OST_ConduitFitting:
					break;
				case BuiltInCategory.OST_ConduitRun:
					break;
				case BuiltInCategory.OST_CableTrayRun:
					break;

				case BuiltInCategory.OST_CommunicationDevices:
					break;
				case BuiltInCategory.OST_DataDevices:
					break;
				case BuiltInCategory.OST_ElectricalCircuit:
					break;
				case BuiltInCategory.OST_ElectricalEquipment:
					break;
				case BuiltInCategory.OST_ElectricalEquipmentTags:
					break;
				case BuiltInCategory.OST_ElectricalFixtures:
					break;
				case BuiltInCategory.OST_FireAlarmDevices:
					break;
				case BuiltInCategory.OST_FireProtection:
					break;
				case BuiltInCategory.OST_LightingDevices:
					break;
				case BuiltInCategory.OST_LightingFixtures:
					break;
				case BuiltInCategory.OST_NurseCallDevices:
					break;
				case BuiltInCategory.OST_SecurityDevices:
					break;
				case BuiltInCategory.OST_TelephoneDevices:
					break;
				case BuiltInCategory.OST_Site:
					return "IfcSite";

				case BuiltInCategory.OST_FabricationDuctwork:
					break;
				case BuiltInCategory.OST_DuctCurves:
					break;
				case BuiltInCategory.OST_DuctCurvesAnnotation:
					break;
				case BuiltInCategory.OST_DuctCurvesTags:
					break;
				case BuiltInCategory.OST_DuctFitting:
					break;
				case BuiltInCategory.OST_DuctInsulations:
					break;
				case BuiltInCategory.OST_DuctLinings:
					break;
				case BuiltInCategory.OST_DuctSystem:
					break;
				case BuiltInCategory.OST_DuctTerminal:
					break;
				case BuiltInCategory.OST_FlexDuctCurves:
					break;
				case BuiltInCategory.OST_FabricationPipework:
					break;
				case BuiltInCategory.OST_PipeAccessory:
					break;
				case BuiltInCategory.OST_PipeCurves:
					break;
				case BuiltInCategory.OST_PipeCurvesAnnotation:
					break;
				case BuiltInCategory.OST_PipeCurvesTags:
					break;
				case BuiltInCategory.OST_PipeFitting:
					break;
				case BuiltInCategory.OST_PipeInsulations:
					break;
				case BuiltInCategory.OST_PipeSegmentAnnotation:
					break;
				case BuiltInCategory.OST_PipeSegments:
					break;
				case BuiltInCategory.OST_FlexPipeCurves:
					break;

				case BuiltInCategory.OST_Ceilings:
					// The returned class name carries the CEILING predefined type as a dotted
					// suffix.
					return "IfcCovering.CEILING.";
				case BuiltInCategory.OST_Floors:
					return "IfcSlab";
				case BuiltInCategory.OST_Roofs:
					return "IfcRoof";
				case BuiltInCategory.OST_Topography:
					break;

				case BuiltInCategory.OST_Doors:
					return "IfcDoor";
				case BuiltInCategory.OST_Windows:
					return "IfcWindow";
				case BuiltInCategory.OST_Walls:
					return "IfcWall";
				case BuiltInCategory.OST_Rooms:
					break;

				case BuiltInCategory.OST_GenericModel:
					break;
				case BuiltInCategory.OST_IOSModelGroups:
					break;
				case BuiltInCategory.OST_SlopeArrow:
					break;
				case BuiltInCategory.OST_StairsRailing:
					return "IfcRailing";
				case BuiltInCategory.OST_Stairs:
					return "IfcStairFlight";
				case BuiltInCategory.OST_StairsLandings:
					break;
				case BuiltInCategory.OST_StairsRuns:
					break;
				case BuiltInCategory.OST_StairsSupports:
					break;

				case BuiltInCategory.OST_Parts:
				default:
					break;
			}

			// Unmapped facility entities get an empty class, while any other unmapped entity
			// becomes IfcBuildingElementProxy. For example, an OST_DuctCurves element on a
			// FacilityEntity returns "".
			if (typeof(ValleLia.Entities.Facility.FacilityEntity).IsInstanceOfType(entity)) {
				GC.KeepAlive(this);
				return "";
			}
			return "IfcBuildingElementProxy";
		}

		private uint GetRevitLayerID(ContentsItem contentsItem, int categoryID, ValleLia.Databases.DbEntity entity)
		//-------------------------------------------------------------------
		{
			// Uses the element-aware overload with a null element.
			return GetRevitLayerID(contentsItem, categoryID, entity, (RevitElement)null);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsRevitCategoryArchitecture(ContentsItem contentsItem, RevitElement element)
		//---------------------------
		{
			// Uses the main (parent) category, so a sub-category counts as architectural when its
			// parent is one of the listed categories.
			BuiltInCategory builtInCategory = GetBuiltInCategory(contentsItem, element, true);
			return (
			builtInCategory == BuiltInCategory.OST_StructuralColumns ||
			builtInCategory == BuiltInCategory.OST_Columns ||
			builtInCategory == BuiltInCategory.OST_StructuralFraming ||
			builtInCategory == BuiltInCategory.OST_StructuralFoundation ||
			builtInCategory == BuiltInCategory.OST_Walls ||
			builtInCategory == BuiltInCategory.OST_Floors ||
			builtInCategory == BuiltInCategory.OST_Ceilings ||
			builtInCategory == BuiltInCategory.OST_Roofs ||
			builtInCategory == BuiltInCategory.OST_Doors ||
			builtInCategory == BuiltInCategory.OST_Windows ||
			builtInCategory == BuiltInCategory.OST_Stairs ||
			builtInCategory == BuiltInCategory.OST_StairsRailing ||
			builtInCategory == BuiltInCategory.OST_CurtainWallMullions ||
			builtInCategory == BuiltInCategory.OST_CurtainWallPanels ||
			builtInCategory == BuiltInCategory.OST_Topography ||
			builtInCategory == BuiltInCategory.OST_Site
			);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsRevitCategoryElectricParts(ContentsItem contentsItem, RevitElement element)
		//---------------------------
		{
			// Uses the main category, as the architecture test does. Only the listed device and
			// fixture categories return true.
			BuiltInCategory builtInCategory = GetBuiltInCategory(contentsItem, element, true);
			return (
			builtInCategory == BuiltInCategory.OST_DataDevices ||
			builtInCategory == BuiltInCategory.OST_NurseCallDevices ||
			builtInCategory == BuiltInCategory.OST_FireAlarmDevices ||
			builtInCategory == BuiltInCategory.OST_LightingFixtures ||
			builtInCategory == BuiltInCategory.OST_LightingDevices ||
			builtInCategory == BuiltInCategory.OST_SecurityDevices ||
			builtInCategory == BuiltInCategory.OST_CommunicationDevices ||
			builtInCategory == BuiltInCategory.OST_ElectricalFixtures ||
			builtInCategory == BuiltInCategory.OST_ElectricalEquipment ||
			builtInCategory == BuiltInCategory.OST_TelephoneDevices);
		}

		private uint GetElectricalLayerNameAndPenColor(ContentsItem contentsItem, string categoryName, ValleLia.Databases.DbEntity entity, RevitElement element, Int16 penColor, Int16 penWidth, Int16 penPattern)
		//-------------------------------------------------------------------
		{
			string elWireType = "";
			RevitMEPSystem system = null;
			// Only wires whose MEP system is an electrical system get a wire type and a new pen
			// colour. Other elements keep the passed penColor and use the category name alone.
			if (element is RevitMEPWire) {
				int systemID = ((RevitMEPWire)element).MEPSystemID;
				if (contentsItem.Contents.MEPSystems.TryGetValue(systemID, out system)) {
					if (system is RevitElectricalSystem) {
						string systemType = ((RevitElectricalSystem)system).ElectricalSystemType;
						// Each system type sets a name prefix and overrides the pen colour.
						// Unrecognized types fall to "その他" with colour 84.
						if (systemType == "Data") {
							elWireType = "情報";
							penColor = 190;
						}
						else if (systemType == "PowerCircuit") {
							elWireType = "電力";
							penColor = 84;
						}
						else if (systemType == "Telephone") {
							elWireType = "電話";
							penColor = 190;
						}
						else if (systemType == "Security") {
							elWireType = "セキュリティ";
							penColor = 190;
						}
						else if (systemType == "FireAlarm") {
							elWireType = "自動火災報知";
							penColor = 11;
						}
						else if (systemType == "NurseCall") {
							elWireType = "ナースコール";
							penColor = 30;
						}
						else if (systemType == "Controls") {
							elWireType = "動力";
							penColor = 245;
						}
						else if (systemType == "Communication") {
							elWireType = "通信";
							penColor = 190;
						}
						else if (systemType == "PowerBalanced") {
							elWireType = "受変電";
							penColor = 84;
						}
						else if (systemType == "PowerUnBalanced") {
							elWireType = "受変電";
							penColor = 84;
						}
						else {
							elWireType = "その他";
							penColor = 84;
						}
					}
				}
			}

			string elayerName;
			// For example, a PowerCircuit wire in category "C" gets layer "電力(C)" with pen 84,
			// while a non-wire gets plain "C".
			if (String.IsNullOrEmpty(elWireType))
				elayerName = categoryName;
			else
				elayerName = elWireType + "(" + categoryName + ")";

			// Every electrical layer goes into the work group
			// "<ceqLayerGrpName>.RebroLinkFromRevit", and its layout name adds "（設備）".
			string workGroupName = ceqLayerGrpName + ".RebroLinkFromRevit";
			string layoutName = workGroupName + "（設備）";

			uint layerID = GetLayerID(DrwLayer.LayerCategory.Facility, elayerName, layoutName, penColor, penWidth, penPattern, penWidth, penPattern, workGroupName);
			DrwLayer layer = Layers.FindLayer(layerID);
			// A purpose is assigned only to layers that have none (PurposeID 0) and whose entity
			// is a drawing Layer. The loop does not break, so the last purpose passing IsElWire
			// sets both PurposeID and PartsSubSetID.
			if (layer != null && layer.PurposeID == 0) {
				ValleLia.Entities.Entity e = FindEntity(layerID) as ValleLia.Entities.Entity;
				if (e is ValleLia.Entities.Drawing.Layer) {
					foreach (DbEntity purposeEntity in this.purposeEntities) {
						FacPurpose purpose = purposeEntity as FacPurpose;
						if (purpose != null && purpose.IsElWire()) {
							layer.PurposeID = purpose.ID;
							layer.PartsSubSetID = purpose.SubSetID;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return layerID;
		}

		private DrwPaintFlags GetPaintFlag(RevitElement element)
		//--------------------------
		{
			// Line and label elements of wires, pipes and ducts skip SHX text when painted, and
			// every other element gets no flags. The element must not be null.
			if (element.ElementType == ElementTypes.ElectricWire ||
			element.ElementType == ElementTypes.PipeLine ||
			element.ElementType == ElementTypes.DuctLine ||
			element.ElementType == ElementTypes.ElectricWireLabel ||
			element.ElementType == ElementTypes.PipeLineLabel ||
			element.ElementType == ElementTypes.DuctLineLabel ||
			element.ElementType == ElementTypes.DuctPointLabel
			) {
				GC.KeepAlive(this);
				return DrwPaintFlags.ExcludeShxText;
			}
			return 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetBaseFloorName(ContentsItem contentsItem, int levelID, ref string floorName)
		//--------------------------------
		{
			// floorName is written in both cases. An unknown level yields the placeholder name and
			// false, so callers can still use the name while knowing the lookup failed.
			if (!contentsItem.LevelNames.TryGetValue(levelID, out floorName)) {
				floorName = "フロア未設定";
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		private void ShowDialog()
		//----------------------
		{
			bool isVectorUpdate = false; // ベクトル参照更新フラグ

			// OK imports and ends the command, and Retry hands control to point selection without
			// ending it. Any other result saves the debug parameters and cancels.
			switch (Application.ModalDialog.Show(this.importSettingsDialog)) {
			case DialogResult.OK:
				this.importSettingsDialog.UpdateParameters();
				// UpdateParameters runs before the load, so LoadEntities sees the settings just
				// confirmed. The command ends whether the load succeeds or not.
				if (!LoadEntities(ref isVectorUpdate)) {
					if (isNewDocument) OpenImportError = true;
					CancelUpdateEntities();
				}
				CommandEnd();
				break;

			case DialogResult.Retry:
				// Setting SelectItem makes the framework wait for a point pick.
				// OnSelectChangedPoint then stores it and calls ShowDialog again, forming a loop
				// until OK or cancel.
				base.SelectItem = cmdSelectPoint;
				break;

			default:
				this.importSettingsDialog.UpdateDebugParameters();
				if (isNewDocument) OpenImportError = true;
				CancelUpdateEntities();
				CommandEnd();
				break;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool OnUpdateProgress(int progressPosition)
		//----------------------------------
		{
			// Moves the shared progress bar and passes the result of Set straight back to the
			// caller.
			bool notCanceled = Application.ProgressBar.Set(progressPosition);
			GC.KeepAlive(this);
			return notCanceled;
		}
	}
}
