/*
 * Forwards to another command: on start it passes a fixed command id to MainForm.OnCommand and
 * does nothing more, with no setup or teardown.
 */
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// CylinderSwellCreate の概要の説明です。
	/// </summary>
	public class CylinderSwellCreate : Command
	{
		public CylinderSwellCreate() : base()
        {
		}

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
			 // Accepts any arguments and selection, null included, since none of them are read.
			 return (true);
        }

        public override void OnStart()
        {
			string typeIdCmd = "Cmd.General.Figure3DCreate.CylinderSwell";
			MainForm.OnCommand (typeIdCmd);
        }

        public override void OnEnd()
        {
	
        }
	}
}
