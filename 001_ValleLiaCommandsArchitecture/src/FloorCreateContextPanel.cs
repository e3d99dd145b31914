/*
 * A WinForms user control that shows and edits the settings held by a FloorCreatePanel for
 * creating a floor. The constructor builds the child controls, and then InitParam copies each
 * value from the panel into them. Only after that does it set bStarted, and every change handler
 * returns early while bStarted is false, so loading the controls never writes values back into the
 * panel. After start, each handler pushes one control's value into the matching panel property.
 * The selected creation type also decides whether the width, height and alignment inputs are
 * enabled.
 */
namespace ValleLia.Commands.Architecture
{
    using System;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using CheckBox = System.Windows.Forms.CheckBox;

    /// <summary>
    /// Implements IMoveFocusByEnterKey so the host can chain the height, width and thickness boxes
    /// for Enter-key focus movement.
    /// </summary>
    public class FloorCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        private FlatComboBox radioTypeComboBox;
        private ValueBox textBoxWidth;
        private ValueBox textBoxHeight;
        private ValueBox textBoxThickness;
        private ValueBox textBoxIntervalFromTop;
        private FlatComboBox flatComboBoxFL;
        private GroupBox groupBox1;
        private FlatButton buttonAlignVRightBottom;
        private FlatButton buttonAlignVCenter;
        private FlatButton buttonAlignVBottom;
        private FlatButton buttonAlignVLeftTop;
        private FlatButton buttonAlignVLeftBottom;
        private FlatButton buttonAlignVTop;
        private FlatButton buttonAlignVRight;
        private FlatButton buttonAlignVRightTop;
        private FlatButton buttonAlignVLeft;
        private ValueBox valueBoxFireProof;
        private ValueBox valueBoxFloorMaterialName;
        private CheckBox floorMaterialNameCheckBox;

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Settings object that is read once in InitParam and then written by the handlers; null is
        /// tolerated, because InitParam skips all loading and every handler checks it before use.
        /// </summary>
        private FloorCreatePanel panel;
        /// <summary>
        /// False until InitParam finishes, so the change events raised while controls are filled do
        /// not reach the panel; it is set to true even when panel is null.
        /// </summary>
        private bool bStarted;

        /// <summary>
        /// The order matters: InitializeComponent must create the controls before InitParam fills
        /// them, and bStarted must already be false so that filling them is not echoed back into
        /// the panel.
        /// </summary>
        public FloorCreateContextPanel(FloorCreatePanel panel)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                bStarted = false;
                this.panel = panel;
                InitParam();
            }
            catch
            {
                // Disposes the partly built control before rethrowing, so the designer container
                // is released and the caller never receives a half-initialised instance.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Releases the designer component container only on explicit disposal; the child controls
        /// in Controls are left to the base UserControl disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup that creates the controls, applies localised layout from the
        /// resource file and wires events; the order of radioTypeComboBox's image keys fixes the
        /// indices 0 to 3 that SetControlEnabled switches on, and the fire-proof list starts at
        /// index 1 before its handler is attached.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof(FloorCreateContextPanel));
            this.radioTypeComboBox = new FlatComboBox();
            this.textBoxWidth = new ValueBox();
            this.textBoxHeight = new ValueBox();
            this.textBoxThickness = new ValueBox();
            this.textBoxIntervalFromTop = new ValueBox();
            this.flatComboBoxFL = new FlatComboBox();
            this.groupBox1 = new GroupBox();
            this.buttonAlignVRightBottom = new FlatButton();
            this.buttonAlignVCenter = new FlatButton();
            this.buttonAlignVBottom = new FlatButton();
            this.buttonAlignVLeftTop = new FlatButton();
            this.buttonAlignVLeftBottom = new FlatButton();
            this.buttonAlignVTop = new FlatButton();
            this.buttonAlignVRight = new FlatButton();
            this.buttonAlignVRightTop = new FlatButton();
            this.buttonAlignVLeft = new FlatButton();
            this.valueBoxFireProof = new ValueBox();
            this.valueBoxFloorMaterialName = new ValueBox();
            this.floorMaterialNameCheckBox = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // radioTypeComboBox
            this.radioTypeComboBox.DropDownStyle =
                FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[]
            {
                "RectangleTwoPoints",
                "CubeCenter",
                "RectangleFourPoints",
                "PolyfaceFreePoints"
            };
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged +=
                new EventHandler(this.RadioTypeComboBox_SelectedChanged);

            // textBoxWidth
            this.textBoxWidth.DropDownMaximumHeight = 450;
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.ItemHeight = 24;
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWidth.TextChanged +=
                new EventHandler(this.TextBoxWidth_TextChanged);

            // textBoxHeight
            this.textBoxHeight.DropDownMaximumHeight = 450;
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.ItemHeight = 24;
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxHeight.TextChanged +=
                new EventHandler(this.TextBoxHeight_TextChanged);

            // textBoxThickness
            this.textBoxThickness.DropDownMaximumHeight = 450;
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.ItemHeight = 24;
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxThickness.TextChanged +=
                new EventHandler(this.TextBoxThickness_TextChanged);

            // textBoxIntervalFromTop
            this.textBoxIntervalFromTop.DropDownMaximumHeight = 450;
            resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
            this.textBoxIntervalFromTop.ItemHeight = 24;
            this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
            this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxIntervalFromTop.TextChanged +=
                new EventHandler(this.TextBoxIntervalFromTop_TextChanged);

            // flatComboBoxFL
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            this.flatComboBoxFL.SelectedChanged +=
                new EventHandler(this.FlatComboBoxFL_SelectedChanged);

            // groupBox1
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // buttonAlignVRightBottom
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.ButtonClick +=
                new EventHandler(this.ButtonAlignVRightBottom_Click);

            // buttonAlignVCenter
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.ButtonClick +=
                new EventHandler(this.ButtonAlignVCenter_Click);

            // buttonAlignVBottom
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.ButtonClick +=
                new EventHandler(this.ButtonAlignVBottom_Click);

            // buttonAlignVLeftTop
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.ButtonClick +=
                new EventHandler(this.ButtonAlignVLeftTop_Click);

            // buttonAlignVLeftBottom
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.ButtonClick +=
                new EventHandler(this.ButtonAlignVLeftBottom_Click);

            // buttonAlignVTop
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.ButtonClick +=
                new EventHandler(this.ButtonAlignVTop_Click);

            // buttonAlignVRight
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.ButtonClick +=
                new EventHandler(this.ButtonAlignVRight_Click);

            // buttonAlignVRightTop
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.ButtonClick +=
                new EventHandler(this.ButtonAlignVRightTop_Click);

            // buttonAlignVLeft
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.ButtonClick +=
                new EventHandler(this.ButtonAlignVLeft_Click);

            // valueBoxFireProof
            resources.ApplyResources(this.valueBoxFireProof, "valueBoxFireProof");
            this.valueBoxFireProof.DropDownMaximumHeight = 450;
            this.valueBoxFireProof.ItemHeight = 24;
            this.valueBoxFireProof.Items.Add(
                resources.GetString("valueBoxFireProof.Items"));
            this.valueBoxFireProof.Items.Add(
                resources.GetString("valueBoxFireProof.Items1"));
            this.valueBoxFireProof.Items.Add(
                resources.GetString("valueBoxFireProof.Items2"));
            this.valueBoxFireProof.Name = "valueBoxFireProof";
            this.valueBoxFireProof.SelectedIndex = 1;
            this.valueBoxFireProof.Style = ValueBoxStyle.DropDownList;
            this.valueBoxFireProof.SelectedIndexChanged +=
                new EventHandler(this.ValueBoxFireProof_SelectedIndexChanged);

            // valueBoxFloorMaterialName
            resources.ApplyResources(this.valueBoxFloorMaterialName, "valueBoxFloorMaterialName");
            this.valueBoxFloorMaterialName.Name = "valueBoxFloorMaterialName";
            this.valueBoxFloorMaterialName.Style = ValueBoxStyle.DropDownList;
            this.valueBoxFloorMaterialName.SelectedIndexChanged +=
                new EventHandler(this.ValueBoxFloorMaterialName_SelectedIndexChanged);

            // floorMaterialNameCheckBox
            resources.ApplyResources(this.floorMaterialNameCheckBox, "floorMaterialNameCheckBox");
            this.floorMaterialNameCheckBox.Name = "floorMaterialNameCheckBox";
            this.floorMaterialNameCheckBox.UseVisualStyleBackColor = true;
            this.floorMaterialNameCheckBox.CheckedChanged +=
                new EventHandler(this.FloorMaterialNameCheckBox_CheckedChanged);

            // FloorCreateContextPanel
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.floorMaterialNameCheckBox);
            this.Controls.Add(this.valueBoxFloorMaterialName);
            this.Controls.Add(this.valueBoxFireProof);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxIntervalFromTop);
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxHeight);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "FloorCreateContextPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Mirrors the material-name check box; the setter assigns only when the value differs, so
        /// CheckedChanged fires only on a real change and, after start, updates the list's enabled
        /// state and the panel.
        /// </summary>
        public bool IsUseMaterialName
        {
            get
            {
                return floorMaterialNameCheckBox.Checked;
            }

            set
            {
                if (value != floorMaterialNameCheckBox.Checked)
                {
                    floorMaterialNameCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// Reads and selects by display text rather than by item; DispleyTexts is indexed with the
        /// Items selection index, so both arrays must stay parallel.
        /// </summary>
        public string SelectedFloorMaterialName
        {
            get
            {
                // With no items or no selection (index -1) the getter returns an empty string
                // instead of indexing.
                if ((valueBoxFloorMaterialName.Items.Count != 0)
                    && (valueBoxFloorMaterialName.SelectedIndex >= 0))
                {
                    return valueBoxFloorMaterialName.DispleyTexts[
                            valueBoxFloorMaterialName.SelectedIndex];
                }
                else
                {
                    return string.Empty;
                }
            }

            // On an empty list the setter does nothing; otherwise it does an exact, case-sensitive
            // linear search. For example, with texts "A","B" the value "B" selects 1, while "C"
            // matches nothing and falls back to index 0.
            set
            {
                if (valueBoxFloorMaterialName.Items.Count == 0)
                {
                    return;
                }

                for (int i = 0;
                     i < valueBoxFloorMaterialName.DispleyTexts.Length;
                     i++)
                {
                    if (value == valueBoxFloorMaterialName.DispleyTexts[i])
                    {
                        valueBoxFloorMaterialName.SelectedIndex = i;
                        return;
                    }
                }

                valueBoxFloorMaterialName.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Maps the three-entry fire-proof list to the enum by position: 0 is Fireproof, 1 is
        /// Semifireproof, and any other index, including -1 with nothing selected, is None.
        /// </summary>
        public FireProofStructure FireProof
        {
            get
            {
                if (valueBoxFireProof.SelectedIndex == 0)
                {
                    return FireProofStructure.Fireproof;
                }
                else if (valueBoxFireProof.SelectedIndex == 1)
                {
                    return FireProofStructure.Semifireproof;
                }
                else
                {
                    return FireProofStructure.None;
                }
            }

            // The inverse mapping sends every value other than Fireproof and Semifireproof to
            // index 2, so the three values round-trip with the getter.
            set
            {
                if (value == FireProofStructure.Fireproof)
                {
                    valueBoxFireProof.SelectedIndex = 0;
                }
                else if (value == FireProofStructure.Semifireproof)
                {
                    valueBoxFireProof.SelectedIndex = 1;
                }
                else
                {
                    valueBoxFireProof.SelectedIndex = 2;
                }
            }
        }

        /// <summary>
        /// Adds the three size boxes to group 0 in the order height, width, thickness; the
        /// interval-from-top box is not registered.
        /// </summary>
        public virtual void MoveFocusByEnterKey(
                MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxHeight, 0);
            list.Add(textBoxWidth, 0);
            list.Add(textBoxThickness, 0);
        }

        /// <summary>
        /// Loads every control from the panel while bStarted is still false, then ends by setting
        /// bStarted so that later user edits are forwarded.
        /// </summary>
        private void InitParam()
        {
            if (panel != null)
            {
                // The floor list is filled only when a height setting exists with at least one
                // floor; otherwise the list keeps no items.
                if (panel.floorHeightSetting != null
                    && panel.floorHeightSetting.FloorCount > 0)
                {
                    flatComboBoxFL.Items.AddRange(
                        panel.floorHeightSetting.GetNamesArray());

                    // The index is FloorCount - 2 - CurrentFloorNo, clamped to 0. For example,
                    // FloorCount 5 and CurrentFloorNo 1 give diff -3 and index 2, while
                    // CurrentFloorNo 4 gives -1, which is clamped to 0.
                    int diff = -1
                             - 1
                             - panel.floorHeightSetting.CurrentFloorNo;
                    int index =
                        panel.floorHeightSetting.FloorCount + diff;
                    index = (index >= 0) ? index : 0;
                    flatComboBoxFL.Selected = index;
                }

                radioTypeComboBox.Selected = panel.RadioType;

                // These assignments fire TextChanged, but the handlers return at once because
                // bStarted is still false.
                textBoxHeight.ValueDouble = panel.Height;
                textBoxWidth.ValueDouble = panel.Width;
                textBoxThickness.ValueDouble = panel.Thickness;
                textBoxIntervalFromTop.ValueDouble =
                    panel.IntervalFromTop;
                flatComboBoxFL.Selected = panel.SelectedFloor;

                // All nine buttons are cleared first so that exactly one ends up checked by the
                // switch below.
                buttonAlignVLeftTop.Checked = false;
                buttonAlignVTop.Checked = false;
                buttonAlignVRightTop.Checked = false;
                buttonAlignVLeft.Checked = false;
                buttonAlignVCenter.Checked = false;
                buttonAlignVRight.Checked = false;
                buttonAlignVLeftBottom.Checked = false;
                buttonAlignVBottom.Checked = false;
                buttonAlignVRightBottom.Checked = false;

                switch (panel.Position)
                {
                    // Any alignment outside the nine listed cases is shown as LeftTop, although
                    // panel.Position itself is left unchanged.
                    default:
                    case ValleLia.Drawing.Text.Alignment.LeftTop:
                        buttonAlignVLeftTop.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Top:
                        buttonAlignVTop.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.RightTop:
                        buttonAlignVRightTop.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Left:
                        buttonAlignVLeft.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Center:
                        buttonAlignVCenter.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Right:
                        buttonAlignVRight.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.LeftBottom:
                        buttonAlignVLeftBottom.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.Bottom:
                        buttonAlignVBottom.Checked = true;
                        break;

                    case ValleLia.Drawing.Text.Alignment.RightBottom:
                        buttonAlignVRightBottom.Checked = true;
                        break;
                }

                // Goes through the FireProof property so the enum is turned into the list index by
                // the same mapping the getter reverses.
                FireProof = panel.FireProof;

                floorMaterialNameCheckBox.Checked =
                    panel.IsUseMaterialName;
                // The material list is editable only when the panel uses material names; the
                // empty-list check below can still disable it.
                valueBoxFloorMaterialName.Enabled = panel.IsUseMaterialName;
                ValueBoxItems items =
                    panel.GetFloorMaterialNameItems();
                for (int i = 0; i < items.Count; i++)
                {
                    valueBoxFloorMaterialName.Items.Add(
                                        items[i]);
                }

                // With no material items, both the check box and the list are disabled, which
                // overrides the enabled state set above.
                if (items.Count == 0)
                {
                    floorMaterialNameCheckBox.Enabled = false;
                    valueBoxFloorMaterialName.Enabled = false;
                }

                // Display texts are assigned after the items so that each index in Items has a
                // text at the same index, as SelectedFloorMaterialName relies on.
                valueBoxFloorMaterialName.DispleyTexts =
                    panel.GetFloorMaterialNameDispleyTexts();
                valueBoxFloorMaterialName.SelectedText =
                    panel.SelectedFloorMaterialName;

                // Runs after the radio type is restored so the enabled states match the loaded
                // type.
                SetControlEnabled();
            }

            bStarted = true;
        }

        /// <summary>
        /// Only index 1 (CubeCenter) enables width, height and the alignment group, and indices 0,
        /// 2 and 3 disable them. Thickness and interval-from-top are never touched, and any other
        /// index leaves all states as they were.
        /// </summary>
        private void SetControlEnabled()
        {
            switch (radioTypeComboBox.Selected)
            {
                case 0: // RectangleTwoPoints
                case 2: // RectangleFourPoints
                case 3: // PolyfaceFreePoints
                    textBoxHeight.Enabled = false;
                    textBoxWidth.Enabled = false;
                    groupBox1.Enabled = false;
                    break;

                case 1: // CubeCenter
                    textBoxHeight.Enabled = true;
                    textBoxWidth.Enabled = true;
                    groupBox1.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Stores the new type and then refreshes the enabled states; both happen only when a panel
        /// exists.
        /// </summary>
        private void RadioTypeComboBox_SelectedChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.RadioType = radioTypeComboBox.Selected;
                SetControlEnabled();
            }
        }

        /// <summary>
        /// Runs on every text change, so each edit writes the box's current ValueDouble to the
        /// panel rather than waiting for the edit to be confirmed.
        /// </summary>
        private void TextBoxHeight_TextChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Height = textBoxHeight.ValueDouble;
            }
        }

        private void TextBoxWidth_TextChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Width = textBoxWidth.ValueDouble;
            }
        }

        private void TextBoxThickness_TextChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Thickness = textBoxThickness.ValueDouble;
            }
        }

        /// <summary>
        /// Follows the same pattern for the interval from top; this box is enabled for every
        /// creation type.
        /// </summary>
        private void TextBoxIntervalFromTop_TextChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.IntervalFromTop = textBoxIntervalFromTop.ValueDouble;
            }
        }

        /// <summary>
        /// Forwards the selected floor index as is; the panel receives the list position, not the
        /// floor name.
        /// </summary>
        private void FlatComboBoxFL_SelectedChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.SelectedFloor = flatComboBoxFL.Selected;
            }
        }

        /// <summary>
        /// Each alignment handler sets its own button and clears the other eight before the
        /// bStarted check, so the buttons act as a radio group even before start, and only after
        /// start is Position written.
        /// </summary>
        private void ButtonAlignVLeftTop_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = true;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.LeftTop;
            }
        }

        private void ButtonAlignVTop_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = true;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.Top;
            }
        }

        private void ButtonAlignVRightTop_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = true;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.RightTop;
            }
        }

        private void ButtonAlignVLeft_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = true;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.Left;
            }
        }

        private void ButtonAlignVCenter_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = true;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.Center;
            }
        }

        private void ButtonAlignVRight_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = true;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.Right;
            }
        }

        private void ButtonAlignVLeftBottom_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = true;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.LeftBottom;
            }
        }

        private void ButtonAlignVBottom_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = true;
            buttonAlignVRightBottom.Checked = false;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.Bottom;
            }
        }

        private void ButtonAlignVRightBottom_Click(object sender, EventArgs e)
        {
            buttonAlignVLeftTop.Checked = false;
            buttonAlignVTop.Checked = false;
            buttonAlignVRightTop.Checked = false;
            buttonAlignVLeft.Checked = false;
            buttonAlignVCenter.Checked = false;
            buttonAlignVRight.Checked = false;
            buttonAlignVLeftBottom.Checked = false;
            buttonAlignVBottom.Checked = false;
            buttonAlignVRightBottom.Checked = true;

            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.Position =
                        ValleLia.Drawing.Text.Alignment.RightBottom;
            }
        }

        /// <summary>
        /// Reuses the FireProof getter, so the panel receives the same index-to-enum mapping shown
        /// in the list.
        /// </summary>
        private void ValueBoxFireProof_SelectedIndexChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.FireProof = FireProof;
            }
        }

        /// <summary>
        /// Selecting a material stores its display text and also sets the fire-proof list from the
        /// selected item. This requires every material item to be a boxed FireProofStructure, or
        /// the cast throws.
        /// </summary>
        private void ValueBoxFloorMaterialName_SelectedIndexChanged(
                        object sender,
                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            if (panel != null)
            {
                panel.SelectedFloorMaterialName = valueBoxFloorMaterialName.DispleyTexts[
                                            valueBoxFloorMaterialName.SelectedIndex];
                // Setting FireProof here changes the fire-proof list index, which ties the
                // fire-proof rating to the chosen material.
                FireProof = (FireProofStructure)valueBoxFloorMaterialName.SelectedItem;
            }
        }

        /// <summary>
        /// Unlike the other handlers, the list's enabled state is updated even when panel is null;
        /// only the write to the panel is guarded.
        /// </summary>
        private void FloorMaterialNameCheckBox_CheckedChanged(
                                        object sender,
                                        EventArgs e)
        {
            if (bStarted == false)
            {
                return;
            }

            valueBoxFloorMaterialName.Enabled = floorMaterialNameCheckBox.Checked;
            if (panel != null)
            {
                panel.IsUseMaterialName = floorMaterialNameCheckBox.Checked;
            }
        }
    }
}
