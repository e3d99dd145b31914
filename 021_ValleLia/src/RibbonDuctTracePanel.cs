/*
 * A ribbon panel holding one large, vertical command button that runs
 * "Cmd.Facility.PipingCreateFromLines.Duct" and shows a colour icon. The button's text, position
 * and size, and the panel's own size, come from this type's resources through
 * ComponentResourceManager, so changing them means editing resources rather than code. The
 * constructor and Dispose follow the same pattern as the other ribbon panels: a failed setup
 * disposes the panel, and the components container is released before base disposal.
 */
using System;
using System.Runtime;
using System.Runtime.ExceptionServices;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia
{
    public class RibbonDuctTracePanel : System.Windows.Forms.UserControl, IRibbonItemPanel
    {
        private ValleLia.Forms.Controls.CommandButton commandButton;

        private System.ComponentModel.Container components;

        public RibbonDuctTracePanel()
        {
            bool isSuccessful = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                base.Text = "トレース";
                isSuccessful = true;
            }
            finally
            {
                // This runs only when a step above threw, so the partly built control is disposed
                // before the exception propagates.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonDuctTracePanel));
            this.commandButton = new ValleLia.Forms.Controls.CommandButton();
            this.SuspendLayout();
            resources.ApplyResources(this.commandButton, "commandButton");
            this.commandButton.Command = "Cmd.Facility.PipingCreateFromLines.Duct";
            this.commandButton.LargeImage = true;
            this.commandButton.Name = "commandButton";
            this.commandButton.ShowColorIcon = true;
            this.commandButton.ShowImage = true;
            this.commandButton.Vertical = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ValleLia.Forms.Controls.CommandButton commandButton = this.commandButton;
            this.Controls.Add(commandButton);
            this.Name = "RibbonDuctTracePanel";
            this.ResumeLayout(false);
        }

        public virtual void UpdateState(bool stateChanged)
        {
            this.commandButton.UpdateState();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This is empty on purpose; OnPaint fills the client area with BackColor instead.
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
                // The finally block keeps base disposal running even if releasing the container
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
