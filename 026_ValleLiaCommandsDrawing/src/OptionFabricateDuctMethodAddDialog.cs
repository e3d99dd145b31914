/*
 * Lets the user add or edit one duct fabrication rule: target conditions (purpose, material,
 * pressure, method, T16, size, length) and the outputs tied to them (thickness mode and value,
 * seam, rib, seal, horizontal and vertical reinforcing). The constructor keeps the rule set and,
 * in edit mode, the item being edited. Initialize fills every drop-down from Application lists and
 * then loads an item's values, so it belongs before the dialog is shown. Typed properties convert
 * between the controls' strings and enum, bool or double values, and GetItem builds a new item
 * from them. When the dialog closes with OK, FormClosing rejects negative numbers and a target
 * that duplicates another rule in the set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// OptionFabricateDuctMethodAddDialog の概要の説明です。
    /// </summary>
    public class OptionFabricateDuctMethodAddDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// OK and Cancel set DialogResult directly, and FormClosing checks that result before
        /// validating.
        /// </summary>
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Target conditions sit in groupBox1, which Initialize disables as a whole when the edited
        /// item has the default target.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox targetPurposeComboBox;
        private ValleLia.Forms.Controls.ValueBox targetSizeTextBox;
        private ValleLia.Forms.Controls.ValueBox targetLengthTextBox;
        private ValleLia.Forms.Controls.ValueBox targetT16ComboBox;
        private ValleLia.Forms.Controls.ValueBox targetMethodComboBox;
        private ValleLia.Forms.Controls.ValueBox targetPressureComboBox;
        private ValleLia.Forms.Controls.ValueBox targetMaterialComboBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.ValueBox outputReinforcingVerticalComboBox;
        private ValleLia.Forms.Controls.ValueBox outputSealComboBox;
        private ValleLia.Forms.Controls.ValueBox outputReinforcingRibComboBox;
        private ValleLia.Forms.Controls.ValueBox outputSeamComboBox;
        private ValleLia.Forms.Controls.ValueBox outputReinforcingHorizontalComboBox;
        private ValleLia.Forms.Controls.ValueBox outputThicknessModeComboBox;
        private ValleLia.Forms.Controls.ValueBox outputThicknessTextBox;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Rule set used only by FormClosing to detect a duplicate target; it is not changed here.
        /// </summary>
        private FabricateDuctMethodSet fabricateDuctMethodSet;
        /// <summary>
        /// Item passed in for editing; it stays null in add mode, and both Initialize and the
        /// duplicate check branch on that.
        /// </summary>
        private FabricateDuctMethodItem bfEditItem;

        public OptionFabricateDuctMethodAddDialog(FabricateDuctMethodSet set, FabricateDuctMethodItem editItem)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Runs after InitializeComponent, so it replaces the borderless style set there with a
            // fixed single border.
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Application.DpiHelper.SetupDefaultFont(this);
            //
            targetLengthTextBox.FormatString = "尺寸大于{0} mm";
            targetSizeTextBox.FormatString = "尺寸大于{0} mm";
            fabricateDuctMethodSet = set;
            // A null edit item means add mode, which leaves bfEditItem null and lets any duplicate
            // target be rejected.
            if (editItem == null)
            {
                Text = "加工方法追加";
            }
            else
            {
                Text = "加工方法编辑";
                bfEditItem = editItem;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// With disposing true, designer components are released first, and the finally block makes
        /// sure the base form is disposed even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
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

        #region Windows フォーム デザイナにより生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateDuctMethodAddDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.targetLengthTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetT16ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetMethodComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetPressureComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetMaterialComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetPurposeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetSizeTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.outputReinforcingVerticalComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.outputSealComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.outputReinforcingRibComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.outputSeamComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.outputReinforcingHorizontalComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.outputThicknessModeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.outputThicknessTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.targetLengthTextBox);
            this.groupBox1.Controls.Add(this.targetT16ComboBox);
            this.groupBox1.Controls.Add(this.targetMethodComboBox);
            this.groupBox1.Controls.Add(this.targetPressureComboBox);
            this.groupBox1.Controls.Add(this.targetMaterialComboBox);
            this.groupBox1.Controls.Add(this.targetPurposeComboBox);
            this.groupBox1.Controls.Add(this.targetSizeTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // targetLengthTextBox
            // 
            resources.ApplyResources(this.targetLengthTextBox, "targetLengthTextBox");
            this.targetLengthTextBox.Name = "targetLengthTextBox";
            this.targetLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.RealNumber;
            // 
            // targetT16ComboBox
            // 
            resources.ApplyResources(this.targetT16ComboBox, "targetT16ComboBox");
            this.targetT16ComboBox.Name = "targetT16ComboBox";
            this.targetT16ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // targetMethodComboBox
            // 
            resources.ApplyResources(this.targetMethodComboBox, "targetMethodComboBox");
            this.targetMethodComboBox.Name = "targetMethodComboBox";
            this.targetMethodComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // targetPressureComboBox
            // 
            resources.ApplyResources(this.targetPressureComboBox, "targetPressureComboBox");
            this.targetPressureComboBox.Name = "targetPressureComboBox";
            this.targetPressureComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // targetMaterialComboBox
            // 
            resources.ApplyResources(this.targetMaterialComboBox, "targetMaterialComboBox");
            this.targetMaterialComboBox.Name = "targetMaterialComboBox";
            this.targetMaterialComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // targetPurposeComboBox
            // 
            resources.ApplyResources(this.targetPurposeComboBox, "targetPurposeComboBox");
            this.targetPurposeComboBox.Name = "targetPurposeComboBox";
            this.targetPurposeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // targetSizeTextBox
            // 
            resources.ApplyResources(this.targetSizeTextBox, "targetSizeTextBox");
            this.targetSizeTextBox.Name = "targetSizeTextBox";
            this.targetSizeTextBox.ValueType = ValleLia.Forms.Controls.ValueType.RealNumber;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.outputReinforcingVerticalComboBox);
            this.groupBox2.Controls.Add(this.outputSealComboBox);
            this.groupBox2.Controls.Add(this.outputReinforcingRibComboBox);
            this.groupBox2.Controls.Add(this.outputSeamComboBox);
            this.groupBox2.Controls.Add(this.outputReinforcingHorizontalComboBox);
            this.groupBox2.Controls.Add(this.outputThicknessModeComboBox);
            this.groupBox2.Controls.Add(this.outputThicknessTextBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // outputReinforcingVerticalComboBox
            // 
            resources.ApplyResources(this.outputReinforcingVerticalComboBox, "outputReinforcingVerticalComboBox");
            this.outputReinforcingVerticalComboBox.Name = "outputReinforcingVerticalComboBox";
            this.outputReinforcingVerticalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // outputSealComboBox
            // 
            resources.ApplyResources(this.outputSealComboBox, "outputSealComboBox");
            this.outputSealComboBox.Name = "outputSealComboBox";
            this.outputSealComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // outputReinforcingRibComboBox
            // 
            resources.ApplyResources(this.outputReinforcingRibComboBox, "outputReinforcingRibComboBox");
            this.outputReinforcingRibComboBox.Name = "outputReinforcingRibComboBox";
            this.outputReinforcingRibComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // outputSeamComboBox
            // 
            resources.ApplyResources(this.outputSeamComboBox, "outputSeamComboBox");
            this.outputSeamComboBox.Name = "outputSeamComboBox";
            this.outputSeamComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // outputReinforcingHorizontalComboBox
            // 
            resources.ApplyResources(this.outputReinforcingHorizontalComboBox, "outputReinforcingHorizontalComboBox");
            this.outputReinforcingHorizontalComboBox.Name = "outputReinforcingHorizontalComboBox";
            this.outputReinforcingHorizontalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // outputThicknessModeComboBox
            // 
            resources.ApplyResources(this.outputThicknessModeComboBox, "outputThicknessModeComboBox");
            this.outputThicknessModeComboBox.Name = "outputThicknessModeComboBox";
            this.outputThicknessModeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.outputThicknessModeComboBox.ValueChanged += new System.EventHandler(this.OutputThicknessModeComboBox_ValueChanged);
            // 
            // outputThicknessTextBox
            // 
            resources.ApplyResources(this.outputThicknessTextBox, "outputThicknessTextBox");
            this.outputThicknessTextBox.Name = "outputThicknessTextBox";
            this.outputThicknessTextBox.ValueType = ValleLia.Forms.Controls.ValueType.RealNumber;
            // 
            // OptionFabricateDuctMethodAddDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionFabricateDuctMethodAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OptionFabricateDuctMethodAddDialog_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Maps between the stored purpose name and the display name shown in the combo box; the
        /// display value "全部" corresponds to the stored name "すべて".
        /// </summary>
        public string TargetPurpose
        {
            set
            {
                // After "すべて" maps to "全部", the loop below still runs, so a category item whose
                // name is "すべて" would replace that display value.
                if (value == "すべて")
                {
                    targetPurposeComboBox.Value = "全部";
                }
                // Searches every category, not only the ダクト kind listed in the drop-down, and
                // stops at the first category that knows the name; if none does, the combo keeps
                // its previous value.
                foreach (PurposeCategory category in Application.PurposeList)
                {
                    PurposeItem item = category[value];
                    if (item != null)
                    {
                        targetPurposeComboBox.Value = item.DisplayName;
                        break;
                    }
                }
            }
            get
            {
                // Reverse lookup by display name; for example a selected display name found in the
                // second category returns that item's Name, and a name found nowhere returns an
                // empty string.
                if (targetPurposeComboBox.Value == "全部")
                {
                    return "すべて";
                }
                else
                {
                    foreach (PurposeCategory category in Application.PurposeList)
                    {
                        PurposeItem item = category.GetPurposeItemToDisplayName(targetPurposeComboBox.Value);
                        if (item != null)
                        {
                            return item.Name;
                        }
                    }
                    return "";
                }
            }
        }
        /// <summary>
        /// Writes the enum's ToString and parses it back with StringConvert.ToEnum, so the round
        /// trip depends on the list entries being those same enum names.
        /// </summary>
        public FabricateDuctMethodItem.TargetMaterials TargetMaterial
        {
            set
            {
                targetMaterialComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.TargetMaterials>(targetMaterialComboBox.Value);
            }
        }
        public FabricateDuctMethodItem.TargetPressures TargetPressure
        {
            set
            {
                targetPressureComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.TargetPressures>(targetPressureComboBox.Value);
            }
        }
        public FabricateDuctMethodItem.TargetMethods TargetMethod
        {
            set
            {
                targetMethodComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.TargetMethods>(targetMethodComboBox.Value);
            }
        }
        public FabricateDuctMethodItem.TargetT16s TargetT16
        {
            set
            {
                targetT16ComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.TargetT16s>(targetT16ComboBox.Value);
            }
        }
        /// <summary>
        /// Numeric boxes use ValueDouble; the designer sets both target boxes to RealNumber input.
        /// </summary>
        public double TargetSize
        {
            set
            {
                targetSizeTextBox.ValueDouble = value;
            }
            get
            {
                return targetSizeTextBox.ValueDouble;
            }
        }
        public double TargetLength
        {
            set
            {
                targetLengthTextBox.ValueDouble = value;
            }
            get
            {
                return targetLengthTextBox.ValueDouble;
            }
        }
        /// <summary>
        /// Stored as the bool's text and read back with StringConvert.ToBoolean; setting it changes
        /// the mode combo and so fires OutputThicknessModeComboBox_ValueChanged.
        /// </summary>
        public bool OutputThicknessAutoMode
        {
            set
            {
                outputThicknessModeComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToBoolean(outputThicknessModeComboBox.Value);
            }
        }
        public FabricateDuctMethodItem.OutputSeams OutputSeam
        {
            set
            {
                outputSeamComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.OutputSeams>(outputSeamComboBox.Value);
            }
        }
        public FabricateDuctMethodItem.OutputReinforcingRibs OutputReinforcingRib
        {
            set
            {
                outputReinforcingRibComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.OutputReinforcingRibs>(outputReinforcingRibComboBox.Value);
            }
        }
        public FabricateDuctMethodItem.OutputSeals OutputSeal
        {
            set
            {
                outputSealComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToEnum<FabricateDuctMethodItem.OutputSeals>(outputSealComboBox.Value);
            }
        }
        /// <summary>
        /// Horizontal and vertical reinforcing both use the BooleanFewOrNo2 list, so they show the
        /// same choices.
        /// </summary>
        public bool OutputReinforcingHorizontal
        {
            set
            {
                outputReinforcingHorizontalComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToBoolean(outputReinforcingHorizontalComboBox.Value);
            }
        }
        public bool OutputReinforcingVertical
        {
            set
            {
                outputReinforcingVerticalComboBox.Value = value.ToString();
            }
            get
            {
                return StringConvert.ToBoolean(outputReinforcingVerticalComboBox.Value);
            }
        }
        public double OutputThickness
        {
            set
            {
                outputThicknessTextBox.ValueDouble = value;
            }
            get
            {
                return outputThicknessTextBox.ValueDouble;
            }
        }

        /// <summary>
        /// Each list is cleared and refilled, and each filled list selects index 0, so with a null
        /// item every drop-down shows its first entry and the numeric boxes keep their defaults.
        /// </summary>
        public void Initialize(FabricateDuctMethodItem item)
        {
            SetTargetPurposeValueBox();
            SetTargetMaterialValueBox();
            SetTargetPressureValueBox();
            SetTargetMethodValueBox();
            SetTargetT16ValueBox();
            SetOutputThicknessModeValueBox();
            SetOutputSeamValueBox();
            SetOutputReinforcingRibValueBox();
            SetOutputSealValueBox();
            SetOutputReinforcingHorizontalValueBox();
            SetOutputReinforcingVerticalValueBox();
            // Values are assigned only after the lists exist, so each string set on a drop-down
            // has entries to match against.
            if (item != null)
            {
                TargetPurpose = item.Target.TargetPurpose;
                TargetMaterial = item.Target.TargetMaterial;
                TargetPressure = item.Target.TargetPressure;
                TargetMethod = item.Target.TargetMethod;
                TargetT16 = item.Target.TargetT16;
                TargetSize = item.Target.TargetSize;
                TargetLength = item.Target.TargetLength;
                // The thickness mode is set before the thickness value. If this sets auto mode,
                // the handler zeroes the value, but the next assignment writes the item's stored
                // thickness back into the now-disabled box.
                OutputThicknessAutoMode = item.Output.OutputThicknessAutoMode;
                OutputSeam = item.Output.OutputSeam;
                OutputReinforcingRib = item.Output.OutputReinforcingRib;
                OutputSeal = item.Output.OutputSeal;
                OutputReinforcingHorizontal = item.Output.OutputReinforcingHorizontal;
                OutputReinforcingVertical = item.Output.OutputReinforcingVertical;
                OutputThickness = item.Output.OutputThickness;
                // The check uses bfEditItem from the constructor, not the item argument. Editing
                // the rule whose target equals GetDefaultItem locks the whole condition group, so
                // only outputs can change.
                if (bfEditItem != null)
                {
                    FabricateDuctMethodItem defaultItem = FabricateDuctMethodItem.GetDefaultItem();
                    if (bfEditItem.IsSameTarget(defaultItem)) groupBox1.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Always returns a new item built from the current control values; the items passed to the
        /// constructor or to Initialize are never modified.
        /// </summary>
        public FabricateDuctMethodItem GetItem()
        {
            FabricateDuctMethodItem item = new FabricateDuctMethodItem();
            item.Target.TargetPurpose = TargetPurpose;
            item.Target.TargetMaterial = TargetMaterial;
            item.Target.TargetPressure = TargetPressure;
            item.Target.TargetMethod = TargetMethod;
            item.Target.TargetT16 = TargetT16;
            item.Target.TargetSize = TargetSize;
            item.Target.TargetLength = TargetLength;
            item.Output.OutputThicknessAutoMode = OutputThicknessAutoMode;
            item.Output.OutputSeam = OutputSeam;
            item.Output.OutputReinforcingRib = OutputReinforcingRib;
            item.Output.OutputSeal = OutputSeal;
            item.Output.OutputReinforcingHorizontal = OutputReinforcingHorizontal;
            item.Output.OutputReinforcingVertical = OutputReinforcingVertical;
            item.Output.OutputThickness = OutputThickness;
            return item;
        }

        /// <summary>
        /// All fourteen input controls go into group 0 in this order, taking the target fields
        /// first and then the outputs; thickness mode comes right before the thickness box.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(targetPurposeComboBox, 0);
            list.Add(targetMaterialComboBox, 0);
            list.Add(targetPressureComboBox, 0);
            list.Add(targetMethodComboBox, 0);
            list.Add(targetT16ComboBox, 0);
            list.Add(targetSizeTextBox, 0);
            list.Add(targetLengthTextBox, 0);
            list.Add(outputThicknessModeComboBox, 0);
            list.Add(outputThicknessTextBox, 0);
            list.Add(outputSeamComboBox, 0);
            list.Add(outputReinforcingRibComboBox, 0);
            list.Add(outputSealComboBox, 0);
            list.Add(outputReinforcingHorizontalComboBox, 0);
            list.Add(outputReinforcingVerticalComboBox, 0);
        }

        /// <summary>
        /// ValueBox 用途に保存されている値をセットします。
        /// </summary>
        private void SetTargetPurposeValueBox()
        {
            // The first entry is the "全部" choice that TargetPurpose maps to "すべて"; index 0 selects
            // it by default.
            this.targetPurposeComboBox.Items.Clear();
            this.targetPurposeComboBox.Items.Add("全部");
            foreach (PurposeCategory category in Application.PurposeList)
            {
                // Only categories whose Kind is "ダクト" supply choices, while the TargetPurpose
                // setter and getter search all categories.
                if (category.Kind != "ダクト") continue;
                foreach (PurposeItem item in category)
                {
                    this.targetPurposeComboBox.Items.Add(item.DisplayName);
                }
            }
            this.targetPurposeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// ValueBox 材質に保存されている値をセットします。
        /// </summary>
        private void SetTargetMaterialValueBox()
        {
            this.targetMaterialComboBox.Items.Clear();

            // If the named list is absent, the combo stays empty with no selection, and later enum
            // parsing reads whatever Value it has.
            ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetMaterials"];
            if (valueList != null)
            {
                this.targetMaterialComboBox.Items.AddRange(valueList);
                this.targetMaterialComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 圧力区分に保存されている値をセットします。
        /// </summary>
        private void SetTargetPressureValueBox()
        {
            this.targetPressureComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetPressures"];
            if (valueList != null)
            {
                this.targetPressureComboBox.Items.AddRange(valueList);
                this.targetPressureComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 方式に保存されている値をセットします。
        /// </summary>
        private void SetTargetMethodValueBox()
        {
            this.targetMethodComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetMethods"];
            if (valueList != null)
            {
                this.targetMethodComboBox.Items.AddRange(valueList);
                this.targetMethodComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 厚区分に保存されている値をセットします。
        /// </summary>
        private void SetTargetT16ValueBox()
        {
            this.targetT16ComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["FabricateDuctMethodTargetT16s"];
            if (valueList != null)
            {
                this.targetT16ComboBox.Items.AddRange(valueList);
                this.targetT16ComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 板厚方式に保存されている値をセットします。
        /// </summary>
        private void SetOutputThicknessModeValueBox()
        {
            this.outputThicknessModeComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputThicknessAutoMode"];
            if (valueList != null)
            {
                this.outputThicknessModeComboBox.Items.AddRange(valueList);
                this.outputThicknessModeComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox スカーフ継ぎに保存されている値をセットします。
        /// </summary>
        private void SetOutputSeamValueBox()
        {
            this.outputSeamComboBox.Items.Clear();
            ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputSeams"];
            if (valueList != null)
            {
                this.outputSeamComboBox.Items.AddRange(valueList);
                this.outputSeamComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 補強山形鋼に保存されている値をセットします。
        /// </summary>
        private void SetOutputReinforcingRibValueBox()
        {
            this.outputReinforcingRibComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputReinforcingRibs"];
            if (valueList != null)
            {
                this.outputReinforcingRibComboBox.Items.AddRange(valueList);
                this.outputReinforcingRibComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox シールに保存されている値をセットします。
        /// </summary>
        private void SetOutputSealValueBox()
        {
            this.outputSealComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["FabricateDuctMethodOutputSeals"];
            if (valueList != null)
            {
                this.outputSealComboBox.Items.AddRange(valueList);
                this.outputSealComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 横向に保存されている値をセットします。
        /// </summary>
        private void SetOutputReinforcingHorizontalValueBox()
        {
            this.outputReinforcingHorizontalComboBox.Items.Clear();

            // The same list name feeds the vertical combo below, so both offer identical bool
            // choices.
            ValueList valueList = Application.ValueLists["BooleanFewOrNo2"];
            if (valueList != null)
            {
                this.outputReinforcingHorizontalComboBox.Items.AddRange(valueList);
                this.outputReinforcingHorizontalComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// ValueBox 縦向に保存されている値をセットします。
        /// </summary>
        private void SetOutputReinforcingVerticalValueBox()
        {
            this.outputReinforcingVerticalComboBox.Items.Clear();

            ValueList valueList = Application.ValueLists["BooleanFewOrNo2"];
            if (valueList != null)
            {
                this.outputReinforcingVerticalComboBox.Items.AddRange(valueList);
                this.outputReinforcingVerticalComboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Keeps the thickness box consistent with the mode: auto mode disables manual entry and
        /// resets the value to 0.0, while manual mode re-enables it and leaves the current value as
        /// it is.
        /// </summary>
        private void OutputThicknessModeComboBox_ValueChanged(object sender, EventArgs e) 
        {
            bool autoMode = OutputThicknessAutoMode;
            this.outputThicknessTextBox.Enabled = !autoMode;
            if (autoMode)
            {
                OutputThickness = 0.0;
            }
        }

        /// <summary>
        /// The item is built before the DialogResult check, so it is also built on Cancel, but it
        /// is only used in the OK branch.
        /// </summary>
        private void OptionFabricateDuctMethodAddDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            FabricateDuctMethodItem item = GetItem();

            // Closing by Cancel, or any result other than OK, skips validation entirely.
            if (this.DialogResult == DialogResult.OK)
            {
                // Checks run in order and stop at the first failure: size, then length, then
                // thickness, then duplicate target, so only one error is shown per attempt. Zero
                // passes, and only values below 0.0 are rejected.
                if (targetSizeTextBox.ValueDouble < 0.0)
                {
                    Application.MessageBox.ShowError(string.Format("{0}设置了小于0的值。", targetSizeTextBox.Title), this.Text);
                    // Setting Cancel keeps the dialog open so the user can correct the value.
                    e.Cancel = true;
                }
                else if (targetLengthTextBox.ValueDouble < 0.0)
                {
                    Application.MessageBox.ShowError(string.Format("{0}设置了小于0的值。", targetLengthTextBox.Title), this.Text);
                    e.Cancel = true;
                }
                else if (outputThicknessTextBox.ValueDouble < 0.0)
                {
                    // The title in this message comes from the thickness mode combo, even though
                    // the value checked is the thickness box.
                    Application.MessageBox.ShowError(string.Format("{0}设置了小于0的值。", outputThicknessModeComboBox.Title), this.Text);
                    e.Cancel = true;
                }
                else if (fabricateDuctMethodSet.ContainsSameTarget(item))
                {
                    // A match is accepted only when editing and the new target equals the edited
                    // item's own target. For example, editing rule A and changing only its outputs
                    // passes, but changing A's target to match rule B fails, and any match in add
                    // mode fails.
                    if (this.bfEditItem == null || !bfEditItem.IsSameTarget(item))
                    {
                        Application.MessageBox.ShowError("已有相同条件的加工方法存在。",this.Text);
                        e.Cancel = true;
                    }
                }
            }
        }
    }
}
