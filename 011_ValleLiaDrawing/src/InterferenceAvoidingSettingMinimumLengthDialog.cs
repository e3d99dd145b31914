/*
 * Shows a dialog with seven length-type value boxes, one minimum length each for pipe, rectangular
 * duct, spiral duct, flexible duct, cable rack, cable duct and conduit. Callers set the
 * MinimumLength properties before showing it and read them afterwards. The form keeps no copy of
 * these values: each property reads or writes its value box directly. The constructor builds the
 * controls and then applies the default font and sizing. MoveFocusByEnterKey gives the seven boxes
 * to the Enter-key focus list.
 */
namespace ValleLia.Drawing
{
    using static ValleLia.Application;
    using ValleLia.Forms;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class InterferenceAvoidingSettingMinimumLengthDialog : Form, IMoveFocusByEnterKey
    {
        private Button cancelButton;
        private Button okButton;
        private ValleLia.Forms.Controls.Label label3;
        private ValleLia.Forms.Controls.Label label1;
        private ValleLia.Forms.Controls.ValueBox valueBoxPipe;
        private ValleLia.Forms.Controls.Label label2;
        private ValleLia.Forms.Controls.ValueBox valueBoxRectDuct;
        private ValleLia.Forms.Controls.ValueBox valueBoxSpiralDuct;
        private ValleLia.Forms.Controls.ValueBox valueBoxFlexibleDuct;
        private ValleLia.Forms.Controls.ValueBox valueBoxCableRack;
        private ValleLia.Forms.Controls.ValueBox valueBoxCableDuct;
        private ValleLia.Forms.Controls.ValueBox valueBoxConduit;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private IContainer components;

        public InterferenceAvoidingSettingMinimumLengthDialog()
        {
            // The flag stays false if InitializeComponent or the font setup throws. The finally
            // block then disposes the partly built form so its controls are released, and the
            // exception still propagates to the caller.
            bool success = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
                // The minimum size is taken after the default font has been applied, so the form
                // cannot be shrunk below the layout measured with that font.
                base.MinimumSize = base.Size;
                // This replaces the None border style that InitializeComponent sets.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The value lives only in valueBoxPipe.ValueDouble, so a read returns whatever the box
        /// holds at that moment. GC.KeepAlive keeps the form reachable until after the control
        /// access. The other six properties follow the same pattern with their own boxes.
        /// </summary>
        public double MinimumLengthPipe
        {
            get
            {
                double valueDouble = this.valueBoxPipe.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxPipe.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MinimumLengthRectDuct
        {
            get
            {
                double valueDouble = this.valueBoxRectDuct.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxRectDuct.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MinimumLengthSpiralDuct
        {
            get
            {
                double valueDouble = this.valueBoxSpiralDuct.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxSpiralDuct.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MinimumLengthFlexibleDuct
        {
            get
            {
                double valueDouble = this.valueBoxFlexibleDuct.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxFlexibleDuct.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MinimumLengthCableRack
        {
            get
            {
                double valueDouble = this.valueBoxCableRack.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxCableRack.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MinimumLengthCableDuct
        {
            get
            {
                double valueDouble = this.valueBoxCableDuct.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxCableDuct.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MinimumLengthConduit
        {
            get
            {
                double valueDouble = this.valueBoxConduit.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.valueBoxConduit.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Adds all seven boxes to group 0, in the same top-to-bottom order as the properties.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.valueBoxPipe, 0);
            list.Add(this.valueBoxRectDuct, 0);
            list.Add(this.valueBoxSpiralDuct, 0);
            list.Add(this.valueBoxFlexibleDuct, 0);
            list.Add(this.valueBoxCableRack, 0);
            list.Add(this.valueBoxCableDuct, 0);
            list.Add(this.valueBoxConduit, 0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When disposing, the components container is released first. base.Dispose(true) sits in a
        /// finally block, so it still runs if that release throws, and the return skips the
        /// base.Dispose(false) call below. On the finalizer path only base.Dispose(false) runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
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
                    GC.KeepAlive(this);
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        /// <summary>
        /// Builds every control while layout is suspended. It applies each control's localized
        /// resources by its name and sets every value box to the Length value type. Both buttons
        /// get a DialogResult, and CancelButton makes Escape close the form with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.label3 = new ValleLia.Forms.Controls.Label();
            this.label1 = new ValleLia.Forms.Controls.Label();
            this.valueBoxPipe = new ValleLia.Forms.Controls.ValueBox();
            this.label2 = new ValleLia.Forms.Controls.Label();
            this.valueBoxRectDuct = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxSpiralDuct = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxFlexibleDuct = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxCableRack = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxCableDuct = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxConduit = new ValleLia.Forms.Controls.ValueBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            base.SuspendLayout();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(InterferenceAvoidingSettingMinimumLengthDialog));
            manager.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            manager.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            manager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            manager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            manager.ApplyResources(this.valueBoxPipe, "valueBoxPipe");
            this.valueBoxPipe.Name = "valueBoxPipe";
            this.valueBoxPipe.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            manager.ApplyResources(this.valueBoxRectDuct, "valueBoxRectDuct");
            this.valueBoxRectDuct.Name = "valueBoxRectDuct";
            this.valueBoxRectDuct.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.valueBoxSpiralDuct, "valueBoxSpiralDuct");
            this.valueBoxSpiralDuct.Name = "valueBoxSpiralDuct";
            this.valueBoxSpiralDuct.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.valueBoxFlexibleDuct, "valueBoxFlexibleDuct");
            this.valueBoxFlexibleDuct.Name = "valueBoxFlexibleDuct";
            this.valueBoxFlexibleDuct.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.valueBoxCableRack, "valueBoxCableRack");
            this.valueBoxCableRack.Name = "valueBoxCableRack";
            this.valueBoxCableRack.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.valueBoxCableDuct, "valueBoxCableDuct");
            this.valueBoxCableDuct.Name = "valueBoxCableDuct";
            this.valueBoxCableDuct.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.valueBoxConduit, "valueBoxConduit");
            this.valueBoxConduit.Name = "valueBoxConduit";
            this.valueBoxConduit.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            manager.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "InterferenceAvoidingSettingPanel4";
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = this.cancelButton;
            base.Controls.Add(this.helpIcon1);
            base.Controls.Add(this.valueBoxConduit);
            base.Controls.Add(this.valueBoxCableDuct);
            base.Controls.Add(this.valueBoxCableRack);
            base.Controls.Add(this.valueBoxFlexibleDuct);
            base.Controls.Add(this.valueBoxSpiralDuct);
            base.Controls.Add(this.valueBoxRectDuct);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.valueBoxPipe);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.None;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "InterferenceAvoidingSettingMinimumLengthDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.ResumeLayout(false);
        }
    }
}
