/*
 * A modal Windows Forms dialog for creating or editing drawing layers. It collects the layer's
 * name, group, category, purpose, parts subset, pen colour, width and pattern, and the
 * print-design and search options. The caller fills the pick lists and current values through
 * properties and the Set... methods before showing the dialog, and reads them back through the
 * same properties after OK. Choosing the facility category enables the purpose list. Picking a
 * purpose runs ChangedPurpose, which derives a unique layer name, copies the purpose's pens into
 * both pen groups, and decides from the purpose and its subset which single-line and subset
 * controls stay usable. OnClosing validates the result before the dialog may close with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;

using DialogResult = System.Windows.Forms.DialogResult;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Several setters change controls whose change events rewrite other controls. The order in
    /// which the caller sets category, purposes, purpose name and pens therefore decides which
    /// values survive.
    /// </summary>
    public class OptionLayerSettingDialog : Form
    {
        private ValleLia.Forms.Controls.TextBoxWithHeadline layerNameTextBox;
        private System.Windows.Forms.Label label3;
        private ValleLia.Forms.Controls.ColorComboBox colorComboBox;
        private System.Windows.Forms.Label label4;
        private ValleLia.Forms.Controls.WidthComboBox widthComboBox;
        private System.Windows.Forms.Label label5;
        private ValleLia.Forms.Controls.PatternComboBox patternComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePurpose;
        private ValleLia.Forms.Controls.PatternComboBox patternComboBoxSingle;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.WidthComboBox widthComboBoxSingle;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineGroup;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonNormal;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonFacility;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonArchitecture;
        private System.Windows.Forms.Label labelSubSet;
        private ValleLia.Forms.Controls.ObjectTreeComboBox comboBoxWithHeadlinePartsSubSet;
        private System.Windows.Forms.GroupBox groupBox1;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set to true in the constructor and cleared in OnShown. While it is true, a purpose
        /// change only updates which controls are enabled and leaves the layer name and pens alone.
        /// Values the caller loads before the dialog appears are therefore not overwritten.
        /// </summary>
        private bool cancelEvent = false;
        private string defaultLayerName = null;
        /// <summary>
        /// Holds the name this code last wrote into the name box, whether through LayerName,
        /// SetDefaultName or a purpose change. ChangedPurpose compares it with the box to tell
        /// whether the user has typed a name of their own.
        /// </summary>
        private string lastLayerName = null;

        private GroupBox printDesignGroupBox;
        private CheckBox pdCheckBox5;
        private CheckBox pdCheckBox4;
        private ValleLia.Forms.Controls.WidthComboBox pdWidthComboBox;
        private ValleLia.Forms.Controls.PatternComboBox pdPatternComboBox;
        private ValleLia.Forms.Controls.PatternComboBox pdPatternComboBoxSingle;
        private ValleLia.Forms.Controls.ColorComboBox pdColorComboBox;
        private ValleLia.Forms.Controls.WidthComboBox pdWidthComboBoxSingle;
        private CheckBox pdCheckBox3;
        private CheckBox pdCheckBox2;
        private CheckBox pdCheckBox1;
        private Label label6;
        private ValleLia.Forms.Controls.CGColorComboBox cgColorComboBox;
        /// <summary>
        /// Set by NoCancel. OnClosing copies it into e.Cancel for every close whose result is not
        /// OK.
        /// </summary>
        private bool noCancel;
        private CheckBox checkBoxSearchPoint;
        private CheckBox checkBoxHideLayout;
        private ValleLia.Forms.Controls.ColorComboBox colorComboBoxNonSearch;
        private CheckBox checkBoxNonSearch;

        /// <summary>
        /// Becomes true when the group text changes and is reset by the GroupName setter. GroupName
        /// uses it to tell an untouched empty group from one the user cleared.
        /// </summary>
        private bool groupEdited;

        /// <summary>
        /// While true, switching category no longer enables, disables or resets the purpose list.
        /// </summary>
        private bool editMode;

        private ValleLia.Tools.PurposeInfos purposeInfos;
        private ValleLia.Tools.PurposeOrder purposeOrder;
        /// <summary>
        /// Passed to PartsSubSetFunctions both to classify a subset and to build its display key.
        /// </summary>
        private ValleLia.Databases.PartsSheets sheets;

        /// <summary>
        /// Subset definitions keyed by subset name. While this is null, every subset lookup is
        /// skipped and the subset list is not rebuilt.
        /// </summary>
        private ValleLia.Tools.PartsSubSetInfos partsSubSetInfos = null;
        /// <summary>
        /// Layer names that already exist. They are used to number generated default names and to
        /// reject a duplicate name on OK; null turns both off.
        /// </summary>
        public StringCollection UsedNames = null;

        public bool purposeMode = false;

        public OptionLayerSettingDialog(ValleLia.Databases.PartsSheets sheets)
        {
            try
            {
                // Builds the controls and wires their events. From here on, any code that changes
                // a control value can raise those handlers.
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.sheets = sheets;
                // Suppresses the full purpose handling until the dialog is shown (see OnShown).
                this.cancelEvent = true;
                this.groupEdited = false;

                this.editMode = false;

                // Runs the colour handler once so the shading-colour box starts with a layer
                // colour that matches the initial pen colour.
                colorComboBox_SelectedColorChanged(null, null);
            }
            catch
            {
                // Disposes the partly built form before rethrowing, so a failed construction does
                // not keep its window handles alive.
                this.Dispose();

                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // Releases the components container when Dispose is called explicitly; the
                    // finalizer path skips it.
                    components.Dispose();
                }
            }
            base.Dispose( disposing );

            // GC.KeepAlive(this) keeps the form reachable up to that point. The same call appears
            // throughout this class and does not change any result.
            GC.KeepAlive(this);
        }
        #region "Load"
        /// <summary>
        /// 設計者サポート機能を使用して生成されたコードです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionLayerSettingDialog));
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtonNormal = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonFacility = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonArchitecture = new ValleLia.Forms.Controls.FlatRadioButton();
            this.labelSubSet = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cgColorComboBox = new ValleLia.Forms.Controls.CGColorComboBox();
            this.colorComboBox = new ValleLia.Forms.Controls.ColorComboBox();
            this.widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
            this.patternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
            this.patternComboBoxSingle = new ValleLia.Forms.Controls.PatternComboBox();
            this.widthComboBoxSingle = new ValleLia.Forms.Controls.WidthComboBox();
            this.printDesignGroupBox = new System.Windows.Forms.GroupBox();
            this.pdCheckBox5 = new System.Windows.Forms.CheckBox();
            this.pdCheckBox4 = new System.Windows.Forms.CheckBox();
            this.pdWidthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
            this.pdPatternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
            this.pdPatternComboBoxSingle = new ValleLia.Forms.Controls.PatternComboBox();
            this.pdColorComboBox = new ValleLia.Forms.Controls.ColorComboBox();
            this.pdWidthComboBoxSingle = new ValleLia.Forms.Controls.WidthComboBox();
            this.pdCheckBox3 = new System.Windows.Forms.CheckBox();
            this.pdCheckBox2 = new System.Windows.Forms.CheckBox();
            this.pdCheckBox1 = new System.Windows.Forms.CheckBox();
            this.checkBoxSearchPoint = new System.Windows.Forms.CheckBox();
            this.checkBoxHideLayout = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadlineGroup = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlinePartsSubSet = new ValleLia.Forms.Controls.ObjectTreeComboBox();
            this.comboBoxWithHeadlinePurpose = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.layerNameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.colorComboBoxNonSearch = new ValleLia.Forms.Controls.ColorComboBox();
            this.checkBoxNonSearch = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.printDesignGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioButtonNormal
            // 
            this.radioButtonNormal.Checked = true;
            resources.ApplyResources(this.radioButtonNormal, "radioButtonNormal");
            this.radioButtonNormal.Name = "radioButtonNormal";
            this.radioButtonNormal.ShowDisableChecked = true;
            this.radioButtonNormal.TabStop = true;
            this.radioButtonNormal.CheckedChanged += new System.EventHandler(this.radioButtonNormal_CheckedChanged);
            // 
            // radioButtonFacility
            // 
            resources.ApplyResources(this.radioButtonFacility, "radioButtonFacility");
            this.radioButtonFacility.Name = "radioButtonFacility";
            this.radioButtonFacility.ShowDisableChecked = true;
            this.radioButtonFacility.CheckedChanged += new System.EventHandler(this.radioButtonFacility_CheckedChanged);
            // 
            // radioButtonArchitecture
            // 
            resources.ApplyResources(this.radioButtonArchitecture, "radioButtonArchitecture");
            this.radioButtonArchitecture.Name = "radioButtonArchitecture";
            this.radioButtonArchitecture.ShowDisableChecked = true;
            this.radioButtonArchitecture.CheckedChanged += new System.EventHandler(this.radioButtonArchitecture_CheckedChanged);
            // 
            // labelSubSet
            // 
            resources.ApplyResources(this.labelSubSet, "labelSubSet");
            this.labelSubSet.Name = "labelSubSet";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cgColorComboBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.colorComboBox);
            this.groupBox1.Controls.Add(this.widthComboBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.patternComboBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.patternComboBoxSingle);
            this.groupBox1.Controls.Add(this.widthComboBoxSingle);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cgColorComboBox
            // 
            this.cgColorComboBox.ByLayerColor = true;
            this.cgColorComboBox.CGColor = ((uint)(0u));
            this.cgColorComboBox.LayerCGColor = ((uint)(0u));
            resources.ApplyResources(this.cgColorComboBox, "cgColorComboBox");
            this.cgColorComboBox.Name = "cgColorComboBox";
            // 
            // colorComboBox
            // 
            this.colorComboBox.ByLayer = false;
            resources.ApplyResources(this.colorComboBox, "colorComboBox");
            this.colorComboBox.Name = "colorComboBox";
            this.colorComboBox.SelectedColorChanged += new System.EventHandler(this.colorComboBox_SelectedColorChanged);
            // 
            // widthComboBox
            // 
            this.widthComboBox.ByLayer = false;
            resources.ApplyResources(this.widthComboBox, "widthComboBox");
            this.widthComboBox.Name = "widthComboBox";
            // 
            // patternComboBox
            // 
            this.patternComboBox.ByLayer = false;
            resources.ApplyResources(this.patternComboBox, "patternComboBox");
            this.patternComboBox.Name = "patternComboBox";
            // 
            // patternComboBoxSingle
            // 
            this.patternComboBoxSingle.ByLayer = false;
            resources.ApplyResources(this.patternComboBoxSingle, "patternComboBoxSingle");
            this.patternComboBoxSingle.Name = "patternComboBoxSingle";
            // 
            // widthComboBoxSingle
            // 
            this.widthComboBoxSingle.ByLayer = false;
            resources.ApplyResources(this.widthComboBoxSingle, "widthComboBoxSingle");
            this.widthComboBoxSingle.Name = "widthComboBoxSingle";
            // 
            // printDesignGroupBox
            // 
            this.printDesignGroupBox.Controls.Add(this.pdCheckBox5);
            this.printDesignGroupBox.Controls.Add(this.pdCheckBox4);
            this.printDesignGroupBox.Controls.Add(this.pdWidthComboBox);
            this.printDesignGroupBox.Controls.Add(this.pdPatternComboBox);
            this.printDesignGroupBox.Controls.Add(this.pdPatternComboBoxSingle);
            this.printDesignGroupBox.Controls.Add(this.pdColorComboBox);
            this.printDesignGroupBox.Controls.Add(this.pdWidthComboBoxSingle);
            this.printDesignGroupBox.Controls.Add(this.pdCheckBox3);
            this.printDesignGroupBox.Controls.Add(this.pdCheckBox2);
            this.printDesignGroupBox.Controls.Add(this.pdCheckBox1);
            resources.ApplyResources(this.printDesignGroupBox, "printDesignGroupBox");
            this.printDesignGroupBox.Name = "printDesignGroupBox";
            this.printDesignGroupBox.TabStop = false;
            // 
            // pdCheckBox5
            // 
            resources.ApplyResources(this.pdCheckBox5, "pdCheckBox5");
            this.pdCheckBox5.Checked = true;
            this.pdCheckBox5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pdCheckBox5.Name = "pdCheckBox5";
            this.pdCheckBox5.UseVisualStyleBackColor = true;
            this.pdCheckBox5.CheckStateChanged += new System.EventHandler(this.pdCheckBox5_CheckStateChanged);
            // 
            // pdCheckBox4
            // 
            resources.ApplyResources(this.pdCheckBox4, "pdCheckBox4");
            this.pdCheckBox4.Checked = true;
            this.pdCheckBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pdCheckBox4.Name = "pdCheckBox4";
            this.pdCheckBox4.UseVisualStyleBackColor = true;
            this.pdCheckBox4.CheckStateChanged += new System.EventHandler(this.pdCheckBox4_CheckStateChanged);
            // 
            // pdWidthComboBox
            // 
            this.pdWidthComboBox.ByLayer = false;
            resources.ApplyResources(this.pdWidthComboBox, "pdWidthComboBox");
            this.pdWidthComboBox.Name = "pdWidthComboBox";
            // 
            // pdPatternComboBox
            // 
            this.pdPatternComboBox.ByLayer = false;
            resources.ApplyResources(this.pdPatternComboBox, "pdPatternComboBox");
            this.pdPatternComboBox.Name = "pdPatternComboBox";
            // 
            // pdPatternComboBoxSingle
            // 
            this.pdPatternComboBoxSingle.ByLayer = false;
            resources.ApplyResources(this.pdPatternComboBoxSingle, "pdPatternComboBoxSingle");
            this.pdPatternComboBoxSingle.Name = "pdPatternComboBoxSingle";
            // 
            // pdColorComboBox
            // 
            this.pdColorComboBox.ByLayer = false;
            resources.ApplyResources(this.pdColorComboBox, "pdColorComboBox");
            this.pdColorComboBox.Name = "pdColorComboBox";
            // 
            // pdWidthComboBoxSingle
            // 
            this.pdWidthComboBoxSingle.ByLayer = false;
            resources.ApplyResources(this.pdWidthComboBoxSingle, "pdWidthComboBoxSingle");
            this.pdWidthComboBoxSingle.Name = "pdWidthComboBoxSingle";
            // 
            // pdCheckBox3
            // 
            resources.ApplyResources(this.pdCheckBox3, "pdCheckBox3");
            this.pdCheckBox3.Checked = true;
            this.pdCheckBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pdCheckBox3.Name = "pdCheckBox3";
            this.pdCheckBox3.UseVisualStyleBackColor = true;
            this.pdCheckBox3.CheckStateChanged += new System.EventHandler(this.pdCheckBox3_CheckStateChanged);
            // 
            // pdCheckBox2
            // 
            resources.ApplyResources(this.pdCheckBox2, "pdCheckBox2");
            this.pdCheckBox2.Checked = true;
            this.pdCheckBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pdCheckBox2.Name = "pdCheckBox2";
            this.pdCheckBox2.UseVisualStyleBackColor = true;
            this.pdCheckBox2.CheckStateChanged += new System.EventHandler(this.pdCheckBox2_CheckStateChanged);
            // 
            // pdCheckBox1
            // 
            resources.ApplyResources(this.pdCheckBox1, "pdCheckBox1");
            this.pdCheckBox1.Checked = true;
            this.pdCheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pdCheckBox1.Name = "pdCheckBox1";
            this.pdCheckBox1.UseVisualStyleBackColor = true;
            this.pdCheckBox1.CheckStateChanged += new System.EventHandler(this.pdCheckBox1_CheckStateChanged);
            // 
            // checkBoxSearchPoint
            // 
            resources.ApplyResources(this.checkBoxSearchPoint, "checkBoxSearchPoint");
            this.checkBoxSearchPoint.Name = "checkBoxSearchPoint";
            this.checkBoxSearchPoint.UseVisualStyleBackColor = true;
            // 
            // checkBoxHideLayout
            // 
            resources.ApplyResources(this.checkBoxHideLayout, "checkBoxHideLayout");
            this.checkBoxHideLayout.Name = "checkBoxHideLayout";
            this.checkBoxHideLayout.UseVisualStyleBackColor = true;
            // 
            // comboBoxWithHeadlineGroup
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineGroup, "comboBoxWithHeadlineGroup");
            this.comboBoxWithHeadlineGroup.Name = "comboBoxWithHeadlineGroup";
            this.comboBoxWithHeadlineGroup.Style = ValleLia.Forms.Controls.ValueBoxStyle.Material;
            this.comboBoxWithHeadlineGroup.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineGroup_TextChanged);
            // 
            // comboBoxWithHeadlinePartsSubSet
            // 
            this.comboBoxWithHeadlinePartsSubSet.Expand = true;
            resources.ApplyResources(this.comboBoxWithHeadlinePartsSubSet, "comboBoxWithHeadlinePartsSubSet");
            this.comboBoxWithHeadlinePartsSubSet.Name = "comboBoxWithHeadlinePartsSubSet";
            // 
            // comboBoxWithHeadlinePurpose
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePurpose, "comboBoxWithHeadlinePurpose");
            this.comboBoxWithHeadlinePurpose.Name = "comboBoxWithHeadlinePurpose";
            this.comboBoxWithHeadlinePurpose.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePurpose.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePurpose_SelectedIndexChanged);
            // 
            // layerNameTextBox
            // 
            resources.ApplyResources(this.layerNameTextBox, "layerNameTextBox");
            this.layerNameTextBox.Name = "layerNameTextBox";
            // 
            // colorComboBoxNonSearch
            // 
            this.colorComboBoxNonSearch.ByLayer = false;
            resources.ApplyResources(this.colorComboBoxNonSearch, "colorComboBoxNonSearch");
            this.colorComboBoxNonSearch.Name = "colorComboBoxNonSearch";
            // 
            // checkBoxNonSearch
            // 
            resources.ApplyResources(this.checkBoxNonSearch, "checkBoxNonSearch");
            this.checkBoxNonSearch.Name = "checkBoxNonSearch";
            this.checkBoxNonSearch.UseVisualStyleBackColor = true;
            this.checkBoxNonSearch.CheckedChanged += new System.EventHandler(this.CheckBoxNonSearch_CheckedChanged);
            // 
            // OptionLayerSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.colorComboBoxNonSearch);
            this.Controls.Add(this.checkBoxNonSearch);
            this.Controls.Add(this.checkBoxHideLayout);
            this.Controls.Add(this.checkBoxSearchPoint);
            this.Controls.Add(this.printDesignGroupBox);
            this.Controls.Add(this.comboBoxWithHeadlineGroup);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.radioButtonArchitecture);
            this.Controls.Add(this.labelSubSet);
            this.Controls.Add(this.radioButtonNormal);
            this.Controls.Add(this.radioButtonFacility);
            this.Controls.Add(this.comboBoxWithHeadlinePartsSubSet);
            this.Controls.Add(this.comboBoxWithHeadlinePurpose);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.layerNameTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionLayerSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.printDesignGroupBox.ResumeLayout(false);
            this.printDesignGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Write-only. It appends the given names to whatever the group list already holds, so
        /// calling it twice lists names twice.
        /// </summary>
        public List<string> GroupNames
        {
            set
            {
                foreach (var name in value)
                {
                    comboBoxWithHeadlineGroup.Items.Add(name);
                }
                // The fixed "no group" entry is added once, after the caller's names, and only
                // when the caller did not supply it already.
                var ngname = @"グループ未設定";
                if (!comboBoxWithHeadlineGroup.Items.Contains(ngname))
                {
                    comboBoxWithHeadlineGroup.Items.Add(ngname);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Only the main colour box is fed here; there is no single-line colour box.
        /// </summary>
        public Tools.Colors Colors
        {
            get
            {
                var result = this.colorComboBox.Colors;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.colorComboBox.Colors = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The same width table feeds both the multi-line and the single-line box, while the getter
        /// reads only the multi-line box. Patterns below follow the same scheme.
        /// </summary>
        public Tools.Widths Widths
        {
            get
            {
                var result = this.widthComboBox.Widths;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.widthComboBox.Widths = value;
                this.widthComboBoxSingle.Widths = value;
                GC.KeepAlive(this);
            }
        }
        
        public Tools.PatternsEx Patterns
        {
            get
            {
                var result = this.patternComboBox.Patterns;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.patternComboBox.Patterns = value;
                this.patternComboBoxSingle.Patterns = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The print-design tables mirror the main ones. Width and pattern again feed both the
        /// multi-line and the single-line print-design boxes.
        /// </summary>
        public Tools.Colors PrintDesignColors
        {
            get
            {
                var result = this.pdColorComboBox.Colors;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.pdColorComboBox.Colors = value;
                GC.KeepAlive(this);
            }
        }

        public Tools.Widths PrintDesignWidths
        {
            get
            {
                var result = this.pdWidthComboBox.Widths;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.pdWidthComboBox.Widths = value;
                this.pdWidthComboBoxSingle.Widths = value;
                GC.KeepAlive(this);
            }
        }
        
        public Tools.PatternsEx PrintDesignPatterns
        {
            get
            {
                var result = this.pdPatternComboBox.Patterns;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.pdPatternComboBox.Patterns = value;
                this.pdPatternComboBoxSingle.Patterns = value;
                GC.KeepAlive(this);
            }
        }

        public Tools.Colors NonSearchColors
        {
            get
            {
                var result = this.colorComboBoxNonSearch.Colors;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.colorComboBoxNonSearch.Colors = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Architecture wins over Facility if both were somehow checked. Anything else, including
        /// no radio checked, reads as None.
        /// </summary>
        public Tools.LayerInfo.LayerCategory Category
        {
            get
            {
                if (radioButtonArchitecture.Checked)
                {
                    GC.KeepAlive(this);
                    return Tools.LayerInfo.LayerCategory.Architecture;
                }
                else if (radioButtonFacility.Checked)
                {
                    GC.KeepAlive(this);
                    return Tools.LayerInfo.LayerCategory.Facility;
                }
                else
                {
                    return Tools.LayerInfo.LayerCategory.None;
                }
            }
            set
            {
                // All three radios are cleared first and exactly one is then checked. Each radio
                // that becomes checked raises CheckedChanged and so ChangedCategory, which may
                // enable or reset the purpose list.
                radioButtonArchitecture.Checked = false;
                radioButtonFacility.Checked = false;
                radioButtonNormal.Checked = false;
                if (value == Tools.LayerInfo.LayerCategory.Architecture)
                {
                    radioButtonArchitecture.Checked = true;
                }
                else if (value == Tools.LayerInfo.LayerCategory.Facility)
                {
                    radioButtonFacility.Checked = true;
                }
                else
                {
                    radioButtonNormal.Checked = true;
                }
                GC.KeepAlive(this);
            }
        }

        public string LayerName
        {
            get
            {
                var result = this.layerNameTextBox.Text;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Recording the value as lastLayerName means a later purpose change still treats
                // the name as generated and may replace it.
                this.layerNameTextBox.Text = value;
                lastLayerName = value;
            }
        }

        public string GroupName
        {
            get
            {
                // Returns null only when the box is empty and nobody has typed since the last set.
                // If the user cleared the text, the empty string is returned instead, so callers
                // can tell "leave as is" from "no group".
                if (string.IsNullOrEmpty(comboBoxWithHeadlineGroup.Text) && groupEdited == false)
                { return null; }

                var result = comboBoxWithHeadlineGroup.Text;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Setting the text raises TextChanged, which sets groupEdited. The flag must
                // therefore be reset after the assignment, not before it.
                comboBoxWithHeadlineGroup.Text = value;
                this.groupEdited = false;
            }
        }

        public string PurposeName
        {
            get
            {
                // Returns null when the purpose list is disabled (any category but facility) or
                // nothing is selected. It returns an empty string when the selected item is not a
                // PurposeInfo.
                if (comboBoxWithHeadlinePurpose.Enabled == false)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                if (comboBoxWithHeadlinePurpose.SelectedIndex < 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                
                var purposeInfo = comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Tools.PurposeInfo;
                if (purposeInfo == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }

                return purposeInfo.Name;
            }
            set
            {
                // An empty name clears the selection. Clearing the selection raises the
                // index-change handler like any other selection.
                if (string.IsNullOrEmpty(value))
                {
                    comboBoxWithHeadlinePurpose.SelectedIndex = -1;
                    GC.KeepAlive(this);
                    return;
                }

                // Searches by purpose name and takes the first match; items that are not
                // PurposeInfo are skipped. An unknown name clears the selection.
                for (int i = 0; i < comboBoxWithHeadlinePurpose.Items.Count; i++)
                {
                    var purposeInfo = comboBoxWithHeadlinePurpose.Items[i] as Tools.PurposeInfo;
                    if (purposeInfo == null)
                    { continue; }

                    if (purposeInfo.Name == value)
                    {
                        // Selecting the item raises SelectedIndexChanged. After the dialog is
                        // shown, that runs ChangedPurpose, which may rename the layer and
                        // overwrite the pens.
                        comboBoxWithHeadlinePurpose.SelectedIndex = i;

                        // The subset is applied only when the purpose's subset name exists in the
                        // loaded definitions. Otherwise whatever the index change left in place
                        // stays.
                        if (partsSubSetInfos != null && partsSubSetInfos.Infos.ContainsKey(purposeInfo.SubSetName))
                        {
                            PartsSubSetName = purposeInfo.SubSetName;
                        }
                        
                        return;
                    }
                }

                comboBoxWithHeadlinePurpose.SelectedIndex = -1;
                GC.KeepAlive(this);
            }
        }

        public string PartsSubSetName
        {
            get
            {
                // Note that this checks the purpose list, not the subset list. With any category
                // but facility the result is null, and with no valid selection it is the empty
                // string.
                if (comboBoxWithHeadlinePurpose.Enabled == false)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                if (comboBoxWithHeadlinePartsSubSet.SelectedObject != null)
                {
                    var partsSubSetInfo = comboBoxWithHeadlinePartsSubSet.SelectedObject as Tools.PartsSubSetInfo;
                    if (partsSubSetInfo != null)
                    {
                        GC.KeepAlive(this);
                        return partsSubSetInfo.Name;
                    }
                }
                return "";
            }
            set
            {
                // Selects the subset of that name; null, an empty or an unknown name clears the
                // selection.
                object selected = null;
                // Without a name, or without loaded items, selected stays null and the selection
                // is cleared.
                if (!string.IsNullOrEmpty(value) && comboBoxWithHeadlinePartsSubSet.Items != null)
                {
                    // Matching compares PartsSubSetInfo.Name, not the display key used in the
                    // list, because keys may carry a "(n)" suffix added by SetPartsSubSetComboBox.
                    foreach (object item in comboBoxWithHeadlinePartsSubSet.Items.Values)
                    {
                        var partsSubSetInfo = item as Tools.PartsSubSetInfo;
                        if (partsSubSetInfo != null && partsSubSetInfo.Name == value)
                        {
                            selected = partsSubSetInfo;
                            break;
                        }
                    }
                }
                comboBoxWithHeadlinePartsSubSet.SelectedObject = selected;
                GC.KeepAlive(this);
            }
        }

        public short PenColor
        {
            get
            {
                var result = this.colorComboBox.ColorNo;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.colorComboBox.ColorNo = value;
                GC.KeepAlive(this);
            }
        }
        
        public short PenWidth
        {
            get
            {
                var result = this.widthComboBox.WidthNo;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.widthComboBox.WidthNo = value;
                GC.KeepAlive(this);
            }
        }
        
        public short PenPattern
        {
            get
            {
                var result = this.patternComboBox.PatternNo;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.patternComboBox.PatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public short SinglePenWidth
        {
            get
            {
                // Returns 0 while the single-line box is disabled, whatever it still shows.
                var result = this.widthComboBoxSingle.Enabled == false ? 0 : this.widthComboBoxSingle.WidthNo;
                GC.KeepAlive(this);
                return (short)result;
            }
            set
            {
                this.widthComboBoxSingle.WidthNo = value;
                GC.KeepAlive(this);
            }
        }
        public short SinglePenPattern
        {
            get
            {
                // Returns 0 while disabled, in the same way as SinglePenWidth.
                var result = this.patternComboBoxSingle.Enabled == false ? 0 : this.patternComboBoxSingle.PatternNo;
                GC.KeepAlive(this);
                return (short)result;
            }
            set
            {
                this.patternComboBoxSingle.PatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public UInt32 CGColor
        {
            get
            {
                var result = cgColorComboBox.CGColor;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                cgColorComboBox.CGColor = value;
                GC.KeepAlive(this);
            }
        }

        public bool CGColorEmpty
        {
            get
            {
                var result = cgColorComboBox.CGColorEmpty;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                cgColorComboBox.CGColorEmpty = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Follows the three states of the matching check box. Checked returns the chosen colour
        /// number, unchecked returns 0 and indeterminate returns -1. The setter only changes the
        /// box and leaves the check box alone. The other print-design pen properties below work the
        /// same way with check boxes 2 to 5.
        /// </summary>
        public short PrintDesignPenColor
        {
            get
            {
                if (pdCheckBox1.CheckState == CheckState.Checked)
                {
                    var result = pdColorComboBox.ColorNo;
                    GC.KeepAlive(this);
                    return result;
                }
                else if (pdCheckBox1.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                pdColorComboBox.ColorNo = value;
                GC.KeepAlive(this);
            }
        }
        public short PrintDesignPenWidth
        {
            get
            {
                if (pdCheckBox2.CheckState == CheckState.Checked)
                {
                    var result = pdWidthComboBox.WidthNo;
                    GC.KeepAlive(this);
                    return result;
                }
                else if (pdCheckBox2.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                this.pdWidthComboBox.WidthNo = value;
                GC.KeepAlive(this);
            }
        }
        public short PrintDesignPenPattern
        {
            get
            {
                if (pdCheckBox3.CheckState == CheckState.Checked)
                {
                    var result = pdPatternComboBox.PatternNo;
                    GC.KeepAlive(this);
                    return result;
                }
                else if (pdCheckBox3.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                this.pdPatternComboBox.PatternNo = value;
                GC.KeepAlive(this);
            }
        }
        public short PrintDesignSinglePenWidth
        {
            get
            {
                if (pdCheckBox4.CheckState == CheckState.Checked)
                {
                    var result = pdWidthComboBoxSingle.WidthNo;
                    GC.KeepAlive(this);
                    return result;
                }
                else if (pdCheckBox4.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                this.pdWidthComboBoxSingle.WidthNo = value;
                GC.KeepAlive(this);
            }
        }
        public short PrintDesignSinglePenPattern
        {
            get
            {
                if (pdCheckBox5.CheckState == CheckState.Checked)
                {
                    var result = pdPatternComboBoxSingle.PatternNo;
                    GC.KeepAlive(this);
                    return result;
                }
                else if (pdCheckBox5.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                this.pdPatternComboBoxSingle.PatternNo = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Encodes the check box as 1 for checked, 0 for unchecked and -1 for indeterminate. This
        /// is the same code the value properties above use to mark "mixed" when several layers are
        /// edited at once.
        /// </summary>
        public int PrintDesignPenColorState
        {
            get
            {
                if (pdCheckBox1.CheckState == CheckState.Checked)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                else if (pdCheckBox1.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                // Only 1 and 0 map to a definite state; any other value, not just -1, makes the
                // box indeterminate. The four state properties that follow share this mapping.
                if (value == 1)
                {
                    pdCheckBox1.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    pdCheckBox1.CheckState = CheckState.Unchecked;
                }
                else
                {
                    pdCheckBox1.CheckState = CheckState.Indeterminate;
                }

                GC.KeepAlive(this); 
            }
        }
        public int PrintDesignPenWidthState
        {
            get
            {
                if (pdCheckBox2.CheckState == CheckState.Checked)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                else if (pdCheckBox2.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (value == 1)
                {
                    pdCheckBox2.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    pdCheckBox2.CheckState = CheckState.Unchecked;
                }
                else
                {
                    pdCheckBox2.CheckState = CheckState.Indeterminate;
                }

                GC.KeepAlive(this); 
            }
        }
        public int PrintDesignPenPatternState
        {
            get
            {
                if (pdCheckBox3.CheckState == CheckState.Checked)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                else if (pdCheckBox3.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (value == 1)
                {
                    pdCheckBox3.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    pdCheckBox3.CheckState = CheckState.Unchecked;
                }
                else
                {
                    pdCheckBox3.CheckState = CheckState.Indeterminate;
                }

                GC.KeepAlive(this); 
            }
        }
        public int PrintDesignSinglePenWidthState
        {
            get
            {
                if (pdCheckBox4.CheckState == CheckState.Checked)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                else if (pdCheckBox4.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (value == 1)
                {
                    pdCheckBox4.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    pdCheckBox4.CheckState = CheckState.Unchecked;
                }
                else
                {
                    pdCheckBox4.CheckState = CheckState.Indeterminate;
                }

                GC.KeepAlive(this); 
            }
        }
        public int PrintDesignSinglePenPatternState
        {
            get
            {
                if (pdCheckBox5.CheckState == CheckState.Checked)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                else if (pdCheckBox5.CheckState == CheckState.Unchecked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (value == 1)
                {
                    pdCheckBox5.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    pdCheckBox5.CheckState = CheckState.Unchecked;
                }
                else
                {
                    pdCheckBox5.CheckState = CheckState.Indeterminate;
                }

                GC.KeepAlive(this); 
            }
        }
        public bool IsUseNonSearchColor
        {
            get
            {
                var result = checkBoxNonSearch.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                checkBoxNonSearch.Checked = value;
                GC.KeepAlive(this);
            }
        }
        public short NonSearchColor
        {
            get
            {
                var result = colorComboBoxNonSearch.ColorNo;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // A value of 0 is replaced by the StaticSettings.NonSearchColor default, so 0
                // never reaches the box. Any other number, negative ones included, is used as
                // given.
                colorComboBoxNonSearch.ColorNo = value == 0 ? StaticSettings.NonSearchColor : value;
                GC.KeepAlive(this);
            }
        }
        public CheckState IsUseNonSearchColorState
        {
            get
            {
                var result = checkBoxNonSearch.CheckState;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Checked and unchecked go through the Checked property; only the indeterminate
                // case sets CheckState directly. Each change raises CheckedChanged, which enables
                // the colour box only when the state is fully checked.
                if (value == CheckState.Unchecked)
                {
                    checkBoxNonSearch.Checked = false;
                }
                else if (value == CheckState.Checked)
                {
                    checkBoxNonSearch.Checked = true;
                }
                else
                {
                    checkBoxNonSearch.CheckState = value;
                }
                GC.KeepAlive(this);
            }
        }

        public bool ViewportPrintDesign
        {
            get
            {
                // The mode is kept only as the group box caption. The getter is true only when the
                // caption equals the view-design text exactly, so editing either caption string
                // changes its result.
                var result = printDesignGroupBox.Text == "ビュー用デザイン";
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (value)
                {
                    printDesignGroupBox.Text = "ビュー用デザイン";
                }
                else
                {
                    printDesignGroupBox.Text = "レイアウト用デザイン";
                }
                GC.KeepAlive(this);
            }
        }

        public Tools.PartsSubSetInfos PartsSubSetInfos
        {
            set
            {
                // Stores the definitions and rebuilds the subset list right away. Passing null
                // keeps the old items but disables every subset lookup.
                partsSubSetInfos = value;
                SetPartsSubSetComboBox();
            }
        }
        /// <summary>
        /// The check-box state and the bool forms read and write the same control. The state form
        /// is there to carry the indeterminate value.
        /// </summary>
        public CheckState SearchPointCheckState
        {
            get
            {
                var result = checkBoxSearchPoint.CheckState;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                checkBoxSearchPoint.CheckState = value;
                GC.KeepAlive(this);
            }
        }
        public bool SearchPoint
        {
            get
            {
                var result = checkBoxSearchPoint.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                checkBoxSearchPoint.Checked = value;
                GC.KeepAlive(this);
            }
        }
        public CheckState HideOfCreateLayoutCheckState
        {
            get
            {
                var result = checkBoxHideLayout.CheckState;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                checkBoxHideLayout.CheckState = value;
                GC.KeepAlive(this);
            }
        }
        public bool HideOfCreateLayout
        {
            get
            {
                var result = checkBoxHideLayout.Checked;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                checkBoxHideLayout.Checked = value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        /// <summary>
        /// Puts a unique variant of baseName into the name box and marks it as generated. A null or
        /// empty baseName falls back to the purpose- or default-based overload.
        /// </summary>
        public void SetDefaultName(string baseName)
        {
            this.defaultLayerName = baseName;
            
            if (string.IsNullOrEmpty(baseName))
            {
                SetDefaultName();
                return;
            }

            var setName = baseName;

            if (UsedNames != null)
            {
                var integer = 2;
                // The name is numbered from 2 upward until one is unused. For example, if "Duct"
                // and "Duct(2)" are both taken, the loop tries "Duct(2)", then "Duct(3)", and
                // stops at "Duct(3)". No number is added when baseName itself is free.
                if (UsedNames.Contains(baseName))
                {
                    do
                    {
                        setName = baseName + string.Format(@"({0})", integer);
                        ++integer;
                    } while (UsedNames.Contains(setName));
                }
            }            
            
            layerNameTextBox.Text = setName;
            lastLayerName = setName;
        }

        /// <summary>
        /// When facility is selected and a purpose is chosen, the purpose name becomes the base.
        /// Otherwise the fixed new-layer name is used. Both are numbered the same way as in the
        /// other overload.
        /// </summary>
        public void SetDefaultName()
        {
            string setName;
            if (radioButtonFacility.Checked == true && comboBoxWithHeadlinePurpose.SelectedIndex >= 0)
            {
                // Guards the index against a list that has fewer items than the selection points
                // to; if the check fails, the fixed name is used.
                if (comboBoxWithHeadlinePurpose.SelectedIndex < comboBoxWithHeadlinePurpose.Items.Count)
                {
                    var purposeInfo = comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Tools.PurposeInfo;
                    if (purposeInfo != null)
                    {
                        setName = purposeInfo.Name;

                        if (UsedNames != null)
                        {
                            var integer = 2;
                            if (UsedNames.Contains(setName))
                            {
                                do
                                {
                                    setName = purposeInfo.Name + string.Format(@"({0})", integer);
                                    ++integer;
                                } while (UsedNames.Contains(setName));
                            }
                        }

                        layerNameTextBox.Text = setName;
                        lastLayerName = setName;
                        return;
                    }
                }
            }

            // The fallback numbers the fixed name directly inside the format string, so its suffix
            // matches the "(n)" form used elsewhere.
            setName = "新しいレイヤー";
            if (UsedNames != null)
            {
                var integer = 2;
                if (UsedNames.Contains(setName))
                {
                    do
                    {
                        setName = string.Format(@"新しいレイヤー({0})", integer);
                        ++integer;
                    } while (UsedNames.Contains(setName));
                }
            }   

            layerNameTextBox.Text = setName;
            lastLayerName = setName;
        }

        public void SetPartsSubSetSorter(IComparer sorter)
        {
            // The sorter orders the nodes of the subset tree list.
            this.comboBoxWithHeadlinePartsSubSet.TreeViewNodeSorter = sorter;
            GC.KeepAlive(this);
        }

        public void DisableCategory()
        {
            // Once disabled, the category can still be changed through the Category property, but
            // no longer by the user.
            radioButtonNormal.Enabled = false;
            radioButtonArchitecture.Enabled = false;
            radioButtonFacility.Enabled = false;
            GC.KeepAlive(this);
        }

        public void NoCancel()
        {
            // Disables every way to dismiss the dialog without OK: the Cancel button, the Esc key
            // via CancelButton and the window's close box. OnClosing blocks any other non-OK
            // close.
            cancelButton.Enabled = false;
            noCancel = true;
            this.CancelButton = null;
            this.ControlBox = false;
        }
        
        public void SetPurposes(Tools.PurposeInfos purposeInfos, Tools.PurposeOrder purposeOrder)
        {
            // Both arguments are dereferenced below, so neither may be null.
            this.purposeInfos = purposeInfos;
            this. purposeOrder = purposeOrder;

            // First the purposes named in the order list are added, in that order, skipping names
            // with no definition.
            for (var i = 0; i < purposeOrder.Count; ++i)
            {
                if (purposeInfos.Infos.ContainsKey(purposeOrder[i]))
                {
                    comboBoxWithHeadlinePurpose.Items.Add(purposeInfos.Infos[purposeOrder[i]]);
                }
            }

            // Purposes not named in the order list follow, in the order the dictionary enumerates
            // them.
            foreach (var purposeInfo in purposeInfos.Infos.Values)
            {
                if (purposeOrder.Contains(purposeInfo.Name) == false)
                {
                    comboBoxWithHeadlinePurpose.Items.Add(purposeInfo);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the dialog up for editing existing layers: with several layers the name is kept,
        /// single-line pens follow useSingle (not for architecture), and the print design box is
        /// only open when the edited masks have print designs.
        /// </summary>
        public void SetEditMode(bool editMode, bool multiSelect, int purposeType, bool isCategoryBuild, bool useSingle, bool isValidPrintDesign)
        {
            this.editMode = editMode;
            // With several layers selected, the name box is disabled. OnClosing then skips all
            // name, purpose and group checks.
            this.layerNameTextBox.Enabled = !multiSelect;
            // The facility flag is the inverse of isCategoryBuild. It only decides whether the
            // width and pattern labels carry the multi-line suffix.
            SetUseSingle(!isCategoryBuild, useSingle);
            this.printDesignGroupBox.Enabled = isValidPrintDesign;
            GC.KeepAlive(this);
        }

        private void SetUseSingle(bool facility, bool useSingle)
        {
            // Enables or disables the single-line width and pattern controls in both pen groups
            // together.
            this.label1.Enabled = useSingle;
            this.label2.Enabled = useSingle;
            this.widthComboBoxSingle.Enabled = useSingle;
            this.patternComboBoxSingle.Enabled = useSingle;

            pdCheckBox4.Enabled = useSingle;
            pdCheckBox5.Enabled = useSingle;
            // A single-line print-design box is enabled only when single-line use is on and its
            // own check box is fully checked. An indeterminate check box keeps it disabled.
            this.pdWidthComboBoxSingle.Enabled = useSingle && pdCheckBox4.CheckState == CheckState.Checked ? true : false;
            this.pdPatternComboBoxSingle.Enabled = useSingle && pdCheckBox5.CheckState == CheckState.Checked ? true : false;

            // Turning single-line use off also clears those four selections. A disabled box then
            // reads as 0 through SinglePenWidth and SinglePenPattern.
            if (useSingle == false)
            {
                this.widthComboBoxSingle.SelectedIndex = -1;
                this.patternComboBoxSingle.SelectedIndex = -1;
                this.pdWidthComboBoxSingle.SelectedIndex = -1;
                this.pdPatternComboBoxSingle.SelectedIndex = -1;
            }

            // The multi-line suffix is added to the width and pattern captions only when facility
            // and single-line use are both on; every other case restores the plain captions.
            if (facility == true && useSingle == true)
            {
                label4.Text = "太さ[複線]";
                label5.Text = "線種[複線]";
                pdCheckBox2.Text = "太さ[複線]";
                pdCheckBox3.Text = "線種[複線]";
            }
            else
            {
                label4.Text = "太さ";
                label5.Text = "線種";
                pdCheckBox2.Text = "太さ";
                pdCheckBox3.Text = "線種";
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 分類が[設備]と[建築]、[通常]を切り替えた時の処理
        /// </summary>
        private void ChangedCategory()
        {
            // While editMode is set, changing the category has no effect on the purpose list.
            if (editMode == false)
            {
                if (radioButtonFacility.Checked == true)
                {
                    // Acts only on the transition from disabled to enabled, so re-checking
                    // facility does not reset the purpose.
                    if (comboBoxWithHeadlinePurpose.Enabled == false)
                    {
                        comboBoxWithHeadlinePurpose.Enabled = true;
                        // When the index moves, the purpose refresh runs through the
                        // SelectedIndexChanged handler; otherwise ChangedPurpose is called
                        // directly, so the refresh happens once. An empty purpose list leaves
                        // nothing selected.
                        if (comboBoxWithHeadlinePurpose.SelectedIndex < 0 && comboBoxWithHeadlinePurpose.Items.Count > 0)
                        {
                            comboBoxWithHeadlinePurpose.SelectedIndex = 0;
                        }
                        else
                        {
                            ChangedPurpose();
                        }
                    }
                }
                else
                {
                    if (comboBoxWithHeadlinePurpose.Enabled == true)
                    {
                        comboBoxWithHeadlinePurpose.Enabled = false;
                        // When leaving facility, the selection is cleared so ChangedPurpose takes
                        // its no-purpose path. That path turns single-line use off and clears the
                        // subset.
                        if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0)
                        {
                            comboBoxWithHeadlinePurpose.SelectedIndex = -1;
                        }
                        else
                        {
                            ChangedPurpose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 用途を切り替えた時の処理
        /// </summary>
        private void ChangedPurpose()
        {
            // With a valid selection, the method derives the name, the pens and the enabled state
            // from the purpose. Otherwise it falls through to the reset at the bottom.
            if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0)
            {
                if (comboBoxWithHeadlinePurpose.SelectedIndex < comboBoxWithHeadlinePurpose.Items.Count)
                {
                    var purposeInfo = comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Tools.PurposeInfo;
                    // The name is regenerated only when it is empty, was never generated, or still
                    // equals the last generated name. A name the user typed is kept.
                    if (string.IsNullOrEmpty(lastLayerName) || string.IsNullOrEmpty(layerNameTextBox.Text) || lastLayerName == layerNameTextBox.Text)
                    {
                        var setLayerName = purposeInfo.Name;

                        // Numbered like SetDefaultName: if the purpose name and the name with
                        // "(2)" are both used, "(3)" is chosen.
                        if (UsedNames != null)
                        {
                            var integer = 2;
                            if (UsedNames.Contains(setLayerName))
                            {
                                do
                                {
                                    setLayerName = purposeInfo.Name + string.Format(@"({0})", integer);
                                    ++integer;
                                } while (UsedNames.Contains(setLayerName));
                            }
                        }

                        layerNameTextBox.Text = setLayerName;
                        lastLayerName = setLayerName;
                    }

                    // single starts as IsElectric and is cleared for pipe, busduct and rack
                    // subsets. isElcablePipe is taken after the pipe check and is further cleared
                    // for cable-pipe subsets. For example, an electric purpose whose subset is a
                    // cable pipe gives isElcablePipe false, which enables single-line pens, while
                    // single stays true, which disables the subset list. A non-electric purpose
                    // gives false for both, and an electric purpose with no known subset gives
                    // true for both.
                    var single = purposeInfo.IsElectric();
                    var isElcablePipe = single;

                    if (partsSubSetInfos != null
                        && partsSubSetInfos.Infos.ContainsKey(purposeInfo.SubSetName))
                    {
                        var subset = partsSubSetInfos.Infos[purposeInfo.SubSetName];
                        single &= !PartsSubSetFunctions.IsElPipe(subset, this.sheets);
                        isElcablePipe = single & !PartsSubSetFunctions.IsElCablePipe(subset, this.sheets);
                        single &= !PartsSubSetFunctions.IsElBusduct(subset, this.sheets);
                        single &= !PartsSubSetFunctions.IsElRack(subset, this.sheets);
                    }
                    // Single-line pens are offered unless isElcablePipe is true; the facility flag
                    // is always true here.
                    this.SetUseSingle(true, !isElcablePipe);

                    // The purpose's pens overwrite both the normal and the print-design boxes. The
                    // two multi-line pattern boxes are not set from the purpose.
                    colorComboBox.ColorNo = purposeInfo.PenColor;
                    widthComboBox.WidthNo = purposeInfo.PenWidth;
                    widthComboBoxSingle.WidthNo = purposeInfo.SinglePenWidth;
                    patternComboBoxSingle.PatternNo = purposeInfo.SinglePenPattern;
                    pdColorComboBox.ColorNo = purposeInfo.PenColor;
                    pdWidthComboBox.WidthNo = purposeInfo.PenWidth;
                    pdWidthComboBoxSingle.WidthNo = purposeInfo.SinglePenWidth;
                    pdPatternComboBoxSingle.PatternNo = purposeInfo.SinglePenPattern;

                    // The subset list is editable only when single ended up false.
                    comboBoxWithHeadlinePartsSubSet.Enabled = !single;
                    labelSubSet.Enabled = !single;
                    // The list is rebuilt before the subset is chosen, so the purpose's subset can
                    // be found among fresh items; an unknown subset name leaves nothing selected.
                    this.SetPartsSubSetComboBox();
                    PartsSubSetName = purposeInfo.SubSetName;
                    return;
                }
            }
            // The no-purpose path turns single-line use off, which clears those boxes, and it
            // disables and clears the subset.
            this.SetUseSingle(false, false);

            comboBoxWithHeadlinePartsSubSet.Enabled = false;
            labelSubSet.Enabled = false;
            PartsSubSetName = null;
        }

        /// <summary>
        /// Builds the display map from subset key to subset definition in the order the dictionary
        /// enumerates them. Nothing happens when no definitions are loaded.
        /// </summary>
        private void SetPartsSubSetComboBox()
        {
            if (partsSubSetInfos != null)
            {
                var items = new Dictionary<string, object>();

                foreach (var info in partsSubSetInfos.Infos.Values)
                {
                    var key = PartsSubSetFunctions.GetSubsetKey(info, this.sheets);

                    if (items.ContainsKey(key) == false)
                    {
                        // The first definition with a given key keeps the bare key.
                        items[key] = info;
                    }
                    else
                    {
                        // Later duplicates get the first free suffix from "(0)" to "(99)". For
                        // example, a third "A" becomes "A(1)" after "A(0)". If all 100 suffixes
                        // are taken, the definition is not added to the list.
                        for (int i = 0; i < 100; i++)
                        {
                            if (items.ContainsKey(key + "(" + i + ")") == false)
                            {
                                items[key + "(" + i + ")"] = info;
                                break;
                            }
                        }
                    }
                }

                // The new map replaces the list's items as a whole.
                comboBoxWithHeadlinePartsSubSet.Items = items;
                GC.KeepAlive(this);
            }
        }
        
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs first, and its outcome is then overwritten in each branch below.
            base.OnClosing(e);

            if (this.DialogResult != DialogResult.OK)
            {
                // A close without OK goes through unless NoCancel was called; with it, every such
                // close is refused.
                e.Cancel = noCancel;
                GC.KeepAlive(this);
                return;
            }

            if (layerNameTextBox.Enabled == false)
            {
                // With the name box disabled (several layers selected), no checks run at all and
                // OK always closes.
                e.Cancel = false;
                GC.KeepAlive(this);
                return;
            }

            var notUseChar = ValleLia.Drawing.Layers.NotUseChars;
            var message = string.Empty;
            // Only the first name problem found is reported: empty, then forbidden characters,
            // then an existing name.
            if (string.IsNullOrEmpty(layerNameTextBox.Text))
            {
                message = "レイヤー名を入力してください。";
            }
            else if (layerNameTextBox.Text.IndexOfAny(notUseChar) >= 0)
            {
                // The message lists every forbidden character followed by a space, not just the
                // ones found in the name.
                for (int i = 0; i < notUseChar.Length; ++i)
                {
                    message += notUseChar[i] + @" ";
                }
                message += "は使用できません。";
            }
            else if (UsedNames != null && UsedNames.Contains(layerNameTextBox.Text))
            {
                message = "入力されたレイヤー名は既に作成されています。";
            }

            // These checks run after the name checks and overwrite the message. The group check
            // comes last and wins if several problems occur, so only one message is ever shown.
            if (radioButtonFacility.Checked && string.IsNullOrEmpty(PurposeName))
            {
                message = "用途が選択されていません。";
            }

            if (comboBoxWithHeadlineGroup.Text.IndexOf('\\') >= 0)
            {
                message = "グループ名に「\\」は使用できません。";
            }

            // Any message keeps the dialog open after a warning box; otherwise the close is
            // allowed.
            if (string.IsNullOrEmpty(message) == false)
            {
                ValleLia.Application.MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }

            GC.KeepAlive(this);
        }

        protected override void OnShown(EventArgs e)
        {
            // From now on, purpose changes run the full ChangedPurpose logic. The layout is
            // therefore settled once the dialog is visible.
            this.cancelEvent = false;
        }

        /// <summary>
        /// CheckedChanged fires for the radio being unchecked as well as for the one being checked.
        /// Reacting only to the newly checked radio runs ChangedCategory once per switch; the two
        /// handlers below do the same.
        /// </summary>
        private void radioButtonFacility_CheckedChanged(object sender, EventArgs e)
        {
            if(radioButtonFacility.Checked)
            {
                ChangedCategory();
            }
        }

        private void radioButtonNormal_CheckedChanged(object sender, EventArgs e)
        {
            if(radioButtonNormal.Checked)
            {
                ChangedCategory();
            }
        }

        private void radioButtonArchitecture_CheckedChanged(object sender, EventArgs e)
        {
            if(radioButtonArchitecture.Checked)
            {
                ChangedCategory();
            }
        }

        
        private void comboBoxWithHeadlineGroup_TextChanged(object sender, EventArgs e)
        {
            // Fires for any text change, including one made by the GroupName setter, which resets
            // the flag afterwards.
            groupEdited = true;
        }

        private void comboBoxWithHeadlinePurpose_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Before the dialog is shown, only enablement is derived from the purpose, using the
            // same single and isElcablePipe rules as ChangedPurpose. The name and pens the caller
            // loaded are left alone.
            if (this.cancelEvent == true)
            {
                // Reads the item at the new index directly.
                var purposeInfo = comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Tools.PurposeInfo;
                if (purposeInfo != null)
                {
                    var single = purposeInfo.IsElectric();
                    bool isElcablePipe = single;

                    if (partsSubSetInfos != null
                        && partsSubSetInfos.Infos.ContainsKey(purposeInfo.SubSetName))
                    {
                        var subset = partsSubSetInfos.Infos[purposeInfo.SubSetName];
                        single &= !PartsSubSetFunctions.IsElPipe(subset, this.sheets);
                        isElcablePipe = single & !PartsSubSetFunctions.IsElCablePipe(subset, this.sheets);
                        single &= !PartsSubSetFunctions.IsElBusduct(subset, this.sheets);
                        single &= !PartsSubSetFunctions.IsElRack(subset, this.sheets);
                    }
                    comboBoxWithHeadlinePartsSubSet.Enabled = !single;
                    labelSubSet.Enabled = !single;
                    this.SetUseSingle(true, !isElcablePipe);
                }
            }
            else
            {
                // After the dialog is shown, every purpose change goes through ChangedPurpose,
                // including a cleared selection.
                this.ChangedPurpose();
            }
        }
        #region "Color"
        private void colorComboBox_SelectedColorChanged(object sender, EventArgs e)
        {
            // Keeps the shading-colour box's layer colour in step with the chosen pen colour.
            short colorNo = colorComboBox.ColorNo;

            // A negative colour number, such as an unset or mixed selection, gives a layer shading
            // colour of 0.
            if (colorNo < 0)
            {
                cgColorComboBox.LayerCGColor = 0;
            }
            else
            {
                // A colour number that is not a valid shading index falls back to entry 1.
                if (ColorSettings.ShadingColors.IsEnableIndex(colorNo) == false)
                {
                    colorNo = 1;
                }

                var settingColor = ColorSettings.ShadingColors[colorNo];
                // The ARGB value is stored as uint. For example, opaque red has ToArgb() equal to
                // -65536, which becomes 0xFFFF0000.
                cgColorComboBox.LayerCGColor = (uint)settingColor.Color.ToArgb();
            }
            GC.KeepAlive(this);
        }
        #endregion


        private void pdCheckBox1_CheckStateChanged(object sender, EventArgs e)
        {
            // The colour box is usable only when its check box is fully checked; unchecked and
            // indeterminate both disable it. Handlers 2 to 5 below apply the same rule to the
            // width and pattern boxes.
            pdColorComboBox.Enabled = pdCheckBox1.CheckState == CheckState.Checked ? true : false;

            GC.KeepAlive(this);
        }

        private void pdCheckBox2_CheckStateChanged(object sender, EventArgs e)
        {
            pdWidthComboBox.Enabled = pdCheckBox2.CheckState == CheckState.Checked ? true : false;

            GC.KeepAlive(this);
        }

        private void pdCheckBox3_CheckStateChanged(object sender, EventArgs e)
        {
            pdPatternComboBox.Enabled = pdCheckBox3.CheckState == CheckState.Checked ? true : false;

            GC.KeepAlive(this);
        }

        private void pdCheckBox4_CheckStateChanged(object sender, EventArgs e)
        {
            pdWidthComboBoxSingle.Enabled = pdCheckBox4.CheckState == CheckState.Checked ? true : false;

            GC.KeepAlive(this);
        }

        private void pdCheckBox5_CheckStateChanged(object sender, EventArgs e)
        {
            pdPatternComboBoxSingle.Enabled = pdCheckBox5.CheckState == CheckState.Checked ? true : false;

            GC.KeepAlive(this);
        }
        private void CheckBoxNonSearch_CheckedChanged(object sender, EventArgs e)
        {
            // As with the print-design check boxes, an indeterminate state disables the colour
            // box.
            colorComboBoxNonSearch.Enabled = checkBoxNonSearch.CheckState == CheckState.Checked;
            GC.KeepAlive(this);
        }
    }
}
