/*
 * Lets the user put a drawing frame into layouts of the open drawing in one of two ways: by
 * loading a frame saved in the local or shared Frames folder, or by referencing an external
 * drawing file, local or online, whose layouts are mapped onto this document's layouts. The caller
 * sets the public fields, adds rows with AddLayout, passes layers and entities, then calls
 * Initialize to read frames, restore saved choices and list reference layouts. Check marks are
 * bool Tags on each row's first cell; in reference mode they mirror
 * frameExternalReferenceSetting.ReferenceLayouts, keyed by document layout ID. Closing with OK
 * saves the choices and prunes unresolved mappings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Web.CloudStorage;
using ValleLia.Web.OAuth;
using Application = ValleLia.Application;
using ControlPaint = ValleLia.Forms.ControlPaint;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using RadioButton = System.Windows.Forms.RadioButton;
using Document = ValleLia.Databases.Document;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands
{
	public partial class LoadFrameDialog : Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Pairs the heading of one frame file with the entities read after it. The items of
		/// frameComboBox are these packs, so ToString supplies the text the list shows. Entities
		/// stays null when reading them failed, and flatButtonEdit_ButtonClick hands only packs
		/// with entities to the edit dialog.
		/// </summary>
		public class TagFramePack
		{
			public FrameInfo FrameInfo;

			public DbEntities Entities;

			public override string ToString()
			{
				string result = FrameInfo.ToString();
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// When set, SetLayer sorts the normal layers with it and copies its SortReverse into the
		/// layer box; when null, the layers keep the order of the layer collection.
		/// </summary>
		public LayerComparer Comparer;

		public Document Document;

		/// <summary>
		/// Base for making reference-file paths absolute or relative. GetAbsolutePath and
		/// GetRelatePath use it only when the file's storage service matches
		/// DocumentCloudStorageService: both empty, or equal ignoring case.
		/// </summary>
		public string DocumentBasePath;

		/// <summary>
		/// Storage service key of the open document, empty or null for a local document. It is
		/// compared with the reference file's service to decide whether DocumentBasePath applies.
		/// </summary>
		public string DocumentCloudStorageService;

		private System.Windows.Forms.Label label3;

		private DataGridView dataGridViewLayout;

		private Button okButton;

		private Button cancelButton;

		private ValueBox frameComboBox;

		private System.Windows.Forms.Label label6;

		private LayerComboBox2 layerComboBox;

		private FlatButton flatButtonEdit;

		private RadioButton radioButtonDataLocal;

		private ValleLia.Forms.Controls.Label labelSharingPath;

		private RadioButton radioButtonDataSharing;

		private RadioButton radioButtonLoadFrame;

		private RadioButton radioButtonReferenceFrame;

		private System.Windows.Forms.CheckBox checkBoxEmbedFile;

		private ValueBox comboBoxReferenceFilePath;

		private FlatButton buttonSelectAllOff;

		private FlatButton buttonSelectAll;

		private HelpIcon helpIcon2;

		private ValueBox comboBoxSaveType;

		private DataGridView dataGridViewReferenceLayout;

		private HelpIcon helpIcon1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private FlatButton flatButtonReplaceText;

		private TabControl frameTabControl;

		private TabPage loadTabPage;

		private Panel loadSharingPathPanel;

		private TabPage referenceFileTabPage;

		private TabPage referenceLayoutTabPage;

		private Panel loadFramePanel;

		private FlatButton buttonReloadFile;

		private DataGridViewImageColumn checkColumn;

		private DataGridViewTextBoxColumn nameColumn;

		private DataGridViewTextBoxColumn paperColumn;

		private DataGridViewTextBoxColumn frameColumn;

		private ValleLia.Forms.Controls.CheckBox checkBoxDeleteLayerEntity;

		private SplitFlatButton buttonSelectFile;

		private ContextMenuStrip contextMenuSelectFile;

		private ToolStripMenuItem contextMenuItemCloud;

		private IContainer components;

		/// <summary>
		/// Frames of the folder the dialog currently shows, local or shared, in frame-order
		/// sequence; LoadFile replaces the list as a whole.
		/// </summary>
		private List<TagFramePack> framePacks;

		/// <summary>
		/// Frames of the folder not currently shown, kept by radioButtonData_CheckedChanged so that
		/// a later switch back can swap the lists instead of reading the files again.
		/// </summary>
		private List<TagFramePack> backFramePacks;

		/// <summary>
		/// Frame name chosen in the other data mode; it is swapped with the current choice on each
		/// mode change and written under that mode's parameter key by UpdateParameters.
		/// </summary>
		private string backSelectedName;

		/// <summary>
		/// Entity values scanned by layerComboBox_SelectedChanged to find layouts that already hold
		/// entities on the chosen layer. SetEntities has to supply them before a layer is chosen,
		/// because the handler enumerates them directly.
		/// </summary>
		private Dictionary<uint, DbEntity>.ValueCollection entities;

		/// <summary>
		/// Layout creation items of the current folder, read by LoadFile and handed to
		/// EditFramesDialog; backLayoutCreateItems holds the copy for the other folder.
		/// </summary>
		private LayoutCreateItems layoutCreateItems;

		private LayoutCreateItems backLayoutCreateItems;

		private PreviewKeyDownEventHandler previewKeyDownDelegate;

		/// <summary>
		/// Data mode whose files are currently loaded, true for shared.
		/// radioButtonData_CheckedChanged compares it with the radio buttons and acts only when
		/// they differ, so the CheckedChanged events of both buttons lead to a single reload.
		/// </summary>
		private bool sharingModeNewDocument;

		/// <summary>
		/// Database of the reference file as supplied by the caller; when set,
		/// LoadExternalReference fills the reference layout grid from it without reading the file.
		/// </summary>
		private Database frameExternalReferenceDatabase;

		/// <summary>
		/// Holds the reference file name, service, file ID, path kind and embed flag, plus
		/// ReferenceLayouts: a dictionary keyed by this document's layout ID whose values name a
		/// layout of the referenced file by ID and full name.
		/// </summary>
		private FrameExternalReferenceSetting frameExternalReferenceSetting;

		/// <summary>
		/// Set when the reference file was re-read, or when the reference was cleared on close; the
		/// caller reads it through Reload.
		/// </summary>
		private bool reload;

		/// <summary>
		/// While true, DataGridViewReferenceLayout_SelectionChanged and
		/// ComboBoxSaveType_SelectedIndexChanged do nothing, so grid rebuilds and row selections
		/// made by code do not rewrite the marks or the setting.
		/// </summary>
		private bool noEvent;

		/// <summary>
		/// Row of the last layout added with load set. It is the row checked when load mode is
		/// shown, and the layout mapped when a new reference file is chosen.
		/// </summary>
		private int currentLayoutIndex;

		private TagFramePack framePack;

		/// <summary>
		/// Text items of the selected frame; the result of the text-replace dialog replaces them,
		/// and GetTextInfos returns them.
		/// </summary>
		private List<FrameInfo.TextInfo> textInfos;

		/// <summary>
		/// Set while ComboBoxReferenceFilePath_Leave runs, so that a Leave or DropDownSelected
		/// raised during that run returns at once. The handler changes the box value itself and can
		/// show an error message box through ReloadReferenceFile.
		/// </summary>
		private bool enabledComboLeaveEvent;

		/// <summary>
		/// Service key of the current reference file; empty or null means a local file. It decides
		/// which paths are made relative and how the path box is drawn.
		/// </summary>
		private string cloudStorageService;

		/// <summary>
		/// Online file ID of the current reference file, passed to lookups so that the file is
		/// found by ID before trying its path.
		/// </summary>
		private string cloudStorageIdentifier;

		/// <summary>
		/// True when reference mode is chosen. Setting it checks one radio button and clears the
		/// other, and their CheckedChanged handlers run ChangeLoadFrameType.
		/// </summary>
		public bool ReferenceFile
		{
			get
			{
				bool result = radioButtonReferenceFrame.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				radioButtonLoadFrame.Checked = !value;
				radioButtonReferenceFrame.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// True when shared data is chosen. Setting it raises radioButtonData_CheckedChanged, which
		/// reloads the frames when the mode differs from sharingModeNewDocument.
		/// </summary>
		public bool SharingModeChecked
		{
			get
			{
				bool result = radioButtonDataSharing.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				radioButtonDataLocal.Checked = !value;
				radioButtonDataSharing.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Name of the selected frame, or null when none is selected. The setter selects the first
		/// frame with that name; an unknown name, including an empty one, leaves the selection as
		/// it was.
		/// </summary>
		public string SelectedFrameName
		{
			get
			{
				if (frameComboBox.SelectedItem is TagFramePack tagFramePack)
				{
					return tagFramePack.FrameInfo.Name;
				}
				GC.KeepAlive(this);
				return null;
			}
			set
			{
				foreach (object item in (IEnumerable)frameComboBox.Items)
				{
					if (item is TagFramePack tagFramePack && tagFramePack.FrameInfo.Name == value)
					{
						frameComboBox.SelectedItem = item;
						break;
					}
				}
				GC.KeepAlive(this);
			}
		}

		public string SelectedFrameFileName
		{
			get
			{
				if (frameComboBox.SelectedItem is TagFramePack tagFramePack)
				{
					return tagFramePack.FrameInfo.FileName;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		public int FrameCount
		{
			get
			{
				int count = framePacks.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public Colors Colors
		{
			set
			{
				layerComboBox.Colors = value;
			}
		}

		/// <summary>
		/// Setting null selects the first layer when the box has any, and clears the selection only
		/// when it has none.
		/// </summary>
		public Layer Layer
		{
			get
			{
				Layer selectedLayer = layerComboBox.SelectedLayer;
				GC.KeepAlive(this);
				return selectedLayer;
			}
			set
			{
				if (value != null)
				{
					layerComboBox.SelectedLayer = value;
				}
				else if (layerComboBox.Layers != null && layerComboBox.Layers.Count > 0)
				{
					layerComboBox.SelectedLayer = layerComboBox.Layers[0];
				}
				else
				{
					layerComboBox.SelectedLayer = value;
				}
				GC.KeepAlive(this);
			}
		}

		public FrameInfo FrameInfo
		{
			get
			{
				if (frameComboBox.SelectedItem is TagFramePack tagFramePack)
				{
					return tagFramePack.FrameInfo;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		public DbEntities FrameEntities
		{
			get
			{
				if (frameComboBox.SelectedItem is TagFramePack tagFramePack)
				{
					return tagFramePack.Entities;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		public FrameExternalReferenceSetting FrameExternalReferenceSetting
		{
			get
			{
				return frameExternalReferenceSetting;
			}
			set
			{
				frameExternalReferenceSetting = value;
			}
		}

		public Database FrameExternalReferenceDatabase
		{
			get
			{
				return frameExternalReferenceDatabase;
			}
			set
			{
				frameExternalReferenceDatabase = value;
			}
		}

		public bool Reload => reload;

		/// <summary>
		/// Save type index 1 stores a path relative to the document and index 0 an absolute path,
		/// matching how LoadExternalReference maps the setting onto the indices.
		/// </summary>
		public bool IsSaveTypeRelatePath
		{
			get
			{
				bool result = comboBoxSaveType.SelectedIndex == 1;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Save type index 2 stores the online file ID; this item exists only while the reference
		/// file is on online storage, as kept by UpdateSaveTypeComboBox.
		/// </summary>
		public bool IsFileIdReference
		{
			get
			{
				bool result = comboBoxSaveType.SelectedIndex == 2;
				GC.KeepAlive(this);
				return result;
			}
		}

		public bool IsDeleteLayerEntity
		{
			get
			{
				bool @checked = checkBoxDeleteLayerEntity.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
		}

		/// <summary>
		/// If any setup step throws, the finally block disposes the half-built form before the
		/// exception leaves the constructor.
		/// </summary>
		public LoadFrameDialog()
		{
			bool constructed = false;
			try
			{
				InitializeComponent();
				base.FormBorderStyle = FormBorderStyle.Sizable;
				Application.DpiHelper.SetupDefaultFont(this);
				base.MinimumSize = base.Size;
				if (!Application.SharingSettings.SelectedSharingDocument)
				{
					// Without sharing for documents, the sharing panel is hidden and the frame
					// panel moves up by that panel's height. For example, a frame panel at y 80
					// with a 40-high sharing panel ends at y 40.
					loadSharingPathPanel.Visible = false;
					Point location = loadFramePanel.Location;
					Point point = loadFramePanel.Location;
					int y = location.Y - loadSharingPathPanel.Height;
					loadFramePanel.Location = new Point(point.X, y);
				}
				labelSharingPath.PathEllipsis = true;
				labelSharingPath.Text = Application.SharingSettings.PathDocument;
				labelSharingPath.Visible = Application.SharingSettings.SharingModeDocument;
				framePacks = new List<TagFramePack>();
				layoutCreateItems = new LayoutCreateItems();
				// sharingModeNewDocument is set before SharingModeChecked, so the CheckedChanged
				// handler sees no change and does not reload the frame files from inside the
				// constructor.
				byte b = (byte)(Application.SharingSettings.SharingModeDocument ? 1u : 0u);
				sharingModeNewDocument = b != 0;
				SharingModeChecked = b != 0;
				// The value list supplies the first save type names. UpdateSaveTypeComboBox relies
				// on there being two of them when it adds or removes a third.
				string name = "LoadFrameDialog.comboBoxSaveType";
				ValueList valueList = Application.ValueLists[name];
				if (valueList != null)
				{
					comboBoxSaveType.Items.AddRange(valueList.GetNameArray());
				}
				string theName = "LoadFrameDialog.SaveType";
				// Restores the last save type, default 1. A saved index past the end, such as 2
				// when only two names were added, falls back to 0.
				int @int = Application.Parameters.GetInt32(theName, 1);
				if (@int < comboBoxSaveType.Items.Count)
				{
					comboBoxSaveType.SelectedIndex = @int;
				}
				else
				{
					comboBoxSaveType.SelectedIndex = 0;
				}
				string theName2 = "LoadFrameDialog.Embed";
				checkBoxEmbedFile.Checked = Application.Parameters.GetBoolean(theName2, defaultValue: false);
				reload = false;
				enabledComboLeaveEvent = false;
				// With the academic option, the cloud item is hidden and the split button's
				// drop-down part is disabled, so only local files can be chosen.
				if (Application.Info.AcademicOption)
				{
					contextMenuItemCloud.Visible = false;
					buttonSelectFile.DropDownButtonEnabled = false;
				}
				GC.KeepAlive(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			components?.Dispose();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// When disposing, base.Dispose still runs even if disposing the component container
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Builds the controls, tab pages and grid columns, and wires the handlers.
		/// ComboBoxReferenceFilePath_Leave serves both Leave and DropDownSelected, and
		/// NotSelectColumns = new int[1] holds column 0, the check column. The border style set
		/// here is replaced by Sizable in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LoadFrameDialog));
			this.labelSharingPath = new ValleLia.Forms.Controls.Label();
			this.radioButtonDataLocal = new System.Windows.Forms.RadioButton();
			this.radioButtonDataSharing = new System.Windows.Forms.RadioButton();
			this.flatButtonReplaceText = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
			this.frameComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.label3 = new System.Windows.Forms.Label();
			this.dataGridViewLayout = new ValleLia.Forms.Controls.DataGridView();
			this.checkColumn = new System.Windows.Forms.DataGridViewImageColumn();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.paperColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.frameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.dataGridViewReferenceLayout = new ValleLia.Forms.Controls.DataGridView();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.comboBoxSaveType = new ValleLia.Forms.Controls.ValueBox();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.checkBoxEmbedFile = new System.Windows.Forms.CheckBox();
			this.comboBoxReferenceFilePath = new ValleLia.Forms.Controls.ValueBox();
			this.radioButtonLoadFrame = new System.Windows.Forms.RadioButton();
			this.radioButtonReferenceFrame = new System.Windows.Forms.RadioButton();
			this.buttonSelectAllOff = new ValleLia.Forms.Controls.FlatButton();
			this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.frameTabControl = new System.Windows.Forms.TabControl();
			this.loadTabPage = new System.Windows.Forms.TabPage();
			this.loadFramePanel = new System.Windows.Forms.Panel();
			this.loadSharingPathPanel = new System.Windows.Forms.Panel();
			this.referenceFileTabPage = new System.Windows.Forms.TabPage();
			this.buttonSelectFile = new ValleLia.Forms.Controls.SplitFlatButton();
			this.buttonReloadFile = new ValleLia.Forms.Controls.FlatButton();
			this.referenceLayoutTabPage = new System.Windows.Forms.TabPage();
			this.layerComboBox = new LayerComboBox2();
			this.checkBoxDeleteLayerEntity = new ValleLia.Forms.Controls.CheckBox();
			this.contextMenuSelectFile = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextMenuItemCloud = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)this.dataGridViewLayout).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.dataGridViewReferenceLayout).BeginInit();
			this.frameTabControl.SuspendLayout();
			this.loadTabPage.SuspendLayout();
			this.loadFramePanel.SuspendLayout();
			this.loadSharingPathPanel.SuspendLayout();
			this.referenceFileTabPage.SuspendLayout();
			this.referenceLayoutTabPage.SuspendLayout();
			this.contextMenuSelectFile.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
			this.labelSharingPath.BackColor = System.Drawing.SystemColors.Window;
			this.labelSharingPath.Name = "labelSharingPath";
			this.labelSharingPath.PathEllipsis = true;
			resources.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
			this.radioButtonDataLocal.Name = "radioButtonDataLocal";
			this.radioButtonDataLocal.UseVisualStyleBackColor = true;
			this.radioButtonDataLocal.CheckedChanged += new System.EventHandler(radioButtonData_CheckedChanged);
			resources.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
			this.radioButtonDataSharing.Name = "radioButtonDataSharing";
			this.radioButtonDataSharing.UseVisualStyleBackColor = true;
			this.radioButtonDataSharing.CheckedChanged += new System.EventHandler(radioButtonData_CheckedChanged);
			resources.ApplyResources(this.flatButtonReplaceText, "flatButtonReplaceText");
			this.flatButtonReplaceText.FlatStyle = false;
			this.flatButtonReplaceText.Name = "flatButtonReplaceText";
			this.flatButtonReplaceText.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReplaceText.ButtonClick += new System.EventHandler(flatButtonReplaceText_Click);
			resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
			this.flatButtonEdit.FlatStyle = false;
			this.flatButtonEdit.Name = "flatButtonEdit";
			this.flatButtonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonEdit.ButtonClick += new System.EventHandler(flatButtonEdit_ButtonClick);
			resources.ApplyResources(this.frameComboBox, "frameComboBox");
			this.frameComboBox.Name = "frameComboBox";
			this.frameComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.frameComboBox.SelectedIndexChanged += new System.EventHandler(FrameComboBox_SelectedIndexChanged);
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this.dataGridViewLayout, "dataGridViewLayout");
			this.dataGridViewLayout.AllowUserToAddRows = false;
			this.dataGridViewLayout.AllowUserToDeleteRows = false;
			this.dataGridViewLayout.AllowUserToResizeRows = false;
			this.dataGridViewLayout.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewLayout.Columns.AddRange(this.checkColumn, this.nameColumn, this.paperColumn, this.frameColumn);
			this.dataGridViewLayout.DisplayDisabled = false;
			this.dataGridViewLayout.Name = "dataGridViewLayout";
			this.dataGridViewLayout.NotSelectColumns = new int[1];
			this.dataGridViewLayout.RowHeadersVisible = false;
			this.dataGridViewLayout.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewLayout.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(DataGridViewLayout_NotSelectColumnCellClick);
			this.dataGridViewLayout.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(DataGridViewLayout_CellPainting);
			this.checkColumn.Frozen = true;
			resources.ApplyResources(this.checkColumn, "checkColumn");
			this.checkColumn.Name = "checkColumn";
			this.checkColumn.ReadOnly = true;
			this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			resources.ApplyResources(this.paperColumn, "paperColumn");
			this.paperColumn.Name = "paperColumn";
			this.paperColumn.ReadOnly = true;
			this.paperColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			resources.ApplyResources(this.frameColumn, "frameColumn");
			this.frameColumn.Name = "frameColumn";
			this.frameColumn.ReadOnly = true;
			this.frameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			resources.ApplyResources(this.dataGridViewReferenceLayout, "dataGridViewReferenceLayout");
			this.dataGridViewReferenceLayout.AllowUserToAddRows = false;
			this.dataGridViewReferenceLayout.AllowUserToDeleteRows = false;
			this.dataGridViewReferenceLayout.AllowUserToResizeRows = false;
			this.dataGridViewReferenceLayout.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewReferenceLayout.ColumnHeadersVisible = false;
			this.dataGridViewReferenceLayout.Columns.AddRange(this.dataGridViewTextBoxColumn1);
			this.dataGridViewReferenceLayout.DisplayDisabled = false;
			this.dataGridViewReferenceLayout.MultiSelect = false;
			this.dataGridViewReferenceLayout.Name = "dataGridViewReferenceLayout";
			this.dataGridViewReferenceLayout.RowHeadersVisible = false;
			this.dataGridViewReferenceLayout.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewReferenceLayout.SelectionChanged += new System.EventHandler(DataGridViewReferenceLayout_SelectionChanged);
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			resources.ApplyResources(this.comboBoxSaveType, "comboBoxSaveType");
			this.comboBoxSaveType.Name = "comboBoxSaveType";
			this.comboBoxSaveType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxSaveType.SelectedIndexChanged += new System.EventHandler(ComboBoxSaveType_SelectedIndexChanged);
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "LoadFrameDialog-2";
			resources.ApplyResources(this.checkBoxEmbedFile, "checkBoxEmbedFile");
			this.checkBoxEmbedFile.Name = "checkBoxEmbedFile";
			this.checkBoxEmbedFile.UseVisualStyleBackColor = true;
			this.checkBoxEmbedFile.CheckedChanged += new System.EventHandler(CheckBoxEmbedFile_CheckedChanged);
			resources.ApplyResources(this.comboBoxReferenceFilePath, "comboBoxReferenceFilePath");
			this.comboBoxReferenceFilePath.Name = "comboBoxReferenceFilePath";
			this.comboBoxReferenceFilePath.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
			this.comboBoxReferenceFilePath.DrawItem += new System.Windows.Forms.DrawItemEventHandler(ComboBoxReferenceFilePath_DrawItem);
			this.comboBoxReferenceFilePath.DropDownSelected += new System.EventHandler(ComboBoxReferenceFilePath_Leave);
			this.comboBoxReferenceFilePath.ValueChanged += new System.EventHandler(ComboBoxReferenceFilePath_ValueChanged);
			this.comboBoxReferenceFilePath.Leave += new System.EventHandler(ComboBoxReferenceFilePath_Leave);
			resources.ApplyResources(this.radioButtonLoadFrame, "radioButtonLoadFrame");
			this.radioButtonLoadFrame.Checked = true;
			this.radioButtonLoadFrame.Name = "radioButtonLoadFrame";
			this.radioButtonLoadFrame.TabStop = true;
			this.radioButtonLoadFrame.UseVisualStyleBackColor = true;
			this.radioButtonLoadFrame.CheckedChanged += new System.EventHandler(RadioButtonLoadFrame_CheckedChanged);
			resources.ApplyResources(this.radioButtonReferenceFrame, "radioButtonReferenceFrame");
			this.radioButtonReferenceFrame.Name = "radioButtonReferenceFrame";
			this.radioButtonReferenceFrame.UseVisualStyleBackColor = true;
			this.radioButtonReferenceFrame.CheckedChanged += new System.EventHandler(RadioButtonReferenceFrame_CheckedChanged);
			resources.ApplyResources(this.buttonSelectAllOff, "buttonSelectAllOff");
			this.buttonSelectAllOff.FlatStyle = false;
			this.buttonSelectAllOff.Name = "buttonSelectAllOff";
			this.buttonSelectAllOff.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonSelectAllOff.ButtonClick += new System.EventHandler(ButtonSelectAllOff_Click);
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.FlatStyle = false;
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonSelectAll.ButtonClick += new System.EventHandler(ButtonSelectAll_Click);
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "LoadFrameDialog-1";
			resources.ApplyResources(this.frameTabControl, "frameTabControl");
			this.frameTabControl.Controls.Add(this.loadTabPage);
			this.frameTabControl.Controls.Add(this.referenceFileTabPage);
			this.frameTabControl.Controls.Add(this.referenceLayoutTabPage);
			this.frameTabControl.Name = "frameTabControl";
			this.frameTabControl.SelectedIndex = 0;
			resources.ApplyResources(this.loadTabPage, "loadTabPage");
			this.loadTabPage.Controls.Add(this.loadFramePanel);
			this.loadTabPage.Controls.Add(this.loadSharingPathPanel);
			this.loadTabPage.Name = "loadTabPage";
			this.loadTabPage.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.loadFramePanel, "loadFramePanel");
			this.loadFramePanel.Controls.Add(this.frameComboBox);
			this.loadFramePanel.Controls.Add(this.flatButtonReplaceText);
			this.loadFramePanel.Controls.Add(this.flatButtonEdit);
			this.loadFramePanel.Name = "loadFramePanel";
			resources.ApplyResources(this.loadSharingPathPanel, "loadSharingPathPanel");
			this.loadSharingPathPanel.Controls.Add(this.labelSharingPath);
			this.loadSharingPathPanel.Controls.Add(this.radioButtonDataSharing);
			this.loadSharingPathPanel.Controls.Add(this.radioButtonDataLocal);
			this.loadSharingPathPanel.Name = "loadSharingPathPanel";
			resources.ApplyResources(this.referenceFileTabPage, "referenceFileTabPage");
			this.referenceFileTabPage.Controls.Add(this.buttonSelectFile);
			this.referenceFileTabPage.Controls.Add(this.buttonReloadFile);
			this.referenceFileTabPage.Controls.Add(this.helpIcon2);
			this.referenceFileTabPage.Controls.Add(this.checkBoxEmbedFile);
			this.referenceFileTabPage.Controls.Add(this.comboBoxSaveType);
			this.referenceFileTabPage.Controls.Add(this.comboBoxReferenceFilePath);
			this.referenceFileTabPage.Name = "referenceFileTabPage";
			this.referenceFileTabPage.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonSelectFile, "buttonSelectFile");
			this.buttonSelectFile.FlatStyle = false;
			this.buttonSelectFile.HelpTopic = null;
			this.buttonSelectFile.Name = "buttonSelectFile";
			this.buttonSelectFile.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.buttonSelectFile.DropDownButtonClick += new System.EventHandler(ButtonSelectFile_DropDownButtonClick);
			this.buttonSelectFile.ButtonClick += new System.EventHandler(ButtonSelectFile_ButtonClick);
			resources.ApplyResources(this.buttonReloadFile, "buttonReloadFile");
			this.buttonReloadFile.FlatStyle = false;
			this.buttonReloadFile.Name = "buttonReloadFile";
			this.buttonReloadFile.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonReloadFile.ButtonClick += new System.EventHandler(ButtonReloadFile_ButtonClick);
			resources.ApplyResources(this.referenceLayoutTabPage, "referenceLayoutTabPage");
			this.referenceLayoutTabPage.Controls.Add(this.dataGridViewReferenceLayout);
			this.referenceLayoutTabPage.Name = "referenceLayoutTabPage";
			this.referenceLayoutTabPage.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.layerComboBox, "layerComboBox");
			this.layerComboBox.Name = "layerComboBox";
			this.layerComboBox.SelectedChanged += new System.EventHandler(layerComboBox_SelectedChanged);
			resources.ApplyResources(this.checkBoxDeleteLayerEntity, "checkBoxDeleteLayerEntity");
			this.checkBoxDeleteLayerEntity.Name = "checkBoxDeleteLayerEntity";
			resources.ApplyResources(this.contextMenuSelectFile, "contextMenuSelectFile");
			this.contextMenuSelectFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.contextMenuItemCloud });
			this.contextMenuSelectFile.Name = "contextMenuSelectFile";
			this.contextMenuSelectFile.ShowImageMargin = false;
			resources.ApplyResources(this.contextMenuItemCloud, "contextMenuItemCloud");
			this.contextMenuItemCloud.Name = "contextMenuItemCloud";
			this.contextMenuItemCloud.Click += new System.EventHandler(ContextMenuItemCloud_Click);
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.CancelButton = this.cancelButton;
			base.Controls.Add(this.checkBoxDeleteLayerEntity);
			base.Controls.Add(this.frameTabControl);
			base.Controls.Add(this.helpIcon1);
			base.Controls.Add(this.buttonSelectAllOff);
			base.Controls.Add(this.buttonSelectAll);
			base.Controls.Add(this.radioButtonReferenceFrame);
			base.Controls.Add(this.radioButtonLoadFrame);
			base.Controls.Add(this.dataGridViewLayout);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.layerComboBox);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "LoadFrameDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)this.dataGridViewLayout).EndInit();
			((System.ComponentModel.ISupportInitialize)this.dataGridViewReferenceLayout).EndInit();
			this.frameTabControl.ResumeLayout(false);
			this.loadTabPage.ResumeLayout(false);
			this.loadFramePanel.ResumeLayout(false);
			this.loadSharingPathPanel.ResumeLayout(false);
			this.referenceFileTabPage.ResumeLayout(false);
			this.referenceLayoutTabPage.ResumeLayout(false);
			this.contextMenuSelectFile.ResumeLayout(false);
			base.ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// The base closing logic runs first. Only an OK close saves the choices and then drops
		/// unresolved reference mappings; any other result skips both.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (base.DialogResult == DialogResult.OK)
			{
				UpdateParameters();
				UpdateFrameExternalReferenceSetting();
			}
		}

		/// <summary>
		/// Groups the controls for moving focus with Enter: 0 holds the load tab controls, 1 the
		/// reference tab controls, and 2 the layout grid, the select buttons and the layer box
		/// outside the tabs.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(frameComboBox, 0);
			list.Add(flatButtonEdit, 0);
			list.Add(comboBoxReferenceFilePath, 1);
			list.Add(comboBoxSaveType, 1);
			list.Add(checkBoxEmbedFile, 1);
			list.Add(dataGridViewReferenceLayout, 1);
			list.Add(dataGridViewLayout, 2);
			list.Add(buttonSelectAll, 2);
			list.Add(buttonSelectAllOff, 2);
			list.Add(layerComboBox, 2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Order matters: frames must be loaded before the list is filled, the list must exist
		/// before saved names are selected, and the reference setting must be shown before
		/// ChangeLoadFrameType checks the path. Layout rows from AddLayout should already exist,
		/// because ChangeLoadFrameType marks the row at currentLayoutIndex. Returns false only when
		/// LoadFile cannot start the shared read.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Initialize()
		{
			if (!LoadFile())
			{
				return false;
			}
			UpdateFrameList();
			AcquireParameters();
			LoadExternalReference();
			ChangeLoadFrameType();
			return true;
		}

		/// <summary>
		/// Restores the mode, path history and frame names saved by UpdateParameters. Setting
		/// ReferenceFile here runs ChangeLoadFrameType through the radio handlers, before
		/// Initialize calls it again.
		/// </summary>
		public void AcquireParameters()
		{
			string text = "LoadFrameDialog.";
			string theName = text + "ReferenceFile";
			ReferenceFile = Application.Parameters.GetBoolean(theName, defaultValue: false);
			string theName2 = text + "FilePathCount";
			// Reads FilePath0 onward while the index is below both the saved count and 10, so a
			// count of 12 reads FilePath0 to FilePath9; empty entries are skipped.
			int int2 = Application.Parameters.GetInt32(theName2, 0);
			int i = 0;
			if (0 < int2)
			{
				do
				{
					string theName3 = text + "FilePath" + i;
					string @string = Application.Parameters.GetString(theName3, "");
					if (!string.IsNullOrEmpty(@string))
					{
						comboBoxReferenceFilePath.Items.Add(@string);
					}
					i++;
				}
				while (i < int2 && i < 10);
			}
			// The name saved for the current data mode is selected now; the other mode's name
			// waits in backSelectedName until the mode is switched.
			if (SharingModeChecked)
			{
				string theName4 = text + "SelectedFrameNameSharing";
				SelectedFrameName = Application.Parameters.GetString(theName4, "");
				string theName5 = text + "SelectedFrameName";
				backSelectedName = Application.Parameters.GetString(theName5, "");
			}
			else
			{
				string theName6 = text + "SelectedFrameName";
				SelectedFrameName = Application.Parameters.GetString(theName6, "");
				string theName7 = text + "SelectedFrameNameSharing";
				backSelectedName = Application.Parameters.GetString(theName7, "");
			}
			GC.KeepAlive(this);
		}

		public void UpdateParameters()
		{
			// The index is taken before anything changes; -1 or an index out of range saves an
			// empty name below.
			int selectedIndex = frameComboBox.SelectedIndex;
			string text = "LoadFrameDialog.";
			string theName = text + "ReferenceFile";
			Application.Parameters.set_Boolean(theName, ReferenceFile);
			// The save type and embed flag are kept only when the dialog ends in reference mode
			// with a path set.
			if (!string.IsNullOrEmpty(comboBoxReferenceFilePath.Value) && ReferenceFile)
			{
				ValueBox valueBox = comboBoxSaveType;
				string theName2 = "LoadFrameDialog.SaveType";
				Application.Parameters.set_Int32(theName2, valueBox.SelectedIndex);
				System.Windows.Forms.CheckBox checkBox = checkBoxEmbedFile;
				string theName3 = "LoadFrameDialog.Embed";
				Application.Parameters.set_Boolean(theName3, checkBox.Checked);
			}
			// savedCount counts only non-empty entries, so the saved indices stay contiguous from 0.
			int savedCount = 0;
			int itemIndex = 0;
			if (0 < comboBoxReferenceFilePath.Items.Count)
			{
				do
				{
					string filePath = comboBoxReferenceFilePath.Items[itemIndex].ToString();
					if (!string.IsNullOrEmpty(filePath))
					{
						string theName4 = text + "FilePath" + savedCount;
						Application.Parameters.set_String(theName4, filePath);
						savedCount++;
					}
					itemIndex++;
				}
				while (itemIndex < comboBoxReferenceFilePath.Items.Count);
			}
			string theName5 = text + "FilePathCount";
			Application.Parameters.set_Int32(theName5, savedCount);
			// The current mode's selected frame is saved under its own key and backSelectedName
			// under the other mode's key. In local mode the shared key is rewritten only when
			// backSelectedName is non-empty, so an earlier shared choice is not erased.
			if (SharingModeChecked)
			{
				if (selectedIndex >= 0 && selectedIndex < frameComboBox.Items.Count)
				{
					string sharingFrameName = ((TagFramePack)frameComboBox.Items[selectedIndex]).FrameInfo.Name;
					string theName6 = text + "SelectedFrameNameSharing";
					Application.Parameters.set_String(theName6, sharingFrameName);
				}
				else
				{
					string theName7 = text + "SelectedFrameNameSharing";
					Application.Parameters.set_String(theName7, "");
				}
				string localNameKey = text + "SelectedFrameName";
				Application.Parameters.set_String(localNameKey, backSelectedName);
			}
			else
			{
				if (selectedIndex >= 0 && selectedIndex < frameComboBox.Items.Count)
				{
					string localFrameName = ((TagFramePack)frameComboBox.Items[selectedIndex]).FrameInfo.Name;
					string theName8 = text + "SelectedFrameName";
					Application.Parameters.set_String(theName8, localFrameName);
				}
				else
				{
					string theName9 = text + "SelectedFrameName";
					Application.Parameters.set_String(theName9, "");
				}
				if (!string.IsNullOrEmpty(backSelectedName))
				{
					string sharingName = backSelectedName;
					string theName10 = text + "SelectedFrameNameSharing";
					Application.Parameters.set_String(theName10, sharingName);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds one layout row. The check cell's Tag holds the mark drawn by
		/// DataGridViewLayout_CellPainting, the last cell shows whether the layout has a frame, and
		/// the row Tag keeps the Layout for ID lookups. When several layouts are added with load
		/// set, the last one becomes currentLayoutIndex.
		/// </summary>
		public void AddLayout(Layout layout, [MarshalAs(UnmanagedType.U1)] bool frame, [MarshalAs(UnmanagedType.U1)] bool load)
		{
			DataGridViewRow dataGridViewRow = new DataGridViewRow();
			DataGridViewImageCell dataGridViewImageCell = new DataGridViewImageCell();
			dataGridViewImageCell.Tag = load;
			dataGridViewRow.Cells.Add(dataGridViewImageCell);
			DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
			dataGridViewTextBoxCell.Value = layout.FullName;
			dataGridViewRow.Cells.Add(dataGridViewTextBoxCell);
			DataGridViewTextBoxCell dataGridViewTextBoxCell2 = new DataGridViewTextBoxCell();
			dataGridViewTextBoxCell2.Value = layout.PaperName;
			dataGridViewRow.Cells.Add(dataGridViewTextBoxCell2);
			DataGridViewTextBoxCell dataGridViewTextBoxCell3 = new DataGridViewTextBoxCell();
			dataGridViewTextBoxCell3.Value = (frame ? "あり" : "なし");
			dataGridViewRow.Cells.Add(dataGridViewTextBoxCell3);
			dataGridViewRow.Height = dataGridViewLayout.RowHeightTemplate;
			int rowIndex = dataGridViewLayout.Rows.Add(dataGridViewRow);
			dataGridViewLayout.Rows[rowIndex].Tag = layout;
			if (load)
			{
				currentLayoutIndex = rowIndex;
			}
		}

		/// <summary>
		/// In reference mode, returns every document layout ID mapped in ReferenceLayouts, whatever
		/// the marks show for the selected reference layout; in load mode, returns the IDs of the
		/// checked rows. The cast of each mark relies on AddLayout having set a bool Tag on every
		/// row.
		/// </summary>
		public UInt32Collection GetLoadLayoutIDs()
		{
			bool loadMark = true;
			UInt32Collection uInt32Collection = new UInt32Collection();
			if (ReferenceFile)
			{
				Dictionary<uint, FrameExternalReferenceSetting.ReferenceLayout>.KeyCollection.Enumerator enumerator = frameExternalReferenceSetting.ReferenceLayouts.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						uint current = enumerator.Current;
						uInt32Collection.Add(current);
					}
					while (enumerator.MoveNext());
				}
			}
			else
			{
				foreach (DataGridViewRow row in dataGridViewLayout.Rows)
				{
					if ((bool)row.Cells[0].Tag != loadMark)
					{
						continue;
					}
					if (row.Tag is Layout layout)
					{
						uInt32Collection.Add(layout.ID);
					}
				}
			}
			GC.KeepAlive(this);
			return uInt32Collection;
		}

		public List<FrameInfo.TextInfo> GetTextInfos()
		{
			return textInfos;
		}

		/// <summary>
		/// Only layers of the Normal category are offered.
		/// </summary>
		public void SetLayer(Layers layers)
		{
			List<Layer> list = new List<Layer>();
			Dictionary<uint, Layer>.ValueCollection.Enumerator enumerator = layers.LayerCollection.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					Layer current = enumerator.Current;
					if (current.Category == Layer.LayerCategory.Normal)
					{
						list.Add(current);
					}
				}
				while (enumerator.MoveNext());
			}
			LayerComparer comparer = Comparer;
			if (comparer != null)
			{
				list.Sort(comparer);
				layerComboBox.ReverseFolder = Comparer.SortReverse;
			}
			layerComboBox.Layers = list;
			GC.KeepAlive(this);
		}

		public void SetEntities(Dictionary<uint, DbEntity>.ValueCollection entities)
		{
			this.entities = entities;
		}

		/// <summary>
		/// Shows the file-ID save type only for a file on online storage: with exactly two items it
		/// appends a third, and otherwise removes the third. The index is read before the removal
		/// because removing the selected item changes SelectedIndex; if it was 2, the selection
		/// falls back to 0, the absolute path.
		/// </summary>
		private void UpdateSaveTypeComboBox()
		{
			FrameExternalReferenceSetting frameExternalReferenceSetting = this.frameExternalReferenceSetting;
			if (frameExternalReferenceSetting != null && frameExternalReferenceSetting.IsCloudStorageFile)
			{
				if (comboBoxSaveType.Items.Count == 2)
				{
					string item = "ファイルID";
					comboBoxSaveType.Items.Add(item);
				}
			}
			else
			{
				int selectedIndex = comboBoxSaveType.SelectedIndex;
				if (comboBoxSaveType.Items.Count == 3)
				{
					comboBoxSaveType.Items.RemoveAt(2);
				}
				if (selectedIndex == 2)
				{
					comboBoxSaveType.SelectedIndex = 0;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shared by both radio buttons. Marks are cleared with noSave, so the stored mappings
		/// survive a mode switch; each mode then shows its own tab pages and re-marks its rows.
		/// </summary>
		private void ChangeLoadFrameType()
		{
			ReleaseGridViewLayoutSelected();
			SetGridViewLayoutAllCheck(@checked: false, noSave: true);
			if (radioButtonReferenceFrame.Checked)
			{
				frameTabControl.TabPages.Clear();
				frameTabControl.TabPages.Add(referenceFileTabPage);
				frameTabControl.TabPages.Add(referenceLayoutTabPage);
				// Marks the document layouts mapped to the first reference layout.
				if (dataGridViewReferenceLayout.Rows.Count > 0)
				{
					dataGridViewReferenceLayout.Rows[0].Selected = true;
					SetGridViewLayoutCheck();
				}
				// Reads the reference file again, downloading it when it is online, to decide
				// whether OK and the select buttons may be used.
				if (CheckReloadReferenceFile())
				{
					okButton.Enabled = true;
					buttonSelectAll.Enabled = true;
					buttonSelectAllOff.Enabled = true;
				}
				else
				{
					// An empty path is allowed, because closing with it clears the reference in
					// UpdateFrameExternalReferenceSetting; a path that cannot be read blocks OK.
					if (string.IsNullOrEmpty(comboBoxReferenceFilePath.Value))
					{
						okButton.Enabled = true;
					}
					else
					{
						okButton.Enabled = false;
					}
					buttonSelectAll.Enabled = false;
					buttonSelectAllOff.Enabled = false;
				}
				checkBoxDeleteLayerEntity.Visible = true;
				if (IsSaveTypeRelatePath)
				{
					string cloudStorageService = this.cloudStorageService;
					comboBoxReferenceFilePath.Value = GetRelatePath(comboBoxReferenceFilePath.Value, cloudStorageService);
				}
			}
			else
			{
				frameTabControl.TabPages.Clear();
				frameTabControl.TabPages.Add(loadTabPage);
				if (dataGridViewLayout.Rows.Count > 0)
				{
					dataGridViewLayout.Rows[0].Selected = true;
					// In load mode only the layout recorded by AddLayout starts checked.
					int index = currentLayoutIndex;
					dataGridViewLayout.Rows[index].Cells[0].Tag = true;
				}
				okButton.Enabled = true;
				buttonSelectAll.Enabled = true;
				buttonSelectAllOff.Enabled = true;
				checkBoxDeleteLayerEntity.Visible = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads the frames (heading and entities of each Frames\*.dat, in the saved frame order)
		/// and the layout creation items from the shared or local data folder. A frame whose
		/// entities cannot be read is listed without them. Returns false only when the shared
		/// read cannot start.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadFile()
		{
			string documentPath;
			if (SharingModeChecked)
			{
				documentPath = Application.SharingSettings.FullPathDocument;
				if (!Application.SharingSettings.ReadStartDocument())
				{
					return false;
				}
			}
			else
			{
				documentPath = Application.Directories.LocalDataFiles;
			}
			layoutCreateItems = new LayoutCreateItems();
			layoutCreateItems.Load(documentPath + "LayoutCreateInfos.dat");
			string framePath = documentPath + "Frames\\";
			FrameOrder frameOrder = new FrameOrder();
			frameOrder.Load(framePath + "frameOrder.xml");
			List<TagFramePack> packs = new List<TagFramePack>();
			if (Directory.Exists(framePath))
			{
				foreach (string fileName in Directory.GetFiles(framePath, "*.dat"))
				{
					try
					{
						// The heading and the entities are read from one stream in turn, so the
						// entity reader starts where FrameInfo.Load stopped. A file whose heading
						// does not load is skipped.
						using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
						{
							FrameInfo frameInfo = new FrameInfo();
							if (!frameInfo.Load(stream))
							{
								continue;
							}
							frameInfo.FileName = fileName;
							TagFramePack pack = new TagFramePack();
							pack.FrameInfo = frameInfo;
							try
							{
								// A failed entity read keeps the frame listed with null entities
								// instead of dropping it.
								pack.Entities = new EntityReader(1, stream, null, null).Read(false);
							}
							catch (Exception)
							{
								pack.Entities = null;
							}
							packs.Add(pack);
						}
					}
					catch (IOException)
					{
					}
				}
			}
			// framePacks is replaced only after all files have been read and sorted by the saved
			// frame order.
			packs.Sort((a, b) => frameOrder.Compare(a.FrameInfo, b.FrameInfo));
			framePacks = packs;
			// Ends the shared read begun above; local mode has nothing to end.
			if (SharingModeChecked)
			{
				Application.SharingSettings.ReadEndDocument();
			}
			return true;
		}

		/// <summary>
		/// Refills the list from framePacks and selects the first frame, which also refreshes
		/// textInfos. With no frames the list is empty and textInfos keeps its previous value.
		/// </summary>
		private void UpdateFrameList()
		{
			frameComboBox.Items.Clear();
			List<TagFramePack> list = framePacks;
			frameComboBox.Items.AddRange(list.ToArray());
			if (frameComboBox.Items.Count > 0)
			{
				frameComboBox.SelectedIndex = 0;
			}
			if (frameComboBox.SelectedItem is TagFramePack tagFramePack)
			{
				textInfos = tagFramePack.FrameInfo.TextInfos;
			}
		}

		/// <summary>
		/// Shows the caller's reference setting, creating an empty one when none was given. A local
		/// file name enters the path history and makes the box editable; an online file is shown
		/// read-only and owner-drawn, and focus leaves the box. Always returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadExternalReference()
		{
			if (frameExternalReferenceSetting == null)
			{
				frameExternalReferenceSetting = new FrameExternalReferenceSetting();
			}
			if (string.IsNullOrEmpty(frameExternalReferenceSetting.CloudStorageService))
			{
				AddReferenceFilePath(frameExternalReferenceSetting.FileName);
			}
			else
			{
				FrameExternalReferenceSetting setting = this.frameExternalReferenceSetting;
				cloudStorageService = setting.CloudStorageService;
				cloudStorageIdentifier = setting.CloudStorageIdentifier;
				comboBoxReferenceFilePath.Value = setting.FileName;
				comboBoxReferenceFilePath.OwnerDrawItem = true;
				comboBoxReferenceFilePath.ReadOnly = true;
				comboBoxReferenceFilePath.TabStop = false;
				if (comboBoxReferenceFilePath.Focused)
				{
					SelectNextControl(comboBoxReferenceFilePath, forward: true, tabStopOnly: true, nested: true, wrap: true);
				}
			}
			// The third save type is added before index 2 can be chosen. A relative path wins over
			// a file ID when both are set; for example, RelativePath true with an ID stored gives
			// index 1.
			if (!string.IsNullOrEmpty(frameExternalReferenceSetting.FileName))
			{
				UpdateSaveTypeComboBox();
				FrameExternalReferenceSetting setting = this.frameExternalReferenceSetting;
				if (setting.RelativePath)
				{
					comboBoxSaveType.SelectedIndex = 1;
				}
				else if (!string.IsNullOrEmpty(setting.CloudStorageIdentifier))
				{
					comboBoxSaveType.SelectedIndex = 2;
				}
				else
				{
					comboBoxSaveType.SelectedIndex = 0;
				}
				checkBoxEmbedFile.Checked = setting.Embed;
			}
			checkBoxDeleteLayerEntity.Checked = frameExternalReferenceSetting.DeleteLayerEntity;
			if (ReferenceFile)
			{
				SetGridViewLayoutAllCheck(@checked: false, noSave: true);
			}
			// noEvent stops each added or selected row from re-marking the layouts; after the loop
			// the first reference layout is selected and the marks are set once.
			if (frameExternalReferenceDatabase != null)
			{
				noEvent = true;
				dataGridViewReferenceLayout.Rows.Clear();
				uint[] layoutOrder = frameExternalReferenceDatabase.LayoutOrder;
				int orderIndex = 0;
				if (0 < layoutOrder.Length)
				{
					do
					{
						uint key = layoutOrder[orderIndex];
						Layout layout = frameExternalReferenceDatabase.Layouts[key];
						// Layouts missing from Layouts, viewport bars and hidden tabs are not
						// listed.
						if (layout != null && !layout.IsViewportBar && !layout.TabHide)
						{
							FrameExternalReferenceSetting.ReferenceLayout referenceLayout = new FrameExternalReferenceSetting.ReferenceLayout();
							referenceLayout.ID = layout.ID;
							string fullName = layout.FullName;
							referenceLayout.FullName = fullName;
							object[] values = new object[1]
							{
								fullName
							};
							int index = dataGridViewReferenceLayout.Rows.Add(values);
							dataGridViewReferenceLayout.Rows[index].Tag = referenceLayout;
						}
						orderIndex++;
					}
					while (orderIndex < layoutOrder.Length);
				}
				if (dataGridViewReferenceLayout.Rows.Count > 0)
				{
					dataGridViewReferenceLayout.Rows[0].Selected = true;
					SetGridViewLayoutCheck();
				}
				noEvent = false;
			}
			return true;
		}

		/// <summary>
		/// Re-reads the reference file's layout list and re-links the stored mappings. An empty
		/// name clears the reference; an unreadable file shows the error, empties the grid and
		/// blocks OK.
		/// </summary>
		private void ReloadReferenceFile(string filename, string service, string identifier)
		{
			string text = null;
			DatabaseFile databaseFile = null;
			IFile file = null;
			if (string.IsNullOrEmpty(filename))
			{
				frameExternalReferenceSetting.FileName = "";
				frameExternalReferenceSetting.CloudStorageService = "";
				frameExternalReferenceSetting.CloudStorageIdentifier = "";
				dataGridViewReferenceLayout.Rows.Clear();
				SetGridViewLayoutAllCheck(@checked: false, noSave: true);
				okButton.Enabled = true;
				buttonSelectAll.Enabled = false;
				buttonSelectAllOff.Enabled = false;
				UpdateSaveTypeComboBox();
				return;
			}
			text = null;
			databaseFile = null;
			file = null;
			if (!CheckReloadReferenceFile(ref databaseFile, filename, service, identifier, ref file, ref text))
			{
				Application.MessageBox.ShowError(text, "図枠");
				dataGridViewReferenceLayout.Rows.Clear();
				SetGridViewLayoutAllCheck(@checked: false, noSave: true);
				okButton.Enabled = false;
				buttonSelectAll.Enabled = false;
				buttonSelectAllOff.Enabled = false;
				return;
			}
			// The layout count defaults to -1, so a file without it lists no layouts; each layout
			// i is built from keys such as PrintLayout.i.ID and PrintLayout.i.Name.
			int @int = databaseFile.Settings.GetInt32("PrintLayout.Num", -1);
			reload = true;
			noEvent = true;
			// The found file's ID is always kept in the field, but it goes into the setting only
			// for the file-ID save type.
			cloudStorageIdentifier = ((file == null) ? "" : file.Id);
			filename = GetAbsolutePath(filename, service);
			frameExternalReferenceSetting.FileName = filename;
			frameExternalReferenceSetting.CloudStorageService = service;
			frameExternalReferenceSetting.CloudStorageIdentifier = ((!IsFileIdReference) ? "" : cloudStorageIdentifier);
			frameExternalReferenceSetting.RelativePath = IsSaveTypeRelatePath;
			frameExternalReferenceSetting.Embed = checkBoxEmbedFile.Checked;
			dataGridViewReferenceLayout.Rows.Clear();
			List<Layout> list = new List<Layout>();
			int layoutIndex = 0;
			if (0 < @int)
			{
				do
				{
					Layout layout = new Layout();
					layout.ID = databaseFile.Settings.GetUInt32("PrintLayout." + layoutIndex + ".ID", 0u);
					layout.PrintMark = databaseFile.Settings.GetInt32("PrintLayout." + layoutIndex + ".PrintMark", 0);
					string name = databaseFile.Settings.GetString("PrintLayout." + layoutIndex + ".Name", "");
					layout.Name = name;
					string paperName = databaseFile.Settings.GetString("PrintLayout." + layoutIndex + ".PaperName", "");
					layout.PaperName = paperName;
					layout.Size.Width = (float)databaseFile.Settings.GetDouble("PrintLayout." + layoutIndex + ".Size.Width", 0.0);
					layout.Size.Height = (float)databaseFile.Settings.GetDouble("PrintLayout." + layoutIndex + ".Size.Height", 0.0);
					layout.TabColor = databaseFile.Settings.GetUInt32("PrintLayout." + layoutIndex + ".TabColor", 0u);
					string tabGroup = databaseFile.Settings.GetString("PrintLayout." + layoutIndex + ".TabGroup", "");
					layout.TabGroup = tabGroup;
					list.Add(layout);
					object[] values = new object[1]
					{
						layout.FullName
					};
					int index = dataGridViewReferenceLayout.Rows.Add(values);
					FrameExternalReferenceSetting.ReferenceLayout referenceLayout = new FrameExternalReferenceSetting.ReferenceLayout();
					referenceLayout.ID = layout.ID;
					referenceLayout.FullName = layout.FullName;
					dataGridViewReferenceLayout.Rows[index].Tag = referenceLayout;
					layoutIndex++;
				}
				while (layoutIndex < @int);
			}
			// A mapping stays as it is when the file still has a layout with the same name and ID.
			// Otherwise its ID is reset to 0 and then taken from the first layout with the same
			// name. For example, layout A, once ID 5 and now ID 7, is re-linked to 7, while a
			// layout no longer present keeps 0 and is dropped on OK.
			foreach (uint current in frameExternalReferenceSetting.ReferenceLayouts.Keys)
			{
				FrameExternalReferenceSetting.ReferenceLayout referenceLayout2 = frameExternalReferenceSetting.ReferenceLayouts[current];
				bool matched = false;
				foreach (Layout current2 in list)
				{
					if (referenceLayout2.FullName == current2.FullName && referenceLayout2.ID == current2.ID)
					{
						matched = true;
						break;
					}
				}
				if (matched)
				{
					continue;
				}
				referenceLayout2.ID = 0u;
				foreach (Layout current3 in list)
				{
					if (referenceLayout2.FullName == current3.FullName)
					{
						referenceLayout2.ID = current3.ID;
						break;
					}
				}
			}
			SetGridViewLayoutAllCheck(@checked: false, noSave: true);
			if (dataGridViewReferenceLayout.Rows.Count > 0)
			{
				dataGridViewReferenceLayout.Rows[0].Selected = true;
				SetGridViewLayoutCheck();
			}
			okButton.Enabled = true;
			buttonSelectAll.Enabled = true;
			buttonSelectAllOff.Enabled = true;
			noEvent = false;
			UpdateSaveTypeComboBox();
			// Only local files enter the path history; an online file stays shown read-only.
			if (string.IsNullOrEmpty(service))
			{
				AddReferenceFilePath(filename);
			}
		}

		/// <summary>
		/// Reads the settings of the reference drawing filename (made absolute against the
		/// document) into databaseFile. A local file is read where it is; a file on the online
		/// storage service is found by its ID (identifier) or else by its path, downloaded to a
		/// temporary file for the read, and returned in file. False, with the reason in text,
		/// when the file cannot be found or read.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool CheckReloadReferenceFile(ref DatabaseFile databaseFile, string filename, string service, string identifier, ref IFile file, ref string text)
		{
			// The path is resolved against the document only when the file lives on the same
			// storage as the document. The online calls below are waited on with GetResult, so the
			// dialog blocks until each one finishes.
			string path = GetAbsolutePath(filename, service);
			string temporaryPath = null;
			try
			{
				if (!string.IsNullOrEmpty(service))
				{
					ICloudStorageService storage = CloudStorageManager.GetService(service, Application.Parameters);
					if (storage == null)
					{
						text = "オンラインストレージに接続できません。\n" + service;
						return false;
					}
					ICloudStorageClient client = storage.GetCloudStorageClient();
					IFile found = null;
					if (!string.IsNullOrEmpty(identifier))
					{
						found = client.GetFileAsync(identifier, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
					}
					// With no ID, or no file found for the ID, the file is looked up by its path.
					if (found == null)
					{
						found = client.FindFileAsync(path, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
					}
					if (found == null)
					{
						text = "ファイルが見つかりません。\n" + path;
						return false;
					}
					file = found;
					// A unique temporary name keeps the file's extension; the download is then
					// read like a local file and deleted in finally.
					temporaryPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + System.IO.Path.GetExtension(found.Name));
					client.DownloadFileAsync(found, temporaryPath, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
					path = temporaryPath;
				}
				else if (!File.Exists(path))
				{
					text = "ファイルが見つかりません。\n" + path;
					return false;
				}
				DatabaseFile readFile = ((ValleLia.Databases.ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
				if (!readFile.SettingsRead(path))
				{
					// The reader's own message is used when it gives one.
					text = string.IsNullOrEmpty(readFile.LastErrorMessage) ? "ファイルの読み込みでエラーが発生しました。\n" + filename : readFile.LastErrorMessage;
					return false;
				}
				databaseFile = readFile;
				return true;
			}
			catch (Exception ex)
			{
				text = "ファイルの読み込みでエラーが発生しました。\n" + ex.Message;
				return false;
			}
			finally
			{
				// The temporary download is removed on both success and failure; an IOException
				// while deleting is ignored.
				if (temporaryPath != null && File.Exists(temporaryPath))
				{
					try
					{
						File.Delete(temporaryPath);
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Checks the file currently in the path box. For an online file the stored ID is updated
		/// and the box shows the path reported by the found file.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool CheckReloadReferenceFile()
		{
			string text = null;
			DatabaseFile databaseFile = null;
			IFile file = null;
			string cloudStorageIdentifier = this.cloudStorageIdentifier;
			string cloudStorageService = this.cloudStorageService;
			if (!CheckReloadReferenceFile(ref databaseFile, comboBoxReferenceFilePath.Value, cloudStorageService, cloudStorageIdentifier, ref file, ref text))
			{
				return false;
			}
			if (file != null)
			{
				this.cloudStorageIdentifier = file.Id;
				comboBoxReferenceFilePath.Value = file.Path;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Keeps a most-recent-first history of at most 10 absolute paths: an existing entry moves
		/// to the front, and a full list drops its last entry first. For example, adding a new path
		/// to 10 entries removes entry 9 and inserts the path at 0. The box becomes editable and
		/// plainly drawn again for the local file.
		/// </summary>
		private void AddReferenceFilePath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				GC.KeepAlive(this);
				return;
			}
			path = GetAbsolutePath(path, null);
			int itemIndex = 0;
			while (itemIndex < comboBoxReferenceFilePath.Items.Count)
			{
				if (comboBoxReferenceFilePath.Items[itemIndex].ToString() == path)
				{
					comboBoxReferenceFilePath.Items.RemoveAt(itemIndex);
					break;
				}
				itemIndex++;
			}
			if (comboBoxReferenceFilePath.Items.Count >= 10)
			{
				comboBoxReferenceFilePath.Items.RemoveAt(9);
			}
			comboBoxReferenceFilePath.Items.Insert(0, path);
			comboBoxReferenceFilePath.SelectedIndex = 0;
			comboBoxReferenceFilePath.OwnerDrawItem = false;
			comboBoxReferenceFilePath.ReadOnly = false;
			comboBoxReferenceFilePath.TabStop = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs on an OK close. An empty path resets the setting and flags a reload; otherwise
		/// mappings whose ID is 0, left unresolved by ReloadReferenceFile, are removed. The keys
		/// are collected first because removing them while enumerating the dictionary would throw.
		/// </summary>
		private void UpdateFrameExternalReferenceSetting()
		{
			frameExternalReferenceSetting.DeleteLayerEntity = checkBoxDeleteLayerEntity.Checked;
			if (string.IsNullOrEmpty(comboBoxReferenceFilePath.Value))
			{
				frameExternalReferenceSetting.Initialize();
				reload = true;
				return;
			}
			if (frameExternalReferenceSetting == null)
			{
				frameExternalReferenceSetting = new FrameExternalReferenceSetting();
			}
			List<uint> list = new List<uint>();
			Dictionary<uint, FrameExternalReferenceSetting.ReferenceLayout>.KeyCollection.Enumerator enumerator = frameExternalReferenceSetting.ReferenceLayouts.Keys.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					uint current = enumerator.Current;
					if (frameExternalReferenceSetting.ReferenceLayouts[current].ID == 0)
					{
						list.Add(current);
					}
				}
				while (enumerator.MoveNext());
			}
			List<uint>.Enumerator enumerator2 = list.GetEnumerator();
			if (enumerator2.MoveNext())
			{
				do
				{
					uint current2 = enumerator2.Current;
					frameExternalReferenceSetting.ReferenceLayouts.Remove(current2);
				}
				while (enumerator2.MoveNext());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows which document layouts use the selected reference layout: it clears all marks,
		/// then checks each row whose layout ID is a key mapped to that reference layout by both
		/// name and ID. A row must be selected in the reference grid. noEvent is set only after
		/// SetGridViewLayoutAllCheck, which leaves it false.
		/// </summary>
		private void SetGridViewLayoutCheck()
		{
			int index = dataGridViewReferenceLayout.SelectedRows[0].Index;
			FrameExternalReferenceSetting.ReferenceLayout referenceLayout = (FrameExternalReferenceSetting.ReferenceLayout)dataGridViewReferenceLayout.Rows[index].Tag;
			ReleaseGridViewLayoutSelected();
			SetGridViewLayoutAllCheck(@checked: false, noSave: true);
			noEvent = true;
			Dictionary<uint, FrameExternalReferenceSetting.ReferenceLayout>.KeyCollection.Enumerator enumerator = frameExternalReferenceSetting.ReferenceLayouts.Keys.GetEnumerator();
			while (enumerator.MoveNext())
			{
				uint current = enumerator.Current;
				FrameExternalReferenceSetting.ReferenceLayout referenceLayout2 = frameExternalReferenceSetting.ReferenceLayouts[current];
				if (!(referenceLayout.FullName == referenceLayout2.FullName) || referenceLayout.ID != referenceLayout2.ID)
				{
					continue;
				}
				foreach (DataGridViewRow row in dataGridViewLayout.Rows)
				{
					if (row.Tag is Layout layout && current == layout.ID)
					{
						row.Cells[0].Tag = true;
						break;
					}
				}
			}
			noEvent = false;
		}

		/// <summary>
		/// Sets the mark of each valid row in indexList and skips indices out of range. In
		/// reference mode each row's layout ID is first unmapped and, when checking, mapped to the
		/// selected reference layout, so one document layout maps to at most one reference layout.
		/// Processing stops when no reference layout is selected or a row has no Layout.
		/// </summary>
		private void SetReferenceLayout([MarshalAs(UnmanagedType.U1)] bool value, List<int> indexList)
		{
			bool loadMark = true;
			if (dataGridViewLayout.RowCount <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			foreach (int current in indexList)
			{
				if (current < 0 || current >= dataGridViewLayout.RowCount)
				{
					continue;
				}
				dataGridViewLayout.Rows[current].Cells[0].Tag = value;
				dataGridViewLayout.InvalidateCell(dataGridViewLayout.Rows[current].Cells[0]);
				if (ReferenceFile)
				{
					if (dataGridViewReferenceLayout.SelectedRows.Count <= 0)
					{
						break;
					}
					int index = dataGridViewReferenceLayout.SelectedRows[0].Index;
					FrameExternalReferenceSetting.ReferenceLayout referenceLayout = dataGridViewReferenceLayout.Rows[index].Tag as FrameExternalReferenceSetting.ReferenceLayout;
					if (referenceLayout != null)
					{
						if (!(dataGridViewLayout.Rows[current].Tag is Layout layout))
						{
							break;
						}
						uint iD = layout.ID;
						frameExternalReferenceSetting.ReferenceLayouts.Remove(iD);
						if (value == loadMark)
						{
							FrameExternalReferenceSetting.ReferenceLayout referenceLayout2 = new FrameExternalReferenceSetting.ReferenceLayout();
							referenceLayout2.ID = referenceLayout.ID;
							referenceLayout2.FullName = referenceLayout.FullName;
							uint iD2 = layout.ID;
							frameExternalReferenceSetting.ReferenceLayouts.Add(iD2, referenceLayout2);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// With noSave, only the marks change; without it, the change also goes through
		/// SetReferenceLayout into the mappings. noEvent ends false whatever it was before.
		/// </summary>
		private void SetGridViewLayoutAllCheck([MarshalAs(UnmanagedType.U1)] bool @checked, [MarshalAs(UnmanagedType.U1)] bool noSave)
		{
			noEvent = noSave;
			List<int> list = new List<int>();
			foreach (DataGridViewRow row in dataGridViewLayout.Rows)
			{
				row.Cells[0].Tag = @checked;
				list.Add(row.Index);
			}
			dataGridViewLayout.Invalidate();
			if (!noSave)
			{
				SetReferenceLayout(@checked, list);
			}
			noEvent = false;
		}

		/// <summary>
		/// Deselects every row and leaves the first row selected when there is one.
		/// </summary>
		private void ReleaseGridViewLayoutSelected()
		{
			foreach (DataGridViewRow row in dataGridViewLayout.Rows)
			{
				row.Selected = false;
			}
			if (dataGridViewLayout.Rows.Count > 0)
			{
				dataGridViewLayout.Rows[0].Selected = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Makes filePath absolute against DocumentBasePath when the file and the document share
		/// storage: both local, or the same service key ignoring case. Otherwise, or when
		/// StringConvert.MakeAbsolutePath gives null, the path is returned unchanged; for example,
		/// an online file path stays as it is for a local document.
		/// </summary>
		private string GetAbsolutePath(string filePath, string service)
		{
			if ((string.IsNullOrEmpty(DocumentCloudStorageService) && string.IsNullOrEmpty(service)) || string.Equals(DocumentCloudStorageService, service, StringComparison.OrdinalIgnoreCase))
			{
				string text = StringConvert.MakeAbsolutePath(DocumentBasePath, filePath);
				if (text != null)
				{
					GC.KeepAlive(this);
					return text;
				}
			}
			return filePath;
		}

		/// <summary>
		/// The inverse of GetAbsolutePath under the same storage test, used to display paths for
		/// the relative save type.
		/// </summary>
		private string GetRelatePath(string filePath, string service)
		{
			if ((string.IsNullOrEmpty(DocumentCloudStorageService) && string.IsNullOrEmpty(service)) || string.Equals(DocumentCloudStorageService, service, StringComparison.OrdinalIgnoreCase))
			{
				string text = StringConvert.MakeRelativePath(DocumentBasePath, filePath);
				if (text != null)
				{
					GC.KeepAlive(this);
					return text;
				}
			}
			return filePath;
		}

		/// <summary>
		/// Both radio buttons raise CheckedChanged on a switch, so ChangeLoadFrameType can run
		/// twice for one switch.
		/// </summary>
		private void RadioButtonReferenceFrame_CheckedChanged(object sender, EventArgs e)
		{
			ChangeLoadFrameType();
		}

		private void RadioButtonLoadFrame_CheckedChanged(object sender, EventArgs e)
		{
			ChangeLoadFrameType();
		}

		/// <summary>
		/// An empty path means clearing the reference, so OK is re-enabled; a new non-empty path is
		/// checked only when the box is left.
		/// </summary>
		private void ComboBoxReferenceFilePath_ValueChanged(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(comboBoxReferenceFilePath.Value))
			{
				okButton.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Switches the frame list between local and shared data, and an unreachable shared folder
		/// forces local mode first. When both back lists exist and the target data need no fresh
		/// read, the current and back lists are swapped; otherwise the current lists are copied to
		/// the back and the target folder is read.
		/// </summary>
		private void radioButtonData_CheckedChanged(object sender, EventArgs e)
		{
			if (SharingModeChecked && !Application.SharingSettings.EnabledSharingDocument)
			{
				Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
				SharingModeChecked = false;
			}
			if (sharingModeNewDocument != SharingModeChecked)
			{
				Cursor cursor = base.Cursor;
				string name = "WaitCursor";
				base.Cursor = Application.Cursors[name];
				if (backFramePacks != null && backLayoutCreateItems != null && (!SharingModeChecked || !Application.SharingSettings.IsNeedReadDocument()))
				{
					List<TagFramePack> list = backFramePacks;
					LayoutCreateItems layoutCreateItems = backLayoutCreateItems;
					backFramePacks = framePacks;
					backLayoutCreateItems = this.layoutCreateItems;
					framePacks = list;
					this.layoutCreateItems = layoutCreateItems;
				}
				else
				{
					backFramePacks = new List<TagFramePack>();
					backFramePacks.AddRange(framePacks);
					backLayoutCreateItems = new LayoutCreateItems();
					backLayoutCreateItems.Copy(layoutCreateItems);
					if (!LoadFile())
					{
						// If the shared read cannot start, the radio buttons are put back; the
						// mode is then equal to sharingModeNewDocument again, so the handler
						// raised by that change does not reload.
						byte b = (byte)(!SharingModeChecked ? 1u : 0u);
						SharingModeChecked = b != 0;
						base.Cursor = cursor;
						return;
					}
				}
				// The previous mode's choice moves into backSelectedName, and the choice
				// remembered for the new mode is selected when that frame still exists.
				string name2 = backSelectedName;
				backSelectedName = SelectedFrameName;
				UpdateFrameList();
				SelectedFrameName = name2;
				labelSharingPath.Visible = SharingModeChecked;
				sharingModeNewDocument = SharingModeChecked;
				base.Cursor = cursor;
			}
		}

		/// <summary>
		/// Choosing another frame replaces textInfos, which drops texts replaced for the previous
		/// frame.
		/// </summary>
		private void FrameComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (frameComboBox.SelectedItem is TagFramePack tagFramePack)
			{
				textInfos = tagFramePack.FrameInfo.TextInfos;
			}
		}

		/// <summary>
		/// Opens the frame editor. In shared mode the shared data is locked first: a failed lock
		/// stops here, changed shared data is reloaded and unlocked without editing, and declining
		/// the prompt unlocks. Each return after a successful lock unlocks first.
		/// </summary>
		private void flatButtonEdit_ButtonClick(object sender, EventArgs e)
		{
			if (SharingModeChecked)
			{
				_ = Application.SharingSettings.FullPathDocument;
				SharingLockInfo sharingLockInfo = Application.SharingSettings.LockDocument();
				if (!sharingLockInfo.Success)
				{
					string caption = "共有の設定";
					Application.MessageBox.ShowError(sharingLockInfo.MsgLockInfo, caption);
					GC.KeepAlive(this);
					return;
				}
				if (Application.SharingSettings.IsNeedReadDocument())
				{
					Application.MessageBox.ShowInformation("共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。", "共有の設定");
					LoadFile();
					UpdateFrameList();
					Application.SharingSettings.UnlockDocument();
					GC.KeepAlive(this);
					return;
				}
				if (Application.MessageBox.ShowInformationYesNo("共有している設定(図面の初期値)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。\nダイアログを閉じると編集は終了します。", "共有の設定") != DialogResult.Yes)
				{
					Application.SharingSettings.UnlockDocument();
					GC.KeepAlive(this);
					return;
				}
			}
			else
			{
				_ = Application.Directories.LocalDataFiles;
			}
			FrameInfos frameInfos = new FrameInfos();
			FrameOrder frameOrder = new FrameOrder();
			// Only frames whose entities were read are offered for editing.
			List<TagFramePack>.Enumerator enumerator = framePacks.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					TagFramePack current = enumerator.Current;
					if (current.Entities != null)
					{
						frameInfos.Add(current.FrameInfo);
						frameOrder.Add(current.FrameInfo.Name);
					}
				}
				while (enumerator.MoveNext());
			}
			EditFramesDialog editFramesDialog = new EditFramesDialog(frameInfos, frameOrder, layoutCreateItems);
			editFramesDialog.SharingModeDocument = sharingModeNewDocument;
			editFramesDialog.SelectedFrameName = SelectedFrameName;
			// After an OK edit the frames are read again from disk, and the editor's chosen frame,
			// or else the first frame, is selected.
			if (Application.ModalDialog.Show(editFramesDialog, this) == DialogResult.OK)
			{
				frameInfos = editFramesDialog.FrameInfos;
				frameOrder = editFramesDialog.FrameOrder;
				frameInfos.Sort(frameOrder);
				LoadFile();
				UpdateFrameList();
				if (string.IsNullOrEmpty(editFramesDialog.SelectedFrameName))
				{
					frameComboBox.SelectedIndex = 0;
				}
				else
				{
					SelectedFrameName = editFramesDialog.SelectedFrameName;
				}
			}
			if (SharingModeChecked)
			{
				Application.SharingSettings.UnlockDocument();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Re-reads the reference file when the path in the box, made absolute, differs from the
		/// stored file name; the empty identifier makes an online lookup go by path. The box then
		/// shows the path in the form the save type asks for.
		/// </summary>
		private void ComboBoxReferenceFilePath_Leave(object sender, EventArgs e)
		{
			if (!enabledComboLeaveEvent)
			{
				enabledComboLeaveEvent = true;
				string cloudStorageService = this.cloudStorageService;
				string absolutePath = GetAbsolutePath(comboBoxReferenceFilePath.Value, cloudStorageService);
				if (frameExternalReferenceSetting.FileName != absolutePath)
				{
					ReloadReferenceFile(absolutePath, this.cloudStorageService, "");
				}
				if (IsSaveTypeRelatePath)
				{
					string cloudStorageService2 = this.cloudStorageService;
					comboBoxReferenceFilePath.Value = GetRelatePath(comboBoxReferenceFilePath.Value, cloudStorageService2);
				}
				else
				{
					string cloudStorageService3 = this.cloudStorageService;
					comboBoxReferenceFilePath.Value = GetAbsolutePath(comboBoxReferenceFilePath.Value, cloudStorageService3);
				}
				enabledComboLeaveEvent = false;
			}
		}

		/// <summary>
		/// Owner drawing is on only for online files. A service key that parses is drawn with its
		/// image; anything else is drawn as plain text.
		/// </summary>
		private void ComboBoxReferenceFilePath_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (CloudStorageManager.TryParseCloudStorageKey(cloudStorageService, out string cloudStorageKey, out string[] _))
			{
				Color backColor = e.BackColor;
				Color foreColor = e.ForeColor;
				Rectangle bounds = e.Bounds;
				ValueBox valueBox = comboBoxReferenceFilePath;
				ControlPaint.DrawImageItem(e.Graphics, cloudStorageKey, valueBox.Value, e.Font, bounds, foreColor, backColor);
			}
			else
			{
				Color backColor2 = e.BackColor;
				Color foreColor2 = e.ForeColor;
				Rectangle bounds2 = e.Bounds;
				ValueBox valueBox2 = comboBoxReferenceFilePath;
				ControlPaint.DrawTextItem(e.Graphics, valueBox2.Value, e.Font, bounds2, foreColor2, backColor2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Picks a local reference file. After OK the path enters the history, the service is
		/// cleared, the folder is remembered, and the file is re-read when its name or service
		/// changed. All mappings are then cleared and only the layout at currentLayoutIndex is
		/// mapped to the selected reference layout, which is the first one after a re-read. The
		/// relative display also applies after Cancel.
		/// </summary>
		private void ButtonSelectFile_ButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			string theName = "LoadFrameDialog.ReferenceFileDirectory";
			openFileDialog.InitialDirectory = Application.Parameters.GetDirectory(theName);
			openFileDialog.Filter = "図面ファイル (*.reb)|*.reb";
			if (Application.Info.AcademicOption)
			{
				string oldValue = "*.reb";
				string newValue = "*.areb;*.reb";
				openFileDialog.Filter = openFileDialog.Filter.Replace(oldValue, newValue);
			}
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "図枠ファイルの選択";
			if (Application.ModalDialog.Show(openFileDialog) == DialogResult.OK)
			{
				AddReferenceFilePath(openFileDialog.FileName);
				comboBoxReferenceFilePath.Value = openFileDialog.FileName;
				cloudStorageService = "";
				string theName2 = "LoadFrameDialog.ReferenceFileDirectory";
				Application.Parameters.set_String(theName2, Path.GetDirectoryName(openFileDialog.FileName));
				if (frameExternalReferenceSetting.FileName != comboBoxReferenceFilePath.Value || frameExternalReferenceSetting.CloudStorageService != cloudStorageService)
				{
					string text = "";
					string cloudService = cloudStorageService;
					ReloadReferenceFile(comboBoxReferenceFilePath.Value, cloudService, text);
				}
				SetGridViewLayoutAllCheck(@checked: false, noSave: false);
				List<int> list = new List<int>();
				list.Add(currentLayoutIndex);
				SetReferenceLayout(value: true, list);
			}
			if (IsSaveTypeRelatePath)
			{
				string cloudStorageService = this.cloudStorageService;
				comboBoxReferenceFilePath.Value = GetRelatePath(comboBoxReferenceFilePath.Value, cloudStorageService);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the menu just below the button.
		/// </summary>
		private void ButtonSelectFile_DropDownButtonClick(object sender, EventArgs e)
		{
			SplitFlatButton splitFlatButton = buttonSelectFile;
			contextMenuSelectFile.Show(splitFlatButton, 0, ((Control)buttonSelectFile).Height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Picks a reference file on an online storage service: choose a service, sign in when it
		/// uses OAuth2 and needs a login, then choose a file. The box shows the file read-only, the
		/// file is re-read by its ID when its name or service changed, and mappings are reset to
		/// the current layout as for a local file. Each cancel returns without change.
		/// </summary>
		private void ContextMenuItemCloud_Click(object sender, EventArgs e)
		{
			string text = CloudStorageSelectDialog.ShowDialog("図枠ファイルの選択");
			if (string.IsNullOrEmpty(text))
			{
				GC.KeepAlive(this);
				return;
			}
			ICloudStorageService service = CloudStorageManager.GetService(text, Application.Parameters);
			if (service == null)
			{
				GC.KeepAlive(this);
				return;
			}
			IOAuth2Client iOAuth2Client = service as IOAuth2Client;
			if (iOAuth2Client != null && OAuth2Dialog.ShowDialogIfNeedLogin(iOAuth2Client, false, true) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			CloudOpenFileDialog cloudOpenFileDialog = new CloudOpenFileDialog(service);
			cloudOpenFileDialog.Text = "図枠ファイルの選択";
			if (Application.Info.AcademicOption)
			{
				string filterName = "図面ファイル (*.areb;*.reb)";
				string[] extensions = new string[2] { ".reb", ".areb" };
				cloudOpenFileDialog.Filters.Add(filterName, extensions);
			}
			else
			{
				string filterName2 = "図面ファイル (*.reb)";
				string[] extensions2 = new string[1] { ".reb" };
				cloudOpenFileDialog.Filters.Add(filterName2, extensions2);
			}
			if (Application.ModalDialog.Show(cloudOpenFileDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}
			IFile selectedFile = cloudOpenFileDialog.SelectedFile;
			cloudStorageService = cloudOpenFileDialog.CloudStorageKey;
			comboBoxReferenceFilePath.Value = selectedFile.Path;
			comboBoxReferenceFilePath.OwnerDrawItem = true;
			comboBoxReferenceFilePath.ReadOnly = true;
			comboBoxReferenceFilePath.TabStop = false;
			if (comboBoxReferenceFilePath.Focused)
			{
				SelectNextControl(comboBoxReferenceFilePath, forward: true, tabStopOnly: true, nested: true, wrap: true);
			}
			if (frameExternalReferenceSetting.FileName != comboBoxReferenceFilePath.Value || frameExternalReferenceSetting.CloudStorageService != cloudStorageService)
			{
				string serviceKey = this.cloudStorageService;
				ValueBox valueBox = comboBoxReferenceFilePath;
				ReloadReferenceFile(valueBox.Value, serviceKey, selectedFile.Id);
			}
			SetGridViewLayoutAllCheck(@checked: false, noSave: false);
			List<int> list = new List<int>();
			list.Add(currentLayoutIndex);
			SetReferenceLayout(value: true, list);
			if (IsSaveTypeRelatePath)
			{
				string cloudStorageService2 = this.cloudStorageService;
				comboBoxReferenceFilePath.Value = GetRelatePath(comboBoxReferenceFilePath.Value, cloudStorageService2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads the current reference file again, using the stored ID for an online file, then
		/// shows the path in the form the save type asks for.
		/// </summary>
		private void ButtonReloadFile_ButtonClick(object sender, EventArgs e)
		{
			string cloudStorageService = this.cloudStorageService;
			string absolutePath = GetAbsolutePath(comboBoxReferenceFilePath.Value, cloudStorageService);
			ReloadReferenceFile(absolutePath, this.cloudStorageService, cloudStorageIdentifier);
			if (IsSaveTypeRelatePath)
			{
				string cloudStorageService2 = this.cloudStorageService;
				comboBoxReferenceFilePath.Value = GetRelatePath(comboBoxReferenceFilePath.Value, cloudStorageService2);
			}
			else
			{
				string cloudStorageService3 = this.cloudStorageService;
				comboBoxReferenceFilePath.Value = GetAbsolutePath(comboBoxReferenceFilePath.Value, cloudStorageService3);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies the save type into the setting and re-displays the path; the file ID is stored
		/// only for index 2. The handler is ignored while noEvent is set or when there is no
		/// setting.
		/// </summary>
		private void ComboBoxSaveType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!noEvent && frameExternalReferenceSetting != null)
			{
				frameExternalReferenceSetting.RelativePath = IsSaveTypeRelatePath;
				frameExternalReferenceSetting.CloudStorageIdentifier = ((!IsFileIdReference) ? "" : cloudStorageIdentifier);
				if (!IsSaveTypeRelatePath)
				{
					string cloudStorageService = this.cloudStorageService;
					comboBoxReferenceFilePath.Value = GetAbsolutePath(comboBoxReferenceFilePath.Value, cloudStorageService);
				}
				else
				{
					string cloudStorageService2 = this.cloudStorageService;
					comboBoxReferenceFilePath.Value = GetRelatePath(comboBoxReferenceFilePath.Value, cloudStorageService2);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Copies the embed flag into the setting when it differs.
		/// </summary>
		private void CheckBoxEmbedFile_CheckedChanged(object sender, EventArgs e)
		{
			if (frameExternalReferenceSetting != null)
			{
				bool embed = frameExternalReferenceSetting.Embed;
				if (embed != checkBoxEmbedFile.Checked)
				{
					frameExternalReferenceSetting.Embed = checkBoxEmbedFile.Checked;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Selecting a reference layout shows the document layouts mapped to it; losing the
		/// selection clears the marks without touching the mappings.
		/// </summary>
		private void DataGridViewReferenceLayout_SelectionChanged(object sender, EventArgs e)
		{
			if (!noEvent)
			{
				if (dataGridViewReferenceLayout.SelectedRows.Count > 0 && dataGridViewReferenceLayout.Rows.Count > 0)
				{
					SetGridViewLayoutCheck();
				}
				else
				{
					SetGridViewLayoutAllCheck(@checked: false, noSave: true);
				}
			}
		}

		/// <summary>
		/// A left click on a check cell toggles the clicked row's mark. When that row is part of
		/// the selection, every selected row gets the new value; for example, with rows 1 to 3
		/// selected, clicking unchecked row 2 checks all three. In reference mode a reference
		/// layout must be selected.
		/// </summary>
		private void DataGridViewLayout_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				DataGridView dataGridView = dataGridViewLayout;
				if (e.RowIndex < dataGridView.Rows.Count && e.Button == MouseButtons.Left && (!ReferenceFile || dataGridViewReferenceLayout.SelectedRows.Count > 0))
				{
					bool value = !(bool)dataGridViewLayout.Rows[e.RowIndex].Cells[0].Tag;
					List<int> list = new List<int>();
					if (dataGridViewLayout.Rows[e.RowIndex].Selected && dataGridViewLayout.SelectedRows != null)
					{
						foreach (DataGridViewRow selectedRow in dataGridViewLayout.SelectedRows)
						{
							list.Add(selectedRow.Index);
						}
					}
					else
					{
						list.Add(e.RowIndex);
					}
					SetReferenceLayout(value, list);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Draws the check column itself: the cell background, then a checkbox centred on the cell
		/// from the row's bool mark, then the border. Setting Handled stops the default painting.
		/// </summary>
		private void DataGridViewLayout_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex != 0 && e.ColumnIndex != 4)
			{
				GC.KeepAlive(this);
			}
			else
			{
				if (e.RowIndex < 0)
				{
					return;
				}
				DataGridView dataGridView = dataGridViewLayout;
				if (e.RowIndex >= dataGridView.Rows.Count)
				{
					return;
				}
				// Bit 5, value 32, is DataGridViewElementStates.Selected.
				bool selected = (((uint)e.State >> 5) & 1u) != 0;
				if (e.ColumnIndex == 0)
				{
					System.Windows.Forms.VisualStyles.CheckBoxState checkBoxState = ((!(bool)dataGridViewLayout.Rows[e.RowIndex].Cells[0].Tag) ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
					Size glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, checkBoxState);
					// Centering example: a cell at x 0, y 0, 30 wide and 20 high, with a 13 by 13
					// glyph, gives the centre 15, 10 and the top-left 9, 4.
					Point location = new Point(y: e.CellBounds.Y + e.CellBounds.Height / 2, x: e.CellBounds.X + e.CellBounds.Width / 2);
					location.X -= glyphSize.Width / 2;
					location.Y -= glyphSize.Height / 2;
					if (selected)
					{
						Color selectionBackColor = e.CellStyle.SelectionBackColor;
						Rectangle cellBounds = e.CellBounds;
						ControlPaint.FillRectangle(e.Graphics, cellBounds, selectionBackColor);
					}
					else
					{
						Color backColor = e.CellStyle.BackColor;
						Rectangle cellBounds2 = e.CellBounds;
						ControlPaint.FillRectangle(e.Graphics, cellBounds2, backColor);
					}
					CheckBoxRenderer.DrawCheckBox(e.Graphics, location, checkBoxState);
				}
				else
				{
					Layout layout = (Layout)dataGridViewLayout.Rows[e.RowIndex].Cells[1].Value;
					string value = dataGridViewLayout.Rows[e.RowIndex].Cells[4].Value.ToString();
					if (selected)
					{
						Color selectionBackColor = e.CellStyle.SelectionBackColor;
						Color selectionForeColor = e.CellStyle.SelectionForeColor;
						Rectangle cellBounds = e.CellBounds;
						uint tabColor = layout.TabColor;
						ControlPaint.DrawLayoutItem(e.Graphics, tabColor, value, e.CellStyle.Font, cellBounds, selectionForeColor, selectionBackColor);
					}
					else
					{
						Color backColor = e.CellStyle.BackColor;
						Color foreColor = e.CellStyle.ForeColor;
						Rectangle cellBounds2 = e.CellBounds;
						uint tabColor2 = layout.TabColor;
						ControlPaint.DrawLayoutItem(e.Graphics, tabColor2, value, e.CellStyle.Font, cellBounds2, foreColor, backColor);
					}
				}
				Rectangle cellBounds3 = e.CellBounds;
				e.Paint(cellBounds3, DataGridViewPaintParts.Border);
				e.Handled = true;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Without noSave, in reference mode every layout is mapped to the selected reference
		/// layout when one is selected.
		/// </summary>
		private void ButtonSelectAll_Click(object sender, EventArgs e)
		{
			SetGridViewLayoutAllCheck(@checked: true, noSave: false);
		}

		/// <summary>
		/// Unchecks every row and, in reference mode, removes the mapping of every layout.
		/// </summary>
		private void ButtonSelectAllOff_Click(object sender, EventArgs e)
		{
			SetGridViewLayoutAllCheck(@checked: false, noSave: false);
		}

		/// <summary>
		/// Recomputes the frame column when the layer changes. A layout counts as having a frame
		/// when a CommonEntity on that layer belongs to it, or when the reference setting lists it.
		/// For example, entities on the layer in layouts with IDs 3 and 5 mark those two rows, plus
		/// any referenced layout.
		/// </summary>
		private void layerComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (Layer == null)
			{
				return;
			}
			uint iD = Layer.ID;
			UInt32Collection uInt32Collection = new UInt32Collection();
			Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = entities.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					CommonEntity commonEntity = enumerator.Current as CommonEntity;
					if (commonEntity != null && commonEntity.LayoutID != 0 && ((Entity)commonEntity).LayerID == iD && !uInt32Collection.Contains(commonEntity.LayoutID))
					{
						uInt32Collection.Add(commonEntity.LayoutID);
					}
				}
				while (enumerator.MoveNext());
			}
			// Rows whose Tag is not a Layout keep their text.
			int rowIndex = 0;
			if (0 < dataGridViewLayout.RowCount)
			{
				do
				{
					if (dataGridViewLayout.Rows[rowIndex].Tag is Layout layout)
					{
						if (!uInt32Collection.Contains(layout.ID) && (frameExternalReferenceSetting == null || !frameExternalReferenceSetting.IsReference(layout.ID)))
						{
							dataGridViewLayout[3, rowIndex].Value = "なし";
						}
						else
						{
							dataGridViewLayout[3, rowIndex].Value = "あり";
						}
					}
					rowIndex++;
				}
				while (rowIndex < dataGridViewLayout.RowCount);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Edits the selected frame's texts. The dialog size is restored before and saved after
		/// whatever the result, and only OK replaces textInfos.
		/// </summary>
		private void flatButtonReplaceText_Click(object sender, EventArgs e)
		{
			LoadFrameTextReplaceDialog loadFrameTextReplaceDialog = new LoadFrameTextReplaceDialog();
			loadFrameTextReplaceDialog.Initialize(textInfos);
			string theName = "LoadFrameTextReplaceDialog.Size";
			Application.Parameters.GetWindowSize(theName, loadFrameTextReplaceDialog);
			DialogResult dialogResult = Application.ModalDialog.Show(loadFrameTextReplaceDialog);
			string theName2 = "LoadFrameTextReplaceDialog.Size";
			Application.Parameters.SetWindowSize(theName2, loadFrameTextReplaceDialog);
			if (dialogResult == DialogResult.OK)
			{
				textInfos = loadFrameTextReplaceDialog.TextInfos;
			}
		}
	}
}
