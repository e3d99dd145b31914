/*
 * Builds a small panel bound to a Rotate90 command and its Rotate90Panel. The check box starts
 * from the panel's IsChecked and writes every change back to it. Six buttons call the command's
 * Rotate with an axis index from 0 to 5 and the current check state. Nothing is stored or raised
 * here; the Rotate90Panel owns the setting.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Context menu panel of the 90° rotate command: the six axis buttons and the individual-axis
    /// check box of the ribbon panel, acting on the same command.
    /// </summary>
    public class Rotate90ContextPanel : UserControl
    {
        private readonly Rotate90 command;
        private readonly Rotate90Panel panel;
        private CheckBox checkBox;

        public Rotate90ContextPanel(Rotate90 command, Rotate90Panel panel)
        {
            this.command = command;
            this.panel = panel;
            this.SuspendLayout();
            this.checkBox = new CheckBox();
            this.checkBox.Text = "個別の軸で回転";
            this.checkBox.SetBounds(4, 4, 150, 21);
            this.checkBox.Checked = panel.IsChecked;
            this.checkBox.CheckedChanged += (s, e) => this.panel.IsChecked = this.checkBox.Checked;
            this.Controls.Add(this.checkBox);
            string[] texts = { "X+", "X-", "Y+", "Y-", "Z+", "Z-" };
            for (int i = 0; i < texts.Length; i++)
            {
                Button button = new Button();
                button.Text = texts[i];
                // Pairs share a column, with even indexes on top and odd ones below; for example,
                // i = 3 ("Y-") lands at x 56, y 58.
                button.SetBounds(4 + (i / 2) * 52, 30 + (i % 2) * 28, 48, 24);
                // Each iteration copies the loop variable, so each click handler keeps its own
                // axis instead of sharing i.
                int axis = i;
                button.Click += (s, e) => this.command.Rotate(axis, this.checkBox.Checked);
                this.Controls.Add(button);
            }
            this.Name = "Rotate90ContextPanel";
            this.Text = "回転軸";
            this.Size = new System.Drawing.Size(160, 86);
            this.ResumeLayout(false);
        }
    }
}
