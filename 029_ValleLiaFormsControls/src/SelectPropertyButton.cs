/*
 * Provides a two-row picker in which the user chooses a category and then a property item of that
 * category. It also has a dropper ("Spuit") button and a history drop-down button. Each category
 * selection clears the property box and refills it from a source chosen by the category name:
 * custom settings, loaded external names, zone categories, entity tree names, the two board title
 * arrays, or Application.PropertyInfos. The handler then sets the property box style, selects the
 * first item, and raises CategoryChanged and then PropertyUpdated. Host code must assign the
 * public source fields before a category is selected, because the refill reads them only at that
 * moment. AddHistory stores "[category]-[property]" under HistoryKey, and the history list parses
 * a chosen entry back into both boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ValleLia.Tools;

using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Implements IHelpTopic: GetHelpTopic returns the same backing field that HelpTopic exposes.
    /// </summary>
    [Designer(typeof(SelectPropertyButtonDesigner))]

    public class SelectPropertyButton : UserControl, IHelpTopic
    {

        /// <summary>
        /// Its Items are exposed as CategoryItems, and its Value decides which property source a
        /// selection reads.
        /// </summary>
        ValueBox comboBoxCategoryName;

        /// <summary>
        /// Emptied and refilled on every category selection, so anything added to PropertyItems by
        /// hand lasts only until the next selection.
        /// </summary>
        ValueBox comboBoxPropertyName;

        /// <summary>
        /// Set to "" by the constructor, so GetHelpTopic returns "" rather than null until a topic
        /// is assigned.
        /// </summary>
        string helpTopic;

        /// <summary>
        /// Kept without trailing dots by the HistoryKey setter; when it is empty or null,
        /// AddHistory and the history button do nothing.
        /// </summary>
        private string historyKey;

        /// <summary>
        /// When true, each category selection switches both boxes to ListComboBox, whatever the
        /// category is.
        /// </summary>
        private bool propertyCannotEdit;

        /// <summary>
        /// Holds the requested spuit visibility until the button has a handle; OnLoad passes it
        /// back through the ShowSpuitButton setter.
        /// </summary>
        private bool showSpuitButton;

        /// <summary>
        /// Set for the length of the category handler so that ValueChanged events fired by clearing
        /// and selecting the property box do not raise a second PropertyUpdated.
        /// </summary>
        private bool inCategoryChanged;

        /// <summary>
        /// Read for "カスタム" and "カスタム[..." categories and passed to GetCategoryList when a category
        /// is inserted; while null, custom categories get no property items.
        /// </summary>
        public CustomPropertySettings CustomPropertySettings;

        /// <summary>
        /// When false, GetCustomProperies leaves out CustomExpressionsPropertySetting and
        /// CustomCombinationPropertySetting entries.
        /// </summary>
        public bool CustomExpressionsPropertySelectable;

        /// <summary>
        /// Looked up for categories starting with "カスタム("; while null, those categories get no
        /// property items.
        /// </summary>
        public LoadedExternalPropertyNames LoadedExternalPropertyNames;

        /// <summary>
        /// Listed for "スペース": room category names collapse to "部屋", and board territory names are
        /// dropped.
        /// </summary>
        public StringCollection ZoneCategories;

        /// <summary>
        /// Copied into the property box when "系統管理" is selected; null leaves the box empty.
        /// </summary>
        public List<string> EntityTreeSettingNames;

        /// <summary>
        /// IDs left out of both the "スペース" property infos and the PropertyInfos name list of the
        /// other categories.
        /// </summary>
        public StringCollection ExcludeIDs;

        /// <summary>
        /// Set by AddElBoardManagementPrimaryTableItemTitles and listed for "盤情報 (1次側)".
        /// </summary>
        private string[] elBoardManagementPrimaryTableItemTitles;

        /// <summary>
        /// Set by AddElParentBoardManagementSecondaryTableItemTitles and listed for "親の盤情報 (2次側)".
        /// </summary>
        private string[] elParentBoardManagementSecondaryTableItemTitles;

        /// <summary>
        /// Reset to false just before CategoryChanged is raised. A handler that sets it to true
        /// skips the refill, but the style switch, first-item selection and PropertyUpdated still
        /// run.
        /// </summary>
        public bool PreventEvent;

        /// <summary>
        /// When true (and PropertyCannotEdit is false), a category selection leaves the property
        /// box style unchanged.
        /// </summary>
        public bool PropertyAlwaysEdit;

        /// <summary>
        /// When true, OnLoad does not select the first category, so no property list is filled at
        /// load.
        /// </summary>
        public bool NoSelectCategory;

        /// <summary>
        /// When true, a category selection fills the property list but selects no item in it.
        /// </summary>
        public bool NoSelectProperty;

        /// <summary>
        /// Its width is taken from the property box whenever it is shown, both in OnLayout and in
        /// the ShowSpuitButton setter.
        /// </summary>
        FlatButton propertySpuitButton;

        /// <summary>
        /// Enabled only while HistoryKey is non-empty and EnableControls has not disabled it; it
        /// spans both rows at the right edge.
        /// </summary>
        FlatButton dropDownButtonHistory;

        /// <summary>
        /// Backing delegates for the four events below; each is null until a handler is added.
        /// </summary>
        private EventHandler categoryChangedHandler;

        private EventHandler propertyValueChangedHandler;

        private EventHandler propertyUpdatedHandler;

        private EventHandler spuitButtonClickedHandler;

        [Browsable(true)]
        [Description("カテゴリが変更されると発生するイベントです。")]
        [Category("SelectPropertyButton")]
        public event EventHandler CategoryChanged
        {
            // Synchronized on an instance accessor locks on this instance, so concurrent add and
            // remove calls cannot lose a handler in the Combine/Remove read-modify-write.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                categoryChangedHandler = (EventHandler)Delegate.Combine(categoryChangedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                categoryChangedHandler = (EventHandler)Delegate.Remove(categoryChangedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_CategoryChanged(object value0, EventArgs value1)
        {
            // The delegate is copied to a local so that a remove on another thread between the
            // null check and the call cannot leave a null to invoke.
            EventHandler eventHandler = categoryChangedHandler;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        /// <summary>
        /// Raised on every ValueChanged of the property box, including those caused by the clear
        /// and first-item selection inside a category change.
        /// </summary>
        [Category("SelectPropertyButton")]
        [Browsable(true)]
        [Description("プロパティ項目の値が変更されると発生するイベントです。")]
        public event EventHandler PropertyValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                propertyValueChangedHandler = (EventHandler)Delegate.Combine(propertyValueChangedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                propertyValueChangedHandler = (EventHandler)Delegate.Remove(propertyValueChangedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_PropertyValueChanged(object value0, EventArgs value1)
        {
            EventHandler eventHandler = propertyValueChangedHandler;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        /// <summary>
        /// Raised once at the end of each category selection, and on each property value change
        /// that happens outside one.
        /// </summary>
        [Browsable(true)]
        [Description("カテゴリ選択などによるプロパティ項目の更新が完了すると発生するイベントです。")]
        [Category("SelectPropertyButton")]
        public event EventHandler PropertyUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                propertyUpdatedHandler = (EventHandler)Delegate.Combine(propertyUpdatedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                propertyUpdatedHandler = (EventHandler)Delegate.Remove(propertyUpdatedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_PropertyUpdated(object value0, EventArgs value1)
        {
            EventHandler eventHandler = propertyUpdatedHandler;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        /// <summary>
        /// Raised by the dropper button click; this control changes no state of its own in
        /// response.
        /// </summary>
        [Browsable(true)]
        [Category("SelectPropertyButton")]
        [Description("スポイトボタンがクリックされると発生するイベントです。")]
        public event EventHandler SpuitButtonClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                spuitButtonClickedHandler = (EventHandler)Delegate.Combine(spuitButtonClickedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                spuitButtonClickedHandler = (EventHandler)Delegate.Remove(spuitButtonClickedHandler, value);
                GC.KeepAlive(this);
            }
        }

        protected void raise_SpuitButtonClicked(object value0, EventArgs value1)
        {
            EventHandler eventHandler = spuitButtonClickedHandler;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }

        [DefaultValue("")]
        [Description("ヘルプのトピック")]
        [Category("SelectPropertyButton")]
        [Browsable(true)]
        public string HelpTopic
        {
            get
            {
                return this.helpTopic;
            }
            set
            {
                this.helpTopic = value;
            }
        }

        /// <summary>
        /// The getter turns a null backing field into "", so callers never see null.
        /// </summary>
        [Category("SelectPropertyButton")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("履歴を記憶するキーの接頭辞。未指定だと履歴ボタンは無効になります。")]
        public string HistoryKey
        {
            get
            {
                string result;
                if (this.historyKey != null)
                {
                    result = this.historyKey;
                }
                else
                {
                    result = "";
                }
                return result;
            }
            set
            {
                this.historyKey = value;
                if (!string.IsNullOrEmpty(value))
                {
                    // Trailing dots are trimmed, so for example "Panel.Select.." is stored as
                    // "Panel.Select".
                    this.historyKey = this.historyKey.TrimEnd(new char[]
                    {
                        '.'
                    });
                    // Enables the history button as soon as a usable key is set; an empty or null
                    // key disables it.
                    this.EnableHistoryButton(true);
                }
                else
                {
                    this.EnableHistoryButton(false);
                }
            }
        }

        [Localizable(true)]
        [Description("カテゴリのタイトル")]
        [Browsable(true)]
        [Category("SelectPropertyButton")]
        public string CategoryTitle
        {
            // Passes straight through to the category box; the constructor sets "カテゴリ" with a
            // title width of 88.
            get
            {
                string title = this.comboBoxCategoryName.Title;
                GC.KeepAlive(this);
                return title;
            }
            set
            {
                this.comboBoxCategoryName.Title = value;
                GC.KeepAlive(this);
            }
        }

        [Description("カテゴリのタイトル幅")]
        [Browsable(true)]
        [Localizable(true)]
        [Category("SelectPropertyButton")]
        public int CategoryTitleWidth
        {
            get
            {
                int titleWidth = this.comboBoxCategoryName.TitleWidth;
                GC.KeepAlive(this);
                return titleWidth;
            }
            set
            {
                this.comboBoxCategoryName.TitleWidth = value;
                GC.KeepAlive(this);
            }
        }

        [Description("プロパティ項目のタイトル")]
        [Browsable(true)]
        [Category("SelectPropertyButton")]
        [Localizable(true)]
        public string PropertyNameTitle
        {
            // Passes straight through to the property box; the constructor sets "プロパティ項目" with a
            // title width of 88.
            get
            {
                string title = this.comboBoxPropertyName.Title;
                GC.KeepAlive(this);
                return title;
            }
            set
            {
                this.comboBoxPropertyName.Title = value;
                GC.KeepAlive(this);
            }
        }

        [Category("SelectPropertyButton")]
        [Browsable(true)]
        [Description("プロパティ項目のタイトル幅")]
        [Localizable(true)]
        public int PropertyNameTitleWidth
        {
            get
            {
                int titleWidth = this.comboBoxPropertyName.TitleWidth;
                GC.KeepAlive(this);
                return titleWidth;
            }
            set
            {
                this.comboBoxPropertyName.TitleWidth = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Read only when a category is selected, so changing it does not restyle the boxes until
        /// the next selection.
        /// </summary>
        [Browsable(true)]
        [Description("編集可能カテゴリであってもプロパティ項目を編集禁止にします。")]
        [Category("SelectPropertyButton")]
        [DefaultValue(false)]
        public bool PropertyCannotEdit
        {
            get
            {
                return this.propertyCannotEdit;
            }
            set
            {
                this.propertyCannotEdit = value;
            }
        }

        [DefaultValue(true)]
        [Description("スポイトボタンの表示・非表示")]
        [Category("SelectPropertyButton")]
        [Browsable(true)]
        public bool ShowSpuitButton
        {
            // Before the button has a handle, the requested value is returned from the field;
            // afterwards, the button's actual visibility is returned.
            get
            {
                bool result;
                if (this.propertySpuitButton.IsHandleCreated)
                {
                    result = this.propertySpuitButton.Visible;
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                    result = this.showSpuitButton;
                }
                return result;
            }
            set
            {
                if (this.propertySpuitButton.IsHandleCreated)
                {
                    // Acts only on a real change, so the property box is never narrowed or widened
                    // twice by the same width.
                    if (this.ShowSpuitButton != value)
                    {
                        if (value)
                        {
                            // For example, a 286-wide property box and a 22-wide button give 264
                            // when the button is shown; hiding it restores 286.
                            int width = this.comboBoxPropertyName.Width - this.propertySpuitButton.Width;
                            this.comboBoxPropertyName.Width = width;
                            this.propertySpuitButton.Visible = true;
                        }
                        else
                        {
                            this.propertySpuitButton.Visible = false;
                            int width2 = this.comboBoxPropertyName.Width;
                            int width3 = this.propertySpuitButton.Width + width2;
                            this.comboBoxPropertyName.Width = width3;
                        }
                    }
                }
                else
                {
                    // Without a handle the value is only stored, and OnLoad applies it later.
                    this.showSpuitButton = value;
                }
            }
        }

        [Browsable(false)]
        public string CategoryName
        {
            get
            {
                // A value that is not a dropdown item is reported in the wrapped form. A typed
                // "Foo" returns "カスタム[Foo]", and an empty value not in the list returns "カスタム[]".
                if (!this.IsExistCategoryInDropDown(this.comboBoxCategoryName.Value))
                {
                    string text = "カスタム[";
                    if (!this.comboBoxCategoryName.Value.StartsWith(text))
                    {
                        string categoryName = this.comboBoxCategoryName.Value;
                        string value = text + categoryName + "]";
                        GC.KeepAlive(this);
                        return value;
                    }
                }
                string value2 = this.comboBoxCategoryName.Value;
                GC.KeepAlive(this);
                return value2;
            }
            set
            {
                // The setter writes the raw value with no wrapping, so a value read from the
                // getter may differ from the value that was set.
                this.comboBoxCategoryName.Value = value;
                GC.KeepAlive(this);
            }
        }

        [Browsable(false)]
        public string PropertyName
        {
            get
            {
                string value = this.comboBoxPropertyName.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.comboBoxPropertyName.Value = value;
                GC.KeepAlive(this);
            }
        }

        [Browsable(false)]
        public ArrayList CategoryItems
        {
            get
            {
                // The returned list is the box's own items collection, so Insert and Add on it
                // change the dropdown directly.
                ValueBoxItems items = this.comboBoxCategoryName.Items;
                GC.KeepAlive(this);
                return items;
            }
        }

        [Browsable(false)]
        public ArrayList PropertyItems
        {
            get
            {
                ValueBoxItems items = this.comboBoxPropertyName.Items;
                GC.KeepAlive(this);
                return items;
            }
        }

        [Browsable(false)]
        public bool SelectSpuitButton
        {
            get
            {
                // Reports and sets only the checked state of the dropper button; what checking
                // means is left to SpuitButtonClicked handlers.
                bool @checked = this.propertySpuitButton.Checked;
                GC.KeepAlive(this);
                return @checked;
            }
            set
            {
                this.propertySpuitButton.Checked = value;
                GC.KeepAlive(this);
            }
        }

        [Browsable(false)]
        protected override Size DefaultSize
        {
            get
            {
                // Two 22-pixel rows, which match the row height OnLayout uses before DPI scaling.
                Size size = new Size(330, 44);
                Size result = size;
                GC.KeepAlive(this);
                return result;
            }
        }

        [Browsable(false)]
        protected override Padding DefaultMargin
        {
            get
            {
                Padding padding = new Padding(0);
                Padding result = padding;
                GC.KeepAlive(this);
                return result;
            }
        }

        [Browsable(false)]
        protected override Padding DefaultPadding
        {
            get
            {
                Padding padding = new Padding(0);
                Padding result = padding;
                GC.KeepAlive(this);
                return result;
            }
        }

        public SelectPropertyButton()
        {
            // Stays false if any step throws, so the finally disposes the partly built control
            // instead of leaking its children.
            bool constructed = false;
            try
            {
                SuspendLayout();
                comboBoxCategoryName = new ValueBox();
                comboBoxPropertyName = new ValueBox();
                propertySpuitButton = new FlatButton();
                dropDownButtonHistory = new FlatButton();
                comboBoxCategoryName.Name = "comboBoxCategoryName";
                comboBoxCategoryName.Style = ValueBoxStyle.ComboBox;
                comboBoxCategoryName.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
                comboBoxCategoryName.Title = "カテゴリ";
                comboBoxCategoryName.TitleWidth = 88;
                // Owner drawing lets ComboBoxCategoryName_DrawItem show typed values that are not
                // in the list in their "カスタム[...]" form.
                comboBoxCategoryName.OwnerDrawItem = true;


                comboBoxCategoryName.SelectedIndexChanged += new EventHandler(ComboBoxCategoryName_SelectedIndexChanged);
                comboBoxCategoryName.DrawItem += new DrawItemEventHandler(ComboBoxCategoryName_DrawItem);
                Controls.Add(comboBoxCategoryName);
                comboBoxPropertyName.Name = "comboBoxPropertyName";
                comboBoxPropertyName.Style = ValueBoxStyle.ComboBox;
                comboBoxPropertyName.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
                comboBoxPropertyName.Title = "プロパティ項目";
                comboBoxPropertyName.TitleWidth = 88;
                comboBoxPropertyName.ValueChanged += new EventHandler(ComboBoxPropertyName_ValueChanged);
                Controls.Add(comboBoxPropertyName);
                showSpuitButton = true;
                propertySpuitButton.ButtonImageKey = "Dropper";
                propertySpuitButton.FlatStyle = false;
                propertySpuitButton.Name = "propertySpuitButton";
                propertySpuitButton.ShowImage = true;
                propertySpuitButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                propertySpuitButton.ImeMode = ImeMode.NoControl;
                propertySpuitButton.ButtonClick += new EventHandler(PropertySpuitButton_ButtonClick);
                Controls.Add(propertySpuitButton);
                dropDownButtonHistory.DropDownButton = true;
                dropDownButtonHistory.FlatStyle = false;
                dropDownButtonHistory.Name = "dropDownButtonHistory";
                dropDownButtonHistory.ShowText = false;
                dropDownButtonHistory.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                // Starts disabled; HistoryKey's setter or EnableControls turns it on.
                dropDownButtonHistory.Enabled = false;
                dropDownButtonHistory.ButtonClick += new EventHandler(DropDownButtonHistory_Click);
                Controls.Add(dropDownButtonHistory);
                // No layout is forced here; OnLayout sets all positions and sizes when layout next
                // runs.
                ResumeLayout(false);
                helpTopic = "";
                historyKey = "";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(disposing: true);
                }
            }
        }

        /// <summary>
        /// Returns the field rather than the HelpTopic property; subclasses may override it to give
        /// another topic.
        /// </summary>
        public virtual string GetHelpTopic()
        {
            return this.helpTopic;
        }

        public void AddHistory()
        {
            if (string.IsNullOrEmpty(this.historyKey))
            {
                GC.KeepAlive(this);
            }
            else
            {
                // Uses the CategoryName getter, so a custom value is stored wrapped. For example,
                // category "Foo" and property "Bar" give "[カスタム[Foo]]-[Bar]", which
                // TryParsePropertyItemFromHistory splits back into "カスタム[Foo]" and "Bar".
                string text = string.Format("[{0}]-[{1}]", this.CategoryName, this.PropertyName);
                DropDownFormPinList.AddParameter(this.historyKey, text);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// カテゴリ選択とプロパティ選択コントロールのEnabledを設定します
        /// </summary>
        /// <param name="enabled"></param>
        public void EnableControls(bool enabled)
        {
            this.comboBoxCategoryName.Enabled = enabled;
            this.comboBoxPropertyName.Enabled = enabled;
            this.propertySpuitButton.Enabled = enabled;
            // The history button is enabled only if HistoryKey is also non-empty, so passing true
            // alone cannot enable it.
            this.EnableHistoryButton(enabled);
        }

        public void AddElParentBoardManagementSecondaryTableItemTitles(IEnumerable<string> itemTitles)
        {
            // The titles are read only when this category is next selected, so setting them while
            // it is already selected leaves the property box as it is.
            this.elParentBoardManagementSecondaryTableItemTitles = itemTitles.ToArray<string>();
            this.AddCategoryIfNothing("親の盤情報 (2次側)");
        }

        public void AddElBoardManagementPrimaryTableItemTitles(IEnumerable<string> itemTitles)
        {
            this.elBoardManagementPrimaryTableItemTitles = itemTitles.ToArray<string>();
            this.AddCategoryIfNothing("盤情報 (1次側)");
        }

        public static bool IsEnterablePropertyItem(string categoryName)
        {
            // The StartsWith("カスタム") test also covers the "カスタム[" and "カスタム(" forms and the exact
            // "カスタム" value. A null name throws at that StartsWith call.
            return categoryName == "カスタム" || categoryName.StartsWith("カスタム") || categoryName == "スペース" || categoryName == "ハイパーリンク" || categoryName == "部材パラメータ" || categoryName == "部材情報" || categoryName == "系統管理" || categoryName == "親の盤情報 (2次側)" || categoryName == "盤情報 (1次側)" || categoryName == "イメージ";
        }

        public bool IsExistCategoryInDropDown(string categoryName)
        {
            // An empty or null items list counts as "not present", which makes CategoryName wrap
            // any value.
            if (this.comboBoxCategoryName.Items != null && this.comboBoxCategoryName.Items.Count > 0)
            {
                for (int i = 0; i < this.comboBoxCategoryName.Items.Count; i++)
                {
                    // Compares each item's ToString with ordinal string equality, so case and
                    // spacing must match exactly.
                    string obj = this.comboBoxCategoryName.Items[i].ToString();
                    if (categoryName == obj)
                    {
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        private List<string> GetCustomProperies()
        {
            List<string> list = new List<string>();
            // The current category title is turned into a settings category name before the
            // lookup.
            string categoryName = CustomPropertySetting.ToCategoryNameFromCategoryTitle(this.CategoryName);
            foreach (CustomPropertySetting current in this.CustomPropertySettings.GetCustomPropertySettings(categoryName))
            {
                // Expression and combination settings pass only when
                // CustomExpressionsPropertySelectable is true; all other setting types always
                // pass.
                if (this.CustomExpressionsPropertySelectable || (!typeof(CustomExpressionsPropertySetting).IsInstanceOfType(current) && !typeof(CustomCombinationPropertySetting).IsInstanceOfType(current)))
                {
                    list.Add(current.PropertyName);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        private List<string> GetExternalCustomProperties()
        {
            List<string> list = new List<string>();
            // A category key that is missing from LoadedExternalPropertyNames gives an empty list
            // rather than an error.
            string text = ExternalProperties.ToCategoryFromShortTitle(this.CategoryName);
            if (this.LoadedExternalPropertyNames.ContainsKey(text))
            {
                foreach (string current in this.LoadedExternalPropertyNames[text])
                {
                    list.Add(current);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        private List<string> GetZoneCategories()
        {
            List<string> list = new List<string>();
            StringCollection zoneCategories = this.ZoneCategories;
            if (zoneCategories != null)
            {
                foreach (string current in zoneCategories)
                {
                    // Each room category adds its own "部屋" entry, so several room categories give
                    // repeated entries.
                    if (ZoneCategory.IsRoomCategoryName(current))
                    {
                        list.Add("部屋");
                    }
                    else if (!ZoneCategory.IsBoardTerritoryCategoryName(current))
                    {
                        list.Add(current);
                    }
                }
            }
            PropertyInfo[] infos = Application.PropertyInfos.GetInfos("スペース", true);
            for (int i = 0; i < infos.Length; i++)
            {
                PropertyInfo propertyInfo = infos[i];
                // Space property infos whose ID starts with "Zone.ZoneProperty_" are skipped, and
                // the rest are added after the zone categories unless their ID is in ExcludeIDs.
                if (!propertyInfo.ID.StartsWith("Zone.ZoneProperty_"))
                {
                    StringCollection excludeIDs = this.ExcludeIDs;
                    if (excludeIDs == null || !excludeIDs.Contains(propertyInfo.ID))
                    {
                        list.Add(propertyInfo.Name);
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Adds a category only once. When the category is in the application's master category
        /// list, the code looks for the first dropdown item that comes later in that list and
        /// inserts just before that item. If the category is missing from the master list, or no
        /// later item exists, it is appended at the end.
        /// </summary>
        private void AddCategoryIfNothing(string categoryName)
        {
            // A category already in the dropdown is left where it is, so repeated calls do not
            // reorder or duplicate it.
            if (!this.CategoryItems.Contains(categoryName))
            {
                LoadedExternalPropertyNames loadedExternalPropertyNames = this.LoadedExternalPropertyNames;
                CustomPropertySettings customPropertySettings = this.CustomPropertySettings;
                var categoryList = Application.PropertyInfos.GetCategoryList(loadedExternalPropertyNames, customPropertySettings);
                int categoryIndex = categoryList.IndexOf(categoryName);
                if (categoryIndex >= 0)
                {
                    int count = this.CategoryItems.Count;
                    for (int i = 0; i < count; i++)
                    {
                        string text = this.CategoryItems[i].ToString();
                        int otherIndex = categoryList.IndexOf(text);
                        // For example, with master list [A, B, C, D] and dropdown [A, D], adding C
                        // (index 2) skips A (index 0), stops at D (index 3) and inserts at
                        // position 1, giving [A, C, D]. Items missing from the master list give -1
                        // and are passed over.
                        if (otherIndex >= 0 && categoryIndex < otherIndex)
                        {
                            // The dropdown may leave out categories of the master list, so the
                            // position in CategoryItems is used, not the master-list index.
                            this.CategoryItems.Insert(i, categoryName);
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
                this.CategoryItems.Add(categoryName);
            }
            GC.KeepAlive(this);
        }

        private bool TryParsePropertyItemFromHistory(string text, ref string category, ref string name)
        {
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return false;
            }

            // For example, "[Wall]-[Height]" splits into "[Wall" and "Height]". The first
            // character of the first part and the last character of the second part are removed,
            // giving "Wall" and "Height".
            string[] array = text.Split(new string[]
            {
                "]-["
            },
            StringSplitOptions.None);
            bool result;
            // Text with no separator, or with more than one, gives a part count other than 2 and
            // is rejected.
            if (array.Length == 2 && array[0].Length != 0 && array[1].Length != 0)
            {
                category = array[0].Substring(1);
                int nameLength = array[1].Length - 1;
                name = array[1].Substring(0, nameLength);
                // Both outputs are assigned before this check. For example, "[]-[x]" sets category
                // to "" and name to "x" but returns false.
                bool valid = !string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(name);
                GC.KeepAlive(this);
                result = valid;
            }
            else
            {
                GC.KeepAlive(this);
                result = false;
            }
            return result;
        }

        private void EnableHistoryButton(bool enabled)
        {
            // Reads the HistoryKey property, which never returns null, so a null key is treated as
            // empty.
            if (enabled && !string.IsNullOrEmpty(this.HistoryKey))
            {
                this.dropDownButtonHistory.Enabled = true;
            }
            else
            {
                this.dropDownButtonHistory.Enabled = false;
            }
            GC.KeepAlive(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Selecting the first category here runs the full category handler during load,
            // filling the property list and raising both events.
            if (this.comboBoxCategoryName.SelectedIndex < 0 && !this.NoSelectCategory && this.comboBoxCategoryName.Items.Count > 0)
            {
                this.comboBoxCategoryName.SelectedIndex = 0;
            }
            // Passes the stored value back through the setter. If the button has a handle by then,
            // the setter toggles its visibility and adjusts the property box width; otherwise the
            // value stays stored.
            this.ShowSpuitButton = this.showSpuitButton;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            SuspendLayout();
            Size size = new Size(22, 44);
            // The history button takes a DPI-scaled 22x44 and sits at the right edge, spanning
            // both rows; everything else fits in the width to its left.
            this.dropDownButtonHistory.Size = Application.DpiHelper.ToDevice(size);
            int historyWidth = this.dropDownButtonHistory.Width;
            int leftWidth = this.Width - historyWidth;
            Point location = new Point(leftWidth, 0);
            this.dropDownButtonHistory.Location = location;
            Point point = new Point(0, 0);
            this.comboBoxCategoryName.Location = point;
            Size size2 = new Size(leftWidth, Application.DpiHelper.ToDevice(22));
            this.comboBoxCategoryName.Size = size2;
            Size size3 = new Size(22, 22);
            size = Application.DpiHelper.ToDevice(size3);
            this.propertySpuitButton.Size = size;
            // For example, if ToDevice leaves values unchanged and Width is 330, the history
            // button sits at x 308, the category box is 308 wide, the dropper is at x 286, and the
            // property box is 286 wide when the dropper is shown.
            int x = leftWidth - this.propertySpuitButton.Width;
            Point location2 = new Point(x, Application.DpiHelper.ToDevice(22));
            this.propertySpuitButton.Location = location2;
            // The whole point is scaled, so the second row starts at the scaled height of the
            // first.
            Point location3 = new Point(0, 22);
            location3 = Application.DpiHelper.ToDevice(location3);
            this.comboBoxPropertyName.Location = location3;
            // Uses the getter, so before the button has a handle the stored request decides the
            // width.
            if (this.ShowSpuitButton)
            {
                int width = leftWidth - this.propertySpuitButton.Width;
                Size size4 = new Size(width, Application.DpiHelper.ToDevice(22));
                this.comboBoxPropertyName.Size = size4;
            }
            else
            {
                Size size5 = new Size(leftWidth, Application.DpiHelper.ToDevice(22));
                this.comboBoxPropertyName.Size = size5;
            }
            ResumeLayout(false);
        }

        private void ComboBoxCategoryName_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.inCategoryChanged = true;
            // The property list is emptied before CategoryChanged is raised, so handlers see an
            // empty property box.
            this.PropertyItems.Clear();
            this.comboBoxPropertyName.Value = "";
            // Reset on each selection so that a true value left by an earlier handler does not
            // suppress this refill.
            this.PreventEvent = false;
            // イベント通知
            raise_CategoryChanged(this, EventArgs.Empty);
            // Read after the event, so any change a handler makes to the category value is used
            // for the refill.
            string categoryName = this.CategoryName;
            if (!this.PreventEvent)
            {
                List<string> list = null;
                // "カスタム" and "カスタム[..." read CustomPropertySettings, while "カスタム(..." reads the
                // loaded external names; neither prefix matches the other's form.
                if (categoryName == "カスタム" || categoryName.StartsWith("カスタム["))
                {
                    if (this.CustomPropertySettings != null)
                    {
                        list = this.GetCustomProperies();
                    }
                }
                else if (categoryName.StartsWith("カスタム("))
                {
                    if (this.LoadedExternalPropertyNames != null)
                    {
                        list = this.GetExternalCustomProperties();
                    }
                }
                else if (categoryName == "スペース")
                {
                    list = this.GetZoneCategories();
                }
                else if (categoryName == "系統管理")
                {
                    List<string> entityTreeSettingNames = this.EntityTreeSettingNames;
                    if (entityTreeSettingNames != null)
                    {
                        list = new List<string>(entityTreeSettingNames.ToArray());
                    }
                }
                else if (categoryName == "親の盤情報 (2次側)")
                {
                    string[] array = this.elParentBoardManagementSecondaryTableItemTitles;
                    if (array != null)
                    {
                        list = new List<string>(array);
                    }
                }
                else if (categoryName == "盤情報 (1次側)")
                {
                    string[] primaryTitles = this.elBoardManagementPrimaryTableItemTitles;
                    if (primaryTitles != null)
                    {
                        list = new List<string>(primaryTitles);
                    }
                }
                else
                {
                    // PropertyInfos takes its own string collection, so the excluded IDs are copied into one.
                    var excludeIDs = new ValleLia.Tools.StringCollection();
                    // IDs are copied without duplicates; a null ExcludeIDs gives an empty
                    // exclusion set.
                    if (this.ExcludeIDs != null) foreach (string id in this.ExcludeIDs) if (!excludeIDs.Contains(id)) excludeIDs.Add(id);
                    list = new List<string>(Application.PropertyInfos.GetNameList(categoryName, true, excludeIDs).OfType<string>());
                }
                // A null list means the source was not assigned, and the property box stays empty.
                if (list != null)
                {
                    foreach (string current in list)
                    {
                        this.PropertyItems.Add(current);
                    }
                }
            }
            // PropertyCannotEdit takes precedence over PropertyAlwaysEdit, and it is the only
            // branch that restyles the category box as well.
            if (this.PropertyCannotEdit)
            {
                this.comboBoxPropertyName.Style = ValueBoxStyle.ListComboBox;
                this.comboBoxCategoryName.Style = ValueBoxStyle.ListComboBox;
            }
            else if (!this.PropertyAlwaysEdit)
            {
                if (SelectPropertyButton.IsEnterablePropertyItem(categoryName))
                {
                    this.comboBoxPropertyName.Style = ValueBoxStyle.ComboBox;
                }
                else
                {
                    this.comboBoxPropertyName.Style = ValueBoxStyle.ListComboBox;
                }
            }
            // Selecting the first item fires ValueChanged, which raises PropertyValueChanged but
            // not PropertyUpdated, because inCategoryChanged is still set.
            if (!this.NoSelectProperty && this.comboBoxPropertyName.Items.Count > 0)
            {
                this.comboBoxPropertyName.SelectedIndex = 0;
            }
            // イベント通知
            raise_PropertyUpdated(this, EventArgs.Empty);
            // Cleared only after PropertyUpdated has been raised, so that event fires exactly once
            // per selection that completes.
            this.inCategoryChanged = false;
        }

        private void ComboBoxPropertyName_ValueChanged(object sender, EventArgs e)
        {
            // イベント通知
            raise_PropertyValueChanged(this, EventArgs.Empty);
            // During a category change, PropertyUpdated is raised by the category handler instead,
            // once at its end.
            if (!this.inCategoryChanged)
            {
                // イベント通知
                raise_PropertyUpdated(this, EventArgs.Empty);
            }
        }

        private void ComboBoxCategoryName_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The edit area of the closed box needs its own drawing; list rows come through the
            // e.Index branch below.
            if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
            {
                // The wrapped form is shown only while the box is unfocused, so the raw text stays
                // visible during editing.
                if (!this.comboBoxCategoryName.Focused && !string.IsNullOrEmpty(this.comboBoxCategoryName.Text) && !this.IsExistCategoryInDropDown(this.comboBoxCategoryName.Value))
                {
                    string text = this.comboBoxCategoryName.Value;
                    string customPrefix = "カスタム[";
                    // Wraps the box's Text rather than its Value, so for example an unlisted "Foo"
                    // is drawn as "カスタム[Foo]".
                    if (!text.StartsWith(customPrefix))
                    {
                        string categoryName = this.comboBoxCategoryName.Text;
                        string value = "]";
                        text = customPrefix + categoryName + value;
                    }
                    Color backColor = e.BackColor;
                    Color foreColor = e.ForeColor;
                    Rectangle bounds = e.Bounds;
                    ControlPaint.DrawTextItem(e.Graphics, text, e.Font, bounds, foreColor, backColor);
                    e.DrawFocusRectangle();
                    GC.KeepAlive(this);
                    return;
                }
                Color backColor2 = e.BackColor;
                Color foreColor2 = e.ForeColor;
                Rectangle bounds2 = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, this.comboBoxCategoryName.GetDisplayItemText(e.Index), e.Font, bounds2, foreColor2, backColor2);
                e.DrawFocusRectangle();
                return;
            }
            else if (e.Index >= 0)
            {
                Color backColor3 = e.BackColor;
                Color foreColor3 = e.ForeColor;
                Rectangle bounds3 = e.Bounds;
                ControlPaint.DrawTextItem(e.Graphics, this.comboBoxCategoryName.GetDisplayItemText(e.Index), e.Font, bounds3, foreColor3, backColor3);
            }
            GC.KeepAlive(this);
        }

        private void DropDownButtonHistory_Click(object sender, EventArgs e)
        {
            // Without a key there is no history to show, so the click is ignored.
            if (string.IsNullOrEmpty(this.historyKey))
            {
                GC.KeepAlive(this);
                return;
            }
            DropDownFormPinList dropDownFormPinList = new DropDownFormPinList(this.historyKey, null);
            dropDownFormPinList.SetBounds(this.dropDownButtonHistory, true);
            // The Closed callback receives the chosen text; TryParsePropertyItemFromHistory and
            // DropDownFormPinList_Closed turn it back into both values.
            dropDownFormPinList.Closed = (DropDownFormPinList.TextHistoryCloseEventHandler)Delegate.Combine(dropDownFormPinList.Closed, new DropDownFormPinList.TextHistoryCloseEventHandler(this.DropDownFormPinList_Closed));
            dropDownFormPinList.Show(this);
        }

        /// <summary>
        /// 項目選択フォームが閉じられたときの処理
        /// </summary>
        /// <param name="text"></param>
        /// <param name="checkes"></param>
        private void DropDownFormPinList_Closed(string text, List<bool> checkes)
        {
            // An empty text means nothing was chosen, and both boxes keep their values.
            if (string.IsNullOrEmpty(text))
            {
                GC.KeepAlive(this);
                return;
            }
            string categoryName = null;
            string propertyName = null;
            // The category is written first, so any property refill it triggers runs before the
            // property name is set.
            if (TryParsePropertyItemFromHistory(text, ref categoryName, ref propertyName))
            {
                this.CategoryName = categoryName;
                this.PropertyName = propertyName;
            }
        }

        private void PropertySpuitButton_ButtonClick(object sender, EventArgs e)
        {
            // イベント通知
            raise_SpuitButtonClicked(this, EventArgs.Empty);
        }
    }
}
