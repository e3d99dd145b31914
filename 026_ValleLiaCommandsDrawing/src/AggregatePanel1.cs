/*
 * Start panel for an aggregation command: the user picks the whole drawing or the selection, can
 * include externally referenced drawings, and presses start. The panel keeps no command state of
 * its own. It re-raises its control events as ButtonStartClick, RadioButton_CheckedChanged and
 * External_CheckedChanged. The owning command reads IsAll and IsExternal and calls
 * SetButtonEnable.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 集計の開始パネル: 対象 (全体/選択)、外部参照図面を含むか、開始ボタン
    /// </summary>
    public class AggregatePanel1 : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private ValleLia.Forms.Controls.FlatButton buttonStart;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.RadioButton radioButtonSel;
        private System.Windows.Forms.CheckBox checkBoxExternal;
        private System.ComponentModel.Container components = null;

        public AggregatePanel1()
        {
            // If InitializeComponent or the font setup throws, initialized stays false, and the
            // finally block disposes the partly built control before the exception leaves the
            // constructor.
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
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.checkBoxExternal = new System.Windows.Forms.CheckBox();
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
            // checkBoxExternal
            // 
            this.checkBoxExternal.AutoSize = true;
            this.checkBoxExternal.Location = new System.Drawing.Point(8, 52);
            this.checkBoxExternal.Name = "checkBoxExternal";
            this.checkBoxExternal.Text = "外部参照図面を含む";
            this.checkBoxExternal.UseVisualStyleBackColor = true;
            this.checkBoxExternal.CheckedChanged += new System.EventHandler(this.checkBoxExternal_CheckedChanged);
            // 
            // buttonStart
            // 
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Location = new System.Drawing.Point(8, 76);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.Size = new System.Drawing.Size(96, 26);
            this.buttonStart.Text = "開始";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // AggregatePanel1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.checkBoxExternal);
            this.Controls.Add(this.buttonStart);
            this.Name = "AggregatePanel1";
            this.Size = new System.Drawing.Size(180, 108);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>開始ボタン</summary>
        public event EventHandler ButtonStartClick;

        /// <summary>全体/選択の切り替え</summary>
        public event EventHandler RadioButton_CheckedChanged;

        /// <summary>外部参照図面を含むの切り替え</summary>
        public event EventHandler External_CheckedChanged;

        /// <summary>全体が選ばれている場合に true</summary>
        public bool IsAll
        {
            get { return this.radioButtonAll.Checked; }
            set
            {
                // Both buttons are set explicitly, so IsAll = false selects 選択 without relying on
                // radio-button auto-check.
                this.radioButtonAll.Checked = value;
                this.radioButtonSel.Checked = !value;
            }
        }

        /// <summary>外部参照図面も集計する場合に true</summary>
        public bool IsExternal
        {
            get { return this.checkBoxExternal.Checked; }
            set { this.checkBoxExternal.Checked = value; }
        }

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        /// <summary>
        /// 開始ボタンの有効/無効を設定する
        /// </summary>
        public void SetButtonEnable(bool enabled)
        {
            // Enabled is written only when it differs, so repeated calls with the same value do
            // nothing.
            if (this.buttonStart.Enabled != enabled)
            {
                this.buttonStart.Enabled = enabled;
            }
            GC.KeepAlive(this);
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // Handlers get the panel as sender and null, not EventArgs.Empty, as the event data.
            this.ButtonStartClick?.Invoke(this, null);
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only radioButtonAll is wired here. Both radio buttons share a parent, so switching
            // to 選択 unchecks 全体 and still raises this event, with the 全体 button as sender.
            this.RadioButton_CheckedChanged?.Invoke(sender, e);
        }

        private void checkBoxExternal_CheckedChanged(object sender, EventArgs e)
        {
            this.External_CheckedChanged?.Invoke(sender, e);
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
