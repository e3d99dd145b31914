/*
 * Runs automatic envelope processing on architecture entities whose CanAutoEnvelope is true. When
 * the command starts with a preselection, OnInitialize skips creating the panel, and OnStart
 * processes those entities at once, commits and ends. Otherwise the panel offers either the whole
 * drawing or the entities the user picks. The start button or Enter then runs SetupAutoEnvelope on
 * all eligible entities, or on a selection of at least two, committing on success and cancelling
 * on failure. The panel's IsAll flag and the selection count together decide whether the button
 * and Enter are enabled.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 梁、柱、壁の包絡処理を行うクラスです。
    /// </summary>
    public class Envelope : Command
    {
        private SelectEntity selectEntity;
        private EnvelopePanel panel;
        private bool exeSelectedEntities = false;

        /// <summary>
        /// Shared eligibility rule for command status, interactive picking and the whole-drawing
        /// search.
        /// </summary>
        private static bool IsEnabledSelectingEntity(DbEntity entity)
        {
            ArchitectureEntity architectureEntity = entity as ArchitectureEntity;
            if (architectureEntity != null && architectureEntity.CanAutoEnvelope)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// /コマンドの有効性を判定します。
        /// </summary>
        /// <param name="cmd3">コマンド名。</param>
        /// <param name="selectEntity">選択要素のリスト。</param>
        /// <param name="status">有効状態を示すフラグ。</param>
        public static void OnCommandStatus(string cmd3, SelectEntity selectEntity, CommandStatus status)
        {
            // Enabled with an empty selection, since entities can be picked later, or once two
            // eligible entities are found. Counting stops at the second eligible entity, so a
            // selection with only one eligible entity leaves the command disabled.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                const int maxNum = 2;
                int enableNum = 0;
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (IsEnabledSelectingEntity(selectEntity[i].Entity))
                    {
                        enableNum++;
                        if (enableNum >= maxNum)
                        {
                            status.Enabled = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// コマンドを初期化します。
        /// </summary>
        /// <param name="cmd">起動されたコマンド名。</param>
        /// <param name="args">追加パラメータ。</param>
        /// <param name="selectEntity">パラメータとして指定されたエンティティ。</param>
        /// <returns>
        /// コマンドの実行を継続する場合は Ture、そうでない場合は False を返します。
        /// </returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // Set before the count check, so the mode applies to both the preselected and the
            // interactive path.
            selectEntity.SelectMode = SelectEntity.SelectModeFlags.MainEntity;
            if (this.selectEntity.Count != 0)
            {
                this.ObjectStart = true;
            }
            else
            {
                // This branch runs only when the selection is empty, so this flag is always false
                // here.
                bool exeSelectedEntities = selectEntity.Count > 0;
                this.exeSelectedEntities = exeSelectedEntities;
                EnvelopePanel envelopePanel = new EnvelopePanel(exeSelectedEntities);
                this.panel = envelopePanel;
                this.AddPanel(envelopePanel, 20);
                // The start button and the target radio button drive the interactive flow through
                // these handlers.
                this.panel.StartButtonClick += new EventHandler(this.OnStartButtonClick);
                this.panel.RadioChanged += new EventHandler(this.OnSelectRadioChanged);
            }
            return true;
        }

        /// <summary>
        /// コマンドが開始された時に呼び出されます。
        /// </summary>
        public override void OnStart()
        {
            // Preselection path: process, commit and end without waiting for input.
            if (this.selectEntity.Count > 0)
            {
                // 選択要素が存在する
                this.SetupAutoEnvelope(this.selectEntity.GetEntities());
                this.FlushUpdateEntities();
                this.CommandEnd();
            }
            else
            {
                // Whole-drawing mode ignores the current selection, so the selection is cleared.
                if (this.panel.IsAll)
                {
                    this.selectEntity.Clear();
                }
                // SetOperationMessage only updates the message while the selection is the active
                // select item, so this must happen first.
                base.SelectItem = this.selectEntity;
                this.SetOperationMessage();
            }
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
            this.OnStartButtonClick(this, null);
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            byte enabled;
            // Same rule as UpdateButtonEnable: in selection mode at least two entities are
            // required.
            if (!this.panel.IsAll && this.selectEntity.Count < 2)
            {
                enabled = 0;
            }
            else
            {
                enabled = 1;
            }
            status.Enabled = (enabled != 0);
        }

        public override void OnBack()
        {
            // Undoes the last committed envelope if there is one; otherwise ends the command.
            if (base.FlushCount > 0)
            {
                base.Undo();
                return;
            }
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// コマンドが指定されたエンティティを選択する対象と認めた時に呼び出されます。
        /// </summary>
        /// <param name="entity">判定対象となるエンティティ。</param>
        /// <returns>
        /// 対象となるエンティティを選択した場合は Ture、そうでない場合は False を返します。
        /// </returns>
        /// <seealso cref="P:ValleLia.Tools.Command.DenyTypes"/>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            bool result = Envelope.IsEnabledSelectingEntity(entity);
            return result;
        }

        public override void OnSelectChangedEntity()
        {
            // Picking entities switches the panel out of whole-drawing mode.
            if (this.selectEntity.Count > 0)
            {
                this.panel.IsAll = false;
            }
            this.UpdateButtonEnable();
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// When the debug flag is set, times the base call and logs the number of entity pairs,
        /// n(n-1)/2. For example, 5 entities give 5*4/2 = 10.
        /// </summary>
        private bool SetupAutoEnvelope(DbEntities entities)
        {
            bool isDebug = Application.get_Debug("UpdateAutoEnvelope");
            if (isDebug)
            {
                ValleLia.Application.Timekeeper.Start();
                int count = entities.Count;
                int count2 = entities.Count - 1;
                int total = count * count2 / 2;
                Message.Normal(string.Format("Setting of envelope({0}) = {1}", entities.Count, total));
            }
            bool result = base.SetupAutoEnvelope(true, true, entities);
            if (isDebug)
            {
                ValleLia.Application.Timekeeper.End("");
            }
            return result;
        }

        /// <summary>
        /// 操作メッセージを更新する
        /// </summary>
        private void SetOperationMessage()
        {
            SelectEntity selectEntity = this.selectEntity;
            // Does nothing to the message unless the selection is the active select item.
            if (base.SelectItem == selectEntity)
            {
                if (this.panel.IsAll)
                {
                    base.OperationMessage = "Push [start]button, and envelope automaticaly beam, column, wall of whole drawing";
                }
                else
                {
                    base.OperationMessage = "Choose beam, column, wall to performe envelope more than two, and push [start]button. Perform automatic envelope in element which was chosen";
                }
            }
            this.UpdateButtonEnable();
        }

        private void UpdateButtonEnable()
        {
            byte enable;
            if (!this.panel.IsAll && this.selectEntity.Count < 2)
            {
                enable = 0;
            }
            else
            {
                enable = 1;
            }
            this.panel.SetButtonEnable(enable != 0);
        }

        /// <summary>
        /// 対象(すべて、指定)が変更された時に呼ばれます。
        /// </summary>
        private void OnSelectRadioChanged(object sender, EventArgs e)
        {
            // Switching to whole drawing discards picked entities and resets the end-after-run
            // flag.
            if (this.panel.IsAll)
            {
                this.selectEntity.Clear();
                this.exeSelectedEntities = false;
            }
            this.SetOperationMessage();
        }

        /// <summary>
        /// 包絡対象(追加、切り取り)が変更された時に呼ばれます。
        /// </summary>
        private void OnEnvelopeRadioChanged(object sender, EventArgs e)
        {
            this.SetOperationMessage();
        }

        /// <summary>
        /// 開始ボタンがクリックされた時に呼ばれます。
        /// </summary>
        private void OnStartButtonClick(object sender, EventArgs e)
        {
            // Whole-drawing mode gathers every eligible entity through the callback, commits or
            // cancels, then always ends.
            if (this.panel.IsAll)
            {
                // 図面内のすべての梁、柱、壁を対象にして包絡処理を開始する
                if (this.SetupAutoEnvelope(base.FindEntities(new FindEntitiesCallback(this.EnvelopeEntity_Callback))))
                {
                    this.FlushUpdateEntities();
                }
                else
                {
                    base.CancelUpdateEntities();
                }
                this.CommandEnd();
                return;
            }
            if (this.selectEntity.Count == 0)
            {
                this.CommandEnd();
                return;
            }
            // With two or more entities, processes them, then clears the selection and keeps the
            // command open for another batch unless exeSelectedEntities is set. A single selected
            // entity is left untouched.
            if (this.selectEntity.Count >= 2)
            {
                if (this.SetupAutoEnvelope(this.selectEntity.GetEntities()))
                {
                    this.FlushUpdateEntities();
                }
                else
                {
                    base.CancelUpdateEntities();
                }
                this.selectEntity.Clear();
                this.UpdateButtonEnable();
                if (this.exeSelectedEntities)
                {
                    this.CommandEnd();
                }
            }
        }

        /// <summary>
        /// 対象となるエンティティを判定する。
        /// </summary>
        /// <param name="entity">指定エンティティ。</param>
        /// <returns>要素含める場合は Ture、そうでない場合は False を返します。</returns>
        private bool EnvelopeEntity_Callback(DbEntity entity)
        {
            // Uses the same predicate as interactive picking, so whole-drawing mode processes
            // exactly the entities that could have been picked.
            bool result = Envelope.IsEnabledSelectingEntity(entity);
            return result;
        }
    }
}
