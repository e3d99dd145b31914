/*
 * Shows a set of backslash-separated path keys, each mapped to an object in the Items dictionary,
 * as a combo box whose drop-down is a tree built fresh by GetDropDownForm on each use. The
 * drop-down, the next/previous keys and the helper queries all rebuild that tree from the current
 * keys, root text, sort flag and sorter. They then locate SelectedPath in it and walk its
 * neighbours with NextNode and PrevNode. Selection changes made through the SelectedPath setter
 * repaint and raise SelectedChanged, while ChangePath writes the field directly. When the
 * drop-down closes, its size and collapsed nodes are kept either under ParametersKey through
 * Application.Parameters or in private fields, and the next OnDropDown reads them back from the
 * same place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// オブジェクトツリーコンボボックス
    /// </summary> 
    [Designer(typeof(ObjectTreeComboBoxDesigner))]
    public class ObjectTreeComboBox : ValueBox
    {
        // フィールド
        [NonSerialized] private StringCollection collapseNames;
        /// <summary>
        /// Backslash-separated key of the current selection; starts as "" and is compared against
        /// Items keys and tree node full names.
        /// </summary>
        [NonSerialized] private string selectedPath;
        [NonSerialized] private string rootText;
        [NonSerialized] private bool expand;
        /// <summary>
        /// Path-to-object map; stays null until the Items getter or setter runs, and most methods
        /// treat null as no items and return early.
        /// </summary>
        [NonSerialized] private Dictionary<string, object> items;
        /// <summary>
        /// Set only by SetDropSize or by closing the drop-down without a ParametersKey; until then
        /// dropSize is not used and the drop-down takes its default bounds.
        /// </summary>
        [NonSerialized] private bool dropSizeEnable = false;
        [NonSerialized] private Size dropSize;
        [NonSerialized] private IComparer sorter;
        [NonSerialized] private bool sort;
        [NonSerialized] private bool addUpperName;

        /// <summary>
        /// When non-empty, drop-down size and collapsed nodes are read from and written to
        /// Application.Parameters under keys built from this value instead of the private fields;
        /// for example "Tree" gives "TreeWidth", "TreeHeight", "TreeCollapseCount", then
        /// "TreeCollapse0", "TreeCollapse1" and so on.
        /// </summary>
        public string ParametersKey = null;

        //コンストラクタ
        public ObjectTreeComboBox()
        {
            // If any setup step throws, the partly built control is disposed before the exception
            // is rethrown.
            try
            {
                Style = ValueBoxStyle.ListComboBox;
                this.selectedPath = "";
                this.rootText = "";
                this.sort = true;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// 選択変更イベント
        /// </summary>
        [Category("2.値"),
        Browsable(true),
        Description("選択が変更された場合に発生します。")]
        public event EventHandler SelectedChanged;

        /// <summary>
        /// アイテムリストに追加されたオブジェクトへのリファレンスを含む Dictionary を表す ICollection を取得します。
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, object> Items
        {
            get
            {
                // Reading Items creates an empty dictionary on first access, so from then on
                // OnDropDown and the navigation methods no longer see null and work with an empty
                // tree instead.
                if (items == null)
                {
                    items = new Dictionary<string, object>();
                }
                return items;
            }
            set
            {
                // Replacing the dictionary repaints but leaves selectedPath as it is and raises no
                // SelectedChanged, so the old path may no longer be a key.
                items = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// 初期状態でドロップダウンの先頭に表示される項目を取得または設定します。
        /// </summary>
        [DefaultValue(""),
        Browsable(true),
        Description("デフォルトの項目を設定します。"),
        Category("4.値")]
        public string SelectedPath
        {
            get { return selectedPath; }
            set
            {
                // Because of this equality check, assigning the current path causes neither a
                // repaint nor a SelectedChanged event.
                if (selectedPath == value)
                {
                    return;
                }
                selectedPath = value;
                this.Refresh();
                OnSelectedChanged(EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// 選択中のオブジェクトへのリファレンス
        /// </summary>
        public object SelectedObject
        {
            get
            {
                // Returns null both when there are no items and when the selected path, such as
                // the initial "", is not a key.
                if (items == null)
                {
                    return null;
                }
                if (items.ContainsKey(selectedPath))
                {
                    return items[selectedPath];
                }
                return null;
            }
            set
            {
                // Selects the first path whose item is that object; null or an object not in the
                // list clears the selection.
                string path = "";
                if (value != null && items != null)
                {
                    foreach (KeyValuePair<string, object> pair in items)
                    {
                        if (Equals(pair.Value, value))
                        {
                            path = pair.Key;
                            break;
                        }
                    }
                }
                SelectedPath = path;
            }
        }

        /// <summary>
        /// ルートのテキスト。
        /// </summary>
        [Browsable(true),
        Localizable(true),
        DefaultValue(""),
        Description("ルートのテキスト。"),
        Category("5.ドロップダウン")]
        public string RootText
        {
            get { return rootText; }
            set
            {
                if (rootText == value)
                {
                    return;
                }
                // Only stored here; GetDropDownForm passes it to SetNodes as the tree root text
                // each time a tree is built.
                rootText = value;
            }
        }

        /// <summary>
        /// ドロップ表示するツリーのExpand設定。
        /// </summary>
        [DefaultValue(false),
        Browsable(true),
        Description("ドロップ表示するツリーのExpand設定。"),
        Category("5.ドロップダウン")]
        public bool Expand
        {
            get { return expand; }
            // Read only in OnDropDown, where true expands every node of the freshly built tree
            // before it is shown.
            set { expand = value; }
        }

        /// <summary>
        /// ツリー構築時に、新規に挿入された項目をソートする順序を定義するアルゴリズムを比較する機能を実装する、 System.Collections.IComparer のインスタンスを設定します。
        /// </summary>
        public IComparer TreeViewNodeSorter
        {
            get { return sorter; }
            // Applied in GetDropDownForm after the nodes are set; it only reorders the tree
            // through the Sort call, which runs when Sort is true.
            set { sorter = value; }
        }

        [Category("5.ドロップダウン")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("ソート")]
        public bool Sort
        {
            get { return this.sort; }
            // Passed to the tree as Sorted and, when true, triggers an explicit Sort after the
            // nodes and sorter are set.
            set { this.sort = value; }
        }

        /// <summary>
        /// テキストにツリーの一つ上の階層の文字列を追加する。
        /// </summary>
        [Category("5.ドロップダウン")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("テキストにツリーの一つ上の階層の文字列を「-」で繋いで表示する")]
        public bool AddUpperName
        {
            get { return addUpperName; }
            // Used by OnDrawItem: for the path A\B\C the box shows "C - B" instead of "C".
            set { addUpperName = value; }
        }

        /// <summary>
        /// Does nothing while the items field is null, so no drop-down opens until Items has been
        /// read or set.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            DropDownFormPartsTree dropDownform;

            if (this.items != null)
            {
                dropDownform = this.GetDropDownForm();
                if (this.expand)
                {
                    dropDownform.ExpandAll();
                }
                if (!string.IsNullOrEmpty(this.ParametersKey))
                {
                    Size size = new Size();
                    // The saved size is used only when both width and height are positive; missing
                    // entries read as 0 and fall back to the default bounds.
                    size.Width = Application.Parameters.GetDots(this.ParametersKey + "Width", 0, true);
                    size.Height = Application.Parameters.GetDots(this.ParametersKey + "Height", 0, false);
                    if (size.Width > 0 && size.Height > 0)
                    {
                        dropDownform.CalcBounds(this.RectangleToScreen(this.BoxBounds), size);
                    }
                    else
                    {
                        dropDownform.CalcBounds(this.RectangleToScreen(this.BoxBounds));
                    }
                    StringCollection stringCollection = new StringCollection();
                    // Rebuilds the collapsed-node list from the numbered entries written by
                    // DropDown_Closed, skipping empty and duplicate names.
                    int count = Application.Parameters.GetInt32(this.ParametersKey + "CollapseCount", 0);
                    for (int i = 0; i < count; i++)
                    {
                        string collapse = Application.Parameters.GetString(this.ParametersKey + "Collapse" + i, "");
                        if (!string.IsNullOrEmpty(collapse) && !stringCollection.Contains(collapse))
                        {
                            stringCollection.Add(collapse);
                        }
                    }
                    dropDownform.CollapseNames = stringCollection;
                }
                else
                {
                    if (this.dropSizeEnable)
                    {
                        dropDownform.CalcBounds(this.RectangleToScreen(this.BoxBounds), this.dropSize);
                    }
                    else
                    {
                        dropDownform.CalcBounds(this.RectangleToScreen(this.BoxBounds));
                    }
                    dropDownform.CollapseNames = this.collapseNames;
                }
                dropDownform.EnabledSelectFolder = false;
                // The tree is preselected at the current path, and the handlers are attached to
                // this new form, so each drop-down carries its own subscriptions.
                dropDownform.SetSelectedNode(this.selectedPath);
                dropDownform.Selected += DropDown_Selected;
                dropDownform.Closed += DropDown_Closed;
                dropDownform.Show(this);
            }
        }
        /// <summary>
        /// Moves to the node after the current one in the tree's order; a selection not found in
        /// the tree is replaced by @"\", and at the last node nothing changes.
        /// </summary>
        protected override void OnNextItem(EventArgs e)
        {
            if (this.items != null)
            {
                DropDownFormPartsTree dropDownform = this.GetDropDownForm();
                TreeNode node = dropDownform.GetNode(this.selectedPath);
                if (node == null)
                {
                    this.SelectedPath = @"\";
                    return;
                }
                node = dropDownform.NextNode(node);
                if (node == null) return;
                this.SelectedPath = dropDownform.NodeFullName(node);
            }
        }
        /// <summary>
        /// Works like OnNextItem but walks with PrevNode, and a selection not found in the tree is
        /// left unchanged.
        /// </summary>
        protected override void OnPrevItem(EventArgs e)
        {
            if (this.items != null)
            {
                DropDownFormPartsTree dropDownform = this.GetDropDownForm();
                TreeNode node = dropDownform.GetNode(this.selectedPath);
                if (node == null) return;
                node = dropDownform.PrevNode(node);
                if (node == null) return;
                this.SelectedPath = dropDownform.NodeFullName(node);
            }
        }

        /// <summary>
        /// Draws only the last path segment: for A\B\C the last backslash is at index 3, giving
        /// "C", and with AddUpperName the segment before it is appended as " - B". A path without a
        /// backslash is drawn whole, and for A\C the upper part "A" has no backslash, so no suffix
        /// is added.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // テキスト取得
            string text = this.selectedPath;
            int i, j;

            // テキスト取得
            string name = text;
            j = text.LastIndexOf(@"\");
            if (j >= 0)
            {
                name = this.selectedPath.Substring(j + 1);
                if (this.addUpperName)
                {
                    string s = this.selectedPath.Substring(0, j);
                    i = s.LastIndexOf(@"\");
                    if (i >= 0 && s.Length > i)
                    {
                        name += " - " + s.Substring(i + 1);
                    }
                }
            }

            // 色などの初期化
            Color backColor = e.BackColor;
            Color foreColor = e.ForeColor;
            Rectangle rect = e.Bounds;
            // 描画
            ControlPaint.DrawTextItem(e.Graphics, name, e.Font, rect, foreColor, backColor);
            // The focus rectangle is drawn only when the item state carries the Focus flag.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
            {
                // フォーカスを描画
                e.DrawFocusRectangle();
            }
        }

        protected virtual void OnSelectedChanged(EventArgs e)
        {
            if (this.SelectedChanged != null)
            {
                this.SelectedChanged(this, e);
            }
        }

        /// <summary>
        /// Handler for the drop-down's Selected event; going through SelectedPath makes the choice
        /// repaint and raise SelectedChanged.
        /// </summary>
        private void DropDown_Selected(object sender, string name)
        {
            this.SelectedPath = name;
        }
        /// <summary>
        /// Saves the closing form's size and collapsed nodes so the next OnDropDown can restore
        /// them; the stored count tells OnDropDown how many numbered entries to read back.
        /// </summary>
        private void DropDown_Closed(object sender, EventArgs e)
        {
            if (sender == null) return;
            DropDownFormPartsTree dropDownform = sender as DropDownFormPartsTree;
            if (dropDownform == null) return;

            if (!string.IsNullOrEmpty(this.ParametersKey))
            {
                Application.Parameters.SetDots(this.ParametersKey + "Width", dropDownform.Width);
                Application.Parameters.SetDots(this.ParametersKey + "Height", dropDownform.Height);
                StringCollection col = dropDownform.CollapseNames;
                Application.Parameters.set_Int32(this.ParametersKey + "CollapseCount", col.Count);
                for (int i = 0; i < col.Count; i++)
                {
                    Application.Parameters.set_String(this.ParametersKey + "Collapse" + i, col[i]);
                }
            }
            else
            {
                // Without a ParametersKey this state lives only in this instance and is used by
                // OnDropDown and GetDropSize.
                this.dropSize= dropDownform.Size;
                this.dropSizeEnable = true;
                this.collapseNames = dropDownform.CollapseNames;
            }
        }

        /// <summary>
        /// Builds a new tree form on each call from the current item keys, RootText, Sort and
        /// TreeViewNodeSorter; the navigation methods use it only to look up neighbours and then
        /// discard it.
        /// </summary>
        private DropDownFormPartsTree GetDropDownForm()
        {
            DropDownFormPartsTree treeForm = new DropDownFormPartsTree();
            StringCollection names = new StringCollection();
            if (this.items != null)
            {
                foreach (string key in this.items.Keys)
                {
                    names.Add(key);
                }
            }
            treeForm.Sorted = this.sort;
            treeForm.SetNodes(names, this.rootText, false);
            IComparer iComparer = this.sorter;
            if (iComparer != null)
	        {
                treeForm.TreeViewNodeSorter = iComparer;
	        }
            if (this.sort)
            {
                treeForm.Sort();
            }
            return treeForm;
        }

        /// <summary>
        ///ツリー内の先頭オブジェクトを選択する。
        /// </summary>
        public void SelectFirstObject()
        {
            // ツリー内にオブジェクトを持つ情報がない場合は、空文字を設定する。
            if (items == null || items.Count == 0)
            {
                // Empty or missing items clear the selection.
                SelectedPath = "";
                return;
            }

            // アイテムがない場合は、終了
            if (items == null) return;

            DropDownFormPartsTree treeForm = GetDropDownForm();
            TreeNode node = treeForm.GetNode(selectedPath);
            // If the current path is not in the tree, the first key that is found serves as the
            // starting point for the backward walk.
            if (node == null)
            {
                foreach (string key in items.Keys)
                {
                    node = treeForm.GetNode(key);
                    if (node != null) break;
                }
            }

            // 選択ノードも項目のノードも見つからない場合は終了
            if (node == null) return;

            // 選択済みノードの前ノードを検索し、なくなるまで繰り返す
            TreeNode preNode = treeForm.PrevNode(node);
            // Walks backwards from the current node, or from an item node when the current path
            // is not in the tree, to reach the first node in display order.
            while( preNode != null )
            {
                node = preNode;
                preNode = treeForm.PrevNode( preNode );
            }

            // Steps forward from the first node until its full name is an Items key, skipping
            // nodes that are not keys; if none matches, the selection stays as it was.
            while (node != null && !items.ContainsKey(treeForm.NodeFullName(node)))
            {
                node = treeForm.NextNode(node);
            }

            // 次のノードが見つからない場合は終了
            if (node == null) return;

            SelectedPath = treeForm.NodeFullName(node);
        }

        /// <summary>
        /// ドロップダウンのサイズを設定します。
        /// </summary>
        /// <param name="dropSize"></param>
        public void SetDropSize(Size dropSize)
        {
            // A size set here is used by OnDropDown only while ParametersKey is empty, and closing
            // the drop-down in that mode overwrites it.
            this.dropSize = dropSize;
            this.dropSizeEnable = true;
        }

        /// <summary>
        /// ドロップダウンのサイズを取得します。
        /// </summary>
        /// <returns>ドロップダウンのサイズ。</returns>
        public Size GetDropSize()
        {
            if (this.dropSizeEnable)
            {
                return this.dropSize;
            }

            // Without a stored size, a throwaway form computes its default bounds against the
            // client rectangle, whereas OnDropDown uses BoxBounds.
            DropDownFormPartsTree dropDownform = new DropDownFormPartsTree();
            dropDownform.CalcBounds(this.RectangleToScreen(this.ClientRectangle));

            return dropDownform.Size;
        }

        /// <summary>
        /// 選択中アイテムの次アイテム。
        /// </summary>
        /// <returns></returns>
        public string GetNextPath()
        {
            // Returns "" when there are no items, when the selection is not in the tree, or when
            // it is the last node; the selection itself is not changed.
            if (this.items == null)
            {
                return "";
            }
            DropDownFormPartsTree dropDownform = this.GetDropDownForm();
            TreeNode node = dropDownform.GetNode(this.selectedPath);
            if (node == null)
            {
                return "";
            }
            node = dropDownform.NextNode(node);
            if (node == null)
            {
                return "";
            }
            return dropDownform.NodeFullName(node);
        }

        /// <summary>
        /// 選択中アイテムの前アイテム。
        /// </summary>
        /// <returns></returns>
        public string GetPreviousPath()
        {
            // Same rules as GetNextPath but walks with PrevNode, so "" is returned at the first
            // node.
            if (this.items == null)
            {
                return "";
            }
            DropDownFormPartsTree dropDownform = this.GetDropDownForm();
            TreeNode node = dropDownform.GetNode(this.selectedPath);
            if (node == null)
            {
                return "";
            }
            node = dropDownform.PrevNode(node);
            if (node == null)
            {
                return "";
            }
            return dropDownform.NodeFullName(node);
        }

        /// <summary>
        /// 表示順に並ぶアイテムパス。選択中のがリストの先頭になる。
        /// </summary>
        /// <returns></returns>
        public List<string> GetSortPaths()
        {
            // With nodes P1, P2, P3, P4 in the order NextNode visits and P3 selected, the first
            // loop collects [P3, P4], and the backward walk collects [P2, P1], which is reversed
            // and put in front to give [P1, P2, P3, P4]. An unknown selection yields an empty
            // list.
            List<string> paths = new List<string>();
            if (this.items == null)
            {
                return paths;
            }
            DropDownFormPartsTree dropDownform = this.GetDropDownForm();
            TreeNode node = dropDownform.GetNode(this.selectedPath);
            if (node == null)
            {
                return paths;
            }
            do
            {
                paths.Add(dropDownform.NodeFullName(node));
                node = dropDownform.NextNode(node);
            }
            while (node != null);

            node = dropDownform.GetNode(this.selectedPath);
            if (node == null)
            {
                return paths;
            }
            List<string> paths2 = new List<string>();
            node = dropDownform.PrevNode(node);
            while (node != null)
            {
                paths2.Add(dropDownform.NodeFullName(node));
                node = dropDownform.PrevNode(node);
            }
            if (paths2 != null && paths2.Count > 0)
            {
                paths2.Reverse();
                paths2.AddRange(paths);
                paths = paths2;
            }
            return paths;
        }

        /// <summary>
        /// デフォルトでCollapse状態とするアイテム
        /// </summary>
        /// <param name="names"></param>
        public void SetCollapseNames(StringCollection names)
        {
            // Stored by reference and handed to the drop-down only when ParametersKey is empty;
            // closing the drop-down in that mode replaces it.
            this.collapseNames = names;
        }

        public StringCollection GetCollapseNames()
        {
            return this.collapseNames;
        }

        /// <summary>
        /// ツリー内の先頭オブジェクトを選択する。
        /// </summary>
        public void SelectFirstPath()
        {
            // ツリー内にオブジェクトを持つ情報がない場合は、空文字を設定する。
            if (this.items == null || this.items.Count == 0)
            {
                this.SelectedPath = "";
                return;
            }

            // Builds the same tree as GetDropDownForm but with an empty root text.
            DropDownFormPartsTree dropDownform = new DropDownFormPartsTree();

            StringCollection colltction = new StringCollection();
            foreach (string key in this.items.Keys)
            {
                colltction.Add(key);
            }
            dropDownform.Sorted = this.sort;
            dropDownform.SetNodes(colltction, "", false);
            IComparer iComparer = this.sorter;
            if (iComparer != null)
            {
                dropDownform.TreeViewNodeSorter = iComparer;
            }
            if (this.sort)
            {
                dropDownform.Sort();
            }
            // The starting node is the last name in this new form's CollapseNames; if that list is
            // null or empty, the selection is left unchanged.
            StringCollection collepseNames = dropDownform.CollapseNames;
            if (collepseNames != null && collepseNames.Count > 0)
            {
                TreeNode node = dropDownform.GetNode(collepseNames[collepseNames.Count - 1]);

                // 現在、選択しているノードが見つからない場合は終了
                if (node == null) return;

                // Walks back to the first node in the tree's order, as SelectFirstObject does.
                TreeNode preNode = dropDownform.PrevNode(node);
                while (preNode != null)
                {
                    node = preNode;
                    preNode = dropDownform.PrevNode(preNode);
                }
                if (node == null) return;

                // Skips nodes whose ImageKey is "Folder" before taking the full name as the new
                // selection.
                while (node.ImageKey == "Folder")
                {
                    node = dropDownform.NextNode(node);
                }
                SelectedPath = dropDownform.NodeFullName(node);
            }
        }

        
        ///	指定したパスを変更する
        public void ChangePath(string oldPath, string newPath)
        {
            // Re-keys an existing item by adding the object under newPath and then removing
            // oldPath; Dictionary.Add throws if newPath already exists, which leaves oldPath in
            // place.
            if (this.items == null || this.items.Count == 0)
            {
                return;
            }
            if (!this.items.ContainsKey(oldPath))
            {
                return;
            }
            this.items.Add(newPath, this.items[oldPath]);
            this.items.Remove(oldPath);
            // The field is written directly, so renaming the selected item causes no repaint and
            // no SelectedChanged event.
            if (this.selectedPath == oldPath)
            {
                this.selectedPath = newPath;
            }
        }
    }
}
