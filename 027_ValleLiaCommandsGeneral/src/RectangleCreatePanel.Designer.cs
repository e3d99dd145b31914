namespace ValleLia.Commands.General
{
    partial class RectangleCreatePanel
    {
        /// <summary>
        /// 必要なデザイナ変数です。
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

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RectangleCreatePanel));
            this.heightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            // 
            // heightValueBox
            // 
            resources.ApplyResources(this.heightValueBox, "heightValueBox");
            this.heightValueBox.Name = "heightValueBox";
            this.heightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Standard;
            this.heightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.heightValueBox.ValueChanged += new System.EventHandler(this.HeightValueBox_ValueChanged);
            // 
            // widthValueBox
            // 
            resources.ApplyResources(this.widthValueBox, "widthValueBox");
            this.widthValueBox.Name = "widthValueBox";
            this.widthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Standard;
            this.widthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.widthValueBox.ValueChanged += new System.EventHandler(this.WidthValueBox_ValueChanged);
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.OnlyList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "OnTwoPoints",
        "CubeCenterToPoint",
        "CubeCenter"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 2;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // RectangleCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.widthValueBox);
            this.Controls.Add(this.heightValueBox);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "RectangleCreatePanel";
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox heightValueBox;
        private ValleLia.Forms.Controls.ValueBox widthValueBox;
        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
    }
}
