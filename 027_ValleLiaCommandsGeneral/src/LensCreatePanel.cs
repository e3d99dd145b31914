/*
 * Builds a WinForms option panel for creating a lens shape, with a radius text box and a height
 * text box inside one group box. AcquireParameters fills the controls from
 * ValleLia.Application.Parameters, and UpdateParameters writes them back under the same four keys.
 * CheckParameters validates the current values, and leaving either box raises ParamChanged with
 * that box as the sender.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.General
{
    public class LensCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;
        private ValleLia.Forms.Controls.RadiusTextBox radiusTextBox;
        private GroupBox groupBox1;
        private Container components;
        private string textBak;
        private double diameterBak;
        private int arrBasePosition;

        /// <summary>
        /// If InitializeComponent or the font setup throws, initialized stays false, so the finally
        /// block disposes the partly built control before the exception propagates.
        /// </summary>
        public LensCreatePanel()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
                this.Text = "作図方法";
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    this.Dispose(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout code. The Enter and Leave handlers wired here drive ParamChanged,
        /// and the starting Radius of 100.0 is replaced whenever AcquireParameters runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LensCreatePanel));
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.groupBox1 = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources((object)this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.DoubleTwo;
            this.textBoxWithHeadlineHeight.Leave += new EventHandler(this.textBoxWithHeadlineHeight_Leave);
            this.textBoxWithHeadlineHeight.Enter += new EventHandler(this.textBoxWithHeadlineHeight_Enter);
            resources.ApplyResources((object)this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 100.0;
            this.radiusTextBox.Leave += new EventHandler(this.radiusTextBox_Leave);
            this.radiusTextBox.Enter += new EventHandler(this.radiusTextBox_Enter);
            resources.ApplyResources((object)this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add((Control)this.radiusTextBox);
            this.groupBox1.Controls.Add((Control)this.textBoxWithHeadlineHeight);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add((Control)this.groupBox1);
            this.Name = "LensCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Delegates straight to the radius text box. GC.KeepAlive only keeps this panel reachable
        /// up to that call and does not change the value.
        /// </summary>
        public double Radius
        {
            get
            {
                double radius = this.radiusTextBox.Radius;
                GC.KeepAlive((object)this);
                return radius;
            }
            set
            {
                this.radiusTextBox.Radius = value;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Reads and writes the height box through ValueDouble, which was given the DoubleTwo value
        /// type in InitializeComponent.
        /// </summary>
        public double Height
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineHeight.ValueDouble;
                GC.KeepAlive((object)this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineHeight.ValueDouble = value;
                GC.KeepAlive((object)this);
            }
        }

        public virtual event EventHandler RadioChanged;

        /// <summary>
        /// Copying the delegate to a local before the null check means an unsubscribe between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler radioChanged = this.RadioChanged;
            if (radioChanged == null)
                return;
            radioChanged((object)value0, value1);
        }

        public virtual event EventHandler ParamChanged;

        protected virtual void raise_ParamChanged(object value0, EventArgs value1)
        {
            EventHandler paramChanged = this.ParamChanged;
            if (paramChanged == null)
                return;
            paramChanged((object)value0, value1);
        }

        /// <summary>
        /// The getter returns 0 and the setter discards the value.
        /// </summary>
        public virtual int ProcessType
        {
            get => 0;
            set
            {
            }
        }

        public virtual int ArrBasePosition
        {
            get => this.arrBasePosition;
            set => this.arrBasePosition = value;
        }

        /// <summary>
        /// Defaults are ArrBasePosition 0, radius 1000.0 and height 500.0, while IsDiameter is read
        /// with no default argument.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.ArrBasePosition = ValleLia.Application.Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.Lens.ArrBasePosition", 0);
            this.Radius = ValleLia.Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Lens.EllipseRadiusX", 1000.0);
            this.Height = ValleLia.Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Lens.Depth", 500.0);
            this.radiusTextBox.IsDiameter = ValleLia.Application.Parameters.get_Boolean("CmdPanel.General.Figure3DCreatePanel.Lens.IsDiameter");
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Writes the same keys that AcquireParameters reads, so a later AcquireParameters restores
        /// these values.
        /// </summary>
        public virtual void UpdateParameters()
        {
            ValleLia.Application.Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.Lens.ArrBasePosition", this.ArrBasePosition);
            ValleLia.Application.Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.Lens.EllipseRadiusX", this.Radius);
            ValleLia.Application.Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.Lens.Depth", this.Height);
            ValleLia.Application.Parameters.set_Boolean("CmdPanel.General.Figure3DCreatePanel.Lens.IsDiameter", this.radiusTextBox.IsDiameter);
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// The three checks are independent and all of them run, so errs collects every failing
        /// message, and a null errs still yields the bool. With radius 0 and height 0, the first
        /// two checks fail and the third does not (0 &lt; 0 is false), giving false with two
        /// messages. With radius 50 and height 80, only the third check fails.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs)
        {
            bool isValid = true;
            if (this.Radius < 0.01)
            {
                isValid = false;
                if (errs != null)
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
            }
            if (this.Height < 0.01)
            {
                isValid = false;
                if (errs != null)
                    errs.Add("高さに0以下の数値は指定できません");
            }
            if (this.Radius < this.Height)
            {
                isValid = false;
                if (errs != null)
                    errs.Add("半径と高さの関係は、半径が高さ以上である必要があります");
            }
            GC.KeepAlive((object)this);
            return isValid;
        }

        /// <summary>
        /// Registers the radius box and then the height box, both under group 0, in that order.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add((Control)this.radiusTextBox, 0);
            list.Add((Control)this.textBoxWithHeadlineHeight, 0);
            GC.KeepAlive((object)this);
        }

        private void radiusTextBox_Enter(object sender, EventArgs e)
        {
            this.diameterBak = this.radiusTextBox.Diameter;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Raised on every leave, whether or not the value changed, and the sender is the radius
        /// box rather than the panel.
        /// </summary>
        private void radiusTextBox_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged((object)this.radiusTextBox, e);
        }

        private void textBoxWithHeadlineHeight_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineHeight.Text;
            GC.KeepAlive((object)this);
        }

        private void textBoxWithHeadlineHeight_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged((object)this.textBoxWithHeadlineHeight, e);
        }
    }
}
