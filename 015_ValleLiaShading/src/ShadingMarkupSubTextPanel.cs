/*
 * Builds and runs the options page for markup texts: a fixed column of labelled controls whose
 * values are read as the style of new items or sent out as parameter changes. Two flags steer it:
 * editMode decides whether control changes are raised through ParameterChanged, and loading mutes
 * them while code fills the controls. StartDrawingMode loads the remembered defaults and
 * EndDrawingMode stores them back, while StartEditMode fills the controls from the selected items
 * and EndEditMode ends reporting. Derived pages add rows below NextTop through AddCombo and
 * AddNumeric and extend loading and saving through the virtual hooks.
 */
namespace ValleLia.Shading {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using Application = ValleLia.Application;
    using Label = System.Windows.Forms.Label;
    using CheckBox = System.Windows.Forms.CheckBox;
    using ComboBox = System.Windows.Forms.ComboBox;
    using Point = System.Drawing.Point;

    /// <summary>
    /// The tool page of markup texts: the text, its font, size, ratio, style, position, frame,
    /// colours, and the route info reading that picks the text from the model. In drawing mode it
    /// holds the defaults of new texts (under "ShadingMarkup.Text*" keys); in edit mode a change
    /// is reported through ParameterChanged for the selected texts.
    /// </summary>
    public partial class ShadingMarkupSubTextPanel : UserControl, IMarkupSubPanel {
        /// <summary>Change reports are raised only while this is true.</summary>
        private bool editMode = false;

        /// <summary>Controls are being filled; their change handlers report nothing.</summary>
        private bool loading = false;

        protected RGBColorButton penColorButton;
        protected RGBColorButton penBackColorButton;
        protected TextBox textBox;
        protected ComboBox fontNameComboBox;
        protected NumericUpDown sizeNumeric;
        protected NumericUpDown ratioNumeric;
        protected CheckBox boldCheckBox;
        protected CheckBox italicCheckBox;
        protected CheckBox fillCheckBox;
        protected ComboBox alignmentComboBox;
        protected ComboBox decorationComboBox;
        protected CheckBox routeInfoCheckBox;
        protected Button routeInfoSettingButton;

        /// <summary>The key prefix of the remembered defaults.</summary>
        protected virtual string KeyPrefix { get { return "ShadingMarkup.Text"; } }

        /// <summary>Where the next control of a derived page goes.</summary>
        protected int NextTop;

        public ShadingMarkupSubTextPanel() {
            // Layout runs top-down with y as the cursor. Full-width controls and row labels start
            // at x 4, the value control of a labelled row sits at x 100, and each standard row
            // adds 26 pixels.
            int y = 4;
            this.textBox = new TextBox { Location = new Point(4, y), Size = new Size(220, 48), Multiline = true, ScrollBars = ScrollBars.Vertical };
            // Every keystroke reports the whole text, not only the typed character.
            this.textBox.TextChanged += (s, e) => this.Report("Text", this.textBox.Text);
            // The 54 covers the 48-pixel text box plus a gap before the next row.
            y += 54;
            this.routeInfoCheckBox = new CheckBox { Text = "経路情報の読み取り", Location = new Point(4, y), AutoSize = true };
            // Only loading mutes this event, not editMode, so setting RouteInfoChecked from code
            // outside a Start call raises it too.
            this.routeInfoCheckBox.CheckedChanged += (s, e) => { if (!this.loading) this.raise_RouteInfoCheckedChange(this, EventArgs.Empty); };
            this.routeInfoSettingButton = new Button { Text = "設定...", Location = new Point(160, y - 2), Width = 64 };
            // The click is never muted by loading or editMode; what the setting does is left to
            // the subscriber.
            this.routeInfoSettingButton.Click += (s, e) => this.raise_RouteInfoSettingButtonClick(this, EventArgs.Empty);
            y += 26;
            this.fontNameComboBox = this.AddCombo("フォント", ref y);
            // The list holds every installed family name, and the FontName setter can select a
            // name only if it appears here.
            foreach (FontFamily family in FontFamily.Families) {
                this.fontNameComboBox.Items.Add(family.Name);
            }
            this.fontNameComboBox.SelectedIndexChanged += (s, e) => this.Report("FontName", this.fontNameComboBox.Text);
            this.sizeNumeric = this.AddNumeric("文字高さ", 0.1m, 100m, 1, ref y);
            this.sizeNumeric.ValueChanged += (s, e) => this.Report("Size", this.sizeNumeric.Value.ToString());
            // Zero decimal places makes the ratio a whole percent stepped by 1.
            this.ratioNumeric = this.AddNumeric("幅の比率(%)", 1m, 1000m, 0, ref y);
            this.ratioNumeric.ValueChanged += (s, e) => this.Report("Ratio", this.ratioNumeric.Value.ToString());
            this.boldCheckBox = new CheckBox { Text = "太字", Location = new Point(4, y), AutoSize = true };
            this.boldCheckBox.CheckedChanged += (s, e) => this.Report("Bold", this.boldCheckBox.Checked.ToString());
            this.italicCheckBox = new CheckBox { Text = "斜体", Location = new Point(80, y), AutoSize = true };
            this.italicCheckBox.CheckedChanged += (s, e) => this.Report("Italic", this.italicCheckBox.Checked.ToString());
            this.fillCheckBox = new CheckBox { Text = "塗りつぶし", Location = new Point(150, y), AutoSize = true };
            this.fillCheckBox.CheckedChanged += (s, e) => this.Report("Fill", this.fillCheckBox.Checked.ToString());
            y += 26;
            this.alignmentComboBox = this.AddCombo("配置", ref y);
            // The 3 x 3 grid of MarkupTextItem.Alignment: rows bottom, middle, top.
            this.alignmentComboBox.Items.AddRange(new object[] { "左下", "中下", "右下", "左中", "中央", "右中", "左上", "中上", "右上" });
            // Lists report their selected index as text, while the font list reports the family
            // name instead.
            this.alignmentComboBox.SelectedIndexChanged += (s, e) => this.Report("Alignment", this.alignmentComboBox.SelectedIndex.ToString());
            this.decorationComboBox = this.AddCombo("枠", ref y);
            // The order of MarkupTextItem.DecorationIndex.
            this.decorationComboBox.Items.AddRange(new object[] { "なし", "下線", "四角", "雲形", "カプセル" });
            this.decorationComboBox.SelectedIndexChanged += (s, e) => this.Report("DecorationIndex", this.decorationComboBox.SelectedIndex.ToString());
            // Both colour buttons and their labels share one row at y. The labels sit 4 pixels
            // lower, as in AddCombo and AddNumeric.
            this.Controls.Add(new Label { Text = "色", Location = new Point(4, y + 4), AutoSize = true });
            this.penColorButton = new RGBColorButton { Location = new Point(40, y), Size = new Size(60, 22) };
            this.penColorButton.SelectedColorChanged += (s, e) => this.Report("Color", this.penColorButton.SelectedColor.ToString());
            this.Controls.Add(new Label { Text = "背景色", Location = new Point(112, y + 4), AutoSize = true });
            this.penBackColorButton = new RGBColorButton { Location = new Point(164, y), Size = new Size(60, 22) };
            this.penBackColorButton.SelectedColorChanged += (s, e) => this.Report("BackColor", this.penBackColorButton.SelectedColor.ToString());
            y += 28;
            // Derived constructors run after this one and continue laying out from this value.
            this.NextTop = y;
            // Labels and the controls made by AddCombo and AddNumeric were already added to
            // Controls there, so only the remaining controls are added here.
            this.Controls.AddRange(new Control[] {
                this.textBox, this.routeInfoCheckBox, this.routeInfoSettingButton, this.boldCheckBox, this.italicCheckBox,
                this.fillCheckBox, this.penColorButton, this.penBackColorButton });
            Application.DpiHelper.SetupDefaultFont(this);
            // The page stays hidden and fills its parent until StartDrawingMode or StartEditMode
            // shows it.
            this.Visible = false;
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Adds a label and a drop-down-only list on one row and moves y to the next row. The
        /// caller keeps the returned box and adds its items and change handler itself.
        /// </summary>
        protected ComboBox AddCombo(string text, ref int y) {
            this.Controls.Add(new Label { Text = text, Location = new Point(4, y + 4), AutoSize = true });
            ComboBox comboBox = new ComboBox { Location = new Point(100, y), Width = 124, DropDownStyle = ComboBoxStyle.DropDownList };
            this.Controls.Add(comboBox);
            y += 26;
            return comboBox;
        }

        protected NumericUpDown AddNumeric(string text, decimal minimum, decimal maximum, int decimalPlaces, ref int y) {
            this.Controls.Add(new Label { Text = text, Location = new Point(4, y + 4), AutoSize = true });
            // Boxes with decimals step by 0.5, and whole-number boxes step by 1.
            NumericUpDown numeric = new NumericUpDown { Location = new Point(100, y), Width = 124, Minimum = minimum, Maximum = maximum, DecimalPlaces = decimalPlaces, Increment = decimalPlaces > 0 ? 0.5m : 1m };
            this.Controls.Add(numeric);
            y += 26;
            return numeric;
        }

        protected static void SetNumeric(NumericUpDown numeric, double value) {
            // Clamps the value into the box's range before assigning it, because NumericUpDown
            // throws on a value outside its range. For example, 150 set into a 0.1 to 100 box
            // becomes 100, and 0 becomes 0.1.
            numeric.Value = (decimal)System.Math.Max((double)numeric.Minimum, System.Math.Min((double)numeric.Maximum, value));
        }

        protected static void SetIndex(ComboBox comboBox, int index) {
            // Any index outside the items clears the selection instead of throwing. This covers a
            // stored 9 for the nine-entry alignment list and the -1 used for a value the items do
            // not share.
            comboBox.SelectedIndex = (index >= 0 && index < comboBox.Items.Count) ? index : -1;
        }

        /// <summary>A control changed: in edit mode the selected items take the value.</summary>
        protected void Report(string name, string value) {
            // Both checks are needed. In drawing mode a value only becomes a default, and while
            // loading the controls are being set from data, so echoing those values back would
            // report changes the user never made.
            if (this.editMode && !this.loading) {
                this.raise_ParameterChanged(name, value);
            }
        }

        /// <summary>
        /// Raised with a parameter name and its new value as text. The names match those
        /// StartEditMode reads through GetParameter, such as "Size" or "DecorationIndex".
        /// </summary>
        public event MarkupItemParameterChangedEventHandler ParameterChanged;
        public event EventHandler RouteInfoCheckedChange;
        public event EventHandler RouteInfoSettingButtonClick;

        protected void raise_ParameterChanged(string value0, string value1) {
            // The delegate is copied once, so the null check and the call use the same handler
            // list.
            MarkupItemParameterChangedEventHandler handler = ParameterChanged;
            if (handler != null) {
                handler(value0, value1);
            }
        }

        protected void raise_RouteInfoCheckedChange(object sender, EventArgs e) {
            EventHandler handler = RouteInfoCheckedChange;
            if (handler != null) {
                handler(sender, e);
            }
        }

        protected void raise_RouteInfoSettingButtonClick(object sender, EventArgs e) {
            EventHandler handler = RouteInfoSettingButtonClick;
            if (handler != null) {
                handler(sender, e);
            }
        }

        /// <summary>The text; set from a picked route info as well.</summary>
        public string MarkupText {
            get { return this.textBox.Text; }
            // Null becomes an empty string, so the box text is never null.
            set { this.textBox.Text = value ?? ""; }
        }

        /// <summary>Whether a click reads the route info of the model instead of placing a text.</summary>
        public bool RouteInfoChecked {
            get { return this.routeInfoCheckBox.Checked; }
            set { this.routeInfoCheckBox.Checked = value; }
        }

        public uint PenColor {
            get { return this.penColorButton.SelectedColor; }
            set { this.penColorButton.SelectedColor = value; }
        }

        public uint PenBackColor {
            get { return this.penBackColorButton.SelectedColor; }
            set { this.penBackColorButton.SelectedColor = value; }
        }

        public string FontName {
            // With no selection, as after StartEditMode met differing fonts, the system default
            // font name is returned instead of an empty string.
            get { return string.IsNullOrEmpty(this.fontNameComboBox.Text) ? SystemFonts.DefaultFont.Name : this.fontNameComboBox.Text; }
            set {
                int index = this.fontNameComboBox.Items.IndexOf(value);
                // An unknown name falls back to the system default font. If that name is not in
                // the list either, IndexOf gives -1 and the list is left blank.
                this.fontNameComboBox.SelectedIndex = index >= 0 ? index : this.fontNameComboBox.Items.IndexOf(SystemFonts.DefaultFont.Name);
            }
        }

        public float FontSize {
            get { return (float)this.sizeNumeric.Value; }
            set { SetNumeric(this.sizeNumeric, value); }
        }

        public float Ratio {
            get { return (float)this.ratioNumeric.Value; }
            set { SetNumeric(this.ratioNumeric, value); }
        }

        public bool Bold {
            get { return this.boldCheckBox.Checked; }
            set { this.boldCheckBox.Checked = value; }
        }

        public bool Italic {
            get { return this.italicCheckBox.Checked; }
            set { this.italicCheckBox.Checked = value; }
        }

        public bool FillMode {
            get { return this.fillCheckBox.Checked; }
            set { this.fillCheckBox.Checked = value; }
        }

        public int Alignment {
            // A blank list (-1) reads as 0, the first entry.
            get { return System.Math.Max(0, this.alignmentComboBox.SelectedIndex); }
            set { SetIndex(this.alignmentComboBox, value); }
        }

        public int DecorationIndex {
            get { return System.Math.Max(0, this.decorationComboBox.SelectedIndex); }
            set { SetIndex(this.decorationComboBox, value); }
        }

        /// <summary>Gives a new text item the style of this page.</summary>
        public virtual void SetupItem(MarkupTextItem item) {
            // Values are taken from the controls as they stand. A blank list therefore reads as
            // its first entry, and a check box left indeterminate by StartEditMode reads as
            // checked.
            item.Color = this.PenColor;
            item.BackColor = this.PenBackColor;
            item.Text = this.MarkupText;
            item.FontName = this.FontName;
            item.Size = this.FontSize;
            item.Ratio = this.Ratio;
            item.Bold = this.Bold;
            item.Italic = this.Italic;
            item.Fill = this.FillMode;
            item.Alignment = this.Alignment;
            item.DecorationIndex = this.DecorationIndex;
        }

        public virtual void StartDrawingMode() {
            string key = this.KeyPrefix;
            // Setting loading mutes the change handlers while stored values are put into the
            // controls. The finally block clears it even if reading a value throws.
            this.loading = true;
            try {
                // Each getter falls back to the given default when nothing is stored under the
                // key.
                this.PenColor = Application.Parameters.GetUInt32(key + "PenColor", 0xFFFF0000);
                this.PenBackColor = Application.Parameters.GetUInt32(key + "PenBackColor", 0xFFFFFFFF);
                this.FontName = Application.Parameters.GetString(key + "FontName", SystemFonts.DefaultFont.Name);
                this.FontSize = Application.Parameters.GetSingle(key + "Size", 3.5f);
                this.Ratio = Application.Parameters.GetSingle(key + "Ratio", 100f);
                this.Bold = Application.Parameters.GetBoolean(key + "Bold", false);
                this.Italic = Application.Parameters.GetBoolean(key + "Italic", false);
                this.FillMode = Application.Parameters.GetBoolean(key + "Fill", false);
                this.Alignment = Application.Parameters.GetInt32(key + "Alignment", 0);
                this.DecorationIndex = Application.Parameters.GetInt32(key + "DecorationIndex", 0);
                // The derived page's defaults are read inside the same muted block.
                this.LoadDefaults(key);
            }
            finally {
                this.loading = false;
            }
            // These are shown again here because an earlier StartEditMode may have hidden them.
            this.routeInfoCheckBox.Visible = true;
            this.routeInfoSettingButton.Visible = true;
            this.Visible = true;
        }

        /// <summary>
        /// Stores what the controls hold now, so the next StartDrawingMode restores the same style.
        /// Blank lists are saved as 0 through their getters.
        /// </summary>
        public virtual void EndDrawingMode() {
            string key = this.KeyPrefix;
            Application.Parameters.set_UInt32(key + "PenColor", this.PenColor);
            Application.Parameters.set_UInt32(key + "PenBackColor", this.PenBackColor);
            Application.Parameters.set_String(key + "FontName", this.FontName);
            Application.Parameters.set_Single(key + "Size", this.FontSize);
            Application.Parameters.set_Single(key + "Ratio", this.Ratio);
            Application.Parameters.set_Boolean(key + "Bold", this.Bold);
            Application.Parameters.set_Boolean(key + "Italic", this.Italic);
            Application.Parameters.set_Boolean(key + "Fill", this.FillMode);
            Application.Parameters.set_Int32(key + "Alignment", this.Alignment);
            Application.Parameters.set_Int32(key + "DecorationIndex", this.DecorationIndex);
            // Derived values are written under the same key prefix.
            this.SaveDefaults(key);
            this.Visible = false;
        }

        /// <summary>Reads the defaults a derived page adds.</summary>
        protected virtual void LoadDefaults(string key) {
        }

        /// <summary>Writes the defaults a derived page adds.</summary>
        protected virtual void SaveDefaults(string key) {
        }

        /// <summary>
        /// Fills the controls from the selected items; a value they do not share leaves its control
        /// blank.
        /// </summary>
        public virtual void StartEditMode(MarkupItems markupItems) {
            // Loading stays set for the whole fill, so none of the assignments below raises
            // ParameterChanged back at the items the values came from.
            this.loading = true;
            try {
                string value = markupItems.GetParameter("Color");
                // A null value means the items do not share that colour. The button is then shown
                // empty instead of holding a colour.
                if (value == null) this.penColorButton.SelectedEmpty = true; else this.PenColor = StringConvert.ToUInt32(value);
                value = markupItems.GetParameter("BackColor");
                if (value == null) this.penBackColorButton.SelectedEmpty = true; else this.PenBackColor = StringConvert.ToUInt32(value);
                value = markupItems.GetParameter("Text");
                // Differing texts leave the text box empty.
                this.MarkupText = value ?? "";
                value = markupItems.GetParameter("FontName");
                if (value == null) this.fontNameComboBox.SelectedIndex = -1; else this.FontName = value;
                value = markupItems.GetParameter("Size");
                // The numeric boxes have no blank state, so a size or ratio the items do not share
                // keeps the box's previous value.
                if (value != null) this.FontSize = StringConvert.ToSingle(value);
                value = markupItems.GetParameter("Ratio");
                if (value != null) this.Ratio = StringConvert.ToSingle(value);
                value = markupItems.GetParameter("Bold");
                // Indeterminate marks a value the items do not share, while checked and unchecked
                // follow the shared value.
                this.boldCheckBox.CheckState = value == null ? CheckState.Indeterminate : (StringConvert.ToBoolean(value) ? CheckState.Checked : CheckState.Unchecked);
                value = markupItems.GetParameter("Italic");
                this.italicCheckBox.CheckState = value == null ? CheckState.Indeterminate : (StringConvert.ToBoolean(value) ? CheckState.Checked : CheckState.Unchecked);
                value = markupItems.GetParameter("Fill");
                this.fillCheckBox.CheckState = value == null ? CheckState.Indeterminate : (StringConvert.ToBoolean(value) ? CheckState.Checked : CheckState.Unchecked);
                value = markupItems.GetParameter("Alignment");
                SetIndex(this.alignmentComboBox, value == null ? -1 : StringConvert.ToInt32(value));
                value = markupItems.GetParameter("DecorationIndex");
                SetIndex(this.decorationComboBox, value == null ? -1 : StringConvert.ToInt32(value));
                // The derived page fills its own controls inside the same loading block.
                this.LoadParameters(markupItems);
            }
            finally {
                this.loading = false;
            }
            // Route info is read only while drawing.
            this.routeInfoCheckBox.Visible = false;
            this.routeInfoSettingButton.Visible = false;
            // editMode is set only after loading is cleared, so from here on only user changes are
            // reported. It stays on until EndEditMode turns it off.
            this.editMode = true;
            this.Visible = true;
        }

        /// <summary>Fills the controls a derived page adds from the selected items.</summary>
        protected virtual void LoadParameters(MarkupItems markupItems) {
        }

        public virtual void EndEditMode() {
            // Reporting is turned off first, so no change made from here on is sent to the items.
            this.editMode = false;
            // The route info controls are shown again for the next drawing session.
            this.routeInfoCheckBox.Visible = true;
            this.routeInfoSettingButton.Visible = true;
            this.Visible = false;
        }
    }
}
