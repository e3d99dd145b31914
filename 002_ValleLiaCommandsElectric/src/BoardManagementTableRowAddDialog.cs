/*
 * Modal dialog that asks how many table rows to add. The user picks from an integer combo box
 * filled with 1 to 20 and then 25 to 50 in steps of 5. RowCount reads and writes the box's integer
 * value, and the OK and Cancel buttons set the dialog result that closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric {
    /// <summary>
    /// テーブル行追加ダイアログ
    /// </summary>
    public class BoardManagementTableRowAddDialog : Form {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.ValueBox rowCountComboBox;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BoardManagementTableRowAddDialog() {
            // Designer setup runs first and sets the border to None; the constructor then replaces
            // it with FixedDialog below.
            InitializeComponent();

            //規定フォントの設定
            DpiHelper.SetupDefaultFont(this);

            //サイズ変更不可に設定
            FormBorderStyle = FormBorderStyle.FixedDialog;

            //行数項目追加処理
            //1行から最大(20行)まで
            for(int number = 1; number <= 20; ++number) {
                // Adds 20 single-step entries, followed by six coarser ones (25, 30, 35, 40, 45,
                // 50), for 26 choices in all.
                int value = number;
                rowCountComboBox.Items.Add(value.ToString());
            }

            //20行から少しずつ
            for(int number = 25; number <= 50; number += 5) {
                int value = number;
                rowCountComboBox.Items.Add(value.ToString());
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing) {
            // The designer container is disposed only on an explicit Dispose and only if it was
            // created.
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// コンポーネントの初期化
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementTableRowAddDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.rowCountComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            //
            // rowCountComboBox
            //
            resources.ApplyResources(this.rowCountComboBox, "rowCountComboBox");
            this.rowCountComboBox.Name = "rowCountComboBox";
            this.rowCountComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.rowCountComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            //
            // BoardManagementTableRowAddDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.rowCountComboBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BoardManagementTableRowAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #region プロパティー

        /// <summary>
        /// 行数プロパティー
        /// </summary>
        public int RowCount {
            get {
                // Returns the box's integer value; setting it before the dialog is shown
                // preselects a count.
                return rowCountComboBox.ValueInteger;
            }

            set {
                rowCountComboBox.ValueInteger = value;
            }
        }

        #endregion
    }
}
