/*
 * Lets the user override the installation method for created wiring. A check box switches between
 * a caller-supplied default ID and a user choice in a construct-division combo box. While the box
 * is unchecked, the combo shows the default and is disabled. Checking it enables the combo unless
 * the panel is locked, and forced selection keeps it checked and unchangeable. The chosen ID is
 * persisted under one parameter key, where 0 means no override, and each combo selection change is
 * passed on through ConstructDivisionChanged.
 */
namespace ValleLia.Commands.Electric
{
    using static ValleLia.Application;
    using ValleLia.Entities.General;
    using ValleLia.Tools;
    using System;
    using System.Windows.Forms;

    public partial class WiringCreateConstructDivisionPanel : UserControl, ICommandChildPanel
    {
        private Command command;
        /// <summary>
        /// ID the combo falls back to whenever the override check box is unchecked.
        /// </summary>
        private uint defaultConstructDivisionID;
        /// <summary>
        /// Mirrors the last state applied by LockPanel; together with the force flag it decides
        /// which controls may be enabled.
        /// </summary>
        private bool locked;
        private bool forceSelectConstructDivision;

        /// <summary>
        /// Raised from the combo's SelectedIndexChanged, so it also fires when a reset to the
        /// default changes the selection.
        /// </summary>
        public event EventHandler ConstructDivisionChanged;

        public WiringCreateConstructDivisionPanel(Command command)
        {
            // If building the controls or applying the command's settings throws, the half-built
            // control is disposed before the exception is passed on.
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "Installation method";

                this.command = command;
                this.locked = false;

                // The combo's entries come from the command's patterns and setting; a later swap
                // of the setting goes through SetConstructDivisionSetting.
                this.constructDivisionComboBox.Patterns = command.Patterns;
                this.constructDivisionComboBox.ConstructDivisionSetting = command.ConstructDivisionSetting;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        public uint DefaultConstructDivisionID
        {
            get
            {
                return this.defaultConstructDivisionID;
            }
            set
            {
                if (value != this.defaultConstructDivisionID)
                {
                    this.defaultConstructDivisionID = value;
                    // The default is pushed into the combo only while no override is active, so a
                    // choice the user made explicitly survives a change of default.
                    if (!this.constructDivisionCheckBox.Checked)
                    {
                        this.constructDivisionComboBox.SelectedID = this.defaultConstructDivisionID;
                    }
                }
            }
        }

        public bool ForceSelectConstructDivision
        {
            get
            {
                return this.forceSelectConstructDivision;
            }
            set
            {
                this.forceSelectConstructDivision = value;
                // The check box is editable only when neither forced nor locked. Forcing also
                // checks it, which through the CheckedChanged handler enables the combo unless
                // locked; clearing the flag leaves the check state as it is.
                this.constructDivisionCheckBox.Enabled = !value && !this.locked;
                if (value)
                {
                    this.constructDivisionCheckBox.Checked = true;
                }
            }
        }

        public bool OverrideConstructDivision
        {
            get
            {
                return this.constructDivisionCheckBox.Checked;
            }
            set
            {
                // Ignored while the check box is disabled, so a forced or locked state cannot be
                // undone through this property.
                if (this.constructDivisionCheckBox.Enabled)
                {
                    this.constructDivisionCheckBox.Checked = value;
                }
            }
        }

        public uint ConstructDivisionID
        {
            get
            {
                return this.constructDivisionComboBox.SelectedID;
            }
            set
            {
                // Writes are dropped unless an override is active, because an unchecked panel
                // keeps showing the default.
                if (this.constructDivisionCheckBox.Checked)
                {
                    this.constructDivisionComboBox.SelectedID = value;
                }
            }
        }

        public bool LinesFlag
        {
            get
            {
                // Looks up the currently selected ID; an ID with no entry reads as false.
                ConstructDivisionInfo info = this.command.ConstructDivisionSetting.Infos[this.ConstructDivisionID];
                if (info != null)
                {
                    return info.LinesFlag;
                }
                return false;
            }
        }

        public bool Locked
        {
            get
            {
                return this.locked;
            }
        }

        public virtual void AcquireParameters()
        {
            uint id;
            id = Parameters.GetUInt32("Cmd.Facility.WiringCreatContractDivisionPanel.ContractDivisionID", 0);
            // A stored 0 means no override and leaves the combo on the default; any other value
            // checks the box and selects that ID.
            if (id == 0)
            {
                this.constructDivisionCheckBox.Checked = false;
            }
            else
            {
                this.constructDivisionCheckBox.Checked = true;
                this.constructDivisionComboBox.SelectedID = id;
            }

        }

        public virtual void UpdateParameters()
        {
            // Writes 0 when not overriding, so the next AcquireParameters restores an unchecked
            // box rather than pinning the current default ID.
            if (this.constructDivisionCheckBox.Checked)
            {
                Parameters.set_UInt32("Cmd.Facility.WiringCreatContractDivisionPanel.ContractDivisionID", this.constructDivisionComboBox.SelectedID);
            }
            else
            {
                Parameters.set_UInt32("Cmd.Facility.WiringCreatContractDivisionPanel.ContractDivisionID", 0);
            }
        }

        public void LockPanel(bool @lock)
        {
            // Runs only on an actual change. The combo stays usable when forced or checked, but
            // not while locked.
            if (this.locked != @lock)
            {
                this.constructDivisionCheckBox.Enabled = !this.ForceSelectConstructDivision && !@lock;
                this.constructDivisionComboBox.Enabled = (this.ForceSelectConstructDivision || this.constructDivisionCheckBox.Checked) && !@lock;
                this.locked = @lock;
            }
        }

        public void CheckConstructDivisionCheckBox(bool value)
        {
            this.constructDivisionCheckBox.Checked = value;
        }

        public void SetConstructDivisionSetting(ValleLia.Tools.ConstructDivisionSetting setting)
        {
            // The selection is remembered before the list is swapped. It is kept when the new
            // setting still contains it; otherwise the first entry is selected.
            uint pattern = this.constructDivisionComboBox.SelectedID;
            this.constructDivisionComboBox.ConstructDivisionSetting = setting;
            if (this.constructDivisionComboBox.ConstructDivisionSetting.Contains(pattern))
            {
                this.constructDivisionComboBox.SelectedID = pattern;
            }
            else
            {
                this.constructDivisionComboBox.SelectedIndex = 0;
            }
        }

        public bool SetConstructDivisionID(uint constructID)
        {
            // An unknown ID leaves the selection unchanged and returns false; unlike the
            // ConstructDivisionID setter, this works even with the box unchecked.
            if (this.constructDivisionComboBox.ConstructDivisionSetting.Contains(constructID))
            {
                this.constructDivisionComboBox.SelectedID = constructID;
                return true;
            }
            return false;
        }

        private void ConstructDivisionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking returns the combo to the default ID, so the shown value matches the one
            // that will be used.
            this.constructDivisionComboBox.Enabled = this.constructDivisionCheckBox.Checked && !this.locked;
            if (!this.constructDivisionCheckBox.Checked)
            {
                this.constructDivisionComboBox.SelectedID = this.defaultConstructDivisionID;
            }
        }

        private void ConstructDivisionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EventHandler handler = this.ConstructDivisionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
