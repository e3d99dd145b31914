/*
 * A fixed-size modal dialog that holds four check boxes and OK/Cancel buttons for reflecting
 * automatic hidden lines. Callers set and read the four choices through the Target, Pattern, Gap
 * and Priority properties, each of which reads or writes the Checked state of one check box. Texts
 * and layout come from the class's resource file through ApplyResources. The OK and Cancel buttons
 * close the dialog with DialogResult.OK or DialogResult.Cancel, and the Escape key acts as Cancel.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// "自動かくれ線の反映" dialog
    /// </summary>
    public class AutoHiddenLineReflectDialog:Form
    {
        /// <summary>
        /// Each control below is created in InitializeComponent and shown through one property or
        /// one dialog result.
        /// </summary>
        private Button cancelButton;
        private Button okButton;
        private CheckBox targetCheckBox;
        private CheckBox patternCheckBox;
        private CheckBox gapCheckBox;
        private CheckBox priorityCheckBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Constructor
        /// </summary>
        public AutoHiddenLineReflectDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void ReleaseComponents()
        {
            if (components != null) 
            {
                components.Dispose();
            }
            // GC.KeepAlive(this) keeps the instance reachable up to this point, so it cannot be
            // finalized while a member is still running; the property accessors use the same
            // pattern.
            GC.KeepAlive(this);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoHiddenLineReflectDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.targetCheckBox = new System.Windows.Forms.CheckBox();
            this.patternCheckBox = new System.Windows.Forms.CheckBox();
            this.gapCheckBox = new System.Windows.Forms.CheckBox();
            this.priorityCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // targetCheckBox
            // 
            resources.ApplyResources(this.targetCheckBox, "targetCheckBox");
            this.targetCheckBox.Name = "targetCheckBox";
            this.targetCheckBox.UseVisualStyleBackColor = true;
            // 
            // patternCheckBox
            // 
            resources.ApplyResources(this.patternCheckBox, "patternCheckBox");
            this.patternCheckBox.Name = "patternCheckBox";
            this.patternCheckBox.UseVisualStyleBackColor = true;
            // 
            // gapCheckBox
            // 
            resources.ApplyResources(this.gapCheckBox, "gapCheckBox");
            this.gapCheckBox.Name = "gapCheckBox";
            this.gapCheckBox.UseVisualStyleBackColor = true;
            // 
            // priorityCheckBox
            // 
            resources.ApplyResources(this.priorityCheckBox, "priorityCheckBox");
            this.priorityCheckBox.Name = "priorityCheckBox";
            this.priorityCheckBox.UseVisualStyleBackColor = true;
            // 
            // AutoHiddenLineReflectDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.priorityCheckBox);
            this.Controls.Add(this.gapCheckBox);
            this.Controls.Add(this.patternCheckBox);
            this.Controls.Add(this.targetCheckBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoHiddenLineReflectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region UserProperty
        /// <summary>
        /// 対象
        /// </summary>
        public bool Target
        {
            get
            {
                // Reads the check box directly, so the value always matches what is shown on
                // screen.
                bool ret=targetCheckBox.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                targetCheckBox.Checked=value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 線種
        /// </summary>
        public bool Pattern
        {
            get
            {
                bool ret=patternCheckBox.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                patternCheckBox.Checked=value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 線間
        /// </summary>
        public bool Gap
        {
            get
            {
                bool ret=gapCheckBox.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                gapCheckBox.Checked=value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 優先順位
        /// </summary>
        public bool Priority
        {
            get
            {
                bool ret=priorityCheckBox.Checked;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                priorityCheckBox.Checked=value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                try
                {
                    // The release runs inside try so that base.Dispose(true) still runs in the
                    // finally block even if releasing the container throws.
                    ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path (disposing is false) only the base class cleans up, and
                // other managed objects are left alone.
                base.Dispose(false);
            }
        }
    }
}
