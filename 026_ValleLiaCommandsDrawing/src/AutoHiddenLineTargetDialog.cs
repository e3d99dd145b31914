/*
 * Shows a dialog that lets the user pick which entity types the automatic hidden-line search
 * targets, as a tree with three-state check boxes. The constructor builds the tree from
 * Application.EntityInfos. Category nodes come from each entry's dotted category key, and
 * entity-type leaves sit under them. Callers then pass a list to SetChecked and, after the dialog
 * closes, read the result with GetCheckedEntityTypes. Each list item is either an entity ID or a
 * category key that stands for that whole category. The static expanded list stores which
 * categories were open on close and reopens them the next time the tree is built.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 自動隠線検索対象設定ダイアログ
	/// </summary>
	public class AutoHiddenLineTargetDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
		private ValleLia.Forms.Controls.FlatButton allOffButton;
		private ValleLia.Forms.Controls.FlatButton allButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.FlatButton collapseButton;
		private ValleLia.Forms.Controls.FlatButton expandButton;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Category and entity-type nodes are told apart only by their ImageKey, which is set to
		/// one of these two names.
		/// </summary>
		private const string CategoryExpressionTypeName = "EntityCategory";
		private const string EntityTypeExpresseionTypeName = "EntityType";

		/// <summary>
		/// Static, so it is shared by every instance: OnFormClosed fills it, and GetCategoryNodes
		/// reads it in the next dialog's constructor. It is null until the first dialog closes.
		/// </summary>
		private static ValleLia.Tools.StringCollection expanded;

		public AutoHiddenLineTargetDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			InitTreeView();
		}
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoHiddenLineTargetDialog));
			this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.allButton = new ValleLia.Forms.Controls.FlatButton();
			this.collapseButton = new ValleLia.Forms.Controls.FlatButton();
			this.expandButton = new ValleLia.Forms.Controls.FlatButton();
			this.allOffButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.allButton;
			this.treeView.CollapseAllButton = this.collapseButton;
			this.treeView.ExpandAllButton = this.expandButton;
			this.treeView.ItemHeight = 16;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.allOffButton;
			// 
			// allButton
			// 
			resources.ApplyResources(this.allButton, "allButton");
			this.allButton.FlatStyle = false;
			this.allButton.Name = "allButton";
			this.allButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.allButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// collapseButton
			// 
			resources.ApplyResources(this.collapseButton, "collapseButton");
			this.collapseButton.ButtonImageKey = "FolderMinus";
			this.collapseButton.FlatStyle = false;
			this.collapseButton.Name = "collapseButton";
			this.collapseButton.ShowImage = true;
			this.collapseButton.ShowText = false;
			this.collapseButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.collapseButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// expandButton
			// 
			resources.ApplyResources(this.expandButton, "expandButton");
			this.expandButton.ButtonImageKey = "FolderPlus";
			this.expandButton.FlatStyle = false;
			this.expandButton.Name = "expandButton";
			this.expandButton.ShowImage = true;
			this.expandButton.ShowText = false;
			this.expandButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.expandButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// allOffButton
			// 
			resources.ApplyResources(this.allOffButton, "allOffButton");
			this.allOffButton.FlatStyle = false;
			this.allOffButton.Name = "allOffButton";
			this.allOffButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allOffButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// AutoHiddenLineTargetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.collapseButton);
			this.Controls.Add(this.expandButton);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.allOffButton);
			this.Controls.Add(this.allButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutoHiddenLineTargetDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 対象マスクをチェック状態にします
		/// </summary>
		/// <param name="nodes">処理するツリーノードリスト</param>
		/// <param name="entityTypes">対象マスク</param>
		private void SetChecked( TreeNodeCollection nodes, StringCollection entityTypes )
		{
			foreach( TreeNode node in nodes )
			{
				// A category key in the list checks the whole category. Otherwise each child is
				// checked one by one.
				if(  node.ImageKey == CategoryExpressionTypeName )
				{
					if( entityTypes.Contains( node.Name ) )
					{
						treeView.SetCheckBox( node, true );
						treeView.UpdateCheckBoxOfChildNode( node );
					}
					else
					{
						// Children are set first so that SetCheckBoxByChild can work out the
						// category's checked, unchecked or mixed state from them.
						SetChecked( node.Nodes, entityTypes );
						treeView.SetCheckBoxByChild( node );
					}
				}
				else
				{
					// A leaf can stand for several entity IDs joined by '|', and a match on any
					// one of them checks the leaf.
					string[] names = node.Name.Split( '|' );
					for( int i = 0; i < names.Length; ++i )
					{
						string name = names[i];
						if( entityTypes.Contains( name ) )
						{
							treeView.SetCheckBox( node, true );
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// 渡された意匠記号タイプリストのチェックを設定します
		/// </summary>
		/// <param name="entityTypes">意匠記号タイプリスト</param>
		public void SetChecked( StringCollection entityTypes )
		{
			// A null list leaves every node unchecked.
			if( entityTypes == null )
				return;

			SetChecked( this.treeView.Nodes, entityTypes );
		}

		/// <summary>
		/// チェックされている意匠記号
		/// </summary>
		/// <returns>意匠記号タイプリスト</returns>
		public StringCollection GetCheckedEntityTypes()
		{
			StringCollection entityTypes = new StringCollection();
			GetChecked( this.treeView.Nodes, entityTypes );
			return entityTypes;
		}

		#region Private

		/// <summary>
		/// 意匠記号情報をツリーに表示します
		/// </summary>
		private void InitTreeView()
		{
			// The image keys match the ImageKey values used to tell node kinds apart.
			treeView.ImageList = ValleLia.Application.SmallImages.CreateImageList( 16, 16, CategoryExpressionTypeName, EntityTypeExpresseionTypeName );

			// Entities are visited one hidden-category type at a time in this order, so nodes are
			// appended in the order each is first reached.
			AddTreeViewItem( HiddenStates.CategoryTypes.LifeEquipment );
			AddTreeViewItem( HiddenStates.CategoryTypes.ThreeDObject );
			AddTreeViewItem( HiddenStates.CategoryTypes.CommonText );
			AddTreeViewItem( HiddenStates.CategoryTypes.ElectricalEquipment );
			AddTreeViewItem( HiddenStates.CategoryTypes.ElectricalLight );
			AddTreeViewItem( HiddenStates.CategoryTypes.CommonPlumbing );
			AddTreeViewItem( HiddenStates.CategoryTypes.General );
		}

		/// <summary>
		/// 意匠記号情報をツリーに表示します
		/// </summary>
		/// <param name="hiddenCategoryType">階層の表示</param>
		private void AddTreeViewItem( HiddenStates.CategoryTypes hiddenCategoryType )
		{
			foreach( EntityInfo info in Application.EntityInfos.Values )
			{
				if( info.HiddenCategoryType == hiddenCategoryType && ( ! info.NotUse ) && ( !info.NotTypeMask ) &&
					( ! info.NotHiddenLinePattern2Target ) )
				{
					TreeNodeCollection nodes = GetCategoryNodes( info );
					if( nodes != null )
					{
						// Entities in the same category that share a display name merge into one
						// leaf. For example, "Door" with IDs D1 and D2 becomes one node named
						// "D1|D2".
						TreeNode node = GetTreeNodeByText( nodes, info.Name );
						if( node == null )
						{
							TreeNode treeNode = new TreeNode();
							treeNode.Name = info.ID;
							treeNode.Text = info.Name;
							treeNode.ImageKey = EntityTypeExpresseionTypeName;
							treeNode.SelectedImageKey = treeNode.ImageKey;
							nodes.Add( treeNode );
							this.treeView.SetCheckBox( treeNode, false );
						}
						else
							node.Name = node.Name + "|" + info.ID;
					}
				}
			}
		}

		/// <summary>
		/// 意匠記号情報の分類名に対応するツリーノードリストを返します
		/// 対応するツリーノードリストがない場合はツリーノードリストを生成します
		/// </summary>
		/// <param name="info">意匠記号情報</param>
		/// <returns>意匠記号情報の分類名に対応する分類ツリーノードリスト</returns>
		private TreeNodeCollection GetCategoryNodes( EntityInfo info )
		{
			TreeNodeCollection nodes = this.treeView.Nodes;

			// Category supplies the display text and CategoryKey the key for each level, and the
			// two are indexed in parallel.
			string[] names = info.Category.Split( '.' );
			string[] keies = info.CategoryKey.Split( '.' );

			bool isFound = false;
			string key = string.Empty;

			for( int i = 0; i < keies.Length; ++i )
			{
				// The key builds up level by level, e.g. "A", then "A.B", so a category node's
				// Name is its full dotted key.
				key += keies[ i ];
				if( ! isFound )
				{
					isFound = true;

					foreach( TreeNode node in nodes )
					{
						if( node.ImageKey == CategoryExpressionTypeName )
						{
							if( node.Name == key )
							{
								nodes = node.Nodes;
								isFound = false;
								break;
							}
						}
					}
					// The level already exists, so the search descends into it and continues at
					// the next level.
					if( ! isFound )
					{
						key += ".";
						continue;
					}
				}

				// Once one level is missing, the new node has no children. isFound therefore stays
				// true, and every deeper level is created without searching.
				TreeNode treeNode = new TreeNode();
				treeNode.Text = names[ i ];
				treeNode.Name = key;
				treeNode.ImageKey = CategoryExpressionTypeName;
				treeNode.SelectedImageKey = treeNode.ImageKey;
				nodes.Add( treeNode );
				this.treeView.SetCheckBox( treeNode, false );

				nodes = treeNode.Nodes;
				// Restores the expansion saved when the last dialog closed.
				if( expanded != null && expanded.Contains( treeNode.Name ) )
					treeNode.Expand();
				key += ".";

			}
			return nodes;
		}

		/// <summary>
		/// テキストに対応するノードを返します
		/// </summary>
		/// <param name="nodes">ツリーノードリスト</param>
		/// <param name="text">ノードがもつテキスト</param>
		/// <returns>対応するノード</returns>
		private TreeNode GetTreeNodeByText( TreeNodeCollection nodes, string text )
		{
			if( nodes == null || nodes.Count == 0 )
				return null;

			foreach( TreeNode node in nodes )
			{
				if( node.Text == text )
					return node;
			}
			return null;
		}

		/// <summary>
		/// チェックされている意匠記号をリストに追加します
		/// </summary>
		/// <param name="nodes">ツリーノードリスト</param>
		/// <param name="entityTypes">チェックされている意匠記号を追加するリスト</param>
		private void GetChecked( TreeNodeCollection nodes, StringCollection entityTypes )
		{
			foreach( TreeNode node in nodes )
			{
				if( node.ImageKey == CategoryExpressionTypeName )
				{
					// A fully checked category adds its own key instead of its leaves, which
					// matches what SetChecked accepts. Unchecked categories are skipped, and mixed
					// ones are searched.
					if( treeView.IsCheckBoxChecked( node ) )
						entityTypes.Add( node.Name );
					else if( treeView.IsCheckBoxUnchecked( node ) )
						continue;
					else
						GetChecked( node.Nodes, entityTypes );
				}
				else
				{
					if( treeView.IsCheckBoxChecked( node ) )
					{
						// A merged leaf gives back all of its IDs.
						string[] names = node.Name.Split( '|' );
						entityTypes.AddRange( names );
					}
				}
			}
		}

		/// <summary>
		/// Collects the keys of expanded category nodes. It also descends into collapsed ones, so
		/// expanded categories nested inside a closed parent are kept too.
		/// </summary>
		private void GetExpand( TreeNodeCollection nodes, StringCollection categoryKeies )
		{
			foreach( TreeNode node in nodes )
			{
				if(  node.ImageKey == CategoryExpressionTypeName )
				{
					if( node.IsExpanded )
						categoryKeies.Add( node.Name );
					GetExpand( node.Nodes, categoryKeies );
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The collection is cleared and not replaced, so it holds only the state of the dialog
			// closing now.
			if( expanded == null )
				expanded = new StringCollection();
			else
				expanded.Clear();
			var treeView = this.treeView;
			GetExpand( treeView.Nodes, expanded );
			base.OnFormClosed( e );
		}

		#endregion
	}
}
