/*
 * Implements a command that refreshes linked charts in the current selection. OnCommandStatus
 * enables the command only when the selection holds at least one LinkedChart. OnInitialize stores
 * the selection, OnStart hands it back as the selected items, and OnSelectingEntity limits further
 * picks to LinkedChart entities. Pressing enter calls Update on every LinkedChart in the stored
 * selection, then flushes and ends the command.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 連動表の更新
    /// </summary>
    public class LinkedChartUpdate:Command
    {
        /// <summary>
        /// Set in OnInitialize and read by OnStart and UpdateEntity. It stays null when
        /// initialization returns false.
        /// </summary>
        SelectEntity selectEntity;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LinkedChartUpdate():base()
        {
        }
 
        /// <summary>
        /// ステータス
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="database">データベース</param>
        /// <param name="selectEntity">選択オブジェクト</param>
        /// <param name="status">戻り値ステータス</param>
        public static void OnCommandStatus( string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            // Starts disabled, so an empty selection, or one with no LinkedChart, leaves the
            // command unavailable. The loop stops at the first chart it finds.
            status.Enabled=false;
            for(int n=0;n < selectEntity.Count;++n)
            {
                if(selectEntity[n].Entity is LinkedChart)
                {
                    status.Enabled=true;
                    break;
                }
            }
        }

        /// <summary>
        /// 開始前初期化
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">初期選択リスト</param>
        /// <returns>コマンド続行可能ならばTRUEを返す</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Only the count is checked here, not the entity types. ObjectStart gets the same flag
            // before the early return.
            var selected = selectEntity.Count >=1;
            ObjectStart = selected;

            if (!selected) return false;

            this.selectEntity = selectEntity;

            return true;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            // Reuses the initial selection as the command's selection.
            SelectItem = selectEntity;
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
        }
 
        /// <summary>
        /// エンター
        /// </summary>
        public override void OnEnter()
        {
            // Charts are updated before FlushUpdateEntities and CommandEnd, so the flush runs
            // after every chart's Update call.
            UpdateEntity();
            FlushUpdateEntities();
            CommandEnd();
        }
 
        /// <summary>
        /// エンターステータス
        /// </summary>
        /// <param name="status">戻り値ステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
        }
 
        /// <summary>
        /// バック
        /// </summary>
        public override void OnBack()
        {
        }
 
        /// <summary>
        /// バックステータス
        /// </summary>
        /// <param name="status">戻り値ステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
        }
 
        /// <summary>
        /// 点選択
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>選択続行可能ならば、trueを返す</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Any entity other than a LinkedChart is refused as a pick.
            return entity is LinkedChart;
        }
 
        /// <summary>
        /// 連続選択点変更
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }
 
        private void UpdateEntity()
        {
            for(int n=0;n < selectEntity.Count;++n)
            {
                // Non-chart entities in the selection are skipped, and each chart's own Update
                // does the work.
                if(selectEntity[n].Entity is LinkedChart linkedChart)
                {
                    linkedChart.Update();
                }
            }
            GC.KeepAlive(this);
       }
    }
}
