/*
 * A small borderless drop-down form that holds one check box, whose state is exposed as
 * WithExternal. Each change of the check box is passed on as WithExternalCheckedChanged, with this
 * form as sender. This includes changes made by setting WithExternal in code, because CheckBox
 * raises CheckedChanged whenever Checked actually changes. The form registers itself with
 * FormManager as a drop-down when it is shown and removes itself once it is closed.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    public class PropertyExportStartPanelDropDown : Form
    {
        private CheckBox checkBoxExternal;
        private Container components;
        public event EventHandler WithExternalCheckedChanged;
        
        public PropertyExportStartPanelDropDown()
        {
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl) this);
                // Replaces the None border set in InitializeComponent with a tool-window frame.
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            }
            catch
            {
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
                    // Runs in finally, so the base form is released even if disposing the
                    // components fails.
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (PropertyExportStartPanelDropDown));
            this.checkBoxExternal = new CheckBox();
            this.SuspendLayout();
            resources.ApplyResources((object) this.checkBoxExternal, "checkBoxExternal");
            this.checkBoxExternal.Name = "checkBoxExternal";
            this.checkBoxExternal.UseVisualStyleBackColor = true;
            this.checkBoxExternal.CheckedChanged += new EventHandler(this.CheckBoxExternal_CheckedChanged);
            resources.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add((Control) this.checkBoxExternal);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = nameof (PropertyExportStartPanelDropDown);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        
        public bool WithExternal
        {
            get
            {
                bool flag = this.checkBoxExternal.Checked;
                GC.KeepAlive((object) this);
                return flag;
            }
            set
            {
                this.checkBoxExternal.Checked = value;
                GC.KeepAlive((object) this);
            }
        }
        
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration runs after the base Shown handlers and is undone in OnFormClosed, so
            // FormManager tracks the form from when it is displayed until it closes.
            FormManager.AddDropDown((Form) this);
        }
        
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            FormManager.Remove(this);
        }
        
        private void CheckBoxExternal_CheckedChanged(object sender, System.EventArgs e)
        {
            // With no subscribers the change is dropped. Otherwise the original event args are
            // passed through unchanged.
            if (this.WithExternalCheckedChanged == null)
                return;
            this.WithExternalCheckedChanged((object) this, e);
        }
    }
}
