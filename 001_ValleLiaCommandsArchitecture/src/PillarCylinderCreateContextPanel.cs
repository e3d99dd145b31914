/*
 * A WinForms control edits the settings for creating a cylindrical pillar and writes each change
 * straight back to the owning panel. The constructor builds the child controls, then InitParam
 * copies the panel's current values into them while bStarted is still false. Once bStarted turns
 * true, each change handler pushes only its own edited value into the matching panel property. The
 * radio type choice also decides whether the radius box can be edited.
 */
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
    public class PillarCylinderCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        private TextBoxWithHeadline textBoxDepth;
        private TextBoxWithHeadline textBoxIntervalFromBottom;
        private FlatComboBox flatComboBoxFL;
        private FlatComboBox radioTypeComboBox;
        private RadiusTextBox textBoxRadius;
        private System.ComponentModel.Container components = null;

        private PillarCylinderCreatePanel panel;
        /// <summary>
        /// Stays false until InitParam ends, so change events raised while the initial values load
        /// are not written back to the panel.
        /// </summary>
        private bool bStarted;

        #region Init

        public PillarCylinderCreateContextPanel(PillarCylinderCreatePanel panel)
        {
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.bStarted = false;
                this.panel = panel;
                InitParam();
            }
            catch
            {
                // If setup fails, the partly built control is disposed before the exception goes
                // on to the caller.
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                        components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PillarCylinderCreateContextPanel));
            this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxRadius = new ValleLia.Forms.Controls.RadiusTextBox();
            this.SuspendLayout();
            // 
            // textBoxDepth
            // 
            resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
            this.textBoxDepth.Name = "textBoxDepth";
            this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.LengthR;
            this.textBoxDepth.TextChanged += new System.EventHandler(this.textBoxDepth_TextChanged);
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.LengthR;
            this.textBoxIntervalFromBottom.TextChanged += new System.EventHandler(this.textBoxIntervalFromBottom_TextChanged);
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Tile;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "CircleCenterToPoint",
        "CircleCenter"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
            // 
            // textBoxRadius
            // 
            resources.ApplyResources(this.textBoxRadius, "textBoxRadius");
            this.textBoxRadius.Name = "textBoxRadius";
            this.textBoxRadius.Radius = 100D;
            this.textBoxRadius.SelectedChanged += new System.EventHandler(this.textBoxRadius_SelectedChanged);
            this.textBoxRadius.TextChanged += new System.EventHandler(this.textBoxRadius_TextChanged);
            // 
            // PillarCylinderCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxRadius);
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.textBoxDepth);
            this.Name = "PillarCylinderCreateContextPanel";
            this.ResumeLayout(false);

        }

        #endregion

        public bool IsDiameter
        {
            get => textBoxRadius.IsDiameter;
            set => textBoxRadius.IsDiameter = value;
        }

        /// <summary>
        /// Registers the radius box and then the depth box, both in group 0, for Enter-key focus
        /// movement.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxRadius, 0);
            list.Add(textBoxDepth, 0);
        }

        #region event

        private void InitParam()
        {
            if (panel != null)
            {
                // Floor names are added only when a floor setting exists with at least one floor;
                // otherwise the floor combo stays empty.
                if (panel.floorHeightSetting != null && panel.floorHeightSetting.FloorCount > 0 )
                {
                    FloorHeightSetting setting = panel.floorHeightSetting;
                    flatComboBoxFL.Items.AddRange(setting.GetNamesArray());
                    // Counts the default floor position from the end of the list, for example
                    // FloorCount 5 and CurrentFloorNo 1 give -3 + 5 = 2; a negative result is
                    // clamped to 0.
                    int pos = -2 - panel.floorHeightSetting.CurrentFloorNo;
                    pos = panel.floorHeightSetting.FloorCount + pos;
                    pos = pos >= 0 ? pos : 0;
                    flatComboBoxFL.Selected = pos;
                }
                radioTypeComboBox.Selected = panel.RadioType;
                textBoxRadius.Radius = panel.Radius;
                textBoxDepth.ValueDouble = panel.Depth;
                textBoxIntervalFromBottom.ValueDouble = panel.IntervalFromBottom;
                // The floor index stored on the panel replaces the default computed above.
                flatComboBoxFL.Selected = panel.SelectedFloor;
                IsDiameter = panel.IsDiameter;
                SetControlEnabled();
            }
            this.bStarted = true;
        }

        private void SetControlEnabled()
        {
            // Only the Point and Radius values change the radius box; any other value leaves its
            // Enabled state as it was.
            switch (radioTypeComboBox.Selected)
            {
                case (int)PillarCylinderCreatePanel.RadioMask.Point:
                    this.textBoxRadius.Enabled = false;
                    break;
                case (int)PillarCylinderCreatePanel.RadioMask.Radius:
                    this.textBoxRadius.Enabled = true;
                    break;
            }
        }

        #endregion

        #region EventHandler

        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.RadioType = radioTypeComboBox.Selected;
                    // Re-evaluated after the panel is updated, so the radius box follows the new
                    // radio type.
                    SetControlEnabled();
                }
            }
        }

        private void textBoxRadius_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                // Takes the numeric Radius property of the control rather than its raw text.
                if (panel != null)
                    panel.Radius = this.textBoxRadius.Radius;
            }

        }

        private void textBoxDepth_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                    panel.Depth = textBoxDepth.ValueDouble;
            }
        }

        private void textBoxIntervalFromBottom_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                    panel.IntervalFromBottom = textBoxIntervalFromBottom.ValueDouble;
            }
        }

        private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                    panel.SelectedFloor = flatComboBoxFL.Selected;
            }
        }

        /// <summary>
        /// The radius box raises this event when it switches between radius and diameter, and the
        /// new mode is stored on the panel.
        /// </summary>
        private void textBoxRadius_SelectedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                    panel.IsDiameter = IsDiameter;
            }
        }

        #endregion
    }
}
