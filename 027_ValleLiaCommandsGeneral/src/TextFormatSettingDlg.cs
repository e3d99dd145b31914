/*
 * Edits one named text format: font family, bold and italic, size, a percentage magnification,
 * character and line spacing, and horizontal and vertical margins. The constructor builds the
 * controls, fills the ratio and size lists from shared value lists and keeps the settings
 * collection it is given. On Load, the public Setting field picks the mode: if it is null, a new
 * setting is created from the collection (Add); otherwise the supplied one is edited (Edit). Its
 * values are then copied into the controls through the wrapper properties. On OK the name is
 * checked, the values are copied back into Setting and the setting is handed to the collection.
 */
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public class TextFormatSettingDlg : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Chosen in the Load handler: Add when no Setting was supplied, Edit otherwise. The OK
        /// handler uses it to decide whether a name clash needs confirmation.
        /// </summary>
        public enum Modes
        {
            Edit,
            Add
        }

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRatio;

        private ValleLia.Forms.Controls.FontComboBox comboBoxFont;

        private Button buttonOK;

        private Button buttonCancel;

        private Label label3;

        private Label label4;

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalMargin;

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineCharVacancy;

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLineVacancy;

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHorizontalMargin;

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSize;

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxName;

        private ValleLia.Forms.Controls.FlatButton toolStripButtonItalic;

        private ValleLia.Forms.Controls.FlatButton toolStripButtonBold;

        private GroupBox groupBox1;

        private GroupBox groupBox2;

        private Label label1;

        private Container components;

        /// <summary>
        /// Callers may set this before the form loads to edit an existing entry. If it is still
        /// null at Load, a new setting is created, so later code can read it without a null check.
        /// </summary>
        public ValleLia.Tools.TextFormatSetting Setting;

        private TextFormatSettingDlg.Modes mode;

        /// <summary>
        /// The collection passed to the constructor; it creates new settings, answers name lookups
        /// and receives the saved setting.
        /// </summary>
        private ValleLia.Tools.TextFormatSettings textFormatSettings;

        public TextFormatSettingDlg.Modes Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
            }
        }

        /// <summary>
        /// Passed through unchanged, unlike Magnification, which is scaled between factor and
        /// percent.
        /// </summary>
        public double TextSize
        {
            get
            {
                double valueDouble = this.comboBoxWithHeadlineSize.ValueDouble;
                // Each accessor ends with GC.KeepAlive(this), which keeps the form reachable until
                // the control access above has finished.
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.comboBoxWithHeadlineSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        private void DisposeComponents()
        {
            IContainer icontainer = this.components;
            if (icontainer != null)
            {
                icontainer.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When disposing, the component container is released first; base disposal sits in finally
        /// so it still runs if that throws. On the finalizer path only the base is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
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

        /// <summary>
        /// The OK button gets a click handler, while Cancel relies on DialogResult.Cancel and on
        /// being the form's CancelButton, so Escape cancels too. The ratio and four spacing and
        /// margin fields are typed Double; the size combo gets no ValueType here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.General.TextFormatSettingDlg));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxWithHeadlineRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxFont = new ValleLia.Forms.Controls.FontComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxWithHeadlineVerticalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineCharVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineLineVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineHorizontalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxWithHeadlineSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.toolStripButtonItalic = new ValleLia.Forms.Controls.FlatButton();
            this.toolStripButtonBold = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            componentResourceManager.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            componentResourceManager.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources(this.comboBoxWithHeadlineRatio, "comboBoxWithHeadlineRatio");
            this.comboBoxWithHeadlineRatio.Name = "comboBoxWithHeadlineRatio";
            this.comboBoxWithHeadlineRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources(this.comboBoxFont, "comboBoxFont");
            this.comboBoxFont.Name = "comboBoxFont";
            componentResourceManager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            componentResourceManager.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            componentResourceManager.ApplyResources(this.textBoxWithHeadlineVerticalMargin, "textBoxWithHeadlineVerticalMargin");
            this.textBoxWithHeadlineVerticalMargin.Name = "textBoxWithHeadlineVerticalMargin";
            this.textBoxWithHeadlineVerticalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources(this.textBoxWithHeadlineCharVacancy, "textBoxWithHeadlineCharVacancy");
            this.textBoxWithHeadlineCharVacancy.Name = "textBoxWithHeadlineCharVacancy";
            this.textBoxWithHeadlineCharVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources(this.textBoxWithHeadlineLineVacancy, "textBoxWithHeadlineLineVacancy");
            this.textBoxWithHeadlineLineVacancy.Name = "textBoxWithHeadlineLineVacancy";
            this.textBoxWithHeadlineLineVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources(this.textBoxWithHeadlineHorizontalMargin, "textBoxWithHeadlineHorizontalMargin");
            this.textBoxWithHeadlineHorizontalMargin.Name = "textBoxWithHeadlineHorizontalMargin";
            this.textBoxWithHeadlineHorizontalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
            this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
            componentResourceManager.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            componentResourceManager.ApplyResources(this.toolStripButtonItalic, "toolStripButtonItalic");
            this.toolStripButtonItalic.ButtonImageKey = "TextItalic";
            this.toolStripButtonItalic.Name = "toolStripButtonItalic";
            this.toolStripButtonItalic.ShowImage = true;
            this.toolStripButtonItalic.ShowText = false;
            this.toolStripButtonItalic.Click += new System.EventHandler(this.toolStripButtonItalic_Click);
            componentResourceManager.ApplyResources(this.toolStripButtonBold, "toolStripButtonBold");
            this.toolStripButtonBold.ButtonImageKey = "TextBold";
            this.toolStripButtonBold.Name = "toolStripButtonBold";
            this.toolStripButtonBold.ShowImage = true;
            this.toolStripButtonBold.ShowText = false;
            this.toolStripButtonBold.Click += new System.EventHandler(this.toolStripButtonBold_Click);
            componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxFont);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineRatio);
            this.groupBox1.Controls.Add(this.toolStripButtonItalic);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineSize);
            this.groupBox1.Controls.Add(this.toolStripButtonBold);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            componentResourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            componentResourceManager.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineHorizontalMargin);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineLineVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineCharVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineVerticalMargin);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextFormatSettingDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.TextFormatSettingDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        public string FormatName
        {
            get
            {
                string text = this.textBoxName.Text;
                GC.KeepAlive(this);
                return text;
            }
            set
            {
                this.textBoxName.Text = value;
                GC.KeepAlive(this);
            }
        }

        public string FamilyName
        {
            get
            {
                string familyName = this.comboBoxFont.FamilyName;
                GC.KeepAlive(this);
                return familyName;
            }
            set
            {
                this.comboBoxFont.FamilyName = value;
                GC.KeepAlive(this);
            }
        }

        public bool Bold
        {
            get
            {
                bool isChecked = this.toolStripButtonBold.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                this.toolStripButtonBold.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public bool Italic
        {
            get
            {
                bool isChecked = this.toolStripButtonItalic.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                this.toolStripButtonItalic.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The control shows a percentage, and the property exposes a factor: 1.2 is displayed as
        /// 120, and 120 in the box reads back as 1.2.
        /// </summary>
        public double Magnification
        {
            get
            {
                double valueDouble = this.comboBoxWithHeadlineRatio.ValueDouble * 0.01;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.comboBoxWithHeadlineRatio.ValueDouble = value * 100;
                GC.KeepAlive(this);
            }
        }

        public double Space
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineCharVacancy.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineCharVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double LineSpace
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineLineVacancy.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineLineVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double LeftRightMargin
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineHorizontalMargin.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineHorizontalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double TopBottomMargin
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineVerticalMargin.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineVerticalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// If any step throws, initialized stays false and the finally block disposes the
        /// half-built form before the exception propagates. A missing value list is skipped. The
        /// size list is cleared before filling, so it holds only the list's values, whereas the
        /// ratio items are appended without clearing.
        /// </summary>
        public TextFormatSettingDlg(ref ValleLia.Tools.TextFormatSettings textFormatSettings)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                ValueList valueList = ValleLia.Application.ValueLists["Percent"];
                if (valueList != null)
                {
                    this.comboBoxWithHeadlineRatio.Items.AddRange(valueList.GetValueArray());
                }
                ValueList valueList1 = ValleLia.Application.ValueLists["TextSizePaper"];
                if (valueList1 != null)
                {
                    this.comboBoxWithHeadlineSize.Items.Clear();
                    this.comboBoxWithHeadlineSize.Items.AddRange(valueList1.GetValueArray());
                }
                this.textFormatSettings = textFormatSettings;
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Enter moves through line spacing, character spacing, vertical margin and horizontal
        /// margin, all in group 0, then lands on the OK button.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxWithHeadlineLineVacancy, 0);
            list.Add(this.textBoxWithHeadlineCharVacancy, 0);
            list.Add(this.textBoxWithHeadlineVerticalMargin, 0);
            list.Add(this.textBoxWithHeadlineHorizontalMargin, 0);
            list.SetEndFocusControl(this.buttonOK);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Setting must be assigned, if at all, before the form loads, because the mode is fixed
        /// here and not re-evaluated on OK.
        /// </summary>
        private void TextFormatSettingDlg_Load(object sender, EventArgs e)
        {
            if (this.Setting == null)
            {
                this.Setting = this.textFormatSettings.CreateSetting(null);
                this.Mode = TextFormatSettingDlg.Modes.Add;
            }
            else
            {
                this.Mode = TextFormatSettingDlg.Modes.Edit;
            }
            this.FormatName = this.Setting.FormatName;
            this.FamilyName = this.Setting.FamilyName;
            this.Bold = this.Setting.Bold;
            this.Italic = this.Setting.Italic;
            this.TextSize = this.Setting.TextSize;
            // Goes through the property setter, so a stored factor such as 0.8 appears as 80 in
            // the combo.
            this.Magnification = this.Setting.Magnification;
            this.Space = this.Setting.Space;
            this.LineSpace = this.Setting.LineSpace;
            this.LeftRightMargin = this.Setting.LeftRightMargin;
            this.TopBottomMargin = this.Setting.TopBottomMargin;
        }

        private void toolStripButtonBold_Click(object sender, EventArgs e)
        {
            // Computes the inverse of Checked and assigns it back, so each click flips the state:
            // checked becomes unchecked and the reverse.
            byte bold = (byte)(!this.toolStripButtonBold.Checked ? 1 : 0);
            this.toolStripButtonBold.Checked = bold != 0;
            GC.KeepAlive(this);
        }

        private void toolStripButtonItalic_Click(object sender, EventArgs e)
        {
            byte italic = (byte)(!this.toolStripButtonItalic.Checked ? 1 : 0);
            this.toolStripButtonItalic.Checked = italic != 0;
            GC.KeepAlive(this);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An empty name shows an error and returns without setting DialogResult, so the dialog
            // stays open for correction.
            if (string.IsNullOrEmpty(this.FormatName))
            {
                ValleLia.Application.MessageBox.ShowError("名前が入力されていません。", "書式の編集");
                GC.KeepAlive(this);
                return;
            }
            // The overwrite question is asked only when the name already exists and the entry is
            // either new or renamed. Editing "A" while keeping "A" skips it; renaming "A" to an
            // existing "B" asks. Any answer but Yes returns and leaves the dialog open.
            if (this.textFormatSettings.ContainsName(this.FormatName))
            {
                if (this.Mode == TextFormatSettingDlg.Modes.Add || this.FormatName != this.Setting.FormatName)
                {
                    if (DialogResult.Yes != ValleLia.Application.MessageBox.ShowInformationYesNo("同じ名前がすでに存在します。上書きしますか?", "書式の編集"))
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            // Values are copied back only here, so closing through Cancel leaves the fields of
            // Setting as Load found them.
            this.Setting.FormatName = this.FormatName;
            this.Setting.FamilyName = this.FamilyName;
            this.Setting.Bold = this.Bold;
            this.Setting.Italic = this.Italic;
            // Scaling is forced to true on every save; Load never reads it into the form.
            this.Setting.Scaling = true;
            this.Setting.TextSize = this.TextSize;
            this.Setting.Magnification = this.Magnification;
            this.Setting.Space = this.Space;
            this.Setting.LineSpace = this.LineSpace;
            this.Setting.LeftRightMargin = this.LeftRightMargin;
            this.Setting.TopBottomMargin = this.TopBottomMargin;
            // The edited or newly created setting is handed to the collection before the result is
            // set, so the caller sees it stored once the dialog returns OK.
            this.textFormatSettings.SetSetting(this.Setting);
            // Setting the result to OK closes a form shown with ShowDialog and tells the caller to
            // read Setting.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
