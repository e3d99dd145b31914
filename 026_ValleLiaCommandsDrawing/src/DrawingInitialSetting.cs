/*
 * A command that starts the drawing expression settings on the application's main form, with the
 * other three arguments null, then ends itself straight away.
 */
namespace ValleLia.Commands.Drawing
{
    public class DrawingInitialSetting : Command
    {
        public DrawingInitialSetting()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            base.DrawingExpressionSetting(ValleLia.Application.MainForm, null, null, null);
            base.CommandEnd();
        }
    }
}
