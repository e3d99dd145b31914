/*
 * A WinForms panel where the user picks a base corner, or a Select option, and a direction for the
 * number order. The BasePosition and Horizontal properties map those choices to the controls.
 * AcquireParameters loads them from the shared Parameters store and UpdateParameters writes them
 * back, both under the same two keys. Every radio or combo change raises OrderChanged, and
 * choosing Select also disables the direction combo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// スリーブ番号の並び順パネル
    /// </summary>
    public class SleeveNumberOrderPanel : UserControl, ICommandChildPanel
    {
        private RadioButton radioButtonSelect;
        private ComboBox comboBoxDirection;
        private RadioButton radioButtonRightBottom;
        private RadioButton radioButtonLeftBottom;
        private RadioButton radioButtonRightTop;
        private RadioButton radioButtonLeftTop;
        private Container components;
        /// <summary>
        /// 基点位置を設定する列挙体
        /// </summary>
        public enum BasePositionType
        {
            LeftTop = 0,
            RightTop = 1,
            LeftBottom = 2,
            RightBottom = 3,
            /// <summary>
            /// Select is also what the BasePosition getter reports when none of the four corner
            /// buttons is checked.
            /// </summary>
            Select = 4,
        }
        /// <summary>
        /// 基点位置
        /// </summary>
        public BasePositionType BasePosition
        {
            // The buttons are tested in a fixed order and the first checked one wins, so if
            // nothing is checked the result falls through to Select.
            get
            {
                if (this.radioButtonLeftTop.Checked)
                {
                    return BasePositionType.LeftTop;
                }
                if (this.radioButtonRightTop.Checked)
                {
                    return BasePositionType.RightTop;
                }
                if (this.radioButtonLeftBottom.Checked)
                {
                    return BasePositionType.LeftBottom;
                }
                if (this.radioButtonRightBottom.Checked)
                {
                    return BasePositionType.RightBottom;
                }
                return BasePositionType.Select;
            }
            set
            {
                // Every branch sets all five buttons explicitly. Any value other than the four
                // corners, including an undefined cast integer, checks the Select button.
                if (value == BasePositionType.LeftTop)
                {
                    this.radioButtonLeftTop.Checked = true;
                    this.radioButtonRightTop.Checked = false;
                    this.radioButtonLeftBottom.Checked = false;
                    this.radioButtonRightBottom.Checked = false;
                    this.radioButtonSelect.Checked = false;
                }
                else if (value == BasePositionType.RightTop)
                {
                    this.radioButtonLeftTop.Checked = false;
                    this.radioButtonRightTop.Checked = true;
                    this.radioButtonLeftBottom.Checked = false;
                    this.radioButtonRightBottom.Checked = false;
                    this.radioButtonSelect.Checked = false;
                }
                else if (value == BasePositionType.LeftBottom)
                {
                    this.radioButtonLeftTop.Checked = false;
                    this.radioButtonRightTop.Checked = false;
                    this.radioButtonLeftBottom.Checked = true;
                    this.radioButtonRightBottom.Checked = false;
                    this.radioButtonSelect.Checked = false;
                }
                else if (value == BasePositionType.RightBottom)
                {
                    this.radioButtonLeftTop.Checked = false;
                    this.radioButtonRightTop.Checked = false;
                    this.radioButtonLeftBottom.Checked = false;
                    this.radioButtonRightBottom.Checked = true;
                    this.radioButtonSelect.Checked = false;
                }
                else
                {
                    this.radioButtonLeftTop.Checked = false;
                    this.radioButtonRightTop.Checked = false;
                    this.radioButtonLeftBottom.Checked = false;
                    this.radioButtonRightBottom.Checked = false;
                    this.radioButtonSelect.Checked = true;
                }
            }
        }

        /// <summary>
        /// 横並び順序
        /// </summary>
        public bool Horizontal
        {
            get
            {
                // Only index 0 reads as horizontal, so index 1 and -1 (no selection) both give
                // false.
                return (this.comboBoxDirection.SelectedIndex == 0);
            }
            set
            {
                // For example, true gives index 0 and false gives 1. Assigning the index raises
                // SelectedIndexChanged and so OrderChanged when the index actually changes.
                int i = ((value) ? 0 : 1);
                this.comboBoxDirection.SelectedIndex = i;
            }
        }

        /// <summary>
        /// 並び順が変更されたときに発生する
        /// </summary>
        public event EventHandler OrderChanged;
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public SleeveNumberOrderPanel()
        {
            // The flag becomes true only after every setup step succeeds. If InitializeComponent
            // or the font setup throws, the finally block disposes the half-built control before
            // the exception leaves the constructor.
            bool disposable = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "Order";
                disposable = true;
            }
            finally
            {
                if (!disposable)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        /// <param name="disposing">マネージリソースを解放する場合True</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit dispose; the base call
            // below runs in both cases.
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
        /// The combo gets its two items from resources in a fixed order, which the Horizontal
        /// property depends on: the first item (index 0) means horizontal. The event handlers wired
        /// here are why later property sets also raise OrderChanged.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SleeveNumberOrderPanel));
            this.radioButtonSelect = new RadioButton();
            this.comboBoxDirection = new ComboBox();
            this.radioButtonRightBottom = new RadioButton();
            this.radioButtonLeftBottom = new RadioButton();
            this.radioButtonRightTop = new RadioButton();
            this.radioButtonLeftTop = new RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonSelect
            // 
            resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
            this.radioButtonSelect.Name = "radioButtonSelect";
            this.radioButtonSelect.TabStop = true;
            this.radioButtonSelect.UseVisualStyleBackColor = true;
            this.radioButtonSelect.CheckedChanged += new EventHandler(this.RadioButtonSelect_CheckedChanged);
            // 
            // comboBoxDirection
            // 
            resources.ApplyResources(this.comboBoxDirection, "comboBoxDirection");
            this.comboBoxDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxDirection.FormattingEnabled = true;
            this.comboBoxDirection.Items.AddRange(new object[] {
                resources.GetString("comboBoxDirection.Items"),
                resources.GetString("comboBoxDirection.Items1")});
            this.comboBoxDirection.Name = "comboBoxDirection";
            this.comboBoxDirection.SelectedIndexChanged += new EventHandler(this.ComboBoxDirection_SelectedIndexChanged);
            // 
            // radioButtonRightBottom
            // 
            resources.ApplyResources(this.radioButtonRightBottom, "radioButtonRightBottom");
            this.radioButtonRightBottom.Name = "radioButtonRightBottom";
            this.radioButtonRightBottom.TabStop = true;
            this.radioButtonRightBottom.UseVisualStyleBackColor = true;
            this.radioButtonRightBottom.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonLeftBottom
            // 
            resources.ApplyResources(this.radioButtonLeftBottom, "radioButtonLeftBottom");
            this.radioButtonLeftBottom.Name = "radioButtonLeftBottom";
            this.radioButtonLeftBottom.TabStop = true;
            this.radioButtonLeftBottom.UseVisualStyleBackColor = true;
            this.radioButtonLeftBottom.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonRightTop
            // 
            resources.ApplyResources(this.radioButtonRightTop, "radioButtonRightTop");
            this.radioButtonRightTop.Name = "radioButtonRightTop";
            this.radioButtonRightTop.TabStop = true;
            this.radioButtonRightTop.UseVisualStyleBackColor = true;
            this.radioButtonRightTop.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonLeftTop
            // 
            resources.ApplyResources(this.radioButtonLeftTop, "radioButtonLeftTop");
            this.radioButtonLeftTop.Name = "radioButtonLeftTop";
            this.radioButtonLeftTop.TabStop = true;
            this.radioButtonLeftTop.UseVisualStyleBackColor = true;
            this.radioButtonLeftTop.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            // 
            // SleeveNumberOrderPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonSelect);
            this.Controls.Add(this.comboBoxDirection);
            this.Controls.Add(this.radioButtonRightBottom);
            this.Controls.Add(this.radioButtonLeftBottom);
            this.Controls.Add(this.radioButtonRightTop);
            this.Controls.Add(this.radioButtonLeftTop);
            this.Name = "SleeveNumberOrderPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region ICommandChildPanelインターフェイスの実装
        /// <summary>
        /// 保存されたパラメータをコントロールに反映する
        /// </summary>
        public virtual void AcquireParameters()
        {
            string ergBase = "CmdPanel.Architecture.SleeveNumberOrderPanel.BasePosition";
            // LeftTop is the default when nothing is stored. Assigning through the property goes
            // through CheckedChanged, so listeners of OrderChanged are notified during loading.
            BasePosition = Parameters.GetEnum<BasePositionType>(ergBase, BasePositionType.LeftTop);
            string ergDirection = "CmdPanel.Architecture.SleeveNumberOrderPanel.Direction";
            // The stored value is applied directly as the combo index, with 0 (horizontal) when
            // absent.
            comboBoxDirection.SelectedIndex = Parameters.GetInt32(ergDirection, 0);
        }

        /// <summary>
        /// コントロールの値でパラメータを更新する
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key;
            string ergBase = "CmdPanel.Architecture.SleeveNumberOrderPanel.BasePosition";
            // These keys must stay identical to the ones in AcquireParameters, or saved values
            // will not round-trip.
            Parameters.SetValue(ergBase, BasePosition);
            key = "CmdPanel.Architecture.SleeveNumberOrderPanel.Direction";
            // The raw index, rather than the Horizontal flag, is stored, so AcquireParameters can
            // assign it straight back.
            Parameters.set_Int32(key, comboBoxDirection.SelectedIndex);

        }
        #endregion

        /// <summary>
        /// This runs on both check and uncheck of Select. Selecting another corner therefore
        /// re-enables the direction combo.
        /// </summary>
        private void RadioButtonSelect_CheckedChanged(object sender, EventArgs e)
        {
            // 位置指示の場合、横並び方向を選択できない
            comboBoxDirection.Enabled = (this.radioButtonSelect.Checked != true);
            OrderChanged?.Invoke(sender, e);
        }
        /// <summary>
        /// The four corner buttons share this handler. One switch raises CheckedChanged on both the
        /// button losing the check and the one gaining it, so OrderChanged can fire twice.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            OrderChanged?.Invoke(sender, e);
        }
        private void ComboBoxDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The sender passed on is the combo box, so listeners can tell a direction change from
            // a corner change.
            OrderChanged?.Invoke(sender, e);
        }
    }
}
