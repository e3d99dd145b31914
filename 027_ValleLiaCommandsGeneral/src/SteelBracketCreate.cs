/*
 * Has no drawing logic of its own: on start, it asks the main form to run a different command by
 * its key, and it does no setup or cleanup.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    public class SteelBracketCreate : Command
    {
        public SteelBracketCreate()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        { //OK

            return true;
        }

        public override void OnStart()
        { //OK
            string key = "Cmd.General.Figure3DCreate.SteelBracketCreate";
            // No picks or state are kept here.
            Application.MainForm.OnCommand(key);
            GC.KeepAlive(this);
        }

        public override void OnEnd()
        { //OK

        }
    }
}
