/*
 * Lets the user choose either a zone category or custom-property names to add. The mode comes from
 * calling SetCustomMode, SetExternalMode or SetZoneMode after construction and before the dialog
 * is shown. In the custom and external modes the drop-down lists categories from a dictionary, and
 * changing its selection refills the checked list with that category's names; in zone mode only
 * the drop-down is shown. When the dialog closes with OK, OnFormClosing rejects an empty choice or
 * a name already in use, and for custom and external modes it stores the chosen category in
 * Application.Parameters. Callers then read the result through GetItemName, GetSelectName or
 * GetSelectID.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// ZoneAndCustomPropertyCategorySelectDlg の概要の説明です。
	/// </summary>
	public class ZoneAndCustomPropertyCategorySelectDlg : System.Windows.Forms.Form
	{
	  /// <summary>
	  /// Mode stays None until one of the Set...Mode methods is called; None falls to the default
	  /// branches, so GetSelectID treats it like Custom.
	  /// </summary>
	  private enum Modes
	  {
	    None		= 0,

		  /// <summary>
		  /// カスタムプロパティの追加
		  /// </summary>
	    Custom	= 1,

		  /// <summary>
		  /// ゾーンの追加
		  /// </summary>
	    Zone	  = 2,

		  /// <summary>
		  /// 外部参照から追加
		  /// </summary>
	    External	  = 3,
	  }

	  private Modes mode = Modes.None;
	  /// <summary>
	  /// Used only in zone mode: the names already taken, which GetUsedItemName checks against.
	  /// </summary>
	  private StringCollection usedItemNameList;
	  /// <summary>
	  /// Category-to-names map supplied by the custom or external setter; the selection handler
	  /// reads it to fill the checked list.
	  /// </summary>
	  private Dictionary<string,StringCollection> propertyName;
	  /// <summary>
	  /// Names already in use for each category, compared against the checked names when OK is
	  /// pressed.
	  /// </summary>
	  private Dictionary<string,StringCollection> usedPropertyName;
	  private System.Windows.Forms.Button buttonOK;
	  private System.Windows.Forms.Button buttonCancel;
	  private System.Windows.Forms.Label itemLabel;
	  private ValleLia.Forms.Controls.CheckedListBox itemCheckedListBox;
	  private FlatButton selectAllButton;
	  private FlatButton clearAllButton;
	  private ValueBox itemValueBox;

	  private System.ComponentModel.Container components = null;

		public ZoneAndCustomPropertyCategorySelectDlg()
		{
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();

      // Set after InitializeComponent so it takes the place of the None border the designer code
      // assigns.
      FormBorderStyle = FormBorderStyle.FixedSingle;

      // このフォームは SystemFont(ValleLia.Windows.Forms.DPI_Helper.InitialFont) で設計されています。
      Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
	  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
	  protected override void Dispose( bool disposing )
	  {
		  if( disposing )
		  {
		    try
		    {
		      if(components != null)
		      {
            components.Dispose();
		      }
		    }
		    finally
		    {
		      base.Dispose( disposing );
		    }
		  }
      else base.Dispose(disposing);
	  }

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneAndCustomPropertyCategorySelectDlg));
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.itemLabel = new System.Windows.Forms.Label();
      this.itemCheckedListBox = new ValleLia.Forms.Controls.CheckedListBox();
      this.selectAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.clearAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.itemValueBox = new ValleLia.Forms.Controls.ValueBox();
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
      // itemLabel
      // 
      resources.ApplyResources(this.itemLabel, "itemLabel");
      this.itemLabel.Name = "itemLabel";
      // 
      // itemCheckedListBox
      // 
      resources.ApplyResources(this.itemCheckedListBox, "itemCheckedListBox");
      this.itemCheckedListBox.MultiSelectMode = false;
      this.itemCheckedListBox.Name = "itemCheckedListBox";
      // 
      // selectAllButton
      // 
      resources.ApplyResources(this.selectAllButton, "selectAllButton");
      this.selectAllButton.FlatStyle = false;
      this.selectAllButton.Name = "selectAllButton";
      this.selectAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.selectAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.selectAllButton.ButtonClick += new System.EventHandler(this.SelectAllButton_ButtonClick);
      // 
      // clearAllButton
      // 
      resources.ApplyResources(this.clearAllButton, "clearAllButton");
      this.clearAllButton.FlatStyle = false;
      this.clearAllButton.Name = "clearAllButton";
      this.clearAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.clearAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.clearAllButton.ButtonClick += new System.EventHandler(this.ClearAllButton_ButtonClick);
      // 
      // itemValueBox
      // 
      resources.ApplyResources(this.itemValueBox, "itemValueBox");
      this.itemValueBox.Name = "itemValueBox";
      this.itemValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.itemValueBox.SelectedIndexChanged += new System.EventHandler(this.ItemValueBox_SelectedIndexChanged);
      // 
      // ZoneAndCustomPropertyCategorySelectDlg
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.itemValueBox);
      this.Controls.Add(this.clearAllButton);
      this.Controls.Add(this.selectAllButton);
      this.Controls.Add(this.itemCheckedListBox);
      this.Controls.Add(this.itemLabel);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ZoneAndCustomPropertyCategorySelectDlg";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

		}
		#endregion

	  public void SetCustomMode(Dictionary<string,StringCollection> settingsNames,Dictionary<string,StringCollection> usedNames)
	  {
	    ArrayList items;
      // Mode and both maps are stored before SelectedIndex is assigned below, so the
      // SelectedIndexChanged handler already sees them if it runs.
      mode				= Modes.Custom;
	    propertyName		= settingsNames;
	    usedPropertyName	= usedNames;

	    Text = "カスタムプロパティの追加";

      int selectIndex;
      string def = string.Empty;
      string t;

      // OnFormClosing stores the category chosen on OK under this key, so the dialog reopens on
      // that category.
      t = "ZoneAndCustomPropertyCategorySelectDlg.CustomCategory";
      string category = Application.Parameters.GetString(t,def);

      selectIndex = 0;
	    if(settingsNames != null)
	    {
	      items = itemValueBox.Items;

	      foreach(string name in settingsNames.Keys)
	      {
		      items.Add(name);
          // For keys A, B, C and a saved category B, selectIndex becomes 1; with no match it stays
          // 0, the first key.
          if(name == category)
          {
            selectIndex = items.Count - 1;
          }
	      }
	    }
	    // Guards the empty case: with a null map or no keys, nothing is selected and the checked
	    // list stays empty.
	    if(itemValueBox.Items.Count > selectIndex)
	    {
	      itemValueBox.SelectedIndex = selectIndex;
	    }

      GC.KeepAlive(this);
	  }

		public void SetExternalMode(Dictionary<string,StringCollection> loaded,Dictionary<string,StringCollection> used)
		{
      ArrayList items;
      // Same flow as SetCustomMode, but with its own saved-category key, so custom and external
      // choices are remembered separately.
      mode				= Modes.External;
      propertyName		= loaded;
      usedPropertyName = used;

      Text = "カスタムプロパティ(参照)の追加";

      int selectIndex;
      string def = string.Empty;
      string t;

      t = "ZoneAndCustomPropertyCategorySelectDlg.ExternalCategory";
      string category = Application.Parameters.GetString(t,def);

      selectIndex = 0;
      if(loaded != null)
      {
        items = itemValueBox.Items;

        foreach(string name in loaded.Keys)
        {
          items.Add(name);
          if(name == category)
          {
            selectIndex = items.Count - 1;
          }
        }
      }
      if(itemValueBox.Items.Count > selectIndex)
      {
        itemValueBox.SelectedIndex = selectIndex;
      }

      GC.KeepAlive(this);
		}

    public void SetZoneMode(ZoneSetting setting,StringCollection usedName)
    {
      mode = Modes.Zone;

      usedItemNameList = usedName;

      Text = "ゾーンの追加";

      // The drop-down takes the label's text as its own title, so the label can be hidden without
      // losing the caption.
      itemValueBox.Title      = itemLabel.Text;
      itemValueBox.TitleWidth = itemLabel.Width;
      itemLabel.Visible		= false;

      itemCheckedListBox.Visible = false;

      selectAllButton.Visible = false;
      clearAllButton.Visible  = false;

      // Shrinks the form by the heights of the hidden label, checked list and select-all button;
      // for example, Height 300 with label 20, list 150 and button 25 gives 105.
      var lh = itemLabel.Height;
      var h  = Height - lh;
      h -= itemCheckedListBox.Height;
      Height = h - selectAllButton.Height;

      ValleLia.Tools.ZoneCategory category;
      if(setting != null)
      {
        foreach(object obj in setting)
        {
          category = (ValleLia.Tools.ZoneCategory)obj;
          // Room and board-territory categories are never offered; only the remaining names, in
          // the setting's order, go into the drop-down.
          if(category.IsRoomCategory)				{ continue; }
          if(category.IsBoardTerritoryCategory)	{ continue; }
          itemValueBox.Items.Add(category.Name);
        }
      }
      // Preselects the first remaining category when there is one.
      if(itemValueBox.Items.Count > 0)
      {
        itemValueBox.SelectedIndex = 0;
      }

      GC.KeepAlive(this);
    }

	  public string GetItemName()
	  {
      // Zone mode returns the single drop-down value; the other modes join the checked names with
      // "|", the separator GetUsedItemName splits on.
      if(mode == Modes.Zone)
      {
        string value = itemValueBox.Value;
        GC.KeepAlive(this);
        return value;
      }
      else
      {
        string buf = itemCheckedListBox.GetCheckedItemsText("|");
        GC.KeepAlive(this);
        return buf;
      }
	  }

    /// <summary>
    /// Differs from GetItemName only in the separator: here checked names are joined with ",", as
    /// in "a,b".
    /// </summary>
    public string GetSelectName()
    {
      string buf;
      if(mode == Modes.Zone)
      {
        buf = itemValueBox.Value;
      }
      else
      {
        buf = itemCheckedListBox.GetCheckedItemsText(",");
      }
      GC.KeepAlive(this);
      return buf;
    }

    public string GetSelectID()
    {
      string buf = string.Empty;
      int i;
      List<string> checkedList;
      switch(mode)
      {
        case Modes.Zone:
          // A zone ID is the category name with a "ZoneProperty_" prefix, so Hall becomes
          // "ZoneProperty_Hall".
          buf = "ZoneProperty_" + itemValueBox.Value;
          break;
        
        case Modes.External:
        {
          var selectedCategory = itemValueBox.Value;
          checkedList          = itemCheckedListBox.GetCheckedItemList();
          i                    = 0;
          // Each checked name becomes one ID under the selected category; IDs are joined with "|",
          // and an empty checked list gives an empty string.
          if(checkedList.Count > 0)
          {
            do
            {
              if(i != 0)				{ buf += "|";}
              buf += ExternalProperties.ToPropertyID(selectedCategory,checkedList[i]);
              i++;
            }
            while(i < checkedList.Count);
          }
          break;
        }

        // Custom mode and the unset None mode both build IDs with
        // CustomPropertySetting.ToParameter, in the same "|"-joined form.
        default:
        {
          var selectedCategory = itemValueBox.Value;
          checkedList          = itemCheckedListBox.GetCheckedItemList();
          i                    = 0;
          if(checkedList.Count > 0)
          {
            do
            {
              if(i != 0) { buf += "|"; }
              buf += CustomPropertySetting.ToParameter(selectedCategory,checkedList[i]);
              i++;
            }
            while(i < checkedList.Count);
          }
          break;
        }
      }
      GC.KeepAlive(this);
      return buf;
    }

	  /// <summary>
	  /// Returns the comma-joined subset of the "|"-separated names that are already in use, or ""
	  /// when none are.
	  /// </summary>
	  private string GetUsedItemName(string itemName)
	  {
      if(string.IsNullOrEmpty(itemName))
      {
        GC.KeepAlive(this);
        return "";
      }

      string   result;
      int      i;
      StringCollection usedList = null;
      string[] itemNames;

      switch(mode)
      {
        // Custom and external modes look up used names under the selected category; a category
        // with no entry leaves usedList null.
        case Modes.Custom:
        case Modes.External:
        {
          if(usedPropertyName == null)
          {
            return "";
          }
          string category = itemValueBox.Value;

          if(usedPropertyName.ContainsKey(category))
          {
            usedList = usedPropertyName[category];
          }
        }
          break;

        default:
          usedList = usedItemNameList;
          break;
      }

      if(usedList == null || usedList.Count == 0)
      {
        GC.KeepAlive(this);
        return "";
      }
      result = "";
      // For "a|b|c" with b and c in use, the loop yields "b,c".
      itemNames = itemName.Split('|');
      i = 0;
      if(itemNames.Length > 0)
      {
        do
        {
          if(usedList.Contains(itemNames[i]))
          {
            if(!string.IsNullOrEmpty(result))
            {
              result += ",";
            }
            result += itemNames[i];
          }
          i++;
        }
        while(i < itemNames.Length);
      }
      GC.KeepAlive(this);
      return result;
	  }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      // The base runs first, so FormClosing listeners are notified before the checks below may
      // cancel the close.
      base.OnFormClosing(e);

      // Validation applies only to OK; Cancel or Escape closes the dialog without checks.
      if(DialogResult == DialogResult.OK)
      {
        string message;
        string usedItemName = GetItemName();
        if(string.IsNullOrEmpty(usedItemName))
        {
          Application.MessageBox.ShowError("項目名が設定されていません。");
          // Setting Cancel keeps the dialog open so the user can correct the choice.
          e.Cancel = true;
          GC.KeepAlive(this);
          return;
        }

        usedItemName = GetUsedItemName(usedItemName);
        if(!string.IsNullOrEmpty(usedItemName))
        {
          message = string.Format("すでに{0}は、設定されています。",usedItemName);
          Application.MessageBox.ShowError(message);
          e.Cancel = true;
          GC.KeepAlive(this);
          return;
        }

        // The category is saved only after both checks pass; zone mode saves nothing.
        switch(mode)
        {
          case Modes.External:
          {
            ValueBox ctrl   = itemValueBox;
            string   ctrlKey = "ZoneAndCustomPropertyCategorySelectDlg.ExternalCategory";
            Application.Parameters.set_String(ctrlKey, ctrl.Value);
            break;
          }
          case Modes.Custom:
          {
            ValueBox ctrl   = itemValueBox;
            string   ctrlKey = "ZoneAndCustomPropertyCategorySelectDlg.CustomCategory";
            Application.Parameters.set_String(ctrlKey, ctrl.Value);
            break;
          }
        }
      }
      GC.KeepAlive(this);
    }

    private void SelectAllButton_ButtonClick(object sender, EventArgs e)
    {
      // Checks every name in the list; ClearAllButton_ButtonClick unchecks them all.
      itemCheckedListBox.SetAllChecked(true);
      GC.KeepAlive(this);
    }

    private void ClearAllButton_ButtonClick(object sender, EventArgs e)
    {
      itemCheckedListBox.SetAllChecked(false);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Refills the checked list for the newly selected category with every name unchecked, so
    /// checks never carry over from another category.
    /// </summary>
    private void ItemValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      StringCollection items;
      string category;
      switch(mode)
      {
        case Modes.External:
        case Modes.Custom:
        {
          itemCheckedListBox.Items.Clear();
          category = itemValueBox.Value;
          // A category missing from the map leaves the list empty.
          if(propertyName != null && propertyName.ContainsKey(category))
          {
            items = propertyName[category];
            foreach(string name in items)
            {
              itemCheckedListBox.Add(name, CheckState.Unchecked);
            }
          }
          break;
        }
      }
      GC.KeepAlive(this);
    }
	}
}
