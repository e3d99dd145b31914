/*
 * A fixed-border dialog that edits three strings (power supply type, phase and voltage), each in a
 * drop-down list box whose choices come from a separate history pop-up. When a box drops down,
 * ValueBox_DropDown builds a DropDownFormPinList for that box's history key, seeds it with default
 * choices when no history has been stored yet, remembers the box, and shows the pop-up under it.
 * DropDownHistoryClosed writes the picked text back into the remembered box. On closing with OK,
 * each current value is added to the history under its key. The caller supplies the three keys
 * through the constructor.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;

    public class BoardManagementPrimaryTableInformationEditDialog : Form, IMoveFocusByEnterKey
    {
        private ValueBox phaseValueBox;
        private ValueBox voltageValueBox;
        private Button cancelButton;
        private Button okButton;
        private ValueBox powerSupplyTypeValueBox;

        private readonly Container components;

        private string powerSupplyTypeHistoryKey;
        private string phaseHistoryKey;
        private string voltageHistoryKey;
        /// <summary>
        /// The box whose history pop-up is open. It is set in ValueBox_DropDown before the pop-up
        /// is shown and cleared in DropDownHistoryClosed after the write-back, so a null value
        /// means no box receives the picked text.
        /// </summary>
        private ValueBox activeDropDownValueBox;

        #region Form initialize
        /// <summary>
        /// Constructor
        /// </summary>
        public BoardManagementPrimaryTableInformationEditDialog(string powerSupplyTypeHistoryKey, string phaseHistoryKey, string voltageHistoryKey)
        {
            // The flag stays false if anything below throws, so the finally block disposes the
            // half-built form before the exception continues up to the caller.
            bool success = false;
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);
                // This replaces the None border set at the end of InitializeComponent, so the
                // dialog shows a fixed, non-resizable frame.
                FormBorderStyle = FormBorderStyle.FixedDialog;

                this.powerSupplyTypeHistoryKey = powerSupplyTypeHistoryKey;
                this.phaseHistoryKey = phaseHistoryKey;
                this.voltageHistoryKey = voltageHistoryKey;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementPrimaryTableInformationEditDialog));
            this.phaseValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.voltageValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.powerSupplyTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // phaseValueBox
            // 
            resources.ApplyResources(this.phaseValueBox, "phaseValueBox");
            this.phaseValueBox.Name = "phaseValueBox";
            this.phaseValueBox.OwnerDropDown = true;
            this.phaseValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.phaseValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
            // 
            // voltageValueBox
            // 
            resources.ApplyResources(this.voltageValueBox, "voltageValueBox");
            this.voltageValueBox.Name = "voltageValueBox";
            this.voltageValueBox.OwnerDropDown = true;
            this.voltageValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.voltageValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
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
            // powerSupplyTypeValueBox
            // 
            resources.ApplyResources(this.powerSupplyTypeValueBox, "powerSupplyTypeValueBox");
            this.powerSupplyTypeValueBox.Name = "powerSupplyTypeValueBox";
            this.powerSupplyTypeValueBox.OwnerDropDown = true;
            this.powerSupplyTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.powerSupplyTypeValueBox.DropDown += new System.EventHandler(this.ValueBox_DropDown);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.powerSupplyTypeValueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.voltageValueBox);
            this.Controls.Add(this.phaseValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BoardManagementPrimaryTableInformationEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BoardManagementPrimaryTableInformationEditDialog_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Power Supply Type をゲットセットします。
        /// </summary>
        public string PowerSupplyType
        {
            get => powerSupplyTypeValueBox.Value;
            set => powerSupplyTypeValueBox.Value = value;
        }

        /// <summary>
        /// Phase をゲットセットします。
        /// </summary>
        public string Phase
        {
            get => phaseValueBox.Value;
            set => phaseValueBox.Value = value;
        }

        /// <summary>
        /// Voltage をゲットセットします。
        /// </summary>
        public string Voltage
        {
            get => voltageValueBox.Value;
            set => voltageValueBox.Value = value;
        }

        /// <summary>
        /// All three boxes are added to group 0 in the order power supply type, phase, voltage.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(powerSupplyTypeValueBox, 0);
            list.Add(phaseValueBox, 0);
            list.Add(voltageValueBox, 0);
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

        #region Event handlers...
        private void BoardManagementPrimaryTableInformationEditDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // History is recorded only on OK. Cancel or any other close leaves all three history
            // lists unchanged.
            if (DialogResult == DialogResult.OK)
            {
                DropDownFormPinList.AddParameter(this.powerSupplyTypeHistoryKey, powerSupplyTypeValueBox.Value);
                DropDownFormPinList.AddParameter(this.phaseHistoryKey, phaseValueBox.Value);
                DropDownFormPinList.AddParameter(this.voltageHistoryKey, voltageValueBox.Value);
            }
        }
        #endregion

        #region History Combobox
        private void ValueBox_DropDown(object sender, EventArgs e)
        {
            // The field is cleared first so that a sender that is not a ValueBox leaves no box
            // targeted by a later close.
            this.activeDropDownValueBox = null;

            if (sender is ValueBox valueBox)
            {
                StringCollection history = new StringCollection();
                List<string> initStringList = new List<string>();
                string key = null;

                // The box is matched by the Name prefix set in InitializeComponent. If a control
                // is renamed, no branch matches, key stays null and no defaults are added.
                bool isPowerSupplyType = valueBox.Name.StartsWith("powerSupplyType");
                bool isPhase = valueBox.Name.StartsWith("phase");
                bool isVoltage = valueBox.Name.StartsWith("voltage");

                if (isPowerSupplyType)
                {
                    // Power Supply Type.
                    initStringList.Add("AC");
                    initStringList.Add("GAC");
                    key = this.powerSupplyTypeHistoryKey;
                }
                else if (isPhase)
                {
                    // Phase.
                    initStringList.Add("1φ2W");
                    initStringList.Add("1φ3W");
                    initStringList.Add("3φ3W");
                    initStringList.Add("3φ4W");
                    key = this.phaseHistoryKey;
                }
                else if (isVoltage)
                {
                    // Voltage.
                    initStringList.Add("210/105V");
                    initStringList.Add("200V");
                    key = this.voltageHistoryKey;
                }

                var list = new DropDownFormPinList(key, history);
                // Defaults are added only while no "<key>.Count" parameter exists. For example,
                // the first phase drop-down with no stored count lists the four phase entries, and
                // later drop-downs show only the stored history.
                if (Parameters.ContainsKey($"{key}.Count") == false)
                {
                    foreach (string s in initStringList)
                    {
                        list.AddItem(s, true);
                    }
                }

                // The box is recorded before Show so that DropDownHistoryClosed knows which box to
                // fill.
                this.activeDropDownValueBox = valueBox;

                var valueBoxBound = valueBox.BoxBounds;
                // BoxBounds is converted to screen coordinates because the pop-up is a separate
                // window positioned on the screen.
                var screen = valueBox.RectangleToScreen(valueBoxBound);
                list.SetBounds(screen);
                list.Closed += DropDownHistoryClosed;
                list.Show(this);
            }
        }

        private void DropDownHistoryClosed(string text, List<bool> checkes)
        {
            // A null or empty text means nothing was chosen. The box keeps its value, and
            // activeDropDownValueBox stays set until the next drop-down resets it.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (this.activeDropDownValueBox is ValueBox valueBox)
            {
                valueBox.Value = text;
                this.activeDropDownValueBox = null;
            }
        }
        #endregion
    }
}
