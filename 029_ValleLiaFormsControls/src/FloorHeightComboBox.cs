/*
 * Pairs a floor picker with a height box so a height can be given relative to a named floor or,
 * through BaseHeight, as an absolute value. A FloorHeightSetting passed to SetFloorHeightSetting
 * supplies the floor names, the current floor and each floor's level. Without a setting the floor
 * list stays empty and heights pass through unchanged. The height drop-down is rebuilt from a
 * history of at most ten values, kept oldest first and listed highest first. Both public events
 * forward their subscriptions straight to the child controls.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
    [Designer(typeof(FloorHeightComboBoxDesigner))]
    public class FloorHeightComboBox : UserControl
    {
        private FlatComboBox comboBoxFloor;

        private ValueBox comboBoxHeight;

        private IContainer components;

        private FloorHeightSetting floorHeightSetting;

        /// <summary>
        /// Oldest entry first; both history methods drop entries from the front once the list grows
        /// past ten.
        /// </summary>
        private List<double> histories;

        [Category("2.値")]
        [Browsable(true)]
        [Description("項目名が切り替わったときに発生するイベントです。")]
        public event EventHandler SelectedChanged
        {
            // The handler is attached to both children, so it runs when either the height value or
            // the floor selection changes, and removing it detaches it from both.
            add
            {
                this.comboBoxHeight.ValueChanged += value;
                this.comboBoxFloor.SelectedChanged += value;
            }
            remove
            {
                this.comboBoxHeight.ValueChanged -= value;
                this.comboBoxFloor.SelectedChanged -= value;
            }
        }

        [Description("ユーザーがフロアを選択したときに発生するイベントです。")]
        [Browsable(true)]
        [Category("2.値")]
        public event EventHandler SelectedFloor
        {
            add
            {
                this.comboBoxFloor.DropDownSelected += value;
            }
            remove
            {
                this.comboBoxFloor.DropDownSelected -= value;
            }
        }

        public FloorHeightComboBox()
        {
            this.InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            this.histories = new List<double>();
        }

        public void AddHeightHistory(double height)
        {
            // Only whole numbers enter the history, so 1500 is recorded while 1500.5 is ignored
            // and nothing changes.
            if ((int)height == height)
            {
                // Re-adding an existing height moves it to the newest end instead of duplicating
                // it: [1000, 2000, 1500] plus 2000 becomes [1000, 1500, 2000], listed as 2000,
                // 1500, 1000.
                if (this.histories.Contains(height))
                {
                    this.histories.Remove(height);
                }
                this.histories.Add(height);
                if (this.histories.Count > 10)
                {
                    int count = this.histories.Count - 10;
                    this.histories.RemoveRange(0, count);
                }
                this.comboBoxHeight.Items.Clear();
                List<double> doubles = new List<double>();
                doubles.AddRange(this.histories);
                doubles.Sort();
                doubles.Reverse();
                foreach (double current in doubles)
                {
                    this.comboBoxHeight.Items.Add(current.ToString());
                }
            }
        }

        public double BaseHeightFloorLock
        {
            set
            {
                FloorHeightSetting floorHeightSetting = this.floorHeightSetting;
                if (floorHeightSetting != null)
                {
                    // The height is corrected against the selected floor before it is shown; with
                    // no setting it is used as given.
                    value = floorHeightSetting.GetReviceHeightFromFloor(value, this.FloorName);
                }
                this.FloorHeight = value;
            }
        }

        private void dispose()
        {
            IContainer components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
        }

        public string FloorName
        {
            get
            {
                if (this.comboBoxFloor.Selected != -1)
                {
                    string str = this.comboBoxFloor.Items[this.comboBoxFloor.Selected];
                    return str;
                }
                // An empty string, not null, when no floor is selected.
                return "";
            }
            set
            {
                // An unknown name falls back to the setting's current floor, then to the first
                // floor if the list has any; with an empty list the negative index stays, so
                // nothing is selected.
                int index = this.comboBoxFloor.IndexOf(value);
                if (index < 0)
                {
                    FloorHeightSetting floorHeightSetting = this.floorHeightSetting;
                    if (floorHeightSetting != null)
                    {
                        index = this.comboBoxFloor.IndexOf(floorHeightSetting.CurrentFloorName);
                    }
                    if (index < 0)
                    {
                        int count;
                        if (this.comboBoxFloor.Items.Count <= 0)
                        {
                            count = index;
                        }
                        else
                        {
                            count = 0;
                        }
                        index = count;
                    }
                }
                this.comboBoxFloor.Selected = index;
            }
        }

        public double FloorHeight
        {
            get
            {
                double valueDouble = this.comboBoxHeight.ValueDouble;
                return valueDouble;
            }
            set
            {
                // A height that matches a drop-down entry selects that entry; otherwise the number
                // is written into the box directly.
                int index = this.comboBoxHeight.Items.IndexOf(value);
                if (index >= 0)
                {
                    this.comboBoxHeight.SelectedIndex = index;
                }
                else
                {
                    this.comboBoxHeight.ValueDouble = value;
                }
            }
        }

        public double[] GetHeightHistory()
        {
            double[] array = this.histories.ToArray();
            return array;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FloorHeightComboBox));
            this.comboBoxFloor = new FlatComboBox();
            this.comboBoxHeight = new ValueBox();
            base.SuspendLayout();
            componentResourceManager.ApplyResources(this.comboBoxFloor, "comboBoxFloor");
            this.comboBoxFloor.ItemImageKeyArray = new string[0];
            this.comboBoxFloor.ItemWidth = 60;
            this.comboBoxFloor.Name = "comboBoxFloor";
            componentResourceManager.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
            this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.Style = ValueBoxStyle.ComboBox;
            this.comboBoxHeight.ValueType = ValueType.Double;
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxHeight);
            this.Controls.Add(this.comboBoxFloor);
            this.Name = "FloorHeightComboBox";
            base.ResumeLayout(false);
        }

        public void SetFloorHeightSetting(FloorHeightSetting setting)
        {
            // The list is cleared before the null check, so passing null empties the floors and
            // detaches the setting.
            this.comboBoxFloor.Items.Clear();
            this.floorHeightSetting = setting;
            if (setting != null && setting.FloorCount > 0)
            {
                FloorHeightSetting floorHeightSetting = this.floorHeightSetting;
                this.comboBoxFloor.Items.AddRange(floorHeightSetting.GetNamesArray());
                int currentFloorNo = this.floorHeightSetting.CurrentFloorNo;
                if (currentFloorNo >= 0)
                {
                    // The index counts from the far end of the name list: with 5 floors and
                    // current floor number 1, entry 5 - 1 - 1 = 3 is selected.
                    int floorCount = this.floorHeightSetting.FloorCount - currentFloorNo - 1;
                    this.comboBoxFloor.Selected = floorCount;
                }
            }
        }

        public void SetHeightHistory(double[] heights)
        {
            // Unlike AddHeightHistory, this keeps fractional and duplicate values as given; only
            // the cap of ten is applied.
            this.histories.Clear();
            foreach (double value in heights)
            {
                this.histories.Add(value);
            }
            if (this.histories.Count == 0)
            {
                // An empty input still leaves a single 0 entry, so the drop-down always has an
                // item.
                this.histories.Add(0);
            }
            if (this.histories.Count > 10)
            {
                int count = this.histories.Count - 10;
                this.histories.RemoveRange(0, count);
            }
            this.comboBoxHeight.Items.Clear();
            List<double> doubles = new List<double>();
            doubles.AddRange(histories);
            doubles.Sort();
            doubles.Reverse();
            foreach (double height in doubles)
            {
                comboBoxHeight.Items.Add(height.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes the base disposal run even if disposing the components
                // container throws.
                try
                {
                    dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        public double BaseHeight
        {
            get
            {
                double level = 0;
                // The floor level is added only when a setting exists and the selection is a valid
                // index; otherwise the level stays 0. A floor at level 3000 with a height of 500
                // gives 3500.
                if (this.floorHeightSetting != null && 0 <= this.comboBoxFloor.Selected)
                {
                    if (this.comboBoxFloor.Selected < this.comboBoxFloor.Items.Count)
                    {
                        floorHeightSetting.GetFloorLevel(this.comboBoxFloor.Items[this.comboBoxFloor.Selected], ref level);
                    }
                }
                double floorHeight = this.FloorHeight + level;
                return floorHeight;
            }
            set
            {
                FloorHeightSetting floorHeightSetting = this.floorHeightSetting;
                string floorName = "";
                double height = value;
                // GetReviceHeight splits the absolute value into a floor name and a height above
                // that floor. A negative result, or a missing setting, clears the floor selection
                // and keeps the value as the height.
                if (floorHeightSetting != null && 0 <= floorHeightSetting.GetReviceHeight(value, ref floorName, ref height))
                {
                    this.comboBoxFloor.Selected = this.comboBoxFloor.Items.IndexOf(floorName);
                }
                else
                {
                    this.comboBoxFloor.Selected = -1;
                }
                this.FloorHeight = height;
            }
        }
    }
}
