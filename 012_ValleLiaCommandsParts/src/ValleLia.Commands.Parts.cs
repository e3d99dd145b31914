/*
 * Two modal dialogs for the parts commands. UserPartsCreateItemMoveDialog needs TreeParent set
 * before it is shown. Its Load handler fills the tab combo, which fills the list combo, which
 * rebuilds the folder tree, each step selecting where TreeParent sits; closing with OK turns the
 * chosen list and folder into TreeParentNew. DesignSymbolCtrlResetDialog needs InitResetType
 * called first, which adds one check box per resettable item and restores saved states from
 * Parameters. Closing with OK asks for at least one check and stores the states under the same
 * keys.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Math;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{

	#region クラス [ UserPartsCreateItemMoveDialog ]
    /// <summary>
    /// [ サンプル部材一覧 ] の移動先ダイアログを表す
    /// </summary>
    public class UserPartsCreateItemMoveDialog : Form
    {
        #region フィールド

        private Button buttonCancel;
        private Button buttonOK;
        private TabControl pictureBoxFolderPipe;
        private ValleLia.Forms.Controls.TreeView treeViewDir;
        private ComboBoxWithHeadline comboBoxListName;
        private ComboBoxWithHeadline comboBoxTabName;
        private ComboBoxWithHeadline comboBoxWithHeadline1;
        private ComboBoxWithHeadline comboBoxWithHeadline5;
        private ComboBoxWithHeadline comboBoxWithHeadline6;
        private ComboBoxWithHeadline comboBoxWithHeadline7;
        private PictureBox pictureBoxList;
        private PictureBox pictureBoxTab;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private PictureBox pictureBox7;
        private PictureBox pictureBox8;
        private PictureBox pictureBox10;
        private TextBoxWithHeadline textBoxWithHeadline1;
        private PictureBox pictureBox4;
        private FlatButton flatButton2;
        private FlatButton flatButton1;
        private PictureBox pictureBox3;
        private Label label1;

        private Container components = null;
        /// <summary>
        /// Set only when the constructor is told the caller works with design symbols; FormClosing
        /// then takes the list itself as the target and skips the folder check.
        /// </summary>
        private bool isDesignSymbolMode;
        #endregion

        #region パブリックフィールド
        /// <summary>
        /// 部材編集の処理タイプ
        /// </summary>
        public SpotPartsCommandArg Arg;

        /// <summary>
        /// 選択ツリー
        /// </summary>
        public SpotPartsTree TreeParent;

        /// <summary>
        /// 新ツリー
        /// </summary>
        public SpotPartsTree TreeParentNew;

        /// <summary>
        /// 移動部品
        /// </summary>
        public SpotPartsTreeItem TreeItem;

        /// <summary>
        /// 処理概要
        /// </summary>
        public SpotPartsCommandArg.TreeEditTypes EditType;
        #endregion

        #region 構文
        /// <summary>
        /// [UserPartsCreateItemMoveDialog] クラスの新しいインスタンスを初期化する
        /// </summary>
        public UserPartsCreateItemMoveDialog(bool copyMode, bool isDesignSymbol)
        {
            // If any setup step throws, the half-built form is disposed before the exception is
            // rethrown, so its window handle and components are not left to the finalizer.
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                InitializeComponent();

                // モニターの実質ドット密度を求めてダイアログフォントと画像を拡大する
                DpiHelper.SetupDefaultFont(this);

                {
                    var imageKey = "Cmd.Parts.UserPartsCreateItemMoveDialog.Dir1";
                    this.pictureBoxTab.Image = ValleLia.Application.SmallImages[imageKey];
                }

                {
                    var imageKey = "Cmd.Parts.UserPartsCreateItemMoveDialog.Dir2";
                    this.pictureBoxList.Image = ValleLia.Application.SmallImages[imageKey];
                }

                var imageKeys = new string[]
				{
					"Cmd.Parts.UserPartsCreateItemMoveDialog.Dir0",
					"Cmd.Parts.UserPartsCreateItemMoveDialog.Dir1",
					"Cmd.Parts.UserPartsCreateItemMoveDialog.Dir2",
					"Cmd.Parts.UserPartsCreateItemMoveDialog.Dir3",
					"Cmd.Parts.UserPartsCreateItemMoveDialog.Dir4",
				};
                // Load replaces these images and this image list with ones built from the
                // UserPartsCreateItemDialog keys, and SetTreeNodes names its node images from that
                // second key set.
                this.treeViewDir.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, imageKeys);

                // Without copy mode, the title and prompt keep the texts applied from the
                // resources in InitializeComponent.
                if (copyMode) {
                    Text = "ユーザー部材のコピー";
                    label1.Text = "コピー先を選択してください。";
                }

                //  設計記号では、携帯とタブのコンボボックスしか使わない
                if (isDesignSymbol) { 
                    // In design symbol mode only the tab and list combos are used: the tree is
                    // hidden and the form shrinks by the tree's height, so the controls below it
                    // must already sit where the smaller form still shows them.
                    treeViewDir.Visible = false;
                    int treeheight = treeViewDir.Height;

                    this.Height = this.Height - treeheight;
                    this.isDesignSymbolMode = true;
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Delegates with design symbol mode off, so the folder tree stays visible and a folder
        /// must be chosen before OK can close the dialog.
        /// </summary>
        public UserPartsCreateItemMoveDialog(bool copyMode) : this(copyMode,false)
        {
        }
        #endregion

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                //  Dispose
                if (disposing)
                {
                    #region 破棄処理
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    #endregion
                }
            }
            finally
            {
                // Runs in finally so the base form is still disposed even if disposing the
                // components throws.
                base.Dispose(disposing);
            }
        }

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        /// <returns>無し</returns>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserPartsCreateItemMoveDialog));
            buttonCancel = new Button();
            buttonOK = new Button();
            pictureBoxList = new PictureBox();
            pictureBoxTab = new PictureBox();
            comboBoxTabName = new ComboBoxWithHeadline();
            treeViewDir = new ValleLia.Forms.Controls.TreeView();
            comboBoxListName = new ComboBoxWithHeadline();
            label1 = new Label();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxTab)).BeginInit();
            SuspendLayout();
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(pictureBoxList, "pictureBoxList");
            pictureBoxList.Name = "pictureBoxList";
            pictureBoxList.TabStop = false;
            resources.ApplyResources(pictureBoxTab, "pictureBoxTab");
            pictureBoxTab.Name = "pictureBoxTab";
            pictureBoxTab.TabStop = false;
            resources.ApplyResources(comboBoxTabName, "comboBoxTabName");
            comboBoxTabName.Name = "comboBoxTabName";
            comboBoxTabName.Style = ValueBoxStyle.DropDownList;
            comboBoxTabName.SelectedIndexChanged += new EventHandler(comboBoxTabName_SelectedIndexChanged);
            resources.ApplyResources(treeViewDir, "treeViewDir");
            treeViewDir.HideSelection = false;
            treeViewDir.Name = "treeViewDir";
            treeViewDir.RowsDownButton = null;
            treeViewDir.RowsUpButton = null;
            resources.ApplyResources(comboBoxListName, "comboBoxListName");
            comboBoxListName.Name = "comboBoxListName";
            comboBoxListName.Style = ValueBoxStyle.DropDownList;
            comboBoxListName.SelectedIndexChanged += new EventHandler(comboBoxListName_SelectedIndexChanged);
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = buttonCancel;
            Controls.Add(pictureBoxList);
            Controls.Add(label1);
            Controls.Add(pictureBoxTab);
            Controls.Add(comboBoxTabName);
            Controls.Add(comboBoxListName);
            Controls.Add(buttonCancel);
            Controls.Add(treeViewDir);
            Controls.Add(buttonOK);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UserPartsCreateItemMoveDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(UserPartsCreateItemMoveDialog_FormClosing);
            Load += new EventHandler(UserPartsCreateItemMoveDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(pictureBoxList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxTab)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// Adds one node per child tree, depth first, so the view mirrors treeFolder's nesting.
        /// Each node's Name is the tree's TreeID, which FormClosing later passes to
        /// FindTreeByTreeIDAll to map the chosen node back to a tree.
        /// </summary>
        private void SetTreeNodes(SpotPartsTree treeFolder, TreeNodeCollection nodes)
        {
            foreach (SpotPartsTree tree in treeFolder)
            {
                TreeNode node = new TreeNode();
                node.Text = tree.Name;
                node.Name = tree.TreeID;
                node.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir3";
                node.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir4";
                nodes.Add(node);

                // Children are added before the check below, so a node is selected only after its
                // own subtree is built.
                SetTreeNodes(tree, node.Nodes);
                // Selects the node of the folder the item now sits in. The null test keeps the
                // first match, and a selection already made by an earlier sibling subtree is not
                // replaced.
                if (treeViewDir.SelectedNode == null && TreeParent == tree) {
                    treeViewDir.SelectedNode = node;
                }
            }
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// Reads TreeParent without a null check, so the caller must set it before the form loads.
        /// </summary>
        private void UserPartsCreateItemMoveDialog_Load(object sender, EventArgs e)
        {
            {
                var imageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
                this.pictureBoxTab.Image = ValleLia.Application.SmallImages[imageKey];
            }

            {
                var imageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
                this.pictureBoxList.Image = ValleLia.Application.SmallImages[imageKey];
            }

            var imageKeys = new string[]
			{
				"Cmd.Parts.UserPartsCreateItemDialog.Dir0",
				"Cmd.Parts.UserPartsCreateItemDialog.Dir1",
				"Cmd.Parts.UserPartsCreateItemDialog.Dir2",
				"Cmd.Parts.UserPartsCreateItemDialog.Dir3",
				"Cmd.Parts.UserPartsCreateItemDialog.Dir4",
			};
            this.treeViewDir.ImageList = ValleLia.Application.SmallImages.CreateImageList(16, 16, imageKeys);

            comboBoxTabName.Items.Clear();
            int selTabIndex = 0;
            // Only tabs that have children and pass IsUserPartsTab are offered. Example: tabs A
            // (empty), B (user), C (user, the current tab) give items [B, C] and selTabIndex 1. If
            // the current tab is filtered out, the first offered tab is chosen.
            foreach (SpotPartsTree treeTab in TreeParent.ParentTreeDialog) {
                if (treeTab.Count > 0 && treeTab.IsUserPartsTab()) {
                    if (TreeParent.ParentTreeTab == treeTab) {
                        selTabIndex = comboBoxTabName.Items.Count;
                    }
                    comboBoxTabName.Items.Add(treeTab);
                }
            }
            if (comboBoxTabName.Items.Count > 0) {
                // Setting the index raises SelectedIndexChanged, which fills the list combo and,
                // through it, the folder tree. The guard keeps an empty combo from being given
                // index 0.
                comboBoxTabName.SelectedIndex = selTabIndex;
            }
        }

        /// <summary>
        /// Only an OK close is checked. Cancel or the close box passes straight through and leaves
        /// TreeParentNew as it was.
        /// </summary>
        private void UserPartsCreateItemMoveDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // for design symbol mode, don't check for selected node.
                if (!isDesignSymbolMode && treeViewDir.SelectedNode == null) {
                    // The message is shown and closing is cancelled, so the user stays in the
                    // dialog to pick a folder.
                    ValleLia.Application.MessageBox.Show("フォルダが選択されていません。", "移動");
                    e.Cancel = true;
                    return;
                }
                var listIndex = this.comboBoxListName.SelectedIndex;
                // No selected list, or an item that is not a SpotPartsTree, cancels the close
                // without a message.
                var newTreeList = listIndex >= 0 ? this.comboBoxListName.Items[listIndex] as SpotPartsTree : null;
                if (newTreeList == null)
                {
                    e.Cancel = true;
                    return;
                }

                if (!isDesignSymbolMode)
                {
                    // Looks the chosen node's TreeID up anywhere under the chosen list. If no tree
                    // matches, the fallback below makes the list itself the target.
                    TreeParentNew = newTreeList.FindTreeByTreeIDAll(treeViewDir.SelectedNode.Name);
                }
                // In design symbol mode the lookup is skipped, so the list becomes the target only
                // when TreeParentNew is still null; a value set earlier is kept.
                if (TreeParentNew == null)
                {
                    TreeParentNew = newTreeList;
                }
            }
        }

        private void comboBoxTabName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that lists from the previously chosen tab never stay in the combo,
            // even when nothing is selected.
            comboBoxListName.Items.Clear();
            if (comboBoxTabName.SelectedIndex < 0)
            {
                return;
            }
            var treeTab = comboBoxTabName.Items[comboBoxTabName.SelectedIndex] as SpotPartsTree;
            int selListIndex = 0;
            foreach (SpotPartsTree treeList in treeTab)
            {
                // Preselects the list holding TreeParent, or the first list when TreeParent lies
                // under another tab. Setting the index below then rebuilds the folder tree.
                if (TreeParent.ParentTreeList == treeList) {
                    selListIndex = comboBoxListName.Items.Count;
                }
                comboBoxListName.Items.Add(treeList);
            }
            if (comboBoxListName.Items.Count > 0) { 
                comboBoxListName.SelectedIndex = selListIndex;
            }
            return;
        }

        private void comboBoxListName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The tree is rebuilt from scratch for each list choice. SetTreeNodes may select the
            // node of TreeParent during the rebuild.
            treeViewDir.Nodes.Clear();
            if (comboBoxListName.SelectedIndex < 0)
            {
                return;
            }
            var treeList = comboBoxListName.Items[comboBoxListName.SelectedIndex] as SpotPartsTree;
            SetTreeNodes(treeList, treeViewDir.Nodes);
            // When TreeParent is not in this list, the first root folder is selected so that OK
            // has a target. The selected node is expanded so its subfolders are visible.
            if (treeViewDir.SelectedNode == null) { 
                if (treeViewDir.Nodes.Count > 0) { 
                    treeViewDir.SelectedNode = treeViewDir.Nodes[0];
                }
            }
            if (treeViewDir.SelectedNode != null) {
                treeViewDir.SelectedNode.Expand();
            }
        }
        #endregion
    }
    #endregion

    #region クラス [ DesignSymbolCtrlResetDialog ]
    /// <summary>
    /// Dialog that asks which design symbol settings to reset and remembers the answer per reset
    /// type.
    /// </summary>
    public class DesignSymbolCtrlResetDialog : Form
    {
        #region 列挙型
        /// <summary>
        /// Each member's name is the last part of the Parameters keys used to store check states,
        /// so renaming a member stops earlier saved states from being found.
        /// </summary>
        public enum ResetTypes
        {
            None,
            DesignSymbol,
            DesignSymbolEdit,
            UserDesignSymbolEdit,
        }

        #endregion

        #region メンバ フィールド
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        private Label label1;
        private Button buttonAllSel;
        private Button buttonAllNotSel;
        private Button buttonCancel;
        private Button buttonOK;

        /// <summary>
        /// Set by InitResetType and read again in FormClosing so states are saved under the same
        /// suffix they were loaded with.
        /// </summary>
        private ResetTypes resetType;
        private ValleLia.Forms.Controls.CheckBoxes resetCheckBoxes;
        #endregion

        #region コンストラクタ
        public DesignSymbolCtrlResetDialog()
        {
            try
            {
                InitializeComponent();

                // モニターの実質ドット密度を求めてダイアログフォントと画像を拡大する
                DpiHelper.SetupDefaultFont(this);

                // InitializeComponent sets the border to None; this line replaces it with a fixed
                // single border after the designer code has run.
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        #endregion

        #region デストラクタ
        /// <summary>
        /// 使用されているリソースに後始末をします。
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolCtrlResetDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAllSel = new System.Windows.Forms.Button();
            this.buttonAllNotSel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.resetCheckBoxes = new CheckBoxes();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonAllSel
			// 
			resources.ApplyResources(this.buttonAllSel, "buttonAllSel");
			this.buttonAllSel.Name = "buttonAllSel";
			this.buttonAllSel.UseVisualStyleBackColor = true;
			this.buttonAllSel.Click += new System.EventHandler(this.ButtonAllSel_Click);
			// 
			// buttonAllNotSel
			// 
			resources.ApplyResources(this.buttonAllNotSel, "buttonAllNotSel");
			this.buttonAllNotSel.Name = "buttonAllNotSel";
			this.buttonAllNotSel.UseVisualStyleBackColor = true;
			this.buttonAllNotSel.Click += new System.EventHandler(this.ButtonAllNotSel_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// resetCheckBoxes
			// 
			resources.ApplyResources(this.resetCheckBoxes, "resetCheckBoxes");
			this.resetCheckBoxes.Name = "resetCheckBoxes";
			// 
			// DesignSymbolCtrlResetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.resetCheckBoxes);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonAllNotSel);
			this.Controls.Add(this.buttonAllSel);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DesignSymbolCtrlResetDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DesignSymbolCtrlResetDialog_FormClosing);
			this.ResumeLayout(false);

        }
        #endregion

        #region パプリックプロパティ
        /// <summary>
        /// Each property reads the box added under the same key string in InitResetType, so the
        /// keys here and there must match exactly.
        /// </summary>
        public bool IsResetName
        {
            get { return (this.resetCheckBoxes.get_Checked("Name")); }
        }    
        public bool IsResetAggregate
        {
            get { return (this.resetCheckBoxes.get_Checked("Aggregate")); }
        }
        public bool IsResetHeight
        {
            get { return (this.resetCheckBoxes.get_Checked("Height")); }
        }
        public bool IsResetVisibleOption
        {
            get { return (this.resetCheckBoxes.get_Checked("VisibleOption")); }
        }
        public bool IsResetElectricAttribute
        {
            get { return (this.resetCheckBoxes.get_Checked("ElectricAttribute")); }
        }
        public bool IsResetSymbolSubScript
        {
            get { return (this.resetCheckBoxes.get_Checked("SymbolSubScript")); }
        }
        public bool IsResetSymbolRatio
        {
            get { return (this.resetCheckBoxes.get_Checked("SymbolRatio")); }
        }
        public bool IsResetIllumination
        {
            get { return (this.resetCheckBoxes.get_Checked("Illumination")); }
        }
        public bool IsResetDoubleLineParts
        {
            get { return (this.resetCheckBoxes.get_Checked("DoubleLineParts")); }
        }
        public bool IsResetSymbolRevision
        {
            get { return (this.resetCheckBoxes.get_Checked("SymbolRevision")); }
        }
        #endregion

        /// <summary>
        /// Must run before the dialog is shown, because the check boxes exist only after it. The
        /// two edit types get DoubleLineParts, and the other types, None included, get Height and
        /// SymbolSubScript. SymbolRevision is added only for UserDesignSymbolEdit when
        /// isVisiblePartsRevision is true. Each of these optional boxes grows the form by 22 scaled
        /// to device pixels and rounded up. For example, DesignSymbol adds two increments, and
        /// UserDesignSymbolEdit with the revision flag also adds two.
        /// </summary>
        public void InitResetType(ResetTypes type, bool isVisiblePartsRevision)
        {
            this.resetType = type;

            bool isEdit = false;
            switch (type)
            {
            case ResetTypes.UserDesignSymbolEdit:
            case ResetTypes.DesignSymbolEdit:
                isEdit = true;
                break;
            }
            this.resetCheckBoxes.AddCheckBox("Name", "名前", true);
            this.resetCheckBoxes.AddCheckBox("Aggregate", "拾い集計", true);
            if (isEdit == false)
            {
                this.resetCheckBoxes.AddCheckBox("Height", "高さ", true);
                int height = (int)Calc.RoundUp(DpiHelper.ToDevice(22), 0);
                this.Height += height;
            }
            this.resetCheckBoxes.AddCheckBox("VisibleOption", "表現", true);
            this.resetCheckBoxes.AddCheckBox("ElectricAttribute", "電気属性", true);
            if (isEdit == false)
            {
                this.resetCheckBoxes.AddCheckBox("SymbolSubScript", "単線の添字", true);
                {
                    int height = (int)Calc.RoundUp(DpiHelper.ToDevice(22), 0);
                    this.Height += height;
                }
            }
            this.resetCheckBoxes.AddCheckBox("SymbolRatio", "単線の倍率", true);
            this.resetCheckBoxes.AddCheckBox("Illumination", "配光データ", true);
            if (isEdit)
            {
                this.resetCheckBoxes.AddCheckBox("DoubleLineParts", "複線形状", true);
                {
                    int height = (int)Calc.RoundUp(DpiHelper.ToDevice(22), 0);
                    this.Height += height;
                }
            }
            if (this.resetType == ResetTypes.UserDesignSymbolEdit && isVisiblePartsRevision == true)
            {
                this.resetCheckBoxes.AddCheckBox("SymbolRevision", "単線形状", true);
                {
                    int height = (int)Calc.RoundUp(DpiHelper.ToDevice(22), 0);
                    this.Height += height;
                }
            }
            // Restores each box from a key such as
            // "Cmd.DesignSymbolCtrlResetDialog.Height.DesignSymbol". The current state, checked
            // from AddCheckBox, is passed as the fallback, so a type used for the first time
            // starts with all boxes checked.
            string suffix = this.resetType.ToString();
            foreach (string key in resetCheckBoxes.CheckKeys)
            {
                resetCheckBoxes.set_Checked(key, ValleLia.Application.Parameters.GetBoolean("Cmd.DesignSymbolCtrlResetDialog." + key + "." + suffix, resetCheckBoxes.get_Checked(key)));
            }
        }
        /// <summary>
        /// With this overload the SymbolRevision box is never added.
        /// </summary>
        public void InitResetType(ResetTypes type)
        {
            this.InitResetType(type, false);
        }

        /// <summary>
        /// Checks every box that InitResetType added. ButtonAllNotSel_Click below clears them all
        /// the same way.
        /// </summary>
        private void ButtonAllSel_Click(object sender, EventArgs e)
        {
            foreach (string key in resetCheckBoxes.CheckKeys)
            {
                resetCheckBoxes.set_Checked(key, true);
            }
        }

        private void ButtonAllNotSel_Click(object sender, EventArgs e)
        {
            foreach (string key in resetCheckBoxes.CheckKeys)
            {
                resetCheckBoxes.set_Checked(key, false);
            }
        }

        /// <summary>
        /// On OK, closing is cancelled with an error when no box is checked. The states are then
        /// written to Parameters in either case, under the same keys InitResetType reads, so the
        /// next opening for this reset type shows them again.
        /// </summary>
        private void DesignSymbolCtrlResetDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                bool isChecked = false;
                foreach (string key in resetCheckBoxes.CheckKeys)
                {
                    if (resetCheckBoxes.get_Checked(key))
                    {
                        isChecked = true;
                        break;
                    }
                }
                if (!isChecked)
                {
                    ValleLia.Application.MessageBox.ShowError("リセットする項目にチェックを入れてください", this.Text);
                    e.Cancel = true;
                }
                string suffix = this.resetType.ToString();
                foreach (string key in resetCheckBoxes.CheckKeys)
                {
                    ValleLia.Application.Parameters.set_Boolean("Cmd.DesignSymbolCtrlResetDialog." + key + "." + suffix, resetCheckBoxes.get_Checked(key));
                }
            }
        }

    }
    #endregion
}
