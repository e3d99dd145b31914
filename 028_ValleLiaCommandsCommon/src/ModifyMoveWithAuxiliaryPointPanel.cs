using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the move with auxiliary point command: whether the move applies in all views or in the current view only.
    /// </summary>
    public class ModifyMoveWithAuxiliaryPointPanel : UserControl, ICommandChildPanel
    {
        private RadioButton radioButtonAllViews;
        private RadioButton radioButtonCurrentView;

        public ModifyMoveWithAuxiliaryPointPanel()
        {
            this.SuspendLayout();
            this.radioButtonAllViews = new RadioButton();
            this.radioButtonAllViews.Text = "全てのビュー";
            this.radioButtonAllViews.SetBounds(4, 4, 110, 21);
            this.radioButtonCurrentView = new RadioButton();
            this.radioButtonCurrentView.Text = "現在のビュー";
            this.radioButtonCurrentView.SetBounds(118, 4, 110, 21);
            this.radioButtonCurrentView.Checked = true;
            this.Controls.Add(this.radioButtonAllViews);
            this.Controls.Add(this.radioButtonCurrentView);
            this.Name = "ModifyMoveWithAuxiliaryPointPanel";
            this.Text = "補助点移動";
            this.Size = new System.Drawing.Size(232, 30);
            this.ResumeLayout(false);
        }

        /// <summary>True: the change applies to the piece in every view, not only the current one.</summary>
        public bool IsCommonView
        {
            get { return this.radioButtonAllViews.Checked; }
            set
            {
                this.radioButtonAllViews.Checked = value;
                this.radioButtonCurrentView.Checked = !value;
            }
        }

        public virtual void AcquireParameters()
        {
            IsCommonView = Parameters.GetBoolean("CmdPanel.Common.ModifyMoveWithAuxiliaryPointPanel.IsCommonView", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean("CmdPanel.Common.ModifyMoveWithAuxiliaryPointPanel.IsCommonView", IsCommonView);
        }
    }
}
