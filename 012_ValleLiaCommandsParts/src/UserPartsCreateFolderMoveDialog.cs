/*
 * Dialog for choosing where a user-parts folder is moved, built as a cascade: the tab combo fills
 * the list combo, and the list combo rebuilds the folder tree. The caller sets Arg, TreeParent and
 * TreeFolder before showing it, because Load reads TreeParent's tab, list and dialog trees to
 * preselect the current location. On OK, FormClosing turns the selected node into TreeParentNew
 * and asks Arg.CheckTreeEdit whether that destination is editable. A ReadOnly answer keeps the
 * dialog open, and the result is left in EditType.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// ユーザーパーツ製作の新規フォルダ作成・移動ダイアログ
	/// </summary>
	public class UserPartsCreateFolderMoveDialog : System.Windows.Forms.Form
	{
		private Button buttonCancel;
		private Button buttonOK;
		private PictureBox pictureBoxTab;
		private PictureBox pictureBoxList;
		private ComboBoxWithHeadline comboBoxTabName;
		private ValleLia.Forms.Controls.TreeView treeViewDir;
		private ComboBoxWithHeadline comboBoxListName;
		private Label label1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UserPartsCreateFolderMoveDialog()
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			// Any exception while loading the images is swallowed, so a missing image leaves the
			// dialog working without icons.
			try
			{
				string folderName1 = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
				this.pictureBoxTab.Image = Application.SmallImages[folderName1];

				string folderName2 = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
				this.pictureBoxList.Image = Application.SmallImages[folderName2];

				string[] list =
					new string[]
					{
						 "Cmd.Parts.UserPartsCreateItemDialog.Dir2",
						 "Cmd.Parts.UserPartsCreateItemDialog.Dir3",
						 "Cmd.Parts.UserPartsCreateItemDialog.Dir4",
						 "Cmd.Parts.UserPartsCreateItemDialog.Dir6"
					 };

				// These keys must match the ImageKey strings given to nodes in SetTreeNodes and
				// comboBoxListName_SelectedIndexChanged.
				this.treeViewDir.ImageList = Application.SmallImages.CreateImageList(16, 16, list);
			}
			catch (Exception)
			{
			}
			// The designer sets no border; here the form is made resizable, and the designed size
			// becomes the minimum so the layout cannot shrink below it.
			this.FormBorderStyle = FormBorderStyle.Sizable;
			Size minSize = this.Size;
			this.MinimumSize = minSize;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateFolderMoveDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.pictureBoxTab = new System.Windows.Forms.PictureBox();
			this.pictureBoxList = new System.Windows.Forms.PictureBox();
			this.comboBoxTabName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.treeViewDir = new ValleLia.Forms.Controls.TreeView();
			this.comboBoxListName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxList)).BeginInit();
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
			// pictureBoxTab
			// 
			resources.ApplyResources(this.pictureBoxTab, "pictureBoxTab");
			this.pictureBoxTab.Name = "pictureBoxTab";
			this.pictureBoxTab.TabStop = false;
			// 
			// pictureBoxList
			// 
			resources.ApplyResources(this.pictureBoxList, "pictureBoxList");
			this.pictureBoxList.Name = "pictureBoxList";
			this.pictureBoxList.TabStop = false;
			// 
			// comboBoxTabName
			// 
			resources.ApplyResources(this.comboBoxTabName, "comboBoxTabName");
			this.comboBoxTabName.MaxLength = 32766;
			this.comboBoxTabName.Name = "comboBoxTabName";
			this.comboBoxTabName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxTabName.SelectedIndexChanged += new System.EventHandler(this.comboBoxTabName_SelectedIndexChanged);
			// 
			// treeViewDir
			// 
			resources.ApplyResources(this.treeViewDir, "treeViewDir");
			this.treeViewDir.HideSelection = false;
			this.treeViewDir.Name = "treeViewDir";
			this.treeViewDir.RowsDownButton = null;
			this.treeViewDir.RowsUpButton = null;
			this.treeViewDir.ShowRootLines = false;
			// 
			// comboBoxListName
			// 
			resources.ApplyResources(this.comboBoxListName, "comboBoxListName");
			this.comboBoxListName.MaxLength = 32766;
			this.comboBoxListName.Name = "comboBoxListName";
			this.comboBoxListName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxListName.SelectedIndexChanged += new System.EventHandler(this.comboBoxListName_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// UserPartsCreateFolderMoveDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.pictureBoxList);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxTabName);
			this.Controls.Add(this.pictureBoxTab);
			this.Controls.Add(this.comboBoxListName);
			this.Controls.Add(this.treeViewDir);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPartsCreateFolderMoveDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPartsCreateFolderMoveDialog_FormClosing);
			this.Load += new System.EventHandler(this.UserPartsCreateFolderMoveDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTab)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
			
		}
		#endregion
		/// <summary>
		/// 編集種別
		/// </summary>
		public SpotPartsCommandArg.TreeEditTypes EditType = SpotPartsCommandArg.TreeEditTypes.ReadOnly;
		/// <summary>
		/// 各種引数
		/// </summary>
		public SpotPartsCommandArg Arg = null;
		/// <summary>
		/// アイテムの所属リスト
		/// </summary>
		public SpotPartsTree TreeParent = null;
		/// <summary>
		/// アイテムの所属リスト
		/// </summary>
		public SpotPartsTree TreeParentNew = null;
		/// <summary>
		/// アイテムと同じ名称を持つツリー
		/// </summary>
		public SpotPartsTree TreeFolder = null;

		/// <summary>
		/// Adds one node per child tree, recursively, using TreeID as the node Name so FormClosing
		/// can find the tree again. The folder being moved (TreeFolder) gets the Dir6 icon, and its
		/// children are not added, so none of them can be picked. The first node whose tree is
		/// TreeParent becomes the selection.
		/// </summary>
		private void SetTreeNodes(SpotPartsTree treeFolder, TreeNodeCollection nodes)
		{
			TreeNode node;

			foreach (SpotPartsTree tree in treeFolder)
			{
				node = new TreeNode();
				node.Text = tree.Name;
				node.Name = tree.TreeID;
		
				node.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir3";
				node.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir4";

				nodes.Add(node);

				if (this.TreeFolder == tree)
				{
					node.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir6";
					node.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir6";
				}
				else
				{
					SetTreeNodes(tree, node.Nodes);
				}

				if (this.treeViewDir.SelectedNode == null && this.TreeParent == tree)
				{
					this.treeViewDir.SelectedNode = node;
				}
			}
		}

		private void UserPartsCreateFolderMoveDialog_Load(object sender, System.EventArgs e)
		{
			//***
			//* タブコンボボックスの作成
			//*********************
			this.comboBoxTabName.Items.Clear();
			// Stays 0 if the current tab is not listed, so the first tab is selected.
			int cIndex = 0;

			//=== ユーザーパーツフォルダ
			foreach (SpotPartsTree tree in TreeParent.ParentTreeDialog)
			{
        // Only non-empty user-parts tabs are offered.
        if (tree.Count == 0)
        {
          continue;
        }

        if (!tree.IsUserPartsTab())
        {
          continue;
        }

				if (this.TreeParent.ParentTreeTab == tree)
				{
					cIndex = this.comboBoxTabName.Items.Count;
				}
				this.comboBoxTabName.Items.Add(tree);
			}

			// Setting SelectedIndex raises comboBoxTabName_SelectedIndexChanged, which fills the
			// lists and then the tree.
			if (this.comboBoxTabName.Items.Count > 0)
			{
				this.comboBoxTabName.SelectedIndex = cIndex;
			}
		}

		private void UserPartsCreateFolderMoveDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			//*****
			//* 閉じる前の確認
			//***************

			//--------
			// 編集の権限を確認する
			//--------
			if (this.DialogResult == DialogResult.OK)
			{
				//=== 選択されているかどうかを確認
				if (this.treeViewDir.SelectedNode == null)
				{
					Application.MessageBox.Show("フォルダが選択されていません。", "移動");
					// Setting e.Cancel keeps the dialog open so the user can correct the choice.
					e.Cancel = true;

					return;
				}

				//=== 編集可能かどうかを確認

				//--- 保存するリストを取得
				SpotPartsTree tree = this.comboBoxListName.Items[this.comboBoxListName.SelectedIndex] as SpotPartsTree;
				if (tree == null)
				{
					e.Cancel = true;
					return;
				}

				//--- 保存するフォルダを取得
				SpotPartsTree parent = tree.FindTreeByTreeIDAll(this.treeViewDir.SelectedNode.Name);
				// When no folder under the list matches the selected node's ID, the list itself
				// becomes the destination.
				this.TreeParentNew = parent;
				if (parent == null)
				{
					this.TreeParentNew = tree;
				}

				SpotPartsTree tParent = this.TreeFolder;

				//--- 編集可能かを確認
				SpotPartsCommandArg.TreeEditTypes type = this.Arg.CheckTreeEdit(false, this.TreeParentNew, tParent, tParent.Name);
				// Stored so the caller can read the edit type after the dialog closes.
				this.EditType = type;

				if (type == SpotPartsCommandArg.TreeEditTypes.ReadOnly)
				{
					//******
					//* 編集可能ではない場合抜ける
					//***************
					e.Cancel = true;
					return;
				}

			}
		}

		private void comboBoxTabName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//**************
			//* リストコンボボックスの設定
			//*********************

			//---------
			// リストの初期化
			//---------
			this.comboBoxListName.Items.Clear();

			//---------
			// タブ取得
			//---------
			if (this.comboBoxTabName.SelectedIndex < 0)
			{
				return;
			}

			SpotPartsTree tabTree = (SpotPartsTree)this.comboBoxTabName.Items[this.comboBoxTabName.SelectedIndex];

			//----------
			// リストの設定
			//---------
			int nIndex = 0;
			foreach (SpotPartsTree listTree in tabTree)
			{
				// As with the tabs, the current list is preselected and index 0 is the fallback.
				if (this.TreeParent.ParentTreeList == listTree)
				{
					nIndex = this.comboBoxListName.Items.Count;
				}

				//--- コンボボックスに入れるだけ
				this.comboBoxListName.Items.Add(listTree);
			}

			//--- テキストを使用しているので
			//--- インデックスでキャッチ
			if (this.comboBoxListName.Items.Count > 0)
			{
				this.comboBoxListName.SelectedIndex = nIndex;
			}
		}

		private void comboBoxListName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//*************
			//* ツリーの設定
			//**************

			//--- リストのツリーをクリア
			this.treeViewDir.Nodes.Clear();

			//--------
			// 基本データ取得
			//--------
			if (this.comboBoxListName.SelectedIndex < 0)
			{
				return;
			}

			SpotPartsTree listTree = this.comboBoxListName.Items[this.comboBoxListName.SelectedIndex] as SpotPartsTree;

			//--- リスト選択時に表示するノード
			TreeNode treeNode1 = new TreeNode();
			treeNode1.Text = listTree.Name;
			// An empty list name is replaced by a full-width space so the root node has text.
			if (string.IsNullOrEmpty(treeNode1.Text))
			{
				treeNode1.Text = "　";
			}
			treeNode1.Name = listTree.TreeID;

			treeNode1.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";	//リスト画像
			treeNode1.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2"; //リスト選択画像
			this.treeViewDir.Nodes.Add(treeNode1);

			//--- リストツリー
			SetTreeNodes(listTree, treeNode1.Nodes);

			// SetTreeNodes selects a node only when TreeParent is in this list; otherwise the
			// list's root node is selected.
			if (this.treeViewDir.SelectedNode == null && this.treeViewDir.Nodes.Count > 0)
			{
				this.treeViewDir.SelectedNode = this.treeViewDir.Nodes[0];
			}

			// The root was just added, so a node is always selected here, and expanding it shows
			// the folders beneath.
			this.treeViewDir.SelectedNode.Expand();
		}
	}
}
