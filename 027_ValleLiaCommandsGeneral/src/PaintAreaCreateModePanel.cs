/*
 * A panel chooses how the canvas area is given: by picking up an existing outline (entity) or by
 * pointing. Two radio buttons hold the choice, and IsSelectEntity reads and sets them as one
 * boolean. AcquireParameters and UpdateParameters load and save that boolean under one Parameters
 * key. RadioChanged is raised whenever the choice changes.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// キャンバス描画指定方法パネル
    /// </summary>
    public partial class PaintAreaCreateModePanel : UserControl, ICommandChildPanel
    {
        #region イベント

        // 指定方法ラジオボタンイベントの定義
        public event EventHandler RadioChanged;

        #endregion

        #region プロパティ

        /// <summary>
        /// 外形を拾うかを得る・設定する
        /// 外形を拾わない場合は指示する
        /// </summary>
        public bool IsSelectEntity
        {
            get
            {
                return this.selectEntityRadioButton.Checked;
            }
            set
            {
                // Both buttons are set explicitly so that exactly one stays checked whichever
                // value is given.
                this.selectEntityRadioButton.Checked = value;
                this.selectPointRadioButton.Checked = !value;
                return;
            }
        }

        #endregion

        #region 構築関係

        /// <summary>
        /// 初期化
        /// </summary>
        public PaintAreaCreateModePanel()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // 「指定方法」
            this.Text = "指定方法";

            return;
        }
        #endregion

        #region public メソッド

        /// <summary>
        /// ダイアログボックスが表示される直前に呼出され、
        /// ダイアログボックスの初期化をする
        /// </summary>
        public virtual void AcquireParameters()
        {
            string ID;
            ID = "CmdPanel.General.PaintAreaCreateModePanel.IsSelectEntity";
            // With no stored value the default is false, which means point mode.
            this.IsSelectEntity = ValleLia.Application.Parameters.GetBoolean(ID, false); // true->外形拾う
            return;
        }

        /// <summary>
        /// ダイアログボックスが閉じられた時に呼ばれ、
        /// データ処理を行なう
        /// </summary>
        public virtual void UpdateParameters()
        {
            // パラメータ：外形を拾う
            string ID = "CmdPanel.General.PaintAreaCreateModePanel.IsSelectEntity";
            ValleLia.Application.Parameters.set_Boolean(ID, this.IsSelectEntity);

            return;
        }
        #endregion

        #region イベント

        /// <summary>
        /// 指定方法ラジオボタンの状態が変わった
        /// </summary>
        private void SelectPointRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only the point button is wired, but switching either way changes its Checked state,
            // so one handler covers both directions. EventArgs is passed as null.
            RadioChanged?.Invoke(this, null);
            return;
        }
        #endregion
    }
}
