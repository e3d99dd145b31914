/*
 * A dialog that lists purpose names grouped by kind in a three-state check tree, with flat buttons
 * that check, uncheck, expand or collapse all nodes. SetTree builds a two-level tree from (kind,
 * names) pairs and checks each leaf whose name is in the given collection. GetSelectedPurposeNames
 * reads back the text of each checked leaf once the dialog has closed.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility {

  public class PurposeSelectedTreeDialog : Form {

    private Button buttonCancel;
    private Button buttonOK;
    private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
    private FlatButton expandAllFlatButton;
    private FlatButton collapseAllFlatButton;
    private FlatButton allSelectFlatButton;
    private FlatButton allReleaseFlatButton;
    private IContainer components = null;

    public PurposeSelectedTreeDialog() : base() {
      InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      Text = "反映する用途";
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurposeSelectedTreeDialog));
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
      this.allSelectFlatButton = new ValleLia.Forms.Controls.FlatButton();
      this.collapseAllFlatButton = new ValleLia.Forms.Controls.FlatButton();
      this.expandAllFlatButton = new ValleLia.Forms.Controls.FlatButton();
      this.allReleaseFlatButton = new ValleLia.Forms.Controls.FlatButton();
      this.SuspendLayout();
      //
      // buttonCancel
      //
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      //
      // buttonOK
      //
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      //
      // treeView
      //
      resources.ApplyResources(this.treeView, "treeView");
      this.treeView.CheckAllButton = this.allSelectFlatButton;
      this.treeView.CollapseAllButton = this.collapseAllFlatButton;
      this.treeView.ExpandAllButton = this.expandAllFlatButton;
      this.treeView.HideSelection = false;
      this.treeView.Name = "treeView";
      this.treeView.UncheckAllButton = this.allReleaseFlatButton;
      //
      // allSelectFlatButton
      //
      resources.ApplyResources(this.allSelectFlatButton, "allSelectFlatButton");
      this.allSelectFlatButton.FlatStyle = false;
      this.allSelectFlatButton.Name = "allSelectFlatButton";
      this.allSelectFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.allSelectFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      //
      // collapseAllFlatButton
      //
      resources.ApplyResources(this.collapseAllFlatButton, "collapseAllFlatButton");
      this.collapseAllFlatButton.ButtonImageKey = "FolderMinus";
      this.collapseAllFlatButton.FlatStyle = false;
      this.collapseAllFlatButton.Name = "collapseAllFlatButton";
      this.collapseAllFlatButton.ShowImage = true;
      this.collapseAllFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.collapseAllFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      //
      // expandAllFlatButton
      //
      resources.ApplyResources(this.expandAllFlatButton, "expandAllFlatButton");
      this.expandAllFlatButton.ButtonImageKey = "FolderPlus";
      this.expandAllFlatButton.FlatStyle = false;
      this.expandAllFlatButton.Name = "expandAllFlatButton";
      this.expandAllFlatButton.ShowImage = true;
      this.expandAllFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.expandAllFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      //
      // allReleaseFlatButton
      //
      resources.ApplyResources(this.allReleaseFlatButton, "allReleaseFlatButton");
      this.allReleaseFlatButton.FlatStyle = false;
      this.allReleaseFlatButton.Name = "allReleaseFlatButton";
      this.allReleaseFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.allReleaseFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      //
      // PurposeSelectedTreeDialog
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.allSelectFlatButton);
      this.Controls.Add(this.allReleaseFlatButton);
      this.Controls.Add(this.expandAllFlatButton);
      this.Controls.Add(this.collapseAllFlatButton);
      this.Controls.Add(this.treeView);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PurposeSelectedTreeDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.ResumeLayout(false);
    }

    public void SetTree(List<System.Tuple<string, StringCollection>> usednames, StringCollection checkedNames) {
      // Clearing first lets repeated calls rebuild the tree without duplicates. The "Folder" and
      // "File" image keys set on the nodes below come from this list.
      treeView.Nodes.Clear();
      treeView.ImageList = Images.CreateSmallIconList(new string[] { "Folder", "File" });
      if (usednames == null) {
        return;
      }
      string kind = string.Empty;
      foreach (var tuple in usednames) {
        kind = tuple.Item1;
        var purposeNames = tuple.Item2;

        // Entries with a null kind or null names are skipped, and so is the "電気" kind, so its
        // names can never be shown or returned.
        if (kind == null || kind == "電気" || purposeNames == null) {
          continue;
        }

        var rootNode = treeView.Nodes.Add(kind);
        rootNode.Text = kind;
        rootNode.Name = kind;
        rootNode.ImageKey = "Folder";
        rootNode.SelectedImageKey = "Folder";
        // Each root starts unchecked. After its leaves exist, SetCheckBoxByChild derives its state
        // from them, so that call has to follow the leaf loop.
        treeView.SetCheckBox(rootNode, false);

        foreach (var name in purposeNames) {
          var leafNode = rootNode.Nodes.Add(name);
          leafNode.Text = name;
          leafNode.Name = name;
          leafNode.ImageKey = "File";
          leafNode.SelectedImageKey = "File";

          // A null checkedNames leaves every leaf unchecked. Names are matched without regard to
          // kind, so a name listed under two kinds is checked under both.
          if (checkedNames != null && checkedNames.Contains(name)) {
            treeView.SetCheckBox(leafNode, true);
          }
          else {
            treeView.SetCheckBox(leafNode, false);
          }
        }
        treeView.SetCheckBoxByChild(rootNode);
      }
    }

    public StringCollection GetSelectedPurposeNames() {
      if (treeView.Nodes == null) {
        return new StringCollection();
      }

      StringCollection selectedNames = new StringCollection();
      // Only leaf nodes are read, never the kind roots. A name checked under two kinds is added
      // twice.
      foreach (TreeNode kindNode in treeView.Nodes) {
        foreach (TreeNode purposeNode in kindNode.Nodes) {
          if (treeView.IsCheckBoxChecked(purposeNode)) {
            selectedNames.Add(purposeNode.Text);
          }
        }
      }

      return selectedNames;
    }
  } // End of PurposeSelectedTreeDialog
} // End of namespace
