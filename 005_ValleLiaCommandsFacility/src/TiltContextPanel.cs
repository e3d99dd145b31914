/*
 * Builds the options panel for a tilt command and keeps it in two-way step with a TiltPanel and a
 * SelectFacilityModePanel. The constructor lays out the controls. InitParam then copies every
 * setting from those two objects into the controls, fills the drop-down lists and sets bStarted.
 * After that, each control's change handler writes its new value straight back to the matching
 * property. Mode switches and grade text edits also call SetControlEnable, so only the controls of
 * the active mode (grade, height or joint edit) stay usable. Buttons forward to the TiltPanel,
 * raise ClickAboutChangeSelectedPoint, or open a TiltEditDialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管コンテキストのパネル。
    /// </summary>
    public class TiltContextPanel : UserControl, IMoveFocusByEnterKey	// OK button focusby EnterKey
    {
        /// <summary>
        /// These controls are created in InitializeComponent, where ApplyResources supplies their
        /// text, size and position from the resource file.
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUpDown;
        private System.Windows.Forms.CheckBox checkBoxSelectedOnly;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxBaseFloor;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight1;
        private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitGrade;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxHeight;
        private System.Windows.Forms.RadioButton radioButtonGrade;
        private System.Windows.Forms.RadioButton radioButtonHeight;
        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
        private ValleLia.Forms.Controls.FlatButton flatButtonLocation;
        private ValleLia.Forms.Controls.FlatButton flatButtonReverseTilt;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxGradeBaseFloor;
        private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitGradeHeight;
        private System.Windows.Forms.CheckBox checkBoxGradeHeight;
        private System.Windows.Forms.RadioButton radioButtonTiltEdit;
        private ValleLia.Forms.Controls.FlatButton flatButtonTiltEdit;
        private System.Windows.Forms.CheckBox checkBoxSleeveExpand;
        private ValleLia.Forms.Controls.HelpIcon sleeveExpandHelpIcon;
        private System.Windows.Forms.CheckBox checkBoxMachineSeparate;
        /// <summary>
        /// Dispose disposes this only when it is not null; InitializeComponent never assigns it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 「選択変更...」ボタンが押されたときに発生するイベントです。
        /// </summary>
        public event EventHandler ClickAboutChangeSelectedButton;

        /// <summary>
        /// 「選択変更...」ボタンが押されたときに発生するイベントです。
        /// </summary>
        public event EventHandler ClickAboutChangeSelectedPoint;

        /// <summary>
		/// パネル
		/// </summary>
        TiltPanel panel = null;

        // FMode Panel
        SelectFacilityModePanel fmodePanel = null;

        /// <summary>
        /// 初期化時
        /// </summary>
        bool bStarted;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="panel1"></param>
        /// <param name="panel2"></param>
        public TiltContextPanel(TiltPanel panel1, SelectFacilityModePanel panel2)
        {
            // The controls must exist before the font is applied and before InitParam writes
            // values into them.
            InitializeComponent();

            // DPI対応でフォントを適用する
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            // bStarted stays false while InitParam fills the controls, so the change handlers that
            // fire during that work do not write half-set values back to panel or fmodePanel.
            bStarted = false;
            panel = panel1;
            fmodePanel = panel2;//FModeの対象配管／部材という部品の表示有無
            // Both references must be stored before this call, because InitParam reads every
            // initial value from them.
            InitParam();
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing is true; the base call always
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TiltContextPanel));
            this.checkBoxSelectedOnly = new System.Windows.Forms.CheckBox();
            this.flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWithUnitHeight1 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.comboBoxWithUnitGrade = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.flatComboBoxHeight = new ValleLia.Forms.Controls.FlatComboBox();
            this.radioButtonGrade = new System.Windows.Forms.RadioButton();
            this.radioButtonHeight = new System.Windows.Forms.RadioButton();
            this.textBoxWithUnitHeight2 = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.flatButtonLocation = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonReverseTilt = new ValleLia.Forms.Controls.FlatButton();
            this.flatComboBoxGradeBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWithUnitGradeHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.checkBoxGradeHeight = new System.Windows.Forms.CheckBox();
            this.radioButtonTiltEdit = new System.Windows.Forms.RadioButton();
            this.flatButtonTiltEdit = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxSleeveExpand = new System.Windows.Forms.CheckBox();
            this.sleeveExpandHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxMachineSeparate = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxSelectedOnly
            // 
            resources.ApplyResources(this.checkBoxSelectedOnly, "checkBoxSelectedOnly");
            this.checkBoxSelectedOnly.Name = "checkBoxSelectedOnly";
            this.checkBoxSelectedOnly.UseVisualStyleBackColor = true;
            this.checkBoxSelectedOnly.CheckedChanged += new System.EventHandler(this.checkBoxSelectedOnly_CheckedChanged);
            // 
            // flatComboBoxBaseFloor
            // 
            resources.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
            this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
            this.flatComboBoxBaseFloor.ItemWidth = 60;
            this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
            this.flatComboBoxBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxBaseFloor_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxWithUnitHeight1
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight1, "textBoxWithUnitHeight1");
            this.textBoxWithUnitHeight1.BoxOnly = true;
            this.textBoxWithUnitHeight1.MaxLength = 23;
            this.textBoxWithUnitHeight1.Name = "textBoxWithUnitHeight1";
            this.textBoxWithUnitHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitHeight1.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight1_TextChanged);
            // 
            // comboBoxWithUnitGrade
            // 
            resources.ApplyResources(this.comboBoxWithUnitGrade, "comboBoxWithUnitGrade");
            this.comboBoxWithUnitGrade.BoxOnly = true;
            this.comboBoxWithUnitGrade.MaxLength = 32766;
            this.comboBoxWithUnitGrade.Name = "comboBoxWithUnitGrade";
            this.comboBoxWithUnitGrade.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWithUnitGrade.TextChanged += new System.EventHandler(this.comboBoxWithUnitGrade_TextChanged);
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
            // radioButtonGrade
            // 
            resources.ApplyResources(this.radioButtonGrade, "radioButtonGrade");
            this.radioButtonGrade.Name = "radioButtonGrade";
            this.radioButtonGrade.TabStop = true;
            this.radioButtonGrade.UseVisualStyleBackColor = true;
            this.radioButtonGrade.CheckedChanged += new System.EventHandler(this.radioButtonGrade_CheckedChanged);
            // 
            // radioButtonHeight
            // 
            resources.ApplyResources(this.radioButtonHeight, "radioButtonHeight");
            this.radioButtonHeight.Name = "radioButtonHeight";
            this.radioButtonHeight.TabStop = true;
            this.radioButtonHeight.UseVisualStyleBackColor = true;
            this.radioButtonHeight.CheckedChanged += new System.EventHandler(this.radioButtonHeight_CheckedChanged);
            // 
            // textBoxWithUnitHeight2
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight2, "textBoxWithUnitHeight2");
            this.textBoxWithUnitHeight2.BoxOnly = true;
            this.textBoxWithUnitHeight2.MaxLength = 23;
            this.textBoxWithUnitHeight2.Name = "textBoxWithUnitHeight2";
            this.textBoxWithUnitHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitHeight2.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight2_TextChanged);
            // 
            // flatButtonLocation
            // 
            resources.ApplyResources(this.flatButtonLocation, "flatButtonLocation");
            this.flatButtonLocation.Name = "flatButtonLocation";
            this.flatButtonLocation.ButtonClick += new System.EventHandler(this.flatButtonLocation_Click);
            // 
            // flatButtonReverseTilt
            // 
            resources.ApplyResources(this.flatButtonReverseTilt, "flatButtonReverseTilt");
            this.flatButtonReverseTilt.FlatStyle = false;
            this.flatButtonReverseTilt.Name = "flatButtonReverseTilt";
            this.flatButtonReverseTilt.ButtonClick += new System.EventHandler(this.flatButtonReverseTilt_ButtonClick);
            // 
            // flatComboBoxGradeBaseFloor
            // 
            resources.ApplyResources(this.flatComboBoxGradeBaseFloor, "flatComboBoxGradeBaseFloor");
            this.flatComboBoxGradeBaseFloor.ItemImageKeyArray = new string[0];
            this.flatComboBoxGradeBaseFloor.ItemWidth = 60;
            this.flatComboBoxGradeBaseFloor.Name = "flatComboBoxGradeBaseFloor";
            this.flatComboBoxGradeBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxGradeBaseFloor_SelectedChanged);
            // 
            // textBoxWithUnitGradeHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitGradeHeight, "textBoxWithUnitGradeHeight");
            this.textBoxWithUnitGradeHeight.BoxOnly = true;
            this.textBoxWithUnitGradeHeight.MaxLength = 23;
            this.textBoxWithUnitGradeHeight.Name = "textBoxWithUnitGradeHeight";
            this.textBoxWithUnitGradeHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxWithUnitGradeHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitGradeHeight_TextChanged);
            // 
            // checkBoxGradeHeight
            // 
            resources.ApplyResources(this.checkBoxGradeHeight, "checkBoxGradeHeight");
            this.checkBoxGradeHeight.Name = "checkBoxGradeHeight";
            this.checkBoxGradeHeight.UseVisualStyleBackColor = true;
            this.checkBoxGradeHeight.CheckedChanged += new System.EventHandler(this.checkBoxGradeHeight_CheckedChanged);
            // 
            // radioButtonTiltEdit
            // 
            resources.ApplyResources(this.radioButtonTiltEdit, "radioButtonTiltEdit");
            this.radioButtonTiltEdit.Name = "radioButtonTiltEdit";
            this.radioButtonTiltEdit.TabStop = true;
            this.radioButtonTiltEdit.UseVisualStyleBackColor = true;
            this.radioButtonTiltEdit.CheckedChanged += new System.EventHandler(this.radioButtonTiltEdit_CheckedChanged);
            // 
            // flatButtonTiltEdit
            // 
            resources.ApplyResources(this.flatButtonTiltEdit, "flatButtonTiltEdit");
            this.flatButtonTiltEdit.FlatStyle = false;
            this.flatButtonTiltEdit.Name = "flatButtonTiltEdit";
            this.flatButtonTiltEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonTiltEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.flatButtonTiltEdit.ButtonClick += new System.EventHandler(this.flatButtonTiltEdit_ButtonClick);
            // 
            // checkBoxSleeveExpand
            // 
            resources.ApplyResources(this.checkBoxSleeveExpand, "checkBoxSleeveExpand");
            this.checkBoxSleeveExpand.Name = "checkBoxSleeveExpand";
            this.checkBoxSleeveExpand.UseVisualStyleBackColor = true;
            this.checkBoxSleeveExpand.CheckedChanged += new System.EventHandler(this.checkBoxSleeveExpand_CheckedChanged);
            // 
            // sleeveExpandHelpIcon
            // 
            resources.ApplyResources(this.sleeveExpandHelpIcon, "sleeveExpandHelpIcon");
            this.sleeveExpandHelpIcon.Name = "sleeveExpandHelpIcon";
            this.sleeveExpandHelpIcon.PageName = "MoveSleeveWithRoute";
            // 
            // checkBoxMachineSeparate
            // 
            resources.ApplyResources(this.checkBoxMachineSeparate, "checkBoxMachineSeparate");
            this.checkBoxMachineSeparate.Name = "checkBoxMachineSeparate";
            this.checkBoxMachineSeparate.UseVisualStyleBackColor = true;
            this.checkBoxMachineSeparate.CheckedChanged += new System.EventHandler(this.checkBoxMachineSeparate_CheckedChanged);
            // 
            // TiltContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxMachineSeparate);
            this.Controls.Add(this.sleeveExpandHelpIcon);
            this.Controls.Add(this.checkBoxSleeveExpand);
            this.Controls.Add(this.flatButtonTiltEdit);
            this.Controls.Add(this.radioButtonTiltEdit);
            this.Controls.Add(this.checkBoxGradeHeight);
            this.Controls.Add(this.textBoxWithUnitGradeHeight);
            this.Controls.Add(this.flatComboBoxGradeBaseFloor);
            this.Controls.Add(this.flatButtonReverseTilt);
            this.Controls.Add(this.flatButtonLocation);
            this.Controls.Add(this.textBoxWithUnitHeight2);
            this.Controls.Add(this.radioButtonHeight);
            this.Controls.Add(this.checkBoxSelectedOnly);
            this.Controls.Add(this.flatComboBoxBaseFloor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxWithUnitHeight1);
            this.Controls.Add(this.comboBoxWithUnitGrade);
            this.Controls.Add(this.flatComboBoxHeight);
            this.Controls.Add(this.radioButtonGrade);
            this.Name = "TiltContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// パネルを小さな表示へ変更します。
        /// </summary>
        public void ToSmallMode()
        {
            //追加:機器吊高挿入用線
            // 吊高挿入ボタンを非表示にした時、追加されたコントロールの位置を少し上の移動させる
            flatButtonLocation.Visible = false;
            // The hidden button's height is the amount the controls below it move up, so the panel
            // leaves no empty gap.
            int buttonHeight = this.flatButtonLocation.Height;
            checkBoxSelectedOnly.Location = new Point(checkBoxSelectedOnly.Location.X, checkBoxSelectedOnly.Location.Y - buttonHeight);
            checkBoxMachineSeparate.Location = new Point(checkBoxMachineSeparate.Location.X, checkBoxMachineSeparate.Location.Y - buttonHeight);

            // Each call subtracts the height again, so a second call would shift the controls and
            // shrink the panel a further button height.
            this.Height = this.Height - buttonHeight;
        }

        /// <summary>
        /// This event has the same name as the inherited Control.Enter and hides it, so code that
        /// holds this panel as TiltContextPanel subscribes to this event instead. ProcessCmdKey
        /// raises it.
        /// </summary>
        public event EventHandler Enter;//EnterKey

        /// <summary>
        /// Registers both height text boxes in group 0 of the list, so pressing Enter can move
        /// focus between them.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // {個別設定値（吊高値）}要否
            list.Add(this.textBoxWithUnitHeight1, 0);
            list.Add(this.textBoxWithUnitHeight2, 0);
        }

        /// <summary>
        /// EnterKey対応
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The event is raised only when Return is pressed while the grade combo box itself has
            // focus. Return pressed in any other child control skips it.
            if ((keyData == Keys.Return) && this.ContainsFocus && this.comboBoxWithUnitGrade.Focused)
            {
                //ＯＫイベント
                if (Enter != null)
                    Enter(this, null);
            }
            // The key is always passed on to the base class, so normal Return handling still runs
            // after the event.
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// パネルの使用初期化を行う
        /// 　規定値の設定．
        ///   またＦモードパネル（１つ上の階表示する建物と配管等を設定している）の値の設定．
        /// </summary>
        void InitParam()
        {
            // With no TiltPanel, the controls keep their designer defaults and only the fmodePanel
            // values and the enable state are set.
            if (panel != null)
            {
                //「勾配値・吊高値」を設定
                this.radioButtonGrade.Checked = panel.GradeMode;
                this.radioButtonHeight.Checked = panel.HeightMode;
                this.radioButtonTiltEdit.Checked = panel.EditMode;

                //「勾配値」用のコンボボックスを初期化
                this.radioButtonGrade.Text = "勾配値";
                // The grade box takes free text, so a grade can be typed as well as picked from
                // the list.
                this.comboBoxWithUnitGrade.ValueType = ValleLia.Forms.Controls.ValueType.Text;
                // If no "Slope" list exists, the drop-down simply has no preset entries.
                ValueList valueList = ValleLia.Application.ValueLists["Slope"];
                if (valueList != null)
                {
                    this.comboBoxWithUnitGrade.Items.AddRange(valueList.GetValueArray());
                }

                // 基準階のコンボボックスを初期化
                this.flatComboBoxBaseFloor.Items.AddRange(panel.FloorSetting.GetNamesArray());
                // Both floor combos get the same names array. Their handlers copy a selection from
                // one to the other by its text, and this makes that text always match an entry.
                this.flatComboBoxGradeBaseFloor.Items.AddRange(panel.FloorSetting.GetNamesArray());

                // 「吊高値」用のコンボボックスを初期化
                string txtMode = "自動";
                // The item order fixes the meaning of panel.HeightType, because the separator
                // counts as an index. For example, HeightType 0 selects 自動 and HeightType 2
                // selects 天端.
                flatComboBoxHeight.Items.Add(txtMode);
                txtMode = "<Separator>";
                flatComboBoxHeight.Items.Add(txtMode);
                txtMode = "天端";
                flatComboBoxHeight.Items.Add(txtMode);
                txtMode = "中心";
                flatComboBoxHeight.Items.Add(txtMode);
                txtMode = "下端";
                flatComboBoxHeight.Items.Add(txtMode);
                txtMode = "天端(保温含む)";
                flatComboBoxHeight.Items.Add(txtMode);
                txtMode = "下端(保温含む)";
                flatComboBoxHeight.Items.Add(txtMode);

                // 値を設定
                this.comboBoxWithUnitGrade.Text = panel.GradeText;
                // Values are assigned only after the lists are filled, so the Selected indexes
                // point at existing items.
                this.checkBoxGradeHeight.Checked = panel.GradeHeightMode;
                this.textBoxWithUnitGradeHeight.ValueDouble = panel.GradeHeight;
                this.flatComboBoxGradeBaseFloor.Selected = panel.GradeBaseFloorNo;
                this.flatComboBoxHeight.Selected = panel.HeightType;
                this.textBoxWithUnitHeight1.ValueDouble = panel.Height1;
                this.textBoxWithUnitHeight2.ValueDouble = panel.Height2;
                this.flatComboBoxBaseFloor.Selected = panel.BaseFloorNo;
                this.checkBoxSleeveExpand.Checked = panel.IsSleeveExpand;
                //継手編集モード
                this.radioButtonTiltEdit.Visible = panel.VisibleRadioButtonTlitEdit;
                // The joint-edit radio button and its button are shown or hidden together from the
                // same panel flag.
                this.flatButtonTiltEdit.Visible = panel.VisibleRadioButtonTlitEdit;
            }

            // 建物も配管等も対象とする - 対象とするか - 
            if (this.fmodePanel != null)
            {
                // 配管・部材展開 -
                this.checkBoxSelectedOnly.Checked = this.fmodePanel.ExpandEntity;
                this.checkBoxMachineSeparate.Checked = this.fmodePanel.MachineSeparate;
            }

            // Runs once here with bStarted still false, because the change handlers skip it during
            // startup.
            SetControlEnable();

            // From here on, every change handler writes back to panel or fmodePanel.
            bStarted = true;
        }

        /// <summary>
        /// コントロールの使用可/不可の設定
        /// </summary>
        void SetControlEnable()
        {
            // 「勾配値」値関連コントロール
            this.comboBoxWithUnitGrade.Enabled = this.radioButtonGrade.Checked;
            // The fixed-elevation checkbox serves both grade mode and joint-edit mode. Its value
            // box and floor combo need the checkbox ticked as well.
            this.checkBoxGradeHeight.Enabled = (this.radioButtonGrade.Checked || this.radioButtonTiltEdit.Checked);
            this.textBoxWithUnitGradeHeight.Enabled = (this.radioButtonGrade.Checked || this.radioButtonTiltEdit.Checked) & this.checkBoxGradeHeight.Checked;
            this.flatComboBoxGradeBaseFloor.Enabled = (this.radioButtonGrade.Checked || this.radioButtonTiltEdit.Checked) & this.checkBoxGradeHeight.Checked;

            // 「吊高値」値関連コントロール
            this.flatComboBoxHeight.Enabled = this.radioButtonHeight.Checked;
            // The height inputs are usable only in height mode, whatever the other settings hold.
            this.textBoxWithUnitHeight1.Enabled = this.radioButtonHeight.Checked;
            this.label1.Enabled = this.radioButtonHeight.Checked;
            this.textBoxWithUnitHeight2.Enabled = this.radioButtonHeight.Checked;
            this.flatComboBoxBaseFloor.Enabled = this.radioButtonHeight.Checked;
            //追加:機器吊高挿入用線
            this.flatButtonLocation.Enabled = (this.radioButtonGrade.Checked || this.radioButtonTiltEdit.Checked);

            // 「配管継手」値関連コントロール
            double grade = StringConvert.Calculate(this.comboBoxWithUnitGrade.Text);
            // In grade mode, reversing needs a grade that evaluates to non-zero. For example,
            // grade text that evaluates to 0 disables the button, while any non-zero value enables
            // it. In joint-edit mode the button is always enabled.
            if ((this.radioButtonGrade.Checked && grade != 0) || this.radioButtonTiltEdit.Checked)
            {
                this.flatButtonReverseTilt.Enabled = true;
            }
            else
            {
                this.flatButtonReverseTilt.Enabled = false;
            }

            // The joint-edit dialog button follows the joint-edit radio button alone.
            this.flatButtonTiltEdit.Enabled = this.radioButtonTiltEdit.Checked;

        }

        #region イベント

        /// <summary>
        /// ラジオボタンの値が変更されたときの共通処理
        /// </summary>
        void RadioChanged()
        {
            // A switch can raise CheckedChanged on both the radio button being cleared and the one
            // being set, so this runs more than once. Each run reads the current checked state
            // again.
            if (bStarted)
            {
                this.SetControlEnable();

                // Panelの状態を更新
                if (this.panel != null)
                {
                    // Only the mode now checked is set to true; nothing here sets the others to
                    // false. If no radio button is checked, the else branch sets EditMode.
                    if (this.radioButtonGrade.Checked)
                        this.panel.GradeMode = true;
                    else if (this.radioButtonHeight.Checked)
                        this.panel.HeightMode = true;
                    else
                        this.panel.EditMode = true;
                }
            }
        }

        /// <summary>
        /// 「勾配値」ラジオボタンの値が変更されたときに実行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void radioButtonGrade_CheckedChanged(object sender, EventArgs e)
        {
            this.RadioChanged();
        }

        /// <summary>
        /// 「吊高値」ラジオボタンの値が変更されたときに実行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void radioButtonHeight_CheckedChanged(object sender, EventArgs e)
        {
            this.RadioChanged();
        }

        // 継手編集モード
        void radioButtonTiltEdit_CheckedChanged(object sender, EventArgs e)
        {
            this.RadioChanged();
        }

        /// <summary>
        /// 「吊高値」のコンボボックスの値が変更されたときに実行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void flatComboBoxHeight_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // Stores the raw list index, separator included, matching the item order built
                    // in InitParam.
                    this.panel.HeightType = flatComboBoxHeight.Selected;
                }
            }
        }

        /// <summary>
        /// 「常に一定の標高とする」のチェックボックスの値が変更されたときに実行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void checkBoxGradeHeight_CheckedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                // The enable state is refreshed first, so the height box and floor combo unlock as
                // soon as the box is ticked.
                this.SetControlEnable();
                if (this.panel != null)
                {
                    this.panel.GradeHeightMode = this.checkBoxGradeHeight.Checked;
                }
            }
        }

        /// <summary>
        /// 「一定標高の値を入力するテキストボックスのテキストが編集されたときに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textBoxWithUnitGradeHeight_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // The value is written on every text change, so partly typed input reaches the
                    // panel as whatever ValueDouble returns for it.
                    this.panel.GradeHeight = this.textBoxWithUnitGradeHeight.ValueDouble;
                }
            }
        }

        /// <summary>
        /// 「吊高値」用の値を入力するテキストボックス1 のテキストが編集されたときに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textBoxWithUnitHeight1_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Height1 = this.textBoxWithUnitHeight1.ValueDouble;
                }
            }
        }

        /// <summary>
        /// 「吊高値」用の値を入力するテキストボックス2 のテキストが編集されたときに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textBoxWithUnitHeight2_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Height2 = this.textBoxWithUnitHeight2.ValueDouble;
                }
            }
        }

        /// <summary>
        /// 勾配値・吊高値の基準階のコンボボックスの値が変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void flatComboBoxBaseFloor_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // Only BaseFloorNo is written here. Setting the grade floor combo's text below
                    // may raise that combo's own handler, which then writes GradeBaseFloorNo.
                    this.panel.BaseFloorNo = this.flatComboBoxBaseFloor.Selected;
                    // Copying by text keeps both floor combos on the same floor name, so the two
                    // modes share one base floor.
                    this.flatComboBoxGradeBaseFloor.SelectedText = this.flatComboBoxBaseFloor.SelectedText;
                }
            }
        }

        /// <summary>
        /// 一定標高の基準階のコンボボックスの値が変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void flatComboBoxGradeBaseFloor_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.GradeBaseFloorNo = this.flatComboBoxGradeBaseFloor.Selected;
                    // This mirrors the base-floor handler in the other direction. Each combo's
                    // handler updates the other combo.
                    this.flatComboBoxBaseFloor.SelectedText = this.flatComboBoxGradeBaseFloor.SelectedText;
                }
            }
        }

        /// <summary>
        /// 「表示機器のみ対象とする」のチェックボックスの値が変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void checkBoxSelectedOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (this.fmodePanel != null)
                {
                    // This writes to the facility-mode panel, not to the TiltPanel, and it is
                    // skipped when none was passed in.
                    this.fmodePanel.ExpandEntity = this.checkBoxSelectedOnly.Checked;
                }
            }
        }

        /// <summary>
        /// 	「吊高挿入線」ボタンをクリックしたときに発生します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void flatButtonLocation_Click(object sender, EventArgs e)
        {
            // Subscribers run before the parent form closes, so they can still use the panel's
            // state.
            if (this.ClickAboutChangeSelectedPoint != null)
                this.ClickAboutChangeSelectedPoint(this, e);
            if (this.ParentForm != null)
            {
                // The hosting form closes after the event, so point picking can take over from the
                // dialog.
                this.ParentForm.Close();
            }
        }

        /// <summary>
        /// 勾配値のテキストを変更した時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void comboBoxWithUnitGrade_TextChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                // The converted Value is stored, not the raw Text shown in the box.
                if (this.panel != null)
                    this.panel.GradeText = this.comboBoxWithUnitGrade.Value;

                // Re-evaluating here lets the reverse button follow the grade as it is typed,
                // turning on or off as the grade becomes non-zero or zero.
                SetControlEnable();
            }
        }

        /// <summary>
        /// 勾配反転ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void flatButtonReverseTilt_ButtonClick(object sender, EventArgs e)
        {
            if (this.panel != null)
            {
                // The panel does the reversing; this handler does not check bStarted because it
                // can only fire after the user clicks.
                this.panel.OnReverseClicked();
            }
        }

        /// <summary>
        /// 継手編集ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void flatButtonTiltEdit_ButtonClick(object sender, EventArgs e)
        {
            TiltEditDialog dialog = new TiltEditDialog();
            Size size = dialog.Size;
            // The button's Bounds are relative to this panel, so they are converted to screen
            // coordinates before the dialog is placed under the button as a drop-down.
            Rectangle bounds = this.flatButtonTiltEdit.Bounds;
            dialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
            ValleLia.Application.ModalDialog.Show(dialog, ValleLia.Application.MainForm);
        }

        /// <summary>
        /// のチェックボックスの値が変更されたときに実行されます。
        /// </summary>
        private void checkBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    // Stores the sleeve option on the TiltPanel; the help icon next to it opens
                    // the page for this option.
                    this.panel.IsSleeveExpand = this.checkBoxSleeveExpand.Checked;
                }
            }
        }

        /// <summary>
        /// 総長合計は機器間分離対象フラグのチェックが変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void checkBoxMachineSeparate_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (this.fmodePanel != null)
                {
                    // Like the selected-only checkbox, this option is kept on the facility-mode
                    // panel.
                    this.fmodePanel.MachineSeparate = this.checkBoxMachineSeparate.Checked;
                }
            }
        }

        #endregion						  
    }
}
