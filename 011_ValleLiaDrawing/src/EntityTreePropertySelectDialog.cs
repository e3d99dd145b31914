/*
 * Implements a modal form in which the user picks a property category and a property name and can
 * optionally attach a filter condition built from a type list and an argument text. The caller
 * passes the zone, custom-property and external-property sources in the constructor. These sources
 * feed the category list once and the property list whenever the category changes. Value-change
 * handlers keep the enabled state of the filter controls and the OK button in step with the
 * inputs, and OnFormClosing validates only an OK close. The Filter property converts between the
 * two filter controls and MatchingExpression objects in both directions. The GC.KeepAlive calls
 * throughout only keep the form reachable up to that point and do not affect any result.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.MatchingExpressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Drawing
{
    public class EntityTreePropertySelectDialog : Form, IHelpTopic
    {
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        private Container components;
        private ValueBox propertyValueBox;
        private ValueBox categoryValueBox;
        private FlatButton historyButton;
        private CheckBox filterCheckBox;
        private ValueBox filterTypeValueBox;
        private ValueBox filterArgumentValueBox;
        private Button buttonOK;
        private Button buttonCancel;
        private FlatButton propertySpuitButton;
        /// <summary>
        /// Supplies the zone categories listed for the space category in
        /// UpdatePropertyValueBoxItems.
        /// </summary>
        private ZoneSetting zoneSetting;
        /// <summary>
        /// Supplies the property names for custom categories, and is passed to GetCategoryList when
        /// the category list is built.
        /// </summary>
        private CustomPropertySettings customPropertySettings;
        /// <summary>
        /// Maps external categories to their loaded property names; a category missing from it
        /// leaves the property list empty.
        /// </summary>
        private LoadedExternalPropertyNames loadedExternalPropertyNames;

        public EntityTreePropertySelectDialog(
          ZoneSetting zoneSetting,
          CustomPropertySettings customPropertySettings,
          LoadedExternalPropertyNames loadedExternalPropertyNames)
        {
            // Stays false if any step below throws, so the finally block can release the
            // half-built form instead of leaking its handles.
            bool succeeded = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
                // Overrides the None border that InitializeComponent applies from the designer.
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.zoneSetting = zoneSetting;
                this.customPropertySettings = customPropertySettings;
                this.loadedExternalPropertyNames = loadedExternalPropertyNames;
                // Categories named in this set are hidden from the list, based on the
                // application's option flags.
                var exceptCategoryNames = PropertyExportPropertyInfo.GetExceptCategoryNames(Application.Info.AcademicOption, Application.Info.DordeNoAddin);
                foreach (string category in Application.PropertyInfos.GetCategoryList(loadedExternalPropertyNames, customPropertySettings))
                {
                    if (!exceptCategoryNames.Contains(category))
                        this.categoryValueBox.Items.Add((object)category);
                }
                GC.KeepAlive((object)this);
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Releases the components container first; the finally block ensures base.Dispose still
        /// runs if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EntityTreePropertySelectDialog));
            this.propertyValueBox = new ValueBox();
            this.categoryValueBox = new ValueBox();
            this.historyButton = new FlatButton();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.filterCheckBox = new CheckBox();
            this.filterTypeValueBox = new ValueBox();
            this.filterArgumentValueBox = new ValueBox();
            this.propertySpuitButton = new FlatButton();
            this.SuspendLayout();
            resources.ApplyResources((object)this.propertyValueBox, "propertyValueBox");
            this.propertyValueBox.Name = "propertyValueBox";
            this.propertyValueBox.Style = ValueBoxStyle.DropDown;
            this.propertyValueBox.ValueChanged += new EventHandler(this.PropertyValueBoxChanged);
            resources.ApplyResources((object)this.categoryValueBox, "categoryValueBox");
            this.categoryValueBox.Name = "categoryValueBox";
            this.categoryValueBox.Style = ValueBoxStyle.DropDownList;
            this.categoryValueBox.SelectedIndexChanged += new EventHandler(this.CategoryValueBoxChanged);
            resources.ApplyResources((object)this.historyButton, "historyButton");
            this.historyButton.DropDownButton = true;
            this.historyButton.FlatStyle = false;
            this.historyButton.Name = "historyButton";
            this.historyButton.ShowText = false;
            this.historyButton.ButtonClick += new EventHandler(this.HistoryButtonClicked);
            resources.ApplyResources((object)this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.filterCheckBox, "filterCheckBox");
            this.filterCheckBox.Name = "filterCheckBox";
            this.filterCheckBox.UseVisualStyleBackColor = true;
            this.filterCheckBox.CheckedChanged += new EventHandler(this.FilterCheckBoxChanged);
            resources.ApplyResources((object)this.filterTypeValueBox, "filterTypeValueBox");
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items1"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items2"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items3"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items4"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items5"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items6"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items7"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items8"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items9"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items10"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items11"));
            this.filterTypeValueBox.Items.Add((object)resources.GetString("filterTypeValueBox.Items12"));
            this.filterTypeValueBox.Name = "filterTypeValueBox";
            this.filterTypeValueBox.SelectedIndex = 0;
            this.filterTypeValueBox.Style = ValueBoxStyle.DropDownList;
            this.filterTypeValueBox.SelectedIndexChanged += new EventHandler(this.FilterTypeValueBoxChanged);
            resources.ApplyResources((object)this.filterArgumentValueBox, "filterArgumentValueBox");
            this.filterArgumentValueBox.Name = "filterArgumentValueBox";
            this.filterArgumentValueBox.ValueChanged += new EventHandler(this.FilterArgumentValueBoxChanged);
            resources.ApplyResources((object)this.propertySpuitButton, "propertySpuitButton");
            this.propertySpuitButton.ButtonImageKey = "Dropper";
            this.propertySpuitButton.FlatStyle = false;
            this.propertySpuitButton.Name = "propertySpuitButton";
            this.propertySpuitButton.ShowImage = true;
            this.propertySpuitButton.ButtonClick += new EventHandler(this.PropertySpuitButtonClick);
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl)this.buttonCancel;
            this.Controls.Add((Control)this.propertySpuitButton);
            this.Controls.Add((Control)this.filterArgumentValueBox);
            this.Controls.Add((Control)this.filterTypeValueBox);
            this.Controls.Add((Control)this.filterCheckBox);
            this.Controls.Add((Control)this.propertyValueBox);
            this.Controls.Add((Control)this.categoryValueBox);
            this.Controls.Add((Control)this.historyButton);
            this.Controls.Add((Control)this.buttonCancel);
            this.Controls.Add((Control)this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = nameof(EntityTreePropertySelectDialog);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public string SelectedCategory
        {
            get
            {
                string str = this.categoryValueBox.Value;
                GC.KeepAlive((object)this);
                return str;
            }
            set
            {
                // Changing the selection raises SelectedIndexChanged, which rebuilds the property
                // list and clears the property value, so callers must set the category before the
                // property.
                this.categoryValueBox.SelectedIndex = this.categoryValueBox.IndexOfValue(value);
                GC.KeepAlive((object)this);
            }
        }

        public string SelectedProperty
        {
            get
            {
                string str = this.propertyValueBox.Value;
                GC.KeepAlive((object)this);
                return str;
            }
            set
            {
                this.propertyValueBox.Value = value;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Returns null when the filter box is unchecked. Otherwise the selected type index chooses
        /// the expression class, and the argument text becomes its value or, for indices 9 to 11,
        /// its day count.
        /// </summary>
        public MatchingExpression Filter
        {
            get
            {
                if (!this.filterCheckBox.Checked)
                {
                    GC.KeepAlive((object)this);
                    return (MatchingExpression)null;
                }
                switch (this.filterTypeValueBox.SelectedIndex)
                {
                    case 0:
                        GreaterOrEqualsExpression orEqualsExpression = new GreaterOrEqualsExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)orEqualsExpression;
                    case 1:
                        LessOrEqualsExpression lessOrEqualsExpression = new LessOrEqualsExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)lessOrEqualsExpression;
                    case 2:
                        GreaterExpression greaterExpression = new GreaterExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)greaterExpression;
                    case 3:
                        LessExpression lessExpression = new LessExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)lessExpression;
                    case 4:
                        ContainsExpression containsExpression = new ContainsExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)containsExpression;
                    case 5:
                        NotContainsExpression notContainsExpression = new NotContainsExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)notContainsExpression;
                    case 6:
                        EqualsExpression equalsExpression = new EqualsExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)equalsExpression;
                    case 7:
                        NotEqualsExpression notEqualsExpression = new NotEqualsExpression(this.filterArgumentValueBox.Value);
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)notEqualsExpression;
                    case 8:
                        // Index 8 ignores the argument and builds a zero-day DaysLaterExpression;
                        // GetFilterIndex maps that back to 8.
                        return (MatchingExpression)new DaysLaterExpression(0);
                    case 9:
                        // Example: index 9 with argument "3" yields DaysLaterExpression(3).
                        DaysLaterExpression daysLaterExpression = new DaysLaterExpression(StringConvert.ToInt32(this.filterArgumentValueBox.Value));
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)daysLaterExpression;
                    case 10:
                        OnOrAfterDaysExpression orAfterDaysExpression = new OnOrAfterDaysExpression(StringConvert.ToInt32(this.filterArgumentValueBox.Value));
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)orAfterDaysExpression;
                    case 11:
                        OnOrBeforeDaysExpression beforeDaysExpression = new OnOrBeforeDaysExpression(StringConvert.ToInt32(this.filterArgumentValueBox.Value));
                        GC.KeepAlive((object)this);
                        return (MatchingExpression)beforeDaysExpression;
                    case 12:
                        // Index 12 has no argument and is stored as an equals-empty match;
                        // GetFilterIndex tells it apart from index 6 by its empty value.
                        return (MatchingExpression)new EqualsExpression(string.Empty);
                    default:
                        return (MatchingExpression)null;
                }
            }
            // A null filter or an unrecognised expression type gives index -1, which unchecks the
            // box and resets the type to 0. Setting Checked and SelectedIndex fires their change
            // handlers, so the enabled states and the OK button refresh here.
            set
            {
                int filterIndex = this.GetFilterIndex(value);
                byte hasFilter;
                int index;
                if (0 > filterIndex)
                    hasFilter = (byte)0;
                else
                    hasFilter = (byte)1;
                byte filterOn = hasFilter;
                string filterArgument = this.GetFilterArgument(value);
                this.filterCheckBox.Checked = (uint)filterOn > 0U;
                if (0 > filterIndex)
                    index = 0;
                else
                    index = filterIndex;
                this.filterTypeValueBox.SelectedIndex = index;
                this.filterArgumentValueBox.Value = filterArgument;
                GC.KeepAlive((object)this);
            }
        }

        /// <summary>
        /// Reads true if any one of the four property-selection controls is enabled; the setter
        /// enables or disables all four together.
        /// </summary>
        public bool CanEditProperty
        {
            get
            {
                int anyEnabled;
                if (!this.categoryValueBox.Enabled && !this.propertyValueBox.Enabled && !this.propertySpuitButton.Enabled && !this.historyButton.Enabled)
                    anyEnabled = 0;
                else
                    anyEnabled = 1;
                GC.KeepAlive((object)this);
                return (uint)(byte)anyEnabled > 0U;
            }
            set
            {
                this.categoryValueBox.Enabled = value;
                this.propertyValueBox.Enabled = value;
                this.propertySpuitButton.Enabled = value;
                this.historyButton.Enabled = value;
                GC.KeepAlive((object)this);
            }
        }

        public virtual string GetHelpTopic()
        {
            return "Main.EntityTreeBar";
        }

        /// <summary>
        /// Restores the last category saved by UpdateParameters, with an empty default, and through
        /// the SelectedCategory setter also reloads the property list.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.SelectedCategory = Application.Parameters.GetString("Drawing.EntityTreeSettingsDialog.CategoryName", "");
            GC.KeepAlive((object)this);
        }

        public virtual void UpdateParameters()
        {
            Application.Parameters.set_String("Drawing.EntityTreeSettingsDialog.CategoryName", this.SelectedCategory);
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of any listed expression returns -1 and the
        /// setter treats it as no filter. The returned indices match the Filter getter's switch.
        /// </summary>
        private int GetFilterIndex(MatchingExpression filter)
        {
            if (filter == null)
                return -1;
            Type type = filter.GetType();
            if (type == typeof(GreaterOrEqualsExpression))
            {
                GC.KeepAlive((object)this);
                return 0;
            }
            if (type == typeof(LessOrEqualsExpression))
            {
                GC.KeepAlive((object)this);
                return 1;
            }
            if (type == typeof(GreaterExpression))
            {
                GC.KeepAlive((object)this);
                return 2;
            }
            if (type == typeof(LessExpression))
            {
                GC.KeepAlive((object)this);
                return 3;
            }
            if (type == typeof(ContainsExpression))
            {
                GC.KeepAlive((object)this);
                return 4;
            }
            if (type == typeof(NotContainsExpression))
            {
                GC.KeepAlive((object)this);
                return 5;
            }
            if (type == typeof(EqualsExpression))
            {
                // An equals filter with a null or empty value maps to the no-argument entry 12
                // rather than 6.
                if (string.IsNullOrEmpty(((ValueMatchingExpression)(filter as EqualsExpression)).Value))
                {
                    GC.KeepAlive((object)this);
                    return 12;
                }
                return 6;
            }
            if (type == typeof(NotEqualsExpression))
            {
                GC.KeepAlive((object)this);
                return 7;
            }
            if (type == typeof(DaysLaterExpression))
            {
                // A zero-day DaysLaterExpression maps to the no-argument entry 8; any other day
                // count maps to 9.
                if (((DaysMatchingExpression)(filter as DaysLaterExpression)).Days == 0)
                {
                    GC.KeepAlive((object)this);
                    return 8;
                }
                return 9;
            }
            if (type == typeof(OnOrAfterDaysExpression))
            {
                GC.KeepAlive((object)this);
                return 10;
            }
            if (!(type == typeof(OnOrBeforeDaysExpression)))
                return -1;
            GC.KeepAlive((object)this);
            return 11;
        }

        /// <summary>
        /// Produces the argument text for the Filter setter: the value for value-based expressions,
        /// or the day count as a string for day-based ones.
        /// </summary>
        private string GetFilterArgument(MatchingExpression filter)
        {
            if (filter == null)
                return "";
            if (filter is ValueMatchingExpression matchingExpression)
            {
                string s = matchingExpression.Value;
                GC.KeepAlive((object)this);
                return s;
            }
            // Tested before the general day-based case so that a zero-day DaysLaterExpression,
            // which is shown as entry 8 with a disabled argument, gives "" instead of "0"; the
            // other day types still give "0".
            if (filter is DaysLaterExpression daysLaterExpression)
            {
                if (((DaysMatchingExpression)daysLaterExpression).Days == 0)
                {
                    GC.KeepAlive((object)this);
                    return "";
                }
                int dayCount = ((DaysMatchingExpression)daysLaterExpression).Days;
                string str = dayCount.ToString();
                GC.KeepAlive((object)this);
                return str;
            }
            if (filter is DaysMatchingExpression matchingExpression1)
            {
                int dayCount2 = matchingExpression1.Days;
                string str = dayCount2.ToString();
                GC.KeepAlive((object)this);
                return str;
            }
            GC.KeepAlive((object)this);
            return "";
        }

        /// <summary>
        /// Runs only when the dialog is closing with OK. It rejects a category and property pair
        /// that PropertyInfos does not know, unless the category is one of the free-name ones, and
        /// a day-based filter whose argument is not an integer.
        /// </summary>
        private bool ValidateValues()
        {
            if (this.categoryValueBox.Enabled || this.propertyValueBox.Enabled)
            {
                if (!this.IsFreeNameCategory(this.categoryValueBox.Value))
                {
                    ValueBox propertyValueBox = this.propertyValueBox;
                    ValueBox categoryValueBox = this.categoryValueBox;
                    if (Application.PropertyInfos.GetIDs(categoryValueBox.Value, propertyValueBox.Value, true).Count == 0)
                    {
                        Application.MessageBox.ShowError("存在しないプロパティ項目は、設定できません。", this.Text);
                        GC.KeepAlive((object)this);
                        return false;
                    }
                }
            }
            int parsed;
            // Index 12 is also at least 9, but its argument box is disabled, so only the day-count
            // entries 9 to 11 reach the parse check.
            if (this.filterArgumentValueBox.Enabled && 9 <= this.filterTypeValueBox.SelectedIndex && !int.TryParse(this.filterArgumentValueBox.Value, out parsed))
            {
                Application.MessageBox.ShowError("条件が正しく設定されていません。", this.Text);
                GC.KeepAlive((object)this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true for the fixed category names listed below and for any category starting
        /// with the custom prefix; ValidateValues skips the existence lookup for these.
        /// </summary>
        private bool IsFreeNameCategory(string category)
        {
            if (category == "カスタム")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category.StartsWith("カスタム"))
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "スペース")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "ハイパーリンク")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "部材パラメータ")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "部材情報")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "親の盤情報 (2次側)")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "盤情報 (1次側)")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            if (category == "イメージ")
            {
                GC.KeepAlive((object)this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the property choices for the current category and clears the typed value first,
        /// so a value from the previous category never remains.
        /// </summary>
        private void UpdatePropertyValueBoxItems()
        {
            this.propertyValueBox.Items.Clear();
            this.propertyValueBox.Value = "";
            string selectedCategory = this.SelectedCategory;
            // The custom name or a bracket-suffixed custom title reads from the custom-property
            // settings, keyed by the category name derived from the title.
            if (selectedCategory == "カスタム" || selectedCategory.StartsWith("カスタム["))
            {
                foreach (CustomPropertySetting customPropertySetting in this.customPropertySettings.GetCustomPropertySettings(CustomPropertySetting.ToCategoryNameFromCategoryTitle(selectedCategory)))
                    this.propertyValueBox.Items.Add((object)customPropertySetting.PropertyName);
            }
            else
            {
                // A parenthesised custom title is an external category; if its names are not
                // loaded, the method ends with the list empty.
                if (selectedCategory.StartsWith("カスタム("))
                {
                    string categoryFromShortTitle = ExternalProperties.ToCategoryFromShortTitle(selectedCategory);
                    if (this.loadedExternalPropertyNames.ContainsKey(categoryFromShortTitle))
                    {
                        foreach (string externalPropertyName in this.loadedExternalPropertyNames[categoryFromShortTitle])
                            this.propertyValueBox.Items.Add((object)externalPropertyName);
                        return;
                    }
                }
                else
                {
                    if (selectedCategory == "スペース")
                    {
                        foreach (ZoneCategory zoneCategory in this.zoneSetting)
                            this.propertyValueBox.Items.Add((object)zoneCategory.ToString());
                        // After the zone categories, this adds the category's regular properties,
                        // skipping IDs with the zone-property prefix.
                        PropertyInfo[] infos = Application.PropertyInfos.GetInfos(selectedCategory, true);
                        int index = 0;
                        if (0 >= infos.Length)
                            return;
                        do
                        {
                            PropertyInfo propertyInfo = infos[index];
                            if (!propertyInfo.ID.StartsWith("Zone.ZoneProperty_"))
                            {
                                string name = propertyInfo.Name;
                                this.propertyValueBox.Items.Add((object)name);
                            }
                            ++index;
                        }
                        while (index < infos.Length);
                        return;
                    }
                    foreach (string name in Application.PropertyInfos.GetNameList(selectedCategory, true))
                        this.propertyValueBox.Items.Add((object)name);
                }
            }
        }

        private void UpdateFilterEnabled()
        {
            if (this.filterCheckBox.Checked)
            {
                this.filterTypeValueBox.Enabled = true;
                // Entries 8 and 12 take no argument, because the Filter getter ignores the text
                // for them, so the argument box is disabled.
                this.filterArgumentValueBox.Enabled = this.filterTypeValueBox.SelectedIndex != 8 && this.filterTypeValueBox.SelectedIndex != 12;
            }
            else
            {
                this.filterTypeValueBox.Enabled = false;
                this.filterArgumentValueBox.Enabled = false;
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Starts disabled and enables OK only when no enabled control is left empty or unselected.
        /// Example: filter checked, type 9, empty argument keeps OK disabled.
        /// </summary>
        private void UpdateOkButtonEnabled()
        {
            this.buttonOK.Enabled = false;
            if (this.categoryValueBox.Enabled && this.categoryValueBox.SelectedIndex < 0)
                GC.KeepAlive((object)this);
            else if (this.propertyValueBox.Enabled && string.IsNullOrEmpty(this.propertyValueBox.Value))
                GC.KeepAlive((object)this);
            else if (this.filterTypeValueBox.Enabled && this.filterTypeValueBox.SelectedIndex < 0)
                GC.KeepAlive((object)this);
            else if (this.filterArgumentValueBox.Enabled && string.IsNullOrEmpty(this.filterArgumentValueBox.Value))
            {
                GC.KeepAlive((object)this);
            }
            else
            {
                this.buttonOK.Enabled = true;
                GC.KeepAlive((object)this);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancel and the dropper's Abort close without validation; only an OK close can be
            // kept open.
            if (this.DialogResult != DialogResult.OK)
                return;
            if (!this.ValidateValues())
                e.Cancel = true;
            GC.KeepAlive((object)this);
        }

        private void HistoryButtonClicked(object sender, EventArgs e)
        {
            // Opens the stored history list under the history button as a non-modal owned
            // drop-down; the selection arrives in HistoryClosed.
            DropDownFormPinList formPinList = new DropDownFormPinList("Drawing.EntityTree.PropertyIDs.History", (StringCollection)null);
            formPinList.SetBounds((Control)this.historyButton, true);
            formPinList.Closed = new DropDownFormPinList.TextHistoryCloseEventHandler(this.HistoryClosed);
            ((Form)formPinList).Show((IWin32Window)this);
        }

        /// <summary>
        /// Accepts only entries shaped "[category]-[property]" and ignores anything else.
        /// </summary>
        private void HistoryClosed(string text, List<bool> pinned)
        {
            if (string.IsNullOrEmpty(text))
                GC.KeepAlive((object)this);
            else if (!text.StartsWith("["))
                GC.KeepAlive((object)this);
            else if (!text.EndsWith("]"))
            {
                GC.KeepAlive((object)this);
            }
            else
            {
                // Example: "[A]-[Bc]" has length 8 and the separator at 2, so the category is
                // Substring(1, 1) = "A" and the property is Substring(5, 8 - 4 - 2) = "Bc".
                int length = text.IndexOf("]-[");
                if (0 > length)
                {
                    GC.KeepAlive((object)this);
                }
                else
                {
                    // The category is set first because changing it clears the property value.
                    this.SelectedCategory = text.Substring(1, length - 1);
                    this.SelectedProperty = text.Substring(length + 3, text.Length - 4 - length);
                    GC.KeepAlive((object)this);
                }
            }
        }

        private void CategoryValueBoxChanged(object sender, EventArgs e)
        {
            this.UpdatePropertyValueBoxItems();
            this.UpdateOkButtonEnabled();
        }

        private void PropertyValueBoxChanged(object sender, EventArgs e)
        {
            this.UpdateOkButtonEnabled();
        }

        private void PropertySpuitButtonClick(object sender, EventArgs e)
        {
            // Abort closes without validation; what Abort means is left to the code that shows the
            // dialog.
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        private void FilterCheckBoxChanged(object sender, EventArgs e)
        {
            this.UpdateFilterEnabled();
            this.UpdateOkButtonEnabled();
        }

        private void FilterTypeValueBoxChanged(object sender, EventArgs e)
        {
            // The filter type decides whether the argument box is enabled, so the enabled state
            // must be refreshed before the OK check reads it.
            this.UpdateFilterEnabled();
            this.UpdateOkButtonEnabled();
        }

        private void FilterArgumentValueBoxChanged(object sender, EventArgs e)
        {
            this.UpdateOkButtonEnabled();
        }
    }
}
