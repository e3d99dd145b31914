/*
 * A panel with a check box that turns a floor-height combo box on and off. Its properties pass
 * straight through to those two controls. AcquireParameters loads height history, height and
 * enabled state from Application.Parameters under keys that begin with parametersKey, and
 * UpdateParameters writes them back. After InitContextPanel copies another HeightPanel's state
 * into this one, check and selection changes are forwarded to that panel. Without such a link,
 * each change instead calls RepeatMouseMove.
 */
namespace ValleLia.Commands
{
    using Application = ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using CheckBox = ValleLia.Forms.Controls.CheckBox;

    public class HeightPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IHeightPanel
    {
        private CheckBox checkBoxHeight;
        private FloorHeightComboBox comboBoxFloorHeight;
        private Container components;
        private string parametersKey;
        private SettingsProvider documentSettings;
        /// <summary>
        /// Panel this one forwards its check state and floor selection to. Only InitContextPanel
        /// sets it, and while it is null the change handlers call RepeatMouseMove instead.
        /// </summary>
        private HeightPanel contextRibbon;
        /// <summary>
        /// AcquireParameters reads only slots Height0 through Height9, but UpdateParameters writes
        /// as many slots as the combo box history holds.
        /// </summary>
        private static int maxHistory = 10;

        /// <summary>
        /// Stores the key prefix and the settings provider, and gives the floor setting to the
        /// combo box. If any step throws, the finally block disposes the partly built control.
        /// </summary>
        public HeightPanel(string parametersKey, SettingsProvider settingsProvider, FloorHeightSetting floorSetting)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                base.Text = "高さ";
                this.parametersKey = parametersKey;
                this.documentSettings = settingsProvider;
                this.comboBoxFloorHeight.SetFloorHeightSetting(floorSetting);
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Owned components are disposed only when disposing is true, and base.Dispose(true) runs
        /// in finally even if that throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    System.ComponentModel.Container components = this.components;
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Layout and text come from the class resources. Both controls' change events are wired to
        /// the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(HeightPanel));
            this.checkBoxHeight = new CheckBox();
            this.comboBoxFloorHeight = new FloorHeightComboBox();
            base.SuspendLayout();
            manager.ApplyResources(this.checkBoxHeight, "checkBoxHeight");
            this.checkBoxHeight.Name = "checkBoxHeight";
            this.checkBoxHeight.UseVisualStyleBackColor = true;
            this.checkBoxHeight.CheckedChanged += new EventHandler(this.checkBoxHeight_CheckedChanged);
            manager.ApplyResources(this.comboBoxFloorHeight, "comboBoxFloorHeight");
            this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
            this.comboBoxFloorHeight.SelectedChanged += new EventHandler(this.comboBoxFloorHeight_SelectedChanged);
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxHeight);
            this.Controls.Add(this.comboBoxFloorHeight);
            this.Name = "HeightPanel";
            base.ResumeLayout(false);
        }

        public virtual void AcquireBaseFloor(string baseFloor)
        {
            this.BaseFloor = baseFloor;
        }

        /// <summary>
        /// Missing slots are skipped rather than kept as zeros. Example: if only Height0 and
        /// Height2 exist, the history becomes two entries. The height and the enabled state fall
        /// back to 0.0 and false.
        /// </summary>
        public virtual void AcquireParameters()
        {
            List<double> list = new List<double>();
            for (int i = 0; i < maxHistory; i++)
            {
                if (Application.Parameters.ContainsKey(this.parametersKey + ".Height" + i))
                {
                    list.Add(Application.Parameters.GetDouble(this.parametersKey + ".Height" + i, 0.0));
                }
            }
            this.SetHeightHistory(list.ToArray());
            this.HeightFromBaseFloor = Application.Parameters.GetDouble(this.parametersKey + ".HeightFromBaseFloor", 0.0);
            this.IsEnabledHeight = Application.Parameters.GetBoolean(this.parametersKey + ".IsEnabledHeight", false);
            // The handler is called directly after loading so the combo box enabled state, and any
            // linked panel, match the loaded check state.
            this.checkBoxHeight_CheckedChanged(this, null);
        }

        /// <summary>
        /// Writes the current floor name into the caller's variable.
        /// </summary>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            baseFloor = this.BaseFloor;
        }

        /// <summary>
        /// Saves history slots from index 0 up, along with the height and the enabled flag, under
        /// the same keys AcquireParameters reads.
        /// </summary>
        public virtual void UpdateParameters()
        {
            double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
            for (int i = 0; i < heightHistory.Length; i++)
            {
                Application.Parameters.set_Double(this.parametersKey + ".Height" + i, heightHistory[i]);
            }
            Application.Parameters.set_Double(this.parametersKey + ".HeightFromBaseFloor", this.HeightFromBaseFloor);
            Application.Parameters.set_Boolean(this.parametersKey + ".IsEnabledHeight", this.IsEnabledHeight);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The combo box is usable only while the box is checked. The new state goes to the linked
        /// panel if there is one; otherwise the command operation repeats the last mouse move.
        /// </summary>
        private void checkBoxHeight_CheckedChanged(object sender, EventArgs e)
        {
            this.comboBoxFloorHeight.Enabled = this.checkBoxHeight.Checked;
            if (this.contextRibbon != null)
            {
                this.contextRibbon.IsEnabledHeight = this.IsEnabledHeight;
            }
            else
            {
                Application.CommandOperation.RepeatMouseMove();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the floor name, then the height, into the linked panel's combo box. With no link,
        /// the command operation repeats the last mouse move instead.
        /// </summary>
        private void comboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.comboBoxFloorHeight.FloorName = this.comboBoxFloorHeight.FloorName;
                this.contextRibbon.comboBoxFloorHeight.FloorHeight = this.comboBoxFloorHeight.FloorHeight;
            }
            else
            {
                Application.CommandOperation.RepeatMouseMove();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies history, check state, height, floor and enabled state from the given panel before
        /// linking to it. Because contextRibbon is still unset during the copy, change events
        /// raised here do not write back into the source panel.
        /// </summary>
        public void InitContextPanel(HeightPanel panel)
        {
            this.SetHeightHistory(panel.GetHeightHistory());
            this.IsEnabledHeight = panel.IsEnabledHeight;
            this.HeightFromBaseFloor = panel.HeightFromBaseFloor;
            this.BaseFloor = panel.BaseFloor;
            base.Enabled = panel.Enabled;
            this.contextRibbon = panel;
        }

        public void AddHeightHistory(double floorHeight)
        {
            this.comboBoxFloorHeight.AddHeightHistory(floorHeight);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Records the current combo box height only when height is enabled.
        /// </summary>
        public void AddHeightHistory()
        {
            if (this.IsEnabledHeight)
            {
                this.comboBoxFloorHeight.AddHeightHistory(this.comboBoxFloorHeight.FloorHeight);
            }
            GC.KeepAlive(this);
        }

        public double[] GetHeightHistory()
        {
            double[] heightHistory = this.comboBoxFloorHeight.GetHeightHistory();
            GC.KeepAlive(this);
            return heightHistory;
        }

        public void SetHeightHistory(double[] heighArr)
        {
            this.comboBoxFloorHeight.SetHeightHistory(heighArr);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Floor name selected in the combo box.
        /// </summary>
        public virtual string BaseFloor
        {
            get
            {
                string floorName = this.comboBoxFloorHeight.FloorName;
                GC.KeepAlive(this);
                return floorName;
            }
            set
            {
                this.comboBoxFloorHeight.FloorName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Maps to the combo box's FloorHeight.
        /// </summary>
        public virtual double HeightFromBaseFloor
        {
            get
            {
                double floorHeight = this.comboBoxFloorHeight.FloorHeight;
                GC.KeepAlive(this);
                return floorHeight;
            }
            set
            {
                this.comboBoxFloorHeight.FloorHeight = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Maps to the combo box's BaseHeight, not to FloorHeight.
        /// </summary>
        public virtual double HeightFromZero
        {
            get
            {
                double baseHeight = this.comboBoxFloorHeight.BaseHeight;
                GC.KeepAlive(this);
                return baseHeight;
            }
            set
            {
                this.comboBoxFloorHeight.BaseHeight = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads and writes the check box directly, so setting it can run
        /// checkBoxHeight_CheckedChanged through the check box's event.
        /// </summary>
        public virtual bool IsEnabledHeight
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isEnabled = this.checkBoxHeight.Checked;
                GC.KeepAlive(this);
                return isEnabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxHeight.Checked = value;
                GC.KeepAlive(this);
            }
        }
    }
}
