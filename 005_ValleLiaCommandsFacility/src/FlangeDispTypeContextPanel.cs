/*
 * A user control for choosing how flanges are displayed: three flat buttons pick Flange0, Flange1
 * or Flange3, and two radio buttons pick between the view-only option and the all option. It
 * mirrors a FlangeDispTypePanel. InitContextPanel copies that panel's state into this control and
 * then links to it, and from then on each button click or radio change pushes the new value back
 * to that panel. AcquireParameters and UpdateParameters move the same two values to and from
 * application parameters under keys named after this control.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using ValleLia.Entities.Facility;
    using ValleLia.Forms.Controls;

    public class FlangeDispTypeContextPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonAlignmentF3;

        private ValleLia.Forms.Controls.FlatButton buttonAlignmentF0;

        private ValleLia.Forms.Controls.FlatButton buttonAlignmentF1;

        private System.Windows.Forms.RadioButton radioButtonOnly;

        private System.Windows.Forms.RadioButton radioButtonAll;

        private System.Windows.Forms.GroupBox groupBox2;

        private System.Windows.Forms.GroupBox groupBox1;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The linked panel that clicks and radio changes are pushed to. It stays null until
        /// InitContextPanel runs, and while it is null the handlers change only this control.
        /// </summary>
        private FlangeDispTypePanel contextRibbon = null;

        public FlangeDispTypeContextPanel()
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the
            // partly built control before the exception leaves the constructor.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                base.Text = "フランジ表現";
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The designer container is disposed only when disposing is true. base.Dispose sits in
        /// finally, so it still runs if the container's disposal throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    System.ComponentModel.Container container = this.components;
                    if (container != null)
                    {
                        container.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.FlangeDispTypeContextPanel));
            this.buttonAlignmentF3 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentF0 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentF1 = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonOnly = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.buttonAlignmentF3, "buttonAlignmentF3");
            this.buttonAlignmentF3.ButtonImageKey = "DuctFlange3";
            this.buttonAlignmentF3.Name = "buttonAlignmentF3";
            this.buttonAlignmentF3.ShowImage = true;
            this.buttonAlignmentF3.Click += new System.EventHandler(this.buttonAlignmentF3_Click);
            resources.ApplyResources(this.buttonAlignmentF0, "buttonAlignmentF0");
            this.buttonAlignmentF0.ButtonImageKey = "DuctFlange0";
            this.buttonAlignmentF0.Name = "buttonAlignmentF0";
            this.buttonAlignmentF0.ShowImage = true;
            this.buttonAlignmentF0.Click += new System.EventHandler(this.buttonAlignmentF0_Click);
            resources.ApplyResources(this.buttonAlignmentF1, "buttonAlignmentF1");
            this.buttonAlignmentF1.ButtonImageKey = "DuctFlange1";
            this.buttonAlignmentF1.Name = "buttonAlignmentF1";
            this.buttonAlignmentF1.ShowImage = true;
            this.buttonAlignmentF1.Click += new System.EventHandler(this.buttonAlignmentF1_Click);
            resources.ApplyResources(this.radioButtonOnly, "radioButtonOnly");
            this.radioButtonOnly.Name = "radioButtonOnly";
            this.radioButtonOnly.UseVisualStyleBackColor = true;
            this.radioButtonOnly.CheckedChanged += new System.EventHandler(this.radioButtonOnly_CheckedChanged);
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonAll_CheckedChanged);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioButtonAll);
            this.groupBox2.Controls.Add(this.radioButtonOnly);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonAlignmentF3);
            this.groupBox1.Controls.Add(this.buttonAlignmentF0);
            this.groupBox1.Controls.Add(this.buttonAlignmentF1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            base.Name = "FlangeDispTypeContextPanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The getter checks F0 first, then F1. Any other state, including no button checked, reads
        /// as Flange3: with F1 checked it returns Flange1, and with nothing checked it returns
        /// Flange3.
        /// </summary>
        public ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag FlangeType
        {
            get
            {
                if (this.buttonAlignmentF0.Checked)
                {
                    System.GC.KeepAlive(this);
                    return ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange0;
                }
                if (this.buttonAlignmentF1.Checked)
                {
                    System.GC.KeepAlive(this);
                    return ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange1;
                }
                return ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange3;
            }
            set
            {
                // Checks the matching button and clears the other two. A value other than these
                // three flags leaves all buttons as they were.
                if (value == ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange0)
                {
                    this.buttonAlignmentF0.Checked = true;
                    this.buttonAlignmentF1.Checked = false;
                    this.buttonAlignmentF3.Checked = false;
                }
                else if (value == ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange1)
                {
                    this.buttonAlignmentF0.Checked = false;
                    this.buttonAlignmentF1.Checked = true;
                    this.buttonAlignmentF3.Checked = false;
                }
                else if (value == ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange3)
                {
                    this.buttonAlignmentF0.Checked = false;
                    this.buttonAlignmentF1.Checked = false;
                    this.buttonAlignmentF3.Checked = true;
                }
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads only radioButtonOnly. The setter writes both radios, so setting true checks Only
        /// and unchecks All.
        /// </summary>
        public bool IsViewOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool val = this.radioButtonOnly.Checked;
                System.GC.KeepAlive(this);
                return val;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.radioButtonOnly.Checked = value;
                this.radioButtonAll.Checked = !value;
                System.GC.KeepAlive(this);
            }
        }

        public void InitContextPanel(FlangeDispTypePanel control)
        {
            // Copying the values before contextRibbon is assigned matters: the radio
            // CheckedChanged handlers fired by these setters still see a null link, so they do not
            // write the values straight back to the panel they came from.
            this.IsViewOnly = control.IsViewOnly;
            this.FlangeType = control.FlangeType;
            this.contextRibbon = control;
        }

        /// <summary>
        /// Always starts in view-only mode. The flange type is read from the stored parameter, with
        /// Flange3 passed as the default.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.IsViewOnly = true;
            this.FlangeType = ValleLia.Application.Parameters.GetEnum<ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag>("CmdPanel.Facility.FlangeDispTypeContextPanel.FlangeType", ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange3);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The FlangeType key here is the same key AcquireParameters reads, so a saved type is
        /// restored the next time parameters are acquired.
        /// </summary>
        public virtual void UpdateParameters()
        {
            ValleLia.Application.Parameters.set_Boolean("CmdPanel.Facility.FlangeDispTypeContextPanel.IsViewOnly", this.IsViewOnly);
            ValleLia.Application.Parameters.SetValue<ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag>("CmdPanel.Facility.FlangeDispTypeContextPanel.FlangeType", this.FlangeType);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Backing delegate for the radioButton_CheckedChanged event. Its add and remove accessors
        /// are marked Synchronized, which locks on this instance while they combine or remove
        /// handlers.
        /// </summary>
        private System.EventHandler radioButtonCheckedChanged;

        public event System.EventHandler radioButton_CheckedChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.radioButtonCheckedChanged = (System.EventHandler)System.Delegate.Combine(this.radioButtonCheckedChanged, value);
                System.GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.radioButtonCheckedChanged = (System.EventHandler)System.Delegate.Remove(this.radioButtonCheckedChanged, value);
                System.GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_radioButton_CheckedChanged(object value0, System.EventArgs value1)
        {
            // Invokes a local copy of the delegate, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            System.EventHandler handler = this.radioButtonCheckedChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public void buttonAlignmentF3_Click(object sender, System.EventArgs e)
        {
            // Sets the type here first, then reads it back through the getter to pass to the
            // linked panel, so both show the same button. The other two click handlers follow the
            // same pattern.
            this.FlangeType = ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange3;
            if (this.contextRibbon != null)
            {
                this.contextRibbon.FlangeType = this.FlangeType;
            }
            System.GC.KeepAlive(this);
        }

        public void buttonAlignmentF1_Click(object sender, System.EventArgs e)
        {
            this.FlangeType = ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange1;
            if (this.contextRibbon != null)
            {
                this.contextRibbon.FlangeType = this.FlangeType;
            }
            System.GC.KeepAlive(this);
        }

        public void buttonAlignmentF0_Click(object sender, System.EventArgs e)
        {
            this.FlangeType = ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag.Flange0;
            if (this.contextRibbon != null)
            {
                this.contextRibbon.FlangeType = this.FlangeType;
            }
            System.GC.KeepAlive(this);
        }

        public void radioButtonAll_CheckedChanged(object sender, System.EventArgs e)
        {
            // A single switch between the two radios can raise both this handler and
            // radioButtonOnly_CheckedChanged. Each one pushes the current IsViewOnly value, so the
            // linked panel ends with the same value whichever event fires last.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.IsViewOnly = this.IsViewOnly;
            }
            System.GC.KeepAlive(this);
        }

        public void radioButtonOnly_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.IsViewOnly = this.IsViewOnly;
            }
            System.GC.KeepAlive(this);
        }
    }
}
