/*
 * Holds a named hierarchy of part-catalog folders. Each SpotPartsTree node owns an ordered list of
 * child trees and a list of SpotPartsTreeItem entries, and Add, Insert, Append and AddByName set
 * its Parent link. Depth below the root gives ancestors their meaning: level 1 is read as a
 * dialog, level 2 as a tab, level 3 as a list and deeper levels as folders, which the ParentTree
 * properties, FolderPath and IsEditLock rely on. Load merges nested SpotPartsTree and
 * SpotPartsTreeItem XML elements into the existing tree, falls back once to a copy under a
 * TreeBackup folder, then moves an electric tab; Save writes the same element shape and can
 * refresh that backup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using ValleLia.Math;
using System.Xml;

namespace ValleLia.Tools
{
    public class SpotPartsTree
    {
        /// <summary>
        /// Child trees in display order; entries normally have Parent pointing back here, but
        /// Remove and Clear drop entries without clearing that link.
        /// </summary>
        private List<SpotPartsTree> nodes;
        /// <summary>
        /// Leaf entries of this node; Load skips an item whose SheetID and FolderID pair is already
        /// present, while AddTreeItem and InsertTreeItem add without any check.
        /// </summary>
        private List<SpotPartsTreeItem> treeItems;

        /// <summary>
        /// Set whenever a node is attached here; null marks the root, which Level, FullPath and
        /// GetTreeArray use as their stopping point.
        /// </summary>
        public SpotPartsTree    Parent;
        /// <summary>
        /// One segment of FullPath; Load replaces backslashes in it so the name never splits the
        /// backslash-joined paths that FindTreeByFullName walks.
        /// </summary>
        public string   Name;
        public string   CtrlType;
        public string   CtrlClass;
        public string   CtrlGroup;
        public string   CmdID;
        public string   IconID;
        /// <summary>
        /// Fresh identifier from GUID.NewID on construction; FindTreeIndex and FindTreeByTreeID
        /// compare this value rather than object identity, and Copy overwrites it so a copy matches
        /// its source.
        /// </summary>
        public string   TreeID;
        public string   SubKey;
        public string   SupportID;
        public string   LayerName;

        /// <summary>
        /// Bit flags stored as ushort; Save writes the numeric value in decimal and Load casts the
        /// number it reads back, so combined flags survive a round trip, e.g. WELD_DB|FLARE_DB is
        /// written as "3".
        /// </summary>
        [System.Flags]
        public enum FablicateDbFlags : ushort
        {
            NONE_DB         = 0,
            WELD_DB         = 1,
            FLARE_DB        = 2,
            GROOVING_DB     = 4,
            EXPANSION_DB    = 8,
            CLINCHER_DB     = 0x0010,
            // 呼び出し側が使う項目
            Bend = 32,
            Clincher = 64,
            Expansion = 128,
            Flare = 256,
            Grooving = 512,
        }

        /// <summary>
        /// Defaults to NONE_DB; Save omits the attribute when it is zero and Load restores NONE_DB
        /// when the attribute is missing.
        /// </summary>
        public FablicateDbFlags   FablicateDbFlag;

        /// <summary>
        /// New nodes start detached with no Name; the root of a loaded tree is normally one of
        /// these, so its Name stays null and FullPath adds no separator for it.
        /// </summary>
        public SpotPartsTree()
        {
            TreeID = ValleLia.Math.GUID.NewID;
            nodes = new List<SpotPartsTree>();
            treeItems = new List<SpotPartsTreeItem>();
            FablicateDbFlag = FablicateDbFlags.NONE_DB;
        }

        /// <summary>
        /// Direct child by position; an index outside 0..Count-1 raises the List's out-of-range
        /// exception.
        /// </summary>
        public SpotPartsTree get_Item(int index)
        {
            return nodes[index];
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        /// <summary>
        /// Counts edges up to the root recursively: the root is 0, its children are 1 (dialog
        /// level), their children 2 (tab level), and so on.
        /// </summary>
        public int Level
        {
            get
            {
                int level = 0;

                SpotPartsTree parent = this.Parent;

                if (parent != null)
                {
                    level = (parent.Level + 1);
                }

                return level;
            }
        }

        /// <summary>子の木（get_Item と同じ）。項目は get_TreeItem で取る。</summary>
        [System.Runtime.CompilerServices.IndexerName("Node")]
        public SpotPartsTree this[int index]
        {
            get { return get_Item(index); }
        }

        public SpotPartsTreeItem get_TreeItem(int index)
        {
            return treeItems[index];
        }
        public SpotPartsTreeItem GetTreeItem(int index) { return get_TreeItem(index); }
        public int TreeItemCount
        {
            get { return treeItems.Count; }
        }

        /// <summary>
        /// GetTreeArray lists the path from the level-1 node down to this node, so index 0 is the
        /// dialog ancestor; a node at level 1 gets itself, and the root gets null.
        /// </summary>
        public SpotPartsTree ParentTreeDialog
        {
            get
            {
                SpotPartsTree[] arrayTree = GetTreeArray();
                if (arrayTree.Length >= 1)
                {
                    return arrayTree[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Index 1 of the root-excluded path; a level-2 node gets itself, while a level-1 node or
        /// the root gets null.
        /// </summary>
        public SpotPartsTree ParentTreeTab
        {
            get
            {
                SpotPartsTree[] arrayTree = GetTreeArray();
                if (arrayTree.Length >= 2)
                {
                    return arrayTree[1];
                }
                return null;
            }
        }

        /// <summary>
        /// Index 2 of the path, the list level, possibly this node itself; IsEditLock reads its
        /// CtrlType.
        /// </summary>
        public SpotPartsTree ParentTreeList
        {
            get
            {
                SpotPartsTree[] arrayTree = GetTreeArray();
                if (arrayTree.Length >= 3)
                {
                    return arrayTree[2];
                }
                return null;
            }
        }

        /// <summary>
        /// Index 3 of the path, the first folder below the list; null for nodes above level 4.
        /// </summary>
        public SpotPartsTree ParentTreeFolderRoot
        {
            get
            {
                SpotPartsTree[] arrayTree = GetTreeArray();
                if (arrayTree.Length >= 4)
                {
                    return arrayTree[3];
                }
                return null;
            }
        }

        /// <summary>
        /// Prefers the second folder level (index 4) and falls back to the first folder level
        /// (index 3); e.g. a level-6 node gets its level-5 ancestor, while a level-4 node gets
        /// itself.
        /// </summary>
        public SpotPartsTree ParentTreeFolderRoot2
        {
            get
            {
                SpotPartsTree[] arrayTree = GetTreeArray();
                int depth = arrayTree.Length;
                if (depth >= 5)
                {
                    return arrayTree[4];
                }
                if (depth >= 4)
                {
                    return arrayTree[3];
                }
                return null;
            }
        }

        public bool IsTreeDialog
        {
            get { return (Level == 1); }
        }

        public bool IsTreeTab
        {
            get { return (Level == 2); }
        }

        /// <summary>
        /// Joins names from the root down with backslashes; a root whose Name is null or empty
        /// contributes nothing, so names Dlg and Tab under an unnamed root give "Dlg\Tab".
        /// </summary>
        public string FullPath
        {
            get
            {
                string path = "";

                SpotPartsTree parent = this.Parent;

                if (parent != null)
                {
                    path = parent.FullPath;

                    if (!string.IsNullOrEmpty(path))
                    {
                        path += "\\";
                    }
                }

                return (path + this.Name);
            }
        }

        /// <summary>
        /// Collects names from this node up to, but not including, the root, then drops the first
        /// three (dialog, tab, list) and joins the rest; e.g. the path Dlg, Tab, List, F1, F2 gives
        /// "F1\F2", and nodes at level 3 or above give "".
        /// </summary>
        public string FolderPath
        {
            get
            {
                List<string> pathList = new List<string>();

                SpotPartsTree parent1 = this;
                if (this.Parent != null)
                {
                    SpotPartsTree parent2 = this.Parent;
                    do
                    {
                        pathList.Insert(0, parent1.Name);

                        parent1 = parent2;
                        parent2 = parent1.Parent;
                    }
                    while (parent2 != null);
                }

                string path = "";
                for (int index = 3; index < pathList.Count; index++)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        path += "\\";
                    }
                    path += pathList[index];
                }

                return path;
            }
        }

        /// <summary>
        /// Prefers IconID, falls back to CmdID, and lower-cases the result with the invariant
        /// culture so "ABC" and "abc" give the same key; both empty gives "".
        /// </summary>
        public string IconKey
        {
            get
            {
                string key = "";
                if ( !string.IsNullOrEmpty(IconID) )
                {
                    key = this.IconID;
                }
                else
                if ( !string.IsNullOrEmpty(CmdID) )
                {
                    key = this.CmdID;
                }
                key = key.ToLowerInvariant();
                return key;
            }
        }

        /// <summary>
        /// True for nodes carrying a command other than the user-parts tab marker, the same test
        /// LoadMoveElectric uses to choose its insertion point.
        /// </summary>
        public bool IsCmdTree
        {
            get { return (!string.IsNullOrEmpty(CmdID) && CmdID != "TabUserParts"); }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Visits children before this node's own items and keeps the first tree registered per
        /// FolderFullID, so when several trees hold user-parts items with the same FolderFullID,
        /// the one reached first in this depth-first order wins.
        /// </summary>
        private void GetUserPartsTreeChild(Dictionary<string, SpotPartsTree> userPartsTree)
        {
            // foreach over a tree works through the public GetEnumerator, which enumerates the
            // child list, so children must not be added or removed inside such loops.
            foreach ( SpotPartsTree tree in this )
            {
                tree.GetUserPartsTreeChild(userPartsTree);
            }
            for ( int i = 0; i < this.TreeItemCount; i++ )
            {
                SpotPartsTreeItem item = treeItems[i];
                if ( item.IsUserParts && !userPartsTree.ContainsKey(item.FolderFullID) )
                {
                    userPartsTree[item.FolderFullID] = this;
                }
            }
        }

        /// <summary>
        /// Does not detach tree from a previous parent or check for a duplicate name; Append does
        /// both.
        /// </summary>
        public void Add(SpotPartsTree tree)
        {
            nodes.Add(tree);
            tree.Parent = this;
        }

        public void Insert(int index, SpotPartsTree tree)
        {
            nodes.Insert(index, tree);
            tree.Parent = this;
        }

        /// <summary>
        /// Moves tree under this node: it is first removed from its old parent, and if a different
        /// child already has the same name the two are merged instead of adding a second entry.
        /// </summary>
        public void Append(SpotPartsTree tree)
        {
            {
                SpotPartsTree parent = tree.Parent;

                if (parent != null)
                {
                    parent.Remove(tree);
                }
            }

            SpotPartsTree item = null;

            {
                // Only the first same-named child is taken; names compare with ordinal,
                // case-sensitive string equality.
                foreach (SpotPartsTree foundTree in this)
                {
                    if (foundTree != tree && foundTree.Name == tree.Name)
                    {
                        item = foundTree;
                        break;
                    }
                }
            }

            if (item != null)
            {
                // Copies the children into an array first because each recursive Append removes
                // the child from tree.nodes, which would shift indices in a live loop; the
                // recursion also merges grandchildren whose names already exist under item.
                SpotPartsTree[] treeArray = tree.nodes.ToArray();
                for (int childIndex = 0; childIndex < treeArray.Length; ++childIndex)
                {
                    SpotPartsTree tree2 = treeArray[childIndex];

                    item.Append(tree2);
                }

                // Items are re-parented to item, but tree.treeItems keeps holding the same
                // references.
                for (int itemIndex = 0; itemIndex < tree.TreeItemCount; ++itemIndex)
                {
                    SpotPartsTreeItem treeItem = tree.treeItems[itemIndex];

                    item.treeItems.Add(treeItem);
                    treeItem.Parent = item;
                }

                // The merged node keeps its own CmdID unless it had none, but its IconID is always
                // replaced by tree's, even when tree's IconID is empty.
                if (string.IsNullOrEmpty(item.CmdID))
                {
                    item.CmdID = tree.CmdID;
                }

                item.IconID = tree.IconID;
            }
            else
            {
                this.nodes.Add(tree);
            }

            // Runs in both branches, so after a merge tree has this node as Parent even though
            // item, not tree, is the child that holds its content.
            tree.Parent = this;
        }

        /// <summary>
        /// Returns an existing child of that name unchanged, or attaches a new one; a node from
        /// CreateByName has a null Parent only when it is new, which is how the two cases are told
        /// apart.
        /// </summary>
        public SpotPartsTree AddByName(string name)
        {
            SpotPartsTree tree = CreateByName(name);
            if ( tree != null && tree.Parent == null )
            {
                nodes.Add(tree);
                tree.Parent = this;
            }
            return tree;
        }

        /// <summary>
        /// Does not attach the new node; an existing child is returned as is, so callers can test
        /// Parent to see which case occurred.
        /// </summary>
        public SpotPartsTree CreateByName(string name)
        {
            SpotPartsTree retTree = null;
            foreach ( SpotPartsTree tree2 in this )
            {
                if ( tree2.Name == name )
                {
                    retTree = tree2;
                    break;
                }
            }
            if ( retTree == null )
            {
                retTree = new SpotPartsTree();
                retTree.Name = name;
            }
            return retTree;
        }

        /// <summary>
        /// Removes the first entry that is the same object (reference equality), leaves tree.Parent
        /// unchanged, and does nothing when tree is not a child.
        /// </summary>
        public void Remove(SpotPartsTree tree)
        {
            for ( int i = 0; i < nodes.Count; i++ )
            {
                if ( nodes[i] == tree )
                {
                    nodes.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Empties both lists without clearing Parent on the removed children or items.
        /// </summary>
        public void Clear()
        {
            nodes.Clear();
            treeItems.Clear();
        }

        /// <summary>
        /// Direct children only, first match by ordinal equality; FindTreeByFullName chains this
        /// call for deeper lookups.
        /// </summary>
        public SpotPartsTree FindTreeByName(string findName)
        {
            if ( nodes != null )
            {
                for ( int i = 0; i < nodes.Count; i++ )
                {
                    SpotPartsTree tree = nodes[i];
                    if ( tree.Name == findName )
                    {
                        return tree;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks down one level per backslash-separated segment, starting from this node's
        /// children; e.g. "Dlg\Tab" finds child Dlg, then its child Tab, and any missing segment
        /// yields null. The text is relative to this node, so it does not start with this node's
        /// own name.
        /// </summary>
        public SpotPartsTree FindTreeByFullName(string findName)
        {
            if ( findName == null )
            {
                return null;
            }
            string[] strArray = findName.Split(new char[] { '\\' });
            SpotPartsTree tree = this;
            for ( int i = 0; i < strArray.Length; i++ )
            {
                tree = tree.FindTreeByName(strArray[i]);
                if ( tree == null )
                {
                    break;
                }
            }
            return tree;
        }

        /// <summary>
        /// Same walk with the segments already split; an empty array returns null, and a call with
        /// one string argument binds to the string overload because C# prefers the non-expanded
        /// params form.
        /// </summary>
        public SpotPartsTree FindTreeByFullName(params string[] findNames)
        {
            if ( findNames == null )
            {
                return null;
            }
            int nameCount = findNames.Length;
            if ( nameCount == 0 )
            {
                return null;
            }
            SpotPartsTree tree = this;
            for ( int i = 0; i < nameCount; i++ )
            {
                tree = tree.FindTreeByName(findNames[i]);
                if ( tree == null )
                {
                    break;
                }
            }
            return tree;
        }

        /// <summary>
        /// Checks this node and then its direct children only; null or empty IDs never match, even
        /// against nodes whose CmdID is also empty.
        /// </summary>
        public SpotPartsTree FindTreeByCmdID(string findID)
        {
            if ( string.IsNullOrEmpty(findID) )
            {
                return null;
            }
            else
            if ( CmdID == findID )
            {
                return this;
            }
            for ( int i = 0; i < nodes.Count; i++ )
            {
                SpotPartsTree tree = nodes[i];
                if ( tree.CmdID == findID )
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first pre-order search of the whole subtree, returning the first node whose CmdID
        /// matches; LoadMoveElectric uses the shallow form instead.
        /// </summary>
        public SpotPartsTree FindTreeByCmdIDAll(string findID)
        {
            if ( string.IsNullOrEmpty(findID) )
            {
                return null;
            }
            else
            if ( CmdID == findID )
            {
                return this;
            }
            for ( int i = 0; i < nodes.Count; i++ )
            {
                SpotPartsTree tree = nodes[i].FindTreeByCmdIDAll(findID);
                if ( tree != null )
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Shallow form: this node, then its direct children, with null or empty IDs never
        /// matching.
        /// </summary>
        public SpotPartsTree FindTreeByTreeID(string findID)
        {
            if ( string.IsNullOrEmpty(findID) )
            {
                return null;
            }
            else
            if ( TreeID == findID )
            {
                return this;
            }
            for ( int i = 0; i < nodes.Count; i++ )
            {
                SpotPartsTree tree = nodes[i];
                if ( tree.TreeID == findID )
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive form; each node gets a fresh TreeID at construction, so a match is unique
        /// unless Copy has duplicated an ID.
        /// </summary>
        public SpotPartsTree FindTreeByTreeIDAll(string findID)
        {
            if ( string.IsNullOrEmpty(findID) )
            {
                return null;
            }

            if ( TreeID == findID )
            {
                return this;
            }

            for ( int i = 0; i < nodes.Count; i++ )
            {
                SpotPartsTree tree = nodes[i].FindTreeByTreeIDAll(findID);
                if ( tree != null )
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// SupportID search over this node and its direct children, with the same empty-ID rule as
        /// FindTreeByCmdID.
        /// </summary>
        public SpotPartsTree FindTreeBySupportID(string findID)
        {
            if ( string.IsNullOrEmpty(findID) )
            {
                return null;
            }
            else
            if ( SupportID == findID )
            {
                return this;
            }
            for ( int i = 0; i < nodes.Count; i++ )
            {
                SpotPartsTree tree = nodes[i];
                if ( tree.SupportID == findID )
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive SupportID search in depth-first pre-order, returning the first match.
        /// </summary>
        public SpotPartsTree FindTreeBySupportIDAll(string findID)
        {
            if ( string.IsNullOrEmpty(findID) )
            {
                return null;
            }
            else
            if ( SupportID == findID )
            {
                return this;
            }
            for ( int i = 0; i < nodes.Count; i++ )
            {
                SpotPartsTree tree = nodes[i].FindTreeBySupportIDAll(findID);
                if ( tree != null )
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by TreeID, so a node made by Copy from a child is found at that child's
        /// position; returns -1 for null or no match.
        /// </summary>
        public int FindTreeIndex(SpotPartsTree tree)
        {
            if ( tree == null )
            {
                return -1;
            }
            for ( int i = 0; i < nodes.Count; i++ )
            {
                string treeID = tree.TreeID;
                if ( nodes[i].TreeID == treeID )
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches only this node's own items, returning the first whose PartsID passes
        /// IsEqualFolder against partsID; children are not searched.
        /// </summary>
        public SpotPartsTreeItem FindTreeItem(PartsID partsID)
        {
            SpotPartsTreeItem item = null;
            for ( int i = 0; i < this.TreeItemCount; i++ )
            {
                SpotPartsTreeItem item2 = treeItems[i];
                if ( item2.PartsID.IsEqualFolder(partsID) )
                {
                    item = item2;
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// Wraps fullID in a PartsID and delegates to the PartsID overload.
        /// </summary>
        public SpotPartsTreeItem FindTreeItem(string fullID)
        {
            PartsID partsID = new PartsID(fullID);
            return FindTreeItem(partsID);
        }

        /// <summary>
        /// Checks its own items before descending, so a match on this node beats one on a child;
        /// children are then searched depth-first in order.
        /// </summary>
        public SpotPartsTreeItem FindTreeItemAll(PartsID partsID)
        {
            SpotPartsTreeItem item = null;
            for ( int i = 0; i < this.TreeItemCount; i++ )
            {
                SpotPartsTreeItem item2 = treeItems[i];
                if ( item2.PartsID.IsEqualFolder(partsID) )
                {
                    item = item2;
                    break;
                }
            }
            if ( item != null )
            {
                return item;
            }
            for ( int j = 0; j < nodes.Count; j++ )
            {
                SpotPartsTreeItem item3 = nodes[j].FindTreeItemAll(partsID);
                if ( item3 != null )
                {
                    return item3;
                }
            }
            return null;
        }

        public SpotPartsTreeItem FindTreeItemAll(string fullID)
        {
            PartsID partsID = new PartsID(fullID);
            return FindTreeItemAll(partsID);
        }

        /// <summary>
        /// Position among this node's items of the first item matching treeItem's PartsID through
        /// IsEqualFolder, not by reference; -1 for null or no match.
        /// </summary>
        public int FindTreeItemIndex(SpotPartsTreeItem treeItem)
        {
            if ( treeItem == null )
            {
                return -1;
            }
            for ( int i = 0; i < this.TreeItemCount; i++ )
            {
                SpotPartsTreeItem item = treeItems[i];
                if ( item.PartsID.IsEqualFolder(treeItem.PartsID) )
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends without the duplicate check that the XML load path applies.
        /// </summary>
        public void AddTreeItem(SpotPartsTreeItem item)
        {
            treeItems.Add(item);
            item.Parent = this;
        }

        public void InsertTreeItem(int index, SpotPartsTreeItem item)
        {
            treeItems.Insert(index, item);
            item.Parent = this;
        }

        /// <summary>
        /// Removes only the first item that passes IsEqualFolder; the removed item's Parent is left
        /// as is.
        /// </summary>
        public void RemoveTreeItem(PartsID partsID)
        {
            for ( int i = 0; i < treeItems.Count; i++ )
            {
                if ( treeItems[i].PartsID.IsEqualFolder(partsID) )
                {
                    treeItems.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Goes through PartsID, so it can remove a different item object that passes the same
        /// folder test.
        /// </summary>
        public void RemoveTreeItem(SpotPartsTreeItem item)
        {
            RemoveTreeItem(item.PartsID);
        }

        /// <summary>
        /// Post-order prune: each child first prunes its own subtree and reports whether it now
        /// holds no items; emptied children are removed here, with i-- so the child shifted into
        /// slot i is not skipped. Returns true when nothing at or below this node holds an item,
        /// which leaves removal of this node to its caller.
        /// </summary>
        public bool RemoveTreeNodeByNonTreeItem()
        {
            for ( int i = 0; i < Count; i++ )
            {
                if ( nodes[i].RemoveTreeNodeByNonTreeItem() )
                {
                    Remove(nodes[i]);
                    i--;
                }
            }

            return !this.ExistTreeItem();
        }

        /// <summary>
        /// Prunes item-less branches below the tab found at tabName, then deletes the icon files of
        /// removed children unless a surviving direct child of the tab still uses the same IconID.
        /// </summary>
        public void RemoveTreeNodeByNonTreeItem(string tabName, string path)
        {
            SpotPartsTree tree = this.FindTreeByFullName(tabName);
            if ( tree != null )
            {
                // Collects the IconID of each removed child once.
                List<string> iconList = new List<string>();
                for ( int i = 0; i < tree.Count; i++ )
                {
                    if ( tree.nodes[i].RemoveTreeNodeByNonTreeItem() )
                    {
                        if ( !iconList.Contains(tree.nodes[i].IconID) )
                        {
                            iconList.Add(tree.nodes[i].IconID);
                        }
                        tree.Remove(tree.nodes[i]);
                        i--;
                    }
                }

                // Only direct children of the tab are checked for a shared IconID; deeper
                // survivors are not consulted.
                for ( int k = 0; k < tree.Count; ++k )
                {
                    SpotPartsTree tree2 = tree.nodes[k];

                    iconList.Remove(tree2.IconID);
                }

                for ( int j = 0; j < iconList.Count; j++ )
                {
                    DeleteIcon(path, iconList[j]);
                }
            }
        }

        /// <summary>
        /// path is concatenated directly, so it must end with a separator; e.g. path "data\" and
        /// iconID "abc" delete "data\Icon\abc.png" and "data\Icon\abc_s.png". Any exception is
        /// swallowed, and if the first delete throws, the second is not attempted.
        /// </summary>
        public void DeleteIcon(string path, string iconID)
        {
            string targetPath = path + "Icon\\";

            try
            {
                string targetName = iconID + ".png";
                System.IO.File.Delete(targetPath + targetName);

                targetName = iconID + "_s.png";
                System.IO.File.Delete(targetPath + targetName);
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// True when this node or any descendant has at least one item; stops at the first hit.
        /// </summary>
        public bool ExistTreeItem()
        {
            if ( treeItems.Count > 0 )
            {
                return true;
            }
            for ( int i = 0; i < Count; i++ )
            {
                if ( nodes[i].ExistTreeItem() )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like ExistTreeItem, but only items whose IsUserParts is true count.
        /// </summary>
        public bool ExistUserParts()
        {
            if ( treeItems.Count > 0 )
            {
                for ( int k = 0; k < treeItems.Count; k++ )
                {
                    if ( treeItems[k].IsUserParts )
                    {
                        return true;
                    }
                }
            }
            for ( int j = 0; j < this.Count; j++ )
            {
                if ( nodes[j].ExistUserParts() )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each FolderFullID of user-parts items to the tree holding them; the map is empty
        /// when there are none.
        /// </summary>
        public Dictionary<string, SpotPartsTree> GetUserPartsTree()
        {
            Dictionary<string, SpotPartsTree> dictionary = new Dictionary<string, SpotPartsTree>();
            GetUserPartsTreeChild(dictionary);
            return dictionary;
        }

        /// <summary>
        /// Builds the path from the level-1 ancestor down to this node, inserting at the front
        /// while climbing; the root is left out, so the length equals Level. E.g. with root R,
        /// child A and grandchild B, B yields [A, B] and R yields an empty array.
        /// </summary>
        public SpotPartsTree[] GetTreeArray()
        {
            List<SpotPartsTree> treeList = new List<SpotPartsTree>();

            SpotPartsTree tree = this;
            if (this.Parent != null)
            {
                SpotPartsTree spotPartsTree = this.Parent;
                do
                {
                    treeList.Insert(0, tree);

                    tree = spotPartsTree;
                    spotPartsTree = tree.Parent;
                }
                while (spotPartsTree != null);
            }

            return treeList.ToArray();
        }

        /// <summary>
        /// Same climb as GetTreeArray but collecting names, so element i is the Name at level i +
        /// 1.
        /// </summary>
        public string[] GetTreeNameArray()
        {
            List<string> textList = new List<string>();

            SpotPartsTree tree = this;
            if (this.Parent != null)
            {
                SpotPartsTree spotPartsTree = this.Parent;
                do
                {
                    textList.Insert(0, tree.Name);

                    tree = spotPartsTree;
                    spotPartsTree = tree.Parent;
                }
                while (spotPartsTree != null);
            }

            return textList.ToArray();
        }

        /// <summary>
        /// Direct children only, in child order.
        /// </summary>
        public string[] GetChildNames()
        {
            List<string> textList = new List<string>();
            foreach ( SpotPartsTree partsTree in this )
            {
                textList.Add(partsTree.Name);
            }

            return textList.ToArray();
        }

        /// <summary>
        /// Tries name, then name(2), name(3) and so on up to name(999) against the direct
        /// children's names, returning the first unused one; e.g. with children "A" and "A(2)", "A"
        /// gives "A(3)". If all 999 candidates are taken, the input name is returned unchanged.
        /// </summary>
        public string GetUniqueName(string name)
        {
            StringCollection names = new StringCollection();
            names.AddRange(GetChildNames());
            for ( int i = 1; i < 1000; i++ )
            {
                string str = name;
                if ( i > 1 )
                {
                    str = name + "(" + i + ")";
                }
                if ( !names.Contains(str) )
                {
                    name = str;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// True when FullPath equals path or lies below it; appending the separator before
        /// StartsWith stops "Dlg\Tab" from matching "Dlg\Ta". An empty FullPath never matches.
        /// </summary>
        public bool IsStartsWithPath(string path)
        {
            string fullPath = this.FullPath;
            if ( string.IsNullOrEmpty(fullPath) )
            {
                return false;
            }
            else
            if ( fullPath == path )
            {
                return true;
            }
            return fullPath.StartsWith(path + "\\");
        }

        /// <summary>
        /// Exact FullPath comparison; an empty FullPath, as on an unnamed root, never matches, not
        /// even an empty path.
        /// </summary>
        public bool IsEqualFullPath(string path)
        {
            return ( 
                string.IsNullOrEmpty(this.FullPath) == false && 
                this.FullPath == path 
            );
        }

        /// <summary>
        /// Locked when the list-level node on this node's path, possibly this node itself, has a
        /// non-empty CtrlType other than "Tree"; nodes above level 3 are never locked. The three
        /// dialog names listed below override this and are always unlocked.
        /// </summary>
        public bool IsEditLock()
        {
            bool lockReg = false;
            SpotPartsTree treeList = this.ParentTreeList;
            if ( treeList != null )
            {
                if ( treeList.CtrlType != "Tree" )
                {
                    lockReg = ( 
                        string.IsNullOrEmpty(treeList.CtrlType) == false || 
                        lockReg 
                    );
                }
            }
            SpotPartsTree dialog = this.ParentTreeDialog;
            if ( dialog != null )
            {
                if ( dialog.Name == "汎用記号[部材]" || dialog.Name == "単線記号[部材]" || dialog.Name == "電気単線記号[部材]" )
                {
                    lockReg = false;
                }
            }
            return lockReg;
        }

        /// <summary>
        /// A level-2 node counts as the user-parts tab when its CmdID is the marker "TabUserParts"
        /// or is empty.
        /// </summary>
        public bool IsUserPartsTab()
        {
            return (
                Level == 2 && 
                ( 
                    ( CmdID == "TabUserParts" ) || 
                    string.IsNullOrEmpty(CmdID) 
                )
            );
        }

        /// <summary>
        /// Copies the scalar fields, TreeID included, but not Parent, children or items, so the
        /// target keeps its place in its own tree.
        /// </summary>
        public void Copy(SpotPartsTree @base)
        {
            Name = @base.Name;
            CtrlType = @base.CtrlType;
            CtrlGroup = @base.CtrlGroup;
            CtrlClass = @base.CtrlClass;
            CmdID = @base.CmdID;
            IconID = @base.IconID;
            TreeID = @base.TreeID;
            SubKey = @base.SubKey;
            SupportID = @base.SupportID;
            FablicateDbFlag = @base.FablicateDbFlag;
            LayerName = @base.LayerName;
        }

        /// <summary>
        /// Enumerates child trees only; items are reached through get_TreeItem and TreeItemCount.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        /// <summary>
        /// Walks up to the nearest node with a non-empty LayerName, so children inherit the layer
        /// of the closest ancestor that sets one; returns "" when none does.
        /// </summary>
        public string GetDefaultLayerName()
        {
            if ( string.IsNullOrEmpty(LayerName) == false )
            {
                return LayerName;
            }
            SpotPartsTree parent = Parent;
            if ( parent == null )
            {
                return "";
            }
            return parent.GetDefaultLayerName();
        }

        /// <summary>
        /// Merges the file into the current content rather than replacing it. A missing file, a
        /// parse error or any exception counts as failure, and the backup under TreeBackup is then
        /// tried once; passing false on that retry stops further fallbacks.
        /// </summary>
        private bool Load(string fileName, bool isEnabledTryBackup)
        {
            bool success = false;
            try
            {
                if (File.Exists(fileName))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // With XmlResolver cleared, XmlDocument does not fetch external DTDs or
                    // entities while loading.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(fileName);
                    if (xmlDocument.DocumentElement != null)
                    {
                        success = Load(xmlDocument.DocumentElement);
                    }
                    // Runs even when the document had no root element, and runs again on every
                    // load into the same tree.
                    this.LoadMoveElectric();
                }
            }
            catch (Exception)
            {
                success = false;
            }
            if (!success && isEnabledTryBackup)
            {
                string backupName = this.GetBackupFileName(fileName);
                return this.Load(backupName, false);
            }
            return success;
        }

        /// <summary>
        /// Public entry point; it always allows the single backup retry.
        /// </summary>
        public bool Load(string fileName)
        {
            return Load(fileName, true);
        }

        /// <summary>
        /// Reads direct child elements only: SpotPartsTree elements become child trees and recurse,
        /// SpotPartsTreeItem elements become items, and other elements and node kinds are skipped.
        /// Returns true for any non-null element.
        /// </summary>
        private bool Load(XmlElement xml)
        {
            if (xml == null)
            {
                return false;
            }

            foreach ( XmlNode childNode in xml.ChildNodes )
            {
                XmlElement childElement = childNode as XmlElement;
                if (childElement == null)
                {
                    continue;
                }

                string str2;

                string childTagName = "SpotPartsTree";

                if (childElement.Name == childTagName)
                {
                    // GetAttribute returns an empty string for an absent attribute, so missing
                    // attributes become empty fields, not null.
                    str2 = childElement.GetAttribute("Name");

                    SpotPartsTree tree = null;
                    // An existing child with this name is reused and only its contents are merged;
                    // its attributes are not refreshed from the file. The lookup compares the
                    // attribute text as read, before the backslash replacement below.
                    foreach ( SpotPartsTree partsTree in this.nodes )
                    {
                        if ( partsTree.Name == str2 )
                        {
                            tree = partsTree;
                            break;
                        }
                    }

                    if ( tree == null )
                    {
                        SpotPartsTree tree2 = new SpotPartsTree();

                        string name = childElement.GetAttribute("Name");
                        tree2.Name = name;
                        // An empty name becomes a full-width space and backslashes become a
                        // full-width character, so names loaded here never produce an empty
                        // segment or an extra separator in FullPath and FindTreeByFullName.
                        if ( string.IsNullOrEmpty(name) )
                        {
                            tree2.Name = "　";
                        }
                        else
                        {
                            tree2.Name = tree2.Name.Replace("\\", "￥");
                        }

                        tree2.LayerName = childElement.GetAttribute("LayerName");
                        tree2.CtrlType = childElement.GetAttribute("CtrlType");
                        tree2.CtrlGroup = childElement.GetAttribute("CtrlGroup");
                        tree2.CtrlClass = childElement.GetAttribute("CtrlClass");
                        tree2.CmdID = childElement.GetAttribute("CmdID");
                        tree2.SubKey = childElement.GetAttribute("SubKey");
                        tree2.IconID = childElement.GetAttribute("IconID");
                        tree2.SupportID = childElement.GetAttribute("SupportID");

                        string fablicateDb = childElement.GetAttribute("FablicateDbFlag");
                        if (string.IsNullOrEmpty(fablicateDb) == false)
                        {
                            tree2.FablicateDbFlag = (FablicateDbFlags)StringConvert.ToUInt16(fablicateDb);
                        }
                        else
                        {
                            tree2.FablicateDbFlag = FablicateDbFlags.NONE_DB;
                        }

                        // Children are loaded before this node is attached; Add then sets Parent,
                        // so Level and the path properties of the new subtree are only complete
                        // once it has been added.
                        tree2.Load(childElement);

                        Add(tree2);
                    }
                    else
                    {
                        tree.Load(childElement);
                    }
                }
                else
                {
                    string str7 = "SpotPartsTreeItem";

                    if (childElement.Name == str7)
                    {
                        string str5 = childElement.GetAttribute("SheetID");
                        string str4 = childElement.GetAttribute("FolderID");

                        // Items are matched on the SheetID and FolderID attributes; a match keeps
                        // the existing item and ignores the element.
                        SpotPartsTreeItem treeItem = null;

                        for (int j = 0; j < this.TreeItemCount; j++)
                        {
                            SpotPartsTreeItem treeItem2 = get_TreeItem(j);
                            if (treeItem2.SheetID == str5 && treeItem2.FolderID == str4)
                            {
                                treeItem = treeItem2;
                                break;
                            }
                        }

                        if (treeItem == null)
                        {
                            SpotPartsTreeItem treeItem3 = new SpotPartsTreeItem();
                            // The new item reads its own fields from the element, and AddTreeItem
                            // then sets its Parent.
                            treeItem3.Load(childElement);

                            this.AddTreeItem(treeItem3);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// If top-level children named name1 and name2 both exist and name1 has a direct child with
        /// CmdID TabElectric, that child moves under name2, right after name2's last child whose
        /// CmdID is non-empty and not TabUserParts. E.g. children [X, Y, U] with U the user-parts
        /// tab: the scan stops at Y (index 1) and inserts at 2, before U. With no such child it
        /// goes to index 0. The do/while(false) only gives break a way out.
        /// </summary>
        private void LoadMoveElectric()
        {
            string cmdID = "TabElectric";

            string name1 = "電気[部材]";
            string name2 = "機器･器具[部材]";

            SpotPartsTree electricRoot = this.FindTreeByName(name1);
            SpotPartsTree otherRoot = this.FindTreeByName(name2);

            do
            {
                if ( (electricRoot != null) && (otherRoot != null) )
                {
                    SpotPartsTree electricTree = electricRoot.FindTreeByCmdID(cmdID);
                    if ( electricTree == null )
                    {
                        break;
                    }

                    electricRoot.Remove(electricTree);

                    int index = otherRoot.Count - 1;
                    if ( index >= 0 )
                    {
                        SpotPartsTree otherTree;
                        do
                        {
                            otherTree = otherRoot.nodes[index];

                            if ( otherTree != null )
                            {
                                if ( string.IsNullOrEmpty(otherTree.CmdID) == false && otherTree.CmdID != "TabUserParts" )
                                {
                                     break;
                                }
                            }

                            --index;
                        }
                        while ( index >= 0 );
                    }

                    // Writes to nodes directly rather than through Insert; the next line sets
                    // Parent to the same effect.
                    otherRoot.nodes.Insert(index + 1, electricTree);
                    electricTree.Parent = otherRoot;
                }
            }
            while ( false );
        }

        /// <summary>
        /// Writes the whole tree under the document element from Xml.CreateXmlDocument; the file is
        /// written even if that element is missing, and exceptions from XmlDocument.Save reach the
        /// caller. The result reports only the serialization, not the backup step.
        /// </summary>
        public bool Save(string fileName, bool isCopyBackup)
        {
            bool success = false;

            XmlDocument xmlDocument = Xml.CreateXmlDocument();
            if (xmlDocument != null)
            {
                if (xmlDocument.DocumentElement != null)
                {
                    success = Save(xmlDocument, xmlDocument.DocumentElement, 0);
                }

                xmlDocument.Save(fileName);
            }

            // The backup is refreshed only after a fresh tree reloads the written file without
            // backup fallback, so a file that fails to parse never overwrites the last good copy;
            // the copy goes to the same TreeBackup path that Load falls back to. Failures here are
            // swallowed.
            if (isCopyBackup && System.IO.File.Exists(fileName))
            {
                string path;
                string backupName;

                SpotPartsTree dialogTree = new SpotPartsTree();

                try
                {
                    // 読み込みのチェック
                    if (dialogTree.Load(fileName, false))
                    {
                        path = System.IO.Path.GetDirectoryName(fileName);
                        path += "\\TreeBackup";

                        backupName = "\\";
                        backupName = path + backupName + System.IO.Path.GetFileNameWithoutExtension(fileName);
                        backupName += System.IO.Path.GetExtension(fileName);
                        try
                        {
                            if (System.IO.Directory.Exists(path) == false)
                            {
                                System.IO.Directory.CreateDirectory(path);
                            }
    
                            System.IO.File.Copy(fileName, backupName, true);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return success;
        }

        public bool Save(string fileName)
        {
            return Save(fileName, false);
        }

        /// <summary>
        /// Writes the child trees first, each followed recursively by its own subtree, then this
        /// node's items, so SpotPartsTree elements precede SpotPartsTreeItem elements under each
        /// parent. Empty attributes are omitted except Name. New elements take the parent's
        /// namespace URI so they stay in the document's namespace.
        /// </summary>
        private bool Save(XmlDocument doc, XmlElement xml, int level)
        {
            if ( xml == null )
            {
                return false;
            }

            foreach ( SpotPartsTree tree in this )
            {
                string tagName = "SpotPartsTree";

                XmlElement xmlElement = doc.CreateElement(tagName, xml.NamespaceURI);

                xmlElement.SetAttribute("Name", tree.Name);
                if ( string.IsNullOrEmpty(tree.LayerName) == false )
                {
                    xmlElement.SetAttribute("LayerName", tree.LayerName);
                }
                if ( string.IsNullOrEmpty(tree.CtrlType) == false )
                {
                    xmlElement.SetAttribute("CtrlType", tree.CtrlType);
                }
                if ( string.IsNullOrEmpty(tree.CtrlGroup) == false )
                {
                    xmlElement.SetAttribute("CtrlGroup", tree.CtrlGroup);
                }
                if ( string.IsNullOrEmpty(tree.CtrlClass) == false )
                {
                    xmlElement.SetAttribute("CtrlClass", tree.CtrlClass);
                }
                if ( string.IsNullOrEmpty(tree.CmdID) == false )
                {
                    xmlElement.SetAttribute("CmdID", tree.CmdID);
                }
                if ( string.IsNullOrEmpty(tree.SubKey) == false )
                {
                    xmlElement.SetAttribute("SubKey", tree.SubKey);
                }
                if ( string.IsNullOrEmpty(tree.IconID) == false )
                {
                    xmlElement.SetAttribute("IconID", tree.IconID);
                }
                if ( string.IsNullOrEmpty(tree.SupportID) == false )
                {
                    xmlElement.SetAttribute("SupportID", tree.SupportID);
                }

                // Zero flags write no attribute; Load maps the missing attribute back to NONE_DB.
                if ( (ushort)tree.FablicateDbFlag != 0 )
                {
                    ushort fablicateDbFlag = (ushort)tree.FablicateDbFlag;
                    string name = "FablicateDbFlag";
                    xmlElement.SetAttribute(name, fablicateDbFlag.ToString());
                }

                xml.AppendChild(xmlElement);

                tree.Save(doc, xmlElement, level + 1);
            }

            for ( int i = 0; i < this.TreeItemCount; i++ )
            {
                string elementName = "SpotPartsTreeItem";

                XmlElement xmlElement = doc.CreateElement(elementName, xml.NamespaceURI);

                xml.AppendChild(xmlElement);

                SpotPartsTreeItem treeItem = treeItems[i];

                treeItem.Save(doc, xmlElement);
            }

            return true;
        }

        /// <summary>
        /// E.g. "dir\tree.xml" becomes "dir\TreeBackup\tree.xml"; Save builds the same path inline.
        /// </summary>
        private string GetBackupFileName(string fileName)
        {
            string path = System.IO.Path.GetDirectoryName(fileName);

            path += "\\TreeBackup";

            string str2 = "\\";
            path += str2 + System.IO.Path.GetFileNameWithoutExtension(fileName);
            return (path + System.IO.Path.GetExtension(fileName));
        }

        /// <summary>
        /// Creates the TreeBackup folder as needed and copies without overwrite, so an existing
        /// backup makes File.Copy throw and this method return false.
        /// </summary>
        private bool CopyBackupFile(string fileName)
        {
            string backupName = GetBackupFileName(fileName);

            try
            {
                string path = System.IO.Path.GetDirectoryName(backupName);

                if ( System.IO.Directory.Exists(path) == false )
                {
                    Directory.CreateDirectory(path);
                }

                System.IO.File.Copy(fileName, backupName);
            }
            catch ( Exception )
            {
                return false;
            }

            return true;
        }
    }
}
