/*
 * Dialog that lets the user choose which property a route information link refers to and how its
 * value is formatted, returned as a property ID and a format name. The main combo box lists
 * propertyIDs by display name, with indexes kept aligned, and every getter and setter indexes
 * propertyIDs with its SelectedIndex. Choosing an entry rebuilds the second box and the option
 * check boxes for that kind of entry. The "*" entry instead shows a category box, and the chosen
 * category fills the second box with item names. FormatName's setter reads the selection and
 * specifiedPropertyID that PropertyID's setter leaves behind, so PropertyID must be set first.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Commands;
using Document = ValleLia.Drawing.Document;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;

namespace ValleLia.Commands
{
    public class RouteInfomationSelectLinkDialog : Form
    {
        /// <summary>
        /// Main selector; its item at index i is the display name of propertyIDs[i], so its
        /// SelectedIndex is used directly as an index into propertyIDs.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
        /// <summary>
        /// Closes the dialog with DialogResult.OK, which makes OnFormClosing run the empty-item
        /// checks.
        /// </summary>
        private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// Closes with DialogResult.Cancel and is also the form's CancelButton, so Esc closes the
        /// dialog the same way, without validation.
        /// </summary>
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Its state, together with checkBoxUnit and checkBoxComma, is packed into the first letter
        /// of the format code; see the FormatName getter.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxSign;
        /// <summary>
        /// Also drives the stand-pipe rule in the PropertyID getter: when this box is enabled and
        /// unchecked, FormatedSize is returned as FormatedSizeNoUnit.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxUnit;
        private System.Windows.Forms.CheckBox checkBoxComma;
        /// <summary>
        /// Shows the selected link's description; the constructor hides it and shortens the form by
        /// its height when descriptions are not wanted.
        /// </summary>
        private System.Windows.Forms.Label labelDescription;
        /// <summary>
        /// Category chooser, shown only for the "*" entry and the custom-property entry; its choice
        /// decides what the second box lists.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox valueBoxCategory;
        /// <summary>
        /// Multi-role second box: digit choices (ComboMember items) for formatted properties, an
        /// item name for custom, external, parts and "*" entries, or a cable choice for "Cable.".
        /// Its title and style are reset on every main selection.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlinedigits;
        /// <summary>
        /// Floor offset chooser from +3 to −3, filled once by InitializeBaseHeightComboBox; its
        /// choice is appended to the format code only while the box is enabled.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox valueBoxBaseHeight;
        /// <summary>
        /// Designer container; nothing assigns it in this class, so Dispose has nothing of its own
        /// to release.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Suffix put on the format name when a custom, external, cable or parts property was
        /// picked through the "*" entry. On reload it tells that case apart from a pick through the
        /// group's own entry.
        /// </summary>
        private const string AllPropertyIdentifier = "_a";

        /// <summary>
        /// When true, FormatedString.FormatedSize gets an enabled unit box even without a format
        /// title list, and unchecking that box yields FormatedString.FormatedSizeNoUnit.
        /// </summary>
        public bool ForStandPipe;

        /// <summary>
        /// Source of the custom property and zone settings, read lazily while category lists are
        /// built; each of those lookups is skipped while it is null.
        /// </summary>
        public Document Document = null;

        /// <summary>
        /// Overload without external property names, so no external category entries are added
        /// after the custom-property ID.
        /// </summary>
        public RouteInfomationSelectLinkDialog(string formatType, List<string> propertyIDs,
                                               bool showDescription,
                                               Dictionary<string, List<string>> customPropertyNames)
            : this(formatType, propertyIDs, showDescription, customPropertyNames, null)
        {
        }

        /// <summary>
        /// Key for looking up link names and descriptions in Application.RouteInfomationFormats.
        /// </summary>
        private string formatType;
        /// <summary>
        /// IDs in main combo order. Besides real property IDs the list may hold the markers "*",
        /// "Cable.", "Parts." and "Custom.CustomProperty_". Each marker stands for a whole group
        /// whose member is chosen in the second box.
        /// </summary>
        private List<string> propertyIDs;
        /// <summary>
        /// Private copy of the custom item names per category; each list is copied, so later
        /// changes to the caller's lists do not reach this dialog.
        /// </summary>
        private Dictionary<string, List<string>> customPropertyNames;
        /// <summary>
        /// Route purpose IDs that are passed as the exclusion list whenever names are listed for a
        /// category.
        /// </summary>
        private System.Collections.Specialized.StringCollection excludePropertyIDs;
        /// <summary>
        /// Maps each external category to the names of its loaded external properties; may be null.
        /// </summary>
        private LoadedExternalPropertyNames loadedExternalPropertyNames;
        /// <summary>
        /// The IDs added to propertyIDs, one per external category. An entry in this set is a group
        /// whose item name is typed or picked in the second box.
        /// </summary>
        private StringCollection loadedExternalPropertyCategories;
        /// <summary>
        /// Taken from Document on first use, so later category lists are built from the same
        /// settings object.
        /// </summary>
        private CustomPropertySettings customPropertySettings;
        /// <summary>
        /// Zone setting taken from Document the first time the space category is chosen, then
        /// reused.
        /// </summary>
        private ZoneSetting zoneSetting;
        /// <summary>
        /// Maps item name to property ID. It is filled only for categories whose items come from a
        /// fixed list and is null in every other mode; while it is null, IDs are found by category
        /// and name.
        /// </summary>
        private Dictionary<string, string> dicPropertyID;
        /// <summary>
        /// The raw ID last given to the PropertyID setter; FormatName's setter uses it to show an
        /// earlier "*" pick again.
        /// </summary>
        private string specifiedPropertyID;

        /// <summary>
        /// Layout is adjusted before any list is filled. The description row may be removed, and
        /// the category box is stacked onto the second box's slot with the form shortened by its
        /// height, because that box stays hidden until a "*" or custom entry is chosen. The main
        /// combo is filled last, since selecting its first entry runs the selection handler, which
        /// needs propertyIDs, the external categories and the exclusion list.
        /// </summary>
        public RouteInfomationSelectLinkDialog(string formatType, List<string> propertyIDs,
                                               bool showDescription,
                                               Dictionary<string, List<string>> customPropertyNames,
                                               LoadedExternalPropertyNames loadedExternalPropertyNames)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            if (!(showDescription))
            {
                this.labelDescription.Visible = false;
                int labelDescriptionHeight = this.labelDescription.Height;
                this.Height = this.Height - labelDescriptionHeight;
            }

            // The selection handler pushes the second box below the category box whenever the
            // category box is shown.
            int valueBoxCategoryHeight = this.valueBoxCategory.Height;
            this.Height = this.Height - valueBoxCategoryHeight;
            this.valueBoxCategory.Top = this.comboBoxWithHeadlinedigits.Top;

            this.InitializeBaseHeightComboBox();

            // The designer leaves the form borderless; here it becomes resizable, but only in
            // width, since minimum and maximum height both equal the current height and the
            // minimum width is the current width.
            this.FormBorderStyle = FormBorderStyle.Sizable;
            System.Drawing.Size minSize = this.Size;
            this.MinimumSize = minSize;
            // Maximum width is 1280 logical pixels, converted to device pixels for the current
            // DPI.
            System.Drawing.Size maxSize = new System.Drawing.Size(Application.DpiHelper.ToDevice(1280), this.Height);
            this.MaximumSize = maxSize;

            this.loadedExternalPropertyCategories = new StringCollection();
            this.formatType = formatType;
            // With external names, the caller's list is copied, and one ID per external category
            // is inserted right after "Custom.CustomProperty_". For example [A,
            // Custom.CustomProperty_, B] with categories X and Y becomes [A,
            // Custom.CustomProperty_, idX, idY, B].
            if (loadedExternalPropertyNames != null)
            {
                this.propertyIDs = new List<string>();
                foreach (string propertyID in propertyIDs)
                {
                    this.propertyIDs.Add(propertyID);

                    if (propertyID == "Custom.CustomProperty_")
                    {
                        foreach (string category in loadedExternalPropertyNames.Keys)
                        {
                            string id = ExternalProperties.ToPropertyID(category);
                            this.propertyIDs.Add(id);
                            this.loadedExternalPropertyCategories.Add(id);
                        }
                    }
                }
            }
            else
            {
                // Without external names, the caller's list object itself is kept rather than a
                // copy.
                this.propertyIDs = propertyIDs;
            }

            // Each category gets a new list holding the caller's names.
            this.customPropertyNames = new Dictionary<string, List<string>>();
            foreach (string category in customPropertyNames.Keys)
            {
                List<string> names = new List<string>();
                names.AddRange(customPropertyNames[category]);
                this.customPropertyNames[category] = names;
            }
            this.loadedExternalPropertyNames = loadedExternalPropertyNames;
            // These purpose IDs are excluded from every GetNameList call and from the space
            // category listing.
            System.Collections.Specialized.StringCollection list =
                new System.Collections.Specialized.StringCollection();
            this.excludePropertyIDs = list;
            list.Add("Route.PurposeKind");
            this.excludePropertyIDs.Add("Route.PurposeGroupName");
            this.excludePropertyIDs.Add("Route.PurposeName");

            // Must stay last; see the constructor comment.
            this.SetPropertyComboBox();
        }

        /// <summary>
        /// The setter maps a stored property ID onto the controls; the getter rebuilds the full ID
        /// from the main selection plus the second box.
        /// </summary>
        public string PropertyID
        {
            set
            {
                // Kept for FormatName's setter, which may need to show this exact ID under the "*"
                // entry.
                this.specifiedPropertyID = value;
                // Stand-pipe form without unit: select FormatedSize and uncheck the unit box. The
                // uncheck must follow the SelectedIndex change, because the selection handler sets
                // the box to checked. If FormatedSize is not in the list, the index is −1 and the
                // normal path below runs with the original value.
                if (value == "FormatedString.FormatedSizeNoUnit")
                {
                    int index = this.propertyIDs.IndexOf("FormatedString.FormatedSize");
                    this.comboBoxWithHeadline1.SelectedIndex = index;
                    if (index >= 0)
                    {
                        this.checkBoxUnit.Enabled = true;
                        this.checkBoxUnit.Checked = false;
                        return;
                    }
                }

                // Group IDs are reduced to their marker: any custom ID becomes
                // "Custom.CustomProperty_", an external ID becomes the first loaded category it
                // starts with, and any "Cable." ID becomes "Cable.". FormatName's setter then
                // restores the item part.
                if (value.StartsWith("Custom.CustomProperty_"))
                {
                    value = "Custom.CustomProperty_";
                }
                else
                {
                    if (value.StartsWith("ExternalProperty"))
                    {
                        foreach (string category in this.loadedExternalPropertyCategories)
                        {
                            if (value.StartsWith(category))
                            {
                                value = category;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (value.StartsWith("Cable."))
                        {
                            value = "Cable.";
                        }
                    }
                }

                // A listed ID selects its own entry. An unlisted "Parts." ID selects the "Parts."
                // group. Anything else is shown under "*" with its category and name.
                if (this.propertyIDs.Contains(value))
                {
                    this.comboBoxWithHeadline1.SelectedIndex =
                                                    this.propertyIDs.IndexOf(value);
                }
                else
                {
                    if (value.StartsWith("Parts."))
                    {
                        this.comboBoxWithHeadline1.SelectedIndex = this.propertyIDs.IndexOf("Parts.");
                    }
                    else
                    {
                        this.SetPropertyToControlsInAllProperty(value);
                    }
                }
            }
            // Returns "" when nothing is selected, or when a parts or "*" pick cannot be resolved
            // to an ID.
            get
            {
                if (this.comboBoxWithHeadline1.SelectedIndex < 0)
                {
                    return "";
                }
                string value = this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex];
                // A custom ID is built from the marker, the category key derived from the category
                // box, "__", and the typed item name.
                if (value == "Custom.CustomProperty_")
                {
                    value = value + CustomPropertySetting.ConvertCategoryKey(
                        CustomPropertySetting.ToCategoryNameFromCategoryTitle(this.ValueBoxCategoryName)) +
                        "__" + this.comboBoxWithHeadlinedigits.Text;
                }
                else
                {
                    // An external ID is the category ID followed directly by the item name, with
                    // no separator.
                    if (this.loadedExternalPropertyCategories.Contains(value))
                    {
                        value = value + this.comboBoxWithHeadlinedigits.Text;
                    }
                    else
                    {
                        // Item 0 is the all-cables entry and items 1 to 30 are the numbered
                        // cables. So index 3 gives "Cable.CableName3" and index 0 gives
                        // "Cable.AllCableName".
                        if (value == "Cable.")
                        {
                            int cableNo = this.comboBoxWithHeadlinedigits.SelectedIndex;
                            if (cableNo == 0)
                            {
                                value = value + "AllCableName";
                            }
                            else
                            {
                                value = value + "CableName" + cableNo;
                            }
                        }
                        else
                        {
                            // The typed name is resolved through the "Parts." property of that
                            // name, then replaced by the first ID that shares its category and
                            // name.
                            if (value == "Parts.")
                            {
                                PropertyInfo info = Application.PropertyInfos
                                                    [value + this.comboBoxWithHeadlinedigits.Text];
                                string name = info.Name;
                                string category = info.Category;
                                System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(category, name);
                                if (ids.Count > 0)
                                {
                                    value = ids[0];
                                }
                                else
                                {
                                    return "";
                                }
                            }
                            else
                            {
                                // In fixed-list categories dicPropertyID gives the ID for the
                                // chosen name. Otherwise the first ID with that category and name
                                // is used, and a zone property comes back in its dependent form,
                                // e.g. "Zone.ZonePropertyX" becomes "Zone.DependZonePropertyX".
                                if (value == "*")
                                {
                                    string category = this.ValueBoxCategoryName;
                                    string name = this.comboBoxWithHeadlinedigits.Text;

                                    if (this.dicPropertyID != null)
                                    {
                                        if (this.dicPropertyID.ContainsKey(name))
                                        {
                                            value = this.dicPropertyID[name];
                                        }
                                        else
                                        {
                                            return "";
                                        }
                                    }
                                    else
                                    {
                                        System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(category, name);
                                        if (ids.Count != 0)
                                        {
                                            value = ids[0];

                                            if (value.StartsWith("Zone.ZoneProperty"))
                                            {
                                                value = value.Replace(".ZoneProperty", ".DependZoneProperty");
                                            }
                                        }
                                        else
                                        {
                                            return "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Stand-pipe rule, mirrored by the setter's first branch.
                if ((this.ForStandPipe) && (value == "FormatedString.FormatedSize") && (!this.checkBoxUnit.Checked) && this.checkBoxUnit.Enabled)
                {
                    value = "FormatedString.FormatedSizeNoUnit";
                }

                return value;
            }
        }

        /// <summary>
        /// The getter packs the option boxes and digit choice into a short code, or returns the
        /// item name for group entries; the setter unpacks it. The setter depends on the selection
        /// and specifiedPropertyID left by the PropertyID setter.
        /// </summary>
        public string FormatName
        {
            set
            {
                // The floor offset part is read into valueBoxBaseHeight first; the rest of the
                // setter works on the value as that call leaves it.
                value = this.SetOptionalParameterTypesToDlg(value);

                string propertyID = "";
                // propertyID stays "" when there is no valid selection, which sends it down the
                // non-group branch.
                if (this.comboBoxWithHeadline1.SelectedIndex >= 0)
                {
                    if (this.comboBoxWithHeadline1.SelectedIndex < this.propertyIDs.Count)
                    {
                        propertyID = this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex];
                    }
                }

                if (!((propertyID == "Custom.CustomProperty_") ||
                    (this.loadedExternalPropertyCategories.Contains(propertyID)) ||
                    (propertyID == "Cable.") || (propertyID == "Parts.")))
                {
                    // For the parts code IDs, a value equal to the ID itself means the ID was
                    // picked through "*". Any other non-empty value is taken as a parts item name
                    // under the "Parts." group.
                    if ((propertyID == "Parts.PartsCode") || (propertyID == "Parts.PartsSubCode"))
                    {
                        // A value ending in "_a" while the specified ID does not marks an earlier
                        // pick through "*". The controls switch to "*" and are filled from the
                        // specified ID.
                        if (this.IsValueFromAllProperty(value))
                        {
                            propertyID = "*";
                            if (!string.IsNullOrEmpty(this.specifiedPropertyID))
                            {
                                this.SetPropertyToControlsInAllProperty(this.specifiedPropertyID);
                            }
                        }
                        else
                        {
                            if (value == propertyID)
                            {
                                propertyID = "*";
                                this.SetPropertyToControlsInAllProperty(value);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.comboBoxWithHeadline1.SelectedIndex = this.propertyIDs.IndexOf("Parts.");
                                    this.comboBoxWithHeadlinedigits.Text = value;
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other parts IDs: a non-empty value selects the "Parts." group. If the
                        // value is itself a known property ID it is shown under "*"; otherwise it
                        // becomes the item name.
                        if (propertyID.StartsWith("Parts."))
                        {
                            if (this.IsValueFromAllProperty(value))
                            {
                                propertyID = "*";
                                if (!string.IsNullOrEmpty(this.specifiedPropertyID))
                                {
                                    this.SetPropertyToControlsInAllProperty(this.specifiedPropertyID);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    this.comboBoxWithHeadline1.SelectedIndex = this.propertyIDs.IndexOf("Parts.");

                                    if (Application.PropertyInfos.FindInfo(value) != null)
                                    {
                                        propertyID = "*";
                                        this.SetPropertyToControlsInAllProperty(value);
                                    }
                                    else
                                    {
                                        this.comboBoxWithHeadlinedigits.Text = value;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Group entries: an "_a" value, or a value starting with the marker itself (a
                    // full ID), goes to "*". Otherwise the value is the item name, and for custom
                    // IDs the category box is first set from the specified ID.
                    if (this.IsValueFromAllProperty(value))
                    {
                        propertyID = "*";
                        if (!string.IsNullOrEmpty(this.specifiedPropertyID))
                        {
                            this.SetPropertyToControlsInAllProperty(this.specifiedPropertyID);
                        }
                    }
                    else
                    {
                        if (((propertyID == "Custom.CustomProperty_") ||
                                        (this.loadedExternalPropertyCategories.Contains(propertyID)) ||
                                         (propertyID == "Cable.") || (propertyID == "Parts.")) &&
                                 value.StartsWith(propertyID))
                        {
                            propertyID = "*";
                            this.SetPropertyToControlsInAllProperty(value);
                        }
                        else
                        {
                            if (propertyID == "Custom.CustomProperty_")
                            {
                                this.valueBoxCategory.Value = CustomPropertySetting.ToCategoryTitle(this.specifiedPropertyID);
                            }
                            this.comboBoxWithHeadlinedigits.Text = value;
                            return;
                        }
                    }
                }

                // In "*" mode nothing below applies, because the controls are already filled.
                if (propertyID == "*")
                {
                    return;
                }

                // A two-letter code sets the three boxes from its first letter and the digit from
                // its second. Per the getter's table: b comma+unit, c comma, d comma+sign, e
                // comma+sign+unit, f unit, g none, h sign, i sign+unit. For example "e2" checks
                // all three boxes and selects the item whose Data is "2". A digit with no matching
                // item leaves the selection unchanged.
                if (!(string.IsNullOrEmpty(value)) && value.Length == 2)
                {
                    this.checkBoxUnit.Checked = ((value[0] == 'b') || (value[0] == 'e') || (value[0] == 'f') || (value[0] == 'i'));
                    this.checkBoxSign.Checked = ((value[0] == 'd') || (value[0] == 'e') || (value[0] == 'h') || (value[0] == 'i'));
                    this.checkBoxComma.Checked = ((value[0] == 'b') || (value[0] == 'c') || (value[0] == 'd') || (value[0] == 'e'));
                    int index = 0;
                    foreach (object item in this.comboBoxWithHeadlinedigits.Items)
                    {
                        ComboMember member = item as ComboMember;
                        if (member != null && member.Data == value[1].ToString())
                        {
                            this.comboBoxWithHeadlinedigits.SelectedIndex = index;
                            break;
                        }
                        index += 1;
                    }
                }
                else
                {
                    // Any other value, including "" or a one-letter code, resets to unit and comma
                    // checked, sign unchecked and the first digit item. This reset happens only
                    // when the unit box is enabled and the second box has items.
                    if (this.checkBoxUnit.Enabled && this.comboBoxWithHeadlinedigits.Items.Count > 0)
                    {
                        this.checkBoxUnit.Checked = true;
                        this.checkBoxSign.Checked = false;
                        this.checkBoxComma.Checked = true;
                        this.comboBoxWithHeadlinedigits.SelectedIndex = 0;
                    }
                }
            }
            // Reads propertyIDs at the current index directly, so a selection must exist.
            get
            {
                string value = this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex];
                if ((value == "Custom.CustomProperty_") ||
                    (this.loadedExternalPropertyCategories.Contains(value)) ||
                    (value == "Cable.") || (value == "Parts."))
                {
                    return this.comboBoxWithHeadlinedigits.Text;
                }
                else
                {
                    // Through "*", group IDs give the item name plus "_a", e.g. "Name_a", and any
                    // other ID gives "a".
                    if (value == "*")
                    {
                        if ((this.PropertyID.StartsWith("Custom.CustomProperty_")) ||
                            (this.PropertyID.StartsWith("ExternalProperty")) ||
                            (this.PropertyID.StartsWith("Cable.")) ||
                            (this.PropertyID.StartsWith("Parts.")))
                        {
                            return this.comboBoxWithHeadlinedigits.Text + AllPropertyIdentifier;
                        }
                        else
                        {
                            return "a";
                        }
                    }
                    else
                    {
                        // Stays "" when the unit box is disabled or no digit is selected; the
                        // floor offset part may still be appended.
                        string ret = "";
                        if (this.checkBoxUnit.Enabled)
                        {
                            if (this.comboBoxWithHeadlinedigits.SelectedIndex >= 0)
                            {
                                char first;
                                // Letter choice: with the comma box enabled and unchecked the
                                // letter is f to i, otherwise b to e, and within each group the
                                // sign and unit boxes pick the letter. A disabled sign box counts
                                // as unchecked, and a disabled comma box counts as comma on.
                                if ((this.checkBoxComma.Enabled) && !(this.checkBoxComma.Checked))
                                {
                                    if ((this.checkBoxSign.Enabled) && (this.checkBoxSign.Checked))
                                    {
                                        if (this.checkBoxUnit.Checked)
                                        {
                                            first = 'i';
                                        }
                                        else
                                        {
                                            first = 'h';
                                        }
                                    }
                                    else
                                    {
                                        if (!(this.checkBoxUnit.Checked))
                                        {
                                            first = 'g';
                                        }
                                        else
                                        {
                                            first = 'f';
                                        }
                                    }
                                }
                                else
                                {
                                    if ((this.checkBoxSign.Enabled) && (this.checkBoxSign.Checked))
                                    {
                                        if (this.checkBoxUnit.Checked)
                                        {
                                            first = 'e';
                                        }
                                        else
                                        {
                                            first = 'd';
                                        }
                                    }
                                    else
                                    {
                                        if (!(this.checkBoxUnit.Checked))
                                        {
                                            first = 'c';
                                        }
                                        else
                                        {
                                            first = 'b';
                                        }
                                    }
                                }

                                // Only ComboMember items carry a digit; any other item leaves ret
                                // empty.
                                if (this.comboBoxWithHeadlinedigits.Items[this.comboBoxWithHeadlinedigits.SelectedIndex] is ComboMember member)
                                {
                                    ret = first + member.Data;
                                }
                            }
                        }

                        // Example: comma on, sign off, unit on and digit "1" give "b1", and then
                        // the floor offset part is joined if one applies.
                        return this.GetOptionalParameterTypesFromDlg(ret);
                    }
                }
            }
        }

        /// <summary>
        /// Display name of the current ID: the link name if set, otherwise the property name.
        /// </summary>
        public string PropertyName => this.GetPropertyName(this.PropertyID);

        /// <summary>
        /// A typed category that is not in the list is wrapped as "カスタム[...]" unless it is already
        /// wrapped, e.g. "ABC" becomes "カスタム[ABC]". The DrawItem handler shows the same wrapped
        /// text.
        /// </summary>
        private string ValueBoxCategoryName
        {
            get
            {
                if (!this.IsExistCategoryInDropDown(this.valueBoxCategory.Value))
                {
                    if (!this.valueBoxCategory.Value.StartsWith("カスタム["))
                    {
                        return "カスタム[" + this.valueBoxCategory.Value + "]";
                    }
                }
                return this.valueBoxCategory.Value;
            }
        }

        /// <summary>
        /// Validation runs after the base handler and only for OK; setting e.Cancel keeps the
        /// dialog open with the error shown. Group entries need an item name, and the "*" entry,
        /// where info is null, needs both a category and an item name.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult == DialogResult.OK)
            {
                PropertyInfo info = null;
                this.TryGetCurrentPropertyInfo(ref info);
                if (info != null)
                {
                    if (((info.ID == "Custom.CustomProperty_") ||
                         (this.loadedExternalPropertyCategories.Contains(info.ID)) ||
                          (info.ID == "Parts."))
                         &&
                               string.IsNullOrEmpty(this.comboBoxWithHeadlinedigits.Text))
                    {
                        Application.MessageBox.ShowError("プロパティ項目が入力されていません。");
                        e.Cancel = true;
                    }
                }
                else
                {
                    // Also reached when nothing is selected or the ID has no property info,
                    // because info then stays null.
                    if ((string.IsNullOrEmpty(this.ValueBoxCategoryName)) ||
                             (string.IsNullOrEmpty(this.comboBoxWithHeadlinedigits.Text)))
                    {
                        Application.MessageBox.ShowError("プロパティ項目が入力されていません。");
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// True only when value ends in "_a" and the specified ID does not; with no specified ID it
        /// is always false.
        /// </summary>
        private bool IsValueFromAllProperty(string value)
        {
            if (string.IsNullOrEmpty(this.specifiedPropertyID))
            {
                return false;
            }
            else
            {
                return (value.EndsWith(AllPropertyIdentifier) &&
                        (!this.specifiedPropertyID.EndsWith(AllPropertyIdentifier)));
            }
        }

        /// <summary>
        /// Switches the main combo to "*" and shows the ID's category and name. SelectedIndex is
        /// set first because the handler clears the second box and loads the categories. Setting
        /// the category index can then fill the names before the name is written. In fixed-list
        /// categories the name is the dicPropertyID key mapped to this ID, if any; an unknown ID or
        /// category clears the selections.
        /// </summary>
        private void SetPropertyToControlsInAllProperty(string value)
        {
            this.comboBoxWithHeadline1.SelectedIndex = this.propertyIDs.IndexOf("*");
            PropertyInfo info = Application.PropertyInfos.FindInfo(value);
            if (info != null)
            {
                int index = this.valueBoxCategory.IndexOf(info.Category);
                this.valueBoxCategory.SelectedIndex = index;
                if (index >= 0)
                {
                    string name = info.Name;

                    if (this.dicPropertyID != null)
                    {
                        foreach (string subname in this.dicPropertyID.Keys)
                        {
                            if (this.dicPropertyID[subname] == value)
                            {
                                name = subname;
                                break;
                            }
                        }
                    }

                    this.comboBoxWithHeadlinedigits.Text = name;
                }
                else
                {
                    this.comboBoxWithHeadlinedigits.SelectedIndex = -1;
                }
            }
            else
            {
                this.valueBoxCategory.SelectedIndex = -1;
                this.comboBoxWithHeadlinedigits.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Returns false and leaves info untouched when nothing is selected. For "*" it returns
        /// true with info null; otherwise info is the indexer's result, which may itself be null.
        /// </summary>
        private bool TryGetCurrentPropertyInfo(ref PropertyInfo info)
        {
            if (this.comboBoxWithHeadline1.SelectedIndex < 0)
            {
                return false;
            }
            string id = this.propertyIDs[this.comboBoxWithHeadline1.SelectedIndex];
            if (id == "*")
            {
                info = null;
            }
            else
            {
                info = Application.PropertyInfos[id];
            }
            return true;
        }

        /// <summary>
        /// Prefers the link's non-empty name for this format type. Otherwise it uses the property
        /// name, except that an external property with an empty name part shows its category's
        /// short title.
        /// </summary>
        private string GetPropertyName(string propertyID)
        {
            RouteInfomationLink link
                = Application.RouteInfomationFormats[this.formatType][propertyID];
            if (link != null)
            {
                if (!string.IsNullOrEmpty(link.Name))
                {
                    return link.Name;
                }
            }
            PropertyInfo info = Application.PropertyInfos[propertyID];
            if (info.ParameterName.StartsWith("ExternalProperty_"))
            {
                if (string.IsNullOrEmpty(ExternalProperties.ToName(info.ParameterName)))
                {
                    return ExternalProperties.ToCategoryShortTitle(info.ParameterName);
                }
            }
            return info.Name;
        }

        /// <summary>
        /// All external IDs share one fixed text; other IDs use the link's Operation, or "" when
        /// the format type has no link for the ID.
        /// </summary>
        private string GetPropertyDescription(string propertyID)
        {
            if (propertyID.StartsWith("ExternalProperty"))
            {
                return "プロパティの参照で追加した値が入ります。";
            }
            else
            {
                RouteInfomationLink link
                    = Application.RouteInfomationFormats[this.formatType][propertyID];
                if (link == null)
                {
                    return "";
                }
                else
                {
                    return link.Operation;
                }
            }
        }

        /// <summary>
        /// Builds seven items in the order +3, +2, +1, 0, −1, −2, −3 and selects the 0 item. In the
        /// second loop index stays positive for the label while floorOffset runs negative.
        /// </summary>
        private void InitializeBaseHeightComboBox()
        {
            List<BaseHeightItem> items = new List<BaseHeightItem>();

            // 3, 2, 1
            for (int floorOffset = 3; floorOffset >= 1; floorOffset -= 1)
            {
                BaseHeightItem item = new BaseHeightItem();
                item.Name = $"基準フロアの {floorOffset} つ上のフロア";
                item.FloorOffset = floorOffset;
                items.Add(item);
            }

            // 0
            BaseHeightItem item0 = new BaseHeightItem();
            item0.Name = "基準フロアと同じ";
            item0.FloorOffset = 0;
            items.Add(item0);

            // -1, -2, -3
            for (int index = 1, floorOffset = -1; floorOffset >= -3; index += 1, floorOffset -= 1)
            {
                BaseHeightItem item = new BaseHeightItem();
                item.Name = $"基準フロアの {index} つ下のフロア";
                item.FloorOffset = floorOffset;
                items.Add(item);
            }

            this.valueBoxBaseHeight.Items.AddRange(items);
            this.valueBoxBaseHeight.SelectedItem = item0;
        }

        /// <summary>
        /// Lets GetHeightBaseOffset read a floor offset out of value by reference and selects the
        /// item with that offset; if none matches, the previous selection stays. Returns value as
        /// that call left it.
        /// </summary>
        private string SetOptionalParameterTypesToDlg(string value)
        {
            int floorOffset = RouteInfomationText.GetHeightBaseOffset(ref value);
            foreach (BaseHeightItem item in this.valueBoxBaseHeight.Items)
            {
                if (item != null && item.FloorOffset == floorOffset)
                {
                    this.valueBoxBaseHeight.SelectedItem = item;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Adds the floor offset part only when the box is enabled, the
        /// "RouteInformationOffsetHeight" list exists and the offset is not 0. For offset −2, the
        /// list's name for "-2" is joined to parameterType; an empty name leaves parameterType
        /// unchanged.
        /// </summary>
        private string GetOptionalParameterTypesFromDlg(string parameterType)
        {
            if (this.valueBoxBaseHeight.Enabled)
            {
                ValueList offsetHeightList = Application.ValueLists["RouteInformationOffsetHeight"];
                if (offsetHeightList == null)
                {
                    return parameterType;
                }

                BaseHeightItem item = this.valueBoxBaseHeight.SelectedItem as BaseHeightItem;
                if (item != null)
                {
                    int floorOffset = item.FloorOffset;
                    if (floorOffset != 0)
                    {
                        string extendsParameterType = offsetHeightList.get_NameOfValue(floorOffset.ToString());
                        if (!string.IsNullOrEmpty(extendsParameterType))
                        {
                            return ValleLia.Math.StringConvert.JoinParameterType(parameterType, extendsParameterType);
                        }
                    }
                }
            }

            return parameterType;
        }

        /// <summary>
        /// Fills the category box for "*" with every category known to the property infos, given
        /// the external names and custom settings. Categories excluded under the current
        /// application options are left out.
        /// </summary>
        private void SetValueBoxCategoryItems()
        {
            Document document = this.Document;
            if (document != null && this.customPropertySettings == null)
            {
                this.customPropertySettings = document.GetCustomPropertySettings(true);
            }

            this.valueBoxCategory.Items.Clear();
            foreach (string name in Application.PropertyInfos.GetCategoryList(this.loadedExternalPropertyNames, this.customPropertySettings))
            {
                if (!PropertyExportPropertyInfo.GetExceptCategoryNames(Application.Info.AcademicOption, Application.Info.DordeNoAddin).Contains(name))
                {
                    this.valueBoxCategory.Items.Add(name);
                }
            }
        }

        /// <summary>
        /// Fills the category box for the custom entry with one title per custom category, puts
        /// "カスタム" first if it is absent, and selects the first item. That selection can fill the
        /// item list through ValueBoxCategory_SelectedIndexChanged.
        /// </summary>
        private void SetValueBoxCustomCategoryItems()
        {
            Document document = this.Document;
            if (document != null && this.customPropertySettings == null)
            {
                this.customPropertySettings = document.GetCustomPropertySettings(true);
            }

            this.valueBoxCategory.Items.Clear();
            foreach (string category in this.customPropertyNames.Keys)
            {
                string name =
                        CustomPropertySetting.ToCategoryTitleFromCategory(category);
                if (!(this.valueBoxCategory.Items.Contains(name)))
                {
                    this.valueBoxCategory.Items.Add(name);
                }
            }

            string id = "カスタム";
            if (!(this.valueBoxCategory.Items.Contains(id)))
            {
                this.valueBoxCategory.Items.Insert(0, id);
            }
            this.valueBoxCategory.SelectedIndex = 0;
        }

        /// <summary>
        /// Exact, case-sensitive match against each item's ToString; a null or empty item list
        /// gives false.
        /// </summary>
        private bool IsExistCategoryInDropDown(string categoryName)
        {
            if (this.valueBoxCategory.Items != null && this.valueBoxCategory.Items.Count > 0)
            {
                for (int index = 0; index < this.valueBoxCategory.Items.Count; ++index)
                {
                    string name = this.valueBoxCategory.Items[index].ToString();
                    if (categoryName == name)
                    {
                        return true;
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Fills the main combo in propertyIDs order, keeping the indexes aligned, and selects the
        /// first entry, which runs the selection handler. It then scans every ID's format title
        /// list to decide which option controls can appear at all. These visibilities are saved and
        /// restored on each selection change.
        /// </summary>
        protected void SetPropertyComboBox()
        {
            foreach (string id in this.propertyIDs)
            {
                this.comboBoxWithHeadline1.Items.Add(this.GetPropertyName(id));
            }
            this.comboBoxWithHeadline1.SelectedIndex = 0;
            bool doneUnit = false;
            bool doneSign = false;
            bool doneComma = false;
            bool doneHeight = false;
            bool doneTitle = false;

            foreach (string id in this.propertyIDs)
            {
                PropertyInfo info = Application.PropertyInfos[id];
                if (info == null)
                {
                    continue;
                }

                // The base height box is shown if any ID is a height-type property.
                if (RouteInfomationText.IsHeightTypeProperty(id))
                {
                    doneHeight = true;
                }

                ValueList list = Application.ValueLists[info.FormatID + "Title"];
                if (list == null)
                {
                    continue;
                }

                doneTitle = true;

                // Collects the first letters of two-letter title names, skipping "a"; for
                // ["b0","c0","a"] this gives [b, c], which makes the unit box visible.
                List<char> conditions = new List<char>();
                foreach (ValueListItem item in list)
                {
                    if (item.Name != "a")
                    {
                        if ((item.Name.Length == 2) && (!(conditions.Contains(item.Name[0]))))
                        {
                            conditions.Add(item.Name[0]);
                        }
                    }
                }

                if (conditions.Contains('b'))
                {
                    if (conditions.Contains('c'))
                    {
                        doneUnit = true;
                    }
                }
                if (conditions.Contains('d'))
                {
                    if (conditions.Contains('e'))
                    {
                        doneSign = true;
                    }
                }
                if (conditions.Contains('f'))
                {
                    if (conditions.Contains('g'))
                    {
                        doneComma = true;
                    }
                }
            }

            this.checkBoxUnit.Visible = doneUnit;
            this.initVisibleUnit = doneUnit;

            this.checkBoxSign.Visible = doneSign;
            this.initVisibleSign = doneSign;

            this.checkBoxComma.Visible = doneComma;
            this.initVisibleComma = doneComma;

            this.comboBoxWithHeadlinedigits.Visible = doneTitle;
            this.valueBoxBaseHeight.Visible = doneHeight;
            this.initVisibleBaseHeight = doneHeight;

            // Selects the first item of the second box as the handler filled it.
            this.comboBoxWithHeadlinedigits.SelectedIndex = 0;
        }

        /// <summary>
        /// Visibilities computed once by SetPropertyComboBox; each selection change starts from
        /// these values before its branch hides controls.
        /// </summary>
        private bool initVisibleUnit;
        private bool initVisibleSign;
        private bool initVisibleComma;
        private bool initVisibleBaseHeight;

        /// <summary>
        /// Rebuilds the second box and the option controls for the new entry. The common reset
        /// comes first: empty list, drop-down style, digits title, category box hidden with the
        /// second box moved into its slot, visibilities restored and dicPropertyID cleared. Then
        /// one branch runs per entry kind.
        /// </summary>
        private void ComboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.comboBoxWithHeadlinedigits.Items.Clear();
            this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlinedigits.Title = "桁数";

            this.valueBoxCategory.Visible = false;
            this.comboBoxWithHeadlinedigits.Top = this.valueBoxCategory.Top;
            this.checkBoxUnit.Visible = this.initVisibleUnit;
            this.checkBoxSign.Visible = this.initVisibleSign;
            this.checkBoxComma.Visible = this.initVisibleComma;
            this.valueBoxBaseHeight.Visible = this.initVisibleBaseHeight;
            this.dicPropertyID = null;

            PropertyInfo info = null;
            if (this.TryGetCurrentPropertyInfo(ref info))
            {
                // The "*" entry: the category box is shown, the second box is moved below it and
                // cleared for an item name, and all format options are hidden.
                if (info == null)
                {
                    this.labelDescription.Text = this.GetPropertyDescription("*");
                    this.comboBoxWithHeadlinedigits.Top = this.valueBoxCategory.Top + this.valueBoxCategory.Height;
                    this.valueBoxCategory.Visible = true;
                    this.SetValueBoxCategoryItems();
                    this.comboBoxWithHeadlinedigits.Title = "プロパティ項目";
                    this.comboBoxWithHeadlinedigits.Text = string.Empty;
                    this.comboBoxWithHeadlinedigits.Enabled = true;
                    this.checkBoxUnit.Visible = false;
                    this.checkBoxSign.Visible = false;
                    this.checkBoxComma.Visible = false;
                    this.valueBoxBaseHeight.Visible = false;
                    return;
                }
                else
                {
                    // Base height applies only to height-type properties, and the group branches
                    // below show the box exactly when it is enabled.
                    this.valueBoxBaseHeight.Enabled = RouteInfomationText.IsHeightTypeProperty(info.ID);

                    this.labelDescription.Text = this.GetPropertyDescription(info.ID);
                    // Custom entry: editable item name under a custom category box.
                    if (info.ID == "Custom.CustomProperty_")
                    {
                        this.comboBoxWithHeadlinedigits.Text = string.Empty;
                        this.comboBoxWithHeadlinedigits.Enabled = true;
                        this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
                        this.comboBoxWithHeadlinedigits.Title = "プロパティ項目";
                        this.comboBoxWithHeadlinedigits.Top = this.valueBoxCategory.Top + this.valueBoxCategory.Height;
                        this.valueBoxCategory.Visible = true;
                        this.SetValueBoxCustomCategoryItems();
                        this.checkBoxUnit.Visible = false;
                        this.checkBoxSign.Visible = false;
                        this.checkBoxComma.Visible = false;
                        this.valueBoxBaseHeight.Visible = this.valueBoxBaseHeight.Enabled;
                    }
                    else
                    {
                        // External category: editable item name, offered that category's loaded
                        // names.
                        if (this.loadedExternalPropertyCategories.Contains(info.ID))
                        {
                            string category = ExternalProperties.ToCategory(info.ParameterName);
                            if (this.loadedExternalPropertyNames != null)
                            {
                                if (this.loadedExternalPropertyNames.ContainsKey(category))
                                {
                                    foreach (string name in this.loadedExternalPropertyNames[category])
                                    {
                                        this.comboBoxWithHeadlinedigits.Items.Add(name);
                                    }
                                }
                            }
                            this.comboBoxWithHeadlinedigits.Text = string.Empty;
                            this.comboBoxWithHeadlinedigits.Enabled = true;
                            this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
                            this.comboBoxWithHeadlinedigits.Title = "プロパティ項目";
                            this.checkBoxUnit.Visible = false;
                            this.checkBoxSign.Visible = false;
                            this.checkBoxComma.Visible = false;
                            this.valueBoxBaseHeight.Visible = this.valueBoxBaseHeight.Enabled;
                        }
                        else
                        {
                            // Cable: the all-cables item, then cables 1 to 30, with indexes
                            // matching the PropertyID getter's numbering.
                            if (info.ID == "Cable.")
                            {
                                this.comboBoxWithHeadlinedigits.Items.Clear();
                                this.comboBoxWithHeadlinedigits.Items.Add("全てのケーブル");
                                for (int index = 0; index < 30; index += 1)
                                {
                                    this.comboBoxWithHeadlinedigits.Items.Add((string.Format("ケーブル{0}", index + 1)));
                                }
                                // Selecting item 0 makes "Cable.AllCableName" the default.
                                this.comboBoxWithHeadlinedigits.SelectedIndex = 0;

                                this.comboBoxWithHeadlinedigits.Enabled = true;
                                this.comboBoxWithHeadlinedigits.Title = "";
                                this.checkBoxUnit.Visible = false;
                                this.checkBoxSign.Visible = false;
                                this.checkBoxComma.Visible = false;
                                this.valueBoxBaseHeight.Visible = this.valueBoxBaseHeight.Enabled;
                            }
                            else
                            {
                                // Parts group: editable item name, offered the unique non-empty
                                // names of the Parts category without the excluded IDs.
                                if (info.ID == "Parts.")
                                {
                                    foreach (string name in Application.PropertyInfos.GetNameList(info.Category, true, this.excludePropertyIDs))
                                    {
                                        if (string.IsNullOrEmpty(name))
                                        {
                                            continue;
                                        }
                                        if (!(this.comboBoxWithHeadlinedigits.Items.Contains(name)))
                                        {
                                            this.comboBoxWithHeadlinedigits.Items.Add(name);
                                        }
                                    }

                                    this.comboBoxWithHeadlinedigits.Text = string.Empty;
                                    this.comboBoxWithHeadlinedigits.Enabled = true;
                                    this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
                                    this.comboBoxWithHeadlinedigits.Title = "プロパティ項目";
                                    this.checkBoxUnit.Visible = false;
                                    this.checkBoxSign.Visible = false;
                                    this.checkBoxComma.Visible = false;
                                    this.valueBoxBaseHeight.Visible = this.valueBoxBaseHeight.Enabled;
                                }
                                else
                                {
                                    // Formatted property: the digit items and option boxes come
                                    // from the value list named by FormatID plus "Title".
                                    bool isForUnit = this.ForStandPipe && info.ID == "FormatedString.FormatedSize";
                                    ValueList list = Application.ValueLists[info.FormatID + "Title"];
                                    // Without a title list there are no digits, and only a
                                    // stand-pipe FormatedSize gets an enabled, checked unit box.
                                    if (list == null)
                                    {
                                        this.comboBoxWithHeadlinedigits.Enabled = false;
                                        this.checkBoxUnit.Enabled = isForUnit;
                                        if (this.checkBoxUnit.Enabled)
                                        {
                                            this.checkBoxUnit.Checked = true;
                                        }
                                        this.checkBoxSign.Enabled = false;
                                        this.checkBoxComma.Enabled = false;
                                    }
                                    else
                                    {
                                        this.comboBoxWithHeadlinedigits.Enabled = true;

                                        // Both letters of each code go into one list. The first
                                        // letter records which options exist; the second adds a
                                        // digit item the first time it appears, with Data equal to
                                        // the digit. For ["b0","c0","b1"] the items are digits 0
                                        // and 1 and the list holds b, 0, c, 1. Digits above 4 add
                                        // no item.
                                        List<char> conditions = new List<char>();
                                        foreach (ValueListItem item in list)
                                        {
                                            if (item.Name != "a")
                                            {
                                                if (item.Name.Length == 2)
                                                {
                                                    if (!(conditions.Contains(item.Name[0])))
                                                    {
                                                        conditions.Add(item.Name[0]);
                                                    }
                                                    if (!(conditions.Contains(item.Name[1])))
                                                    {
                                                        if (item.Name[1] == '0')
                                                        {
                                                            this.comboBoxWithHeadlinedigits.Items.Add(
                                                                new ComboMember("整数", "0"));
                                                        }
                                                        else
                                                        {
                                                            if (item.Name[1] == '1')
                                                            {
                                                                this.comboBoxWithHeadlinedigits.Items.Add(
                                                                    new ComboMember("小数一位", "1"));
                                                            }
                                                            else
                                                            {
                                                                if (item.Name[1] == '2')
                                                                {
                                                                    this.comboBoxWithHeadlinedigits.Items.Add(
                                                                        new ComboMember("小数二位", "2"));
                                                                }
                                                                else
                                                                {
                                                                    if (item.Name[1] == '3')
                                                                    {
                                                                        this.comboBoxWithHeadlinedigits.Items.Add(
                                                                            new ComboMember("小数三位", "3"));
                                                                    }
                                                                    else
                                                                    {
                                                                        if (item.Name[1] == '4')
                                                                        {
                                                                            this.comboBoxWithHeadlinedigits.Items.Add(
                                                                                new ComboMember("小数四位", "4"));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        conditions.Add(item.Name[1]);
                                                    }
                                                }
                                            }
                                        }

                                        // With fewer than two digit items there is no choice to
                                        // make, so the box is disabled.
                                        if (this.comboBoxWithHeadlinedigits.Items.Count < 2)
                                        {
                                            this.comboBoxWithHeadlinedigits.Enabled = false;
                                        }

                                        // Each box is enabled by its letter pair (b and c, d and
                                        // e, f and g), and the unit box also by the stand-pipe
                                        // rule. Enabled unit and comma boxes are then checked.
                                        this.checkBoxUnit.Enabled = (isForUnit || (conditions.Contains('b') && conditions.Contains('c')));
                                        this.checkBoxSign.Enabled = (conditions.Contains('d') && conditions.Contains('e'));
                                        this.checkBoxComma.Enabled = (conditions.Contains('f') && conditions.Contains('g'));

                                        if (this.checkBoxUnit.Enabled)
                                        {
                                            this.checkBoxUnit.Checked = true;
                                        }

                                        if (this.checkBoxComma.Enabled)
                                        {
                                            this.checkBoxComma.Checked = true;
                                        }

                                        this.comboBoxWithHeadlinedigits.SelectedIndex = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refills the second box when the category changes. The style is editable for categories
        /// where SelectPropertyButton allows typed items and drop-down otherwise. Each branch is
        /// keyed on the name from ValueBoxCategoryName.
        /// </summary>
        private void ValueBoxCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the items and value first keeps any name from the previous category out;
            // dicPropertyID is rebuilt only by the fixed-list branch.
            this.comboBoxWithHeadlinedigits.Items.Clear();
            this.comboBoxWithHeadlinedigits.Value = "";

            string category = this.ValueBoxCategoryName;

            this.dicPropertyID = null;

            if (ValleLia.Forms.Controls.SelectPropertyButton.IsEnterablePropertyItem(category))
            {
                this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
            }
            else
            {
                this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            }

            // Custom categories: the title is turned back into a category name to look up the
            // copied custom names.
            if ((category == "カスタム") || (category.StartsWith("カスタム[")))
            {
                string c = CustomPropertySetting.ToCategoryNameFromCategoryTitle(category);
                if (this.customPropertyNames.ContainsKey(c))
                {
                    this.comboBoxWithHeadlinedigits.Items.AddRange(this.customPropertyNames[c]);
                }
            }
            else
            {
                // External categories, found by their short title.
                if (category.StartsWith("カスタム("))
                {
                    if (this.loadedExternalPropertyNames != null)
                    {
                        category = ExternalProperties.ToCategoryFromShortTitle(category);
                        if (this.loadedExternalPropertyNames.ContainsKey(category))
                        {
                            foreach (string name in this.loadedExternalPropertyNames[category])
                            {
                                this.comboBoxWithHeadlinedigits.Items.Add(name);
                            }
                        }
                    }
                }
                else
                {
                    // Space category: first the zone category names in use from the document's
                    // zone setting, with a room category name added as one fixed item and board
                    // territory names skipped. Then the category's properties, except zone
                    // property IDs and excluded IDs.
                    if (category == "スペース")
                    {
                        Document document = this.Document;
                        if (document != null)
                        {
                            if (this.zoneSetting == null)
                            {
                                this.zoneSetting = document.GetZoneSetting(true);
                            }

                            foreach (string name in this.zoneSetting.GetCategoryUsingNames())
                            {
                                if (ValleLia.Tools.ZoneCategory.IsRoomCategoryName(name))
                                {
                                    this.comboBoxWithHeadlinedigits.Items.Add("部屋");
                                }
                                else if (!ValleLia.Tools.ZoneCategory.IsBoardTerritoryCategoryName(name))
                                {
                                    this.comboBoxWithHeadlinedigits.Items.Add(name);
                                }
                            }
                        }
                        PropertyInfo[] infos = Application.PropertyInfos.GetInfos(category, true);
                        for (int index = 0; index < infos.Length; ++index)
                        {
                            PropertyInfo info = infos[index];
                            if (!info.ID.StartsWith("Zone.ZoneProperty_") && !this.excludePropertyIDs.Contains(info.ID))
                            {
                                this.comboBoxWithHeadlinedigits.Items.Add(info.Name);
                            }
                        }
                    }
                    else
                    {
                        // Categories that accept typed items: unique, non-empty names.
                        if (ValleLia.Forms.Controls.SelectPropertyButton.IsEnterablePropertyItem(category))
                        {
                            foreach (string name in Application.PropertyInfos.GetNameList(category, true, this.excludePropertyIDs))
                            {
                                if (string.IsNullOrEmpty(name))
                                {
                                    continue;
                                }
                                if (!(this.comboBoxWithHeadlinedigits.Items.Contains(name)))
                                {
                                    this.comboBoxWithHeadlinedigits.Items.Add(name);
                                }
                            }
                        }
                        else
                        {

                            // Fixed-list categories: each name maps to the first of its IDs, since
                            // once a name is in the list its later IDs are skipped. PropertyID's
                            // getter and SetPropertyToControlsInAllProperty read this map.
                            this.dicPropertyID = new Dictionary<string, string>();
                            List<string> names = new List<string>();

                            foreach (string name in Application.PropertyInfos.GetNameList(category, true, this.excludePropertyIDs))
                            {
                                foreach (string id in Application.PropertyInfos.GetIDs(category, name))
                                {
                                    if (this.comboBoxWithHeadlinedigits.Items.Contains(name))
                                    {
                                        continue;
                                    }

                                    this.comboBoxWithHeadlinedigits.Items.Add(name);
                                    names.Add(name);
                                    this.dicPropertyID[name] = id;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Owner draw for the category box. While the box is not focused, the edit part shows a
        /// typed category that is not in the list in its wrapped "カスタム[...]" form, matching
        /// ValueBoxCategoryName. Otherwise the edit part and each list row show the display text
        /// for their index; rows with index −1 are not drawn.
        /// </summary>
        private void ValueBoxCategory_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
            {
                if (!(this.valueBoxCategory.Focused) && (!string.IsNullOrEmpty(this.valueBoxCategory.Text)) &&
                            (!(this.IsExistCategoryInDropDown(this.valueBoxCategory.Value))))
                {
                    string value = this.valueBoxCategory.Value;
                    if (!value.StartsWith("カスタム["))
                    {
                        value = "カスタム[" + this.valueBoxCategory.Text + "]";
                    }
                    System.Drawing.Color foreColor = e.ForeColor;
                    System.Drawing.Color backColor = e.BackColor;
                    System.Drawing.Rectangle bounds = e.Bounds;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, e.Font, bounds,
                                              foreColor, backColor);
                    e.DrawFocusRectangle();
                }
                else
                {
                    System.Drawing.Color foreColor = e.ForeColor;
                    System.Drawing.Color backColor = e.BackColor;
                    System.Drawing.Rectangle bounds = e.Bounds;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, this.valueBoxCategory.GetDisplayItemText(e.Index), e.Font, bounds,
                                              foreColor, backColor);
                    e.DrawFocusRectangle();
                }
            }
            else
            {
                if (e.Index >= 0)
                {
                    System.Drawing.Color foreColor = e.ForeColor;
                    System.Drawing.Color backColor = e.BackColor;
                    System.Drawing.Rectangle bounds = e.Bounds;
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, this.valueBoxCategory.GetDisplayItemText(e.Index), e.Font, bounds,
                                              foreColor, backColor);
                }
            }
        }

        /// <summary>
        /// Digit item: Name is shown through ToString, and Data holds the digit as a string,
        /// compared against the second letter of a format code.
        /// </summary>
        private class ComboMember
        {
            public string Name;
            public string Data;
            public string Explanation;

            public ComboMember(string name, string data)
            {
                this.Name = name;
                this.Data = data;
            }

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Floor offset item, shown through ToString by its Name.
        /// </summary>
        private class BaseHeightItem
        {
            public string Name;

            public int FloorOffset;

            public override string ToString()
            {
                return this.Name;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: applies the resources, wires the main combo and category box handlers,
        /// turns on owner draw for the category box, and gives the OK and Cancel buttons their
        /// DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.RouteInfomationSelectLinkDialog));
            this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxSign = new System.Windows.Forms.CheckBox();
            this.checkBoxUnit = new System.Windows.Forms.CheckBox();
            this.checkBoxComma = new System.Windows.Forms.CheckBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.valueBoxCategory = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWithHeadlinedigits = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxBaseHeight = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadline1
            // 
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.DropDownMaximumHeight = 450;
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadline1_SelectedIndexChanged);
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
            // checkBoxSign
            // 
            resources.ApplyResources(this.checkBoxSign, "checkBoxSign");
            this.checkBoxSign.Name = "checkBoxSign";
            this.checkBoxSign.UseVisualStyleBackColor = true;
            // 
            // checkBoxUnit
            // 
            resources.ApplyResources(this.checkBoxUnit, "checkBoxUnit");
            this.checkBoxUnit.Name = "checkBoxUnit";
            this.checkBoxUnit.UseVisualStyleBackColor = true;
            // 
            // checkBoxComma
            // 
            resources.ApplyResources(this.checkBoxComma, "checkBoxComma");
            this.checkBoxComma.Name = "checkBoxComma";
            this.checkBoxComma.UseVisualStyleBackColor = true;
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // valueBoxCategory
            // 
            resources.ApplyResources(this.valueBoxCategory, "valueBoxCategory");
            this.valueBoxCategory.Name = "valueBoxCategory";
            this.valueBoxCategory.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
            this.valueBoxCategory.OwnerDrawItem = true;
            this.valueBoxCategory.SelectedIndexChanged += new System.EventHandler(this.ValueBoxCategory_SelectedIndexChanged);
            this.valueBoxCategory.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ValueBoxCategory_DrawItem);
            // 
            // comboBoxWithHeadlinedigits
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinedigits, "comboBoxWithHeadlinedigits");
            this.comboBoxWithHeadlinedigits.Name = "comboBoxWithHeadlinedigits";
            this.comboBoxWithHeadlinedigits.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // valueBoxBaseHeight
            // 
            resources.ApplyResources(this.valueBoxBaseHeight, "valueBoxBaseHeight");
            this.valueBoxBaseHeight.Name = "valueBoxBaseHeight";
            this.valueBoxBaseHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // RouteInfomationSelectLinkDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.valueBoxBaseHeight);
            this.Controls.Add(this.comboBoxWithHeadlinedigits);
            this.Controls.Add(this.valueBoxCategory);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.checkBoxComma);
            this.Controls.Add(this.checkBoxSign);
            this.Controls.Add(this.checkBoxUnit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxWithHeadline1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RouteInfomationSelectLinkDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Disposes components when it exists, then lets the base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
