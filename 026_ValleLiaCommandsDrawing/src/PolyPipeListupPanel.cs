/*
 * Provides a user control with a start button and two radio buttons, one for the whole and one for
 * a selection, which a command host uses to choose the listing scope and start it. Clicks on the
 * start button and changes on radioButtonAll are passed on as the public events ButtonStartClick
 * and RadioButton_CheckedChanged. The host reads IsAll and calls SetButtonEnable with a template
 * count and index to keep the start button in step with the current state. Disposal goes through
 * Dispose(bool), which frees the designer container through Dispose2 before base disposal.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// アイテムリストアップ用パネル
    /// </summary>
    public class PolyPipeListupPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonStart;
        private System.Windows.Forms.RadioButton radioButtonSel;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.ComponentModel.Container components;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PolyPipeListupPanel()
        {
            // The flag stays false if InitializeComponent or the font setup throws, so the finally
            // block disposes the partly built control before the exception leaves the constructor.
            bool initialized = false;

            try
            {
                // フォーム デザイナ サポートに必要な呼び出しです。
                this.InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "開始";

                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void Dispose2()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

            // Keeps this instance reachable until this point; the same call appears before returns
            // throughout both classes.
            GC.KeepAlive(this);
        }

        #region Component Designer generated code
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolyPipeListupPanel));
            this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // radioButtonSel
            // 
            resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // PolyPipeListupPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.buttonStart);
            this.Name = "PolyPipeListupPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// WholeがONになっている場合にtrue
        /// </summary>
        public bool IsAll
        {
            get
            {
                var ans = this.radioButtonAll.Checked;
                GC.KeepAlive(this);
                return ans;
            }
        }

        /// <summary>
        /// 開始ボタン
        /// </summary>
        public event System.EventHandler ButtonStartClick;

        /// <summary>
        /// ラジオボタン
        /// </summary>
        public event System.EventHandler RadioButton_CheckedChanged;

        /// <summary>
        /// ダイアログが表示される直前や、コマンド毎の条件変更時に呼ばれる
        /// CommandHostは、本メソッドとダイアログクラスからのメッセージを受けて、ダイアログの操作ボタンの状態を更新する。
        /// </summary>
        public virtual void AcquireParameters() { }

        /// <summary>
        /// Finish押下時にダイアログから呼び出される
        /// </summary>
        public virtual void UpdateParameters() { }

        /// <summary>
        /// 開始ボタンの有効/無効を設定する
        /// </summary>
        /// <param name="count">テンプレートのカウント数</param>
        /// <param name="index">テンプレートのインデックス</param>
        public void SetButtonEnable(int count, int index)
        {
            // Stays false when neither radio button is checked, which leaves the start button
            // disabled.
            bool value = false;

            //件数が 1 以上であったら選択ラジオボタンに切り替える
            if ((count > 0) && (this.radioButtonAll.Checked))
            {
                // A positive count forces selection mode; with AutoCheck this unchecks
                // radioButtonAll, so the host also receives RadioButton_CheckedChanged.
                this.radioButtonSel.Checked = true;
            }

            if (this.radioButtonSel.Checked)
            {
                // Selection mode needs both a count and a valid index, e.g. count 3 with index 0
                // enables the button, while count 0 with index 2 disables it.
                value = (count > 0) && (index >= 0) ? true : false;
            }
            else if (this.radioButtonAll.Checked)
            {
                // Whole mode ignores count and needs only a valid index, so index -1 disables the
                // button.
                value = (index >= 0) ? true : false;
            }

            //ボタンの状態が違う場合
            if (this.buttonStart.Enabled != value)
            {
                // The property is written only on an actual change.
                this.buttonStart.Enabled = value;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開始ボタン押下
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">System.EventArgs</param>
        private void buttonStart_Click(object sender, System.EventArgs e)
        {
            // EventArgs is passed as null, so handlers must not read e.
            this.ButtonStartClick?.Invoke(this, null);
        }

        /// <summary>
        /// ラジオボタン押下
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">System.EventArgs</param>
        private void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // The original sender, radioButtonAll, is passed through unchanged.
            this.RadioButton_CheckedChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// クリーンアップ
        /// </summary>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // When disposing, base disposal runs in finally, so it still happens if Dispose2
            // throws.
            if (disposing)
            {
                try
                {
                    this.Dispose2();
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
