/*
 * Shows a capture output dialog: the file, hard and mail buttons each record a mode (0, 1 or 2)
 * and close the form with OK, and the track bar picks a whole-number multiplier for the
 * resolution. Callers must call Initialize with the base dpi before showing the form. Initialize
 * loads the saved multiplier and fills the resolution label, and every later track bar change
 * refreshes that label. On close the multiplier is written back to the application parameters
 * whatever the result. The mail button's drop-down part opens a menu that edits the mail sender
 * settings kept under the "CaptureImage." prefix.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    public class PrintScreenDialog : Form
    {
        /// <summary>
        /// Holds the value of DialogResult.Cancel, and as the form's CancelButton it also answers
        /// the Escape key.
        /// </summary>
        private Button buttonCancel;
        private ValleLia.Forms.Controls.SplitFlatButton buttonMail;
        private ContextMenuStrip contextMenuStripMail;
        private ToolStripMenuItem mailSenderSettingToolStripMenuItem;
        private ValleLia.Forms.Controls.FlatButton buttonFile;
        private ValleLia.Forms.Controls.FlatButton buttonHard;
        private TrackBar ratioTrackBar;
        private Label ratioLabel;
        private Label label1;
        private Label label2;
        private IContainer components;
        /// <summary>
        /// Set only by the three output button handlers: 0 means file, 1 means hard and 2 means
        /// mail. It stays 0 if the dialog closes any other way.
        /// </summary>
        private int mode;
        /// <summary>
        /// Base resolution passed to Initialize. UpdateDpiText multiplies it by Ratio.
        /// </summary>
        private float dpi;

        public PrintScreenDialog()
        {
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
            }
            catch
            {
                // Disposes the half-built form before rethrowing, so the controls already created
                // are released.
                this.Dispose(true);
                throw;
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PrintScreenDialog));
            this.buttonCancel = new Button();
            this.buttonMail = new ValleLia.Forms.Controls.SplitFlatButton();
            this.contextMenuStripMail = new ContextMenuStrip(this.components);
            this.mailSenderSettingToolStripMenuItem = new ToolStripMenuItem();
            this.buttonFile = new ValleLia.Forms.Controls.FlatButton();
            this.buttonHard = new ValleLia.Forms.Controls.FlatButton();
            this.ratioTrackBar = new TrackBar();
            this.ratioLabel = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.contextMenuStripMail.SuspendLayout();
            ((ISupportInitialize)this.ratioTrackBar).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources((object)this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.buttonMail, "buttonMail");
            this.buttonMail.FlatStyle = false;
            this.buttonMail.HelpTopic = (string)null;
            this.buttonMail.HorizontalSplitSize = 18;
            this.buttonMail.Name = "buttonMail";
            this.buttonMail.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.buttonMail.DropDownButtonClick += new EventHandler(this.ButtonMail_DropDownButtonClick);
            this.buttonMail.ButtonClick += new EventHandler(this.ButtonMail_ButtonClick);
            this.contextMenuStripMail.Items.AddRange(new ToolStripItem[1]
            {
        (ToolStripItem) this.mailSenderSettingToolStripMenuItem
            });
            this.contextMenuStripMail.Name = "contextMenuStripSizeSet";
            resources.ApplyResources((object)this.contextMenuStripMail, "contextMenuStripMail");
            this.mailSenderSettingToolStripMenuItem.Name = "mailSenderSettingToolStripMenuItem";
            resources.ApplyResources((object)this.mailSenderSettingToolStripMenuItem, "mailSenderSettingToolStripMenuItem");
            this.mailSenderSettingToolStripMenuItem.Click += new EventHandler(this.MailSenderSettingToolStripMenuItem_Click);
            this.buttonFile.ButtonImageKey = "Dropper";
            resources.ApplyResources((object)this.buttonFile, "buttonFile");
            this.buttonFile.FlatStyle = false;
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonFile.ButtonClick += new EventHandler(this.ButtonFile_ButtonClick);
            this.buttonHard.ButtonImageKey = "Dropper";
            resources.ApplyResources((object)this.buttonHard, "buttonHard");
            this.buttonHard.FlatStyle = false;
            this.buttonHard.Name = "buttonHard";
            this.buttonHard.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonHard.ButtonClick += new EventHandler(this.ButtonHard_ButtonClick);
            resources.ApplyResources((object)this.ratioTrackBar, "ratioTrackBar");
            this.ratioTrackBar.Minimum = 1;
            this.ratioTrackBar.Name = "ratioTrackBar";
            this.ratioTrackBar.Value = 1;
            this.ratioTrackBar.ValueChanged += new EventHandler(this.RatioTrackBar_ValueChanged);
            resources.ApplyResources((object)this.ratioLabel, "ratioLabel");
            this.ratioLabel.Name = "ratioLabel";
            resources.ApplyResources((object)this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources((object)this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl)this.buttonCancel;
            this.Controls.Add((Control)this.label2);
            this.Controls.Add((Control)this.label1);
            this.Controls.Add((Control)this.ratioLabel);
            this.Controls.Add((Control)this.ratioTrackBar);
            this.Controls.Add((Control)this.buttonHard);
            this.Controls.Add((Control)this.buttonFile);
            this.Controls.Add((Control)this.buttonMail);
            this.Controls.Add((Control)this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof(PrintScreenDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.contextMenuStripMail.ResumeLayout(false);
            ((ISupportInitialize)this.ratioTrackBar).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public int Mode
        {
            get
            {
                return this.mode;
            }
        }

        /// <summary>
        /// The multiplier is the track bar value, which is at least 1 because the track bar's
        /// Minimum is 1.
        /// </summary>
        public int Ratio
        {
            get
            {
                int trackValue = this.ratioTrackBar.Value;
                GC.KeepAlive((object)this);
                return trackValue;
            }
        }

        public void Initialize(float dpi)
        {
            // Must be stored first, because setting the track bar Value below can raise
            // ValueChanged, and that handler calls UpdateDpiText with this field.
            this.dpi = dpi;
            string path = "Shading.PrintScreenDialog.Ratio";
            // The saved value defaults to 1. A stored value outside the track bar's
            // Minimum..Maximum range makes the TrackBar setter throw.
            this.ratioTrackBar.Value = ValleLia.Application.Parameters.GetInt32(path, 1);
            this.UpdateDpiText();
        }

        private void UpdateDpiText()
        {
            // The dpi is truncated, not rounded, before the multiply. For example, dpi 96.7
            // becomes 96, and a ratio of 3 shows 288dpi.
            int baseDpi = (int)(double)this.dpi;
            int printDpi = this.Ratio * baseDpi;
            this.ratioLabel.Text = string.Format("解像度 {0}dpi", (object)printDpi);
            GC.KeepAlive((object)this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Saved whether the dialog ended with OK or Cancel, so the last slider position is
            // kept either way.
            ValleLia.Application.Parameters.set_Int32("Shading.PrintScreenDialog.Ratio", this.ratioTrackBar.Value);
            GC.KeepAlive((object)this);
        }

        private void ButtonFile_ButtonClick(object sender, EventArgs e)
        {
            this.mode = 0;
            // Setting DialogResult closes the modal dialog, and Mode is already set by then for
            // the caller to read.
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonHard_ButtonClick(object sender, EventArgs e)
        {
            this.mode = 1;
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonMail_ButtonClick(object sender, EventArgs e)
        {
            this.mode = 2;
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonMail_DropDownButtonClick(object sender, EventArgs e)
        {
            // Opens the menu at x 0 and y equal to the button's height, so it appears just below
            // the button's left edge.
            this.contextMenuStripMail.Show((Control)this.buttonMail, 0, this.buttonMail.Height);
            GC.KeepAlive((object)this);
        }

        private void MailSenderSettingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MailSenderSetting mailSenderSetting = new MailSenderSetting();
            mailSenderSetting.Load(ValleLia.Application.Parameters, "CaptureImage.");
            ValleLia.Forms.CaptureMailSettingDialog form = new ValleLia.Forms.CaptureMailSettingDialog(false);
            form.Setting = mailSenderSetting;
            // The settings are saved only when the settings dialog returns OK. On any other result
            // the stored values stay as they were.
            if (ValleLia.Application.ModalDialog.Show((Form)form, "PrintScreenDialog.CaptureMailSettingDialog.FormSize") == DialogResult.OK)
            {
                mailSenderSetting = form.Setting;
                mailSenderSetting.Save(ValleLia.Application.Parameters, "CaptureImage.");
            }
            GC.KeepAlive((object)this);
        }

        private void RatioTrackBar_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateDpiText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // components owns the mail context menu, so disposing it releases that menu.
                    // base.Dispose runs in finally so the form is torn down even if this throws.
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
