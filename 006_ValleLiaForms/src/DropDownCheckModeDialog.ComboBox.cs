using System.Collections;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    public partial class DropDownCheckModeDialog
    {
        /// <summary>
        /// Fills the kinds combo box for the current check mode: the custom or external property
        /// settings, the zone categories, or the S+BIM property settings. Other modes leave it empty.
        /// </summary>
        private void SetComboBox()
        {
            this.comboBoxWithHeadlineKinds.Items.Clear();
            IEnumerable items = null;
            if (this.CheckMode == CheckModeSetting.CheckModeTypes.属性チェック)
            {
                items = this.checkModeSetting.CheckCustomPropertyColorSettings;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.外部属性チェック)
            {
                items = this.checkModeSetting.CheckExternalPropertyColorSettings;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.S_BIM属性チェック)
            {
                items = this.caltaNoBIMColorSettings;
            }
            else if (this.CheckMode == CheckModeSetting.CheckModeTypes.ゾーン名称照合)
            {
                for (int i = 0; i < this.zoneSetting.Count; i++)
                {
                    this.comboBoxWithHeadlineKinds.Items.Add(this.zoneSetting[i]);
                }
            }
            if (items != null)
            {
                foreach (object item in items)
                {
                    this.comboBoxWithHeadlineKinds.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// True when the check mode or a selection differs from what it was when the dialog opened.
        /// </summary>
        private bool IsReNewalCheck()
        {
            CheckModeSetting setting = this.checkModeSetting;
            return this.StartCheckMode != setting.CheckModeType
                || this.StartCustomPropertySelected != setting.CheckCustomProperty
                || this.StartExternalPropertySelected != setting.CheckExternalProperty
                || this.StartZoneSelected != setting.CheckZoneCategory
                || this.StartCaltaNoBIMPropertySelected != setting.CheckCaltaNoBIMProperty;
        }
    }
}
