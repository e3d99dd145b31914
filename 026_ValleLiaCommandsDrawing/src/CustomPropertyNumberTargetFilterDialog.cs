/*
 * Shows a two-tab dialog that tallies the values of custom or external properties and of "Parts."
 * properties across the entities drawn in the current viewport, and lets the user check which
 * values to keep. The constructor gathers the entities, builds filterInformation from them,
 * overlays check states saved in the document settings, and fills both drop-down lists. Picking a
 * property in a list copies the previous tree's check boxes back into its FilterInfo and rebuilds
 * the tree for the new one. GetFilterInformation flushes the tree that is still showing and
 * returns the shared filterInformation. AcquireParameters and UpdateParameters restore and store
 * the selected tab and property names.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using static ValleLia.Application;
using Cursors = System.Windows.Forms.Cursors;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Drawing {
  public class CustomPropertyNumberTargetFilterDialog : Form {
    private Button okButton;
    private Button cancelButton;
    private System.ComponentModel.IContainer components;
    private TabControl tabControl;
    private TabPage tabPageCustom;
    private ThreeStateCheckTreeView customTreeView;
    private ValueBox customPropertyValueBox;
    private TabPage tabPageParts;
    private ThreeStateCheckTreeView partsTreeView;
    private ValueBox partsPropertyValueBox;
    private Command command;
    private string targetProperty;
    private StringCollection targetPathList;
    /// <summary>
    /// Holds the per-property value tallies and their check states for both tabs. Each tree view
    /// only mirrors one FilterInfo at a time, so this object holds the state between selections.
    /// </summary>
    private CustomPropertyNumber.FilterInformation filterInformation;
    /// <summary>
    /// Index into CustomInfos of the property whose values customTreeView is showing, or -1 when
    /// none is shown. The handlers treat a drop-down index as a CustomInfos index, which holds
    /// because items are added in CustomInfos order.
    /// </summary>
    private int currentCustomIndex;
    private int currentPartsIndex;
    private FlatButton checkallButtonCustom;
    private FlatButton uncheckallButtonCustom;
    private FlatButton checkallButtonParts;
    private FlatButton uncheckallButtonParts;

    /// <summary>
    /// Creates a new instance of the <see cref="CustomPropertyNumberTargetFilterDialog">CustomPropertyNumberTargetFilterDialog</see> class with the specified settings.
    /// </summary>
    /// <param name="command">The <see cref="Command">Command</see>.</param>
    /// <param name="targetProperty">The target property.</param>
    /// <param name="targetPathList">The <see cref="StringCollection">StringCollection</see> of element types which specify the 3D parts.</param>
    public CustomPropertyNumberTargetFilterDialog(Command command, string targetProperty,
      StringCollection targetPathList) {
			// InitializeComponent sets FormBorderStyle to None, so the form is made sizable again
			// here. Its designed size becomes the minimum size so the layout cannot be shrunk.
			InitializeComponent();
      this.FormBorderStyle = FormBorderStyle.Sizable;
      this.MinimumSize = this.Size;
      DpiHelper.SetupDefaultFont(this);

      // Keeps the main form's cursor so it can be put back once the entity scan and list filling
      // are done.
      Cursor cursor = Application.MainForm.Cursor;
      Application.MainForm.Cursor = Cursors.WaitCursor;

      this.command = command;
      this.targetProperty = targetProperty;
      this.targetPathList = targetPathList;

      // The order matters: the two Set methods read filterInformation, so it must be built and
      // sorted before the drop-down lists are filled.
      DbEntities entities = this.GetTargetEntities();
      this.CreateFilterInformation(entities);
      this.SetFilterInformation_Custom();
      this.SetFilterInformation_Parts();

      Application.MainForm.Cursor = cursor;
    }

    /// <summary>
    /// Releases all resources used by this <see cref="CustomPropertyNumberTargetFilterDialog">CustomPropertyNumberTargetFilterDialog</see>.
    /// </summary>
    /// <param name="disposing">
    /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
    /// </param>
    [HandleProcessCorruptedStateExceptions()]
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          // Disposes the designer container before the base form is disposed.
          fs();
        }
        finally { base.Dispose(disposing); }
      } else { base.Dispose(disposing); }
    }

    #region InitializeComponent
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPropertyNumberTargetFilterDialog));
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPageCustom = new System.Windows.Forms.TabPage();
      this.customPropertyValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.checkallButtonCustom = new ValleLia.Forms.Controls.FlatButton();
      this.uncheckallButtonCustom = new ValleLia.Forms.Controls.FlatButton();
      this.customTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
      this.tabPageParts = new System.Windows.Forms.TabPage();
      this.checkallButtonParts = new ValleLia.Forms.Controls.FlatButton();
      this.uncheckallButtonParts = new ValleLia.Forms.Controls.FlatButton();
      this.partsPropertyValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.partsTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
      this.tabControl.SuspendLayout();
      this.tabPageCustom.SuspendLayout();
      this.tabPageParts.SuspendLayout();
      this.SuspendLayout();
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
      // tabControl
      // 
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Controls.Add(this.tabPageCustom);
      this.tabControl.Controls.Add(this.tabPageParts);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      // 
      // tabPageCustom
      // 
      this.tabPageCustom.Controls.Add(this.customPropertyValueBox);
      this.tabPageCustom.Controls.Add(this.checkallButtonCustom);
      this.tabPageCustom.Controls.Add(this.uncheckallButtonCustom);
      this.tabPageCustom.Controls.Add(this.customTreeView);
      resources.ApplyResources(this.tabPageCustom, "tabPageCustom");
      this.tabPageCustom.Name = "tabPageCustom";
      this.tabPageCustom.UseVisualStyleBackColor = true;
      // 
      // customPropertyValueBox
      // 
      resources.ApplyResources(this.customPropertyValueBox, "customPropertyValueBox");
      this.customPropertyValueBox.BoxOnly = true;
      this.customPropertyValueBox.Name = "customPropertyValueBox";
      this.customPropertyValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.customPropertyValueBox.SelectedIndexChanged += new System.EventHandler(this.CustomPropertyValueBox_SelectedIndexChanged);
      // 
      // checkallButtonCustom
      // 
      resources.ApplyResources(this.checkallButtonCustom, "checkallButtonCustom");
      this.checkallButtonCustom.FlatStyle = false;
      this.checkallButtonCustom.Name = "checkallButtonCustom";
      this.checkallButtonCustom.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.checkallButtonCustom.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // uncheckallButtonCustom
      // 
      resources.ApplyResources(this.uncheckallButtonCustom, "uncheckallButtonCustom");
      this.uncheckallButtonCustom.FlatStyle = false;
      this.uncheckallButtonCustom.Name = "uncheckallButtonCustom";
      this.uncheckallButtonCustom.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.uncheckallButtonCustom.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // customTreeView
      // 
      resources.ApplyResources(this.customTreeView, "customTreeView");
      this.customTreeView.CheckAllButton = this.checkallButtonCustom;
      this.customTreeView.Name = "customTreeView";
      this.customTreeView.ShowRootLines = false;
      this.customTreeView.UncheckAllButton = this.uncheckallButtonCustom;
      // 
      // tabPageParts
      // 
      this.tabPageParts.Controls.Add(this.checkallButtonParts);
      this.tabPageParts.Controls.Add(this.uncheckallButtonParts);
      this.tabPageParts.Controls.Add(this.partsPropertyValueBox);
      this.tabPageParts.Controls.Add(this.partsTreeView);
      resources.ApplyResources(this.tabPageParts, "tabPageParts");
      this.tabPageParts.Name = "tabPageParts";
      this.tabPageParts.UseVisualStyleBackColor = true;
      // 
      // checkallButtonParts
      // 
      resources.ApplyResources(this.checkallButtonParts, "checkallButtonParts");
      this.checkallButtonParts.FlatStyle = false;
      this.checkallButtonParts.Name = "checkallButtonParts";
      this.checkallButtonParts.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.checkallButtonParts.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // uncheckallButtonParts
      // 
      resources.ApplyResources(this.uncheckallButtonParts, "uncheckallButtonParts");
      this.uncheckallButtonParts.FlatStyle = false;
      this.uncheckallButtonParts.Name = "uncheckallButtonParts";
      this.uncheckallButtonParts.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.uncheckallButtonParts.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      // 
      // partsPropertyValueBox
      // 
      resources.ApplyResources(this.partsPropertyValueBox, "partsPropertyValueBox");
      this.partsPropertyValueBox.BoxOnly = true;
      this.partsPropertyValueBox.Name = "partsPropertyValueBox";
      this.partsPropertyValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.partsPropertyValueBox.SelectedIndexChanged += new System.EventHandler(this.PartsPropertyValueBox_SelectedIndexChanged);
      // 
      // partsTreeView
      // 
      resources.ApplyResources(this.partsTreeView, "partsTreeView");
      this.partsTreeView.CheckAllButton = this.checkallButtonParts;
      this.partsTreeView.Name = "partsTreeView";
      this.partsTreeView.ShowRootLines = false;
      this.partsTreeView.UncheckAllButton = this.uncheckallButtonParts;
      // 
      // CustomPropertyNumberTargetFilterDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CustomPropertyNumberTargetFilterDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CustomPropertyNumberTargetFilterDialog_FormClosed);
      this.tabControl.ResumeLayout(false);
      this.tabPageCustom.ResumeLayout(false);
      this.tabPageParts.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    private void fs() {
      if (components != null) { components.Dispose(); }
    }

    /// <summary>
    /// Maps to the selected tab index. The setter ignores values outside 0..TabCount-1, so a stored
    /// index of 5 with two tabs leaves the selection unchanged.
    /// </summary>
    private int TabPage {
      get { return tabControl.SelectedIndex; }
      set {
        if (0 <= value) { if (value < tabControl.TabCount) { tabControl.SelectedIndex = value; } }
      }
    }

    /// <summary>
    /// Acquires parameters.
    /// </summary>
    public void AcquireParameters() {
      // Keys are scoped per target property, so each numbered property keeps its own tab and
      // selections in the document settings.
      string prefix = "Cmd.Drawing.CustomPropertyNumber." + targetProperty;
      this.TabPage = command.Document.Settings.GetInt32(prefix + ".CurrentFilterTabIndex", 0);
      // If the stored name matches no item, SelectedIndex stays negative and the first item is
      // used. The tree is filled only by the SelectedIndexChanged handlers, so a selection must be
      // made here for values to show.
      this.customPropertyValueBox.Value =
        command.Document.Settings.get_String(prefix + ".CurrentFilterName.Custom");
      if (this.customPropertyValueBox.SelectedIndex < 0) {
        this.customPropertyValueBox.SelectedIndex = 0;
      }
      this.partsPropertyValueBox.Value =
        command.Document.Settings.get_String(prefix + ".CurrentFilterName.Parts");
      if (this.partsPropertyValueBox.SelectedIndex < 0) {
        this.partsPropertyValueBox.SelectedIndex = 0;
      }
      // The dialog size lives in the application-wide Parameters, not in the document settings.
      // The current size is the default, and the FormClosed handler writes it back.
      this.Width = Parameters.GetInt32("Cmd.Drawing.CustomPropertyNumberTargetFilterDialog.Width",
        this.Width);
      this.Height = Parameters.GetInt32(
        "Cmd.Drawing.CustomPropertyNumberTargetFilterDialog.Height", this.Height);
    }

    /// <summary>
    /// Updates parameters.
    /// </summary>
    public void UpdateParameters() {
      string prefix = "Cmd.Drawing.CustomPropertyNumber." + targetProperty;
      // Uses the same keys that AcquireParameters reads. Check states are not written here.
      command.Document.Settings.set_Int32(prefix + ".CurrentFilterTabIndex", this.TabPage);
      command.Document.Settings.set_String(prefix + ".CurrentFilterName.Custom",
        this.customPropertyValueBox.Value);
      command.Document.Settings.set_String(prefix + ".CurrentFilterName.Parts",
        this.partsPropertyValueBox.Value);
    }

    // 
    // Behaviors
    //

    /// <summary>
    /// Gets the filter information.
    /// </summary>
    /// <returns>Returns a <see cref="CustomPropertyNumber.FilterInformation">CustomPropertyNumber.FilterInformation</see>.</returns>
    public CustomPropertyNumber.FilterInformation GetFilterInformation() {
      // Only the property currently shown has its checks still in the tree, because the selection
      // handlers already copied the others. The shown one is copied here, with bounds checks,
      // before the object is returned.
      int i, j;

      if (currentCustomIndex >= 0) {
        i = currentCustomIndex;
        if (i < filterInformation.CustomInfos.Count) {
          GetNodeChecked(customTreeView, filterInformation.CustomInfos[i]);
        }
      }
      if (currentPartsIndex >= 0) {
        j = currentPartsIndex;
        if (j < filterInformation.PartsInfos.Count) {
          GetNodeChecked(partsTreeView, filterInformation.PartsInfos[j]);
        }
      }
      return this.filterInformation;
    }

    /// <summary>
    /// Gets the entities.
    /// </summary>
    /// <returns>Returns the <see cref="DbEntities">DbEntities</see>.</returns>
    private DbEntities GetTargetEntities() {
      // Keeps entities that are drawn in the current viewport, whose type the custom property
      // settings register for the target's category and property, and whose type is also in
      // targetPathList. With no viewport the result is empty.
      DbEntity entity;
      DbEntities entities = new DbEntities();
      Viewport viewport = command.CurrentViewport;
      if(viewport == null) { return entities; }

      // カスタムプロパティ数値化対象のプロパティ値を取得
      string category = CustomPropertySetting.ToCategoryKey(this.targetProperty);
      string property = CustomPropertySetting.ToPropertyName(this.targetProperty);

      foreach (DbEntity e in command.Entities) {
        entity = e;
        if (entity.IsDraw(viewport)) {
          //条件を満たすかどうかを判定して追加
          if (command.CustomPropertySettings.ContainsEntityType(category, property, entity.EntityType)
            && targetPathList.Contains(entity.EntityType)) {
            entities.Add(entity); 
          }
        }
      }
      return entities;
    }

    /// <summary>
    /// Creates the filinformation of <see cref="CustomPropertyNumber.FilterInformation">CustomPropertyNumber.FilterInformation</see>.
    /// </summary>
    /// <param name="entities">The <see cref="DbEntities">Entities</see>.</param>
    private void CreateFilterInformation(DbEntities entities) {
      string id;
      DbEntity entity;
      string s;
      CustomPropertyNumber.FilterInfo fi, fi2 = null, fi3 = null;
      CustomPropertyNumber.FilterInformation fi4;
      int n;
      string value2 = null, value3 = null;
      System.Collections.Specialized.StringCollection sc;
      string customName;

      // Walks every property ID of every entity and sorts it into one of two groups. "Custom." and
      // external IDs become CustomInfos rows, and "Parts." IDs become PartsInfos rows. Each row
      // counts how many entities carry each value.
      this.filterInformation = new CustomPropertyNumber.FilterInformation();
      foreach (DbEntity entity_loopVariable in entities) {
        entity = entity_loopVariable;
        sc = entity.GetPropertyIDs();
        foreach (string s_loopVariable in sc) {
          s = s_loopVariable;
          // Properties still in the Default state are skipped, so only values that were set
          // explicitly are counted.
          if (entity.GetPropertyState(s) == DbEntity.PropertyState.Default) { continue; }
          if (s.StartsWith("Custom.") || s.StartsWith("ExternalProperty")) {
            customName = null;
            // Removes the seven-character "Custom." prefix, so "Custom.Foo" becomes "Foo".
            // External IDs are converted by ExternalProperties.ToName.
            if (s.StartsWith("Custom.")) { customName = s.Substring(7); } else { customName = ExternalProperties.ToName(s); }
            // カスタムプロパティ数値化対象のプロパティを除去
            if (customName == ("CustomProperty_" + targetProperty)) { continue; }
            // カスタムプロパティ行の作成
            if (!filterInformation.CustomInfos.Contains(customName)) {
              filterInformation.CustomInfos.Add(customName);
            }
            // カスタムプロパティ行から、フィルター情報の作成
            fi3 = null;
            // The value is looked up by the custom name. It is counted only when GetParameter
            // succeeds and returns a non-null value.
            if (filterInformation.CustomInfos.TryGetFilterInfo(customName, ref fi3)) {
              value3 = null;
              if (!entity.GetParameter(customName, ref value3)) { value3 = null; }
              if (value3 != null) { fi3.Increment(value3); }
            }
          } else if (s.StartsWith("Parts.")) {
            string displayName = null;
            // Rows are keyed by the registered display name, or by the ID without its
            // six-character "Parts." prefix. IDs that share a display name share one row.
            PropertyInfo propInfo = Application.PropertyInfos.GetInfo(s);
            if (propInfo != null) { displayName = propInfo.Name; } else { displayName = s.Substring(6); }
            // Parts行の作成
            if (!filterInformation.PartsInfos.Contains(displayName)) {
              filterInformation.PartsInfos.Add(displayName);
            }
            // Parts行から、フィルター情報の作成
            fi2 = null;
            if (filterInformation.PartsInfos.TryGetFilterInfo(displayName, ref fi2)) {
              // プロパティを取得
              string parameterName = s.Substring(6);
              value2 = null;
              // When GetParameter succeeds, the counted value is the property's display text for
              // s, not the raw parameter value.
              if (entity.GetParameter(parameterName, ref value2)) { value2 = entity.GetPropertyText(s); }
              if (value2 != null) { fi2.Increment(value2); }
            }
          }
        }
      }
      // カスタムプロパティに対するデフォルト値への補充
      foreach (CustomPropertyNumber.FilterInfo fi_loopVariable in filterInformation.CustomInfos) {
        fi = fi_loopVariable;
        n = entities.Count;
        foreach (CustomPropertyNumber.FilterValue fv_loopVariable in fi) {
          CustomPropertyNumber.FilterValue fv = fv_loopVariable;
          n = n - fv.Count;
        }
        // The guard skips the null entry when every entity is already counted. It also skips it
        // when n goes negative because several IDs fed one row.
        if (n > 0) { fi.Add(null, n, true); }
        // フィルター値の並び替えを行っておく
        fi.Sort();
      }
      // カスタムプロパティの並び替えを行っておく
      filterInformation.CustomInfos.Sort();
      // フィルター値のデフォルト補充のループ
      foreach (CustomPropertyNumber.FilterInfo fi_loopVariable in filterInformation.PartsInfos) {
        fi = fi_loopVariable;
        n = entities.Count;
        foreach (CustomPropertyNumber.FilterValue fv_loopVariable in fi) {
          CustomPropertyNumber.FilterValue fv = fv_loopVariable;
          n = n - fv.Count;
        }
        if (n > 0) { fi.Add(null, n, true); }
        // フィルター値の並び替えを行っておく
        fi.Sort();
      }
      // シンボル項目の並び替えを行っておく
      filterInformation.PartsInfos.Sort();

      // 記録している情報が存在するか確認し、情報が存在するならば情報を上書きする
      fi4 = new CustomPropertyNumber.FilterInformation();
      id = targetProperty;
      fi4.Load(command.Document.Settings, id);
      filterInformation.OverWriteCheckedValue(fi4);
    }

    /// <summary>
    /// Sets the filterinformation into custom.
    /// </summary>
    private void SetFilterInformation_Custom() {
      string[] imageNames = { "Folder", "PartsOutlineNodeDefault" };

      customTreeView.ImageList = SmallImages.CreateImageList(16, 16, imageNames);
      // A tab with no rows is disabled.
      tabPageCustom.Enabled = (filterInformation.CustomInfos.Count > 0);
      CustomPropertyNumber.FilterInfo fi;

      // カスタムプロパティ数値化以外の項目が存在するか確認
      bool hasOtherProperty = false;
      foreach (CustomPropertyNumber.FilterInfo list in filterInformation.CustomInfos) {
        if (!list.Name.StartsWith("CustomProperty_")) {
          hasOtherProperty = true;
          break;
        }
      }
      if (hasOtherProperty) {
        foreach (CustomPropertyNumber.FilterInfo i_loopVariable in filterInformation.CustomInfos) {
          fi = i_loopVariable;
          // リストから取得した名前が「CustomProperty_」で始まる場合
          if (fi.Name.StartsWith("CustomProperty_")) {
            // カスタムプロパティ名称を取得
            string categoryTitle = CustomPropertySetting.ToCategoryTitle(fi.Name);
            string name = CustomPropertySetting.ToPropertyName(fi.Name);
            string title = CustomPropertySetting.ToPropertyTitle(fi.Name);
            ValueBoxItemWithCategory item = new ValueBoxItemWithCategory(categoryTitle, name, fi.Name, title);
            // 取得した値をカスタムプロパティのボックスに挿入
            customPropertyValueBox.Items.Add(item);
          } else {
            // 外部プロパティ名称を取得
            string categoryTitle = ExternalProperties.ToCategoryShortTitle(fi.Name);
            string name = ExternalProperties.ToName(fi.Name);
            string title = ExternalProperties.ToTitle(fi.Name);
            ValueBoxItemWithCategory item = new ValueBoxItemWithCategory(categoryTitle, name, fi.Name, title);
            // 取得した値をカスタムプロパティのボックスに挿入
            customPropertyValueBox.Items.Add(item);
          }
        }
      } else {
        // カスタムプロパティのみの場合
        foreach (CustomPropertyNumber.FilterInfo i_loopVariable in filterInformation.CustomInfos) {
          fi = i_loopVariable;
          customPropertyValueBox.Items.Add(new ValueListItem(CustomPropertySetting.ToPropertyTitle(fi.Name), fi.Name));
        }
      }
      // Starting at -1 stops the first selection change from copying checks out of the still-empty
      // tree.
      currentCustomIndex = -1;
    }

    /// <summary>
    /// Sets the filterinformation into parts.
    /// </summary>
    private void SetFilterInformation_Parts() {
      string ppprop;
      string[] imageNames = { "Folder", "PartsOutlineNodeDefault" };
      PropertyInfo prop;
      string id;
      CustomPropertyNumber.FilterInfo fi;

      partsTreeView.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, imageNames);
      // The Parts tab is disabled when there are no Parts rows.
      tabPageParts.Enabled =(filterInformation.PartsInfos.Count > 0);

      foreach (CustomPropertyNumber.FilterInfo i_loopVariable in filterInformation.PartsInfos) {
        fi = i_loopVariable;
        id = fi.Name;
        ppprop = "Parts.";
        prop = Application.PropertyInfos.GetInfo(ppprop + id);
        if (prop != null) { id = prop.Name; }
        // The 18-character "ParameterWithUnit_" prefix is dropped from the label only. The item
        // value stays fi.Name.
        if(id.StartsWith("ParameterWithUnit_")) { id = id.Substring(18); }
        partsPropertyValueBox.Items.Add(new ValueListItem(id, fi.Name));
      }
      currentPartsIndex = -1;
    }

    /// <summary>
    /// Adds the node.
    /// </summary>
    /// <param name="treeView">The <see cref="ThreeStateCheckTreeView">ThreeStateCheckTreeView</see>.</param>
    /// <param name="filterInfo">The filter information <see cref="CustomPropertyNumber.FilterInfo">CustomPropertyNumber.FilterInfo</see>.</param>
    private void AddNode(ThreeStateCheckTreeView treeView, CustomPropertyNumber.FilterInfo filterInfo) {
      TreeNode tn;
      string s;

      foreach (CustomPropertyNumber.FilterValue fv_loopVariable in filterInfo) {
        CustomPropertyNumber.FilterValue fv = fv_loopVariable;
        // A null value, meaning an entity without the property, and an empty value each get a
        // fixed label. Any other value is shown as it is.
        if (fv.Value == null) { s = "項目が未登録の要素"; } else if(fv.Value == "") { s = "未設定";} else { s = fv.Value; }
        tn = new TreeNode();
        // The count follows the label, so value "A" counted 4 times reads "A(4)". The node's Name
        // keeps the raw value, which is null for the missing-value entry.
        tn.Text = s + "(" + fv.Count.ToString() + ")";
        tn.Name = fv.Value;
        tn.ImageKey = "PartsOutlineNodeDefault";
        tn.SelectedImageKey = tn.ImageKey;
        tn.Expand();
        treeView.Nodes.Add(tn);
        // The stored check state is applied after the node is added to the tree.
        treeView.SetCheckBox(tn, fv.Checked);
      }
    }

    /// <summary>
    /// Gets the node checked.
    /// </summary>
    /// <param name="treeView">The <see cref="ThreeStateCheckTreeView">ThreeStateCheckTreeView</see>.</param>
    /// <param name="filterInfo">The filter information.</param>
    private void GetNodeChecked(ThreeStateCheckTreeView treeView, CustomPropertyNumber.FilterInfo filterInfo) {
      // Copies check states by position: node i sets value i. This works because AddNode created
      // the nodes in the FilterInfo's order. The loop stops at the shorter of the two lists and
      // does nothing for an empty tree.
      int i = 0;
      if(0 < treeView.Nodes.Count) {
        while (i < filterInfo.Count) {
          filterInfo[i].Checked = treeView.IsCheckBoxChecked(treeView.Nodes[i]);
          i = i + 1;
          if (i >= treeView.Nodes.Count) { break; }
        }
      }
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the customPropertyValueBox control in CustomPropertyNumberTargetFilterDialog.
    /// <para>(Event of CustomPropertyValueBox calls back.)</para>
    /// </summary>
    /// <param name="sender">Reference to the event sender.</param>
    /// <param name="e">Event arguments.</param>
    private void CustomPropertyValueBox_SelectedIndexChanged(object sender, EventArgs e) {
      int index;

      // 直前のインデックスが存在している場合には、現在の状態を記録
      if (currentCustomIndex >= 0) {
        index = currentCustomIndex;
        if (index < filterInformation.CustomInfos.Count) {
          GetNodeChecked(customTreeView, filterInformation.CustomInfos[index]);
        }
      }

      // A negative index leaves the tree empty.
      currentCustomIndex = customPropertyValueBox.SelectedIndex;
      customTreeView.Nodes.Clear();

      // インデックスが存在してる場合、画面に反映
      if (currentCustomIndex >= 0) {
        index = currentCustomIndex;
        if (index < filterInformation.CustomInfos.Count) {
          AddNode(customTreeView, filterInformation.CustomInfos[index]);
        }
      }
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the partsPropertyValueBox control in CustomPropertyNumberTargetFilterDialog.
    /// <para>(Event of PartsPropertyValueBox calls back.)</para>
    /// </summary>
    /// <param name="sender">Reference to the event sender.</param>
    /// <param name="e">Event arguments.</param>
    private void PartsPropertyValueBox_SelectedIndexChanged(object sender, EventArgs e) {
      int index;

      // 直前のインデックスが存在している場合には、現在の状態を記録
      if (currentPartsIndex >= 0) {
        index = currentPartsIndex;
        if (index < filterInformation.PartsInfos.Count) {
          GetNodeChecked(partsTreeView, filterInformation.PartsInfos[index]);
        }
      }

      currentPartsIndex = partsPropertyValueBox.SelectedIndex;
      partsTreeView.Nodes.Clear();

      // インデックスが存在してる場合、画面に反映
      if (currentPartsIndex >= 0) {
        index = currentPartsIndex;
        if (index < filterInformation.PartsInfos.Count) {
          AddNode(partsTreeView, filterInformation.PartsInfos[index]);
        }
      }
    }

    /// <summary>
    /// Handles the FormClosed event.
    /// </summary>
    /// <param name="sender">Reference to the event sender.</param>
    /// <param name="e">Event arguments.</param>
    private void CustomPropertyNumberTargetFilterDialog_FormClosed(object sender,
      FormClosedEventArgs e) {
      // The size is saved whenever the form closes, whether the user chose OK or Cancel.
      Parameters.set_Int32("Cmd.Drawing.CustomPropertyNumberTargetFilterDialog.Width",
        this.Width);
      Parameters.set_Int32("Cmd.Drawing.CustomPropertyNumberTargetFilterDialog.Height",
        this.Height);
    }
  }
}
