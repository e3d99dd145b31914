/*
 * Offers three radio choices for editing openings, create, move or delete, and remembers the last
 * choice across panel instances in a static field. AcquireParameters loads that stored choice into
 * the radio buttons, and UpdateParameters saves the current one back. A choice therefore carries
 * over only if UpdateParameters runs before the next AcquireParameters. Every change to a radio
 * button is forwarded as a PanelChanged event with the panel as sender.
 */
namespace ValleLia.Commands.Architecture
{
    using static ValleLia.Application;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class OpeningEditPanel : UserControl, ICommandChildPanel
    {
        private RadioButton radioButtonDelete;
        private RadioButton radioButtonMove;
        private RadioButton radioButtonCreate;
        private Container components;
        /// <summary>
        /// Static, so every instance shares it; it starts as Create.
        /// </summary>
        private static OpeningEditType type = OpeningEditType.Create;

        public event EventHandler PanelChanged;

        /// <summary>
        /// Images are looked up by key in the application's large-image table after the controls
        /// exist. If any step throws, the base control is disposed before the exception propagates.
        /// </summary>
        public OpeningEditPanel()
        {
            bool success = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "编辑方法";
                this.radioButtonCreate.Image = ValleLia.Application.LargeImages["Cmd.Architecture.OpeningEdit.Create"];
                this.radioButtonMove.Image = ValleLia.Application.LargeImages["Cmd.Architecture.OpeningEdit.Move"];
                this.radioButtonDelete.Image = ValleLia.Application.LargeImages["Cmd.Architecture.OpeningEdit.Delete"];
                success = true;
            }
            finally
            {
                if (! success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Setting EditType checks one radio button, which can raise CheckedChanged and therefore
        /// PanelChanged.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.EditType = OpeningEditPanel.type;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(OpeningEditPanel));
            this.radioButtonDelete = new RadioButton();
            this.radioButtonMove = new RadioButton();
            this.radioButtonCreate = new RadioButton();
            base.SuspendLayout();
            manager.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.UseVisualStyleBackColor = true;
            this.radioButtonDelete.CheckedChanged += new EventHandler(this.radioButtonDelete_CheckedChanged);
            manager.ApplyResources(this.radioButtonMove, "radioButtonMove");
            this.radioButtonMove.Name = "radioButtonMove";
            this.radioButtonMove.UseVisualStyleBackColor = true;
            this.radioButtonMove.CheckedChanged += new EventHandler(this.radioButtonMove_CheckedChanged);
            manager.ApplyResources(this.radioButtonCreate, "radioButtonCreate");
            this.radioButtonCreate.Checked = true;
            this.radioButtonCreate.Name = "radioButtonCreate";
            this.radioButtonCreate.TabStop = true;
            this.radioButtonCreate.UseVisualStyleBackColor = true;
            this.radioButtonCreate.CheckedChanged += new EventHandler(this.radioButtonCreate_CheckedChanged);
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.radioButtonCreate);
            base.Controls.Add(this.radioButtonDelete);
            base.Controls.Add(this.radioButtonMove);
            this.Name = "OpeningEditPanel";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot lead to a call on null.
        /// </summary>
        protected void raise_PanelChanged(object value0, EventArgs value1)
        {
            EventHandler panelChanged = this.PanelChanged;
            if (panelChanged != null)
            {
                panelChanged(value0, value1);
            }
        }

        /// <summary>
        /// Switching options changes Checked on two buttons, so one switch can raise PanelChanged
        /// twice: once for the button cleared and once for the button set.
        /// </summary>
        private void radioButtonCreate_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_PanelChanged(this, e);
        }

        private void radioButtonDelete_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_PanelChanged(this, e);
        }

        private void radioButtonMove_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_PanelChanged(this, e);
        }

        /// <summary>
        /// Stores the current choice in the shared static field, so the next AcquireParameters on
        /// this or any other instance restores it.
        /// </summary>
        public virtual void UpdateParameters()
        {
            OpeningEditPanel.type = this.EditType;
        }

        /// <summary>
        /// The getter returns Create if that button is checked, otherwise Move if checked, and
        /// otherwise Delete, even when no button is checked. In the setter, a value that no case
        /// lists leaves the buttons unchanged.
        /// </summary>
        public OpeningEditType EditType
        {
            get
            {
                if (this.radioButtonCreate.Checked)
                {
                    return OpeningEditType.Create;
                }
                return (this.radioButtonMove.Checked ? OpeningEditType.Move : OpeningEditType.Delete);
            }
            set
            {
                switch (value)
                {
                    case OpeningEditType.Create:
                        this.radioButtonCreate.Checked = true;
                        break;

                    case OpeningEditType.Move:
                        this.radioButtonMove.Checked = true;
                        break;

                    case OpeningEditType.Delete:
                        this.radioButtonDelete.Checked = true;
                        break;
                }
            }
        }

        public enum OpeningEditType
        {
            Create,
            Move,
            Delete
        }
    }
}
