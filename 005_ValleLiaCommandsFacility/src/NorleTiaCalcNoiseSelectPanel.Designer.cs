using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class NorleTiaCalcNoiseSelectPanel : UserControl, ICommandChildPanel
    {
        #region Custom Component

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Custom Enume

        public enum SelectMode
        {
            SoundReceivingPoint,
            OutdoorUnit,
            Wall,
        }

        #endregion

        #region Custom Property

        public SelectMode Mode
        {
            get
            {
                if (this.soundRecevingPointButton.Checked)
                {
                    return SelectMode.SoundReceivingPoint;
                }
                else if (this.outdoorUnitButton.Checked)
                {
                    return SelectMode.OutdoorUnit;
                }
                else if (this.wallButton.Checked)
                {
                    return SelectMode.Wall;
                }
                return SelectMode.SoundReceivingPoint;
            }
            set
            {
                switch (value)
                {
                    case SelectMode.OutdoorUnit:
                        this.outdoorUnitButton.Checked = true;
                        break;
                    case SelectMode.Wall:
                        this.wallButton.Checked = true;
                        break;
                    case SelectMode.SoundReceivingPoint:
                    default:
                        this.soundRecevingPointButton.Checked = true;
                        break;
                }
            }
        }

        #endregion

        #region Custom Event

        public event EventHandler ModeChanged;
        protected void raise_ModeChanged(object value0, EventArgs value1)
        {
            EventHandler eventHandler = this.ModeChanged;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalcNoiseSelectPanel));
            this.soundRecevingPointButton = new ValleLia.Forms.Controls.FlatButton();
            this.outdoorUnitButton = new ValleLia.Forms.Controls.FlatButton();
            this.wallButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // soundRecevingPointButton
            // 
            resources.ApplyResources(this.soundRecevingPointButton, "soundRecevingPointButton");
            this.soundRecevingPointButton.CheckOnClick = true;
            this.soundRecevingPointButton.FlatStyle = false;
            this.soundRecevingPointButton.Name = "soundRecevingPointButton";
            this.soundRecevingPointButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.soundRecevingPointButton.CheckedChange += new System.EventHandler(this.CheckedChangedHandler);
            // 
            // outdoorUnitButton
            // 
            resources.ApplyResources(this.outdoorUnitButton, "outdoorUnitButton");
            this.outdoorUnitButton.CheckOnClick = true;
            this.outdoorUnitButton.FlatStyle = false;
            this.outdoorUnitButton.Name = "outdoorUnitButton";
            this.outdoorUnitButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.outdoorUnitButton.CheckedChange += new System.EventHandler(this.CheckedChangedHandler);
            // 
            // wallButton
            // 
            resources.ApplyResources(this.wallButton, "wallButton");
            this.wallButton.CheckOnClick = true;
            this.wallButton.FlatStyle = false;
            this.wallButton.Name = "wallButton";
            this.wallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.wallButton.CheckedChange += new System.EventHandler(this.CheckedChangedHandler);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.wallButton);
            this.Controls.Add(this.outdoorUnitButton);
            this.Controls.Add(this.soundRecevingPointButton);
            this.Name = "NorleTiaCalcNoiseSelectPanel";
            this.ResumeLayout(false);
        }
        #endregion

        private ValleLia.Forms.Controls.FlatButton soundRecevingPointButton;
        private ValleLia.Forms.Controls.FlatButton outdoorUnitButton;
        private ValleLia.Forms.Controls.FlatButton wallButton;
        private System.Windows.Forms.Label label1;
    }
}
