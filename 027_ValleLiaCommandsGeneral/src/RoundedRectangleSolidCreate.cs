/*
 * Starts the rounded rectangle solid creation by handing the
 * "Cmd.General.Figure3DCreate.RoundedRectangleSolid" command to the main form, with no setup of
 * its own.
 */
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
    public class RoundedRectangleSolidCreate : Command
    {
        public RoundedRectangleSolidCreate()
        {
        }

        /// <summary>
        /// Accepts any selection and arguments, so starting always reaches OnStart.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            const string cmdFigure3DCreateRoundedRectangleSolid = @"Cmd.General.Figure3DCreate.RoundedRectangleSolid";
            MainForm.OnCommand(cmdFigure3DCreateRoundedRectangleSolid);
        }

        public override void OnEnd()
        {
        }
    }
}
