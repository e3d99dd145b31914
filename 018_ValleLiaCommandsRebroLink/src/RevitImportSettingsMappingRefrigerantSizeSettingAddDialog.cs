/*
 * Builds a fixed-size dialog in code. Its combo boxes offer the host's pipe parameter names and,
 * for the chosen name, the known values for that name. To edit an existing rule, the caller
 * presets ParamName, ParamValue, IsPair and SizeValue, and fills UsedKeys before showing the
 * dialog. The pair and triple radios switch the second gas size on only for triples. OK closes the
 * dialog with DialogResult.OK only when name and value are both non-empty and the pair is not in
 * UsedKeys. The caller then reads the same properties back, and SizeValue builds a pair or a
 * triple value from the radio state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Adds or edits one refrigerant size rule: a pipe parameter name and value of the host, and
    /// the pair (gas, liquid) or triple (gas, second gas, liquid) size that pipes with that
    /// parameter value get. A name and value already used by another rule is refused.
    /// </summary>
    public class RevitImportSettingsMappingRefrigerantSizeSettingAddDialog : Form
    {
        /// <summary>
        /// Map from parameter name to the values offered for it. It is never null, because a null
        /// argument becomes an empty map.
        /// </summary>
        private readonly Dictionary<string, List<string>> parameters;
        private readonly RefrigerantSizeSetting.SizeViewTypeFlags sizeViewTypeFlags;
        private ComboBox nameComboBox;
        private ComboBox valueComboBox;
        private RadioButton pairRadio;
        private RadioButton tripleRadio;
        private NumericUpDown gasSize;
        private NumericUpDown gasSize2;
        private NumericUpDown liquidSize;

        public RevitImportSettingsMappingRefrigerantSizeSettingAddDialog(Dictionary<string, List<string>> mepPipeElementParametersDic,
            RefrigerantSizeSetting.SizeViewTypeFlags sizeViewTypeFlags)
        {
            // The name list below and FillValues enumerate this map without checks, so it must not
            // stay null.
            this.parameters = mepPipeElementParametersDic ?? new Dictionary<string, List<string>>();
            this.sizeViewTypeFlags = sizeViewTypeFlags;
            // Starts empty so OkButton_Click can loop even when the caller never sets UsedKeys.
            // Callers must keep it non-null, since the loop has no null check.
            this.UsedKeys = new List<Tuple<string, string>>();

            this.Text = "冷媒サイズ設定";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            TableLayoutPanel table = new TableLayoutPanel();
            // AddRow adds a label and then a control, so with two columns each pair fills one row,
            // in the order the rows are added.
            table.ColumnCount = 2;
            table.AutoSize = true;
            table.Padding = new Padding(8);

            this.nameComboBox = new ComboBox();
            this.nameComboBox.Width = 220;
            foreach (string name in this.parameters.Keys)
            {
                this.nameComboBox.Items.Add(name);
            }
            // Uses TextChanged rather than SelectedIndexChanged, so typing a name or setting
            // ParamName also refreshes the value list.
            this.nameComboBox.TextChanged += delegate { this.FillValues(); };
            this.valueComboBox = new ComboBox();
            this.valueComboBox.Width = 220;

            this.pairRadio = new RadioButton();
            this.pairRadio.Text = "2管式";
            this.pairRadio.AutoSize = true;
            this.pairRadio.Checked = true;
            this.tripleRadio = new RadioButton();
            this.tripleRadio.Text = "3管式";
            this.tripleRadio.AutoSize = true;
            // gasSize2 is only assigned later in this constructor, but the handler runs only on a
            // later check change, when the field is already set. Both radios sit in one panel, so
            // checking one unchecks the other.
            this.tripleRadio.CheckedChanged += delegate { this.gasSize2.Enabled = this.tripleRadio.Checked; };
            FlowLayoutPanel kind = new FlowLayoutPanel();
            kind.AutoSize = true;
            kind.Controls.Add(this.pairRadio);
            kind.Controls.Add(this.tripleRadio);

            this.gasSize = NewSize();
            this.gasSize2 = NewSize();
            // Disabled to match the pair radio, which starts checked.
            this.gasSize2.Enabled = false;
            this.liquidSize = NewSize();

            AddRow(table, "パラメータ名", this.nameComboBox);
            AddRow(table, "パラメータ値", this.valueComboBox);
            // An empty label keeps the radios in the control column.
            AddRow(table, "", kind);
            AddRow(table, "ガス管", this.gasSize);
            AddRow(table, "ガス管2", this.gasSize2);
            AddRow(table, "液管", this.liquidSize);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.Click += new EventHandler(this.OkButton_Click);
            Button cancelButton = new Button();
            cancelButton.Text = "キャンセル";
            // The cancel button closes the dialog through its DialogResult. OK has none, so its
            // click handler can refuse and keep the dialog open.
            cancelButton.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);
            AddRow(table, "", buttons);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.Controls.Add(table);
        }

        /// <summary>
        /// Size box with two decimals, ranging from the control's default minimum of 0 up to 10000.
        /// ToSize clamps incoming values into this range.
        /// </summary>
        private static NumericUpDown NewSize()
        {
            NumericUpDown size = new NumericUpDown();
            size.DecimalPlaces = 2;
            size.Maximum = 10000;
            size.Width = 100;
            return size;
        }

        private static void AddRow(TableLayoutPanel table, string text, Control control)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Margin = new Padding(3, 6, 3, 3);
            table.Controls.Add(label);
            table.Controls.Add(control);
        }

        /// <summary>
        /// Keeps the current value text across the refill, so a value set before or after the name
        /// stays in the box even when it is not in the list. An unknown name leaves the list empty.
        /// </summary>
        private void FillValues()
        {
            string text = this.valueComboBox.Text;
            this.valueComboBox.Items.Clear();
            List<string> values = null;
            if (this.parameters.TryGetValue(this.nameComboBox.Text, out values))
            {
                foreach (string value in values)
                {
                    this.valueComboBox.Items.Add(value);
                }
            }
            this.valueComboBox.Text = text;
        }

        /// <summary>Name and value of the rules already set, which this one may not repeat.</summary>
        public List<Tuple<string, string>> UsedKeys { get; set; }

        public string ParamName
        {
            get { return this.nameComboBox.Text; }
            set { this.nameComboBox.Text = value; }
        }

        public string ParamValue
        {
            get { return this.valueComboBox.Text; }
            set { this.valueComboBox.Text = value; }
        }

        /// <summary>
        /// Setting the property writes both radios. The triple radio's CheckedChanged then enables
        /// or disables the second gas size to match.
        /// </summary>
        public bool IsPair
        {
            get { return this.pairRadio.Checked; }
            set
            {
                this.pairRadio.Checked = value;
                this.tripleRadio.Checked = !value;
            }
        }

        public RevitMEPRefrigerantSizeValue SizeValue
        {
            // Builds a new value on each read from the current boxes, converting decimal to
            // double. A triple always includes whatever gasSize2 holds.
            get
            {
                if (this.IsPair)
                    return new RefrigerantPairSizeValue((double)this.gasSize.Value, (double)this.liquidSize.Value);
                return new RefrigerantTripleSizeValue((double)this.gasSize.Value, (double)this.gasSize2.Value, (double)this.liquidSize.Value);
            }
            set
            {
                // Any other type, including null, leaves every box as it was. A pair keeps
                // gasSize2's old value, but that box stays disabled and the getter does not read
                // it for pairs.
                RefrigerantPairSizeValue pair = value as RefrigerantPairSizeValue;
                RefrigerantTripleSizeValue triple = value as RefrigerantTripleSizeValue;
                if (pair != null)
                {
                    this.IsPair = true;
                    this.gasSize.Value = ToSize(pair.GasSize);
                    this.liquidSize.Value = ToSize(pair.LiquidSize);
                }
                else if (triple != null)
                {
                    this.IsPair = false;
                    this.gasSize.Value = ToSize(triple.GasSize);
                    this.gasSize2.Value = ToSize(triple.GasSize2);
                    this.liquidSize.Value = ToSize(triple.LiquidSize);
                }
            }
        }

        /// <summary>
        /// Clamps into gasSize's range, which all three boxes share because NewSize makes them all.
        /// For example, 12000.5 becomes 10000 and -3 becomes 0, so setting Value never goes out of
        /// range.
        /// </summary>
        private decimal ToSize(double size)
        {
            return System.Math.Max(this.gasSize.Minimum, System.Math.Min(this.gasSize.Maximum, (decimal)size));
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // An empty name or value ignores the click with no message, and the dialog stays open.
            if (string.IsNullOrEmpty(this.ParamName) || string.IsNullOrEmpty(this.ParamValue))
                return;
            foreach (Tuple<string, string> key in this.UsedKeys)
            {
                // The comparison is ordinal and case-sensitive, so names that differ only in case
                // count as different rules.
                if (key.Item1 == this.ParamName && key.Item2 == this.ParamValue)
                {
                    MessageBox.Show(this, "同じパラメータ名と値の設定があります。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // Setting DialogResult closes the modal dialog with OK.
            this.DialogResult = DialogResult.OK;
        }
    }
}
