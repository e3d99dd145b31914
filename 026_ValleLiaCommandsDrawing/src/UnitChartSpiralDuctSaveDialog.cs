using System.Collections.Generic;
using System.IO;
namespace ValleLia.Commands.Drawing;

/// <summary>
/// Save dialog of the spiral duct unit chart: the pipe unit chart dialog with the spiral duct
/// templates (single-part drawings as .reb, the fabricate list as Excel, and the user's own of
/// both kinds). IsRebroTemplete tells which kind is chosen; SetInputData hands back the values
/// typed in the input list.
/// </summary>
public class UnitChartSpiralDuctSaveDialog : UnitChartSaveDialog
{
    public UnitChartSpiralDuctSaveDialog(Systematics systematics, Dictionary<string, List<string>> files, Dictionary<string, Dictionary<string, string>> systematicNames)
        : base(systematics, files, systematicNames)
    {
    }

    /// <summary>
    /// True when the chosen template is a drawing (.reb/.areb), false for an Excel list.
    /// </summary>
    public bool IsRebroTemplete
    {
        get
        {
            FabricateTemplate template = CurrentTemplate;
            if (template == null || string.IsNullOrEmpty(template.Filename))
                return false;
            string ext = Path.GetExtension(template.Filename).ToLowerInvariant();
            return ext == ".reb" || ext == ".areb";
        }
    }

    /// <summary>
    /// Writes the values of the input list into data (key = first column, value = second).
    /// </summary>
    public void SetInputData(Dictionary<string, string> data)
    {
        if (data == null)
            return;
        var grid = dataGridView1;
        for (int i = 0; i < grid.Rows.Count; i++)
        {
            object key = grid[0, i].Value;
            if (key == null)
                continue;
            data[key.ToString()] = grid[1, i].Value != null ? grid[1, i].Value.ToString() : "";
        }
    }

    protected override void AddTemplates()
    {
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplate1ForSpiralDuct());
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplate2ForSpiralDuct());
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplate3ForSpiralDuctXlsx());
        comboBoxWithHeadline1.Items.Add(FabricateTemplate.GetSystemTemplate3ForSpiralDuctXls());

        customTemplates = new List<FabricateTemplate>();
        customTemplates.AddRange(FabricateTemplate.GetCustomRebroTemplatesForSpiralDuct());
        customTemplates.AddRange(FabricateTemplate.GetCustomExcelTemplatesForSpiralDuct());
        foreach (FabricateTemplate t in customTemplates)
        {
            comboBoxWithHeadline1.Items.Add(t);
        }
    }

    protected override void SaveCustomTemplates(List<FabricateTemplate> list)
    {
        var rebro = new List<FabricateTemplate>();
        var excel = new List<FabricateTemplate>();
        foreach (FabricateTemplate t in list)
        {
            string ext = Path.GetExtension(t.Filename ?? "").ToLowerInvariant();
            if (ext == ".reb" || ext == ".areb")
                rebro.Add(t);
            else
                excel.Add(t);
        }
        FabricateTemplate.SaveCustomRebroTemplatesForSpiralDuct(rebro);
        FabricateTemplate.SaveCustomExcelTemplatesForSpiralDuct(excel);
    }
}
