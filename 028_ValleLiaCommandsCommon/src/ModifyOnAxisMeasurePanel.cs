/*
 * Shows one check box and exposes its state as IsSleeveExpand, while CheckedChanged passes on the
 * box's change events. The panel loads and saves no settings, so whoever creates it sets the
 * starting value.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify on axis command in measure mode: IsSleeveExpand moves the sleeves with the routes.
    /// </summary>
    public class ModifyOnAxisMeasurePanel : UserControl
    {
        public event EventHandler CheckedChanged;

        private CheckBox checkBox;

        public ModifyOnAxisMeasurePanel()
        {
            this.SuspendLayout();
            this.checkBox = new CheckBox();
            this.checkBox.Text = "スリーブとルートを連動する";
            this.checkBox.SetBounds(4, 4, 220, 21);
            // The panel, not the check box, is the sender. Setting IsSleeveExpand from code also
            // raises the event, but only when the value actually changes.
            this.checkBox.CheckedChanged += (s, e) => CheckedChanged?.Invoke(this, e);
            this.Controls.Add(this.checkBox);
            this.Name = "ModifyOnAxisMeasurePanel";
            this.Size = new System.Drawing.Size(228, 30);
            this.ResumeLayout(false);
        }

        public bool IsSleeveExpand
        {
            get { return this.checkBox.Checked; }
            set { this.checkBox.Checked = value; }
        }
    }
}
