/*
 * Orders parts-subset entries in two forms, as tree nodes and as backslash-separated key paths.
 * Both comparers rank items by their position in a PartsSubSetOrder. Folders and path segments are
 * mapped through the "PartsSubSetOrder.GroupName" value list to a group name and placed by
 * IndexOfGroup, while leaf entries are placed by IndexOf on their own name. Entries missing from
 * the order (index -1) come after listed ones, and ties fall back to string.Compare on the names.
 */
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Entities.Facility
{
    public partial class PartsSubSet : SystemEntity, IComparable
    {
        public partial class TreeComboBoxSorter : IComparer
        {
            public virtual int Compare(object x, object y)
            {
                // Both arguments are cast to TreeNode, so this comparer only works on TreeNode
                // items.
                TreeNode node1 = (TreeNode)x;
                TreeNode node2 = (TreeNode)y;
                // When exactly one node has the "Folder" image key, the folder sorts first and
                // nothing else is checked.
                if (node1.ImageKey != node2.ImageKey && (node1.ImageKey == "Folder" || node2.ImageKey == "Folder"))
                {
                    if (node1.ImageKey == "Folder")
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (node1.ImageKey == "Folder")
                {
                    // Both nodes are folders here, so each node name is turned into a group name
                    // and ranked by that group's position.
                    ValueList valueList = ValleLia.Application.ValueLists["PartsSubSetOrder.GroupName"];
                    string groupName1 = valueList.get_ValueOfName(node1.Name);
                    string groupName2 = valueList.get_ValueOfName(node2.Name);
                    int index1 = this.order.IndexOfGroup(groupName1);
                    int index2 = this.order.IndexOfGroup(groupName2);
                    // Equal positions, including both being -1 for unlisted groups, are ordered by
                    // node name.
                    if (index1 == index2)
                    {
                        return string.Compare(node1.Name, node2.Name);
                    }
                    // An unlisted entry (-1) must go after a listed one, so -1 is handled before
                    // CompareTo, which would otherwise put it first.
                    if (index2 == -1)
                    {
                        return -1;
                    }
                    else if (index1 == -1)
                    {
                        return 1;
                    }
                    return index1.CompareTo(index2);
                }
                else
                {
                    // Non-folders are ranked by their own name's position in the order, with the
                    // same unlisted-last rule.
                    int index1 = this.order.IndexOf(node1.Name);
                    int index2 = this.order.IndexOf(node2.Name);
                    if (index1 == index2)
                    {
                        return string.Compare(node1.Name, node2.Name);
                    }
                    if (index2 == -1)
                    {
                        return -1;
                    }
                    else if (index1 == -1)
                    {
                        return 1;
                    }
                    return index1.CompareTo(index2);
                }
            }
        }

        /// <summary>
        /// Compares key paths such as "\A\B\C", using the positions in the order passed to the
        /// constructor.
        /// </summary>
        public class KeySorter : IComparer<string>
        {
            private PartsSubSetOrder order;
            public KeySorter(PartsSubSetOrder order)
            {
                this.order = order;
            }
            public virtual int Compare(string x, string y)
            {
                if (x == y)
                {
                    return 0;
                }

                // A null or empty key sorts before any non-empty key.
                if (string.IsNullOrEmpty(x))
                {
                    return -1;
                }
                if (string.IsNullOrEmpty(y))
                {
                    return 1;
                }
                // Leading backslashes are trimmed, so "\A\B" and "A\B" both split into [A, B].
                string[] xParts = x.TrimStart('\\').Split('\\');
                string[] yParts = y.TrimStart('\\').Split('\\');
                int xLength = xParts.Length;
                int yLength = yParts.Length;
                int minLength = System.Math.Min(xLength, yLength);

                ValueList valueListGroups = ValleLia.Application.ValueLists["PartsSubSetOrder.GroupName"];
                // The loop skips the last segment of the shorter path. Example: [A, B] against [A,
                // B, C] compares only A; if A ties, the length test then puts the shorter key
                // first.
                for (int i = 0; i < minLength - 1; i++)
                {
                    string groupNameX = valueListGroups.get_ValueOfName(xParts[i]);
                    string groupNameY = valueListGroups.get_ValueOfName(yParts[i]);
                    int xGroupIndex = this.order.IndexOfGroup(groupNameX);
                    int yGroupIndex = this.order.IndexOfGroup(groupNameY);
                    if (xGroupIndex == -1)
                    {
                        if (yGroupIndex == -1)
                        {
                            int t = string.Compare(xParts[i], yParts[i]);
                            if (t == 0)
                            {
                                continue;
                            }
                            return t;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (yGroupIndex == -1)
                        {
                            return -1;
                        }

                        // Segments that map to the same group count as equal at this level, even
                        // when their names differ.
                        if (xGroupIndex == yGroupIndex)
                        {
                            continue;
                        }
                        return xGroupIndex.CompareTo(yGroupIndex);
                    }
                }
                if (xLength != yLength)
                {
                    return xLength.CompareTo(yLength);
                }

                // At the same depth with tied folder segments, the final segments are ranked by
                // IndexOf, unlisted ones last, and two unlisted ones by string.Compare.
                string xKey = xParts[xLength - 1];
                string yKey = yParts[yLength - 1];
                int xIndex = this.order.IndexOf(xKey);
                int yIndex = this.order.IndexOf(yKey);
                if (xIndex == -1)
                {
                    if (yIndex == -1)
                    {
                        return string.Compare(xKey, yKey);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (yIndex == -1)
                    {
                        return -1;
                    }

                    return xIndex.CompareTo(yIndex);
                }
            }
        }
    }
}
