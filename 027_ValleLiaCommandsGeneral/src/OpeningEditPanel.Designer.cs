namespace ValleLia.Commands.General
{
	partial class OpeningEditPanel
	{
		/// <summary> 
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region コンポーネント デザイナ生成コード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.General.OpeningEditPanel));
			this.radioButtonDelete = new System.Windows.Forms.RadioButton();
			this.radioButtonMove = new System.Windows.Forms.RadioButton();
			this.radioButtonCreate = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// radioButtonDelete
			// 
			resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.UseVisualStyleBackColor = true;
			this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButtonDelete_CheckedChanged);
			// 
			// radioButtonMove
			// 
			resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
			this.radioButtonMove.Name = "radioButtonMove";
			this.radioButtonMove.UseVisualStyleBackColor = true;
			this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButtonMove_CheckedChanged);
			// 
			// radioButtonCreate
			// 
			resources.ApplyResources(this.radioButtonCreate, "radioButtonCreate");
			this.radioButtonCreate.Checked = true;
			this.radioButtonCreate.Name = "radioButtonCreate";
			this.radioButtonCreate.TabStop = true;
			this.radioButtonCreate.UseVisualStyleBackColor = true;
			this.radioButtonCreate.CheckedChanged += new System.EventHandler(this.radioButtonCreate_CheckedChanged);
			// 
			// OpeningEditPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonCreate);
			this.Controls.Add(this.radioButtonDelete);
			this.Controls.Add(this.radioButtonMove);
			this.Name = "OpeningEditPanel";
			this.ResumeLayout(false);

		}

		#endregion
		/////////////////////////////////////////////////////////////////////////////
		#region Radio Button Move/Create/Delete
		private System.Windows.Forms.RadioButton radioButtonDelete;
		private System.Windows.Forms.RadioButton radioButtonMove;
		private System.Windows.Forms.RadioButton radioButtonCreate;
		#endregion
	}
}
