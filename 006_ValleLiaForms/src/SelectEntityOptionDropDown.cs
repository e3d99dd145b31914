/*
 * A drop-down panel of entity selection options, with six command buttons and two check boxes
 * bound to Application.SelectEntitySettings. Construction builds the controls, sets a single fixed
 * border and widens the form to fit the longest button caption. OnShown registers the panel with
 * Application.FormManager, refreshes the button states and loads the check boxes from the
 * settings. Each check-box change writes straight back to those settings. A button click or the
 * Escape key closes the panel, and OnClosed unregisters it.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Forms
{
    /// <summary>
    /// システムエンティティ選択オプションドロップダウンフォーム
    /// </summary>
    public class SelectEntityOptionDropDown : Form
    {
        #region イベント
        /// <summary>
        /// コマンドボタンのクリックイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void CommandButton_ButtonClick(object sender, EventArgs e)
        {
            // All six buttons are wired to this handler, so any button click closes the panel.
            Close();
        }

        /// <summary>
		/// 基準線を含めるのチェックボックスのチェック状態が変更になったイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void SelectArchiBaseLineCheckBox_CheckedChanged(
            object sender,
            EventArgs e)
        {
            // Written at once on each toggle; OnShown reads the same setting back the next time
            // the panel is shown.
            Application.SelectEntitySettings.SelectArchiBaseLine
                = this.selectArchiBaseLineCheckBox.Checked;
        }

        /// <summary>
		/// 比較アングル基準のチェックボックスのチェック状態が変更になったイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント</param>
        private void BaseAngleCheckBox_CheckedChanged(
            object sender,
            EventArgs e)
        {
			// The same immediate write-through as the base line box, for the viewport base angle
			// setting.
			Application.SelectEntitySettings.UsedViewportBaseAngle
                = this.baseAngleCheckBox.Checked;
        }
        #endregion

        /// <summary>
        /// すべてのボタン
        /// </summary>
        private CommandButton allButton;

        /// <summary>
        /// 展開ボタン
        /// </summary>
        private CommandButton expendButton;

        /// <summary>
        /// label1
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// 経路絞込ボタン
        /// </summary>
        private CommandButton narrowDownButton;

        /// <summary>
        /// 端点を含めるボタン
        /// </summary>
        private CommandButton lastButton;
        
        /// <summary>
        /// 反転ボタン
        /// </summary>
        private CommandButton reverseButton;

        /// <summary>
        /// マスクボタン
        /// </summary>
        private CommandButton maskButton;

        /// <summary>
        /// label2
        /// </summary>
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// label3
        /// </summary>
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// 基準線を含めるチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox selectArchiBaseLineCheckBox;

        /// <summary>
        /// 比較アングル基準チェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox baseAngleCheckBox;

        /// <summary>
        /// label4
        /// </summary>
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectEntityOptionDropDown()
        {
            try
            {
                this.InitializeComponent();

                // Overrides the None border that InitializeComponent just set.
                this.FormBorderStyle = FormBorderStyle.FixedSingle;

                Application.DpiHelper.SetupDefaultFont(this);

                // Runs after SetupDefaultFont, so caption overflow is measured after the font
                // setup.
                this.InitializeButton();
            }
            catch
            {
                // Disposes the partly built form, then rethrows with the original stack.
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            // Runs on both paths; when disposing is true it runs after the container is released.
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityOptionDropDown));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.selectArchiBaseLineCheckBox = new System.Windows.Forms.CheckBox();
			this.baseAngleCheckBox = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.maskButton = new ValleLia.Forms.Controls.CommandButton();
			this.reverseButton = new ValleLia.Forms.Controls.CommandButton();
			this.lastButton = new ValleLia.Forms.Controls.CommandButton();
			this.narrowDownButton = new ValleLia.Forms.Controls.CommandButton();
			this.expendButton = new ValleLia.Forms.Controls.CommandButton();
			this.allButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label3.Name = "label3";
			// 
			// selectArchiBaseLineCheckBox
			// 
			resources.ApplyResources(this.selectArchiBaseLineCheckBox, "selectArchiBaseLineCheckBox");
			this.selectArchiBaseLineCheckBox.Name = "selectArchiBaseLineCheckBox";
			this.selectArchiBaseLineCheckBox.UseVisualStyleBackColor = true;
			this.selectArchiBaseLineCheckBox.CheckedChanged += new System.EventHandler(this.SelectArchiBaseLineCheckBox_CheckedChanged);
			// 
			// baseAngleCheckBox
			// 
			resources.ApplyResources(this.baseAngleCheckBox, "baseAngleCheckBox");
			this.baseAngleCheckBox.Name = "baseAngleCheckBox";
			this.baseAngleCheckBox.UseVisualStyleBackColor = true;
			this.baseAngleCheckBox.CheckedChanged += new System.EventHandler(this.BaseAngleCheckBox_CheckedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label4.Name = "label4";
			// 
			// maskButton
			// 
			resources.ApplyResources(this.maskButton, "maskButton");
			this.maskButton.Command = "Cmd.Property.Mask";
			this.maskButton.Name = "maskButton";
			this.maskButton.ShowImage = true;
			this.maskButton.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
			// 
			// reverseButton
			// 
			resources.ApplyResources(this.reverseButton, "reverseButton");
			this.reverseButton.Command = "Cmd.Operation.Reverse";
			this.reverseButton.Name = "reverseButton";
			this.reverseButton.ShowImage = true;
			this.reverseButton.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
			// 
			// lastButton
			// 
			resources.ApplyResources(this.lastButton, "lastButton");
			this.lastButton.Command = "Cmd.Operation.Last";
			this.lastButton.Name = "lastButton";
			this.lastButton.ShowImage = true;
			this.lastButton.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
			// 
			// narrowDownButton
			// 
			resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
			this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
			this.narrowDownButton.Name = "narrowDownButton";
			this.narrowDownButton.ShowImage = true;
			this.narrowDownButton.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
			// 
			// expendButton
			// 
			resources.ApplyResources(this.expendButton, "expendButton");
			this.expendButton.Command = "Cmd.Operation.Expand";
			this.expendButton.Name = "expendButton";
			this.expendButton.ShowImage = true;
			this.expendButton.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
			// 
			// allButton
			// 
			resources.ApplyResources(this.allButton, "allButton");
			this.allButton.Command = "Cmd.Operation.All";
			this.allButton.Name = "allButton";
			this.allButton.ShowImage = true;
			this.allButton.ButtonClick += new System.EventHandler(this.CommandButton_ButtonClick);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.baseAngleCheckBox);
			this.Controls.Add(this.selectArchiBaseLineCheckBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.maskButton);
			this.Controls.Add(this.reverseButton);
			this.Controls.Add(this.lastButton);
			this.Controls.Add(this.narrowDownButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.expendButton);
			this.Controls.Add(this.allButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SelectEntityOptionDropDown";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

        }
        #endregion

        #region ヘルプトピック
        /// <summary>
        /// ヘルプトピック取得
        /// </summary>
        /// <returns>ヘルプのトピック</returns>
        public string GetHelpTopic()
        {
            return "Guide.SelectEntity#Route";
        }

        #endregion

        /// <summary>
        /// ダイアログ上のキー入力を処理する
        /// </summary>
        /// <param name="keyData">キー</param>
        /// <returns>処理したか</returns>
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Escape closes the panel and returns true, so no later key handling sees it. Other
            // keys go to the base handling.
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        #region イベント

        /// <summary>
        /// フォームがはじめて表示されるときに発生するイベント
        /// </summary>
        /// <param name="e">イベント</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);

            this.allButton.UpdateState();
            this.expendButton.UpdateState();
            this.narrowDownButton.UpdateState();
            this.lastButton.UpdateState();
            this.reverseButton.UpdateState();
            this.maskButton.UpdateState();
            // Copies maskButton's enabled state, so this line must follow maskButton.UpdateState
            // to see the refreshed value.
            this.selectArchiBaseLineCheckBox.Enabled = this.maskButton.Enabled;
            // Setting Checked raises CheckedChanged only if the value changes, and then writes the
            // same value back to the settings.
            this.selectArchiBaseLineCheckBox.Checked = Application.SelectEntitySettings.SelectArchiBaseLine;
            this.baseAngleCheckBox.Checked = Application.SelectEntitySettings.UsedViewportBaseAngle;
        }

        /// <summary>
        /// Form が閉じられた後に発生するイベント
        /// </summary>
        /// <param name="e">イベント</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }

        #endregion

        /// <summary>
        /// ボタンの初期化
        /// </summary>
        private void InitializeButton()
        {
            int widthen = 0;
            // Walks only the form's direct children; CommandButtons nested inside other containers
            // are not reached.
            foreach (System.Windows.Forms.Control control in this.Controls)
            {
                CommandButton button = control as CommandButton;
                if (button != null)
                {
                    Application.ToolTip.SetByCommand(button, button.Command, false);
                    // The shortcut text is appended before measuring, so the overflow includes it.
                    button.AddShortcutKeyText();

                    int  over = button.GetTextOverLength();
                    // Keeps the largest overflow. For example, overflows of 0, 12 and 5 leave
                    // widthen at 12.
                    widthen = (over > widthen) ? over : widthen;
                }
            }

            // Zero or negative overflows leave the designed width. Otherwise the form grows by the
            // single largest overflow, for example 12.
            if (widthen > 0)
            {
                this.Width += widthen;
            }
        }
    }
}
