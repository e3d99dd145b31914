namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// The output conditions dialog of the SPIDER+ link export: the property export's dialog with
    /// the SPIDER+ file name, history and folder keys and file filter, so these setting files stay
    /// apart from the other exports'.
    /// </summary>
    public class DordeNoCSVExportSettingParameterDialog : PropertyExportSettingParameterDialog
    {
        protected override string GetFileName() => "DordeNoCSVExport.dat";
        protected override string GetHistoryKey() => "Cmd.Drawing.DordeNoCSVExportSettingParameterDialog.History";
        protected override string GetLoadDir() => "RebroDordeNoCSVExportSettingParameterDialog.SaveFolder";
        protected override string GetFilter() => LanguageText.DordeNoCSVExport.Filter02;
        protected override string GetDefaultExt() => "RebroDordeNoCSVExport";
    }
}
