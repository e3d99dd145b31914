/*
 * Edits one ToRebroToGoInfo through three areas: an ordered list of group entries, an output
 * choice between a checked layout tree and a paper-size and mark filter, and PDF detail options
 * set in a child dialog. The caller sets EntityTreePanel, calls Load and then SetLayouts before
 * showing the form, because OnLoad reads the loaded values and marks tree nodes and combo items
 * that SetLayouts has already built. OnFormClosing writes the list and output settings back only
 * on OK. The detail button writes into the same object straight away. Save then persists the
 * object under the shared key prefix.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// RebroToGo設定ダイアログ クラスです。
    /// </summary>
    public class RebroToGoSettingDialog : Form
    {
        /// <summary>
        /// Prefix passed to both toRebroToGoInfo.Load and Save, so reading and writing use the same
        /// setting keys.
        /// </summary>
        const string SettingsPrefixKey = "Cmd.Drawing.RebroToGoSetting.";

        private Button buttonOK;
        private Button buttonCancel;
        private TabControl tabControl;
        private TabPage tabGroupPage;
        private FlatButton buttonDown;
        private FlatButton buttonUp;
        private FlatButton buttonDel;
        private FlatButton buttonEdit;
        private FlatButton buttonAdd;
        private ValleLia.Forms.Controls.ListBox listBox;
        private TabPage tabOutputPage;
        private FlatButton buttonUncheckAll;
        private FlatButton buttonCheckAll;
        private ThreeStateCheckTreeView treeViewLayout;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private RadioButton radioButtonFilter;
        private RadioButton radioButtonLayout;
        private FlatButton flatButtonDetail;
        private GroupBox groupBoxFilter;
        private HelpIcon helpIconFilter;
        private CheckBox checkBoxMark4;
        private CheckBox checkBoxMark3;
        private CheckBox checkBoxMark2;
        private CheckBox checkBoxMark1;
        private ComboBox comboBoxSortSize;
        private CheckBox checkBoxSortSize;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Must be assigned before the form loads. While it is null, InitGroupList leaves the list
        /// empty, Add shows an error and Edit does nothing.
        /// </summary>
        public EntityTreePanel EntityTreePanel;

        /// <summary>
        /// The one settings object the dialog reads from and writes to. It is created in the
        /// constructor, so Load, SetLayouts and OnLoad can use it at once.
        /// </summary>
        private ToRebroToGoInfo toRebroToGoInfo;

        /// <summary>
        /// RebroToGoSettingDialog クラスの新しいインスタンスを生成します。
        /// </summary>
        public RebroToGoSettingDialog()
        {
            // If any step before this assignment throws, the finally block disposes the half-built
            // form so the controls already created are released. The exception still propagates to
            // the caller.
            bool success = false;
            try
            {
                // この呼び出しはデザイナで必要です。
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // The designer sets no border, so the form is made sizable here. MinimumSize is
                // taken after the DPI font setup, so the user can enlarge the dialog but not
                // shrink it below its scaled starting size.
                FormBorderStyle = FormBorderStyle.Sizable;
                MinimumSize = Size;

                toRebroToGoInfo = new ToRebroToGoInfo();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }

        }

        /// <summary>
        /// Releases the designer's component container. It is called only from Dispose(true).
        /// </summary>
        private void ___DestructMe___()
        {
            if (components != null)
            {
                components.Dispose();
            }

            // GC.KeepAlive(this), used throughout, keeps the form reachable until that point in
            // each method.
            GC.KeepAlive(this);
        }

        #region コンポーネント デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabGroupPage = new System.Windows.Forms.TabPage();
            this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
            this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.listBox = new ValleLia.Forms.Controls.ListBox();
            this.tabOutputPage = new System.Windows.Forms.TabPage();
            this.flatButtonDetail = new ValleLia.Forms.Controls.FlatButton();
            this.groupBoxFilter = new System.Windows.Forms.GroupBox();
            this.helpIconFilter = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxMark4 = new System.Windows.Forms.CheckBox();
            this.checkBoxMark3 = new System.Windows.Forms.CheckBox();
            this.checkBoxMark2 = new System.Windows.Forms.CheckBox();
            this.checkBoxMark1 = new System.Windows.Forms.CheckBox();
            this.comboBoxSortSize = new System.Windows.Forms.ComboBox();
            this.checkBoxSortSize = new System.Windows.Forms.CheckBox();
            this.buttonUncheckAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCheckAll = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonFilter = new System.Windows.Forms.RadioButton();
            this.radioButtonLayout = new System.Windows.Forms.RadioButton();
            this.treeViewLayout = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.tabControl.SuspendLayout();
            this.tabGroupPage.SuspendLayout();
            this.tabOutputPage.SuspendLayout();
            this.groupBoxFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(192, 257);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 22);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(273, 257);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 22);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabGroupPage);
            this.tabControl.Controls.Add(this.tabOutputPage);
            this.tabControl.Location = new System.Drawing.Point(9, 9);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(339, 242);
            this.tabControl.TabIndex = 0;
            // 
            // tabGroupPage
            // 
            this.tabGroupPage.Controls.Add(this.buttonDown);
            this.tabGroupPage.Controls.Add(this.buttonUp);
            this.tabGroupPage.Controls.Add(this.buttonDel);
            this.tabGroupPage.Controls.Add(this.buttonEdit);
            this.tabGroupPage.Controls.Add(this.buttonAdd);
            this.tabGroupPage.Controls.Add(this.listBox);
            this.tabGroupPage.Location = new System.Drawing.Point(4, 22);
            this.tabGroupPage.Name = "tabGroupPage";
            this.tabGroupPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabGroupPage.Size = new System.Drawing.Size(331, 216);
            this.tabGroupPage.TabIndex = 0;
            this.tabGroupPage.Text = "グループ設定";
            this.tabGroupPage.UseVisualStyleBackColor = true;
            // 
            // buttonDown
            // 
            this.buttonDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDown.ButtonImageKey = "ArrowDown";
            this.buttonDown.Enabled = false;
            this.buttonDown.FlatStyle = false;
            this.buttonDown.Location = new System.Drawing.Point(303, 191);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.ShowImage = true;
            this.buttonDown.ShowText = false;
            this.buttonDown.Size = new System.Drawing.Size(22, 22);
            // 
            // buttonUp
            // 
            this.buttonUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUp.ButtonImageKey = "ArrowUp";
            this.buttonUp.Enabled = false;
            this.buttonUp.FlatStyle = false;
            this.buttonUp.Location = new System.Drawing.Point(281, 191);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.ShowImage = true;
            this.buttonUp.ShowText = false;
            this.buttonUp.Size = new System.Drawing.Size(22, 22);
            // 
            // buttonDel
            // 
            this.buttonDel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDel.ButtonText = "削除";
            this.buttonDel.Enabled = false;
            this.buttonDel.FlatStyle = false;
            this.buttonDel.Location = new System.Drawing.Point(169, 191);
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.Size = new System.Drawing.Size(80, 22);
            this.buttonDel.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonDel.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.buttonDel.ButtonClick += new System.EventHandler(this.ButtonDel_ButtonClick);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEdit.ButtonText = "編集";
            this.buttonEdit.Enabled = false;
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Location = new System.Drawing.Point(89, 191);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(80, 22);
            this.buttonEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonEdit.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.buttonEdit.ButtonClick += new System.EventHandler(this.ButtonEdit_ButtonClick);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.ButtonText = "追加";
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Location = new System.Drawing.Point(9, 191);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(80, 22);
            this.buttonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonAdd.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.ButtonAdd_ButtonClick);
            // 
            // listBox
            // 
            this.listBox.AllowDrop = true;
            this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox.EnabledRowsMoveInsertByDragDrop = true;
            this.listBox.ItemHeight = 20;
            this.listBox.Location = new System.Drawing.Point(10, 10);
            this.listBox.Name = "listBox";
            this.listBox.RowsDownButton = this.buttonDown;
            this.listBox.RowsUpButton = this.buttonUp;
            this.listBox.Size = new System.Drawing.Size(314, 177);
            this.listBox.TabIndex = 0;
            this.listBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            this.listBox.ItemDoubleClick += new System.EventHandler(this.ListBox_ItemDoubleClick);
            // 
            // tabOutputPage
            // 
            this.tabOutputPage.Controls.Add(this.flatButtonDetail);
            this.tabOutputPage.Controls.Add(this.groupBoxFilter);
            this.tabOutputPage.Controls.Add(this.buttonUncheckAll);
            this.tabOutputPage.Controls.Add(this.buttonCheckAll);
            this.tabOutputPage.Controls.Add(this.minusButton);
            this.tabOutputPage.Controls.Add(this.plusButton);
            this.tabOutputPage.Controls.Add(this.radioButtonFilter);
            this.tabOutputPage.Controls.Add(this.radioButtonLayout);
            this.tabOutputPage.Controls.Add(this.treeViewLayout);
            this.tabOutputPage.Location = new System.Drawing.Point(4, 22);
            this.tabOutputPage.Name = "tabOutputPage";
            this.tabOutputPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabOutputPage.Size = new System.Drawing.Size(331, 216);
            this.tabOutputPage.TabIndex = 1;
            this.tabOutputPage.Text = "図面出力設定";
            this.tabOutputPage.UseVisualStyleBackColor = true;
            // 
            // flatButtonDetail
            // 
            this.flatButtonDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.flatButtonDetail.ButtonText = "詳細設定";
            this.flatButtonDetail.FlatStyle = false;
            this.flatButtonDetail.Location = new System.Drawing.Point(9, 191);
            this.flatButtonDetail.Name = "flatButtonDetail";
            this.flatButtonDetail.Size = new System.Drawing.Size(80, 22);
            this.flatButtonDetail.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonDetail.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonDetail.ButtonClick += new System.EventHandler(this.FlatButtonDetail_ButtonClick);
            // 
            // groupBoxFilter
            // 
            this.groupBoxFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFilter.Controls.Add(this.helpIconFilter);
            this.groupBoxFilter.Controls.Add(this.checkBoxMark4);
            this.groupBoxFilter.Controls.Add(this.checkBoxMark3);
            this.groupBoxFilter.Controls.Add(this.checkBoxMark2);
            this.groupBoxFilter.Controls.Add(this.checkBoxMark1);
            this.groupBoxFilter.Controls.Add(this.comboBoxSortSize);
            this.groupBoxFilter.Controls.Add(this.checkBoxSortSize);
            this.groupBoxFilter.Location = new System.Drawing.Point(24, 124);
            this.groupBoxFilter.Name = "groupBoxFilter";
            this.groupBoxFilter.Size = new System.Drawing.Size(298, 64);
            this.groupBoxFilter.TabIndex = 8;
            this.groupBoxFilter.TabStop = false;
            this.groupBoxFilter.Text = "絞込み";
            // 
            // helpIconFilter
            // 
            this.helpIconFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.helpIconFilter.Location = new System.Drawing.Point(274, 42);
            this.helpIconFilter.Name = "helpIconFilter";
            this.helpIconFilter.PageName = "RebroToGoSettingDialog";
            this.helpIconFilter.Size = new System.Drawing.Size(16, 16);
            this.helpIconFilter.TabIndex = 6;
            // 
            // checkBoxMark4
            // 
            this.checkBoxMark4.AutoSize = true;
            this.checkBoxMark4.Checked = true;
            this.checkBoxMark4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark4.Enabled = false;
            this.checkBoxMark4.Location = new System.Drawing.Point(210, 42);
            this.checkBoxMark4.Name = "checkBoxMark4";
            this.checkBoxMark4.Size = new System.Drawing.Size(63, 16);
            this.checkBoxMark4.TabIndex = 5;
            this.checkBoxMark4.Text = "マーク④";
            this.checkBoxMark4.UseVisualStyleBackColor = true;
            // 
            // checkBoxMark3
            // 
            this.checkBoxMark3.AutoSize = true;
            this.checkBoxMark3.Checked = true;
            this.checkBoxMark3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark3.Enabled = false;
            this.checkBoxMark3.Location = new System.Drawing.Point(144, 42);
            this.checkBoxMark3.Name = "checkBoxMark3";
            this.checkBoxMark3.Size = new System.Drawing.Size(63, 16);
            this.checkBoxMark3.TabIndex = 4;
            this.checkBoxMark3.Text = "マーク③";
            this.checkBoxMark3.UseVisualStyleBackColor = true;
            // 
            // checkBoxMark2
            // 
            this.checkBoxMark2.AutoSize = true;
            this.checkBoxMark2.Checked = true;
            this.checkBoxMark2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark2.Enabled = false;
            this.checkBoxMark2.Location = new System.Drawing.Point(75, 42);
            this.checkBoxMark2.Name = "checkBoxMark2";
            this.checkBoxMark2.Size = new System.Drawing.Size(63, 16);
            this.checkBoxMark2.TabIndex = 3;
            this.checkBoxMark2.Text = "マーク②";
            this.checkBoxMark2.UseVisualStyleBackColor = true;
            // 
            // checkBoxMark1
            // 
            this.checkBoxMark1.AutoSize = true;
            this.checkBoxMark1.Checked = true;
            this.checkBoxMark1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMark1.Enabled = false;
            this.checkBoxMark1.Location = new System.Drawing.Point(6, 42);
            this.checkBoxMark1.Name = "checkBoxMark1";
            this.checkBoxMark1.Size = new System.Drawing.Size(63, 16);
            this.checkBoxMark1.TabIndex = 2;
            this.checkBoxMark1.Text = "マーク①";
            this.checkBoxMark1.UseVisualStyleBackColor = true;
            // 
            // comboBoxSortSize
            // 
            this.comboBoxSortSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSortSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSortSize.Enabled = false;
            this.comboBoxSortSize.FormattingEnabled = true;
            this.comboBoxSortSize.Location = new System.Drawing.Point(89, 16);
            this.comboBoxSortSize.Name = "comboBoxSortSize";
            this.comboBoxSortSize.Size = new System.Drawing.Size(201, 20);
            this.comboBoxSortSize.TabIndex = 1;
            // 
            // checkBoxSortSize
            // 
            this.checkBoxSortSize.AutoSize = true;
            this.checkBoxSortSize.Enabled = false;
            this.checkBoxSortSize.Location = new System.Drawing.Point(6, 18);
            this.checkBoxSortSize.Name = "checkBoxSortSize";
            this.checkBoxSortSize.Size = new System.Drawing.Size(77, 16);
            this.checkBoxSortSize.TabIndex = 0;
            this.checkBoxSortSize.Text = "図面サイズ";
            this.checkBoxSortSize.UseVisualStyleBackColor = true;
            this.checkBoxSortSize.CheckedChanged += new System.EventHandler(this.CheckBoxSortSize_CheckedChanged);
            // 
            // buttonUncheckAll
            // 
            this.buttonUncheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUncheckAll.ButtonText = "すべて解除";
            this.buttonUncheckAll.FlatStyle = false;
            this.buttonUncheckAll.Location = new System.Drawing.Point(243, 77);
            this.buttonUncheckAll.Name = "buttonUncheckAll";
            this.buttonUncheckAll.Size = new System.Drawing.Size(80, 22);
            this.buttonUncheckAll.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonUncheckAll.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // buttonCheckAll
            // 
            this.buttonCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCheckAll.ButtonText = "すべて選択";
            this.buttonCheckAll.FlatStyle = false;
            this.buttonCheckAll.Location = new System.Drawing.Point(163, 77);
            this.buttonCheckAll.Name = "buttonCheckAll";
            this.buttonCheckAll.Size = new System.Drawing.Size(80, 22);
            this.buttonCheckAll.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonCheckAll.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            this.minusButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Location = new System.Drawing.Point(47, 77);
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.Size = new System.Drawing.Size(22, 22);
            this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            this.plusButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Location = new System.Drawing.Point(25, 77);
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.Size = new System.Drawing.Size(22, 22);
            this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // radioButtonFilter
            // 
            this.radioButtonFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButtonFilter.AutoSize = true;
            this.radioButtonFilter.Location = new System.Drawing.Point(6, 102);
            this.radioButtonFilter.Name = "radioButtonFilter";
            this.radioButtonFilter.Size = new System.Drawing.Size(187, 16);
            this.radioButtonFilter.TabIndex = 1;
            this.radioButtonFilter.Text = "図面サイズ、印刷マークで絞り込む";
            this.radioButtonFilter.UseVisualStyleBackColor = true;
            this.radioButtonFilter.CheckedChanged += new System.EventHandler(this.RadioButtonFilter_CheckedChanged);
            // 
            // radioButtonLayout
            // 
            this.radioButtonLayout.AutoSize = true;
            this.radioButtonLayout.Checked = true;
            this.radioButtonLayout.Location = new System.Drawing.Point(9, 9);
            this.radioButtonLayout.Name = "radioButtonLayout";
            this.radioButtonLayout.Size = new System.Drawing.Size(119, 16);
            this.radioButtonLayout.TabIndex = 0;
            this.radioButtonLayout.TabStop = true;
            this.radioButtonLayout.Text = "レイアウトを選択する";
            this.radioButtonLayout.UseVisualStyleBackColor = true;
            this.radioButtonLayout.CheckedChanged += new System.EventHandler(this.RadioButtonLayout_CheckedChanged);
            // 
            // treeViewLayout
            // 
            this.treeViewLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewLayout.CheckAllButton = this.buttonCheckAll;
            this.treeViewLayout.CollapseAllButton = this.minusButton;
            this.treeViewLayout.ExpandAllButton = this.plusButton;
            this.treeViewLayout.Indent = 19;
            this.treeViewLayout.Location = new System.Drawing.Point(24, 28);
            this.treeViewLayout.Name = "treeViewLayout";
            this.treeViewLayout.Size = new System.Drawing.Size(298, 46);
            this.treeViewLayout.TabIndex = 3;
            this.treeViewLayout.UncheckAllButton = this.buttonUncheckAll;
            // 
            // RebroToGoSettingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 291);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RebroToGoSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RebroToGo設定";
            this.tabControl.ResumeLayout(false);
            this.tabGroupPage.ResumeLayout(false);
            this.tabOutputPage.ResumeLayout(false);
            this.tabOutputPage.PerformLayout();
            this.groupBoxFilter.ResumeLayout(false);
            this.groupBoxFilter.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// フォームのロード処理を行います。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Calls the base first so the Load event is raised before the controls are filled.
            base.OnLoad(e);

            // グループ設定初期化
            InitGroupList();

            // 図面出力設定初期化
            foreach (TreeNode groupNode in treeViewLayout.Nodes)
            {
                // SetLayouts builds a two-level tree of group nodes and layout nodes, and it
                // checks every node. So here only layouts whose ID is in SkipLayoutIDs are
                // unchecked. Each one's group box is then recomputed from its children.
                foreach (TreeNode layoutNode in groupNode.Nodes)
                {
                    Layout layout = (Layout)layoutNode.Tag;
                    if (toRebroToGoInfo.SkipLayoutIDs.Contains(layout.ID))
                    {
                        treeViewLayout.SetCheckBox(layoutNode, false);
                        treeViewLayout.UpdateCheckBoxOfParentNode(layoutNode);
                    }
                }
            }
            checkBoxSortSize.Checked = toRebroToGoInfo.IsSizeFilterEnabled;
            if (!string.IsNullOrEmpty(toRebroToGoInfo.SizeFilter))
            {
                string sizeName = toRebroToGoInfo.SizeFilter;
                // The stored size is matched by name against the paper names SetLayouts added. If
                // the name is absent (index -1), the combo keeps its default first selection.
                int idx = comboBoxSortSize.Items.IndexOf(sizeName);
                if (idx >= 0)
                {
                    comboBoxSortSize.SelectedIndex = idx;
                }
            }
            checkBoxMark1.Checked = toRebroToGoInfo.IsMark1;
            checkBoxMark2.Checked = toRebroToGoInfo.IsMark2;
            checkBoxMark3.Checked = toRebroToGoInfo.IsMark3;
            checkBoxMark4.Checked = toRebroToGoInfo.IsMark4;
            // Both radio buttons are assigned explicitly. Each one's CheckedChanged handler calls
            // EnableOutputSettingControls with a fixed mode flag, which switches which group of
            // output controls is usable.
            if (toRebroToGoInfo.IsSelectLayout)
            {
                radioButtonLayout.Checked = true;
                radioButtonFilter.Checked = false;
            }
            else
            {
                radioButtonFilter.Checked = true;
                radioButtonLayout.Checked = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// フォームクローズ処理を行います。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            // Nothing is written back unless the dialog closed with OK. Detail options changed
            // through the detail button were already stored in toRebroToGoInfo, whatever button
            // closes this dialog.
            if (DialogResult == DialogResult.OK)
            {
                // Replaces the stored group list with the list box contents, in display order.
                toRebroToGoInfo.OutputEntityTreeInfos = CreateEntityTreeInfos();

                toRebroToGoInfo.IsSelectLayout = radioButtonLayout.Checked;

                // 図面出力設定
                toRebroToGoInfo.SkipLayoutIDs.Clear();
                // SkipLayoutIDs is rebuilt from scratch. Only layout nodes in the Unchecked state
                // are recorded, and the Contains test keeps an ID from being added twice.
                foreach (TreeNode groupNode in treeViewLayout.Nodes)
                {
                    foreach (TreeNode layoutNode in groupNode.Nodes)
                    {
                        if (treeViewLayout.GetCheckBoxState(layoutNode) == ThreeStateCheckTreeView.CheckBoxState.Unchecked)
                        {
                            Layout layout = (Layout)layoutNode.Tag;
                            if (!toRebroToGoInfo.SkipLayoutIDs.Contains(layout.ID))
                            {
                                toRebroToGoInfo.SkipLayoutIDs.Add(layout.ID);
                            }
                        }
                    }
                }
                // 絞込み
                if (checkBoxSortSize.Checked)
                {
                    // A checked size box with no selection, for example when no visible layouts
                    // gave any paper names, is saved as a disabled filter with a null name.
                    int idx = comboBoxSortSize.SelectedIndex;
                    if (idx >= 0)
                    {
                        toRebroToGoInfo.IsSizeFilterEnabled = true;
                        toRebroToGoInfo.SizeFilter = comboBoxSortSize.Items[idx].ToString();
                    }
                    else
                    {
                        toRebroToGoInfo.IsSizeFilterEnabled = false;
                        toRebroToGoInfo.SizeFilter = null;
                    }
                }
                else
                {
                    toRebroToGoInfo.IsSizeFilterEnabled = false;
                    toRebroToGoInfo.SizeFilter = null;
                }

                // Mark flags are saved in both output modes, not only when the filter mode is
                // selected.
                toRebroToGoInfo.IsMark1 = checkBoxMark1.Checked;
                toRebroToGoInfo.IsMark2 = checkBoxMark2.Checked;
                toRebroToGoInfo.IsMark3 = checkBoxMark3.Checked;
                toRebroToGoInfo.IsMark4 = checkBoxMark4.Checked;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// グループリストを初期化します。
        /// </summary>
        private void InitGroupList()
        {
            // Cleared first so that a second call does not duplicate entries.
            listBox.Items.Clear();

            EntityTreePanel entityTreePanel = EntityTreePanel;
            if (entityTreePanel != null)
            {
                EntityTreeSettings settings = entityTreePanel.Settings;
                // With empty settings the list stays empty and nothing is selected, so Edit,
                // Delete, Up and Down stay disabled.
                if (settings.IsEmpty())
                {
                    GC.KeepAlive(this);
                    return;
                }

                // When the stored list is not fresh, its entries are shown as saved. Otherwise a
                // single default entry is built from the settings.
                if (!toRebroToGoInfo.OutputEntityTreeInfos.IsFresh)
                {
                    // リストビューにアイテムを追加します。
                    foreach (ToRebroToGoInfo.EntityTreeInfo eti in toRebroToGoInfo.OutputEntityTreeInfos)
                    {
                        listBox.Items.Add(eti);
                    }
                }
                else
                {
                    // 0番目の処理名を抽出し、新しい設定を作成する
                    string[] processNames = settings.GetSettingNamesWithExternalArray();
                    ToRebroToGoInfo.EntityTreeInfo info = new ToRebroToGoInfo.EntityTreeInfo();
                    // The default entry uses the first setting name as both KindName and
                    // ProcessName, with an empty hierarchy path.
                    string processName = processNames[0];
                    info.KindName = processName; //変更対象KindNameを保持しておく
                    info.ProcessName = processName;
                    info.HierarchyPath = "";
                    listBox.Items.Add(info);
                }

                // リストボックスの１番目のアイテムを選択する
                if (listBox.Items.Count > 0)
                {
                    // Selecting the first item raises SelectedIndexChanged, which enables Edit and
                    // Delete and sets Up and Down.
                    listBox.SelectedIndex = 0;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// EntityTreeInfos を作成します。
        /// </summary>
        /// <returns>EntityTreeInfos</returns>
        private ToRebroToGoInfo.EntityTreeInfos CreateEntityTreeInfos()
        {
            ToRebroToGoInfo.EntityTreeInfos outputEntityTreeInfos = new ToRebroToGoInfo.EntityTreeInfos();
            // Items that are not EntityTreeInfo are skipped. The list order, including
            // drag-and-drop reordering, becomes the saved order.
            foreach (object item in listBox.Items)
            {
                ToRebroToGoInfo.EntityTreeInfo eti = item as ToRebroToGoInfo.EntityTreeInfo;
                if (eti == null) continue;
                outputEntityTreeInfos.Add(eti);
            }
            GC.KeepAlive(this);
            return outputEntityTreeInfos;
        }

        /// <summary>
        /// 図面出力設定コントロールのEnabledを切り替えます。
        /// </summary>
        /// <param name="isLayout"></param>
        private void EnableOutputSettingControls(bool isLayout)
        {
            // The layout-tree controls and the filter controls are enabled as two mutually
            // exclusive groups decided by isLayout.
            treeViewLayout.Enabled = isLayout;
            plusButton.Enabled = isLayout;
            minusButton.Enabled = isLayout;
            buttonCheckAll.Enabled = isLayout;
            buttonUncheckAll.Enabled = isLayout;

            helpIconFilter.Enabled = !isLayout;
            checkBoxMark1.Enabled = !isLayout;
            checkBoxMark2.Enabled = !isLayout;
            checkBoxMark3.Enabled = !isLayout;
            checkBoxMark4.Enabled = !isLayout;
            checkBoxSortSize.Enabled = !isLayout;
            // When the filter group becomes usable, the size combo follows the size checkbox
            // through its handler, which ignores its null arguments. Otherwise the combo is simply
            // disabled.
            if (checkBoxSortSize.Enabled)
            {
                CheckBoxSortSize_CheckedChanged(null, null);
            }
            else
            {
                comboBoxSortSize.Enabled = false;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図枠設定の処理名コレクションを取得します。
        /// </summary>
        /// <param name="exceptSelectItem">選択しているアイテムを除くフラグです。</param>
        /// <returns>図枠設定の処理名コレクション</returns>
        private StringCollection GetAllProcessNames(bool exceptSelectItem)
        {
            // Gives the group dialog the process names already in use. With exceptSelectItem true,
            // the selected entry's own name is left out so an edited entry can keep it. Example:
            // items A, B, C with index 1 selected give A, C for true and A, B, C for false.
            StringCollection processNames = new StringCollection();
            int count = listBox.Items.Count;
            int selectedIndex = listBox.SelectedIndex;
            for (int i = 0; i < count; i++)
            {
                if (!exceptSelectItem || i != selectedIndex)
                {
                    ToRebroToGoInfo.EntityTreeInfo eti = listBox.Items[i] as ToRebroToGoInfo.EntityTreeInfo;
                    if (eti != null)
                    {
                        processNames.Add(eti.ProcessName);
                    }
                }
            }

            GC.KeepAlive(this);
            return processNames;
        }

        /// <summary>
        /// 値をロードします。
        /// </summary>
        /// <param name="settings">SettingsProvider</param>
        public void Load(SettingsProvider settings)
        {
            // Fills toRebroToGoInfo from stored settings. It needs to run before the form loads,
            // since OnLoad copies these values into the controls.
            toRebroToGoInfo.Load(settings, SettingsPrefixKey);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 値を保存します。
        /// </summary>
        /// <param name="settings">SettingsProvider</param>
        public void Save(SettingsProvider settings)
        {
            toRebroToGoInfo.Save(settings, SettingsPrefixKey);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトを設定します。
        /// </summary>
        /// <param name="layouts">Layouts</param>
        /// <param name="layoutOrder">レイアウトのIDの配列</param>
        public void SetLayouts(Layouts layouts, uint[] layoutOrder)
        {
            if (layouts != null && layoutOrder != null)
            {
                // A new image list is created for each call, starting with the group icon.
                treeViewLayout.ImageList = SmallImages.CreateImageList(16, 16, "LayoutTabGroup");

                TreeNode groupNode = null;
                for (int i = 0; i < layoutOrder.Length; i++)
                {
                    // IDs come from layoutOrder, so the tree follows that order. Missing layouts
                    // and layouts with TabHide set are skipped.
                    int layoutId = (int)layoutOrder[i];
                    Layout layout = layouts[(uint)layoutId];
                    if (layout != null && !layout.TabHide)
                    {
                        // A new group node starts whenever a layout's group text differs from the
                        // previous visible layout's. Example: group texts X, X, Y, X give nodes X
                        // with two layouts, Y with one, then a second X with one.
                        if (groupNode == null || groupNode.Text != layout.TabGroupText)
                        {
                            groupNode = new TreeNode();
                            groupNode.Text = layout.TabGroupText;
                            groupNode.ImageKey = "LayoutTabGroup";
                            groupNode.SelectedImageKey = groupNode.ImageKey;
                            treeViewLayout.Nodes.Add(groupNode);
                            treeViewLayout.SetCheckBox(groupNode, true);
                        }
                        // One icon is made per distinct tab color, keyed by the color value, and
                        // shared by all layouts with that color.
                        string key = string.Format("LayoutTab({0})", layout.TabColor);
                        if (!treeViewLayout.ImageList.Images.ContainsKey(key))
                        {
                            uint tabColor = layout.TabColor;
                            treeViewLayout.ImageList.Images.Add(key, SmallImages.get_LayoutIcon(tabColor));
                        }
                        TreeNode layoutNode = new TreeNode();
                        layoutNode.Tag = layout;
                        layoutNode.Text = layout.Name;
                        layoutNode.ImageKey = key;
                        layoutNode.SelectedImageKey = layoutNode.ImageKey;
                        groupNode.Nodes.Add(layoutNode);
                        treeViewLayout.SetCheckBox(layoutNode, true);
                    }
                }
                treeViewLayout.ExpandAll();
                if (treeViewLayout.Nodes.Count > 0)
                {
                    treeViewLayout.SelectedNode = treeViewLayout.Nodes[0];
                }

                // The paper names of visible layouts are listed once each, in the order they first
                // appear, and the first one is selected by default.
                comboBoxSortSize.Items.Clear();
                for (int i = 0; i < layoutOrder.Length; i++)
                {
                    int layoutId = (int)layoutOrder[i];
                    Layout layout = layouts[(uint)layoutId];
                    if (layout != null && !layout.TabHide)
                    {
                        string paperName = layout.PaperName;
                        if (!comboBoxSortSize.Items.Contains(paperName))
                        {
                            string size = layout.PaperName;
                            comboBoxSortSize.Items.Add(size);
                        }
                    }
                }

                if (comboBoxSortSize.Items.Count > 0)
                {
                    comboBoxSortSize.SelectedIndex = 0;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ListBoxで、選択したインデックスが変更されたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">ListBox</param>
        /// <param name="e">EventArgs</param>
        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Example with three items: index 0 enables Up off and Down on, index 2 gives Up on
            // and Down off, and no selection (-1) disables Edit, Delete, Up and Down.
            bool f = listBox.SelectedIndex >= 0;
            buttonEdit.Enabled = f;
            buttonDel.Enabled = f;
            buttonUp.Enabled = listBox.SelectedIndex >= 1;
            bool g = false;
            if (f)
            {
                var last = listBox.Items.Count - 1;
                g = listBox.SelectedIndex < last;
            }
            buttonDown.Enabled = g;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ListBoxで、アイテムがダブルクリックされたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">ListBox</param>
        /// <param name="e">EventArgs</param>
        private void ListBox_ItemDoubleClick(object sender, EventArgs e)
        {
            // A double-click does the same as the Edit button on the selected item.
            ButtonEdit_ButtonClick(this, null);
        }

        /// <summary>
        /// 追加ボタンがクリックされたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">FlatButton</param>
        /// <param name="e">EventArgs</param>
        private void ButtonAdd_ButtonClick(object sender, EventArgs e)
        {
            // Adding needs an assigned panel whose settings are not empty. Otherwise an error
            // message is shown and the list is unchanged.
            if (EntityTreePanel != null && !EntityTreePanel.Settings.IsEmpty())
            {
                RebroToGoGroupSettingDialog dialog = new RebroToGoGroupSettingDialog();
                dialog.Text = "グループ設定の追加";
                dialog.EntityTreePanel = EntityTreePanel;
                // Every listed name counts as used, because the new entry has none of its own yet.
                dialog.UsingProcessNames = GetAllProcessNames(false);
                if (ModalDialog.Show(dialog, "RebroToGoGroupSettingDialog.Size.") == DialogResult.OK)
                {
                    ToRebroToGoInfo.EntityTreeInfo outputEntityTreeInfo = dialog.OutputEntityTreeInfo;
                    // Selecting the index returned by Add makes the new entry current and
                    // refreshes the button states.
                    int idx = listBox.Items.Add(outputEntityTreeInfo);
                    listBox.SelectedIndex = idx;
                    listBox.Invalidate();
                }

                GC.KeepAlive(this);
            }
            else
            {
                // 系統管理が用意されていない場合は除外します。
                ValleLia.Application.MessageBox.ShowError("系統管理の設定が存在しないので追加できません。", Text);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 編集ボタンがクリックされたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">FlatButton</param>
        /// <param name="e">EventArgs</param>
        private void ButtonEdit_ButtonClick(object sender, EventArgs e)
        {
            if (EntityTreePanel != null && !EntityTreePanel.Settings.IsEmpty())
            {
                // If nothing is selected, or the item is not an EntityTreeInfo, nothing is edited.
                ToRebroToGoInfo.EntityTreeInfo outputEntityTreeInfo = listBox.SelectedItem as ToRebroToGoInfo.EntityTreeInfo;
                if (outputEntityTreeInfo == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                RebroToGoGroupSettingDialog dialog = new RebroToGoGroupSettingDialog();
                dialog.Text = "グループ設定の編集";
                dialog.EntityTreePanel = EntityTreePanel;
                dialog.OutputEntityTreeInfo = outputEntityTreeInfo;
                dialog.UsingProcessNames = GetAllProcessNames(true);
                if (ModalDialog.Show(dialog, "RebroToGoGroupSettingDialog.Size.") == DialogResult.OK)
                {
                    // The result is copied into the existing item object, so the list keeps the
                    // same reference. Invalidate redraws its text.
                    outputEntityTreeInfo.Copy(dialog.OutputEntityTreeInfo);
                    listBox.Invalidate();
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 削除ボタンがクリックされたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">FlatButton</param>
        /// <param name="e">EventArgs</param>
        private void ButtonDel_ButtonClick(object sender, EventArgs e)
        {
            // After removal, the same index (now the next item) is selected, or else the new last
            // item. Example: three items with index 2 removed leave count 2, so index 1 is
            // selected. Removing the only item leaves nothing selected.
            int selectedIndex = listBox.SelectedIndex;
            if (selectedIndex >= 0)
            {
                listBox.Items.RemoveAt(selectedIndex);
                int count = listBox.Items.Count;
                if (selectedIndex < count)
                {
                    listBox.SelectedIndex = selectedIndex;
                }
                else if (count > 0)
                {
                    listBox.SelectedIndex = count - 1;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトを選択するラジオボタンのCheckedChangedイベントを処理します。
        /// </summary>
        /// <param name="sender">RadioButton</param>
        /// <param name="e">EventArgs</param>
        private void RadioButtonLayout_CheckedChanged(object sender, EventArgs e)
        {
            EnableOutputSettingControls(true);
        }

        /// <summary>
        /// 絞り込むラジオボタンのCheckedChangedイベントを処理します。
        /// </summary>
        /// <param name="sender">RadioButton</param>
        /// <param name="e">EventArgs</param>
        private void RadioButtonFilter_CheckedChanged(object sender, EventArgs e)
        {
            EnableOutputSettingControls(false);
        }

        /// <summary>
        /// 図面サイズのチェックボックスのCheckedChangedイベントを処理します。
        /// </summary>
        /// <param name="sender">CheckBox</param>
        /// <param name="e">EventArgs</param>
        private void CheckBoxSortSize_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxSortSize.Enabled = checkBoxSortSize.Checked;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 詳細設定ボタンのClickイベントを処理します。
        /// </summary>
        /// <param name="sender">FlatButton</param>
        /// <param name="e">EventArgs</param>
        private void FlatButtonDetail_ButtonClick(object sender, EventArgs e)
        {
            ExportPDFDialog dialog = new ExportPDFDialog();
            dialog.EnableRebroToGoMode();
            
            // ColorType is stored as a string: "mono" maps to black and "gray" to grayscale. Any
            // other value, including null, opens the dialog in color.
            if (toRebroToGoInfo.ColorType == "mono")
                dialog.PrintColor = ExportPDFDialog.PrintColorTypes.Black;
            else if (toRebroToGoInfo.ColorType == "gray")
                dialog.PrintColor = ExportPDFDialog.PrintColorTypes.GrayScale;
            else
                dialog.PrintColor = ExportPDFDialog.PrintColorTypes.Color;

            dialog.Paint = toRebroToGoInfo.Paint;
            dialog.NotUseNonSearchLayerColor = toRebroToGoInfo.NotUseNonSearchLayerColor;
            dialog.IsPrintOriginalColorExternalLayer = toRebroToGoInfo.NotUseExternalColor;
            dialog.EmbedFont = toRebroToGoInfo.EmbedFont;
			// The password option is turned off for this export dialog, and no password value is
			// read back.
			dialog.EnabledPassword = false;
           
            dialog.Divide = toRebroToGoInfo.DivideLevel;
            dialog.Digits = toRebroToGoInfo.ShapeLevel;
            dialog.ImagePrecision = toRebroToGoInfo.ImageLevel;
            dialog.Microfigure = toRebroToGoInfo.MicroShape;
           
            // On cancel the detail options in toRebroToGoInfo stay unchanged.
            if ( ModalDialog.Show( dialog ) != DialogResult.OK )
            {
                GC.KeepAlive( this );
                return;
            }

            // The chosen values are written straight into toRebroToGoInfo, mapping colors back to
            // "mono", "gray" or "color". This happens even if this dialog is later canceled.
            if ( dialog.PrintColor == ExportPDFDialog.PrintColorTypes.Black )
            {
                toRebroToGoInfo.ColorType = "mono";
            }
            else if ( dialog.PrintColor == ExportPDFDialog.PrintColorTypes.GrayScale )
            {
                toRebroToGoInfo.ColorType = "gray";
            }
            else
            {
                toRebroToGoInfo.ColorType = "color";
            }

            toRebroToGoInfo.Paint = dialog.Paint;
            toRebroToGoInfo.NotUseNonSearchLayerColor = dialog.NotUseNonSearchLayerColor;
            toRebroToGoInfo.NotUseExternalColor = dialog.IsPrintOriginalColorExternalLayer;
            toRebroToGoInfo.EmbedFont = dialog.EmbedFont;
            toRebroToGoInfo.DivideLevel = dialog.Divide;
            toRebroToGoInfo.ShapeLevel = dialog.Digits;
            toRebroToGoInfo.ImageLevel = dialog.ImagePrecision;
            toRebroToGoInfo.MicroShape = dialog.Microfigure;

            GC.KeepAlive( this );
        }

        /// <summary>
        /// 破棄
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose( bool disposing )
        {
            // When disposing, the finally block always runs base.Dispose(true), even if releasing
            // components throws. The return then skips the base.Dispose(false) call, which runs
            // only on the non-disposing path.
            if ( disposing )
            {
                try
                {
                    ___DestructMe___( );
                    return;
                }
                finally
                {
                    base.Dispose( true );
                }
            }

            base.Dispose( false );
        }
    }
}
