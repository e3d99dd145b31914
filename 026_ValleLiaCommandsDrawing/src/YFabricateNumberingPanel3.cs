/*
 * A WinForms control with two check boxes for the before and next joint options. The constructor
 * flag selects the caption and which of two parameter key sets, plain or SpiralDuct, the panel
 * loads and saves. AcquireParameters fills the boxes and then sets started, and from then on each
 * toggle is forwarded as CheckedChanged. BeforeJoint and NextJoint report a box as set only when
 * it is both checked and enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class YFabricateNumberingPanel3 : UserControl, ICommandChildPanel
    {
        #region [Fields]
        /// <summary>
        /// Stays false until AcquireParameters finishes, so loading saved values does not raise
        /// CheckedChanged.
        /// </summary>
        private bool started;
        /// <summary>
        /// Decides both the caption and whether the SpiralDuct keys are used.
        /// </summary>
        private bool isPipe;
        private Label label1;
        private CheckBox checkBoxBefore;
        private CheckBox checkBoxNext;
        private System.ComponentModel.Container components;
        private EventHandler _CheckedChanged;
        #endregion
        #region [Constructor]
        /// <param name="isPipeFabricate"></param>
        public YFabricateNumberingPanel3(bool isPipeFabricate)
        {
            // If building the controls or applying the font throws, the half-built control is
            // disposed before the exception is rethrown.
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.isPipe = isPipeFabricate;
                if (isPipeFabricate)
                {
                    this.Text = "ユニット図の設定";
                }
                else
                {
                    this.Text = "加工図の設定";
                }
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region [Clean up]
        /// <summary>
        /// Releases the designer container when one exists; it is called from Dispose(bool).
        /// </summary>
        private void Dispose()
        {
            System.ComponentModel.Container components1 = components;
            if (components1 != null)
                components1.Dispose();

            GC.KeepAlive(this);
        }
        #endregion

        #region [Windows]
        /// <summary>
        /// Each check box gets its own handler, but both handlers forward to the same
        /// CheckedChanged event.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingPanel3));
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxBefore = new System.Windows.Forms.CheckBox();
            this.checkBoxNext = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.checkBoxBefore, "checkBoxBefore");
            this.checkBoxBefore.Name = "checkBoxBefore";
            this.checkBoxBefore.UseVisualStyleBackColor = true;
            this.checkBoxBefore.CheckedChanged += new System.EventHandler(this.checkBoxBefore_CheckedChanged);

            resources.ApplyResources(this.checkBoxNext, "checkBoxNext");
            this.checkBoxNext.Name = "checkBoxNext";
            this.checkBoxNext.UseVisualStyleBackColor = true;
            this.checkBoxNext.CheckedChanged += new System.EventHandler(this.checkBoxNext_CheckedChanged);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;

            this.Controls.Add(this.checkBoxNext);
            this.Controls.Add(this.checkBoxBefore);
            this.Controls.Add(this.label1);
            this.Name = "YFabricateNumberingPanel3";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region [General functions]
        /// <summary>
        /// A box that is checked but disabled reads as false. The setter changes only Checked and
        /// does not touch Enabled.
        /// </summary>
        public bool BeforeJoint
        {
            get
            {
                bool f = (this.checkBoxBefore.Checked && this.checkBoxBefore.Enabled);
                GC.KeepAlive(this);
                return f;
            }
            set
            {
                this.checkBoxBefore.Checked = value;
                GC.KeepAlive(this);
            }
        }
        public bool NextJoint
        {

            get
            {
                bool f = (this.checkBoxNext.Checked && this.checkBoxNext.Enabled);
                GC.KeepAlive(this);
                return f;
            }
            set
            {
                this.checkBoxNext.Checked = value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region [Events]
        /// <summary>
        /// Handlers are stored in _CheckedChanged through explicit Combine and Remove calls.
        /// </summary>
        public event EventHandler CheckedChanged
        {
            add
            {
                _CheckedChanged = (EventHandler)Delegate.Combine(_CheckedChanged, value);
                GC.KeepAlive(this);
            }
            remove
            {
                _CheckedChanged = (EventHandler)Delegate.Remove(_CheckedChanged, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Does nothing when no handler is attached; the sender is the check box that was toggled.
        /// </summary>
        protected void raise_CheckedChanged(object value0, EventArgs value1)
        {
            if (_CheckedChanged != null)
            {
                _CheckedChanged(value0, value1);
            }
        }
        #endregion

        #region [Implementation of the interface ICommandChildPanel]
        /// <summary>
        /// Defaults passed to GetBoolean: for pipe panels, false for before and true for next; for
        /// SpiralDuct panels, false for both. Both properties are set while started is false, so no
        /// event is raised.
        /// </summary>
        public virtual void AcquireParameters()
        {
            if (this.isPipe)
            {
                bool joint1 = ValleLia.Application.Parameters.GetBoolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.BeforeJoint", false);
                bool joint2 = ValleLia.Application.Parameters.GetBoolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.NextJoint", true);
                this.BeforeJoint = joint1;
                this.NextJoint = joint2;
            }
            else
            {
                bool joint1 = ValleLia.Application.Parameters.GetBoolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.BeforeJoint", false);
                bool joint2 = ValleLia.Application.Parameters.GetBoolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.NextJoint", false);
                this.BeforeJoint = joint1;
                this.NextJoint = joint2;
            }
            this.started = true;
        }
        /// <summary>
        /// Stores the raw Checked state rather than BeforeJoint or NextJoint, so a disabled box
        /// that is checked is saved as true.
        /// </summary>
        public virtual void UpdateParameters()
        {
            if (this.isPipe)
            {
                ValleLia.Application.Parameters.set_Boolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.BeforeJoint", this.checkBoxBefore.Checked);
                ValleLia.Application.Parameters.set_Boolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.NextJoint", this.checkBoxNext.Checked);
            }
            else
            {
                ValleLia.Application.Parameters.set_Boolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.BeforeJoint", this.checkBoxBefore.Checked);
                ValleLia.Application.Parameters.set_Boolean(
                    "CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.NextJoint", this.checkBoxNext.Checked);
            }

            GC.KeepAlive(this);
        }
        #endregion

        #region [Functions]
        /// <summary>
        /// The check boxes are independent, so each toggle raises exactly one event once started is
        /// set.
        /// </summary>
        private void checkBoxBefore_CheckedChanged(object sender, EventArgs e)
        {
            if (this.started)
            {
                raise_CheckedChanged(sender, e);
            }
        }
        private void checkBoxNext_CheckedChanged(object sender, EventArgs e)
        {
            if (this.started)
            {
                raise_CheckedChanged(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// When disposing, the container is released first, and the finally block ensures base
        /// disposal still runs if that release throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
