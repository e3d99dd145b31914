namespace ValleLia.Commands.General
{
    partial class ChartCreateContext
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;


		#region コンポーネント デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartCreateContext));
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithHeadlineColumnSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineRowSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxWithHeadlineRowCount = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineColumnCount = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            string[] strArray = new string[2];
            strArray[0] = "Cmd.General.ChartCreate.TwoPoints";
            strArray[1] = "Cmd.General.ChartCreate.OnePoint";
            this.radioTypeComboBox.ItemImageKeyArray = strArray;
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 2;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
            // 
            // textBoxWithHeadlineColumnSize
            // 
            resources.ApplyResources(this.textBoxWithHeadlineColumnSize, "textBoxWithHeadlineColumnSize");
            this.textBoxWithHeadlineColumnSize.Name = "textBoxWithHeadlineColumnSize";
            this.textBoxWithHeadlineColumnSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineColumnSize.TextChanged += new System.EventHandler(this.textBoxWithHeadlineColumnSize_TextChanged);
            // 
            // textBoxWithHeadlineRowSize
            // 
            resources.ApplyResources(this.textBoxWithHeadlineRowSize, "textBoxWithHeadlineRowSize");
            this.textBoxWithHeadlineRowSize.Name = "textBoxWithHeadlineRowSize";
            this.textBoxWithHeadlineRowSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithHeadlineRowSize.TextChanged += new System.EventHandler(this.textBoxWithHeadlineRowSize_TextChanged);
            // 
            // comboBoxWithHeadlineRowCount
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRowCount, "comboBoxWithHeadlineRowCount");
            this.comboBoxWithHeadlineRowCount.Name = "comboBoxWithHeadlineRowCount";
            this.comboBoxWithHeadlineRowCount.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.comboBoxWithHeadlineRowCount.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineRowCount_TextChanged);
            // 
            // comboBoxWithHeadlineColumnCount
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineColumnCount, "comboBoxWithHeadlineColumnCount");
            this.comboBoxWithHeadlineColumnCount.Name = "comboBoxWithHeadlineColumnCount";
            this.comboBoxWithHeadlineColumnCount.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.comboBoxWithHeadlineColumnCount.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineColumnCount_TextChanged);
            // 
            // ChartCreateContext
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.comboBoxWithHeadlineRowCount);
            this.Controls.Add(this.comboBoxWithHeadlineColumnCount);
            this.Controls.Add(this.textBoxWithHeadlineRowSize);
            this.Controls.Add(this.textBoxWithHeadlineColumnSize);
            this.Name = "ChartCreateContext";
            this.ResumeLayout(false);

        }

		#endregion

        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineColumnSize;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineRowSize;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRowCount;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineColumnCount;
    }
}
