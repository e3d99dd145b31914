/*
 * Lets the user choose which kinds of B-LOOP data to bring in, whether to load or reference them,
 * and whether same-named items are overwritten or aliased. Stored choices reach the controls only
 * through AcquireParameters and are written back only by UpdateParameters; this form calls neither
 * itself. The public properties read and write the controls directly. A child load-room settings
 * dialog is owned here, opened from the settings button, and its results are exposed as read-only
 * pass-throughs. CheckedChanged handlers keep the OK and settings buttons enabled in step with the
 * check boxes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
    public partial class RoomSpecificationFromBLoopDataTypeSelectDialog : Form
    {
        /// <summary>
        /// Created once in the constructor and reused on every settings click. A form shown with
        /// ShowDialog is hidden rather than disposed when it closes, so the instance and its
        /// control values survive between openings.
        /// </summary>
        private RoomSpecificationFromBLoopLoadRoomSettingDialog loadRoomSettingDialog;

        public RoomSpecificationFromBLoopDataTypeSelectDialog()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            //
            // Add any constructor code after InitializeComponent call.
            //
            DpiHelper.SetupDefaultFont(this);

            FormBorderStyle = FormBorderStyle.FixedDialog;

            this.loadRoomSettingDialog = new RoomSpecificationFromBLoopLoadRoomSettingDialog();
        }

        public bool RoomSpecification
        {
            get
            {
                return roomSpecificationCheckBox.Checked;
            }
            set
            {
                roomSpecificationCheckBox.Checked = value;
            }
        }

        public bool AirConditionSpecification
        {
            get
            {
                return airConditionSpecificationCheckBox.Checked;
            }
            set
            {
                airConditionSpecificationCheckBox.Checked = value;
            }
        }

        public bool AirConditionLoadCalculationResults
        {
            get
            {
                return airConditionLoadCalculationResultsCheckBox.Checked;
            }
            set
            {
                airConditionLoadCalculationResultsCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Setting this to false only unchecks the load button. WinForms does not check the other
        /// button of the group for you, which is why AcquireParameters also sets IsReference;
        /// IsOverWrite and IsAlias are paired the same way.
        /// </summary>
        public bool IsLoad
        {
            get
            {
                return loadRadioButton.Checked;
            }
            set
            {
                loadRadioButton.Checked = value;
            }
        }

        public bool IsOverWrite
        {
            get
            {
                return overwriteRadioButton.Checked;
            }
            set
            {
                overwriteRadioButton.Checked = value;
            }
        }

        public bool LoadRoom
        {
            get
            {
                return loadRoomCheckBox.Checked;
            }
            set
            {
                loadRoomCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// These read straight from the settings dialog's controls, so they return whatever that
        /// dialog last held, whether loaded by AcquireParameters or edited in it.
        /// </summary>
        public string LayerName => loadRoomSettingDialog.LayerName;
        public bool IsLoadToRoom => loadRoomSettingDialog.IsLoadToRoom;
        public bool AddBLoopSuffix => loadRoomSettingDialog.AddBLoopSuffix;

        public bool DesignOutdoorCondition
        {
            get
            {
                return designOutdoorConditionCheckBox.Checked;
            }
            set
            {
                designOutdoorConditionCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// This and IsAlias are write-only and exist only to check the second radio button when the
        /// stored flag is false. They are not persisted, since they follow from IsLoad and
        /// IsOverWrite.
        /// </summary>
        private bool IsReference
        {
            set
            {
                referenceRadioButton.Checked = value;
            }
        }

        private bool IsAlias
        {
            set
            {
                aliasRadioButton.Checked = value;
            }
        }

        public void AcquireParameters()
        {
            // Each key is this prefix plus the property name taken with nameof, so renaming a
            // property changes its key and loses its saved value. A missing key falls back to
            // true.
            var key = "Cmd.Drawing.RoomSpecificationFromBLoopDataTypeSelectDialog.";

            this.RoomSpecification = Parameters.GetBoolean(key + nameof(this.RoomSpecification), true);
            this.AirConditionSpecification = Parameters.GetBoolean(key + nameof(this.AirConditionSpecification), true);
            this.AirConditionLoadCalculationResults = Parameters.GetBoolean(key + nameof(this.AirConditionLoadCalculationResults), true);
            this.IsLoad = Parameters.GetBoolean(key + nameof(this.IsLoad), true);
            this.IsReference = this.IsLoad == false;
            this.LoadRoom = Parameters.GetBoolean(key + nameof(this.LoadRoom), true);
            this.DesignOutdoorCondition = Parameters.GetBoolean(key + nameof(this.DesignOutdoorCondition), true);
            this.IsOverWrite = Parameters.GetBoolean(key + nameof(this.IsOverWrite), true);
            this.IsAlias = this.IsOverWrite == false;

            // Also loads the settings dialog's stored values, so the pass-through properties are
            // filled even if its button is never clicked.
            loadRoomSettingDialog.AcquireParameters();

            // Needed because setting LoadRoom raises CheckedChanged only when the value changes.
            // If it stays at the designer's unchecked state, no event would update the button.
            UpdateLoadRoomSettingButtonEnabled();
        }

        public void UpdateParameters()
        {
            var key = "Cmd.Drawing.RoomSpecificationFromBLoopDataTypeSelectDialog.";

            Parameters.set_Boolean(key + nameof(this.RoomSpecification), this.RoomSpecification);
            Parameters.set_Boolean(key + nameof(this.AirConditionSpecification), this.AirConditionSpecification);
            Parameters.set_Boolean(key + nameof(this.AirConditionLoadCalculationResults), this.AirConditionLoadCalculationResults);
            Parameters.set_Boolean(key + nameof(this.IsLoad), this.IsLoad);
            Parameters.set_Boolean(key + nameof(this.LoadRoom), this.LoadRoom);
            Parameters.set_Boolean(key + nameof(this.DesignOutdoorCondition), this.DesignOutdoorCondition);
            Parameters.set_Boolean(key + nameof(this.IsOverWrite), this.IsOverWrite);
        }

        private void UpdateLoadRoomSettingButtonEnabled()
        {
            loadRoomSettingButton.Enabled = loadRoomCheckBox.Checked;
        }

        private void UpdateOkButtonEnabled()
        {
            // OK stays enabled while at least one of the five data kinds is chosen, and the radio
            // buttons play no part. For example, clearing all five boxes disables it.
            okButton.Enabled = RoomSpecification || AirConditionSpecification || AirConditionLoadCalculationResults || LoadRoom || DesignOutdoorCondition;
        }

        private void TypeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateOkButtonEnabled();
        }

        private void LoadRoomCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLoadRoomSettingButtonEnabled();
            UpdateOkButtonEnabled();
        }

        private void LoadRoomSettingButton_ButtonClick(object sender, EventArgs e)
        {
            // Reloads the stored values first, so edits left over from an earlier cancelled
            // opening are replaced by what was last saved.
            loadRoomSettingDialog.AcquireParameters();

            // Only OK writes the settings back; cancelling leaves the store unchanged.
            if (loadRoomSettingDialog.ShowDialog() != DialogResult.OK)
                return;

            loadRoomSettingDialog.UpdateParameters();
        }
    }
}
