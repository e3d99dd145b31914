/*
 * Lets the user pick one of six polyline edit modes with flat radio buttons, and maps the buttons'
 * checked state to and from PolylineEditType. The mode is saved in Parameters under one key:
 * AcquireParameters loads it into the buttons, and UpdateParameters writes the current one back.
 * All six buttons share one CheckedChanged handler, which raises EditTypeChanged.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.General {
    /// <summary>
    /// ポリライン編集コマンド用のパネル
    /// </summary>
    public partial class PolylineEditPanel : UserControl, ICommandChildPanel {
        /// <summary>
        /// 編集方法を表す列挙型
        /// </summary>
        public enum PolylineEditType {
            LineMove = 0,    // 線移動
            PointMove = 1,   // 頂点移動
            PointAdd = 2,    // 頂点加算
            PointDelete = 3, // 頂点削除
            Division = 4,    // 分割
            Combination = 5, // 結合
        }
        /// <summary>
        /// 編集方法
        /// </summary>
        public PolylineEditType EditType {
            get {
                // Falls back to LineMove when no button is checked. If several were checked, the
                // first match in this chain wins.
                PolylineEditType type = PolylineEditType.LineMove;
                if( this.radioButtonLineMove.Checked) {
                    type = PolylineEditType.LineMove;
                } else if(this.radioButtonPointMove.Checked) {
                    type = PolylineEditType.PointMove;
                } else if(this.radioButtonPointAdd.Checked) {
                    type = PolylineEditType.PointAdd;
                } else if(this.radioButtonPointDelete.Checked) {
                    type = PolylineEditType.PointDelete;
                } else if(this.radioButtonDivide.Checked) {
                    type = PolylineEditType.Division;
                } else if(this.radioButtonCombi.Checked) {
                    type = PolylineEditType.Combination;
                }

                return type;
            }
            set {
                // Only sets the matching button's Checked. A value outside the six members matches
                // no case and leaves the buttons unchanged.
                switch(value) {
                case PolylineEditType.LineMove:
                    this.radioButtonLineMove.Checked = true;
                    break;
                case PolylineEditType.PointMove:
                    this.radioButtonPointMove.Checked = true;
                    break;
                case PolylineEditType.PointAdd:
                    this.radioButtonPointAdd.Checked = true;
                    break;
                case PolylineEditType.PointDelete:
                    this.radioButtonPointDelete.Checked = true;
                    break;
                case PolylineEditType.Division:
                    this.radioButtonDivide.Checked = true;
                    break;
                case PolylineEditType.Combination:
                    this.radioButtonCombi.Checked = true;
                    break;
                }
            }
        }
        /// <summary>
        /// 編集方法の変更イベント
        /// </summary>
        public event EventHandler EditTypeChanged;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PolylineEditPanel() {
            // Must run first, because it creates the six buttons (with LineMove checked) that the
            // font setup and EditType depend on.
            this.InitializeComponent();

            DpiHelper.SetupDefaultFont( this);

            // コントロール項目を設定します。
            this.Text = "編集方法";
        }
        /// <summary>
        /// パラメータを取得して戻します。
        /// </summary>
        public virtual void AcquireParameters() {
            string typeKey = "CmdPanel.General.PolylineEditPanel.StartType";
            // Reads the mode that UpdateParameters stored under the same key, using LineMove when
            // nothing is stored, and applies it through the EditType setter.
            this.EditType = Parameters.GetEnum( typeKey, PolylineEditType.LineMove);
        }
        /// <summary>
        /// パラメータを書き込みます。
        /// </summary>
        public virtual void UpdateParameters() {
            string typeKey = "CmdPanel.General.PolylineEditPanel.StartType";
            // Saves the mode read from the buttons, so the next AcquireParameters call restores
            // it.
            Parameters.SetValue( typeKey, this.EditType);
        }
        private void RadioButton_CheckedChanged( object sender, EventArgs e) {
            Forms.Controls.FlatRadioButton radio = (sender as Forms.Controls.FlatRadioButton);
            // Raises the event only when the sender turns off, not when a button turns on. The
            // handler is wired only to the six FlatRadioButtons, so the cast yields one of them.
            if( !radio.Checked) {
                EditTypeChanged?.Invoke( this, e);
            }
        }
    }
}
