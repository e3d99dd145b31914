/*
 * Builds a tile-pattern settings panel and passes its values to the rest of the program. A
 * pattern's index in the pattern combo box selects an entry in Session.TilePatterns. SetParameter
 * then rebuilds the offset list and shows up to three numeric parameter boxes for that pattern.
 * Values are saved in Session.Parameters under keys built from "TileCreatePanel." and, for
 * per-pattern values, the pattern code. A second instance can be linked to a main panel through
 * InitContextPanel; its edits are then written into the main panel's controls instead of raising
 * PanelChanged. AcquireParameters restores the stored state and UpdateParameters writes it back,
 * so a host calls them around a command run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Session = ValleLia.Application;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Acts as the child panel of a command and takes part in Enter-key focus movement through the
    /// two interfaces it implements.
    /// </summary>
    public class TileCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline2;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineAngle;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineOffset;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxFixedPattern;
        private ValleLia.Forms.Controls.HelpIcon helpIconFixedPattern;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.PatternComboBox comboBoxFramePattern;
        private ValleLia.Forms.Controls.WidthComboBox comboBoxFrameWidth;
        private ValleLia.Forms.Controls.ColorComboBox comboBoxFrameColor;
        private System.Windows.Forms.CheckBox checkBoxFrameCreate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Code of the pattern whose parameters are shown now; it is the suffix of the per-pattern
        /// storage keys and stays null until a pattern is first loaded.
        /// </summary>
        private string code;
        /// <summary>
        /// Combo index of the pattern whose values the text boxes hold; it stays -1 until the first
        /// load, so SetParameter skips saving on that first call.
        /// </summary>
        private int beforeIndex;
        /// <summary>
        /// Set while SetParameter refills controls, so the change handlers below neither forward
        /// values nor raise PanelChanged for changes made by the code itself.
        /// </summary>
        private bool suppressEvent;
        /// <summary>
        /// Main panel this instance mirrors; while it is null the panel is the main one and raises
        /// PanelChanged itself.
        /// </summary>
        private TileCreatePanel contextRibbon;

        /// <summary>
        /// Only fills the lists here; no pattern is selected, so parameter boxes keep their design
        /// state until AcquireParameters or a user selection picks one.
        /// </summary>
        public TileCreatePanel()
        {
            InitializeComponent();
            // Font setting
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.Text = "作図方法";

            beforeIndex = -1;
            suppressEvent = false;

            // Angle setting
            string ValueListsName0 = "Angle";
            // The angle box lists the values of the "Angle" list, while the fixed-pattern box
            // lists names; FixedPattern maps the chosen name back to its value.
            this.comboBoxWithHeadlineAngle.Items.AddRange(
                Session.ValueLists[ValueListsName0].GetValueArray());

            // Fixed pattern usage
            string ValueListsName2 = "BooleanFixed";
            this.comboBoxFixedPattern.Items.AddRange(
                Session.ValueLists[ValueListsName2].GetNameArray());
            // Starts on the second entry of the "BooleanFixed" list; InitContextPanel later copies
            // the main panel's index over it.
            this.comboBoxFixedPattern.SelectedIndex = 1;

            // Set combo box
            SetComboBox();
        }

        /// <summary>
        /// Disposes the designer component container when one was created; child controls are
        /// released by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: each value box gets its size and position from the resources, and the
        /// three parameter boxes and the angle box take doubles of at most 23 characters. Every
        /// control is wired to one handler below, and all controls are added to this panel in a
        /// fixed order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(TileCreatePanel));
            this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadline3 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineOffset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxFixedPattern = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.helpIconFixedPattern = new ValleLia.Forms.Controls.HelpIcon();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFramePattern = new ValleLia.Forms.Controls.PatternComboBox();
            this.comboBoxFrameWidth = new ValleLia.Forms.Controls.WidthComboBox();
            this.comboBoxFrameColor = new ValleLia.Forms.Controls.ColorComboBox();
            this.checkBoxFrameCreate = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();

            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.MaxLength = 32766;
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);

            resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
            this.textBoxWithHeadline1.MaxLength = 23;
            this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
            this.textBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadline1.TextChanged += new System.EventHandler(this.textBoxWithHeadline1_TextChanged);

            resources.ApplyResources(this.textBoxWithHeadline2, "textBoxWithHeadline2");
            this.textBoxWithHeadline2.MaxLength = 23;
            this.textBoxWithHeadline2.Name = "textBoxWithHeadline2";
            this.textBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadline2.TextChanged += new System.EventHandler(this.textBoxWithHeadline2_TextChanged);

            resources.ApplyResources(this.textBoxWithHeadline3, "textBoxWithHeadline3");
            this.textBoxWithHeadline3.MaxLength = 23;
            this.textBoxWithHeadline3.Name = "textBoxWithHeadline3";
            this.textBoxWithHeadline3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadline3.TextChanged += new System.EventHandler(this.textBoxWithHeadline3_TextChanged);

            resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
            this.comboBoxWithHeadlineAngle.MaxLength = 23;
            this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
            this.comboBoxWithHeadlineAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineAngle.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineAngle_TextChanged);

            resources.ApplyResources(this.comboBoxWithHeadlineOffset, "comboBoxWithHeadlineOffset");
            this.comboBoxWithHeadlineOffset.MaxLength = 32766;
            this.comboBoxWithHeadlineOffset.Name = "comboBoxWithHeadlineOffset";
            this.comboBoxWithHeadlineOffset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineOffset.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineOffset_SelectedIndexChanged);

            resources.ApplyResources(this.comboBoxFixedPattern, "comboBoxFixedPattern");
            this.comboBoxFixedPattern.MaxLength = 32766;
            this.comboBoxFixedPattern.Name = "comboBoxFixedPattern";
            this.comboBoxFixedPattern.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxFixedPattern.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFixedPattern_SelectedIndexChanged);

            resources.ApplyResources(this.helpIconFixedPattern, "helpIconFixedPattern");
            this.helpIconFixedPattern.Name = "helpIconFixedPattern";
            this.helpIconFixedPattern.PageName = "FixedPatternPosition";

            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            this.comboBoxFramePattern.BoxOnly = false;
            resources.ApplyResources(this.comboBoxFramePattern, "comboBoxFramePattern");
            this.comboBoxFramePattern.Name = "comboBoxFramePattern";
            this.comboBoxFramePattern.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFramePattern_SelectedIndexChanged);

            this.comboBoxFrameWidth.BoxOnly = false;
            resources.ApplyResources(this.comboBoxFrameWidth, "comboBoxFrameWidth");
            this.comboBoxFrameWidth.Name = "comboBoxFrameWidth";
            this.comboBoxFrameWidth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFrameWidth_SelectedIndexChanged);

            this.comboBoxFrameColor.BoxOnly = false;
            resources.ApplyResources(this.comboBoxFrameColor, "comboBoxFrameColor");
            this.comboBoxFrameColor.ByPaper = true;
            this.comboBoxFrameColor.Name = "comboBoxFrameColor";
            this.comboBoxFrameColor.SelectedColorChanged += new System.EventHandler(this.ComboBoxFrameColor_SelectedColorChanged);

            resources.ApplyResources(this.checkBoxFrameCreate, "checkBoxFrameCreate");
            this.checkBoxFrameCreate.Name = "checkBoxFrameCreate";
            this.checkBoxFrameCreate.UseVisualStyleBackColor = true;
            this.checkBoxFrameCreate.CheckedChanged += new System.EventHandler(this.CheckBoxFrameCreate_CheckedChanged);

            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            this.label3.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";

            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkBoxFrameCreate);
            this.Controls.Add(this.comboBoxFramePattern);
            this.Controls.Add(this.comboBoxFrameWidth);
            this.Controls.Add(this.comboBoxFrameColor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.helpIconFixedPattern);
            this.Controls.Add(this.comboBoxFixedPattern);
            this.Controls.Add(this.comboBoxWithHeadlineOffset);
            this.Controls.Add(this.comboBoxWithHeadlineAngle);
            this.Controls.Add(this.textBoxWithHeadline3);
            this.Controls.Add(this.textBoxWithHeadline2);
            this.Controls.Add(this.textBoxWithHeadline1);
            this.Controls.Add(this.comboBoxWithHeadline1);
            this.Name = "TileCreatePanel";
            this.ResumeLayout(false);
        }

        // I/F events
        public event EventHandler PanelChanged;
        // I/F variables
        public TilePattern Pattern {
            // Maps the pattern combo's index straight to the session pattern list, which
            // SetComboBox copied in the same order.
            get {
                int n = this.comboBoxWithHeadline1.SelectedIndex;
                if (n < 0)
                    return null;
                // Guards against a list that has shrunk since the combo was filled, for example
                // index 5 against a list of 4 now returns null.
                if (n >= Session.TilePatterns.TilePatternList.Count)
                     return null;
                return Session.TilePatterns.TilePatternList[n];
            }
        }
        /// <summary>
        /// Builds the tile description from the selected pattern, its offset choice and its numeric
        /// parameters; it is null when no pattern is selected.
        /// </summary>
        public TilePatternInfo PatternInfo {
            get {
                TilePattern pattern = Pattern;
                if (pattern == null)
                    return null;

                // Takes one value per declared parameter, capped at the three boxes: a pattern
                // with 2 parameters gets boxes 1 and 2, and one with 5 still gets only 3 values.
                List<double> parameterList = new List<double>();
                if (pattern.ParameterList.Count >= 1)
                    parameterList.Add(this.textBoxWithHeadline1.ValueDouble);
                if (pattern.ParameterList.Count >= 2)
                    parameterList.Add(this.textBoxWithHeadline2.ValueDouble);
                if (pattern.ParameterList.Count >= 3)
                    parameterList.Add(this.textBoxWithHeadline3.ValueDouble);

                // The offset index is passed as shown and is -1 when the pattern has no offsets.
                return pattern.GetTileInfo(
                    this.comboBoxWithHeadlineOffset.SelectedIndex,
                    parameterList);
            }
        }
        /// <summary>
        /// Reads and writes the angle box as a double; AcquireParameters restores it through this
        /// setter.
        /// </summary>
        public double Angle {
            get {
                return this.comboBoxWithHeadlineAngle.ValueDouble;
            }
            set {
                this.comboBoxWithHeadlineAngle.ValueDouble = value;
            }
        }
        /// <summary>
        /// Looks up the displayed name in the "BooleanFixed" value list and converts the matched
        /// value to a bool.
        /// </summary>
        public bool FixedPattern {
            get {
                string ValueListsName0 = "BooleanFixed";
                return StringConvert.ToBoolean(
                    Session.ValueLists[ValueListsName0].get_ValueOfName(
                    this.comboBoxFixedPattern.Value));
            }
        }
        public bool FrameDisplay {
            get { return this.checkBoxFrameCreate.Checked; }
        }
        /// <summary>
        /// The frame getters return the numbers currently chosen in the three frame combos; they
        /// are read whether or not FrameDisplay is set.
        /// </summary>
        public short FrameColorNo {
            get { return this.comboBoxFrameColor.ColorNo; }
        }
        public short FrameWidthNo {
            get { return this.comboBoxFrameWidth.WidthNo; }
        }
        public short FramePatternNo {
            get { return this.comboBoxFramePattern.PatternNo; }
        }
        // I/F properties
        public Colors AllColors {
            // The write-only setters below give the frame combos their choice lists and the
            // entity's own color, width and pattern numbers.
            set { this.comboBoxFrameColor.Colors = value; }
        }
        public Widths AllWidths {
            set { this.comboBoxFrameWidth.Widths = value; }
        }
        public PatternsEx AllPatterns {
            set { this.comboBoxFramePattern.Patterns = value; }
        }
        public short EntityColorNo {
            set { this.comboBoxFrameColor.LayerColorNo = value; }
        }
        public short EntityWidthNo {
            set { this.comboBoxFrameWidth.LayerWidthNo = value; }
        }
        public short EntityPatternNo {
            set { this.comboBoxFramePattern.LayerPatternNo = value; }
        }

        // 組み込みパターンの名称をセットアップする
        private void SetComboBox()
        {
            // Clears first, so calling this again from InitContextPanel does not duplicate
            // entries; the combo items are the pattern objects themselves.
            this.comboBoxWithHeadline1.Items.Clear();
            for (int i = 0; i < Session.TilePatterns.TilePatternList.Count; i++)
                this.comboBoxWithHeadline1.Items.Add(
                    Session.TilePatterns.TilePatternList[i]);
        }

        /// <summary>
        /// Swaps the parameter boxes from the previous pattern to the selected one. The old
        /// pattern's values are saved under its code first, then the new pattern's stored values or
        /// defaults are loaded.
        /// </summary>
        private void SetParameter()
        {
            // 落ち着くべきテキストボックスの値を、落ち着くべきだった項目に結び付ける
            if (contextRibbon == null && beforeIndex >= 0 &&
                beforeIndex < this.comboBoxWithHeadline1.Items.Count)
            {
                // Only visible boxes belong to the previous pattern, so a pattern with one
                // parameter writes only key suffix 0, for example "TileCreatePanel.Parameter.ABC0"
                // when the code is ABC.
                if (this.textBoxWithHeadline1.Visible)
                    Session.Parameters.set_Double(
                        "TileCreatePanel.Parameter." + code + "0",
                        this.textBoxWithHeadline1.ValueDouble);
                if (this.textBoxWithHeadline2.Visible)
                    Session.Parameters.set_Double(
                        "TileCreatePanel.Parameter." + code + "1",
                        this.textBoxWithHeadline2.ValueDouble);
                if (this.textBoxWithHeadline3.Visible)
                    Session.Parameters.set_Double(
                        "TileCreatePanel.Parameter." + code + "2",
                        this.textBoxWithHeadline3.ValueDouble);
                // The offset index is stored per pattern as well, so each pattern recalls its own
                // offset choice.
                Session.Parameters.set_Int32(
                    "TileCreatePanel.Offset." + code,
                    this.comboBoxWithHeadlineOffset.SelectedIndex);
            }

            // When no pattern is selected, code and beforeIndex keep their old values and the next
            // save still targets the last loaded pattern.
            TilePattern tilePattern = Pattern;
            if (tilePattern != null)
            {
                code = tilePattern.Code;
                beforeIndex = this.comboBoxWithHeadline1.SelectedIndex;
                // Suppression is needed because the refill and value writes below change controls
                // whose handlers would otherwise forward values or raise PanelChanged.
                suppressEvent = true;

                this.comboBoxWithHeadlineOffset.Items.Clear();
                for (int i = 0; i < tilePattern.OffsetList.Count; i++)
                    this.comboBoxWithHeadlineOffset.Items.Add(
                        tilePattern.OffsetList[i].Name);
                // Hides the offset box for patterns that define no offsets.
                if (this.comboBoxWithHeadlineOffset.Items.Count == 0)
                    this.comboBoxWithHeadlineOffset.Visible = false;
                else
                    this.comboBoxWithHeadlineOffset.Visible = true;

                // Falls back to 0 when nothing is stored for this code.
                int selectedIndex = Session.Parameters.GetInt32(
                    "TileCreatePanel.Offset." + code, 0);
                // A stored index that no longer fits is replaced: stored 3 with 2 offsets selects
                // 0, and with no offsets the selection becomes -1.
                if (selectedIndex < this.comboBoxWithHeadlineOffset.Items.Count &&
                    selectedIndex >= 0)
                    this.comboBoxWithHeadlineOffset.SelectedIndex = selectedIndex;
                else if (this.comboBoxWithHeadlineOffset.Items.Count > 0)
                    this.comboBoxWithHeadlineOffset.SelectedIndex = 0;
                else
                    this.comboBoxWithHeadlineOffset.SelectedIndex = -1;

                // Each box is shown only when the pattern declares that parameter, labeled with
                // its title, and filled with the stored value or the parameter's default.
                if (tilePattern.ParameterList.Count > 0)
                {
                    this.textBoxWithHeadline1.Visible = true;
                    textBoxWithHeadline1.LabelText =
                        tilePattern.ParameterList[0].Title;
                    this.textBoxWithHeadline1.ValueDouble = Session.Parameters.GetDouble(
                        "TileCreatePanel.Parameter." + code + "0",
                        tilePattern.ParameterList[0].DefaultValue);
                }
                else
                    this.textBoxWithHeadline1.Visible = false;
                if (tilePattern.ParameterList.Count > 1)
                {
                    this.textBoxWithHeadline2.Visible = true;
                    textBoxWithHeadline2.LabelText =
                        tilePattern.ParameterList[1].Title;
                    this.textBoxWithHeadline2.ValueDouble = Session.Parameters.GetDouble(
                        "TileCreatePanel.Parameter." + code + "1",
                        tilePattern.ParameterList[1].DefaultValue);
                }
                else
                    this.textBoxWithHeadline2.Visible = false;
                if (tilePattern.ParameterList.Count > 2)
                {
                    this.textBoxWithHeadline3.Visible = true;
                    textBoxWithHeadline3.LabelText =
                        tilePattern.ParameterList[2].Title;
                    this.textBoxWithHeadline3.ValueDouble = Session.Parameters.GetDouble(
                        "TileCreatePanel.Parameter." + code + "2",
                        tilePattern.ParameterList[2].DefaultValue);
                }
                else
                    this.textBoxWithHeadline3.Visible = false;

                // Cleared only on this branch; the else branch changes visibility only and never
                // sets the flag.
                suppressEvent = false;
            }
            else
            {
                // With no pattern, all parameter boxes are hidden while the offset box keeps its
                // last state.
                this.textBoxWithHeadline1.Visible = false;
                this.textBoxWithHeadline2.Visible = false;
                this.textBoxWithHeadline3.Visible = false;
            }
        }

        /// <summary>
        /// Restores the panel from stored values; a host calls it before showing the panel.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string tag;
            short shortValue;
            bool booleanValue;

            // From The State Last Time
            tag = "TileCreatePanel.PatternNo";
            // Defaults to the first pattern; a stored index at or beyond the current pattern count
            // is ignored and the selection is left as it was.
            int intValue = Session.Parameters.GetInt32(tag, 0);
            // Changing the selection goes through comboBoxWithHeadline1_SelectedIndexChanged,
            // which loads that pattern's parameters and offset.
            if (intValue < this.comboBoxWithHeadline1.Items.Count)
                this.comboBoxWithHeadline1.SelectedIndex = intValue;

            tag = "TileCreatePanel.Angle";
            this.Angle = Session.Parameters.GetDouble(tag, 0.0);

            tag = "TileCreatePanel.FrameCreate";
            // CheckedChanged fires only when the value changes, so an unchanged box does not
            // update the frame combos through the handler.
            booleanValue = Session.Parameters.GetBoolean(tag, false);
            this.checkBoxFrameCreate.Checked = booleanValue;

            tag = "TileCreatePanel.FrameColorNo";
            shortValue = Session.Parameters.GetInt16(tag, 0);
            this.comboBoxFrameColor.ColorNo = shortValue;

            tag = "TileCreatePanel.FrameWidthNo";
            shortValue = Session.Parameters.GetInt16(tag, 0);
            this.comboBoxFrameWidth.WidthNo = shortValue;

            tag = "TileCreatePanel.FramePatternNo";
            shortValue = Session.Parameters.GetInt16(tag, 0);
            this.comboBoxFramePattern.PatternNo = shortValue;

            // Sets the enabled state explicitly for that reason, keeping the three frame combos in
            // step with the check box either way.
            this.comboBoxFrameColor.Enabled = this.checkBoxFrameCreate.Checked;
            this.comboBoxFrameWidth.Enabled = this.checkBoxFrameCreate.Checked;
            this.comboBoxFramePattern.Enabled = this.checkBoxFrameCreate.Checked;
        }

        /// <summary>
        /// Writes the current panel state back to the session store; the per-pattern values are
        /// written by the SetParameter call at the end.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string tag;

            // Always Updated
            tag = "TileCreatePanel.PatternNo";
            // Stores -1 when nothing is selected; AcquireParameters passes such a value on to
            // SelectedIndex since it is below the item count.
            Session.Parameters.set_Int32(tag, this.comboBoxWithHeadline1.SelectedIndex);

            tag = "TileCreatePanel.Angle";
            Session.Parameters.set_Double(tag, this.Angle);

            tag = "TileCreatePanel.FrameCreate";
            Session.Parameters.set_Boolean(tag, this.checkBoxFrameCreate.Checked);

            tag = "TileCreatePanel.FrameColorNo";
            Session.Parameters.set_Int16(tag, this.comboBoxFrameColor.ColorNo);

            tag = "TileCreatePanel.FrameWidthNo";
            Session.Parameters.set_Int16(tag, this.comboBoxFrameWidth.WidthNo);

            tag = "TileCreatePanel.FramePatternNo";
            Session.Parameters.set_Int16(tag, this.comboBoxFramePattern.PatternNo);

            // Saves the shown pattern's parameters and offset under its code, then reloads them
            // into the same boxes; a linked panel skips the save because contextRibbon is set.
            SetParameter();
        }

        /// <summary>
        /// Links this instance to a main panel: it copies every value, lays out the controls, and
        /// sets contextRibbon last.
        /// </summary>
        public void InitContextPanel(TileCreatePanel control)
        {
            // Refills the pattern list before copying the index, so the copied index points at the
            // same pattern object.
            SetComboBox();

            // While contextRibbon is still null this selection runs SetParameter, which fills the
            // offset list and loads stored parameters into the boxes.
            this.comboBoxWithHeadline1.SelectedIndex =
                control.comboBoxWithHeadline1.SelectedIndex;
            // Copied after the pattern so the offset list already holds that pattern's entries.
            this.comboBoxWithHeadlineOffset.SelectedIndex =
                control.comboBoxWithHeadlineOffset.SelectedIndex;
            this.comboBoxWithHeadlineAngle.ValueDouble =
                control.comboBoxWithHeadlineAngle.ValueDouble;
            // Copying the parameter values after the pattern selection overwrites what
            // SetParameter loaded, so the boxes show the main panel's unsaved values.
            this.textBoxWithHeadline1.ValueDouble =
                control.textBoxWithHeadline1.ValueDouble;
            this.textBoxWithHeadline2.ValueDouble =
                control.textBoxWithHeadline2.ValueDouble;
            this.textBoxWithHeadline3.ValueDouble =
                control.textBoxWithHeadline3.ValueDouble;
            this.comboBoxFixedPattern.SelectedIndex =
                control.comboBoxFixedPattern.SelectedIndex;
            this.checkBoxFrameCreate.Checked =
                control.checkBoxFrameCreate.Checked;
            // Lists are assigned before the chosen numbers so that each number is set against the
            // same list as in the main panel.
            this.comboBoxFrameColor.Colors = control.comboBoxFrameColor.Colors;
            this.comboBoxFrameColor.ColorNo = control.comboBoxFrameColor.ColorNo;
            this.comboBoxFrameColor.LayerColorNo = control.comboBoxFrameColor.LayerColorNo;
            this.comboBoxFrameColor.Enabled = control.comboBoxFrameColor.Enabled;
            this.comboBoxFrameWidth.Widths = control.comboBoxFrameWidth.Widths;
            this.comboBoxFrameWidth.WidthNo = control.comboBoxFrameWidth.WidthNo;
            this.comboBoxFrameWidth.LayerWidthNo = control.comboBoxFrameWidth.LayerWidthNo;
            this.comboBoxFrameWidth.Enabled = control.comboBoxFrameWidth.Enabled;
            this.comboBoxFramePattern.Patterns = control.comboBoxFramePattern.Patterns;
            this.comboBoxFramePattern.PatternNo = control.comboBoxFramePattern.PatternNo;
            this.comboBoxFramePattern.LayerPatternNo = control.comboBoxFramePattern.LayerPatternNo;
            this.comboBoxFramePattern.Enabled = control.comboBoxFramePattern.Enabled;

            // The panel size is derived from the main panel's control sizes: width from the main
            // width minus three of its controls, and height from the main height plus a sum of
            // this panel's control sizes.
            int controlWidth = control.comboBoxFixedPattern.Width;
            int tW = control.Width - controlWidth - control.checkBoxFrameCreate.Width;
            this.Width = tW - control.comboBoxFrameColor.Width;
            int controlHeight = control.comboBoxFixedPattern.Height;
            int tH0 = this.label2.Width + controlHeight;
            int tH1 = this.label1.Width + tH0;
            int tH2 = this.comboBoxFramePattern.Height + tH1;
            int tH3 = this.comboBoxFrameWidth.Height + tH2;
            int tH4 = this.comboBoxFrameColor.Height + tH3;
            int tH5 = this.checkBoxFrameCreate.Height + tH4;
            this.Height = control.Height + tH5;
            // Align width
            this.comboBoxWithHeadline1.TitleWidth = this.comboBoxFixedPattern.TitleWidth;
            this.comboBoxWithHeadlineOffset.TitleWidth = this.comboBoxFixedPattern.TitleWidth;
            this.comboBoxWithHeadlineAngle.TitleWidth = this.comboBoxFixedPattern.TitleWidth;
            // The separator label keeps its design width as its thickness and then spans the
            // panel, just below three rows of pattern-combo height.
            this.label1.Height = this.label1.Width;
            this.label1.Width = this.Width;
            this.label1.Location = new System.Drawing.Point(
                0, this.comboBoxWithHeadline1.Height * 3);
            // The fixed-pattern box takes the pattern combo's width and sits directly under the
            // first separator.
            this.comboBoxFixedPattern.Width = this.comboBoxWithHeadline1.Width;
            this.comboBoxFixedPattern.Location = new System.Drawing.Point(
                this.comboBoxWithHeadline1.Location.X,
                this.comboBoxWithHeadline1.Height * 3 + this.label1.Height);
            // Places the help icon to the right of the fixed-pattern box and centers it
            // vertically, for example a 24-pixel box and a 16-pixel icon give a 4-pixel offset.
            this.helpIconFixedPattern.Location = new System.Drawing.Point(
                this.comboBoxFixedPattern.Location.X + this.comboBoxFixedPattern.Width,
                this.comboBoxFixedPattern.Location.Y +
                ((this.comboBoxFixedPattern.Height - this.helpIconFixedPattern.Height) / 2));
            // The second separator is sized like the first and sits below the fixed-pattern box.
            this.label2.Height = this.label2.Width;
            this.label2.Width = this.Width;
            this.label2.Location = new System.Drawing.Point(
                0, this.comboBoxFixedPattern.Height + 
                this.comboBoxWithHeadline1.Height * 3 + this.label1.Height);
            // The frame check box and the color, width and pattern combos are stacked from the
            // second separator down, each one's top at the previous one's bottom.
            this.checkBoxFrameCreate.Location = new System.Drawing.Point(
                this.comboBoxFixedPattern.Location.X,
                this.label2.Location.Y + this.label2.Height);
            this.comboBoxFrameColor.Location = new System.Drawing.Point(
                this.comboBoxFixedPattern.Location.X,
                this.checkBoxFrameCreate.Location.Y + this.checkBoxFrameCreate.Height);
            this.comboBoxFrameWidth.Location = new System.Drawing.Point(
                this.comboBoxFixedPattern.Location.X,
                this.comboBoxFrameColor.Location.Y + this.comboBoxFrameColor.Height);
            this.comboBoxFramePattern.Location = new System.Drawing.Point(
                this.comboBoxFixedPattern.Location.X,
                this.comboBoxFrameWidth.Location.Y + this.comboBoxFrameWidth.Height);

            // From here on, changes in this panel are written into the main panel's controls; the
            // main panel never writes back into this one.
            this.contextRibbon = control;
        }

        /// <summary>
        /// Registers only the three parameter boxes, all with argument 0, for Enter-key focus
        /// movement.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxWithHeadline1, 0);
            list.Add(this.textBoxWithHeadline2, 0);
            list.Add(this.textBoxWithHeadline3, 0);
        }

        /// <summary>
        /// Ignored while SetParameter refills controls; otherwise it swaps the parameter boxes
        /// first, so they match the new pattern before the change is passed on.
        /// </summary>
        private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                SetParameter();

                // A linked panel writes the index into the main panel's combo, whose own handler
                // then saves, reloads and raises PanelChanged there; the main panel raises
                // PanelChanged with null event data.
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxWithHeadline1.SelectedIndex =
                        this.comboBoxWithHeadline1.SelectedIndex;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Each remaining handler follows the same rule: when not suppressed, mirror the value into
        /// the main panel's matching control if linked, otherwise raise PanelChanged.
        /// </summary>
        private void comboBoxWithHeadlineOffset_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxWithHeadlineOffset.SelectedIndex =
                        this.comboBoxWithHeadlineOffset.SelectedIndex;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// The angle is forwarded as a parsed double on every text change, not as raw text.
        /// </summary>
        private void comboBoxWithHeadlineAngle_TextChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxWithHeadlineAngle.ValueDouble =
                        this.comboBoxWithHeadlineAngle.ValueDouble;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Parameter box edits are forwarded as doubles into the main panel's box at the same
        /// position.
        /// </summary>
        private void textBoxWithHeadline1_TextChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.textBoxWithHeadline1.ValueDouble =
                        this.textBoxWithHeadline1.ValueDouble;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        private void textBoxWithHeadline2_TextChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.textBoxWithHeadline2.ValueDouble =
                        this.textBoxWithHeadline2.ValueDouble;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        private void textBoxWithHeadline3_TextChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.textBoxWithHeadline3.ValueDouble =
                        this.textBoxWithHeadline3.ValueDouble;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Forwards the fixed-pattern choice by index; both panels fill this combo from the same
        /// value list.
        /// </summary>
        private void ComboBoxFixedPattern_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxFixedPattern.SelectedIndex =
                        this.comboBoxFixedPattern.SelectedIndex;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// The frame combos are enabled or disabled before forwarding, so this panel updates even
        /// when it only mirrors the main one.
        /// </summary>
        private void CheckBoxFrameCreate_CheckedChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                // Frame color, width and pattern can be edited only while frame creation is
                // checked.
                this.comboBoxFrameColor.Enabled = this.checkBoxFrameCreate.Checked;
                this.comboBoxFrameWidth.Enabled = this.checkBoxFrameCreate.Checked;
                this.comboBoxFramePattern.Enabled = this.checkBoxFrameCreate.Checked;

                if (this.contextRibbon != null)
                    this.contextRibbon.checkBoxFrameCreate.Checked =
                        this.checkBoxFrameCreate.Checked;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// The frame handlers forward the chosen color, width and pattern numbers rather than combo
        /// indexes.
        /// </summary>
        private void ComboBoxFrameColor_SelectedColorChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxFrameColor.ColorNo =
                        this.comboBoxFrameColor.ColorNo;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        private void ComboBoxFrameWidth_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxFrameWidth.WidthNo =
                        this.comboBoxFrameWidth.WidthNo;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }

        private void ComboBoxFramePattern_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (this.contextRibbon != null)
                    this.contextRibbon.comboBoxFramePattern.PatternNo =
                        this.comboBoxFramePattern.PatternNo;
                else
                    PanelChanged?.Invoke(this, null);
            }
        }
    }
}
