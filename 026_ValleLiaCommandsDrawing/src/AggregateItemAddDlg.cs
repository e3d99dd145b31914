/*
 * Shows a dialog for choosing one property item to add to an aggregate list, in one of four modes:
 * custom property, external (referenced) property, zone, or parts information. The caller calls
 * one Set method first; it fills the category and name boxes and picks the mode. PropertyID and
 * PropertyName then build their strings from that mode and the current box values. When the user
 * closes with OK, OnFormClosing rejects IDs already in usedIDs and, in parts mode, names that
 * match machine aggregate items. The dropper button closes with Abort and only hides the form, so
 * the caller can pick an entity, refill names through UpdatePartsInformations and show it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	public class AggregateItemAddDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.ValueBox nameValueBox;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.ValueBox categoryValueBox;
		private FlatButton spuitButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Which of these three fields is non-null, or else partsInfoMode, sets the mode that
		/// PropertyID and PropertyName read. They are checked in the order custom, external, zone,
		/// parts.
		/// </summary>
		private ValleLia.Tools.CustomPropertySettings customPropertySettings = null;
		private LoadedExternalPropertyNames loadedExternalPropertyNames = null;
		private ZoneSetting zoneSetting = null;
		private bool partsInfoMode = false;
		/// <summary>
		/// IDs already registered. OnFormClosing reads this on OK, so a Set method must have run
		/// before the dialog closes with OK.
		/// </summary>
		private ValleLia.Tools.StringCollection usedIDs;

		/// <summary>
		/// 部材情報を使用することのできるスポイト機能を持つスポイト
		/// </summary>
		/// <param name="entity">確認するエンティティ</param>
		/// <returns>使用できる場合はtrue</returns>
		public static bool IsUseableItemAddSpuitEntity(ValleLia.Databases.DbEntity entity)
		{
			// Only a FacilityEntity that is a machine aggregate passes; other entity types and
			// null fail the cast and give false.
			FacilityEntity fent = entity as FacilityEntity;
			if (fent != null && fent.IsMachineAggregate())
				return true;
			return false;
		}

		/// <summary>
		///  選択した設備機器エンティティの属する機械に紐づいた部材情報を取得、更新します。
		/// </summary>
		/// <param name="fent">エンティティ</param>
		public void UpdatePartsInformations(ValleLia.Entities.Facility.FacilityEntity fent)
		{
			if (fent == null)
				return;

			// The current name is kept so that the choice survives rebuilding the list below.
			string selectedName=this.nameValueBox.Value;
			ValleLia.Tools.ValueList excludeNameValues = GetExcludePartInformationNames();

			this.nameValueBox.SelectedIndex = -1;
			this.nameValueBox.Items.Clear();

			System.Collections.Specialized.StringCollection names = new System.Collections.Specialized.StringCollection();
			// Only IDs with the "Parts." prefix count. Each is resolved to its display name, and
			// names of excluded machine aggregate items are dropped. Duplicate names are skipped
			// because different IDs may share one display name.
			foreach (string name in fent.GetPropertyIDs())
			{
				if (name.StartsWith("Parts."))
				{
					ValleLia.Tools.PropertyInfo pInfo = ValleLia.Application.PropertyInfos.GetInfo(name);
					if (pInfo != null && !excludeNameValues.ContainsValue(pInfo.Name))
					{
						// すでに登録されていないか
						if(!names.Contains(pInfo.Name))
							names.Add(pInfo.Name);
					}
				}
			}

			this.nameValueBox.Items.AddRange(names);

			// If the old name is still offered it is reselected. Otherwise it is written back as
			// text, which the DropDown style of this box accepts.
			int index=this.nameValueBox.Items.IndexOf(selectedName);
			if(index >=0)
				this.nameValueBox.SelectedIndex = index;
			else
				this.nameValueBox.Value = selectedName;
		}

		/// <summary>
		/// 除外する部材情報
		/// </summary>
		public ValleLia.Tools.ValueList GetExcludePartInformationNames()
		{
			ValueList excludeNameValues = new ValueList();
			// Builds a key-to-display-name list for the MachineName, ModelNumber and PartsCode
			// items of the "Machine" category. The ContainsName guards keep only the first entry
			// for each key. Parts-information names equal to these display names are kept out of
			// the name list.
			ValleLia.Tools.AggregateInfosBunrui bunrui = ValleLia.Application.AggregateInfos.get_Bunrui("Machine");
			for (int i = 0; i < bunrui.ItemCount; i++ )
			{
				ValleLia.Tools.AggregateInfosItem item = bunrui[i];
				if (item.Key == "MachineName")
				{
					if (!excludeNameValues.ContainsName(item.Key))
						excludeNameValues.Add(item.Key, item.Name);
				}
				else if (item.Key == "ModelNumber")
				{
					if (!excludeNameValues.ContainsName(item.Key))
						excludeNameValues.Add(item.Key, item.Name);
				}
				else if (item.Key == "PartsCode")
				{
					if(!excludeNameValues.ContainsName(item.Key))
						excludeNameValues.Add(item.Key, item.Name);
				}
			}
			return excludeNameValues;
		}

		public AggregateItemAddDlg()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// This runs after InitializeComponent, so it replaces the designer's None border with
			// FixedSingle.
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AggregateItemAddDlg));
			this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.categoryValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// nameValueBox
			// 
			resources.ApplyResources(this.nameValueBox, "nameValueBox");
			this.nameValueBox.Name = "nameValueBox";
			this.nameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.nameValueBox.ValueChanged += new System.EventHandler(this.NameValueBox_ValueChanged);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// categoryValueBox
			// 
			resources.ApplyResources(this.categoryValueBox, "categoryValueBox");
			this.categoryValueBox.Name = "categoryValueBox";
			this.categoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.categoryValueBox.SelectedIndexChanged += new System.EventHandler(this.CategoryValueBox_SelectedIndexChanged);
			this.categoryValueBox.ValueChanged += new System.EventHandler(this.CategoryValueBox_ValueChanged);
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// AggregateItemAddDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.categoryValueBox);
			this.Controls.Add(this.nameValueBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AggregateItemAddDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Gives "" when no mode is set. For a name "A" it gives "ZoneProperty.A" in zone mode and
		/// "Parts.A" in parts mode. Custom and external modes encode both category and name through
		/// their own helpers.
		/// </summary>
		public string PropertyID
		{
			get
			{
				string result = "";
				if (this.customPropertySettings != null)
				{
					result = ValleLia.Tools.CustomPropertySetting.ToParameter(this.categoryValueBox.Value, this.nameValueBox.Value);
				}
				else if (this.loadedExternalPropertyNames != null)
				{
					result = ValleLia.Tools.ExternalProperties.ToPropertyID(this.categoryValueBox.Value, this.nameValueBox.Value);
				}
				else if (this.zoneSetting != null)
				{
					result = "ZoneProperty." + this.nameValueBox.Value;
				}
				else if(this.partsInfoMode)
				{
					result = "Parts" + "." + this.nameValueBox.Value;
				}
				return result;
			}
		}
		/// <summary>
		/// Display label, which is the name followed by a suffix that shows the mode, with the
		/// category included for custom and external properties.
		/// </summary>
		public string PropertyName
		{
			get
			{
				string result = "";
				if (this.customPropertySettings != null)
				{
					result = this.nameValueBox.Value + string.Format("（カスタムプロパティ[{0}]）", this.categoryValueBox.Value);
				}
				else if (this.loadedExternalPropertyNames != null)
				{
					result = this.nameValueBox.Value + string.Format("（カスタムプロパティ({0})）", this.categoryValueBox.Value);
				}
				else if (this.zoneSetting != null)
				{
					result = this.nameValueBox.Value + "（ゾーン）";
				}
				else if(this.partsInfoMode)
				{
					result = this.nameValueBox.Value + "(" + "部材情報" + ")";
				}
				return result;
			}
		}
		
		public void SetCustomProperty(CustomPropertySettings customPropertySettings, ValleLia.Tools.StringCollection usedIDs)
		{
			this.customPropertySettings = customPropertySettings;
			this.loadedExternalPropertyNames = null;
			this.zoneSetting = null;
			this.usedIDs = usedIDs;
			this.categoryValueBox.Title = "分類名";
			// Switches to DropDown so a category can be typed as well as picked. The external mode
			// keeps the designer's DropDownList.
			this.categoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			foreach (ValleLia.Tools.CustomPropertySetting item in customPropertySettings)
			{
				// すでに登録されていないか
				if(!this.categoryValueBox.Items.Contains(item.CategoryName))
					this.categoryValueBox.Items.Add(item.CategoryName);
			}
			// Names for the selected category are loaded by CategoryValueBox_SelectedIndexChanged,
			// not here.
			if (categoryValueBox.Items.Count > 0)
				categoryValueBox.SelectedIndex = 0;
			this.Text = "カスタムプロパティの追加";
		}

		public void SetExternalProperty(LoadedExternalPropertyNames loadedExternalPropertyNames, ValleLia.Tools.StringCollection usedIDs)
		{
			this.customPropertySettings = null;
			this.loadedExternalPropertyNames = loadedExternalPropertyNames;
			this.zoneSetting = null;
			this.usedIDs = usedIDs;
			foreach (string key in loadedExternalPropertyNames.Keys)
			{
				this.categoryValueBox.Items.Add(key);
			}
			if (categoryValueBox.Items.Count > 0)
				categoryValueBox.SelectedIndex = 0;
			this.Text = "カスタムプロパティ(参照)の追加";
		}

		public void SetZone(ZoneSetting zoneSetting, ValleLia.Tools.StringCollection usedIDs)
		{
			this.customPropertySettings = null;
			this.loadedExternalPropertyNames = null;
			this.zoneSetting = zoneSetting;
			this.usedIDs = usedIDs;
			// The category box is hidden and the name box takes its place. Because the box is
			// disabled, UpdateEnabledOKButton then checks only the name.
			this.categoryValueBox.Enabled = false;
			this.categoryValueBox.Visible = false;
			this.nameValueBox.Top = this.categoryValueBox.Top;
			foreach (ValleLia.Tools.ZoneCategory category in zoneSetting)
			{
				// Room categories are also left out of the zone list.
				if (category.IsRoomCategory)
					continue;
				if (category.IsBoardTerritoryCategory)
					continue; // ボードテリトリは、分類無し固定のため、使用しない。

				this.nameValueBox.Items.Add(category.Name);
			}
			if (nameValueBox.Items.Count > 0)
				nameValueBox.SelectedIndex = 0;
			this.Text = "ゾーンの追加";
		}

		public void SetPartsInformation(ValleLia.Tools.StringCollection usedPropertyIDs)
		{
			this.partsInfoMode = true;
			this.usedIDs = usedPropertyIDs;
			this.categoryValueBox.Enabled = false;
			this.categoryValueBox.Visible = false;
			this.nameValueBox.Top = this.categoryValueBox.Top;
			this.spuitButton.Visible = true;
			// Candidates are the names in the "部材情報" list, minus the machine aggregate items from
			// GetExcludePartInformationNames.
			System.Collections.Specialized.StringCollection names = ValleLia.Application.PropertyInfos.GetNameList("部材情報", true, null);
			ValueList excludeNameValues = GetExcludePartInformationNames();

			foreach (string item in names)
			{
				if (!excludeNameValues.ContainsValue(item))
				{
					this.nameValueBox.Items.Add(item);
				}
			}

			if (nameValueBox.Items.Count > 0)
				nameValueBox.SelectedIndex = 0;
			this.Text = "部材情報の追加";
		}

		private void UpdateEnabledOKButton()
		{
			// OK needs text in every visible box: name and category, or only the name when the
			// category box is disabled.
			if (this.categoryValueBox.Enabled)
				this.okButton.Enabled = !(string.IsNullOrEmpty(this.nameValueBox.Text) 
					|| string.IsNullOrEmpty(this.categoryValueBox.Text));
			else
				this.okButton.Enabled = !(string.IsNullOrEmpty(this.nameValueBox.Text));
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (this.DialogResult == DialogResult.OK)
			{
				// A duplicate ID sets e.Cancel, which keeps the dialog open so the user can choose
				// again.
				if (this.usedIDs.Contains(this.PropertyID))
				{
					ValleLia.Application.MessageBox.ShowError("すでに登録されている項目名は追加できません");
					e.Cancel = true;
					return;
				}
				else if (this.partsInfoMode)
				{
					// A typed name can still match a machine aggregate item. For example, if the
					// name equals the MachineName display name, usedKey is "MachineName". If that
					// key is already used the message says it is registered; otherwise it says the
					// item exists as an aggregate item. The close is cancelled in both cases.
					ValueList excludeNameValues = GetExcludePartInformationNames();

					if (excludeNameValues.ContainsValue(this.nameValueBox.Value))
					{
						string usedKey = excludeNameValues.get_NameOfValue(this.nameValueBox.Value);
						if (usedIDs.Contains(usedKey))
						{
							ValleLia.Application.MessageBox.ShowError("すでに登録されている項目名は追加できません");
							e.Cancel = true;
						}
						else
						{
							ValleLia.Application.MessageBox.ShowError("集計項目に存在する部材情報は追加できません");
							e.Cancel = true;
						}
						return;
					}
				}
			}
		}

		private void CategoryValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Rebuilds the name list for the chosen category. External names are added as given,
			// and custom property names are deduplicated. Any other category leaves the list
			// empty.
			string category = this.categoryValueBox.Value;
			this.nameValueBox.Items.Clear();
			if (this.loadedExternalPropertyNames != null && this.loadedExternalPropertyNames.ContainsKey(category))
			{
				foreach (string name in this.loadedExternalPropertyNames[category])
				{
					this.nameValueBox.Items.Add(name);
				}
			}
			else if (this.customPropertySettings != null && this.customPropertySettings.ContainsKey(category))
			{
				foreach (ValleLia.Tools.CustomPropertySetting item in this.customPropertySettings)
				{
					if (item.CategoryName == category)
					{
						if (!this.nameValueBox.Items.Contains(item.PropertyName))
							this.nameValueBox.Items.Add(item.PropertyName);
					}
				}
			}

			if (nameValueBox.Items.Count > 0)
				nameValueBox.SelectedIndex = 0;
		}

		private void CategoryValueBox_ValueChanged(object sender, EventArgs e)
		{
			this.UpdateEnabledOKButton();
		}

		private void NameValueBox_ValueChanged(object sender, EventArgs e)
		{
			this.UpdateEnabledOKButton();
		}

		/// <summary>
		/// スポイトボタンを押すことで、設備機器スポイトモードに切り替える
		/// </summary>
		private void SpuitButton_ButtonClick(object sender, EventArgs e)
		{
			// Abort tells the caller to start entity picking. Hide, unlike Close, keeps the form
			// and its state for the next showing.
			DialogResult = DialogResult.Abort;
			this.Hide();
		}
	}
}
