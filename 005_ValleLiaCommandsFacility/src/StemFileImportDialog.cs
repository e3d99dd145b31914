/*
 * Loads a STEM equipment library file into a StemIndex, shows its parts as a checkable tree
 * grouped by category path, and lets the user pick layers and a 50Hz/60Hz split option. The
 * constructor restores saved checkbox states, reads the file, then builds the tree from stemIndex.
 * Each part node carries its index in stemIndex as its Tag, and category and root nodes carry -1.
 * On OK at least one top-level node must be checked, and GetStemIndexs then returns a clone
 * holding only the checked part indexes. Checkbox states are saved on OK and Cancel, and either
 * checkBox11 or checkBox21 is kept checked.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = ValleLia.Forms.Controls.CheckBox;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// STEM機器ライブラリファイル読込みダイアログ
	/// </summary>
	public class StemFileImportDialog : Form, IMoveFocusByEnterKey
	{
		/// <summary>設備用汎用表タブレイアウト</summary>
		private StemTable stemTable = null;
		//
		// State
		public StemIndex	stemIndex = null;
		//
		private System.ComponentModel.IContainer components;
		//
		#region コンストラクタ

		public StemFileImportDialog(StemTable table, string filePath)
		{
			// If any setup step throws, the form is disposed before the exception is rethrown, so
			// a half-built dialog does not stay alive.
			try
			{
				//
				// Required for Windows Form Designer support
				InitializeComponent();
				// This must come after InitializeComponent, because the designer code sets
				// FormBorderStyle.None.
				FormBorderStyle = FormBorderStyle.Sizable;
				//==================
				DpiHelper.SetupDefaultFont(this);
				//==================
				stemTable = table;
				// Image keys used by the tree: Dir1 for the root, Dir2 for top category nodes,
				// Dir3 and Dir4 for folders (normal and selected), and Dir5 for parts.
				treeViewDir.ImageList = SmallImages.CreateImageList(16, 16
					, "Cmd.Parts.UserPartsCreateItemDialog.Dir4"
					, "Cmd.Parts.UserPartsCreateItemDialog.Dir1"
					, "Cmd.Parts.UserPartsCreateItemDialog.Dir2"
					, "Cmd.Parts.UserPartsCreateItemDialog.Dir3"
					, "Cmd.Parts.UserPartsCreateItemDialog.Dir4"
					, "Cmd.Parts.UserPartsCreateItemDialog.Dir5"
				);
				//
				stemIndex = GetStemIndex(filePath);
				// SetTree reads stemIndex, so it must run after stemIndex is assigned.
				LoadParameters();
				SetTree();

			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Releases the designer container's components only when disposing is true, then lets the
		/// base form dispose its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing && components != null ){
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StemFileImportDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.treeViewDir = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox33 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox23 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox22 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox32 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox12 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox31 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox13 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox21 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBox11 = new ValleLia.Forms.Controls.CheckBox();
            this.checkBoxFrequency = new ValleLia.Forms.Controls.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // treeViewDir
            // 
            resources.ApplyResources(this.treeViewDir, "treeViewDir");
            this.treeViewDir.CheckAllButton = this.checkallButton;
            this.treeViewDir.CollapseAllButton = this.minusButton;
            this.treeViewDir.ExpandAllButton = this.plusButton;
            this.treeViewDir.Name = "treeViewDir";
            this.treeViewDir.UncheckAllButton = this.uncheckallButton;
            // 
            // checkallButton
            // 
            resources.ApplyResources(this.checkallButton, "checkallButton");
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBox33);
            this.groupBox1.Controls.Add(this.checkBox23);
            this.groupBox1.Controls.Add(this.checkBox22);
            this.groupBox1.Controls.Add(this.checkBox32);
            this.groupBox1.Controls.Add(this.checkBox12);
            this.groupBox1.Controls.Add(this.checkBox31);
            this.groupBox1.Controls.Add(this.checkBox13);
            this.groupBox1.Controls.Add(this.checkBox21);
            this.groupBox1.Controls.Add(this.checkBox11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBox33
            // 
            resources.ApplyResources(this.checkBox33, "checkBox33");
            this.checkBox33.Name = "checkBox33";
            // 
            // checkBox23
            // 
            resources.ApplyResources(this.checkBox23, "checkBox23");
            this.checkBox23.Name = "checkBox23";
            // 
            // checkBox22
            // 
            resources.ApplyResources(this.checkBox22, "checkBox22");
            this.checkBox22.Name = "checkBox22";
            // 
            // checkBox32
            // 
            resources.ApplyResources(this.checkBox32, "checkBox32");
            this.checkBox32.Name = "checkBox32";
            // 
            // checkBox12
            // 
            resources.ApplyResources(this.checkBox12, "checkBox12");
            this.checkBox12.Name = "checkBox12";
            // 
            // checkBox31
            // 
            resources.ApplyResources(this.checkBox31, "checkBox31");
            this.checkBox31.Name = "checkBox31";
            // 
            // checkBox13
            // 
            resources.ApplyResources(this.checkBox13, "checkBox13");
            this.checkBox13.Name = "checkBox13";
            // 
            // checkBox21
            // 
            resources.ApplyResources(this.checkBox21, "checkBox21");
            this.checkBox21.Name = "checkBox21";
            this.checkBox21.CheckedChanged += new System.EventHandler(this.checkBox21_CheckedChanged);
            // 
            // checkBox11
            // 
            resources.ApplyResources(this.checkBox11, "checkBox11");
            this.checkBox11.Name = "checkBox11";
            this.checkBox11.CheckedChanged += new System.EventHandler(this.checkBox11_CheckedChanged);
            // 
            // checkBoxFrequency
            // 
            resources.ApplyResources(this.checkBoxFrequency, "checkBoxFrequency");
            this.checkBoxFrequency.Name = "checkBoxFrequency";
            // 
            // StemFileImportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.checkBoxFrequency);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.checkallButton);
            this.Controls.Add(this.uncheckallButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.treeViewDir);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StemFileImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ThreeStateCheckTreeView treeViewDir;
		private FlatButton minusButton;
		private FlatButton plusButton;
		private FlatButton checkallButton;
		private FlatButton uncheckallButton;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// The nine checkboxes in groupBox1 each turn on one layer name in Layers, and each is
        /// saved under a Parameters key with the same suffix.
        /// </summary>
        private CheckBox checkBox33;
        private CheckBox checkBox23;
        private CheckBox checkBox22;
        private CheckBox checkBox32;
        private CheckBox checkBox12;
        private CheckBox checkBox31;
        private CheckBox checkBox13;
        private CheckBox checkBox21;
        private CheckBox checkBox11;
        private CheckBox checkBoxFrequency;


		#region 属性

		/// <summary>
		/// 50Hz,60Hz別系統図ラインを分割するか取得します
		/// </summary>
		public bool Split50Hz60Hz
		{
			get
			{
				// Read straight from the checkbox, so the value is the state at the moment the
				// caller asks.
				return checkBoxFrequency.Checked;
			}
		}

		/// <summary>
		/// レイヤ(スペース毎)
		/// </summary>
		public string Layers
		{
			get
			{
				// Names are added in a fixed order (11, 21, 31, 12, 22, 32, 13, 23, 33), with a
				// comma only when something is already present. For example, if checkBox21 and
				// checkBox12 are checked the result is "DETAIL,SIZE". If nothing is checked the
				// result is "".
				string layers = "";
				if( checkBox11.Checked ){
					layers = layers + "OUTLINE";
				}
				if( checkBox21.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "DETAIL";
				}
				if( checkBox31.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "BASIS";
				}
				if( checkBox12.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "SIZE";
				}
				if( checkBox22.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "NOTE";
				}
				if( checkBox32.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "ARRANGE";
				}
				if( checkBox13.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "FIX";
				}
				if( checkBox23.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "SERVICESPACE";
				}
				if( checkBox33.Checked ){
					if( 0 < layers.Length ){
						layers = layers + ",";
					}
					layers = layers + "ETC";
				}
				return layers;
			}
		}
		#endregion

		#region 論理演算

		/// <summary>
		/// DialogResult.OKボタンを押して、ダイアログを閉じることの出来るコントロールを設定
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Makes Enter-key focus movement end on the OK button.
			list.SetEndFocusControl(buttonOK);
		}
		#endregion

		#region ファイル読込み

		/// <summary>
		/// STEM機器ライブラリファイルのデータを取得する
		/// </summary>
		StemIndex GetStemIndex(string filePath)
		{
			// A null or empty path returns an empty, unloaded StemIndex. SetTree then adds no
			// nodes.
			StemIndex data = new StemIndex();
			if( string.IsNullOrEmpty( filePath) ){
				return data;
			}
			//==============
			// 機器納まり表情報を取得
			data.Load(filePath);
			//
			return data;
		}

		/// <summary>
		/// ツリーに選択されている項目の設定番号一覧を取得する
		/// </summary>
		List<int> GetSelectedIndexs()
		{
			// Walks the whole tree depth-first, so indexes come out in tree order.
			List<int> indexs = new List<int>();
			GetSelectedIndex(indexs, treeViewDir.Nodes);
			return indexs;
		}

		void GetSelectedIndex(List<int> indexs, TreeNodeCollection nodes)
		{
			if( nodes == null ){
				return;
			}
			if( nodes.Count == 0 ){
				return;
			}
			foreach( TreeNode node in nodes ){
				// Indeterminate nodes count as selected as well. Category and root nodes have Tag
				// -1, and the 0 <= idx test leaves them out, so only part nodes add indexes. The
				// cast relies on every Add* helper storing an int Tag.
				if(
					treeViewDir.IsCheckBoxCheckedOrIndeterminate( node )
					&& node.Tag != null
				){
					//
					// チェックされているノードの処理
					//
					int idx = (int)node.Tag;
					if( 0 <= idx ){
						indexs.Add( idx );
					}
				}
				// Children are visited whether or not this node matched.
				GetSelectedIndex( indexs, node.Nodes );
			}
		}

		/// <summary>
		/// Level 0 always becomes a category node. Levels 1 and 2 become a folder when CmdID is
		/// empty and a part otherwise. Level 3 and deeper always become parts. For example, a path
		/// ["A","B"] followed by a part name gives A at level 0, B as a folder at level 1, and the
		/// part at level 2.
		/// </summary>
		void SetTree(TreeNode treeNode, SpotPartsTree partsTree, int level)
		{
			if( partsTree == null ){
				return;
			}
			TreeNode newNode;
			if( level == 0 ){
				//
				// 一番上のカテゴリリスト
				//
				newNode = AddTreeList( partsTree.Name, -1, treeNode );
			}else
			if( level == 1 || level == 2 ){
				if( string.IsNullOrEmpty( partsTree.CmdID ) ){
					//
					// パーツカテゴリ
					//
					newNode = AddTreeFolder( partsTree.Name, -1, treeNode );
				}else{
					//
					// 部品登録はユーザパーツのみ
					//
					int index = StringConvert.ToInt32( partsTree.CmdID );
					string name = partsTree.Name;
					newNode = AddTreeItem( name, index, treeNode );
				}
			}else{
				int index = StringConvert.ToInt32( partsTree.CmdID );
				string name = partsTree.Name;
				newNode = AddTreeItem( name, index, treeNode );
			}
			//=========
			// 配下ノードの処理
			for( int i = 0; i < partsTree.Count; i++){
				SetTree( newNode, partsTree[i], level + 1 );
			}
		}
		//
		#region 24-03-19 dev-1487
		void SetTree()
		{
			int i;
			// An empty-named holder node. Each AddByName call returns the node that the next name
			// is added under.
			SpotPartsTree tree = new SpotPartsTree().AddByName( "");

			// Part 0 is fetched before the loop, and the step fetches part idx and then increments
			// idx. So inside the body idx - 1 is always the current part's index: the first pass
			// gives CmdID "0" with idx = 1, and the next gives "1" with idx = 2. The loop stops
			// when GetStemParts returns null.
			int idx = 1;
		    StemParts dat;
		    dat = stemIndex.GetStemParts(0);
			StemParts stem = null;
			if( dat != null ){
				for( ; dat != null; dat = stemIndex.GetStemParts(idx++)){
                    SpotPartsTree _tree = tree;
					stem = dat;
					string[] CategoryName = null;
                    // The category path comes back through ref. When it is null, the part is
                    // placed directly under the holder node.
                    stemTable.GetCategoryNameSupportRebroTreePath(dat.CgryCode, dat.Rebro_TreePath, ref CategoryName);
					if (CategoryName != null)
                    {
                        for (i = 0; i < CategoryName.Length; ++i)
                        {
							_tree = _tree.AddByName(CategoryName[i]);
						}
                    }

					_tree = _tree.AddByName(dat.Name1);
					// This index flows from CmdID to the node Tag, then to GetSelectedIndexs, then
					// to CloneforIndexs.
					_tree.CmdID = (idx - 1).ToString();
                }
			}
			//========
			if( stem == null ){
				// When there are no parts, the tree stays empty, and OK will then show the
				// not-selected error.
				return;
			}
			string text = "(Stem)";
			// stem holds the last part read, so the root is named after that part's maker.
			string rootName = stemTable.GetMakerName(stem.MakerCode) + text;
			//
			// ツリーにアイテムを追加する
			//
			TreeNode rootTree = new TreeNode();
			rootTree.Text = rootName;
			rootTree.Name = rootName;
			rootTree.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
			rootTree.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
			// Tag -1 keeps the root out of the selected index list.
			rootTree.Tag = -1;
			this.treeViewDir.Nodes.Add( rootTree );
			// The second argument true gives the node a checkbox in the three-state tree.
			treeViewDir.SetCheckBox( rootTree, true );
			//
			for( i = 0; i < tree.Count; i++){
				// Each child of the holder starts at level 0.
				SetTree( rootTree, tree[i], 0 );
			}
			rootTree.ExpandAll();
		}
		#endregion
		#endregion

		#region １行ずつのツリー追加

		/// <summary>
		/// Category-level node with Dir2 icons. Tag is the given index, which is -1 at its only
		/// call.
		/// </summary>
		private TreeNode AddTreeList(string treeName, int index, TreeNode node)
		{
			TreeNode newNode = new TreeNode();
			newNode.Text = treeName;
			newNode.Name = treeName;
			newNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
			newNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
			newNode.Tag = index;
			node.Nodes.Add(newNode);
			treeViewDir.SetCheckBox( newNode, true );
			return newNode;
		}

		/// <summary>
		/// Folder node that uses Dir3 normally and Dir4 when selected.
		/// </summary>
		private TreeNode AddTreeFolder(string treeName, int index, TreeNode node)
		{
			TreeNode newNode = new TreeNode();
			newNode.Text = treeName;
			newNode.Name = treeName;
			newNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir3";
			newNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir4";
			newNode.Tag = index;
			node.Nodes.Add(newNode);
			treeViewDir.SetCheckBox( newNode, true );
			return newNode;
		}

		/// <summary>
		/// Part node with Dir5 icons. Its Tag is the part's index in stemIndex.
		/// </summary>
		private TreeNode AddTreeItem(string treeName, int index, TreeNode node)
		{
			TreeNode newNode = new TreeNode();
			newNode.Text = treeName;
			newNode.Name = treeName;
			newNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
			newNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
			newNode.Tag = index;
			node.Nodes.Add(newNode);
			treeViewDir.SetCheckBox( newNode, true );
			return newNode;
		}
		#endregion

		#region ダイアログの初期値
		//
		// ダイアログの入力状態を保存＆復元
		//
		void SaveParameters()
		{
			// These keys must match the ones read in LoadParameters.
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox11", checkBox11.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox12", checkBox12.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox13", checkBox13.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox21", checkBox21.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox22", checkBox22.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox23", checkBox23.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox31", checkBox31.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox32", checkBox32.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBox33", checkBox33.Checked);
			Parameters.set_Boolean("Cmd.Facility.StemFileImportDialog.CheckBoxFrequency", checkBoxFrequency.Checked);
		}

		void LoadParameters()
		{
			// Missing keys default to unchecked.
			checkBox11.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox11", false);
			checkBox12.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox12", false);
			checkBox13.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox13", false);
			checkBox21.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox21", false);
			checkBox22.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox22", false);
			checkBox23.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox23", false);
			checkBox31.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox31", false);
			checkBox32.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox32", false);
			checkBox33.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBox33", false);
			checkBoxFrequency.Checked = Parameters.GetBoolean("Cmd.Facility.StemFileImportDialog.CheckBoxFrequency", false);
			// If both are off after loading, DETAIL (checkBox21) is turned on, so the layer list
			// always has OUTLINE or DETAIL.
			if( !checkBox11.Checked && !checkBox21.Checked ){
				checkBox21.Checked = true;
			}
		}
		#endregion

		#region 取得メソッド

		public StemIndex[] GetStemIndexs()
		{
			// stemIndex is a public field and can be replaced. If it is null, an empty array is
			// returned instead.
			if(stemIndex != null ){
				StemIndex[] StemIndexs = new StemIndex[1];
				// The clone keeps only the parts checked in the tree. The result is always a
				// one-element array.
				StemIndex Snapshot = stemIndex.CloneforIndexs( GetSelectedIndexs() );
				StemIndexs[0] = Snapshot;
				return StemIndexs;
			}
			return new StemIndex[0];
		}
		#endregion

		#region ボタン処理
		//
		// OKボタン
		//
		void buttonOK_Click(object sender, System.EventArgs e)
		{
			//==================
			// データ入力チェック
			//==================
			bool check = false;
			// Only top-level nodes are tested, and the loop stops at the first one that is checked
			// or indeterminate.
			if( treeViewDir.Nodes != null ){
				for( int i = 0; i < treeViewDir.Nodes.Count; i++ ){
					if( check ){
						break;
					}
					check = treeViewDir.IsCheckBoxCheckedOrIndeterminate( treeViewDir.Nodes[i] );
				}
			}
			if( check ){
				// Setting DialogResult closes the modal dialog. Parameters are saved only when OK
				// is accepted, and on the error path the dialog stays open.
				DialogResult = DialogResult.OK;
				//
				SaveParameters();
			}else{
				MessageBox.ShowError("読み込む機器ライブラリ(BLCJ標準)が選択されていません。" , "機器ライブラリ(BLCJ標準)の読み込み");
			}
		}
		//
		// キャンセルボタン
		//
		void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// DialogResult.Cancel comes from the button's own property, so this handler only
			// persists the checkbox states.
			SaveParameters();
		}
		//
		// チェックボックス11
		//
		void checkBox11_CheckedChanged(object sender, System.EventArgs e)
		{
			// If checkBox11 is unchecked while checkBox21 is off, checkBox21 is turned back on.
			// That change runs checkBox21's handler, which sees checkBox21 checked and stops, so
			// the two handlers do not loop.
			if( !checkBox11.Checked && !checkBox21.Checked ){
				checkBox21.Checked = true;
			}
		}
		//
		// チェックボックス21
		//
		private void checkBox21_CheckedChanged(object sender, System.EventArgs e)
		{
			// Mirror of the checkBox11 handler: if checkBox21 is unchecked while checkBox11 is
			// off, checkBox11 is turned back on.
			if( !checkBox11.Checked && !checkBox21.Checked ){
				checkBox11.Checked = true;
			}
		}
		#endregion
	}
}
