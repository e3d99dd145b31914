/*
 * Removes selected entities from their groups. OnCommandStatus enables the command only when the
 * current selection holds at least one Entity with a positive GroupID. OnInitialize refuses an
 * empty selection and keeps it, and OnStart hands it to the base class as SelectItem. On a
 * selection change the chosen entities get GroupID 0, CleanGroupEntity runs, the updates are
 * committed, the selection is cleared and the command ends. If any chosen entity is exactly a
 * Chart with a workbook, every reset entity also gets FrontDraw false.
 */
using System;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    public class GroupReset : Command
    {
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            int no = 0;
            if (0 < selectEntity.Count)
            {
                // Walks from index 0 to the first Entity with a positive GroupID; running past the
                // end returns with Enabled still false. Example: with an ungrouped item followed
                // by a grouped one, it stops at index 1 and enables.
                while (!(selectEntity[no].Entity is Entity entity) || (entity.GroupID <= 0))
                {
                    no++;
                    if (no >= selectEntity.Count)
                        return;
                }
                status.Enabled = true;
            }
        }


        /// <summary>
        /// The selection received at initialization; it is cleared in OnEnd and after each reset.
        /// </summary>
        private SelectEntity selectEntity;


        public GroupReset()
            : base()
        {
        }


        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Because an empty selection returns false here, ObjectStart is true whenever the
            // command runs, so OnSelectChangedEntity ends it after the first reset.
            ObjectStart = selectEntity.Count > 0;
            if (!ObjectStart)
            {
                return false;
            }
            this.selectEntity = selectEntity;
            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "グループを解除する要素を指定します";
            SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
        }

        public override void OnEnter()
        {
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }


        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only entities that already belong to a group (GroupID above 0) can be picked.
            return (entity is Entity entity1) && (entity1.GroupID > 0);
        }


        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 0)
            {
                // Order matters: group IDs are zeroed first, CleanGroupEntity runs after that, and
                // only then are the updates committed and the selection emptied.
                DbEntities newEntities = selectEntity.GetEntities();
                GroupResetEntity(newEntities);
                CleanGroupEntity();
                FlushUpdateEntities();
                selectEntity.Clear();
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
        }


        private void GroupResetEntity(DbEntities entities)
        {
            if (entities != null)
            {
                // existentragment records whether any chosen entity is a Chart with a workbook;
                // the search stops at the first one found.
                bool existentragment = false;

                foreach (DbEntity enty in entities.Values)
                {
                    // Exact type comparison, so types derived from Chart are not checked here.
                    if (enty.GetType() == typeof(Chart))
                    {
                        Chart wk = (Chart)enty;
                        if (wk.HaveWorkBook())
                        {
                            existentragment = true;
                            break;
                        }
                    }
                }

                // Second pass: every chosen Entity leaves its group, and when the flag is set each
                // of them, not only the Chart, gets FrontDraw false.
                foreach (DbEntity enty in entities.Values)
                {
                    if (enty is Entity entity1)
                    {
                        entity1.GroupID = 0;

                        if (existentragment)
                            entity1.FrontDraw = false;
                    }
                }
                
            }
        }
    }
}
