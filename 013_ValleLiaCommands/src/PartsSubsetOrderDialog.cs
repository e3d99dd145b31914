/*
 * Lets the user reorder part names and their folder groups, then turns the new order into a
 * PartsSubSetOrder. SetItems fills the tree from dictionary keys and sorts it by PartsSubSetOrder
 * only if that property was set beforehand, so the property must be assigned before SetItems is
 * called. Reordering stays within one sibling list, whether done with the up and down handlers or
 * by drag-drop. On OK the tree is walked depth-first into a fresh order that replaces the property
 * for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using Application = ValleLia.Application;
using System.Drawing.Drawing2D;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
  public partial class PartsSubsetOrderDialog : Form
  {
    PartsSubSetOrder partsSubSetOrder = null;

    public PartsSubsetOrderDialog()
    {

      // Must run first, because the buttons used below are created there.
      this.InitializeComponent();
      Application.DpiHelper.SetupDefaultFont(this);

      upButton.Image = Application.SmallImages["ArrowUp"];
      downButton.Image = Application.SmallImages["ArrowDown"];
    }
    #region プロパティ

    public PartsSubSetOrder PartsSubSetOrder
    {
      get
      {
        return this.partsSubSetOrder;

      }
      set
      {
        this.partsSubSetOrder = value;
      }
    }

    #endregion プロパティ

    #region 管理メソッド

    #region SetItems

    public void SetItems(Dictionary<string, object> items)
    {
      // Only the dictionary keys are used, and a null dictionary leaves the tree untouched.
      if (items != null)
      {
        StringCollection strColl = new StringCollection();
        foreach (string str in items.Keys)
        {
          strColl.Add(str);
        }
        ValleLia.Forms.Controls.DropDownFormPartsTree dropDown = new ValleLia.Forms.Controls.DropDownFormPartsTree();

        this.partsTreeView1.SetNodes(strColl, "", false);

        // With no order assigned, no sorter is set here before Sort runs.
        if (this.partsSubSetOrder != null)
          this.partsTreeView1.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(this.partsSubSetOrder);

        this.partsTreeView1.Sort();

        this.partsTreeView1.ExpandAll();

        // キーソート表示抑止
        this.partsTreeView1.Sorted = false;

        // ドロップダウン時にノードが選択されている場合にそのノードを表示させるため

        if (this.partsTreeView1.Nodes.Count > 0)
        {
          // Selecting the first node raises AfterSelect, which sets whether the up and down
          // buttons are enabled.
          this.partsTreeView1.SelectedNode = this.partsTreeView1.Nodes[0];
        }
      }
    }

    #endregion メソッド

    #region メソッド

    /// <summary>
    /// メソッド 
    /// </summary>
    /// <param name="nodes">ノード</param>
    /// <param name="partsSubSetOrder">並び順</param>
    /// <param name="valueList">グループ名の値リスト</param>
    public void CreatePartsSubSetOrder(TreeNodeCollection nodes, PartsSubSetOrder partsSubSetOrder, ValueList valueList)
    {
      if (nodes == null || nodes.Count == 0)
      {
        return;
      }

      // Each node is added before its children. For a folder A holding x and y, followed by a part
      // z, the calls run AddGroup(A), Add(x), Add(y), Add(z).
      foreach (TreeNode node in nodes)
      {
        if (node.ImageKey == "Folder")
        {
          string text = node.Text;

          if (valueList != null)
          {
            // The folder text is replaced by the value list's entry for that name.
            text = valueList.get_ValueOfName(node.Text);
          }

          partsSubSetOrder.AddGroup(text);
        }
        else
        {
          partsSubSetOrder.Add(node.Text);
        }

        CreatePartsSubSetOrder(node.Nodes, partsSubSetOrder, valueList);
      }
    }



    #endregion メソッド

    #endregion 管理メソッド

    #region イベント処理

    private void partsTreeView1_AfterSelect(object sender, TreeViewEventArgs e)
    {
      if (this.partsTreeView1.SelectedNode == null)
      {
        this.upButton.Enabled = false;
        this.downButton.Enabled = false;
        return;
      }

      // A button is enabled only when a sibling exists in that direction, which keeps index-1 and
      // index+1 in the move handlers within range.
      this.upButton.Enabled = (this.partsTreeView1.SelectedNode.PrevNode != null);
      this.downButton.Enabled = (this.partsTreeView1.SelectedNode.NextNode != null);
    }

    private void upButton_Click(object sender, EventArgs e)
    {
      if (this.partsTreeView1.SelectedNode == null)
      {
        return;
      }

      TreeNode node = this.partsTreeView1.SelectedNode;
      TreeNodeCollection nodeCollection;

      if (this.partsTreeView1.SelectedNode.Parent != null)
      {
        nodeCollection = this.partsTreeView1.SelectedNode.Parent.Nodes;
      }
      else
      {
        nodeCollection = this.partsTreeView1.Nodes;
      }

      // The index is taken before removal, so inserting at index-1 puts the node just before its
      // former previous sibling.
      int index = nodeCollection.IndexOf(node);
      nodeCollection.Remove(node);
      nodeCollection.Insert(index - 1, node);

      // Selecting the node again keeps the moved node as the selection.
      this.partsTreeView1.SelectedNode = node;
    }

    private void downButton_Click(object sender, EventArgs e)
    {
      if (this.partsTreeView1.SelectedNode == null)
      {
        return;
      }

      TreeNode node = this.partsTreeView1.SelectedNode;
      TreeNodeCollection nodeCollection;

      if (this.partsTreeView1.SelectedNode.Parent != null)
      {
        nodeCollection = this.partsTreeView1.SelectedNode.Parent.Nodes;
      }
      else
      {
        nodeCollection = this.partsTreeView1.Nodes;
      }

      int index = nodeCollection.IndexOf(node);
      nodeCollection.Remove(node);
      // After removal the later siblings shift back by one, so index+1 puts the node just after
      // its former next sibling.
      nodeCollection.Insert(index + 1, node);

      this.partsTreeView1.SelectedNode = node;
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
      // The previous order is discarded, and the new one comes only from the tree's current
      // layout.
      this.partsSubSetOrder = new PartsSubSetOrder();

      PartsSubSetOrder partsSubSetOrder = this.partsSubSetOrder;
      ValueList valueList = Application.ValueLists["PartsSubSetOrder.GroupName"];
      this.CreatePartsSubSetOrder(this.partsTreeView1.Nodes, partsSubSetOrder, valueList);
      // Runs after the walk, once every group and part from the tree has been added.
      this.partsSubSetOrder.SetDefaultGroups();
    }

    private void partsTreeView1_RowsMove(object sender, ValleLia.Forms.Controls.TreeViewRowsMoveEventArgs e)
    {
      Point targetPoint = e.TargetPoint;
      TreeNode moveNode = e.SelectNode;

      TreeNode targetNode = this.partsTreeView1.GetNodeAt(targetPoint.X, targetPoint.Y);

      // Drops outside any node or under a different parent are refused, so drag-drop only reorders
      // within one sibling list.
      if (targetNode == null || targetNode.Parent != moveNode.Parent)
      {
        e.RowsMove = false;
      }
    }

    private void partsTreeView1_DrawNode(object sender, DrawTreeNodeEventArgs e)
    {
      // The tree is set to owner-draw its text, but every node is still drawn the default way.
      e.DrawDefault = true;
    }

    #endregion イベント処理
  }
}
