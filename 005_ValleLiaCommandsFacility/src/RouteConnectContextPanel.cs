/*
 * Edits a connection's hopper length, circle hopper length, S-curve length and reverse flag, and
 * keeps them in step with the RouteConnectPanel2 passed to the constructor. The constructor copies
 * the panel's values and its visibility and enabled flags into the controls. After that, each
 * control's change handler writes the new value back to that panel. bStart holds off those
 * write-backs until construction ends, so seeding the controls does not echo values into the
 * panel.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    public partial class RouteConnectContextPanel : System.Windows.Forms.UserControl
    {
        private RouteConnectPanel2 panel = null;
        /// <summary>
        /// Stays false while the constructor seeds the controls, because assigning HopperLength and
        /// the others there raises their TextChanged or CheckedChanged events; the handlers forward
        /// values only once it is true.
        /// </summary>
        private bool bStart = false;
        #region コンストラクタ
        public RouteConnectContextPanel(RouteConnectPanel2 panel)
        {
            InitializeComponent();
            //==============================
            DpiHelper.SetupDefaultFont(this); //高DPI対策
            //==============================
            this.panel = panel;
            this.bStart = false;

            //初期値設定
            this.HopperLength = panel.HopperLength;
            this.CircleHopperLength = panel.CircleHopperLength;
            this.ScurveLength = panel.ScurveLength;
            this.Reverse = panel.Reverse;


            //表示状態の設定
            this.textBoxWithHeadlineHopperLength.Visible = panel.VisibleHopperLength;
            this.textBoxCircleHopperLength.Visible = panel.VisibleCircleHopperLength;
            this.textBoxWithHeadlineScurveLength.Visible = panel.VisibleScurveLength;


            //有効状態の設定
            this.textBoxWithHeadlineHopperLength.Enabled = panel.EnabledHopperLength;
            this.textBoxWithHeadlineScurveLength.Enabled = panel.EnabledScurveLength;
            this.checkBoxReverse.Enabled = panel.EnabledReverse;

            // When both hopper boxes are hidden, the reverse check box moves into the hopper box's
            // slot and the control shrinks to one row, with a height of whatever
            // DpiHelper.ToDevice returns for 22.
            if (this.textBoxWithHeadlineHopperLength.Visible == false &&
                this.textBoxCircleHopperLength.Visible == false)
            {
                var loc = this.textBoxWithHeadlineHopperLength.Location;
                this.checkBoxReverse.Location = loc;

                this.SuspendLayout();
                this.Height = DpiHelper.ToDevice(22);
                this.ResumeLayout(false);
            }
            this.bStart = true;
        }
        #endregion

        /// <summary>
        /// Reads and writes go through the text box's ValueDouble, so setting this also fires the
        /// box's TextChanged handler, which pushes the value to the panel once bStart is true.
        /// </summary>
        public double HopperLength
        {
            get { return this.textBoxWithHeadlineHopperLength.ValueDouble; }
            set { this.textBoxWithHeadlineHopperLength.ValueDouble = value;}
        }

        public double CircleHopperLength
        {
            get { return this.textBoxCircleHopperLength.ValueDouble; }
            set { this.textBoxCircleHopperLength.ValueDouble = value; }
        }
        
        public double ScurveLength
        {
            get { return this.textBoxWithHeadlineScurveLength.ValueDouble; }
            set { this.textBoxWithHeadlineScurveLength.ValueDouble = value; }
        }

        public bool Reverse
        {
            get { return this.checkBoxReverse.Checked; }
            set { this.checkBoxReverse.Checked = value; }
        }

        private void textBoxWithHeadlineHopperLength_TextChanged(object sender, EventArgs e)
        {
            if (this.bStart == true) this.panel.HopperLength = this.HopperLength;
        }

        private void textBoxCircleHopperLength_TextChanged(object sender, EventArgs e)
        {
            if (this.bStart == true) this.panel.CircleHopperLength = this.CircleHopperLength;
        }

        private void textBoxWithHeadlineScurveLength_TextChanged(object sender, EventArgs e)
        {
            if (this.bStart == true) this.panel.ScurveLength = this.ScurveLength;
        }

        private void checkBoxReverse_CheckedChanged(object sender, EventArgs e)
        {
            if (this.bStart == true) this.panel.Reverse = this.Reverse;
        }
    }
}
