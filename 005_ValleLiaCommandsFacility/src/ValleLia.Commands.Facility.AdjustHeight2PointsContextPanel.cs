/*
 * A WinForms user control that shows and edits the settings for a two-point height adjustment,
 * mirroring values held by an AdjustHeight2PointsPanel and a SelectFacilityModePanel. The
 * constructor builds the controls, then InitParam copies the current settings into them and sets
 * bStarted. After that, each change handler writes its edited value back to the matching property.
 * The radio buttons and the two mode buttons also enable or disable the inputs that depend on
 * them. If construction throws, the base control is disposed before the exception leaves the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    ///   設備高さ調整ダイアログ２点間用
    /// </summary>
    public class AdjustHeight2PointsContextPanel : UserControl
    {

        #region コンポーネント

        private CheckBox checkBoxSelectedOnly;
        private ValueBox textBoxWithUnitRelativeHeight;
        private RadioButton radioButtonRelative;
        private FlatComboBox flatComboBoxBaseFloor;
        private ValueBox textBoxWithUnitHeight;
        private FlatComboBox flatComboBoxHeight;
        private RadioButton radioButtonHeight;
        private FlatComboBox flatComboBox1;
        private Panel panelMain;
        private CheckBox checkBox1;
        private FlatButton flatButtonMode2;
        private FlatButton flatButtonMode1;
        private Label label1;
        private ValueBox comboBoxWithUnitBendAngle;
        private CheckBox checkBoxBendAngle;
        private CheckBox checkBoxSleeveExpand;
        private FlatButton spuitButton;
        private HelpIcon sleeveExpandHelpIcon;
        private IContainer components;
        #endregion

        #region メンバー
        /// <summary>
        /// Source and target of the height, floor, mode, bend-angle and sleeve settings; every
        /// handler checks it for null before writing.
        /// </summary>
        private AdjustHeight2PointsPanel panel;
        /// <summary>
        /// Holds only the MachineSeparate flag edited through checkBox1.
        /// </summary>
        private SelectFacilityModePanel panel2;
        /// <summary>
        /// Stays false while InitParam fills the controls, so change events raised during loading
        /// do not write intermediate values back to the panels.
        /// </summary>
        private Boolean bStarted;

        #endregion


        #region メソッド
        /// <summary>
        ///   パネル初期化
        /// </summary>
        /// <param name="panel1"></param>
        public AdjustHeight2PointsContextPanel(AdjustHeight2PointsPanel panel1, SelectFacilityModePanel panel2)
        {
            // Set only after every step succeeds; otherwise the finally block disposes the partly
            // built control.
            bool succeeded = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                bStarted = false;
                panel = panel1;
                spuitButton.Checked = panel1.IsSpuitEntityHeight;
                this.panel2 = panel2;
                // Must run after panel and panel2 are assigned, because it reads both of them.
                this.InitParam();
                ValleLia.Application.ToolTip.Set(this.flatButtonMode1, "高さの変更方法", "2点間で傾斜します");
                ValleLia.Application.ToolTip.Set(this.flatButtonMode2, "高さの変更方法", "2点間で高さを変更します");
                ValleLia.Application.ToolTip.Set(this.spuitButton, "AdjustHeight2PointsContextPanel.SpuitButton");
                GC.KeepAlive(this);
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Releases the designer container, if one was created; it is called only from
        /// Dispose(true).
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Creates every control, applies the localized resources, wires the change handlers and
        /// nests the controls in panelMain, with layout suspended until the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AdjustHeight2PointsContextPanel));
            textBoxWithUnitRelativeHeight = new ValleLia.Forms.Controls.ValueBox();
            radioButtonRelative = new System.Windows.Forms.RadioButton();
            flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            textBoxWithUnitHeight = new ValleLia.Forms.Controls.ValueBox();
            flatComboBoxHeight = new ValleLia.Forms.Controls.FlatComboBox();
            radioButtonHeight = new System.Windows.Forms.RadioButton();
            checkBox1 = new System.Windows.Forms.CheckBox();
            panelMain = new System.Windows.Forms.Panel();
            spuitButton = new ValleLia.Forms.Controls.FlatButton();
            checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
            comboBoxWithUnitBendAngle = new ValleLia.Forms.Controls.ValueBox();
            checkBoxBendAngle = new System.Windows.Forms.CheckBox();
            flatButtonMode2 = new ValleLia.Forms.Controls.FlatButton();
            flatButtonMode1 = new ValleLia.Forms.Controls.FlatButton();
            label1 = new System.Windows.Forms.Label();
            sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
            panelMain.SuspendLayout();
            SuspendLayout();
            // 
            // textBoxWithUnitRelativeHeight
            // 
            this.textBoxWithUnitRelativeHeight.BoxOnly = true;
            resources.ApplyResources(this.textBoxWithUnitRelativeHeight, "textBoxWithUnitRelativeHeight");
            this.textBoxWithUnitRelativeHeight.Name = "textBoxWithUnitRelativeHeight";
            this.textBoxWithUnitRelativeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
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
            this.textBoxWithUnitHeight.BoxOnly = true;
            resources.ApplyResources(this.textBoxWithUnitHeight, "textBoxWithUnitHeight");
            this.textBoxWithUnitHeight.Name = "textBoxWithUnitHeight";
            this.textBoxWithUnitHeight.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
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
            // 
            // radioButtonHeight
            // 
            resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
            this.radioButtonHeight.Name = "radioButtonHeight";
            this.radioButtonHeight.TabStop = true;
            this.radioButtonHeight.UseVisualStyleBackColor = true;
            this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.sleeveExpandHelpIcon);
            this.panelMain.Controls.Add(this.spuitButton);
            this.panelMain.Controls.Add(this.checkBoxSleeveExpand);
            this.panelMain.Controls.Add(this.comboBoxWithUnitBendAngle);
            this.panelMain.Controls.Add(this.checkBoxBendAngle);
            this.panelMain.Controls.Add(this.flatButtonMode2);
            this.panelMain.Controls.Add(this.flatButtonMode1);
            this.panelMain.Controls.Add(this.label1);
            this.panelMain.Controls.Add(this.radioButtonHeight);
            this.panelMain.Controls.Add(this.flatComboBoxHeight);
            this.panelMain.Controls.Add(this.textBoxWithUnitRelativeHeight);
            this.panelMain.Controls.Add(this.textBoxWithUnitHeight);
            this.panelMain.Controls.Add(this.radioButtonRelative);
            this.panelMain.Controls.Add(this.flatComboBoxBaseFloor);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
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
            // checkBoxSleeveExpand
            // 
            resources.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
            this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
            this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
            this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.checkBoxSleeveExpand_CheckedChanged);
            // 
            // comboBoxWithUnitBendAngle
            // 
            resources.ApplyResources(this.comboBoxWithUnitBendAngle, "comboBoxWithUnitBendAngle");
            this.comboBoxWithUnitBendAngle.Name = "comboBoxWithUnitBendAngle";
            this.comboBoxWithUnitBendAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.comboBoxWithUnitBendAngle.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.comboBoxWithUnitBendAngle.TextChanged += new System.EventHandler(this.comboBoxWithUnitBendAngle_TextChanged);
            // 
            // checkBoxBendAngle
            // 
            resources.ApplyResources(this.checkBoxBendAngle, "checkBoxBendAngle");
            this.checkBoxBendAngle.Name = "checkBoxBendAngle";
            this.checkBoxBendAngle.UseVisualStyleBackColor = true;
            this.checkBoxBendAngle.CheckedChanged += new System.EventHandler(this.checkBoxBendAngle_CheckedChanged);
            // 
            // flatButtonMode2
            // 
            this.flatButtonMode2.ButtonImageKey = "Height2PointsMode2";
            resources.ApplyResources(this.flatButtonMode2, "flatButtonMode2");
            this.flatButtonMode2.Name = "flatButtonMode2";
            this.flatButtonMode2.ShowImage = true;
            this.flatButtonMode2.ShowText = false;
            this.flatButtonMode2.ButtonClick += new System.EventHandler(this.flatButtonMode2_ButtonClick);
            // 
            // flatButtonMode1
            // 
            this.flatButtonMode1.ButtonImageKey = "Height2PointsMode1";
            resources.ApplyResources(this.flatButtonMode1, "flatButtonMode1");
            this.flatButtonMode1.Name = "flatButtonMode1";
            this.flatButtonMode1.ShowImage = true;
            this.flatButtonMode1.ShowText = false;
            this.flatButtonMode1.ButtonClick += new System.EventHandler(this.flatButtonMode1_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // sleeveExpandHelpIcon
            // 
            resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
            this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
            this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
            // 
            // AdjustHeight2PointsContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.panelMain);
            this.Name = "AdjustHeight2PointsContextPanel";
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// 	スポイトボタンを押したときのイベント
        /// </summary>
        public event EventHandler SpuitButtonClick;
        /// <summary>
        ///   初期値設定
        /// </summary>
        private void InitParam()
        {
            // When panel is null, the height and mode controls keep their designer defaults.
            if (panel != null)
            {
                #region 天端用のコンボボックスの中身
                // Item order is significant: HeightBase is stored as an index into this list, so
                // the first item is 0, the separator is 1 and the next entry is 2; inserting or
                // reordering items changes the meaning of saved values.
                String strHeightList0 = "自動";
                flatComboBoxHeight.Items.Add(strHeightList0);
                String strHeightList1 = "<Separator>";
                flatComboBoxHeight.Items.Add(strHeightList1);
                String strHeightList2 = "天端";
                flatComboBoxHeight.Items.Add(strHeightList2);
                String strHeightList3 = "中心";
                flatComboBoxHeight.Items.Add(strHeightList3);
                String strHeightList4 = "下端";
                flatComboBoxHeight.Items.Add(strHeightList4);
                String strHeightList5 = "天端(保温含む)";
                flatComboBoxHeight.Items.Add(strHeightList5);
                String strHeightList6 = "下端(保温含む)";
                flatComboBoxHeight.Items.Add(strHeightList6);
                #endregion
                // Assigned after the items exist so the stored index can resolve.
                flatComboBoxHeight.Selected = panel.HeightBase;

                // Setting a radio button raises CheckedChanged, which runs RadioChanged; because
                // bStarted is false, it updates only the enabled states and leaves
                // panel.RelativeMode alone.
                radioButtonRelative.Checked = panel.RelativeMode;
                radioButtonHeight.Checked = !panel.RelativeMode;

                textBoxWithUnitHeight.ValueDouble = panel.HeightValue;

                #region 基準階用フロアセッティング
                ValleLia.Tools.FloorHeightSetting floorSetting = panel.FloorSetting;
                // The floor names must be added before BaseFloorNo is applied, because that value
                // indexes into them.
                flatComboBoxBaseFloor.Items.AddRange(floorSetting.GetNamesArray());
                #endregion
                flatComboBoxBaseFloor.Selected = panel.BaseFloorNo;

                textBoxWithUnitRelativeHeight.ValueDouble = panel.RelativeHeightOfText;

                // Mode 1 means slanted; the bend-angle checkbox is usable only in the non-slanted
                // mode.
                flatButtonMode1.Checked = panel.IsSlanted;
                flatButtonMode2.Checked = !panel.IsSlanted;
                checkBoxBendAngle.Checked = panel.IsFixedBendAngle;
                checkBoxBendAngle.Enabled = !panel.IsSlanted;

                // 45 and 90 are only preset choices; the stored BendAngle can still be any other
                // value.
                comboBoxWithUnitBendAngle.Items.Add(45);
                comboBoxWithUnitBendAngle.Items.Add(90);
                comboBoxWithUnitBendAngle.ValueDouble = panel.BendAngle;
                // For example, with IsSlanted false and IsFixedBendAngle true the angle box is
                // enabled; if either condition fails, it is disabled.
                comboBoxWithUnitBendAngle.Enabled = !panel.IsSlanted && panel.IsFixedBendAngle;

                checkBoxSleeveExpand.Checked = panel.IsSleeveExpand;
            }
            // Handled separately, so the machine-separate option loads even when panel is null.
            var panel4 = panel2;
            if (panel4 != null)
            {
                checkBox1.Checked = panel4.MachineSeparate;
            }
            // Set last; from here on, user edits flow back to the panels.
            bStarted = true;
        }
        /// <summary>
        ///   ラジオボタンの状態が変わったとき
        /// </summary>
        private void RadioChanged()
        {
            // The absolute-height inputs, the base floor and the dropper are active only in height
            // mode, and the relative box only in relative mode.
            flatComboBoxHeight.Enabled = radioButtonHeight.Checked;
            textBoxWithUnitHeight.Enabled = radioButtonHeight.Checked;
            flatComboBoxBaseFloor.Enabled = radioButtonHeight.Checked;
            textBoxWithUnitRelativeHeight.Enabled = radioButtonRelative.Checked;
            spuitButton.Enabled = radioButtonHeight.Checked;
            // Switching radio buttons raises CheckedChanged on both of them, so this can run
            // twice; the last call sees the final state.
            if ( bStarted )
            {
                if (panel != null)
                {
                    panel.RelativeMode = radioButtonRelative.Checked;
                }
            }
            GC.KeepAlive( this );

        }
        #endregion

        #region ボタン
        /// <summary>
        /// Same pattern as the other handlers: after loading, the control's value is copied to the
        /// panel property.
        /// </summary>
        private void flatComboBoxHeight_SelectedChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if (panel != null)
                {
                    panel.HeightBase = flatComboBoxHeight.Selected;
                }
            }
            GC.KeepAlive(this);
        }
        private void radioButtonHeight_CheckedChanged(object sender, EventArgs e)
        {
            RadioChanged();
        }

        private void radioButtonRelative_CheckedChanged(object sender, EventArgs e)
        {
            RadioChanged();
        }

        /// <summary>
        /// Runs on every text change, so each edit pushes whatever ValueDouble returns for the text
        /// at that moment.
        /// </summary>
        private void textBoxWithUnitHeight_TextChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if (panel != null)
                {
                    panel.HeightValue = textBoxWithUnitHeight.ValueDouble;
                }
            }
            GC.KeepAlive(this);
        }

        private void flatComboBoxBaseFloor_SelectedChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if (panel != null)
                {
                    panel.BaseFloorNo = flatComboBoxBaseFloor.Selected;
                }
            }
            GC.KeepAlive(this);
        }


        private void textBoxWithUnitRelativeHeight_TextChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if (panel != null)
                {
                    panel.RelativeHeightOfText = textBoxWithUnitRelativeHeight.ValueDouble;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes to panel2 rather than panel.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if (panel2 != null)
                {
                    panel2.MachineSeparate = checkBox1.Checked;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Slanted mode disables both bend-angle controls but leaves IsFixedBendAngle and BendAngle
        /// unchanged, so switching back restores them.
        /// </summary>
        private void flatButtonMode1_ButtonClick(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                // The two mode buttons act as a pair, so exactly one of them is checked after a
                // click.
                flatButtonMode1.Checked = true;
                flatButtonMode2.Checked = false;
                checkBoxBendAngle.Enabled = false;
                comboBoxWithUnitBendAngle.Enabled = false;
                if (panel != null)
                {
                    panel.IsSlanted = flatButtonMode1.Checked;
                }
            }
            GC.KeepAlive(this);
        }

        private void flatButtonMode2_ButtonClick(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                flatButtonMode1.Checked = false;
                flatButtonMode2.Checked = true;
                checkBoxBendAngle.Enabled = true;
                // The angle box follows the checkbox again, for example staying disabled if the
                // checkbox is unchecked.
                comboBoxWithUnitBendAngle.Enabled = checkBoxBendAngle.Checked;
                if (panel != null)
                {
                    // Derived from mode 1, so this stores false.
                    panel.IsSlanted = flatButtonMode1.Checked;
                }
            }
            GC.KeepAlive(this);
        }

        private void checkBoxBendAngle_CheckedChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                // The enabled state changes only after loading; during InitParam it is set
                // directly instead.
                comboBoxWithUnitBendAngle.Enabled = checkBoxBendAngle.Checked;
                if (panel != null)
                {
                    panel.IsFixedBendAngle = checkBoxBendAngle.Checked;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 曲がり角度が変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxWithUnitBendAngle_TextChanged(object sender, EventArgs e)
        {
            if ( bStarted )
            {
                if (panel != null)
                {
                    // Called on every text change, including choices from the 45 and 90 list.
                    panel.BendAngle = comboBoxWithUnitBendAngle.ValueDouble;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// スリーブ拡張チェックボックスの状態が変更された
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.IsSleeveExpand = this.checkBoxSleeveExpand.Checked;
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The event is raised only when panel is non-null, but the parent form is closed whenever
        /// loading has finished.
        /// </summary>
        private void SpuitButton_ButtonClick(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    SpuitButtonClick?.Invoke(this, e);
                }
                ParentForm?.Close();
            }
            GC.KeepAlive(this);
        }

        #endregion
        /// <summary>
        /// With disposing true, the components are released and the base is still disposed if that
        /// throws; from the finalizer, only the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing ) 
            {
                try
                {
                DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
