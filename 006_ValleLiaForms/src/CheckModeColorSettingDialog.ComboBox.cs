using System.Collections;

namespace ValleLia.Forms
{
    public partial class CheckModeColorSettingDialog
    {
        /// <summary>
        /// Fills the category combo box with the property settings (custom or external property
        /// mode) or the S+BIM property settings.
        /// </summary>
        private void SetComboBox()
        {
            this.comboBoxWithHeadlineCategory.Items.Clear();
            IEnumerable items = null;
            if (this.IsCustomPropertyMode || this.IsExternalPropertyMode)
            {
                items = this.CustomPropertySettings;
            }
            else if (this.IsCaltaNoBIMMode)
            {
                items = this.CaltaNoBIMColorSettings;
            }
            if (items != null)
            {
                foreach (object item in items)
                {
                    this.comboBoxWithHeadlineCategory.Items.Add(item);
                }
            }
        }
    }
}
