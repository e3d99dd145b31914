/*
 * Hosts the settings panel for a rectangular duct damper part: width, height, length, damper type,
 * handle orientation, line style, wing type, a user name and two route-text checkboxes.
 * GetSpotPartsParameters and SetSpotPartsParameters convert between these controls and a
 * SettingsProvider key set. In edit mode, blank fields travel as "<key>_Empty" flags and come back
 * as blanks. AcquireParameters and UpdateParameters persist the last-used values in
 * Application.Parameters under a key prefix, and they keep a per-name list (dataList) of length,
 * type index and wing index. The type_Selected flag and keepTypeName control when that per-name
 * list is read or written back as the name changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Drawing.Text;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Implements IMoveFocusByEnterKey so that Enter steps through the fields in the order given by
    /// MoveFocusByEnterKey.
    /// </summary>
    public class DuctCtrlDamper : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ComboBoxWithHeadline comboBoxDisplayLine;
        private ComboBoxWithHeadline comboBoxType;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
        private GroupBox groupBox1;
        private ComboBoxWithHeadline comboBoxLength;
        private ComboBoxWithHeadline comboBoxHandle;
        private GroupBox groupBox3;
        private CheckBox checkBox1;
        private CheckBox checkBoxNoPrint;
        private FlatButton dropDownButton;
        private TextBoxWithHeadline textBoxWithHeadlineName;
        private HelpIcon helpIconStaticPressureDamperWingsType;
        private ValueBox valueBoxWingsType;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Prefix captured by AcquireParameters; UpdateParameters writes under this prefix, not
        /// under its own prmKey argument.
        /// </summary>
        string prmDamperKey;
        /// <summary>
        /// While false, AcquireLengthTypeParameters, UpdateLengthTypeParameters and
        /// textBoxWithHeadlineName_TextChanged do nothing, so code that fills the name box triggers
        /// no per-name lookup and leaves keepTypeName unchanged.
        /// </summary>
        private bool type_Selected;
        /// <summary>
        /// Name whose per-name entry the controls currently reflect; its values are written back by
        /// UpdateLengthTypeParameters before another name's entry is loaded.
        /// </summary>
        private string keepTypeName;
        /// <summary>
        /// Starts empty; it is filled for one language in AcquireParameters and saved again in
        /// UpdateParameters.
        /// </summary>
        DuctCtrlDamperDataList dataList;
        /// <summary>
        /// Language the list was loaded with, so UpdateParameters saves under the same language.
        /// </summary>
        private SpotPartsTreeLanguage keepLang;

        public DuctCtrlDamper()
        {
            this.type_Selected = true;

            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            this.dataList = new DuctCtrlDamperDataList();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlDamper));
            this.comboBoxDisplayLine = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxHandle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.helpIconStaticPressureDamperWingsType = new ValleLia.Forms.Controls.HelpIcon();
            this.valueBoxWingsType = new ValleLia.Forms.Controls.ValueBox();
            this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.textBoxWithHeadlineName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBoxNoPrint = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxDisplayLine
            // 
            resources.ApplyResources(this.comboBoxDisplayLine, "comboBoxDisplayLine");
            this.comboBoxDisplayLine.MaxLength = 32766;
            this.comboBoxDisplayLine.Name = "comboBoxDisplayLine";
            this.comboBoxDisplayLine.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxDisplayLine.SelectedIndexChanged += new System.EventHandler(this.comboBoxDisplayLine_SelectedIndexChanged);
            // 
            // comboBoxType
            // 
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.MaxLength = 32766;
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.MaxLength = 23;
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.Normal;
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            this.comboBoxW.MaxLength = 23;
            this.comboBoxW.Name = "comboBoxW";
            this.comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.Normal;
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.Normal;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // comboBoxHandle
            // 
            resources.ApplyResources(this.comboBoxHandle, "comboBoxHandle");
            this.comboBoxHandle.MaxLength = 32766;
            this.comboBoxHandle.Name = "comboBoxHandle";
            this.comboBoxHandle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxHandle.SelectedIndexChanged += new System.EventHandler(this.comboBoxHandle_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxLength);
            this.groupBox1.Controls.Add(this.comboBoxH);
            this.groupBox1.Controls.Add(this.comboBoxW);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.helpIconStaticPressureDamperWingsType);
            this.groupBox3.Controls.Add(this.valueBoxWingsType);
            this.groupBox3.Controls.Add(this.dropDownButton);
            this.groupBox3.Controls.Add(this.textBoxWithHeadlineName);
            this.groupBox3.Controls.Add(this.comboBoxType);
            this.groupBox3.Controls.Add(this.comboBoxHandle);
            this.groupBox3.Controls.Add(this.comboBoxDisplayLine);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // helpIconStaticPressureDamperWingsType
            // 
            resources.ApplyResources(this.helpIconStaticPressureDamperWingsType, "helpIconStaticPressureDamperWingsType");
            this.helpIconStaticPressureDamperWingsType.Name = "helpIconStaticPressureDamperWingsType";
            this.helpIconStaticPressureDamperWingsType.PageName = "DuctCtrlStaticPressureDamperWingsType";
            // 
            // valueBoxWingsType
            // 
            resources.ApplyResources(this.valueBoxWingsType, "valueBoxWingsType");
            this.valueBoxWingsType.Name = "valueBoxWingsType";
            this.valueBoxWingsType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxWingsType.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // dropDownButton
            // 
            resources.ApplyResources(this.dropDownButton, "dropDownButton");
            this.dropDownButton.DropDownButton = true;
            this.dropDownButton.FlatStyle = false;
            this.dropDownButton.Name = "dropDownButton";
            this.dropDownButton.ShowText = false;
            this.dropDownButton.ButtonClick += new System.EventHandler(this.dropDownButton_Click);
            // 
            // textBoxWithHeadlineName
            // 
            resources.ApplyResources(this.textBoxWithHeadlineName, "textBoxWithHeadlineName");
            this.textBoxWithHeadlineName.MaxLength = 32766;
            this.textBoxWithHeadlineName.Name = "textBoxWithHeadlineName";
            this.textBoxWithHeadlineName.TextChanged += new System.EventHandler(this.textBoxWithHeadlineName_TextChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.CheckBox1_CheckedChanged);
            // 
            // checkBoxNoPrint
            // 
            resources.ApplyResources(this.checkBoxNoPrint, "checkBoxNoPrint");
            this.checkBoxNoPrint.Name = "checkBoxNoPrint";
            this.checkBoxNoPrint.UseVisualStyleBackColor = true;
            // 
            // DuctCtrlDamper
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxNoPrint);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Name = "DuctCtrlDamper";
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Fills the item lists; the positions of the handle and line items matter because other
        /// methods use only indexes 0, 1 and 2.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception while filling is swallowed, and the boxes filled before the throw keep
            // their items.
            try
            {
                SetComboBoxItem(this.comboBoxW, "Duct.Width");
                SetComboBoxItem(this.comboBoxH, "Duct.Height");

                SetComboBoxItem(this.comboBoxLength, "Damper.Length");

                ValueList values;
                string valueKey;

                valueKey = "DamperType";
                values = Application.ValueLists[valueKey];
                // Only display names go in, so the combo index equals the ValueList index.
                // SetSpotPartsParameters depends on this when it selects by value position, and
                // the name-to-value lookups elsewhere depend on the same list.
                if(values != null) { this.comboBoxType.Items.AddRange(values.GetNameArray()); }

                string handleItem;
                // Index 0 is up, 1 sideways and 2 down; GetDefaultMatrix and GetImagePath read
                // these indexes, and UpdateParameters stores them as Handle.
                handleItem = "上向き";
                this.comboBoxHandle.Items.Add(handleItem);
                handleItem = "横向き";
                this.comboBoxHandle.Items.Add(handleItem);
                handleItem = "下向き";
                this.comboBoxHandle.Items.Add(handleItem);

                string displayItem;
                // Index 0 is solid, 1 dashed and 2 none; GetSpotPartsParameters sends these exact
                // strings as Lines, and SetSpotPartsParameters matches them back to indexes.
                displayItem = "あり(実線)";
                this.comboBoxDisplayLine.Items.Add(displayItem);
                displayItem = "あり(破線)";
                this.comboBoxDisplayLine.Items.Add(displayItem);
                displayItem = "なし";
                this.comboBoxDisplayLine.Items.Add(displayItem);

                // In edit mode the handle orientation and the route-info checkbox are locked.
                if(Arg.IsEdit)
                {
                    this.comboBoxHandle.Enabled = false;
                    this.checkBox1.Enabled = false;
                }

                valueKey = "StaticPressureDamperWingsType";
                values = Application.ValueLists[valueKey];
                // Unlike the type box, this box takes the whole ValueList, so
                // SetSpotPartsParameters can select by Value string and not only by index.
                if (values != null) { this.valueBoxWingsType.Items.AddRange(values); }
            }
            catch(System.Exception)
            {
            }
        }

        public override void OnReShowCtrl()
        {
        }

        /// <summary>
        /// Sizes are sent as double.ToString() of ValueDouble. In edit mode a blank field adds
        /// "&lt;key&gt;_Empty"=true. For DisplayType and StaticPressureWingsType the computed value
        /// is also removed, while the size, UsersCode and Lines values stay as computed.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            var spotParams = new SettingsProvider();
            string valueKey;

            // Shape is always sent as Rect from this panel.
            spotParams.set_String("形状", "Rect");

            var damperWidth = comboBoxW.ValueDouble;
            spotParams.set_String("Duct_W", damperWidth.ToString());
            var damperHeight = comboBoxH.ValueDouble;
            spotParams.set_String("Duct_H", damperHeight.ToString());
            spotParams.set_String("UsersCode", textBoxWithHeadlineName.Text);
            var damperLength = comboBoxLength.ValueDouble;
            spotParams.set_String("Length", damperLength.ToString());

            {
                // Maps the shown type name back to its stored value. If the list is missing, or
                // the lookup gives null or empty (as for an unknown name), VD is sent.
                valueKey = "DamperType";
                var values = Application.ValueLists[valueKey];
                string value = "VD";
                if(values != null)
                {
                    var targetValue = values.get_ValueOfName(comboBoxType.Text);
                    if(string.IsNullOrEmpty(targetValue) == false) { value = targetValue; }
                }
                spotParams.set_String("DisplayType", value);
            }

            // With no selection (index -1) no Lines key is written; edit mode then sets
            // Lines_Empty below.
            if(this.comboBoxDisplayLine.SelectedIndex == 0)
            {
                // 実線
                spotParams.set_String("Lines", "あり(実線)");
            }
            else if(this.comboBoxDisplayLine.SelectedIndex == 1)
            {
                // 破線
                spotParams.set_String("Lines", "あり(破線)");
            }
            else if(this.comboBoxDisplayLine.SelectedIndex == 2)
            {
                // 無し
                spotParams.set_String("Lines", "なし");
            }

            valueKey = "StaticPressureWingsType";
            // Sends the wing box's Value string, which SetSpotPartsParameters feeds back through
            // the Value property.
            spotParams.set_String(valueKey, valueBoxWingsType.Value);

            // Edit-mode flags tell SetSpotPartsParameters which fields to show blank instead of
            // the value that was sent.
            if(Arg.IsEdit)
            {
                if(string.IsNullOrEmpty(comboBoxW.Text))
                {
                    spotParams.set_Boolean("Duct_W_Empty", true);
                }
                if(string.IsNullOrEmpty(comboBoxH.Text))
                {
                    spotParams.set_Boolean("Duct_H_Empty", true);
                }
                if(string.IsNullOrEmpty(this.textBoxWithHeadlineName.Text))
                {
                    spotParams.set_Boolean("UsersCode_Empty", true);
                }

                if(string.IsNullOrEmpty(this.comboBoxLength.Text))
                {
                    spotParams.set_Boolean("Length_Empty", true);
                }

                if(string.IsNullOrEmpty(comboBoxType.Text))
                {
                    spotParams.Remove("DisplayType");
                    spotParams.set_Boolean("DisplayType_Empty", true);
                }

                if(this.comboBoxDisplayLine.SelectedIndex == -1)
                {
                    spotParams.set_Boolean("Lines_Empty", true);
                }

                if(valueBoxWingsType.SelectedIndex == -1)
                {
                    spotParams.Remove("StaticPressureWingsType");
                    spotParams.set_Boolean("StaticPressureWingsType_Empty", true);
                }
            }

            return spotParams;
        }

        /// <summary>
        /// Each size and text read passes the control's current value as the default, so a missing
        /// key leaves that control unchanged. The edit-mode _Empty flags are applied last, after
        /// all values are set, so they can blank them.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            int i;
            string valueKey;

            //------------------------------
            // W(幅)
            var damperWidth_W = "Duct_W";
            // GetDouble parses the string written by GetSpotPartsParameters, for example "600"
            // gives 600.0.
            this.comboBoxW.ValueDouble = @params.GetDouble(damperWidth_W, this.comboBoxW.ValueDouble);
            // H(厚み)
            var damperHeight_H = "Duct_H";
            this.comboBoxH.ValueDouble = @params.GetDouble(damperHeight_H, this.comboBoxH.ValueDouble);
            // L(長さ)
            var damperLength = "Length";
            this.comboBoxLength.ValueDouble = @params.GetDouble(damperLength, this.comboBoxLength.ValueDouble);

            // 通り
            this.type_Selected = false;
            // type_Selected is false from the line above until after the assignment, so the name's
            // TextChanged handler does not overwrite keepTypeName.
            var strUsersCode = "UsersCode";
            this.textBoxWithHeadlineName.Text = @params.GetString(strUsersCode, this.textBoxWithHeadlineName.Text);
            this.type_Selected = true;

            string lines = "Lines";
            this.comboBoxDisplayLine.Text = @params.GetString(lines, this.comboBoxDisplayLine.Text);

            var temp = "あり(破線)";

            // Any text other than dashed or none, including a missing key or unknown text, ends up
            // as index 0 (solid).
            if(this.comboBoxDisplayLine.Text == temp)
            {
                // 破線
                this.comboBoxDisplayLine.SelectedIndex = 1;
            }
            else
            {
                temp = "なし";

                if(this.comboBoxDisplayLine.Text == temp)
                {
                    this.comboBoxDisplayLine.SelectedIndex = 2;
                }
                else
                {
                    // 実線
                    this.comboBoxDisplayLine.SelectedIndex = 0;
                }
            }

            //------------------------------
            // タイプ
            valueKey = "DamperType";
            ValueList values = Application.ValueLists[valueKey];
            var displayType = @params.GetString("DisplayType", "");
            // Selects the entry whose stored Value equals DisplayType. If none matches, including
            // an absent key that yields "", the type box keeps its previous selection.
            for(i = 0; i < values.Count; i++)
            {
                if(values[i].Value == displayType)
                {
                    this.comboBoxType.SelectedIndex = i;
                    break;
                }
            }

            valueKey = "StaticPressureWingsType";
            // Default wing value is RectDamper.1. If the value is not in the list, SelectedIndex
            // stays below zero and is forced to the first item.
            var strValue = @params.GetString(valueKey, "RectDamper.1");
            valueBoxWingsType.Value = strValue;

            if(valueBoxWingsType.SelectedIndex < 0)
            {
                valueBoxWingsType.SelectedIndex = 0;
            }


            //--------------------------------------
            // Spot_EditedSpotでは値が設定されない項目の対処
            if(Arg.IsEdit)
            {
                // Runs after all values above, so each flagged field is cleared regardless of the
                // value just loaded into it.
                if(@params.GetBoolean("Duct_W_Empty", false))
                {
                    this.comboBoxW.Text = "";
                }
                if(@params.GetBoolean("Duct_H_Empty", false))
                {
                    this.comboBoxH.Text = "";
                }

                if(@params.GetBoolean("Length_Empty", false))
                {
                    this.comboBoxLength.Text = "";
                }
                if(@params.GetBoolean("UsersCode_Empty", false))
                {
                    // The name is cleared with type_Selected off for the same reason as in the
                    // UsersCode read above.
                    this.type_Selected = false;
                    this.textBoxWithHeadlineName.Text = "";
                    this.type_Selected = true;
                }
                if(@params.GetBoolean("Lines_Empty", false))
                {
                    this.comboBoxDisplayLine.Text = "";
                }

                if(@params.GetBoolean("DisplayType_Empty", false))
                {
                    this.comboBoxType.SelectedIndex = -1;
                }

                if(@params.GetBoolean("StaticPressureWingsType_Empty", false))
                {
                    valueBoxWingsType.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Starts from a 180° rotation about Z and then tilts about X by the handle choice. Index 0
        /// gives RotationZ(180)·RotationX(90), index 2 gives RotationZ(180)·RotationX(-90), and
        /// index 1 or no selection (-1) falls to default and keeps only the Z rotation.
        /// </summary>
        public override Matrix GetDefaultMatrix()
        {
            Matrix mat;
            Matrix tempMat;

            mat = Matrix.RotationZ(180);

            switch(comboBoxHandle.SelectedIndex)
            {
                // 上に向く
                case 0:
                    tempMat = Matrix.RotationX(90);
                    mat *= tempMat;
                    break;

                // 横に向く
                default:
                    break;

                // 下に向く
                case 2:
                    tempMat = Matrix.RotationX(-90);
                    mat *= tempMat;
                    break;
            }

            return mat;
        }

        /// <summary>
        /// The part is identified by width then height only; length and type do not take part in
        /// this lookup.
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            var doubles = new List<double>();
            doubles.Add(comboBoxW.ValueDouble);
            doubles.Add(comboBoxH.ValueDouble);

            return GetPartsItem(doubles.ToArray());
        }

        /// <summary>
        /// Loads the defaults for a new placement. type_Selected is false for the whole method, so
        /// setting the name and combos causes no per-name write-back or lookup. The type index
        /// comes from the per-name entry of the saved name, or 0 if that name has no entry.
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            this.prmDamperKey = prmKey;

            int intValue;

            this.type_Selected = false;

            this.dataList.Load(Arg.SelectedLanguage);
            keepLang = Arg.SelectedLanguage;

            // Keys are the prefix with a suffix appended, for example prefix "X" gives "XName" and
            // "XHandle". The name defaults to VD.
            string defaultName = Application.Parameters.GetString(prmKey + "Name", "VD");

            this.textBoxWithHeadlineName.Text = defaultName;
            var data = dataList.GetData(defaultName);

            if(data != null)
            {
                intValue = data.TypeIndex;
            }
            else
            {
                intValue = 0;
            }
            this.comboBoxType.SelectedIndex = intValue;

            string keyName;

            keyName = prmKey + "Handle";
            // Handle defaults to 1 (sideways) and the line style to 0 (solid).
            intValue = Application.Parameters.GetInt32(keyName, 1);
            this.comboBoxHandle.SelectedIndex = intValue;

            keyName = prmKey + "DisplayLine";
            intValue = Application.Parameters.GetInt32(keyName, 0);
            this.comboBoxDisplayLine.SelectedIndex = intValue;

            double dblValue;

            keyName = prmKey + "Length";
            // Length defaults to 250, while W and H default to whatever their boxes already hold.
            dblValue = Application.Parameters.GetDouble(keyName, 250);
            this.comboBoxLength.ValueDouble = dblValue;

            keyName = prmKey + "W";
            dblValue = Application.Parameters.GetDouble(keyName, this.comboBoxW.ValueDouble);
            this.comboBoxW.ValueDouble = dblValue;

            keyName = prmKey + "H";
            dblValue = Application.Parameters.GetDouble(keyName, this.comboBoxH.ValueDouble);
            this.comboBoxH.ValueDouble = dblValue;

            keyName = prmKey + "RouteInfo";
            var state = Application.Parameters.GetBoolean(keyName, true);
            this.checkBox1.Checked = state;

            keyName = prmKey + "RouteInfoNoPrint";
            state = Application.Parameters.GetBoolean(keyName, false);
            this.checkBoxNoPrint.Checked = state;

            keyName = prmKey + "WingsTypeIndex";
            // Stored as Int32 by UpdateParameters but read back as UInt32 and cast; the default 1
            // selects the second wing item.
            intValue = (int)Application.Parameters.GetUInt32(keyName, 1);
            this.valueBoxWingsType.SelectedIndex = intValue;

            // Called while type_Selected is still false, so its Update and Acquire calls return at
            // once. Only keepTypeName is set to the loaded name and ImageChanged is raised.
            comboBoxWithHeadlineType_SelectedIndexChanged(this, null);

            this.type_Selected = true;
        }

        /// <summary>
        /// Skipped entirely in edit mode. Otherwise it stores every control under prmDamperKey and
        /// then records the length, type and wing index under the current name in dataList.
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            if(Arg.IsEdit)
            {
                return;
            }

            string keyName;

            keyName = prmDamperKey + "Name";
            Application.Parameters.set_String(keyName, this.textBoxWithHeadlineName.Text);

            keyName = prmDamperKey + "Handle";
            Application.Parameters.set_Int32(keyName, this.comboBoxHandle.SelectedIndex);
            keyName = prmDamperKey + "Length";
            Application.Parameters.set_Double(keyName, this.comboBoxLength.ValueDouble);

            keyName = prmDamperKey + "DisplayLine";
            Application.Parameters.set_Int32(keyName, this.comboBoxDisplayLine.SelectedIndex);

            keyName = prmDamperKey + "W";
            Application.Parameters.set_Double(keyName, this.comboBoxW.ValueDouble);
            keyName = prmDamperKey + "H";
            Application.Parameters.set_Double(keyName, this.comboBoxH.ValueDouble);

            keyName = prmDamperKey + "RouteInfo";
            Application.Parameters.set_Boolean(keyName, this.checkBox1.Checked);
            keyName = prmDamperKey + "RouteInfoNoPrint";
            Application.Parameters.set_Boolean(keyName, this.checkBoxNoPrint.Checked);

            keyName = prmDamperKey + "WingsTypeIndex";
            Application.Parameters.set_Int32(keyName, valueBoxWingsType.SelectedIndex);

            var typeName = this.textBoxWithHeadlineName.Text;
            if(string.IsNullOrEmpty(typeName) == false)
            {
                DuctCtrlDamperData data;
                data = this.dataList.GetData(typeName);
                // A new name gets both LengthInCircle and LengthInRect from the length box; an
                // existing entry only has LengthInRect refreshed, and its LengthInCircle keeps its
                // stored value.
                if(data == null)
                {
                    data = new DuctCtrlDamperData();
                    data.Name = typeName;
                    data.LengthInCircle = this.comboBoxLength.ValueDouble;
                }
                data.LengthInRect = this.comboBoxLength.ValueDouble;
                data.TypeIndex = this.comboBoxType.SelectedIndex;

                data.WingsTypeIndex = valueBoxWingsType.SelectedIndex;

                this.dataList.SetData(data);

                // Moves the used name to the top of the custom names, which puts it first in the
                // pin drop-down list.
                this.dataList.MoveToTopInCustomName(typeName);
            }
            // Saved even when the name is empty, using the language the list was loaded with.
            this.dataList.Save(this.keepLang);
        }

        /// <summary>
        /// Returns the labels of invalid fields, and is empty when all pass. In edit mode a blank
        /// size is accepted because it means "leave unchanged", and only a filled value of 0 or
        /// less is rejected. For a new placement a size must be non-blank and above 0. A name is
        /// required in both modes.
        /// </summary>
        public override StringCollection IsValid()
        {
            var resultList = new StringCollection();

            if(Arg.IsEdit)
            {
                if(string.IsNullOrEmpty(comboBoxW.Text) == false)
                {
                    if(comboBoxW.ValueDouble <= 0)
                    {
                        resultList.Add("W(幅)");
                    }
                }
                if(string.IsNullOrEmpty(comboBoxH.Text) == false)
                {
                    if(comboBoxH.ValueDouble <= 0)
                    {
                        resultList.Add("H(厚み)");
                    }
                }

                if(string.IsNullOrEmpty(comboBoxLength.Text) == false)
                {
                    if(comboBoxLength.ValueDouble <= 0)
                    {
                        resultList.Add("L(長さ)");
                    }
                }

                if(string.IsNullOrEmpty(this.textBoxWithHeadlineName.Text))
                {
                    resultList.Add("名称");
                }
            }
            else
            {
                if(string.IsNullOrEmpty(comboBoxW.Text) || comboBoxW.ValueDouble <= 0)
                {
                    resultList.Add("W(幅)");
                }
                if(string.IsNullOrEmpty(comboBoxH.Text) || comboBoxH.ValueDouble <= 0)
                {
                    resultList.Add("H(厚み)");
                }

                if(string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0)
                {
                    resultList.Add("L(長さ)");
                }

                if(string.IsNullOrEmpty(this.textBoxWithHeadlineName.Text))
                {
                    resultList.Add("名称");
                }
            }

            return resultList;
        }

        public override string GetImagePath()
        {
            string path;
            string valueKey;

            path = base.GetImagePath();

            valueKey = "DamperType";
            string type;
            type = Application.ValueLists[valueKey].get_ValueOfName(comboBoxType.Text);
            if (string.IsNullOrEmpty(type))
            {
                type = "VD";
            }
            path += ("." + type);

            if(comboBoxHandle.SelectedIndex == 0)
            {
                path += ".Up";
            }
            else if(comboBoxHandle.SelectedIndex == 2)
            {
                path += ".Down";
            }

            if(comboBoxDisplayLine.SelectedIndex == -1)
            {
                path = path + ".0";
            }
            else
            {
                path = path + "." + comboBoxDisplayLine.SelectedIndex;
            }
            return path;
        }

        #region IMoveFocusByEnterKey メンバ

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxWithHeadlineName, 0);
            list.Add(this.comboBoxType, 0);
            list.Add(this.comboBoxHandle, 0);
            list.Add(this.comboBoxDisplayLine, 0);
            list.Add(this.comboBoxW, 0);
            list.Add(this.comboBoxH, 0);
            list.Add(this.comboBoxLength, 0);
        }

        #endregion

        /// <summary>
        /// Places the route-info text relative to a Damper entity and returns false for any other
        /// entity or when no text primitive is found. The reference text is the single-text
        /// primitive when one depiction fits the viewport, otherwise the alignment mark with a
        /// larger offset.
        /// </summary>
        public override bool GetRouteInfomationTextCreateData(Viewport viewport, DbEntity entity, RouteInfomationTextCreateArg arg)
        {
            Text prim;

            var thisEntity = entity as Damper;
            if(thisEntity == null) { return false; }

            Point insertPoint;
            double textLen = 10;
            if(thisEntity.canSingleDepiction(viewport))
            {
                prim = thisEntity.GetPrimitivesSingleText(viewport) as Text;
            }
            else
            {
                prim = thisEntity.GetPrimitiveAlignmentMark(viewport) as Text;
                textLen = 85;
            }

            if(prim == null) { return false; }

            // Offset = (text point − entity base) + 5 along the text direction + textLen along its
            // Y direction. Example: text at the base point with Vector (1,0) and YVector (0,1) in
            // single depiction gives (5,10); with the alignment mark it gives (5,85).
            insertPoint = prim.Vector * 5;

            var yVec = prim.YVector * textLen;

            var pos = prim.Point - thisEntity.BasePoint + yVec + insertPoint;

            arg.Offset = pos;
            arg.Normal = prim.Normal;
            arg.Vector = prim.Vector;
            arg.BaseAlignment = prim.Setting.Position;
            // Format links the text to this entity's parts code.
            arg.StringFormat = "{#Link#}:{#EntityID/#}:" + "PartsSubSet.PartsSubSetCode::" + "略号" + "{#/Link#}";

            // Tentative is set only when the no-print box is enabled, which
            // CheckBox1_CheckedChanged allows only while route info is on; otherwise arg keeps its
            // existing value.
            if(this.checkBoxNoPrint.Enabled)
            {
                arg.Tentative = checkBoxNoPrint.Checked;
            }
            return true;
        }

        public override void GetSpotPartsCreateArg(SpotPartsCreateArg arg)
        {
            arg.AddRouteInfomationText = this.checkBox1.Checked;
        }

        /// <summary>
        /// Copies the stored length, type index and wing index of the named entry into the
        /// controls. It does nothing while suppressed or when the name has no entry. Setting the
        /// type index can raise comboBoxType_SelectedIndexChanged.
        /// </summary>
        private void AcquireLengthTypeParameters(string name)
        {
            if(this.type_Selected == false) { return; }

            var data = this.dataList.GetData(name);
            if(data == null)
            {
                return;
            }
            this.comboBoxLength.ValueDouble = data.LengthInRect;
            this.comboBoxType.SelectedIndex = data.TypeIndex;
            valueBoxWingsType.SelectedIndex = data.WingsTypeIndex;
        }

        /// <summary>
        /// Writes the controls back into an existing entry only; an unknown name is not added here,
        /// since only UpdateParameters creates entries.
        /// </summary>
        private void UpdateLengthTypeParameters(string name)
        {
            if(this.type_Selected == false) { return; }

            var data = this.dataList.GetData(name);
            if(data == null)
            {
                return;
            }
            data.LengthInRect = this.comboBoxLength.ValueDouble;
            data.TypeIndex = this.comboBoxType.SelectedIndex;

            data.WingsTypeIndex = valueBoxWingsType.SelectedIndex;

            this.dataList.SetData(data);
        }

        /// <summary>
        /// Applies the pin check states by position to the first min(checks, entries) entries. This
        /// relies on dropDownButton_Click having listed the items in dataList order. With 3 entries
        /// and 5 checks, only 3 are updated.
        /// </summary>
        public void DropDownClosed(string text, List<bool> checkes)
        {
            int count;

            count = 0;
            if (0 < this.dataList.Count)
            {
                while (count < checkes.Count)
                {
                    var data = this.dataList.get_Data(count);

                    data.Fixed = (checkes[count]);
                    this.dataList.SetData(data);

                    count = count + 1;
                    if (this.dataList.Count <= count)
                    {
                        break;
                    }
                }
            }

            // An empty text means no name was picked, so only the pin states change.
            if (string.IsNullOrEmpty(text) == false)
            {
                // Saves the current controls into the previously shown name before switching.
                UpdateLengthTypeParameters(this.keepTypeName);

                // With type_Selected true, this assignment's TextChanged also sets keepTypeName to
                // the picked name.
                this.textBoxWithHeadlineName.Text = text;
                AcquireLengthTypeParameters(text);

                raise_ImageChanged(null, null);
            }
        }

        /// <summary>
        /// Not attached to any control event; AcquireParameters calls it directly. It writes back
        /// the old name's entry, makes the box's name current, and loads that name's entry.
        /// </summary>
        private void comboBoxWithHeadlineType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLengthTypeParameters(this.keepTypeName);
            this.keepTypeName = this.textBoxWithHeadlineName.Text;
            AcquireLengthTypeParameters(this.textBoxWithHeadlineName.Text);

            raise_ImageChanged(null, null);
        }

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            raise_ImageChanged(null, null);
        }

        private void comboBoxHandle_SelectedIndexChanged(object sender, EventArgs e)
        {
            raise_ImageChanged(null, null);
        }

        private void comboBoxDisplayLine_SelectedIndexChanged(object sender, EventArgs e)
        {
            raise_ImageChanged(null, null);
        }

        /// <summary>
        /// The no-print option is usable only while route info is both enabled and checked.
        /// </summary>
        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxNoPrint.Enabled = this.checkBox1.Enabled && this.checkBox1.Checked;
        }


        /// <summary>
        /// Opens the name history pop-up under the input part of the name box. The pop-up's left
        /// edge sits past the headline plus 4, and its width runs to the right edge of the button.
        /// Example: button X 200, box X 10, headline 60 gives a pop-up width of 130 plus the button
        /// width.
        /// </summary>
        private void dropDownButton_Click(object sender, EventArgs e)
        {
            var frm = new DropDownFormPinList();
            frm.StartPosition = FormStartPosition.Manual;

            var sp = this.textBoxWithHeadlineName.Location;
            var tp = this.PointToScreen(sp);
            var headLineWidth = this.textBoxWithHeadlineName.HeadlineWidth;
            tp.X = tp.X + headLineWidth + 4;
            tp.Y = this.textBoxWithHeadlineName.Size.Height + tp.Y;
            frm.Location = tp;

            int name1Width;
            var bsp = this.dropDownButton.Location;
            var esp = this.textBoxWithHeadlineName.Location;
            var hlwd = this.textBoxWithHeadlineName.HeadlineWidth;
            name1Width = (bsp.X - hlwd - esp.X);
            frm.Width = this.dropDownButton.Width + name1Width;

            // Items are added in dataList order, which DropDownClosed depends on to match check
            // indexes.
            frm.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(this.DropDownClosed);
            int count;
            count = 0;

            if (0 < dataList.Count)
            {
                while (count < this.dataList.Count)
                {
                    var data = this.dataList.get_Data(count);
                    frm.AddItem(data.Name, data.Fixed);
                    count = count + 1;
                }
            }

            frm.Show(Application.MainForm);
        }

        /// <summary>
        /// Typing a name only retargets keepTypeName and loads nothing. A later write-back then
        /// goes to the typed name, but only if that name already has an entry.
        /// </summary>
        private void textBoxWithHeadlineName_TextChanged(object sender, EventArgs e)
        {
            if(this.type_Selected == true)
            {
                this.keepTypeName = this.textBoxWithHeadlineName.Text;
            }
        }
    }
}
