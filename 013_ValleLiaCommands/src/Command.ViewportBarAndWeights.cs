/*
 * Drives numbered viewport bars, resolves line-pattern numbers, builds the weight-aggregation
 * parts tree and reads custom and external property settings for commands. Viewport-bar methods
 * first look up the panel for a bar number, switch the bar on through the main form's command
 * strings when needed, hand the contents to the database and then redraw the panel. The
 * weight-tree methods build WinForms nodes from the spot-parts tree one level at a time, leaving a
 * placeholder child under unexpanded folders that a later call replaces with real children. The
 * aggregate query builds these trees off screen, expands every placeholder while walking them and
 * collects the folder IDs of the leaf items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Primitives;
using CustomPatterns = ValleLia.Entities.Drawing.CustomPatterns;
using Viewport = ValleLia.Drawing.Viewport;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Fills viewport bar number no and makes it visible. A hidden or disabled panel is first
        /// resized through the main form, then the database receives the contents. The bar command
        /// is invoked only when it is enabled but unchecked, so a bar that is already shown is not
        /// toggled off. The focus request is honoured only on that switch-on path. Redraw then
        /// updates the whole top-level control after a resize and only the panel otherwise.
        /// </summary>
        protected void ShowViewportBar(int no, UInt32Collection ids
            , UInt32CollectionDictionary externalIDs, Viewport baseViewport, bool addBaseAngle
            , ValleLia.Math.View view, Point origin, double scale, PointArray pointsIncludeFitRange, bool focus)
        {
            ViewportPanel vp = ((ValleLia.Drawing.Document)document).get_ViewportPanel(no);
            GC.KeepAlive(this);
            if (vp != null)
            {
                // The same flag chooses between a plain panel update and a top-level update at the
                // end of the method.
                bool resize = vp.DrawingPanel.Visible == false || vp.DrawingPanel.Enabled == false;
                if (resize)
                {
                    Application.MainForm.OnCommand("Main.ViewportBar.Resize|" + no);
                }

                database.UpdateViewportBar(no, ids, externalIDs, baseViewport, addBaseAngle, view, origin, scale, pointsIncludeFitRange);

                CommandStatus status = new CommandStatus();
                Application.MainForm.OnCommandStatus("Main.ViewportBar|" + no, status);
                if (status.Enabled == true && status.Checked == false)
                {
                    Application.MainForm.OnCommand("Main.ViewportBar|" + no);

                    if (focus == true && document != null)
                    {
                        vp.DrawingPanel.Focus();
                    }
                }

                vp.DrawingPanel.SetRedrawLayout(false);
                if (resize)
                {
                    vp.DrawingPanel.TopLevelControl.Update();
                }
                else
                {
                    vp.DrawingPanel.Update();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same as the full overload, with addBaseAngle fixed to false.
        /// </summary>
        protected void ShowViewportBar(int no, UInt32Collection ids
            , UInt32CollectionDictionary externalIDs, Viewport baseViewport
            , ValleLia.Math.View view, Point origin, double scale, PointArray pointsIncludeFitRange, bool focus)
        {
            ShowViewportBar(no, ids, externalIDs, baseViewport, false, view, origin, scale, pointsIncludeFitRange, focus);
        }

        /// <summary>
        /// Follows the same resize, show and redraw sequence as the other overload, but gives
        /// sourceNo to the database instead of explicit ids, view, origin and scale. It never moves
        /// focus.
        /// </summary>
        public void ShowViewportBar(int no, int sourceNo)
        {
            ViewportPanel vp = ((ValleLia.Drawing.Document)document).get_ViewportPanel(no);
            GC.KeepAlive(this);
            if (vp != null)
            {
                bool resize = vp.DrawingPanel.Visible == false || vp.DrawingPanel.Enabled == false;
                if (resize)
                {
                    Application.MainForm.OnCommand("Main.ViewportBar.Resize|" + no);
                }

                database.UpdateViewportBar(no, sourceNo);

                CommandStatus status = new CommandStatus();
                Application.MainForm.OnCommandStatus("Main.ViewportBar|" + no, status);
                if (status.Enabled == true && status.Checked == false)
                {
                    Application.MainForm.OnCommand("Main.ViewportBar|" + no);
                }

                vp.DrawingPanel.SetRedrawLayout(false);
                if (resize)
                {
                    vp.DrawingPanel.TopLevelControl.Update();
                }
                else
                {
                    vp.DrawingPanel.Update();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads the current view of bar no straight from the database, without checking the panel.
        /// </summary>
        protected ValleLia.Math.View GetViewportBarView(int no)
        {
            ValleLia.Math.View view = database.GetViewportBarView(no);
            GC.KeepAlive(this);
            return view;
        }

        /// <summary>
        /// Returns false without touching the database when the panel does not exist or its layout
        /// is inactive. Otherwise it invokes the bar command, adds the entities and redraws,
        /// returning true.
        /// </summary>
        protected bool AddEntitiesToViewportBar(int no, UInt32Collection ids
            , UInt32CollectionDictionary externalIDs)
        {
            ViewportPanel vp = ((ValleLia.Drawing.Document)document).get_ViewportPanel(no);
            GC.KeepAlive(this);
            if (vp == null)
            {
                return false;
            }
            if (vp.Layout.IsActive == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            CommandStatus status = new CommandStatus();
            Application.MainForm.OnCommandStatus("Main.ViewportBar|" + no, status);
            // The command is invoked when the status is disabled or unchecked. An enabled, checked
            // bar is left as it is.
            if (status.Enabled == false || status.Checked == false)
            {
                Application.MainForm.OnCommand("Main.ViewportBar|" + no);
            }

            database.AddEntitiesToViewportBar(no, ids, externalIDs);
            vp.DrawingPanel.SetRedrawLayout(false);
            vp.DrawingPanel.Update();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Mirrors AddEntitiesToViewportBar, using the same panel checks, command handling and
        /// redraw, but removes the given entities instead of adding them.
        /// </summary>
        protected bool RemoveEntitiesToViewportBar(int no, UInt32Collection ids
            , UInt32CollectionDictionary externalIDs)
        {
            ViewportPanel vp = ((ValleLia.Drawing.Document)document).get_ViewportPanel(no);
            GC.KeepAlive(this);
            if (vp == null)
            {
                return false;
            }
            if (vp.Layout.IsActive == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            CommandStatus status = new CommandStatus();
            Application.MainForm.OnCommandStatus("Main.ViewportBar|" + no, status);
            if (status.Enabled == false || status.Checked == false)
            {
                Application.MainForm.OnCommand("Main.ViewportBar|" + no);
            }

            database.RemoveEntitiesToViewportBar(no, ids, externalIDs);
            vp.DrawingPanel.SetRedrawLayout(false);
            vp.DrawingPanel.Update();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Gathers the ID of every database entity flagged as newly created and removes those IDs
        /// from each active bar. No external IDs are passed.
        /// </summary>
        protected void RemoveNewEntitiesToViewportBar()
        {
            UInt32Collection ids = new UInt32Collection();
            foreach (DbEntity entity in database.Entities)
            {
                if (entity.IsStatusCreate == true)
                {
                    ids.Add(entity.ID);
                }
            }
            // Bar numbers 0 through 9 are tried. Numbers with no panel or with an inactive layout
            // are skipped.
            for (int no = 0; no < 10; no++)
            {
                ViewportPanel vp = ((ValleLia.Drawing.Document)document).get_ViewportPanel(no);
                GC.KeepAlive(this);
                if (vp != null && vp.Layout.IsActive == true)
                {
                    database.RemoveEntitiesToViewportBar(no, ids, null);
                    vp.DrawingPanel.SetRedrawLayout(false);
                    vp.DrawingPanel.Update();
                }
            }

			GC.KeepAlive(this);
        }

        /// <summary>
        /// Reports false for a missing panel or an inactive layout without asking the database.
        /// </summary>
        protected bool ContainsEntityInViewportBar(int no, EntityKey entityKey)
        {
            ViewportPanel vp = ((ValleLia.Drawing.Document)document).get_ViewportPanel(no);
            GC.KeepAlive(this);
            if (vp == null)
            {
                return false;
            }
            if (vp.Layout.IsActive == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool result = database.ContainsEntityInViewportBar(no, entityKey);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns a pattern number for name and pattern. A null or empty pattern gives 1.
        /// Otherwise the built-in patterns are searched first, then the custom-patterns entity,
        /// which is created if the document has none.
        /// </summary>
        protected short GetPatternNo(string name, float[] pattern, bool addDifferentName)
        {
            if (pattern != null && pattern.Length > 0)
            {
                PatternsEx patterns = database.Patterns;
                GC.KeepAlive(this);
                // A nonzero result means the built-in table already holds this name and pattern,
                // so no custom entry is needed.
                short no = patterns.Find(name, pattern);
                if (no != 0)
                {
                    GC.KeepAlive(this);
                    return no;
                }

                CustomPatterns customPatterns = database.FindEntity(typeof(CustomPatterns)) as CustomPatterns;
                GC.KeepAlive(this);
                if (customPatterns == null)
                {
                    customPatterns = database.CreateEntity(typeof(CustomPatterns)) as CustomPatterns;
                    GC.KeepAlive(this);
                }

                string newName = name;
                int count = 1;
                // When the name exists with a different pattern, suffixed names are probed until
                // one matches the pattern or one is free. For example, with "Dash" and "Dash(2)"
                // both taken by other patterns, the loop checks "Dash(2)", then "Dash(3)", and
                // stops there if that name is unused.
                no = customPatterns.Find(name);
                if (no != 0)
                {
                    // The loop ends only by returning a matching number or by breaking with no ==
                    // 0. In the break case newName holds the first unused suffixed name.
                    for (; ; )
                    {
                        if (customPatterns.IsEqualPattern(no, pattern) == true)
                        {
                            GC.KeepAlive(this);
                            return no;
                        }

                        count++;
                        newName = string.Format("{0}({1})", name, count);
                        no = customPatterns.Find(newName);
                        if (no == 0) break;
                    }
                }

                // When addDifferentName is false, an existing custom entry with the same pattern
                // under any name is reused instead of adding a renamed copy.
                if (addDifferentName == false)
                {
                    no = customPatterns.Find(pattern);
                }

                if (no == 0)
                {
                    no = customPatterns.Add(newName, pattern);
                }
                GC.KeepAlive(this);
                return no;
            }
            // 1 is the number returned when no pattern data is given.
            return 1;
        }

        /// <summary>
        /// Defaults addDifferentName to true, so a name clash with a different pattern adds a new
        /// suffixed entry.
        /// </summary>
        protected short GetPatternNo(string name, float[] pattern)
        {
            return GetPatternNo(name, pattern, true);
        }

        /// <summary>
        /// Finds the document's floor-height entity and creates one when none is found, so later
        /// calls get the same entity.
        /// </summary>
        protected FloorHeight GetFloorHeightEntity()
        {
            FloorHeight floorHeight = database.FindEntity(typeof(FloorHeight)) as FloorHeight;
            GC.KeepAlive(this);
            if (floorHeight == null)
            {
                floorHeight = database.CreateEntity(typeof(FloorHeight)) as FloorHeight;
                GC.KeepAlive(this);
            }
            GC.KeepAlive(this);
            return floorHeight;
        }

        #region 重量集計

        public static System.Windows.Forms.TreeNode BuildWeightTreeNodes(SpotPartsTreeLanguage languageType, string path, string pathSel, int level, int[] levels, string topname, System.Windows.Forms.TreeNodeCollection nodes, bool @checked)
        {
            SpotPartsTreeItem spotPartsTreeItem;
            // An unknown path adds nothing and returns null.
            SpotPartsTree rootNode = Application.get_SpotPartsTreeSystem(languageType).FindTreeByFullName(path);
            if (rootNode == null) return null;
            // The exclusion names below are looked up by key in this value list for the given
            // language.
            ValueList valueList = Application.get_ValueLists(languageType)["RemovePartsSubSetFromSpotPartsTree"];

            TreeNode weightNode = null;
            foreach (SpotPartsTree childNode in rootNode)
            {
                // 配管またはケーブルは除く
                if (level == 1 && (childNode.Name == valueList.get_NameOfValue("Neck") || childNode.Name == valueList.get_NameOfValue("Wire") || childNode.Name == valueList.get_NameOfValue("Equipment")))
                {
                    continue;
                }
                if (level == 2 && (childNode.Name == valueList.get_NameOfValue("RefrigerantPipe2Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantPipe3Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantPipe20mm2Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantPipe20mm3Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantAluminumPipe2Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantAluminumPipe3Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantAluminumPipe20mm2Tube")
                 || childNode.Name == valueList.get_NameOfValue("RefrigerantAluminumPipe20mm3Tube")
                 || childNode.Name == valueList.get_NameOfValue("Cable")))
                {
                    continue;
                }
                // A node is shown (popable) when it is a leaf, when levels is the single entry
                // {0}, or when level equals a running sum of levels. For example, with levels
                // {1,2} depths 1 and 3 are shown. Depth 2 is not shown, and its name is prefixed
                // onto the depth-3 text.
                bool popable = false;
                if (childNode.Count != 0)
                {
                    int length = levels.Length;
                    // A zero entry ends the running sum. If the sum passes level without equalling
                    // it, the node stays hidden.
                    if (length != 1 || levels[0] != 0)
                    {
                        int n = 0;
                        for (int no = 0; no < length; no++)
                        {
                            int val = levels[no];
                            if (val == 0) break;
                            n += val;
                            if (n == level)
                            {
                                popable = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        popable = true;
                    }
                }
                else
                {
                    popable = true;
                }

                // When the node is hidden, its children go into the same collection and carry its
                // name in topName.
                System.Windows.Forms.TreeNodeCollection currNodes = nodes;
                string topName = childNode.Name;
                if (!String.IsNullOrEmpty(topname)) topName = topname + " " + topName;

                TreeNode curNode = null;
                // A shown node's Name is the full backslash path, which BuildWeightTreeNode later
                // uses to expand it. A leaf's Tag holds its tree items.
                if (popable == true)
                {
                    curNode = new TreeNode();
                    string childnodename = childNode.Name;
                    curNode.Name = path + "\\" + childnodename;
                    curNode.Text = topName;
                    curNode.Checked = @checked;
                    if (childNode.Count != 0)
                    {
                        curNode.ImageKey = "Folder";
                        curNode.SelectedImageKey = "Folder";
                    }
                    else
                    {
                        curNode.ImageKey = "File";
                        curNode.SelectedImageKey = "File";
                        List<SpotPartsTreeItem> treeItems = new List<SpotPartsTreeItem>();
                        for (int no = 0; no < childNode.TreeItemCount; no++)
                        {
                            spotPartsTreeItem = childNode.get_TreeItem(no);
                            if (spotPartsTreeItem.PartsID.IsElPipeNonUsePartsID() == true)
                            {
                                continue;
                            }
                            treeItems.Add(spotPartsTreeItem);
                        }
                        // Items whose PartsID is flagged by IsElPipeNonUsePartsID are left out, so
                        // the Tag list may be empty.
                        curNode.Tag = treeItems;
                    }
                    nodes.Add(curNode);
                    currNodes = curNode.Nodes;
                    // Children inherit this node's check state, and the prefix is reset because
                    // this node already shows the accumulated text.
                    @checked = curNode.Checked;
                    topName = "";
                    string childcurnodename = childNode.Name;
                    if (pathSel.StartsWith(path + "\\" + childcurnodename)) weightNode = curNode;
                }

                if (childNode.Count == 0)
                {
                    continue;
                }

                // A shown folder that is not on the selection path gets only a placeholder named
                // dummy_node and is not recursed into. With an empty pathSel, every shown folder
                // is left unexpanded this way.
                if (popable == true)
                {
                    string childnodename = childNode.Name;
                    if (!pathSel.StartsWith(path + "\\" + childnodename))
                    {
                        System.Windows.Forms.TreeNode subNode = new System.Windows.Forms.TreeNode();
                        subNode.Name = "dummy_node";
                        currNodes.Add(subNode);
                        continue;
                    }
                }

                string childNodeName = childNode.Name;
                // Folders on the selection path, and hidden folders, are built at once. A shown
                // node is expanded after its children are added.
                TreeNode node = BuildWeightTreeNodes(languageType, path + "\\" + childNodeName, pathSel, level + 1, levels, topName, currNodes, @checked);
                if (node != null) weightNode = node;
                if (popable == true)
                {
                    curNode.Expand();
                }
            }

            return weightNode;
        }

        /// <summary>
        /// Expands a node built with a placeholder. It acts only when the node's sole child is
        /// named dummy_node, so a second call, or a call on a leaf, does nothing.
        /// </summary>
        public static void BuildWeightTreeNode(SpotPartsTreeLanguage languageType, TreeNode node)
        {
            if (node.Nodes.Count != 1)
            {
                return;
            }
            string dummyNodeName = "dummy_node";
            if (node.Nodes[0].Name != dummyNodeName)
            {
                return;
            }
            // With levels {0}, takeLevelSum returns its base unchanged, so the build depth is
            // node.Level + 2. A root node of a tree started at depth 1 has Level 0, so its
            // children are built as depth 2 and get the depth-2 exclusions.
            int[] levels = new int[] { 0 };
            int level = node.Level + 1;
            // For other arrays this sums the first baseLevel entries. For example, {1,2} with base
            // 1 gives 1.
            int takeLevelSum(int[] levelArray, int baseLevel)
            {
                int sum = 0;
                int n = levelArray.Length;
                if (n == 1 && levelArray[0] == 0) return baseLevel;
                for (int no = 0; no < n; no++)
                {
                    if (baseLevel <= no) break;
                    sum += levelArray[no];
                }
                return sum;
            }
            level = takeLevelSum(levels, level);

            // The placeholder is removed first. An empty-named node is left with no children.
            node.Nodes.Clear();
            if (!string.IsNullOrEmpty(node.Name))
            {
                string text = "";
                BuildWeightTreeNodes(languageType, node.Name, text, level + 1, levels, text, node.Nodes, node.Checked);
            }
        }

        /// <summary>
        /// Collects folder full IDs of the parts under three fixed category paths, whose last
        /// segments come from the PartsSubSetTreeCategory value list. The three results are
        /// appended in order without removing duplicates across paths.
        /// </summary>
        public static StringCollection GetAggregateWeightFolderFullIDs(SpotPartsTreeLanguage languageType)
        {
            ValueList valueList = Application.get_ValueLists(languageType)["PartsSubSetTreeCategory"];
            string materialTargetName = valueList.get_NameOfValue("PipeMaterial");
            string partsTargetName = valueList.get_NameOfValue("JointParts");
            string valveTartgetName = valueList.get_NameOfValue("ValveParts");

            int[] levels = new int[] { 0 };

            StringCollection list = new StringCollection();

            // 材料→管材
            string path1 = ("材料" + "\\" + materialTargetName);
            list.AddRange(GetWeightFolderFullIDs(languageType, path1, levels));
            // 配管[部材]→継手
            string path2 = ("配管[部材]" + "\\" + partsTargetName);
            list.AddRange(GetWeightFolderFullIDs(languageType, path2, levels));
            // 配管[部材]→弁
            string path3 = ("配管[部材]" + "\\" + valveTartgetName);
            list.AddRange(GetWeightFolderFullIDs(languageType, path3, levels));

            return list;
        }

        /// <summary>
        /// Builds a tree for one path in a TreeView that is never shown, then flattens it. An
        /// unknown path yields an empty collection.
        /// </summary>
        private static StringCollection GetWeightFolderFullIDs(SpotPartsTreeLanguage languageType, string path, int[] levels)
        {
            string pathSel = "";
            TreeView treeView = new TreeView();
            BuildWeightTreeNodes(languageType, path, pathSel, 1, levels, pathSel, treeView.Nodes, false);
            return ParseWeightNodes(languageType, treeView.Nodes);
        }

        /// <summary>
        /// Walks nodes depth first. Leaf nodes add their items' FolderFullIDs, and folders
        /// contribute the IDs found beneath them.
        /// </summary>
        private static StringCollection ParseWeightNodes(SpotPartsTreeLanguage languageType, TreeNodeCollection nodes)
        {
            StringCollection parseData = new StringCollection();

            foreach (TreeNode node in nodes)
            {
                // Expanding first replaces a placeholder with real children. Without this step a
                // collapsed folder would contribute nothing.
                BuildWeightTreeNode(languageType, node);
                if (node.Tag is List<SpotPartsTreeItem> treeitems)
                {
                    foreach (SpotPartsTreeItem treeItem in treeitems)
                    {
                        // Duplicates are skipped only against this call's collection. IDs appended
                        // from child calls are not checked.
                        if (parseData.Contains(treeItem.FolderFullID) == false)
                        {
                            parseData.Add(treeItem.FolderFullID);
                        }
                    }
                    continue;
                }

                StringCollection parseNodeData = ParseWeightNodes(languageType, node.Nodes);
                parseData.AddRange(parseNodeData);
            }
            return parseData;
        }

        #endregion



        #region カスタムプロパティと連動プロパティ

        /// <summary>
        /// Returns false for a null or empty ID and for the two external-property commands
        /// themselves. Any other ID is disabled when its CommandInfo sets DisableExternalProperty
        /// or when this instance's DisableExternalProperty is true.
        /// </summary>
        public bool IsDisableExternalPropertyCommand(string commandID)
        {
            if (string.IsNullOrEmpty(commandID) == false
                 && commandID != "Cmd.Drawing.ExternalProperty"
                 && commandID != "Cmd.Drawing.UpdateExternalPropertyForExternal")
            {
                CommandInfo commandInfo = Application.CommandInfos[commandID];
                if (commandInfo != null && commandInfo.DisableExternalProperty)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                if (DisableExternalProperty == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks this command's own ID.
        /// </summary>
        public bool IsDisableExternalPropertyCommand()
        {
            string commandID = this.id;
            return IsDisableExternalPropertyCommand(commandID);
        }

        /// <summary>
        /// Finds the custom-property settings entity and creates one if the document has none.
        /// </summary>
        protected ValleLia.Entities.Drawing.CustomPropertySettings GetCustomPropertySettingsEntity()
        {
            ValleLia.Entities.Drawing.CustomPropertySettings entity = database.FindEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
            GC.KeepAlive(this);
            if (entity == null)
            {
                entity = database.CreateEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
                GC.KeepAlive(this);
            }
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Maps converted category names to property names. The document's settings entity is read
        /// first, and its names are added without duplicate checks. Names from the local
        /// CustomPropertySettings.dat file are then appended only when not already listed. If the
        /// entity is missing or the file fails to load, that source is skipped.
        /// </summary>
        protected Dictionary<string, List<string>> GetCustomPropertyNamesDic()
        {
            Dictionary<string, List<string>> customPropertyNamesDic = new Dictionary<string, List<string>>();

            ValleLia.Entities.Drawing.CustomPropertySettings entity = database.FindEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
            GC.KeepAlive(this);
            if (entity != null)
            {
                // Keys are converted with ConvertCategoryName, and the converted name is used both
                // as the dictionary key and for the settings lookup.
                ValleLia.Tools.CustomPropertySettings treeSettings = entity.GetCustomPropertySettings();
                foreach (string categoryName in treeSettings.Keys)
                {
                    string name = CustomPropertySetting.ConvertCategoryName(categoryName);
                    if (!customPropertyNamesDic.ContainsKey(name)) customPropertyNamesDic[name] = new List<string>();
                    foreach (CustomPropertySetting setting in treeSettings.GetCustomPropertySettings(name))
                    {
                        customPropertyNamesDic[name].Add(setting.PropertyName);
                    }
                }
            }
            ValleLia.Tools.CustomPropertySettings treeSettings2 = new ValleLia.Tools.CustomPropertySettings();
            string _path = Application.Directories.LocalDataFiles + "CustomPropertySettings.dat";
            if (treeSettings2.Load(_path) == true)
            {
                foreach (string categoryName in treeSettings2.Keys)
                {
                    string name = CustomPropertySetting.ConvertCategoryName(categoryName);
                    if (!customPropertyNamesDic.ContainsKey(name)) customPropertyNamesDic[name] = new List<string>();
                    foreach (CustomPropertySetting setting in treeSettings2.GetCustomPropertySettings(name))
                    {
                        // A linear search through the existing names for this category keeps file
                        // entries from repeating names that are already listed.
                        bool isExists = false;
                        foreach (string itemName in customPropertyNamesDic[name])
                        {
                            if (itemName == setting.PropertyName)
                            {
                                isExists = true;
                                break;
                            }
                        }
                        if (isExists == false)
                        {
                            customPropertyNamesDic[name].Add(setting.PropertyName);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return customPropertyNamesDic;
        }

        /// <summary>
        /// Finds the external-property settings entity and creates one if none exists.
        /// </summary>
        protected ValleLia.Entities.Drawing.ExternalPropertySettings GetExternalPropertySettingsEntity()
        {
            ValleLia.Entities.Drawing.ExternalPropertySettings entity = database.FindEntity(typeof(ValleLia.Entities.Drawing.ExternalPropertySettings)) as ValleLia.Entities.Drawing.ExternalPropertySettings;
            GC.KeepAlive(this);
            if (entity == null)
            {
                entity = database.CreateEntity(typeof(ValleLia.Entities.Drawing.ExternalPropertySettings)) as ValleLia.Entities.Drawing.ExternalPropertySettings;
                GC.KeepAlive(this);
            }
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Passes null as the second argument of the two-parameter overload.
        /// </summary>
        protected void LoadExternalProperty(bool all)
        {
            LoadExternalProperty(all, null);
        }

        #endregion

    }
}
