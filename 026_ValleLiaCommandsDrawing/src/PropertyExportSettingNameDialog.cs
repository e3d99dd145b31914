/*
 * Collects a name and an optional comment for a saved set of export settings, read and written
 * through SettingName and Comment. The OK button is enabled only while the trimmed name is
 * non-empty, and this is rechecked on each name change. When the dialog closes with OK,
 * OnFormClosing compares the untrimmed name with UsedSettingName. On a match it shows an error,
 * cancels the close and puts focus back in the name box, so UsedSettingName must be assigned
 * before the user can press OK.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Label = ValleLia.Forms.Controls.Label;

namespace ValleLia.Commands.Drawing
{
    public class PropertyExportSettingNameDialog : Form, IMoveFocusByEnterKey
    {
        private Button buttonOK;
        private Button buttonCancel;
        private Label labelSettingName;
        private Label labelComment;
        private ValueBox textBoxSettingName;
        private TextBox textBoxComment;
        private Container components;
        public StringCollection UsedSettingName;
        
        public PropertyExportSettingNameDialog()
        {
            try
            {
                this.InitializeComponent();
                // The border style is set after InitializeComponent, so it replaces the None
                // assigned there and the dialog gets a fixed single-line frame.
                DpiHelper.SetupDefaultFont((ContainerControl) this);
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
            }
            catch
            {
                // If setup fails, the partly built form is disposed and then the exception is
                // rethrown unchanged.
                this.Dispose(true);
                throw;
            }
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                    GC.KeepAlive((object) this);
                }
                finally
                {
                    // The base form is disposed in finally, so its handle and controls are
                    // released even if disposing the components throws.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (PropertyExportSettingNameDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.labelSettingName = new Label();
            this.labelComment = new Label();
            this.textBoxSettingName = new ValueBox();
            this.textBoxComment = new TextBox();
            this.SuspendLayout();
            resources.ApplyResources((object) this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources((object) this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources((object) this.labelSettingName, "labelSettingName");
            this.labelSettingName.Name = "labelSettingName";
            resources.ApplyResources((object) this.labelComment, "labelComment");
            this.labelComment.Name = "labelComment";
            resources.ApplyResources((object) this.textBoxSettingName, "textBoxSettingName");
            this.textBoxSettingName.Name = "textBoxSettingName";
            this.textBoxSettingName.PasswordChar = '\0';
            this.textBoxSettingName.ValueChanged += new EventHandler(this.TextBoxSettingName_TextChanged);
            resources.ApplyResources((object) this.textBoxComment, "textBoxComment");
            this.textBoxComment.Name = "textBoxComment";
            resources.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl) this.buttonCancel;
            this.Controls.Add((Control) this.textBoxSettingName);
            this.Controls.Add((Control) this.textBoxComment);
            this.Controls.Add((Control) this.labelComment);
            this.Controls.Add((Control) this.labelSettingName);
            this.Controls.Add((Control) this.buttonCancel);
            this.Controls.Add((Control) this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof (PropertyExportSettingNameDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        public string SettingName
        {
            get
            {
                string str = this.textBoxSettingName.Value;
                GC.KeepAlive((object) this);
                return str;
            }
            set
            {
                this.textBoxSettingName.Value = value;
                GC.KeepAlive((object) this);
            }
        }
        
        public string Comment
        {
            get
            {
                string text = this.textBoxComment.Text;
                GC.KeepAlive((object) this);
                return text;
            }
            set
            {
                this.textBoxComment.Text = value;
                GC.KeepAlive((object) this);
            }
        }
        
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus from the name box to the comment box and then to OK, all in group
            // 0.
            list.Add((Control) this.textBoxSettingName, 0);
            list.Add((Control) this.textBoxComment, 0);
            list.Add((Control) this.buttonOK, 0);
            GC.KeepAlive((object) this);
        }
        
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Any result other than OK skips the check. The match is exact and case-sensitive:
            // with "Pump" in UsedSettingName, "Pump" is rejected, while "pump" and "Pump " are
            // accepted.
            if (this.DialogResult != DialogResult.OK || !this.UsedSettingName.Contains(this.SettingName))
                return;
            ValleLia.Application.MessageBox.ShowError("すでに同名の保存セットがあります", "保存項目の設定");
            e.Cancel = true;
            this.textBoxSettingName.Focus();
            GC.KeepAlive((object) this);
        }
        
        public void TextBoxSettingName_TextChanged(object sender, System.EventArgs e)
        {
            // A name of only whitespace counts as empty: "   " trims to "" and disables OK.
            this.buttonOK.Enabled = !string.IsNullOrEmpty(this.textBoxSettingName.Value.Trim());
            GC.KeepAlive((object) this);
        }
    }
}
