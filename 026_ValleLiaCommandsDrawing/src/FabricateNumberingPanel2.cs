/*
 * A WinForms user control with two exclusive radio groups: a scope group (one, area, all) inside
 * panel1 and a mode group (listup, unit) placed directly on the control. RadioNo and ModeNo turn
 * the checked buttons into integers and back, and AcquireParameters and UpdateParameters move
 * those integers to and from Parameters. The started flag stays false until AcquireParameters has
 * applied the stored values, so checks made during setup raise neither RadioChanged nor
 * ModeChanged.
 */
namespace ValleLia.Commands.Drawing
{
    using static ValleLia.Application;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class FabricateNumberingPanel2 : UserControl, ICommandChildPanel
    {
        private RadioButton radioButtonOne;
        private RadioButton radioButtonArea;
        private RadioButton radioButtonAll;
        private Panel panel1;
        private PictureBox pictureBox1;
        private RadioButton radioButtonListup;
        private RadioButton radioButtonUnit;
        private Container components;
        private bool started;

        public event EventHandler RadioChanged;

        public event EventHandler ModeChanged;

        public FabricateNumberingPanel2()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.started = false;
            this.Text = "作图方法";
        }

        /// <summary>
        /// When disposing, the container is released first, and base.Dispose sits in finally so it
        /// still runs if that release throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Text, placement and images come from resources keyed by each control's name. Putting the
        /// scope buttons in panel1 keeps them in a separate exclusive group from listup and unit.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(FabricateNumberingPanel2));
            this.radioButtonOne = new RadioButton();
            this.radioButtonArea = new RadioButton();
            this.radioButtonAll = new RadioButton();
            this.panel1 = new Panel();
            this.pictureBox1 = new PictureBox();
            this.radioButtonListup = new RadioButton();
            this.radioButtonUnit = new RadioButton();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            base.SuspendLayout();
            manager.ApplyResources(this.radioButtonOne, "radioButtonOne");
            this.radioButtonOne.Name = "radioButtonOne";
            this.radioButtonOne.TabStop = true;
            this.radioButtonOne.UseVisualStyleBackColor = true;
            this.radioButtonOne.CheckedChanged += new EventHandler(this.radioButtonOne_CheckedChanged);
            manager.ApplyResources(this.radioButtonArea, "radioButtonArea");
            this.radioButtonArea.Name = "radioButtonArea";
            this.radioButtonArea.TabStop = true;
            this.radioButtonArea.UseVisualStyleBackColor = true;
            this.radioButtonArea.CheckedChanged += new EventHandler(this.radioButtonOne_CheckedChanged);
            manager.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new EventHandler(this.radioButtonOne_CheckedChanged);
            manager.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonOne);
            this.panel1.Controls.Add(this.radioButtonAll);
            this.panel1.Controls.Add(this.radioButtonArea);
            this.panel1.Name = "panel1";
            manager.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            manager.ApplyResources(this.radioButtonListup, "radioButtonListup");
            this.radioButtonListup.Name = "radioButtonListup";
            this.radioButtonListup.TabStop = true;
            this.radioButtonListup.UseVisualStyleBackColor = true;
            manager.ApplyResources(this.radioButtonUnit, "radioButtonUnit");
            this.radioButtonUnit.Name = "radioButtonUnit";
            this.radioButtonUnit.TabStop = true;
            this.radioButtonUnit.UseVisualStyleBackColor = true;
            this.radioButtonUnit.CheckedChanged += new EventHandler(this.radioButtonUnit_CheckedChanged);
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.radioButtonUnit);
            base.Controls.Add(this.radioButtonListup);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.panel1);
            base.Name = "FabricateNumberingPanel2";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSingle()
        {
            return this.radioButtonOne.Checked;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsArea()
        {
            return this.radioButtonArea.Checked;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAll()
        {
            return this.radioButtonAll.Checked;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUnit()
        {
            return this.radioButtonUnit.Checked;
        }

        public virtual void AcquireParameters()
        {
            // The values are set before started becomes true, so the CheckedChanged events they
            // trigger are not forwarded.
            this.RadioNo = Parameters.GetInt32("CmdPanel.Drawing.FabricateNumberingPanel2.RadioNo", 2);
            this.ModeNo = Parameters.GetInt32("CmdPanel.Drawing.FabricateNumberingPanel2.ModeNo", 0);
            this.radioButtonUnit_CheckedChanged(null, null);
            this.started = true;
        }

        public virtual void UpdateParameters()
        {
            // Writes to the same keys AcquireParameters reads, so saving and then loading restores
            // the same checked buttons.
            Parameters.set_Int32("CmdPanel.Drawing.FabricateNumberingPanel2.RadioNo", this.RadioNo);
            Parameters.set_Int32("CmdPanel.Drawing.FabricateNumberingPanel2.ModeNo", this.ModeNo);
        }

        /// <summary>
        /// With no subscribers the event field is null and nothing is raised.
        /// </summary>
        protected void raise_ModeChanged(object value0, EventArgs value1)
        {
            if (this.ModeChanged != null)
            {
                this.ModeChanged(value0, value1);
            }
        }

        protected void raise_RadioChanged(object value0, EventArgs value1)
        {
            if (this.RadioChanged != null)
            {
                this.RadioChanged(value0, value1);
            }
        }

        /// <summary>
        /// All three scope buttons are wired to this handler. Because they share panel1, a scope
        /// switch unchecks one and checks another; only the newly checked button raises the event,
        /// so it fires once on every scope switch.
        /// </summary>
        private void radioButtonOne_CheckedChanged(object sender, EventArgs e)
        {
            // Programmatic checks made through RadioNo inside AcquireParameters fall here while
            // started is false and are ignored.
            if (this.started && ((RadioButton)sender).Checked)
            {
                this.raise_RadioChanged(sender, e);
            }
        }

        /// <summary>
        /// Fires on both checking and unchecking Unit. Listup and Unit share one container, so
        /// every mode switch changes Unit's state once and raises ModeChanged once. Listup has no
        /// handler of its own.
        /// </summary>
        private void radioButtonUnit_CheckedChanged(object sender, EventArgs e)
        {
            if (this.started)
            {
                this.raise_ModeChanged(sender, e);
            }
        }

        public bool SelArea
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.radioButtonArea.Checked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.radioButtonArea.Checked = value;
                // Passing false always selects the single-item button. For example, SelArea =
                // false while All is checked makes One checked and clears All.
                this.radioButtonOne.Checked = !value;
            }
        }

        /// <summary>
        /// 0 means One, 1 means Area and 2 means All. The getter returns 0 whenever neither Area
        /// nor All is checked.
        /// </summary>
        public int RadioNo
        {
            get
            {
                if (this.radioButtonArea.Checked)
                {
                    return 1;
                }
                int radioNo = this.radioButtonAll.Checked ? 2 : 0;
                return radioNo;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        this.radioButtonOne.Checked = true;
                        return;

                    case 1:
                        this.radioButtonArea.Checked = true;
                        return;

                    case 2:
                        this.radioButtonAll.Checked = true;
                        return;
                }
                // Any value other than 0, 1 or 2, for example 5 or -1, selects One, so reading
                // RadioNo back gives 0.
                this.radioButtonOne.Checked = true;
            }
        }

        /// <summary>
        /// 0 means Listup and 1 means Unit. The getter also returns 0 when neither button is
        /// checked.
        /// </summary>
        public int ModeNo
        {
            get
            {
                if (this.radioButtonListup.Checked)
                {
                    return 0;
                }
                int modeNo = this.radioButtonUnit.Checked ? 1 : 0;
                return modeNo;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        this.radioButtonListup.Checked = true;
                        return;

                    case 1:
                        this.radioButtonUnit.Checked = true;
                        return;
                }
                // Any value other than 0 or 1 selects Listup, so ModeNo then reads back as 0.
                this.radioButtonListup.Checked = true;
            }
        }
    }
}
