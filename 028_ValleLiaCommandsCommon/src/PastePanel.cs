/*
 * Shows the paste settings as a view combo box, a scale box and a billboard check box. Any change
 * to any of the three raises PanelChanged, which does not say which one changed. The properties
 * read and write the controls directly. AcquireParameters and UpdateParameters load and store all
 * three under one key prefix.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of paste from the library: the view the pasted entities take (ViewMode 0 as drawn,
    /// 1 plan, 2 elevation), their scale (Multiply) and whether they always face the view
    /// (Billboard).
    /// </summary>
    public class PastePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler PanelChanged;

        private ComboBox viewModeComboBox;
        private NumericUpDown multiplyBox;
        private CheckBox billboardCheckBox;

        public PastePanel()
        {
            this.SuspendLayout();
            this.viewModeComboBox = new ComboBox();
            this.viewModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.viewModeComboBox.Items.AddRange(new object[] { "そのまま", "平面", "立面" });
            // The index is set before the handler is attached, so constructing the panel raises no
            // PanelChanged.
            this.viewModeComboBox.SelectedIndex = 0;
            this.viewModeComboBox.SetBounds(4, 4, 90, 21);
            this.viewModeComboBox.SelectedIndexChanged += (s, e) => PanelChanged?.Invoke(this, e);
            this.multiplyBox = new NumericUpDown();
            this.multiplyBox.DecimalPlaces = 2;
            this.multiplyBox.Minimum = 0.01m;
            this.multiplyBox.Maximum = 1000;
            // The scale starts at 1 before ValueChanged is subscribed, for the same reason. It
            // ranges from 0.01 to 1000 with two decimals.
            this.multiplyBox.Value = 1;
            this.multiplyBox.SetBounds(98, 4, 70, 21);
            this.multiplyBox.ValueChanged += (s, e) => PanelChanged?.Invoke(this, e);
            this.billboardCheckBox = new CheckBox();
            this.billboardCheckBox.Text = "ビルボード";
            this.billboardCheckBox.SetBounds(4, 30, 100, 21);
            this.billboardCheckBox.CheckedChanged += (s, e) => PanelChanged?.Invoke(this, e);
            this.Controls.Add(this.viewModeComboBox);
            this.Controls.Add(this.multiplyBox);
            this.Controls.Add(this.billboardCheckBox);
            this.Name = "PastePanel";
            this.Text = "貼り付け";
            this.Size = new System.Drawing.Size(174, 56);
            this.ResumeLayout(false);
        }

        public int ViewMode
        {
            // ComboBox accepts only -1, which clears the selection, or 0 to 2 here; other values
            // throw ArgumentOutOfRangeException.
            get { return this.viewModeComboBox.SelectedIndex; }
            set { this.viewModeComboBox.SelectedIndex = value; }
        }

        public double Multiply
        {
            get { return (double)this.multiplyBox.Value; }
            // The value is clamped after the decimal cast, so 0 becomes 0.01 and 5000 becomes
            // 1000.
            set { this.multiplyBox.Value = System.Math.Max(this.multiplyBox.Minimum, System.Math.Min(this.multiplyBox.Maximum, (decimal)value)); }
        }

        public bool Billboard
        {
            get { return this.billboardCheckBox.Checked; }
            set { this.billboardCheckBox.Checked = value; }
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.PastePanel.";
            ViewMode = Parameters.GetInt32(name + "ViewMode", 0);
            // The default of 1.0 pastes at the library's own size.
            Multiply = Parameters.GetDouble(name + "Multiply", 1.0);
            Billboard = Parameters.GetBoolean(name + "Billboard", false);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.PastePanel.";
            Parameters.set_Int32(name + "ViewMode", ViewMode);
            Parameters.set_Double(name + "Multiply", Multiply);
            Parameters.set_Boolean(name + "Billboard", Billboard);
        }
    }
}
