/*
 * Drop-down picker for a steel section. The first box lists steel categories, passed to the
 * constructor as comma-separated short keys; the second lists the section sizes of the chosen
 * category. A fixed key table links short keys such as "L" or "H" to type names, and the value
 * list "SupportPartsSteelType" links type names to displayed names. The properties convert through
 * both in each direction. Every category change, whether by the user or by a setter, rebuilds the
 * size list and resets its selection to the first entry.
 */
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
	public class OptionSupportSelectionSteelSizeSelectDialog : System.Windows.Forms.Form
	{
		/// <summary>
		///Designerで使用する変数です。
		/// </summary>
		private Container components;
		private ValueBox steelCategoryValueBox;
		private ValueBox steelSizeValueBox;
		private ValueList steelTypeValueList;
		/// <summary>
		/// Sizes shown in steelSizeValueBox, in the same order, so a box index is also an index
		/// here. It holds clones, never the size table's own items.
		/// </summary>
		private List<SteelSizeTable.Item> steelTypeItems;
		/// <summary>
		/// Pairs of (short key, type name). The two private converters search it linearly in both
		/// directions.
		/// </summary>
		private List<Tuple<string, string>> steelTypeKeyList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="steelTypeKeys">鋼材種別</param>
		public OptionSupportSelectionSteelSizeSelectDialog(string steelTypeKeys)
		{
			// Windows フォーム デザイナでは、この呼び出しが必要です。
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// With no keys, or with no value list below, the constructor stops before the lists
			// are created and the boxes filled.
			if (string.IsNullOrEmpty(steelTypeKeys)) return;

			steelTypeValueList = Application.ValueLists["SupportPartsSteelType"];
			if (steelTypeValueList == null) return;

            steelTypeItems = new List<SteelSizeTable.Item>();

            steelTypeKeyList = new List<Tuple<string, string>>();
            steelTypeKeyList.Add(Tuple.Create("L", "SteelOfLType"));
            steelTypeKeyList.Add(Tuple.Create("[", "SteelOfCType"));
            steelTypeKeyList.Add(Tuple.Create("C", "SteelOfLipType"));
            steelTypeKeyList.Add(Tuple.Create("H", "SteelOfHType"));
            steelTypeKeyList.Add(Tuple.Create("PH", "SteelOfDactorType"));

            var icnNameList = new List<string>();
			this.steelCategoryValueBox.Clear();
			// Each key must be one of the five in the table. For example, "L,H" adds two items
			// with icons Cmd.General.SteelCreate.LType and Cmd.General.SteelCreate.HType, since
			// Substring(7) drops the leading "SteelOf".
			var lst = steelTypeKeys.Split(new char[] { ',' });
			for (int i = 0; i < lst.Length; i++) {
				var st = lst[i];
				var stt = SteelTypeKeyToSteelType(st);
				this.steelCategoryValueBox.Items.Add(steelTypeValueList.get_NameOfValue(stt));				// 項目追加
				icnNameList.Add("Cmd.General.SteelCreate." + stt.Substring(7));
			}
			this.steelCategoryValueBox.Images = Application.Images.GetSmallIcons(icnNameList.ToArray());	// アイコン読み込み
			this.steelCategoryValueBox.SelectedIndex = 0;													// 最初の項目を表示
            // Builds the size list for the first category explicitly, so the size box is filled
            // whether or not setting SelectedIndex raised the change handler.
            SetSteelSizeList(this.SelectedSteelTypeKey);
        }

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSupportSelectionSteelSizeSelectDialog));
            this.steelSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.steelCategoryValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // steelSizeValueBox
            // 
            resources.ApplyResources(this.steelSizeValueBox, "steelSizeValueBox");
            this.steelSizeValueBox.BoxOnly = true;
            this.steelSizeValueBox.Name = "steelSizeValueBox";
            this.steelSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // steelCategoryValueBox
            // 
            resources.ApplyResources(this.steelCategoryValueBox, "steelCategoryValueBox");
            this.steelCategoryValueBox.BoxOnly = true;
            this.steelCategoryValueBox.Name = "steelCategoryValueBox";
            this.steelCategoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.steelCategoryValueBox.SelectedIndexChanged += new System.EventHandler(this.SteelCategoryValueBox_SelectedIndexChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.steelSizeValueBox);
            this.Controls.Add(this.steelCategoryValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "OptionSupportSelectionSteelSizeSelectDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// 選択されている鋼材種別
		/// </summary>
		public string SelectedSteelTypeKey {
			// Converts the displayed name to a type name through the value list, then to a short
			// key. An unmatched name gives "".
			get {
				return SteelTypeToSteelTypeKey(this.steelTypeValueList.get_ValueOfName(this.steelCategoryValueBox.Value));
			}
			set {
				var value1 = this.steelTypeValueList.get_NameOfValue(SteelTypeKeyToSteelType(value));		// 値から名称を検索
				this.steelCategoryValueBox.Value = value1;													// 項目選択
				// Rebuilding resets the size selection to index 0, so set SelectedSteelSize only
				// after this property.
				SetSteelSizeList(value);																	// 選択された鋼材種別から該当の外断面リストを設定			
			}
		}

		/// <summary>
		/// 選択されている外断面
		/// </summary>
		public SteelSizeTable.Item SelectedSteelSize {
			get {
				var idx = steelSizeValueBox.SelectedIndex;
				// With no selection the first size is returned. The clone keeps callers from
				// editing the list entry.
				if (idx < 0) idx = 0;
				return this.steelTypeItems[idx].Clone();
			}
			set {
				// Null is ignored. Otherwise the first entry equal in B, H, T1 and T2 is selected,
				// or index 0 if none matches. In the L category the stored T2 is 0, so a value
				// with T1=6, T2=6 matches nothing and selects the first size.
				if (value == null) return;
				var idx = 0;
				for (int j = 0; j < steelTypeItems.Count; j++) {
					if (this.steelTypeItems[j].B != value.B) continue;
					if (this.steelTypeItems[j].H != value.H) continue;
					if (this.steelTypeItems[j].T1 != value.T1) continue;
					if (this.steelTypeItems[j].T2 != value.T2) continue;
					idx = j;
					break;
				}
				steelSizeValueBox.SelectedIndex = idx;
			}
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			// Registered as a drop-down while shown and removed again in OnClosed.
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
		}

		/// <summary>
		/// SendKeysでESCが送られると閉じる
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				Close();
				// Returning true stops further handling of the key; other keys keep the default
				// processing.
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// 選択された鋼材種別から該当の外断面リストを設定
		/// </summary>
		/// <param name="steelType">鋼材種別</param>
		private void SetSteelSizeList(string steelType) {
            // An empty key leaves the current list untouched. An unknown key clears it and adds
            // nothing.
            if (string.IsNullOrEmpty(steelType)) return;
            steelTypeItems.Clear();
            if (steelType == "L") {
                foreach (var itm in Application.SteelSizeTable.LTypeItems) {
                    // Only L sizes with equal thicknesses are kept, each cloned before T2 is
                    // zeroed so the shared table is not changed. For example, T1=6, T2=6 becomes
                    // T1=6, T2=0, while T1=6, T2=9 is skipped.
                    if (itm.T1 != itm.T2) continue;
                    var itm1 = itm.Clone();
                    itm1.T2 = 0;
                    steelTypeItems.Add(itm1);
                }
            } else if (steelType == "[") {
                steelTypeItems.AddRange(Application.SteelSizeTable.CTypeItems);
            } else if (steelType == "C") {
                steelTypeItems.AddRange(Application.SteelSizeTable.LipTypeItems);
            } else if (steelType == "H") {
                steelTypeItems.AddRange(Application.SteelSizeTable.HTypeItems);
            } else if (steelType == "PH") {
                steelTypeItems.AddRange(Application.SteelSizeTable.DactorTypeItems);
            }
            // Items added by AddRange are the table's own objects, so all are cloned here before
            // JIS is cleared below.
            steelTypeItems = steelTypeItems.Select(i => i.Clone()).ToList();
            this.steelSizeValueBox.Items.Clear();
            foreach (var item in this.steelTypeItems) {
                item.JIS = false;
                // Adds one display line per list item with JIS off, keeping box indexes aligned
                // with steelTypeItems.
                this.steelSizeValueBox.Items.Add(item.ToRoundString(false));
            }
			this.steelSizeValueBox.SelectedIndex = 0;													// 最初の項目を表示
		}

		/// <summary>
		/// 鋼材種別から鋼材種別キーに変換
		/// </summary>
		/// <param name="steelType">鋼材種別</param>
        private string SteelTypeToSteelTypeKey(string steelType) {
            // Reverse lookup in the key table. Null, empty or unknown type names give "".
            if (string.IsNullOrEmpty(steelType)) return "";
            foreach(var key in this.steelTypeKeyList) {
                if (key.Item2 != steelType) continue;
                return key.Item1;
            }
            return "";
        }

        /// <summary>
        /// 鋼材種別キーから鋼材種別に変換
        /// </summary>
        /// <param name="steelTypeKey">鋼材種別キー</param>
        private string SteelTypeKeyToSteelType(string steelTypeKey) {
            if (string.IsNullOrEmpty(steelTypeKey)) return "";
            foreach (var key in this.steelTypeKeyList) {
                if (key.Item1 != steelTypeKey) continue;
                return key.Item2;
            }
            return "";
        }

        /// <summary>
        /// 鋼材種別が変更されたとき.
        /// </summary>
        private void SteelCategoryValueBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Reads the newly displayed category and rebuilds the size list for it.
            SetSteelSizeList(this.SelectedSteelTypeKey);
        }
    }
}
