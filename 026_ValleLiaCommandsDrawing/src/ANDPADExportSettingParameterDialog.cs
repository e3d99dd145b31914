/*
 * Points the shared settings-parameter dialog at ANDPAD settings: the same .dat name as the
 * setting panel, its own history and folder keys, and the .RebroANDPADExport file type.
 */
namespace ValleLia.Commands.Drawing
{
    public class ANDPADExportSettingParameterDialog : PropertyExportSettingParameterDialog
    {
        protected override string GetFileName() => "ANDPADExport.dat";
        protected override string GetHistoryKey() => "Cmd.Drawing.ANDPADExportSettingParameterDialog.History";
        protected override string GetLoadDir() => "RebroANDPADExportSettingParameterDialog.SaveFolder";
        protected override string GetFilter() => "Rebro ANDPAD連携設定ファイル (*.RebroANDPADExport)|*.RebroANDPADExport";
        protected override string GetDefaultExt() => "RebroANDPADExport";
    }
}
