/*
 * Reloads help icon data with HelpIcon.Load, shows a message naming Settings.xml in the help
 * directory, then ends the command.
 */
using static ValleLia.Application;
using System.IO;

namespace ValleLia.Commands.Debug
{
    public class ReloadHelpSettingsXML : Command
    {
        #region 初期化
        public ReloadHelpSettingsXML()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }
        #endregion

        #region Command
        public override void OnStart()
        {
            HelpIcon.Load();
            // ヘルプファイル
            string fileName = "Settings.xml";
            // The path is only used for the message; the reload itself is done by HelpIcon.Load.
            string path = Path.Combine(Directories.Helps, fileName);
            MessageBox.Show(Path.GetFullPath(path) + "を再読み込みしました。");

            CommandEnd();
        }
        #endregion
    }
}
