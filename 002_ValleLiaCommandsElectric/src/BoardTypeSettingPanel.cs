/*
 * Edits a list of electric board types, each with a name, a primary item list and a secondary item
 * list, shown in a combo box and two grids. Every edit goes straight into the private
 * boardTypeSetting; the code addresses data by index, so TypeList order must match the combo box
 * items and each item list must match its grid's row order. Each grid refresh rebuilds rows from
 * the current type, then locks items that boardManagementInfo shows in use, which in turn disables
 * their delete buttons. A filtered drop-down picks secondary item types, and IsInvalidSettings and
 * ExecuteErrorHandling check the same main line, circuit and wire rules over all types. Data
 * arrives through a constructor or ImportSettings and leaves as clones through ExportSettings or
 * GetElectricBoardTypeSetting.
 */
namespace ValleLia.Commands.Electric
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Windows.Forms;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using ValleLia.Math;

	using Application = ValleLia.Application;
	using StringCollection = System.Collections.Specialized.StringCollection;
	using LocalSettingsData = ValleLia.Application.LocalSettingsData;


	public partial class BoardTypeSettingPanel : UserControl ,ILocalSettingsPanel,ILocalSettingsPanelInvalidSetting
	{
		private string backupName;
		private int currentType;
		/// <summary>
		/// The setting being edited. Every handler writes into it directly, and the
		/// BoardTypeSetting getter returns this same object, not a clone.
		/// </summary>
		private ElectricBoardTypeSetting boardTypeSetting;
		/// <summary>
		/// Read only to learn which board types and items are in use; edits never write to it.
		/// GetUsedBoardTypeIDs treats null as "nothing in use".
		/// </summary>
		private ElectricBoardManagementInfo boardManagementInfo;
		/// <summary>
		/// True only while InitializeComponent runs, so the CellValueChanged handlers ignore events
		/// raised during designer setup.
		/// </summary>
		private bool initializing;
		/// <summary>
		/// Name/value list of secondary item types from Application.ValueLists. It supplies display
		/// names for the type cells and the full set that the drop-down filters.
		/// </summary>
		private ValueList itemTypeValueList;
		/// <summary>
		/// Filtered copy built on every drop-down opening. SecondaryItemTypeCell_DropDownSelected
		/// indexes into it with the drop-down's index, so it must be the list that drop-down was
		/// filled from.
		/// </summary>
		private ValueList dropDownitemTypeValuelist;
		/// <summary>
		/// True when built by the parameterless constructor, false when built from a setting and
		/// management info.
		/// </summary>
		private bool isLocalSetting;

		public BoardTypeSettingPanel(ElectricBoardTypeSetting setting ,ElectricBoardManagementInfo info)
    {
      // Acts as a success flag: it becomes true only after every step below has finished. If any
      // step throws, the finally block disposes the base control so a half-built panel is not left
      // alive.
      bool disposing = false;

      try
      {
        this.initializing = true;

        this.InitializeComponent();

        this.initializing = false;

        this.isLocalSetting = false;

        // Columns must exist before the BoardTypeSetting setter fills rows, because row building
        // addresses cells by column index.
        this.InitializePrimaryDataGridView();

        this.InitializeSecondaryDataGridView();

        Application.DpiHelper.SetupDefaultFont(this);

        // The setter fills the combo box and refreshes both grids while boardManagementInfo is
        // still null, so no item is locked yet in that first pass.
        this.BoardTypeSetting = setting;
        this.BoardManagementInfo = info;

        const string valueListName = "ElectricBoardTypeSettingSecondaryItemType";

        // The value list is assigned after the setter ran; the grids only use it later, when type
        // cells are painted or their drop-down opens.
        this.itemTypeValueList = Application.ValueLists[valueListName];

        // With management info now set, selecting the first type and refreshing again locks the
        // items that are in use.
        this.typeNameComboBox.SelectedIndex = 0;

        this.UpdatePrimaryDataGridView();

        if (this.primaryDataGridView.Rows.Count >= 1)
        {
          this.primaryDataGridView.Rows[0].Cells[0].Selected = true;
        }

        this.UpdateSecondaryDataGridView();

        if (this.secondaryDataGridView.Rows.Count >= 1)
        {
          this.secondaryDataGridView.Rows[0].Cells[0].Selected = true;
        }

        // GC.KeepAlive keeps this instance reachable up to that call; the same closing call
        // appears throughout the class.
        GC.KeepAlive(this);
        disposing = true;
      }
      finally
      {
        if (disposing == false)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Builds an empty panel with fresh setting objects and no combo box entries. ImportSettings is
    /// expected to supply the real data through the BoardTypeSetting setter.
    /// </summary>
    public BoardTypeSettingPanel()
    {
      bool disposing = false;
      
      try
      {
        // Same guard pattern as the other constructor: the flag suppresses cell-change handling,
        // and the disposing flag below triggers disposal if setup fails.
        this.initializing = true;

        this.InitializeComponent();

        this.initializing = false;

        this.isLocalSetting = true;

        this.InitializePrimaryDataGridView();

        this.InitializeSecondaryDataGridView();

        Application.DpiHelper.SetupDefaultFont(this);

        this.boardTypeSetting = new ElectricBoardTypeSetting();
        this.boardManagementInfo = new ElectricBoardManagementInfo();

        const string valueListName = "ElectricBoardTypeSettingSecondaryItemType";

        this.itemTypeValueList = Application.ValueLists[valueListName];

        GC.KeepAlive(this);
        disposing = true;
      }
      finally
      {
        if (disposing == false)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// Called from Dispose(true) in the designer part. It releases the designer's component
    /// container, which owns the context menu.
    /// </summary>
    private void DisposeComponents()
    {
      if (this.components != null)
				this.components.Dispose();

      GC.KeepAlive(this);
		}


    /// <summary>
    /// The combo box index doubles as the TypeList index, so it is valid only while both lists keep
    /// the same order. It is -1 when nothing is selected.
    /// </summary>
    private int CurrentTypeIndex
    {
      get
      {
        int returnValue = this.typeNameComboBox.SelectedIndex;

        GC.KeepAlive(this);
        return returnValue;
      }
    }

    /// <summary>
    /// Returns the TypeId of the selected type, or 0 when the selection is -1 or past the end of
    /// TypeList.
    /// </summary>
    public uint SelectedBoardTypeId
    {
      get
      {
        if (this.CurrentTypeIndex >= 0)
        {
          if (this.CurrentTypeIndex < this.boardTypeSetting.TypeList.Count)
          {
            uint returnValue = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TypeId;
            GC.KeepAlive(this);
            return returnValue;
          }
        }

        GC.KeepAlive(this);
        return 0;
      }

      set
      {
        // Linear search for the first type with this TypeId. If none matches, it falls back to the
        // first entry, or to -1 when the combo box is empty.
        int index = 0;
        bool found = false;

        if (index < this.boardTypeSetting.TypeList.Count)
        {
          do
          {
            if (this.boardTypeSetting.TypeList[index].TypeId == value)
            {
              this.typeNameComboBox.SelectedIndex = index;
              found = true;
              break;
            }

            index++;
          }
          while (index < this.boardTypeSetting.TypeList.Count);
        }

        if (found == false)
        {
          if (this.typeNameComboBox.Items.Count >= 1)
          {
            this.typeNameComboBox.SelectedIndex = 0;
          }
          else
          {
            this.typeNameComboBox.SelectedIndex = -1;
          }
        }

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// The getter hands out the live object. The setter stores value.Clone(), then rebuilds the
    /// combo box from it and shows its first type; a null value throws at the Clone call.
    /// </summary>
    public ElectricBoardTypeSetting BoardTypeSetting
    {
      get
      {
        return this.boardTypeSetting;
      }

      set
      {
        this.boardTypeSetting = value.Clone();

        this.typeNameComboBox.Items.Clear();
        this.typeNameComboBox.Items.AddRange(this.GetExistTypeNames());
        // Selecting index 0 assumes at least one type exists. The explicit grid updates that
        // follow rebuild the rows and select the first cell in each grid.
        this.typeNameComboBox.SelectedIndex = 0;
        this.UpdatePrimaryDataGridView();

        if (this.primaryDataGridView.Rows.Count >= 1)
        {
          this.primaryDataGridView.Rows[0].Cells[0].Selected = true;
        }

        this.UpdateSecondaryDataGridView();

        if (this.secondaryDataGridView.Rows.Count >= 1)
        {
          this.secondaryDataGridView.Rows[0].Cells[0].Selected = true;
        }

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Only stores value.Clone(). The grids are not refreshed here, so a change takes effect at the
    /// next grid update.
    /// </summary>
    public ElectricBoardManagementInfo BoardManagementInfo
    {
      get
      {
        return this.boardManagementInfo;
      }

      set
      {
        this.boardManagementInfo = value.Clone();

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Names come in TypeList order. That order fills the combo box and also serves as the
    /// duplicate-name list for NameInputDialog.
    /// </summary>
    public StringCollection GetExistTypeNames()
    {
      StringCollection collection = new StringCollection();
    
      foreach (var typeInfo in this.boardTypeSetting.TypeList)
      {
        collection.Add(typeInfo.TypeName);
      }

      GC.KeepAlive(this);
      return collection;
    }

 
    /// <summary>
    /// One entry per classification item, so a type ID can appear more than once. The list is empty
    /// when no management info is set.
    /// </summary>
    public List<uint> GetUsedBoardTypeIDs()
    {
      List<uint> list = new List<uint>();
    
      if (this.boardManagementInfo == null)
      {
        return list;
      }

      if (this.boardManagementInfo.BoardClassificationItems.Count >= 1)
      {
        foreach (var classifyInfo in this.boardManagementInfo.BoardClassificationItems)
        {
          list.Add(classifyInfo.BoardTypeID);
        }
      }

      GC.KeepAlive(this);
      return list;
    }



    /// <summary>
    /// Returns true when any board classified under typeId holds this primary item's ID in its
    /// primary table. First it collects the IDs of the classifications whose BoardTypeID equals
    /// typeId. It returns false at once when there are none, or when the type or item is not found.
    /// Example: classifications {ID 10 → type 5, ID 11 → type 7} and typeId 5 give [10], so only
    /// the boards under classification 10 are scanned.
    /// </summary>
    public bool IsUsedPrimaryItemType(uint typeId ,uint itemId)
    {
      ElectricBoardTypeSettingTypeInfo typeInfo = null;
      ElectricBoardTypeSettingPrimaryItemInfo primaryInfo = null;

      List<uint> usingIdList = new List<uint>();

      foreach (var classifyInfo in this.boardManagementInfo.BoardClassificationItems)
      {
        if (typeId == classifyInfo.BoardTypeID)
        {
          usingIdList.Add(classifyInfo.ID);
        }
      }

      if (usingIdList.Count == 0)
      {
        GC.KeepAlive(this);
        return false;
      }
      
      typeInfo = null;

      if (this.boardTypeSetting.TryGetTypeInfo(typeId ,ref typeInfo) != false)
      {
        primaryInfo = null;

        if (typeInfo.TryGetPrimaryItemInfo(itemId ,ref primaryInfo) != false)
        {
          foreach (var usingId in usingIdList)
          {
            // DataIds holds the primary item IDs a board uses. The first match ends all three
            // loops with true.
            foreach (var boardItem in this.boardManagementInfo.get_BoardItems(usingId))
            {
              foreach (uint boardId in boardItem.BoardManagementPrimaryTable.DataIds)
              {
                if (boardId == primaryInfo.ItemId)
                {
                  GC.KeepAlive(this);
                  return true;
                }
              }
            }
          }    
        }
      }

      GC.KeepAlive(this);
      return false;
    }


    /// <summary>
    /// Same search as IsUsedPrimaryItemType, but it looks through every cell of every row in the
    /// secondary tables. It matches a cell's BoardTypeItemID against the item's ID.
    /// </summary>
    public bool IsUsedSecondaryItemType(uint typeId ,uint itemId)
    {
      ElectricBoardTypeSettingTypeInfo typeInfo = null;
      ElectricBoardTypeSettingSecondaryItemInfo secondaryInfo = null;

      List<uint> usingIdList = new List<uint>();

      foreach (var classifyInfo in this.boardManagementInfo.BoardClassificationItems)
      {
        if (typeId == classifyInfo.BoardTypeID)
        {
          usingIdList.Add(classifyInfo.ID);
        }
      }

      if (usingIdList.Count == 0)
      {
        GC.KeepAlive(this);
        return false;
      }
      
      typeInfo = null;

      if (this.boardTypeSetting.TryGetTypeInfo(typeId ,ref typeInfo) != false)
      {
        secondaryInfo = null;

        if (typeInfo.TryGetSecondaryItemInfo(itemId ,ref secondaryInfo) != false)
        {
          foreach (var usingId in usingIdList)
          {
            foreach (var boardTable in this.boardManagementInfo.get_BoardItems(usingId))
            {
              foreach (var boardRow in boardTable.BoardManagementSecondaryTable.Rows)
              {
                foreach (var cell in boardRow.Cells.Values)
                {
                  if (cell.BoardTypeItemID == secondaryInfo.ItemId)
                  {
                    GC.KeepAlive(this);
                    return true;
                  }
                }
              }
            }
          }    
        }
      }

      GC.KeepAlive(this);
      return false;
    }

    #region ILocalSettingsPanel member

    /// <summary>
    /// Goes through the property setter, so the combo box and both grids are rebuilt from the
    /// imported setting.
    /// </summary>
    public virtual void ImportSettings(LocalSettingsData data)
    {
      this.BoardTypeSetting = data.ElectricBoardTypeSetting;
    }

    /// <summary>
    /// Copies a clone of the edited setting into the dialog's data object. It also flags the board
    /// type setting as exported in the status.
    /// </summary>
    public virtual void ExportSettings(LocalSettingsData data ,LocalSettingsStatus status)
    {
      var value = this.boardTypeSetting.Clone();

      data.ElectricBoardTypeSetting.Copy(value);

      status.ExportElectricBoardTypeSetting = true;

      GC.KeepAlive(this);
    }

    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
    }

    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }

    public virtual ElectricBoardTypeSetting GetElectricBoardTypeSetting()
    {
      var rv = this.boardTypeSetting.Clone();

      GC.KeepAlive(this);
      return rv;
    }

    #endregion

    #region ILocalSettingsPanelInvalidSetting member

    /// <summary>
    /// Rules per type. With MainLineNumber, LoadName is required. A type without CircuitNumber then
    /// passes, because the continue skips the wire check. Without MainLineNumber, CircuitNumber is
    /// required. Whenever CircuitNumber is present, none of the wire items may be present.
    /// Examples: {MainLineNumber, LoadName, Pipe} passes; {CircuitNumber, Pipe} fails; {LoadName}
    /// fails.
    /// </summary>
    public virtual bool IsInvalidSettings()
    {
      foreach (ElectricBoardTypeSettingTypeInfo typeInfo in this.BoardTypeSetting.TypeList)
      {
        bool mainline;
        bool loadname;
        bool load;



        mainline = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber);
        loadname = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.LoadName);
        load = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber);

        // Set when the type has any wire management item: phase, branch number, line type, line
        // size, pipe or pipe length.
        bool chaset;

        if
        (
          typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLinePhase) != false
          ||
          typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineBranchNumber) != false
          ||
          typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineType) != false
          ||
          typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineSize) != false
          ||
          typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.Pipe) != false
          ||
          typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.PipeLen) != false
        )
        {
          chaset = true;
        }
        else
        {
          chaset = false;
        }

        if (mainline != false)
        {
          if (loadname == false)
          {
            GC.KeepAlive(this);
            return true;
          }

          if (load == false)
          {
            continue;
          }
        }
        else
        {
          if (load == false)
          {
            GC.KeepAlive(this);
            return true;
          }
        }

        if (chaset != false)
        {
          GC.KeepAlive(this);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Repeats the IsInvalidSettings rules to find the first failing type and its message. It then
    /// selects that type in the combo box and shows an error naming it. If every type passes,
    /// message stays empty and nothing is shown.
    /// </summary>
    public virtual void ExecuteErrorHandling()
    {
      int index = 0;

      string message = "";

      if (index < this.BoardTypeSetting.TypeList.Count)
      {
        do
        {
          ElectricBoardTypeSettingTypeInfo typeInfo = this.BoardTypeSetting.TypeList[index];

          bool mainline;
          bool loadname;
          bool load;



          mainline = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber);
          loadname = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.LoadName);
          load = typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber);

          bool chaset;

          if
          (
            typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLinePhase) != false
            ||
            typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineBranchNumber) != false
            ||
            typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineType) != false
            ||
            typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.MainLineSize) != false
            ||
            typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.Pipe) != false
            ||
            typeInfo.ContainsSecondaryItem(ElectricBoardTypeSettingSecondaryItemType.PipeLen) != false
          )
          {
            chaset = true;
          }
          else
          {
            chaset = false;
          }

          // Reset on each pass so that only the failing type's message survives the break below.
          // When the loop ends without a break, index equals Count and is never used.
          message = "";

          if (mainline != false)
          {
            if (loadname == false)
            {
              // Mainline without LoadName is checked first. The circuit/wire conflict is reported
              // only for types that have a LoadName.
              message = "For the type for which main line number is set, the item of load name is also required."; 
            }
            else if (load != false && chaset != false)
            {
              message = "For the type for which circuit number is set, the wire management items are unusable."; 
            }
          }
          else
          {
            if (load == false)
            {
              message = "There is a type not set both main line number and circuit number."; 
            }
            else if (chaset != false)
            {
              message = "For the type for which circuit number is set, the wire management items are unusable."; 
            }
          }

          if (string.IsNullOrEmpty(message) == false)
          {
            break;
          }

          index++;
        }
        while (index < this.BoardTypeSetting.TypeList.Count);
      }

      if (string.IsNullOrEmpty(message) == false)
      {
        // Selecting the failing type fires SelectedIndexChanged, so the grids show the type the
        // message is about.
        this.typeNameComboBox.SelectedIndex = index;

        ElectricBoardTypeSettingTypeInfo typeInfo2 = this.BoardTypeSetting.TypeList[index];

        const string title = "Setting of board type";

        const string typeNameTitle = "Board type : ";

        string errorMessage = message + "\r\n" + typeNameTitle + typeInfo2.TypeName;
      
        Application.MessageBox.ShowError(errorMessage ,title);
      }

      GC.KeepAlive(this);
    }

    #endregion


    #region setting member event handler

    /// <summary>
    /// Adds a new type after the current one. The suggested name is "Board type", or the first free
    /// "Board type(n)" counting from 2. Example: with "Board type" and "Board type(2)" taken, it
    /// suggests "Board type(3)".
    /// </summary>
    private void AddSettingButton_ButtonClick(object sender ,EventArgs e)
    {
      // Commits any pending title edit before the selection and grids change.
      this.primaryDataGridView.EndEdit();

      string newName = null;

      StringCollection exists = this.GetExistTypeNames();
      
      int count = 2;
      string name = "Board type";

      if (exists.Contains(name) != false)
      {
        do
        {
          name = "Board type" + "(" + count + ")";
          count++;
        }
        while (exists.Contains(name) != false);
      }

      if (NameInputDialog.Show("Addition of board type" ,"Board type name" ,name ,exists ,ref newName) == System.Windows.Forms.DialogResult.OK)
      {
        // TypeList and the combo box get the new entry at the same position, CurrentTypeIndex + 1,
        // which keeps their order aligned. With nothing selected (-1), the entry goes to index 0.
        this.boardTypeSetting.AddTypeInfo(this.CurrentTypeIndex + 1 ,newName);
        this.typeNameComboBox.Items.Insert(this.CurrentTypeIndex + 1 ,newName);
        // Selecting the new entry fires SelectedIndexChanged, which rebuilds both grids for the
        // new, empty type.
        this.typeNameComboBox.SelectedIndex = this.CurrentTypeIndex + 1;
      }

      if (this.primaryDataGridView.Rows.Count >= 1)
      {
        this.primaryDataGridView.Rows[0].Cells[0].Selected = true;
      }

      if (this.secondaryDataGridView.Rows.Count >= 1)
      {
        this.secondaryDataGridView.Rows[0].Cells[0].Selected = true;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Opens the settings menu (rename, copy, sort, delete) directly under the split button's left
    /// edge.
    /// </summary>
    private void AddSettingButton_DropDownButtonClick(object sender ,EventArgs e)
    {
      this.primaryDataGridView.EndEdit();

      SplitFlatButton button = this.addSettingButton;

      this.settingContextMenuStrip.Show(button ,0 ,this.addSettingButton.Height);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Renames the current type. Its own name is taken out of the existing names, so confirming the
    /// unchanged name is not rejected as a duplicate.
    /// </summary>
    private void SettingChangeNameToolStripMenuItem_Click(object sender ,EventArgs e)
    {
      string name;
      string newName = null;

      name = this.typeNameComboBox.Text;
      newName = null;

      StringCollection exists = this.GetExistTypeNames();

      exists.Remove(name);

      if (NameInputDialog.Show("Change of board type name" ,"Board type name" ,name ,exists ,ref newName) == System.Windows.Forms.DialogResult.OK)
      {
        this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TypeName = newName;

        // Replaces the combo box entry at the same position so it stays aligned with TypeList,
        // then reselects it to refresh the view.
        this.typeNameComboBox.Items.Remove(name);
        this.typeNameComboBox.Items.Insert(this.CurrentTypeIndex ,newName);
        this.typeNameComboBox.SelectedIndex = this.CurrentTypeIndex;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Duplicates the current type. The suggested name is the current name plus "(n)", counting
    /// from 2; because the current name is always among the existing names, at least "(2)" is
    /// tried.
    /// </summary>
    private void SettingCopyToolStripMenuItem_Click(object sender ,EventArgs e)
    {
      string name = this.typeNameComboBox.Text;
      string newName = null;

      name = this.typeNameComboBox.Text;
      newName = null;

      StringCollection exists = this.GetExistTypeNames();

      int count = 2;

      if (exists.Contains(name) != false)
      {
        do
        {
          name = this.typeNameComboBox.Text + "(" + count + ")";
          count++;
        }
        while (exists.Contains(name) != false);      
      }

      if (NameInputDialog.Show("Copying of board type" ,"Board type name" ,name ,exists ,ref newName) == System.Windows.Forms.DialogResult.OK)
      {
        // The new type is inserted after the source while the combo box still selects the source.
        // TypeList[CurrentTypeIndex] is therefore the source and TypeList[CurrentTypeIndex + 1]
        // the copy throughout the loops below.
        this.boardTypeSetting.AddTypeInfo(this.CurrentTypeIndex + 1 ,newName);

        int index = 0;
        
        if (index < this.boardTypeSetting.TypeList[this.CurrentTypeIndex].PrimaryItemList.Count)
        {
          do
          {
            string itemTitle = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].PrimaryItemList[index].ItemTitle;

            // Only the title of each primary item is passed on. Every other field of the new item
            // comes from AddPrimaryItemInfo.
            this.boardTypeSetting.TypeList[this.CurrentTypeIndex + 1].AddPrimaryItemInfo(itemTitle);

            index++;
          }
          while (index < this.boardTypeSetting.TypeList[this.CurrentTypeIndex].PrimaryItemList.Count);
        }

        index = 0;

        if (index < this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList.Count)
        {
          do
          {
            string itemTitle = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList[index].ItemTitle;
            ElectricBoardTypeSettingSecondaryItemType itemType = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList[index].ItemType;

            // Secondary items pass on their title and item type only. Prepared text candidates are
            // not handed to the new item here.
            this.boardTypeSetting.TypeList[this.CurrentTypeIndex + 1].AddSecondaryItemInfo(itemTitle ,itemType);

            index++;
          }
          while (index < this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList.Count);
        }

        // The combo box entry is inserted last, after the copy is filled, so the refresh triggered
        // by selecting it shows the copied items.
        this.typeNameComboBox.Items.Insert(this.CurrentTypeIndex + 1 ,newName);
        
        this.typeNameComboBox.SelectedIndex = this.CurrentTypeIndex + 1;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Lets the user reorder types in OptionSortSetNameDialog, then rebuilds TypeList and the combo
    /// box together in the returned order.
    /// </summary>
    private void SettingSortToolStripMenuItem_Click(object sender, EventArgs e)
    {
      string name = this.typeNameComboBox.Text;

      List<object> itemList = new List<object>();

      int index = 0;
      if (index < this.boardTypeSetting.TypeList.Count)
      {
        do
        {
          itemList.Add(this.boardTypeSetting.TypeList[index]);
          index++;
        }
        while (index < this.boardTypeSetting.TypeList.Count);
      }

      OptionSortSetNameDialog dialog = new OptionSortSetNameDialog();

      dialog.SetItems(itemList);

      if (Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
      {
        var itemList2 = dialog.GetItems();

        // Both lists are cleared and refilled in one loop, which keeps their indexes matched.
        // Returned entries that are not type infos are skipped in both.
        this.boardTypeSetting.TypeList.Clear();
        this.typeNameComboBox.Items.Clear();

        index = 0;

        if (index < itemList2.Count)
        {
          do
          {
            ElectricBoardTypeSettingTypeInfo typeInfo = itemList2[index] as ElectricBoardTypeSettingTypeInfo;

            if (typeInfo != null)
            {
              this.typeNameComboBox.Items.Add(typeInfo.TypeName);
              this.boardTypeSetting.TypeList.Add(typeInfo);
            }

            index++;
          }
          while (index < itemList2.Count);
        }
      
        // Reselects the type that was current before sorting, located by its former name through
        // IndexOf.
        this.typeNameComboBox.SelectedIndex = this.boardTypeSetting.IndexOf(name);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Deletes the current type after a yes/no prompt. The menu item is enabled only for an unused
    /// type when more than one exists, so this path never empties TypeList.
    /// </summary>
    private void SettingDeleteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (Application.MessageBox.ShowInformationYesNo("Delete current board type.  Is it OK?", "Deletion of board type") != DialogResult.Yes)
      {
        GC.KeepAlive(this);
        return;
      }

      // The TypeList entry is removed by index while the combo box still holds the matching entry.
      // The combo box entry is then removed by its text.
      this.boardTypeSetting.TypeList.RemoveAt(this.CurrentTypeIndex);

      string name = this.typeNameComboBox.Text;

      this.typeNameComboBox.Items.Remove(name);
      
      // After the removal the view returns to the first type, and both grids are rebuilt
      // explicitly.
      this.typeNameComboBox.SelectedIndex = 0;

      this.UpdatePrimaryDataGridView();

      if (this.primaryDataGridView.Rows.Count >= 1)
      {
        this.primaryDataGridView.Rows[0].Cells[0].Selected = true;
      }

      this.UpdateSecondaryDataGridView();

      if (this.secondaryDataGridView.Rows.Count >= 1)
      {
        this.secondaryDataGridView.Rows[0].Cells[0].Selected = true;
      }
    
      GC.KeepAlive(this);
    }



    /// <summary>
    /// Sets the state of the settings menu items for the current type. Delete needs the type to be
    /// unused by any classification and at least two types to exist. Sort needs at least two types.
    /// Example: with 3 types and the current one in use, delete is off and sort is on. Nothing
    /// changes when no type is selected.
    /// </summary>
    private void SetSettingButtonsEnable()
    {
      if (this.CurrentTypeIndex >= 0)
      {
        this.settingChangeNameToolStripMenuItem.Enabled = true;
        this.settingCopyToolStripMenuItem.Enabled = true;

        uint typeId = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TypeId;

        if (this.GetUsedBoardTypeIDs().Contains(typeId) == false && this.boardTypeSetting.TypeList.Count > 1)
        {      
          this.settingDeleteToolStripMenuItem.Enabled = true;
        }
        else
        {
          this.settingDeleteToolStripMenuItem.Enabled = false;
        }

        if (this.boardTypeSetting.TypeList.Count <= 1)
        {
          this.settingSortToolStripMenuItem.Enabled = false;
        }
        else
        {
          this.settingSortToolStripMenuItem.Enabled = true;
        }
      
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Commits a pending primary cell edit, then rebuilds both grids for the newly selected type
    /// and selects their first cells.
    /// </summary>
    private void TypeNameComboBox_SelectedIndexChanged(object sender ,EventArgs e)
    {
      this.primaryDataGridView.EndEdit();

      this.UpdatePrimaryDataGridView();

      if (this.primaryDataGridView.Rows.Count >= 1)
      {
        this.primaryDataGridView.Rows[0].Cells[0].Selected = true;
      }

      this.UpdateSecondaryDataGridView();

      if (this.secondaryDataGridView.Rows.Count >= 1)
      {
        this.secondaryDataGridView.Rows[0].Cells[0].Selected = true;
      }
    
      GC.KeepAlive(this);
    }

    #endregion


    #region primaryItem event handler

    /// <summary>
    /// A delete button is enabled only when the selected row's lockable cell is editable. That is
    /// the title (column 0) for primary rows and the type (column 1) for secondary rows. The grid
    /// updates mark those cells read-only for items in use.
    /// </summary>
    private void SetItemButtonsEnable()
    {
      this.primaryItemAddButton.Enabled = true;

      if (this.primaryDataGridView.SelectedCells.Count >= 1)
      {
        int index = this.primaryDataGridView.SelectedCells[0].RowIndex;

        if (this.primaryDataGridView.Rows[index].Cells[0].ReadOnly == false)
        { 
          this.primaryItemDeleteButton.Enabled = true;
        }
        else
        {
          this.primaryItemDeleteButton.Enabled = false;
        }
      }
      else
      {
        this.primaryItemDeleteButton.Enabled = false;
      }

      this.secondaryItemAddButton.Enabled = true;

      if (this.secondaryDataGridView.SelectedCells.Count >= 1)
      {
        int index = this.secondaryDataGridView.SelectedCells[0].RowIndex;

        if (this.secondaryDataGridView.Rows[index].Cells[1].ReadOnly == false)
        {
          this.secondaryItemDeleteButton.Enabled = true;
        }
        else
        {
          this.secondaryItemDeleteButton.Enabled = false;
        }
      }
      else
      {
        this.secondaryItemDeleteButton.Enabled = false;
      }  

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Runs once; if columns already exist it returns. Column 0 holds the editable title and column
    /// 1 the read-only item ID. The ID column is visible only when Application.get_Debug reports
    /// the switch as on. Handlers address cells by these positions.
    /// </summary>
    private void InitializePrimaryDataGridView()
    {
      if (this.primaryDataGridView.Columns.Count >= 1)
      {
        GC.KeepAlive(this);
        return;
      }

      DataGridViewTextBoxColumn titleColumn = new DataGridViewTextBoxColumn();

      titleColumn.Name = "primaryItemTitleColumn";
      titleColumn.HeaderText = "Title for display";
      titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      titleColumn.ReadOnly = false;
      titleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      this.primaryDataGridView.Columns.Add(titleColumn);
      
      DataGridViewTextBoxColumn idColumn = new DataGridViewTextBoxColumn();

      idColumn.Name = "primaryItemIdColumn";
      idColumn.HeaderText = "ID(Debug)";
      idColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      idColumn.ReadOnly = true;
      idColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      idColumn.Visible = Application.get_Debug("盤のタイプ");

      this.primaryDataGridView.Columns.Add(idColumn);

      GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Rebuilds the primary grid for the current type and does nothing when no type is selected. It
    /// keeps the scroll position, adds one row per item, and in debug mode highlights duplicate
    /// IDs. It then locks titles of items in use and updates the buttons.
    /// </summary>
    private void UpdatePrimaryDataGridView()
    {
      if (this.CurrentTypeIndex >= 0)
      {
        this.SetSettingButtonsEnable();

        int dindRowIndex = this.primaryDataGridView.FirstDisplayedScrollingRowIndex;

        // Rows must start empty: AddPrimaryDataGridViewRow uses the new row's index as the
        // PrimaryItemList index.
        this.primaryDataGridView.Rows.Clear();

        ElectricBoardTypeSettingTypeInfo typeInfo = this.boardTypeSetting.TypeList[this.CurrentTypeIndex];

        int index = 0;

        if (index < typeInfo.PrimaryItemList.Count)
        {
          do
          {
            this.AddPrimaryDataGridViewRow();

            index++;
          }
          while (index < typeInfo.PrimaryItemList.Count);
        }

        if (Application.get_Debug("盤のタイプ"))
        {
          List<uint> usedIdList = typeInfo.GetUsedPrimaryItemIDs();
        
          index = 0;
          if (index < this.primaryDataGridView.Rows.Count)
          {
            do
            {
              uint id = (uint)(this.primaryDataGridView.Rows[index].Cells[1].Value);
                  
              // An ID whose first and last positions differ occurs at least twice. Example: used
              // IDs [3, 5, 3] give 3 at positions 0 and 2, so its cell turns yellow and 5 stays
              // plain.
              if (usedIdList.IndexOf(id) != usedIdList.LastIndexOf(id))
              {
                this.primaryDataGridView.Rows[index].Cells[1].Style.BackColor = System.Drawing.Color.Yellow;
              }

              index++;
            }
            while (index < this.primaryDataGridView.Rows.Count);
          }
        }
        
        // The saved scroll row is restored only if it still exists, since the list may have
        // shrunk.
        if (dindRowIndex != -1 && this.primaryDataGridView.Rows.Count > dindRowIndex)
        {
          this.primaryDataGridView.FirstDisplayedScrollingRowIndex = dindRowIndex;
        }
        
        List<uint> usingIdList = this.GetUsedBoardTypeIDs();

        index = 0;

        if (index < this.primaryDataGridView.Rows.Count)
        {
          do
          {
            ElectricBoardTypeSettingPrimaryItemInfo itemInfo = this.primaryDataGridView.Rows[index].Tag as ElectricBoardTypeSettingPrimaryItemInfo;

            if (itemInfo != null)
            {
              uint id = typeInfo.TypeId;

              // The title cell becomes read-only when some classification uses this type and a
              // board under it uses this item. SetItemButtonsEnable then reads that flag to
              // disable delete.
              if (usingIdList.Contains(id) != false && IsUsedPrimaryItemType(id ,itemInfo.ItemId) != false)
              {
                this.primaryDataGridView.Rows[index].Cells[0].ReadOnly = true;
              }
            }
  
            index++;
          }
          while (index < this.primaryDataGridView.Rows.Count);
        }

        this.SetItemButtonsEnable();

        this.primaryDataGridView.Focus();
  
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Adds one row for the item whose list index equals the new row's index, so rows must be added
    /// in list order from an empty grid. The row's Tag keeps the item so handlers can map a row
    /// back to it.
    /// </summary>
    private void AddPrimaryDataGridViewRow()
    {
      ElectricBoardTypeSettingTypeInfo typeInfo = this.boardTypeSetting.TypeList[this.CurrentTypeIndex];

      int rowIndex = this.primaryDataGridView.Rows.Add();
   
      DataGridViewRow row = this.primaryDataGridView.Rows[rowIndex];
      ElectricBoardTypeSettingPrimaryItemInfo itemInfo = typeInfo.PrimaryItemList[rowIndex];

      row.Tag = itemInfo;
    
      foreach (DataGridViewCell cell in row.Cells)
      {
        if (cell.ColumnIndex == 0)
        {
          (cell as DataGridViewTextBoxCell).Value = itemInfo.ItemTitle;
        }
        else if (cell.ColumnIndex == 1)
        {
          (cell as DataGridViewTextBoxCell).Value = itemInfo.ItemId;
        }
      }  

      GC.KeepAlive(this);
    }


    /// <summary>
    /// Inserts an empty-titled item after the selected row, or appends one when nothing is
    /// selected. After the refresh it selects row index + 1 in the same column. Example: selected
    /// row 2 → new item at 3, and row 3 is selected. With no selection it selects row 1 if it
    /// exists, else row 0.
    /// </summary>
    private void PrimaryItemAddButton_ButtonClick(object sender, EventArgs e)
    {
      this.primaryDataGridView.EndEdit();

      int index = 0;
      int columnIndex = 0;

      if (this.primaryDataGridView.SelectedCells.Count >= 1)
      {
        index = this.primaryDataGridView.SelectedCells[0].RowIndex;
        columnIndex = this.primaryDataGridView.SelectedCells[0].ColumnIndex;

        string name = "";

        this.boardTypeSetting.TypeList[this.CurrentTypeIndex].AddPrimaryItemInfo(index + 1 ,name);
      }
      else
      {
        string name = "";

        this.boardTypeSetting.TypeList[this.CurrentTypeIndex].AddPrimaryItemInfo(name);
      }

      this.UpdatePrimaryDataGridView();

      index = index + 1;
      if (this.primaryDataGridView.Rows.Count > index)
      {
        this.primaryDataGridView.Rows[index].Cells[columnIndex].Selected = true;
      }
      else
      {
        this.primaryDataGridView.Rows[0].Cells[0].Selected = true;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Removes the item at the selected row and rebuilds the grid. It reselects the same row index
    /// when a later row still exists, otherwise the last row. Example: deleting row 4 of 5 leaves 4
    /// rows, and row 3 is selected.
    /// </summary>
    private void PrimaryItemDeleteButton_ButtonClick(object sender, EventArgs e)
    {
      this.primaryDataGridView.EndEdit();

      if (this.primaryDataGridView.SelectedCells.Count <= 0)
      {
        GC.KeepAlive(this);
        return;
      }

      int rowIndex = this.primaryDataGridView.SelectedCells[0].RowIndex;
      int columnIndex = this.primaryDataGridView.SelectedCells[0].ColumnIndex;

      this.boardTypeSetting.TypeList[this.CurrentTypeIndex].PrimaryItemList.RemoveAt(rowIndex);

      this.UpdatePrimaryDataGridView();

      if (this.primaryDataGridView.Rows.Count >= 1)
      {
        if ((this.primaryDataGridView.Rows.Count - 1) > rowIndex)
        {
          this.primaryDataGridView.Rows[rowIndex].Cells[columnIndex].Selected = true;
        }
        else
        {
          int index = this.primaryDataGridView.Rows.Count - 1;
          this.primaryDataGridView.Rows[index].Cells[columnIndex].Selected = true;
        }
      }
    
      GC.KeepAlive(this);
    }


    /// <summary>
    /// Recomputes the delete button from the current row: it is disabled only when the type is in
    /// use and this item appears on a board. Rows without an item Tag are ignored.
    /// </summary>
    private void PrimaryDataGridView_CurrentCellChanged(object sender, EventArgs e)
    {
      if (this.primaryDataGridView.CurrentCell == null)
      {
        GC.KeepAlive(this);
        return;
      }

      int rowIndex = this.primaryDataGridView.CurrentCell.RowIndex;

      ElectricBoardTypeSettingPrimaryItemInfo itemInfo = this.primaryDataGridView.Rows[rowIndex].Tag as ElectricBoardTypeSettingPrimaryItemInfo;

      if (itemInfo == null)
      {
        GC.KeepAlive(this);
        return;
      }

      uint typeId = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TypeId;

      if (this.GetUsedBoardTypeIDs().Contains(typeId) != false)
      {
        if (this.IsUsedPrimaryItemType(typeId ,itemInfo.ItemId) != false)
        {
          this.primaryItemDeleteButton.Enabled = false;
        }
        else
        {
          this.primaryItemDeleteButton.Enabled = true;
        }
      }
      else
      {
        this.primaryItemDeleteButton.Enabled = true;
      }

      GC.KeepAlive(this);
    }


    /// <summary>
    /// Writes column 0's text into the item at the same list index as the row, whatever column
    /// changed; a null cell becomes "". It does nothing during designer setup.
    /// </summary>
    private void PrimaryItemTitleCell_CellValueChanged(object sender ,DataGridViewCellEventArgs e)
    {
      if (this.initializing != false)
      {
        GC.KeepAlive(this);
        return;
      }

      int rowIndex = e.RowIndex;
    
      var value = this.primaryDataGridView.Rows[e.RowIndex].Cells[0].Value;
    
      string str;
      
      if (value != null)
      {
        str = value.ToString();
      }
      else
      {
        str = "";
      }

      this.boardTypeSetting.TypeList[this.CurrentTypeIndex].PrimaryItemList[e.RowIndex].ItemTitle = str;

      this.primaryDataGridView.Rows[rowIndex].Cells[0].Selected = true;
    
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Mirrors a drag move of a single row (MultiSelect is off) in PrimaryItemList. The target
    /// index counts positions before the row is removed, so a downward move needs one less.
    /// Example: from 1 to target 4 → removed at 1, inserted at 3. The list receives a Clone of the
    /// moved item.
    /// </summary>
    private void PrimaryDataGridView_RowsMoveInserted(object sender ,DataGridViewRowsMoveInsertEventArgs e)
    {
      int fromIndex = e.RowIndexes[0];
      int toIndex = e.TargetRowIndex;

      if (fromIndex == toIndex)
      {
        GC.KeepAlive(this);
        return;
      }

      if (fromIndex < toIndex)
      {
        toIndex = toIndex - 1;
      }

      ElectricBoardTypeSettingTypeInfo typeInfo = this.boardTypeSetting.TypeList[this.CurrentTypeIndex];

      ElectricBoardTypeSettingPrimaryItemInfo itemInfo = typeInfo.PrimaryItemList[fromIndex].Clone();

      typeInfo.PrimaryItemList.RemoveAt(fromIndex);
      typeInfo.PrimaryItemList.Insert(toIndex ,itemInfo);

      GC.KeepAlive(this);
    }

    #endregion


    #region secondaryItem event handler

    /// <summary>
    /// Runs once, like the primary version. Columns are 0 title, 1 item type (custom combo), 2
    /// prepared text candidates, 3 item ID. The last two are visible only in debug mode. Handlers
    /// address cells by these positions.
    /// </summary>
    private void InitializeSecondaryDataGridView()
    {
      if (this.secondaryDataGridView.Columns.Count >= 1)
      {
        GC.KeepAlive(this);
        return;
      }

      DataGridViewTextBoxColumn titleColumn = new DataGridViewTextBoxColumn();
      
      titleColumn.Name = "secondaryItemTitleColumn";
      titleColumn.HeaderText = "Title for display";
      titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      titleColumn.ReadOnly = false;
      titleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      this.secondaryDataGridView.Columns.Add(titleColumn);
      
      DataGridViewCustomComboBoxColumn typeColumn = new DataGridViewCustomComboBoxColumn();

      typeColumn.Name = "secondaryItemTypeColumn";
      typeColumn.HeaderText = "Type of item";
      typeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      typeColumn.ReadOnly = false;
      typeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      this.secondaryDataGridView.Columns.Add(typeColumn);

      DataGridViewCustomTextColumn preparedColumn = new DataGridViewCustomTextColumn();

      preparedColumn.Name = "secondaryItemPreparedTextCandidatesColumn";
      preparedColumn.HeaderText = "PreparedTextCandidates(Debug)";
      preparedColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      preparedColumn.ShowTextButton = true;
      preparedColumn.ButtonText = "..";
      preparedColumn.ReadOnly = false;
      preparedColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      preparedColumn.Visible = Application.get_Debug("盤のタイプ");

      this.secondaryDataGridView.Columns.Add(preparedColumn);

      DataGridViewTextBoxColumn idColumn = new DataGridViewTextBoxColumn();

      idColumn.Name = "secondaryItemIdColumn";
      idColumn.HeaderText = "ID(Debug)";
      idColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      idColumn.ReadOnly = true;
      idColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

      idColumn.Visible = Application.get_Debug("盤のタイプ");

      this.secondaryDataGridView.Columns.Add(idColumn);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Rebuilds the secondary grid the same way as the primary one. Here the lock goes on the type
    /// cell (column 1) of items in use, so their title stays editable.
    /// </summary>
    private void UpdateSecondaryDataGridView()
    {
      if (this.CurrentTypeIndex >= 0)
      {
        this.SetSettingButtonsEnable();

        int dindRowIndex = this.secondaryDataGridView.FirstDisplayedScrollingRowIndex;

        this.secondaryDataGridView.Rows.Clear();

        foreach (ElectricBoardTypeSettingSecondaryItemInfo itemInfo in this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList)
        {
          this.AddSecondaryDataGridViewRow(itemInfo);
        }
  
        if (Application.get_Debug("盤のタイプ"))
        {
          List<uint> usedIdList = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].GetUsedSecondaryItemIDs();
        
          int index = 0;
          if (index < this.secondaryDataGridView.Rows.Count)
          {
            do
            {
              // Column 3 holds the item ID as set by AddSecondaryDataGridViewRow, so the cast to
              // uint matches that value.
              uint id = (uint)(this.secondaryDataGridView.Rows[index].Cells[3].Value);
                  
              if (usedIdList.IndexOf(id) != usedIdList.LastIndexOf(id))
              {
                this.secondaryDataGridView.Rows[index].Cells[3].Style.BackColor = System.Drawing.Color.Yellow;
              }    
            
              index++;
            }
            while (index < this.secondaryDataGridView.Rows.Count);
          }
        }
        
        if (dindRowIndex != -1 && this.secondaryDataGridView.Rows.Count > dindRowIndex)
        {
          this.secondaryDataGridView.FirstDisplayedScrollingRowIndex = dindRowIndex;
        }

        List<uint> usingIdList = this.GetUsedBoardTypeIDs();
    
        int index2 = 0;

        while (index2 < this.secondaryDataGridView.Rows.Count)
        {
          ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;

          try
          {
            // A Tag that is not a secondary item makes this cast throw; such a row is skipped and
            // left unlocked.
            itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)this.secondaryDataGridView.Rows[index2].Tag;
          }
          catch (Exception)
          {
            index2++;
            continue;
          }

          if (itemInfo != null)
          {
            uint id = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TypeId;

            if (usingIdList.Contains(id) != false && this.IsUsedSecondaryItemType(id ,itemInfo.ItemId) != false)
            {
              this.secondaryDataGridView.Rows[index2].Cells[1].ReadOnly = true;
            }
          }
        
          index2++;
        }

        this.SetItemButtonsEnable();

        this.secondaryDataGridView.Focus();   

        GC.KeepAlive(this);
      }
    }
   
    /// <summary>
    /// Fills one row from the item and stores it in the row's Tag. Edits through the Tag write
    /// straight into the setting's item.
    /// </summary>
    private void AddSecondaryDataGridViewRow(ElectricBoardTypeSettingSecondaryItemInfo itemInfo)
    {
      int rowIndex = this.secondaryDataGridView.Rows.Add();
    
      DataGridViewRow row = this.secondaryDataGridView.Rows[rowIndex];

      row.Tag = itemInfo;

      foreach (DataGridViewCell cell in row.Cells)
      {
        if (cell.ColumnIndex == 0)
        {
          (cell as DataGridViewTextBoxCell).Value = itemInfo.ItemTitle;
        }
        else if (cell.ColumnIndex == 1)
        {
          DataGridViewCustomComboBoxCell typeCell = cell as DataGridViewCustomComboBoxCell;

          typeCell.Value = itemInfo.ItemType;
          // Each type cell gets its own paint and drop-down handlers. Rows are rebuilt on every
          // refresh, so each new cell is subscribed once.
          typeCell.DrawItem += this.SecondaryItemTypeCell_DrawItem;
          typeCell.DropDown += this.SecondaryItemTypeCell_DropDown;
        }
        else if (cell.ColumnIndex == 2)
        {
          DataGridViewTextBoxCell textCell = cell as DataGridViewTextBoxCell;

          ElectricBoardTypeSettingSecondaryFreeTextItemInfo preparedInfo = itemInfo as ElectricBoardTypeSettingSecondaryFreeTextItemInfo;

          if (preparedInfo != null)
          {
            string tempName = "";
            
            int index = 0;
            // Joins candidates with commas, adding a separator only once text exists. Example:
            // ["A", "B", "C"] → "A,B,C"; ["", "B"] → "B".
            while (index < preparedInfo.PreparedTextCandidates.Count)
            {
              if (string.IsNullOrEmpty(tempName) == false)
              {
                tempName = tempName + ",";            
              }

              tempName = tempName + preparedInfo.PreparedTextCandidates[index];

              index++;
            }

            textCell.Value = tempName;
          }
        }
        else if (cell.ColumnIndex == 3)
        {
          (cell as DataGridViewTextBoxCell).Value = itemInfo.ItemId;
        }
      }  

      GC.KeepAlive(this);
    }


    /// <summary>
    /// Blocks in-place editing of the type column, so an item's type changes only through the
    /// custom drop-down.
    /// </summary>
    private void SecondaryDataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      if (e.ColumnIndex == 1)
      {
        e.Cancel = true;
      }
    
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Same delete-button rule as the primary grid, for the secondary item under the current cell.
    /// A Tag of another type or null leaves the button unchanged.
    /// </summary>
    private void SecondaryDataGridView_CurrentCellChanged(object sender, EventArgs e)
    {
      if (this.secondaryDataGridView.CurrentCell == null)
      {
        GC.KeepAlive(this);
        return;
      }

      int rowIndex = this.secondaryDataGridView.CurrentCell.RowIndex;

      ElectricBoardTypeSettingSecondaryItemInfo itemInfo = null;
      try
      {
        itemInfo = (ElectricBoardTypeSettingSecondaryItemInfo)this.secondaryDataGridView.Rows[rowIndex].Tag;
      }
      catch (Exception)
      {
        GC.KeepAlive(this);
        return;
      }

      if (itemInfo == null)
      {
        GC.KeepAlive(this);
        return;
      }

      uint typeId = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TypeId;

      if (this.GetUsedBoardTypeIDs().Contains(typeId) != false)
      {
        if (this.IsUsedSecondaryItemType(typeId ,itemInfo.ItemId) != false)
        {
          this.secondaryItemDeleteButton.Enabled = false;
        }
        else
        {
          this.secondaryItemDeleteButton.Enabled = true;
        }
      }
      else
      {
        this.secondaryItemDeleteButton.Enabled = true;
      }

      GC.KeepAlive(this);
    }

  
    /// <summary>
    /// Column 0 sets the item's title, with null stored as "". Column 2 replaces a free-text item's
    /// candidates with the cell text split on commas, so "A,B" gives ["A", "B"]. Changes go to the
    /// item held in the row's Tag.
    /// </summary>
    private void SecondaryItemTitleCell_CellValueChanged(object sender ,DataGridViewCellEventArgs e)
    {
      if (this.initializing != false)
      {
        GC.KeepAlive(this);
        return;
      }

      ElectricBoardTypeSettingSecondaryItemInfo item = this.secondaryDataGridView.Rows[e.RowIndex].Tag as ElectricBoardTypeSettingSecondaryItemInfo;

      if (e.ColumnIndex == 0)
      {
        string str;
      
        if (this.secondaryDataGridView.Rows[e.RowIndex].Cells[0].Value != null)
        {
          str = this.secondaryDataGridView.Rows[e.RowIndex].Cells[0].Value.ToString();
        }
        else
        {
          str = "";
        }

        item.ItemTitle = str;
      
        this.secondaryDataGridView.Rows[e.RowIndex].Cells[0].Selected = true;
      }
      else if (e.ColumnIndex == 2)
      {
        ElectricBoardTypeSettingSecondaryFreeTextItemInfo itemInfo = item as ElectricBoardTypeSettingSecondaryFreeTextItemInfo;
      
        if (itemInfo != null)
        {
          string str;

          if (this.secondaryDataGridView.Rows[e.RowIndex].Cells[2].Value != null)
          {
            str = this.secondaryDataGridView.Rows[e.RowIndex].Cells[2].Value.ToString();
          }
          else
          {
            str = "";
          }

          List<string> list = StringConvert.SplitCsvString(str ,',');
 
          itemInfo.PreparedTextCandidates.Clear();

          foreach (string s in list)
          {
            itemInfo.PreparedTextCandidates.Add(s);
          }
        }
      }

      GC.KeepAlive(this);
    }



    /// <summary>
    /// Returns a fixed default title for most item types. Blank gives "", and the types that break,
    /// along with any type not listed, use their display name from itemTypeValueList.
    /// DropDownSelected uses it to decide whether a title is still a default and can be replaced.
    /// </summary>
    private string GetItemTitleDefaultName(ElectricBoardTypeSettingSecondaryItemType itemType)
    {
      switch (itemType)
      {
        case ElectricBoardTypeSettingSecondaryItemType.Blank:
          return "";

        case ElectricBoardTypeSettingSecondaryItemType.MainLineNumber:
          return "Main line number";

        case ElectricBoardTypeSettingSecondaryItemType.Upgrade:
          return "Types";

        case ElectricBoardTypeSettingSecondaryItemType.CircuitNumber:
          return "Circuit number";

        case ElectricBoardTypeSettingSecondaryItemType.AdditionalCharacter:
          return "Additional character (individual)";

        case ElectricBoardTypeSettingSecondaryItemType.LoadName:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.Volt:
          return "V";

        case ElectricBoardTypeSettingSecondaryItemType.Phase:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.KVA:
          return "kVA";

        case ElectricBoardTypeSettingSecondaryItemType.VA:
          return "VA";

        case ElectricBoardTypeSettingSecondaryItemType.KW:
          return "kW";

        case ElectricBoardTypeSettingSecondaryItemType.W:
          return "W";

        case ElectricBoardTypeSettingSecondaryItemType.KVASingle:
          return "kVA (individual)";

        case ElectricBoardTypeSettingSecondaryItemType.VASingle:
          return "VA (individual)";

        case ElectricBoardTypeSettingSecondaryItemType.KWSingle:
          return "kW (individual)";

        case ElectricBoardTypeSettingSecondaryItemType.WSingle:
          return "W (individual)";

        case ElectricBoardTypeSettingSecondaryItemType.A:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.Max:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.Rated:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.AMax:
          return "A (maximum)(individual)";

        case ElectricBoardTypeSettingSecondaryItemType.ARated:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.Current:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.WireManagementThickness:
          return "A (rating)";

        case ElectricBoardTypeSettingSecondaryItemType.WireManagement:
          return "A (maximum)";

        case ElectricBoardTypeSettingSecondaryItemType.WireManagementThicknessSingle:
          return "A (rating)(individual)";

        case ElectricBoardTypeSettingSecondaryItemType.WireManagementAdditionalCharacter:
          return "Additional character (connection)";

        case ElectricBoardTypeSettingSecondaryItemType.KA:
          break;

        case ElectricBoardTypeSettingSecondaryItemType.KARating:
          return "kA (rating)";

        case ElectricBoardTypeSettingSecondaryItemType.KAMax:
          return "kA (maximum)";

        case ElectricBoardTypeSettingSecondaryItemType.WireManagement_Option:
          return "Additional character(2) (connection)";

        case ElectricBoardTypeSettingSecondaryItemType.WireManagement_Option2:
          return "Additional character(3) (connection)";

        case ElectricBoardTypeSettingSecondaryItemType.MainLineBranchNumber:
          return "Main line branch number";

        case ElectricBoardTypeSettingSecondaryItemType.MainLineType:
          return "Main line type";

        case ElectricBoardTypeSettingSecondaryItemType.MainLineSize:
          return "Main line thickness";

        case ElectricBoardTypeSettingSecondaryItemType.Pipe:
          return "Pipe";

        case ElectricBoardTypeSettingSecondaryItemType.PipeLen:
          return "Line length";

        case ElectricBoardTypeSettingSecondaryItemType.MainLinePhase:
          return "System";
      }

      var returnValue = itemTypeValueList.get_NameOfValue(itemType.ToString());

      GC.KeepAlive(this);
      return returnValue;
    }

    /// <summary>
    /// Turns a cell value into its display name. A value that is not an item type, including null,
    /// is shown as Blank's name.
    /// </summary>
    private string SecondaryItemTypeCell_GetCellDisplayValue(object value)
    {
      ElectricBoardTypeSettingSecondaryItemType itemType = ElectricBoardTypeSettingSecondaryItemType.Blank;

      try
      {
        itemType = (ElectricBoardTypeSettingSecondaryItemType)value;
      }
      catch (Exception)
      {
        itemType = ElectricBoardTypeSettingSecondaryItemType.Blank;
      }

      var str = itemTypeValueList.get_NameOfValue(itemType.ToString());

      GC.KeepAlive(this);
      return str;
    }
 
    /// <summary>
    /// Paints the type cell as plain text with its display name. Selected cells use the selection
    /// colors. Read-only cells, which hold items in use, get the system control background so they
    /// look locked.
    /// </summary>
    private void SecondaryItemTypeCell_DrawItem(object sender ,DataGridViewCellPaintingEventArgs e)
    {
      DataGridViewCell viewCell = sender as DataGridViewCell;

      if (viewCell != null)
      {
        bool isSelected = (e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.None;

        System.Drawing.Color foreColor;
        System.Drawing.Color backColor;

        if (isSelected != false)
        {
          foreColor = e.CellStyle.SelectionForeColor;
          backColor = e.CellStyle.SelectionBackColor;
        }
        else
        {
          if (viewCell.ReadOnly != false)
          {
            foreColor = e.CellStyle.ForeColor;
            backColor = System.Drawing.SystemColors.Control;
          }
          else
          {
            foreColor = e.CellStyle.ForeColor;
            backColor = e.CellStyle.BackColor;
          }
        }

        string value = this.SecondaryItemTypeCell_GetCellDisplayValue(e.Value);
        System.Drawing.Rectangle rect = e.CellBounds;

        ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, e.CellStyle.Font, rect, foreColor, backColor); 

        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Opens a list under the type cell offering only the types allowed for this row. It also
    /// stores that filtered list for the selection handler.
    /// </summary>
    private void SecondaryItemTypeCell_DropDown(object sender ,EventArgs e)
    {
      this.secondaryDataGridView.EndEdit();

      DataGridViewCell viewCell = sender as DataGridViewCell;

      if (viewCell == null)
      {
        GC.KeepAlive(this);
        return;
      }

      // The cell rectangle is relative to the grid's client area. Offsetting it by the grid's
      // screen origin gives screen coordinates for placing the drop-down.
      System.Drawing.Rectangle rect = this.secondaryDataGridView.GetCellDisplayRectangle(viewCell.ColumnIndex, viewCell.RowIndex ,true);

      System.Drawing.Point point = new System.Drawing.Point(0 ,0);

      System.Drawing.Point screenPoint = this.secondaryDataGridView.PointToScreen(point);

      rect.Offset(screenPoint);

      DropDownFormListBox dropDown = new DropDownFormListBox();

      this.dropDownitemTypeValuelist = new ValueList();

      ElectricBoardTypeSettingSecondaryItemType selectedtype = (ElectricBoardTypeSettingSecondaryItemType)viewCell.Value;

      int index;
      for (index = 0; index < this.itemTypeValueList.Count; index++)
      {
        if (this.IsNeedSecondaryAdditionToDropDownItems(this.itemTypeValueList[index], selectedtype) != false)
        {
          this.dropDownitemTypeValuelist.Add(this.itemTypeValueList[index].Name, this.itemTypeValueList[index].Value);
        }
      }

      dropDown.SetDropDownItems(this.dropDownitemTypeValuelist);
      // Preselects the row's current type, looked up by its enum name in the filtered list.
      dropDown.SelectedIndex = this.dropDownitemTypeValuelist.get_IndexOfValue(viewCell.Value.ToString());

      dropDown.CalcBounds(rect);

      dropDown.Selected += this.SecondaryItemTypeCell_DropDownSelected;

      dropDown.Show(this.secondaryDataGridView);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Applies the picked type to the current row and its item. The title is replaced only when it
    /// is empty or still the default of the previous type. Example: title "Circuit number" with
    /// CircuitNumber changed to MainLineNumber becomes "Main line number", while a custom title
    /// such as "Feeder A" stays.
    /// </summary>
    private void SecondaryItemTypeCell_DropDownSelected(object sender, SelectedIndexEventArgs e)
    {
      DataGridViewCell viewCell = this.secondaryDataGridView.CurrentCell;

      if (viewCell == null)
      {
        GC.KeepAlive(this);
        return;
      }

      ValueListItem item = this.dropDownitemTypeValuelist[e.Index];

      if (item == null)
      {
        GC.KeepAlive(this);
        return;
      }

      int rowIndex = this.secondaryDataGridView.SelectedCells[0].RowIndex;
      int columnIndex = this.secondaryDataGridView.SelectedCells[0].ColumnIndex;

      var tempName = this.secondaryDataGridView.Rows[rowIndex].Cells[0].Value;

      string name;

      if (tempName == null)
      {
        name = "";
      }
      else
      {
        name = tempName.ToString();
      }
      
      // Finds the previous type by a round trip through the filtered list: cell value → display
      // name → value string → enum.
      var tempTypeName = dropDownitemTypeValuelist.get_NameOfValue(this.secondaryDataGridView.Rows[rowIndex].Cells[1].Value.ToString());

      ElectricBoardTypeSettingSecondaryItemType beforeItemType = StringConvert.ToEnum<ElectricBoardTypeSettingSecondaryItemType>(dropDownitemTypeValuelist.get_ValueOfName(tempTypeName));

      ElectricBoardTypeSettingSecondaryItemType itemType = StringConvert.ToEnum<ElectricBoardTypeSettingSecondaryItemType>(item.Value);

      viewCell.Value = itemType;

      if (name == "" || name == this.GetItemTitleDefaultName(beforeItemType))
      {
        this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList[rowIndex].ItemTitle = this.GetItemTitleDefaultName(itemType);
      }

      // The type is written by list index, which matches the row index. The refresh that follows
      // redraws the row and recomputes locks.
      this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList[rowIndex].ItemType = itemType;

      this.UpdateSecondaryDataGridView();
 
      this.secondaryDataGridView.Rows[rowIndex].Cells[columnIndex].Selected = true;  

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Decides whether a type is offered in the drop-down for a row that currently holds
    /// selectedItemType. Blank is always offered. MainLineNumber and CircuitNumber appear only if
    /// the row holds one of them or the board type has neither, so at most one of the pair is used.
    /// Wire items are hidden once CircuitNumber exists. Other types appear only if the row holds
    /// them or the board type lacks them.
    /// </summary>
    private bool IsNeedSecondaryAdditionToDropDownItems(ValueListItem valueListitem, ElectricBoardTypeSettingSecondaryItemType selectedItemType)
    {
      ElectricBoardTypeSettingSecondaryItemInfo tempInfo = null;
      ElectricBoardTypeSettingSecondaryItemInfo useInfo1 = null; 


      ElectricBoardTypeSettingSecondaryItemType itemType = StringConvert.ToEnum<ElectricBoardTypeSettingSecondaryItemType>(valueListitem.Value);
    
      if (itemType == ElectricBoardTypeSettingSecondaryItemType.Blank)
      {
        GC.KeepAlive(this);
        return(true);
      }


      switch (itemType)
      {
        case ElectricBoardTypeSettingSecondaryItemType.MainLineNumber:
        case ElectricBoardTypeSettingSecondaryItemType.CircuitNumber:
          switch (selectedItemType)
          {
            case ElectricBoardTypeSettingSecondaryItemType.CircuitNumber:
            case ElectricBoardTypeSettingSecondaryItemType.MainLineNumber:
              return (true);

            default:
              tempInfo = null;
              useInfo1 = null;

              if
              (
                this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.MainLineNumber, ref useInfo1) != false
                ||
                this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber, ref tempInfo) != false
              )
              {
                // This break leaves only the inner switch; the outer break below then reaches the
                // final return false.
                break;
              }

              GC.KeepAlive(this);
              return (true);
          }

          break;

        case ElectricBoardTypeSettingSecondaryItemType.MainLinePhase:
        case ElectricBoardTypeSettingSecondaryItemType.MainLineBranchNumber:
        case ElectricBoardTypeSettingSecondaryItemType.MainLineType:
        case ElectricBoardTypeSettingSecondaryItemType.MainLineSize:
        case ElectricBoardTypeSettingSecondaryItemType.Pipe:
        case ElectricBoardTypeSettingSecondaryItemType.PipeLen:
          tempInfo = null;

          // Hiding wire items once CircuitNumber exists matches the rule that IsInvalidSettings
          // enforces.
          if (this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TryGetSecondaryItemInfo(ElectricBoardTypeSettingSecondaryItemType.CircuitNumber, ref tempInfo) != false)
          {
            break;
          }

          GC.KeepAlive(this);
          return (true);

        default:
          if (itemType == selectedItemType)
          {
            return true;
          }

          tempInfo = null;

          // Example: with items [CircuitNumber, Volt] and a row holding Blank, Volt is hidden
          // because it exists, while kVA is offered.
          if (this.boardTypeSetting.TypeList[this.CurrentTypeIndex].TryGetSecondaryItemInfo(itemType, ref tempInfo) == false)
          {
            GC.KeepAlive(this);
            return true;
          }

          break;
      }

      return false;
    }

    /// <summary>
    /// Inserts a Blank-typed, empty-titled item after the selected row, or appends one when nothing
    /// is selected. The selection then follows the same rule as the primary add button.
    /// </summary>
    private void SecondaryItemAddButton_ButtonClick(object sender, EventArgs e)
    {
      this.secondaryDataGridView.EndEdit();

      int rowIndex = 0;
      int columnIndex = 0;

      if (this.secondaryDataGridView.SelectedCells.Count >= 1)
      {
        rowIndex = this.secondaryDataGridView.SelectedCells[0].RowIndex;
        columnIndex = this.secondaryDataGridView.SelectedCells[0].ColumnIndex;

        string name = "";

        this.boardTypeSetting.TypeList[this.CurrentTypeIndex].AddSecondaryItemInfo(rowIndex + 1 ,name ,ElectricBoardTypeSettingSecondaryItemType.Blank);
      }
      else
      {
        string name = "";

        this.boardTypeSetting.TypeList[this.CurrentTypeIndex].AddSecondaryItemInfo(name ,ElectricBoardTypeSettingSecondaryItemType.Blank);
      }

      this.UpdateSecondaryDataGridView();

      rowIndex = rowIndex + 1;

      if (this.secondaryDataGridView.Rows.Count > rowIndex)
      {
        this.secondaryDataGridView.Rows[rowIndex].Cells[columnIndex].Selected = true;
      }
      else
      {
        this.secondaryDataGridView.Rows[0].Cells[0].Selected = true;
      }   

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Removes the selected secondary item and reselects the same row index, or the last row when
    /// none follows. Example: deleting row 2 of 3 leaves 2 rows, and row 1 is selected.
    /// </summary>
    private void SecondaryItemDeleteButton_ButtonClick(object sender, EventArgs e)
    {
      this.secondaryDataGridView.EndEdit();

      if (this.secondaryDataGridView.SelectedCells.Count <= 0)
      {
        GC.KeepAlive(this);
        return;
      }

      int rowIndex = this.secondaryDataGridView.SelectedCells[0].RowIndex;
      int columnIndex = this.secondaryDataGridView.SelectedCells[0].ColumnIndex;

      this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList.RemoveAt(rowIndex);

      this.UpdateSecondaryDataGridView();

      if (this.secondaryDataGridView.Rows.Count >= 1)
      {
        if ((this.secondaryDataGridView.Rows.Count - 1) > rowIndex)
        {
          this.secondaryDataGridView.Rows[rowIndex].Cells[columnIndex].Selected = true;
        }
        else
        {
          int index = this.secondaryDataGridView.Rows.Count - 1;
          this.secondaryDataGridView.Rows[index].Cells[columnIndex].Selected = true;
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Mirrors a single-row drag move in SecondaryItemList, subtracting one from a downward target
    /// because the row is removed first. Example: from 0 to target 2 → inserted at 1.
    /// </summary>
    private void SecondaryDataGridView_RowsMoveInserted(object sender ,DataGridViewRowsMoveInsertEventArgs e)
    {
      int fromIndex = e.RowIndexes[0];

      int toIndex = e.TargetRowIndex;

      if (fromIndex == toIndex)
      {
        GC.KeepAlive(this);
        return;
      }

      if (fromIndex < toIndex)
      {
        toIndex = toIndex - 1;
      }

      ElectricBoardTypeSettingSecondaryItemInfo itemInfo = this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList[fromIndex].Clone();

      this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList.RemoveAt(fromIndex);
      this.boardTypeSetting.TypeList[this.CurrentTypeIndex].SecondaryItemList.Insert(toIndex ,itemInfo);

      GC.KeepAlive(this);
    }

    #endregion
  }
}
