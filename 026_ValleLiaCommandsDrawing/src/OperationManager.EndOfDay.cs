/*
 * Modal dialog that asks for a template name and returns it through NewName. When the field is
 * empty or matches one of usedNames, OK shows an error and leaves the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using System.Drawing;
using ValleLia.Forms.Controls;
using System.ComponentModel;

namespace ValleLia.Commands.Drawing {
    public class AggregateTemplateEditNameDialog : Form {
        private Button cancelButton;
        private Button okButton;
        private ValueBox valueBoxTemplate;
        private System.ComponentModel.Container components;
        private List<string> usedNames;

        /// <summary>
        /// If InitializeComponent or the sizing throws, the base form is disposed before the
        /// exception leaves the constructor.
        /// </summary>
        public AggregateTemplateEditNameDialog(List<string> usedNames) {
            bool constructed = false;
            try {
                this.InitializeComponent();
                Size minimumSize = this.Size;
                MinimumSize = minimumSize;

                // The designed size becomes the minimum. Only the width may grow, up to 1280
                // DPI-scaled units, and the height stays fixed.
                Size maximumSize = new Size(DpiHelper.ToDevice(1280), Height);
                MaximumSize = maximumSize;
                DpiHelper.SetupDefaultFont(this);
                this.usedNames = usedNames;
                constructed = true;
            } finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }
        private void DisposeComponents() {
            System.ComponentModel.Container container = this.components;
            if (container != null) {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }
        private void InitializeComponent() {
            this.valueBoxTemplate = new ValueBox();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.SuspendLayout();
            this.valueBoxTemplate.Location = DpiHelper.ToDevice(new Point(23, 12));
            this.valueBoxTemplate.Size = DpiHelper.ToDevice(new Size(258, 19));
            this.valueBoxTemplate.Name = "valueBoxTemplate";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = DpiHelper.ToDevice(new Point(146, 50));
            this.cancelButton.Size = DpiHelper.ToDevice(new Size(75, 23));
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = DpiHelper.ToDevice(new Point(27, 50));
            this.okButton.Size = DpiHelper.ToDevice(new Size(75, 23));
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.TabIndex = 1;
            this.okButton.Click += this.okButton_Click;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Size = DpiHelper.ToDevice(new System.Drawing.Size(306, 88));
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.valueBoxTemplate);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AggregateTemplateEditNameDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "テンプレート名の入力";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Handles the button click, and setting DialogResult to None here overrides the OK result
        /// the button assigned, so the form stays open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(this.valueBoxTemplate.Text)) {
                this.DialogResult = DialogResult.None;
                ValleLia.Application.MessageBox.ShowError("テンプレート名を入力してください。");
                GC.KeepAlive(this);
            } else {
                foreach (string name in this.usedNames) {
                    // Comparison is exact and case-sensitive, and the first match is enough to
                    // reject the name.
                    if (name == this.valueBoxTemplate.Text) {
                        this.DialogResult = DialogResult.None;
                        ValleLia.Application.MessageBox.ShowError("すでに、このテンプレート名は使用されています。");
                        GC.KeepAlive(this);
                        break;
                    }
                }
            }
        }
        public string NewName {
            get {
                string text = this.valueBoxTemplate.Text;
                GC.KeepAlive(this);
                return text;
            }
            set {
                this.valueBoxTemplate.Text = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Disposes the designer container before the base form, even when that step throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    this.DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
