/*
 * Shows a dialog that edits the settings for a system diagram. It holds a grid of floors with
 * name, height, width class and a read-only column, plus options for ceiling, shaft, dimension
 * lines, GL, text formats, line widths and paper pitch. Callers fill it through AcquireParameters
 * or the Set… methods and read it back through FloorSetting and the Get… methods. Row 0 of the
 * grid is always kept as the top floor, with no height and no width class; the add, delete, edit
 * and move handlers each restore that shape, and the noChange flag mutes RowsAdded while code
 * fills or reorders rows. Pressing OK runs the checks in OnFormClosing, which keeps the dialog
 * open at the first failure and otherwise stores every value through UpdateParameters.
 */
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using ControlPaint = ValleLia.Forms.ControlPaint;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using MessageBox = ValleLia.Application.MessageBox;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Implements IMoveFocusByEnterKey so that Enter moves focus through the controls that
    /// MoveFocusByEnterKey registers.
    /// </summary>
    public class SystemDiagramCreateDlg : Form, IMoveFocusByEnterKey
    {
        System.ComponentModel.Container components = null;

        Button buttonCancel;
        Button buttonOK;
        TabControl tabControl;
        TextFormatSettingButton textFormatSettingFloorHeightName;
        Label label3;
        PictureBox pictureBox1;
        Label label5;
        PictureBox pictureBox3;
        Label label4;
        PictureBox pictureBox2;
        TextFormatSettingButton textFormatSettingMeasure;
        Label label8;
        Label label7;
        Label label6;
        ComboBoxWithHeadline comboBoxPaperPitch;
        WidthComboBox widthComboBoxMeasure;
        WidthComboBox widthComboBoxCeiling;
        WidthComboBox widthComboBoxBuilding;
        HelpIcon helpIcon;
        /// <summary>
        /// Set to 1 while code fills or reorders the grid, so DataGridView_RowsAdded skips its
        /// default-width filling. At 0, that handler runs for rows the user adds.
        /// </summary>
        int noChange = 0;

        TabPage tabPage2;
        TabPage tabPage3;

        /// <summary>
        /// The height cell that was last right-clicked. CalculateDialog_Selected writes the picked
        /// value back through it, and it stays set until the next right-click replaces it.
        /// </summary>
        DataGridViewCell calculateCell = null;

        TabPage tabPageFloorHeight;
        private DataGridView dataGridView;
        private FlatButton downButton;
        private FlatButton upButton;
        private Panel panelGL;
        private ComboBoxWithHeadline comboBoxGLBaseFloor;
        private CheckBox checkBoxGL;
        private Panel panelShaft;
        private ComboBoxWithHeadline comboBoxShaftNumber;
        private Label labelShaft;
        private CheckBox checkBoxMeasure;
        private Panel panelMeasure;
        private CheckBox checkBoxMeasureRight;
        private CheckBox checkBoxMeasureLeft;
        private Panel panelCeilingHeight;
        private Label label2;
        private Label label1;
        private CheckBox checkBoxCeilingHeight;
        private Button buttonAdd;
        private Button buttonDelete;
        private Button buttonFloorSetting;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn pitchColumn;
        /// <summary>
        /// Width-class combo column, grid column 2. Its five items are added in the constructor,
        /// and GetFloorWidthItem picks them by position.
        /// </summary>
        private DataGridViewComboBoxColumn comboBoxFloorWidthRatio;
        /// <summary>
        /// Grid column 3, read-only. The FloorSetting setter fills it with "0", and SetFloorHeight
        /// derives heights from it.
        /// </summary>
        private DataGridViewTextBoxColumn zPointColumn;
        private ValueBox valueBoxShaftWidth;
        private ValueBox valueBoxCeilingRatio;
        private ValueBox valueBoxCeilingAboveMin;
        private ValueBox valueBoxGLBaseFloorDiff;

        /// <summary>
        /// Store for the floor rows: the FloorCount, FloorName, FloorHeight and FloorWidthClass
        /// keys. Every other option goes to Parameters.
        /// </summary>
        SettingsProvider settings;

        /// <summary>
        /// Builds the controls, then fills the list items and default values. If any step throws,
        /// the finally block disposes the half-built form before the exception leaves the
        /// constructor.
        /// </summary>
        public SystemDiagramCreateDlg(SettingsProvider settings)
        {
            bool InitializeCompleted = false;
            try
            {
                this.InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                // These five items must stay in this order. GetFloorWidthItem returns Items[0] to
                // Items[4] for Full, Per75, Per50, Per25 and Shaft, and GetFloorWidthClass
                // compares cell text against the same strings.
                var wordFloorWidthRatioFull = "全幅";
                this.comboBoxFloorWidthRatio.Items.Add(wordFloorWidthRatioFull);
                var wordFloorWidthRatio75 = "75%";
                this.comboBoxFloorWidthRatio.Items.Add(wordFloorWidthRatio75);
                var wordFloorWidthRatio50 = "50%";
                this.comboBoxFloorWidthRatio.Items.Add(wordFloorWidthRatio50);
                var wordFloorWidthRatio25 = "25%";
                this.comboBoxFloorWidthRatio.Items.Add(wordFloorWidthRatio25);
                var wordFloorWidthRatioShaft = "シャフト部";
                this.comboBoxFloorWidthRatio.Items.Add(wordFloorWidthRatioShaft);

                // The shaft count list offers 1 to 6.
                for (int i = 1; i <= 6; i++)
                    comboBoxShaftNumber.Items.Add(i);

                // Default text formats for floor names and for dimension text. AcquireParameters
                // replaces each one only when a saved format loads.
                var format1 = new TextFormatSetting();
                format1.FamilyName = "HGPｺﾞｼｯｸM";
                format1.TextSize = 5.0;
                format1.Magnification = 0.8;
                this.textFormatSettingFloorHeightName.TextFormat = format1;
                var format2 = new TextFormatSetting();
                format2.FamilyName = "HGPｺﾞｼｯｸM";
                format2.TextSize = 4.0;
                format2.Magnification = 0.8;
                this.textFormatSettingMeasure.TextFormat = format2;

                // Paper pitch choices 3 and 5; AcquireParameters falls back to 5.
                this.comboBoxPaperPitch.Items.Add(3);
                this.comboBoxPaperPitch.Items.Add(5);

                // The same values AcquireParameters uses when no parameter is stored.
                this.valueBoxCeilingRatio.ValueDouble = 80;
                this.valueBoxCeilingAboveMin.ValueDouble = 15;

                // Kept for SetSettings and SaveSettings, which read and write the floor rows
                // through it.
                this.settings = settings;

                InitializeCompleted = true;
            }
            finally
            {
                if (!InitializeCompleted)
                    Dispose();
            }
        }
        /// <summary>
        /// Creates and lays out the controls from resources and wires the grid, button and
        /// check-box events. The grid allows single selection and drag-and-drop row moves, and it
        /// uses the up and down FlatButtons as its row-move buttons. Its four columns are name,
        /// height, width class and the read-only column.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemDiagramCreateDlg));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageFloorHeight = new System.Windows.Forms.TabPage();
            this.buttonFloorSetting = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pitchColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.comboBoxFloorWidthRatio = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.zPointColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.panelGL = new System.Windows.Forms.Panel();
            this.valueBoxGLBaseFloorDiff = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxGLBaseFloor = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxGL = new System.Windows.Forms.CheckBox();
            this.panelShaft = new System.Windows.Forms.Panel();
            this.valueBoxShaftWidth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxShaftNumber = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelShaft = new System.Windows.Forms.Label();
            this.checkBoxMeasure = new System.Windows.Forms.CheckBox();
            this.panelMeasure = new System.Windows.Forms.Panel();
            this.checkBoxMeasureRight = new System.Windows.Forms.CheckBox();
            this.checkBoxMeasureLeft = new System.Windows.Forms.CheckBox();
            this.panelCeilingHeight = new System.Windows.Forms.Panel();
            this.valueBoxCeilingAboveMin = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxCeilingRatio = new ValleLia.Forms.Controls.ValueBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxCeilingHeight = new System.Windows.Forms.CheckBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.widthComboBoxMeasure = new ValleLia.Forms.Controls.WidthComboBox();
            this.widthComboBoxCeiling = new ValleLia.Forms.Controls.WidthComboBox();
            this.widthComboBoxBuilding = new ValleLia.Forms.Controls.WidthComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.textFormatSettingMeasure = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.textFormatSettingFloorHeightName = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.comboBoxPaperPitch = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.tabControl.SuspendLayout();
            this.tabPageFloorHeight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.panelGL.SuspendLayout();
            this.panelShaft.SuspendLayout();
            this.panelMeasure.SuspendLayout();
            this.panelCeilingHeight.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageFloorHeight);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Name = "tabControl";
            this.tabControl.CausesValidation = false;
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPageFloorHeight
            // 
            resources.ApplyResources(this.tabPageFloorHeight, "tabPageFloorHeight");
            this.tabPageFloorHeight.Controls.Add(this.buttonFloorSetting);
            this.tabPageFloorHeight.Controls.Add(this.dataGridView);
            this.tabPageFloorHeight.Controls.Add(this.panelGL);
            this.tabPageFloorHeight.Controls.Add(this.checkBoxGL);
            this.tabPageFloorHeight.Controls.Add(this.panelShaft);
            this.tabPageFloorHeight.Controls.Add(this.labelShaft);
            this.tabPageFloorHeight.Controls.Add(this.checkBoxMeasure);
            this.tabPageFloorHeight.Controls.Add(this.panelMeasure);
            this.tabPageFloorHeight.Controls.Add(this.panelCeilingHeight);
            this.tabPageFloorHeight.Controls.Add(this.checkBoxCeilingHeight);
            this.tabPageFloorHeight.Controls.Add(this.buttonAdd);
            this.tabPageFloorHeight.Controls.Add(this.buttonDelete);
            this.tabPageFloorHeight.Controls.Add(this.downButton);
            this.tabPageFloorHeight.Controls.Add(this.upButton);
            this.tabPageFloorHeight.Name = "tabPageFloorHeight";
            this.tabPageFloorHeight.UseVisualStyleBackColor = true;
            // 
            // buttonFloorSetting
            // 
            resources.ApplyResources(this.buttonFloorSetting, "buttonFloorSetting");
            this.buttonFloorSetting.Name = "buttonFloorSetting";
            this.buttonFloorSetting.UseVisualStyleBackColor = true;
            this.buttonFloorSetting.Click += new System.EventHandler(this.ButtonFloorSetting_Click);
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.pitchColumn,
            this.comboBoxFloorWidthRatio,
            this.zPointColumn});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeightTemplate = 21;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
            this.dataGridView.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInsert);
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseClick);
            this.dataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
            // 
            // nameColumn
            // 
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pitchColumn
            // 
            resources.ApplyResources(this.pitchColumn, "pitchColumn");
            this.pitchColumn.Name = "pitchColumn";
            this.pitchColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // comboBoxFloorWidthRatio
            // 
            this.comboBoxFloorWidthRatio.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.comboBoxFloorWidthRatio.DisplayStyleForCurrentCellOnly = true;
            resources.ApplyResources(this.comboBoxFloorWidthRatio, "comboBoxFloorWidthRatio");
            this.comboBoxFloorWidthRatio.Name = "comboBoxFloorWidthRatio";
            // 
            // zPointColumn
            // 
            resources.ApplyResources(this.zPointColumn, "zPointColumn");
            this.zPointColumn.Name = "zPointColumn";
            this.zPointColumn.ReadOnly = true;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            // 
            // panelGL
            // 
            resources.ApplyResources(this.panelGL, "panelGL");
            this.panelGL.Controls.Add(this.valueBoxGLBaseFloorDiff);
            this.panelGL.Controls.Add(this.comboBoxGLBaseFloor);
            this.panelGL.Name = "panelGL";
            // 
            // valueBoxGLBaseFloorDiff
            // 
            resources.ApplyResources(this.valueBoxGLBaseFloorDiff, "valueBoxGLBaseFloorDiff");
            this.valueBoxGLBaseFloorDiff.Name = "valueBoxGLBaseFloorDiff";
            this.valueBoxGLBaseFloorDiff.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxGLBaseFloor
            // 
            resources.ApplyResources(this.comboBoxGLBaseFloor, "comboBoxGLBaseFloor");
            this.comboBoxGLBaseFloor.Name = "comboBoxGLBaseFloor";
            this.comboBoxGLBaseFloor.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // checkBoxGL
            // 
            resources.ApplyResources(this.checkBoxGL, "checkBoxGL");
            this.checkBoxGL.Checked = true;
            this.checkBoxGL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxGL.Name = "checkBoxGL";
            this.checkBoxGL.UseVisualStyleBackColor = true;
            this.checkBoxGL.CheckedChanged += new System.EventHandler(this.CheckBoxGL_CheckedChanged);
            // 
            // panelShaft
            // 
            resources.ApplyResources(this.panelShaft, "panelShaft");
            this.panelShaft.Controls.Add(this.valueBoxShaftWidth);
            this.panelShaft.Controls.Add(this.comboBoxShaftNumber);
            this.panelShaft.Name = "panelShaft";
            // 
            // valueBoxShaftWidth
            // 
            resources.ApplyResources(this.valueBoxShaftWidth, "valueBoxShaftWidth");
            this.valueBoxShaftWidth.Name = "valueBoxShaftWidth";
            this.valueBoxShaftWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxShaftNumber
            // 
            resources.ApplyResources(this.comboBoxShaftNumber, "comboBoxShaftNumber");
            this.comboBoxShaftNumber.Name = "comboBoxShaftNumber";
            this.comboBoxShaftNumber.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxShaftNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // labelShaft
            // 
            resources.ApplyResources(this.labelShaft, "labelShaft");
            this.labelShaft.Name = "labelShaft";
            // 
            // checkBoxMeasure
            // 
            resources.ApplyResources(this.checkBoxMeasure, "checkBoxMeasure");
            this.checkBoxMeasure.Checked = true;
            this.checkBoxMeasure.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMeasure.Name = "checkBoxMeasure";
            this.checkBoxMeasure.UseVisualStyleBackColor = true;
            this.checkBoxMeasure.CheckedChanged += new System.EventHandler(this.CheckBoxMeasure_CheckedChanged);
            // 
            // panelMeasure
            // 
            resources.ApplyResources(this.panelMeasure, "panelMeasure");
            this.panelMeasure.Controls.Add(this.checkBoxMeasureRight);
            this.panelMeasure.Controls.Add(this.checkBoxMeasureLeft);
            this.panelMeasure.Name = "panelMeasure";
            // 
            // checkBoxMeasureRight
            // 
            resources.ApplyResources(this.checkBoxMeasureRight, "checkBoxMeasureRight");
            this.checkBoxMeasureRight.Name = "checkBoxMeasureRight";
            this.checkBoxMeasureRight.UseVisualStyleBackColor = true;
            // 
            // checkBoxMeasureLeft
            // 
            resources.ApplyResources(this.checkBoxMeasureLeft, "checkBoxMeasureLeft");
            this.checkBoxMeasureLeft.Checked = true;
            this.checkBoxMeasureLeft.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMeasureLeft.Name = "checkBoxMeasureLeft";
            this.checkBoxMeasureLeft.UseVisualStyleBackColor = true;
            // 
            // panelCeilingHeight
            // 
            resources.ApplyResources(this.panelCeilingHeight, "panelCeilingHeight");
            this.panelCeilingHeight.Controls.Add(this.valueBoxCeilingAboveMin);
            this.panelCeilingHeight.Controls.Add(this.valueBoxCeilingRatio);
            this.panelCeilingHeight.Controls.Add(this.label2);
            this.panelCeilingHeight.Controls.Add(this.label1);
            this.panelCeilingHeight.Name = "panelCeilingHeight";
            // 
            // valueBoxCeilingAboveMin
            // 
            resources.ApplyResources(this.valueBoxCeilingAboveMin, "valueBoxCeilingAboveMin");
            this.valueBoxCeilingAboveMin.Name = "valueBoxCeilingAboveMin";
            this.valueBoxCeilingAboveMin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // valueBoxCeilingRatio
            // 
            resources.ApplyResources(this.valueBoxCeilingRatio, "valueBoxCeilingRatio");
            this.valueBoxCeilingRatio.Name = "valueBoxCeilingRatio";
            this.valueBoxCeilingRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxCeilingHeight
            // 
            resources.ApplyResources(this.checkBoxCeilingHeight, "checkBoxCeilingHeight");
            this.checkBoxCeilingHeight.Checked = true;
            this.checkBoxCeilingHeight.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCeilingHeight.Name = "checkBoxCeilingHeight";
            this.checkBoxCeilingHeight.UseVisualStyleBackColor = true;
            this.checkBoxCeilingHeight.CheckedChanged += new System.EventHandler(this.CheckBoxCeilingHeight_CheckedChanged);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.widthComboBoxMeasure);
            this.tabPage2.Controls.Add(this.widthComboBoxCeiling);
            this.tabPage2.Controls.Add(this.widthComboBoxBuilding);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.pictureBox3);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.pictureBox2);
            this.tabPage2.Controls.Add(this.textFormatSettingMeasure);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.pictureBox1);
            this.tabPage2.Controls.Add(this.textFormatSettingFloorHeightName);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // widthComboBoxMeasure
            // 
            resources.ApplyResources(this.widthComboBoxMeasure, "widthComboBoxMeasure");
            this.widthComboBoxMeasure.Name = "widthComboBoxMeasure";
            // 
            // widthComboBoxCeiling
            // 
            resources.ApplyResources(this.widthComboBoxCeiling, "widthComboBoxCeiling");
            this.widthComboBoxCeiling.Name = "widthComboBoxCeiling";
            // 
            // widthComboBoxBuilding
            // 
            resources.ApplyResources(this.widthComboBoxBuilding, "widthComboBoxBuilding");
            this.widthComboBoxBuilding.Name = "widthComboBoxBuilding";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // textFormatSettingMeasure
            // 
            resources.ApplyResources(this.textFormatSettingMeasure, "textFormatSettingMeasure");
            this.textFormatSettingMeasure.ArchiBalloonATypeName = null;
            this.textFormatSettingMeasure.ArchiBalloonTypeName = "Plane";
            this.textFormatSettingMeasure.ArchiBalloonXTypeName = "Plane";
            this.textFormatSettingMeasure.ArchiBalloonYTypeName = "Plane";
            this.textFormatSettingMeasure.Name = "textFormatSettingMeasure";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // textFormatSettingFloorHeightName
            // 
            resources.ApplyResources(this.textFormatSettingFloorHeightName, "textFormatSettingFloorHeightName");
            this.textFormatSettingFloorHeightName.ArchiBalloonATypeName = null;
            this.textFormatSettingFloorHeightName.ArchiBalloonTypeName = "Plane";
            this.textFormatSettingFloorHeightName.ArchiBalloonXTypeName = "Plane";
            this.textFormatSettingFloorHeightName.ArchiBalloonYTypeName = "Plane";
            this.textFormatSettingFloorHeightName.Name = "textFormatSettingFloorHeightName";
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.helpIcon);
            this.tabPage3.Controls.Add(this.comboBoxPaperPitch);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // helpIcon
            // 
            resources.ApplyResources(this.helpIcon, "helpIcon");
            this.helpIcon.Name = "helpIcon";
            this.helpIcon.PageName = "SystemDiagramCreateDlg";
            // 
            // comboBoxPaperPitch
            // 
            resources.ApplyResources(this.comboBoxPaperPitch, "comboBoxPaperPitch");
            this.comboBoxPaperPitch.Name = "comboBoxPaperPitch";
            this.comboBoxPaperPitch.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxPaperPitch.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // SystemDiagramCreateDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SystemDiagramCreateDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tabControl.ResumeLayout(false);
            this.tabPageFloorHeight.ResumeLayout(false);
            this.tabPageFloorHeight.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.panelGL.ResumeLayout(false);
            this.panelShaft.ResumeLayout(false);
            this.panelMeasure.ResumeLayout(false);
            this.panelMeasure.PerformLayout();
            this.panelCeilingHeight.ResumeLayout(false);
            this.panelCeilingHeight.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Write-only. Gives all three line-width combos the same width table.
        /// </summary>
        public Widths Widths
        {
            set
            {
                this.widthComboBoxBuilding.Widths = value;
                this.widthComboBoxCeiling.Widths = value;
                this.widthComboBoxMeasure.Widths = value;
            }
        }
        /// <summary>
        /// Reads the layer width number from the building combo only, but writes it to all three
        /// combos so they stay alike.
        /// </summary>
        public short LayerWidth
        {
            get
            {
                return this.widthComboBoxBuilding.LayerWidthNo;
            }
            set
            {
                this.widthComboBoxBuilding.LayerWidthNo = value;
                this.widthComboBoxCeiling.LayerWidthNo = value;
                this.widthComboBoxMeasure.LayerWidthNo = value;
            }
        }

        /// <summary>
        /// Converts between the grid, which lists the top floor in row 0, and a list that starts
        /// with the bottom floor.
        /// </summary>
        public List<SystemDiagramColumnFormatSetting> FloorSetting
        {
            get
            {
                // The loop starts at floorCount, which is the index of the placeholder new row
                // when one exists. IsNewRow skips that row, so reading runs from the bottom real
                // row up to row 0. Example: grid rows RF, 2F, 1F plus the new row give floorCount
                // 3 and the list 1F, 2F, RF.
                int floorCount = this.GetFloorCount();
                List<SystemDiagramColumnFormatSetting> val = new List<SystemDiagramColumnFormatSetting>();
                for (var i = floorCount; i >= 0; --i)
                {
                    if (!this.dataGridView.Rows[i].IsNewRow)
                    {
                        // Rows with neither a name nor a height are left out. A row with either
                        // one is kept.
                        if (this.dataGridView.Rows[i].Cells[0].Value != null && !string.IsNullOrEmpty(this.dataGridView.Rows[i].Cells[0].Value.ToString().Trim())
                            || this.dataGridView.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(this.dataGridView.Rows[i].Cells[1].Value.ToString().Trim()))
                        {
                            var col = new SystemDiagramColumnFormatSetting();
                            col.FloorName = this.dataGridView.Rows[i].Cells[0].Value.ToString();
                            // An empty height, as the top row has, becomes 0.
                            if (this.dataGridView.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(this.dataGridView.Rows[i].Cells[1].Value.ToString().Trim()))
                            {
                                col.FloorHeight = StringConvert.ToDouble(this.dataGridView.Rows[i].Cells[1].Value.ToString());
                            }
                            else
                            {
                                col.FloorHeight = 0;
                            }

                            // The width cell's text maps back to the enum. An empty or unknown
                            // cell gives None.
                            col.FloorWidthClass = this.GetFloorWidthClass(this.dataGridView.Rows[i].Cells[2].Value);
                            val.Add(col);
                        }
                    }
                }
                return val;
            }
            set
            {
                // Mutes DataGridView_RowsAdded so the inserts below keep the width values set
                // here.
                this.noChange = 1;
                this.dataGridView.Rows.Clear();
                // Each item is inserted at row 0, so the list's last item ends up as the top row
                // and its first item as the bottom row. Example: 1F, 2F, RF fill the grid as RF,
                // 2F, 1F.
                for (var i = 0; i < value.Count; ++i)
                {
                    // The last item becomes the top row. Whatever height and width class that item
                    // holds, the row gets an empty height and no width class.
                    if (i == value.Count - 1)
                    {
                        var row = new object[]
                        {
                        value[i].FloorName,
                        string.Empty,
                        this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.None),
                        "0"
                        };
                        this.dataGridView.Rows.Insert(0, row);
                    }
                    else
                    {
                        var row = new object[]
                        {
                        value[i].FloorName,
                        value[i].FloorHeight,
                        this.GetFloorWidthItem(value[i].FloorWidthClass),
                        "0"
                        };
                        this.dataGridView.Rows.Insert(0, row);
                    }
                }
                this.noChange = 0;
            }
        }
        /// <summary>
        /// Reads and writes only the building combo's width number. The ceiling and dimension
        /// combos are left unchanged.
        /// </summary>
        public short DefaultWidthNo
        {
            get
            {
                return this.widthComboBoxBuilding.WidthNo;
            }
            set
            {
                this.widthComboBoxBuilding.WidthNo = value;
            }
        }

        /// <summary>
        /// Validates only when closing with OK. Each failed check shows an error, sets e.Cancel so
        /// the dialog stays open, and returns at once. When all checks pass, UpdateParameters
        /// stores the values. Closing any other way skips both the checks and the saving.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                var floorlist = new StringCollection();
                // This is counted before blank rows are removed below and reduced with each
                // removal. The shaft check compares against this count.
                var floorCount = this.GetFloorCount();
                double totalFloorHeight = 0;
                bool floorHeightZeroOverride = false;

                // Walks the grid from the top down. Row 0 is the top floor: it is never removed,
                // its width class is cleared, and an empty height is allowed there.
                for (var i = 0; i < this.dataGridView.Rows.Count; ++i)
                {
                    if (this.dataGridView.Rows[i].IsNewRow)
                        continue;
                    // Below the top, a row with no name and no height is deleted. i is stepped
                    // back so that the row which slid into this index is checked next. Example:
                    // rows RF, blank, 1F, new row. Index 1 is removed, floorCount drops from 3 to
                    // 2, and 1F is then read at index 1.
                    if (i != 0 && (
                        (this.dataGridView.Rows[i].Cells[0].Value == null || string.IsNullOrEmpty(this.dataGridView.Rows[i].Cells[0].Value.ToString().Trim()))
                        &&
                        (this.dataGridView.Rows[i].Cells[1].Value == null || string.IsNullOrEmpty(this.dataGridView.Rows[i].Cells[1].Value.ToString().Trim()))))
                    {
                        this.dataGridView.Rows.RemoveAt(i);
                        --floorCount;
                        --i;
                        continue;
                    }
                    string name = null;
                    if (this.dataGridView.Rows[i].Cells[0].Value != null)
                    {
                        name = this.dataGridView.Rows[i].Cells[0].Value.ToString();
                    }
                    // Every remaining row needs a name, including the top row.
                    if (string.IsNullOrEmpty(name))
                    {
                        MessageBox.ShowError("階床名が設定されていない行があります。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    // Names must be unique. floorlist holds the names already accepted in the rows
                    // above.
                    if (floorlist.Contains(name))
                    {
                        MessageBox.ShowError("同じ階床名が複数設定されています。同じ階床名は使用できません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    if (i == 0)
                    {
                        // The top row never carries a width class.
                        this.dataGridView.Rows[0].Cells[2].Value = null;
                    }
                    else
                    {
                        string widthClassStr = string.Empty;
                        if (this.dataGridView.Rows[i].Cells[2].Value != null)
                        {
                            widthClassStr = this.dataGridView.Rows[i].Cells[2].Value.ToString();
                        }
                        if (string.IsNullOrEmpty(widthClassStr))
                        {
                            MessageBox.ShowError("幅が設定されていない行があります。", this.Text);
                            e.Cancel = true;
                            return;
                        }
                        // A row with the Shaft width class is refused in two cases. One is when it
                        // is the bottom row, which sits at floorCount - 1 after the removals. The
                        // other is when the shaft count is zero.
                        if (widthClassStr == "シャフト部")
                        {
                            if (i == floorCount - 1)
                            {
                                MessageBox.ShowError("最下階の幅に「シャフト部」は設定できません。", this.Text);
                                e.Cancel = true;
                                return;
                            }
                            if (this.comboBoxShaftNumber.ValueDouble == 0.0)
                            {
                                MessageBox.ShowError("｢シャフトの数｣に｢0｣が指定されています。幅に「シャフト部」は設定できません。", this.Text);
                                e.Cancel = true;
                                return;
                            }
                        }
                    }

                    // An empty height becomes "" on the top row and "0" below it, so the ToString
                    // call that follows never sees null.
                    if (this.dataGridView.Rows[i].Cells[1].Value == null || string.IsNullOrEmpty(this.dataGridView.Rows[i].Cells[1].Value.ToString().Trim()))
                    {
                        if (i == 0)
                        {
                            var val = "";
                            this.dataGridView.Rows[0].Cells[1].Value = val;
                        }
                        else
                        {
                            var val = "0";
                            this.dataGridView.Rows[i].Cells[1].Value = val;
                        }
                    }

                    string heightStr = this.dataGridView.Rows[i].Cells[1].Value.ToString().Trim();
                    double fH = StringConvert.ToDouble(heightStr);
                    // A near-zero height below the top row only sets a flag for the yes/no warning
                    // after the loop. A negative height is an error.
                    if (Calc.IsNearZero(fH) && i != 0)
                    {
                        floorHeightZeroOverride = true;
                    }
                    else if (fH < 0)
                    {
                        MessageBox.ShowError("階高に０未満の値は設定できません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    // Sum of the parsed heights. A total near zero is rejected after the loop.
                    totalFloorHeight += StringConvert.ToDouble(heightStr);
                    floorlist.Add(name);
                }
                if (e.Cancel)
                    return;
                // Every non-new row either passed into floorlist or returned early, and row 0 is
                // never removed. So the list is empty only when the grid holds nothing but the
                // placeholder row.
                if (!e.Cancel && floorlist.Count == 0)
                {
                    MessageBox.ShowError("階床が設定されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }
                if (Calc.IsNearZero(totalFloorHeight))
                {
                    MessageBox.ShowError("階高が設定されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }
                // Zero heights below the top are kept only if the user answers Yes.
                if (floorHeightZeroOverride)
                {
                    var str = "階高に０の値が設定されています。保存しますか？";
                    if (DialogResult.Yes != MessageBox.ShowWarningYesNo(str, this.Text))
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // The ceiling values are checked only when ceiling drawing is on. The ratio must
                // be above 0, while the minimum may be 0.
                if (this.checkBoxCeilingHeight.Checked)
                {
                    if (string.IsNullOrEmpty(this.valueBoxCeilingRatio.Text))
                    {
                        MessageBox.ShowError("天井高が設定されていません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    if (this.valueBoxCeilingRatio.ValueDouble <= 0.0)
                    {
                        MessageBox.ShowError("天井高に０以下の値は設定できません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    if (string.IsNullOrEmpty(this.valueBoxCeilingAboveMin.Text))
                    {
                        MessageBox.ShowError("天井懐の最低値が設定されていません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                    if (this.valueBoxCeilingAboveMin.ValueDouble < 0)
                    {
                        MessageBox.ShowError("天井懐の最低値に０未満の値は設定できません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                }

                // The shaft count and width are checked whether or not any row uses the Shaft
                // class. Both may be 0 but not negative, and both must be filled in.
                if (string.IsNullOrEmpty(this.comboBoxShaftNumber.Text))
                {
                    MessageBox.ShowError("シャフトの数が設定されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }
                if (this.comboBoxShaftNumber.ValueDouble < 0)
                {
                    MessageBox.ShowError("シャフトの数に０未満の値は設定できません。", this.Text);
                    e.Cancel = true;
                    return;
                }

                if (string.IsNullOrEmpty(this.valueBoxShaftWidth.Text))
                {
                    MessageBox.ShowError("シャフトの幅が設定されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }
                if (this.valueBoxShaftWidth.ValueDouble < 0)
                {
                    MessageBox.ShowError("シャフトの幅に０未満の値は設定できません。", this.Text);
                    e.Cancel = true;
                    return;
                }

                // With dimension lines on, at least one side, left or right, must be chosen.
                if (this.checkBoxMeasure.Checked)
                {
                    if (!this.checkBoxMeasureLeft.Checked && !this.checkBoxMeasureRight.Checked)
                    {
                        MessageBox.ShowError("寸法線の位置が設定されていません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                }
                // With GL on, both GL fields must be filled in, and the base floor text must equal
                // one of the combo's items, compared as text.
                if (this.checkBoxGL.Checked)
                {
                    if (string.IsNullOrEmpty(this.comboBoxGLBaseFloor.Text) || string.IsNullOrEmpty(this.valueBoxGLBaseFloorDiff.Text))
                    {
                        MessageBox.ShowError("GLが設定されていません。", this.Text);
                        e.Cancel = true;
                        return;
                    }

                    bool val = false;
                    for (var i = 0; i < this.comboBoxGLBaseFloor.Items.Count; ++i)
                        val |= (this.comboBoxGLBaseFloor.Items[i].ToString() == this.comboBoxGLBaseFloor.Text);
                    if (!val)
                    {
                        MessageBox.ShowError("GLの基準フロアが正しく設定されていません。", this.Text);
                        e.Cancel = true;
                        return;
                    }
                }

                // Reached only after every check has passed.
                this.UpdateParameters();
            }
        }

        /// <summary>
        /// Registers the value boxes and combos in group 0, in the order listed. The grid, the
        /// check boxes and the buttons are not registered.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.valueBoxCeilingRatio, 0);
            list.Add(this.valueBoxCeilingAboveMin, 0);
            list.Add(this.comboBoxShaftNumber, 0);
            list.Add(this.valueBoxShaftWidth, 0);
            list.Add(this.comboBoxGLBaseFloor, 0);
            list.Add(this.valueBoxGLBaseFloorDiff, 0);
            list.Add(this.widthComboBoxBuilding, 0);
            list.Add(this.widthComboBoxCeiling, 0);
            list.Add(this.widthComboBoxMeasure, 0);
            list.Add(this.comboBoxPaperPitch, 0);
        }

        /// <summary>
        /// Copies the current control values into the given object. FloorSetting is read fresh from
        /// the grid, bottom floor first. GLBaseFloorNumber is the combo index, which counts only
        /// named rows and starts from the top.
        /// </summary>
        public void GetSystemDiagramOutSideSetting(SystemDiagramOutSideSetting setting)
        {
            setting.FloorSetting = this.FloorSetting;
            setting.IsDrawCeiling = this.checkBoxCeilingHeight.Checked;
            setting.CeilingRatio = this.valueBoxCeilingRatio.ValueDouble;
            setting.CeilingAboveMin = this.valueBoxCeilingAboveMin.ValueDouble;
            setting.ShaftNumber = this.comboBoxShaftNumber.ValueInteger;
            setting.ShaftWidth = this.valueBoxShaftWidth.ValueDouble;
            setting.IsDrawMeasure = this.checkBoxMeasure.Checked;
            setting.IsDrawMeasureLeft = this.checkBoxMeasureLeft.Checked;
            setting.IsDrawMeasureRight = this.checkBoxMeasureRight.Checked;
            setting.IsDrawGL = this.checkBoxGL.Checked;
            setting.GLBaseFloorNumber = this.comboBoxGLBaseFloor.SelectedIndex;
            setting.GLBaseFloorDiff = this.valueBoxGLBaseFloorDiff.ValueDouble;
        }
        /// <summary>
        /// Copies both text-format buttons' settings and the three line-width numbers into the
        /// given object.
        /// </summary>
        public void GetSystemDiagramTextSetting(SystemDiagramTextSetting setting)
        {
            setting.FloorNameFontSetting.TextFormat = this.textFormatSettingFloorHeightName.TextFormat;
            setting.FloorNameFontSetting.StandardScale = this.textFormatSettingFloorHeightName.StandardScale;
            setting.FloorNameFontSetting.Billboard = this.textFormatSettingFloorHeightName.Billboard;
            setting.FloorNameFontSetting.Background = this.textFormatSettingFloorHeightName.Background;
            setting.FloorNameFontSetting.TextFormatSpuitButtonChecked = this.textFormatSettingFloorHeightName.TextFormatSpuitButtonChecked;
            setting.MeasureFontSetting.TextFormat = this.textFormatSettingMeasure.TextFormat;
            setting.MeasureFontSetting.StandardScale = this.textFormatSettingMeasure.StandardScale;
            setting.MeasureFontSetting.Billboard = this.textFormatSettingMeasure.Billboard;
            setting.MeasureFontSetting.Background = this.textFormatSettingMeasure.Background;
            setting.MeasureFontSetting.TextFormatSpuitButtonChecked = this.textFormatSettingMeasure.TextFormatSpuitButtonChecked;
            setting.LineWidthBuilding = this.widthComboBoxBuilding.WidthNo;
            setting.LineWidthCeiling = this.widthComboBoxCeiling.WidthNo;
            setting.LineWidthMeasure = this.widthComboBoxMeasure.WidthNo;
        }
        /// <summary>
        /// Copies the paper pitch as an integer.
        /// </summary>
        public void GetSystemDiagramGridSetting(SystemDiagramGridSetting setting)
        {
            setting.PaperPitch = this.comboBoxPaperPitch.ValueInteger;
        }

        /// <summary>
        /// Fills the grid first and rebuilds the GL base floor list from it. That way, the
        /// SelectedIndex assigned at the end refers to the new items.
        /// </summary>
        public void SetSystemDiagramOutSideSetting(SystemDiagramOutSideSetting setting)
        {
            this.FloorSetting = setting.FloorSetting;
            this.UpdateBaseFloorComboBox();
            this.checkBoxCeilingHeight.Checked = setting.IsDrawCeiling;
            this.valueBoxCeilingRatio.ValueDouble = setting.CeilingRatio;
            this.valueBoxCeilingAboveMin.ValueDouble = setting.CeilingAboveMin;
            // The integer count goes in through ValueDouble; GetSystemDiagramOutSideSetting reads
            // it back through ValueInteger.
            this.comboBoxShaftNumber.ValueDouble = setting.ShaftNumber;
            this.valueBoxShaftWidth.ValueDouble = setting.ShaftWidth;
            this.checkBoxMeasure.Checked = setting.IsDrawMeasure;
            this.checkBoxMeasureLeft.Checked = setting.IsDrawMeasureLeft;
            this.checkBoxMeasureRight.Checked = setting.IsDrawMeasureRight;
            this.checkBoxGL.Checked = setting.IsDrawGL;
            this.comboBoxGLBaseFloor.SelectedIndex = setting.GLBaseFloorNumber;
            this.valueBoxGLBaseFloorDiff.ValueDouble = setting.GLBaseFloorDiff;
        }
        /// <summary>
        /// Mirrors GetSystemDiagramTextSetting: both text-format buttons and the three line-width
        /// numbers take the given object's values.
        /// </summary>
        public void SetSystemDiagramTextSetting(SystemDiagramTextSetting setting)
        {
            this.textFormatSettingFloorHeightName.TextFormat = setting.FloorNameFontSetting.TextFormat;
            this.textFormatSettingFloorHeightName.StandardScale = setting.FloorNameFontSetting.StandardScale;
            this.textFormatSettingFloorHeightName.Billboard = setting.FloorNameFontSetting.Billboard;
            this.textFormatSettingFloorHeightName.Background = setting.FloorNameFontSetting.Background;
            this.textFormatSettingFloorHeightName.TextFormatSpuitButtonChecked = setting.FloorNameFontSetting.TextFormatSpuitButtonChecked;
            this.textFormatSettingMeasure.TextFormat = setting.MeasureFontSetting.TextFormat;
            this.textFormatSettingMeasure.StandardScale = setting.MeasureFontSetting.StandardScale;
            this.textFormatSettingMeasure.Billboard = setting.MeasureFontSetting.Billboard;
            this.textFormatSettingMeasure.Background = setting.MeasureFontSetting.Background;
            this.textFormatSettingMeasure.TextFormatSpuitButtonChecked = setting.MeasureFontSetting.TextFormatSpuitButtonChecked;
            this.widthComboBoxBuilding.WidthNo = setting.LineWidthBuilding;
            this.widthComboBoxCeiling.WidthNo = setting.LineWidthCeiling;
            this.widthComboBoxMeasure.WidthNo = setting.LineWidthMeasure;
        }
        /// <summary>
        /// The integer pitch goes in through ValueDouble; GetSystemDiagramGridSetting reads it back
        /// as an integer.
        /// </summary>
        public void SetSystemDiagramGridSetting(SystemDiagramGridSetting setting)
        {
            this.comboBoxPaperPitch.ValueDouble = setting.PaperPitch;
        }

        /// <summary>
        /// Loads the dialog from stored values. The floor rows come from the settings provider
        /// through SetSettings. Every other value comes from Parameters under the same key prefix,
        /// each with a default for a missing key. Example defaults: ceiling ratio 80, minimum 15,
        /// shaft count 1, shaft width 50, GL difference 150, paper pitch 5.
        /// </summary>
        public void AcquireParameters()
        {
            string path = "CmdPanel.General.SystemDiagramCreateDlg.";
            // Runs first, so the grid already holds the floors when UpdateBaseFloorComboBox runs
            // at the end.
            this.SetSettings();
            this.checkBoxCeilingHeight.Checked = Parameters.GetBoolean(path + "CeilingHeight", true);
            this.valueBoxCeilingRatio.ValueDouble = Parameters.GetDouble(path + "CeilingRatio", 80);
            this.valueBoxCeilingAboveMin.ValueDouble = Parameters.GetDouble(path + "CeilingAboveMin", 15);
            this.comboBoxShaftNumber.ValueDouble = Parameters.GetDouble(path + "shaftNumber", 1);
            this.valueBoxShaftWidth.ValueDouble = Parameters.GetDouble(path + "shaftWidth", 50);
            this.checkBoxMeasure.Checked = Parameters.GetBoolean(path + "Measure", true);
            this.checkBoxMeasureLeft.Checked = Parameters.GetBoolean(path + "MeasureLeft", true);
            this.checkBoxMeasureRight.Checked = Parameters.GetBoolean(path + "MeasureRight", false);
            this.checkBoxGL.Checked = Parameters.GetBoolean(path + "GL", true);
            this.valueBoxGLBaseFloorDiff.ValueDouble = Parameters.GetDouble(path + "GLBaseFloorDiff", 150);
            var format1 = new TextFormatSetting();
            // A stored format replaces the constructor's default only when Load reports success.
            if (format1.Load(path + "FloorNameTextFormat", Parameters))
                this.textFormatSettingFloorHeightName.TextFormat = format1;
            this.textFormatSettingFloorHeightName.StandardScale = Parameters.GetDouble(path + "FloorNameStandardScale", 0);
            this.textFormatSettingFloorHeightName.Billboard = Parameters.GetBoolean(path + "FloorNameBillboard", false);
            this.textFormatSettingFloorHeightName.Background = Parameters.GetBoolean(path + "FloorNameBackground", false);
            this.textFormatSettingFloorHeightName.TextFormatSpuitButtonChecked = Parameters.GetBoolean(path + "FloorNameSpuitButton", false);
            var format2 = new TextFormatSetting();
            if (format2.Load(path + "MeasureTextFormat", Parameters))
                this.textFormatSettingMeasure.TextFormat = format2;
            this.textFormatSettingMeasure.StandardScale = Parameters.GetDouble(path + "MeasureStandardScale", 0);
            this.textFormatSettingMeasure.Billboard = Parameters.GetBoolean(path + "MeasureBillboard", false);
            this.textFormatSettingMeasure.Background = Parameters.GetBoolean(path + "MeasureBackground", false);
            this.textFormatSettingMeasure.TextFormatSpuitButtonChecked = Parameters.GetBoolean(path + "MeasureSpuitButton", false);
            this.widthComboBoxBuilding.WidthNo = Parameters.GetInt16(path + "BuildingLineWidth", 0);
            this.widthComboBoxCeiling.WidthNo = Parameters.GetInt16(path + "CeilingLineWidth", 0);
            this.widthComboBoxMeasure.WidthNo = Parameters.GetInt16(path + "MeasureLineWidth", 0);
            this.comboBoxPaperPitch.ValueDouble = Parameters.GetDouble(path + "PaperPitch", 5);
            // Refreshes the row buttons and the GL base floor list for the loaded rows. The GL
            // base floor choice has no key here, so the list reselects the floor whose name
            // matches the combo's previous value, or falls back to the bottom floor.
            this.SetEnableUpDownButton();
            this.UpdateBaseFloorComboBox();
        }
        /// <summary>
        /// Rebuilds the grid from the floor keys that SaveSettings wrote. When FloorCount is
        /// missing or 0, nothing changes and the grid keeps its current rows.
        /// </summary>
        public void SetSettings()
        {
            string path = "CmdPanel.General.SystemDiagramCreateDlg.";
            int floorCount = this.settings.GetInt16(path + "FloorCount", (short)0);
            if (floorCount > 0)
            {
                var floorSetting = new List<SystemDiagramColumnFormatSetting>();
                // Index 0 is the bottom floor, as in the FloorSetting list. A missing width class
                // reads as Full. Every floor except the last, which becomes the top row, has None
                // replaced by Full. Example: three floors stored as Full, None, None load as Full,
                // Full, None.
                for (int i = 0; i < floorCount; ++i)
                {
                    var setting = new SystemDiagramColumnFormatSetting();
                    setting.FloorName = this.settings.GetString(path + "FloorName" + i, "");
                    setting.FloorHeight = this.settings.GetDouble(path + "FloorHeight" + i, 0);
                    var widthClassList = this.settings.GetEnum<SystemDiagramCreatePanel.FloorWidthClassList>(path + "FloorWidthClass" + i, SystemDiagramCreatePanel.FloorWidthClassList.Full);
                    if (i != floorCount - 1)
                        widthClassList = widthClassList != SystemDiagramCreatePanel.FloorWidthClassList.None ? widthClassList : SystemDiagramCreatePanel.FloorWidthClassList.Full;
                    setting.FloorWidthClass = widthClassList;
                    floorSetting.Add(setting);
                }
                this.FloorSetting = floorSetting;
                this.UpdateBaseFloorComboBox();
            }
        }
        /// <summary>
        /// Writes everything back. The floor rows go through SaveSettings, and the other values go
        /// to Parameters under the keys AcquireParameters reads. The GL base floor selection is not
        /// among them.
        /// </summary>
        public void UpdateParameters()
        {
            string path = "CmdPanel.General.SystemDiagramCreateDlg.";
            this.SaveSettings();
            Parameters.set_Boolean(path + "CeilingHeight", this.checkBoxCeilingHeight.Checked);
            Parameters.set_Double(path + "CeilingRatio", this.valueBoxCeilingRatio.ValueDouble);
            Parameters.set_Double(path + "CeilingAboveMin", this.valueBoxCeilingAboveMin.ValueDouble);
            // Stored as a double, which matches the GetDouble call that reads it.
            Parameters.set_Double(path + "shaftNumber", this.comboBoxShaftNumber.ValueDouble);
            Parameters.set_Double(path + "shaftWidth", this.valueBoxShaftWidth.ValueDouble);
            Parameters.set_Boolean(path + "Measure", this.checkBoxMeasure.Checked);
            Parameters.set_Boolean(path + "MeasureLeft", this.checkBoxMeasureLeft.Checked);
            Parameters.set_Boolean(path + "MeasureRight", this.checkBoxMeasureRight.Checked);
            Parameters.set_Boolean(path + "GL", this.checkBoxGL.Checked);
            Parameters.set_Double(path + "GLBaseFloorDiff", this.valueBoxGLBaseFloorDiff.ValueDouble);
            this.textFormatSettingFloorHeightName.TextFormat.Save(path + "FloorNameTextFormat", Parameters);
            Parameters.set_Double(path + "FloorNameStandardScale", this.textFormatSettingFloorHeightName.StandardScale);
            Parameters.set_Boolean(path + "FloorNameBillboard", this.textFormatSettingFloorHeightName.Billboard);
            Parameters.set_Boolean(path + "FloorNameBackground", this.textFormatSettingFloorHeightName.Background);
            Parameters.set_Boolean(path + "FloorNameSpuitButton", this.textFormatSettingFloorHeightName.TextFormatSpuitButtonChecked);
            this.textFormatSettingMeasure.TextFormat.Save(path + "MeasureTextFormat", Parameters);
            Parameters.set_Double(path + "MeasureStandardScale", this.textFormatSettingMeasure.StandardScale);
            Parameters.set_Boolean(path + "MeasureBillboard", this.textFormatSettingMeasure.Billboard);
            Parameters.set_Boolean(path + "MeasureBackground", this.textFormatSettingMeasure.Background);
            Parameters.set_Boolean(path + "MeasureSpuitButton", this.textFormatSettingMeasure.TextFormatSpuitButtonChecked);
            Parameters.set_Int16(path + "BuildingLineWidth", this.widthComboBoxBuilding.WidthNo);
            Parameters.set_Int16(path + "CeilingLineWidth", this.widthComboBoxCeiling.WidthNo);
            Parameters.set_Int16(path + "MeasureLineWidth", this.widthComboBoxMeasure.WidthNo);
            Parameters.set_Double(path + "PaperPitch", this.comboBoxPaperPitch.ValueDouble);
        }
        /// <summary>
        /// Writes FloorCount as the number of non-new grid rows. It then writes one FloorName,
        /// FloorHeight and FloorWidthClass key per FloorSetting entry, indexed from the bottom
        /// floor, as SetSettings expects. When the grid is empty, nothing is written, so the
        /// earlier keys stay as they were.
        /// </summary>
        public void SaveSettings()
        {
            string path = "CmdPanel.General.SystemDiagramCreateDlg.";
            int floorCount = this.GetFloorCount();
            if (floorCount > 0)
            {
                this.settings.set_Int16(path + "FloorCount", (short)floorCount);
                var floorSetting = new List<SystemDiagramColumnFormatSetting>();
                floorSetting = this.FloorSetting;
                for (int i = 0; i < floorSetting.Count; ++i)
                {
                    string floorName = floorSetting[i].FloorName;
                    this.settings.set_String(path + "FloorName" + i, floorName);
                    double floorHeight = floorSetting[i].FloorHeight;
                    this.settings.set_Double(path + "FloorHeight" + i, floorHeight);
                    var floorWidthClassList = floorSetting[i].FloorWidthClass;
                    this.settings.SetValue<SystemDiagramCreatePanel.FloorWidthClassList>(path + "FloorWidthClass" + i, floorWidthClassList);
                }
            }
        }
        /// <summary>
        /// Counts every grid row except the placeholder new row, blank rows included.
        /// </summary>
        public int GetFloorCount()
        {
            int val = 0;
            for (var i = 0; i < this.dataGridView.Rows.Count; ++i)
            {
                if (!this.dataGridView.Rows[i].IsNewRow)
                    ++val;
            }
            return val;
        }
        /// <summary>
        /// Maps a width cell value back to the enum by comparing its text with the constructor's
        /// five items. Null or any other text gives None.
        /// </summary>
        public SystemDiagramCreatePanel.FloorWidthClassList GetFloorWidthClass(object str)
        {
            SystemDiagramCreatePanel.FloorWidthClassList widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.None;
            if (str == null)
            {
                widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.None;
            }
            else
            {
                string wordFloorWidthRatioFull = "全幅";
                string wordFloorWidthRatio75 = "75%";
                string wordFloorWidthRatio50 = "50%";
                string wordFloorWidthRatio25 = "25%";
                string wordFloorWidthRatioShaft = "シャフト部";
                if (str.ToString() == wordFloorWidthRatioFull)
                    widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.Full;
                else if (str.ToString() == wordFloorWidthRatio75)
                    widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.Per75;
                else if (str.ToString() == wordFloorWidthRatio50)
                    widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.Per50;
                else if (str.ToString() == wordFloorWidthRatio25)
                    widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.Per25;
                else if (str.ToString() == wordFloorWidthRatioShaft)
                    widthClassList = SystemDiagramCreatePanel.FloorWidthClassList.Shaft;
            }
            return widthClassList;
        }
        /// <summary>
        /// Returns the combo item for a width class, chosen by position in the constructor's item
        /// list. None and unknown values give null, which leaves the cell empty.
        /// </summary>
        public object GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList floorWidthClassList)
        {
            switch (floorWidthClassList)
            {
                case SystemDiagramCreatePanel.FloorWidthClassList.None:
                    return null;
                case SystemDiagramCreatePanel.FloorWidthClassList.Full:
                    return this.comboBoxFloorWidthRatio.Items[0];
                case SystemDiagramCreatePanel.FloorWidthClassList.Per75:
                    return this.comboBoxFloorWidthRatio.Items[1];
                case SystemDiagramCreatePanel.FloorWidthClassList.Per50:
                    return this.comboBoxFloorWidthRatio.Items[2];
                case SystemDiagramCreatePanel.FloorWidthClassList.Per25:
                    return this.comboBoxFloorWidthRatio.Items[3];
                case SystemDiagramCreatePanel.FloorWidthClassList.Shaft:
                    return this.comboBoxFloorWidthRatio.Items[4];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the row buttons from the first selected cell's row; a selection on the new row
        /// counts as none (-1). Up needs a row above. Down needs a real row below, and Rows.Count -
        /// 2 is the last real row while the placeholder exists. Example: for rows RF, 2F, 1F plus
        /// the new row, RF enables only down and 1F enables only up.
        /// </summary>
        void SetEnableUpDownButton()
        {
            int index = -1;
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                index = this.dataGridView.SelectedCells[0].RowIndex;
                if (this.dataGridView.Rows[index].IsNewRow)
                    index = -1;
            }

            this.upButton.Enabled = (index > 0);
            this.downButton.Enabled = (index >= 0 && index < this.dataGridView.Rows.Count - 2);
            this.buttonDelete.Enabled = (index >= 0 && this.dataGridView.RowCount > 1);
            if (this.buttonDelete.Enabled)
            {
                if (this.dataGridView.Rows[index].Cells.Count > 5)
                    this.buttonDelete.Enabled = false;
            }
        }
        /// <summary>
        /// Rebuilds the GL base floor list from the named rows, top to bottom. It reselects the
        /// item whose text equals the previous value, so the selection follows the floor's name
        /// rather than its position. Example: rows RF, 2F, 1F, with 2F chosen before, give items
        /// RF, 2F, 1F with index 1 selected.
        /// </summary>
        private void UpdateBaseFloorComboBox()
        {
            string text = this.comboBoxGLBaseFloor.Value.ToString();
            this.comboBoxGLBaseFloor.Items.Clear();
            int floorIndex = 0;
            for (int index = 0; index < this.dataGridView.Rows.Count; ++index)
            {
                if (!this.dataGridView.Rows[index].IsNewRow)
                {
                    // Unnamed rows are skipped, so item indexes count named rows only.
                    if (this.dataGridView.Rows[index].Cells[0].Value != null && this.dataGridView.Rows[index].Cells[0].Value.ToString().Trim() != "")
                    {
                        this.comboBoxGLBaseFloor.Items.Add(this.dataGridView.Rows[index].Cells[0].Value.ToString());
                        if (text == this.dataGridView.Rows[index].Cells[0].Value.ToString())
                            this.comboBoxGLBaseFloor.SelectedIndex = floorIndex;
                        ++floorIndex;
                    }
                }
            }
            if (this.comboBoxGLBaseFloor.SelectedIndex == -1 && this.comboBoxGLBaseFloor.Items.Count > 0)
            {
                // Falls back to the bottom floor. This index counts only the named rows held in
                // the list.
                int lastIndex = this.comboBoxGLBaseFloor.Items.Count - 1;
                this.comboBoxGLBaseFloor.SelectedIndex = lastIndex;
            }
        }

        /// <summary>
        /// Deletes the selected row. Nothing happens when no cell is selected, when the selection
        /// is on the placeholder row, or when the grid holds fewer than two rows.
        /// </summary>
        void RowRemove()
        {
            if (this.dataGridView.SelectedCells.Count <= 0)
                return;
            int index = this.dataGridView.SelectedCells[0].RowIndex;
            if (this.dataGridView.Rows[index].IsNewRow)
                return;
            if (this.dataGridView.Rows.Count < 2)
                return;
            this.dataGridView.Rows.RemoveAt(index);
            // If the top row was removed, the row that moved up becomes the new top and loses its
            // width class and height, which keeps the top-row shape.
            if (index == 0 && !this.dataGridView.Rows[0].IsNewRow)
            {
                this.dataGridView.Rows[0].Cells[2].Value = null;
                this.dataGridView.Rows[0].Cells[1].Value = string.Empty;
            }
            // Removes the deleted floor's name from the GL list.
            this.UpdateBaseFloorComboBox();
        }
        /// <summary>
        /// Derives heights from column 3, scanning from the top down. Each row's height is the
        /// column 3 value of the nearest row above that has a value, minus its own value. The top
        /// row's height is set empty. Rows with an empty column 3 are skipped and don't change the
        /// reference. Example: values 9000, 6000, 3000 give heights empty, 3000, 3000.
        /// </summary>
        void SetFloorHeight()
        {
            double zPoint = 0;
            for (var index = 0; index < this.dataGridView.Rows.Count; ++index)
            {
                if (!this.dataGridView.Rows[index].IsNewRow)
                {
                    string str = null;
                    if (this.dataGridView.Rows[index].Cells[3].Value != null)
                    {
                        str = this.dataGridView.Rows[index].Cells[3].Value.ToString().Trim();
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        var floorHeight = StringConvert.ToDouble(str);
                        if (index != 0)
                        {
                            var heightFromFloor = zPoint - floorHeight;
                            this.dataGridView.Rows[index].Cells[1].Value = heightFromFloor.ToString();
                        }
                        else
                            this.dataGridView.Rows[0].Cells[1].Value = string.Empty;

                        zPoint = floorHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the grid's rules after an edit ends. DataGridView_CellEndEdit calls it deferred,
        /// and CalculateDialog_Selected calls it directly.
        /// </summary>
        void CellEndEdit(int rowIndex, int columnIndex)
        {
            // Editing the placeholder row only sets its width cell to empty text.
            if (this.dataGridView.Rows[rowIndex].IsNewRow)
            {
                var val1 = "";
                this.dataGridView.Rows[rowIndex].Cells[2].Value = val1;
            }
            else
            {
                // A height entered in the top row turns that row into an ordinary floor. A blank
                // row is inserted above it as the new top. The edited row, now row 1, gets Full
                // width if it had none, and the selection moves to the new top's height cell.
                // Example: typing 3000 for RF puts an empty top row above RF, and RF keeps 3000
                // with Full.
                if (rowIndex == 0 && columnIndex == 1)
                {
                    if (this.dataGridView.Rows[0].Cells[1].Value != null)
                    {
                        this.dataGridView.Rows.Insert(0, 1);
                        if (this.dataGridView.Rows[1].Cells[2].Value == null)
                        {
                            this.dataGridView.Rows[1].Cells[2].Value = this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.Full);
                        }
                    }
                    this.dataGridView.Rows[0].Cells[1].Selected = true;
                }
                else if (columnIndex == 0 && this.dataGridView.Rows[rowIndex].Cells[0].Value == null && rowIndex < this.comboBoxGLBaseFloor.Items.Count)
                {
                    var comboBox = this.comboBoxGLBaseFloor;
                    this.dataGridView.Rows[rowIndex].Cells[0].Value = comboBox.Items[rowIndex];
                }

                // Refreshes the buttons and rebuilds the GL list with the edited names.
                this.SetEnableUpDownButton();
                this.UpdateBaseFloorComboBox();
            }
        }

        /// <summary>
        /// Matches the InvokeCellEndEdit delegate so that BeginInvoke can call it.
        /// </summary>
        void CellEndEdit(DataGridViewCellEventArgs e)
        {
            this.CellEndEdit(e.RowIndex, e.ColumnIndex);

        }
        /// <summary>
        /// Writes the value picked in the CalculateDialog into the right-clicked cell. An empty
        /// value changes nothing.
        /// </summary>
        void CalculateDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Value))
                return;
            // A pick made on the placeholder row first inserts a real row with Full width at that
            // index. The insert pushes the placeholder down, so calculateCell.RowIndex, read again
            // afterwards, is one past the inserted row, and RowIndex - 1 addresses the inserted
            // row. Example: placeholder at 3, insert at 3, placeholder moves to 4, and the value
            // goes to row 3.
            if (this.dataGridView.Rows[this.calculateCell.RowIndex].IsNewRow)
            {
                var row = new object[] { string.Empty, "", this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.Full), string.Empty };
                this.dataGridView.Rows.Insert(this.calculateCell.RowIndex, row);
                this.dataGridView.Rows[this.calculateCell.RowIndex - 1].Cells[this.calculateCell.ColumnIndex].Value = e.Value;
            }
            else
                this.dataGridView.Rows[this.calculateCell.RowIndex].Cells[this.calculateCell.ColumnIndex].Value = e.Value;
            // Runs the same follow-up as a typed edit, including the top-row height rule.
            this.CellEndEdit(this.calculateCell.RowIndex, this.calculateCell.ColumnIndex);
        }

        delegate void InvokeCellEndEdit(DataGridViewCellEventArgs e);
        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Deferred with BeginInvoke, so that the row inserts and selection changes in
            // CellEndEdit run after the grid has finished ending the edit, not inside its event.
            this.BeginInvoke(new InvokeCellEndEdit(this.CellEndEdit), e);
        }

        /// <summary>
        /// A right-click on a height cell (column 1) opens a CalculateDialog that starts with the
        /// cell's text. The dialog is placed by ControlPaint.GetDropDownBounds against the cell's
        /// screen rectangle. Header clicks have RowIndex -1 and are ignored.
        /// </summary>
        private void DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 1
                && e.RowIndex >= 0
                && e.Button == MouseButtons.Right)
            {
                Rectangle cellRectangle = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                cellRectangle = this.dataGridView.RectangleToScreen(cellRectangle);
                this.calculateCell = this.dataGridView[e.ColumnIndex, e.RowIndex];
                var calculateDialog = new CalculateDialog();
                calculateDialog.Value = Convert.ToString(this.calculateCell.Value);
                var size = calculateDialog.Size;
                var rectangle = ControlPaint.GetDropDownBounds(cellRectangle, size);
                calculateDialog.Bounds = rectangle;
                // The picked value comes back through CalculateDialog_Selected, which uses
                // calculateCell to find the target.
                calculateDialog.Selected += this.CalculateDialog_Selected;
                calculateDialog.Show(this.dataGridView);
            }
        }

        /// <summary>
        /// The Delete key removes the selected row, as the delete button does.
        /// </summary>
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                RowRemove();
        }

        /// <summary>
        /// Keeps the up, down and delete buttons in step with the selected row.
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            SetEnableUpDownButton();
        }

        /// <summary>
        /// Fills in default widths for rows the user adds. Skipped while noChange is 1.
        /// </summary>
        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (this.noChange != 1)
            {
                // When the placeholder is added at index 2 or more, the row just committed above
                // it is not the top, so its width is set to Full. Example: committing a row at
                // index 2 adds the placeholder at 3, and row 2 gets Full.
                if (e.RowIndex - 1 > 0 && (this.dataGridView.Rows[e.RowIndex].IsNewRow))
                {
                    var index = e.RowIndex - 1;
                    this.dataGridView.Rows[index].Cells[2].Value = this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.Full);
                }
                else
                {
                    // A row added at the top pushes the old top row to index 1. With at least
                    // three rows, that row gets Full if it had no width class, since it is no
                    // longer the top.
                    if (e.RowIndex == 0 && dataGridView.RowCount >= 3)
                    {
                        var nextIndex = e.RowIndex + 1;
                        if (this.GetFloorWidthClass(this.dataGridView.Rows[nextIndex].Cells[2].Value) == SystemDiagramCreatePanel.FloorWidthClassList.None)
                        {
                            var index = e.RowIndex + 1;
                            this.dataGridView.Rows[index].Cells[2].Value = this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.Full);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A row move is starting. RowsAdded stays muted until RowsMoveInserted clears the flag.
        /// </summary>
        private void DataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            this.noChange = 1;
        }
        /// <summary>
        /// After a move, walks adjacent pairs from the last real row up to rows 1 and 0. Where the
        /// lower row of a pair has no height and no width class, the shape only the top row should
        /// have, its height and width swap with the row above. That blank shape climbs back to row
        /// 0 while the names stay where they were moved. Example: moving RF below 2F gives 2F, RF;
        /// row 0 becomes blank, and RF takes 2F's height and width.
        /// </summary>
        private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            // Rows.Count - 2 is the last real row while the placeholder exists. With fewer than
            // two real rows, there is no pair to check.
            var count = this.dataGridView.Rows.Count - 2;
            if (count > 0)
            {
                int prev = count - 1;
                do
                {
                    string str = "";
                    string str1 = str;
                    string str2 = str;
                    SystemDiagramCreatePanel.FloorWidthClassList floorWidthClassList1 = this.GetFloorWidthClass(this.dataGridView.Rows[count].Cells[2].Value);
                    SystemDiagramCreatePanel.FloorWidthClassList floorWidthClassList2 = this.GetFloorWidthClass(this.dataGridView.Rows[prev].Cells[2].Value);
                    if (this.dataGridView.Rows[count].Cells[1].Value != null)
                    {
                        str1 = this.dataGridView.Rows[count].Cells[1].Value.ToString().Trim();
                    }
                    if (this.dataGridView.Rows[prev].Cells[1].Value != null)
                    {
                        str2 = this.dataGridView.Rows[prev].Cells[1].Value.ToString().Trim();
                    }
                    if (string.IsNullOrEmpty(str1) && floorWidthClassList1 == SystemDiagramCreatePanel.FloorWidthClassList.None)
                    {
                        this.dataGridView.Rows[count].Cells[1].Value = str2;
                        this.dataGridView.Rows[prev].Cells[1].Value = str1;
                        this.dataGridView.Rows[count].Cells[2].Value = this.GetFloorWidthItem(floorWidthClassList2);
                        this.dataGridView.Rows[prev].Cells[2].Value = this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.None);
                    }
                    --count;
                    --prev;
                }
                while (count > 0);
            }
            // Rebuilds the GL list for the new order, then lets RowsAdded run again.
            this.UpdateBaseFloorComboBox();
            this.noChange = 0;
        }

        /// <summary>
        /// Inserts a blank row above the selected row and selects the new row's name cell.
        /// </summary>
        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedCells.Count <= 0)
                return;
            int index = this.dataGridView.SelectedCells[0].RowIndex;
            if (index >= 0)
            {
                // Inserting at the top makes the new row the top, with no width class. The old
                // top, now row 1, gets Full if its width is empty, unless it is the placeholder
                // row.
                if (index == 0)
                {
                    var objArray = new object[] { string.Empty, "", string.Empty, string.Empty };
                    this.dataGridView.Rows.Insert(0, objArray);
                    if (this.dataGridView.Rows[1].Cells[2].Value == null || this.dataGridView.Rows[1].Cells[2].Value.ToString().Trim() == "")
                    {
                        if (!this.dataGridView.Rows[1].IsNewRow)
                            this.dataGridView.Rows[1].Cells[2].Value = this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.Full);
                    }
                }
                else
                {
                    // Anywhere else, the inserted row gets Full width at once, and the selected
                    // row moves down by one.
                    var objArray = new object[] { string.Empty, "", this.GetFloorWidthItem(SystemDiagramCreatePanel.FloorWidthClassList.Full), string.Empty };
                    this.dataGridView.Rows.Insert(index, objArray);
                }
                this.dataGridView.ClearSelection();
                // index now addresses the inserted row.
                this.dataGridView[0, index].Selected = true;
                this.dataGridView.Focus();
            }
            this.SetEnableUpDownButton();
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            RowRemove();
        }

        /// <summary>
        /// The ceiling values can be edited only while ceiling drawing is checked.
        /// </summary>
        private void CheckBoxCeilingHeight_CheckedChanged(object sender, EventArgs e)
        {
            panelCeilingHeight.Enabled = this.checkBoxCeilingHeight.Checked;
        }

        /// <summary>
        /// The left and right choices can be changed only while dimension lines are checked.
        /// </summary>
        private void CheckBoxMeasure_CheckedChanged(object sender, EventArgs e)
        {
            panelMeasure.Enabled = this.checkBoxMeasure.Checked;
        }

        /// <summary>
        /// The GL base floor and difference can be edited only while GL is checked.
        /// </summary>
        private void CheckBoxGL_CheckedChanged(object sender, EventArgs e)
        {
            panelGL.Enabled = this.checkBoxGL.Checked;
        }

        /// <summary>
        /// Replaces the grid with DrawingFloorSetting, then rebuilds the GL list and the row
        /// buttons for the new rows.
        /// </summary>
        private void ButtonFloorSetting_Click(object sender, EventArgs e)
        {
            this.FloorSetting = this.DrawingFloorSetting;
            this.UpdateBaseFloorComboBox();
            this.SetEnableUpDownButton();
        }

        /// <summary>
        /// Read only by ButtonFloorSetting_Click, which passes it to the FloorSetting setter, so
        /// its first item becomes the bottom row.
        /// </summary>
        public List<SystemDiagramColumnFormatSetting> DrawingFloorSetting;

        /// <summary>
        /// Disposes the components, then the base form in a finally block, so the base still runs
        /// if disposing the components throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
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
    }
}
