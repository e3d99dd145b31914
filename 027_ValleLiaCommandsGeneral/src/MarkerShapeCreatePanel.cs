/*
 * Holds the option to show the marker number while a cloud or pin marker is created. The shape is
 * fixed at construction and is only exposed. The checkbox value is saved under one key that both
 * shapes share. A context-form copy linked by InitContextPanel passes checkbox changes to the
 * command's panel.
 */
using static ValleLia.Application;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 図面マーカー(雲マーク、ピン)を作成するときの右側のパネル。マーカー番号を表示するかを選ぶ。
    /// </summary>
    public class MarkerShapeCreatePanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// マーカーの形
        /// </summary>
        public enum ShapeTypes
        {
            Cloud,
            Pin,
        }

        /// <summary>
        /// The key does not include ShapeType, so cloud and pin panels read and write the same
        /// saved value.
        /// </summary>
        private const string ParamIsVisibleMarkerNo = "CmdPanel.General.MarkerShapeCreatePanel.IsVisibleMarkerNo";

        private CheckBox checkBoxVisibleMarkerNo;
        /// <summary>
        /// Null on the command's own panel; InitContextPanel sets it on the context-form copy.
        /// </summary>
        private MarkerShapeCreatePanel contextRibbon;

        public MarkerShapeCreatePanel(ShapeTypes shapeType)
        {
            // ShapeType is get-only, so the shape cannot change after this assignment.
            this.ShapeType = shapeType;
            this.checkBoxVisibleMarkerNo = new CheckBox();
            this.SuspendLayout();
            this.checkBoxVisibleMarkerNo.AutoSize = true;
            this.checkBoxVisibleMarkerNo.Location = new System.Drawing.Point(3, 3);
            this.checkBoxVisibleMarkerNo.Name = "checkBoxVisibleMarkerNo";
            this.checkBoxVisibleMarkerNo.Text = "番号を表示";
            this.checkBoxVisibleMarkerNo.CheckedChanged += new EventHandler(this.CheckBoxVisibleMarkerNo_CheckedChanged);
            this.Controls.Add(this.checkBoxVisibleMarkerNo);
            this.Name = "MarkerShapeCreatePanel";
            this.Size = new System.Drawing.Size(120, 26);
            this.ResumeLayout(false);
            this.PerformLayout();
            DpiHelper.SetupDefaultFont(this);
            Text = LanguageText.MarkerShapeCreatePanel.Text01;
        }

        /// <summary>
        /// 作成するマーカーの形
        /// </summary>
        public ShapeTypes ShapeType { get; }

        /// <summary>
        /// マーカー番号を表示するか
        /// </summary>
        public bool IsVisibleMarkerNo
        {
            get { return this.checkBoxVisibleMarkerNo.Checked; }
            set { this.checkBoxVisibleMarkerNo.Checked = value; }
        }

        public virtual void AcquireParameters()
        {
            this.IsVisibleMarkerNo = Parameters.GetBoolean(ParamIsVisibleMarkerNo, true);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean(ParamIsVisibleMarkerNo, this.IsVisibleMarkerNo);
        }

        /// <summary>
        /// コンテキストフォーム上のパネルを、コマンドのパネルの値で始め、変更をそちらへ返す。
        /// </summary>
        public void InitContextPanel(MarkerShapeCreatePanel control)
        {
            this.IsVisibleMarkerNo = control.IsVisibleMarkerNo;
            // The link is stored after the value is copied, so the CheckedChanged raised by the
            // line above writes nothing back.
            this.contextRibbon = control;
        }

        private void CheckBoxVisibleMarkerNo_CheckedChanged(object sender, EventArgs e)
        {
            // No event is raised here; an unlinked panel ignores its own checkbox changes.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.IsVisibleMarkerNo = this.IsVisibleMarkerNo;
            }
        }
    }
}
