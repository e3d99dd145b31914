using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    partial class SetSizeDialog
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetSizeDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.flatButtonSwap = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // textBoxWithHeadline1
            // 
            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            // 
            // textBoxWithHeadline2
            // 
            resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
            this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
            this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            // 
            // flatButtonSwap
            // 
            resources.ApplyResources(this.flatButtonSwap, "flatButtonSwap");
            this.flatButtonSwap.ButtonImageKey = "WHChange";
            this.flatButtonSwap.FlatStyle = false;
            this.flatButtonSwap.Name = "flatButtonSwap";
            this.flatButtonSwap.ShowImage = true;
            this.flatButtonSwap.ShowText = false;
            this.flatButtonSwap.ButtonClick += new System.EventHandler(this.flatButtonSwap_ButtonClick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // SetSizeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.flatButtonSwap);
            this.Controls.Add(this.textBoxWithHeadline2);
            this.Controls.Add(this.textBoxWithHeadline1);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetSizeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SetSizeDialog_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline2;
        private ValleLia.Forms.Controls.FlatButton flatButtonSwap;
        private Button buttonCancel;
    }
}
