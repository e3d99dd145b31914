/*
 * A user control that edits a set/delete mode and a length string, and keeps both in step with a
 * SetFakedLengthPanel. The constructor copies the panel's mode, length text and enabled flag into
 * the radio buttons and text box. After that, edits in the controls are written back to the panel.
 * bStarted stays false until that first copy is finished, so setting the initial text does not
 * echo the value back to the panel.
 */
using static ValleLia.Application;
using System;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ダクト・配管の長さを設定するダイアログボックス
    /// </summary>
    /// <remarks>
    /// '19/10/11
    /// </remarks>
    public class SetFakedLengthContextPanel : System.Windows.Forms.UserControl
	{
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUpDown;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineFakedLength;
        private System.Windows.Forms.RadioButton radioButtonDel;
        private System.Windows.Forms.RadioButton radioButtonSet;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Dialog 呼び出し用のパネルを代入する変数
		/// </summary>
		private SetFakedLengthPanel panel;


        private bool bStarted;        // 初期化中はイベントに反応させない

        //コンストラクター
        public SetFakedLengthContextPanel(SetFakedLengthPanel panel)
		{
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);
            
            bStarted = false;

            this.panel = panel;

            // 'コントロールの値の設定

            InitParam();
        }

        #region Dispose

        /// <summary>
        /// When disposing, components are released first, and the finally block makes sure base
        /// disposal still runs if that throws. The finalizer path only calls the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        private void DisposeComponents()
        {
            if ((components != null))
            {
                components.Dispose();
            }
            // Keeps this instance reachable until the component cleanup above has finished.
            System.GC.KeepAlive(this);
        }

        #endregion Dispose

        #region コンポーネントデザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetFakedLengthContextPanel));
            this.textBoxWithHeadlineFakedLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radioButtonDel = new System.Windows.Forms.RadioButton();
            this.radioButtonSet = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineFakedLength
            // 
            resources.ApplyResources(this.textBoxWithHeadlineFakedLength, "textBoxWithHeadlineFakedLength");
            this.textBoxWithHeadlineFakedLength.Name = "textBoxWithHeadlineFakedLength";
            this.textBoxWithHeadlineFakedLength.ValueType = ValleLia.Forms.Controls.ValueType.直管長;
            this.textBoxWithHeadlineFakedLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineFakedLength_TextChanged);
            // 
            // radioButtonDel
            // 
            resources.ApplyResources(this.radioButtonDel, "radioButtonDel");
            this.radioButtonDel.Name = "radioButtonDel";
            this.radioButtonDel.UseVisualStyleBackColor = true;
            // 
            // radioButtonSet
            // 
            resources.ApplyResources(this.radioButtonSet, "radioButtonSet");
            this.radioButtonSet.Checked = true;
            this.radioButtonSet.Name = "radioButtonSet";
            this.radioButtonSet.TabStop = true;
            this.radioButtonSet.UseVisualStyleBackColor = true;
            this.radioButtonSet.CheckedChanged += new System.EventHandler(this.radioButtonSet_CheckedChanged);
            // 
            // SetFakedLengthContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;            
            this.Controls.Add(this.radioButtonDel);
            this.Controls.Add(this.radioButtonSet);
            this.Controls.Add(this.textBoxWithHeadlineFakedLength);
            this.Name = "SetFakedLengthContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion コンポーネントデザイナで生成されたコード

        #region プロパティ

        /// <summary>
        /// 設定/削除モード
        /// </summary>
        /// <value>true: 設定する false: 削除する</value>
        public bool SettingMode
        {
            get { return radioButtonSet.Checked; }
            set
            {
                // Both buttons are set explicitly. A change raises radioButtonSet_CheckedChanged,
                // which pushes the new mode to the panel.
                radioButtonSet.Checked = value;
                radioButtonDel.Checked = !value;
                System.GC.KeepAlive(this);
            }
        }

        #endregion プロパティ

        #region コントロールの値の設定

        /// <summary>
        /// コントロールの値の設定
        /// </summary>
        /// <remarks>
        /// '19/10/11
        /// </remarks>
        private void InitParam()
        {
            // With a null panel, the designer defaults stay in place (Set checked), but the
            // control is still marked as started.
            if (panel != null)
            {
                SettingMode = panel.SettingMode;
                textBoxWithHeadlineFakedLength.Text = panel.FakedLengthString;
                textBoxWithHeadlineFakedLength.Enabled = panel.EnabledLength;
            }
            // Only from here on do text edits reach the panel. Setting Text above would otherwise
            // fire the handler during initialization.
            bStarted = true;

        }

        /// <summary>
        /// 長さテキストボックスの変更
        /// </summary>
        private void textBoxWithHeadlineFakedLength_TextChanged(object sender, System.EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.FakedLengthString = textBoxWithHeadlineFakedLength.Text;
                }

                System.GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 設定/削除ラジオボタンの選択が変わったとき
        /// </summary>
        /// <remarks>'19/10/11</remarks>
        private void radioButtonSet_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only radioButtonSet is wired to this handler. Picking either button changes its
            // Checked state, so this handler covers both choices.
            if (panel != null)
            {
                panel.SettingMode = this.SettingMode;
                // Enablement of the length box is read back from the panel after the mode changes,
                // so the panel decides it.
                textBoxWithHeadlineFakedLength.Enabled = panel.EnabledLength;
            }
            System.GC.KeepAlive(this);
        }

        #endregion コントロールの値の設定
    }
}
