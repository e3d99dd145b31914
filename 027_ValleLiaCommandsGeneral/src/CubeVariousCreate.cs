/*
 * Starts another command by its id through MainForm.OnCommand and does no drawing itself; it keeps
 * no state, so ending needs no cleanup.
 */
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
    public class CubeVariousCreate : Command
    {
        /// <summary>
        /// Returns true for any cmd, args or selectEntity, so setup always succeeds.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            MainForm.OnCommand("Cmd.General.Figure3DCreate.CubeVariousRR");
            return;
        }

        public override void OnEnd()
        {
        }
    }
}
