/*
 * A dialog for choosing a tab page of a TabControl (the mode) and, unless a whole root node is
 * being copied, one root node from that page's tree views. Initialize scans every page, stores
 * each page's root nodes in dict under the page text, and fills the mode list. Changing the mode
 * refills the tab list from dict. After the dialog closes, callers read IsTabCopy, SelectedMode
 * and SelectedTab. Initialize must run before the dialog is shown, or both lists stay empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public class CustomRibbonCopyDialog : Form
    {
        private Label label1;

        private Button buttonOK;

        private Button buttonCancel;

        private ValleLia.Forms.Controls.ValueBox valueBoxMode;

        private ValleLia.Forms.Controls.ValueBox valueBoxTab;

        private Container components;

        /// <summary>
        /// Keyed by page text. If two pages share a text, both appear in the mode list but only the
        /// last page's nodes are kept.
        /// </summary>
        private Dictionary<string, TreeNode[]> dict;

        public bool IsTabCopy
        {
            get
            {
                // The tab-copy state is carried only by the enabled flag of the tab box, which
                // Initialize clears when the chosen node is itself a root node.
                return !valueBoxTab.Enabled;
            }
        }

        public string SelectedMode
        {
            get
            {
                object selectedItem = valueBoxMode.SelectedItem;
                if (selectedItem != null)
                {
                    return selectedItem.ToString();
                }
                return "";
            }
        }

        public TreeNode SelectedTab
        {
            get
            {
                // The tab box's index maps straight onto dict's array for the mode, because the
                // handler adds items in array order. Returns null in tab-copy mode, with no mode,
                // or with no tab chosen.
                if (!IsTabCopy)
                {
                    string selectedMode = SelectedMode;
                    if (!string.IsNullOrEmpty(selectedMode) && dict.ContainsKey(selectedMode))
                    {
                        int selectedIndex = valueBoxTab.SelectedIndex;
                        if (selectedIndex >= 0 && selectedIndex < dict[selectedMode].Length)
                        {
                            return dict[selectedMode][selectedIndex];
                        }
                    }
                }
                return null;
            }
        }

        public CustomRibbonCopyDialog()
        {
            try
            {
                InitializeComponent();
                // InitializeComponent sets the border to None, so resizing is switched back on
                // here.
                FormBorderStyle = FormBorderStyle.Sizable;
                // The designed size becomes the minimum, and the maximum height equals it, so the
                // user can only widen the dialog, up to the screen width.
                base.MinimumSize = Size;
                base.MaximumSize = new Size(Screen.FromControl(this).Bounds.Width, Size.Height);
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                dict = new Dictionary<string, TreeNode[]>();
            }
            catch
            {
                // Releases whatever the partly built form already holds before the exception goes
                // on.
                base.Dispose(true);
                throw;
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomRibbonCopyDialog));
            label1 = new Label();
            buttonOK = new Button();
            buttonCancel = new Button();
            valueBoxMode = new ValleLia.Forms.Controls.ValueBox();
            valueBoxTab = new ValleLia.Forms.Controls.ValueBox();
            SuspendLayout();
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(valueBoxMode, "valueBoxMode");
            valueBoxMode.Name = "valueBoxMode";
            valueBoxMode.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            valueBoxMode.SelectedIndexChanged += new EventHandler(ValueBoxMode_SelectedIndexChanged);
            resources.ApplyResources(valueBoxTab, "valueBoxTab");
            valueBoxTab.Name = "valueBoxTab";
            valueBoxTab.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = buttonCancel;

            Control control = valueBoxTab;
            base.Controls.Add(control);
            control = valueBoxMode;
            base.Controls.Add(control);
            control = buttonCancel;
            base.Controls.Add(control);
            control = buttonOK;
            base.Controls.Add(control);
            control = label1;
            base.Controls.Add(control);

            FormBorderStyle = FormBorderStyle.None;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "CustomRibbonCopyDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            ResumeLayout(false);
        }

        public void Initialize(TabControl tabControl, TreeNode selectedNode)
        {
            // Resets every list and the OK button, so the dialog can be initialized again for
            // another call.
            dict.Clear();
            valueBoxMode.SelectedIndex = -1;
            valueBoxMode.Items.Clear();
            buttonOK.Enabled = false;
            valueBoxTab.Enabled = true;
            // Only TabPage children count. The page text is both the list entry and the dict key.
            foreach (object control in tabControl.Controls)
            {
                if (control is TabPage current)
                {
                    valueBoxMode.Items.Add(current.Text);
                    dict[current.Text] = GetRibbonTabNodes(current);
                }
            }
            if (valueBoxMode.Items.Count > 0)
            {
                // The control's selected page index is reused as the mode index, which relies on
                // the mode list being filled in page order.
                int selectedIndex = tabControl.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    valueBoxMode.SelectedIndex = selectedIndex;
                }
                else
                {
                    valueBoxMode.SelectedIndex = 0;
                }
                string selectedMode = valueBoxMode.SelectedItem.ToString();
                buttonOK.Enabled = true;
                // A root node means the whole tab is copied, so the tab choice is disabled. For a
                // child node, its parent is preselected instead. For example, a parent that is the
                // third root gives parentIndex 2.
                if (IsRibbonTabNode(tabControl, selectedNode))
                {
                    valueBoxTab.Enabled = false;
                }
                else if (selectedNode.Parent != null)
                {
                    // The search runs only in the selected mode's roots. A parent from another
                    // page gives -1, and the tab box keeps its first entry.
                    int parentIndex = Array.IndexOf(dict[selectedMode], selectedNode.Parent);
                    if (parentIndex >= 0)
                    {
                        valueBoxTab.SelectedIndex = parentIndex;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private TreeNode[] GetRibbonTabNodes(TabPage tabPage)
        {
            List<TreeNode> list = new List<TreeNode>();
            foreach (Control control in tabPage.Controls)
            {
                // Nodes from several TreeViews on one page are joined in control order. Only
                // top-level nodes are taken.
                if (typeof(TreeView).IsInstanceOfType(control))
                {
                    foreach (TreeNode node in ((TreeView)control).Nodes)
                    {
                        list.Add(node);
                    }
                }
            }
            TreeNode[] result = list.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        private bool IsRibbonTabNode(TabControl tabControl, TreeNode node)
        {
            foreach (object pageControl in tabControl.Controls)
            {
                if (!(pageControl is TabPage tabPage))
                {
                    continue;
                }
                foreach (Control control in tabPage.Controls)
                {
                    if (typeof(TreeView).IsInstanceOfType(control))
                    {
                        foreach (TreeNode item in ((TreeView)control).Nodes)
                        {
                            // Compares by reference against the root nodes of every page, not just
                            // the selected one.
                            if (item == node)
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        private void ValueBoxMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old index is cleared before the items, then the list is rebuilt from dict and
            // the first entry is chosen when one exists.
            valueBoxTab.SelectedIndex = -1;
            valueBoxTab.Items.Clear();
            string selectedMode = SelectedMode;
            if (!string.IsNullOrEmpty(selectedMode) && dict.ContainsKey(selectedMode))
            {
                TreeNode[] array = dict[selectedMode];
                for (int i = 0; i < array.Length; i++)
                {
                    TreeNode treeNode = array[i];
                    valueBoxTab.Items.Add(treeNode.Text);
                }
                if (valueBoxTab.Items.Count > 0)
                {
                    valueBoxTab.SelectedIndex = 0;
                }
            }
            GC.KeepAlive(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose releases the designer components. The base class is
            // disposed even if that step throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
