/*
 * A Windows Forms panel for choosing a zone category and then a zone within it. SetComboBox fills
 * the category combo from the shared zone setting, skipping categories with an empty name, room
 * categories and board territory categories. Picking a category passes it to the zone combo, and
 * the zone combo's SelectedChanged is forwarded as PanelChanged. The settings button opens a
 * dialog over the same zone setting; on OK it raises SettingChanged, refills the categories and
 * reselects the previous one, following any rename. AcquireParameters and UpdateParameters load
 * and save the chosen names in application settings.
 */
namespace ValleLia.Commands.General
{
	using ValleLia.Forms.Controls;
	using ValleLia.Shading;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;


	using System.Windows.Forms;

	/// <summary>
	/// 作成物を割り付けるゾーンを作るパネル
	/// </summary>
	public class ZoneCreateSettingPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// ゾーン設定が変わった場合のイベントハンドラ
		/// </summary>
		/// <param name="newSetting">新しいゾーン設定</param>
		public delegate void ZoneSettingEventHandler(ValleLia.Tools.ZoneSetting newSetting);

		#region コントロール

		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline;
		private ValleLia.Forms.Controls.FlatButton flatButtonSetting;
		private ValleLia.Forms.Controls.ZoneComboBox zoneComboBox;
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region プロパティ

		/// <summary>
		/// ゾーン設定
		/// </summary>
		public ValleLia.Tools.ZoneSetting ZoneSetting
		{
			get
			{
				return zoneSetting;
			}
			set
			{
				zoneSetting = value;
				// SetComboBox clears the category items, so the current name is remembered first
				// and restored afterwards; if it no longer exists, the CategoryName setter falls
				// back to the first item.
				var prevZoneCategoty = this.CategoryName;
				this.SetComboBox();
				this.CategoryName = prevZoneCategoty;
			}
		}


		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string CategoryName
		{
			get
			{
				var category = this.Category;
				if (category == null)
				{
					return "";
				}
				else
				{
					return category.Name;
				}
			}
			set
			{
				// Matches on the item's ToString text, and the first match wins; with no match the
				// loop leaves the selection as it was.
				for (int i = 0; i < comboBoxWithHeadline.Items.Count; i++)
				{
					if (comboBoxWithHeadline.Items[i].ToString() == value)
					{
						comboBoxWithHeadline.SelectedIndex = i;
						break;
					}
				}

				// Falls back to the first category only when nothing is selected; with an empty
				// list the index stays negative, so Category is null and CategoryName is "".
				if (comboBoxWithHeadline.SelectedIndex < 0 && comboBoxWithHeadline.Items.Count > 0)
				{
					comboBoxWithHeadline.SelectedIndex = 0;
				}
			}
		}


		/// <summary>
		/// ゾーン名
		/// </summary>
		public string ZoneName
		{
			get
			{
				return this.zoneComboBox.SelectedText;
			}
			set
			{
				this.zoneComboBox.SelectedText = value;

				// Same fallback as for categories: an unknown or empty name ends up on the first
				// zone when any exist.
				if (zoneComboBox.Selected < 0 && zoneComboBox.Count > 0)
				{
					zoneComboBox.Selected = 0;
				}
			}
		}


		/// <summary>
		/// カテゴリ
		/// </summary>
		public ZoneCategory Category
		{
			get
			{
				if (this.comboBoxWithHeadline.SelectedIndex >= 0)
				{
					// SetComboBox only adds ZoneCategory items, so the cast yields the selected
					// category.
					var category = (this.comboBoxWithHeadline.Items[this.comboBoxWithHeadline.SelectedIndex] as ZoneCategory);
					return category;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// ゾーンデータ
		/// </summary>
		public ZoneData ZoneData
		{
			get
			{
				return this.zoneComboBox.SelectedZoneData;
			}
		}

		#endregion

		#region イベント
		/// <summary>
		/// ゾーンの選択が変わった場合
		/// </summary>
		public event EventHandler PanelChanged = null;

		/// <summary>
		/// ゾーン型設定が変わった場合
		/// </summary>
		public event ZoneSettingEventHandler SettingChanged = null;

		/// <summary>
		/// 型設定ボタンを押した場合
		/// </summary>
		public event EventHandler SettingButton_Clicked = null;

		/// <summary>
		/// 製番ゾーン名
		/// </summary>
		public Dictionary<string, HashSet<string>> UsedDic;
		#endregion
		#region 変数
		/// <summary>
		/// ゾーン設定
		/// </summary>
		ValleLia.Tools.ZoneSetting zoneSetting = null;

		/// <summary>
		/// 図面使用仕様設定
		/// </summary>
		ValleLia.Tools.SettingsProvider documentSetting = null;

		#endregion
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="setting">ゾーン設定の参照</param>
		/// <param name="documentSetting">図面使用仕様設定</param>
		public ZoneCreateSettingPanel(ValleLia.Tools.ZoneSetting setting, ValleLia.Tools.SettingsProvider documentSetting)
		{
			try
			{
				this.InitializeComponent();

				// フォントを標準に合わせて設定する
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// タイトル
				var me = this as Control;
				me.Text = "ゾーン";

				// 参照・設定
				this.zoneSetting = setting;
				this.documentSetting = documentSetting;
			

				// コンボボックスをセットする
				this.SetComboBox();
			}
			catch
			{
				// Releases whatever was built before the failure, then rethrows the original
				// exception.
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		/// <param name="disposing">マネージリソースを解放する場合は true</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// コントロールを初期化する
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneCreateSettingPanel));
			this.flatButtonSetting = new ValleLia.Forms.Controls.FlatButton();
			this.comboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.zoneComboBox = new ValleLia.Forms.Controls.ZoneComboBox();
			this.SuspendLayout();
			// 
			// flatButtonSetting
			// 
			resources.ApplyResources(this.flatButtonSetting, "flatButtonSetting");
			this.flatButtonSetting.FlatStyle = false;
			this.flatButtonSetting.Name = "flatButtonSetting";
			this.flatButtonSetting.Vertical = true;
			this.flatButtonSetting.ButtonClick += new System.EventHandler(this.flatButtonSetting_ButtonClick);
			// 
			// comboBoxWithHeadline
			// 
			this.comboBoxWithHeadline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxWithHeadline, "comboBoxWithHeadline");
			this.comboBoxWithHeadline.Name = "comboBoxWithHeadline";
			this.comboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline_SelectedIndexChanged);
			// 
			// zoneComboBox
			// 
			resources.ApplyResources(this.zoneComboBox, "zoneComboBox");
			this.zoneComboBox.Name = "zoneComboBox";
			this.zoneComboBox.UseMnemonic = false;
			this.zoneComboBox.ZoneCategory = null;
			this.zoneComboBox.SelectedChanged += new System.EventHandler(this.zoneComboBox_SelectedChanged);
			// 
			// ZoneCreateSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.zoneComboBox);
			this.Controls.Add(this.flatButtonSetting);
			this.Controls.Add(this.comboBoxWithHeadline);
			this.Name = "ZoneCreateSettingPanel";
			this.ResumeLayout(false);
		}


		#region パブリックメソッド


		/// <summary>
		/// コンポーネントを取得する
		/// </summary>
		public virtual void AcquireParameters()
		{
			// The category must be restored before the zone, because changing the category
			// repopulates the zone combo and resets it to its first entry.
			this.CategoryName = ValleLia.Application.Settings.GetString(
				"General.ZoneCreateSettingPanel.CategoryName", "施工区分");

			string zone = "";
			// With no stored zone the empty default matches nothing, so the setter selects the
			// first zone of the category.
			this.ZoneName = ValleLia.Application.Settings.GetString(
				"General.ZoneCreateSettingPanel.ZoneName", zone);
		}

		/// <summary>
		/// コンポーネントを保存する
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Saves under the same keys that AcquireParameters reads.
			ValleLia.Application.Settings.set_String(
				"General.ZoneCreateSettingPanel.CategoryName", this.CategoryName);

			ValleLia.Application.Settings.set_String(
				"General.ZoneCreateSettingPanel.ZoneName", this.ZoneName);
		}


		#endregion

		#region プライベートメソッド


		/// <summary>
		/// コンボボックスをセットする
		/// </summary>
		private void SetComboBox()
		{
			var comboBoxSetting = this.comboBoxWithHeadline;
			comboBoxSetting.Text = "";
			comboBoxSetting.Items.Clear();

			// Detaches the zone combo from any category while the category list is rebuilt.
			this.zoneComboBox.ZoneCategory = null;
			foreach(ZoneCategory category in this.zoneSetting)
			{
				// イメージ図作成用に追加したカテゴリー名を表示しない
				if (string.IsNullOrEmpty(category.ToString()))
				{
					continue;
				}
				if (category.IsRoomCategory)
					continue;
				if (category.IsBoardTerritoryCategory)
					continue;
				comboBoxSetting.Items.Add(category);
			}
		}


		#endregion

        private void flatButtonSetting_ButtonClick(object sender, EventArgs e)
        {
			// Raised before the dialog opens, with null event arguments.
			this.SettingButton_Clicked?.Invoke(this, null);

			// 設定ダイアログを表示
			var dialog = new ZoneSettingDialog(this.zoneSetting, this.UsedDic);

			// Captured before SetComboBox clears the list, so the selection can be restored
			// afterwards.
			var prev = this.CategoryName;
			dialog.CategoryName = prev; //表示するときに現在選択されているカテゴリー名を記憶する
			if (ValleLia.Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				// Maps old category names to new ones; if "A" was renamed to "B", prev becomes "B"
				// and B is reselected.
				var convertNameDic = dialog.Setting
					.GetExchangeCategoryName();  //変換が必要なカテゴリー名

				// 変更があったら、変更を通知する
				this.SettingChanged?.Invoke(dialog.Setting);

				// コンボボックスをセットする
				this.SetComboBox();

				// An empty prev skips the lookup, and the CategoryName setter then selects the
				// first category.
				if(!string.IsNullOrEmpty(prev))
				{
					if(convertNameDic.ContainsKey(prev))
					{
						prev  = convertNameDic[prev];
					}
				}
				// 保存していたカテゴリー名を選択する
				this.CategoryName = prev;
			}
		}

        private void comboBoxWithHeadline_SelectedIndexChanged(object sender, EventArgs e)
        {
			// Category is null when nothing is selected, which leaves the zone combo without a
			// category.
			this.zoneComboBox.ZoneCategory = this.Category;
			// Every category change resets the zone choice to its first entry.
			this.zoneComboBox.Selected = 0;
		}

        private void zoneComboBox_SelectedChanged(object sender, EventArgs e)
        {
			// 変更通知
			this.PanelChanged?.Invoke(this, e);
		}
    }
}
