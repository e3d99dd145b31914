using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Height panel of paste: the pasted entities are placed at a floor plus a height
    /// (IsHeightEnable), or at the floor or ceiling of the room under the cursor plus an offset
    /// (IsRoomHeight), or where they are picked. The settings are kept per command key
    /// ("Paste", "Library").
    /// </summary>
    public class PasteHeightPanel : UserControl, ICommandChildPanel
    {
        public event EventHandler PanelChanged;

        private readonly FloorHeightSetting floorHeightSetting;
        private readonly string commandKey;
        private CheckBox heightCheckBox;
        private ComboBox floorComboBox;
        private NumericUpDown heightBox;
        private CheckBox roomCheckBox;
        private ComboBox roomBaseComboBox;
        private NumericUpDown offsetBox;
        private bool heightSet = false;
        private bool noRoomHeight = false;
        private bool skipEvent = false;
        private PasteHeightPanel ribbonPanel = null;    // コンテクストパネルの元のパネル

        /// <param name="roomParameter">"RoomData" with, after ',' ':' or '=', "Ceiling" and an offset: starts with the room height on.</param>
        public PasteHeightPanel(FloorHeightSetting floorHeightSetting, string commandKey, string roomParameter)
        {
            this.floorHeightSetting = floorHeightSetting;
            this.commandKey = commandKey;
            InitializeComponent();
            AcquireParameters();
            if (!string.IsNullOrEmpty(roomParameter))
            {
                this.skipEvent = true;
                this.roomCheckBox.Checked = true;
                foreach (string token in roomParameter.Split(',', ':', '=', '|'))
                {
                    double offset;
                    if (token == "Ceiling")
                    {
                        this.roomBaseComboBox.SelectedIndex = 1;
                    }
                    else if (token == "Floor")
                    {
                        this.roomBaseComboBox.SelectedIndex = 0;
                    }
                    else if (double.TryParse(token, out offset))
                    {
                        SetValue(this.offsetBox, offset);
                    }
                }
                this.skipEvent = false;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.heightCheckBox = new CheckBox();
            this.heightCheckBox.Text = "高さ指定";
            this.heightCheckBox.SetBounds(4, 4, 90, 21);
            this.floorComboBox = new ComboBox();
            this.floorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.floorComboBox.SetBounds(98, 4, 80, 21);
            if (this.floorHeightSetting != null)
            {
                this.floorComboBox.Items.AddRange(this.floorHeightSetting.GetNamesArray());
            }
            if (this.floorComboBox.Items.Count > 0)
            {
                this.floorComboBox.SelectedIndex = 0;
            }
            this.heightBox = NewValueBox(182, 4);
            this.heightBox.ValueChanged += (s, e) => { if (!this.skipEvent) this.heightSet = true; };
            this.roomCheckBox = new CheckBox();
            this.roomCheckBox.Text = "部屋高さ";
            this.roomCheckBox.SetBounds(4, 30, 90, 21);
            this.roomBaseComboBox = new ComboBox();
            this.roomBaseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.roomBaseComboBox.Items.AddRange(new object[] { "床", "天井" });
            this.roomBaseComboBox.SelectedIndex = 0;
            this.roomBaseComboBox.SetBounds(98, 30, 80, 21);
            this.offsetBox = NewValueBox(182, 30);
            this.heightCheckBox.CheckedChanged += (s, e) => { if (this.heightCheckBox.Checked) this.roomCheckBox.Checked = false; OnChanged(e); };
            this.roomCheckBox.CheckedChanged += (s, e) => { if (this.roomCheckBox.Checked) this.heightCheckBox.Checked = false; OnChanged(e); };
            this.floorComboBox.SelectedIndexChanged += (s, e) => OnChanged(e);
            this.roomBaseComboBox.SelectedIndexChanged += (s, e) => OnChanged(e);
            this.Controls.AddRange(new Control[] { this.heightCheckBox, this.floorComboBox, this.heightBox, this.roomCheckBox, this.roomBaseComboBox, this.offsetBox });
            this.Name = "PasteHeightPanel";
            this.Text = "高さ";
            this.Size = new System.Drawing.Size(270, 56);
            this.ResumeLayout(false);
        }

        private NumericUpDown NewValueBox(int left, int top)
        {
            NumericUpDown box = new NumericUpDown();
            box.DecimalPlaces = 1;
            box.Minimum = -1000000;
            box.Maximum = 1000000;
            box.SetBounds(left, top, 80, 21);
            box.ValueChanged += (s, e) => OnChanged(e);
            return box;
        }

        private static void SetValue(NumericUpDown box, double value)
        {
            box.Value = System.Math.Max(box.Minimum, System.Math.Min(box.Maximum, (decimal)value));
        }

        /// <summary>A context copy hands its values to the ribbon panel, which notifies the command.</summary>
        private void OnChanged(EventArgs e)
        {
            if (this.skipEvent)
            {
                return;
            }
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.CopyFrom(this);
                return;
            }
            PanelChanged?.Invoke(this, e);
        }

        private void CopyFrom(PasteHeightPanel panel)
        {
            this.heightCheckBox.Checked = panel.heightCheckBox.Checked;
            if (panel.floorComboBox.SelectedIndex < this.floorComboBox.Items.Count)
            {
                this.floorComboBox.SelectedIndex = panel.floorComboBox.SelectedIndex;
            }
            this.heightBox.Value = panel.heightBox.Value;
            this.roomCheckBox.Checked = panel.roomCheckBox.Checked;
            this.roomBaseComboBox.SelectedIndex = panel.roomBaseComboBox.SelectedIndex;
            this.offsetBox.Value = panel.offsetBox.Value;
            this.heightSet = panel.heightSet;
        }

        /// <summary>The key the settings are kept under.</summary>
        public string CommandKey
        {
            get { return this.commandKey; }
        }

        public string FloorName
        {
            get { return (this.floorComboBox.SelectedItem as string) ?? ""; }
        }

        /// <summary>True when the entities go to the chosen floor plus the height.</summary>
        public bool IsHeightEnable()
        {
            return this.heightCheckBox.Checked;
        }

        /// <summary>True until a height is set, by the user or by SetHeight.</summary>
        public bool IsNoHeightSet()
        {
            return !this.heightSet;
        }

        /// <summary>The absolute height: the level of the floor plus the height over it.</summary>
        public double GetHeight()
        {
            double height = (double)this.heightBox.Value;
            if (this.floorHeightSetting != null && FloorName.Length > 0)
            {
                return this.floorHeightSetting.GetHeight(FloorName, height);
            }
            return height;
        }

        /// <summary>Shows an absolute height as the height over the chosen floor.</summary>
        public void SetHeight(double height)
        {
            double value = height;
            if (this.floorHeightSetting != null && FloorName.Length > 0)
            {
                value = this.floorHeightSetting.GetReviceHeightFromFloor(height, FloorName);
            }
            this.skipEvent = true;
            SetValue(this.heightBox, value);
            this.skipEvent = false;
            this.heightSet = true;
        }

        /// <summary>True when the height comes from the room under the cursor (not while NoRoomHeight is on).</summary>
        public bool IsRoomHeight
        {
            get { return this.roomCheckBox.Checked && !this.noRoomHeight; }
        }

        public bool IsCeiling
        {
            get { return this.roomBaseComboBox.SelectedIndex == 1; }
        }

        public double OffsetHeight
        {
            get { return (double)this.offsetBox.Value; }
        }

        /// <summary>Turns the room height off for a while (during the paste of an edited part) and on again.</summary>
        public void NoRoomHeight(bool noRoomHeight)
        {
            this.noRoomHeight = noRoomHeight;
        }

        /// <summary>
        /// Makes this panel the context copy of the ribbon panel: it takes the ribbon panel's
        /// values, and later edits here go to it.
        /// </summary>
        public void SetRibbonPanel(PasteHeightPanel panel)
        {
            this.skipEvent = true;
            CopyFrom(panel);
            this.skipEvent = false;
            this.ribbonPanel = panel;
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.PasteHeightPanel." + this.commandKey + ".";
            this.skipEvent = true;
            this.heightCheckBox.Checked = Parameters.GetBoolean(name + "HeightEnable", false);
            this.roomCheckBox.Checked = Parameters.GetBoolean(name + "RoomHeight", false);
            this.roomBaseComboBox.SelectedIndex = Parameters.GetBoolean(name + "Ceiling", false) ? 1 : 0;
            SetValue(this.offsetBox, Parameters.GetDouble(name + "OffsetHeight", 0.0));
            this.skipEvent = false;
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.PasteHeightPanel." + this.commandKey + ".";
            Parameters.set_Boolean(name + "HeightEnable", IsHeightEnable());
            Parameters.set_Boolean(name + "RoomHeight", this.roomCheckBox.Checked);
            Parameters.set_Boolean(name + "Ceiling", IsCeiling);
            Parameters.set_Double(name + "OffsetHeight", OffsetHeight);
        }
    }
}
