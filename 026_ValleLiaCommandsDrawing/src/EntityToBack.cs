/*
 * A command that sends the current selection to the back. It refuses to start without a selection.
 * On Enter it passes the selected entities to the base class's EntityToBack, clears the selection
 * and ends.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using System;
using System.Windows.Forms;


namespace ValleLia.Commands.Drawing
{
    public class EntityToBack : ValleLia.Commands.Command
    {
        private SelectEntity selectEntity;
        private DbEntities entities;
        //--------------------------
        // Command
        //--------------------------
        public EntityToBack() : base()
        {
        }
        /// <summary>
        /// Enables the command only while something is selected.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
        {
            status.Enabled = (selectEntity.Count > 0);
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records that the command began with a selection; OnEnter checks it to
            // end the command after one pass.
            this.ObjectStart = (selectEntity.Count > 0);
            if (!this.ObjectStart)
            {
                return false;
            }
            this.selectEntity = selectEntity;
            return true;
        }
        //--------------------------
        // SelectCommand
        //--------------------------
        public override void OnStart()
        {
            selectEntity.AppendMode = true;
            this.SelectItem = this.selectEntity;
        }
        public override void OnEnd()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            if (this.selectEntity.Count > 0)
            {
                DbEntities entities = this.selectEntity.GetEntities();
                // The field holds the batch only while the base call runs and is reset right after
                // it.
                this.entities = entities;

                base.EntityToBack(entities);

                this.selectEntity.Clear();
                this.entities = null;
            }
            if (this.ObjectStart)
            {
                this.CommandEnd();
            }
        }
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
    }
}
