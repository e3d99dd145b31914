/*
 * Handles mapping for a panker duct part with a list of parts from the parts folder and a single
 * sub-set code text box. One code is kept for the whole control. No selection handler is attached,
 * so the text box does not follow the list. The code and the list index are saved and restored
 * under keys built from prmKey. GetSpotPartsParameters and SetSpotPartsParameters exchange only
 * that code through a SettingsProvider, and IsValid has nothing to check.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
	/// <summary> パンカー マッピングコントロール </summary>
	public class MappingDuctCtrlPanker : MappingPartsControl, Forms.IMoveFocusByEnterKey
	{
		/// <summary> コンストラクタ </summary>
		public MappingDuctCtrlPanker() : base()
		{
			// If building the controls fails, the partly built control is disposed before the
			// exception is rethrown.
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlPanker));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.partsListBox = new System.Windows.Forms.ListBox();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.partsSubSetCodeTextBox);
			this.groupBox3.Controls.Add(this.partsListBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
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
			// 
			// MappingDuctCtrlPanker
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Name = "MappingDuctCtrlPanker";
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion // Windows フォーム デザイナで生成されたコード

		#region MappingPartsControl インターフェイス

		/// <summary> コントロールの初期化処理を行います </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				// Lists every non-null part from the folder and selects index 0; the text box is
				// left as it is. An exception is swallowed and leaves the list as far as it had
				// been filled.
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
			}
			catch (Exception)
			{
				// do nothing
			}
			GC.KeepAlive(this);
		}

		/// <summary> パーツコードの入力パラメータの初期値を取得します </summary>
		public override Tools.SettingsProvider GetSpotPartsParameters()
		{
			var provider = new Tools.SettingsProvider();
			const string SUB_SET_CODE = "Parametric.略号";
			// Only the sub-set code is exchanged; there are no size values for this part.
			provider.set_String(SUB_SET_CODE, this.partsSubSetCodeTextBox.Text);
			GC.KeepAlive(this);
			return provider;
		}

		/// <summary> パーツコードの入力パラメータをこのオブジェクトに反映させます </summary>
		public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
		{
			const string SUB_SET_CODE = "Parametric.略号";
			// A missing key keeps the current text.
			this.partsSubSetCodeTextBox.Text = @params.GetString(SUB_SET_CODE, this.partsSubSetCodeTextBox.Text);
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
			// Returns true on the first list entry whose PartsID matches, after selecting it.
			// Returns false when the PartsID is null or no entry matches.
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
			Databases.PartsItem partsItem = this.GetPartsItem();

			const string subSetCodeKey = "略号";
			const string partsSubSetCodeKey = "SubSetCode";
			// Without a saved value, the default is the "略号" property of the part selected at this
			// moment, or the current text when no part is selected. This runs before the saved list
			// index is restored, so the default comes from the earlier selection.
			this.partsSubSetCodeTextBox.Text = Application.Parameters.GetString(prmKey + partsSubSetCodeKey, partsItem != null ? partsItem.GetPropertyValue(subSetCodeKey) : this.partsSubSetCodeTextBox.Text);

			const string listKey = "list";
			// An out-of-range index, such as the -1 saved when nothing was selected, leaves the
			// current selection unchanged.
			int list = Application.Parameters.GetInt32(prmKey + listKey, 0);
			if (list >= 0 && list < this.partsListBox.Items.Count)
				this.partsListBox.SelectedIndex = list;
			GC.KeepAlive(this);
		}

		/// <summary> コントロールの設定値をパラメータに保存します </summary>
		public override void UpdateParameters(string prmKey)
		{
			Databases.PartsItem partsItem = this.GetPartsItem();

			const string partsSubSetCodeKey = "SubSetCode";
			// Stored as prmKey + "SubSetCode", the same key AcquireParameters reads, so this is
			// one value for the control rather than one per part.
			Application.Parameters.set_String(prmKey + partsSubSetCodeKey, this.partsSubSetCodeTextBox.Text);

			const string listKey = "list";
			// SelectedIndex is -1 when nothing is selected, and AcquireParameters then ignores it.
			Application.Parameters.set_Int32(prmKey + listKey, this.partsListBox.SelectedIndex);
			GC.KeepAlive(this);
		}

		/// <summary> 入力値が妥当であるかをチェックします </summary>
		public override StringCollection IsValid()
		{
			// Always returns an empty collection, since the only input is the free-text code.
			StringCollection validateErrorList = new StringCollection();
			return validateErrorList;
		}

		#endregion // MappingPartsControl インターフェイス

		#region IMoveFocusByEnterKey インターフェイス

		public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
		{
			// Only the code text box takes part in Enter-key focus movement, under group 0.
			list.Add(this.partsSubSetCodeTextBox, 0);
			GC.KeepAlive(this);
		}

		#endregion // IMoveFocusByEnterKey インターフェイス

		#region 使用しているコントロール

		private System.Windows.Forms.GroupBox groupBox3;
		private Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
		private System.Windows.Forms.ListBox partsListBox;

		#endregion // 使用しているコントロール

		/// <summary> コンポーネント デザイナの変数です。 </summary>
		private System.ComponentModel.Container components;
	}
}
