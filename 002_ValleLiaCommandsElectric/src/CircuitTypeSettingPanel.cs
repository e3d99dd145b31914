/*
 * Shows one grid row for each entry of the "ExtendedDecoration" value list, with an image and a
 * name, and converts between those rows and an ElectricCircuitTypeSetting. Each row's Tag holds
 * the list item's value string, which both property accessors parse into an ElectricCircuitType to
 * find the matching name. ImportSettings loads a setting from the document's database settings and
 * pushes it into the grid through the CircuitTypeSetting setter. ExportSettings reads the grid
 * back through the getter and saves the result under the same key prefix. The setter can only fill
 * rows the constructor has already created.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;


namespace ValleLia.Commands.Electric
{
    #region CircuitTypeSettingPanel
    /// <summary>
    /// This panel edit ElectricCircuitTypeSetting.
    /// </summary>
    public class CircuitTypeSettingPanel : UserControl, ILocalSettingsPanel
    {

        /// <summary>
        /// Column 0 holds the image and column 1 the name, which is the only cell the
        /// CircuitTypeSetting property reads and writes.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView settingDataGridView;
        private DataGridViewImageColumn imageColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private System.ComponentModel.Container components = null;
        
        #region Constructor and function of Disposing
        
        /// <summary>
        /// The constructor
        /// </summary>
        public CircuitTypeSettingPanel()
        {
            // If anything during construction throws, the catch disposes the control and rethrows,
            // so a partly built panel is released before the exception leaves.
            try
            {
	            InitializeComponent();
	
	            Application.DpiHelper.SetupDefaultFont(this);	// Setup of font

                // When this list is absent, the grid stays empty and the getter returns a new
                // setting with no names assigned.
                ValueList vlist = Application.ValueLists["ExtendedDecoration"];

                if (vlist != null)
                {
                    foreach (ValueListItem item in vlist)
                    {
                        int rowIndex = settingDataGridView.Rows.Add();
                        // The image key is the item's value with a fixed prefix, so a value "X"
                        // looks up "Text.ExtendedDecoration.X".
                        string imagetext = "Text.ExtendedDecoration." + item.Value;

                        // The raw value string stored here is what both accessors parse back into
                        // an ElectricCircuitType, and rows whose tag is empty are skipped by both.
                        settingDataGridView.Rows[rowIndex].Tag = item.Value;
                        settingDataGridView.Rows[rowIndex].Cells[0].Value = Application.OtherImages[imagetext];
                        settingDataGridView.Rows[rowIndex].Cells[1].Value = item.Name;
                    }
                }
                GC.KeepAlive(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }   
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// The required method to support the designer
        /// The content of this method is edited on the code editor, it is not corrected.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CircuitTypeSettingPanel));
            this.settingDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.imageColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.settingDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // settingDataGridView
            // 
            resources.ApplyResources(this.settingDataGridView, "settingDataGridView");
            this.settingDataGridView.AllowUserToAddRows = false;
            this.settingDataGridView.AllowUserToResizeRows = false;
            this.settingDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.settingDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.settingDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.imageColumn,
            this.nameColumn});
            this.settingDataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.settingDataGridView.MultiSelect = false;
            this.settingDataGridView.Name = "settingDataGridView";
            this.settingDataGridView.NotSelectColumns = new int[0];
            this.settingDataGridView.RowHeadersVisible = false;
            this.settingDataGridView.RowsDownButton = null;
            this.settingDataGridView.RowsUpButton = null;
            this.settingDataGridView.RowTemplate.Height = 20;
            this.settingDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // imageColumn
            // 
            this.imageColumn.FillWeight = 50.76142F;
            resources.ApplyResources(this.imageColumn, "imageColumn");
            this.imageColumn.Name = "imageColumn";
            this.imageColumn.ReadOnly = true;
            this.imageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CircuitTypeSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.settingDataGridView);
            this.Name = "CircuitTypeSettingPanel";
            ((System.ComponentModel.ISupportInitialize)(this.settingDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// The value of the panel, get only.
        /// </summary>
        public ElectricCircuitTypeSetting CircuitTypeSetting
        {
            get
            {
                // Built fresh on every read, so circuit types whose row has a blank name are left
                // as the new object has them.
                ElectricCircuitTypeSetting circuitTypeSetting = new ElectricCircuitTypeSetting();

                foreach (DataGridViewRow row in settingDataGridView.Rows)
                {
                    string tag = row.Tag as string;
                    if (string.IsNullOrEmpty(tag))
                    {
                        continue;
                    }

                    ElectricCircuitType circuitType = StringConvert.ToEnum<ElectricCircuitType>(tag);

                    string name = row.Cells[1].Value as string;
                    // Blank names are skipped rather than stored as empty strings.
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    circuitTypeSetting.set_Name(circuitType, name);
                }
                GC.KeepAlive(this);
                return circuitTypeSetting;
            }
            set
            {
                foreach (DataGridViewRow row in settingDataGridView.Rows)
                {
                    string tag = row.Tag as string;
                    if (string.IsNullOrEmpty(tag))
                    {
                        continue;
                    }

                    ElectricCircuitType circuitType = StringConvert.ToEnum<ElectricCircuitType>(tag);
                    // An empty name in the incoming setting leaves the row's current text
                    // unchanged, so an import cannot blank out the name the constructor filled in
                    // from the value list.
                    if( string.IsNullOrEmpty( value.get_Name(circuitType)))
                    {
                        continue;
                    }
                    row.Cells[1].Value = value.get_Name(circuitType);
                }
                GC.KeepAlive(this);
            }
        }
        #region ILocalSettings method

        /// <summary>
        /// The function loads the setting from the document data to controls.
        /// </summary>
        /// <param name="data"></param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            ElectricCircuitTypeSetting sett = new ElectricCircuitTypeSetting();

            // This prefix must match the one in ExportSettings so that a save and a later load
            // address the same keys.
            sett.Load(data.DatabaseSettings, "ElectricCircuitTypeSetting.");

            CircuitTypeSetting = sett;
        }
        /// <summary>
        /// The function exports the setting from the controls to the document data.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Each read of the property builds a new setting from the grid's current rows, so any
            // edits made in the grid are what gets saved.
            CircuitTypeSetting.Save(data.DatabaseSettings,"ElectricCircuitTypeSetting.");
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The function being called when the setting dialog is opened or updated.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        
        }

        /// <summary>
        /// The function being called when the panel has a sending message.
        /// </summary>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }
        #endregion
        #region The function of Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool disposing )
        {
            // Owned components are disposed only on explicit disposal, while the finalizer path
            // just forwards false to the base class.
            if( disposing )
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    // Placed in finally so base disposal still runs when disposing the components
                    // throws.
                    base.Dispose( true );
                }
            }
            else
            {
                base.Dispose( false );
            }
        }
        #endregion
    }
    #endregion
}
