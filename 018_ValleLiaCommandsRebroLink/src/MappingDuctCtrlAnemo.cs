/*
 * A settings panel that lets the user pick a part model of one of two shapes from a cached parts
 * folder and set a pith type, a subset code, an optional box with its size and level height, and
 * insulation. Picking a shape refills the model list, and picking a model fills default box
 * dimensions derived from its item ID. Panel state is copied two ways: to and from a
 * SettingsProvider under fixed Parametric keys, and to and from Application.Parameters under a
 * prefix the caller supplies. The restore code selects combo entries by index, so the lists filled
 * in OnInitializeCtrl need to be in place first, and their order fixes what each index means.
 * Check boxes decide which inputs are enabled, and the restore methods call those handlers
 * directly so the enabled state matches the restored values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RadioButton = System.Windows.Forms.RadioButton;
namespace ValleLia.Commands.RebroLink {
    public class MappingDuctCtrlAnemo : MappingPartsControl, IMoveFocusByEnterKey {
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline insulationTypeComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxLevelHeightComboBox;
        private System.Windows.Forms.CheckBox boxCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxWidthComboBox;
        private System.Windows.Forms.CheckBox insulationCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxDepthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxHeightComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithUnit insulationThicknessComboBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
        private System.Windows.Forms.RadioButton e2RadioButton;
        private System.Windows.Forms.RadioButton c2RadioButton;
        private System.Windows.Forms.ListBox partsListBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox boxSizeCheckBox;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox boxLevelCheckBox;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.PictureBox imagePictureBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline pithTypeComboBox;
        private System.Windows.Forms.CheckBox pithTypeCheckBox;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Subset code remembered for each shape, so switching shapes and back restores what was
        /// typed. Null means no code is known yet for that shape, which lets
        /// RadioButton_CheckedChanged fill it from the first model's property.
        /// </summary>
        private string subSetCodeE2 = null;
        private string subSetCodeC2 = null;
        /// <summary>
        /// Records which shape's code is currently in partsSubSetCodeTextBox: 0 for e2, 1 for c2,
        /// -1 before any shape has been shown. At -1 the first shape switch has no outgoing text to
        /// store.
        /// </summary>
        private int radioButtonSelectIndex;
        public MappingDuctCtrlAnemo() {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            subSetCodeE2 = null;
            subSetCodeC2 = null;
            radioButtonSelectIndex = -1;
        }
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlAnemo));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.boxLevelCheckBox = new System.Windows.Forms.CheckBox();
            this.boxLevelHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.boxSizeCheckBox = new System.Windows.Forms.CheckBox();
            this.boxHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boxDepthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boxWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.insulationTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boxCheckBox = new System.Windows.Forms.CheckBox();
            this.insulationCheckBox = new System.Windows.Forms.CheckBox();
            this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.e2RadioButton = new System.Windows.Forms.RadioButton();
            this.c2RadioButton = new System.Windows.Forms.RadioButton();
            this.partsListBox = new System.Windows.Forms.ListBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.pithTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.imagePictureBox = new System.Windows.Forms.PictureBox();
            this.pithTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.groupBox4);
            this.groupBox3.Controls.Add(this.groupBox1);
            this.groupBox3.Controls.Add(this.insulationTypeComboBox);
            this.groupBox3.Controls.Add(this.boxCheckBox);
            this.groupBox3.Controls.Add(this.insulationCheckBox);
            this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.boxLevelCheckBox);
            this.groupBox4.Controls.Add(this.boxLevelHeightComboBox);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // boxLevelCheckBox
            // 
            resources.ApplyResources(this.boxLevelCheckBox, "boxLevelCheckBox");
            this.boxLevelCheckBox.Name = "boxLevelCheckBox";
            this.boxLevelCheckBox.UseVisualStyleBackColor = true;
            this.boxLevelCheckBox.CheckedChanged += new System.EventHandler(this.BoxLevelCheckBox_CheckedChanged);
            // 
            // boxLevelHeightComboBox
            // 
            resources.ApplyResources(this.boxLevelHeightComboBox, "boxLevelHeightComboBox");
            this.boxLevelHeightComboBox.Name = "boxLevelHeightComboBox";
            this.boxLevelHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.boxLevelHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.boxSizeCheckBox);
            this.groupBox1.Controls.Add(this.boxHeightComboBox);
            this.groupBox1.Controls.Add(this.boxDepthComboBox);
            this.groupBox1.Controls.Add(this.boxWidthComboBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // boxSizeCheckBox
            // 
            resources.ApplyResources(this.boxSizeCheckBox, "boxSizeCheckBox");
            this.boxSizeCheckBox.Name = "boxSizeCheckBox";
            this.boxSizeCheckBox.UseVisualStyleBackColor = true;
            this.boxSizeCheckBox.CheckedChanged += new System.EventHandler(this.BoxSizeCheckBox_CheckedChanged);
            // 
            // boxHeightComboBox
            // 
            resources.ApplyResources(this.boxHeightComboBox, "boxHeightComboBox");
            this.boxHeightComboBox.Name = "boxHeightComboBox";
            this.boxHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.boxHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // boxDepthComboBox
            // 
            resources.ApplyResources(this.boxDepthComboBox, "boxDepthComboBox");
            this.boxDepthComboBox.Name = "boxDepthComboBox";
            this.boxDepthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.boxDepthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // boxWidthComboBox
            // 
            resources.ApplyResources(this.boxWidthComboBox, "boxWidthComboBox");
            this.boxWidthComboBox.Name = "boxWidthComboBox";
            this.boxWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.boxWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // insulationTypeComboBox
            // 
            resources.ApplyResources(this.insulationTypeComboBox, "insulationTypeComboBox");
            this.insulationTypeComboBox.Name = "insulationTypeComboBox";
            this.insulationTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // boxCheckBox
            // 
            resources.ApplyResources(this.boxCheckBox, "boxCheckBox");
            this.boxCheckBox.Name = "boxCheckBox";
            this.boxCheckBox.UseVisualStyleBackColor = true;
            this.boxCheckBox.CheckedChanged += new System.EventHandler(this.BoxCheckBox_CheckedChanged);
            // 
            // insulationCheckBox
            // 
            resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
            this.insulationCheckBox.Name = "insulationCheckBox";
            this.insulationCheckBox.UseVisualStyleBackColor = true;
            this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
            // 
            // insulationThicknessComboBox
            // 
            resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
            this.insulationThicknessComboBox.BoxOnly = true;
            this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
            this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.partsSubSetCodeTextBox);
            this.groupBox2.Controls.Add(this.e2RadioButton);
            this.groupBox2.Controls.Add(this.c2RadioButton);
            this.groupBox2.Controls.Add(this.partsListBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // partsSubSetCodeTextBox
            // 
            resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
            this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
            // 
            // e2RadioButton
            // 
            resources.ApplyResources(this.e2RadioButton, "e2RadioButton");
            this.e2RadioButton.Checked = true;
            this.e2RadioButton.Name = "e2RadioButton";
            this.e2RadioButton.TabStop = true;
            this.e2RadioButton.UseVisualStyleBackColor = true;
            this.e2RadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // c2RadioButton
            // 
            resources.ApplyResources(this.c2RadioButton, "c2RadioButton");
            this.c2RadioButton.Name = "c2RadioButton";
            this.c2RadioButton.UseVisualStyleBackColor = true;
            this.c2RadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // partsListBox
            // 
            resources.ApplyResources(this.partsListBox, "partsListBox");
            this.partsListBox.FormattingEnabled = true;
            this.partsListBox.Name = "partsListBox";
            this.partsListBox.SelectedIndexChanged += new System.EventHandler(this.PartsListBox_SelectedIndexChanged);
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.pithTypeCheckBox);
            this.groupBox6.Controls.Add(this.imagePictureBox);
            this.groupBox6.Controls.Add(this.pithTypeComboBox);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // pithTypeCheckBox
            // 
            resources.ApplyResources(this.pithTypeCheckBox, "pithTypeCheckBox");
            this.pithTypeCheckBox.Name = "pithTypeCheckBox";
            this.pithTypeCheckBox.UseVisualStyleBackColor = true;
            this.pithTypeCheckBox.CheckedChanged += new System.EventHandler(this.PithTypeCheckBox_CheckedChanged);
            // 
            // imagePictureBox
            // 
            resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
            this.imagePictureBox.Name = "imagePictureBox";
            this.imagePictureBox.TabStop = false;
            // 
            // pithTypeComboBox
            // 
            resources.ApplyResources(this.pithTypeComboBox, "pithTypeComboBox");
            this.pithTypeComboBox.Name = "pithTypeComboBox";
            this.pithTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.pithTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.PithTypeComboBox_SelectedIndexChanged);
            // 
            // MappingDuctCtrlAnemo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Name = "MappingDuctCtrlAnemo";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// The order of items added here matters, because the other methods read and write these
        /// combo boxes by SelectedIndex and build the image key from it.
        /// </summary>
        public override void OnInitializeCtrl() {
            try {
                this.SetComboBoxItem(boxWidthComboBox, "Anemo.Width");
                this.SetComboBoxItem(boxHeightComboBox, "Anemo.Height");
                this.SetComboBoxItem(boxDepthComboBox, "Anemo.Depth");
                this.SetComboBoxItem(insulationThicknessComboBox, "Insulation");
                this.SetComboBoxItem(boxLevelHeightComboBox, "Anemo.Length");
                pithTypeComboBox.Items.Add("吹出口");
                pithTypeComboBox.Items.Add("吹出口(外気)");
                pithTypeComboBox.Items.Add("吸込口");
                insulationTypeComboBox.Items.Add("内貼り");
                insulationTypeComboBox.Items.Add("外貼り");
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Translates the panel into Parametric keys. The check boxes mean manual entry, so each
        /// automatic flag is stored as the negation of its check box.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters() {
            SettingsProvider result = new SettingsProvider();
            result.set_Boolean("Parametric.給排の自動取得", pithTypeCheckBox.Checked == false);
            // With no pith type selected (index -1), no pith string is written at all.
            if (pithTypeComboBox.SelectedIndex == 0) {
                result.set_String("Parametric.給排", "吹出口");
            } else if (pithTypeComboBox.SelectedIndex == 1) {
                result.set_String("Parametric.給排", "吹出口(外気)");
            } else if (pithTypeComboBox.SelectedIndex == 2) {
                result.set_String("Parametric.給排", "吸込口");
            }
            result.set_String("Parametric.略号", this.partsSubSetCodeTextBox.Text);
            result.set_Boolean("Parametric.ボックスの有無", this.boxCheckBox.Checked);
            result.set_Boolean("Parametric.ボックスサイズの自動取得", this.boxSizeCheckBox.Checked == false);
            result.set_Double("Parametric.BL(長さ)", this.boxWidthComboBox.ValueDouble);
            result.set_Double("Parametric.BW(幅)", this.boxHeightComboBox.ValueDouble);
            result.set_Double("Parametric.BH(厚み)", this.boxDepthComboBox.ValueDouble);
            result.set_Boolean("Parametric.ボックス位置の自動取得", this.boxLevelCheckBox.Checked == false);
            result.set_Double("Parametric.LH(高さ)", this.boxLevelHeightComboBox.ValueDouble);
            // Any index other than 0, including -1 for no selection, is written as true.
            result.set_Boolean("Parametric.外貼り保温", this.insulationTypeComboBox.SelectedIndex != 0 );
            // Unchecked insulation is written as a thickness of 0. SetSpotPartsParameters reads a
            // thickness of 0 back as unchecked, so this round-trips.
            double insulation = 0.0;
            if (this.insulationCheckBox.Checked) {
                insulation = this.insulationThicknessComboBox.ValueDouble;
            }
            result.set_Double("Parametric.保温厚", insulation);
            return result;
        }
        public override void SetSpotPartsParameters(SettingsProvider @params) {
            // The default passed is the negated current state, so when the key is missing the
            // double negation leaves the check box as it was. The same pattern is used for the box
            // size and box level flags.
            this.pithTypeCheckBox.Checked = @params.GetBoolean("Parametric.給排の自動取得", pithTypeCheckBox.Checked == false) == false;
            // A stored string that matches none of the three labels leaves the current selection
            // unchanged.
            string pithType = @params.GetString("Parametric.給排", "吹出口");
            if (pithType == "吹出口") {
                pithTypeComboBox.SelectedIndex = 0;
            } else if (pithType == "吹出口(外気)") {
                pithTypeComboBox.SelectedIndex = 1;
            } else if (pithType == "吸込口") {
                pithTypeComboBox.SelectedIndex = 2;
            }
            this.partsSubSetCodeTextBox.Text = @params.GetString("Parametric.略号", this.partsSubSetCodeTextBox.Text);
            this.boxCheckBox.Checked = @params.GetBoolean("Parametric.ボックスの有無", this.boxCheckBox.Checked);
            this.boxSizeCheckBox.Checked = @params.GetBoolean("Parametric.ボックスサイズの自動取得", this.boxSizeCheckBox.Checked == false) == false;
            this.boxWidthComboBox.ValueDouble = @params.GetDouble("Parametric.BL(長さ)", this.boxWidthComboBox.ValueDouble);
            this.boxHeightComboBox.ValueDouble = @params.GetDouble("Parametric.BW(幅)", this.boxHeightComboBox.ValueDouble);
            this.boxDepthComboBox.ValueDouble = @params.GetDouble("Parametric.BH(厚み)", this.boxDepthComboBox.ValueDouble);
            this.boxLevelCheckBox.Checked = @params.GetBoolean("Parametric.ボックス位置の自動取得", this.boxLevelCheckBox.Checked == false) == false;
            this.boxLevelHeightComboBox.ValueDouble = @params.GetDouble("Parametric.LH(高さ)", this.boxLevelHeightComboBox.ValueDouble);
            bool insulationAutoSearch = @params.GetBoolean("Parametric.外貼り保温", false);
            // Index 0 corresponds to false here, mirroring the SelectedIndex != 0 test in
            // GetSpotPartsParameters.
            this.insulationTypeComboBox.SelectedIndex = (insulationAutoSearch == false) ? 0 : 1;
            this.insulationThicknessComboBox.ValueDouble = @params.GetDouble("Parametric.保温厚", this.insulationThicknessComboBox.ValueDouble);
            // The insulation check box is derived from the thickness rather than stored
            // separately; any positive value turns it on.
            this.insulationCheckBox.Checked = (0.0 < this.insulationThicknessComboBox.ValueDouble);
        }
        public override PartsItem GetPartsItem() {
            // Returns the first selected entry, or null if it is not a PartsItem. Callers in this
            // class check SelectedItems.Count before calling.
            return this.partsListBox.SelectedItems[0] as PartsItem;
        }
        /// <summary>
        /// Selects the shape and model matching the given part ID. It returns true only when a list
        /// entry with an equal PartsID is found, and false when the ID is null or nothing matches.
        /// </summary>
        public override bool SetPartsItem(PartsItem partsItem) {
            PartsID partsID = partsItem.PartsID;
            if (partsID != null) {
                // A change in radio state raises RadioButton_CheckedChanged, which refills
                // partsListBox from that shape's folder. The search below therefore runs over the
                // refilled list.
                e2RadioButton.Checked = partsID.IsAnemoRect();
                c2RadioButton.Checked = (!e2RadioButton.Checked);
                int n = 0;
                if (0 < partsListBox.Items.Count) {
                    do {
                        if (partsID.IsEqual((partsListBox.Items[n] as PartsItem).PartsID)) {
                            partsListBox.SelectedIndex = n;
                            return true;
                        }
                    } while (++n < partsListBox.Items.Count);
                }
            }
            return false;
        }
        /// <summary>
        /// Restores the panel from Application.Parameters, reading each key as prmKey plus a fixed
        /// suffix. The order matters: subset codes are loaded before the shape handler runs, and
        /// box sizes are loaded after the model is selected.
        /// </summary>
        public override void AcquireParameters(string prmKey) {
            this.pithTypeCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "PithManual", false);
            int pithType = Application.Parameters.GetInt32(prmKey + "PithType", 0);
            // An out-of-range stored index, for example one from a longer list, is skipped and the
            // current selection is kept.
            if (0 <= pithType && pithType < this.pithTypeComboBox.Items.Count) {
                this.pithTypeComboBox.SelectedIndex = pithType;
            }
            // These are loaded before the radio handler runs, so the handler shows the stored code
            // instead of the model's property. Only a null slot falls back to the property.
            this.subSetCodeE2 = Application.Parameters.GetString(prmKey + "SubSetCode.E2", null);
            this.subSetCodeC2 = Application.Parameters.GetString(prmKey + "SubSetCode.C2", null);
            this.e2RadioButton.Checked = Application.Parameters.GetBoolean(prmKey + "radio0", true);
            this.c2RadioButton.Checked = (!this.e2RadioButton.Checked);
            // Setting Checked to the value it already has raises no event, so the handler is
            // called for both buttons. It only acts for the checked one, so the list is refilled
            // once.
            RadioButton_CheckedChanged(this.e2RadioButton, null);
            RadioButton_CheckedChanged(this.c2RadioButton, null);
            int index = Application.Parameters.GetInt32(prmKey + "list", -1);
            // Selecting the model raises PartsListBox_SelectedIndexChanged, which overwrites the
            // box sizes with model defaults. The stored sizes are applied afterwards so that they
            // win. In the fallback branch the defaults from model 0 remain.
            if (index != -1 && index < this.partsListBox.Items.Count) {
              this.partsListBox.SelectedIndex = index;
              this.boxWidthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxWidth", this.boxWidthComboBox.ValueDouble);
              this.boxHeightComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxHeight", this.boxHeightComboBox.ValueDouble);
              this.boxDepthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxDepth", this.boxDepthComboBox.ValueDouble);
              this.boxLevelHeightComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxLevelHeight", this.boxLevelHeightComboBox.ValueDouble);
            } else if (0 < this.partsListBox.Items.Count) {
              // Index 0 is selected only when the list holds at least one model.
              this.partsListBox.SelectedIndex = 0;
            }
            this.insulationCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "Insulation", true);
            this.insulationThicknessComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "InsulationThickness", this.insulationThicknessComboBox.ValueDouble);
            this.insulationTypeComboBox.SelectedIndex = Application.Parameters.GetInt32(prmKey + "InsulationType", 0);
            this.boxCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "Box", false);
            this.boxSizeCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "BoxSizeManual", false);
            this.boxLevelCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "BoxLevelManual", false);
            // Syncs the enabled state of the inputs with the check box values just restored, since
            // unchanged values raise no CheckedChanged.
            PithTypeCheckBox_CheckedChanged(this, null);
            BoxCheckBox_CheckedChanged(this, null);
        }
        /// <summary>
        /// Writes the panel to Application.Parameters under the same prmKey suffixes that
        /// AcquireParameters reads.
        /// </summary>
        public override void UpdateParameters(string prmKey) {
            Application.Parameters.set_Boolean(prmKey + "PithManual", this.pithTypeCheckBox.Checked);
            Application.Parameters.set_Int32(prmKey + "PithType", this.pithTypeComboBox.SelectedIndex);
            Application.Parameters.set_Boolean(prmKey + "radio0", this.e2RadioButton.Checked);
            Application.Parameters.set_Int32(prmKey + "list", this.partsListBox.SelectedIndex);
            Application.Parameters.set_Double(prmKey + "BoxHeight", this.boxHeightComboBox.ValueDouble);
            Application.Parameters.set_Double(prmKey + "BoxWidth", this.boxWidthComboBox.ValueDouble);
            Application.Parameters.set_Double(prmKey + "BoxDepth", this.boxDepthComboBox.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "Insulation", this.insulationCheckBox.Checked);
            Application.Parameters.set_Double(prmKey + "InsulationThickness", this.insulationThicknessComboBox.ValueDouble);
            Application.Parameters.set_Int32(prmKey + "InsulationType", this.insulationTypeComboBox.SelectedIndex);
            Application.Parameters.set_Boolean(prmKey + "Box", this.boxCheckBox.Checked);
            Application.Parameters.set_Boolean(prmKey + "BoxSizeManual", this.boxSizeCheckBox.Checked);
            Application.Parameters.set_Boolean(prmKey + "BoxLevelManual", this.boxLevelCheckBox.Checked);
            Application.Parameters.set_Double(prmKey + "BoxLevelHeight", this.boxLevelHeightComboBox.ValueDouble);
            // The text box holds the code of the shape currently checked, so it goes into that
            // shape's slot. The other slot keeps the value captured when the user last switched
            // away from it.
            if (this.e2RadioButton.Checked) {
                this.subSetCodeE2 = this.partsSubSetCodeTextBox.Text;
            } else {
                this.subSetCodeC2 = this.partsSubSetCodeTextBox.Text;
            }
            // A slot that is still null is not written, so any value stored earlier under that key
            // stays in place.
            if (this.subSetCodeE2 != null) {
                string value = this.subSetCodeE2;
                Application.Parameters.set_String(prmKey + "SubSetCode.E2", value);
            }
            if (this.subSetCodeC2 != null) {
                string value = this.subSetCodeC2;
                Application.Parameters.set_String(prmKey + "SubSetCode.C2", value);
            }
        }
        /// <summary>
        /// Returns the labels of invalid inputs, and an empty collection when everything passes or
        /// the box is off. Box dimensions must be at least 1, while level height and insulation
        /// thickness only need to be above 0. Insulation is checked only when both the box and
        /// insulation are on.
        /// </summary>
        public override StringCollection IsValid() {
            StringCollection sc = new StringCollection();
            if (this.boxCheckBox.Checked) {
                if (string.IsNullOrEmpty(this.boxHeightComboBox.Text) || this.boxHeightComboBox.ValueDouble < 1) {
                    sc.Add("BW(幅)");
                }
                if (string.IsNullOrEmpty(this.boxWidthComboBox.Text) || this.boxWidthComboBox.ValueDouble < 1) {
                    sc.Add("BL(長さ)");
                }
                if (string.IsNullOrEmpty(this.boxDepthComboBox.Text) || this.boxDepthComboBox.ValueDouble < 1) {
                    sc.Add("BH(厚み)");
                }
                if (string.IsNullOrEmpty(this.boxLevelHeightComboBox.Text) || this.boxLevelHeightComboBox.ValueDouble <= 0) {
                    sc.Add("LH(高さ)");
                }
                if (this.insulationCheckBox.Checked) {
                    if (string.IsNullOrEmpty(this.insulationThicknessComboBox.Text) || this.insulationThicknessComboBox.ValueDouble <= 0) {
                        sc.Add("保温");
                    }
                }
            }
            return sc;
        }
        /// <summary>
        /// Adds the editable inputs in this sequence, each with the same second argument, 0. Check
        /// boxes and the model list are not included.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add(pithTypeComboBox, 0);
            list.Add(partsSubSetCodeTextBox, 0);
            list.Add(boxHeightComboBox, 0);
            list.Add(boxWidthComboBox, 0);
            list.Add(boxDepthComboBox, 0);
            list.Add(boxLevelHeightComboBox, 0);
            list.Add(insulationTypeComboBox, 0);
            list.Add(insulationThicknessComboBox, 0);
        }
        /// <summary>
        /// The pith type check box means manual choice: the combo box and its picture are enabled
        /// only while it is checked.
        /// </summary>
        private void PithTypeCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.pithTypeComboBox.Enabled = this.pithTypeCheckBox.Checked;
            this.imagePictureBox.Enabled = this.pithTypeCheckBox.Checked;
        }
        private void PithTypeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Builds the image key from the index; for example, index 2 gives "DiffuserMark2".
            // With no selection the key ends in -1.
            imagePictureBox.Image = Application.OtherImages["DiffuserMark" + this.pithTypeComboBox.SelectedIndex];
        }
        /// <summary>
        /// Unchecking one radio button also raises this event, so only the newly checked button
        /// does the work. It refills the model list for that shape, selects the first model, and
        /// swaps the subset code shown.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e) {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked) {
                this.partsListBox.Items.Clear();
                PartsID partsID;
                if (e2RadioButton.Checked) {
                    partsID = PartsID.GetAnemoRectPartsID();
                } else {
                    partsID = PartsID.GetAnemoCirclePartsID();
                }
                SpotPartsTreeLanguage spotPartsTreeLanguage = this.SelectedLanguage;
                // Models are looked up under a language-specific part ID when the selected tree
                // language is not the default.
                if (spotPartsTreeLanguage != Application.SpotPartsTreeDefaultLanguage) {
                    partsID = partsID.GetPartsIDByLanguage(spotPartsTreeLanguage);
                }
                PartsFolder partsFolder = this.PartsCache.GetPartsFolder(this.Database, partsID);
                if (partsFolder != null) {
                    foreach (string itemID in partsFolder.ItemIDs) {
                        PartsItem partsItem = partsFolder.GetPartsItem(itemID);
                        if (partsItem != null) {
                            this.partsListBox.Items.Add(partsItem);
                        }
                    }
                    if (partsListBox.Items.Count > 0) {
                        partsListBox.SelectedIndex = 0;
                    }
                }
                // The list selection was set just above, so this picks up the first model of the
                // new type. If the folder was missing or empty, the selection is empty and the
                // item is left null.
                PartsItem item = (0 < this.partsListBox.SelectedItems.Count) ? this.GetPartsItem() : null;
                // Example: e2 is showing "A1" and the user edits it to "A2", then checks c2.
                // radioButtonSelectIndex is 0, so "A2" is stored in subSetCodeE2. The text box
                // then shows subSetCodeC2, taken from the first model's property if it was null.
                if (e2RadioButton.Checked) {
                    if (radioButtonSelectIndex == 1) {
                        subSetCodeC2 = partsSubSetCodeTextBox.Text;
                    }
                    if (subSetCodeE2 == null && item != null) {
                        subSetCodeE2 = item.GetPropertyValue("略号");
                    }
                    this.partsSubSetCodeTextBox.Text = subSetCodeE2;
                    radioButtonSelectIndex = 0;
                } else {
                    if (radioButtonSelectIndex == 0) {
                        subSetCodeE2 = partsSubSetCodeTextBox.Text;
                    }
                    if (subSetCodeC2 == null && item != null) {
                        subSetCodeC2 = item.GetPropertyValue("略号");
                    }
                    this.partsSubSetCodeTextBox.Text = subSetCodeC2;
                    radioButtonSelectIndex = 1;
                }
            }
        }
        /// <summary>
        /// Shared by the three box-related check boxes, so every enabled state is recomputed from
        /// all of them together. The size combos need both the box and manual size, the level
        /// height combo needs both the box and manual level, and the insulation inputs need both
        /// the box and insulation.
        /// </summary>
        private void BoxCheckBox_CheckedChanged(object sender, EventArgs e) {
            bool isEnableBox = this.boxCheckBox.Checked;
            bool isEnableBoxWidth = isEnableBox && this.boxSizeCheckBox.Checked;
            boxSizeCheckBox.Enabled = isEnableBox;
            bool isEnableBoxLevelHeight = isEnableBox && this.boxLevelCheckBox.Checked;
            boxLevelCheckBox.Enabled = isEnableBox;
            this.boxLevelHeightComboBox.Enabled = isEnableBoxLevelHeight;
            this.boxWidthComboBox.Enabled = isEnableBoxWidth;
            this.insulationCheckBox.Enabled = isEnableBox;
            this.insulationTypeComboBox.Enabled = isEnableBox && insulationCheckBox.Checked;
            this.insulationThicknessComboBox.Enabled = isEnableBox && insulationCheckBox.Checked;
            this.boxDepthComboBox.Enabled = isEnableBoxWidth;
            this.boxHeightComboBox.Enabled = isEnableBoxWidth;
        }
        private void BoxSizeCheckBox_CheckedChanged(object sender, EventArgs e) {
            BoxCheckBox_CheckedChanged(sender, e);
        }
        private void BoxLevelCheckBox_CheckedChanged(object sender, EventArgs e) {
            BoxCheckBox_CheckedChanged(sender, e);
        }
        private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e) {
            // Uses the same rule as BoxCheckBox_CheckedChanged, so the insulation inputs stay
            // disabled while the box is off, even when insulation is checked.
            this.insulationThicknessComboBox.Enabled = (boxCheckBox.Checked && insulationCheckBox.Checked);
            this.insulationTypeComboBox.Enabled = (boxCheckBox.Checked && insulationCheckBox.Checked);
        }
        /// <summary>
        /// Derives default box dimensions from the model's item ID, with any leading '#' removed,
        /// times 10.
        /// </summary>
        private void PartsListBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (this.partsListBox.SelectedItems.Count == 0) return;
            PartsItem item = this.GetPartsItem();
            if (item != null) {
                // Example: an ItemID of "#15" gives width 150. For e2 that makes width and height
                // 300, depth 250, and level height 200, since 200 > 150. For c2 it makes width and
                // height 350, depth 300, and level height 250.
                double width = StringConvert.ToDouble(item.ItemID.TrimStart('#')) * 10;
                if (this.e2RadioButton.Checked) {
                    double ancho = 2.0 * width;
                    boxWidthComboBox.ValueDouble = ancho;
                    boxHeightComboBox.ValueDouble = ancho;
                    boxDepthComboBox.ValueDouble = ancho - 50;
                    int m = (200 > width) ? 200 : 250;
                    this.boxLevelHeightComboBox.ValueDouble = m;
                } else {
                    double ancho = width + 200.0;
                    boxWidthComboBox.ValueDouble = ancho;
                    boxHeightComboBox.ValueDouble = ancho;
                    boxDepthComboBox.ValueDouble = width + 150.0;
                    this.boxLevelHeightComboBox.ValueDouble = 250;
                }
            }
        }
    }
}
