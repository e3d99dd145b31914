/*
 * Prompts for a single name in a modal dialog and returns it through a ref parameter. Each static
 * Show overload builds a dialog and fills in the title, caption, default text, taken names and
 * optional limits. It then shows the dialog through ModalDialog.Show and copies the box's Value
 * out only on OK. Validation runs when the form closes with OK: OnFormClosing rejects an empty
 * value, a taken name or a forbidden character, and cancels the close so the user can correct it.
 * The CalcBounds methods let a caller place the dialog as a drop-down below a cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public class NameInputDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private Forms.Controls.ValueBox textBoxWithHeadline;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Names the entered value must not match; StringCollection.Contains compares exactly and
        /// case-sensitively.
        /// </summary>
        private StringCollection usingNames;
        private bool emptyEnabledFlag;
        /// <summary>
        /// When true, an empty or null value is accepted on OK. Only the Show overload taking
        /// isEmptyPermit sets it, so every other overload rejects an empty name.
        /// </summary>
        private bool emptyPermitFlag;
        /// <summary>
        /// Characters the value may not contain; null skips that check. Only the first Show
        /// overload assigns it.
        /// </summary>
        private char[] ngChars;

        #region public member

        /// <summary>
        /// InitializeComponent runs first so the controls exist before the default font is applied,
        /// and the borderless style it sets is then replaced with a fixed dialog border.
        /// </summary>
        public NameInputDialog()
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            FormBorderStyle = FormBorderStyle.FixedDialog;

            // The string[] overloads add into this empty collection. The StringCollection
            // overloads replace it with the caller's own collection, not a copy, and a null there
            // skips the duplicate check when OK is pressed.
            usingNames = new StringCollection();
        }

        /// <summary>
        /// Applies the rectangle that ControlPaint.GetDropDownBounds computes from the cell
        /// rectangle and the requested size. The Show overload that calls CalcBounds sets
        /// StartPosition to Manual first, so showing the form does not replace this location.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, Size size)
        {
            Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, size);
            this.Bounds = bounds;
        }

        /// <summary>
        /// Widens the current size to at least the cell's width, keeping the height. A 300-pixel
        /// form under a 420-pixel cell becomes 420 wide; under a 200-pixel cell it stays 300.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            Size s = this.Size;
            if (s.Width < cellBounds.Width)
            {
                s.Width = cellBounds.Width;
            }
            Rectangle bounds = ControlPaint.GetDropDownBounds(cellBounds, s);
            this.Bounds = bounds;
        }

        /// <summary>
        /// The base runs first, so FormClosing subscribers act before validation. Only an OK close
        /// is checked, and only the first failing check is reported: empty (unless permitted), then
        /// taken, then a forbidden character. Setting e.Cancel keeps the dialog open with focus
        /// back in the box. A Cancel or Escape close skips every check.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (DialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(textBoxWithHeadline.Value) == true && emptyPermitFlag == false)
                {
                    Forms.Controls.ValueBox valueBox = this.textBoxWithHeadline;
                    // The message embeds the box's Title, so the caption given to Show names the
                    // field, and the form's Text captions the message box.
                    ValleLia.Application.MessageBox.ShowError(string.Format("{0}を入力してください。", valueBox.Title), Text);
                    e.Cancel = true;
                    textBoxWithHeadline.Focus();
                }
                else if (usingNames != null && usingNames.Contains(textBoxWithHeadline.Value) == true)
                {
                    Forms.Controls.ValueBox valueBox = this.textBoxWithHeadline;
                    ValleLia.Application.MessageBox.ShowError(string.Format("入力された{0}は既に存在します。", valueBox.Title), Text);
                    e.Cancel = true;
                    textBoxWithHeadline.Focus();

                }
                else if (this.ngChars != null)
                {
                    // IndexOfAny finds the first offending position, which the message quotes:
                    // with ngChars holding '/' and a value of "a/b", ngIndex is 1 and '/' is
                    // shown.
                    int ngIndex = this.textBoxWithHeadline.Value.IndexOfAny(this.ngChars);
                    if (ngIndex >= 0)
                    {
                        Forms.Controls.ValueBox tw = this.textBoxWithHeadline;
                        Forms.Controls.ValueBox valueBox = this.textBoxWithHeadline;
                        ValleLia.Application.MessageBox.ShowError(string.Format("{0}に'{1}'は使用できません。", valueBox.Title, tw.Value[ngIndex]), Text);
                        e.Cancel = true;
                        textBoxWithHeadline.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the array into the constructor's collection, so later changes to the caller's
        /// array do not affect the check; a null array leaves the collection empty.
        /// </summary>
        public static DialogResult Show(string title, string caption, string defaultResponse, string[] usingNames, ref string name, char[] ngChars)
        {
            NameInputDialog dlg = new NameInputDialog();
            if (null != usingNames)
            {
                dlg.usingNames.AddRange(usingNames);
            }
            // An empty or null title falls back to the product name. An empty caption or default
            // keeps the value loaded from resources.
            if (string.IsNullOrEmpty(title) == false)
            {
                dlg.Text = title;
            }
            else
            {
                dlg.Text = ValleLia.Application.Info.ProductName;
            }
            if (string.IsNullOrEmpty(caption) == false)
            {
                dlg.textBoxWithHeadline.Title = caption;
            }
            if (string.IsNullOrEmpty(defaultResponse) == false)
            {
                dlg.textBoxWithHeadline.Value = defaultResponse;
            }
            dlg.ngChars = ngChars;
            // Any result other than OK clears name to an empty string and is reported as Cancel.
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                name = dlg.textBoxWithHeadline.Value;
                return (DialogResult.OK);
            }
            name = "";
            return (DialogResult.Cancel);
        }

        /// <summary>
        /// Stores the caller's collection itself, so null disables the duplicate check.
        /// isEmptyPermit lets OK accept an empty name, and isEmptyEnabled is stored in
        /// emptyEnabledFlag.
        /// </summary>
        public static DialogResult Show(string title, string caption, string defaultResponse, StringCollection usingNames, ref string name, bool isEmptyEnabled, bool isEmptyPermit)
        {
            NameInputDialog dlg = new NameInputDialog();
            dlg.usingNames = usingNames;
            if (string.IsNullOrEmpty(title) == false)
            {
                dlg.Text = title;
            }
            else
            {
                dlg.Text = ValleLia.Application.Info.ProductName;
            }
            if (string.IsNullOrEmpty(caption) == false)
            {
                dlg.textBoxWithHeadline.Title = caption;
            }
            if (string.IsNullOrEmpty(defaultResponse) == false)
            {
                dlg.textBoxWithHeadline.Value = defaultResponse;
            }
            dlg.emptyEnabledFlag = isEmptyEnabled;
            dlg.emptyPermitFlag = isEmptyPermit;
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                name = dlg.textBoxWithHeadline.Value;
                return (DialogResult.OK);
            }
            name = "";
            return (DialogResult.Cancel);
        }

        /// <summary>
        /// Like the previous overload but without isEmptyPermit, so an empty name is still
        /// rejected.
        /// </summary>
        public static DialogResult Show(string title, string caption, string defaultResponse, StringCollection usingNames, ref string name, bool isEmptyEnabled)
        {
            NameInputDialog dlg = new NameInputDialog();
            dlg.usingNames = usingNames;
            if (string.IsNullOrEmpty(title) == false)
            {
                dlg.Text = title;
            }
            else
            {
                dlg.Text = ValleLia.Application.Info.ProductName;
            }
            if (string.IsNullOrEmpty(caption) == false)
            {
                dlg.textBoxWithHeadline.Title = caption;
            }
            if (string.IsNullOrEmpty(defaultResponse) == false)
            {
                dlg.textBoxWithHeadline.Value = defaultResponse;
            }
            dlg.emptyEnabledFlag = isEmptyEnabled;
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                name = dlg.textBoxWithHeadline.Value;
                return (DialogResult.OK);
            }
            name = "";
            return (DialogResult.Cancel);
        }

        /// <summary>
        /// Uses the caller's collection directly with neither flag set, so an empty name is
        /// rejected and no characters are forbidden.
        /// </summary>
        public static DialogResult Show(string title, string caption, string defaultResponse, StringCollection usingNames, ref string name)
        {
            NameInputDialog dlg = new NameInputDialog();
            dlg.usingNames = usingNames;
            if (string.IsNullOrEmpty(title) == false)
            {
                dlg.Text = title;
            }
            else
            {
                dlg.Text = ValleLia.Application.Info.ProductName;
            }
            if (string.IsNullOrEmpty(caption) == false)
            {
                dlg.textBoxWithHeadline.Title = caption;
            }
            if (string.IsNullOrEmpty(defaultResponse) == false)
            {
                dlg.textBoxWithHeadline.Value = defaultResponse;
            }
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                name = dlg.textBoxWithHeadline.Value;
                return (DialogResult.OK);
            }
            name = "";
            return (DialogResult.Cancel);
        }

        /// <summary>
        /// StartPosition is set to Manual before CalcBounds so the computed position is kept when
        /// the form is shown. The form keeps its height and is at least as wide as bounds.
        /// </summary>
        public static DialogResult Show(string title, string caption, string defaultResponse, string[] usingNames, Rectangle bounds, ref string name)
        {
            NameInputDialog dlg = new NameInputDialog();
            dlg.StartPosition = FormStartPosition.Manual;
            dlg.CalcBounds(bounds);
            if (null != usingNames)
            {
                dlg.usingNames.AddRange(usingNames);
            }
            if (string.IsNullOrEmpty(title) == false)
            {
                dlg.Text = title;
            }
            else
            {
                dlg.Text = ValleLia.Application.Info.ProductName;
            }
            if (string.IsNullOrEmpty(caption) == false)
            {
                dlg.textBoxWithHeadline.Title = caption;
            }
            if (string.IsNullOrEmpty(defaultResponse) == false)
            {
                dlg.textBoxWithHeadline.Value = defaultResponse;
            }
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                name = dlg.textBoxWithHeadline.Value;
                return (DialogResult.OK);
            }
            name = "";
            return (DialogResult.Cancel);
        }

        public static DialogResult Show(string title, string caption, string defaultResponse, string[] usingNames, ref string name)
        {
            NameInputDialog dlg = new NameInputDialog();
            if (null != usingNames)
            {
                dlg.usingNames.AddRange(usingNames);
            }
            if (string.IsNullOrEmpty(title) == false)
            {
                dlg.Text = title;
            }
            else
            {
                dlg.Text = ValleLia.Application.Info.ProductName;
            }
            if (string.IsNullOrEmpty(caption) == false)
            {
                dlg.textBoxWithHeadline.Title = caption;
            }
            if (string.IsNullOrEmpty(defaultResponse) == false)
            {
                dlg.textBoxWithHeadline.Value = defaultResponse;
            }
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                name = dlg.textBoxWithHeadline.Value;
                return (DialogResult.OK);
            }
            name = "";
            return (DialogResult.Cancel);
        }

        #endregion

        #region private member

        /// <summary>
        /// Fits the caption column to the caption. The Title is measured with a wrap width of 200
        /// scaled by ToDevice, which caps long captions, and ToDevice(10) of padding is added. If
        /// ToDevice returns its input, a caption that measures 84.6 pixels gives a TitleWidth of
        /// 94.
        /// </summary>
        private void NameInputDialog_Load(object sender, EventArgs e)
        {
            Graphics g = textBoxWithHeadline.CreateGraphics();
            int tblDescriptWidth = ValleLia.Application.DpiHelper.ToDevice(200);
            SizeF cs = g.MeasureString(this.textBoxWithHeadline.Title, this.textBoxWithHeadline.Font, tblDescriptWidth);
            int captionWidth = (int)cs.Width;
            int tw = ValleLia.Application.DpiHelper.ToDevice(10) + captionWidth;
            textBoxWithHeadline.TitleWidth = tw;

            if (g != null)
                g.Dispose();
        }

        /// <summary>
        /// Enables OK only while the box holds a non-empty value.
        /// </summary>
        private void TextBoxWithHeadline_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.textBoxWithHeadline.Value) == false)
            {
                okButton.Enabled = true;
            }
            else
            {
                okButton.Enabled = false;
            }

        }

        /// <summary>
        /// The container is disposed inside try so that base.Dispose still runs in finally if it
        /// throws.
        /// </summary>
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

        /// <summary>
        /// Texts, positions and sizes come from the form's resources. Each button's DialogResult
        /// closes the modal form with that result, and CancelButton maps Escape to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NameInputDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.textBoxWithHeadline = new Forms.Controls.ValueBox();
            this.SuspendLayout();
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
            // textBoxWithHeadline
            // 
            resources.ApplyResources(this.textBoxWithHeadline, "textBoxWithHeadline");
            this.textBoxWithHeadline.Name = "textBoxWithHeadline";
            // 
            // NameInputDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.textBoxWithHeadline);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NameInputDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.NameInputDialog_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
