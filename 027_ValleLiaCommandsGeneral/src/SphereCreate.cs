/*
 * Starts the sphere creation by handing the "Cmd.General.Figure3DCreate.Sphere" command to the
 * main form, with no setup of its own.
 */
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
    public class SphereCreate : Command
    {
        public SphereCreate()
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
            const string cmdFigure3DCreateSphere = @"Cmd.General.Figure3DCreate.Sphere";
            MainForm.OnCommand(cmdFigure3DCreateSphere);
        }

        public override void OnEnd()
        {
        }
    }
}
