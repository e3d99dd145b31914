using static ValleLia.Application;
using ValleLia.Commands.Fabricate;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 計画書を作成するコマンド
    /// </summary>
    /// <remarks>
    /// 未実装
    /// </remarks>
    public class PlanningCreate : Command
    {
        /// <summary>
        /// The command holds no state yet; every override below is an empty body, so starting it
        /// has no effect on the drawing.
        /// </summary>
        public PlanningCreate()
        {
        }

        /// <summary>
        /// エンティティの選択開始
        /// </summary>
        /// <remarks>
        /// 設備線の線選択、設備見付け面の面選択、設備エンティティの選択
        /// </remarks>
        /// <param name="point"></param>
        private void SetEntity(SelectedPoint point)
        {
        }

        /// <summary>
        /// 操作メッセージ
        /// </summary>
        /// <remarks>
        /// 設備線の線選択要求、設備見付け面の面選択要求、設備エンティティの選択要求
        /// </remarks>
        private void SetOperationMessage()
        {
        }

        /// <summary>
        /// 初期化処理を行う
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Always reports success, so initialization never blocks the command from starting
            // even though it does nothing afterwards.
            return true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        public override void OnStart()
        {
        }

        /// <summary>
        /// コマンドの終了
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// 初期モードの変更時処理
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// Enterキー押下時の処理
        /// </summary>
        public override void OnEnter()
        {
        }

        /// <summary>
        /// 入力ステータス更新時の処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
        }

        /// <summary>
        /// Escapeキー押下時の処理
        /// </summary>
        public override void OnBack()
        {
        }

        /// <summary>
        /// 出力ステータス更新時の処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
        }

        /// <summary>
        /// コンテキストメニュー表示時の処理
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// 図面上のカーソル移動時の処理
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
        }

        /// <summary>
        /// 図面上のカーソルが退避した時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
        }

        /// <summary>
        /// 図面上で選択された要素の増減変更時の処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
        }
    }
}
