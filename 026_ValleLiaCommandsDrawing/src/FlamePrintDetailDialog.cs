/*
 * Edits three print settings of a view's outer frame in a fixed-size modal dialog built in code.
 * The caller creates it, calls Load with a SettingsProvider, shows it, and calls Save on the same
 * provider only after an OK result; the dialog never reads or writes settings on its own. Colour
 * uses the combo's ColorNo, where -1 is the unset state. Pen width and pen pattern each pair a
 * check box with a number box, and the check box decides whether that number is loaded and saved.
 */
namespace ValleLia.Commands.Drawing {
    using System;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using Label = System.Windows.Forms.Label;
    using CheckBox = System.Windows.Forms.CheckBox;

    /// <summary>
    /// Dialog that edits how a view's outer frame is printed: its colour, pen width and pen pattern
    /// numbers (the PrintSettingViewPort.EnablePrint.* keys a viewport imports). A key that holds
    /// an empty value (views with different values) loads as unset, and Save leaves it untouched.
    /// </summary>
    public class FlamePrintDetailDialog : Form {
        /// <summary>
        /// Load and Save use the same three keys, so a value read from one entry is always written
        /// back to that same entry.
        /// </summary>
        private const string ColorKey = "PrintSettingViewPort.EnablePrint.Color";
        private const string PenWidthKey = "PrintSettingViewPort.EnablePrint.PenWidth";
        private const string PenPatternKey = "PrintSettingViewPort.EnablePrint.PenPattern";

        private ColorComboBox colorComboBox;
        private NumericUpDown penWidthBox;
        private NumericUpDown penPatternBox;
        private CheckBox penWidthCheckBox;
        private CheckBox penPatternCheckBox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Lays out every control at fixed pixel bounds in a 260 by 140 client area; each check
        /// box's CheckedChanged handler keeps its number box enabled only while the check box is
        /// checked.
        /// </summary>
        public FlamePrintDetailDialog() {
            this.SuspendLayout();
            this.Text = "外枠の詳細設定";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(260, 140);

            Label colorLabel = new Label();
            colorLabel.Text = "色";
            colorLabel.SetBounds(12, 14, 80, 20);
            this.colorComboBox = new ColorComboBox();
            this.colorComboBox.SetBounds(100, 10, 148, 21);
            this.colorComboBox.Colors = ValleLia.Application.Colors;

            this.penWidthCheckBox = new CheckBox();
            this.penWidthCheckBox.Text = "線幅";
            this.penWidthCheckBox.SetBounds(12, 42, 80, 20);
            this.penWidthBox = new NumericUpDown();
            this.penWidthBox.SetBounds(100, 40, 80, 21);
            // With the default Minimum of 0 and this Maximum, every value the box can hold fits
            // the short casts in Save.
            this.penWidthBox.Maximum = short.MaxValue;
            this.penWidthCheckBox.CheckedChanged += (s, e) => this.penWidthBox.Enabled = this.penWidthCheckBox.Checked;

            this.penPatternCheckBox = new CheckBox();
            this.penPatternCheckBox.Text = "線種";
            this.penPatternCheckBox.SetBounds(12, 72, 80, 20);
            this.penPatternBox = new NumericUpDown();
            this.penPatternBox.SetBounds(100, 70, 80, 21);
            this.penPatternBox.Maximum = short.MaxValue;
            this.penPatternCheckBox.CheckedChanged += (s, e) => this.penPatternBox.Enabled = this.penPatternCheckBox.Checked;

            this.okButton = new Button();
            this.okButton.Text = "OK";
            // DialogResult on each button closes the modal dialog with that result without any
            // click handler; AcceptButton and CancelButton give Enter and Esc the same results.
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.SetBounds(92, 106, 75, 23);
            this.cancelButton = new Button();
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.SetBounds(173, 106, 75, 23);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;

            this.Controls.AddRange(new Control[] { colorLabel, this.colorComboBox, this.penWidthCheckBox, this.penWidthBox,
                this.penPatternCheckBox, this.penPatternBox, this.okButton, this.cancelButton });
            this.ResumeLayout(false);
            DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>
        /// Fills the controls from the print settings; a key with an empty value is left unset.
        /// </summary>
        public void Load(SettingsProvider databaseSettings) {
            this.colorComboBox.ColorNo = databaseSettings.IsExistsEmptyValue(ColorKey) ? (short)-1 : databaseSettings.GetInt16(ColorKey, (short)7);
            this.penWidthCheckBox.Checked = !databaseSettings.IsExistsEmptyValue(PenWidthKey);
            // Enabled is set here as well because CheckedChanged fires only when Checked actually
            // changes: if the key is empty and the box was already unchecked, no event runs and
            // the number box would stay enabled.
            this.penWidthBox.Enabled = this.penWidthCheckBox.Checked;
            // When the value is unset, the number box keeps whatever it held, and Save ignores it
            // because the check box is off.
            if (this.penWidthCheckBox.Checked)
                this.penWidthBox.Value = databaseSettings.GetInt16(PenWidthKey, (short)22);
            this.penPatternCheckBox.Checked = !databaseSettings.IsExistsEmptyValue(PenPatternKey);
            this.penPatternBox.Enabled = this.penPatternCheckBox.Checked;
            if (this.penPatternCheckBox.Checked)
                this.penPatternBox.Value = databaseSettings.GetInt16(PenPatternKey, (short)1);
        }

        /// <summary>
        /// Writes only the values that are set, so unset ones keep what each view holds.
        /// </summary>
        public void Save(SettingsProvider databaseSettings) {
            // A negative colour number is the unset state and is not saved.
            if (0 <= this.colorComboBox.ColorNo)
                databaseSettings.set_Int16(ColorKey, this.colorComboBox.ColorNo);
            // The check box, not the number box's Enabled state, decides whether the width is
            // written.
            if (this.penWidthCheckBox.Checked)
                databaseSettings.set_Int16(PenWidthKey, (short)this.penWidthBox.Value);
            if (this.penPatternCheckBox.Checked)
                databaseSettings.set_Int16(PenPatternKey, (short)this.penPatternBox.Value);
        }
    }
}
