/*
 * Collects an absolute http or https URL and exposes it as a Uri through Url. The property and the
 * OK button use the same pair of ValidateUrl methods, so OK is enabled only while the text parses
 * as an accepted URL.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public class UrlInputDialog : Form
    {
        private Forms.Controls.ValueBox urlValueBox;
        private Button cancelButton;
        private Button okButton;
        private System.ComponentModel.Container components = null;

        public UrlInputDialog()
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            FormBorderStyle = FormBorderStyle.FixedDialog;
        }

        /// <summary>
        /// Reading gives null for text that fails validation instead of throwing. Assigning a
        /// relative or non-http(s) Uri throws ArgumentException.
        /// </summary>
        public Uri Url
        {
            get
            {
                if (ValidateUrl(urlValueBox.Value) == false)
                    return (null);
                return (new Uri(urlValueBox.Value));
            }
            set
            {
                if (ValidateUrl(value) == false)
                    throw new ArgumentException();
                urlValueBox.Value = value.ToString();
            }
        }

        bool ValidateUrl(Uri url)
        {
            if (url.IsAbsoluteUri == false)
                return (false);
            if (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps)
                return (false);
            return (true);
        }

        /// <summary>
        /// TryCreate with UriKind.Absolute rejects relative text before the scheme check, so a bare
        /// path fails here and an ftp URL fails in the Uri overload.
        /// </summary>
        bool ValidateUrl(string url)
        {
            Uri uri = null;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) == false)
                return (false);
            return ValidateUrl(uri);
        }

        void UrlValueBox_ValueChanged(object sender, EventArgs e)
        {
            okButton.Enabled = ValidateUrl(urlValueBox.Value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UrlInputDialog));
            this.urlValueBox = new Forms.Controls.ValueBox();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // urlValueBox
            // 
            resources.ApplyResources(this.urlValueBox, "urlValueBox");
            this.urlValueBox.Name = "urlValueBox";
            this.urlValueBox.ValueChanged += new EventHandler(this.UrlValueBox_ValueChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // UrlInputDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.urlValueBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UrlInputDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
