/*
 * Provides a panel for picking how a sleeve's floor is found (look up, look down, or take it from
 * a pipe or duct), a pitch of 1 or 5, and a beam penetration area check box. The constructor
 * builds the controls and fills both combo boxes, which the typed properties then read and write.
 * AcquireParameters loads saved choices from the shared Parameters store and UpdateParameters
 * writes them back, using the same keys.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
    public class SleeveAutoCreatePanel2 : UserControl, ICommandChildPanel
    {
        #region Conctrol declaration

        private ComboBoxWithHeadline comboBoxFl;
        private System.Windows.Forms.Label label1;
        private HelpIcon helpIcon2;
        private ComboBoxWithHeadline comboBoxRound;
        private CheckBox checkBoxBeamPenetrationArea;
        private System.ComponentModel.Container components;

        #endregion

        #region Constructor

        public SleeveAutoCreatePanel2()
        {
            // If any step below throws, the flag stays false and the finally block disposes the
            // partly built control before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                // This call is required by the Windows.Forms Designer.
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "Drawing method";

                // FloorType and the saved comboBoxFl index both depend on this order: positions 0,
                // 1 and 2 mean Up, Down and Entity.
                comboBoxFl.Items.Add("Look up");
                comboBoxFl.Items.Add("Look down");
                comboBoxFl.Items.Add("Acquire from a pipe or duct");
                // These items are shown as text but read back through ValueDouble, because the
                // combo box's ValueType is Double.
                comboBoxRound.Items.Add("1");
                comboBoxRound.Items.Add("5");
                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        #endregion

        #region Dispose

        private void ReleaseComponents()
        {
            var container = components;
            if (container != null)
                container.Dispose();
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose releases the components container, and the finally block
            // still runs base.Dispose if that release throws.
            if (disposing)
            {
                try
                {
                    ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        #endregion

        #region Windows Designer new

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SleeveAutoCreatePanel2));
            comboBoxFl = new ComboBoxWithHeadline();
            label1 = new Label();
            helpIcon2 = new HelpIcon();
            comboBoxRound = new ComboBoxWithHeadline();
            checkBoxBeamPenetrationArea = new CheckBox();
            SuspendLayout();
            // 
            // comboBoxFl
            // 
            resources.ApplyResources(comboBoxFl, "comboBoxFl");
            comboBoxFl.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFl.Name = "comboBoxFl";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // helpIcon2
            // 
            resources.ApplyResources(helpIcon2, "helpIcon2");
            helpIcon2.Name = "helpIcon2";
            helpIcon2.PageName = "SleeveAutoCreatePanel2";
            // 
            // comboBoxRound
            // 
            resources.ApplyResources(comboBoxRound, "comboBoxRound");
            comboBoxRound.Name = "comboBoxRound";
            comboBoxRound.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // checkBoxBeamPenetrationArea
            // 
            resources.ApplyResources(checkBoxBeamPenetrationArea, "checkBoxBeamPenetrationArea");
            checkBoxBeamPenetrationArea.Name = "checkBoxBeamPenetrationArea";
            checkBoxBeamPenetrationArea.UseVisualStyleBackColor = true;
            // 
            // SleeveAutoCreatePanel2
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(checkBoxBeamPenetrationArea);
            Controls.Add(comboBoxRound);
            Controls.Add(helpIcon2);
            Controls.Add(label1);
            Controls.Add(comboBoxFl);
            Name = "SleeveAutoCreatePanel2";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Floor type

        public enum FloorTypes
        {
            None = 0,
            Up,
            Down,
            Entity
        }

        public FloorTypes FloorType
        {
            get
            {
                // Index 1 gives Down and 2 gives Entity; anything else, including -1 when nothing
                // is selected, gives Up, so None is never returned.
                int index = comboBoxFl.SelectedIndex;
                return index == 1 ? FloorTypes.Down
                    : index == 2 ? FloorTypes.Entity
                    : (FloorTypes.Up);
            }

            set
            {
                switch (value)
                {
                    case FloorTypes.Down: comboBoxFl.SelectedIndex = 1; break;
                    case FloorTypes.Entity: comboBoxFl.SelectedIndex = 2; break;
                    default:
                        comboBoxFl.SelectedIndex = 0;
                        break;
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region Sleeve pich

        public double RoundPich
        {
            get { double pich = comboBoxRound.ValueDouble; GC.KeepAlive(this); return pich; }
            set { comboBoxRound.ValueDouble = value; GC.KeepAlive(this); }
        }

        #endregion

        #region Beam Penetration

        public bool CheckBeamPenetrationArea { get { bool check = checkBoxBeamPenetrationArea.Checked; GC.KeepAlive(this); return check; } }
        #endregion
        #region Get and set parameters

        public virtual void AcquireParameters()
        {
            // UpdateParameters must build the same keys from this prefix, or saved values will not
            // be found again.
            var sParameterName = "CmdPanel.Architecture.SleeveAutoCreatePanel2.";
            // With nothing stored, the pitch is 5.0, the floor choice is index 0 (Look up) and the
            // check box is cleared.
            RoundPich = Parameters.GetDouble(sParameterName + "RoundPich", 5.0);
            comboBoxFl.SelectedIndex = Parameters.GetInt32(sParameterName + "comboBoxFl", 0);
            checkBoxBeamPenetrationArea.Checked = Parameters.GetBoolean(sParameterName + "checkBoxBeamPenetrationArea", false);
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            var sParameterName = "CmdPanel.Architecture.SleeveAutoCreatePanel2.";
            Parameters.set_Double(sParameterName + "RoundPich", RoundPich);
            // The raw index is saved rather than FloorType, so AcquireParameters can put back the
            // exact selection.
            Parameters.set_Int32(sParameterName + "comboBoxFl", comboBoxFl.SelectedIndex);
            Parameters.set_Boolean(sParameterName + "checkBoxBeamPenetrationArea", checkBoxBeamPenetrationArea.Checked);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
