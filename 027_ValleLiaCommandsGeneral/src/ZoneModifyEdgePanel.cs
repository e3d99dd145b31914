/*
 * A WinForms user control with a keep-angle check box and three mutually exclusive radio buttons
 * that pick a ZoneEditType, both stored in the application-wide Parameters store.
 * AcquireParameters loads the stored values into the controls, and UpdateParameters writes the
 * current values back under the same keys. InitContextPanel copies the state of another instance
 * and keeps a reference to it, so later check box changes here are pushed to that instance. Check
 * box and radio changes raise KeepAngleCheckedEvent and ModifyEditType, with this panel as sender,
 * so the hosting command can react.
 */
#region Reference

using System;
using System.Windows.Forms;
using static ValleLia.Application;

#endregion

namespace ValleLia.Commands.General
{
    public class ZoneModifyEdgePanel : UserControl, ICommandChildPanel
    {
        public enum ZoneEditType
        {
            Both,
            Other,
            Another
        }

        /// <summary>
        /// If building the child controls or setting the font throws, the partly built control is
        /// disposed before the exception is rethrown.
        /// </summary>
        public ZoneModifyEdgePanel()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "作図方法";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Linked instance set by InitContextPanel. It stays null until then, and while it is set
        /// every check box change here is copied onto it.
        /// </summary>
        private ZoneModifyEdgePanel panel;

        private System.Windows.Forms.CheckBox checkBox_KeepAngle;
        private System.Windows.Forms.RadioButton radioButton_Both;
        private System.Windows.Forms.RadioButton radioButton_Other;
        private System.Windows.Forms.RadioButton radioButton_Another;
        private System.Windows.Forms.Panel panel_ModifyType;
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneModifyEdgePanel));
            this.checkBox_KeepAngle = new System.Windows.Forms.CheckBox();
            this.radioButton_Both = new System.Windows.Forms.RadioButton();
            this.radioButton_Other = new System.Windows.Forms.RadioButton();
            this.radioButton_Another = new System.Windows.Forms.RadioButton();
            this.panel_ModifyType = new System.Windows.Forms.Panel();
            this.panel_ModifyType.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBox_KeepAngle
            // 
            resources.ApplyResources(this.checkBox_KeepAngle, "checkBox_KeepAngle");
            this.checkBox_KeepAngle.Name = "checkBox_KeepAngle";
            this.checkBox_KeepAngle.UseVisualStyleBackColor = true;
            this.checkBox_KeepAngle.CheckedChanged += new System.EventHandler(this.checkBox_KeepAngle_CheckedChanged);
            // 
            // radioButton_Both
            // 
            resources.ApplyResources(this.radioButton_Both, "radioButton_Both");
            this.radioButton_Both.Checked = true;
            this.radioButton_Both.Name = "radioButton_Both";
            this.radioButton_Both.TabStop = true;
            this.radioButton_Both.UseVisualStyleBackColor = true;
            this.radioButton_Both.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_Other
            // 
            resources.ApplyResources(this.radioButton_Other, "radioButton_Other");
            this.radioButton_Other.Name = "radioButton_Other";
            this.radioButton_Other.UseVisualStyleBackColor = true;
            this.radioButton_Other.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_Another
            // 
            resources.ApplyResources(this.radioButton_Another, "radioButton_Another");
            this.radioButton_Another.Name = "radioButton_Another";
            this.radioButton_Another.UseVisualStyleBackColor = true;
            this.radioButton_Another.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // panel_ModifyType
            // 
            resources.ApplyResources(this.panel_ModifyType, "panel_ModifyType");
            this.panel_ModifyType.Controls.Add(this.radioButton_Another);
            this.panel_ModifyType.Controls.Add(this.radioButton_Other);
            this.panel_ModifyType.Controls.Add(this.radioButton_Both);
            this.panel_ModifyType.Name = "panel_ModifyType";
            // 
            // ZoneModifyEdgePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox_KeepAngle);
            this.Controls.Add(this.panel_ModifyType);
            this.Name = "ZoneModifyEdgePanel";
            this.panel_ModifyType.ResumeLayout(false);
            this.panel_ModifyType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public event EventHandler KeepAngleCheckedEvent;
        protected void raise_KeepAngleCheckedEvent(object value0, EventArgs value1)
        {
            KeepAngleCheckedEvent?.Invoke(value0, value1);
        }
        public event EventHandler ModifyEditType;
        protected void raise_ModifyEditType(object value0, EventArgs value1)
        {
            ModifyEditType?.Invoke(value0, value1);
        }

        public bool IsKeepAngle
        {
            get
            {
                return checkBox_KeepAngle.Checked;
            }
            set
            {
                checkBox_KeepAngle.Checked = value;
            }
        }

        /// <summary>
        /// The getter falls back to Both when no radio button is checked. The setter leaves the
        /// selection unchanged for a value outside the three members. Checking one button unchecks
        /// its siblings because all three share panel_ModifyType.
        /// </summary>
        public ZoneEditType EditType
        {
            get
            {
                if (radioButton_Both.Checked)
                {
                    return ZoneEditType.Both;
                }
                else if (radioButton_Other.Checked)
                {
                    return ZoneEditType.Other;
                }
                else if (radioButton_Another.Checked)
                {
                    return ZoneEditType.Another;
                }
                return ZoneEditType.Both;
            }
            set
            {
                if (value == ZoneEditType.Both)
                {
                    radioButton_Both.Checked = true;
                }
                else if (value == ZoneEditType.Other)
                {
                    radioButton_Other.Checked = true;
                }
                else if (value == ZoneEditType.Another)
                {
                    radioButton_Another.Checked = true;
                }
            }
        }
        /// <summary>
        /// Defaults are unchecked and Both. Assigning through the properties runs the same change
        /// handlers as a user click, but only when the value actually differs from the current one.
        /// </summary>
        public virtual void AcquireParameters()
        {
            const string name1 = "CmdPanel.Common.ZoneModifyEdgePanel.IsKeepAngle";
            IsKeepAngle = Parameters.GetBoolean(name1, false);

            const string name2 = "CmdPanel.Common.ZoneModifyEdgePanel.EditType";
            EditType = Parameters.GetEnum<ZoneEditType>(name2, ZoneEditType.Both);
        }
        /// <summary>
        /// The keys must match those in AcquireParameters, or a stored value would never be read
        /// back.
        /// </summary>
        public virtual void UpdateParameters()
        {
            const string name1 = "CmdPanel.Common.ZoneModifyEdgePanel.IsKeepAngle";
            Parameters.set_Boolean(name1, IsKeepAngle);

            const string name2 = "CmdPanel.Common.ZoneModifyEdgePanel.EditType";
            Parameters.SetValue(name2, EditType);
        }

        /// <summary>
        /// The enabled state is set here directly because copying an unchanged Checked value does
        /// not fire the check box handler. If control has no radio button checked, this panel keeps
        /// its own selection. The panel field is assigned last, so a check box change caused by the
        /// copy is not pushed back to control.
        /// </summary>
        public void InitContextPanel(ZoneModifyEdgePanel control)
        {
            this.checkBox_KeepAngle.Checked = control.checkBox_KeepAngle.Checked;
            if (this.checkBox_KeepAngle.Checked)
            {
                this.radioButton_Both.Enabled = true;
                this.radioButton_Other.Enabled = true;
                this.radioButton_Another.Enabled = true;
            }
            else
            {
                this.radioButton_Both.Enabled = false;
                this.radioButton_Other.Enabled = false;
                this.radioButton_Another.Enabled = false;
            }
            if (control.radioButton_Both.Checked)
            {
                this.radioButton_Both.Checked = true;
            }
            else if (control.radioButton_Other.Checked)
            {
                this.radioButton_Other.Checked = true;
            }
            else if (control.radioButton_Another.Checked)
            {
                this.radioButton_Another.Checked = true;
            }
            this.panel = control;
        }

        /// <summary>
        /// Setting the linked panel's box runs that panel's handler in turn whenever the value
        /// changes. The radio buttons are enabled only while keep-angle is checked.
        /// </summary>
        private void checkBox_KeepAngle_CheckedChanged(object sender, EventArgs e)
        {
            if (this.panel != null)
            {
                this.panel.checkBox_KeepAngle.Checked = IsKeepAngle;
            }
            if (IsKeepAngle)
            {
                this.radioButton_Both.Enabled = true;
                this.radioButton_Other.Enabled = true;
                this.radioButton_Another.Enabled = true;
            }
            else
            {
                this.radioButton_Both.Enabled = false;
                this.radioButton_Other.Enabled = false;
                this.radioButton_Another.Enabled = false;
            }
            raise_KeepAngleCheckedEvent(this, e);
        }

        /// <summary>
        /// All three radio buttons share this handler. Switching the selection fires CheckedChanged
        /// on both the old and the new button, so ModifyEditType is raised twice for each switch.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            raise_ModifyEditType(this, e);
        }
    }
}
