using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the modify near point and modify point commands: OnLineMode moves the point along
    /// its line instead of freely.
    /// </summary>
    public class ModifyNearPointPanel : UserControl, ICommandChildPanel
    {
        public event EventHandler OnLineModeChanged;

        private CheckBox onLineCheckBox;
        private ModifyNearPointPanel contextRibbon = null;  // コンテクストパネルの元のパネル
        private string key = "CmdPanel.Common.ModifyNearPointPanel.";

        public ModifyNearPointPanel()
        {
            this.SuspendLayout();
            this.onLineCheckBox = new CheckBox();
            this.onLineCheckBox.Text = "線上で変更";
            this.onLineCheckBox.SetBounds(4, 4, 120, 21);
            this.onLineCheckBox.CheckedChanged += (s, e) =>
            {
                if (this.contextRibbon != null)
                {
                    this.contextRibbon.OnLineMode = OnLineMode;
                    return;
                }
                OnLineModeChanged?.Invoke(this, e);
            };
            this.Controls.Add(this.onLineCheckBox);
            this.Name = "ModifyNearPointPanel";
            this.Text = "点変更";
            this.Size = new System.Drawing.Size(128, 30);
            this.ResumeLayout(false);
        }

        public bool OnLineMode
        {
            get { return this.onLineCheckBox.Checked; }
            set { this.onLineCheckBox.Checked = value; }
        }

        /// <summary>
        /// Sets the panel up for the modify point command: the choice is between the two base
        /// points, and it keeps its own setting.
        /// </summary>
        public void ModifyPointMode()
        {
            this.onLineCheckBox.Text = "2点目から変更";
            this.key = "CmdPanel.Common.ModifyPointPanel.";
        }

        /// <summary>
        /// Copies the ribbon panel's mode into this context panel; later edits here go to it.
        /// </summary>
        public void InitContextPanel(ModifyNearPointPanel control)
        {
            this.onLineCheckBox.Text = control.onLineCheckBox.Text;
            OnLineMode = control.OnLineMode;
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            OnLineMode = Parameters.GetBoolean(this.key + "OnLineMode", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean(this.key + "OnLineMode", OnLineMode);
        }
    }
}
