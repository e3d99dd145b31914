/*
 * Holds the rectangle command's settings: the drawing method as a combo box index (0 two corners,
 * 1 center to corner, 2 center) and a width and height used only by method 2. AcquireParameters
 * loads these values and UpdateParameters saves them, putting the method in a static field shared
 * by every instance and the sizes in application Parameters. InitContextPanel links a copy of the
 * panel shown in a context form to the main panel. From then on, the copy's change handlers
 * forward values to the main panel instead of notifying the command.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 矩形パネル
    /// </summary>
    public partial class RectangleCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        //
        // イベント
        //
        //
        /// <summary>
        /// 矩形作図方法ラジオボタン
        /// </summary>
        public event EventHandler RadioChanged;

        //
        // メンバー変数
        //
        //
        /// <summary>
        /// 保存データ
        /// </summary>
        private static int processTypeBackup = 0;
        /// <summary>
        /// コンテクストリボンUI
        /// </summary>
        private RectangleCreatePanel contextRibbon = null;

        /// <summary>
        /// 矩形ー作図区分
        /// </summary>
        public int ProssessType
        {
            // The method is just the combo box's selected index; RectangleCreate switches on 0, 1
            // and 2.
            get
            {
                int value = radioTypeComboBox.Selected;
                return value;
            }
            set
            {
                radioTypeComboBox.Selected = value;
            }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get
            {
                double value = heightValueBox.ValueDouble;
                return value;
            }
            set
            {
                heightValueBox.ValueDouble = value;
            }
        }
        /// <summary>
        /// 幅
        /// </summary>
        public double Width
        {
            get
            {
                double value = widthValueBox.ValueDouble;
                return value;
            }
            set
            {
                widthValueBox.ValueDouble = value;
            }
        }

        //
        // メソッド
        //
        //
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RectangleCreatePanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            Text = "作図方法";

            radioTypeComboBox.ImageList = SmallImages.CreateImageList(16, 16,
                                                                new string[] { "OnTwoPoints",
                                                                               "CubeCenterToPoint",
                                                                               "CubeCenter" });
        }

        /// <summary>
        /// Set controller's contents
        /// </summary>
        public virtual void AcquireParameters()
        {
            // The method is restored from the static backup, which starts at 0, while width and
            // height default to 1000.0 when no value is stored.
            ProssessType = processTypeBackup;

            heightValueBox.ValueDouble = Parameters.GetDouble("CmdPanel.General.CreatePanel.Height", 1000.0);

            widthValueBox.ValueDouble = Parameters.GetDouble("CmdPanel.General.CreatePanel.Width", 1000.0);

            // 高さ、幅
            heightValueBox.Enabled = (radioTypeComboBox.Selected == 2);

            // Only method 2 takes its size from these boxes, so they are enabled only for it; the
            // other methods size the rectangle from picked points.
            widthValueBox.Enabled = (radioTypeComboBox.Selected == 2);
        }

        /// <summary>
        /// Update controller's parameters
        /// </summary>
        public virtual void UpdateParameters()
        {
            // The static backup keeps the last method for later instances of this panel within the
            // running process.
            processTypeBackup = ProssessType;

            Parameters.set_Double("CmdPanel.General.CreatePanel.Height", heightValueBox.ValueDouble);
            Parameters.set_Double("CmdPanel.General.CreatePanel.Width", widthValueBox.ValueDouble);
        }

        /// <summary>
        /// Move focus by enter key
        /// </summary>
        /// <param name="list">Group list of inputs</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Height, then width, are registered for Enter-key focus movement in the same group.
            list.Add(heightValueBox, 0);
            list.Add(widthValueBox, 0);
        }

        /// <summary>
        /// コンテクストパネルの初期化
        /// </summary>
        public void InitContextPanel(RectangleCreatePanel control)
        {
            // Values are copied before contextRibbon is set, so any handler fired by these setters
            // takes the unlinked path instead of forwarding back to the source panel.
            ProssessType = control.ProssessType;
            Height = control.Height;
            Width = control.Width;

            // The handler is called directly so the enabled state of the size boxes matches the
            // copied method.
            RadioTypeComboBox_SelectedChanged(null, null);

            contextRibbon = control;
        }

        /// <summary>
        /// 作図区分が変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // 高さ、幅
            heightValueBox.Enabled = (radioTypeComboBox.Selected == 2);
            widthValueBox.Enabled = (radioTypeComboBox.Selected == 2);

            // A linked context copy only pushes its method to the main panel; the unlinked main
            // panel raises RadioChanged so the command resets its picking.
            if (contextRibbon != null)
            {
                contextRibbon.ProssessType = ProssessType;
                return;
            }

            RadioChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 高さが変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            // A linked copy forwards the new height to the main panel; otherwise
            // CommandOperation.RepeatTemp is called.
            if (contextRibbon != null)
            {
                contextRibbon.Height = Height;
                return;
            }

            CommandOperation.RepeatTemp();
        }

        /// <summary>
        /// 幅が変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Same forwarding rule as the height box, applied to width.
            if (contextRibbon != null)
            {
                contextRibbon.Width = Width;
                return;
            }

            CommandOperation.RepeatTemp();
        }
    }
}
