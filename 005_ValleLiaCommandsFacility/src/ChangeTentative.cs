/*
 * Sets, clears or flips the Tentative flag on selected RouteInfomationText entities. The static
 * OnCommandStatus decides whether the command is offered. OnInitialize reads the fourth command
 * token into the mode, and OnSelectingEntity limits what may be picked. OnEnter applies the mode
 * to the selection, flushes the updates and clears the selection. The selection object is shared
 * across these steps and is emptied both after applying and in OnEnd.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    public class ChangeTentative : Command
    {
        /// <summary>
        /// Chosen from the fourth command token. None, which is the result for a missing or unknown
        /// token, means each entity's flag is inverted.
        /// </summary>
        public enum Mode
        {
            None,
            NotTentative,
            Tentative,
        }

        private SelectEntity selectEntity;
        private DbEntities entities;
        private Mode mode;

        public static void OnCommandStatus(string[] cmd, SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if (cmd.Length > 3)
            {
                bool hit = false;
                var entities = selectEntity.GetEntities();
                foreach (var ent in entities.Values)
                {
                    // An entity counts when the token asks for a state it is not already in.
                    // "NotTentative" needs a route that is currently tentative, "Tentative" needs
                    // one that is not, and any other token accepts every RouteInfomationText.
                    if (ent is RouteInfomationText route && (cmd[3] != "NotTentative" || route.Tentative == true) && (cmd[3] != "Tentative" || route.Tentative == false))
                    {
                        hit = true;
                        break;
                    }
                }
                if (hit == true)
                {
                    status.Enabled = true;
                }
            }
            else if (selectEntity.Count > 0)
            {
                // Without a mode token, only the first selected slot that holds an entity decides,
                // because the loop breaks after it whatever its type.
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    if (selectEntity[i].Entity == null)
                    {
                        continue;
                    }
                    if (selectEntity[i].Entity.GetType() == typeof(RouteInfomationText) ||
                        selectEntity[i].Entity.GetType() == typeof(BlinkPartitionText))
                    {
                        status.Enabled = true;
                    }
                    break;
                }
            }
        }

        public ChangeTentative()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Records whether the command started with a preselection, and OnEnter ends the
            // command only in that case. An empty selection makes initialization fail.
            ObjectStart = selectEntity.Count > 0;
            if (selectEntity.Count <= 0)
            {
                return false;
            }

            this.selectEntity = selectEntity;
            mode = Mode.None;
            if (cmd.Length > 3)
            {
                if (cmd[3] == "NotTentative")
                {
                    mode = Mode.NotTentative;
                }
                else if (cmd[3] == "Tentative")
                {
                    mode = Mode.Tentative;
                }
            }

            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "削除する要素を指定します";
            // Append mode lets further picks add to the existing selection instead of replacing
            // it.
            selectEntity.AppendMode = true;
            SelectItem = this.selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
        }

        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                // Kept in a field only while the change is applied, and reset to null afterwards.
                DbEntities entities = selectEntity.GetEntities();
                this.entities = entities;
                ChangeTentativeEntities(entities);

                // Writes the changed entities back once, after every flag in the selection has
                // been set.
                FlushUpdateEntities();

                selectEntity.Clear();
                this.entities = null;
            }

            if (ObjectStart == true)
            {
                CommandEnd();
            }
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // The type test is exact, so subclasses of these two types are refused.
            // ChangeTentativeEntities acts only on the RouteInfomationText entries.
            if (entity.GetType() == typeof(RouteInfomationText) ||
                entity.GetType() == typeof(BlinkPartitionText))
            {
                return true;
            }
            return false;
        }

        private void ChangeTentativeEntities(DbEntities ents)
        {
            foreach (DbEntity dent in ents.Values)
            {
                if (dent is RouteInfomationText text)
                {
                    switch (mode)
                    {
                        case Mode.NotTentative:
                            text.Tentative = false;
                            break;
                        case Mode.Tentative:
                            text.Tentative = true;
                            break;
                        default:
                            // Toggle: a flag that is true becomes false, and anything else becomes
                            // true. For example, a route with Tentative false ends up true.
                            bool ans = text.Tentative == true ? false : true;
                            text.Tentative = ans;
                            break;
                    }
                }
            }
        }
    }
}
