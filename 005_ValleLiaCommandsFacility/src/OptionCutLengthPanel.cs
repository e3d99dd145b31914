/*
 * Provides a settings panel where the user checks pipe materials in a parts tree and edits cut
 * lengths per pipe size in a two-column grid. The tree is built lazily: SetPartsTree and
 * SetTreeNodes give each folder a placeholder child, and SetChildNodesPipe swaps in the real
 * children when a folder is expanded or checked. Checking leaf nodes collects folder IDs in
 * checkedPipes. SetList then merges each pipe's sizes into an InsertLengthItems keyed by size,
 * flagging sizes whose lengths disagree. Grid edits write back into that collection and into
 * cutlengths for every checked pipe, and ImportSettings and ExportSettings copy cutlengths to and
 * from LocalSettingsData. The flags noCheckEvent, multiSel, listUpdating and collapse stop event
 * handlers from re-running while the code itself changes checks or text.
 */
#region Using directives

using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

#endregion

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// OptionCutLengthPanel の概要の説明です。
	/// </summary>
	public class OptionCutLengthPanel : System.Windows.Forms.UserControl , ValleLia.Forms.ILocalSettingsPanel
	{
		#region fields

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLength;
		private System.Windows.Forms.CheckBox checkBoxMul;
		private System.Windows.Forms.Button buttonCheckOff;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private ValleLia.Forms.Controls.CheckTreeView treeView;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Parts database used to find folders and items for checked pipes; it is shared with every
		/// InsertLengthItems that SetList builds.
		/// </summary>
		private PartsSheets sheets;
		/// <summary>
		/// Nodes at this depth or shallower cannot be checked: BeforeCheck cancels the check, and
		/// DisplayCheckBox is called with this level after nodes are added.
		/// </summary>
		private const int TreeDisableCheckLevel = 0;
		/// <summary>
		/// Merged size-to-length rows behind the grid, rebuilt by SetList and written by the grid
		/// edit handlers; it stays null until SetList runs with at least one checked pipe.
		/// </summary>
		private InsertLengthItems items;
		/// <summary>
		/// Folder full IDs of checked leaf parts, kept free of duplicates by AddCheckedPipes; each
		/// grid edit stores a cut length for every entry.
		/// </summary>
		private List<string> checkedPipes;
		/// <summary>
		/// CheckOffTreeNodes leaves this node's check unchanged but still recurses into its
		/// children.
		/// </summary>
		private TreeNode ignoreNode;
		/// <summary>
		/// Rows that had selected cells when editing began; the edited length is copied to all of
		/// them.
		/// </summary>
		private List<int> editRows;
		private CutLengthSettings cutlengths;
		/// <summary>
		/// True while a folder check cascades to its descendants, so leaf AfterCheck calls neither
		/// clear other checks nor rebuild the list per leaf; SetList runs once afterwards.
		/// </summary>
		private bool multiSel;
		/// <summary>
		/// While true, treeView_AfterCheck returns at once; it is set around check changes made by
		/// code.
		/// </summary>
		private bool noCheckEvent;
		/// <summary>
		/// True between BeforeCollapse and AfterCollapse; while it is set, unticking the
		/// multi-select box does not clear the tree.
		/// </summary>
		private bool collapse;
		/// <summary>
		/// While true, the length text box's TextChanged does not write into the grid.
		/// </summary>
		private bool listUpdating;

		#endregion // fields

		#region constructors

		/// <summary>
		/// Builds the controls and sets up the language combo before the tree, because SetPartsTree
		/// reads LanguageType from the combo. If any step throws, the finally block disposes the
		/// partly built control before the exception propagates.
		/// </summary>
		public OptionCutLengthPanel()
		{
			bool succeeded = false;
			try
			{

				//
				// Windows.Forms Class Designer サポートに必要です。
				//
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont( this );

				Text = "定尺";

				sheets = new PartsSheets();
				cutlengths = new CutLengthSettings();
				checkedPipes = new List<string>();
				editRows = new List<int>();

				// DisplayLanguageComboBox moves the tree and grid only when the combo's visibility
				// flips, so the combo starts hidden to give it a known starting state.
				languageComboBox.Visible = false;
				DisplayLanguageComboBox();

				// set the pipe material treeview.
				SetPartsTree();

				succeeded = true;
			}
			finally
			{
				if( ! succeeded )
					base.Dispose( true );
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionCutLengthPanel));
			this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxMul = new System.Windows.Forms.CheckBox();
			this.buttonCheckOff = new System.Windows.Forms.Button();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.treeView = new ValleLia.Forms.Controls.CheckTreeView();
			this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.MaxLength = 23;
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			this.textBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineLength_TextChanged);
			// 
			// checkBoxMul
			// 
			resources.ApplyResources(this.checkBoxMul, "checkBoxMul");
			this.checkBoxMul.Name = "checkBoxMul";
			this.checkBoxMul.UseVisualStyleBackColor = true;
			this.checkBoxMul.CheckedChanged += new System.EventHandler(this.checkBoxMul_CheckedChanged);
			// 
			// buttonCheckOff
			// 
			resources.ApplyResources(this.buttonCheckOff, "buttonCheckOff");
			this.buttonCheckOff.Name = "buttonCheckOff";
			this.buttonCheckOff.UseVisualStyleBackColor = true;
			this.buttonCheckOff.Click += new System.EventHandler(this.buttonCheckOff_Click);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
			this.dataGridView1.DisplayDisabled = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
			this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			this.dataGridView1.CellStateChanged += new System.Windows.Forms.DataGridViewCellStateChangedEventHandler(this.dataGridView1_CellStateChanged);
			this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.Name = "treeView";
			this.treeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCheck);
			this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
			this.treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
			this.treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCollapse);
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			// 
			// languageComboBox
			// 
			resources.ApplyResources(this.languageComboBox, "languageComboBox");
			this.languageComboBox.MaxLength = 32766;
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// OptionCutLengthPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.languageComboBox);
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.checkBoxMul);
			this.Controls.Add(this.buttonCheckOff);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.treeView);
			this.Name = "OptionCutLengthPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion // constructors

		#region proeprties

		/// <summary>
		/// PRTSPプロパティ（言語）
		/// </summary>
		public SpotPartsTreeLanguage LanguageType
		{
			// Reads the combo only when it is visible and has a selection: "CN" and "EN" map
			// directly, and any other value gives JP. Otherwise returns the application default
			// language.
			get
			{
				if( languageComboBox.Visible && languageComboBox.SelectedIndex >= 0 )
				{
					if( languageComboBox.Value == "CN" )
						return SpotPartsTreeLanguage.CN;
					if( languageComboBox.Value == "EN" )
						return SpotPartsTreeLanguage.EN;
					return SpotPartsTreeLanguage.JP;
				}
				return Application.SpotPartsTreeDefaultLanguage;
			}
			// Stores the language both in the combo and in Application.SpotPartsTreeLanguage; it
			// does nothing when the combo already shows that value.
			set
			{
				if( languageComboBox.Value == value.ToString() )
					return;
				// SpotPartsTreeLanguage
				int j;
				for( j = 0; j < languageComboBox.Items.Count; j++ )
				{
					ValueListItem item1 =	languageComboBox.Items[j] as ValueListItem ;
					if( item1 != null && item1.Value == value.ToString() )
					{
						if( j >= 0 )
						{
							languageComboBox.SelectedIndex = j ;
							Application.SpotPartsTreeLanguage = value ;
							break ;
						}
					}
				}

				// j reaches Items.Count only when no item matched. For example, with items JP and
				// CN, setting EN leaves j at 2, so the first item and the default language are
				// used.
				if( j >= languageComboBox.Items.Count )
				{
					languageComboBox.SelectedIndex = 0 ;
					Application.SpotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage ;
				}
			}
		}
		#endregion // properties

		#region methods

		/// <summary>
		/// TreeView(パイプ材料)を設定します。
		/// </summary>
		protected void SetPartsTree()
		{
			// PRTSPのLanguageの設定
			string subsetName = "PartsSubSetTreeCategory"; 
			// Localized name of the PipeMaterial category; appended to "材料" it forms the tree path
			// whose children become the top-level nodes.
			string pipeMaterial = Application.get_ValueLists( LanguageType )[subsetName].get_NameOfValue("PipeMaterial");

			// A single 0 entry makes every node visible at every depth (see SetTreeNodes).
			int[] levels = new int[] {0};

			this.treeView.Nodes.Clear();
		
			string path = string.Concat("材料", "\\", pipeMaterial );

			string pathSel = "";

			// used to set the (TreeNode) SelectedNode property after all of the entries have been
			// set in the TreeView pipe material.
			this.treeView.SelectedNode = SetTreeNodes(path, pathSel, 1, levels, pathSel, this.treeView.Nodes, false);

			// ignore check box for parent nodes.
			treeView.DisplayCheckBox(TreeDisableCheckLevel);
		}

		/// <summary>
		/// 定尺リストを設定します。
		/// </summary>
		protected void SetList()
		{
			dataGridView1.Rows.Clear();
			// The handler uses neither sender nor e, so null arguments are accepted.
			dataGridView1_CellStateChanged( null, null ); 

			// With no checked pipes the grid stays empty and items keeps its previous contents.
			if( checkedPipes.Count == 0 )
				return;

			Cursor cursor = this.Cursor;
			Cursor = Application.Cursors["WaitCursor"];
		
			// items 
			items = new InsertLengthItems( sheets, cutlengths );

			foreach( string pipeName in checkedPipes )
			{
				// サイズを拡張して定尺一覧を用意
				InsertLengthItems new_items = new InsertLengthItems( sheets, cutlengths );
				// add sizes & default length to <new_items>
				PartsFolder folder = sheets.GetPartsFolder( pipeName );
				if( folder != null && folder.Count > 0 )
				{
					// A refrigerant folder is expanded into one row per gas size from a value
					// list. AluminumPipe_Gas is used unless the ID is a Refrigerant2 or
					// Refrigerant3 pipe, in which case Pipe_Gas is used. All rows use the folder's
					// first item ID, and Add puts the size into that ID when looking up a custom
					// length.
					if( folder.EntityTypeName == "Facility.Pipe.RefrigerantPipe" )
					{
						PartsID id = new PartsID( (string)pipeName );
						string[] sizes;
						if( ! id.IsRefrigerant2Pipe() && ! id.IsRefrigerant3Pipe() )
						{
							sizes = Application.ValueLists["AluminumPipe_Gas"].GetValueArray(); 
						}
						else
						{
							sizes = Application.ValueLists["Pipe_Gas"].GetValueArray(); 
						}
						
						string fullid = folder.FolderFullID + @"\" + 
							folder.ItemIDs[0];

						for( int i = 0; i < sizes.Length; i++ )
						{
							new_items.Add( fullid, sizes[ i ] );
						}
					}
					else
					{
						// Other folders give one row per item, and the size is parsed from the
						// item ID.
						foreach( string part in folder.ItemIDs )
						{
							new_items.Add( folder.FolderFullID + @"\" + part, null );
						}
					}
				}
				items.Join( new_items );
			}

			listUpdating = true ;
			// Rows come sorted by ascending size; a row with Difference shows a blank length
			// because the checked pipes have different lengths for that size.
			foreach( InsertLengthItem item in items.GetOutputList() )
			{
				dataGridView1.Rows.Add( new object[]{ item.Size, 
													  item.Difference ? "": item.Length.ToString()} );
			}
			listUpdating = false;
			Cursor = cursor;
		}

		/// <summary>
		/// TreeViewのノードを設定する
		/// </summary>
		/// <param name="path"></param>
		/// <param name="nodes"></param>
		protected TreeNode SetTreeNodes( string path, string pathSel, int level, int[] levels, string topname, TreeNodeCollection nodes, bool check )
		{
			// Looks up the category at path and adds one node per visible child. Folders get the
			// "Folder" image; leaves get "File" and a Tag holding their tree items. The method
			// recurses into hidden folders and into folders on the pathSel path, and returns the
			// node whose path prefixes pathSel, with a deeper match replacing a shallower one.
			SpotPartsTree category = Application.get_SpotPartsTreeSystem( LanguageType )
										.FindTreeByFullName( path );

			if(category == null)
				return null;

			TreeNode selectedNode = null;

			foreach ( SpotPartsTree childParts in category )
			{
				bool visible = false;

				// Leaves are always visible, and so is everything when levels is {0}. Otherwise
				// levels holds depth steps whose running sum must equal level, and a 0 ends the
				// list. For example, {1,2} shows folders at levels 1 and 3.
				if( childParts.Count == 0 || levels.Length == 1 && levels[ 0 ] == 0 )
				{
					visible = true;
				}
				else
				{
					int treelevel = 0;
					int i;
					for ( i = 0 ; i < levels.Length; i++ )
					{
						int treelevel_diff = levels[ i ];
						if ( treelevel_diff == 0 )
						{
							break;
						}

						treelevel += treelevel_diff;

						if ( treelevel == level )
						{
							visible = true;
							break;
						}
					}
				}

				// nodesは、親ノードであれば、ノード配下、または、ルートであれば、ルートを指しています。
				TreeNodeCollection nodes_ = nodes;

				// 表示するツリーアイテム名を取得する
				string name = childParts.Name;
				// Names of hidden ancestors arrive through topname and are prefixed,
				// space-separated, to the next visible node's text; after a visible node, name is
				// reset to "" so its children start fresh.
				if( topname != null && topname.Length > 0 )
				{
					name = topname + " " + name;
				}

				// 非表示の場合はアイテムの中身を記入しません
				TreeNode child = null;

				if( visible )
				{
					// ツリーのアイテムを作成する
					child = new TreeNode();
					child.Name = path + @"\" + childParts.Name;
					child.Text = name;

					// paintしたくないのでチェック状態を引き継ぎます
					child.Checked = check;

					if( childParts.Count > 0 )
					{
						// 子アイテムが居る場合はフォルダ
						child.ImageKey = "Folder";
						child.SelectedImageKey = "Folder";
					}
					else
					{
						// 子アイテムが居ない場合は部材
						child.ImageKey = "File";
						child.SelectedImageKey = "File";
						List<SpotPartsTreeItem> items = new List<SpotPartsTreeItem>();
						for( int i = 0; i < childParts.TreeItemCount; i++ )
							items.Add( childParts.get_TreeItem(i) );
						child.Tag = items;
					}
					// update collection
					nodes.Add( child );
					nodes_ = child.Nodes;
					check = child.Checked;
					name = "";

					if( pathSel.StartsWith( path + @"\" + childParts.Name ) )
					{
						selectedNode = child;
					}
				}

				// ツリー項目を追加してもアイテムは追加されていないので
				// アイテムを追加キしても項目ツリーは与えられない
				// 実際のノードを展開する時に子項目を挿入して、子を与える
				if( childParts.Count > 0 )
				{
					if( visible )
					{
						// A visible folder off the pathSel path gets one "dummy_node" child, so it
						// shows an expand glyph without loading its contents.
						if( ! pathSel.StartsWith( path + @"\" + childParts.Name ) )
						{
							TreeNode node1 = new TreeNode();
							node1.Name = "dummy_node";
							nodes_.Add( node1 );
							continue;
						}
					}

					// For a hidden folder, nodes_ is still the parent's collection, so its
					// children are attached one level up.
					TreeNode selectedChild = SetTreeNodes( path + @"\" + childParts.Name, pathSel, level + 1, levels, name, nodes_, check );
					if(selectedChild != null)
					{
						selectedNode = selectedChild;
					}

					if( visible )
					{
						// ノードを展開する（Root以外）
						child.Expand();
					}
				}
			}

			return selectedNode;
		}

		/// <summary>
		/// ダミーノードを実際の子ノードに置き換える
		/// </summary>
		/// <param name="node"></param>
		protected void SetChildNodesPipe( TreeNode node )
		{
			// Acts only while the sole child is the placeholder, so expanding a node that is
			// already loaded, or checking it again, does not add duplicate children.
			if(node.Nodes.Count == 1)
			{
				if(node.Nodes[0].Name == "dummy_node")
				{
					int[] levels = new int[] { 0 };

					// With levels at {0} the block below is skipped. For a node at Level L, its
					// children are then built with level L+2, matching SetPartsTree, which builds
					// Level 0 nodes with level 1.
					int node_level = node.Level + 1;

					if( levels.Length != 1 || levels[ 0 ] != 0 )
					{
						int i;
						int node_level_pre = 0;
						for( i = 0; i < levels.Length && i < node_level; i++ )
						{
							node_level_pre += levels[ i ];
						}
						node_level = node_level_pre;
					}

					// remove dummy node.
					node.Nodes.Clear();

					string pathSel = "";

					// même path pour l'ensemble (folder)
					if ( node.Name != null && node.Name.Length > 0 )
					{
						// node.Name holds the full category path set by SetTreeNodes, and the new
						// children inherit the node's check state.
						this.SetTreeNodes(node.Name, pathSel, node_level + 1, levels, pathSel, node.Nodes, node.Checked);
					}
				}
			}
		}

		/// <summary>
		/// すべての親のチェックを外す処理を行う
		/// </summary>
		/// <param name="node"></param>
		protected void CheckOffParents(TreeNode node)
		{
			// Clears every ancestor's check without letting AfterCheck alter checkedPipes or the
			// list.
			noCheckEvent = true;

			// 親のチェックをすべて外す
			TreeNode p = node.Parent;
			while ( p != null )
			{
				p.Checked = false;
				p = p.Parent;
			}

			noCheckEvent = false;
		}

		/// <summary>
		/// TreeViewのチェックを初期化する
		/// </summary>
		protected void CheckClear()
		{
			// Unchecks the whole tree with AfterCheck suppressed, so checkedPipes has to be
			// emptied here directly.
			noCheckEvent = true;
			this.CheckOffTreeNodes(this.treeView.Nodes);
			// reset the vector of pipes.
			checkedPipes.Clear();
			noCheckEvent = false;
		}

		/// <summary>
		/// LanguageのコンボボックスをTreeViewの表示にたいして表示非表示で切り替える
		/// </summary>
		protected void DisplayLanguageComboBox()
		{
			ValueList valueList = Application.ValueLists["LaunguageType"];
			// The combo is shown only when the language pack is enabled, the "LaunguageType" list
			// exists and more than one language is enabled. Showing it moves the tree and grid
			// down by its height and shrinks them by the same amount; hiding it reverses this, and
			// the shift is applied only on a change of visibility.
			if( Application.SpotPartsTreeLanguagePack.Enabled && valueList != null )
			{
				List<string> allowedTypes = new List<string>();
				foreach( SpotPartsTreeLanguage type in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack() )
					allowedTypes.Add( type.ToString() );
				if( allowedTypes.Count == 1 )
				{
					if( languageComboBox.Visible )
					{
						treeView.Location = new Point( treeView.Location.X, treeView.Location.Y - languageComboBox.Height );
						treeView.Size = new Size( treeView.Size.Width, treeView.Size.Height + languageComboBox.Height );
						dataGridView1.Location = new Point( dataGridView1.Location.X, dataGridView1.Location.Y - languageComboBox.Height );
						dataGridView1.Size = new Size( dataGridView1.Size.Width, dataGridView1.Size.Height + languageComboBox.Height );
					}
					languageComboBox.Visible = false;
				}
				else
				{
					if( ! languageComboBox.Visible )
					{
						languageComboBox.Visible = true;
						treeView.Location = new Point( treeView.Location.X, treeView.Location.Y + languageComboBox.Height );
						treeView.Size = new Size( treeView.Size.Width, treeView.Size.Height - languageComboBox.Height );
						dataGridView1.Location = new Point( dataGridView1.Location.X, dataGridView1.Location.Y + languageComboBox.Height );
						dataGridView1.Size = new Size( dataGridView1.Size.Width, dataGridView1.Size.Height - languageComboBox.Height );
					}
					int i;
					int index = -1;
					int j = 0;

					this.languageComboBox.Items.Clear();
					// Lists the value-list entries whose Value is an enabled language, in list
					// order, and selects the application's current language, or the first entry if
					// it is not among them.
					for ( i = 0; i < valueList.Count; ++i )
					{
						// only enabled languages
						if( allowedTypes.Contains( valueList[ i ].Value ) )
						{
							this.languageComboBox.Items.Add( valueList[ i ] );
							if( valueList[ i ].Value == Application.SpotPartsTreeLanguage.ToString() )
							{
								index = j;
							}
							j++;
						}
					}
					if( index == -1 ) index = 0;
					this.languageComboBox.SelectedIndex = index;
				}
			}
			else
			{
				if( languageComboBox.Visible )
				{
					treeView.Location = new Point( treeView.Location.X, treeView.Location.Y - languageComboBox.Height );
					treeView.Size = new Size( treeView.Size.Width, treeView.Size.Height + languageComboBox.Height );
					dataGridView1.Location = new Point( dataGridView1.Location.X, dataGridView1.Location.Y - languageComboBox.Height );
					dataGridView1.Size = new Size( dataGridView1.Size.Width, dataGridView1.Size.Height + languageComboBox.Height );
				}
				languageComboBox.Visible = false;
			}
		}
		#endregion // methods

		#region ILocalSettingsPanel interface implementation

		/// <summary>
		/// 設定ダイアログへインポートする。
		/// </summary>
		/// <param name="data"></param>
		public virtual void ImportSettings( LocalSettingsData data )
		{
			// Single-select mode rebuilds the list right away. Restoring the saved checkbox state
			// afterwards can then fire checkBoxMul_CheckedChanged, which clears all checks when
			// the box turns off.
			cutlengths.Copy( data.CutLengthSettings, false ); // CutLengthTableData

			if( ! checkBoxMul.Checked )
				SetList();

			const string isMultipleSelectionKey = "OptionPanel.Drawing.OptionCutLengthPanel.SelectMulti";
			checkBoxMul.Checked = Application.Parameters.GetBoolean( isMultipleSelectionKey, false );
		}

		/// <summary>
		/// 設定ダイアログからエクスポートする。
		/// </summary>
		/// <param name="data"></param>
		public virtual void ExportSettings( LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status )
		{
			// set the language flags.
			List<SpotPartsTreeLanguage> languages = Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
			// Records for each language whether its pack is enabled before the settings are copied
			// out.
			cutlengths[SpotPartsTreeLanguage.JP] = languages.Contains( SpotPartsTreeLanguage.JP );
			cutlengths[SpotPartsTreeLanguage.CN] = languages.Contains( SpotPartsTreeLanguage.CN );
			cutlengths[SpotPartsTreeLanguage.EN] = languages.Contains( SpotPartsTreeLanguage.EN );
			// save the length databases.
			data.CutLengthSettings.Copy( cutlengths ); // CutLengthTableData
			// Tells the dialog that cut-length settings were exported.
			status.ExportCutLengthSettings = true;

			// save the selection mode parameter: either single or multiple pipes.
			const string isMultipleSelectionKey = "OptionPanel.Drawing.OptionCutLengthPanel.SelectMulti" ;
			Application.Parameters.set_Boolean( isMultipleSelectionKey, checkBoxMul.Checked );
		}

		/// <summary>
		/// パネルを更新する。（Actionが実行された直後に呼ばれる）
		/// PRTSP:言語切り替え
		/// </summary>
		public virtual void UpdatePanel( ValleLia.Forms.ILocalSettingsDialog dialog )
		{
			// （定尺）のPRTSP言語切り替え
			SpotPartsTreeLanguage originalLanguage = Application.SpotPartsTreeLanguage ;
			bool changed = false;
			// If the combo's language no longer matches the application's, the grid is cleared.
			// After the combo is refreshed, the combo is set back to the application language and
			// the tree is rebuilt.
			if( LanguageType != originalLanguage )
			{
				this.dataGridView1.Rows.Clear();
				changed = true;
			}
			DisplayLanguageComboBox();
			if( changed )
			{
				LanguageType = originalLanguage;
				SetPartsTree();
			}
		}

		/// <summary>
		/// 加工ダイアログからのメッセージを受け取る。 
		/// </summary>
		public virtual void OnActionMessage( ValleLia.Forms.LocalSettingsPanelActionMessageArgs args )
		{
		}

		#endregion // ILocalSettingsPanel interface implementation

		#region TreeControl(value picker) methods

		// ツリーコントロールのノードからリストアイテムを生成する
		private void GetTreeNodes(string basePath, TreeNodeCollection nodes, List<string> list)
		{
			// Depth-first walk that adds basePath plus FullPath for each checked node at any
			// depth.
			foreach ( TreeNode node in nodes )
			{
				if (node.Checked)
				{
					list.Add(basePath + node.FullPath);
				}

				if( node.Nodes != null && node.Nodes.Count > 0 )
				{
					GetTreeNodes(basePath, node.Nodes, list);
				}
			}
		}

		/// <summary>
		/// すべての子のチェック状態を設定する処理を行う
		/// </summary>
		/// <param name="nodes"></param>
		private void CheckOffTreeNodes( TreeNodeCollection nodes, bool check )
		{
			// Sets every node except ignoreNode to check, recursing into all children. When
			// checking, it expands nodes and loads their real children first, so the whole subtree
			// including its leaves is checked.
			foreach ( TreeNode node in nodes )
			{
				if(node != ignoreNode)
				{
					if ( node.Checked != check )
					{
						if(check)
						{
							node.Expand();
						}
						// Raises AfterCheck, so leaves add or remove their pipes unless the caller
						// has set noCheckEvent.
						node.Checked = check;
					}
				}

				if( node.Nodes != null && node.Nodes.Count > 0 )
				{
					if( check )
					{
						// update the pipe data.
						// need to load child nodes in order to ge a list of all pipes.
						SetChildNodesPipe( node );
					}

					this.CheckOffTreeNodes( node.Nodes, check );
				}
			}
		}

		private void CheckOffTreeNodes( TreeNodeCollection nodes )
		{
			this.CheckOffTreeNodes( nodes, false );
		}

		private void AddCheckedPipes( object _object )
		{
			// Only leaves carry a list of tree items in Tag; for folders, as returns null and
			// nothing is added.
			List<SpotPartsTreeItem> items = _object as	List<SpotPartsTreeItem>;
			if( items != null && items.Count > 0 )
			{
				for( int i = 0; i < items.Count; ++i )
				{
					if( ! checkedPipes.Contains( items[ i ].FolderFullID ) )
					{
						this.checkedPipes.Add( items[ i ].FolderFullID );
					}
				}
			}
		}

		private void RemoveCheckedPipes( object _object )
		{
			List<SpotPartsTreeItem> items = _object as	List<SpotPartsTreeItem>;
			if( items != null && items.Count > 0 )
			{
				for( int i = 0; i < items.Count; ++i )
				{
					this.checkedPipes.Remove( items[ i ].FolderFullID );
				}
			}
		}
		#endregion // TreeControl(value picker) methods

		// ここからイベント処理

		private void treeView_BeforeExpand( object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Loads the real children with noCheckEvent set, so inherited check states do not
			// raise AfterCheck handling. It then hides check boxes at the blocked level again for
			// the new nodes.
			noCheckEvent = true; 
			SetChildNodesPipe( e.Node ); 
			treeView.DisplayCheckBox( TreeDisableCheckLevel );
			noCheckEvent = false; 
		}

		private void treeView_BeforeCollapse( object sender, System.Windows.Forms.TreeViewCancelEventArgs e) 
		{
			collapse = true;
		}

		private void dataGridView1_CellEndEdit( object sender, DataGridViewCellEventArgs e )
		{
			// Collects the sizes of the edited row and of every row selected when editing began;
			// the dictionary keeps a row that is in both only once. For example, if rows 2, 3 and
			// 5 are selected and row 3 is edited to 4000, rows 2 and 5 also get 4000.
			double size = StringConvert.ToDouble( dataGridView1[ 0, e.RowIndex ].Value.ToString() );
			Dictionary<int, double> editRowIndices = new Dictionary<int, double>();
			editRowIndices[ e.RowIndex ] = size;
			foreach( int index in editRows )
			{
				size = StringConvert.ToDouble( dataGridView1[ 0, index ].Value.ToString() );
				editRowIndices[ index ] = size;
			}

			double length = StringConvert.ToDouble( dataGridView1[ 1, e.RowIndex ].Value.ToString() );

			foreach( int index in editRowIndices.Keys )
			{
				//set the value of length.
				if( index != e.RowIndex )
					dataGridView1[ 1, index ].Value = length;
				size = editRowIndices[ index ];
				// Each size is stored in items as a custom length no longer in conflict, and in
				// cutlengths under every checked pipe.
				items.SetCustomData( size, length );
				items[ size ].Difference = false;
				foreach( string pipeName in checkedPipes )
				{
					cutlengths.Add( pipeName, size, length );
				}
			}
		}

		private void treeView_BeforeCheck( object sender, System.Windows.Forms.TreeViewCancelEventArgs e )
		{
			// Root-level nodes can never be checked.
			if( e.Node.Level <= TreeDisableCheckLevel )
			{
				e.Cancel = true;
			}
		}

		private void treeView_AfterCheck( object sender, System.Windows.Forms.TreeViewEventArgs e )
		{
			if( noCheckEvent )
				return;

			// The image key tells folders from leaves: checking a folder cascades to its subtree.
			if( e.Node.ImageKey == "Folder" ) // multiple selection of pipes.
			{
				if( e.Node.Checked )
				{
					e.Node.Expand();
				}
				if( multiSel )
					return;
				// In single-select mode all checks are cleared first, and this node's state is
				// then restored.
				if( ! checkBoxMul.Checked )
				{
					bool check = e.Node.Checked;
					CheckClear();
					noCheckEvent = true;
					e.Node.Checked = check;
					noCheckEvent = false;
				}

				// cursor is wait shape at processing.
				Cursor cursor = this.Cursor;
				Cursor = Application.Cursors[ "WaitCursor" ];

				// Suppresses per-leaf clearing and list rebuilds during the cascade; SetList runs
				// once below.
				multiSel = true; // prevent any refreshing.
				
				// 選択された子系統の配管リストを作成する
				if( e.Node.Checked ) // have to open node (need to display child folders and pipes).
				{
					SetChildNodesPipe( e.Node );
				}

				CheckOffTreeNodes( e.Node.Nodes, e.Node.Checked );

				multiSel = false;
				Cursor = cursor;
			}
			else // child is checked.
			{
				// 子を選択された場合の処理
				if( e.Node.Checked )
				{
					// A leaf checked by the user in single-select mode clears the other checks.
					// The node is re-checked under noCheckEvent because CheckClear unchecked it
					// too.
					if(!multiSel && ! checkBoxMul.Checked ) 
					{
						CheckClear();
					}
					noCheckEvent = true;
					e.Node.Checked = true;
					noCheckEvent = false;
					AddCheckedPipes( e.Node.Tag );
				}
				else
				{
					if(!multiSel && ! checkBoxMul.Checked )
					{
						CheckClear();
					}
					RemoveCheckedPipes( e.Node.Tag );
					// A folder must not stay checked while one of its leaves is unchecked.
					CheckOffParents( e.Node );
				}
			}
			if(!multiSel)
				SetList();
		}

		private void buttonCheckOff_Click( object sender, System.EventArgs e )
		{
			// AfterCheck handling runs for each node that changes, so checkedPipes empties step by
			// step.
			this.CheckOffTreeNodes( this.treeView.Nodes );
		}

		private void checkBoxMul_CheckedChanged( object sender, System.EventArgs e )
		{
			// Turning multi-select off clears all checks, except while a collapse is in progress.
			if(! this.checkBoxMul.Checked &&! this.collapse)
			{
				this.CheckOffTreeNodes(this.treeView.Nodes);
			}
		}

		private void dataGridView1_CellBeginEdit( object sender, DataGridViewCellCancelEventArgs e )
		{
			// Remembers the rows of all selected cells so that the edited length can be copied to
			// them.
			editRows.Clear();
			foreach( DataGridViewCell cell in dataGridView1.SelectedCells )
			{
				if( ! editRows.Contains( cell.RowIndex ) )
				{
					editRows.Add( cell.RowIndex );
				}
			}
		}

		/// <summary>
		/// Clicking a node toggles its check, going through BeforeCheck and AfterCheck like a
		/// check-box click.
		/// </summary>
		private void treeView_AfterSelect( object sender, System.Windows.Forms.TreeViewEventArgs e )
		{
			// 選択されたノードのチェックを反転する
			e.Node.Checked = (!e.Node.Checked ) ? true : false;
		}

		/// <summary>
		/// While cells are selected, the text box is enabled once any selected cell is visited. It
		/// shows the shared length when all selected rows agree and is blank otherwise, and it is
		/// set under listUpdating so the value is not written back.
		/// </summary>
		private void dataGridView1_CellStateChanged( object sender, System.Windows.Forms.DataGridViewCellStateChangedEventArgs e )
		{
			// データ入力に関する制限

			string length = "";
			bool check = true;

			if( dataGridView1.SelectedCells != null && dataGridView1.SelectedCells.Count >= 1 )
			{
				foreach ( DataGridViewTextBoxCell cell in dataGridView1.SelectedCells )
				{
					int rowIndex = cell.RowIndex;

					// Column 1 holds the length and column 0 the size.
					string sLength = dataGridView1[ 1, rowIndex ].Value.ToString();

					if ( check )
					{
						check = false;
						length = sLength;
					}
					else
					{
						if( sLength != length )
						{
							length = "";
							break;
						}
					}
				}

				if(check)
				{
					this.textBoxWithHeadlineLength.Enabled = false;
				}
				else
				{
					this.textBoxWithHeadlineLength.Enabled = true;
				}

				// 一時的に更新許可にする
				bool ulOld = this.listUpdating;
				this.listUpdating = true;
				textBoxWithHeadlineLength.Text = length;
				this.listUpdating = ulOld;
			}
		}

		private void textBoxWithHeadlineLength_TextChanged(object sender, System.EventArgs e)
		{
			if( listUpdating )
				return;
			// Typing writes the parsed value into the length column of each selected row, which
			// raises CellValueChanged for each of them.
			double longth = textBoxWithHeadlineLength.ValueDouble;
			foreach ( DataGridViewTextBoxCell cell in dataGridView1.SelectedCells )
			{
				int rowIndex = cell.RowIndex;
				dataGridView1[1, rowIndex].Value = longth;
			}
		}

		// needed to update the pipe length columns.
		private void dataGridView1_CellValueChanged( object sender, System.Windows.Forms.DataGridViewCellEventArgs e )
		{
			// Header changes are ignored. For a real row, the value is copied to the rows selected
			// at begin-edit and stored for every checked pipe, as in CellEndEdit.
			if( e.RowIndex < 0 )
				return;
			int rowCount = this.dataGridView1.RowCount ;
			if( e.RowIndex < rowCount && 
				this.dataGridView1.Rows[ e.RowIndex ].Cells.Count >= 2 )
			{
				double size_ = StringConvert.ToDouble( dataGridView1[ 0, e.RowIndex ].Value.ToString() );
				double length_ = StringConvert.ToDouble( dataGridView1[ 1, e.RowIndex ].Value.ToString() );

				Dictionary<int, double> editRowIndices = new Dictionary<int, double>();
				editRowIndices[ e.RowIndex ] = size_;
				foreach( int index in editRows )
				{
					size_ = StringConvert.ToDouble( dataGridView1[ 0, index ].Value.ToString() );
					editRowIndices[ index ] = size_;
				}

				foreach( int index in editRowIndices.Keys )
				{
					//set the value of length.
					if( index != e.RowIndex )
						dataGridView1[ 1, index ].Value = length_;
					double size = editRowIndices[ index ];
					items.SetCustomData( size, length_ );
					items[ size ].Difference = false;
					foreach( string pipeName in checkedPipes )
					{
						cutlengths.Add( pipeName, size, length_ );
					}
				}
			}
		}

		private void treeView_AfterCollapse( object sender, System.Windows.Forms.TreeViewEventArgs e )
		{
			collapse = false;
		}

		//
		// event handlers for the drop down menus.
		private void LanguageComboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// Acts only on an actual language change: it stores the language, rebuilds the tree,
			// clears the now-stale checks and empties the list.
			if( LanguageType != Application.SpotPartsTreeLanguage )
			{
				Application.SpotPartsTreeLanguage = LanguageType;
				SetPartsTree();
				CheckClear();
				SetList();
			}
		}

		private void DisposeComponents()
		{
			if( components != null )
			{
				components.Dispose();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The finally block runs base disposal even after the return or after an exception
				// from DisposeComponents.
				try { DisposeComponents(); return; } finally { base.Dispose( true ); }			
			}

			base.Dispose( false );
		}

		
		/// <summary>
		/// 定尺用リストアイテムクラス
		/// </summary>
		public class InsertLengthItem : System.IComparable
		{
			/// <summary>
			/// Pipe size, parsed from the item ID or a gas size; also the key used in
			/// InsertLengthItems.
			/// </summary>
			public double Size ;
			public double DefaultLength ;
			public double CustomLength ;
			public bool Customized ;
			/// <summary>
			/// Set when pipes merged into the same size have different lengths.
			/// </summary>
			public bool Difference;
			/// <summary>
			/// Returns the custom length when Customized is set, otherwise the default length.
			/// </summary>
			public double Length
			{
				get
				{ 
					return Customized ? CustomLength : DefaultLength ; 
				}
			}
			/// <summary>
			/// Orders items by Size; the exact type check makes any other type, subclasses
			/// included, throw.
			/// </summary>
			public virtual int CompareTo( object obj )
			{
				if ( obj.GetType() == typeof( InsertLengthItem ) )
				{
					InsertLengthItem item = obj as InsertLengthItem ;
					return Size.CompareTo( item.Size );
				}
				throw new ArgumentException("object is not a InsertLengthItem");
			}
		}

		/// <summary>
		/// 定尺用リストアイテムのコレクションクラス
		/// </summary>
		public class InsertLengthItems
		{
			/// <summary>
			/// Keyed by the parsed size, so items whose sizes parse to the same double share one
			/// row.
			/// </summary>
			private Dictionary<double, InsertLengthItem> items ;

			private CutLengthSettings cutlengths;

			private PartsSheets sheets;


			#region constructors

			public InsertLengthItems( PartsSheets sheets, CutLengthSettings cutlengths )
			{
				items = new Dictionary<double, InsertLengthItem>() ;
				this.sheets = sheets;
				this.cutlengths = cutlengths;
			}

			#endregion // constructors

			#region properties

			public InsertLengthItem this[ double size ]
			{
				get
				{
					// Returns null for a size that is not present.
					return items.ContainsKey( size ) ? items[ size ] : null;
				}
			}

			#endregion // properties

			#region methods

			/// <summary>
			/// Builds one item from a part and adds it or merges it by size. Empty names are
			/// skipped, as are refrigerant IDs without a size.
			/// </summary>
			public void Add( string pipeName, string refrigerantSize )
			{
				if( String.IsNullOrEmpty( pipeName ) )
					return;
				// must have a refrigerant size when specified.
				bool is_refrigerant = false;
				PartsID pid = new PartsID( pipeName );
				if( pid.IsRefrigerant2Pipe() 
					|| pid.IsRefrigerant3Pipe() 
					|| pid.IsRefrigerant2AluminumPipe()
					|| pid.IsRefrigerant3AluminumPipe()
					)
				{
					if( String.IsNullOrEmpty( refrigerantSize ) )
						return;
					is_refrigerant = true;
				}
				InsertLengthItem item = new InsertLengthItem();
				// search the pipe length from the database.
				PartsItem part = sheets.GetPartsItem( pipeName );
				string size;
				if( ! is_refrigerant )
				{
					size = part.ItemID;
					// Takes the size from the text before "×", so an item ID such as "25×3" gives
					// size 25.
					if( size.Contains( "×" ) )
					{
						int numMulIndex = size.IndexOf( "×" );
						size = size.Substring( 0, numMulIndex );
					}
				}
				else
				{
					size = refrigerantSize;
				}
				double temp = 1.0;
				string default_length = part.GetPropertyValue( "定尺長さ", "" );
				// Without a 定尺長さ value, the コイル長さ value is used multiplied by 1000, so "20"
				// becomes 20000.
				if( String.IsNullOrEmpty( default_length ) )
				{
					default_length = part.GetPropertyValue( "コイル長さ", "" );
					temp = 1000;
				}
				item.Size = StringConvert.ToDouble( size );
				item.DefaultLength = StringConvert.ToDouble( default_length ) * temp;
				string pname = pipeName;
				// For refrigerant pipes the gas size replaces the ID's item part, so custom
				// lengths are stored per size.
				if( is_refrigerant )
				{
					pid.ItemID = refrigerantSize;
					pname = pid.ToString();
				}
				double custom_length = cutlengths.get_Length( pname );
				// reassigned in order to consider case of refrigerant pipes.
				item.CustomLength = custom_length;
				// A stored length of zero or less counts as none, so the default applies.
				if( custom_length > 0 )
				{
					item.Customized = true ;
				}
				// 他のアイテムから継承するアイテム
				if( ! items.ContainsKey( item.Size ) )
				{
					// 新規アイテム
					items[ item.Size ] = item;
				}
				else
				{
					// 既に登録済み（差異を確認する各アイテムに対して一回はかならず該当する筈なので
					if( ! items[ item.Size ].Difference )
					{
						double size_ = item.Size;
						if( items[ size_ ].Length != item.Length )
						{
							items[ item.Size ].Difference = true;
						}
					}
				}
			}

			public void SetCustomData( double size, double length )
			{
				if( items.ContainsKey( size ) )
				{
					InsertLengthItem item = items[ size ] ;
					item.CustomLength = length ;
					// Customized is set only when the length differs from the default; for
					// example, setting 4000 when the default is 4000 clears it, and Length stays
					// 4000.
					item.Customized = ( item.DefaultLength != length ) ? true : false;
				}
				else
				{
					// A size not yet present gets a new item whose default length is 0.
					InsertLengthItem newItem = new InsertLengthItem();
					newItem.Size = size ;
					newItem.CustomLength = length ;
					newItem.Customized = true ;
					items[ size ] = newItem ;
				}
			}

			public List<InsertLengthItem> GetOutputList()
			{
				List<InsertLengthItem> outputItems = new List<InsertLengthItem>() ;
				foreach( InsertLengthItem item in items.Values )
				{
					outputItems.Add( item );
				}
				outputItems.Sort();

				return outputItems ;
			}

			/// <summary>
			/// Merges another collection in. A shared size with a different Length marks this
			/// collection's item; a new size reuses the other collection's item object, including
			/// any Difference it already has.
			/// </summary>
			public void Join( InsertLengthItems value )
			{
				foreach( double value1 in value.items.Keys )
				{
					if( items.ContainsKey( value1 ) )
					{
						if( items[ value1 ].Length != value.items[ value1 ].Length )
						{
							items[ value1 ].Difference = true;
						}
					}
					else
					{
						items[ value1 ] = value.items[ value1 ] ;
					}
				}
			}

			/// <summary>
			/// Makes Length fall back to the default; CustomLength is left in place.
			/// </summary>
			public void ClearCustoms()
			{
				foreach( InsertLengthItem item in items.Values )
				{
					item.Customized = false ;
				}
			}

			#endregion // methods
		}
	}
}
