/*
 * Panel for the cable-rack beam display command: three buttons choose the display level, and two
 * radio buttons choose between the current view and all views. DisplayLevel and IsViewOnly turn
 * those controls into the values the command reads in OnEnter. AcquireParameters and
 * UpdateParameters load and store the display level under an application parameter key, while the
 * view-only choice is reset on each load rather than stored.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ケーブルラック桁表現変更（表現）
    /// </summary>
    public partial class ElBeamDispTypePanel : UserControl, ICommandChildPanel
    {
        public ElBeamDispTypePanel() : base()
        {
            // If InitializeComponent or the font setup throws, the flag stays true and the finally
            // block disposes the half-built control before the exception propagates.
            bool constructing = true;

            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);
                this.Text = "表現";
                constructing = false;
            }
            finally
            {
                if (constructing)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 表示レベル
        /// </summary>
        public FacilityEntity.DisplayLevelFlag DisplayLevel
        {
            get
            {
                // Checks run in the order MoreSimple, Simple, then Normal as the fallback, so the
                // first checked button wins, and no checked button reads as Normal.
                if (buttonDisplayMoreSimple.Checked) return FacilityEntity.DisplayLevelFlag.MoreSimple;
                if (buttonDisplaySimple.Checked) return FacilityEntity.DisplayLevelFlag.Simple;
                return FacilityEntity.DisplayLevelFlag.Normal;
            }
            set
            {
                // Each case checks one button and clears the other two; a value outside the three
                // cases leaves the buttons as they are.
                if (value == FacilityEntity.DisplayLevelFlag.MoreSimple)
                {
                    buttonDisplayMoreSimple.Checked = true;
                    buttonDisplaySimple.Checked = false;
                    buttonDisplayNormal.Checked = false;
                }
                else
                if (value == FacilityEntity.DisplayLevelFlag.Simple)
                {
                    buttonDisplayMoreSimple.Checked = false;
                    buttonDisplaySimple.Checked = true;
                    buttonDisplayNormal.Checked = false;
                }
                else
                if (value == FacilityEntity.DisplayLevelFlag.Normal)
                {
                    buttonDisplayMoreSimple.Checked = false;
                    buttonDisplaySimple.Checked = false;
                    buttonDisplayNormal.Checked = true;
                }
            }
        }

        /// <summary>
        /// ビューにのみ設定（true)、ALLであるもの（false)
        /// </summary>
        public bool IsViewOnly
        {
            get
            {
                return radioButtonOnly.Checked;
            }
            set
            {
                // Both radios are set explicitly so that exactly one is checked.
                radioButtonOnly.Checked = value;
                radioButtonAll.Checked = !value;
            }
        }

#region ICommandChildPanel

        /// <summary>
        /// Acquire Parameters
        /// </summary>
        public virtual void AcquireParameters()
        {
            string key;

            // View-only is set to true on every load instead of being read back; only the display
            // level persists, defaulting to Normal when nothing is stored.
            IsViewOnly = true;
            key = "CmdPanel.Facility.ElBeamDispTypePanel.DisplayLevel";
            DisplayLevel = Application.Parameters.GetEnum<FacilityEntity.DisplayLevelFlag>(key, FacilityEntity.DisplayLevelFlag.Normal);

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Update Parameters
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key;

            key = "CmdPanel.Facility.ElBeamDispTypePanel.DisplayLevel";
            // Saves the display level under the same key that AcquireParameters reads; IsViewOnly
            // is not saved.
            Application.Parameters.SetValue<FacilityEntity.DisplayLevelFlag>(key, DisplayLevel);

            GC.KeepAlive(this);
            return;
        }

#endregion

        #region EventHandler


        /// <summary>
        /// 通常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonDisplayNormal_Click(object sender, EventArgs e)
        {
            this.DisplayLevel = FacilityEntity.DisplayLevelFlag.Normal;
        }

        /// <summary>
        /// 簡易
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonDisplaySimple_Click(object sender, EventArgs e)
        {
            this.DisplayLevel = FacilityEntity.DisplayLevelFlag.Simple;
        }

        /// <summary>
        /// より簡易
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtomDisplayMoreSimple_Click(object sender, EventArgs e)
        {
            this.DisplayLevel = FacilityEntity.DisplayLevelFlag.MoreSimple;
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal, and base.Dispose runs even if that
            // throws.
            if (disposing)
            {
                try
                {
                    components?.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #endregion

    } // class ElBeamDispTypePanel

}
