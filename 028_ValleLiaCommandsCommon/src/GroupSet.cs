/*
 * Gathers several selected entities into one group. OnCommandStatus enables the command only when
 * two or more items are selected, and OnInitialize refuses an empty selection. OnStart turns on
 * AppendMode and hands the selection to the base class as SelectItem, with every entity
 * selectable. OnEnter passes the selected entities to Grouping when more than one is chosen, then
 * commits the updates and clears the selection.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Commands.Common
{
    public class GroupSet : Command
    {
        private SelectEntity selectEntity;

        /// <summary>
        /// Holds the entities being grouped only while Grouping and FlushUpdateEntities run; it is
        /// null otherwise.
        /// </summary>
        private DbEntities entities;


        public GroupSet()
            : base()
        {
        }


        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = selectEntity.Count > 1;
        }


        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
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
            entities = null;
            OperationMessage = "グループにする要素を指定します";
            selectEntity.AppendMode = true;
            SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
        }

        public override void OnEnter()
        {            
            if (selectEntity.Count > 1)
            {
                DbEntities newEntities = selectEntity.GetEntities();
                entities = newEntities;

                Grouping(newEntities);

                FlushUpdateEntities();
                selectEntity.Clear();
                entities = null;
            }
            // ObjectStart is always true after a successful OnInitialize, so Enter ends the
            // command even when fewer than two items were chosen and nothing was grouped.
            if (ObjectStart)
            {
                CommandEnd();
            }
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }


        public override bool OnSelectingEntity(DbEntity entity)
        {
            return true;
        }
    }
}
