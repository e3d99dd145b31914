/*
 * Runs a two-step viewport alignment command. The user first picks the viewport to align, then
 * picks a target viewport, and the inherited AlignmentViewport is called with the target before
 * the change is flushed. The active step is held only by which of the two SelectViewport objects
 * SelectItem refers to, and every handler branches on that reference. Rubber bands preview the
 * result while the pointer is over a valid target. With a #ID argument the first step is skipped
 * and the command ends after one alignment. Without it, the command loops back to the first step
 * until the user ends it.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Commands.Drawing
{
    public class ViewportAlignment : ViewportCommand
    {
        /// <summary>
        /// ビューポートの位置を揃えるビューポートを選択しているか
        /// </summary>
        private SelectViewport selectViewport;

        /// <summary>
        /// 位置を揃える目標のビューポートを選択しているか
        /// </summary>
        private SelectViewport selectTargetViewport;

        /// <summary>
        /// ビューポートの位置を揃えるビューポートを表示するラバーバンド
        /// </summary>
        private RubberOfPrimitive rubberItem;

        /// <summary>
        /// 位置を揃える目標のビューポートを表示するラバーバンド
        /// </summary>
        private RubberOfPrimitive rubberItemTarget;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ViewportAlignment()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">[0]=Command</param>
        /// <param name="args">[1]=#ID</param>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>初期化したか</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ビューポート位置揃え
            // ・.ViewportAlignment (ビューポートを選択しているものとして処理、対象ビューポート位置の変更を実行)
            // ・.ViewportAlignment #ビューポートID (ビューポートを選択済みものとして処理)

            base.OnInitialize(cmd, args, selectEntity);

            // An #ID argument preselects the viewport to align. ObjectStart is then set, so
            // OnSelectViewport ends the command after the first successful alignment.
            if (args.Length >= 2)
            {
                uint id = StringConvert.ToUInt32(args[1]);
                // An ID of 0 is rejected, so initialization fails and the command does not start.
                if (id == 0)
                {
                    GC.KeepAlive(this);

                    return false;
                }

                // An unknown ID or an entity of another type gives null from the as-cast, and
                // initialization fails.
                viewport = FindEntity(id) as ValleLia.Entities.Drawing.Viewport;
                if (viewport == null)
                {
                    return false;
                }
                // Recorded here so the hidden-line refresh after alignment also covers this
                // preselected viewport.
                selectedViewportEntities.Add(viewport);
                this.ObjectStart = true;
            }

            // There are two previews: this one for the viewport being aligned and the next for the
            // target. Both use the fixed rubber colour and LayoutID 0.
            this.rubberItem = new RubberOfPrimitive();
            this.rubberItem.SetFixColor(Application.SystemColors.Rubber);
            this.rubberItem.LayoutID = 0;

            this.rubberItemTarget = new RubberOfPrimitive();
            this.rubberItemTarget.SetFixColor(Application.SystemColors.Rubber);
            this.rubberItemTarget.LayoutID = 0;

            // The two SelectViewport instances act as state tokens. Handlers compare SelectItem
            // against them by reference to tell the first pick from the target pick.
            this.selectViewport = new SelectViewport();
            this.selectTargetViewport = new SelectViewport();

            return true;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            // Both rubber bands are registered once here and are later only shown or hidden, so
            // OnEnd clears these same instances.
            this.AddRubberItem(this.rubberItem);
            this.AddRubberItem(this.rubberItemTarget);

            // A preselected viewport goes straight to target selection. Otherwise the user starts
            // by picking the viewport to align.
            if (this.viewport == null)
            {
                this.SelectItem = this.selectViewport;
            }
            else
            {
                this.SelectItem = this.selectTargetViewport;
            }

            this.SetOperationMessage();
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
            this.rubberItem.Clear();
            this.rubberItemTarget.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 決定・右クリック
        /// </summary>
        public override void OnEnter()
        {
            // ビューポートを選択しているとき
            if (this.SelectItem == this.selectViewport)
            {
                // コマンドを終了
                CommandEnd();
            }
        }

        /// <summary>
        /// 決定・右クリック状態更新
        /// </summary>
        /// <param name="status">コマンド状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only in the first step, matching OnEnter, which ends the command
            // only there. In target selection Enter does nothing.
            status.Enabled = (this.SelectItem == this.selectViewport);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列のフォーカスのときのBackSpaceキー押下
        /// </summary>
        public override void OnBack()
        {
            // The previews are hidden before any step change, so no preview from the target step
            // stays on screen.
            this.rubberItem.Visible = false;
            this.rubberItemTarget.Visible = false;

            // 位置を揃える目標のビューポートを選択しているとき
            if (this.SelectItem == this.selectTargetViewport)
            {
                // ビューポートを選択しているモードに戻る
                this.SelectItem = this.selectViewport;
            }
            else
            {
                // In the first step, BackSpace undoes while FlushCount is above 0 and ends the
                // command only when it is 0.
                if (this.FlushCount > 0)
                {
                    // コマンドによる変更までアンドゥ
                    Undo();
                }
                else
                {
                    // コマンドを終了
                    CommandEnd();
                }
            }

            // The prompt is refreshed because the step may have changed above.
            this.SetOperationMessage();
        }

        /// <summary>
        /// 文字列のフォーカスのときのBackSpaceキー押下状態更新
        /// </summary>
        /// <param name="status">コマンド状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // BackSpace has an action in every step, so it is always enabled.
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// マウス移動
        /// </summary>
        /// <param name="tempItem">ビュー上の要素型</param>
        public override void OnMoveViewport(SelectedViewport tempItem)
        {
            // Previews appear only during target selection. In the first step, or with no viewport
            // under the pointer, a move changes nothing.
            if (tempItem.Viewport != null)
            {
                if (SelectItem == selectTargetViewport)
                {
                    // 目標ビューとして指定できる状態
                    if (this.CheckAlignmentTargetViewport(tempItem.Viewport))
                    {
                        this.CreateAlignmentRubber(tempItem);
                    }
                    else
                    {
                        SetVisibleAlignmentRubber(false);
                    }
                }
            }
        }

        /// <summary>
        /// ビュー外のマウス移動
        /// </summary>
        public override void OnLeaveViewport()
        {
            // Leaving the view hides any preview, so it does not linger at the last valid target.
            SetVisibleAlignmentRubber(false);
        }

        /// <summary>
        /// ビュー上の認識しているビューの要素型
        /// </summary>
        /// <param name="item">要素型</param>
        public override void OnSelectViewport(SelectedViewport item)
        {
            // ビューポートを選択しているとき
            if (this.SelectItem == this.selectViewport)
            {
                // 位置揃えビューとして指定できる状態
                if (this.CheckAlignmentViewport(item.Viewport))
                {
                    // 位置揃えの基点ビューの情報を格納
                    viewport = item.Entity;
                    // The check uses the drawing-level viewport (item.Viewport), while the entity
                    // (item.Entity) is what gets stored and later walked for hidden-line updates.
                    selectedViewportEntities.Add(item.Entity);

                    // 変更目標のビューポートを選択するモードにする
                    this.SelectItem = this.selectTargetViewport;
                }
                else
                {
                    // 基点ビューではないので、処理モードを継続する
                    this.SelectItem = this.selectViewport;
                }
            }

            // 位置を揃える他のビューを選択しているとき
            else if (this.SelectItem == this.selectTargetViewport && item != null)
            {
                // Second step: item is null-checked above, and its drawing viewport must also
                // exist before the target check runs.
                ValleLia.Drawing.Viewport v = item.Viewport;
                if (v != null)
                {
                    string message = null;
                    // The check may fill message with a reason, which is appended to the error
                    // text when alignment is refused.
                    if (this.CheckAlignmentTargetViewport(v, ref message))
                    {
                        // 目標のビューポートを基点ビューへ位置合わせ
                        this.AlignmentViewport(item.Viewport);

                        // エンティティを変更
                        this.FlushUpdateEntities();

                        // 自動陰線処理のビューポートを更新
                        foreach (ValleLia.Entities.Drawing.Viewport selected in this.selectedViewportEntities)
                        {
                            // Only entities with AutoHiddenLine set are refreshed. This runs after
                            // FlushUpdateEntities, so the refresh follows the committed change.
                            if (selected.AutoHiddenLine)
                            {
                                this.UpdateAutoHiddenLinesByScrolling(selected.ID);
                            }
                        }

                        // ビューポートを選択状態に戻す
                        this.SetVisibleAlignmentRubber(false);
                        // Returning to the first step lets the user align another pair without
                        // restarting the command.
                        this.SelectItem = this.selectViewport;

                        // A command started with a #ID ends after this single alignment.
                        if (this.ObjectStart == true)
                        {
                            // コマンドを終了
                            this.CommandEnd();
                        }
                    }
                    else
                    {
                        // エラーメッセージ
                        Message.Error("このビューに対しては、位置を揃えることができません。" + message);

                        // 目標ビューポートを選択モードに戻す
                        this.SelectItem = this.selectTargetViewport;
                    }
                }
            }

            // The prompt is updated for whichever step is now active, including after a refused
            // target.
            this.SetOperationMessage();
        }

        /// <summary>
        /// コマンド状態更新
        /// </summary>
        /// <param name="database">対象データベース</param>
        /// <param name="args">[1]=#ID</param>
        /// <param name="status">コマンド状態</param>
        public static void OnCommandStatus(Database database, string[] args, CommandStatus status)
        {
            // Without an ID the command is always available. With one, availability follows the
            // static alignment check, and an unknown ID disables it.
            status.Exists = true;
            status.Enabled = true;

            // IDを指定
            if (args.Length >= 2)
            {
                uint id = StringConvert.ToUInt32(args[1]);
                // The lookup returns the drawing-level viewport, not the entity, because the
                // static check takes that type.
                ValleLia.Drawing.Viewport viewport = database.Viewports[id];
                if (viewport != null)
                {
                    // 位置揃えメニューの許可状態
                    status.Enabled = ViewportCommand.CheckAlignmentViewport(viewport, false);
                }
                else
                {
                    status.Enabled = false;
                }
            }
        }

        /// <summary>
        /// 操作メッセージを設定
        /// </summary>
        private void SetOperationMessage()
        {
            // ビューポートを選択しているとき
            if (this.SelectItem == this.selectViewport)
            {
                // Only these two steps exist, so any other SelectItem leaves the prompt unchanged.
                this.OperationMessage = "他のビューと位置を揃えるビューを選択します";
            }

            // 目標ビューポートを選択しているとき
            else if (this.SelectItem == this.selectTargetViewport)
            {
                this.OperationMessage = "位置を揃える他のビューを選択します";
            }
        }
    }
}
