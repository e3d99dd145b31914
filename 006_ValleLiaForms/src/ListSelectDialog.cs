/*
 * Shows a checklist of names in a dialog and reports which ones the user leaves checked. The
 * caller fills the list with SetItem, shows the form, and reads back GetChecks, GetSelectNames or
 * GetSelectIndexs. The OK button is enabled only while at least one item is in the Checked state.
 * UpdateOkButton enforces this after each fill, select-all, clear-all and checkbox click. An
 * optional panel holds alias and overwrite radio buttons, exposed through SameNameOverwrite. When
 * the constructor flag is false, that panel is hidden and its space is given to the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    /// <summary>
    /// リスト選択ダイアログ
    /// </summary>
    public class ListSelectDialog : Form
    {
        #region 内部フィールド

        /// <summary>
        /// 同一オブジェクト名が存在時のオプションx
        /// </summary>
        private GroupBox sameNameGroupBox;
        /// <summary>
        /// 同一オブジェクト名を別名で取り込む
        /// </summary>
        private RadioButton aliasRadioButton;
        /// <summary>
        /// 同一オブジェクト名が存在したら上書きする
        /// </summary>
        private RadioButton overwriteRadioButton;
        /// <summary>
        /// タイトル
        /// </summary>
        private Label titleLabel;
        /// <summary>
        /// リスト
        /// </summary>
        private Controls.CheckedListBox checkedListBox;
        /// <summary>
        /// 全選択ボタン
        /// </summary>
        private Controls.FlatButton allSelectButton;
        /// <summary>
        /// 全解除ボタン
        /// </summary>
        private Controls.FlatButton allClearButton;
        /// <summary>
        /// OKボタン
        /// </summary>
        private Button okButton;
        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private Button cancelButton;
        /// <summary>
        /// Holds the same-name group box; its height is the amount the buttons move down and the
        /// list grows when the option is hidden.
        /// </summary>
        private Panel sameNamePanel;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region インスタンスの生成/終了

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sameNameOption">同一オブジェクト名オプションを使うか</param>
        public ListSelectDialog(bool sameNameOption)
        {
            // If any setup step throws, the form is disposed before rethrowing, so controls
            // already built are released.
            try
            {
                //
                // Windows Form デザイナ サポートに必要です。
                //
                InitializeComponent();

                // The designer leaves the border as None, and it is switched to Sizable here.
                // Making the designed size the minimum means the user can only enlarge the dialog.
                FormBorderStyle = FormBorderStyle.Sizable;
                MinimumSize = Size;

                //DPIに合わせたフォントの設定
                Application.DpiHelper.SetupDefaultFont(this);

                // This runs after InitializeComponent because it shifts the designed positions.
                // For example, with a panel height of 60, both buttons move 60 down and the list
                // grows 60 taller, filling the gap.
                if (!sameNameOption)
                {
                    sameNamePanel.Visible = false;
                    allSelectButton.Top = allSelectButton.Top + sameNamePanel.Height;
                    allClearButton.Top = allClearButton.Top + sameNamePanel.Height;
                    checkedListBox.Height =
                        checkedListBox.Height + sameNamePanel.Height;
                }
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後始末をする
        /// </summary>
        /// <param name="disposing">マネージ リソースは破棄されます。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block ensures the base form is still disposed even if disposing the
                // container throws.
                try
                {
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
                base.Dispose(disposing);
        }
        #endregion

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListSelectDialog));
            this.sameNameGroupBox = new System.Windows.Forms.GroupBox();
            this.aliasRadioButton = new System.Windows.Forms.RadioButton();
            this.overwriteRadioButton = new System.Windows.Forms.RadioButton();
            this.titleLabel = new System.Windows.Forms.Label();
            this.checkedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.allSelectButton = new ValleLia.Forms.Controls.FlatButton();
            this.allClearButton = new ValleLia.Forms.Controls.FlatButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.sameNamePanel = new System.Windows.Forms.Panel();
            this.sameNameGroupBox.SuspendLayout();
            this.sameNamePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // sameNameGroupBox
            // 
            resources.ApplyResources(this.sameNameGroupBox, "sameNameGroupBox");
            this.sameNameGroupBox.Controls.Add(this.aliasRadioButton);
            this.sameNameGroupBox.Controls.Add(this.overwriteRadioButton);
            this.sameNameGroupBox.Name = "sameNameGroupBox";
            this.sameNameGroupBox.TabStop = false;
            // 
            // aliasRadioButton
            // 
            this.aliasRadioButton.Checked = true;
            resources.ApplyResources(this.aliasRadioButton, "aliasRadioButton");
            this.aliasRadioButton.Name = "aliasRadioButton";
            this.aliasRadioButton.TabStop = true;
            this.aliasRadioButton.UseVisualStyleBackColor = true;
            // 
            // overwriteRadioButton
            // 
            resources.ApplyResources(this.overwriteRadioButton, "overwriteRadioButton");
            this.overwriteRadioButton.Name = "overwriteRadioButton";
            this.overwriteRadioButton.UseVisualStyleBackColor = true;
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // checkedListBox
            // 
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            this.checkedListBox.MultiSelectMode = false;
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.CheckBoxClick += new System.EventHandler(this.CheckedListBox_CheckBoxClick);
            // 
            // allSelectButton
            // 
            resources.ApplyResources(this.allSelectButton, "allSelectButton");
            this.allSelectButton.FlatStyle = false;
            this.allSelectButton.Name = "allSelectButton";
            this.allSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allSelectButton.ButtonClick += new System.EventHandler(this.AllSelectButton_ButtonClick);
            // 
            // allClearButton
            // 
            resources.ApplyResources(this.allClearButton, "allClearButton");
            this.allClearButton.FlatStyle = false;
            this.allClearButton.Name = "allClearButton";
            this.allClearButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.allClearButton.ButtonClick += new System.EventHandler(this.AllClearButton_ButtonClick);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // sameNamePanel
            // 
            resources.ApplyResources(this.sameNamePanel, "sameNamePanel");
            this.sameNamePanel.Controls.Add(this.sameNameGroupBox);
            this.sameNamePanel.Name = "sameNamePanel";
            // 
            // ListSelectDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.sameNamePanel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.checkedListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.allClearButton);
            this.Controls.Add(this.allSelectButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListSelectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.sameNameGroupBox.ResumeLayout(false);
            this.sameNamePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region プロパティ

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            // Reads and writes the label text directly; nothing else is stored.
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        /// <summary>
        /// 同一オブジェクト名を含む場合に上書きするかどうか
        /// </summary>
        public bool SameNameOverwrite
        {
            // The designer checks the alias radio button, so this is false until the user or
            // caller selects overwrite.
            get { return overwriteRadioButton.Checked; }
            set { overwriteRadioButton.Checked = value; }
        }
        #endregion

        #region publicメソッド

        /// <summary>
        /// アイテムの設定
        /// </summary>
        /// <param name="names">名前配列</param>
        /// <param name="checks">選択状態配列</param>
        public void SetItem(string[] names, bool[] checks)
        {
            // An item is unchecked only when checks is non-null, long enough to cover index i, and
            // false there; any other case checks it. For example, names {"a","b","c"} with checks
            // {true,false} gives a checked, b unchecked, c checked, and a null checks array checks
            // every item. A null names throws NullReferenceException.
            CheckState state;

            for (int i = 0; i < names.Length; i++)
            {
                //checksの指定があれば、設定
                if ((checks != null) && (checks.Length > i) && !checks[i])
                {
                    state = CheckState.Unchecked;
                }
                else
                {
                    state = CheckState.Checked;
                }

                checkedListBox.Add(names[i], state);
            }

            //OKボタンの更新
            UpdateOkButton();
        }

        /// <summary>
        /// アイテムの設定
        /// </summary>
        /// <param name="names">名前コレクション</param>
        /// <param name="checks">選択状態配列</param>
        public void SetItem(StringCollection names, bool[] checks)
        {
            // Follows the same check rule as the array overload, with a StringCollection as the
            // source of names.
            CheckState state;

            for (int i = 0; i < names.Count; i++)
            {
                //checksの指定があれば、設定
                if ((checks != null) && (checks.Length > i) && !checks[i])
                {
                    state = CheckState.Unchecked;
                }
                else
                {
                    state = CheckState.Checked;
                }

                checkedListBox.Add(names[i], state);
            }

            //OKボタンの更新
            UpdateOkButton();
        }

        /// <summary>
        /// 一覧の選択状態を取得
        /// </summary>
        /// <returns>一覧の選択状態配列</returns>
        public bool[] GetChecks()
        {
            // Returns one entry per list item, at the same index, so the result lines up with
            // GetSelectIndexs and the item order.
            bool[] checks = new bool[checkedListBox.Items.Count];

            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                checks[i] = this.checkedListBox.get_ItemChecked(i);
            }

            return checks;
        }

        /// <summary>
        /// 選択されている名前の配列を取得
        /// </summary>
        /// <returns>選択されている名前の配列</returns>
        public String[] GetSelectNames()
        {
            // Collects the text of checked items in list order and returns an empty array when
            // nothing is checked.
            List<string> list = new List<string>();

            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (this.checkedListBox.get_ItemChecked(i))
                {
                    list.Add(this.checkedListBox.get_ItemText(i));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// 選ばれているアイテムのインデックス配列を取得
        /// </summary>
        /// <returns>インデックス配列</returns>
        public int[] GetSelectIndexs()
        {
            // Indexes are added while scanning upward, so the array is in ascending order and
            // empty when nothing is checked.
            List<int> list = new List<int>();

            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (checkedListBox.get_ItemChecked(i))
                {
                    list.Add(i);
                }
            }

            return list.ToArray();
        }

        #endregion

        #region privateメソッド
        /// <summary>
        /// OKボタンの更新
        /// </summary>
        private void UpdateOkButton()
        {
            // Only CheckState.Checked counts, so an indeterminate item does not enable OK. An
            // empty list leaves OK disabled.
            bool enabled = false;

            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (checkedListBox.get_ItemCheckState(i) == CheckState.Checked)
                {
                    enabled = true;
                    break;
                }
            }

            okButton.Enabled = enabled;
        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// 全選択クリック
        /// </summary>
        private void AllSelectButton_ButtonClick(object sender, EventArgs e)
        {
            // The OK state is re-evaluated after the bulk change, since the list contents decide
            // whether OK is allowed.
            checkedListBox.SetAllChecked(true);
            UpdateOkButton();
        }

        /// <summary>
        /// 全解除クリック
        /// </summary>
        private void AllClearButton_ButtonClick(object sender, EventArgs e)
        {
            // Once every item is cleared, the recheck finds no Checked item and disables OK.
            checkedListBox.SetAllChecked(false);
            UpdateOkButton();
        }

        /// <summary>
        /// 選択状態の変化イベントハンドラ
        /// </summary>
        private void CheckedListBox_CheckBoxClick(object sender, EventArgs e)
        {
            // Each checkbox click re-evaluates OK, so unchecking the last checked item disables
            // it.
            UpdateOkButton();
        }
        #endregion
    }
}
