/*
 * Start panel for the ANDPAD export. It restores and saves two choices under fixed parameter keys:
 * the aggregate type, which defaults to All, and the with-external flag, which defaults to false.
 */
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    public class ANDPADExportStartPanel : PropertyExportStartPanel
    {
        public override void AcquireParameters()
        {
            string key = "CmdPanel.Drawing.ANDPADExportStartPanel.AggregateType";
            this.AggregateType = ValleLia.Application.Parameters.GetEnum<ValleLia.Commands.Drawing.PropertyExportStartPanel.AggregateTypes>(key, AggregateTypes.All);

            key = "CmdPanel.Drawing.ANDPADExportStartPanel.WithExternal";
            this.WithExternal = ValleLia.Application.Parameters.GetBoolean(key, false);
        }


        public override void UpdateParameters()
        {
            string key = "CmdPanel.Drawing.ANDPADExportStartPanel.AggregateType";
            // These are the same keys AcquireParameters reads, so the choices carry over to the
            // next run.
            Parameters.SetValue(key, this.AggregateType);

            bool value = this.WithExternal;
            key = "CmdPanel.Drawing.ANDPADExportStartPanel.WithExternal";
            Parameters.set_Boolean(key, value);
        }
    }
}
