/*
 * Edits a fabrication text template held in a TextLinkBox and exposes its StringFormat as Format.
 * The first combo lists properties: systematic name, systematic number and any added through
 * AddComboBoxItem. Choosing one fills the second combo with that property's display formats. The
 * add button inserts a link for the chosen property and format, and clicking an existing link
 * opens YOptionFabricateSelectLinkDialog to swap its property. Closing with OK is refused while
 * the template is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using PropertyInfo = ValleLia.Tools.PropertyInfo;

namespace ValleLia.Commands.Drawing {
	public partial class YOptionFabricateTextDialog : Form {
		public YOptionFabricateTextDialog() {
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// InitializeComponent must run first because it wires SelectedIndexChanged.
			// SetComboBox then selects index 1, which fires that handler and fills the format
			// combo for the systematic number.
			SetComboBox();
		}

		public string Format {
			get => this.richTextBoxString.StringFormat;
			set => this.richTextBoxString.StringFormat = value;
		}

		//プロパティの種類を選択するコンボボックスの追加
		protected void SetComboBox() {
			//系統名
			AddComboBox("Fabricate.SystematicName");
			//系統番号
			AddComboBox("Fabricate.SystematicNumber");
			//初期選択は２番目(系統番号)
			this.comboBoxWithUnit1.SelectedIndex = 1;
		}

		protected void AddComboBox(string propertyID) {
			PropertyInfo propertyInfo = ValleLia.Application.PropertyInfos[propertyID];
			this.comboBoxWithUnit1.Items.Add(new ComboMember(propertyInfo.Name, propertyID));
		}

		//プロパティの種類選択に対応する表示形式のコンボボックスの設定
		protected void SetFormatComboBox(string propertyID) {
			// Enabled is reset to true because an earlier property without a value list leaves the
			// combo disabled.
			this.comboBoxWithUnit2.Items.Clear();
			this.comboBoxWithUnit2.Enabled = true;

			//プロパティ情報から表示形式のコンボボックスを特定する
			string formatName = ValleLia.Application.PropertyInfos[propertyID].FormatID + "Title";
			// The list name is the property's FormatID followed by "Title". Entries named "a" are
			// skipped, and each added item shows Value and carries Name as its format code.
			List<ValueListItem> vtList = ValleLia.Application.ValueLists[formatName];

			if (vtList != null) {
				//指定の形式ではないものをComboBoxに追加する
				foreach (ValueListItem vti in vtList)
					if (vti.Name != "a")
						this.comboBoxWithUnit2.Items.Add(new ComboMember(vti.Value, vti.Name));
				this.comboBoxWithUnit2.SelectedIndex = 0;
			}
			else
				this.comboBoxWithUnit2.Enabled = false;
		}

		/// <summary>
		/// Example: property "Fabricate.SystematicNumber" with format code "x" gives
		/// {#Link#}:{#EntityID/#}:Fabricate.SystematicNumber:x:&lt;property name&gt;{#/Link#}. This
		/// is the same shape as the panel's default templates, which use an empty format code.
		/// </summary>
		protected string GetLinkText(string propertyID, string formatCode) {
			PropertyInfo propertyInfo = ValleLia.Application.PropertyInfos[propertyID];
			//リンクの終端
			const string breakCode = "{#/Link#}";
			//表示文字列
			string displayString = propertyInfo.Name;
			//propertyID":"表示形式":"表示文字列"
			//リンクはエンティティID
			string link = "{#Link#}:{#EntityID/#}:" + propertyID + ":" + formatCode + ":" + displayString + breakCode;

			return link;
		}

		// ダイアログを閉じるのを制御するための記述
		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing(e);

			// Only an OK close is checked, so Cancel closes even with an empty template.
			if (DialogResult == DialogResult.OK)
				if (string.IsNullOrEmpty(Format)) {
					ValleLia.Application.MessageBox.ShowError("内容が入力されていません。", Text);
					e.Cancel = true;
				}
		}

		public void AddComboBoxItem(string propertyID) {
			if (!string.IsNullOrEmpty(propertyID)) {
				AddComboBox(propertyID);
			}
		}

		private void comboBoxWithUnit1_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.comboBoxWithUnit1.SelectedIndex >= 0) {
				ComboMember cm = this.comboBoxWithUnit1.Items[this.comboBoxWithUnit1.SelectedIndex] as ComboMember;
				if (cm != null)
					SetFormatComboBox(cm.Data);
			}
		}

		private void buttonAdd_Click(object sender, EventArgs e) {
			// プロパティがない場合もあるため、選択の有無を確認する
			string propertyID = "";
			if (this.comboBoxWithUnit1.SelectedIndex >= 0) {
				ComboMember cm = this.comboBoxWithUnit1.Items[this.comboBoxWithUnit1.SelectedIndex] as ComboMember;
				if (cm != null)
					propertyID = cm.Data;
			}
			if (string.IsNullOrEmpty(propertyID))
				return;

			//フォーマットは空文字の場合がある
			string formatCode = "";
			// When the property has no value list, the second combo is empty and the link is
			// inserted with an empty format code.
			if (this.comboBoxWithUnit2.SelectedIndex >= 0) {
				ComboMember cm = this.comboBoxWithUnit2.Items[this.comboBoxWithUnit2.SelectedIndex] as ComboMember;
				if (cm != null)
					formatCode = cm.Data;
			}

			PropertyInfo propertyInfo = ValleLia.Application.PropertyInfos[propertyID];
			this.richTextBoxString.InsertValue("", "{#EntityID/#}", propertyID, formatCode, propertyInfo.Name);
		}

		private void richTextBoxString_LinkParameterClicked(object sender, EventArgs e) {

			//種類選択ダイアログのインスタンスの作成と設定
			YOptionFabricateSelectLinkDialog selectLinkDialog = new YOptionFabricateSelectLinkDialog(new List<string>() { "Fabricate.SystematicName", "Fabricate.SystematicNumber" });

			//sender はリンクテキストボックス
			TextLinkBox box = (TextLinkBox)sender;
			selectLinkDialog.PropertyID = box.onLinkPropertyID;
			
			// The replacement link always uses format code "a", the code that SetFormatComboBox
			// leaves out of the format list.
			if (ModalDialog.Show(selectLinkDialog, this) == DialogResult.OK && box != null) {
				//リンクをクリックしたテキストボックスの文字列を置き換える
				box.SetAtValue(box.onLinkIndex, "", "{#EntityID/#}", selectLinkDialog.PropertyID, "a", ValleLia.Application.PropertyInfos[selectLinkDialog.PropertyID].Name);
			}
		}


		#region Inner classes

		public class ComboMember  {
			public ComboMember(string name, string data) {
				this.Name = name;
				this.Data = data;
			}

			public string Name;

			public string Data;

			public override string ToString() {
				return Name;
			}
		}

		#endregion
	}
}
