namespace ValleLia.Commands.Facility
{
    partial class MachineNumberLinkedCreatePanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true。それ以外の場合は false</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberLinkedCreatePanel));
            this.comboBoxMarkType = new ValleLia.Forms.Controls.FlatComboBox();
            this.comboBoxDiameterCircle = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWidthEllipse = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxHeightEllipse = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWidthCapsule = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxHeightCapsule = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWidthCube = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxHeightCube = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxDiameterHexagonal = new ValleLia.Forms.Controls.ValueBox();
            this.labelDiameterHexagonal = new System.Windows.Forms.Label();
            this.labelDiameterCircle = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.comboBoxRowCount = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonRowDlg = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            //
            // comboBoxMarkType
            //
            resources.ApplyResources(this.comboBoxMarkType, "comboBoxMarkType");
            this.comboBoxMarkType.ButtonBreakCount = 5;
            this.comboBoxMarkType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ReadOnlyEdit | ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.comboBoxMarkType.FlatStyle = false;
            this.comboBoxMarkType.ItemImageKeyArray = new string[] {
        "Cmd.Facility.MachineNumberCreatePanel.Circle",
        "Cmd.Facility.MachineNumberCreatePanel.Ellipse",
        "Cmd.Facility.MachineNumberCreatePanel.Capsule",
        "Cmd.Facility.MachineNumberCreatePanel.Polygon4",
        "Cmd.Facility.MachineNumberCreatePanel.Polygon6"};
            this.comboBoxMarkType.ItemWidth = 70;
            this.comboBoxMarkType.Name = "comboBoxMarkType";
            this.comboBoxMarkType.Selected = 0;
            this.comboBoxMarkType.ShowImage = true;
            this.comboBoxMarkType.SelectedChanged += new System.EventHandler(this.ComboBoxMarkType_SelectedChanged);
            //
            // comboBoxDiameterCircle
            //
            resources.ApplyResources(this.comboBoxDiameterCircle, "comboBoxDiameterCircle");
            this.comboBoxDiameterCircle.DropDownMaximumHeight = 200;
            this.comboBoxDiameterCircle.ItemHeight = 11;
            this.comboBoxDiameterCircle.Name = "comboBoxDiameterCircle";
            this.comboBoxDiameterCircle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxDiameterCircle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxDiameterCircle.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxWidthEllipse
            //
            resources.ApplyResources(this.comboBoxWidthEllipse, "comboBoxWidthEllipse");
            this.comboBoxWidthEllipse.DropDownMaximumHeight = 200;
            this.comboBoxWidthEllipse.ItemHeight = 11;
            this.comboBoxWidthEllipse.Name = "comboBoxWidthEllipse";
            this.comboBoxWidthEllipse.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWidthEllipse.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWidthEllipse.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxHeightEllipse
            //
            resources.ApplyResources(this.comboBoxHeightEllipse, "comboBoxHeightEllipse");
            this.comboBoxHeightEllipse.DropDownMaximumHeight = 200;
            this.comboBoxHeightEllipse.ItemHeight = 11;
            this.comboBoxHeightEllipse.Name = "comboBoxHeightEllipse";
            this.comboBoxHeightEllipse.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxHeightEllipse.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxHeightEllipse.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxWidthCapsule
            //
            resources.ApplyResources(this.comboBoxWidthCapsule, "comboBoxWidthCapsule");
            this.comboBoxWidthCapsule.DropDownMaximumHeight = 200;
            this.comboBoxWidthCapsule.ItemHeight = 11;
            this.comboBoxWidthCapsule.Name = "comboBoxWidthCapsule";
            this.comboBoxWidthCapsule.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWidthCapsule.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWidthCapsule.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxHeightCapsule
            //
            resources.ApplyResources(this.comboBoxHeightCapsule, "comboBoxHeightCapsule");
            this.comboBoxHeightCapsule.DropDownMaximumHeight = 200;
            this.comboBoxHeightCapsule.ItemHeight = 11;
            this.comboBoxHeightCapsule.Name = "comboBoxHeightCapsule";
            this.comboBoxHeightCapsule.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxHeightCapsule.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxHeightCapsule.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxWidthCube
            //
            resources.ApplyResources(this.comboBoxWidthCube, "comboBoxWidthCube");
            this.comboBoxWidthCube.DropDownMaximumHeight = 200;
            this.comboBoxWidthCube.ItemHeight = 11;
            this.comboBoxWidthCube.Name = "comboBoxWidthCube";
            this.comboBoxWidthCube.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWidthCube.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWidthCube.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxHeightCube
            //
            resources.ApplyResources(this.comboBoxHeightCube, "comboBoxHeightCube");
            this.comboBoxHeightCube.DropDownMaximumHeight = 200;
            this.comboBoxHeightCube.ItemHeight = 11;
            this.comboBoxHeightCube.Name = "comboBoxHeightCube";
            this.comboBoxHeightCube.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxHeightCube.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxHeightCube.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // comboBoxDiameterHexagonal
            //
            resources.ApplyResources(this.comboBoxDiameterHexagonal, "comboBoxDiameterHexagonal");
            this.comboBoxDiameterHexagonal.DropDownMaximumHeight = 200;
            this.comboBoxDiameterHexagonal.ItemHeight = 11;
            this.comboBoxDiameterHexagonal.Name = "comboBoxDiameterHexagonal";
            this.comboBoxDiameterHexagonal.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxDiameterHexagonal.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxDiameterHexagonal.TextChanged += new System.EventHandler(this.ComboBox_TextChanged);
            //
            // labelDiameterHexagonal
            //
            resources.ApplyResources(this.labelDiameterHexagonal, "labelDiameterHexagonal");
            this.labelDiameterHexagonal.Name = "labelDiameterHexagonal";
            //
            // labelDiameterCircle
            //
            resources.ApplyResources(this.labelDiameterCircle, "labelDiameterCircle");
            this.labelDiameterCircle.Name = "labelDiameterCircle";
            //
            // pictureBox1
            //
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            //
            // comboBoxRowCount
            //
            resources.ApplyResources(this.comboBoxRowCount, "comboBoxRowCount");
            this.comboBoxRowCount.DropDownMaximumHeight = 200;
            this.comboBoxRowCount.ItemHeight = 11;
            this.comboBoxRowCount.Name = "comboBoxRowCount";
            this.comboBoxRowCount.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxRowCount.ValueType = ValleLia.Forms.Controls.ValueType.Int32;
            this.comboBoxRowCount.SelectedIndexChanged += new System.EventHandler(this.ComboBoxRowCount_SelectedIndexChanged);
            //
            // flatButtonRowDlg
            //
            resources.ApplyResources(this.flatButtonRowDlg, "flatButtonRowDlg");
            this.flatButtonRowDlg.DropDownButton = true;
            this.flatButtonRowDlg.FlatStyle = false;
            this.flatButtonRowDlg.Name = "flatButtonRowDlg";
            this.flatButtonRowDlg.ButtonClick += new System.EventHandler(this.FlatButtonRowDlg_Click);
            //
            // MachineNumberLinkedCreatePanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonRowDlg);
            this.Controls.Add(this.comboBoxRowCount);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelDiameterCircle);
            this.Controls.Add(this.labelDiameterHexagonal);
            this.Controls.Add(this.comboBoxMarkType);
            this.Controls.Add(this.comboBoxHeightCube);
            this.Controls.Add(this.comboBoxHeightCapsule);
            this.Controls.Add(this.comboBoxHeightEllipse);
            this.Controls.Add(this.comboBoxWidthCube);
            this.Controls.Add(this.comboBoxWidthCapsule);
            this.Controls.Add(this.comboBoxWidthEllipse);
            this.Controls.Add(this.comboBoxDiameterHexagonal);
            this.Controls.Add(this.comboBoxDiameterCircle);
            this.Name = "MachineNumberLinkedCreatePanel";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ValleLia.Forms.Controls.FlatComboBox comboBoxMarkType;
        private ValleLia.Forms.Controls.ValueBox comboBoxDiameterCircle;
        private ValleLia.Forms.Controls.ValueBox comboBoxHeightEllipse;
        private ValleLia.Forms.Controls.ValueBox comboBoxWidthEllipse;
        private ValleLia.Forms.Controls.ValueBox comboBoxHeightCapsule;
        private ValleLia.Forms.Controls.ValueBox comboBoxWidthCapsule;
        private ValleLia.Forms.Controls.ValueBox comboBoxWidthCube;
        private ValleLia.Forms.Controls.ValueBox comboBoxHeightCube;
        private ValleLia.Forms.Controls.ValueBox comboBoxDiameterHexagonal;
        private System.Windows.Forms.Label labelDiameterHexagonal;
        private System.Windows.Forms.Label labelDiameterCircle;
        private System.Windows.Forms.PictureBox pictureBox1;
        private ValleLia.Forms.Controls.ValueBox comboBoxRowCount;
        private ValleLia.Forms.Controls.FlatButton flatButtonRowDlg;
    }
}
