/*
 * Backs the flat-steel tab of the local settings dialog with the inherited steelSizeTable.
 * ImportSettings fills that table with the application-wide default flat entries, adds the entries
 * stored in the local settings, and then redraws the grid. ExportSettings writes the same table
 * back to the local settings.
 */
#region using宣言
using System.Drawing.Printing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;
#endregion
namespace ValleLia.Entities.General
{
    //========================================================================
    //  Steel Option 定義パネル
    //　説明：鋼材（断面定義）オプションのパネルです。 設定項目は以下。
    //       平鋼
    //========================================================================
    public class OptionSteelFlatPanel : OptionSteelPanel, ILocalSettingsPanel
    {
        public OptionSteelFlatPanel()
            : base()
        {
            Text = "平鋼";
            // typeFlag is an inherited field. This panel sets 10, while the dactor panel sets 11.
            typeFlag = 10;
        }
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // Clearing first stops a repeated import from adding a second copy of every entry.
            steelSizeTable.FlatTypeItems.Clear();
            foreach (var item in ValleLia.Application.SteelSizeTable.FlatTypeItems)
            {
                // Only entries marked as default are copied from the application table, and each
                // one is cloned.
                if (item.IsDefault)
                    steelSizeTable.FlatTypeItems.Add(item.Clone());
            }
            // The entries from the local settings load after the defaults are seeded, so both end
            // up in one table.
            steelSizeTable.LoadFlatTypeItems(data.LocalSettings, null, false);
            // The grid is rebuilt only once the table is complete.
            SetDataGrid();
        }
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Whatever the table holds at export time is saved.
            steelSizeTable.SaveFlatTypeItems(data.LocalSettings);
        }
        public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
    }
}
