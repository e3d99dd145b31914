/*
 * Lets the user choose between two base options with a pair of radio buttons, exposed as
 * PointBase, which is true when radioButton2 is checked. UpdateParameters stores the choice in a
 * static field shared by every instance, and AcquireParameters restores it, so the choice carries
 * over between panels. A panel linked through InitContextPanel forwards each change to the panel
 * it was linked to, while an unlinked panel raises CheckChanged instead.
 */
namespace ValleLia.Commands.Facility {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class TrimRouteEdgePanel : UserControl, ICommandChildPanel {
        // メソッド
        public TrimRouteEdgePanel() {
            bool successfulConstruction = false;
            try {
                this.InitializeComponent();
                global::ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "基準";
                successfulConstruction = true;
            }
            finally {
                if (!successfulConstruction) {
                    base.Dispose(true);
                }
            }
        }

        public virtual void AcquireParameters() {
            this.radioButton2.Checked = pointBaseBackup;
            this.radioButton1.Checked = !pointBaseBackup;
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    if (this.components != null) {
                        this.components.Dispose();
                    }
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrimRouteEdgePanel));
            this.radioButton2 = new RadioButton();
            this.radioButton1 = new RadioButton();
            base.SuspendLayout();
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Checked = true;
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            resources.ApplyResources(this, "$this");
            this.AccessibleRole = AccessibleRole.None;
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Name = "TrimRouteEdgePanel";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public void InitContextPanel(TrimRouteEdgePanel control) {
            this.PointBase = control.PointBase;
            base.SuspendLayout();
            this.Height = global::ValleLia.Application.DpiHelper.ToDevice(0x2c);
            base.ResumeLayout(false);
            // contextRibbon is set last, so the PointBase copy above is not forwarded back to
            // control.
            this.contextRibbon = control;
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e) {
            if (this.contextRibbon != null) {
                // Setting the linked panel's PointBase flips its buttons, so that panel's own
                // handler runs and, if it has no link of its own, raises its CheckChanged.
                this.contextRibbon.PointBase = this.PointBase;
            }
            else {
                if (this.CheckChanged != null) {
                    this.CheckChanged(this, e);
                }
            }
        }

        public virtual void UpdateParameters() {
            pointBaseBackup = this.radioButton2.Checked;
        }

        // プロパティ
        public bool PointBase {
            get {
                return this.radioButton2.Checked;
            }
            set {
                this.radioButton2.Checked = value;
                // Both buttons are set explicitly, and the handler runs for each button whose
                // state flips.
                this.radioButton1.Checked = !value;
            }
        }

        // イベント
        public event EventHandler CheckChanged;

        // フィールド
        private static bool pointBaseBackup = true;
        private IContainer components;
        private TrimRouteEdgePanel contextRibbon;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
    }
}
