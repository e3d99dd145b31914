/*
 * Lets the user choose two print alpha values, one mono and one color, each picked from the
 * presets 20, 15, 10 and 5. ImportSettings fills the boxes from local settings and ExportSettings
 * writes them back under the same two keys. UpdatePanel and OnActionMessage do nothing here.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Drawing;

public partial class PrintSettingPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
{
    private Label label1;

    private ComboBoxWithHeadline alphaMonoComboBox;

    private ComboBoxWithHeadline alphaColorComboBox;

    private Container components;

    public PrintSettingPanel()
    {
        // If any setup step throws, ok stays false, so the finally block disposes the half-built
        // control before the exception propagates.
        bool ok = false;
        try
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            base.Text = "打印";
            // The presets are strings, but the boxes are read and written through ValueDouble.
            alphaMonoComboBox.Items.Add("20");
            alphaMonoComboBox.Items.Add("15");
            alphaMonoComboBox.Items.Add("10");
            alphaMonoComboBox.Items.Add("5");
            alphaColorComboBox.Items.Add("20");
            alphaColorComboBox.Items.Add("15");
            alphaColorComboBox.Items.Add("10");
            alphaColorComboBox.Items.Add("5");
            ok = true;
        }
        finally
        {
            if (!ok)
            {
                base.Dispose(disposing: true);
            }
        }
    }

    public virtual void ImportSettings(LocalSettingsData data)
    {
        alphaMonoComboBox.ValueDouble = data.LocalSettings.GetDouble("PrintSetting.Alpha.Mono", 10.0);
        alphaColorComboBox.ValueDouble = data.LocalSettings.GetDouble("PrintSetting.Alpha.Color", 20.0);
    }

    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
    {
        // These keys must match the ones read in ImportSettings, or saved values will not
        // round-trip.
        data.LocalSettings.set_Double("PrintSetting.Alpha.Mono", alphaMonoComboBox.ValueDouble);
        data.LocalSettings.set_Double("PrintSetting.Alpha.Color", alphaColorComboBox.ValueDouble);
    }

    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
    }

    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }

    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
        // Both boxes are registered with the same second argument, 0, mono first.
        list.Add(alphaMonoComboBox, 0);
        list.Add(alphaColorComboBox, 0);
    }
}
