/*
 * Lays out and wires the parts search dialog, keeps its list or table display mode, and supplies
 * the search databases it queries. The layout method applies positions and texts from the form's
 * resources and hooks every button, grid and list event to its handler. TableMode keeps the
 * current mode in the display button's image key and mirrors it into partsListView. The database
 * properties each create a PartsSearchDatabase on first access and cache it in a backing field.
 * PartsSearchDatabaseSystem picks one of the three language-specific system sets; the user, maker
 * and sharing sets each wrap a single path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class PartsSearchDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// BeginInit and SuspendLayout calls at the top are paired with EndInit and ResumeLayout at
        /// the end, so layout runs once after every control is configured. The display button
        /// starts with the TableMode image key, so the TableMode property reads false until its
        /// setter is used. columnCountValueBox starts at its second resource item.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchDialog));
            this.mainSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.arrowPictureBox = new System.Windows.Forms.PictureBox();
            this.thumbnailPictureBox = new System.Windows.Forms.PictureBox();
            this.pageLabel = new ValleLia.Forms.Controls.Label();
            this.nextEntityButton = new ValleLia.Forms.Controls.FlatButton();
            this.propertiesDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.propertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.propertyContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.allCopyContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nameCopyContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.valueCopyContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prevEntityButton = new ValleLia.Forms.Controls.FlatButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.partsListView = new ValleLia.Forms.Controls.PartsListView();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.samePartsReplaceGroupBox = new System.Windows.Forms.GroupBox();
            this.selectPartsReplaceRadioButton = new System.Windows.Forms.RadioButton();
            this.samePartsReplaceRadioButton = new System.Windows.Forms.RadioButton();
            this.completeLabel = new System.Windows.Forms.Label();
            this.resultCountLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.runningLabel = new System.Windows.Forms.Label();
            this.progressPictureBox = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.displayModeButton = new ValleLia.Forms.Controls.FlatButton();
            this.deleteConditionButton = new ValleLia.Forms.Controls.FlatButton();
            this.addConditionButton = new ValleLia.Forms.Controls.FlatButton();
            this.addKeywordButton = new ValleLia.Forms.Controls.FlatButton();
            this.settingButton = new ValleLia.Forms.Controls.FlatButton();
            this.searchButton = new ValleLia.Forms.Controls.FlatButton();
            this.columnCountValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.conditionDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.keywordValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.clearButton = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.arrowPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.thumbnailPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertiesDataGridView)).BeginInit();
            this.propertyContextMenu.SuspendLayout();
            this.panel2.SuspendLayout();
            this.samePartsReplaceGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.conditionDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mainSplitContainer
            // 
            resources.ApplyResources(this.mainSplitContainer, "mainSplitContainer");
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.Name = "mainSplitContainer";
            // 
            // mainSplitContainer.Panel1
            // 
            resources.ApplyResources(this.mainSplitContainer.Panel1, "mainSplitContainer.Panel1");
            this.mainSplitContainer.Panel1.Controls.Add(this.panel1);
            // 
            // mainSplitContainer.Panel2
            // 
            resources.ApplyResources(this.mainSplitContainer.Panel2, "mainSplitContainer.Panel2");
            this.mainSplitContainer.Panel2.Controls.Add(this.panel2);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.arrowPictureBox);
            this.panel1.Controls.Add(this.thumbnailPictureBox);
            this.panel1.Controls.Add(this.pageLabel);
            this.panel1.Controls.Add(this.nextEntityButton);
            this.panel1.Controls.Add(this.propertiesDataGridView);
            this.panel1.Controls.Add(this.prevEntityButton);
            this.panel1.Name = "panel1";
            // 
            // arrowPictureBox
            // 
            resources.ApplyResources(this.arrowPictureBox, "arrowPictureBox");
            this.arrowPictureBox.Name = "arrowPictureBox";
            this.arrowPictureBox.TabStop = false;
            // 
            // thumbnailPictureBox
            // 
            resources.ApplyResources(this.thumbnailPictureBox, "thumbnailPictureBox");
            this.thumbnailPictureBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this.thumbnailPictureBox.Name = "thumbnailPictureBox";
            this.thumbnailPictureBox.TabStop = false;
            // 
            // pageLabel
            // 
            resources.ApplyResources(this.pageLabel, "pageLabel");
            this.pageLabel.Name = "pageLabel";
            // 
            // nextEntityButton
            // 
            resources.ApplyResources(this.nextEntityButton, "nextEntityButton");
            this.nextEntityButton.FlatStyle = false;
            this.nextEntityButton.Name = "nextEntityButton";
            this.nextEntityButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.nextEntityButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.nextEntityButton.ButtonClick += new System.EventHandler(this.NextEntityButton_ButtonClick);
            // 
            // propertiesDataGridView
            // 
            resources.ApplyResources(this.propertiesDataGridView, "propertiesDataGridView");
            this.propertiesDataGridView.AllowUserToAddRows = false;
            this.propertiesDataGridView.AllowUserToDeleteRows = false;
            this.propertiesDataGridView.AllowUserToResizeRows = false;
            this.propertiesDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.propertiesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.propertyNameColumn,
            this.propertyValueColumn});
            this.propertiesDataGridView.ContextMenuStrip = this.propertyContextMenu;
            this.propertiesDataGridView.MultiSelect = false;
            this.propertiesDataGridView.Name = "propertiesDataGridView";
            this.propertiesDataGridView.RowHeadersVisible = false;
            this.propertiesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.propertiesDataGridView.VirtualMode = true;
            // 
            // propertyNameColumn
            // 
            this.propertyNameColumn.DataPropertyName = "Key";
            resources.ApplyResources(this.propertyNameColumn, "propertyNameColumn");
            this.propertyNameColumn.Name = "propertyNameColumn";
            this.propertyNameColumn.ReadOnly = true;
            this.propertyNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // propertyValueColumn
            // 
            this.propertyValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.propertyValueColumn.DataPropertyName = "Value";
            resources.ApplyResources(this.propertyValueColumn, "propertyValueColumn");
            this.propertyValueColumn.Name = "propertyValueColumn";
            this.propertyValueColumn.ReadOnly = true;
            this.propertyValueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // propertyContextMenu
            // 
            resources.ApplyResources(this.propertyContextMenu, "propertyContextMenu");
            this.propertyContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allCopyContextMenuItem,
            this.nameCopyContextMenuItem,
            this.valueCopyContextMenuItem});
            this.propertyContextMenu.Name = "propertyContextMenu";
            this.propertyContextMenu.ShowImageMargin = false;
            // 
            // allCopyContextMenuItem
            // 
            resources.ApplyResources(this.allCopyContextMenuItem, "allCopyContextMenuItem");
            this.allCopyContextMenuItem.Name = "allCopyContextMenuItem";
            this.allCopyContextMenuItem.Click += new System.EventHandler(this.AllCopyContextMenuItem_Click);
            // 
            // nameCopyContextMenuItem
            // 
            resources.ApplyResources(this.nameCopyContextMenuItem, "nameCopyContextMenuItem");
            this.nameCopyContextMenuItem.Name = "nameCopyContextMenuItem";
            this.nameCopyContextMenuItem.Click += new System.EventHandler(this.NameCopyContextMenuItem_Click);
            // 
            // valueCopyContextMenuItem
            // 
            resources.ApplyResources(this.valueCopyContextMenuItem, "valueCopyContextMenuItem");
            this.valueCopyContextMenuItem.Name = "valueCopyContextMenuItem";
            this.valueCopyContextMenuItem.Click += new System.EventHandler(this.ValueCopyContextMenuItem_Click);
            // 
            // prevEntityButton
            // 
            resources.ApplyResources(this.prevEntityButton, "prevEntityButton");
            this.prevEntityButton.FlatStyle = false;
            this.prevEntityButton.Name = "prevEntityButton";
            this.prevEntityButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.prevEntityButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.prevEntityButton.ButtonClick += new System.EventHandler(this.PrevEntityButton_ButtonClick);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.descriptionLabel);
            this.panel2.Controls.Add(this.partsListView);
            this.panel2.Name = "panel2";
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.Name = "descriptionLabel";
            // 
            // partsListView
            // 
            resources.ApplyResources(this.partsListView, "partsListView");
            this.partsListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.partsListView.DefaultImage = null;
            this.partsListView.Name = "partsListView";
            this.partsListView.PropertyContextMenuStrip = this.propertyContextMenu;
            this.partsListView.SelectedIndexChanged += new System.EventHandler(this.PartsListView_SelectedIndexChanged);
            this.partsListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.PartsListView_MouseDoubleClick);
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
            // samePartsReplaceGroupBox
            // 
            resources.ApplyResources(this.samePartsReplaceGroupBox, "samePartsReplaceGroupBox");
            this.samePartsReplaceGroupBox.Controls.Add(this.selectPartsReplaceRadioButton);
            this.samePartsReplaceGroupBox.Controls.Add(this.samePartsReplaceRadioButton);
            this.samePartsReplaceGroupBox.Name = "samePartsReplaceGroupBox";
            this.samePartsReplaceGroupBox.TabStop = false;
            // 
            // selectPartsReplaceRadioButton
            // 
            resources.ApplyResources(this.selectPartsReplaceRadioButton, "selectPartsReplaceRadioButton");
            this.selectPartsReplaceRadioButton.Checked = true;
            this.selectPartsReplaceRadioButton.Name = "selectPartsReplaceRadioButton";
            this.selectPartsReplaceRadioButton.TabStop = true;
            this.selectPartsReplaceRadioButton.UseVisualStyleBackColor = true;
            // 
            // samePartsReplaceRadioButton
            // 
            resources.ApplyResources(this.samePartsReplaceRadioButton, "samePartsReplaceRadioButton");
            this.samePartsReplaceRadioButton.Name = "samePartsReplaceRadioButton";
            this.samePartsReplaceRadioButton.UseVisualStyleBackColor = true;
            // 
            // completeLabel
            // 
            resources.ApplyResources(this.completeLabel, "completeLabel");
            this.completeLabel.Name = "completeLabel";
            // 
            // resultCountLabel
            // 
            resources.ApplyResources(this.resultCountLabel, "resultCountLabel");
            this.resultCountLabel.Name = "resultCountLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // runningLabel
            // 
            resources.ApplyResources(this.runningLabel, "runningLabel");
            this.runningLabel.Name = "runningLabel";
            // 
            // progressPictureBox
            // 
            resources.ApplyResources(this.progressPictureBox, "progressPictureBox");
            this.progressPictureBox.Name = "progressPictureBox";
            this.progressPictureBox.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // displayModeButton
            // 
            resources.ApplyResources(this.displayModeButton, "displayModeButton");
            this.displayModeButton.ButtonImageKey = "Cmd.Parts.PartsSearchDialog.TableMode";
            this.displayModeButton.FlatStyle = false;
            this.displayModeButton.Name = "displayModeButton";
            this.displayModeButton.ShowImage = true;
            this.displayModeButton.ShowText = false;
            this.displayModeButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.displayModeButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.displayModeButton.ButtonClick += new System.EventHandler(this.DisplayModeButton_ButtonClick);
            // 
            // deleteConditionButton
            // 
            resources.ApplyResources(this.deleteConditionButton, "deleteConditionButton");
            this.deleteConditionButton.ButtonImageKey = "Cmd.Parts.PartsSearchDialog.RowDelete";
            this.deleteConditionButton.FlatStyle = false;
            this.deleteConditionButton.Name = "deleteConditionButton";
            this.deleteConditionButton.ShowImage = true;
            this.deleteConditionButton.ShowText = false;
            this.deleteConditionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.deleteConditionButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.deleteConditionButton.ButtonClick += new System.EventHandler(this.DeleteConditionButton_ButtonClick);
            // 
            // addConditionButton
            // 
            resources.ApplyResources(this.addConditionButton, "addConditionButton");
            this.addConditionButton.ButtonImageKey = "Cmd.Parts.PartsSearchDialog.RowAdd";
            this.addConditionButton.FlatStyle = false;
            this.addConditionButton.Name = "addConditionButton";
            this.addConditionButton.ShowImage = true;
            this.addConditionButton.ShowText = false;
            this.addConditionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addConditionButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addConditionButton.ButtonClick += new System.EventHandler(this.AddConditionButton_ButtonClick);
            // 
            // addKeywordButton
            // 
            resources.ApplyResources(this.addKeywordButton, "addKeywordButton");
            this.addKeywordButton.FlatStyle = false;
            this.addKeywordButton.Name = "addKeywordButton";
            this.addKeywordButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addKeywordButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addKeywordButton.ButtonClick += new System.EventHandler(this.AddKeywordButton_ButtonClick);
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.settingButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.settingButton.ButtonClick += new System.EventHandler(this.SettingButton_ButtonClick);
            // 
            // searchButton
            // 
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.FlatStyle = false;
            this.searchButton.Name = "searchButton";
            this.searchButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.searchButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.searchButton.ButtonClick += new System.EventHandler(this.SearchButton_ButtonClick);
            // 
            // columnCountValueBox
            // 
            resources.ApplyResources(this.columnCountValueBox, "columnCountValueBox");
            ((System.Collections.ArrayList)(this.columnCountValueBox.Items)).Add(resources.GetObject("columnCountValueBox.Items"));
            ((System.Collections.ArrayList)(this.columnCountValueBox.Items)).Add(resources.GetObject("columnCountValueBox.Items1"));
            ((System.Collections.ArrayList)(this.columnCountValueBox.Items)).Add(resources.GetObject("columnCountValueBox.Items2"));
            this.columnCountValueBox.Name = "columnCountValueBox";
            this.columnCountValueBox.SelectedIndex = 1;
            this.columnCountValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.columnCountValueBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnCountValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.columnCountValueBox.SelectedIndexChanged += new System.EventHandler(this.ColumnCountValueBox_SelectedIndexChanged);
            // 
            // conditionDataGridView
            // 
            resources.ApplyResources(this.conditionDataGridView, "conditionDataGridView");
            this.conditionDataGridView.AllowUserToAddRows = false;
            this.conditionDataGridView.AllowUserToDeleteRows = false;
            this.conditionDataGridView.AllowUserToResizeColumns = false;
            this.conditionDataGridView.AllowUserToResizeRows = false;
            this.conditionDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.conditionDataGridView.MultiSelect = false;
            this.conditionDataGridView.Name = "conditionDataGridView";
            this.conditionDataGridView.RowHeadersVisible = false;
            this.conditionDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.conditionDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.ConditionDataGridView_CellFormatting);
            this.conditionDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.ConditionDataGridView_RowsAdded);
            this.conditionDataGridView.SelectionChanged += new System.EventHandler(this.ConditionDataGridView_SelectionChanged);
            this.conditionDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConditionDataGridView_KeyDown);
            // 
            // keywordValueBox
            // 
            resources.ApplyResources(this.keywordValueBox, "keywordValueBox");
            this.keywordValueBox.Name = "keywordValueBox";
            this.keywordValueBox.OwnerDropDown = true;
            this.keywordValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.keywordValueBox.DropDown += new System.EventHandler(this.KeywordValueBox_DropDown);
            // 
            // clearButton
            // 
            resources.ApplyResources(this.clearButton, "clearButton");
            this.clearButton.FlatStyle = false;
            this.clearButton.Name = "clearButton";
            this.clearButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.clearButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.clearButton.ButtonClick += new System.EventHandler(this.ClearButton_ButtonClick);
            // 
            // PartsSearchDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.displayModeButton);
            this.Controls.Add(this.deleteConditionButton);
            this.Controls.Add(this.addConditionButton);
            this.Controls.Add(this.addKeywordButton);
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.columnCountValueBox);
            this.Controls.Add(this.conditionDataGridView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.keywordValueBox);
            this.Controls.Add(this.samePartsReplaceGroupBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.resultCountLabel);
            this.Controls.Add(this.mainSplitContainer);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.progressPictureBox);
            this.Controls.Add(this.runningLabel);
            this.Controls.Add(this.completeLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSearchDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.arrowPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.thumbnailPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertiesDataGridView)).EndInit();
            this.propertyContextMenu.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.samePartsReplaceGroupBox.ResumeLayout(false);
            this.samePartsReplaceGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.conditionDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Display mode is stored only in the button's image key: the button shows the ListMode
        /// image while the table is displayed, so that key means table mode is on. Renaming either
        /// image key breaks the getter.
        /// </summary>
        private bool TableMode
        {
            // Any key other than the ListMode one, including the designer's initial TableMode key,
            // reads as list mode.
            get => this.displayModeButton.ButtonImageKey == "Cmd.Parts.PartsSearchDialog.ListMode";

            set
            {
                // Image key and list view mode must change together, or the getter would report a
                // mode the list view is not showing.
                if (value)
                {
                    this.displayModeButton.ButtonImageKey = "Cmd.Parts.PartsSearchDialog.ListMode";
                    this.partsListView.TableMode = true;
                }
                else
                {
                    this.displayModeButton.ButtonImageKey = "Cmd.Parts.PartsSearchDialog.TableMode";
                    this.partsListView.TableMode = false;
                }
            }
        }

        /// <summary>
        /// Returns null for any language without a case here; callers must handle a null database.
        /// </summary>
        private PartsSearchDatabase PartsSearchDatabaseSystem(SpotPartsTreeLanguage language)
        {
            // Each language maps to its own cached set, so switching language reuses an already
            // built database instead of rebuilding it.
            switch (language)
            {
                case ValleLia.Tools.SpotPartsTreeLanguage.JP:
                    return this.PartsSearchDatabaseSystemJP;
                case ValleLia.Tools.SpotPartsTreeLanguage.CN:
                    return this.PartsSearchDatabaseSystemCN;
                case ValleLia.Tools.SpotPartsTreeLanguage.EN:
                    return this.PartsSearchDatabaseSystemEN;
            }

            // Reached for any SpotPartsTreeLanguage value not matched above.
            return null;
        }

        /// <summary>
        /// Only the Japanese set also searches the program's own search sheets, listed before the
        /// language pack folders. The CN and EN sets read language pack folders alone.
        /// </summary>
        private PartsSearchDatabase PartsSearchDatabaseSystemJP
        {
            get
            {
                // Built on first use and cached for the dialog's lifetime, so sheets added on disk
                // after that are not picked up until a new dialog is created.
                if (null == this.partsSearchDatabaseSystemJP)
                {
                    List<string> list = new List<string>();

                    // The program folder goes first, so in the JP set it comes before every
                    // language pack folder.
                    list.Add(Directories.Parts.ProgramSearchSheets);

                    // Folders are added in the order GetPathList returns them.
                    foreach (string path in Application.SpotPartsTreeLanguagePack.GetPathList(ValleLia.Tools.SpotPartsTreeLanguage.JP))
                    {
                        // Each language pack path is expected to end with a separator, since
                        // "SearchSheets\" is appended directly.
                        list.Add($@"{path}SearchSheets\");
                    }

                    // System sets pass true as the second argument; the user, maker and shared
                    // databases below pass false.
                    this.partsSearchDatabaseSystemJP = new PartsSearchDatabase(list, true);
                }
                return this.partsSearchDatabaseSystemJP;
            }
        }

        /// <summary>
        /// Same lazy build as the JP set, but without the program search sheets folder.
        /// </summary>
        private PartsSearchDatabase PartsSearchDatabaseSystemCN
        {
            get
            {
                if (null == this.partsSearchDatabaseSystemCN)
                {
                    List<string> list = new List<string>();

                    foreach (string path in Application.SpotPartsTreeLanguagePack.GetPathList(ValleLia.Tools.SpotPartsTreeLanguage.CN))
                    {
                        list.Add($@"{path}SearchSheets\");
                    }

                    // Cached until the dialog is disposed; a language pack installed later is not
                    // seen by this dialog.
                    this.partsSearchDatabaseSystemCN = new PartsSearchDatabase(list, true);
                }
                return this.partsSearchDatabaseSystemCN;
            }
        }

        private PartsSearchDatabase PartsSearchDatabaseSystemEN
        {
            get
            {
                if (null == this.partsSearchDatabaseSystemEN)
                {
                    List<string> list = new List<string>();

                    // An empty path list still produces a database, built from an empty folder
                    // list.
                    foreach (string path in Application.SpotPartsTreeLanguagePack.GetPathList(ValleLia.Tools.SpotPartsTreeLanguage.EN))
                    {
                        list.Add($@"{path}SearchSheets\");
                    }

                    this.partsSearchDatabaseSystemEN = new PartsSearchDatabase(list, true);
                }
                return this.partsSearchDatabaseSystemEN;
            }
        }

        private PartsSearchDatabase PartsSearchDatabaseUserLocal
        {
            get
            {
                if (null == this.partsSearchDatabaseUserLocal)
                {
                    // Same lazy, cached pattern as the system sets, but built from a single folder
                    // rather than a list.
                    this.partsSearchDatabaseUserLocal = new PartsSearchDatabase(Directories.Parts.CommonUserSearchSheets, false);
                }

                return this.partsSearchDatabaseUserLocal;
            }
        }

        /// <summary>
        /// Reads only the common maker search-sheet folder and is cached like the user set.
        /// </summary>
        private PartsSearchDatabase PartsSearchDatabaseMakerLocal
        {
            get
            {
                if (null == this.partsSearchDatabaseMakerLocal)
                {
                    this.partsSearchDatabaseMakerLocal = new PartsSearchDatabase(Directories.Parts.CommonMakerSearchSheets, false);
                }

                return this.partsSearchDatabaseMakerLocal;
            }
        }

        /// <summary>
        /// The sharing path is read from SharingSettings at first access only. A later change to
        /// that setting has no effect on this dialog's cached database.
        /// </summary>
        private PartsSearchDatabase PartsSearchDatabaseUserSharing
        {
            get
            {
                if (null == this.partsSearchDatabaseUserSharing)
                {
                    this.partsSearchDatabaseUserSharing = new PartsSearchDatabase(Application.SharingSettings.FullPathPartsSearchSheet, false);
                }
                return this.partsSearchDatabaseUserSharing;
            }
        }
    }
}
