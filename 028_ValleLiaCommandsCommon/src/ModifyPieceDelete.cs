/*
 * Removes a named piece from the selected entities in one step, without interaction. OnInitialize
 * checks the tracker arguments and stores the piece name. OnStart passes that name to every
 * IModifyPieceDelete entity, commits the changes and ends the command at once.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// ModifyPieceDelete command class.
    /// </summary>
    public class ModifyPieceDelete : Command
    {
        /// <summary>
        /// Entities taken from the selection; an empty selection stops the command from starting.
        /// </summary>
        private DbEntities entities;

        private string name;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ModifyPieceDelete()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoEnvelopeInEdit = true;
        }

        /// <summary>
        /// コマンドを開始します。
        /// </summary>
        /// <param name="selectEntity">選択したモデル図形</param>
        /// <param name="args">整数型で的でコマンドを開始した図形要素からパラメータを渡された引数</param>
        /// <returns>パラメータが不正でコマンドが開始できないときはfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // At least four arguments are required; args[1] must be "TrackerInfo", and args[2] is
            // the piece name passed on.
            if (args.Length < 4)
            {
                return false;
            }

            if (args[1] != "TrackerInfo")
            {
                GC.KeepAlive(this);
                return false;
            }

            this.name = args[2];

            return true;
        }

        public override void OnStart()
        {
            // All the work happens here, so the command finishes as soon as it starts.
            ModifyPieceDeleteArg e = new ModifyPieceDeleteArg();
            e.Name = this.name;

            foreach (DbEntity entity in entities.Values)
            {
                IModifyPieceDelete modify = entity as IModifyPieceDelete;
                if (modify != null)
                {
                    modify.ModifyPieceDelete(e);
                }
            }

            // Changes are flushed before ending, so they are committed rather than left as a
            // preview.
            this.FlushUpdateEntities();

            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        /// <summary>
        /// Leaves the status untouched.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
        }

        public override void OnBack()
        {
            // Going back ends the command and asks for the selection to be restored.
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

    }
}
