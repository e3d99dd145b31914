/*
 * Shows a compact size picker that mirrors a SetSizePanel. It copies that panel's two size lists
 * and its radio choice, lays itself out for duct or pipe sizing, and writes each user change back
 * to the panel. SetPanel is the single rebuild step. The constructor, radio changes, the swap
 * button, the numeric dialog and SetRefrigerantSetting all end in it, and it re-reads items and
 * indices from the panel each time. The initializing flag is shared by SetPanel and the handlers,
 * so selections made in code are not echoed back into the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Facility
{
    public partial class SetSizeContextPanel : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Set once in the constructor. True gives the duct layout; false gives the pipe layout,
        /// which has a third radio button.
        /// </summary>
        bool ductMode;
        /// <summary>
        /// While true, the radio and list handlers do nothing. This keeps changes made by SetPanel
        /// or the RadioButtonSelectedIndex setter from reaching the panel or starting another
        /// rebuild.
        /// </summary>
        bool initializing;

        Tools.RefrigerantSizeSetting refrigerantSetting;

        SetSizePanel panel;

        public SetSizeContextPanel(bool ductMode, Tools.RefrigerantSizeSetting refrigerantSetting,
            SetSizePanel panel)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            initializing = true;

            this.Text = "サイズ";
            ValleLia.Application.ToolTip.Set(flatButtonSwap, "PipingCreate.WHChange", 2);

            this.panel = panel;
            this.ductMode = ductMode;
            this.refrigerantSetting = refrigerantSetting;

            // The setter checks one radio button after clearing initializing, so
            // radioButton_CheckedChanged already runs here: it writes the same index back and
            // calls SetPanel before the explicit call below.
            this.RadioButtonSelectedIndex = panel.RadioButtonSelectedIndex;

            this.SetPanel();
        }

        /// <summary>
        /// Each mode property pairs ductMode with one radio button; in the pipe layout a checked
        /// radioButton2 matches none of them.
        /// </summary>
        public bool PipeMode
        {
            get
            {
                return !ductMode && radioButton1.Checked;
            }
        }

        public bool RefrigerantPipeMode
        {
            get
            {
                return !ductMode && radioButton3.Checked;
            }
        }

        public bool RectDuctMode
        {
            get
            {
                return ductMode && radioButton1.Checked;
            }
        }

        public bool CircleDuctMode
        {
            get
            {
                return ductMode && radioButton2.Checked;
            }
        }

        public int RadioButtonSelectedIndex
        {
            // Maps the checked button to 0, 1 or 2; when no button is checked the result is also
            // 2.
            get
            {
                if (radioButton1.Checked)
                {
                    return 0;
                }
                if (radioButton2.Checked)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }

            set
            {
                // All three buttons are cleared with initializing set to true, so these unchecks
                // never reach the panel.
                this.initializing = true;

                radioButton1.Checked = false;
                radioButton2.Checked = false;
                this.radioButton3.Checked = false;

                // initializing is reset before the chosen button is checked, so its CheckedChanged
                // does run the handler. A value outside 0 to 2 leaves every button unchecked, and
                // the getter then reports 2.
                this.initializing = false;

                switch (value)
                {
                    case 0:
                        radioButton1.Checked = true;
                        break;

                    case 1:
                        radioButton2.Checked = true;
                        break;

                    case 2:
                        radioButton3.Checked = true;
                        break;
                }
            }
        }

        public event EventHandler RefrigerantSettingClicked;

        public event EventHandler DuctulatorButtonClick;

        public void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(listBoxSize1, 0);
            list.Add(listBoxSize2, 0);
        }

        #region パブリック メソッド

        public void SetRefrigerantSetting(Tools.RefrigerantSizeSetting setting)
        {
            this.refrigerantSetting = setting;
            SetPanel();
        }

        #endregion

        /// <summary>
        /// Enter pressed inside this control is sent to the main form as the Enter operation
        /// command, and the key still goes on to base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return && this.ContainsFocus)
            {
                string commandNameEnter = "Cmd.Operation.Enter";
                Application.MainForm.OnCommand(commandNameEnter);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Rebuilds layout, list contents and selections from the current mode and panel state.
        /// initializing stays true throughout, so no selection made here is sent back to the panel.
        /// </summary>
        private void SetPanel()
        {
            this.initializing = true;

            // The ductulator button is enabled in duct layout, and in pipe layout only for the
            // plain pipe choice.
            ductulatorButton.Enabled = true;
            if (!ductMode)
            {
                if (!PipeMode)
                {
                    ductulatorButton.Enabled = false;
                }
            }

            if (RectDuctMode)
            {
                this.listBoxSize1.Width = this.listBoxSize2.Width;

                this.labelCross.Visible = true;
                this.listBoxSize2.Visible = true;
                this.flatButtonSwap.Visible = true;
            }
            else
            {
                if (RefrigerantPipeMode)
                {
                    System.Drawing.Point locationListBoxSize1 = this.listBoxSize1.Location;
                    System.Drawing.Point locationListBox2Size2 = this.listBoxSize2.Location;

                    // Widens the first list so its right edge meets the second list's right edge.
                    // For example, list1.X 10, list2.X 120 and width 100 give width 210, so the
                    // right edge is at 220.
                    Int32 defWidth = listBoxSize2.Width - locationListBoxSize1.X;

                    Int32 newWidth = locationListBox2Size2.X + defWidth;
                    this.listBoxSize1.Width = newWidth;

                    this.labelCross.Visible = false;
                    this.listBoxSize2.Visible = false;
                    this.flatButtonSwap.Visible = false;
                }
                else
                {
                    System.Drawing.Point locationFlatButtonSwap = this.flatButtonSwap.Location;
                    System.Drawing.Point locationListBoxSize1 = this.listBoxSize1.Location;

                    // Same widening, but up to the swap button's right edge, because only one size
                    // is shown.
                    Int32 defWidth = flatButtonSwap.Width - locationListBoxSize1.X;

                    Int32 newWidth = locationFlatButtonSwap.X + defWidth;
                    this.listBoxSize1.Width = newWidth;

                    this.labelCross.Visible = false;
                    this.listBoxSize2.Visible = false;
                    this.flatButtonSwap.Visible = false;
                    this.refrigerantPipeSizeflatButton.Visible = false;
                }
            }

            if (ductMode)
            {
                this.radioButton1.Text = "矩形ダクト";
                this.radioButton2.Text = "スパイラル、フレキシブルダクト";

                this.radioButton3.Visible = false;

                // Read before the lists move, so the cross label keeps its vertical offset from
                // the first list.
                int topOffset = listBoxSize1.Top;

                // The lists move up to 5 device pixels below the second radio button, into the
                // space of the hidden third button.
                int margin = DpiHelper.ToDevice(5);
                int newListBoxTop = radioButton2.Bottom + margin;

                this.listBoxSize1.Top = newListBoxTop;
                this.listBoxSize2.Top = this.listBoxSize1.Top;

                int cross = this.labelCross.Top - topOffset;
                int newLabelCrossTop = this.listBoxSize1.Top + cross;

                this.labelCross.Top = newLabelCrossTop;

                // The numeric button goes 3 device pixels under the lists, and the control's
                // height ends 3 device pixels below that button.
                int margin2 = DpiHelper.ToDevice(3);

                int intNewFlatButtonNumTop = listBoxSize2.Bottom + margin2;

                flatButtonNum.Top = intNewFlatButtonNumTop;

                this.Height = flatButtonNum.Bottom + margin2;
            }
            else
            {
                this.radioButton1.Text = "配管";
                this.radioButton2.Text = "冷媒用銅管";
                this.radioButton3.Text = "冷媒用銅管 (2、3管式)";
                this.flatButtonNum.Visible = false;

                System.Drawing.Point location = flatButtonNum.Location;
                // The height is cut at the numeric button's top, which drops it from view.
                this.Height = location.Y;
            }

            int index1 = panel.ListBox1Index;
            int index2 = panel.ListBox2Index;

            this.listBoxSize1.Items.Clear();
            this.listBoxSize2.Items.Clear();

            this.listBoxSize1.Items.AddRange(panel.ListBoxSize1.Items);
            this.listBoxSize2.Items.AddRange(panel.ListBoxSize2.Items);

            this.refrigerantPipeSizeflatButton.Visible = RefrigerantPipeMode;
            Int32 intRight = this.listBoxSize1.Right;
            // Placed once the first list's width is final, 2 device pixels to the right of it.
            Int32 intDef = DpiHelper.ToDevice(2) + intRight;

            this.refrigerantPipeSizeflatButton.Left = intDef;

            // A stored index outside the item range falls back to the middle item; for example, 7
            // items give index 3. Because initializing is true, the panel keeps its old index
            // until the user picks one.
            if (this.listBoxSize1.Items.Count > 0)
            {
                if (index1 >= 0 && index1 < this.listBoxSize1.Items.Count)
                {
                    this.listBoxSize1.SelectedIndex = index1;
                }
                else
                {
                    int index = this.listBoxSize1.Items.Count / 2;
                    this.listBoxSize1.SelectedIndex = index;
                }
            }
            if (this.listBoxSize2.Items.Count > 0)
            {
                if (index2 >= 0 && index2 < this.listBoxSize2.Items.Count)
                {
                    this.listBoxSize2.SelectedIndex = index2;
                }
                else
                {
                    int index = this.listBoxSize2.Items.Count / 2;
                    this.listBoxSize2.SelectedIndex = index;
                }
            }
            this.ScrollToCenter();
            this.initializing = false;
        }

        /// <summary>
        /// Scrolls each list so the selected item sits in the third visible row; a selected index
        /// of 10 gives TopIndex 8. Indices up to 2, and -1 for an empty list, leave the scroll
        /// position unchanged.
        /// </summary>
        private void ScrollToCenter()
        {
            int index1 = this.listBoxSize1.SelectedIndex;
            int index2 = this.listBoxSize2.SelectedIndex;

            if (index1 > 2)
            {
                this.listBoxSize1.TopIndex = index1 - 2;
            }

            if (index2 > 2)
            {
                this.listBoxSize2.TopIndex = index2 - 2;
            }
        }

        /// <summary>
        /// Shared by all three radio buttons. A user choice stores the new index in the panel and
        /// then rebuilds from the panel's state.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                panel.RadioButtonSelectedIndex = this.RadioButtonSelectedIndex;
                this.SetPanel();
            }
        }

        /// <summary>
        /// Scrolls again once the control has loaded, after the constructor's SetPanel has set the
        /// selections.
        /// </summary>
        private void SetSizeContextPanel_Load(object sender, EventArgs e)
        {
            this.ScrollToCenter();
        }

        /// <summary>
        /// User picks are stored in the panel, so the next SetPanel restores them.
        /// </summary>
        private void listBoxSize1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                this.panel.ListBox1Index = this.listBoxSize1.SelectedIndex;
            }
        }

        private void listBoxSize2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                this.panel.ListBox2Index = this.listBoxSize2.SelectedIndex;
            }
        }

        /// <summary>
        /// The panel does the swap itself; SetPanel then reloads both lists and their selections
        /// from it.
        /// </summary>
        private void flatButtonSwap_ButtonClick(object sender, EventArgs e)
        {
            this.panel.Swap();

            this.SetPanel();
        }

        private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
        {
            // Raised with null event args; nothing happens when no handler is attached.
            if (RefrigerantSettingClicked != null)
                RefrigerantSettingClicked(this, null);
        }

        private void flatButtonNum_ButtonClick(object sender, EventArgs e)
        {
            // The dialog asks for a second value only in rectangular duct mode. On OK the sizes go
            // to the panel, and SetPanel reloads the lists and selections from it.
            SetSizeDialog dialog = new SetSizeDialog(RectDuctMode);
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                double size1 = dialog.Size1;
                this.panel.SetSize1(size1);

                if (RectDuctMode)
                {
                    double size2 = dialog.Size2;
                    this.panel.SetSize2(size2);
                }
                this.ScrollToCenter();
                this.SetPanel();
            }
        }

        private void ductulatorButton_ButtonClick(object sender, EventArgs e)
        {
            // The hosting form is closed before DuctulatorButtonClick is raised, and the event
            // passes on the button's own sender and args.
            this.ParentForm.Close();

            if (DuctulatorButtonClick != null)
                DuctulatorButtonClick(sender, e);
        }
    }
}
