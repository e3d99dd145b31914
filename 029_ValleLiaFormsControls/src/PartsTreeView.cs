using System.Collections.Specialized;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls;

/// <summary>
/// A tree of parts names ("group\kind\name", split at the backslashes), as the parts subset order
/// dialog shows them; nodes are named by their own segment.
/// </summary>
public class PartsTreeView : TreeView
{
    /// <summary>The full name (segments joined by backslashes) of the selected node; setting it selects that node.</summary>
    public string SelectedNodeName
    {
        get { return SelectedNode == null ? string.Empty : GetFullName(SelectedNode); }
        set
        {
            TreeNodeCollection nodes = Nodes;
            TreeNode found = null;
            foreach (string segment in (value ?? string.Empty).Split('\\'))
            {
                if (segment.Length == 0)
                    continue;
                found = nodes[segment];
                if (found == null)
                    return;
                nodes = found.Nodes;
            }
            if (found != null)
                SelectedNode = found;
        }
    }

    /// <summary>
    /// Fills the tree from the names: under one root node of rootText, or at the top when rootText
    /// is empty. With folderOnly the last segment of each name (the item itself) is left out.
    /// </summary>
    public void SetNodes(StringCollection names, string rootText, bool folderOnly)
    {
        Nodes.Clear();
        TreeNodeCollection top = Nodes;
        if (!string.IsNullOrEmpty(rootText))
        {
            TreeNode root = Nodes.Add(string.Empty, rootText);
            root.Expand();
            top = root.Nodes;
        }
        if (names == null)
            return;
        foreach (string name in names)
        {
            string[] segments = name.Split('\\');
            int count = folderOnly ? segments.Length - 1 : segments.Length;
            TreeNodeCollection nodes = top;
            for (int i = 0; i < count; i++)
            {
                if (segments[i].Length == 0)
                    continue;
                TreeNode node = nodes[segments[i]] ?? nodes.Add(segments[i], segments[i]);
                nodes = node.Nodes;
            }
        }
    }

    private static string GetFullName(TreeNode node)
    {
        return node.Parent == null ? node.Name : GetFullName(node.Parent) + "\\" + node.Name;
    }
}
