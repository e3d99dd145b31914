using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    partial class BoardTerritoryCreateSettingPanel
    {
        // UserControl はコンポーネントの一覧をオーバーライドし、コンポーネント一覧のクリーンアップを行います。
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。コード エディタでこのメソッドの内容を 
        /// 変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardTerritoryCreateSettingPanel));
            this.boardNameComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.label1 = new System.Windows.Forms.Label();
            this.flatButtonSpuit = new ValleLia.Forms.Controls.FlatButton();
            this.rgbColorButtonBoardTerritoryColor = new ValleLia.Forms.Controls.RGBColorButton();
            this.flatButtonBoardTerritoryList = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // boardNameComboBox
            // 
            resources.ApplyResources(this.boardNameComboBox, "boardNameComboBox");
            this.boardNameComboBox.Name = "boardNameComboBox";
            this.boardNameComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.boardNameComboBox.ValueChanged += new System.EventHandler(this.BoardNameComboBox_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // flatButtonSpuit
            // 
            resources.ApplyResources(this.flatButtonSpuit, "flatButtonSpuit");
            this.flatButtonSpuit.ButtonImageKey = "Dropper";
            this.flatButtonSpuit.FlatStyle = false;
            this.flatButtonSpuit.Name = "flatButtonSpuit";
            this.flatButtonSpuit.ShowImage = true;
            this.flatButtonSpuit.ShowText = false;
            this.flatButtonSpuit.ButtonClick += new System.EventHandler(this.FlatButtonSpuit_ButtonClick);
            // 
            // rgbColorButtonBoardTerritoryColor
            // 
            resources.ApplyResources(this.rgbColorButtonBoardTerritoryColor, "rgbColorButtonBoardTerritoryColor");
            this.rgbColorButtonBoardTerritoryColor.EnabledZeroColor = false;
            this.rgbColorButtonBoardTerritoryColor.Name = "rgbColorButtonBoardTerritoryColor";
            this.rgbColorButtonBoardTerritoryColor.RecentKey = "Electric.BoardTerritory.RecentColor";
            this.rgbColorButtonBoardTerritoryColor.SelectedColor = ((uint)(0u));
            this.rgbColorButtonBoardTerritoryColor.SelectedColorChanged += new System.EventHandler(this.RgbColorButtonBoardTerritoryColor_SelectedColorChanged);
            // 
            // flatButtonBoardTerritoryList
            // 
            resources.ApplyResources(this.flatButtonBoardTerritoryList, "flatButtonBoardTerritoryList");
            this.flatButtonBoardTerritoryList.ButtonImageKey = "Cmd.Electric.BoardTerritory.BoardTerritoryList";
            this.flatButtonBoardTerritoryList.FlatStyle = false;
            this.flatButtonBoardTerritoryList.Name = "flatButtonBoardTerritoryList";
            this.flatButtonBoardTerritoryList.ShowImage = true;
            this.flatButtonBoardTerritoryList.ShowText = false;
            this.flatButtonBoardTerritoryList.ButtonClick += new System.EventHandler(this.FlatButtonBoardTerritoryList_ButtonClick);
            // 
            // BoardTerritoryCreateSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatButtonBoardTerritoryList);
            this.Controls.Add(this.rgbColorButtonBoardTerritoryColor);
            this.Controls.Add(this.flatButtonSpuit);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.boardNameComboBox);
            this.Name = "BoardTerritoryCreateSettingPanel";
            this.ResumeLayout(false);
        }

        #endregion
        System.ComponentModel.IContainer components;
        ValueBox boardNameComboBox;
        System.Windows.Forms.Label label1;
        FlatButton flatButtonSpuit;
        RGBColorButton rgbColorButtonBoardTerritoryColor;
        FlatButton flatButtonBoardTerritoryList;
    }
}
