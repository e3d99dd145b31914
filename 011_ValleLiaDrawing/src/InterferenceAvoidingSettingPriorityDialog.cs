/*
 * Builds the dialog that sets which purposes interference avoiding leaves unchecked and the
 * priority order of route materials. The constructor reads material folders from the parts tree
 * into a list of "folder\name" strings. That list is the one source for both the initial order of
 * the priority list box and the comparison order of its items. It must be filled before the order
 * property is first set, and that setter is called at the end of the constructor. The purpose tree
 * is filled once from the application's purpose list, with every node checked, and the two public
 * properties then read or overwrite those check states and the list order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 優先配管経路設定ダイアログです。
    /// </summary>
    public partial class InterferenceAvoidingSettingPriorityDialog : Form
    {
        #region -------------------------------------------------------------> 現場展開転送分
        /// <summary>
        /// One row of the priority list box: a material name paired with its short folder label,
        /// sortable by its position in the shared order list.
        /// </summary>
        private class MaterialItem : IComparable
        {
            /// <summary>
            /// Holds the dialog's own order list, which the constructor passes in, so every item
            /// compares against the same order.
            /// </summary>
            private List<string> materialFullNameOrderForSort;
            public string Name;
            public string FolderName;
            public MaterialItem(List<string> materialFullNameOrderForSort, string name, string folderName)
            {
                this.materialFullNameOrderForSort = materialFullNameOrderForSort;
                this.Name = name;
                this.FolderName = folderName;
            }

            /// <summary>
            /// Uses the same backslash form as the entries in the order list, so it can be looked
            /// up there with IndexOf and used as the key in the setter's addedNames set.
            /// </summary>
            public string FullPath
            {
                get
                {
                    string assignment_temp = Name;
                    string return_temp = FolderName + "\\" + assignment_temp;
                    GC.KeepAlive(this);
                    return return_temp;
                }
            }

            /// <summary>
            /// Returns the other item's index minus this item's index. If this item is at 0 and the
            /// other at 3, the result is 3, so an item earlier in the order list compares as
            /// greater. A path not in the list has index -1, and a non-MaterialItem argument gives
            /// -1.
            /// </summary>
            public virtual int CompareTo(object x)
            {
                if (!(x is MaterialItem materialItem))
                {
                    return -1;
                }

                int index1 = materialFullNameOrderForSort.IndexOf(FullPath);
                int index2 = materialFullNameOrderForSort.IndexOf(materialItem.FullPath);
                GC.KeepAlive(this);
                return index2 - index1;
            }

            /// <summary>
            /// Display text in the list box joins folder and name with a full-width dash rather
            /// than the backslash used by FullPath.
            /// </summary>
            public override string ToString()
            {
                string assignment_temp = Name;
                string return_temp = FolderName + "－" + assignment_temp;
                GC.KeepAlive(this);
                return return_temp;
            }
        }
        #endregion ----------------------------------------------------------> 現場展開転送分

        /// <summary>
        /// Entries are "folder\name", where folder is one of 配管, ダクト or 電気.
        /// </summary>
        private List<string> materialFullNameOrderForSort;

        public InterferenceAvoidingSettingPriorityDialog()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            // Fixes the designer size as the smallest allowed size, then makes the borderless
            // designer form resizable.
            MinimumSize = Size;
            FormBorderStyle = FormBorderStyle.Sizable;

            // Roots whose child folders become selectable materials, in the order they appear in
            // the priority list.
            var folderPaths = new List<string>
            {
                "材料\\" + "配管材料",
                "材料\\" + "ダクト材料",
                "材料\\" + "電気材料",
 #region -------------------------------------------------------------> 現場展開転送分
                "材料\\" + "電気材料" + "\\" + "電気(3D)",
 #endregion ----------------------------------------------------------> 現場展開転送分
            };

            // Compared against each child's full path, so only these exact folders are left out.
            var excludeFolderPaths = new List<string>
            {
                "材料\\" + "ダクト材料" + "\\" + "円形ダクト",
                "材料\\" + "ダクト材料" + "\\" + "ダンボールダクト",
 #region -------------------------------------------------------------> 現場展開転送分
                "材料\\" + "電気材料" + "\\" + "電気(3D)",
                "材料\\" + "電気材料" + "\\" + "電気(3D)" + "\\" + "バスダクト",
 #endregion ----------------------------------------------------------> 現場展開転送分
                "材料\\" + "電気材料" + "\\"  + "配線",
                "材料\\" + "電気材料" + "\\"   + "器具",
            };

            #region -----------------------------------------------------------------> 現場展開追加分
            materialFullNameOrderForSort = new List<string>();
            foreach (string folderPath in folderPaths)
            {
                ValleLia.Tools.SpotPartsTree tree = Application.SpotPartsTreeSystem.FindTreeByFullName(folderPath);
                if (tree == null)
                {
                    continue;
                }
                // Each entry the folder tree enumerates is one material. The order in which
                // entries are visited here becomes the default list order.
                foreach (ValleLia.Tools.SpotPartsTree child in tree)
                {
                    if (excludeFolderPaths.Contains(child.FullPath))
                    {
                        continue;
                    }
                    string parentName = child.Parent.Name;
                    string folderName;
                    // Maps the parent folder to a short label. Any other parent, including 電気(3D),
                    // maps to 電気.
                    if (parentName == "配管材料")
                    {
                        folderName = "配管";
                    }
                    else if (parentName == "ダクト材料")
                    {
                        folderName = "ダクト";
                    }
                    else
                    {
                        folderName = "電気";
                    }

                    string name = child.Name;

                    materialFullNameOrderForSort.Add(folderName + "\\" + name);
                }
            }
            #endregion --------------------------------------------------------------> 現場展開追加分

            InitializePurposeTreeView();

            // Passing null fills the list box with every material in the default order.
            AvoidingRouteMaterialPriorityOrder = null;
        }

        /// <summary>
        /// The getter collects the names of unchecked leaves into a set, so a name that occurs
        /// under two categories appears once.
        /// </summary>
        public System.Collections.Generic.HashSet<string> AvoidingRouteUncheckPurposes
        {
            get
            {
                var temp = purposeTreeView.GetUnCheckedChildNames();
                System.Collections.Generic.HashSet<string> purposesNoChecked = new System.Collections.Generic.HashSet<string>();
                foreach (var s in temp)
                {
                    if (!purposesNoChecked.Contains(s))
                    {
                        purposesNoChecked.Add(s);
                    }
                }
                GC.KeepAlive(this);
                return purposesNoChecked;
            }
            set
            {
                // Leaves named in the set are unchecked and every other leaf checked; the folders
                // then follow their children.
                SetUncheckedLeaves(purposeTreeView.Nodes, value ?? new System.Collections.Generic.HashSet<string>());
            }
        }

        /// <summary>
        /// Works through the tree depth first. Children are set before their folder, so
        /// SetCheckBoxByChild sees the children's final states. Leaves are matched by node key,
        /// which is the purpose item's Name, not its display text.
        /// </summary>
        private void SetUncheckedLeaves(TreeNodeCollection nodes, System.Collections.Generic.HashSet<string> uncheckedNames)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Nodes.Count != 0)
                {
                    SetUncheckedLeaves(node.Nodes, uncheckedNames);
                    purposeTreeView.SetCheckBoxByChild(node);
                }
                else
                {
                    purposeTreeView.SetCheckBox(node, !uncheckedNames.Contains(node.Name));
                }
            }
        }

        #region -----------------------------------------------------------------> 現場展開追加分
        /// <summary>
        /// The getter returns bare names in the current list order, which the user may have
        /// changed, without folder labels.
        /// </summary>
        public List<string> AvoidingRouteMaterialPriorityOrder
        {
            get
            {
                System.Collections.Generic.List<string> result = new List<string>();
                foreach (MaterialItem materialItem in priorityRouteListBox.Items)
                {
                    result.Add(materialItem.Name);
                }

                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Requested names come first, in the order given. With an order list of 配管\A,
                // 電気\B, 配管\C and a value of C, X, the result is C, A, B, because X matches no
                // entry.
                priorityRouteListBox.Items.Clear();
                var addedNames = new HashSet<string>();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        MaterialItem materialItem = null;
                        foreach (var full in materialFullNameOrderForSort)
                        {
                            var fullNames = full.Split('\\');
                            if (fullNames.Length == 2 && item == fullNames[1] && !addedNames.Contains(full))
                            {
                                // Only the first match not yet added is used, so when the same name
                                // appears under two folders (for example in both 配管 and 電気), each
                                // occurrence in value takes the next folder in order.
                                materialItem = new MaterialItem(materialFullNameOrderForSort, fullNames[1], fullNames[0]);
                                break;
                            }
                        }
                        if (materialItem != null)
                        {
                            // A name given more times than it has folders is ignored beyond that.
                            priorityRouteListBox.Items.Add(materialItem);
                            if (!addedNames.Contains(materialItem.FullPath))
                            {
                                addedNames.Add(materialItem.FullPath);
                            }
                        }
                    }
                }
                // Appends every material not yet placed, in default order. Entries that do not
                // split into exactly two parts are skipped here as well as in the first pass.
                foreach (var item in materialFullNameOrderForSort)
                {
                    var fullNames = item.Split('\\');
                    if (fullNames.Length == 2)
                    {
                        var materialItem = new MaterialItem(materialFullNameOrderForSort, fullNames[1], fullNames[0]);
                        if (!addedNames.Contains(materialItem.FullPath))
                        {
                            priorityRouteListBox.Items.Add(materialItem);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion --------------------------------------------------------------> 現場展開追加分

        private void InitializePurposeTreeView()
        {
            // Each category becomes a top-level node keyed by GroupName. Its purpose items become
            // checked children keyed by Name.
            foreach (Tools.PurposeCategory category in Application.PurposeList)
            {
                System.Windows.Forms.TreeNode categoryNode = null;

                #region -----------------------------------------------------------------------------> 現場展開追加分
                // Find with false searches only top-level nodes, so categories that share a
                // GroupName are merged under the first node created.
                if (purposeTreeView.Nodes.Find(category.GroupName, false).Length >= 1)
                {
                    categoryNode = purposeTreeView.Nodes.Find(category.GroupName, false)[0];
                }
                else
                {
                    categoryNode = purposeTreeView.Nodes.Add(category.GroupName, category.DisplayGroupName);
                    purposeTreeView.SetCheckBox(categoryNode, true);
                }
                #region ---------------------------------------------------------------------------> 現場展開追加分
                if (categoryNode == null)
                {
                    continue;
                }
                #endregion ------------------------------------------------------------------------> 現場展開追加分
                #endregion --------------------------------------------------------------------------> 現場展開追加分

                foreach (Tools.PurposeItem item in category)
                {
                    #region -------------------------------------------------------------------------> 現場展開追加分
                    string displayName = item.DisplayName;
                    string name = item.Name;

                    // The key is the Name that SetUncheckedLeaves and the getter's unchecked-name
                    // list rely on.
                    var node = categoryNode.Nodes.Add(name, displayName);
                    if (node == null)
                    {
                        continue;
                    }
                    purposeTreeView.SetCheckBox(node, true);
                    #endregion ----------------------------------------------------------------------> 現場展開追加分
                }
            }
            GC.KeepAlive(this);
        }
    }
}
