/*
 * Does no picking or drawing itself: when started, it hands control to another command by passing
 * a fixed command code to the main form's OnCommand.
 */
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    public class TrianglePrismCreate : Command
    {
        public TrianglePrismCreate()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            string code = "Cmd.General.Figure3DCreate.TrianglePrism";
            ValleLia.Application.MainForm.OnCommand(code);
        }

        public override void OnEnd()
        {
        }
    }
}
