/*
 * A dialog that offers three radio buttons, each standing for one
 * ElectricBoardTypeSetting.ImportTypes value, and keeps the chosen value in importType. The
 * ImportType setter and RadioButton_CheckedChanged keep that field and the button states in step,
 * whichever side changes first. AcquireParameters loads the choice from Parameters and
 * UpdateParameters saves it, both under the same key. The OK and Cancel buttons only close the
 * form, and their DialogResult values tell the caller which one was pressed.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    public class BoardTypeSettingImportCheckDialog : Form
    {
        private Button cancelButton;

        private Label labelFile;

        private RadioButton radioButtonOverWrite;

        private RadioButton radioButtonAddNewName;

        private RadioButton radioButtonNotAdd;

        private Button okButton;

        private Label label1;

        private Label label2;

        private Container components;

        private ElectricBoardTypeSetting.ImportTypes importType;

        public ValleLia.Tools.ElectricBoardTypeSetting.ImportTypes ImportType
        {
            get
            {
                return importType;
            }
            set
            {
                // Any value other than OverWrite or AddNewName, NotAdd included, checks
                // radioButtonNotAdd. Each Checked change can fire RadioButton_CheckedChanged,
                // which rewrites importType from the button states.
                if (value == ValleLia.Tools.ElectricBoardTypeSetting.ImportTypes.OverWrite)
                {
                    radioButtonOverWrite.Checked = true;
                    radioButtonAddNewName.Checked = false;
                    radioButtonNotAdd.Checked = false;
                }
                else if (value == ValleLia.Tools.ElectricBoardTypeSetting.ImportTypes.AddNewName)
                {
                    radioButtonOverWrite.Checked = false;
                    radioButtonAddNewName.Checked = true;
                    radioButtonNotAdd.Checked = false;
                }
                else
                {
                    radioButtonOverWrite.Checked = false;
                    radioButtonAddNewName.Checked = false;
                    radioButtonNotAdd.Checked = true;
                }
                // Assigned after the buttons change, so importType ends up equal to value whatever
                // the handlers set along the way.
                importType = value;
            }
        }

        public BoardTypeSettingImportCheckDialog()
        {
            try
            {
                // If setup throws, the form is disposed before the exception is rethrown, so
                // controls that were already created are released.
                InitializeComponent();
                // Replaces the None border style that InitializeComponent sets.
                FormBorderStyle = FormBorderStyle.FixedSingle;
                DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                base.Dispose(disposing: true);
                throw;
            }
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block makes sure base.Dispose still runs if disposing the
                    // components throws.
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing: true);
                }
            }
            else
            {
                base.Dispose(disposing: false);
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BoardTypeSettingImportCheckDialog));
            cancelButton = new Button();
            labelFile = new Label();
            radioButtonOverWrite = new RadioButton();
            radioButtonAddNewName = new RadioButton();
            radioButtonNotAdd = new RadioButton();
            okButton = new Button();
            label1 = new Label();
            label2 = new Label();
            SuspendLayout();
            componentResourceManager.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += CancelButton_ButtonClick;
            componentResourceManager.ApplyResources(labelFile, "labelFile");
            labelFile.Name = "labelFile";
            componentResourceManager.ApplyResources(radioButtonOverWrite, "radioButtonOverWrite");
            radioButtonOverWrite.Checked = true;
            radioButtonOverWrite.Name = "radioButtonOverWrite";
            radioButtonOverWrite.TabStop = true;
            radioButtonOverWrite.UseVisualStyleBackColor = true;
            radioButtonOverWrite.CheckedChanged += RadioButton_CheckedChanged;
            componentResourceManager.ApplyResources(radioButtonAddNewName, "radioButtonAddNewName");
            radioButtonAddNewName.Name = "radioButtonAddNewName";
            radioButtonAddNewName.UseVisualStyleBackColor = true;
            radioButtonAddNewName.CheckedChanged += RadioButton_CheckedChanged;
            componentResourceManager.ApplyResources(radioButtonNotAdd, "radioButtonNotAdd");
            radioButtonNotAdd.Name = "radioButtonNotAdd";
            radioButtonNotAdd.UseVisualStyleBackColor = true;
            radioButtonNotAdd.CheckedChanged += RadioButton_CheckedChanged;
            componentResourceManager.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += OKButton_ButtonClick;
            componentResourceManager.ApplyResources(label1, "label1");
            label1.Name = "label1";
            componentResourceManager.ApplyResources(label2, "label2");
            label2.Name = "label2";
            componentResourceManager.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(okButton);
            Controls.Add(radioButtonNotAdd);
            Controls.Add(radioButtonAddNewName);
            Controls.Add(radioButtonOverWrite);
            Controls.Add(labelFile);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BoardTypeSettingImportCheckDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(performLayout: false);
            PerformLayout();
        }

        public virtual void AcquireParameters()
        {
            string value = null;
            // OverWrite is passed by ref as the starting value before the stored value is read.
            value = ElectricBoardTypeSetting.ImportTypes.OverWrite.ToString();
            string name = "Cmd.Electric.BoardTypeSettingImportCheckDialog.ImportType";
            Parameters.GetValue(name, ref value);
            // Older stored names are translated to the enum names, so "Update" becomes OverWrite,
            // "Copy" becomes AddNewName and "None" becomes NotAdd. For example, a stored "Copy"
            // becomes "AddNewName", ToEnum parses that string, and the setter then checks
            // radioButtonAddNewName.
            if (value == "Update")
            {
                value = "OverWrite";
            }
            else if (value == "Copy")
            {
                value = "AddNewName";
            }
            else if (value == "None")
            {
                value = "NotAdd";
            }
            ImportType = StringConvert.ToEnum<ElectricBoardTypeSetting.ImportTypes>(value);
        }

        public virtual void UpdateParameters()
        {
            string name = "Cmd.Electric.BoardTypeSettingImportCheckDialog.ImportType";
            // Uses the key from AcquireParameters and writes the enum itself, not one of the older
            // names.
            Parameters.SetValue(name, ImportType);
        }

        private void BoardTypeSettingImportCheckDialog_Load(object sender, EventArgs e)
        {
        }

        private void CancelButton_ButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OKButton_ButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This handler is shared by all three buttons. Whichever button raised the event,
        /// importType is worked out from which button is now checked, and it falls back to NotAdd
        /// when neither of the first two is checked.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonOverWrite.Checked)
            {
                importType = ElectricBoardTypeSetting.ImportTypes.OverWrite;
            }
            else if (radioButtonAddNewName.Checked)
            {
                importType = ElectricBoardTypeSetting.ImportTypes.AddNewName;
            }
            else
            {
                importType = ElectricBoardTypeSetting.ImportTypes.NotAdd;
            }
        }
    }
}
