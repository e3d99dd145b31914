/*
 * A ribbon panel holding one large, vertical command button that runs
 * "Cmd.Facility.AutomaticConnectionCreate" with the argument "Beta". The constructor builds the
 * button, applies the DPI helper's default font and sets the panel caption. If any of those steps
 * throws, the constructor disposes the panel before the exception propagates. The ribbon host
 * calls UpdateState to refresh the button. The panel paints its own background in OnPaint, and
 * Dispose releases the components container before base disposal.
 */
using System;
using System.Runtime;
using System.Runtime.ExceptionServices;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia
{
    public class RibbonBetaAutomaticConnectionPanel : System.Windows.Forms.UserControl, IRibbonItemPanel
    {
        private ValleLia.Forms.Controls.CommandButton commandButtonAutomaticConnectionCreate;

        private System.ComponentModel.Container components;

        public RibbonBetaAutomaticConnectionPanel()
        {
            bool isSuccessful = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                base.Text = "自動作図";
                isSuccessful = true;
            }
            finally
            {
                // This runs only when a step above threw, so the partly built control is disposed
                // rather than left for the finalizer.
                if (!isSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            this.commandButtonAutomaticConnectionCreate = new ValleLia.Forms.Controls.CommandButton();
            this.SuspendLayout();
            this.commandButtonAutomaticConnectionCreate.Argument = "Beta";
            this.commandButtonAutomaticConnectionCreate.ButtonText = "自動接続";
            this.commandButtonAutomaticConnectionCreate.Command = "Cmd.Facility.AutomaticConnectionCreate";
            this.commandButtonAutomaticConnectionCreate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.commandButtonAutomaticConnectionCreate.LargeImage = true;
            System.Drawing.Size size;
            this.commandButtonAutomaticConnectionCreate.Location = new System.Drawing.Point(0, 0);
            this.commandButtonAutomaticConnectionCreate.Name = "commandButtonAutomaticConnectionCreate";
            this.commandButtonAutomaticConnectionCreate.ShowImage = true;
            this.commandButtonAutomaticConnectionCreate.Size = new System.Drawing.Size(66, 66);
            this.commandButtonAutomaticConnectionCreate.Vertical = true;
            System.Drawing.SizeF sizeF = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleDimensions = sizeF;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ValleLia.Forms.Controls.CommandButton commandButton = this.commandButtonAutomaticConnectionCreate;
            this.Controls.Add(commandButton);
            this.Name = "RibbonBetaAutomaticConnectionPanel";
            size = new System.Drawing.Size(66, 66);
            this.Size = size;
            this.ResumeLayout(false);
        }

        public virtual void UpdateState(bool stateChanged)
        {
            this.commandButtonAutomaticConnectionCreate.UpdateState();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This is left empty so the background is not drawn twice; OnPaint fills the whole client
        /// rectangle with BackColor.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Drawing.Rectangle clientRectangle;
            System.Drawing.Color backColor = base.BackColor;
            clientRectangle = base.ClientRectangle;
            ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, clientRectangle, backColor);
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                // The finally block makes the base disposal run even if releasing the container
                // throws.
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }
    }
}
