/*
 * Lets the user choose whether a circle or arc dimension measures the radius or the diameter, and
 * keeps that choice in Parameters between runs. Two panels can be paired. InitContextPanel copies
 * the choice from a command panel into this one, and after that every change here is pushed back
 * to that panel, so only the command panel raises CheckChanged. An unpaired panel raises
 * CheckChanged itself.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 円・円弧の寸法線作成で、半径を測るか直径を測るかを選ぶパネル。
    /// </summary>
    public class MeasureCircleCreatePanelType : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Parameters key for the diameter flag; false or missing means radius.
        /// </summary>
        private const string ParamIsDiameter = "CmdPanel.General.MeasureCircleCreatePanelType.IsDiameter";

        private RadioButton radioButtonRadius;
        private RadioButton radioButtonDiameter;
        private MeasureCircleCreatePanelType contextRibbon;

        /// <summary>
        /// 半径・直径の選択が変わった。
        /// </summary>
        public event EventHandler CheckChanged;

        public MeasureCircleCreatePanelType()
        {
            this.radioButtonRadius = new RadioButton();
            this.radioButtonDiameter = new RadioButton();
            this.SuspendLayout();
            this.radioButtonRadius.AutoSize = true;
            // Radius is the starting choice, which matches the false default that
            // AcquireParameters reads.
            this.radioButtonRadius.Checked = true;
            this.radioButtonRadius.Location = new System.Drawing.Point(3, 3);
            this.radioButtonRadius.Name = "radioButtonRadius";
            this.radioButtonRadius.Text = "半径";
            this.radioButtonRadius.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
            this.radioButtonDiameter.AutoSize = true;
            this.radioButtonDiameter.Location = new System.Drawing.Point(60, 3);
            this.radioButtonDiameter.Name = "radioButtonDiameter";
            this.radioButtonDiameter.Text = "直径";
            this.Controls.Add(this.radioButtonRadius);
            this.Controls.Add(this.radioButtonDiameter);
            this.Name = "MeasureCircleCreatePanelType";
            this.Size = new System.Drawing.Size(120, 26);
            this.ResumeLayout(false);
            this.PerformLayout();
            DpiHelper.SetupDefaultFont(this);
            Text = "寸法の種類";
        }

        /// <summary>
        /// 半径を測る
        /// </summary>
        public bool IsRadius
        {
            get { return this.radioButtonRadius.Checked; }
            set
            {
                this.radioButtonRadius.Checked = value;
                // Both buttons are set explicitly, so after this setter they never show the same
                // state, whichever value comes in.
                this.radioButtonDiameter.Checked = !value;
            }
        }

        /// <summary>
        /// 直径を測る
        /// </summary>
        public bool IsDiameter
        {
            get { return this.radioButtonDiameter.Checked; }
            // Goes through IsRadius, so true here unchecks radius and checks diameter.
            set { this.IsRadius = !value; }
        }

        public virtual void AcquireParameters()
        {
            this.IsDiameter = Parameters.GetBoolean(ParamIsDiameter, false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean(ParamIsDiameter, this.IsDiameter);
        }

        /// <summary>
        /// コンテキストフォーム上のパネルを、コマンドのパネルの値で始め、変更をそちらへ返す。
        /// </summary>
        public void InitContextPanel(MeasureCircleCreatePanelType control)
        {
            // The value is copied before contextRibbon is set, so a change here raises this
            // panel's own CheckChanged and is not pushed back to control.
            this.IsRadius = control.IsRadius;
            this.contextRibbon = control;
        }

        /// <summary>
        /// 半径ボタンの切り替わりだけを受ける(直径ボタンはその裏返しなので二重に通知しない)。
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                // When the value differs, setting the command panel's IsRadius raises its
                // CheckedChanged, and through that its own CheckChanged if it has no pairing of
                // its own.
                this.contextRibbon.IsRadius = this.IsRadius;
            }
            else
            {
                this.CheckChanged?.Invoke(this, e);
            }
        }
    }
}
