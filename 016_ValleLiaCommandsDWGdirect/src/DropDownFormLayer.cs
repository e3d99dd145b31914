using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Forms.Controls;

using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.DWGdirect
{
  public delegate void DropDownFormLayerSelectedEventHandler(string value);

  /// <summary>
  /// The drop-down layer picker of a layer cell: a layer tree under the cell. A double click or
  /// Enter picks the selected node's name and closes; Escape or leaving the form closes it with no
  /// pick.
  /// </summary>
  public class DropDownFormLayer : Form
  {
    private LayerTreeView treeView;
    private bool closing;

    public event DropDownFormLayerSelectedEventHandler Selected;

    public DropDownFormLayer()
    {
      this.FormBorderStyle = FormBorderStyle.None;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.KeyPreview = true;

      this.treeView = new LayerTreeView();
      this.treeView.Dock = DockStyle.Fill;
      this.treeView.BorderStyle = BorderStyle.FixedSingle;
      this.treeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(TreeView_NodeMouseDoubleClick);
      this.Controls.Add(this.treeView);
    }

    public string SelectedNode
    {
      get
      {
        return this.treeView.SelectedNodeName;
      }
      set
      {
        this.treeView.SetSelectedNodeName(value);
      }
    }

    public void SetNodes(List<LayerTreeView.Item> nodes, string rootText)
    {
      this.treeView.SetNodes(nodes, rootText, false);
    }

    /// <summary>
    /// Places the form under the cell (above it when the screen has no room below), at least as
    /// wide as the cell.
    /// </summary>
    public void CalcBounds(Rectangle cellBounds)
    {
      int width = System.Math.Max(cellBounds.Width, 200);
      int height = 300;

      Rectangle screen = Screen.FromRectangle(cellBounds).WorkingArea;
      Rectangle bounds = new Rectangle(cellBounds.Left, cellBounds.Bottom, width, height);
      if (bounds.Bottom > screen.Bottom && cellBounds.Top - height >= screen.Top)
      {
        bounds.Y = cellBounds.Top - height;
      }
      if (bounds.Right > screen.Right)
      {
        bounds.X = System.Math.Max(screen.Left, screen.Right - width);
      }
      this.Bounds = bounds;
    }

    private void Pick()
    {
      string name = this.treeView.SelectedNodeName;
      this.CloseOnce();
      if (this.Selected != null)
      {
        this.Selected(name);
      }
    }

    private void CloseOnce()
    {
      if (this.closing)
        return;
      this.closing = true;
      this.Close();
    }

    private void TreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      this.Pick();
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (keyData == Keys.Return)
      {
        this.Pick();
        return true;
      }
      if (keyData == Keys.Escape)
      {
        this.CloseOnce();
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }

    protected override void OnDeactivate(EventArgs e)
    {
      base.OnDeactivate(e);
      this.CloseOnce();
    }
  }
}
