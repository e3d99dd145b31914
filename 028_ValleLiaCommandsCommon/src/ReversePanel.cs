/*
 * Shows three radio buttons for the mirror type and a check box for mirroring parts. Changes are
 * reported through ValueChanged, or, on a context copy, by writing both values into the ribbon
 * panel bound by InitContextPanel. The same class serves the reverse and the reverse copy
 * commands. copyMode only changes the title and the parameter key prefix, so the two commands keep
 * separate stored settings.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the reverse (mirror) command: RadioType 0 mirrors left-right about a vertical line
    /// through the picked point, 1 up-down about a horizontal line, 2 about a line through two
    /// picked points; PartsReverse mirrors the parts' own shapes as well.
    /// </summary>
    public class ReversePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler ValueChanged;

        /// <summary>
        /// This is fixed at construction; Key depends on it.
        /// </summary>
        private readonly bool copyMode;
        private RadioButton[] typeButtons;
        private CheckBox partsReverseCheckBox;
        /// <summary>
        /// This is null on the ribbon panel; once set, OnValueChanged forwards to it instead of
        /// raising ValueChanged.
        /// </summary>
        private ReversePanel contextRibbon = null;  // コンテクストパネルの元のパネル

        public ReversePanel() : this(false)
        {
        }

        /// <param name="copyMode">True for the reverse copy command, which keeps its own settings.</param>
        public ReversePanel(bool copyMode)
        {
            this.copyMode = copyMode;
            this.SuspendLayout();
            string[] texts = { "左右反転", "上下反転", "2点指定" };
            this.typeButtons = new RadioButton[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                RadioButton button = new RadioButton();
                button.Text = texts[i];
                button.SetBounds(4 + i * 92, 4, 88, 21);
                // Moving from one radio button to another raises CheckedChanged on both. The
                // unchecked one is filtered out, so one choice gives one notification.
                button.CheckedChanged += (s, e) => { if (((RadioButton)s).Checked) OnValueChanged(e); };
                this.typeButtons[i] = button;
            }
            // This runs before anything can subscribe to ValueChanged, so it reports nothing.
            this.typeButtons[0].Checked = true;
            this.partsReverseCheckBox = new CheckBox();
            this.partsReverseCheckBox.Text = "部品も反転";
            this.partsReverseCheckBox.SetBounds(4, 30, 120, 21);
            this.partsReverseCheckBox.CheckedChanged += (s, e) => OnValueChanged(e);
            this.Controls.AddRange(this.typeButtons);
            this.Controls.Add(this.partsReverseCheckBox);
            this.Name = "ReversePanel";
            this.Text = copyMode ? "反転複写" : "反転";
            this.Size = new System.Drawing.Size(284, 56);
            this.ResumeLayout(false);
        }

        private void OnValueChanged(EventArgs e)
        {
            // Both values are copied whichever one changed. The ribbon panel's controls react only
            // to the value that actually differs.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.RadioType = RadioType;
                this.contextRibbon.PartsReverse = PartsReverse;
                return;
            }
            ValueChanged?.Invoke(this, e);
        }

        public int RadioType
        {
            get
            {
                // Returns the index of the first checked button, or 0 if none is checked.
                for (int i = 0; i < this.typeButtons.Length; i++)
                {
                    if (this.typeButtons[i].Checked)
                    {
                        return i;
                    }
                }
                return 0;
            }
            set
            {
                // Out-of-range values are ignored and the current choice is kept; for example, a
                // stored 5 leaves the previous type selected.
                if (value >= 0 && value < this.typeButtons.Length)
                {
                    this.typeButtons[value].Checked = true;
                }
            }
        }

        public bool PartsReverse
        {
            get { return this.partsReverseCheckBox.Checked; }
            set { this.partsReverseCheckBox.Checked = value; }
        }

        /// <summary>
        /// Copies the ribbon panel's values into this context panel; later edits here go to it.
        /// </summary>
        public void InitContextPanel(ReversePanel control)
        {
            // contextRibbon is assigned after the copies, so they do not write back into the
            // ribbon panel.
            RadioType = control.RadioType;
            PartsReverse = control.PartsReverse;
            this.contextRibbon = control;
        }

        private string Key
        {
            // The two prefixes keep the reverse and reverse copy settings apart in Parameters.
            get { return this.copyMode ? "CmdPanel.Common.ReverseCopyPanel." : "CmdPanel.Common.ReversePanel."; }
        }

        public virtual void AcquireParameters()
        {
            RadioType = Parameters.GetInt32(Key + "RadioType", 0);
            PartsReverse = Parameters.GetBoolean(Key + "PartsReverse", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Int32(Key + "RadioType", RadioType);
            Parameters.set_Boolean(Key + "PartsReverse", PartsReverse);
        }
    }
}
