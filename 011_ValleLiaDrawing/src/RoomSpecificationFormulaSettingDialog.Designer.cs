namespace ValleLia.Drawing
{
	partial class RoomSpecificationFormulaSettingDialog
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージリソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationFormulaSettingDialog));
			this.titleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.formulaTextLinkBox = new ValleLia.Forms.Controls.TextLinkBox();
			this.addButton = new ValleLia.Forms.Controls.FlatButton();
			this.subtractButton = new ValleLia.Forms.Controls.FlatButton();
			this.multiplyButton = new ValleLia.Forms.Controls.FlatButton();
			this.divideButton = new ValleLia.Forms.Controls.FlatButton();
			this.openParenthesesButton = new ValleLia.Forms.Controls.FlatButton();
			this.closeParenthesesButton = new ValleLia.Forms.Controls.FlatButton();
			this.minButton = new ValleLia.Forms.Controls.FlatButton();
			this.maxButton = new ValleLia.Forms.Controls.FlatButton();
			this.addItemButton = new ValleLia.Forms.Controls.FlatButton();
			this.roundListValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// titleValueBox
			// 
			resources.ApplyResources(this.titleValueBox, "titleValueBox");
			this.titleValueBox.Name = "titleValueBox";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// formulaTextLinkBox
			// 
			resources.ApplyResources(this.formulaTextLinkBox, "formulaTextLinkBox");
			this.formulaTextLinkBox.AddBrace = false;
			this.formulaTextLinkBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.formulaTextLinkBox.DetectUrls = false;
			this.formulaTextLinkBox.Name = "formulaTextLinkBox";
			this.formulaTextLinkBox.NonAltEnter = false;
			this.formulaTextLinkBox.NotLink = false;
			this.formulaTextLinkBox.ScrollPosition = new System.Drawing.Point(0, 0);
			this.formulaTextLinkBox.StringFormat = "";
			this.formulaTextLinkBox.LinkParameterClicked += new System.EventHandler(this.FormulaTextLinkBox_LinkParameterClicked);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
			// 
			// subtractButton
			// 
			resources.ApplyResources(this.subtractButton, "subtractButton");
			this.subtractButton.FlatStyle = false;
			this.subtractButton.Name = "subtractButton";
			this.subtractButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.subtractButton.ButtonClick += new System.EventHandler(this.SubtractButton_ButtonClick);
			// 
			// multiplyButton
			// 
			resources.ApplyResources(this.multiplyButton, "multiplyButton");
			this.multiplyButton.FlatStyle = false;
			this.multiplyButton.Name = "multiplyButton";
			this.multiplyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.multiplyButton.ButtonClick += new System.EventHandler(this.MultiplyButton_ButtonClick);
			// 
			// divideButton
			// 
			resources.ApplyResources(this.divideButton, "divideButton");
			this.divideButton.FlatStyle = false;
			this.divideButton.Name = "divideButton";
			this.divideButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.divideButton.ButtonClick += new System.EventHandler(this.DivideButton_ButtonClick);
			// 
			// openParenthesesButton
			// 
			resources.ApplyResources(this.openParenthesesButton, "openParenthesesButton");
			this.openParenthesesButton.FlatStyle = false;
			this.openParenthesesButton.Name = "openParenthesesButton";
			this.openParenthesesButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.openParenthesesButton.ButtonClick += new System.EventHandler(this.OpenParenthesesButton_ButtonClick);
			// 
			// closeParenthesesButton
			// 
			resources.ApplyResources(this.closeParenthesesButton, "closeParenthesesButton");
			this.closeParenthesesButton.FlatStyle = false;
			this.closeParenthesesButton.Name = "closeParenthesesButton";
			this.closeParenthesesButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.closeParenthesesButton.ButtonClick += new System.EventHandler(this.CloseParenthesesButton_ButtonClick);
			// 
			// minButton
			// 
			resources.ApplyResources(this.minButton, "minButton");
			this.minButton.FlatStyle = false;
			this.minButton.Name = "minButton";
			this.minButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minButton.ButtonClick += new System.EventHandler(this.MinButton_ButtonClick);
			// 
			// maxButton
			// 
			resources.ApplyResources(this.maxButton, "maxButton");
			this.maxButton.FlatStyle = false;
			this.maxButton.Name = "maxButton";
			this.maxButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.maxButton.ButtonClick += new System.EventHandler(this.MaxButton_ButtonClick);
			// 
			// addItemButton
			// 
			resources.ApplyResources(this.addItemButton, "addItemButton");
			this.addItemButton.FlatStyle = false;
			this.addItemButton.Name = "addItemButton";
			this.addItemButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addItemButton.ButtonClick += new System.EventHandler(this.AddItemButton_ButtonClick);
			// 
			// roundListValueBox
			// 
			resources.ApplyResources(this.roundListValueBox, "roundListValueBox");
			this.roundListValueBox.Name = "roundListValueBox";
			this.roundListValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.roundListValueBox);
			this.Controls.Add(this.addItemButton);
			this.Controls.Add(this.maxButton);
			this.Controls.Add(this.minButton);
			this.Controls.Add(this.closeParenthesesButton);
			this.Controls.Add(this.openParenthesesButton);
			this.Controls.Add(this.divideButton);
			this.Controls.Add(this.multiplyButton);
			this.Controls.Add(this.subtractButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.formulaTextLinkBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.titleValueBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationFormulaSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoomSpecificationFormulaSettingDialog_FormClosing);
			this.ResumeLayout(false);
		}

		#endregion

		private ValleLia.Forms.Controls.ValueBox titleValueBox;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.TextLinkBox formulaTextLinkBox;
		private Forms.Controls.FlatButton addButton;
		private Forms.Controls.FlatButton subtractButton;
		private Forms.Controls.FlatButton multiplyButton;
		private Forms.Controls.FlatButton divideButton;
		private Forms.Controls.FlatButton openParenthesesButton;
		private Forms.Controls.FlatButton closeParenthesesButton;
		private Forms.Controls.FlatButton minButton;
		private Forms.Controls.FlatButton maxButton;
		private Forms.Controls.FlatButton addItemButton;
		private Forms.Controls.ValueBox roundListValueBox;
	}
}
