/*
 * Edits a round edge woven wire's diameter and an optional type picked from a value list; the type
 * box is enabled only while its checkbox is checked. The SettingsProvider gets shape Circle,
 * Duct_Phi and a type string, where the literal EdgeWovenWire.0 marks the unchecked state.
 * Application.Parameters keeps the checkbox state and the type's list index under the caller's
 * prefix. Pricing gets only the diameter, and IsValid checks only the diameter.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    public class DuctCtrlCircleEdgeWovenWire : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxD;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ValueBox valueBoxEdgeWovenWireType;
        private ValleLia.Forms.Controls.HelpIcon helpIconStaticPressureEdgeWovenWireType;
        private System.Windows.Forms.CheckBox checkBoxEdgeWovenWireType;
        private System.ComponentModel.IContainer components;

        public DuctCtrlCircleEdgeWovenWire()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleEdgeWovenWire));
            this.comboBoxD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.valueBoxEdgeWovenWireType = new ValleLia.Forms.Controls.ValueBox();
            this.helpIconStaticPressureEdgeWovenWireType = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxEdgeWovenWireType = new System.Windows.Forms.CheckBox();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            //
            // comboBoxD
            //
            resources.ApplyResources(this.comboBoxD, "comboBoxD");
            this.comboBoxD.MaxLength = 23;
            this.comboBoxD.Name = "comboBoxD";
            this.comboBoxD.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // groupBox3
            //
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxD);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            //
            // valueBoxEdgeWovenWireType
            //
            resources.ApplyResources(this.valueBoxEdgeWovenWireType, "valueBoxEdgeWovenWireType");
            this.valueBoxEdgeWovenWireType.Name = "valueBoxEdgeWovenWireType";
            this.valueBoxEdgeWovenWireType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxEdgeWovenWireType.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // helpIconStaticPressureEdgeWovenWireType
            //
            resources.ApplyResources(this.helpIconStaticPressureEdgeWovenWireType, "helpIconStaticPressureEdgeWovenWireType");
            this.helpIconStaticPressureEdgeWovenWireType.Name = "helpIconStaticPressureEdgeWovenWireType";
            this.helpIconStaticPressureEdgeWovenWireType.PageName = "DuctCtrlStaticPressureEdgeWovenWireType";
            //
            // checkBoxEdgeWovenWireType
            //
            resources.ApplyResources(this.checkBoxEdgeWovenWireType, "checkBoxEdgeWovenWireType");
            this.checkBoxEdgeWovenWireType.Name = "checkBoxEdgeWovenWireType";
            this.checkBoxEdgeWovenWireType.UseVisualStyleBackColor = true;
            this.checkBoxEdgeWovenWireType.CheckedChanged += new System.EventHandler(this.CheckBoxEdgeWovenWireType_CheckedChanged);
            //
            // DuctCtrlCircleEdgeWovenWire
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.valueBoxEdgeWovenWireType);
            this.Controls.Add(this.helpIconStaticPressureEdgeWovenWireType);
            this.Controls.Add(this.checkBoxEdgeWovenWireType);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlCircleEdgeWovenWire";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public override void OnInitializeCtrl()
        {
            try
            {
                SetComboBoxItem(comboBoxD, "Duct.Diameter");
                SetComboBoxItem(comboBoxD, "Duct.Diameter2");

                // 静圧上昇率
                string KeyName = "StaticPressureEdgeWovenWireType";
                // The list is looked up by key, and when it is absent the type box stays empty.
                // When it is present, all entries are copied and the first is removed, so the box
                // offers every entry but the first.
                Tools.ValueList wovenWireTypeValues = Application.ValueLists[KeyName];
                if (wovenWireTypeValues != null)
                {
                    valueBoxEdgeWovenWireType.Items.AddRange(wovenWireTypeValues);
                    valueBoxEdgeWovenWireType.Items.RemoveAt(0);
                }
            }
            catch (Exception)
            {
            }
        }

        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            Tools.SettingsProvider ret = new Tools.SettingsProvider();

            ret.set_String("形状", "Circle");
            ret.set_String("Duct_Phi", comboBoxD.ValueDouble.ToString());

            // 静圧上昇率
            if (!checkBoxEdgeWovenWireType.Checked)
            {
                // When unchecked, this always writes EdgeWovenWire.0, whatever the box shows, and
                // SetSpotPartsParameters reads that back as unchecked.
                ret.set_String("StaticPressureEdgeWovenWireType", "EdgeWovenWire.0");
            }
            else
            {
                string KeyName = "StaticPressureEdgeWovenWireType";
                ret.set_String(KeyName, valueBoxEdgeWovenWireType.Value);
            }

            return ret;
        }

        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            comboBoxD.ValueDouble = @params.GetDouble("Duct_Phi", comboBoxD.ValueDouble);

            // 静圧上昇率
            string res = @params.GetString("StaticPressureEdgeWovenWireType", "EdgeWovenWire.0");
            // The checkbox state comes from the stored string: any value other than
            // EdgeWovenWire.0 checks it.
            checkBoxEdgeWovenWireType.Checked = res != "EdgeWovenWire.0";
            valueBoxEdgeWovenWireType.Value = res;
            // A string that matches no item leaves no selection, so the first item is selected
            // instead.
            if (valueBoxEdgeWovenWireType.SelectedIndex < 0)
            {
                valueBoxEdgeWovenWireType.SelectedIndex = 0;
            }
        }

        public override Databases.PartsItem GetPartsItem()
        {
            List<double> pricingParams = new List<double>();
            pricingParams.Add(comboBoxD.ValueDouble);
            return GetPartsItem(pricingParams.ToArray());
        }

        public override void AcquireParameters(string prmKey)
        {
            comboBoxD.ValueDouble = Application.Parameters.GetDouble(prmKey + "D", comboBoxD.ValueDouble);

            // 静圧上昇率
            checkBoxEdgeWovenWireType.Checked = Application.Parameters.GetBoolean(prmKey + "TypeCheck", false);
            // Only the index is stored, so if the value list's order changes, a saved index
            // selects a different entry.
            valueBoxEdgeWovenWireType.SelectedIndex = (int)Application.Parameters.GetUInt32(prmKey + "TypeIndex", 0);
            // Setting Checked to its current value raises no CheckedChanged, so the handler is
            // called directly to bring the box's Enabled state in line.
            CheckBoxEdgeWovenWireType_CheckedChanged(null, null);
        }

        public override void UpdateParameters(string prmKey)
        {
            Application.Parameters.set_Double(prmKey + "D", comboBoxD.ValueDouble);

            // 静圧上昇率
            Application.Parameters.set_Boolean(prmKey + "TypeCheck", checkBoxEdgeWovenWireType.Checked);
            Application.Parameters.set_UInt32(prmKey + "TypeIndex", (uint)valueBoxEdgeWovenWireType.SelectedIndex);
        }

        public override Tools.StringCollection IsValid()
        {
            Tools.StringCollection ret = new Tools.StringCollection();
            // Only the diameter is checked: empty text or a value of zero or less adds the D
            // label.
            if (string.IsNullOrEmpty(comboBoxD.Text) || comboBoxD.ValueDouble <= 0)
            {
                ret.Add("D(直径)");
            }

            return ret;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(comboBoxD, 0);
        }

        // 静圧上昇率
        private void CheckBoxEdgeWovenWireType_CheckedChanged(object sender, EventArgs e)
        {
            // The type box can be edited only while the checkbox is checked.
            valueBoxEdgeWovenWireType.Enabled = checkBoxEdgeWovenWireType.Checked;
        }
    }
}
