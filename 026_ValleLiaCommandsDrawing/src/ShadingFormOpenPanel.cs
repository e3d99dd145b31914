/*
 * A WinForms user control that holds the shading view-direction options: an angle combo box, up
 * and down radio buttons and a current-viewport check box, exposed as read-only properties.
 * AcquireParameters loads these options from stored parameters with defaults, and UpdateParameters
 * writes them back under the same keys. InitContextPanel copies another panel's values into this
 * one and keeps that panel as a link, after which the change handlers mirror every edit made here
 * onto it. The constructor disposes the control if its setup throws.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
    public class ShadingFormOpenPanel : UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngle;
        private System.Windows.Forms.RadioButton radioButtonDown;
        private System.Windows.Forms.RadioButton radioButtonUp;
        private System.Windows.Forms.CheckBox checkBoxCurrentViewport;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private Container components;
        /// <summary>
        /// Linked panel that receives mirrored changes; it stays null until InitContextPanel runs,
        /// so the handlers do nothing before then.
        /// </summary>
        private ShadingFormOpenPanel contextRibbon;

        public ShadingFormOpenPanel()
        {
            // The flag is set only after setup finishes, so an exception in between leaves it
            // false and the finally block disposes the partly built control while the exception
            // still propagates.
            bool fDontDispose = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.Text = "視点方向";

                // Seven values are added in ascending order; index 3 below selects the fourth
                // item, 25, as the initial angle.
                this.comboBoxAngle.Items.Add(5);
                this.comboBoxAngle.Items.Add(10);
                this.comboBoxAngle.Items.Add(15);
                this.comboBoxAngle.Items.Add(25);
                this.comboBoxAngle.Items.Add(45);
                this.comboBoxAngle.Items.Add(60);
                this.comboBoxAngle.Items.Add(90);

                this.comboBoxAngle.SelectedIndex = 3;
                fDontDispose = true;
            }
            finally
            {
                if (fDontDispose == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void ReleaseComponents()
        {
            // Releases the designer container if it exists; called from Dispose(true).
            if (components != null)
            {
                components.Dispose();
            }
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingFormOpenPanel));
            this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.radioButtonDown = new System.Windows.Forms.RadioButton();
            this.radioButtonUp = new System.Windows.Forms.RadioButton();
            this.checkBoxCurrentViewport = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // comboBoxAngle
            // 
            resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
            this.comboBoxAngle.Name = "comboBoxAngle";
            this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.VT_2DDISTANCE;
            this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
            // 
            // radioButtonDown
            // 
            resources.ApplyResources(this.radioButtonDown, "radioButtonDown");
            this.radioButtonDown.Name = "radioButtonDown";
            this.radioButtonDown.TabStop = true;
            this.radioButtonDown.UseVisualStyleBackColor = true;
            this.radioButtonDown.CheckedChanged += new System.EventHandler(this.radioButtonUpDown_CheckedChanged);
            // 
            // radioButtonUp
            // 
            resources.ApplyResources(this.radioButtonUp, "radioButtonUp");
            this.radioButtonUp.Name = "radioButtonUp";
            this.radioButtonUp.TabStop = true;
            this.radioButtonUp.UseVisualStyleBackColor = true;
            this.radioButtonUp.CheckedChanged += new System.EventHandler(this.radioButtonUpDown_CheckedChanged);
            // 
            // checkBoxCurrentViewport
            // 
            resources.ApplyResources(this.checkBoxCurrentViewport, "checkBoxCurrentViewport");
            this.checkBoxCurrentViewport.Name = "checkBoxCurrentViewport";
            this.checkBoxCurrentViewport.UseVisualStyleBackColor = true;
            this.checkBoxCurrentViewport.CheckedChanged += new System.EventHandler(this.checkBoxCurrentViewport_CheckedChanged);
            // 
            // ShadingFormOpenPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxCurrentViewport);
            this.Controls.Add(this.radioButtonUp);
            this.Controls.Add(this.radioButtonDown);
            this.Controls.Add(this.comboBoxAngle);
            this.Name = "ShadingFormOpenPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public bool IsDown
        {
            get
            {
                // Reports only the down button, so false means up is checked or neither is.
                bool retval = this.radioButtonDown.Checked;
                return retval;
            }
        }

        public bool IsCurrentViewport
        {
            get
            {
                bool retval = this.checkBoxCurrentViewport.Checked;
                return retval;
            }
        }

        public double Angle
        {
            get
            {
                // Returns the combo box's ValueDouble, the same value that AcquireParameters sets
                // and UpdateParameters stores.
                double dval = this.comboBoxAngle.ValueDouble;
                return dval;
            }
        }

        #region ICommandChildPanel メンバ
        public virtual void AcquireParameters()
        {
            string parameterKey;

            parameterKey = "CmdPanel.General.ShadingFormOpenPanel.IsDown";
            // Up is set to the inverse of Down so that exactly one button is checked after
            // loading; the defaults are up, current viewport on, and an angle of 10.
            this.radioButtonDown.Checked = Parameters.GetBoolean(parameterKey, false);
            this.radioButtonUp.Checked = this.radioButtonDown.Checked ? false : true;

            parameterKey = "CmdPanel.General.ShadingFormOpenPanel.IsCurrentViewport";
            this.checkBoxCurrentViewport.Checked = Parameters.GetBoolean(parameterKey, true);

            parameterKey = "CmdPanel.General.ShadingFormOpenPanel.Angle";
            this.comboBoxAngle.ValueDouble = Parameters.GetDouble(parameterKey, 10);
        }

        public virtual void UpdateParameters()
        {
            string parameterKey;
            // Stores the three values under the keys that AcquireParameters reads.
            Parameters.set_Boolean("CmdPanel.General.ShadingFormOpenPanel.IsDown", this.radioButtonDown.Checked);
            Parameters.set_Boolean("CmdPanel.General.ShadingFormOpenPanel.IsCurrentViewport", this.checkBoxCurrentViewport.Checked);
            parameterKey = "CmdPanel.General.ShadingFormOpenPanel.Angle";
            Parameters.set_Double(parameterKey, this.comboBoxAngle.ValueDouble);
        }

        public void InitContextPanel(ShadingFormOpenPanel control)
        {
            // The values are copied before the link is stored, so when no panel was linked before,
            // the change events raised by these assignments don't write back into control.
            this.comboBoxAngle.ValueDouble = control.comboBoxAngle.ValueDouble;
            this.checkBoxCurrentViewport.Checked = control.checkBoxCurrentViewport.Checked;
            this.radioButtonDown.Checked = control.radioButtonDown.Checked;
            this.radioButtonUp.Checked = control.radioButtonUp.Checked;

            this.contextRibbon = control;
        }
        #endregion

        private void comboBoxAngle_TextChanged(object sender, EventArgs e)
        {
            // Pushes the edited angle to the linked panel, if there is one.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.comboBoxAngle.ValueDouble = this.comboBoxAngle.ValueDouble;
            }
        }

        private void checkBoxCurrentViewport_CheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                // Mirrors the check box state to the linked panel, if there is one.
                this.contextRibbon.checkBoxCurrentViewport.Checked = this.checkBoxCurrentViewport.Checked;
            }
        }

        private void radioButtonUpDown_CheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                // Both radio states are copied because a change on either button, including the
                // one being unchecked, raises this handler.
                this.contextRibbon.radioButtonDown.Checked = this.radioButtonDown.Checked;
                this.contextRibbon.radioButtonUp.Checked = this.radioButtonUp.Checked;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true; base disposal runs in both
            // cases, and the finally makes it run even if releasing throws.
            if(disposing)
            {
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }    
    }
}
