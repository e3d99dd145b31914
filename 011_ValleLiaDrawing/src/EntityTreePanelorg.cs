/*
 * Builds and maintains the entity tree view's colors, collapse state, selection and scroll
 * position, and builds the ordered value lists the tree uses for each entity property. Most
 * routines read the tree setting currently selected in `settings` and walk `treeView` recursively;
 * node names are '|'-separated paths, and a leaf's Tag holds the external ID to entity ID map
 * tested by IDsContains. Colors come from the "ZoneColors" value list, in turn, through the shared
 * `indexOfZoneColor` cursor. Each node's color is written into its image keys and, for a
 * non-external setting, back into the setting. InitEntityTrees must assign
 * `entityTreePropertyValues` before the PropertyValueDic lists are rebuilt from it.
 */
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Provides a panel of user controls for entity tree settings.
    /// </summary>
    public partial class EntityTreePanel : UserControl
    {
        /// <summary>
        /// Obtain the tree nodes that hold any of the keys.
        /// <para>keyを保持するツリーノードを得る</para>
        /// </summary>
        /// <param name="node">Start node</param>
        /// <param name="keyIDs">Key list</param>
        /// <param name="dic">Results</param>
        private void GetSelectedNode(TreeNode node, List<List<EntityKey>> keyIDs, Dictionary<int, TreeNode> dic)
        {
            // Only leaves are matched, because only leaves carry an ID map in Tag; inner nodes
            // just pass the search down to their children.
            if (node.Nodes.Count == 0)
            {
                // A leaf whose Tag is not an ID map, including a null Tag, is skipped.
                Dictionary<uint, List<uint>> ids = node.Tag as Dictionary<uint, List<uint>>;
                if (ids != null)
                {
                    // Each index i of keyIDs is one group of keys, and dic maps i to the first
                    // leaf found for that group in depth-first order.
                    for(int i = 0; i < keyIDs.Count; ++i)
                    {
                        // A group that already has a node is not tested again, so earlier leaves
                        // win and dic.Add never meets a duplicate key.
                        if (!dic.ContainsKey(i))
                        {
                            for (int j = 0; j < keyIDs[i].Count; ++j)
                            {
                                // A key matches when the leaf's ID map holds its EntityID under
                                // its ExternalID.
                                EntityKey id = keyIDs[i][j];
                                EntityKey setID;

                                setID = keyIDs[i][j];
                                if (IDsContains(ids, setID.ExternalID, id.EntityID))
                                {
                                    // One matching key is enough for the group, so the inner loop
                                    // stops and the next group is tested against the same leaf.
                                    dic.Add(i, node);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (TreeNode itChild in node.Nodes)
                {
                    // Recursion carries the same dic through the whole subtree, so the result
                    // covers every leaf below the start node.
                    GetSelectedNode(itChild, keyIDs, dic);
                }
            }
        }

        /// <summary>
        /// Get the next zone color.
        /// <para>次のゾーン色を取得する</para>
        /// </summary>
        /// <returns>color</returns>
        private uint GetNextZoneColor()
        {
            // Colors come from the application value list of this name, whose item names are
            // hexadecimal color strings.
            const string zoneColorsName = "ZoneColors";
            ValueList list = Application.ValueLists[zoneColorsName];
            if (list == null)
            {
                // Without the list, 0 is returned and the cursor is left unchanged.
                return 0;
            }

            // indexOfZoneColor is a field shared by every call, so successive calls walk the
            // palette in order across the whole panel.
            uint color = StringConvert.ToUInt32Hex(list.get_NameOfIndex(indexOfZoneColor));
            // Advance and wrap: with 3 colors and the cursor at 2, the third color is returned and
            // the cursor goes to 3 and then back to 0.
            ++indexOfZoneColor;
            if (indexOfZoneColor >= list.Count)
            {
                indexOfZoneColor = 0;
            }
            return color;
        }

        /// <summary>
        /// Defines a color for each node of tree recursively.<br/>
        /// If a color is not defined for a node, a default color will be supplied automatically.<br/>
        /// Except for the root node, specify the color held in the selected settings list for all nodes.
        /// <para>ツリーの各ノードに再帰的に色を定義する<br/>
        /// ノードに色が定義されていない場合には、デフォルトの色が自動的に与えられます<br/>
        /// ルートノードを除いて、すべてのノードに選択中の設定リストが保持する色を指定する</para>
        /// </summary>
        /// <param name="nodes">Parent tree node<br/>Apply a tree node to itself and all of its children</param>
        /// <param name="useColorPaths">If white is used as the default color in ZoneColors, it is defined recursively</param>
        private void SetTreeDefaultColor(TreeNodeCollection nodes, StringCollection useColorPaths)
        {
            // Colors are looked up in, and saved to, the setting currently selected; with no
            // selection the tree is left as it is.
            EntityTreeSetting node = settings.GetSelectSettingList();
            if (node == null)
            {
                return;
            }

            foreach (TreeNode itNode in nodes)
            {
                // Top-level calls pass isZoneColorSet as false, so a stored color of 0 is kept as
                // it is and only missing colors are drawn from the palette.
                SetTreeDefaultColor(node, itNode, false, useColorPaths);
            }
        }

        /// <summary>
        /// Defines a color for each node of tree recursively.<br/>
        /// If a color is not defined for a node, a default color will be supplied automatically.<br/>
        /// Except for the root node, specify the color defined in the list for all nodes.
        /// <para>ツリーの各ノードに再帰的に色を定義する<br/>
        /// ノードに色が定義されていない場合には、デフォルトの色が自動的に与えられます<br/>
        /// ルートノードを除いて、すべてのノードにリストに設定された色を指定する</para>
        /// </summary>
        /// <param name="valueList"><para>Contains color data</para></param>
        /// <param name="node">Parent tree node<br/>Apply a tree node to itself and all of its children</param>
        /// <param name="isZoneColorSet">Zone color setting operation flag</param>
        /// <param name="useColorPaths">When white is used as the default color in ZoneColors, it is used in SetTreeDefaultColor and holds the path recursively.</param>
        private void SetTreeDefaultColor(EntityTreeSetting valueList, TreeNode node, bool isZoneColorSet, StringCollection useColorPaths)
        {
            // The root node has no color of its own and is not recorded, but its children are
            // still visited below.
            if (node.Parent != null)
            {
                uint color = 0;
                // A node with no stored color takes the next palette color, so uncolored nodes
                // receive consecutive zone colors in depth-first order.
                if (!valueList.GetColor(node.Name, ref color))
                {
                    color = GetNextZoneColor();
                }
                else if (isZoneColorSet && color == 0)
                {
                    // While zone colors are being set, a stored color of 0 counts as unset and is
                    // also replaced from the palette.
                    color = GetNextZoneColor();
                }
 
                // Writes the color into the node's image keys and, for a non-external setting,
                // back into valueList.
                SetNodeColor(valueList, node, color);
                // Each colored node's name is added only once, so useColorPaths ends up listing
                // every non-root node visited.
                if (useColorPaths != null && !useColorPaths.Contains(node.Name))
                {
                    useColorPaths.Add(node.Name);
                }
            }
            if (node.Nodes.Count == 0)
            {
                return;
            }
            // Children are colored after their parent, which fixes the order in which palette
            // colors are used.
            foreach (TreeNode itChildNode in node.Nodes)
            {
                SetTreeDefaultColor(valueList, itChildNode, isZoneColorSet, useColorPaths);
            }
        }

        /// <summary>
        /// Set the color information in the tree node.
        /// The color is stored in ImageKey.
        /// <para>ツリーノードに色情報を設定する<br/>
        /// 色はImageKeyに記録しておく</para>
        /// </summary>
        /// <param name="valueList">すべての色を保持するリスト<br/>別のリストに複製する時に利用する<br/>ノードの色は、このリストに自動保存する</param>
        /// <param name="treeNode">色を設定するノード</param>
        /// <param name="color">色</param>
        private void SetNodeColor(EntityTreeSetting valueList, TreeNode treeNode, uint color)
        {
            // The color is kept in the image keys, and GetNodeColor reads it back from the text
            // after the first '.'.
            treeNode.ImageKey = GetTreeNodeImageKey(color);
            treeNode.SelectedImageKey = GetTreeNodeImageKey(color);
            // A null valueList falls back to the selected setting; with no selection only the
            // image keys change.
            if (valueList == null)
            {
                valueList = settings.GetSelectSettingList();
                if (valueList == null)
                {
                    return;
                }
            
            }
            // Only a setting whose ExternalID is 0 keeps the color; for any other setting the
            // color is shown on the node but not saved.
            if (valueList.ExternalID == 0)
            {
                valueList.SetColor(treeNode.Name, color);
            }
        }

        /// <summary>
        /// Set the color information in the tree node.
        /// The color is stored in ImageKey.
        /// <para>ツリーノードに色情報を設定する<br/>
        /// 色はImageKeyに記録しておく</para>
        /// </summary>
        /// <param name="treeNode">色を設定するノード</param>
        /// <param name="color">色</param>
        private void SetNodeColor(TreeNode treeNode, uint color)
        {
            // Passing null makes the color go to the currently selected setting.
            SetNodeColor(null, treeNode, color);
        }

        /// <summary>
        /// Recursively sets the color information defined in the list to a tree node.<br/>
        /// The color is stored in ImageKey.
        /// <para>リストに定義された色情報を再帰的にツリーノードに設定する<br/>
        /// 色はImageKeyに記録しておく</para>
        /// </summary>
        /// <param name="valueList">すべての色を保持するリスト</param>
        /// <param name="nodes">複数のTreeNodeを保持する<br/>複数のTreeNodeは色の設定中である</param>
        private void SetNodesColor(EntityTreeSetting valueList, TreeNodeCollection nodes)
        {
            // Nodes with no stored color keep their current image keys, and their children are
            // still visited.
            foreach (TreeNode itNode in nodes)
            {
                uint color = 0;
                // GetColor reports through its return value whether the node name has a color and
                // writes it into color.
                if (valueList.GetColor(itNode.Name, ref color))
                {
                    SetNodeColor(itNode, color);
                }
                // Recursion reaches every depth, so the colors of the whole subtree are restored
                // from valueList.
                if (itNode.Nodes.Count > 0)
                {
                    SetNodesColor(valueList, itNode.Nodes);
                }
            }
        }

        /// <summary>
        /// Obtain the color information in the tree node. <br/>
        /// The color is stored in ImageKey.
        /// <para>ツリーノードに色情報を取得する<br/>
        /// 色はImageKeyに記録しておく</para>
        /// </summary>
        /// <param name="treeNode">色を設定するノード</param>
        /// <param name="color">色</param>
        /// <returns>true, false</returns>
        private bool GetNodeColor(TreeNode treeNode, ref uint color)
        {
            // color is reset first, so it is 0 whenever false is returned.
            color = 0;
            if (treeNode == null)
            {
                return false;
            }
            // The color is taken from the text after the first '.', parsed as a decimal number;
            // for example, a key of "c.255" gives 255.
            int index = treeNode.ImageKey.IndexOf('.');
            if (index < 0)
            {
                return false;
            }
            // A key with no '.' means the node has no color and false is returned.
            color = StringConvert.ToUInt32(treeNode.ImageKey.Substring(index + 1));
            return true;
        }

        /// <summary>
        /// Determine if the color of the specified tree node is changeable.
        /// <para>指定したツリーノードの色が変更可能かどうか判定する</para>
        /// </summary>
        /// <param name="treeNode">ターゲットのツリーノード</param>
        /// <returns>true, false</returns>
        private bool IsEnabledNodeColor(TreeNode treeNode)
        {
            // The root node never takes a color, which matches SetTreeDefaultColor skipping the
            // node with no parent.
            return treeNode != null && treeNode.Parent != null;
        }

        /// <summary>
        /// Remove all zone color settings from the folder.
        /// <para>フォルダからすべてのゾーン色設定を削除する</para>
        /// </summary>
        /// <param name="useColorPaths">If white is used as the default color in ZoneColors, it is defined recursively</param>
        private void RemoveFolderColors(StringCollection useColorPaths)
        {
            // Does nothing when no setting is selected; otherwise the selected setting clears its
            // own folder colors.
            EntityTreeSetting tree = settings.GetSelectSettingList();
            if (tree != null)
            {
                tree.RemoveFolderColors(useColorPaths);
            }
        }

        /// <summary>
        /// Collapses each node whose name the setting lists as collapsed, at every depth; nodes not
        /// in the list keep their current state.
        /// </summary>
        private void SetTreeDefaultCollapseNode(TreeNodeCollection nodes, EntityTreeSetting valueList)
        {
            if (nodes == null)
            {
                return;
            }

            foreach (TreeNode itChildNode in nodes)
            {
                // Collapse(true) collapses just this node and leaves its children as they are, so
                // each child is then judged by its own entry in the recursive call.
                if (valueList.IsCollapseTreeNode(itChildNode.Name))
                {
                    itChildNode.Collapse(true);
                }
                SetTreeDefaultCollapseNode(itChildNode.Nodes, valueList);
            }
        }

        /// <summary>
        /// Traverse the tree and collect information on the tree nodes with IsExpanded==false into valueList.
        /// <para>ツリーを探索してIsExpanded==falseのツリーノードの情報をvalueListに集める</para>
        /// </summary>
        /// <param name="nodes">原点可能ノードのリスト</param>
        /// <param name="valueList">集計結果</param>
        private void SetCollapseTreeNodes(TreeNodeCollection nodes, EntityTreeSetting valueList)
        {
            // Collapse state is recorded by node name, so a node restores its state only if its
            // path name is unchanged.
            if (nodes == null)
            {
                return;
            }

            foreach (TreeNode itChildNode in nodes)
            {
                // Every node that is not expanded is recorded at every depth, including those
                // under a collapsed parent.
                if (!itChildNode.IsExpanded)
                {
                    valueList.AddCollapseTreeNode(itChildNode.Name);
                }
                SetCollapseTreeNodes(itChildNode.Nodes, valueList);
            }
        }

        /// <summary>
        /// Collects folder node collapse state from root node.<br/>
        /// Traverse the tree and collect information on the tree nodes with IsExpanded==false into valueList.
        /// <para>ルートノードからフォルダノードの点原点状態を集める<br/>
        /// ツリーを探索してIsExpanded==falseのツリーノードの情報をvalueListに集める</para>
        /// </summary>
        /// <param name="valueList">集計結果</param>
        private void SetCollapseTreeNodes(EntityTreeSetting valueList)
        {
            if (valueList == null)
            {
                return;
            }
            // The list is cleared first, so it holds only the current state and not names from an
            // earlier tree.
            valueList.ClearCollapseTreeNode();
            // The walk starts from the top-level nodes, so the root itself is also recorded if it
            // is collapsed.
            SetCollapseTreeNodes(treeView.Nodes, valueList);
        }

        /// <summary>
        /// Collects folder node collapse state from root node.
        /// <para>ルートノードからフォルダノードの点原点状態を集める</para>
        /// </summary>
        private void SetCollapseTreeNodes()
        {
            // Does nothing when no setting is selected, because the overload returns early on
            // null.
            SetCollapseTreeNodes(settings.GetSelectSettingList());
        }

        /// <summary>
        /// Selects a node that specifies the specified path.<br/>
        /// If the node does not exist, nothing is selected.
        /// <para>指定したパスを指定するノードを選択する<br/>
        /// ノードが存在しない場合には、何も選択しない
        /// </para>
        /// </summary>
        /// <param name="path">パス</param>
        private void SelectTreeView(string path)
        {
            // An empty tree leaves the selection unchanged, while an empty path clears the
            // selection.
            if(treeView.Nodes.Count == 0)
            {
                return;
            }
            // The descent below starts from Nodes[0] only, so any top-level node after the first
            // is never searched.
            if (string.IsNullOrEmpty(path))
            {
                treeView.SelectedNode = null;
                return;
            }

            //path is not be empty.
            TreeNode candidate = treeView.Nodes[0];

            // A path equal to the root name selects the root without a search.
            if (path.Equals(candidate.Name))
            {
                treeView.SelectedNode = candidate;
                return;
            }
            TreeNode test;
            // Each pass scans the candidate's children and either selects an exact match, moves
            // down into a child that is an ancestor of the path, or ends the search.
            bool isSearch = true;
            while(isSearch)
            {
                // If no child matches, isSearch stays false and the loop ends with the selection
                // unchanged.
                isSearch = false;
                foreach (TreeNode child in candidate.Nodes)
                {
                    test = child;
                    // After a match, the break leaves isSearch false, so the outer loop ends too.
                    if (path.Equals(test.Name))
                    {
                        treeView.SelectedNode = test;
                        break;
                    }
                    // Names are full paths, so an ancestor's name is a prefix of the path. The '|'
                    // test stops "A|B" from matching "A|Bc", and because the exact match is tested
                    // first the path is always longer here, so the index is in range. For example,
                    // with the path "A|B|C", the child "A|B" is entered and then "A|B|C" is
                    // selected.
                    if (path.StartsWith(test.Name) && path[test.Name.Length] == '|')
                    {
                        candidate = test;
                        isSearch = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the tree view so that it can be seen around the specified path.<br/>
        /// If the node does not exist, the closest node on the path is shown.
        /// </summary>
        /// <param name="path">パス</param>
        private void ScrollTreeView(string path)
        {
            // An empty tree is left as it is, and an empty path sets TopNode to null.
            if (treeView.Nodes.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(path))
            {
                treeView.TopNode = null;
                return;
            }

            //path is not be empty.
            TreeNode candidate = treeView.Nodes[0];

            // The search walks down the same way as in SelectTreeView, but on an exact match it
            // scrolls and returns. Otherwise it ends on the deepest ancestor of the path that was
            // found, which becomes the top node; if no child matches at all, that is the first
            // top-level node.
            TreeNode test;
            bool isSearch = true;
            while(isSearch)
            {
                isSearch = false;
                foreach (TreeNode child in candidate.Nodes)
                {
                    test = child;
                    // The first top-level node's own name is not compared, so a path naming it
                    // ends the search with that node as the top node.
                    if (path.Equals(test.Name))
                    {
                        treeView.TopNode = test;
                        return;
                    }
                    // The '|' test keeps a sibling with a longer name from counting as an
                    // ancestor, and the exact match above ensures the path is longer than the
                    // name.
                    if (path.StartsWith(test.Name) && path[test.Name.Length] == '|')
                    {
                        candidate = test;
                        isSearch = true;
                        break;
                    }
                }
            }
            //ターゲットが見つからなかったのでパスにもっとも近いノードを表示する
            treeView.TopNode = candidate;
        }

        /// <summary>
        /// Searches depth first from serchStartNode and selects the first leaf whose ID map holds
        /// the key's EntityID under its ExternalID; it returns true as soon as one is selected.
        /// </summary>
        private bool SetSelectedNodeWithSerchNodeContainKey(EntityKey entityKey, TreeNode serchStartNode)
        {
            // Only leaves are tested, and a leaf whose Tag is not an ID map counts as not found.
            if (serchStartNode.Nodes.Count == 0)
            {
                Dictionary<uint, List<uint>> ids = serchStartNode.Tag as Dictionary<uint, List<uint>>;
                if (ids != null && IDsContains(ids, entityKey.ExternalID, entityKey.EntityID))
                {
                    treeView.SelectedNode = serchStartNode;
                    return true;
                }
                return false;
                
            }
            else
            {
                // A true result from any child stops the loop, so later siblings are not searched
                // once a node is selected.
                foreach (TreeNode itChild in serchStartNode.Nodes)
                {
                    if(SetSelectedNodeWithSerchNodeContainKey(entityKey, itChild))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the property data for the selected tree setting and then the ordered value
        /// lists for each property.
        /// </summary>
        private void InitEntityTrees()
        {
            // The cached property list is dropped so that it is rebuilt from the new values.
            listPropertyCache = null;
            // A manual selection starts from an empty value set; any other selection loads values
            // from the document for the selected setting.
            if (settings.IsSelectIndexManual())
            {
                entityTreePropertyValues = new EntityTreePropertyValues();
            }
            else
            {
                entityTreePropertyValues =
                    this.Document.GetEntityTreePropertyValues(settings.GetSelectSettingList(), true);
            }

            // Must come after the assignment above, because the parameterless overload reads the
            // field entityTreePropertyValues.
            CreatePropertyValueDic();
        }

        /// <summary>
        /// Create a list of value lists for each property.
        /// <para>プロパティごとに値リストの一覧表を作成する</para>
        /// </summary>
        /// <param name="setting">ツリーの設定</param>
        /// <param name="entityTreePropertyValues">照会対象</param>
        private void CreatePropertyValueDic(EntityTreeSetting setting, EntityTreePropertyValues entityTreePropertyValues)
        {
            // With no setting or no dictionary, no list is built.
            if (setting == null)
            {
                return;
            }
            if (entityTreePropertyValues.PropertyValueDic == null)
            {
                return;
            }

            // Keys are collected first and their lists are written after the loop, because writing
            // into PropertyValueDic while enumerating its keys would make the enumeration throw.
            List<string> customPropertyKeys = new List<string>();
            List<string> normalPropertyKeys = new List<string>();

            const string circuitNumberName = "CircuitNumberName";
            // The circuit number key is rebuilt as the sorted distinct values found on the
            // entities.
            if (entityTreePropertyValues.PropertyValueDic.ContainsKey(circuitNumberName))
            {
                CreatePropertyValueDicWithKey(entityTreePropertyValues, "CircuitNumberName");
            }

            const string nameKey = "EntityTreeBoardName";

            // The board name entry is replaced with the document's board names rather than with
            // values read from the entities.
            if (entityTreePropertyValues.PropertyValueDic.ContainsKey(nameKey))
            {
                CreateBoardNameOrderList(entityTreePropertyValues);
            }

            const string partitionKey = "BlinkPartition";

            // Partition names get the custom kana, letter and number order built in
            // CreateBlinkPartitionFolderOrderList.
            if (entityTreePropertyValues.PropertyValueDic.ContainsKey(partitionKey))
            {
                CreateBlinkPartitionFolderOrderList(entityTreePropertyValues);
            }
            //カスタムプロパティを調べる
            foreach (string itKey in entityTreePropertyValues.PropertyValueDic.Keys)
            {
                // Keys that start with "ZoneProperty_" keep whatever list they already hold.
                if (itKey.StartsWith("ZoneProperty_"))
                {
                    continue;
                }

                // Keys that start with "CustomProperty_" take the custom path; keys that contain
                // '.' are treated as normal properties; any other key is left unchanged.
                if (itKey.StartsWith("CustomProperty_"))
                {
                    customPropertyKeys.Add(itKey);
                }
                else if (itKey.Contains("."))
                {
                    normalPropertyKeys.Add(itKey);
                }
            }

            // Custom properties are built before normal ones, and each one replaces its own entry
            // in the dictionary.
            CreateCustomPropertyValueDic(setting, entityTreePropertyValues, customPropertyKeys);

            //グローバルプロパティを調べる
            foreach (string itNormalKey in normalPropertyKeys)
            {
                CreatePropertyValueDicWithKey(entityTreePropertyValues,itNormalKey);
            }
        }

        /// <summary>
        /// Create a list of value lists for each property.
        /// <para>プロパティごとに値リストの一覧表を作成する</para>
        /// </summary>
        private void CreatePropertyValueDic()
        {
            CreatePropertyValueDic(settings.GetSelectSettingList(), entityTreePropertyValues);
        }

        /// <summary>
        /// Create a mapping of property values used in a property.
        /// <para>プロパティに使用するプロパティ値の対応表を作成する</para>
        /// </summary>
        /// <param name="entityTreePropertyValues">すべてのプロパティ</param>
        /// <param name="propertyKey">取りだすプロパティのキー</param>
        private void CreatePropertyValueDicWithKey(EntityTreePropertyValues entityTreePropertyValues, string propertyKey)
        {
            // A null or empty key leaves the dictionary unchanged.
            if (!string.IsNullOrEmpty(propertyKey))
            {
                List<string> values = new List<string>();

                string value = null;
                // Every entity's value for the key is read; empty and duplicate values are
                // skipped, so each value appears once.
                foreach (EntityKey itKey in entityTreePropertyValues.Keys)
                {
                    SettingsProvider iteration = entityTreePropertyValues[itKey];
                    value = null;
                    if (iteration.GetValue(propertyKey, ref value))
                    {
                        // For example, the values "2", "", "2" and "1" give the two entries "2"
                        // and "1" before sorting.
                        if (!string.IsNullOrEmpty(value) && !values.Contains(value))
                        {
                            values.Add(value);
                        }
                    }
                }
                // The distinct values are sorted with StringNameComparer.
                if (values.Count > 0)
                {
                    values.Sort(new StringNameComparer());
                }
                // The entry is always set, even to an empty list, so a key that no entity uses
                // ends up with no values.
                entityTreePropertyValues.PropertyValueDic[propertyKey] = values;
            }
        }

        /// <summary>
        /// Create a correspondence table of property values used in a user property.
        /// <para>ユーザプロパティに使用するプロパティ値の対応表を作成する</para>
        /// </summary>
        /// <param name="setting">ツリーの設定</param>
        /// <param name="entityTreePropertyValues">すべてのプロパティ</param>
        /// <param name="propertyKeys">取りだすプロパティのキー</param>
        private void CreateCustomPropertyValueDic(EntityTreeSetting setting, EntityTreePropertyValues entityTreePropertyValues, List<string> propertyKeys)
        {
            // Returns with no change when there is no setting, no dictionary or no keys to
            // process.
            if(setting == null)
            {
                return;
            }
            if (entityTreePropertyValues.PropertyValueDic == null)
            {
                return;
            }
            if (propertyKeys == null || propertyKeys.Count == 0)
            {
                return;
            }

            //------------------------------------------------------
            //カスタムプロパティをチェックする
            //------------------------------------------------------

            string value = null;
            // The color-check settings and the custom property settings are both chosen by the
            // tree setting's IsExternal flag and ExternalID.
            Document doc = Document;
            CheckCustomPropertyColorSettings colorSetting =
                doc.GetCustomPropertyColorSettings(setting.IsExternal, setting.ExternalID);
            // This local settings is the document's custom property settings, not the panel's
            // settings field.
            CustomPropertySettings settings =
                doc.GetCustomPropertySettings(setting.IsExternal, setting.ExternalID);
            foreach (string itPropertyKey in propertyKeys)
            {
                {

                    // Only custom property keys are processed; any other key in the list is
                    // skipped.
                    if (itPropertyKey.StartsWith("CustomProperty_"))
                    {
                        // Each key is split into its category name, property name and the unique
                        // key used to look up its color-check entry.
                        string categoryName = CustomPropertySetting.ToCategoryName(itPropertyKey);
                        string propertyName = CustomPropertySetting.ToPropertyName(itPropertyKey);
                        string checkColorID = CustomPropertySetting.ToUniqueKey(itPropertyKey);

                        List<string> values = new List<string>();
                        //カスタムプロパティチェック条件のリストを追加する
                        {
                            // The names used by the color-check condition come first and are added
                            // in their own order without a duplicate check.
                            CheckCustomPropertyColorSetting itCheckColorSetting = colorSetting[checkColorID];
                            if (itCheckColorSetting != null)
                            {
                                foreach (string itUsingName in itCheckColorSetting.GetUsingNames())
                                {
                                    values.Add(itUsingName);
                                }
                            }
                        }
                        //プロパティのリストを追加する
                        {
                            // The predefined values of a text custom property come next, skipping
                            // those already listed; other property kinds add nothing here.
                            CustomTextPropertySetting itemCustomProperty = settings.Find(categoryName, propertyName) as CustomTextPropertySetting;
                            if (itemCustomProperty != null)
                            {
                                foreach (string itValue in itemCustomProperty.ValueList)
                                {
                                    if (!values.Contains(itValue))
                                    {
                                        values.Add(itValue);
                                    }
                                }
                            }
                        }
                        // The values actually found on the entities are gathered last; empty and
                        // duplicate values are skipped.
                        List<string> expandValues = new List<string>();
                        foreach (EntityKey itValueKey in entityTreePropertyValues.Keys)
                        {
                            SettingsProvider provider = entityTreePropertyValues[itValueKey];
                            value = null;
                            if (provider.GetValue(itPropertyKey, ref value))
                            {
                                if (!string.IsNullOrEmpty(value) && !expandValues.Contains(value))
                                {
                                    expandValues.Add(value);
                                }
                            }
                        }
                        // Only these found values are sorted, while the color-check names and
                        // predefined values keep their defined order ahead of them.
                        expandValues.Sort(new StringNameComparer());
                        // A found value already listed is not added again, so each value appears
                        // once in the final list.
                        foreach (string itValue in expandValues)
                        {
                            if (!values.Contains(itValue))
                            {
                                values.Add(itValue);
                            }
                        }

                        // The entry for this key is replaced with the combined list.
                        entityTreePropertyValues.PropertyValueDic[itPropertyKey] = values;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a sorted list of names. [PropertyValueDic]
        /// <para>名称のリストをソートする [PropertyValueDic]</para>
        /// </summary>
        /// <param name="entityTreePropertyValues">出力用プロパティ集合</param>
        private void CreateBoardNameOrderList(EntityTreePropertyValues entityTreePropertyValues)
        {
            // The board names are stored in the order the document returns them.
            const string nameKey = "EntityTreeBoardName";

            // The list returned by the document is stored in the dictionary as it is.
            List<string> boardNames = this.Document.GetElectricBoardNames();
            entityTreePropertyValues.PropertyValueDic[nameKey] = boardNames;
        }

        /// <summary>
        /// Creates a sorted list of partition names.<br/>
        /// Arrange in the order of [katakana], [hiragana], [full-width uppercase], [full-width lowercase], [full-width numbers], [half-width numbers], [other].<br/>
        /// For kana, the iroha or aiueo order is chosen by which order's first ten characters the names match more often.<br/>
        /// Numbers are grouped by value and arranged by length within a group.<br/>
        /// [PropertyValueDic]
        /// <para>名称のリストをソートする<br/>
        /// [カタカナ][ひらがな][全角大文字][全角小文字][全角数字][半角数字][その他]　の順番で並べる<br/>
        /// カナは、先頭10文字により多く一致する方の順番（イロハ順またはアイウエオ順）で並べる<br/>
        /// 数字は値ごとにグループに分け、グループ内で長さの順に並べる<br/>
        /// [PropertyValueDic]
        /// </para>
        /// </summary>
        /// <param name="entityTreePropertyValues">出力用プロパティ集合</param>
        private void CreateBlinkPartitionFolderOrderList(EntityTreePropertyValues entityTreePropertyValues)
        {
            // Partition values are comma-separated lists of folder names, and each name is sorted
            // into one of the groups below.
            const string partitionKey = "BlinkPartition";
            // These four strings give the kana in two orders, iroha and aiueo, for katakana and
            // for hiragana. A name counts as kana when it is a substring of the iroha string.
            const string katakanaIroha = "イロハニホヘトチリヌルヲワカヨタレソツネナラムウヰノオクヤマケフコエテアサキユメミシヱヒモセスン";
            const string katakanaAiueo = "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヰヱヲン";
            const string hiraganaIroha = "いろはにほへとちりぬるをわかよたれそつねならむうゐのおくやまけふこえてあさきゆめみしゑひもせすん";
            const string hiraganaAiueo = "あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよらりるれろわゐゑをん";
            // A name that is a substring of one of these strings, including a run of letters such
            // as "ＡＢ", counts as a full-width letter.
            const string fullWidthUpper = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ";
            const string fullWidthLower = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ";
            // The digit strings line up index for index, so a full-width digit converts to the
            // half-width digit at the same position.
            const string fullWidthNumbers = "０１２３４５６７８９";
            const string halfWidthNumbers = "0123456789";

            // Each dictionary holds one counter for the first ten characters of each kana order,
            // used to decide which order fits the names better.
            Dictionary<string, int> iroha, IROHA;

            // IROHA counts katakana names and iroha counts hiragana names.
            IROHA = new Dictionary<string, int>();
            iroha = new Dictionary<string, int>();

            //カタカナの先頭10文字
            string An = katakanaIroha.Substring(0, 10);
            // For katakana, the keys are "イロハニホヘトチリヌ" (An) and "アイウエオカキクケコ" (A).
            string A = katakanaAiueo.Substring(0, 10);
            {
                // Both counters start at 0, and the order is chosen from their totals after the
                // scan.
                IROHA[An] = 0;
                IROHA[A] = 0;
            }
            //ひらがなの先頭10文字
            string an = hiraganaIroha.Substring(0, 10);
            // For hiragana, the two keys are built the same way from the hiragana strings.
            string a = hiraganaAiueo.Substring(0, 10);
            {
                iroha[an] = 0;
                iroha[a] = 0;
            }

            // Maps a full-width number, converted to half-width digits, to the name as written, so
            // it can be sorted by value and still output as written.
            Dictionary<string, string> paertFolders = new Dictionary<string, string>();

            // Non-numeric names and half-width numbers are kept in separate lists, each without
            // duplicates.
            List<string> otherList = new List<string>();
            StringCollection numberOtherList = new StringCollection();

            // A number group is a value together with a map from name length to name, so names
            // with the same value can be ordered by length.
            Tuple<int, Dictionary<int, string>> numberGroup;

            Tuple<int, Dictionary<int, string>> numberOtherGroup;

            //フラグの初期化
            bool IsContaintIROHA = false;
            // These flags record whether any name fell into the katakana, hiragana, full-width
            // uppercase or full-width lowercase groups.
            bool IsContaintiroha = false;
            bool IsContaintAKZ = false;
            bool IsContaintAKZ_ = false;

            string name;

            //値のチェック
            string partition = null;
            // Entities with no value, or an empty value, for the partition key add no names.
            foreach (EntityKey itKey in entityTreePropertyValues.Keys)
            {
                SettingsProvider iteration = entityTreePropertyValues[itKey];
                partition = null;
                if (iteration.GetValue(partitionKey, ref partition))
                {
                    if (string.IsNullOrEmpty(partition))
                    {
                        continue;
                    }
                    // Names are split on ',' only, so spaces around a name stay part of it, and an
                    // empty piece between two commas is an empty name.
                    string[] noints = partition.Split(new char[] {','});
                    for (int i = 0; i < noints.Length; ++i)
                    {
                        name = noints[i];

                        // The tests run in order and the first that fits wins. An empty name is a
                        // substring of every string, so it is taken as katakana here and counted
                        // toward both orders.
                        if (katakanaIroha.Contains(name))
                        {
                            IsContaintIROHA = true;

                            // The keys are copied to a list because the counters are changed
                            // inside the loop. A name counts toward each order whose first ten
                            // characters contain it; for example, "ロ" counts only for An, while
                            // "イ" counts for both.
                            foreach (string key in new List<string>(IROHA.Keys))
                            {
                                if (key.Contains(name))
                                {
                                    ++IROHA[key];
                                }
                            }
                            continue;
                        }
                        // Hiragana names are counted the same way against their own two keys.
                        if (hiraganaIroha.Contains(name))
                        {
                            IsContaintiroha = true;

                            foreach (string key in new List<string>(iroha.Keys))
                            {
                                if (key.Contains(name))
                                {
                                    ++iroha[key];
                                }
                            }
                            continue;
                        }
                        // For full-width letters only the presence flag is kept; the names
                        // themselves are not stored.
                        if (fullWidthUpper.Contains(name))
                        {
                            IsContaintAKZ = true;
                            continue;
                        }
                        if (fullWidthLower.Contains(name))
                        {
                            IsContaintAKZ_ = true;
                            continue;
                        }

                        //全角数字を半角数字に変換する
                        string number=string.Empty;
                        // A name made only of full-width digits is converted digit by digit, so
                        // "１２" becomes "12".
                        bool isFullWidthNumber = true;
                        for (int j = 0; j < name.Length; ++j)
                        {
                            char c = name[j];
                            // IndexOf on a one-character string finds that character's position
                            // among the full-width digits, or -1 for any other character.
                            int index = fullWidthNumbers.IndexOf(c.ToString());
                            if (index < 0)
                            {
                                isFullWidthNumber = false;
                                break;
                            }
                            number += halfWidthNumbers[index];
                        }
                        // Names with the same digits replace one another, and since a name is its
                        // own digits, nothing is lost.
                        if (isFullWidthNumber)
                        {
                            paertFolders[number] = name;
                            continue;
                        }

                        // int.TryParse also accepts a leading sign and surrounding white space, so
                        // a name such as "+5" is counted as the number 5 here.
                        int folderNo = 0;
                        // Negative values fail the folderNo >= 0 test and are placed with the
                        // non-numeric names.
                        if (int.TryParse(name, out folderNo) && folderNo >= 0)
                        {
                            //半角数字
                            if (!numberOtherList.Contains(name))
                            {
                                // Half-width numbers are kept as written, so "7" and "07" are two
                                // separate entries.
                                numberOtherList.Add(name);
                            }
                        }
                        else
                        {
                            //数字ではない名前
                            if (!otherList.Contains(name))
                            {
                                // Any other name, including a negative number, goes to the
                                // unordered list, which is sorted at the end.
                                otherList.Add(name);
                            }
                        }
                    }
                }
            }
            // The result is built from predefined name groups indexed 0 to 5, so a whole group is
            // appended, not just the names that were found.
            Dictionary<int, List<string>> lists = StringConvert.GetStringListBySpecificGroup();
            List<string> booleanSet = new List<string>();

            // The katakana order is chosen from the counters. A tie, or more iroha matches than
            // aiueo matches, picks group 0; otherwise group 1 is used. For example, counts of An 3
            // and A 1 pick group 0.
            if (IsContaintIROHA)
            {
                if (IROHA[A] <= IROHA[An])
                {
                    booleanSet.AddRange(lists[0]);
                }
                else
                {
                    booleanSet.AddRange(lists[1]);
                }
            }


            // Hiragana works the same way with groups 2 and 3, and a tie again picks the first of
            // the pair.
            if (IsContaintiroha)
            {
                if (iroha[a] <= iroha[an])
                {
                    booleanSet.AddRange(lists[2]);
                }
                else
                {
                    booleanSet.AddRange(lists[3]);
                }
            }
            // Full-width uppercase and lowercase add groups 4 and 5 when any such name was found.
            if (IsContaintAKZ)
            {
                booleanSet.AddRange(lists[4]);
            }

            if (IsContaintAKZ_)
            {
                booleanSet.AddRange(lists[5]);
            }
            // Full-width numbers come next, ordered by their half-width digits with
            // StringNameComparer.
            List<string> keys = new List<string>(paertFolders.Keys);
            if (keys.Count > 0)
            {
                keys.Sort(new StringNameComparer());
                
                // Keys next to each other in sorted order that have the same numeric value form
                // one group, which is output by length once the value changes.
                numberGroup = null;
                foreach (string itName in keys)
                {
                    int number = 0;
                    // A key too large for int fails TryParse and is left out of the result.
                    if (int.TryParse(itName, out number))
                    {
                        if (numberGroup != null)
                        {
                            // A group closes only when the next key has a different value, so
                            // equal values form one group only when the sort puts them next to
                            // each other.
                            if (numberGroup.Item1 != number)
                            {
                                booleanSet.AddRange(GetSortedListByTextLength(numberGroup.Item2));
                                numberGroup = null;
                            }
                        }
                        if (numberGroup == null)
                        {
                            // For example, "07" and "7" both have the value 7 and share one group
                            // keyed by the lengths 2 and 1.
                            numberGroup = new Tuple<int,Dictionary<int,string>>(number, new Dictionary<int,string>());
                        }
                        string localname = paertFolders[itName];
                        // Add cannot meet a duplicate length here: keys are distinct strings of
                        // digits only, and two such strings with the same value and length would
                        // be identical.
                        numberGroup.Item2.Add(localname.Length, localname);
                    }
                }
                // The last open group is flushed after the loop.
                if (numberGroup != null)
                {
                    booleanSet.AddRange(GetSortedListByTextLength( numberGroup.Item2));
                }
            }

            // Half-width numbers follow, after all the full-width numbers, grouped the same way.
            string[] otherNumbers = numberOtherList.ToArray();

            if (otherNumbers.Length > 0)
            {
                // Every entry here already passed int.TryParse when it was collected, so the parse
                // below always succeeds.
                Array.Sort(otherNumbers, new StringNameComparer());

                numberOtherGroup = null;
                for (int i = 0; i < otherNumbers.Length; ++i)
                {
                    string localname = otherNumbers[i];
                    int number = 0;
                    if (int.TryParse(localname, out number))
                    {
                        if (numberOtherGroup != null)
                        {
                            if (numberOtherGroup.Item1 != number)
                            {
                                booleanSet.AddRange(GetSortedListByTextLength(numberOtherGroup.Item2));
                                numberOtherGroup = null;
                            }
                        }
                        if (numberOtherGroup == null)
                        {
                            numberOtherGroup = new Tuple<int, Dictionary<int, string>>(number, new Dictionary<int, string>());
                        }
                        // The indexer is used because names such as "+7" and "07" have the same
                        // value and length; the later one replaces the earlier.
                        numberOtherGroup.Item2[localname.Length] = localname;
                    }
                }
                if (numberOtherGroup != null)
                {
                    booleanSet.AddRange(GetSortedListByTextLength(numberOtherGroup.Item2));
                }
            }
            // Non-numeric names come last, in the order of Array.Sort's default string comparison.
            if (otherList.Count > 0)
            {
                string[] others = otherList.ToArray();
                Array.Sort(others);
                booleanSet.AddRange(others);
            }

            // The partition entry is replaced with the combined order: kana groups, letter groups,
            // full-width numbers, half-width numbers, then other names.
            entityTreePropertyValues.PropertyValueDic[partitionKey] = booleanSet;
        }
    }
}
