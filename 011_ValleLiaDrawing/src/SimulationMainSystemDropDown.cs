using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Dropdown list for changing the main simulation
    /// </summary>
    public class SimulationMainSystemDropDown : System.Windows.Forms.Form
    {
        // Required by the Forms designer
        private Forms.Controls.TreeView treeView;
        private System.ComponentModel.Container components = null;


        // Metoder

        /// <summary>
        /// Initializes a new SimulationMainSystemDropDown class.
        /// </summary>
        public SimulationMainSystemDropDown(SimulationDocument simulationDocument)
        {
            // Required for Windows Forms Designer support
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            // This overrides the borderless style set in InitializeComponent, so the user can
            // resize the drop-down.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;

            this.simulationDocument = simulationDocument;

            // This must be created before UpdateImageList, which iterates commands.Values.
            commands = new Dictionary<uint, Tuple<string, string>>();
            // UpdateImageList reads simulationDocument, so the field has to be assigned before
            // this call.
            UpdateImageList();

            foreach (SimulationSystemGroup systemGroup in simulationDocument.GetSortedSystemGroups(true))
            {
                uint systemGroupId = systemGroup.ID;

                System.Windows.Forms.TreeNode systemGroupNode = this.treeView.Nodes.Add(
                    "Item(" + systemGroupId.ToString() + ")", // Node name (without brackets)
                    systemGroup.Name, // Node text
                    SimulationDocument.GetSystemGroupImageKey(simulationDocument.Classification), // The image key
                    SimulationDocument.GetSystemGroupImageKey(simulationDocument.Classification)  // The selected image key
                    );
                systemGroupNode.Tag = systemGroup; // Store object for access when clicked

                foreach (SimulationSystem system in simulationDocument.GetSystemsInGroup(systemGroup.ID))
                {
                    uint systemId = system.ID;

                    System.Windows.Forms.TreeNode systemNode = systemGroupNode.Nodes.Add(
                        "Item(" + systemId.ToString() + ")", // Node name (without brackets)
                        system.Name, // Node text
                        SimulationDocument.GetSystemImageKey(simulationDocument.Classification), // The image key
                        SimulationDocument.GetSystemImageKey(simulationDocument.Classification)  // The selected image key
                        );
                    systemNode.Tag = system; // Store object for access when clicked
                }
            }
            this.treeView.ExpandAll();

            uint SelectedID = simulationDocument.SelectedID;
            // The search includes subnodes. A group and a system use the same "Item(id)" naming,
            // so if their ids are equal the first match in tree order is chosen, which is the
            // group. If nothing matches, no node is selected.
            System.Windows.Forms.TreeNode[] selectedSubNodes = this.treeView.Nodes.Find("Item(" + SelectedID.ToString() + ")", true);
            if (selectedSubNodes.Length >= 1)
            {
                this.treeView.SelectedNode = selectedSubNodes[0];
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            this.treeView = new global::ValleLia.Forms.Controls.TreeView();
            this.SuspendLayout();

            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Indent = 19;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.Size = new System.Drawing.Size(300, 300);
            this.treeView.TabIndex = 2;
            this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseClick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(300, 300);
            this.ControlBox = false;
            this.Controls.Add(this.treeView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimulationMainSystemDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Event handler called SimulationMainSystemDropDown when an item is selected.
        /// </summary>
        /// The event handler receives two arguments containing event data.
        public event SimulationMainSystemDropDownItemSelectedEventHandler ItemSelected;

        /// <summary>
        /// Raises an ItemSelected event.
        /// </summary>
        /// <exclude/>
        protected void raise_ItemSelected(object value0, uint value1)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            SimulationMainSystemDropDownItemSelectedEventHandler Observers_temp = ItemSelected;
            if (Observers_temp != null)
            {
                Observers_temp(value0, value1);
            }
        }


        /// <summary>
        /// Event handler called when an a command is clicked.
        /// </summary>
        /// The event handler receives two arguments containing event data.
        public event SimulationMainSystemDropDownCommandClickedEventHandler CommandClicked;

        /// <summary>
        /// Raises an CommandClicked event.
        /// </summary>
        /// <exclude/>
        protected void raise_CommandClicked(object value0, uint value1)
        {
            SimulationMainSystemDropDownCommandClickedEventHandler Observers_temp = CommandClicked;
            if (Observers_temp != null)
            {
                Observers_temp(value0, value1);
            }
        }



        private void UpdateImageList()
        {
            List<string> list = new List<string>();
            list.Add(SimulationDocument.GetSystemGroupImageKey(simulationDocument.Classification));
            list.Add(SimulationDocument.GetSystemImageKey(simulationDocument.Classification));
            foreach (System.Tuple<string, string> system in commands.Values)
            {
                list.Add(system.Item2);
            }
            System.Windows.Forms.ImageList imageList = Application.SmallImages.CreateImageList(16, 16, list.ToArray());
            this.imageList = imageList;
            this.treeView.ImageList = imageList;
        }



        /// <summary>
        /// Add a new command in the menu
        /// </summary>
        public void AddCommand(uint commandId, string commandTitle, string commandImageKey)
        {
            int newRow = commands.Count;
            commands[commandId] = new Tuple<string, string>(commandTitle, commandImageKey);
            // The image list is rebuilt before the node is inserted so that commandImageKey
            // already exists in treeView.ImageList when the node refers to it.
            UpdateImageList();

            // Commands go in at the top, above all group nodes. newRow is the command count before
            // this one was added, so the first command lands at index 0 and the second at index 1.
            // Re-adding an existing commandId overwrites its dictionary entry but still inserts a
            // second node, at a row one past where it should be.
            this.treeView.Nodes.Insert(
                newRow,
                "Command(" + commandId.ToString() + ")", // Node name (without brackets)
                commandTitle, // Node text
                commandImageKey, // The image key
                commandImageKey  // The selected image key
                );
        }

        /// <summary>
        /// Marks command as selected
        /// </summary>
        /// <param name="commandId"></param>
        public void SetSelectedCommand(uint commandId)
        {
            System.Windows.Forms.TreeNode[] subNodes = treeView.Nodes.Find("Command(" + commandId.ToString() + ")", true);
            if (subNodes.Length >= 1)
            {
                this.treeView.SelectedNode = subNodes[0];
            }
            GC.KeepAlive(this);
        }



        /// <summary>
        /// Calculates the minimum bounds for the dropdown.
        /// </summary>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <param name="size">The preferred size of the dropdown.</param>
        public void CalcBounds(System.Drawing.Rectangle cellBounds, System.Drawing.Size size)
        {
            System.Drawing.Rectangle formBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
            this.Bounds = formBounds;
        }

        /// <summary>
        /// Calculates the minimum bounds for the dropdown.
        /// </summary>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <remarks>The bounding rectangle of the dropdown will have a width of
        /// cellBounds.Width or the width of the Control.</remarks>
        public void CalcBounds(System.Drawing.Rectangle cellBounds)
        {
            // The drop-down is at least as wide as the cell, and its own height is kept.
            System.Drawing.Size preferredSize = this.Size;
            if (preferredSize.Width < cellBounds.Width)
                preferredSize.Width = cellBounds.Width;
            System.Drawing.Rectangle formBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, preferredSize);
            this.Bounds = formBounds;
        }

        //
        // Overridden Methods and Event Handlers
        //

        /// <summary>
        /// Processes a command key.
        /// </summary>
        /// <param name="keyData">One of the Keys values that represents the key to process.</param>
        /// <returns>True if the keystroke was processed and consumed by the control, false otherwise</returns>
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            if (keyData == System.Windows.Forms.Keys.Return)
            {
                if (treeView.SelectedNode != null)
                {
                    // Enter only marks a selection. The event is raised from OnClosed, so it fires
                    // once, after the form is already closed. Enter with no selected node is still
                    // consumed, and the form stays open.
                    this.isSelected = true;
                    this.Close();
                }
                return true;
            }
            else if (keyData == System.Windows.Forms.Keys.Escape)
            {
                // Escape closes the form without setting isSelected, so no event is raised.
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }


        /// <summary>
        /// Raises the Shown event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // The form is registered with the FormManager when shown and unregistered in OnClosed.
            // Each AddDropDown is matched by one Remove.
            Application.FormManager.AddDropDown(this);
        }

        /// <summary>
        /// Raises the Closed event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);

            // isSelected is set only by Enter or a left click. Closing the form any other way,
            // such as through the FormManager, reports nothing.
            if (isSelected == true)
            {
                if (treeView.SelectedNode == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Node names have the form "Item(id)" or "Command(id)", so the id is read from
                // inside the parentheses. A group and a system share the "Item" prefix, so both
                // report through ItemSelected.
                uint id = StringConvert.ToUInt32(StringConvert.GetParameterParenthesis(treeView.SelectedNode.Name, 0));
                string sub = "Command";
                // Command nodes are told apart from item nodes only by their name prefix.
                if (treeView.SelectedNode.Name.StartsWith(sub) == true)
                {
                    raise_CommandClicked(this, id);
                }
                else
                {
                    raise_ItemSelected(this, id);
                }
            }
        }


        /// <summary>
        /// Selects the item when clicked. Also selects sub items when clicked.
        /// </summary>
        private void TreeView_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                GC.KeepAlive(this);
                return;
            }

            System.Windows.Forms.TreeNode clickedNode = e.Node;
            if (clickedNode == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // A click on a group's label toggles the group open or closed. Clicks outside the
            // label still select the node.
            if (clickedNode.Bounds.Contains(e.X, e.Y) == true)
            {
                if (clickedNode.Level == 0)
                {
                    clickedNode.Toggle();
                }
            }

            treeView.SelectedNode = e.Node;

            if (clickedNode.Level == 0)
            {
                System.Drawing.Point location = e.Location;
                System.Windows.Forms.TreeViewHitTestInfo hitDetails = treeView.HitTest(location);
                // A click on the plus/minus glyph only expands or collapses the group and does not
                // close the drop-down. Clicks anywhere else on a group, or on any system or
                // command, commit the selection.
                if (hitDetails != null && hitDetails.Location == System.Windows.Forms.TreeViewHitTestLocations.PlusMinus)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            isSelected = true;
            // Close is posted rather than called directly, so the form is not disposed while the
            // TreeView is still inside its own mouse-click handler.
            this.BeginInvoke(new ValleLia.Forms.InvokeDelegate(this.Close));
        }



        /// Clean up any resources being used.
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // base.Dispose runs even if disposing the components throws.
                    base.Dispose(true);
                }
            }
            else base.Dispose(false);
        }
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        // Fields
        private bool isSelected;
        private ValleLia.Tools.SimulationDocument simulationDocument;
        private Dictionary<uint, Tuple<string,string>> commands;
        private System.Windows.Forms.ImageList imageList;
    }
}
