/*
 * Shows three read-only fabrication text templates and stores them as local settings: one for
 * rectangular ducts, one for spiral duct straight runs and one for spiral duct joints.
 * ImportSettings fills each box from its settings key, falling back to a template of the
 * systematic name link, a hyphen and the systematic number link. ExportSettings writes the boxes
 * back under the same keys. The three edit buttons share one click handler, which opens
 * YOptionFabricateTextDialog on the chosen box's template and copies the result back only when
 * that dialog returns OK.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing {
    public partial class YOptionFabricateDuctTextPanel : UserControl, ILocalSettingsPanel {
        string connectNameType;
        
        bool buttonClick;

        public YOptionFabricateDuctTextPanel() {
            InitializeComponent();

            Text = "加工番号";

        }

        #region ILocalSettingsPanel メンバ

        /// <summary>
        /// The key names here must match the ones ExportSettings writes, and the long literal is
        /// the fallback template passed to GetString.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data) {
            textLinkBox_Rectangular.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateDuctText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::" + "系統名" + "{#/Link#}" + "-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::" + "系統番号" + "{#/Link#}");
            textLinkBox_SpiralDuctStraight.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateSpiralDuctStraightText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::" + "系統名" + "{#/Link#}" + "-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::" + "系統番号" + "{#/Link#}");
            textLinkBox_SpiralDuctJoint.StringFormat = data.LocalSettings.GetString("StaticSettings.Drawing.FabricateSpiralDuctJointText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::" + "系統名" + "{#/Link#}" + "-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::" + "系統番号" + "{#/Link#}");
        }

        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            data.LocalSettings.set_String("StaticSettings.Drawing.FabricateDuctText", textLinkBox_Rectangular.StringFormat);
            data.LocalSettings.set_String("StaticSettings.Drawing.FabricateSpiralDuctStraightText", textLinkBox_SpiralDuctStraight.StringFormat);
            data.LocalSettings.set_String("StaticSettings.Drawing.FabricateSpiralDuctJointText", textLinkBox_SpiralDuctJoint.StringFormat);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
        }

        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
        }

        #endregion

        /// <summary>
        /// The sender is matched by control name. The joint button also adds the systematic joint
        /// number to the dialog's property list, and any button that is neither spiral button falls
        /// through to the rectangular box.
        /// </summary>
        private void textLinkBox_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            YOptionFabricateTextDialog dlg = new YOptionFabricateTextDialog();

            Forms.Controls.TextLinkBox box;
            if (b.Name == button_SpiralDuctJoint.Name)
            {
                box = this.textLinkBox_SpiralDuctJoint;
                dlg.AddComboBoxItem("Fabricate.SystematicJointNumber");
            }
            else if (b.Name == button_SpiralDuctStraight.Name)
            {
                box = this.textLinkBox_SpiralDuctStraight;
            }
            else
            {
                box = this.textLinkBox_Rectangular;
            }

            dlg.Format = box.StringFormat;

            // An OK result never carries an empty template, because the dialog refuses to close
            // with OK while Format is empty.
            if (ModalDialog.Show(dlg, box) == DialogResult.OK)
            {
                box.StringFormat = dlg.Format;
            }
        }
    }
}
