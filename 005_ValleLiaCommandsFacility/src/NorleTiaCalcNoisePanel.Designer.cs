using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class NorleTiaCalcNoisePanel : UserControl, ICommandChildPanel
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

        #region Custom Method

        public bool StartButtonEnabled
        {
            get { return this.startButton.Enabled; }
            set { this.startButton.Enabled = value; }
        }



        public bool ConfirmButtonEnabled
        {
            get { return this.confirmButton.Enabled; }
            set { this.confirmButton.Enabled = value; }
        }

        #endregion

        #region Custom Event
        public event EventHandler StartButtonClicked;
        protected void raise_StartButtonClicked(object value0, EventArgs value1)
        {
            EventHandler eventHandler = this.StartButtonClicked;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        public event EventHandler ConfirmButtonClicked;
        protected void raise_ConfirmButtonClicked(object value0, EventArgs value1)
        {
            EventHandler eventHandler = this.ConfirmButtonClicked;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalcNoisePanel));
            this.startButton = new FlatButton();
            this.confirmButton = new FlatButton();
            this.SuspendLayout();
            // 
            // startButton
            // 
            this.startButton.ButtonImageKey = "Cmd.Operation.Enter";
            resources.ApplyResources(this.startButton, "startButton");
            this.startButton.FlatStyle = false;
            this.startButton.Name = "startButton";
            this.startButton.ShowImage = true;
            this.startButton.ButtonClick += new System.EventHandler(this.StartButton_ButtonClick);
            // 
            // confirmButton
            // 
            resources.ApplyResources(this.confirmButton, "confirmButton");
            this.confirmButton.FlatStyle = false;
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.confirmButton.ButtonClick += new System.EventHandler(this.ConfirmButton_ButtonClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.confirmButton);
            this.Controls.Add(this.startButton);
            this.Name = "NorleTiaCalcNoisePanel";
            this.ResumeLayout(false);

        }
        #endregion

        private FlatButton startButton;
        private FlatButton confirmButton;

        #region Method

        private void StartButton_ButtonClick(object sender, EventArgs e)
        {
            this.raise_StartButtonClicked(this, EventArgs.Empty);
        }

        private void ConfirmButton_ButtonClick(object sender, EventArgs e)
        {
            this.raise_ConfirmButtonClicked(this, EventArgs.Empty);
        }

        #endregion
    }
}
