/*
 * Collects the settings for an AVI save: a frame size and a three-level quality. The size list
 * holds the names from the "AVIImageSize" value list, followed by one final custom entry. Choosing
 * that custom entry opens SaveAVICustomSizeDialog. On OK, the size is stored and the selection is
 * cleared to -1, so the combo shows the custom size text. On cancel, the previous selection comes
 * back. Quality drives both FrameRate and ImageQuality. The chosen quality, the custom size and
 * the selected index are saved only when the form closes with OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Shading
{
    public class SaveAVISettingDialog : Form
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline sizeComboBox;
        private Label qualityLabel;
        private Panel qualityPanel;
        private RadioButton qualityHiRadioButton;
        private RadioButton qualityMidRadioButton;
        private RadioButton qualityLowRadioButton;
        private Button okButton;
        private Button cancelButton;
        private Label label1;
        private Container components;
        /// <summary>
        /// Size used whenever no preset entry is selected, meaning an index of -1 or the custom
        /// entry.
        /// </summary>
        private Size customSize;
        /// <summary>
        /// Last selected index other than the custom entry, restored when the custom size dialog is
        /// cancelled.
        /// </summary>
        private int lastImageSizeIndex;

        public SaveAVISettingDialog()
        {
            try
            {
                this.InitializeComponent();
                this.sizeComboBox.Items.AddRange((ICollection)ValleLia.Application.ValueLists["AVIImageSize"].GetNameArray());
                this.sizeComboBox.Items.Add((object)"カスタム");
                // Selects the first preset before the saved index is applied, which also sets
                // lastImageSizeIndex through the change handler.
                this.sizeComboBox.SelectedIndex = 0;
                this.Quality = ValleLia.Application.Parameters.GetInt32("SaveAVISettingDialog.Quality", 0);
                this.customSize.Width = ValleLia.Application.Parameters.GetInt32("SaveAVISettingDialog.CustomSize.Width", 640);
                this.customSize.Height = ValleLia.Application.Parameters.GetInt32("SaveAVISettingDialog.CustomSize.Height", 480);
                // The custom size and its text are loaded before the saved index is restored. A
                // saved index of -1 then shows the custom size straight away, without opening the
                // custom size dialog.
                this.UpdateCustomSizeText();
                this.sizeComboBox.SelectedIndex = ValleLia.Application.Parameters.GetInt32("SaveAVISettingDialog.Size.Index", 0);
                GC.KeepAlive((object)this);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveAVISettingDialog));
            this.sizeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.qualityLabel = new Label();
            this.qualityPanel = new Panel();
            this.qualityHiRadioButton = new RadioButton();
            this.qualityMidRadioButton = new RadioButton();
            this.qualityLowRadioButton = new RadioButton();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.label1 = new Label();
            this.qualityPanel.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources((object)this.sizeComboBox, "sizeComboBox");
            this.sizeComboBox.MaxLength = 32766;
            this.sizeComboBox.Name = "sizeComboBox";
            this.sizeComboBox.Style = ValueBoxStyle.ComboBoxList;
            this.sizeComboBox.SelectedIndexChanged += new EventHandler(this.SizeComboBox_SelectedIndexChanged);
            resources.ApplyResources((object)this.qualityLabel, "qualityLabel");
            this.qualityLabel.Name = "qualityLabel";
            this.qualityPanel.Controls.Add((Control)this.qualityHiRadioButton);
            this.qualityPanel.Controls.Add((Control)this.qualityMidRadioButton);
            this.qualityPanel.Controls.Add((Control)this.qualityLowRadioButton);
            resources.ApplyResources((object)this.qualityPanel, "qualityPanel");
            this.qualityPanel.Name = "qualityPanel";
            resources.ApplyResources((object)this.qualityHiRadioButton, "qualityHiRadioButton");
            this.qualityHiRadioButton.Name = "qualityHiRadioButton";
            this.qualityHiRadioButton.TabStop = true;
            this.qualityHiRadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.qualityMidRadioButton, "qualityMidRadioButton");
            this.qualityMidRadioButton.Name = "qualityMidRadioButton";
            this.qualityMidRadioButton.TabStop = true;
            this.qualityMidRadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.qualityLowRadioButton, "qualityLowRadioButton");
            this.qualityLowRadioButton.Name = "qualityLowRadioButton";
            this.qualityLowRadioButton.TabStop = true;
            this.qualityLowRadioButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl)this.cancelButton;
            this.Controls.Add((Control)this.label1);
            this.Controls.Add((Control)this.cancelButton);
            this.Controls.Add((Control)this.okButton);
            this.Controls.Add((Control)this.qualityPanel);
            this.Controls.Add((Control)this.qualityLabel);
            this.Controls.Add((Control)this.sizeComboBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof(SaveAVISettingDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.qualityPanel.ResumeLayout(false);
            this.qualityPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Drawing.Size ImageSize
        {
            get
            {
                if (this.sizeComboBox.SelectedIndex >= 0)
                {
                    // Only indices from 0 to Count-2 are presets. The last item is the custom
                    // entry and never has a value in the list.
                    if (this.sizeComboBox.SelectedIndex < this.sizeComboBox.Items.Count - 1)
                    {
                        // The preset's value string is converted to an int array, and its first
                        // two entries give the width and height.
                        int[] int32Array = StringConvert.ToInt32Array(ValleLia.Application.ValueLists["AVIImageSize"].get_ValueOfIndex(this.sizeComboBox.SelectedIndex));
                        System.Drawing.Size size = new System.Drawing.Size(int32Array[0], int32Array[1]);
                        GC.KeepAlive((object)this);
                        return size;
                    }
                }
                GC.KeepAlive((object)this);
                return this.customSize;
            }
        }

        public int FrameRate
        {
            get
            {
                int frameRate;
                // Mid gives 20 fps and high gives 40 fps. Low, or no checked button, gives 10 fps.
                if (this.qualityMidRadioButton.Checked)
                    frameRate = 20;
                else
                    frameRate = !this.qualityHiRadioButton.Checked ? 10 : 40;
                GC.KeepAlive((object)this);
                return frameRate;
            }
        }

        public int ImageQuality
        {
            get
            {
                int imageQuality;
                // Mid gives 90 and high gives 100. Low, or no checked button, gives 80.
                if (this.qualityMidRadioButton.Checked)
                    imageQuality = 90;
                else
                    imageQuality = !this.qualityHiRadioButton.Checked ? 80 : 100;
                GC.KeepAlive((object)this);
                return imageQuality;
            }
        }

        public int Quality
        {
            get
            {
                int quality;
                if (this.qualityMidRadioButton.Checked)
                    quality = 1;
                else
                    quality = this.qualityHiRadioButton.Checked ? 2 : 0;
                GC.KeepAlive((object)this);
                return quality;
            }
            set
            {
                // A value outside 0..2 unchecks every button, and the getter then reads that state
                // back as 0, the same as low.
                this.qualityLowRadioButton.Checked = value == 0;
                this.qualityMidRadioButton.Checked = value == 1;
                this.qualityHiRadioButton.Checked = value == 2;
                GC.KeepAlive((object)this);
            }
        }

        private void UpdateCustomSizeText()
        {
            // Shown while no item is selected. For example, a custom size of 640 by 480 shows as
            // "640×480" followed by the custom label in brackets.
            this.sizeComboBox.EmptyText = string.Format("{0}×{1} ({2}）", (object)this.customSize.Width, (object)this.customSize.Height, (object)"カスタム");
            GC.KeepAlive((object)this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (this.DialogResult == DialogResult.OK)
            {
                ValleLia.Application.Parameters.set_Int32("SaveAVISettingDialog.Quality", this.Quality);
                ValleLia.Application.Parameters.set_Int32("SaveAVISettingDialog.CustomSize.Width", this.customSize.Width);
                ValleLia.Application.Parameters.set_Int32("SaveAVISettingDialog.CustomSize.Height", this.customSize.Height);
                ValleLia.Application.Parameters.set_Int32("SaveAVISettingDialog.Size.Index", this.sizeComboBox.SelectedIndex);
            }
            GC.KeepAlive((object)this);
        }

        private void SizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking the custom entry always opens the dialog. On OK, moving to -1 leaves the
            // custom entry free to be picked again.
            if (this.sizeComboBox.SelectedIndex == this.sizeComboBox.Items.Count - 1)
            {
                SaveAVICustomSizeDialog form = new SaveAVICustomSizeDialog();
                if (ValleLia.Application.ModalDialog.Show((Form)form, (IWin32Window)this) == DialogResult.OK)
                {
                    this.customSize = form.CustomSize;
                    this.UpdateCustomSizeText();
                    this.sizeComboBox.SelectedIndex = -1;
                }
                else
                    this.sizeComboBox.SelectedIndex = this.lastImageSizeIndex;
            }
            else
                this.lastImageSizeIndex = this.sizeComboBox.SelectedIndex;
            GC.KeepAlive((object)this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                    GC.KeepAlive((object)this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
