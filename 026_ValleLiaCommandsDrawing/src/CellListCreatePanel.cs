/*
 * Start panel for cell-list creation: the user chooses the whole drawing or the selection and
 * presses start. The owning command listens to ButtonStartClick and RadioButton_CheckedChanged,
 * reads IsAll, and calls SetButtonEnable with the current selection count. The enable rule reads
 * the radio state at call time, so SetButtonEnable must be called again after the choice changes.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 桝リスト作成の開始パネル: 対象 (全体/選択) と開始ボタン
    /// </summary>
    public class CellListCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonStart;
        private System.Windows.Forms.RadioButton radioButtonSel;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CellListCreatePanel()
        {
            // If setup throws, initialized stays false, and the finally block disposes the partial
            // control before the exception propagates.
            bool initialized = false;
            try
            {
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

        private void InitializeComponent()
        {
            this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonAll
            // 
            this.radioButtonAll.AutoSize = true;
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Location = new System.Drawing.Point(8, 6);
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.Text = "全体";
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSel
            // 
            this.radioButtonSel.AutoSize = true;
            this.radioButtonSel.Location = new System.Drawing.Point(8, 28);
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.Text = "選択";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            // 
            // buttonStart
            // 
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Location = new System.Drawing.Point(8, 52);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.Size = new System.Drawing.Size(96, 26);
            this.buttonStart.Text = "開始";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // CellListCreatePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.buttonStart);
            this.Name = "CellListCreatePanel";
            this.Size = new System.Drawing.Size(180, 84);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 全体が選ばれている場合に true。設定すると対応するラジオボタンが選ばれる
        /// </summary>
        public bool IsAll
        {
            get
            {
                bool ans = this.radioButtonAll.Checked;
                GC.KeepAlive(this);
                return ans;
            }
            set
            {
                // Setting both buttons keeps exactly one of them selected for either value.
                this.radioButtonAll.Checked = value;
                this.radioButtonSel.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>開始ボタン</summary>
        public event System.EventHandler ButtonStartClick;

        /// <summary>ラジオボタン</summary>
        public event System.EventHandler RadioButton_CheckedChanged;

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        /// <summary>
        /// 開始ボタンの有効/無効を設定する: 全体なら常に有効、選択なら選択数が 1 以上のとき有効
        /// </summary>
        /// <param name="count">選択されている部材の数</param>
        public void SetButtonEnable(int count)
        {
            // Examples: 全体 with count 0 gives enabled; 選択 with count 0 gives disabled; 選択 with
            // count 3 gives enabled. A negative count behaves like 0.
            bool value = this.radioButtonAll.Checked || count > 0;
            if (this.buttonStart.Enabled != value)
            {
                this.buttonStart.Enabled = value;
            }
            GC.KeepAlive(this);
        }

        private void buttonStart_Click(object sender, System.EventArgs e)
        {
            // Subscribers receive this panel as sender and null as the event data.
            this.ButtonStartClick?.Invoke(this, null);
        }

        private void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only radioButtonAll raises this. A switch in either direction changes its Checked
            // state, so one subscription covers both buttons.
            this.RadioButton_CheckedChanged?.Invoke(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
