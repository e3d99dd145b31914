/*
 * A modal dialog for choosing a category and property through an embedded SelectPropertyButton,
 * plus an export mode (value or sum), an optional output format and an optional read item. Edits
 * in the embedded selector raise the category-changed and property-changed handlers. These rebuild
 * the format list, force or lock the radio buttons for particular items, and recompute whether OK
 * is enabled. Callers configure the dialog through the Hide*, Remove*, Set* and Add* methods and
 * the public properties before showing it, and read the results back after it closes. On closing
 * with OK, the choice is checked against the known properties before the selector's history is
 * recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using RadioButton = System.Windows.Forms.RadioButton;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Forms {
  public class PropertySelectDialog : Form {
    private Button buttonOK;
    private Button buttonCancel;
    private RadioButton radioButtonValue;
    private RadioButton radioButtonSum;
    private ValueBox comboBoxReadItem;
    private SelectPropertyButton selectPropertyButton;
    private ValueBox comboBoxFormatName;
    private Container components;
    /// <summary>
    /// When true, the OK button and closing checks require a complete, existing selection; when
    /// false, OK is always enabled. The constructor sets it to true.
    /// </summary>
    private bool editOneRow;
    private string historyKey;
    private string categoryNameKey;
    /// <summary>
    /// If set, replaces the built-in item list offered for the non-property category.
    /// </summary>
    public string[] OtherCategoryProperties;
    /// <summary>
    /// Allows "*" as a property name: any category except the non-property one accepts it, and it
    /// forces the value mode.
    /// </summary>
    public bool EnablePropertyAsterisk;

    /// <summary>
    /// Raised, with the dialog as sender, just before the dialog closes with Abort after the
    /// selector's spuit button is clicked.
    /// </summary>
    public event EventHandler SpuitButtonClicked;

    public string CategoryName {
      get { return this.selectPropertyButton.CategoryName; }
      set { this.selectPropertyButton.CategoryName = value; }
    }

    public string PropertyName {
      get { return this.selectPropertyButton.PropertyName; }
      set { this.selectPropertyButton.PropertyName = value; }
    }

    public string FormatName {
      get {
        // An empty selection reads as "a", so this getter never returns an empty string.
        if (string.IsNullOrEmpty(this.comboBoxFormatName.Value))
          return "a";
        else
          return this.comboBoxFormatName.Value;
      }
      // Selects the first item whose Value matches; if nothing matches, the current selection is
      // left unchanged.
      set {
        for (int index = 0; index < this.comboBoxFormatName.Items.Count; ++index) {
          if ((this.comboBoxFormatName.Items[index] as ValueListItem).Value == value) {
            this.comboBoxFormatName.SelectedIndex = index;
            break;
          }
        }
      }
    }

    /// <summary>
    /// The sum button wins if checked; if neither button is checked, the result is empty, which
    /// keeps OK disabled in edit mode.
    /// </summary>
    public string ExportValue {
      get {
        if (this.radioButtonSum.Checked)
          return "合計値";
        return this.radioButtonValue.Checked ? "属性値" : "";
      }
      set {
        if (value == "合計値")
          this.radioButtonSum.Checked = true;
        else {
          // Any string other than the two mode literals is ignored, so assigning an empty string
          // does not clear the current choice.
          if (!(value == "属性値"))
            return;
          this.radioButtonValue.Checked = true;
        }
      }
    }

    public bool IsSum {
      get { return this.radioButtonSum.Checked; }
    }

    public StringCollection ZoneCategories {
      get { return this.selectPropertyButton.ZoneCategories; }
      set { this.selectPropertyButton.ZoneCategories = value; }
    }

    public List<string> EntityTreeSettingNames {
      get { return this.selectPropertyButton.EntityTreeSettingNames; }
      set { this.selectPropertyButton.EntityTreeSettingNames = value; }
    }

    public StringCollection ExcludeIDs {
      get { return this.selectPropertyButton.ExcludeIDs; }
      set { this.selectPropertyButton.ExcludeIDs = value; }
    }

    public bool CustomExpressionsPropertySelectable {
      get { return this.selectPropertyButton.CustomExpressionsPropertySelectable; }
      set { this.selectPropertyButton.CustomExpressionsPropertySelectable = value; }
    }

    /// <summary>
    /// Builds the controls and fills the category list from the loaded property categories,
    /// skipping those excluded for the current options. It then appends two fixed categories, so
    /// those always come last. If any step throws, the finally block disposes the half-built form
    /// before the exception propagates.
    /// </summary>
    public PropertySelectDialog(
      string historyKey,
      string categoryNameKey,
      LoadedExternalPropertyNames loadedExternalPropertyNames,
      CustomPropertySettings customPropertySettings) {
      bool constructed = false;
      try {
        this.InitializeComponent();
        DpiHelper.SetupDefaultFont((ContainerControl) this);
        // Overrides the borderless style set in InitializeComponent.
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        // An empty or null key leaves the selector's own history key as it was.
        if (!string.IsNullOrEmpty(historyKey))
          this.selectPropertyButton.HistoryKey = historyKey;
        this.categoryNameKey = categoryNameKey;
        this.selectPropertyButton.LoadedExternalPropertyNames = loadedExternalPropertyNames;
        this.selectPropertyButton.CustomPropertySettings = customPropertySettings;
        var exceptCategoryNames = PropertyExportPropertyInfo.GetExceptCategoryNames(Info.AcademicOption, Info.DordeNoAddin);
        foreach (string current in Application.PropertyInfos.GetCategoryList(loadedExternalPropertyNames, customPropertySettings)) {
          if (!exceptCategoryNames.Contains(current))
            this.selectPropertyButton.CategoryItems.Add((object) current);
        }
        this.editOneRow = true;
        string str1 = "系統管理";
        this.selectPropertyButton.CategoryItems.Add((object) str1);
        string str2 = "プロパティ以外の項目";
        this.selectPropertyButton.CategoryItems.Add((object) str2);
        this.selectPropertyButton.PropertyAlwaysEdit = true;
        this.selectPropertyButton.NoSelectCategory = true;
        this.selectPropertyButton.NoSelectProperty = true;
        constructed = true;
      }
      finally {
        if (!constructed)
          base.Dispose(true);
      }
    }

    /// <summary>
    /// On explicit disposal the component container is released first, and the finally block still
    /// disposes the base form if that throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          this.DisposeComponents();
        }
        finally {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    private void DisposeComponents() {
      Container components = this.components;
      // Nothing is disposed here when no container was assigned.
      if (components != null)
        components.Dispose();
      GC.KeepAlive((object) this);
    }

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof (PropertySelectDialog));
      this.buttonOK = new Button();
      this.buttonCancel = new Button();
      this.radioButtonValue = new RadioButton();
      this.radioButtonSum = new RadioButton();
      this.comboBoxReadItem = new ValueBox();
      this.selectPropertyButton = new SelectPropertyButton();
      this.comboBoxFormatName = new ValueBox();
      this.SuspendLayout();
      resources.ApplyResources((object) this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      resources.ApplyResources((object) this.radioButtonValue, "radioButtonValue");
      this.radioButtonValue.Checked = true;
      this.radioButtonValue.Name = "radioButtonValue";
      this.radioButtonValue.TabStop = true;
      this.radioButtonValue.UseVisualStyleBackColor = true;
      this.radioButtonValue.CheckedChanged += new EventHandler(this.RadioButtonExportValue_CheckedChanged);
      resources.ApplyResources((object) this.radioButtonSum, "radioButtonSum");
      this.radioButtonSum.Name = "radioButtonSum";
      this.radioButtonSum.UseVisualStyleBackColor = true;
      this.radioButtonSum.CheckedChanged += new EventHandler(this.RadioButtonExportValue_CheckedChanged);
      resources.ApplyResources((object) this.comboBoxReadItem, "comboBoxReadItem");
      this.comboBoxReadItem.Name = "comboBoxReadItem";
      this.comboBoxReadItem.Style = ValueBoxStyle.DropDownList;
      resources.ApplyResources((object) this.selectPropertyButton, "selectPropertyButton");
      this.selectPropertyButton.Name = "selectPropertyButton";
      this.selectPropertyButton.SelectSpuitButton = false;
      this.selectPropertyButton.SpuitButtonClicked += new EventHandler(this.PropertySpuitButton_ButtonClick);
      this.selectPropertyButton.PropertyValueChanged += new EventHandler(this.ComboBoxPropertyName_TextChanged);
      this.selectPropertyButton.CategoryChanged += new EventHandler(this.ComboBoxCategoryName_SelectedIndexChanged);
      resources.ApplyResources((object) this.comboBoxFormatName, "comboBoxFormatName");
      this.comboBoxFormatName.Name = "comboBoxFormatName";
      this.comboBoxFormatName.Style = ValueBoxStyle.DropDownList;
      this.comboBoxFormatName.SelectedIndexChanged += new EventHandler(this.ComboBoxFormatName_SelectedIndexChanged);
      resources.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = (IButtonControl) this.buttonCancel;
      this.Controls.Add((Control) this.comboBoxFormatName);
      this.Controls.Add((Control) this.selectPropertyButton);
      this.Controls.Add((Control) this.comboBoxReadItem);
      this.Controls.Add((Control) this.radioButtonSum);
      this.Controls.Add((Control) this.radioButtonValue);
      this.Controls.Add((Control) this.buttonCancel);
      this.Controls.Add((Control) this.buttonOK);
      this.FormBorderStyle = FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PropertySelectDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Layout changes that depend on what the caller configured run here rather than in the
    /// constructor, because the read items are supplied after construction. With no read items, the
    /// combo is removed and the form shrinks. Otherwise the first item is selected when none is.
    /// </summary>
    protected override void OnShown(EventArgs e) {
      base.OnShown(e);
      if (this.comboBoxReadItem.Items.Count == 0)
        this.HideReadItemComboBox();
      else if (this.comboBoxReadItem.SelectedIndex < 0)
        this.comboBoxReadItem.SelectedIndex = 0;
      // Mirrors the asterisk rule in the property-changed handler for a selection already set
      // before showing.
      if (!this.EnablePropertyAsterisk || string.IsNullOrEmpty(this.CategoryName) || !(this.PropertyName == "*"))
        return;
      this.radioButtonValue.Checked = true;
      this.EnableSumValueRadioButtons(false);
    }

    protected override void OnFormClosed(FormClosedEventArgs e) {
      base.OnFormClosed(e);
      // History is recorded only for an accepted result, which OnFormClosing has already
      // validated; Cancel and Abort record nothing.
      if (this.DialogResult == DialogResult.OK)
        this.selectPropertyButton.AddHistory();
      GC.KeepAlive((object) this);
    }

    protected override void OnFormClosing(FormClosingEventArgs e) {
      base.OnFormClosing(e);
      // In edit mode an OK close whose category and property do not resolve shows an error, and
      // the close is cancelled so the user can correct the selection.
      if (this.DialogResult == DialogResult.OK && this.editOneRow && !this.EnabledPropertyKey()) {
        ValleLia.Application.MessageBox.ShowError("存在しないプロパティ項目は、設定できません。", ((Form) this).Text);
        e.Cancel = true;
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Loads the last saved category under the caller's key, or under a fixed default key when none
    /// was given; UpdateParameters writes back under the same key.
    /// </summary>
    public virtual void AcquireParameters() {
      if (string.IsNullOrEmpty(this.categoryNameKey)) {
        string name = "CmdPanel.Drawing.PropertySelectDialog.CategoryName";
        this.CategoryName = Parameters.GetString(name, "");
      }
      else
        this.CategoryName = Parameters.GetString(this.categoryNameKey, "");
      GC.KeepAlive((object) this);
    }

    public virtual void UpdateParameters() {
      if (string.IsNullOrEmpty(this.categoryNameKey)) {
        string name = "CmdPanel.Drawing.PropertySelectDialog.CategoryName";
        Parameters.set_String(name, this.CategoryName);
      }
      else
        Parameters.set_String(this.categoryNameKey, this.CategoryName);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// In edit mode, OK requires a category, a property and an export mode. The asterisk is refused
    /// for the non-property category. While the format combo is visible and enabled, the format
    /// name is also checked.
    /// </summary>
    private bool IsEnabledButtonOK() {
      if (!this.editOneRow)
        return true;
      if (!string.IsNullOrEmpty(this.CategoryName) && !string.IsNullOrEmpty(this.PropertyName) && !string.IsNullOrEmpty(this.ExportValue)) {
        if (this.EnablePropertyAsterisk && this.CategoryName == "プロパティ以外の項目" && this.PropertyName == "*") {
          GC.KeepAlive((object) this);
          return false;
        }
        if (this.comboBoxFormatName.Visible && this.comboBoxFormatName.Enabled) {
          bool isEnablePropertyItemFunction = !string.IsNullOrEmpty(this.FormatName);
          GC.KeepAlive((object) this);
          return isEnablePropertyItemFunction;
        }
        GC.KeepAlive((object) this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Parses a history entry of the form "[Cat]-[Name]". The split on "]-[" gives "[Cat" and
    /// "Name]"; the first character of the first part and the last character of the second part are
    /// then dropped, giving "Cat" and "Name".
    /// </summary>
    private bool TryParsePropertyItemFromHistory(
      string text,
      ref string category,
      ref string name) {
      if (string.IsNullOrEmpty(text))
        return false;
      string[] strArray = text.Split(new string[1] {
        "]-["
      }, StringSplitOptions.None);
      // Text with no separator, or with more than one, yields a part count other than two and is
      // rejected without touching the ref arguments.
      if (strArray.Length == 2 && strArray[0].Length != 0 && strArray[1].Length != 0) {
        category = strArray[0].Substring(1);
        int index = strArray[1].Length - 1;
        name = strArray[1].Substring(0, index);
        bool parsed = !string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(name);
        GC.KeepAlive((object) this);
        return parsed;
      }
      GC.KeepAlive((object) this);
      return false;
    }

    /// <summary>
    /// Checks in order whether the current selection names a real item. Categories the selector
    /// treats as free entry pass outright. The non-property category must contain the name in its
    /// item list. Any other category accepts "*" when allowed, or else a property info with that
    /// exact name.
    /// </summary>
    private bool EnabledPropertyKey() {
      string categoryName = this.selectPropertyButton.CategoryName;
      string propertyName = this.selectPropertyButton.PropertyName;
      if (SelectPropertyButton.IsEnterablePropertyItem(categoryName)) {
        GC.KeepAlive((object) this);
        return true;
      }
      if (categoryName == "プロパティ以外の項目") {
        if (this.selectPropertyButton.PropertyItems.Contains((object) propertyName)) {
          GC.KeepAlive((object) this);
          return true;
        }
      }
      else {
        if (this.EnablePropertyAsterisk && propertyName == "*") {
          GC.KeepAlive((object) this);
          return true;
        }
        foreach (PropertyInfo info in Application.PropertyInfos.GetInfos(categoryName, true)) {
          if (info.Name == propertyName) {
            GC.KeepAlive((object) this);
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// A second call does nothing, because the combo is already disabled and its height must not be
    /// subtracted twice.
    /// </summary>
    private void HideReadItemComboBox() {
      if (!this.comboBoxReadItem.Enabled) {
        GC.KeepAlive((object) this);
      }
      else {
        this.comboBoxReadItem.Enabled = false;
        this.comboBoxReadItem.Visible = false;
        foreach (Control control in this.Controls) {
          // Only visible controls not anchored to the bottom move up by the combo height; for a
          // height of 23, a control at Top 60 moves to 37. Bottom-anchored controls follow the
          // form as it shrinks by the same amount.
          if (control.Visible && !control.Anchor.HasFlag((Enum) AnchorStyles.Bottom)) {
            int height = ((Control) this.comboBoxReadItem).Height;
            control.Top -= height;
          }
        }
        int height1 = ((Control) this.comboBoxReadItem).Height;
        this.Height -= height1;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// Rebuilds the format choices for the current category and property, starting enabled and
    /// empty. The size property of one category gets a fixed pair of entries from a named list.
    /// Otherwise, every property info matching the names contributes its title list.
    /// </summary>
    private void SetComboBoxFormatName() {
      this.comboBoxFormatName.Items.Clear();
      this.comboBoxFormatName.Value = "";
      this.comboBoxFormatName.Enabled = true;
      ValueList valueList1 = new ValueList();
      string categoryName = this.CategoryName;
      string propertyName = this.PropertyName;
      if (categoryName == "サイズとルート" && propertyName == "サイズ") {
        string str = "Pipe_AFormatTitle";
        ValueList valueList2 = Application.ValueLists[str];
        int index1 = valueList2.get_IndexOfName("a");
        int index2 = valueList2.get_IndexOfName("ax");
        valueList1.Add(valueList2[index1]);
        valueList1.Add(valueList2[index2]);
      }
      else {
        var iDs = Application.PropertyInfos.GetIDs(categoryName, propertyName);
        bool isFirst = true;
        // The formats offered are those present in every matching info's list, compared by Name
        // and Value; for example, {a,b,c} and {b,c,d} leave {b,c}. If any info has no format ID or
        // no title list, the combo is disabled and left empty.
        foreach (PropertyInfo propertyInfo in Application.PropertyInfos.GetInfos(iDs, true)) {
          if (string.IsNullOrEmpty(propertyInfo.FormatID)) {
            this.comboBoxFormatName.Enabled = false;
            GC.KeepAlive((object) this);
            return;
          }
          string formatId = propertyInfo.FormatID;
          ValueList valueList2 = Application.ValueLists[formatId + "Title"];
          if ((object) valueList2 == null) {
            this.comboBoxFormatName.Enabled = false;
            GC.KeepAlive((object) this);
            return;
          }
          if (isFirst)
            valueList1.AddRange((IEnumerable<ValueListItem>) valueList2);
          else {
            ValueList valueList3 = new ValueList();
            foreach (ValueListItem valueListItem1 in valueList1) {
              foreach (ValueListItem valueListItem2 in valueList2) {
                if (valueListItem1.Name == valueListItem2.Name && valueListItem1.Value == valueListItem2.Value)
                  valueList3.Add(new ValueListItem(valueListItem1.Name, valueListItem1.Value));
              }
            }
            valueList1 = valueList3;
          }
          isFirst = false;
        }
      }
      foreach (ValueListItem valueListItem in valueList1)
        this.comboBoxFormatName.Items.Add((object) new ValueListItem(valueListItem.Value, valueListItem.Name));
      // Selects the first format so that a choice is always made after a rebuild.
      this.comboBoxFormatName.SelectedIndex = 0;
      GC.KeepAlive((object) this);
    }

    private void EnableSumValueRadioButtons(bool enable) {
      this.radioButtonSum.Enabled = enable;
      this.radioButtonValue.Enabled = enable;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Enables or disables the selector's controls together with edit mode and recomputes OK, since
    /// leaving edit mode enables OK unconditionally.
    /// </summary>
    public void SetEditOneRow(bool value) {
      this.editOneRow = value;
      this.selectPropertyButton.EnableControls(value);
      this.buttonOK.Enabled = this.IsEnabledButtonOK();
      GC.KeepAlive((object) this);
    }

    public void HideSpuitButton() {
      this.selectPropertyButton.ShowSpuitButton = false;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Changes the title, hides both radio buttons and shrinks the form by one button height; no
    /// other control is moved.
    /// </summary>
    public void HideRadioButton() {
      ((Form) this).Text = "プロパティ項目";
      this.radioButtonSum.Visible = false;
      this.radioButtonValue.Visible = false;
      int height = this.radioButtonSum.Height;
      this.Height -= height;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Shrinks the form by the combo height and moves both radio buttons up by the same amount,
    /// into the space the combo leaves.
    /// </summary>
    public void HideFormatNameComboBox() {
      this.comboBoxFormatName.Visible = false;
      int height = ((Control) this.comboBoxFormatName).Height;
      this.Height -= height;
      Point point1 = this.radioButtonValue.Location;
      Point point2 = new Point(this.radioButtonValue.Location.X, point1.Y - ((Control) this.comboBoxFormatName).Height);
      this.radioButtonValue.Location = point2;
      Point point3 = this.radioButtonSum.Location;
      Point point4 = new Point(this.radioButtonSum.Location.X, point3.Y - ((Control) this.comboBoxFormatName).Height);
      this.radioButtonSum.Location = point4;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// These three methods take a fixed category out of the selector's list so that it cannot be
    /// chosen.
    /// </summary>
    public void RemoveEntityTreeCategory() {
      string name = "系統管理";
      this.selectPropertyButton.CategoryItems.Remove((object) name);
      GC.KeepAlive((object) this);
    }

    public void RemoveAggregateCategory() {
      string name = "拾い集計";
      this.selectPropertyButton.CategoryItems.Remove((object) name);
      GC.KeepAlive((object) this);
    }

    public void RemoveOtherCategory() {
      string name = "プロパティ以外の項目";
      this.selectPropertyButton.CategoryItems.Remove((object) name);
      GC.KeepAlive((object) this);
    }

    public void AddElParentBoardManagementSecondaryTableItemTitles(IList<string> itemTitles) {
      this.selectPropertyButton.AddElParentBoardManagementSecondaryTableItemTitles((IEnumerable<string>) itemTitles);
      GC.KeepAlive((object) this);
    }

    public void AddElBoardManagementPrimaryTableItemTitles(IList<string> itemTitles) {
      this.selectPropertyButton.AddElBoardManagementPrimaryTableItemTitles((IEnumerable<string>) itemTitles);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Non-null items are appended to any already present; null clears the list, which makes
    /// OnShown hide the combo.
    /// </summary>
    public void SetReadItems(ICollection readItems) {
      if (readItems != null)
        this.comboBoxReadItem.Items.AddRange(readItems);
      else
        this.comboBoxReadItem.Items.Clear();
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Ignored when there are no read items.
    /// </summary>
    public void SelectReadItem(string value) {
      if (this.comboBoxReadItem.Items.Count <= 0)
        return;
      this.comboBoxReadItem.SelectedItem = (object) value;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Returns null when the list is empty or nothing is selected; otherwise returns the selected
    /// item's string form.
    /// </summary>
    public string GetSelectedReadItems() {
      if (this.comboBoxReadItem.Items.Count > 0) {
        object selectedItem = this.comboBoxReadItem.SelectedItem;
        if (selectedItem != null) {
          string str = selectedItem.ToString();
          GC.KeepAlive((object) this);
          return str;
        }
      }
      GC.KeepAlive((object) this);
      return (string) null;
    }

    /// <summary>
    /// Any category change drops the format list and disables it until a property is picked.
    /// </summary>
    public void ComboBoxCategoryName_SelectedIndexChanged(object sender, EventArgs e) {
      this.comboBoxFormatName.Items.Clear();
      this.comboBoxFormatName.Value = "";
      this.comboBoxFormatName.Enabled = false;
      if (this.CategoryName == "プロパティ以外の項目") {
        // The non-property category is filled with the caller's items if given, or else with a
        // built-in list. That list includes three base-point names taken from property infos and
        // the names in a connection-properties value list.
        if (this.OtherCategoryProperties != null)
          this.selectPropertyButton.PropertyItems.AddRange((ICollection) this.OtherCategoryProperties);
        else {
          IList propertyItems = this.selectPropertyButton.PropertyItems;
          propertyItems.Add("個数");
          propertyItems.Add("用紙上の座標（左上基準）");
          propertyItems.Add("用紙上の座標（左下基準）");
          propertyItems.Add("用紙上の座標X（左上基準）");
          propertyItems.Add("用紙上の座標Y（左上基準）");
          propertyItems.Add("用紙上の座標X（左下基準）");
          propertyItems.Add("用紙上の座標Y（左下基準）");
          propertyItems.Add("スリーブリストの位置（X）");
          propertyItems.Add("スリーブリストの位置（Y）");
          propertyItems.Add("スリーブリストの高さ");
          propertyItems.Add(Application.PropertyInfos.GetInfo("Geometry.BasePointX").Name);
          propertyItems.Add(Application.PropertyInfos.GetInfo("Geometry.BasePointY").Name);
          propertyItems.Add(Application.PropertyInfos.GetInfo("Geometry.BasePointZ").Name);
          propertyItems.Add("防火区画貫通の区画");
          propertyItems.Add("防火区画貫通の建築種類");
          propertyItems.Add("防火区画貫通の建築情報");
          propertyItems.Add("防火区画貫通の用途種別");
          propertyItems.Add("防火区画貫通の用途区分");
          propertyItems.Add("防火区画貫通の用途");
          propertyItems.Add("防火区画貫通の材料サブセット");
          propertyItems.Add("防火区画貫通のルートサイズ");
          foreach (ValueListItem item in Application.ValueLists["NonPropertyItem_ConnectionProperties"])
            propertyItems.Add(item.Name);
        }
        // Set only for the non-property category.
        this.selectPropertyButton.PreventEvent = true;
      }
      this.buttonOK.Enabled = this.IsEnabledButtonOK();
      // Radio buttons are re-enabled here; the property-changed handler may lock them again.
      this.EnableSumValueRadioButtons(true);
    }

    /// <summary>
    /// Applies per-item rules to the export mode. The count item forces the sum and locks the
    /// buttons. The coordinate, base-point, fire-compartment and connection items force the value
    /// and lock them. An allowed "*" also forces the value.
    /// </summary>
    public void ComboBoxPropertyName_TextChanged(object sender, EventArgs e) {
      bool enableRadioButtons = true;
      if (this.CategoryName == "プロパティ以外の項目") {
        string propertyName = this.PropertyName;
        if (propertyName == "個数") {
          this.radioButtonSum.Checked = true;
          enableRadioButtons = false;
        }
        else {
          // The base-point names are looked up on each call, so they match whatever names the
          // property infos give.
          bool isValueItem =
            propertyName == "用紙上の座標（左上基準）" ||
            propertyName == "用紙上の座標（左下基準）" ||
            propertyName == "用紙上の座標X（左上基準）" ||
            propertyName == "用紙上の座標Y（左上基準）" ||
            propertyName == "用紙上の座標X（左下基準）" ||
            propertyName == "用紙上の座標Y（左下基準）" ||
            propertyName == "スリーブリストの位置（X）" ||
            propertyName == "スリーブリストの位置（Y）" ||
            propertyName == "スリーブリストの高さ" ||
            propertyName == Application.PropertyInfos.GetInfo("Geometry.BasePointX").Name ||
            propertyName == Application.PropertyInfos.GetInfo("Geometry.BasePointY").Name ||
            propertyName == Application.PropertyInfos.GetInfo("Geometry.BasePointZ").Name ||
            propertyName == "防火区画貫通の区画" ||
            propertyName == "防火区画貫通の建築種類" ||
            propertyName == "防火区画貫通の建築情報" ||
            propertyName == "防火区画貫通の用途種別" ||
            propertyName == "防火区画貫通の用途区分" ||
            propertyName == "防火区画貫通の用途" ||
            propertyName == "防火区画貫通の材料サブセット" ||
            propertyName == "防火区画貫通のルートサイズ";
          if (!isValueItem) {
            foreach (ValueListItem item in Application.ValueLists["NonPropertyItem_ConnectionProperties"]) {
              if (propertyName == item.Name) {
                isValueItem = true;
                break;
              }
            }
          }
          if (isValueItem) {
            this.radioButtonValue.Checked = true;
            enableRadioButtons = false;
          }
        }
      }
      if (this.EnablePropertyAsterisk && !string.IsNullOrEmpty(this.CategoryName) && this.PropertyName == "*") {
        this.radioButtonValue.Checked = true;
        enableRadioButtons = false;
      }
      // Formats are rebuilt only once both a category and a property are set.
      if (!string.IsNullOrEmpty(this.CategoryName) && !string.IsNullOrEmpty(this.PropertyName))
        this.SetComboBoxFormatName();
      // Setting Checked above already raised CheckedChanged, so OK is recomputed again here after
      // the buttons' enabled state is final.
      this.EnableSumValueRadioButtons(enableRadioButtons);
      this.buttonOK.Enabled = this.IsEnabledButtonOK();
      GC.KeepAlive((object) this);
    }

    public void ComboBoxFormatName_SelectedIndexChanged(object sender, EventArgs e) {
      this.buttonOK.Enabled = this.IsEnabledButtonOK();
      GC.KeepAlive((object) this);
    }

    public void RadioButtonExportValue_CheckedChanged(object sender, EventArgs e) {
      this.buttonOK.Enabled = this.IsEnabledButtonOK();
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// The Abort result makes OnFormClosing skip validation and OnFormClosed skip recording
    /// history.
    /// </summary>
    public void PropertySpuitButton_ButtonClick(object sender, EventArgs e) {
      EventHandler eventHandler = this.SpuitButtonClicked;
      if (eventHandler != null)
        eventHandler((object) this, EventArgs.Empty);
      this.DialogResult = DialogResult.Abort;
      this.Close();
    }
  }
}
