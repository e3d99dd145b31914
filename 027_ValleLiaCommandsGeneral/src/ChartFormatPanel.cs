/*
 * Holds a saved append-mode flag, shows it as a checked toggle button, and lets the Ctrl key
 * invert it while held. AcquireParameters loads the flag from application parameters under a fixed
 * key, and UpdateParameters writes it back. UpdateState is called repeatedly and compares the
 * current Ctrl state with ctrlflg, the Ctrl state from its previous call, so each press and each
 * release flips the mode once. Button clicks also flip the mode and raise ButtonAppendModeClick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;

namespace ValleLia.Commands.General {
    public class ChartFormatPanel : System.Windows.Forms.UserControl, ICommandChildPanel, ValleLia.Forms.IRibbonItemPanel {

        #region -- Component Designer generated code --
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// This method is used by Visual Designer.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartFormatPanel));
            appendModeButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // appendModeButton
            // 
            resources.ApplyResources(this.appendModeButton, "appendModeButton");
            this.appendModeButton.FlatStyle = false;
            this.appendModeButton.Name = "appendModeButton";
            this.appendModeButton.ShowImage = true;
            this.appendModeButton.Click += new System.EventHandler(this.appendModeButton_Click);
            // 
            // ChartFormatPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.appendModeButton);
            this.Name = "ChartFormatPanel";
            this.ResumeLayout(false);
        }
        #endregion


        private FlatButton appendModeButton;

        #region Events
        public event EventHandler ButtonAppendModeClick;
        #endregion

        #region Events
        public event EventHandler AppendModeUpdateState;
        #endregion

        #region Shared Fields
        private bool appendmode;
        #endregion

        #region -- Accessors --
        /// <summary>
        /// The setter keeps the button's Checked state equal to the flag but raises no event, so
        /// callers raise ButtonAppendModeClick or AppendModeUpdateState themselves.
        /// </summary>
        public bool AppendMode {
            get { return appendmode; }
            set {

                appendmode = value;

                if (value == true) {
                    this.appendModeButton.Checked = true;
                } else {
                    this.appendModeButton.Checked = false;
                }

            }
        }

        /// <summary>
        /// Get parameters and set it to AppendMode.
        /// </summary>
        public virtual void AcquireParameters() {
            string key;

            key = "Cmd.General.ChartFormatPanel.AppendMode";
            // A missing parameter yields false, so append mode then starts off.
            this.AppendMode = ValleLia.Application.Parameters.GetBoolean(key, false);
        }

        /// <summary>
        /// Store this.AppendMode to the application parameters.
        /// </summary>
        public virtual void UpdateParameters() {
            string key;

            key = "Cmd.General.ChartFormatPanel.AppendMode";
            // Uses the same key as AcquireParameters, so the stored value is read back on the next
            // load.
            ValleLia.Application.Parameters.set_Boolean(key, this.AppendMode);

        }
        #endregion

        #region -- Constructors --
        public ChartFormatPanel() {

            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.Text = "選択方法";
            this.histories = new List<double>();

            // Setup method
            string imageKey;

            imageKey = "Cmd.Operation.ChangeAppendMode";
            this.appendModeButton.Image = ValleLia.Application.SmallImages[imageKey];
            this.ctrlflg = false;
        }
        #endregion

        #region -- Initialize UI --
        private List<double> histories;
        private ChartFormatPanel contextRibbon;
        #endregion

        public void InitContextPanel(ChartFormatPanel control) {
            this.SuspendLayout();

            // Fixes the panel height at 22 logical pixels, converted to device pixels for the
            // current DPI.
            this.Height = ValleLia.Application.DpiHelper.ToDevice(22);

            this.ResumeLayout(false);
            this.contextRibbon = control;
        }

        /// <summary>
        /// Update the state of user control. Toggles the append mode when the Ctrl key is pressed or released.
        /// </summary>
        /// <param name="stateChanged">
        /// Set to true when the state of this panel was changed while it was hidden.
        /// </param>
        public virtual void UpdateState(bool stateChanged) {

            // Acts only on transitions: repeated calls while Ctrl stays held, or stays released,
            // change nothing. Example: with the mode false, pressing Ctrl sets it true; releasing
            // Ctrl sets it false and raises AppendModeUpdateState.
            if (ValleLia.Application.ModifierKeys.Ctrl) {
                if(this.ctrlflg == false) {
                    if (this.AppendMode == true) {
                        this.AppendMode = false;
                        // AppendModeUpdateState is raised only when the mode is switched off,
                        // never when it is switched on.
                        this.AppendModeUpdateState?.Invoke(this, null);
                    } else {
                        this.AppendMode = true;
                    }
                } 
                // Recorded after the toggle so that the next call sees Ctrl as already held.
                this.ctrlflg = true;
            } else {
                if (this.ctrlflg == true) {
                    if (this.AppendMode == true) {
                        this.AppendMode = false;
                        this.AppendModeUpdateState?.Invoke(this, null);
                    } else {
                        this.AppendMode = true;
                    }
                }
                this.ctrlflg = false;
                
            }
        }

        #region -- Event Handlers --


        /// <summary>
        /// A click toggles the mode without touching ctrlflg, so a later Ctrl release still flips
        /// whatever mode is set at that time.
        /// </summary>
        private void appendModeButton_Click(object sender, EventArgs e) {
            if (this.AppendMode == true) {
                this.AppendMode = false;
            } else {
                this.AppendMode = true;
            }
            this.ButtonAppendModeClick?.Invoke(this, null);
        }
        #endregion


        /// <summary>
        /// Ctrl state seen on the previous UpdateState call; it starts false.
        /// </summary>
        bool ctrlflg;
    }
}
