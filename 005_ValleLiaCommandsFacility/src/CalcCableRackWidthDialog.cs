/*
 * Builds a dialog that computes a cable rack width from a list of wiring materials and five input
 * values, and keeps separate saved input sets for communication and power modes. The constructor
 * loads the power-mode inputs, calculates once, and then restores the mode last used for the
 * layer; a change of mode saves the values of the mode being left before loading the new ones.
 * Every input change recomputes the width, and OK stores the mode and the current inputs.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ケーブルラック幅計算
    /// </summary>
    public partial class CalcCableRackWidthDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// レイヤー名
        /// </summary>
        private string layerName;

        /// <summary>
        /// 配線材料リスト
        /// </summary>
        private List<WiringMaterialInfo> materials;

        /// <summary>
        /// 前回の通信モード
        /// </summary>
        private bool lastCommunicationMode;

        /// <summary>
        /// ラック幅
        /// </summary>
        private double rackWidth;

        /// <summary>
        /// layerName only keys the saved mode; materials are read by each calculation and passed to
        /// the list dialog.
        /// </summary>
        public CalcCableRackWidthDialog(string layerName, List<WiringMaterialInfo> materials)
        {
            try
            {
                this.InitializeComponent();
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                Application.DpiHelper.SetupDefaultFont(this);
                this.layerName = layerName;
                this.materials = materials;
                // The designer leaves the communication radio unchecked, so the first Load reads
                // the power-mode values and this flag matches that.
                lastCommunicationMode = false;
                Load();
                Calculation();
                const string cFmt = "CalcCableRackWidthDialog.Mode.";
                // Checking the communication radio here raises its CheckedChanged handler, which
                // saves the power values and loads the communication ones.
                CommunicationMode = Parameters.GetBoolean(cFmt + layerName, false);
                GC.KeepAlive(this);
            }
            catch
            {
                // The partly built form is disposed before the exception is passed on.
                this.Dispose(true);
                throw;
            }
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
        }

        /// <summary>
        /// ラック幅
        /// </summary>
        public double RackWidth
        {
            // Holds the result of the latest Calculation, spare width included.
            get
            {
                return this.rackWidth;
            }
        }

        /// <summary>
        /// 計算
        /// </summary>
        private void Calculation()
        {
            // Example: materials with OutSize 20 and 30, ValueB 10, ValueC 60, ValueA 1.2 give a
            // sum of 70, then (60 + 70) × 1.2 = 156, then 200 for pitch 100, then 200 with spare
            // width 0.
            double rackWidth = 0;
            var materialNum = ValueA;
            var spare = ValueB;
            var UseRate = ValueC;
            double f_RackWidth;
            double o;

            // Each material adds its OutSize plus ValueB; an empty list leaves the sum at 0, so
            // the result is ValueC × ValueA.
            foreach (var m in this.materials)
            {
                rackWidth = m.OutSize + spare + rackWidth;
            }

            // ValueC is added once to the whole sum, and that total is multiplied by ValueA and
            // rounded up to two decimals.
            rackWidth = Calc.RoundUp((UseRate + rackWidth) * materialNum, 2);
            o = rackWidth;
            this.labelAns.Text = o.ToString();
            var pitch = Pitch;
            // The width is rounded up to a whole number of pitches; a near-zero pitch would make
            // that division unusable, so the width is only rounded up to an integer.
            if (!Calc.IsNearZero(pitch))
            {
                rackWidth = Calc.RoundUp(rackWidth / pitch, 0) * pitch;
            }
            else
            {
                rackWidth = Calc.RoundUp(rackWidth, 0);
            }

            f_RackWidth = rackWidth;
            this.labelRackWidth.Text = f_RackWidth.ToString();
            // SpareWidth is added after the pitch rounding, so the final width need not be a
            // multiple of the pitch.
            var ret = SpareWidth + rackWidth;
            this.rackWidth = ret;
            this.labelAns2.Text = string.Format("{0}mm", ret);
            GC.KeepAlive(this);
        }

        private void Save(bool communicationMode)
        {
            string mode;
            if (communicationMode)
            {
                mode = "C.";
            }
            else
            {
                mode = "P.";
            }

            // Each mode has its own prefix, so the two modes keep separate sets of the five
            // values.
            var cFmt = "CalcCableRackWidthDialog." + mode;
            string n;
            const string nameValueA = "ValueA";
            Parameters.set_Double(cFmt + nameValueA, ValueA);
            n = "ValueB";
            Parameters.set_Double(cFmt + n, ValueB);
            n = "ValueC";
            Parameters.set_Double(cFmt + n, ValueC);
            n = "SpareWidth";
            Parameters.set_Double(cFmt + n, SpareWidth);
            n = "Pitch";
            Parameters.set_Double(cFmt + n, Pitch);
            GC.KeepAlive(this);
        }

        private void Load()
        {
            const string cFmt = "CalcCableRackWidthDialog.C.";
            const string cFmt2 = "CalcCableRackWidthDialog.P.";
            string n;
            // The current radio state chooses which set to read; the defaults for ValueA and
            // ValueC differ between the modes.
            if (CommunicationMode)
            {
                const string nameValueA = "ValueA";
                ValueA = Parameters.GetDouble(cFmt + nameValueA, 0.6);
                n = "ValueB";
                ValueB = Parameters.GetDouble(cFmt + n, 10.0);
                n = "ValueC";
                ValueC = Parameters.GetDouble(cFmt + n, 120.0);
                n = "SpareWidth";
                SpareWidth = Parameters.GetDouble(cFmt + n, 0.0);
                n = "Pitch";
                Pitch = Parameters.GetDouble(cFmt + n, 100.0);
            }
            else
            {
                n = "ValueA";
                ValueA = Parameters.GetDouble(cFmt2 + n, 1.2);
                n = "ValueB";
                ValueB = Parameters.GetDouble(cFmt2 + n, 10.0);
                n = "ValueC";
                ValueC = Parameters.GetDouble(cFmt2 + n, 60.0);
                n = "SpareWidth";
                SpareWidth = Parameters.GetDouble(cFmt2 + n, 0.0);
                n = "Pitch";
                Pitch = Parameters.GetDouble(cFmt2 + n, 100.0);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 通信モード チェック変更
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント状態</param>
        private void radioButtonCommunication_CheckedChanged(object sender, System.EventArgs e)
        {
            var lastMode = this.lastCommunicationMode;
            // The field holds the mode whose values are in the boxes; saving under it before Load
            // keeps those values from being overwritten unsaved.
            if (lastMode != this.CommunicationMode)
            {
                Save(lastMode);
                Load();
                this.lastCommunicationMode = CommunicationMode;
            }
        }

        private void valueBoxA_ValueChanged(object sender, System.EventArgs e)
        {
            Calculation();
        }

        private void valueBoxB_ValueChanged(object sender, System.EventArgs e)
        {
            Calculation();
        }

        private void valueBoxC_ValueChanged(object sender, System.EventArgs e)
        {
            Calculation();
        }

        private void valueBoxSpareWidth_ValueChanged(object sender, System.EventArgs e)
        {
            Calculation();
        }

        private void valueBoxPitch_ValueChanged(object sender, System.EventArgs e)
        {
            Calculation();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            const string cFmt = "CalcCableRackWidthDialog.Mode.";
            // The mode is saved per layer name, while the values are saved per mode; Cancel saves
            // neither.
            Parameters.set_Boolean(cFmt + this.layerName, CommunicationMode);
            Save(CommunicationMode);
        }

        /// <summary>
        /// リスト表示ボタンクリック
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント状態</param>
        private void flatButtonList_ButtonClick(object sender, System.EventArgs e)
        {
            // Shows the material list in a modal dialog.
            var dlg = new CalcElPipeSizeCableListDialog(false, this.materials, true);
            ModalDialog.Show(dlg, "CalcElPipeSizeCableListDialog.RackSize");
            GC.KeepAlive(this);
        }
    }
}
