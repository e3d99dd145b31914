/*
 * Shows a dialog for choosing a door or window fixture. The constructor builds one category list
 * from each of the "DoorType" and "WindowType" value lists, skipping "None" entries, and adds one
 * tab per list with that list stored in the tab's Tag. One list view and one split container serve
 * every tab. On each tab change, the handler moves them into the current tab, refills the list and
 * reselects the item last chosen in that category. The selection handler then switches the
 * parameter panel's fixture type and records the chosen ID. The last door and window IDs are read
 * from and written to application parameters, OK is refused without a selection, and the Measure
 * button ends the dialog with Retry.
 */
using ValleLia.Entities.Architecture;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 備品作成ダイアログ
    /// </summary>
    public class FixtureCreateDialog : Form
    {
        /// <summary>
        /// 計測
        /// </summary>
        private Forms.Controls.FlatButton buttonMeasur;

        /// <summary>
        /// 取消ボタン
        /// </summary>
        private Button buttonCancel;

        /// <summary>
        /// OKボタン
        /// </summary>
        private Button buttonOK;

        /// <summary>
        /// 使用制御メニュー
        /// </summary>
        private TabControl tabControlMain;

        /// <summary>
        /// タブ
        /// </summary>
        /// <remarks>
        /// 一つにつき、備品の分類（ドア・窓・腰壁など）を一つ登録
        /// </remarks>
        TabPage tabPage1;

        /// <summary>
        /// Shared by every tab: TabControlMain_SelectedIndexChanged adds it to the selected tab's
        /// controls, which moves it out of the tab that held it before.
        /// </summary>
        private Forms.Controls.SplitContainer splitContainer;
        /// <summary>
        /// The only list view; it is cleared and refilled with the current tab's items on each tab
        /// change, and each row's Tag holds its TagFixtureItem.
        /// </summary>
        private Forms.Controls.NormalListView listView1;
        /// <summary>
        /// GUI要素
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// 備品創作ダイアログパラメータパネル
        /// </summary>
        private FixtureCreateParameterPanel fixtureCreateParameterPanel;

        /// <summary>
        /// 備品項目定義
        /// </summary>
        private class TagFixtureItem
        {
            /// <summary>
            /// ID
            /// </summary>
            public string ID;

            /// <summary>
            /// 分類
            /// </summary>
            public string Category;

            /// <summary>
            /// 備品種類
            /// </summary>
            public string Type;

            /// <summary>
            /// 名称
            /// </summary>
            public string Name;
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="id">id</param>
            /// <param name="category">分類</param>
            /// <param name="type">備品種類</param>
            /// <param name="name">名称代入</param>
            public TagFixtureItem(string id, string category, string type, string name)
            {
                // The caller builds the ID as type plus category, so the same type under door and
                // window still gets two different IDs.
                this.ID = id;
                this.Category = category;
                this.Type = type;
                this.Name = name;
            }
        }
        /// <summary>
        /// List࿾定義
        /// </summary>
        private class TagFixtureItemList
        {
            /// <summary>
            /// 分類
            /// </summary>
            public string Category;

            /// <summary>
            /// 分類名称
            /// </summary>
            public string CategoryName;

            /// <summary>
            /// 備品項目の要素
            /// </summary>
            public List<TagFixtureItem> ItemList;
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="category">分類</param>
            /// <param name="categoryName">分類名称</param>
            public TagFixtureItemList(string category, string categoryName)
            {
                this.Category = category;
                this.CategoryName = categoryName;
                // Starts empty; the constructor adds one entry per value-list item other than
                // "None".
                this.ItemList = new List<TagFixtureItem>();
            }
        }

        /// <summary>
        /// 備品項目のリスト
        /// </summary>
        private Dictionary<string, TagFixtureItemList> fixtureItems;

        /// <summary>
        /// 選択されたドアの部品ID
        /// </summary>
        private string selectedDoorID;

        /// <summary>
        /// 選択された窓の部品ID
        /// </summary>
        private string selectedWindowID;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FixtureCreateDialog()
        {
            // Stays false unless every step below completes, so the finally block can tell a
            // failed construction apart.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Runs after InitializeComponent, so it replaces the None border style set there.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                Application.DpiHelper.SetupDefaultFont(this);

                // GUIの要素を設定する
                this.fixtureItems = new Dictionary<string, TagFixtureItemList>();

                //ドアの項目の定義
                {
                    var valueList = Application.ValueLists["DoorType"];
                    // If the value list lookup gives null, no Door list is made and no Door tab is
                    // created.
                    if (!ReferenceEquals(valueList, null))
                    {
                        var ilist = new TagFixtureItemList("Door", "Door");
                        foreach (var valueListItem in valueList)
                        {
                            if (valueListItem.Value != "None")
                            {
                                var category = "Door";
                                // The ID is Value + "Door", so a value "Side" becomes "SideDoor",
                                // the same form as the default in AcquireParameters.
                                ilist.ItemList.Add(new TagFixtureItem(valueListItem.Value + category, category,
                                    valueListItem.Value, valueListItem.Name));
                            }
                        }

                        // Keyed by Category; the tab-building loop below reads these lists back.
                        this.fixtureItems[ilist.Category] = ilist;
                    }
                }

                //窓の項目の定義
                {
                    var values = Application.ValueLists["WindowType"];
                    // As with doors, a null value list means there is no Window tab.
                    if (!ReferenceEquals(values, null))
                    {
                        var flist = new TagFixtureItemList("Window", "Window");
                        foreach (var valueListItem in values)
                        {
                            if (valueListItem.Value != "None")
                            {
                                var category = "Window";
                                // The ID is Value + "Window", so "Fix" gives "FixWindow", the
                                // default window ID in AcquireParameters.
                                flist.ItemList.Add(new TagFixtureItem(valueListItem.Value + category, category,
                                    valueListItem.Value, valueListItem.Name));
                            }
                        }

                        this.fixtureItems[flist.Category] = flist;
                    }
                }

                // Drops the designer's tabPage1. The split container stays a child of that page
                // until the tab-change handler moves it into a real tab.
                this.tabControlMain.TabPages.Clear();
                {
                    // The 64×64 image list matches the 64-pixel tile width set on the list view;
                    // images are added under the key "Fixture" + Type.
                    var imageList = Application.Images.CreateOtherList(new Size(64, 64), new string[] { });
                    foreach (var tagFixtureItemList in this.fixtureItems.Values)
                    {
                        var categoryName = tagFixtureItemList.CategoryName;
                        var category = tagFixtureItemList.Category;

                        this.tabControlMain.TabPages.Add(category, categoryName);
                        // The tab's Tag holds its category list, which the handlers and
                        // SelectedCategory/SelectedItemID read back to map a tab to its items.
                        this.tabControlMain.TabPages[this.tabControlMain.TabPages.Count - 1].Tag =
                            this.fixtureItems[tagFixtureItemList.Category];

                        foreach (var tagFixtureItem in tagFixtureItemList.ItemList)
                        {
                            // An image is added only when Application.OtherImages has an entry for
                            // the key; an item without one is shown with no image.
                            if (!ReferenceEquals(Application.OtherImages["Fixture" + tagFixtureItem.Type], null))
                            {
                                imageList.Images.Add("Fixture" + tagFixtureItem.Type,
                                    Application.Images.GetOther("Fixture" + tagFixtureItem.Type));
                            }
                        }
                    }

                    this.listView1.LargeImageList = imageList;
                }
                // Small icons are given in the fixed order Door, Window and are assigned to tabs
                // by position below.
                this.tabControlMain.ImageList = Application.Images.CreateSmallIconList(new string[]
                    {"Cmd.Architecture.FixtureCreate.Door", "Cmd.Architecture.FixtureCreate.Window"});
                for (var index = 0; index < this.tabControlMain.TabPages.Count; ++index)
                    this.tabControlMain.TabPages[index].ImageIndex = index;
                // Must exist before the handler call below, which adds this panel to the split
                // container's second panel.
                this.fixtureCreateParameterPanel = new FixtureCreateParameterPanel() {Dock = DockStyle.Fill};
                // Loads the remembered door and window IDs first, so the handler call that follows
                // can reselect the last chosen item.
                this.AcquireParameters();
                // Called by hand with a null argument to fill the list and reselect the remembered
                // item for the first tab.
                this.TabControlMain_SelectedIndexChanged(this, null);

                initialized = true;
            }
            finally
            {
                // If any step threw, the form is disposed here and the exception then continues to
                // the caller.
                if (!initialized)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// GUIの要素のリソースを破棄する
        /// </summary>
        private void DisposeComponents()
        {
            // components is read into a local and disposed only when it is not null.
            var container = this.components;
            container?.Dispose();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// GUIの初期化
        /// </summary>
        private void InitializeComponent()
        {
            var manager = new System.ComponentModel.ComponentResourceManager(typeof(FixtureCreateDialog));

            this.splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.listView1 = new ValleLia.Forms.Controls.NormalListView();
            this.buttonMeasur = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();

            manager.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            manager.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.listView1);
            // 
            // splitContainer.Panel2
            // 
            manager.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            // 
            // listView1
            // 
            manager.ApplyResources(this.listView1, "listView1");
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.TileSize = new System.Drawing.Size(64, 112);
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ListView1_ItemSelectionChanged);
            this.listView1.DoubleClick += new System.EventHandler(this.ListView1_DoubleClick);
            // 
            // buttonMeasur
            // 
            manager.ApplyResources(this.buttonMeasur, "buttonMeasur");
            this.buttonMeasur.ButtonImageKey = "Cmd.Drawing.Measure";
            this.buttonMeasur.FlatStyle = false;
            this.buttonMeasur.Name = "buttonMeasur";
            this.buttonMeasur.ShowImage = true;
            this.buttonMeasur.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonMeasur.ButtonClick += new System.EventHandler(this.ButtonMeasur_Click);
            // 
            // buttonCancel
            // 
            manager.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            manager.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // tabControlMain
            // 
            manager.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Controls.Add(this.tabPage1);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.TabControlMain_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            manager.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.splitContainer);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // FixtureCreateDialog
            // 
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonMeasur);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FixtureCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FixtureCreateDialog_FormClosed);
            this.Load += new System.EventHandler(this.FixtureCreateDialog_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 選択されている備品項目
        /// </summary>
        /// <remarks>
        /// 選択されていなければ、null。
        /// </remarks>
        private TagFixtureItem SelectedItem
        {
            get
            {
                // MultiSelect is false, so at most one row is selected and only the first is used.
                var items = this.listView1.SelectedItems;
                if (items.Count == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    var lvitem = items[0];
                    if (ReferenceEquals(lvitem, null))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    // Rows are tagged with TagFixtureItem when the list is filled; the "as" cast
                    // yields null for a row tagged with anything else.
                    var ret = lvitem.Tag as TagFixtureItem;
                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }

        /// <summary>
        /// 選択された備品の分類
        /// </summary>
        /// <remarks>
        /// 備品の項目が選択されていない場合は、分類の候補を返す。
        /// </remarks>
        public string SelectedCategory
        {
            get
            {
                // With a selected row, its own category wins; otherwise the category comes from
                // the tab position: index 0 gives "Door", index 1 gives "Window", any other index
                // gives "".
                var item = this.SelectedItem;
                if (!ReferenceEquals(item, null))
                {
                    return item.Category;
                }
                else if (this.tabControlMain.SelectedIndex == 0)
                {
                    GC.KeepAlive(this);
                    return "Door";
                }
                else if (this.tabControlMain.SelectedIndex == 1)
                {
                    GC.KeepAlive(this);
                    return "Window";
                }
                else
                {
                    return "";
                }
            }
            set
            {
                for (var i = 0; i < this.tabControlMain.TabPages.Count; i++)
                {
                    // Picks the first tab whose list has this category; if no tab matches, the
                    // selection is left unchanged.
                    if ((this.tabControlMain.TabPages[i].Tag as TagFixtureItemList).Category == value)
                    {
                        this.tabControlMain.SelectedIndex = i;
                        break;
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択された備品の種類
        /// </summary>
        public string SelectedType
        {
            get
            {
                var item = this.SelectedItem;
                if (!ReferenceEquals(item, null))
                {
                    return item.Type;
                }
                else
                {
                    return "";
                }
            }

            set
            {
                // Forms the ID from the current category. For example, "Fix" while the Window tab
                // is current becomes "FixWindow", so set SelectedCategory first to choose the tab.
                this.SelectedItemID = value + this.SelectedCategory;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択された備品の名称
        /// </summary>
        public string SelectedName
        {
            get
            {
                var item = this.SelectedItem;
                if (!ReferenceEquals(item, null))
                {
                    return item.Name;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 選択された備品のID
        /// </summary>
        public string SelectedItemID
        {
            get
            {
                var item = this.SelectedItem;
                if (!ReferenceEquals(item, null))
                {
                    return item.ID;
                }
                else
                {
                    return "";
                }
            }

            set
            {
                for (var i = 0; i < this.tabControlMain.TabPages.Count; i++)
                {
                    var itemLiset = this.tabControlMain.TabPages[i].Tag as TagFixtureItemList;
                    if (!ReferenceEquals(itemLiset, null))
                    {
                        // Finds the first tab whose list holds this ID; an unknown ID leaves both
                        // tab and selection as they were.
                        if (itemLiset.ItemList.Any(item => item.ID == value))
                        {
                            if (i != -1)
                            {
                                // If this changes the tab, the tab-change handler refills
                                // listView1, so the loop below sees that tab's rows.
                                this.tabControlMain.SelectedIndex = i;
                                foreach (ListViewItem lvitem in this.listView1.Items)
                                {
                                    var item = lvitem.Tag as TagFixtureItem;
                                    // Selects the matching row and deselects all others. Each
                                    // change raises ItemSelectionChanged, which updates the
                                    // parameter panel.
                                    lvitem.Selected = item.ID == value;
                                }
                                break;
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 備品創作ダイアログパラメータパネル
        /// </summary>
        /// <remarks>
        /// ダイアログが終了した後に取得するため、T-IDLERHSを生成した時点で生成できるようにする必要が
        /// ある。
        /// </remarks>
        public FixtureCreateParameterPanel ParameterPanel => this.fixtureCreateParameterPanel;

        /// <summary>
        /// パラメータを取得する制御
        /// </summary>
        public void AcquireParameters()
        {
            {
                // Used when no stored value exists; it has the form of a door ID (type "Side" +
                // "Door").
                var defaultID = "SideDoor";
                var parameterID = "CmdPanel.Architecture.FixtureCreateDialog.Door.SelectedItemID";
                this.selectedDoorID = Application.Parameters.GetString(parameterID, defaultID);
            }
            {
                var defaultID = "FixWindow";
                var parameterID = "CmdPanel.Architecture.FixtureCreateDialog.Window.SelectedItemID";
                this.selectedWindowID = Application.Parameters.GetString(parameterID, defaultID);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータを更新する処理。
        /// </summary>
        public void UpdateParameters()
        {
            {
                // Writes back the IDs kept in selectedDoorID and selectedWindowID, which
                // ListView1_ItemSelectionChanged updates on each selection.
                var value = this.selectedDoorID;
                var parameterID = "CmdPanel.Architecture.FixtureCreateDialog.Door.SelectedItemID";
                Application.Parameters.set_String(parameterID, value);
            }
            {
                var value = this.selectedWindowID;
                var parameterID = "CmdPanel.Architecture.FixtureCreateDialog.Window.SelectedItemID";
                Application.Parameters.set_String(parameterID, value);
            }
            GC.KeepAlive(this);
        }

        /// <inheritdoc />
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            var result = this.DialogResult;
            // Only an OK close is checked: it is cancelled with an error message while no fixture
            // row is selected, so the dialog stays open.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                if (ReferenceEquals(this.SelectedItem, null))
                {
                    Application.MessageBox.ShowError("A parts is not chosen.", this.Text);
                    e.Cancel = true;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// タブが選択された時の制御
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        private void TabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            var id = this.SelectedItemID;

            // 備品の項目を表示する
            this.tabControlMain.TabPages[this.tabControlMain.SelectedIndex].Controls.Add(this.splitContainer);
            // Adding the panel again also reattaches it after ListView1_ItemSelectionChanged
            // removed it while nothing was selected.
            this.splitContainer.Panel2.Controls.Add(this.fixtureCreateParameterPanel);

            // Clear also removes all rows from the previous tab, so the rows below are the only
            // ones present.
            this.listView1.Clear();
            if (this.tabControlMain.TabPages[this.tabControlMain.SelectedIndex].Tag is TagFixtureItemList items)
            {
                {
                    foreach (var item in items.ItemList)
                    {
                        // The image key matches the key used for the large image list in the
                        // constructor; the Tag lets SelectedItem map a row back to its item.
                        var lvitem = this.listView1.Items.Add(item.ID, item.Name, "Fixture" + item.Type);
                        if (!ReferenceEquals(lvitem, null))
                            lvitem.Tag = item;
                    }
                }
            }
            // The panel's category is chosen by tab position: index 0 is door, and index 1 or any
            // other index is window.
            switch (this.tabControlMain.SelectedIndex)
            {
                case 0:
                    this.fixtureCreateParameterPanel.FixtureCategory = ValleLia.Entities.Architecture.Fixture
                        .FixtureCategoryFlags.Door;
                    break;
                case 1:
                default:
                    this.fixtureCreateParameterPanel.FixtureCategory = ValleLia.Entities.Architecture.Fixture
                        .FixtureCategoryFlags.Window;
                    break;
            }

            // The list was just refilled with no selection, so SelectedCategory comes from the tab
            // index here.
            if (this.SelectedCategory == "Door")
            {
                this.SelectedItemID = this.selectedDoorID;
            }
            else if (this.SelectedCategory == "Window")
            {
                this.SelectedItemID = this.selectedWindowID;
            }

            // Called directly so the panel is refreshed even when the remembered ID matched no row
            // and no selection event fired.
            ListView1_ItemSelectionChanged(this, null);
        }

        private void ListView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // The panel is detached first and put back only when a row is selected, so with no
            // selection the right-hand side stays empty.
            this.splitContainer.Panel2.Controls.Remove(this.fixtureCreateParameterPanel);

            // The panel's UpdateParameters is called before its fixture type changes, so it runs
            // under the previous type.
            this.fixtureCreateParameterPanel.UpdateParameters();
            var item = this.SelectedItem;
            if (!ReferenceEquals(item, null))
            {
                // The row's Type string is converted to a FixtureTypeFlags value, so value-list
                // entries must match enum member names.
                this.fixtureCreateParameterPanel.FixtureType = ValleLia.Math.StringConvert.ToEnum<ValleLia.Entities.Architecture.Fixture
                    .FixtureTypeFlags>(item.Type);
                this.fixtureCreateParameterPanel.AcquireParameters();
                this.splitContainer.Panel2.Controls.Add(this.fixtureCreateParameterPanel);

                if (SelectedCategory == "Door")
                {
                    // Remembers the choice per category. For example, selecting "SideDoor" on the
                    // Door tab stores it for the next visit to that tab and for UpdateParameters.
                    selectedDoorID = SelectedItemID;
                }
                else if (SelectedCategory == "Window")
                {
                    selectedWindowID = SelectedItemID;
                }
            }
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        private void FixtureCreateDialog_Load(object sender, EventArgs e)
        {
            // Loads the panel's parameters again when the form loads, after the constructor has
            // already set its category and type.
            this.fixtureCreateParameterPanel.AcquireParameters();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// クローズ
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        private void FixtureCreateDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            var result = this.DialogResult;
            // Any result other than Cancel, including OK and the Measure button's Retry, stores
            // the panel's current parameters.
            if (result != System.Windows.Forms.DialogResult.Cancel)
            {
                this.fixtureCreateParameterPanel.UpdateParameters();
            }
            GC.KeepAlive(this);
        }

        private void ButtonMeasur_Click(object sender, EventArgs e)
        {
            // Retry is distinct from the OK and Cancel results of the other two buttons, so the
            // outcome tells a measure request apart from either.
            this.DialogResult = DialogResult.Retry;
            Close();
        }

        private void ListView1_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with no selected row does nothing; otherwise the result becomes OK,
            // which goes through the same OnFormClosing check.
            if (SelectedItem != default)
                this.DialogResult = DialogResult.OK;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On explicit disposal, the finally block still calls base.Dispose(true) even if
            // disposing the components throws.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }

            // When not disposing, only the base class is told, and the components are left alone.
            if (!disposing)
                base.Dispose(disposing);
        }
    }
}
