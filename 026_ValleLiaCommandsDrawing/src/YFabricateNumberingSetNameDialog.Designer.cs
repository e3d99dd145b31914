namespace ValleLia.Commands.Drawing
{
	/// -------------------------------------------------------------------------------
	///  <summary>
	///    YFabricateNumberingSetNameDialog で使用する汎用関数郡を格納するクラスです。
	///  </summary>
	/// -------------------------------------------------------------------------------
	partial class YFabricateNumberingSetNameDialog
	{
		/// -------------------------------------------------------------------------------
		///  <summary>
		///    使用されているすべてのリソースをクリーンアップします。
		///  </summary>
		/// 
		///  <param name="disposing">
		///    マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。
		///  </param>
		/// -------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// -------------------------------------------------------------------------------
		///  <summary>
		///    デザイナ サポートに必要なメソッドです。このメソッドの内容を
		///    コード エディタで変更しないでください。
		///  </summary>
		/// -------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingSetNameDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.systematicNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.systematicSubCodeValueBox = new ValleLia.Forms.Controls.ValueBox();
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
			this.okButton.Click += new System.EventHandler(this.OKButton_Click);
			//
			// systematicNameValueBox
			//
			resources.ApplyResources(this.systematicNameValueBox, "systematicNameValueBox");
			this.systematicNameValueBox.Name = "systematicNameValueBox";
			//
			// systematicSubCodeValueBox
			//
			resources.ApplyResources(this.systematicSubCodeValueBox, "systematicSubCodeValueBox");
			this.systematicSubCodeValueBox.Name = "systematicSubCodeValueBox";
			//
			// YFabricateNumberingSetNameDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.systematicSubCodeValueBox);
			this.Controls.Add(this.systematicNameValueBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YFabricateNumberingSetNameDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
