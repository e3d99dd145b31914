/*
 * Loads bus duct drawing options from local settings into two check boxes and six numeric boxes,
 * and writes them back. ImportSettings fills the controls, using fixed defaults for absent keys.
 * ExportSettings clamps negative lengths to zero and raises a full redraw flag when a shortest
 * length or the automatic division flag has changed. It then stores all eight values. Toggling the
 * cut-length box enables or disables the group holding the length boxes.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
    public partial class OptionDrawingElectricPanel : UserControl, ILocalSettingsPanel , IMoveFocusByEnterKey
    {
        public OptionDrawingElectricPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "母线槽作图规则";
            
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            // The designer default is checked, so CheckedChanged fires here only when the stored
            // value is false. The group box's enabled state then follows the loaded value.
            checkBoxCutlength.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
            checkBoxEdit.Checked = data.LocalSettings.GetBoolean("StaticSettings.Facility.AutomaticEditBusDuctFlange", true);

            // Absent keys fall back to 3000 and 430 for Kyodokytec and 0 for the rest. These
            // defaults must match the ones read in ExportSettings' comparison, or a missing key
            // could wrongly trigger or hide a redraw.
            textBoxNormalKyodokytec.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.NormalKyodokytec", 3000.0);
            textBoxShortestKyodokytec.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ShortestKyodokytec", 430.0);
            textBoxNormalSchneider.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.NormalSchneider", 0.0);
            textBoxShortestSchneider.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ShortestSchneider", 0.0);
            textBoxNormalOthers.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.NormalOthers", 0.0);
            textBoxShortestOthers.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ShortestOthers", 0.0);
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
			// Negative entries are clamped to zero before comparing and saving, so a typed -5 is
			// stored as 0.
			double shortestKyodokytec = this.textBoxShortestKyodokytec.ValueDouble;
            if (shortestKyodokytec < 0.0)
            {
                shortestKyodokytec = 0.0;
            }
            double shortestSchneider = this.textBoxShortestSchneider.ValueDouble;
            if (shortestSchneider < 0.0)
            {
                shortestSchneider = 0.0;
            }
            double shortestOthers = this.textBoxShortestOthers.ValueDouble;
            if (shortestOthers < 0.0)
            {
                shortestOthers = 0.0;
            }

            double normalKyodokytec = this.textBoxNormalKyodokytec.ValueDouble;
            if (normalKyodokytec < 0.0)
            {
                normalKyodokytec = 0.0;
            }
            double normalSchneider = this.textBoxNormalSchneider.ValueDouble;
            if (normalSchneider < 0.0)
            {
                normalSchneider = 0.0;
            }
            double normalOthers = this.textBoxNormalOthers.ValueDouble;
            if (normalOthers < 0.0)
            {
                normalOthers = 0.0;
            }

			// Only the three shortest lengths and the division flag force a redraw; normal lengths
			// and the flange edit flag do not. The comparison uses the clamped values with exact
			// double equality. For example, entering -5 while 0 is stored compares 0 with 0 and
			// does not flag a redraw.
			if (data.LocalSettings.GetDouble("StaticSettings.Facility.ShortestKyodokytec", 430.0) != shortestKyodokytec
				|| data.LocalSettings.GetDouble("StaticSettings.Facility.ShortestSchneider", 0.0) != shortestSchneider
				|| data.LocalSettings.GetDouble("StaticSettings.Facility.ShortestOthers", 0.0) != shortestOthers
				|| data.LocalSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true) != checkBoxCutlength.Checked)
			{
                // 再作図が必要
                status.AllDrawingUpdate = true;
			}

            // The writes must stay after the comparison above; writing first would make every
            // comparison equal and suppress the redraw flag.
            data.LocalSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", checkBoxCutlength.Checked);
            data.LocalSettings.set_Boolean("StaticSettings.Facility.AutomaticEditBusDuctFlange", checkBoxEdit.Checked);

            data.LocalSettings.set_Double("StaticSettings.Facility.NormalKyodokytec", normalKyodokytec);
            data.LocalSettings.set_Double("StaticSettings.Facility.ShortestKyodokytec", shortestKyodokytec);
            data.LocalSettings.set_Double("StaticSettings.Facility.NormalSchneider", normalSchneider);
            data.LocalSettings.set_Double("StaticSettings.Facility.ShortestSchneider", shortestSchneider);
            data.LocalSettings.set_Double("StaticSettings.Facility.NormalOthers", normalOthers);
            data.LocalSettings.set_Double("StaticSettings.Facility.ShortestOthers", shortestOthers);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves through the boxes maker by maker, normal length before shortest.
            list.Add(textBoxNormalKyodokytec);
            list.Add(textBoxShortestKyodokytec);
            list.Add(textBoxNormalSchneider);
            list.Add(textBoxShortestSchneider);
            list.Add(textBoxNormalOthers);
            list.Add(textBoxShortestOthers);
        }

        private void checkBoxCutlength_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the group box also disables checkBoxEdit and all six length boxes inside
            // it.
            this.groupBox.Enabled = this.checkBoxCutlength.Checked;
        }
    }
}
