/*
 * Sets the arrangement type of every selected Image entity, to BehindExternal when the fourth
 * command token is "BehindExternal" and to Front otherwise. OnCommandStatus disables the
 * BehindExternal variant when any selected image has PaperModel set. OnInitialize refuses to start
 * without a selection and records the mode, and OnEnter applies it, flushes the updates and ends
 * the command.
 */
using System;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Tools;
using Image = ValleLia.Entities.General.Image;

namespace ValleLia.Commands.Drawing
{
    public class FigureToBack : Command
    {
        private SelectEntity selectEntity;

        /// <summary>
        /// True when the fourth command token was "BehindExternal"; OnEnter reads it to choose
        /// which arrangement type to apply.
        /// </summary>
        private bool behindExternal;

        public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = true;
            // Only the BehindExternal variant checks the selection; the Front variant stays
            // enabled whatever is selected.
            if (cmd.Length > 3 && cmd[3] == "BehindExternal" && selectEntity.Count > 0)
            {
                foreach (DbEntity entity in selectEntity.GetEntities())
                {
                    Image image = entity as Image;
                    if (image != null && image.PaperModel)
                    {
                        status.Enabled = false;
                        break;
                    }
                }
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether a selection existed; OnEnter calls CommandEnd only when
            // it is true.
            ObjectStart = selectEntity.Count > 0;
            if (!ObjectStart)
            {
                return false;
            }

            this.selectEntity = selectEntity;
            if (cmd.Length > 3 && cmd[3] == "BehindExternal")
            {
                behindExternal = true;
            }
            else
            {
                behindExternal = false;
            }

            return true;
        }

        public override void OnStart()
        {
            SelectItem = selectEntity;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                foreach (DbEntity entity in selectEntity.GetEntities())
                {
                    Image image = entity as Image;
                    // Entities in the selection that are not Image are skipped without change.
                    if (image != null)
                    {
                        if (behindExternal)
                        {
                            image.SetArrangementType(ValleLia.Entities.General.Image.ArrangementTypes.BehindExternal);
                        }
                        else
                        {
                            image.SetArrangementType(ValleLia.Entities.General.Image.ArrangementTypes.Front);
                        }
                    }
                }

                selectEntity.Clear();
                base.FlushUpdateEntities();
            }

            if (ObjectStart)
            {
                base.CommandEnd();
            }
        }
    }
}
