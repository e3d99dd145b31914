/*
 * A WinForms control with two independent groups of radio buttons. Three buttons inside panel1
 * choose a target: one, area or all. Four buttons placed directly on the control choose a
 * numbering type. RadioNo and ModeNo map each group to a small integer. AcquireParameters loads
 * those integers from the application parameters and UpdateParameters writes them back. Button
 * changes are forwarded as RadioChanged and ModeChanged, but only after AcquireParameters has set
 * started, so loading saved values raises no events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class YFabricateNumberingPanel2 :
        UserControl, ICommandChildPanel
    {
        #region [Fields]
        /// <summary>
        /// Stays false until AcquireParameters finishes; every CheckedChanged handler tests it so
        /// that programmatic setup is not reported to subscribers.
        /// </summary>
        private bool started;
        private RadioButton radioButtonOne;
        private RadioButton radioButtonArea;
        private RadioButton radioButtonAll;
        private Panel panel1;
        private System.ComponentModel.Container components;
        private RadioButton radioButtonListup;
        private RadioButton radioButtonUnit;
        private RadioButton radioButtonGroup;
        private RadioButton radioButtonSingle;
        private Label label1;
        private EventHandler _RadioChanged;
        private EventHandler _ModeChanged;

        #endregion

        #region [Constructor]
        public YFabricateNumberingPanel2()
        {
            // If building the controls or applying the font throws, the half-built control is
            // disposed before the exception is rethrown.
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                started = false;
                Text = "作図方法";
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
        /// Releases the designer container when one exists; it is reached only through
        /// Dispose(bool) below.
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
        /// The target buttons are added to panel1 and the numbering buttons to the control itself;
        /// because WinForms makes radio buttons exclusive per parent container, this split is what
        /// keeps the two choices independent. All four numbering buttons share a single handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingPanel2));

            this.radioButtonOne = new System.Windows.Forms.RadioButton();
            this.radioButtonArea = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonListup = new System.Windows.Forms.RadioButton();
            this.radioButtonUnit = new System.Windows.Forms.RadioButton();
            this.radioButtonGroup = new System.Windows.Forms.RadioButton();
            this.radioButtonSingle = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.radioButtonOne, "radioButtonOne");
            this.radioButtonOne.Name = "radioButtonOne";
            this.radioButtonOne.TabStop = true;
            this.radioButtonOne.UseVisualStyleBackColor = true;
            this.radioButtonOne.CheckedChanged += new System.EventHandler(this.radioButtonOne_CheckedChanged);
            resources.ApplyResources(this.radioButtonArea, "radioButtonArea");
            this.radioButtonArea.Name = "radioButtonArea";
            this.radioButtonArea.TabStop = true;
            this.radioButtonArea.UseVisualStyleBackColor = true;
            this.radioButtonArea.CheckedChanged += new System.EventHandler(this.RadioButtonArea_CheckedChanged);
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButtonAll_CheckedChanged);
            this.panel1.Controls.Add(this.radioButtonOne);
            this.panel1.Controls.Add(this.radioButtonAll);
            this.panel1.Controls.Add(this.radioButtonArea);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.radioButtonListup, "radioButtonListup");
            this.radioButtonListup.Name = "radioButtonListup";
            this.radioButtonListup.TabStop = true;
            this.radioButtonListup.UseVisualStyleBackColor = true;
            this.radioButtonListup.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            resources.ApplyResources(this.radioButtonUnit, "radioButtonUnit");
            this.radioButtonUnit.Name = "radioButtonUnit";
            this.radioButtonUnit.TabStop = true;
            this.radioButtonUnit.UseVisualStyleBackColor = true;
            this.radioButtonUnit.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            resources.ApplyResources(this.radioButtonGroup, "radioButtonGroup");
            this.radioButtonGroup.Name = "radioButtonGroup";
            this.radioButtonGroup.TabStop = true;
            this.radioButtonGroup.UseVisualStyleBackColor = true;
            this.radioButtonGroup.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.radioButtonNumberingType_CheckedChanged);
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;

            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioButtonSingle);
            this.Controls.Add(this.radioButtonGroup);
            this.Controls.Add(this.radioButtonUnit);
            this.Controls.Add(this.radioButtonListup);
            this.Controls.Add(this.panel1);
            this.Name = "YFabricateNumberingPanel2";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region [General functions]
        /// <summary>
        /// Setting true checks Area, which clears One and All through the grouping. Setting false
        /// clears Area and checks One, so false selects One even if All was selected before.
        /// </summary>
        public bool SelArea
        {
            get
            {
                bool b = radioButtonArea.Checked;
                GC.KeepAlive(this);
                return b;
            }
            set
            {
                radioButtonArea.Checked = value;
                radioButtonOne.Checked = !value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// The getter yields 1 for Area, 2 for All and 0 otherwise, including when no button is
        /// checked. The setter treats any value outside 0 to 2, e.g. 5 or -1, as 0 and checks One.
        /// </summary>
        public int RadioNo
        {
            get
            {
                if (radioButtonArea.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                if (radioButtonAll.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 2;
                }
                return 0;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        radioButtonOne.Checked = true;
                        break;
                    case 1:
                        radioButtonArea.Checked = true;
                        break;
                    case 2:
                        radioButtonAll.Checked = true;
                        break;
                    default:
                        radioButtonOne.Checked = true;
                        break;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Buttons are tested in the order Listup, Unit, Group, Single, and the first checked one
        /// decides. If none is checked, the getter returns 0, the same as Listup. The setter maps
        /// any value outside 0 to 3 to Listup.
        /// </summary>
        public int ModeNo
        {
            get
            {
                if (radioButtonListup.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                if (radioButtonUnit.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                if (radioButtonGroup.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 2;
                }
                if (radioButtonSingle.Checked == true)
                {
                    GC.KeepAlive(this);
                    return 3;
                }
                return 0;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        radioButtonListup.Checked = true;
                        break;
                    case 1:
                        radioButtonUnit.Checked = true;
                        break;
                    case 2:
                        radioButtonGroup.Checked = true;
                        break;
                    case 3:
                        radioButtonSingle.Checked = true;
                        break;
                    default:
                        radioButtonListup.Checked = true;
                        break;
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region [Events]
        /// <summary>
        /// Subscribers are kept in _RadioChanged through explicit Combine and Remove calls;
        /// _ModeChanged below works the same way.
        /// </summary>
        public event EventHandler RadioChanged
        {
            add
            {
                _RadioChanged = (EventHandler)Delegate.Combine(_RadioChanged, value);
                GC.KeepAlive(this);
            }
            remove
            {
                _RadioChanged = (EventHandler)Delegate.Remove(_RadioChanged, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Does nothing when no handler is attached; the sender passed on is the radio button that
        /// changed.
        /// </summary>
        protected void raise_RadioChanged(object value0, EventArgs value1)
        {
            if (_RadioChanged != null)
            {
                _RadioChanged(value0, value1);
            }
        }
        public event EventHandler ModeChanged
        {
            add
            {
                _ModeChanged = (EventHandler)Delegate.Combine(_ModeChanged, value);
                GC.KeepAlive(this);
            }
            remove
            {
                _ModeChanged = (EventHandler)Delegate.Remove(_ModeChanged, value);
                GC.KeepAlive(this);
            }
        }
        protected void raise_ModeChanged(object value0, EventArgs value1)
        {
            if (_ModeChanged != null)
            {
                _ModeChanged(value0, value1);
            }
        }
        #endregion

        #region [Implementation of the interface ICommandChildPanel]
        /// <summary>
        /// Reads the target button radioButtonOne, unlike IsNumberingTypSingle, which reads the
        /// numbering-type button radioButtonSingle.
        /// </summary>
        public bool IsSingle()
        {
            bool checked0 = radioButtonOne.Checked;
            GC.KeepAlive(this);
            return checked0;
        }
        public bool IsArea()
        {
            bool checked0 = radioButtonArea.Checked;
            GC.KeepAlive(this);
            return checked0;
        }
        public bool IsAll()
        {
            bool checked0 = radioButtonAll.Checked;
            GC.KeepAlive(this);
            return checked0;
        }

        public bool IsNumberingTypUnit()
        {
            bool checked0 = radioButtonUnit.Checked;
            GC.KeepAlive(this);
            return checked0;
        }
        public bool IsNumberingTypGroup()
        {
            bool checked0 = radioButtonGroup.Checked;
            GC.KeepAlive(this);
            return checked0;
        }
        public bool IsNumberingTypSingle()
        {
            bool checked0 = radioButtonSingle.Checked;
            GC.KeepAlive(this);
            return checked0;
        }

        /// <summary>
        /// True for ModeNo 1 or 2 (Unit or Group), false for 0 (Listup) and 3 (Single).
        /// </summary>
        public bool IsUnitMode()
        {
            return ((IsNumberingTypUnit() || IsNumberingTypGroup()));
        }

        /// <summary>
        /// Values 2 (All) and 0 (Listup) are passed as the fallbacks to GetInt32. Because started
        /// is still false here, setting these properties raises no events.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.RadioNo = ValleLia.Application.Parameters.GetInt32(
                "CmdPanel.Drawing.FabricateNumberingPanel2.RadioNo", 2);
            this.ModeNo = ValleLia.Application.Parameters.GetInt32(
                "CmdPanel.Drawing.FabricateNumberingPanel2.ModeNo", 0);
            // The shared handler is called directly with null arguments; with started still false
            // it raises nothing.
            this.radioButtonNumberingType_CheckedChanged(null, null);
            // From this point on, user clicks raise RadioChanged and ModeChanged.
            this.started = true;
        }
        /// <summary>
        /// Writes both values under the same keys that AcquireParameters reads.
        /// </summary>
        public virtual void UpdateParameters()
        {
            ValleLia.Application.Parameters.set_Int32(
                "CmdPanel.Drawing.FabricateNumberingPanel2.RadioNo", this.RadioNo);
            ValleLia.Application.Parameters.set_Int32(
                "CmdPanel.Drawing.FabricateNumberingPanel2.ModeNo", this.ModeNo);

            GC.KeepAlive(this);
        }
        #endregion

        #region [Functions]
        /// <summary>
        /// A switch fires CheckedChanged on both the old and the new button; testing Checked means
        /// only the newly selected button raises RadioChanged, so each switch produces one event.
        /// </summary>
        private void radioButtonOne_CheckedChanged(object sender, EventArgs e)
        {
            if ((this.started && this.radioButtonOne.Checked))
            {
                raise_RadioChanged(sender, e);
            }
        }
        private void RadioButtonArea_CheckedChanged(object sender, EventArgs e)
        {
            if ((this.started && this.radioButtonArea.Checked))
            {
                raise_RadioChanged(sender, e);
            }
        }
        private void RadioButtonAll_CheckedChanged(object sender, EventArgs e)
        {
            if ((this.started && this.radioButtonAll.Checked))
            {
                raise_RadioChanged(sender, e);
            }
        }

        /// <summary>
        /// Checked is not tested here, so switching from Unit to Group raises ModeChanged twice,
        /// once for the button being cleared and once for the button being set.
        /// </summary>
        private void radioButtonNumberingType_CheckedChanged(object sender, EventArgs e)
        {
            if (this.started)
            {
                raise_ModeChanged(sender, e);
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
