/*
 * A start panel for the overlapping-entity deletion command. Three radio buttons choose the
 * target, exposed as CtrType 0, 1 or 2, and the start button is forwarded as ButtonStartClick. The
 * owning command reads or sets CtrType, listens for CtrTypeType_CheckedChanged, and enables or
 * disables the button with SetButtonStartEnable. AcquireParameters and UpdateParameters are empty,
 * so this panel keeps nothing between runs.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 重複図形の削除の開始パネル: 対象 (0 図面全体、1 現在のビュー、2 選択) と開始ボタン
    /// </summary>
    public class DeleteOfOverlapEntityPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonStart;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.RadioButton radioButtonCurrentView;
        private System.Windows.Forms.RadioButton radioButtonSel;
        private System.ComponentModel.Container components = null;

        public DeleteOfOverlapEntityPanel()
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the
            // half-built control before the exception leaves the constructor.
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
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentView = new System.Windows.Forms.RadioButton();
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonAll
            // 
            this.radioButtonAll.AutoSize = true;
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Location = new System.Drawing.Point(8, 6);
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.Text = "図面全体";
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonCurrentView
            // 
            this.radioButtonCurrentView.AutoSize = true;
            this.radioButtonCurrentView.Location = new System.Drawing.Point(8, 28);
            this.radioButtonCurrentView.Name = "radioButtonCurrentView";
            this.radioButtonCurrentView.Text = "現在のビュー";
            this.radioButtonCurrentView.UseVisualStyleBackColor = true;
            this.radioButtonCurrentView.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSel
            // 
            this.radioButtonSel.AutoSize = true;
            this.radioButtonSel.Location = new System.Drawing.Point(8, 50);
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.Text = "選択";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            this.radioButtonSel.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonStart
            // 
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Location = new System.Drawing.Point(8, 74);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.Size = new System.Drawing.Size(96, 26);
            this.buttonStart.Text = "開始";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // DeleteOfOverlapEntityPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.radioButtonCurrentView);
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.buttonStart);
            this.Name = "DeleteOfOverlapEntityPanel";
            this.Size = new System.Drawing.Size(180, 106);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>開始ボタン</summary>
        public event EventHandler ButtonStartClick;

        /// <summary>対象の選択が変わった</summary>
        public event EventHandler CtrTypeType_CheckedChanged;

        /// <summary>
        /// 対象: 0 図面全体、1 現在のビュー、2 選択
        /// </summary>
        public int CtrType
        {
            get
            {
                // Any state in which neither of the first two buttons is checked reads as 2, so
                // the getter never returns a value outside 0 to 2.
                int type = this.radioButtonAll.Checked ? 0 : (this.radioButtonCurrentView.Checked ? 1 : 2);
                GC.KeepAlive(this);
                return type;
            }
            set
            {
                // Setting a value outside 0 to 2 unchecks all three buttons, and the getter then
                // reports 2.
                this.radioButtonAll.Checked = value == 0;
                this.radioButtonCurrentView.Checked = value == 1;
                this.radioButtonSel.Checked = value == 2;
                GC.KeepAlive(this);
            }
        }

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        /// <summary>
        /// 開始ボタンの有効/無効を設定する
        /// </summary>
        public void SetButtonStartEnable(bool enabled)
        {
            if (this.buttonStart.Enabled != enabled)
            {
                this.buttonStart.Enabled = enabled;
            }
            GC.KeepAlive(this);
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // The event is raised with null event args, so handlers must not read e.
            this.ButtonStartClick?.Invoke(this, null);
        }

        /// <summary>
        /// 選ばれた側のボタンのときだけ知らせる (切り替えごとに一度)
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                // The panel, not the radio button, is passed as sender, so handlers read the new
                // target through CtrType.
                this.CtrTypeType_CheckedChanged?.Invoke(this, e);
            }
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
