/*
 * Lets the user pick a building from the BIMXD service and then, depending on the mode, either
 * choose drawings, their base floors or viewports and the element categories to upload as IFC, or
 * choose one building flow and a CSV destination to download. Callers set BimXdClient and
 * BimXdExecutionType before the dialog is shown, because Load lays out the panels by mode and
 * Shown fetches the buildings. Each building choice reloads the drawings and, outside upload mode,
 * the building flows. Per-drawing choices live in each row's Tag and the drawing array in the
 * grid's Tag; GetUploadFileData, UpdateParameters and the closing check read them by row index.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.IFCdirect;
using ValleLia.Web.BIMXD;
using ValleLia.Web.OAuth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;


namespace ValleLia.Commands.IFCdirect
{
	/// <summary>
	/// Implements IHelpTopic so the help lookup gets a topic that depends on the current mode.
	/// </summary>
	public class BimXdDrawingInfoDialog : Form, IHelpTopic
	{
		/// <summary>
		/// The mode decides which panels Load shows, the window title, the help topic and the
		/// settings key under which the window size is stored.
		/// </summary>
		public enum ExecutionType
		{
			UploadIFC,
			DownloadCSV,
		}

		/// <summary>
		/// One entry per checked drawing that has a floor or viewport setting. IsSelectFloor
		/// decides whether FloorNameList or ViewportID is filled; the other keeps its default, an
		/// empty list or 0.
		/// </summary>
		public class UploadFileData
		{
			public string FilePath;
			public bool IsSelectFloor;
			public List<string> FloorNameList;
			public uint ViewportID;
			public string FileID;

			public UploadFileData()
			{
				// The list is created here, so GetUploadFileData can add floor names straight
				// away.
				FloorNameList = new List<string>();
			}
		}

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button cancelButton2;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private Panel entityPanel;
		private CheckBox checkBoxEnablePipe;
		private CheckBox checkBoxEnableMachine;
		private CheckBox checkBoxEnableSleeve;
		private CheckBox checkBoxEnableArchitecture;
		private CheckBox checkBoxEnable3DGeneral;
		private CheckBox checkBoxEnableElectric;
		private CheckBox checkBoxEnableFireCompartment;
		private CheckBox checkBoxEnableSteel;
		private CheckBox checkBoxEnableSpace;
		private CheckBox checkBoxEnableDuct;
		private CheckBox checkBoxEnableDiffuser;
		private Panel typeOfWorkPanel;
		private ValleLia.Forms.Controls.DataGridView typeOfWorksDataGridView;
		private Panel drawingPanel;
		private GroupBox groupBox1;
		private DataGridViewCheckBoxColumn ColumnCheck;
		private DataGridViewTextBoxColumn ColumnBuildingFlowName;
		private CheckBox checkBoxEnableExternal;
		private ValleLia.Forms.Controls.FlatButton addPropertyReferenceButton;
		private ValleLia.Forms.Controls.FlatButton saveCSVFileButton;
		private DataGridViewTextBoxColumn ColumnDrawingName;
		private DataGridViewTextBoxColumn ColumnBaseFloorOrViewport;
		private DataGridViewTextBoxColumn ColumnNone;
		private ValleLia.Forms.Controls.DataGridView drawingsDataGridView;
		private ValleLia.Forms.Controls.ValueBox buildingsValueBox;
		private ValleLia.Forms.Controls.FlatButton checkAllButton;
		private ValleLia.Forms.Controls.FlatButton uncheckAllButton;
		private ValleLia.Forms.Controls.FlatButton baseFloorOrViewportSettingButton;
		private ValleLia.Forms.Controls.FlatButton flatButtonIFCproperty;
		private System.ComponentModel.Container components = null;
		private ValleLia.Tools.SettingsProvider settings;
		/// <summary>
		/// Resolves saved floor names back to floor objects when drawings are reloaded; names it
		/// cannot find are dropped.
		/// </summary>
		private ValleLia.Tools.FloorHeightSetting floorHeightSetting;
		/// <summary>
		/// Searched to turn a viewport ID into a display name, and handed to the base floor dialog.
		/// </summary>
		private System.Collections.Generic.List<BimXdBaseFloorSettingDialog.Layout> layouts;
		/// <summary>
		/// Passed only to the IFC property dialog.
		/// </summary>
		private Command command;
		private ExecutionType executionType;

		/// <summary>
		/// The setter also sets the window title, but only for the two known modes. It must be set
		/// before Load runs, since Load reads executionType to hide panels.
		/// </summary>
		public ExecutionType BimXdExecutionType
		{
			get
			{
				return executionType;
			}
			set
			{
				executionType = value;
				if (value == ExecutionType.UploadIFC)
				{
					Text = "図面情報の保存";
				}
				else if (value == ExecutionType.DownloadCSV)
				{
					Text = "図面情報の取得";
				}
			}
		}

		public string BuildingName
		{
			get
			{
				string result = buildingsValueBox.Value;
				// GC.KeepAlive keeps the form reachable until the control value has been read; the
				// same call closes most methods here.
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				buildingsValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}


		// メンバ変数
		private const int ColumnCheckIndex = 0;
		private const int ColumnDrawingNameIndex = 1;
		private const int ColumnBaseFloorOrViewportIndex = 2;

		private BimXdClient bimXdClient;
		private BimXdClient.BimXdBuilding[] bimXdBuildings;
		private string saveDir;
		private string saveFileName;
		private ValleLia.Tools.IFCdirect.ExportSettings_Pset exportSettingsPset;


		public BimXdClient BimXdClient
		{
			get
			{
				return bimXdClient;
			}
			set
			{
				bimXdClient = value;
			}
		}

		/// <summary>
		/// Maps the combo index onto bimXdBuildings, which works because SetBuildingsValueBox adds
		/// names in array order. It needs bimXdBuildings, which Shown fills, and returns an empty
		/// string when nothing is selected.
		/// </summary>
		public string SelectedBuildingCode
		{
			get
			{
				var index = buildingsValueBox.SelectedIndex;
				if (index >= 0 && index < bimXdBuildings.Length)
				{
					var result = bimXdBuildings[index].Code;
					GC.KeepAlive(this);
					return result;
				}
				return "";
			}
		}
		/// <summary>
		/// Reads the flow stored in the Tag of the first selected row. MultiSelect is off, so there
		/// is at most one such row. It returns 0 when no row is selected or the Tag holds no flow.
		/// </summary>
		public int SelectedBuildingFlowId
		{
			get
			{
				if (typeOfWorksDataGridView.SelectedRows.Count == 0)
				{
					GC.KeepAlive(this);
					return 0;
				}

				var index = typeOfWorksDataGridView.SelectedRows[0].Index;
				if (index >= 0 && index < typeOfWorksDataGridView.RowCount)
				{
					var bimXdBuildingFlow = typeOfWorksDataGridView.Rows[index].Tag as BimXdClient.BimXdBuildingFlow;
					if (bimXdBuildingFlow == null)
					{
						GC.KeepAlive(this);
						return 0;
					}

					var id = bimXdBuildingFlow.ID;
					GC.KeepAlive(this);
					return id;
				}

				GC.KeepAlive(this);
				return 0;
			}
		}
		/// <summary>
		/// Same lookup as SelectedBuildingFlowId, but returns the flow name, or an empty string in
		/// the same fallback cases.
		/// </summary>
		public string SelectedBuildingFlowName
		{
			get
			{
				if (typeOfWorksDataGridView.SelectedRows.Count == 0)
				{
					GC.KeepAlive(this);
					return "";
				}

				var index = typeOfWorksDataGridView.SelectedRows[0].Index;
				if (index >= 0 && index < typeOfWorksDataGridView.RowCount)
				{
					var bimXdBuildingFlow = typeOfWorksDataGridView.Rows[index].Tag as BimXdClient.BimXdBuildingFlow;
					if (bimXdBuildingFlow == null)
					{
						GC.KeepAlive(this);
						return "";
					}

					var name = bimXdBuildingFlow.Name;
					GC.KeepAlive(this);
					return name;
				}

				GC.KeepAlive(this);
				return "";
			}
		}

		/// <summary>
		/// The CSV button sets this to the chosen folder. In upload mode only this setter provides
		/// it, and GetUploadFileData combines it with each file name.
		/// </summary>
		public string SaveDir
		{
			get
			{
				return saveDir;
			}

			set
			{
				saveDir = value;
			}
		}
		/// <summary>
		/// Full path picked in the CSV save dialog; it stays null until that dialog returns OK.
		/// </summary>
		public string SaveFileName
		{
			get
			{
				return saveFileName;
			}
		}

		// 描画対象の選択
		public bool EnablePipe
		{
			// Each of these getters reports one category checkbox. AcquireParameters and
			// UpdateParameters load and store the same boxes.
			get
			{
				var result = checkBoxEnablePipe.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableDuct
		{
			get
			{
				var result = checkBoxEnableDuct.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableDiffuser
		{
			get
			{
				var result = checkBoxEnableDiffuser.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableElectric
		{
			get
			{
				var result = checkBoxEnableElectric.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}

		public bool EnableMachine
		{
			get
			{
				var result = checkBoxEnableMachine.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableArchitecture
		{
			get
			{
				var result = checkBoxEnableArchitecture.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableSleeve
		{
			get
			{
				var result = checkBoxEnableSleeve.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableSteel
		{
			get
			{
				var result = checkBoxEnableSteel.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool Enable3DGeneral
		{
			get
			{
				var result = checkBoxEnable3DGeneral.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableSpace
		{
			get
			{
				var result = checkBoxEnableSpace.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableFireCompartment
		{
			get
			{
				var result = checkBoxEnableFireCompartment.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool EnableExternal
		{
			get
			{
				var result = checkBoxEnableExternal.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Loaded in the constructor and changed in place when the IFC property dialog returns OK.
		/// </summary>
		public ExportSettings_Pset ExportSettingsPset
		{
			get
			{
				return exportSettingsPset;
			}
		}

		// コンストラクタ
		public BimXdDrawingInfoDialog(
			SettingsProvider settings,
			FloorHeightSetting floorHeightSetting,
			List<BimXdBaseFloorSettingDialog.Layout> layouts,
			Command command)
		{
			// Becomes true only after every step has succeeded. If any step throws, the finally
			// block disposes the half-built form before the exception propagates.
			var disposing = false;
			try
			{
				// コンポーネント設計機能に必要です。
				InitializeComponent();

				// ダイアログフォントを設定
				DpiHelper.SetupDefaultFont(this);

				// フォーム設定
				this.FormBorderStyle = FormBorderStyle.Sizable;
				// At this point Size is still the designer size. Load later subtracts the height
				// of the hidden panels from this minimum.
				this.MinimumSize = Size;

				// データグリッドビュー設定
				drawingsDataGridView.NotSelectColumns = new[] { ColumnCheckIndex };

				// メンバ初期化
				this.settings = settings;
				this.floorHeightSetting = floorHeightSetting;
				this.layouts = layouts;
				this.command = command;

				// パラメータ読み込み
				exportSettingsPset = new ExportSettings_Pset();
				// FlatButtonIFCproperty saves under the same key, so the property set round-trips
				// between sessions.
				string key = "Cmd.IFCdirect.BimXdDrawingInfoDialog";
				exportSettingsPset.Load(ValleLia.Application.Settings, key);

				GC.KeepAlive(this);
				disposing = true;
			}
			finally
			{
				if (!disposing)
					base.Dispose(true);
			}
		}

		# region Windows フォーム デザイナで生成されたコード

		// メッソド	(InitializeComponent)
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(BimXdDrawingInfoDialog));
			this.drawingsDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.ColumnDrawingName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnBaseFloorOrViewport = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnNone = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buildingsValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.checkAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.baseFloorOrViewportSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.entityPanel = new System.Windows.Forms.Panel();
			this.flatButtonIFCproperty = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxEnablePipe = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableMachine = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableSleeve = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableArchitecture = new System.Windows.Forms.CheckBox();
			this.checkBoxEnable3DGeneral = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableElectric = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableFireCompartment = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableSteel = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableSpace = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableDuct = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableDiffuser = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxEnableExternal = new System.Windows.Forms.CheckBox();
			this.typeOfWorkPanel = new System.Windows.Forms.Panel();
			this.cancelButton2 = new System.Windows.Forms.Button();
			this.addPropertyReferenceButton = new ValleLia.Forms.Controls.FlatButton();
			this.label3 = new System.Windows.Forms.Label();
			this.saveCSVFileButton = new ValleLia.Forms.Controls.FlatButton();
			this.typeOfWorksDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnBuildingFlowName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label6 = new System.Windows.Forms.Label();
			this.drawingPanel = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();

			((System.ComponentModel.ISupportInitialize)(this.drawingsDataGridView)).BeginInit();
			this.entityPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.typeOfWorkPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.typeOfWorksDataGridView)).BeginInit();
			this.drawingPanel.SuspendLayout();
			this.SuspendLayout();
			
			// drawingsDataGridView
			this.drawingsDataGridView.AllowUserToAddRows = false;
			this.drawingsDataGridView.AllowUserToDeleteRows = false;
			this.drawingsDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.drawingsDataGridView, "drawingsDataGridView");
			this.drawingsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.drawingsDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.drawingsDataGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.ColumnCheck,
				this.ColumnDrawingName,
				this.ColumnBaseFloorOrViewport,
				this.ColumnNone
			});
			this.drawingsDataGridView.DisplayDisabled = false;
			this.drawingsDataGridView.Name = "drawingsDataGridView";
			this.drawingsDataGridView.RowHeadersVisible = false;
			this.drawingsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.drawingsDataGridView.NotSelectColumnCellClick += new DataGridViewCellMouseEventHandler(this.DrawingsDataGridView_NotSelectColumnCellClick);
			this.drawingsDataGridView.SelectionChanged += new EventHandler(this.DrawingsDataGridView_SelectionChanged);
			
			// ColumnCheck
			resources.ApplyResources(this.ColumnCheck, "ColumnCheck");
			this.ColumnCheck.Name = "ColumnCheck";
			this.ColumnCheck.Resizable = DataGridViewTriState.True;
			
			// ColumnDrawingName
			resources.ApplyResources(this.ColumnDrawingName, "ColumnDrawingName");
			this.ColumnDrawingName.Name = "ColumnDrawingName";
			this.ColumnDrawingName.ReadOnly = true;
			this.ColumnDrawingName.SortMode = DataGridViewColumnSortMode.NotSortable;
			
			// ColumnBaseFloorOrViewport
			resources.ApplyResources(this.ColumnBaseFloorOrViewport, "ColumnBaseFloorOrViewport");
			this.ColumnBaseFloorOrViewport.Name = "ColumnBaseFloorOrViewport";
			this.ColumnBaseFloorOrViewport.ReadOnly = true;
			this.ColumnBaseFloorOrViewport.SortMode = DataGridViewColumnSortMode.NotSortable;
			
			// ColumnNone
			this.ColumnNone.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ColumnNone, "ColumnNone");
			this.ColumnNone.Name = "ColumnNone";
			this.ColumnNone.ReadOnly = true;
			this.ColumnNone.SortMode = DataGridViewColumnSortMode.NotSortable;
			
			// buildingsValueBox
			resources.ApplyResources(this.buildingsValueBox, "buildingsValueBox");
			this.buildingsValueBox.Name = "buildingsValueBox";
			this.buildingsValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.buildingsValueBox.SelectedIndexChanged += new EventHandler(this.BuildingsValueBox_SelectedIndexChanged);
			
			// okButton
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			
			// cancelButton
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			
			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			
			// checkAllButton
			resources.ApplyResources(this.checkAllButton, "checkAllButton");
			this.checkAllButton.FlatStyle = false;
			this.checkAllButton.Name = "checkAllButton";
			this.checkAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkAllButton.ButtonClick += new EventHandler(this.CheckAllButton_ButtonClick);
			
			// uncheckAllButton
			resources.ApplyResources(this.uncheckAllButton, "uncheckAllButton");
			this.uncheckAllButton.FlatStyle = false;
			this.uncheckAllButton.Name = "uncheckAllButton";
			this.uncheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckAllButton.ButtonClick += new EventHandler(this.UncheckAllButton_ButtonClick);
			
			// baseFloorOrViewportSettingButton
			resources.ApplyResources(this.baseFloorOrViewportSettingButton, "baseFloorOrViewportSettingButton");
			this.baseFloorOrViewportSettingButton.FlatStyle = false;
			this.baseFloorOrViewportSettingButton.Name = "baseFloorOrViewportSettingButton";
			this.baseFloorOrViewportSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.baseFloorOrViewportSettingButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.baseFloorOrViewportSettingButton.ButtonClick += new EventHandler(this.BaseFloorOrViewportSettingButton_ButtonClick);
			
			// entityPanel
			resources.ApplyResources(this.entityPanel, "entityPanel");
			this.entityPanel.Controls.Add(this.flatButtonIFCproperty);
			this.entityPanel.Controls.Add(this.groupBox1);
			this.entityPanel.Controls.Add(this.label2);
			this.entityPanel.Controls.Add(this.checkBoxEnableExternal);
			this.entityPanel.Name = "entityPanel";
			
			// flatButtonIFCproperty
			resources.ApplyResources(this.flatButtonIFCproperty, "flatButtonIFCproperty");
			this.flatButtonIFCproperty.FlatStyle = false;
			this.flatButtonIFCproperty.Name = "flatButtonIFCproperty";
			this.flatButtonIFCproperty.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonIFCproperty.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonIFCproperty.ButtonClick += new EventHandler(this.FlatButtonIFCproperty_ButtonClick);

			// groupBox1
			this.groupBox1.Controls.Add(this.checkBoxEnablePipe);
			this.groupBox1.Controls.Add(this.checkBoxEnableMachine);
			this.groupBox1.Controls.Add(this.checkBoxEnableSleeve);
			this.groupBox1.Controls.Add(this.checkBoxEnableArchitecture);
			this.groupBox1.Controls.Add(this.checkBoxEnable3DGeneral);
			this.groupBox1.Controls.Add(this.checkBoxEnableElectric);
			this.groupBox1.Controls.Add(this.checkBoxEnableFireCompartment);
			this.groupBox1.Controls.Add(this.checkBoxEnableSteel);
			this.groupBox1.Controls.Add(this.checkBoxEnableSpace);
			this.groupBox1.Controls.Add(this.checkBoxEnableDuct);
			this.groupBox1.Controls.Add(this.checkBoxEnableDiffuser);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			
			// checkBoxEnablePipe
			this.checkBoxEnablePipe.Checked = true;
			this.checkBoxEnablePipe.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnablePipe, "checkBoxEnablePipe");
			this.checkBoxEnablePipe.Name = "checkBoxEnablePipe";
			this.checkBoxEnablePipe.UseVisualStyleBackColor = true;
			
			// checkBoxEnableMachine
			this.checkBoxEnableMachine.Checked = true;
			this.checkBoxEnableMachine.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableMachine, "checkBoxEnableMachine");
			this.checkBoxEnableMachine.Name = "checkBoxEnableMachine";
			this.checkBoxEnableMachine.UseVisualStyleBackColor = true;
			
			// checkBoxEnableSleeve
			this.checkBoxEnableSleeve.Checked = true;
			this.checkBoxEnableSleeve.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableSleeve, "checkBoxEnableSleeve");
			this.checkBoxEnableSleeve.Name = "checkBoxEnableSleeve";
			this.checkBoxEnableSleeve.UseVisualStyleBackColor = true;
			
			// checkBoxEnableArchitecture
			this.checkBoxEnableArchitecture.Checked = true;
			this.checkBoxEnableArchitecture.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableArchitecture, "checkBoxEnableArchitecture");
			this.checkBoxEnableArchitecture.Name = "checkBoxEnableArchitecture";
			this.checkBoxEnableArchitecture.UseVisualStyleBackColor = true;
			
			// checkBoxEnable3DGeneral
			this.checkBoxEnable3DGeneral.Checked = true;
			this.checkBoxEnable3DGeneral.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnable3DGeneral, "checkBoxEnable3DGeneral");
			this.checkBoxEnable3DGeneral.Name = "checkBoxEnable3DGeneral";
			this.checkBoxEnable3DGeneral.UseVisualStyleBackColor = true;
			
			// checkBoxEnableElectric
			this.checkBoxEnableElectric.Checked = true;
			this.checkBoxEnableElectric.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableElectric, "checkBoxEnableElectric");
			this.checkBoxEnableElectric.Name = "checkBoxEnableElectric";
			this.checkBoxEnableElectric.UseVisualStyleBackColor = true;
			
			// checkBoxEnableFireCompartment
			this.checkBoxEnableFireCompartment.Checked = true;
			this.checkBoxEnableFireCompartment.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableFireCompartment, "checkBoxEnableFireCompartment");
			this.checkBoxEnableFireCompartment.Name = "checkBoxEnableFireCompartment";
			this.checkBoxEnableFireCompartment.UseVisualStyleBackColor = true;
			
			// checkBoxEnableSteel
			this.checkBoxEnableSteel.Checked = true;
			this.checkBoxEnableSteel.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableSteel, "checkBoxEnableSteel");
			this.checkBoxEnableSteel.Name = "checkBoxEnableSteel";
			this.checkBoxEnableSteel.UseVisualStyleBackColor = true;
			
			// checkBoxEnableSpace
			resources.ApplyResources(this.checkBoxEnableSpace, "checkBoxEnableSpace");
			this.checkBoxEnableSpace.Name = "checkBoxEnableSpace";
			this.checkBoxEnableSpace.UseVisualStyleBackColor = true;
			
			// checkBoxEnableDuct
			this.checkBoxEnableDuct.Checked = true;
			this.checkBoxEnableDuct.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableDuct, "checkBoxEnableDuct");
			this.checkBoxEnableDuct.Name = "checkBoxEnableDuct";
			this.checkBoxEnableDuct.UseVisualStyleBackColor = true;
			
			// checkBoxEnableDiffuser
			this.checkBoxEnableDiffuser.Checked = true;
			this.checkBoxEnableDiffuser.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableDiffuser, "checkBoxEnableDiffuser");
			this.checkBoxEnableDiffuser.Name = "checkBoxEnableDiffuser";
			this.checkBoxEnableDiffuser.UseVisualStyleBackColor = true;
			
			// label2
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			
			// checkBoxEnableExternal
			this.checkBoxEnableExternal.Checked = true;
			this.checkBoxEnableExternal.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxEnableExternal, "checkBoxEnableExternal");
			this.checkBoxEnableExternal.Name = "checkBoxEnableExternal";
			this.checkBoxEnableExternal.UseVisualStyleBackColor = true;
			
			// typeOfWorkPanel
			resources.ApplyResources(this.typeOfWorkPanel, "typeOfWorkPanel");
			this.typeOfWorkPanel.Controls.Add(this.cancelButton2);
			this.typeOfWorkPanel.Controls.Add(this.addPropertyReferenceButton);
			this.typeOfWorkPanel.Controls.Add(this.label3);
			this.typeOfWorkPanel.Controls.Add(this.saveCSVFileButton);
			this.typeOfWorkPanel.Controls.Add(this.typeOfWorksDataGridView);
			this.typeOfWorkPanel.Controls.Add(this.label6);
			this.typeOfWorkPanel.Name = "typeOfWorkPanel";
			
			// cancelButton2
			resources.ApplyResources(this.cancelButton2, "cancelButton2");
			this.cancelButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton2.Name = "cancelButton2";
			this.cancelButton2.UseVisualStyleBackColor = true;
			
			// addPropertyReferenceButton
			resources.ApplyResources(this.addPropertyReferenceButton, "addPropertyReferenceButton");
			this.addPropertyReferenceButton.FlatStyle = false;
			this.addPropertyReferenceButton.Name = "addPropertyReferenceButton";
			this.addPropertyReferenceButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addPropertyReferenceButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addPropertyReferenceButton.ButtonClick += new EventHandler(this.AddPropertyReferenceButton_ButtonClick);
			
			// label3
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			
			// saveCSVFileButton
			resources.ApplyResources(this.saveCSVFileButton, "saveCSVFileButton");
			this.saveCSVFileButton.FlatStyle = false;
			this.saveCSVFileButton.Name = "saveCSVFileButton";
			this.saveCSVFileButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.saveCSVFileButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.saveCSVFileButton.ButtonClick += new EventHandler(this.SaveCsvFileButtonButtonClick);
			
			// typeOfWorksDataGridView
			this.typeOfWorksDataGridView.AllowUserToAddRows = false;
			this.typeOfWorksDataGridView.AllowUserToDeleteRows = false;
			this.typeOfWorksDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.typeOfWorksDataGridView, "typeOfWorksDataGridView");
			this.typeOfWorksDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.typeOfWorksDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.typeOfWorksDataGridView.ColumnHeadersVisible = false;
			this.typeOfWorksDataGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.ColumnBuildingFlowName
			});
			this.typeOfWorksDataGridView.DisplayDisabled = false;
			this.typeOfWorksDataGridView.MultiSelect = false;
			this.typeOfWorksDataGridView.Name = "typeOfWorksDataGridView";
			this.typeOfWorksDataGridView.RowHeadersVisible = false;
			this.typeOfWorksDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			
			// ColumnBuildingFlowName
			this.ColumnBuildingFlowName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ColumnBuildingFlowName, "ColumnBuildingFlowName");
			this.ColumnBuildingFlowName.Name = "ColumnBuildingFlowName";
			this.ColumnBuildingFlowName.ReadOnly = true;
			
			// label6
			this.label6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			
			// drawingPanel
			resources.ApplyResources(this.drawingPanel, "drawingPanel");
			this.drawingPanel.Controls.Add(this.baseFloorOrViewportSettingButton);
			this.drawingPanel.Controls.Add(this.label1);
			this.drawingPanel.Controls.Add(this.checkAllButton);
			this.drawingPanel.Controls.Add(this.uncheckAllButton);
			this.drawingPanel.Controls.Add(this.drawingsDataGridView);
			this.drawingPanel.Controls.Add(this.label5);
			this.drawingPanel.Name = "drawingPanel";
			
			// label5
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			
			// label4
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			
			// dialog
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.buildingsValueBox);
			this.Controls.Add(this.typeOfWorkPanel);
			this.Controls.Add(this.drawingPanel);
			this.Controls.Add(this.entityPanel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BimXdDrawingInfoDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new FormClosingEventHandler(this.BimXdDrawingInfoDialog_FormClosing);
			this.FormClosed += new FormClosedEventHandler(this.BimXdDrawingInfoDialog_FormClosed);
			this.Load += new EventHandler(this.BimXdDrawingInfoDialog_Load);
			this.Shown += new EventHandler(this.BimXdDrawingInfoDialog_Shown);

			((System.ComponentModel.ISupportInitialize)(this.drawingsDataGridView)).EndInit();
			this.entityPanel.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.typeOfWorkPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.typeOfWorksDataGridView)).EndInit();
			this.drawingPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		// メソッド	(AcquireParameters)
		public void AcquireParameters()
		{
			string key;
			DataGridViewCheckBoxColumn c = ColumnCheck;
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.Check";
			// GetDots falls back to the current designer width when no value is stored.
			ColumnCheck.Width = ValleLia.Application.Parameters.GetDots(key, c.Width, false);
			DataGridViewTextBoxColumn t = ColumnDrawingName;
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.DrawingName";
			ColumnDrawingName.Width = ValleLia.Application.Parameters.GetDots(key, t.Width, false);
			DataGridViewTextBoxColumn a = ColumnBaseFloorOrViewport;
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.BaseFloorOrViewport";
			ColumnBaseFloorOrViewport.Width = ValleLia.Application.Parameters.GetDots(key, a.Width, false);

			// 描画対象の選択
			checkBoxEnablePipe.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnablePipe.Checked", true);
			checkBoxEnableDuct.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableDuct.Checked", true);
			checkBoxEnableDiffuser.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableDiffuser.Checked", true);
			checkBoxEnableElectric.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableElectric.Checked", true);
			checkBoxEnableMachine.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableMachine.Checked", true);
			checkBoxEnableArchitecture.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableArchitecture.Checked", true);
			checkBoxEnableSleeve.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSleeve.Checked", true);
			checkBoxEnableSteel.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSteel.Checked", true);
			checkBoxEnable3DGeneral.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.Enable3DGeneral.Checked", true);
			// Space is the one category that defaults to unchecked, matching the designer state of
			// its checkbox.
			checkBoxEnableSpace.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSpace.Checked", false);
			checkBoxEnableFireCompartment.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableFireCompartment.Checked", true);
			checkBoxEnableExternal.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableExternal.Checked", true);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Stores column widths, the building, the per-drawing choices and the category checkboxes.
		/// Per-drawing keys are the prefix plus the drawing ID, followed by .Checked,
		/// .IsSelectFloor, and then either .BaseFloorCount with .BaseFloor.i or .ViewportID.
		/// SetDrawingsDataGridView reads the same layout back.
		/// </summary>
		public void UpdateParameters()
		{
			ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting = null;
			string keyPrefix;

			// 列幅を保存
			string key;
			DataGridViewCheckBoxColumn ColumnCheck1 = ColumnCheck;
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.ColumnCheck";
			ValleLia.Application.Parameters.SetDots(key, ColumnCheck1.Width);
			DataGridViewTextBoxColumn ColumnDrawingName1 = ColumnDrawingName;
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.DrawingName";
			ValleLia.Application.Parameters.SetDots(key, ColumnDrawingName1.Width);
			DataGridViewTextBoxColumn ColumnBaseFloorOrViewport1 = ColumnBaseFloorOrViewport;
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.BaseFloorOrViewport";
			ValleLia.Application.Parameters.SetDots(key, ColumnBaseFloorOrViewport1.Width);

			// 選択された建物
			key = "Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.lastSelectedBuilding";
			// The building is stored by its displayed name, not by its code; SetBuildingsValueBox
			// looks it up by name.
			settings.set_String(key, buildingsValueBox.Value);

			// 図面一覧
			var selectedDrawings = drawingsDataGridView.Tag as BimXdClient.BimXdDrawing[];
			if (selectedDrawings != null)
			{
				foreach (DataGridViewRow row in drawingsDataGridView.Rows)
				{
					var checkCell = row.Cells[ColumnCheckIndex] as DataGridViewCheckBoxCell;
					if (checkCell == null)
						continue;

					// Keys use the drawing ID, so a stored choice follows its drawing even if the
					// service returns drawings in another order.
					keyPrefix = "Cmd.IFCdirect.BimXdExport." + "BimXdDrawingInfoDialog." + selectedDrawings[row.Index].ID;

					// Rows without a setting store only their check state; any floor or viewport
					// keys stored earlier are left as they are.
					settings.set_Boolean(keyPrefix + ".Checked", (bool)checkCell.Value);

					setting = row.Tag as ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
					if (setting != null)
					{
						settings.set_Boolean(keyPrefix + ".IsSelectFloor", setting.IsSelectFloor);

						// 基準フロア
						if (setting.IsSelectFloor)
						{
							// The count is written first so the reader knows how many indexed
							// names to fetch. For example, floors 1F and 2F give BaseFloorCount 2,
							// BaseFloor.0 = 1F and BaseFloor.1 = 2F; higher indexes left from an
							// older run are ignored.
							settings.set_Int32(keyPrefix + ".BaseFloorCount", setting.SelectedFloor.Count);

							for (var i = 0; i < setting.SelectedFloor.Count; i++)
							{
								settings.set_String(keyPrefix + ".BaseFloor." + i, setting.SelectedFloor[i].Name);
							}
						}
						// ビューポート
						else
						{
							// Floor keys from earlier runs remain, but IsSelectFloor decides which
							// branch is read back.
							settings.set_UInt32(keyPrefix + ".ViewportID", setting.SelectedViewportID);
						}
					}
				}
			}

			// 描画対象の選択
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnablePipe.Checked", checkBoxEnablePipe.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableDuct.Checked", checkBoxEnableDuct.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableDiffuser.Checked", checkBoxEnableDiffuser.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableElectric.Checked", checkBoxEnableElectric.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableMachine.Checked", checkBoxEnableMachine.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableArchitecture.Checked", checkBoxEnableArchitecture.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSleeve.Checked", checkBoxEnableSleeve.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSteel.Checked", checkBoxEnableSteel.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.Enable3DGeneral.Checked", checkBoxEnable3DGeneral.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSpace.Checked", checkBoxEnableSpace.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableFireCompartment.Checked", checkBoxEnableFireCompartment.Checked);
			settings.set_Boolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableExternal.Checked", checkBoxEnableExternal.Checked);
			GC.KeepAlive(this);
		}

		// メソッド	(BimXdClientLogin, GetUploadFileData, GetBuildings, SetBuildingsValueBox, GetDrawings, GetBuildingFlows, SetDrawingsDataGridView, SetDrawingDataGridViewColumnCheck, SetControlVisibleAndEnableOnDrawingPanel, SetControlVisibleAndEnableOnTypeOfWorkPanel, GetDisplayName, GetFileName)
		public static bool BimXdClientLogin(BimXdClient bimXdClient, bool isDocumentOpen)
		{
			try
			{
				var result = OAuth2Dialog.ShowDialogIfNeedLogin(bimXdClient, false, false) == DialogResult.OK;
				return result;
			}
			catch (OAuth2Exception ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				// The error code is cast to OAuth2Error so the message shows the enum name.
				message += "\n［OAuth2Exception］" +
				           "\n　Error：" + ((OAuth2Error)ex.Error).ToString() +
				           "\n　Description：" + ex.Description;
				ValleLia.Application.MessageBox.ShowError(message);
			}
			catch (Exception ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［Exception］" +
				           "\n　Message：" + ex.Message;
				ValleLia.Application.MessageBox.ShowError(message);
			}

			return false;
		}

		/// <summary>
		/// Builds one upload entry per checked row that has a setting. Unchecked rows and rows with
		/// no Tag setting are skipped. The result is empty when the grid Tag holds no drawing
		/// array, meaning no drawings have loaded.
		/// </summary>
		public List<UploadFileData> GetUploadFileData()
		{
			var result = new List<UploadFileData>();

			if (!(drawingsDataGridView.Tag is BimXdClient.BimXdDrawing[] selectedDrawings))
			{
				GC.KeepAlive(this);
				return result;
			}

			foreach (DataGridViewRow row in drawingsDataGridView.Rows)
			{
				// The skip applies only to checkbox cells that are unchecked; a row whose first
				// cell is not a checkbox cell is not skipped by this test.
				if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkCell && !(bool)checkCell.Value)
					continue;

				var setting = row.Tag as ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
				if (setting == null)
					continue;

				var uploadFileData = new UploadFileData();
				uploadFileData.IsSelectFloor = setting.IsSelectFloor;
				if (setting.IsSelectFloor)
				{
					foreach (var floorHeight in setting.SelectedFloor)
					{
						uploadFileData.FloorNameList.Add(floorHeight.Name);
					}
				}
				else
				{
					uploadFileData.ViewportID = setting.SelectedViewportID;
				}
				// The file name comes from the floor names without heights, or from the viewport
				// label. For floors 1F and 2F the text is "1F、2F" before ConvertFileName replaces
				// characters not allowed in file names. Two drawings with the same selection get
				// the same path.
				uploadFileData.FilePath = Path.Combine(saveDir, GetFileName(setting) + ".ifc");
				// row.Index indexes the drawing array. This holds because rows are added in array
				// order and users cannot add, delete or sort rows.
				uploadFileData.FileID = selectedDrawings[row.Index].ID;

				result.Add(uploadFileData);
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns an empty array after showing a message on any failure, so callers treat a failed
		/// request like a building list with no entries. A network failure gets its own message;
		/// other exceptions show the service error code or the message text.
		/// </summary>
		private BimXdClient.BimXdBuilding[] GetBuildings()
		{
			var result = new BimXdClient.BimXdBuilding[] { };

			try
			{
				result = bimXdClient.GetBuildings();
			}
			catch (BimXdException ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［BimXdException］" +
				           "\n　ErrorCode：" + ex.Code +
				           "\n　Description：" + ex.Description;
				ValleLia.Application.MessageBox.ShowError(message);
			}
			catch (HttpRequestException)
			{
				ValleLia.Application.MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
			}
			catch (Exception ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［Exception］" +
				           "\n　Message：" + ex.Message;
				ValleLia.Application.MessageBox.ShowError(message);
			}

			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// With no buildings, hides the combo and shows label4 instead. Otherwise names are added
		/// in array order, which keeps the combo index aligned with bimXdBuildings.
		/// </summary>
		private void SetBuildingsValueBox()
		{
			buildingsValueBox.Clear();

			if (bimXdBuildings.Length == 0)
			{
				buildingsValueBox.Visible = false;
				label4.Visible = true;
				GC.KeepAlive(this);
				return;
			}

			// 建物が存在する場合は、ValueBoxで建物選択
			buildingsValueBox.Visible = true;
			label4.Visible = false;

			for (var i = 0; i < bimXdBuildings.Length; i++)
			{
				var bimXdBuilding = bimXdBuildings[i];
				buildingsValueBox.Items.Add(bimXdBuilding.Name);
			}

			// 前回選択した建物を選択
			var lastSelectedBuilding = settings.GetString("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.lastSelectedBuilding", "");
			var selectedBuildingIndex = buildingsValueBox.Items.IndexOf(lastSelectedBuilding);
			// If the stored name is not in the list, IndexOf returns -1 and the first building is
			// selected. The drawing grid is filled from the SelectedIndexChanged handler.
			buildingsValueBox.SelectedIndex = selectedBuildingIndex == -1 ? 0 : selectedBuildingIndex;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same error handling as GetBuildings; an empty array means either no drawings or a failed
		/// request.
		/// </summary>
		private BimXdClient.BimXdDrawing[] GetDrawings(string buildingCode)
		{
			var result = new BimXdClient.BimXdDrawing[] { };

			try
			{
				result = bimXdClient.GetDrawings(buildingCode);
			}
			catch (BimXdException ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［BimXdException］" +
				           "\n　ErrorCode：" + ex.Code +
				           "\n　Description：" + ex.Description;
				ValleLia.Application.MessageBox.ShowError(message);
			}
			catch (HttpRequestException)
			{
				ValleLia.Application.MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
			}
			catch (Exception ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［Exception］" +
				           "\n　Message：" + ex.Message;
				ValleLia.Application.MessageBox.ShowError(message);
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Same error handling as GetBuildings, for the building flows shown in CSV mode.
		/// </summary>
		private BimXdClient.BimXdBuildingFlow[] GetBuildingFlows(string buildingCode)
		{
			var result = new BimXdClient.BimXdBuildingFlow[] { };

			try
			{
				result = bimXdClient.GetBuildingFlows(buildingCode);
			}
			catch (BimXdException ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［BimXdException］" +
				           "\n　ErrorCode：" + ex.Code +
				           "\n　Description：" + ex.Description;
				ValleLia.Application.MessageBox.ShowError(message);
			}
			catch (HttpRequestException)
			{
				ValleLia.Application.MessageBox.ShowError("ネットワークに接続できません。ネットワークの接続状態を確認してください。");
			}
			catch (Exception ex)
			{
				string message;
				message = "BIMXDの接続に失敗しました。";
				message += "\n［Exception］" +
				           "\n　Message：" + ex.Message;
				ValleLia.Application.MessageBox.ShowError(message);
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Clears both grids, fetches the drawings of the selected building, and restores each
		/// drawing's stored check state and floor or viewport choice. Outside upload mode it also
		/// fills the flow grid. It returns with empty grids when there are no buildings.
		/// </summary>
		private void SetDrawingsDataGridView()
		{
			drawingsDataGridView.Rows.Clear();
			typeOfWorksDataGridView.Rows.Clear();

			if (bimXdBuildings.Length == 0)
				return;

			// Relies on SelectedIndex being valid, which SetBuildingsValueBox ensures by always
			// selecting an entry when buildings exist.
			var buildingCode = bimXdBuildings[buildingsValueBox.SelectedIndex].Code;

			var bimXdDrawings = GetDrawings(buildingCode);

			if (bimXdDrawings.Length == 0)
			{
				SetControlVisibleAndEnableOnDrawingPanel(false);
			}
			else
			{
				SetControlVisibleAndEnableOnDrawingPanel(true);

				for (var i = 0; i < bimXdDrawings.Length; i++)
				{
					var keyPrefix = "Cmd.IFCdirect.BimXdExport." +
									"BimXdDrawingInfoDialog." +
									bimXdDrawings[i].ID;

					var index = drawingsDataGridView.Rows.Add();
					// Drawings with no stored state start checked.
					drawingsDataGridView[ColumnCheckIndex, index].Value = settings.GetBoolean(keyPrefix + ".Checked", true);
					drawingsDataGridView[ColumnDrawingNameIndex, index].Value = bimXdDrawings[i].Title;

					// A drawing with no stored choice gets no Tag setting and an empty floor cell.
					// If it stays checked, the closing check in upload mode refuses to close.
					if (!settings.ContainsKey(keyPrefix + ".IsSelectFloor"))
						continue;

					var setting = new ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting();

					// The default is never used, because the key was just found.
					var isSelectFloor = settings.GetBoolean(keyPrefix + ".IsSelectFloor", true);
					setting.IsSelectFloor = isSelectFloor;

					// 基準フロア
					if (isSelectFloor)
					{
						var baseFloorCount = settings.GetInt32(keyPrefix + ".BaseFloorCount", 0);
						for (var j = 0; j < baseFloorCount; j++)
						{
							var baseFloor = settings.GetString(keyPrefix + ".BaseFloor." + j, "");
							if (string.IsNullOrEmpty(baseFloor))
								continue;

							// Floor names no longer known to floorHeightSetting are skipped, so a
							// restored setting can end up with fewer floors or none.
							var floorHeight = floorHeightSetting.GetFloorData(baseFloor);
							if (floorHeight == null)
								continue;

							setting.SelectedFloor.Add(floorHeight);
						}
					}
					// ビューポート
					else
					{
						setting.SelectedViewportID = settings.GetUInt32(keyPrefix + ".ViewportID", 0);
					}

					drawingsDataGridView[ColumnBaseFloorOrViewportIndex, index].Value = GetDisplayName(setting);
					drawingsDataGridView.Rows[index].Tag = setting;
				}

				// Set after the rows are added, so row i matches bimXdDrawings[i].
				drawingsDataGridView.Tag = bimXdDrawings;
			}
			// No drawing row starts selected.
			drawingsDataGridView.ClearSelection();

			// Flows are fetched only outside upload mode, because Load hides the flow panel when
			// uploading.
			if (executionType != ExecutionType.UploadIFC)
			{
				var buildingFlows = GetBuildingFlows(buildingCode);

				if (buildingFlows.Length == 0)
				{
					SetControlVisibleAndEnableOnTypeOfWorkPanel(false);
				}
				else
				{
					SetControlVisibleAndEnableOnTypeOfWorkPanel(true);

					for (var i = 0; i < buildingFlows.Length; i++)
					{
						var index = typeOfWorksDataGridView.Rows.Add();
						typeOfWorksDataGridView[0, index].Value = buildingFlows[i].Name;
						var tag = buildingFlows[i];
						typeOfWorksDataGridView.Rows[index].Tag = tag;
					}

					// The first flow is selected so the flow properties have a value before the
					// user clicks.
					typeOfWorksDataGridView.Rows[0].Selected = true;
				}

				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Sets every editable check cell and also selects or deselects every row. After check all,
		/// several rows are selected, so the settings button stays disabled.
		/// </summary>
		private void SetDrawingDataGridViewColumnCheck(bool @checked)
		{
			// 一覧のチェックマークを変更
			foreach (DataGridViewRow row in drawingsDataGridView.Rows)
			{
				if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkCell && !checkCell.ReadOnly)
				{
					checkCell.Value = @checked;
				}
				row.Selected = @checked;
			}
			GC.KeepAlive(this);
		}

		// メソッド	(SetControlVisibleAndEnableOnDrawingPanel, SetControlVisibleAndEnableOnTypeOfWorkPanel, GetDisplayName, GetFileName)
		private void SetControlVisibleAndEnableOnDrawingPanel(bool value)
		{
			// When there are no drawings, label5 replaces the grid and the three buttons are
			// disabled.
			drawingsDataGridView.Visible = value;
			label5.Visible = !value;
			checkAllButton.Enabled = value;
			uncheckAllButton.Enabled = value;
			baseFloorOrViewportSettingButton.Enabled = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same swap for the flow grid, using label6 and the two CSV-mode buttons.
		/// </summary>
		private void SetControlVisibleAndEnableOnTypeOfWorkPanel(bool value)
		{
			typeOfWorksDataGridView.Visible = value;
			label6.Visible = !value;
			addPropertyReferenceButton.Enabled = value;
			saveCSVFileButton.Enabled = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// In floor mode, joins the floor names with "、", optionally adding heights; floors 1F (0)
		/// and 2F (3500) give "1F (0)、2F (3500)". In viewport mode, the first viewport with a
		/// matching ID gives "Name(Layout-TabGroup)". The result is an empty string when the ID
		/// matches no viewport.
		/// </summary>
		private string GetDisplayName(ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting, bool includeFloorHeight)
		{
			var result = "";

			if (setting.IsSelectFloor)
			{
				foreach (var floorHeight in setting.SelectedFloor)
				{
					if (!string.IsNullOrEmpty(result))
						result += "、";

					string height;
					if (includeFloorHeight)
					{
						height = " (" + floorHeight.Height + ")";
					}
					else
					{
						height = "";
					}
					result += floorHeight.Name + height;
				}
			}
			else
			{
				foreach (var layout in layouts)
				{
					foreach (var viewport in layout.Viewports)
					{
						if (viewport.ID != setting.SelectedViewportID)
							continue;

						result = viewport.Name + "(" + layout.Name + "-" + layout.TabGroupText + ")";
						break;
					}

					// Ends the outer layout loop once a match has filled the result.
					if (!string.IsNullOrEmpty(result))
						break;
				}
			}

			GC.KeepAlive(this);
			return result;
		}
		private string GetDisplayName(ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting)
		{
			return GetDisplayName(setting, true);
		}
		/// <summary>
		/// Heights are left out so the name only lists floors or the viewport label.
		/// </summary>
		private string GetFileName(ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting)
		{
			// ファイル名に使用できない文字を置換
			var name = GetDisplayName(setting, false);
			name = StringConvert.ConvertFileName(name);

			GC.KeepAlive(this);
			return name;
		}

		# region "<<コントロールイベント>>"

		/// <summary>
		/// Anchors are reset first so that shrinking the height does not stretch or move the
		/// panels; the final anchors are set after the resize. In upload mode, the flow panel is
		/// hidden and its height removed. Otherwise, only the flow panel is kept and moved to where
		/// the drawing panel was.
		/// </summary>
		private void BimXdDrawingInfoDialog_Load(object sender, EventArgs e)
		{
			drawingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			entityPanel.Anchor = AnchorStyles.Left;
			typeOfWorkPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;

			var drawingPanelLocation = drawingPanel.Location;
			var entityPanelLocation = entityPanel.Location;

			int heightOffset;
			if (executionType == ExecutionType.UploadIFC)
			{
				// 保存実行時は、作業指定ペインを非表示に変更
				heightOffset = typeOfWorkPanel.Size.Height;
				typeOfWorkPanel.Visible = false;
			}
			else
			{
				// 縮小する高さ
				var fitDialogHeight = drawingPanel.Size.Height +
				                      entityPanel.Size.Height +
				                      (entityPanel.Location.Y - drawingPanel.Location.Y - drawingPanel.Size.Height) +
				                      (typeOfWorkPanel.Location.Y - (entityPanel.Location.Y + entityPanel.Size.Height)) +
				                      (okButton.Location.Y - (typeOfWorkPanel.Location.Y + typeOfWorkPanel.Size.Height)) +
				                      okButton.Size.Height;

				// The sum equals the distance from the top of the drawing panel to the bottom of
				// the OK button, less the flow panel height. With the panel top at 40, the button
				// bottom at 600 and a flow panel 150 high, the dialog shrinks by 410.
				heightOffset = fitDialogHeight;

				// 図面情報の取得の場合は、作業選択ペインのみを表示
				entityPanel.Visible = false;
				drawingPanel.Visible = false;
				checkAllButton.Visible = false;
				uncheckAllButton.Visible = false;
				baseFloorOrViewportSettingButton.Visible = false;

				// 保存・キャンセルボタンを非表示に変更
				okButton.Visible = false;
				cancelButton.Visible = false;

				// Cancelボタンを変更
				CancelButton = cancelButton2;
			}

			// フォームの最小サイズを調整(縮小)
			this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, this.MinimumSize.Height - heightOffset);
			// ダイアログサイズ調整
			this.Height -= heightOffset;

			// Shrinking moved the panels, so their saved positions are put back before the final
			// anchors are set.
			if (executionType == ExecutionType.UploadIFC)
			{
				// 図面情報ペインの位置を復元
				drawingPanel.Location = drawingPanelLocation;
				drawingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

				// 描画対象ペインの位置を復元
				entityPanel.Location = entityPanelLocation;
				// アンカーを設定
				entityPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			}
			else
			{
				// 作業指定ペインを図面情報ペインの位置に移動
				typeOfWorkPanel.Location = drawingPanelLocation;
				// アンカーを設定
				typeOfWorkPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			}

			// チェックボックス列を非表示に変更
			if (executionType != ExecutionType.UploadIFC)
			{
				// The check column is hidden in CSV mode, where drawings are listed only for
				// display.
				drawingsDataGridView.Columns[0].Visible = false;
			}

			// ダイアログサイズを設定
			var keyPrefix = executionType == ExecutionType.UploadIFC ? "BimXdExport" : "BimXdImport";
			var key = $"Cmd.IFCdirect.{keyPrefix}.BimXdDrawingInfoDialog.DialogSize";
			Application.Parameters.GetWindowSize(key, this);
		}

		/// <summary>
		/// Buildings are fetched once the dialog is visible, so network errors appear over the open
		/// dialog.
		/// </summary>
		private void BimXdDrawingInfoDialog_Shown(object sender, EventArgs e)
		{
			bimXdBuildings = GetBuildings();
			SetBuildingsValueBox();
		}

		private void BuildingsValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetDrawingsDataGridView();
		}

		/// <summary>
		/// Handles clicks in the check column. If the clicked row is selected, all selected rows
		/// change together: if any editable one is unchecked, all become checked, otherwise all
		/// become unchecked. Checks of true, false, true give all true; all true gives all false.
		/// An unselected row only flips its own check.
		/// </summary>
		private void DrawingsDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				if (drawingsDataGridView.Rows[e.RowIndex].Selected)
				{
					// 選択行のチェック状態を変更
					var selectedRows = drawingsDataGridView.SelectedRows;

					var check = false;
					foreach (DataGridViewRow row in selectedRows)
					{
						// Once an unchecked row has been found, the rest of the loop does nothing.
						if (check)
							continue;

						if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkCell0 && !checkCell0.ReadOnly && !(bool) checkCell0.Value)
						{
							check = true;
							continue;
						}
					};

					foreach (DataGridViewRow row in selectedRows)
					{
						if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkCell && !checkCell.ReadOnly)
						{
							checkCell.Value = check;
						}
					}
				}
				else
				{
					var checkCell1 = drawingsDataGridView.Rows[e.RowIndex].Cells[ColumnCheckIndex] as DataGridViewCheckBoxCell;
					if (checkCell1 != null && !checkCell1.ReadOnly)
					{
						// チェック状態を反転
						var isChecked = !(bool) checkCell1.Value;
						checkCell1.Value = isChecked;
					}
				}

				// Makes the grid show the check values set in code.
				drawingsDataGridView.RefreshEdit();
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// In CSV mode, every selection is cleared at once, so drawing rows never stay selected.
		/// The settings button is enabled only when exactly one row is selected.
		/// </summary>
		private void DrawingsDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (executionType != ExecutionType.UploadIFC)
			{
				// 図面情報の取得の場合は、選択行がないように制御
				drawingsDataGridView.ClearSelection();
			}

			// 単一選択時のみ設定ボタンを有効化する
			baseFloorOrViewportSettingButton.Enabled = drawingsDataGridView.SelectedRows.Count == 1;
			GC.KeepAlive(this);
		}

		private void CheckAllButton_ButtonClick(object sender, EventArgs e)
		{
			SetDrawingDataGridViewColumnCheck(true);
		}

		private void UncheckAllButton_ButtonClick(object sender, EventArgs e)
		{
			SetDrawingDataGridViewColumnCheck(false);
		}

		/// <summary>
		/// Opens the floor or viewport dialog for the single selected row. It is prefilled from the
		/// row's setting, or else from the last radio choice. On OK, the radio choice is stored and
		/// the row's Tag and floor cell are replaced with the new setting.
		/// </summary>
		private void BaseFloorOrViewportSettingButton_ButtonClick(object sender, EventArgs e)
		{
			if (drawingsDataGridView.SelectedRows.Count != 1)
			{
				GC.KeepAlive(this);
				return;
			}

			var constructArgs = new ValleLia.Forms.BimXdBaseFloorSettingDialog.DialogConstructArgs();
			constructArgs.FloorHeightSetting = floorHeightSetting;
			constructArgs.Layouts = layouts;
			// Default mode for rows that have no setting yet; a row setting overrides it below.
			constructArgs.IsSelectFloor = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdBaseFloorSettingDialog.BaseFloorRadioButton.Checked", true);

			var selectedRow = drawingsDataGridView.SelectedRows[0];

			var setting = selectedRow.Tag as ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
			if (setting != null)
			{
				if (setting.IsSelectFloor)
				{
					foreach (var selectedFloor in setting.SelectedFloor)
					{
						constructArgs.SelectedRowsFloorNames.Add(selectedFloor.Name);
					}
				}
				else
				{
					constructArgs.SelectedViewportID = setting.SelectedViewportID;
				}

				constructArgs.IsSelectFloor = setting.IsSelectFloor;
			}

			var dlg = new ValleLia.Forms.BimXdBaseFloorSettingDialog(constructArgs);
			var result = ValleLia.Application.ModalDialog.Show(dlg, "Cmd.IFCdirect.BimXdExport.BimXdBaseFloorSettingDialog");
			if (result != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			var key = "Cmd.IFCdirect.BimXdExport.BimXdBaseFloorSettingDialog.BaseFloorRadioButton.Checked";
			settings.set_Boolean(key, dlg.BaseFloorRadioButtonChecked);

			setting = dlg.GetSelectedBaseFloorOrViewport();
			selectedRow.Cells[ColumnBaseFloorOrViewportIndex].Value = GetDisplayName(setting);
			selectedRow.Tag = setting;

			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Closes the dialog with Abort instead of OK, which lets the caller tell this action from
		/// the CSV save. It needs drawing rows and exactly one selected flow.
		/// </summary>
		private void AddPropertyReferenceButton_ButtonClick(object sender, EventArgs e)
		{
			if (drawingsDataGridView.Rows.Count != 0 && typeOfWorksDataGridView.SelectedRows.Count == 1)
			{
				// 図面情報ダイアログを終了
				DialogResult = DialogResult.Abort;
			}
			else
			{
				ValleLia.Application.MessageBox.ShowError("保存対象が存在しません。", Text);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Asks for a CSV path in the last used folder. The suggested name is the flow name plus
		/// "(BIMXD)", made unique there. On OK it records the folder and path, stores the folder
		/// and closes the dialog with OK.
		/// </summary>
		private void SaveCsvFileButtonButtonClick(object sender, EventArgs e)
		{
			if (drawingsDataGridView.Rows.Count != 0 && typeOfWorksDataGridView.SelectedRows.Count == 1)
			{
				// CSV出力先を設定
				var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
				var key = "BimXd.SaveCsvFolder";
				saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(key);
				saveFileDialog.DefaultExt = "csv";
				saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, SelectedBuildingFlowName + "(BIMXD)", saveFileDialog.DefaultExt, true, false);
				var fltFmt = " (*.{0})|*.{0}";
				var title = "CSV（カンマ区切り）";
				saveFileDialog.Filter = title + string.Format(fltFmt, saveFileDialog.DefaultExt);
				saveFileDialog.RestoreDirectory = true;
				// This FileOk handler can reject the chosen name before the dialog returns.
				saveFileDialog.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
				if (!(ValleLia.Application.ModalDialog.Show(saveFileDialog) == DialogResult.OK))
				{
					GC.KeepAlive(this);
				}
				else
				{
					saveDir = Path.GetDirectoryName(saveFileDialog.FileName);
					saveFileName = saveFileDialog.FileName;

					key = "BimXd.SaveCsvFolder";
					ValleLia.Application.Parameters.set_String(key, saveDir);

					// 保存でダイアログを終了
					DialogResult = DialogResult.OK;
				}
			}
			else
			{
				ValleLia.Application.MessageBox.ShowError("保存対象が存在しません。", Text);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// In upload mode, closing with OK is cancelled if a checked drawing has no floor or
		/// viewport setting, if no drawing is checked, or if no category in groupBox1 is checked.
		/// checkBoxEnableExternal sits outside groupBox1, so it does not count as a category here.
		/// </summary>
		private void BimXdDrawingInfoDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// 保存時は、選択された図面と描画対象を確認する
			if (DialogResult == DialogResult.OK && e != null && executionType == ExecutionType.UploadIFC)
			{
				// 選択数が0でないかと基準フロア・ビュー指定未設定判定を実施
				int selectedRegister = 0, isCheckedIFCProperty = 0;

				foreach (DataGridViewRow row in drawingsDataGridView.Rows)
				{
					if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkCell && (bool)checkCell.Value)
					{
						++selectedRegister;

						if (!(row.Tag is ValleLia.Forms.BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting))
						{
							ValleLia.Application.MessageBox.ShowError("基準フロア、ビューが未設定の図面が選択されています。", Text);
							e.Cancel = true;
							GC.KeepAlive(this);
                            return;
						}
					}
				}

				foreach (var child in groupBox1.Controls)
				{
					if (child is CheckBox checkbox)
					{
						if (checkbox.Checked)
							++isCheckedIFCProperty;
					}
				}

				if (selectedRegister == 0 || isCheckedIFCProperty == 0)
				{
					ValleLia.Application.MessageBox.ShowError("保存対象が存在しません。", Text);
					e.Cancel = true;
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stores the window size under the same mode-specific key that Load reads.
		/// </summary>
		private void BimXdDrawingInfoDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// ダイアログサイズの保存
			var keyPrefix = executionType == ExecutionType.UploadIFC ? "BimXdExport" : "BimXdImport";
			var key = $"Cmd.IFCdirect.{keyPrefix}.BimXdDrawingInfoDialog.DialogSize";
			Application.Parameters.SetWindowSize(key, this);
		}

		/// <summary>
		/// Opens the IFC property dialog with the current property set. The set is updated and
		/// saved only on OK, under the constructor's key, while the dialog size is saved in either
		/// case.
		/// </summary>
		private void FlatButtonIFCproperty_ButtonClick(object sender, EventArgs e)
		{
			// IFC属性ダイアログを作成
			var dlg = new ExportSettingsPsetDialog(command);
			dlg.SetSettings(exportSettingsPset);

			// ダイアログサイズの復元
			string key = "Cmd.IFCdirect.BimXdDrawingInfoDialog.ExportSettingsPsetDialog.Size";
			Application.Parameters.GetWindowSize(key, dlg);

			// IFC属性ダイアログを表示
			if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
			{
				dlg.GetSettings(exportSettingsPset);

				// 現在の設定値を保存
				key = "Cmd.IFCdirect.BimXdDrawingInfoDialog";
				exportSettingsPset.Save(ValleLia.Application.Settings, key);
			}

			// ダイアログサイズの保存
			key = "Cmd.IFCdirect.BimXdDrawingInfoDialog.ExportSettingsPsetDialog.Size";
			Application.Parameters.SetWindowSize(key, dlg);

			GC.KeepAlive(this);
		}
		# endregion

		/// <summary>
		/// Maps download to the import topic and upload to the export topic.
		/// </summary>
		public virtual string GetHelpTopic()
		{
			switch (this.BimXdExecutionType)
			{
				case ExecutionType.DownloadCSV:
					return "Cmd.IFCdirect.BimXdImport";

				case ExecutionType.UploadIFC:
					return "Cmd.IFCdirect.BimXdExport";
			}
			return null;
		}

		/// <summary>
		/// base.Dispose runs in finally, so the form is released even if ReleaseComponents throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else base.Dispose(false);
		}

		/// <summary>
		/// Disposes the designer container when it exists.
		/// </summary>
		private void ReleaseComponents()
		{
			if (components != null)
				components.Dispose();
			GC.KeepAlive(this);
		}
	}
}
