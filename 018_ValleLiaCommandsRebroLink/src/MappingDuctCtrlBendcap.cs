/*
 * A Windows Forms panel for choosing a bend-cap duct part. Three radio buttons pick one of three
 * part kinds, the list box is refilled from the parts cache for that kind, and a text box shows a
 * "略号" code that is kept separately for each kind. RadioButton_CheckedChanged does the refill and
 * swaps the codes in and out of the text box, using radioButtonSelectIndex to send edited text
 * back to the kind shown last. AcquireParameters restores the kind, the list index and the three
 * codes from Parameters under a key prefix, and UpdateParameters writes them back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Commands.DWGdirect;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.RebroLink {
	/// <summary>
	/// Description of MappingDuctCtrlBendcap.
	/// </summary>
	public class MappingDuctCtrlBendcap : MappingPartsControl, IMoveFocusByEnterKey {
		private System.ComponentModel.Container components;
		/// <summary>
		/// Per-kind codes. Null means no code is known yet; the handler then fills the field from
		/// the first listed part's "略号" property when that kind is shown.
		/// </summary>
		string subSetCodeCircle;
		string subSetCodeDeep;
		string subSetCodeNoHood;
		/// <summary>
		/// 0, 1 or 2 for the kind whose code is in the text box; -1 before any kind has been shown.
		/// </summary>
		int radioButtonSelectIndex;
		
		public MappingDuctCtrlBendcap() {
			try {
				//
				// The InitializeComponent() call is required for Windows Forms designer support.
				//
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				
				// Starting at -1 stops the first radio switch from copying the text box into any
				// code field.
				radioButtonSelectIndex = -1;
			}
			catch (Exception) {
				throw;
			}
        }

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Lists every non-null item of GetPartsFolder and selects the first. Exceptions are caught
        /// and ignored, so the list can stay partly filled.
        /// </summary>
        public override void OnInitializeCtrl() {
			try {
				partsListBox.Items.Clear();
				
				PartsFolder partsFolder = GetPartsFolder();
				if (partsFolder != null) {
					PartsItem partsItem;
					foreach (string ID in partsFolder.ItemIDs) {
						partsItem = partsFolder.GetPartsItem(ID);
						if (partsItem == null) {
							continue;
						}
						partsListBox.Items.Add(partsItem);
					}
					if (partsListBox.Items.Count > 0) {
						partsListBox.SelectedIndex = 0;
					}
				}
			}
			catch (Exception) {
			}
		}
		public override SettingsProvider GetSpotPartsParameters() {
			SettingsProvider param = new SettingsProvider();
			// 略号
			string key = "Parametric.略号";
			param.set_String(key, partsSubSetCodeTextBox.Text);
			
			return param;
		}
		public override void SetSpotPartsParameters(SettingsProvider param) {
			// 略号
			string key = "Parametric.略号";
			// The current text is the default, so a missing key leaves the box unchanged.
			partsSubSetCodeTextBox.Text = param.GetString(key, partsSubSetCodeTextBox.Text);
		}

		/// <summary>
		/// Returns null when nothing is selected or the selection is not a PartsItem.
		/// </summary>
		public override PartsItem GetPartsItem() {
			PartsItem partsItem = null;
			// 部品リストボックスのオブジェクトを取得
			if (partsListBox.SelectedItems.Count > 0) {
				partsItem = partsListBox.SelectedItems[0] as PartsItem;
			}
			return partsItem;
		}
		/// <summary>
		/// partsItem must not be null, since its PartsID is read at once.
		/// </summary>
		public override bool SetPartsItem(PartsItem partsItem) {
			// 区分のチェック
			PartsID ID = partsItem.PartsID;
			if (ID != null) {
				// Setting Checked raises CheckedChanged, which rebuilds the list for the new kind
				// before the search below runs.
				cfRadioButton.Checked = ID.IsBendcapCircle();
				dfRadioButton.Checked = ID.IsBendcapDeep();
			}
			if (!cfRadioButton.Checked && !dfRadioButton.Checked) {
				nfRadioButton.Checked = true;
			}
			RadioButton_CheckedChanged(this, null);
			
			// ダクト部品の種類のチェック
			if (ID != null) {
				// Returns true when an entry with an equal ID is found and selected; returns false
				// when ID is null or nothing matches.
				for (int count = 0; count < partsListBox.Items.Count; count++) {
					if (ID.IsEqual((partsListBox.Items[count] as PartsItem).PartsID)) {
						partsListBox.SelectedIndex = count;
						return true;
					}
				}
			}
			return false;
		}
		public override void AcquireParameters(string prmKey) {
			// 略号
			string cfKey = "SubSetCode.Circle";
			// The codes are read before the radio buttons are set, so the handler fired by the
			// check shows the stored code and does not fall back to the part's own.
			this.subSetCodeCircle = Parameters.GetString(prmKey + cfKey, null);
			
			string dfKey = "SubSetCode.Deep";
			this.subSetCodeDeep = Parameters.GetString(prmKey + dfKey, null);
			
			string nfKey = "SubSetCode.NoHood";
			this.subSetCodeNoHood = Parameters.GetString(prmKey + nfKey, null);
			
			string kubunKey = "radioNo";
			int partsKubun = Parameters.GetInt32(prmKey + kubunKey, 0);
			// Example: 1 checks df, 2 checks nf, and any other value, 0 included, checks cf.
			if (partsKubun == 1) {
				dfRadioButton.Checked = true;
			}
			else if (partsKubun == 2) {
				nfRadioButton.Checked = true;
			}
			else {
				cfRadioButton.Checked = true;
			}
			
			// 部品の種類
			string listKey = "list";
			int listIndex = Parameters.GetInt32(prmKey + listKey, 0);
			// The index applies to the list rebuilt for the restored kind. A value out of range,
			// such as a saved -1, is ignored.
			if (0 <= listIndex && listIndex < partsListBox.Items.Count) {
				partsListBox.SelectedIndex = listIndex;
			}
		}
		public override void UpdateParameters(string prmKey) {
			// 区分
			int partsKubun = (dfRadioButton.Checked ? 1 : 0);
			// Example: df gives 1, nf overrides it with 2, and cf leaves 0.
			partsKubun = (nfRadioButton.Checked ? 2 : partsKubun);
			
			string kubunKey = "radioNo";
			Parameters.set_Int32(prmKey + kubunKey, partsKubun);

			// 部品の種類
			string listKey = "list";
			Parameters.set_Int32(prmKey + listKey, partsListBox.SelectedIndex);
			
			// 略号を保持
			if (cfRadioButton.Checked) {
				subSetCodeCircle = partsSubSetCodeTextBox.Text;
			}
			else if (dfRadioButton.Checked) {
				subSetCodeDeep = partsSubSetCodeTextBox.Text;
			}
			else {
				subSetCodeNoHood = partsSubSetCodeTextBox.Text;
			}
			// Null codes are not written, so any stored value under that key is kept.
			if (subSetCodeCircle != null) {
				string key = "SubSetCode.Circle";
				Parameters.set_String(prmKey + key, subSetCodeCircle);
			}
			if (subSetCodeDeep != null) {
				string key = "SubSetCode.Deep";
				Parameters.set_String(prmKey + key, subSetCodeDeep);
			}
			if (subSetCodeNoHood != null) {
				string key = "SubSetCode.NoHood";
				Parameters.set_String(prmKey + key, subSetCodeNoHood);
			}
		}
		public override StringCollection IsValid() {
			// ダイアログボックスのOKボタン実行時のチェック
			StringCollection sc = new StringCollection();
			// なし
			return sc;
		}

		#region IMoveFocusByEnterKey implementation

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(this.partsSubSetCodeTextBox, 0);
		}

		#endregion
		#region RadioButton
		/// <summary>
		/// 区分の切り替え
		/// </summary>
		void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton radio = sender as RadioButton;
			// Both the unchecked and the newly checked button raise this event; only the checked
			// one acts, so one switch rebuilds the list once.
			if (radio != null && radio.Checked) {
				// リストボックスを再構築
				partsListBox.Items.Clear();
				PartsID partsKindID = null;
				if (cfRadioButton.Checked) {
					partsKindID = PartsID.GetBendcapCirclePartsID();
				}
				else if (dfRadioButton.Checked) {
					partsKindID = PartsID.GetBendcapDeepPartsID();
				}
				else if (nfRadioButton.Checked) {
					partsKindID = PartsID.GetBendcapNonePartsID();
				}
				
				SpotPartsTreeLanguage language = SelectedLanguage;
				// For a language other than the default, the kind ID is mapped to that language's
				// ID.
				if (language != Application.SpotPartsTreeDefaultLanguage) {
					partsKindID = partsKindID.GetPartsIDByLanguage(language);
				}
				// パーツデータベース
				PartsFolder partsFolder = PartsCache.GetPartsFolder(Database, partsKindID);
				if (partsFolder != null) {
					foreach (string ID in partsFolder.ItemIDs) {
						PartsItem partsItem = partsFolder.GetPartsItem(ID);
						if (partsItem == null) {
							continue;
						}
						partsListBox.Items.Add(partsItem);
					}
					if (partsListBox.Items.Count > 0) {
						partsListBox.SelectedIndices.Add(0);
					}
				}
				
				// 略号を保持
				if (radioButtonSelectIndex == 0) {
					if (subSetCodeCircle != null) {
						subSetCodeCircle = partsSubSetCodeTextBox.Text;
					}
				}
				else if (radioButtonSelectIndex == 1) {
					if (subSetCodeDeep != null) {
						subSetCodeDeep = partsSubSetCodeTextBox.Text;
					}
				}
				else if (radioButtonSelectIndex == 2) {
					if (subSetCodeNoHood != null) {
						subSetCodeNoHood = partsSubSetCodeTextBox.Text;
					}
				}
				// The first item of the rebuilt list supplies the default code.
				PartsItem partsItem2 = GetPartsItem();
				// 未設定の場合は部品の略号を使用
				if (cfRadioButton.Checked) {
					if (subSetCodeCircle == null && partsItem2 != null) {
						subSetCodeCircle = partsItem2.GetPropertyValue("略号");
					}
					partsSubSetCodeTextBox.Text = subSetCodeCircle;
					radioButtonSelectIndex = 0;
				}
				else if (dfRadioButton.Checked) {
					if (subSetCodeDeep == null && partsItem2 != null) {
						subSetCodeDeep = partsItem2.GetPropertyValue("略号");
					}
					partsSubSetCodeTextBox.Text = subSetCodeDeep;
					radioButtonSelectIndex = 1;
				}
				else {
					if (subSetCodeNoHood == null && partsItem2 != null) {
						subSetCodeNoHood = partsItem2.GetPropertyValue("略号");
					}
					partsSubSetCodeTextBox.Text = subSetCodeNoHood;
					radioButtonSelectIndex = 2;
				}
			}
		}
		#endregion


		/// <summary>
		/// Designer layout. All three radio buttons share RadioButton_CheckedChanged.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlBendcap));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.cfRadioButton = new System.Windows.Forms.RadioButton();
			this.partsListBox = new System.Windows.Forms.ListBox();
			this.dfRadioButton = new System.Windows.Forms.RadioButton();
			this.nfRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.partsSubSetCodeTextBox);
			this.groupBox3.Controls.Add(this.cfRadioButton);
			this.groupBox3.Controls.Add(this.partsListBox);
			this.groupBox3.Controls.Add(this.dfRadioButton);
			this.groupBox3.Controls.Add(this.nfRadioButton);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// partsSubSetCodeTextBox
			// 
			resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
			this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
			// 
			// cfRadioButton
			// 
			resources.ApplyResources(this.cfRadioButton, "cfRadioButton");
			this.cfRadioButton.Name = "cfRadioButton";
			this.cfRadioButton.TabStop = true;
			this.cfRadioButton.UseVisualStyleBackColor = true;
			this.cfRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// partsListBox
			// 
			resources.ApplyResources(this.partsListBox, "partsListBox");
			this.partsListBox.FormattingEnabled = true;
			this.partsListBox.Name = "partsListBox";
			// 
			// dfRadioButton
			// 
			resources.ApplyResources(this.dfRadioButton, "dfRadioButton");
			this.dfRadioButton.Name = "dfRadioButton";
			this.dfRadioButton.TabStop = true;
			this.dfRadioButton.UseVisualStyleBackColor = true;
			this.dfRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// nfRadioButton
			// 
			resources.ApplyResources(this.nfRadioButton, "nfRadioButton");
			this.nfRadioButton.Name = "nfRadioButton";
			this.nfRadioButton.TabStop = true;
			this.nfRadioButton.UseVisualStyleBackColor = true;
			this.nfRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// MappingDuctCtrlBendcap
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Name = "MappingDuctCtrlBendcap";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		private GroupBox groupBox3;
		private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
		private RadioButton cfRadioButton;
		private ListBox partsListBox;
		private RadioButton dfRadioButton;
		private RadioButton nfRadioButton;
	}
}
