/*
 * Shows a dialog that lists the buildings returned by a BIMXD client and works in one of two
 * modes. In upload mode the user checks drawings, gives each one a base floor or viewport setting,
 * and picks entity categories. In download mode the user picks one building flow ("type of work")
 * and then either chooses a CSV save path or closes the dialog with Abort. The owner sets
 * BimXdClient and BimXdExecutionType before showing the dialog. Load lays out the panels for the
 * mode, Shown fetches the buildings, and each building selection reloads the grids. Each drawing
 * row keeps its setting in Row.Tag, while the grid's Tag holds the drawing array, indexed in the
 * same order as the rows. After OK the owner reads GetUploadFileData and the Enable* properties,
 * and AcquireParameters and UpdateParameters move all of this state to and from persisted settings
 * keyed by drawing ID.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Web.OAuth;
using ValleLia.Web.BIMXD;

using fenrenexApp  = ValleLia.Application;
using BimXdClient = ValleLia.Web.BIMXD.BimXdClient;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;


#endregion

namespace ValleLia.Forms
{
    /// <summary>
    /// Implements IHelpTopic so that the help topic returned by GetHelpTopic follows the execution
    /// mode.
    /// </summary>
    public class BimXdDrawingInfoDialog : Form, IHelpTopic
    {

        /// <summary>
        /// Selects which panels Load shows and which checks FormClosing makes.
        /// </summary>
        public enum ExecutionType
        {
            UploadIFC,
            DownloadCSV,
            /// <summary>
            /// Has the same underlying value as UploadIFC, so every comparison against UploadIFC in
            /// this class also matches ExportBimXd.
            /// </summary>
            ExportBimXd = UploadIFC,
        }

        /// <summary>
        /// These indexes must match the column order given to Columns.AddRange in
        /// InitializeComponent: check, drawing name, base floor or viewport, then the filler
        /// column.
        /// </summary>
        const int ColumnCheckIndex             = 0;
        const int ColumnDrawingNameIndex       = 1;
        const int ColumnBaseFloorOrViewportIndex =2;

        private ValleLia.Forms.Controls.DataGridView drawingsDataGridView;
        private ValueBox buildingsValueBox;
        private Button okButton;
        private Button cancelButton;
        private Label label1;
        private FlatButton checkAllButton;
        private FlatButton uncheckAllButton;
        private FlatButton baseFloorOrViewportSettingButton;
        private Panel entityPanel;
        private GroupBox groupBox1;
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
        private Label label2;
        private CheckBox checkBoxEnableExternal;
        private Panel typeOfWorkPanel;
        private Label label3;
        private ValleLia.Forms.Controls.DataGridView typeOfWorksDataGridView;
        private FlatButton addPropertyReferenceButton;
        private FlatButton saveCSVFileButton;
        private DataGridViewTextBoxColumn ColumnBuildingFlowName;
        private Panel drawingPanel;
        private Label label4;
        private Label label5;
        private Label label6;
        private DataGridViewCheckBoxColumn ColumnCheck;
        private DataGridViewTextBoxColumn ColumnDrawingName;
        private DataGridViewTextBoxColumn ColumnBaseFloorOrViewport;
        private DataGridViewTextBoxColumn ColumnNone;
        private Button cancelButton2;
        private IContainer components = null;

        /// <summary>
        /// Holds the per-drawing check and floor/viewport keys, the last selected building, and the
        /// last radio choice of the base floor dialog.
        /// </summary>
        SettingsProvider settings;
        /// <summary>
        /// Turns saved floor names back into floor objects when the rows are rebuilt, and is passed
        /// on to the base floor dialog.
        /// </summary>
        FloorHeightSetting floorHeightSetting;

        /// <summary>
        /// Searched by GetDisplayName to find a viewport by ID, and passed to the base floor dialog
        /// as the list to choose from.
        /// </summary>
        List<BimXdBaseFloorSettingDialog.Layout> layouts;

        /// <summary>
        /// Load, SelectionChanged, FormClosing and the window-size keys all read this field, so it
        /// must be set before the form loads.
        /// </summary>
        private ExecutionType executionType = BimXdDrawingInfoDialog.ExecutionType.UploadIFC;

        BimXdClient bimXdClient;
        /// <summary>
        /// Assigned in Shown. Its order matches the combo items because SetBuildingsValueBox adds
        /// the names in array order, so a combo index maps straight to an element here.
        /// </summary>
        BimXdClient.BimXdBuilding[]  bimXdBuildings;
        #region
        /// <summary>
        /// In upload mode the owner sets this through SaveDir and GetUploadFileData joins it to
        /// each file name; in download mode the CSV save dialog overwrites it.
        /// </summary>
        string saveDir;
        string saveFileName;
        #endregion
        /// <summary>
        /// The constructor captures MinimumSize from the designed size before Load subtracts the
        /// height of the hidden panels. It also marks the check column as a not-select column, so
        /// clicks in that column reach DrawingsDataGridView_NotSelectColumnCellClick.
        /// </summary>
        public BimXdDrawingInfoDialog(SettingsProvider settings, FloorHeightSetting floorHeightSetting, List<BimXdBaseFloorSettingDialog.Layout> layouts)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            FormBorderStyle = FormBorderStyle.Sizable;
            // Load later reduces this value by the hidden panel height, so it must be the full
            // designed size at this point.
            MinimumSize = Size;
            drawingsDataGridView.NotSelectColumns = new int[] { BimXdDrawingInfoDialog.ColumnCheckIndex};
            this.settings = settings;
            this.floorHeightSetting = floorHeightSetting;
            this.layouts = layouts;
        }

        /// <summary>
        /// Designer setup: creates the controls, applies the localized resources, sets the default
        /// check states (every category except Space is checked), and wires every event handler
        /// used below.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BimXdDrawingInfoDialog));
            drawingsDataGridView = new ValleLia.Forms.Controls.DataGridView();
            ColumnCheck = new DataGridViewCheckBoxColumn();
            ColumnDrawingName = new DataGridViewTextBoxColumn();
            ColumnBaseFloorOrViewport = new DataGridViewTextBoxColumn();
            ColumnNone = new DataGridViewTextBoxColumn();
            buildingsValueBox = new ValueBox();
            okButton = new Button();
            cancelButton = new Button();
            label1 = new Label();
            checkAllButton = new FlatButton();
            uncheckAllButton = new FlatButton();
            baseFloorOrViewportSettingButton = new FlatButton();
            entityPanel = new Panel();
            groupBox1 = new GroupBox();
            checkBoxEnablePipe = new CheckBox();
            checkBoxEnableMachine = new CheckBox();
            checkBoxEnableSleeve = new CheckBox();
            checkBoxEnableArchitecture = new CheckBox();
            checkBoxEnable3DGeneral = new CheckBox();
            checkBoxEnableElectric = new CheckBox();
            checkBoxEnableFireCompartment = new CheckBox();
            checkBoxEnableSteel = new CheckBox();
            checkBoxEnableSpace = new CheckBox();
            checkBoxEnableDuct = new CheckBox();
            checkBoxEnableDiffuser = new CheckBox();
            label2 = new Label();
            checkBoxEnableExternal = new CheckBox();
            typeOfWorkPanel = new Panel();
            cancelButton2 = new Button();
            addPropertyReferenceButton = new FlatButton();
            label3 = new Label();
            saveCSVFileButton = new FlatButton();
            typeOfWorksDataGridView = new ValleLia.Forms.Controls.DataGridView();
            ColumnBuildingFlowName = new DataGridViewTextBoxColumn();
            label6 = new Label();
            drawingPanel = new Panel();
            label5 = new Label();
            label4 = new Label();
            ((ISupportInitialize)drawingsDataGridView).BeginInit();
            entityPanel.SuspendLayout();
            groupBox1.SuspendLayout();
            typeOfWorkPanel.SuspendLayout();
            ((ISupportInitialize)typeOfWorksDataGridView).BeginInit();
            drawingPanel.SuspendLayout();
            SuspendLayout();
            //
            // drawingsDataGridView
            //
            resources.ApplyResources(drawingsDataGridView, "drawingsDataGridView");
            drawingsDataGridView.AllowUserToAddRows = false;
            drawingsDataGridView.AllowUserToDeleteRows = false;
            drawingsDataGridView.AllowUserToResizeRows = false;
            drawingsDataGridView.BackgroundColor = SystemColors.Window;
            drawingsDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            drawingsDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                ColumnCheck,
                ColumnDrawingName,
                ColumnBaseFloorOrViewport,
                ColumnNone});
            drawingsDataGridView.DisplayDisabled = false;
            drawingsDataGridView.Name = "drawingsDataGridView";
            drawingsDataGridView.RowHeadersVisible = false;
            drawingsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            drawingsDataGridView.NotSelectColumnCellClick += new DataGridViewCellMouseEventHandler(DrawingsDataGridView_NotSelectColumnCellClick);
            drawingsDataGridView.SelectionChanged += new EventHandler(DrawingsDataGridView_SelectionChanged);
            //
            // ColumnCheck
            //
            resources.ApplyResources(ColumnCheck, "ColumnCheck");
            ColumnCheck.Name = "ColumnCheck";
            ColumnCheck.Resizable = DataGridViewTriState.True;
            //
            // ColumnDrawingName
            //
            resources.ApplyResources(ColumnDrawingName, "ColumnDrawingName");
            ColumnDrawingName.Name = "ColumnDrawingName";
            ColumnDrawingName.ReadOnly = true;
            ColumnDrawingName.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // ColumnBaseFloorOrViewport
            //
            resources.ApplyResources(ColumnBaseFloorOrViewport, "ColumnBaseFloorOrViewport");
            ColumnBaseFloorOrViewport.Name = "ColumnBaseFloorOrViewport";
            ColumnBaseFloorOrViewport.ReadOnly = true;
            ColumnBaseFloorOrViewport.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // ColumnNone
            //
            ColumnNone.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(ColumnNone, "ColumnNone");
            ColumnNone.Name = "ColumnNone";
            ColumnNone.ReadOnly = true;
            ColumnNone.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // buildingsValueBox
            //
            resources.ApplyResources(buildingsValueBox, "buildingsValueBox");
            buildingsValueBox.Name = "buildingsValueBox";
            buildingsValueBox.Style = ValueBoxStyle.DropDownList;
            buildingsValueBox.SelectedIndexChanged += new EventHandler(BuildingsValueBox_SelectedIndexChanged);
            //
            // okButton
            //
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            //
            // cancelButton
            //
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // checkAllButton
            //
            resources.ApplyResources(checkAllButton, "checkAllButton");
            checkAllButton.FlatStyle = false;
            checkAllButton.Name = "checkAllButton";
            checkAllButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            checkAllButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            checkAllButton.ButtonClick += new EventHandler(CheckAllButton_ButtonClick);
            //
            // uncheckAllButton
            //
            resources.ApplyResources(uncheckAllButton, "uncheckAllButton");
            uncheckAllButton.FlatStyle = false;
            uncheckAllButton.Name = "uncheckAllButton";
            uncheckAllButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            uncheckAllButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            uncheckAllButton.ButtonClick += new EventHandler(UncheckAllButton_ButtonClick);
            //
            // baseFloorOrViewportSettingButton
            //
            resources.ApplyResources(baseFloorOrViewportSettingButton, "baseFloorOrViewportSettingButton");
            baseFloorOrViewportSettingButton.FlatStyle = false;
            baseFloorOrViewportSettingButton.Name = "baseFloorOrViewportSettingButton";
            baseFloorOrViewportSettingButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            baseFloorOrViewportSettingButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            baseFloorOrViewportSettingButton.ButtonClick += new EventHandler(BaseFloorOrViewportSettingButton_ButtonClick);
            //
            // entityPanel
            //
            resources.ApplyResources(entityPanel, "entityPanel");
            entityPanel.Controls.Add(groupBox1);
            entityPanel.Controls.Add(label2);
            entityPanel.Controls.Add(checkBoxEnableExternal);
            entityPanel.Name = "entityPanel";
            //
            // groupBox1
            //
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(checkBoxEnablePipe);
            groupBox1.Controls.Add(checkBoxEnableMachine);
            groupBox1.Controls.Add(checkBoxEnableSleeve);
            groupBox1.Controls.Add(checkBoxEnableArchitecture);
            groupBox1.Controls.Add(checkBoxEnable3DGeneral);
            groupBox1.Controls.Add(checkBoxEnableElectric);
            groupBox1.Controls.Add(checkBoxEnableFireCompartment);
            groupBox1.Controls.Add(checkBoxEnableSteel);
            groupBox1.Controls.Add(checkBoxEnableSpace);
            groupBox1.Controls.Add(checkBoxEnableDuct);
            groupBox1.Controls.Add(checkBoxEnableDiffuser);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            //
            // checkBoxEnablePipe
            //
            resources.ApplyResources(checkBoxEnablePipe, "checkBoxEnablePipe");
            checkBoxEnablePipe.Checked = true;
            checkBoxEnablePipe.CheckState = CheckState.Checked;
            checkBoxEnablePipe.Name = "checkBoxEnablePipe";
            checkBoxEnablePipe.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableMachine
            //
            resources.ApplyResources(checkBoxEnableMachine, "checkBoxEnableMachine");
            checkBoxEnableMachine.Checked = true;
            checkBoxEnableMachine.CheckState = CheckState.Checked;
            checkBoxEnableMachine.Name = "checkBoxEnableMachine";
            checkBoxEnableMachine.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableSleeve
            //
            resources.ApplyResources(checkBoxEnableSleeve, "checkBoxEnableSleeve");
            checkBoxEnableSleeve.Checked = true;
            checkBoxEnableSleeve.CheckState = CheckState.Checked;
            checkBoxEnableSleeve.Name = "checkBoxEnableSleeve";
            checkBoxEnableSleeve.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableArchitecture
            //
            resources.ApplyResources(checkBoxEnableArchitecture, "checkBoxEnableArchitecture");
            checkBoxEnableArchitecture.Checked = true;
            checkBoxEnableArchitecture.CheckState = CheckState.Checked;
            checkBoxEnableArchitecture.Name = "checkBoxEnableArchitecture";
            checkBoxEnableArchitecture.UseVisualStyleBackColor = true;
            //
            // checkBoxEnable3DGeneral
            //
            resources.ApplyResources(checkBoxEnable3DGeneral, "checkBoxEnable3DGeneral");
            checkBoxEnable3DGeneral.Checked = true;
            checkBoxEnable3DGeneral.CheckState = CheckState.Checked;
            checkBoxEnable3DGeneral.Name = "checkBoxEnable3DGeneral";
            checkBoxEnable3DGeneral.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableElectric
            //
            resources.ApplyResources(checkBoxEnableElectric, "checkBoxEnableElectric");
            checkBoxEnableElectric.Checked = true;
            checkBoxEnableElectric.CheckState = CheckState.Checked;
            checkBoxEnableElectric.Name = "checkBoxEnableElectric";
            checkBoxEnableElectric.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableFireCompartment
            //
            resources.ApplyResources(checkBoxEnableFireCompartment, "checkBoxEnableFireCompartment");
            checkBoxEnableFireCompartment.Checked = true;
            checkBoxEnableFireCompartment.CheckState = CheckState.Checked;
            checkBoxEnableFireCompartment.Name = "checkBoxEnableFireCompartment";
            checkBoxEnableFireCompartment.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableSteel
            //
            resources.ApplyResources(checkBoxEnableSteel, "checkBoxEnableSteel");
            checkBoxEnableSteel.Checked = true;
            checkBoxEnableSteel.CheckState = CheckState.Checked;
            checkBoxEnableSteel.Name = "checkBoxEnableSteel";
            checkBoxEnableSteel.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableSpace
            //
            resources.ApplyResources(checkBoxEnableSpace, "checkBoxEnableSpace");
            checkBoxEnableSpace.Name = "checkBoxEnableSpace";
            checkBoxEnableSpace.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableDuct
            //
            resources.ApplyResources(checkBoxEnableDuct, "checkBoxEnableDuct");
            checkBoxEnableDuct.Checked = true;
            checkBoxEnableDuct.CheckState = CheckState.Checked;
            checkBoxEnableDuct.Name = "checkBoxEnableDuct";
            checkBoxEnableDuct.UseVisualStyleBackColor = true;
            //
            // checkBoxEnableDiffuser
            //
            resources.ApplyResources(checkBoxEnableDiffuser, "checkBoxEnableDiffuser");
            checkBoxEnableDiffuser.Checked = true;
            checkBoxEnableDiffuser.CheckState = CheckState.Checked;
            checkBoxEnableDiffuser.Name = "checkBoxEnableDiffuser";
            checkBoxEnableDiffuser.UseVisualStyleBackColor = true;
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // checkBoxEnableExternal
            //
            resources.ApplyResources(checkBoxEnableExternal, "checkBoxEnableExternal");
            checkBoxEnableExternal.Checked = true;
            checkBoxEnableExternal.CheckState = CheckState.Checked;
            checkBoxEnableExternal.Name = "checkBoxEnableExternal";
            checkBoxEnableExternal.UseVisualStyleBackColor = true;
            //
            // typeOfWorkPanel
            //
            resources.ApplyResources(typeOfWorkPanel, "typeOfWorkPanel");
            typeOfWorkPanel.Controls.Add(cancelButton2);
            typeOfWorkPanel.Controls.Add(addPropertyReferenceButton);
            typeOfWorkPanel.Controls.Add(label3);
            typeOfWorkPanel.Controls.Add(saveCSVFileButton);
            typeOfWorkPanel.Controls.Add(typeOfWorksDataGridView);
            typeOfWorkPanel.Controls.Add(label6);
            typeOfWorkPanel.Name = "typeOfWorkPanel";
            //
            // cancelButton2
            //
            resources.ApplyResources(cancelButton2, "cancelButton2");
            cancelButton2.DialogResult = DialogResult.Cancel;
            cancelButton2.Name = "cancelButton2";
            cancelButton2.UseVisualStyleBackColor = true;
            //
            // addPropertyReferenceButton
            //
            resources.ApplyResources(addPropertyReferenceButton, "addPropertyReferenceButton");
            addPropertyReferenceButton.FlatStyle = false;
            addPropertyReferenceButton.Name = "addPropertyReferenceButton";
            addPropertyReferenceButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            addPropertyReferenceButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            addPropertyReferenceButton.ButtonClick += new EventHandler(AddPropertyReferenceButton_ButtonClick);
            //
            // label3
            //
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            //
            // saveCSVFileButton
            //
            resources.ApplyResources(saveCSVFileButton, "saveCSVFileButton");
            saveCSVFileButton.FlatStyle = false;
            saveCSVFileButton.Name = "saveCSVFileButton";
            saveCSVFileButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            saveCSVFileButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            saveCSVFileButton.ButtonClick += new EventHandler(SaveCsvFileButtonButtonClick);
            //
            // typeOfWorksDataGridView
            //
            resources.ApplyResources(typeOfWorksDataGridView, "typeOfWorksDataGridView");
            typeOfWorksDataGridView.AllowUserToAddRows = false;
            typeOfWorksDataGridView.AllowUserToDeleteRows = false;
            typeOfWorksDataGridView.AllowUserToResizeRows = false;
            typeOfWorksDataGridView.BackgroundColor = SystemColors.Window;
            typeOfWorksDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            typeOfWorksDataGridView.ColumnHeadersVisible = false;
            typeOfWorksDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                ColumnBuildingFlowName});
            typeOfWorksDataGridView.DisplayDisabled = false;
            typeOfWorksDataGridView.MultiSelect = false;
            typeOfWorksDataGridView.Name = "typeOfWorksDataGridView";
            typeOfWorksDataGridView.RowHeadersVisible = false;
            typeOfWorksDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            //
            // ColumnBuildingFlowName
            //
            ColumnBuildingFlowName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(ColumnBuildingFlowName, "ColumnBuildingFlowName");
            ColumnBuildingFlowName.Name = "ColumnBuildingFlowName";
            ColumnBuildingFlowName.ReadOnly = true;
            //
            // label6
            //
            resources.ApplyResources(label6, "label6");
            label6.BorderStyle = BorderStyle.FixedSingle;
            label6.Name = "label6";
            //
            // drawingPanel
            //
            resources.ApplyResources(drawingPanel, "drawingPanel");
            drawingPanel.Controls.Add(baseFloorOrViewportSettingButton);
            drawingPanel.Controls.Add(label1);
            drawingPanel.Controls.Add(checkAllButton);
            drawingPanel.Controls.Add(uncheckAllButton);
            drawingPanel.Controls.Add(drawingsDataGridView);
            drawingPanel.Controls.Add(label5);
            drawingPanel.Name = "drawingPanel";
            //
            // label5
            //
            resources.ApplyResources(label5, "label5");
            label5.BorderStyle = BorderStyle.FixedSingle;
            label5.Name = "label5";
            //
            // label4
            //
            resources.ApplyResources(label4, "label4");
            label4.BorderStyle = BorderStyle.FixedSingle;
            label4.Name = "label4";
            //
            // BimXdDrawingInfoDialog
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(buildingsValueBox);
            Controls.Add(typeOfWorkPanel);
            Controls.Add(drawingPanel);
            Controls.Add(entityPanel);
            Controls.Add(cancelButton);
            Controls.Add(label4);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BimXdDrawingInfoDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(BimXdDrawingInfoDialog_FormClosing);
            FormClosed += new FormClosedEventHandler(BimXdDrawingInfoDialog_FormClosed);
            Load += new EventHandler(BimXdDrawingInfoDialog_Load);
            Shown += new EventHandler(BimXdDrawingInfoDialog_Shown);
            ((ISupportInitialize)drawingsDataGridView).EndInit();
            entityPanel.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            typeOfWorkPanel.ResumeLayout(false);
            ((ISupportInitialize)typeOfWorksDataGridView).EndInit();
            drawingPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Setting this also sets the window caption for the mode; the layout itself is decided
        /// only when Load runs.
        /// </summary>
        public ExecutionType BimXdExecutionType
        {
            get { return executionType;}
            set
            {
                executionType = value;

                if (value == ExecutionType.UploadIFC)
                {
                    Text = "";
                }
                else if (value == ExecutionType.DownloadCSV)
                {
                    Text = "";
                }
            }
        }
        /// <summary>
        /// Passes straight through to the building combo's value text, which UpdateParameters also
        /// saves as the last selected building.
        /// </summary>
        public string BuildingName
        {
            get { return buildingsValueBox.Value; }
            set { buildingsValueBox.Value = value; }
        }

        public BimXdClient BimXdClient
        {
            get { return bimXdClient; }
            set{  bimXdClient = value;}
        }

        /// <summary>
        /// Maps the combo index to the building array and returns an empty string when the index is
        /// outside it, for example -1 when nothing is selected. It reads bimXdBuildings, which is
        /// assigned only in Shown.
        /// </summary>
        public string SelectedBuildingCode
        {
            get
            {
                int index = buildingsValueBox.SelectedIndex;
                if (index >= 0 && index < bimXdBuildings.Length)
                {
                    return bimXdBuildings[index].Code;
                }
                return "";
            }
        }

        /// <summary>
        /// The flow grid disallows multi-select, so only the first selected row matters. The result
        /// is 0 when no row is selected, the index is out of range, or the row's Tag is not a
        /// BimXdBuildingFlow.
        /// </summary>
        public int SelectedBuildingFlowId
        {
            get
            {
                if (typeOfWorksDataGridView.SelectedRows.Count == 0)
                {
                    return 0;
                }
                int index = typeOfWorksDataGridView.SelectedRows[0].Index;
                if (index >= 0 && index < typeOfWorksDataGridView.RowCount)
                {
                    BimXdClient.BimXdBuildingFlow buildingFlowId = typeOfWorksDataGridView.Rows[index].Tag as BimXdClient.BimXdBuildingFlow;
                    if (buildingFlowId == null)
                    {
                        return 0;
                    }
                    return buildingFlowId.ID;
                }
                return 0;
            }
        }

        /// <summary>
        /// Follows the same lookup as SelectedBuildingFlowId but returns the flow name, or an empty
        /// string when there is none. The CSV save dialog builds its default file name from this
        /// value.
        /// </summary>
        public string SelectedBuildingFlowName
        {
            get
            {
                if (typeOfWorksDataGridView.SelectedRows.Count == 0)
                {
                    return "";
                }
                int index = typeOfWorksDataGridView.SelectedRows[0].Index;
                if (index >= 0 && index < typeOfWorksDataGridView.RowCount)
                {
                    BimXdClient.BimXdBuildingFlow buildingFlow = typeOfWorksDataGridView.Rows[index].Tag as BimXdClient.BimXdBuildingFlow;
                    if (buildingFlow == null)
                    {
                        return "";
                    }
                    return buildingFlow.Name;
                }
                return "";
            }
        }

        public string SaveDir
        {
            get { return saveDir;}
            set { saveDir = value;}
        }

        /// <summary>
        /// Set only when the CSV save dialog returns OK; otherwise it stays null.
        /// </summary>
        public string SaveFileName
        {
            get { return saveFileName;}
        }

        /// <summary>
        /// This and the following Enable* properties read the live checkbox state, so after the
        /// dialog closes they return whatever the user left checked.
        /// </summary>
        public bool EnablePipe
        {
            get { return checkBoxEnablePipe.Checked; }
        }

        public bool EnableDuct
        {
            get { return checkBoxEnableDuct.Checked; }
        }

        public bool EnableDiffuser
        {
            get { return checkBoxEnableDiffuser.Checked; }
        }

        public bool EnableElectric
        {
            get { return checkBoxEnableElectric.Checked; }
        }

        public bool EnableMachine
        {
            get { return checkBoxEnableMachine.Checked; }
        }

        public bool EnableArchitecture
        {
            get { return checkBoxEnableArchitecture.Checked; }
        }

        public bool EnableSleeve
        {
            get { return checkBoxEnableSleeve.Checked; }
        }

        public bool EnableSteel
        {
            get { return checkBoxEnableSteel.Checked; }
        }

        public bool Enable3DGeneral
        {
            get { return checkBoxEnable3DGeneral.Checked; }
        }

        public bool EnableSpace
        {
            get { return checkBoxEnableSpace.Checked; }
        }

        public bool EnableFireCompartment
        {
            get { return checkBoxEnableFireCompartment.Checked; }
        }

        public bool EnableExternal
        {
            get { return checkBoxEnableExternal.Checked; }
        }

        /// <summary>
        /// Restores the column widths through Parameters, falling back to the current widths, and
        /// restores the category check states from settings. The defaults match the designer: Space
        /// unchecked, all others checked. Nothing in this class calls it, so the owner must call it
        /// before showing the dialog for the saved state to appear.
        /// </summary>
        public void AcquireParameters()   //********** Ver 20200911  ****************
        {
            ColumnCheck.Width = Parameters.GetDots("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.Check", ColumnCheck.Width, false);
            ColumnDrawingName.Width = Parameters.GetDots("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.DrawingName", ColumnDrawingName.Width, false);
            ColumnBaseFloorOrViewport.Width = Parameters.GetDots("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.BaseFloorOrViewport", ColumnBaseFloorOrViewport.Width, false);
            checkBoxEnablePipe.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnablePipe.Checked", true);//true;
            checkBoxEnableDuct.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableDuct.Checked", true);//true;
            checkBoxEnableDiffuser.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableDiffuser.Checked", true);//true;
            checkBoxEnableElectric.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableElectric.Checked", true);//true;
            checkBoxEnableMachine.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableMachine.Checked", true);//true;
            checkBoxEnableArchitecture.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableArchitecture.Checked", true);//true;
            checkBoxEnableSleeve.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSleeve.Checked", true);//true;
            checkBoxEnableSteel.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSteel.Checked", true);//true;
            checkBoxEnable3DGeneral.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.Enable3DGeneral.Checked", true);//true;
            checkBoxEnableSpace.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableSpace.Checked", false);//false;
            checkBoxEnableFireCompartment.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableFireCompartment.Checked", true);//true;
            checkBoxEnableExternal.Checked = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.EnableExternal.Checked", true);//true;
        }

        /// <summary>
        /// Writes back the column widths, the last selected building name, the per-drawing state
        /// and the category checks. Per-drawing keys combine the common prefix, the drawing ID and
        /// a suffix. For example, drawing "D1" set to two floors stores D1.Checked,
        /// D1.IsSelectFloor=true, D1.BaseFloorCount=2, D1.BaseFloor.0 and D1.BaseFloor.1.
        /// </summary>
        public void UpdateParameters()   //********** Ver 20200911  ****************
        {
            Parameters.SetDots("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.Check", ColumnCheck.Width);
            Parameters.SetDots("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.DrawingName", ColumnDrawingName.Width);
            Parameters.SetDots("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.ColW.BaseFloorOrViewport", ColumnBaseFloorOrViewport.Width);


            settings.set_String("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.lastSelectedBuilding", buildingsValueBox.Value);
            // Row i belongs to drawings[i] because SetDrawingsDataGridView adds one row per
            // drawing in array order.
            var drawings = drawingsDataGridView.Tag as BimXdClient.BimXdDrawing[];

            if (drawings != null)
            {
                foreach (DataGridViewRow row in drawingsDataGridView.Rows)
                {
                    var check = row.Cells[BimXdDrawingInfoDialog.ColumnCheckIndex] as DataGridViewCheckBoxCell;
                    if (check == null)
                    {
                        continue;
                    }

                    var isChecked = ((bool)check.Value == true ? (byte)1 : (byte)0);
                    var key = @"Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog." + drawings[row.Index].ID + @".Checked";
                    settings.set_Boolean(key, isChecked != 0);

                    // A row with no Tag was never configured and has no saved key, so the keys
                    // already stored for that drawing's floors or viewport are left as they are.
                    var setting = row.Tag as BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
                    if (setting != null)
                    {
                        var keyIsSelectFloor = @"Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog." + drawings[row.Index].ID + @".IsSelectFloor";
                        settings.set_Boolean(keyIsSelectFloor, setting.IsSelectFloor);

                        // Only the branch chosen by IsSelectFloor is written. Keys from the other
                        // branch are left in place, but SetDrawingsDataGridView reads only the
                        // branch that IsSelectFloor selects.
                        if (setting.IsSelectFloor)
                        {
                            var floors = setting.SelectedFloor;

                            var keySelectFloorCount = @"Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog." + drawings[row.Index].ID + @".BaseFloorCount";
                            settings.set_Int32(keySelectFloorCount, floors.Count);

                            // If fewer floors are saved than before, the higher BaseFloor.i keys
                            // stay in storage. They are ignored because reloading stops at
                            // BaseFloorCount.
                            for (int i = 0; i < setting.SelectedFloor.Count; i++)
                            {
                                var key2 = @"Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog." + drawings[row.Index].ID + @".BaseFloor." + i.ToString();
                                settings.set_String(key2, setting.SelectedFloor[i].Name);
                            }
                        }
                        else
                        {
                            var keyViewportId = @"Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog." + drawings[row.Index].ID + @".ViewportID";
                            settings.set_UInt32(keyViewportId, setting.SelectedViewportID);
                        }
                    }
                }
            }

            // Saves the category checkboxes under the same keys that AcquireParameters reads.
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

        }
        /// <summary>
        /// Returns true only when the OAuth2 login dialog reports OK. An OAuth2Exception or any
        /// other exception is shown as an error box and turned into false instead of propagating.
        /// </summary>
        public static bool BimXdClientLogin(BimXdClient bimXdClient, bool isDocumentOpen)
        {
            try
            {
                return OAuth2Dialog.ShowDialogIfNeedLogin(bimXdClient, false, true) == DialogResult.OK;
            }
            catch  (OAuth2Exception e) {
                fenrenexApp.MessageBox.ShowError("\n［OAuth2Exception］\n　Error：" + e.Error + "\n　Description：" + e.Description);
            }
            catch (Exception e)
            {
                fenrenexApp.MessageBox.ShowError("\n［Exception］\n　Message：" + e.Message);
            }
            return false;
        }


        /// <summary>
        /// One entry per drawing to upload. FloorNameList is filled when IsSelectFloor is true;
        /// otherwise ViewportID holds the chosen viewport. FileID is the BIMXD drawing ID.
        /// </summary>
        public class UploadFileData
        {
            public string FilePath;
            public bool IsSelectFloor;
            public List<string> FloorNameList;
            public uint ViewportID;
            public string FileID;

            /// <summary>
            /// Creates the floor list up front so callers can add to it or loop over it without a
            /// null check.
            /// </summary>
            public UploadFileData()
            {
                FloorNameList = new List<string>();
            }
        }


        /// <summary>
        /// Builds one UploadFileData for each row that is checked and has a base floor or viewport
        /// setting; unchecked rows and rows without a setting are skipped. The file path is saveDir
        /// joined with the setting's display name without heights, passed through
        /// StringConvert.ConvertFileName, plus ".ifc". For example, floors 1F and 2F give the name
        /// "1F、2F" before conversion.
        /// </summary>
        public List<UploadFileData> GetUploadFileData()
        {
            var result = new List<UploadFileData>();

            // 20210410
            var drawings = drawingsDataGridView.Tag as BimXdClient.BimXdDrawing[];
            // The grid's Tag is assigned only when a building returned at least one drawing;
            // before that, the result is an empty list.
            if (drawings == null)
            {
                return result;
            }

            foreach (DataGridViewRow row in drawingsDataGridView.Rows)
            {
                DataGridViewCheckBoxCell cell = row.Cells[BimXdDrawingInfoDialog.ColumnCheckIndex] as DataGridViewCheckBoxCell;
                // A check cell that is not a checkbox cell does not filter the row, so that row is
                // treated as checked.
                if (cell != null)
                {
                    if ((bool)cell.Value != true)
                    {
                        continue;
                    }
                }


                var setting = row.Tag as BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
                if (setting == null)
                {
                    continue;
                }

                UploadFileData data = new UploadFileData();
                data.IsSelectFloor = setting.IsSelectFloor;

                if (setting.IsSelectFloor)
                {
                    foreach (var f in setting.SelectedFloor)
                    {
                        data.FloorNameList.Add(f.Name);
                    }
                }
                else
                {
                    data.ViewportID = setting.SelectedViewportID;
                }

                data.FilePath = Path.Combine(saveDir, GetFileName(setting) + ".ifc");
                // 20210410
                data.FileID = drawings[row.Index].ID;

                result.Add(data);
            }


            return result;
        }

        /// <summary>
        /// 棟情報を取得する
        /// </summary>
        private BimXdClient.BimXdBuilding[] GetBuildings()
        {
            BimXdClient.BimXdBuilding[] bimxdBuildings = new BimXdClient.BimXdBuilding[0];
            try
            {
                bimxdBuildings = bimXdClient.GetBuildings();
            }
            catch (BimXdException e)
            {
                fenrenexApp.MessageBox.ShowError("\n［BimXdException］\n　ErrorCode：" + e.Code + "\n　Description：" + e.Description);
            }
            catch  (HttpRequestException)  { 
                fenrenexApp.MessageBox.ShowError(""); 
            }
            catch (Exception e)
            {
                fenrenexApp.MessageBox.ShowError("\n［Exception］\n　Message：" + e.Message);
            }
            return bimxdBuildings;
        }

        /// <summary>
        /// 棟の情報を棟のコンボボックスに設定する
        /// </summary>
        private void SetBuildingsValueBox()
        {
            buildingsValueBox.Clear();

            if (bimXdBuildings.Length == 0)
            {
                buildingsValueBox.Visible = false;
                label4.Visible            = true;
            }
            else
            {
                buildingsValueBox.Visible = true;
                label4.Visible            = false;

                foreach (var building in bimXdBuildings)
                {
                    buildingsValueBox.Items.Add(building.Name);
                }

                //設定の最終選択結果を取得
                var prevSelect = settings.GetString("Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog.lastSelectedBuilding", "");

                //一致するインデックスを検索
                var prevIndex = buildingsValueBox.Items.IndexOf(prevSelect);

                //未一致なら初期インデックスを0とする
                int initialIndex = (prevIndex == -1) ? 0 : prevIndex;

                //初期インデックスをセットする
                buildingsValueBox.SelectedIndex = initialIndex;
            }
        }

        /// <summary>
        /// 図面情報を取得する
        /// </summary>
        /// <param name="buildingCode">棟コード</param>
        private BimXdClient.BimXdDrawing[] GetDrawings(string buildingCode)
        {
            BimXdClient.BimXdDrawing[] drawings = new BimXdClient.BimXdDrawing[0];
            try
            {
                drawings = bimXdClient.GetDrawings(buildingCode);
            }
            catch (BimXdException e)
            {
                fenrenexApp.MessageBox.ShowError("\n［BimXdException］\n　ErrorCode：" + e.Code + "\n　Description：" + e.Description);
            }
            catch  (HttpRequestException)  { 
                fenrenexApp.MessageBox.ShowError(""); 
            }
            catch (Exception e)
            {
                fenrenexApp.MessageBox.ShowError("\n［Exception］\n　Message：" + e.Message);
            }
            return drawings;
        }
        
        /// <summary>
        /// 工事情報を取得する
        /// </summary>
        /// <param name="buildingCode">棟コード</param>
        private BimXdClient.BimXdBuildingFlow[] GetBuildingFlows(string buildingCode)
        {
            try
            {
                return bimXdClient.GetBuildingFlows(buildingCode);
            }
            catch (BimXdException e)
            {
                fenrenexApp.MessageBox.ShowError("\n［BimXdException］\n　ErrorCode：" + e.Code + "\n　Description：" + e.Description);
            }
            catch  (HttpRequestException)  { 
                fenrenexApp.MessageBox.ShowError(""); 
            }
            catch (Exception e)
            {
                fenrenexApp.MessageBox.ShowError("\n［Exception］\n　Message：" + e.Message);
            }
            return new BimXdClient.BimXdBuildingFlow[0];
            
        }

        /// <summary>
        /// 図面の情報を図面一覧のDataGridViewに設定する
        /// </summary>
        private void SetDrawingsDataGridView()
        {
            drawingsDataGridView.Rows.Clear();
            typeOfWorksDataGridView.Rows.Clear();

            if (bimXdBuildings.Length == 0)
            {
                return;
            }
            
            // Uses the combo index directly. SetBuildingsValueBox guarantees a valid index
            // whenever at least one building exists.
            var buildingCode = bimXdBuildings[buildingsValueBox.SelectedIndex].Code;
            var drawings = GetDrawings(buildingCode);
           
            if (drawings.Length == 0)
            {
                SetControlVisibleAndEnableOnDrawingPanel(false);
            }
            else
            {
                SetControlVisibleAndEnableOnDrawingPanel(true);

                for (int i = 0; i < drawings.Length; i++)
                {
                    var key = @"Cmd.IFCdirect.BimXdExport.BimXdDrawingInfoDialog." + drawings[i].ID;
                    var index = drawingsDataGridView.Rows.Add();
                    drawingsDataGridView[BimXdDrawingInfoDialog.ColumnCheckIndex,index].Value          = settings.GetBoolean(key + @".Checked", true);
                    drawingsDataGridView[BimXdDrawingInfoDialog.ColumnDrawingNameIndex,index].Value    = drawings[i].Title;

                    // Floor names that floorHeightSetting no longer recognizes are dropped
                    // silently. A saved floor list can therefore reload shorter or even empty,
                    // while IsSelectFloor stays true.
                    if (settings.ContainsKey(key + @".IsSelectFloor") == true)
                    {
                        var setting = new BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting();

                        var isSelectfloor = (byte)(settings.GetBoolean(key + @".IsSelectFloor", true) == true ? 1 : 0);
                        setting.IsSelectFloor = (isSelectfloor != 0);

                        if (isSelectfloor != 0)
                        {
                            var floorCount = settings.GetInt32(key + @".BaseFloorCount", 0);
                            for (int index2 = 0; index2 < floorCount; index2++)
                            {
                                var defaultValue = "";
                                var name = settings.GetString(key + @".BaseFloor." + index2.ToString(), defaultValue);
                                if (string.IsNullOrEmpty(name) == false)
                                {
                                    var foundFloor = floorHeightSetting.GetFloorData(name);
                                    if (foundFloor != null)
                                    {
                                        setting.SelectedFloor.Add(foundFloor);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Falls back to viewport ID 0 when no ID was saved. GetDisplayName
                            // then shows an empty string unless a viewport with ID 0 exists in the
                            // layouts.
                            setting.SelectedViewportID = settings.GetUInt32(key + @".ViewportID", 0);
                        }


                        drawingsDataGridView[ColumnBaseFloorOrViewportIndex,index].Value = GetDisplayName(setting);
                        drawingsDataGridView.Rows[index].Tag = setting;
                    }
                }

                drawingsDataGridView.Tag = drawings;
            }
            // Rows.Add can leave a row selected; clearing the selection means no row is selected
            // at first, so SelectionChanged keeps the setting button disabled.
            drawingsDataGridView.ClearSelection();

            // Building flows are needed only outside upload mode, so only then is the second
            // service call made.
            if (executionType != BimXdDrawingInfoDialog.ExecutionType.UploadIFC)
            {
            
                var buildingFlows = GetBuildingFlows(buildingCode);

                if (buildingFlows.Length == 0)
                {
                    SetControlVisibleAndEnableOnTypeOfWorkPanel(false);
                }
                else
                {
                    SetControlVisibleAndEnableOnTypeOfWorkPanel(true);
                    for (int i = 0; i < buildingFlows.Length; i++)
                    {
                        var index = typeOfWorksDataGridView.Rows.Add();
                        var buildingFlow = buildingFlows[i];
                        typeOfWorksDataGridView[0,index].Value      = buildingFlow.Name;
                        typeOfWorksDataGridView.Rows[index].Tag = buildingFlow;
                    }
                    // Selecting the first flow gives SelectedBuildingFlowId and
                    // SelectedBuildingFlowName a value even if the user never clicks the grid.
                    typeOfWorksDataGridView.Rows[0].Selected = true;
                }
            }
        }

        /// <summary>
        /// 図面一覧のDataGridViewのチェック列のチェック状態をすべて変更する
        /// </summary>
        /// <param name="checked">trueの場合チェックする。falseの場合すべて解除する。</param>
        private void SetDrawingDataGridViewColumnCheck(bool @checked)
        {
            foreach (DataGridViewRow row in drawingsDataGridView.Rows)
            {
                DataGridViewCheckBoxCell cell = row.Cells[BimXdDrawingInfoDialog.ColumnCheckIndex] as DataGridViewCheckBoxCell;
                if (cell != null && cell.ReadOnly == false)
                {
                    cell.Value = @checked;
                }
                row.Selected = @checked;
            }
        }

        /// <summary>
        /// 右下の図面設定のパネル内の制御の表示・非表示と有効・無効を設定する
        /// </summary>
        /// <param name="value">trueを設定する場合は表示状態と有効状態とする。falseを設定する場合は非表示状態と無効状態とする。</param>
        private void SetControlVisibleAndEnableOnDrawingPanel(bool value)
        {
            drawingsDataGridView.Visible = value;
            var labelVisibled = (byte)(value == false ? 1 : 0);
            label5.Visible = (labelVisibled != 0);

            checkAllButton.Enabled = value;
            uncheckAllButton.Enabled = value;
            baseFloorOrViewportSettingButton.Enabled = value;
        }

        /// <summary>
        /// 右下の工事種別のパネル内の制御の表示・非表示と有効・無効を設定する
        /// </summary>
        /// <param name="value">trueを設定する場合は表示状態と有効状態とする。falseを設定する場合は非表示状態と無効状態とする。</param>
        private void SetControlVisibleAndEnableOnTypeOfWorkPanel(bool value)
        {
            typeOfWorksDataGridView.Visible = value;
            var labelVisibled = (byte)(value == false ? 1 : 0);
            label6.Visible = (labelVisibled != 0);

            addPropertyReferenceButton.Enabled = value;
            saveCSVFileButton.Enabled          = value;
        }

        /// <summary>
        /// 下段の表示用文字列を取得する。
        /// </summary>
        /// <param name="setting">下段を保持するBaseFloorOrViewportSettingインスタンス</param>
        /// <param name="includeFloorHeight">床高さを含む場合はtrue。含まない場合はfalse。</param>
        /// <returns>下段の表示用文字列</returns>
        private string GetDisplayName(BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting, bool includeFloorHeight)
        {
            var result = "";
            if (setting.IsSelectFloor == true)
            {
                foreach (var f in setting.SelectedFloor)
                {
                    if (string.IsNullOrEmpty(result) == false)
                    {
                        result += "、";
                    }
                    var viewportHeight = includeFloorHeight ? " (" + f.Height + ")" : "";
                    result += f.Name + viewportHeight;
                }
            }
            else
            {
                foreach (var layout in layouts)
                {
                    foreach (var viewport in layout.Viewports)
                    {
                        if (viewport.ID == setting.SelectedViewportID)
                        {
                            result = viewport.Name + "(" + layout.Name + "-" + layout.TabGroupText + ")";
                            break;
                        }
                    }
                    // The viewport text always contains "(", so it is never empty. This check
                    // therefore stops the outer loop exactly when the inner loop has found a
                    // match.
                    if (string.IsNullOrEmpty(result) == false)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 下段の表示用文字列を取得する。
        /// </summary>
        /// <param name="setting">下段を保持するBaseFloorOrViewportSettingインスタンス</param>
        /// <returns>下段の表示用文字列</returns>
        private string GetDisplayName(BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting)
        {
            return GetDisplayName(setting, true);
        }

        /// <summary>
        /// Leaves the heights out of the name and then runs it through
        /// StringConvert.ConvertFileName, so identical floor or viewport choices give identical IFC
        /// file names.
        /// </summary>
        private string GetFileName(BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting setting)
        {
            return StringConvert.ConvertFileName(GetDisplayName(setting,false));
        }

        #region イベント
        /// <summary>
        /// Arranges the form for the mode and shrinks it by the height of whatever is hidden.
        /// Anchors without Top move panels while the height changes, so the panel locations are
        /// saved first and restored or reassigned afterwards. Finally the full four-side anchors
        /// are set on the visible main panel.
        /// </summary>
        private void BimXdDrawingInfoDialog_Load(object sender, EventArgs e)
        {
            drawingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            entityPanel.Anchor = AnchorStyles.Left;
            typeOfWorkPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            var drawingPanelLocation = drawingPanel.Location;
            var entityPanelLocation = entityPanel.Location;

            var height = 0;
            if (executionType == ExecutionType.UploadIFC)
            {
                height = typeOfWorkPanel.Size.Height;

                typeOfWorkPanel.Visible = false;
            }
            else
            {
                // The terms telescope to okButton.Bottom - drawingPanel.Top -
                // typeOfWorkPanel.Height. For example, with the drawing panel at Y=10, OK at Y=490
                // with height 25, and the flow panel 150 tall, the form shrinks by 355. The flow
                // panel then takes the drawing panel's place.
                height = drawingPanel.Size.Height + entityPanel.Size.Height
                       + (entityPanel.Location.Y - drawingPanel.Location.Y - drawingPanel.Size.Height)
                       + (typeOfWorkPanel.Location.Y - entityPanel.Location.Y - entityPanel.Size.Height)
                       + (okButton.Location.Y - typeOfWorkPanel.Location.Y - typeOfWorkPanel.Size.Height)
                       + okButton.Size.Height;

                entityPanel.Visible             = false;

                drawingPanel.Visible            = false;
                checkAllButton.Visible          = false;
                uncheckAllButton.Visible        = false;
                baseFloorOrViewportSettingButton.Visible = false;

                okButton.Visible                = false;
                cancelButton.Visible            = false;

                // The usual cancel button is hidden in this mode, so Esc is routed to the cancel
                // button inside the flow panel.
                CancelButton = cancelButton2;
            }

            MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - height);
            Height = Height - height;

            if (executionType == ExecutionType.UploadIFC)
            {
                drawingPanel.Location = drawingPanelLocation;
                drawingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                
                entityPanel.Location  = entityPanelLocation;
                entityPanel.Anchor    = AnchorStyles.Bottom | AnchorStyles.Left;
            }
            else
            {
                typeOfWorkPanel.Location = drawingPanelLocation;
                typeOfWorkPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
            if (executionType != ExecutionType.UploadIFC)
            {
                // The drawing grid is hidden in this mode, but its check column is also hidden so
                // a check state cannot show.
                drawingsDataGridView.Columns[BimXdDrawingInfoDialog.ColumnCheckIndex].Visible = false;
            }

            // Each mode stores its own window size. FormClosed uses the same key, so each mode
            // reopens at the size it was last closed with.
            var mode = (executionType == ExecutionType.UploadIFC) ? "BimXdExport" : "BimXdImport";
            Parameters.GetWindowSize("Cmd.IFCdirect." + mode + ".BimXdDrawingInfoDialog.DialogSize", this); //********** Ver 20200911  ****************
        }

        /// <summary>
        /// 表示完了
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">(未使用)</param>
        private void BimXdDrawingInfoDialog_Shown(object sender, EventArgs e)
        {
            bimXdBuildings = GetBuildings();
            SetBuildingsValueBox();
        }

        /// <summary>
        /// 選択された棟が変更された
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">(未使用)</param>
        private void BuildingsValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetDrawingsDataGridView();
        }
        /// <summary>
        /// 図面一覧のDataGridView(drawingsDataGridView)のセルがクリックされたときの処理
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">イベント引数</param>
        private void DrawingsDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.Button == MouseButtons.Left)
            {
                if (drawingsDataGridView.Rows[e.RowIndex].Selected)
                {
                    var selectedRows = drawingsDataGridView.SelectedRows;
                    bool isAllChecked = false;
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        if ( isAllChecked== false)
                        {
                            var cell = row.Cells[ColumnCheckIndex] as DataGridViewCheckBoxCell;
                            if (cell != null && cell.ReadOnly == false && (bool)cell.Value == false)
                            {
                                isAllChecked = true;
                                break;
                            }
                        }
                    }
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        var cell = row.Cells[ColumnCheckIndex] as DataGridViewCheckBoxCell;
                        if (cell != null && cell.ReadOnly == false)
                        {
                            cell.Value = isAllChecked;
                        }
                    }
                }
                else
                {
                    var cell = drawingsDataGridView.Rows[e.RowIndex].Cells[ColumnCheckIndex] as DataGridViewCheckBoxCell;
                    if (cell != null && cell.ReadOnly == false)
                    {
                        var toggle = ((bool)cell.Value == true ? 1 : 0);
                        cell.Value = ((byte)toggle == 0);
                    }
                }

                drawingsDataGridView.RefreshEdit();

            }
        }

        /// <summary>
        /// 図面一覧のDataGridView(drawingsDataGridView)の選択セルが変更された
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">(未使用)</param>
        private void DrawingsDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (executionType != ExecutionType.UploadIFC)
            {
                drawingsDataGridView.ClearSelection();
            }

            var buildingFlows = drawingsDataGridView.SelectedRows.Count;
            baseFloorOrViewportSettingButton.Enabled =    (buildingFlows == 1) ;
        }

        /// <summary>
        /// 図面一覧のDataGridViewチェック列のチェックを全て設定ボタンが押された
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">イベント引数</param>
        private void CheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            SetDrawingDataGridViewColumnCheck(true);
        }

        /// <summary>
        /// 図面一覧のDataGridViewチェック列のチェックを全て解除ボタンが押された
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">イベント引数</param>
        private void UncheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            SetDrawingDataGridViewColumnCheck(false);
        }

        /// <summary>
        /// 下段の設定が押された
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">イベント引数</param>
        private void BaseFloorOrViewportSettingButton_ButtonClick(object sender, EventArgs e)
        {
            if (drawingsDataGridView.SelectedRows.Count != 1)
            {
                return;
            }

            var args = new BimXdBaseFloorSettingDialog.DialogConstructArgs
            {
                FloorHeightSetting = floorHeightSetting,
                Layouts            = layouts,
                IsSelectFloor      = settings.GetBoolean("Cmd.IFCdirect.BimXdExport.BimXdBaseFloorSettingDialog.BaseFloorRadioButton.Checked", true) // 最終選択を復元
            };

            var row = drawingsDataGridView.SelectedRows[0] as DataGridViewRow;
            var setting = row.Tag as BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
            if (setting != null)
            {
                if (setting.IsSelectFloor == true)
                {
                    foreach (var f in setting.SelectedFloor)
                    {
                        args.SelectedRowsFloorNames.Add(f.Name);
                    }
                }
                else
                {
                    args.SelectedViewportID = setting.SelectedViewportID;
                }
                args.IsSelectFloor = setting.IsSelectFloor;
            }

            var dialog = new BimXdBaseFloorSettingDialog(args);
            if (ModalDialog.Show(dialog, "Cmd.IFCdirect.BimXdExport.BimXdBaseFloorSettingDialog") == DialogResult.OK)
            {
                {// 最終選択を保存
                    var key = @"Cmd.IFCdirect.BimXdExport.BimXdBaseFloorSettingDialog.BaseFloorRadioButton.Checked";
                    settings.set_Boolean(key, dialog.BaseFloorRadioButtonChecked);
                }

                setting = dialog.GetSelectedBaseFloorOrViewport();
                // Column 2 here is the same column as ColumnBaseFloorOrViewportIndex.
                row.Cells[2].Value = GetDisplayName(setting);
                row.Tag            = setting;
            }
        }
        /// <summary>
        /// 選択された工事種別をプロパティ参照として指定する
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">イベント引数</param>
        private void AddPropertyReferenceButton_ButtonClick(object sender, EventArgs e)
        {
            if (drawingsDataGridView.Rows.Count == 0 || typeOfWorksDataGridView.SelectedRows.Count != 1)
            {
                fenrenexApp.MessageBox.ShowError("", this.Text); 
                return;
            }
            DialogResult = DialogResult.Abort;

        }
        /// <summary>
        /// 重量積算表CSVダウンロードボタンが押された際の処理
        /// </summary>
        /// <param name="sender">(未使用)</param>
        /// <param name="e">(未使用)</param>
        private void SaveCsvFileButtonButtonClick(object sender, EventArgs e)
        {
            if (drawingsDataGridView.Rows.Count == 0 || typeOfWorksDataGridView.SelectedRows.Count != 1)
            {
                fenrenexApp.MessageBox.ShowError("", this.Text); 
                return;
            }


            using (var dialog = new SaveFileDialog())
            {
                var dirId = "BimXd.SaveCsvFolder";
                dialog.InitialDirectory = Parameters.GetDirectory(dirId);
                dialog.DefaultExt = "csv";
                dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, SelectedBuildingFlowName + "(BIMXD)", dialog.DefaultExt, true, false); // 連番で回避

                dialog.Filter = "" + string.Format(" (*.{0})|*.{0}", dialog.DefaultExt);

                dialog.RestoreDirectory = true; //開いた時のフォルダをカレントディレクトリに戻す

                //拡張子確認
                dialog.FileOk += fenrenexApp.Tools.CheckExcelFileName;

                var result = ModalDialog.Show(dialog);

                if (result != DialogResult.OK)
                {
                    return;
                }

                saveDir = System.IO.Path.GetDirectoryName(dialog.FileName);
                saveFileName = dialog.FileName;

                var dir = saveDir;
                var key = "BimXd.SaveCsvFolder";
                Parameters.set_String(key, dir);

                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Checks run only for an OK close in upload mode. Every checked row must already have a
        /// setting, at least one row must be checked, and at least one checkbox inside groupBox1
        /// must be checked. The External checkbox is outside groupBox1, so checking only External
        /// still fails. Any failure shows an error and cancels the close.
        /// </summary>
        private void BimXdDrawingInfoDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && e != null)
            {
                if (executionType == ExecutionType.UploadIFC)
                {
                    int count1 = 0;
                    foreach (DataGridViewRow row in drawingsDataGridView.Rows)
                    {
                        var check = row.Cells[ColumnCheckIndex] as DataGridViewCheckBoxCell;
                        if (check != null && (bool)check.Value == true)
                        {
                            ++count1;
                            var setting = row.Tag as BimXdBaseFloorSettingDialog.BaseFloorOrViewportSetting;
                            if (setting == null)
                            {
                                fenrenexApp.MessageBox.ShowError("", this.Text);

                                e.Cancel = true;
                                return;
                            }
                        }
                    }

                    int count2 = 0;
                    foreach (Control c in groupBox1.Controls)
                    {
                        var check = c as CheckBox;
                        if (check != null && check.Checked == true)
                        {
                            ++count2;
                        }
                    }
                    if (count1 == 0 || count2 == 0)
                    {
                        fenrenexApp.MessageBox.ShowError("", this.Text);

                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the window size under the same mode-specific key that Load read it from.
        /// </summary>
        private void BimXdDrawingInfoDialog_FormClosed(object sender, FormClosedEventArgs e) //********** Ver 20200911  ****************
        {
            var mode = (executionType == ExecutionType.UploadIFC) ? "BimXdExport" : "BimXdImport";
            Parameters.SetWindowSize("Cmd.IFCdirect." + mode + ".BimXdDrawingInfoDialog.DialogSize", this);
        }       

        #endregion
        #region リソース
        /// <summary>
        /// DownloadCSV gets the import topic, and UploadIFC (including its alias ExportBimXd) gets
        /// the export topic.
        /// </summary>
        public virtual string GetHelpTopic()
        {
            if (this.BimXdExecutionType == ExecutionType.DownloadCSV)
            {
                return "Cmd.IFCdirect.BimXdImport";
            }
            else if (this.BimXdExecutionType == ExecutionType.UploadIFC)
            {
                return "Cmd.IFCdirect.BimXdExport";
            }
           
            return null;
        }

        /// <summary>
        /// Standard dispose: releases the designer components container, then lets Form dispose the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
