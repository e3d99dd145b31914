/*
 * Lets the user choose between creating and deleting with two radio buttons, and exposes the
 * choice as ProcessMode. That value is read from the buttons' checked states and is never stored
 * separately. Any checked-state change on either button raises ModeChanged. AcquireParameters
 * loads the saved mode into the buttons, with Create as the fallback value. UpdateParameters
 * writes the current mode back under the same key.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Fabricate
{
    public class NumberingCreateProcessModePanel : UserControl, ICommandChildPanel
    {
        public enum ProcessModeType
        {
            /// <summary>
            /// Reported when neither button is checked.
            /// </summary>
            Unknown,
            Create,
            Delete
        }

        private FlatRadioButton createRadioButton;
        private FlatRadioButton deleteRadioButton;
        private Container components;
        public NumberingCreateProcessModePanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "作図方法";
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(NumberingCreateProcessModePanel));
            createRadioButton = new FlatRadioButton();
            deleteRadioButton = new FlatRadioButton();
            SuspendLayout();

            createRadioButton.ButtonImageKey = "Cmd.Fabricate.NumberingCreate";
            resources.ApplyResources(createRadioButton, "createRadioButton");
            createRadioButton.LargeImage = true;
            createRadioButton.Name = "createRadioButton";
            createRadioButton.ShowImage = true;
            createRadioButton.TabStop = true;
            createRadioButton.Vertical = true;
            createRadioButton.CheckedChanged += RadioButton_CheckedChanged;

            deleteRadioButton.ButtonImageKey = "Cmd.Fabricate.FabricateNumberDelete";
            resources.ApplyResources(deleteRadioButton, "deleteRadioButton");
            deleteRadioButton.LargeImage = true;
            deleteRadioButton.Name = "deleteRadioButton";
            deleteRadioButton.ShowImage = true;
            deleteRadioButton.TabStop = true;
            deleteRadioButton.Vertical = true;
            deleteRadioButton.CheckedChanged += RadioButton_CheckedChanged;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(deleteRadioButton);
            Controls.Add(createRadioButton);
            Name = "NumberingCreateProcessModePanel";
            ResumeLayout(false);
        }

        public event EventHandler ModeChanged;

        public ProcessModeType ProcessMode
        {
            get
            {
                // Create is tested first, so it wins if both buttons were somehow checked.
                if (createRadioButton.Checked)
                {
                    return ProcessModeType.Create;
                }
                if (deleteRadioButton.Checked)
                {
                    return ProcessModeType.Delete;
                }
                return ProcessModeType.Unknown;
            }
            set
            {
                // Both buttons are cleared first so that setting Unknown leaves neither checked.
                // Each change raises CheckedChanged, so one assignment can raise ModeChanged more
                // than once.
                createRadioButton.Checked = false;
                deleteRadioButton.Checked = false;
                switch (value)
                {
                    case ProcessModeType.Create:
                        createRadioButton.Checked = true;
                        break;
                    case ProcessModeType.Delete:
                        deleteRadioButton.Checked = true;
                        break;
                }
            }
        }

        public virtual void AcquireParameters()
        {
            string parameterName = "Cmd.Fabricate.NumberingCreateProcessModePanel.ProcessMode";
            ProcessMode = Parameters.GetEnum(parameterName, ProcessModeType.Create);
        }

        public virtual void UpdateParameters()
        {
            // Must match the key in AcquireParameters, or a saved mode would not be read back.
            string parameterName = "Cmd.Fabricate.NumberingCreateProcessModePanel.ProcessMode";
            Parameters.SetValue(parameterName, ProcessMode);
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both the button being unchecked and the one being checked call this, so switching
            // modes notifies listeners twice.
            ModeChanged?.Invoke(this, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
