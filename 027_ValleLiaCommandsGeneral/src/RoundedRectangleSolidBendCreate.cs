/*
 * Starts the rounded rectangle solid bend creation by handing the
 * "Cmd.General.Figure3DCreate.RoundedRectangleSolidBendCreate" command to the main form, with no
 * setup of its own.
 */
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
    public class RoundedRectangleSolidBendCreate : Command
    {
        public RoundedRectangleSolidBendCreate()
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
            const string cmdFigure3DCreateRoundedRectangleSolidBend = @"Cmd.General.Figure3DCreate.RoundedRectangleSolidBendCreate";
            MainForm.OnCommand(cmdFigure3DCreateRoundedRectangleSolidBend);
        }

        public override void OnEnd()
        {
        }
    }
}
