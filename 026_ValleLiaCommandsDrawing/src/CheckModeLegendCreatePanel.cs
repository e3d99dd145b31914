/*
 * Legend-creation panel for check mode that shows only a fixed explanation label. It has no
 * inputs, so its two parameter methods are empty and nothing else passes to the command.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// チェックモード凡例の作成パネル: 凡例はいまのチェックモードの設定から作るので、操作の説明だけを示す
    /// </summary>
    public class CheckModeLegendCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private System.Windows.Forms.Label labelExplanation;
        private System.ComponentModel.Container components = null;

        public CheckModeLegendCreatePanel()
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "凡例";
        }

        private void InitializeComponent()
        {
            this.labelExplanation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelExplanation
            // 
            this.labelExplanation.Location = new System.Drawing.Point(8, 6);
            this.labelExplanation.Name = "labelExplanation";
            this.labelExplanation.Size = new System.Drawing.Size(190, 40);
            this.labelExplanation.Text = "現在のチェックモードの凡例を作成します。配置する位置を指定します。";
            // 
            // CheckModeLegendCreatePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelExplanation);
            this.Name = "CheckModeLegendCreatePanel";
            this.Size = new System.Drawing.Size(200, 52);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// There are no parameters to read or write; these empty virtual bodies just satisfy
        /// ICommandChildPanel.
        /// </summary>
        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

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
