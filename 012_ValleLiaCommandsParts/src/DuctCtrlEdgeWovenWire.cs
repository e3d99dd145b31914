/*
 * A WinForms control that collects a duct part's width and height and an optional edge woven wire
 * type. It exchanges these values with a SettingsProvider, with the application-wide Parameters
 * store under a caller-chosen key prefix, and with a PartsItem lookup. OnInitializeCtrl fills the
 * drop-down lists, and SetSpotPartsParameters and AcquireParameters then select from them. The
 * check box decides whether the type list is enabled and whether its value or the fixed
 * "EdgeWovenWire.0" value is reported. IsValid names each dimension that is blank or not positive.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Implements IMoveFocusByEnterKey so Enter moves focus through the width and height boxes.
    /// </summary>
    public class DuctCtrlEdgeWovenWire : SpotPartsControl, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.GroupBox groupBox1;

        private System.Windows.Forms.GroupBox groupBox3;

        private ValleLia.Forms.Controls.ValueBox valueBoxEdgeWovenWireType;
        private ValleLia.Forms.Controls.HelpIcon helpIconStaticPressureEdgeWovenWireType;
        private System.Windows.Forms.CheckBox checkBoxEdgeWovenWireType;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// If InitializeComponent or the font setup throws, constructed stays false and the base
        /// disposal releases the half-built control before the exception leaves the constructor.
        /// </summary>
        public DuctCtrlEdgeWovenWire()
        {
            bool constructed = false;
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed first, and base disposal runs in the finally block so
            // it happens even if that throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlEdgeWovenWire));
            comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            groupBox3 = new System.Windows.Forms.GroupBox();
            valueBoxEdgeWovenWireType = new ValleLia.Forms.Controls.ValueBox();
            helpIconStaticPressureEdgeWovenWireType = new ValleLia.Forms.Controls.HelpIcon();
            checkBoxEdgeWovenWireType = new System.Windows.Forms.CheckBox();
            groupBox3.SuspendLayout();
            SuspendLayout();
            // 
            // comboBoxH
            // 
            resources.ApplyResources(comboBoxH, "comboBoxH");
            comboBoxH.MaxLength = 23;
            comboBoxH.Name = "comboBoxH";
            comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.DoubleSpot;
            // 
            // comboBoxW
            // 
            resources.ApplyResources(comboBoxW, "comboBoxW");
            comboBoxW.MaxLength = 23;
            comboBoxW.Name = "comboBoxW";
            comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.DoubleSpot;
            // 
            // groupBox3
            // 
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Controls.Add(comboBoxW);
            groupBox3.Controls.Add(comboBoxH);
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // valueBoxEdgeWovenWireType
            // 
            resources.ApplyResources(valueBoxEdgeWovenWireType, "valueBoxEdgeWovenWireType");
            valueBoxEdgeWovenWireType.Name = "valueBoxEdgeWovenWireType";
            valueBoxEdgeWovenWireType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            valueBoxEdgeWovenWireType.ValueType = ValleLia.Forms.Controls.ValueType.DoubleSpot;
            // 
            // helpIconStaticPressureEdgeWovenWireType
            // 
            resources.ApplyResources(helpIconStaticPressureEdgeWovenWireType, "helpIconStaticPressureEdgeWovenWireType");
            helpIconStaticPressureEdgeWovenWireType.Name = "helpIconStaticPressureEdgeWovenWireType";
            helpIconStaticPressureEdgeWovenWireType.PageName = "DuctCtrlStaticPressureEdgeWovenWireType";
            // 
            // checkBoxEdgeWovenWireType
            // 
            resources.ApplyResources(checkBoxEdgeWovenWireType, "checkBoxEdgeWovenWireType");
            checkBoxEdgeWovenWireType.Name = "checkBoxEdgeWovenWireType";
            checkBoxEdgeWovenWireType.UseVisualStyleBackColor = true;
            checkBoxEdgeWovenWireType.CheckedChanged += CheckBoxEdgeWovenWireType_CheckedChanged;
            // 
            // DuctCtrlEdgeWovenWire
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(valueBoxEdgeWovenWireType);
            Controls.Add(helpIconStaticPressureEdgeWovenWireType);
            Controls.Add(checkBoxEdgeWovenWireType);
            Controls.Add(groupBox3);
            Name = "DuctCtrlEdgeWovenWire";
            groupBox3.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        public override void OnInitializeCtrl()
        {
            try
            {
                // Width and height offer choices from the "Duct.Width" and "Duct.Height" lists.
                SetComboBoxItem(comboBoxW, "Duct.Width");
                SetComboBoxItem(comboBoxH, "Duct.Height");

                string typeKey = "StaticPressureEdgeWovenWireType";
                var typeValues = ValleLia.Application.ValueLists[typeKey];
                if (typeValues != null)
                {
                    // The first entry of the shared type list is removed from this box only.
                    // Indexes stored by UpdateParameters count from the remaining items.
                    valueBoxEdgeWovenWireType.Items.AddRange(typeValues);
                    valueBoxEdgeWovenWireType.Items.RemoveAt(0);
                }
            }
            catch (Exception) { }
        }

        public override ValleLia.Tools.SettingsProvider GetSpotPartsParameters()
        {
            ValleLia.Tools.SettingsProvider settings = new ValleLia.Tools.SettingsProvider();
            double width = comboBoxW.ValueDouble;
            settings.set_String("Duct_W", width.ToString());

            double height = comboBoxH.ValueDouble;
            settings.set_String("Duct_H", height.ToString());

            // When unchecked, "EdgeWovenWire.0" is written whatever the list shows, so a disabled
            // selection never leaks out.
            if (!checkBoxEdgeWovenWireType.Checked)
            {
                settings.set_String("StaticPressureEdgeWovenWireType", "EdgeWovenWire.0");
            }
            else
            {
                string key = "StaticPressureEdgeWovenWireType";
                settings.set_String(key, valueBoxEdgeWovenWireType.Value);
            }

            return settings;
        }

        public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params)
        {
            string key = "Duct_H";
            // The value currently shown is passed as the default, so a missing key leaves the box
            // unchanged.
            comboBoxH.ValueDouble = @params.GetDouble(key, comboBoxH.ValueDouble);

            key = "Duct_W";
            comboBoxW.ValueDouble = @params.GetDouble(key, comboBoxW.ValueDouble);

            string typeKey = "StaticPressureEdgeWovenWireType";
            string typeValue = @params.GetString(typeKey, "EdgeWovenWire.0");
            // The check state is derived from the value: a missing key or "EdgeWovenWire.0"
            // unchecks the box, and any other value checks it.
            checkBoxEdgeWovenWireType.Checked = (typeValue != "EdgeWovenWire.0");
            valueBoxEdgeWovenWireType.Value = typeValue;
            // If the value is not among the items, the first item is selected so the list still
            // shows a choice.
            if (valueBoxEdgeWovenWireType.SelectedIndex < 0)
            {
                valueBoxEdgeWovenWireType.SelectedIndex = 0;
            }
        }

        public override ValleLia.Databases.PartsItem GetPartsItem()
        {
            // Width is added before height, and the array is passed to the base GetPartsItem in
            // that order.
            List<double> dimensions = new List<double>();
            dimensions.Add(comboBoxW.ValueDouble);
            dimensions.Add(comboBoxH.ValueDouble);
            return GetPartsItem(dimensions.ToArray());
        }

        public override void AcquireParameters(string prmKey)
        {
            comboBoxW.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W", comboBoxW.ValueDouble);
            comboBoxH.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H", comboBoxH.ValueDouble);
            // The check state defaults to false and the index to 0 when the keys are absent.
            checkBoxEdgeWovenWireType.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "TypeCheck", false);
            valueBoxEdgeWovenWireType.SelectedIndex = (int)ValleLia.Application.Parameters.GetUInt32(prmKey + "TypeIndex", 0);
            // The handler is called directly so the type list's Enabled state matches Checked even
            // when setting Checked raised no change event.
            CheckBoxEdgeWovenWireType_CheckedChanged(null, null);
        }

        public override void UpdateParameters(string prmKey)
        {
            // Keys are the prefix plus "W", "H", "TypeCheck" and "TypeIndex", matching those read
            // by AcquireParameters.
            ValleLia.Application.Parameters.set_Double(prmKey + "W", comboBoxW.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "H", comboBoxH.ValueDouble);
            ValleLia.Application.Parameters.set_Boolean(prmKey + "TypeCheck", checkBoxEdgeWovenWireType.Checked);
            ValleLia.Application.Parameters.set_UInt32(prmKey + "TypeIndex", (uint)valueBoxEdgeWovenWireType.SelectedIndex);
        }

        public override StringCollection IsValid()
        {
            StringCollection ret = new StringCollection();
            // A blank text or a value of zero or below adds that field's label. An empty
            // collection means the input is valid.
            if (string.IsNullOrEmpty(comboBoxW.Text) || comboBoxW.ValueDouble <= 0.0) ret.Add("W(幅)");
            if (string.IsNullOrEmpty(comboBoxH.Text) || comboBoxH.ValueDouble <= 0.0) ret.Add("H(厚み)");
            GC.KeepAlive(this);
            return ret;
        }

        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            // Both boxes join group 0, width before height, which sets the Enter-key order.
            list.Add(this.comboBoxW, 0);
            list.Add(this.comboBoxH, 0);
        }

        /// <summary>
        /// チェックボックスによって有効化を切り替えを行う
        /// </summary>
        private void CheckBoxEdgeWovenWireType_CheckedChanged(object sender, EventArgs e)
        {
            // The type list can be edited only while the box is checked.
            valueBoxEdgeWovenWireType.Enabled = checkBoxEdgeWovenWireType.Checked;
        }
    }
}
