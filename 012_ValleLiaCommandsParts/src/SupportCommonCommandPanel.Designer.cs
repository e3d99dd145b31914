using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	partial class SupportCommonCommandPanel
	{
		private ValleLia.Forms.Controls.CommandButton supportCreateCommandButton;
		private ValleLia.Forms.Controls.CommandButton supportEditCommandButton;
		private ValleLia.Forms.Controls.CommandButton supportDeleteCommandButton;
		private ValleLia.Forms.Controls.CommandButton supportLinkCommandButton;
		private ValleLia.Forms.Controls.CommandButton supportConfirmCommandButton;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportCommonCommandPanel));
			this.supportCreateCommandButton = new ValleLia.Forms.Controls.CommandButton();
			this.supportEditCommandButton = new ValleLia.Forms.Controls.CommandButton();
			this.supportDeleteCommandButton = new ValleLia.Forms.Controls.CommandButton();
			this.supportLinkCommandButton = new ValleLia.Forms.Controls.CommandButton();
			this.supportConfirmCommandButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// supportCreateCommandButton
			// 
			resources.ApplyResources(this.supportCreateCommandButton, "supportCreateCommandButton");
			this.supportCreateCommandButton.CheckOnClick = true;
			this.supportCreateCommandButton.Command = "Cmd.Parts.SupportCreate";
			this.supportCreateCommandButton.IgnoreWhenChecked = true;
			this.supportCreateCommandButton.LargeImage = true;
			this.supportCreateCommandButton.Name = "supportCreateCommandButton";
			this.supportCreateCommandButton.ShowImage = true;
			this.supportCreateCommandButton.Vertical = true;
			// 
			// supportEditCommandButton
			// 
			resources.ApplyResources(this.supportEditCommandButton, "supportEditCommandButton");
			this.supportEditCommandButton.CheckOnClick = true;
			this.supportEditCommandButton.Command = "Cmd.Parts.SupportEdit";
			this.supportEditCommandButton.IgnoreWhenChecked = true;
			this.supportEditCommandButton.LargeImage = true;
			this.supportEditCommandButton.Name = "supportEditCommandButton";
			this.supportEditCommandButton.ShowImage = true;
			this.supportEditCommandButton.Vertical = true;
			// 
			// supportDeleteCommandButton
			// 
			resources.ApplyResources(this.supportDeleteCommandButton, "supportDeleteCommandButton");
			this.supportDeleteCommandButton.CheckOnClick = true;
			this.supportDeleteCommandButton.Command = "Cmd.Parts.SupportDelete";
			this.supportDeleteCommandButton.IgnoreWhenChecked = true;
			this.supportDeleteCommandButton.LargeImage = true;
			this.supportDeleteCommandButton.Name = "supportDeleteCommandButton";
			this.supportDeleteCommandButton.ShowImage = true;
			this.supportDeleteCommandButton.Vertical = true;
			// 
			// supportLinkCommandButton
			// 
			resources.ApplyResources(this.supportLinkCommandButton, "supportLinkCommandButton");
			this.supportLinkCommandButton.CheckOnClick = true;
			this.supportLinkCommandButton.Command = "Cmd.Parts.SupportLink";
			this.supportLinkCommandButton.IgnoreWhenChecked = true;
			this.supportLinkCommandButton.LargeImage = true;
			this.supportLinkCommandButton.Name = "supportLinkCommandButton";
			this.supportLinkCommandButton.ShowImage = true;
			this.supportLinkCommandButton.Vertical = true;
			// 
			// supportConfirmCommandButton
			// 
			resources.ApplyResources(this.supportConfirmCommandButton, "supportConfirmCommandButton");
			this.supportConfirmCommandButton.CheckOnClick = true;
			this.supportConfirmCommandButton.Command = "Cmd.Parts.SupportConfirm";
			this.supportConfirmCommandButton.IgnoreWhenChecked = true;
			this.supportConfirmCommandButton.LargeImage = true;
			this.supportConfirmCommandButton.Name = "supportConfirmCommandButton";
			this.supportConfirmCommandButton.ShowImage = true;
			this.supportConfirmCommandButton.Vertical = true;
			// 
			// SupportCommonCommandPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.supportConfirmCommandButton);
			this.Controls.Add(this.supportLinkCommandButton);
			this.Controls.Add(this.supportDeleteCommandButton);
			this.Controls.Add(this.supportEditCommandButton);
			this.Controls.Add(this.supportCreateCommandButton);
			this.Name = "SupportCommonCommandPanel";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
