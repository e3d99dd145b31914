/*
 * A modal form for renaming a system, prefilled with the old name and checked against the names
 * already in use. The OK handler chooses the result. An empty name shows an error and keeps the
 * form open. An unchanged name closes as Cancel. A name that is already used shows an error and
 * keeps the form open. Any other name closes as OK, and the caller reads it from SystematicName.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms;

namespace ValleLia.Commands.Drawing {
	//***********************************************************************************
	//
	//	<<クラス>>
	//		FabricateNumberingSetNameDialog
	//
	//***********************************************************************************
	/// <summary>
	/// 系统名称设置对话框
	/// </summary>
	public class FabricateNumberingSetNameDialog : System.Windows.Forms.Form, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label nameLabel;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline;
		private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;

		private System.ComponentModel.Container components = null;
		private string oldName = null;
		/// <summary>
		/// Names to check against. The old name is caught by the earlier check, so its presence
		/// here does not raise an error.
		/// </summary>
		private string[] names = null;

		public FabricateNumberingSetNameDialog(string[] names, string oldName) {
			//
			// Windows フォーム デザイナ サポートに必須です。
			//
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			this.names = names;
			this.oldName = oldName;
			SystematicName = oldName;
		}

		/// <summary> 
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region GUI Initialization

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Drawing.FabricateNumberingSetNameDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.textBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.SuspendLayout();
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
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// textBoxWithHeadline
			// 
			resources.ApplyResources(this.textBoxWithHeadline, "textBoxWithHeadline");
			this.textBoxWithHeadline.Name = "textBoxWithHeadline";
			// 
			// FabricateNumberingSetNameDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.textBoxWithHeadline);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FabricateNumberingSetNameDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Public Properties

		public string SystematicName {
			set {
				this.textBoxWithHeadline.Text = value;
			}
			get {
				return (this.textBoxWithHeadline.Text);
			}
		}

		#endregion

		#region IMoveFocusByEnterKey メンバ

		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) {
			// Enter-key focus movement ends on the OK button.
			list.SetEndFocusControl(this.okButton);
		}

		#endregion

		private void okButton_Click(object sender, System.EventArgs e) {

			if (String.IsNullOrEmpty(SystematicName)) {
                ValleLia.Application.MessageBox.ShowError("未输入系统名称。");
				// The OK button has no DialogResult of its own, so setting None here keeps the
				// modal form open.
				this.DialogResult = DialogResult.None;
			}
			else if (this.oldName == SystematicName) {
				// An unchanged name closes as Cancel, so the caller skips the rename.
				this.DialogResult = DialogResult.Cancel;
			}
			else {
				// The comparison is exact and case-sensitive, so "a" and "A" count as different
				// names.
				foreach (string name in this.names) {
					if (name == SystematicName) {
                        ValleLia.Application.MessageBox.ShowError("该系统名称已在使用中。");
						this.DialogResult = DialogResult.None;
						return;
					}
				}
				this.DialogResult = DialogResult.OK;
			}

		}
	}
}
