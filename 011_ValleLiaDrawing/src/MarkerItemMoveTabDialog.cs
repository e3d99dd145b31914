/*
 * Shows a fixed-size picker that lists the given tab names in a drop-down with the current tab
 * preselected. Once the caller has shown it, the chosen name is read back through TabName. OK and
 * Cancel set the dialog result themselves, and the form maps Enter and Esc to them.
 */
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 図面マーカー管理情報ダイアログのタブ名選択ダイアログ
	/// </summary>
	public class MarkerItemMoveTabDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxTabNames;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// MarkerItemMoveTabDialog コンストラクタ
		/// </summary>
		/// <param name="tabNames">タブ名一覧</param>
		/// <param name="currentTabName">現在のタブ名</param>
		public MarkerItemMoveTabDialog(StringCollection tabNames, string currentTabName)
		{
			// The flag becomes true only after every setup step has run. If any step throws, the
			// finally block disposes the half-built form and the exception still propagates.
			bool initSuccessful = false;
			
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				comboBoxTabNames.Items.AddRange(tabNames);
				comboBoxTabNames.SelectedItem = currentTabName;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerItemMoveTabDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboBoxTabNames = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// comboBoxTabNames
			// 
			this.comboBoxTabNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxTabNames, "comboBoxTabNames");
			this.comboBoxTabNames.Name = "comboBoxTabNames";
			// 
			// MarkerItemMoveTabDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.comboBoxTabNames);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerItemMoveTabDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region Implementation

		#endregion // Implementation

		
		/// <summary>
		/// 選択されたタブ名
		/// </summary>
		public string TabName
		{
			get {
				
				// The drop-down style is DropDownList, so no free text can be typed and Text is
				// the selected entry's text; callers read it after OK.
				return comboBoxTabNames.Text;
				
			}
			
		}
	}
}
