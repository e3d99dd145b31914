/*
 * Extends the markup text page with an arrow-kind list and three arrow sizes, placed below the
 * base page's controls starting at NextTop. The base class drives the life cycle and calls the
 * overrides here: LoadDefaults and SaveDefaults extend the drawing-mode memory under this page's
 * own key prefix, LoadParameters extends edit-mode filling, and SetupItem copies the four extra
 * values after the base style. Each new control sends its changes through Report, so a change is
 * raised only in edit mode and only when the controls are not being loaded.
 */
namespace ValleLia.Shading {
    using System;
    using System.Windows.Forms;
    using ValleLia.Math;
    using Application = ValleLia.Application;
    using ComboBox = System.Windows.Forms.ComboBox;

    /// <summary>
    /// The tool page of markup texts with a leader line: the text page with the arrowhead of
    /// the leader and its sizes. Its defaults are kept under "ShadingMarkup.LineText*" keys.
    /// </summary>
    public class ShadingMarkupSubLineTextPanel : ShadingMarkupSubTextPanel {
        private ComboBox arrowComboBox;
        private NumericUpDown arrowLengthNumeric;
        private NumericUpDown arrowWidthNumeric;
        private NumericUpDown arrowDiameterNumeric;

        /// <summary>
        /// The base page builds every key from this prefix, so even the shared text defaults of
        /// this page are kept apart from the plain text page. For example,
        /// "ShadingMarkup.LineTextSize" is stored separately from "ShadingMarkup.TextSize".
        /// </summary>
        protected override string KeyPrefix { get { return "ShadingMarkup.LineText"; } }

        /// <summary>
        /// The base constructor has already laid out its controls and set NextTop, so the arrow
        /// rows start below them. Each AddCombo or AddNumeric call moves y down by 26, and the
        /// final y is written back so a further derived page can continue from it.
        /// </summary>
        public ShadingMarkupSubLineTextPanel() {
            int y = this.NextTop;
            this.arrowComboBox = this.AddCombo("矢印", ref y);
            // The order of MarkupItem.ArrowType.
            this.arrowComboBox.Items.AddRange(new object[] { "なし", "矢印", "丸", "ハーフ矢印", "ハーフ三角" });
            this.arrowComboBox.SelectedIndexChanged += (s, e) => this.Report("ArrowIndex", this.arrowComboBox.SelectedIndex.ToString());
            // One decimal place gives a step of 0.5 in AddNumeric, and any value set outside 0.1
            // to 100 is clamped by SetNumeric.
            this.arrowLengthNumeric = this.AddNumeric("矢印の長さ", 0.1m, 100m, 1, ref y);
            this.arrowLengthNumeric.ValueChanged += (s, e) => this.Report("ArrowLength", this.arrowLengthNumeric.Value.ToString());
            this.arrowWidthNumeric = this.AddNumeric("矢印の幅", 0.1m, 100m, 1, ref y);
            this.arrowWidthNumeric.ValueChanged += (s, e) => this.Report("ArrowWidth", this.arrowWidthNumeric.Value.ToString());
            this.arrowDiameterNumeric = this.AddNumeric("丸の径", 0.1m, 100m, 1, ref y);
            this.arrowDiameterNumeric.ValueChanged += (s, e) => this.Report("ArrowDiameter", this.arrowDiameterNumeric.Value.ToString());
            this.NextTop = y;
        }

        public int ArrowIndex {
            // A blank list (index -1, as LoadParameters leaves it when the items do not share a
            // kind) reads as 0, so SetupItem and SaveDefaults always get an index within the list.
            get { return System.Math.Max(0, this.arrowComboBox.SelectedIndex); }
            set { SetIndex(this.arrowComboBox, value); }
        }

        public float ArrowLength {
            get { return (float)this.arrowLengthNumeric.Value; }
            set { SetNumeric(this.arrowLengthNumeric, value); }
        }

        public float ArrowWidth {
            get { return (float)this.arrowWidthNumeric.Value; }
            set { SetNumeric(this.arrowWidthNumeric, value); }
        }

        public float ArrowDiameter {
            get { return (float)this.arrowDiameterNumeric.Value; }
            set { SetNumeric(this.arrowDiameterNumeric, value); }
        }

        /// <summary>
        /// The base fills the shared text style first, and the arrow values follow, read from this
        /// page's controls.
        /// </summary>
        public override void SetupItem(MarkupTextItem item) {
            base.SetupItem(item);
            item.ArrowIndex = this.ArrowIndex;
            item.ArrowLength = this.ArrowLength;
            item.ArrowWidth = this.ArrowWidth;
            item.ArrowDiameter = this.ArrowDiameter;
        }

        protected override void LoadDefaults(string key) {
            // StartDrawingMode calls this while loading is set, so these assignments report
            // nothing. When nothing is stored, the second list entry and the sizes 3, 2 and 1.5
            // are used.
            this.ArrowIndex = Application.Parameters.GetInt32(key + "ArrowIndex", 1);
            this.ArrowLength = Application.Parameters.GetSingle(key + "ArrowLength", 3f);
            this.ArrowWidth = Application.Parameters.GetSingle(key + "ArrowWidth", 2f);
            this.ArrowDiameter = Application.Parameters.GetSingle(key + "ArrowDiameter", 1.5f);
        }

        protected override void SaveDefaults(string key) {
            Application.Parameters.set_Int32(key + "ArrowIndex", this.ArrowIndex);
            Application.Parameters.set_Single(key + "ArrowLength", this.ArrowLength);
            Application.Parameters.set_Single(key + "ArrowWidth", this.ArrowWidth);
            Application.Parameters.set_Single(key + "ArrowDiameter", this.ArrowDiameter);
        }

        protected override void LoadParameters(MarkupItems markupItems) {
            string value = markupItems.GetParameter("ArrowIndex");
            // A missing index, or one outside the five entries, leaves the list blank. The numeric
            // boxes have no blank state, so a size the items do not share keeps whatever value the
            // box held before.
            SetIndex(this.arrowComboBox, value == null ? -1 : StringConvert.ToInt32(value));
            value = markupItems.GetParameter("ArrowLength");
            if (value != null) this.ArrowLength = StringConvert.ToSingle(value);
            value = markupItems.GetParameter("ArrowWidth");
            if (value != null) this.ArrowWidth = StringConvert.ToSingle(value);
            value = markupItems.GetParameter("ArrowDiameter");
            if (value != null) this.ArrowDiameter = StringConvert.ToSingle(value);
        }
    }
}
