/*
 * Dialog for picking one exported property: a category, a property name within it, and whether to
 * output the property value or a sum. Choosing a category refills the property list from the
 * application's property catalogue, custom settings or zone categories. Each change of category,
 * property text or radio button re-evaluates whether OK is enabled. Callers set
 * CustomPropertySettings and ZoneCategories before choosing a category, because the handler reads
 * them at that moment.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
	/// <summary>
	/// Summary description for PropertyExportPropertyAddDialog.
	/// </summary>
	public class PropertyExportPropertyAddDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelCategoryName;
		private System.Windows.Forms.ComboBox comboBoxCategoryName;
		private System.Windows.Forms.Label labelPropertyName;
		private System.Windows.Forms.ComboBox comboBoxPropertyName;
		private System.Windows.Forms.RadioButton radioButtonValue;
		private System.Windows.Forms.RadioButton radioButtonSum;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// When false, IsEnabledButtonOK returns true whatever the fields hold.
        /// </summary>
        private bool	editOneRow;
        /// <summary>
        /// Supplies names for the "自定义" category and may stay null, in which case that category
        /// lists no names.
        /// </summary>
        public CustomPropertySettings CustomPropertySettings = null;
        /// <summary>
        /// Supplies names for the "空间" category. When null, only catalogue properties are listed
        /// for it.
        /// </summary>
        public StringCollection ZoneCategories = null;

		public PropertyExportPropertyAddDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            // Leaves out the category names that the current application options exclude, then
            // appends one extra category for items that are not properties.
            StringCollection exceptCategories = PropertyExportPropertyInfo.GetExceptCategoryNames(Application.Info.AcademicOption, Application.Info.DordeNoAddin);
            foreach (string categoryName in Application.PropertyInfos.GetCategoryList())
            {
                if (!exceptCategories.Contains(categoryName))
                    comboBoxCategoryName.Items.Add(categoryName);
            }
            comboBoxCategoryName.Items.Add("属性以外的项目");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		private void DisposeSub()
		{
			if( components != null )
				components.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit dispose. The finally block still runs
			// base disposal if DisposeSub throws.
			if (disposing)
			{
				try
				{
					DisposeSub();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportPropertyAddDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelCategoryName = new System.Windows.Forms.Label();
            this.comboBoxCategoryName = new System.Windows.Forms.ComboBox();
            this.labelPropertyName = new System.Windows.Forms.Label();
            this.comboBoxPropertyName = new System.Windows.Forms.ComboBox();
            this.radioButtonValue = new System.Windows.Forms.RadioButton();
            this.radioButtonSum = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelCategoryName
            // 
            resources.ApplyResources(this.labelCategoryName, "labelCategoryName");
            this.labelCategoryName.Name = "labelCategoryName";
            // 
            // comboBoxCategoryName
            // 
            resources.ApplyResources(this.comboBoxCategoryName, "comboBoxCategoryName");
            this.comboBoxCategoryName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCategoryName.FormattingEnabled = true;
            this.comboBoxCategoryName.Name = "comboBoxCategoryName";
            this.comboBoxCategoryName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxCategoryName_SelectedIndexChanged);
            // 
            // labelPropertyName
            // 
            resources.ApplyResources(this.labelPropertyName, "labelPropertyName");
            this.labelPropertyName.Name = "labelPropertyName";
            // 
            // comboBoxPropertyName
            // 
            resources.ApplyResources(this.comboBoxPropertyName, "comboBoxPropertyName");
            this.comboBoxPropertyName.FormattingEnabled = true;
            this.comboBoxPropertyName.Name = "comboBoxPropertyName";
            this.comboBoxPropertyName.TextChanged += new System.EventHandler(this.ComboBoxPropertyName_TextChanged);
            // 
            // radioButtonValue
            // 
            resources.ApplyResources(this.radioButtonValue, "radioButtonValue");
            this.radioButtonValue.Name = "radioButtonValue";
            this.radioButtonValue.UseVisualStyleBackColor = true;
            this.radioButtonValue.CheckedChanged += new System.EventHandler(this.RadioButtonExportValue_CheckedChanged);
            // 
            // radioButtonSum
            // 
            resources.ApplyResources(this.radioButtonSum, "radioButtonSum");
            this.radioButtonSum.Name = "radioButtonSum";
            this.radioButtonSum.UseVisualStyleBackColor = true;
            this.radioButtonSum.CheckedChanged += new System.EventHandler(this.RadioButtonExportValue_CheckedChanged);
            // 
            // PropertyExportPropertyAddDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.radioButtonSum);
            this.Controls.Add(this.radioButtonValue);
            this.Controls.Add(this.labelPropertyName);
            this.Controls.Add(this.comboBoxPropertyName);
            this.Controls.Add(this.labelCategoryName);
            this.Controls.Add(this.comboBoxCategoryName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyExportPropertyAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		// カテゴリ名
		public string CategoryName
		{
			get  {  return comboBoxCategoryName.Text;  }
			set
			{
                // Selects the first item whose text equals the value, and leaves the selection
                // unchanged when none matches. Selecting a new index raises SelectedIndexChanged,
                // which clears the property name, so set CategoryName before PropertyName.
                for (int index = 0; index < comboBoxCategoryName.Items.Count; index++)
                {
					if (comboBoxCategoryName.Items[index].ToString() == value)
					{
                        comboBoxCategoryName.SelectedIndex = index;
						break;
					}
				}
			}
		}
		// プロパティ名
		public string PropertyName
		{
			get  {  return comboBoxPropertyName.Text;  }
			set  {  comboBoxPropertyName.Text = value;  }
		}
		// エクスポートする値
		public string ExportValue
		{
			// Returns an empty string when neither radio is checked, which keeps OK disabled in
			// one-row edit mode.
			get
			{
				if (radioButtonSum.Checked)
					return "合计值";
				else if (radioButtonValue.Checked)
					return "属性值";
                else 
                    return "";
			}
			// Any string other than the two known labels leaves both radios as they were.
			set
			{
				if (value == "合计值")
					radioButtonSum.Checked = true;
				else if (value == "属性值")
					radioButtonValue.Checked = true;
			}
		}
		// 合計値を出力するかどうか
		public bool IsSum
		{
			get
			{
				return radioButtonSum.Checked;
			}
		}

		/// <summary>
		/// ダイアログを開くときの動作を設定する
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Restores the last category saved by UpdateParameters, defaulting to an empty string.
			// That default matches no item, so nothing is selected.
			CategoryName = Application.Parameters.GetString("CmdPanel.Drawing.PropertyExportPropertyAddDialog.CategoryName", "");
		}

		/// <summary>
		/// ダイアログを閉じるときの動作を設定する
		/// </summary>
		public virtual void UpdateParameters()
		{
			Application.Parameters.set_String("CmdPanel.Drawing.PropertyExportPropertyAddDialog.CategoryName", CategoryName);
		}

        /// <summary>
        /// OK ボタンを有効にするかどうか
        /// </summary>
        /// <returns></returns>
        private bool IsEnabledButtonOK()
        {
            // For example, with editOneRow true, a chosen category and property, but no radio
            // checked, ExportValue is empty and this returns false.
            if (editOneRow &&
                (String.IsNullOrEmpty(CategoryName) ||
                    String.IsNullOrEmpty(PropertyName) ||
                    String.IsNullOrEmpty(ExportValue)))
                return false;
            else
                return true;
        }

        /// <summary>
        /// ダイアログを開くときの設定をする
        /// </summary>
        public void SetEditOneRow(bool value)
        {
            // The category and property controls are enabled only in one-row mode, and OK is
            // re-evaluated because the rule depends on this flag.
            editOneRow = value;
            comboBoxCategoryName.Enabled = value;
            comboBoxPropertyName.Enabled = value;
            labelCategoryName.Enabled = value;
            labelPropertyName.Enabled = value;
            buttonOK.Enabled = IsEnabledButtonOK();
        }

		/// <summary>
		/// Handle the CategoryName combo box selection change event.
		/// </summary>
		public void ComboBoxCategoryName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 属性名を削除し、新規選択カテゴリの属性名を設定する
			comboBoxPropertyName.Items.Clear();
			// Clears the previous category's text so that a name from another category cannot
			// remain.
			comboBoxPropertyName.Text = "";
            switch (CategoryName)
            {
                // This category offers only the count item; ComboBoxPropertyName_TextChanged then
                // forces Sum for it.
                case "属性以外的项目":
                    comboBoxPropertyName.Items.Add("个数");
                    break;
                case "自定义":
                    CustomPropertySettings customPropertySettings = CustomPropertySettings as CustomPropertySettings;
                    if (customPropertySettings != null)
                    {
                        foreach (CustomPropertySetting info in customPropertySettings)
                            comboBoxPropertyName.Items.Add(info.PropertyName);
                    }
                    break;
                // Zone categories come first. Each room category is shown under the single label
                // "房间" instead of its own name.
                case "空间":
                    if (ZoneCategories != null)
                    {
                        foreach (string zoneCategory in ZoneCategories)
                        {
                            if (ZoneCategory.IsRoomCategoryName(zoneCategory))
                                comboBoxPropertyName.Items.Add("房间");
                            else
                                comboBoxPropertyName.Items.Add(zoneCategory);
                        }
                    }
                    PropertyInfo[] infos = Application.PropertyInfos.GetInfos(CategoryName, true);
                    for (int index = 0; index < infos.Length; index++)
                    {
                        PropertyInfo info = infos[index];
                        // Catalogue properties whose ID starts with "Zone.ZoneProperty_" are
                        // skipped; the zone category names above are listed in their place.
                        if (!info.ID.StartsWith("Zone.ZoneProperty_"))
                            comboBoxPropertyName.Items.Add(info.Name);
                    }
                    break;
                default:
                    foreach (string name in Application.PropertyInfos.GetNameList(CategoryName, true))
                        comboBoxPropertyName.Items.Add(name);
                    break;
            }
			// ボタンの有効状態を設定
			buttonOK.Enabled = IsEnabledButtonOK();

            // Re-enables both radios, which an earlier count selection may have disabled.
            radioButtonSum.Enabled = true;
            radioButtonValue.Enabled = true;
		}
		/// <summary>
		/// Handle the PropertyName combo box text change event.
		/// </summary>
		public void ComboBoxPropertyName_TextChanged(object sender, EventArgs e)
		{
			// Sum is the only meaningful output for a count, so it is checked and both radios are
			// locked. Any other text unlocks them.
			if (CategoryName == "属性以外的项目" && PropertyName == "个数")
            {
				radioButtonSum.Checked = true;
                radioButtonSum.Enabled = false;
                radioButtonValue.Enabled = false;
            }
            else
            {
                radioButtonSum.Enabled = true;
                radioButtonValue.Enabled = true;
            }
            buttonOK.Enabled = IsEnabledButtonOK();
        }
        /// <summary>
        /// Handle the "value" or "sum" radio button event.
        /// </summary>
        public void RadioButtonExportValue_CheckedChanged(object sender, EventArgs e)
        {
            // Both radios share this handler, which re-checks whether OK should be enabled.
            buttonOK.Enabled = IsEnabledButtonOK();
        }
    }
}
