/*
 * Handles mapping for a gallery duct part: a list of parts from the parts folder, a sub-set code
 * text box whose value is kept separately for each part, and width and height boxes that are
 * enabled only while the size check box is checked. The code typed for each part is cached in
 * subSetCodeDictionary by ItemID. selectItemId remembers which part the text box currently shows,
 * so every selection change first stores the text under the old part and then loads the new one.
 * AcquireParameters and UpdateParameters move these values to and from Application.Parameters
 * under keys built from prmKey. GetSpotPartsParameters and SetSpotPartsParameters exchange them
 * through a SettingsProvider.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
	/// <summary> ギャラリー マッピングコントロール </summary>
	public class MappingDuctCtrlGallery : MappingPartsControl, Forms.IMoveFocusByEnterKey
	{
		/// <summary> コンストラクタ </summary>
		public MappingDuctCtrlGallery() : base()
		{
			// If building the controls fails, the partly built control is disposed before the
			// exception is rethrown.
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// Created after InitializeComponent; the selection handler and both parameter
				// methods index into it without a null check.
				this.subSetCodeDictionary = new Dictionary<string, string>();
			}
			catch (System.Exception)
			{
				base.Dispose(true);
				throw;
			}
		}

		#region IDisposable 実装

		/// <summary> 使用されているすべてのリソースをクリーンアップします。 </summary>
		/// <param name="disposing"> マネージ リソースが破棄される場合 true、破棄されない場合は false です。 </param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer components first; the finally block still disposes the base
			// even if that throws.
			if (disposing) {
				try
				{
					if (this.components != null) {
						this.components.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

		#endregion // IDisposable 実装

		#region Windows フォーム デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlGallery));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sizeCheckBox = new System.Windows.Forms.CheckBox();
			this.widthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.heightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.partsListBox = new System.Windows.Forms.ListBox();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.groupBox1);
			this.groupBox3.Controls.Add(this.partsSubSetCodeTextBox);
			this.groupBox3.Controls.Add(this.partsListBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.sizeCheckBox);
			this.groupBox1.Controls.Add(this.widthComboBox);
			this.groupBox1.Controls.Add(this.heightComboBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
			this.sizeCheckBox.Name = "sizeCheckBox";
			this.sizeCheckBox.UseVisualStyleBackColor = true;
			this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.SizeCheckBox_CheckedChanged);
			// 
			// widthComboBox
			// 
			resources.ApplyResources(this.widthComboBox, "widthComboBox");
			this.widthComboBox.Name = "widthComboBox";
			this.widthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.widthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// heightComboBox
			// 
			resources.ApplyResources(this.heightComboBox, "heightComboBox");
			this.heightComboBox.Name = "heightComboBox";
			this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// partsSubSetCodeTextBox
			// 
			resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
			this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
			// 
			// partsListBox
			// 
			resources.ApplyResources(this.partsListBox, "partsListBox");
			this.partsListBox.FormattingEnabled = true;
			this.partsListBox.Name = "partsListBox";
			this.partsListBox.SelectedIndexChanged += new System.EventHandler(this.PartsListBox_SelectedIndexChanged);
			// 
			// MappingDuctCtrlGallery
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Name = "MappingDuctCtrlGallery";
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion // Windows フォーム デザイナで生成されたコード

		#region MappingPartsControl インターフェイス

		/// <summary> コントロールの初期化処理を行います </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				// Clearing and refilling the list and then selecting index 0 raises
				// PartsListBox_SelectedIndexChanged. That handler fills the text box from the
				// first part's 略号 property when no code is cached for it.
				this.partsListBox.Items.Clear();
				var partsFolder = this.GetPartsFolder();
				if (partsFolder != null) {
					// 格納されているパーツファイルを列挙
					foreach (string itemID in partsFolder.ItemIDs) {
						var item = partsFolder.GetPartsItem(itemID);
						if (item != null)
							this.partsListBox.Items.Add(item);
					}
					// 初期値は0
					if (this.partsListBox.Items.Count > 0)
						this.partsListBox.SelectedIndex = 0;
				}
				// These calls sit in the same try block, so an exception while listing parts also
				// skips filling the size combo boxes.
				SetComboBoxItem(this.widthComboBox, "Gallery.Width");
				SetComboBoxItem(this.heightComboBox, "Gallery.Height");
			}
			catch (Exception)
			{
				// do nothing
			}
		}

		/// <summary> パーツコードの入力パラメータの初期値を取得します </summary>
		public override Tools.SettingsProvider GetSpotPartsParameters()
		{
			var provider = new Tools.SettingsProvider();
			const string SUB_SET_CODE = "Parametric.略号";
			provider.set_String(SUB_SET_CODE, this.partsSubSetCodeTextBox.Text);

			// The check box and the auto-size flag are inverse: checked means sizes are typed by
			// hand, so Checked=true gives flag 0 and writes false.
			byte fixedWidthFlag = (byte)(!this.sizeCheckBox.Checked ? 1 : 0);
			provider.set_Boolean("Parametric.サイズの自動取得", fixedWidthFlag == 1);

			const string WIDTH = "Parametric.W(幅)";
			provider.set_Double(WIDTH, this.widthComboBox.ValueDouble);

			const string HEIGHT = "Parametric.H(高さ)";
			provider.set_Double(HEIGHT, this.heightComboBox.ValueDouble);
			GC.KeepAlive(this);
			return provider;
		}

		/// <summary> パーツコードの入力パラメータをこのオブジェクトに反映させます </summary>
		public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
		{
			const string SUB_SET_CODE = "Parametric.略号";
			this.partsSubSetCodeTextBox.Text = @params.GetString(SUB_SET_CODE, this.partsSubSetCodeTextBox.Text);

			byte fixedWidthFlag = (byte)(!sizeCheckBox.Checked ? 1 : 0);
			// Reads the auto-size flag, using the current state as the default, and inverts it
			// back. A stored true leaves the box unchecked, and a missing key keeps the current
			// check.
			fixedWidthFlag = (byte)(!@params.GetBoolean("Parametric.サイズの自動取得", fixedWidthFlag == 1) ? 1 : 0);
			this.sizeCheckBox.Checked = fixedWidthFlag == 1;

			const string WIDTH = "Parametric.W(幅)";
			this.widthComboBox.ValueDouble = @params.GetDouble(WIDTH, this.widthComboBox.ValueDouble);

			const string HEIGHT = "Parametric.H(高さ)";
			this.heightComboBox.ValueDouble = @params.GetDouble(HEIGHT, this.heightComboBox.ValueDouble);
			GC.KeepAlive(this);
		}

		/// <summary> コントロールで設定したパーツ情報を取得します </summary>
		public override Databases.PartsItem GetPartsItem()
		{
			Databases.PartsItem partsItem = null;
			// Returns null when nothing is selected.
			if (this.partsListBox.SelectedItems.Count > 0) {
				partsItem = this.partsListBox.SelectedItems[0] as Databases.PartsItem;
			}
			GC.KeepAlive(this);
			return partsItem;
		}

		/// <summary> パーツ情報をコントロールに設定します </summary>
		public override bool SetPartsItem(Databases.PartsItem partsItem)
		{
			// Returns true on the first list entry whose PartsID matches, after selecting it,
			// which runs the selection handler. Returns false when the PartsID is null or no entry
			// matches.
			PartsID item = partsItem.PartsID;
			if (item != null) {
				// コントロールに格納されているパーツIDプロパティと合致する場合、選択状態にする
				for (int i = 0; i < this.partsListBox.Items.Count; i++) {
					if (item.IsEqual((this.partsListBox.Items[i] as Databases.PartsItem).PartsID)) {
						this.partsListBox.SelectedIndex = i;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary> 保存されたパラメータをコントロールに読み込みます </summary>
		public override void AcquireParameters(string prmKey)
		{
			this.widthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "WidthSize", this.widthComboBox.ValueDouble);
			this.heightComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "HeightSize", this.heightComboBox.ValueDouble);
			// Restoring the index runs the selection handler, which stores the current text under
			// the part shown before. An index out of range, such as the -1 saved when nothing was
			// selected, is ignored.
			int list = Application.Parameters.GetInt32(prmKey + "list", 0);
			if (list >= 0 && list < this.partsListBox.Items.Count)
				this.partsListBox.SelectedIndex = list;
			for (int i = 0; i < this.partsListBox.Items.Count; i++) {
				var partsItem = this.partsListBox.Items[i] as Databases.PartsItem;
				string subSetCode = null;
				string key = partsItem.ItemID;
				// A saved code replaces the cached one for each part, but only the part selected
				// now has it shown in the text box.
				if (Application.Parameters.GetValue(prmKey + "SubSetCode." + key, ref subSetCode)) {
					this.subSetCodeDictionary[partsItem.ItemID] = subSetCode;
					if (i == this.partsListBox.SelectedIndex) this.partsSubSetCodeTextBox.Text = subSetCode;
				}
			}
			// Called directly so that the combo boxes' enabled state matches the check box even
			// when Checked did not change.
			SizeCheckBox_CheckedChanged(this, null);
		}

		/// <summary> コントロールの設定値をパラメータに保存します </summary>
		public override void UpdateParameters(string prmKey)
		{
			Application.Parameters.set_Double(prmKey + "WidthSize", this.widthComboBox.ValueDouble);
			Application.Parameters.set_Double(prmKey + "HeightSize", this.heightComboBox.ValueDouble);
			Application.Parameters.set_Int32(prmKey + "list", this.partsListBox.SelectedIndex);
			// Caches the text box for the part shown now, so edits made since the last selection
			// change are saved too.
			if (null!=this.selectItemId) {
				string key = this.selectItemId;
				this.subSetCodeDictionary[key] = this.partsSubSetCodeTextBox.Text;
			}
			// Each cached code is written to prmKey + "SubSetCode." + ItemID; for example, prmKey
			// "X." and item "A1" give "X.SubSetCode.A1". Null entries are skipped.
			foreach (var key in this.subSetCodeDictionary.Keys) {
				var val = this.subSetCodeDictionary[key];
				if (val != null) {
					Application.Parameters.set_String(prmKey + "SubSetCode." + key, val);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary> 入力値が妥当であるかをチェックします </summary>
		public override StringCollection IsValid()
		{
			StringCollection validateErrorList = new StringCollection();
			// Width and height are checked whether or not the size check box is checked. An empty
			// text or a value of 0 or less adds the field label to the error list.
			if (string.IsNullOrEmpty(this.widthComboBox.Text) || this.widthComboBox.ValueDouble <= 0)
				validateErrorList.Add("W(幅)");
			if (string.IsNullOrEmpty(this.heightComboBox.Text) || this.heightComboBox.ValueDouble <= 0)
				validateErrorList.Add("H(高さ)");
			GC.KeepAlive(this);
			return validateErrorList;
		}

		#endregion // MappingPartsControl インターフェイス

		#region IMoveFocusByEnterKey インターフェイス

		public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
		{
			// Registers the three input boxes in this order, all under group 0.
			list.Add(this.partsSubSetCodeTextBox, 0);
			list.Add(this.widthComboBox, 0);
			list.Add(this.heightComboBox, 0);
			GC.KeepAlive(this);
		}

		#endregion // IMoveFocusByEnterKey インターフェイス

		#region このオブジェクトのメソッド

		void SizeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			bool fixedWidth = this.sizeCheckBox.Checked;
			// Checked means manual sizing, so the width and height boxes can be edited only then.
			this.widthComboBox.Enabled = fixedWidth;
			this.heightComboBox.Enabled = fixedWidth;
			GC.KeepAlive(this);
		}

		void PartsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Saves the text under the part shown until now before switching to the new part.
			if (null!=this.selectItemId) {
				string key = this.selectItemId;
				this.subSetCodeDictionary[key] = this.partsSubSetCodeTextBox.Text;
			}
			var  partsItem = this.GetPartsItem();
			if (partsItem == null)
				return;
			var id = partsItem.ItemID;
			this.selectItemId = id;
			// A part seen for the first time is seeded from its 略号 property. If that is null, no
			// entry is made and the text box keeps its current text.
			if (!this.subSetCodeDictionary.ContainsKey(id)) {
				string subSetCode = partsItem.GetPropertyValue("略号");
				if (subSetCode != null) {
					this.subSetCodeDictionary[this.selectItemId] = subSetCode;
				}
			}
			if(this.subSetCodeDictionary.ContainsKey(this.selectItemId))
				this.partsSubSetCodeTextBox.Text = this.subSetCodeDictionary[this.selectItemId];
			GC.KeepAlive(this);
		}
		
		#endregion // このオブジェクトのメソッド

		#region 使用しているコントロール

		private System.Windows.Forms.GroupBox groupBox3;
		private Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
		private System.Windows.Forms.ListBox partsListBox;
		private Forms.Controls.ComboBoxWithHeadline widthComboBox;
		private Forms.Controls.ComboBoxWithHeadline heightComboBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox sizeCheckBox;

		#endregion // 使用しているコントロール

		/// <summary> コンポーネント デザイナの変数です。 </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Sub-set code for each part, keyed by ItemID. It is filled on selection, from saved
		/// parameters and from the text box.
		/// </summary>
		private System.Collections.Generic.Dictionary<String, String> subSetCodeDictionary;
		/// <summary>
		/// ItemID of the part whose code the text box shows; it stays null until the first
		/// selection that yields a part.
		/// </summary>
		private string selectItemId;
	}
}
