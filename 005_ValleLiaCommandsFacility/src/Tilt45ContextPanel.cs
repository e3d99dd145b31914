/*
 * Builds a settings control whose inputs mirror and edit properties of up to three panel objects
 * given to the constructor: height settings on a Tilt45Panel, an angle on a Tilt45AnglePanel, and
 * two flags on a SelectFacilityModePanel. InitParam fills the inputs from those panels. It hides
 * and re-stacks the inputs whose panel is null, then sets bStarted. After that, each input's
 * change handler writes its value back to the matching panel property. A pair of radio buttons
 * switches between the absolute-height inputs and the relative-height box, enabling only the
 * chosen side.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Tilt45ContextPanel の概要の説明です。
    /// </summary>
    public class Tilt45ContextPanel : System.Windows.Forms.UserControl
    {
		private System.Windows.Forms.CheckBox checkBoxSelectedOnly;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitRelativeHeight;
		private System.Windows.Forms.RadioButton radioButtonRelative;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxBaseFloor;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxHeight;
		private System.Windows.Forms.RadioButton radioButtonHeight;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox1;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
		private System.Windows.Forms.Panel panelMain;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineAngle;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBoxSleeveExpand;
        private ValleLia.Forms.Controls.HelpIcon sleeveExpandHelpIcon;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        // 高さ位置軸鉛直軸先END位置コマンドの高さと字高角度のパネルのタブタイプ指定
        private Tilt45Panel panel;
        /// <summary>
        /// Any of the three panels may be null; every read and write checks for that, and InitParam
        /// hides the inputs of a missing angle or mode panel.
        /// </summary>
        private Tilt45AnglePanel anglePanel;
        private SelectFacilityModePanel fmodePanel;

        /// <summary>
        /// Stays false while InitParam pushes panel values into the inputs. The change events those
        /// assignments raise then do not write the same values back.
        /// </summary>
        private bool bStarted;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="panel1">高さ位置のタブタイプ指定</param>
        /// <param name="panel2">軸心や位置の角度のタブ</param>
        public Tilt45ContextPanel(Tilt45Panel panel1, Tilt45AnglePanel panel2,SelectFacilityModePanel panel3)
        {
            // Controls must exist before InitParam reads or sets them, and the panels must be
            // assigned before it runs.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            bStarted = false;
            this.panel = panel1;
            this.anglePanel = panel2;
            this.fmodePanel = panel3;
            InitParam();
        }
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {

                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #region コンポーネント デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Tilt45ContextPanel));
            this.checkBoxSelectedOnly = new System.Windows.Forms.CheckBox();
            this.textBoxWithUnitRelativeHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.radioButtonRelative = new System.Windows.Forms.RadioButton();
            this.flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.flatComboBoxHeight = new ValleLia.Forms.Controls.FlatComboBox();
            this.radioButtonHeight = new System.Windows.Forms.RadioButton();
            this.panelMain = new System.Windows.Forms.Panel();
            this.checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxSelectedOnly
            // 
            resources.ApplyResources(this.checkBoxSelectedOnly, "checkBoxSelectedOnly");
            this.checkBoxSelectedOnly.Name = "checkBoxSelectedOnly";
            this.checkBoxSelectedOnly.UseVisualStyleBackColor = true;
            this.checkBoxSelectedOnly.CheckedChanged += new System.EventHandler(this.checkBoxSelectedOnly_CheckedChanged);
            // 
            // textBoxWithUnitRelativeHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitRelativeHeight, "textBoxWithUnitRelativeHeight");
            this.textBoxWithUnitRelativeHeight.BoxOnly = true;
            this.textBoxWithUnitRelativeHeight.MaxLength = 23;
            this.textBoxWithUnitRelativeHeight.Name = "textBoxWithUnitRelativeHeight";
            this.textBoxWithUnitRelativeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitRelativeHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitRelativeHeight_TextChanged);
            // 
            // radioButtonRelative
            // 
            resources.ApplyResources(this.radioButtonRelative, "radioButtonRelative");
            this.radioButtonRelative.Name = "radioButtonRelative";
            this.radioButtonRelative.TabStop = true;
            this.radioButtonRelative.UseVisualStyleBackColor = true;
            this.radioButtonRelative.CheckedChanged += new System.EventHandler(this.radioButtonRelative_CheckedChanged);
            // 
            // flatComboBoxBaseFloor
            // 
            resources.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
            this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
            this.flatComboBoxBaseFloor.ItemWidth = 60;
            this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
            this.flatComboBoxBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxBaseFloor_SelectedChanged);
            // 
            // textBoxWithUnitHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight, "textBoxWithUnitHeight");
            this.textBoxWithUnitHeight.BoxOnly = true;
            this.textBoxWithUnitHeight.MaxLength = 23;
            this.textBoxWithUnitHeight.Name = "textBoxWithUnitHeight";
            this.textBoxWithUnitHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight_TextChanged);
            // 
            // flatComboBoxHeight
            // 
            resources.ApplyResources(this.flatComboBoxHeight, "flatComboBoxHeight");
            this.flatComboBoxHeight.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxHeight.ItemImageKeyArray = new string[0];
            this.flatComboBoxHeight.ItemWidth = 60;
            this.flatComboBoxHeight.Name = "flatComboBoxHeight";
            this.flatComboBoxHeight.Selected = 0;
            this.flatComboBoxHeight.ShowCheckMarginFlag = false;
            this.flatComboBoxHeight.SelectedChanged += new System.EventHandler(this.flatComboBoxHeight_SelectedChanged);
            // 
            // radioButtonHeight
            // 
            resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
            this.radioButtonHeight.Name = "radioButtonHeight";
            this.radioButtonHeight.TabStop = true;
            this.radioButtonHeight.UseVisualStyleBackColor = true;
            this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
            // 
            // panelMain
            // 
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Controls.Add(this.checkBoxSleeveExpand);
            this.panelMain.Controls.Add(this.radioButtonHeight);
            this.panelMain.Controls.Add(this.flatComboBoxHeight);
            this.panelMain.Controls.Add(this.textBoxWithUnitRelativeHeight);
            this.panelMain.Controls.Add(this.textBoxWithUnitHeight);
            this.panelMain.Controls.Add(this.radioButtonRelative);
            this.panelMain.Controls.Add(this.flatComboBoxBaseFloor);
            this.panelMain.Name = "panelMain";
            // 
            // checkBoxSleeveExpand
            // 
            resources.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
            this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
            this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
            this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.checkBoxSleeveExpand_CheckedChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // comboBoxWithHeadlineAngle
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
            this.comboBoxWithHeadlineAngle.MaxLength = 23;
            this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
            this.comboBoxWithHeadlineAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithHeadlineAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineAngle.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineAngle_TextChanged);
            // 
            // sleeveExpandHelpIcon
            // 
            resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
            this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
            this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
            // 
            // Tilt45ContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.sleeveExpandHelpIcon);
            this.Controls.Add(this.checkBoxSelectedOnly);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.comboBoxWithHeadlineAngle);
            this.Controls.Add(this.panelMain);
            this.Name = "Tilt45ContextPanel";
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Return while either height text box has focus raises the height panel's enter event. The
        /// key still goes on to the base handling, so it is not consumed here.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (keyData == System.Windows.Forms.Keys.Return)
            {
                if (this.ContainsFocus)
                {
                    if (this.textBoxWithUnitRelativeHeight.Focused || this.textBoxWithUnitHeight.Focused)
                    {
                        // 天端、中心、下端のパネル
                        panel?.RiseEnterEvent();
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// パラメータを初期化する
        /// </summary>
        private void InitParam()
        {
            // 天端、中心、下端のパネル
            if (this.panel != null)
            {
                flatComboBoxHeight.Items.Add("自動");
                flatComboBoxHeight.Items.Add("<Separator>");
                flatComboBoxHeight.Items.Add("天端");
                flatComboBoxHeight.Items.Add("中心");
                flatComboBoxHeight.Items.Add("下端");
                flatComboBoxHeight.Items.Add("天端(保温含む)");
                flatComboBoxHeight.Items.Add("下端(保温含む)");
                // HeightBase is used directly as an index into the list above, separator included.
                // For example, 2 selects the third entry and 0 selects the first.
                flatComboBoxHeight.Selected = panel.HeightBase;

                // Setting both radios raises CheckedChanged, which reaches RadioChanged and sets
                // the enabled state. The bStarted guard keeps it from writing RelativeMode back.
                radioButtonRelative.Checked = panel.RelativeMode;
                radioButtonHeight.Checked = !panel.RelativeMode;

                textBoxWithUnitHeight.ValueDouble = panel.HeightValue;

                Tilt45Panel p = this.panel;
                // The floor combo lists the panel's floor names in order, so BaseFloorNo is an
                // index into that list.
                flatComboBoxBaseFloor.Items.AddRange(p.FloorSetting.GetNamesArray());
                flatComboBoxBaseFloor.Selected = panel.BaseFloorNo;

                textBoxWithUnitRelativeHeight.ValueDouble = panel.RelativeHeightOfText;

                checkBoxSleeveExpand.Checked = panel.IsSleeveExpand;
            }

            // 角度を入力するパネル
            if (this.anglePanel != null)
            {
                comboBoxWithHeadlineAngle.Items.Add(30d);
                comboBoxWithHeadlineAngle.Items.Add(45d);
                comboBoxWithHeadlineAngle.Items.Add(60d);
                comboBoxWithHeadlineAngle.ValueDouble = anglePanel.Angle;
            }
            else
            {
                // With no angle panel, the angle combo is hidden and its slot is reused. The
                // selected-only box moves into it and checkBox1 sits 4 pixels below. The control
                // then shrinks to end 4 pixels under checkBox1. For example, if
                // checkBoxSelectedOnly ends at Y=30, checkBox1 moves to Y=34.
                comboBoxWithHeadlineAngle.Visible = false;
                checkBoxSelectedOnly.Location = comboBoxWithHeadlineAngle.Location;
                checkBox1.Location = new System.Drawing.Point(checkBox1.Location.X, checkBoxSelectedOnly.Location.Y + checkBoxSelectedOnly.Height + 4);
                this.Height = checkBox1.Location.Y + checkBox1.Height + 4;
            }

            var panel4 = fmodePanel;
            if(panel4 != null)
            {
                checkBoxSelectedOnly.Checked = panel4.ExpandEntity;
                checkBox1.Checked = fmodePanel.MachineSeparate;
            }
            else
            {
                // With no mode panel, both of its check boxes are hidden. The layout is only
                // tightened in the angle-panel branch above.
                checkBoxSelectedOnly.Visible = false;
                checkBox1.Visible = false;
            }

            // 初期化が終わって以下のチェックしてもいいよ
            bStarted = true;
        }

        /// <summary>
        /// ラジオボタンの値を変更する
        /// </summary>
        private void RadioChanged()
        {
            flatComboBoxHeight.Enabled = this.radioButtonHeight.Checked;
            textBoxWithUnitHeight.Enabled = this.radioButtonHeight.Checked;
            flatComboBoxBaseFloor.Enabled = this.radioButtonHeight.Checked;
            textBoxWithUnitRelativeHeight.Enabled = this.radioButtonRelative.Checked;
            if (bStarted)
            {
                // 天端、中心、下端のパネル
                if (this.panel != null)
                {
                    // RelativeMode is true exactly when the relative radio is checked, matching
                    // how InitParam reads it.
                    panel.RelativeMode = radioButtonRelative.Checked; 
                }
            }
        }


        /// <summary>
        /// Like the other handlers below, it does nothing until InitParam has finished and does
        /// nothing if its target panel is null.
        /// </summary>
        private void checkBoxSelectedOnly_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (this.fmodePanel != null)
                {
                    fmodePanel.ExpandEntity = checkBoxSelectedOnly.Checked;
                }
            }
        }

        private void flatComboBoxHeight_SelectedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                // 天端、中心、下端のパネル
                if (this.panel != null)
                {
                    // The selected index, separator position included, is stored as HeightBase,
                    // matching the index InitParam restored.
                    panel.HeightBase = flatComboBoxHeight.Selected;
                }
            }
        }

        private void radioButtonHeight_CheckedChanged(object sender, System.EventArgs e)
        {
            RadioChanged();
        }

        private void radioButtonRelative_CheckedChanged(object sender, System.EventArgs e)
        {
            RadioChanged();
        }

        /// <summary>
        /// Fires on every text change, so HeightValue follows each keystroke as read through
        /// ValueDouble.
        /// </summary>
        private void textBoxWithUnitHeight_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            { 
                // 天端、中心、下端のパネル
                if (this.panel != null)
                {
                    panel.HeightValue = textBoxWithUnitHeight.ValueDouble;
                }
            }
        }

        private void flatComboBoxBaseFloor_SelectedChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                // 天端、中心、下端のパネル
                if (this.panel != null)
                {
                    // Stores the floor combo index, which lines up with the names taken from
                    // FloorSetting.
                    panel.BaseFloorNo = flatComboBoxBaseFloor.Selected;
                }
            }
        }

        private void textBoxWithUnitRelativeHeight_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            { 
                // 天端、中心、下端のパネル
                if (this.panel != null)
                {
                    // Like the absolute height, this is written on each text change, whatever the
                    // radio state.
                    panel.RelativeHeightOfText = textBoxWithUnitRelativeHeight.ValueDouble;
                }
            }
        }

        // 角度
        private void comboBoxWithHeadlineAngle_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                // 角度を入力するパネル
                if (this.anglePanel != null)
                {
                    anglePanel.Angle = comboBoxWithHeadlineAngle.ValueDouble;
                }
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (this.fmodePanel != null)
                {
                    // The InitParam value came from MachineSeparate, and this writes the box back
                    // to that same property.
                    fmodePanel.MachineSeparate = checkBox1.Checked;
                }
            }
        }

        private void checkBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                // 天端、中心、下端のパネル
                if (this.panel != null)
                {
                    // This box sits inside panelMain with the height inputs, but no radio enables
                    // or disables it, so it is always active.
                    panel.IsSleeveExpand = checkBoxSleeveExpand.Checked;
                }
            }
        }
    }
}
