namespace ValleLia.Commands.Parts
{
    partial class OptionSupportSelectionAddDialog
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSupportSelectionAddDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.insertQuantityComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.anchor1QuantityComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.anchor2QuantityComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.materialAComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.weightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.lengthLTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.lengthHTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.materialBComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.materialCComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.insertValueComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.anchor1ValueComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.anchor2ValueComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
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
            // insertQuantityComboBox
            // 
            resources.ApplyResources(this.insertQuantityComboBox, "insertQuantityComboBox");
            this.insertQuantityComboBox.Name = "insertQuantityComboBox";
            this.insertQuantityComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // anchor1QuantityComboBox
            // 
            resources.ApplyResources(this.anchor1QuantityComboBox, "anchor1QuantityComboBox");
            this.anchor1QuantityComboBox.Name = "anchor1QuantityComboBox";
            this.anchor1QuantityComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // anchor2QuantityComboBox
            // 
            resources.ApplyResources(this.anchor2QuantityComboBox, "anchor2QuantityComboBox");
            this.anchor2QuantityComboBox.Name = "anchor2QuantityComboBox";
            this.anchor2QuantityComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // materialAComboBox
            // 
            resources.ApplyResources(this.materialAComboBox, "materialAComboBox");
            this.materialAComboBox.Name = "materialAComboBox";
            this.materialAComboBox.OwnerDropDown = true;
            this.materialAComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.materialAComboBox.DropDown += new System.EventHandler(this.MaterialAComboBox_DropDown);
            // 
            // weightTextBox
            // 
            resources.ApplyResources(this.weightTextBox, "weightTextBox");
            this.weightTextBox.Name = "weightTextBox";
            this.weightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.INT;
            // 
            // lengthLTextBox
            // 
            resources.ApplyResources(this.lengthLTextBox, "lengthLTextBox");
            this.lengthLTextBox.Name = "lengthLTextBox";
            this.lengthLTextBox.ValueType = ValleLia.Forms.Controls.ValueType.INT;
            // 
            // lengthHTextBox
            // 
            resources.ApplyResources(this.lengthHTextBox, "lengthHTextBox");
            this.lengthHTextBox.Name = "lengthHTextBox";
            this.lengthHTextBox.ValueType = ValleLia.Forms.Controls.ValueType.INT;
            // 
            // materialBComboBox
            // 
            resources.ApplyResources(this.materialBComboBox, "materialBComboBox");
            this.materialBComboBox.Name = "materialBComboBox";
            this.materialBComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // materialCComboBox
            // 
            resources.ApplyResources(this.materialCComboBox, "materialCComboBox");
            this.materialCComboBox.Name = "materialCComboBox";
            this.materialCComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // insertValueComboBox
            // 
            resources.ApplyResources(this.insertValueComboBox, "insertValueComboBox");
            this.insertValueComboBox.Name = "insertValueComboBox";
            this.insertValueComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // anchor1ValueComboBox
            // 
            resources.ApplyResources(this.anchor1ValueComboBox, "anchor1ValueComboBox");
            this.anchor1ValueComboBox.Name = "anchor1ValueComboBox";
            this.anchor1ValueComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // anchor2ValueComboBox
            // 
            resources.ApplyResources(this.anchor2ValueComboBox, "anchor2ValueComboBox");
            this.anchor2ValueComboBox.Name = "anchor2ValueComboBox";
            this.anchor2ValueComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // OptionSupportSelectionAddDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.anchor2ValueComboBox);
            this.Controls.Add(this.anchor1ValueComboBox);
            this.Controls.Add(this.insertValueComboBox);
            this.Controls.Add(this.materialCComboBox);
            this.Controls.Add(this.materialBComboBox);
            this.Controls.Add(this.lengthHTextBox);
            this.Controls.Add(this.lengthLTextBox);
            this.Controls.Add(this.weightTextBox);
            this.Controls.Add(this.materialAComboBox);
            this.Controls.Add(this.anchor2QuantityComboBox);
            this.Controls.Add(this.anchor1QuantityComboBox);
            this.Controls.Add(this.insertQuantityComboBox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionSupportSelectionAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OptionSupportSelectionAddDialog_FormClosing);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline insertQuantityComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline anchor1QuantityComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline anchor2QuantityComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline materialAComboBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline weightTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline lengthLTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline lengthHTextBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline materialBComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline materialCComboBox;
        private ValleLia.Forms.Controls.ValueBox insertValueComboBox;
        private ValleLia.Forms.Controls.ValueBox anchor1ValueComboBox;
        private ValleLia.Forms.Controls.ValueBox anchor2ValueComboBox;
    }
}
