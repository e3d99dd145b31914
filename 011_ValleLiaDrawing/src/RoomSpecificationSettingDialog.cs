/*
 * Edits one room specification setting: a classification name plus two ordered item lists, room
 * items and equipment items, each shown in a grid with a title, an item type and a total flag.
 * Initialize builds the columns and fixed rows, then either loads rows from an existing setting or
 * proposes a new classification; GetRoomSpecificationSetting rebuilds a new setting from the
 * grids. A row's type cell Tag carries what the display text cannot restore, such as a parameter
 * name, a formula string or a conditional expression item, and the read-back code depends on it.
 * Fixed rows at the top are marked by a read-only total cell, and handlers block deleting, moving
 * or ticking them. Splitter and first-column widths are restored when the dialog is shown and
 * saved when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Web;

using ValleLia.Math;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
    public partial class RoomSpecificationSettingDialog : Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;

        private FlatButton targetMachineEquipmentButton;
        private ValueBox classificationValueBox;
        private FlatButton downItemButton;
        private FlatButton upItemButton;
        private ValleLia.Forms.Controls.DataGridView itemDataGridView;
        private ValleLia.Forms.Controls.DataGridView equipmentItemDataGridView;
        private FlatButton downEquipmentItemButton;
        private FlatButton upEquipmentItemButton;
        private ValleLia.Forms.Controls.SplitContainer splitContainer;
        private FlatButton deleteItemButton;
        private FlatButton addItemButton;
        private FlatButton deleteEquipmentItemButton;
        private FlatButton addEquipmentItemButton;
        private System.Windows.Forms.Label searchEquipmentLabel;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.GroupBox equipmentGroupBox;
        private System.Windows.Forms.CheckBox equipmentCheckBox;
        private System.Windows.Forms.RadioButton manualRadioButton;
        private System.Windows.Forms.RadioButton autoRadioButton;
        /// <summary>
        /// Closes the dialog with DialogResult.Abort instead of OK or Cancel; see
        /// SpuitEquipmentItemButton_ButtonClick.
        /// </summary>
        private FlatButton spuitEquipmentItemButton;
        private FlatButton editItemButton;
        private FlatButton editEquipmentItemButton;
        /// <summary>
        /// Designer component container, disposed in Dispose before the base form.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Column positions shared by both grids; they must match the order in which the
        /// Initialize…Columns methods add the title, type and total columns.
        /// </summary>
        private const int TitleColumnIndex = 0;
        private const int ItemTypeColumnIndex = 1;
        private const int TotalColumnIndex = 2;

        /// <summary>
        /// Room item type labels. Each one is a value list entry, the text of plain type cells and
        /// the key GetItemList compares against. Tagged types are displayed as "(" + label + ")" +
        /// name, and several methods test that prefix, so changing a label changes both what is
        /// shown and what is parsed back.
        /// </summary>
        private const string FreeText = "自由文字列";
        private const string Group = "グループ";
        private const string Floor = "フロア名";
        private const string RoomName = "部屋名";
        private const string RoomHeight = "部屋の天井高さ";
        private const string RoomArea = "部屋の面積";
        private const string RoomVolume = "部屋の体積";
        private const string RoomCustom = "部屋のカスタム";
        private const string RoomCustomExternal = "部屋のカスタム(参照)";
        private const string RoomIfcInformation = "部屋のIFC情報";
        private const string Formula = "計算式";
        private const string ConditionalExpression = "条件式";

        /// <summary>
        /// Equipment item type labels, used the same way as the room labels; PartsCode is the text
        /// of the fixed first equipment row.
        /// </summary>
        private const string PartsCode = "機器番号";
        private const string PartsNo = "型番";
        private const string PartsName = "名称";
        private const string AirVolume = "風量";
        private const string PartsInfo = "機器器具の部材情報";
        private const string PartsCustom = "機器器具のカスタム";
        private const string PartsCustomExternal = "機器器具のカスタム(参照)";
        private const string PartsCount = "台数";

        /// <summary>
        /// Classification names of other settings, checked by OnFormClosing. It stays null until
        /// Initialize runs, and Initialize removes the edited setting's own name so that keeping
        /// that name passes the duplicate check.
        /// </summary>
        private StringCollection usedClassificationNames;

        /// <summary>
        /// Working equipment target. Initialize stores a clone, so the caller's setting is not this
        /// object. TargetMachineEquipmentButton hands it to the target dialog, and
        /// GetRoomSpecificationSetting copies it into each result.
        /// </summary>
        private RoomSpecificationEquipmentTarget equipmentTarget;

        /// <summary>
        /// Document handed to the parts search target dialog; the caller assigns it.
        /// </summary>
        public Document Document;
        
        /// <summary>
        /// Sources for the property selection dialogs. LoadedExternalCustomPropertyNames must be
        /// assigned before Initialize, because the column builders read it once to decide whether
        /// the external options appear in the type drop-downs.
        /// </summary>
        public Dictionary<string, StringCollection> RoomCustomPropertyDictionary;
        public Dictionary<string, StringCollection> EquipmentCustomPropertyDictionary;
        public StringCollection EquipmentPartsPropertyNames;
        public LoadedExternalPropertyNames LoadedExternalCustomPropertyNames;

        public RoomSpecificationSettingDialog()
        {
            // Becomes true only after every setup step has succeeded. If InitializeComponent or
            // the font setup throws, the finally block disposes the partly built form and the
            // exception still propagates.
            bool disposeControls = false;
            try
            {
                InitializeComponent();

                // The designer leaves the border style as None; it is switched to Sizable here,
                // and the designed size becomes the minimum so the layout cannot be shrunk below
                // it.
                FormBorderStyle = FormBorderStyle.Sizable;
                base.MinimumSize = base.Size;

                Application.DpiHelper.SetupDefaultFont(this);

                disposeControls = true;
            }
            finally
            {
                if (!disposeControls)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// When disposing, the designer container is disposed first. The base dispose sits in a
        /// finally block so it still runs if the container throws. The finalizer path only calls
        /// the base with false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    System.ComponentModel.IContainer container = this.components;
                    if (container != null)
                    {
                        container.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        /// <summary>
        /// Designer-style construction of the layout; the resource manager supplies text, sizes and
        /// positions. Each grid gets its own up and down buttons so it can move rows itself, and
        /// drag-drop reordering is enabled. The cancel button does not cause validation, so a
        /// rejected title edit does not block cancelling. The equipment check box and the automatic
        /// radio button start checked. The form border is set to None here, and the constructor
        /// overrides it afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationSettingDialog));
            this.splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.editItemButton = new FlatButton();
            this.itemDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.downItemButton = new FlatButton();
            this.upItemButton = new FlatButton();
            this.deleteItemButton = new FlatButton();
            this.addItemButton = new FlatButton();
            this.equipmentCheckBox = new System.Windows.Forms.CheckBox();
            this.equipmentGroupBox = new System.Windows.Forms.GroupBox();
            this.editEquipmentItemButton = new FlatButton();
            this.manualRadioButton = new System.Windows.Forms.RadioButton();
            this.autoRadioButton = new System.Windows.Forms.RadioButton();
            this.equipmentItemDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.downEquipmentItemButton = new FlatButton();
            this.upEquipmentItemButton = new FlatButton();
            this.searchEquipmentLabel = new System.Windows.Forms.Label();
            this.addEquipmentItemButton = new FlatButton();
            this.targetMachineEquipmentButton = new FlatButton();
            this.deleteEquipmentItemButton = new FlatButton();
            this.spuitEquipmentItemButton = new FlatButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.classificationValueBox = new ValueBox();
            ((ISupportInitialize)this.splitContainer).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((ISupportInitialize)this.itemDataGridView).BeginInit();
            this.equipmentGroupBox.SuspendLayout();
            ((ISupportInitialize)this.equipmentItemDataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.groupBox);
            // 
            // splitContainer.Panel2
            // 
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.Panel2.Controls.Add(this.equipmentCheckBox);
            this.splitContainer.Panel2.Controls.Add(this.equipmentGroupBox);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.editItemButton);
            this.groupBox.Controls.Add(this.itemDataGridView);
            this.groupBox.Controls.Add(this.deleteItemButton);
            this.groupBox.Controls.Add(this.addItemButton);
            this.groupBox.Controls.Add(this.downItemButton);
            this.groupBox.Controls.Add(this.upItemButton);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // editItemButton
            // 
            resources.ApplyResources(this.editItemButton, "editItemButton");
            this.editItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.editItemButton.CausesValidation = true;
            this.editItemButton.FlatStyle = false;
            this.editItemButton.Name = "editItemButton";
            this.editItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.editItemButton.ButtonClick += new System.EventHandler(this.EditItemButton_ButtonClick);
            // 
            // itemDataGridView
            // 
            resources.ApplyResources(this.itemDataGridView, "itemDataGridView");
            this.itemDataGridView.AllowDrop = true;
            this.itemDataGridView.AllowUserToAddRows = false;
            this.itemDataGridView.AllowUserToDeleteRows = false;
            this.itemDataGridView.AllowUserToResizeRows = false;
            this.itemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.itemDataGridView.DisplayDisabled = false;
            this.itemDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.itemDataGridView.MultiSelect = false;
            this.itemDataGridView.Name = "itemDataGridView";
            this.itemDataGridView.RowHeadersVisible = false;
            this.itemDataGridView.RowsDownButton = this.downItemButton;
            this.itemDataGridView.RowsUpButton = this.upItemButton;
            this.itemDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.itemDataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.ItemDataGridView_RowsMoveStart);
            this.itemDataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.ItemDataGridView_RowsMove);
            this.itemDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.ItemDataGridView_CellPainting);
            this.itemDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.ItemDataGridView_CellValidating);
            this.itemDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ItemDataGridView_CellValueChanged);
            this.itemDataGridView.SelectionChanged += new System.EventHandler(this.ItemDataGridView_SelectionChanged);
            // 
            // downItemButton
            // 
            resources.ApplyResources(this.downItemButton, "downItemButton");
            this.downItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.downItemButton.ButtonImageKey = "ArrowDown";
            this.downItemButton.CausesValidation = true;
            this.downItemButton.FlatStyle = false;
            this.downItemButton.Name = "downItemButton";
            this.downItemButton.ShowImage = true;
            this.downItemButton.ShowText = false;
            this.downItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // upItemButton
            // 
            resources.ApplyResources(this.upItemButton, "upItemButton");
            this.upItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.upItemButton.ButtonImageKey = "ArrowUp";
            this.upItemButton.CausesValidation = true;
            this.upItemButton.FlatStyle = false;
            this.upItemButton.Name = "upItemButton";
            this.upItemButton.ShowImage = true;
            this.upItemButton.ShowText = false;
            this.upItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // deleteItemButton
            // 
            resources.ApplyResources(this.deleteItemButton, "deleteItemButton");
            this.deleteItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.deleteItemButton.CausesValidation = true;
            this.deleteItemButton.FlatStyle = false;
            this.deleteItemButton.Name = "deleteItemButton";
            this.deleteItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.deleteItemButton.ButtonClick += new System.EventHandler(this.DeleteItemButton_ButtonClick);
            // 
            // addItemButton
            // 
            resources.ApplyResources(this.addItemButton, "addItemButton");
            this.addItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.addItemButton.CausesValidation = true;
            this.addItemButton.FlatStyle = false;
            this.addItemButton.Name = "addItemButton";
            this.addItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.addItemButton.ButtonClick += new System.EventHandler(this.AddItemButton_ButtonClick);
            // 
            // equipmentCheckBox
            // 
            resources.ApplyResources(this.equipmentCheckBox, "equipmentCheckBox");
            this.equipmentCheckBox.Checked = true;
            this.equipmentCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.equipmentCheckBox.Name = "equipmentCheckBox";
            this.equipmentCheckBox.UseVisualStyleBackColor = true;
            this.equipmentCheckBox.CheckedChanged += new System.EventHandler(this.EquipmentCheckBox_CheckedChanged);
            // 
            // equipmentGroupBox
            // 
            resources.ApplyResources(this.equipmentGroupBox, "equipmentGroupBox");
            this.equipmentGroupBox.Controls.Add(this.editEquipmentItemButton);
            this.equipmentGroupBox.Controls.Add(this.manualRadioButton);
            this.equipmentGroupBox.Controls.Add(this.autoRadioButton);
            this.equipmentGroupBox.Controls.Add(this.equipmentItemDataGridView);
            this.equipmentGroupBox.Controls.Add(this.searchEquipmentLabel);
            this.equipmentGroupBox.Controls.Add(this.addEquipmentItemButton);
            this.equipmentGroupBox.Controls.Add(this.targetMachineEquipmentButton);
            this.equipmentGroupBox.Controls.Add(this.deleteEquipmentItemButton);
            this.equipmentGroupBox.Controls.Add(this.upEquipmentItemButton);
            this.equipmentGroupBox.Controls.Add(this.spuitEquipmentItemButton);
            this.equipmentGroupBox.Controls.Add(this.downEquipmentItemButton);
            this.equipmentGroupBox.Name = "equipmentGroupBox";
            this.equipmentGroupBox.TabStop = false;
            // 
            // editEquipmentItemButton
            // 
            resources.ApplyResources(this.editEquipmentItemButton, "editEquipmentItemButton");
            this.editEquipmentItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.editEquipmentItemButton.CausesValidation = true;
            this.editEquipmentItemButton.FlatStyle = false;
            this.editEquipmentItemButton.Name = "editEquipmentItemButton";
            this.editEquipmentItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.editEquipmentItemButton.ButtonClick += new System.EventHandler(this.EditEquipmentItemButton_ButtonClick);
            // 
            // manualRadioButton
            // 
            resources.ApplyResources(this.manualRadioButton, "manualRadioButton");
            this.manualRadioButton.Name = "manualRadioButton";
            this.manualRadioButton.UseVisualStyleBackColor = true;
            // 
            // autoRadioButton
            // 
            resources.ApplyResources(this.autoRadioButton, "autoRadioButton");
            this.autoRadioButton.Checked = true;
            this.autoRadioButton.Name = "autoRadioButton";
            this.autoRadioButton.TabStop = true;
            this.autoRadioButton.UseVisualStyleBackColor = true;
            // 
            // equipmentItemDataGridView
            // 
            resources.ApplyResources(this.equipmentItemDataGridView, "equipmentItemDataGridView");
            this.equipmentItemDataGridView.AllowDrop = true;
            this.equipmentItemDataGridView.AllowUserToAddRows = false;
            this.equipmentItemDataGridView.AllowUserToDeleteRows = false;
            this.equipmentItemDataGridView.AllowUserToResizeRows = false;
            this.equipmentItemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.equipmentItemDataGridView.DisplayDisabled = true;
            this.equipmentItemDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.equipmentItemDataGridView.MultiSelect = false;
            this.equipmentItemDataGridView.Name = "equipmentItemDataGridView";
            this.equipmentItemDataGridView.RowHeadersVisible = false;
            this.equipmentItemDataGridView.RowsDownButton = this.downEquipmentItemButton;
            this.equipmentItemDataGridView.RowsUpButton = this.upEquipmentItemButton;
            this.equipmentItemDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.equipmentItemDataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.EquipmentItemDataGridView_RowsMoveStart);
            this.equipmentItemDataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.EquipmentItemDataGridView_RowsMove);
            this.equipmentItemDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.EquipmentItemDataGridView_CellPainting);
            this.equipmentItemDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.EquipmentItemDataGridView_CellValidating);
            this.equipmentItemDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.EquipmentItemDataGridView_CellValueChanged);
            this.equipmentItemDataGridView.SelectionChanged += new System.EventHandler(this.EquipmentItemDataGridView_SelectionChanged);
            // 
            // downEquipmentItemButton
            // 
            resources.ApplyResources(this.downEquipmentItemButton, "downEquipmentItemButton");
            this.downEquipmentItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.downEquipmentItemButton.ButtonImageKey = "ArrowDown";
            this.downEquipmentItemButton.CausesValidation = true;
            this.downEquipmentItemButton.FlatStyle = false;
            this.downEquipmentItemButton.Name = "downEquipmentItemButton";
            this.downEquipmentItemButton.ShowImage = true;
            this.downEquipmentItemButton.ShowText = false;
            this.downEquipmentItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // upEquipmentItemButton
            // 
            resources.ApplyResources(this.upEquipmentItemButton, "upEquipmentItemButton");
            this.upEquipmentItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.upEquipmentItemButton.ButtonImageKey = "ArrowUp";
            this.upEquipmentItemButton.CausesValidation = true;
            this.upEquipmentItemButton.FlatStyle = false;
            this.upEquipmentItemButton.Name = "upEquipmentItemButton";
            this.upEquipmentItemButton.ShowImage = true;
            this.upEquipmentItemButton.ShowText = false;
            this.upEquipmentItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // searchEquipmentLabel
            // 
            resources.ApplyResources(this.searchEquipmentLabel, "searchEquipmentLabel");
            this.searchEquipmentLabel.Name = "searchEquipmentLabel";
            // 
            // addEquipmentItemButton
            // 
            resources.ApplyResources(this.addEquipmentItemButton, "addEquipmentItemButton");
            this.addEquipmentItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.addEquipmentItemButton.CausesValidation = true;
            this.addEquipmentItemButton.FlatStyle = false;
            this.addEquipmentItemButton.Name = "addEquipmentItemButton";
            this.addEquipmentItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.addEquipmentItemButton.ButtonClick += new System.EventHandler(this.AddEquipmentItemButton_ButtonClick);
            // 
            // targetMachineEquipmentButton
            // 
            resources.ApplyResources(this.targetMachineEquipmentButton, "targetMachineEquipmentButton");
            this.targetMachineEquipmentButton.CausesValidation = true;
            this.targetMachineEquipmentButton.DropDownButton = true;
            this.targetMachineEquipmentButton.FlatStyle = false;
            this.targetMachineEquipmentButton.Name = "targetMachineEquipmentButton";
            this.targetMachineEquipmentButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.targetMachineEquipmentButton.ButtonClick += new System.EventHandler(this.TargetMachineEquipmentButton_ButtonClick);
            // 
            // deleteEquipmentItemButton
            // 
            resources.ApplyResources(this.deleteEquipmentItemButton, "deleteEquipmentItemButton");
            this.deleteEquipmentItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.deleteEquipmentItemButton.CausesValidation = true;
            this.deleteEquipmentItemButton.FlatStyle = false;
            this.deleteEquipmentItemButton.Name = "deleteEquipmentItemButton";
            this.deleteEquipmentItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.deleteEquipmentItemButton.ButtonClick += new System.EventHandler(this.DeleteEquipmentItemButton_ButtonClick);
            // 
            // spuitEquipmentItemButton
            // 
            resources.ApplyResources(this.spuitEquipmentItemButton, "spuitEquipmentItemButton");
            this.spuitEquipmentItemButton.BackColor = System.Drawing.SystemColors.Control;
            this.spuitEquipmentItemButton.ButtonImageKey = "Dropper";
            this.spuitEquipmentItemButton.CausesValidation = true;
            this.spuitEquipmentItemButton.FlatStyle = false;
            this.spuitEquipmentItemButton.Name = "spuitEquipmentItemButton";
            this.spuitEquipmentItemButton.ShowImage = true;
            this.spuitEquipmentItemButton.ShowText = false;
            this.spuitEquipmentItemButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.spuitEquipmentItemButton.ButtonClick += new System.EventHandler(this.SpuitEquipmentItemButton_ButtonClick);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // classificationValueBox
            // 
            resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
            this.classificationValueBox.Name = "classificationValueBox";
            // 
            // RoomSpecificationSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.classificationValueBox);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomSpecificationSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((ISupportInitialize)this.splitContainer).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            ((ISupportInitialize)this.itemDataGridView).EndInit();
            this.equipmentGroupBox.ResumeLayout(false);
            ((ISupportInitialize)this.equipmentItemDataGridView).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Must be called once, before the dialog is shown. Columns and fixed rows are built first
        /// because AddItemDataGridViewRows writes the totals of fixed rows 0 to 2 and appends the
        /// other rows after them. A null setting starts a new one with only the fixed rows and a
        /// unique default classification.
        /// </summary>
        public void Initialize(RoomSpecificationSetting setting, string[] usedClassifications)
        {
            InitializeItemDataGridViewColumns();
            InitializeEquipmentItemDataGridViewColumns();

            // usedClassifications is copied so the removal below leaves the caller's array
            // untouched.
            usedClassificationNames = new StringCollection();
            usedClassificationNames.AddRange(usedClassifications);

            if (setting != null)
            {
                // The setting's own classification is excluded; otherwise OnFormClosing would
                // reject the unchanged name as already used.
                usedClassificationNames.Remove(setting.Classification);
                classificationValueBox.Value = setting.Classification;

                AddItemDataGridViewRows(setting);
                AddEquipmentItemDataGridViewRows(setting);

                equipmentCheckBox.Checked = setting.EnableEquipment;
                autoRadioButton.Checked = setting.AutoCollectEquipment;
                manualRadioButton.Checked = !setting.AutoCollectEquipment;
                // A clone, so edits made through this dialog never reach the passed-in setting's
                // target.
                equipmentTarget = setting.EquipmentTarget.Clone();
            }
            else
            {
                classificationValueBox.Value = GetNewClassification();
                equipmentTarget = new RoomSpecificationEquipmentTarget();
            }

            // Clears the current cell in both grids, so neither grid opens with a row focused.
            itemDataGridView.CurrentCell = null;
            equipmentItemDataGridView.CurrentCell = null;
        }

        /// <summary>
        /// Builds a new setting from the current grid contents on every call. ItemEdit also calls
        /// it to give the formula and condition dialogs the live state. Equipment rows are read
        /// only while the equipment check box is checked, so unchecking it drops them from the
        /// result even though the grid still holds them.
        /// </summary>
        public RoomSpecificationSetting GetRoomSpecificationSetting()
        {
            RoomSpecificationSetting setting;

            setting = new RoomSpecificationSetting();
            setting.Classification = classificationValueBox.Value;
            setting.EnableEquipment = equipmentCheckBox.Checked;
            setting.AutoCollectEquipment = autoRadioButton.Checked;
	        RoomSpecificationEquipmentTarget sourceEquipmentTarget = equipmentTarget;
	        // The working target is copied into the new setting's own EquipmentTarget object
	        // rather than shared with it.
	        setting.EquipmentTarget.Copy(sourceEquipmentTarget);
            GetItemList(setting);
            if (setting.EnableEquipment)
    	    {
                GetEquipmentItemList(setting);
    	    }

            return setting;
        }

        /// <summary>
        /// Maps the original titles of free-text rows to their replacements. The title cell Tag is
        /// set only for free-text rows loaded by AddItemDataGridViewRows, so rows added in the
        /// dialog are skipped. A loaded free-text row renamed from "A" to "B" yields A→B. A loaded
        /// free-text row whose type was changed away from free text yields A→"" whatever its title
        /// now is, because the title Tag is never cleared.
        /// </summary>
        public Dictionary<string, string> GetReplacedFreeTextTitles()
        {
            Dictionary<string, string> replacedTitleList;

            replacedTitleList = new Dictionary<string, string>();

            foreach (DataGridViewRow row in itemDataGridView.Rows)
            {
                string type;
                string targetTitle;
                string title;

                type = (string)row.Cells[ItemTypeColumnIndex].Value;
                targetTitle = (string)row.Cells[TitleColumnIndex].Tag;
                title = (string)row.Cells[TitleColumnIndex].Value;

                // Unchanged free-text titles are left out of the map.
                if ((targetTitle != null) && (type == FreeText))
                {
                    if (targetTitle != title)
                    {
                        replacedTitleList[targetTitle] = title;
                    }
                }
                else if ((targetTitle != null) && (type != FreeText))
                {
                    replacedTitleList[targetTitle] = string.Empty;
                }
            }

            return replacedTitleList;
        }

        /// <summary>
        /// Maps each loaded item's original title to its current title when the two differ. The row
        /// Tag is the item set by AddItemDataGridViewRows, so rows added in the dialog and fixed
        /// rows have no Tag and are skipped. A loaded row titled "Area" renamed "Area2" gives
        /// Area→Area2.
        /// </summary>
        public Dictionary<string, string> GetReplacedTitles()
        {
            Dictionary<string, string> replacedTitleList;

            replacedTitleList = new Dictionary<string, string>();
            foreach (DataGridViewRow row in itemDataGridView.Rows)
            {
                RoomSpecificationItem item;
                string title;

                item = row.Tag as RoomSpecificationItem;
                if (item != null)
                {
                    title = (string)row.Cells[TitleColumnIndex].Value;
                    if (item.Title != title)
                    {
                        replacedTitleList[item.Title] = title;
                    }
                }
            }
            return replacedTitleList;
        }

        /// <summary>
        /// Inserts one equipment row per property id, starting after the selected row. With nothing
        /// selected the rows are appended; with the fixed row selected they start at index 1,
        /// directly below it. For example, with row 3 selected, two ids go in at 4 and 5 in the
        /// given order.
        /// </summary>
        public void AddEquipmentProperties(IEnumerable<string> propertyIds)
        {
            int index;
            index = equipmentItemDataGridView.SelectedRowIndex;
            if (index < 0)
            {
                index = equipmentItemDataGridView.Rows.Count;
            }
            else if (IsEquipmentItemFixRow(index))
            {
                index = 1;
            }
            else
            {
                index++;
            }

            foreach (string propertyId in propertyIds)
            {
                PropertyInfo info;

                // Ids without a PropertyInfo entry are skipped without advancing the insertion
                // index.
                info = Application.PropertyInfos[propertyId];
                if (info == null)
                {
                    continue;
                }

                // The id prefix picks the label wrapped in parentheses at the front of the type
                // text. GetEquipmentItemList later tells parts info rows apart by that text, and
                // EditEquipmentItemButton picks the dialog from it.
                if (propertyId.StartsWith("Parts."))
                {
                    equipmentItemDataGridView.Rows.Insert(index, GetNewTitle(info.Name), "(" + PartsInfo + ")" + info.Name, "False");
                }
                else if (propertyId.StartsWith("Custom.CustomProperty_"))
                {
                    equipmentItemDataGridView.Rows.Insert(index, GetNewTitle(info.Name), "(" + PartsCustom + ")" + info.Name, "False");
                }
                else if (propertyId.StartsWith("ExternalProperty"))
                {
                    equipmentItemDataGridView.Rows.Insert(index, GetNewTitle(info.Name), "(" + PartsCustomExternal + ")" + info.Name, "False");
                }
                // Parts rows keep the plain property name, the same form EquipmentItemEdit stores
                // from its dialog; other rows keep the parameter name. The Tag is what makes
                // GetEquipmentItemList read the row back as a parts info or custom property item.
                if (propertyId.StartsWith("Parts."))
                {
                    equipmentItemDataGridView[ItemTypeColumnIndex, index].Tag = info.Name;
                }
                else
                {
                    equipmentItemDataGridView[ItemTypeColumnIndex, index].Tag = info.ParameterName;
                }
                // Each new row is selected and made current, so when the loop ends the last
                // inserted row is the current one.
                equipmentItemDataGridView.Rows[index].Selected = true;
                equipmentItemDataGridView.CurrentCell = equipmentItemDataGridView[ItemTypeColumnIndex, index];
                index++;
            }

            // Starts editing in the current cell, the type cell of the last inserted row.
            equipmentItemDataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Builds the room grid columns in the order the index constants assume: an editable title,
        /// a read-only type that changes only through its drop-down value list, and a check box
        /// total. Widths are converted to device pixels for the current DPI. The total column
        /// stores the strings "True" and "False", which GetItemList reads back with
        /// StringConvert.ToBoolean.
        /// </summary>
        private void InitializeItemDataGridViewColumns()
        {
            DataGridViewCustomTextColumn titleColumn;
            DataGridViewCustomTextColumn typeColumn;
            DataGridViewCheckBoxColumn totalColumn;
            int index;

            titleColumn = new DataGridViewCustomTextColumn();
            titleColumn.Name = "titleColumn";
            titleColumn.HeaderText = "タイトル表示名";
            titleColumn.Width = Application.DpiHelper.ToDevice(120);
            titleColumn.MinimumWidth = Application.DpiHelper.ToDevice(60);
            titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.itemDataGridView.Columns.Add(titleColumn);

            typeColumn = new DataGridViewCustomTextColumn();
            typeColumn.Name = "typeColumn";
            typeColumn.HeaderText = "項目タイプ";
            typeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            typeColumn.Resizable = DataGridViewTriState.False;
            typeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            typeColumn.ReadOnly = true;
            typeColumn.ShowDropDownButton = true;
            typeColumn.ValueList = new ValueList();
            typeColumn.ValueList.Add(RoomHeight, RoomHeight);
            typeColumn.ValueList.Add(RoomArea, RoomArea);
            typeColumn.ValueList.Add(RoomVolume, RoomVolume);
            typeColumn.ValueList.Add(RoomCustom, RoomCustom);
            // The external custom option is offered only when external property names were loaded
            // before Initialize.
            if ((LoadedExternalCustomPropertyNames != null) && (LoadedExternalCustomPropertyNames.Count > 0))
            {
                typeColumn.ValueList.Add(RoomCustomExternal, RoomCustomExternal);
            }
            typeColumn.ValueList.Add(RoomIfcInformation, RoomIfcInformation);
            typeColumn.ValueList.Add(FreeText, FreeText);
            typeColumn.ValueList.Add(Formula, Formula);
            typeColumn.ValueList.Add(ConditionalExpression, ConditionalExpression);
            // Lets ItemEdit take over when a type needs a dialog; see
            // ItemDataGridViewCell_ValueListSelecting.
            typeColumn.ValueListSelecting += ItemDataGridViewCell_ValueListSelecting;
            this.itemDataGridView.Columns.Add(typeColumn);

            totalColumn = new DataGridViewCheckBoxColumn();
            totalColumn.Name = "totalColumn";
            totalColumn.HeaderText = "合計";
            totalColumn.Width = Application.DpiHelper.ToDevice(40);
            totalColumn.Resizable = DataGridViewTriState.False;
            totalColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            totalColumn.TrueValue = "True";
            totalColumn.FalseValue = "False";
            this.itemDataGridView.Columns.Add(totalColumn);

            // The three fixed rows, group, floor and room name, use their type label as both title
            // and type text. They are always the first three rows, so AddItemButton inserts after
            // a fixed row at index 3.
            this.itemDataGridView.Rows.Add(Group, Group);
            this.itemDataGridView.Rows.Add(Floor, Floor);
            this.itemDataGridView.Rows.Add(RoomName, RoomName);

            // The fixed rows get greyed text, no drop-down and a read-only title. Their read-only
            // total cell is the marker IsItemFixRow tests, and ItemDataGridView_CellPainting hides
            // its check box.
            for (index = 0; index < 3; index++)
            {
                this.itemDataGridView[0, index].ReadOnly = true;
                this.itemDataGridView[0, index].Style.ForeColor = System.Drawing.SystemColors.GrayText;
                this.itemDataGridView[0, index].Style.SelectionForeColor = System.Drawing.SystemColors.GrayText;

                DataGridViewCustomTextCell cell;
                cell = (DataGridViewCustomTextCell)this.itemDataGridView[1, index];
                cell.ShowDropDownButton = false;
                cell.Style.ForeColor = System.Drawing.SystemColors.GrayText;
                cell.Style.SelectionForeColor = System.Drawing.SystemColors.GrayText;

                this.itemDataGridView[2, index].ReadOnly = true;
            }
        }

        /// <summary>
        /// Builds the equipment grid columns in the same layout as the room grid, with the
        /// equipment type list. Free text is not among its options. The same total strings and DPI
        /// scaling apply.
        /// </summary>
        private void InitializeEquipmentItemDataGridViewColumns()
        {
            DataGridViewCustomTextColumn titleColumn;
            DataGridViewCustomTextColumn typeColumn;
            DataGridViewCheckBoxColumn totalColumn;

            titleColumn = new DataGridViewCustomTextColumn();
            titleColumn.Name = "titleColumn";
            titleColumn.HeaderText = "タイトル表示名";
            titleColumn.Width = Application.DpiHelper.ToDevice(120);
            titleColumn.MinimumWidth = Application.DpiHelper.ToDevice(60);
            titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.equipmentItemDataGridView.Columns.Add(titleColumn);

            typeColumn = new DataGridViewCustomTextColumn();
            typeColumn.Name = "typeColumn";
            typeColumn.HeaderText = "項目タイプ";
            typeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            typeColumn.Resizable = DataGridViewTriState.False;
            typeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            typeColumn.ReadOnly = true;
            typeColumn.ShowDropDownButton = true;
            typeColumn.ValueList = new ValueList();
            typeColumn.ValueList.Add(PartsNo, PartsNo);
            typeColumn.ValueList.Add(PartsName, PartsName);
            typeColumn.ValueList.Add(AirVolume, AirVolume);
            typeColumn.ValueList.Add(PartsInfo, PartsInfo);
            typeColumn.ValueList.Add(PartsCustom, PartsCustom);
            if ((LoadedExternalCustomPropertyNames != null) && (LoadedExternalCustomPropertyNames.Count > 0))
            {
                typeColumn.ValueList.Add(PartsCustomExternal, PartsCustomExternal);
            }
            typeColumn.ValueList.Add(PartsCount, PartsCount);
            typeColumn.ValueListSelecting += EquipmentItemDataGridViewCell_ValueListSelecting;
            this.equipmentItemDataGridView.Columns.Add(typeColumn);

            totalColumn = new DataGridViewCheckBoxColumn();
            totalColumn.Name = "totalColumn";
            totalColumn.HeaderText = "合計";
            totalColumn.Width = Application.DpiHelper.ToDevice(40);
            totalColumn.Resizable = DataGridViewTriState.False;
            totalColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            totalColumn.TrueValue = "True";
            totalColumn.FalseValue = "False";
            this.equipmentItemDataGridView.Columns.Add(totalColumn);

            // A single fixed row, the parts code. Its read-only total cell marks it for
            // IsEquipmentItemFixRow, and new rows go in at index 1 when it is selected.
            this.equipmentItemDataGridView.Rows.Add(PartsCode, PartsCode);
            this.equipmentItemDataGridView[0, 0].ReadOnly = true;
            this.equipmentItemDataGridView[0, 0].Style.ForeColor = System.Drawing.SystemColors.GrayText;
            this.equipmentItemDataGridView[0, 0].Style.SelectionForeColor = System.Drawing.SystemColors.GrayText;

            DataGridViewCustomTextCell cell;
            cell = (DataGridViewCustomTextCell)this.equipmentItemDataGridView[1, 0];
            cell.ShowDropDownButton = false;
            cell.Style.ForeColor = System.Drawing.SystemColors.GrayText;
            cell.Style.SelectionForeColor = System.Drawing.SystemColors.GrayText;

            this.equipmentItemDataGridView[2, 0].ReadOnly = true;
        }

        /// <summary>
        /// The rows of the room items, the inverse of GetItemList: the key items (group, floor,
        /// room name) are the fixed rows and only take their total flag; every other item gets a
        /// row after them, its type cell carrying what GetItemList reads back (the parameter or
        /// formula as a string Tag, a conditional expression item as the Tag). The row Tag is
        /// the item, and a free text row's title cell keeps the title it started with.
        /// </summary>
        private void AddItemDataGridViewRows(RoomSpecificationSetting setting)
        {
            foreach (RoomSpecificationRoomItem item in setting.RoomItemList)
            {
                string total = item.AggregateType == RoomSpecificationAggregateType.Total ? "True" : "False";
                var propertyItem = item as RoomSpecificationRoomPropertyItem;
                // The group item maps to row 0, the floor property to row 1 and the room name
                // property to row 2, matching the fixed rows built by
                // InitializeItemDataGridViewColumns. For these rows only the total flag is taken;
                // the fixed title is kept.
                int fixedRow = item is RoomSpecificationRoomGroupItem ? 0
                    : propertyItem != null && propertyItem.PropertyType == RoomSpecificationRoomPropertyType.Floor ? 1
                    : propertyItem != null && propertyItem.PropertyType == RoomSpecificationRoomPropertyType.RoomName ? 2
                    : -1;
                if (fixedRow >= 0)
                {
                    itemDataGridView[TotalColumnIndex, fixedRow].Value = total;
                    continue;
                }
                string type;
                object tag = null;
                if (propertyItem != null)
                {
                    // Any non-fixed room property type other than height or area is shown as
                    // volume.
                    type = propertyItem.PropertyType == RoomSpecificationRoomPropertyType.RoomHeight ? RoomHeight
                        : propertyItem.PropertyType == RoomSpecificationRoomPropertyType.RoomArea ? RoomArea
                        : RoomVolume;
                }
                else if (item is RoomSpecificationRoomCustomPropertyItem)
                {
                    tag = item.Value;
                    // ExternalProperties.Prefix on the stored parameter decides between the
                    // external and the own custom label. The tag keeps the full parameter for
                    // GetItemList.
                    type = "(" + (item.Value.StartsWith(ExternalProperties.Prefix) ? RoomCustomExternal : RoomCustom) + ")" + ParameterDisplayName(item.Value);
                }
                else if (item is RoomSpecificationRoomIfcInformationItem)
                {
                    tag = item.Value;
                    type = "(" + RoomIfcInformation + ")" + ParameterDisplayName(item.Value);
                }
                else if (item is RoomSpecificationFormulaItem)
                {
                    tag = item.Value;
                    // The display shows the stripped expression; the full formula string stays in
                    // the Tag for the formula dialog and GetItemList.
                    type = "(" + Formula + ")" + GetFormulaExpressionWithoutLinkParameter(item.Value);
                }
                else if (item is RoomSpecificationConditionalExpressionItem)
                {
                    // The conditional expression item itself becomes the Tag, and GetItemList
                    // returns that same object.
                    tag = item;
                    type = "(" + ConditionalExpression + ")" + item.Title;
                }
                else
                {
                    type = FreeText;
                }
                // Rows.Add returns the new row's index, which is used for the Tag assignments that
                // follow.
                int index = itemDataGridView.Rows.Add(item.Title, type, total);
                itemDataGridView.Rows[index].Tag = item;
                itemDataGridView[ItemTypeColumnIndex, index].Tag = tag;
                if (type == FreeText)
                {
                    itemDataGridView[TitleColumnIndex, index].Tag = item.Title;
                }
            }
        }

        /// <summary>
        /// The rows of the equipment items, the inverse of GetEquipmentItemList; the parts code
        /// item is the fixed first row.
        /// </summary>
        private void AddEquipmentItemDataGridViewRows(RoomSpecificationSetting setting)
        {
            foreach (RoomSpecificationEquipmentItem item in setting.EquipmentItemList)
            {
                string total = item.AggregateType == RoomSpecificationAggregateType.Total ? "True" : "False";
                var propertyItem = item as RoomSpecificationEquipmentPropertyItem;
                // The parts code item fills only the total flag of fixed row 0.
                if (propertyItem != null && propertyItem.PropertyType == RoomSpecificationEquipmentPropertyType.PartsCode)
                {
                    equipmentItemDataGridView[TotalColumnIndex, 0].Value = total;
                    continue;
                }
                string type;
                string tag = null;
                if (propertyItem != null)
                {
                    // Non-fixed equipment property types other than parts number, name and air
                    // volume are shown as count.
                    type = propertyItem.PropertyType == RoomSpecificationEquipmentPropertyType.PartsNo ? PartsNo
                        : propertyItem.PropertyType == RoomSpecificationEquipmentPropertyType.PartsName ? PartsName
                        : propertyItem.PropertyType == RoomSpecificationEquipmentPropertyType.AirVolume ? AirVolume
                        : PartsCount;
                }
                else if (item is RoomSpecificationEquipmentPartsInfoItem)
                {
                    tag = item.Value;
                    // Parts info items show their stored value as is after the label.
                    type = "(" + PartsInfo + ")" + item.Value;
                }
                else
                {
                    tag = item.Value;
                    // Every other equipment item is treated as a custom property, external or own
                    // according to its prefix.
                    type = "(" + (item.Value.StartsWith(ExternalProperties.Prefix) ? PartsCustomExternal : PartsCustom) + ")" + ParameterDisplayName(item.Value);
                }
                int index = equipmentItemDataGridView.Rows.Add(item.Title, type, total);
                equipmentItemDataGridView[ItemTypeColumnIndex, index].Tag = tag;
            }
        }

        /// <summary>
        /// The name part of a property parameter ("prefix" + category + "." + name).
        /// </summary>
        private static string ParameterDisplayName(string parameter)
        {
            // The first dot splits the string, so "a.b" gives "b" and "a.b.c" gives "b.c"; a
            // string without a dot is returned whole.
            int separator = parameter.IndexOf('.');
            return separator >= 0 ? parameter.Substring(separator + 1) : parameter;
        }

        /// <summary>
        /// Rebuilds the room items in grid row order. A string type Tag is dispatched by its
        /// prefix: custom or external properties, then IFC information, and any other string
        /// becomes a formula. A non-string Tag is taken as a conditional expression item. Without a
        /// Tag, the type text is matched against the plain labels, which include the fixed rows. A
        /// row whose text matches no label gives no item and is left out of the setting.
        /// </summary>
        private void GetItemList(RoomSpecificationSetting setting)
        {
            foreach (DataGridViewRow row in itemDataGridView.Rows)
            {
                RoomSpecificationRoomItem item;

                item = null;
                if (row.Cells[ItemTypeColumnIndex].Tag != null)
                {
                    if (typeof(string).IsInstanceOfType(row.Cells[ItemTypeColumnIndex].Tag))
                    {
                        //式の場合
                        string value;
                        value = (string)row.Cells[ItemTypeColumnIndex].Tag;
                        if (value.StartsWith("CustomProperty_") || value.StartsWith("ExternalProperty_"))
                        {
                            RoomSpecificationRoomCustomPropertyItem roomItem;
                            roomItem = new RoomSpecificationRoomCustomPropertyItem();
                            roomItem.Value = (string)row.Cells[ItemTypeColumnIndex].Tag;
                            item = roomItem;
                        }
                        else if (value.StartsWith("Ifc"))
                        {
                            RoomSpecificationRoomIfcInformationItem roomItem;
                            roomItem = new RoomSpecificationRoomIfcInformationItem();
                            roomItem.Value = (string)row.Cells[ItemTypeColumnIndex].Tag;
                            item = roomItem;
                        }
                        else
                        {
                            RoomSpecificationFormulaItem formulaItem;
                            formulaItem = new RoomSpecificationFormulaItem();
                            formulaItem.Value = value;
                            item = formulaItem;
                        }
                    }
                    else
                    {
                        //条件式の場合
                        item = row.Cells[ItemTypeColumnIndex].Tag as RoomSpecificationConditionalExpressionItem;
                    }
                }
                else
                {
                    //自由文字列、部屋属性の場合
                    string type;
                    type = (string)row.Cells[ItemTypeColumnIndex].Value;
                    if (type == Group)
                    {
                        item = new RoomSpecificationRoomGroupItem();
                    }
                    else if (type == Floor)
                    {
                        item = new RoomSpecificationRoomPropertyItem(RoomSpecificationRoomPropertyType.Floor);
                    }
                    else if (type == RoomName)
                    {
                        item = new RoomSpecificationRoomPropertyItem(RoomSpecificationRoomPropertyType.RoomName);
                    }
                    else if (type == RoomHeight)
                    {
                        item = new RoomSpecificationRoomPropertyItem(RoomSpecificationRoomPropertyType.RoomHeight);
                    }
                    else if (type == RoomArea)
                    {
                        item = new RoomSpecificationRoomPropertyItem(RoomSpecificationRoomPropertyType.RoomArea);
                    }
                    else if (type == RoomVolume)
                    {
                        item = new RoomSpecificationRoomPropertyItem(RoomSpecificationRoomPropertyType.RoomVolume);
                    }
                    else if (type == FreeText)
                    {
                        item = new RoomSpecificationRoomTextItem();
                    }
                }

                if (item != null)
                {
                    item.Title = (string)row.Cells[TitleColumnIndex].Value;
                    // The total cell holds "True" or "False", as set by the column and by the row
                    // builders.
                    if (StringConvert.ToBoolean((string)row.Cells[TotalColumnIndex].Value))
                    {
                        item.AggregateType = RoomSpecificationAggregateType.Total;
                    }
                    else
                    {
                        item.AggregateType = RoomSpecificationAggregateType.EachRoom;
                    }
                    setting.AddRoomItem(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds the equipment items in row order. A tagged row is a parts info item when its
        /// type text starts with the parenthesised parts info label; any other tagged row, own or
        /// external, becomes a custom property item. Untagged rows are matched against the plain
        /// equipment labels, and rows that match none are skipped.
        /// </summary>
        private void GetEquipmentItemList(RoomSpecificationSetting setting)
        {
            foreach (DataGridViewRow row in this.equipmentItemDataGridView.Rows)
            {
                RoomSpecificationEquipmentItem item;
                string type;

                item = null;
                type = (string)row.Cells[ItemTypeColumnIndex].Value;
                if (row.Cells[ItemTypeColumnIndex].Tag != null)
                {
                    string value;
                    value = (string)row.Cells[ItemTypeColumnIndex].Tag;
                    if (type.StartsWith("(" + PartsInfo + ")"))
                    {
                        RoomSpecificationEquipmentPartsInfoItem equipmentItem;
                        equipmentItem = new RoomSpecificationEquipmentPartsInfoItem();
                        equipmentItem.Value = value;
                        item = equipmentItem;
                    }
                    else
                    {
                        RoomSpecificationEquipmentCustomPropertyItem equipmentItem;
                        equipmentItem = new RoomSpecificationEquipmentCustomPropertyItem();
                        equipmentItem.Value = value;
                        item = equipmentItem;
                    }
                }
                else if (type == PartsCode)
                {
                    item = new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsCode);
                }
                else if (type == PartsNo)
                {
                    item = new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsNo);
                }
                else if (type == PartsName)
                {
                    item = new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsName);
                }
                else if (type == AirVolume)
                {
                    item = new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.AirVolume);
                }
                else if (type == PartsCount)
                {
                    item = new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsCount);
                }

                if (item != null)
                {
                    item.Title = (string)row.Cells[TitleColumnIndex].Value;
                    if (StringConvert.ToBoolean((string)row.Cells[TotalColumnIndex].Value))
                    {
                        item.AggregateType = RoomSpecificationAggregateType.Total;
                    }
                    else
                    {
                        item.AggregateType = RoomSpecificationAggregateType.EachRoom;
                    }
                    setting.AddEquipmentItem(item);
                }
            }
        }

        /// <summary>
        /// A linear search over every title in both grids, including the one being edited. The
        /// validators therefore compare against the cell's current value first, so an unchanged
        /// title does not collide with itself.
        /// </summary>
        private bool IsUsedTitle(string title)
        {
            foreach (string usedTitle in GetUsedTitles())
            {
                if (usedTitle == title)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Titles of all rows in both grids, room grid first; nulls and duplicates are kept as they
        /// are.
        /// </summary>
        private StringCollection GetUsedTitles()
        {
            StringCollection usedTitles;
            int index;

            usedTitles = new StringCollection();
            for (index = 0; index < this.itemDataGridView.RowCount; index++)
            {
                usedTitles.Add((string)this.itemDataGridView[TitleColumnIndex, index].Value);
            }
            for (index = 0; index < this.equipmentItemDataGridView.RowCount; index++)
            {
                usedTitles.Add((string)this.equipmentItemDataGridView[TitleColumnIndex, index].Value);
            }

            return usedTitles;
        }

        /// <summary>
        /// Collects the distinct non-null titles of both grids and asks StringConvert.GetUniqueName
        /// for a name based on title that is not among them. Rows whose title is null, such as an
        /// equipment row just cleared by its value-changed handler, do not count as used.
        /// </summary>
        private string GetNewTitle(string title)
        {
            StringCollection usedTitles;
            int index;

            usedTitles = new StringCollection();
            for (index = 0; index < this.itemDataGridView.RowCount; index++)
            {
                string t;

                t = (string)this.itemDataGridView[TitleColumnIndex, index].Value;
                if (t != null && usedTitles.Contains(t) == false)
                {
                    usedTitles.Add(t);
                }
            }
            for (index = 0; index < this.equipmentItemDataGridView.RowCount; index++)
            {
                string t;

                t = (string)this.equipmentItemDataGridView[TitleColumnIndex, index].Value;
                if (t != null && usedTitles.Contains(t) == false)
                {
                    usedTitles.Add(t);
                }
            }

            return StringConvert.GetUniqueName(title, usedTitles);
        }

        private string GetNewTitle()
        {
            return GetNewTitle("タイトル");
        }

        /// <summary>
        /// The default classification for a new setting, made unique against the other settings'
        /// names.
        /// </summary>
        private string GetNewClassification()
        {
            return StringConvert.GetUniqueName("部屋諸元", usedClassificationNames);
        }

        /// <summary>
        /// A read-only total cell marks a fixed row. Out-of-range indexes, including the -1 used
        /// when nothing is selected, count as not fixed.
        /// </summary>
        private bool IsItemFixRow(int index)
        {
            if (index >= 0 && index < this.itemDataGridView.RowCount)
            {
                return this.itemDataGridView[TotalColumnIndex, index].ReadOnly;
            }
            return false;
        }
        /// <summary>
        /// Only rows whose type cell has a Tag (custom, external, IFC, formula or condition) have a
        /// dialog to reopen, so only they enable the edit button.
        /// </summary>
        private bool IsItemEditableRow(int index)
        {
            if (index >= 0 && index < this.itemDataGridView.RowCount)
            {
                DataGridViewCell cell = this.itemDataGridView[ItemTypeColumnIndex, index];
                if (cell == null)
                {
                    //select後凡フォーカス取得にnullになる現象あり
                    return false;
                }
                else if (cell.Tag != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as IsItemFixRow, applied to the equipment grid.
        /// </summary>
        private bool IsEquipmentItemFixRow(int index)
        {
            if (index >= 0 && index < this.equipmentItemDataGridView.RowCount)
            {
                return this.equipmentItemDataGridView[TotalColumnIndex, index].ReadOnly;
            }
            return false;
        }
        /// <summary>
        /// Same rule as IsItemEditableRow, applied to the equipment grid.
        /// </summary>
        private bool IsEquipmentItemEditableRow(int index)
        {
            if (index >= 0 && index < this.equipmentItemDataGridView.RowCount)
            {
                DataGridViewCell cell = this.equipmentItemDataGridView[ItemTypeColumnIndex, index];
                if (cell == null)
                {
                    //select後凡フォーカス取得にnullになる現象あり
                    return false;
                }
                else if (cell.Tag != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the dialog that matches a room item type and writes the choice into the type cell.
        /// It returns true when the cell ends up with a Tag, which makes the value-list handler
        /// cancel its own plain assignment. A plain type clears the Tag and returns false, so the
        /// list value is applied as text. A cancelled dialog leaves the cell as it was: a
        /// previously tagged row returns true and keeps its old type, while an untagged row returns
        /// false and the selected label is applied.
        /// </summary>
        private bool ItemEdit(DataGridViewCell cell, string type)
        {
            if (type == RoomCustom)
            {
                CustomPropertySelectDialog dialog;

                dialog = new CustomPropertySelectDialog();
                dialog.Text = RoomCustom;
                dialog.Initialize(RoomCustomPropertyDictionary);
                // The dialog is pre-filled only when the cell already holds this kind; switching
                // from another type starts blank.
                if (((string)cell.Value).StartsWith("(" + type + ")"))
                {
                    dialog.Paramater = (string)cell.Tag;
                }
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    // The Tag is assigned before the Value because setting Value raises
                    // CellValueChanged, and that handler reads the new Tag to give the row a
                    // title.
                    cell.Tag = dialog.Paramater;
                    cell.Value = "(" + RoomCustom + ")" + dialog.Name;
                }
            }
            else if (type == RoomCustomExternal)
            {
                CustomPropertySelectDialog dialog;

                dialog = new CustomPropertySelectDialog();
                dialog.Text = RoomCustomExternal;
                dialog.Initialize(LoadedExternalCustomPropertyNames);
                if (((string)cell.Value).StartsWith("(" + type + ")"))
                {
                    dialog.Paramater = (string)cell.Tag;
                }
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    cell.Tag = dialog.Paramater;
                    cell.Value = "(" + RoomCustomExternal + ")" + dialog.Name;
                }
            }
            else if (type == RoomIfcInformation)
            {
                // Lets the user pick one name from the IFC category. The name is then mapped to a
                // property id, whose parameter name becomes the Tag.
                ValueDialog dialog;
                ValleLia.Tools.StringCollection names;

                dialog = new ValueDialog();
                dialog.DisableWhenEmpty = true;
                dialog.Text = RoomIfcInformation;
                dialog.ValueBox.Title = "IFC情報";
                dialog.ValueBox.Style = ValueBoxStyle.DropDownList;
                names = Application.PropertyInfos.GetNameList("IFC情報", true);
                foreach (string name in names)
                {
                    dialog.ValueBox.Items.Add(name);
                }

                if (((string)cell.Value).StartsWith("(" + type + ")"))
                {
                    // The current name is recovered by removing the prefix from the display text.
                    // When it is not in the list, IndexOf yields -1.
                    dialog.ValueBox.SelectedIndex = names.IndexOf(((string)cell.Value).Replace("(" + type + ")", ""));
                }

                if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                {
                    ValleLia.Tools.StringCollection propertyIds;
                    PropertyInfo info;

                    propertyIds = Application.PropertyInfos.GetIDs("IFC情報", dialog.ValueBox.Value, true);
                    // When the chosen name maps to no id or no info, the cell is left unchanged.
                    if (propertyIds.Count > 0)
                    {
                        info = Application.PropertyInfos.GetInfo(propertyIds[0]);
                        if (info != null)
                        {
                            cell.Tag = info.ParameterName;
                            cell.Value = "(" + RoomIfcInformation + ")" + dialog.ValueBox.Value;
                        }
                    }
                }
            }
            else if (type == Formula || type == ConditionalExpression)
            {
                // Formula and condition dialogs receive the current setting with this row's item
                // removed by title, so the other items are available to them without the item
                // being edited.
                string title;
                DataGridViewCell titleCell;
                RoomSpecificationSetting setting;

                titleCell = itemDataGridView[TitleColumnIndex, cell.RowIndex];
                title = (string)titleCell.Value;

                setting = GetRoomSpecificationSetting();
                setting.RemoveItem(title);

                if (type == Formula)
                {
                    RoomSpecificationFormulaSettingDialog dialog;

                    dialog = new RoomSpecificationFormulaSettingDialog(setting, title);
                    if (((string)cell.Value).StartsWith("(" + type + ")"))
                    {
                        // The Tag holds the full formula string; the display text holds only the
                        // stripped expression.
                        dialog.StringFormat = (string)cell.Tag;
                    }
                    if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                    {
                        cell.Tag = dialog.StringFormat;
                        cell.Value = "(" + Formula + ")" + GetFormulaExpressionWithoutLinkParameter(dialog.StringFormat);
                        // The dialog's title is written after the type cell Value, so it replaces
                        // the title that the value-changed handler has just generated.
                        titleCell.Value = dialog.Title;
                    }
                }
                else
                {
                    RoomSpecificationConditionSettingDialog dialog;

                    dialog = new RoomSpecificationConditionSettingDialog(setting, title);
                    // A row that already holds a conditional item has it loaded into the dialog; a
                    // new one starts empty.
                    if (cell.Tag as RoomSpecificationConditionalExpressionItem != null)
                    {
                        dialog.SetConditionalExpressionItem((RoomSpecificationConditionalExpressionItem)cell.Tag);
                    }
                    if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                    {
                        cell.Tag = dialog.GetConditionalExpressionItem();
                        cell.Value = "(" + ConditionalExpression + ")" + dialog.Title;
                        titleCell.Value = dialog.Title;
                    }
                }
            }
            else
            {
                // Plain types carry no Tag, so GetItemList reads them from their display text.
                cell.Tag = null;
            }

            return (cell.Tag != null);
        }

        /// <summary>
        /// The equipment counterpart of ItemEdit, with the same return rule used by the equipment
        /// value-list handler. Parts info stores the dialog's plain Name, while the custom kinds
        /// store the dialog's parameter.
        /// </summary>
        private bool EquipmentItemEdit(DataGridViewCell cell, string type)
        {
            if (type == PartsInfo)
            {
                CustomPropertySelectDialog dialog;

                dialog = new CustomPropertySelectDialog();
                dialog.Text = PartsInfo;
                dialog.Initialize(EquipmentPartsPropertyNames);
                if (((string)cell.Value).StartsWith("(" + type + ")"))
                {
                    // The stored name is passed back after removing the unit prefix, if it has
                    // one.
                    dialog.Name = GetParameterNameWithoutPrefix((string)cell.Tag);
                }
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    // The Tag is set before the Value because the value-changed handler derives
                    // the title from the Tag.
                    cell.Tag = dialog.Name;
                    cell.Value = "(" + PartsInfo + ")" + dialog.Name;
                }
            }
            else if (type == PartsCustom)
            {
                CustomPropertySelectDialog dialog;

                dialog = new CustomPropertySelectDialog();
                dialog.Text = PartsCustom;
                dialog.Initialize(EquipmentCustomPropertyDictionary);
                if (((string)cell.Value).StartsWith("(" + type + ")"))
                {
                    dialog.Paramater = (string)cell.Tag;
                }
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    cell.Tag = dialog.Paramater;
                    cell.Value = "(" + PartsCustom + ")" + dialog.Name;
                }
            }
            else if (type == PartsCustomExternal)
            {
                CustomPropertySelectDialog dialog;

                dialog = new CustomPropertySelectDialog();
                dialog.Text = PartsCustomExternal;
                dialog.Initialize(LoadedExternalCustomPropertyNames);
                if (((string)cell.Value).StartsWith("(" + type + ")"))
                {
                    dialog.Paramater = (string)cell.Tag;
                }
                if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                {
                    cell.Tag = dialog.Paramater;
                    cell.Value = "(" + PartsCustomExternal + ")" + dialog.Name;
                }
            }
            else
            {
                cell.Tag = null;
            }

            return (cell.Tag != null);
        }

        /// <summary>
        /// "ParameterWithUnit_Length" becomes "Length"; a string without that prefix is returned as
        /// it is.
        /// </summary>
        private string GetParameterNameWithoutPrefix(string parameterNameWithPrefix)
        {
            const string Prefix = "ParameterWithUnit_";
            string parameterName = parameterNameWithPrefix;
            if (parameterNameWithPrefix.StartsWith(Prefix))
            {
                parameterName = parameterNameWithPrefix.Substring(Prefix.Length);
            }
            return parameterName;
        }

        /// <summary>
        /// Matches the whole string as Round, RoundUp or RoundDown applied to an inner expression
        /// plus a final digit from 0 to 4, and returns only the inner expression. Its components
        /// from StringConvert.DivStringFormat are concatenated by their Value. Because the inner
        /// group is greedy, "Round(a,b,2)" gives the inner text "a,b". Singleline lets the inner
        /// text span lines. A string that does not match gives an empty string.
        /// </summary>
        private string GetFormulaExpressionWithoutLinkParameter(string formulaExpressionWithLinkParameter)
        {
            Regex regex = new Regex(@"^(Round(?:Up|Down)?)\((.*),[0-4]\)$", RegexOptions.Singleline);
            Match m = regex.Match(formulaExpressionWithLinkParameter);
            if (m.Success && m.Groups.Count >= 3)
            {
                string formulaExp = m.Groups[2].Value;
                string formulaExpr = "";
                foreach (StringConvert.FormatComponent format in StringConvert.DivStringFormat(formulaExp))
                {
                    formulaExpr += (format.Value);
                }
                return formulaExpr;
            }
            return "";
        }

        /// <summary>
        /// Restores the saved splitter distance and first-column widths, using the current values
        /// as defaults. This runs on Shown, after the layout and DPI setup are complete.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.splitContainer.SplitterDistance = Application.Parameters.GetDots("RoomSpecificationSettingDialog.SplitterDistance", this.splitContainer.SplitterDistance, false);
            this.itemDataGridView.Columns[0].Width = Application.Parameters.GetDots("RoomSpecificationSettingDialog.ColumnsWidth", this.itemDataGridView.Columns[0].Width, false);
            this.equipmentItemDataGridView.Columns[0].Width = Application.Parameters.GetDots("RoomSpecificationSettingDialog.EquipmentColumnsWidth", this.equipmentItemDataGridView.Columns[0].Width, false);
        }

        /// <summary>
        /// Checks the classification only when closing with OK. It must be non-empty, must not be
        /// used by another setting and must not contain ".". Each failure shows an error, cancels
        /// the close and selects the text for correction. Cancel and Abort close without these
        /// checks.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (this.DialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.classificationValueBox.Value))
                {
                    Application.MessageBox.ShowError("分類名を入力してください。", this.Text);
                    e.Cancel = true;
                    this.classificationValueBox.SelectAll();
                }
                else if (this.usedClassificationNames != null && this.usedClassificationNames.Contains(this.classificationValueBox.Value))
                {
                    Application.MessageBox.ShowError("指定された分類名は既に使用されています。", this.Text);
                    e.Cancel = true;
                    this.classificationValueBox.SelectAll();
                }
                else
                {
                    if (this.classificationValueBox.Value.IndexOf(".") >= 0)
                    {
                        Application.MessageBox.ShowError(string.Format("分類名に'{0}'は使用できません。", "."), this.Text);
                        e.Cancel = true;
                        this.classificationValueBox.SelectAll();
                    }
                }
            }
        }

        /// <summary>
        /// Saves the layout on every close, whatever the dialog result.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            Application.Parameters.SetDots("RoomSpecificationSettingDialog.SplitterDistance", this.splitContainer.SplitterDistance);
            Application.Parameters.SetDots("RoomSpecificationSettingDialog.ColumnsWidth", this.itemDataGridView.Columns[0].Width);
            Application.Parameters.SetDots("RoomSpecificationSettingDialog.EquipmentColumnsWidth", this.equipmentItemDataGridView.Columns[0].Width);
        }

        /// <summary>
        /// Adds a free-text row with a unique default title, unticked. With nothing selected it is
        /// appended. With a fixed row selected it goes in at 3, directly below the three fixed
        /// rows. Otherwise it goes directly below the selection: selecting row 5 inserts at 6. The
        /// new title cell is then put into edit mode.
        /// </summary>
        private void AddItemButton_ButtonClick(object sender, EventArgs e)
        {
            int index = this.itemDataGridView.SelectedRowIndex;
            if (index < 0)
            {
                index = this.itemDataGridView.Rows.Add(GetNewTitle(), FreeText, "False");
            }
            else
            {
                if (IsItemFixRow(index))
                {
                    index = 3;
                }
                else
                {
                    index++;
                }
                this.itemDataGridView.Rows.Insert(index, GetNewTitle(), FreeText, "False");
            }
            this.itemDataGridView.Rows[index].Selected = true;
            this.itemDataGridView.CurrentCell = this.itemDataGridView[TitleColumnIndex, index];
            this.itemDataGridView.BeginEdit(true);

        }

        /// <summary>
        /// Reopens the dialog for the selected row, choosing the kind from the parenthesised label
        /// at the start of its type text. Text without such a label gives "", and ItemEdit then
        /// clears the Tag.
        /// </summary>
        private void EditItemButton_ButtonClick(object sender, EventArgs e)
        {
            if (itemDataGridView.SelectedRowIndex >= 0)
            {
                if (itemDataGridView.SelectedRowIndex < this.itemDataGridView.RowCount)
                {
                    DataGridViewCell cell;
                    string type;
                    cell = this.itemDataGridView[ItemTypeColumnIndex, itemDataGridView.SelectedRowIndex];
                    if (cell != null)
                    {
                        type = (string)this.itemDataGridView[ItemTypeColumnIndex, itemDataGridView.SelectedRowIndex].Value;
                        string dataType = "";
                        if (type.StartsWith("(" + RoomCustom + ")"))
                        {
                            dataType = RoomCustom;
                        }
                        else if (type.StartsWith("(" + RoomCustomExternal + ")"))
                        {
                            dataType = RoomCustomExternal;
                        }
                        else if (type.StartsWith("(" + RoomIfcInformation + ")"))
                        {
                            dataType = RoomIfcInformation;
                        }
                        else if (type.StartsWith("(" + Formula + ")"))
                        {
                            dataType = Formula;
                        }
                        else if (type.StartsWith("(" + ConditionalExpression + ")"))
                        {
                            dataType = ConditionalExpression;
                        }
                        ItemEdit(cell, dataType);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed rows cannot be removed. After a removal the row now at the same index is selected,
        /// or the last row when the removed one was last: deleting index 5 of 6 rows selects 4.
        /// </summary>
        private void DeleteItemButton_ButtonClick(object sender, EventArgs e)
        {
            int selectedRowIndex;

            selectedRowIndex = this.itemDataGridView.SelectedRowIndex;
            if (selectedRowIndex >= 0 && IsItemFixRow(selectedRowIndex) == false)
            {
                this.itemDataGridView.Rows.RemoveAt(selectedRowIndex);
                if (selectedRowIndex >= this.itemDataGridView.RowCount)
                {
                    selectedRowIndex = this.itemDataGridView.RowCount - 1;
                }
                if (selectedRowIndex >= 0)
                {
                    this.itemDataGridView.Rows[selectedRowIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// For fixed rows only the background of the total cell is painted and painting is marked
        /// handled, so no check box is drawn there.
        /// </summary>
        private void ItemDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            //対象ではないセルのチェックをキャンセルする
            if (e.ColumnIndex == TotalColumnIndex)
            {
                if (IsItemFixRow(e.RowIndex))
                {
                    e.PaintBackground(e.ClipBounds, e.State.HasFlag(DataGridViewElementStates.Selected));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs on every selection change. The edit button follows the row's Tag, and the delete
        /// button is disabled only on fixed rows.
        /// </summary>
        private void ItemDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            editItemButton.Enabled = IsItemEditableRow(itemDataGridView.SelectedRowIndex);
            deleteItemButton.Enabled = !IsItemFixRow(itemDataGridView.SelectedRowIndex);
        }

        /// <summary>
        /// Rejects an empty title, or one already used in either grid. Cancelling keeps the editor
        /// open. The comparison with the cell's current value lets an unchanged title pass.
        /// </summary>
        private void ItemDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == TitleColumnIndex)
            {
                string title = null;

                if (e.FormattedValue != null)
                {
                    title = e.FormattedValue.ToString();
                }

                if (string.IsNullOrEmpty(title))
                {
                    Application.MessageBox.ShowError("タイトル表示名を入力してください。", this.Text);
                    e.Cancel = true;
                }
                else
                {
                    ValleLia.Forms.Controls.DataGridView dataGridView = this.itemDataGridView;
                    if (title != (string)dataGridView[e.ColumnIndex, e.RowIndex].Value && IsUsedTitle(title))
                    {
                        Application.MessageBox.ShowError("指定されたタイトル表示名は既に使用されています。", this.Text);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// A new item type gives the row a fresh unique title. Custom and external properties take
        /// their property name, IFC information takes the name after the label, and a conditional
        /// expression takes the name after its label. A formula passes its current title through
        /// GetNewTitle, and ItemEdit then overwrites the title with the dialog's. Plain types use
        /// their label as the title base, and free text uses the default base.
        /// </summary>
        private void ItemDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == ItemTypeColumnIndex)
            {
                DataGridViewCell titleCell;
                DataGridViewCell typeCell;
                titleCell = this.itemDataGridView[TitleColumnIndex, e.RowIndex];
                typeCell = this.itemDataGridView[ItemTypeColumnIndex, e.RowIndex];
                if (typeCell.Tag != null)
                {
                    if (typeof(string).IsInstanceOfType(typeCell.Tag))
                    {
                        string type = (string)typeCell.Tag;
                        if (type.StartsWith("CustomProperty_"))
                        {
                            titleCell.Value = GetNewTitle(CustomPropertySetting.ToPropertyName(type));
                        }
                        else if (type.StartsWith("ExternalProperty_"))
                        {
                            titleCell.Value = GetNewTitle(ExternalProperties.ToName(type));
                        }
                        else if (type.StartsWith("Ifc"))
                        {
                            titleCell.Value = GetNewTitle(((string)typeCell.Value).Replace("(" + RoomIfcInformation + ")", ""));
                        }
                        else
                        {
                            titleCell.Value = GetNewTitle((string)titleCell.Value);
                        }
                    }
                    else
                    {
                        titleCell.Value = GetNewTitle(((string)typeCell.Value).Replace("(" + ConditionalExpression + ")", ""));
                    }
                    editItemButton.Enabled = true;
                }
                else
                {
                    //フリー文字列、部屋属性
                    string type;
                    type = (string)typeCell.Value;
                    if (type == FreeText)
                    {
                        titleCell.Value = GetNewTitle();
                    }
                    else
                    {
                        titleCell.Value = GetNewTitle(type);
                    }
                }
            }
        }

        /// <summary>
        /// The move is refused when any moved row or the target position is a fixed row, so the
        /// fixed rows stay at the top.
        /// </summary>
        private void ItemDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            foreach (int rowIndex in e.RowIndexes)
            {
                if (IsItemFixRow(rowIndex))
                {
                    e.RowsMove = false;
                }
            }
            if (IsItemFixRow(e.TargetRowIndex))
            {
                e.RowsMove = false;
            }
        }

        /// <summary>
        /// Refuses to start dragging when the selection includes a fixed row.
        /// </summary>
        private void ItemDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            foreach (int rowIndex in e.RowIndexes)
            {
                if (IsItemFixRow(rowIndex))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// When ItemEdit has already written the type cell through a dialog, the list's own
        /// assignment is cancelled so it cannot overwrite the Tag-backed text.
        /// </summary>
        private void ItemDataGridViewCell_ValueListSelecting(object sender, SelectingIndexEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;

            if (cell != null)
            {
                if (ItemEdit(cell, e.Value))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Disabling only greys out the equipment controls; the rows are kept, but
        /// GetRoomSpecificationSetting omits them while the box is unchecked.
        /// </summary>
        private void EquipmentCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.equipmentGroupBox.Enabled = this.equipmentCheckBox.Checked;
        }

        /// <summary>
        /// Adds a count row with a unique title based on the count label. Placement follows the
        /// room grid rule, with index 1 standing directly below the single fixed row.
        /// </summary>
        private void AddEquipmentItemButton_ButtonClick(object sender, EventArgs e)
        {
            int index;
            index = this.equipmentItemDataGridView.SelectedRowIndex;
            if (index < 0)
            {
                index = this.equipmentItemDataGridView.Rows.Add(GetNewTitle(PartsCount), PartsCount, "False");
            }
            else
            {
                if (IsEquipmentItemFixRow(index))
                {
                    index = 1;
                }
                else
                {
                    index++;
                }
                this.equipmentItemDataGridView.Rows.Insert(index, GetNewTitle(PartsCount), PartsCount, "False");
            }
            this.equipmentItemDataGridView.Rows[index].Selected = true;
            this.equipmentItemDataGridView.CurrentCell = this.equipmentItemDataGridView[TitleColumnIndex, index];
            this.equipmentItemDataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Reopens the equipment dialog chosen by the label at the start of the type text. Text
        /// without a label clears the Tag through EquipmentItemEdit.
        /// </summary>
        private void EditEquipmentItemButton_ButtonClick(object sender, EventArgs e)
        {
            if (equipmentItemDataGridView.SelectedRowIndex >= 0)
            {
                if (equipmentItemDataGridView.SelectedRowIndex < this.equipmentItemDataGridView.RowCount)
                {
                    DataGridViewCell cell;
                    string type;
                    cell = this.equipmentItemDataGridView[ItemTypeColumnIndex, equipmentItemDataGridView.SelectedRowIndex];
                    if (cell != null)
                    {
                        type = (string)this.equipmentItemDataGridView[ItemTypeColumnIndex, equipmentItemDataGridView.SelectedRowIndex].Value;
                        string dataType = "";
                        if (type.StartsWith("(" + PartsInfo + ")"))
                        {
                            dataType = PartsInfo;
                        }
                        else if (type.StartsWith("(" + PartsCustom + ")"))
                        {
                            dataType = PartsCustom;
                        }
                        else if (type.StartsWith("(" + PartsCustomExternal + ")"))
                        {
                            dataType = PartsCustomExternal;
                        }
                        EquipmentItemEdit(cell, dataType);
                    }
                }
            }
        }

        /// <summary>
        /// Same removal and reselection rule as the room grid, with the parts code row protected.
        /// </summary>
        private void DeleteEquipmentItemButton_ButtonClick(object sender, EventArgs e)
        {
            int selectedRowIndex;
            selectedRowIndex = this.equipmentItemDataGridView.SelectedRowIndex;
            if (selectedRowIndex >= 0 && IsEquipmentItemFixRow(selectedRowIndex) == false)
            {
                this.equipmentItemDataGridView.Rows.RemoveAt(selectedRowIndex);
                if (selectedRowIndex >= this.equipmentItemDataGridView.RowCount)
                {
                    selectedRowIndex = this.equipmentItemDataGridView.RowCount - 1;
                }
                if (selectedRowIndex >= 0)
                {
                    this.equipmentItemDataGridView.Rows[selectedRowIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// Closes with Abort, which OnFormClosing does not validate, so the caller can tell this
        /// close apart from OK and Cancel.
        /// </summary>
        private void SpuitEquipmentItemButton_ButtonClick(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// Hides the check box of the fixed parts code row's total cell, as for the room grid.
        /// </summary>
        private void EquipmentItemDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            //対象ではないセルのチェックをキャンセルする
            if (e.ColumnIndex == TotalColumnIndex)
            {
                if (IsEquipmentItemFixRow(e.RowIndex))
                {
                    e.PaintBackground(e.ClipBounds, e.State.HasFlag(DataGridViewElementStates.Selected));
                    e.Handled = true;
                }
            }
        }

        private void EquipmentItemDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            editEquipmentItemButton.Enabled = IsEquipmentItemEditableRow(equipmentItemDataGridView.SelectedRowIndex);
            deleteEquipmentItemButton.Enabled = !IsEquipmentItemFixRow(equipmentItemDataGridView.SelectedRowIndex);
        }

        /// <summary>
        /// Same title rules as the room grid, and uniqueness is again checked across both grids.
        /// </summary>
        private void EquipmentItemDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex == TitleColumnIndex)
            {
                string title = null;

                if (e.FormattedValue != null)
                {
                    title = e.FormattedValue.ToString();
                }

                if (string.IsNullOrEmpty(title))
                {
                    Application.MessageBox.ShowError("タイトル表示名を入力してください。", this.Text);
                    e.Cancel = true;
                }
                else
                {
                    ValleLia.Forms.Controls.DataGridView dataGridView = this.equipmentItemDataGridView;
                    if (title != (string)dataGridView[e.ColumnIndex, e.RowIndex].Value && IsUsedTitle(title))
                    {
                        Application.MessageBox.ShowError("指定されたタイトル表示名は既に使用されています。", this.Text);
                        e.Cancel = true;
                    }
                }
            }
        }

        private void EquipmentItemDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == ItemTypeColumnIndex)
            {
                DataGridViewCell titleCell;
                DataGridViewCell typeCell;
                titleCell = this.equipmentItemDataGridView[TitleColumnIndex, e.RowIndex];
                typeCell = this.equipmentItemDataGridView[ItemTypeColumnIndex, e.RowIndex];
                // The old title is cleared first so that GetNewTitle, which skips null titles,
                // does not count it as used; a row can then get back the same name.
                titleCell.Value = null;
                if (typeCell.Tag != null)
                {
                    string type = (string)typeCell.Tag;
                    if (type.StartsWith("CustomProperty_"))
                    {
                        titleCell.Value = GetNewTitle(CustomPropertySetting.ToPropertyName(type));
                    }
                    else if (type.StartsWith("ExternalProperty_"))
                    {
                        titleCell.Value = GetNewTitle(ExternalProperties.ToName(type));
                    }
                    else
                    {
                        // Parts info tags hold a plain name; the unit prefix is removed before the
                        // name is used as the title base.
                        titleCell.Value = GetNewTitle(GetParameterNameWithoutPrefix(type));
                    }
                    editEquipmentItemButton.Enabled = true;
                }
                else
                {
                    //フリー文字列、カウント
                    string type;
                    type = (string)typeCell.Value;
                    if (type == FreeText)
                    {
                        titleCell.Value = GetNewTitle();
                    }
                    else
                    {
                        titleCell.Value = GetNewTitle(type);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed rows can neither be moved nor used as a target, keeping the parts code row first.
        /// </summary>
        private void EquipmentItemDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            foreach (int rowIndex in e.RowIndexes)
            {
                if (IsEquipmentItemFixRow(rowIndex))
                {
                    e.RowsMove = false;
                }
            }
            if (IsEquipmentItemFixRow(e.TargetRowIndex))
            {
                e.RowsMove = false;
            }
        }

        /// <summary>
        /// Refuses to start dragging the parts code row.
        /// </summary>
        private void EquipmentItemDataGridView_RowsMoveStart(object sender, DataGridViewRowsMoveStartEventArgs e)
        {
            foreach (int rowIndex in e.RowIndexes)
            {
                if (IsEquipmentItemFixRow(rowIndex))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Cancels the list's own assignment when EquipmentItemEdit has already set the cell
        /// through a dialog.
        /// </summary>
        private void EquipmentItemDataGridViewCell_ValueListSelecting(object sender, SelectingIndexEventArgs e)
        {
            DataGridViewCell cell = sender as DataGridViewCell;
            if (cell != null)
            {
                if (EquipmentItemEdit(cell, e.Value))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Opens the target dialog without blocking, as a drop-down placed under the button. The
        /// dialog is given the document, the working target object itself rather than a copy, and
        /// the current automatic-collection choice.
        /// </summary>
        private void TargetMachineEquipmentButton_ButtonClick(object sender, EventArgs e)
        {
            Rectangle location;
            RoomSpecificationEquipmentTarget sourceTarget;
            PartsSearchTergetDialog dialog;

            sourceTarget = equipmentTarget;
            dialog = new ValleLia.Drawing.PartsSearchTergetDialog(this.Document, sourceTarget, autoRadioButton.Checked);
            location = ValleLia.Forms.ControlPaint.GetDropDownBounds(targetMachineEquipmentButton.RectangleToScreen(targetMachineEquipmentButton.ClientRectangle), dialog.Size);
            dialog.Bounds = location;
            dialog.Show(this);
        }


    }
}
