/*
 * Lets the user choose where loaded markers go, either into a new tab named in the text box or
 * into an existing tab picked from a drop-down. The last choice is kept in the application
 * parameter "Drawing.MarkerLoadDialog.NewTab", which the constructor reads and FormClosing writes.
 * On OK in new-tab mode, FormClosing checks the name against the existing tab list and keeps the
 * form open on a bad name. TabName and IsNewTab report the result.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 図面マーカー読み込み先タブの選択ダイアログ
	/// </summary>
	public class MarkerLoadDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton radioButtonNewTab;
		private System.Windows.Forms.RadioButton radioButtonAddToTab;
		private System.Windows.Forms.TextBox textBoxNewTabName;
		private System.Windows.Forms.ComboBox comboBoxTabNames;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This is a copy of the existing tab names, used only by FormClosing to reject a new name
		/// that is already taken.
		/// </summary>
		private StringCollection tabNames;

		/// <summary>
		/// MarkerLoadDialog コンストラクタ
		/// </summary>
		/// <param name="tabNames"> タブ名配列</param>
		/// <param name="selectIndex">選択タブインデックス</param>
		/// <param name="defaultTabName">新規に作成する場合のタブ名</param>
		public MarkerLoadDialog(string[] tabNames, int selectIndex, string defaultTabName)
		{
			bool initSuccessful = false;
			
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				textBoxNewTabName.Text = defaultTabName;
				
				this.tabNames = new StringCollection();
				// With no existing tabs there is nothing to add to. New-tab mode is forced, the
				// stored preference is not read, and the add option is disabled.
				if (tabNames.Length > 0)
				{
					comboBoxTabNames.Items.AddRange(tabNames);
					// selectIndex must be -1 or a valid index into tabNames; any other value makes
					// the setter throw, and the finally block then disposes the form.
					comboBoxTabNames.SelectedIndex = selectIndex;
					
					this.tabNames.AddRange(tabNames);
					
					// This reuses the mode chosen last time, and defaults to new tab when no value
					// has been stored.
					bool useparam = Application.Parameters.GetBoolean("Drawing.MarkerLoadDialog.NewTab", true);
					radioButtonNewTab.Checked = useparam;
					radioButtonAddToTab.Checked = !(useparam);
				}
				else
				{
					radioButtonNewTab.Checked = true;
					radioButtonAddToTab.Checked = false;
					radioButtonAddToTab.Enabled = false;
					
				}
				initSuccessful = true;
			} finally {
				if (initSuccessful == false)
					Dispose();
			}
		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerLoadDialog));
			this.radioButtonNewTab = new System.Windows.Forms.RadioButton();
			this.radioButtonAddToTab = new System.Windows.Forms.RadioButton();
			this.textBoxNewTabName = new System.Windows.Forms.TextBox();
			this.comboBoxTabNames = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radioButtonNewTab
			// 
			resources.ApplyResources(this.radioButtonNewTab, "radioButtonNewTab");
			this.radioButtonNewTab.Checked = true;
			this.radioButtonNewTab.Name = "radioButtonNewTab";
			this.radioButtonNewTab.TabStop = true;
			this.radioButtonNewTab.UseVisualStyleBackColor = true;
			this.radioButtonNewTab.CheckedChanged += new System.EventHandler(this.RadioButtonNewTab_CheckedChanged);
			// 
			// radioButtonAddToTab
			// 
			resources.ApplyResources(this.radioButtonAddToTab, "radioButtonAddToTab");
			this.radioButtonAddToTab.Name = "radioButtonAddToTab";
			this.radioButtonAddToTab.UseVisualStyleBackColor = true;
			// 
			// textBoxNewTabName
			// 
			resources.ApplyResources(this.textBoxNewTabName, "textBoxNewTabName");
			this.textBoxNewTabName.Name = "textBoxNewTabName";
			// 
			// comboBoxTabNames
			// 
			resources.ApplyResources(this.comboBoxTabNames, "comboBoxTabNames");
			this.comboBoxTabNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTabNames.FormattingEnabled = true;
			this.comboBoxTabNames.Name = "comboBoxTabNames";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// MarkerLoadDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.comboBoxTabNames);
			this.Controls.Add(this.textBoxNewTabName);
			this.Controls.Add(this.radioButtonAddToTab);
			this.Controls.Add(this.radioButtonNewTab);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerLoadDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MarkerLoadDialog_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region Implementation

		#endregion // Implementation
		
		/// <summary>
		/// タブ名選択用のコンボボックスのタブ名
		/// </summary>
		public string TabName
		{
			get {
				if (radioButtonNewTab.Checked)
				{
					// Surrounding blanks are dropped here, so a name of only spaces comes back
					// empty and fails the closing check.
					return textBoxNewTabName.Text.Trim();
				}
				else
				{
					// This returns null when nothing is selected in the drop-down.
					return comboBoxTabNames.SelectedItem as string;
				}
			}
		}
		
		
		/// <summary>
		/// タブの選択モード
		/// </summary>
		public bool IsNewTab
		{
			get {
				
				return radioButtonNewTab.Checked;
				
			}
		}
		
		private void MarkerLoadDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// The name is checked only when the user confirms in new-tab mode; Cancel and
			// add-to-tab mode close without checks. The checks run in order and report the first
			// failure: the name is empty after trimming, it exactly matches an existing name
			// (case-sensitive), or it contains '|'.
			if (DialogResult == DialogResult.OK && radioButtonNewTab.Checked) {
				string message = null;
				if (string.IsNullOrEmpty(TabName)) {
					message = "タブ名を入力してください。";
				} else if (tabNames.Contains(TabName)) {
					message = "すでに同じ名前が存在します。";
				} else if (TabName.Contains("|")) {
					message = "タブ名に'|'は使用できません。";
				}
				if (!string.IsNullOrEmpty(message)) {
					ValleLia.Application.MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
					return;
				}
			}
			// This line is reached on every close that is not blocked, Cancel included, so the
			// mode is stored even if the user backs out. A close stopped by validation returns
			// before this point and stores nothing.
			string mode="Drawing.MarkerLoadDialog.NewTab";
			Application.Parameters.set_Boolean(mode, radioButtonNewTab.Checked);
			
		}
		
		private void RadioButtonNewTab_CheckedChanged(object sender, System.EventArgs e)
		{
			// The text box is usable only in new-tab mode and the drop-down only in add-to-tab
			// mode.
			textBoxNewTabName.Enabled = radioButtonNewTab.Checked;
			comboBoxTabNames.Enabled = !radioButtonNewTab.Checked;
			
		}
		
	}
}
