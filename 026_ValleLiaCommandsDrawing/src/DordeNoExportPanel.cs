/*
 * Provides the options panel for an export command: a radio pair choosing between the current view
 * and a selection, an external checkbox, and a start button. Both options can be loaded from and
 * saved to named entries in the application's Parameters store. Control events are forwarded to
 * the host as the panel's own events, always with the panel as sender and null event args. The
 * start click raises External_CheckedChanged first and ButtonStartClick second.
 */
namespace ValleLia.Commands.Drawing
{
    using System;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System.ComponentModel;
    using CheckBox = System.Windows.Forms.CheckBox;
    using RadioButton = System.Windows.Forms.RadioButton;

    public class DordeNoExportPanel :  UserControl, ICommandChildPanel
    {
        public DordeNoExportPanel()
        {
            // The flag turns true only after every setup step has run, so if any step throws, the
            // finally block disposes the half-built control before the exception leaves the
            // constructor.
            Boolean disposing = false;
            try {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "開始";
                disposing = true;
            }
            finally {
                if (disposing == false) {
                    base.Dispose(true);
                }
            }
        }

        public Boolean IsCurrentView {
            get { Boolean val = this.radioButtonCurrentView.Checked; GC.KeepAlive(this); return val; }
            // Both buttons are set explicitly rather than relying on radio auto-toggling, so
            // exactly one is checked after either assignment.
            set
            {
                if (value == true) 
                {
                    this.radioButtonCurrentView.Checked = true;
                    this.radioButtonSel.Checked = false;
                }
                else
                {
                    this.radioButtonCurrentView.Checked = false;
                    this.radioButtonSel.Checked = true;
                }
                GC.KeepAlive(this);
            }
        }

        public Boolean IsExternal
        {
            get { Boolean val = this.checkBoxExternal.Checked; GC.KeepAlive(this); return val; }
            set
            {
                this.checkBoxExternal.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public event EventHandler ButtonStartClick;

        public event EventHandler RadioButton_CheckedChanged;

        public event EventHandler External_CheckedChanged;

        /// <summary>
        /// The Enabled property is written only when the requested state differs from the current
        /// one.
        /// </summary>
        public void SetButtonStartEnable(Boolean enable)
        {
            if (this.buttonStart.Enabled != enable)
            {
                this.buttonStart.Enabled = enable;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the same keys that UpdateParameters writes, with true as the fallback value for
        /// each, so a first run starts on the current view with the external option checked.
        /// </summary>
        public virtual void AcquireParameters()
        {
            String name;
            name = "Cmd.Drawing.DordeNoExportPanel.IsCurrentView";
            this.IsCurrentView = Parameters.GetBoolean(name, true);
            name = "Cmd.Drawing.DordeNoExportPanel.IsExternal";
            this.IsExternal = Parameters.GetBoolean(name, true);
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            String name;
            name = "Cmd.Drawing.DordeNoExportPanel.IsCurrentView";
            Parameters.set_Boolean(name, this.IsCurrentView);
            name = "Cmd.Drawing.DordeNoExportPanel.IsExternal";
            Parameters.set_Boolean(name, this.IsExternal);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only the current-view button is wired to this handler. Because both radio buttons share
        /// this container, checking either one changes this button's state and fires it.
        /// </summary>
        private void RadioButtonCurrentView_CheckedChanged(Object sender, EventArgs e)
        {
            EventHandler handler = this.RadioButton_CheckedChanged;
            if (handler != null) {
                handler(this, null);
            }
        }

        /// <summary>
        /// External_CheckedChanged is raised before ButtonStartClick, so subscribers can read the
        /// checkbox state before the start action runs.
        /// </summary>
        private void ButtonStart_Click(Object sender, EventArgs e)
        {
            EventHandler externalHandler = this.External_CheckedChanged;
            if (externalHandler != null) {
                externalHandler(this, null);
            }
            EventHandler startHandler = this.ButtonStartClick;
            if (startHandler != null) {
                startHandler(this, null);
            }
        }

        private void CheckBoxExternal_CheckedChanged(Object sender, EventArgs e)
        {
            EventHandler handler = this.External_CheckedChanged;
            if (handler != null) {
                handler(this, null);
            }
        }

        /// <summary>
        /// The base dispose sits in a finally block, so it still runs even if disposing the
        /// component container throws.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing) {
                try {
                    this.DisposeManagedObjects ();
                }
                finally {
                    base.Dispose (true);
                }
            } else {
                base.Dispose (false);
            }
        }
        private void DisposeManagedObjects()
        {
            // The container may be null, and then there is nothing to dispose.
            Container container = this.components;
            if (container != null) {
                container.Dispose ();
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Layout is suspended while resources and child controls are applied, so the panel is laid
        /// out once at the end. The current-view button is checked here by default before any
        /// stored parameters are loaded.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (DordeNoExportPanel));
            this.checkBoxExternal = new CheckBox();
            this.radioButtonSel = new RadioButton();
            this.radioButtonCurrentView = new RadioButton();
            this.buttonStart = new FlatButton();
            this.SuspendLayout();
            componentResourceManager.ApplyResources(this.checkBoxExternal, "checkBoxExternal");
            this.checkBoxExternal.Name = "checkBoxExternal";
            this.checkBoxExternal.UseVisualStyleBackColor = true;
            this.checkBoxExternal.CheckedChanged += new EventHandler(this.CheckBoxExternal_CheckedChanged);
            componentResourceManager.ApplyResources(this.radioButtonSel, "radioButtonSel");
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            this.radioButtonCurrentView.Checked = true;
            componentResourceManager.ApplyResources(this.radioButtonCurrentView, "radioButtonCurrentView");
            this.radioButtonCurrentView.Name = "radioButtonCurrentView";
            this.radioButtonCurrentView.TabStop = true;
            this.radioButtonCurrentView.UseVisualStyleBackColor = true;
            this.radioButtonCurrentView.CheckedChanged += new EventHandler(this.RadioButtonCurrentView_CheckedChanged);
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            componentResourceManager.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.ButtonClick += new EventHandler(this.ButtonStart_Click);
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxExternal);
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.radioButtonCurrentView);
            this.Controls.Add(this.buttonStart);
            this.Name = "DordeNoExportPanel";
            this.ResumeLayout(false);
        }

        private CheckBox checkBoxExternal;
        private RadioButton radioButtonSel;
        private RadioButton radioButtonCurrentView;
        private FlatButton buttonStart;
        private System.ComponentModel.Container components;
    }
}
