/*
 * Shows and edits the local settings for automatic PDF export in a panel that a settings dialog
 * hosts through ILocalSettingPdfAutoExport. ImportSettings loads a PdfAutoExportSetting from the
 * local settings into the shared setting field and copies its values into the controls.
 * ExportSettings copies the controls back into that same object and saves it, so ImportSettings
 * has to run first. The detail button edits more PDF options directly on the setting object, and
 * those options reach storage only on the next ExportSettings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Drawing
{
    public class OptionPdfAutoExportPanel : UserControl, ILocalSettingPdfAutoExport
    {
        /// <summary>
        /// Created by ImportSettings; ExportSettings and the detail-settings dialog read and write
        /// this one object, so both depend on ImportSettings having run first.
        /// </summary>
        private PdfAutoExportSetting setting;

        public OptionPdfAutoExportPanel()
        {
            this.InitializeComponent();

            // The designer binds the paper entries through the Name display member and the Value
            // value member, so SelectedValue later yields the stored size key.
            var paper = Application.ValueLists["Paper"];
            this.comboBoxSize.DataSource = paper;

            // The four mark check boxes take their labels from the PrintMark value list under the
            // keys 0 to 3 in order, so mark1 gets key 0 and mark4 gets key 3.
            var markTable = Application.ValueLists["PrintMark"];
            this.checkBoxMark1.Text = markTable.get_NameOfValue("0");
            this.checkBoxMark2.Text = markTable.get_NameOfValue("1");
            this.checkBoxMark3.Text = markTable.get_NameOfValue("2");
            this.checkBoxMark4.Text = markTable.get_NameOfValue("3");

            // Places the format list just past the filename check box and its right margin while
            // keeping the list's right edge fixed. With the check box at Left 10, Width 80 and
            // Margin.Right 3, left is 93. A list at Left 100 gives moveValue -7, so it moves to 93
            // and widens by 7.
            int left = this.checkBoxFilename.Margin.Right + this.checkBoxFilename.Left + this.checkBoxFilename.Width;
            if (left != this.valueBoxFormatNames.Left)
            {
                int moveValue = left - this.valueBoxFormatNames.Left;
                this.valueBoxFormatNames.Left = left;
                this.valueBoxFormatNames.Width = this.valueBoxFormatNames.Width - moveValue;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, base.Dispose runs in the finally block, so the control is torn down
            // even if disposing the designer components throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionPdfAutoExportPanel));
            this.checkBoxAutoExport = new System.Windows.Forms.CheckBox();
            this.radioButtonFolderAuto = new System.Windows.Forms.RadioButton();
            this.radioButtonFolderManual = new System.Windows.Forms.RadioButton();
            this.textBoxFolderManual = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.flatButtonFolderSelect = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxMultiFile = new System.Windows.Forms.CheckBox();
            this.checkBoxDailyFilename = new System.Windows.Forms.CheckBox();
            this.groupBoxSelect = new System.Windows.Forms.GroupBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxSize = new System.Windows.Forms.CheckBox();
            this.checkBoxMark4 = new System.Windows.Forms.CheckBox();
            this.checkBoxMark2 = new System.Windows.Forms.CheckBox();
            this.checkBoxMark1 = new System.Windows.Forms.CheckBox();
            this.checkBoxMark3 = new System.Windows.Forms.CheckBox();
            this.comboBoxSize = new System.Windows.Forms.ComboBox();
            this.flatButtonPDFDetailSetting = new ValleLia.Forms.Controls.FlatButton();
            this.panelBody = new System.Windows.Forms.Panel();
            this.valueBoxFormatNames = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxFilename = new System.Windows.Forms.CheckBox();
            this.groupBoxSelect.SuspendLayout();
            this.panelBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxAutoExport
            // 
            resources.ApplyResources(this.checkBoxAutoExport, "checkBoxAutoExport");
            this.checkBoxAutoExport.Name = "checkBoxAutoExport";
            this.checkBoxAutoExport.UseVisualStyleBackColor = true;
            this.checkBoxAutoExport.CheckedChanged += new System.EventHandler(this.CheckBoxAutoExport_CheckedChanged);
            // 
            // radioButtonFolderAuto
            // 
            resources.ApplyResources(this.radioButtonFolderAuto, "radioButtonFolderAuto");
            this.radioButtonFolderAuto.Name = "radioButtonFolderAuto";
            this.radioButtonFolderAuto.TabStop = true;
            this.radioButtonFolderAuto.UseVisualStyleBackColor = true;
            // 
            // radioButtonFolderManual
            // 
            resources.ApplyResources(this.radioButtonFolderManual, "radioButtonFolderManual");
            this.radioButtonFolderManual.Name = "radioButtonFolderManual";
            this.radioButtonFolderManual.TabStop = true;
            this.radioButtonFolderManual.UseVisualStyleBackColor = true;
            this.radioButtonFolderManual.CheckedChanged += new System.EventHandler(this.RadioButtonFolderManual_CheckedChanged);
            // 
            // textBoxFolderManual
            // 
            resources.ApplyResources(this.textBoxFolderManual, "textBoxFolderManual");
            this.textBoxFolderManual.BoxOnly = true;
            this.textBoxFolderManual.MaxLength = 32766;
            this.textBoxFolderManual.Name = "textBoxFolderManual";
            this.textBoxFolderManual.ReadOnly = true;
            // 
            // flatButtonFolderSelect
            // 
            resources.ApplyResources(this.flatButtonFolderSelect, "flatButtonFolderSelect");
            this.flatButtonFolderSelect.FlatStyle = false;
            this.flatButtonFolderSelect.Name = "flatButtonFolderSelect";
            this.flatButtonFolderSelect.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonFolderSelect.ButtonClick += new System.EventHandler(this.FlatButtonFolderSelect_Click);
            // 
            // checkBoxMultiFile
            // 
            resources.ApplyResources(this.checkBoxMultiFile, "checkBoxMultiFile");
            this.checkBoxMultiFile.Name = "checkBoxMultiFile";
            this.checkBoxMultiFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxDailyFilename
            // 
            resources.ApplyResources(this.checkBoxDailyFilename, "checkBoxDailyFilename");
            this.checkBoxDailyFilename.Name = "checkBoxDailyFilename";
            this.checkBoxDailyFilename.UseVisualStyleBackColor = true;
            // 
            // groupBoxSelect
            // 
            resources.ApplyResources(this.groupBoxSelect, "groupBoxSelect");
            this.groupBoxSelect.Controls.Add(this.helpIcon1);
            this.groupBoxSelect.Controls.Add(this.checkBoxSize);
            this.groupBoxSelect.Controls.Add(this.checkBoxMark4);
            this.groupBoxSelect.Controls.Add(this.checkBoxMark2);
            this.groupBoxSelect.Controls.Add(this.checkBoxMark1);
            this.groupBoxSelect.Controls.Add(this.checkBoxMark3);
            this.groupBoxSelect.Controls.Add(this.comboBoxSize);
            this.groupBoxSelect.Name = "groupBoxSelect";
            this.groupBoxSelect.TabStop = false;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "OptionPdfAutoExportPanel";
            // 
            // checkBoxSize
            // 
            resources.ApplyResources(this.checkBoxSize, "checkBoxSize");
            this.checkBoxSize.Name = "checkBoxSize";
            this.checkBoxSize.UseVisualStyleBackColor = true;
            this.checkBoxSize.CheckedChanged += new System.EventHandler(this.CheckBoxSize_CheckedChanged);
            // 
            // checkBoxMark4
            // 
            resources.ApplyResources(this.checkBoxMark4, "checkBoxMark4");
            this.checkBoxMark4.Checked = true;
            this.checkBoxMark4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark4.Name = "checkBoxMark4";
            this.checkBoxMark4.UseVisualStyleBackColor = true;
            // 
            // checkBoxMark2
            // 
            resources.ApplyResources(this.checkBoxMark2, "checkBoxMark2");
            this.checkBoxMark2.Checked = true;
            this.checkBoxMark2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark2.Name = "checkBoxMark2";
            this.checkBoxMark2.UseVisualStyleBackColor = true;
            // 
            // checkBoxMark1
            // 
            resources.ApplyResources(this.checkBoxMark1, "checkBoxMark1");
            this.checkBoxMark1.Checked = true;
            this.checkBoxMark1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark1.Name = "checkBoxMark1";
            this.checkBoxMark1.UseVisualStyleBackColor = true;
            // 
            // checkBoxMark3
            // 
            resources.ApplyResources(this.checkBoxMark3, "checkBoxMark3");
            this.checkBoxMark3.Checked = true;
            this.checkBoxMark3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark3.Name = "checkBoxMark3";
            this.checkBoxMark3.UseVisualStyleBackColor = true;
            // 
            // comboBoxSize
            // 
            resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
            this.comboBoxSize.DisplayMember = "Name";
            this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSize.FormattingEnabled = true;
            this.comboBoxSize.Name = "comboBoxSize";
            this.comboBoxSize.ValueMember = "Value";
            // 
            // flatButtonPDFDetailSetting
            // 
            resources.ApplyResources(this.flatButtonPDFDetailSetting, "flatButtonPDFDetailSetting");
            this.flatButtonPDFDetailSetting.FlatStyle = false;
            this.flatButtonPDFDetailSetting.Name = "flatButtonPDFDetailSetting";
            this.flatButtonPDFDetailSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonPDFDetailSetting.ButtonClick += new System.EventHandler(this.FlatButtonPDFDetailSetting_Click);
            // 
            // panelBody
            // 
            resources.ApplyResources(this.panelBody, "panelBody");
            this.panelBody.Controls.Add(this.valueBoxFormatNames);
            this.panelBody.Controls.Add(this.checkBoxFilename);
            this.panelBody.Controls.Add(this.flatButtonPDFDetailSetting);
            this.panelBody.Controls.Add(this.groupBoxSelect);
            this.panelBody.Controls.Add(this.radioButtonFolderAuto);
            this.panelBody.Controls.Add(this.checkBoxDailyFilename);
            this.panelBody.Controls.Add(this.radioButtonFolderManual);
            this.panelBody.Controls.Add(this.checkBoxMultiFile);
            this.panelBody.Controls.Add(this.textBoxFolderManual);
            this.panelBody.Controls.Add(this.flatButtonFolderSelect);
            this.panelBody.Name = "panelBody";
            // 
            // valueBoxFormatNames
            // 
            resources.ApplyResources(this.valueBoxFormatNames, "valueBoxFormatNames");
            this.valueBoxFormatNames.BoxOnly = true;
            this.valueBoxFormatNames.Name = "valueBoxFormatNames";
            this.valueBoxFormatNames.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // checkBoxFilename
            // 
            resources.ApplyResources(this.checkBoxFilename, "checkBoxFilename");
            this.checkBoxFilename.Name = "checkBoxFilename";
            this.checkBoxFilename.UseVisualStyleBackColor = true;
            this.checkBoxFilename.CheckedChanged += new System.EventHandler(this.CheckBoxFilename_CheckedChanged);
            // 
            // OptionPdfAutoExportPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxAutoExport);
            this.Controls.Add(this.panelBody);
            this.Name = "OptionPdfAutoExportPanel";
            this.groupBoxSelect.ResumeLayout(false);
            this.groupBoxSelect.PerformLayout();
            this.panelBody.ResumeLayout(false);
            this.panelBody.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // A fresh object replaces any earlier one, so detail options that were edited but not
            // yet exported are dropped on re-import.
            this.setting = new PdfAutoExportSetting();
            this.setting.Load(data.LocalSettings);

            // Setting Checked raises the CheckedChanged handlers that enable panelBody and the
            // dependent controls, but only when the value actually changes.
            this.checkBoxAutoExport.Checked = this.setting.Enabled;

            // Both radio buttons are set from the one AutoFolder flag, so exactly one of them ends
            // up checked.
            this.radioButtonFolderAuto.Checked = this.setting.AutoFolder;
            this.radioButtonFolderManual.Checked = !(this.setting.AutoFolder);
            this.textBoxFolderManual.Text = this.setting.FolderPath;

            this.checkBoxMultiFile.Checked = this.setting.MultiFile;
            this.checkBoxDailyFilename.Checked = this.setting.DailyFileName;

            this.checkBoxFilename.Checked = this.setting.UseFilenameFormat;
            // The list is filled and keeps its selection even while checkBoxFilename is unchecked;
            // it is only disabled in that case.
            this.InitializeFilenameFormatCombobox(data, setting);

            this.checkBoxSize.Checked = this.setting.SizeFilterEnabled;
            this.checkBoxMark1.Checked = this.setting.Mark1;
            this.checkBoxMark2.Checked = this.setting.Mark2;
            this.checkBoxMark3.Checked = this.setting.Mark3;
            this.checkBoxMark4.Checked = this.setting.Mark4;

            // With no saved size filter the first paper entry is selected; otherwise the saved key
            // is matched against the entries' Value member.
            if (string.IsNullOrEmpty(setting.SizeFilter) == true)
            {
                this.comboBoxSize.SelectedIndex = 0;
            }
            else
            {
                this.comboBoxSize.SelectedValue = setting.SizeFilter;
            }
        }


        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            this.setting.Enabled = this.checkBoxAutoExport.Checked;
            this.setting.AutoFolder = this.radioButtonFolderAuto.Checked;
            this.setting.FolderPath = this.textBoxFolderManual.Text;
            this.setting.MultiFile = this.checkBoxMultiFile.Checked;
            this.setting.DailyFileName = this.checkBoxDailyFilename.Checked;

            this.setting.UseFilenameFormat = this.checkBoxFilename.Checked;
            // The format name is stored even when the filename option is off, so the choice
            // survives turning the option off and on again; UseFilenameFormat records whether the
            // name applies.
            this.setting.FilenameFormatName = this.valueBoxFormatNames.Value;

            this.setting.SizeFilterEnabled = this.checkBoxSize.Checked;
            this.setting.SizeFilter = (string)this.comboBoxSize.SelectedValue;
            this.setting.Mark1 = this.checkBoxMark1.Checked;
            this.setting.Mark2 = this.checkBoxMark2.Checked;
            this.setting.Mark3 = this.checkBoxMark3.Checked;
            this.setting.Mark4 = this.checkBoxMark4.Checked;

            this.setting.Save(data.LocalSettings);
        }

        /// <summary>
        /// Reloads the format names from the hosting dialog and keeps the current choice if it
        /// still exists. For example, with Value A and new names B, A, index 1 is selected. If A is
        /// gone or nothing was chosen, the first name is selected.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            // The value is read before Items.Clear because clearing the items drops the selection.
            string value = this.valueBoxFormatNames.Value;
            var names = dialog.GetFilenameFormatNames();
            this.valueBoxFormatNames.Items.Clear();
            this.valueBoxFormatNames.Items.AddRange(names);
            if (string.IsNullOrEmpty(value) == false)
            {
                int index = Array.IndexOf(names, value);
                if (0 <= index)
                {
                    this.valueBoxFormatNames.SelectedIndex = index;
                    return;
                }
            }
            this.valueBoxFormatNames.SelectedIndex = 0;
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Returns an empty string while the filename option is unchecked, so callers treat empty
        /// as no format.
        /// </summary>
        public virtual string GetSelectedFilenameFormatName()
        {
            if (this.checkBoxFilename.Checked)
            {
                return this.valueBoxFormatNames.Value;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// System formats come first and user formats follow, so index 0, the fallback, is the
        /// first system format when one exists. With no formats at all the list stays empty and
        /// nothing is selected.
        /// </summary>
        private void InitializeFilenameFormatCombobox(LocalSettingsData data, PdfAutoExportSetting setting)
        {
            List<string> names = new List<string>();
            foreach(var item in data.FilenameFormatSetting.SystemItems)
            {
                names.Add(item.Name);
            }
            foreach (var item in data.FilenameFormatSetting.UserItems)
            {
                names.Add(item.Name);
            }

            if (names.Count > 0)
            {
                this.valueBoxFormatNames.Items.AddRange(names);
                if ((string.IsNullOrEmpty(setting.FilenameFormatName)==false)&&(names.Contains(setting.FilenameFormatName)==true))
                {
                    this.valueBoxFormatNames.Value = setting.FilenameFormatName;
                }
                else
                {
                    this.valueBoxFormatNames.SelectedIndex = 0;
                }
            }
        }




        /// <summary>
        /// The folder box is read-only, so this dialog is how the manual path changes here; the box
        /// keeps its text unless the dialog returns OK.
        /// </summary>
        private void FlatButtonFolderSelect_Click(object sender, EventArgs e)
        {
            var dialog = new SelectFolderDialog();
            dialog.SelectedPath = this.textBoxFolderManual.Text;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxFolderManual.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// ColorType is kept as a string: mono maps to Black, gray maps to GrayScale, and any other
        /// value maps to Color, which is written back as color. Some paired members have different
        /// names, such as NotUseExternalColor with IsPrintOriginalColorExternalLayer and ShapeLevel
        /// with Digits, so the load list and the store list must stay matched pair by pair.
        /// </summary>
        private void FlatButtonPDFDetailSetting_Click(object sender, EventArgs e)
        {
            var dialog = new ExportPDFDialog();
            dialog.EnableSettingMode();
            if (this.setting.ColorType == "mono")
            {
                dialog.PrintColor = ExportPDFDialog.PrintColorTypes.Black;
            }
            else if (this.setting.ColorType == "gray")
            {
                dialog.PrintColor = ExportPDFDialog.PrintColorTypes.GrayScale;
            }
            else
            {
                dialog.PrintColor = ExportPDFDialog.PrintColorTypes.Color;
            }

            dialog.Paint = this.setting.Paint;
            dialog.IsDrawFlowDirection = this.setting.IsDrawFlowDirection;
            dialog.ScalePen = this.setting.ScalePen;
            dialog.NotUseNonSearchLayerColor = this.setting.NotUseNonSearchLayerColor;
            dialog.IsPrintOriginalColorExternalLayer = this.setting.NotUseExternalColor;
            dialog.IsPrintFloating = this.setting.IsPrintFloating;
            dialog.EmbedFont = this.setting.EmbedFont;
            dialog.EnabledPassword = this.setting.UsePassword;
            dialog.RawPassword = this.setting.Password;
            dialog.Permission = this.setting.Permission;
            dialog.Divide = this.setting.DivideLevel;
            dialog.Digits = this.setting.ShapeLevel;
            dialog.ImagePrecision = this.setting.ImageLevel;
            dialog.Microfigure = this.setting.MicroShape;

            dialog.PaperSize = this.setting.PaperSize;

            // Cancel leaves setting untouched. Values accepted with OK change only the in-memory
            // setting until ExportSettings saves it.
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                return;
            }
            switch(dialog.PrintColor)
            {
                case ExportPDFDialog.PrintColorTypes.Black:
                    this.setting.ColorType = "mono";
                    break;

                case ExportPDFDialog.PrintColorTypes.GrayScale:
                    this.setting.ColorType = "gray";
                    break;

                default:
                    this.setting.ColorType = "color";
                    break;
            }
            this.setting.Paint = dialog.Paint;
            this.setting.IsDrawFlowDirection = dialog.IsDrawFlowDirection;
            this.setting.ScalePen = dialog.ScalePen;
            this.setting.NotUseNonSearchLayerColor = dialog.NotUseNonSearchLayerColor;
            this.setting.NotUseExternalColor = dialog.IsPrintOriginalColorExternalLayer;
            this.setting.IsPrintFloating = dialog.IsPrintFloating;
            this.setting.EmbedFont = dialog.EmbedFont;
            this.setting.UsePassword = dialog.EnabledPassword;
            this.setting.Password = dialog.RawPassword;
            this.setting.Permission = dialog.Permission;
            this.setting.DivideLevel = dialog.Divide;
            this.setting.ShapeLevel = dialog.Digits;
            this.setting.ImageLevel = dialog.ImagePrecision;
            this.setting.MicroShape = dialog.Microfigure;
            this.setting.PaperSize = dialog.PaperSize;
        }

        /// <summary>
        /// The auto-export check box sits outside panelBody, so it stays usable while unchecking it
        /// disables every option inside the panel.
        /// </summary>
        private void CheckBoxAutoExport_CheckedChanged(object sender, EventArgs e)
        {
            bool check = this.checkBoxAutoExport.Checked;
            this.panelBody.Enabled = check;
        }



        /// <summary>
        /// Checking the auto radio unchecks this one, which also raises this handler and disables
        /// the path box and the browse button.
        /// </summary>
        private void RadioButtonFolderManual_CheckedChanged(object sender, EventArgs e)
        {
            bool use = this.radioButtonFolderManual.Checked;
            this.textBoxFolderManual.Enabled = use;
            this.flatButtonFolderSelect.Enabled = use;
        }

        private void CheckBoxSize_CheckedChanged(object sender, EventArgs e)
        {
            bool use = this.checkBoxSize.Checked;
            this.comboBoxSize.Enabled = use;
        }

        private void CheckBoxFilename_CheckedChanged(object sender, EventArgs e)
        {
            bool use = this.checkBoxFilename.Checked;
            this.valueBoxFormatNames.Enabled = use;
        }

        private System.Windows.Forms.CheckBox checkBoxAutoExport;
        private System.Windows.Forms.RadioButton radioButtonFolderAuto;
        private System.Windows.Forms.RadioButton radioButtonFolderManual;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxFolderManual;
        private ValleLia.Forms.Controls.FlatButton flatButtonFolderSelect;
        private System.Windows.Forms.CheckBox checkBoxMultiFile;
        private System.Windows.Forms.CheckBox checkBoxDailyFilename;
        private System.Windows.Forms.GroupBox groupBoxSelect;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private System.Windows.Forms.CheckBox checkBoxSize;
        private System.Windows.Forms.CheckBox checkBoxMark4;
        private System.Windows.Forms.CheckBox checkBoxMark2;
        private System.Windows.Forms.CheckBox checkBoxMark1;
        private System.Windows.Forms.CheckBox checkBoxMark3;
        private System.Windows.Forms.ComboBox comboBoxSize;
        private ValleLia.Forms.Controls.FlatButton flatButtonPDFDetailSetting;
        private System.Windows.Forms.Panel panelBody;
        private System.Windows.Forms.CheckBox checkBoxFilename;
        private ValleLia.Forms.Controls.ValueBox valueBoxFormatNames;
        private System.ComponentModel.IContainer components = null;
    }
}
