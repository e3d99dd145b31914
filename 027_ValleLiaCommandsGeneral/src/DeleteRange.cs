/*
 * Forwards to the shared range-deletion command Cmd.Common.EditRange.Delete through the main form,
 * and does nothing itself at initialization or at the end.
 */
using System;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 範囲を指定して削除
    /// </summary>
    [ComVisible(false)]
    public class DeleteRange : Command
    {
        public DeleteRange()
        {
        }

        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Available only while nothing is selected; any selection disables it.
            status.Enabled = true;
            if(selectEntity.Count > 0)
                status.Enabled = false;
        }

        public override bool OnInitialize(System.String[] cmd, System.String[] args, SelectEntity selectEntity)
        {
			return true;
        }

        public override void OnStart()
        {
			string cmdName = "Cmd.Common.EditRange.Delete";
			Application.MainForm.OnCommand(cmdName);
        }

        public override void OnEnd()
        {
        }
    }
}
