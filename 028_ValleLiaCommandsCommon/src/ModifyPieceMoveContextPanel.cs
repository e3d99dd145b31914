/*
 * Mirrors the move command's two option panels on the context form. InitParam copies IsCommonView
 * and IsMoveAll from them into the radio buttons and the check box, and each control's change
 * handler writes its value straight back to the same panel object. Because the handlers are
 * attached in InitializeComponent before InitParam runs, setting the initial states already fires
 * them and writes the same values back.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 透明化コンテキストパネルクラス
    /// </summary>
    public partial class ModifyPieceMoveContextPanel : UserControl
    {

        private ModifyPieceMovePanel panel;
        private ModifyPieceMoveEditPanel editPanel;

        /// <summary>
        /// 透明化コンテキストパネルクラスのインスタンスを初期化する
        /// </summary>
        public ModifyPieceMoveContextPanel(ModifyPieceMovePanel panel, ModifyPieceMoveEditPanel editPanel)
        {
            try
            {
                // このコードは、Windows フォーム デザイナーで必要です。
                InitializeComponent();

                this.panel = panel;
                this.editPanel = editPanel;

                InitParam();

                // フォント設定
                DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                // If any setup step throws, the partly built control is disposed before the
                // exception is rethrown.
                Dispose(true);
                throw;
            }
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyPieceMoveContextPanel));
            radioButtonCurrentViewOnly = new System.Windows.Forms.RadioButton();
            radioButtonAllViews = new System.Windows.Forms.RadioButton();
            moveAllCheckBox = new System.Windows.Forms.CheckBox();
            SuspendLayout();

            resources.ApplyResources(radioButtonCurrentViewOnly, "radioButtonCurrentViewOnly");
            radioButtonCurrentViewOnly.Name = "radioButtonCurrentViewOnly";
            radioButtonCurrentViewOnly.TabStop = true;
            radioButtonCurrentViewOnly.UseVisualStyleBackColor = true;
            radioButtonCurrentViewOnly.CheckedChanged += new System.EventHandler(RadioButton_CheckedChanged);

            resources.ApplyResources(radioButtonAllViews, "radioButtonAllViews");
            radioButtonAllViews.Name = "radioButtonAllViews";
            radioButtonAllViews.TabStop = true;
            radioButtonAllViews.UseVisualStyleBackColor = true;
            radioButtonAllViews.CheckedChanged += new System.EventHandler(RadioButton_CheckedChanged);

            resources.ApplyResources(moveAllCheckBox, "moveAllCheckBox");
            moveAllCheckBox.Name = "moveAllCheckBox";
            moveAllCheckBox.UseVisualStyleBackColor = true;
            moveAllCheckBox.CheckedChanged += new System.EventHandler(MoveAllCheckBox_CheckedChanged);

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            var moveAll = moveAllCheckBox;
            Controls.Add(moveAll);
            var currentViewOnly = radioButtonCurrentViewOnly;
            Controls.Add(currentViewOnly);
            var allViews = radioButtonAllViews;
            Controls.Add(allViews);
            Name = "ModifyPieceMoveContextPanel";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// パラメータを初期化する
        /// </summary>
        private void InitParam()
        {
            // A null panel leaves the matching controls at their designer defaults.
            if (panel != null) {
                if (panel.IsCommonView) {
                    radioButtonAllViews.Checked = true;
                    radioButtonCurrentViewOnly.Checked = false;
                } else {
                    radioButtonAllViews.Checked = false;
                    radioButtonCurrentViewOnly.Checked = true;
                }
            }
            if (editPanel != null) {
                moveAllCheckBox.Checked = editPanel.IsMoveAll;
            }
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            panel.IsCommonView = radioButtonAllViews.Checked;
        }

        private void MoveAllCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            editPanel.IsMoveAll = moveAllCheckBox.Checked;
        }
    }
}
