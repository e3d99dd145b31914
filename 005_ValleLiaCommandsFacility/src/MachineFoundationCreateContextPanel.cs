/*
 * Mirrors the settings held by a MachineFoundationCreatePanel in this control's inputs and writes
 * each user edit straight back to that panel. The constructor builds the controls, then InitParam
 * copies the floor list, creation type, sizes, interval and alignment into them and only
 * afterwards sets bStarted; every handler stores to the panel only once bStarted is set, so values
 * loaded during setup are not written back. The nine alignment buttons work as one exclusive
 * group: a click checks its own button, unchecks the other eight and stores the matching
 * Alignment. SetControlEnabled ties the enabled state of height, width and the alignment group to
 * the selected creation type.
 */
using static ValleLia.Application;
using ValleLia.Commands.Fabricate;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// MachineFoundation創建ユーザーコントロールクラス
    /// </summary>
    public partial class MachineFoundationCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Any exception during setup disposes the partly built control and is rethrown, so the
        /// caller never gets a half-initialised panel back.
        /// </summary>
        public MachineFoundationCreateContextPanel(MachineFoundationCreatePanel createPanel)
        {
            try
            {
                this.InitializeComponent();

                DpiHelper.SetupDefaultFont(this);
                // Must be false before InitParam runs, because assigning Selected and ValueDouble
                // there can raise the change events, and the handlers would otherwise push those
                // values back into the panel.
                this.bStarted = false;
                this.panel = createPanel;
                this.InitParam();
            }
            catch
            {
                this.Dispose();
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。パネルの解除に使用
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not when called from
            // a finalizer, where other managed objects may already be gone.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
            // GC.KeepAlive keeps this instance reachable until the end of the method; the same
            // call closes most methods below.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creation panel whose settings this control edits; if it is null, the inputs keep their
        /// designer defaults and no handler stores anything.
        /// </summary>
        private MachineFoundationCreatePanel panel;
        /// <summary>
        /// False until InitParam has finished loading values; gates every write-back to the panel.
        /// </summary>
        private bool bStarted;

        /// <summary>
        /// Enter moves focus through height, width and thickness in that order, all in group 0; the
        /// interval box and the two combos are not part of the sequence.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxHeight, 0);
            list.Add(this.textBoxWidth, 0);
            list.Add(this.textBoxThickness, 0);
            GC.KeepAlive(this);
        }
        private void InitParam()
        {
            FloorHeightSetting setting;
            if (this.panel != null)
            {
                setting = this.panel.FloorHeightSetting;
                // The floor combo is filled only when a setting exists and has at least one floor;
                // otherwise it stays empty.
                if (setting != null && setting.FloorCount > 0)//マルチ階高対応
                {
                    this.flatComboBoxFL.Items.AddRange(this.panel.FloorHeightSetting.GetNamesArray());
                    // Index = FloorCount - 2 - CurrentFloorNo. Example: FloorCount 5 and
                    // CurrentFloorNo 1 give -3, then 5 + (-3) = 2. With CurrentFloorNo 4 the
                    // result is -1, which the next line clamps to 0; there is no clamp at the
                    // upper end.
                    int currentFloorNo = -2 - this.panel.FloorHeightSetting.CurrentFloorNo;
                    int i = this.panel.FloorHeightSetting.FloorCount + currentFloorNo;
                    i = (i >= 0) ? i : 0;
                    this.flatComboBoxFL.Selected = i;
                }

                this.radioTypeComboBox.Selected = this.panel.RadioType;
                this.textBoxHeight.ValueDouble = this.panel.Height;
                this.textBoxWidth.ValueDouble = this.panel.Width;
                this.textBoxThickness.ValueDouble = this.panel.Thickness;
                this.textBoxIntervalFromBottom.ValueDouble = this.panel.IntervalFromBottom;
                // Runs after the list is filled, so the panel's SelectedFloor is the index left
                // showing, replacing the one computed from CurrentFloorNo.
                this.flatComboBoxFL.Selected = this.panel.SelectedFloor;

                // All nine are cleared first so at most one ends up checked; a Position that
                // matches none of the cases leaves the whole group unchecked.
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;

                switch (this.panel.Position)
                {
                    case Alignment.LeftTop:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                    case Alignment.Top:
                        this.buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.RightTop:
                        this.buttonAlignVRightTop.Checked = true;
                        break;
                    case Alignment.Left:
                        this.buttonAlignVLeft.Checked = true;
                        break;
                    case Alignment.Center:
                        this.buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.Right:
                        this.buttonAlignVRight.Checked = true;
                        break;
                    case Alignment.LeftBottom:
                        this.buttonAlignVLeftBottom.Checked = true;
                        break;
                    case Alignment.Bottom:
                        this.buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        this.buttonAlignVRightBottom.Checked = true;
                        break;
                }
                // Applies the enabled state for the type just loaded; the type handler cannot do
                // it here because bStarted is still false.
                this.SetControlEnabled();
            }
            // Set even when panel is null, so handlers start reacting from this point either way.
            this.bStarted = true;
        }

        private void SetControlEnabled()
        {
            // Indexes 0, 2 and 3 disable height, width and the alignment group; only index 1
            // enables them. Any other index leaves the current enabled state unchanged.
            int iType = this.radioTypeComboBox.Selected;
            switch (iType)
            {
                case 0:
                case 2:
                case 3:
                    this.textBoxHeight.Enabled = false;
                    this.textBoxWidth.Enabled = false;
                    this.groupBox1.Enabled = false;
                    break;
                case 1:
                    this.textBoxHeight.Enabled = true;
                    this.textBoxWidth.Enabled = true;
                    this.groupBox1.Enabled = true;
                    break;
            }
            GC.KeepAlive(this);
        }

        private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Both the started flag and a panel are required before the type is stored and the
            // enabled state refreshed.
            if (this.bStarted && (this.panel != null))
            {
                this.panel.RadioType = this.radioTypeComboBox.Selected;
                this.SetControlEnabled();
            }
        }

        private void FlatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            // Stores the chosen floor index as is, without mapping it back to a floor number.
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The checked states change on every click, even before bStarted is set; only the Position
        /// write is gated. The other eight alignment handlers follow the same pattern, each with
        /// its own button and Alignment value.
        /// </summary>
        private void ButtonAlignVLeftTop_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = true;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                // The field is read once into a local, and the null check and assignment both use
                // that local.
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.LeftTop;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the top alignment alone and stores Alignment.Top.
        /// </summary>
        private void ButtonAlignVTop_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = true;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.Top;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the top-right alignment alone and stores Alignment.RightTop.
        /// </summary>
        private void ButtonAlignVRightTop_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = true;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.RightTop;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the left alignment alone and stores Alignment.Left.
        /// </summary>
        private void ButtonAlignVLeft_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = true;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.Left;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the centre alignment alone and stores Alignment.Center.
        /// </summary>
        private void ButtonAlignVCenter_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = true;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.Center;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the right alignment alone and stores Alignment.Right.
        /// </summary>
        private void ButtonAlignVRight_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = true;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.Right;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the bottom-left alignment alone and stores Alignment.LeftBottom.
        /// </summary>
        private void ButtonAlignVLeftBottom_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = true;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.LeftBottom;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the bottom alignment alone and stores Alignment.Bottom.
        /// </summary>
        private void ButtonAlignVBottom_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = true;
            this.buttonAlignVRightBottom.Checked = false;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.Bottom;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Selects the bottom-right alignment alone and stores Alignment.RightBottom.
        /// </summary>
        private void ButtonAlignVRightBottom_ButtonClick(object sender, EventArgs e)
        {
            this.buttonAlignVLeftTop.Checked = false;
            this.buttonAlignVTop.Checked = false;
            this.buttonAlignVRightTop.Checked = false;
            this.buttonAlignVLeft.Checked = false;
            this.buttonAlignVCenter.Checked = false;
            this.buttonAlignVRight.Checked = false;
            this.buttonAlignVLeftBottom.Checked = false;
            this.buttonAlignVBottom.Checked = false;
            this.buttonAlignVRightBottom.Checked = true;

            if (this.bStarted)
            {
                MachineFoundationCreatePanel panel = this.panel;
                if (null != panel)
                {
                    panel.Position = Alignment.RightBottom;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copies the height box's numeric value to the panel on each change; the box is disabled
        /// unless the type index is 1, so this fires only through user input in that mode or
        /// programmatic changes.
        /// </summary>
        private void TextBoxHeight_ValueChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Height = this.textBoxHeight.ValueDouble;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same as height: width is stored on each change and is editable only when the type index
        /// is 1.
        /// </summary>
        private void TextBoxWidth_ValueChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Width = this.textBoxWidth.ValueDouble;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Thickness stays enabled for every type; whether picked from its drop-down presets or
        /// typed, the value reaches the panel through ValueDouble.
        /// </summary>
        private void TextBoxThickness_ValueChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Thickness = this.textBoxThickness.ValueDouble;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stores the interval from the bottom on each change; like thickness, this input is never
        /// disabled by SetControlEnabled.
        /// </summary>
        private void TextBoxIntervalFromBottom_ValueChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.IntervalFromBottom = this.textBoxIntervalFromBottom.ValueDouble;
                }
                GC.KeepAlive(this);
            }
        }
    }
}
