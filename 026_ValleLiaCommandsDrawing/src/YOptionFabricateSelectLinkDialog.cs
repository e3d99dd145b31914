/*
 * Lets the user pick one property from a given list of property IDs, shows each property's display
 * name in a drop-down and returns the chosen ID through PropertyID. The constructor fills the
 * list, selects the first entry and allows the window to be resized only in width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing {

	public partial class YOptionFabricateSelectLinkDialog : Form {
		private List<string> propertyIDs;

		public YOptionFabricateSelectLinkDialog(List< string> propertyIDs) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// The minimum is the size after the font setup, and the maximum keeps that height with
			// a width of 1280 converted by DpiHelper, so only the width can grow.
			this.MinimumSize = this.Size;
			this.MaximumSize = new Size(DpiHelper.ToDevice(1280), this.Height);

			this.propertyIDs = propertyIDs;
			SetPropertyComboBox();
		}

		#region コンボボックス操作

		/// <summary>
		///  プロパティを示すIDの取得
		/// </summary>
		public string PropertyID {
			get {
				if (this.comboBoxWithHeadline1.SelectedIndex < 0)
					return "";

				return this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex];
			}
			set {
				// IndexOf yields -1 for an ID that is not in the list, and that value is passed on
				// as the index.
				this.comboBoxWithHeadline1.SelectedIndex = this.propertyIDs.IndexOf(value);
			}
		}

		//選択されているプロパティ情報を取得
		private PropertyInfo GetCurrentPropertyInfo() {
			if (this.comboBoxWithHeadline1.SelectedIndex < 0)
				return null;

			return ValleLia.Application.PropertyInfos[this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex]];
		}

		//プロパティリストの設定
		protected void SetPropertyComboBox() {
			// Names are added in propertyIDs order, so a combo index is also an index into
			// propertyIDs, which PropertyID relies on.
			foreach (string s in propertyIDs) {
				string name = ValleLia.Application.PropertyInfos[s].Name;
				this.comboBoxWithHeadline1.Items.Add(name);
			}
			this.comboBoxWithHeadline1.SelectedIndex = 0;
		}
		#endregion  //コンボボックス操作

		#region Inner classes
		private class ComboMember {
			public ComboMember(string name, string data) {
				this.Name = name;
				this.Data = data;
			}

			public string Name;

			public string Data;

			public string Explanation;	//普通何も代入されていない

			public override string ToString() {
				return Name;
			}
		}

		#endregion
	}
}
