/*
 * Provides an OK/Cancel dialog listing the entries of a SettingsProvider as editable key and value
 * rows in a grid. SetData fills the grid and GetData writes every row back; values under keys
 * beginning with "RecentUserInfos.Info" are held as Base64-encoded UTF-8 text, so they are decoded
 * for display and re-encoded on the way back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    public class SettingsProviderDialog : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelbutton;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn valueColumn;
        
        private System.ComponentModel.Container components;

        public SettingsProviderDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsProviderDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelbutton = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            //
            // cancelbutton
            //
            resources.ApplyResources(this.cancelbutton, "cancelbutton");
            this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelbutton.Name = "cancelbutton";
            this.cancelbutton.UseVisualStyleBackColor = true;
            //
            // dataGridView
            //
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.valueColumn});
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            //
            // nameColumn
            //
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            //
            // valueColumn
            //
            this.valueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            //
            // SettingsProviderDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelbutton;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.cancelbutton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsProviderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shows every entry of settings as a row, key then value; the inverse of GetData.
        /// </summary>
        public void SetData(SettingsProvider settings)
        {
            // Clearing first lets SetData be called again without duplicating rows.
            dataGridView.Rows.Clear();
            foreach (string key in settings.Keys)
            {
                string text = settings[key];
                if (key.StartsWith("RecentUserInfos.Info") && !string.IsNullOrEmpty(text))
                {
                    // Empty values are left as they are, since there is nothing to decode.
                    text = Encoding.UTF8.GetString(Convert.FromBase64String(text));
                }
                dataGridView.Rows.Add(key, text);
            }
        }

        public void GetData(SettingsProvider settings)
        {
            int row;
            for (row = 0; row < dataGridView.Rows.Count; row++)
            {
                string key = (string)dataGridView.Rows[row].Cells[0].Value;
                string text = (string)dataGridView.Rows[row].Cells[1].Value;
                // Only keys with the prefix SetData decodes are re-encoded, so such text
                // round-trips; e.g. "abc" is stored as "YWJj".
                if (key != null && key.StartsWith("RecentUserInfos.Info"))
                {
                    text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
                }
                // Each row's key is assigned in turn, so a key already present receives the row's
                // current text.
                settings[key] = text;
            }
        }

    }
}
