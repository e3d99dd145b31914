/*
 * Settings panel for a beam penetration conversion command: a general/small radio pair plus delete
 * and auto-decision check boxes, read through three bool properties. AcquireParameters loads the
 * four states from the shared Parameters store, and UpdateParameters writes them back under the
 * same keys. InitContextPanel links this instance to another panel: it copies that panel's states
 * and keeps a reference to it. After that, the change handlers push each later change made on this
 * panel onto the linked one.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
    public partial class ConvertToBeamPenetrationAreaSettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        #region Controles
        private ValleLia.Forms.Controls.RadioButton generalRadioButton;
        private ValleLia.Forms.Controls.RadioButton smallRadioButton;
        private ValleLia.Forms.Controls.CheckBox deleteCheckBox;
        private ValleLia.Forms.Controls.CheckBox autoDecisionCheckBox;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Linked panel set by InitContextPanel; while it is null, the handlers change only this
        /// panel.
        /// </summary>
        private ConvertToBeamPenetrationAreaSettingPanel contextRibbon;
        #endregion

        #region Constructeur
        public ConvertToBeamPenetrationAreaSettingPanel()
        {
            // Set only once InitializeComponent and the Text assignment succeed, so the finally
            // block disposes a half-built control when construction throws; the exception still
            // reaches the caller.
            bool fonctionTerminee = false;
            try
            {
                InitializeComponent();
                Text = "Setting";
                fonctionTerminee = true;
            }
            finally
            {
                if (!fonctionTerminee)
                {
                    Dispose();
                }
            }
        }
        #endregion

        #region Dispose
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only on an explicit Dispose; on the finalizer path only
            // the base class runs.
            if (disposing)
            {
                try
                {
                    #region IDisposable 成員の実装
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    #endregion
                }
                finally
                {
                    // Runs in finally so base cleanup still happens if components.Dispose throws.
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Implementaion of ICommandChildPanel
        /// <summary>
        /// 全体/部分の選択状態を返します。
        /// </summary>
        public bool IsGeneralMode { get { return generalRadioButton.Checked; } }
        
        /// <summary>
        /// 削除するかどうかのチェック状態を返します。
        /// </summary>
        public bool IsDeleteMode { get { return deleteCheckBox.Checked; } }
        
        /// <summary>
        /// 節点除去を自動判定するかどうかのチェック状態を返します。
        /// </summary>
        public bool IsAutoDecisionMode { get { return autoDecisionCheckBox.Checked; } }

        #region -----ContextRibbon-----
        /// <summary>
        /// On a first call contextRibbon is still null here, so any handlers run by the four copies
        /// below do not write back into control; the reference is stored only after the copy.
        /// </summary>
        public void InitContextPanel(ConvertToBeamPenetrationAreaSettingPanel control)
        {
            SuspendLayout();

            generalRadioButton.Checked = control.generalRadioButton.Checked;
            smallRadioButton.Checked = control.smallRadioButton.Checked;
            deleteCheckBox.Checked = control.deleteCheckBox.Checked;
            autoDecisionCheckBox.Checked = control.autoDecisionCheckBox.Checked;
            // Fixed height of 66, passed through DpiHelper.ToDevice so the panel keeps its size on
            // scaled displays.
            this.Height = DpiHelper.ToDevice(66);

            ResumeLayout(false);

            this.contextRibbon = control;
        }
        #endregion

        #region -----Parameter value-----
        /// <summary>
        /// Keys missing from the store fall back to General true and the other three false, so a
        /// first run opens in general mode with both boxes cleared.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string parameterKey;
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.General";
            // Assigning General can run GeneralRadioButton_CheckedChanged, which sets Small to the
            // opposite; the next assignment then overwrites Small with its own stored value.
            generalRadioButton.Checked = Parameters.GetBoolean(parameterKey, true);
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.Small";
            smallRadioButton.Checked = Parameters.GetBoolean(parameterKey, false);
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.Delete";
            deleteCheckBox.Checked = Parameters.GetBoolean(parameterKey, false);
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.AutoDecision";
            autoDecisionCheckBox.Checked = Parameters.GetBoolean(parameterKey, false);
        }

        /// <summary>
        /// The keys must stay identical to those in AcquireParameters, or saved choices will not be
        /// read back.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string parameterKey;
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.General";
            Parameters.set_Boolean(parameterKey, generalRadioButton.Checked);
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.Small";
            Parameters.set_Boolean(parameterKey, smallRadioButton.Checked);
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.Delete";
            Parameters.set_Boolean(parameterKey, deleteCheckBox.Checked);
            parameterKey = "Cmd.Architecture.ConvertToBeamPenetration.AutoDecision";
            Parameters.set_Boolean(parameterKey, autoDecisionCheckBox.Checked);
        }
        #endregion
        #endregion

        #region Handlers
        /// <summary>
        /// Only generalRadioButton has this handler, so it keeps the pair exclusive by always
        /// setting Small to the opposite of General.
        /// </summary>
        private void GeneralRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (generalRadioButton.Checked)
            {
                generalRadioButton.Checked = true;
                smallRadioButton.Checked = false;
            }
            else
            {
                generalRadioButton.Checked = false;
                smallRadioButton.Checked = true;
            }

            // Copies the same exclusive pair onto the linked panel so both show the same mode.
            if (contextRibbon != null)
            {
                if (generalRadioButton.Checked)
                {
                    contextRibbon.generalRadioButton.Checked = true;
                    contextRibbon.smallRadioButton.Checked = false;
                }
                else
                {
                    contextRibbon.generalRadioButton.Checked = false;
                    contextRibbon.smallRadioButton.Checked = true;
                }
            }
        }
        
         /// <summary>
         /// Mirrors the delete choice onto the linked panel; without a link the change stays local.
         /// </summary>
         private void DeleteCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.deleteCheckBox.Checked = deleteCheckBox.Checked;
            }
        }

        /// <summary>
        /// Mirrors the auto-decision choice onto the linked panel in the same way as the delete
        /// box.
        /// </summary>
        private void AutoDecisionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.autoDecisionCheckBox.Checked = autoDecisionCheckBox.Checked;
            }
        }
        #endregion
    }
}
