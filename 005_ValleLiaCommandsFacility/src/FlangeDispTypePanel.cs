/*
 * Provides the command's options panel: three image buttons that act as a single choice of flange
 * type, and two radio buttons for current view only or all views. The command reads FlangeType and
 * IsViewOnly when it applies changes. AcquireParameters and UpdateParameters load and store these
 * values through Parameters under fixed keys.
 */
using System;
using System.Windows.Forms;

using ValleLia.Entities.Facility;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class FlangeDispTypePanel : UserControl, ICommandChildPanel
    {
        #region コンストラクタ

        public FlangeDispTypePanel()
        {
            // If construction fails partway, the control is disposed before the exception is
            // rethrown, so partly built child controls are released.
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                Text = "フランジ表現";
            }
            catch { Dispose(); throw; }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// The getter checks F0, then F1, and falls back to Flange3, so Flange3 is returned when no
        /// button is checked. The setter checks all three buttons and clears the other two, and a
        /// value matching none of the three leaves the buttons as they were.
        /// </summary>
        public FacilityEntity.FlangeTypeFlag FlangeType
        {
            get
            {
                if (buttonAlignmentF0.Checked)  return FacilityEntity.FlangeTypeFlag.Flange0;
                if (buttonAlignmentF1.Checked)  return FacilityEntity.FlangeTypeFlag.Flange1;
                                                return FacilityEntity.FlangeTypeFlag.Flange3;
            }
            set
            {
                if (value == FacilityEntity.FlangeTypeFlag.Flange0) { buttonAlignmentF0.Checked = true; buttonAlignmentF1.Checked = false; buttonAlignmentF3.Checked = false; }
                if (value == FacilityEntity.FlangeTypeFlag.Flange1) { buttonAlignmentF0.Checked = false; buttonAlignmentF1.Checked = true; buttonAlignmentF3.Checked = false; }
                if (value == FacilityEntity.FlangeTypeFlag.Flange3) { buttonAlignmentF0.Checked = false; buttonAlignmentF1.Checked = false; buttonAlignmentF3.Checked = true; }
            }
        }

        public bool IsViewOnly
        {
            get { return radioButtonOnly.Checked; }
            // Both radio buttons are set explicitly, keeping exactly one of them checked.
            set { radioButtonOnly.Checked = value; radioButtonAll.Checked = !value; }
        }

        #endregion

        #region コマンドパネル

        public virtual void AcquireParameters()
        {
            // Loading always turns view-only on, and the flange type is restored with Flange3
            // passed as the fallback value.
            IsViewOnly = true;
            FlangeType = Parameters.GetEnum("CmdPanel.Facility.FlangeDispTypePanel.FlangeType", FacilityEntity.FlangeTypeFlag.Flange3);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean("CmdPanel.Facility.FlangeDispTypePanel.IsViewOnly", IsViewOnly);
            Parameters.SetValue("CmdPanel.Facility.FlangeDispTypePanel.FlangeType", FlangeType);
        }

        #endregion

        #region ボタン/コントロールイベント

        /// <summary>
        /// Each click goes through the FlangeType setter, which unchecks the other two buttons, so
        /// the three behave like a radio group.
        /// </summary>
        public void buttonAlignmentF3_Click(object sender, EventArgs e)
        {
            FlangeType = FacilityEntity.FlangeTypeFlag.Flange3;
        }

        public void buttonAlignmentF1_Click(object sender, EventArgs e)
        {
            FlangeType = FacilityEntity.FlangeTypeFlag.Flange1;
        }

        public void buttonAlignmentF0_Click(object sender, EventArgs e)
        {
            FlangeType = FacilityEntity.FlangeTypeFlag.Flange0;
        }
        #endregion
    }
}
