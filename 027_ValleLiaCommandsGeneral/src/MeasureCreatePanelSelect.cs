/*
 * A user control with two radio buttons that chooses between picking points and picking an entity.
 * The choice is saved in Parameters and defaults to point mode. Point mode enables the length
 * panel attached through SetLengthPanel. A copy set up by InitContextPanel forwards mode changes
 * to the original, and only a panel without that link raises SelectModeChanged.
 */
using static ValleLia.Application;
using System;

namespace ValleLia.Commands.General
{
    public partial class MeasureCreatePanelSelect : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        public MeasureCreatePanelSelect()
            : base()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "指定方法";
        }


        // 選択モードを取得・設定する
        public bool SelectPoint
        {
            get
            {
                return pointRadioButton.Checked;
            }
            set
            {
                // Both buttons are set so they never disagree, even before layout has grouped
                // them.
                pointRadioButton.Checked = value;
                entityRadioButton.Checked = !value;
            }
        }


        public event EventHandler SelectModeChanged;

        public virtual void AcquireParameters()
        {
            const string appStaticParam_SelectPoint = "Cmd.MeasureCreatePanelSelect.SelectPoint";
            SelectPoint = Parameters.GetBoolean(appStaticParam_SelectPoint, true);
        }

        // コントロールの解放処理を行う
        public virtual void UpdateParameters()
        {
            const string appStaticParam_SelectPoint = "Cmd.MeasureCreatePanelSelect.SelectPoint";
            Parameters.set_Boolean(appStaticParam_SelectPoint, SelectPoint);
        }

        // コンテキストフォーム上にコントロールを配置するメソッド。
        // ギャラリーの上などにコントロールを配置する場合には、InitGalleryパネルを記述する。　
        public void InitContextPanel(MeasureCreatePanelSelect control)
        {
            // コントロールのサイズは固定にする。
            // ボタンの下端に揃える
            Height = entityRadioButton.Bottom;

            // 選択モードを取得する
            contextRibbon = control;
            // Copying the mode fires this panel's CheckedChanged handler when the mode differs,
            // which also forwards it back to the original.
            SelectPoint = control.SelectPoint;
        }

        public void SetLengthPanel(MeasureCreatePanelLength panel)
        {
            lengthPanel = panel;
            // The length panel is usable only in point mode, which also makes its Manualed read
            // false in entity mode.
            lengthPanel.Enabled = SelectPoint;
        }


        /// <summary>
        /// Only the point button is wired, and it fires on both checking and unchecking, so each
        /// mode switch comes here once.
        /// </summary>
        private void PointRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if ( lengthPanel is object )
            {
                lengthPanel.Enabled = SelectPoint;
            }

            if (contextRibbon is object)
            {
                contextRibbon.SelectPoint = SelectPoint;
            }
            else
            {
                // Only the original panel tells listeners that the mode changed.
                SelectModeChanged?.Invoke(this, e);

            }
        }
    }
}
