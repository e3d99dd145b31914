/*
 * Two WinForms panels for a parts-creation command, each built by its designer-style
 * InitializeComponent and disposing itself if construction fails. The first panel shows six
 * checkboxes whose states load from and save to Parameters under keys beginning
 * "CmdPanel.Parts.UserPartsCreatePanel.", and its read-only properties expose those states. The
 * second panel holds one toggle button and re-raises the button's checked change as its own
 * CheckedChanged event. Its parameter methods are empty.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Six independent checkboxes. AcquireParameters and UpdateParameters move their states to and
    /// from Parameters, and the Check properties read them directly.
    /// </summary>
    public class UserPartsCreatePanel : UserControl, ICommandChildPanel
    {
        private Label label1;

        private CheckBox checkBoxPenColor;

        private CheckBox checkBoxPenWidth;

        private CheckBox checkBoxPenPattern;

        private CheckBox checkBoxPaint;

        private CheckBox checkBoxHatchStyle;

        private CheckBox checkBoxCGColor;

        private HelpIcon helpIconUserParts;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// These properties read the live checkbox state, so they reflect unsaved user changes even
        /// before UpdateParameters runs.
        /// </summary>
        public bool CheckPenColor => checkBoxPenColor.Checked;

        public bool CheckPaint => checkBoxPaint.Checked;

        public bool CheckPenPattern => checkBoxPenPattern.Checked;

        public bool CheckHatchStyle => checkBoxHatchStyle.Checked;

        public bool CheckPenWidth => checkBoxPenWidth.Checked;

        public bool CheckCGColor => checkBoxCGColor.Checked;

        public UserPartsCreatePanel()
        {
            bool constructed = false;
            // If InitializeComponent or font setup throws, the finally block disposes the
            // half-built control so its child controls and resources are not left alive; constructed is
            // set only after every step succeeds.
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                base.Text = "部材の登録";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the designer container only when called with disposing true and the container
        /// exists, then lets the base class dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = (System.ComponentModel.ComponentResourceManager)(new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreatePanel)));

            this.checkBoxPenColor = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxPaint = new System.Windows.Forms.CheckBox();
            this.checkBoxPenPattern = new System.Windows.Forms.CheckBox();
            this.checkBoxHatchStyle = new System.Windows.Forms.CheckBox();
            this.checkBoxPenWidth = new System.Windows.Forms.CheckBox();
            this.checkBoxCGColor = new System.Windows.Forms.CheckBox();
            this.helpIconUserParts = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            // 
            // checkBoxPenColor
            // 
            resources.ApplyResources(this.checkBoxPenColor, "checkBoxPenColor");
            this.checkBoxPenColor.Name = "checkBoxPenColor";
            this.checkBoxPenColor.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxPaint
            // 
            resources.ApplyResources(this.checkBoxPaint, "checkBoxPaint");
            this.checkBoxPaint.Name = "checkBoxPaint";
            this.checkBoxPaint.UseVisualStyleBackColor = true;
            // 
            // checkBoxPenPattern
            // 
            resources.ApplyResources(this.checkBoxPenPattern, "checkBoxPenPattern");
            this.checkBoxPenPattern.Name = "checkBoxPenPattern";
            this.checkBoxPenPattern.UseVisualStyleBackColor = true;
            // 
            // checkBoxHatchStyle
            // 
            resources.ApplyResources(this.checkBoxHatchStyle, "checkBoxHatchStyle");
            this.checkBoxHatchStyle.Name = "checkBoxHatchStyle";
            this.checkBoxHatchStyle.UseVisualStyleBackColor = true;
            // 
            // checkBoxPenWidth
            // 
            resources.ApplyResources(this.checkBoxPenWidth, "checkBoxPenWidth");
            this.checkBoxPenWidth.Name = "checkBoxPenWidth";
            this.checkBoxPenWidth.UseVisualStyleBackColor = true;
            // 
            // checkBoxCGColor
            // 
            resources.ApplyResources(this.checkBoxCGColor, "checkBoxCGColor");
            this.checkBoxCGColor.Name = "checkBoxCGColor";
            this.checkBoxCGColor.UseVisualStyleBackColor = true;
            // 
            // helpIconUserParts
            // 
            resources.ApplyResources(this.helpIconUserParts, "helpIconUserParts");
            this.helpIconUserParts.Name = "helpIconUserParts";
            this.helpIconUserParts.PageName = "UserPartsCreatePanelClear";
            // 
            // UserPartsCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUserParts);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxCGColor);
            this.Controls.Add(this.checkBoxPenWidth);
            this.Controls.Add(this.checkBoxHatchStyle);
            this.Controls.Add(this.checkBoxPenPattern);
            this.Controls.Add(this.checkBoxPaint);
            this.Controls.Add(this.checkBoxPenColor);
            this.Name = "UserPartsCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Each checkbox takes the stored boolean for its key, read with true as the second
        /// argument. The keys must stay identical to those in UpdateParameters, or saved states
        /// will not round-trip.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string text = "CmdPanel.Parts.UserPartsCreatePanel.CheckPenColor";
            this.checkBoxPenColor.Checked = Parameters.GetBoolean(text, true);
            string paintKey = "CmdPanel.Parts.UserPartsCreatePanel.CheckPaint";
            this.checkBoxPaint.Checked = Parameters.GetBoolean(paintKey, true);
            string penPatternKey = "CmdPanel.Parts.UserPartsCreatePanel.CheckPenPattern";
            this.checkBoxPenPattern.Checked = Parameters.GetBoolean(penPatternKey, true);
            string hatchStyleKey = "CmdPanel.Parts.UserPartsCreatePanel.CheckHatchStyle";
            this.checkBoxHatchStyle.Checked = Parameters.GetBoolean(hatchStyleKey, true);
            string penWidthKey = "CmdPanel.Parts.UserPartsCreatePanel.CheckPenWidth";
            this.checkBoxPenWidth.Checked = Parameters.GetBoolean(penWidthKey, true);
            string cgColorKey = "CmdPanel.Parts.UserPartsCreatePanel.CheckCGColor";
            this.checkBoxCGColor.Checked = Parameters.GetBoolean(cgColorKey, true);
        }

        /// <summary>
        /// Writes every checkbox's current state under the same six keys that AcquireParameters
        /// reads. Calling it after AcquireParameters with no user changes stores back the loaded
        /// values.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key = "CmdPanel.Parts.UserPartsCreatePanel.CheckPenColor";
            Parameters.set_Boolean(key, this.checkBoxPenColor.Checked);
            string key2 = "CmdPanel.Parts.UserPartsCreatePanel.CheckPaint";
            Parameters.set_Boolean(key2, this.checkBoxPaint.Checked);
            string key3 = "CmdPanel.Parts.UserPartsCreatePanel.CheckPenPattern";
            Parameters.set_Boolean(key3, this.checkBoxPenPattern.Checked);
            string key4 = "CmdPanel.Parts.UserPartsCreatePanel.CheckHatchStyle";
            Parameters.set_Boolean(key4, this.checkBoxHatchStyle.Checked);
            string key5 = "CmdPanel.Parts.UserPartsCreatePanel.CheckPenWidth";
            Parameters.set_Boolean(key5, this.checkBoxPenWidth.Checked);
            string key6 = "CmdPanel.Parts.UserPartsCreatePanel.CheckCGColor";
            Parameters.set_Boolean(key6, this.checkBoxCGColor.Checked);
        }
    }

    /// <summary>
    /// A single-toggle panel whose state lives only in the button. It is not stored in Parameters,
    /// so callers read or set it through CheckNotRotate.
    /// </summary>
    public class UserPartsCreateNotRotatePanel : UserControl, ICommandChildPanel
    {

        /// <summary>
        /// Raised with this panel as sender and the button's original EventArgs, so subscribers
        /// never see the inner button.
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// Both accessors pass straight through to the button's Checked, so the panel keeps no
        /// separate copy that could drift.
        /// </summary>
        public bool CheckNotRotate
        {
            get
            {
                return this.notRotateSelectButton.Checked;
            }
            set
            {
                this.notRotateSelectButton.Checked = value;
            }
        }

        public UserPartsCreateNotRotatePanel()
        {
            bool v = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                base.Text = "形状の登録";
                v = true;
            }
            finally
            {
                if (!v)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Intentionally empty: the toggle state is not loaded from Parameters.
        /// </summary>
        public virtual void AcquireParameters()
        {
        }

        /// <summary>
        /// Intentionally empty: the toggle state is not saved to Parameters.
        /// </summary>
        public virtual void UpdateParameters()
        {
        }

        /// <summary>
        /// InitializeComponent wires this handler to the button's CheckedChange. The
        /// null-conditional call makes a change with no subscribers a no-op.
        /// </summary>
        private void NotRotateSelectButton_CheckedChanged(object sender, EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = (System.ComponentModel.ComponentResourceManager)(new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateNotRotatePanel)));
            this.notRotateSelectButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            //
            // notRotateSelectButton
            //
            resources.ApplyResources(this.notRotateSelectButton, "notRotateSelectButton");
            this.notRotateSelectButton.BackColor = System.Drawing.SystemColors.Control;
            this.notRotateSelectButton.CheckOnClick = true;
            this.notRotateSelectButton.FlatStyle = false;
            this.notRotateSelectButton.Name = "notRotateSelectButton";
            this.notRotateSelectButton.CheckedChange += new System.EventHandler(this.NotRotateSelectButton_CheckedChanged);
            //
            // UserPartsCreateNotRotatePanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.notRotateSelectButton);
            this.Name = "UserPartsCreateNotRotatePanel";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// InitializeComponent creates this button with CheckOnClick set, so each click toggles
        /// Checked and fires the forwarding handler.
        /// </summary>
        private FlatButton notRotateSelectButton;

        private System.ComponentModel.Container components = null;

    }



}
