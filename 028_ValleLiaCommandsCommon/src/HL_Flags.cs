/*
 * Sets the 16-bit HL flag value on entities that implement IPrimitiveHL_Flags, using a check-box
 * panel. OnInitialize creates an HL_FlagsPanel and adds it, and OnStart makes the selection the
 * active SelectItem; only IPrimitiveHL_Flags entities can be selected. Each selection change loads
 * the panel with the flags of the last selected entity. Each Enter writes the panel value to all
 * selected entities, commits and clears them, so the command stays open for further rounds until
 * Enter is pressed with nothing selected.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Commands.Common
{
    public class HL_Flags : Command
    {
        private SelectEntity selectEntity;

        private HL_FlagsPanel panel;


        public HL_Flags()
            : base()
        {
        }


        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            HL_FlagsPanel p = new HL_FlagsPanel();
            panel = p;
            AddPanel(p, 10);
            return true;
        }

        public override void OnStart()
        {
            SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
        }

        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                DbEntities entities = selectEntity.GetEntities();
                // Read once so every entity gets the same value. The whole ushort is assigned, so
                // bits the panel does not show become zero on each entity.
                ushort uFlags = panel.HL_Flags;
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity is IPrimitiveHL_Flags pry)
                    {
                        pry.PrimitiveHL_Flags = uFlags;
                    }
                }
                FlushUpdateEntities();
                selectEntity.Clear();
            }
            else
            {
                CommandEnd();
            }
        }


        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }


        public override void OnBack()
        {
            SelectEntity selectEntity = this.selectEntity;

            // Back acts only while this selection is the active SelectItem. It calls Undo while
            // FlushCount shows earlier commits, and ends the command otherwise.
            if (SelectItem == selectEntity)
            {
                if (FlushCount > 0)
                {
                    Undo();
                }
                else
                {
                    CommandEnd();
                }
            }
        }


        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }


        public override bool OnSelectingEntity(DbEntity entity)
        {
            return entity is IPrimitiveHL_Flags;
        }


        public override void OnSelectChangedEntity()
        {
            if (selectEntity.Count > 0)
            {
                Entities.IPrimitiveHL_Flags entity;
                // Only the most recently added item decides what the panel shows; the flags of
                // earlier selections are not merged.
                int index = selectEntity.Count - 1;
                entity = selectEntity[index].Entity as IPrimitiveHL_Flags;
                if(entity != null)
                {
                    panel.HL_Flags = entity.PrimitiveHL_Flags;
                }
            }
        }
    }
}
