/*
 * Shows the given data link setting type names as a check list, all checked at first, so the user
 * can pick which ones to save or load. The constructor sets the title from the mode and fills the
 * list. In load mode it also shows the overwrite checkbox, restoring its state from the
 * "DataLinkSettingsSaveLoadDialog.OverWrite" parameter, which OnClosed writes back. Every path
 * that changes checks (the first fill, select all, clear all and clicking a box) ends in
 * CheckedListBox_CheckBoxClick, which keeps OK enabled only while at least one name is checked.
 * After closing, the caller reads GetCheckedDataLinkTypeName and IsOverWrite.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 保存／読み込みするデータリンク設定のタイプを選択するダイアログです。
    /// </summary>
    public class DataLinkSettingsSaveLoadDialog : System.Windows.Forms.Form
    {
        #region インスタンス変数

        private Button buttonUnselect;
        private Button buttonSelect;
        private Button okButton;
        private Button cancelButton;
        private ValleLia.Forms.Controls.CheckedListBox checkedListBox;
        private Label label1;
        private CheckBox checkBoxOverWrite;
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Names in the caller's order; SetTypeName adds rows in this same order, so list row i
        /// stands for usingNames[i].
        /// </summary>
        List<string> usingNames;

        /// <summary>
        /// true when opened in load mode, where the overwrite checkbox is shown.
        /// </summary>
        bool isLoadMode;
        #endregion
        #region コンストラクタ

        /// <param name="isLoad">true: 読み込み、false: 保存</param>
        public DataLinkSettingsSaveLoadDialog(List<string> names, bool isLoad)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            //既定のフォントを設定
            DpiHelper.SetupDefaultFont(this);

            isLoadMode = isLoad;
            if (isLoad)
            {
                Text = "データリンク設定ファイルの読み込み";
                checkBoxOverWrite.Visible = true;
                // Restores the overwrite choice from the stored parameter, falling back to true
                // when none is stored; only the checkbox is touched, so running before the list is
                // filled is fine.
                InitDialog();
            }
            else
            {
                Text = "データリンク設定ファイルの保存";
                checkBoxOverWrite.Visible = false;
            }

            // Held by reference, not copied; it must be set before SetTypeName, which reads it.
            usingNames = names;
            // Fills the rows and then computes the OK button state; with an empty list OK stays
            // disabled.
            SetTypeName();
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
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

        #endregion

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkSettingsSaveLoadDialog));
            this.buttonUnselect = new Button();
            this.buttonSelect = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.checkedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.label1 = new Label();
            this.checkBoxOverWrite = new CheckBox();
            this.SuspendLayout();
            // 
            // buttonUnselect
            // 
            resources.ApplyResources(this.buttonUnselect, "buttonUnselect");
            this.buttonUnselect.Name = "buttonUnselect";
            this.buttonUnselect.UseVisualStyleBackColor = true;
            this.buttonUnselect.Click += new EventHandler(this.ButtonUnselect_Click);
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new EventHandler(this.ButtonSelect_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Enabled = false;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // checkedListBox
            // 
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            this.checkedListBox.FormattingEnabled = true;
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.RowsDownButton = null;
            this.checkedListBox.RowsUpButton = null;
            this.checkedListBox.CheckBoxClick += new EventHandler(this.CheckedListBox_CheckBoxClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxOverWrite
            // 
            resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
            this.checkBoxOverWrite.Name = "checkBoxOverWrite";
            this.checkBoxOverWrite.UseVisualStyleBackColor = true;
            // 
            // DataLinkSettingsSaveLoadDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.checkBoxOverWrite);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkedListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.buttonUnselect);
            this.Controls.Add(this.buttonSelect);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataLinkSettingsSaveLoadDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Reads and writes the checkbox directly; in save mode the box is hidden but the property
        /// still works.
        /// </summary>
        public bool IsOverWrite
        {
            get
            {
                bool isOverWrite = checkBoxOverWrite.Checked;
                return isOverWrite;
            }
            set
            {
                checkBoxOverWrite.Checked = value;
            }
        }

        #endregion

        #region 内部関数
        /// <summary>
        /// 上書き設定を初期化する
        /// </summary>
        void InitDialog()
        {
            string parameterName = "DataLinkSettingsSaveLoadDialog.OverWrite";
            IsOverWrite = Parameters.GetBoolean(parameterName, true);
        }
        #endregion

        #region ボタン関連処理

        /// <summary>
        /// タイプ名リストをチェックボックスリストへセットする
        /// </summary>
        public void SetTypeName()
        {
            for (int i = 0; i < usingNames.Count; i++)
            {
                checkedListBox.Add(usingNames[i], CheckState.Checked);
            }
            // Refreshes the OK button because adding rows does not pass through the click handler.
            CheckedListBox_CheckBoxClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// チェックが入っているタイプ名リストを取得
        /// </summary>
        /// <returns></returns>
        public List<string> GetCheckedDataLinkTypeName()
        {
            List<string> list = new List<string>();

            // Relies on the row order matching usingNames: with names {"A","B","C"} and B
            // unchecked, rows 0 and 2 are checked and the result is {"A","C"}.
            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (checkedListBox.get_ItemCheckState(i) == CheckState.Checked)
                {
                    list.Add(usingNames[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Stores the checkbox value whenever the dialog closes in load mode, whether by OK or Cancel.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            // Save mode leaves the stored overwrite choice untouched.
            if (!isLoadMode)
            {
                return;
            }
            string parameterName = "DataLinkSettingsSaveLoadDialog.OverWrite";
            // Same key that InitDialog reads, so the next load-mode dialog opens with this choice.
            Parameters.set_Boolean(parameterName, IsOverWrite);
        }

        /// <summary>
        /// 「全て選択」ボタンをクリック
        /// </summary>
        private void ButtonSelect_Click(object sender, System.EventArgs e)
        {
            checkedListBox.SetAllChecked(true);
            // Bulk changes do not go through the click handler, so the OK state is recomputed
            // here.
            CheckedListBox_CheckBoxClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// 「全て解除」ボタンをクリック
        /// </summary>
        private void ButtonUnselect_Click(object sender, System.EventArgs e)
        {
            checkedListBox.SetAllChecked(false);
            CheckedListBox_CheckBoxClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// チェックボックスをクリック
        /// </summary>
        private void CheckedListBox_CheckBoxClick(object sender, System.EventArgs e)
        {
            // Builds the full checked list just to count it; zero checked names disables OK.
            okButton.Enabled = GetCheckedDataLinkTypeName().Count > 0;
        }
        #endregion
    }
}
