/*
 * Runs a WinForms dialog that gathers options for exporting rectangular ducts in one of several
 * export modes before the calling command does the work. The constructor builds the controls,
 * inserts a template panel and a numbering/attribute panel, lays the form out for the mode, then
 * loads the last-used values with AcquireParameters. Filter sets, output order and steel material
 * names live in settings objects that pop-up dialogs edit. All state is stored under a key prefix
 * per mode. Closing the form, for any result, writes it back through UpdateParameters, and
 * FormClosing may veto an OK close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using FabricateDuctExportSettings = ValleLia.Tools.FabricateDuctExportSettings;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using RadioButton = System.Windows.Forms.RadioButton;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Commands.Fabricate {
	public class RectDuctExportDialog : Form {

		/// <summary>
		/// The order of steps matters: exportMode must be set before SetControls, which reads the
		/// field, and the two panels must exist before the forced TemplateChanged call and
		/// AcquireParameters use them.
		/// </summary>
		public RectDuctExportDialog(
			Command command,
			FabricateTemplateCommandType commandType,
			NumberingDictionary numberingDictionary,
			TemplateForeignDocumentInfos templateForeignDocumentInfos,
			FabricateDuctExportSettings.ExportModes mode
		) {
			InitializeComponent();
			// InitializeComponent sets the border style to None, so the form is made resizable
			// here, after the designer code has run.
			FormBorderStyle = FormBorderStyle.Sizable;
			DpiHelper.SetupDefaultFont(this);

			this.command = command;
			exportMode = mode;
			outputFilterSettings = new ValleLia.Tools.FabricateDuctExportSettings.OutputFilterSettings();
			outputOrderSettings = new ValleLia.Tools.FabricateDuctExportSettings.OutputOrderSettings();
			outputSteelMaterialSettings = new ValleLia.Tools.FabricateDuctExportSettings.OutputSteelMaterialSettings();
			nameChanged = false;
			noEvent = false;

			templatePanel = new ChartCreateTemplatePanel( commandType, templateForeignDocumentInfos );
			templatePanel.Dock = DockStyle.Fill;
			templateContainerPanel.Controls.Add( templatePanel );
			templatePanel.TemplateChanged += ChartCreateTemplatePanel_TemplateChanged;
			templatePanel.TemplateEditClicked += ChartCreateTemplatePanel_TemplateEditClicked;

			numberAndAttributePanel = new ChartCreateNumberAndAttributePanel(commandType);
			numberAndAttributePanel.Dock = DockStyle.Fill;
			numberAndAttributeContainerPanel.Controls.Add( numberAndAttributePanel );
			numberAndAttributePanel.SetNumberingDictionary(numberingDictionary);

			SetControls(mode);

			// Taken after SetControls has moved and shrunk controls for the mode, so the form
			// cannot be resized smaller than the layout chosen for that mode.
			var minimumSize = Size;
			MinimumSize = minimumSize;

			// Raised by hand once so the numbering panel gets the first template and the OK
			// button's enabled state is right before the user changes anything.
			ChartCreateTemplatePanel_TemplateChanged(this, null);
			AcquireParameters();
		}

		/// <summary>
		/// Disposes the designer container that owns the tool tip and context menu; the other
		/// controls are disposed through the form's Controls collection by the base class.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				components?.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer-generated layout: most positions, sizes and texts come from the resource file
		/// through ApplyResources. SetControls later adjusts them per mode, and only OK, Cancel,
		/// the filter button pair, the two settings buttons and the five menu items are wired to
		/// handlers here.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RectDuctExportDialog ) );
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.groupBox2 = new GroupBox();
			this.splitFlatButtonEditFilter = new SplitFlatButton();
			this.valueBoxFilter = new ValueBox();
			this.helpIconOutputMethodForOpening = new HelpIcon();
			this.buttonSteelMaterial = new FlatButton();
			this.buttonOutputOrder = new FlatButton();
			this.radioButtonPermeationMethod = new RadioButton();
			this.radioButtonTrigonometry = new RadioButton();
			this.label3 = new Label();
			this.label7 = new Label();
			this.labelFabricateMethod = new Label();
			this.buttonSetting = new FlatButton();
			this.toolTip1 = new ToolTip( this.components );
			this.label2 = new Label();
			this.checkBoxExcel = new CheckBox();
			this.contextMenuStrip1 = new ContextMenuStrip( this.components );
			this.addNewToolStripMenuItem = new ToolStripMenuItem();
			this.sortToolStripMenuItem = new ToolStripMenuItem();
			this.deleteToolStripMenuItem = new ToolStripMenuItem();
			this.readFromFileToolStripMenuItem = new ToolStripMenuItem();
			this.saveToFileToolStripMenuItem = new ToolStripMenuItem();
			this.templateContainerPanel = new Panel();
			this.numberAndAttributeContainerPanel = new Panel();
			this.groupBox2.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.toolTip1.SetToolTip( this.cancelButton, resources.GetString( "cancelButton.ToolTip" ) );
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.toolTip1.SetToolTip( this.okButton, resources.GetString( "okButton.ToolTip" ) );
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler( this.OkButton_Click );
			// 
			// groupBox2
			// 
			resources.ApplyResources( this.groupBox2, "groupBox2" );
			this.groupBox2.Controls.Add( this.splitFlatButtonEditFilter );
			this.groupBox2.Controls.Add( this.valueBoxFilter );
			this.groupBox2.Controls.Add( this.helpIconOutputMethodForOpening );
			this.groupBox2.Controls.Add( this.buttonSteelMaterial );
			this.groupBox2.Controls.Add( this.buttonOutputOrder );
			this.groupBox2.Controls.Add( this.radioButtonPermeationMethod );
			this.groupBox2.Controls.Add( this.radioButtonTrigonometry );
			this.groupBox2.Controls.Add( this.label3 );
			this.groupBox2.Controls.Add( this.label7 );
			this.groupBox2.Controls.Add( this.labelFabricateMethod );
			this.groupBox2.Controls.Add( this.buttonSetting );
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			this.toolTip1.SetToolTip( this.groupBox2, resources.GetString( "groupBox2.ToolTip" ) );
			// 
			// splitFlatButtonEditFilter
			// 
			resources.ApplyResources( this.splitFlatButtonEditFilter, "splitFlatButtonEditFilter" );
			this.splitFlatButtonEditFilter.FlatStyle = false;
			this.splitFlatButtonEditFilter.HelpTopic = null;
			this.splitFlatButtonEditFilter.Name = "splitFlatButtonEditFilter";
			this.splitFlatButtonEditFilter.TextHorizontalAlignment = SplitFlatButton.TextAlignment.Center;
			this.splitFlatButtonEditFilter.TextVerticalAlignment = SplitFlatButton.TextAlignment.Center;
			this.toolTip1.SetToolTip( this.splitFlatButtonEditFilter, resources.GetString( "splitFlatButtonEditFilter.ToolTip" ) );
			this.splitFlatButtonEditFilter.DropDownButtonClick += new EventHandler( this.SplitFlatButtonEditFilter_DropDownButtonClick );
			this.splitFlatButtonEditFilter.ButtonClick += new EventHandler( this.SplitFlatButtonEditFilter_ButtonClick );
			// 
			// valueBoxFilter
			// 
			resources.ApplyResources( this.valueBoxFilter, "valueBoxFilter" );
			this.valueBoxFilter.Name = "valueBoxFilter";
			this.valueBoxFilter.Style = ValueBoxStyle.DropDownList;
			this.toolTip1.SetToolTip( this.valueBoxFilter, resources.GetString( "valueBoxFilter.ToolTip" ) );
			// 
			// helpIconOutputMethodForOpening
			// 
			resources.ApplyResources( this.helpIconOutputMethodForOpening, "helpIconOutputMethodForOpening" );
			this.helpIconOutputMethodForOpening.Name = "helpIconOutputMethodForOpening";
			this.helpIconOutputMethodForOpening.PageName = "FabricateDuctOutputMethodForOpening";
			this.toolTip1.SetToolTip( this.helpIconOutputMethodForOpening, resources.GetString( "helpIconOutputMethodForOpening.ToolTip" ) );
			// 
			// buttonSteelMaterial
			// 
			resources.ApplyResources( this.buttonSteelMaterial, "buttonSteelMaterial" );
			this.buttonSteelMaterial.DropDownButton = true;
			this.buttonSteelMaterial.FlatStyle = false;
			this.buttonSteelMaterial.Name = "buttonSteelMaterial";
			this.buttonSteelMaterial.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.toolTip1.SetToolTip( this.buttonSteelMaterial, resources.GetString( "buttonSteelMaterial.ToolTip" ) );
			this.buttonSteelMaterial.ButtonClick += new EventHandler( this.ButtonSteelMaterial_Click );
			// 
			// buttonOutputOrder
			// 
			resources.ApplyResources( this.buttonOutputOrder, "buttonOutputOrder" );
			this.buttonOutputOrder.DropDownButton = true;
			this.buttonOutputOrder.FlatStyle = false;
			this.buttonOutputOrder.Name = "buttonOutputOrder";
			this.buttonOutputOrder.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.toolTip1.SetToolTip( this.buttonOutputOrder, resources.GetString( "buttonOutputOrder.ToolTip" ) );
			this.buttonOutputOrder.ButtonClick += new EventHandler( this.ButtonOutputOrder_Click );
			// 
			// radioButtonPermeationMethod
			// 
			resources.ApplyResources( this.radioButtonPermeationMethod, "radioButtonPermeationMethod" );
			this.radioButtonPermeationMethod.Checked = true;
			this.radioButtonPermeationMethod.Name = "radioButtonPermeationMethod";
			this.radioButtonPermeationMethod.TabStop = true;
			this.toolTip1.SetToolTip( this.radioButtonPermeationMethod, resources.GetString( "radioButtonPermeationMethod.ToolTip" ) );
			this.radioButtonPermeationMethod.UseVisualStyleBackColor = true;
			// 
			// radioButtonTrigonometry
			// 
			resources.ApplyResources( this.radioButtonTrigonometry, "radioButtonTrigonometry" );
			this.radioButtonTrigonometry.Name = "radioButtonTrigonometry";
			this.toolTip1.SetToolTip( this.radioButtonTrigonometry, resources.GetString( "radioButtonTrigonometry.ToolTip" ) );
			this.radioButtonTrigonometry.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources( this.label3, "label3" );
			this.label3.Name = "label3";
			this.toolTip1.SetToolTip( this.label3, resources.GetString( "label3.ToolTip" ) );
			// 
			// label7
			// 
			resources.ApplyResources( this.label7, "label7" );
			this.label7.Name = "label7";
			this.toolTip1.SetToolTip( this.label7, resources.GetString( "label7.ToolTip" ) );
			// 
			// labelFabricateMethod
			// 
			resources.ApplyResources( this.labelFabricateMethod, "labelFabricateMethod" );
			this.labelFabricateMethod.BorderStyle = BorderStyle.FixedSingle;
			this.labelFabricateMethod.Name = "labelFabricateMethod";
			this.toolTip1.SetToolTip( this.labelFabricateMethod, resources.GetString( "labelFabricateMethod.ToolTip" ) );
			// 
			// buttonSetting
			// 
			resources.ApplyResources( this.buttonSetting, "buttonSetting" );
			this.buttonSetting.ButtonImageKey = "Main.LocalSettings";
			this.buttonSetting.FlatStyle = false;
			this.buttonSetting.Name = "buttonSetting";
			this.buttonSetting.ShowImage = true;
			this.toolTip1.SetToolTip( this.buttonSetting, resources.GetString( "buttonSetting.ToolTip" ) );
			this.buttonSetting.ButtonClick += new EventHandler( this.ButtonSetting_Click );
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			this.toolTip1.SetToolTip( this.label2, resources.GetString( "label2.ToolTip" ) );
			// 
			// checkBoxExcel
			// 
			resources.ApplyResources( this.checkBoxExcel, "checkBoxExcel" );
			this.checkBoxExcel.Name = "checkBoxExcel";
			this.toolTip1.SetToolTip( this.checkBoxExcel, resources.GetString( "checkBoxExcel.ToolTip" ) );
			this.checkBoxExcel.UseVisualStyleBackColor = true;
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources( this.contextMenuStrip1, "contextMenuStrip1" );
			this.contextMenuStrip1.Items.AddRange( new ToolStripItem[] {
				this.addNewToolStripMenuItem,
				this.sortToolStripMenuItem,
				this.deleteToolStripMenuItem,
				this.readFromFileToolStripMenuItem,
				this.saveToFileToolStripMenuItem} );
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.toolTip1.SetToolTip( this.contextMenuStrip1, resources.GetString( "contextMenuStrip1.ToolTip" ) );
			// 
			// addNewToolStripMenuItem
			// 
			resources.ApplyResources( this.addNewToolStripMenuItem, "addNewToolStripMenuItem" );
			this.addNewToolStripMenuItem.Name = "addNewToolStripMenuItem";
			this.addNewToolStripMenuItem.Click += new EventHandler( this.AddNewToolStripMenuItem_Click );
			// 
			// sortToolStripMenuItem
			// 
			resources.ApplyResources( this.sortToolStripMenuItem, "sortToolStripMenuItem" );
			this.sortToolStripMenuItem.Name = "sortToolStripMenuItem";
			this.sortToolStripMenuItem.Click += new EventHandler( this.SortToolStripMenuItem_Click );
			// 
			// deleteToolStripMenuItem
			// 
			resources.ApplyResources( this.deleteToolStripMenuItem, "deleteToolStripMenuItem" );
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Click += new EventHandler( this.DeleteToolStripMenuItem_Click );
			// 
			// readFromFileToolStripMenuItem
			// 
			resources.ApplyResources( this.readFromFileToolStripMenuItem, "readFromFileToolStripMenuItem" );
			this.readFromFileToolStripMenuItem.Name = "readFromFileToolStripMenuItem";
			this.readFromFileToolStripMenuItem.Click += new EventHandler( this.ReadFromFileToolStripMenuItem_Click );
			// 
			// saveToFileToolStripMenuItem
			// 
			resources.ApplyResources( this.saveToFileToolStripMenuItem, "saveToFileToolStripMenuItem" );
			this.saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
			this.saveToFileToolStripMenuItem.Click += new EventHandler( this.SaveToFileToolStripMenuItem_Click );
			// 
			// templateContainerPanel
			// 
			resources.ApplyResources( this.templateContainerPanel, "templateContainerPanel" );
			this.templateContainerPanel.Name = "templateContainerPanel";
			this.toolTip1.SetToolTip( this.templateContainerPanel, resources.GetString( "templateContainerPanel.ToolTip" ) );
			// 
			// numberAndAttributeContainerPanel
			// 
			resources.ApplyResources( this.numberAndAttributeContainerPanel, "numberAndAttributeContainerPanel" );
			this.numberAndAttributeContainerPanel.Name = "numberAndAttributeContainerPanel";
			this.toolTip1.SetToolTip( this.numberAndAttributeContainerPanel, resources.GetString( "numberAndAttributeContainerPanel.ToolTip" ) );
			// 
			// RectDuctExportDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.numberAndAttributeContainerPanel );
			this.Controls.Add( this.templateContainerPanel );
			this.Controls.Add( this.checkBoxExcel );
			this.Controls.Add( this.groupBox2 );
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.label2 );
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RectDuctExportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolTip1.SetToolTip( this, resources.GetString( "$this.ToolTip" ) );
			this.FormClosing += new FormClosingEventHandler( this.FabricateDuctExportDialog_FormClosing );
			this.groupBox2.ResumeLayout( false );
			this.contextMenuStrip1.ResumeLayout( false );
			this.ResumeLayout( false );
		}

		private Button cancelButton;
		private Button okButton;
		private ToolTip toolTip1;
		private GroupBox groupBox2;
		private FlatButton buttonSetting;
		private Label label2;
		private Label labelFabricateMethod;
		private Label label7;
		private RadioButton radioButtonPermeationMethod;
		private RadioButton radioButtonTrigonometry;
		private Label label3;
		private CheckBox checkBoxExcel;
		private FlatButton buttonOutputOrder;
		private FlatButton buttonSteelMaterial;
		private HelpIcon helpIconOutputMethodForOpening;
		private ValueBox valueBoxFilter;
		private SplitFlatButton splitFlatButtonEditFilter;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem addNewToolStripMenuItem;
		private ToolStripMenuItem sortToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripMenuItem readFromFileToolStripMenuItem;
		private ToolStripMenuItem saveToFileToolStripMenuItem;
		private Panel templateContainerPanel;
		private Panel numberAndAttributeContainerPanel;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Chosen once in the constructor; it selects the layout, the entity type list for filters
		/// and the suffix of every stored key.
		/// </summary>
		private FabricateDuctExportSettings.ExportModes exportMode;
		private Command command;
		/// <summary>
		/// Filled by the FPC export command through a ref argument during an OK close; otherwise it
		/// stays null.
		/// </summary>
		private string saveFileName;
		public string SaveFileName => this.saveFileName;

		private ChartCreateTemplatePanel templatePanel;
		public ChartCreateTemplatePanel TemplatePanel => this.templatePanel;
		private ChartCreateNumberAndAttributePanel numberAndAttributePanel;
		public ChartCreateNumberAndAttributePanel NumberAndAttributePanel => this.numberAndAttributePanel;
		private bool noEvent;
		private bool nameChanged;
		/// <summary>
		/// Prefix for every stored value of this dialog; for the Chart mode it reads
		/// "Cmd.Drawing.FabricateDuctExportDialog.Chart", so each mode keeps separate remembered
		/// values.
		/// </summary>
		public string PreviousValueKey => $"Cmd.Drawing.FabricateDuctExportDialog.{this.exportMode.ToString()}";
		private FabricateDuctExportSettings.OutputFilterSettings outputFilterSettings;
		/// <summary>
		/// Never returns null: with no selection it gives a fresh default Item, so the Output*
		/// properties below then report that item's default values.
		/// </summary>
		public FabricateDuctExportSettings.OutputFilterSettings.Item SelectedFilterSettingsItem => this.valueBoxFilter.SelectedItem as FabricateDuctExportSettings.OutputFilterSettings.Item ?? new FabricateDuctExportSettings.OutputFilterSettings.Item() ;
		public bool OutputDuctMaxLengthNotHaveOpening => this.SelectedFilterSettingsItem.OutputDuctMaxLengthNotHaveOpening;
		public bool OutputDuctMaxLengthHaveOpening => this.SelectedFilterSettingsItem.OutputDuctMaxLengthHaveOpening;
		public bool OutputDuctNotMaxLengthNotHaveOpening => this.SelectedFilterSettingsItem.OutputDuctNotMaxLengthNotHaveOpening;
		public bool OutputDuctNotMaxLengthHaveOpening => this.SelectedFilterSettingsItem.OutputDuctNotMaxLengthHaveOpening;
		public bool OutputDuctThicknessNormal => this.SelectedFilterSettingsItem.OutputDuctThicknessNormal;
		public bool OutputDuctT16 => this.SelectedFilterSettingsItem.OutputDuctT16;
		public StringCollection OutputPartsTargetEntities => this.SelectedFilterSettingsItem.OutputPartsTargetEntities;
		public bool OutputShortPipe => this.SelectedFilterSettingsItem.OutputShortPipe;
		public bool OutputPartsThicknessNormal => this.SelectedFilterSettingsItem.OutputPartsThicknessNormal;
		public bool OutputPartsT16 => this.SelectedFilterSettingsItem.OutputPartsT16;

		/// <summary>
		/// Edited by the pop-up order dialog, which receives this same object, and persisted by
		/// UpdateParameters.
		/// </summary>
		private FabricateDuctExportSettings.OutputOrderSettings outputOrderSettings;
		public bool OutputSystemOrder => this.outputOrderSettings.OutputSystemOrder;
		public bool OutputNotMaxLengthLater => this.outputOrderSettings.OutputNotMaxLengthLater;

		private FabricateDuctExportSettings.OutputSteelMaterialSettings outputSteelMaterialSettings;
		public bool DispExcel {
			get => checkBoxExcel.Checked;
			set => checkBoxExcel.Checked = value;
		}

		/// <summary>
		/// Loads remembered values and fills the controls. A stored filter index that is out of
		/// range falls back to 0. For example, a saved index 3 with only two filter sets selects
		/// the first. Each missing key yields its default. When no filter set is loaded, the filter
		/// list stays empty and SetEnabledToolStripMenuItem disables the filter controls.
		/// </summary>
		public void AcquireParameters() {
			var key = $"{PreviousValueKey}.Trigonometry";
			radioButtonTrigonometry.Checked = Parameters.GetBoolean( key, true );

			key = $"{PreviousValueKey}.DispExcel";
			DispExcel = Parameters.GetBoolean( key, true );

			var filterTargetEntitiesList = new List<string>();
			// Only FPC, Chart and FlangeList have a type list; other modes, such as OneSideList,
			// pass an empty list to Load.
			if (exportMode == FabricateDuctExportSettings.ExportModes.FPC) {
				filterTargetEntitiesList = Application.EntityInfos.GetFabricateDuctFPCExportTypes();
			} else if (exportMode == FabricateDuctExportSettings.ExportModes.Chart) {
				filterTargetEntitiesList = Application.EntityInfos.GetFabricateDuctChartTypes();
			} else if (exportMode == FabricateDuctExportSettings.ExportModes.FlangeList) {
				filterTargetEntitiesList = Application.EntityInfos.GetFabricateDuctFlangeListTypes();
			}

			outputFilterSettings.Load( Application.Settings, $"{PreviousValueKey}.OutputFilterSettings", exportMode, filterTargetEntitiesList );
			if (outputFilterSettings.Count > 0) {
				key = $"{PreviousValueKey}.OutputFilterSettings.SelectedIndex";
				var filterIndex = Parameters.GetInt32( key, 0 );
				filterIndex = (filterIndex < outputFilterSettings.Count ? filterIndex : 0 );
				SetOutputFilterSettings( outputFilterSettings[filterIndex] );
			}
			SetEnabledToolStripMenuItem();

			key = $"{PreviousValueKey}.OutputSystemOrder";
			outputOrderSettings.OutputSystemOrder = Parameters.GetBoolean( key, true );

			key = $"{PreviousValueKey}.OutputNotMaxLengthLater";
			outputOrderSettings.OutputNotMaxLengthLater = Parameters.GetBoolean( key, true );

			const string DefaultGalvanizedIron = "鉄";
			key = $"{PreviousValueKey}.SteelMaterial_GalvanizedIron";
			var steelMaterial_GalvanizedIron = Parameters.GetString( key, DefaultGalvanizedIron );
			outputSteelMaterialSettings.SteelMaterial_GalvanizedIron = steelMaterial_GalvanizedIron;

			const string DefaultStainlessSteel = "SUS";
			key = $"{PreviousValueKey}.SteelMaterial_StainlessSteel";
			var steelMaterial_StainlessSteel = Parameters.GetString( key, DefaultStainlessSteel );
			outputSteelMaterialSettings.SteelMaterial_StainlessSteel = steelMaterial_StainlessSteel;

			const string DefaultGalvalumeSteel = "SUS";
			key = $"{PreviousValueKey}.SteelMaterial_GalvalumeSteel";
			var steelMaterial_GalvalumeSteel = Parameters.GetString( key, DefaultGalvalumeSteel );
			outputSteelMaterialSettings.SteelMaterial_GalvalumeSteel = steelMaterial_GalvalumeSteel;

			const string DefaultPVCLiningSteel = "SUS";
			key = $"{PreviousValueKey}.SteelMaterial_PVCLiningSteel";
			var steelMaterial_PVCLiningSteel = Parameters.GetString( key, DefaultPVCLiningSteel );
			outputSteelMaterialSettings.SteelMaterial_PVCLiningSteel = steelMaterial_PVCLiningSteel;

			// The embedded panels load their own values after this dialog's fields are in place.
			templatePanel.AcquireParameters();
			numberAndAttributePanel.AcquireParameters();
		}

		/// <summary>
		/// Called from FormClosing for every close, including Cancel and Abort, so edits are kept
		/// even when the export is not run. The stored selected index may be -1 when nothing is
		/// selected.
		/// </summary>
		public void UpdateParameters() {
			var key = $"{PreviousValueKey}.Trigonometry";
			Parameters.set_Boolean( key, radioButtonTrigonometry.Checked );

			key = $"{PreviousValueKey}.DispExcel";
			Parameters.set_Boolean( key, DispExcel );

			key = $"{PreviousValueKey}.OutputFilterSettings.SelectedIndex";
			Parameters.set_Int32( key, valueBoxFilter.SelectedIndex );

			// The collection is rebuilt from the combo box items so the saved order and content
			// match what the user sees; entries that are not filter items are skipped.
			outputFilterSettings.Clear();
			foreach (var item in valueBoxFilter.Items) {
				var filterItem = item as FabricateDuctExportSettings.OutputFilterSettings.Item;
				if (filterItem != null) {
					outputFilterSettings.Add( filterItem );
				}
			}
			var filterTargetEntitiesList = new List<string>();
			if (exportMode == FabricateDuctExportSettings.ExportModes.FPC) {
				filterTargetEntitiesList = Application.EntityInfos.GetFabricateDuctFPCExportTypes();
			} else if (exportMode == FabricateDuctExportSettings.ExportModes.Chart) {
				filterTargetEntitiesList = Application.EntityInfos.GetFabricateDuctChartTypes();
			} else if (exportMode == FabricateDuctExportSettings.ExportModes.FlangeList) {
				filterTargetEntitiesList = Application.EntityInfos.GetFabricateDuctFlangeListTypes();
			}
			outputFilterSettings.Save( Application.Settings, $"{PreviousValueKey}.OutputFilterSettings", exportMode, filterTargetEntitiesList );

			key = $"{PreviousValueKey}.OutputSystemOrder";
			Parameters.set_Boolean( key, outputOrderSettings.OutputSystemOrder );

			key = $"{PreviousValueKey}.OutputNotMaxLengthLater";
			Parameters.set_Boolean( key, outputOrderSettings.OutputNotMaxLengthLater );

			key = $"{PreviousValueKey}.SteelMaterial_GalvanizedIron";
			Parameters.set_String( key, outputSteelMaterialSettings.SteelMaterial_GalvanizedIron );

			key = $"{PreviousValueKey}.SteelMaterial_StainlessSteel";
			Parameters.set_String( key, outputSteelMaterialSettings.SteelMaterial_StainlessSteel );

			key = $"{PreviousValueKey}.SteelMaterial_GalvalumeSteel";
			Parameters.set_String( key, outputSteelMaterialSettings.SteelMaterial_GalvalumeSteel );

			key = $"{PreviousValueKey}.SteelMaterial_PVCLiningSteel";
			Parameters.set_String( key, outputSteelMaterialSettings.SteelMaterial_PVCLiningSteel );

			templatePanel.UpdateParameters();
			numberAndAttributePanel.UpdateParameters();
		}
		/// <summary>
		/// Hides controls the mode does not use and moves the controls below them up so no gap
		/// remains. In FPC mode the template panel, the radio row and the Excel check box are
		/// hidden. The form then shrinks by their combined height: for a 100-pixel template panel
		/// and the DPI-scaled 22 and 24, at 100% scaling the form loses 146 pixels.
		/// </summary>
		private void SetControls(FabricateDuctExportSettings.ExportModes mode) {
			if (mode == FabricateDuctExportSettings.ExportModes.FPC) {
				templateContainerPanel.Visible = false;
				groupBox2.Top -= templateContainerPanel.Height;
				numberAndAttributeContainerPanel.Top -= templateContainerPanel.Height;
				numberAndAttributeContainerPanel.Height += templateContainerPanel.Height;

				Text = "CAMリンク(フカガワ)";
				buttonOutputOrder.Visible = false;
				buttonSteelMaterial.Visible = false;
				label3.Visible = false;
				radioButtonTrigonometry.Visible = false;
				radioButtonPermeationMethod.Visible = false;
				// Height of the hidden output-method row, scaled for the current DPI; the group
				// box loses it and the numbering panel takes it up.
				var deltaTerm = DpiHelper.ToDevice( 22 );
				groupBox2.Height -= deltaTerm;
				numberAndAttributeContainerPanel.Top -= deltaTerm;
				numberAndAttributeContainerPanel.Height += deltaTerm;
				var deltaFPC = DpiHelper.ToDevice( 24 );
				checkBoxExcel.Visible = false;
				numberAndAttributeContainerPanel.Height += deltaFPC;
				helpIconOutputMethodForOpening.Visible = false;
				Height = Height - templateContainerPanel.Height - deltaFPC - deltaTerm;
			}
			else {
				// Chart hides the order and steel buttons and the Excel box, and gives the box's
				// 24 scaled pixels to the numbering panel.
				if (mode == FabricateDuctExportSettings.ExportModes.Chart) {
					Text = "ダクト単品図";
					buttonOutputOrder.Visible = false;
					buttonSteelMaterial.Visible = false;
					checkBoxExcel.Visible = false;
					numberAndAttributeContainerPanel.Height += DpiHelper.ToDevice( 24 );
				}
				else if (mode == FabricateDuctExportSettings.ExportModes.OneSideList || mode == FabricateDuctExportSettings.ExportModes.FlangeList) {
					// List modes shrink the template panel by 28 scaled pixels and shift the
					// controls below it up by the same amount.
					var deltaTemplate = DpiHelper.ToDevice( 28 );
					templateContainerPanel.Height -= deltaTemplate;
					groupBox2.Top -= deltaTemplate;
					numberAndAttributeContainerPanel.Top -= deltaTemplate;
					numberAndAttributeContainerPanel.Height += deltaTemplate;

					// Tests the field rather than the mode argument; the two agree because the
					// constructor assigns exportMode before calling this method.
					if (exportMode == FabricateDuctExportSettings.ExportModes.OneSideList) {
						Text = "直管リスト";
						// The order button takes the place of the hidden label: label3's X plus
						// its left padding, on label3's row.
						var dest = label3.Location;
						var src = label3.Location;
						var padding = label3.Padding;
						var left = padding.Left + src.X;
						dest = new Point( left, dest.Y );
						buttonOutputOrder.Location = dest;
						buttonSteelMaterial.Visible = false;
					}
					else {
						Text = "フランジ・補強・平鉄リスト";
						// The gap between the two buttons is measured before either moves so the
						// steel button keeps it. For example, with order at X 200 and steel at X
						// 300 the gap is 100; if the order button then moves to X 13, the steel
						// button lands at X 113, both on label3's row.
						var dimension = buttonSteelMaterial.Location.X - buttonOutputOrder.Location.X;
						var src = label3.Location;
						var padding = label3.Padding;
						var left = padding.Left + src.X;
						var dest = new Point( left, src.Y );
						buttonOutputOrder.Location = dest;
						dest = label3.Location;
						src = buttonOutputOrder.Location;
						left = src.X + dimension;
						var dest2 = new Point( left, dest.Y );
						buttonSteelMaterial.Location = dest2;
					}
					label3.Visible = false;
					radioButtonTrigonometry.Visible = false;
					radioButtonPermeationMethod.Visible = false;
					helpIconOutputMethodForOpening.Visible = false;
				}
			}
			SetLabelFabricateMethod();
		}
		/// <summary>
		/// Shows the name of the current method set, read fresh from the application settings each
		/// time.
		/// </summary>
		private void SetLabelFabricateMethod() {
			var settings = new FabricateDuctMethodSettings();
			settings.Load( Application.Settings );
			labelFabricateMethod.Text = settings.CurrentSetName;
		}
		/// <summary>
		/// Refills the combo box from outputFilterSettings and clears its text. With a null
		/// argument nothing is selected. If the given item is not among the entries, for example
		/// one just deleted, the first entry is selected instead, as long as any entry remains.
		/// </summary>
		private void SetOutputFilterSettings(FabricateDuctExportSettings.OutputFilterSettings.Item selectedItem) {
			valueBoxFilter.Items.Clear();
			valueBoxFilter.Value = "";
			foreach (FabricateDuctExportSettings.OutputFilterSettings.Item item in outputFilterSettings) {
				valueBoxFilter.Items.Add( item );
			}

			if (selectedItem != null) {
				valueBoxFilter.SelectedItem = selectedItem;
				if (valueBoxFilter.SelectedIndex == -1 && valueBoxFilter.Items.Count > 0) {
					valueBoxFilter.SelectedIndex = 0;
				}
			}
		}
		/// <summary>
		/// The label is refreshed after the options dialog closes, because that dialog may change
		/// the current method set.
		/// </summary>
		private void ButtonSetting_Click(object sender, EventArgs e) {
			Application.ShowOptionSettingsDialog( "ダクト加工", "加工方法" );
			SetLabelFabricateMethod();
		}

		/// <summary>
		/// Writes the dialog's values into the selected item object only on OK. UpdateParameters
		/// later saves the combo box items, so the edit is kept. The used names are passed so the
		/// dialog can check the name against existing ones.
		/// </summary>
		private void SplitFlatButtonEditFilter_ButtonClick(object sender, EventArgs e) {
			var dialog = new RectDuctExportFilterSettingDialog( exportMode, outputFilterSettings.GetUsedNameList() );
			dialog.SetOutputFilterSettingsItemToDialog( SelectedFilterSettingsItem );
			if (ModalDialog.Show( dialog ) == DialogResult.OK) {
				dialog.SetDialogToOutputFilterSettingsItem( SelectedFilterSettingsItem );
			}
		}
		/// <summary>
		/// The button's rectangle is converted to screen and then to form client coordinates, so
		/// the menu opens under the button's bottom-left corner.
		/// </summary>
		private void SplitFlatButtonEditFilter_DropDownButtonClick(object sender, EventArgs e) {
			var clientRect = splitFlatButtonEditFilter.ClientRectangle;
			var screenRect = splitFlatButtonEditFilter.RectangleToScreen( clientRect );
			clientRect = this.RectangleToClient( screenRect );
			var pos = new Point( clientRect.Left, clientRect.Bottom );
			contextMenuStrip1.Show( this, pos );
		}

		/// <summary>
		/// The order dialog opens modeless, as a drop-down placed by the button's screen bounds,
		/// which are taken from groupBox2 because the button sits inside it. It receives the shared
		/// settings object.
		/// </summary>
		private void ButtonOutputOrder_Click(object sender, EventArgs e) {
			var dialog = new RectDuctExportOutputOrderSettingDialog( exportMode, outputOrderSettings );
			var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( groupBox2.RectangleToScreen( buttonOutputOrder.Bounds ), dialog.Size );
			dialog.Bounds = dropDownBounds;
			dialog.Show( this );
		}

		/// <summary>
		/// Works like the order drop-down, but passes the steel material settings object.
		/// </summary>
		private void ButtonSteelMaterial_Click(object sender, EventArgs e) {
			var dialog = new RectDuctExportSteelMaterialSettingDialog( outputSteelMaterialSettings );
			var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( groupBox2.RectangleToScreen( buttonSteelMaterial.Bounds ), dialog.Size );
			dialog.Bounds = dropDownBounds;
			dialog.Show( this );
		}

		/// <summary>
		/// Sort and delete need at least two sets, so the menu can never delete the last one. Add
		/// and read stay enabled, since neither needs an existing set.
		/// </summary>
		private void SetEnabledToolStripMenuItem() {
			var enable = valueBoxFilter.Items.Count > 0 ;
			var enableSortAndDelete = valueBoxFilter.Items.Count > 1;
			valueBoxFilter.Enabled = enable;
			splitFlatButtonEditFilter.ButtonEnabled = enable;
			sortToolStripMenuItem.Enabled = enableSortAndDelete;
			deleteToolStripMenuItem.Enabled = enableSortAndDelete;
			saveToFileToolStripMenuItem.Enabled = enable;
		}
		/// <summary>
		/// The new set starts with every option checked; on OK it is appended, selected, and the
		/// menu states are refreshed because the count grew.
		/// </summary>
		private void AddNewToolStripMenuItem_Click(object sender, EventArgs e) {
			FabricateDuctExportSettings.OutputFilterSettings.Item selectedItem = null;
			var dialog = new RectDuctExportFilterSettingDialog( exportMode, outputFilterSettings.GetUsedNameList() );
			dialog.SetAllCheckOn();

			if (ModalDialog.Show( dialog ) == DialogResult.OK) {
				selectedItem = new FabricateDuctExportSettings.OutputFilterSettings.Item();
				dialog.SetDialogToOutputFilterSettingsItem( selectedItem );
				outputFilterSettings.Add( selectedItem );
				SetOutputFilterSettings( selectedItem );
				SetEnabledToolStripMenuItem();
			}
		}

		/// <summary>
		/// Reorders sets by name, which relies on names being unique, as the edit dialogs are given
		/// the used names. The previously selected item is selected again afterwards. The count
		/// does not change, so the menu states stay valid.
		/// </summary>
		private void SortToolStripMenuItem_Click(object sender, EventArgs e) {
			var itemList = new List<object>();
			foreach (var item in outputFilterSettings.GetUsedNameList()) {
				itemList.Add( item );
			}

			var dialog = new OptionSortSetNameDialog();
			dialog.SetItems( itemList );

			var result = ModalDialog.Show( dialog );
			if (result != DialogResult.OK) {
				return;
			}

			var currentItem = valueBoxFilter.SelectedItem as FabricateDuctExportSettings.OutputFilterSettings.Item;
			var newFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
			foreach (string sortedName in dialog.GetItems()) {
				var item = outputFilterSettings[outputFilterSettings.IndexOf( sortedName )];
				if (item != null) {
					newFilterSettings.Add( item );
				}
			}
			outputFilterSettings = newFilterSettings;
			SetOutputFilterSettings( currentItem );
		}

		/// <summary>
		/// Asks for confirmation before removing the selected set, then reselects with the removed
		/// item so the first remaining set becomes selected.
		/// </summary>
		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e) {
			if (SelectedFilterSettingsItem == null) {
				return;
			}

			var result = Application.MessageBox.ShowInformationYesNo( "設定を削除しますか？", this.Text );
			if (result != DialogResult.Yes) {
				return;
			}

			var currentItem = SelectedFilterSettingsItem;
			outputFilterSettings.Remove( currentItem );
			SetOutputFilterSettings( currentItem );
			SetEnabledToolStripMenuItem();
		}

		/// <summary>
		/// Reads a settings file under the same key prefix that SaveToFile writes. Only a file
		/// holding exactly one set is applied: a set with a new name is appended, and one whose
		/// name matches is copied into the existing entry. The folder is remembered in both cases
		/// once the file dialog returns OK.
		/// </summary>
		private void ReadFromFileToolStripMenuItem_Click(object sender, EventArgs e) {
			var paramKee = $"{PreviousValueKey}.SaveFolder";
			var dialog = new OpenFileDialog();
			dialog.InitialDirectory = Parameters.GetDirectory( paramKee );
			dialog.Filter = "Rebro 絞り込み方法の設定ファイル (*.RebroFilterSettings)|*.RebroFilterSettings";
			dialog.RestoreDirectory = true;
			dialog.DefaultExt = "RebroFilterSettings";
			dialog.Multiselect = false;
			dialog.Title = "設定の読み込み";

			if (ModalDialog.Show( dialog ) == DialogResult.OK) {
				var inProvider = new SettingsProvider();
				inProvider.Load( dialog.FileName );
				var outFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
				outFilterSettings.Load(inProvider,$"{PreviousValueKey}.OutputFilterSettings",exportMode,Application.EntityInfos.GetNumberingDuctTypes());
				if (outFilterSettings.Count == 1) {
					var item = outFilterSettings[0];
					var index = outputFilterSettings.IndexOf( item.Name );
					if (index == -1) {
						outputFilterSettings.Add( item );
					} else {
						var listItem = outputFilterSettings[index];
						listItem?.Copy( item );
					}
					SetOutputFilterSettings( item );
					SetEnabledToolStripMenuItem();
				}

				Parameters.set_String( paramKee, Path.GetDirectoryName( dialog.FileName ) ); //次回はここから
			}
		}

		/// <summary>
		/// Writes only the selected set, as a clone, to its own settings file. The entity type list
		/// is chosen by mode, as in AcquireParameters.
		/// </summary>
		private void SaveToFileToolStripMenuItem_Click(object sender, EventArgs e) {
			if (!(valueBoxFilter.SelectedItem is FabricateDuctExportSettings.OutputFilterSettings.Item currentItem)) {
				return;
			}

			var paramKee = $"{PreviousValueKey}.SaveFolder";
			var dialog = new SaveFileDialog();
			dialog.InitialDirectory = Parameters.GetDirectory( paramKee );
			dialog.Filter = "Rebro 絞り込み方法の設定ファイル (*.RebroFilterSettings)|*.RebroFilterSettings";
			dialog.RestoreDirectory = true;
			dialog.DefaultExt = "RebroFilterSettings";
			dialog.FileName = $"絞り込み方法の設定 - {DateTime.Today.ToString( "yyMMdd" )}";
			// The dated default name is passed through GetUniqueFileName with the start folder and
			// extension before the dialog opens.
			dialog.FileName = StringConvert.GetUniqueFileName( dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt );
			dialog.Title = "設定の保存";
			if (ModalDialog.Show( dialog ) == DialogResult.OK) {
				var outFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
				outFilterSettings.Add( currentItem.Clone() );

				var list = new List<string>();
				if (exportMode == FabricateDuctExportSettings.ExportModes.FPC) {
					list = Application.EntityInfos.GetFabricateDuctFPCExportTypes();
				} else if (exportMode == FabricateDuctExportSettings.ExportModes.Chart) {
					list = Application.EntityInfos.GetFabricateDuctChartTypes();
				} else if (exportMode == FabricateDuctExportSettings.ExportModes.FlangeList) {
					list = Application.EntityInfos.GetFabricateDuctFlangeListTypes();
				}

				var outProvider = new SettingsProvider();
				outFilterSettings.Save(outProvider,$"{PreviousValueKey}.OutputFilterSettings",exportMode,list);
				outProvider.Save( dialog.FileName );

				Parameters.set_String( paramKee, Path.GetDirectoryName( dialog.FileName ) ); //次回はここから
			}
		}

		private void OkButton_Click(object sender, EventArgs e) {
		}

		/// <summary>
		/// Saves first, so values are kept even when the close is then cancelled. An OK close is
		/// refused while no filter set is selected. When the template panel is not adding a foreign
		/// document and the command is the FPC export, the command is asked for the output file
		/// name; refusing it also keeps the dialog open.
		/// </summary>
		private void FabricateDuctExportDialog_FormClosing(object sender, FormClosingEventArgs e) {
			UpdateParameters();
			if (this.DialogResult == DialogResult.OK) {
				if (valueBoxFilter.Items.Count == 0 || valueBoxFilter.SelectedItem == null) {
					Application.MessageBox.ShowError( "絞り込み方法を設定してください。" );
					e.Cancel = true;
					return;
				}
				if (templatePanel.IsAddForeignDocument == false) {
					var command = this.command as RectDuctFPCExport;
					if (command != null) {
						if (command.GetExportFileName( ref this.saveFileName ) == false) {
							e.Cancel = true;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// In FPC mode the template panel is hidden, so OK never depends on it. In other modes OK
		/// needs a selected template document.
		/// </summary>
		private void ChartCreateTemplatePanel_TemplateChanged(object sender, System.EventArgs e) {
			numberAndAttributePanel.SetTemplateDocumentInfo( templatePanel.SelectedDocumentInfo );
			if (exportMode == FabricateDuctExportSettings.ExportModes.FPC) {
				okButton.Enabled = true;
			} else {
				var enable = templatePanel.SelectedDocumentInfo != null;
				okButton.Enabled = enable;
			}
		}

		/// <summary>
		/// Setting DialogResult closes the modal form with Abort, which the caller can tell apart
		/// from OK and Cancel. FormClosing still saves, but skips its OK checks.
		/// </summary>
		private void ChartCreateTemplatePanel_TemplateEditClicked(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.Abort;
		}
	}
}
