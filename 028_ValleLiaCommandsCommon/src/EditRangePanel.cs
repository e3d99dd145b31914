/*
 * The options panel for range editing: three check boxes choose which kinds of entities take part,
 * and two radio buttons choose inside or outside. Two instances can exist at once.
 * InitContextPanel copies the ribbon panel's state into a context panel and links the two through
 * contextRibbon. After that, each change made in the context panel is written back to the ribbon
 * panel, so both show the same options. The choices are persisted under one parameter prefix.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the range edit command (erase, move or copy what a rectangle holds): which kinds
    /// of entities take part (interim lines, architecture, facility) and, for erase, inside or
    /// outside of the rectangle.
    /// </summary>
    public class EditRangePanel : UserControl, ICommandChildPanel
    {
        private CheckBox interimLineCheckBox;
        private CheckBox architectureCheckBox;
        private CheckBox facilityCheckBox;
        private RadioButton insideRadioButton;
        private RadioButton outsideRadioButton;
        /// <summary>
        /// This field is null on the ribbon panel itself, so its handlers forward nothing.
        /// </summary>
        private EditRangePanel contextRibbon = null;    // コンテクストパネルの元のパネル

        public EditRangePanel()
        {
            this.SuspendLayout();
            this.interimLineCheckBox = NewCheckBox("仮線", 4);
            this.architectureCheckBox = NewCheckBox("建築", 84);
            this.facilityCheckBox = NewCheckBox("設備", 164);
            this.insideRadioButton = new RadioButton();
            this.insideRadioButton.Text = "内側";
            this.insideRadioButton.SetBounds(4, 30, 76, 21);
            this.insideRadioButton.Checked = true;
            // Only the inside button has a handler. Checking outside unchecks its sibling inside,
            // which also raises this event, so either choice is forwarded.
            this.insideRadioButton.CheckedChanged += (s, e) => { if (this.contextRibbon != null) this.contextRibbon.EditInside = EditInside; };
            this.outsideRadioButton = new RadioButton();
            this.outsideRadioButton.Text = "外側";
            this.outsideRadioButton.SetBounds(84, 30, 76, 21);
            this.Controls.AddRange(new Control[] { this.interimLineCheckBox, this.architectureCheckBox, this.facilityCheckBox, this.insideRadioButton, this.outsideRadioButton });
            this.Name = "EditRangePanel";
            this.Text = "範囲編集";
            this.Size = new System.Drawing.Size(244, 56);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// All three check boxes share a handler that copies all three states. One handler
        /// therefore keeps the linked panel in step whichever box changes.
        /// </summary>
        private CheckBox NewCheckBox(string text, int left)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Text = text;
            checkBox.Checked = true;
            checkBox.SetBounds(left, 4, 76, 21);
            checkBox.CheckedChanged += (s, e) =>
            {
                if (this.contextRibbon != null)
                {
                    this.contextRibbon.interimLineCheckBox.Checked = this.interimLineCheckBox.Checked;
                    this.contextRibbon.architectureCheckBox.Checked = this.architectureCheckBox.Checked;
                    this.contextRibbon.facilityCheckBox.Checked = this.facilityCheckBox.Checked;
                }
            };
            return checkBox;
        }

        /// <summary>
        /// Move and copy always take the inside of the rectangle, so the inside/outside choice is
        /// offered only for erase.
        /// </summary>
        public void InitPanel(bool moveOrCopy)
        {
            this.insideRadioButton.Visible = !moveOrCopy;
            this.outsideRadioButton.Visible = !moveOrCopy;
        }

        public bool EditInterimLine { get { return this.interimLineCheckBox.Checked; } }
        public bool EditArchitecture { get { return this.architectureCheckBox.Checked; } }
        public bool EditFacility { get { return this.facilityCheckBox.Checked; } }

        /// <summary>
        /// The setter sets both buttons. Setting inside to false alone would leave neither checked.
        /// For example, value false gives inside false and outside true.
        /// </summary>
        public bool EditInside
        {
            get { return this.insideRadioButton.Checked; }
            set
            {
                this.insideRadioButton.Checked = value;
                this.outsideRadioButton.Checked = !value;
            }
        }

        public bool EnableInterimLine { set { this.interimLineCheckBox.Enabled = value; } }
        public bool EnableArchitecture { set { this.architectureCheckBox.Enabled = value; } }
        public bool EnableFacility { set { this.facilityCheckBox.Enabled = value; } }

        /// <summary>
        /// Copies the ribbon panel's choices into this context panel; later edits here go to it.
        /// </summary>
        public void InitContextPanel(EditRangePanel control)
        {
            this.interimLineCheckBox.Checked = control.EditInterimLine;
            this.architectureCheckBox.Checked = control.EditArchitecture;
            this.facilityCheckBox.Checked = control.EditFacility;
            // The enabled states are read from the other panel's controls because the Enable
            // properties have no getter.
            this.interimLineCheckBox.Enabled = control.interimLineCheckBox.Enabled;
            this.architectureCheckBox.Enabled = control.architectureCheckBox.Enabled;
            this.facilityCheckBox.Enabled = control.facilityCheckBox.Enabled;
            // Visibility comes from the ribbon panel because InitPanel was called on it, not on
            // this context panel.
            this.insideRadioButton.Visible = control.insideRadioButton.Visible;
            this.outsideRadioButton.Visible = control.outsideRadioButton.Visible;
            EditInside = control.EditInside;
            // The link is set last, so the CheckedChanged events raised by the copies above are
            // not echoed back to the ribbon panel.
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.EditRangePanel.";
            // When no value has been stored, every kind takes part and the inside is chosen.
            this.interimLineCheckBox.Checked = Parameters.GetBoolean(name + "EditInterimLine", true);
            this.architectureCheckBox.Checked = Parameters.GetBoolean(name + "EditArchitecture", true);
            this.facilityCheckBox.Checked = Parameters.GetBoolean(name + "EditFacility", true);
            EditInside = Parameters.GetBoolean(name + "EditInside", true);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.EditRangePanel.";
            Parameters.set_Boolean(name + "EditInterimLine", EditInterimLine);
            Parameters.set_Boolean(name + "EditArchitecture", EditArchitecture);
            Parameters.set_Boolean(name + "EditFacility", EditFacility);
            Parameters.set_Boolean(name + "EditInside", EditInside);
        }
    }
}
