/*
 * Implements a command that resets the height of selected Burring entities and then updates the
 * containers that hold them. OnCommandStatus enables the command when any selected entity is a
 * Burring, and OnInitialize returns true only when entities are already selected, keeping that
 * selection in the selectEntity field. When the selection changes, ResetHeight applies the reset
 * and the container update, and its result decides whether pending entity updates are flushed or
 * cancelled.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// バーリング高さリセットコマンド
    /// </summary>
    public class BurringHeightReset : Command
    {
        /// <summary>
        /// 選択オブジェクト
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BurringHeightReset()
        {
        }

        /// <summary>
        /// ステータス更新
        /// </summary>
        /// <param name="selectEntity">選択オブジェクトリスト</param>
        /// <param name="status">ステータスコレクション</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command is always listed but starts disabled; it is enabled by the first Burring
            // found, and the loop stops there.
            status.Exists = true;
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (var i = 0; i < selectEntity.Count; i++)
                {
                    if (CheckEntity(selectEntity[i].Entity))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド文字列配列</param>
        /// <param name="args">引数配列</param>
        /// <param name="selectEntity">選択オブジェクトリスト</param>
        /// <returns>初期化OK?</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 直接選択されていたら直ぐに終了
            this.ObjectStart = selectEntity.Count > 0;
            // ObjectStart records that the command began from a preselection, which later makes
            // OnSelectChangedEntity end the command after one pass.
            if (this.ObjectStart)
            {
                this.selectEntity = selectEntity;
                return true;
            }

            return false;
        }

        /// <summary>
        /// コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // Shows the prompt and hands the stored selection to the base class as the current
            // selection.
            base.OperationMessage = "高さをリセットするバーリングを選択します";
            base.SelectItem = this.selectEntity;
        }

        /// <summary>
        /// コマンド終了
        /// </summary>
        public override void OnEnd()
        {
            // Empties the stored selection so that no entity stays selected after the command
            // finishes.
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 入力前
        /// </summary>
        public override void OnEnter()
        {
        }

        /// <summary>
        /// オブジェクト選択(許可判定)
        /// </summary>
        /// <param name="entity">選択された図形</param>
        /// <returns>選択を許可する?</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only Burring entities may be picked while this command is running.
            var ret = CheckEntity(entity);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// オブジェクト選択処理
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // With nothing selected, nothing is changed and the command keeps running.
            if (this.selectEntity.Count > 0)
            {
                // On success the pending updates are committed, the view is redrawn and lifting
                // heights are recalculated; on failure the pending updates are cancelled instead.
                if (ResetHeight())
                {
                    FlushUpdateEntities();
                    Invalidate();
                    Calc_UpdateLiftingHeight();
                }
                else
                {
                    CancelUpdateEntities();
                }

                // The selection is cleared in both cases so the same entities are not processed
                // again.
                this.selectEntity.Clear();
                if (this.ObjectStart)
                {
                    CommandEnd();
                    return;
                }
            }
        }

        /// <summary>
        /// 高さのリセット
        /// </summary>
        /// <returns>処理実行 OK?</returns>
        private bool ResetHeight()
        {
            // Without any selected entities, false is returned and the caller cancels updates.
            var list = selectEntity.GetEntities();
            if ((list != null) && (list.Count > 0))
            {
                var burringList = new DbEntities();
                foreach (var entity in list.Values)
                {
                    // Selected entities that are not Burring are skipped; each Burring gets its
                    // height reset before it is collected.
                    if (entity is Burring burring)
                    {
                        burring.SetSettingHeight();
                        burringList.Add(burring);
                    }
                }

                // False is returned when no Burring was selected, or when no container was found
                // for the collected Burrings.
                if (burringList.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                var containers = Container.GetContainerEntities(burringList);
                if ((containers == null) || (containers.Count == 0))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Each key is a container id; ids that FindEntity does not resolve to a Container
                // are skipped.
                foreach (var id in containers.Keys)
                {
                    if (FindEntity(id) is Container container)
                    {
                        // The value stored under that id is passed on with the OP_BRING work flag.
                        container.ReplacePointContainer(containers[id], ContainerNode.WorkFlag.OP_BRING, true);
                    }
                }

                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 選択オブジェクトチェック
        /// </summary>
        /// <param name="entity">チェックオブジェクト</param>
        /// <returns>OK?</returns>
        private static bool CheckEntity(DbEntity entity)
        {
            return entity is Burring;
        }
    }
}
