/*
 * A UserControl that shows and edits the ceiling or roof creation settings held by a
 * CeilingCreatePanel object: creation mode, height, width, thickness, interval from bottom, floor
 * and a nine-way position. The constructor builds the controls, then InitParam copies the panel's
 * values into them and only then sets bStarted. Every change handler returns early while bStarted
 * is false, so the values written during initialisation are not pushed back into the panel. After
 * start, each handler writes its control's value straight into the shared panel object. The mode
 * selection decides which inputs are enabled, and the nine position buttons behave as one radio
 * group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 天井・屋根を作成するToolStripPanel
    /// </summary>
    public partial class CeilingCreateContextPanel : UserControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Collect pointer.
        /// </summary>
        private CeilingCreatePanel panel;

        /// <summary>
        /// 初期化完了フラグ
        /// </summary>
        private bool bStarted;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="panel"></param>
        public CeilingCreateContextPanel(CeilingCreatePanel panel)
        {
            // Stays false unless every step in the try block completes, which lets the finally
            // block tell a failed construction from a successful one.
            bool bReturn = false;
            try
            {
                // デザイン上必要です。
                InitializeComponent();

                // Runs after InitializeComponent because the default font is applied to child
                // controls that must already exist.
                Application.DpiHelper.SetupDefaultFont(this);

                // Must be false before InitParam runs, so that change events raised by InitParam's
                // value assignments are ignored by the handlers.
                bStarted = false;
                this.panel = panel;

                // パラメータ初期化
                InitParam();

                // Reached only if InitializeComponent, the font setup and InitParam all returned
                // without throwing.
                bReturn = true;
            }
            finally
            {
                // On failure the half-built control is disposed here; with no catch block, the
                // exception still reaches the caller.
                if (bReturn == false)
                {
                    // Releases the designer components through the partial class's Dispose
                    // override before the exception propagates.
                    this.Dispose();
                }
            }

        }

        /// <summary>
        /// IMoveFocusByEnterKey interface method.
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // 平面図２点指示
            list.Add(this.textBoxHeight, 0);
            // Enter moves focus from height to width to thickness, with all three in group 0; the
            // interval and floor inputs are not in this list.
            list.Add(this.textBoxWidth, 0);
            list.Add(this.textBoxThickness, 0);
        }

        /// <summary>
        /// パラメータ初期化
        /// </summary>
        private void InitParam()
        {
            // With a null panel every control keeps its designer default, but bStarted is still
            // set at the end.
            CeilingCreatePanel p = panel;
            if (p != null)
            {
                FloorHeightSetting fs = p.floorHeightSetting;
                if (fs != null)
                {
                    // The floor list is filled only when at least one floor exists; otherwise the
                    // floor combo stays empty.
                    if (fs.FloorCount > 0)
                    {
                        // 階の一覧を作る
                        FloorHeightSetting f = panel.floorHeightSetting;
                        // Combo indices follow the order of GetNamesArray, and the arithmetic
                        // below depends on that order.
                        flatComboBoxFL.Items.AddRange(f.GetNamesArray());

                        // 現在選択中の階を設定
                        int n = -2 - panel.floorHeightSetting.CurrentFloorNo;   // (n > 0は以上ならbasement,それ以外はFloor)
                        // Maps the current floor number to a combo index. With FloorCount 5 and
                        // CurrentFloorNo 0: n = -2 and n2 = 3. With CurrentFloorNo 2: n = -4 and
                        // n2 = 1. Only the lower bound is clamped: CurrentFloorNo 5 gives n2 = -2,
                        // which becomes 0.
                        int n2 = panel.floorHeightSetting.FloorCount + n;     //配列へ変換
                        if (n2 < 0) n2 = 0;
                        // This index is replaced a few lines below by p.SelectedFloor, so the
                        // floor combo ends on the panel's stored selection.
                        flatComboBoxFL.Selected = n2;
                    }
                }

                // 各パラメータ値
                radioTypeComboBox.Selected = p.RadioType;
                // Any TextChanged raised by these assignments reaches handlers that return at
                // once, because bStarted is still false.
                textBoxHeight.ValueDouble = p.Height;
                textBoxWidth.ValueDouble = p.Width;
                textBoxThickness.ValueDouble = p.Thickness;
                textBoxIntervalFromBottom.ValueDouble = p.IntervalFromBottom;

                // Runs whenever the panel is non-null, so it overrides the index computed from
                // CurrentFloorNo.
                flatComboBoxFL.Selected = p.SelectedFloor;

                // 位置
                buttonAlignVLeftTop.Checked = false;
                // All nine buttons are cleared first, so exactly one is checked after the switch
                // below.
                buttonAlignVTop.Checked = false;
                buttonAlignVRightTop.Checked = false;
                buttonAlignVLeft.Checked = false;
                buttonAlignVCenter.Checked = false;
                buttonAlignVRight.Checked = false;
                buttonAlignVLeftBottom.Checked = false;
                buttonAlignVBottom.Checked = false;
                buttonAlignVRightBottom.Checked = false;

                // A Position value with no case of its own falls to default and checks the LeftTop
                // button, the same as LeftTop itself.
                switch (p.Position)
                {
                    case Alignment.LeftTop:
                    default:
                        buttonAlignVLeftTop.Checked = true;
                        break;
                    case Alignment.Top:
                        buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.RightTop:
                        buttonAlignVRightTop.Checked = true;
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
                    case Alignment.LeftBottom:
                        buttonAlignVLeftBottom.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        buttonAlignVRightBottom.Checked = true;
                        break;
                    case Alignment.Bottom:
                        buttonAlignVBottom.Checked = true;
                        break;
                }

                // コントロール無効有効
                SetControlEnabled();

            }

            // Set even when the panel is null; from here on, every handler acts on user changes.
            bStarted = true;
        }

        /// <summary>
        /// コントロール無効有効
        /// </summary>
        private void SetControlEnabled()
        {
            // Modes 0, 2 and 3 disable height, width and the position group, and mode 1 enables
            // them. Any other index leaves the Enabled states as they were.
            switch (radioTypeComboBox.Selected)
            {
                case 0:     // 平面二点指示
                case 2:     // 平面四点指示
                case 3:     // カスタム押し出し
                    textBoxHeight.Enabled = false;
                    textBoxWidth.Enabled = false;
                    groupBox1.Enabled = false;        // 二点格納位置
                    break;
                case 1:     // 立方体中心
                    textBoxHeight.Enabled = true;
                    textBoxWidth.Enabled = true;
                    groupBox1.Enabled = true;        // 二点格納位置
                    break;
            }

        }

        /// <summary>
        /// Before start, the mode comes from InitParam, which already calls SetControlEnabled
        /// itself.
        /// </summary>
        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }
            CeilingCreatePanel p = panel;
            if (p == null)
            {
                return;
            }

            // Stores the mode in the panel, then refreshes which inputs are enabled from the
            // combo's current selection.
            p.RadioType = radioTypeComboBox.Selected;
            SetControlEnabled();
        }

        /// <summary>
        /// Writes the parsed length into the panel on each text change, so the panel tracks partial
        /// input as it is typed.
        /// </summary>
        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Height = textBoxHeight.ValueDouble;
            }
        }

        /// <summary>
        /// Same pattern as height: after start, each text change copies the width value into the
        /// panel.
        /// </summary>
        private void textBoxWidth_TextChanged(object sender, EventArgs e)
        {
            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Width = textBoxWidth.ValueDouble;
            }
        }

        /// <summary>
        /// After start, copies the thickness value into the panel on each text change.
        /// </summary>
        private void textBoxThickness_TextChanged(object sender, EventArgs e)
        {
            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Thickness = textBoxThickness.ValueDouble;
            }
        }

        /// <summary>
        /// After start, copies the interval-from-bottom value into the panel on each text change.
        /// </summary>
        private void textBoxIntervalFromBottom_TextChanged(object sender, EventArgs e)
        {
            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.IntervalFromBottom = textBoxIntervalFromBottom.ValueDouble;
            }
        }

        /// <summary>
        /// Stores the combo index directly, the same index space that InitParam reads back from
        /// SelectedFloor.
        /// </summary>
        private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.SelectedFloor = flatComboBoxFL.Selected;
            }
        }

        /// <summary>
        /// The check states change even before start; only the write to the panel's Position is
        /// gated by bStarted. Every button handler below repeats this pattern with its own
        /// Alignment value.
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.LeftTop;
            }
        }

        /// <summary>
        /// Checks only the Top button, then stores Alignment.Top once initialisation has finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.Top;
            }
        }

        /// <summary>
        /// Checks only the RightTop button, then stores Alignment.RightTop once initialisation has
        /// finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.RightTop;
            }
        }

        /// <summary>
        /// Checks only the Left button, then stores Alignment.Left once initialisation has
        /// finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.Left;
            }
        }

        /// <summary>
        /// Checks only the Center button, then stores Alignment.Center once initialisation has
        /// finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.Center;
            }
        }

        /// <summary>
        /// Checks only the Right button, then stores Alignment.Right once initialisation has
        /// finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.Right;
            }
        }

        /// <summary>
        /// Checks only the LeftBottom button, then stores Alignment.LeftBottom once initialisation
        /// has finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.LeftBottom;
            }
        }

        /// <summary>
        /// Checks only the Bottom button, then stores Alignment.Bottom once initialisation has
        /// finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                p.Position = Alignment.Bottom;
            }
        }

        /// <summary>
        /// Checks only the RightBottom button, then stores Alignment.RightBottom once
        /// initialisation has finished.
        /// </summary>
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

            // 初期化完了後
            if (bStarted == false)
            {
                return;
            }

            CeilingCreatePanel p = panel;
            if (p != null)
            {
                // Any new alignment button needs matching lines in each of these handlers and in
                // InitParam's switch to keep exactly one button checked.
                p.Position = Alignment.RightBottom;
            }
        }
    }
}
