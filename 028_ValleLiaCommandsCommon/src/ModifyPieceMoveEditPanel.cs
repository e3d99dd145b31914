/*
 * Wraps one check box for the piece move command, forwarding its changes as CheckedChanged and
 * storing its state under a fixed parameter key.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Second panel of the piece move command: IsMoveAll moves every piece of the entity, not only
    /// the picked one.
    /// </summary>
    public class ModifyPieceMoveEditPanel : UserControl, ICommandChildPanel
    {
        public event EventHandler CheckedChanged;

        private CheckBox moveAllCheckBox;

        public ModifyPieceMoveEditPanel()
        {
            this.SuspendLayout();
            this.moveAllCheckBox = new CheckBox();
            this.moveAllCheckBox.Text = "全て移動";
            this.moveAllCheckBox.SetBounds(4, 4, 100, 21);
            // Re-raised with the panel as the sender; setting IsMoveAll from code to a different
            // value raises it too.
            this.moveAllCheckBox.CheckedChanged += (s, e) => CheckedChanged?.Invoke(this, e);
            this.Controls.Add(this.moveAllCheckBox);
            this.Name = "ModifyPieceMoveEditPanel";
            this.Text = "ピース移動";
            this.Size = new System.Drawing.Size(108, 30);
            this.ResumeLayout(false);
        }

        public bool IsMoveAll
        {
            get { return this.moveAllCheckBox.Checked; }
            set { this.moveAllCheckBox.Checked = value; }
        }

        public virtual void AcquireParameters()
        {
            // Defaults to false. Because the handler stays attached, loading a stored true raises
            // CheckedChanged.
            IsMoveAll = Parameters.GetBoolean("CmdPanel.Common.ModifyPieceMoveEditPanel.IsMoveAll", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean("CmdPanel.Common.ModifyPieceMoveEditPanel.IsMoveAll", IsMoveAll);
        }
    }
}
