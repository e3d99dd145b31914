using System.Collections.Generic;
using System.IO;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Save dialog of the Y-prefixed spiral duct lists (prefab list, straight, joint and flexible duct lists): the
    /// unit chart save dialog with the spiral duct templates (drawings as .reb, lists as Excel, and the user's own of
    /// both kinds), titled by the list it makes. SetInputData hands back the values typed in the input list.
    /// </summary>
    public class YUnitChartSpiralDuctSaveDialog : YUnitChartSaveDialog
    {
        private YFabricateCommand.ExportModesForSpiralDuct exportMode;

        public YUnitChartSpiralDuctSaveDialog(YSystematics systematics, Dictionary<string, List<string>> files, Dictionary<string, Dictionary<string, string>> systematicNames, YFabricateCommand.ExportModesForSpiralDuct exportMode)
            : base(systematics.ToList(), files, systematicNames)
        {
            this.exportMode = exportMode;
            switch (exportMode)
            {
                case YFabricateCommand.ExportModesForSpiralDuct.StraightList:
                    this.Text = YLanguageText.YUnitChartSpiralDuctSaveDialog.Text02;
                    break;
                case YFabricateCommand.ExportModesForSpiralDuct.JointList:
                    this.Text = YLanguageText.YUnitChartSpiralDuctSaveDialog.Text03;
                    break;
                case YFabricateCommand.ExportModesForSpiralDuct.FlexibleList:
                    this.Text = YLanguageText.YUnitChartSpiralDuctSaveDialog.Text04;
                    break;
                default:
                    this.Text = YLanguageText.YUnitChartSpiralDuctSaveDialog.Text01;
                    break;
            }
        }

        /// <summary>
        /// The list this dialog makes.
        /// </summary>
        public YFabricateCommand.ExportModesForSpiralDuct ExportMode
        {
            get { return this.exportMode; }
        }

        /// <summary>
        /// Writes the values of the input list into data (key = first column, value = second).
        /// </summary>
        public void SetInputData(Dictionary<string, string> data)
        {
            if (data == null)
                return;
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                object key = dataGridView1[0, i].Value;
                if (key == null)
                    continue;
                object value = dataGridView1[1, i].Value;
                data[key.ToString()] = value != null ? value.ToString() : "";
            }
        }

        /// <summary>
        /// The spiral duct templates in place of the unit chart ones (the CSV and charset settings as the base reads them).
        /// </summary>
        protected override void SetTemplate()
        {
            base.SetTemplate();
            comboBoxWithHeadline1.Items.Clear();
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplate1ForSpiralDuct());
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplate2ForSpiralDuct());
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplate3ForSpiralDuctXlsx());
            comboBoxWithHeadline1.Items.Add(YFabricateTemplate.GetSystemTemplate3ForSpiralDuctXls());
            customTemplates = new List<YFabricateTemplate>();
            customTemplates.AddRange(YFabricateTemplate.GetCustomRebroTemplatesForSpiralDuct());
            customTemplates.AddRange(YFabricateTemplate.GetCustomExcelTemplatesForSpiralDuct());
            foreach (YFabricateTemplate template in customTemplates)
                comboBoxWithHeadline1.Items.Add(template);
            comboBoxWithHeadline1.SelectedIndex = 0;
        }

        /// <summary>
        /// Saves the user's own spiral duct templates: drawings (.reb/.areb) and Excel lists apart.
        /// </summary>
        protected override void SaveCustomTemplates(List<YFabricateTemplate> list)
        {
            List<YFabricateTemplate> rebro = new List<YFabricateTemplate>();
            List<YFabricateTemplate> excel = new List<YFabricateTemplate>();
            foreach (YFabricateTemplate template in list)
            {
                string ext = Path.GetExtension(template.Filename ?? "").ToLowerInvariant();
                if (ext == ".reb" || ext == ".areb")
                    rebro.Add(template);
                else
                    excel.Add(template);
            }
            YFabricateTemplate.SaveCustomRebroTemplatesForSpiralDuct(rebro);
            YFabricateTemplate.SaveCustomExcelTemplatesForSpiralDuct(excel);
        }
    }
}
