/*
 * Hosts a tab strip of parts-tree roots and one MappingPartsListPanel that moves to whichever tab
 * is selected. One of SetSystemPartsTree, SetUserPartsTree, SetMakerPartsTree or
 * SetUserDesignSymbolTree picks the active tree and tree type. It then calls SetTabPages, which
 * rebuilds every tab with its icon, replaces the list panel and runs the selection handler by
 * hand. The Get, Set and IsValid members pass through to the list panel, so they yield null, false
 * or an empty collection until a tree has been set; the Set methods first switch to the tab whose
 * root holds the item.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
  public class MappingPartsPanel : UserControl
  {
    private TabControl partsTabControl;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private Container components = (Container) null;
    private Dictionary<SpotPartsTree, List<SpotPartsTree>> narrowTreeDic;
    private Dictionary<SpotPartsTree, List<SpotPartsTree>> expendTreeDic;
    private Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsShapeTypes;
    private List<string> shapeTypeFilters;
    /// <summary>
    /// The active tree chosen by the Set*Tree methods; SelectPartsTab searches it for item IDs, so
    /// it must be set before any SetPartsItem or SetPartsFolder call.
    /// </summary>
    private SpotPartsTree spotPartsTree = (SpotPartsTree) null;
    private Command command = (Command) null;
    private Database database = (Database) null;
    private LoadPartsCache partsCache = (LoadPartsCache) null;
    private MappingPartsListPanel mappingPartsListPanel = (MappingPartsListPanel) null;
    /// <summary>
    /// Set by each Set*Tree method before SetTabPages; it decides where tab icons are loaded from
    /// and is passed to the list panel in the selection handler.
    /// </summary>
    private MappingPartsListPanel.MachineTreeType machineTreeType;
    /// <summary>
    /// True while SetTabPages clears and adds tabs, so that the SelectedIndexChanged events those
    /// changes raise are ignored.
    /// </summary>
    private bool initializing = false;
    private SpotPartsTreeLanguage selectedLanguage;
    /// <summary>
    /// Set by SetNextLanguage and cleared at the end of SetTabPages; while it is true, the rebuild
    /// carries the selected command ID over to the new list panel.
    /// </summary>
    private bool isChangingLanguage = false;
    private SpotPartsTreeLanguage nextLanguage;

        /// <summary>
        /// If InitializeComponent or an assignment throws, the half-built control is disposed
        /// before the exception is rethrown.
        /// </summary>
        public MappingPartsPanel(Command command, Database database, LoadPartsCache partsCache)
    {
      try
      {
        this.InitializeComponent();
        this.command = command;
        this.database = database;
        this.partsCache = partsCache;
      }
      catch
      {
        this.Dispose(true);
        throw;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    
    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (MappingPartsPanel));
      this.partsTabControl = new TabControl();
      this.tabPage1 = new TabPage();
      this.tabPage2 = new TabPage();
      this.partsTabControl.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.partsTabControl, "partsTabControl");
      TabControl.ControlCollection controls1 = (TabControl.ControlCollection) this.partsTabControl.Controls;
      TabPage tabPage1 = this.tabPage1;
      controls1.Add((Control) tabPage1);
      TabControl.ControlCollection controls2 = (TabControl.ControlCollection) this.partsTabControl.Controls;
      TabPage tabPage2 = this.tabPage2;
      controls2.Add((Control) tabPage2);
      this.partsTabControl.Name = "partsTabControl";
      this.partsTabControl.SelectedIndex = 0;
      this.partsTabControl.SelectedIndexChanged += new System.EventHandler(this.PartsTabControl_SelectedIndexChanged);
      componentResourceManager.ApplyResources((object) this.tabPage1, "tabPage1");
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.tabPage2, "tabPage2");
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add((Control) this.partsTabControl);
      this.Name = "MappingPartsPanel";
      this.partsTabControl.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Null until SetTabPages has created a list panel.
    /// </summary>
    public MappingPartsControl PartsControl
    {
      get
      {
        MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
        if (mappingPartsListPanel != null)
          return mappingPartsListPanel.PartsControl;
        return (MappingPartsControl) null;
      }
    }

    public int PartsTabCount => this.partsTabControl.TabCount;

    public PartsItem GetPartsItem()
    {
      MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
      if (mappingPartsListPanel != null)
        return mappingPartsListPanel.GetPartsItem();
      return (PartsItem) null;
    }

    public PartsFolder GetPartsFolder()
    {
      MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
      if (mappingPartsListPanel != null)
        return mappingPartsListPanel.GetPartsFolder();
      return (PartsFolder) null;
    }

    public string GetPartsID()
    {
      MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
      if (mappingPartsListPanel != null)
        return mappingPartsListPanel.GetPartsID();
      return (string) null;
    }

        /// <summary>
        /// Returns false when no tab root contains the item, so the list panel is only asked once
        /// its tab is selected.
        /// </summary>
        public bool SetPartsItem(string partsFullID)
    {
      if (this.SelectPartsTab(partsFullID))
      {
        MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
        if (mappingPartsListPanel != null)
          return mappingPartsListPanel.SetPartsItem(partsFullID);
      }
      return false;
    }

        public bool SetPartsItem(PartsItem partsItem)
    {
      // If the tab switch or the panel is missing, it falls back to the string overload, which
      // repeats the tab lookup and returns false when that fails again.
      return this.SelectPartsTab(partsItem.FullID) && this.mappingPartsListPanel != null ? this.mappingPartsListPanel.SetPartsItem(partsItem) : this.SetPartsItem(partsItem.FullID);
    }

        public bool SetPartsFolder(PartsFolder partsFolder)
    {
      if (this.SelectPartsTab(partsFolder.FolderFullID))
      {
        MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
        if (mappingPartsListPanel != null)
          return mappingPartsListPanel.SetPartsFolder(partsFolder);
      }
      return false;
    }

    /// <summary>
    /// Returns an empty collection before any tree has been set, so callers can treat that case as
    /// having no errors.
    /// </summary>
    public StringCollection IsValid()
    {
      MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
      return mappingPartsListPanel == null ? new StringCollection() : mappingPartsListPanel.IsValid();
    }

    /// <summary>
    /// Only marks the next SetTabPages call as a language change; the flag is consumed and reset
    /// there.
    /// </summary>
    public void SetNextLanguage(SpotPartsTreeLanguage language)
    {
      this.isChangingLanguage = true;
      this.nextLanguage = language;
    }

    public void SetShapeTypeFilters(
      Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsShapeTypes,
      List<string> shapeTypeFilters)
    {
      this.partsShapeTypes = partsShapeTypes;
      this.shapeTypeFilters = shapeTypeFilters;
    }

    public void SetSystemPartsTree(
      SpotPartsTreeLanguage selectedLanguage,
      List<SpotPartsTree> rootList)
    {
      this.selectedLanguage = selectedLanguage;
      // Unlike the user and maker trees, the system tree depends on the language and its tab roots
      // are supplied by the caller.
      this.spotPartsTree = ValleLia.Application.get_SpotPartsTreeSystem(selectedLanguage);
      this.machineTreeType = MappingPartsListPanel.MachineTreeType.System;
      this.SetTabPages(rootList);
    }

    public void SetUserPartsTree(bool sharing)
    {
      if (sharing)
      {
        // When sharing is requested but shared parts are not enabled, an error is shown, the local
        // tree is used and sharing is turned off, so the local tree type is recorded below.
        if (!ValleLia.Application.SharingSettings.EnabledSharingParts)
        {
          ValleLia.Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有ユーザー部材");
          this.spotPartsTree = ValleLia.Application.SpotPartsTreeUserLocal;
          sharing = false;
        }
        else
        {
          // The shared parts are reloaded first when the settings report it is needed, so the
          // shared tree taken next is current.
          if (ValleLia.Application.SharingSettings.IsNeedReadParts())
            ValleLia.Application.ResetSpotPartsSharing();
          this.spotPartsTree = ValleLia.Application.SpotPartsTreeUserSharing;
        }
      }
      else
        this.spotPartsTree = ValleLia.Application.SpotPartsTreeUserLocal;
      List<SpotPartsTree> rootList = new List<SpotPartsTree>();
      // The tabs are the trees found under this fixed full name in the chosen tree.
      foreach (SpotPartsTree spotPartsTree in this.spotPartsTree.FindTreeByFullName("機器･器具[部材]"))
        rootList.Add(spotPartsTree);
      MappingPartsListPanel.MachineTreeType machineTreeType;
      if (!sharing)
        machineTreeType = MappingPartsListPanel.MachineTreeType.UserParts;
      else
        machineTreeType = MappingPartsListPanel.MachineTreeType.SharingUserParts;
      this.machineTreeType = machineTreeType;
      this.SetTabPages(rootList);
    }

    /// <summary>
    /// Follows the same steps as SetUserPartsTree, but with the maker trees and the maker tree
    /// types.
    /// </summary>
    public void SetMakerPartsTree(bool sharing)
    {
      if (sharing)
      {
        if (!ValleLia.Application.SharingSettings.EnabledSharingParts)
        {
          ValleLia.Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有ユーザー部材");
          this.spotPartsTree = ValleLia.Application.SpotPartsTreeMakerLocal;
          sharing = false;
        }
        else
        {
          if (ValleLia.Application.SharingSettings.IsNeedReadParts())
            ValleLia.Application.ResetSpotPartsSharing();
          this.spotPartsTree = ValleLia.Application.SpotPartsTreeMakerSharing;
        }
      }
      else
        this.spotPartsTree = ValleLia.Application.SpotPartsTreeMakerLocal;
      List<SpotPartsTree> rootList = new List<SpotPartsTree>();
      foreach (SpotPartsTree spotPartsTree in this.spotPartsTree.FindTreeByFullName("機器･器具[部材]"))
        rootList.Add(spotPartsTree);
      MappingPartsListPanel.MachineTreeType machineTreeType;
      if (!sharing)
        machineTreeType = MappingPartsListPanel.MachineTreeType.MakerParts;
      else
        machineTreeType = MappingPartsListPanel.MachineTreeType.SharingMakerParts;
      this.machineTreeType = machineTreeType;
      this.SetTabPages(rootList);
    }

    /// <summary>
    /// Follows the same steps as SetUserPartsTree, but with the design-symbol trees, a different
    /// root name and the design-symbol tree types.
    /// </summary>
    public void SetUserDesignSymbolTree(bool sharing)
    {
      if (sharing)
      {
        if (!ValleLia.Application.SharingSettings.EnabledSharingParts)
        {
          ValleLia.Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有ユーザー記号");
          this.spotPartsTree = ValleLia.Application.SpotPartsTreeUserDesignSymbolLocal;
          sharing = false;
        }
        else
        {
          if (ValleLia.Application.SharingSettings.IsNeedReadParts())
            ValleLia.Application.ResetSpotPartsSharing();
          this.spotPartsTree = ValleLia.Application.SpotPartsTreeUserDesignSymbolSharing;
        }
      }
      else
        this.spotPartsTree = ValleLia.Application.SpotPartsTreeUserDesignSymbolLocal;
      List<SpotPartsTree> rootList = new List<SpotPartsTree>();
      foreach (SpotPartsTree spotPartsTree in this.spotPartsTree.FindTreeByFullName("単線記号[部材]"))
        rootList.Add(spotPartsTree);
      MappingPartsListPanel.MachineTreeType machineTreeType;
      if (!sharing)
        machineTreeType = MappingPartsListPanel.MachineTreeType.UserDesignSymbol;
      else
        machineTreeType = MappingPartsListPanel.MachineTreeType.SharingUserDesignSymbol;
      this.machineTreeType = machineTreeType;
      this.SetTabPages(rootList);
    }

    public void UpdateParameters()
    {
      MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
      if (mappingPartsListPanel == null)
        return;
      mappingPartsListPanel.UpdateParameters();
    }

    /// <summary>
    /// Finds the first tab whose root, or a direct child of that root, has the given command ID,
    /// selects that tab and then asks the list panel to select the ID; deeper descendants are not
    /// checked.
    /// </summary>
    private void SelectListByCmdID(string cmdID)
    {
      int foundIndex = -1;
      for (int index = 0; index < this.partsTabControl.TabPages.Count; ++index)
      {
        if (this.partsTabControl.TabPages[index].Tag is SpotPartsTree tag)
        {
          if (tag.CmdID == cmdID)
          {
            foundIndex = index;
            break;
          }
          foreach (SpotPartsTree child in tag)
          {
            if (child.CmdID == cmdID)
            {
              foundIndex = index;
              break;
            }
          }
          // The break inside the foreach only leaves the child loop, so this check is what stops
          // the search over tabs.
          if (foundIndex != -1)
            break;
        }
      }
      if (foundIndex == -1)
        return;
      this.partsTabControl.SelectedIndex = foundIndex;
      this.mappingPartsListPanel.SelectListByCmdID(cmdID);
    }

        /// <summary>
        /// Finds the item anywhere in the active tree and matches the first two segments of its
        /// parent's path against each tab root's FullPath, so it assumes tab roots sit two levels
        /// deep.
        /// </summary>
        private bool SelectPartsTab(string itemID)
    {
      if (!string.IsNullOrEmpty(itemID))
      {
        SpotPartsTreeItem spotPartsTreeItem = this.spotPartsTree.FindTreeItemAll(itemID);
        if (spotPartsTreeItem != null && spotPartsTreeItem.Parent != null)
        {
          string[] strArray = spotPartsTreeItem.Parent.FullPath.Split('\\');
          if (strArray.Length >= 2)
          {
            // For example, a parent path of "A\B\C" gives "A\B", which selects the tab whose root
            // path is "A\B"; a one-segment path selects nothing.
            string str = strArray[0] + "\\" + strArray[1];
            for (int index = 0; index < this.partsTabControl.TabPages.Count; ++index)
            {
              if (this.partsTabControl.TabPages[index].Tag is SpotPartsTree tag && tag.FullPath == str)
              {
                this.partsTabControl.SelectedIndex = index;
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    private void SetTabPages(List<SpotPartsTree> rootList)
    {
      this.initializing = true;
      // Clearing the pages can change the selection, and the initializing flag set just before
      // keeps the handler from acting on it.
      this.partsTabControl.TabPages.Clear();
      if (this.spotPartsTree == null)
        return;
      string selectCmdID = "";
      // The old panel stores its parameters and, during a language change, reports its selected
      // command ID before it is cleared and replaced.
      if (this.mappingPartsListPanel != null)
      {
        this.mappingPartsListPanel.UpdateParameters();
        if (this.isChangingLanguage)
          selectCmdID = this.mappingPartsListPanel.GetSelectCmdID();
        this.mappingPartsListPanel.ClearPartsList();
      }
      MappingPartsListPanel mappingPartsListPanel = new MappingPartsListPanel(this.command, this.database, this.partsCache, this.spotPartsTree, this.selectedLanguage);
      this.mappingPartsListPanel = mappingPartsListPanel;
      mappingPartsListPanel.Name = "MappingPartsListPanel";
      this.mappingPartsListPanel.Dock = DockStyle.Fill;
      // The new panel reads the parameters that the old panel stored.
      this.mappingPartsListPanel.AcquireParameters();
      string str1 = "Cmd.Parts.SpotPartsCreate.";
      ImageList smallIconList = ValleLia.Application.Images.CreateSmallIconList(new string[0]);
      int imageIndex = 0;
      foreach (SpotPartsTree root in rootList)
      {
        Image image = (Image) null;
        // The six user, maker and design-symbol types load PNG icons from a folder; any other
        // type, such as System, uses named small icons from the application.
        if (this.machineTreeType == MappingPartsListPanel.MachineTreeType.UserParts || this.machineTreeType == MappingPartsListPanel.MachineTreeType.MakerParts || (this.machineTreeType == MappingPartsListPanel.MachineTreeType.UserDesignSymbol || this.machineTreeType == MappingPartsListPanel.MachineTreeType.SharingUserParts) || (this.machineTreeType == MappingPartsListPanel.MachineTreeType.SharingMakerParts || this.machineTreeType == MappingPartsListPanel.MachineTreeType.SharingUserDesignSymbol))
        {
          string str2 = ValleLia.Application.Directories.Parts.CommonUserPartsIcon;
          switch (this.machineTreeType)
          {
            case MappingPartsListPanel.MachineTreeType.UserParts:
              str2 = ValleLia.Application.Directories.Parts.CommonUserPartsIcon;
              break;
            case MappingPartsListPanel.MachineTreeType.MakerParts:
              str2 = ValleLia.Application.Directories.Parts.CommonMakerPartsIcon;
              break;
            case MappingPartsListPanel.MachineTreeType.UserDesignSymbol:
              str2 = ValleLia.Application.Directories.Parts.CommonUserDesignSymbolIcon;
              break;
            case MappingPartsListPanel.MachineTreeType.SharingUserParts:
              str2 = ValleLia.Application.SharingSettings.FullPathPartsIcon;
              break;
            case MappingPartsListPanel.MachineTreeType.SharingMakerParts:
              str2 = ValleLia.Application.SharingSettings.FullPathMakerPartsIcon;
              break;
            case MappingPartsListPanel.MachineTreeType.SharingUserDesignSymbol:
              str2 = ValleLia.Application.SharingSettings.FullPathDesignSymbolIcon;
              break;
          }
          string key = root.IconKey;
          try
          {
            image = Image.FromFile(str2 + key + ".png");
          }
          catch (Exception)
          {
            image = (Image) null;
          }
          // If the icon is missing or wider or taller than 16 pixels, an icon with the "_s" suffix
          // is tried; for the key "Pump" that is "Pump_s.png". If that file is missing too, the
          // first image is kept even when it is oversized.
          if (image == null || image.Size.Width > 16 || image.Size.Height > 16)
          {
            string str3 = key + "_s";
            Image image2 = (Image) null;
            try
            {
              image2 = Image.FromFile(str2 + str3 + ".png");
            }
            catch (Exception)
            {
              image2 = (Image) null;
            }
            if (image2 != null)
            {
              key = str3;
              image = image2;
            }
          }
          if (image == null)
          {
            // If no file could be loaded, a built-in user-parts icon is used and added under the
            // root's key.
            string index = "Cmd.Parts.SpotPartsCreate.UserParts";
            image = ValleLia.Application.SmallImages[index];
          }
          if (image != null)
            smallIconList.Images.Add(key, image);
        }
        else
        {
          string str2 = str1 + root.IconKey;
          image = ValleLia.Application.Images.GetSmallIcon(str2);
          if (image == null)
          {
            // Searches for the last '.' starting two characters before the end of the prefix,
            // which skips the prefix's own trailing '.'. Both the index and the Substring come
            // from str1.
            int searchStart = str1.Length - 2;
            string str3 = str1.Substring(0, str1.LastIndexOf('.', searchStart));
            // With the prefix "Cmd.Parts.SpotPartsCreate." (26 characters) the search starts at
            // index 24 and finds the dot at index 9, so the fallback name is "Cmd.Parts." followed
            // by the icon key.
            str2 = str3 + '.' + root.IconKey;
            image = ValleLia.Application.Images.GetSmallIcon(str2);
          }
          if (image != null)
            smallIconList.Images.Add(str2, image);
        }
        // The duct tab's caption comes from the "Canvas" entry of the language's
        // RectangleDuctPartsText list instead of the tree name. If either lookup returns null, no
        // page is added for this root and no tag is set for it.
        if (root.CmdID == "TabDuct")
        {
          ValueLists valueLists = ValleLia.Application.get_ValueLists(this.selectedLanguage);
          if (valueLists != null)
          {
            ValueList valueList = valueLists["RectangleDuctPartsText"];
            if (valueList != null)
            {
              string nameOfValue = valueList.get_NameOfValue("Canvas");
              this.partsTabControl.TabPages.Add(root.FullPath, nameOfValue, imageIndex);
            }
          }
        }
        else
        {
          string name = root.Name;
          // The page key is the root's FullPath, and the image index is the root's position in the
          // list.
          this.partsTabControl.TabPages.Add(root.FullPath, name, imageIndex);
        }
        // A newly added page has no Tag, so this attaches the root to the page just added; the
        // selection handler and both tab searches depend on this Tag.
        if (this.partsTabControl.TabPages.Count > 0 && this.partsTabControl.TabPages[this.partsTabControl.TabPages.Count - 1].Tag == null)
          this.partsTabControl.TabPages[this.partsTabControl.TabPages.Count - 1].Tag = (object) root;
        ++imageIndex;
      }
      this.partsTabControl.ImageList = smallIconList;
      // Makes sure the first tab is selected when the pages were rebuilt with nothing selected.
      if (this.partsTabControl.SelectedIndex == -1)
        this.partsTabControl.SelectedIndex = 0;
      this.initializing = false;
      // Events were ignored during the rebuild, so the handler is run by hand here to load the
      // selected tab into the new panel.
      this.PartsTabControl_SelectedIndexChanged((object) this, (System.EventArgs) null);
      if (!this.isChangingLanguage)
        return;
      // During a language change, the command that was selected before is selected again on the
      // rebuilt tabs.
      if (!string.IsNullOrEmpty(selectCmdID))
        this.SelectListByCmdID(selectCmdID);
      this.isChangingLanguage = false;
    }

    /// <summary>
    /// Only one list panel exists, so it is removed from every page, cleared, and then loaded with
    /// the selected tab's root and tree type before being placed on that page.
    /// </summary>
    private void PartsTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (this.initializing)
        return;
      foreach (TabPage current in this.partsTabControl.TabPages)
      {
        MappingPartsListPanel mappingPartsListPanel = this.mappingPartsListPanel;
        current.Controls.Remove((Control) mappingPartsListPanel);
      }
      this.mappingPartsListPanel.ClearPartsList();
      // This covers the case of no pages, where the index is -1; the panel then stays cleared and
      // detached.
      if (this.partsTabControl.SelectedIndex < 0 || this.partsTabControl.SelectedIndex >= this.partsTabControl.TabPages.Count)
        return;
      TabPage tabPage = this.partsTabControl.TabPages[this.partsTabControl.SelectedIndex];
      if (!(tabPage.Tag is SpotPartsTree tag))
        return;
      this.mappingPartsListPanel.SetPartsTree(tag, this.machineTreeType);
      MappingPartsListPanel mappingPartsListPanel1 = this.mappingPartsListPanel;
      tabPage.Controls.Add((Control) mappingPartsListPanel1);
    }

    /// <summary>
    /// The shape-type entries passed in through SetShapeTypeFilters, keyed by string.
    /// </summary>
    public class PartsFolderInfo
    {
      public string ShapeType;
      public bool Visible;
    }
  }
}
