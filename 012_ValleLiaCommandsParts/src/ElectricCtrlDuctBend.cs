/*
 * A settings panel for a duct bend part that collects width, height, straight length and one of
 * three orientation choices, then turns them into part settings, a default rotation, an image path
 * and a parts item. Last-used values come from Parameters via AcquireParameters and go back via
 * UpdateParameters, keyed by a caller-given prefix. When editing, SetSpotPartsParameters picks the
 * orientation from the selected entity's geometry and loads the stored sizes. The checked
 * orientation button decides which box feeds the "H" and "W" keys, the rotation GetDefaultMatrix
 * returns and the image suffix.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class ElectricCtrlDuctBend : SpotPartsControl, IMoveFocusByEnterKey
    {
        public ElectricCtrlDuctBend()
        {
            // Builds the controls before the font setup so the default font reaches every child
            // control.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        public override void OnInitializeCtrl()
        {
            try
            {
                // In edit mode the orientation comes from the existing entity in
                // SetSpotPartsParameters, so the buttons are locked to keep it fixed.
                if (Arg.IsEdit)
                {
                    radioButtonHaitiUp.Enabled = false;
                    radioButtonHaiti.Enabled = false;
                    radioButtonHaitiDown.Enabled = false;
                }

                ValueList valueList = null;

                string valueListKey;

                valueListKey = "ElDuct_W";
                valueList = Application.ValueLists[valueListKey];
                // A missing list is skipped and leaves that box with no preset items.
                if (null != valueList)
                {
                    comboBoxW.Items.AddRange(valueList.GetValueArray());
                }

                valueListKey = "ElDuct_H";
                valueList = Application.ValueLists[valueListKey];
                if (null != valueList)
                {
                    comboBoxH.Items.AddRange(valueList.GetValueArray());
                }

                valueListKey = "RackStraightLength";
                valueList = Application.ValueLists[valueListKey];
                if (null != valueList)
                {
                    // Any exception is swallowed, so boxes filled before the failure keep their
                    // items and later ones stay empty.
                    comboBoxSt.Items.AddRange(valueList.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        public override SettingsProvider GetSpotPartsParameters()
        {
            // The local named W holds comboBoxH's value and H holds comboBoxW's; the branches
            // below depend on this pairing.
            double W = comboBoxH.ValueDouble;
            double H = comboBoxW.ValueDouble;

            var @params = new SettingsProvider();

            // Flat layout writes comboBoxH to "H" and comboBoxW to "W"; either upright layout
            // writes them the other way round, e.g. width box 400 and height box 200 give H=400,
            // W=200. SetSpotPartsParameters reverses the same mapping.
            if (radioButtonHaiti.Checked)
            {
                {
                    var value = W;
                    @params["H"] = value.ToString();
                }
                {
                    var value = H;
                    @params["W"] = value.ToString();
                }
            }
            else
            {
                {
                    var value = H;
                    @params["H"] = value.ToString();
                }
                {
                    var value = W;
                    @params["W"] = value.ToString();
                }
            }

            // The straight length is passed as the raw box text, not parsed.
            @params["直部長さ"] = comboBoxSt.Text;

            return @params;
        }


        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // Normal parallel to Z means flat; otherwise the sign of Valvavan on Z and the
            // entity's Y vector picks up or down. Setting Checked fires the CheckedChanged
            // handler, which raises ImageChanged and resets the matrix.
            Point normal = Arg.EditSelectEntityBase.Normal;
            if (Point.IsParallel(Point.ZVector, normal))
            {
                radioButtonHaiti.Checked = true;
            }
            else if (0.0 < Point.Valvavan(Point.ZVector, Arg.EditSelectEntityBase.YVector))
            {
                radioButtonHaitiUp.Checked = true;
            }
            else
            {
                radioButtonHaitiDown.Checked = true;
            }

            string keyName;
            // The key swap mirrors GetSpotPartsParameters, so a round trip returns each value to
            // the box it came from; missing keys keep the current box value.
            if (radioButtonHaiti.Checked)
            {
                comboBoxH.ValueDouble = @params.GetDouble(keyName = "H", comboBoxH.ValueDouble);
                comboBoxW.ValueDouble = @params.GetDouble(keyName = "W", comboBoxW.ValueDouble);
            }
            else
            {
                comboBoxH.ValueDouble = @params.GetDouble(keyName = "W", comboBoxH.ValueDouble);
                comboBoxW.ValueDouble = @params.GetDouble(keyName = "H", comboBoxW.ValueDouble);
            }

            comboBoxSt.ValueDouble = @params.GetDouble(keyName = "直部長さ", comboBoxSt.ValueDouble);
        }

        public override Matrix GetDefaultMatrix()
        {
            var ret = Matrix.Identity;
            // If no button is checked the identity matrix is returned.
            if (radioButtonHaiti.Checked)
            {
                ret = Matrix.RotationZ(180.0);
            }
            else if (radioButtonHaitiUp.Checked)
            {
                ret = Matrix.RotationX(90.0);
            }
            else if (radioButtonHaitiDown.Checked)
            {
                ret = Matrix.RotationX(-90.0);
            }
            return ret;
        }

        public override PartsItem GetPartsItem()
        {
            List<double> valueList = new List<double>();
            // Width goes before height, and the base GetPartsItem receives them in that order.
            valueList.Add(comboBoxW.ValueDouble);
            valueList.Add(comboBoxH.ValueDouble);
            return GetPartsItem(valueList.ToArray());
        }


        /// <summary>
        /// 前回入力したパラメータ値を画面に表示する
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            // First-use defaults: width 400, height 200, straight length 300, flat layout.
            comboBoxW.ValueDouble = Parameters.GetDouble(prmKey + "W", 400.0);
            comboBoxH.ValueDouble = Parameters.GetDouble(prmKey + "H", 200.0);

            radioButtonHaiti.Checked = Parameters.GetBoolean(prmKey + "Haiti", true);
            radioButtonHaitiUp.Checked = Parameters.GetBoolean(prmKey + "HaitiUp", false);
            radioButtonHaitiDown.Checked = Parameters.GetBoolean(prmKey + "HaitiDown", false);

            comboBoxSt.ValueDouble = Parameters.GetDouble(prmKey + "St", 300.0);
        }

        /// <summary>
        /// 入力したパラメータ値を取得する
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            Parameters.set_Double(prmKey + "W", comboBoxW.ValueDouble);
            Parameters.set_Double(prmKey + "H", comboBoxH.ValueDouble);
            Parameters.set_Boolean(prmKey + "Haiti", radioButtonHaiti.Checked);
            Parameters.set_Boolean(prmKey + "HaitiUp", radioButtonHaitiUp.Checked);
            Parameters.set_Boolean(prmKey + "HaitiDown", radioButtonHaitiDown.Checked);
            Parameters.set_Double(prmKey + "St", comboBoxSt.ValueDouble);
        }

        /// <summary>
        /// パラメータ チェック 
        /// </summary>
        public override StringCollection IsValid()
        {
            StringCollection errorMessages = new StringCollection();

            // Width and height must be above zero, while a straight length of zero passes because
            // only negatives are rejected. An empty result means every field is valid.
            if (string.IsNullOrEmpty(comboBoxW.Text) || 0.0 >= comboBoxW.ValueDouble)
            {
                errorMessages.Add("W(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH.Text) || 0.0 >= comboBoxH.ValueDouble)
            {
                errorMessages.Add("H(厚み)");
            }
            if (string.IsNullOrEmpty(comboBoxSt.Text) || 0.0 > comboBoxSt.ValueDouble)
            {
                errorMessages.Add("S(直部長さ)");
            }

            return errorMessages;
        }


        public override String GetImagePath()
        {
            var ret = base.GetImagePath();
            // The flat layout keeps the base path unchanged; only the upright layouts get a
            // suffix.
            if (radioButtonHaitiUp.Checked)
            {
                ret += ".Upper";
            }
            else if (radioButtonHaitiDown.Checked)
            {
                ret += ".Lower";
            }
            return ret;
        }


        #region Implement IMoveFocusByEnterKey

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves through width, height, then straight length, all in group 0.
            list.Add(comboBoxW, 0);
            list.Add(comboBoxH, 0);
            list.Add(comboBoxSt, 0);
        }

        #endregion


        #region Event handlers
        //**************************************************************************
        //     Event handlers.
        //**************************************************************************
        private void radioButtonHaiti_CheckedChanged(Object sender, EventArgs e)
        {
            // Switching buttons raises this for both the button losing and the one gaining the
            // check; only the newly checked one passes, so the image and matrix reset once per
            // switch.
            if ((sender as RadioButton) != null && (sender as RadioButton).Checked)
            {
                raise_ImageChanged(this, null);
                ResetMatrix();
            }

        }

        #endregion


    }
}
