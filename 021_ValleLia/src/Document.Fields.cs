/*
 * Holds everything one open drawing keeps in the program: its database and file information, its
 * command and child window state, display and calculation caches, and its panels. The constructor
 * creates the database first, then the viewport panels, whose layouts and viewports it registers
 * in that database, and then the other panels, each handed this document. The remaining members
 * expose this state. Most drawing-document overrides forward directly to the database or to
 * documentInfo, while the command-related ones read the running command and fall back to the
 * document's own values when no command is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.DockingBar;
using ValleLia.Tools;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia
{
	/// <summary>
	/// The state of a drawing open in the program: its database, its information, its commands and
	/// its panels (each moved into the main window's docking bars while the document is active),
	/// and the members of the drawing document that read them.
	/// </summary>
	public partial class Document : ValleLia.Databases.Document
	{
		// 新規図面の番号 (all documents of the program count on one number)
		private static int newDocumentCounter;

		/// <summary>
		/// Set once in the constructor and only read afterwards, through BatchOpenType.
		/// </summary>
		private readonly BatchOpenType batchOpenType;
		private readonly Database database;
		/// <summary>
		/// Name, Title, FileName, the cloud paths and ImportFileName all read from this object. It
		/// is created with the document, so those properties never meet a null documentInfo, even
		/// before a file is opened.
		/// </summary>
		private DocumentInfo documentInfo = new DocumentInfo();
		/// <summary>
		/// Null until it is set; PartsSearchBar checks for this and returns null rather than
		/// throwing.
		/// </summary>
		private MainForm mainForm;
		private CloudStorageFileManager cloudStorageFileManager;	// this program's manager (ValleLia.CloudStorageFileManager)
		private FileStream fileStream;
		/// <summary>
		/// IsWorksharing is true exactly when this field is non-null.
		/// </summary>
		private Worksharing worksharing;
		private object undoHead;
		private DateTime checkTimeWorksharingFile;
		private bool stopAppendTemporaryWorksharing;
		/// <summary>
		/// The field initializer takes the time when the document object is constructed.
		/// </summary>
		private DateTime lastAutoBackupTime = DateTime.Now;
		private bool isClosed;

		// コマンド
		private readonly PropertyCommand propertyCommand = new PropertyCommand();
		/// <summary>
		/// The command whose prompt, select mode and drawing-mode flags the properties below read;
		/// null means no command is running, and those properties then return the document's
		/// defaults.
		/// </summary>
		private Command activeCommand;
		private Command command;
		private Command subCommand;
		/// <summary>
		/// A stack, so the most recently pushed inner command is the first one taken off.
		/// </summary>
		private readonly Stack<Command> innerCommands = new Stack<Command>();
		/// <summary>
		/// A queue, so command strings come out in the order they were added.
		/// </summary>
		private readonly Queue<string> commandQueue = new Queue<string>();
		private readonly Dictionary<string, object> commandParameters = new Dictionary<string, object>();
		private bool isQueuedCommandExecutionEnabled;
		private readonly List<string> idleCommand = new List<string>();
		private SelectEntity emptySelectEntity = new SelectEntity();
		private string lastRibbonPageName;

		// 子ウインドウ
		private readonly List<ChildForm> childForms = new List<ChildForm>();
		/// <summary>
		/// ActiveDrawingPanel returns this form's drawing panel, or null when no child form is
		/// active.
		/// </summary>
		private ChildForm activeChildForm;
		private int childFormCounter;

		// 表示
		private DrawingMode drawingMode = DrawingMode.Model;
		private DrawingMode lastSelectDrawingMode;
		private bool lastDrawDisableColorByDrawingMode;
		private uint currentLayoutID;
		/// <summary>
		/// SelectEntityKeys hands out this same instance rather than a copy, so callers see and
		/// change the live selection.
		/// </summary>
		private EntityKeys selectEntityKeys = new EntityKeys();
		private readonly Trackers trackers = new Trackers();
		private Tracker activeTracker;
		private Viewport activeViewport;
		private Viewport activeShadingPositionViewport;
		private Viewport scrollViewport;
		private bool backupGridForViewportBarOrbit;
		private bool backupFloorHeightLineForViewportBarOrbit;
		private bool backupArchiBaseLineForViewportBarOrbit;
		private readonly RubberItems rubberItems = new RubberItems();
		private readonly RubberItems calculationRubberItems = new RubberItems();
		private RubberOfMarker markerRubberItem;
		private RubberOfPartsSearch partsSearchRubberItem;
		private RubberOfPickup pickupRubberItem;
		private UInt32CollectionDictionary blinkIDsDictionary;
		private bool benchmark;
		private DateTime benchmarkStartTime;
		private bool crackingException;

		// 計算用キャッシュ
		private SleeveCreatePurposeDataArg sleeveCreatePurposeDataArg;
		private FireCompartmentPenetrationArgs fireCompartmentPenetrationArgs;
		/// <summary>
		/// Starts true while the three room specification lookups below are still empty.
		/// </summary>
		private bool roomSpecificationCacheInvalid = true;
		private readonly Lookup<FloorAndRoomKeyPair, EntityKey> roomSpecificationRoomsCache = new Lookup<FloorAndRoomKeyPair, EntityKey>();
		private readonly Lookup<FloorAndRoomKeyPair, EntityKey> roomSpecificationRoomEquipmentsCache = new Lookup<FloorAndRoomKeyPair, EntityKey>();
		private readonly Lookup<string, EntityKey> roomSpecificationKeyedEquipmentsCache = new Lookup<string, EntityKey>();

		// パネル
		private readonly ViewportPanel[] viewportPanels = new ViewportPanel[Viewport.ViewportBarCount];
		/// <summary>
		/// These panels are readonly and are assigned only in the constructor; only
		/// roomSpecificationPanel may be left null there.
		/// </summary>
		private readonly ZoomPanel zoomPanel;
		private readonly LayersPanel layersPanel;
		private readonly PartsSearchPanel partsSearchPanel;
		private readonly MarkerPanel markerPanel;
		private readonly InterferencePanel interferencePanel;
		private readonly EntityTreePanel entityTreePanel;
		private readonly ProgressManagementPanel progressManagementPanel;
		private readonly RoomSpecificationPanel roomSpecificationPanel;
		private readonly SmokeExhaustAreaPanel smokeExhaustAreaPanel;
		private readonly SimulationPanel simulationPanel;
		private readonly HvacMeasurePanel hvacMeasurePanel;
		/// <summary>
		/// Keyed by name; get_DebugPanel returns null for any name that is not present.
		/// </summary>
		private readonly Dictionary<string, UserControl> debugPanels = new Dictionary<string, UserControl>();

		/// <summary>
		/// Makes the document's database and the panels that show it; Open or NewOpen then loads it
		/// and gives it a window.
		/// </summary>
		/// <param name="batchOpenType">how the drawing is opened (by hand, restored, by a batch run)</param>
		public Document(BatchOpenType batchOpenType)
		{
			// The database is created before any panel, because the viewport panels register into
			// it and several other panels are constructed with it.
			this.batchOpenType = batchOpenType;
			this.database = new Database(this);

			// One panel is made per viewport bar, Viewport.ViewportBarCount in all, and
			// get_ViewportPanel bounds its index by this same array length.
			for (int i = 0; i < viewportPanels.Length; i++)
			{
				viewportPanels[i] = new ViewportPanel();
				// Initialize runs with the panel's index before the panel's Layout and Viewport
				// are read and added to the database.
				viewportPanels[i].Initialize(this, i);
				// The around view's layout and viewport are looked up in the database (its export, print, viewport bar).
				database.Layouts.Add(viewportPanels[i].Layout);
				database.Viewports.Add(viewportPanels[i].Viewport);
			}
			// The panels receive this document while it is still being constructed, so at that
			// point mainForm is null and documentInfo holds only its defaults.
			zoomPanel = new ZoomPanel();
			zoomPanel.Initialize(this);
			// The layers panel is given a database wrapper built from both this document and its
			// database.
			layersPanel = new LayersPanel(new LayersPanelDatabase(this, database));
			partsSearchPanel = new PartsSearchPanel();
			partsSearchPanel.Document = this;
			// The parts search panel is wired through properties rather than its constructor; both
			// the document and its database wrapper are set before the constructor returns.
			partsSearchPanel.PartsSearchPanelDatabase = new PartsSearchPanelDatabase(this, database);
			markerPanel = new MarkerPanel(this);
			interferencePanel = new InterferencePanel();
			entityTreePanel = new EntityTreePanel();
			entityTreePanel.Document = this;
			progressManagementPanel = new ProgressManagementPanel(this);
			// The academic edition has no room specification panel (Activated and Close skip it).
			if (!Application.Info.AcademicOption)
				roomSpecificationPanel = new RoomSpecificationPanel(this);
			smokeExhaustAreaPanel = new SmokeExhaustAreaPanel(this);
			simulationPanel = new SimulationPanel();
			hvacMeasurePanel = new HvacMeasurePanel(this, database);
		}

		/// <summary>
		/// The worksharing document this one is opened beside (its windows and temporary are shared).
		/// </summary>
		public Document WorksharingDocument { get; set; }

		public MainForm MainForm => mainForm;
		public DocumentInfo DocumentInfo => documentInfo;
		// The running command's prompt, for the status bars.
		public string CommandOperationMessage => activeCommand != null ? activeCommand.OperationMessage : string.Empty;
		public bool IsClosed => isClosed;
		public ChildForm ActiveChildForm => activeChildForm;
		public int ChildFormCount => childForms.Count;
		public string ImportFileName => documentInfo.ImportFileName;
		/// <summary>
		/// Comparing through object casts checks reference identity, so any == overload on Command
		/// is bypassed; the result is true only while the running command is this document's own
		/// propertyCommand instance.
		/// </summary>
		public bool IsActivePropertyCommand => (object)activeCommand == (object)propertyCommand;
		/// <summary>
		/// Drawing mode changes are allowed whenever no command is running; otherwise the running
		/// command decides.
		/// </summary>
		public bool EnableDrawingModeChange => activeCommand == null || activeCommand.EnableDrawingModeChange;

		/// <summary>
		/// While set, the drawing panels of the document's windows are not painted (a drawing being
		/// opened paints once it is loaded).
		/// </summary>
		public bool NoPaintDrawingPanel
		{
			// Returns the stored flag, not the value read back from each form.
			get { return noPaintDrawingPanel; }
			set
			{
				// The flag is stored first and then pushed to the drawing panel of every child
				// form currently in the list.
				noPaintDrawingPanel = value;
				foreach (ChildForm childForm in childForms)
					childForm.DrawingPanel.NoPaint = value;
			}
		}
		private bool noPaintDrawingPanel;

		/// <summary>
		/// Walking through the shading position (construction support); its mark is drawn on the
		/// viewport borders.
		/// </summary>
		public bool ShadingWalkMode { get; set; }

		#region 開く (the main window opens drawings as the container of their child windows)
		/// <summary>
		/// The container is cast to MainForm, so any other IChildFormContainer throws
		/// InvalidCastException; only the main window can host these drawings.
		/// </summary>
		public bool NewOpen(IChildFormContainer container, string layoutCreateItemName) => NewOpen((MainForm)container, layoutCreateItemName);
		public bool Open(IChildFormContainer container, string filename, bool isUnitTemplate) => Open((MainForm)container, filename, isUnitTemplate);
		public bool OpenFromCloud(IChildFormContainer container, ValleLia.Web.CloudStorage.IFile file, bool readOnly) => OpenFromCloud((MainForm)container, file, readOnly);
		public bool RestoreOpen(IChildFormContainer container, DocumentInfo info) => RestoreOpen((MainForm)container, info);
		#endregion

		#region the drawing document's members

		public override Database Database => database;
		public override BatchOpenType BatchOpenType => batchOpenType;
		public override bool IsWorksharing => worksharing != null;
		public override ValleLia.Web.CloudStorage.CloudStorageFileManager CloudStorageFileManager => cloudStorageFileManager;

		public override string Name => documentInfo.Name;
		public override string Title => documentInfo.Title;
		public override string FileName => documentInfo.FileName;
		public override string CloudStorageService => documentInfo.CloudStorageService;
		public override string CloudStoragePath => documentInfo.CloudStoragePath;
		/// <summary>
		/// MarshalAs U1 marshals the bool as one byte across interop. A file counts as a cloud file
		/// when its service name is non-empty.
		/// </summary>
		public override bool IsCloudStorageFile { [return: MarshalAs(UnmanagedType.U1)] get { return !string.IsNullOrEmpty(documentInfo.CloudStorageService); } }

		/// <summary>
		/// The drawing's file lies in a folder on this machine (not a new drawing, not a cloud file).
		/// </summary>
		public override bool ValidFileFolder
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Cloud files and drawings with no file name, such as unsaved new ones, are
				// rejected before any path is parsed.
				if (IsCloudStorageFile || string.IsNullOrEmpty(documentInfo.FileName)) return false;
				// GetDirectoryName gives null for a root path and an empty string for a bare name,
				// and both lead to false. For example, D:\work\plan gives D:\work, which is true
				// only if that folder exists.
				string folder = Path.GetDirectoryName(documentInfo.FileName);
				return !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
			}
		}

		/// <summary>
		/// The temporary folder of the drawing's embedded files, made once a document, as the PDF
		/// and image folders are.
		/// </summary>
		public override string EmbeddedFilesFolderPath
		{
			get
			{
				// The path is chosen on first read and stored in documentInfo, so later reads
				// return the same path; this getter only builds the path and creates nothing on
				// disk.
				if (string.IsNullOrEmpty(documentInfo.EmbeddedFilesFolderPath))
					documentInfo.EmbeddedFilesFolderPath = Path.Combine(Application.Directories.Temporary, "Embedded_" + ValleLia.Math.GUID.NewID);
				return documentInfo.EmbeddedFilesFolderPath;
			}
		}

		public override SettingsProvider Settings => database.Settings;
		public override SettingsProvider Parameters => database.Parameters;
		public override Layers Layers => database.Layers;
		public override Layers get_ExternalLayers(uint externalID)
		{
			Database external;
			// Returns null when externalID is not among the external reference databases.
			return database.ExternalReferenceDatabases.GetDatabases().TryGetValue(externalID, out external) ? external.Layers : null;
		}
		public override uint[] LayoutOrder => database.LayoutOrder;
		public override Layout get_Layout(uint layoutID) => database.Layouts[layoutID];
		public override uint CurrentLayoutID => database.CurrentLayoutID;
		public override string CurrentLayoutTabGroup => database.CurrentLayoutTabGroup;
		public override ArchiBaseLineList this[uint id] => database.get_ArchiBaseLineList(id);
		public override Opacities LayerOpacities => database.LayerOpacities;
		public override ExternalOpacities ExternalLayerOpacities => database.ExternalLayerOpacities;
		public override ValleLia.Tools.CheckModeSetting CheckModeSetting => database.CheckModeSetting;
		public override FloorHeightSetting FloorHeightSetting => database.FloorHeightSetting;
		public override ValleLia.Tools.ExternalReferenceSetting ExternalReferenceSetting => database.ExternalReferenceSetting;
		public override ValleLia.Tools.MarkerManagementInfos MarkerManagementInfos => database.MarkerManagementInfos;
		public override ValleLia.Tools.PartsOutlineSettings PartsOutlineSettings => database.PartsOutlineSettings;
		public override ValleLia.Tools.RoomSpecificationSettings RoomSpecificationSettings => database.RoomSpecificationSettings;
		public override ValleLia.Tools.SmokeExhaustAreaSetting SmokeExhaustAreaSetting => database.SmokeExhaustAreaSetting;
		public override SmokeExhaustAreas SmokeExhaustAreas => database.SmokeExhaustAreas;
		public override ValleLia.Tools.SimulationDocument get_SimulationDocument(ValleLia.Tools.SimulationClassification classification) => database.get_SimulationDocument(classification);
		public override int UndoCount => database.UndoCount;
		public override int RedoCount => database.RedoCount;
		public override ToFilderInfo ToFilderInfo { get; set; }
		public override ToRebroToGoInfo ToRebroToGoInfo { get; set; }

		public override DrawingMode DrawingMode => drawingMode;
		// The running command's select item decides the mode and the greying (Command.SelectDrawingMode).
		public override DrawingMode SelectDrawingMode => activeCommand != null ? activeCommand.SelectDrawingMode : drawingMode;
		/// <summary>
		/// True whenever no command is running; otherwise the running command decides.
		/// </summary>
		public override bool DrawDisableColorByDrawingMode => activeCommand == null || activeCommand.DrawDisableColorByDrawingMode;
		public override EntityKeys SelectEntityKeys => selectEntityKeys;
		public override DrawingPanel ActiveDrawingPanel => activeChildForm != null ? activeChildForm.DrawingPanel : null;

		/// <summary>
		/// A number outside 0 to ViewportBarCount-1 gives null instead of throwing.
		/// </summary>
		public override ViewportPanel get_ViewportPanel(int no) => (0 <= no && no < viewportPanels.Length) ? viewportPanels[no] : null;
		public override ZoomPanel ZoomPanel => zoomPanel;
		public override LayersPanel LayersPanel => layersPanel;
		public override PartsSearchPanel PartsSearchPanel => partsSearchPanel;
		public override DockingBarPartsSearch PartsSearchBar => mainForm != null ? mainForm.PartsSearchBar : null;
		public override MarkerPanel MarkerPanel => markerPanel;
		public override InterferencePanel InterferencePanel => interferencePanel;
		public override EntityTreePanel EntityTreePanel => entityTreePanel;
		public override ProgressManagementPanel ProgressManagementPanel => progressManagementPanel;
		/// <summary>
		/// Null in the academic edition, because the constructor skips creating this panel there.
		/// </summary>
		public override RoomSpecificationPanel RoomSpecificationPanel => roomSpecificationPanel;
		public override SmokeExhaustAreaPanel SmokeExhaustAreaPanel => smokeExhaustAreaPanel;
		public override SimulationPanel SimulationPanel => simulationPanel;
		public override ValleLia.Drawing.HvacMeasurePanel HvacMeasurePanel => hvacMeasurePanel;
		/// <summary>
		/// Always the panel of the same propertyCommand instance, whichever command is running.
		/// </summary>
		public override Control ReadOnlyPropertyPanel => propertyCommand.Panel;
		public override UserControl get_DebugPanel(string name)
		{
			UserControl panel;
			return debugPanels.TryGetValue(name, out panel) ? panel : null;
		}

		#endregion
	}
}
