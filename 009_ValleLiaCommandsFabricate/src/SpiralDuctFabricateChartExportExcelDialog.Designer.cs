using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace ValleLia.Commands.Fabricate
{
    partial class SpiralDuctFabricateChartExportExcelDialog
    {
        private CheckBox autoOpenExcelCheckBox;
        private Panel numberAndAttributeContainerPanel;
        private Panel templateContainerPanel;
        private Button okButton;
        private Button cancelButton;
        private Container components;

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                try {
                    if (components != null) {
                        components.Dispose();
                    }
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpiralDuctFabricateChartExportExcelDialog));
            autoOpenExcelCheckBox = new CheckBox();
            numberAndAttributeContainerPanel = new Panel();
            templateContainerPanel = new Panel();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // autoOpenExcelCheckBox
            // 
            resources.ApplyResources(autoOpenExcelCheckBox, "autoOpenExcelCheckBox");
            autoOpenExcelCheckBox.Name = "autoOpenExcelCheckBox";
            autoOpenExcelCheckBox.UseVisualStyleBackColor = true;
            // 
            // numberAndAttributeContainerPanel
            // 
            resources.ApplyResources(numberAndAttributeContainerPanel, "numberAndAttributeContainerPanel");
            numberAndAttributeContainerPanel.Name = "numberAndAttributeContainerPanel";
            // 
            // templateContainerPanel
            // 
            resources.ApplyResources(templateContainerPanel, "templateContainerPanel");
            templateContainerPanel.Name = "templateContainerPanel";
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
            // SpiralDuctFabricateChartExportExcelDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(autoOpenExcelCheckBox);
            Controls.Add(numberAndAttributeContainerPanel);
            Controls.Add(templateContainerPanel);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SpiralDuctFabricateChartExportExcelDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(SpiralDuctFabricateChartExportExcelDialog_FormClosing);
            ResumeLayout(false);
        }
        #region Private Constant

        #endregion

        #region Property
        public string SaveFileName { get { return this.saveFileName; } }
        public bool IsAutoOpenExcel { get { return this.autoOpenExcelCheckBox.Checked; } set { this.autoOpenExcelCheckBox.Checked = value; } }
        public ChartCreateTemplatePanel TemplatePanel { get { return this.templatePanel; } }
        public ChartCreateNumberAndAttributePanel NumberAndAttributePanel { get { return this.numberAndAttributePanel; } }
        #endregion

        #region Public Method
        public void AcquireParameters()
        {
            this.templatePanel.AcquireParameters();
            this.numberAndAttributePanel.AcquireParameters();
            this.IsAutoOpenExcel = Application.Parameters.GetBoolean("Cmd.Fabricate.SpiralDuctFabricateChartExportExcelDialog.IsAutoOpenExcel", true);
        }

        public void UpdateParameters()
        {
            this.templatePanel.UpdateParameters();
            this.numberAndAttributePanel.UpdateParameters();
            Application.Parameters.set_Boolean("Cmd.Fabricate.SpiralDuctFabricateChartExportExcelDialog.IsAutoOpenExcel", this.IsAutoOpenExcel);
        }
        #endregion

        #region Private Method

        #endregion
    }
}
