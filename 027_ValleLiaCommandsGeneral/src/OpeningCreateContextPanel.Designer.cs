namespace ValleLia.Commands.General
{
	partial class OpeningCreateContextPanel
	{
		/// <summary> 
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region コンポーネント デザイナ生成コード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。メソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.General.OpeningCreateContextPanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxWidth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVCenter);
			this.groupBox1.Controls.Add(this.buttonAlignVBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVTop);
			this.groupBox1.Controls.Add(this.buttonAlignVRight);
			this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeft);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// textBoxWidth
			// 
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.TitleAlwaysEnabled = true;
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.TitleAlwaysEnabled = true;
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
			// 
			// OpeningCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.textBoxWidth);
			this.Controls.Add(this.textBoxHeight);
			this.Controls.Add(this.groupBox1);
			this.Name = "OpeningCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/////////////////////////////////////////////////////////////////////////////
		#region GroupBox1
		private System.Windows.Forms.GroupBox groupBox1;
		#endregion
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
		/////////////////////////////////////////////////////////////////////////////
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		private ValleLia.Forms.Controls.ValueBox textBoxWidth;
		private ValleLia.Forms.Controls.ValueBox textBoxHeight;
	}
}
