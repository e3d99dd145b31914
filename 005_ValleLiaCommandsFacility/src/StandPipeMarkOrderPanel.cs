/*
 * Windows Forms panel for choosing the reference corner and direction used to order stand pipe
 * marks, saved to and restored from application parameters. BasePosition maps three radio buttons
 * to BasePositionType, and Horizontal maps the two-item direction combo to a bool.
 * AcquireParameters and UpdateParameters move both through Parameters under fixed keys. Checking
 * the select option disables the direction combo.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using static ValleLia.Application;

    /// <summary>
    /// 管座マーク順序パネルを表すクラス
    /// </summary>
    public class StandPipeMarkOrderPanel : UserControl, ICommandChildPanel
    {
        private RadioButton radioButtonLeftTop;
        private RadioButton radioButtonLeftBottom;
        private ComboBox comboBoxDirection;
        private RadioButton radioButtonSelect;

        /// <summary>
        /// 基準位置タイプを表す列挙型
        /// </summary>
        public enum BasePositionType
        {
            /// <summary>
            /// 左上
            /// </summary>
            LeftTop,

            /// <summary>
            /// 右上
            /// </summary>
            RightTop,

            /// <summary>
            /// 左下
            /// </summary>
            LeftBottom,

            /// <summary>
            /// 右下
            /// </summary>
            RightBottom,

            /// <summary>
            /// 選択する
            /// </summary>
            Select
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// StandPipeMarkOrderPanelクラスのインスタンスを初期化します
        /// </summary>
        public StandPipeMarkOrderPanel()
        {
            // If initialization fails part way, the controls already created are disposed before
            // the exception is rethrown.
            try
            {
                this.InitializeComponent();

                // 標準フォントの初期化(Font初期化クラスを使用)
                DpiHelper.SetupDefaultFont(this);

                // パネルのラベル表示
                this.Text = "順序";
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Components are released only on an explicit Dispose, not from a finalizer, and the
            // base class gets the call in both cases.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StandPipeMarkOrderPanel));
            this.radioButtonLeftTop = new System.Windows.Forms.RadioButton();
            this.radioButtonLeftBottom = new System.Windows.Forms.RadioButton();
            this.comboBoxDirection = new System.Windows.Forms.ComboBox();
            this.radioButtonSelect = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            //
            // radioButtonLeftTop
            //
            resources.ApplyResources(this.radioButtonLeftTop, "radioButtonLeftTop");
            this.radioButtonLeftTop.Name = "radioButtonLeftTop";
            this.radioButtonLeftTop.TabStop = true;
            this.radioButtonLeftTop.UseVisualStyleBackColor = true;
            //
            // radioButtonLeftBottom
            //
            resources.ApplyResources(this.radioButtonLeftBottom, "radioButtonLeftBottom");
            this.radioButtonLeftBottom.Name = "radioButtonLeftBottom";
            this.radioButtonLeftBottom.TabStop = true;
            this.radioButtonLeftBottom.UseVisualStyleBackColor = true;
            //
            // comboBoxDirection
            //
            resources.ApplyResources(this.comboBoxDirection, "comboBoxDirection");
            this.comboBoxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDirection.FormattingEnabled = true;
            this.comboBoxDirection.Items.AddRange(new object[] {
            resources.GetString("comboBoxDirection.Items"),
            resources.GetString("comboBoxDirection.Items1")});
            this.comboBoxDirection.Name = "comboBoxDirection";
            //
            // radioButtonSelect
            //
            resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
            this.radioButtonSelect.Name = "radioButtonSelect";
            this.radioButtonSelect.TabStop = true;
            this.radioButtonSelect.UseVisualStyleBackColor = true;
            this.radioButtonSelect.CheckedChanged += new System.EventHandler(this.RadioButtonSelect_CheckedChanged);
            //
            // StandPipeMarkOrderPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonSelect);
            this.Controls.Add(this.comboBoxDirection);
            this.Controls.Add(this.radioButtonLeftBottom);
            this.Controls.Add(this.radioButtonLeftTop);
            this.Name = "StandPipeMarkOrderPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// 基準位置を参照または設定します
        /// </summary>
        public BasePositionType BasePosition
        {
            get
            {
                // Only the left top, left bottom and select buttons exist, so the getter can
                // return only LeftTop, LeftBottom or Select. Any state with neither left button
                // checked, including nothing checked at all, reads as Select.
                if (this.radioButtonLeftTop.Checked)
                {
                    return BasePositionType.LeftTop;
                }
                else if (this.radioButtonLeftBottom.Checked)
                {
                    return BasePositionType.LeftBottom;
                }

                return BasePositionType.Select;
            }

            set
            {
                // The radio buttons share a container, so checking one unchecks the others; the
                // explicit false assignments make every case set all three. RightTop and
                // RightBottom clear all three buttons, and a later read of BasePosition returns
                // Select.
                switch (value)
                {
                    case BasePositionType.LeftTop:
                        this.radioButtonLeftTop.Checked = true;
                        this.radioButtonLeftBottom.Checked = false;
                        this.radioButtonSelect.Checked = false;
                        break;

                    case BasePositionType.RightTop:
                        this.radioButtonLeftTop.Checked = false;
                        this.radioButtonLeftBottom.Checked = false;
                        this.radioButtonSelect.Checked = false;
                        break;

                    case BasePositionType.LeftBottom:
                        this.radioButtonLeftTop.Checked = false;
                        this.radioButtonLeftBottom.Checked = true;
                        this.radioButtonSelect.Checked = false;
                        break;

                    case BasePositionType.RightBottom:
                        this.radioButtonLeftTop.Checked = false;
                        this.radioButtonLeftBottom.Checked = false;
                        this.radioButtonSelect.Checked = false;
                        break;

                    // Select and any undefined enum value check the select button, which through
                    // its CheckedChanged handler disables the direction combo.
                    default:
                        this.radioButtonLeftTop.Checked = false;
                        this.radioButtonLeftBottom.Checked = false;
                        this.radioButtonSelect.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 横方向に並べるか否かを参照または設定します。
        /// trueが横方向に並べます。
        /// falseが縦方向に並べます。
        /// </summary>
        public bool Horizontal
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Index 0 means horizontal; index 1 and no selection (-1) both read as vertical.
                return this.comboBoxDirection.SelectedIndex == 0;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                int index = value ? 0 : 1;
                this.comboBoxDirection.SelectedIndex = index;
            }
        }
        #region ICommandChildPanel メンバ

        /// <summary>
        /// パラメータを取り込みます
        /// </summary>
        public virtual void AcquireParameters()
        {
            // 選択された基準位置
            string name = "CmdPanel.Facility.StandPipeMarkOrderPanel.BasePosition";
            // When this changes the select button, RadioButtonSelect_CheckedChanged also updates
            // the combo's enabled state. A missing parameter gives LeftTop.
            this.BasePosition = Parameters.GetEnum<BasePositionType>(name, BasePositionType.LeftTop);

            // 横方向か縦方向か
            name = "CmdPanel.Facility.StandPipeMarkOrderPanel.Direction";
            // The stored index goes straight into SelectedIndex, with a default of 0 (horizontal).
            // The combo holds two items, and ComboBox throws ArgumentOutOfRangeException for an
            // index below -1 or of 2 or more.
            this.comboBoxDirection.SelectedIndex = Parameters.GetInt32(name, 0);
        }

        /// <summary>
        /// パラメータを保存します
        /// </summary>
        public virtual void UpdateParameters()
        {
            // 選択された基準位置
            string name = "CmdPanel.Facility.StandPipeMarkOrderPanel.BasePosition";
            // The value saved is the one the getter reports, so RightTop and RightBottom never
            // reach storage.
            Parameters.SetValue<BasePositionType>(name, this.BasePosition);

            // 横方向か縦方向か
            name = "CmdPanel.Facility.StandPipeMarkOrderPanel.Direction";
            // The raw index is saved, and AcquireParameters reads it back unchanged; -1 is saved
            // when nothing is selected.
            Parameters.set_Int32(name, this.comboBoxDirection.SelectedIndex);
        }

        #endregion

        private void RadioButtonSelect_CheckedChanged(object sender, EventArgs e)
        {
            // While the select option is checked the direction choice is disabled; it is enabled
            // again as soon as another button takes the check.
            this.comboBoxDirection.Enabled = !this.radioButtonSelect.Checked;
        }
    }
}
