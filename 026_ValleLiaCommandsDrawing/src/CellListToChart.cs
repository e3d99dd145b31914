/*
 * A command that turns selected table entities whose CanToChart is true into separate entities,
 * working only on a selection made before the command starts. OnCommandStatus enables the command
 * when nothing is selected or when at least one selected Chart can be converted. OnInitialize sets
 * ObjectStart only for a non-empty selection, and OnStart ends the command at once without it. On
 * Enter, ToChart replaces each convertible Chart with grouped entities and deletes the source; the
 * changes are then flushed, the selection is cleared and the command ends.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.General;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 桝リスト、制気口リスト、冷媒サイズ表、配線注記表の図形作成
    /// </summary>
    public class CellListToChart : Command
    {
        #region インスタンス変数
        /// <summary>
        /// The selection passed to OnInitialize; it is both the input to ToChart and the current
        /// SelectItem.
        /// </summary>
        private SelectEntity selectEntities;
        private CellList entity;
        #endregion

        #region 構築／消滅
        public CellListToChart()
        {
        }
        #endregion

        #region 共用メソッド
        /// <summary>
        /// コマンドの有効性の判定
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            //線で囲んだ文字は、桝リスト、制気口リスト、冷媒サイズ表、配線注記表のみ
            status.Enabled = false;

            // With an empty selection the command is enabled; with a selection it is enabled only
            // when some entry is a Chart with CanToChart.
            if (selectEntity.Count > 0)
            {
                int i = 0;
                if (i < selectEntity.Count)
                {
                    do
                    {
                        // Entries that are not a Chart become null here and are skipped.
                        Chart chart = (selectEntity.get_Item(i).Entity) as Chart;
                        if (chart != null)
                        {
                            if (chart.CanToChart)
                            {
                                status.Enabled = true;
                                // The scan stops at the first match; for a selection of a line, a
                                // chart that cannot be converted and one that can, the command is
                                // enabled at the third entry.
                                break;
                            }
                        }
                        ++i;

                    } while (i < selectEntity.Count);
                }
            }
            else
            {
                //未選択状態でコマンドの実行ができるかどうか
                status.Enabled = true;
            }
        }
        #endregion

        #region コマンドメソッド
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンドライン</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択部材</param>
        /// <returns>初期化成否</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntities = selectEntity;

            if (selectEntity.Count > 0)
            {
                // ObjectStart records that the command began with a preselection, and OnStart and
                // OnEnter both depend on it.
                ObjectStart = true;
            }
            return true;
        }
        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            if (!ObjectStart)
            {
                CommandEnd();
            }
            else
            {
                // With a preselection, the command shows its prompt and uses that selection as the
                // current selection.
                OperationMessage = "桝リスト、制気口リスト、冷媒サイズ表、配線注記表のいずれかを指定します";
                SelectItem = selectEntities;
            }
        }
        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
            // The selection is cleared when the command ends.
            selectEntities.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 実行時あらかじめ設定された状態が変更された
        /// </summary>
        public override void OnModeChanged()
        {
        }
        /// <summary>
        /// 「Enter」が押下された時
        /// </summary>
        public override void OnEnter()
        {
            // Conversion happens first, then FlushUpdateEntities commits the created and deleted
            // entities as one step, and only after that is the selection cleared.
            ToChart();
            FlushUpdateEntities();
            selectEntities.Clear();

            if (ObjectStart)
            {
                CommandEnd();
            }
        }
        /// <summary>
        /// 「Enter」のステータスの更新
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 「Backspace」が押下
        /// </summary>
        public override void OnBack()
        {
            // Backspace undoes the last flushed conversion if there is one; otherwise it ends the
            // command.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }
        /// <summary>
        /// 「Backspace」のステータスの更新
        /// </summary>
        /// <param name="status">ステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 要素選択中の要素の確認
        /// </summary>
        /// <param name="entity">要素</param>
        /// <returns>true:追加</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // While selecting, only Chart entities whose CanToChart is true are accepted.
            Chart e = (entity) as Chart;
            if (e != null)
            {
                if (e.CanToChart)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 要素が選択された時
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }
        /// <summary>
        /// 右クリックコンテキストが表示された時
        /// </summary>
        /// <param name="contextForm">コンテキストフォーム</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        /// <summary>
        /// 桝リスト、制気口リスト、冷媒サイズ表、配線注記表に対してコマンド操作を行う
        /// </summary>
        private void ToChart()
        {
            foreach (DbEntity entity in this.selectEntities.GetEntities().Values)
            {
                // A pre-selection may hold other entities; only convertible charts are processed.
                Chart chart = (entity) as Chart;
                if (chart == null || !chart.CanToChart)
                {
                    continue;
                }
                // ConvertToChartEntity fills the list with groups of new entities, and each
                // non-null group is joined by Grouping.
                List<DbEntities> entities = new List<DbEntities>();
                chart.ConvertToChartEntity(entities);

                foreach (DbEntities newEntities in entities)
                {
                    if (newEntities != null)
                    {
                        this.Grouping(newEntities);
                    }
                }
                // The source chart is deleted only after its replacement entities have been
                // created and grouped.
                chart.Delete();
            }
            GC.KeepAlive(this);
        }
        #endregion
    }
}
