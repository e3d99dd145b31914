/*
 * Offers two mutually exclusive radio buttons for the piece move command and exposes the choice as
 * IsCommonView, which is stored under a fixed parameter key. The current-view button starts
 * checked, and only the all-views button is wired to RadioChanged.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the piece move command: whether the piece moves in all views or in the current view only.
    /// </summary>
    public class ModifyPieceMovePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler RadioChanged;

        private RadioButton radioButtonAllViews;
        private RadioButton radioButtonCurrentView;

        public ModifyPieceMovePanel()
        {
            this.SuspendLayout();
            this.radioButtonAllViews = new RadioButton();
            this.radioButtonAllViews.Text = "全てのビュー";
            this.radioButtonAllViews.SetBounds(4, 4, 110, 21);
            this.radioButtonCurrentView = new RadioButton();
            this.radioButtonCurrentView.Text = "現在のビュー";
            this.radioButtonCurrentView.SetBounds(118, 4, 110, 21);
            this.radioButtonCurrentView.Checked = true;
            // One handler is enough: radio buttons in the same container uncheck each other, so
            // switching either way changes the all-views button's Checked and raises RadioChanged
            // once.
            this.radioButtonAllViews.CheckedChanged += (s, e) => RadioChanged?.Invoke(this, e);
            this.Controls.Add(this.radioButtonAllViews);
            this.Controls.Add(this.radioButtonCurrentView);
            this.Name = "ModifyPieceMovePanel";
            this.Text = "ピース移動";
            this.Size = new System.Drawing.Size(232, 30);
            this.ResumeLayout(false);
        }

        /// <summary>True: the change applies to the piece in every view, not only the current one.</summary>
        public bool IsCommonView
        {
            get { return this.radioButtonAllViews.Checked; }
            set
            {
                // Both buttons are set, so exactly one is checked for either value; RadioChanged
                // fires only when the value differs from the current one.
                this.radioButtonAllViews.Checked = value;
                this.radioButtonCurrentView.Checked = !value;
            }
        }

        public virtual void AcquireParameters()
        {
            // Defaults to false, which means the current view.
            IsCommonView = Parameters.GetBoolean("CmdPanel.Common.ModifyPieceMovePanel.IsCommonView", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean("CmdPanel.Common.ModifyPieceMovePanel.IsCommonView", IsCommonView);
        }
    }
}
