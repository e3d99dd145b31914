/*
 * Debug command that shows a GuidCheckerDialog through ModalDialog.Show when started, then ends
 * right after that call.
 */
using static ValleLia.Application;
using ValleLia.Commands.Debug;
using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// DbEntity の GUID が重複していないかどうかをチェック
    /// </summary>
    public class GuidChecker : Command
    {
        public GuidChecker()
        { }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Accepts any arguments; initialization never fails.
            return true;
        }

        public override void OnStart()
        {
            ModalDialog.Show(new GuidCheckerDialog());
            this.CommandEnd();
        }
    }
}
