/*
 * Shows a zone-creation panel's mode, two heights and two floor names, plus a settings panel's
 * zone category and zone name, in the controls of a WinForms user control. User edits go back at
 * once: each control's change handler copies its value into the matching property. The constructor
 * must build the controls before Initialize loads them. The handlers are already subscribed when
 * Initialize runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public class ZoneCreateContextPanel : UserControl
    {
        private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight1;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor2;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.ZoneComboBox zoneComboBox;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the mode, both height values, both floor names and the floor list. The zone
        /// category and zone name come from settingPanel.
        /// </summary>
        ZoneCreatePanel panel;
        ZoneCreateSettingPanel settingPanel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="panel"></param>
        public ZoneCreateContextPanel(ZoneCreatePanel panel,ZoneCreateSettingPanel settingPanel)
        {
            // Must come before Initialize, which reads and writes the controls this creates.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            this.panel = panel;
            this.settingPanel = settingPanel;

            Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // components only holds objects when disposing is true. A finalizer call skips the
            // managed clean-up.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneCreateContextPanel));
            this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.flatComboBoxFloor1 = new ValleLia.Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.flatComboBoxFloor2 = new ValleLia.Forms.Controls.FlatComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.zoneComboBox = new ValleLia.Forms.Controls.ZoneComboBox();
            this.SuspendLayout();
            // 
            // flatComboBox
            // 
            this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBox.FlatStyle = false;
            resources.ApplyResources(this.flatComboBox, "flatComboBox");
            this.flatComboBox.ItemImageKeyArray = new string[] {
                "OnTwoPoints",
                "PolyfaceFreePoints"};
            this.flatComboBox.ItemWidth = 60;
            this.flatComboBox.Name = "flatComboBox";
            this.flatComboBox.ShowImage = true;
            this.flatComboBox.SelectedChanged += new System.EventHandler(this.flatComboBox_SelectedChanged);
            // 
            // textBoxWithUnitHeight1
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
            this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
            this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight1.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight1_TextChanged);
            // 
            // flatComboBoxFloor1
            // 
            resources.ApplyResources(this.flatComboBoxFloor1, "flatComboBoxFloor1");
            this.flatComboBoxFloor1.ItemImageKeyArray = new string[0];
            this.flatComboBoxFloor1.ItemWidth = 60;
            this.flatComboBoxFloor1.Name = "flatComboBoxFloor1";
            this.flatComboBoxFloor1.SelectedChanged += new System.EventHandler(this.flatComboBoxFloor1_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxWithUnitHeight2
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
            this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
            this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight2.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight2_TextChanged);
            // 
            // flatComboBoxFloor2
            // 
            resources.ApplyResources(this.flatComboBoxFloor2, "flatComboBoxFloor2");
            this.flatComboBoxFloor2.ItemImageKeyArray = new string[0];
            this.flatComboBoxFloor2.ItemWidth = 60;
            this.flatComboBoxFloor2.Name = "flatComboBoxFloor2";
            this.flatComboBoxFloor2.SelectedChanged += new System.EventHandler(this.flatComboBoxFloor2_SelectedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // zoneComboBox
            // 
            resources.ApplyResources(this.zoneComboBox, "zoneComboBox");
            this.zoneComboBox.Name = "zoneComboBox";
            this.zoneComboBox.UseMnemonic = false;
            this.zoneComboBox.ZoneCategory = null;
            this.zoneComboBox.SelectedChanged += new System.EventHandler(this.zoneComboBox_SelectedChanged);
            // 
            // ZoneCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.zoneComboBox);
            this.Controls.Add(this.textBoxWithUnitHeight2);
            this.Controls.Add(this.flatComboBoxFloor2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxWithUnitHeight1);
            this.Controls.Add(this.flatComboBoxFloor1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.flatComboBox);
            this.Name = "ZoneCreateContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void Initialize()
        {
            flatComboBox.Selected = panel.Mode;
            textBoxWithUnitHeight1.ValueDouble = panel.HeightValue1;
            textBoxWithUnitHeight2.ValueDouble = panel.HeightValue2;

            var floorNames = panel.FloorHeightSetting.GetNamesArray();
            // Both floor combos get the same name list, so one IndexOf lookup per combo finds the
            // stored name.
            flatComboBoxFloor1.Items.AddRange(floorNames);
            flatComboBoxFloor2.Items.AddRange(floorNames);
            var x = flatComboBoxFloor1.Items.IndexOf(panel.FloorName1);
            // A stored name missing from the list, where IndexOf returns -1, leaves the combo's
            // selection unchanged.
            if (0 <= x) flatComboBoxFloor1.Selected = x;
            var y = flatComboBoxFloor2.Items.IndexOf(panel.FloorName2);
            if (0 <= y) flatComboBoxFloor2.Selected = y;

            // The category is assigned before the stored zone name is selected.
            zoneComboBox.ZoneCategory=settingPanel.Category;
            zoneComboBox.SelectedText= settingPanel.ZoneName;
        }

        /// <summary>
        /// モードが変えれられた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            panel.Mode = flatComboBox.Selected;
        }

        private void textBoxWithUnitHeight1_TextChanged(object sender, EventArgs e)
        {
            panel.HeightValue1 = textBoxWithUnitHeight1.ValueDouble;
        }

        private void flatComboBoxFloor1_SelectedChanged(object sender, EventArgs e)
        {
            panel.FloorName1 = flatComboBoxFloor1.SelectedText;
            // After FloorName1 is written, floor 2's combo is set again from the panel's
            // FloorName2, so it shows whatever the panel now holds.
            flatComboBoxFloor2.SelectedText = panel.FloorName2;
        }

        private void textBoxWithUnitHeight2_TextChanged(object sender, EventArgs e)
        {
            panel.HeightValue2 = textBoxWithUnitHeight2.ValueDouble;
        }

        private void flatComboBoxFloor2_SelectedChanged(object sender, EventArgs e)
        {
            panel.FloorName2 = flatComboBoxFloor2.SelectedText;
        }

        private void zoneComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Only the zone name is written back. The category is never changed from this control.
            settingPanel.ZoneName= zoneComboBox.SelectedText;
        }

    }
}
