/*
 * Lets the user edit one scene name in a ValueBox through the SceneName property, which maps null
 * to an empty string both ways. The constructor replaces the designer's borderless style with a
 * sizable frame and fixes the height, so only the width can change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Shading
{
    public class ShadingSceneNameChangeDialog : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private ValueBox valueBoxSceneName;
        private Container components = null;

        public ShadingSceneNameChangeDialog()
        {
            // Disposes the form if setup throws, since the caller never receives it.
            bool initCompleted = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.FormBorderStyle = FormBorderStyle.Sizable;
                // Minimum and maximum heights both equal the current height; width runs from 196
                // units scaled by DPI up to the width of the screen showing the form.
                this.MinimumSize = new Size(Application.DpiHelper.ToDevice(196), Height);
                this.MaximumSize = new Size(Screen.FromControl(this).Bounds.Width, Height);
                initCompleted = true;
            }
            finally
            {
                if (!initCompleted)
                    this.Dispose(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShadingSceneNameChangeDialog));
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.valueBoxSceneName = new ValueBox();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // valueBoxSceneName
            // 
            resources.ApplyResources(this.valueBoxSceneName, "valueBoxSceneName");
            this.valueBoxSceneName.Name = "valueBoxSceneName";
            // 
            // ShadingSceneNameChangeDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.valueBoxSceneName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingSceneNameChangeDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.ResumeLayout(false);
        }

        public string SceneName
        {
            get => string.IsNullOrEmpty(this.valueBoxSceneName.Value) ? "" : this.valueBoxSceneName.Value;
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.valueBoxSceneName.Value = "";
                else
                    this.valueBoxSceneName.Value = value;
            }
        }
    }
}
