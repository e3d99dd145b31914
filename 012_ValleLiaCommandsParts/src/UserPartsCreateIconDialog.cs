/*
 * Shows three images with an arrow between them and two radio buttons for choosing between the
 * right-hand images. The caller passes the images through SetIcon, may relabel the first choice,
 * shows the dialog, then reads IsReset and GetIcon.
 */
using static ValleLia.Application;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
    public class UserPartsCreateIconDialog : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private Forms.Controls.TextBoxWithHeadline textBoxTabName;
        private PictureBox pictureBoxTab;
        private PictureBox pictureIconBf;
        private PictureBox pictureIconAfPre;
        private PictureBox pictureArrow;
        private PictureBox pictureIconAfReset;
        private RadioButton radioButtonPreview;
        private RadioButton radioButtonReset;
        private System.ComponentModel.Container components = null;

        public UserPartsCreateIconDialog()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            try
            {
                // Any exception from the image lookup is swallowed, so the arrow box stays empty
                // but the dialog still opens.
                this.pictureArrow.Image = ValleLia.Application.SmallImages["ArrowRight"];
            }
            catch (System.Exception)
            {

            }
        }

        private void ReleaseComponents()
        {
            if (this.components != null)
                this.components.Dispose();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateIconDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.pictureIconBf = new System.Windows.Forms.PictureBox();
            this.pictureIconAfPre = new System.Windows.Forms.PictureBox();
            this.pictureArrow = new System.Windows.Forms.PictureBox();
            this.pictureIconAfReset = new System.Windows.Forms.PictureBox();
            this.radioButtonPreview = new System.Windows.Forms.RadioButton();
            this.radioButtonReset = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIconBf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIconAfPre)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIconAfReset)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // pictureIconBf
            // 
            resources.ApplyResources(this.pictureIconBf, "pictureIconBf");
            this.pictureIconBf.BackColor = System.Drawing.Color.White;
            this.pictureIconBf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureIconBf.Name = "pictureIconBf";
            this.pictureIconBf.TabStop = false;
            // 
            // pictureIconAfPre
            // 
            resources.ApplyResources(this.pictureIconAfPre, "pictureIconAfPre");
            this.pictureIconAfPre.BackColor = System.Drawing.Color.White;
            this.pictureIconAfPre.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureIconAfPre.Name = "pictureIconAfPre";
            this.pictureIconAfPre.TabStop = false;
            // 
            // pictureArrow
            // 
            resources.ApplyResources(this.pictureArrow, "pictureArrow");
            this.pictureArrow.Name = "pictureArrow";
            this.pictureArrow.TabStop = false;
            // 
            // pictureIconAfReset
            // 
            resources.ApplyResources(this.pictureIconAfReset, "pictureIconAfReset");
            this.pictureIconAfReset.BackColor = System.Drawing.Color.White;
            this.pictureIconAfReset.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureIconAfReset.Name = "pictureIconAfReset";
            this.pictureIconAfReset.TabStop = false;
            // 
            // radioButtonPreview
            // 
            resources.ApplyResources(this.radioButtonPreview, "radioButtonPreview");
            this.radioButtonPreview.Checked = true;
            this.radioButtonPreview.Name = "radioButtonPreview";
            this.radioButtonPreview.TabStop = true;
            this.radioButtonPreview.UseVisualStyleBackColor = true;
            // 
            // radioButtonReset
            // 
            resources.ApplyResources(this.radioButtonReset, "radioButtonReset");
            this.radioButtonReset.Name = "radioButtonReset";
            this.radioButtonReset.UseVisualStyleBackColor = true;
            // 
            // UserPartsCreateIconDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.radioButtonReset);
            this.Controls.Add(this.radioButtonPreview);
            this.Controls.Add(this.pictureArrow);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.pictureIconAfReset);
            this.Controls.Add(this.pictureIconAfPre);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.pictureIconBf);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPartsCreateIconDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureIconBf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIconAfPre)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIconAfReset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The preview button starts checked from InitializeComponent, so this stays false unless
        /// the user picks the reset option.
        /// </summary>
        public bool IsReset
        {
            get
            {
                return this.radioButtonReset.Checked;
            }
        }

        public void SetIcon(Image iconBf, Image iconAfPre, Image iconAfReset)
        {
            this.pictureIconBf.BackgroundImage = iconBf;
            this.pictureIconAfPre.BackgroundImage = iconAfPre;
            this.pictureIconAfReset.BackgroundImage = iconAfReset;
        }

        /// <summary>
        /// Returns the second image given to SetIcon whichever radio button is checked, or null
        /// before SetIcon is called.
        /// </summary>
        public Image GetIcon()
        {
            return this.pictureIconAfPre.BackgroundImage;
        }

        /// <summary>
        /// Call after construction; InitializeComponent applies the resource text first and this
        /// overwrites it.
        /// </summary>
        public void SetRadioButtonPreviewText(string text)
        {
            this.radioButtonPreview.Text = text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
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
