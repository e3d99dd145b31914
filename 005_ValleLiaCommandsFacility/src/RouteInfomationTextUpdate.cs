/*
 * Refreshes the text content of the selected RouteInfomationText entities. Like the reset command,
 * it needs an existing selection at start, makes that the active selection and acts in
 * OnSelectChangedEntity. Each RouteInfomationText gets UpdateString(null). Texts linked to an
 * external entity also have their route data refreshed, their lead lines sorted and a backup
 * taken. Everything is then flushed in one step, the selection is cleared and the command ends.
 */
using System;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 文字の内容更新
    /// </summary>
    public class RouteInfomationTextUpdate : Command
    {
        /// <summary>
        /// 選択エンティティ
        /// </summary>
        private SelectEntity selectEntity;

        /// <summary>
        /// コマンドステータス
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Enabled when any selected entity is a RouteInfomationText or derives from it.
            status.Exists = true;
            status.Enabled = false;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                if (selectEntity[i].Entity is Entities.Facility.RouteInfomationText)
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// コマンド開始時の処理
        /// </summary>
        /// <param name="cmd">処理中のコマンド</param>
        /// <param name="args">起動時に渡された引数</param>
        /// <param name="selectEntity">選択状態の部材</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Without a selection the command refuses to start, so ObjectStart is true whenever it
            // runs.
            this.ObjectStart = selectEntity.Count > 0;
            if (!this.ObjectStart)
            {
                return false;
            }
            this.selectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// コマンド開始直後の処理
        /// </summary>
        public override void OnStart()
        {
            this.OperationMessage = "内容を更新するサイズ記入文字を指定します";
            this.SelectItem = selectEntity;
        }

        /// <summary>
        /// コマンド終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティが選択された時の判定処理
        /// </summary>
        /// <param name="entity">選択されたエンティティ</param>
        /// <returns>選択を処理に使用するかの結果</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only these two exact types are kept in the selection.
            if (entity.GetType() == typeof(Entities.Facility.RouteInfomationText) || entity.GetType() == typeof(Entities.Facility.BlinkPartitionText))
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 必須項目入力後の項目移動などへの対応
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (this.selectEntity.Count == 0)
            {
                return;
            }
            RouteInfomationText info;
            foreach (DbEntity entity in this.selectEntity.GetEntities().Values)
            {
                info = entity as RouteInfomationText;
                if (info != null)
                {
                    info.UpdateString(null);
                    // The route refresh, lead-line sort and backup happen only for texts linking
                    // an external entity. Other texts get the string update alone.
                    if (info.IsLinkingExternalEntity())
                    {
                        info.UpdateRouteData();
                        info.SortLeadLineEntity();
                        info.Backup();
                    }
                }
            }
            this.Invalidate();
            // One flush commits the updates of every processed text.
            this.FlushUpdateEntities();
            this.selectEntity.Clear();
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }
    }
}
