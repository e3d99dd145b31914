/*
 * Lets the user pick the document template used to build a chart, either one of the stored
 * templates for a command type or a foreign document supplied by the caller. The constructor loads
 * templates into templateValueBox and any foreign documents into foreignDocumentValueBox, then
 * syncs the mode panels and CSV controls by calling their handlers directly. Selection and mode
 * changes raise TemplateChanged so the host can re-read SelectedDocumentInfo, while the buttons
 * create, import, rename, delete, export or tune user templates and keep the dropdown in step with
 * files on disk. AcquireParameters and UpdateParameters save and restore the chosen template and
 * CSV options under a key prefix built from the command type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate {
    [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "falsePositive")]
    public partial class ChartCreateTemplatePanel : UserControl {
        /// <summary>
        /// Backing delegate for TemplateChanged; the explicit add and remove accessors combine into
        /// and remove from this field.
        /// </summary>
        private EventHandler? templateChangedHandler;

        public event EventHandler? TemplateChanged {
            add { this.templateChangedHandler = (EventHandler)Delegate.Combine(this.templateChangedHandler, value); }
            remove { this.templateChangedHandler = (EventHandler)Delegate.Remove(this.templateChangedHandler, value); }
        }

        /// <summary>
        /// Copies the delegate to a local before invoking, so a handler removed during the call
        /// cannot null the field between the check and the call. Most callers here pass null for
        /// the EventArgs.
        /// </summary>
        protected void raise_TemplateChanged(object value0, EventArgs value1) {
            EventHandler? @event = this.templateChangedHandler;
            @event?.Invoke(value0, value1);
        }

        /// <summary>
        /// Backing delegate for TemplateEditClicked, kept the same way as templateChangedHandler.
        /// </summary>
        private EventHandler? templateEditClickedHandler;

        public event EventHandler? TemplateEditClicked {
            add { this.templateEditClickedHandler = (EventHandler)Delegate.Combine(this.templateEditClickedHandler, value); }
            remove { this.templateEditClickedHandler = (EventHandler)Delegate.Remove(this.templateEditClickedHandler, value); }
        }

        protected void raise_TemplateEditClicked(object value0, EventArgs value1) {
            EventHandler? @event = this.templateEditClickedHandler;
            @event?.Invoke(value0, value1);
        }

        /// <summary>
        /// Derived from commandType on each read; the import dialog uses it to pick between Excel
        /// and .reb file filters.
        /// </summary>
        private FabricateTemplateFileType fileType {
            get {
                FabricateTemplateFileType fabricateTemplateFileType = FabricateTemplateInfo.GetFileType(this.commandType);

                return fabricateTemplateFileType;
            }
        }

        public bool IsAddForeignDocument {
            get {
                var result = this.addForeignDocumentRadioButton.Checked;
                return result;
            }
            set {
                this.addForeignDocumentRadioButton.Checked = value;
            }
        }

        /// <summary>
        /// Returns null for any index outside the item range, including -1 when nothing is
        /// selected.
        /// </summary>
        public FabricateTemplateInfo? SelectedTemplateInfo {
            get {
                if (this.templateValueBox.SelectedIndex >= 0 &&
                    this.templateValueBox.SelectedIndex < this.templateValueBox.Items.Count) {
                    FabricateTemplateInfo fabricateTemplateInfo = (FabricateTemplateInfo)this.templateValueBox.Items[this.templateValueBox.SelectedIndex];

                    return fabricateTemplateInfo;
                }

                return null;
            }
            // Matches by reference: the object cast makes the comparison identity-based even if
            // FabricateTemplateInfo defines its own equality operator. A value not in the list, or
            // null, clears the selection to -1.
            set {
                foreach (FabricateTemplateInfo fabricateTemplateInfo in this.templateValueBox.Items) {
                    if ((object)fabricateTemplateInfo == value) {
                        this.templateValueBox.SelectedIndex = this.templateValueBox.Items.IndexOf(fabricateTemplateInfo);
                        return;
                    }
                }

                this.templateValueBox.SelectedIndex = -1;
            }
        }

        public TemplateForeignDocumentInfo? SelectedForeignDocumentInfo {
            get {
                if (this.foreignDocumentValueBox.SelectedIndex >= 0 &&
                    this.foreignDocumentValueBox.SelectedIndex < this.foreignDocumentValueBox.Items.Count) {
                    TemplateForeignDocumentInfo foreignDocumentInfo = (TemplateForeignDocumentInfo)this.foreignDocumentValueBox.Items[this.foreignDocumentValueBox.SelectedIndex];

                    return foreignDocumentInfo;
                }

                return null;
            }
            // Unlike SelectedTemplateInfo, this setter matches on FilePath, so an equal-path
            // object that is not in the list still selects the listed entry.
            set {
                foreach (TemplateForeignDocumentInfo item in this.foreignDocumentValueBox.Items) {
                    if (item.FilePath == value.FilePath) {
                        this.foreignDocumentValueBox.SelectedIndex = this.foreignDocumentValueBox.Items.IndexOf(item);
                        return;
                    }
                }

                this.foreignDocumentValueBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// In foreign mode the listed object is returned as is; otherwise a document info is
        /// obtained from the selected template through TemplateUtility on every read, so callers
        /// should read it once and hold the result.
        /// </summary>
        public TemplateDocumentInfo? SelectedDocumentInfo {
            get {
                if (this.IsAddForeignDocument) {
                    TemplateForeignDocumentInfo? info = this.SelectedForeignDocumentInfo;

                    return info;
                } else {
                    FabricateTemplateInfo? info = this.SelectedTemplateInfo;
                    if (info == null) {
                        return null;
                    }

                    TemplateDocumentInfo? documentInfo = TemplateUtility.OpenFileDocumentInfo(info);
                    return documentInfo;
                }
            }
        }

        public bool IsCsvExport {
            get {
                var result = this.csvExportCheckBox.Checked;
                return result;
            }
            set {
                this.csvExportCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Falls back to the "UTF-8" name only while the character code list has no selection.
        /// </summary>
        public string CsvEncodeName {
            get {
                if (this.csvExportCharCodeValueBox.SelectedIndex >= 0) {
                    return ((ValueListItem)this.csvExportCharCodeValueBox.Items[this.csvExportCharCodeValueBox.SelectedIndex]).Value;
                } else {
                    return "UTF-8";
                }
            }
            // A name that matches no list entry selects index 1, the second entry of the character
            // code list, rather than clearing the selection.
            set {
                foreach (ValueListItem valueValueListItem in this.csvExportCharCodeValueBox.Items) {
                    if (valueValueListItem.Value == value) {
                        this.csvExportCharCodeValueBox.SelectedIndex = this.csvExportCharCodeValueBox.Items.IndexOf(valueValueListItem);
                        return;
                    }
                }

                this.csvExportCharCodeValueBox.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Set by LoadTemplateInfos; it drives fileType, the parameter key prefix, and the
        /// arguments passed when creating templates.
        /// </summary>
        private ValleLia.Tools.FabricateTemplateCommandType commandType;
        private TemplateForeignDocumentInfos templateForeignDocumentInfos;

        /// <summary>
        /// A null templateForeignDocumentInfos means only new creation is offered, so the mode
        /// radio buttons are hidden.
        /// </summary>
        public ChartCreateTemplatePanel(FabricateTemplateCommandType commandType, TemplateForeignDocumentInfos? templateForeignDocumentInfos) {

            try {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // CSV の文字コードリストを設定
                this.csvExportCharCodeValueBox.Items.AddRange(Application.ValueLists["CharacterCodeSet"]);

                // Moves the error label's left edge to the DPI-scaled value of 6 while keeping its
                // right edge fixed: with Right 300 and a new Left of 6, Width becomes 294.
                int h1 = this.errorTemplateLabel.Right;
                this.errorTemplateLabel.Left = ValleLia.Application.DpiHelper.ToDevice(6);
                int h2 = h1 - this.errorTemplateLabel.Left;
                this.errorTemplateLabel.Width = h2;

                // In Fabricate debug mode the template list is owner-drawn to show each file path,
                // and the foreign numbering key list is shown.
                if (Application.get_Debug("Fabricate")) {
                    this.templateValueBox.OwnerDrawItem = true;
                    this.debugForeignNumberKeysValueBox.Visible = true;
                }

                this.LoadTemplateInfos(commandType);
                if (templateForeignDocumentInfos != null) {
                    this.SetForeignDocumentInfos(templateForeignDocumentInfos);
                } else {
                    // Without foreign documents the panel shrinks by the space above the group box
                    // and the box moves to the top, so no gap is left where the radio panel was.
                    this.createNewRadioButton.Checked = true;
                    this.radioPanel.Visible = false;
                    int offsetHeight = this.templateGroupBox.Top;
                    this.Height -=  offsetHeight;
                    this.templateGroupBox.Top = 0;
                }
                // Called directly because the checked states set above may not raise
                // CheckedChanged, yet the split panels must match the mode before the panel is
                // shown.
                this.CreateModeRadioButton_CheckedChanged(this, null);

                this.CsvExportCheckBox_CheckedChanged(this, null);

            } catch {
                // Disposes the partly built control before rethrowing so its child controls are
                // not left undisposed.
                this.Dispose(true);
                throw;
            }

        }

        /// <summary>
        /// Any existing items are replaced, and the first template is selected when at least one
        /// exists.
        /// </summary>
        private void LoadTemplateInfos(FabricateTemplateCommandType commandType) {
            this.templateValueBox.Items.Clear();
            FabricateTemplateInfos templateInfos = TemplateUtility.LoadFabricateTemplateInfos(commandType);
            this.commandType = commandType;

            foreach (FabricateTemplateInfo fabricateTemplateInfo in templateInfos) {
                this.templateValueBox.Items.Add(fabricateTemplateInfo);
            }
            if (this.templateValueBox.Items.Count >= 1) {
                this.templateValueBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// With an empty list, foreign mode is switched off and its radio button disabled so it
        /// cannot be chosen.
        /// </summary>
        private void SetForeignDocumentInfos(TemplateForeignDocumentInfos templateForeignDocumentInfos) {
            this.foreignDocumentValueBox.Items.Clear();

            foreach (TemplateForeignDocumentInfo templateForeignDocumentInfo in templateForeignDocumentInfos) {
                this.foreignDocumentValueBox.Items.Add(templateForeignDocumentInfo);
            }
            if (this.foreignDocumentValueBox.Items.Count >= 1) {
                this.foreignDocumentValueBox.SelectedIndex = 0;
            } else {
                this.IsAddForeignDocument = false;
                this.addForeignDocumentRadioButton.Enabled = false;
            }
        }

        /// <summary>
        /// Builds a fresh collection from the dropdown items in display order; the create dialog
        /// receives it.
        /// </summary>
        private FabricateTemplateInfos GetFabricateTemplateInfos() {
            FabricateTemplateInfos infos = new FabricateTemplateInfos();
            foreach (FabricateTemplateInfo templateInfo in this.templateValueBox.Items) {
                infos.AddTemplate(templateInfo);
            }
            return infos;
        }

        /// <summary>
        /// Keys share a prefix such as
        /// "Cmd.Fabricate.ChartCreateTemplatePanel.FabricateUnitChart.", so each command type keeps
        /// its own saved choice. Call after construction, once the template list is loaded.
        /// </summary>
        public void AcquireParameters() {
            string parameterSectionName = $"Cmd.Fabricate.ChartCreateTemplatePanel.{this.commandType}" + ".";
            {
                string selectedTemplateName = Application.Parameters.GetString(parameterSectionName + "SelectedTemplateName", "");
                // The first template whose Name equals the saved name wins; if none matches, the
                // current selection is kept.
                foreach (FabricateTemplateInfo item in this.templateValueBox.Items) {
                    if (item.Name == selectedTemplateName) {
                        this.templateValueBox.SelectedIndex = this.templateValueBox.Items.IndexOf(item);
                        break;
                    }
                }

                // Ensures something is selected whenever the list has items, even if no saved name
                // matched and nothing was selected before.
                if (this.templateValueBox.SelectedIndex < 0 &&
                    this.templateValueBox.Items.Count > 0) {
                    this.templateValueBox.SelectedIndex = 0;
                }
            }
            {
                this.IsCsvExport = Application.Parameters.GetBoolean(parameterSectionName + "IsCsvExport", true);

            }
            {
                this.CsvEncodeName = Application.Parameters.GetString(parameterSectionName + "CsvEncodeName", "UTF-8");

            }
        }

        /// <summary>
        /// Mirror of AcquireParameters with the same keys; with no selection an empty template name
        /// is stored.
        /// </summary>
        public void UpdateParameters() {
            string parameterSectionName = $"Cmd.Fabricate.ChartCreateTemplatePanel.{this.commandType}" + ".";

            {
                FabricateTemplateInfo? info = this.SelectedTemplateInfo;
                string selectedTemplateName;
                if (info != null) {
                    selectedTemplateName = info.Name;
                } else {
                    selectedTemplateName = "";
                }

                Application.Parameters.set_String(parameterSectionName + "SelectedTemplateName", selectedTemplateName);
            }

            {
                Application.Parameters.set_Boolean(parameterSectionName + "IsCsvExport", this.IsCsvExport);
            }

            {
                Application.Parameters.set_String(parameterSectionName + "CsvEncodeName", this.CsvEncodeName);
            }

        }

        /// <summary>
        /// Only hides the controls; IsCsvExport still returns the checkbox state, so callers must
        /// ignore it themselves.
        /// </summary>
        public void NotUseCSVExport() {
            this.csvExportCheckBox.Visible = false;
            this.csvExportCharCodeValueBox.Visible = false;
        }

        /// <summary>
        /// Both radio buttons are wired here, so one mode switch can run this once per button and
        /// raise TemplateChanged each time. Each panel is collapsed when its mode is not the
        /// checked one.
        /// </summary>
        private void CreateModeRadioButton_CheckedChanged(object? sender, EventArgs? e) {
            this.createModeSplitContainer.Panel1Collapsed = this.addForeignDocumentRadioButton.Checked;
            this.createModeSplitContainer.Panel2Collapsed = this.createNewRadioButton.Checked;
            this.raise_TemplateChanged(this, null);
        }

        /// <summary>
        /// TemplateChanged is raised before the buttons are updated. The import button is never
        /// changed here, so importing stays available with no selection.
        /// </summary>
        private void TemplateValueBox_SelectedIndexChanged(object? sender, EventArgs? e) {
            this.raise_TemplateChanged(this, null);
            var info = this.SelectedTemplateInfo;
            if (info == null) {
                this.templateCreateButton.Enabled = false;
                this.templateEditButton.Enabled = false;
                this.templateChangeNameButton.Enabled = false;
                this.templateDeleteButton.Enabled = false;
                this.templateExportButton.Enabled = false;
                this.templateDetailButton.Visible = false;
            } else {
                // Built-in templates can only serve as a base for creation; editing, renaming,
                // deleting and exporting are for user templates.
                bool isUser = typeof(FabricateUserTemplateInfo).IsInstanceOfType(info);
                this.templateCreateButton.Enabled = true;
                this.templateEditButton.Enabled = isUser;
                this.templateChangeNameButton.Enabled = isUser;
                this.templateDeleteButton.Enabled = isUser;
                this.templateExportButton.Enabled = isUser;

                // The error label is hidden first and shown again only when the selected template
                // yields no document for one of the four document-based command types below.
                this.errorTemplateLabel.Visible = false;
                var documentInfo = this.SelectedDocumentInfo;
                if (documentInfo == null) {
                    bool isDocumentTemplate =
                        this.commandType == FabricateTemplateCommandType.FabricatePresenceEntranceQtyDocument
                        || this.commandType == FabricateTemplateCommandType.FabricatePresenceTolalQtyDocument
                        || this.commandType == FabricateTemplateCommandType.FabricatePresenceLowFreeDetail
                        || this.commandType == FabricateTemplateCommandType.FabricateUnitChart;
                    if (isDocumentTemplate) {
                        this.errorTemplateLabel.Visible = true;
                    }
                }

                // IsInstanceOfType returns false for a null documentInfo, so the detail button
                // stays hidden when no document could be obtained.
                bool visibleDetailButton = isUser && typeof(TemplateUnitChartRebroFileDocumentInfo).IsInstanceOfType(documentInfo);
                this.templateDetailButton.Visible = visibleDetailButton;
            }
        }

        /// <summary>
        /// Used only in debug mode, where OwnerDrawItem is set; each entry shows as "name - [full
        /// path]".
        /// </summary>
        private void TemplateValueBox_DrawItem(object? sender, DrawItemEventArgs e) {
            if (e.Index >= 0 && e.Index < this.templateValueBox.Items.Count) {
                var item = (FabricateTemplateInfo)this.templateValueBox.Items[e.Index];

                Color backColor = e.BackColor;
                Color foreColor = e.ForeColor;
                Rectangle bounds = e.Bounds;
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, item.ToString() + " - [" + Path.GetFullPath(item.FilePath) + "]",
                    e.Font, bounds, foreColor, backColor);
            } else {
                // An index of -1, such as an empty selection, is drawn as blank text with the
                // given colours.
                Color backColor = e.BackColor;
                Color foreColor = e.ForeColor;
                Rectangle bounds = e.Bounds;
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, "",
                    e.Font, bounds, foreColor, backColor);
            }
        }

        private void TemplateCreateButton_ButtonClick(object? sender, EventArgs? e) {
            FabricateTemplateInfo? nowInfo = this.SelectedTemplateInfo;
            if (nowInfo == null) {
                return;
            }
            // The dialog receives every listed template; BaseTemplateInfo is read back after the
            // dialog closes because the user may pick a different base.
            ChartCreateTemplateCreateNewDialog createDialog = new ChartCreateTemplateCreateNewDialog(this.GetFabricateTemplateInfos());
            createDialog.BaseTemplateInfo = nowInfo;
            var result = Application.ModalDialog.Show(createDialog);
            if (result != DialogResult.OK) {
                return;
            }

            // A null result from Create means no template was made, so the list is left unchanged;
            // otherwise the new entry is appended and selected.
            var info = FabricateUserTemplateInfo.Create(TemplateUtility.BaseTemplatePath, createDialog.TemplateName, this.commandType, createDialog.BaseTemplateInfo);
            if (info == null) {
                return;
            }
            this.templateValueBox.Items.Add(info);
            int selectedIndex = this.templateValueBox.Items.Count - 1;
            this.templateValueBox.SelectedIndex = selectedIndex;

        }

        private void TemplateEditButton_ButtonClick(object? sender, EventArgs? e) {
            // The dialog that holds this panel opens the selected template for editing.
            raise_TemplateEditClicked(this, EventArgs.Empty);
        }

        private void TemplateExportButton_ButtonClick(object? sender, EventArgs? e) {
            FabricateTemplateInfo? info = this.SelectedTemplateInfo;
            if (info == null) {
                return;
            }

            // The template file is written under the name the user picks, with its own extension.
            using (SaveFileDialog saveDialog = new SaveFileDialog()) {
                // The filter is built from the template's own extension, e.g. ".reb" gives
                // "*.reb|*.reb". File.Copy is told to overwrite because the save dialog has
                // already handled that choice.
                saveDialog.FileName = info.Name + info.Extension;
                saveDialog.Filter = $"*{info.Extension}|*{info.Extension}";
                if (saveDialog.ShowDialog(this) != DialogResult.OK) {
                    return;
                }
                File.Copy(info.FilePath, saveDialog.FileName, true);
            }
        }

        private void TemplateImportButton_ButtonClick(object? sender, EventArgs? e) {
            // The filter follows fileType: Excel templates accept .xlsx or .xls, all others .reb.
            string filter = (this.fileType == FabricateTemplateFileType.Excel) ? "*.xlsx;*.xls|*.xlsx;*.xls" : "*.reb|*.reb";
            string filePath;
            using (OpenFileDialog openDialog = new OpenFileDialog()) {
                openDialog.Filter = filter;
                if (openDialog.ShowDialog(this) != DialogResult.OK) {
                    return;
                }
                filePath = openDialog.FileName;
            }

            // The file is copied into the user templates under its own name, and the new template
            // is selected as a created one is.
            var info = FabricateUserTemplateInfo.Create(TemplateUtility.BaseTemplatePath, Path.GetFileNameWithoutExtension(filePath), this.commandType, filePath);
            if (info == null) {
                return;
            }
            // The imported template is named after the file without its extension, so "Plan.xlsx"
            // becomes "Plan", and is appended and selected.
            this.templateValueBox.Items.Add(info);
            this.templateValueBox.SelectedIndex = this.templateValueBox.Items.Count - 1;
        }

        /// <summary>
        /// The pattern test both rejects built-in templates and gives a typed reference for
        /// renaming.
        /// </summary>
        private void TemplateChangeNameButton_ButtonClick(object? sender, EventArgs? e) {
            if (this.SelectedTemplateInfo is not FabricateUserTemplateInfo info) {
                return;
            }

            // 自分自身以外のテンプレート名を取得
            StringCollection otherNames = new StringCollection();
            // Every other entry's name is handed to the rename dialog; the current name is left
            // out so keeping it unchanged is not counted against it.
            for (int index = 0; index < this.templateValueBox.Items.Count; index++) {
                var templateInfo = (FabricateTemplateInfo)this.templateValueBox.Items[index];
                if (info != templateInfo) {
                    otherNames.Add(templateInfo.Name);
                }
            }

            ChartCreateTemplateChangeNameDialog changeNameDialog = new ChartCreateTemplateChangeNameDialog(otherNames);
            changeNameDialog.TemplateName = info.Name;
            var result = Application.ModalDialog.Show(changeNameDialog);
            if (result != DialogResult.OK) {
                return;
            }

            // The new name is saved to file; Invalidate forces a repaint because the item object
            // is unchanged and the list would otherwise keep showing the old text.
            info.SetName(changeNameDialog.TemplateName);
            info.SaveFile();

            this.templateValueBox.Invalidate();
        }

        /// <summary>
        /// The file is removed only after the user answers Yes; the list entry is removed
        /// afterwards.
        /// </summary>
        private void TemplateDeleteButton_ButtonClick(object? sender, EventArgs? e) {
            if (this.SelectedTemplateInfo is not FabricateUserTemplateInfo info) {
                return;
            }

            var confirmResult = Application.MessageBox.ShowInformationYesNo($"{info.Name}を削除します。よろしいですか", "テンプレートの削除");
            if (DialogResult.Yes != confirmResult) {
                return;
            }

            info.RemoveFile();
            int selectedIndex = this.templateValueBox.SelectedIndex;
            // Keeps a valid selection after removal. Deleting the last of three (index 2) first
            // selects index 1, then removes index 2. Deleting index 0 of three removes it and then
            // selects index 0, now the former second item. Deleting the only item selects -1
            // before removing it.
            bool isLast = (selectedIndex == this.templateValueBox.Items.Count - 1);
            if (isLast) {
                this.templateValueBox.SelectedIndex = selectedIndex - 1;
            }
            this.templateValueBox.Items.RemoveAt(selectedIndex);
            if (!isLast) {
                this.templateValueBox.SelectedIndex = selectedIndex;
            }

            this.templateValueBox.Invalidate();
        }

        /// <summary>
        /// Only user templates whose document is a unit chart .reb document have details to edit;
        /// for any other document type the switch does nothing.
        /// </summary>
        private void TemplateDetailButton_ButtonClick(object? sender, EventArgs? e) {
            if (typeof(FabricateUserTemplateInfo).IsInstanceOfType(this.SelectedTemplateInfo) == false) {
                return;
            }

            // SelectedDocumentInfo is read once here, so the dialog values and the saved changes
            // apply to the same document object.
            switch (this.SelectedDocumentInfo) {
                case TemplateUnitChartRebroFileDocumentInfo chart:
                    var dialog = new ChartCreateTemplateDetailDialog(this.commandType);
                    dialog.UnitChartBlockRowCount = chart.BlockRowCount;
                    dialog.UnitChartRowHeight = chart.RowHeight;
                    var result = Application.ModalDialog.Show(dialog);
                    if (result != DialogResult.OK) {
                        return;
                    }
                    // The new block row count and row height are written and saved, then
                    // TemplateChanged tells the host to re-read the document.
                    chart.SetUnitChartDetailAttribute(dialog.UnitChartBlockRowCount, dialog.UnitChartRowHeight);
                    chart.Save();

                    raise_TemplateChanged(this, null);
                    break;
            }
        }

        /// <summary>
        /// Nothing happens when the selection is cleared; TemplateChanged is raised only for an
        /// actual foreign document.
        /// </summary>
        private void ForeignDocumentValueBox_SelectedIndexChanged(object? sender, EventArgs? e) {

            var info = this.SelectedForeignDocumentInfo;
            if (info != null) {
                if (Application.get_Debug("Fabricate")) {
                    // In debug mode the numbering keys of the chosen foreign document are listed,
                    // and the first is selected when any exist.
                    this.debugForeignNumberKeysValueBox.Items.Clear();
                    foreach (var numbringKey in info.ExistNumberingKeySet) {
                        this.debugForeignNumberKeysValueBox.Items.Add(numbringKey);
                    }
                    if (this.debugForeignNumberKeysValueBox.Items.Count >= 1) {
                        this.debugForeignNumberKeysValueBox.SelectedIndex = 0;
                    }
                }

                raise_TemplateChanged(this, null);
            }
        }

        /// <summary>
        /// The character code list is usable only while CSV export is checked; the constructor
        /// calls this once to match the initial state.
        /// </summary>
        private void CsvExportCheckBox_CheckedChanged(object? sender, EventArgs? e) {
            this.csvExportCharCodeValueBox.Enabled = this.csvExportCheckBox.Checked;
        }

    }

}
