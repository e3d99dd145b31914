namespace ValleLia.Shading
{
    public partial class ShadingScenePrintDialog
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxPrinters;
        private System.Windows.Forms.Button buttonProperty;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxScenes;
        private ValleLia.Forms.Controls.FlatButton buttonClearAll;
        private ValleLia.Forms.Controls.FlatButton buttonSelectAll;
        private ValleLia.Forms.Controls.FlatButton buttonCollapse;
        private ValleLia.Forms.Controls.FlatButton buttonExpand;
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeViewScenes;
        private System.Windows.Forms.GroupBox groupBoxPrint;
        private System.Windows.Forms.RadioButton radioButtonTableFormat;
        private System.Windows.Forms.RadioButton radioButtonPerPage;
        private System.Windows.Forms.Panel panelResolution;
        private ValleLia.Forms.Controls.Label labelDpi;
        private ValleLia.Forms.Controls.Label labelResolution;
        private System.Windows.Forms.Label labelHigh;
        private System.Windows.Forms.Label labelLow;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.TrackBar trackBarResolution;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingScenePrintDialog));
            this.comboBoxPrinters = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonProperty = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxScenes = new System.Windows.Forms.GroupBox();
            this.buttonClearAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCollapse = new ValleLia.Forms.Controls.FlatButton();
            this.buttonExpand = new ValleLia.Forms.Controls.FlatButton();
            this.treeViewScenes = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.groupBoxPrint = new System.Windows.Forms.GroupBox();
            this.panelResolution = new System.Windows.Forms.Panel();
            this.labelDpi = new ValleLia.Forms.Controls.Label();
            this.labelResolution = new ValleLia.Forms.Controls.Label();
            this.labelHigh = new System.Windows.Forms.Label();
            this.labelLow = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.trackBarResolution = new System.Windows.Forms.TrackBar();
            this.radioButtonTableFormat = new System.Windows.Forms.RadioButton();
            this.radioButtonPerPage = new System.Windows.Forms.RadioButton();
            this.groupBoxScenes.SuspendLayout();
            this.groupBoxPrint.SuspendLayout();
            this.panelResolution.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarResolution)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxPrinters
            // 
            resources.ApplyResources(this.comboBoxPrinters, "comboBoxPrinters");
            this.comboBoxPrinters.Name = "comboBoxPrinters";
            this.comboBoxPrinters.Style = ValleLia.Forms.Controls.ValueBoxStyle.LabelList;
            this.comboBoxPrinters.SelectedIndexChanged += new System.EventHandler(this.ComboBoxPrinters_SelectedIndexChanged);
            // 
            // buttonProperty
            // 
            resources.ApplyResources(this.buttonProperty, "buttonProperty");
            this.buttonProperty.Name = "buttonProperty";
            this.buttonProperty.UseVisualStyleBackColor = true;
            this.buttonProperty.Click += new System.EventHandler(this.ButtonProperty_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupBoxScenes
            // 
            resources.ApplyResources(this.groupBoxScenes, "groupBoxScenes");
            this.groupBoxScenes.Controls.Add(this.buttonClearAll);
            this.groupBoxScenes.Controls.Add(this.buttonSelectAll);
            this.groupBoxScenes.Controls.Add(this.buttonCollapse);
            this.groupBoxScenes.Controls.Add(this.buttonExpand);
            this.groupBoxScenes.Controls.Add(this.treeViewScenes);
            this.groupBoxScenes.Name = "groupBoxScenes";
            this.groupBoxScenes.TabStop = false;
            // 
            // buttonClearAll
            // 
            resources.ApplyResources(this.buttonClearAll, "buttonClearAll");
            this.buttonClearAll.FlatStyle = false;
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.buttonClearAll.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.FlatStyle = false;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.buttonSelectAll.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            // 
            // buttonCollapse
            // 
            resources.ApplyResources(this.buttonCollapse, "buttonCollapse");
            this.buttonCollapse.ButtonImageKey = "FolderMinus";
            this.buttonCollapse.FlatStyle = false;
            this.buttonCollapse.Name = "buttonCollapse";
            this.buttonCollapse.ShowImage = true;
            this.buttonCollapse.ShowText = false;
            // 
            // buttonExpand
            // 
            resources.ApplyResources(this.buttonExpand, "buttonExpand");
            this.buttonExpand.ButtonImageKey = "FolderPlus";
            this.buttonExpand.FlatStyle = false;
            this.buttonExpand.Name = "buttonExpand";
            this.buttonExpand.ShowImage = true;
            this.buttonExpand.ShowText = false;
            // 
            // treeViewScenes
            // 
            resources.ApplyResources(this.treeViewScenes, "treeViewScenes");
            this.treeViewScenes.CheckAllButton = this.buttonSelectAll;
            this.treeViewScenes.CollapseAllButton = this.buttonCollapse;
            this.treeViewScenes.ExpandAllButton = this.buttonExpand;
            this.treeViewScenes.Name = "treeViewScenes";
            this.treeViewScenes.UncheckAllButton = this.buttonClearAll;
            // 
            // groupBoxPrint
            // 
            resources.ApplyResources(this.groupBoxPrint, "groupBoxPrint");
            this.groupBoxPrint.Controls.Add(this.panelResolution);
            this.groupBoxPrint.Controls.Add(this.radioButtonTableFormat);
            this.groupBoxPrint.Controls.Add(this.radioButtonPerPage);
            this.groupBoxPrint.Name = "groupBoxPrint";
            this.groupBoxPrint.TabStop = false;
            // 
            // panelResolution
            // 
            resources.ApplyResources(this.panelResolution, "panelResolution");
            this.panelResolution.Controls.Add(this.labelDpi);
            this.panelResolution.Controls.Add(this.labelResolution);
            this.panelResolution.Controls.Add(this.labelHigh);
            this.panelResolution.Controls.Add(this.labelLow);
            this.panelResolution.Controls.Add(this.labelTitle);
            this.panelResolution.Controls.Add(this.trackBarResolution);
            this.panelResolution.Name = "panelResolution";
            // 
            // labelDpi
            // 
            resources.ApplyResources(this.labelDpi, "labelDpi");
            this.labelDpi.Name = "labelDpi";
            // 
            // labelResolution
            // 
            resources.ApplyResources(this.labelResolution, "labelResolution");
            this.labelResolution.Name = "labelResolution";
            // 
            // labelHigh
            // 
            resources.ApplyResources(this.labelHigh, "labelHigh");
            this.labelHigh.Name = "labelHigh";
            // 
            // labelLow
            // 
            resources.ApplyResources(this.labelLow, "labelLow");
            this.labelLow.Name = "labelLow";
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // trackBarResolution
            // 
            resources.ApplyResources(this.trackBarResolution, "trackBarResolution");
            this.trackBarResolution.Maximum = 20;
            this.trackBarResolution.Minimum = 1;
            this.trackBarResolution.Name = "trackBarResolution";
            this.trackBarResolution.Value = 6;
            this.trackBarResolution.ValueChanged += new System.EventHandler(this.TrackBarResolution_ValueChanged);
            // 
            // radioButtonTableFormat
            // 
            resources.ApplyResources(this.radioButtonTableFormat, "radioButtonTableFormat");
            this.radioButtonTableFormat.Name = "radioButtonTableFormat";
            this.radioButtonTableFormat.UseVisualStyleBackColor = true;
            // 
            // radioButtonPerPage
            // 
            resources.ApplyResources(this.radioButtonPerPage, "radioButtonPerPage");
            this.radioButtonPerPage.Checked = true;
            this.radioButtonPerPage.Name = "radioButtonPerPage";
            this.radioButtonPerPage.TabStop = true;
            this.radioButtonPerPage.UseVisualStyleBackColor = true;
            this.radioButtonPerPage.CheckedChanged += new System.EventHandler(this.RadioButtonPerPage_CheckedChanged);
            // 
            // ShadingScenePrintDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBoxPrint);
            this.Controls.Add(this.groupBoxScenes);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonProperty);
            this.Controls.Add(this.comboBoxPrinters);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingScenePrintDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBoxScenes.ResumeLayout(false);
            this.groupBoxPrint.ResumeLayout(false);
            this.groupBoxPrint.PerformLayout();
            this.panelResolution.ResumeLayout(false);
            this.panelResolution.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarResolution)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
