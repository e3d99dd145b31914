/*
 * Asks for a sheet name in a fixed-border dialog with no icon or taskbar entry, and keeps it open
 * on OK while the name is empty or contains a backslash. SheetName reads and writes the text box
 * directly, so the caller can pre-fill it and read back what was typed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.ShortcutPanel
{
	/// <summary>
	/// シート追加ダイアログ
	/// </summary>
	public class AddSheetDialog : System.Windows.Forms.Form
	{
		private Controls.TextBoxWithHeadline nameTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.ComponentModel.Container components = null;

		public AddSheetDialog()
		{
			InitializeComponent();

			// Runs after InitializeComponent so that the controls the designer creates already
			// exist when the font setup is applied.
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSheetDialog));
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// nameTextBox
			// 			
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;			
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// AddSheetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.nameTextBox);			
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddSheetDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// シート名
		/// </summary>
		public string SheetName
		{
			get { return this.nameTextBox.Text; }
			set { this.nameTextBox.Text = value; }
		}
		
		/// <summary>
		/// アプリケーション定義のイベント ディスパッチャ
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// Only an OK result is checked, so Cancel or Escape closes without validation.
			if(this.DialogResult == DialogResult.OK)
			{
				if(string.IsNullOrEmpty(this.SheetName))
				{
					Application.MessageBox.ShowError("名前が入力されていません。", "ライブラリ");
					// Cancelling the close keeps the dialog open so the user can correct the name.
					e.Cancel = true;
				}
				else if(this.SheetName.Contains(@"\"))
				{
					Application.MessageBox.ShowError(@"「\」は使用できません。", "ライブラリ");
					e.Cancel = true;
				}
			}
		}
	}
}
