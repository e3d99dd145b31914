using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    public class CatendaHubImageDropDown : Form
    {
        private global::System.Windows.Forms.PictureBox pictureBox1;

	    private global::System.ComponentModel.Container components = null;

        public CatendaHubImageDropDown(global::System.Drawing.Image image)
        {
            bool res = false;
            try
            {
                ////
                //// Required for Windows Form Designer support
                ////
                this.InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
            
                pictureBox1.Image = image;

                GC.KeepAlive(this);
                res = true;
            }
            finally
            {
                if (!res)
                {
                    base.Dispose(true);
                }
            }
        }

        // Clean up any resources being used.
        private void DisposeComponents()
        {
	        global::System.ComponentModel.Container container;
	        container = this.components;
	        if (container != null)
	        {
		        container.Dispose();
	        }
	        GC.KeepAlive(this);
	        return;
        }

        private void InitializeComponent()
        {
            global::System.Windows.Forms.PictureBox pictureBox;
            pictureBox = new global::System.Windows.Forms.PictureBox();
            this.pictureBox1 = pictureBox;
            ((global::System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            base.SuspendLayout();
            pictureBox.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            pictureBox.Dock = global::System.Windows.Forms.DockStyle.Fill;
            global::System.Windows.Forms.PictureBox pictureBox3;
            global::System.Drawing.Size size;
            global::System.Drawing.SizeF sizeF;
            global::System.Drawing.Size size2;
            global::System.Drawing.Point point = new global::System.Drawing.Point(0, 0);
            pictureBox.Location = point;
            pictureBox.Name = "pictureBox1";
            size2 = new global::System.Drawing.Size(464, 231);
            pictureBox.Size = size2;
            pictureBox.SizeMode = global::System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBox.TabIndex = 0;
            pictureBox.TabStop = false;
            sizeF = new global::System.Drawing.SizeF(96f, 96f);
            this.AutoScaleDimensions = sizeF;
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            size = new global::System.Drawing.Size(464, 231);
            base.ClientSize = size;
            pictureBox3 = pictureBox;
            base.Controls.Add(pictureBox3);
            this.MinimizeBox = false;
            base.Name = "CatendaHubImageDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            ((global::System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            base.ResumeLayout(false);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing != false)
            {
                try
                {
                    this.DisposeComponents();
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
    }
}
