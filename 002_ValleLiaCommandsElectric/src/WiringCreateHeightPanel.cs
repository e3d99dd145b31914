/*
 * Edits the height at which wiring is created, either as a floor-based height picked in a
 * floor-height combo box or as an offset from a room's ceiling or floor. Values are kept in the
 * command's parameters per construct division. Changing ConstructDivisionID saves the fields under
 * the old ID and then reloads them under the new one, while the floor/room mode and the height
 * history are shared by all IDs. For relative-height divisions, the floor height is recomputed
 * from the floor settings when the selected floor name changes or OnConstructDivisionChanged runs.
 * Mode switches raise HeightTypeChanged, and changes reported by the floor-height combo raise
 * HeightChanged.
 */
namespace ValleLia.Commands.Electric
{
    using static ValleLia.Application;
    using ValleLia.Entities.General;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public partial class WiringCreateHeightPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {
        private Command command;
        /// <summary>
        /// ID whose saved values the fields currently show; UpdateParameters writes nothing while
        /// it is 0.
        /// </summary>
        private uint constructDivisionID;
        private bool locked;
        /// <summary>
        /// Last floor name seen by the combo handler; it starts null, so the first non-null name
        /// counts as a floor change.
        /// </summary>
        private string prevFloorHeightComboBoxFloorName;

        /// <summary>
        /// Raised once per mode switch, from the radio button that became checked.
        /// </summary>
        public event EventHandler HeightTypeChanged;
        
        /// <summary>
        /// Raised by OnHeightChanged after each SelectedChanged of the floor-height combo.
        /// </summary>
        public event EventHandler HeightChanged;

        public WiringCreateHeightPanel(Command command)
        {
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "Height";

                this.command = command;
                this.locked = false;

                this.floorHeightComboBox.SetFloorHeightSetting(command.FloorHeightSetting);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        public uint ConstructDivisionID
        {
            get
            {
                return this.constructDivisionID;
            }
            set
            {
                // The order matters. Saving must still use the old ID in its keys, and
                // AcquireParameters both builds its keys and computes default floor heights from
                // the new ID.
                if (value != this.constructDivisionID)
                {
                    this.UpdateParameters();
                    this.constructDivisionID = value;
                    this.AcquireParameters();
                }
            }
        }

        public bool IsFloor
        {
            get
            {
                return this.floorRadioButton.Checked;
            }
            set
            {
                // Setting false selects room mode; IsRoom is the exact mirror of this property.
                this.floorRadioButton.Checked = value;
                this.roomRadioButton.Checked = !value;
            }
        }

        public bool IsRoom
        {
            get
            {
                return this.roomRadioButton.Checked;
            }
            set
            {
                this.floorRadioButton.Checked = !value;
                this.roomRadioButton.Checked = value;
            }
        }

        public string FloorName
        {
            get
            {
                return this.floorHeightComboBox.FloorName;
            }
            set
            {
                this.floorHeightComboBox.FloorName = value;
            }
        }

        public double FloorHeight
        {
            get
            {
                return this.floorHeightComboBox.FloorHeight;
            }
            set
            {
                this.floorHeightComboBox.FloorHeight = value;
            }
        }

        public bool IsCeiling
        {
            get
            {
                // Index 0 of the room base list counts as ceiling and any other index as floor;
                // the list items come from resources.
                return this.roomBaseValueBox.SelectedIndex == 0;
            }
            set
            {
                if (value)
                {
                    this.roomBaseValueBox.SelectedIndex = 0;
                }
                else
                {
                    this.roomBaseValueBox.SelectedIndex = 1;
                }
            }
        }

        public double RoomOffset
        {
            get
            {
                return this.roomHeightValueBox.ValueDouble;
            }
            set
            {
                this.roomHeightValueBox.ValueDouble = value;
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
            string prefix = "Cmd.Facility.WiringCreatHeightPanel";
            // IsFloor and the History entries use only the prefix and are shared across divisions,
            // while the other keys include the ID: for ID 3 the height key is
            // Cmd.Facility.WiringCreatHeightPanel.3.FloorHeight.
            string heightGrouActivy = prefix + "." + this.constructDivisionID.ToString();

            this.IsFloor = this.command.Parameters.GetBoolean(prefix + ".IsFloor", true);
            // Without a saved value, the floor height defaults from the settings' current floor
            // name, not from the floor name shown in the combo.
            this.FloorHeight = this.command.Parameters.GetDouble(heightGrouActivy + ".FloorHeight", this.GetDefaultFloorHeight(this.command.FloorHeightSetting.CurrentFloorName));
            this.IsCeiling = this.command.Parameters.GetBoolean(heightGrouActivy + ".IsCeiling", true);
            this.RoomOffset = this.command.Parameters.GetDouble(heightGrouActivy + ".RoomOffset", 0.0);

            List<double> heights = new List<double>(10);

            // Up to ten History slots are read and missing keys are skipped, so saved slots 0, 2
            // and 5 come back as a three-item list.
            for (int i = 0; i < 10; i++)
            {
                if (this.command.Parameters.ContainsKey(prefix + ".History" + i.ToString()))
                {
                    heights.Add(this.command.Parameters.GetDouble(prefix + ".History" + i.ToString(), 0.0));
                }
            }
            this.floorHeightComboBox.SetHeightHistory(heights.ToArray());
        }

        public virtual void UpdateParameters()
        {
            uint id = this.constructDivisionID;

            // Values shown for ID 0 are not saved here, so they come back from defaults on the
            // next load.
            if (id != 0)
            {
                string prefix = "Cmd.Facility.WiringCreatHeightPanel";
                string heightGrouActivy = prefix + "." + id.ToString();

                this.command.Parameters.set_Boolean(prefix + ".IsFloor", this.IsFloor);
                this.command.Parameters.set_Double(heightGrouActivy + ".FloorHeight", this.FloorHeight);
                this.command.Parameters.set_Boolean(heightGrouActivy + ".IsCeiling", this.IsCeiling);
                this.command.Parameters.set_Double(heightGrouActivy + ".RoomOffset", this.RoomOffset);

                double[] heights = this.floorHeightComboBox.GetHeightHistory();

                // History is written to slots 0 onward in the combo's order, the same slot names
                // AcquireParameters reads back.
                for (int i = 0; i < heights.Length; ++i)
                {
                    double height = heights[i];
                    this.command.Parameters.set_Double(prefix + ".History" + i.ToString(), height);
                }
            }
        }

        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Applies a base floor chosen elsewhere to the combo.
            this.FloorName = baseFloor;
        }

        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // Reports the combo's floor name back through the ref argument.
            baseFloor = this.FloorName;
        }

        public void UpdateHistories()
        {
            // Only floor mode adds to the history, using the combo's current height.
            if (this.IsFloor)
            {
                this.floorHeightComboBox.AddHeightHistory(this.floorHeightComboBox.FloorHeight);
            }
        }

        public double[] GetHistories()
        {
            return this.floorHeightComboBox.GetHeightHistory();
        }

        public void LockPanel(bool @lock)
        {
            // Acts only on a real change. The radio buttons follow the lock, while each mode's
            // inputs are enabled or disabled to match the checked radio button.
            if (this.locked != @lock)
            {
                this.floorRadioButton.Enabled = !@lock;
                this.roomRadioButton.Enabled = !@lock;
                this.floorHeightComboBox.Enabled = this.floorRadioButton.Checked;
                this.roomBaseValueBox.Enabled = this.roomRadioButton.Checked;
                this.roomHeightValueBox.Enabled = this.roomRadioButton.Checked;
                this.locked = @lock;
            }
        }

        private void UpdateFloorHeightForConstructDivision()
        {
            uint id = this.constructDivisionID;
            ConstructDivisionInfo cdinfo = this.command.ConstructDivisionSetting.Infos[id];
            // Only relative-height divisions get a recomputed height; for other types or IDs with
            // no entry, the current value is kept.
            if (cdinfo != null && cdinfo.Type == ConstructDivisionInfo.HeightType.RelativeHeight)
            {
                this.floorHeightComboBox.FloorHeight = this.GetDefaultFloorHeight(this.floorHeightComboBox.FloorName);
            }
        }

        private double GetDefaultFloorHeight(string baseFloorName)
        {
            // ID 0 gives 0.
            double result = 0.0;

            uint id = this.constructDivisionID; 
            if (id > 0)
            {
                if (this.command.ConstructDivisionSetting.Infos[id].Type == ConstructDivisionInfo.HeightType.RelativeHeight)
                {
                    // For relative heights, the height of the base floor is read, or that of the
                    // previous floor in the order when the base floor is last, and the division's
                    // FloorHeight is then subtracted. With three floors and the base at index 2,
                    // index 1 is read; if that gives 3000 and FloorHeight is 500, the result is
                    // 2500.
                    int floorIndex = this.command.FloorHeightSetting.GetOrderIndex(baseFloorName);
                    if (floorIndex + 1 < this.command.FloorHeightSetting.FloorCount)
                    {
                        this.command.FloorHeightSetting.GetFloorHeight(this.command.FloorHeightSetting.get_FloorName(floorIndex), ref result);
                    }
                    else
                    {
                        this.command.FloorHeightSetting.GetFloorHeight(this.command.FloorHeightSetting.get_FloorName(floorIndex - 1), ref result);
                    }

                    result -= this.command.ConstructDivisionSetting.Infos[id].FloorHeight;
                }
                else
                {
                    // Other height types use the division's fixed Height directly.
                    result = this.command.ConstructDivisionSetting.Infos[id].Height;
                }
            }

            return result;
        }

        private void FloorRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both buttons fire CheckedChanged on a switch; returning for the unchecked one makes
            // HeightTypeChanged fire once.
            if (!this.floorRadioButton.Checked)
            {
                return;
            }

            this.floorHeightComboBox.Enabled = true;
            this.roomBaseValueBox.Enabled = false;
            this.roomHeightValueBox.Enabled = false;

            EventHandler handler = this.HeightTypeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RoomRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.roomRadioButton.Checked)
            {
                return;
            }

            this.floorHeightComboBox.Enabled = false;
            this.roomBaseValueBox.Enabled = true;
            this.roomHeightValueBox.Enabled = true;

            EventHandler handler = this.HeightTypeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void FloorHeightComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // The height is recomputed only when the floor name actually changed, so a height the
            // user typed for the same floor is not overwritten; HeightChanged fires in both cases.
            if (this.prevFloorHeightComboBoxFloorName != this.floorHeightComboBox.FloorName)
            {
                this.UpdateFloorHeightForConstructDivision();
                this.prevFloorHeightComboBoxFloorName = this.floorHeightComboBox.FloorName;
            }
            this.OnHeightChanged();
        }

        private void RoomBaseValueBox_ValueChanged(object sender, EventArgs e)
        {
            this.OnHeightChanged();
        }

        private void RoomHeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            this.OnHeightChanged();
        }

        private void OnHeightChanged()
        {
            EventHandler handler = this.HeightChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the event-handler signature, so it can be attached to a construct-division change
        /// event. It uses the ID already stored in ConstructDivisionID, so that property must be
        /// set before this runs for the new division to take effect.
        /// </summary>
        public void OnConstructDivisionChanged(object sender, EventArgs e)
        {
            this.UpdateFloorHeightForConstructDivision();
        }
    }
}
