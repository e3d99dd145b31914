/*
 * Holds the tolerances for the end check: two distances, one along the axis and one in any
 * direction, within which ends count as connected. Two buttons only forward their clicks as
 * events, so the command can open its own dialogs. The distances are read from Parameters in the
 * constructor and written back on every edit, so the last values carry over to the next run.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 端部チェックの許容設定パネル: 接続とみなす距離 (軸方向、任意の方向) と、
    /// 許可する用途、除外する要素の設定ボタン。距離は Parameters に残す。
    /// </summary>
    public class ConnectInspectSettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        private const string KEY = "CmdPanel.Drawing.ConnectInspectSettingPanel.";

        private System.Windows.Forms.Label labelDistanceOnAxis;
        private System.Windows.Forms.NumericUpDown numericDistanceOnAxis;
        private System.Windows.Forms.Label labelDistanceOnAny;
        private System.Windows.Forms.NumericUpDown numericDistanceOnAny;
        private System.Windows.Forms.Button buttonPurpose;
        private System.Windows.Forms.Button buttonExclude;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="command">このパネルを使うコマンド</param>
        public ConnectInspectSettingPanel(Command command)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "許容設定";
            // The stored value is clamped to 0..100000 before assignment, because NumericUpDown
            // throws when Value falls outside Minimum (default 0) and Maximum. For example, a
            // stored -5 loads as 0 and 250000 loads as 100000.
            this.numericDistanceOnAxis.Value = (decimal)System.Math.Min(100000.0, System.Math.Max(0.0, ValleLia.Application.Parameters.GetDouble(KEY + "DistanceOnAxis", 10.0)));
            this.numericDistanceOnAny.Value = (decimal)System.Math.Min(100000.0, System.Math.Max(0.0, ValleLia.Application.Parameters.GetDouble(KEY + "DistanceOnAny", 1.0)));
            // Handlers are attached only after both values are loaded. If they were attached
            // earlier, loading the axis value would save the any-direction control, still at zero,
            // over its stored value.
            this.numericDistanceOnAxis.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            this.numericDistanceOnAny.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
        }

        private void InitializeComponent()
        {
            this.labelDistanceOnAxis = new System.Windows.Forms.Label();
            this.numericDistanceOnAxis = new System.Windows.Forms.NumericUpDown();
            this.labelDistanceOnAny = new System.Windows.Forms.Label();
            this.numericDistanceOnAny = new System.Windows.Forms.NumericUpDown();
            this.buttonPurpose = new System.Windows.Forms.Button();
            this.buttonExclude = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelDistanceOnAxis
            // 
            this.labelDistanceOnAxis.AutoSize = true;
            this.labelDistanceOnAxis.Location = new System.Drawing.Point(8, 8);
            this.labelDistanceOnAxis.Name = "labelDistanceOnAxis";
            this.labelDistanceOnAxis.Text = "軸方向の距離(mm)";
            // 
            // numericDistanceOnAxis
            // 
            this.numericDistanceOnAxis.DecimalPlaces = 1;
            this.numericDistanceOnAxis.Location = new System.Drawing.Point(120, 6);
            this.numericDistanceOnAxis.Maximum = new decimal(100000);
            this.numericDistanceOnAxis.Name = "numericDistanceOnAxis";
            this.numericDistanceOnAxis.Size = new System.Drawing.Size(70, 20);
            // 
            // labelDistanceOnAny
            // 
            this.labelDistanceOnAny.AutoSize = true;
            this.labelDistanceOnAny.Location = new System.Drawing.Point(8, 34);
            this.labelDistanceOnAny.Name = "labelDistanceOnAny";
            this.labelDistanceOnAny.Text = "任意方向の距離(mm)";
            // 
            // numericDistanceOnAny
            // 
            this.numericDistanceOnAny.DecimalPlaces = 1;
            this.numericDistanceOnAny.Location = new System.Drawing.Point(120, 32);
            this.numericDistanceOnAny.Maximum = new decimal(100000);
            this.numericDistanceOnAny.Name = "numericDistanceOnAny";
            this.numericDistanceOnAny.Size = new System.Drawing.Size(70, 20);
            // 
            // buttonPurpose
            // 
            this.buttonPurpose.Location = new System.Drawing.Point(8, 60);
            this.buttonPurpose.Name = "buttonPurpose";
            this.buttonPurpose.Size = new System.Drawing.Size(182, 24);
            this.buttonPurpose.Text = "許可する用途の設定...";
            this.buttonPurpose.UseVisualStyleBackColor = true;
            this.buttonPurpose.Click += new System.EventHandler(this.buttonPurpose_Click);
            // 
            // buttonExclude
            // 
            this.buttonExclude.Location = new System.Drawing.Point(8, 88);
            this.buttonExclude.Name = "buttonExclude";
            this.buttonExclude.Size = new System.Drawing.Size(182, 24);
            this.buttonExclude.Text = "除外する要素の設定...";
            this.buttonExclude.UseVisualStyleBackColor = true;
            this.buttonExclude.Click += new System.EventHandler(this.buttonExclude_Click);
            // 
            // ConnectInspectSettingPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelDistanceOnAxis);
            this.Controls.Add(this.numericDistanceOnAxis);
            this.Controls.Add(this.labelDistanceOnAny);
            this.Controls.Add(this.numericDistanceOnAny);
            this.Controls.Add(this.buttonPurpose);
            this.Controls.Add(this.buttonExclude);
            this.Name = "ConnectInspectSettingPanel";
            this.Size = new System.Drawing.Size(200, 118);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>[許可する用途の設定]</summary>
        public event EventHandler PurposeSettingButtonClicked;

        /// <summary>[除外する要素の設定]</summary>
        public event EventHandler ExcludeSettingButtonClicked;

        /// <summary>軸方向に離れていても接続とみなす距離</summary>
        public double DistanceOnAxis { get { return (double)this.numericDistanceOnAxis.Value; } }

        /// <summary>任意の方向に離れていても接続とみなす距離</summary>
        public double DistanceOnAny { get { return (double)this.numericDistanceOnAny.Value; } }

        public virtual void AcquireParameters() { }

        public virtual void UpdateParameters() { }

        private void numeric_ValueChanged(object sender, EventArgs e)
        {
            // Both keys are written on any change, whichever control raised it.
            ValleLia.Application.Parameters.set_Double(KEY + "DistanceOnAxis", this.DistanceOnAxis);
            ValleLia.Application.Parameters.set_Double(KEY + "DistanceOnAny", this.DistanceOnAny);
        }

        private void buttonPurpose_Click(object sender, EventArgs e)
        {
            this.PurposeSettingButtonClicked?.Invoke(this, e);
        }

        private void buttonExclude_Click(object sender, EventArgs e)
        {
            this.ExcludeSettingButtonClicked?.Invoke(this, e);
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
