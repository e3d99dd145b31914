/*
 * Setting panel for the ANDPAD export. It reuses the shared property export setting list, names
 * its own settings file, window-size key and editing dialog, and saves and restores the selected
 * list entry under one parameter key.
 */
using static ValleLia.Application;
using System;

namespace ValleLia.Commands.Drawing
{
    public class ANDPADExportSettingPanel : PropertyExportSettingPanel
    {
        public ANDPADExportSettingPanel()
        {
            // If InitializeDesign throws, the finally block disposes the half-built panel and the
            // exception still propagates.
            bool use = false;

            try
            {
                this.InitializeDesign();
                use = true;
            }
            finally
            {
                if (!use)
                {
                    this.Dispose(true);
                }
            }
        }

        protected override string GetFileName() => "ANDPADExport.dat";
        protected override string GetWindowSizeKey() => "Cmd.Drawing.ANDPADExportSettingPanel.Size";
        protected override object GcnewDialog() => new ANDPADExportSettingParameterDialog();

        public override void AcquireParameters()
        {
            this.ListInit();

            string key ="CmdPanel.Drawing.ANDPADExportSettingPanel" + ".SelectIndex";
            int selectIndex = ValleLia.Application.Parameters.GetInt32(key, 0);
            // The clamp reads the current setting count, so it must run after ListInit. A stored 5
            // with three settings becomes 0; a stored -1 with an empty list stays -1.
            if ((selectIndex == -1 && base.propertySettings.Count > 0) || (selectIndex >= base.propertySettings.Count))
            {
                selectIndex = 0;
            }
            this.SelectIndex = selectIndex;
        }

        public override void UpdateParameters()
        {
            string key = "CmdPanel.Drawing.ANDPADExportSettingPanel.SelectIndex";
            ValleLia.Application.Parameters.set_Int32(key, this.SelectIndex);
        }

    }
}
