/*
 * Collects a spare width (or spare height) and a support pitch for a support command, plus a
 * choice between using that pitch or the selection table. The constructor picks the labels, help
 * page and history key from the command key. OnShown loads the current values from the
 * SupportCommandArg, and the stored history, into each ValueBox's drop-down list. OnClosed writes
 * the values back to the arg and saves up to ten history entries per box to
 * Application.Parameters. ParamChanged fires only after AcquireParameters has run, so loading the
 * values stays silent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Values are committed in OnClosed, so any close, including Escape, stores whatever the boxes
    /// hold.
    /// </summary>
    public class SupportCreateWidthDialog : Form
    {
        //-------------------------------------------------------------------------
        // member var
        //-------------------------------------------------------------------------
        private Label widthLabel;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;

        /// <summary>
        /// Source of the values in AcquireParameters and target of UpdateParameters; the
        /// constructor also reads its Key.
        /// </summary>
        private SupportCommandArg arg;
        private Label pitchLabel2;

        private ValleLia.Forms.Controls.ValueBox pitchValueBox;
        /// <summary>
        /// Kept in recency order with the most recent last; AddHistory keeps each value at most
        /// once.
        /// </summary>
        private List<double> spareWidthHistories = null;
        private List<double> pitchHistories = null;

        /// <summary>
        /// Prefix for the spare-value history keys, suffixed with 0 to 9; the width and height
        /// variants keep separate lists.
        /// </summary>
        private string historyKey;
        private ValueBox spareWidthValueBox;
        /// <summary>
        /// True from construction until the end of AcquireParameters; while it is set,
        /// ParamChanged_Event does not raise ParamChanged.
        /// </summary>
        private bool initialize = false;
        private RadioButton pitchRadioButton;
        private RadioButton selectionTableRadioButton;
        private System.ComponentModel.Container components;

        //-------------------------------------------------------------------------
        // constructor
        //-------------------------------------------------------------------------
        public SupportCreateWidthDialog(SupportCommandArg arg)
        {
            // If setup throws, the partly built form is disposed before the exception is rethrown.
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.arg = arg;

                spareWidthHistories = new List<double>();
                pitchHistories = new List<double>();

                // Only the two vertical-member keys switch the dialog to height wording, the
                // height history key and the second help page.
                bool isWide = true;
                if ((this.arg.Key == "SupportSteelOneVerticalMember") || (this.arg.Key == "SupportSteelOneVerticalMemberToBeam"))
                {
                    isWide = false;
                }
                // 形鋼一本ビームの場合で記述改める
                this.widthLabel.Text = (isWide ? this.widthLabel.Text : "高さ H = ルートの高さ + 予備幅");
                this.selectionTableRadioButton.Text = (isWide ? this.selectionTableRadioButton.Text : "選定表の高さを使用する");
                this.historyKey = (isWide ? "Cmd.Parts.SupportCreateWidthDialog.SpareWidthValueHistory." : "Cmd.Parts.SupportCreateWidthDialog.SpareHeightValueHistory.");
                this.helpIcon1.PageName = (isWide ? "SupportCreateWidthDialog" : "SupportCreateWidthDialog2");

                this.initialize = true;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        //-------------------------------------------------------------------------
        // methods
        //-------------------------------------------------------------------------
        // リソースをクリーンアップする
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportCreateWidthDialog));
            this.widthLabel = new System.Windows.Forms.Label();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.pitchLabel2 = new System.Windows.Forms.Label();
            this.pitchValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.spareWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.pitchRadioButton = new System.Windows.Forms.RadioButton();
            this.selectionTableRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // widthLabel
            // 
            resources.ApplyResources(this.widthLabel, "widthLabel");
            this.widthLabel.Name = "widthLabel";
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "SupportCreateWidthDialog";
            // 
            // pitchLabel2
            // 
            resources.ApplyResources(this.pitchLabel2, "pitchLabel2");
            this.pitchLabel2.Name = "pitchLabel2";
            // 
            // pitchValueBox
            // 
            resources.ApplyResources(this.pitchValueBox, "pitchValueBox");
            this.pitchValueBox.BoxOnly = true;
            this.pitchValueBox.Name = "pitchValueBox";
            this.pitchValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
            this.pitchValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.pitchValueBox.ValueChanged += new System.EventHandler(this.ParamChanged_Event);
            // 
            // spareWidthValueBox
            // 
            resources.ApplyResources(this.spareWidthValueBox, "spareWidthValueBox");
            this.spareWidthValueBox.BoxOnly = true;
            this.spareWidthValueBox.Name = "spareWidthValueBox";
            this.spareWidthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
            this.spareWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.spareWidthValueBox.ValueChanged += new System.EventHandler(this.ParamChanged_Event);
            // 
            // pitchRadioButton
            // 
            resources.ApplyResources(this.pitchRadioButton, "pitchRadioButton");
            this.pitchRadioButton.Name = "pitchRadioButton";
            this.pitchRadioButton.TabStop = true;
            this.pitchRadioButton.UseVisualStyleBackColor = true;
            this.pitchRadioButton.CheckedChanged += new System.EventHandler(this.ParamChanged_Event);
            // 
            // selectionTableRadioButton
            // 
            resources.ApplyResources(this.selectionTableRadioButton, "selectionTableRadioButton");
            this.selectionTableRadioButton.Checked = true;
            this.selectionTableRadioButton.Name = "selectionTableRadioButton";
            this.selectionTableRadioButton.TabStop = true;
            this.selectionTableRadioButton.UseVisualStyleBackColor = true;
            this.selectionTableRadioButton.CheckedChanged += new System.EventHandler(this.ParamChanged_Event);
            // 
            // SupportCreateWidthDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.pitchRadioButton);
            this.Controls.Add(this.selectionTableRadioButton);
            this.Controls.Add(this.pitchLabel2);
            this.Controls.Add(this.pitchValueBox);
            this.Controls.Add(this.spareWidthValueBox);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.widthLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SupportCreateWidthDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        public event EventHandler ParamChanged;
        protected void raise_ParamChanged(object value0, EventArgs value1)
        {
            if (ParamChanged != null) ParamChanged(value0, value1);
        }

        /// <summary>
        /// Setting this checks one radio button and unchecks the other; each change fires
        /// CheckedChanged and so reaches ParamChanged_Event.
        /// </summary>
        public bool IsPitch
        {
            get { return this.pitchRadioButton.Checked; }
            set
            {
                this.pitchRadioButton.Checked = value;
                this.selectionTableRadioButton.Checked = !value;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.AcquireParameters();
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The arg receives the final values first; then each box's current value is moved to
            // the end of its history before saving.
            UpdateParameters();

            ValueBox valueBox = this.spareWidthValueBox;
            this.AddHistory(this.spareWidthHistories, valueBox.ValueDouble, valueBox);
            double[] spareWidths = this.spareWidthHistories.ToArray();
            // Keeps the newest ten: with 12 entries the offset is 2, so entries 2 to 11 are
            // written to keys 0 to 9.
            int spareWidthOffset = (spareWidths.Length > 10) ? spareWidths.Length - 10 : 0;
            for (int i = 0; i < spareWidths.Length && i < 10; i++)
            {
                Application.Parameters.set_Double(this.historyKey + i, spareWidths[spareWidthOffset + i]);
            }

            ValueBox valueBox2 = this.pitchValueBox;
            this.AddHistory(this.pitchHistories, valueBox2.ValueDouble, valueBox2);
            double[] pitches = this.pitchHistories.ToArray();
            int pitchOffset = (pitches.Length > 10) ? pitches.Length - 10 : 0;
            for (int i = 0; i < pitches.Length && i < 10; i++)
            {
                Application.Parameters.set_Double("Cmd.Parts.SupportCreateWidthDialog.PitchValueHistory." + i, pitches[pitchOffset + i]);
            }

            FormManager.Remove(this);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The window has no control box, so Escape is its close path here, and closing runs
            // OnClosed, which saves the values.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        public void AcquireParameters()
        {
            // Defaults to 100.0. This value enters the history first and stored keys 0 to 9
            // follow, so stored key 9 ends up last.
            this.spareWidthValueBox.ValueDouble = this.arg.GetPartsParametersDouble("SpareWidth", 100.0);
            this.AddHistory(this.spareWidthHistories, this.spareWidthValueBox.ValueDouble, this.spareWidthValueBox);
            for (int i = 0; i < 10; i++)
            {
                string key = this.historyKey + i;
                if (Application.Parameters.ContainsKey(key))
                {
                    double spareWidth = Application.Parameters.GetDouble(key, 0.0);
                    this.AddHistory(this.spareWidthHistories, spareWidth, this.spareWidthValueBox);
                }
            }

            this.pitchValueBox.ValueDouble = this.arg.GetPartsParametersDouble("Pitch", 100.0);
            this.AddHistory(this.pitchHistories, this.pitchValueBox.ValueDouble, this.pitchValueBox);
            for (int i = 0; i < 10; i++)
            {
                string key = "Cmd.Parts.SupportCreateWidthDialog.PitchValueHistory." + i;
                if (Application.Parameters.ContainsKey(key))
                {
                    double pitch = Application.Parameters.GetDouble(key, 0.0);
                    this.AddHistory(this.pitchHistories, pitch, this.pitchValueBox);
                }
            }

            this.IsPitch = this.arg.GetPartsParametersBoolean("IsPitch", true);
            // From here on, edits in the dialog raise ParamChanged.
            this.initialize = false;
        }

        public void UpdateParameters()
        {
            this.arg.SetPartsParameters("SpareWidth", this.spareWidthValueBox.ValueDouble);
            this.arg.SetPartsParameters("Pitch", this.pitchValueBox.ValueDouble);
            this.arg.SetPartsParameters("IsPitch", this.IsPitch);
        }

        private void AddHistory(List<double> histories, double height, ValueBox valueBox)
        {
            // Duplicates are decided by exact double equality; moving an existing value to the end
            // tracks recency, e.g. [100, 50] plus 100 becomes [50, 100].
            if (histories.Contains(height))
            {
                histories.Remove(height);
            }
            histories.Add(height);
            // Clearing Items can change the box's value, so the current value is saved and
            // restored afterwards.
            double valueDouble = valueBox.ValueDouble;
            valueBox.Items.Clear();
            List<double> list = new List<double>();
            list.AddRange(histories);
            // The drop-down lists the values in ascending order, while the history itself keeps
            // its recency order.
            list.Sort();
            foreach (double value in list)
            {
                valueBox.Items.Add(value);
            }
            valueBox.ValueDouble = valueDouble;
        }

        private void ParamChanged_Event(object sender, EventArgs e)
        {
            // Runs even while initializing, so the pitch box is enabled only in pitch mode.
            this.pitchValueBox.Enabled = this.IsPitch;
            if (this.initialize)
            {
                return;
            }
            this.raise_ParamChanged(this, e);
        }
    }
}
