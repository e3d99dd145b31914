/*
 * A placeholder command that clears the selection at start-up, shows an informational message box
 * with an OK button, and ends itself at once, so it never waits for input.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Resources;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Commands;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Dummy
    /// </summary>
    public class DummyCreate : Command
    {
        public DummyCreate()
        {
        }

        /// <summary>
        /// Command Initialization
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is cleared and true returned, so the command runs whatever was
            // selected.
            selectEntity.Clear();
            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {
            ValleLia.Application.MessageBox.Show("コマンド作成中  ", "未作成", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            CommandEnd();
            return;
        }

        public override void OnEnd()
        {
        }

    } // class DummyCreate

}
