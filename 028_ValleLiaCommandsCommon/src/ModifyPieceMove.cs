/*
 * Lets the user move pieces of the selected entities by picking a destination point. OnInitialize
 * reads a name and a base point from a TrackerInfo argument record, and the point selection then
 * drives Modify on each hover, each leave and the final pick. Modify turns the cursor point into
 * an offset from the base point and hands one argument to each entity that implements
 * IModifyPieceMove. The two option panels supply IsCommonView and IsMoveAll for that argument. A
 * change on either panel calls RepeatTemp, and the context form gets a panel wired to the same two
 * panel objects.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 敷地移動クラス
    /// </summary>
    public class ModifyPieceMove : Command
    {
        /// <summary>
        /// Supplies IsCommonView to every Modify call, and is handed to the context panel so both
        /// edit the same object.
        /// </summary>
        private ModifyPieceMovePanel panel;
        /// <summary>
        /// Supplies IsMoveAll to every Modify call, and is shared with the context panel in the
        /// same way.
        /// </summary>
        private ModifyPieceMoveEditPanel editPanel;
        private SelectEntity selectEntity;
        private SelectPoint selectPoint;
        private DbEntities entities;
        private string name;
        private Point basePoint;

        /// <summary>
        /// 敷地移動クラスのインスタンスを初期化する
        /// </summary>
        public ModifyPieceMove()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoEnvelopeInEdit = true;
        }

        /// <summary>
        /// コマンドを初期化する。
        /// </summary>
        /// <param name="cmd">コマンド配列</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択されたエンティティリスト</param>
        /// <returns>処理結果 false=終了 true=続行</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 複数のエンティティを処理する
            this.selectEntity = selectEntity;
            // Each early return below yields false, which the documented contract treats as ending
            // the command; an empty selection stops it before any argument is read.
            entities = selectEntity.GetEntities();
            if (entities.Count <= 0) {
                return false;
            }

            // 引数チェック
            if (args.Length < 4) {
                return false;
            }

            // トラッカー情報レコードかどうか
            if (args[1] != "TrackerInfo") {
                return false;
            }

            // レコードを処理する
            name = args[2];
            // args[0] is not read, args[1] must be TrackerInfo, args[2] is the name passed to
            // entities and args[3] is the base point that every offset is measured from, so at
            // least four entries are required.
            basePoint = Point.Parse(args[3]);

            // 移動位置の点選択
            selectPoint = new SelectPoint();
            // Layout drawing mode picks in paper space; every other mode picks in model space.
            if (DrawingMode == DrawingMode.Layout) {
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.PaperSpace;
            } else {
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.ModelSpace;
            }
            // 移動の基準点
            selectPoint.SetBasePoint(basePoint);

            // パネルを作成
            panel = new ModifyPieceMovePanel();
            // Both panel events go to OnPanelChanged, which calls RepeatTemp, so option changes
            // reach Modify without the cursor moving.
            panel.RadioChanged += OnPanelChanged;
            AddPanel(panel, 20);
            editPanel = new ModifyPieceMoveEditPanel();
            editPanel.CheckedChanged += OnPanelChanged;
            AddPanel(editPanel, 20);

            return true;
        }

        /// <summary>
        /// コマンド開始時の処理を行う
        /// </summary>
        public override void OnStart()
        {
            OperationMessage = "変更先の位置を指定します";
            // Hands control to the point selection whose hover, leave and pick callbacks follow
            // below.
            SelectItem = selectPoint;
        }

        /// <summary>
        /// コマンド終了時の処理を行う
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// コマンド再開時の処理を行う
        /// </summary>
        public override void OnEnter()
        {
        }

        /// <summary>
        /// Enter時のコマンドステータスを処理する
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // 選択でのみ呼ばれるようにする
            status.Enabled = false;
        }

        /// <summary>
        /// コマンドBack時の処理を行う
        /// </summary>
        public override void OnBack()
        {
            // 再選択して呼び出しもとへ戻す
            ReSelectOnEnd = true;
            CommandEnd();
        }

        /// <summary>
        /// Back時のコマンドステータスを処理する
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // 常にBackできる
            status.Enabled = true;
        }

        /// <summary>
        /// 位置の仮指定時の処理を行う
        /// </summary>
        /// <param name="tempItem">仮指定した点</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Hover preview: the full offset from basePoint to the cursor is sent each time, not a
            // step from the previous hover.
            Modify(entities, tempItem);
        }

        /// <summary>
        /// 指定位置を破棄時の処理を行う
        /// </summary>
        public override void OnLeavePoint()
        {
            // A null point makes Modify send an offset of Point.Empty.
            Modify(entities, null);
        }

        /// <summary>
        /// 点が選択された時の処理を行う
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // With no picked point the call does nothing and the command stays active.
            if (selectPoint.Count == 0) {
                return;
            }

            // 移動を実施
            var mod_entities = entities;
            // Only the first picked point is used, through the same Modify as the hover preview,
            // before the flush commits it.
            Modify(mod_entities, selectPoint[0]);

            // セッション開始、終了を実施
            FlushUpdateEntities();

            selectPoint.Clear();

            // 終了して呼出し元へ戻す
            CommandEnd();
        }

        /// <summary>
        /// 透過表示用コンテキストフォーム表示後の処理を行う
        /// </summary>
        /// <param name="contextForm">透過表示用コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel receives the command's own panel objects, so its controls read and
            // write the same IsCommonView and IsMoveAll values Modify uses.
            var panel = new ModifyPieceMoveContextPanel(this.panel, editPanel);
            contextForm.Panel = panel;
        }

        // 実体を修正
        private void Modify(DbEntities entities, SelectedPoint selectedPoint)
        {
            // Runs before every argument build, whether Modify was called for a hover, a leave or
            // the final pick.
            CancelUpdateEntities();

            var arg = new ModifyPieceMoveArg();
            arg.Name = name;
            arg.IsCommonView = panel.IsCommonView;
            arg.IsMoveAll = editPanel.IsMoveAll;
            if (selectedPoint != null) {
                // For example, base (10,5) and picked (13,9) give an offset of (3,4).
                var offset = selectedPoint.Point - basePoint;
                arg.MoveOffset = offset;
            } else {
                var offset = Point.Empty;
                arg.MoveOffset = offset;
            }

            // One argument object is shared by all entities; entities without IModifyPieceMove are
            // skipped without error.
            foreach (var entity in entities.Values) {
                // 移動可能なエンティティかをチェック
                var obj = entity as IModifyPieceMove;
                if (obj != null) {
                    obj.ModifyPieceMove(arg);
                }
            }
        }

        private void OnPanelChanged(object sender, System.EventArgs e)
        {
            RepeatTemp();
        }
    }
}
