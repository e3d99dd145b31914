using System;
using System.Windows.Forms;
using System.Collections.Specialized;
#if V2017
using ValleLia.Forms.Drawing;
#elif V2018
#else
#endif
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
	public class LayersSettingGroupAddDialog : Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 使用済みの名称を取得、設定します。
		/// 因みに、ダイアログで、これらの名称を入力しても使用できません。
		/// グループ追加時、リネーム時、マージ時のグループ名の重複を防ぐためのものです。
		/// </summary>
		public StringCollection UsedNames = null;

		public LayersSettingGroupAddDialog(bool editMode)
		{
			try
			{
				InitializeComponent();

				if (editMode)
				{
					Text = "レイヤーグループ名の編集";
				}
				else
				{
					Text = "レイヤーグループ名の追加";
				}
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		// このフォームで使用しているリソースの後処理をすべて行う
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}

			GC.KeepAlive(this);
		}
		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersSettingGroupAddDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.textBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// textBoxWithHeadline1
			// 
			resources.ApplyResources(this.textBoxWithHeadline1, "textBoxWithHeadline1");
			this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
			// 
			// LayersSettingGroupAddDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.textBoxWithHeadline1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayersSettingGroupAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		#endregion
		
		public string LayerGroupName
		{
			get
			{
				string result = textBoxWithHeadline1.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				textBoxWithHeadline1.Text = value;
				GC.KeepAlive(this);
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(this.LayerGroupName))
			{
				MessageBox.ShowWarning("レイヤーグループ名を入力してください。", this.Text);
				this.DialogResult = DialogResult.None;
			}
			else if (this.UsedNames != null && this.UsedNames.Contains(this.LayerGroupName))
			{
				MessageBox.ShowWarning("このレイヤーグループ名は既に使用されています。", this.Text);
				this.DialogResult = DialogResult.None;
			}
			else if (this.LayerGroupName.IndexOf('\\') >= 0)
			{
				MessageBox.ShowWarning("レイヤーグループ名に「\\」は使用できません。", this.Text);
				this.DialogResult = DialogResult.None;
			}
		}
	}
}
