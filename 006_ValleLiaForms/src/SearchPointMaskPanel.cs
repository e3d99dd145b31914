/*
 * Implements a user control for choosing a point-search mode and an optional search entity.
 * Command buttons on the left send their command names through the main form, and the two value
 * boxes hold a divide ratio that is saved to the point-selection settings. The owner-drawn tree on
 * the right turns the selected node into a dotted key, and the main form receives that key as the
 * argument of the entity-search command. Refresh methods query the main form for button and
 * command state under the suppressEvent flag, so that refreshing does not send commands back. The
 * setNode and unselect flags coordinate the tree's selection events with the SearchEntityKey
 * setter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Forms {
    public partial class SearchPointMaskPanel : UserControl {
        private Panel searchPointPanel;
        private TreeView entityTreeView;
        private Panel panel1;
        private Label label3;
        private CommandButton addAdditionalPointButton;
        private CommandButton divideButton;
        private CommandButton cross2Button;
        private CommandButton originButton;
        private CommandButton gridButton;
        private CommandButton archLineButton;
        private CommandButton onLineButton;
        private CommandButton crossButton;
        private CommandButton centerButton;
        private CommandButton middleButton;
        private CommandButton edgeButton;
        private CommandButton connectButton;
        private CommandButton baseButton;
        private CommandButton textButton;
        private CommandButton routeEdgeButton;
        private ValueBox denominatorValueBox;
        private ValueBox numeratorValueBox;
        /// <summary>
        /// Stays null here because InitializeComponent never assigns it, so Dispose's component
        /// cleanup is skipped.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// While true, the button, value-box and tree-selection handlers neither send commands nor
        /// raise this control's events; load and refresh set it around their work.
        /// </summary>
        private bool suppressEvent;
        /// <summary>
        /// Set only while the SearchEntityKey setter assigns SelectedNode, so NodeSelectingHandler
        /// lets that programmatic selection through.
        /// </summary>
        private bool setNode;
        /// <summary>
        /// Set by NodeClickHandler after it clears the selection, so the next mouse-driven
        /// selection attempt is cancelled once instead of reselecting the node.
        /// </summary>
        private bool unselect;

        public SearchPointMaskPanel() {
            InitializeComponent();
            suppressEvent = false;
            setNode = false;
            unselect = false;
        }

        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two value boxes share DivideParameterChangedHandler, and every command button shares
        /// ButtonClickHandler. Each button's Command string is what gets sent to the main form and
        /// split for the stored mask text.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchPointMaskPanel));
            searchPointPanel = new Panel();
            label3 = new Label();
            denominatorValueBox = new ValueBox();
            numeratorValueBox = new ValueBox();
            addAdditionalPointButton = new CommandButton();
            divideButton = new CommandButton();
            cross2Button = new CommandButton();
            originButton = new CommandButton();
            gridButton = new CommandButton();
            archLineButton = new CommandButton();
            onLineButton = new CommandButton();
            crossButton = new CommandButton();
            centerButton = new CommandButton();
            middleButton = new CommandButton();
            edgeButton = new CommandButton();
            connectButton = new CommandButton();
            baseButton = new CommandButton();
            textButton = new CommandButton();
            routeEdgeButton = new CommandButton();
            entityTreeView = new TreeView();
            panel1 = new Panel();
            searchPointPanel.SuspendLayout();
            SuspendLayout();
            // 
            // searchPointPanel
            // 
            resources.ApplyResources(searchPointPanel, "searchPointPanel");
            searchPointPanel.BorderStyle = BorderStyle.FixedSingle;
            searchPointPanel.Controls.Add(label3);
            searchPointPanel.Controls.Add(denominatorValueBox);
            searchPointPanel.Controls.Add(numeratorValueBox);
            searchPointPanel.Controls.Add(addAdditionalPointButton);
            searchPointPanel.Controls.Add(divideButton);
            searchPointPanel.Controls.Add(cross2Button);
            searchPointPanel.Controls.Add(originButton);
            searchPointPanel.Controls.Add(gridButton);
            searchPointPanel.Controls.Add(archLineButton);
            searchPointPanel.Controls.Add(onLineButton);
            searchPointPanel.Controls.Add(crossButton);
            searchPointPanel.Controls.Add(centerButton);
            searchPointPanel.Controls.Add(middleButton);
            searchPointPanel.Controls.Add(edgeButton);
            searchPointPanel.Controls.Add(connectButton);
            searchPointPanel.Controls.Add(baseButton);
            searchPointPanel.Controls.Add(textButton);
            searchPointPanel.Controls.Add(routeEdgeButton);
            searchPointPanel.Name = "searchPointPanel";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.BackColor = SystemColors.ControlDark;
            label3.Name = "label3";
            // 
            // denominatorValueBox
            // 
            resources.ApplyResources(denominatorValueBox, "denominatorValueBox");
            denominatorValueBox.Name = "denominatorValueBox";
            denominatorValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            denominatorValueBox.ValueChanged += new EventHandler(DivideParameterChangedHandler);
            // 
            // numeratorValueBox
            // 
            resources.ApplyResources(numeratorValueBox, "numeratorValueBox");
            numeratorValueBox.Name = "numeratorValueBox";
            numeratorValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            numeratorValueBox.ValueChanged += new EventHandler(DivideParameterChangedHandler);
            // 
            // addAdditionalPointButton
            // 
            resources.ApplyResources(addAdditionalPointButton, "addAdditionalPointButton");
            addAdditionalPointButton.Command = "Cmd.Operation.AddAdditionalPoint";
            addAdditionalPointButton.Name = "addAdditionalPointButton";
            addAdditionalPointButton.ShowImage = true;
            addAdditionalPointButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // divideButton
            // 
            resources.ApplyResources(divideButton, "divideButton");
            divideButton.Command = "Cmd.Operation.SearchDivide";
            divideButton.Name = "divideButton";
            divideButton.ShowImage = true;
            divideButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // cross2Button
            // 
            resources.ApplyResources(cross2Button, "cross2Button");
            cross2Button.Command = "Cmd.Operation.SearchCross2";
            cross2Button.Name = "cross2Button";
            cross2Button.ShowImage = true;
            cross2Button.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // originButton
            // 
            resources.ApplyResources(originButton, "originButton");
            originButton.Command = "Cmd.Operation.SearchOrigin";
            originButton.Name = "originButton";
            originButton.ShowImage = true;
            originButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // gridButton
            // 
            resources.ApplyResources(gridButton, "gridButton");
            gridButton.Command = "Cmd.Operation.SearchGrid";
            gridButton.Name = "gridButton";
            gridButton.ShowImage = true;
            gridButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // archLineButton
            // 
            resources.ApplyResources(archLineButton, "archLineButton");
            archLineButton.Command = "Cmd.Operation.SearchArchLine";
            archLineButton.Name = "archLineButton";
            archLineButton.ShowImage = true;
            archLineButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // onLineButton
            // 
            resources.ApplyResources(onLineButton, "onLineButton");
            onLineButton.Command = "Cmd.Operation.SearchOnLine";
            onLineButton.Name = "onLineButton";
            onLineButton.ShowImage = true;
            onLineButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // crossButton
            // 
            resources.ApplyResources(crossButton, "crossButton");
            crossButton.Command = "Cmd.Operation.SearchCross";
            crossButton.Name = "crossButton";
            crossButton.ShowImage = true;
            crossButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // centerButton
            // 
            resources.ApplyResources(centerButton, "centerButton");
            centerButton.Command = "Cmd.Operation.SearchCenter";
            centerButton.Name = "centerButton";
            centerButton.ShowImage = true;
            centerButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // middleButton
            // 
            resources.ApplyResources(middleButton, "middleButton");
            middleButton.Command = "Cmd.Operation.SearchMiddle";
            middleButton.Name = "middleButton";
            middleButton.ShowImage = true;
            middleButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // edgeButton
            // 
            resources.ApplyResources(edgeButton, "edgeButton");
            edgeButton.Command = "Cmd.Operation.SearchEdge";
            edgeButton.Name = "edgeButton";
            edgeButton.ShowImage = true;
            edgeButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // connectButton
            // 
            resources.ApplyResources(connectButton, "connectButton");
            connectButton.Command = "Cmd.Operation.SearchConnect";
            connectButton.Name = "connectButton";
            connectButton.ShowImage = true;
            connectButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // baseButton
            // 
            resources.ApplyResources(baseButton, "baseButton");
            baseButton.Command = "Cmd.Operation.SearchBase";
            baseButton.Name = "baseButton";
            baseButton.ShowImage = true;
            baseButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // textButton
            // 
            resources.ApplyResources(textButton, "textButton");
            textButton.Command = "Cmd.Operation.SearchText";
            textButton.Name = "textButton";
            textButton.ShowImage = true;
            textButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // routeEdgeButton
            // 
            resources.ApplyResources(routeEdgeButton, "routeEdgeButton");
            routeEdgeButton.Command = "Cmd.Operation.SearchRouteEdge";
            routeEdgeButton.Name = "routeEdgeButton";
            routeEdgeButton.ShowImage = true;
            routeEdgeButton.ButtonClick += new EventHandler(ButtonClickHandler);
            // 
            // entityTreeView
            // 
            resources.ApplyResources(entityTreeView, "entityTreeView");
            entityTreeView.BorderStyle = BorderStyle.FixedSingle;
            entityTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            entityTreeView.HideSelection = false;
            entityTreeView.Name = "entityTreeView";
            entityTreeView.PathSeparator = ".";
            entityTreeView.BeforeCollapse += new TreeViewCancelEventHandler(NodeCollapsingHandler);
            entityTreeView.DrawNode += new DrawTreeNodeEventHandler(DrawNodeHandler);
            entityTreeView.BeforeSelect += new TreeViewCancelEventHandler(NodeSelectingHandler);
            entityTreeView.AfterSelect += new TreeViewEventHandler(NodeSelectedHandler);
            entityTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(NodeClickHandler);
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // SearchPointMaskPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(entityTreeView);
            Controls.Add(panel1);
            Controls.Add(searchPointPanel);
            Name = "SearchPointMaskPanel";
            searchPointPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Reads and writes the denominator box directly. It is hidden from the designer and is not
        /// serialized, so OnLoad seeds it from the settings instead.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double DivideDenominator {
            get {
                double denominator = denominatorValueBox.ValueDouble;
                return denominator;
            }
            set {
                denominatorValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// Mirrors DivideDenominator for the numerator box, with the same designer hiding.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double DivideNumerator {
            get {
                double numerator = numeratorValueBox.ValueDouble;
                return numerator;
            }
            set {
                numeratorValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// Get builds the dotted key of the selected node, or "" when nothing is selected. Set
        /// resolves the key to the deepest matching node and expands its parent so that the node is
        /// visible. It selects the node with setNode raised, so the selecting handler allows it.
        /// When the key resolves to null, the setter itself sends the command and raises
        /// SearchEntityKeyChanged unless events are suppressed.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SearchEntityKey {
            get {
                string value = GetSearchEntityKey(entityTreeView.SelectedNode);
                return value;
            }
            set {
                TreeNode node = GetTreeNode(value);
                if(node == entityTreeView.SelectedNode) {
                    return;
                }
                
                if(node != null && node.Parent != null) {
                    node.Parent.Expand();
                }

                setNode = true;
                entityTreeView.SelectedNode = node;
                setNode = false;
                if(node == null && suppressEvent == false) {
                    SendOperationSearchEntity();
                    OnSearchEntityKeyChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Walks this control and every ancestor. It returns true as soon as any of them is sited
        /// in a designer, and it hides the inherited property.
        /// </summary>
        public bool DesignMode {
            get {
                bool value;
                for(Control parent = this; parent != null; parent = parent.Parent) {
                    if(parent.Site != null && parent.Site.DesignMode) {
                        value = true;
                        return value;
                    }
                }
                value = false;
                return value;
            }
        }

        /// <summary>
        /// Includes any widening that InitializeButton applied to fit button text.
        /// </summary>
        public int LeftPanelWidth {
            get {
                int width = searchPointPanel.Width;
                return width;
            }
        }

        public int RightPanelWidth {
            get {
                int width = entityTreeView.Width;
                return width;
            }
        }

        /// <summary>
        /// True when at least one command button in the left panel is enabled. The value boxes and
        /// label are skipped.
        /// </summary>
        public bool LeftPanelEnabled {
            get {
                bool enabled;
                foreach(Control control in searchPointPanel.Controls) {
                    CommandButton commandButton = control as CommandButton;
                    if(commandButton == null) {
                        continue;
                    }
                    if(commandButton.Enabled) {
                        enabled = true;
                        return enabled;
                    }
                }
                enabled = false;
                return enabled;
            }
        }

        public bool RightPanelEnabled {
            get {
                bool enabled = entityTreeView.Enabled;
                return enabled;
            }
        }

        /// <summary>
        /// True when any command button is checked, meaning some search mode is active.
        /// </summary>
        public bool LeftPanelSelected {
            get {
                bool selected;
                foreach(Control control in searchPointPanel.Controls) {
                    CommandButton commandButton = control as CommandButton;
                    if(commandButton == null) {
                        continue;
                    }
                    if(commandButton.Checked) {
                        selected = true;
                        return selected;
                    }
                }
                selected = false;
                return selected;
            }
        }

        public bool RightPanelSelected {
            get {
                bool selected = entityTreeView.SelectedNode != null ? true : false;
                return selected;
            }
        }

        public event EventHandler SearchPointMaskChanged;

        protected void OnSearchPointMaskChanged(object sender, EventArgs e) {
            SearchPointMaskChanged?.Invoke(sender, e);
        }

        public event EventHandler DivideParameterChanged;

        protected void OnDivideParameterChanged(object sender, EventArgs e) {
            DivideParameterChanged?.Invoke(sender, e);
        }

        public event EventHandler SearchEntityKeyChanged;

        protected void OnSearchEntityKeyChanged(object sender, EventArgs e) {
            SearchEntityKeyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Refreshes every button's state, then re-sends the command of each checked button. A
        /// non-empty Argument is appended after a '|' separator, as in
        /// "Cmd.Operation.SearchGrid|x". SearchPointMaskChanged is raised once, and only if at
        /// least one command was sent.
        /// </summary>
        public void ResetSearchPointMask() {
            bool send = false;
            foreach(Control control in searchPointPanel.Controls) {
                CommandButton commandButton = control as CommandButton;
                if(commandButton == null) {
                    continue;
                }
                commandButton.UpdateState();
                if(commandButton.Checked == false) {
                    continue;
                }
                if(String.IsNullOrEmpty(commandButton.Argument) == true) {
                    Application.MainForm.OnCommand(commandButton.Command);
                }
                else {
                    Application.MainForm.OnCommand(commandButton.Command + '|' + commandButton.Argument);
                }
                send = true;
            }
            if (send == true) {
                OnSearchPointMaskChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Goes through the setter with a null key, which clears the selection and sends the
        /// entity-search command with an empty key.
        /// </summary>
        public void ResetSearchPointEntity() {
            SearchEntityKey = null;
        }

        /// <summary>
        /// Suppresses events so that the key read back from the main form during the refresh is not
        /// sent straight back as a command.
        /// </summary>
        public void UpdateState() {
            suppressEvent = true;

            UpdateButtonStatus();
            UpdateTreeViewStatus();

            suppressEvent = false;
        }

        /// <summary>
        /// Buttons are set up before the state refresh, and the ratio is seeded from the settings.
        /// All of this runs with events suppressed, so any ValueChanged from these assignments
        /// neither writes the settings back nor raises DivideParameterChanged.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            suppressEvent = true;

            InitializeButton();
            InitializeTreeView();

            UpdateButtonStatus();
            UpdateTreeViewStatus();

            DivideDenominator = SelectPointSettings.DivideDenominator;
            DivideNumerator = SelectPointSettings.DivideNumerator;

            suppressEvent = false;

            base.OnLoad(e);
        }

        /// <summary>
        /// Registers tooltips and shortcut text for each button. It then widens the left panel by
        /// the largest text overflow reported by any button. For example, overflows of 0, 12 and 7
        /// widen it by 12, and all zeros leave it unchanged.
        /// </summary>
        void InitializeButton() {
            if(DesignMode == true) {
                return;
            }
            int maximumTextWidth = 0;
            foreach(Control control in searchPointPanel.Controls) {
                CommandButton commandButton = control as CommandButton;
                if(commandButton == null) {
                    continue;
                }
                ValleLia.Application.ToolTip.SetByCommand(commandButton, commandButton.Command, 0);
                commandButton.AddShortcutKeyText();
                int textOverLength = commandButton.GetTextOverLength();
                if(textOverLength > maximumTextWidth) {
                    maximumTextWidth = textOverLength;
                }
            }
            if(maximumTextWidth > 0) {
                searchPointPanel.Width = searchPointPanel.Width + maximumTextWidth;
            }
        }

        /// <summary>
        /// The two value boxes follow the divide button's enabled state, since they only matter for
        /// that mode.
        /// </summary>
        void UpdateButtonStatus() {
            if(DesignMode == true) {
                return;
            }
            foreach(Control control in searchPointPanel.Controls) {
                CommandButton commandButton = control as CommandButton;
                if(commandButton == null) {
                    continue;
                }
                commandButton.UpdateState();
            }
            denominatorValueBox.Enabled = divideButton.Enabled;
            numeratorValueBox.Enabled = divideButton.Enabled;
        }

        /// <summary>
        /// Asks the main form for the status of the entity-search command. The tree's enabled state
        /// and selection then follow that status, and the returned Value must be a string or null
        /// for the cast to succeed.
        /// </summary>
        void UpdateTreeViewStatus() {
            if(DesignMode == true) {
                return;
            }
            CommandStatus cs = new CommandStatus();
            string command = "Cmd.Operation.SearchEntity";
            Application.MainForm.OnCommandStatus(command, cs);
            entityTreeView.Enabled = cs.Enabled;
            SearchEntityKey = (string)cs.Value;
        }

        /// <summary>
        /// With nothing selected the key is "", so the command is sent as
        /// "Cmd.Operation.SearchEntity|" with an empty argument.
        /// </summary>
        void SendOperationSearchEntity() {
            string searchEntityCommand = "Cmd.Operation.SearchEntity" + '|';
            Application.MainForm.OnCommand(searchEntityCommand + SearchEntityKey);
        }

        /// <summary>
        /// Recursively prefixes the ancestors' keys, adding a trailing '.' after any node that has
        /// children. Take a node "A" with a leaf child "B": selecting B gives "A.B", while
        /// selecting A gives "A.".
        /// </summary>
        string GetSearchEntityKey(TreeNode node) {
            if(node == null) {
                return "";
            }
            string searchEntityKey = node.Name;
            if(node.Nodes.Count >= 1) {
                searchEntityKey = searchEntityKey + '.';
            }
            string value = GetSearchEntityKey(node.Parent) + searchEntityKey;
            return value;
        }

        /// <summary>
        /// Trims trailing dots before splitting, so "A." and "A" both resolve to A. Matching is by
        /// node Name, and it stops at the first missing segment, returning the deepest node found:
        /// "A.X" yields A, and "X" alone yields null.
        /// </summary>
        TreeNode GetTreeNode(string searchEntityKey) {
            if(String.IsNullOrEmpty(searchEntityKey) == true) {
                return null;
            }
            TreeNode node = null;
            string[] keys = searchEntityKey.TrimEnd(new[] { '.' }).Split(new[] { '.' });
            for(int i = 0; i < keys.Length; i++) {
                TreeNode child = node != null ? node.Nodes[keys[i]] : entityTreeView.Nodes[keys[i]];
                if(child == null) {
                    break;
                }
                node = child;
            }
            return node;
        }

        /// <summary>
        /// Stores the mask text for a CommandButton sender, but SearchPointMaskChanged is raised
        /// for any sender.
        /// </summary>
        void ButtonClickHandler(object sender, EventArgs e) {
            if(!suppressEvent) {
                CommandButton commandButton = sender as CommandButton;
                if(commandButton != null) {
                    // The third valvavan-separated part of the command is stored. For example,
                    // "Cmd.Operation.SearchGrid" stores "SearchGrid". Commands with fewer than
                    // three parts store nothing but still raise the event.
                    string[] keys = commandButton.Command.Split(new[] { '.' });
                    if(keys.Length >= 3) {
                        string key = keys[2];
                        string str = "SelectPointPanel.SearchPointMaskText";
                        Parameters.set_String(str, key);
                    }
                }
                OnSearchPointMaskChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Persists both values to the settings on every change of either box before notifying
        /// listeners.
        /// </summary>
        void DivideParameterChangedHandler(object sender, EventArgs e) {
            if(!suppressEvent) {
                SelectPointSettings.DivideDenominator = DivideDenominator;
                SelectPointSettings.DivideNumerator = DivideNumerator;
                OnDivideParameterChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Draws the full node bounds itself. Selected nodes get the highlight colors whether or
        /// not the tree has focus. Otherwise the node's own font and colors apply, falling back to
        /// the tree's when they are unset.
        /// </summary>
        void DrawNodeHandler(object sender, DrawTreeNodeEventArgs e) {
            if(e.Node == null) {
                return;
            }
            bool selected = e.State.HasFlag(TreeNodeStates.Selected);

            Font font = e.Node.NodeFont;
            if(font == null) {
                font = e.Node.TreeView.Font;
            }

            Color foreColor = e.Node.ForeColor;
            if(selected == true) {
                foreColor = SystemColors.HighlightText;
            }
            else {
                if(foreColor.IsEmpty == true) {
                    foreColor = e.Node.TreeView.ForeColor;
                }
            }

            Color backColor = e.Node.BackColor;
            if(selected == true) {
                backColor = SystemColors.Highlight;
            }
            else {
                if(backColor.IsEmpty == true) {
                    backColor = e.Node.TreeView.BackColor;
                }
            }

            using(SolidBrush backBrush = new SolidBrush(backColor)) {
                Rectangle bounds = e.Bounds;
                e.Graphics.FillRectangle(backBrush, bounds);
                bounds = e.Bounds;
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds, foreColor);
            }
        }

        /// <summary>
        /// A click on the image or label of the node that is already selected clears the selection,
        /// making the tree toggle. Clicks on other parts of the row, such as the expand glyph, are
        /// ignored.
        /// </summary>
        void NodeClickHandler(object sender, TreeNodeMouseClickEventArgs e) {
            if(e.Node == null) {
                return;
            }
            if(e.Node.IsSelected == false) {
                return;
            }
            TreeViewHitTestInfo hitTest = e.Node.TreeView.HitTest(e.Location);
            if(hitTest.Node == e.Node) {
                if(hitTest.Location == TreeViewHitTestLocations.Image || hitTest.Location == TreeViewHitTestLocations.Label) {
                    SearchEntityKey = null;
                    unselect = true;
                }
            }
        }

        /// <summary>
        /// Programmatic selections, reported with an Unknown action, are cancelled unless they come
        /// from the SearchEntityKey setter. A mouse selection is cancelled once after a toggle-off
        /// click, and keyboard selection is always allowed.
        /// </summary>
        void NodeSelectingHandler(object sender, TreeViewCancelEventArgs e) {
            if(e.Action == TreeViewAction.Unknown) {
                if(!setNode) {
                    e.Cancel = true;
                }
            }
            else if(e.Action == TreeViewAction.ByMouse) {
                if(unselect) {
                    e.Cancel = true;
                    unselect = false;
                }
            }
        }

        /// <summary>
        /// Fires after any accepted selection, so each mouse or keyboard pick sends the new key
        /// immediately.
        /// </summary>
        void NodeSelectedHandler(object sender, TreeViewEventArgs e) {
            if(!suppressEvent) {
                SendOperationSearchEntity();
                OnSearchEntityKeyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancels collapsing a node when it is an ancestor of the selected node, so the selection
        /// never becomes hidden. Collapsing the selected node itself, or an unrelated node, is
        /// allowed: the upward walk reaches null and returns without cancelling.
        /// </summary>
        void NodeCollapsingHandler(object sender, TreeViewCancelEventArgs e) {
            if(e.Node == null) {
                return;
            }
            TreeNode selectedNode = e.Node.TreeView.SelectedNode;
            if(selectedNode != null) {
                for(; ; ) {
                    if(selectedNode.Parent == e.Node) {
                        break;
                    }
                    selectedNode = selectedNode.Parent;
                    if(selectedNode == null) {
                        return;
                    }
                }
                e.Cancel = true;
            }
        }
    }
}
