/*
 * Hosts a template chooser panel and a numbering/attribute panel in a resizable dialog, feeding
 * the chosen template into the numbering panel and into the OK button's enabled state. When the
 * dialog closes with OK, it requires at least one selected numbering key, then asks for a save
 * path whose filter and default extension follow the template's extension. The chosen path is kept
 * in saveFileName and its folder is stored in application parameters. Clicking the template edit
 * action ends the dialog with Abort instead.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ValleLia.Commands.Fabricate
{
    public partial class SpiralDuctFabricateChartExportExcelDialog : Form {
        #region Private Field
        /// <summary>
        /// Used only to build the suggested save file name.
        /// </summary>
        private string documentName;
        /// <summary>
        /// Set only after the save dialog returns OK during an OK close, so it stays null after
        /// Cancel or Abort.
        /// </summary>
        private string saveFileName;
        private ChartCreateTemplatePanel templatePanel;
        private ChartCreateNumberAndAttributePanel numberAndAttributePanel;
        #endregion

        #region Private Event
        /// <summary>
        /// Keeps the numbering panel in step with the selected template, and allows OK only while a
        /// template is selected.
        /// </summary>
        private void ChartCreateTemplatePanel_TemplateChanged(object sender, EventArgs e) {
            this.numberAndAttributePanel.SetTemplateDocumentInfo(this.templatePanel.SelectedDocumentInfo);
            this.okButton.Enabled = this.templatePanel.SelectedDocumentInfo != null;
        }

        /// <summary>
        /// Setting DialogResult closes the modal form with Abort, which lets the caller tell an
        /// edit request apart from OK or Cancel; FormClosing skips its checks for this result.
        /// </summary>
        private void ChartCreateTemplatePanel_TemplateEditClicked(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Abort;
        }
        #endregion

        #region Public Constructor
        public SpiralDuctFabricateChartExportExcelDialog(string documentName, Tools.FabricateTemplateCommandType commandType, NumberingDictionary fabricateNumberingDictionary) {

            // If any setup step throws, the partly built form is disposed before the exception is
            // rethrown.
            try {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont( this );

				((Form)this).Text = "加工集計";
                // Replaces the None border set in InitializeComponent so the dialog can be
                // resized.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.templatePanel = new ChartCreateTemplatePanel(commandType, null);
                this.templatePanel.Dock = DockStyle.Fill;
                this.templateContainerPanel.Controls.Add(this.templatePanel);
                this.templatePanel.TemplateChanged += new EventHandler(this.ChartCreateTemplatePanel_TemplateChanged);
                this.templatePanel.TemplateEditClicked += new EventHandler(this.ChartCreateTemplatePanel_TemplateEditClicked);

                this.numberAndAttributePanel = new ChartCreateNumberAndAttributePanel(commandType);
                this.numberAndAttributePanel.Dock = DockStyle.Fill;
                this.numberAndAttributeContainerPanel.Controls.Add(this.numberAndAttributePanel);
                this.numberAndAttributePanel.SetNumberingDictionary(fabricateNumberingDictionary);
                this.documentName = documentName;
                // Run once by hand so the numbering panel and OK button match the initial template
                // before any change event fires; the handler never reads its null arguments.
                ChartCreateTemplatePanel_TemplateChanged(this, null);
            } catch {
                Dispose(true);
                throw;
            }
        }
        #endregion

        #region Public Method

        #endregion

        #region Private Method
        private void SpiralDuctFabricateChartExportExcelDialog_FormClosing(object sender, FormClosingEventArgs e) {

            // Only OK closes are validated, so other results close with no prompts.
            if (this.DialogResult == DialogResult.OK) {
                if (this.numberAndAttributePanel.SelectedNumberingKeys.Count == 0) {
                    Application.MessageBox.ShowError("出力する系統を選択してください", this.Text);
                    // Cancelling the close keeps the dialog open so the user can fix the
                    // selection.
                    e.Cancel = true;
                    return;
                }

				// With no template info, the OK close goes ahead without a save dialog and
				// saveFileName stays unchanged.
				if (this.templatePanel.SelectedTemplateInfo == null) {
					return;
				}
 
                // The template extension carries a leading valvavan, so ".xlsx" becomes "xlsx" for the
                // filter test and DefaultExt; any other extension falls back to the .xls filter.
                String extension = this.templatePanel.SelectedTemplateInfo.Extension.Substring(1);
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("FabricateListup.SaveFolder");
                if (extension == "xlsx") {
                    saveFileDialog.Filter = "加工集計ファイル (*.xlsx)|*.xlsx";    
                } else {
                    saveFileDialog.Filter = "加工集計ファイル (*.xls)|*.xls";                    
                }
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.DefaultExt = extension;
                // For a document named "Plan1", this gives "加工集計(Plan1) - " followed by today's
                // date as six digits.
                saveFileDialog.FileName = "加工集計" + "(" + this.documentName + ") - " + DateTime.Today.ToString("yyMMdd");
                // Adjusts the name so it is unique in the initial folder for the default
                // extension.
                saveFileDialog.FileName = Math.StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
                saveFileDialog.FileOk += Application.Tools.CheckExcelFileName;
                
                // Cancelling the save dialog keeps this dialog open instead of closing it with OK.
                if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK) {
                    e.Cancel = true;
                    return;
                }
                this.saveFileName = saveFileDialog.FileName;

                // Stores the chosen folder so the next export starts there.
                Application.Parameters.set_String("FabricateListup.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));
            } 
        }
        #endregion
    }
}
