/*
 * Lets the user pick one of three noise calculation targets with toggle buttons that behave as a
 * radio group. CheckedChangedHandler unchecks the other two buttons when one turns on, then raises
 * ModeChanged. Mode reads and writes the choice, and the parameter hooks load and save it under
 * one shared key.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class NorleTiaCalcNoiseSelectPanel : UserControl, ICommandChildPanel
    {
        public NorleTiaCalcNoiseSelectPanel()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "計算対象";
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        #region ICommandChildPanel メンバ

        public virtual void AcquireParameters()
        {
            string key = "Cmd.Facility.NorleTiaCalcNoise.SelectMode";
            // SoundReceivingPoint is passed as the default, matching the fallback in the Mode
            // getter and setter.
            this.Mode = Parameters.GetEnum(key, SelectMode.SoundReceivingPoint);
        }

        public virtual void UpdateParameters()
        {
            string key = "Cmd.Facility.NorleTiaCalcNoise.SelectMode";
            Parameters.SetValue(key, this.Mode);
        }

        #endregion

        #region Method

        private void CheckedChangedHandler(object sender, EventArgs e)
        {
            FlatButton button = sender as FlatButton;
            // Only a button turning on is handled, so any events from the unchecks below are
            // ignored and ModeChanged fires once per selection.
            if (button != null && button.Checked)
            {
                if (!object.ReferenceEquals(button, this.soundRecevingPointButton))
                {
                    this.soundRecevingPointButton.Checked = false;
                }
                if (!object.ReferenceEquals(button, this.outdoorUnitButton))
                {
                    this.outdoorUnitButton.Checked = false;
                }
                if (!object.ReferenceEquals(button, this.wallButton))
                {
                    this.wallButton.Checked = false;
                }
                this.raise_ModeChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
