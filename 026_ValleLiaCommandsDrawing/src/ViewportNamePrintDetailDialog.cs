/*
 * Shows and edits the settings for printing viewport names (print type, colour, font, bold,
 * italic, size, ratio, position, margin and decoration) and moves them to and from a
 * SettingsProvider under the "PrintSettingViewPort.EnableViewportNamePrint." keys. Each setting is
 * a nullable property backed by one control, and null means "indeterminate": a blank box, no
 * selection, or a bold or italic button showing its "Q" image. Load turns stored empty values into
 * null. Save writes only non-null values, so indeterminate fields keep what the store already
 * holds. Import always fills every field with concrete values, from the document store with
 * fallbacks to defaults.
 */
namespace ValleLia.Commands.Drawing {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Drawing.Text;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using static ValleLia.Primitives.Text;
    using ValleLia.Tools;
    using Label = System.Windows.Forms.Label;
    using RadioButton = System.Windows.Forms.RadioButton;
    using SystemColors = System.Drawing.SystemColors;
    using DecorationType = ValleLia.Primitives.Text.DecorationType;

    /// <summary>
    /// Modal dialog whose public nullable properties are the data interface: callers set them
    /// directly or through Load or Import, show the form, then read them or call Save.
    /// </summary>
    public class ViewportNamePrintDetailDialog : Form, IMoveFocusByEnterKey {
        private Button cancelButton;
        private Button okButton;
        private FlatButton importButton;
        private Panel panel1;
        private RadioButton viewportNameAndScaleRadioButton;
        private RadioButton viewportNameRadioButton;
        private ValueBox decorationValueBox;
        private ValueBox marginValueBox;
        private ValueBox positionValueBox;
        private Label label1;
        private ValueBox ratioValueBox;
        private FontComboBox fontComboBox;
        private ValueBox sizeValueBox;
        private FlatButton italicButton;
        private FlatButton boldButton;
        private ColorComboBox colorComboBox;
        /// <summary>
        /// Designer component container; ReleaseComponents disposes it when the form is disposed.
        /// </summary>
        private Container components;

        /// <summary>
        /// If any step throws, the finally block disposes the half-built form, because the
        /// initialized flag is only set after the last step succeeds.
        /// </summary>
        public ViewportNamePrintDetailDialog() {
            bool initialized = false;
            try {
                this.InitializeComponent();
                // Runs after InitializeComponent, which ends by setting FormBorderStyle to None,
                // so this later assignment decides the border.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                DpiHelper.SetupDefaultFont(this);
                this.colorComboBox.Colors = ValleLia.Application.Colors;
                // -1 is the "no colour" sentinel; Save skips negative numbers, so an untouched
                // colour is never written.
                this.ColorNo = (short)-1;
                // Both style buttons start indeterminate; the flags are held in the buttons' image
                // keys, not in separate fields.
                this.IndeterminateBold = true;
                this.IndeterminateItalic = true;
                // Size and margin share the paper text-size list as their drop-down suggestions;
                // if a list is missing from ValueLists, its boxes simply get no items.
                if (ValleLia.Application.ValueLists["TextSizePaper"] is ValueList textSizeList) {
                    ((ArrayList)this.sizeValueBox.Items).AddRange((ICollection)textSizeList.GetValueArray());
                    ((ArrayList)this.marginValueBox.Items).AddRange((ICollection)textSizeList.GetValueArray());
                }
                if (ValleLia.Application.ValueLists["Percent"] is ValueList percentList)
                    ((ArrayList)this.ratioValueBox.Items).AddRange((ICollection)percentList.GetValueArray());
                // Position and decoration add the list itself rather than GetValueArray, and their
                // getters read the selected item as a ValueListItem, whose Value must parse as the
                // matching enum name.
                if (ValleLia.Application.ValueLists["ViewportNamePositionType"] is ValueList positionList)
                    ((ArrayList)this.positionValueBox.Items).AddRange((ICollection)positionList);
                if (ValleLia.Application.ValueLists["ViewportNameDecorationType"] is ValueList decorationList)
                    ((ArrayList)this.decorationValueBox.Items).AddRange((ICollection)decorationList);
                GC.KeepAlive((object)this);
                initialized = true;
            } finally {
                // Only reached on failure: releases the handles and controls created so far.
                if (!initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Called only from Dispose(true); safe when components was never created.
        /// </summary>
        private void ReleaseComponents() {
            Container container = this.components;
            if (container != null)
                container.Dispose();
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Designer layout: most sizes and texts come from the resource manager, and the OK and
        /// Cancel buttons close the dialog through their DialogResult values.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ViewportNamePrintDetailDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.importButton = new FlatButton();
            this.panel1 = new Panel();
            this.viewportNameAndScaleRadioButton = new RadioButton();
            this.viewportNameRadioButton = new RadioButton();
            this.decorationValueBox = new ValueBox();
            this.marginValueBox = new ValueBox();
            this.positionValueBox = new ValueBox();
            this.label1 = new Label();
            this.ratioValueBox = new ValueBox();
            this.fontComboBox = new FontComboBox();
            this.sizeValueBox = new ValueBox();
            this.italicButton = new FlatButton();
            this.boldButton = new FlatButton();
            this.colorComboBox = new ColorComboBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            componentResourceManager.ApplyResources((object)this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources((object)this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources((object)this.importButton, "importButton");
            this.importButton.FlatStyle = false;
            this.importButton.Name = "importButton";
            this.importButton.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
            this.importButton.ButtonClick += new EventHandler(this.ImportButton_ButtonClick);
            componentResourceManager.ApplyResources((object)this.panel1, "panel1");
            this.panel1.Controls.Add((Control)this.viewportNameAndScaleRadioButton);
            this.panel1.Controls.Add((Control)this.viewportNameRadioButton);
            this.panel1.Name = "panel1";
            componentResourceManager.ApplyResources((object)this.viewportNameAndScaleRadioButton, "viewportNameAndScaleRadioButton");
            this.viewportNameAndScaleRadioButton.Name = "viewportNameAndScaleRadioButton";
            this.viewportNameAndScaleRadioButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources((object)this.viewportNameRadioButton, "viewportNameRadioButton");
            this.viewportNameRadioButton.Name = "viewportNameRadioButton";
            this.viewportNameRadioButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources((object)this.decorationValueBox, "decorationValueBox");
            this.decorationValueBox.Name = "decorationValueBox";
            this.decorationValueBox.Style = ValueBoxStyle.ValueList;
            this.decorationValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.marginValueBox, "marginValueBox");
            this.marginValueBox.Name = "marginValueBox";
            this.marginValueBox.Style = ValueBoxStyle.ComboBox;
            this.marginValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.positionValueBox, "positionValueBox");
            this.positionValueBox.Name = "positionValueBox";
            this.positionValueBox.Style = ValueBoxStyle.ValueList;
            this.positionValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.label1, "label1");
            this.label1.Name = "label1";
            componentResourceManager.ApplyResources((object)this.ratioValueBox, "ratioValueBox");
            this.ratioValueBox.Name = "ratioValueBox";
            this.ratioValueBox.Style = ValueBoxStyle.ComboBox;
            this.ratioValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.fontComboBox.BoxOnly = true;
            componentResourceManager.ApplyResources((object)this.fontComboBox, "fontComboBox");
            this.fontComboBox.Name = "fontComboBox";
            componentResourceManager.ApplyResources((object)this.sizeValueBox, "sizeValueBox");
            this.sizeValueBox.Name = "sizeValueBox";
            this.sizeValueBox.Style = ValueBoxStyle.ComboBox;
            this.sizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            componentResourceManager.ApplyResources((object)this.italicButton, "italicButton");
            this.italicButton.BackColor = SystemColors.Control;
            this.italicButton.ButtonImageKey = "TextItalic";
            this.italicButton.CheckOnClick = true;
            this.italicButton.FlatStyle = false;
            this.italicButton.Name = "italicButton";
            this.italicButton.ShowImage = true;
            this.italicButton.ShowText = false;
            this.italicButton.ButtonClick += new EventHandler(this.ItalicButton_ButtonClick);
            componentResourceManager.ApplyResources((object)this.boldButton, "boldButton");
            this.boldButton.BackColor = SystemColors.Control;
            this.boldButton.ButtonImageKey = "TextBold";
            this.boldButton.CheckOnClick = true;
            this.boldButton.FlatStyle = false;
            this.boldButton.Name = "boldButton";
            this.boldButton.ShowImage = true;
            this.boldButton.ShowText = false;
            this.boldButton.ButtonClick += new EventHandler(this.BoldButton_ButtonClick);
            this.colorComboBox.BoxOnly = false;
            this.colorComboBox.ByLayer = false;
            componentResourceManager.ApplyResources((object)this.colorComboBox, "colorComboBox");
            this.colorComboBox.Name = "colorComboBox";
            componentResourceManager.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl)this.cancelButton;
            this.Controls.Add((Control)this.panel1);
            this.Controls.Add((Control)this.decorationValueBox);
            this.Controls.Add((Control)this.marginValueBox);
            this.Controls.Add((Control)this.positionValueBox);
            this.Controls.Add((Control)this.label1);
            this.Controls.Add((Control)this.ratioValueBox);
            this.Controls.Add((Control)this.fontComboBox);
            this.Controls.Add((Control)this.sizeValueBox);
            this.Controls.Add((Control)this.italicButton);
            this.Controls.Add((Control)this.boldButton);
            this.Controls.Add((Control)this.colorComboBox);
            this.Controls.Add((Control)this.cancelButton);
            this.Controls.Add((Control)this.okButton);
            this.Controls.Add((Control)this.importButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof(ViewportNamePrintDetailDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Maps the two radio buttons in panel1 to a nullable enum; with neither checked the getter
        /// returns null and Save leaves the stored print type alone.
        /// </summary>
        public ViewportNamePrintType? ViewportNamePrintType {
            get {
                ViewportNamePrintType? nullable;
                if (this.viewportNameAndScaleRadioButton.Checked) {
                    GC.KeepAlive((object)this);
                    nullable = new ViewportNamePrintType?(ValleLia.Drawing.ViewportNamePrintType.ViewportNameAndScale);
                } else if (this.viewportNameRadioButton.Checked) {
                    GC.KeepAlive((object)this);
                    nullable = new ViewportNamePrintType?(ValleLia.Drawing.ViewportNamePrintType.ViewportName);
                } else {
                    GC.KeepAlive((object)this);
                    nullable = new ViewportNamePrintType?();
                }
                return nullable;
            }
            set {
                // Every non-null value other than ViewportName checks the name-and-scale button,
                // so it is the fallback for any other enum member.
                if (value.HasValue) {
                    if (value.Value == ValleLia.Drawing.ViewportNamePrintType.ViewportName) {
                        this.viewportNameAndScaleRadioButton.Checked = false;
                        this.viewportNameRadioButton.Checked = true;
                    } else {
                        this.viewportNameAndScaleRadioButton.Checked = true;
                        this.viewportNameRadioButton.Checked = false;
                    }
                } else {
                    // Null unchecks both buttons, which the getter reads back as null.
                    this.viewportNameAndScaleRadioButton.Checked = false;
                    this.viewportNameRadioButton.Checked = false;
                }
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Passes straight through to the colour combo box; -1 marks no colour chosen.
        /// </summary>
        public short ColorNo {
            get {
                short colorNo = this.colorComboBox.ColorNo;
                GC.KeepAlive((object)this);
                return colorNo;
            }
            set {
                this.colorComboBox.ColorNo = value;
                GC.KeepAlive((object)this);
            }
        }

        public string FamilyName {
            get {
                string familyName = this.fontComboBox.FamilyName;
                GC.KeepAlive((object)this);
                return familyName;
            }
            set {
                this.fontComboBox.FamilyName = value;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// When indeterminate, the getter returns null whatever the button's Checked state is, so
        /// Save skips the bold key.
        /// </summary>
        public bool? Bold {
            get {
                if (this.IndeterminateBold)
                    return new bool?();
                bool? nullable = new bool?(this.boldButton.Checked);
                GC.KeepAlive((object)this);
                return nullable;
            }
            set {
                if (value.HasValue) {
                    this.boldButton.Checked = value.Value;
                    this.IndeterminateBold = false;
                } else {
                    // The indeterminate state leaves the button checked; only the "TextBoldQ"
                    // image, set through IndeterminateBold, marks it as unknown.
                    this.boldButton.Checked = true;
                    this.IndeterminateBold = true;
                }
            }
        }

        /// <summary>
        /// Same tri-state scheme as Bold, built on the italic button and the "TextItalicQ" image
        /// key.
        /// </summary>
        public bool? Italic {
            get {
                if (this.IndeterminateItalic)
                    return new bool?();
                bool? nullable = new bool?(this.italicButton.Checked);
                GC.KeepAlive((object)this);
                return nullable;
            }
            set {
                if (value.HasValue) {
                    this.italicButton.Checked = value.Value;
                    this.IndeterminateItalic = false;
                } else {
                    // The image key is set here before IndeterminateItalic, so the setter that
                    // follows already finds it true and does not repaint; the Invalidate call
                    // below repaints instead.
                    this.italicButton.Checked = true;
                    this.italicButton.ButtonImageKey = "TextItalicQ";
                    this.IndeterminateItalic = true;
                }
                this.italicButton.Invalidate();
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Parses the box text with double.TryParse in the current culture; both empty text and
        /// non-numeric text give null.
        /// </summary>
        public double? FontSize {
            get {
                double size;
                double? nullable;
                if (!string.IsNullOrEmpty(this.sizeValueBox.Value) && double.TryParse(this.sizeValueBox.Value, out size)) {
                    GC.KeepAlive((object)this);
                    nullable = new double?(size);
                } else {
                    GC.KeepAlive((object)this);
                    nullable = new double?();
                }
                return nullable;
            }
            set {
                // Null clears the box to an empty string, which the getter turns back into null.
                if (value.HasValue)
                    this.sizeValueBox.ValueDouble = value.Value;
                else
                    this.sizeValueBox.Value = "";
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Holds the width ratio as a percentage (for example 80 for a stored magnification of
        /// 0.8); Load and Import multiply by 100 and Save divides it back.
        /// </summary>
        public double? FontRatio {
            get {
                double ratio;
                double? nullable;
                if (!string.IsNullOrEmpty(this.ratioValueBox.Value) && double.TryParse(this.ratioValueBox.Value, out ratio)) {
                    GC.KeepAlive((object)this);
                    nullable = new double?(ratio);
                } else {
                    GC.KeepAlive((object)this);
                    nullable = new double?();
                }
                return nullable;
            }
            set {
                if (value.HasValue)
                    this.ratioValueBox.ValueDouble = value.Value;
                else
                    this.ratioValueBox.Value = "";
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Maps the position list's selection to an Alignment; with nothing selected it returns
        /// null.
        /// </summary>
        public Alignment? Alignment {
            get {
                if (this.positionValueBox.SelectedItem is ValueListItem selectedItem) {
                    // StringConvert.ToEnum turns the item's Value string into the enum, so item
                    // values must match Alignment member names.
                    Alignment? alignment = new Alignment? (StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(selectedItem.Value));
                    GC.KeepAlive((object)this);
                    return alignment;
                }
                GC.KeepAlive((object)this);
                return new Alignment?();
            }
            set {
                if (value.HasValue) {
                    // Looks the item up by the enum's name; a value with no matching item clears
                    // the selection like null does.
                    int index = this.positionValueBox.IndexOfValue(value.Value.ToString());
                    if (0 <= index) {
                        this.positionValueBox.SelectedIndex = index;
                        GC.KeepAlive((object)this);
                        return;
                    }
                }
                this.positionValueBox.SelectedIndex = -1;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Margin in the same units as the text-size list that fills this box; blank or unparsable
        /// text gives null.
        /// </summary>
        public double? Margin {
            get {
                double margin;
                double? nullable;
                if (!string.IsNullOrEmpty(this.marginValueBox.Value) && double.TryParse(this.marginValueBox.Value, out margin)) {
                    GC.KeepAlive((object)this);
                    nullable = new double?(margin);
                } else {
                    GC.KeepAlive((object)this);
                    nullable = new double?();
                }
                return nullable;
            }
            set {
                if (value.HasValue)
                    this.marginValueBox.ValueDouble = value.Value;
                else
                    this.marginValueBox.Value = "";
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Same lookup scheme as Alignment, applied to the decoration list and DecorationType
        /// names.
        /// </summary>
        public DecorationType? Decoration {
            get {
                if (this.decorationValueBox.SelectedItem is ValueListItem selectedItem) {
                    DecorationType? decorationType = new DecorationType? (StringConvert.ToEnum<DecorationType>(selectedItem.Value));
                    GC.KeepAlive((object)this);
                    return decorationType;
                }
                GC.KeepAlive((object)this);
                return new DecorationType?();
            }
            set {
                if (value.HasValue) {
                    int index = this.decorationValueBox.IndexOfValue(value.Value.ToString());
                    if (0 <= index) {
                        this.decorationValueBox.SelectedIndex = index;
                        GC.KeepAlive((object)this);
                        return;
                    }
                }
                this.decorationValueBox.SelectedIndex = -1;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Bold is treated as indeterminate exactly when the button shows "TextBoldQ"; the image
        /// key is the only record of this state.
        /// </summary>
        private bool IndeterminateBold {
            get {
                bool isIndeterminate = this.boldButton.ButtonImageKey == "TextBoldQ";
                GC.KeepAlive((object)this);
                return isIndeterminate;
            }
            set {
                // Changes the image and repaints only when the state actually changes.
                if (this.IndeterminateBold != value) {
                    if (value)
                        this.boldButton.ButtonImageKey = "TextBoldQ";
                    else
                        this.boldButton.ButtonImageKey = "TextBold";
                    this.boldButton.Invalidate();
                }
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Italic counterpart of IndeterminateBold, keyed on "TextItalicQ".
        /// </summary>
        private bool IndeterminateItalic {
            get {
                bool isIndeterminate = this.italicButton.ButtonImageKey == "TextItalicQ";
                GC.KeepAlive((object)this);
                return isIndeterminate;
            }
            set {
                if (this.IndeterminateItalic != value) {
                    if (value)
                        this.italicButton.ButtonImageKey = "TextItalicQ";
                    else
                        this.italicButton.ButtonImageKey = "TextItalic";
                    this.italicButton.Invalidate();
                }
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Registers, in tab order, the controls that Enter moves focus through, all in group 0;
        /// panel1 stands for the two radio buttons.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add((Control)this.panel1, 0);
            list.Add((Control)this.colorComboBox, 0);
            list.Add((Control)this.fontComboBox, 0);
            list.Add((Control)this.sizeValueBox, 0);
            list.Add((Control)this.ratioValueBox, 0);
            list.Add((Control)this.positionValueBox, 0);
            list.Add((Control)this.marginValueBox, 0);
            list.Add((Control)this.decorationValueBox, 0);
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// For each key, a stored empty value sets the field to null or indeterminate; otherwise
        /// the value is read, using the default given in the call if the key is absent.
        /// </summary>
        public void Load(SettingsProvider databaseSettings) {
            // Default print type is ViewportNameAndScale.
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.PrintType"))
                this.ViewportNamePrintType = new ViewportNamePrintType?(databaseSettings.GetEnum<ValleLia.Drawing.ViewportNamePrintType>("PrintSettingViewPort.EnableViewportNamePrint.PrintType", ValleLia.Drawing.ViewportNamePrintType.ViewportNameAndScale));
            else
                this.ViewportNamePrintType = new ViewportNamePrintType?();
            // Default colour number is 7; an empty value leaves the -1 no-colour sentinel.
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.Color"))
                this.ColorNo = databaseSettings.GetInt16("PrintSettingViewPort.EnableViewportNamePrint.Color", (short)7);
            else
                this.ColorNo = (short)-1;
            // Gives the fallback values for the text-format keys below: the viewport-name format
            // if it loads, otherwise the application's default text format.
            TextFormatSetting textFormatSetting = this.LoadTextFormatSetting(databaseSettings);
            // The stored family name is passed through GetFontFamilyName before selection; an
            // empty value clears the combo box directly, not through FamilyName.
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FamilyName"))
                this.FamilyName = ValleLia.Forms.ControlPaint.GetFontFamilyName(databaseSettings.GetString("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FamilyName", textFormatSetting.FamilyName));
            else
                this.fontComboBox.SelectedIndex = -1;
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Bold"))
                this.Bold = new bool?(databaseSettings.GetBoolean("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Bold", textFormatSetting.Bold));
            else
                this.Bold = new bool?();
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Italic"))
                this.Italic = new bool?(databaseSettings.GetBoolean("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Italic", textFormatSetting.Italic));
            else
                this.Italic = new bool?();
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.TextSize"))
                this.FontSize = new double?(databaseSettings.GetDouble("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.TextSize", textFormatSetting.TextSize));
            else
                this.FontSize = new double?();
            // Stored as a fraction and shown as a percentage: 1.0 becomes 100 and 0.75 becomes 75.
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Magnification"))
                this.FontRatio = new double?(databaseSettings.GetDouble("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Magnification", textFormatSetting.Magnification) * 100.0);
            else
                this.FontRatio = new double?();
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.Position"))
                this.Alignment = new Alignment?(databaseSettings.GetEnum<Alignment>("PrintSettingViewPort.EnableViewportNamePrint.Position", ValleLia.Drawing.Text.Alignment.LeftBottom));
            else
                this.Alignment = new ValleLia.Drawing.Text.Alignment?();
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.Margin"))
                this.Margin = new double?(databaseSettings.GetDouble("PrintSettingViewPort.EnableViewportNamePrint.Margin", 2.0));
            else
                this.Margin = new double?();
            if (!databaseSettings.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint.Decoration"))
                this.Decoration = new ValleLia.Primitives.Text.DecorationType?(databaseSettings.GetEnum<ValleLia.Primitives.Text.DecorationType>("PrintSettingViewPort.EnableViewportNamePrint.Decoration", ValleLia.Primitives.Text.DecorationType.WhiteBackground));
            else
                this.Decoration = new ValleLia.Primitives.Text.DecorationType?();
        }

        /// <summary>
        /// Writes only fields that have a value, so null or indeterminate fields leave whatever the
        /// store already holds.
        /// </summary>
        public void Save(SettingsProvider databaseSettings) {
            if (this.ViewportNamePrintType.HasValue)
                databaseSettings.SetValue<ValleLia.Drawing.ViewportNamePrintType>("PrintSettingViewPort.EnableViewportNamePrint.PrintType", this.ViewportNamePrintType.Value);
            // Skips the -1 no-colour sentinel and any other negative number.
            if (0 <= (int)this.ColorNo)
                databaseSettings.set_Int16("PrintSettingViewPort.EnableViewportNamePrint.Color", this.ColorNo);
            if (!string.IsNullOrEmpty(this.FamilyName)) {
                // Each text-format field that is written also clears FormatName to an empty
                // string, so the stored format is described by its individual values rather than
                // by the format name.
                databaseSettings.set_String("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FormatName", "");
                databaseSettings.set_String("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FamilyName", this.FamilyName);
            }
            bool? bold = this.Bold;
            if (bold.HasValue) {
                databaseSettings.set_String("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FormatName", "");
                bold = this.Bold;
                databaseSettings.set_Boolean("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Bold", bold.Value);
            }
            bool? italic = this.Italic;
            if (italic.HasValue) {
                databaseSettings.set_String("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FormatName", "");
                italic = this.Italic;
                databaseSettings.set_Boolean("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Italic", italic.Value);
            }
            double? fontSize = this.FontSize;
            if (fontSize.HasValue) {
                databaseSettings.set_String("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FormatName", "");
                fontSize = this.FontSize;
                databaseSettings.set_Double("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.TextSize", fontSize.Value);
            }
            double? fontRatio = this.FontRatio;
            if (fontRatio.HasValue) {
                databaseSettings.set_String("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.FormatName", "");
                fontRatio = this.FontRatio;
                // Turns the percentage back into a fraction: 80 becomes 0.8, which Load turns back
                // into 80.
                double magnification = fontRatio.Value * 0.01;
                databaseSettings.set_Double("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.Magnification", magnification);
            }
            Alignment? alignment = this.Alignment;
            if (alignment.HasValue)
                databaseSettings.SetValue<ValleLia.Drawing.Text.Alignment>("PrintSettingViewPort.EnableViewportNamePrint.Position", this.Alignment.Value);
            double? margin = this.Margin;
            if (margin.HasValue)
                databaseSettings.set_Double("PrintSettingViewPort.EnableViewportNamePrint.Margin", this.Margin.Value);
            DecorationType? decoration = this.Decoration;
            if (decoration.HasValue)
                databaseSettings.SetValue<ValleLia.Primitives.Text.DecorationType>("PrintSettingViewPort.EnableViewportNamePrint.Decoration", this.Decoration.Value);
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Unlike Load, ignores empty markers and gives every field a concrete value, so no control
        /// stays indeterminate afterwards.
        /// </summary>
        public void Import(SettingsProvider databaseSettings) {
            this.ViewportNamePrintType = new ViewportNamePrintType?(databaseSettings.GetEnum<ValleLia.Drawing.ViewportNamePrintType>("PrintSettingViewPort.EnableViewportNamePrint.PrintType", ValleLia.Drawing.ViewportNamePrintType.ViewportNameAndScale));
            this.ColorNo = databaseSettings.GetInt16("PrintSettingViewPort.EnableViewportNamePrint.Color", (short)7);
            // Tries the viewport-name text format in the given store first, then falls back to the
            // default text format chosen by "Default.TextFormatSettings.Index.Text" (index 0 when
            // missing) in the application settings.
            TextFormatSetting textFormatSetting = new TextFormatSetting();
            if (!textFormatSetting.Load("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", databaseSettings))
                textFormatSetting.Load("Default.TextFormatSettings." + ValleLia.Application.Settings.GetInt32("Default.TextFormatSettings.Index.Text", 0) + ".", ValleLia.Application.Settings);
            // The bold, italic, size and ratio values come from the text format setting, not from
            // the individual TextFormat keys that Load reads.
            this.FamilyName = ValleLia.Forms.ControlPaint.GetFontFamilyName(textFormatSetting.FamilyName);
            this.Bold = new bool?(textFormatSetting.Bold);
            this.Italic = new bool?(textFormatSetting.Italic);
            this.FontSize = new double?(textFormatSetting.TextSize);
            this.FontRatio = new double?(textFormatSetting.Magnification * 100.0);
            this.Alignment = new Alignment?(databaseSettings.GetEnum<Alignment>("PrintSettingViewPort.EnableViewportNamePrint.Position", ValleLia.Drawing.Text.Alignment.LeftBottom));
            this.Margin = new double?(databaseSettings.GetDouble("PrintSettingViewPort.EnableViewportNamePrint.Margin", 2.0));
            this.Decoration = new ValleLia.Primitives.Text.DecorationType?(databaseSettings.GetEnum<ValleLia.Primitives.Text.DecorationType>("PrintSettingViewPort.EnableViewportNamePrint.Decoration", ValleLia.Primitives.Text.DecorationType.WhiteBackground));
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Same two-step lookup as in Import: the document's viewport-name format, or, if that
        /// fails to load, the application's indexed default text format.
        /// </summary>
        private TextFormatSetting LoadTextFormatSetting(SettingsProvider databaseSettings) {
            TextFormatSetting textFormatSetting = new TextFormatSetting();
            if (!textFormatSetting.Load("PrintSettingViewPort.EnableViewportNamePrint.TextFormat.", databaseSettings))
                textFormatSetting.Load("Default.TextFormatSettings." + ValleLia.Application.Settings.GetInt32("Default.TextFormatSettings.Index.Text", 0) + ".", ValleLia.Application.Settings);
            GC.KeepAlive((object)this);
            return textFormatSetting;
        }

        /// <summary>
        /// Asks for a yes or no, with the import button's text as the title; on Yes it imports from
        /// new-document settings, replacing every field in the dialog.
        /// </summary>
        private void ImportButton_ButtonClick(object sender, EventArgs e) {
            if (ValleLia.Application.MessageBox.ShowInformationYesNo("「図面の初期値」から読み込みます。", this.importButton.ButtonText) != DialogResult.Yes)
                return;
            this.Import(ValleLia.Application.LocalSettingsData.GetNewDocumentData(false).DatabaseSettings);
        }

        /// <summary>
        /// A click on an indeterminate button always settles bold on, whatever toggle CheckOnClick
        /// applied; once the state is determinate, clicks just toggle Checked.
        /// </summary>
        private void BoldButton_ButtonClick(object sender, EventArgs e) {
            // Clearing the flag first restores the plain "TextBold" image before Bold is set to
            // true.
            if (this.IndeterminateBold) {
                this.IndeterminateBold = false;
                this.Bold = new bool?(true);
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Italic counterpart: the first click out of the indeterminate state sets italic on.
        /// </summary>
        private void ItalicButton_ButtonClick(object sender, EventArgs e) {
            if (this.IndeterminateItalic) {
                this.IndeterminateItalic = false;
                this.Italic = new bool?(true);
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// On explicit disposal, releases the designer components first, and the finally block
        /// makes sure the base form is disposed even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing)
                try {
                    this.ReleaseComponents();
                } finally {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }
    }
}
