using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	partial class OptionFloorMaterialInfosEditDialog
	{
		private ValleLia.Forms.Controls.ValueBox floorMaterialNameTextBox;
		private ValleLia.Forms.Controls.ValueBox fireProofTypeComboBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;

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
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFloorMaterialInfosEditDialog));
            this.floorMaterialNameTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.fireProofTypeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // floorMaterialNameTextBox
            // 
            resources.ApplyResources(this.floorMaterialNameTextBox, "floorMaterialNameTextBox");
            this.floorMaterialNameTextBox.Name = "floorMaterialNameTextBox";
            // 
            // fireProofTypeComboBox
            // 
            resources.ApplyResources(this.fireProofTypeComboBox, "fireProofTypeComboBox");
            this.fireProofTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("fireProofTypeComboBox.Items"),
            resources.GetString("fireProofTypeComboBox.Items1"),
            resources.GetString("fireProofTypeComboBox.Items2")});
            this.fireProofTypeComboBox.Name = "fireProofTypeComboBox";
            this.fireProofTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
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
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // OptionFloorMaterialInfosEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.floorMaterialNameTextBox);
            this.Controls.Add(this.fireProofTypeComboBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionFloorMaterialInfosEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
		}

        #endregion Windows フォーム デザイナで生成されたコード
    }
}
