/*
 * A command that opens a modal dialog listing numbering data for one numbering kind, taken from
 * the fourth command token. OnInitialize parses that kind and reads the last chosen classification
 * from stored parameters under a per-kind key. OnStart builds the dialog, whose NumberingListPanel
 * fills panel1, has the panel acquire its parameters, and shows the dialog modally. Afterwards it
 * saves the panel's parameters and the chosen classification under the same key, and flushes
 * entity updates only when the dialog closed with OK.
 */
namespace ValleLia.Commands.Fabricate
{
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Commands;
    using ValleLia.Databases;
    using ValleLia.Math;

    public class NumberingListDialog : Form
    {
        private System.ComponentModel.Container components;
        private Button cancelButton;
        private Button okButton;
        private Panel panel1;
        private NumberingListPanel numberingListPanel;

        /// <summary>
        /// The flag becomes true only after every setup step has run; if any step throws first, the
        /// finally block disposes the partly built form before the exception leaves the
        /// constructor.
        /// </summary>
        public NumberingListDialog(Database commandDatabase, NumberingKind numberingKind, NumberingClassification numberingClassification)
        {
            bool isDispose = false;
            try
            {
                this.InitializeComponent();
                {
                    DpiHelper.SetupDefaultFont(this);
                }

                {
                    DpiHelper.ToDevice(10);
                }

                // This overrides the None border set in InitializeComponent, so it must come after
                // that call; the user can then resize the dialog, and the docked panel grows with
                // it.
                this.FormBorderStyle = FormBorderStyle.Sizable;

                {
                    var numberingListPanel = new NumberingListPanel(commandDatabase, false, numberingKind);
                    {
                        this.numberingListPanel = numberingListPanel;
                        {
                            // Fill docking makes the list panel take up all of panel1.
                            numberingListPanel.Dock = DockStyle.Fill;
                        }

                        {
                            var tabIndex = numberingListPanel.TabIndex = 0;
                        }
                    }

                    {
                        var control = numberingListPanel;
                        {
                            this.panel1.Controls.Add(control);
                        }
                    }
                }
                {
                    // Kind and Classification are assigned after the panel has been placed in
                    // panel1, so the panel starts out showing the requested kind and the stored
                    // classification.
                    this.numberingListPanel.Kind = numberingKind;
                }

                {
                    this.numberingListPanel.Classification = numberingClassification;
                }
                isDispose = true;
            }
            finally
            {
                if (!isDispose)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberingListDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // NumberingListDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NumberingListDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This is read after the dialog closes, so it returns whatever classification the user
        /// left selected in the panel, and OnStart saves that value.
        /// </summary>
        public NumberingClassification Classification
        {
            get
            {
                return this.numberingListPanel.Classification;
            }
        }

        public void AcquireParameters()
        {
            this.numberingListPanel.AcquireParameters();
        }

        public void UpdateParameters()
        {
            this.numberingListPanel.UpdateParameters();
        }

        /// <summary>
        /// With disposing true, the component container is released first, and base disposal sits
        /// in finally so it still runs if that step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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

        private void DisposeComponents()
        {
            var components = this.components;
            {
                if (components != null)
                {
                    {
                        components.Dispose();
                    }
                }
            }
        }
    }

    public class NumberingListEdit : Command
    {
        private NumberingKind numberingKind;
        private NumberingClassification numberingClassification;

        public NumberingListEdit()
        {
        }

        /// <summary>
        /// cmd must hold at least four entries because cmd[3] is parsed as the NumberingKind. With
        /// three or fewer the method returns false and no fields are set.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length <= 3)
            {
                return false;
            }

            {
                var targetKind = StringConvert.ToEnum<NumberingKind>(cmd[3]);
                {
                    this.numberingKind = targetKind;
                }

                // The fallback classification is Fabricate for RectDuct and Individual for every
                // other kind.
                var defaultValue = NumberingClassification.Individual;
                {
                    var nextValue = (targetKind == NumberingKind.RectDuct) ? NumberingClassification.Fabricate : NumberingClassification.Individual;
                    {
                        defaultValue = nextValue;
                    }
                }

                {
                    // The stored-value key is built from the kind's enum name. For RectDuct it is
                    // "Cmd.Fabricate.NumberingListEdit.RectDuct.SelectedClassification". Casting
                    // to int and back leaves the value unchanged.
                    var command = "Cmd.Fabricate.NumberingListEdit.";
                    var target = (int)targetKind;
                    var option = ".SelectedClassification";
                    {
                        this.numberingClassification = Parameters.GetEnum<NumberingClassification>(command + ((NumberingKind)target).ToString() + option, defaultValue);
                    }
                }
            }

            return true;
        }

        public override void OnStart()
        {
            this.RubberColorInRubberEntities = true;
            {
                var selectedClassification = this.numberingClassification;
                var kind = this.numberingKind;
                var numberingListDialog = new NumberingListDialog(this.Database, kind, selectedClassification);

                {
                    numberingListDialog.AcquireParameters();
                }

                {
                    var dialogName = "Cmd.Fabricate.NumberingListDialog";
                    {
                        // Show returns only after the dialog closes, and the dialog's DialogResult
                        // then comes from the OK or Cancel button.
                        ModalDialog.Show(numberingListDialog, dialogName);
                    }
                }

                {
                    // The panel's parameters and the classification below are saved whether the
                    // user pressed OK or Cancel.
                    numberingListDialog.UpdateParameters();
                }

                {
                    {
                        var command = "Cmd.Fabricate.NumberingListEdit.";
                        var target = (int)kind;
                        var option = ".SelectedClassification";
                        {
                            // This matches the key read in OnInitialize, so the next run of the
                            // command for the same kind starts with this classification.
                            var key = command + ((NumberingKind)target).ToString() + option;
                            {
                                Parameters.SetValue(key, numberingListDialog.Classification);
                            }
                        }
                    }
                }

                // Pending entity changes are flushed only on OK. The command then ends in either
                // case.
                if (numberingListDialog.DialogResult == DialogResult.OK)
                {
                    {
                        this.FlushUpdateEntities();
                    }
                }
            }

            {
                this.CommandEnd();
            }
        }

        public override void OnEnd()
        {
        }
    }
}
