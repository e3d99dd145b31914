using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify on axis command: IsCenter changes only the picked part, from its centre; the command sets the check box text (LabelText) for the mode it runs in.
    /// </summary>
    public class ModifyOnAxisPanel : UserControl
    {
        public event EventHandler OnCenterChanged;

        private CheckBox checkBox;

        public ModifyOnAxisPanel()
        {
            this.SuspendLayout();
            this.checkBox = new CheckBox();
            this.checkBox.Text = "選択した部分だけを変更する";
            this.checkBox.SetBounds(4, 4, 220, 21);
            this.checkBox.CheckedChanged += (s, e) => OnCenterChanged?.Invoke(this, e);
            this.Controls.Add(this.checkBox);
            this.Name = "ModifyOnAxisPanel";
            this.Size = new System.Drawing.Size(228, 30);
            this.ResumeLayout(false);
        }

        public bool IsCenter
        {
            get { return this.checkBox.Checked; }
            set { this.checkBox.Checked = value; }
        }

        /// <summary>Text of the check box, which the command sets for its mode.</summary>
        public string LabelText
        {
            get { return this.checkBox.Text; }
            set { this.checkBox.Text = value; }
        }
    }
}
