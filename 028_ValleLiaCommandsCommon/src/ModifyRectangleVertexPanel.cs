/*
 * Shows one check box and exposes its state as IsOnVector, while OnIsVectorChanged passes on each
 * change. Nothing is stored here, so the owner sets and reads the value itself.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify rectangle vertex command: IsOnVector moves the vertex along the direction of its edge.
    /// </summary>
    public class ModifyRectangleVertexPanel : UserControl
    {
        public event EventHandler OnIsVectorChanged;

        private CheckBox checkBox;

        public ModifyRectangleVertexPanel()
        {
            this.SuspendLayout();
            this.checkBox = new CheckBox();
            this.checkBox.Text = "辺の方向に移動する";
            this.checkBox.SetBounds(4, 4, 220, 21);
            // The sender is this panel. Because IsOnVector writes straight to the box, setting it
            // from code raises the event too, but assigning the current value raises nothing.
            this.checkBox.CheckedChanged += (s, e) => OnIsVectorChanged?.Invoke(this, e);
            this.Controls.Add(this.checkBox);
            this.Name = "ModifyRectangleVertexPanel";
            this.Size = new System.Drawing.Size(228, 30);
            this.ResumeLayout(false);
        }

        public bool IsOnVector
        {
            get { return this.checkBox.Checked; }
            set { this.checkBox.Checked = value; }
        }
    }
}
