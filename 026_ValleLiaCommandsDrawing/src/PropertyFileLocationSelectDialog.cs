/*
 * Asks the user where a property file comes from: the local PC or the cloud, each offered as a
 * large image button. The choice is returned through DialogResult, No for the PC and Yes for the
 * cloud, and setting it closes the dialog when it is shown modally. Choosing the cloud first opens
 * PropertyRebroCloudDialog. Only if that dialog returns OK are its FileName and FileID copied into
 * RebroCloudFileName and RebroCloudFileID; otherwise they keep their previous values, which are
 * null on a new dialog.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using Label = ValleLia.Forms.Controls.Label;
using Cursors = System.Windows.Forms.Cursors;

namespace ValleLia.Commands.Drawing
{
    public class PropertyFileLocationSelectDialog : Form
    {
        private FlatButton pcButton;
        private FlatButton cloudButton;
        private Label label1;
        private Container components;
        public string RebroCloudFileName;
        public string RebroCloudFileID;
        
        public PropertyFileLocationSelectDialog()
        {
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl) this);
                // Replaces the None border from InitializeComponent with a fixed dialog frame.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                    GC.KeepAlive((object) this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (PropertyFileLocationSelectDialog));
            this.pcButton = new FlatButton();
            this.cloudButton = new FlatButton();
            this.label1 = new Label();
            this.SuspendLayout();
            this.pcButton.ButtonImageKey = "Cmd.Drawing.PropertyFileLocationSelectDialog.Local";
            resources.ApplyResources((object) this.pcButton, "pcButton");
            this.pcButton.FlatStyle = false;
            this.pcButton.LargeImage = true;
            this.pcButton.Name = "pcButton";
            this.pcButton.ShowImage = true;
            this.pcButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.pcButton.ButtonClick += new System.EventHandler(this.PCButton_ButtonClick);
            this.cloudButton.ButtonImageKey = "Cmd.Drawing.PropertyFileLocationSelectDialog.Cloud";
            resources.ApplyResources((object) this.cloudButton, "cloudButton");
            this.cloudButton.FlatStyle = false;
            this.cloudButton.LargeImage = true;
            this.cloudButton.Name = "cloudButton";
            this.cloudButton.ShowImage = true;
            this.cloudButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.cloudButton.ButtonClick += new System.EventHandler(this.CloudButton_ButtonClick);
            this.label1.Cursor = Cursors.Default;
            resources.ApplyResources((object) this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add((Control) this.label1);
            this.Controls.Add((Control) this.cloudButton);
            this.Controls.Add((Control) this.pcButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof (PropertyFileLocationSelectDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        
        private void PCButton_ButtonClick(object sender, System.EventArgs e)
        {
            // No stands for the local choice, and neither cloud field is set on this path.
            this.DialogResult = DialogResult.No;
        }
        
        private void CloudButton_ButtonClick(object sender, System.EventArgs e)
        {
            PropertyRebroCloudDialog rebroCloudDialog = new PropertyRebroCloudDialog(false);
            if (ModalDialog.Show((Form) rebroCloudDialog) != DialogResult.OK)
                return;
            this.RebroCloudFileName = rebroCloudDialog.FileName;
            this.RebroCloudFileID = rebroCloudDialog.FileID;
            this.DialogResult = DialogResult.Yes;
        }
    }
}
