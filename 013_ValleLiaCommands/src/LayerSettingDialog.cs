/*
 * Backs a modal dialog that creates or edits a drawing layer's name, category, group, facility
 * purpose, parts subset, pens, print design and search flags. Callers fill the lists (GroupNames,
 * Purposes, PartsSubSetDic and the colour, width and pattern tables) and the current values
 * through properties. They may call SetDefaultName, SetEditMode, DisableCategory, NoCancel or
 * ChangeExternalLayerDialog, show the dialog, then read the same properties back after OK. Picking
 * the facility category enables the purpose list, and ChangedPurpose copies the chosen purpose's
 * name, pens and subset into the other controls. The purpose list's selection event is ignored
 * until OnShown clears cancelEvent, so values set before showing are kept, and OnClosing validates
 * the input on OK.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using static ValleLia.Drawing.Layer;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CheckBox = ValleLia.Forms.Controls.CheckBox;
using Label = ValleLia.Forms.Controls.Label;
using Container = System.ComponentModel.Container;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
    public partial class LayerSettingDialog : Form
    {
        private ValueBox layerNameTextBox;

        private ColorComboBox colorComboBox;

        private WidthComboBox widthComboBox;

        private PatternComboBox patternComboBox;

        private Button okButton;

        private Button cancelButton;

        /// <summary>
        /// Items are Purpose objects; the selected index drives PurposeID, SetDefaultName() and
        /// ChangedPurpose.
        /// </summary>
        private ValueBox comboBoxWithHeadlinePurpose;

        /// <summary>
        /// Single-line pattern; only used while SetUseSingle has enabled it, and SinglePenPattern
        /// reads 0 whenever it is disabled.
        /// </summary>
        private PatternComboBox patternComboBoxSingle;

        private WidthComboBox widthComboBoxSingle;

        /// <summary>
        /// Editable drop-down, so GroupName returns free text as well as listed names.
        /// </summary>
        private ValueBox comboBoxWithHeadlineGroup;

        private FlatRadioButton radioButtonNormal;

        private FlatRadioButton radioButtonFacility;

        private FlatRadioButton radioButtonArchitecture;

        /// <summary>
        /// Tree-shaped list whose Items map a display path to a PartsSubSet, built by
        /// SetPartsSubSetComboBox.
        /// </summary>
        private ObjectTreeComboBox comboBoxWithHeadlinePartsSubSet;

        private GroupBox groupBox1;

        private GroupBox printDesignGroupBox;

        /// <summary>
        /// pdCheckBox1 to pdCheckBox5 are three-state boxes for the print design's colour, width,
        /// pattern, single-line width and single-line pattern, in that order. Each enables its own
        /// combo box only while Checked, and each decides what the matching PrintDesign getter
        /// returns.
        /// </summary>
        private CheckBox pdCheckBox5;

        private CheckBox pdCheckBox4;

        private WidthComboBox pdWidthComboBox;

        private PatternComboBox pdPatternComboBox;

        private PatternComboBox pdPatternComboBoxSingle;

        private ColorComboBox pdColorComboBox;

        private WidthComboBox pdWidthComboBoxSingle;

        private CheckBox pdCheckBox3;

        private CheckBox pdCheckBox2;

        private CheckBox pdCheckBox1;

        private CGColorComboBox cgColorComboBox;

        private CheckBox checkBoxSearchPoint;

        private CheckBox checkBoxHideLayout;

        private Label labelHideLayout;

        /// <summary>
        /// The three override boxes are driven by the pd check boxes' handlers, so their states
        /// follow the pd boxes unless they are set afterwards.
        /// </summary>
        private CheckBox checkBoxOverrideOfColor;

        private ColorComboBox colorComboBoxNonSearch;

        private CheckBox checkBoxNonSearch;

        private Label labelOverride;

        private CheckBox checkBoxOverrideOfPattern;

        private CheckBox checkBoxOverrideOfWidth;

        private Container components;

        /// <summary>
        /// True from construction until OnShown; while true the purpose list's SelectedIndexChanged
        /// handler does not run ChangedPurpose, so preset values are not overwritten.
        /// </summary>
        private bool cancelEvent;

        /// <summary>
        /// Records the base name last given to SetDefaultName(string), including null or empty.
        /// </summary>
        private string defaultLayerName;

        /// <summary>
        /// The name the dialog itself last put in the name box. ChangedPurpose compares it with the
        /// box to tell whether the user has typed over the automatic name.
        /// </summary>
        private string lastLayerName;

        /// <summary>
        /// Set by NoCancel; OnClosing copies it into e.Cancel for any close whose result is not OK.
        /// </summary>
        private bool noCancel;

        /// <summary>
        /// Tells GroupName whether an empty group box was left empty by the user or never touched
        /// since the last GroupName assignment.
        /// </summary>
        private bool groupEdited;

        /// <summary>
        /// Set by SetEditMode; while true ChangedCategory does nothing, so switching category keeps
        /// the purpose and pens.
        /// </summary>
        private bool editMode;

        private List<Purpose> purposes;

        /// <summary>
        /// When true, ChangedPurpose still updates lastLayerName but leaves the name box alone.
        /// </summary>
        private bool noChangeDefaultLayerName;

        /// <summary>
        /// Names that OnClosing rejects and that the default-name methods avoid by appending a
        /// number; null turns both checks off.
        /// </summary>
        public StringCollection UsedNames;

        /// <summary>
        /// Assigning this field directly does not rebuild the subset list; the PartsSubSetDic
        /// property setter does.
        /// </summary>
        public Dictionary<uint, PartsSubSet> partsSubSetDic;

        public bool purposeMode;

        public List<string> GroupNames
        {
            set
            {
                // Appends without clearing, so assigning the property twice lists the names twice.
                foreach (string item in value)
                {
                    comboBoxWithHeadlineGroup.Items.Add(item);
                }
                // The fixed no-group entry is added once, at the end, only if the supplied names
                // do not already contain it.
                string text = "グループ未設定";
                if (!comboBoxWithHeadlineGroup.Items.Contains(text))
                {
                    string noGroupText = "グループ未設定";
                    comboBoxWithHeadlineGroup.Items.Add(noGroupText);
                }
            }
        }

        public List<Purpose> Purposes
        {
            set
            {
                // Clearing first means a repeated assignment replaces the list instead of
                // extending it.
                purposes = value;
                comboBoxWithHeadlinePurpose.Items.Clear();
                foreach (Purpose item in value)
                {
                    comboBoxWithHeadlinePurpose.Items.Add(item);
                }
            }
        }

        public Dictionary<uint, PartsSubSet> PartsSubSetDic
        {
            get
            {
                return partsSubSetDic;
            }
            set
            {
                // Rebuilding the list right away keeps the tree in step with the dictionary the
                // property now returns.
                partsSubSetDic = value;
                SetPartsSubSetComboBox();
            }
        }

        public Colors Colors
        {
            get
            {
                return colorComboBox.Colors;
            }
            set
            {
                colorComboBox.Colors = value;
            }
        }

        public Widths Widths
        {
            get
            {
                return widthComboBox.Widths;
            }
            set
            {
                // One table feeds both the main and the single-line width boxes; the getter reads
                // only the main one.
                widthComboBox.Widths = value;
                widthComboBoxSingle.Widths = value;
            }
        }

        public PatternsEx Patterns
        {
            get
            {
                return patternComboBox.Patterns;
            }
            set
            {
                // Same sharing as Widths: main and single-line pattern boxes use one table.
                patternComboBox.Patterns = value;
                patternComboBoxSingle.Patterns = value;
            }
        }

        public Colors PrintDesignColors
        {
            get
            {
                return pdColorComboBox.Colors;
            }
            set
            {
                pdColorComboBox.Colors = value;
            }
        }

        public Widths PrintDesignWidths
        {
            get
            {
                return pdWidthComboBox.Widths;
            }
            set
            {
                // The print-design width boxes share one table, as the main ones do.
                pdWidthComboBox.Widths = value;
                pdWidthComboBoxSingle.Widths = value;
            }
        }

        public PatternsEx PrintDesignPatterns
        {
            get
            {
                return pdPatternComboBox.Patterns;
            }
            set
            {
                pdPatternComboBox.Patterns = value;
                pdPatternComboBoxSingle.Patterns = value;
            }
        }

        public Colors NonSearchColors
        {
            get
            {
                return colorComboBoxNonSearch.Colors;
            }
            set
            {
                colorComboBoxNonSearch.Colors = value;
            }
        }

        public LayerCategory Category
        {
            get
            {
                // Architecture is tested before Facility, and Normal is the fallback when no
                // button is checked.
                if (radioButtonArchitecture.Checked)
                {
                    return LayerCategory.Architecture;
                }
                if (radioButtonFacility.Checked)
                {
                    return LayerCategory.Facility;
                }
                return LayerCategory.Normal;
            }
            set
            {
                // All three are cleared first so exactly one ends up checked. Each button that
                // becomes checked runs its CheckedChanged handler, which calls ChangedCategory.
                radioButtonArchitecture.Checked = false;
                radioButtonFacility.Checked = false;
                radioButtonNormal.Checked = false;
                if (value == LayerCategory.Architecture)
                {
                    radioButtonArchitecture.Checked = true;
                }
                else if (value == LayerCategory.Facility)
                {
                    radioButtonFacility.Checked = true;
                }
                else
                {
                    radioButtonNormal.Checked = true;
                }
            }
        }

        public string LayerName
        {
            get
            {
                return layerNameTextBox.Text;
            }
            set
            {
                layerNameTextBox.Text = value;
                // Recording the value makes ChangedPurpose treat it as an automatic name, so a
                // later purpose pick may replace it.
                lastLayerName = value;
            }
        }

        public string GroupName
        {
            get
            {
                // Null means "group never touched and empty", while an empty string comes back
                // when the user emptied the box.
                if (string.IsNullOrEmpty(comboBoxWithHeadlineGroup.Text) && !groupEdited)
                {
                    return null;
                }
                return comboBoxWithHeadlineGroup.Text;
            }
            set
            {
                comboBoxWithHeadlineGroup.Text = value;
                // Cleared after the Text assignment, because that assignment can run the
                // TextChanged handler, which sets the flag.
                groupEdited = false;
            }
        }

        public uint PurposeID
        {
            get
            {
                // A disabled purpose list (no facility category, or an edit without a shared
                // purpose) reads as no purpose, 0.
                if (!comboBoxWithHeadlinePurpose.Enabled)
                {
                    return 0u;
                }
                if (comboBoxWithHeadlinePurpose.SelectedIndex < 0)
                {
                    return 0u;
                }
                Purpose purpose = comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Purpose;
                if (purpose == null)
                {
                    return 0u;
                }
                return purpose.ID;
            }
            set
            {
                // 0 is the no-purpose value, so it clears the selection rather than searching for
                // ID 0.
                if (value == 0)
                {
                    comboBoxWithHeadlinePurpose.SelectedIndex = -1;
                    return;
                }
                for (int i = 0; i < comboBoxWithHeadlinePurpose.Items.Count; i++)
                {
                    Purpose purpose = comboBoxWithHeadlinePurpose.Items[i] as Purpose;
                    if (purpose != null && purpose.ID == value)
                    {
                        comboBoxWithHeadlinePurpose.SelectedIndex = i;
                        // Before the dialog is shown the selection event does not reach
                        // ChangedPurpose, so the purpose's subset is applied here, but only when
                        // the dictionary holds that subset ID.
                        if (PartsSubSetDic != null && PartsSubSetDic.ContainsKey(purpose.SubSetID))
                        {
                            PartsSubSetID = purpose.SubSetID;
                        }
                        return;
                    }
                }
                // An ID not present in the list leaves nothing selected.
                comboBoxWithHeadlinePurpose.SelectedIndex = -1;
            }
        }

        public uint PartsSubSetID
        {
            get
            {
                // Gated by the purpose list, not the subset list, so with no enabled purpose the
                // subset reads 0 whatever is selected.
                if (!comboBoxWithHeadlinePurpose.Enabled)
                {
                    return 0u;
                }
                if (comboBoxWithHeadlinePartsSubSet.SelectedObject != null)
                {
                    PartsSubSet partsSubSet = comboBoxWithHeadlinePartsSubSet.SelectedObject as PartsSubSet;
                    if (partsSubSet != null)
                    {
                        return partsSubSet.ID;
                    }
                }
                return 0u;
            }
            set
            {
                // Selects the listed subset with that ID; 0 or an ID not listed clears the choice.
                string path = string.Empty;
                // Items are the path-to-subset pairs from SetPartsSubSetComboBox; the first
                // matching ID wins.
                foreach (KeyValuePair<string, object> item in comboBoxWithHeadlinePartsSubSet.Items)
                {
                    PartsSubSet partsSubSet = item.Value as PartsSubSet;
                    if (value != 0 && partsSubSet != null && partsSubSet.ID == value)
                    {
                        path = item.Key;
                        break;
                    }
                }
                comboBoxWithHeadlinePartsSubSet.SelectedPath = path;
            }
        }

        public short PenColor
        {
            get
            {
                return colorComboBox.ColorNo;
            }
            set
            {
                colorComboBox.ColorNo = value;
            }
        }

        public short PenWidth
        {
            get
            {
                return widthComboBox.WidthNo;
            }
            set
            {
                widthComboBox.WidthNo = value;
            }
        }

        public short PenPattern
        {
            get
            {
                // PatternNo is narrowed to short here and in the other pattern getters.
                return (short)patternComboBox.PatternNo;
            }
            set
            {
                patternComboBox.PatternNo = value;
            }
        }

        public short SinglePenWidth
        {
            get
            {
                int widthNo = 0;
                // A disabled single-line box reports 0, so a layer without single-line pens never
                // returns a stale selection.
                if (widthComboBoxSingle.Enabled)
                {
                    widthNo = widthComboBoxSingle.WidthNo;
                }
                return (short)widthNo;
            }
            set
            {
                widthComboBoxSingle.WidthNo = value;
            }
        }

        public short SinglePenPattern
        {
            get
            {
                int patternNo = 0;
                if (patternComboBoxSingle.Enabled)
                {
                    patternNo = patternComboBoxSingle.PatternNo;
                }
                return (short)patternNo;
            }
            set
            {
                patternComboBoxSingle.PatternNo = value;
            }
        }

        public uint CGColor
        {
            get
            {
                return cgColorComboBox.CGColor;
            }
            set
            {
                cgColorComboBox.CGColor = value;
            }
        }

        public bool CGColorEmpty
        {
            get
            {
                return cgColorComboBox.CGColorEmpty;
            }
            set
            {
                cgColorComboBox.CGColorEmpty = value;
            }
        }

        public short PrintDesignPenColor
        {
            get
            {
                // The check box state is folded into the value: Checked gives the combo's colour,
                // Unchecked 0 and Indeterminate -1. The other four PrintDesign pen getters use the
                // same rule with their own boxes.
                if (pdCheckBox1.CheckState == CheckState.Checked)
                {
                    return pdColorComboBox.ColorNo;
                }
                if (pdCheckBox1.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // Sets only the combo; the check box state comes from PrintDesignPenColorState.
                pdColorComboBox.ColorNo = value;
            }
        }

        public short PrintDesignPenWidth
        {
            get
            {
                if (pdCheckBox2.CheckState == CheckState.Checked)
                {
                    return pdWidthComboBox.WidthNo;
                }
                if (pdCheckBox2.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                pdWidthComboBox.WidthNo = value;
            }
        }

        public short PrintDesignPenPattern
        {
            get
            {
                if (pdCheckBox3.CheckState == CheckState.Checked)
                {
                    return (short)pdPatternComboBox.PatternNo;
                }
                if (pdCheckBox3.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                pdPatternComboBox.PatternNo = value;
            }
        }

        public short PrintDesignSinglePenWidth
        {
            get
            {
                if (pdCheckBox4.CheckState == CheckState.Checked)
                {
                    return pdWidthComboBoxSingle.WidthNo;
                }
                if (pdCheckBox4.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                pdWidthComboBoxSingle.WidthNo = value;
            }
        }

        public short PrintDesignSinglePenPattern
        {
            get
            {
                if (pdCheckBox5.CheckState == CheckState.Checked)
                {
                    return (short)pdPatternComboBoxSingle.PatternNo;
                }
                if (pdCheckBox5.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                pdPatternComboBoxSingle.PatternNo = value;
            }
        }

        public int PrintDesignPenColorState
        {
            get
            {
                if (pdCheckBox1.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (pdCheckBox1.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // 1 maps to Checked and 0 to Unchecked; any other value, such as -1 or 5, gives
                // Indeterminate. The state change runs pdCheckBox1_CheckStateChanged, which copies
                // the state onto the colour override box.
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
            }
        }

        public int PrintDesignPenWidthState
        {
            get
            {
                if (pdCheckBox2.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (pdCheckBox2.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // Changing this state runs pdCheckBox2_CheckStateChanged, which resets the width
                // override box from pdCheckBox2 and pdCheckBox4.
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
            }
        }

        public int PrintDesignPenPatternState
        {
            get
            {
                if (pdCheckBox3.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (pdCheckBox3.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // Changing this state resets the pattern override box from pdCheckBox3 and
                // pdCheckBox5.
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
            }
        }

        public int PrintDesignSinglePenWidthState
        {
            get
            {
                if (pdCheckBox4.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (pdCheckBox4.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // Shares the width override box with pdCheckBox2, so setting either may change
                // that override.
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
            }
        }

        public int PrintDesignSinglePenPatternState
        {
            get
            {
                if (pdCheckBox5.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (pdCheckBox5.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // Shares the pattern override box with pdCheckBox3.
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
            }
        }

        public bool IsUseNonSearchColor
        {
            get
            {
                return checkBoxNonSearch.Checked;
            }
            set
            {
                checkBoxNonSearch.Checked = value;
            }
        }

        public short NonSearchColor
        {
            get
            {
                return colorComboBoxNonSearch.ColorNo;
            }
            set
            {
                // 0 is never stored: it is replaced by StaticSettings.NonSearchColor, so the
                // getter never returns 0 after a 0 was set.
                if (value == 0)
                {
                    colorComboBoxNonSearch.ColorNo = StaticSettings.NonSearchColor;
                }
                else
                {
                    colorComboBoxNonSearch.ColorNo = value;
                }
            }
        }

        public CheckState IsUseNonSearchColorState
        {
            get
            {
                return checkBoxNonSearch.CheckState;
            }
            set
            {
                // Checked and Unchecked go through the Checked property; Indeterminate is assigned
                // as a state directly.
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
            }
        }

        public int PrintDesignOverrideOfColorState
        {
            get
            {
                if (checkBoxOverrideOfColor.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (checkBoxOverrideOfColor.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                // Set these override states after the PrintDesign pen states. The pd box handlers
                // rewrite the override boxes, so an override set earlier would be lost, e.g.
                // PrintDesignPenColorState = 1 would overwrite an override of 0 with Checked.
                if (value == 1)
                {
                    checkBoxOverrideOfColor.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    checkBoxOverrideOfColor.CheckState = CheckState.Unchecked;
                }
                else
                {
                    checkBoxOverrideOfColor.CheckState = CheckState.Indeterminate;
                }
            }
        }

        public int PrintDesignOverrideOfWidthState
        {
            get
            {
                if (checkBoxOverrideOfWidth.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (checkBoxOverrideOfWidth.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                if (value == 1)
                {
                    checkBoxOverrideOfWidth.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    checkBoxOverrideOfWidth.CheckState = CheckState.Unchecked;
                }
                else
                {
                    checkBoxOverrideOfWidth.CheckState = CheckState.Indeterminate;
                }
            }
        }

        public int PrintDesignOverrideOfPatternState
        {
            get
            {
                if (checkBoxOverrideOfPattern.CheckState == CheckState.Checked)
                {
                    return 1;
                }
                if (checkBoxOverrideOfPattern.CheckState == CheckState.Unchecked)
                {
                    return 0;
                }
                return -1;
            }
            set
            {
                if (value == 1)
                {
                    checkBoxOverrideOfPattern.CheckState = CheckState.Checked;
                }
                else if (value == 0)
                {
                    checkBoxOverrideOfPattern.CheckState = CheckState.Unchecked;
                }
                else
                {
                    checkBoxOverrideOfPattern.CheckState = CheckState.Indeterminate;
                }
            }
        }

        public bool ViewportPrintDesign
        {
            get
            {
                // The flag lives only in the group box caption; any other caption, including the
                // one from resources, reads as false.
                string text = "ビュー用デザイン";
                return printDesignGroupBox.Text == text;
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
            }
        }

        public CheckState SearchPointCheckState
        {
            get
            {
                return checkBoxSearchPoint.CheckState;
            }
            set
            {
                checkBoxSearchPoint.CheckState = value;
            }
        }

        public bool SearchPoint
        {
            get
            {
                return checkBoxSearchPoint.Checked;
            }
            set
            {
                checkBoxSearchPoint.Checked = value;
            }
        }

        public CheckState HideOfCreateLayoutCheckState
        {
            get
            {
                return checkBoxHideLayout.CheckState;
            }
            set
            {
                checkBoxHideLayout.CheckState = value;
            }
        }

        public bool HideOfCreateLayout
        {
            get
            {
                return checkBoxHideLayout.Checked;
            }
            set
            {
                checkBoxHideLayout.Checked = value;
            }
        }

        public string HideOfCreateLayoutText
        {
            set
            {
                // Write-only; the label's text is not read back anywhere in the dialog.
                labelHideLayout.Text = value;
            }
        }

        public bool NoChangeDefaultLayerName
        {
            get
            {
                return noChangeDefaultLayerName;
            }
            set
            {
                noChangeDefaultLayerName = value;
            }
        }

        public LayerSettingDialog()
        {
            // Stays false if any step throws, so the finally block disposes the half-built form
            // before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                InitializeComponent();
                // Overrides the None border that InitializeComponent sets at its end.
                FormBorderStyle = FormBorderStyle.FixedSingle;

                Application.DpiHelper.SetupDefaultFont(this);
                // Blocks ChangedPurpose from the purpose list's event until OnShown.
                cancelEvent = true;
                groupEdited = false;
                editMode = false;
                // Runs the colour handler once so cgColorComboBox.LayerCGColor matches the initial
                // colour number before any user change.
                colorComboBox_SelectedColorChanged(null, null);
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
        /// Builds the controls, takes their texts and positions from the form's resources, and
        /// wires the handlers. radioButtonNormal and all five pd boxes are checked before their
        /// handlers are attached, so no handler runs here and all pd combos start enabled. The
        /// suspend and resume calls batch the layout work.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LayerSettingDialog));
            okButton = new Button();
            cancelButton = new Button();
            radioButtonNormal = new FlatRadioButton();
            radioButtonFacility = new FlatRadioButton();
            radioButtonArchitecture = new FlatRadioButton();
            groupBox1 = new GroupBox();
            cgColorComboBox = new CGColorComboBox();
            colorComboBox = new ColorComboBox();
            widthComboBox = new WidthComboBox();
            patternComboBox = new PatternComboBox();
            patternComboBoxSingle = new PatternComboBox();
            widthComboBoxSingle = new WidthComboBox();
            printDesignGroupBox = new GroupBox();
            checkBoxOverrideOfPattern = new CheckBox();
            checkBoxOverrideOfWidth = new CheckBox();
            labelOverride = new Label();
            checkBoxOverrideOfColor = new CheckBox();
            pdCheckBox5 = new CheckBox();
            pdCheckBox4 = new CheckBox();
            pdWidthComboBox = new WidthComboBox();
            pdPatternComboBox = new PatternComboBox();
            pdPatternComboBoxSingle = new PatternComboBox();
            pdColorComboBox = new ColorComboBox();
            pdWidthComboBoxSingle = new WidthComboBox();
            pdCheckBox3 = new CheckBox();
            pdCheckBox2 = new CheckBox();
            pdCheckBox1 = new CheckBox();
            checkBoxSearchPoint = new CheckBox();
            checkBoxHideLayout = new CheckBox();
            labelHideLayout = new Label();
            checkBoxNonSearch = new CheckBox();
            colorComboBoxNonSearch = new ColorComboBox();
            comboBoxWithHeadlineGroup = new ValueBox();
            comboBoxWithHeadlinePartsSubSet = new ObjectTreeComboBox();
            comboBoxWithHeadlinePurpose = new ValueBox();
            layerNameTextBox = new ValueBox();
            groupBox1.SuspendLayout();
            printDesignGroupBox.SuspendLayout();
            SuspendLayout();
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            radioButtonNormal.Checked = true;
            resources.ApplyResources(radioButtonNormal, "radioButtonNormal");
            radioButtonNormal.Name = "radioButtonNormal";
            radioButtonNormal.ShowDisableChecked = true;
            radioButtonNormal.TabStop = true;
            radioButtonNormal.CheckedChanged += radioButtonNormal_CheckedChanged;
            resources.ApplyResources(radioButtonFacility, "radioButtonFacility");
            radioButtonFacility.Name = "radioButtonFacility";
            radioButtonFacility.ShowDisableChecked = true;
            radioButtonFacility.CheckedChanged += radioButtonFacility_CheckedChanged;
            resources.ApplyResources(radioButtonArchitecture, "radioButtonArchitecture");
            radioButtonArchitecture.Name = "radioButtonArchitecture";
            radioButtonArchitecture.ShowDisableChecked = true;
            radioButtonArchitecture.CheckedChanged += radioButtonArchitecture_CheckedChanged;
            groupBox1.Controls.Add(cgColorComboBox);
            groupBox1.Controls.Add(colorComboBox);
            groupBox1.Controls.Add(widthComboBox);
            groupBox1.Controls.Add(patternComboBox);
            groupBox1.Controls.Add(patternComboBoxSingle);
            groupBox1.Controls.Add(widthComboBoxSingle);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            cgColorComboBox.BoxOnly = false;
            cgColorComboBox.ByLayerColor = true;
            cgColorComboBox.CGColor = 0u;
            cgColorComboBox.LayerCGColor = 0u;
            resources.ApplyResources(cgColorComboBox, "cgColorComboBox");
            cgColorComboBox.Name = "cgColorComboBox";
            cgColorComboBox.TitleAlwaysEnabled = true;
            colorComboBox.BoxOnly = false;
            colorComboBox.ByLayer = false;
            resources.ApplyResources(colorComboBox, "colorComboBox");
            colorComboBox.Name = "colorComboBox";
            colorComboBox.TitleAlwaysEnabled = true;
            colorComboBox.SelectedColorChanged += colorComboBox_SelectedColorChanged;
            widthComboBox.BoxOnly = false;
            widthComboBox.ByLayer = false;
            resources.ApplyResources(widthComboBox, "widthComboBox");
            widthComboBox.Name = "widthComboBox";
            widthComboBox.TitleAlwaysEnabled = true;
            patternComboBox.BoxOnly = false;
            patternComboBox.ByLayer = false;
            resources.ApplyResources(patternComboBox, "patternComboBox");
            patternComboBox.Name = "patternComboBox";
            patternComboBox.TitleAlwaysEnabled = true;
            patternComboBoxSingle.BoxOnly = false;
            patternComboBoxSingle.ByLayer = false;
            resources.ApplyResources(patternComboBoxSingle, "patternComboBoxSingle");
            patternComboBoxSingle.Name = "patternComboBoxSingle";
            patternComboBoxSingle.TitleAlwaysEnabled = true;
            widthComboBoxSingle.BoxOnly = false;
            widthComboBoxSingle.ByLayer = false;
            resources.ApplyResources(widthComboBoxSingle, "widthComboBoxSingle");
            widthComboBoxSingle.Name = "widthComboBoxSingle";
            widthComboBoxSingle.TitleAlwaysEnabled = true;
            printDesignGroupBox.Controls.Add(checkBoxOverrideOfPattern);
            printDesignGroupBox.Controls.Add(checkBoxOverrideOfWidth);
            printDesignGroupBox.Controls.Add(labelOverride);
            printDesignGroupBox.Controls.Add(checkBoxOverrideOfColor);
            printDesignGroupBox.Controls.Add(pdCheckBox5);
            printDesignGroupBox.Controls.Add(pdCheckBox4);
            printDesignGroupBox.Controls.Add(pdWidthComboBox);
            printDesignGroupBox.Controls.Add(pdPatternComboBox);
            printDesignGroupBox.Controls.Add(pdPatternComboBoxSingle);
            printDesignGroupBox.Controls.Add(pdColorComboBox);
            printDesignGroupBox.Controls.Add(pdWidthComboBoxSingle);
            printDesignGroupBox.Controls.Add(pdCheckBox3);
            printDesignGroupBox.Controls.Add(pdCheckBox2);
            printDesignGroupBox.Controls.Add(pdCheckBox1);
            resources.ApplyResources(printDesignGroupBox, "printDesignGroupBox");
            printDesignGroupBox.Name = "printDesignGroupBox";
            printDesignGroupBox.TabStop = false;
            resources.ApplyResources(checkBoxOverrideOfPattern, "checkBoxOverrideOfPattern");
            checkBoxOverrideOfPattern.Name = "checkBoxOverrideOfPattern";
            checkBoxOverrideOfPattern.UseVisualStyleBackColor = true;
            resources.ApplyResources(checkBoxOverrideOfWidth, "checkBoxOverrideOfWidth");
            checkBoxOverrideOfWidth.Name = "checkBoxOverrideOfWidth";
            checkBoxOverrideOfWidth.UseVisualStyleBackColor = true;
            resources.ApplyResources(labelOverride, "labelOverride");
            labelOverride.Name = "labelOverride";
            resources.ApplyResources(checkBoxOverrideOfColor, "checkBoxOverrideOfColor");
            checkBoxOverrideOfColor.Name = "checkBoxOverrideOfColor";
            checkBoxOverrideOfColor.UseVisualStyleBackColor = true;
            pdCheckBox5.Checked = true;
            pdCheckBox5.CheckState = CheckState.Checked;
            resources.ApplyResources(pdCheckBox5, "pdCheckBox5");
            pdCheckBox5.Name = "pdCheckBox5";
            pdCheckBox5.UseVisualStyleBackColor = true;
            pdCheckBox5.CheckStateChanged += pdCheckBox5_CheckStateChanged;
            pdCheckBox4.Checked = true;
            pdCheckBox4.CheckState = CheckState.Checked;
            resources.ApplyResources(pdCheckBox4, "pdCheckBox4");
            pdCheckBox4.Name = "pdCheckBox4";
            pdCheckBox4.UseVisualStyleBackColor = true;
            pdCheckBox4.CheckStateChanged += pdCheckBox4_CheckStateChanged;
            pdWidthComboBox.BoxOnly = false;
            pdWidthComboBox.ByLayer = false;
            resources.ApplyResources(pdWidthComboBox, "pdWidthComboBox");
            pdWidthComboBox.Name = "pdWidthComboBox";
            pdPatternComboBox.BoxOnly = false;
            pdPatternComboBox.ByLayer = false;
            resources.ApplyResources(pdPatternComboBox, "pdPatternComboBox");
            pdPatternComboBox.Name = "pdPatternComboBox";
            pdPatternComboBoxSingle.BoxOnly = false;
            pdPatternComboBoxSingle.ByLayer = false;
            resources.ApplyResources(pdPatternComboBoxSingle, "pdPatternComboBoxSingle");
            pdPatternComboBoxSingle.Name = "pdPatternComboBoxSingle";
            pdColorComboBox.BoxOnly = false;
            pdColorComboBox.ByLayer = false;
            resources.ApplyResources(pdColorComboBox, "pdColorComboBox");
            pdColorComboBox.Name = "pdColorComboBox";
            pdWidthComboBoxSingle.BoxOnly = false;
            pdWidthComboBoxSingle.ByLayer = false;
            resources.ApplyResources(pdWidthComboBoxSingle, "pdWidthComboBoxSingle");
            pdWidthComboBoxSingle.Name = "pdWidthComboBoxSingle";
            pdCheckBox3.Checked = true;
            pdCheckBox3.CheckState = CheckState.Checked;
            resources.ApplyResources(pdCheckBox3, "pdCheckBox3");
            pdCheckBox3.Name = "pdCheckBox3";
            pdCheckBox3.UseVisualStyleBackColor = true;
            pdCheckBox3.CheckStateChanged += pdCheckBox3_CheckStateChanged;
            pdCheckBox2.Checked = true;
            pdCheckBox2.CheckState = CheckState.Checked;
            resources.ApplyResources(pdCheckBox2, "pdCheckBox2");
            pdCheckBox2.Name = "pdCheckBox2";
            pdCheckBox2.UseVisualStyleBackColor = true;
            pdCheckBox2.CheckStateChanged += pdCheckBox2_CheckStateChanged;
            pdCheckBox1.Checked = true;
            pdCheckBox1.CheckState = CheckState.Checked;
            resources.ApplyResources(pdCheckBox1, "pdCheckBox1");
            pdCheckBox1.Name = "pdCheckBox1";
            pdCheckBox1.UseVisualStyleBackColor = true;
            pdCheckBox1.CheckStateChanged += pdCheckBox1_CheckStateChanged;
            resources.ApplyResources(checkBoxSearchPoint, "checkBoxSearchPoint");
            checkBoxSearchPoint.Name = "checkBoxSearchPoint";
            checkBoxSearchPoint.UseVisualStyleBackColor = true;
            resources.ApplyResources(checkBoxHideLayout, "checkBoxHideLayout");
            checkBoxHideLayout.Name = "checkBoxHideLayout";
            checkBoxHideLayout.UseVisualStyleBackColor = true;
            resources.ApplyResources(labelHideLayout, "labelHideLayout");
            labelHideLayout.Name = "labelHideLayout";
            resources.ApplyResources(checkBoxNonSearch, "checkBoxNonSearch");
            checkBoxNonSearch.Name = "checkBoxNonSearch";
            checkBoxNonSearch.UseVisualStyleBackColor = true;
            checkBoxNonSearch.CheckedChanged += CheckBoxNonSearch_CheckChanged;
            colorComboBoxNonSearch.ByLayer = false;
            resources.ApplyResources(colorComboBoxNonSearch, "colorComboBoxNonSearch");
            colorComboBoxNonSearch.Name = "colorComboBoxNonSearch";
            resources.ApplyResources(comboBoxWithHeadlineGroup, "comboBoxWithHeadlineGroup");
            comboBoxWithHeadlineGroup.Name = "comboBoxWithHeadlineGroup";
            comboBoxWithHeadlineGroup.Style = ValueBoxStyle.DropDown;
            comboBoxWithHeadlineGroup.TextChanged += comboBoxWithHeadlineGroup_TextChanged;
            comboBoxWithHeadlinePartsSubSet.Expand = true;
            resources.ApplyResources(comboBoxWithHeadlinePartsSubSet, "comboBoxWithHeadlinePartsSubSet");
            comboBoxWithHeadlinePartsSubSet.Name = "comboBoxWithHeadlinePartsSubSet";
            resources.ApplyResources(comboBoxWithHeadlinePurpose, "comboBoxWithHeadlinePurpose");
            comboBoxWithHeadlinePurpose.Name = "comboBoxWithHeadlinePurpose";
            comboBoxWithHeadlinePurpose.Style = ValueBoxStyle.DropDownList;
            comboBoxWithHeadlinePurpose.SelectedIndexChanged += comboBoxWithHeadlinePurpose_SelectedIndexChanged;
            resources.ApplyResources(layerNameTextBox, "layerNameTextBox");
            layerNameTextBox.Name = "layerNameTextBox";
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(colorComboBoxNonSearch);
            Controls.Add(checkBoxNonSearch);
            Controls.Add(labelHideLayout);
            Controls.Add(checkBoxHideLayout);
            Controls.Add(checkBoxSearchPoint);
            Controls.Add(printDesignGroupBox);
            Controls.Add(comboBoxWithHeadlineGroup);
            Controls.Add(groupBox1);
            Controls.Add(radioButtonArchitecture);
            Controls.Add(radioButtonNormal);
            Controls.Add(radioButtonFacility);
            Controls.Add(comboBoxWithHeadlinePartsSubSet);
            Controls.Add(comboBoxWithHeadlinePurpose);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(layerNameTextBox);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LayerSettingDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            groupBox1.ResumeLayout(false);
            printDesignGroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }

        public void SetDefaultName(string baseName)
        {
            // Stored even when empty, before the fallback below.
            defaultLayerName = baseName;
            // A null or empty base falls back to the purpose-based or fixed default name.
            if (string.IsNullOrEmpty(baseName))
            {
                SetDefaultName();
                return;
            }
            string text = baseName;
            int suffixNumber;
            // Tries the base, then the base with "(2)", "(3)" and so on. With base "A" and
            // UsedNames holding "A" and "A(2)", the result is "A(3)". With UsedNames null the base
            // is used as it is.
            if (UsedNames != null)
            {
                suffixNumber = 2;
                while (UsedNames.Contains(text))
                {
                    text = baseName + $"({suffixNumber})";
                    suffixNumber++;
                }
            }
            // Also recorded as lastLayerName, so a later purpose pick may replace this name.
            layerNameTextBox.Text = text;
            lastLayerName = text;
        }

        public void SetDefaultName()
        {
            // The purpose's name is used only for the facility category with a valid selected
            // purpose; otherwise the fixed default text below is used.
            if (radioButtonFacility.Checked && comboBoxWithHeadlinePurpose.SelectedIndex >= 0 && comboBoxWithHeadlinePurpose.SelectedIndex < comboBoxWithHeadlinePurpose.Items.Count)
            {
                Purpose purpose = comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Purpose;
                if (purpose != null)
                {
                    string text = purpose.Name;
                    if (UsedNames != null)
                    {
                        int suffixNumber = 2;
                        while (UsedNames.Contains(text))
                        {
                            string suffixFormat = "({0})";
                            text = purpose.Name + string.Format(suffixFormat, suffixNumber);
                            suffixNumber++;
                        }
                    }
                    layerNameTextBox.Text = text;
                    lastLayerName = text;
                    return;
                }
            }
            // Same numbering as above: if the default text is taken the next try adds "(2)", then
            // "(3)", until a free name is found.
            string name = "新しいレイヤー";
            if (UsedNames != null)
            {
                int nameSuffixNumber = 2;
                while (UsedNames.Contains(name))
                {
                    name = $"新しいレイヤー({nameSuffixNumber})";
                    nameSuffixNumber++;
                }
            }
            layerNameTextBox.Text = name;
            lastLayerName = name;
        }

        public void SetPartsSubSetSorter(IComparer sorter)
        {
            // The comparer orders the nodes of the subset tree.
            comboBoxWithHeadlinePartsSubSet.TreeViewNodeSorter = sorter;
        }

        public void DisableCategory(bool normalEnabled, bool architectureEnabled, bool facilityEnabled)
        {
            // Each flag sets Enabled as given, so true enables the button despite the method's
            // name.
            radioButtonNormal.Enabled = normalEnabled;
            radioButtonArchitecture.Enabled = architectureEnabled;
            radioButtonFacility.Enabled = facilityEnabled;
        }

        public void DisableCategory()
        {
            // The parameterless form disables all three category buttons.
            bool normalEnabled = false;
            bool architectureEnabled = false;
            bool facilityEnabled = false;
            DisableCategory(normalEnabled, architectureEnabled, facilityEnabled);
        }

        public void NoCancel()
        {
            // Turning the cancel path off at all three points (button, Esc key binding and
            // title-bar box) leaves OK as the only way out; OnClosing cancels any other close
            // through noCancel.
            cancelButton.Enabled = false;
            noCancel = true;
            base.CancelButton = null;
            base.ControlBox = false;
        }

        /// <summary>
        /// Edits existing layers rather than making one: a category change keeps the purpose and
        /// pens. With several layers (multiSet) or external ones the name is not edited here (and
        /// not checked on OK); an external layer's own values are not changed, so only its print
        /// design stays open (the caller hides its non-search row with ChangeExternalLayerDialog). The purpose and parts subset need
        /// a shared facility purpose (purposeType 2 or more), the single-line pens a layer that uses
        /// them, and the print design a print design to edit.
        /// </summary>
        public void SetEditMode(bool external, bool multiSet, int purposeType, bool isElectric, bool enabledSingle, bool isValidPrintDesign)
        {
            // From here on category changes do not touch the purpose or pens.
            editMode = true;
            if (multiSet || external)
            {
                layerNameTextBox.Enabled = false;
            }
            comboBoxWithHeadlinePurpose.Enabled = !external && purposeType >= 2;
            comboBoxWithHeadlinePartsSubSet.Enabled = !external && purposeType >= 2;
            // The first flag only picks the pd width and pattern captions; the second enables or
            // disables every single-line control.
            SetUseSingle(isElectric, enabledSingle);
            if (external)
            {
                radioButtonNormal.Enabled = false;
                radioButtonFacility.Enabled = false;
                radioButtonArchitecture.Enabled = false;
                comboBoxWithHeadlineGroup.Enabled = false;
                colorComboBox.Enabled = false;
                widthComboBox.Enabled = false;
                patternComboBox.Enabled = false;
                widthComboBoxSingle.Enabled = false;
                patternComboBoxSingle.Enabled = false;
                cgColorComboBox.Enabled = false;
                checkBoxSearchPoint.Enabled = false;
                checkBoxHideLayout.Enabled = false;
            }
            // Disables every print-design control at once, whatever their own Enabled states.
            printDesignGroupBox.Enabled = isValidPrintDesign;
        }

        public void ChangeExternalLayerDialog()
        {
            checkBoxNonSearch.Visible = false;
            colorComboBoxNonSearch.Visible = false;
            // Vertical distance between the hide-layout box and its label, one row. With the box
            // at Y=200 and the label at Y=224 it is 24, and the label moves up to 200.
            int rowPitch = labelHideLayout.Location.Y - checkBoxHideLayout.Location.Y;
            Point location = labelHideLayout.Location;
            location.Y -= rowPitch;
            labelHideLayout.Location = location;
            location = checkBoxHideLayout.Location;
            // location was just copied from this control, so hideLayoutOffset is always 0 and the box takes
            // the search point's old Y.
            int hideLayoutOffset = checkBoxHideLayout.Location.Y - location.Y;
            location.Y = checkBoxSearchPoint.Location.Y + hideLayoutOffset;
            checkBoxHideLayout.Location = location;
            location = checkBoxSearchPoint.Location;
            // As above, searchPointOffset is 0, so the search-point box takes the hidden non-search box's Y.
            int searchPointOffset = checkBoxSearchPoint.Location.Y - location.Y;
            location.Y = checkBoxNonSearch.Location.Y + searchPointOffset;
            checkBoxSearchPoint.Location = location;
            // The form shrinks by the same single row that the hidden non-search controls took.
            Size size = base.Size;
            size.Height -= rowPitch;
            base.Size = size;
        }

        private void SetUseSingle(bool facility, bool useSingle)
        {
            widthComboBoxSingle.Enabled = useSingle;
            patternComboBoxSingle.Enabled = useSingle;
            pdCheckBox4.Enabled = useSingle;
            pdCheckBox5.Enabled = useSingle;
            // A print-design single-line box is usable only when single lines are used and its own
            // check box is Checked.
            pdWidthComboBoxSingle.Enabled = (useSingle && pdCheckBox4.CheckState == CheckState.Checked);
            pdPatternComboBoxSingle.Enabled = (useSingle && pdCheckBox5.CheckState == CheckState.Checked);
            if (!useSingle)
            {
                // Cleared so no stale single-line value is shown; the getters already return 0 for
                // disabled boxes.
                widthComboBoxSingle.SelectedIndex = -1;
                patternComboBoxSingle.SelectedIndex = -1;
                pdWidthComboBoxSingle.SelectedIndex = -1;
                pdPatternComboBoxSingle.SelectedIndex = -1;
            }
            // With both flags set the main width and pattern captions are marked as the
            // double-line pens.
            if (facility && useSingle)
            {
                pdCheckBox2.Text = "太さ[複線]";
                pdCheckBox3.Text = "線種[複線]";
            }
            else
            {
                pdCheckBox2.Text = "太さ";
                pdCheckBox3.Text = "線種";
            }
        }

        private void ChangedCategory()
        {
            // In edit mode the category buttons change only the category.
            if (!editMode)
            {
                if (radioButtonFacility.Checked)
                {
                    // Acts only on the step from disabled to enabled. If nothing is selected,
                    // index 0 is picked, which reaches ChangedPurpose through the selection event
                    // once the dialog is shown. Otherwise the index would not change, so
                    // ChangedPurpose is called directly.
                    if (!comboBoxWithHeadlinePurpose.Enabled)
                    {
                        comboBoxWithHeadlinePurpose.Enabled = true;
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
                else if (comboBoxWithHeadlinePurpose.Enabled)
                {
                    // Leaving the facility category clears the purpose. Clearing a selection
                    // reaches ChangedPurpose through the event; with nothing selected it is called
                    // directly so the single pens and subset still reset.
                    comboBoxWithHeadlinePurpose.Enabled = false;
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

        private void ChangedPurpose()
        {
            // A valid selection copies the purpose's settings; otherwise the else branch turns the
            // single pens and subset off.
            if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0 && comboBoxWithHeadlinePurpose.SelectedIndex < comboBoxWithHeadlinePurpose.Items.Count)
            {
                Purpose purpose = (Purpose)comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex];
                // The name is replaced only if the user has not changed it: the box is empty,
                // nothing was recorded, or the box still holds the last automatic name. If "Duct"
                // was set automatically and the user typed "Duct-A", the name is kept.
                if (string.IsNullOrEmpty(lastLayerName) || string.IsNullOrEmpty(layerNameTextBox.Text) || lastLayerName == layerNameTextBox.Text)
                {
                    string text = purpose.Name;
                    if (!noChangeDefaultLayerName)
                    {
                        if (UsedNames != null)
                        {
                            int suffixNumber = 2;
                            while (UsedNames.Contains(text))
                            {
                                string suffixFormat = "({0})";
                                text = purpose.Name + string.Format(suffixFormat, suffixNumber);
                                suffixNumber++;
                            }
                        }
                        layerNameTextBox.Text = text;
                    }
                    lastLayerName = text;
                }
                // Electric purposes other than pipe, busduct and rack count as wire, and for them
                // the subset list is disabled.
                bool isElectricWire = purpose.IsElectric() && !purpose.IsElPipe() && !purpose.IsElBusduct() && !purpose.IsElRack();
                // Single-line pens are used for non-electric, pipe and cable-pipe purposes. An
                // electric rack gets neither single pens nor the wire rule; an electric cable pipe
                // gets both.
                bool useSingle = !purpose.IsElectric() || purpose.IsElPipe() || purpose.IsElCablePipe();
                SetUseSingle(facility: true, useSingle);
                // The purpose's pens go to both the main and the print-design boxes, so the print
                // design starts from the layer's own pens.
                colorComboBox.ColorNo = purpose.PenColor;
                widthComboBox.WidthNo = purpose.PenWidth;
                widthComboBoxSingle.WidthNo = purpose.SinglePenWidth;
                patternComboBoxSingle.PatternNo = purpose.SinglePenPattern;
                pdColorComboBox.ColorNo = purpose.PenColor;
                pdWidthComboBox.WidthNo = purpose.PenWidth;
                pdWidthComboBoxSingle.WidthNo = purpose.SinglePenWidth;
                pdPatternComboBoxSingle.PatternNo = purpose.SinglePenPattern;
                comboBoxWithHeadlinePartsSubSet.Enabled = !isElectricWire;
                // The list is rebuilt before selecting the purpose's subset, so the item to select
                // is there; an ID not in the list clears the choice.
                SetPartsSubSetComboBox();
                PartsSubSetID = purpose.SubSetID;
            }
            else
            {
                SetUseSingle(facility: false, useSingle: false);
                comboBoxWithHeadlinePartsSubSet.Enabled = false;
                PartsSubSetID = 0u;
            }
        }

        private void SetPartsSubSetComboBox()
        {
            // With no dictionary the current items are left as they are.
            if (PartsSubSetDic != null)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (PartsSubSet value in PartsSubSetDic.Values)
                {
                    // Items are keyed by GetSubsetKey. A repeated key gets "(0)", then "(1)" and
                    // so on: three subsets with key "K" become "K", "K(0)" and "K(1)".
                    string subsetKey = value.GetSubsetKey();
                    if (!dictionary.ContainsKey(subsetKey))
                    {
                        dictionary[subsetKey] = value;
                        continue;
                    }
                    int duplicateNumber = 0;
                    while (dictionary.ContainsKey(subsetKey + "(" + duplicateNumber + ")"))
                    {
                        duplicateNumber++;
                        // After 100 numbered copies of one key, further subsets with that key are
                        // left out of the list.
                        if (duplicateNumber >= 100)
                        {
                            break;
                        }
                    }
                    if (duplicateNumber >= 100)
                    {
                        continue;
                    }
                    dictionary[subsetKey + "(" + duplicateNumber + ")"] = value;
                }
                // Replaces the whole item set in one assignment.
                comboBoxWithHeadlinePartsSubSet.Items = dictionary;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Any close other than OK, such as Cancel or the title-bar box, is blocked only after
            // NoCancel was called.
            if (base.DialogResult != DialogResult.OK)
            {
                e.Cancel = noCancel;
                return;
            }
            // A disabled name box, as in multi-layer or external edits, skips every check,
            // including purpose and group.
            if (!layerNameTextBox.Enabled)
            {
                e.Cancel = false;
                return;
            }
            // Each later check overwrites the message, so only one is shown: a backslash in the
            // group wins over a missing purpose, which wins over name errors. An empty name with
            // no facility purpose shows the purpose message.
            char[] notUseChars = Layers.NotUseChars;
            string text = string.Empty;
            if (string.IsNullOrEmpty(layerNameTextBox.Text))
            {
                text = "レイヤー名を入力してください。";
            }
            else if (layerNameTextBox.Text.IndexOfAny(notUseChars) >= 0)
            {
                // The message lists every forbidden character, each followed by a space, before
                // the fixed ending.
                for (int i = 0; i < notUseChars.Length; i++)
                {
                    text = text + notUseChars[i] + " ";
                }
                text += "は使用できません。";
            }
            else if (UsedNames != null && UsedNames.Contains(layerNameTextBox.Text))
            {
                text = "入力されたレイヤー名は既に作成されています。";
            }
            // PurposeID is also 0 when the purpose list is disabled, so a facility layer always
            // needs an enabled, selected purpose.
            if (radioButtonFacility.Checked && PurposeID == 0)
            {
                text = "用途が選択されていません。";
            }
            if (comboBoxWithHeadlineGroup.Text.IndexOf('\\') >= 0)
            {
                text = "グループ名に「\\」は使用できません。";
            }
            if (!string.IsNullOrEmpty(text))
            {
                Application.MessageBox.Show(text, base.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Cancelling the close keeps the dialog open so the user can correct the input and
                // press OK again.
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // From now on a purpose selection runs ChangedPurpose, which overwrites the name, pens
            // and subset.
            cancelEvent = false;
            if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0 && comboBoxWithHeadlinePurpose.SelectedIndex < comboBoxWithHeadlinePurpose.Items.Count)
            {
                Purpose purpose = (Purpose)comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex];
                // For a preset electric purpose that is not a pipe, only the enabling from
                // ChangedPurpose is applied, without copying pens: the subset is disabled unless
                // it is a busduct or rack, and single pens are used only for a cable pipe.
                if (purpose != null && purpose.IsElectric() && !purpose.IsElPipe())
                {
                    if (!purpose.IsElBusduct() && !purpose.IsElRack())
                    {
                        comboBoxWithHeadlinePartsSubSet.Enabled = false;
                    }
                    SetUseSingle(facility: true, purpose.IsElCablePipe());
                }
            }
            // Without the facility category, purpose and subset stay disabled, in edit mode too.
            if (!radioButtonFacility.Checked)
            {
                comboBoxWithHeadlinePurpose.Enabled = false;
                comboBoxWithHeadlinePartsSubSet.Enabled = false;
            }
        }

        private void radioButtonFacility_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both the button losing and the one gaining the check; acting
            // only on the checked one runs ChangedCategory once per switch.
            if (radioButtonFacility.Checked)
            {
                ChangedCategory();
            }
        }

        private void radioButtonNormal_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonNormal.Checked)
            {
                ChangedCategory();
            }
        }

        private void radioButtonArchitecture_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonArchitecture.Checked)
            {
                ChangedCategory();
            }
        }

        private void comboBoxWithHeadlineGroup_TextChanged(object sender, EventArgs e)
        {
            // Set by any text change, including code; the GroupName setter resets it after its own
            // assignment.
            groupEdited = true;
        }

        private void comboBoxWithHeadlinePurpose_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored until OnShown, so PurposeID and the constructor's setup do not trigger the
            // purpose copy.
            if (!cancelEvent)
            {
                ChangedPurpose();
            }
        }

        private void colorComboBox_SelectedColorChanged(object sender, EventArgs e)
        {
            short colorNo = colorComboBox.ColorNo;
            // A negative colour number gives no layer colour, 0, to the CG colour box.
            if (colorNo < 0)
            {
                cgColorComboBox.LayerCGColor = 0u;
                return;
            }
            // An index the shading table does not accept falls back to entry 1.
            if (!Application.ColorSettings.ShadingColors.IsEnableIndex(colorNo))
            {
                colorNo = 1;
            }
            Color color = Application.ColorSettings.ShadingColors[colorNo].Color;
            // ToArgb packs the colour as a signed int; the cast keeps the bits. Opaque red,
            // 0xFFFF0000, is -65536 as an int and 4294901760 as a uint.
            cgColorComboBox.LayerCGColor = (uint)color.ToArgb();
        }

        private void pdCheckBox1_CheckStateChanged(object sender, EventArgs e)
        {
            // The combo and the override box are enabled only for Checked, and the override copies
            // the state, so Indeterminate stays Indeterminate on the override too.
            pdColorComboBox.Enabled = (pdCheckBox1.CheckState == CheckState.Checked);
            checkBoxOverrideOfColor.Enabled = (pdCheckBox1.CheckState == CheckState.Checked);
            checkBoxOverrideOfColor.CheckState = pdCheckBox1.CheckState;
        }

        private void pdCheckBox2_CheckStateChanged(object sender, EventArgs e)
        {
            pdWidthComboBox.Enabled = (pdCheckBox2.CheckState == CheckState.Checked);
            // The width override box covers both width boxes: it is enabled and Checked if either
            // pdCheckBox2 or pdCheckBox4 is Checked, otherwise Unchecked, never Indeterminate.
            // With 2 Unchecked and 4 Checked it ends Checked.
            checkBoxOverrideOfWidth.Enabled = (pdCheckBox2.CheckState == CheckState.Checked || pdCheckBox4.CheckState == CheckState.Checked);
            if (pdCheckBox2.CheckState == CheckState.Checked || pdCheckBox4.CheckState == CheckState.Checked)
            {
                checkBoxOverrideOfWidth.CheckState = CheckState.Checked;
            }
            else
            {
                checkBoxOverrideOfWidth.CheckState = CheckState.Unchecked;
            }
        }

        private void pdCheckBox3_CheckStateChanged(object sender, EventArgs e)
        {
            pdPatternComboBox.Enabled = (pdCheckBox3.CheckState == CheckState.Checked);
            // Same rule as width, for the pattern override shared by pdCheckBox3 and pdCheckBox5.
            checkBoxOverrideOfPattern.Enabled = (pdCheckBox3.CheckState == CheckState.Checked || pdCheckBox5.CheckState == CheckState.Checked);
            if (pdCheckBox3.CheckState == CheckState.Checked || pdCheckBox5.CheckState == CheckState.Checked)
            {
                checkBoxOverrideOfPattern.CheckState = CheckState.Checked;
            }
            else
            {
                checkBoxOverrideOfPattern.CheckState = CheckState.Unchecked;
            }
        }

        private void pdCheckBox4_CheckStateChanged(object sender, EventArgs e)
        {
            // The single-line width box uses the shared width override rule as
            // pdCheckBox2_CheckStateChanged.
            pdWidthComboBoxSingle.Enabled = (pdCheckBox4.CheckState == CheckState.Checked);
            checkBoxOverrideOfWidth.Enabled = (pdCheckBox2.CheckState == CheckState.Checked || pdCheckBox4.CheckState == CheckState.Checked);
            if (pdCheckBox2.CheckState == CheckState.Checked || pdCheckBox4.CheckState == CheckState.Checked)
            {
                checkBoxOverrideOfWidth.CheckState = CheckState.Checked;
            }
            else
            {
                checkBoxOverrideOfWidth.CheckState = CheckState.Unchecked;
            }
        }

        private void pdCheckBox5_CheckStateChanged(object sender, EventArgs e)
        {
            // The single-line pattern box uses the shared pattern override rule as
            // pdCheckBox3_CheckStateChanged.
            pdPatternComboBoxSingle.Enabled = (pdCheckBox5.CheckState == CheckState.Checked);
            checkBoxOverrideOfPattern.Enabled = (pdCheckBox3.CheckState == CheckState.Checked || pdCheckBox5.CheckState == CheckState.Checked);
            if (pdCheckBox3.CheckState == CheckState.Checked || pdCheckBox5.CheckState == CheckState.Checked)
            {
                checkBoxOverrideOfPattern.CheckState = CheckState.Checked;
            }
            else
            {
                checkBoxOverrideOfPattern.CheckState = CheckState.Unchecked;
            }
        }

        private void CheckBoxNonSearch_CheckChanged(object sender, EventArgs e)
        {
            // Only Checked enables the colour box; Indeterminate disables it just as Unchecked
            // does.
            colorComboBoxNonSearch.Enabled = (checkBoxNonSearch.CheckState == CheckState.Checked);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the component container when present; the base call then disposes the form
            // and its controls.
            if (disposing)
            {
                Container container = components;
                if (container != null)
                {
                    container.Dispose();
                }
                GC.KeepAlive(this);
            }
            base.Dispose(disposing);
        }
    }
}
