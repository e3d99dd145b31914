/*
 * Holds the settings for creating a room: drawing mode, room name, color, and a base height plus a
 * top given either as an offset or as a second floor. AcquireParameters loads the mode, height
 * type and a most-recent-first room history from Parameters, and UpdateParameters writes them
 * back. Picking a history name restores that room's color and heights. InitContextPanel turns a
 * second instance into a copy of a ribbon panel, after which its handlers write edits back to that
 * panel instead of raising events. The shared suppressEvent flag mutes the handlers while the code
 * itself changes control values.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.General
{
    public partial class RoomCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {
        /// <summary>
        /// The setting supplies the floor names for both floor combos and is kept for every height
        /// conversion.
        /// </summary>
        public RoomCreatePanel(Tools.FloorHeightSetting setting)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";
            Application.ToolTip.Set(flatButtonSpuit, "RoomCreatePanel.ButtonSquit", 1);
            Application.ToolTip.Set(flatButtonRoomList, "RoomCreatePanel.ButtonRoomList", 1);
            histories = new List<History>();
            defaultColors = Application.ValueLists["ZoneColors"];
            floorHeightSetting = setting;
            flatComboBoxFloor1.Items.AddRange(setting.GetNamesArray());
            flatComboBoxFloor2.Items.AddRange(setting.GetNamesArray());
            flatComboBox.ImageList = SmallImages.CreateImageList(16, 16, "OnTwoPoints", "PolyfaceFreePoints");
            suppressEvent = false;
        }

        public event EventHandler ModeChanged;
        public event EventHandler RoomColorChanged;
        public event EventHandler SpuitClicked;
        public event EventHandler RoomListClicked;

        public int Mode { get => flatComboBox.Selected; set => flatComboBox.Selected = value; }
        public string RoomName { get => comboBoxWithHeadlineRoomName.Value; set => comboBoxWithHeadlineRoomName.Value = value; }
        public int RoomColor { get => (int)rgbColorButtonRoomColor.SelectedColor; set => rgbColorButtonRoomColor.SelectedColor = (uint)value; }
        public int HeightType { get => flatComboBoxHeightType.Selected; set => flatComboBoxHeightType.Selected = value; }
        /// <summary>
        /// An index past the end of the list falls back to 0; for example, 7 with five floors
        /// selects the first floor.
        /// </summary>
        public int SelectedFloor1 { get => flatComboBoxFloor1.Selected; set => flatComboBoxFloor1.Selected = (flatComboBoxFloor1.Items.Count > value) ? value : 0; }
        public int SelectedFloor2 { get => flatComboBoxFloor2.Selected; set => flatComboBoxFloor2.Selected = (flatComboBoxFloor2.Items.Count > value) ? value : 0; }
        /// <summary>
        /// Returns "" when nothing is selected. The setter ignores a name that is not in the list
        /// and keeps the current selection.
        /// </summary>
        public string FloorName1 { get => (flatComboBoxFloor1.Selected >= 0) ? flatComboBoxFloor1.Items[flatComboBoxFloor1.Selected] : ""; set { int index = flatComboBoxFloor1.Items.IndexOf(value); if (index >= 0) flatComboBoxFloor1.Selected = index; } }
        public string FloorName2 { get => (flatComboBoxFloor2.Selected >= 0) ? flatComboBoxFloor2.Items[flatComboBoxFloor2.Selected] : ""; set { int index = flatComboBoxFloor2.Items.IndexOf(value); if (index >= 0) flatComboBoxFloor2.Selected = index; } }

        /// <summary>
        /// The absolute base height comes from floorHeightSetting.GetHeight, which is given the
        /// selected floor name and the typed value.
        /// </summary>
        public double Height1 => floorHeightSetting.GetHeight(FloorName1, textBoxWithUnitHeight1.ValueDouble);
        /// <summary>
        /// With HeightType 0 the second box is an offset above the base, so a Height1 of 1000 and a
        /// value of 3000 give 4000. Otherwise the top is resolved from the second floor like
        /// Height1.
        /// </summary>
        public double Height2 => (HeightType == 0) ? Height1 + HeightValue2 : floorHeightSetting.GetHeight(FloorName2, textBoxWithUnitHeight2.ValueDouble);
        public double HeightValue1 { get => textBoxWithUnitHeight1.ValueDouble; set => textBoxWithUnitHeight1.ValueDouble = value; }
        public double HeightValue2 { get => textBoxWithUnitHeight2.ValueDouble; set => textBoxWithUnitHeight2.ValueDouble = value; }
        /// <summary>
        /// In floor mode the setter turns the absolute top (Height1 + value) into a value relative
        /// to FloorName2, so Height1 must already be final when this is assigned.
        /// </summary>
        public double RoomHeight { get => (HeightType == 0) ? HeightValue2 : Height2 - Height1; set { if (HeightType == 0) HeightValue2 = value; else HeightValue2 = floorHeightSetting.GetReviceHeightFromFloor(Height1 + value, FloorName2); } }
        public Tools.FloorHeightSetting FloorHeightSetting => floorHeightSetting;
        /// <summary>
        /// Entries with an empty name are skipped, so histories can end up shorter than the stored
        /// count. The name combo must be filled before SetRoomParameter, because RoomName is read
        /// from it. The 0/3000 defaults are set first so that a matching history can override them.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string mode = "Cmd.General.RoomCreate.Mode";
            Mode = Parameters.GetInt32(mode, 0);
            string type = "Cmd.General.RoomCreate.HeightType";
            HeightType = Parameters.GetInt32(type, 0);
            string hcount = "Cmd.General.RoomCreate.History.Count";
            int count = Parameters.GetInt32(hcount, 0);
            histories.Capacity = count;
            for (int i = 0; i < count; i++)
            {
                string ht = "";
                string h = $"Cmd.General.RoomCreate.History.{i}";
                string hname = $"{h}.RoomName";
                string n = Parameters.GetString(hname, ht);
                if (!string.IsNullOrEmpty(n))
                {
                    History history = new History();
                    history.RoomName = n;
                    string rcolor = $"{h}.RoomColor";
                    history.RoomColor = Parameters.GetUInt32(rcolor, 0);
                    string rbh = $"{h}.RoomBaseHeight";
                    history.RoomBaseHeight = Parameters.GetDouble(rbh, 0.0);
                    string rh = $"{h}.RoomHeight";
                    history.RoomHeight = Parameters.GetDouble(rh, 3000.0);
                    histories.Add(history);
                }
            }
            SetHistoryComboBox();
            HeightValue1 = 0.0;
            HeightValue2 = 3000.0;
            SetRoomParameter();
        }

        /// <summary>
        /// Only the first 50 entries are written, and they are the most recent because
        /// UpdateHistory inserts at the front. Keys left over from longer lists remain but are
        /// never read, since loading stops at the stored count.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string mode = "Cmd.General.RoomCreate.Mode";
            Parameters.set_Int32(mode, Mode);
            string type = "Cmd.General.RoomCreate.HeightType";
            Parameters.set_Int32(type, HeightType);
            int count = System.Math.Min(histories.Count, 50);
            string hcount = "Cmd.General.RoomCreate.History.Count";
            Parameters.set_Int32(hcount, count);
            for (int i = 0; i < count; i++)
            {
                History history = histories[i];
                string name = history.RoomName;
                string h = $"Cmd.General.RoomCreate.History.{i}";
                string hname = $"{h}.RoomName";
                Parameters.set_String(hname, name);
                uint color = history.RoomColor;
                string rcolor = $"{h}.RoomColor";
                Parameters.set_UInt32(rcolor, color);
                double height = history.RoomBaseHeight;
                string rbh = $"{h}.RoomBaseHeight";
                Parameters.set_Double(rbh, height);
                double distance = history.RoomHeight;
                string rh = $"{h}.RoomHeight";
                Parameters.set_Double(rh, distance);
            }
        }

        /// <summary>
        /// A floor name that is not in the list leaves the current base floor selected.
        /// </summary>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            this.FloorName1 = baseFloor;
        }

        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            baseFloor = FloorName1;
        }

        /// <summary>
        /// Moves the entry for the current name to the front, or creates one, so the list stays in
        /// most-recent-first order without duplicate names. It stores the raw base value and the
        /// derived RoomHeight rather than the second box's text.
        /// </summary>
        public void UpdateHistory()
        {
            History history = null;
            string name = RoomName;
            for (int i = 0; i < histories.Count; i++)
            {
                if (histories[i].RoomName == name)
                {
                    history = histories[i];
                    histories.RemoveAt(i);
                    break;
                }
            }
            if (history == null) {
                history = new History {
                    RoomName = name
                };
            }
            history.RoomColor = (uint)RoomColor;
            history.RoomBaseHeight = HeightValue1;
            history.RoomHeight = RoomHeight;
            histories.Insert(0, history);
            SetHistoryComboBox();
        }

        /// <summary>
        /// The table is rebuilt on every call. If there is no room category it stays empty rather
        /// than null, and SetDefaultColor then starts at palette index 0. Dictionary.Add throws if
        /// two zone entries share a name.
        /// </summary>
        public void SetColorsFromZoneSetting(Tools.ZoneSetting setting)
        {
            colorTable = new Dictionary<string, int>();
            Tools.ZoneCategory category = setting.GetRoomCategory();
            if (category == null) { return; }
            foreach (Tools.ZoneData data in category)
            {
                colorTable.Add(data.Name, data.Color.ToArgb());
            }
            string name = this.RoomName;
            if (!string.IsNullOrEmpty(name) && colorTable.TryGetValue(name, out int color))
            {
                this.RoomColor = color;
            }
        }

        /// <summary>
        /// control is the ribbon panel this instance mirrors. The layout becomes two rows: the
        /// height-type combo moves under the mode combo, and the second row sits one row height
        /// lower.
        /// </summary>
        public void InitContextPanel(RoomCreatePanel control)
        {
            // The width keeps the right margin that lay beyond flatComboBoxFloor2 but measures it
            // from flatButtonRoomList. For example, a width of 500, Floor2.Right of 440 and
            // RoomList.Right of 300 give 300 + 60 = 360.
            int rowh = this.flatComboBox.Height;
            int restw = this.flatComboBoxFloor2.Right;
            int rgtw = this.Width - restw;
            this.Width = this.flatButtonRoomList.Right + rgtw;
            this.Height += rowh;
            this.flatComboBoxHeightType.Left = this.flatComboBox.Left;
            this.flatComboBoxHeightType.Top = this.flatComboBoxHeightType.Top + rowh;
            this.textBoxWithUnitHeight1.Left = this.flatComboBoxHeightType.Left + this.flatComboBoxHeightType.Width;
            this.textBoxWithUnitHeight2.Left = this.textBoxWithUnitHeight1.Left;
            this.textBoxWithUnitHeight2.Top = this.textBoxWithUnitHeight2.Top + rowh;
            this.flatComboBoxFloor1.Left = this.textBoxWithUnitHeight1.Left + this.textBoxWithUnitHeight1.Width;
            this.flatComboBoxFloor2.Left = this.flatComboBoxFloor1.Left;
            this.flatComboBoxFloor2.Top = this.flatComboBoxFloor2.Top + rowh;
            this.label2.Visible = false;
            // Visibility is set directly because the height-type handler, which normally toggles
            // it, is muted during the copy below.
            this.flatComboBoxFloor2.Visible = control.HeightType != 0;
            histories.AddRange(control.histories);
            // Values are copied with events muted, and ribbonControl is assigned only afterwards,
            // so none of these assignments is forwarded back to the source panel.
            suppressEvent = true;
            SetHistoryComboBox();
            Mode = control.Mode;
            RoomName = control.RoomName;
            RoomColor = control.RoomColor;
            HeightType = control.HeightType;
            SelectedFloor1 = control.SelectedFloor1;
            SelectedFloor2 = control.SelectedFloor2;
            HeightValue1 = control.HeightValue1;
            HeightValue2 = control.HeightValue2;
            suppressEvent = false;
            ribbonControl = control;
        }

        /// <summary>
        /// Rebuilds the name list in history order. If the combo has no selection afterwards, the
        /// first (most recent) name is selected.
        /// </summary>
        void SetHistoryComboBox()
        {
            comboBoxWithHeadlineRoomName.Items.Clear();
            if (histories == null || histories.Count == 0)
            {
                return;
            }
            foreach (History history in histories)
            {
                string name = history.RoomName;
                comboBoxWithHeadlineRoomName.Items.Add(name);
            }
            if (comboBoxWithHeadlineRoomName.SelectedIndex < 0)
            {
                comboBoxWithHeadlineRoomName.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Cycles through the palette by the number of known zone colors. For example, 7 table
        /// entries and 5 palette values give index 2. Without a table, index 0 is used. Palette
        /// values are parsed as hexadecimal.
        /// </summary>
        void SetDefaultColor()
        {
            int index = 0;
            if (colorTable != null)
            {
                int valuesCount = defaultColors.Count;
                index = colorTable.Count % valuesCount;
            }
            RoomColor = int.Parse(defaultColors.get_ValueOfIndex(index), System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Color priority is the zone table, then a non-zero history color, then the palette.
        /// Heights change only when a history entry matches the name.
        /// </summary>
        void SetRoomParameter()
        {
            string name = RoomName;
            History history = null;
            if (!string.IsNullOrEmpty(name))
            {
                for (int i = 0; i < histories.Count; i++)
                {
                    if (histories[i].RoomName == name)
                    {
                        history = histories[i];
                        break;
                    }
                }
            }
            // Muted so that the color and height setters below are not forwarded or raised as user
            // edits.
            suppressEvent = true;
            if (colorTable != null && colorTable.ContainsKey(name))
            {
                RoomColor = colorTable[name];
            }
            else if (history != null && history.RoomColor != 0)
            {
                RoomColor = (int)history.RoomColor;
            }
            else
            {
                SetDefaultColor();
            }
            if (history != null)
            {
                // HeightValue1 is set before RoomHeight because the RoomHeight setter in floor
                // mode depends on Height1.
                HeightValue1 = history.RoomBaseHeight;
                RoomHeight = history.RoomHeight;
            }
            suppressEvent = false;
        }

        /// <summary>
        /// A context copy pushes the mode to the ribbon panel. Otherwise the change goes to
        /// ModeChanged subscribers.
        /// </summary>
        void FlatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.Mode = Mode;
            }
            else
            {
                ModeChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one also reapplies the color and heights locally,
        /// whether or not it is a context copy.
        /// </summary>
        void ComboBoxWithHeadlineRoomName_ValueChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.RoomName = RoomName;
            }
            SetRoomParameter();
        }

        void RgbColorButtonRoomColor_SelectedColorChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.RoomColor = RoomColor;
            }
            else
            {
                RoomColorChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// The event is raised on this instance first. A context copy then closes the form that
        /// hosts it.
        /// </summary>
        void FlatButtonSpuit_ButtonClicked(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            this.SpuitClicked?.Invoke(this, e);
            if (ribbonControl != null)
            {
                this.ParentForm.Close();
            }
        }

        void FlatButtonRoomList_ButtonClick(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            this.RoomListClicked?.Invoke(this, e);
            if (ribbonControl != null)
            {
                this.ParentForm.Close();
            }
        }

        /// <summary>
        /// Converts HeightValue2 so the absolute top stays the same when the mode changes. For
        /// example, to offset mode with Height1 1000 and GetHeight(FloorName2, 500) = 4500 gives
        /// 3500. The conversion runs with events muted so the new text is not forwarded.
        /// </summary>
        void FlatComboBoxHeightType_SelectedChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.HeightType = HeightType;
            }
            suppressEvent = true;
            if (HeightType == 0)
            {
                label2.Visible = false;
                flatComboBoxFloor2.Visible = false;
                double offset = floorHeightSetting.GetHeight(FloorName2, HeightValue2);
                HeightValue2 = offset - Height1;
            }
            else
            {
                // The second label stays hidden in the context copy, which hid it during layout.
                label2.Visible = (ribbonControl == null);
                flatComboBoxFloor2.Visible = true;
                double height2 = Height1 + HeightValue2;
                HeightValue2 = floorHeightSetting.GetReviceHeightFromFloor(height2, FloorName2);
            }
            suppressEvent = false;
        }

        /// <summary>
        /// A context copy forwards the floor, then takes on the ribbon's second floor. Otherwise
        /// the second floor keeps the stored offset from the new first floor.
        /// </summary>
        void FlatComboBoxFloor1_SelectedChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.SelectedFloor1 = SelectedFloor1;
                flatComboBoxFloor2.SelectedText = ribbonControl.FloorName2;
            }
            else
            {
                string key = "Cmd.General.RoomCreate.OffsetFloor2";
                flatComboBoxFloor2.SelectedText = floorHeightSetting.GetFloorName(FloorName1, Parameters.GetInt32(key, 0));
            }
        }

        /// <summary>
        /// Stores the gap between the two floors so that the next first-floor change can restore
        /// it.
        /// </summary>
        void FlatComboBoxFloor2_SelectedChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.SelectedFloor2 = SelectedFloor2;
            }
            else
            {
                string key = "Cmd.General.RoomCreate.OffsetFloor2";
                Parameters.set_Int32(key, floorHeightSetting.GetOffset(FloorName1, FloorName2));
            }
        }

        /// <summary>
        /// Has no suppressEvent check, so the offset is stored even during programmatic updates.
        /// </summary>
        void FlatComboBoxFloor2_DropDownSelected(object sender, EventArgs e)
        {
            string key = "Cmd.General.RoomCreate.OffsetFloor2";
            Parameters.set_Int32(key, floorHeightSetting.GetOffset(FloorName1, FloorName2));
        }

        /// <summary>
        /// Heights are forwarded only by a context copy. The ribbon panel raises no event for them.
        /// </summary>
        void TextBoxWithUnitHeight1_TextChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.HeightValue1 = HeightValue1;
            }
        }

        void TextBoxWithUnitHeight2_TextChanged(object sender, EventArgs e)
        {
            if (suppressEvent) return;
            if (ribbonControl != null)
            {
                ribbonControl.HeightValue2 = HeightValue2;
            }
        }

        /// <summary>
        /// One remembered room. RoomBaseHeight is the raw base-box value, and RoomHeight is the
        /// derived height between base and top.
        /// </summary>
        private class History
        {
            public string RoomName;
            public uint RoomColor;
            public double RoomBaseHeight;
            public double RoomHeight;
        }

        FlatComboBox flatComboBox;
        Label label1;
        Label label2;
        TextBoxWithUnit textBoxWithUnitHeight1;
        FlatComboBox flatComboBoxFloor1;
        TextBoxWithUnit textBoxWithUnitHeight2;
        FlatComboBox flatComboBoxFloor2;
        FlatComboBox flatComboBoxHeightType;
        ComboBoxWithHeadline comboBoxWithHeadlineRoomName;
        RGBColorButton rgbColorButtonRoomColor;
        FlatButton flatButtonSpuit;
        FlatButton flatButtonRoomList;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Null on the ribbon panel itself and set by InitContextPanel on its context copy. Whether
        /// it is set decides if the handlers forward values or raise events.
        /// </summary>
        RoomCreatePanel ribbonControl;
        /// <summary>
        /// While true, handlers return at once, except the Floor2 drop-down handler.
        /// </summary>
        bool suppressEvent;
        Tools.ValueList defaultColors;
        Tools.FloorHeightSetting floorHeightSetting;
        /// <summary>
        /// Stays null until SetColorsFromZoneSetting runs. It maps zone names to ARGB colors.
        /// </summary>
        Dictionary<string, int> colorTable;
        /// <summary>
        /// Most recent first, with one entry per room name.
        /// </summary>
        List<History> histories;
    }
}
