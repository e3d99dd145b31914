/*
 * Shows a modal form for editing a mail's address, subject and message and, optionally, choosing
 * PDF or JPEG output. Callers fill it through Setting and IsPdfFormat, show it, then read both
 * back. The OK and Cancel buttons close it with their dialog results. The constructor builds the
 * controls from resources and, when the format choice is hidden, gives that space to the message
 * box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Forms
{
    public class CaptureMailSettingDialog : Form, IMoveFocusByEnterKey
    {
        private TextBoxWithHeadline addressTextBox;
        private TextBoxWithHeadline subjectTextBox;
        private TextLinkBox messageTextBox;
        private Label messageLabel;
        private Button cancelButton;
        private Button okButton;
        private Label label2;
        private RadioButton jpgFileFormatRadio;
        private RadioButton pdfFileFormatRadio;
        private Panel fileFormatPanel;
        private Container components;

        /// <summary>
        /// The getter builds a new MailSenderSetting from the three text boxes on every read, so
        /// changing the returned object does not change the dialog. The setter copies the three
        /// values in and throws NullReferenceException when given null.
        /// </summary>
        public MailSenderSetting Setting
        {
            get
            {
                var setting = new MailSenderSetting();
                setting.Address = addressTextBox.Text;
                setting.Subject = subjectTextBox.Text;
                setting.Message = messageTextBox.Text;
                GC.KeepAlive(this);
                return setting;
            }
            set
            {
                addressTextBox.Text = value.Address;
                subjectTextBox.Text = value.Subject;
                messageTextBox.Text = value.Message;
                GC.KeepAlive(this);
            }
        }

        //ファイル形式がPDFならtrue, JPEGならfalse
        public bool IsPdfFormat
        {
            get
            {
                // Only the PDF radio is read, so if neither radio is checked this reports JPEG.
                bool result = pdfFileFormatRadio.Checked;
                GC.KeepAlive(this);
                return result;
            }
            // Both radios are set, so false selects JPEG instead of leaving both radios unchecked.
            set
            {
                pdfFileFormatRadio.Checked = value;
                jpgFileFormatRadio.Checked = !value;
                GC.KeepAlive(this);
            }
        }
        
        public CaptureMailSettingDialog(bool visibleFileFormat)
        {
            bool constructed = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl) this);
                fileFormatPanel.Visible = visibleFileFormat;
                if (!visibleFileFormat)
                {
                    // Moves the message area up into the hidden panel's space and grows its height
                    // by the same amount, so its bottom edge stays put. With the panel at Top 120
                    // and the label at Top 150, shift is 30: the label moves to 120 and the box
                    // gains 30 pixels.
                    int shift = messageLabel.Top - fileFormatPanel.Top;
                    messageLabel.Top = messageLabel.Top - shift;
                    messageTextBox.Top = messageTextBox.Top - shift;
                    messageTextBox.Height = messageTextBox.Height + shift;
                }
                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                // constructed is set only when construction finishes, so a throw from layout setup
                // disposes the half-built form before the exception leaves the constructor.
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Adds the message box under -1 first, then the address, subject and message boxes under 0
        /// in that order; the list decides what those values mean.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(messageTextBox, -1);
            list.Add(addressTextBox, 0);
            list.Add(subjectTextBox, 0);
            list.Add(messageTextBox, 0);
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // base.Dispose runs in finally, so the form is still released if disposing the
                // container throws.
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        /// <summary>
        /// The null check skips disposal when no container was ever assigned.
        /// </summary>
        private void DisposeComponents()
        {
            Container container = components;
            if (container != null)
                container.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ApplyResources gives each control its properties from the resource entries keyed by the
        /// name passed. Layout stays suspended until every control has been added, so the resource
        /// values take effect in one pass. Each button's DialogResult closes the modal dialog with
        /// that result when clicked. CancelButton also maps the Escape key to cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResource = new ComponentResourceManager(typeof (CaptureMailSettingDialog));
            messageLabel = new Label();
            cancelButton = new Button();
            okButton = new Button();
            label2 = new Label();
            jpgFileFormatRadio = new RadioButton();
            pdfFileFormatRadio = new RadioButton();
            fileFormatPanel = new Panel();
            messageTextBox = new TextLinkBox();
            subjectTextBox = new TextBoxWithHeadline();
            addressTextBox = new TextBoxWithHeadline();
            fileFormatPanel.SuspendLayout();
            SuspendLayout();
            componentResource.ApplyResources(messageLabel, "messageLabel");
            messageLabel.Name = "messageLabel";
            componentResource.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            componentResource.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            componentResource.ApplyResources(label2, "label2");
            label2.Name = "label2";
            componentResource.ApplyResources(jpgFileFormatRadio, "jpgFileFormatRadio");
            jpgFileFormatRadio.Name = "jpgFileFormatRadio";
            jpgFileFormatRadio.TabStop = true;
            jpgFileFormatRadio.UseVisualStyleBackColor = true;
            componentResource.ApplyResources(pdfFileFormatRadio, "pdfFileFormatRadio");
            pdfFileFormatRadio.Name = "pdfFileFormatRadio";
            pdfFileFormatRadio.TabStop = true;
            pdfFileFormatRadio.UseVisualStyleBackColor = true;
            fileFormatPanel.Controls.Add(label2);
            fileFormatPanel.Controls.Add(pdfFileFormatRadio);
            fileFormatPanel.Controls.Add(jpgFileFormatRadio);
            componentResource.ApplyResources(fileFormatPanel, "fileFormatPanel");
            fileFormatPanel.Name = "fileFormatPanel";
            messageTextBox.AddBrace = false;
            componentResource.ApplyResources(messageTextBox, "messageTextBox");
            messageTextBox.DetectUrls = false;
            messageTextBox.Name = "messageTextBox";
            messageTextBox.NonAltEnter = false;
            messageTextBox.NotLink = false;
            messageTextBox.StringFormat = "";
            componentResource.ApplyResources(subjectTextBox, "subjectTextBox");
            subjectTextBox.Name = "subjectTextBox";
            componentResource.ApplyResources(addressTextBox, "addressTextBox");
            addressTextBox.Name = "addressTextBox";
            componentResource.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(fileFormatPanel);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(messageLabel);
            Controls.Add(messageTextBox);
            Controls.Add(subjectTextBox);
            Controls.Add(addressTextBox);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CaptureMailSettingDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            fileFormatPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
