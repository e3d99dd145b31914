/*
 * Builds the panel's entity tree and list grid from the selected tree settings. SetPanel runs a
 * fixed sequence that rebuilds the tree, the grid and the enabled state of the buttons. SetTree
 * chooses manual or automatic construction. Both produce a model of EntityTreeNode objects under
 * one root folder. SetEntityTreeNodeToTreeView then copies that model into TreeNode objects whose
 * Tag holds an ID dictionary of external ID to entity IDs. For manual trees, IDs the document no
 * longer contains are collected once from the root and left out of every folder count, and
 * ManualTreeReCount redoes those counts later. CreateEntityTreeNode groups entity keys by property
 * value recursively, one settings level per depth.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Tools.MatchingExpressions;
using SpreadsheetGear;
using Cursors = System.Windows.Forms.Cursors;

namespace ValleLia.Drawing
{
    /// <summary>
    /// ツリー＆一覧パネルコントロールのクラスです。
    /// </summary>
    public partial class EntityTreePanel : UserControl
    {
        /// <summary>
        /// 文字列の長さをキーとして、短い順に並べます。
        /// </summary>
        /// <param name="sameTypeStrDic">文字列の長さをキーとする文字列の辞書。</param>
        /// <returns>ソートされた文字列のリスト。</returns>
        private List<string> GetSortedListByTextLength(Dictionary<int, string> sameTypeStrDic)
        {
            // Each length key holds at most one string, so the result has one entry per key. An
            // empty dictionary gives an empty list.
            List<string> strList = new List<string>();

            List<int> sortedKeys = new List<int>(sameTypeStrDic.Keys);
            // Sorting the keys ascending and reading the values in that order puts the shortest
            // text first. For example, {5:"abcde", 2:"ab"} gives ["ab", "abcde"].
            sortedKeys.Sort();

            foreach (int key in sortedKeys)
            {
                strList.Add(sameTypeStrDic[key]);
            }

            return strList;
        }

        // 工N変更時の設定と、コントロールの値が異なった時の操作
        private void SetSettingToControlByKindChanged()
        {
            // Unchecks the blink toggle, because SetTree has already cleared the document's
            // blinking entities by the time SetPanel calls this.
            blinkButton.Checked = false;
        }

        /// <summary>
        /// ツリーの各種コントロールのEnabledの操作
        /// </summary>
        private void UpdateEnabledControl()
        {
            // Add and edit are enabled only when settings exist and the selected index is not the
            // external setting.
            bool enabled = false;

            if (!settings.IsEmpty())
            {
                if (settings.IsSelectIndexExternalSetting())
                {
                    enabled = false;
                }
                else
                {
                    enabled = true;
                }
            }
            addObjectSplitFlatButton.Enabled = enabled;
            editPropertyFlatButton.Enabled = enabled;

            // Nodes[0] is the root folder added by ManualSetTree or AutoSetTree. The colour button
            // therefore also needs at least one folder under that root.
            if (enabled && treeView.Nodes.Count > 0 && treeView.Nodes[0].Nodes.Count > 0)
            {
                colorSettingButton.Enabled = true;
            }
            else
            {
                colorSettingButton.Enabled = false;
            }
        }

        /// <summary>
        /// パネルを設定する
        /// </summary>
        /// <param name="isSettingsLoad">設定状態を更新するか。trueの場合は更新します。</param>
        /// <param name="noCommanCall">コマンドによる呼び出しか。trueの場合は、ボタンコントロールからの呼び出しではありません。</param>
        private void SetPanel(bool isSettingsLoad, bool noCommanCall)
        {
            // The order matters. UpdateEnabledControl inspects the tree nodes, so it must run
            // after SetTree. SetList runs only after InitializeDataGridView has rebuilt the grid
            // columns.
            InitEntityTrees();

            SetVisibleControlsForEntityList(settings.IsSelectIndexManual());

            SetTree();

            SetSumDisplayComboBox();

            InitializeDataGridView();

            SetList();

            SetFolderColorIDs();

            SetSettingToControlByKindChanged();

            UpdateEnabledControl();

            // Settings are saved only when the caller asks for it. Every other step runs either
            // way.
            if (isSettingsLoad)
            {
                document.EntityTreeSettingsSave();
            }

            CheckModeDrawEntity();
        }

        // ツリーをビルドします。
        private void SetTree()
        {
            Cursor = Cursors.WaitCursor;

            // BeginUpdate and EndUpdate wrap the whole rebuild, so the tree is not redrawn once
            // for each added node.
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            document.ClearBlinkEntities();

            if (settings.IsSelectIndexManual())
            {
                ManualSetTree();
            }
            else
            {
                AutoSetTree();
            }

            EntityTreeSetting setting = settings.GetSelectSettingList();

            if (setting != null)
            {
                indexOfZoneColor = (int)setting.IndexOfZoneColor;
            }

            SetTreeDefaultColor(treeView.Nodes, null);

            if (setting != null)
            {
                setting.IndexOfZoneColor = (uint)indexOfZoneColor;
                SetTreeDefaultCollapseNode(treeView.Nodes, setting);
            }

            treeView.EndUpdate();

            Cursor = Cursors.Default;
        }

        // 手動ツリーを作成
        private void ManualSetTree()
        {
            // When there is no selected setting, or it has no levels, nothing is added and the
            // tree stays empty.
            EntityTreeSetting setting = settings.GetSelectSettingList();

            if (setting != null && setting.Count != 0)
            {
                string allText = "全体";

                TreeNode all = CreateTreeNode(allText, allText, new Dictionary<uint, List<uint>>());

                EntityTreeNode node = GetManualEntityTreeNode(setting);

                // Invalid IDs are computed once from the root's full ID set and passed down. Every
                // folder count then leaves out entities the document does not contain.
                UInt32CollectionDictionary invalidIDs = GetInvalidIDs(node.Ids);

                SetEntityTreeNodeToTreeView(node, all, invalidIDs);
                all.Tag = node.Ids;

                int count = GetValidIDsCount(node.Ids, invalidIDs);

                int iPos;
                // This strips the " (0)" that CreateTreeNode appended; IndexOf returns 2 for "全体
                // (0)". Then the real count and the external file name are appended. For example,
                // count 12 with name F gives "全体 (12)F".
                if ((iPos = all.Text.IndexOf(" (")) >= 1)
                    all.Text = all.Text.Substring(0, iPos);

                string i1 = " (";
                string i2 = ")";

                all.Text = all.Text + i1 + count + i2 + setting.ExternalFileName;

                treeView.Nodes.Add(all);

                // The whole tree is expanded and scrolled so that the root is the first visible
                // node.
                all.ExpandAll();

                treeView.TopNode = all;
            }
        }

        // 自動ツリーを作成
        private void AutoSetTree()
        {
            EntityTreeSetting setting = settings.GetSelectSettingList();

            // Nothing is added when there is no selected setting or it has no levels.
            if (setting != null && setting.Count != 0)
            {
                string allText = "全体";

                TreeNode all = CreateTreeNode(allText, allText, new Dictionary<uint, List<uint>>());


                int count = 0;

                // Unlike the manual tree, the root is still added with count 0 when no property
                // values are loaded. No invalid IDs are passed, so every ID counts.
                if (entityTreePropertyValues != null && entityTreePropertyValues.Count > 0)
                {
                    EntityTreeNode node = GetAutoEntityTreeNode(setting, entityTreePropertyValues);
                    SetEntityTreeNodeToTreeView(node, all, null);
                    all.Tag = node.Ids;
                    count = IDsCount(node.Ids);
                }

                int iPos;
                if ((iPos = all.Text.IndexOf(" (")) >= 1)
                    all.Text = all.Text.Substring(0, iPos);

                string i1 = " (";
                string i2 = ")";

                all.Text = all.Text + i1 + count + i2 + setting.ExternalFileName;

                treeView.Nodes.Add(all);

                all.ExpandAll();

                treeView.TopNode = all;
            }
        }

        // モデルをツリービューに適用する。
        private void SetEntityTreeNodeToTreeView(EntityTreeNode entityTreeNode, TreeNode treeNode, UInt32CollectionDictionary invalidIDs)
        {
            // A non-null invalidIDs selects counting that leaves those IDs out. Null counts every
            // ID. Children are added depth-first in model order, and each TreeNode.Name carries
            // the model node's hierarchy name.
            if (invalidIDs != null)
            {
                foreach (EntityTreeNode node in entityTreeNode.Nodes)
                {
                    TreeNode myNode = CreateTreeNodeforManual(node.Text, node.Name, node.Ids, invalidIDs);
                    treeNode.Nodes.Add(myNode);
                    SetEntityTreeNodeToTreeView(node, myNode, invalidIDs);
                }
            }
            else
            {
                foreach (EntityTreeNode node in entityTreeNode.Nodes)
                {
                    TreeNode myNode = CreateTreeNode(node.Text, node.Name, node.Ids);
                    treeNode.Nodes.Add(myNode);
                    SetEntityTreeNodeToTreeView(node, myNode, null);
                }
            }
        }

        // フォルダノードを作成
        private TreeNode CreateTreeNode(string text, string hierarchyName, Dictionary<uint, List<uint>> ids)
        {
            // The text becomes "text (count)". Tag refers to the same dictionary object that was
            // passed in, so later recounts read it from the node.
            int count = IDsCount(ids);

            TreeNode node = new TreeNode();

            node.Text = text;
            node.Text = node.Text + " (" + count + ")";

            node.Name = hierarchyName;

            node.ImageKey = "Folder";
            node.SelectedImageKey = "Folder";

            node.Tag = ids;

            return node;
        }

        // フォルダノードを作成---Manual
        private TreeNode CreateTreeNodeforManual(string text, string hierarchyName, Dictionary<uint, List<uint>> ids, UInt32CollectionDictionary invalidIDs)
        {
            // Same as CreateTreeNode, except the count leaves out the pairs listed in invalidIDs.
            int count = GetValidIDsCount(ids, invalidIDs);

            TreeNode node = new TreeNode();

            node.Text = text;
            node.Text = node.Text + " (" + count + ")";

            node.Name = hierarchyName;

            node.ImageKey = "Folder";
            node.SelectedImageKey = "Folder";

            node.Tag = ids;

            return node;
        }

        // 有効なIDsの数を取得する。
        private int GetValidIDsCount(Dictionary<uint, List<uint>> ids, UInt32CollectionDictionary invalidIDs)
        {
            // A null dictionary gives 0. When ids is not null, invalidIDs must not be null. For
            // example, {1:[10,11,12]} with invalid pair (1,11) gives 2. A repeated entity ID in a
            // list is counted each time it appears.
            int sum = 0;

            if (ids != null)
            {
                foreach (uint externalID in ids.Keys)
                {
                    foreach (uint entityID in ids[externalID])
                    {
                        if (!invalidIDs.Contains(externalID, entityID))
                        {
                            sum++;
                        }
                    }
                }
            }
            return sum;
        }

        // 無効なIDsを取得する。
        private UInt32CollectionDictionary GetInvalidIDs(Dictionary<uint, List<uint>> ids)
        {
            // Each (external, entity) pair the document does not contain is added once. The
            // Contains check first skips pairs already recorded, so a repeated pair does not cause
            // a second document lookup. Null input gives an empty collection.
            UInt32CollectionDictionary invalidIDs = new UInt32CollectionDictionary();
            if (ids != null)
            {
                foreach (uint externalID in ids.Keys)
                {
                    foreach (uint entityID in ids[externalID])
                    {
                        if (!invalidIDs.Contains(externalID, entityID))
                        {
                            if (!document.ContainsEntity(externalID, entityID))
                            {
                                invalidIDs.Add(externalID, entityID);
                            }
                        }
                    }
                }
            }
            return invalidIDs;
        }

        // ツリービュー（ティーチング）のフォルダノードを再カウントします。
        private void ManualTreeReCount(TreeNode treeNode, UInt32CollectionDictionary invalidIDs)
        {
            // If Tag is not an ID dictionary, ids is null and the count becomes 0.
            Dictionary<uint, List<uint>> ids = treeNode.Tag as Dictionary<uint, List<uint>>;
            int count = GetValidIDsCount(ids, invalidIDs);

            int iPos;
            // Only a " (" found after the first character is stripped. The old count is removed
            // and the new one appended.
            if ((iPos = treeNode.Text.IndexOf(" (")) >= 1)
                treeNode.Text = treeNode.Text.Substring(0, iPos);

            string i1 = " (";
            string i2 = ")";

            treeNode.Text = treeNode.Text + i1 + count + i2;

            if (treeNode.Nodes == null && treeNode.Nodes.Count == 0)
                return;

            // Every descendant is recounted with the same invalid set. Only the count part of each
            // text changes.
            foreach (TreeNode node in treeNode.Nodes)
            {
                ManualTreeReCount(node, invalidIDs);
            }
        }

        // ツリービュー（ティーチング）のフォルダノードを再カウントします。
        private void ManualTreeReCount()
        {
            if (treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                // The root's Tag holds every ID in the tree. The invalid set is recomputed from
                // the document as it is now, so the counts reflect entities removed after the tree
                // was built.
                Dictionary<uint, List<uint>> ids = treeView.Nodes[0].Tag as Dictionary<uint, List<uint>>;
                UInt32CollectionDictionary invalidIDs = GetInvalidIDs(ids);
                ManualTreeReCount(treeView.Nodes[0], invalidIDs);
            }
        }

        // ツリービュー（自動）のノードを作成します。
        private EntityTreeNode CreateEntityTreeNode(EntityTreeSetting setting, int depth, EntityTreePropertyValues entityTreePropertyValues,
            EntityKeys keys, string nodeText, string nodeName)
        {
            string[] paramkeys;
            bool showAll;
            bool showUnset;
            bool showUnsupported;
            string[] texts;

            List<EntityTreeNode> nodes;
            List<string> titles;
            List<string> propValues;
            string title;
            string match;
            Dictionary<string, EntityKeys> sameTypes;
            EntityKeys sameTypeNullKeys;
            EntityKeys sameTypeUnsupportedKeys;
            EntityKey entityKey;
            SettingsProvider entityTreePropertyValuesAtKey;
            EntityKeys sameTypeKeys;
            EntityTreeNode unsetNode;
            string unsetName;
            EntityTreeNode unsupportedNode;
            string unsupportedName;
            EntityTreeNode node;
            EntityTreeNode folderNode;
            int number;
            bool has_Multiple;
            bool isHidden;
            string valueTitle;
            string value;
            EqualsExpression equalsExpression;
            bool filterTextEmpty;

            // Past the last settings level the recursion stops. The leaf collects the IDs of all
            // keys handed to it, and its Name falls back to the text when no hierarchy name is
            // given.
            if (depth >= setting.Count)
            {
                EntityTreeNode leafNode = new EntityTreeNode();

                leafNode.Text = nodeText;
                leafNode.Name = string.IsNullOrEmpty(nodeName) ? nodeText : nodeName;

                foreach (EntityKey key in keys)
                {
                    IDsAdd(leafNode.Ids, key.ExternalID, key.EntityID);
                }

                return leafNode;
            }

            // Each depth reads its own settings level: the property keys, their display texts, and
            // whether to show every known value, unset values and unsupported values.
            paramkeys = setting[depth].GetParamKeys();
            showAll = setting[depth].ShowAll;
            showUnset = !setting[depth].HideUnset;
            showUnsupported = !setting[depth].HideUnsupported;
            texts = setting[depth].GetTexts();

            // An equals filter with an empty value forces the unset group on, so entities whose
            // value is empty still get a folder at this level.
            if (setting[depth].Filter != null)
            {
                equalsExpression = setting[depth].Filter as EqualsExpression;
                if (equalsExpression != null)
                {
                    filterTextEmpty = string.IsNullOrEmpty(equalsExpression.Value);

                    if (filterTextEmpty)
                    {
                        showUnset = true;
                    }
                }
            }

            // When a level has two or more keys and the first starts with CustomProperty_, the
            // keys are reordered and restricted to the titles listed under "CustomProperty", and
            // the texts are rebuilt from them. For example, keys [CustomProperty_B,
            // CustomProperty_A] with titles [A, C, B] become [CustomProperty_A, CustomProperty_B].
            // Without a title list, the keys stay unchanged.
            if (paramkeys.Length >= 2 && paramkeys[0].StartsWith("CustomProperty_"))
            {
                titles = null;

                if (entityTreePropertyValues.PropertyValueDic != null)
                {
                    entityTreePropertyValues.PropertyValueDic.TryGetValue("CustomProperty", out titles);
                }

                if (titles != null)
                {
                    List<string> customParamKeys = new List<string>(paramkeys.Length);

                    List<string> customTexts = new List<string>(paramkeys.Length);

                    foreach (string customTitle in titles)
                    {
                        title = "CustomProperty_" + customTitle;

                        if (Array.IndexOf(paramkeys, title) >= 0)
                        {
                            customParamKeys.Add(title);
                            title = CustomPropertySetting.ToPropertyName(title);
                            customTexts.Add(title);
                        }
                    }

                    paramkeys = customParamKeys.ToArray();
                    texts = customTexts.ToArray();

                }
            }

            nodes = new List<EntityTreeNode>();

            bool isColorHidden = false;

            int paramCount = paramkeys.Length;

            // With one key, the value groups go directly under this node. With several keys, each
            // key gets its own folder named by its title.
            bool paramCountIsOne = (paramCount < 2) ? true : false;

            for (int i = 0; i < paramCount; i++)
            {
                match = paramkeys[i];

                title = texts[i];

                // propValues is the ordered list of known values for this key. It sets child order
                // and supplies the empty folders that ShowAll adds.
                propValues = null;

                if (entityTreePropertyValues.PropertyValueDic != null)
                {
                    entityTreePropertyValues.PropertyValueDic.TryGetValue(match, out propValues);
                }

                sameTypes = new Dictionary<string, EntityKeys>();
                sameTypeNullKeys = new EntityKeys();
                sameTypeUnsupportedKeys = new EntityKeys();

                for (int j = 0; j < keys.Count; j++)
                {
                    entityKey = keys[j];
                    entityTreePropertyValuesAtKey = entityTreePropertyValues[entityKey];

                    // An entity with "_Multiple:key" = n has values stored under "key:0" to
                    // "key:n-1". For example, n = 2 for Color reads Color:0 and Color:1, so the
                    // entity can fall into two groups. When n is 0, nothing is read.
                    has_Multiple = entityTreePropertyValuesAtKey.ContainsKey("_Multiple:" + match);

                    if (has_Multiple)
                    {
                        number = entityTreePropertyValuesAtKey.GetInt32("_Multiple:" + match, 0);
                    }
                    else
                    {
                        number = 1;
                    }

                    for (int multiIndex = 0; multiIndex < number; multiIndex++)
                    {
                        if (has_Multiple)
                        {
                            valueTitle = match + ":" + multiIndex;
                        }
                        else
                        {
                            valueTitle = match;
                        }

                        // A value marked "_Hide:" is skipped and puts the entity in no group.
                        isHidden = entityTreePropertyValuesAtKey.GetBoolean("_Hide:" + valueTitle, false);
                        if (isHidden)
                        {
                            isColorHidden = true;
                            continue;
                        }

                        value = null;

                        // A value that is present but empty goes to the unset group, and only when
                        // showUnset is on. A missing value goes to the unsupported group when that
                        // is shown. Any other value is grouped by its exact string.
                        if (entityTreePropertyValuesAtKey.GetValue(valueTitle, ref value))
                        {
                            if (string.IsNullOrEmpty(value))
                            {
                                if (showUnset)
                                {
                                    sameTypeNullKeys.Add(entityKey);
                                }
                            }
                            else
                            {
                                sameTypeKeys = null;
                                if (!sameTypes.TryGetValue(value, out sameTypeKeys))
                                {
                                    sameTypeKeys = new EntityKeys();
                                    sameTypes.Add(value, sameTypeKeys);
                                }

                                sameTypeKeys.Add(entityKey);
                            }
                        }
                        else if (showUnsupported)
                        {
                            sameTypeUnsupportedKeys.Add(entityKey);
                        }
                    }
                }

                // No child folder, and no key folder, is made for a key under which no entity was
                // grouped.
                if (sameTypes.Count != 0 || sameTypeNullKeys.Count != 0 || sameTypeUnsupportedKeys.Count != 0)
                {
                    // Hierarchy names are joined with "|". For example, with parent "A|x" and
                    // title Color, two keys give the child name "A|x|Color|Red", and one key gives
                    // "A|x|Red".
                    string h1 = string.IsNullOrEmpty(nodeName) ? "" : nodeName + "|";

                    string n1 = h1;

                    List<EntityTreeNode> snodes = nodes;
                    if (paramCountIsOne == false)
                    {
                        snodes = new List<EntityTreeNode>();
                        n1 = "|";

                        n1 = h1 + title + n1;
                    }

                    // Children come in this order: known values in propValues order, then values
                    // not in that list in dictionary order, then unset, then unsupported. ShowAll
                    // adds an empty folder for each known value that has no entities.
                    if (propValues != null)
                    {
                        foreach (string propertyText in propValues)
                        {
                            sameTypeKeys = null;
                            if (sameTypes.TryGetValue(propertyText, out sameTypeKeys))
                            {
                                node = CreateEntityTreeNode(setting, depth + 1, entityTreePropertyValues,
                                    sameTypeKeys, propertyText, n1 + propertyText);

                                // A null result means the child subtree was pruned. It is left out
                                // of the list.
                                if (node != null)
                                {
                                    snodes.Add(node);
                                }
                            }
                            else if (showAll)
                            {
                                node = CreateEntityTreeNode(setting, depth + 1, entityTreePropertyValues,
                                    new EntityKeys(), propertyText, n1 + propertyText);

                                if (node != null)
                                {
                                    snodes.Add(node);
                                }
                            }
                        }
                    }

                    foreach (KeyValuePair<string, EntityKeys> sameType in sameTypes)
                    {
                        if (propValues == null || propValues.Contains(sameType.Key) == false)
                        {
                            node = CreateEntityTreeNode(setting, depth + 1, entityTreePropertyValues,
                                sameType.Value, sameType.Key, n1 + sameType.Key);

                            if (node != null)
                            {
                                snodes.Add(node);
                            }
                        }
                    }

                    if (sameTypeNullKeys.Count > 0)
                    {
                        // The unset folder is titled by the key's text followed by "未設定". The
                        // unsupported folder is titled by the same text followed by "非対応".
                        unsetName = title + "未設定";
                        unsetNode = CreateEntityTreeNode(setting, depth + 1, entityTreePropertyValues, sameTypeNullKeys, unsetName, n1 + unsetName);

                        if (unsetNode != null)
                        {
                            snodes.Add(unsetNode);
                        }
                    }

                    if (sameTypeUnsupportedKeys.Count > 0)
                    {
                        unsupportedName = title + "非対応";
                        unsupportedNode = CreateEntityTreeNode(setting, depth + 1, entityTreePropertyValues, sameTypeUnsupportedKeys, unsupportedName, n1 + unsupportedName);

                        if (unsupportedNode != null)
                        {
                            snodes.Add(unsupportedNode);
                        }
                    }

                    if (paramCountIsOne == false)
                    {
                        // The key folder takes the children gathered in snodes. Its Name extends
                        // the parent's hierarchy name with the title.
                        folderNode = new EntityTreeNode();
                        folderNode.Text = title;
                        folderNode.Name = string.IsNullOrEmpty(nodeName) ? title : nodeName + "|" + title;
                        folderNode.Nodes.AddRange(snodes);
                        nodes.Add(folderNode);
                    }
                }
            }

            // A non-root node that received keys but produced no groups is dropped, unless ShowAll
            // is on or some value was hidden. The root at depth 0 and nodes with no keys are
            // always kept.
            if (nodes.Count == 0 && depth != 0 && keys.Count != 0 && showAll == false && isColorHidden == false)
            {
                return null;
            }

            EntityTreeNode treenode = new EntityTreeNode();

            treenode.Text = nodeText;
            treenode.Name = string.IsNullOrEmpty(nodeName) ? nodeText : nodeName;

            treenode.Nodes.AddRange(nodes);

            return treenode;
        }

        // グリッド作成
        private void InitializeDataGridView()
        {
            // Both flags stay true while the columns are rebuilt and are cleared again at the end.
            noSelectionChanged = true;
            noColumnWidthChanged = true;

            // Each list parameter becomes one column, added in order after the grid is cleared.
            // Column i therefore matches listParams[i].
            string[] listParams = settings.GetListParams();
            Dictionary<string, uint> listColumnWidths = settings.GetListColumnWidths();

            this.dataGridView.SuspendLayout();

            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.Columns.Clear();

            for (int i = 0; i < listParams.Length; i++)
            {
                string param = listParams[i];

                PropertyInfo info = Application.PropertyInfos.FindInfo(param);
                // An unknown parameter keeps its own name as the column title, so the columns
                // stay in step with the list parameters.
                string title = param;
                if (info != null)
                    title = info.Name;

                string dataPropName = listParams[i];
                // The column Name is the parameter key, and saved widths are looked up by that
                // name later. DataPropertyName is the column index as text, so bound data must use
                // columns named "0", "1" and so on.
                int index = this.dataGridView.Columns.Add(dataPropName, title);

                int i0 = i;
                this.dataGridView.Columns[index].DataPropertyName = i0.ToString();
            }

            {
                // A trailing untitled column is added after the parameter columns and set to Fill,
                // so it takes up the remaining width.
                string title = "";

                string dataPropName = "dummy";

                this.dataGridView.Columns.Add(dataPropName, title);
            }

            // Columns are first sized to their headers. The loop below then applies saved widths.
            this.dataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader);

            int dummy_i = this.dataGridView.ColumnCount - 1;
            this.dataGridView.Columns[dummy_i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            for (int i = 0; i < listParams.Length; i++)
            {
                uint width = 0;
                // A saved width of 0 counts as missing. Such a column, like any without a saved
                // width, is widened to at least 125 scaled for DPI but never narrowed.
                if (listColumnWidths.TryGetValue(dataGridView.Columns[i].Name, out width) && width > 0)
                {
                    dataGridView.Columns[i].Width = (int)width;
                }
                else
                {
                    int min_width = Application.DpiHelper.ToDevice(125);

                    if (dataGridView.Columns[i].Width < min_width)
                    {
                        dataGridView.Columns[i].Width = min_width;
                    }
                }
            }

            this.dataGridView.ResumeLayout();

            noSelectionChanged = false;
            noColumnWidthChanged = false;
        }

        // リストをクリアする。
        private void SetListClear()
        {
            // Clears list state: the fixed row colours, the document's pickup item and the two
            // bulk-action buttons. The DataSource is detached before the table and view are
            // dropped.
            DataGridViewClearFixColor();
            document.SetPickupRubberItem(null);
            allSelectFlatButton.Enabled = false;
            allDeleteFlatButton.Enabled = false;
            this.dataGridView.DataSource = null;
            this.dataTable = null;
            this.dataView = null;
        }
    }
}
