/*
 * Configures the shared property export command for the ANDPAD link: it refuses to start unless
 * the ANDPAD add-in flag is set, supplies its own start and setting panels, and gives the title,
 * saved-folder parameter key, CSV filter and default file name.
 */
using System;

using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    public class ANDPADExport : PropertyExport
    {
        protected override bool EnableAddin()
        {
            if (ValleLia.Application.Info.ANDPADAddin == false)
            {
                Message.Error("アドインの追加を行ってください。");
                return false;
            }

            return true;
        }
        protected override void CreatePanel()
        {
            // 開始パネル
            this.startPanel = new ANDPADExportStartPanel();

            // 設定パネル
            this.settingPanel = new ANDPADExportSettingPanel();
        }

        protected override string GetTitle()
        {
            return "ANDPAD連携";
        }

        protected override string GetSaveDir()
        {
            return "CmdPanel.Drawing.ANDPADExport.DirName";
        }

        protected override string GetFilter()
        {
            return "カンマ区切りテキストファイル(*.csv)|*.csv";
        }

        protected override string GetDefaultFileName()
        {
            // The default name holds the document name and today's date as yyMMdd, two digits each
            // for year, month and day.
            return "ANDPAD連携（" + this.DocumentName + "）- " + DateTime.Today.ToString("yyMMdd");
        }
    }
}
