/*
 * Shows a PartsCheckDialog modally over the main form, passing it this command, and ends the
 * command as soon as the dialog closes. Initialization always succeeds and OnEnd does nothing.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using ValleLia.Databases;

namespace ValleLia.Commands.Parts
{
    public class PartsCheck : ValleLia.Commands.Command
    {
        public PartsCheck() : base()
        {
        }
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            PartsCheckDialog dlg = new PartsCheckDialog();
            dlg.Command = this;
            ValleLia.Application.ModalDialog.Show(dlg, ValleLia.Application.MainForm);

            CommandEnd();
        }

        public override void OnEnd()
        {
        }
    }
}
