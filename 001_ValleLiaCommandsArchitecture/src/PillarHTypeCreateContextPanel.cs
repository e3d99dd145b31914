/*
 * Shows and edits the settings held by an owning PillarHTypeCreatePanel for an H-section pillar:
 * placement type, size, web and flange thickness, floor, offset from the bottom, rotation, anchor
 * position, a broken-line flag and cover options. The constructor fills the cover lists from
 * application value lists, then InitParam copies the owner's current values into the controls.
 * Only after InitParam sets bStarted do the event handlers write each control change back into the
 * owner, one property per handler. SetControlEnabled decides which inputs are usable from the type
 * selection and the cover checkbox. The rotation and alignment buttons behave as hand-made radio
 * groups: each click unchecks its siblings and checks itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    public partial class PillarHTypeCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Owner whose properties are read once in InitParam and written by every handler; when it
        /// is null the controls keep their designer defaults and no handler writes anything.
        /// </summary>
        PillarHTypeCreatePanel panel;
        /// <summary>
        /// Stays false while the constructor and InitParam assign control values, so the change
        /// events those assignments raise are ignored. For example, assigning
        /// flatComboBoxFL.Selected from the computed floor index would otherwise write that index
        /// into panel.SelectedFloor before the saved value is loaded.
        /// </summary>
        bool bStarted;

        public PillarHTypeCreateContextPanel(PillarHTypeCreatePanel panel)
        {
            try
            {
                InitializeComponent();

                // Applied after InitializeComponent so the font setup sees the child controls
                // already created.
                DpiHelper.SetupDefaultFont(this);

                bStarted = false;

                this.panel = panel;
                
                ////Column-H Cover 
                var stringListCoverShape = Application.ValueLists["CoverShape"];
                // The order of these names matters: index 0 is treated as PolyLine and every other
                // index as the other shape, both in InitParam and in the shape handler.
                comboBoxResistCoverShape.Items.AddRange(stringListCoverShape.GetNameArray());

                var stringListResistThickness = Application.ValueLists["ResistThickness"];
                // Values, not names, go into the thickness combo, because its text is later read
                // back as an integer.
                comboBoxResistCoverThickness.Items.AddRange(stringListResistThickness.GetValueArray());

                // Must run after both lists are filled, since it sets the shape combo's
                // SelectedIndex to 0 or 1, which requires those items to exist.
                InitParam();
            }
            catch
            {
                // A failure anywhere in construction disposes the half-built control and rethrows
                // the same exception with its original stack trace.
                this.Dispose();

                throw;
            }
        }

        /// <summary>
        /// Adds the editable inputs to the Enter-key focus list, each in group 0, in the order
        /// dimensions, thicknesses, offset, flags, then cover fields; the type and floor combos and
        /// the buttons are not added.
        /// </summary>
        public void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxHeight, 0);
            list.Add(textBoxWidth, 0);
            list.Add(textBoxDepth, 0);
            list.Add(textBoxWebThickness, 0);
            list.Add(textBoxFlangeThickness, 0);
            list.Add(textBoxIntervalFromBottom, 0);
            list.Add(checkBoxHaveBrokenLine, 0);
            list.Add(checkBoxResistCover, 0);
            list.Add(comboBoxResistCoverThickness, 0);
            list.Add(comboBoxResistCoverShape, 0);
        }

        /// <summary>
        /// Copies the owner's state into the controls without feeding it back, then opens the gate
        /// for user edits; it is called once from the constructor.
        /// </summary>
        private void InitParam()
        {
            // With no owner, nothing is loaded, but bStarted is still set at the end.
            if (panel != null)
            {
                FloorHeightSetting floorHeightSetting = panel.floorHeightSetting;
                if (floorHeightSetting != null)
                {
                    // The floor combo is filled only when at least one floor exists; otherwise it
                    // stays empty.
                    if (floorHeightSetting.FloorCount > 0)
                    {
                        flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());

                        // The start index counts from the end of the list: FloorCount - 2 -
                        // CurrentFloorNo, clamped to 0. With 5 floors and current floor 1 it is 5
                        // - 2 - 1 = 2; with current floor 4 it is -1, which becomes 0.
                        int select = -2 - panel.floorHeightSetting.CurrentFloorNo;
                        select += panel.floorHeightSetting.FloorCount;

                        if (select < 0)
                        {
                            select = 0;
                        }

                        flatComboBoxFL.Selected = select;
                    }
                }

                // This assignment can raise SelectedChanged, but the handler is inert here, so
                // enabling is done explicitly by SetControlEnabled below.
                radioTypeComboBox.Selected = panel.RadioType;

                textBoxHeight.ValueDouble = panel.Height;
                textBoxWidth.ValueDouble = panel.Width;
                textBoxDepth.ValueDouble = panel.Depth;
                textBoxWebThickness.ValueDouble = panel.WebThickness;
                textBoxFlangeThickness.ValueDouble = panel.FlangeThickness;
                checkBoxHaveBrokenLine.Checked = panel.HaveBrokenLine;
                textBoxIntervalFromBottom.ValueDouble = panel.IntervalFromBottom;
                // Assigned after the computed floor index, so the owner's stored SelectedFloor is
                // what the combo finally shows whenever the owner exists.
                flatComboBoxFL.Selected = panel.SelectedFloor;

                // The two rotation buttons are set as an exclusive pair from the single IsRotate90
                // flag.
                buttonRotate0.Checked = (panel.IsRotate90 ? false : true);
                buttonRotate90.Checked = panel.IsRotate90;

                //配置
                buttonAlignVLeftTop.Checked = false;
                // All nine anchor buttons are cleared first so exactly one ends up checked after
                // the switch.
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
                    case Alignment.LeftBottom:
                        buttonAlignVLeftBottom.Checked = true;
                        break;
                    case Alignment.Bottom:
                        buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        buttonAlignVRightBottom.Checked = true;
                        break;
                    case Alignment.Left:
                        buttonAlignVLeft.Checked = true;
                        break;
                    case Alignment.Center:
                        buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.Right:
                        buttonAlignVRight.Checked = true;
                        break;
                    case Alignment.LeftTop:
                    // Any Position value not listed, as well as LeftTop itself, checks the
                    // left-top button.
                    default:
                        buttonAlignVLeftTop.Checked = true;
                        break;
                    case Alignment.Top:
                        buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.RightTop:
                        buttonAlignVRightTop.Checked = true;
                        break;
                }

                //Coverの設定
                checkBoxResistCover.Checked = panel.IsResistCover;
                // PolyLine maps to index 0 and every other shape to index 1, matching the reverse
                // mapping in the shape handler.
                if (panel.ResistCoverShape == ResistCoverSetting.Shape.PolyLine)
                {
                    comboBoxResistCoverShape.SelectedIndex = 0;
                }
                else
                {
                    comboBoxResistCoverShape.SelectedIndex = 1;
                }
                // The thickness is shown as text; the combo's integer value type is what the
                // handler reads back.
                comboBoxResistCoverThickness.Text = panel.ResistCoverThickness.ToString();

                // Run here because the handlers that would normally update enabling are still
                // inert.
                SetControlEnabled();
            }

            // From this point every control event is forwarded to the owner.
            bStarted = true;
        }

        //各種入力項目の有効/無効を設定する
        private void SetControlEnabled()
        {
            // Types 0 and 2 disable height, width and the anchor group; type 1 enables them. Any
            // other value leaves their current enabled state unchanged.
            int type = radioTypeComboBox.Selected;
            if (type == 0 || type == 2)
            {
                //長方形
                textBoxHeight.Enabled = false;
                textBoxWidth.Enabled = false;
                groupBox1.Enabled = false;
            }
            else if (type == 1)
            {
                //立法体
                textBoxHeight.Enabled = true;
                textBoxWidth.Enabled = true;
                groupBox1.Enabled = true;
            }

            // The cover inputs follow the checkbox regardless of type.
            panelResistCover.Enabled = checkBoxResistCover.Checked;
        }

        #region 入力関係のイベントハンドラ

        /// <summary>
        /// Besides storing the type, re-evaluates which inputs are usable, since the type decides
        /// whether height, width and anchor apply.
        /// </summary>
        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.RadioType = radioTypeComboBox.Selected;
                    SetControlEnabled();
                }
            }
        }

        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    // TextChanged fires on every edit, so each intermediate text, such as "1" then
                    // "12" while typing 12, is written to the owner in turn.
                    panel.Height = textBoxHeight.ValueDouble;
                }
            }
        }

        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Width = textBoxWidth.ValueDouble;
                }
            }
        }

        private void textBoxDepth_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Depth = textBoxDepth.ValueDouble;
                }
            }
        }

        private void textBoxIntervalFromBottom_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.IntervalFromBottom = textBoxIntervalFromBottom.ValueDouble;
                }
            }
        }

        private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    // The floor is stored as the combo's position, not as a floor name or number.
                    panel.SelectedFloor = flatComboBoxFL.Selected;
                }
            }
        }

        private void textBoxWebThickness_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.WebThickness = textBoxWebThickness.ValueDouble;
                }
            }
        }

        private void textBoxFlangeThickness_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.FlangeThickness = textBoxFlangeThickness.ValueDouble;
                }
            }
        }

        /// <summary>
        /// The button states change on every click, even before start or without an owner; only the
        /// write to the owner is gated.
        /// </summary>
        private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    // Each anchor button writes the one Alignment value it stands for; the nine
                    // handlers differ only in which button is checked and which value is stored.
                    panel.Position = Alignment.LeftTop;
                }
            }
        }

        private void buttonAlignVTop_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.Top;
                }
            }
        }

        private void buttonAlignVRightTop_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.RightTop;
                }
            }
        }

        private void buttonAlignVLeft_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.Left;
                }
            }
        }

        private void buttonAlignVCenter_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.Center;
                }
            }
        }

        private void buttonAlignVRight_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.Right;
                }
            }
        }

        private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.LeftBottom;
                }
            }
        }

        private void buttonAlignVBottom_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.Bottom;
                }
            }
        }

        private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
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

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.Position = Alignment.RightBottom;
                }
            }
        }

        /// <summary>
        /// Rotation works like the anchor group with two buttons: the clicked one is checked, the
        /// other cleared, and IsRotate90 follows.
        /// </summary>
        private void buttonRotate0_Click(object sender, EventArgs e)
        {
            buttonRotate0.Checked = true;
            buttonRotate90.Checked = false;

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.IsRotate90 = false;
                }
            }
        }

        private void buttonRotate90_Click(object sender, EventArgs e)
        {
            buttonRotate0.Checked = false;
            buttonRotate90.Checked = true;

            if (bStarted)
            {
                if (panel != null)
                {
                    panel.IsRotate90 = true;
                }
            }
        }

        /// <summary>
        /// Stores the checkbox state directly as the broken-line flag.
        /// </summary>
        private void checkBoxHaveBrokenLine_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.HaveBrokenLine = checkBoxHaveBrokenLine.Checked;
                }
            }
        }

        /// <summary>
        /// Enables the cover panel and stores the flag only after start; before that,
        /// SetControlEnabled has already set the panel from the checkbox.
        /// </summary>
        private void ResistCoverCheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                panelResistCover.Enabled = checkBoxResistCover.Checked;

                if (panel != null)
                {
                    panel.IsResistCover = checkBoxResistCover.Checked;
                }
            }
        }

        private void ComboBoxResistCoverShape_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if ( panel != null )
                {
                    // Index 0 stores PolyLine; any other index, including -1 when nothing is
                    // selected, stores the other shape.
                    if ( comboBoxResistCoverShape.SelectedIndex == 0 )
                    {
                        panel.ResistCoverShape = ResistCoverSetting.Shape.PolyLine;
                    }
                    else
                    {
                        panel.ResistCoverShape = ResistCoverSetting.Shape.Signel;
                    }
                }
            }
        }

        private void ComboBoxResistCoverThickness_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    // The text is read through ValueInteger on every text change, whether it came
                    // from the list or from typing.
                    panel.ResistCoverThickness = comboBoxResistCoverThickness.ValueInteger;
                }
            }
        }

        #endregion


    }
}
