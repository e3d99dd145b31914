/*
 * Holds the trimming options: whether the base is given by a point or a line, and whether the kept
 * side is swapped. Both options are read and written through the controls and saved under keys
 * that start with ParamKey. A context-form copy linked by InitContextPanel passes each change to
 * the command's panel. Setting PointBase on the command's panel changes its radio buttons, and
 * their CheckedChanged handler then raises CheckChanged from that unlinked panel.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 一括トリミングのパネル。基準を点で指定するか線で指定するか(PointBase)と、
    /// 残す側を入れ替えるか(ReverseMode)を選ぶ。
    /// </summary>
    public class LumpTrimmingPanel : UserControl, ICommandChildPanel
    {
        private const string ParamKey = "CmdPanel.General.LumpTrimmingPanel.";

        private RadioButton radioButtonPoint;
        private RadioButton radioButtonLine;
        private CheckBox checkBoxReverse;
        /// <summary>
        /// Null on the command's own panel; InitContextPanel sets it on the context-form copy.
        /// </summary>
        private LumpTrimmingPanel contextRibbon;

        /// <summary>
        /// 基準の指定方法(点・線)が変わった。
        /// </summary>
        public event EventHandler CheckChanged;

        public LumpTrimmingPanel()
        {
            this.radioButtonPoint = new RadioButton();
            this.radioButtonLine = new RadioButton();
            this.checkBoxReverse = new CheckBox();
            this.SuspendLayout();
            this.radioButtonPoint.AutoSize = true;
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Location = new System.Drawing.Point(3, 3);
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.Text = "基準点";
            // Only the point button has a handler. Both buttons share a parent, so choosing the
            // line button unchecks this one, which still fires this handler.
            this.radioButtonPoint.CheckedChanged += new EventHandler(this.RadioButtonPoint_CheckedChanged);
            this.radioButtonLine.AutoSize = true;
            this.radioButtonLine.Location = new System.Drawing.Point(70, 3);
            this.radioButtonLine.Name = "radioButtonLine";
            this.radioButtonLine.Text = "基準線";
            this.checkBoxReverse.AutoSize = true;
            this.checkBoxReverse.Location = new System.Drawing.Point(3, 27);
            this.checkBoxReverse.Name = "checkBoxReverse";
            this.checkBoxReverse.Text = "反対側を残す";
            this.checkBoxReverse.CheckedChanged += new EventHandler(this.CheckBoxReverse_CheckedChanged);
            this.Controls.Add(this.radioButtonPoint);
            this.Controls.Add(this.radioButtonLine);
            this.Controls.Add(this.checkBoxReverse);
            this.Name = "LumpTrimmingPanel";
            this.Size = new System.Drawing.Size(150, 50);
            this.ResumeLayout(false);
            this.PerformLayout();
            DpiHelper.SetupDefaultFont(this);
            Text = "指定方法";
        }

        /// <summary>
        /// 基準を点で指定する(false のときは線で指定する)
        /// </summary>
        public bool PointBase
        {
            get { return this.radioButtonPoint.Checked; }
            set
            {
                // Both buttons are set because setting a radio button to false does not check its
                // sibling; without the second line, PointBase false would leave neither button
                // checked.
                this.radioButtonPoint.Checked = value;
                this.radioButtonLine.Checked = !value;
            }
        }

        /// <summary>
        /// 基準に対して残す側を入れ替える
        /// </summary>
        public bool ReverseMode
        {
            get { return this.checkBoxReverse.Checked; }
            set { this.checkBoxReverse.Checked = value; }
        }

        public virtual void AcquireParameters()
        {
            // Keys are ParamKey plus the property name, e.g.
            // CmdPanel.General.LumpTrimmingPanel.PointBase.
            this.PointBase = Parameters.GetBoolean(ParamKey + "PointBase", true);
            this.ReverseMode = Parameters.GetBoolean(ParamKey + "ReverseMode", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean(ParamKey + "PointBase", this.PointBase);
            Parameters.set_Boolean(ParamKey + "ReverseMode", this.ReverseMode);
        }

        /// <summary>
        /// コンテキストフォーム上のパネルを、コマンドのパネルの値で始め、変更をそちらへ返す。
        /// </summary>
        public void InitContextPanel(LumpTrimmingPanel control)
        {
            this.PointBase = control.PointBase;
            this.ReverseMode = control.ReverseMode;
            // The link is stored last, so handlers fired by the two assignments above find no link
            // and write nothing back.
            this.contextRibbon = control;
        }

        private void RadioButtonPoint_CheckedChanged(object sender, EventArgs e)
        {
            // Trace: on a linked copy, choosing the line button sets the command panel's PointBase
            // to false. That unchecks the command panel's point button, which then raises
            // CheckChanged.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.PointBase = this.PointBase;
            }
            else
            {
                this.CheckChanged?.Invoke(this, e);
            }
        }

        private void CheckBoxReverse_CheckedChanged(object sender, EventArgs e)
        {
            // The value is only passed on; no event reports a change of ReverseMode.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.ReverseMode = this.ReverseMode;
            }
        }
    }
}
