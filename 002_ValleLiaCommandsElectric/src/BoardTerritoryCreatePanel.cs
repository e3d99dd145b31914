/*
 * Provides the option panel for the board-area creation command: a drawing-mode picker, two floor
 * pickers and two height offset boxes, with the floor names taken from a FloorHeightSetting.
 * Heights are kept as a floor plus an offset and turned into a single value through that setting.
 * Mode and offsets are saved to and restored from Parameters, and the first floor is exchanged
 * through the base-floor calls. After InitContextPanel copies another panel's state, every user
 * edit here is mirrored onto that linked panel. suppressEvent keeps the copy itself from echoing
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 盤領域の作成コマンドのコンテキストパネル
    /// </summary>
    public class BoardTerritoryCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {
        public BoardTerritoryCreatePanel(FloorHeightSetting setting)
        {
            // Controls must exist before the floor lists and image list below are filled.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // タイトル
            this.Text = "Drawing method";
            floorHeightSetting = setting;
            // Both floor lists get the same names in the same order, so an index means the same
            // floor in either box.
            flatComboBoxFloor1.Items.AddRange(setting.GetNamesArray());
            flatComboBoxFloor2.Items.AddRange(setting.GetNamesArray());

            // The two image keys match ItemImageKeyArray set in InitializeComponent, one image per
            // mode item.
            this.flatComboBox.ImageList = SmallImages.CreateImageList(16, 16, new string[] { "OnTwoPoints", "PolyfaceFreePoints" });

            suppressEvent = false;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardTerritoryCreatePanel));
            this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.flatComboBoxFloor1 = new ValleLia.Forms.Controls.FlatComboBox();
            this.flatComboBoxFloor2 = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // flatComboBox
            // 
            this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBox.FlatStyle = false;
            resources.ApplyResources(this.flatComboBox, "flatComboBox");
            this.flatComboBox.ItemImageKeyArray = new string[] { "OnTwoPoints", "PolyfaceFreePoints" };
            this.flatComboBox.ItemWidth = 60;
            this.flatComboBox.Name = "flatComboBox";
            this.flatComboBox.ShowImage = true;
            this.flatComboBox.SelectedChanged += new System.EventHandler(this.FlatComboBox_SelectedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // flatComboBoxFloor1
            // 
            resources.ApplyResources(this.flatComboBoxFloor1, "flatComboBoxFloor1");
            this.flatComboBoxFloor1.ItemImageKeyArray = new string[0];
            this.flatComboBoxFloor1.ItemWidth = 60;
            this.flatComboBoxFloor1.Name = "flatComboBoxFloor1";
            this.flatComboBoxFloor1.SelectedChanged += new System.EventHandler(this.FlatComboBoxFloor1_SelectedChanged);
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
            // textBoxWithUnitHeight1
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
            this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
            this.textBoxWithUnitHeight1.OwnerDropDown = true;
            this.textBoxWithUnitHeight1.TitleAlwaysEnabled = true;
            this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight1.ValueChanged += new System.EventHandler(this.TextBoxWithUnitHeight1_ValueChanged);
            // 
            // textBoxWithUnitHeight2
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
            this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
            this.textBoxWithUnitHeight2.OwnerDropDown = true;
            this.textBoxWithUnitHeight2.TitleAlwaysEnabled = true;
            this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight2.ValueChanged += new System.EventHandler(this.TextBoxWithUnitHeight2_ValueChanged);
            // 
            // BoardTerritoryCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxWithUnitHeight2);
            this.Controls.Add(this.textBoxWithUnitHeight1);
            this.Controls.Add(this.flatComboBoxFloor2);
            this.Controls.Add(this.flatComboBoxFloor1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.flatComboBox);
            this.Name = "BoardTerritoryCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region プロパティ


        /// <summary>
        /// 盤領域の作成モード
        /// </summary>
        public int Mode
        {
            get
            {
                // The result is the item index in the mode box, not a named value;
                // AcquireParameters and UpdateParameters store it as a plain int.
                return flatComboBox.Selected;
            }

            set
            {
                flatComboBox.Selected = value;
            }
        }

        /// <summary>
        /// 基準階の選択インデックス
        /// </summary>
        public int SelectedFloor1
        {
            get
            {
                return flatComboBoxFloor1.Selected;
            }
            set { 
                // An index past the end falls back to the first floor, for example 7 with five
                // floors selects 0; negative values are passed through unchanged.
                if(flatComboBoxFloor1.Items.Count <= value){
                    flatComboBoxFloor1.Selected = 0;
                }else{
                    flatComboBoxFloor1.Selected = value;
                }
            }
        }

        public int SelectedFloor2
        {
            get
            {
                return flatComboBoxFloor2.Selected;
            }
            set {
                if(flatComboBoxFloor2.Items.Count <= value){
                    flatComboBoxFloor2.Selected = 0;
                }else{
                    flatComboBoxFloor2.Selected = value;
                }
            }
        }

        /// <summary>
        /// 基準階の名前
        /// </summary>
        public string FloorName1
        {
            get
            {
                // A negative selection means no floor is chosen, and the empty name is returned
                // instead of indexing the list.
                if (this.flatComboBoxFloor1.Selected >= 0)
                    return this.flatComboBoxFloor1.Items[this.flatComboBoxFloor1.Selected];
                else
                    return "";
            }
            set
            {
                // A name not in the list leaves the current selection as it was.
                int index = this.flatComboBoxFloor1.Items.IndexOf(value);
                if (index >= 0)
                {
                    this.flatComboBoxFloor1.Selected = index;
                }

            }
        }

        public string FloorName2
        {
            get
            {
                if(this.flatComboBoxFloor2.Selected >= 0)
                    return this.flatComboBoxFloor2.Items[this.flatComboBoxFloor2.Selected];
                else
                    return "";
            }
            set
            {
                int index = this.flatComboBoxFloor2.Items.IndexOf(value);
                if (index >= 0)
                {
                    this.flatComboBoxFloor2.Selected = index;
                }
            }
        }


        //--------高さ
        public double Height1
        {
            get
            {
                string floorName = "";
                // With no floor selected, GetHeight receives an empty floor name together with the
                // offset from the value box.
                if (this.flatComboBoxFloor1.Selected >= 0)
                {
                    floorName = this.FloorName1;
                }
                return this.floorHeightSetting.GetHeight(floorName, this.textBoxWithUnitHeight1.ValueDouble);
            }
            set
            {
                double OffsetValue = 0.0d;
                string FloorName = "";
                // The absolute height is split by the setting into a floor name and an offset,
                // both returned through the ref arguments.
                floorHeightSetting.GetReviceHeight(value, ref FloorName, ref OffsetValue);
                // If the returned name is not in the list, IndexOf yields -1 and the floor box is
                // left with no selection.
                flatComboBoxFloor1.Selected = flatComboBoxFloor1.Items.IndexOf(FloorName);
                this.textBoxWithUnitHeight1.ValueDouble = OffsetValue;
            }
        }

        public double Height2
        {
            get
            {
                string floorName = "";
                if (this.flatComboBoxFloor2.Selected >= 0)
                {
                    floorName = this.FloorName2;
                }
                return this.floorHeightSetting.GetHeight(floorName, this.textBoxWithUnitHeight2.ValueDouble);
            }
            set
            {
                double OffsetValue = 0.0d;
                string FloorName = "";
                floorHeightSetting.GetReviceHeight(value, ref FloorName, ref OffsetValue);
                flatComboBoxFloor2.Selected = flatComboBoxFloor2.Items.IndexOf(FloorName);
                this.textBoxWithUnitHeight2.ValueDouble = OffsetValue;
            }

        }

        public double HeightValue1
        {
            get
            {
                // This is only the offset typed in the box, without the floor; Height1 is the
                // combined value.
                return this.textBoxWithUnitHeight1.ValueDouble;
            }
            set
            {
                this.textBoxWithUnitHeight1.ValueDouble = value;
            }
        }

        public double HeightValue2
        {
            get
            {
                return this.textBoxWithUnitHeight2.ValueDouble;
            }
            set
            {
                this.textBoxWithUnitHeight2.ValueDouble = value;
            }
        }

        /// <summary>
        /// 基準階情報
        /// </summary>
        public FloorHeightSetting FloorHeightSetting
        {
            get { return floorHeightSetting; }
        }

        #endregion

        #region コンテキストタブ処理

        /// <summary>
        /// 初期化
        /// </summary>
        public virtual void AcquireParameters()
        {
            string key;
            key = "Electric.BoardTerritoryCreatePanel.Mode";
            // Only mode and the two offsets are restored here; the floor choice comes in
            // separately through AcquireBaseFloor.
            this.Mode = Parameters.GetInt32(key, 0);

            key = "Electric.BoardTerritoryCreatePanel.HeightValue1";
            this.HeightValue1 = Parameters.GetDouble(key, 0.0d);

            key = "Electric.BoardTerritoryCreatePanel.HeightValue2";
            this.HeightValue2 = Parameters.GetDouble(key, 0.0d);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key;
            key = "Electric.BoardTerritoryCreatePanel.Mode";
            // These keys must match the ones read in AcquireParameters for the values to
            // round-trip.
            Parameters.SetInt32(key, this.Mode);

            key = "Electric.BoardTerritoryCreatePanel.HeightValue1";
            Parameters.SetDouble(key, this.HeightValue1);

            key = "Electric.BoardTerritoryCreatePanel.HeightValue2";
            Parameters.SetDouble(key, this.HeightValue2);
        }

        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Goes through the FloorName1 setter, so an unknown base floor keeps the current
            // selection.
            this.FloorName1 = baseFloor;
        }

        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            baseFloor = this.FloorName1;
        }

        /// <summary>
        /// コマンドのコンテキストタブを初期化する
        /// </summary>
        /// <param name="control"></param>
        public void InitContextPanel(BoardTerritoryCreatePanel control)
        {
            // While set, the change handlers skip their work. Without it, selecting floor 1 would
            // overwrite the copied floor 2 with the value from the stored offset.
            suppressEvent = true;
            this.Mode = control.Mode;
            this.SelectedFloor1 = control.SelectedFloor1;
            this.SelectedFloor2 = control.SelectedFloor2;
            this.HeightValue1 = control.HeightValue1;
            this.HeightValue2 = control.HeightValue2;
            suppressEvent = false;

            // リボン側のコントロールに連動させる
            ribbonControl = control;
        }

        #endregion

        #region イベント

        public event EventHandler ModeChanged;

        private void FlatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // With a linked panel the mode is only forwarded to it; ModeChanged is raised here
            // only when no panel is linked.
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                {
                    ribbonControl.Mode = this.Mode;
                }
                else
                {
                    ModeChanged?.Invoke(this, e);
                    return;
                }
            }
        }

        private void FlatComboBoxFloor1_SelectedChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                {
                    ribbonControl.SelectedFloor1 = this.SelectedFloor1;
                    // After forwarding floor 1, floor 2 is made to show the linked panel's floor
                    // 2, so both panels display the same pair.
                    this.flatComboBoxFloor2.SelectedText = ribbonControl.FloorName2;
                }
                else
                {
                    string strIniFileSection = "Electric.BoardTerritoryCreatePanel.OffsetFloor2";
                    // When standalone, floor 2 follows floor 1: the offset saved by the last
                    // drop-down choice is applied to the new floor 1 through GetFloorName.
                    this.flatComboBoxFloor2.SelectedText = this.floorHeightSetting.GetFloorName(this.FloorName1,
                        Parameters.GetInt32(strIniFileSection, 0));
                }
            }
        }

        private void FlatComboBoxFloor2_SelectedChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                {
                    ribbonControl.SelectedFloor2 = this.SelectedFloor2;
                }
            }
        }

        private void FlatComboBoxFloor2_DropDownSelected(object sender, EventArgs e)
        {
            // Not guarded by suppressEvent. The offset between the two chosen floors is saved here
            // for the floor 1 handler to reuse later.
            string strIniFileSection = "Electric.BoardTerritoryCreatePanel.OffsetFloor2";
            Parameters.SetInt32(strIniFileSection, this.floorHeightSetting.GetOffset(this.FloorName1,
                this.FloorName2));
        }

        private void TextBoxWithUnitHeight1_ValueChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                {
                    ribbonControl.HeightValue1 = this.HeightValue1;
                }
            }
        }

        private void TextBoxWithUnitHeight2_ValueChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                {
                    ribbonControl.HeightValue2 = this.HeightValue2;
                }
            }
        }

        #endregion

        //メンバー変数

        private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor1;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFloor2;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitHeight1;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitHeight2;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The linked panel that receives mirrored edits; null until InitContextPanel runs, which
        /// leaves this panel standalone.
        /// </summary>
        BoardTerritoryCreatePanel ribbonControl;
        bool suppressEvent;
        /// <summary>
        /// 基準階情報
        /// </summary>
        private FloorHeightSetting floorHeightSetting;

        /// <summary>
        /// 使用リソースの廃棄
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // base.Dispose is in the finally block so the control's own cleanup still runs
                    // if disposing components throws.
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
    }
}
