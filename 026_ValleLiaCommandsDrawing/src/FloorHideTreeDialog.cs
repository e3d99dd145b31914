/*
 * Builds a modal dialog that sets, per floor, which layers each viewport shows: for the host
 * drawing's layers, for each external reference's layers, and for external reference groups as a
 * whole. The caller registers inputs with SetSettings, AddExternal and AddExternalGroup before
 * showing the dialog. OnShown then takes a Clone() of every viewport mask into working lists,
 * builds two check-box trees (one by division, one by layer group) and derives each node's check
 * state from those masks. Edits flow back into the working masks when the view is switched, when a
 * copy command runs and when the form closes; afterwards the caller reads them through
 * GetFloorMask, GetExternalFloorMask and GetExternalGroupFloorMask. A context menu copies the
 * selected node's visibility from its floor to all other floors or to floors picked in a
 * FloorSpecifiedDialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using ToolStripMenuItem = ValleLia.Forms.Controls.ToolStripMenuItem;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
namespace ValleLia.Commands.Drawing
{
  public class FloorHideTreeDialog : Form
  {
    /// <summary>
    /// Supplies the per-tree expanded-node flags and is handed on to FloorSpecifiedDialog.
    /// </summary>
    private SettingsProvider settings;
    /// <summary>
    /// Source of the floor list; floor names are both the top-level node names and the floor keys
    /// passed to FloorMask.
    /// </summary>
    private ValleLia.Tools.FloorHeightSetting floorHeightSetting;
    /// <summary>
    /// Host drawing's layers; everything that targets the host uses external ID 0, and these fields
    /// come only from SetSettings.
    /// </summary>
    private Layers layers;
    private LayerGroups layerGroups;
    private Databases.DbEntities purposes;
    /// <summary>
    /// Must be set through SetSettings before the form is shown, because OnShown enumerates it to
    /// create the working masks.
    /// </summary>
    private Viewports viewports;
    /// <summary>
    /// One entry per AddExternal call, kept in call order; the same order drives tree building and
    /// every per-external loop.
    /// </summary>
    private List<FloorHideTreeDialog.ExternalItem> externalItems;
    private List<FloorHideTreeDialog.ExternalGroupItem> externalGroupItems;
    /// <summary>
    /// One entry per viewport, holding the working host mask that the dialog edits and GetFloorMask
    /// returns.
    /// </summary>
    private List<FloorHideTreeDialog.FloorMaskItem> floorMaskItems;
    /// <summary>
    /// One entry per viewport and external pair, so 2 viewports and 3 externals give 6 entries.
    /// </summary>
    private List<FloorHideTreeDialog.ExternalFloorMaskItem> externalFloorMaskItems;
    /// <summary>
    /// One entry per viewport; the mask inside is addressed by external group ID instead of layer
    /// ID.
    /// </summary>
    private List<FloorHideTreeDialog.ExternalGroupFloorMaskItem> externalGroupFloorMaskItems;
    /// <summary>
    /// Set to true only by the layer button, which also closes the dialog with OK, so the caller
    /// can tell that close apart from a plain OK.
    /// </summary>
    public bool ExecLayerSetting;
    private Button okButton;
    private Button cancelButton;
    private Button buttonLayer;
    private FlatButton checkallButton;
    private FlatButton uncheckallButton;
    private FlatButton minusButton;
    private FlatButton plusButton;
    private HelpIcon helpIcon;
    /// <summary>
    /// Division tree; it shares the check-all, uncheck-all, expand and collapse buttons and the
    /// context menu with treeViewGroup, and only one of the two is visible at a time.
    /// </summary>
    private ThreeStateCheckTreeView treeViewDivision;
    private ContextMenuStrip maskContextMenuStrip;
    private ToolStripMenuItem copyStateAllFloorToolStripMenuItem;
    private ToolStripMenuItem copyStateSpecifiedFloorToolStripMenuItem;
    private ComboBoxWithHeadline comboBoxDivision;
    /// <summary>
    /// Group tree, with floors at level 0, host layer groups or the external node at level 1,
    /// external groups at 2, externals at 3 and an external's layer groups at 4.
    /// </summary>
    private ThreeStateCheckTreeView treeViewGroup;
    private IContainer components;
    /// <summary>
    /// Items are added in a fixed order because IsDivision treats index 0 as the division view and
    /// any other index as the group view.
    /// </summary>
    public FloorHideTreeDialog(SettingsProvider settingsProvider)
    {
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont((ContainerControl) this);
      this.settings = settingsProvider;
      this.comboBoxDivision.Items.Add("区分");
      this.comboBoxDivision.Items.Add("グループ");
      this.externalItems = new List<FloorHideTreeDialog.ExternalItem>();
      this.externalGroupItems = new List<FloorHideTreeDialog.ExternalGroupItem>();
      this.floorMaskItems = new List<FloorHideTreeDialog.FloorMaskItem>();
      this.externalFloorMaskItems = new List<FloorHideTreeDialog.ExternalFloorMaskItem>();
      this.externalGroupFloorMaskItems = new List<FloorHideTreeDialog.ExternalGroupFloorMaskItem>();
    }

    /// <summary>
    /// Designer layout code; both trees bind to the same four buttons and the same context menu,
    /// and only the division tree has a CheckBoxClick handler.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (IContainer) new System.ComponentModel.Container();
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (FloorHideTreeDialog));
      this.okButton = new Button();
      this.cancelButton = new Button();
      this.buttonLayer = new Button();
      this.helpIcon = new HelpIcon();
      this.treeViewDivision = new ThreeStateCheckTreeView();
      this.checkallButton = new FlatButton();
      this.minusButton = new FlatButton();
      this.maskContextMenuStrip = new ContextMenuStrip(this.components);
      this.copyStateAllFloorToolStripMenuItem = new ToolStripMenuItem();
      this.copyStateSpecifiedFloorToolStripMenuItem = new ToolStripMenuItem();
      this.plusButton = new FlatButton();
      this.uncheckallButton = new FlatButton();
      this.comboBoxDivision = new ComboBoxWithHeadline();
      this.treeViewGroup = new ThreeStateCheckTreeView();
      this.maskContextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.okButton, "okButton");
      this.okButton.DialogResult = DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.buttonLayer, "buttonLayer");
      this.buttonLayer.Name = "buttonLayer";
      this.buttonLayer.UseVisualStyleBackColor = true;
      this.buttonLayer.Click += new EventHandler(this.ButtonLayer_Click);
      componentResourceManager.ApplyResources((object) this.helpIcon, "helpIcon");
      this.helpIcon.Name = "helpIcon";
      this.helpIcon.PageName = "FloorHideDialog";
      componentResourceManager.ApplyResources((object) this.treeViewDivision, "treeViewDivision");
      this.treeViewDivision.CheckAllButton = this.checkallButton;
      this.treeViewDivision.CollapseAllButton = this.minusButton;
      this.treeViewDivision.ContextMenuStrip = this.maskContextMenuStrip;
      this.treeViewDivision.ExpandAllButton = this.plusButton;
      this.treeViewDivision.Name = "treeViewDivision";
      this.treeViewDivision.UncheckAllButton = this.uncheckallButton;
      this.treeViewDivision.CheckBoxClick += new TreeNodeMouseClickEventHandler(this.TreeViewDivision_CheckBoxClick);
      componentResourceManager.ApplyResources((object) this.checkallButton, "checkallButton");
      this.checkallButton.FlatStyle = false;
      this.checkallButton.Name = "checkallButton";
      this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
      this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
      componentResourceManager.ApplyResources((object) this.minusButton, "minusButton");
      this.minusButton.ButtonImageKey = "FolderMinus";
      this.minusButton.FlatStyle = false;
      this.minusButton.Name = "minusButton";
      this.minusButton.ShowImage = true;
      this.minusButton.ShowText = false;
      this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
      this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
      this.maskContextMenuStrip.Items.AddRange(new ToolStripItem[2]
      {
        (ToolStripItem) this.copyStateAllFloorToolStripMenuItem,
        (ToolStripItem) this.copyStateSpecifiedFloorToolStripMenuItem
      });
      this.maskContextMenuStrip.Name = "maskContextMenuStrip";
      this.maskContextMenuStrip.ShowImageMargin = false;
      componentResourceManager.ApplyResources((object) this.maskContextMenuStrip, "maskContextMenuStrip");
      this.maskContextMenuStrip.Opening += new CancelEventHandler(this.MaskContextMenuStrip_Opening);
      this.copyStateAllFloorToolStripMenuItem.Name = "copyStateAllFloorToolStripMenuItem";
      componentResourceManager.ApplyResources((object) this.copyStateAllFloorToolStripMenuItem, "copyStateAllFloorToolStripMenuItem");
      this.copyStateAllFloorToolStripMenuItem.Click += new EventHandler(this.CopyStateAllFloorToolStripMenuItem_Click);
      this.copyStateSpecifiedFloorToolStripMenuItem.Name = "copyStateSpecifiedFloorToolStripMenuItem";
      componentResourceManager.ApplyResources((object) this.copyStateSpecifiedFloorToolStripMenuItem, "copyStateSpecifiedFloorToolStripMenuItem");
      this.copyStateSpecifiedFloorToolStripMenuItem.Click += new EventHandler(this.CopyStateSpecifiedFloorToolStripMenuItem_Click);
      componentResourceManager.ApplyResources((object) this.plusButton, "plusButton");
      this.plusButton.ButtonImageKey = "FolderPlus";
      this.plusButton.FlatStyle = false;
      this.plusButton.Name = "plusButton";
      this.plusButton.ShowImage = true;
      this.plusButton.ShowText = false;
      this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
      this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
      componentResourceManager.ApplyResources((object) this.uncheckallButton, "uncheckallButton");
      this.uncheckallButton.FlatStyle = false;
      this.uncheckallButton.Name = "uncheckallButton";
      this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
      this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
      componentResourceManager.ApplyResources((object) this.comboBoxDivision, "comboBoxDivision");
      this.comboBoxDivision.Name = "comboBoxDivision";
      this.comboBoxDivision.Style = ValueBoxStyle.Label;
      this.comboBoxDivision.SelectedIndexChanged += new EventHandler(this.ComboBoxDivision_SelectedIndexChanged);
      componentResourceManager.ApplyResources((object) this.treeViewGroup, "treeViewGroup");
      this.treeViewGroup.CheckAllButton = this.checkallButton;
      this.treeViewGroup.CollapseAllButton = this.minusButton;
      this.treeViewGroup.ContextMenuStrip = this.maskContextMenuStrip;
      this.treeViewGroup.ExpandAllButton = this.plusButton;
      this.treeViewGroup.Name = "treeViewGroup";
      this.treeViewGroup.UncheckAllButton = this.uncheckallButton;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = (IButtonControl) this.cancelButton;
      this.Controls.Add((System.Windows.Forms.Control) this.checkallButton);
      this.Controls.Add((System.Windows.Forms.Control) this.uncheckallButton);
      this.Controls.Add((System.Windows.Forms.Control) this.minusButton);
      this.Controls.Add((System.Windows.Forms.Control) this.plusButton);
      this.Controls.Add((System.Windows.Forms.Control) this.treeViewGroup);
      this.Controls.Add((System.Windows.Forms.Control) this.comboBoxDivision);
      this.Controls.Add((System.Windows.Forms.Control) this.treeViewDivision);
      this.Controls.Add((System.Windows.Forms.Control) this.helpIcon);
      this.Controls.Add((System.Windows.Forms.Control) this.buttonLayer);
      this.Controls.Add((System.Windows.Forms.Control) this.cancelButton);
      this.Controls.Add((System.Windows.Forms.Control) this.okButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FloorHideTreeDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.maskContextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Only index 0 counts as the division view; any other index, including -1 when nothing is
    /// selected, counts as the group view.
    /// </summary>
    public bool IsDivision => this.comboBoxDivision.SelectedIndex == 0;

    /// <summary>
    /// The order matters: masks must exist before any tree state is derived, and trees must be
    /// built before expanded flags are applied and states are filled in.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      this.InitializeFloorMaskItems();
      // When this assignment raises SelectedIndexChanged, the handler sets which tree is visible;
      // both trees are still empty then, so its sync steps only recompute the external group
      // masks.
      this.comboBoxDivision.SelectedIndex = Parameters.GetInt32("Cmd.Drawing.FloorHideTreeDialog.SelectedIndex", 0);
      this.SetTreeViewDivision();
      this.SetTreeViewGroup();
      this.LoadExpandedData(this.treeViewDivision);
      this.LoadExpandedData(this.treeViewGroup);
      this.UpdateTreeViewFromMasks();
    }

    /// <summary>
    /// Tree state is pushed into the working masks on every close, Cancel included, so the masks
    /// always match what was on screen; the caller decides from DialogResult whether to use them.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      this.UpdateMasksFromTreeView();
      // The view choice and the expanded flags are persisted only when the dialog closes with OK,
      // which also covers the layer button.
      if (this.DialogResult != DialogResult.OK)
        return;
      Parameters.set_Int32("Cmd.Drawing.FloorHideTreeDialog.SelectedIndex", this.comboBoxDivision.SelectedIndex);
      this.SaveExpandedData(this.treeViewDivision);
      this.SaveExpandedData(this.treeViewGroup);
    }

    /// <summary>
    /// Must run before the form is shown, because OnShown dereferences viewports and
    /// floorHeightSetting; the objects are stored as given.
    /// </summary>
    public void SetSettings(
      ValleLia.Tools.FloorHeightSetting floorHeightSetting,
      Layers layers,
      LayerGroups layerGroups,
      Databases.DbEntities purposes,
      Viewports viewports)
    {
      this.floorHeightSetting = floorHeightSetting;
      this.layers = layers;
      this.layerGroups = layerGroups;
      this.purposes = purposes;
      this.viewports = viewports;
    }

    /// <summary>
    /// Must be called before the form is shown, because InitializeFloorMaskItems and the tree
    /// builders read externalItems only once, in OnShown. The ID must be non-zero, since ID 0 is
    /// how the rest of the class refers to the host.
    /// </summary>
    public void AddExternal(
      uint externalID,
      uint externalGroupID,
      string name,
      Layers layers,
      LayerGroups layerGroups,
      Databases.DbEntities purposes)
    {
      this.externalItems.Add(new FloorHideTreeDialog.ExternalItem()
      {
        ID = externalID,
        GroupID = externalGroupID,
        Name = name,
        Layers = layers,
        LayerGroups = layerGroups,
        Purposes = purposes
      });
    }

    /// <summary>
    /// The ID becomes a node Name in the group tree and a key in the external group masks;
    /// externals refer to it through their GroupID.
    /// </summary>
    public void AddExternalGroup(uint externalGroupID, string name)
    {
      this.externalGroupItems.Add(new FloorHideTreeDialog.ExternalGroupItem()
      {
        ID = externalGroupID,
        Name = name
      });
    }

    /// <summary>
    /// Returns the working mask for the viewport, or null when no entry matches, which is always
    /// the case before OnShown has run.
    /// </summary>
    public FloorMask GetFloorMask(uint viewportID)
    {
      foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
      {
        if ((int) floorMaskItem.ViewportID == (int) viewportID)
          return floorMaskItem.Mask;
      }
      return (FloorMask) null;
    }

    /// <summary>
    /// Matches on both the external ID and the viewport ID; returns null when the pair was never
    /// created.
    /// </summary>
    public FloorMask GetExternalFloorMask(uint externalID, uint viewportID)
    {
      foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
      {
        if ((int) floorMaskItem.ExternalID == (int) externalID && (int) floorMaskItem.ViewportID == (int) viewportID)
          return floorMaskItem.Mask;
      }
      return (FloorMask) null;
    }

    /// <summary>
    /// Returns the per-viewport mask keyed by external group ID, or null when the viewport is
    /// unknown.
    /// </summary>
    public FloorMask GetExternalGroupFloorMask(uint viewportID)
    {
      foreach (FloorHideTreeDialog.ExternalGroupFloorMaskItem floorMaskItem in this.externalGroupFloorMaskItems)
      {
        if ((int) floorMaskItem.ViewportID == (int) viewportID)
          return floorMaskItem.Mask;
      }
      return (FloorMask) null;
    }

    /// <summary>
    /// Fills the working lists from each viewport's Clone() results, so every later edit goes into
    /// these entries. It is called only from OnShown; calling it a second time would append another
    /// full set of entries.
    /// </summary>
    private void InitializeFloorMaskItems()
    {
      foreach (Viewport viewport in this.viewports.Values)
      {
        this.floorMaskItems.Add(new FloorHideTreeDialog.FloorMaskItem()
        {
          ViewportID = viewport.ID,
          Mask = viewport.FloorMask.Clone()
        });
        foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
        {
          FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem = new FloorHideTreeDialog.ExternalFloorMaskItem();
          floorMaskItem.ExternalID = externalItem.ID;
          floorMaskItem.ViewportID = viewport.ID;
          floorMaskItem.Mask = viewport.ExternalFloorMask.GetMask(externalItem.ID).Clone();
          this.externalFloorMaskItems.Add(floorMaskItem);
        }
        this.externalGroupFloorMaskItems.Add(new FloorHideTreeDialog.ExternalGroupFloorMaskItem()
        {
          ViewportID = viewport.ID,
          Mask = viewport.ExternalGroupFloorMask.Clone()
        });
      }
    }

    /// <summary>
    /// Top-level nodes are floors, added from the highest floor index down to 0. A division node is
    /// added only when ContainsDivision finds at least one host or external layer in that division.
    /// </summary>
    private void SetTreeViewDivision()
    {
      try
      {
        this.treeViewDivision.BeginUpdate();
        this.treeViewDivision.Nodes.Clear();
        for (int floorIndex = this.floorHeightSetting.FloorCount - 1; floorIndex >= 0; --floorIndex)
        {
          string floorName = this.floorHeightSetting.get_FloorName(floorIndex);
          // The node Name is the floor name, and later code passes it straight to FloorMask as the
          // floor key.
          TreeNode node1 = this.CreateNode(floorName);
          this.treeViewDivision.Nodes.Add(node1);
          if (this.ContainsDivision("汎用"))
            node1.Nodes.Add(this.CreateNode("汎用", "汎用"));
          if (this.ContainsDivision("建築"))
            node1.Nodes.Add(this.CreateNode("建築", "建築"));
          // The category nodes get sentinel Names so that later loops can tell them apart from
          // division leaves; a category node is attached only when it has at least one child.
          TreeNode node2 = this.CreateNode("***Facility***", "空調");
          if (this.ContainsDivision("空調－配管"))
            node2.Nodes.Add(this.CreateNode("空調－配管", "配管"));
          if (this.ContainsDivision("空調－ダクト"))
            node2.Nodes.Add(this.CreateNode("空調－ダクト", "ダクト"));
          if (node2.Nodes.Count > 0)
            node1.Nodes.Add(node2);
          TreeNode node3 = this.CreateNode("***Sanitary***", "衛生");
          if (this.ContainsDivision("衛生－給排水"))
            node3.Nodes.Add(this.CreateNode("衛生－給排水", "給排水"));
          if (this.ContainsDivision("衛生－消火"))
            node3.Nodes.Add(this.CreateNode("衛生－消火", "消火"));
          if (this.ContainsDivision("衛生－ガス"))
            node3.Nodes.Add(this.CreateNode("衛生－ガス", "ガス"));
          if (node3.Nodes.Count > 0)
            node1.Nodes.Add(node3);
          if (this.ContainsDivision("電気"))
            node1.Nodes.Add(this.CreateNode("電気", "電気"));
        }
        // Enables check boxes on every node just built; nodes added after this call would not be
        // covered.
        this.treeViewDivision.SetCheckBoxOfAll(true);
        if (this.treeViewDivision.Nodes.Count > 0)
          this.treeViewDivision.Nodes[0].EnsureVisible();
      }
      finally
      {
        // EndUpdate sits in finally so the tree repaints again even if building the nodes throws.
        this.treeViewDivision.EndUpdate();
      }
    }

    /// <summary>
    /// Builds the five-level tree described at treeViewGroup; GetSelectedLayers and both group sync
    /// methods depend on these exact levels and on the Name values.
    /// </summary>
    private void SetTreeViewGroup()
    {
      try
      {
        this.treeViewGroup.BeginUpdate();
        this.treeViewGroup.Nodes.Clear();
        for (int floorIndex = this.floorHeightSetting.FloorCount - 1; floorIndex >= 0; --floorIndex)
        {
          string floorName = this.floorHeightSetting.get_FloorName(floorIndex);
          TreeNode node1 = this.CreateNode(floorName);
          this.treeViewGroup.Nodes.Add(node1);
          // A host layer group is listed, in LayerGroups order, only when some host layer carries
          // exactly that group name.
          foreach (LayerGroup layerGroup in (List<LayerGroup>) this.layerGroups)
          {
            if (this.ContainsGroup(this.layers, layerGroup.Name))
              node1.Nodes.Add(this.CreateNode(layerGroup.Name));
          }
          // This name is also the GroupName carried by host layers that have no group, so it gets
          // a node of its own when any layer uses it.
          if (this.ContainsGroup(this.layers, "グループ未設定"))
            node1.Nodes.Add(this.CreateNode("グループ未設定"));
          // The external node is added to every floor, even when no externals are registered.
          TreeNode node2 = this.CreateNode("***External***", "[外部参照]");
          node1.Nodes.Add(node2);
          foreach (FloorHideTreeDialog.ExternalGroupItem externalGroupItem in this.externalGroupItems)
            node2.Nodes.Add(this.CreateNode(externalGroupItem.ID.ToString(), externalGroupItem.Name));
          // Catch-all node named "0" for externals whose GroupID matches no registered external
          // group; GroupID 0 itself also falls here.
          TreeNode node3 = this.CreateNode("0", "グループ未設定");
          node2.Nodes.Add(node3);
          foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
          {
            // Looks up the group node by Name among the direct children only; the first match
            // wins.
            TreeNode node4 = node2.Nodes.Find(externalItem.GroupID.ToString(), false).FirstOrDefault<TreeNode>();
            if (node4 == null)
              node4 = node3;
            // The external node's Name is its ID as text, which later code parses back with
            // uint.Parse.
            TreeNode node5 = this.CreateNode(externalItem.ID.ToString(), externalItem.Name);
            foreach (LayerGroup layerGroup in (List<LayerGroup>) externalItem.LayerGroups)
            {
              if (this.ContainsGroup(externalItem.Layers, layerGroup.Name))
                node5.Nodes.Add(this.CreateNode(layerGroup.Name));
            }
            if (this.ContainsGroup(externalItem.Layers, "グループ未設定"))
              node5.Nodes.Add(this.CreateNode("グループ未設定"));
            node4.Nodes.Add(node5);
          }
        }
        this.treeViewGroup.SetCheckBoxOfAll(true);
        if (this.treeViewGroup.Nodes.Count > 0)
          this.treeViewGroup.Nodes[0].EnsureVisible();
      }
      finally
      {
        this.treeViewGroup.EndUpdate();
      }
    }

    /// <summary>
    /// Name is the lookup key used by Find, by the mask sync methods and by FullPath-based
    /// settings; Text is what the user sees.
    /// </summary>
    private TreeNode CreateNode(string nodeName, string nodeText) => new TreeNode()
    {
      Name = nodeName,
      Text = nodeText
    };

    /// <summary>
    /// For nodes whose key and label are the same string, such as floors and layer groups.
    /// </summary>
    private TreeNode CreateNode(string nodeName) => this.CreateNode(nodeName, nodeName);

    /// <summary>
    /// Walks every working mask (one per viewport) and every layer whose division matches. It
    /// returns Checked when all of them are shown on the floor, Unchecked when all are hidden,
    /// Indeterminate at the first mismatch and None when no layer or mask matches. For example,
    /// with layers A and B in the division and two viewports, A shown everywhere but B hidden in
    /// the second viewport gives Indeterminate.
    /// </summary>
    private ThreeStateCheckTreeView.CheckBoxState GetCheckBoxStateByDivision(
      uint externalID,
      string floor,
      string division)
    {
      ThreeStateCheckTreeView.CheckBoxState expected = ThreeStateCheckTreeView.CheckBoxState.None;
      // A non-zero ID selects an external's masks and layers; zero selects the host's.
      if (externalID != 0U)
      {
        FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(externalID);
        foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
        {
          if ((int) floorMaskItem.ExternalID == (int) externalID)
          {
            // Uses the external's own layer list and purpose database, because external layer IDs
            // and purposes are separate from the host's.
            foreach (Layer layer in externalItem.Layers.LayerCollection)
            {
              if (!(this.GetDivision(layer, externalItem.Purposes) != division))
              {
                ThreeStateCheckTreeView.CheckBoxState checkBoxState = floorMaskItem.Mask.IsDisplay(layer.ID, floor) ? ThreeStateCheckTreeView.CheckBoxState.Checked : ThreeStateCheckTreeView.CheckBoxState.Unchecked;
                if (expected == ThreeStateCheckTreeView.CheckBoxState.None)
                  expected = checkBoxState;
                else if (checkBoxState != expected)
                  return ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
              }
            }
            if (expected == ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
              break;
          }
        }
      }
      else
      {
        foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
        {
          foreach (Layer layer in this.layers.LayerCollection)
          {
            if (!(this.GetDivision(layer, this.purposes) != division))
            {
              ThreeStateCheckTreeView.CheckBoxState checkBoxState = floorMaskItem.Mask.IsDisplay(layer.ID, floor) ? ThreeStateCheckTreeView.CheckBoxState.Checked : ThreeStateCheckTreeView.CheckBoxState.Unchecked;
              if (expected == ThreeStateCheckTreeView.CheckBoxState.None)
                expected = checkBoxState;
              else if (checkBoxState != expected)
                return ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
            }
          }
          if (expected == ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
            break;
        }
      }
      return expected;
    }

    /// <summary>
    /// Same scan as GetCheckBoxStateByDivision, but a layer matches when its GroupName equals the
    /// node name exactly, with no mapping through purposes.
    /// </summary>
    private ThreeStateCheckTreeView.CheckBoxState GetCheckBoxStateByGroup(
      uint externalID,
      string floor,
      string group)
    {
      ThreeStateCheckTreeView.CheckBoxState expected = ThreeStateCheckTreeView.CheckBoxState.None;
      if (externalID != 0U)
      {
        FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(externalID);
        foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
        {
          if ((int) floorMaskItem.ExternalID == (int) externalID)
          {
            foreach (Layer layer in externalItem.Layers.LayerCollection)
            {
              if (!(layer.GroupName != group))
              {
                ThreeStateCheckTreeView.CheckBoxState checkBoxState = floorMaskItem.Mask.IsDisplay(layer.ID, floor) ? ThreeStateCheckTreeView.CheckBoxState.Checked : ThreeStateCheckTreeView.CheckBoxState.Unchecked;
                if (expected == ThreeStateCheckTreeView.CheckBoxState.None)
                  expected = checkBoxState;
                else if (checkBoxState != expected)
                  return ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
              }
            }
            if (expected == ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
              break;
          }
        }
      }
      else
      {
        foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
        {
          foreach (Layer layer in this.layers.LayerCollection)
          {
            if (!(layer.GroupName != group))
            {
              ThreeStateCheckTreeView.CheckBoxState checkBoxState = floorMaskItem.Mask.IsDisplay(layer.ID, floor) ? ThreeStateCheckTreeView.CheckBoxState.Checked : ThreeStateCheckTreeView.CheckBoxState.Unchecked;
              if (expected == ThreeStateCheckTreeView.CheckBoxState.None)
                expected = checkBoxState;
              else if (checkBoxState != expected)
                return ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
            }
          }
          if (expected == ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
            break;
        }
      }
      return expected;
    }

    /// <summary>
    /// Reads the group ID directly as the mask key in each viewport's external group mask; it
    /// returns None when there are no viewports and Indeterminate when two viewports disagree.
    /// </summary>
    private ThreeStateCheckTreeView.CheckBoxState GetCheckBoxStateByExternalGroup(
      uint externalGroupID,
      string floor)
    {
      ThreeStateCheckTreeView.CheckBoxState expected = ThreeStateCheckTreeView.CheckBoxState.None;
      foreach (FloorHideTreeDialog.ExternalGroupFloorMaskItem floorMaskItem in this.externalGroupFloorMaskItems)
      {
        ThreeStateCheckTreeView.CheckBoxState checkBoxState = floorMaskItem.Mask.IsDisplay(externalGroupID, floor) ? ThreeStateCheckTreeView.CheckBoxState.Checked : ThreeStateCheckTreeView.CheckBoxState.Unchecked;
        if (expected == ThreeStateCheckTreeView.CheckBoxState.None)
          expected = checkBoxState;
        else if (checkBoxState != expected)
        {
          expected = ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
          break;
        }
      }
      return expected;
    }

    /// <summary>
    /// Only the visible tree is refreshed; the hidden one is rebuilt from the masks when the combo
    /// box switches to it.
    /// </summary>
    private void UpdateTreeViewFromMasks()
    {
      if (this.IsDivision)
        this.UpdateTreeViewDivisionFromMasks();
      else
        this.UpdateTreeViewGroupFromMasks();
    }

    /// <summary>
    /// For each division leaf, the host state is merged with every external's state. None means
    /// there are no layers there and is skipped, and the merge stops once it reaches Indeterminate.
    /// For example, host Checked, external 1 None and external 2 Unchecked give Indeterminate.
    /// Category nodes are not computed directly; their children are.
    /// </summary>
    private void UpdateTreeViewDivisionFromMasks()
    {
      foreach (TreeNode treeNode1 in this.treeViewDivision.Nodes)
      {
        foreach (TreeNode node in treeNode1.Nodes)
        {
          if (!(node.Name == "***Facility***") && !(node.Name == "***Sanitary***"))
          {
            ThreeStateCheckTreeView.CheckBoxState checkBoxStateByDivision = this.GetCheckBoxStateByDivision(0U, treeNode1.Name, node.Name);
            foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
            {
              if (checkBoxStateByDivision != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
              {
                ThreeStateCheckTreeView.CheckBoxState division = this.GetCheckBoxStateByDivision(externalItem.ID, treeNode1.Name, node.Name);
                if (division != ThreeStateCheckTreeView.CheckBoxState.None)
                {
                  if (checkBoxStateByDivision == ThreeStateCheckTreeView.CheckBoxState.None)
                    checkBoxStateByDivision = division;
                  else if (division != checkBoxStateByDivision)
                    checkBoxStateByDivision = ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
                }
              }
              else
                break;
            }
            this.treeViewDivision.SetCheckBoxState(node, checkBoxStateByDivision);
          }
          else
          {
            foreach (TreeNode node1 in node.Nodes)
            {
              ThreeStateCheckTreeView.CheckBoxState checkBoxStateByDivision = this.GetCheckBoxStateByDivision(0U, treeNode1.Name, node1.Name);
              foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
              {
                if (checkBoxStateByDivision != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
                {
                  ThreeStateCheckTreeView.CheckBoxState division = this.GetCheckBoxStateByDivision(externalItem.ID, treeNode1.Name, node1.Name);
                  if (division != ThreeStateCheckTreeView.CheckBoxState.None)
                  {
                    if (checkBoxStateByDivision == ThreeStateCheckTreeView.CheckBoxState.None)
                      checkBoxStateByDivision = division;
                    else if (division != checkBoxStateByDivision)
                      checkBoxStateByDivision = ThreeStateCheckTreeView.CheckBoxState.Indeterminate;
                  }
                }
                else
                  break;
              }
              this.treeViewDivision.SetCheckBoxState(node1, checkBoxStateByDivision);
            }
          }
        }
        // Called on each floor node only after all of its leaves are set, so the floor and
        // category states can be derived from the children.
        this.treeViewDivision.UpdateCheckBoxByChildNode(treeNode1);
      }
    }

    /// <summary>
    /// Mirrors the tree levels: host group nodes read host masks with ID 0, external layer-group
    /// nodes read the masks of the external named by their parent, and external group nodes without
    /// children read the group mask.
    /// </summary>
    private void UpdateTreeViewGroupFromMasks()
    {
      foreach (TreeNode treeNode1 in this.treeViewGroup.Nodes)
      {
        foreach (TreeNode node1 in treeNode1.Nodes)
        {
          if (node1.Name == "***External***")
          {
            foreach (TreeNode node2 in node1.Nodes)
            {
              // A group node with children means at least one external sits under it, so its state
              // comes from the externals' layers; an empty group can only be reflected through the
              // external group mask.
              if (node2.Nodes.Count >= 1)
              {
                foreach (TreeNode node3 in node2.Nodes)
                {
                  foreach (TreeNode node4 in node3.Nodes)
                    this.treeViewGroup.SetCheckBoxState(node4, this.GetCheckBoxStateByGroup(uint.Parse(node3.Name), treeNode1.Name, node4.Name));
                }
              }
              else
                this.treeViewGroup.SetCheckBoxState(node2, this.GetCheckBoxStateByExternalGroup(uint.Parse(node2.Name), treeNode1.Name));
            }
          }
          else
            this.treeViewGroup.SetCheckBoxState(node1, this.GetCheckBoxStateByGroup(0U, treeNode1.Name, node1.Name));
        }
        this.treeViewGroup.UpdateCheckBoxByChildNode(treeNode1);
      }
    }

    /// <summary>
    /// Pushes state from whichever tree is visible; the hidden tree may be stale and is
    /// deliberately not read here.
    /// </summary>
    private void UpdateMasksFromTreeView()
    {
      if (this.IsDivision)
        this.UpdateMasksFromTreeViewDivision();
      else
        this.UpdateMasksFromTreeViewGroup();
    }

    /// <summary>
    /// Indeterminate nodes are skipped, so mixed per-layer states in the masks survive untouched. A
    /// Checked or Unchecked node sets every layer of that division on that floor to the same value,
    /// in all viewports, for the host and for each external. For example, an Unchecked division
    /// leaf on one floor hides every layer of that division on that floor everywhere.
    /// </summary>
    private void UpdateMasksFromTreeViewDivision()
    {
      foreach (TreeNode treeNode1 in this.treeViewDivision.Nodes)
      {
        foreach (TreeNode node in treeNode1.Nodes)
        {
          if (!(node.Name == "***Facility***") && !(node.Name == "***Sanitary***"))
          {
            ThreeStateCheckTreeView.CheckBoxState checkBoxState = this.treeViewGroup.GetCheckBoxState(node);
            if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
            {
              int hostChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
              this.UpdateMasksByDivision(0U, treeNode1.Name, node.Name, hostChecked != 0);
              foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
              {
                int externalChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
                uint id = externalItem.ID;
                this.UpdateMasksByDivision(id, treeNode1.Name, node.Name, externalChecked != 0);
              }
            }
          }
          else
          {
            foreach (TreeNode node1 in node.Nodes)
            {
              ThreeStateCheckTreeView.CheckBoxState checkBoxState = this.treeViewGroup.GetCheckBoxState(node1);
              if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
              {
                int hostChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
                this.UpdateMasksByDivision(0U, treeNode1.Name, node1.Name, hostChecked != 0);
                foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
                {
                  int externalChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
                  uint id = externalItem.ID;
                  this.UpdateMasksByDivision(id, treeNode1.Name, node1.Name, externalChecked != 0);
                }
              }
            }
          }
        }
      }
      // Afterwards, group visibility is recomputed from the external layer masks just written.
      this.UpdateExternalGroupMasks();
    }

    /// <summary>
    /// Walks the same levels that UpdateTreeViewGroupFromMasks reads; Indeterminate nodes are
    /// skipped so mixed states are kept.
    /// </summary>
    private void UpdateMasksFromTreeViewGroup()
    {
      foreach (TreeNode treeNode1 in this.treeViewGroup.Nodes)
      {
        foreach (TreeNode node1 in treeNode1.Nodes)
        {
          if (node1.Name == "***External***")
          {
            foreach (TreeNode node2 in node1.Nodes)
            {
              if (node2.Nodes.Count >= 1)
              {
                foreach (TreeNode node3 in node2.Nodes)
                {
                  foreach (TreeNode node4 in node3.Nodes)
                  {
                    ThreeStateCheckTreeView.CheckBoxState checkBoxState = this.treeViewGroup.GetCheckBoxState(node4);
                    if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
                    {
                      int isChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
                      this.UpdateMasksByGroup(uint.Parse(node3.Name), treeNode1.Name, node4.Name, isChecked != 0);
                    }
                  }
                }
              }
              else
              {
                ThreeStateCheckTreeView.CheckBoxState checkBoxState = this.treeViewGroup.GetCheckBoxState(node2);
                if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
                {
                  int isChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
                  // Only external groups with no externals under them get their mask set directly
                  // from the node.
                  this.UpdateMasksByExternalGroup(uint.Parse(node2.Name), treeNode1.Name, isChecked != 0);
                }
              }
            }
          }
          else
          {
            ThreeStateCheckTreeView.CheckBoxState checkBoxState = this.treeViewGroup.GetCheckBoxState(node1);
            if (checkBoxState != ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
            {
              int isChecked = checkBoxState == ThreeStateCheckTreeView.CheckBoxState.Checked ? 1 : 0;
              this.UpdateMasksByGroup(0U, treeNode1.Name, node1.Name, isChecked != 0);
            }
          }
        }
      }
      // The recompute overwrites only groups that have at least one external, so the direct
      // settings made for empty group nodes above are kept.
      this.UpdateExternalGroupMasks();
    }

    /// <summary>
    /// Writes the same value for every layer in the division on one floor, across every viewport's
    /// mask of the chosen target; zero again means the host.
    /// </summary>
    private void UpdateMasksByDivision(uint externalID, string floor, string division, bool state)
    {
      if (externalID != 0U)
      {
        FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(externalID);
        foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
        {
          if ((int) floorMaskItem.ExternalID == (int) externalID)
          {
            foreach (Layer layer in externalItem.Layers.LayerCollection)
            {
              if (!(this.GetDivision(layer, externalItem.Purposes) != division))
                floorMaskItem.Mask.SetDisplay(layer.ID, floor, state);
            }
          }
        }
      }
      else
      {
        foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
        {
          foreach (Layer layer in this.layers.LayerCollection)
          {
            if (!(this.GetDivision(layer, this.purposes) != division))
              floorMaskItem.Mask.SetDisplay(layer.ID, floor, state);
          }
        }
      }
    }

    /// <summary>
    /// Same as UpdateMasksByDivision but selects layers by exact GroupName.
    /// </summary>
    private void UpdateMasksByGroup(uint externalID, string floor, string group, bool state)
    {
      if (externalID != 0U)
      {
        FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(externalID);
        foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
        {
          if ((int) floorMaskItem.ExternalID == (int) externalID)
          {
            foreach (Layer layer in externalItem.Layers.LayerCollection)
            {
              if (!(layer.GroupName != group))
                floorMaskItem.Mask.SetDisplay(layer.ID, floor, state);
            }
          }
        }
      }
      else
      {
        foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
        {
          foreach (Layer layer in this.layers.LayerCollection)
          {
            if (!(layer.GroupName != group))
              floorMaskItem.Mask.SetDisplay(layer.ID, floor, state);
          }
        }
      }
    }

    /// <summary>
    /// Sets the group's visibility on the floor in every viewport's external group mask.
    /// </summary>
    private void UpdateMasksByExternalGroup(uint externalGroupID, string floor, bool state)
    {
      foreach (FloorHideTreeDialog.ExternalGroupFloorMaskItem floorMaskItem in this.externalGroupFloorMaskItems)
        floorMaskItem.Mask.SetDisplay(externalGroupID, floor, state);
    }

    /// <summary>
    /// A group counts as shown on a floor when any layer of any external in that group is shown
    /// there in this viewport. For example, if group 5 holds externals 1 and 2, with all of
    /// external 1 hidden and one layer of external 2 shown, group 5 is set to shown.
    /// </summary>
    private void UpdateExternalGroupMasks(uint viewportID, string floor)
    {
      Dictionary<uint, bool> dictionary = new Dictionary<uint, bool>();
      foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
      {
        if ((int) floorMaskItem.ViewportID == (int) viewportID)
        {
          FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(floorMaskItem.ExternalID);
          bool isShown;
          // Once a group is true it stays true, and later externals of the same group are not
          // scanned; a group that is false is re-scanned for each further external.
          if (!dictionary.TryGetValue(externalItem.GroupID, out isShown) || !isShown)
          {
            dictionary[externalItem.GroupID] = false;
            foreach (Layer layer in externalItem.Layers.LayerCollection)
            {
              if (floorMaskItem.Mask.IsDisplay(layer.ID, floor))
              {
                dictionary[externalItem.GroupID] = true;
                break;
              }
            }
          }
        }
      }
      // Only groups collected in the dictionary are written, and only into this viewport's group
      // mask; groups with no externals keep their current value.
      foreach (FloorHideTreeDialog.ExternalGroupFloorMaskItem floorMaskItem in this.externalGroupFloorMaskItems)
      {
        if ((int) floorMaskItem.ViewportID == (int) viewportID)
        {
          foreach (KeyValuePair<uint, bool> keyValuePair in dictionary)
            floorMaskItem.Mask.SetDisplay(keyValuePair.Key, floor, keyValuePair.Value);
        }
      }
    }

    /// <summary>
    /// Repeats the per-floor recompute for every floor in the floor settings.
    /// </summary>
    private void UpdateExternalGroupMasks(uint viewportID)
    {
      foreach (ValleLia.Tools.FloorHeightSetting.FloorData floor in this.floorHeightSetting)
        this.UpdateExternalGroupMasks(viewportID, floor.Name);
    }

    /// <summary>
    /// Covers every viewport, so the cost grows with viewports times floors times externals times
    /// layers.
    /// </summary>
    private void UpdateExternalGroupMasks()
    {
      foreach (Viewport viewport in this.viewports.Values)
        this.UpdateExternalGroupMasks(viewport.ID);
    }

    /// <summary>
    /// True as soon as any layer maps to the division through GetDivision; decides whether a
    /// division node is created.
    /// </summary>
    private bool ContainsDivision(Layers layers, Databases.DbEntities purposes, string division)
    {
      foreach (Layer layer in layers.LayerCollection)
      {
        if (this.GetDivision(layer, purposes) == division)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Checks the host first, then each external with its own purpose database.
    /// </summary>
    private bool ContainsDivision(string division)
    {
      if (this.ContainsDivision(this.layers, this.purposes, division))
        return true;
      foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
      {
        if (this.ContainsDivision(externalItem.Layers, externalItem.Purposes, division))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Exact, case-sensitive string comparison against the layer's GroupName.
    /// </summary>
    private bool ContainsGroup(Layers layers, string group)
    {
      foreach (Layer layer in layers.LayerCollection)
      {
        if (layer.GroupName == group)
          return true;
      }
      return false;
    }

    private bool ContainsGroup(string group)
    {
      if (this.ContainsGroup(this.layers, group))
        return true;
      foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
      {
        if (this.ContainsGroup(externalItem.Layers, group))
          return true;
      }
      return false;
    }

    /// <summary>
    /// A PurposeID of 0 means no purpose. Otherwise the purpose's category is looked up in the
    /// application-wide PurposeList, and its GroupName becomes the division. When that lookup
    /// fails, the layer category decides between the two fallback divisions; for example, PurposeID
    /// 0 with category 建築 gives "建築". The returned strings must match the division node Names in
    /// SetTreeViewDivision, or those layers never appear in the tree.
    /// </summary>
    private string GetDivision(Layer layer, Databases.DbEntities purposes)
    {
      uint purposeId = layer.PurposeID;
      if ((int) purposeId != 0 && purposes[purposeId] is Purpose purpose)
      {
        PurposeCategory purposeList = ValleLia.Application.PurposeList[purpose.Category];
        if (purposeList != null)
          return purposeList.GroupName;
      }
      return layer.Category == Layer.LayerCategory.建築 ? "建築" : "汎用";
    }

    /// <summary>
    /// Linear search returning the first external with that ID, or null when none matches.
    /// </summary>
    private FloorHideTreeDialog.ExternalItem GetExternalItem(uint externalID)
    {
      foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
      {
        if ((int) externalItem.ID == (int) externalID)
          return externalItem;
      }
      return (FloorHideTreeDialog.ExternalItem) null;
    }

    private FloorHideTreeDialog.ExternalGroupItem GetExternalGroupItem(uint externalGroupID)
    {
      foreach (FloorHideTreeDialog.ExternalGroupItem externalGroupItem in this.externalGroupItems)
      {
        if ((int) externalGroupItem.ID == (int) externalGroupID)
          return externalGroupItem;
      }
      return (FloorHideTreeDialog.ExternalGroupItem) null;
    }

    /// <summary>
    /// The floor is the Name of the top node returned for the selection in the visible tree; null
    /// when nothing is selected.
    /// </summary>
    private string GetSelectedFloor()
    {
      ThreeStateCheckTreeView threeStateCheckTreeView = this.IsDivision ? this.treeViewDivision : this.treeViewGroup;
      TreeNode selectedNode1 = threeStateCheckTreeView.SelectedNode;
      if (selectedNode1 == null)
        return (string) null;
      TreeNode topNode = threeStateCheckTreeView.GetTopNode(selectedNode1);
      return topNode == null ? (string) null : topNode.Name;
    }

    /// <summary>
    /// Maps an owner ID (0 for the host, otherwise the external ID) to the layer IDs the selected
    /// node covers. In the division view, level 0 takes all layers, a category node takes all of
    /// its child divisions, and a division node takes that division alone. In the group view,
    /// levels 0 to 4 narrow the set step by step; for example, the external node at level 1 gives
    /// every external's layers and no host layers.
    /// </summary>
    private UInt32CollectionDictionary GetSelectedLayers()
    {
      UInt32CollectionDictionary selectedLayers = new UInt32CollectionDictionary();
      // An empty result makes both copy commands return without changes unless external groups are
      // selected.
      TreeNode selectedNode1 = (this.IsDivision ? this.treeViewDivision : this.treeViewGroup).SelectedNode;
      if (selectedNode1 == null)
        return selectedLayers;
      if (this.IsDivision)
      {
        if (selectedNode1.Level == 0)
        {
          selectedLayers.Add(0U, this.layers.GetLayerIDs());
          foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
            selectedLayers.Add(externalItem.ID, externalItem.Layers.GetLayerIDs());
        }
        else if (selectedNode1.Level == 1 || selectedNode1.Level == 2)
        {
          HashSet<string> divisions = new HashSet<string>();
          if (selectedNode1.Level == 1)
          {
            if (!(selectedNode1.Name == "***Facility***") && !(selectedNode1.Name == "***Sanitary***"))
            {
              divisions.Add(selectedNode1.Name);
            }
            else
            {
              foreach (TreeNode node in selectedNode1.Nodes)
                divisions.Add(node.Name);
            }
          }
          else if (selectedNode1.Level == 2)
            divisions.Add(selectedNode1.Name);
          foreach (Layer layer in this.layers.LayerCollection)
          {
            string division = this.GetDivision(layer, this.purposes);
            if (divisions.Contains(division))
              selectedLayers.Add(0U, layer.ID);
          }
          foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
          {
            foreach (Layer layer in externalItem.Layers.LayerCollection)
            {
              string division = this.GetDivision(layer, externalItem.Purposes);
              if (divisions.Contains(division))
                selectedLayers.Add(externalItem.ID, layer.ID);
            }
          }
        }
      }
      else if (selectedNode1.Level == 0)
      {
        selectedLayers.Add(0U, this.layers.GetLayerIDs());
        foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
          selectedLayers.Add(externalItem.ID, externalItem.Layers.GetLayerIDs());
      }
      else if (selectedNode1.Level == 1)
      {
        if (!(selectedNode1.Name == "***External***"))
        {
          string name = selectedNode1.Name;
          foreach (Layer layer in this.layers.LayerCollection)
          {
            if (layer.GroupName == name)
              selectedLayers.Add(0U, layer.ID);
          }
        }
        else
        {
          foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
            selectedLayers.Add(externalItem.ID, externalItem.Layers.GetLayerIDs());
        }
      }
      else if (selectedNode1.Level == 2)
      {
        // At level 2 the Name is an external group ID, so each external whose GroupID equals it is
        // included.
        uint groupID = uint.Parse(selectedNode1.Name);
        foreach (FloorHideTreeDialog.ExternalItem externalItem in this.externalItems)
        {
          if ((int) externalItem.GroupID == (int) groupID)
            selectedLayers.Add(externalItem.ID, externalItem.Layers.GetLayerIDs());
        }
      }
      else if (selectedNode1.Level == 3)
      {
        FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(uint.Parse(selectedNode1.Name));
        selectedLayers.Add(externalItem.ID, externalItem.Layers.GetLayerIDs());
      }
      else if (selectedNode1.Level == 4)
      {
        // At level 4 the parent node is the external, so its Name gives the ID and the selected
        // node's Name is the layer group.
        FloorHideTreeDialog.ExternalItem externalItem = this.GetExternalItem(uint.Parse(selectedNode1.Parent.Name));
        string name = selectedNode1.Name;
        foreach (Layer layer in externalItem.Layers.LayerCollection)
        {
          if (layer.GroupName == name)
            selectedLayers.Add(externalItem.ID, layer.ID);
        }
      }
      return selectedLayers;
    }

    /// <summary>
    /// Only the group view selects external groups: a floor or the external node gives every
    /// registered group, a group node gives its own ID, and any other selection gives none.
    /// </summary>
    private UInt32Collection GetSelectedExternalGroups()
    {
      UInt32Collection selectedExternalGroups = new UInt32Collection();
      TreeNode selectedNode1 = (this.IsDivision ? this.treeViewDivision : this.treeViewGroup).SelectedNode;
      if (selectedNode1 == null)
        return selectedExternalGroups;
      if (!this.IsDivision && selectedNode1.Level == 0)
      {
        foreach (FloorHideTreeDialog.ExternalGroupItem externalGroupItem in this.externalGroupItems)
          selectedExternalGroups.Add(externalGroupItem.ID);
      }
      else if (!this.IsDivision && selectedNode1.Level == 1)
      {
        if (selectedNode1.Name == "***External***")
        {
          foreach (FloorHideTreeDialog.ExternalGroupItem externalGroupItem in this.externalGroupItems)
            selectedExternalGroups.Add(externalGroupItem.ID);
        }
      }
      else if (!this.IsDivision && selectedNode1.Level == 2)
        selectedExternalGroups.Add(uint.Parse(selectedNode1.Name));
      return selectedExternalGroups;
    }

    /// <summary>
    /// The key joins the tree name with TreeNode.FullPath, which is built from the nodes' Text
    /// labels, so renaming a floor or an external changes the key and drops its saved flag.
    /// </summary>
    private void SaveExpandedData(ThreeStateCheckTreeView treeView)
    {
      foreach (TreeNode allNode in treeView.GetAllNodes(treeView.Nodes))
        this.settings.set_Boolean("Cmd.Drawing.FloorHideTreeDialog.IsExpanded." + treeView.Name + allNode.FullPath.ToString(), allNode.IsExpanded);
    }

    /// <summary>
    /// Nodes default to collapsed; this must run after the tree is built, because it only visits
    /// existing nodes.
    /// </summary>
    private void LoadExpandedData(ThreeStateCheckTreeView treeView)
    {
      foreach (TreeNode allNode in treeView.GetAllNodes(treeView.Nodes))
      {
        if (this.settings.GetBoolean("Cmd.Drawing.FloorHideTreeDialog.IsExpanded." + treeView.Name + allNode.FullPath.ToString(), false))
          allNode.Expand();
      }
    }

    /// <summary>
    /// The tree being hidden is read into the masks first, and the tree being shown is then filled
    /// from them, so edits carry across views. When IsDivision has just become true, the hidden
    /// tree is the group tree.
    /// </summary>
    private void ComboBoxDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.IsDivision)
      {
        this.UpdateMasksFromTreeViewGroup();
        this.UpdateTreeViewDivisionFromMasks();
      }
      else
      {
        this.UpdateMasksFromTreeViewDivision();
        this.UpdateTreeViewGroupFromMasks();
      }
      this.treeViewDivision.Visible = this.IsDivision;
      int showGroup = !this.IsDivision ? 1 : 0;
      this.treeViewGroup.Visible = showGroup != 0;
    }

    /// <summary>
    /// Only writes the clicked node's label to the debug output; it does not change any mask.
    /// </summary>
    private void TreeViewDivision_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e) => System.Diagnostics.Debug.WriteLine(e.Node.Text);

    /// <summary>
    /// Setting DialogResult closes the modal form; OnFormClosing then syncs the masks and saves the
    /// settings as for OK.
    /// </summary>
    private void ButtonLayer_Click(object sender, EventArgs e)
    {
      this.ExecLayerSetting = true;
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Right-clicking selects the node under the cursor, so the menu commands act on it; the menu
    /// is cancelled when the cursor is not over a node.
    /// </summary>
    private void MaskContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      ThreeStateCheckTreeView threeStateCheckTreeView = this.IsDivision ? this.treeViewDivision : this.treeViewGroup;
      Point client = threeStateCheckTreeView.PointToClient(Cursor.Position);
      TreeNode nodeAt = threeStateCheckTreeView.GetNodeAt(client);
      if (nodeAt == null)
        e.Cancel = true;
      else
        threeStateCheckTreeView.SelectedNode = nodeAt;
    }

    /// <summary>
    /// Tree state is flushed into the masks first so the copy starts from what is on screen. Then,
    /// for every floor except the source, each selected layer's visibility on the source floor is
    /// copied in every viewport's mask, and the same is done for the selected external groups.
    /// Finally, group masks are recomputed and the visible tree is refreshed.
    /// </summary>
    private void CopyStateAllFloorToolStripMenuItem_Click(object sender, EventArgs e)
    {
      UInt32Collection selectedLayer1 = (UInt32Collection) null;
      this.UpdateMasksFromTreeView();
      string selectedFloor = this.GetSelectedFloor();
      UInt32CollectionDictionary selectedLayers = this.GetSelectedLayers();
      UInt32Collection selectedExternalGroups = this.GetSelectedExternalGroups();
      // && binds tighter than ||, so the copy stops when there is no floor, or when both
      // selections are empty.
      if (selectedFloor == null || selectedLayers.Count == 0 && selectedExternalGroups.Count == 0)
        return;
      foreach (ValleLia.Tools.FloorHeightSetting.FloorData floor in this.floorHeightSetting)
      {
        if (!(floor.Name == selectedFloor))
        {
          selectedLayer1 = (UInt32Collection) null;
          // Host layers sit under key 0; the out variable is reset before each lookup.
          if (selectedLayers.TryGetValue(0U, out selectedLayer1))
          {
            foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
            {
              foreach (uint layerID in selectedLayer1)
                floorMaskItem.Mask.SetDisplay(layerID, floor.Name, floorMaskItem.Mask.IsDisplay(layerID, selectedFloor));
            }
          }
          foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
          {
            selectedLayer1 = (UInt32Collection) null;
            if (selectedLayers.TryGetValue(floorMaskItem.ExternalID, out selectedLayer1))
            {
              foreach (uint layerID in selectedLayer1)
                floorMaskItem.Mask.SetDisplay(layerID, floor.Name, floorMaskItem.Mask.IsDisplay(layerID, selectedFloor));
            }
          }
          foreach (FloorHideTreeDialog.ExternalGroupFloorMaskItem floorMaskItem in this.externalGroupFloorMaskItems)
          {
            foreach (uint groupID in selectedExternalGroups)
              floorMaskItem.Mask.SetDisplay(groupID, floor.Name, floorMaskItem.Mask.IsDisplay(groupID, selectedFloor));
          }
        }
      }
      this.UpdateExternalGroupMasks();
      this.UpdateTreeViewFromMasks();
    }

    /// <summary>
    /// Same copy as the all-floor command, limited to the floors left checked in the floor picker.
    /// Floors are added from the top down, all checked, with a flag for whether each one is the
    /// source floor. If the picker is not closed with OK, only the flush into the masks has taken
    /// effect.
    /// </summary>
    private void CopyStateSpecifiedFloorToolStripMenuItem_Click(object sender, EventArgs e)
    {
      UInt32Collection selectedLayer1 = (UInt32Collection) null;
      this.UpdateMasksFromTreeView();
      string selectedFloor = this.GetSelectedFloor();
      UInt32CollectionDictionary selectedLayers = this.GetSelectedLayers();
      UInt32Collection selectedExternalGroups = this.GetSelectedExternalGroups();
      if (selectedFloor == null || selectedLayers.Count == 0 && selectedExternalGroups.Count == 0)
        return;
      FloorSpecifiedDialog floorSpecifiedDialog = new FloorSpecifiedDialog(this.settings);
      for (int floorIndex = this.floorHeightSetting.FloorCount - 1; floorIndex >= 0; --floorIndex)
      {
        string floorName = this.floorHeightSetting.get_FloorName(floorIndex);
        floorSpecifiedDialog.AddFloor(floorName, CheckState.Checked, floorName == selectedFloor);
      }
      if (ModalDialog.Show((Form) floorSpecifiedDialog) != DialogResult.OK)
        return;
      foreach (ValleLia.Tools.FloorHeightSetting.FloorData floor in this.floorHeightSetting)
      {
        // The source floor is skipped even if it is checked, since copying it onto itself changes
        // nothing.
        if (!(floor.Name == selectedFloor) && floorSpecifiedDialog.GetCheckState(floor.Name) == CheckState.Checked)
        {
          selectedLayer1 = (UInt32Collection) null;
          if (selectedLayers.TryGetValue(0U, out selectedLayer1))
          {
            foreach (FloorHideTreeDialog.FloorMaskItem floorMaskItem in this.floorMaskItems)
            {
              foreach (uint layerID in selectedLayer1)
                floorMaskItem.Mask.SetDisplay(layerID, floor.Name, floorMaskItem.Mask.IsDisplay(layerID, selectedFloor));
            }
          }
          foreach (FloorHideTreeDialog.ExternalFloorMaskItem floorMaskItem in this.externalFloorMaskItems)
          {
            selectedLayer1 = (UInt32Collection) null;
            if (selectedLayers.TryGetValue(floorMaskItem.ExternalID, out selectedLayer1))
            {
              foreach (uint layerID in selectedLayer1)
                floorMaskItem.Mask.SetDisplay(layerID, floor.Name, floorMaskItem.Mask.IsDisplay(layerID, selectedFloor));
            }
          }
          foreach (FloorHideTreeDialog.ExternalGroupFloorMaskItem floorMaskItem in this.externalGroupFloorMaskItems)
          {
            foreach (uint groupID in selectedExternalGroups)
              floorMaskItem.Mask.SetDisplay(groupID, floor.Name, floorMaskItem.Mask.IsDisplay(groupID, selectedFloor));
          }
        }
      }
      this.UpdateTreeViewFromMasks();
    }

    /// <summary>
    /// Disposes the designer container, which owns the context menu, then lets the base form
    /// release its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Data registered per external through AddExternal; the ID doubles as a tree node Name and as
    /// the key in GetSelectedLayers.
    /// </summary>
    private class ExternalItem
    {
      public uint ID;
      public uint GroupID;
      public string Name;
      public Layers Layers;
      public LayerGroups LayerGroups;
      public Databases.DbEntities Purposes;
    }

    /// <summary>
    /// A registered external group; the ID is written as the group node's Name and used as the key
    /// in the group masks.
    /// </summary>
    private class ExternalGroupItem
    {
      public uint ID;
      public string Name;
    }

    /// <summary>
    /// Pairs a viewport with its working host mask.
    /// </summary>
    private class FloorMaskItem
    {
      public uint ViewportID;
      public FloorMask Mask;
    }

    /// <summary>
    /// Pairs a viewport with its mask keyed by external group ID.
    /// </summary>
    private class ExternalGroupFloorMaskItem
    {
      public uint ViewportID;
      public FloorMask Mask;
    }

    /// <summary>
    /// Declares its own ViewportID and Mask with new; code in this class always reaches them
    /// through an ExternalFloorMaskItem reference, so the hiding fields are the ones read and
    /// written, while the inherited fields stay unset.
    /// </summary>
    private class ExternalFloorMaskItem : FloorHideTreeDialog.FloorMaskItem
    {
      public uint ExternalID;
      public new uint ViewportID;
      public new FloorMask Mask;
    }
  }
}
