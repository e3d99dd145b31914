/*
 * Shows a preview of the parts tree built from a PartsSheets object, in one of two modes: spec
 * sheets, which can be filtered, or user parts. The caller sets PanelTreeView before showing the
 * form. OnShown copies that tree's selected node into the preview tree, and OnFormClosed copies
 * the preview's selection back to it. The filter text is restored from the application parameters
 * and saved there again on close. The two radio-button handlers keep the modes mutually exclusive,
 * rebuild the tree, and show the filter controls only in spec-sheet mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts;

public class PartsRegistPreviewPartsTreeDialog : Form
{
    private Button buttonOK;
    private TextBox textBoxFilter;
    private Button buttonFilter;
    private SpotPartsTreeControl treeViewPartsSheet;
    private Panel panelOptions;
    private RadioButton radioButtonUserParts;
    private RadioButton radioButtonSpecSheet;
    /// <summary>
    /// Tree supplied by the caller; its selection is read on show and written on close.
    /// </summary>
    public SpotPartsTreeControl PanelTreeView;
    private Container components = null;
    public PartsSheets partsSheets;

    public PartsRegistPreviewPartsTreeDialog(PartsSheets partsSheets)
    {
        try
        {
            this.InitializeComponent();
            // Errors from loading the image list or reading the saved filter are swallowed, so the
            // dialog still opens with an empty filter box.
            try
            {
                this.treeViewPartsSheet.SetImageList();
                this.partsSheets = partsSheets;
                string filterText = Application.Parameters.GetString("Cmd.Parts.PartsRegistPreviewPartsTreeDialog.FilterText", "");
                this.textBoxFilter.Text = filterText;
            }
            catch (Exception)
            {
            }
            ((Form)this).FormBorderStyle = FormBorderStyle.Sizable;
        }
        catch
        {
            this.Dispose(true);
            throw;
        }
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                if (this.components != null)
                    ((IDisposable)this.components).Dispose();
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    private void InitializeComponent()
    {
        this.buttonOK = new Button();
        this.textBoxFilter = new TextBox();
        this.buttonFilter = new Button();
        this.treeViewPartsSheet = new SpotPartsTreeControl();
        this.panelOptions = new Panel();
        this.radioButtonUserParts = new RadioButton();
        this.radioButtonSpecSheet = new RadioButton();
        this.panelOptions.SuspendLayout();
        ((Control)this).SuspendLayout();
        ((Control)this.buttonOK).Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.buttonOK.DialogResult = DialogResult.Cancel;
        this.buttonOK.Location = new Point(200, 288);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new Size(75, 23);
        this.buttonOK.TabIndex = 4;
        this.buttonOK.Text = "OK";
        this.buttonOK.UseVisualStyleBackColor = true;
        ((Control)this.textBoxFilter).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.textBoxFilter.Location = new Point(9, 34);
        this.textBoxFilter.Name = "textBoxFilter";
        this.textBoxFilter.Size = new Size(190, 19);
        this.textBoxFilter.TabIndex = 1;
        ((Control)this.buttonFilter).Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.buttonFilter.Location = new Point(200, 32);
        this.buttonFilter.Name = "buttonFilter";
        this.buttonFilter.Size = new Size(75, 23);
        this.buttonFilter.TabIndex = 2;
        this.buttonFilter.Text = "絞り込み";
        this.buttonFilter.UseVisualStyleBackColor = true;
        this.buttonFilter.Click += new EventHandler(this.ButtonFilter_Click);
        ((Control)this.treeViewPartsSheet).Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ((TreeView)this.treeViewPartsSheet).HideSelection = false;
        ((TreeView)this.treeViewPartsSheet).Indent = 19;
        ((Control)this.treeViewPartsSheet).Location = new Point(9, 61);
        ((Control)this.treeViewPartsSheet).Name = "treeViewPartsSheet";
        this.treeViewPartsSheet.RowsDownButton = (FlatButton)null;
        this.treeViewPartsSheet.RowsUpButton = (FlatButton)null;
        ((Control)this.treeViewPartsSheet).Size = new Size(266, 221);
        ((Control)this.treeViewPartsSheet).TabIndex = 3;
        ((Control)this.panelOptions).Controls.Add((Control)this.radioButtonUserParts);
        ((Control)this.panelOptions).Controls.Add((Control)this.radioButtonSpecSheet);
        ((Control)this.panelOptions).Location = new Point(6, 6);
        ((Control)this.panelOptions).Name = "panelOptions";
        ((Control)this.panelOptions).Size = new Size(193, 22);
        ((Control)this.panelOptions).TabIndex = 0;
        this.radioButtonUserParts.AutoSize = true;
        ((Control)this.radioButtonUserParts).Location = new Point(94, 3);
        ((Control)this.radioButtonUserParts).Name = "radioButtonUserParts";
        ((Control)this.radioButtonUserParts).Size = new Size(87, 16);
        ((Control)this.radioButtonUserParts).TabIndex = 1;
        this.radioButtonUserParts.Text = "ユーザー部材";
        this.radioButtonUserParts.UseVisualStyleBackColor = true;
        this.radioButtonUserParts.CheckedChanged += new EventHandler(this.RadioButtonUserParts_CheckedChanged);
        this.radioButtonSpecSheet.AutoSize = true;
        this.radioButtonSpecSheet.Checked = true;
        ((Control)this.radioButtonSpecSheet).Location = new Point(3, 3);
        ((Control)this.radioButtonSpecSheet).Name = "radioButtonSpecSheet";
        ((Control)this.radioButtonSpecSheet).Size = new Size(85, 16);
        ((Control)this.radioButtonSpecSheet).TabIndex = 0;
        this.radioButtonSpecSheet.TabStop = true;
        this.radioButtonSpecSheet.Text = "スペックシート";
        this.radioButtonSpecSheet.UseVisualStyleBackColor = true;
        this.radioButtonSpecSheet.CheckedChanged += new EventHandler(this.RadioButtonSpecSheet_CheckedChanged);
        this.AutoScaleDimensions = new SizeF(96f, 96f);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.CancelButton = (IButtonControl)this.buttonOK;
        this.ClientSize = new Size(284, 323);
        ((Control)this).Controls.Add((Control)this.panelOptions);
        ((Control)this).Controls.Add((Control)this.treeViewPartsSheet);
        ((Control)this).Controls.Add((Control)this.buttonFilter);
        ((Control)this).Controls.Add((Control)this.textBoxFilter);
        ((Control)this).Controls.Add((Control)this.buttonOK);
        ((Form)this).FormBorderStyle = FormBorderStyle.None;
        ((Form)this).MaximizeBox = false;
        ((Form)this).MinimizeBox = false;
        ((Control)this).Name = "PartsRegistPreviewPartsTreeDialog";
        ((Form)this).ShowIcon = false;
        ((Form)this).ShowInTaskbar = false;
        ((Form)this).StartPosition = FormStartPosition.CenterScreen;
        ((Control)this).Text = "部材プレビュー";
        ((Control)this.panelOptions).ResumeLayout(false);
        ((Control)this.panelOptions).PerformLayout();
        ((Control)this).ResumeLayout(false);
        ((Control)this).PerformLayout();
    }

    public bool CheckSpecSheet
    {
        get => this.radioButtonSpecSheet.Checked;
        set => this.radioButtonSpecSheet.Checked = value;
    }

    public bool CheckUserPart
    {
        get => this.radioButtonUserParts.Checked;
        set => this.radioButtonUserParts.Checked = value;
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // The user-parts tree is built by its radio handler, so the filter only runs in spec-sheet
        // mode.
        if (this.CheckSpecSheet)
            FilterTreeViewItems(this.textBoxFilter.Text);
        ReflectSelectTreeViewItem(this.PanelTreeView, this.treeViewPartsSheet);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        // The text is trimmed before saving, so it is restored without surrounding spaces.
        string filterText = textBoxFilter.Text.Trim();
        Application.Parameters.set_String("Cmd.Parts.PartsRegistPreviewPartsTreeDialog.FilterText", filterText);
        this.ReflectSelectTreeViewItem(this.treeViewPartsSheet, this.PanelTreeView);
    }

    private void FilterTreeViewItems(string text)
    {
        ((TreeView)this.treeViewPartsSheet).BeginUpdate();
        ((Control)this.buttonFilter).Enabled = false;
        Cursor cursor = Cursor;
        Cursor = Cursors.WaitCursor;
        try
        {
            if (text != null)
                text = text.Trim();
            // The tree is rebuilt from partsSheets on every call, so an earlier filter is undone
            // and an empty text shows the whole tree.
            this.treeViewPartsSheet.InitPartsRegistSheet(this.partsSheets);
            if (string.IsNullOrEmpty(text))
                return;
            List<TreeNode> treeNodeList = new List<TreeNode>();
            foreach (TreeNode node in ((TreeView)this.treeViewPartsSheet).Nodes)
            {
                // Only top-level nodes are tested, by a prefix match on Name; nodes below a kept
                // node are not filtered.
                if (!node.Name.StartsWith(text))
                    treeNodeList.Add(node);
            }
            // Matches are collected first and removed afterwards, because removing nodes while
            // enumerating Nodes would break the loop.
            foreach (TreeNode node in treeNodeList)
                ((TreeView)this.treeViewPartsSheet).Nodes.Remove(node);
        }
        catch (Exception)
        {
        }
        finally
        {
            // Runs on the early return and after swallowed errors too, so the cursor, button and
            // redraw state are always restored.
            Cursor = cursor;
            ((Control)this.buttonFilter).Enabled = true;
            ((TreeView)this.treeViewPartsSheet).EndUpdate();
        }
    }

    private void ReflectSelectTreeViewItem(
      SpotPartsTreeControl fromTreeView,
      SpotPartsTreeControl toTreeView)
    {
        TreeNode treeNode1 = ((TreeView)fromTreeView).SelectedNode;
        if (treeNode1 == null)
            return;
        // Builds the path as a root name plus child indices. For a node at index 2 under child 1
        // of root "A", the list becomes [rootIndex, 1, 2], and the root's entry is then dropped,
        // leaving [1, 2].
        List<int> intList = new List<int>();
        intList.Add(treeNode1.Index);
        TreeNode treeNode2;
        while ((treeNode2 = treeNode1.Parent) != null)
        {
            intList.Insert(0, treeNode2.Index);
            treeNode1 = treeNode2;
        }
        string name = treeNode1.Name;
        intList.RemoveAt(0);
        // Only top-level nodes are searched, so the root is located by name in the target tree
        // even if the two trees order it differently.
        TreeNode[] treeNodeArray = ((TreeView)toTreeView).Nodes.Find(name, false);
        if (treeNodeArray.Length == 0)
            return;
        ((TreeView)toTreeView).BeginUpdate();
        ((TreeView)toTreeView).SelectedNode = treeNodeArray[0];
        TreeNodeCollection nodes = treeNodeArray[0].Nodes;
        // Each index is applied to the children of the node just selected, so the target must have
        // the same structure below the matched root.
        foreach (int index in intList)
        {
            ((TreeView)toTreeView).SelectedNode.Expand();
            ((TreeView)toTreeView).SelectedNode = nodes[index];
            nodes = ((TreeView)toTreeView).SelectedNode.Nodes;
        }
        ((TreeView)toTreeView).EndUpdate();
        ((TreeView)toTreeView).SelectedNode.EnsureVisible();
    }

    private void ShowFilterControls(bool visible)
    {
        ((Control)this.textBoxFilter).Visible = visible;
        ((Control)this.buttonFilter).Visible = visible;
    }

    private void ButtonFilter_Click(object sender, EventArgs e)
    {
        this.FilterTreeViewItems(((TextBoxBase)this.textBoxFilter).Text);
    }

    private void RadioButtonSpecSheet_CheckedChanged(object sender, EventArgs e)
    {
        // Setting the other button raises its handler too; the else branch turns the other mode
        // back on whenever this one is cleared, so one mode always stays selected.
        if (this.CheckSpecSheet)
        {
            this.CheckUserPart = false;
            this.FilterTreeViewItems(((TextBoxBase)this.textBoxFilter).Text);
            this.ShowFilterControls(true);
        }
        else
            this.CheckUserPart = true;
    }

    private void RadioButtonUserParts_CheckedChanged(object sender, EventArgs e)
    {
        if (this.CheckUserPart)
        {
            this.CheckSpecSheet = false;
            PartsSheets partsSheets = this.partsSheets;
            // The user-parts tree combines the sheets with the local user tree and the common
            // user-parts directory; the filter does not apply to it, so its controls are hidden.
            this.treeViewPartsSheet.InitPartsRegistUserParts(partsSheets, Application.SpotPartsTreeUserLocal, Application.Directories.Parts.CommonUserParts);
            this.ShowFilterControls(false);
        }
        else
            this.CheckSpecSheet = true;
    }
}
