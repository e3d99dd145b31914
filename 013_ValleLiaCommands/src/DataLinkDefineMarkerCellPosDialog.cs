/*
 * Shows a modal dialog that asks for a positive output count and a choice between two direction
 * items. The caller sets SubTitle, OutputCount and IsDirLeftRight before showing it, and OnShown
 * copies them into the controls through Initialize. On close with any result but Cancel,
 * OnFormClosing checks the count and writes both values back into the same public fields. A bad
 * count shows an error and keeps the dialog open.
 */
namespace ValleLia.Commands
{
    using System;
    using System.Windows.Forms;

    public class DataLinkDefineMarkerCellPosDialog : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.ValueBox valueBoxCount;
        private ValleLia.Forms.Controls.ValueBox valueBoxDir;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.ComponentModel.Container components;

        public DataLinkDefineMarkerCellPosDialog()
        {
            // If InitializeComponent or the font setup throws, the half-built form is disposed
            // before the exception goes up.
            bool success = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // This overrides the None border that InitializeComponent sets.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                success = true;
            }
            finally
            {
                if (!success) this.Dispose();
            }
        }

        /// <summary>
        /// These fields are inputs before the dialog is shown and results after it closes without
        /// Cancel.
        /// </summary>
        public string SubTitle;
        public int OutputCount;
        public bool IsDirLeftRight;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineMarkerCellPosDialog));
            this.valueBoxCount = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxDir = new ValleLia.Forms.Controls.ValueBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // valueBoxCount
            // 
            resources.ApplyResources(this.valueBoxCount, "valueBoxCount");
            this.valueBoxCount.Name = "valueBoxCount";
            this.valueBoxCount.TitleAlwaysEnabled = true;
            this.valueBoxCount.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // valueBoxDir
            // 
            resources.ApplyResources(this.valueBoxDir, "valueBoxDir");
            this.valueBoxDir.Items.Add(resources.GetString("valueBoxDir.Items"));
            this.valueBoxDir.Items.Add(resources.GetString("valueBoxDir.Items1"));
            this.valueBoxDir.Name = "valueBoxDir";
            this.valueBoxDir.SelectedIndex = 0;
            this.valueBoxDir.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxDir.TitleAlwaysEnabled = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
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
            // DataLinkDefineMarkerCellPosDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.valueBoxDir);
            this.Controls.Add(this.valueBoxCount);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataLinkDefineMarkerCellPosDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        private void Initialize()
        {
            // The resource-loaded title is used as a format string, and a null or empty SubTitle
            // becomes an empty string.
            if (string.IsNullOrEmpty(this.SubTitle))
            {
                string subTitle = "";
                this.Text = string.Format(this.Text, subTitle);
            }
            else
            {
                string subTitle = this.SubTitle;
                this.Text = string.Format(this.Text, subTitle);
            }

            int outputCount = this.OutputCount;
            // A count below one, such as 0 or -3, is shown as 1.
            if (outputCount < 1) outputCount = 1;
            this.valueBoxCount.ValueInteger = outputCount;

            // False selects item 0 and true selects item 1, the same mapping OnFormClosing reads
            // back.
            int selectedIndex = !this.IsDirLeftRight ? 0 : 1;
            this.valueBoxDir.SelectedIndex = selectedIndex;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.Initialize();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult != DialogResult.Cancel)
            {
                string s = this.valueBoxCount.Value.ToString().Trim();
                uint outputCount = 1u;
                // Parsing as uint turns away negative input, and "outputCount >= 1u" turns away zero. The
                // cast to int below can overflow for values above int.MaxValue.
                if (!string.IsNullOrEmpty(s) && uint.TryParse(s, out outputCount) && outputCount >= 1u)
                {
                    this.OutputCount = (int)outputCount;
#pragma warning disable IDE0045
                    bool isDirLeftRight;
                    // Any index other than 1 counts as false.
                    if (this.valueBoxDir.SelectedIndex != 1)
                        isDirLeftRight = false;
                    else
                        isDirLeftRight = true;
#pragma warning restore IDE0045
                    this.IsDirLeftRight = isDirLeftRight;
                }
                else
                {
                    _ = ValleLia.Application.MessageBox.ShowError("1以上の数を指定してください。", this.Text);
                    // Cancelling the close keeps the dialog open for correction and leaves both
                    // fields unchanged.
                    e.Cancel = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
