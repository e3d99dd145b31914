/*
 * Builds a WinForms option panel for creating a polyface solid: a height text box and a pair of
 * radio buttons that choose between selecting an entity and selecting points. AcquireParameters
 * loads the height, the base position and the selection mode from ValleLia.Application.Parameters,
 * and UpdateParameters stores them under the same keys. CheckParameters only validates the height,
 * and leaving the height box raises ParamChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using System.Collections.Specialized;

namespace ValleLia.Commands.General
{
    public class PolyfaceSolidCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton selectPointRadioButton;
        private RadioButton selectEntityRadioButton;
        private Container components;
        private string textBak;
        private int arrBasePosition;

        /// <summary>
        /// If construction throws before initialized is set, the finally block disposes the partly
        /// built control and the exception still propagates.
        /// </summary>
        public PolyfaceSolidCreatePanel()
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
        /// Lays out two group boxes, one holding the height box and one holding the two radio
        /// buttons, and wires the height box's Enter and Leave handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PolyfaceSolidCreatePanel));
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.selectEntityRadioButton = new RadioButton();
            this.selectPointRadioButton = new RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources((object)this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.DoubleTwo;
            this.textBoxWithHeadlineHeight.Leave += new EventHandler(this.TextBoxWithHeadlineHeight_Leave);
            this.textBoxWithHeadlineHeight.Enter += new EventHandler(this.TextBoxWithHeadlineHeight_Enter);
            resources.ApplyResources((object)this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add((Control)this.textBoxWithHeadlineHeight);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources((object)this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add((Control)this.selectEntityRadioButton);
            this.groupBox2.Controls.Add((Control)this.selectPointRadioButton);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources((object)this.selectEntityRadioButton, "selectEntityRadioButton");
            this.selectEntityRadioButton.Name = "selectEntityRadioButton";
            this.selectEntityRadioButton.TabStop = true;
            this.selectEntityRadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.selectPointRadioButton, "selectPointRadioButton");
            this.selectPointRadioButton.Name = "selectPointRadioButton";
            this.selectPointRadioButton.TabStop = true;
            this.selectPointRadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add((Control)this.groupBox2);
            this.Controls.Add((Control)this.groupBox1);
            this.Name = "PolyfaceSolidCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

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

        /// <summary>
        /// The getter reads only the entity button. The setter assigns both buttons, so after any
        /// set exactly one of them is checked: true checks the entity button and false checks the
        /// point button.
        /// </summary>
        public bool IsSelectEntity
        {
            get
            {
                bool isSelectEntity = this.selectEntityRadioButton.Checked;
                GC.KeepAlive((object)this);
                return isSelectEntity;
            }
            set
            {
                this.selectEntityRadioButton.Checked = value;
                this.selectPointRadioButton.Checked = !value;
                GC.KeepAlive((object)this);
            }
        }

        public virtual event EventHandler RadioChanged;

        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler radioChanged = this.RadioChanged;
            if (radioChanged == null)
                return;
            radioChanged((object)value0, value1);
        }

        public virtual event EventHandler ParamChanged;

        /// <summary>
        /// The delegate is copied to a local so the null check and the invocation see the same
        /// subscriber list.
        /// </summary>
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
        /// Defaults are ArrBasePosition 0, height 1000.0 and entity selection off, which checks the
        /// point button. The selection-mode key uses a Figure3DCreateModePanel prefix rather than
        /// this panel's own prefix, so any code using that key shares the value.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.ArrBasePosition = ValleLia.Application.Parameters.GetInt32("CmdPanel.General.PolyfaceSolidCreatePanel.Lens.ArrBasePosition", 0);
            this.Height = ValleLia.Application.Parameters.GetDouble("CmdPanel.General.PolyfaceSolidCreatePanel.Lens.Depth", 1000.0);
            this.IsSelectEntity = ValleLia.Application.Parameters.GetBoolean("CmdPanel.General.Figure3DCreateModePanel.IsSelectEntity.PolyfaceSolid", false);
            GC.KeepAlive((object)this);
        }

        public virtual void UpdateParameters()
        {
            ValleLia.Application.Parameters.set_Int32("CmdPanel.General.PolyfaceSolidCreatePanel.Lens.ArrBasePosition", this.ArrBasePosition);
            ValleLia.Application.Parameters.set_Double("CmdPanel.General.PolyfaceSolidCreatePanel.Lens.Depth", this.Height);
            ValleLia.Application.Parameters.set_Boolean("CmdPanel.General.Figure3DCreateModePanel.IsSelectEntity.PolyfaceSolid", this.IsSelectEntity);
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Returns false when the height is below 0.01, and adds the message only when errs is
        /// non-null. For example, a height of 0.005 fails and a height of 0.01 passes.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs)
        {
            bool isValid = true;
            if (this.Height < 0.01)
            {
                isValid = false;
                if (errs != null)
                    errs.Add("高さに0以下の数値は指定できません");
            }
            GC.KeepAlive((object)this);
            return isValid;
        }

        private void TextBoxWithHeadlineHeight_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxWithHeadlineHeight.Text;
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Raised on every leave with the height box as sender, whether or not its text changed.
        /// </summary>
        private void TextBoxWithHeadlineHeight_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged((object)this.textBoxWithHeadlineHeight, e);
        }
    }
}
