namespace ValleLia.Commands.Facility
{
    partial class StandPipeMarkAutoCreatePanel
    {
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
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

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandPipeMarkAutoCreatePanel));
            this.comboBoxWithHeadlineDirection = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.radioButtonNumber = new System.Windows.Forms.RadioButton();
            this.radioButtonUnit = new System.Windows.Forms.RadioButton();
            this.checkBoxAutoCheckTopBottom = new System.Windows.Forms.CheckBox();
            this.buttonDropDown = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlineDirection
            // 
            this.comboBoxWithHeadlineDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxWithHeadlineDirection, "comboBoxWithHeadlineDirection");
            this.comboBoxWithHeadlineDirection.Name = "comboBoxWithHeadlineDirection";
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.CheckBox1_CheckedChanged);
            // 
            // radioButtonNumber
            // 
            resources.ApplyResources(this.radioButtonNumber, "radioButtonNumber");
            this.radioButtonNumber.Checked = true;
            this.radioButtonNumber.Name = "radioButtonNumber";
            this.radioButtonNumber.TabStop = true;
            this.radioButtonNumber.UseVisualStyleBackColor = true;
            // 
            // radioButtonUnit
            // 
            resources.ApplyResources(this.radioButtonUnit, "radioButtonUnit");
            this.radioButtonUnit.Name = "radioButtonUnit";
            this.radioButtonUnit.TabStop = true;
            this.radioButtonUnit.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoCheckTopBottom
            // 
            resources.ApplyResources(this.checkBoxAutoCheckTopBottom, "checkBoxAutoCheckTopBottom");
            this.checkBoxAutoCheckTopBottom.Name = "checkBoxAutoCheckTopBottom";
            this.checkBoxAutoCheckTopBottom.UseVisualStyleBackColor = true;
            // 
            // buttonDropDown
            // 
            this.buttonDropDown.DropDownButton = true;
            this.buttonDropDown.FlatStyle = false;
            resources.ApplyResources(this.buttonDropDown, "buttonDropDown");
            this.buttonDropDown.Name = "buttonDropDown";
            this.buttonDropDown.ShowText = false;
            this.buttonDropDown.ButtonClick += new System.EventHandler(this.ButtonDropDown_ButtonClick);
            // 
            // StandPipeMarkAutoCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonDropDown);
            this.Controls.Add(this.checkBoxAutoCheckTopBottom);
            this.Controls.Add(this.radioButtonUnit);
            this.Controls.Add(this.radioButtonNumber);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.comboBoxWithHeadlineDirection);
            this.Name = "StandPipeMarkAutoCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineDirection;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.RadioButton radioButtonNumber;
        private System.Windows.Forms.RadioButton radioButtonUnit;
        private System.Windows.Forms.CheckBox checkBoxAutoCheckTopBottom;
        private ValleLia.Forms.Controls.FlatButton buttonDropDown;
    }
}
