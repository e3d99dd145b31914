namespace ValleLia.Commands
{
	public partial class IfcImportSettingsFloorMaterialInfoEditDialog
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		/// <summary>
		/// デザイナ変数
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IfcImportSettingsFloorMaterialInfoEditDialog));
			floorMaterialNameListComboBox = new ValleLia.Forms.Controls.ValueBox();
			valueComboBox = new ValleLia.Forms.Controls.ValueBox();
			classificationComboBox = new ValleLia.Forms.Controls.ValueBox();
			itemComboBox = new ValleLia.Forms.Controls.ValueBox();
			cancelButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			SuspendLayout();
			// 
			// floorMaterialNameListComboBox
			// 
			resources.ApplyResources(floorMaterialNameListComboBox, "floorMaterialNameListComboBox");
			floorMaterialNameListComboBox.Name = "floorMaterialNameListComboBox";
			floorMaterialNameListComboBox.Style = Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// valueComboBox
			// 
			resources.ApplyResources(valueComboBox, "valueComboBox");
			valueComboBox.Name = "valueComboBox";
			valueComboBox.Style = Forms.Controls.ValueBoxStyle.DropDown;
			valueComboBox.DropDown += valueComboBox_DropDown;
			// 
			// classificationComboBox
			// 
			resources.ApplyResources(classificationComboBox, "classificationComboBox");
			classificationComboBox.Name = "classificationComboBox";
			classificationComboBox.Style = Forms.Controls.ValueBoxStyle.DropDown;
			classificationComboBox.DropDown += classificationComboBox_DropDown;
			// 
			// itemComboBox
			// 
			resources.ApplyResources(itemComboBox, "itemComboBox");
			itemComboBox.Name = "itemComboBox";
			itemComboBox.Style = Forms.Controls.ValueBoxStyle.DropDown;
			itemComboBox.DropDown += itemComboBox_DropDown;
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			// 
			// IfcImportSettingsFloorMaterialInfoEditDialog
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = cancelButton;
			Controls.Add(floorMaterialNameListComboBox);
			Controls.Add(valueComboBox);
			Controls.Add(classificationComboBox);
			Controls.Add(itemComboBox);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "IfcImportSettingsFloorMaterialInfoEditDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += IfcImportSettingsFloorMaterialInfoEditDialog_FormClosing;
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// クリーンアップ処理
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			base.Dispose(disposing);
		}
		private ValleLia.Forms.Controls.ValueBox floorMaterialNameListComboBox;
		private ValleLia.Forms.Controls.ValueBox valueComboBox;
		private ValleLia.Forms.Controls.ValueBox classificationComboBox;
		private ValleLia.Forms.Controls.ValueBox itemComboBox;
	}
}
