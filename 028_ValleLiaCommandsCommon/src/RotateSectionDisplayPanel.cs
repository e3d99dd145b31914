/*
 * A panel for choosing a rotation angle and a common or private view mode. The angle comes from
 * the presets 0, 90, 180 and -90 or is typed as a double. AcquireParameters loads both values from
 * application parameters, defaulting to 0.0 and false, and UpdateParameters stores them under the
 * same keys. InitContextPanel copies another panel's current state and then links to it. From then
 * on, edits made here are pushed one way into the linked panel by the change handlers.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public partial class RotateSectionDisplayPanel : UserControl, ICommandChildPanel
    {
        private static Boolean IsViewPrivateBackup = false;
        /// <summary>
        /// The linked panel stays null until InitContextPanel runs; while it is null, the change
        /// handlers do nothing.
        /// </summary>
        private RotateSectionDisplayPanel contextRibbon = null;

        public RotateSectionDisplayPanel()
        {
            // If building the controls fails, the panel disposes itself before rethrowing, so
            // partly created controls are released.
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                this.comboBoxAngle.Items.Clear();
                this.comboBoxAngle.Items.Add(0.0);
                this.comboBoxAngle.Items.Add(90.0);
                this.comboBoxAngle.Items.Add(180.0);
                this.comboBoxAngle.Items.Add(-90.0);
                // Starts at 0.0, which matches the first preset.
                this.comboBoxAngle.ValueDouble = 0.0;
                this.Text = "編集方法";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Dispose すべてのリソースを使用しているリソースをクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs in both branches; the designer components are disposed only when
            // disposing is true.
            if (disposing)
            {
                if(components != null)
                    components.Dispose();

                base.Dispose(disposing);
            }
            else
                base.Dispose(disposing);
        }

        #region プロパティ

        /// <summary>
        /// 回転角度
        /// </summary>
        public Double Angle
        {
            get
            {
                Double retVal = this.comboBoxAngle.ValueDouble;
                return retVal;
            }
            set
            {
                this.comboBoxAngle.ValueDouble = value;
            }
        }

        public Boolean IsViewPrivate
        {
            get
            {
                Boolean retVal = privateRadioButton.Checked;
                return retVal;
            }
            set
            {
                // Only one button is set, and Windows Forms unchecks its sibling radio button in
                // the same parent. The getter reads privateRadioButton alone, so false means the
                // common view.
                if (value)
                    privateRadioButton.Checked = true;
                else
                    commonRadioButton.Checked = true;
            }
        }
        #endregion

        #region メソッド

        public virtual void AcquireParameters()
        {
            string name;

            name = "CmdPanel.Common.RotateSectionDisplayPanel.Angle";
            // The key strings must match those in UpdateParameters for the values to round-trip.
            this.Angle = Application.Parameters.GetDouble(name, 0.0);

            name = "CmdPanel.Common.RotateSectionDisplayPanel.IsViewPrivate";
            this.IsViewPrivate = Application.Parameters.GetBoolean(name, false);
        }

        public virtual void UpdateParameters()
        {
            string name;

            name = "CmdPanel.Common.RotateSectionDisplayPanel.Angle";
            Application.Parameters.set_Double(name, this.Angle);

            name = "CmdPanel.Common.RotateSectionDisplayPanel.IsViewPrivate";
            Application.Parameters.set_Boolean(name, this.IsViewPrivate);
        }

        public void InitContextPanel(RotateSectionDisplayPanel control)
        {
            // contextRibbon is assigned only after these copies. On a first call, the change
            // handlers fired by the copies find no link and write nothing back to the source
            // panel.
            this.comboBoxAngle.ValueDouble = control.comboBoxAngle.ValueDouble;
            this.commonRadioButton.Checked = control.commonRadioButton.Checked;
            this.privateRadioButton.Checked = control.privateRadioButton.Checked;
            this.contextRibbon = control;
        }

        #endregion

        #region イベントリスナ

        private void comboBoxAngle_TextChanged(object sender, EventArgs e)
        {
            // The value is pushed into the linked panel. That panel's own handler forwards it
            // further only if it has a link of its own.
            if (this.contextRibbon != null)
                this.contextRibbon.comboBoxAngle.ValueDouble = this.comboBoxAngle.ValueDouble;
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                // Both buttons are copied because CheckedChanged fires on each button of a
                // switching pair. Copying both keeps the linked pair matching after either event.
                this.contextRibbon.commonRadioButton.Checked = this.commonRadioButton.Checked;
                this.contextRibbon.privateRadioButton.Checked = this.privateRadioButton.Checked;
            }
        }

        #endregion


    }
}
