/*
 * Shows six shortcut fields (ID, argument, name, group, image key and user image key) as plain
 * text boxes in a resource-defined layout. Each property reads or writes its box's Text directly,
 * with no checks or conversion. The caller sets the values before showing the dialog and reads
 * back whatever is in the boxes afterwards.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms.ShortcutPanel
{
	/// <summary>
	/// ショートカットプロパティダイアログ
	/// </summary>
	public class ShortcutPropertyDialog : System.Windows.Forms.Form
	{
		private Controls.TextBoxWithHeadline idTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private Controls.TextBoxWithHeadline argTextBox;
		private Controls.TextBoxWithHeadline nameTextBox;
		private Controls.TextBoxWithHeadline groupTextBox;
		private Controls.TextBoxWithHeadline imageTextBox;
		private Controls.TextBoxWithHeadline userImageTextBox;
		private System.ComponentModel.Container components = null;

		public ShortcutPropertyDialog()
		{
			// Unlike the other two dialogs, this one applies no default font setup and keeps the
			// border style that comes from the resources.
			InitializeComponent();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShortcutPropertyDialog));
			this.idTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.argTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.imageTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.userImageTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.SuspendLayout();			
			// 
			// idTextBox
			// 			
			resources.ApplyResources(this.idTextBox, "idTextBox");
			this.idTextBox.Name = "idTextBox";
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
			// argTextBox
			// 			
			resources.ApplyResources(this.argTextBox, "argTextBox");
			this.argTextBox.Name = "argTextBox";			
			// 
			// nameTextBox
			//			
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";			
			// 
			// groupTextBox
			//			
			resources.ApplyResources(this.groupTextBox, "groupTextBox");
			this.groupTextBox.Name = "groupTextBox";			
			// 
			// imageTextBox
			// 
			resources.ApplyResources(this.imageTextBox, "imageTextBox");
			this.imageTextBox.Name = "imageTextBox";			
			// 
			// userImageTextBox
			// 			
			resources.ApplyResources(this.userImageTextBox, "userImageTextBox");
			this.userImageTextBox.Name = "userImageTextBox";			
			// 
			// ShortcutPropertyDialog
			// 
			resources.ApplyResources(this, "$this");			
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.userImageTextBox);
			this.Controls.Add(this.imageTextBox);
			this.Controls.Add(this.groupTextBox);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.argTextBox);			
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.idTextBox);						
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShortcutPropertyDialog";			
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// コマンドID
		/// </summary>
		public string InfoID
		{
			// Writes go straight to the box and reads return its current text, so an edit is
			// visible as soon as it is typed.
			get{ return this.idTextBox.Text; }
			set{ this.idTextBox.Text = value; }
		}

		/// <summary>
		/// 引数
		/// </summary>
		public string InfoArg
		{
			// The argument is kept as free text here, and nothing parses it.
			get{ return this.argTextBox.Text; }
			set{ this.argTextBox.Text = value; }
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string InfoName
		{
			get{ return this.nameTextBox.Text; }
			set{ this.nameTextBox.Text = value; }
		}

		/// <summary>
		/// グループ名
		/// </summary>
		public string InfoGroupName
		{
			get{ return this.groupTextBox.Text; }
			set{ this.groupTextBox.Text = value; }
		}

		/// <summary>
		/// イメージキー
		/// </summary>
		public string InfoImageKey
		{
			get{ return this.imageTextBox.Text; }
			set{ this.imageTextBox.Text = value; }
		}

		/// <summary>
		/// ユーザーイメージキー
		/// </summary>
		public string InfoUserImageKey
		{
			get{ return this.userImageTextBox.Text; }
			set{ this.userImageTextBox.Text = value; }
		}
	}
}
