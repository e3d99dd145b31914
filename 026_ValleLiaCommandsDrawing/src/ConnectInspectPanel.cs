/*
 * Shows the start panel for the end check: three radio buttons choose the scope (whole drawing,
 * current view, selected elements), and a start button begins the check. The hosting command reads
 * the choice through IsAll, IsCurrentView and IsSelectEntities, and listens to PanelChanged and
 * StartButtonClick. The panel keeps no state of its own beyond its controls.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 端部チェックのメインパネル: 対象 (図面全体/カレントビュー/選択した要素) と開始ボタン
    /// </summary>
    public class ConnectInspectPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonStart;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.RadioButton radioButtonCurrentView;
        private System.Windows.Forms.RadioButton radioButtonSel;
        private System.ComponentModel.Container components = null;

        public ConnectInspectPanel()
        {
            // If InitializeComponent or the font setup throws, the flag stays false and the
            // finally block disposes the half-built control before the exception propagates; on
            // success nothing is disposed.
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
            this.radioButtonCurrentView.Text = "カレントビュー";
            this.radioButtonCurrentView.UseVisualStyleBackColor = true;
            this.radioButtonCurrentView.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonSel
            // 
            this.radioButtonSel.AutoSize = true;
            this.radioButtonSel.Location = new System.Drawing.Point(8, 50);
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.Text = "選択した要素";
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
            this.buttonStart.Text = "開始する";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // ConnectInspectPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.radioButtonCurrentView);
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.buttonStart);
            this.Name = "ConnectInspectPanel";
            this.Size = new System.Drawing.Size(180, 106);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>対象の選択が変わった</summary>
        public event EventHandler PanelChanged;

        /// <summary>開始ボタン</summary>
        public event EventHandler StartButtonClick;

        /// <summary>図面全体が対象なら true</summary>
        public bool IsAll { get { return this.radioButtonAll.Checked; } }

        /// <summary>カレントビューが対象なら true</summary>
        public bool IsCurrentView { get { return this.radioButtonCurrentView.Checked; } }

        /// <summary>選択した要素が対象なら true。true を設定すると選択した要素に切り替わる</summary>
        public bool IsSelectEntities
        {
            get { return this.radioButtonSel.Checked; }
            // True always selects the element button. False acts only when that button is checked,
            // falling back to the whole drawing, and leaves a current-view choice as it is.
            set
            {
                if (value)
                {
                    this.radioButtonSel.Checked = true;
                }
                else if (this.radioButtonSel.Checked)
                {
                    this.radioButtonAll.Checked = true;
                }
            }
        }

        /// <summary>開始ボタンが有効なら true</summary>
        public bool StartButtonEnabled
        {
            get { return this.buttonStart.Enabled; }
            set { this.buttonStart.Enabled = value; }
        }

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            this.StartButtonClick?.Invoke(this, e);
        }

        /// <summary>
        /// 選ばれた側のボタンのときだけ知らせる (切り替えごとに一度)
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Setting IsSelectEntities from code also raises PanelChanged here, because setting
            // Checked in code fires CheckedChanged just as a click does.
            if (((RadioButton)sender).Checked)
            {
                this.PanelChanged?.Invoke(this, e);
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
