namespace ValleLia.Commands.General
{
    partial class RoomCreatePanel
    {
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

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomCreatePanel));
            this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.flatComboBoxFloor1 = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.flatComboBoxFloor2 = new ValleLia.Forms.Controls.FlatComboBox();
            this.flatComboBoxHeightType = new ValleLia.Forms.Controls.FlatComboBox();
            this.rgbColorButtonRoomColor = new ValleLia.Forms.Controls.RGBColorButton();
            this.comboBoxWithHeadlineRoomName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.flatButtonSpuit = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonRoomList = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // flatComboBox
            // 
            resources.ApplyResources(this.flatComboBox, "flatComboBox");
            this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.OnlyFocus;
            this.flatComboBox.FlatStyle = false;
            this.flatComboBox.ItemImageKeyArray = new string[] {
        "OnTwoPoints",
        "PolyfaceFreePoints"};
            this.flatComboBox.ItemWidth = 60;
            this.flatComboBox.Name = "flatComboBox";
            this.flatComboBox.ShowImage = true;
            this.flatComboBox.SelectedChanged += new System.EventHandler(this.FlatComboBox_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxWithUnitHeight1
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
            this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
            this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Base;
            this.textBoxWithUnitHeight1.TextChanged += new System.EventHandler(this.TextBoxWithUnitHeight1_TextChanged);
            // 
            // flatComboBoxFloor1
            // 
            resources.ApplyResources(this.flatComboBoxFloor1, "flatComboBoxFloor1");
            this.flatComboBoxFloor1.ItemImageKeyArray = new string[0];
            this.flatComboBoxFloor1.ItemWidth = 60;
            this.flatComboBoxFloor1.Name = "flatComboBoxFloor1";
            this.flatComboBoxFloor1.SelectedChanged += new System.EventHandler(this.FlatComboBoxFloor1_SelectedChanged);
            // 
            // textBoxWithUnitHeight2
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
            this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
            this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Base;
            this.textBoxWithUnitHeight2.TextChanged += new System.EventHandler(this.TextBoxWithUnitHeight2_TextChanged);
            // 
            // flatComboBoxFloor2
            // 
            resources.ApplyResources(this.flatComboBoxFloor2, "flatComboBoxFloor2");
            this.flatComboBoxFloor2.ItemImageKeyArray = new string[0];
            this.flatComboBoxFloor2.ItemWidth = 60;
            this.flatComboBoxFloor2.Name = "flatComboBoxFloor2";
            this.flatComboBoxFloor2.SelectedChanged += new System.EventHandler(this.FlatComboBoxFloor2_SelectedChanged);
            this.flatComboBoxFloor2.DropDownSelected += new System.EventHandler(this.FlatComboBoxFloor2_DropDownSelected);
            // 
            // flatComboBoxHeightType
            // 
            resources.ApplyResources(this.flatComboBoxHeightType, "flatComboBoxHeightType");
            this.flatComboBoxHeightType.ItemImageKeyArray = new string[0];
            this.flatComboBoxHeightType.ItemWidth = 60;
            this.flatComboBoxHeightType.Name = "flatComboBoxHeightType";
            this.flatComboBoxHeightType.SelectedChanged += new System.EventHandler(this.FlatComboBoxHeightType_SelectedChanged);
            // 
            // rgbColorButtonRoomColor
            // 
            resources.ApplyResources(this.rgbColorButtonRoomColor, "rgbColorButtonRoomColor");
            this.rgbColorButtonRoomColor.EnabledZeroColor = false;
            this.rgbColorButtonRoomColor.Name = "rgbColorButtonRoomColor";
            this.rgbColorButtonRoomColor.RecentKey = "General.Room.RecentColor";
            this.rgbColorButtonRoomColor.SelectedColor = ((uint)(0u));
            this.rgbColorButtonRoomColor.SelectedColorChanged += new System.EventHandler(this.RgbColorButtonRoomColor_SelectedColorChanged);
            // 
            // comboBoxWithHeadlineRoomName
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRoomName, "comboBoxWithHeadlineRoomName");
            this.comboBoxWithHeadlineRoomName.Name = "comboBoxWithHeadlineRoomName";
            this.comboBoxWithHeadlineRoomName.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadlineRoomName_ValueChanged);
            // 
            // flatButtonSpuit
            // 
            resources.ApplyResources(this.flatButtonSpuit, "flatButtonSpuit");
            this.flatButtonSpuit.ButtonImageKey = "Dropper";
            this.flatButtonSpuit.FlatStyle = false;
            this.flatButtonSpuit.Name = "flatButtonSpuit";
            this.flatButtonSpuit.ShowImage = true;
            this.flatButtonSpuit.ShowText = false;
            this.flatButtonSpuit.ButtonClick += new System.EventHandler(this.FlatButtonSpuit_ButtonClicked);
            // 
            // flatButtonRoomList
            // 
            resources.ApplyResources(this.flatButtonRoomList, "flatButtonRoomList");
            this.flatButtonRoomList.ButtonImageKey = "Cmd.General.RoomCreate.RoomList";
            this.flatButtonRoomList.FlatStyle = false;
            this.flatButtonRoomList.Name = "flatButtonRoomList";
            this.flatButtonRoomList.ShowImage = true;
            this.flatButtonRoomList.ShowText = false;
            this.flatButtonRoomList.ButtonClick += new System.EventHandler(this.FlatButtonRoomList_ButtonClick);
            // 
            // Panel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonRoomList);
            this.Controls.Add(this.flatButtonSpuit);
            this.Controls.Add(this.rgbColorButtonRoomColor);
            this.Controls.Add(this.comboBoxWithHeadlineRoomName);
            this.Controls.Add(this.flatComboBoxHeightType);
            this.Controls.Add(this.textBoxWithUnitHeight2);
            this.Controls.Add(this.flatComboBoxFloor2);
            this.Controls.Add(this.textBoxWithUnitHeight1);
            this.Controls.Add(this.flatComboBoxFloor1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.flatComboBox);
            this.Name = "RoomCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
    }
}
