/*
 * Lets the user pick a printer, choose which scenes to print from a tree grouped by tab, and
 * choose per-page printing with a resolution slider or table format. The tree has tab nodes at the
 * top, scene nodes tagged with their Scene beneath them, and, in per-page mode only, one child
 * node per viewpoint. Switching modes moves the viewpoint nodes in and out of the tree, parking
 * them in viewpointNodesList so their check and expand states come back when per-page mode is
 * chosen again. Results come out through GetOutputScenes, one entry per checked scene, or
 * GetOutputScenesViewpoints, one scene clone per checked viewpoint; the mode and resolution are
 * loaded when the dialog is shown and saved when it closes.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms.Controls;

namespace ValleLia.Shading
{
    public partial class ShadingScenePrintDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// The caller's document; the printer combo writes the chosen printer name into its
        /// PrinterSettings, and the property button passes it on. May be null, in which case
        /// printer choices are not stored anywhere.
        /// </summary>
        System.Drawing.Printing.PrintDocument docToPrint;
        /// <summary>
        /// Holds the tab node that CheckTreeItem asked to scroll to while the tree had no handle
        /// yet; OnShown applies it.
        /// </summary>
        System.Windows.Forms.TreeNode setTopNode;
        /// <summary>
        /// Viewpoint nodes detached by DeleteViewpointNodes, keyed by scene. AddViewpointNodes
        /// restores them and then sets this back to null, so it is non-null only while table format
        /// is selected.
        /// </summary>
        SceneViewpointNodesList viewpointNodesList;

        /// <summary>
        /// Set by the caller; without it the property button does nothing.
        /// </summary>
        public ShadingForm ShadingForm;

        public ShadingScenePrintDialog(Scenes scenes, System.Drawing.Printing.PrintDocument docToPrint)
        {
            InitializeComponent();
            // The border is switched to Sizable here after InitializeComponent set it to None, so
            // the dialog can be resized but never below the DPI-scaled minimum size.
            Application.DpiHelper.SetupDefaultFont(this);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

            var minSize = new System.Drawing.Size(Application.DpiHelper.ToDevice(274), Application.DpiHelper.ToDevice(360));
            this.MinimumSize = minSize;

            this.docToPrint = docToPrint;

            // Filled before any selection is attempted, because IndexOf searches these items.
            this.InitializePrinterNames();

            // Printer choice falls back in order: the printer already set on docToPrint, then the
            // printer a fresh PrintDocument reports (the system default), then the first installed
            // printer. With no installed printers nothing is selected.
            int index = -1;
            if (docToPrint != null)
            {
                string printer = docToPrint.PrinterSettings.PrinterName;
                index = this.comboBoxPrinters.IndexOf(printer);
            }
            if (index < 0)
            {
                string printer = (new System.Drawing.Printing.PrintDocument()).PrinterSettings.PrinterName;
                index = this.comboBoxPrinters.IndexOf(printer);
            }
            if (index >= 0)
            {
                this.comboBoxPrinters.SelectedIndex = index;
            }
            else if (this.comboBoxPrinters.Items.Count > 0)
            {
                this.comboBoxPrinters.SelectedIndex = 0;
            }

            // Image keys used by the tree: "Tab" for tab nodes, "File" for scene and viewpoint
            // nodes, and "Folder" for scene nodes while they hold viewpoint children.
            this.treeViewScenes.ImageList = Application.SmallImages.CreateImageList(16, 16, "Folder", "Tab", "File");
            this.SetTree(scenes);
        }

        public bool PrintPerPage
        {
            get
            {
                // Only the per-page radio is read; the table-format radio is assumed to be its
                // complement, which the setter keeps true.
                bool value = this.radioButtonPerPage.Checked;

                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Both radios are set explicitly rather than relying on grouping. A RadioButton
                // raises CheckedChanged only when its state actually changes, so setting the
                // current value does not rebuild the tree.
                this.radioButtonPerPage.Checked = value;
                this.radioButtonTableFormat.Checked = !value;

                GC.KeepAlive(this);
            }
        }

        public int Resolution
        {
            get
            {
                int value = this.trackBarResolution.Value;

                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Clamps to the track bar range before assigning, because TrackBar throws when
                // Value is outside Minimum..Maximum. With the range 1 to 20 from
                // InitializeComponent, 25 becomes 20 and 0 becomes 1.
                value = System.Math.Max(this.trackBarResolution.Minimum, value);
                value = System.Math.Min(this.trackBarResolution.Maximum, value);

                this.trackBarResolution.Value = value;

                GC.KeepAlive(this);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Loading the stored mode may change the per-page radio. If it turns off,
            // CheckedChanged removes the viewpoint nodes. If it stays on, no event fires, so the
            // viewpoint nodes are added explicitly below.
            this.AcquireParameters();
            if (this.PrintPerPage)
            {
                this.AddViewpointNodes();
                var sceneNodes = this.GetSceneNodes(this.treeViewScenes.Nodes);
                var length = sceneNodes.Length;
                // On first show, every ticked scene starts with only its first viewpoint ticked,
                // and unticked scenes keep all viewpoints cleared. NormalizeTreeCheckBox then
                // derives the scene and tab states from these children.
                for (int index = 0; index < length; index++)
                { 
                    var node = sceneNodes[index];

                    bool first = !this.treeViewScenes.IsCheckBoxUnchecked(node);
                    foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                    {
                        this.treeViewScenes.SetCheckBox(childNode, first);
                        first = false;
                    }
                }
                this.NormalizeTreeCheckBox();
            }

            // Applied after the viewpoint nodes are added, because adding and expanding them can
            // change which node is at the top.
            var topNode = this.setTopNode;
            if (topNode != null)
            {
                this.treeViewScenes.TopNode = topNode;
            }

            GC.KeepAlive(this);
        }

        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            // Closing with OK is blocked while no leaf node is checked; Cancel and other results
            // close without this check.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (!this.IsCheckedEndNodes(this.treeViewScenes.Nodes))
                {
                    Application.MessageBox.ShowError("印刷するシーンが選択されていません。", this.Text);
                    e.Cancel = true;
                }
            }

            GC.KeepAlive(this);
        }

        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Runs for every close, including Cancel, so the mode and resolution are saved even
            // when nothing is printed.
            this.UpdateParameters();
        }

        public void AcquireParameters()
        {
            string key;

            key = "ShadingScenePrintDialog.PrintPerPage";
            this.PrintPerPage = Application.Parameters.GetBoolean(key, true);

            key = "ShadingScenePrintDialog.ResolutionRatio";
            // Stored as an unsigned value; the Resolution setter clamps whatever comes back into
            // the track bar range.
            this.Resolution = (int)Application.Parameters.GetUInt32(key, 6);

            GC.KeepAlive(this);
        }

        public void UpdateParameters()
        {
            string key;

            key = "ShadingScenePrintDialog.PrintPerPage";
            Application.Parameters.set_Boolean(key, this.PrintPerPage);

            key = "ShadingScenePrintDialog.ResolutionRatio";
            Application.Parameters.set_UInt32(key, (uint)this.Resolution);

            GC.KeepAlive(this);
        }

        public Scenes GetOutputScenes()
        {
            var outputScenes = new Scenes();
            // Cleared so the tab order lists only tabs that actually receive a checked scene, in
            // tree order.
            outputScenes.TabOrder.Clear();

            foreach (System.Windows.Forms.TreeNode tabNode in this.treeViewScenes.Nodes)
            {
                foreach (System.Windows.Forms.TreeNode sceneNode in tabNode.Nodes)
                {
                    // Only fully checked scene nodes count here. Viewpoint children, if present,
                    // are not consulted.
                    if (this.treeViewScenes.IsCheckBoxChecked(sceneNode))
                    {
                        if (sceneNode.Tag is Scene scene)
                        {
                            if (!outputScenes.TabOrder.Contains(scene.TabName))
                            {
                                outputScenes.TabOrder.Add(scene.TabName);
                            }
                            outputScenes.AddByTab(scene);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return outputScenes;
        }

        public Scenes GetOutputScenesViewpoints()
        {
            var outputScenes = new Scenes();
            outputScenes.TabOrder.Clear();

            // Scene nodes are collected recursively, so viewpoint children are visited only
            // through their scene.
            var sceneNodes = this.GetSceneNodes(this.treeViewScenes.Nodes);
            var length = sceneNodes.Length;
            for (int index=0; index < length; index++)
            { 
                var sceneNode = sceneNodes[index];
                // A scene that is not unchecked may still have only some viewpoints checked; each
                // viewpoint is tested on its own below.
                if (!this.treeViewScenes.IsCheckBoxUnchecked(sceneNode))
                {
                    if (sceneNode.Tag is Scene scene)
                    {
                        // Counts every child, checked or not, so the index matches the viewpoint's
                        // position. For example, if the second and third of three viewpoints are
                        // checked, two clones are added with CurrentIndex 1 and 2.
                        int viewpointIndex = 0;
                        foreach (System.Windows.Forms.TreeNode viewpointNode in sceneNode.Nodes)
                        {
                            if (this.treeViewScenes.IsCheckBoxChecked(viewpointNode))
                            {
                                // A clone per viewpoint lets the same scene appear several times
                                // in the output, each copy pointing at a different viewpoint.
                                var viewScene = scene.Clone();
                                viewScene.Viewpoints.CurrentIndex = viewpointIndex;

                                if (!outputScenes.TabOrder.Contains(scene.TabName))
                                {
                                    outputScenes.TabOrder.Add(scene.TabName);
                                }
                                outputScenes.AddByTab(viewScene);
                            }

                            viewpointIndex++;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return outputScenes;
        }

        public void CheckTreeItem(string tabName, bool isChecked)
        {
            // Unknown tab names are ignored.
            if (!this.treeViewScenes.Nodes.ContainsKey(tabName))
            {
                GC.KeepAlive(this);
                return;
            }
            var tabNode = this.treeViewScenes.Nodes[tabName];
            if (tabNode == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The tab's new state is pushed down to its scenes and then the parent state is
            // refreshed from the tab.
            this.treeViewScenes.SetCheckBox(tabNode, isChecked);
            this.treeViewScenes.UpdateCheckBoxOfChildNode(tabNode);
            this.treeViewScenes.UpdateCheckBoxOfParentNode(tabNode);

            // Setting TopNode needs a created handle, so before the dialog is shown the node is
            // remembered and OnShown scrolls to it.
            if (!this.treeViewScenes.IsHandleCreated)
            {
                this.setTopNode = tabNode;
            }
            else
            {
                this.treeViewScenes.TopNode = tabNode;
            }
        }

        private void InitializePrinterNames()
        {
            this.comboBoxPrinters.Items.Clear();

            System.Drawing.Printing.PrinterSettings.StringCollection printers = null;
            // Any exception while enumerating printers leaves the combo empty rather than failing
            // the dialog.
            try
            {
                printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
            }
            catch (Exception)
            {
                printers = null;
            }
            if (printers == null)
            { 
                GC.KeepAlive(this);
                return;
            }

            var printerNames = new string[printers.Count];
            printers.CopyTo(printerNames, 0);

            this.comboBoxPrinters.Items.AddRange(printerNames);

            GC.KeepAlive(this);
        }

        private void SetTree(Scenes scenes)
        {
            if (scenes != null)
            {
                // A null scenes argument leaves the tree as it is; otherwise it is rebuilt from
                // scratch.
                this.treeViewScenes.Nodes.Clear();
                foreach (Scene scene in scenes)
                {
                    System.Windows.Forms.TreeNode tabNode = null;
                    // Tab nodes are keyed by tab name, so scenes sharing a tab name land under one
                    // tab node, created unchecked on first use.
                    if (!this.treeViewScenes.Nodes.ContainsKey(scene.TabName))
                    {
                        string tabType = "Tab";
                        tabNode = this.treeViewScenes.Nodes.Add(scene.TabName, scene.TabName, tabType, tabType);

                        this.treeViewScenes.SetCheckBox(tabNode, false);
                    }
                    else
                    {
                        tabNode = this.treeViewScenes.Nodes[scene.TabName];
                    }
                    if (tabNode == null)
                    { 
                        continue;
                    }

                    System.Windows.Forms.TreeNode sceneNode = null;
                    var nodeKey = scene.Name;
                    // Duplicate scene names within a tab get distinct keys while the displayed
                    // text stays the plain name: the first uses the name, the next "Name (2)",
                    // then "Name (3)". The last key tried is "Name (998)"; if all are taken the
                    // scene is left out of the tree.
                    for (int index = 2; index < 1000; index++)
                    {
                        if (!tabNode.Nodes.ContainsKey(nodeKey))
                        {
                            string sceneName;
                            string sceneType = "File";
                            sceneName = scene.Name;

                            sceneNode = tabNode.Nodes.Add(nodeKey, sceneName, sceneType, sceneType);
                            if (sceneNode == null)
                            { 
                                break;
                            }
                            sceneNode.Tag = scene;
                            this.treeViewScenes.SetCheckBox(sceneNode, false);
                            break;
                        }
                        else
                        {
                            nodeKey = $"{scene.Name} ({index})";
                        }
                    }
                }

                this.treeViewScenes.ExpandAll();

                GC.KeepAlive(this);
            }
        }

        private System.Windows.Forms.TreeNode[] GetSceneNodes(System.Windows.Forms.TreeNodeCollection nodes)
        {
            var result = new List<System.Windows.Forms.TreeNode>();

            // Descent stops at any node tagged with a Scene, so viewpoint nodes are never
            // returned. Leaf nodes without a Scene tag are skipped.
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (node.Tag is Scene)
                {
                    result.Add(node);
                    continue;
                }
                if (node.Nodes.Count > 0)
                {
                    result.AddRange(this.GetSceneNodes(node.Nodes));
                    continue;
                }
            }

            GC.KeepAlive(this);
            return result.ToArray();
        }

        private void AddViewpointNodes()
        {
            // Remembered and restored at the end, because adding and expanding children can scroll
            // the tree.
            var topNode = this.treeViewScenes.TopNode;

            var sceneNodes = this.GetSceneNodes(this.treeViewScenes.Nodes);
            var length = sceneNodes.Length;
            for (int index=0; index < length; index++)
            { 
                var node = sceneNodes[index];
                if (node.Tag is Scene scene)
                {
                    // Scenes that already have viewpoint children are left untouched, so calling
                    // this twice adds nothing.
                    if (node.Nodes.Count > 0)
                    {
                        continue;
                    }

                    node.ImageKey = "Folder";
                    node.SelectedImageKey = "Folder";

                    bool isChecked = this.treeViewScenes.IsCheckBoxChecked(node);
                    if (this.viewpointNodesList != null)
                    {
                        var viewpointNodes = this.viewpointNodesList.Find(scene);
                        if (viewpointNodes != null)
                        {
                            // notChecked turns true once any restored viewpoint of a checked scene
                            // is checked. If none is, the first viewpoint is checked so a checked
                            // scene never ends up with no checked viewpoint.
                            bool notChecked = false;
                            System.Windows.Forms.TreeNode firstNode = null;
                            foreach (var viewpointNode in viewpointNodes.ViewpointNodeList)
                            {
                                node.Nodes.Add(viewpointNode);

                                if (isChecked)
                                {
                                    if (firstNode == null)
                                    {
                                        firstNode = viewpointNode;
                                    }
                                    if (!notChecked)
                                    {
                                        notChecked = this.treeViewScenes.IsCheckBoxChecked(viewpointNode);
                                    }
                                }
                                else
                                {
                                    // An unchecked scene gets all its restored viewpoints cleared,
                                    // discarding their earlier states.
                                    this.treeViewScenes.SetCheckBox(viewpointNode, false);
                                }
                            }

                            if (isChecked)
                            {
                                if (!notChecked && firstNode != null)
                                {
                                    this.treeViewScenes.SetCheckBox(firstNode, true);
                                }
                            }

                            if (viewpointNodes.Expand)
                            {
                                node.Expand();
                            }
                        }
                    }
                    else
                    {
                        // New viewpoint nodes use the zero-based index as key and the one-based
                        // number as text. Only the first takes the scene's checked state. For
                        // example, a checked scene with three viewpoints gets "1" checked and "2"
                        // and "3" unchecked.
                        for (int viewpointIndex = 0; viewpointIndex < scene.Viewpoints.Count; viewpointIndex++)
                        {
                            string nodeName = $"{viewpointIndex + 1}";
                            string nodeKey = $"{viewpointIndex}";
                            string types = "File";
                            var viewNode = node.Nodes.Add(nodeKey, nodeName, types, types);

                            this.treeViewScenes.SetCheckBox(viewNode, isChecked);
                            isChecked = false;
                        }

                        node.Expand();
                    }
                }
            }

            // Parked nodes have been reattached, so the list is released. This also lets the next
            // DeleteViewpointNodes park them again.
            this.viewpointNodesList = null;
            this.treeViewScenes.TopNode = topNode;

            GC.KeepAlive(this);
        }

        private void DeleteViewpointNodes()
        {
            // Runs only when nothing is parked yet, so a second call without an AddViewpointNodes
            // in between does nothing.
            if (this.viewpointNodesList == null)
            {
                var sceneNodes = this.GetSceneNodes(this.treeViewScenes.Nodes);
                var length = sceneNodes.Length;
                for (int index=0; index < length; index++)
                { 
                    var node = sceneNodes[index];
                    if (node.Tag is Scene scene)
                    {
                        if (node.Nodes.Count == 0)
                        {
                            continue;
                        }

                        node.ImageKey = "File";
                        node.SelectedImageKey = "File";

                        if (this.viewpointNodesList == null)
                        {
                            this.viewpointNodesList = new SceneViewpointNodesList();
                        }

                        var viewpointNodes = new SceneViewpointNodes();
                        viewpointNodes.Scene = scene;
                        // The expand state is recorded so AddViewpointNodes can expand only the
                        // scenes that were open.
                        viewpointNodes.Expand = node.IsExpanded;
                        foreach (System.Windows.Forms.TreeNode viewpointNode in node.Nodes)
                        {
                            viewpointNodes.ViewpointNodeList.Add(viewpointNode);
                        }
                        this.viewpointNodesList.Add(viewpointNodes);

                        // Read before the children are removed, because the indeterminate state
                        // depends on them.
                        bool isIndeterminate = this.treeViewScenes.IsCheckBoxIndeterminate(node);

                        node.Nodes.Clear();

                        // A partly selected scene becomes fully checked once its viewpoints are
                        // gone, so it is still printed in table format; checked and unchecked
                        // scenes keep their state.
                        if (isIndeterminate)
                        {
                            this.treeViewScenes.SetCheckBox(node, true);
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        private void NormalizeTreeCheckBox()
        { 
            // Each top-level tab is refreshed from its children, after viewpoint nodes have been
            // added, removed or rechecked.
            foreach (System.Windows.Forms.TreeNode node in this.treeViewScenes.Nodes)
            {
                this.treeViewScenes.UpdateCheckBoxByChildNode(node);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Depth-first search that returns true as soon as any leaf is checked. In per-page mode
        /// the leaves are viewpoint nodes, otherwise scene nodes.
        /// </summary>
        private bool IsCheckedEndNodes(System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (System.Windows.Forms.TreeNode node in nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    if (!this.treeViewScenes.IsCheckBoxChecked(node))
                    {
                        continue;
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    if (this.IsCheckedEndNodes(node.Nodes))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        private void ComboBoxPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = this.comboBoxPrinters.SelectedIndex;
            // Writes straight into the caller's PrintDocument, so the choice takes effect even if
            // the dialog is later cancelled.
            if (index >= 0 && this.docToPrint != null)
            {
                string printerName = this.comboBoxPrinters.Items[index].ToString();
                this.docToPrint.PrinterSettings.PrinterName = printerName;
            }

            GC.KeepAlive(this);
        }

        private void ButtonProperty_Click(object sender, EventArgs e)
        {
            // Passes this dialog and the same PrintDocument, so property changes apply to the
            // printer currently selected.
            var form = this.ShadingForm;
            if (form != null)
            {
                form.SetPrinterProperty(this, this.docToPrint);
            }
        }

        private void RadioButtonPerPage_CheckedChanged(object sender, EventArgs e)
        {
            // Raised both when the per-page radio gains and when it loses its check. The
            // resolution panel is only usable in per-page mode.
            this.panelResolution.Enabled = this.PrintPerPage;
            if (this.PrintPerPage)
            {
                this.AddViewpointNodes();
            }
            else
            {
                this.DeleteViewpointNodes();
            }
            this.NormalizeTreeCheckBox();
        }

        private void TrackBarResolution_ValueChanged(object sender, EventArgs e)
        {
            // Each track bar step is worth 50: the default step 6 shows 300, and the range 1 to 20
            // shows 50 to 1000.
            int value = this.Resolution * 50;
            this.labelResolution.Text = value.ToString();

            GC.KeepAlive(this);
        }
    }
}
