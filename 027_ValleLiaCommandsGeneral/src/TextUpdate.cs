/*
 * Refreshes the linked content of selected text entities. OnCommandStatus enables the command only
 * when the selection holds at least one Text with link text. OnInitialize cancels on an empty
 * selection and otherwise keeps it for the later steps. OnSelectingEntity limits picking to linked
 * Text. OnSelectChangedEntity updates each linked text, redraws, flushes the changes, clears the
 * selection and may end the command.
 */
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 文字の内容の更新。
    /// </summary>
    public class TextUpdate : Command
    {
        /// <summary>
        /// Selection kept from OnInitialize and read by OnStart, OnSelectChangedEntity and OnEnd;
        /// OnEnd clears it.
        /// </summary>
        SelectEntity selectEntity;

        public TextUpdate()
        {
        }

        /// <summary>
        /// コマンドの状態取得
        /// </summary>
        /// <param name="selectEntity">選択図形</param>
        /// <param name="status">コマンド状態</param>
        static public void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;
            // Disabled unless a linked Text is found; the loop stops at the first match, so with
            // three items where the second is linked, the third is never checked.
            status.Enabled = false;
            //選択している場合
            int index = 0;
            int count = selectEntity.Count;
            for (; index < count; index++)
            {
                if (selectEntity[index].Entity is Text entity && entity.HasLinkText())
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Override OnInitialize
        /// </summary>
        /// <param name="cmd">command line</param>
        /// <param name="args">arguments</param>
        /// <param name="selectEntity">Select entity.</param>
        /// <returns>
        /// If true, start command.
        /// If false, cancel command.
        /// </returns>
        override public bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // An empty selection cancels the command by returning false.
            ObjectStart = (selectEntity.Count > 0);
            if (!ObjectStart)
                return false;
            this.selectEntity = selectEntity;
            return true;
        }

        /// <summary>
        /// Start ValleLiaCmd.
        /// </summary>
        public override void OnStart()
        {
            OperationMessage = "内容を更新する文字を指定します。";
            SelectItem = selectEntity;
        }

        /// <summary>
        /// Override OnEnd
        /// </summary>
        public override void OnEnd()
        {
            // Empties the shared selection when the command finishes.
            selectEntity.Clear();
        }

        /// <summary>
        /// Override OnSelectingEntity
        /// </summary>
        /// <param name="entity">selecting entitiy</param>
        /// <returns>該当する場合はtrue.</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only Text entities with link text can be picked; everything else is rejected.
            if (entity is Text tx && tx.HasLinkText())
                return true;
            return false;
        }

        /// <summary>
        /// 選択図形の更新
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 0)
            {
                // Walks every selected entity and silently skips any that are not linked Text.
                using (var iter = selectEntity.GetEntities().Values.GetEnumerator())
                {
                    if (iter.MoveNext())
                    {
                        do
                        {
                            if (iter.Current is Text tx && tx.HasLinkText())
                                tx.UpdateLinkText();
                        }
                        while (iter.MoveNext());
                    }
                }
                // Redraws and flushes the updated entities before the selection is cleared.
                Invalidate();
                FlushUpdateEntities();
                selectEntity.Clear();

                // Ends the command after a single update pass when ObjectStart is set.
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
        }
    }
}
