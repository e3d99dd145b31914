/*
 * Builds the parts search panel's controls and exposes its mode switches and its search key.
 * InitializeComponent creates the grid, the four mode panels and the search buttons, and wires
 * their events. Each mode property then stores its flag and shows or hides the matching panel. The
 * modes do not depend on each other, so several panels can be visible at once. SearchKey reads and
 * writes the key box, and the sleeve-check property scans dataTable row by row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Drawing
{
    public partial class PartsSearchPanel : UserControl
    {
        /// <summary>
        /// Every container is suspended before its children are set up and is resumed only at the
        /// end, so layout runs once. For most controls ApplyResources comes first, so the explicit
        /// settings that follow it take precedence. The seven connect-inspect boxes share one
        /// CheckedChanged handler, and so do the three comparison boxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelMsg2 = new System.Windows.Forms.Label();
            this.labelMsg1 = new System.Windows.Forms.Label();
            this.dataGridViewParts = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelConnectInspect = new System.Windows.Forms.Panel();
            this.buttonConnectInspectExclude = new ValleLia.Forms.Controls.SplitFlatButton();
            this.buttonConnectInspectUpdate = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxConnectInspectParts = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectInspectSize = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectInspectWarning = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectInspectOk = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectInspectPosition = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectInspectNg = new System.Windows.Forms.CheckBox();
            this.checkBoxConnectInspectPurpuse = new System.Windows.Forms.CheckBox();
            this.panelFireCompartmentCheck = new System.Windows.Forms.Panel();
            this.flatButtonReaffirm = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxPenetrationNg = new System.Windows.Forms.CheckBox();
            this.checkBoxPenetrationUnconfirmed = new System.Windows.Forms.CheckBox();
            this.panelSleeveCheck = new System.Windows.Forms.Panel();
            this.checkBoxNg = new System.Windows.Forms.CheckBox();
            this.checkBoxBeam = new System.Windows.Forms.CheckBox();
            this.checkBoxUnconfirmed = new System.Windows.Forms.CheckBox();
            this.checkBoxPolymesh = new System.Windows.Forms.CheckBox();
            this.panelDrawingsComparison = new System.Windows.Forms.Panel();
            this.buttonDrawingsComparison = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxAdd = new System.Windows.Forms.CheckBox();
            this.checkBoxDelete = new System.Windows.Forms.CheckBox();
            this.checkBoxEdit = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonClear = new ValleLia.Forms.Controls.FlatButton();
            this.labelTotal = new System.Windows.Forms.Label();
            this.buttonAllClear = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAllSelect = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSearch = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonIndicated = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonKeyword = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonTerget = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxKey = new ValleLia.Forms.Controls.ValueBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.contextMenuConnectInspectExclude = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuItemConnectInspectAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParts)).BeginInit();
            this.panelConnectInspect.SuspendLayout();
            this.panelFireCompartmentCheck.SuspendLayout();
            this.panelSleeveCheck.SuspendLayout();
            this.panelDrawingsComparison.SuspendLayout();
            this.panel2.SuspendLayout();
            this.contextMenuConnectInspectExclude.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.labelMsg2);
            this.panel1.Controls.Add(this.labelMsg1);
            this.panel1.Controls.Add(this.dataGridViewParts);
            this.panel1.Controls.Add(this.panelConnectInspect);
            this.panel1.Controls.Add(this.panelFireCompartmentCheck);
            this.panel1.Controls.Add(this.panelSleeveCheck);
            this.panel1.Controls.Add(this.panelDrawingsComparison);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Name = "panel1";
            // 
            // labelMsg2
            // 
            resources.ApplyResources(this.labelMsg2, "labelMsg2");
            this.labelMsg2.BackColor = System.Drawing.SystemColors.Window;
            this.labelMsg2.Name = "labelMsg2";
            // 
            // labelMsg1
            // 
            resources.ApplyResources(this.labelMsg1, "labelMsg1");
            this.labelMsg1.BackColor = System.Drawing.SystemColors.Window;
            this.labelMsg1.Name = "labelMsg1";
            // 
            // dataGridViewParts
            // 
            resources.ApplyResources(this.dataGridViewParts, "dataGridViewParts");
            this.dataGridViewParts.AllowUserToAddRows = false;
            this.dataGridViewParts.AllowUserToDeleteRows = false;
            this.dataGridViewParts.AllowUserToResizeColumns = false;
            this.dataGridViewParts.AllowUserToResizeRows = false;
            this.dataGridViewParts.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewParts.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewParts.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewParts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewParts.ColumnHeadersVisible = false;
            this.dataGridViewParts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.dataGridViewParts.Name = "dataGridViewParts";
            this.dataGridViewParts.NotSelectColumns = new int[] {
        0,
        1};
            this.dataGridViewParts.RowHeadersVisible = false;
            this.dataGridViewParts.RowHeightTemplate = 100;
            this.dataGridViewParts.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewParts.ShowCellToolTips = false;
            this.dataGridViewParts.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewParts_NotSelectColumnCellClick);
            this.dataGridViewParts.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewParts_CellPainting);
            this.dataGridViewParts.SelectionChanged += new System.EventHandler(this.dataGridViewParts_SelectionChanged);
            this.dataGridViewParts.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.dataGridViewParts_SortCompare);
            this.dataGridViewParts.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridViewParts_MouseDown);
            this.dataGridViewParts.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridViewParts_MouseUp);
            this.dataGridViewParts.Resize += new System.EventHandler(this.dataGridViewParts_Resize);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // panelConnectInspect
            // 
            resources.ApplyResources(this.panelConnectInspect, "panelConnectInspect");
            this.panelConnectInspect.Controls.Add(this.buttonConnectInspectExclude);
            this.panelConnectInspect.Controls.Add(this.buttonConnectInspectUpdate);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectParts);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectSize);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectWarning);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectOk);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectPosition);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectNg);
            this.panelConnectInspect.Controls.Add(this.checkBoxConnectInspectPurpuse);
            this.panelConnectInspect.Name = "panelConnectInspect";
            // 
            // buttonConnectInspectExclude
            // 
            resources.ApplyResources(this.buttonConnectInspectExclude, "buttonConnectInspectExclude");
            this.buttonConnectInspectExclude.FlatStyle = false;
            this.buttonConnectInspectExclude.HelpTopic = null;
            this.buttonConnectInspectExclude.Name = "buttonConnectInspectExclude";
            this.buttonConnectInspectExclude.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.buttonConnectInspectExclude.DropDownButtonClick += new System.EventHandler(this.ButtonConnectInspectExclude_DropDownButtonClick);
            this.buttonConnectInspectExclude.ButtonClick += new System.EventHandler(this.ButtonConnectInspectExclude_ButtonClick);
            // 
            // buttonConnectInspectUpdate
            // 
            resources.ApplyResources(this.buttonConnectInspectUpdate, "buttonConnectInspectUpdate");
            this.buttonConnectInspectUpdate.ButtonImageKey = "Cmd.Drawing.ConnectInspect";
            this.buttonConnectInspectUpdate.FlatStyle = false;
            this.buttonConnectInspectUpdate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonConnectInspectUpdate.Name = "buttonConnectInspectUpdate";
            this.buttonConnectInspectUpdate.ShowImage = true;
            this.buttonConnectInspectUpdate.ButtonClick += new System.EventHandler(this.ButtonConnectInspectUpdate_ButtonClick);
            // 
            // checkBoxConnectInspectParts
            // 
            resources.ApplyResources(this.checkBoxConnectInspectParts, "checkBoxConnectInspectParts");
            this.checkBoxConnectInspectParts.Name = "checkBoxConnectInspectParts";
            this.checkBoxConnectInspectParts.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectParts.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // checkBoxConnectInspectSize
            // 
            resources.ApplyResources(this.checkBoxConnectInspectSize, "checkBoxConnectInspectSize");
            this.checkBoxConnectInspectSize.Name = "checkBoxConnectInspectSize";
            this.checkBoxConnectInspectSize.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectSize.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // checkBoxConnectInspectWarning
            // 
            resources.ApplyResources(this.checkBoxConnectInspectWarning, "checkBoxConnectInspectWarning");
            this.checkBoxConnectInspectWarning.Name = "checkBoxConnectInspectWarning";
            this.checkBoxConnectInspectWarning.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectWarning.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // checkBoxConnectInspectOk
            // 
            resources.ApplyResources(this.checkBoxConnectInspectOk, "checkBoxConnectInspectOk");
            this.checkBoxConnectInspectOk.Name = "checkBoxConnectInspectOk";
            this.checkBoxConnectInspectOk.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectOk.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // checkBoxConnectInspectPosition
            // 
            resources.ApplyResources(this.checkBoxConnectInspectPosition, "checkBoxConnectInspectPosition");
            this.checkBoxConnectInspectPosition.Name = "checkBoxConnectInspectPosition";
            this.checkBoxConnectInspectPosition.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectPosition.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // checkBoxConnectInspectNg
            // 
            resources.ApplyResources(this.checkBoxConnectInspectNg, "checkBoxConnectInspectNg");
            this.checkBoxConnectInspectNg.Name = "checkBoxConnectInspectNg";
            this.checkBoxConnectInspectNg.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectNg.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // checkBoxConnectInspectPurpuse
            // 
            resources.ApplyResources(this.checkBoxConnectInspectPurpuse, "checkBoxConnectInspectPurpuse");
            this.checkBoxConnectInspectPurpuse.Name = "checkBoxConnectInspectPurpuse";
            this.checkBoxConnectInspectPurpuse.UseVisualStyleBackColor = true;
            this.checkBoxConnectInspectPurpuse.CheckedChanged += new System.EventHandler(this.CheckBoxConnectInspect_CheckedChanged);
            // 
            // panelFireCompartmentCheck
            // 
            resources.ApplyResources(this.panelFireCompartmentCheck, "panelFireCompartmentCheck");
            this.panelFireCompartmentCheck.Controls.Add(this.flatButtonReaffirm);
            this.panelFireCompartmentCheck.Controls.Add(this.checkBoxPenetrationNg);
            this.panelFireCompartmentCheck.Controls.Add(this.checkBoxPenetrationUnconfirmed);
            this.panelFireCompartmentCheck.Name = "panelFireCompartmentCheck";
            // 
            // flatButtonReaffirm
            // 
            resources.ApplyResources(this.flatButtonReaffirm, "flatButtonReaffirm");
            this.flatButtonReaffirm.ButtonImageKey = "Reconfirmation";
            this.flatButtonReaffirm.ForeColor = System.Drawing.SystemColors.ControlText;
            this.flatButtonReaffirm.Name = "flatButtonReaffirm";
            this.flatButtonReaffirm.ShowImage = true;
            this.flatButtonReaffirm.ButtonClick += new System.EventHandler(this.FlatButtonReaffirm_ButtonClick);
            // 
            // checkBoxPenetrationNg
            // 
            resources.ApplyResources(this.checkBoxPenetrationNg, "checkBoxPenetrationNg");
            this.checkBoxPenetrationNg.Name = "checkBoxPenetrationNg";
            this.checkBoxPenetrationNg.UseVisualStyleBackColor = true;
            this.checkBoxPenetrationNg.CheckedChanged += new System.EventHandler(this.CheckBoxPenetrationNg_CheckedChanged);
            // 
            // checkBoxPenetrationUnconfirmed
            // 
            resources.ApplyResources(this.checkBoxPenetrationUnconfirmed, "checkBoxPenetrationUnconfirmed");
            this.checkBoxPenetrationUnconfirmed.Name = "checkBoxPenetrationUnconfirmed";
            this.checkBoxPenetrationUnconfirmed.UseVisualStyleBackColor = true;
            this.checkBoxPenetrationUnconfirmed.CheckedChanged += new System.EventHandler(this.CheckBoxPenetrationUnconfirmed_CheckedChanged);
            // 
            // panelSleeveCheck
            // 
            resources.ApplyResources(this.panelSleeveCheck, "panelSleeveCheck");
            this.panelSleeveCheck.Controls.Add(this.checkBoxNg);
            this.panelSleeveCheck.Controls.Add(this.checkBoxBeam);
            this.panelSleeveCheck.Controls.Add(this.checkBoxUnconfirmed);
            this.panelSleeveCheck.Controls.Add(this.checkBoxPolymesh);
            this.panelSleeveCheck.Name = "panelSleeveCheck";
            // 
            // checkBoxNg
            // 
            resources.ApplyResources(this.checkBoxNg, "checkBoxNg");
            this.checkBoxNg.Name = "checkBoxNg";
            this.checkBoxNg.UseVisualStyleBackColor = true;
            this.checkBoxNg.CheckedChanged += new System.EventHandler(this.checkBoxNg_CheckedChanged);
            // 
            // checkBoxBeam
            // 
            resources.ApplyResources(this.checkBoxBeam, "checkBoxBeam");
            this.checkBoxBeam.Name = "checkBoxBeam";
            this.checkBoxBeam.UseVisualStyleBackColor = true;
            this.checkBoxBeam.CheckedChanged += new System.EventHandler(this.checkBoxBeam_CheckedChanged);
            // 
            // checkBoxUnconfirmed
            // 
            resources.ApplyResources(this.checkBoxUnconfirmed, "checkBoxUnconfirmed");
            this.checkBoxUnconfirmed.Name = "checkBoxUnconfirmed";
            this.checkBoxUnconfirmed.UseVisualStyleBackColor = true;
            this.checkBoxUnconfirmed.CheckedChanged += new System.EventHandler(this.checkBoxUnconfirmed_CheckedChanged);
            // 
            // checkBoxPolymesh
            // 
            resources.ApplyResources(this.checkBoxPolymesh, "checkBoxPolymesh");
            this.checkBoxPolymesh.Name = "checkBoxPolymesh";
            this.checkBoxPolymesh.UseVisualStyleBackColor = true;
            this.checkBoxPolymesh.CheckedChanged += new System.EventHandler(this.checkBoxPolymesh_CheckedChanged);
            // 
            // panelDrawingsComparison
            // 
            resources.ApplyResources(this.panelDrawingsComparison, "panelDrawingsComparison");
            this.panelDrawingsComparison.Controls.Add(this.buttonDrawingsComparison);
            this.panelDrawingsComparison.Controls.Add(this.checkBoxAdd);
            this.panelDrawingsComparison.Controls.Add(this.checkBoxDelete);
            this.panelDrawingsComparison.Controls.Add(this.checkBoxEdit);
            this.panelDrawingsComparison.Name = "panelDrawingsComparison";
            // 
            // buttonDrawingsComparison
            // 
            resources.ApplyResources(this.buttonDrawingsComparison, "buttonDrawingsComparison");
            this.buttonDrawingsComparison.ButtonImageKey = "Cmd.Common.Copy.SelectBasePointMode";
            this.buttonDrawingsComparison.Name = "buttonDrawingsComparison";
            this.buttonDrawingsComparison.ShowImage = true;
            this.buttonDrawingsComparison.ButtonClick += new System.EventHandler(this.buttonDrawingsComparison_ButtonClick);
            // 
            // checkBoxAdd
            // 
            resources.ApplyResources(this.checkBoxAdd, "checkBoxAdd");
            this.checkBoxAdd.Name = "checkBoxAdd";
            this.checkBoxAdd.UseVisualStyleBackColor = true;
            this.checkBoxAdd.CheckedChanged += new System.EventHandler(this.checkBoxDrawingsComparison_CheckedChanged);
            // 
            // checkBoxDelete
            // 
            resources.ApplyResources(this.checkBoxDelete, "checkBoxDelete");
            this.checkBoxDelete.Name = "checkBoxDelete";
            this.checkBoxDelete.UseVisualStyleBackColor = true;
            this.checkBoxDelete.CheckedChanged += new System.EventHandler(this.checkBoxDrawingsComparison_CheckedChanged);
            // 
            // checkBoxEdit
            // 
            resources.ApplyResources(this.checkBoxEdit, "checkBoxEdit");
            this.checkBoxEdit.Name = "checkBoxEdit";
            this.checkBoxEdit.UseVisualStyleBackColor = true;
            this.checkBoxEdit.CheckedChanged += new System.EventHandler(this.checkBoxDrawingsComparison_CheckedChanged);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.buttonClear);
            this.panel2.Controls.Add(this.labelTotal);
            this.panel2.Name = "panel2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.DimGray;
            this.label2.Name = "label2";
            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.ButtonImageKey = "Delete";
            this.buttonClear.ForeColor = System.Drawing.Color.DimGray;
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.ShowImage = true;
            this.buttonClear.ButtonClick += new System.EventHandler(this.buttonClear_Click);
            // 
            // labelTotal
            // 
            resources.ApplyResources(this.labelTotal, "labelTotal");
            this.labelTotal.ForeColor = System.Drawing.Color.DimGray;
            this.labelTotal.Name = "labelTotal";
            // 
            // buttonAllClear
            // 
            resources.ApplyResources(this.buttonAllClear, "buttonAllClear");
            this.buttonAllClear.FlatStyle = false;
            this.buttonAllClear.Name = "buttonAllClear";
            this.buttonAllClear.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllClear.ButtonClick += new System.EventHandler(this.buttonAllClear_Click);
            // 
            // buttonAllSelect
            // 
            resources.ApplyResources(this.buttonAllSelect, "buttonAllSelect");
            this.buttonAllSelect.FlatStyle = false;
            this.buttonAllSelect.Name = "buttonAllSelect";
            this.buttonAllSelect.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAllSelect.ButtonClick += new System.EventHandler(this.buttonAllSelect_Click);
            // 
            // buttonSearch
            // 
            resources.ApplyResources(this.buttonSearch, "buttonSearch");
            this.buttonSearch.FlatStyle = false;
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSearch.ButtonClick += new System.EventHandler(this.ButtonSearch_ButtonClick);
            // 
            // flatButtonIndicated
            // 
            resources.ApplyResources(this.flatButtonIndicated, "flatButtonIndicated");
            this.flatButtonIndicated.DropDownButton = true;
            this.flatButtonIndicated.Name = "flatButtonIndicated";
            this.flatButtonIndicated.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonIndicated.ButtonClick += new System.EventHandler(this.FlatButtonIndicated_Click);
            // 
            // flatButtonKeyword
            // 
            resources.ApplyResources(this.flatButtonKeyword, "flatButtonKeyword");
            this.flatButtonKeyword.DropDownButton = true;
            this.flatButtonKeyword.Name = "flatButtonKeyword";
            this.flatButtonKeyword.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonKeyword.ButtonClick += new System.EventHandler(this.FlatButtonKeyword_Click);
            // 
            // flatButtonTerget
            // 
            resources.ApplyResources(this.flatButtonTerget, "flatButtonTerget");
            this.flatButtonTerget.DropDownButton = true;
            this.flatButtonTerget.Name = "flatButtonTerget";
            this.flatButtonTerget.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonTerget.ButtonClick += new System.EventHandler(this.FlatButtonTerget_Click);
            // 
            // valueBoxKey
            // 
            resources.ApplyResources(this.valueBoxKey, "valueBoxKey");
            this.valueBoxKey.Name = "valueBoxKey";
            this.valueBoxKey.Style = ValleLia.Forms.Controls.ValueBoxStyle.Search;
            this.valueBoxKey.DropDown += new System.EventHandler(this.ValueBoxKey_DropDown);
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "PartsSearchPanel";
            // 
            // contextMenuConnectInspectExclude
            // 
            resources.ApplyResources(this.contextMenuConnectInspectExclude, "contextMenuConnectInspectExclude");
            this.contextMenuConnectInspectExclude.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenuItemConnectInspectAdd});
            this.contextMenuConnectInspectExclude.Name = "contextConnectInspectExclude";
            this.contextMenuConnectInspectExclude.ShowImageMargin = false;
            this.contextMenuConnectInspectExclude.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuConnectInspectExclude_Opening);
            // 
            // contextMenuItemConnectInspectAdd
            // 
            resources.ApplyResources(this.contextMenuItemConnectInspectAdd, "contextMenuItemConnectInspectAdd");
            this.contextMenuItemConnectInspectAdd.Name = "contextMenuItemConnectInspectAdd";
            this.contextMenuItemConnectInspectAdd.Click += new System.EventHandler(this.ContextMenuItemConnectInspectAdd_Click);
            //
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonAllClear);
            this.Controls.Add(this.buttonAllSelect);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.flatButtonIndicated);
            this.Controls.Add(this.flatButtonKeyword);
            this.Controls.Add(this.flatButtonTerget);
            this.Controls.Add(this.valueBoxKey);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.panel1);
            this.Name = "PartsSearchPanel";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParts)).EndInit();
            this.panelConnectInspect.ResumeLayout(false);
            this.panelFireCompartmentCheck.ResumeLayout(false);
            this.panelSleeveCheck.ResumeLayout(false);
            this.panelDrawingsComparison.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.contextMenuConnectInspectExclude.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public string SearchKey
        {
            get
            {
                // The value is trimmed on every read, so spaces typed into the box never reach the
                // caller.
                string result = this.valueBoxKey.Value.Trim();
                // Keeps this control reachable until the read of its child box has finished.
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // The value is trimmed on the way in, and the getter trims again, so the key never
                // carries surrounding spaces. A null value throws here.
                this.valueBoxKey.Value = value.Trim();
                GC.KeepAlive(this);
            }
        }

        public bool DrawingsComperisonMode
        {
            get
            {
                return this.drawingsComparisonMode;
            }
            set
            {
                // The flag and the panel's visibility are always set together. Assigning the field
                // directly would leave the section shown or hidden out of step with the mode.
                this.drawingsComparisonMode = value;
                this.panelDrawingsComparison.Visible = value;
                GC.KeepAlive(this);
            }
        }

        public bool SleeveCheckMode
        {
            get
            {
                return this.sleeveCheckMode;
            }
            set
            {
                // Like the other mode setters, this keeps the flag and the panel in step and
                // leaves the other modes as they are.
                this.sleeveCheckMode = value;
                this.panelSleeveCheck.Visible = value;
                GC.KeepAlive(this);
            }
        }

        public bool FireCompartmentMode
        {
            get
            {
                return this.fireCompartmentMode;
            }
            set
            {
                this.fireCompartmentMode = value;
                this.panelFireCompartmentCheck.Visible = value;
                GC.KeepAlive(this);
            }
        }

        public bool ConnectInspectMode
        {
            get
            {
                return this.connectInspectMode;
            }
            set
            {
                this.connectInspectMode = value;
                this.panelConnectInspect.Visible = value;
                // The exclude menu is attached to the grid only while this mode is on, and turning
                // the mode off detaches it again.
                this.dataGridViewParts.ContextMenuStrip = (value ? this.contextMenuConnectInspectExclude : null);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// True as soon as any row holds a sleeve-check item whose idle update flag is set. An
        /// empty table gives false.
        /// </summary>
        public bool IsUpdateSearchItemOfSleeveChecksInIdle
        {
            get
            {
                // The loop stops at the first match, so its cost depends on where the first
                // flagged row is. Null rows are passed over.
                for (int i = 0; i < this.dataTable.Rows.Count; i++)
                {
                    DataRow row = this.dataTable.Rows[i];
                    if (row != null)
                    {
                        // Column 1 holds the search item. Rows with any other item type are
                        // skipped.
                        PartsSearchPanel.SearchItemOfSleeveCheck searchItemOfSleeveCheck = row[1] as PartsSearchPanel.SearchItemOfSleeveCheck;
                        if (searchItemOfSleeveCheck != null && searchItemOfSleeveCheck.UpdaterRbberCreateItemsInIdle)
                        {
                            return true;
                        }
                    }
                }
                // Reached only when no row matched.
                GC.KeepAlive(this);
                return false;
            }
        }
    }
}
