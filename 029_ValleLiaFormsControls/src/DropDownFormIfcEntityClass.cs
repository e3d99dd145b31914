/*
 * Lets the user pick an IFC entity class for a cell, either the automatically determined one or a
 * class or type chosen manually from a tree. The caller supplies the current value with SetData,
 * positions the form with CalcBounds, and assigns Selected. On show, the tree selection is synced
 * to the stored class and type. Selecting a node copies its class and type into the manual fields.
 * Closing with Return, a node click, or the Auto button passes ClassValue to Selected, while
 * Escape skips the callback. Window size is saved and reloaded across openings.
 */
#pragma warning disable 1591
#pragma warning disable 618

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドロップダウンウィンドウであることを意味づけたFormクラスです。
    /// </summary>
    public partial class DropDownFormIfcEntityClass : Form
    {
        private System.Windows.Forms.TreeView treeViewEntityClass;
        private System.Windows.Forms.RadioButton radioButtonAuto;
        private System.Windows.Forms.RadioButton radioButtonSelect;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The auto class and type come only from SetData. The manual pair starts from SetData and
        /// is then overwritten by tree selections through SetParameter.
        /// </summary>
        private string autoEntityClass;
        private string autoEntityType;
        private string manualEntityClass;
        private string manualEntityType;
        /// <summary>
        /// Holds the raw first argument of SetData. ClassValue returns it when manual mode is on
        /// but no tree node is selected.
        /// </summary>
        private string initValue;
        private IfcSchemaVersionInfo.Versions ifcVersion;
        /// <summary>
        /// Set only by Escape, so that OnClosed keeps the saved size but does not report a value.
        /// </summary>
        private bool escape;
        private ValueChangedEventHandler eventHandler;

        public DropDownFormIfcEntityClass(IfcSchemaVersionInfo.Versions version)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            this.ifcVersion = version;
            this.InitTreeView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormIfcEntityClass));
            this.treeViewEntityClass = new System.Windows.Forms.TreeView();
            this.radioButtonAuto = new System.Windows.Forms.RadioButton();
            this.radioButtonSelect = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // treeViewEntityClass
            // 
            resources.ApplyResources(this.treeViewEntityClass, "treeViewEntityClass");
            this.treeViewEntityClass.HideSelection = false;
            this.treeViewEntityClass.Name = "treeViewEntityClass";
            this.treeViewEntityClass.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewEntityClass_AfterSelect);
            this.treeViewEntityClass.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewEntityClass_NodeMouseClick);
            // 
            // radioButtonAuto
            // 
            resources.ApplyResources(this.radioButtonAuto, "radioButtonAuto");
            this.radioButtonAuto.Checked = true;
            this.radioButtonAuto.Name = "radioButtonAuto";
            this.radioButtonAuto.TabStop = true;
            this.radioButtonAuto.UseVisualStyleBackColor = true;
            this.radioButtonAuto.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonSelect
            // 
            resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
            this.radioButtonSelect.Name = "radioButtonSelect";
            this.radioButtonSelect.UseVisualStyleBackColor = true;
            this.radioButtonSelect.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // DropDownFormIfcEntityClass
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.radioButtonSelect);
            this.Controls.Add(this.radioButtonAuto);
            this.Controls.Add(this.treeViewEntityClass);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "DropDownFormIfcEntityClass";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public bool IsAutoSelect
        {
            get => radioButtonAuto.Checked;
            // Both buttons are set explicitly so they stay opposite. Checking Auto raises
            // RadioButton_CheckedChanged, which closes the form.
            set
            {
                radioButtonAuto.Checked = value;
                radioButtonSelect.Checked = !value;
            }
        }

        public bool IsManualSelect
        {
            get => radioButtonSelect.Checked;
            set
            {
                radioButtonSelect.Checked = value;
                radioButtonAuto.Checked = !value;
            }
        }

        /// <summary>
        /// 選択リストクラス値の選択されたイベント
        /// </summary>
        public ValueChangedEventHandler Selected
        {
            get =>  this.eventHandler;
            set => this.eventHandler = value;
        }

        /// <summary>
        /// クラス値
        /// true|IfcOpeningElement|IfcOpeningElement
        /// | 以前が選択状態,前部分は自動選択クラス,| 以後は手動選択クラス 
        /// </summary>
        public string ClassValue
        {
            // The result is "True|class|type" or "False|class|type". For example, auto mode with
            // class IfcWall and type STANDARD gives "True|IfcWall|STANDARD". Null class or type
            // fields concatenate as empty text.
            get
            {
                string value = IsAutoSelect.ToString();
                if (IsAutoSelect)
                {
                    string separator = "|";
                    value += separator + autoEntityClass + separator + autoEntityType;
                }
                else
                {
                    if (this.treeViewEntityClass.SelectedNode == null)
                    {
                        return this.initValue;
                    }

                    string separator = "|";
                    value += separator + manualEntityClass + separator + manualEntityType;
                }
                return value;
            }
        }

        public void CalcBounds(Rectangle cellBounds)
        {
            var section = "DropDownFormIfcEntityClass";
            // The stored size defaults to 434 by 384 and is widened to the cell width when the
            // cell is wider, so a 500-wide cell gives a width of 500. GetDropDownBounds then
            // places a rectangle of that size against the cell.
            this.Width = Application.Parameters.GetInt32(section + ".w", 434);
            this.Height = Application.Parameters.GetInt32(section + ".h", 384);
            
            if (cellBounds.Width > this.Width)
            {
                this.Width = cellBounds.Width;
            }

            var size = Size;
            var rect = ControlPaint.GetDropDownBounds(cellBounds, size);

            Bounds = rect;
        }

        public void SetData(string isAutoSelectStr, string autoEntityClassType, string manualEntityClassType)
        {
            // With no mode string, neither radio button is checked. OnShown then skips the tree
            // sync, and OnClosed skips the callback.
            if (string.IsNullOrEmpty(isAutoSelectStr))
            {
                this.radioButtonAuto.Checked = false;
                this.radioButtonSelect.Checked = false;
                this.initValue = isAutoSelectStr;
                return;
            }

            this.initValue = isAutoSelectStr;
            var pair = isAutoSelectStr.Split('|');

            // Each class and type argument is expected as "Class|Type". A value with fewer than
            // two parts leaves the matching fields unchanged.
            var autoArray = autoEntityClassType.Split('|');
            var manualArray= manualEntityClassType.Split('|');

            if (pair.Length > 0)
            {
                IsAutoSelect = StringConvert.ToBoolean(pair[0]);
            }
            if (autoArray.Length > 1)
            {
                autoEntityClass = autoArray[0];
                autoEntityType = autoArray[1];
            }
            if (manualArray.Length > 1)
            {
                manualEntityClass = manualArray[0];
                manualEntityType = manualArray[1];
            }

            // The Auto label shows the type when one exists and otherwise the class, so class
            // IfcWall with type STANDARD shows "自動 ( STANDARD )".
            if (!string.IsNullOrEmpty(autoEntityType))
            {
                string bracket = " )";
                radioButtonAuto.Text = "自動 ( " + autoEntityType + bracket;
                return;
            }
            if (!string.IsNullOrEmpty(autoEntityClass))
            {
                string bracket = " )";
                radioButtonAuto.Text = "自動 ( " + autoEntityClass + bracket;
                return;
            }
        }

        private void SetValueForTreeView()
        {
            this.treeViewEntityClass.Enabled = IsManualSelect;
            if (IsManualSelect)
            {
                this.treeViewEntityClass.Focus();
            }

            string searchClass;
            string searchType;
            // Manual values take priority. The auto pair is searched only when both manual fields
            // are empty.
            if (string.IsNullOrEmpty(manualEntityClass) && string.IsNullOrEmpty(manualEntityType))
            {
                searchClass = autoEntityClass;
                searchType = autoEntityType;
            }
            else
            {
                searchClass = manualEntityClass;
                searchType = manualEntityType;
            }

            if (!string.IsNullOrEmpty(searchClass))
            {
                var node = SearchNode(searchClass, searchType, this.treeViewEntityClass.Nodes);
                if (node != null)
                {
                    // Setting SelectedNode raises AfterSelect, which calls SetParameter. Even when
                    // the node was found from the auto values, this copies its class and type into
                    // the manual fields.
                    this.treeViewEntityClass.SelectedNode = node;
                }
            }

        }

        /// <summary>
        /// Searches depth first and returns the first node in preorder whose text matches the type,
        /// or the class when no type is given. A type match also requires the parent's Tag to be an
        /// IfcEntityInfo whose Id equals the class. For example, ("IfcWall", "STANDARD") matches a
        /// "STANDARD" node only under such an IfcWall parent. Returns null when nothing matches.
        /// </summary>
        private TreeNode SearchNode(string searchClass, string searchType, TreeNodeCollection nodes)
        {
            bool isSearchType = !string.IsNullOrEmpty(searchType);
            string myType;
            if (isSearchType)
            {
                myType = searchType;
            }
            else
            {
                myType = searchClass;
            }

            foreach (TreeNode node in nodes)
            {
                if (myType == node.Text)
                {
                    if (isSearchType)
                    {
                        var parent = node.Parent;
                        if (parent != null)
                        {
                            var ifcInfo = parent.Tag as IfcEntityInfo;
                            if (ifcInfo != null && searchClass == ifcInfo.Id)
                            {
                                return node;
                            }
                        }
                    }
                    else
                    {
                        return node;
                    }
                }

                if (node.Nodes.Count > 0)
                {
                    var found = SearchNode(searchClass,searchType, node.Nodes);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }

        private void SetParameter(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            string entityClass = "EntityClass";
            // ImageKey tells class nodes from type nodes. Nodes with any other key, such as
            // abstract ones, leave the manual fields as they were.
            if (node.ImageKey == entityClass)
            {
                manualEntityClass = node.Text;
                manualEntityType = string.Empty;
            }
            else
            {
                string entityType = "EntityType";
                if (node.ImageKey == entityType && node.Parent != null)
                {
                    manualEntityClass = node.Parent.Text;
                    manualEntityType = node.Text;
                }
            }
        }

        /// <summary>
        /// キー入力処理
        /// </summary>
        /// <param name="keyData">キー</param>
        /// <returns>処理の成功、不成功</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Return closes and commits the current value. Escape closes without calling Selected.
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                escape = true;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// ドロップダウンウィンドウを表示する際の処理を行います。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);

            // With neither mode chosen there is no value to locate, so the tree is left as it is.
            if (!radioButtonAuto.Checked && !radioButtonSelect.Checked)
            {
                return;
            }

            SetValueForTreeView();
        }

        /// <summary>
        /// ドロップダウンウィンドウを閉じる際の後処理を行います。
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.FormManager.Remove(this);

            var section = "DropDownFormIfcEntityClass";
            // The size is saved on every close, including Escape, and CalcBounds reads it back
            // next time.
            Application.Parameters.set_Int32(section + ".w", this.Width);
            Application.Parameters.set_Int32(section + ".h", this.Height);

            if (this.escape)
            {
                return;
            }

            // Selected is invoked without a null check, so it must be assigned before the form
            // closes with a mode chosen.
            if (this.IsAutoSelect || this.IsManualSelect)
            {
                this.eventHandler(this.ClassValue);
            }
        }

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // This handler runs for both buttons on each toggle. The tree is usable only in manual
            // mode, and choosing Auto closes the form at once, which commits the auto value.
            this.treeViewEntityClass.Enabled = IsManualSelect;
            if (IsManualSelect)
            {
                this.treeViewEntityClass.Focus();
            }

            if (radioButtonAuto.Checked)
            {
                this.Close();
                return;
            }
        }
 
        private void TreeViewEntityClass_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            TreeNode node = e.Node;
            if (node == null)
            {
                return;
            }

            // Only clicks inside the node's label rectangle count. This lets clicks elsewhere on
            // the row, such as on the expand glyph, leave the form open.
            if (!node.Bounds.Contains(e.X, e.Y))
            {
                return;
            }

            var value = "Abstract";
            // An abstract node with children redirects the selection to its first child. Through
            // AfterSelect, the manual fields then receive that child's values.
            if (node.ImageKey == value && node.Nodes.Count > 0)
            {
                node = node.Nodes[0];
                this.treeViewEntityClass.SelectedNode = node;
            }

            // Close is queued with BeginInvoke, so it runs after the current mouse event has been
            // handled instead of inside it.
            this.BeginInvoke(new InvokeDelegate(this.Close));
        }

        private void TreeViewEntityClass_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            // Every selection change, whether from the user or from code, updates the manual class
            // and type.
            this.SetParameter(e.Node);
        }
    }
}

#pragma warning restore 1591
#pragma warning restore 618
