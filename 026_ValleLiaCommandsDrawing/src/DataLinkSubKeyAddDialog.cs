/*
 * A Windows Forms dialog where the user picks a property category and then a property key, with
 * one title for adding an item and another for editing one. The constructor copies the caller's
 * lists of category names, property names and property IDs already in use, and fills the category
 * box with every category that is not excluded. Choosing a category rebuilds the key box from the
 * custom settings, the zone settings or the application's property info. Each change to the key
 * recomputes whether OK is enabled. The setters select matching entries and drop the given value
 * from the in-use lists, so PropertyCategoryName must be set before PropertyKey, because the key
 * list exists only after a category is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 属性入力の属性一覧ダイアログ
	/// </summary>
	public class DataLinkSubKeyAddDialog : Form
	{
		#region データ定義
		/// <summary>
		/// Controls created by InitializeComponent; components is released in ReleaseComponents.
		/// </summary>
		private System.Windows.Forms.Label label5;
		private ValleLia.Forms.Controls.ValueBox comboBoxCategoryName;
		private ValleLia.Forms.Controls.ValueBox comboBoxPropertyKey;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.FlatButton flatButtonPropertyHistory;
		private System.ComponentModel.Container components;  // 必要なデザイナ変数です。

		/// <summary>
		/// Source of key entries for the "自定义" category; when null that category lists no entries
		/// but still accepts typed text.
		/// </summary>
		private CustomPropertySettings customSettings;
		/// <summary>
		/// Source of key entries for the "空间" category; when null only the application's own infos
		/// are listed.
		/// </summary>
		private ZoneSetting zoneSetting;
		/// <summary>使われているカテゴリー名称</summary>
		List<string> usedCategoryNames;
		/// <summary>使われているプロパティ名称</summary>
		List<string> usedPropertyNames;
		/// <summary>使われている属性ID</summary>
		List<string> usedPropertyIDs;
		/// <summary>追加ダイアログであるか</summary>
		private bool isAdd;

		/// <summary>
		/// コマンド。
		/// </summary>
		Command ownercmd;
		#endregion

		#region コンストラクタ/マネージによる後始末
		/// <summary>
		/// ベース プロパティ一覧ダイアログ インスタンスを初期化します。
		/// </summary>
		/// <param name="customPropertySettings">カスタムプロパティ</param>
		/// <param name="zoneSettings">空間設定情報</param>
		/// <param name="usedCategories">適用されているカテゴリ一覧</param>
		/// <param name="usedProfNames">適用されている属性名称一覧</param>
		/// <param name="usedPropertyIDs">適用されている属性ID一覧</param>
		/// <param name="isAddDialog">追加ダイアログであるか</param>
		/// <param name="ownerCmd">所属先コマンド</param>
		public DataLinkSubKeyAddDialog(CustomPropertySettings customPropertySettings, ZoneSetting zoneSettings, List<string> usedCategories, List<string> usedProfNames, List<string> usedPropertyIDs, bool isAddDialog, Command ownerCmd)
		{
			// If any step throws, the partly built form is disposed before the exception is
			// rethrown, so its designer components are released.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				this.customSettings = customPropertySettings;
				this.zoneSetting = zoneSettings;
				// The lists are copied, so the RemoveAt calls in the property setters never change
				// the caller's lists; a null argument makes AddRange throw and lands in the catch.
				this.usedCategoryNames = new List<string>();
				this.usedCategoryNames.AddRange(usedCategories);
				this.usedPropertyNames = new List<string>();
				this.usedPropertyNames.AddRange(usedProfNames);
				this.usedPropertyIDs = new List<string>();
				this.usedPropertyIDs.AddRange(usedPropertyIDs);

				System.Collections.Specialized.StringCollection exceptCategoryNames = PropertyExportPropertyInfo.GetExceptCategoryNames(Application.Info.AcademicOption, Application.Info.DordeNoAddin);
				foreach (string categoryName in Application.PropertyInfos.GetCategoryList())
				{
					if (!exceptCategoryNames.Contains(categoryName))
					{
						this.comboBoxCategoryName.Items.Add(categoryName);
					}
				}

				this.isAdd = isAddDialog;
				if (isAddDialog)
				{
					this.Text = "属性项目追加";
				}
				else
				{
					this.Text = "属性项目编辑";
				}
				this.ownercmd = ownerCmd;
			}
			catch
			{
				this.Dispose(true);

				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child components are released only on an explicit dispose, not from a finalizer.
			if (disposing)
			{
				this.ReleaseComponents();
			}
			base.Dispose(disposing);
		}

		private void ReleaseComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();  // 子コンポーネントを破棄します。
			}
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkSubKeyAddDialog));
			this.label5 = new System.Windows.Forms.Label();
			this.comboBoxCategoryName = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxPropertyKey = new ValleLia.Forms.Controls.ValueBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.flatButtonPropertyHistory = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			//
			// label5
			//
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			//
			// comboBoxCategoryName
			//
			resources.ApplyResources(this.comboBoxCategoryName, "comboBoxCategoryName");
			this.comboBoxCategoryName.Name = "comboBoxCategoryName";
			this.comboBoxCategoryName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxCategoryName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxCategoryName_SelectedIndexChanged);
			//
			// comboBoxPropertyKey
			//
			resources.ApplyResources(this.comboBoxPropertyKey, "comboBoxPropertyKey");
			this.comboBoxPropertyKey.Name = "comboBoxPropertyKey";
			this.comboBoxPropertyKey.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxPropertyKey.TextChanged += new System.EventHandler(this.ComboBoxPropertyKey_TextChanged);
			this.comboBoxPropertyKey.SelectedIndexChanged += new System.EventHandler(this.ComboBoxPropertyKey_SelectedIndexChanged);
			this.comboBoxPropertyKey.Validated += new System.EventHandler(this.ComboBoxPropertyKey_Validated);
			//
			// buttonCancel
			//
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// buttonOK
			//
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			//
			//flatButtonPropertyHistory
			//
			resources.ApplyResources(this.flatButtonPropertyHistory, "flatButtonPropertyHistory");
			this.flatButtonPropertyHistory.DropDownButton = true;
			this.flatButtonPropertyHistory.FlatStyle = false;
			this.flatButtonPropertyHistory.Name = "flatButtonPropertyHistory";
			this.flatButtonPropertyHistory.ShowText = false;
			this.flatButtonPropertyHistory.ButtonClick += new System.EventHandler(this.FlatButtonPropertyHistory_ButtonClick);
			//
			// DataLinkSubKeyAddDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.flatButtonPropertyHistory);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.comboBoxCategoryName);
			this.Controls.Add(this.comboBoxPropertyKey);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkSubKeyAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#region プロパティ
		/// <summary>
		/// 属性分類の取得/設定をおこないます。
		/// </summary>
		/// <value>属性分類</value>
		public string PropertyCategoryName
		{
			get { return comboBoxCategoryName.Text; }
			set
			{
				// Selects the first item whose text equals value, which fires
				// ComboBoxCategoryName_SelectedIndexChanged and refills the key box; with no match
				// the selection stays as it was.
				for (int i = 0; i < comboBoxCategoryName.Items.Count; i++)
				{
					if (comboBoxCategoryName.Items[i].ToString() == value)
					{
						comboBoxCategoryName.SelectedIndex = i;
						break;
					}
				}

				// Removes one occurrence of the item's own category, so editing an existing item
				// is not blocked by itself being counted as in use.
				int index = usedCategoryNames.IndexOf(value);

				if (index != -1)
				{
					usedCategoryNames.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// 属性名称の取得/設定をおこないます。
		/// </summary>
		/// <value>属性名称</value>
		public string PropertyKey
		{
			get { return comboBoxPropertyKey.Text; }
			set
			{
				// Matching trims both sides, so " Width " selects an item named "Width"; the
				// removal below uses the untrimmed value.
				string keyName = value.Trim();

				for (int i = 0; i < comboBoxPropertyKey.Items.Count; i++)
				{
					PropertyInfoItem propInfo = comboBoxPropertyKey.Items[i] as PropertyInfoItem;

					if (propInfo != null && propInfo.PropertyName.Trim() == keyName)
					{
						comboBoxPropertyKey.SelectedIndex = i;
						break;
					}
				}

				// Only the first exact match is removed, so a name listed twice still counts as
				// used.
				int index = usedPropertyNames.IndexOf(value);

				if (index != -1)
				{
					usedPropertyNames.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// 属性IDを取得/設定をおこないます。
		/// </summary>
		/// <value>属性ID</value>
		public string PropertyID
		{
			get
			{
				// With a selection, the ID stored in the selected item is returned; otherwise the
				// typed text is resolved below.
				if (this.comboBoxPropertyKey.SelectedIndex != -1)
				{
					return (this.comboBoxPropertyKey.Items[this.comboBoxPropertyKey.SelectedIndex] as PropertyInfoItem).PropertyID;
				}
				else
				{
					if (!string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
					{
						// Returns the Name of the first ID for this category and text that exists
						// in PropertyInfos.
						foreach (string id in Application.PropertyInfos.GetIDs(this.comboBoxCategoryName.Text, this.comboBoxPropertyKey.Text, true))
						{
							if (Application.PropertyInfos.Contains(id))
							{
								return Application.PropertyInfos[id].Name;
							}
						}
					}

					// Fallback built from the trimmed text: category "自定义" with text " abc " gives
					// "Custom.CustomProperty_abc", and any other unmatched category gives "Parts."
					// plus the text.
					if (this.comboBoxCategoryName.Text == "自定义")
					{
						return "Custom.CustomProperty_" + this.comboBoxPropertyKey.Text.Trim();
					}
					else if (this.comboBoxCategoryName.Text == "超级链接")
					{
						return "HyperLink." + this.comboBoxPropertyKey.Text.Trim();
					}
					return "Parts." + this.comboBoxPropertyKey.Text.Trim();
				}
			}
			set
			{
				// The setter only takes the ID out of the in-use list; it does not change the
				// selection.
				int index = this.usedPropertyIDs.IndexOf(value);

				if (index != -1)
				{
					this.usedPropertyIDs.RemoveAt(index);
				}
			}
		}
		#endregion
		#region メッセージ ハンドラ
		/// <summary>
		/// Called when the history list closes; the text is parsed into a category and a key name,
		/// and nothing happens if parsing fails or the category is not in the box.
		/// </summary>
		public void DropDownHistoryClosed(string text, List<bool> checkes)
		{
			string objProperty = null;
			string filePath = null;
			if (!string.IsNullOrEmpty(text) && DataLinkDefineExcelDialog.TryParsePropertyItemFromPinList(text, ref objProperty, ref filePath))
			{
				int index = this.comboBoxCategoryName.IndexOfValue(objProperty);
				if (index >= 0)
				{
					// Selecting the category first refills the key box, so the search below runs
					// over that category's entries.
					this.comboBoxCategoryName.SelectedIndex = index;
					bool found = false;
					for (int i = 0; i < this.comboBoxPropertyKey.Items.Count; i++)
					{
						PropertyInfoItem pinfo = this.comboBoxPropertyKey.Items[i] as PropertyInfoItem;
						if (pinfo != null && pinfo.PropertyName.Trim() == filePath.Trim())
						{
							this.comboBoxPropertyKey.SelectedIndex = i;
							found = true;
							break;
						}
					}
					// When no entry matches, the name is typed in, but only for the two categories
					// whose key box accepts free text.
					if (!found && (objProperty == "自定义" || objProperty == "构件信息"))
					{
						this.comboBoxPropertyKey.Text = filePath;
					}
				}
			}
		}

		/// <summary>
		/// 名称が変更されたときの処理をおこないます。
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベント引数</param>
		private void ComboBoxCategoryName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing both items and text drops the previous category's key so it cannot be
			// carried over.
			this.comboBoxPropertyKey.Items.Clear();
			this.comboBoxPropertyKey.Text = "";

			string categoryName = this.comboBoxCategoryName.Text;

			if (!string.IsNullOrEmpty(categoryName))
			{
				// List-only by default; the custom and "构件信息" branches switch to DropDown after
				// filling so text can be typed.
				this.comboBoxPropertyKey.Style = ValueBoxStyle.DropDownList;

				if (categoryName == "自定义")
				{
					if (this.customSettings != null)
					{
						foreach (CustomPropertySetting p in this.customSettings)
						{
							PropertyInfoItem propItem = new PropertyInfoItem();
							propItem.PropertyCategoryName = categoryName;
							propItem.PropertyName = p.PropertyName;
							propItem.PropertyID = "Custom.CustomProperty_" + p.PropertyName;
							this.comboBoxPropertyKey.Items.Add(propItem);
						}
					}

					this.comboBoxPropertyKey.Style = ValueBoxStyle.DropDown;
				}
				else if (categoryName == "空间")
				{
					if (this.zoneSetting != null)
					{
						// Room categories are listed under the one name "房间", board-territory
						// categories are skipped, and every ID is built from the raw category
						// name.
						foreach (string dcn in this.zoneSetting.GetCategoryUsingNames())
						{
							PropertyInfoItem propItem = new PropertyInfoItem();
							propItem.PropertyCategoryName = categoryName;

							if (ZoneCategory.IsRoomCategoryName(dcn))
							{
								propItem.PropertyName = "房间";
							}
							else if (ZoneCategory.IsBoardTerritoryCategoryName(dcn))
							{
								continue;
							}
							else
							{
								propItem.PropertyName = dcn;
							}

							propItem.PropertyID = "Zone.DependZoneProperty_" + dcn;
							this.comboBoxPropertyKey.Items.Add(propItem);
						}
					}

					PropertyInfo[] infos = Application.PropertyInfos.GetInfos(categoryName, true);
					for (int i = 0; i < infos.Length; i++)
					{
						PropertyInfo pinfo = infos[i];
						// Zone-derived IDs are skipped here so entries already added from the zone
						// settings are not listed twice.
						if (!pinfo.ID.StartsWith("Zone.DependZoneProperty_") && !pinfo.ID.StartsWith("Zone.ZoneProperty_"))
						{
							PropertyInfoItem propItem = new PropertyInfoItem();
							propItem.PropertyCategoryName = categoryName;
							propItem.PropertyName = pinfo.Name;
							propItem.PropertyID = pinfo.ID;
							this.comboBoxPropertyKey.Items.Add(propItem);
						}
					}
					this.comboBoxPropertyKey.Style = ValueBoxStyle.DropDownList;
				}
				else
				{
					// Keyed by the owner command's common key and shared across all names, so one
					// key is listed once for the whole category.
					Dictionary<string, PropertyInfoItem> registedPropInfoItem = new Dictionary<string, PropertyInfoItem>();
					foreach (string name in Application.PropertyInfos.GetNameList(categoryName, true))
					{
						if (!string.IsNullOrEmpty(name))
						{
							System.Collections.Specialized.StringCollection idList = Application.PropertyInfos.GetIDs(categoryName, name, true);
							int count = 1;
							foreach (string id in idList)
							{
								if (!Application.PropertyInfos.Contains(id))
								{
									continue;
								}

								string propertyID = this.ownercmd.GetDataLinkPropertyIDCommonKey(id);

								if (registedPropInfoItem.ContainsKey(propertyID))
								{
									// break, not continue: the first ID whose common key is
									// already registered ends the loop for this name.
									break;
								}

								PropertyInfoItem propItem = new PropertyInfoItem();
								propItem.PropertyCategoryName = categoryName;
								propItem.PropertyID = propertyID;
								// Names with several IDs get numbered: IDs a and b with distinct
								// keys under "W" become "W" and "W(2)"; count grows only when an
								// item is added.
								if (count == 1)
								{
									propItem.PropertyName = name;
								}
								else
								{
									propItem.PropertyName = name + "(" + count + ")";
								}

								this.comboBoxPropertyKey.Items.Add(propItem);
								registedPropInfoItem[propItem.PropertyID] = propItem;
								count++;
							}
						}
					}

					if (categoryName == "构件信息")
					{
						this.comboBoxPropertyKey.Style = ValueBoxStyle.DropDown;
					}
					else
					{
						this.comboBoxPropertyKey.Style = ValueBoxStyle.DropDownList;
					}
				}

				// OK starts disabled while the key text is empty.
				if (string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
				{
					this.buttonOK.Enabled = false;
				}
				else
				{
					this.buttonOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// 摘要が変更されたときの処理をおこないます。
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベント引数</param>
		private void ComboBoxPropertyKey_SelectedIndexChanged(object sender, EventArgs e)
		{
			// For list-only categories OK needs a selected entry; for "构件信息" and "自定义" any
			// non-empty text is enough.
			if (comboBoxCategoryName.Text != "构件信息" && comboBoxCategoryName.Text != "自定义")
			{
				if (comboBoxPropertyKey.SelectedIndex == -1)
				{
					buttonOK.Enabled = false;
				}
				else
				{
					buttonOK.Enabled = true;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
				{
					buttonOK.Enabled = false;
				}
				else
				{
					buttonOK.Enabled = true;
				}
			}

			if (this.buttonOK.Enabled)
			{
				if (comboBoxPropertyKey.SelectedIndex != -1)
				{
					PropertyInfoItem propInfo = comboBoxPropertyKey.Items[comboBoxPropertyKey.SelectedIndex] as PropertyInfoItem;

					// A selected entry whose ID is already in use keeps OK disabled.
					if (usedPropertyIDs.Contains(propInfo.PropertyID))
					{
						buttonOK.Enabled = false;
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(comboBoxCategoryName.Text) && !string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
					{
						// For typed text the two lists are checked independently, so OK is
						// disabled whenever the category and the name each appear anywhere in
						// their lists.
						if (this.usedCategoryNames.Contains(this.comboBoxCategoryName.Text.Trim()) && this.usedPropertyNames.Contains(this.comboBoxPropertyKey.Text.Trim()))
						{
							this.buttonOK.Enabled = false;
						}
					}
					else
					{
						buttonOK.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Same rules as the SelectedIndexChanged handler, applied when focus leaves the key box
		/// and on every text change.
		/// </summary>
		private void ComboBoxPropertyKey_Validated(object sender, EventArgs e)
		{
			if (comboBoxCategoryName.Text != "构件信息" && comboBoxCategoryName.Text != "自定义")
			{
				if (comboBoxPropertyKey.SelectedIndex == -1)
				{
					buttonOK.Enabled = false;
				}
				else
				{
					buttonOK.Enabled = true;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(comboBoxPropertyKey.Text))
				{
					buttonOK.Enabled = false;
				}
				else
				{
					buttonOK.Enabled = true;
				}
			}

			if (this.buttonOK.Enabled)
			{
				if (comboBoxPropertyKey.SelectedIndex != -1)
				{
					PropertyInfoItem propInfo = comboBoxPropertyKey.Items[comboBoxPropertyKey.SelectedIndex] as PropertyInfoItem;

					if (usedPropertyIDs.Contains(propInfo.PropertyID))
					{
						buttonOK.Enabled = false;
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(comboBoxCategoryName.Text) && !string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
					{
						if (this.usedCategoryNames.Contains(this.comboBoxCategoryName.Text.Trim()) && this.usedPropertyNames.Contains(this.comboBoxPropertyKey.Text.Trim()))
						{
							this.buttonOK.Enabled = false;
						}
					}
					else
					{
						buttonOK.Enabled = false;
					}
				}
			}
		}

		private void FlatButtonPropertyHistory_ButtonClick(object sender, EventArgs e)
		{
			// The history list starts with one fixed entry; the string passed to the pin list
			// names where its history is kept.
			StringCollection historys = new StringCollection();
			historys.Add("[属性以外的项目]-[台数]");
			DropDownFormPinList historyFormList = new DropDownFormPinList("Cmd.DataLink.PropertyIDs.History", historys);
			historyFormList.SetBounds(this.flatButtonPropertyHistory);
			// The result comes back through DropDownHistoryClosed when the list closes.
			historyFormList.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(this.DropDownHistoryClosed);
			historyFormList.Show(this);
		}
		#endregion

		#region イベント ハンドラ
		/// <summary>
		/// TextChanged event handler.
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベント引数</param>
		private void ComboBoxPropertyKey_TextChanged(object sender, EventArgs e)
		{
			// Re-runs the OK rules on every keystroke so typed names are checked at once.
			this.ComboBoxPropertyKey_Validated(null, null);
		}
		#endregion

		/// <summary>
		/// Entry in the key box; ToString returns PropertyName so the box displays the name while
		/// the ID is carried alongside it.
		/// </summary>
		private class PropertyInfoItem
		{
			public string PropertyName;

			public string PropertyID;

			public string PropertyCategoryName;

			public override string ToString()
			{
				return this.PropertyName;
			}
		}
	}
}
