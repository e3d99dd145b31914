/*
 * A dialog that shows entity-type IDs as a three-state check tree, grouped under dotted display
 * categories, and reports which IDs stay checked. The constructor builds the tree from the given
 * ID list with every leaf checked. AcquireParameters then loads the IDs this property left
 * unchecked last time, and the public SetChecked reapplies the list without them. Expanded
 * category paths are kept in a static collection shared by all instances. An OK close records
 * unchecked IDs, which UpdateParameters writes back. A leaf may stand for several IDs joined with
 * '|', so every leaf read splits its Name on that character.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// CustomPropertyNumberTargetEntityDialog の概要の説明です。
	/// </summary>
	public partial class CustomPropertyNumberTargetEntityDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.FlatButton checkallButton;
		private ValleLia.Forms.Controls.FlatButton uncheckallButton;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Per-property store for the unchecked-ID list; form size goes to the global Parameters
		/// instead.
		/// </summary>
		private SettingsProvider settings;
		private string targetPropertyName = null;
		/// <summary>
		/// Static, so expansion state carries from one instance to the next; keyed by category Name
		/// (the dotted path).
		/// </summary>
		private static StringCollection expanded = null;
		/// <summary>
		/// IDs left unchecked at the last OK close, or loaded by AcquireParameters; it is empty
		/// until then.
		/// </summary>
		private StringCollection checkOffNodes = null;

		public CustomPropertyNumberTargetEntityDialog( SettingsProvider settings, string targetPropertyName,StringCollection targetPatjList)
		{
			try {
				//
				// Windows フォーム デザイナ サポートに必須です。
				//
				InitializeComponent();
				
				//フォントはDpiに合わせて調整
				DpiHelper.SetupDefaultFont( this );
				this.settings = settings;
				this.targetPropertyName = targetPropertyName;
				checkOffNodes = new StringCollection();
				// A null or empty list leaves the tree empty, and an OK close is then refused by
				// OnFormClosing.
				if(targetPatjList == null) return;
				if(targetPatjList.Count <= 0 ) return;
				InitTreeView(targetPatjList);
			}
			catch
			{
				// Disposes the partly built form before rethrowing.
				base.Dispose( true );
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ft()
		{
			if( components != null )
				components.Dispose();
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPropertyNumberTargetEntityDialog));
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.SuspendLayout();
			// 
			// checkallButton
			// 
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// uncheckallButton
			// 
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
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
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkallButton;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.uncheckallButton;
			// 
			// CustomPropertyNumberTargetEntityDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.treeView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomPropertyNumberTargetEntityDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fills the tree with the property's target entity types (IDs) in SortNo order, each under
		/// its display category; types shown under one name in one category share a leaf whose
		/// Name joins their IDs with '|'. Every leaf starts checked.
		/// </summary>
		private void InitTreeView( StringCollection targetPathList )
		{
			// ImageKey doubles as the node kind: "EntityCategory" marks groups and "EntityType"
			// marks leaves.
			treeView.ImageList = Application.SmallImages.CreateImageList( 16 , 16 , new string[] { "EntityCategory" , "EntityType" } );
			System.Collections.Generic.List<EntityInfo> infos = new System.Collections.Generic.List<EntityInfo>();
			foreach( string id in targetPathList ) {
				// IDs unknown to EntityInfos are dropped, so GetChecked never returns them.
				EntityInfo info = Application.EntityInfos.Contains( id ) ? Application.EntityInfos[id] : null;
				if( info != null ) infos.Add( info );
			}
			infos.Sort( ( a , b ) => a.SortNo.CompareTo( b.SortNo ) );
			foreach( EntityInfo info in infos ) {
				TreeNodeCollection nodes = string.IsNullOrEmpty( info.DisplayCategory ) ? treeView.Nodes : GetCategoryNodes( info.DisplayCategory );
				TreeNode node = GetTreeNodeByText( nodes , info.Name );
				// Merges only into an existing leaf with the same text. Example: IDs a and b
				// sharing a Name in one category give one leaf named "a|b". A category node with
				// that text gets a sibling leaf instead.
				if( node != null && node.ImageKey == "EntityType" ) {
					node.Name += "|" + info.ID;
					continue;
				}
				node = new TreeNode( info.Name );
				node.Name = info.ID;
				node.ImageKey = "EntityType";
				node.SelectedImageKey = node.ImageKey;
				nodes.Add( node );
				treeView.SetCheckBox( node , true );
			}
			// Checks against the full list; checkOffNodes is not applied here.
			SetChecked( treeView.Nodes , targetPathList );
		}

		private bool SetChecked( System.Windows.Forms.TreeNodeCollection nodes ,  StringCollection names )
		{
			bool result = false;
			foreach( TreeNode node in nodes ) {
				if( node.ImageKey == "EntityCategory" ) {
					SetChecked( node.Nodes , names );
					// Parent state is derived only after its children are set.
					treeView.UpdateCheckBoxByChildNode( node );
				} else {
					if( names == null ) {
						treeView.SetCheckBox( node , false );
					} else {
						treeView.SetCheckBox( node , true );
						// All-or-nothing: leaf "a|b" with names {a} ends unchecked.
						string[] list = node.Name.Split( '|' );
						for( int i = 0 ; i < list.Length ; i++ ) {
							string name = list[i];
							if( ! names.Contains( name ) ) {
								treeView.SetCheckBox( node , false );
								break;
							}
						}
					}
				}
				// Reports whether any node at this level is checked or indeterminate.
				if( treeView.IsCheckBoxCheckedOrIndeterminate( node ) == true ) result = true;
			}
			return result;
		}
		public void SetChecked( StringCollection targetPathList )
		{
			SetChecked( treeView.Nodes , GetCheckOnNodes( targetPathList ) );
		}
		public StringCollection GetCheckOnNodes( StringCollection targetPathList )
		{
			// Returns the same collection instance, not a copy, when nothing is excluded.
			if( checkOffNodes.Count == 0) return targetPathList;

			StringCollection checkOnNodes = new StringCollection();
			foreach( string targetNodeName in targetPathList ) {
				if( checkOffNodes.Contains(targetNodeName) ) {
					continue;
				}
				checkOnNodes.Add(targetNodeName);
			}
			return checkOnNodes;
		}
		
		private void GetChecked( System.Windows.Forms.TreeNodeCollection nodes ,  StringCollection names )
		{
			foreach( TreeNode node in nodes ) {
				if( node.ImageKey == "EntityCategory" ) {
					GetChecked( node.Nodes , names );
				} else {
					// An indeterminate leaf counts as checked here.
					if( treeView.IsCheckBoxCheckedOrIndeterminate( node ) == true ) {
						string[] list = node.Name.Split( '|' );
						names.AddRange( list );
					}
				}
			}
		}
		public StringCollection GetChecked()
		{
			StringCollection result = new StringCollection();
			GetChecked( treeView.Nodes ,  result );
			return result;
		}
		private void GetExpand( System.Windows.Forms.TreeNodeCollection nodes ,  StringCollection names )
		{
			foreach( TreeNode node in nodes ) {
				// Recurses into collapsed categories too, so an expanded child under a collapsed
				// parent is still recorded.
				if( node.ImageKey != "EntityCategory" ) continue;
				if( node.IsExpanded == true ) {
					names.Add( node.Name );
				}
				GetExpand( node.Nodes ,  names );
			}
		}
		public StringCollection GetExpand()
		{
			StringCollection result = new StringCollection();
			GetExpand( treeView.Nodes ,  result );
			return result;
		}
		private TreeNodeCollection GetCategoryNodes( string category )
		{
			TreeNode node;
			TreeNodeCollection nodes = treeView.Nodes;
			bool roop = false;
			// Trace for "A.B.C" where only A exists: A is found and nodeName becomes "A."; B is
			// created with Name "A.B"; C is created with Name "A.B.C".
			string [] list = category.Split( '.' );		// 管理クラス.エンティティ名
			roop = false;
			string nodeName = "";
			for( int i = 0 ; i < list.Length ; i++ ) {
				nodeName = nodeName + list[i];

				//子ノードに一致するノードがほんとに無いのかチェック
				if( roop == false ) {
					roop = true;
					foreach( TreeNode chkNode in nodes ) {
						if( chkNode.ImageKey == "EntityCategory" ) {
							string s = list[i];
							if( chkNode.Text == s ) {
								nodes = chkNode.Nodes;
								roop = false;
								break;
							}
						}
					}
					if( roop == false ) {
						nodeName = nodeName + ".";
						continue;
					}
				}
				node = new TreeNode();
				node.Text = list[i];
				node.Name = nodeName;
				node.ImageKey = "EntityCategory";
				node.SelectedImageKey = node.ImageKey;
				nodes.Add( node );
				treeView.SetCheckBox( node , false );
				nodes = node.Nodes;
				// Restores expansion saved from an earlier instance by matching the dotted Name.
				if( expanded != null && expanded.Contains( node.Name ) ) {
					node.Expand();		 
				} 
				nodeName = nodeName + ".";
			}
			return nodes;
		}
		private TreeNode GetTreeNodeByText( TreeNodeCollection nodes , string text )
		{
			if( nodes == null ) return null;
			if( nodes.Count == 0 ) return null;
			foreach( TreeNode node in nodes) {
				// Returns only the first node whose text matches.
				if ( node.Text == text) return node;
			}
			return null;
		}

		bool IsNodeChecked( TreeNode node )
		{
			// A leaf must be fully checked here; indeterminate does not count, unlike GetChecked.
			if( node.Nodes.Count == 0 ) {
				if( treeView.IsCheckBoxChecked( node ) == true ) {
					return true;
				} else {
					return false;
				}
			} else {
				for( int i = 0 ; i < node.Nodes.Count ; i++ ) {
					if( IsNodeChecked(node.Nodes[i]) == true ) {
						return true;
					}
				}
			}
			return false;
		}
		void GetCheckOffNodes( TreeNodeCollection nodes, StringCollection returnStrCollection )
		{
			foreach( TreeNode node in nodes) {
				// Leaves are told by having no children rather than by ImageKey.
				if( node.Nodes.Count == 0) {
					if( treeView.IsCheckBoxUnchecked( node ) == true ) {
						string[] list = node.Name.Split( '|' );
						for( int i = 0 ; i < list.Length ; i++ ) {
							returnStrCollection.Add(list[i]);
						}
					}
				} else {
					GetCheckOffNodes(node.Nodes, returnStrCollection);
				}
			}
		}

		#region Form Parameters

		public void AcquireParameters()
		{
			this.Width = Parameters.GetInt32( "Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.Width" , this.Width );
			this.Height = Parameters.GetInt32( "Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.Height" , this.Height );

			// Keys carry targetPropertyName, so each property keeps its own list.
			int CheckOffNodesCount = settings.GetInt32("Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.CheckOffNodes.Count." + targetPropertyName , 0 );
			for(int i=0 ; i < CheckOffNodesCount ; i ++)
			{
				// The index is appended straight after the property name, with no separator.
				string s = settings.GetString("Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.CheckOffNodes." + targetPropertyName+i , string.Empty );
				if(!string.IsNullOrEmpty(s)) {
					checkOffNodes.Add(s);
				}
			}
		}
		
		public void UpdateParameters()
		{
			settings.set_Int32 ("Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.CheckOffNodes.Count." + targetPropertyName , checkOffNodes.Count );
			// Clears item keys under this property's prefix so entries left from a longer earlier
			// list do not remain.
			settings.RemoveStartsWith ("Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.CheckOffNodes." + targetPropertyName );
			for(int i=0 ; i < checkOffNodes.Count ; i ++)
			{
				settings.set_String("Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.CheckOffNodes." + targetPropertyName+i , checkOffNodes[i] );
			}
		}
		
		#endregion
		
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// ExpandされているノードのNAMEを保存
			if( expanded == null ) {
				expanded = new StringCollection();
			} else {
				expanded.Clear();
			}
			GetExpand( treeView.Nodes , expanded );

			// On Cancel, checkOffNodes keeps its loaded values; the settings change only when
			// UpdateParameters runs.
			if(DialogResult == DialogResult.OK )
			{
				checkOffNodes.Clear();
				GetCheckOffNodes(treeView.Nodes, checkOffNodes);
			}
			
			Parameters.set_Int32( "Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.Width" , this.Width );
			Parameters.set_Int32( "Cmd.Drawing.CustomPropertyNumberTargetEntityDialog.Height" , this.Height );
			base.OnFormClosed( e );
		}

		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			// The base handler runs first, then the check can still cancel the close.
			base.OnFormClosing( e );
			if( this.DialogResult == DialogResult.OK ) {
				//子要素もしくは自身がチェックされていないか調査
				int i = 0;
				for( i = 0 ; i < treeView.Nodes.Count ; i ++ )
				{
					TreeNode node = treeView.Nodes[i];
					if( IsNodeChecked(node) == true ) break;
				}
				// i reaches Count when no top-level node has a checked leaf. This includes an
				// empty tree, where Count is 0.
				if( i == treeView.Nodes.Count ) {
					ValleLia.Application.MessageBox.ShowError("対象要素が設定されていません。");
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// ft disposes the designer components, and the finally makes sure the base form is
			// disposed even if that throws.
			if( disposing )
			{
				try
				{
					this.ft();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}
	}
 }
