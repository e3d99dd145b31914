/*
 * Dialog for choosing one property item, first a category and then a property inside it, returning
 * the choice through PropertyCategoryName, PropertyKey and PropertyID. Setting CategoryDict fills
 * the category list, and each category change rebuilds the property list from that dictionary and
 * the application's property infos; the OK button is re-evaluated on every selection and text
 * change. For the categories listed by GetManualableCategoryDict, names can also be typed freely
 * and are kept in per-category histories with pinned entries. These histories are read from
 * application parameters in OnLoad and written back only when the dialog closes with OK. A second
 * pin list of "[category]-[property]" strings lets an earlier choice be reapplied in one step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// 部材情報・プロパティの選択ダイアログ
	/// </summary>
	public class DataLinkDefineExcelPropertySelectDialog : System.Windows.Forms.Form
	{
		public Command Command = null;
		/// <summary>
		/// Chooses the window title in OnLoad and is copied into the resume data.
		/// </summary>
		public bool IsAdd;

		private System.Windows.Forms.Label label5;
		private ValleLia.Forms.Controls.ValueBox comboBoxCategoryName;
		private ValleLia.Forms.Controls.ValueBox comboBoxPropertyKey;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.FlatButton flatButtonPropertyHistory;
		private ValleLia.Forms.Controls.FlatButton flatButtonSpuit;
		private System.ComponentModel.Container components = null;

		// カテゴリー名とプロパティ名の辞書
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> categoryDict = null;

		// 使用済みプロパティIDの集合
		private ValleLia.Tools.StringCollection usedPropertyIDs = null;
		/// <summary>
		/// One list per manual-entry category, holding (name, pinned) pairs; AcquireHistory and
		/// SortHistory keep every pinned entry ahead of every unpinned one.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Tuple<string, bool>>> historyDict = null;
		private ValleLia.Tools.LoadedExternalPropertyNames loadedExternalPropertyNames;
		private ValleLia.Tools.CustomPropertySettings customPropertySettings;

		public DataLinkDefineExcelPropertySelectDialog(ValleLia.Tools.LoadedExternalPropertyNames loadedExternalPropertyNames, ValleLia.Tools.CustomPropertySettings customPropertySettings)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			//UiZoom対応(ダイアログの伸縮は無し)
			Application.DpiHelper.SetupDefaultFont(this);
			// InitializeComponent sets the border to None, so the form is made resizable again
			// here, and the minimum size taken from the current size keeps it from being shrunk
			// below its laid-out size.
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;

			// Every manual-entry category gets an empty list up front, so later lookups such as
			// historyDict[category] in AcquireParameters and AcquirePreviousPinListHistory find a
			// list for each key.
			this.historyDict = new Dictionary<string, List<Tuple<string, bool>>>();
			foreach (string category in GetManualableCategoryDict().Keys)
			{
				this.historyDict[category] = new List<Tuple<string, bool>>();
			}

			// These two objects are read by the CategoryDict setter, so they must be in place
			// before a caller assigns CategoryDict.
			this.loadedExternalPropertyNames = loadedExternalPropertyNames;
			this.customPropertySettings = customPropertySettings;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkDefineExcelPropertySelectDialog));
			this.label5 = new System.Windows.Forms.Label();
			this.comboBoxCategoryName = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxPropertyKey = new ValleLia.Forms.Controls.ValueBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.flatButtonPropertyHistory = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonSpuit = new ValleLia.Forms.Controls.FlatButton();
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
			this.comboBoxCategoryName.Style = ValueBoxStyle.ComboboxList;
			this.comboBoxCategoryName.SelectedIndexChanged += new System.EventHandler(this.ComboBoxCategoryName_SelectedIndexChanged);
			// 
			// comboBoxPropertyKey
			// 
			resources.ApplyResources(this.comboBoxPropertyKey, "comboBoxPropertyKey");
			this.comboBoxPropertyKey.Name = "comboBoxPropertyKey";
			this.comboBoxPropertyKey.Style = ValueBoxStyle.ComboboxText;
			this.comboBoxPropertyKey.TextChanged += new System.EventHandler(this.ComboBoxPropertyKey_TextChanged);
			this.comboBoxPropertyKey.DropDown += new System.EventHandler(this.ComboBoxPropertyKey_DropDown);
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
			// flatButtonPropertyHistory
			// 
			resources.ApplyResources(this.flatButtonPropertyHistory, "flatButtonPropertyHistory");
			this.flatButtonPropertyHistory.DropDownButton = true;
			this.flatButtonPropertyHistory.FlatStyle = false;
			this.flatButtonPropertyHistory.Name = "flatButtonPropertyHistory";
			this.flatButtonPropertyHistory.ShowText = false;
			this.flatButtonPropertyHistory.ButtonClick += new System.EventHandler(this.FlatButtonPropertyHistory_ButtonClick);
			// 
			// flatButtonSpuit
			// 
			this.flatButtonSpuit.ButtonImageKey = "Dropper";
			this.flatButtonSpuit.FlatStyle = false;
			resources.ApplyResources(this.flatButtonSpuit, "flatButtonSpuit");
			this.flatButtonSpuit.Name = "flatButtonSpuit";
			this.flatButtonSpuit.ShowImage = true;
			this.flatButtonSpuit.ShowText = false;
			this.flatButtonSpuit.ButtonClick += new System.EventHandler(this.FlatButtonSpuit_ButtonClick);
			// 
			// DataLinkDefineExcelPropertySelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.flatButtonSpuit);
			this.Controls.Add(this.flatButtonPropertyHistory);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.comboBoxCategoryName);
			this.Controls.Add(this.comboBoxPropertyKey);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataLinkDefineExcelPropertySelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// 使用している属性の ID
		/// </summary>
		public ValleLia.Tools.StringCollection UsedPropertyIDs
		{
			get
			{
				// Created on first access, so callers can add IDs before the dialog is shown; any
				// ID in this set makes UpdateButtonOKEnabled turn OK off.
				if (usedPropertyIDs == null)
				{
					usedPropertyIDs = new ValleLia.Tools.StringCollection();
				}
				return usedPropertyIDs;
			}
		}

		/// <summary>
		/// カテゴリー名とプロパティ名の辞書
		/// </summary> 
		public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> CategoryDict
		{
			get
			{
				return categoryDict;
			}
			set
			{
				// The dictionary maps each category name to a map from property ID to display
				// name, and only categories present here are shown.
				this.categoryDict = value;
				comboBoxCategoryName.Items.Clear();
				// The order of the list follows GetCategoryList, with the two non-property
				// categories appended at the end when they are not already in it.
				System.Collections.Specialized.StringCollection names = ValleLia.Application.PropertyInfos.GetCategoryList(this.loadedExternalPropertyNames, this.customPropertySettings);
				if (!names.Contains("プロパティ以外の項目"))
				{
					names.Add("プロパティ以外の項目");
				}
				if (!names.Contains("プロパティ以外の項目(イメージ)"))
				{
					names.Add("プロパティ以外の項目(イメージ)");
				}
				foreach (string name in names)
				{
					if (this.categoryDict.ContainsKey(name))
					{
						comboBoxCategoryName.Items.Add(name);
					}
				}
				// Selecting index 0 raises SelectedIndexChanged, which fills the property list for
				// the first category; with no matching categories both lists stay empty.
				if (this.comboBoxCategoryName.Items.Count > 0)
				{
					this.comboBoxCategoryName.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// プロパティのカテゴリー名
		/// </summary>
		public string PropertyCategoryName
		{
			get
			{
				return this.comboBoxCategoryName.Text;
			}
			set
			{
				// Clearing first means a value that matches no item leaves no category selected;
				// when it does match, the selection change rebuilds the property list.
				this.comboBoxCategoryName.SelectedIndex = -1;
				int i;
				for (i = 0; i < comboBoxCategoryName.Items.Count; i++)
				{
					if (this.comboBoxCategoryName.Items[i].ToString() == value)
					{
						this.comboBoxCategoryName.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// プロパティの文字列
		/// </summary>
		public string PropertyKey
		{
			get
			{
				return this.comboBoxPropertyKey.Text;
			}
			set
			{
				// Items are matched by trimmed name, so " Width" selects "Width"; the text is then
				// set to the untrimmed value whether or not an item matched, which keeps typed
				// names for manual-entry categories.
				this.comboBoxPropertyKey.SelectedIndex = -1;
				string cmpStr = value.Trim();
				for (int i = 0; i < comboBoxPropertyKey.Items.Count; i++)
				{
					PropertyInfoItem item = comboBoxPropertyKey.Items[i] as PropertyInfoItem;
					if (item != null && item.PropertyName.Trim() == cmpStr)
					{
						this.comboBoxPropertyKey.SelectedIndex = i;
						break;
					}
				}
				this.comboBoxPropertyKey.Text = value;
			}
		}

		/// <summary>
		/// 選択したプロパティのID
		/// </summary>
		public string PropertyID
		{
			get
			{
				// Passes regist as true, so an ID found among registered infos is read through the
				// PropertyInfos indexer rather than FindInfo.
				return this.GetPropertyID(null, true);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Loads the manual-entry histories under the same prefix that OnFormClosed uses to
			// save them.
			AcquireParameters("Cmd.DataLink.SelectPropertyIDs.");
			if (IsAdd)
			{
				this.Text = "追加するプロパティ項目";
			}
			else
			{
				this.Text = "編集するプロパティ項目";
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Closing with Cancel, or with Abort from the dropper button, skips this, so neither
			// the typed-name history nor the pin list changes.
			if (this.DialogResult == DialogResult.OK)
			{
				UpdateParameters("Cmd.DataLink.SelectPropertyIDs.");
				// ダイアログ閉じる際に実行されるのでOk押さないと更新されない
				this.AddPropertyToPinList();
			}
		}

		protected override void WndProc(ref Message m)
		{
			// For message 0x0084 the base result is read after default handling, and any of the
			// values 12 to 17 is replaced by 18; every other message goes straight to the base
			// form.
			if (m.Msg == 0x0084)
			{
				base.WndProc(ref m);
				if (m.Result == (IntPtr)12 ||
					m.Result == (IntPtr)13 ||
					m.Result == (IntPtr)14 ||
					m.Result == (IntPtr)15 ||
					m.Result == (IntPtr)16 ||
					m.Result == (IntPtr)17)
				{
					m.Result = (IntPtr)18;
				}
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		#region "Inner Class"

		/// <summary>
		/// 属性項目名情報クラス
		/// </summary>
		private class PropertyInfoItem
		{
			/// <summary>
			/// The display name; ToString returns it, so this is the text the combo box shows for
			/// the item.
			/// </summary>
			public string PropertyName;
			public string PropertyID;
			public string PropertyCategoryName;

			public override string ToString()
			{
				return this.PropertyName;
			}
		}

		/// <summary>
		/// Pairs a category with the parameter key suffix for its history and the prefix used to
		/// build an ID from a typed name.
		/// </summary>
		private class ManualableCategoryInfo
		{
			public string HistoryKey;
			public string PropertyPrefix;
			public ManualableCategoryInfo(string historyKey, string propertyPrefix)
			{
				this.HistoryKey = historyKey;
				this.PropertyPrefix = propertyPrefix;
			}
		}

		#endregion

		#region "Public Methods"

		/// <summary>
		/// 履歴ドロップダウンで選択された項目を反映する
		/// </summary>
		public void DropDownHistoryClosed(string text, List<bool> checkes)
		{
			// The text is a pin-list entry in the "[category]-[property]" form written by
			// AddPropertyToPinList, and it is split into a category name and a property part.
			if (string.IsNullOrEmpty(text))
				return;

			string name = null;
			string propertyID = null;
			if (!DataLinkDefineExcelDialog.TryParsePropertyItemFromPinList(text, ref name, ref propertyID))
				return;

			int index = this.comboBoxCategoryName.IndexOfValue(name);
			if (index >= 0)
			{
				// For fixed-list categories the property part must equal one of the category's
				// display names in CategoryDict, otherwise an error is shown and nothing changes;
				// manual-entry categories skip this check.
				if (!IsManualableCategory(name))
				{
					if (CategoryDict.ContainsKey(name))
					{
						bool match = false;
						foreach (string value in CategoryDict[name].Values)
						{
							if (value == propertyID)
							{
								match = true;
								break;
							}
						}

						if (match == false)
						{
							Application.MessageBox.ShowError("指定した項目は対象の要素に無い項目です。", this.Text);
							return;
						}
					}
				}

				// Going through -1 forces SelectedIndexChanged even when this category is already
				// selected, so the property list is rebuilt before it is searched.
				this.comboBoxCategoryName.SelectedIndex = -1;
				this.comboBoxCategoryName.SelectedIndex = index;
				this.comboBoxPropertyKey.SelectedIndex = -1;
				for (int i = 0; i < comboBoxPropertyKey.Items.Count; i++)
				{
					PropertyInfoItem item = comboBoxPropertyKey.Items[i] as PropertyInfoItem;
					if (item != null && item.PropertyName.Trim() == propertyID.Trim())
					{
						this.comboBoxPropertyKey.SelectedIndex = i;
						return;
					}
				}

				// When no item matches, the name is placed as free text only for categories that
				// accept typed input; a fixed-list category is left with no selection.
				if (IsManualableCategory(name) || IsCustomPropertyWithClassification(name))
				{
					this.comboBoxPropertyKey.Text = propertyID;
				}
			}
			else
			{
				Application.MessageBox.ShowError("指定した項目は対象の要素に無い項目です。", this.Text);
			}
		}

		/// <summary>
		/// プロパティ項目のドロップダウンで選択された項目とピン状態を反映する
		/// </summary>
		public void DropDownPropertyComboboxClosed(string text, List<bool> checkes)
		{
			// Pin states only exist for manual-entry categories; for others history is null and
			// only the text is applied.
			string category = this.comboBoxCategoryName.Text;
			List<Tuple<string, bool>> history = GetManualableCategoryHistory(category);
			if (history != null)
			{
				bool isUpdate = false;
				int count = history.Count;
				int countCheck = checkes.Count;
				// Checkbox states are matched to history entries by position, and entries beyond
				// the shorter of the two lists are left alone.
				for (int i = 0; i < count && i < countCheck; i++)
				{
					Tuple<string, bool> t = history[i];
					bool fixedText = t.Item2;
					if (fixedText != checkes[i])
					{
						string name = t.Item1;
						history[i] = new Tuple<string, bool>(name, checkes[i]);
						isUpdate = true;
					}
				}

				if (isUpdate)
				{
					// After a pin changes, re-sorting moves newly pinned names into the pinned
					// group at the front.
					this.SortHistory(history, null);
				}
			}

			if (string.IsNullOrEmpty(text))
				return;

			this.comboBoxPropertyKey.Text = text;
		}

		/// <summary>
		/// ダイアログパネルの履歴情報を読み込み
		/// </summary>
		/// <param name="prmKey">パラメータキー</param>
		public void AcquireParameters(string prmKey)
		{
			// Each history is replaced with the stored one, e.g. the "カスタム" list is read from
			// "Cmd.DataLink.SelectPropertyIDs.History.Custom".
			foreach (string category in GetManualableCategoryDict().Keys)
			{
				AcquireHistory(prmKey + GetHistoryKey(category), this.historyDict[category]);
			}

			// This must come after the loop above, because AcquireHistory clears each list and
			// would discard the pins added here.
			this.AcquirePreviousPinListHistory();
		}

		/// <summary>
		/// ダイアログパネルの履歴情報を記録
		/// </summary>
		/// <param name="prmKey">パラメータキー</param>
		public void UpdateParameters(string prmKey)
		{
			string name = "";
			// Only typed text that matches no list item is recorded, so picking an existing item
			// leaves the history untouched.
			if ((comboBoxPropertyKey.SelectedIndex == -1) && (string.IsNullOrEmpty(comboBoxPropertyKey.Text) == false))
			{
				name = comboBoxPropertyKey.Text;
			}

			if (!string.IsNullOrEmpty(name))
			{
				string category = this.comboBoxCategoryName.Text;
				if (IsManualableCategory(category))
				{
					// The typed name moves to the front of its group (or is added there), and the
					// list is then written back under its category key.
					this.SortHistory(this.historyDict[category], name);
					this.UpdateHistory(prmKey + GetHistoryKey(category), this.historyDict[category]);
				}
			}
		}

		/// <summary>
		/// ピンリストに情報があるか
		/// </summary>
		/// <param name="category">プロパティカテゴリ名</param>
		/// <param name="propertyName">プロパティ項目名</param>
		/// <returns>ピンリストに情報があるならTrueを返す</returns>
		public static bool ContainsPinList(string category, string propertyName)
		{
			// Reads the stored history fresh from parameters rather than the open dialog's lists,
			// so it can be called without an instance; non-manual categories always give false.
			string prmKey = "Cmd.DataLink.SelectPropertyIDs.";
			if (IsManualableCategory(category))
			{
				prmKey = prmKey + GetHistoryKey(category);
				List<Tuple<string, bool>> history = new List<Tuple<string, bool>>();
				AcquireHistory(prmKey, history);
				foreach (Tuple<string, bool> tuple in history)
				{
					if (tuple.Item1 == propertyName)
						return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// 再開データの取得
		/// </summary>
		public DataLinkExcelPropertySelectData GetResumeData()
		{
			DataLinkExcelPropertySelectData data = new DataLinkExcelPropertySelectData();

			data.AddMode = this.IsAdd;
			data.CategoryName = this.PropertyCategoryName;
			data.PropertyName = this.PropertyKey;

			return data;
		}

		/// <summary>
		/// 再開データの設定
		/// </summary>
		public void SetResumeData(DataLinkExcelPropertySelectData data)
		{
			// The category is set first because changing it rebuilds the property list that the
			// PropertyKey setter searches.
			this.PropertyCategoryName = data.CategoryName;
			this.PropertyKey = data.PropertyName;
		}

		/// <summary>
		/// 手動入力対応のカテゴリか
		/// </summary>
		public static bool IsManualableCategory(string category)
		{
			return GetManualableCategoryDict().ContainsKey(category);
		}

		/// <summary>
		/// 分類付きのカスタムカテゴリか
		/// </summary>
		public static bool IsCustomPropertyWithClassification(string category)
		{
			// The prefix includes the bracket, so plain "カスタム" is not matched here; it is handled
			// as a manual-entry category instead.
			return category.StartsWith("カスタム[");
		}

		#endregion

		#region "Privates"

		/// <summary>
		/// 履歴情報をソート
		/// </summary>
		/// <param name="history">履歴情報</param>
		/// <param name="name">先頭にもってきたい項目の名前</param>
		private void SortHistory(List<Tuple<string, bool>> history, string name)
		{
			// Pinned and unpinned names are collected separately, keeping their relative order
			// except that the named entry is moved to the front of its own group.
			List<string> fixedNames = new List<string>();
			List<string> unfixedNames = new List<string>();
			bool isMatch = false;
			foreach (Tuple<string, bool> tuple in history)
			{
				string itemName = tuple.Item1;
				bool fixedItem = tuple.Item2;
				bool match = false;
				if (!string.IsNullOrEmpty(name))
				{
					match = itemName == name;
				}
				isMatch = isMatch || match;

				if (fixedItem)
				{
					if (match && fixedNames.Count > 0)
					{
						fixedNames.Insert(0, itemName);
					}
					else
					{
						fixedNames.Add(itemName);
					}
				}
				else
				{
					if (match && unfixedNames.Count > 0)
					{
						unfixedNames.Insert(0, itemName);
					}
					else
					{
						unfixedNames.Add(itemName);
					}
				}
			}
			// A name absent from the list becomes the first unpinned entry. Example: [(A, pinned),
			// (B), (C)] with name "C" gives A, C, B; with name "D" it gives A, D, B, C.
			if (!isMatch && !string.IsNullOrEmpty(name))
			{
				unfixedNames.Insert(0, name);
			}

			history.Clear();
			foreach (string fixedName in fixedNames)
			{
				history.Add(new Tuple<string, bool>(fixedName, true));
			}
			foreach (string unfixedName in unfixedNames)
			{
				history.Add(new Tuple<string, bool>(unfixedName, false));
			}
		}

		private static void AcquireHistory(string prmKey, List<Tuple<string, bool>> history)
		{
			List<string> fixedNames = new List<string>();
			List<string> unfixedNames = new List<string>();
			// Entries are stored as prmKey + ".Count" plus prmKey + ".i.Name" and ".i.Fixed" for
			// each index i; any index whose name reads back empty is skipped.
			int count = Application.Parameters.GetInt32(prmKey + ".Count", 0);
			for (int i = 0; i < count; i++)
			{
				string prmKeyN = String.Format("{0}.{1}.Name", prmKey, i);
				string fixedPrmKeyN = String.Format("{0}.{1}.Fixed", prmKey, i);
				string defaultValue = "";
				string name = Application.Parameters.GetString(prmKeyN, defaultValue);
				bool fixedText = Application.Parameters.GetBoolean(fixedPrmKeyN, false);
				if (!string.IsNullOrEmpty(name))
				{
					if (fixedText)
					{
						fixedNames.Add(name);
					}
					else
					{
						unfixedNames.Add(name);
					}
				}
			}

			// The list is cleared and refilled in place, so a list already held in historyDict
			// keeps its identity.
			history.Clear();
			foreach (string fixedName in fixedNames)
			{
				history.Add(new Tuple<string, bool>(fixedName, true));
			}
			foreach (string unfixedName in unfixedNames)
			{
				history.Add(new Tuple<string, bool>(unfixedName, false));
			}
		}

		private void AcquirePreviousPinListHistory()
		{
			// Reads IDs kept under a different parameter prefix and pins each one in the history
			// of the category its prefix maps to; IDs with any other prefix are ignored.
			string prmKey = "CmdPanel.DataLinkDefineExcelDialog.";

			StringCollection categories = new StringCollection();
			int cpIDCount = Application.Parameters.GetInt32(prmKey + "CustomPropertyID.Count", 0);
			for (int i = 0; i < cpIDCount; i++)
			{
				string defaultValue = "";
				string cpID = Application.Parameters.GetString(prmKey + "CustomPropertyID.ID" + i, defaultValue);

				// パラメータがあるなら、それは以前のデータ
				if (!string.IsNullOrEmpty(cpID))
				{
					string category = "";

					// カスタムプロパティの形式はカスタムプロパティ->そのままカスタムカテゴリに追加
					string key = "Custom.CustomProperty_";
					// Example: "Custom.CustomProperty_Width" pins "Width" in the "カスタム" history,
					// and "Parts.Maker" pins "Maker" in the "部材情報" history.
					if (cpID.StartsWith(key))
					{
						category = "カスタム";
						string propertyName = cpID.Substring(key.Length);
						// 履歴が更新されなければ無効
						if (!AddPreviousPinListHistory(this.historyDict[category], propertyName))
							category = "";
					}
					else
					{
						key = "Parts.";
						if (cpID.StartsWith(key))
						{
							// 部材カテゴリは設定のカテゴリに振り分ける
							category = "部材情報";
							string propertyName = cpID.Substring(key.Length);
							// 履歴が更新されなければ無効
							if (!AddPreviousPinListHistory(this.historyDict[category], propertyName))
								category = "";
						}
						else
						{
							key = "HyperLink.HyperLink-";
							if (cpID.StartsWith(key))
							{
								// ハイパーリンクカテゴリは設定のカテゴリに振り分ける
								category = "ハイパーリンク";
								string propertyName = cpID.Substring(key.Length);
								// 履歴が更新されなければ無効
								if (!AddPreviousPinListHistory(this.historyDict[category], propertyName))
									category = "";
							}
						}
					}

					// カテゴリ追加
					if (!string.IsNullOrEmpty(category) && !categories.Contains(category))
					{
						categories.Add(category);
					}
				}
			}

			// ソート
			foreach (string category in categories)
			{
				// Re-sorting puts the entries that were just appended or pinned into the pinned
				// group at the front.
				SortHistory(this.historyDict[category], null);
			}
		}

		/// <summary>
		/// ピンリスト情報が有るかで追加情報を変更
		/// </summary>
		/// <param name="history">追加先リスト</param>
		/// <param name="name">名前</param>
		/// <returns>リスト更新有無を返す</returns>
		private bool AddPreviousPinListHistory(List<Tuple<string, bool>> history, string name)
		{
			bool result = false;
			int count = history.Count;
			for (int i = 0; i < count; ++i)
			{
				// An existing unpinned entry is pinned in place (true); an entry already pinned
				// returns false; a missing name is appended as pinned (true).
				if (history[i].Item1 == name)
				{
					if (!history[i].Item2)
					{
						history[i] = new Tuple<string, bool>(name, true);
						result = true;
					}
					return result;
				}
			}

			if (!result)
			{
				history.Add(new Tuple<string, bool>(name, true));
				result = true;
			}

			return result;
		}

		private void UpdateHistory(string prmKey, List<Tuple<string, bool>> history)
		{
			Application.Parameters.RemoveStartsWith(prmKey);

			// The count written is the full list length, while the loop below skips unpinned
			// entries after the tenth; pinned entries are never dropped.
			Application.Parameters.set_Int32(prmKey + ".Count", history.Count);
			int dataCount = 0;
			int count = 0;
			foreach (Tuple<string, bool> tuple in history)
			{
				string prmKeyN = String.Format("{0}.{1}.Name", prmKey, dataCount);
				string fixedPrmKeyN = String.Format("{0}.{1}.Fixed", prmKey, dataCount);

				string name = tuple.Item1;
				bool fixedText = tuple.Item2;
				
				if (!fixedText)
				{
					count++;
					if (count > 10)
					{
						continue;
					}
				}

				Application.Parameters.set_String(prmKeyN, name);
				Application.Parameters.set_Boolean(fixedPrmKeyN, fixedText);

				// The index only advances for written entries, so stored indices stay contiguous.
				// Example: 2 pinned and 13 unpinned give Count 15 and indices 0 to 11;
				// AcquireHistory skips the rest because their names read back empty.
				dataCount++;
			}
		}

		/// <summary>
		/// コンボボックスの内容チェックを行い、[OK] ボタンの enabled の状態を制御する
		/// </summary>
		private void UpdateButtonOKEnabled(string text)
		{
			// プロパティIDを取得する
			string propertyID = this.GetPropertyID(text, false);
			// This only ever turns OK off; callers enable it first and then call this to veto an
			// empty ID or one already in UsedPropertyIDs.
			if (string.IsNullOrEmpty(propertyID) || this.UsedPropertyIDs.Contains(propertyID))
			{
				buttonOK.Enabled = false;
				return;
			}
		}

		/// <summary>
		/// Builds a new dictionary on each call; its seven keys are the categories whose property
		/// names may be typed, each with a history key suffix and an ID prefix.
		/// </summary>
		private static Dictionary<string, ManualableCategoryInfo> GetManualableCategoryDict()
		{
			Dictionary<string, ManualableCategoryInfo> result = new Dictionary<string, ManualableCategoryInfo>();
			result["カスタム"] = new ManualableCategoryInfo("History.Custom", "Custom.CustomProperty_");
			result["部材情報"] = new ManualableCategoryInfo("History.Parts", "Parts.");
			result["部材情報(BLCJ標準 仕様属性項目)"] = new ManualableCategoryInfo("History.PartsStemValue", "PartsStemValue.StemValue_");
			result["ハイパーリンク"] = new ManualableCategoryInfo("History.Hyperlink", "HyperLink.HyperLink-");
			result["イメージ"] = new ManualableCategoryInfo("History.Image", "ImageProperty.ImageProperty-");
			result["親の盤情報 (2次側)"] = new ManualableCategoryInfo("History.ElParentBoardManagementSecondaryTable", "ElParentBoardManagementSecondaryTable.");
			result["盤情報 (1次側)"] = new ManualableCategoryInfo("History.ElBoardManagementPrimaryTable", "ElBoardManagementPrimaryTable.");
			return result;
		}

		private static string GetHistoryKey(string category)
		{
			// Returns null for other categories; the callers shown only pass categories taken
			// from, or checked against, the manual-entry dictionary.
			if (IsManualableCategory(category))
			{
				return DataLinkDefineExcelPropertySelectDialog.GetManualableCategoryDict()[category].HistoryKey;
			}
			return null;
		}

		/// <summary>
		/// プロパティIDの取得
		/// </summary>
		/// <param name="text">プロパティ項目名。カテゴリが手動入力ならこちらを使用する。</param>
		/// <param name="regist">true：プロパティ情報の取得・登録 false;プロパティ情報の検索のみ</param>
		/// <returns></returns>
		private string GetPropertyID(string text, bool regist)
		{
			// With no text given and an item selected, the item's stored ID is returned directly,
			// without consulting PropertyInfos.
			if (string.IsNullOrEmpty(text) && this.comboBoxPropertyKey.SelectedIndex != -1)
			{
				ValleLia.Forms.Controls.ValueBox combobox = this.comboBoxPropertyKey;
				// プロパティ項目名
				PropertyInfoItem item = this.comboBoxPropertyKey.Items[combobox.SelectedIndex] as PropertyInfoItem;
				GC.KeepAlive(this);
				return item.PropertyID;
			}

			// カテゴリ名
			string categoryName = this.comboBoxCategoryName.Text;
			// プロパティ項目名
			string propertyName;
			if (string.IsNullOrEmpty(text))
			{
				propertyName = this.comboBoxPropertyKey.Text;
			}
			else
			{
				propertyName = text;
			}
			if (!string.IsNullOrEmpty(categoryName) && !string.IsNullOrEmpty(propertyName))
			{
				// An ID already known to PropertyInfos takes precedence over any ID built from the
				// name below.
				foreach (string propertyId in ValleLia.Application.PropertyInfos.GetIDs(categoryName, propertyName, true))
				{
					if (ValleLia.Application.PropertyInfos.Contains(propertyId))
					{
						// 登録済みの情報を探す
						PropertyInfo info = null;
						if (regist)
						{
							info = ValleLia.Application.PropertyInfos[propertyId];
						}
						else
						{
							info = ValleLia.Application.PropertyInfos.FindInfo(propertyId);
						}
						GC.KeepAlive(this);
						return info.ID;
					}
				}

				// カテゴリ名で場合分けをして、登録するか、カテゴリ名に属さない形式で登録する
				Dictionary<string, ManualableCategoryInfo> dict = GetManualableCategoryDict();
				if (dict.ContainsKey(categoryName))
				{
					// Example: category "ハイパーリンク" and typed name " URL " give
					// "HyperLink.HyperLink-URL".
					string propertyId = dict[categoryName].PropertyPrefix + propertyName.Trim();
					GC.KeepAlive(this);
					return propertyId;
				}
				else
				{
					// Classified custom categories such as "カスタム[...]" turn their title into a
					// category name and build the ID through CustomPropertySetting.
					if (IsCustomPropertyWithClassification(categoryName))
					{
						// 分類付きのカスタムカテゴリならCustom.CustomProperty_作成対象
						string propertyId = ValleLia.Tools.CustomPropertySetting.ToPropertyID(ValleLia.Tools.CustomPropertySetting.ToCategoryNameFromCategoryTitle(categoryName), propertyName.Trim());
						GC.KeepAlive(this);
						return propertyId;
					}

					// そのまま付加する
					string resultPropertyId = "Parts." + propertyName.Trim();
					GC.KeepAlive(this);
					return resultPropertyId;
				}
			}
			else
			{
				GC.KeepAlive(this);
				// An empty category or property name gives an empty ID, which keeps OK disabled.
				return "";
			}
		}

		private void AddPropertyToPinList()
		{
			string prmKey = "Cmd.DataLink.PropertyIDs.History";
			// Example: category "部材情報" and key "Maker" give "[部材情報]-[Maker]", the same form
			// DropDownHistoryClosed parses when the entry is chosen again.
			string name = string.Format("[{0}]-[{1}]", this.PropertyCategoryName, this.PropertyKey);
			ValleLia.Forms.Controls.DropDownFormPinList.AddParameter(prmKey, name);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 手動登録カテゴリなら手動登録履歴を取得する
		/// </summary>
		/// <param name="category">カテゴリ名</param>
		/// <returns>履歴情報</returns>
		private List<Tuple<string, bool>> GetManualableCategoryHistory(string category)
		{
			// Returns the live list, so changes made by callers such as
			// DropDownPropertyComboboxClosed go straight into historyDict.
			if (IsManualableCategory(category) && this.historyDict.ContainsKey(category))
			{
				List<Tuple<string, bool>> history = this.historyDict[category];
				GC.KeepAlive(this);
				return history;
			}
			GC.KeepAlive(this);
			return null;
		}
		#endregion

		#region "Events"

		private void ComboBoxCategoryName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Items and text are cleared before anything else, so leaving this method early on an
			// empty category leaves an empty property box.
			this.comboBoxPropertyKey.Items.Clear();
			this.comboBoxPropertyKey.Text = "";

			string category = this.comboBoxCategoryName.Text;
			this.comboBoxPropertyKey.OwnerDropDown = false;
			this.flatButtonSpuit.Visible = false;
			if (string.IsNullOrEmpty(category))
			{
				return;
			}
			else
			{
				// Typed input is allowed for classified custom and manual-entry categories; only
				// manual-entry ones, "カスタム" included, open the pin-list drop-down, while the
				// dropper button shows for all three.
				this.comboBoxPropertyKey.Style = ValueBoxStyle.ComboboxList;
				if (category == "カスタム")
				{
					this.comboBoxPropertyKey.Style = ValueBoxStyle.ComboboxText;
					this.comboBoxPropertyKey.OwnerDropDown = true;
					this.flatButtonSpuit.Visible = true;
				}
				else if (IsCustomPropertyWithClassification(category))
				{
					this.comboBoxPropertyKey.Style = ValueBoxStyle.ComboboxText;
					this.comboBoxPropertyKey.OwnerDropDown = false;
					this.flatButtonSpuit.Visible = true;
				}
				else if (IsManualableCategory(category))
				{
					this.comboBoxPropertyKey.Style = ValueBoxStyle.ComboboxText;
					this.comboBoxPropertyKey.OwnerDropDown = true;
					this.flatButtonSpuit.Visible = true;
				}
				else
				{
					this.comboBoxPropertyKey.Style = ValueBoxStyle.ComboboxList;
				}
			}

			// Works on a copy mapping ID to display name, so removing entries does not change
			// CategoryDict. The category is always a key, because only such names were added to
			// the category list.
			Dictionary<string, string> dict = new Dictionary<string, string>(this.CategoryDict[category]);
			// Names come in the order given by GetNameList; CategoryDict entries not reached there
			// are appended afterwards. Example: {P1: Width, P2: Height, P3: Note} with names
			// [Height, Width] gives Height, Width, Note.
			foreach (string name in ValleLia.Application.PropertyInfos.GetNameList(category, true))
			{
				// 属性項目名から属性IDを取得する
				string propertyId = "";
				foreach (string id in dict.Keys)
				{
					if (dict[id] == name)
					{
						propertyId = id;
						break;
					}
				}

				// IDが取得できた
				if (!string.IsNullOrEmpty(propertyId))
				{
					// データリンク出来ない項目を省く
					// 登録済みの属性のみ確認
					PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(propertyId);
					if (info != null)
					{
						// データリンク情報で、非対象になっていたら除外
						if (info.DataLink == false)
						{
							// A registered property with DataLink off is removed from the copy as
							// well, so the leftover loop does not add it back.
							dict.Remove(propertyId);
							continue;
						}
					}

					PropertyInfoItem item = new PropertyInfoItem();
					item.PropertyCategoryName = category;
					item.PropertyID = propertyId;
					item.PropertyName = name;
					this.comboBoxPropertyKey.Items.Add(item);
					dict.Remove(propertyId);
				}
			}

			// 辞書に残った項目を追加する
			foreach (string propertyId in dict.Keys)
			{
				// Unregistered IDs are still listed; only registered ones with DataLink off are
				// left out.
				PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(propertyId);
				if (info != null)
				{
					// データリンク情報で、非対象になっていたら除外
					if (info.DataLink == false)
					{
						continue;
					}
				}
				PropertyInfoItem item = new PropertyInfoItem();
				item.PropertyCategoryName = category;
				item.PropertyID = propertyId;
				item.PropertyName = dict[propertyId];
				this.comboBoxPropertyKey.Items.Add(item);
			}

			// The text was cleared above, so OK normally starts disabled until the selection below
			// re-evaluates it.
			if (string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
			{
				this.buttonOK.Enabled = false;
			}
			else
			{
				this.buttonOK.Enabled = true;
			}

			// リストボックスの先頭行を選択する
			if (this.comboBoxPropertyKey.Items.Count > 0)
			{
				// Going through -1 makes sure SelectedIndexChanged fires for the first item, which
				// re-evaluates the OK button.
				this.comboBoxPropertyKey.SelectedIndex = -1;
				this.comboBoxPropertyKey.SelectedIndex = 0;
			}
		}

		private void ComboBoxPropertyKey_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 手動入力カテゴリか分類付きのカスタムカテゴリの場合
			if (IsManualableCategory(this.comboBoxCategoryName.Text) || IsCustomPropertyWithClassification(this.comboBoxCategoryName.Text))
			{
				// テキスト有り？
				if (string.IsNullOrEmpty(this.comboBoxPropertyKey.Text))
				{
					this.buttonOK.Enabled = false;
					return;
				}
				else
				{
					this.buttonOK.Enabled = true;
				}
			}
			else
			{
				// コンボボックスの状態を反映する
				if (this.comboBoxPropertyKey.SelectedIndex == -1)
				{
					this.buttonOK.Enabled = false;
					return;
				}
				else
				{
					this.buttonOK.Enabled = true;
				}
			}

			if (this.buttonOK.Enabled)
			{
				// Passes null so GetPropertyID uses the selected item's ID, or the box text when
				// nothing is selected.
				this.UpdateButtonOKEnabled(null);
			}
		}

		private void ComboBoxPropertyKey_Validated(object sender, EventArgs e)
		{
			// Stays null for fixed-list categories, so GetPropertyID falls back to the selected
			// item.
			string text = null;	// コンボ・テキストボックスに入力された文字
			if (IsManualableCategory(comboBoxCategoryName.Text) || IsCustomPropertyWithClassification(comboBoxCategoryName.Text))
			{
				text = comboBoxPropertyKey.Text;
				if (string.IsNullOrEmpty(text))
				{
					this.buttonOK.Enabled = false;
				}
				else
				{
					this.buttonOK.Enabled = true;
				}
			}
			else
			{
				// コンボボックスの状態を反映する
				if (this.comboBoxPropertyKey.SelectedIndex == -1)
				{
					this.buttonOK.Enabled = false;
				}
				else
				{
					this.buttonOK.Enabled = true;
				}
			}
			
			if (this.buttonOK.Enabled)
			{
				// For typed categories the text is passed on so the ID is built from what was
				// typed.
				this.UpdateButtonOKEnabled(text);
			}
		}

		private void ComboBoxPropertyKey_DropDown(object sender, EventArgs e)
		{
			// Only manual-entry categories set OwnerDropDown, so other categories get the combo
			// box's own list.
			if (!comboBoxPropertyKey.OwnerDropDown)
				return;

			string category = comboBoxCategoryName.Text;
			List<Tuple<string, bool>> history = GetManualableCategoryHistory(category);
			if (history != null)
			{
				// List items already in the history are dropped here so they appear once, with
				// their pin state, after the unpinned list items.
				List<string> itemStrs = new List<string>();
				foreach (PropertyInfoItem item in comboBoxPropertyKey.Items)
				{
					itemStrs.Add(item.PropertyName);
				}
				foreach (Tuple<string, bool> t in history)
				{
					int index = itemStrs.IndexOf(t.Item1);
					if (index >= 0)
					{
						itemStrs.RemoveAt(index);
					}
				}

				DropDownFormPinList drop = new DropDownFormPinList();
				foreach (string str in itemStrs)
				{
					drop.AddNoPinItem(str);
				}
				foreach (Tuple<string, bool> t in history)
				{
					drop.AddItem(t.Item1, t.Item2);
				}

				// The pin list is placed over the combo box's box area in screen coordinates and
				// given the same width.
				Rectangle bounds = this.comboBoxPropertyKey.BoxBounds;
				bounds = this.comboBoxPropertyKey.RectangleToScreen(bounds);
				drop.Width = bounds.Width;
				drop.SetBounds(bounds);
				drop.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownPropertyComboboxClosed);
				drop.Show(this);
			}
		}

		private void FlatButtonPropertyHistory_ButtonClick(object sender, EventArgs e)
		{
			// ドロップダウン表示
			DropDownFormPinList drop = new DropDownFormPinList("Cmd.DataLink.PropertyIDs.History", (ValleLia.Tools.StringCollection)null);
			drop.SetBounds(this.flatButtonPropertyHistory);
			drop.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownHistoryClosed);
			drop.Show(this);
		}

		private void ComboBoxPropertyKey_TextChanged(object sender, EventArgs e)
		{
			// Runs the same checks on every text change, so OK follows typed input before focus
			// leaves the box.
			ComboBoxPropertyKey_Validated(null, null);
		}

		private void FlatButtonSpuit_ButtonClick(object sender, EventArgs e)
		{
			// Abort closes the dialog without passing the OK branch in OnFormClosed, so no history
			// or pin-list entry is saved.
			DialogResult = DialogResult.Abort;
			Close();
		}

		#endregion
	}
}
