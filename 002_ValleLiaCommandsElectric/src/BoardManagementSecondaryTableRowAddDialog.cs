/*
 * A fixed-border dialog that asks for a row count from an integer drop-down list. The constructor
 * fills the list with 1 to 20, then 25 to 50 in steps of 5, which gives 26 choices. RowCount reads
 * and writes the chosen number through the box's integer value.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;

    public class BoardManagementSecondaryTableRowAddDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private ValueBox rowCountComboBox;

        private readonly Container components;

        #region Form initialize
        /// <summary>
        /// Constructor
        /// </summary>
        public BoardManagementSecondaryTableRowAddDialog()
        {
            // If setup throws, the finally block disposes the partly built form and the exception
            // still propagates.
            bool success = false;
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);
                FormBorderStyle = FormBorderStyle.FixedDialog;

                for (int i = 1; i <= 20; ++i)
                {
                    rowCountComboBox.Items.Add($"{i}");
                }

                // This adds 25, 30, 35, 40, 45 and 50, so the values 21 to 24 and those between
                // the steps cannot be picked from the list.
                for (int i = 25; i <= 50; i += 5)
                {
                    rowCountComboBox.Items.Add($"{i}");
                }
                success = true;
            }
            finally
            {
                if (!success)
                {
                    Dispose();
                }
            }
        }
        #endregion

        #region OnFormInitialize
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementSecondaryTableRowAddDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.rowCountComboBox = new ValleLia.Forms.Controls.ValueBox();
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
            // rowCountComboBox
            // 
            resources.ApplyResources(this.rowCountComboBox, "rowCountComboBox");
            this.rowCountComboBox.Name = "rowCountComboBox";
            this.rowCountComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.rowCountComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.rowCountComboBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BoardManagementSecondaryTableRowAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion

        #region Methods
        public int RowCount
        {
            // The text is read as an integer because InitializeComponent sets the box's ValueType
            // to Integer.
            get => rowCountComboBox.ValueInteger;
            set => rowCountComboBox.ValueInteger = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
