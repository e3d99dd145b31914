/*
 * Lets the user check properties of one custom-property category and name a destination category.
 * The caller builds the dialog with the current category, every category name and the settings,
 * and reads CategoryName and SelectedProperties after OK. The dialog itself changes no settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CustomPropertySetting = ValleLia.Tools.CustomPropertySetting;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Moves custom properties to another category (OptionCustomPropertyPanel): the properties of
	/// the current category are listed to be checked, and the destination is one of the category
	/// names or a new name. CategoryName is the destination, SelectedProperties the checked
	/// property names.
	/// </summary>
	public class OptionCustomPropertyChangeCategoryDialog : Form
	{
		private ComboBox comboBoxCategory;
		private CheckedListBox checkedListBoxProperties;

		public OptionCustomPropertyChangeCategoryDialog(string categoryName, List<string> categoryNames, CustomPropertySettings settings)
		{
			Label labelProperties = new Label();
			labelProperties.Text = "移動する項目";
			labelProperties.AutoSize = true;
			labelProperties.Location = new Point(12, 12);
			this.checkedListBoxProperties = new CheckedListBox();
			this.checkedListBoxProperties.CheckOnClick = true;
			this.checkedListBoxProperties.Location = new Point(12, 30);
			this.checkedListBoxProperties.Size = new Size(268, 180);
			this.checkedListBoxProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			if (settings != null) {
				// Only the current category's settings are listed, and each is shown by its
				// PropertyName.
				foreach (CustomPropertySetting setting in settings.GetCustomPropertySettings(categoryName)) {
					this.checkedListBoxProperties.Items.Add(setting.PropertyName);
				}
			}

			Label labelCategory = new Label();
			labelCategory.Text = "移動先の分類";
			labelCategory.AutoSize = true;
			labelCategory.Location = new Point(12, 220);
			labelCategory.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.comboBoxCategory = new ComboBox();
			this.comboBoxCategory.Location = new Point(12, 238);
			this.comboBoxCategory.Width = 268;
			this.comboBoxCategory.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			if (categoryNames != null) {
				foreach (string name in categoryNames) {
					this.comboBoxCategory.Items.Add(name);
				}
			}
			// The box is editable and starts on the current category, so the user can either
			// choose another name or type a new one.
			this.comboBoxCategory.Text = categoryName;

			Button okButton = new Button();
			okButton.Text = "OK";
			// OK closes the dialog without any check, so the caller must handle an unchanged,
			// empty or untrimmed category name and an empty selection.
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(124, 272);
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Button cancelButton = new Button();
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(205, 272);
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			this.Text = "分類の変更";
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(292, 305);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Controls.AddRange(new Control[] { labelProperties, this.checkedListBoxProperties, labelCategory, this.comboBoxCategory, okButton, cancelButton });
		}

		/// <summary>The destination category name.</summary>
		public string CategoryName
		{
			// The text is returned as typed, without trimming.
			get { return this.comboBoxCategory.Text; }
		}

		/// <summary>The names of the checked properties.</summary>
		public List<string> SelectedProperties
		{
			get
			{
				List<string> names = new List<string>();
				// The names come back in list order, and the list is empty when nothing is
				// checked.
				foreach (object item in this.checkedListBoxProperties.CheckedItems) {
					names.Add(item.ToString());
				}
				return names;
			}
		}
	}
}
