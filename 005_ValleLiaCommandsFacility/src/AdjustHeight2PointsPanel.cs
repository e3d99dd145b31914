/*
 * Collects the settings for changing height between two points and keeps them in its child
 * controls rather than in fields. These settings are an absolute height measured from a chosen
 * base floor or a relative height, a height reference picked from a fixed list, slanted or stepped
 * mode with an optional fixed bend angle, a sleeve-expand flag and a spuit toggle. The constructor
 * fills the floor list from the FloorHeightSetting. AcquireParameters loads saved values into the
 * controls, and UpdateParameters writes them back under the same keys. Most control handlers raise
 * Panel_Changed for the owner, while the spuit button raises SpuitButtonClick instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using Application = ValleLia.Application;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Commands.Facility
{
    public class AdjustHeight2PointsPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {
        /// <summary>
        /// May be null; Height and SetFloorComboBox check for that before reading floor data.
        /// </summary>
        private FloorHeightSetting floorSetting;
        private SettingsProvider documentSettings;

        public AdjustHeight2PointsPanel(FloorHeightSetting floorSetting, SettingsProvider documentsettings)
        {
            // If any setup step throws, the partly built control is disposed and the exception
            // rethrown, so its child controls are not left undisposed.
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                Text = "編集方法";
                this.floorSetting = floorSetting;
                documentSettings = documentsettings;
                // Must run after floorSetting is assigned, because SetFloorComboBox reads that
                // field.
                SetFloorComboBox();

                // HeightBase is the selected index, so this order fixes the meaning of saved
                // values: 自動 is 0, the separator entry takes index 1, and 天端 is 2. Reordering
                // these items changes what a stored HeightBase refers to.
                flatComboBoxHeight.Items.Add("自動");
                flatComboBoxHeight.Items.Add("<Separator>");
                flatComboBoxHeight.Items.Add("天端");
                flatComboBoxHeight.Items.Add("中心");
                flatComboBoxHeight.Items.Add("下端");
                flatComboBoxHeight.Items.Add("天端(保温含む)");
                flatComboBoxHeight.Items.Add("下端(保温含む)");

                // Only two angle choices are offered; AcquireParameters falls back to 90 when
                // nothing is saved.
                comboBoxWithUnitBendAngle.Items.Add(45);
                comboBoxWithUnitBendAngle.Items.Add(90);

                ValleLia.Application.ToolTip.Set(flatButtonMode1, "高さの変更方法", "2点間で傾斜します");
                ValleLia.Application.ToolTip.Set(flatButtonMode2, "高さの変更方法", "2点間で高さを変更します");

                ValleLia.Application.ToolTip.Set(spuitButton, "AdjustHeight2PointsPanel.SpuitButton");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                        components.Dispose();
                }
            }
            finally
            {
                // Placed in finally so the base cleanup still runs if disposing components throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// コンポーネント デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(AdjustHeight2PointsPanel));
            this.radioButtonHeight = new System.Windows.Forms.RadioButton();
            this.radioButtonRelative = new System.Windows.Forms.RadioButton();
            this.textBoxWithUnitRelativeHeight = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxHeight = new ValleLia.Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.flatButtonMode1 = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonMode2 = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxBendAngle = new System.Windows.Forms.CheckBox();
            this.comboBoxWithUnitBendAngle = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
            this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
            this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            // 
            // radioButtonHeight
            // 
            resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
            this.radioButtonHeight.Name = "radioButtonHeight";
            this.radioButtonHeight.TabStop = true;
            this.radioButtonHeight.UseVisualStyleBackColor = true;
            this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
            // 
            // radioButtonRelative
            // 
            resources.ApplyResources(this.radioButtonRelative, "radioButtonRelative");
            this.radioButtonRelative.Name = "radioButtonRelative";
            this.radioButtonRelative.TabStop = true;
            this.radioButtonRelative.UseVisualStyleBackColor = true;
            this.radioButtonRelative.CheckedChanged += new System.EventHandler(this.radioButtonRelative_CheckedChanged);
            // 
            // textBoxWithUnitRelativeHeight
            // 
            this.textBoxWithUnitRelativeHeight.BoxOnly = true;
            resources.ApplyResources(this.textBoxWithUnitRelativeHeight, "textBoxWithUnitRelativeHeight");
            this.textBoxWithUnitRelativeHeight.Name = "textBoxWithUnitRelativeHeight";
            this.textBoxWithUnitRelativeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitRelativeHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitRelativeHeight_TextChanged);
            // 
            // flatComboBoxBaseFloor
            // 
            resources.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
            this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
            this.flatComboBoxBaseFloor.ItemWidth = 60;
            this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
            this.flatComboBoxBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxBaseFloor_SelectedChanged);
            this.flatComboBoxBaseFloor.ButtonClick += new System.EventHandler(this.flatComboBoxBaseFloor_ButtonClick);
            // 
            // textBoxWithUnitHeight
            // 
            this.textBoxWithUnitHeight.BoxOnly = true;
            resources.ApplyResources(this.textBoxWithUnitHeight, "textBoxWithUnitHeight");
            this.textBoxWithUnitHeight.Name = "textBoxWithUnitHeight";
            this.textBoxWithUnitHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight_TextChanged);
            // 
            // flatComboBoxHeight
            // 
            this.flatComboBoxHeight.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            resources.ApplyResources(this.flatComboBoxHeight, "flatComboBoxHeight");
            this.flatComboBoxHeight.ItemImageKeyArray = new string[0];
            this.flatComboBoxHeight.ItemWidth = 60;
            this.flatComboBoxHeight.Name = "flatComboBoxHeight";
            this.flatComboBoxHeight.Selected = 0;
            this.flatComboBoxHeight.ShowCheckMarginFlag = false;
            this.flatComboBoxHeight.SelectedChanged += new System.EventHandler(this.flatComboBoxHeight_SelectedChanged);
            this.flatComboBoxHeight.ButtonClick += new System.EventHandler(this.flatComboBoxHeight_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // flatButtonMode1
            // 
            this.flatButtonMode1.ButtonImageKey = "Height2PointsMode1";
            resources.ApplyResources(this.flatButtonMode1, "flatButtonMode1");
            this.flatButtonMode1.Name = "flatButtonMode1";
            this.flatButtonMode1.ShowImage = true;
            this.flatButtonMode1.ShowText = false;
            this.flatButtonMode1.CheckedChange += new System.EventHandler(this.flatButtonMode1_CheckedChange);
            this.flatButtonMode1.ButtonClick += new System.EventHandler(this.flatButtonMode1_ButtonClick);
            // 
            // flatButtonMode2
            // 
            this.flatButtonMode2.ButtonImageKey = "Height2PointsMode2";
            resources.ApplyResources(this.flatButtonMode2, "flatButtonMode2");
            this.flatButtonMode2.Name = "flatButtonMode2";
            this.flatButtonMode2.ShowImage = true;
            this.flatButtonMode2.ShowText = false;
            this.flatButtonMode2.CheckedChange += new System.EventHandler(this.flatButtonMode2_CheckedChange);
            this.flatButtonMode2.ButtonClick += new System.EventHandler(this.flatButtonMode2_ButtonClick);
            // 
            // checkBoxBendAngle
            // 
            resources.ApplyResources(this.checkBoxBendAngle, "checkBoxBendAngle");
            this.checkBoxBendAngle.Name = "checkBoxBendAngle";
            this.checkBoxBendAngle.UseVisualStyleBackColor = true;
            this.checkBoxBendAngle.CheckedChanged += new System.EventHandler(this.checkBoxBendAngle_CheckedChanged);
            // 
            // comboBoxWithUnitBendAngle
            // 
            resources.ApplyResources(this.comboBoxWithUnitBendAngle, "comboBoxWithUnitBendAngle");
            this.comboBoxWithUnitBendAngle.Name = "comboBoxWithUnitBendAngle";
            this.comboBoxWithUnitBendAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithUnitBendAngle.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.comboBoxWithUnitBendAngle.TextChanged += new System.EventHandler(this.comboBoxWithUnitBendAngle_TextChanged);
            // 
            // checkBoxSleeveExpand
            // 
            resources.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
            this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
            this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
            this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.checkBoxSleeveExpand_CheckedChanged);
            // 
            // spuitButton
            // 
            this.spuitButton.ButtonImageKey = "Dropper";
            this.spuitButton.FlatStyle = false;
            resources.ApplyResources(this.spuitButton, "spuitButton");
            this.spuitButton.Name = "spuitButton";
            this.spuitButton.ShowImage = true;
            this.spuitButton.ShowText = false;
            this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
            // 
            // sleeveExpandHelpIcon
            // 
            resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
            this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
            this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
            // 
            // AdjustHeight2PointsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.sleeveExpandHelpIcon);
            this.Controls.Add(this.spuitButton);
            this.Controls.Add(this.checkBoxSleeveExpand);
            this.Controls.Add(this.comboBoxWithUnitBendAngle);
            this.Controls.Add(this.checkBoxBendAngle);
            this.Controls.Add(this.flatButtonMode2);
            this.Controls.Add(this.flatButtonMode1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxWithUnitRelativeHeight);
            this.Controls.Add(this.radioButtonRelative);
            this.Controls.Add(this.flatComboBoxBaseFloor);
            this.Controls.Add(this.textBoxWithUnitHeight);
            this.Controls.Add(this.flatComboBoxHeight);
            this.Controls.Add(this.radioButtonHeight);
            this.Name = "AdjustHeight2PointsPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region methods -------------------------------------------------
        public double RelativeHeight
        {
            // Same value as RelativeHeightOfText, the raw number in the relative-height box.
            get { return RelativeHeightOfText; }
        }

        public double RelativeHeightOfText
        {
            get { return textBoxWithUnitRelativeHeight.ValueDouble; }
            set { textBoxWithUnitRelativeHeight.ValueDouble = value; }
        }

        public bool RelativeMode
        {
            get { return radioButtonRelative.Checked; }
            // Both radio buttons are written, and each CheckedChanged handler reruns
            // SetPanelEnabled and raises Panel_Changed, so one assignment can raise the event
            // twice.
            set
            {
                radioButtonRelative.Checked = value;
                radioButtonHeight.Checked = !value;
            }
        }

        public int HeightBase
        {
            get { return flatComboBoxHeight.Selected; }
            set { flatComboBoxHeight.Selected = value; }
        }

        public double Height
        {
            // Returns the box value plus the level of the selected floor, looked up by name; e.g.
            // floor level 3000 and box 500 give 3500. With no floor data or no selection, the
            // added level stays 0.
            get
            {
                double height = 0;
                if (floorSetting != null && flatComboBoxBaseFloor.Selected != -1)
                {
                    floorSetting.GetFloorLevel(flatComboBoxBaseFloor.Items[flatComboBoxBaseFloor.Selected], ref height);
                }
                return textBoxWithUnitHeight.ValueDouble + height;
            }
            // Splits an absolute value into a floor name and an offset when GetReviceHeight
            // returns a non-negative result, then fills the box and selects that floor. Otherwise
            // the value goes into the box unchanged.
            set
            {
                string floorname = "";
                double Height = 0;
                FloorHeightSetting floorsetting = floorSetting;
                if (floorsetting != null && floorsetting.GetReviceHeight(value, ref floorname, ref Height) >= 0)
                {
                    textBoxWithUnitHeight.ValueDouble = Height;
                    flatComboBoxBaseFloor.Selected = flatComboBoxBaseFloor.Items.IndexOf(floorname);
                }
                else
                {
                    textBoxWithUnitHeight.ValueDouble = value;
                }
            }
        }

        /// <summary>
        /// ベースフロア名称を取得する
        /// </summary>
        public string BaseFloorName
        {
            // Falls back to the first floor when nothing is selected and to an empty string when
            // the list is empty. Height, by contrast, adds no floor level when nothing is
            // selected.
            get
            {
                if (flatComboBoxBaseFloor.Selected != -1)
                {
                    return flatComboBoxBaseFloor.Items[flatComboBoxBaseFloor.Selected];
                }
                if (flatComboBoxBaseFloor.Items.Count > 0)
                {
                    return flatComboBoxBaseFloor.Items[0];
                }
                return ""; 
            }
        }

        /// <summary>
        /// ベースフロア番号を取得・設定する
        /// </summary>
        public int BaseFloorNo
        {
            get { return flatComboBoxBaseFloor.Selected; }
            set { flatComboBoxBaseFloor.Selected = value; }
        }

        public double HeightValue
        {
            get { return textBoxWithUnitHeight.ValueDouble; }
            set { textBoxWithUnitHeight.ValueDouble = value; }
        }
        public FloorHeightSetting FloorSetting
        {
            get
            {
                return floorSetting;
            }
        }
        public bool IsSlanted
        {
            get { return flatButtonMode1.Checked; }
            // Keeps the two mode buttons mutually exclusive. The bend-angle check box is usable
            // only in the non-slanted mode, and the angle box only when that check box is also
            // checked.
            set
            {
                flatButtonMode1.Checked = value;
                flatButtonMode2.Checked = !value;

                checkBoxBendAngle.Enabled = !value;
                if (!value && checkBoxBendAngle.Checked == true)
                    comboBoxWithUnitBendAngle.Enabled = true;
                else
                    comboBoxWithUnitBendAngle.Enabled = false;
            }
        }
        public bool IsFixedBendAngle
        {
            get { return checkBoxBendAngle.Checked; }
            set
            {
                checkBoxBendAngle.Checked = value;
            }
        }
        public double BendAngle
        {
            get { return comboBoxWithUnitBendAngle.ValueDouble; }
            set { comboBoxWithUnitBendAngle.ValueDouble = value; }
        }
        public bool IsSleeveExpand
        {
            get { return checkBoxSleeveExpand.Checked; }
            set { checkBoxSleeveExpand.Checked = value; }
        }
        public bool IsSpuitEntityHeight
        {
            // Reflects the toggle state of spuitButton, which SetSpuitEntityHight sets from
            // outside.
            get { return spuitButton.Checked; }
        }

        #endregion

        #region functions -----------------------------------------------
        /// <summary>
        /// フロアのコントロールに登録する
        /// </summary>
        protected void SetFloorComboBox()
        {
            // Cleared first so repeated calls do not duplicate floor names.
            flatComboBoxBaseFloor.Items.Clear();
            if (floorSetting != null && floorSetting.FloorCount > 0)
            {
                flatComboBoxBaseFloor.Items.AddRange(floorSetting.GetNamesArray());
                int currentFloorNo = floorSetting.CurrentFloorNo;
                if(currentFloorNo >= 0)
                {
                    // The default index mirrors the current floor number: with 5 floors and
                    // current floor 1, index 5-1-1 = 3 is selected. A negative current floor
                    // leaves the selection untouched.
                    int nDefaultSelect = floorSetting.FloorCount-currentFloorNo-1;
                    flatComboBoxBaseFloor.Selected = nDefaultSelect;
                }
          }
        }
        protected void SetPanelEnabled()
        {
            // Controls for absolute height, base floor and spuit are usable only in absolute mode,
            // and the relative box only in relative mode.
            flatComboBoxHeight.Enabled = radioButtonHeight.Checked;
            textBoxWithUnitHeight.Enabled = radioButtonHeight.Checked;
            flatComboBoxBaseFloor.Enabled = radioButtonHeight.Checked;
            textBoxWithUnitRelativeHeight.Enabled = radioButtonRelative.Checked;
            spuitButton.Enabled = radioButtonHeight.Checked;
        }

        public void SetSpuitEntityHight(bool value)
        {
            spuitButton.Checked = value;
        }
        #endregion

        #region ICommandPanel メンバ ------------------------------------

        /// <summary>
        /// RelativeMode is assigned after both height boxes because filling those boxes fires their
        /// TextChanged handlers, which overwrite RelativeMode. Setting it last makes the saved mode
        /// win.
        /// </summary>
        public virtual void AcquireParameters()
        {
            HeightBase = Application.Parameters.get_Int32("CmdPanel.Facility.AdjustHeight2PointsPanel.HeightBase");

            textBoxWithUnitHeight.ValueDouble = Application.Parameters.get_Double("CmdPanel.Facility.AdjustHeight2PointsPanel.Height");
            // Stored magnitudes of 1e6 or more are replaced by 0, so a saved 2000000 loads as 0.0;
            // the same rule applies to the relative height below.
            if (System.Math.Abs(textBoxWithUnitHeight.ValueDouble) >= 1e6)
            {
                textBoxWithUnitHeight.ValueDouble = 0.0;
            }
            RelativeHeightOfText = Application.Parameters.get_Double("CmdPanel.Facility.AdjustHeight2PointsPanel.RelativeHeightOfText");
            if (System.Math.Abs(RelativeHeightOfText) >= 1e6)
            {
                RelativeHeightOfText = 0.0;
            }
            RelativeMode = Application.Parameters.GetBoolean("CmdPanel.Facility.AdjustHeight2PointsPanel.RelativeMode", false);

            IsSlanted = Application.Parameters.GetBoolean("CmdPanel.Facility.AdjustHeight2PointsPanel.IsSlanted", true);
            IsFixedBendAngle = Application.Parameters.GetBoolean("CmdPanel.Facility.AdjustHeight2PointsPanel.IsFixedBendAngle", false);
            BendAngle = Application.Parameters.GetDouble("CmdPanel.Facility.AdjustHeight2PointsPanel.BendAngle", 90.0);

            // Uses a StaticSettings key rather than this panel's CmdPanel key prefix, so this flag
            // is stored apart from the panel's other settings.
            IsSleeveExpand = Application.Parameters.GetBoolean("StaticSettings.Facility.IsSleeveExpand", false);
        }

        /// <summary>
        /// Writes to the same keys AcquireParameters reads. The height saved is the raw box value,
        /// which is the offset from the base floor, not the Height property that includes the floor
        /// level.
        /// </summary>
        public virtual void UpdateParameters()
        {
            Application.Parameters.set_Boolean("CmdPanel.Facility.AdjustHeight2PointsPanel.RelativeMode", RelativeMode);

            Application.Parameters.set_Int32("CmdPanel.Facility.AdjustHeight2PointsPanel.HeightBase", HeightBase);
            Application.Parameters.set_Double("CmdPanel.Facility.AdjustHeight2PointsPanel.Height", textBoxWithUnitHeight.ValueDouble);
            Application.Parameters.set_Double("CmdPanel.Facility.AdjustHeight2PointsPanel.RelativeHeightOfText", RelativeHeightOfText);

            Application.Parameters.set_Boolean("CmdPanel.Facility.AdjustHeight2PointsPanel.IsSlanted", IsSlanted);
            Application.Parameters.set_Boolean("CmdPanel.Facility.AdjustHeight2PointsPanel.IsFixedBendAngle", IsFixedBendAngle);
            Application.Parameters.set_Double("CmdPanel.Facility.AdjustHeight2PointsPanel.BendAngle", BendAngle);

            Application.Parameters.set_Boolean("StaticSettings.Facility.IsSleeveExpand", IsSleeveExpand);
        }
        #endregion

        #region IBaseFloorOfCommandPanel メンバ -------------------------
        /// <summary>
        /// ベースフロアをダイアログに設定
        /// </summary>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Selects the floor by its name rather than by index.
            flatComboBoxBaseFloor.SelectedItem = baseFloor;
        }

        /// <summary>
        /// Panel上のベースフロアを文字列に設定
        /// </summary>
        /// <param name="baseFloor">ベースフロア</param>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // Writes the selected floor name back to the caller through the ref parameter.
            baseFloor = flatComboBoxBaseFloor.SelectedItem;
        }
        #endregion

        #region Event ---

        /// <summary>
        /// パネル上のコントロールを操作した際に発生するイベント
        /// </summary>
        public event EventHandler Panel_Changed;

        public event EventHandler SpuitButtonClick;

        #endregion イベント
        #region ハンドル

        /// <summary>
        /// 各コントロールの操作でパネルコントロールを操作したことを上位のクラスに通知する
        /// </summary>
        private void flatComboBoxBaseFloor_SelectedChanged(object sender, EventArgs e)
        {
            Panel_Changed?.Invoke(this, e);

        }

        /// <summary>
        /// Using any absolute-height control switches the panel to absolute mode before notifying
        /// the owner.
        /// </summary>
        private void flatComboBoxHeight_ButtonClick(object sender, EventArgs e)
        {
            RelativeMode = false;
            Panel_Changed?.Invoke(this, e);
        }

        private void textBoxWithUnitHeight_TextChanged(object sender, EventArgs e)
        {
            RelativeMode = false;
            Panel_Changed?.Invoke(this, e);
        }

        private void textBoxWithUnitRelativeHeight_TextChanged(object sender, EventArgs e)
        {
            // Typing a relative height switches the panel to relative mode.
            RelativeMode = true;
             Panel_Changed?.Invoke(this, e);
        }

        private void flatComboBoxBaseFloor_ButtonClick(object sender, EventArgs e)
        {
            RelativeMode = false;
            Panel_Changed?.Invoke(this, e);
        }

        private void radioButtonHeight_CheckedChanged(object sender, EventArgs e)
        {
            // Re-applies which controls are enabled for the newly chosen mode before notifying.
            SetPanelEnabled();
            Panel_Changed?.Invoke(this, e);

        }

        private void radioButtonRelative_CheckedChanged(object sender, EventArgs e)
        {
            SetPanelEnabled();
            Panel_Changed?.Invoke(this, e);

        }

        private void flatComboBoxHeight_SelectedChanged(object sender, EventArgs e)
        {
             Panel_Changed?.Invoke(this, e);
        }

        private void flatButtonMode1_ButtonClick(object sender, EventArgs e)
        {
            // Mode changes go through IsSlanted so the paired button and the bend-angle controls
            // stay consistent; Panel_Changed then comes from the CheckedChange handlers.
            IsSlanted = true;
        }

        private void flatButtonMode2_ButtonClick(object sender, EventArgs e)
        {
            IsSlanted = false;
        }

        private void flatButtonMode1_CheckedChange(object sender, EventArgs e)
        {
            Panel_Changed?.Invoke(this, e);
        }

        private void flatButtonMode2_CheckedChange(object sender, EventArgs e)
        {
            Panel_Changed?.Invoke(this, e);
        }

        private void checkBoxBendAngle_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the same enabling rule as the IsSlanted setter: the angle box is usable only
            // when not slanted and the check box is checked.
            comboBoxWithUnitBendAngle.Enabled = !IsSlanted & checkBoxBendAngle.Checked;
            Panel_Changed?.Invoke(this, e);
        }

        private void comboBoxWithUnitBendAngle_TextChanged(object sender, EventArgs e)
        {
            Panel_Changed?.Invoke(this, e);
        }

        private void checkBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
        {
            Panel_Changed?.Invoke(this, e);
        }

        private void SpuitButton_ButtonClick(object sender, EventArgs e)
        {
            // Raises SpuitButtonClick only; this click does not raise Panel_Changed.
            SpuitButtonClick?.Invoke(this, e);
        }
        #endregion ハンドル

        #region フィールド
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxBaseFloor;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitHeight;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxHeight;
        private System.Windows.Forms.RadioButton radioButtonHeight;
        private System.Windows.Forms.RadioButton radioButtonRelative;
        private ValleLia.Forms.Controls.ValueBox textBoxWithUnitRelativeHeight;
        private System.Windows.Forms.Label label1;
        private FlatButton flatButtonMode1;
        private FlatButton flatButtonMode2;
        private System.Windows.Forms.CheckBox checkBoxBendAngle;
        private ValleLia.Forms.Controls.ValueBox comboBoxWithUnitBendAngle;
        private System.Windows.Forms.CheckBox checkBoxSleeveExpand;
        private ValleLia.Forms.Controls.FlatButton spuitButton;
        private HelpIcon sleeveExpandHelpIcon;
        private IContainer components;

        #endregion フィールド
    }
}
