#pragma warning disable 1591

namespace ValleLia.Commands.Facility
{
    partial class AutomaticConnectionToiletSettingInsulationDropDown
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionToiletSettingInsulationDropDown));
            this.byPurposeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.thicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.visibleCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // byPurposeValueBox
            // 
            resources.ApplyResources(this.byPurposeValueBox, "byPurposeValueBox");
            this.byPurposeValueBox.Items.AddRange(new object[] {
            resources.GetString("byPurposeValueBox.Items"),
            resources.GetString("byPurposeValueBox.Items1")});
            this.byPurposeValueBox.Name = "byPurposeValueBox";
            this.byPurposeValueBox.SelectedIndex = 0;
            this.byPurposeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.byPurposeValueBox.SelectedIndexChanged += new System.EventHandler(this.ByPurposeValueBox_SelectedIndexChanged);
            // 
            // thicknessValueBox
            // 
            resources.ApplyResources(this.thicknessValueBox, "thicknessValueBox");
            this.thicknessValueBox.Name = "thicknessValueBox";
            this.thicknessValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.thicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // visibleCheckBox
            // 
            resources.ApplyResources(this.visibleCheckBox, "visibleCheckBox");
            this.visibleCheckBox.Name = "visibleCheckBox";
            this.visibleCheckBox.UseVisualStyleBackColor = true;
            // 
            // AutomaticConnectionToiletSettingInsulationDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.visibleCheckBox);
            this.Controls.Add(this.thicknessValueBox);
            this.Controls.Add(this.byPurposeValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutomaticConnectionToiletSettingInsulationDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox byPurposeValueBox;
        private ValleLia.Forms.Controls.ValueBox thicknessValueBox;
        private System.Windows.Forms.CheckBox visibleCheckBox;
    }
}
#pragma warning restore 1591
